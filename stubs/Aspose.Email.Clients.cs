// Stand-in for Aspose.Email for .NET (licence-only, not served by any registry): only the members QuadeRio calls.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Text;
using MailKit;
using MailKit.Net.Proxy;
using MailKit.Security;


namespace Aspose.Email.Clients
{
    /// <summary>
    /// This stub defines only Auto, while the Aspose.Email enum also has members such as None,
    /// SSLExplicit and SSLImplicit for choosing a security mode explicitly.
    /// </summary>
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
        private MailService session;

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

        /// <summary>
        /// Never read in this stub, where Open picks implicit TLS or STARTTLS from the port number
        /// alone; in Aspose.Email this setting chooses how the connection is secured.
        /// </summary>
        public SecurityOptions SecurityOptions { get; set; }

        // Milliseconds.
        public int Timeout { get; set; }

        public Proxy Proxy { get; set; }

        // Connects and signs in on first use; the implicit TLS port gets TLS at once, any other port STARTTLS when offered.
        internal T Open<T>(T service, int implicitTlsPort) where T : MailService
        {
            if (session != null && session.IsConnected && session.IsAuthenticated)
                return (T)session;
            Dispose();
            session = service;
            SecureSocketOptions options = Port == implicitTlsPort ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable;
            IProxyClient proxy = Proxy != null ? new Socks5Client(Proxy.Address, Proxy.Port) : null;
            Stubs.MailConnection.Open(service, Host, Port, options, Timeout, proxy);
            service.Authenticate(Username, Password);
            return service;
        }

        public virtual void Dispose()
        {
            if (session != null)
            {
                Stubs.MailConnection.Close(session);
                session = null;
            }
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
        private MailKit.Net.Imap.ImapClient session;

        public ImapClient(string host, int port, string username, string password)
            : base(host, port, username, password)
        {
        }

        // The hierarchy delimiter the server reported.
        public string Delimiter => Session.PersonalNamespaces[0].DirectorySeparator.ToString();

        private MailKit.Net.Imap.ImapClient Session
        {
            get
            {
                if (session == null || !session.IsAuthenticated)
                    session = Open(new MailKit.Net.Imap.ImapClient(), 993);
                return session;
            }
        }

        // Returns the UID the server gave the message, or an empty string when it gave none.
        public string AppendMessage(string folderName, MailMessage message)
        {
            UniqueId? uid = GetFolder(folderName).Append(message.ToMime());
            return uid.HasValue ? uid.Value.ToString() : string.Empty;
        }

        public void CreateFolder(string folderName)
        {
            Stubs.MailConnection.Create(Session, folderName);
        }

        public void DeleteFolder(string folderName)
        {
            Stubs.MailConnection.Delete(GetFolder(folderName));
        }

        public bool ExistFolder(string folderName)
        {
            try
            {
                GetFolder(folderName);
                return true;
            }
            catch (FolderNotFoundException)
            {
                return false;
            }
        }

        public ImapFolderInfo GetFolderInfo(string folderName)
        {
            IMailFolder folder = GetFolder(folderName);
            folder.Status(StatusItems.Count);
            return new ImapFolderInfo { Name = folder.FullName, TotalMessageCount = folder.Count };
        }

        // Every folder of the account, or only the top level when recursive is false.
        public ImapFolderInfoCollection ListFolders(bool recursive)
        {
            return List(Session.GetFolder(Session.PersonalNamespaces[0]), recursive);
        }

        // The folders under parentFolder; a parent that does not exist has none.
        public ImapFolderInfoCollection ListFolders(string parentFolder, bool recursive)
        {
            IMailFolder parent;
            try
            {
                parent = GetFolder(parentFolder);
            }
            catch (FolderNotFoundException)
            {
                return new ImapFolderInfoCollection();
            }
            return List(parent, recursive);
        }

        public void SelectFolder(string folderName)
        {
            GetFolder(folderName).Open(FolderAccess.ReadWrite);
        }

        public override void Dispose()
        {
            base.Dispose();
            session = null;
        }

        private IMailFolder GetFolder(string folderName)
        {
            return Stubs.MailConnection.Folder(Session, folderName);
        }

        private static ImapFolderInfoCollection List(IMailFolder parent, bool recursive)
        {
            ImapFolderInfoCollection folders = new ImapFolderInfoCollection();
            foreach (IMailFolder folder in parent.GetSubfolders(false))
            {
                folders.Add(new ImapFolderInfo { Name = folder.FullName });
                if (recursive)
                {
                    foreach (ImapFolderInfo child in List(folder, true))
                        folders.Add(child);
                }
            }
            return folders;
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
            return new Pop3MailboxInfo { MessageCount = Open(new MailKit.Net.Pop3.Pop3Client(), 995).Count };
        }
    }
}
