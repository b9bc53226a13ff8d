// Shared by the IMAP/POP3 stand-ins (Chilkat, Aspose.Email, MailBee): opens a MailKit connection to the mail server.
using System.Net;
using MailKit;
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
        }
    }
}
