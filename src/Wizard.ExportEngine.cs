namespace QuadeRio
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using App.Resources;

    public partial class Wizard : Form
    {
        /// <summary>
        /// Runs the whole export in one call. folderInfo_Write and folderPath are the starting
        /// points in the target, and every selected path begins again from them. strTreePath is
        /// passed on to BuildFileName and CheckPstSize. The three client parameters are the IMAP
        /// targets for the Aspose, Chilkat and MailBee variants. The body sits in one try whose
        /// catch is empty, so no exception reaches the caller; results show only through the log
        /// file, the progress and count labels, and message boxes.
        /// </summary>
        public void ReadFolderStructure(int iSavingType, Aspose.Email.Storage.Mbox.MboxrdStorageReader objMStorageReader, Aspose.Email.Storage.Pst.FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder, Aspose.Email.Clients.Imap.ImapClient clientImapTarget, Chilkat.Imap clientImapTargetChilkat, MailBee.ImapMail.Imap clientImapTargetX)
        {
            try
            {
                // Both labels are reset before any connection is tried, so a run that fails at
                // login still leaves them at zero rather than showing counts from an earlier run.
                UpdateProgressStatus(0);
                UpdateCountLabel(0);
                Chilkat.Imap chilkatImap;
                // The source reader is a new Chilkat client of its own and is not one of the
                // target clients passed in. Only an exception from construction or unlocking ends
                // the run here.
                try
                {
                    chilkatImap = new Chilkat.Imap();
                    // The unlock result is stored but never tested, so a false return does not
                    // stop the export; only a thrown exception reaches the catch below.
                    bool chilkat_success = chilkatImap.UnlockComponent(StringTable.GetString(32335));
                }
                catch
                {
                    MessageBoxButtons messageBoxButtons = MessageBoxButtons.OK;
                    // The plain error box is shown and the method returns before any source
                    // connection or target folder exists, so nothing needs cleaning up at this
                    // point.
                    System.Windows.Forms.MessageBox.Show(StringTable.GetString(32392), dialogTitle, messageBoxButtons, MessageBoxIcon.Hand);
                    return;
                }

                try
                {
                    string logLine;
                    try
                    {
                        // The source account name is logged before connecting. A failure to write
                        // the log is swallowed so that logging can never block the export.
                        logLine = StringTable.GetString(40242) + userName3;
                        AppendToLogFile(logLine);
                    }
                    catch
                    {
                    }
                    // The source always uses SSL on serverPort2, with the host string held in
                    // tempFolder and the credentials userName3 and password2. The reconnect step
                    // after failed messages reuses exactly these settings.
                    chilkatImap.Ssl = true;
                    chilkatImap.Port = serverPort2;
                    bool canConnect = chilkatImap.Connect(tempFolder);
                    // canLogin starts as true so that, when Connect fails, the check below fails
                    // on canConnect alone and Login is never tried on a connection that does not
                    // exist.
                    bool canLogin = true;

                    if (canConnect == true)
                        canLogin = chilkatImap.Login(userName3, password2);

                    // A refused connection or login ends the run before any target folder is
                    // touched. Disconnect is still tried, and its own failure is swallowed.
                    if (canConnect == false || canLogin == false)
                    {
                        MessageBoxButtons messageBoxButtons = MessageBoxButtons.OK;
                        System.Windows.Forms.MessageBox.Show(StringTable.GetString(47792), dialogTitle, messageBoxButtons, MessageBoxIcon.Hand);
                        try { chilkatImap.Disconnect(); }
                        catch { }
                        return;
                    }
                }
                catch
                {
                    // An exception anywhere in the connect or login step lands here. Unlike the
                    // plain box used for a refused login, this one uses TopMostMessageBox, and the
                    // run then ends.
                    string connectError = StringTable.GetString(47893);
                    TopMostMessageBox.Show(connectError, dialogTitle);
                    try { chilkatImap.Disconnect(); }
                    catch { }
                    return;
                }

                FileStream offlineFileStream = null;
                // initialFolderInfo and initialFolderPath keep the starting target. The
                // folder-building branches walk folderInfo_Write and folderPath downward for each
                // path, so each path must restart from these copies or it would nest inside the
                // previous one.
                Aspose.Email.Storage.Pst.FolderInfo initialFolderInfo = folderInfo_Write;
                string initialFolderPath = folderPath;
                // lastImpersonation holds the last impersonated address that was logged, so the
                // two impersonation log lines appear only when the address changes from one path
                // to the next.
                string lastImpersonation = string.Empty;
                // strCurrentFolderToLog is rebuilt for every path below. It only feeds the status
                // text and never the target folder names.
                string strCurrentFolderToLog = strCurrentFolder;
                // The index i is used for both ListSelectedPath and ListSelectedTags, so the two
                // lists are read as parallel. If a tag is missing for a path, the lookup throws
                // inside the per-path try, and that path's messages are skipped while the loop
                // goes on.
                for (int i = 0; i < ListSelectedPath.Count; i++)
                {
                    // useAlternateText is set by an Abort or Cancel answer further down. It is
                    // tested at the top of each path, so the path in progress finishes its cleanup
                    // before the loop ends.
                    if (useAlternateText)
                    { break; }
                    // The count label is reset for every path, so it shows the counts of the
                    // current folder only and not a running total.
                    UpdateCountLabel(0);
                    // folderInfoX starts as an empty Exchange folder object on every path. Only
                    // the Exchange folder branch replaces it with the real target folder whose Uri
                    // the upload uses.
                    Aspose.Email.Clients.Exchange.ExchangeFolderInfo folderInfoX = new Aspose.Email.Clients.Exchange.ExchangeFolderInfo();
                    string impersonation = string.Empty;
                    // Empty entries in the selection are skipped before any impersonation or
                    // folder work is done.
                    if (ListSelectedPath[i].Length == 0)
                        continue;

                    // set impersonation, only for exchange online
                    if (SingleFileOptionCheckBox.Checked == true && SingleFileOptionCheckBox.Visible == true)
                        if (iSavingType == 11 || iSavingType == 23)
                        {
                            // impersonation gets a value only when folderNames2 holds exactly one
                            // entry; in every other case it stays empty. Any exception from the
                            // list is swallowed.
                            try { if (folderNames2.Count == 1) impersonation = folderNames2[0]; }
                            catch (Exception) { }
                            string newUserEmail = string.Empty;
                            try
                            {
                                // The first entry of folderNames2 that the impersonation text
                                // starts with (compared ignoring case) selects the address at the
                                // same index in messageSubjects, so those two lists are also read
                                // as parallel. If no entry matches, newUserEmail stays empty.
                                for (int j = 0; j < folderNames2.Count; j++)
                                {
                                    try
                                    {
                                        if (impersonation.IndexOf(folderNames2[j], 0, impersonation.Length, StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            newUserEmail = messageSubjects[j];
                                            break;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                // Impersonation is tried only when the chosen address differs from
                                // table string 10869. When it equals that string, the else branch
                                // skips the whole path, including its folders and messages.
                                if (newUserEmail != StringTable.GetString(10869))
                                {
                                    try
                                    {
                                        try
                                        {
                                            // A first failure is retried once. If the error text
                                            // holds table string 40279, or string 40358 while
                                            // ProviderType is 25, the client is reconnected first;
                                            // any other failure just waits five seconds. A second
                                            // failure falls to the catch below and skips this
                                            // path.
                                            Client.ImpersonateUser(Aspose.Email.Clients.Exchange.WebService.ItemChoice.SmtpAddress, newUserEmail);
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message.IndexOf(StringTable.GetString(40279), 0) != -1 || (ex.Message.IndexOf(StringTable.GetString(40358), 0) != -1 && ProviderType == 25))
                                                ConnectClient();
                                            else
                                                System.Threading.Thread.Sleep(5000);

                                            Client.ImpersonateUser(Aspose.Email.Clients.Exchange.WebService.ItemChoice.SmtpAddress, newUserEmail);
                                        }
                                        // mailboxInfo is a form field. The Exchange folder branch
                                        // later reads its RootUri as the parent for new folders,
                                        // so it must describe the impersonated mailbox before that
                                        // branch runs.
                                        mailboxInfo = Client.GetMailboxInfo(newUserEmail);

                                        string impersonatedEmail = newUserEmail;

                                        // The log lines are written only when the impersonated
                                        // address changes. Consecutive paths in the same mailbox
                                        // therefore log it once, and an empty address logs nothing
                                        // but still updates lastImpersonation.
                                        if (impersonatedEmail != lastImpersonation)
                                        {
                                            if (impersonatedEmail.Length > 0)
                                            {
                                                try
                                                {
                                                    string sbuffToLog = string.Empty;
                                                    sbuffToLog = StringTable.GetString(40485) + StringTable.GetString(11041) + impersonation;
                                                    AppendToLogFile(sbuffToLog);
                                                    // The second log line uses label 40518 for type 11
                                                    // and label 40559 for type 23. Both append the
                                                    // impersonated address after separator 11041.
                                                    if (iSavingType == 11)
                                                        sbuffToLog = StringTable.GetString(40518) + StringTable.GetString(11041) + impersonatedEmail;
                                                    else
                                                        sbuffToLog = StringTable.GetString(40559) + StringTable.GetString(11041) + impersonatedEmail;
                                                    AppendToLogFile(sbuffToLog);
                                                }
                                                catch { }
                                            }
                                            lastImpersonation = impersonatedEmail;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // Any failure in impersonation or in the mailbox lookup
                                        // skips the current path entirely, so neither its folder
                                        // nor its messages are written under another identity.
                                        continue;
                                    }
                                }
                                else
                                    continue;
                            }
                            catch
                            {
                            }
                        }

                    try
                    {
                        //pst
                        string strCurrentPath = ListSelectedPath[i];

                        try
                        {
                            // The source path is the entry text up to its last table-string-10861
                            // marker. If there is no marker, LastIndexOf returns -1, Substring
                            // throws, and the whole entry is kept.
                            strCurrentPath = strCurrentPath.Substring(0, strCurrentPath.LastIndexOf(StringTable.GetString(10861)));
                        }
                        catch
                        {
                        }

                        // When both extra-option boxes are checked, only paths whose lower-cased
                        // text ends with table string 37008 or 37057 are exported. AddPstFolder
                        // tests the same two endings to create the JunkEmail folder.
                        if (ExtraOptionsCheckBox.Checked && ExtraOptionACheckBox.Checked)
                        {
                            if (!strCurrentPath.ToLower().EndsWith(StringTable.GetString(37008)))
                                if (!strCurrentPath.ToLower().EndsWith(StringTable.GetString(37057)))
                                    continue;
                        }

                        string sbuff = strCurrentPath;
                        // These resets undo the walk of the previous path, so this path's folders
                        // are built from the starting target again.
                        folderInfo_Write = initialFolderInfo;
                        folderPath = initialFolderPath;
                        strCurrentFolder = sbuff;
                        strCurrentFolderToLog = strCurrentFolder;
                        // Every span from a 10861 marker through the next ')' is cut out,
                        // repeating until no marker with a following ')' is left. A marker with no
                        // ')' after it ends the loop and stays in the text.
                        try
                        {
                            while (true)
                            {
                                int indexOfStr = strCurrentFolderToLog.IndexOf(StringTable.GetString(10861), 0);
                                if (indexOfStr == -1)
                                { break; }
                                int indexOfChar = strCurrentFolderToLog.IndexOf(')', indexOfStr);
                                if (indexOfChar == -1)
                                { break; }
                                strCurrentFolderToLog = strCurrentFolderToLog.Remove(indexOfStr, indexOfChar - indexOfStr + 1);
                            }
                        }
                        catch
                        {
                        }
                        // Long status text keeps only its last 40 characters behind the prefix
                        // 10869. For example, a 55-character path loses its first 15 characters
                        // and keeps characters 15 to 54.
                        if (strCurrentFolderToLog.Length > 40)
                        {
                            strCurrentFolderToLog = strCurrentFolderToLog.Remove(0, strCurrentFolderToLog.Length - 40);
                            strCurrentFolderToLog = StringTable.GetString(10869) + strCurrentFolderToLog;
                        }
                        statusMessage = strCurrentFolderToLog;

                        // The first backslash segment, which is the source root, is dropped from
                        // both path and strCurrentFolder. For example, "Root\Inbox\Sub" becomes
                        // "Inbox\Sub". An entry with no backslash has nothing below the root, so
                        // it is skipped.
                        string path = strCurrentPath;
                        int sepIndex = path.IndexOf('\\');
                        if (sepIndex != -1)
                            path = path.Remove(0, sepIndex + 1);
                        else
                            continue;
                        sepIndex = strCurrentFolder.IndexOf('\\');
                        if (sepIndex != -1)
                            strCurrentFolder = strCurrentFolder.Remove(0, sepIndex + 1);
                        else
                            continue;
                        // Setting sepIndex to 1 only lets the first pass of the segment loops
                        // below run; each pass reassigns it from IndexOf.
                        sepIndex = 1;

                        #region check PST folder

                        // The PST branch descends folderInfo_Write one segment at a time, reusing
                        // an existing subfolder or creating one through AddPstFolder. When the
                        // loop ends, folderInfo_Write is the leaf folder that receives this path's
                        // messages.
                        if (iSavingType == 0)
                        {
                            while (sepIndex != -1)
                            {
                                sepIndex = path.IndexOf('\\');
                                if (sepIndex != -1)
                                {
                                    string folderName = path.Substring(0, sepIndex);
                                    try
                                    {
                                        // Each segment loses its trailing 10861 marker part. A
                                        // segment without a marker makes Substring throw and is
                                        // kept whole.
                                        folderName = folderName.Substring(0, folderName.LastIndexOf(StringTable.GetString(10861)));
                                    }
                                    catch
                                    {
                                    }
                                    string newFolderNameRight = string.Empty;
                                    // MapLocalizedFolderName can change folderName through its ref
                                    // parameter and returns a replacement name.
                                    // folderName_norename keeps the name as that call left it; a
                                    // non-empty return replaces folderName.
                                    if (autoSaveCheckBox.Checked == true)
                                        newFolderNameRight = MapLocalizedFolderName(ref folderName);
                                    string folderName_norename = folderName;
                                    if (newFolderNameRight.Length > 0)
                                        folderName = newFolderNameRight;

                                    // A null result means no subfolder of that name exists yet.
                                    // AddPstFolder then creates it, picking the folder type from
                                    // folderName_norename while naming it with the mapped name.
                                    Aspose.Email.Storage.Pst.FolderInfo folderInfo_NewWrite = folderInfo_Write.GetSubFolder(folderName, true);

                                    if (folderInfo_NewWrite == null)
                                        folderInfo_Write = AddPstFolder(folderInfo_Write, folderName, folderName_norename);
                                    else
                                        folderInfo_Write = folderInfo_NewWrite;
                                    // The handled segment and its backslash are removed, so the
                                    // next pass starts at the next level. For example, "Inbox\Sub"
                                    // becomes "Sub".
                                    path = path.Remove(0, sepIndex + 1);
                                }
                                else // last step in path
                                {
                                    // The last segment has no trailing backslash. It gets the same
                                    // marker stripping and name mapping, becomes the leaf folder,
                                    // and the break ends the walk.
                                    try
                                    {
                                        path = path.Substring(0, path.LastIndexOf(StringTable.GetString(10861)));
                                    }
                                    catch
                                    {
                                    }
                                    string newFolderNameRight = string.Empty;
                                    if (autoSaveCheckBox.Checked == true)
                                        newFolderNameRight = MapLocalizedFolderName(ref path);
                                    string folderName_norename = path;
                                    if (newFolderNameRight.Length > 0)
                                        path = newFolderNameRight;

                                    Aspose.Email.Storage.Pst.FolderInfo folderInfo_NewWrite = folderInfo_Write.GetSubFolder(path, true);

                                    if (folderInfo_NewWrite == null)
                                        folderInfo_Write = AddPstFolder(folderInfo_Write, path, folderName_norename);
                                    else
                                        folderInfo_Write = folderInfo_NewWrite;
                                    break;
                                }
                            }
                        }

                        #endregion check PST folder

                        #region check IMAP target folder

                        else if (iSavingType == 13)
                        {
                            // For ProviderType 21 only the last segment counts: the loop throws
                            // away everything up to the last backslash, so the target folder is
                            // flat rather than a nested tree. For example, "Inbox\A\B" leaves "B".
                            if (ProviderType == 21)
                            {
                                try
                                {
                                    while (sepIndex != -1)
                                    {
                                        sepIndex = path.IndexOf('\\');
                                        if (sepIndex == -1)
                                        { break; }
                                        path = path.Remove(0, sepIndex + 1);
                                    }
                                    try
                                    {
                                        path = path.Substring(0, path.LastIndexOf(StringTable.GetString(10861)));
                                    }
                                    catch
                                    {
                                    }
                                    // FolderCreated is raised by CreateImapTargetFolder after one
                                    // kind of creation error. Once it is set, dots in new names
                                    // become underscores, and the separators used to join parts
                                    // change as well.
                                    path = path.Trim();
                                    if (FolderCreated)
                                        path = path.Replace('.', '_');

                                    string folderName_norename = string.Empty;
                                    if (autoSaveCheckBox.Checked == true)
                                        folderName_norename = MapLocalizedFolderName(ref path);
                                    if (folderName_norename.Length > 0) path = folderName_norename;
                                    // The leaf name is joined to folderPath with table string
                                    // 9819. If folderPath is still empty, the name stands alone.
                                    if (folderPath.Length == 0)
                                        folderPath = path;
                                    else
                                        folderPath = folderPath + StringTable.GetString(9819) + path;

                                    // Ten table strings are each replaced by the 9819 string, so
                                    // those characters never reach the folder name that is
                                    // created.
                                    folderPath = folderPath.Replace(StringTable.GetString(29675), StringTable.GetString(9819));
                                    folderPath = folderPath.Replace(StringTable.GetString(25759), StringTable.GetString(9819));
                                    folderPath = folderPath.Replace(StringTable.GetString(7097), StringTable.GetString(9819));
                                    folderPath = folderPath.Replace(StringTable.GetString(2218), StringTable.GetString(9819));
                                    folderPath = folderPath.Replace(StringTable.GetString(40945), StringTable.GetString(9819));
                                    folderPath = folderPath.Replace(StringTable.GetString(39130), StringTable.GetString(9819));
                                    folderPath = folderPath.Replace(StringTable.GetString(39934), StringTable.GetString(9819));
                                    folderPath = folderPath.Replace(StringTable.GetString(30525), StringTable.GetString(9819));
                                    folderPath = folderPath.Replace(StringTable.GetString(30537), StringTable.GetString(9819));
                                    folderPath = folderPath.Replace(StringTable.GetString(37594), StringTable.GetString(9819));

                                    // The name is cut to its first 20 characters. For example, a
                                    // 32-character name keeps characters 0 to 19. Trim then
                                    // removes any space the cut left at the end.
                                    if (folderPath.Length > 20)
                                    {
                                        folderPath = folderPath.Remove(20, folderPath.Length - 20);
                                    }

                                    folderPath = folderPath.Trim();
                                    // The Chilkat client is used when its box is checked, the
                                    // Aspose client when Stage is 0, and MailBee otherwise. Only
                                    // MailBee checks first whether the folder exists; the other
                                    // two create directly, and any error is swallowed by the catch
                                    // below.
                                    if (chilkatCheckBox.Checked == true)
                                    {
                                        clientImapTargetChilkat.CreateMailbox(folderPath);
                                    }
                                    else if (Stage == 0)
                                        clientImapTarget.CreateFolder(folderPath);
                                    else
                                    {
                                        MailBee.ImapMail.FolderCollection existingFolders = clientImapTargetX.DownloadFolders(false, null, folderPath);
                                        if (existingFolders.Count == 0)
                                        {
                                            clientImapTargetX.CreateFolder(folderPath);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                            else if (chilkatCheckBox.Checked == true)
                            {
                                // With the Chilkat target, the source tree is rebuilt level by
                                // level. folderPath grows by one part per segment and ends as the
                                // full mailbox name that AppendMail uploads to.
                                while (sepIndex != -1)
                                {
                                    sepIndex = path.IndexOf('\\');
                                    if (sepIndex != -1)
                                    {
                                        string folderName = path.Substring(0, sepIndex);
                                        // Everything from the first '!' in a segment onward is cut
                                        // off before marker stripping and name mapping.
                                        int bangIndex = folderName.IndexOf('!', 0);
                                        if (bangIndex != -1)
                                            folderName = folderName.Remove(bangIndex, folderName.Length - bangIndex);
                                        try
                                        {
                                            folderName = folderName.Substring(0, folderName.LastIndexOf(StringTable.GetString(10861)));
                                        }
                                        catch
                                        {
                                        }
                                        folderName = folderName.Trim();
                                        // Dots become underscores only after FolderCreated was
                                        // set, which keeps the names consistent with the renamed
                                        // folders CreateImapTargetFolder made.
                                        if (FolderCreated)
                                            folderName = folderName.Replace('.', '_');
                                        string mappedName = string.Empty;
                                        if (autoSaveCheckBox.Checked == true)
                                            mappedName = MapLocalizedFolderName(ref folderName);
                                        if (mappedName.Length > 0) folderName = mappedName;

                                        // folderPart is what gets appended to folderPath: the bare
                                        // name at the first level. Deeper levels prefix a
                                        // separator: table string 2218 when FolderCreated is set,
                                        // else 9754 for ProviderType 30, else 29675.
                                        string folderPart = string.Empty;
                                        if (folderPath.Length == 0)
                                            folderPart = folderName;
                                        else if (FolderCreated)
                                            folderPart = StringTable.GetString(2218) + folderName;
                                        else if (ProviderType == 30)
                                            folderPart = StringTable.GetString(9754) + folderName;
                                        else
                                            folderPart = StringTable.GetString(29675) + folderName;
                                        try
                                        {
                                            // The server is asked for mailboxes, using the
                                            // candidate name and table string 1129. Each returned
                                            // name is split on the server's own separator and
                                            // joined again with 2218 or 29675, depending on
                                            // FolderCreated, before a case-insensitive comparison
                                            // with the candidate.
                                            Chilkat.Mailboxes folders = clientImapTargetChilkat.ListMailboxes(folderPath + folderPart, StringTable.GetString(1129));
                                            bool should = false;
                                            if (folders.Count > 0)
                                            {
                                                try
                                                {
                                                    // SeparatorChar can hold several characters; each
                                                    // one becomes a split point. An error while reading
                                                    // or splitting one name skips only that name.
                                                    char[] separatorChars = clientImapTargetChilkat.SeparatorChar.ToCharArray();
                                                    for (int k = 0; k < folders.Count; k++)
                                                    {
                                                        try
                                                        {
                                                            string[] folders_separated = folders.GetName(k).Split(separatorChars);

                                                            string mailboxName = folders_separated[0];
                                                            for (int m = 1; m < folders_separated.Length; m++)
                                                                if (FolderCreated)
                                                                    mailboxName = mailboxName + StringTable.GetString(2218) + folders_separated[m];
                                                                else
                                                                    mailboxName = mailboxName + StringTable.GetString(29675) + folders_separated[m];
                                                            if (string.Compare(mailboxName, folderPath + folderPart, true) == 0)
                                                            {
                                                                should = true;
                                                                break;
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            // If no match was found, the candidate is created. If
                                            // CreateMailbox returns false, a fallback name is
                                            // tried instead: the name attached to the previous
                                            // path with 41032 or '_'. For example, with
                                            // FolderCreated false and folderPath "A", the fallback
                                            // for "B" is "A_B".
                                            if (should == false)
                                            {
                                                // oldFolderPath keeps the parent so the fallback can
                                                // be built from it after the first creation attempt
                                                // has already extended folderPath.
                                                string oldFolderPath = folderPath;
                                                folderPath = folderPath + folderPart;

                                                try
                                                {
                                                    folderPath = folderPath.Trim();
                                                    bool created = clientImapTargetChilkat.CreateMailbox(folderPath);

                                                    if (created == false)
                                                    {
                                                        try
                                                        {
                                                            folderPath = oldFolderPath;
                                                            if (FolderCreated)
                                                                folderPath = folderPath + StringTable.GetString(41032) + folderName;
                                                            else
                                                                folderPath = folderPath + '_' + folderName;
                                                            folderPath = folderPath.Trim();
                                                            // The fallback name is checked against the server's
                                                            // list the same way before it is created, so an
                                                            // existing fallback folder is reused rather than
                                                            // created twice.
                                                            folders = clientImapTargetChilkat.ListMailboxes(folderPath, StringTable.GetString(1129));
                                                            should = false;
                                                            if (folders.Count > 0)
                                                            {
                                                                try
                                                                {
                                                                    char[] separatorChars = clientImapTargetChilkat.SeparatorChar.ToCharArray();
                                                                    for (int k = 0; k < folders.Count; k++)
                                                                    {
                                                                        try
                                                                        {
                                                                            string[] folders_separated = folders.GetName(k).Split(separatorChars);

                                                                            string mailboxName = folders_separated[0];
                                                                            for (int m = 1; m < folders_separated.Length; m++)
                                                                                if (FolderCreated)
                                                                                    mailboxName = mailboxName + StringTable.GetString(2218) + folders_separated[m];
                                                                                else
                                                                                    mailboxName = mailboxName + StringTable.GetString(29675) + folders_separated[m];
                                                                            if (string.Compare(mailboxName, folderPath, true) == 0)
                                                                            {
                                                                                should = true;
                                                                                break;
                                                                            }
                                                                        }
                                                                        catch
                                                                        {
                                                                        }
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }

                                                            if (should == false)
                                                                created = clientImapTargetChilkat.CreateMailbox(folderPath);
                                                        }
                                                        catch (Exception) { }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            else
                                                folderPath = folderPath + folderPart;
                                        }
                                        catch
                                        {
                                            // If listing throws, folderPath still moves down by
                                            // this part, so later segments and the upload use the
                                            // name as if it existed.
                                            folderPath = folderPath + folderPart;
                                        }
                                        // The handled segment and its backslash are removed before
                                        // the next pass reads the next level.
                                        path = path.Remove(0, sepIndex + 1);
                                    }
                                    else
                                    {
                                        // The last segment repeats the handling above and then
                                        // ends the walk with the break. Unlike the inner levels,
                                        // it has one more fallback when creation keeps failing.
                                        int bangIndex = path.IndexOf('!', 0);
                                        if (bangIndex != -1)
                                            path = path.Remove(bangIndex, path.Length - bangIndex);
                                        string folderName = path;
                                        try
                                        {
                                            folderName = folderName.Substring(0, folderName.LastIndexOf(StringTable.GetString(10861)));
                                        }
                                        catch
                                        {
                                        }
                                        folderName = folderName.Trim();
                                        if (FolderCreated)
                                            folderName = folderName.Replace('.', '_');
                                        string mappedName = string.Empty;
                                        if (autoSaveCheckBox.Checked == true)
                                            mappedName = MapLocalizedFolderName(ref folderName);
                                        if (mappedName.Length > 0) folderName = mappedName;

                                        string folderPart = string.Empty;
                                        if (folderPath.Length == 0)
                                            folderPart = folderName;
                                        else if (FolderCreated)
                                            folderPart = StringTable.GetString(2218) + folderName;
                                        else if (ProviderType == 30)
                                            folderPart = StringTable.GetString(9754) + folderName;
                                        else
                                            folderPart = StringTable.GetString(29675) + folderName;

                                        try
                                        {
                                            Chilkat.Mailboxes folders = clientImapTargetChilkat.ListMailboxes(folderPath + folderPart, StringTable.GetString(1129));
                                            bool folderExists = false;
                                            if (folders.Count > 0)
                                            {
                                                try
                                                {
                                                    char[] separatorChars = clientImapTargetChilkat.SeparatorChar.ToCharArray();
                                                    for (int k = 0; k < folders.Count; k++)
                                                    {
                                                        try
                                                        {
                                                            string[] folders_separated = folders.GetName(k).Split(separatorChars);

                                                            string mailboxName = folders_separated[0];
                                                            for (int m = 1; m < folders_separated.Length; m++)
                                                                if (FolderCreated)
                                                                    mailboxName = mailboxName + StringTable.GetString(2218) + folders_separated[m];
                                                                else
                                                                    mailboxName = mailboxName + StringTable.GetString(29675) + folders_separated[m];
                                                            if (string.Compare(mailboxName, folderPath + folderPart, true) == 0)
                                                            {
                                                                folderExists = true;
                                                                break;
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            // A leaf that is not found is created under the
                                            // candidate name first. A false result from
                                            // CreateMailbox leads to the same 41032 or '_'
                                            // fallback name as for inner levels.
                                            if (folderExists == false)
                                            {
                                                string oldFolderPath = folderPath;
                                                folderPath = folderPath + folderPart;

                                                try
                                                {
                                                    folderPath = folderPath.Trim();
                                                    bool created = clientImapTargetChilkat.CreateMailbox(folderPath);

                                                    if (created == false)
                                                    {
                                                        try
                                                        {
                                                            folderPath = oldFolderPath;
                                                            if (FolderCreated)
                                                                folderPath = folderPath + StringTable.GetString(41032) + folderName;
                                                            else
                                                                folderPath = folderPath + '_' + folderName;
                                                            folderPath = folderPath.Trim();
                                                            folders = clientImapTargetChilkat.ListMailboxes(folderPath, StringTable.GetString(1129));
                                                            folderExists = false;

                                                            if (folders.Count > 0)
                                                            {
                                                                try
                                                                {
                                                                    char[] separatorChars = clientImapTargetChilkat.SeparatorChar.ToCharArray();
                                                                    for (int k = 0; k < folders.Count; k++)
                                                                    {
                                                                        try
                                                                        {
                                                                            string[] folders_separated = folders.GetName(k).Split(separatorChars);

                                                                            string mailboxName = folders_separated[0];
                                                                            for (int m = 1; m < folders_separated.Length; m++)
                                                                                if (FolderCreated)
                                                                                    mailboxName = mailboxName + StringTable.GetString(2218) + folders_separated[m];
                                                                                else
                                                                                    mailboxName = mailboxName + StringTable.GetString(29675) + folders_separated[m];
                                                                            if (string.Compare(mailboxName, folderPath, true) == 0)
                                                                            {
                                                                                folderExists = true;
                                                                                break;
                                                                            }
                                                                        }
                                                                        catch
                                                                        {
                                                                        }
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }

                                                            // If the fallback also cannot be created, the
                                                            // Chilkat target connection is dropped and logged in
                                                            // again. The name is then rebuilt directly under
                                                            // initialFolderPath: 29675 separators become 9819,
                                                            // the initial prefix and one more character are
                                                            // removed, and 29675 joins the rest to
                                                            // initialFolderPath.
                                                            if (folderExists == false)
                                                            {
                                                                created = clientImapTargetChilkat.CreateMailbox(folderPath);
                                                                if (created == false)
                                                                {
                                                                    try
                                                                    {
                                                                        clientImapTargetChilkat.Disconnect();
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                    try
                                                                    {
                                                                        // The reconnect uses serverHost with userName and
                                                                        // password, which are the target credentials and not
                                                                        // the source ones used for chilkatImap.
                                                                        if (clientImapTargetChilkat.Connect(serverHost))
                                                                            clientImapTargetChilkat.Login(userName, password);
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                    folderPath = folderPath.Replace(StringTable.GetString(29675), StringTable.GetString(9819));
                                                                    folderPath = folderPath.Replace(initialFolderPath, "");
                                                                    folderPath = folderPath.Remove(0, 1);
                                                                    folderPath = initialFolderPath + StringTable.GetString(29675) + folderPath;
                                                                    created = clientImapTargetChilkat.CreateMailbox(folderPath);
                                                                }
                                                            }
                                                        }
                                                        catch (Exception) { }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            else
                                                folderPath = folderPath + folderPart;
                                        }
                                        catch
                                        {
                                            folderPath = folderPath + folderPart;
                                        }
                                        // The leaf ends the walk. folderPath now names the mailbox
                                        // used by the Chilkat upload for this path.
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // For Stage 1 a disconnected MailBee target is replaced by a new
                                // client and logged in before any folder is built. The new object
                                // is assigned to the parameter only, so the caller's reference is
                                // not changed.
                                if (Stage == 1)
                                {
                                    try
                                    {
                                        if (!clientImapTargetX.IsConnected)
                                        {
                                            try
                                            {
                                                //make connection
                                                clientImapTargetX = new MailBee.ImapMail.Imap();
                                                if (clientImapTargetX.Connect(serverHost, serverPort))
                                                {
                                                    clientImapTargetX.Login(userName, password);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                // The MailBee and Aspose variants walk the tree the same way as
                                // the Chilkat branch, but the existence check and the creation are
                                // left to CreateImapTargetFolder.
                                while (sepIndex != -1)
                                {
                                    sepIndex = path.IndexOf('\\');
                                    if (sepIndex != -1)
                                    {
                                        string folderName = path.Substring(0, sepIndex);
                                        int bangIndex = folderName.IndexOf('!', 0);
                                        if (bangIndex != -1)
                                            folderName = folderName.Remove(bangIndex, folderName.Length - bangIndex);
                                        try
                                        {
                                            folderName = folderName.Substring(0, folderName.LastIndexOf(StringTable.GetString(10861)));
                                        }
                                        catch
                                        {
                                        }
                                        folderName = folderName.Trim();
                                        if (FolderCreated)
                                            folderName = folderName.Replace('.', '_');
                                        string mappedName = string.Empty;
                                        if (autoSaveCheckBox.Checked == true)
                                            mappedName = MapLocalizedFolderName(ref folderName);
                                        if (mappedName.Length > 0) folderName = mappedName;

                                        // The prefix rules match the Chilkat branch: the bare name
                                        // at the first level, then 2218, 9754 or 29675 depending
                                        // on FolderCreated and ProviderType.
                                        string folderPart = string.Empty;
                                        if (folderPath.Length == 0)
                                            folderPart = folderName;
                                        else if (FolderCreated)
                                            folderPart = StringTable.GetString(2218) + folderName;
                                        else if (ProviderType == 30)
                                            folderPart = StringTable.GetString(9754) + folderName;
                                        else
                                            folderPart = StringTable.GetString(29675) + folderName;
                                        try
                                        {
                                            // CreateImapTargetFolder appends folderPart to
                                            // folderPath once it has found or created the folder.
                                            // If it throws, the part is appended here, so the walk
                                            // keeps its depth either way.
                                            CreateImapTargetFolder(ref folderPath, folderPart, clientImapTarget, clientImapTargetX);
                                        }
                                        catch
                                        {
                                            folderPath = folderPath + folderPart;
                                        }
                                        // Removing the handled segment moves the walk down one
                                        // level for the next pass.
                                        path = path.Remove(0, sepIndex + 1);
                                    }
                                    else
                                    {
                                        // The last segment is cut at '!', stripped and mapped like
                                        // the inner ones. It is created through the same helper,
                                        // and the break then ends the walk.
                                        int bangIndex = path.IndexOf('!', 0);
                                        if (bangIndex != -1)
                                            path = path.Remove(bangIndex, path.Length - bangIndex);
                                        string folderName = path;
                                        try
                                        {
                                            folderName = folderName.Substring(0, folderName.LastIndexOf(StringTable.GetString(10861)));
                                        }
                                        catch
                                        {
                                        }
                                        folderName = folderName.Trim();
                                        if (FolderCreated)
                                            folderName = folderName.Replace('.', '_');
                                        string mappedName = string.Empty;
                                        if (autoSaveCheckBox.Checked == true)
                                            mappedName = MapLocalizedFolderName(ref folderName);
                                        if (mappedName.Length > 0) folderName = mappedName;

                                        string folderPart = string.Empty;
                                        if (folderPath.Length == 0)
                                            folderPart = folderName;
                                        else if (FolderCreated)
                                            folderPart = StringTable.GetString(2218) + folderName;
                                        else if (ProviderType == 30)
                                            folderPart = StringTable.GetString(9754) + folderName;
                                        else
                                            folderPart = StringTable.GetString(29675) + folderName;
                                        try
                                        {
                                            CreateImapTargetFolder(ref folderPath, folderPart, clientImapTarget, clientImapTargetX);
                                        }
                                        catch
                                        {
                                            folderPath = folderPath + folderPart;
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                        #endregion check IMAP target folder

                        #region check E-MAIL provider folder

                        else if (iSavingType == 11 || iSavingType == 23) // webservice or online
                        {
                            // The Exchange branch builds one folder path for the whole source
                            // path. strPath_inPst is the text after the last occurrence of table
                            // string 41312, starting 12 characters past where that match begins,
                            // or the whole of strCurrentFolder when there is no match.
                            try
                            {
                                string strPath_inPst = string.Empty;

                                int markerIndex = strCurrentFolder.LastIndexOf(StringTable.GetString(41312));
                                if (markerIndex != -1)
                                    strPath_inPst = strCurrentFolder.Substring(markerIndex + 12);
                                else
                                    strPath_inPst = strCurrentFolder;

                                try
                                {
                                    while (true)
                                    {
                                        // Each span from a 10861 marker through the next ')' is
                                        // removed and the text trimmed, repeating until no such
                                        // span is left, just as for the status text.
                                        int indexOfStr_e = strPath_inPst.IndexOf(StringTable.GetString(10861), 0);
                                        if (indexOfStr_e == -1)
                                        { break; }
                                        int indexOfChar_e = strPath_inPst.IndexOf(')', indexOfStr_e);
                                        if (indexOfChar_e == -1)
                                        { break; }
                                        strPath_inPst = strPath_inPst.Remove(indexOfStr_e, indexOfChar_e - indexOfStr_e + 1);
                                        strPath_inPst = strPath_inPst.Trim();
                                    }
                                }
                                catch
                                {
                                }

                                // With autoSaveCheckBox checked, each backslash segment is passed
                                // through MapLocalizedFolderName, and the segments are joined
                                // again with backslashes. A non-empty result replaces
                                // strPath_inPst.
                                if (autoSaveCheckBox.Checked == true)
                                {
                                    string remainingPath = strPath_inPst;
                                    string mappedPath = string.Empty;
                                    int slashIndex = 1;
                                    while (slashIndex != -1)
                                    {
                                        // Each pass takes the text before the next backslash. The
                                        // final segment has none and lands in the else branch,
                                        // which sets slashIndex to -1 and ends the loop.
                                        slashIndex = remainingPath.IndexOf('\\');
                                        if (slashIndex != -1)
                                        {
                                            string segment = remainingPath.Substring(0, slashIndex);
                                            string mappedSegment = string.Empty;
                                            if (autoSaveCheckBox.Checked)
                                                mappedSegment = MapLocalizedFolderName(ref segment);
                                            if (mappedSegment.Length > 0)
                                                segment = mappedSegment;

                                            if (mappedPath.Length == 0)
                                                mappedPath += segment;
                                            else
                                                mappedPath = mappedPath + '\\' + segment;

                                            remainingPath = remainingPath.Remove(0, slashIndex + 1);
                                        }
                                        else
                                        {
                                            string lastSegment = remainingPath;
                                            string mappedLastSegment = string.Empty;
                                            if (autoSaveCheckBox.Checked)
                                                mappedLastSegment = MapLocalizedFolderName(ref lastSegment);
                                            if (mappedLastSegment.Length > 0)
                                                lastSegment = mappedLastSegment;

                                            if (mappedPath.Length == 0)
                                                mappedPath += lastSegment;
                                            else
                                                mappedPath = mappedPath + '\\' + lastSegment;
                                        }
                                    }
                                    if (mappedPath.Length > 0)
                                        strPath_inPst = mappedPath;
                                }

                                // Every 9754 string in the mapped path becomes 29675. The result
                                // is then joined to currentFolderPath with the same 29675 string,
                                // unless currentFolderPath is empty.
                                string strPath_inEXFolder = strPath_inPst.Replace(StringTable.GetString(9754), StringTable.GetString(29675));

                                string strPath_temp = strPath_inEXFolder;
                                string strPath_final = string.Empty;
                                if (currentFolderPath.Length > 0)
                                    strPath_final = currentFolderPath + StringTable.GetString(29675) + strPath_temp;
                                else
                                    strPath_final = strPath_temp;

                                strPath_final = strPath_final.Trim();

                                Aspose.Email.Clients.Exchange.ExchangeFolderInfo exFoldInfo = null;
                                try
                                {
                                    // If GetFolderInfo fails, exFoldInfo stays null and counts as
                                    // a missing folder, which leads to CreateFolder below.
                                    exFoldInfo = Client.GetFolderInfo(strPath_final);
                                }
                                catch
                                {
                                }

                                string exInbox = string.Empty;
                                // New folders go under the mailbox root when the public-folder box
                                // is hidden or checked. When the box is shown but unchecked, they
                                // go under table string 34935.
                                if (!publicFolderCheckBox.Visible)
                                    exInbox = mailboxInfo.RootUri; // only for online write in inbox
                                else if (publicFolderCheckBox.Checked == true)
                                    exInbox = mailboxInfo.RootUri;
                                else
                                    exInbox = StringTable.GetString(34935);

                                // An existing folder is reused as it is. If creation fails, the
                                // catch leaves folderInfoX as the empty object made at the start
                                // of the path.
                                if (exFoldInfo == null)
                                    folderInfoX = Client.CreateFolder(exInbox, strPath_final);
                                else
                                    folderInfoX = exFoldInfo;
                            }
                            catch (Exception) { }
                        }
                        else if (iSavingType == 12)
                        {
                            // Type 12 first closes any offline stream and disposes the mbox writer
                            // left from the previous path, so each path starts with no open
                            // writer.
                            try
                            {
                                if (offlineFileStream != null)
                                {
                                    offlineFileStream.Close();
                                    offlineFileStream = null;
                                }
                                if (mboxWriter != null)
                                {
                                    mboxWriter.Dispose();
                                    mboxWriter = null;
                                }
                            }
                            catch { }
                            while (sepIndex != -1)
                            {
                                sepIndex = path.IndexOf('\\');
                                if (sepIndex != -1)
                                {
                                    string offPath = path.Substring(0, sepIndex);
                                    try
                                    {
                                        // The segment loses its 10861 marker part, is trimmed, and
                                        // goes through CheckFolderName by reference before it is
                                        // used as a directory name.
                                        offPath = offPath.Substring(0, offPath.LastIndexOf(StringTable.GetString(10861)));
                                    }
                                    catch
                                    {
                                    }

                                    offPath = offPath.Trim();
                                    CheckFolderName(ref offPath);
                                    // For a segment whose plain directory folderPath\name does not
                                    // exist: the mbox file is folderPath + 9754 + name, and a
                                    // directory named folderPath\name + 41672 is created and
                                    // becomes the new folderPath. If the plain directory exists,
                                    // folderPath moves into it without the 41672 suffix.
                                    if (!Directory.Exists(folderPath + '\\' + offPath))
                                    {
                                        string fileName = folderPath + StringTable.GetString(9754) + offPath;
                                        folderPath = folderPath + '\\' + offPath + StringTable.GetString(41672);
                                        Directory.CreateDirectory(folderPath);

                                        // pstFilePath is a form field that is set to the mbox file
                                        // name here. A new writer is opened only when that file
                                        // does not exist yet, after any earlier writer is
                                        // disposed.
                                        pstFilePath = fileName;
                                        if (!File.Exists(pstFilePath))
                                        {
                                            if (mboxWriter != null)
                                            {
                                                mboxWriter.Dispose();
                                                mboxWriter = null;
                                            }
                                            mboxWriter = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(pstFilePath, false);
                                        }
                                    }
                                    else
                                        folderPath = folderPath + '\\' + offPath;
                                    path = path.Remove(0, sepIndex + 1);
                                }
                                else
                                {
                                    // The last segment always creates its 41672 directory and
                                    // points pstFilePath at its mbox file. A writer is opened only
                                    // if that file is new, so the final writer belongs to the
                                    // leaf.
                                    string offPath2 = path;
                                    try
                                    {
                                        offPath2 = offPath2.Substring(0, offPath2.LastIndexOf(StringTable.GetString(10861)));
                                    }
                                    catch
                                    {
                                    }
                                    offPath2 = offPath2.Trim();
                                    CheckFolderName(ref offPath2);

                                    string fileName2 = folderPath + StringTable.GetString(9754) + offPath2;
                                    folderPath = folderPath + '\\' + offPath2 + StringTable.GetString(41672);
                                    Directory.CreateDirectory(folderPath);

                                    pstFilePath = fileName2;
                                    if (!File.Exists(pstFilePath))
                                    {
                                        if (mboxWriter != null)
                                        {
                                            mboxWriter.Dispose();
                                            mboxWriter = null;
                                        }
                                        mboxWriter = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(pstFilePath, false);
                                    }
                                    break;
                                }
                            }
                        }

                        #region custom
                        else if (iSavingType == 24)
                        {
                            // Type 24 writes a single file straight into folderPath, so only that
                            // directory is made sure to exist and no source tree is mirrored.
                            if (!Directory.Exists(folderPath))
                                Directory.CreateDirectory(folderPath);
                        }
                        else if (iSavingType == 25 && !keepFolderStructureCheckBox.Checked)
                        {
                            // Type 25 with keepFolderStructureCheckBox unchecked saves into
                            // folderPath itself. With the box checked it does not match here and
                            // falls to the last else, which mirrors the full tree.
                            if (!Directory.Exists(folderPath))
                                Directory.CreateDirectory(folderPath);
                        }
                        else if (iSavingType == 28)
                        {
                            // Type 28 mirrors the source tree only when
                            // keepFolderStructureCheckBox is checked; otherwise folderPath stays
                            // at the starting directory.
                            if (keepFolderStructureCheckBox.Checked)
                                CreateFolderChain(ref folderPath, path);
                        }
                        else if (iSavingType == 29)
                        {
                            // The duplicate scan writes no files, so no output folder is made.
                        }
                        else
                        {
                            // Every type not handled above lands here, including 25 with the keep
                            // box checked. The source path is mirrored as directories under
                            // folderPath, and type 26 first adds one fixed subfolder named by
                            // 41681.
                            if (iSavingType == 26)
                            {
                                folderPath = folderPath + '\\' + StringTable.GetString(41681);
                                if (!Directory.Exists(folderPath))
                                    Directory.CreateDirectory(folderPath);
                            }
                            // CreateFolderChain leaves folderPath at the deepest directory it
                            // made, and the per-message writers below save there.
                            CreateFolderChain(ref folderPath, path);

                            // When priorityCheckBox is checked, three sibling directories are made
                            // by appending 41742, 41751 and 41760 to the mirrored folder.
                            // folderPath is left at the last of them, so type 27 messages are
                            // saved into that one.
                            if (iSavingType == 27) //save in fileshare, win, sep folders
                                if (priorityCheckBox.Checked)
                                {
                                    string backupFolder = folderPath;

                                    folderPath = backupFolder + StringTable.GetString(41742);
                                    if (!Directory.Exists(folderPath))
                                        Directory.CreateDirectory(folderPath);

                                    folderPath = backupFolder + StringTable.GetString(41751);
                                    if (!Directory.Exists(folderPath))
                                        Directory.CreateDirectory(folderPath);

                                    folderPath = backupFolder + StringTable.GetString(41760);
                                    if (!Directory.Exists(folderPath))
                                        Directory.CreateDirectory(folderPath);
                                }
                        }
                        #endregion custom

                        #endregion check E-MAIL provider folder
                    }
                    catch
                    {
                    }

                    #region check default offline file
                    // Type 4 names its mbox file after the last directory in folderPath. For
                    // example, "C:\Out\Inbox" gives "C:\Out\Inbox" + 9754 + "Inbox" + 41769. A
                    // writer is opened only when that file does not exist yet.
                    if (iSavingType == 4)
                    {
                        string tempFolder_lastPart = string.Empty;
                        int lastiSlash = folderPath.LastIndexOf('\\');
                        if (lastiSlash != -1)
                            tempFolder_lastPart = folderPath.Substring(lastiSlash + 1);

                        string fileName = folderPath + StringTable.GetString(9754) + tempFolder_lastPart + StringTable.GetString(41769);
                        if (!File.Exists(fileName))
                        {
                            if (mboxWriter != null)
                            {
                                mboxWriter.Dispose();
                                mboxWriter = null;
                            }
                            mboxWriter = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(fileName, false);
                        }
                    }

                    #endregion check default offline file

                    try
                    {
                        #region analyze custom Folder tags
                        // reconnectNeeded is set when a message fails. It triggers a full
                        // reconnect of the source once all messages of this path have been tried.
                        bool reconnectNeeded = false;

                        string selectedTag = ListSelectedTags[i];
                        string newFolderTag = string.Empty;
                        // The source mailbox name is the tag up to its last 10861 marker. Without
                        // a marker Substring throws, newFolderTag stays empty, and no messages are
                        // read for this path, although the result line is still logged.
                        try
                        {
                            newFolderTag = selectedTag.Substring(0, selectedTag.LastIndexOf(StringTable.GetString(10861)));
                        }
                        catch
                        {
                        }
                        // nrOfMessInms counts saved attachments for type 25. nrOfMaxMess counts
                        // converted messages and numbers the temp and output files. item_processed
                        // counts fetched messages, and item_successfullyProcessed counts written
                        // ones. They are declared outside the if so the log after it can read
                        // them.
                        int nrOfMessInms = 0;
                        int nrOfMaxMess = 0;
                        int item_processed = 0;
                        int item_successfullyProcessed = 0;
                        string item_ID = string.Empty;
                        string item_Info = string.Empty;
                        if (newFolderTag.Length > 0)
                        {
                            try
                            {
                                string logLine = StringTable.GetString(41780) + newFolderTag;
                                AppendToLogFile(logLine);
                            }
                            catch { }

                            // SelectMailbox is tried again for as long as the user answers Retry.
                            // Any other answer sets the stop flag and leaves the loop, and the
                            // message loop below then stops on its first check.
                            while (true)
                            {
                                if (chilkatImap.SelectMailbox(newFolderTag))
                                    break;
                                MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
                                string questionFolderPath = StringTable.GetString(48043);
                                if (MessageBox.Show(questionFolderPath, dialogTitle, buttons, MessageBoxIcon.Question) != DialogResult.Retry)
                                {
                                    useAlternateText = true;
                                    break;
                                }
                            }
                            // PeekMode makes Chilkat fetch without setting the Seen flag, so
                            // reading the source does not mark its messages as read.
                            chilkatImap.PeekMode = true;
                            nrOfMessInms = 0;
                            nrOfMaxMess = 0;
                            item_processed = 0;
                            item_successfullyProcessed = 0;
                            item_ID = string.Empty;
                            item_Info = string.Empty;

                            #endregion analyze custom Folder tags

                            // IMAP sequence numbers run from 1 to NumMessages, which is read again
                            // on every pass of the loop.
                            for (int j = 1; j <= chilkatImap.NumMessages; j++)
                            {
                                if (useAlternateText)
                                { break; }

                                #region break for different folder types
                                // When showSecondMessage is set, types 25 and 28 stop once 20
                                // attachments are counted in nrOfMessInms, and all other types
                                // stop after 25 converted messages in nrOfMaxMess. Because of the
                                // else, types 25 and 28 are never held to the message cap.
                                if ((iSavingType == 25 && showSecondMessage) || (iSavingType == 28 && showSecondMessage))
                                {
                                    if (nrOfMessInms >= 20)
                                        break;
                                }
                                else if (showSecondMessage && nrOfMaxMess >= 25)
                                {
                                    break;
                                }
                                #endregion break for different folder types

                                Chilkat.Email chilkat_email = null;
                                // The second argument false makes j a sequence number rather than
                                // a UID. A null fetch skips the message without counting it as
                                // processed.
                                chilkat_email = chilkatImap.FetchSingle(j, false);
                                if (chilkat_email == null)
                                    continue;
                                try
                                {
                                    if (useAlternateText)
                                    { break; }

                                    #region break for different folder types
                                    if (showSecondMessage)
                                        if (iSavingType == 25 || iSavingType == 28)
                                            if (nrOfMessInms >= 20)
                                                break;
                                    if (showSecondMessage && iSavingType != 25 && iSavingType != 28 && nrOfMaxMess >= 25)
                                    {
                                        break;
                                    }
                                    #endregion break for different folder types

                                    #region update progress

                                    // item_processed rises for every non-null fetch, including
                                    // messages that are later filtered out or fail. item_ID is
                                    // simply that count as text.
                                    item_processed++;
                                    UpdateProgressStatus(item_processed);
                                    try
                                    {
                                        // item_Info holds subject, sender and date joined by 9819.
                                        // The failure log uses it; if building it throws, it keeps
                                        // the text of the previous message.
                                        item_ID = item_processed.ToString();
                                        item_Info = chilkat_email.Subject + StringTable.GetString(9819) + chilkat_email.From + StringTable.GetString(9819) + chilkat_email.EmailDate.ToString();
                                    }
                                    catch
                                    {
                                    }
                                    #endregion update progress

                                    #region filter validate
                                    // With IncludeHistoryCheckBox checked, MatchesEmailFilter
                                    // decides whether the message is kept. With it unchecked,
                                    // every fetched message is kept.
                                    bool should = true;
                                    if (IncludeHistoryCheckBox.Checked)
                                        should = MatchesEmailFilter(chilkat_email);
                                    #endregion

                                    // Every message goes through one temp EML in dataFolderPath
                                    // named after nrOfMaxMess. Since nrOfMaxMess rises only after
                                    // a conversion, a skipped message reuses the same name, and
                                    // the file is deleted at the end of each pass.
                                    string fileName = dataFolderPath + nrOfMaxMess.ToString() + StringTable.GetString(43656);
                                    try
                                    {
                                        if (should)
                                        {
                                            bool saveEmlChilkat = chilkat_email.SaveEml(fileName);
                                            // For ProviderType 18 or 29 a saved message of 25 MiB
                                            // or more (25 * 1024 * 1024 = 26,214,400 bytes) is
                                            // dropped. A file of 26,214,399 bytes still passes.
                                            if (ProviderType == 18 || ProviderType == 29)
                                                if (saveEmlChilkat)
                                                {
                                                    FileInfo fileInfo = new FileInfo(fileName);
                                                    if (fileInfo.Length < 25 * 1024 * 1024)
                                                        should = true;
                                                    else
                                                        should = false;
                                                }
                                        }
                                    }
                                    catch { }
                                    // Only a kept message that was actually saved is converted.
                                    // Loading it back with Aspose means every writer below works
                                    // from the EML copy and not from the Chilkat object.
                                    if (should && File.Exists(fileName))
                                    {
                                        Aspose.Email.MailMessage mailMessage = Aspose.Email.MailMessage.Load(fileName);

                                        #region remove filter attachments
                                        // When both ExtraOptionsCheckBox and ArchiveCheckBox are
                                        // checked, the plain and HTML bodies, the attachments and
                                        // the linked resources are all cleared, so only the header
                                        // fields reach the target. Each clearing step fails on its
                                        // own without stopping the others.
                                        if (ExtraOptionsCheckBox.Checked)
                                            if (ArchiveCheckBox.Checked)
                                            {
                                                try
                                                {
                                                    mailMessage.Body = "";
                                                    mailMessage.HtmlBody = "";
                                                }
                                                catch { }

                                                try
                                                {
                                                    if (mailMessage.Attachments != null)
                                                        if (mailMessage.Attachments.Count > 0)
                                                            mailMessage.Attachments.Clear();
                                                }
                                                catch { }
                                                try
                                                {
                                                    if (mailMessage.LinkedResources != null)
                                                        if (mailMessage.LinkedResources.Count > 0)
                                                            mailMessage.LinkedResources.Clear();
                                                }
                                                catch { }
                                            }
                                        #endregion remove filter attachments

                                        // The MAPI form is built after the stripping above, so it
                                        // carries the same reduced content as mailMessage.
                                        Aspose.Email.Mapi.MapiMessage objMapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailMessage);

                                        // nrOfMaxMess rises before writing, so the first written
                                        // message uses number 1 in its file names. It rises even
                                        // if the writer then fails. The label shows the attachment
                                        // count for types 25 and 28 and the message count for the
                                        // others.
                                        nrOfMaxMess++;
                                        if (iSavingType == 25 || iSavingType == 28)
                                            UpdateCountLabel(nrOfMessInms);
                                        else
                                            UpdateCountLabel(nrOfMaxMess);

                                        #region export to PST
                                        if (iSavingType == 0)
                                        {
                                            // With appendSeparatorCheckBox checked, CheckPstSize
                                            // runs before each add, and it may replace
                                            // folderInfo_Write and initialFolderInfo through its
                                            // ref parameters.
                                            if (appendSeparatorCheckBox.Checked)
                                                CheckPstSize(ref folderInfo_Write, strTreePath, strCurrentFolder, ref initialFolderInfo);

                                            folderInfo_Write.AddMessage(objMapiMessage);
                                            item_successfullyProcessed++;
                                        }
                                        #endregion export to PST

                                        #region export to MSG
                                        else if (iSavingType == 1)
                                        {
                                            // MSG files are named by BuildFileName and made unique
                                            // by GetFreeFileName, with 41822 as both the extension
                                            // and the fallback extension. The options keep the
                                            // original dates of the message.
                                            string baseName = BuildFileName(objMapiMessage, mailMessage, nrOfMaxMess, strTreePath);
                                            string filePath = GetFreeFileName(folderPath, baseName, nrOfMaxMess, StringTable.GetString(41822), StringTable.GetString(41822));

                                            Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                            msgSaveOptions.PreserveOriginalDates = true;
                                            mailMessage.Save(filePath, msgSaveOptions);
                                            item_successfullyProcessed++;
                                        }
                                        #endregion export to MSG

                                        #region export to MHTML / HTML
                                        else if (iSavingType == 3)
                                        {
                                            // ProviderType 7 saves MHTML straight from
                                            // mailMessage. Every other provider goes through a
                                            // temporary MSG to produce HTML with a header block.
                                            if (ProviderType == 7)
                                            {
                                                string baseName = BuildFileName(objMapiMessage, mailMessage, nrOfMaxMess, strTreePath);
                                                string filePath = GetFreeFileName(folderPath, baseName, nrOfMaxMess, StringTable.GetString(43197), StringTable.GetString(43197));
                                                mailMessage.Save(filePath, Aspose.Email.SaveOptions.DefaultMhtml);
                                                item_successfullyProcessed++;
                                            }
                                            else
                                            {
                                                // The temporary MSG is named folderPath + 43206 +
                                                // counter + 41822. It is reloaded, rendered to HTML
                                                // under a free name and then deleted, and the HTML
                                                // file is rewritten as the header block, the
                                                // rendered HTML decoded as UTF-8, and the closing
                                                // string 43627.
                                                string msgPath = folderPath + StringTable.GetString(43206) + nrOfMaxMess.ToString() + StringTable.GetString(41822);
                                                Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                                msgSaveOptions.PreserveOriginalDates = true;
                                                mailMessage.Save(msgPath, msgSaveOptions);
                                                try
                                                {
                                                    Aspose.Email.MailMessage msgLoad = Aspose.Email.MailMessage.Load(msgPath);
                                                    string baseName = BuildFileName(objMapiMessage, mailMessage, nrOfMaxMess, strTreePath);
                                                    string htmlPath = GetFreeFileName(folderPath, baseName, nrOfMaxMess, StringTable.GetString(43215), StringTable.GetString(43215));

                                                    msgLoad.Save(htmlPath, Aspose.Email.SaveOptions.DefaultHtml);
                                                    if (File.Exists(msgPath))
                                                        File.Delete(msgPath);

                                                    byte[] array = File.ReadAllBytes(htmlPath);

                                                    Aspose.Email.Mapi.MapiMessage htmlMapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(msgLoad, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);

                                                    string strAttchNms = string.Empty;
                                                    // Attachment names are taken from the reloaded
                                                    // message, and each non-empty name is followed by
                                                    // 28647 in the list shown in the header block.
                                                    foreach (Aspose.Email.Mapi.MapiAttachment attachment in htmlMapiMessage.Attachments)
                                                    {
                                                        string fileName_mapiAttch = GetAttachmentName(attachment);
                                                        if (fileName_mapiAttch.Length > 0)
                                                        {
                                                            strAttchNms += fileName_mapiAttch;
                                                            strAttchNms += StringTable.GetString(28647);
                                                        }
                                                    }

                                                    string headerInfos = BuildHeaderInfos(msgLoad, objMapiMessage, strAttchNms);
                                                    headerInfos += Encoding.UTF8.GetString(array);
                                                    headerInfos += StringTable.GetString(43627);
                                                    File.WriteAllBytes(htmlPath, Encoding.UTF8.GetBytes(headerInfos));
                                                    item_successfullyProcessed++;
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        #endregion export to MHTML / HTML

                                        #region export to EML
                                        else if (iSavingType == 2)
                                        {
                                            // EML files use 43656 as both the extension and the
                                            // fallback extension. For ProviderType 3 the suffix
                                            // 43665 is added after the name has been chosen.
                                            string baseName = BuildFileName(objMapiMessage, mailMessage, nrOfMaxMess, strTreePath);
                                            string filePath = GetFreeFileName(folderPath, baseName, nrOfMaxMess, StringTable.GetString(43656), StringTable.GetString(43656));
                                            if (ProviderType == 3) filePath += StringTable.GetString(43665);
                                            mailMessage.Save(filePath, Aspose.Email.SaveOptions.DefaultEml);
                                            item_successfullyProcessed++;
                                        }
                                        #endregion export to EML

                                        #region export to mbox
                                        else if (iSavingType == 4)
                                        {
                                            // Type 4 writes to the writer opened for this path in
                                            // the folder step; the writer is released at the end
                                            // of the path.
                                            mboxWriter.WriteMessage(mailMessage);
                                            item_successfullyProcessed++;
                                        }
                                        #endregion export to mbox

                                        #region export to PDF with embedded attachments
                                        else if (iSavingType == 5)
                                        {
                                            // The PDF path first renders HTML the same way as the
                                            // HTML export, with the body encoding set to UTF-8.
                                            // Its file names are fixed by the counter and not made
                                            // unique.
                                            string msgPath = folderPath + StringTable.GetString(43206) + nrOfMaxMess.ToString() + StringTable.GetString(41822);
                                            Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                            msgSaveOptions.PreserveOriginalDates = true;
                                            mailMessage.Save(msgPath, msgSaveOptions);
                                            try
                                            {
                                                Aspose.Email.MailMessage msgLoad = Aspose.Email.MailMessage.Load(msgPath);
                                                try
                                                {
                                                    msgLoad.BodyEncoding = System.Text.Encoding.UTF8;
                                                }
                                                catch
                                                {
                                                }
                                                string htmlPath = folderPath + StringTable.GetString(43206) + nrOfMaxMess.ToString() + StringTable.GetString(43215);
                                                msgLoad.Save(htmlPath, Aspose.Email.SaveOptions.DefaultHtml);
                                                if (File.Exists(msgPath))
                                                    File.Delete(msgPath);

                                                byte[] array = File.ReadAllBytes(htmlPath);

                                                Aspose.Email.Mapi.MapiMessage htmlMapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(msgLoad, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);

                                                string strAttchNms = string.Empty;
                                                foreach (Aspose.Email.Mapi.MapiAttachment attachment in htmlMapiMessage.Attachments)
                                                {
                                                    string fileName_mapiAttch = GetAttachmentName(attachment);
                                                    if (fileName_mapiAttch.Length > 0)
                                                    {
                                                        strAttchNms += fileName_mapiAttch;
                                                        strAttchNms += StringTable.GetString(28647);
                                                    }
                                                }

                                                string headerInfos = BuildHeaderInfos(msgLoad, objMapiMessage, strAttchNms);
                                                headerInfos += Encoding.UTF8.GetString(array);
                                                headerInfos += StringTable.GetString(43627);
                                                File.WriteAllBytes(htmlPath, Encoding.UTF8.GetBytes(headerInfos));

                                                // The PDF target is folderPath + 9754 + baseName +
                                                // 43668. If that file exists, 9819 and the counter
                                                // are inserted before the extension. CanCreateFile
                                                // then probes the name, and a successful probe file
                                                // is deleted so the PDF can be written fresh.
                                                string baseName = BuildFileName(objMapiMessage, msgLoad, nrOfMaxMess, strTreePath);
                                                string targetPath = folderPath + StringTable.GetString(9754) + baseName + StringTable.GetString(43668);
                                                if (File.Exists(targetPath))
                                                    targetPath = folderPath + StringTable.GetString(9754) + baseName + StringTable.GetString(9819) + nrOfMaxMess.ToString() + StringTable.GetString(43668);
                                                // If the probe fails and folderPath alone is already
                                                // 260 characters or more (the classic Windows
                                                // MAX_PATH length), the name falls back to the
                                                // counter alone.
                                                if (CanCreateFile(targetPath))
                                                    File.Delete(targetPath);
                                                else if (folderPath.Length >= 260)
                                                    targetPath = folderPath + StringTable.GetString(9754) + nrOfMaxMess.ToString() + StringTable.GetString(43668);
                                                else
                                                {
                                                    bool useShortName = true;
                                                    // A target of 260 characters or more is cut to its
                                                    // first 250 characters, and 43668 is added again.
                                                    // For example, a 300-character path becomes 250
                                                    // characters plus the extension. If even the
                                                    // shortened name cannot be created, the counter-only
                                                    // name is used.
                                                    if (targetPath.Length >= 260)
                                                    {
                                                        targetPath = targetPath.Substring(0, 250);
                                                        targetPath += StringTable.GetString(43668);
                                                        if (CanCreateFile(targetPath))
                                                        {
                                                            useShortName = false;
                                                            File.Delete(targetPath);
                                                        }
                                                    }
                                                    if (useShortName)
                                                        targetPath = folderPath + StringTable.GetString(9754) + nrOfMaxMess.ToString() + StringTable.GetString(43668);
                                                }

                                                string pdfPath = targetPath;
                                                // With attachments, the converter writes to the
                                                // fixed name 43677 + 43668 in folderPath, because
                                                // the stamped copy with the embedded files is what
                                                // later goes to targetPath. Without attachments, it
                                                // writes straight to targetPath.
                                                if (htmlMapiMessage.Attachments.Count > 0)
                                                    pdfPath = folderPath + StringTable.GetString(9754) + StringTable.GetString(43677) + StringTable.GetString(43668);

                                                NReco.PdfGenerator.HtmlToPdfConverter pdfConverter = new NReco.PdfGenerator.HtmlToPdfConverter();
                                                try
                                                {
                                                    pdfConverter.GeneratePdfFromFile(htmlPath, null, pdfPath);
                                                }
                                                catch
                                                {
                                                }
                                                // If the converter left no PDF, conversion is tried
                                                // again on a copy of the HTML under dataFolderPath,
                                                // and the result is copied back. This second attempt
                                                // is not wrapped, so a failure ends this message in
                                                // the catch below, uncounted.
                                                if (!File.Exists(pdfPath))
                                                {
                                                    string tempHtml = dataFolderPath;
                                                    string tempPdf = dataFolderPath;
                                                    tempPdf = tempPdf + StringTable.GetString(43677) + StringTable.GetString(43668);
                                                    tempHtml = tempHtml + StringTable.GetString(43677) + StringTable.GetString(43215);
                                                    if (File.Exists(htmlPath))
                                                        File.Copy(htmlPath, tempHtml, true);
                                                    pdfConverter.GeneratePdfFromFile(tempHtml, null, tempPdf);
                                                    if (File.Exists(tempPdf))
                                                        File.Copy(tempPdf, pdfPath, true);
                                                    File.Delete(tempHtml);
                                                    File.Delete(tempPdf);
                                                }

                                                // PdfStamper reads pdfPath and writes a copy to
                                                // stampedPath. Each attachment is saved next to the
                                                // output under its leaf name, embedded into the
                                                // copy, and its temporary file then deleted.
                                                string stampedPath = folderPath + StringTable.GetString(9754) + StringTable.GetString(43686) + StringTable.GetString(43668);
                                                iTextSharp.text.pdf.PdfReader pdfReader = new iTextSharp.text.pdf.PdfReader(pdfPath);
                                                FileStream stampedStream = new FileStream(stampedPath, FileMode.Create);
                                                iTextSharp.text.pdf.PdfStamper pdfStamper = new iTextSharp.text.pdf.PdfStamper(pdfReader, stampedStream);
                                                iTextSharp.text.pdf.PdfWriter pdfWriter = pdfStamper.Writer;
                                                foreach (Aspose.Email.Mapi.MapiAttachment attachment in htmlMapiMessage.Attachments)
                                                {
                                                    // GetLeafName keeps only the text after the last
                                                    // '\\', '/' or ':', so the attachment is saved
                                                    // directly in folderPath and never in a directory
                                                    // named inside the attachment name.
                                                    string attachName = GetLeafName(GetAttachmentName(attachment));
                                                    try
                                                    {
                                                        if (attachName != null)
                                                        {
                                                            attachment.Save(folderPath + '\\' + attachName);
                                                            string attachPath = folderPath + '\\' + attachName;
                                                            iTextSharp.text.pdf.PdfFileSpecification fileSpec = iTextSharp.text.pdf.PdfFileSpecification.FileEmbedded(pdfWriter, attachPath, attachPath, null);
                                                            pdfWriter.AddFileAttachment(attachPath, fileSpec);
                                                            if (File.Exists(attachPath))
                                                                File.Delete(attachPath);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                // When showSecondMessage is set, every page gets
                                                // text 48190 drawn beneath its content. The text is
                                                // centred, rotated 45 degrees, set at 25 points,
                                                // blue at 40% fill opacity, using the font given by
                                                // strings 48148 and 48177.
                                                if (showSecondMessage)
                                                {
                                                    for (int page = 1; page <= pdfReader.NumberOfPages; page++)
                                                    {
                                                        iTextSharp.text.Rectangle pageSize = pdfReader.GetPageSizeWithRotation(page);
                                                        iTextSharp.text.pdf.PdfContentByte underContent = pdfStamper.GetUnderContent(page);
                                                        underContent.SetFontAndSize(iTextSharp.text.pdf.BaseFont.CreateFont(StringTable.GetString(48148), StringTable.GetString(48177), false), 25f);
                                                        iTextSharp.text.pdf.PdfGState graphicsState = new iTextSharp.text.pdf.PdfGState();
                                                        graphicsState.FillOpacity = 0.4f;
                                                        underContent.SetGState(graphicsState);
                                                        underContent.SetColorFill(iTextSharp.text.BaseColor.Blue);
                                                        underContent.BeginText();
                                                        underContent.ShowTextAligned(iTextSharp.text.pdf.PdfContentByte.ALIGN_CENTER, StringTable.GetString(48190), pageSize.Width / 2f, pageSize.Height / 2f, 45f);
                                                        underContent.EndText();
                                                    }
                                                }
                                                // Closing the stamper writes stampedPath. It has to
                                                // come before the reader is closed and before the
                                                // stamped file is copied.
                                                pdfStamper.Close();
                                                pdfReader.Close();
                                                // With attachments, the stamped file replaces the
                                                // plain PDF at targetPath. Without them, the stamped
                                                // copy is deleted and the plain PDF already at
                                                // targetPath stays, so the watermark survives only
                                                // on messages that have attachments.
                                                if (File.Exists(stampedPath) && htmlMapiMessage.Attachments.Count > 0)
                                                {
                                                    if (File.Exists(pdfPath))
                                                        File.Delete(pdfPath);
                                                    File.Copy(stampedPath, targetPath);
                                                    File.Delete(stampedPath);
                                                }
                                                else if (File.Exists(stampedPath))
                                                    File.Delete(stampedPath);

                                                // The rewritten HTML is removed only after the PDF
                                                // steps, since both conversion attempts read it.
                                                if (File.Exists(htmlPath))
                                                    File.Delete(htmlPath);
                                                item_successfullyProcessed++;
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        #endregion export to PDF with embedded attachments

                                        #region export with mail printer
                                        else if (iSavingType == 6)
                                        {
                                            // Types 6, 7 and 8 share one preparation: any leftover
                                            // MSG of the same name is deleted, the body encoding
                                            // is set to UTF-8, and a fresh MSG is written for
                                            // LoadAsHtmlWithHeader to read.
                                            string msgPath = folderPath + StringTable.GetString(43206) + nrOfMaxMess.ToString() + StringTable.GetString(41822);
                                            if (File.Exists(msgPath))
                                                File.Delete(msgPath);

                                            try
                                            {
                                                mailMessage.BodyEncoding = System.Text.Encoding.UTF8;
                                            }
                                            catch
                                            {
                                            }

                                            Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                            msgSaveOptions.PreserveOriginalDates = true;
                                            mailMessage.Save(msgPath, msgSaveOptions);
                                            try
                                            {
                                                // LoadAsHtmlWithHeader deletes the MSG, saves the
                                                // attachments into a subfolder, writes the
                                                // header-prefixed HTML to htmlPath, and returns the
                                                // message with its HtmlBody replaced by that same
                                                // text.
                                                Aspose.Email.MailMessage msgLoad = LoadAsHtmlWithHeader(msgPath, folderPath, nrOfMaxMess, objMapiMessage, out string htmlPath);

                                                string baseName = BuildFileName(objMapiMessage, msgLoad, nrOfMaxMess, strTreePath);
                                                // The PDF name uses 43720 as its extension and falls
                                                // back to the counter with 43668 when the first name
                                                // cannot be created.
                                                string targetPath = GetFreeFileName(folderPath, baseName, nrOfMaxMess, StringTable.GetString(43720), StringTable.GetString(43668));

                                                Aspose.Email.Printing.MailPrinter mailPrinter = new Aspose.Email.Printing.MailPrinter();
                                                mailPrinter.FormattingFlags = new Aspose.Email.Printing.MessageFormattingFlags();
                                                // The printer works from msgLoad, whose HtmlBody
                                                // already carries the header block, so the PDF shows
                                                // the same header as the HTML export.
                                                mailPrinter.Print(msgLoad, targetPath, Aspose.Email.Printing.PrintFormat.Pdf);

                                                if (File.Exists(htmlPath))
                                                    File.Delete(htmlPath);
                                                item_successfullyProcessed++;
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        #endregion export with mail printer

                                        #region export to RTF
                                        else if (iSavingType == 7)
                                        {
                                            string msgPath = folderPath + StringTable.GetString(43206) + nrOfMaxMess.ToString() + StringTable.GetString(41822);
                                            if (File.Exists(msgPath))
                                                File.Delete(msgPath);

                                            try
                                            {
                                                mailMessage.BodyEncoding = System.Text.Encoding.UTF8;
                                            }
                                            catch
                                            {
                                            }

                                            Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                            msgSaveOptions.PreserveOriginalDates = true;
                                            mailMessage.Save(msgPath, msgSaveOptions);
                                            try
                                            {
                                                Aspose.Email.MailMessage msgLoad = LoadAsHtmlWithHeader(msgPath, folderPath, nrOfMaxMess, objMapiMessage, out string htmlPath);

                                                string baseName = BuildFileName(objMapiMessage, msgLoad, nrOfMaxMess, strTreePath);
                                                string targetPath = GetFreeFileName(folderPath, baseName, nrOfMaxMess, StringTable.GetString(43729), StringTable.GetString(43729));

                                                // Aspose.Words loads the header-prefixed HTML file
                                                // and saves it as RTF; the HTML is deleted once the
                                                // RTF exists.
                                                Aspose.Words.Document document = new Aspose.Words.Document(htmlPath);
                                                document.Save(targetPath, Aspose.Words.SaveFormat.Rtf);
                                                if (File.Exists(htmlPath))
                                                    File.Delete(htmlPath);
                                                item_successfullyProcessed++;
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        #endregion export to RTF

                                        #region export to DOC
                                        else if (iSavingType == 8)
                                        {
                                            string msgPath = folderPath + StringTable.GetString(43206) + nrOfMaxMess.ToString() + StringTable.GetString(41822);
                                            if (File.Exists(msgPath))
                                                File.Delete(msgPath);

                                            try
                                            {
                                                mailMessage.BodyEncoding = System.Text.Encoding.UTF8;
                                            }
                                            catch { }

                                            Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                            msgSaveOptions.PreserveOriginalDates = true;
                                            mailMessage.Save(msgPath, msgSaveOptions);
                                            try
                                            {
                                                Aspose.Email.MailMessage msgLoad = LoadAsHtmlWithHeader(msgPath, folderPath, nrOfMaxMess, objMapiMessage, out string htmlPath);

                                                string baseName = BuildFileName(objMapiMessage, msgLoad, nrOfMaxMess, strTreePath);
                                                // DOC output uses extension 43738, with 43729 as the
                                                // fallback extension. The conversion from HTML is
                                                // the same as for RTF.
                                                string targetPath = GetFreeFileName(folderPath, baseName, nrOfMaxMess, StringTable.GetString(43738), StringTable.GetString(43729));

                                                Aspose.Words.Document document = null;
                                                document = new Aspose.Words.Document(htmlPath);
                                                document.Save(targetPath, Aspose.Words.SaveFormat.Doc);
                                                if (File.Exists(htmlPath))
                                                    File.Delete(htmlPath);
                                                item_successfullyProcessed++;
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        #endregion export to DOC

                                        #region export to separate EML
                                        else if (iSavingType == 9)
                                        {
                                            string baseName = BuildFileName(objMapiMessage, mailMessage, nrOfMaxMess, strTreePath);
                                            string filePath = GetFreeFileName(folderPath, baseName, nrOfMaxMess, StringTable.GetString(43656), StringTable.GetString(43656));
                                            // Type 9 saves through the MAPI form rather than
                                            // mailMessage, and sets the file's last-write time to
                                            // the message date.
                                            objMapiMessage.Save(filePath, Aspose.Email.SaveOptions.DefaultEml);
                                            item_successfullyProcessed++;
                                            try
                                            {
                                                // If the date text of the message equals table
                                                // string 43226, the MAPI delivery date is used
                                                // instead. A failure to set the time is ignored, and
                                                // the message still counts as written.
                                                DateTime messageDate = mailMessage.Date;
                                                if (messageDate.Date.ToString() != StringTable.GetString(43226))
                                                    File.SetLastWriteTime(filePath, messageDate);
                                                else
                                                    File.SetLastWriteTime(filePath, objMapiMessage.DeliveryTime.Date);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        #endregion export to separate EML

                                        #region export to NSF
                                        else if (iSavingType == 10)
                                        {
                                            // The Notes export keeps its temporary MSG and HTML in
                                            // dataFolderPath. It writes into newDatabase through
                                            // notesSession, both form fields, which must already
                                            // be open.
                                            string msgPath = dataFolderPath + StringTable.GetString(43206) + nrOfMaxMess.ToString() + StringTable.GetString(41822);

                                            Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                            msgSaveOptions.PreserveOriginalDates = true;
                                            mailMessage.Save(msgPath, msgSaveOptions);
                                            try
                                            {
                                                Aspose.Email.MailMessage msgLoad = Aspose.Email.MailMessage.Load(msgPath);
                                                string htmlPath = dataFolderPath + StringTable.GetString(46622) + nrOfMaxMess.ToString() + StringTable.GetString(43215);
                                                msgLoad.Save(htmlPath, Aspose.Email.SaveOptions.DefaultHtml);
                                                if (File.Exists(htmlPath))
                                                {
                                                    try
                                                    {
                                                        string pathToDelete = null;
                                                        // Linked resources are saved under table folder
                                                        // 46629 in the system temp path using their leaf
                                                        // names. Their paths are collected so they can be
                                                        // embedded further down.
                                                        Aspose.Email.LinkedResourceCollection linkResources = mailMessage.LinkedResources;
                                                        ArrayList arrayList = new ArrayList();
                                                        string notesTempFolder = Path.GetTempPath() + StringTable.GetString(46629);

                                                        if (!Directory.Exists(notesTempFolder))
                                                            Directory.CreateDirectory(notesTempFolder);

                                                        foreach (Aspose.Email.LinkedResource objLinkedResource in linkResources)
                                                        {
                                                            try
                                                            {
                                                                string resourcePath = notesTempFolder + GetLeafName(objLinkedResource.ContentType.Name);
                                                                objLinkedResource.Save(resourcePath);
                                                                arrayList.Add(notesTempFolder + GetLeafName(objLinkedResource.ContentType.Name));
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        Domino.NotesDocument notesDocument = newDatabase.CreateDocument();
                                                        Domino.NotesStream notesStream = notesSession.CreateStream();
                                                        // The Notes body is the MAPI HTML body when it has
                                                        // one. Otherwise it is the rendered HTML file
                                                        // decoded as UTF-8.
                                                        if (objMapiMessage.BodyHtml.Length == 0)
                                                        {
                                                            byte[] bytes = File.ReadAllBytes(htmlPath);
                                                            string htmlText = Encoding.UTF8.GetString(bytes);
                                                            notesStream.WriteText(htmlText, Domino.EOL_TYPE.EOL_NONE);
                                                        }
                                                        else
                                                        {
                                                            notesStream.WriteText(objMapiMessage.BodyHtml, Domino.EOL_TYPE.EOL_NONE);
                                                        }
                                                        // A MIME entity named by 24827 receives the stream
                                                        // as 8-bit text with content type 46638.
                                                        Domino.NotesMIMEEntity notesMIMEEntity = notesDocument.CreateMIMEEntity(StringTable.GetString(24827));
                                                        notesMIMEEntity.SetContentFromText(notesStream, StringTable.GetString(46638), Domino.MIME_ENCODING.ENC_IDENTITY_8BIT);

                                                        // Item 41914 gets the fixed value 46685. Subject,
                                                        // recipients, sender and date are set one by one,
                                                        // and each set fails on its own without stopping the
                                                        // document.
                                                        notesDocument.ReplaceItemValue(StringTable.GetString(41914), StringTable.GetString(46685));
                                                        try { notesDocument.ReplaceItemValue(StringTable.GetString(24763), objMapiMessage.Subject); } catch { }

                                                        try { notesDocument.ReplaceItemValue(StringTable.GetString(46694), objMapiMessage.DisplayTo); } catch { }
                                                        try { notesDocument.ReplaceItemValue(StringTable.GetString(46707), objMapiMessage.DisplayCc); } catch { }
                                                        try { notesDocument.ReplaceItemValue(StringTable.GetString(46720), objMapiMessage.DisplayBcc); } catch { }
                                                        try { notesDocument.ReplaceItemValue(StringTable.GetString(25039), msgLoad.From.ToString()); } catch { }
                                                        // The date item uses the message date unless its
                                                        // text equals 43226, in which case the MAPI delivery
                                                        // date is used, as in the EML date step.
                                                        try
                                                        {
                                                            if (mailMessage.Date.ToString() != StringTable.GetString(43226))
                                                                notesDocument.ReplaceItemValue(StringTable.GetString(46743), mailMessage.Date);
                                                            else
                                                                notesDocument.ReplaceItemValue(StringTable.GetString(46743), objMapiMessage.DeliveryTime.Date);
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        // Saved linked resources and then the attachments
                                                        // are embedded into rich-text item 46764. Each embed
                                                        // fails on its own without stopping the rest.
                                                        Domino.NotesRichTextItem richTextItem = notesDocument.CreateRichTextItem(StringTable.GetString(46764));
                                                        foreach (string tempFile in arrayList)
                                                        {
                                                            try
                                                            {
                                                                richTextItem.EmbedObject(Domino.EMBED_TYPE.EMBED_ATTACHMENT, "", tempFile, StringTable.GetString(46764));
                                                                File.Delete(pathToDelete);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        arrayList.Clear();
                                                        foreach (Aspose.Email.Attachment attachment in mailMessage.Attachments)
                                                        {
                                                            try
                                                            {
                                                                string attachmentPath = notesTempFolder + GetLeafName(attachment.Name);
                                                                attachment.Save(attachmentPath);
                                                                arrayList.Add(attachmentPath);
                                                                richTextItem.EmbedObject(Domino.EMBED_TYPE.EMBED_ATTACHMENT, "", attachmentPath, StringTable.GetString(46764));
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        // The document is saved and filed into
                                                        // strCurrentFolder, which is the source path without
                                                        // its root segment.
                                                        notesDocument.Save(true, true, false);
                                                        notesDocument.PutInFolder(strCurrentFolder, true);
                                                        foreach (string attachmentPath in arrayList)
                                                        {
                                                            try
                                                            {
                                                                File.Delete(attachmentPath);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        try
                                                        {
                                                            // The folder named by 46785 under the temp path is
                                                            // deleted with its contents; a failure is ignored.
                                                            string tempFolderToDelete = Path.GetTempPath() + StringTable.GetString(46785);
                                                            Directory.Delete(tempFolderToDelete, true);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    // The temp HTML and MSG are removed and the message
                                                    // counted only when rendering produced the HTML
                                                    // file.
                                                    File.Delete(htmlPath);
                                                    File.Delete(msgPath);
                                                    item_successfullyProcessed++;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        #endregion export to NSF

                                        #region export to online mail server - exchange
                                        else if (iSavingType == 11 || iSavingType == 23)
                                        {
                                            try
                                            {
                                                string tempID = string.Empty;
                                                // MessageClass values equal to 46792, or starting
                                                // with 46823 but not equal to 46848, are rebuilt
                                                // from the MAPI form with ConvertAsTnef and UTF-8
                                                // subject and body before upload. Every other
                                                // message uploads the loaded MailMessage as it is.
                                                if (objMapiMessage.MessageClass != null
                                                    && (objMapiMessage.MessageClass == StringTable.GetString(46792) || objMapiMessage.MessageClass.IndexOf(StringTable.GetString(46823), 0) == 0)
                                                    && objMapiMessage.MessageClass != StringTable.GetString(46848))
                                                {
                                                    Aspose.Email.Mapi.MailConversionOptions objMailConversionOptions = new Aspose.Email.Mapi.MailConversionOptions();
                                                    objMailConversionOptions.ConvertAsTnef = true;
                                                    Aspose.Email.MailMessage msg = objMapiMessage.ToMailMessage(objMailConversionOptions);
                                                    try
                                                    {
                                                        msg.BodyEncoding = System.Text.Encoding.UTF8;
                                                        msg.SubjectEncoding = System.Text.Encoding.UTF8;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    // The upload goes into folderInfoX.Uri, which the
                                                    // folder step set for this path.
                                                    tempID = Client.AppendMessage(folderInfoX.Uri, msg);
                                                }
                                                else
                                                    tempID = Client.AppendMessage(folderInfoX.Uri, mailMessage);

                                                // The message counts as written once AppendMessage
                                                // returns. Marking it read afterward is a separate
                                                // step whose failure is ignored.
                                                item_successfullyProcessed++;
                                                // read flag to set all read
                                                try
                                                {
                                                    Client.SetReadFlag(tempID, true);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        #endregion export to online mail server - exchange

                                        #region custom
                                        else if (iSavingType == 12)
                                        {
                                            // Type 12 writes to the writer opened for the current
                                            // leaf during the folder step.
                                            mboxWriter.WriteMessage(mailMessage);
                                            item_successfullyProcessed++;
                                        }
                                        #endregion custom

                                        #region export to IMAP target
                                        else if (iSavingType == 13)
                                        {
                                            if (chilkatCheckBox.Checked)
                                            {
                                                // For the Chilkat target the message is saved again
                                                // as EML under a second temp name. It is
                                                // size-checked for ProviderType 18 or 29 with the
                                                // same 25 MiB limit, then loaded into a new
                                                // Chilkat.Email and appended to folderPath.
                                                bool canUpload = false;
                                                string fileName2 = string.Empty;
                                                try
                                                {
                                                    fileName2 = dataFolderPath + StringTable.GetString(46622) + nrOfMaxMess.ToString() + StringTable.GetString(43656);
                                                    mailMessage.Save(fileName2, Aspose.Email.SaveOptions.DefaultEml);
                                                    if (ProviderType == 18 || ProviderType == 29)
                                                    {
                                                        FileInfo fileInfo = new FileInfo(fileName2);
                                                        if (fileInfo.Length < 25 * 1024 * 1024)
                                                            canUpload = true;
                                                    }
                                                    else canUpload = true;
                                                }
                                                catch { }

                                                bool deleteTempFile = false;
                                                // If canUpload is false, success stays true, so a
                                                // message over the size limit is counted and its
                                                // temp file deleted without being uploaded. On
                                                // failure the user picks Abort (stop everything),
                                                // Retry (reconnect the target and try again) or
                                                // Ignore.
                                                while (true)
                                                {
                                                    bool success = true;
                                                    try
                                                    {
                                                        if (canUpload)
                                                        {
                                                            Chilkat.Email uploadEmail = new Chilkat.Email();
                                                            if (uploadEmail.LoadEml(fileName2))
                                                                success = clientImapTargetChilkat.AppendMail(folderPath, uploadEmail);
                                                            else success = false;
                                                        }
                                                        if (success)
                                                        {
                                                            item_successfullyProcessed++;
                                                            File.Delete(fileName2);
                                                            break;
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        success = false;
                                                    }

                                                    // The question box comes up both for a false return
                                                    // from AppendMail and for an exception, since both
                                                    // leave success false.
                                                    string componentError = StringTable.GetString(46907);
                                                    MessageBoxButtons buttons = MessageBoxButtons.AbortRetryIgnore;
                                                    DialogResult result = TopMostMessageBox.Show(componentError, dialogTitle, buttons);
                                                    if (result == DialogResult.Abort) { useAlternateText = true; break; }
                                                    if (result != DialogResult.Retry) { deleteTempFile = true; break; }
                                                    try
                                                    {
                                                        bool loggedChilkat2 = clientImapTargetChilkat.Disconnect();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        if (clientImapTargetChilkat.Connect(serverHost))
                                                        { bool loginChilkat2 = clientImapTargetChilkat.Login(userName, password); }
                                                    }
                                                    catch { }
                                                }
                                                // Only Ignore deletes the temp EML here. After Abort
                                                // it stays in dataFolderPath.
                                                if (deleteTempFile)
                                                    File.Delete(fileName2);
                                            }
                                            else if (Stage == 0)
                                            {
                                                // For the Aspose target the size check writes a temp
                                                // EML only for ProviderType 18 or 29 and deletes it
                                                // at once. Other providers always upload.
                                                bool canUpload = false;
                                                try
                                                {
                                                    if (ProviderType == 18 || ProviderType == 29)
                                                    {
                                                        string fileName2 = dataFolderPath + StringTable.GetString(46622) + nrOfMaxMess.ToString() + StringTable.GetString(43656);
                                                        mailMessage.Save(fileName2, Aspose.Email.SaveOptions.DefaultEml);
                                                        FileInfo fileInfo = new FileInfo(fileName2);
                                                        if (fileInfo.Length < 25 * 1024 * 1024)
                                                            canUpload = true;
                                                        File.Delete(fileName2);
                                                    }
                                                    else canUpload = true;
                                                }
                                                catch { }

                                                // A message rejected by the size check breaks out
                                                // without being counted. On an exception the user
                                                // may retry, in which case the Aspose client is
                                                // disposed, rebuilt with SecurityOptions.Auto and
                                                // the folder selected again, all through the
                                                // parameter variable.
                                                while (true)
                                                {
                                                    try
                                                    {
                                                        if (canUpload)
                                                        {
                                                            string info = clientImapTarget.AppendMessage(folderPath, mailMessage);
                                                            item_successfullyProcessed++;
                                                        }
                                                        break;
                                                    }
                                                    catch
                                                    {
                                                        string componentError = StringTable.GetString(46907);
                                                        MessageBoxButtons buttons = MessageBoxButtons.AbortRetryIgnore;
                                                        DialogResult result = TopMostMessageBox.Show(componentError, dialogTitle, buttons);
                                                        if (result == DialogResult.Abort) { useAlternateText = true; break; }
                                                        if (result != DialogResult.Retry) break;
                                                        try { clientImapTarget.Dispose(); }
                                                        catch { }
                                                        try
                                                        {
                                                            clientImapTarget = new Aspose.Email.Clients.Imap.ImapClient(serverHost, serverPort, userName, password);
                                                            clientImapTarget.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto;
                                                        }
                                                        catch { }
                                                        try
                                                        {
                                                            clientImapTarget.SelectFolder(folderPath);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The MailBee target uses the same size check, but
                                                // the upload itself loads the temp EML that Chilkat
                                                // saved to fileName.
                                                bool canUpload = false;
                                                try
                                                {
                                                    if (ProviderType == 18 || ProviderType == 29)
                                                    {
                                                        string fileName2 = dataFolderPath + StringTable.GetString(46622) + nrOfMaxMess.ToString() + StringTable.GetString(43656);
                                                        mailMessage.Save(fileName2, Aspose.Email.SaveOptions.DefaultEml);
                                                        FileInfo fileInfo = new FileInfo(fileName2);
                                                        if (fileInfo.Length < 25 * 1024 * 1024)
                                                            canUpload = true;
                                                        File.Delete(fileName2);
                                                    }
                                                    else canUpload = true;
                                                }
                                                catch
                                                {
                                                }

                                                bool reconnectAfter = false;
                                                while (true)
                                                {
                                                    bool success = true;
                                                    try
                                                    {
                                                        if (canUpload)
                                                        {
                                                            MailBee.Mime.MailMessage objMailMessage = new MailBee.Mime.MailMessage();
                                                            // The message is uploaded with the Seen flag and its
                                                            // own date. If LoadMessage fails, success stays true
                                                            // and the message counts as processed without being
                                                            // uploaded.
                                                            if (objMailMessage.LoadMessage(fileName))
                                                                success = clientImapTargetX.UploadMessage(objMailMessage, folderPath, MailBee.ImapMail.MessageFlagSet.SystemFlagsToString(MailBee.ImapMail.SystemMessageFlags.Seen), objMailMessage.Date);
                                                        }
                                                        if (success == true)
                                                        {
                                                            item_successfullyProcessed++;
                                                            break;
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        success = false;
                                                        // An exception whose text holds 47032 rebuilds a
                                                        // dropped connection and abandons this message
                                                        // without asking the user.
                                                        if (ex.Message.IndexOf(StringTable.GetString(47032), 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                        {
                                                            try
                                                            {
                                                                if (!clientImapTargetX.IsConnected)
                                                                {
                                                                    clientImapTargetX = new MailBee.ImapMail.Imap();
                                                                    if (clientImapTargetX.Connect(serverHost, serverPort))
                                                                        if (clientImapTargetX.Login(userName, password))
                                                                        { bool select = clientImapTargetX.SelectFolder(folderPath); }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            break;
                                                        }
                                                    }

                                                    string componentError = StringTable.GetString(46907);
                                                    MessageBoxButtons buttons = MessageBoxButtons.AbortRetryIgnore;
                                                    DialogResult result = TopMostMessageBox.Show(componentError, dialogTitle, buttons);
                                                    if (result == DialogResult.Abort) { useAlternateText = true; break; }
                                                    // Ignore leaves the retry loop with reconnectAfter
                                                    // set, so a dropped connection is rebuilt before the
                                                    // next message.
                                                    if (result != DialogResult.Retry) { reconnectAfter = true; break; }
                                                    try
                                                    {
                                                        bool logout = clientImapTargetX.Disconnect();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        clientImapTargetX = new MailBee.ImapMail.Imap();
                                                        if (clientImapTargetX.Connect(serverHost, serverPort))
                                                            if (clientImapTargetX.Login(userName, password))
                                                                clientImapTargetX.SelectFolder(folderPath);
                                                    }
                                                    catch { }
                                                }
                                                if (reconnectAfter)
                                                {
                                                    try
                                                    {
                                                        if (!clientImapTargetX.IsConnected)
                                                        {
                                                            try
                                                            {
                                                                //make connection
                                                                clientImapTargetX = new MailBee.ImapMail.Imap();
                                                                if (clientImapTargetX.Connect(serverHost, serverPort) && clientImapTargetX.Login(userName, password))
                                                                    clientImapTargetX.SelectFolder(folderPath);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                        #endregion export to IMAP target

                                        #region export to single html file
                                        else if (iSavingType == 19)
                                        {
                                            try
                                            {
                                                // The single HTML file is folderPath + 9754 + 47081
                                                // + 42240. Its opening 47098 is written once, when
                                                // the file is new. Each message then appends
                                                // separator 40802 followed by its BuildMessageRecord
                                                // text.
                                                string outputFile = folderPath + StringTable.GetString(9754) + StringTable.GetString(47081) + StringTable.GetString(42240);
                                                if (!File.Exists(outputFile))
                                                {
                                                    string tempString = StringTable.GetString(47098);
                                                    File.WriteAllText(outputFile, tempString, System.Text.Encoding.UTF8);
                                                }
                                                string record = BuildMessageRecord(objMapiMessage, mailMessage, folderPath);
                                                File.AppendAllText(outputFile, StringTable.GetString(40802));
                                                File.AppendAllText(outputFile, record);
                                                item_successfullyProcessed++;
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        #endregion export to single html file

                                        #region custom file share - html file
                                        else if (iSavingType == 24)
                                        {
                                            try
                                            {
                                                // Type 24 uses the same file name as type 19 but
                                                // starts it with 744 and a separator. Each message
                                                // appends what CollectNewAddresses returns.
                                                string outputFile = folderPath + StringTable.GetString(9754) + StringTable.GetString(47081) + StringTable.GetString(42240);
                                                if (!File.Exists(outputFile))
                                                {
                                                    string tempString = StringTable.GetString(744);
                                                    File.WriteAllText(outputFile, tempString, System.Text.Encoding.UTF8);
                                                    File.AppendAllText(outputFile, StringTable.GetString(40802));
                                                }
                                                string newAddresses = CollectNewAddresses(objMapiMessage, mailMessage, folderPath);
                                                File.AppendAllText(outputFile, newAddresses);
                                                item_successfullyProcessed++;
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        #endregion custom file share - html file

                                        #region custom export file share - for email attach
                                        else if (iSavingType == 25)
                                        {
                                            // Type 25 saves attachments rather than messages. An
                                            // attachment whose MimeTag equals 47256 is treated as
                                            // a message and gets the 41822 extension both in the
                                            // filter test and in its saved name.
                                            foreach (Aspose.Email.Mapi.MapiAttachment objMapiAttachment in objMapiMessage.Attachments)
                                            {
                                                try
                                                {
                                                    bool part_OK = true;
                                                    bool mimeType_OK = false;
                                                    if (objMapiAttachment.MimeTag == StringTable.GetString(47256))
                                                        mimeType_OK = true;
                                                    // When both ccCheckBox and htmlBodyCheckBox are
                                                    // checked, bodyTextBox holds an extension filter. If
                                                    // it contains 28674, everything passes. Otherwise
                                                    // the attachment passes only if its extension,
                                                    // prefixed with 1129, occurs in the text, ignoring
                                                    // case.
                                                    if (ccCheckBox.Checked && htmlBodyCheckBox.Checked)
                                                    {
                                                        string attachmentName = GetAttachmentName(objMapiAttachment);
                                                        string extFromFileName = objMapiAttachment.Extension;
                                                        // If Extension is null, ToLower throws, and the
                                                        // extension is taken from the text from the last dot
                                                        // of the attachment name onward, or left empty when
                                                        // there is no dot.
                                                        try
                                                        {
                                                            extFromFileName = extFromFileName.ToLower();
                                                        }
                                                        catch
                                                        {
                                                            extFromFileName = string.Empty;
                                                            int dotIndex = attachmentName.LastIndexOf('.');
                                                            if (dotIndex != -1)
                                                                extFromFileName = attachmentName.Substring(dotIndex);
                                                        }
                                                        if (mimeType_OK)
                                                            extFromFileName = StringTable.GetString(41822);

                                                        extFromFileName = StringTable.GetString(1129) + extFromFileName;
                                                        string attchCustomFilter = bodyTextBox.Text;
                                                        if (attchCustomFilter.IndexOf(StringTable.GetString(28674), 0, StringComparison.OrdinalIgnoreCase) != -1) part_OK = true;
                                                        else if (attchCustomFilter.IndexOf(extFromFileName, 0, StringComparison.OrdinalIgnoreCase) == -1) part_OK = false;
                                                    }
                                                    // end attach filter
                                                    if (part_OK)
                                                    {
                                                        string attachFileName = GetLeafName(GetAttachmentName(objMapiAttachment));

                                                        if (mimeType_OK)
                                                            attachFileName = attachFileName + StringTable.GetString(41822);

                                                        if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
                                                        try
                                                        {
                                                            string attachPath = folderPath + StringTable.GetString(9754) + attachFileName;
                                                            // A clashing name is replaced by copyNumber + 25759
                                                            // + name, trying 1 through 1999. If all of those
                                                            // exist, the last candidate still exists and the
                                                            // attachment is not written.
                                                            if (File.Exists(attachPath))
                                                                for (int copyNumber = 1; copyNumber < 2000; copyNumber++)
                                                                {
                                                                    attachPath = folderPath + StringTable.GetString(9754) + copyNumber.ToString() + StringTable.GetString(25759) + attachFileName;

                                                                    if (!File.Exists(attachPath))
                                                                    { break; }
                                                                }

                                                            if (!File.Exists(attachPath))
                                                            {
                                                                objMapiAttachment.Save(attachPath);
                                                                // nrOfMessInms counts only attachments actually
                                                                // written. The cap check breaks the attachment loop,
                                                                // and the message loop then stops before the next
                                                                // fetch.
                                                                nrOfMessInms++;
                                                                if (showSecondMessage & nrOfMessInms >= 20) { break; }
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        // item_successfullyProcessed counts every attachment
                                                        // that passes the filter, even one whose name was
                                                        // taken or whose save failed.
                                                        item_successfullyProcessed++;
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        #endregion custom export file share - for email attach

                                        #region custom export in win folder - for email attach
                                        else if (iSavingType == 26)
                                        {
                                            // The type 26 file name uses
                                            // item_successfullyProcessed before it is increased,
                                            // so the first message of a path gets number 0.
                                            string targetFile = folderPath + StringTable.GetString(9754) + StringTable.GetString(47285) + item_successfullyProcessed.ToString() + StringTable.GetString(47310);
                                            ExportMessageToFile(mailMessage, objMapiMessage, targetFile, folderPath);
                                            item_successfullyProcessed++;
                                        }
                                        #endregion custom export in win folder - for email attach

                                        #region custom export in win - sepfolders
                                        else if (iSavingType == 27)
                                        {
                                            // The message is saved once under a free name only to
                                            // measure its size, and that file is deleted. It is
                                            // then saved again under counter + 2218 + baseName +
                                            // 47319 + size + 47326; for example, the 3rd message
                                            // of 4096 bytes gets "3", 2218, baseName, 47319,
                                            // "4096", 47326.
                                            string baseName = BuildFileName(objMapiMessage, mailMessage, nrOfMaxMess, strTreePath);
                                            string filePath = GetFreeFileName(folderPath, baseName, nrOfMaxMess, StringTable.GetString(43656), StringTable.GetString(43656));
                                            mailMessage.Save(filePath, Aspose.Email.SaveOptions.DefaultEml);
                                            if (File.Exists(filePath))
                                            {
                                                long fileLength = new FileInfo(filePath).Length;
                                                File.Delete(filePath);

                                                filePath = folderPath + StringTable.GetString(9754) + nrOfMaxMess.ToString() + StringTable.GetString(2218) + baseName + StringTable.GetString(47319) + fileLength.ToString() + StringTable.GetString(47326);
                                                // If that name cannot be created, baseName is
                                                // dropped and only the counter and size remain.
                                                if (CanCreateFile(filePath))
                                                    File.Delete(filePath);
                                                else
                                                    filePath = folderPath + StringTable.GetString(9754) + nrOfMaxMess.ToString() + StringTable.GetString(47319) + fileLength.ToString() + StringTable.GetString(47326);
                                                mailMessage.Save(filePath, Aspose.Email.SaveOptions.DefaultEml);
                                            }
                                            item_successfullyProcessed++;
                                        }
                                        #endregion custom export in win - sepfolders

                                        #region find duplicates
                                        else if (iSavingType == 29)
                                        {
                                            // collectedAddresses keeps the fingerprint of every message of this scan;
                                            // one seen before makes this message a repeat.
                                            string fingerprint = BuildMessageFingerprint(objMapiMessage, mailMessage);
                                            // A repeat is counted in item_successfullyProcessed,
                                            // so for this type the final log line reports how many
                                            // repeats were found. With deleteSourceCheckBox
                                            // checked, the source copy is flagged Deleted by its
                                            // sequence number j.
                                            if (collectedAddresses.Contains(fingerprint))
                                            {
                                                item_successfullyProcessed++;
                                                if (deleteSourceCheckBox.Checked)
                                                    chilkatImap.SetFlag(j, false, "Deleted", 1);
                                            }
                                            collectedAddresses.Add(fingerprint);
                                        }
                                        #endregion find duplicates
                                    }
                                    try
                                    {
                                        // The temp EML from the fetch is removed after every
                                        // message, whether it was written, filtered out or
                                        // size-rejected.
                                        File.Delete(fileName);
                                    }
                                    catch { }
                                }
                                catch (Exception)
                                {
                                    // An exception while converting or writing is logged with the
                                    // fetch count and, when known, the subject, sender and date. A
                                    // source reconnect is then scheduled, and the loop moves on to
                                    // the next message.
                                    try
                                    {
                                        string logLine = StringTable.GetString(47335) + item_processed.ToString();
                                        AppendToLogFile(logLine);
                                        if (item_Info.Length > 0)
                                        {
                                            string itemLine = StringTable.GetString(47392) + item_ID + StringTable.GetString(47505) + item_Info + StringTable.GetString(10866);
                                            AppendToLogFile(itemLine);
                                        }
                                    }
                                    catch { }
                                    reconnectNeeded = true;
                                    continue;
                                }
                            }
                            // The reconnect runs once per path, after all its messages. It waits
                            // five seconds, drops the connection, and tries again with the same
                            // host and credentials used at the start.
                            if (reconnectNeeded == true)
                            {
                                System.Threading.Thread.Sleep(5000);
                                try
                                {
                                    chilkatImap.Disconnect();
                                }
                                catch { }
                                try
                                {
                                    // The first failed attempt in a pass asks Yes/No, and No sets
                                    // the stop flag. A second attempt follows, and if it fails
                                    // too, Retry/Cancel is asked, where Cancel sets the stop flag.
                                    // An exception in here ends the reconnect silently.
                                    while (true)
                                    {
                                        bool loggedIn = true;
                                        bool connected = chilkatImap.Connect(tempFolder);
                                        if (connected)
                                        {
                                            loggedIn = chilkatImap.Login(userName3, password2);
                                            if (loggedIn)
                                            {
                                                reconnectNeeded = false;
                                                break;
                                            }
                                        }

                                        string reconnectQuestion = StringTable.GetString(48275);
                                        DialogResult result = MessageBox.Show(reconnectQuestion, dialogTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                        if (result == DialogResult.No) { useAlternateText = true; break; }

                                        connected = chilkatImap.Connect(tempFolder);
                                        if (connected)
                                        {
                                            loggedIn = chilkatImap.Login(userName3, password2);
                                            if (loggedIn)
                                            {
                                                reconnectNeeded = false;
                                                break;
                                            }
                                        }

                                        string retryQuestion = StringTable.GetString(48043);
                                        if (MessageBox.Show(retryQuestion, dialogTitle, MessageBoxButtons.RetryCancel, MessageBoxIcon.Question) != DialogResult.Retry)
                                        {
                                            useAlternateText = true;
                                            break;
                                        }
                                    }
                                }
                                catch { }
                                try
                                {
                                    // The mailbox is selected again after reconnecting, so the
                                    // Expunge below acts on this path's mailbox.
                                    chilkatImap.SelectMailbox(newFolderTag);
                                }
                                catch
                                {
                                }
                            }
                            // The repeats marked deleted above leave the folder here.
                            if (iSavingType == 29 && deleteSourceCheckBox.Checked)
                                chilkatImap.Expunge();
                        }
                        #region print custom log
                        // The per-path log line for types 25 and 28 reports nrOfMessInms. For all
                        // other types it reports written messages against NumMessages, joined by
                        // 29675.
                        try
                        {
                            if (iSavingType == 25)
                            {
                                string logLine = StringTable.GetString(47508) + StringTable.GetString(11041) + nrOfMessInms;
                                AppendToLogFile(logLine);
                            }
                            else if (iSavingType == 28)
                            {
                                string logLine = StringTable.GetString(47551) + StringTable.GetString(11041) + nrOfMessInms;
                                AppendToLogFile(logLine);
                            }
                            else
                            {
                                string logLine = StringTable.GetString(47678) + StringTable.GetString(11041) + item_successfullyProcessed.ToString() + StringTable.GetString(29675)
                                    + chilkatImap.NumMessages.ToString();
                                AppendToLogFile(logLine);
                            }
                        }
                        catch { }
                        #endregion print custom log
                        // Type 4 releases its writer at the end of each path but leaves the field
                        // set. Type 12 closes and clears both the stream and the writer.
                        if (iSavingType == 4 && mboxWriter != null)
                            mboxWriter.Dispose();
                        else if (iSavingType == 12 && mboxWriter != null)
                        {
                            if (offlineFileStream != null)
                            {
                                offlineFileStream.Close();
                                offlineFileStream = null;
                            }
                            if (mboxWriter != null)
                            {
                                mboxWriter.Dispose();
                                mboxWriter = null;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // The source connection is closed after the last path, and also after a stop,
                // since the path loop breaks out to here.
                try
                {
                    chilkatImap.Disconnect();
                }
                catch { }
            }
            catch { }
        }

        /// <summary>
        /// Creates folderName under folderInfo_Write and chooses the container class by matching
        /// the lower-cased end of folderName_norename against table strings, where the first match
        /// wins. For five endings, a folder made directly under pstStorage.RootFolder becomes a
        /// predefined standard folder instead. An unmatched name gets a plain subfolder with no
        /// class.
        /// </summary>
        private Aspose.Email.Storage.Pst.FolderInfo AddPstFolder(Aspose.Email.Storage.Pst.FolderInfo folderInfo_Write, string folderName, string folderName_norename)
        {
            if (folderName_norename.ToLower().EndsWith(StringTable.GetString(3388))) //\\Inbox
                return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40807));
            if (folderName_norename.ToLower().EndsWith(StringTable.GetString(4175)))  //\\Sent Items
                return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40836));
            if (folderName_norename.ToLower().EndsWith(StringTable.GetString(36971)))    //\\Deleted Items
            {
                // Only a folder whose parent is the storage root, compared with ==, becomes a
                // predefined folder. Deeper folders with the same ending become plain subfolders
                // with class 40853.
                if (folderInfo_Write == pstStorage.RootFolder)
                {
                    try
                    {
                        return pstStorage.CreatePredefinedFolder(folderName, Aspose.Email.Storage.Pst.StandardIpmFolder.DeletedItems);
                    }
                    catch
                    {
                        return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40853));
                    }
                }
                return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40853));
            }
            if (folderName_norename.ToLower().EndsWith(StringTable.GetString(36944)))  //\\Outbox
            {
                if (folderInfo_Write == pstStorage.RootFolder)
                {
                    try
                    {
                        return pstStorage.CreatePredefinedFolder(folderName, Aspose.Email.Storage.Pst.StandardIpmFolder.Outbox);
                    }
                    catch
                    {
                        // If the predefined Outbox cannot be created, the existing one is
                        // returned, so messages go into it under its own name rather than
                        // folderName.
                        return pstStorage.GetPredefinedFolder(Aspose.Email.Storage.Pst.StandardIpmFolder.Outbox);
                    }
                }
                return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40853));
            }
            if (folderName_norename.ToLower().EndsWith(StringTable.GetString(36995)))
            {
                if (folderInfo_Write == pstStorage.RootFolder)
                {
                    try
                    {
                        return pstStorage.CreatePredefinedFolder(folderName, Aspose.Email.Storage.Pst.StandardIpmFolder.Receipts);
                    }
                    catch
                    {
                        return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40853));
                    }
                }
                return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40853));
            }
            // These are the same two endings that the export filter in ReadFolderStructure
            // accepts, and here they map to the JunkEmail folder.
            if (folderName_norename.ToLower().EndsWith(StringTable.GetString(37008)) || folderName_norename.ToLower().EndsWith(StringTable.GetString(37057))) //\\Junk
            {
                if (folderInfo_Write == pstStorage.RootFolder)
                {
                    try
                    {
                        return pstStorage.CreatePredefinedFolder(folderName, Aspose.Email.Storage.Pst.StandardIpmFolder.JunkEmail);
                    }
                    catch
                    {
                        return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40853));
                    }
                }
                return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40853));
            }
            if (folderName_norename.ToLower().EndsWith(StringTable.GetString(36982))) //\\Draft
            {
                if (folderInfo_Write == pstStorage.RootFolder)
                {
                    try
                    {
                        return pstStorage.CreatePredefinedFolder(folderName, Aspose.Email.Storage.Pst.StandardIpmFolder.Drafts);
                    }
                    catch
                    {
                        return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40853));
                    }
                }
                return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40853));
            }
            if (folderName_norename.ToLower().EndsWith(StringTable.GetString(2529))) //\\Task
                return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40891));
            if (folderName_norename.ToLower().EndsWith(StringTable.GetString(2682))) //\\Calendar
                return folderInfo_Write.AddSubFolder(folderName, StringTable.GetString(40922));
            // Names with none of the endings above get a plain subfolder with no container class.
            return folderInfo_Write.AddSubFolder(folderName);
        }

        /// <summary>
        /// Appends folderPart to folderPath and makes sure the folder exists, using the Aspose
        /// client when Stage is 0 and MailBee otherwise. If creation fails with an error holding
        /// 41045 while deleteCheckBox is checked, FolderCreated is set and the folder is created
        /// with the 41032 prefix. That flag then changes naming for all later folders.
        /// </summary>
        private void CreateImapTargetFolder(ref string folderPath, string folderPart, Aspose.Email.Clients.Imap.ImapClient clientImapTarget, MailBee.ImapMail.Imap clientImapTargetX)
        {
            if (Stage == 0)
            {
                // An existing folder is simply entered: folderPath is extended and nothing is
                // created.
                if (clientImapTarget.ExistFolder(folderPath + folderPart))
                {
                    folderPath = folderPath + folderPart;
                    return;
                }
                folderPath = folderPath + folderPart;
                try
                {
                    folderPath = folderPath.Trim();
                    clientImapTarget.CreateFolder(folderPath);
                }
                catch (Exception ex)
                {
                    // Only the 41045 error with deleteCheckBox checked triggers the prefixed name
                    // on the Aspose path. Any other error leaves folderPath extended as if the
                    // folder had been created.
                    if (deleteCheckBox.Checked)
                        if (ex.Message.IndexOf(StringTable.GetString(41045), 0) != -1)
                        {
                            FolderCreated = true;
                            folderPath = StringTable.GetString(41032) + folderPath;
                            if (!clientImapTarget.ExistFolder(folderPath)) clientImapTarget.CreateFolder(folderPath);
                        }
                }
                return;
            }
            // DownloadFolders returns the folders matching the full candidate name; an empty
            // collection means the folder has to be created.
            MailBee.ImapMail.FolderCollection existingFolders = clientImapTargetX.DownloadFolders(false, null, folderPath + folderPart);
            if (existingFolders.Count == 0)
            {
                folderPath = folderPath + folderPart;
                try
                {
                    folderPath = folderPath.Trim();
                    clientImapTargetX.CreateFolder(folderPath);
                }
                catch (Exception ex)
                {
                    // On MailBee the prefixed name is checked for existence before it is created,
                    // unlike the Aspose path, which uses ExistFolder.
                    if (deleteCheckBox.Checked)
                        if (ex.Message.IndexOf(StringTable.GetString(41045), 0) != -1)
                        {
                            FolderCreated = true;
                            folderPath = StringTable.GetString(41032) + folderPath;
                            existingFolders = clientImapTargetX.DownloadFolders(false, null, folderPath);
                            if (existingFolders.Count == 0)
                            {
                                clientImapTargetX.CreateFolder(folderPath);
                            }
                        }

                    // The 41152 and 41189 checks run independently of the first one, so one error
                    // can trigger more than one retry, each acting on folderPath as the previous
                    // step left it.
                    if (ex.Message.IndexOf(StringTable.GetString(41152), 0, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        folderPath = folderPath.Replace(StringTable.GetString(29675), StringTable.GetString(9819));
                        try
                        {
                            folderPath = folderPath.Trim();
                            clientImapTargetX.CreateFolder(folderPath);
                        }
                        catch { }
                    }

                    // For an error holding 41189, string 41306 becomes 9819, and strings 41309 and
                    // 31600 are removed, before one more creation attempt whose failure is
                    // ignored.
                    if (ex.Message.IndexOf(StringTable.GetString(41189), 0, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        folderPath = folderPath.Replace(StringTable.GetString(41306), StringTable.GetString(9819));
                        folderPath = folderPath.Replace(StringTable.GetString(41309), "");
                        folderPath = folderPath.Replace(StringTable.GetString(31600), "");
                        try
                        {
                            folderPath = folderPath.Trim();
                            clientImapTargetX.CreateFolder(folderPath);
                        }
                        catch { }
                    }
                }
            }
            else
                folderPath = folderPath + folderPart;
        }

        /// <summary>
        /// Mirrors each backslash segment of path as a directory under folderPath and leaves
        /// folderPath at the deepest one. For example, "C:\Out" with "Inbox\Sub" creates
        /// C:\Out\Inbox and C:\Out\Inbox\Sub when the names have no marker and CheckFolderName
        /// leaves them unchanged.
        /// </summary>
        private void CreateFolderChain(ref string folderPath, string path)
        {
            // Setting sepIndex to 1 only lets the first pass run; each pass sets it from IndexOf.
            int sepIndex = 1;
            while (sepIndex != -1)
            {
                sepIndex = path.IndexOf('\\');
                if (sepIndex != -1)
                {
                    string offPath = path.Substring(0, sepIndex);
                    try
                    {
                        offPath = offPath.Substring(0, offPath.LastIndexOf(StringTable.GetString(10861)));
                    }
                    catch
                    {
                    }
                    offPath = offPath.Trim();
                    CheckFolderName(ref offPath);

                    // Each cleaned segment is added to folderPath before the existence check, so
                    // folderPath moves down even when the directory already exists.
                    folderPath = folderPath + '\\' + offPath;
                    if (!Directory.Exists(folderPath))
                        Directory.CreateDirectory(folderPath);
                    path = path.Remove(0, sepIndex + 1);
                }
                else
                {
                    string offPath2 = path;
                    try
                    {
                        offPath2 = offPath2.Substring(0, offPath2.LastIndexOf(StringTable.GetString(10861)));
                    }
                    catch
                    {
                    }
                    offPath2 = offPath2.Trim();
                    CheckFolderName(ref offPath2);
                    // The last segment is added and created, and the break ends the walk.
                    folderPath = folderPath + '\\' + offPath2;
                    if (!Directory.Exists(folderPath))
                        Directory.CreateDirectory(folderPath);
                    break;
                }
            }
        }

        /// <summary>
        /// Probes whether a file can be made at filePath by creating it, then reports File.Exists.
        /// A successful probe leaves the file on disk, so callers delete it before writing, and an
        /// existing file at that path is truncated by File.Create.
        /// </summary>
        private static bool CanCreateFile(string filePath)
        {
            FileStream FSfile = null;
            try
            {
                FSfile = File.Create(filePath);
                File.Create(filePath).Close();
            }
            catch
            {
            }
            finally
            {
                if (FSfile != null) FSfile.Dispose();//closes file too
            }
            // The result depends only on whether the file exists afterward, so a path that already
            // existed also returns true.
            return File.Exists(filePath);
        }

        /// <summary>
        /// Builds folderPath + 9754 + baseName + extension. If that file exists, 9819 and the
        /// counter are inserted. If the result cannot be created, the counter alone with
        /// fallbackExtension is used unchecked. For example, "Report" taken at counter 7 becomes
        /// "Report" + 9819 + "7" + extension.
        /// </summary>
        private static string GetFreeFileName(string folderPath, string baseName, int nrOfMaxMess, string extension, string fallbackExtension)
        {
            string filePath = folderPath + StringTable.GetString(9754) + baseName + extension;
            if (File.Exists(filePath))
                filePath = folderPath + StringTable.GetString(9754) + baseName + StringTable.GetString(9819) + nrOfMaxMess.ToString() + extension;
            // The probe file is deleted so the writer that follows creates the file fresh.
            if (CanCreateFile(filePath))
                File.Delete(filePath);
            else
                filePath = folderPath + StringTable.GetString(9754) + nrOfMaxMess.ToString() + fallbackExtension;
            return filePath;
        }

        /// <summary>
        /// Returns the first non-null of LongFileName, DisplayName and FileName, checked in that
        /// order. When all three are null it returns an empty string, never null.
        /// </summary>
        private static string GetAttachmentName(Aspose.Email.Mapi.MapiAttachment attachment)
        {
            string fileName_mapiAttch = string.Empty;
            if (attachment.LongFileName != null)
                fileName_mapiAttch = attachment.LongFileName;
            else if (attachment.DisplayName != null)
                fileName_mapiAttch = attachment.DisplayName;
            else if (attachment.FileName != null)
                fileName_mapiAttch = attachment.FileName;
            return fileName_mapiAttch;
        }

        /// <summary>
        /// Returns null or empty input unchanged. Otherwise it keeps the text after the last '\\',
        /// '/' or ':' and turns "." or ".." into an empty string. For example, "C:\tmp\a.txt" gives
        /// "a.txt", "..\..\b.pdf" gives "b.pdf", and "x/.." gives an empty string.
        /// </summary>
        private static string GetLeafName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            int lastSep = name.LastIndexOfAny(new char[] { '\\', '/', ':' });
            if (lastSep != -1)
                name = name.Substring(lastSep + 1);
            // A bare "." or ".." would point at the folder itself or its parent once it is joined
            // to a path, so it is emptied.
            if (name == "." || name == "..")
                name = string.Empty;
            return name;
        }

        /// <summary>
        /// Builds the HTML header block placed before a rendered message. It opens with 43276,
        /// 43265 and 43420, adds one entry each for date, sender, To, CC, BCC, subject and
        /// attachment names when present, each ended by 43472, and closes with 40802.
        /// </summary>
        private static string BuildHeaderInfos(Aspose.Email.MailMessage msgLoad, Aspose.Email.Mapi.MapiMessage objMapiMessage, string strAttchNms)
        {
            string dataInfos = string.Empty;
            try
            {
                dataInfos = StringTable.GetString(43265);
            }
            catch
            {
            }
            // The opening part is always present. The fields below each sit in their own try, so a
            // property that throws drops only its own entry.
            string headerInfos = StringTable.GetString(43276) + dataInfos + StringTable.GetString(43420);
            try
            {
                // An empty date text adds nothing. A date text equal to 43226 shows the MAPI
                // delivery date instead of the message date.
                if (msgLoad.Date.ToString().Length > 0)
                    if (msgLoad.Date.ToString() != StringTable.GetString(43226))
                        headerInfos += StringTable.GetString(43451) + msgLoad.Date.ToString() + StringTable.GetString(43472);
                    else
                        headerInfos += StringTable.GetString(43451) + objMapiMessage.DeliveryTime.Date.ToString() + StringTable.GetString(43472);
            }
            catch { }

            try
            {
                // From, To and Subject are added when their text is non-empty. CC and Bcc are
                // added only when their collections have entries.
                if (msgLoad.From.ToString().Length > 0)
                    headerInfos += StringTable.GetString(43493) + msgLoad.From.ToString() + StringTable.GetString(43472);
            }
            catch { }

            try
            {
                if (msgLoad.To.ToString().Length > 0)
                    headerInfos += StringTable.GetString(43514) + msgLoad.To.ToString() + StringTable.GetString(43472);
            }
            catch { }

            try
            {
                if (msgLoad.CC.Count > 0)
                    headerInfos += StringTable.GetString(43531) + msgLoad.CC.ToString() + StringTable.GetString(43472);
            }
            catch { }

            try
            {
                if (msgLoad.Bcc.Count > 0)
                    headerInfos += StringTable.GetString(43548) + msgLoad.Bcc.ToString() + StringTable.GetString(43472);
            }
            catch { }

            try
            {
                if (msgLoad.Subject.ToString().Length > 0)
                    headerInfos += StringTable.GetString(43567) + msgLoad.Subject.ToString() + StringTable.GetString(43472);
            }
            catch { }

            // strAttchNms arrives already joined with 28647 after each name, so it is inserted as
            // it is.
            if (strAttchNms.Length > 0)
                headerInfos += StringTable.GetString(43594) + strAttchNms + StringTable.GetString(43472);

            headerInfos += StringTable.GetString(40802);
            return headerInfos;
        }

        /// <summary>
        /// Loads the MSG at msgPath, renders it to HTML at folderPath + 43206 + counter + 43215,
        /// deletes the MSG, and saves each attachment into the 43697 subfolder of folderPath. It
        /// then rewrites the HTML as header block + HTML + 43627 and stores that text as HtmlBody.
        /// Callers get htmlPath and must delete the HTML file themselves.
        /// </summary>
        private static Aspose.Email.MailMessage LoadAsHtmlWithHeader(string msgPath, string folderPath, int nrOfMaxMess, Aspose.Email.Mapi.MapiMessage objMapiMessage, out string htmlPath)
        {
            Aspose.Email.MailMessage msgLoad = Aspose.Email.MailMessage.Load(msgPath);
            try
            {
                msgLoad.BodyEncoding = System.Text.Encoding.UTF8;
            }
            catch
            {
            }
            // The HTML name depends only on the counter, so a file left over from an earlier
            // message with the same number is overwritten.
            htmlPath = folderPath + StringTable.GetString(43206) + nrOfMaxMess.ToString() + StringTable.GetString(43215);
            msgLoad.Save(htmlPath, Aspose.Email.SaveOptions.DefaultHtml);
            if (File.Exists(msgPath))
                File.Delete(msgPath);

            byte[] array = File.ReadAllBytes(htmlPath);
            Aspose.Email.Mapi.MapiMessage htmlMapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(msgLoad, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);

            string strAttchNms = string.Empty;
            // Each attachment is saved under its leaf name into the shared 43697 subfolder, which
            // is created on first use.
            foreach (Aspose.Email.Mapi.MapiAttachment attachment in htmlMapiMessage.Attachments)
            {
                string fileName_mapiAttch = GetLeafName(GetAttachmentName(attachment));
                string attachFolder = folderPath + StringTable.GetString(43697);
                if (!Directory.Exists(attachFolder))
                    Directory.CreateDirectory(attachFolder);
                string attachPath = attachFolder + StringTable.GetString(9754) + fileName_mapiAttch;
                // A clash is resolved once, by prefixing the counter and 9819. For example,
                // "a.pdf" at counter 4 becomes "4" + 9819 + "a.pdf". No further check is made on
                // the new name.
                if (File.Exists(attachPath))
                {
                    fileName_mapiAttch = nrOfMaxMess.ToString() + StringTable.GetString(9819) + fileName_mapiAttch;
                    attachPath = attachFolder + StringTable.GetString(9754) + fileName_mapiAttch;
                }
                attachment.Save(attachPath);
                // An attachment with an empty name is still saved but left out of the header list.
                if (fileName_mapiAttch.Length > 0)
                {
                    strAttchNms += fileName_mapiAttch;
                    strAttchNms += StringTable.GetString(28647);
                }
            }

            // If building the header throws, headerInfos stays empty, and the file holds only the
            // HTML and the closing string.
            string headerInfos = string.Empty;
            try
            {
                headerInfos = BuildHeaderInfos(msgLoad, objMapiMessage, strAttchNms);
            }
            catch
            {
            }
            headerInfos += Encoding.UTF8.GetString(array);
            headerInfos += StringTable.GetString(43627);
            // Replacing HtmlBody makes the returned message carry the header block, so the printer
            // and any later use of msgLoad see the same text as the file.
            msgLoad.HtmlBody = headerInfos;
            File.WriteAllBytes(htmlPath, Encoding.UTF8.GetBytes(headerInfos));
            return msgLoad;
        }
    }
}
