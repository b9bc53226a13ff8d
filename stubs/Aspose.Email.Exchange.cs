// Stand-in for Aspose.Email for .NET (licence-only, not served by any registry): only the members QuadeRio calls.
// The Exchange server is plain: a folder tree of .eml files under the folder that the environment setting
// QUADERIO_EXCHANGE_ROOT names. A service URI picks the folder <root>/<host of the URI> (the whole string when it
// is no URI); in it each mailbox is a folder named by its address, holding a file .password with its password,
// its mail folders as subfolders and their messages as .eml files. Folder URIs are the folders' paths on disk,
// item URIs the .eml files' paths; a folder path (levels joined by '\', or '/' with UseSlashAsFolderSeparator)
// is read from the mailbox folder. A refused sign-in throws, as the server's 401 does.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;


namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeFolderInfo
    {
        public string DisplayName { get; set; }

        public int TotalCount { get; set; }

        public string Uri { get; set; }
    }

    public class ExchangeFolderInfoCollection : Collection<ExchangeFolderInfo>
    {
    }

    public class ExchangeMailboxInfo
    {
        public string RootUri { get; set; }

        public string InboxUri { get; set; }

        public string CalendarUri { get; set; }

        public string ContactsUri { get; set; }

        public string DeletedItemsUri { get; set; }

        public string DraftsUri { get; set; }

        public string JournalUri { get; set; }

        public string NotesUri { get; set; }

        public string OutboxUri { get; set; }

        public string SentItemsUri { get; set; }

        public string TasksUri { get; set; }
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public enum ItemChoice
    {
        SmtpAddress,
    }

    public interface IEWSClient : IDisposable
    {
        bool UseSlashAsFolderSeparator { get; set; }

        string AppendMessage(string folderUri, MailMessage message);

        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);

        bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo);

        ExchangeFolderInfo GetFolderInfo(string folderUri);

        PersonalInfo.Contact[] GetMailboxes();

        ExchangeMailboxInfo GetMailboxInfo();

        ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress);

        void ImpersonateUser(ItemChoice choice, string userName);

        string[] ListItems(string folderUri);

        ExchangeFolderInfoCollection ListSubFolders(ExchangeFolderInfo folderInfo);

        void SetReadFlag(string messageUri, bool isRead);
    }

    public static class EWSClient
    {
        public static IEWSClient GetEWSClient(string mailboxUri, ICredentials credentials)
        {
            NetworkCredential credential = credentials as NetworkCredential;
            return new FolderClient(mailboxUri, credential?.UserName, credential?.Password);
        }

        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password)
        {
            return new FolderClient(mailboxUri, username, password);
        }

        // The domain names no mailbox here: the address alone does.
        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password, string domain)
        {
            // Sign-in here checks only username and password against the mailbox's .password file
            // and drops the domain, while Aspose.Email sends the domain to the server with the
            // other credentials.
            return new FolderClient(mailboxUri, username, password);
        }
    }

    internal class FolderClient : IEWSClient
    {
        readonly string server;
        string mailbox;

        internal FolderClient(string serviceUri, string username, string password)
        {
            string root = Environment.GetEnvironmentVariable("QUADERIO_EXCHANGE_ROOT");
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                throw new WebException("The remote server could not be reached.", WebExceptionStatus.ConnectFailure);
            Uri uri;
            server = Path.GetFullPath(Path.Combine(root, Uri.TryCreate(serviceUri, UriKind.Absolute, out uri) && uri.Host.Length > 0 ? uri.Host : serviceUri));
            string passwordFile = Path.Combine(server, username ?? string.Empty, ".password");
            if (string.IsNullOrEmpty(username) || !File.Exists(passwordFile) || File.ReadAllText(passwordFile).Trim() != password)
                throw new WebException("The remote server returned an error: (401) Unauthorized.", WebExceptionStatus.ProtocolError);
            mailbox = Path.Combine(server, username);
        }

        public bool UseSlashAsFolderSeparator { get; set; }

        public string AppendMessage(string folderUri, MailMessage message)
        {
            string file = Path.Combine(GetFolderInfo(folderUri).Uri, Guid.NewGuid().ToString("N") + ".eml");
            message.ToMime().WriteTo(file);
            return file;
        }

        public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName)
        {
            string folder = Path.Combine(GetFolderInfo(parentFolderUri).Uri, Relative(folderName));
            if (Directory.Exists(folder))
                throw new InvalidOperationException("A folder with the specified name already exists.");
            Directory.CreateDirectory(folder);
            return Info(folder);
        }

        public bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo)
        {
            string folder = Path.Combine(GetFolderInfo(parentFolderUri).Uri, Relative(folderName));
            folderInfo = Directory.Exists(folder) ? Info(folder) : null;
            return folderInfo != null;
        }

        // A folder URI, or a folder path read from the mailbox folder.
        public ExchangeFolderInfo GetFolderInfo(string folderUri)
        {
            string folder = folderUri.StartsWith(server) ? folderUri : Path.Combine(mailbox, Relative(folderUri));
            if (!Directory.Exists(folder))
                throw new InvalidOperationException("The specified folder could not be found in the store.");
            return Info(folder);
        }

        public PersonalInfo.Contact[] GetMailboxes()
        {
            return Directory.GetDirectories(server).Where(folder => File.Exists(Path.Combine(folder, ".password"))).OrderBy(folder => folder).Select(folder =>
            {
                PersonalInfo.Contact contact = new PersonalInfo.Contact { DisplayName = Path.GetFileName(folder) };
                contact.EmailAddresses.Add(new PersonalInfo.EmailAddress { Address = Path.GetFileName(folder), DisplayName = contact.DisplayName });
                return contact;
            }).ToArray();
        }

        public ExchangeMailboxInfo GetMailboxInfo()
        {
            return GetMailboxInfo(Path.GetFileName(mailbox));
        }

        // The well-known folders are the mailbox's subfolders of these names.
        public ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress)
        {
            string root = Path.Combine(server, mailboxAddress);
            if (!Directory.Exists(root))
                throw new InvalidOperationException("The SMTP address has no mailbox associated with it.");
            return new ExchangeMailboxInfo
            {
                RootUri = root,
                InboxUri = Path.Combine(root, "Inbox"),
                CalendarUri = Path.Combine(root, "Calendar"),
                ContactsUri = Path.Combine(root, "Contacts"),
                DeletedItemsUri = Path.Combine(root, "Deleted Items"),
                DraftsUri = Path.Combine(root, "Drafts"),
                JournalUri = Path.Combine(root, "Journal"),
                NotesUri = Path.Combine(root, "Notes"),
                OutboxUri = Path.Combine(root, "Outbox"),
                SentItemsUri = Path.Combine(root, "Sent Items"),
                TasksUri = Path.Combine(root, "Tasks"),
            };
        }

        // Every mailbox of the server may be acted for.
        public void ImpersonateUser(ItemChoice choice, string userName)
        {
            // The choice argument is never read here, so userName must be the name of a mailbox
            // folder under the server folder. In Aspose.Email the choice tells which kind of
            // identifier userName is.
            mailbox = GetMailboxInfo(userName).RootUri;
        }

        public string[] ListItems(string folderUri)
        {
            return Directory.GetFiles(GetFolderInfo(folderUri).Uri, "*.eml").OrderBy(file => file).ToArray();
        }

        public ExchangeFolderInfoCollection ListSubFolders(ExchangeFolderInfo folderInfo)
        {
            ExchangeFolderInfoCollection folders = new ExchangeFolderInfoCollection();
            foreach (string folder in Directory.GetDirectories(GetFolderInfo(folderInfo.Uri).Uri).OrderBy(folder => folder))
                folders.Add(Info(folder));
            return folders;
        }

        // The flag is kept in the message's Status header, as mail stores of files keep it.
        public void SetReadFlag(string messageUri, bool isRead)
        {
            MimeKit.MimeMessage message = MimeKit.MimeMessage.Load(messageUri);
            message.Headers[MimeKit.HeaderId.Status] = isRead ? "RO" : "O";
            message.WriteTo(messageUri);
        }

        public void Dispose()
        {
        }

        ExchangeFolderInfo Info(string folder)
        {
            return new ExchangeFolderInfo { DisplayName = Path.GetFileName(folder), TotalCount = Directory.GetFiles(folder, "*.eml").Length, Uri = folder };
        }

        string Relative(string path)
        {
            return Path.Combine(path.Split(UseSlashAsFolderSeparator ? '/' : '\\').Where(level => level.Length > 0).ToArray());
        }
    }
}

namespace Aspose.Email.PersonalInfo
{
    public class EmailAddress
    {
        public string Address { get; set; }

        public string DisplayName { get; set; }

        public static explicit operator MailAddress(EmailAddress address)
        {
            return new MailAddress(address.Address, address.DisplayName);
        }
    }

    public class EmailAddressList : Collection<EmailAddress>
    {
    }

    public class Contact
    {
        public string DisplayName { get; set; }

        public EmailAddressList EmailAddresses { get; } = new EmailAddressList();
    }
}
