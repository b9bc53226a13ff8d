/*
 * Builds the wizard's folder tree for the mail source picked by the current authStage, then resets
 * the form. For the Exchange stages it opens an EWS client and adds a root node. It lists
 * calendar, contact and task items into shared fields, then walks the mailbox root and the Deleted
 * Items folder, labelling each folder with its name and total count. When groupExpandCheck is set,
 * it repeats this for every address in folderNames2 under a machine-name root. Stage 19 uses the
 * Chilkat client held in the imapClient field, while other stages use an Aspose POP3 or IMAP
 * client or hand off to the FillTreeUsingOtherMethods routines. Nodes are added through
 * folderTree.Invoke with the Add delegate, and lastAddedNode is read straight after each call to
 * reach the new node.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Security.Cryptography;

using Aspose.Email;
using Aspose.Email.Mime;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Pop3;
using Aspose.Email.Clients.Smtp;
using App.Resources;


namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Picks one branch by authStage: 41, 75 and 90 go to EWS through proxyHost and
        /// exchangeServer; 5, 6 and 74 go to EWS through ewsUrl; 19 goes to the Chilkat IMAP
        /// client; every other value goes to the POP3 or Aspose IMAP path. Failures on a single
        /// folder are swallowed and only skip that folder, while a failure on a whole mailbox shows
        /// a warning box. cancelRequested is polled inside each folder loop and stops only the loop
        /// it is checked in.
        /// </summary>
        public void FillTree()
        {
            // All three of these stage values build the client the same way, from proxyHost,
            // userName3, password2 and exchangeServer.
            if (authStage == 41 || authStage == 75 || authStage == 90)
            {
                try
                {
                    // With groupExpandCheck set, each address in folderNames2 gets its own node
                    // and its own folder walk under one machine-name root; otherwise only the
                    // signed-in mailbox is shown.
                    if (groupExpandCheck.Checked)
                    {
                        // One client serves every user in the loop. Impersonation below switches
                        // it per address, and it is disposed only after the loop ends.
                        IEWSClient client = EWSClient.GetEWSClient(proxyHost, userName3, password2, exchangeServer);
                        // Control.Invoke runs AddTreeNode on the thread that owns folderTree and waits
                        // for it to return, so lastAddedNode on the next line is read after the
                        // add has run. A null parent makes this a top-level node.
                        this.folderTree.Invoke(new Add(AddTreeNode), new object[] { null, System.Environment.MachineName, 24, 24 });
                        TreeNode TNRoot = lastAddedNode;

                        // Each pass has its own try, so one user whose mailbox cannot be read
                        // shows a warning naming that address and the loop moves on to the next
                        // address. An empty folderNames2 leaves just the root node.
                        for (int iterator = 0; iterator < folderNames2.Count; iterator++)
                        {
                            try
                            {

                                this.folderTree.Invoke(new Add(AddTreeNode), new object[] { TNRoot, folderNames2[iterator], 25, 25 });
                                // TN is the parent for this user's personal folders until the
                                // Archive section reassigns it.
                                TreeNode TN = lastAddedNode;
                                TN.Tag = folderNames2[iterator];

                                //Trying to impersonate
                                try
                                {
                                    // A failed impersonation is ignored. GetMailboxInfo is still
                                    // tried for the address, and if that throws, the user's catch
                                    // below reports the exception text.
                                    client.ImpersonateUser(ItemChoice.SmtpAddress, folderNames2[iterator]);
                                }
                                catch (Exception) { }

                                ExchangeMailboxInfo mailboxInfo = client.GetMailboxInfo(folderNames2[iterator]);
                                #region OtherItemTypes
                                // Calendar, contact and task items go into excludedFolderNames,
                                // folderNames and sourceFolderPaths in that order. Each call fails
                                // on its own without stopping the others, and a failed call leaves
                                // its field as it was, so in this loop it can still hold the
                                // previous user's items. After the loop, the fields hold the lists
                                // of the last user read.
                                try
                                {
                                    excludedFolderNames = client.ListItems(mailboxInfo.CalendarUri);
                                }
                                catch { };
                                try
                                {
                                    folderNames = client.ListItems(mailboxInfo.ContactsUri);
                                }
                                catch { };
                                try
                                {
                                    sourceFolderPaths = client.ListItems(mailboxInfo.TasksUri);
                                }
                                catch { };
                                #endregion
                                #region PersonalFolders
                                // Only the direct subfolders of the mailbox root get nodes here;
                                // deeper levels are handed to LoadFolderTree.
                                string Directory = mailboxInfo.RootUri;
                                try
                                {
                                    ExchangeFolderInfo folder = client.GetFolderInfo(Directory);
                                    ExchangeFolderInfoCollection folders = client.ListSubFolders(folder);
                                    foreach (ExchangeFolderInfo subfolder in folders)
                                    {
                                        try
                                        {
                                            // Cancelling only breaks this foreach; the Archive
                                            // section for this user and the remaining users still
                                            // run.
                                            if (cancelRequested)
                                                break;
                                            int depth = 0;
                                            // Label example: DisplayName Inbox with TotalCount 42
                                            // gives "Inbox (42)". The folder Uri is passed as the
                                            // path, with an empty separator.
                                            String label = subfolder.DisplayName + " (" + subfolder.TotalCount + ")";
                                            // TN goes by ref, so AddFolderPathToTree may change
                                            // which node TN refers to, both for the next subfolder
                                            // and for the Archive node added later. depth starts
                                            // at zero for each folder.
                                            AddFolderPathToTree(label, ref TN, ref depth, subfolder.Uri, "");
                                            // The children are listed here and passed to
                                            // LoadFolderTree with lastAddedNode as the parent and
                                            // this EWS client. The IMAP slot is null. If listing
                                            // throws, this subfolder simply gets no descendants.
                                            ExchangeFolderInfoCollection childFolders = client.ListSubFolders(subfolder);
                                            LoadFolderTree(string.Empty, lastAddedNode, null, client, childFolders);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                #endregion
                                #region Archive
                                // The Archive group is filled from the folder at the path
                                // "\Deleted Items".
                                Directory = "\\Deleted Items";
                                try
                                {
                                    // The Archive node is created only after both GetFolderInfo
                                    // and ListSubFolders succeed, so a failure in either adds no
                                    // Archive node at all.
                                    ExchangeFolderInfo folder = client.GetFolderInfo(Directory);
                                    ExchangeFolderInfoCollection folders = client.ListSubFolders(folder);
                                    // The Archive node hangs under whatever TN holds after the
                                    // personal-folder loop. It then becomes TN, so the
                                    // deleted-items subfolders are placed under it.
                                    this.folderTree.Invoke(new Add(AddTreeNode), new object[] { TN, "\\Archive", 6, 6 });
                                    TN = lastAddedNode;
                                    TN.Tag = "\\Archive";
                                    foreach (ExchangeFolderInfo subfolder in folders)
                                    {
                                        try
                                        {
                                            if (cancelRequested)
                                                break;
                                            int depth = 0;
                                            // Labels and descendants are built exactly as for the
                                            // personal folders, for example "Old (3)" for a
                                            // subfolder Old holding three items.
                                            String label = subfolder.DisplayName + " (" + subfolder.TotalCount + ")";
                                            AddFolderPathToTree(label, ref TN, ref depth, subfolder.Uri, "");
                                            ExchangeFolderInfoCollection childFolders = client.ListSubFolders(subfolder);
                                            LoadFolderTree(string.Empty, lastAddedNode, null, client, childFolders);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                #endregion
                            }
                            catch (Exception exc)
                            {
                                // Only failures outside the inner try blocks reach this catch,
                                // such as AddTreeNode or GetMailboxInfo throwing. The message adds the
                                // address and exc.Message, and the loop continues with the next
                                // address.
                                MessageBoxButtons btn = MessageBoxButtons.OK;
                                string strMessage = "Unable to get data for user: " + folderNames2[iterator] + " using the supplied user credentials." + System.Environment.NewLine + System.Environment.NewLine + "Exception: " + exc.Message + System.Environment.NewLine;
                                DialogResult dialogResult = MessageBox.Show(strMessage, dialogTitle, btn, MessageBoxIcon.Warning);
                            }
                        }
                        // ResetFormState runs once after all users, however many failed. The
                        // client is then disposed, with any error ignored.
                        ResetFormState();
                        try { client.Dispose(); }
                        catch { }
                    }
                    else
                    {
                        // The client and GetMailboxInfo sit outside the inner try, so a failed
                        // login here falls to the outer catch of this branch, which shows the same
                        // warning and also resets the form.
                        IEWSClient client = EWSClient.GetEWSClient(proxyHost, userName3, password2, exchangeServer);
                        ExchangeMailboxInfo mailboxInfo = client.GetMailboxInfo();
                        try
                        {
                            // Without group mode, a single top-level "Mailboxes" node is the
                            // parent for the whole mailbox.
                            this.folderTree.Invoke(new Add(AddTreeNode), new object[] { null, "Mailboxes", 0, 0 });
                            TreeNode TN = lastAddedNode;
                            TN.Tag = "Mailboxes";
                            #region OtherItemTypes
                            try
                            {
                                // Same three item lists as in group mode, each failing on its own
                                // and leaving its field unchanged on failure.
                                excludedFolderNames = client.ListItems(mailboxInfo.CalendarUri);
                            }
                            catch { };
                            try
                            {
                                folderNames = client.ListItems(mailboxInfo.ContactsUri);
                            }
                            catch { };
                            try
                            {
                                sourceFolderPaths = client.ListItems(mailboxInfo.TasksUri);
                            }
                            catch { };
                            #endregion
                            #region PersonalFolders
                            // Walks the root's direct subfolders; each one gets a "name (count)"
                            // node and its children are loaded through LoadFolderTree.
                            string Directory = mailboxInfo.RootUri;
                            try
                            {
                                ExchangeFolderInfo folder = client.GetFolderInfo(Directory);
                                ExchangeFolderInfoCollection folders = client.ListSubFolders(folder);
                                foreach (ExchangeFolderInfo subfolder in folders)
                                {
                                    try
                                    {
                                        if (cancelRequested)
                                            break;
                                        int depth = 0;
                                        String label = subfolder.DisplayName + " (" + subfolder.TotalCount + ")";
                                        AddFolderPathToTree(label, ref TN, ref depth, subfolder.Uri, "");
                                        ExchangeFolderInfoCollection childFolders = client.ListSubFolders(subfolder);
                                        LoadFolderTree(string.Empty, lastAddedNode, null, client, childFolders);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            catch
                            {
                            }
                            #endregion
                            #region Archive
                            // If "\Deleted Items" cannot be opened or listed, the tree simply has
                            // no Archive node for this mailbox.
                            Directory = "\\Deleted Items";
                            try
                            {
                                ExchangeFolderInfo folder = client.GetFolderInfo(Directory);
                                ExchangeFolderInfoCollection folders = client.ListSubFolders(folder);
                                this.folderTree.Invoke(new Add(AddTreeNode), new object[] { TN, "\\Archive", 6, 6 });
                                TN = lastAddedNode;
                                TN.Tag = "\\Archive";

                                foreach (ExchangeFolderInfo subfolder in folders)
                                {
                                    try
                                    {
                                        if (cancelRequested)
                                            break;
                                        int depth = 0;
                                        String label = subfolder.DisplayName + " (" + subfolder.TotalCount + ")";
                                        AddFolderPathToTree(label, ref TN, ref depth, subfolder.Uri, "");
                                        ExchangeFolderInfoCollection childFolders = client.ListSubFolders(subfolder);
                                        LoadFolderTree(string.Empty, lastAddedNode, null, client, childFolders);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            catch
                            {
                            }
                            #endregion
                            // Reached only when nothing escaped the inner blocks. The catch below
                            // resets as well, so the form is reset on both outcomes.
                            ResetFormState();
                        }
                        catch
                        {
                            MessageBoxButtons btn = MessageBoxButtons.OK;
                            DialogResult dialogResult = MessageBox.Show("Unable to get mailbox data using the supplied user credentials.", dialogTitle, btn, MessageBoxIcon.Warning);
                            ResetFormState();
                        }

                        try
                        {
                            // Disposing happens after either outcome; a failure while disposing is
                            // ignored.
                            client.Dispose();
                        }
                        catch
                        { }
                    }
                }

                catch
                {
                    // Catches failures in building the client or reading mailbox info, and shows
                    // the same warning as the inner handlers.
                    MessageBoxButtons btn = MessageBoxButtons.OK;
                    DialogResult dialogResult = MessageBox.Show("Unable to get mailbox data using the supplied user credentials.", dialogTitle, btn, MessageBoxIcon.Warning);
                    ResetFormState();
                }
            }
            else if (authStage == 5 || authStage == 6 || authStage == 74)
            {
                try
                {
                    // Only stage 5 offers the per-user loop here; stages 6 and 74 always take the
                    // single-mailbox branch, even with groupExpandCheck set.
                    if (authStage == 5 && groupExpandCheck.Checked)
                    {
                        // In group mode this client is built only from ewsUrl and credential, and
                        // is shared by every address in the loop below.
                        IEWSClient client = EWSClient.GetEWSClient(ewsUrl, credential);
                        this.folderTree.Invoke(new Add(AddTreeNode), new object[] { null, System.Environment.MachineName, 24, 24 });
                        TreeNode TNRoot = lastAddedNode;


                        // Each address runs through the same steps as in the proxy-host branch:
                        // its own node, impersonation, item lists, personal folders and then the
                        // Archive group.
                        for (int iterator = 0; iterator < folderNames2.Count; iterator++)
                        {
                            try
                            {

                                this.folderTree.Invoke(new Add(AddTreeNode), new object[] { TNRoot, folderNames2[iterator], 25, 25 });
                                TreeNode TN = lastAddedNode;
                                TN.Tag = folderNames2[iterator];

                                //Trying to impersonate
                                try
                                {
                                    // Failure to impersonate is ignored; GetMailboxInfo for the
                                    // address decides whether this user is reported as failed.
                                    client.ImpersonateUser(ItemChoice.SmtpAddress, folderNames2[iterator]);

                                }
                                catch (Exception) { }

                                // If this throws, no folders are added for the user, but the
                                // user's node added above stays in the tree.
                                ExchangeMailboxInfo mailboxInfo = client.GetMailboxInfo(folderNames2[iterator]);
                                #region OtherItemTypes
                                try
                                {
                                    excludedFolderNames = client.ListItems(mailboxInfo.CalendarUri);
                                }
                                catch { };
                                try
                                {
                                    folderNames = client.ListItems(mailboxInfo.ContactsUri);
                                }
                                catch { };
                                try
                                {
                                    sourceFolderPaths = client.ListItems(mailboxInfo.TasksUri);
                                }
                                catch { };
                                #endregion
                                #region PersonalFolders
                                string Directory = mailboxInfo.RootUri;
                                try
                                {
                                    ExchangeFolderInfo folder = client.GetFolderInfo(Directory);
                                    ExchangeFolderInfoCollection folders = client.ListSubFolders(folder);
                                    foreach (ExchangeFolderInfo subfolder in folders)
                                    {
                                        try
                                        {
                                            // Cancel ends only this user's subfolder loop; the
                                            // Archive section and the next address still run.
                                            if (cancelRequested)
                                                break;
                                            int depth = 0;
                                            String label = subfolder.DisplayName + " (" + subfolder.TotalCount + ")";
                                            AddFolderPathToTree(label, ref TN, ref depth, subfolder.Uri, "");
                                            ExchangeFolderInfoCollection childFolders = client.ListSubFolders(subfolder);
                                            LoadFolderTree(string.Empty, lastAddedNode, null, client, childFolders);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                #endregion
                                #region Archive
                                Directory = "\\Deleted Items";
                                try
                                {
                                    ExchangeFolderInfo folder = client.GetFolderInfo(Directory);
                                    ExchangeFolderInfoCollection folders = client.ListSubFolders(folder);
                                    // The Archive node goes under the TN left by the
                                    // personal-folder loop and then becomes the parent for the
                                    // deleted-items subfolders.
                                    this.folderTree.Invoke(new Add(AddTreeNode), new object[] { TN, "\\Archive", 6, 6 });
                                    TN = lastAddedNode;
                                    TN.Tag = "\\Archive";
                                    foreach (ExchangeFolderInfo subfolder in folders)
                                    {
                                        try
                                        {
                                            if (cancelRequested)
                                                break;
                                            int depth = 0;
                                            String label = subfolder.DisplayName + " (" + subfolder.TotalCount + ")";
                                            AddFolderPathToTree(label, ref TN, ref depth, subfolder.Uri, "");
                                            ExchangeFolderInfoCollection childFolders = client.ListSubFolders(subfolder);
                                            LoadFolderTree(string.Empty, lastAddedNode, null, client, childFolders);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                #endregion
                            }
                            catch (Exception exc)
                            {
                                MessageBoxButtons btn = MessageBoxButtons.OK;
                                // The warning names the address and the exception text. Only this
                                // address is skipped and the loop goes on.
                                string strMessage = "Unable to get data for user: " + folderNames2[iterator] + " using the supplied user credentials." + System.Environment.NewLine + System.Environment.NewLine + "Exception: " + exc.Message + System.Environment.NewLine;
                                DialogResult dialogResult = MessageBox.Show(strMessage, dialogTitle, btn, MessageBoxIcon.Warning);
                            }
                        }
                        // After every address has been tried the form is reset once, then the
                        // shared client is disposed.
                        ResetFormState();
                        try { client.Dispose(); }
                        catch { }
                    }
                    else
                    {
                        IEWSClient client;
                        // A non-null credential object takes priority; otherwise the stored user
                        // name and password build the client.
                        if (credential != null)
                            client = EWSClient.GetEWSClient(ewsUrl, credential);
                        else
                            client = EWSClient.GetEWSClient(ewsUrl, userName3, password2);
                        // Outside the inner try: a failure here goes to the outer catch of this
                        // branch, which warns and resets the form.
                        ExchangeMailboxInfo mailboxInfo = client.GetMailboxInfo();

                        try
                        {
                            TreeNode TN = null;
                            // Stage 74 labels the root "Exchange on-premise"; stages 5 and 6 label
                            // it "Exchange Online". The tag repeats the label.
                            if (authStage == 74)
                            {
                                this.folderTree.Invoke(new Add(AddTreeNode), new object[] { null, "Exchange on-premise", 0, 0 });
                                TN = lastAddedNode;
                                TN.Tag = "Exchange on-premise";
                            }
                            else
                            {
                                this.folderTree.Invoke(new Add(AddTreeNode), new object[] { null, "Exchange Online", 0, 0 });
                                TN = lastAddedNode;
                                TN.Tag = "Exchange Online";
                            }
                            #region OtherItemTypes
                            try
                            {
                                // Calendar, contact and task items are loaded into the shared
                                // fields; each call may fail without affecting the others.
                                excludedFolderNames = client.ListItems(mailboxInfo.CalendarUri);
                            }
                            catch { };
                            try
                            {
                                folderNames = client.ListItems(mailboxInfo.ContactsUri);
                            }
                            catch { };
                            try
                            {
                                sourceFolderPaths = client.ListItems(mailboxInfo.TasksUri);
                            }
                            catch { };
                            #endregion
                            #region PersonalFolders
                            string Directory = mailboxInfo.RootUri;
                            try
                            {
                                ExchangeFolderInfo folder = client.GetFolderInfo(Directory);
                                ExchangeFolderInfoCollection folders = client.ListSubFolders(folder);
                                foreach (ExchangeFolderInfo subfolder in folders)
                                {
                                    try
                                    {
                                        // Cancel stops the personal-folder walk, but the Archive
                                        // group below is still read.
                                        if (cancelRequested)
                                            break;
                                        int depth = 0;
                                        String label = subfolder.DisplayName + " (" + subfolder.TotalCount + ")";
                                        AddFolderPathToTree(label, ref TN, ref depth, subfolder.Uri, "");
                                        ExchangeFolderInfoCollection childFolders = client.ListSubFolders(subfolder);
                                        LoadFolderTree(string.Empty, lastAddedNode, null, client, childFolders);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            catch
                            {
                            }
                            #endregion
                            #region Archive
                            Directory = "\\Deleted Items";
                            try
                            {
                                // As in the other branches, the Archive node exists only if
                                // "\Deleted Items" can be opened and listed.
                                ExchangeFolderInfo folder = client.GetFolderInfo(Directory);
                                ExchangeFolderInfoCollection folders = client.ListSubFolders(folder);
                                this.folderTree.Invoke(new Add(AddTreeNode), new object[] { TN, "\\Archive", 6, 6 });
                                TN = lastAddedNode;
                                TN.Tag = "\\Archive";

                                foreach (ExchangeFolderInfo subfolder in folders)
                                {
                                    try
                                    {
                                        if (cancelRequested)
                                            break;
                                        int depth = 0;
                                        String label = subfolder.DisplayName + " (" + subfolder.TotalCount + ")";
                                        AddFolderPathToTree(label, ref TN, ref depth, subfolder.Uri, "");
                                        ExchangeFolderInfoCollection childFolders = client.ListSubFolders(subfolder);
                                        LoadFolderTree(string.Empty, lastAddedNode, null, client, childFolders);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            catch
                            {
                            }
                            #endregion
                            // Resetting here and in the catch below means the form is reset
                            // whether or not the walk failed.
                            ResetFormState();
                        }
                        catch
                        {
                            MessageBoxButtons btn = MessageBoxButtons.OK;
                            DialogResult dialogResult = MessageBox.Show("Unable to get mailbox data using the supplied user credentials.", dialogTitle, btn, MessageBoxIcon.Warning);
                            ResetFormState();
                        }
                        try
                        {
                            client.Dispose();
                        }
                        catch
                        { }
                    }
                }
                catch
                {
                    MessageBoxButtons btn = MessageBoxButtons.OK;
                    // Covers failures in creating the client or reading mailbox info for stages 5,
                    // 6 and 74.
                    DialogResult dialogResult = MessageBox.Show("Unable to get mailbox data using the supplied user credentials.", dialogTitle, btn, MessageBoxIcon.Warning);
                    ResetFormState();
                }

            }
            else if (authStage == 19)
            {
                try
                {
                    // Drops any earlier session of the shared Chilkat client before reconnecting;
                    // a failure here is ignored.
                    imapClient.Disconnect();
                }
                catch { }
                try
                {
                    // tempFolder is what Connect receives here. login starts as true, so when the
                    // connection fails only the connected flag decides the check below.
                    bool connected = imapClient.Connect(tempFolder);
                    bool login = true;

                    if (connected)
                        login = imapClient.Login(userName3, password2);

                    // On either failure the user sees an error box, the client is disconnected and
                    // the method returns without calling ResetFormState.
                    if (!connected || !login)
                    {
                        MessageBoxButtons btn = MessageBoxButtons.OK;
                        DialogResult dialogResult1 = MessageBox.Show("Unable to get the Imap Data using the supplied server and user credentials.", dialogTitle, btn, MessageBoxIcon.Hand);
                        try
                        {
                            imapClient.Disconnect();
                        } catch { }
                        return;
                    }

                    try
                    {
                        TreeNode TN = null;
                        // An existing top-level node keyed by the machine name is reused, so an
                        // account added later goes under the same root; otherwise a new root is
                        // created.
                        if (folderTree.Nodes.ContainsKey(System.Environment.MachineName))
                        {
                            TN = folderTree.Nodes[System.Environment.MachineName];
                        }
                        else
                        {
                            this.folderTree.Invoke(new Add(AddTreeNode), new object[] { null, System.Environment.MachineName, 24, 24 });
                            TN = lastAddedNode;
                        }
                        // The account node is tagged with accountAddress and becomes the parent
                        // for every mailbox of this account.
                        this.folderTree.Invoke(new Add(AddTreeNode), new object[] { TN, accountAddress, 0, 0 });
                        TN = lastAddedNode;
                        TN.Tag = accountAddress;
                        // An empty reference with the * pattern asks the IMAP server for every
                        // mailbox name at any depth.
                        Chilkat.Mailboxes mailboxes = imapClient.ListMailboxes("", "*");
                        // SeparatorChar is the server's hierarchy separator; turning it into a
                        // char array lets Split break names on it.
                        char[] splitter = imapClient.SeparatorChar.ToCharArray();

                        for (int i = 0; i < mailboxes.Count; i++)
                        {
                            try
                            {
                                if (cancelRequested)
                                    break;
                                // The name is rebuilt with the server's separator, so
                                // "INBOX/Work/Old" with separator "/" stays "INBOX/Work/Old".
                                // This rebuilt name is what SelectMailbox receives.
                                string[] sa = mailboxes.GetName(i).Split(splitter);
                                string strMailbox = sa[0];
                                for (int n = 1; n < sa.Length; n++)
                                    strMailbox += imapClient.SeparatorChar + sa[n];

                                // A mailbox that cannot be selected is skipped and gets no node.
                                // Once selected, NumMessages gives its count, so the label reads,
                                // for example, "INBOX/Work (12)".
                                if (imapClient.SelectMailbox(strMailbox))
                                {
                                    int messageCount = imapClient.NumMessages;
                                    String label = strMailbox + StringTable.GetString(10861) + messageCount + ")";
                                    int depth = 0;
                                    // The same label is passed as both text and path, along with
                                    // the server separator string; depth starts at zero
                                    // for each mailbox.
                                    AddFolderPathToTree(label, ref TN, ref depth, label, imapClient.SeparatorChar);
                                }
                            }
                            catch
                            {
                            }
                        }
                        // With BatchModeCheckBox checked the form is left as it is after this
                        // account; otherwise it is reset.
                        if (!BatchModeCheckBox.Checked)
                            ResetFormState();
                    }
                    catch 
                    {
                        MessageBoxButtons btn = MessageBoxButtons.OK;
                        DialogResult dialogResult = MessageBox.Show("Unable to get mailbox data using the supplied user credentials.", dialogTitle, btn, MessageBoxIcon.Warning);
                        ResetFormState();
                    }
                }
                catch{
                }
            }
            else
            {
                // Once hasSearchCompleted is true and currentSection is "DEFAULT", this branch
                // reads the account over POP3 and always returns, so the IMAP code further down
                // only runs in other states.
                if (hasSearchCompleted && currentSection == "DEFAULT")
                {
                    // defaultStepIndex 1 hands the whole job to
                    // FillTreeUsingOtherMethodsUsingPOP3.
                    if (defaultStepIndex == 1)
                    {
                        FillTreeUsingOtherMethodsUsingPOP3();
                        return;
                    }
                    try
                    {
                        // The client is built from lastServer, serverPort2 and the stored
                        // credentials; no node is added until the try below.
                        Pop3Client pop3Client = new Pop3Client(lastServer, serverPort2, userName3, password2);
                        // With advanced options on, security is negotiated automatically and
                        // traffic goes through a SOCKS proxy. Convert.ToInt32 throws on a
                        // proxyPort that is not a number, and the outer catch turns that into the
                        // credentials warning.
                        if (AdvancedOptionsCheckBox.Checked)
                        {
                            pop3Client.SecurityOptions = SecurityOptions.Auto;
                            SocksProxy proxy = new SocksProxy(proxyHost2, System.Convert.ToInt32(proxyPort));
                            pop3Client.Proxy = proxy;
                        }

                        try
                        {
                            TreeNode TN = null;
                            // The machine-name root is reused when present, as in the IMAP paths,
                            // and the account node is added beneath it.
                            if (folderTree.Nodes.ContainsKey(System.Environment.MachineName))
                            {
                                TN = folderTree.Nodes[System.Environment.MachineName];
                            }
                            else
                            {
                                this.folderTree.Invoke(new Add(AddTreeNode), new object[] { null, System.Environment.MachineName, 24, 24 });
                                TN = lastAddedNode;
                            }
                            this.folderTree.Invoke(new Add(AddTreeNode), new object[] { TN, accountAddress, 0, 0 });
                            TN = lastAddedNode;
                            TN.Tag = accountAddress;

                            string strMailbox = "STATUS " + accountAddress + " (MESSAGES UNSEEN)";
                            String label;
                            // POP3 offers one mailbox, so only an INBOX node is added. For
                            // example, MessageCount 5 gives both the label and the path "INBOX
                            // (5)". If GetMailboxInfo fails, the account node stays empty and no
                            // message is shown.
                            try
                            {
                                int depth = 0;
                                Pop3MailboxInfo pop3MB = pop3Client.GetMailboxInfo();
                                label = "INBOX" + " (" + pop3MB.MessageCount + ")";
                                string strPath = label;
                                label = label.Replace("INBOX (STATUS)", "");
                                AddFolderPathToTree(label, ref TN, ref depth, strPath, "");
                            }
                            catch { }
                            // In batch mode the form state is kept after the account is read.
                            if (!BatchModeCheckBox.Checked)
                                ResetFormState();
                        }
                        catch
                        {
                            MessageBoxButtons btn = MessageBoxButtons.OK;
                            DialogResult dialogResult = MessageBox.Show("Unable to get mailbox data using the supplied user credentials.", dialogTitle, btn, MessageBoxIcon.Warning);
                            ResetFormState();
                        }
                        try
                        {
                            // Disposed after either outcome of the tree build; errors while
                            // disposing are ignored.
                            pop3Client.Dispose();
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                        MessageBoxButtons btn = MessageBoxButtons.OK;
                        DialogResult dialogResult = MessageBox.Show("Unable to get mailbox data using the supplied user credentials.", dialogTitle, btn, MessageBoxIcon.Warning);
                        ResetFormState();
                    }
                    // Keeps the POP3 case from falling through into the IMAP code below.
                    return;
                }

                // Outside the POP3 state, defaultStepIndex 1 sends the work to
                // FillTreeUsingOtherMethods; any other value uses the Aspose IMAP client below.
                if (defaultStepIndex == 1)
                {
                    FillTreeUsingOtherMethods();
                    return;
                }
                try
                {
                    // This local ImapClient hides the Chilkat imapClient field within this scope.
                    // The same advanced-options rule as for POP3 applies to it.
                    ImapClient imapClient = new ImapClient(lastServer, serverPort2, userName3, password2);
                    if (AdvancedOptionsCheckBox.Checked)
                    {
                        imapClient.SecurityOptions = SecurityOptions.Auto;
                        SocksProxy proxy = new SocksProxy(proxyHost2, System.Convert.ToInt32(proxyPort));
                        imapClient.Proxy = proxy;
                    }
                    // folderInfo is reset to null for each folder, so a failed GetFolderInfo
                    // cannot carry the previous folder's count onto this one.
                    ImapFolderInfo folderInfo = null;
                    try
                    {
                        TreeNode TN = null;
                        if (folderTree.Nodes.ContainsKey(System.Environment.MachineName))
                        {
                            TN = folderTree.Nodes[System.Environment.MachineName];
                        }
                        else
                        {
                            this.folderTree.Invoke(new Add(AddTreeNode), new object[] { null, System.Environment.MachineName, 24, 24 });
                            TN = lastAddedNode;
                        }
                        this.folderTree.Invoke(new Add(AddTreeNode), new object[] { TN, accountAddress, 0, 0 });
                        TN = lastAddedNode;
                        TN.Tag = accountAddress;
                        // The first pass lists folders for a name built from accountAddress, in
                        // the form "STATUS address (MESSAGES UNSEEN)"; the second pass lists with
                        // no name.
                        string strSpecialFolderDummy = "STATUS " + accountAddress + " (MESSAGES UNSEEN)";
                        ImapFolderInfoCollection folderInfos = imapClient.ListFolders(strSpecialFolderDummy, true);
                        foreach (ImapFolderInfo listedFolder in folderInfos)
                        {
                            try
                            {
                                if (cancelRequested)
                                    break;
                                int depth = 0;
                                folderInfo = null;
                                try
                                {
                                    // When GetFolderInfo fails, the label falls back to the listed
                                    // name with a count of 0, for example "Drafts (0)"; otherwise
                                    // it uses TotalMessageCount, for example "INBOX (17)".
                                    folderInfo = imapClient.GetFolderInfo(listedFolder.Name);
                                }
                                catch
                                { }
                                string label = string.Empty;
                                if (folderInfo == null)
                                {
                                    label = listedFolder.Name + StringTable.GetString(10861) + 0 + ")";
                                }
                                else
                                    label = folderInfo.Name + StringTable.GetString(10861) + folderInfo.TotalMessageCount + ")";
                                // strPath keeps the label as it was before Replace, so the path
                                // passed on still holds any "INBOX (STATUS)" text that the shown
                                // label loses.
                                string strPath = label;
                                label = label.Replace("INBOX (STATUS)", "");
                                // AddFolderPathToTree receives the server's Delimiter.
                                // LoadFolderTree then receives the raw folder name, the current TN
                                // and this IMAP client, with nulls where the EWS calls pass a
                                // client and a folder collection.
                                AddFolderPathToTree(label, ref TN, ref depth, strPath, imapClient.Delimiter);
                                LoadFolderTree(listedFolder.Name, TN, imapClient, null, null);
                            }
                            catch
                            { }
                        }
                        //Loads subfolderInfo
                        folderInfos = imapClient.ListFolders(true);
                        // Each folder from this listing goes through the same steps as in the
                        // first pass: fetch info, build the label with its count, add it to the
                        // tree and load its children.
                        foreach (ImapFolderInfo listedFolder in folderInfos)
                        {
                            try
                            {
                                if (cancelRequested)
                                    break;
                                int depth = 0;
                                folderInfo = null;
                                try
                                {
                                    folderInfo = imapClient.GetFolderInfo(listedFolder.Name);
                                }
                                catch
                                { }
                                string label = string.Empty;
                                if (folderInfo == null)
                                {
                                    label = listedFolder.Name + StringTable.GetString(10861) + 0 + ")";
                                }
                                else
                                    label = folderInfo.Name + StringTable.GetString(10861) + folderInfo.TotalMessageCount + ")";
                                string strPath = label;
                                label = label.Replace("INBOX (STATUS)", "");
                                AddFolderPathToTree(label, ref TN, ref depth, strPath, imapClient.Delimiter);
                                LoadFolderTree(listedFolder.Name, TN, imapClient, null, null);
                            }
                            catch
                            { }
                        }
                        // Unless batch mode is on, the form is reset once both passes are done.
                        if (!BatchModeCheckBox.Checked)
                            ResetFormState();
                    }
                    catch
                    {
                        MessageBoxButtons btn = MessageBoxButtons.OK;
                        DialogResult dialogResult = MessageBox.Show("Unable to get mailbox data using the supplied user credentials.", dialogTitle, btn, MessageBoxIcon.Warning);
                        ResetFormState();
                    }
                    try
                    {
                        // The IMAP client is disposed after either outcome; errors while disposing
                        // are ignored.
                        imapClient.Dispose();
                    }
                    catch
                    {
                    }
                }
                catch
                {
                    // Catches failures in creating or configuring the client, such as a proxy port
                    // that is not a number, and shows the credentials warning.
                    MessageBoxButtons btn = MessageBoxButtons.OK;
                    DialogResult dialogResult = MessageBox.Show("Unable to get mailbox data using the supplied user credentials.", dialogTitle, btn, MessageBoxIcon.Warning);
                    ResetFormState();
                }
            }
        }
    }
}
