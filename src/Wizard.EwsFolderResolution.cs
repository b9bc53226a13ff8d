/*
 * Signs in to an Exchange Web Services mailbox with a newly refreshed OAuth token and, for each
 * source folder path, finds or creates the matching target folder. ConnectClient and
 * ResolveFolderInfo both dispose the shared Client, acquire a new token from clientApplication and
 * rebuild Client and mailboxInfo, so each call works on a new connection. ResolveFolderInfo can
 * then switch mailboxInfo to another user's mailbox and maps the source path onto a well-known
 * parent folder URI taken from mailboxInfo. The resolved folder goes back through the ref
 * folderInfo parameter. ConnectClient rethrows its failures; ResolveFolderInfo swallows them, so
 * its callers learn the outcome only from folderInfo.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Identity.Client;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Rebuilds the shared Client and mailboxInfo fields for the address in emailTextBox and
        /// returns nothing. Any exception along the way is rethrown to the caller; the fields then
        /// keep whatever values were last assigned.
        /// </summary>
        private void ConnectClient()
        {
            try
            {
                // The old client is released before a new one is assigned. An error from
                // disposing, including when Client has never been set, is ignored so the
                // reconnection still goes ahead.
                try { Client.Dispose(); }
                catch { }

                string[] Scopes = { "https://outlook.office.com/ews/.default" };
                // Uses the first account cached by clientApplication. Result blocks the calling
                // thread until MSAL answers.
                var accounts = clientApplication.GetAccountsAsync().Result;
                // WithForceRefresh(true) makes MSAL fetch a new token instead of returning a
                // cached one, so the connection starts with a token's full lifetime.
                var result = clientApplication.AcquireTokenSilent(Scopes, accounts.FirstOrDefault()).WithForceRefresh(true).ExecuteAsync().Result;
                string accessToken = result.AccessToken;
                credential2 = new OAuthNetworkCredential(accessToken);

                if (credential2 != null)
                { Client = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(secondaryImageKey, credential2); }
                else { Client = EWSClient.GetEWSClient(secondaryImageKey, emailTextBox.Text, passwordTextBox.Text); }

                Client.UseSlashAsFolderSeparator = true;

                // mailboxInfo supplies the well-known folder URIs, such as InboxUri and RootUri,
                // that serve as parents for folder lookups.
                mailboxInfo = Client.GetMailboxInfo(emailTextBox.Text);

            }
            catch { throw; }
        }

        /// <summary>
        /// Only folderInfo reaches the caller. folderPath, relativePath and folderName are by-value
        /// parameters and are rewritten here as local working values. With deleteCheckBox checked
        /// and sourceType 11 or 23, folders are found or created under a mapped parent. In every
        /// other case they are only looked up.
        /// </summary>
        private void ResolveFolderInfo(int sourceType, string mailboxAddress, ref ExchangeFolderInfo folderInfo, string folderPath, string relativePath, string folderName, bool isCalendar, bool isContacts)
        {
            try
            {
                // Repeats the reconnect sequence of ConnectClient, so every folder resolution runs
                // on a client built from a newly refreshed token.
                try { Client.Dispose(); }
                catch { }

                string[] Scopes = { "https://outlook.office.com/ews/.default" };
                var accounts = clientApplication.GetAccountsAsync().Result;
                var result = clientApplication.AcquireTokenSilent(Scopes, accounts.FirstOrDefault()).WithForceRefresh(true).ExecuteAsync().Result;
                string accessToken = result.AccessToken;
                credential2 = new OAuthNetworkCredential(accessToken);

                if (credential2 != null)
                { Client = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(secondaryImageKey, credential2); }
                else { Client = EWSClient.GetEWSClient(secondaryImageKey, emailTextBox.Text, passwordTextBox.Text); }

                Client.UseSlashAsFolderSeparator = true;

                mailboxInfo = Client.GetMailboxInfo(emailTextBox.Text);

                // Impersonation is tried only when the single-file option is both checked and
                // shown. A hidden but checked box leaves the signed-in mailbox in use.
                if (SingleFileOptionCheckBox.Checked && SingleFileOptionCheckBox.Visible)
                {
                    if (sourceType == 11 || sourceType == 23)
                    {
                        // A mailboxAddress of "stream" skips impersonation and keeps the signed-in
                        // mailbox.
                        if (mailboxAddress != "stream")
                        {
                            try
                            {

                                try
                                {
                                    // If impersonation throws, the error is rethrown and no
                                    // folder is resolved.
                                    Client.ImpersonateUser(ItemChoice.SmtpAddress, mailboxAddress);
                                }
                                catch (Exception)
                                {
                                    throw;
                                }

                                ExchangeMailboxInfo impersonatedMailbox = Client.GetMailboxInfo(mailboxAddress);
                                // Replacing mailboxInfo makes every URI used below point into
                                // mailboxAddress's mailbox. If the lookup throws, the error is
                                // rethrown and no folder is resolved.
                                mailboxInfo = impersonatedMailbox;
                                
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }
                }

                if (deleteCheckBox.Checked && (sourceType == 11 || sourceType == 23))
                {
                    try
                    {
                        // Backslashes become forward slashes so the prefix tests and "/"-suffixed
                        // names below can match. For example, "Inbox\Projects" becomes
                        // "Inbox/Projects", and folderPath and relativePath now hold the same
                        // normalized path.
                        folderPath = relativePath.Replace("\\", "/");
                        relativePath = folderPath;

                        // These are the default folder names that the branches below search for in
                        // relativePath.
                        string deletedItemsName = "Deleted Items";
                        string inboxName = "Inbox";
                        string outboxName = "Outbox";
                        string draftsName = "Drafts";
                        string sentItemsName = "Sent Items";
                        string sourcePath = folderPath;
                        string contactsName = "Contacts";
                        string calendarName = "Calendar";

                        // With autoSaveCheckBox checked, the names are passed by ref to
                        // LoadLocalizedFolderNames, and the branches below match against whatever values
                        // come back.
                        if (autoSaveCheckBox.Checked)
                        { LoadLocalizedFolderNames(ref deletedItemsName, ref inboxName, ref outboxName, ref draftsName, ref sentItemsName, ref contactsName, ref calendarName); }

                        try
                        {
                            // The branches are tried in order and the first match wins. The
                            // EndsWith tests come first and use fixed English names, so a path
                            // whose last part is a well-known folder maps to that folder itself.
                            // For example, "Archive/Inbox" resolves to InboxUri, not to a
                            // subfolder. An ending of ".nsf" or ".olktk" selects NotesUri or
                            // TasksUri.
                            if (sourcePath.ToLower().EndsWith(".nsf")) { folderInfo = Client.GetFolderInfo(mailboxInfo.NotesUri); }
                            else if (sourcePath.ToLower().EndsWith(".olktk")) { folderInfo = Client.GetFolderInfo(mailboxInfo.TasksUri); }
                            else if (sourcePath.ToLower().EndsWith("Inbox".ToLower()))
                            { folderInfo = Client.GetFolderInfo(mailboxInfo.InboxUri); }
                            else if (sourcePath.ToLower().EndsWith("Deleted Items".ToLower()) || sourcePath.ToLower().EndsWith("trash"))
                            { folderInfo = Client.GetFolderInfo(mailboxInfo.DeletedItemsUri); }
                            else if (sourcePath.ToLower().EndsWith("Drafts".ToLower()))
                            { folderInfo = Client.GetFolderInfo(mailboxInfo.DraftsUri); }
                            else if (sourcePath.ToLower().EndsWith("Sent Items".ToLower()) || sourcePath.ToLower().EndsWith("sent"))
                            { folderInfo = Client.GetFolderInfo(mailboxInfo.SentItemsUri); }
                            else if (sourcePath.ToLower().EndsWith("Outbox".ToLower()))
                            { folderInfo = Client.GetFolderInfo(mailboxInfo.OutboxUri); }
                            else if (sourcePath.ToLower().EndsWith("journal"))
                            { folderInfo = Client.GetFolderInfo(mailboxInfo.JournalUri); }
                            else if (relativePath.IndexOf(secondaryImageKey, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                // Paths containing secondaryImageKey go under NotesUri with the
                                // secondaryImageKey/ prefix removed. For example,
                                // secondaryImageKey + "/A/B" gives folder name "A\B".
                                relativePath = relativePath.Replace(secondaryImageKey + @"/", "");

                                folderName = relativePath.Replace(@"/", @"\");
                                // The code decides by whether folderInfo is null after
                                // FolderExists. When it is, the folder is created under the same
                                // parent.
                                bool notesExists = Client.FolderExists(mailboxInfo.NotesUri, folderName, out folderInfo);

                                if (folderInfo == null)
                                { folderInfo = Client.CreateFolder(mailboxInfo.NotesUri, folderName); }


                            }
                            else if (relativePath.IndexOf(fallbackFolderName, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                // Paths containing fallbackFolderName are handled the same way
                                // under TasksUri, with that name and its slash removed.
                                relativePath = relativePath.Replace(fallbackFolderName + @"/", "");

                                folderName = relativePath.Replace(@"/", @"\");
                                bool tasksExists = Client.FolderExists(mailboxInfo.TasksUri, folderName, out folderInfo);

                                if (folderInfo == null)
                                { folderInfo = Client.CreateFolder(mailboxInfo.TasksUri, folderName); }

                            }
                            else if (relativePath.IndexOf(inboxName, StringComparison.OrdinalIgnoreCase) != -1 ||
                                relativePath.IndexOf(inboxName + @"/", StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                // The "Inbox/" prefix is removed first, then any remaining bare
                                // inbox name, both in any letter case. For example, with autoSave
                                // off and no earlier branch matching, "Inbox/Projects/Alpha"
                                // becomes "Projects/Alpha", then
                                // folderName "Projects\Alpha", which is looked up and if needed
                                // created under InboxUri.
                                if (relativePath.IndexOf(inboxName + @"/", StringComparison.OrdinalIgnoreCase) != -1)
                                { relativePath = Regex.Replace(relativePath, Regex.Escape(inboxName + @"/"), "", RegexOptions.IgnoreCase); }

                                relativePath = Regex.Replace(relativePath, Regex.Escape(inboxName), "", RegexOptions.IgnoreCase);
                                folderName = relativePath.Replace(@"/", @"\");
                                bool inboxExists = Client.FolderExists(mailboxInfo.InboxUri, folderName, out folderInfo);

                                if (folderInfo == null)
                                { folderInfo = Client.CreateFolder(mailboxInfo.InboxUri, folderName); }

                            }
                            else if (relativePath.IndexOf(deletedItemsName, StringComparison.OrdinalIgnoreCase) != -1 ||
                                relativePath.IndexOf(deletedItemsName + @"/", StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                // Uses the same prefix removal as the inbox branch, resolved under
                                // DeletedItemsUri.
                                if (relativePath.IndexOf(deletedItemsName + @"/", StringComparison.OrdinalIgnoreCase) != -1)
                                { relativePath = relativePath.Replace(deletedItemsName + @"/", ""); }

                                relativePath = relativePath.Replace(deletedItemsName, "");
                                folderName = relativePath.Replace(@"/", @"\");
                                bool deletedItemsExists = Client.FolderExists(mailboxInfo.DeletedItemsUri, folderName, out folderInfo);

                                if (folderInfo == null)
                                { folderInfo = Client.CreateFolder(mailboxInfo.DeletedItemsUri, folderName); }

                            }
                            else if (relativePath.IndexOf(draftsName, StringComparison.OrdinalIgnoreCase) != -1 ||
                                relativePath.IndexOf(draftsName + @"/", StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                // Uses the same prefix removal as the inbox branch, resolved under
                                // DraftsUri.
                                if (relativePath.IndexOf(draftsName + @"/", StringComparison.OrdinalIgnoreCase) != -1)
                                { relativePath = relativePath.Replace(draftsName + @"/", ""); }

                                relativePath = relativePath.Replace(draftsName, "");
                                folderName = relativePath.Replace(@"/", @"\");
                                bool draftsExists = Client.FolderExists(mailboxInfo.DraftsUri, folderName, out folderInfo);

                                if (folderInfo == null)
                                { folderInfo = Client.CreateFolder(mailboxInfo.DraftsUri, folderName); }

                            }
                            else if (relativePath.IndexOf(sentItemsName, StringComparison.OrdinalIgnoreCase) != -1 ||
                                relativePath.IndexOf("Sent Mail", StringComparison.OrdinalIgnoreCase) != -1 ||
                                relativePath.IndexOf(sentItemsName + @"/", StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                // Matches either sentItemsName or the fixed text "Sent Mail". The
                                // sentItemsName/ prefix is removed when present, then "Sent Mail/"
                                // and "Sent Mail", and the rest is resolved under SentItemsUri.
                                if (relativePath.IndexOf(sentItemsName + @"/", StringComparison.OrdinalIgnoreCase) != -1)
                                { relativePath = relativePath.Replace(sentItemsName + @"/", ""); }

                                relativePath = relativePath.Replace("Sent Mail/", "");
                                relativePath = relativePath.Replace("Sent Mail", "");
                                folderName = relativePath.Replace(@"/", @"\");
                                bool sentItemsExists = Client.FolderExists(mailboxInfo.SentItemsUri, folderName, out folderInfo);

                                if (folderInfo == null)
                                { folderInfo = Client.CreateFolder(mailboxInfo.SentItemsUri, folderName); }

                            }
                            else if (relativePath.IndexOf(outboxName, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                // The outboxName/ prefix is removed and the remainder is resolved
                                // under OutboxUri.
                                relativePath = relativePath.Replace(outboxName + @"/", "");

                                folderName = relativePath.Replace(@"/", @"\");
                                bool outboxExists = Client.FolderExists(mailboxInfo.OutboxUri, folderName, out folderInfo);

                                if (folderInfo == null)
                                { folderInfo = Client.CreateFolder(mailboxInfo.OutboxUri, folderName); }

                            }
                            else if (relativePath.IndexOf("Journal", StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                // The journal name is fixed text rather than a value from
                                // LoadLocalizedFolderNames. "Journal/" is removed and the remainder is
                                // resolved under JournalUri.
                                relativePath = relativePath.Replace(@"Journal/", "");

                                folderName = relativePath.Replace(@"/", @"\");
                                bool journalExists = Client.FolderExists(mailboxInfo.JournalUri, folderName, out folderInfo);

                                if (folderInfo == null)
                                { folderInfo = Client.CreateFolder(mailboxInfo.JournalUri, folderName); }

                            }
                            else
                            {
                                // No known folder name matched, so the whole path becomes a folder
                                // chain under the mailbox root.
                                folderName = relativePath.Replace(@"/", @"\");

                                try
                                {
                                    bool rootExists = Client.FolderExists(mailboxInfo.RootUri, folderName, out folderInfo);

                                    if (folderInfo == null)
                                    { folderInfo = Client.CreateFolder(mailboxInfo.RootUri, folderName); }
                                }
                                catch (Exception)
                                {
                                    // If finding or creating that chain throws, a single folder
                                    // named fallbackFolderName at the root is found or created
                                    // instead.
                                    bool fallbackExists = Client.FolderExists(mailboxInfo.RootUri, fallbackFolderName, out folderInfo);

                                    if (folderInfo == null)
                                    { folderInfo = Client.CreateFolder(mailboxInfo.RootUri, fallbackFolderName); }
                                }

                            }
                        }
                        catch { }
                    }
                    catch { }
                }
                else
                {
                    // Nothing is created in this branch. folderInfo is whatever FolderExists
                    // returns through its out parameter.
                    if (isContacts)
                    {
                        folderName = relativePath.Replace(@"/", @"\");

                        // Contacts folders are looked up by the backslash-joined path
                        // currentFolderPath\folderName. For example, currentFolderPath "Work" and
                        // relativePath "Team/Leads" give "Work\Team\Leads".
                        folderPath = currentFolderPath + @"\" + folderName;
                        // The slash separator is turned off only for this lookup and turned back
                        // on afterwards. If FolderExists throws, the restore line is skipped and
                        // the flag stays false until the next reconnect sets it again.
                        Client.UseSlashAsFolderSeparator = false;

                        bool contactsExists = Client.FolderExists(mailboxInfo.ContactsUri, folderPath, out folderInfo);

                        Client.UseSlashAsFolderSeparator = true;
                    }
                    else if (isCalendar)
                    {
                        folderName = relativePath.Replace(@"/", @"\");

                        // Uses the same joined backslash path as the contacts lookup, resolved
                        // against CalendarUri.
                        folderPath = currentFolderPath + @"\" + folderName;
                        // The separator is switched off here for the same reason as in the
                        // contacts lookup, and it is restored the same way.
                        Client.UseSlashAsFolderSeparator = false;

                        bool calendarExists = Client.FolderExists(mailboxInfo.CalendarUri, folderPath, out folderInfo);

                        Client.UseSlashAsFolderSeparator = true;
                    }
                    else
                    {
                        // Other folders are looked up with the folderPath passed in, unchanged,
                        // under a parent chosen from publicFolderCheckBox.
                        string parentUri = string.Empty;

                        // A hidden box or a checked box uses the mailbox root. Only a visible,
                        // unchecked box uses the inbox as the parent.
                        if (publicFolderCheckBox.Visible == false) { parentUri = mailboxInfo.RootUri; }
                        else if (publicFolderCheckBox.Checked) { parentUri = mailboxInfo.RootUri; }
                        else { parentUri = mailboxInfo.InboxUri; }

                        bool folderExists = Client.FolderExists(parentUri, folderPath, out folderInfo);
                    }

                }

            }
            catch (Exception)
            {
            }
        }
    }
}
