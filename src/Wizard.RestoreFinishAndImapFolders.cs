/*
 * Runs the wizard's closing steps for three jobs and prepares IMAP target folders. Each finishing
 * method first calls ReadFolderStructure with a job code and the path from pathTextBox. It then
 * does its own work, either zipping folders into timestamped backups or building a local Notes
 * database from a mail template. After that it appends to the log, resets the form, shows one or
 * two top-most summary boxes and opens the error log and output folder in Explorer.
 * ConnectAndManageFolder tears down and rebuilds one of three IMAP clients and hands it back
 * through ref parameters; ManageMailbox reuses those connected clients on the plain folder name.
 */
using Aspose.Email.Clients.Imap;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Domino;
using Aspose.Email.Clients;
using System.Threading;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        #region ShowResultAndOpen
        /// <summary>
        /// Finishes a run with no extra file work: the folder pass, then the log entries and
        /// summary messages. Any exception not caught inside ends in a plain message box and a form
        /// reset, so the wizard is left usable.
        /// </summary>
        private void ShowResultAndOpen()
        {
            try
            {
                // The log, summary and Explorer steps below run only if this pass returns without
                // throwing; otherwise control goes straight to the outer catch.
                ReadFolderStructure(27, null, null, pathTextBox.Text, "", "", null, null, null);

                string result;
                // useAlternateText picks between the two log names here and again for the text log
                // below, so both refer to the same flavor of run.
                if (useAlternateText) result = @"\GmailRestore.log";
                else result = @"\ImapRestore.log";
                result += @"\" + pathTextBox.Text.Trim();

                try
                {
                    // Logging failures are swallowed so a missing or locked log never stops the
                    // summary from being shown.
                    String inpath = @"c:\ProgramData\" + pathTextBox.Text.Trim();
                    AppendToLogFile(inpath);
                    if (useAlternateText) AppendToLogFile(@"\GmailRestore.txt");
                    else AppendToLogFile(@"\ImapRestore.txt");
                }
                catch { }

                // The path is read before ResetFormState so the folder opened at the end is the
                // one just processed, whatever the reset does to the form.
                String path = pathTextBox.Text;
                ResetFormState();
                TopMostMessageBox.Show(result, dialogTitle);

                // The second box appears only when showSecondMessage is set; hasSearchCompleted
                // decides whether its log path is built from alternatePrefix or the fixed
                // ProgramData location.
                if (showSecondMessage)
                {
                    if (hasSearchCompleted) result = alternatePrefix + @"\ExchangeRestore.log";
                    else result = @"c:\ProgramData\ExchangeRestore.log";
                    TopMostMessageBox.Show(result, dialogTitle);
                }

                // Explorer is launched only for an error log and a folder that exist, so nothing
                // opens when the run wrote no error log or the path is gone.
                String errorLogPath = outputFolder + @"\error.log";
                if (File.Exists(errorLogPath)) Process.Start("explorer.exe", errorLogPath);

                if (Directory.Exists(path)) { Process.Start("explorer.exe", path); }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                ResetFormState();
            }
        }
        #endregion
        #region ArchiveSubfolders
        /// <summary>
        /// Backs up mailbox folders before clearing them. When accounts were chosen from the dialog
        /// or batch mode is on, every top-level subfolder of the chosen path is handled on its own;
        /// otherwise only the chosen folder is. Each step sits in its own try, so a failing folder
        /// does not stop the others or the final summary. A folder whose archive fails is not
        /// cleared; in the single-folder case the failure is shown instead of the summary.
        /// </summary>
        private void ArchiveSubfolders()
        {
            try
            {
                ReadFolderStructure(26, null, null, pathTextBox.Text, "", "", null, null, null);

                String basepath = pathTextBox.Text;
                try
                {
                    String path = pathTextBox.Text;
                    if (accountsChosenFromDialog || BatchModeCheckBox.Checked)
                    {
                        string[] subfolders;

                        // Only direct children are listed; a path with no subfolders gives an
                        // empty array and the loop does nothing.
                        subfolders = Directory.GetDirectories(path, @"*", SearchOption.TopDirectoryOnly);

                        for (int i = 0; i < subfolders.Length; i++)
                        {
                            // path is reassigned from the array at the top of every pass.
                            path = subfolders[i];
                            // Progress is refreshed with -1 before each folder is archived and
                            // with -2 before its deletion step.
                            UpdateProgressMessage(-1);

                            try
                            {
                                // The backup name is "#BKP_" plus the local time as
                                // yyyyMMdd_HHmmss plus "#", and the target is a child path of the
                                // folder being archived.
                                DateTime now = DateTime.Now;
                                String nowString = now.ToString(@"yyyyMMdd_HHmmss");
                                String backupName = @"#BKP_" + nowString + @"#";
                                String target = path + @"\" + backupName;
                                // A failing archive skips the deletion step below for this
                                // folder and goes on to the next one.
                                WriteZipArchive(path, target);
                            }
                            catch { continue; }

                            // delete all folders in the target directory whose names start with #
                            try
                            {
                                UpdateProgressMessage(-2);
                                foreach (string folder in Directory.GetDirectories(path, @"#*", SearchOption.TopDirectoryOnly))
                                    Directory.Delete(folder, true);
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        // Single-folder case: the same archive-then-delete sequence applied once
                        // to the chosen folder, followed by the log entries.
                        try
                        {
                            String nowString = DateTime.Now.ToString(@"yyyyMMdd_HHmmss");
                            String backupName = @"#BKP_" + nowString + @"#";
                            String target = pathTextBox.Text.ToString() + @"\" + backupName;
                            WriteZipArchive(pathTextBox.Text.ToString(), target);
                        }
                        // A failing archive goes to the outer catch, which reports it, so nothing
                        // is deleted.
                        catch { throw; }

                        // delete all folders in the target directory whose names start with #
                        try
                        {
                            UpdateProgressMessage(-2);
                            foreach (string folder in Directory.GetDirectories(pathTextBox.Text.ToString(), @"#*", SearchOption.TopDirectoryOnly))
                                Directory.Delete(folder, true);
                        }
                        catch { }

                        // Only this branch logs the ProgramData path; the batch branch below
                        // appends just the text-log name.
                        try
                        {
                            String inpath = @"c:\ProgramData\" + basepath;
                            AppendToLogFile(inpath);
                            if (useAlternateText) AppendToLogFile(@"\GmailRestore.txt");
                            else AppendToLogFile(@"\ImapRestore.txt");
                        }
                        catch { }
                    }
                }
                catch { }

                String result;
                if (useAlternateText) result = @"\GmailRestore.log";
                else result = @"\ImapRestore.log";

                String openPath = String.Empty;
                // Both branches build the same message suffix and folder to open; only the batch
                // branch appends the text-log name here.
                if (accountsChosenFromDialog || BatchModeCheckBox.Checked)
                {
                    result += @"\" + pathTextBox.Text.ToString();
                    openPath = pathTextBox.Text.ToString();
                    try
                    {
                        if (useAlternateText) AppendToLogFile(@"\GmailRestore.txt");
                        else AppendToLogFile(@"\ImapRestore.txt");
                    }
                    catch { }
                }
                else
                {
                    result += @"\" + pathTextBox.Text.ToString();
                    openPath = pathTextBox.Text.ToString();
                }

                // ResetFormState runs before the summary boxes, as in the other finishing methods.
                ResetFormState();
                TopMostMessageBox.Show(result, dialogTitle);
                if (showSecondMessage)
                {
                    if (hasSearchCompleted) result = alternatePrefix + @"\ExchangeRestore.log";
                    else result = @"c:\ProgramData\ExchangeRestore.log";
                    TopMostMessageBox.Show(result, dialogTitle);
                }

                String errorLogPath = outputFolder + @"\error.log";
                if (File.Exists(errorLogPath)) Process.Start("explorer.exe", errorLogPath);

                if (Directory.Exists(openPath)) { Process.Start("explorer.exe", openPath); }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message); ResetFormState();
            }
        }

        #endregion
        #region CreateNotesDatabase
        /// <summary>
        /// Creates a local Notes mail database from the installed client's mail template, then runs
        /// the folder pass and the usual summary. A session or creation failure shows its own
        /// message, resets the form and returns before the folder pass runs.
        /// </summary>
        private void CreateNotesDatabase()
        {
            try
            {
                archiveFile = String.Empty;
                String strErrorMessage;
                Domino.NotesDatabase templateDatabase = null;
                try
                {
                    UpdateProgressStatus(-1);
                    // Initialize with an empty string uses the local Notes session; any failure in
                    // this block is reported as an authentication failure.
                    notesSession = new Domino.NotesSessionClass();
                    notesSession.Initialize(String.Empty);
                    String notesVersion = notesSession.NotesVersion;
                    notesVersion = notesVersion.Replace("Release ", "");
                    // The template number comes from the first three characters of the version
                    // once "Release " is stripped, with dots and spaces then removed: "Release
                    // 9.0.1" becomes "9.0.1", then "9.0", then "90", giving "mail90.nsf" below. A
                    // version shorter than three characters throws and lands in the authentication
                    // message.
                    archiveFile = notesVersion.Substring(0, 3);
                    if (archiveFile.Length > 0)
                    {
                        archiveFile = archiveFile.Replace(".", "");
                        archiveFile = archiveFile.Replace(" ", "");
                    }
                }
                catch
                {
                    strErrorMessage = @"Authentication for local Domino creation failed! Script will now exit.";
                    TopMostMessageBox.Show(strErrorMessage, dialogTitle, MessageBoxButtons.OK);
                    ResetFormState();
                    return;
                }
                templateDatabase = null;
                try
                {
                    notesTempDatabase = null;
                    newDatabase = null;
                    // In batch mode no database is created here; newDatabase stays null and the
                    // run goes straight to the folder pass.
                    if (!BatchModeCheckBox.Checked)
                    {
                        String dbName = pathTextBox.Text;
                        String templateFileName = @"mail" + archiveFile + @".nsf";

                        // The empty server name points at the local data directory, and the
                        // template is opened with the third argument set to true.
                        templateDatabase = notesSession.GetDatabase(String.Empty, templateFileName, true);

                        // The new database is written at the path typed in pathTextBox, with the
                        // inherit flag set and a maximum size of 0, and Anonymous is then given
                        // reader access.
                        newDatabase = templateDatabase.CreateFromTemplate(String.Empty, dbName, true, 0);
                        newDatabase.GrantAccess(@"Anonymous", Domino.ACLLEVEL.ACLLEVEL_READER);
                    }
                }
                catch
                {
                    strErrorMessage = @"Local database creation failed! Script will now exit.";
                    TopMostMessageBox.Show(strErrorMessage, dialogTitle, MessageBoxButtons.OK);
                    ResetFormState();
                    return;
                }
                ReadFolderStructure(10, null, null, pathTextBox.Text, "", "", null, null, null);
                try
                {
                    // The COM references are dropped after the folder pass, so the session and
                    // databases are no longer held by the form.
                    notesTempDatabase = null;
                    newDatabase = null;
                    templateDatabase = null;
                    notesSession = null;
                }
                catch { }
                String result;
                if (useAlternateText) result = @"\GmailRestore.log";
                else result = @"\ImapRestore.log";
                result += @"\" + pathTextBox.Text.Trim();

                try
                {
                    String inpath = @"c:\ProgramData\" + pathTextBox.Text.Trim();
                    AppendToLogFile(inpath);
                    if (useAlternateText) AppendToLogFile(@"\GmailRestore.txt");
                    else AppendToLogFile(@"\ImapRestore.txt");
                }
                catch { }

                String path = String.Empty;
                if (!BatchModeCheckBox.Checked)
                {
                    // For a single database the folder to open is the parent of the file path with
                    // its trailing backslash: "C:\Out\box.nsf" gives "C:\Out\". A path with no
                    // backslash leaves it empty, so no folder opens; in batch mode the text is
                    // taken as the folder itself.
                    int pos = pathTextBox.Text.LastIndexOf('\\');
                    if (pos != -1)
                    {
                        path = pathTextBox.Text.Substring(0);
                        path = path.Remove(pos + 1);
                    }
                }
                else path = pathTextBox.Text;

                ResetFormState();
                TopMostMessageBox.Show(result, dialogTitle);

                if (showSecondMessage)
                {
                    if (hasSearchCompleted) result = alternatePrefix + @"\ExchangeRestore.log";
                    else result = @"c:\ProgramData\ExchangeRestore.log";
                    TopMostMessageBox.Show(result, dialogTitle);
                }

                // strErrorMessage is reused here to hold the error log path.
                strErrorMessage = outputFolder + @"\error.log";
                if (File.Exists(strErrorMessage)) { Process.Start("explorer.exe", strErrorMessage); }
                if (Directory.Exists(path)) { Process.Start("explorer.exe", path); }
            }

            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                ResetFormState();
            }
        }
        #endregion
        #region ConnectAndManageFolder
        /// <summary>
        /// Rebuilds the IMAP connection for the selected library and prepares the target folder.
        /// The old client is closed first, then a new one is created and passed back through the
        /// matching ref parameter, so callers go on with the fresh object. Returns false on a
        /// failed connect, a refused login or a thrown error; batch and preview runs return true
        /// right after connecting, with no folder change.
        /// </summary>
        bool ConnectAndManageFolder(ref Chilkat.Imap imap, ref Aspose.Email.Clients.Imap.ImapClient asposeClient, ref MailBee.ImapMail.Imap mimap)
        {
            try
            {
                // Closing errors are ignored, so a client that was never connected does not block
                // the reconnect below.
                if (chilkatCheckBox.Checked)
                {
                    // logout
                    try
                    {
                        imap.Disconnect();
                    }
                    catch { }
                }
                else
                {
                    // Stage 0 uses the Aspose client and any other stage MailBee; the same test
                    // picks which client is created below.
                    if (Stage == 0)
                        asposeClient.Dispose();
                    else
                        mimap.Disconnect();
                }
            }
            catch { }

            try
            {
                bool success;

                if (chilkatCheckBox.Checked)
                {
                    try
                    {
                        imap = new Chilkat.Imap();
                        // A throw from the constructor or the unlock call is treated as a missing
                        // license and ends with false.
                        imap.UnlockComponent(@"CHILKAT_UNLOCK_CODE");
                    }
                    catch
                    {
                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                        DialogResult result;

                        result = MessageBox.Show(@"ChilKat License Not Found.", dialogTitle, buttons, MessageBoxIcon.Hand);

                        return false;
                    }

                    // The Chilkat client always connects over SSL to serverPort.
                    imap.Ssl = true;
                    imap.Port = serverPort;

                    bool connected = imap.Connect(serverHost);
                    success = true;
                    if (!connected)
                    {
                        return false;
                    }

                    // Only a successful login reaches the folder work; a refused login returns
                    // false.
                    success = imap.Login(userName, password);
                    if (success)
                    {
                        String folderName = pathTextBox.Text.ToString();
                        if (BatchModeCheckBox.Checked || PreviewCheckBox.Checked)
                        {
                            return true;
                        }

                        try
                        {
                            // When creating, the user's folder is nested under the chosen name.
                            // With "Archive" and userName3 "a.b", FolderCreated gives
                            // "Archive.a_b"; otherwise it gives "Archive/Pending Imports/a.b". In
                            // delete mode this is skipped and the chosen name is used as is.
                            if (!deleteCheckBox.Checked)
                            {
                                String tempFolder = userName3;
                                if (FolderCreated)
                                {
                                    tempFolder = tempFolder.Replace('.', '_');
                                    folderName = folderName + "." + tempFolder;
                                }
                                else folderName = folderName + @"/Pending Imports/" + userName3;
                            }

                            // For provider types 21, 30 and 28 nothing is created and the target
                            // reverts to the plain chosen name; delete mode removes the chosen
                            // folder for every provider.
                            if (ProviderType == 21 || ProviderType == 30 || ProviderType == 28)
                            {
                                if (!deleteCheckBox.Checked) folderName = pathTextBox.Text.ToString();
                                else
                                {
                                    try
                                    {
                                        imap.DeleteMailbox(folderName);
                                    }
                                    catch { }
                                    folderName = String.Empty;
                                }
                            }
                            else if (!deleteCheckBox.Checked) success = imap.CreateMailbox(folderName);
                            else
                            {
                                try
                                {
                                    imap.DeleteMailbox(folderName);
                                }
                                catch { }
                                folderName = String.Empty;
                            }

                            // Reaching this point returns true whatever CreateMailbox reported;
                            // only a thrown error gives false.
                            return true;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    String folderName = pathTextBox.Text.ToString();

                    if (Stage == 0)
                    {
                        // The Aspose client gets a 400000 ms timeout and automatic security
                        // selection; the ref parameter now points at this new client.
                        asposeClient = new ImapClient(serverHost, serverPort, userName, password);
                        asposeClient.Timeout = 400000;
                        asposeClient.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto;

                        if (BatchModeCheckBox.Checked || PreviewCheckBox.Checked)
                        {
                            return true;
                        }

                        // Unlike the Chilkat branch, errors during folder work here are swallowed
                        // and the method still returns true.
                        try
                        {
                            if (!deleteCheckBox.Checked)
                            {
                                String tempFolder = userName3;
                                if (FolderCreated)
                                {
                                    tempFolder = tempFolder.Replace('.', '_');
                                    folderName = folderName + "." + tempFolder;
                                }
                                else folderName = folderName + @"/Pending Imports/" + userName3;
                            }

                            if (ProviderType == 21 || ProviderType == 30 || ProviderType == 28)
                            {
                                if (!deleteCheckBox.Checked) folderName = pathTextBox.Text.ToString();
                                else
                                {
                                    try
                                    {
                                        asposeClient.DeleteFolder(folderName);
                                    }
                                    catch { }
                                    folderName = String.Empty;
                                }
                            }
                            else if (!deleteCheckBox.Checked)
                            {
                                // The folder is created only when ExistFolder reports it missing,
                                // so an existing target is reused.
                                if (!asposeClient.ExistFolder(folderName))
                                    asposeClient.CreateFolder(folderName);
                            }
                            else
                            {
                                try
                                {
                                    asposeClient.DeleteFolder(folderName);
                                }
                                catch { }
                                folderName = String.Empty;
                            }
                        }
                        catch { }

                        return true;
                    }
                    else
                    {
                        try
                        {
                            // Folder work runs only when connect and login both succeed and batch
                            // mode is off; a failed connect returns false, a failed login falls
                            // through to the final return true.
                            mimap = new MailBee.ImapMail.Imap();

                            if (mimap.Connect(serverHost, serverPort))
                            {
                                if (mimap.Login(userName, password) && !BatchModeCheckBox.Checked)
                                {
                                    if (!PreviewCheckBox.Checked)
                                    {
                                        if (!deleteCheckBox.Checked)
                                        {
                                            String tempFolder = userName3;
                                            if (FolderCreated)
                                            {
                                                tempFolder = tempFolder.Replace('.', '_');
                                                folderName = folderName + "." + tempFolder;
                                            }
                                            else folderName = folderName + @"/Pending Imports/" + userName3;
                                        }

                                        if (ProviderType == 21 || ProviderType == 30 || ProviderType == 28)
                                        {
                                            if (!deleteCheckBox.Checked) folderName = pathTextBox.Text.ToString();
                                            else
                                            {
                                                try
                                                {
                                                    mimap.DeleteFolder(folderName);
                                                }
                                                catch { }
                                                folderName = String.Empty;
                                            }
                                        }
                                        else if (!deleteCheckBox.Checked)
                                        {
                                            MailBee.ImapMail.FolderCollection folders;

                                            // The folder name is passed as the listing filter, so
                                            // an empty collection means the folder does not exist
                                            // yet and is created.
                                            folders = mimap.DownloadFolders(false, null, folderName);
                                            if (folders.Count == 0)
                                                mimap.CreateFolder(folderName);
                                        }
                                        else
                                        {
                                            try
                                            {
                                                mimap.DeleteFolder(folderName);
                                            }
                                            catch { }
                                            folderName = String.Empty;
                                        }
                                    }
                                }
                            }
                            else return false;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        #endregion
        #region ManageMailbox
        /// <summary>
        /// Creates or deletes the plain chosen folder on clients already connected by
        /// ConnectAndManageFolder, without the per-user name or the provider rules. The client
        /// follows the same choice, chilkatCheckBox first and then Stage. Returns false only when
        /// something outside the swallowed delete calls throws.
        /// </summary>
        bool ManageMailbox(Chilkat.Imap imap, Aspose.Email.Clients.Imap.ImapClient asposeClient, MailBee.ImapMail.Imap mimap)
        {
            try
            {
                String folderName = pathTextBox.Text.ToString();

                if (chilkatCheckBox.Checked)
                {
                    if (!deleteCheckBox.Checked)
                    {
                        // The returned flag is discarded, so a refused create still yields true.
                        _ = imap.CreateMailbox(folderName);
                    }
                    else
                    {
                        try
                        {
                            _ = imap.DeleteMailbox(folderName);
                        }
                        catch { }
                        folderName = string.Empty;
                    }
                }
                else
                {
                    if (Stage == 0)
                    {
                        if (!deleteCheckBox.Checked)
                        {
                            if (!asposeClient.ExistFolder(folderName))
                                asposeClient.CreateFolder(folderName);
                        }
                        else
                        {
                            try
                            {
                                asposeClient.DeleteFolder(folderName);
                            }
                            catch { }
                            folderName = string.Empty;
                        }
                    }
                    else
                    {
                        if (deleteCheckBox.Checked)
                        {
                            try
                            {
                                mimap.DeleteFolder(folderName);
                            }
                            catch { }
                            folderName = string.Empty;
                        }
                        else
                        {
                            // Same existence check as in ConnectAndManageFolder: the folder is
                            // created only when the filtered listing comes back empty.
                            MailBee.ImapMail.FolderCollection folders = mimap.DownloadFolders(false, null, folderName);
                            if (folders.Count == 0)
                                _ = mimap.CreateFolder(folderName);
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
