// Stand-in for Chilkat .NET (not served by any registry): only the members QuadeRio calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using MimeKit;

namespace Chilkat
{
    public class Email
    {
        private MimeMessage mime;

        public Email()
        {
            mime = new MimeMessage();
        }

        internal Email(MimeMessage message)
        {
            mime = message;
        }

        internal MimeMessage Mime => mime;

        public string Subject => mime.Subject ?? string.Empty;

        public string From => mime.From.ToString();

        public string FromName => FirstFrom?.Name ?? string.Empty;

        public string FromAddress => FirstFrom?.Address ?? string.Empty;

        public DateTime EmailDate => mime.Date.LocalDateTime;

        public int NumTo => mime.To.Mailboxes.Count();

        private MailboxAddress FirstFrom => mime.From.Mailboxes.FirstOrDefault();

        public string GetToName(int index)
        {
            return mime.To.Mailboxes.ElementAt(index).Name ?? string.Empty;
        }

        public string GetToAddr(int index)
        {
            return mime.To.Mailboxes.ElementAt(index).Address;
        }

        public bool LoadEml(string path)
        {
            try
            {
                mime = MimeMessage.Load(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool SaveEml(string path)
        {
            try
            {
                mime.WriteTo(path);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    public class Mailboxes
    {
        private readonly List<string> names = new List<string>();

        public int Count => names.Count;

        internal void Add(string name)
        {
            names.Add(name);
        }

        public string GetName(int index)
        {
            return names[index];
        }
    }

    // An IMAP session held over a MailKit ImapClient; methods report failure by returning false.
    public class Imap
    {
        private ImapClient client;
        private IMailFolder selected;

        /// <summary>
        /// Returns false for any code here, whereas Chilkat returns true when the code unlocks the
        /// component.
        /// </summary>
        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        public bool Ssl { get; set; }

        public int Port { get; set; }

        public bool PeekMode { get; set; }

        // Set from the server once connected and a mailbox is selected.
        public int NumMessages { get; protected set; }

        // The hierarchy separator the server reported; set once connected.
        public string SeparatorChar { get; protected set; }

        public bool Connect(string hostname)
        {
            Disconnect();
            client = new ImapClient();
            try
            {
                Stubs.MailConnection.Open(client, hostname, Port, Ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable, 0, null);
                return true;
            }
            catch
            {
                client = null;
                return false;
            }
        }

        public bool Login(string login, string password)
        {
            if (!Stubs.MailConnection.TryLogin(client, login, password))
                return false;
            FolderNamespace personal = client.PersonalNamespaces.FirstOrDefault();
            SeparatorChar = (personal != null ? personal.DirectorySeparator : client.Inbox.DirectorySeparator).ToString();
            return true;
        }

        public bool Disconnect()
        {
            selected = null;
            NumMessages = 0;
            if (client == null)
                return false;
            Stubs.MailConnection.Close(client);
            client = null;
            return true;
        }

        public bool AppendMail(string mailbox, Email email)
        {
            return Try(() => GetFolder(mailbox).Append(email.Mime));
        }

        public bool CreateMailbox(string mailbox)
        {
            return Try(() => Stubs.MailConnection.Create(client, mailbox.Replace('\\', SeparatorChar[0])));
        }

        public bool DeleteMailbox(string mailbox)
        {
            return Try(() => Stubs.MailConnection.Delete(GetFolder(mailbox)));
        }

        // msgId is a sequence number (1 = first message), or a UID when bUid is true.
        public Email FetchSingle(int msgId, bool bUid)
        {
            if (selected == null)
                return null;
            try
            {
                MimeMessage message;
                if (bUid)
                {
                    UniqueId uid = new UniqueId((uint)msgId);
                    message = selected.GetMessage(uid);
                    if (!PeekMode)
                        selected.AddFlags(uid, MessageFlags.Seen, true);
                }
                else
                {
                    message = selected.GetMessage(msgId - 1);
                    if (!PeekMode)
                        selected.AddFlags(msgId - 1, MessageFlags.Seen, true);
                }
                return new Email(message);
            }
            catch
            {
                return null;
            }
        }

        // reference is a prefix of the names; in the pattern * matches anything and % anything but the separator.
        public Mailboxes ListMailboxes(string reference, string wildcardedMailbox)
        {
            if (client == null || !client.IsAuthenticated)
                return null;
            try
            {
                Regex pattern = Stubs.MailConnection.Pattern((reference ?? string.Empty) + wildcardedMailbox, SeparatorChar);
                Mailboxes mailboxes = new Mailboxes();
                foreach (IMailFolder folder in client.GetFolders(client.PersonalNamespaces[0], false))
                {
                    if (pattern.IsMatch(folder.FullName))
                        mailboxes.Add(folder.FullName);
                }
                return mailboxes;
            }
            catch
            {
                return null;
            }
        }

        public bool SelectMailbox(string mailbox)
        {
            if (client == null || !client.IsAuthenticated)
                return false;
            try
            {
                if (selected != null && selected.IsOpen)
                    selected.Close();
                selected = null;
                NumMessages = 0;
                IMailFolder folder = GetFolder(mailbox);
                folder.Open(FolderAccess.ReadWrite);
                selected = folder;
                NumMessages = folder.Count;
                return true;
            }
            catch
            {
                return false;
            }
        }

        // flagName is a system flag such as "Deleted"; value 1 sets it on the message, 0 clears it.
        public bool SetFlag(int msgId, bool bUid, string flagName, int value)
        {
            MessageFlags flag;
            if (selected == null || !Enum.TryParse(flagName.TrimStart('\\'), true, out flag))
                return false;
            if (bUid)
                return Try(() => { if (value != 0) selected.AddFlags(new UniqueId((uint)msgId), flag, true); else selected.RemoveFlags(new UniqueId((uint)msgId), flag, true); });
            return Try(() => { if (value != 0) selected.AddFlags(msgId - 1, flag, true); else selected.RemoveFlags(msgId - 1, flag, true); });
        }

        // Removes the messages of the selected mailbox that carry the Deleted flag.
        public bool Expunge()
        {
            return selected != null && Try(() => selected.Expunge());
        }

        private bool Try(Action action)
        {
            return Stubs.MailConnection.Try(client, action);
        }

        // The tree passes names with '\\' between levels; they are sent with the server's separator.
        private IMailFolder GetFolder(string mailbox)
        {
            string name = mailbox.Replace('\\', SeparatorChar[0]);
            return Stubs.MailConnection.Folder(client, name);
        }
    }

    public class Tar
    {
        /// <summary>
        /// Returns false for any code here, whereas Chilkat returns true when the code unlocks the
        /// component.
        /// </summary>
        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        public string WriteFormat { get; set; }

        /// <summary>
        /// Throws NotImplementedException here, whereas Chilkat adds the directory tree to the
        /// archive and returns true on success.
        /// </summary>
        public bool AddDirRoot(string dirPath)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws NotImplementedException here, whereas Chilkat writes the added files as a
        /// gzip-compressed tar archive at the given path.
        /// </summary>
        public bool WriteTarGz(string tarGzPath)
        {
            throw new NotImplementedException();
        }
    }

    public class Zip
    {
        private string zipPath;

        /// <summary>
        /// Returns false for any code here, whereas Chilkat returns true when the code unlocks the
        /// component.
        /// </summary>
        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        public bool NewZip(string path)
        {
            zipPath = path;
            return true;
        }

        /// <summary>
        /// Throws NotImplementedException here, whereas Chilkat adds the files matching the pattern
        /// and descends into subdirectories when recurse is true.
        /// </summary>
        public bool AppendFiles(string filePattern, bool recurse)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws NotImplementedException here, whereas Chilkat writes the zip to the path given to
        /// NewZip and closes it.
        /// </summary>
        public bool WriteZipAndClose()
        {
            throw new NotImplementedException();
        }
    }
}
