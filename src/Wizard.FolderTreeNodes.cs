/*
 * Builds a checkable folder tree for mail accounts, labelling each folder as "Name[count]", and
 * handles a few events of the wizard window. LoadFolderTree walks Exchange folders recursively or
 * lists IMAP folders through Aspose.Email clients, while the two FillTree methods connect through
 * MailBee.NET, optionally over a SOCKS5 proxy, and add a machine node, an account node and the
 * folders under it. Every folder path goes through AddFolderPathToTree, which splits it on a
 * delimiter and reuses or creates one node per segment. Nodes are created on the tree's thread by
 * invoking AddTreeNode, which hands the new node back through the shared field lastAddedNode, so callers
 * read that field right after each Invoke. The folder loops stop early when cancelRequested, the
 * flag set by the cancel prompt, is true.
 */
#region symbolnsaliases
using System;
using System.Windows.Forms;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Imap;
#endregion

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        #region symbolpart_13d59cc2
        #region symbolpart_f46040b3
        /// <summary>
        /// Exports the first selected attachment; the position of the selected item in
        /// attachmentList is used as the index into attachments, so both lists must hold the same
        /// entries in the same order.
        /// </summary>
        private void SaveSelectedAttachment(object sender, EventArgs e)
        {
            // With nothing selected the user is told to select an item and nothing is saved.
            if (attachmentList.SelectedItems.Count <= 0)
            {
                DialogResult result = MessageBox.Show("Select item to export!");
                return;
            }
            Aspose.Email.Mapi.MapiAttachment Attachment = attachments[attachmentList.Items.IndexOf(attachmentList.SelectedItems[0])];
            // The filter text is the extension of FileName and the pattern comes from DisplayName,
            // e.g. "report.pdf" for both gives ".pdf|*.pdf"; with no extension both parts are
            // empty and the filter is "|*".
            saveDialog.Filter = System.IO.Path.GetExtension(Attachment.FileName) + "|*" + System.IO.Path.GetExtension(Attachment.DisplayName);
            saveDialog.FileName = System.IO.Path.GetFileName(Attachment.FileName);
            // The file is written only when the user confirms the dialog, to the path they chose.
            if (saveDialog.ShowDialog() == DialogResult.OK)
                Attachment.Save(saveDialog.FileName);
        }

        /// <summary>
        /// Expands the changed node's whole subtree and copies its new check state to its direct
        /// children. Each child assignment raises AfterCheck again for that child, so the state
        /// cascades through all descendants. Both branches copy the parent's state, so checking and
        /// unchecking behave the same way; nodes without children are only expanded.
        /// </summary>
        private void OnFolderTreeAfterCheck(object sender, TreeViewEventArgs e)
        {
            e.Node.ExpandAll();
            if (e.Node.Nodes.Count != 0)
            {
                if (e.Node.Checked)
                {
                    this.CheckChildNodes(e.Node);
                }
                else
                {
                    this.CopyCheckToChildNodes(e.Node);
                }
            }
        }

        #endregion
        #region symbolpart_45992d9e
        /// <summary>
        /// Gives every direct child the parent's Checked value; grandchildren are reached through
        /// the AfterCheck events that each assignment raises.
        /// </summary>
        private void CheckChildNodes(TreeNode spNode)
        {
            foreach (TreeNode SpNod in spNode.Nodes)
            {
                SpNod.Checked = spNode.Checked;
            }
        }


        /// <summary>
        /// Used when a node is unchecked; like CheckChildNodes, it sets each direct child to the
        /// parent's state and relies on AfterCheck for deeper levels.
        /// </summary>
        private void CopyCheckToChildNodes(TreeNode spNode)
        {
            foreach (TreeNode SpNod in spNode.Nodes)
            {
                SpNod.Checked = spNode.Checked;
            }
        }

        /// <summary>
        /// Asks only while loadWorker exists and is busy; otherwise nothing changes. Yes sets
        /// cancelRequested and No clears it. The flag is only a request: the folder loops in this
        /// class test it at the start of each folder and break out.
        /// </summary>
        private void ConfirmCancelRunningLoad(object sender, EventArgs e)
        {
            bool IsWorkerBusy = false;
            if (loadWorker != null)
                if (loadWorker.IsBusy)
                    IsWorkerBusy = true;
            if (IsWorkerBusy)
            {
                // The question text is read from the application string table by its numeric id.
                string message = App.Resources.StringTable.GetString(53367);
                System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(message, dialogTitle, buttons, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                    cancelRequested = true;
                else
                    cancelRequested = false;
            }
        }

        /// <summary>
        /// While scanThread is alive, a warning is shown (the thread keeps running) and the close
        /// is cancelled. Otherwise the user confirms: Yes deletes
        /// dataFolderPath with its contents and ends the process, No keeps the window open. Any
        /// exception is swallowed, and then the close proceeds.
        /// </summary>
        private void HandleFormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                bool IsSomeThreadRunning = false;
                if (scanThread != null)
                {
                    // If the warning throws, the catch treats the scan as not running and falls
                    // through to the normal close prompt.
                    try
                    {
                        if (scanThread.IsAlive)
                        {
                            IsSomeThreadRunning = true;
                            string waitMessage = "Please wait dynamic tree is getting ready. Please don't touch software until Dynamic Source Folder List will not show.!";
                            System.Windows.Forms.MessageBoxButtons waitButtons = System.Windows.Forms.MessageBoxButtons.OK;
                            MessageBox.Show(waitMessage, dialogTitle, waitButtons, MessageBoxIcon.Warning);
                            // Cancelling keeps the window open until the scan thread has finished.
                            e.Cancel = true;
                        }
                    }
                    catch
                    {
                        IsSomeThreadRunning = false;
                    }
                }
                if (!IsSomeThreadRunning)
                {
                    string message = "Are you sure want to close this window?";
                    System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.YesNo;
                    DialogResult result = MessageBox.Show(message, dialogTitle, buttons, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        try
                        {
                            // A failed delete is ignored so the process is still ended.
                            System.IO.Directory.Delete(dataFolderPath, true);
                        }
                        catch
                        {
                        }
                        // Killing the process ends every thread at once, including any scan or
                        // export still running.
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }
                    else
                        e.Cancel = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called through folderTree.Invoke from AddFolderPathToTree so the change runs on the
        /// tree's thread; it replaces the node's label, typically with a new "[count]" suffix, and
        /// stores the folder path in Tag.
        /// </summary>
        public void RelabelTreeNode(TreeNode treeNodes, string strNodeText, string strFullPath)
        {
            try
            {
                treeNodes.Text = strNodeText;
                treeNodes.Tag = strFullPath;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on the tree's thread through Invoke. It adds a node with strSource as both key and
        /// text and the given image indices, and publishes it in lastAddedNode for the caller. When
        /// the tree is empty the node becomes the root and is selected, and treeNodes is not used,
        /// which is why the fill methods can pass null for the machine node.
        /// </summary>
        public void AddTreeNode(TreeNode treeNodes, string strSource, int imageIndex, int selectedImageIndex)
        {
            filterLabel.Text = strSource + " Reading.";
            if (folderTree.Nodes.Count == 0)
            {
                lastAddedNode = folderTree.Nodes.Add(strSource, strSource, imageIndex, selectedImageIndex);
                folderTree.SelectedNode = folderTree.Nodes[0];
                folderTree.Focus();
            }
            else
            {
                lastAddedNode = treeNodes.Nodes.Add(strSource, strSource, imageIndex, selectedImageIndex);
                // For these authStage values groupExpandCheck picks the expansion, otherwise
                // BatchModeCheckBox does: checked expands only the root's children, unchecked
                // expands the whole tree.
                if (authStage == 5 || authStage == 41 || authStage == 75 || authStage == 90)
                {
                    if (groupExpandCheck.Checked)
                    {
                        folderTree.Nodes[0].Expand();
                    }
                    else
                    {
                        folderTree.ExpandAll();
                    }
                }
                else
                {
                    if (BatchModeCheckBox.Checked)
                    {
                        folderTree.Nodes[0].Expand();
                    }
                    else
                    {
                        folderTree.ExpandAll();
                    }
                }
            }
        }

        /// <summary>
        /// Places one folder path in the tree, one segment per call. The first segment is matched
        /// by name against the children of treeNodes, ignoring case and any trailing "[count]". A
        /// matching node is reused, and renamed if its label differs; otherwise a node is added
        /// through AddTreeNode. The rest of the path is handled by a recursive call under that node, with
        /// iteration counting the depth. Only the node for the last segment gets strPath as its
        /// Tag. Exceptions are swallowed, so a path may be left partly added. A reused node is
        /// published in lastAddedNode too, as AddTreeNode does for a new one.
        /// </summary>
        private void AddFolderPathToTree(string FullFolderName, ref TreeNode treeNodes, ref int iteration, string strPath, string Delimeter)
        {
            try
            {
                string currentfoldername = string.Empty;
                bool moreSegments = true;
                while (moreSegments)
                {
                    int index = -1;
                    // A non-empty Delimeter is used as given; null or empty falls back to a
                    // backslash when authStage is 40 and to '/' otherwise.
                    if (Delimeter != null)
                    {
                        if (Delimeter.Length > 0)
                        {
                            index = FullFolderName.IndexOf(Delimeter, 0);
                        }
                        else
                        {
                            if (authStage == 40)
                                index = FullFolderName.IndexOf('\\', 0);
                            else
                                index = FullFolderName.IndexOf('/', 0);
                        }
                    }
                    else
                    {
                        if (authStage == 40)
                            index = FullFolderName.IndexOf('\\', 0);
                        else
                            index = FullFolderName.IndexOf('/', 0);
                    }

                    // With a delimiter found, the segment is the text before it; without one the
                    // whole remainder is the last segment and the loop ends after it.
                    if (index != -1)
                    {
                        moreSegments = true;
                        currentfoldername = FullFolderName.Substring(0, index);
                    }
                    else
                    {
                        moreSegments = false;
                        currentfoldername = FullFolderName;
                    }
                    // Reaching this segment stops the whole path: neither it nor anything after it
                    // is added.
                    if (currentfoldername == "IPM_SUBTREE")
                        return;
                    string strSource = currentfoldername;
                    // Image index 6 is the default and is replaced by the first rule whose
                    // substring matches the lower-cased, trimmed segment. Order matters, e.g. a
                    // segment containing both "sentbox" and "inbox" gets 4, not 5, and
                    // "personalmailday" excludes a segment from the first two rules.
                    int imageIndex = 6;
                    if ((strSource.ToLower().Trim().Contains("ligthhouse") || strSource.ToLower().Trim().Contains("lighthouse") || strSource.ToLower().Trim().Contains("seagate") || strSource.ToLower().Trim().Contains("discovery ")) && !strSource.ToLower().Trim().Contains("personalmailday"))
                        imageIndex = 3;
                    else if (strSource.ToLower().Trim().Contains("onlydrafts") && !strSource.ToLower().Trim().Contains("personalmailday"))
                        imageIndex = 2;
                    else if (strSource.ToLower().Trim().Contains("sentbox") || strSource.ToLower().Trim().Contains("personalmailday"))
                        imageIndex = 4;
                    else if (strSource.ToLower().Trim().Contains("inbox"))
                        imageIndex = 5;
                    else if (strSource.ToLower().Trim().Contains("junk"))
                        imageIndex = 8;
                    else if (strSource.ToLower().Trim().Contains("conflicts") || strSource.ToLower().Trim().Contains("serverfailures"))
                        imageIndex = 17;
                    else if (strSource.ToLower().Trim().Contains("deleted items"))
                        imageIndex = 13;
                    else if (strSource.ToLower().Trim().Contains("journal"))
                        imageIndex = 18;
                    TreeNode segmentNode = null;
                    bool IsRootNode = false;
                    // At depth 0, a segment containing this prefix built from accountAddress
                    // (compared case-insensitively) gets no node of its own; it maps onto
                    // treeNodes itself.
                    string cu_backup_root_path = @"V1toV2ConvertedEmails\" + accountAddress + @"\";
                    if (iteration == 0)
                        if (strSource.ToLower().Trim().Contains(cu_backup_root_path.ToLower()))
                        {
                            segmentNode = treeNodes;
                            IsRootNode = true;
                        }

                    if (!IsRootNode)
                    {
                        bool IsNodeFound = false;
                        int childIndex = -1;
                        // childIndex is declared outside the loop so that, after a break, it still
                        // points at the matched child.
                        for (childIndex = 0; childIndex < treeNodes.Nodes.Count; childIndex++)
                        {
                            string textnode = treeNodes.Nodes[childIndex].Text;
                            try
                            {
                                // Strips the count suffix, e.g. "Inbox[12]" becomes "Inbox"; with
                                // no "[" LastIndexOf returns -1, Substring throws, and the text is
                                // kept whole.
                                textnode = textnode.Substring(0, textnode.LastIndexOf("["));
                            }
                            catch
                            {
                            }
                            string srcnode = strSource;
                            try
                            {
                                srcnode = srcnode.Substring(0, srcnode.LastIndexOf("["));
                            }
                            catch
                            {
                            }
                            if (textnode.ToLower() == srcnode.ToLower())
                            {
                                // The stripped label is compared with the full segment, so a node
                                // is relabelled whenever the segment carries a count, e.g. an
                                // existing "Work[10]" becomes "Work[12]".
                                if (string.Compare(textnode, strSource, true) != 0)
                                    try
                                    {
                                        folderTree.Invoke(new RenameTreeNode(this.RelabelTreeNode), new object[] { treeNodes.Nodes[childIndex], strSource, strPath });
                                    }
                                    catch (Exception)
                                    {
                                    }
                                IsNodeFound = true;
                                break;
                            }
                        }
                        if (!IsNodeFound)
                        {
                            // Invoke blocks until AddTreeNode has created the node, so lastAddedNode
                            // holds it on the next line as long as no other thread adds a node in
                            // between.
                            object oi = folderTree.Invoke(new Add(this.AddTreeNode), treeNodes, strSource, imageIndex, imageIndex);
                            segmentNode = lastAddedNode;
                            if (!moreSegments)
                                segmentNode.Tag = strPath;
                        }
                        else
                            lastAddedNode = segmentNode = treeNodes.Nodes[childIndex];
                    }
                    // Drops the segment and one delimiter character, e.g. "Inbox/Work[12]" becomes
                    // "Work[12]" and is handled one level down with iteration 1.
                    if (moreSegments)
                    {
                        FullFolderName = FullFolderName.Remove(0, index + 1);
                        // A trailing delimiter leaves nothing to add, so the loop simply ends.
                        if (FullFolderName.Length > 0)
                        {
                            iteration = iteration + 1;
                            // The loop never processes a second segment itself; deeper levels come
                            // only from this recursive call followed by return.
                            AddFolderPathToTree(FullFolderName, ref segmentNode, ref iteration, strPath, Delimeter);
                            return;
                        }
                        else
                            moreSegments = false;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds folders under accountParent for the current account. For the Exchange stages it
        /// adds each folder in RfolderSubInfos as "DisplayName[TotalCount]", tagged with its Uri,
        /// and recurses into its subfolders. For any other stage it lists folders through the
        /// ImapClient and adds each path split on the client's delimiter. Errors on one folder are
        /// swallowed so the remaining folders are still loaded.
        /// </summary>
        private void LoadFolderTree(string parentFolderName, TreeNode accountParent, ImapClient imapClient, IEWSClient exchnageClient, ExchangeFolderInfoCollection RfolderSubInfos)
        {
            try
            {
                // Both Exchange branches run the same recursive walk; the account address is not
                // used there, so recursive calls pass "".
                if (authStage == 5)
                {
                    foreach (ExchangeFolderInfo subfolder in RfolderSubInfos)
                    {
                        try
                        {
                            if (cancelRequested)
                                break;
                            int iteration = 0;
                            string folderName = subfolder.DisplayName + "[" + subfolder.TotalCount + "]";
                            AddFolderPathToTree(folderName, ref accountParent, ref iteration, subfolder.Uri, "");
                            ExchangeFolderInfoCollection childfolderinfocolleciton = exchnageClient.ListSubFolders(subfolder);
                            // lastAddedNode, set by the AddFolderPathToTree call above, becomes
                            // the parent, so subfolders nest under the node created or reused last.
                            LoadFolderTree("", lastAddedNode, imapClient, exchnageClient, childfolderinfocolleciton);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else if (authStage == 6 || authStage == 41 || authStage == 74 || authStage == 75 || authStage == 90)
                {
                    foreach (ExchangeFolderInfo subfolder in RfolderSubInfos)
                    {
                        try
                        {
                            if (cancelRequested)
                                break;
                            int iteration = 0;
                            string folderName = subfolder.DisplayName + "[" + subfolder.TotalCount + "]";
                            AddFolderPathToTree(folderName, ref accountParent, ref iteration, subfolder.Uri, "");
                            ExchangeFolderInfoCollection childfolderinfocolleciton = exchnageClient.ListSubFolders(subfolder);
                            LoadFolderTree("", lastAddedNode, imapClient, exchnageClient, childfolderinfocolleciton);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    ImapFolderInfo folderinfo = null;
                    // Lists folders for parentFolderName with the second argument true; in this
                    // branch the RfolderSubInfos argument is not used.
                    ImapFolderInfoCollection foldercollection = imapClient.ListFolders(parentFolderName, true);
                    foreach (ImapFolderInfo folder in foldercollection)
                    {
                        try
                        {
                            if (cancelRequested)
                                break;
                            int iteration = 0;
                            folderinfo = null;
                            try
                            {
                                // If the folder's details cannot be fetched, folderinfo stays null
                                // and the folder is shown with a count of 0.
                                folderinfo = imapClient.GetFolderInfo(folder.Name);
                            }
                            catch
                            {
                            }
                            string folderName = string.Empty;
                            if (folderinfo == null)
                                folderName = folder.Name + "[" + "0" + "]";
                            else
                                folderName = folderinfo.Name + "[" + folderinfo.TotalMessageCount + "]";
                            string strPath = folderName;
                            // The displayed path loses this text, while strPath keeps the
                            // unmodified name and count for the leaf node's Tag.
                            folderName = folderName.Replace("IITRootFolder", "");
                            AddFolderPathToTree(folderName, ref accountParent, ref iteration, strPath, imapClient.Delimiter);
                            // Each listed folder's name is passed back in as parentFolderName,
                            // with the same accountParent, to list the folders under it.
                            LoadFolderTree(folder.Name, accountParent, imapClient, exchnageClient, null);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs only on wizard step 1. It connects and logs in through MailBee POP3, adds or reuses
        /// the machine-name root node, adds the account node, and adds one "Inbox[count]" folder,
        /// the only mailbox POP3 provides. A failed Connect or Login adds nothing, and exceptions
        /// are swallowed.
        /// </summary>
        public void FillTreeUsingOtherMethodsUsingPOP3()
        {
            if (defaultStepIndex == 1)
            {
                try
                {
                    MailBee.Pop3Mail.Pop3 pop3 = new MailBee.Pop3Mail.Pop3();
                    if (AdvancedOptionsCheckBox.Checked)
                    {
                        pop3.Proxy.Name = proxyHost2;
                        // A proxyPort that is not a number throws here; the outer catch then ends
                        // the method with nothing added.
                        pop3.Proxy.Port = Convert.ToInt32(proxyPort);
                        pop3.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Socks5;
                    }
                    if (pop3.Connect(lastServer, serverPort2))
                        if (pop3.Login(userName3, password2))
                        {
                            try
                            {
                                TreeNode parentNode = null;

                                // AddTreeNode keys nodes by their text, so the machine name can be looked
                                // up to reuse one root node for every account.
                                if (!folderTree.Nodes.ContainsKey(System.Environment.MachineName))
                                {
                                    object oi = folderTree.Invoke(new Add(this.AddTreeNode), null, System.Environment.MachineName, 24, 24);
                                    parentNode = lastAddedNode;
                                }
                                else
                                    parentNode = folderTree.Nodes[System.Environment.MachineName];
                                object o1 = folderTree.Invoke(new Add(this.AddTreeNode), parentNode, accountAddress, 0, 0);
                                parentNode = lastAddedNode;
                                parentNode.Tag = accountAddress;
                                parentNode = lastAddedNode;
                                parentNode.Tag = accountAddress;
                                try
                                {
                                    int iteration = 0;
                                    int MessageCount = 0;
                                    try
                                    {
                                        // If the message count cannot be read the folder shows a
                                        // count of 0.
                                        MessageCount = pop3.InboxMessageCount;
                                    }
                                    catch
                                    {
                                    }
                                    string folderName = "Inbox" + "[" + MessageCount + "]";
                                    string strPath = folderName;
                                    folderName = folderName.Replace("IITRootFolder", "");
                                    AddFolderPathToTree(folderName, ref parentNode, ref iteration, strPath, "");
                                }
                                catch
                                {
                                }
                                bool disconnect = pop3.Disconnect();
                                // The form is reset only when batch mode is off.
                                if (!BatchModeCheckBox.Checked)
                                    ResetFormState();
                            }
                            catch
                            {
                            }
                        }
                        else
                            pop3.Disconnect();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// IMAP version of the POP3 method: same step check, proxy, login and machine and account
        /// nodes. It then downloads the folder list, selects each folder to read its message count,
        /// and adds the folder path split on that folder's own delimiter. cancelRequested is
        /// checked before each folder.
        /// </summary>
        public void FillTreeUsingOtherMethods()
        {
            if (defaultStepIndex == 1)
            {
                try
                {
                    MailBee.ImapMail.Imap imap = new MailBee.ImapMail.Imap();
                    if (AdvancedOptionsCheckBox.Checked)
                    {
                        imap.Proxy.Name = proxyHost2;
                        imap.Proxy.Port = Convert.ToInt32(proxyPort);
                        imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Socks5;
                    }
                    if (imap.Connect(lastServer, serverPort2))
                        if (imap.Login(userName3, password2))
                        {
                            try
                            {
                                TreeNode parentNode = null;

                                if (!folderTree.Nodes.ContainsKey(System.Environment.MachineName))
                                {
                                    object oi = folderTree.Invoke(new Add(this.AddTreeNode), null, System.Environment.MachineName, 24, 24);
                                    parentNode = lastAddedNode;
                                }
                                else
                                    parentNode = folderTree.Nodes[System.Environment.MachineName];
                                object o1 = folderTree.Invoke(new Add(this.AddTreeNode), parentNode, accountAddress, 0, 0);
                                parentNode = lastAddedNode;
                                parentNode.Tag = accountAddress;
                                parentNode = lastAddedNode;
                                parentNode.Tag = accountAddress;
                                MailBee.ImapMail.FolderCollection RfolderSubInfos;
                                RfolderSubInfos = imap.DownloadFolders();
                                foreach (MailBee.ImapMail.Folder folder in RfolderSubInfos)
                                {
                                    try
                                    {
                                        if (cancelRequested)
                                            break;
                                        int iteration = 0;
                                        int MessageCount = 0;
                                        try
                                        {
                                            // When the folder cannot be selected, or selecting
                                            // throws, the count stays 0.
                                            if (imap.SelectFolder(folder.Name))
                                                MessageCount = imap.MessageCount;

                                        }
                                        catch (Exception)
                                        {
                                        }
                                        string folderName = folder.Name + "[" + MessageCount + "]";
                                        string strPath = folderName;
                                        folderName = folderName.Replace("IITRootFolder", "");
                                        AddFolderPathToTree(folderName, ref parentNode, ref iteration, strPath, folder.Delimiter);
                                    }
                                    catch
                                    {
                                    }
                                }
                                try
                                {
                                    // Disconnect errors are ignored so that the form reset below
                                    // still runs.
                                    bool disconnect = imap.Disconnect();
                                }
                                catch
                                {
                                }
                                if (!BatchModeCheckBox.Checked)
                                    ResetFormState();
                            }
                            catch
                            {
                            }
                        }
                        else
                            imap.Disconnect();
                }
                catch
                {
                }
            }

        }
        #endregion
        #endregion
    }


}
