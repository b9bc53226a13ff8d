// Stand-in for MailBee.NET Objects (not served by any registry): only the members QuadeRio calls.
using System;
using System.Collections.ObjectModel;

namespace MailBee
{
    public static class Global
    {
        public static string LicenseKey
        {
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
        public string Subject { get; set; }

        public EmailAddress From { get; set; } = new EmailAddress(string.Empty, string.Empty);

        public EmailAddressCollection To { get; } = new EmailAddressCollection();

        public DateTime Date { get; set; }

        public DateTime DateReceived { get; set; }

        public bool LoadMessage(string filename)
        {
            throw new NotImplementedException();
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

    public class Imap
    {
        public MailBee.Proxy.ProxyServerConfig Proxy { get; } = new MailBee.Proxy.ProxyServerConfig();

        // True while a connection to the server is open.
        public bool IsConnected { get; protected set; }

        // Message count of the selected folder; set by SelectFolder.
        public int MessageCount { get; protected set; }

        public bool Connect(string serverName, int port)
        {
            throw new NotImplementedException();
        }

        public bool Login(string accountName, string password)
        {
            throw new NotImplementedException();
        }

        public bool Disconnect()
        {
            throw new NotImplementedException();
        }

        public bool CreateFolder(string folderName)
        {
            throw new NotImplementedException();
        }

        public bool DeleteFolder(string folderName)
        {
            throw new NotImplementedException();
        }

        public FolderCollection DownloadFolders()
        {
            throw new NotImplementedException();
        }

        public FolderCollection DownloadFolders(bool subscribedOnly, string parentFolderName, string folderNamePattern)
        {
            throw new NotImplementedException();
        }

        public bool SelectFolder(string folderName)
        {
            throw new NotImplementedException();
        }

        public bool UploadMessage(MailBee.Mime.MailMessage msg, string folderName, string flags, DateTime dateTimeString)
        {
            throw new NotImplementedException();
        }
    }
}

namespace MailBee.Pop3Mail
{
    public class Pop3
    {
        public MailBee.Proxy.ProxyServerConfig Proxy { get; } = new MailBee.Proxy.ProxyServerConfig();

        // Message count of the inbox; set once logged in.
        public int InboxMessageCount { get; protected set; }

        public bool Connect(string serverName, int port)
        {
            throw new NotImplementedException();
        }

        public bool Login(string accountName, string password)
        {
            throw new NotImplementedException();
        }

        public bool Disconnect()
        {
            throw new NotImplementedException();
        }
    }
}
