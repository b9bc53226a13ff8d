// Stand-in for Aspose.Email for .NET PST storage (licence-only, not served by any registry): a plain store kept as a zip of .eml entries under folder paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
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
        readonly PersonalStorage storage;
        readonly string name;
        readonly string path;
        readonly List<FolderInfo> subFolders = new List<FolderInfo>();

        internal FolderInfo(PersonalStorage storage, string name, string path)
        {
            this.storage = storage;
            this.name = name;
            this.path = path;
        }

        public FolderInfo AddSubFolder(string name)
        {
            FolderInfo folder = new FolderInfo(storage, name, path + name + "/");
            storage.Write(folder.path, null);
            subFolders.Add(folder);
            return folder;
        }

        // The container class (mail, tasks, calendar) has no place in the plain store.
        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            return AddSubFolder(name);
        }

        public FolderInfo GetSubFolder(string name)
        {
            return GetSubFolder(name, false);
        }

        public FolderInfo GetSubFolder(string name, bool ignoreCase)
        {
            return subFolders.Find(folder => string.Compare(folder.name, name, ignoreCase) == 0);
        }

        // Each message becomes one .eml entry in the folder, written to the file at once.
        public string AddMessage(Mapi.MapiMessage message)
        {
            MemoryStream mime = new MemoryStream();
            message.ToMailMessage(new Mapi.MailConversionOptions()).ToMime().WriteTo(mime);
            string entryId = path + storage.NextMessageNumber() + ".eml";
            storage.Write(entryId, mime.ToArray());
            return entryId;
        }
    }

    public class MessageStore
    {
        internal string DisplayName { get; private set; }

        public void ChangeDisplayName(string displayName)
        {
            DisplayName = displayName;
        }
    }

    public class PersonalStorage : IDisposable
    {
        readonly FileStream file;
        readonly ZipArchive archive;
        readonly Dictionary<StandardIpmFolder, FolderInfo> predefinedFolders = new Dictionary<StandardIpmFolder, FolderInfo>();
        int messageCount;

        PersonalStorage(string fileName)
        {
            file = new FileStream(fileName, FileMode.Create);
            archive = new ZipArchive(file, ZipArchiveMode.Create);
            RootFolder = new FolderInfo(this, "", "");
            Store = new MessageStore();
        }

        public static PersonalStorage Create(string fileName, FileFormatVersion version)
        {
            return new PersonalStorage(fileName);
        }

        public FolderInfo RootFolder { get; protected set; }

        public MessageStore Store { get; protected set; }

        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder folder)
        {
            if (predefinedFolders.ContainsKey(folder))
                throw new InvalidOperationException("the store already has its " + folder + " folder");
            predefinedFolders[folder] = RootFolder.AddSubFolder(name);
            return predefinedFolders[folder];
        }

        public FolderInfo GetPredefinedFolder(StandardIpmFolder folder)
        {
            FolderInfo found;
            predefinedFolders.TryGetValue(folder, out found);
            return found;
        }

        internal int NextMessageNumber()
        {
            return ++messageCount;
        }

        // A null content writes a folder entry. The file is flushed so that its size on disk
        // follows every message.
        internal void Write(string entryName, byte[] content)
        {
            using (Stream entry = archive.CreateEntry(entryName).Open())
            {
                if (content != null)
                    entry.Write(content, 0, content.Length);
            }
            file.Flush();
        }

        // The store's display name is written last, as the file is closed.
        public void Dispose()
        {
            if (Store.DisplayName != null)
                Write("store.txt", Encoding.UTF8.GetBytes(Store.DisplayName));
            archive.Dispose();
            file.Dispose();
        }
    }
}
