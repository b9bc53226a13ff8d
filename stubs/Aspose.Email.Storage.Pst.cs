// Stand-in for Aspose.Email for .NET (licence-only, not served by any registry): only the members QuadeRio calls.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Text;


namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode,
    }

    public enum StandardIpmFolder
    {
        DeletedItems,
        Drafts,
        JunkEmail,
        Outbox,
        Receipts,
    }

    public class FolderInfo
    {
        public FolderInfo AddSubFolder(string name)
        {
            throw new NotImplementedException();
        }

        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            throw new NotImplementedException();
        }

        public FolderInfo GetSubFolder(string name)
        {
            throw new NotImplementedException();
        }

        public FolderInfo GetSubFolder(string name, bool ignoreCase)
        {
            throw new NotImplementedException();
        }

        public string AddMessage(Mapi.MapiMessage message)
        {
            throw new NotImplementedException();
        }
    }

    public class MessageStore
    {
        public void ChangeDisplayName(string displayName)
        {
            throw new NotImplementedException();
        }
    }

    public class PersonalStorage : IDisposable
    {
        public static PersonalStorage Create(string fileName, FileFormatVersion version)
        {
            throw new NotImplementedException();
        }

        public FolderInfo RootFolder { get; protected set; }

        public MessageStore Store { get; protected set; }

        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder folder)
        {
            throw new NotImplementedException();
        }

        public FolderInfo GetPredefinedFolder(StandardIpmFolder folder)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}
