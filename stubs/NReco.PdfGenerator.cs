// Stand-in for NReco.PdfGenerator (wkhtmltopdf wrapper, not served for this build): only the members QuadeRio calls.
using System;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        public void GeneratePdfFromFile(string htmlFilePath, string coverHtml, string outputPdfFilePath)
        {
            throw new NotImplementedException();
        }
    }
}
