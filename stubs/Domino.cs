// Stand-in for the Lotus Notes/Domino COM interop (Interop.Domino, needs an installed Notes client): only the members QuadeRio calls.
using System;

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

        public void Initialize(string password)
        {
            throw new NotImplementedException();
        }

        public NotesDatabase GetDatabase(string server, string fileName, bool createOnFail)
        {
            throw new NotImplementedException();
        }

        public NotesStream CreateStream()
        {
            throw new NotImplementedException();
        }
    }
}
