// Stand-in for Aspose.Email for .NET printing (licence-only, not served by any registry): prints a message to PDF through iTextSharp's HtmlWorker.
using System;
using System.Net;

namespace Aspose.Email.Printing
{
    public enum PrintFormat
    {
        Pdf,
    }

    public class MessageFormattingFlags
    {
    }

    public class MailPrinter
    {
        public MessageFormattingFlags FormattingFlags { get; set; }

        // The HTML body is printed as it is; a message without one prints its text body.
        public void Print(MailMessage message, string fileName, PrintFormat format)
        {
            string html = message.HtmlBody;
            if (string.IsNullOrEmpty(html))
                html = "<pre>" + WebUtility.HtmlEncode(message.Body) + "</pre>";
            NReco.PdfGenerator.HtmlRendering.WritePdf(html, fileName);
        }
    }
}
