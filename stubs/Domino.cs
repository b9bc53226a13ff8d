// Stand-in for the Lotus Notes/Domino COM interop (needs an installed Notes client): a plain database kept as a zip at the .nsf path, with each document's items, MIME body, attachments and folders as entries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Domino
{
    public enum ACLLEVEL
    {
        ACLLEVEL_READER,
    }

    public enum EMBED_TYPE
    {
        EMBED_ATTACHMENT,
    }

    public enum EOL_TYPE
    {
        EOL_NONE,
    }

    public enum MIME_ENCODING
    {
        ENC_IDENTITY_8BIT,
    }

    public interface NotesItem
    {
    }

    public interface NotesStream
    {
        int WriteText(string text, EOL_TYPE eolType);
    }

    public interface NotesMIMEEntity
    {
        void SetContentFromText(NotesStream stream, string contentType, MIME_ENCODING encoding);
    }

    public interface NotesRichTextItem
    {
        object EmbedObject(EMBED_TYPE type, string className, string source, string name);
    }

    public interface NotesDocument
    {
        NotesMIMEEntity CreateMIMEEntity(string itemName);

        NotesRichTextItem CreateRichTextItem(string name);

        void PutInFolder(string folderName, bool createOnFail);

        NotesItem ReplaceItemValue(string itemName, object value);

        bool Save(bool force, bool createResponse, bool markRead);
    }

    public interface NotesDatabase
    {
        NotesDocument CreateDocument();

        NotesDatabase CreateFromTemplate(string server, string fileName, bool inherit, int maxSize);

        void GrantAccess(string name, ACLLEVEL level);
    }

    public interface NotesSession
    {
        string NotesVersion { get; }

        void Initialize(string password);

        NotesDatabase GetDatabase(string server, string fileName, bool createOnFail);

        NotesStream CreateStream();
    }

    public class NotesSessionClass : NotesSession
    {
        // Set by Initialize from the Notes client that the session starts.
        public string NotesVersion { get; protected set; }

        // The local client is this stand-in, so the session reports the stand-in's own version.
        public void Initialize(string password)
        {
            NotesVersion = "Release " + typeof(NotesSessionClass).Assembly.GetName().Version.ToString(3);
        }

        // Databases are files named by their path; one is written only when something is put in it.
        public NotesDatabase GetDatabase(string server, string fileName, bool createOnFail)
        {
            return new Database(fileName);
        }

        public NotesStream CreateStream()
        {
            return new TextStream();
        }
    }

    internal class Database : NotesDatabase
    {
        readonly string path;

        public Database(string path)
        {
            this.path = path;
        }

        public NotesDocument CreateDocument()
        {
            return new Document(this);
        }

        // The new database records the template it inherits its design from. Like a Notes client,
        // it refuses to create a database over an existing file.
        public NotesDatabase CreateFromTemplate(string server, string fileName, bool inherit, int maxSize)
        {
            Database database = new Database(fileName);
            database.Replace("$Template", new Dictionary<string, byte[]> { { "$Template", Encoding.UTF8.GetBytes(Path.GetFileName(path)) } }, FileMode.CreateNew);
            return database;
        }

        public void GrantAccess(string name, ACLLEVEL level)
        {
            string entry = "$ACL/" + name;
            Replace(entry, new Dictionary<string, byte[]> { { entry, Encoding.UTF8.GetBytes(level.ToString()) } }, FileMode.Open);
        }

        // Opens the file, drops the entries whose names start with prefix, adds the new ones and
        // closes the file again, so that it is a whole zip after every change.
        internal void Replace(string prefix, Dictionary<string, byte[]> entries, FileMode mode)
        {
            using (FileStream file = new FileStream(path, mode))
            using (ZipArchive archive = new ZipArchive(file, ZipArchiveMode.Update))
            {
                foreach (ZipArchiveEntry old in archive.Entries.Where(entry => entry.FullName.StartsWith(prefix, StringComparison.Ordinal)).ToList())
                    old.Delete();
                foreach (KeyValuePair<string, byte[]> entry in entries)
                {
                    using (Stream stream = archive.CreateEntry(entry.Key).Open())
                        stream.Write(entry.Value, 0, entry.Value.Length);
                }
            }
        }
    }

    internal class Item : NotesItem
    {
        public string Text;
    }

    internal class TextStream : NotesStream
    {
        public readonly StringBuilder Text = new StringBuilder();

        public int WriteText(string text, EOL_TYPE eolType)
        {
            Text.Append(text);
            return Encoding.UTF8.GetByteCount(text);
        }
    }

    internal class MimeEntity : NotesMIMEEntity
    {
        public string Content = string.Empty;

        public void SetContentFromText(NotesStream stream, string contentType, MIME_ENCODING encoding)
        {
            Content = "Content-Type: " + contentType + "\r\nContent-Transfer-Encoding: 8bit\r\n\r\n" + ((TextStream)stream).Text;
        }
    }

    internal class RichTextItem : NotesRichTextItem
    {
        readonly Dictionary<string, byte[]> attachments;

        public RichTextItem(Dictionary<string, byte[]> attachments)
        {
            this.attachments = attachments;
        }

        // An attached file is kept in the document under its file name.
        public object EmbedObject(EMBED_TYPE type, string className, string source, string name)
        {
            string fileName = Path.GetFileName(source);
            attachments[fileName] = File.ReadAllBytes(source);
            return fileName;
        }
    }

    // A document is written as entries under its universal id: items/<name> holds each item's
    // text (a MIME item its headers and body), attachments/<file> each attached file.
    internal class Document : NotesDocument
    {
        readonly Database database;
        readonly string universalId = Guid.NewGuid().ToString("N").ToUpperInvariant();
        readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        readonly Dictionary<string, MimeEntity> mimeItems = new Dictionary<string, MimeEntity>();
        readonly Dictionary<string, byte[]> attachments = new Dictionary<string, byte[]>();

        public Document(Database database)
        {
            this.database = database;
        }

        public NotesMIMEEntity CreateMIMEEntity(string itemName)
        {
            return mimeItems[itemName] = new MimeEntity();
        }

        public NotesRichTextItem CreateRichTextItem(string name)
        {
            return new RichTextItem(attachments);
        }

        public void PutInFolder(string folderName, bool createOnFail)
        {
            string entry = "$Folders/" + folderName.Replace('\\', '/') + "/" + universalId;
            database.Replace(entry, new Dictionary<string, byte[]> { { entry, new byte[0] } }, FileMode.Open);
        }

        public NotesItem ReplaceItemValue(string itemName, object value)
        {
            return items[itemName] = new Item { Text = Convert.ToString(value, CultureInfo.InvariantCulture) };
        }

        public bool Save(bool force, bool createResponse, bool markRead)
        {
            Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
            foreach (KeyValuePair<string, Item> item in items)
                entries[universalId + "/items/" + item.Key] = Encoding.UTF8.GetBytes(item.Value.Text);
            foreach (KeyValuePair<string, MimeEntity> item in mimeItems)
                entries[universalId + "/items/" + item.Key] = Encoding.UTF8.GetBytes(item.Value.Content);
            foreach (KeyValuePair<string, byte[]> attachment in attachments)
                entries[universalId + "/attachments/" + attachment.Key] = attachment.Value;
            database.Replace(universalId + "/", entries, FileMode.Open);
            return true;
        }
    }
}
