// Stand-in for Aspose.Words for .NET (licence-only, not served by any registry): only the members QuadeRio calls.
using System;
using System.IO;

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
        public Document(string fileName)
        {
            throw new NotImplementedException();
        }

        public void Save(string fileName, SaveFormat format)
        {
            throw new NotImplementedException();
        }
    }
}
