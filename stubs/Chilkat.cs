// Stand-in for Chilkat .NET (not served by any registry): only the members QuadeRio calls.
using System;
using System.Collections.Generic;

namespace Chilkat
{
    public class Email
    {
        private readonly List<string> toNames = new List<string>();
        private readonly List<string> toAddresses = new List<string>();

        public string Subject { get; set; }

        public string From { get; set; }

        public string FromName { get; set; }

        public string FromAddress { get; set; }

        public DateTime EmailDate { get; set; }

        public int NumTo => toAddresses.Count;

        internal void AddTo(string name, string address)
        {
            toNames.Add(name);
            toAddresses.Add(address);
        }

        public string GetToName(int index)
        {
            return toNames[index];
        }

        public string GetToAddr(int index)
        {
            return toAddresses[index];
        }

        public bool LoadEml(string path)
        {
            throw new NotImplementedException();
        }

        public bool SaveEml(string path)
        {
            throw new NotImplementedException();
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

    public class Imap
    {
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
            throw new NotImplementedException();
        }

        public bool Login(string login, string password)
        {
            throw new NotImplementedException();
        }

        public bool Disconnect()
        {
            throw new NotImplementedException();
        }

        public bool AppendMail(string mailbox, Email email)
        {
            throw new NotImplementedException();
        }

        public bool CreateMailbox(string mailbox)
        {
            throw new NotImplementedException();
        }

        public bool DeleteMailbox(string mailbox)
        {
            throw new NotImplementedException();
        }

        public Email FetchSingle(int msgId, bool bUid)
        {
            throw new NotImplementedException();
        }

        public Mailboxes ListMailboxes(string reference, string wildcardedMailbox)
        {
            throw new NotImplementedException();
        }

        public bool SelectMailbox(string mailbox)
        {
            throw new NotImplementedException();
        }

        public bool SetFlag(int msgId, bool bUid, string flagName, int value)
        {
            throw new NotImplementedException();
        }

        public bool Expunge()
        {
            throw new NotImplementedException();
        }
    }

    public class Tar
    {
        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        public string WriteFormat { get; set; }

        public bool AddDirRoot(string dirPath)
        {
            throw new NotImplementedException();
        }

        public bool WriteTarGz(string tarGzPath)
        {
            throw new NotImplementedException();
        }
    }

    public class Zip
    {
        private string zipPath;

        public bool UnlockComponent(string unlockCode)
        {
            return false;
        }

        public bool NewZip(string path)
        {
            zipPath = path;
            return true;
        }

        public bool AppendFiles(string filePattern, bool recurse)
        {
            throw new NotImplementedException();
        }

        public bool WriteZipAndClose()
        {
            throw new NotImplementedException();
        }
    }
}
