// Stand-in for MailBee.NET Objects (not served by any registry): only the members QuadeRio calls.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using MailKit;

namespace MailBee
{
    public static class Global
    {
        public static string LicenseKey
        {
            // Setting any key throws here, whereas MailBee accepts a valid licence key and then
            // runs licensed.
            set { throw new InvalidOperationException("no licence"); }
        }
    }
}

namespace MailBee.Security
{
    internal class ImportOnly
    {
    }
}

namespace MailBee.Proxy
{
    public enum ProxyProtocol
    {
        Socks5,
    }

    public class ProxyServerConfig
    {
        public string Name { get; set; }

        public int Port { get; set; }

        public ProxyProtocol Protocol { get; set; }
    }
}

namespace MailBee.Mime
{
    public class EmailAddress
    {
        public EmailAddress(string email, string displayName)
        {
            Email = email;
            DisplayName = displayName;
        }

        public string Email { get; set; }

        public string DisplayName { get; set; }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(DisplayName))
                return Email ?? string.Empty;
            return DisplayName + " <" + Email + ">";
        }
    }

    public class EmailAddressCollection : Collection<EmailAddress>
    {
    }

    public class MailMessage
    {
        internal MimeKit.MimeMessage Mime { get; private set; } = new MimeKit.MimeMessage();

        public string Subject { get; set; }

        public EmailAddress From { get; set; } = new EmailAddress(string.Empty, string.Empty);

        public EmailAddressCollection To { get; } = new EmailAddressCollection();

        public DateTime Date { get; set; }

        public DateTime DateReceived { get; set; }

        public bool LoadMessage(string filename)
        {
            try
            {
                Mime = MimeKit.MimeMessage.Load(filename);
            }
            catch
            {
                return false;
            }
            Subject = Mime.Subject ?? string.Empty;
            MimeKit.MailboxAddress from = Mime.From.Mailboxes.FirstOrDefault();
            From = new EmailAddress(from?.Address ?? string.Empty, from?.Name ?? string.Empty);
            To.Clear();
            foreach (MimeKit.MailboxAddress to in Mime.To.Mailboxes)
                To.Add(new EmailAddress(to.Address, to.Name ?? string.Empty));
            Date = Mime.Date.LocalDateTime;
            DateReceived = Date;
            return true;
        }
    }
}

namespace MailBee.ImapMail
{
    [Flags]
    public enum SystemMessageFlags
    {
        Seen = 1,
    }

    public static class MessageFlagSet
    {
        public static string SystemFlagsToString(SystemMessageFlags flags)
        {
            return (flags & SystemMessageFlags.Seen) != 0 ? @"\Seen" : string.Empty;
        }
    }

    public class Folder
    {
        public string Name { get; set; }

        public string Delimiter { get; set; }
    }

    public class FolderCollection : Collection<Folder>
    {
    }

    // An IMAP session held over a MailKit ImapClient; methods report failure by returning false.
    public class Imap
    {
        private MailKit.Net.Imap.ImapClient client;

        public MailBee.Proxy.ProxyServerConfig Proxy { get; } = new MailBee.Proxy.ProxyServerConfig();

        // True while a connection to the server is open.
        public bool IsConnected => client != null && client.IsConnected;

        // Message count of the selected folder; set by SelectFolder.
        public int MessageCount { get; protected set; }

        public bool Connect(string serverName, int port)
        {
            Disconnect();
            client = new MailKit.Net.Imap.ImapClient();
            return Stubs.MailConnection.TryOpen(client, serverName, port, 993, Proxy);
        }

        public bool Login(string accountName, string password)
        {
            return Stubs.MailConnection.TryLogin(client, accountName, password);
        }

        public bool Disconnect()
        {
            MessageCount = 0;
            if (client == null)
                return false;
            Stubs.MailConnection.Close(client);
            client = null;
            return true;
        }

        public bool CreateFolder(string folderName)
        {
            return Try(() => Stubs.MailConnection.Create(client, folderName));
        }

        public bool DeleteFolder(string folderName)
        {
            return Try(() => Stubs.MailConnection.Delete(Stubs.MailConnection.Folder(client, folderName)));
        }

        // Every folder of the account.
        public FolderCollection DownloadFolders()
        {
            return DownloadFolders(false, null, "*");
        }

        // Folders under parentFolderName (the whole account when null) whose names match the pattern; * matches anything, % anything but the delimiter.
        public FolderCollection DownloadFolders(bool subscribedOnly, string parentFolderName, string folderNamePattern)
        {
            FolderCollection folders = new FolderCollection();
            FolderNamespace personal = client.PersonalNamespaces[0];
            string delimiter = personal.DirectorySeparator.ToString();
            string prefix = string.IsNullOrEmpty(parentFolderName) ? string.Empty : parentFolderName + delimiter;
            Regex pattern = Stubs.MailConnection.Pattern(prefix + folderNamePattern, delimiter);
            foreach (IMailFolder folder in client.GetFolders(personal, subscribedOnly))
            {
                if (pattern.IsMatch(folder.FullName))
                    folders.Add(new Folder { Name = folder.FullName, Delimiter = folder.DirectorySeparator.ToString() });
            }
            return folders;
        }

        public bool SelectFolder(string folderName)
        {
            return Try(() =>
            {
                IMailFolder folder = Stubs.MailConnection.Folder(client, folderName);
                folder.Open(FolderAccess.ReadWrite);
                MessageCount = folder.Count;
            });
        }

        // flags is an IMAP flag list such as \Seen; the date becomes the message's internal date.
        public bool UploadMessage(MailBee.Mime.MailMessage msg, string folderName, string flags, DateTime dateTimeString)
        {
            return Try(() =>
            {
                // Only \Seen is taken from the flag list here, so any other flag in it, such as
                // \Flagged or \Draft, is dropped, whereas MailBee uploads the message with every
                // flag the list names.
                MessageFlags messageFlags = flags.IndexOf("\\Seen", StringComparison.OrdinalIgnoreCase) >= 0 ? MessageFlags.Seen : MessageFlags.None;
                Stubs.MailConnection.Folder(client, folderName).Append(msg.Mime, messageFlags, new DateTimeOffset(dateTimeString));
            });
        }

        private bool Try(Action action)
        {
            return Stubs.MailConnection.Try(client, action);
        }
    }
}

namespace MailBee.Pop3Mail
{
    // A POP3 session held over a MailKit Pop3Client; methods report failure by returning false.
    public class Pop3
    {
        private MailKit.Net.Pop3.Pop3Client client;

        public MailBee.Proxy.ProxyServerConfig Proxy { get; } = new MailBee.Proxy.ProxyServerConfig();

        // Message count of the inbox; set once logged in.
        public int InboxMessageCount { get; protected set; }

        public bool Connect(string serverName, int port)
        {
            Disconnect();
            client = new MailKit.Net.Pop3.Pop3Client();
            return Stubs.MailConnection.TryOpen(client, serverName, port, 995, Proxy);
        }

        public bool Login(string accountName, string password)
        {
            if (!Stubs.MailConnection.TryLogin(client, accountName, password))
                return false;
            InboxMessageCount = client.Count;
            return true;
        }

        public bool Disconnect()
        {
            if (client == null)
                return false;
            Stubs.MailConnection.Close(client);
            client = null;
            return true;
        }
    }
}
