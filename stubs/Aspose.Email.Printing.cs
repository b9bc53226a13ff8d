// Stand-in for Aspose.Email for .NET (licence-only, not served by any registry): only the members QuadeRio calls.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Text;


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

        public void Print(MailMessage message, string fileName, PrintFormat format)
        {
            throw new NotImplementedException();
        }
    }
}
