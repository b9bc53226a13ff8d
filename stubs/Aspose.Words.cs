// Stand-in for Aspose.Words for .NET (licence-only, not served by any registry): a document's paragraphs read from HTML, written as RTF through iTextSharp for every format.
using System;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.rtf;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Doc,
        Rtf,
    }

    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("no licence");
        }
    }

    public class Document
    {
        readonly List<IElement> paragraphs;

        public Document(string fileName)
        {
            paragraphs = NReco.PdfGenerator.HtmlRendering.Parse(File.ReadAllText(fileName));
        }

        // No served package writes the binary Word format, so Doc is saved as RTF too.
        public void Save(string fileName, SaveFormat format)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                iTextSharp.text.Document document = new iTextSharp.text.Document(PageSize.A4);
                RtfWriter2.GetInstance(document, stream);
                document.Open();
                foreach (IElement paragraph in paragraphs)
                    document.Add(paragraph);
                document.Close();
            }
        }
    }
}
