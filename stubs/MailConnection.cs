// Shared by the IMAP/POP3 stand-ins (Chilkat, Aspose.Email, MailBee): opens a MailKit connection to the mail server.
using System;
using System.Net;
using System.Text.RegularExpressions;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Proxy;
using MailKit.Security;

namespace Stubs
{
    internal static class MailConnection
    {
        // Milliseconds a connect or a command may take before the stand-in gives up.
        internal const int DefaultTimeout = 20000;

        // Connects the client; certificate checks go to the program's own ServicePointManager setting when it has one.
        internal static void Open(MailService client, string host, int port, SecureSocketOptions options, int timeout, IProxyClient proxy)
        {
            client.Timeout = timeout > 0 ? timeout : DefaultTimeout;
            if (ServicePointManager.ServerCertificateValidationCallback != null)
                client.ServerCertificateValidationCallback = ServicePointManager.ServerCertificateValidationCallback;
            if (proxy != null)
                client.ProxyClient = proxy;
            client.Connect(host, port, options);
        }

        // The MailBee way: the implicit TLS port gets TLS at once, any other port STARTTLS when offered; a named proxy is a SOCKS5 one.
        internal static bool TryOpen(MailService client, string host, int port, int implicitTlsPort, MailBee.Proxy.ProxyServerConfig proxy)
        {
            try
            {
                IProxyClient socks = string.IsNullOrEmpty(proxy.Name) ? null : new Socks5Client(proxy.Name, proxy.Port);
                Open(client, host, port, port == implicitTlsPort ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable, 0, socks);
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal static bool TryLogin(MailService client, string user, string password)
        {
            if (client == null || !client.IsConnected)
                return false;
            try
            {
                client.Authenticate(user, password);
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Runs a command of a signed-in client; false when it is not signed in or the command fails.
        internal static bool Try(MailService client, Action action)
        {
            if (client == null || !client.IsAuthenticated)
                return false;
            try
            {
                action();
                return true;
            }
            catch
            {
                return false;
            }
        }

        // An IMAP LIST pattern: * matches anything, % anything but the delimiter.
        internal static Regex Pattern(string pattern, string delimiter)
        {
            return new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("%", "[^" + Regex.Escape(delimiter) + "]*") + "$");
        }

        // INBOX is matched in any case, as IMAP names it; a folder deleted in this session is not found.
        internal static IMailFolder Folder(ImapClient client, string name)
        {
            IMailFolder folder = name.Equals("INBOX", StringComparison.OrdinalIgnoreCase) ? client.Inbox : client.GetFolder(name);
            if (!folder.Exists)
                throw new FolderNotFoundException(name);
            return folder;
        }

        // Creates the folder and any missing folder above it; fails when the folder itself exists.
        internal static IMailFolder Create(ImapClient client, string name)
        {
            IMailFolder parent = client.GetFolder(client.PersonalNamespaces[0]);
            string[] levels = name.Split(parent.DirectorySeparator);
            for (int i = 0; i < levels.Length - 1; i++)
            {
                try
                {
                    parent = parent.GetSubfolder(levels[i]);
                }
                catch (FolderNotFoundException)
                {
                    parent = parent.Create(levels[i], true);
                }
            }
            string last = levels[levels.Length - 1];
            try
            {
                if (parent.GetSubfolder(last).Exists)
                    throw new InvalidOperationException("Mailbox already exists: " + name);
            }
            catch (FolderNotFoundException)
            {
            }
            return parent.Create(last, true);
        }

        // Deletes the folder with every folder under it, the deepest first.
        internal static void Delete(IMailFolder folder)
        {
            foreach (IMailFolder child in folder.GetSubfolders(false))
                Delete(child);
            if (folder.IsOpen)
                folder.Close();
            folder.Delete();
        }

        // Signs out when still connected, then releases the client.
        internal static void Close(MailService client)
        {
            if (client != null && client.IsConnected)
            {
                try
                {
                    client.Disconnect(true);
                }
                catch
                {
                }
            }
            client?.Dispose();
        }
    }
}
