// Stand-in for NReco.PdfGenerator (wkhtmltopdf wrapper, not served for this build): renders HTML to PDF through iTextSharp's HtmlWorker.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        public void GeneratePdfFromFile(string htmlFilePath, string coverHtml, string outputPdfFilePath)
        {
            string html = File.ReadAllText(htmlFilePath);
            if (!string.IsNullOrEmpty(coverHtml))
                html = coverHtml + html;
            HtmlRendering.WritePdf(html, outputPdfFilePath);
        }
    }

    // The HTML parse shared by the PDF and word-processor stand-ins: the head, scripts, styles and
    // images (which have no source to load here) are left out, the rest goes to HtmlWorker.
    internal static class HtmlRendering
    {
        static readonly Regex unrendered = new Regex(@"<(head|style|script)\b.*?</\1\s*>|<img\b[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static List<IElement> Parse(string html)
        {
            List<IElement> elements = HtmlWorker.ParseToList(new StringReader(unrendered.Replace(html ?? string.Empty, string.Empty)), new StyleSheet());
            if (elements.Count == 0)
                elements.Add(new Paragraph(" "));
            return elements;
        }

        public static void WritePdf(string html, string pdfPath)
        {
            // Rendered in memory first, so that a failed render leaves no file behind.
            MemoryStream stream = new MemoryStream();
            Document document = new Document(PageSize.A4);
            PdfWriter.GetInstance(document, stream);
            document.Open();
            foreach (IElement element in Parse(html))
                document.Add(element);
            document.Close();
            File.WriteAllBytes(pdfPath, stream.ToArray());
        }
    }
}
