// Stand-in for Aspose.Email for .NET (licence-only, not served by any registry): only the members QuadeRio calls.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Text;


namespace Aspose.Email.Clients
{
    public enum SecurityOptions
    {
        Auto,
    }

    public class Proxy
    {
        protected Proxy(string address, int port)
        {
            Address = address;
            Port = port;
        }

        public string Address { get; }

        public int Port { get; }
    }

    public class SocksProxy : Proxy
    {
        public SocksProxy(string address, int port)
            : base(address, port)
        {
        }
    }

    public class OAuthNetworkCredential : NetworkCredential
    {
        public OAuthNetworkCredential(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; }
    }

    public abstract class EmailClient : IDisposable
    {
        protected EmailClient(string host, int port, string username, string password)
        {
            Host = host;
            Port = port;
            Username = username;
            Password = password;
        }

        protected string Host { get; }

        protected int Port { get; }

        protected string Username { get; }

        protected string Password { get; }

        public SecurityOptions SecurityOptions { get; set; }

        public int Timeout { get; set; }

        public Proxy Proxy { get; set; }

        public virtual void Dispose()
        {
        }
    }
}

namespace Aspose.Email.Clients.Imap
{
    public class ImapFolderInfo
    {
        public string Name { get; set; }

        public int TotalMessageCount { get; set; }
    }

    public class ImapFolderInfoCollection : Collection<ImapFolderInfo>
    {
    }

    public class ImapMessageInfo
    {
        public MailAddressCollection From { get; } = new MailAddressCollection();

        public MailAddressCollection To { get; } = new MailAddressCollection();

        public string Subject { get; set; }

        public DateTime InternalDate { get; set; }
    }

    public class ImapClient : EmailClient
    {
        public ImapClient(string host, int port, string username, string password)
            : base(host, port, username, password)
        {
        }

        // The hierarchy delimiter the server reported; set once the client has talked to it.
        public string Delimiter { get; protected set; }

        public string AppendMessage(string folderName, MailMessage message)
        {
            throw new NotImplementedException();
        }

        public void CreateFolder(string folderName)
        {
            throw new NotImplementedException();
        }

        public void DeleteFolder(string folderName)
        {
            throw new NotImplementedException();
        }

        public bool ExistFolder(string folderName)
        {
            throw new NotImplementedException();
        }

        public ImapFolderInfo GetFolderInfo(string folderName)
        {
            throw new NotImplementedException();
        }

        public ImapFolderInfoCollection ListFolders(bool recursive)
        {
            throw new NotImplementedException();
        }

        public ImapFolderInfoCollection ListFolders(string parentFolder, bool recursive)
        {
            throw new NotImplementedException();
        }

        public void SelectFolder(string folderName)
        {
            throw new NotImplementedException();
        }
    }
}

namespace Aspose.Email.Clients.Pop3
{
    public class Pop3MailboxInfo
    {
        public int MessageCount { get; set; }
    }

    public class Pop3MessageInfo
    {
        public MailAddressCollection From { get; } = new MailAddressCollection();

        public MailAddressCollection To { get; } = new MailAddressCollection();

        public string Subject { get; set; }

        public DateTime Date { get; set; }
    }

    public class Pop3Client : EmailClient
    {
        public Pop3Client(string host, int port, string username, string password)
            : base(host, port, username, password)
        {
        }

        public Pop3MailboxInfo GetMailboxInfo()
        {
            throw new NotImplementedException();
        }
    }
}
