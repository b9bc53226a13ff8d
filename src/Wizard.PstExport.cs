/*
 * Finishes a mailbox export and reports where it went. The export runs in one of three modes,
 * chosen by the single-file option, account selection and batch mode. It then closes any open
 * storage and derives a display directory from the path box. It writes two log lines, resets the
 * form and shows one or two top-most messages. Last, it starts Notepad on the log file and the
 * output folder when they exist. LoadLocalizedFolderNames fills seven folder names from the string table
 * according to totalCount.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;
using Aspose.Email;
using Aspose.Email.Exceptions;
using Aspose.Email.Tools.Search;
using NReco.PdfGenerator;
using App.Resources;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Nearly every step has its own empty catch, so a failure in the dispose or the logging
        /// does not stop the messages and file opening that follow. A failure of the export itself,
        /// and any exception outside those blocks, reaches the outer handler.
        /// </summary>
        private void ExportPstFile()
        {
            try
            {
                try
                {
                    // Single-file mode passes a null storage. The standard mode creates one
                    // storage here first, and batch mode one for each account.
                    if (accountsChosenFromDialog && this.SingleFileOptionCheckBox.Checked == true)
                    {
                        ReadFolderStructure(0, null, null, "", "", "", null, null, null);
                    }
                    else if (this.BatchModeCheckBox.Checked == false)
                    {
                        // Creates a Unicode-format storage at the trimmed path. The display name
                        // comes from the save dialog's file name, and both are kept in fields
                        // together with a zeroed pstSplitCount before the walk begins at the new root
                        // folder.
                        pstStorage = PersonalStorage.Create(pathTextBox.Text.Trim(), FileFormatVersion.Unicode);
                        pstStorage.Store.ChangeDisplayName(SaveDialog.FileName);

                        basePstPath = pathTextBox.Text;
                        currentPstPath = basePstPath;
                        baseDisplayName = SaveDialog.FileName;
                        pstSplitCount = 0;
                        ReadFolderStructure(0, null, pstStorage.RootFolder, "", "", "", null, null, null);
                    }
                    else
                    {
                        // Each checked account of the batch list, in its order, signs in with its
                        // own password and gets a storage of its own in the batch folder, named
                        // and displayed as the account.
                        for (int i = 0; i < messageIds.Count; i++)
                        {
                            userName3 = messageIds[i];
                            password2 = exportedNames[i];
                            basePstPath = Path.Combine(pathTextBox.Text.Trim(), userName3 + ".pst");
                            pstStorage = PersonalStorage.Create(basePstPath, FileFormatVersion.Unicode);
                            pstStorage.Store.ChangeDisplayName(userName3);
                            currentPstPath = basePstPath;
                            baseDisplayName = userName3;
                            pstSplitCount = 0;
                            ReadFolderStructure(0, null, pstStorage.RootFolder, "", "", "", null, null, null);
                            pstStorage.Dispose();
                        }
                    }
                }
                catch
                {
                    // A failed export goes to the outer handler, which shows the error in place of
                    // the success message.
                    if (pstStorage != null)
                        pstStorage.Dispose();
                    throw;
                }
                // The storage is disposed before the path is reused for messages. The null check
                // covers the modes that never created one.
                try
                {
                    if (pstStorage != null)
                        pstStorage.Dispose();
                }
                catch { }

                string displaymsg = "";

                // useAlternateText picks the "found" wording instead of "migrated" for both the
                // message box and the log line below.
                if (useAlternateText == true)
                    displaymsg = "Email(s) found.";
                else
                    displaymsg = "Email(s) migrated";

                string Directoryname = pathTextBox.Text.Trim();

                // In batch mode the untrimmed-then-trimmed path box value is shown unchanged.
                if (BatchModeCheckBox.Checked == false)
                {
                    if (accountsChosenFromDialog == true && SingleFileOptionCheckBox.Checked == true)
                    {
                        // Keeps everything up to and including the last backslash. For
                        // "C:\Out\mail.pst" the slash is at index 6, Remove(7) gives "C:\Out\". A
                        // path with no backslash stays as the full trimmed text.
                        int foundslash = pathTextBox.Text.LastIndexOf('\\');
                        if (foundslash != -1)
                        {
                            Directoryname = pathTextBox.Text.Substring(0);
                            Directoryname = Directoryname.Remove(foundslash + 1);
                        }
                    }
                    else if (appendSeparatorCheckBox.Checked == true)
                    {
                        // With the separator option, "C:\Out\archive" becomes
                        // "C:\Out\archive_Folder".
                        Directoryname = Directoryname.Substring(0, Directoryname.Length);
                        Directoryname = Directoryname + "_Folder";
                    }
                }

                displaymsg = displaymsg + "\n" + Directoryname;

                try
                {
                    // The first log line joins a table string with the shown directory. The second
                    // line follows the same useAlternateText choice as the message.
                    string logLine = StringTable.GetString(28740) + Directoryname;
                    AppendToLogFile(logLine);
                    if (useAlternateText)
                        AppendToLogFile(StringTable.GetString(28779));
                    else
                        AppendToLogFile(StringTable.GetString(28834));
                }
                catch { }

                // folderToOpen uses the untrimmed path box text. Outside batch mode it is cut
                // after the last backslash, as in the example above, and stays empty when there is
                // none. Batch mode uses the whole text.
                string folderToOpen = string.Empty;
                if (BatchModeCheckBox.Checked == false)
                {
                    int lastSlash = pathTextBox.Text.LastIndexOf('\\');
                    if (lastSlash != -1)
                    {
                        folderToOpen = pathTextBox.Text.Substring(0);
                        folderToOpen = folderToOpen.Remove(lastSlash + 1);
                    }
                }
                else
                    folderToOpen = pathTextBox.Text;

                // The form is reset before the blocking message boxes, so it is already back in
                // its start state while the user reads them.
                ResetFormState();

                DialogResult m2 = TopMostMessageBox.Show(displaymsg, dialogTitle);
                // The second message is shown only when showSecondMessage is set. Its text depends
                // on hasSearchCompleted, and its result is not used.
                if (showSecondMessage)
                {
                    string messageboxEmails = "";
                    if (hasSearchCompleted)
                    {
                        messageboxEmails = alternatePrefix + StringTable.GetString(29094);
                    }
                    else
                    {
                        messageboxEmails = "How many emails would you like to see in the spreadsheet?";
                    }
                    DialogResult m1 = TopMostMessageBox.Show(messageboxEmails, dialogTitle);
                }


                // The log path is outputFolder with ".log" appended, so "C:\Out\run" gives
                // "C:\Out\run.log".
                string filepath = outputFolder + ".log";

                if (System.IO.File.Exists(filepath))
                {
                    Process prc2 = Process.Start("notepad.exe", filepath);
                }
                // An empty folderToOpen fails Directory.Exists, so nothing is started in that
                // case.
                if (Directory.Exists(folderToOpen))
                {
                    Process prc3 = Process.Start("explorer.exe", folderToOpen);
                }

            }
            catch (Exception ex)
            {
                // The exception text is shown first, then the form is reset, as on the normal
                // path.
                MessageBox.Show(ex.Message);
                ResetFormState();
            }
        }

        /// <summary>
        /// Sets the folder names through ref parameters from totalCount. Cases 2 to 8 never
        /// assign fifthText, so the caller's value remains. A totalCount outside 1 to 8 leaves all
        /// seven unchanged. Cases 3, 5 and 6 share one sixth string, and cases 5 and 6 also share
        /// the seventh.
        /// </summary>
        private void LoadLocalizedFolderNames(ref string firstText, ref string secondText, ref string thirdText, ref string fourthText, ref string fifthText, ref string sixthText, ref string seventhText)
        {
            switch (totalCount)
            {
                case 1:
                    firstText = StringTable.GetString(35927);
                    secondText = StringTable.GetString(35962);
                    thirdText = StringTable.GetString(35983);
                    fourthText = StringTable.GetString(36006);
                    fifthText = StringTable.GetString(36025);
                    sixthText = StringTable.GetString(36056);
                    seventhText = StringTable.GetString(36069);
                    break;
                case 2:
                    firstText = StringTable.GetString(36100);
                    secondText = StringTable.GetString(36137);
                    thirdText = StringTable.GetString(36174);
                    fourthText = StringTable.GetString(36201);
                    sixthText = StringTable.GetString(36222);
                    seventhText = StringTable.GetString(36243);
                    break;
                case 3:
                    firstText = StringTable.GetString(36260);
                    secondText = StringTable.GetString(36295);
                    thirdText = StringTable.GetString(36318);
                    fourthText = StringTable.GetString(36341);
                    sixthText = StringTable.GetString(36358);
                    seventhText = StringTable.GetString(36375);
                    break;
                case 4:
                    firstText = StringTable.GetString(36392);
                    secondText = StringTable.GetString(36433);
                    thirdText = StringTable.GetString(36470);
                    fourthText = StringTable.GetString(36505);
                    sixthText = StringTable.GetString(36522);
                    seventhText = StringTable.GetString(36543);
                    break;
                case 5:
                    firstText = StringTable.GetString(36562);
                    secondText = StringTable.GetString(36585);
                    thirdText = StringTable.GetString(36598);
                    fourthText = StringTable.GetString(36611);
                    sixthText = StringTable.GetString(36358);
                    seventhText = StringTable.GetString(36624);
                    break;
                case 6:
                    firstText = StringTable.GetString(36643);
                    secondText = StringTable.GetString(36680);
                    thirdText = StringTable.GetString(36695);
                    fourthText = StringTable.GetString(36708);
                    sixthText = StringTable.GetString(36358);
                    seventhText = StringTable.GetString(36624);
                    break;
                case 7:
                    firstText = StringTable.GetString(36719);
                    secondText = StringTable.GetString(36734);
                    thirdText = StringTable.GetString(36765);
                    fourthText = StringTable.GetString(36796);
                    sixthText = StringTable.GetString(36522);
                    seventhText = StringTable.GetString(36807);
                    break;
                case 8:
                    firstText = StringTable.GetString(36824);
                    secondText = StringTable.GetString(36843);
                    thirdText = StringTable.GetString(36862);
                    fourthText = StringTable.GetString(36879);
                    sixthText = StringTable.GetString(36900);
                    seventhText = StringTable.GetString(36919);
                    break;
            }
        }
    }
}
