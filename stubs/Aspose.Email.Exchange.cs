// Stand-in for Aspose.Email for .NET (licence-only, not served by any registry): only the members QuadeRio calls.
using System;
using System.Collections.ObjectModel;
using System.IO;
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
            throw new NotImplementedException();
        }

        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password)
        {
            throw new NotImplementedException();
        }

        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password, string domain)
        {
            throw new NotImplementedException();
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
