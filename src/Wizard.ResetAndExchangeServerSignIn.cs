/*
 * Resets the wizard's controls between runs, connects to an Exchange Web Services endpoint using
 * the server, user and password fields, and starts the background scan threads; it also sets the
 * default export options and file name. Every method that touches the UI checks InvokeRequired on
 * a control and, when called from a worker thread, re-invokes itself through a delegate on the UI
 * thread, so it can be called from any thread. ExchangeServerOption validates the input and builds
 * the client. It then either lists all mailboxes in admin mode, setting accountsChosenFromDialog,
 * or hands off to StartMailboxThread. Most failures fall back to ResetFormState, which re-enables
 * controls and sets their visibility per ProviderType. Client, scanThread and
 * accountsChosenFromDialog are fields shared by these methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using BrightIdeasSoftware;
using System.Security.Cryptography;
using MailBee.ImapMail;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Exchange.WebService;
using Microsoft.Identity.Client;
using Aspose.Email.Clients.Pop3;
using Chilkat;
using System.Text;
using Aspose.Email.Clients.Exceptions;
using Microsoft.Win32;
using System.Net;
using System.Net.Mail;
using System.Diagnostics.Eventing.Reader;
using Aspose.Email;
using System.Net.NetworkInformation;
using Aspose.Email.Clients;
using StringTable = App.Resources.StringTable;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Restores the controls to their idle state after a run or a failed connection; which
        /// format and credential rows are shown depends on ProviderType. Any exception is
        /// swallowed, so a failure partway through leaves the later controls unchanged.
        /// </summary>
        private void ResetFormState()
        {
            try
            {
                // On the UI thread the reset runs directly; otherwise the else branch marshals the
                // same method through Invoke, which blocks the caller until the UI thread has
                // finished it.
                if (!ProgressBar.InvokeRequired)
                {
                    collectedAddresses.Clear();

                    FolderCreated = false;
                    exportButton.Visible = false;
                    cancelRequested = false;
                    filterGroupBox.Visible = false;
                    ActionButton.Text = "&Start";
                    CancelButton.Enabled = true;

                    ProgressBar.Visible = false;
                    tempPathLabel.Visible = false;
                    logLabel.Visible = false;

                    isPstSplit = false;
                    pstSplitCount = 0;
                    useAlternateText = false;
                    ItemComboBox.Enabled = true;
                    IncludeHistoryCheckBox.Enabled = true;
                    ExtraOptionsCheckBox.Enabled = true;

                    // When preview is both visible and checked, the grid tab is removed so the
                    // next run starts without it.
                    if (PreviewCheckBox.Visible)
                    {
                        if (PreviewCheckBox.Checked)
                        {
                            MainTabs.TabPages.Remove(gridTabPage);
                        }
                    }

                    // These provider types hide the output format picker. Types 14 and 16 also
                    // show the admin hint when mailboxes came from the listing, and type 24
                    // relabels the action button from the string table.
                    if (ProviderType == 4 || ProviderType == 12 || ProviderType == 14 || ProviderType == 16 || ProviderType == 17 || ProviderType == 22 || ProviderType == 23 || ProviderType == 24)
                    {
                        FormatComboBox.Visible = false;
                        FormatLabel.Visible = false;
                        FormatComboBox.Enabled = false;
                        FormatLabel.Enabled = false;

                        if (ProviderType == 14 || ProviderType == 16)
                        {
                            // accountsChosenFromDialog is set by ExchangeServerOption only after
                            // GetMailboxes succeeds, so the hint appears only after an admin
                            // listing.
                            if (accountsChosenFromDialog == true)
                            {
                                SingleFileOptionCheckBox.Visible = true;

                                if (ProviderType == 14)
                                {
                                    SingleFileOptionCheckBox.Text = "Please configure your profile as an admin, select folder from mailbox dropdown and then add emails.";
                                }
                                else if (ProviderType == 16)
                                {
                                    SingleFileOptionCheckBox.Text = "Please configure your profile as an admin, select folder from mailbox dropdown and then add emails.";
                                }
                            }
                        }

                        else if (ProviderType == 24)
                        {
                            ActionButton.Text = StringTable.GetString(3697);
                        }
                    }
                    else if (ProviderType == 0 || ProviderType == 13)
                    {
                        FormatComboBox.Visible = false;
                        FormatLabel.Visible = false;
                        FormatComboBox.Enabled = false;
                        FormatLabel.Enabled = false;
                    }
                    else
                    {
                        FormatComboBox.Visible = true;
                        FormatLabel.Visible = true;
                        FormatComboBox.Enabled = true;
                        FormatLabel.Enabled = true;
                    }

                    chilkatCheckBox.Enabled = true;

                    // For these provider types the connection client is disposed and cleared, so
                    // the next run must create a new one. The empty catch keeps a null or already
                    // disposed Client from stopping the rest of the reset.
                    if (ProviderType == 18 || ProviderType == 19 || ProviderType == 20 || ProviderType == 21 || ProviderType == 25 || ProviderType == 26 || ProviderType == 27 || ProviderType == 29 || ProviderType == 30 || ProviderType == 31 || ProviderType == 32 || ProviderType == 28)
                    {
                        try
                        {
                            Client.Dispose();
                        }
                        catch
                        {

                        }

                        Client = null;

                        defaultExportName = StringTable.GetString(56866);

                        FormatComboBox.Visible = false;
                        FormatLabel.Visible = false;
                        FormatComboBox.Enabled = false;
                        FormatLabel.Enabled = false;
                        pathTextBox.Visible = false;
                        BrowseButton.Visible = false;
                        DetailLabel4.Visible = true;
                        emailTextBox.Visible = true;

                        // Type 25 keeps the password row hidden; the password box is still enabled
                        // below but stays invisible.
                        if (ProviderType != 25)
                        {
                            DetailLabel3.Visible = true;
                            passwordTextBox.Visible = true;
                        }

                        emailTextBox.Enabled = true;
                        passwordTextBox.Enabled = true;

                        serverTextBox.Enabled = true;
                        portTextBox.Enabled = true;
                        hostTextBox.Enabled = true;
                        userNameTextBox.Enabled = true;

                        // Types 26 and 27 show the server row without the port, type 28 shows
                        // server, port and OutputPathLabel, and every other type in this group
                        // hides all of them.
                        if (ProviderType == 26 || ProviderType == 27)
                        {
                            DetailLabel2.Visible = true;
                            serverTextBox.Visible = true;

                            DetailLabel1.Visible = false;
                            portTextBox.Visible = false;
                        }
                        else if (ProviderType == 28)
                        {
                            DetailLabel2.Visible = true;
                            DetailLabel1.Visible = true;
                            serverTextBox.Visible = true;

                            portTextBox.Visible = true;
                            OutputPathLabel.Visible = true;
                        }
                        else
                        {
                            DetailLabel2.Visible = false;
                            DetailLabel1.Visible = false;
                            serverTextBox.Visible = false;

                            portTextBox.Visible = false;
                            OutputPathLabel.Visible = false;
                        }
                    }

                    // A checked and visible preview hides the credential rows again, overriding
                    // the visibility set above; for type 28 the server and port rows are hidden
                    // too.
                    if (PreviewCheckBox.Checked)
                    {
                        if (PreviewCheckBox.Visible)
                        {
                            emailTextBox.Visible = false;
                            passwordTextBox.Visible = false;
                            DetailLabel4.Visible = false;
                            DetailLabel3.Visible = false;

                            if (ProviderType == 28)
                            {
                                serverTextBox.Visible = false;
                                portTextBox.Visible = false;
                                DetailLabel2.Visible = false;
                                DetailLabel1.Visible = false;
                                OutputPathLabel.Visible = false;
                            }
                        }
                    }

                    pathTextBox.Enabled = true;
                    BrowseButton.Enabled = true;
                    pathTextBox.Text = string.Empty;

                    IncludeHistoryCheckBox.Enabled = true;
                    ExtraOptionsCheckBox.Enabled = true;

                    // The two extra sub-options follow ExtraOptionsCheckBox: they are enabled only
                    // while it is checked.
                    if (ExtraOptionsCheckBox.Checked)
                    {
                        ExtraOptionACheckBox.Enabled = true;
                        ArchiveCheckBox.Enabled = true;
                    }
                    else
                    {
                        ExtraOptionACheckBox.Enabled = false;
                        ArchiveCheckBox.Enabled = false;
                    }

                    DateFilterCheckBox.Enabled = true;
                    SenderFilterCheckBox.Enabled = true;
                    SubjectFilterCheckBox.Enabled = true;
                    IncludeRedirectsCheckBox.Enabled = true;
                    RecipientFilterCheckBox.Enabled = true;
                    EndDatePicker.Enabled = true;
                    StartDatePicker.Enabled = true;
                    SenderTextBox.Enabled = true;
                    subjectTextBox.Enabled = true;
                    MaxResultsTextBox.Enabled = true;
                    RecipientTextBox.Enabled = true;
                    ItemComboBox.Enabled = true;
                    IncludeHistoryCheckBox.Enabled = true;

                    advancedGroupBox.Enabled = true;
                    authGroupBox.Enabled = true;
                    CancelButton.Enabled = true;
                    browseButton.Enabled = true;
                }
                else
                {
                    // Invoke gets an empty argument array because the delegate takes no
                    // parameters; its return value is unused.
                    ResetFormDelegate d = new ResetFormDelegate(ResetFormState);
                    this.Invoke(d, new object[] { });
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Enables Cancel, hides the status label and disables browseButton, marshalling to the UI
        /// thread in the same way as ResetFormState; exceptions are swallowed.
        /// </summary>
        private void EnableStartButton()
        {
            try
            {
                if (!StatusLabel.InvokeRequired)
                {
                    CancelButton.Enabled = true;
                    StatusLabel.Visible = false;
                    browseButton.Enabled = false;
                }
                else
                {
                    EnableStartButtonDelegate d = new EnableStartButtonDelegate(EnableStartButton);
                    this.Invoke(d, new object[] { });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the clicked menu item's text into column 1 of the grid row whose index is stored
        /// in gridContextMenu.Tag, and the "&amp;Select sub folders" item clears the cell instead.
        /// Tag must hold a boxed int, or the cast throws.
        /// </summary>
        private void OnToolStripItemClicked(object sender, EventArgs e)
        {
            if (sender is ToolStripItem)
            {
                ToolStripItem item = (ToolStripItem)sender;
                if (item.Text == "&Select sub folders") { settingsGrid.Rows[(int)gridContextMenu.Tag].Cells[1].Value = ""; return; }
                settingsGrid.Rows[(int)gridContextMenu.Tag].Cells[1].Value = item.Text;
            }
        }

        /// <summary>
        /// Starts RunExchangeOperation on a new thread after locking the browse and credential
        /// fields; if creating or starting the thread throws, the form is reset.
        /// </summary>
        private void StartBackgroundWork()
        {
            try
            {
                if (!speedLabel.InvokeRequired)
                {
                    ActionButton.Enabled = true;

                    scanThread = new Thread(new ThreadStart(RunExchangeOperation));

                    if (scanThread != null)
                    {
                        // The action button is relabelled from the string table and the inputs are
                        // disabled so they cannot be edited during the run.
                        ActionButton.Text = StringTable.GetString(20941);

                        BrowseButton.Enabled = false;
                        emailTextBox.Enabled = false;
                        passwordTextBox.Enabled = false;
                    }

                    // The thread starts only after the UI changes above, so the controls are
                    // already locked when the work begins.
                    scanThread.Start();
                }
                else
                {
                    StartWorkDelegate d = new StartWorkDelegate(StartBackgroundWork);
                    this.Invoke(d, new object[] { });
                }
            }
            catch
            {
                ResetFormState();
            }
        }

        /// <summary>
        /// Connects to Exchange Web Services. Server, email and password must all be non-blank
        /// after trimming; otherwise a warning is shown, the form is reset and nothing is started.
        /// </summary>
        public void ExchangeServerOption()
        {
            try
            {
                if (serverTextBox.Text.Trim() == string.Empty || emailTextBox.Text.Trim() == string.Empty || passwordTextBox.Text.Trim() == string.Empty)
                {
                    string messageString = @"Please provide Exchange Service details.";
                    DialogResult ret = MessageBox.Show(messageString, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    ResetFormState();
                    return;
                }

                try
                {
                    // Admin mode requires the checkbox to be both checked and visible; it reports
                    // status through UpdateSearchResults(0), while the normal path calls
                    // UpdateProgressStatus(-1).
                    if (SingleFileOptionCheckBox.Checked == true && SingleFileOptionCheckBox.Visible == true)
                    {
                        UpdateSearchResults(0);
                    }
                    else
                    {
                        UpdateProgressStatus(-1);
                    }

                    // The current protocol setting is read as an int. Only when it is non-zero is
                    // it replaced by TLS 1.2 alone, and any exception from the setter is ignored.
                    int previousSecurityProtocol = (int)System.Net.ServicePointManager.SecurityProtocol;

                    try
                    {
                        if (previousSecurityProtocol != 0) System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    }
                    catch { }

                    string serviceUrl = "https://" + serverTextBox.Text + "/ews/Exchange.asmx";

                    int backslashIndex = emailTextBox.Text.IndexOf(@"\");
                    string loginDomain = string.Empty;
                    string loginUserName = string.Empty;

                    if (backslashIndex != -1)
                    {
                        loginDomain = emailTextBox.Text.Substring(0, backslashIndex);
                        loginUserName = emailTextBox.Text.Substring(backslashIndex + 1);
                    }
                    else
                        loginUserName = emailTextBox.Text;

                    Client = EWSClient.GetEWSClient(serviceUrl, loginUserName, passwordTextBox.Text, loginDomain);
                    // Later folder paths on this client are expected to use slash as the
                    // separator.
                    Client.UseSlashAsFolderSeparator = true;

                    // If this call or client creation throws, the catch below handles it and
                    // reports bad login details.
                    mailboxInfo = Client.GetMailboxInfo();

                    if (Client == null)
                    {
                        string messageString = @"Please provide valid login details.";
                        DialogResult ret = MessageBox.Show(messageString, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                        ResetFormState();
                        return;
                    }

                    // In admin mode the mailbox list is stored in archivedContacts, the flag is
                    // set, UpdateSearchResults(1) is called, and the method returns without
                    // starting a scan thread. If GetMailboxes throws, execution falls through to
                    // StartMailboxThread.
                    if (SingleFileOptionCheckBox.Checked == true && SingleFileOptionCheckBox.Visible == true)
                    {
                        try
                        {
                            archivedContacts = Client.GetMailboxes();
                            accountsChosenFromDialog = true;

                            UpdateSearchResults(1);

                            return;
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // Clearing the flag means ResetFormState will not show the admin hint for
                        // this run.
                        accountsChosenFromDialog = false;
                    }
                }
                catch (Exception)
                {
                    // Even when a client exists, a failed later call means the sign-in did not
                    // complete, so the message is shown and nothing starts.
                    string messageString = @"Please provide valid login details.";
                    DialogResult ret = MessageBox.Show(messageString, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    ResetFormState();
                    return;
                }

                // Reached after a successful non-admin connection, or after an admin listing
                // failed.
                StartMailboxThread();
            }
            catch (Exception)
            {
                // Exceptions not handled by the inner blocks end here and always show this fixed
                // message, whatever their cause.
                string messageString = @"Maximum number of concurrent connections to the account have already been reached.";
                DialogResult ret = MessageBox.Show(messageString, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                ResetFormState();
            }
        }


        /// <summary>
        /// Follows the same pattern as StartBackgroundWork, but runs RunExchangeSimpleOperation and
        /// also locks the server field, since the client was just built from it.
        /// </summary>
        private void StartMailboxThread()
        {
            try
            {
                if (!speedLabel.InvokeRequired)
                {
                    ActionButton.Enabled = true;

                    scanThread = new Thread(new ThreadStart(RunExchangeSimpleOperation));

                    if (scanThread != null)
                    {
                        ActionButton.Text = StringTable.GetString(20941);

                        BrowseButton.Enabled = false;
                        emailTextBox.Enabled = false;
                        passwordTextBox.Enabled = false;
                        serverTextBox.Enabled = false;

                    }

                    scanThread.Start();
                }
                else
                {
                    StartMailboxDelegate d = new StartMailboxDelegate(StartMailboxThread);
                    this.Invoke(d, new object[] { });
                }
            }
            catch
            {
                ResetFormState();
            }
        }

        /// <summary>
        /// BackgroundWorker DoWork handler that runs Office365Option on the worker thread.
        /// Exceptions are swallowed, so the completed event sees no error from it.
        /// </summary>
        private void OnOffice365DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Office365Option();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the first-run defaults: index 0 in the combo boxes, ProviderType 0, the format
        /// picker hidden, and the output path on the desktop with a timestamped file name. It
        /// always returns true.
        /// </summary>
        private bool InitializeOptions()
        {
            presetComboBox.SelectedIndex = 0;
            ProviderIndex = 0;
            FormatComboBox.SelectedIndex = 0;
            ItemComboBox.SelectedIndex = 0;
            ProviderType = 0;

            FormatComboBox.Visible = false;
            FormatLabel.Visible = false;
            FormatComboBox.Enabled = false;
            FormatLabel.Enabled = false;
            filtersPanel.Visible = false;

            ItemList.SelectedIndex = 0;
            logCountLabel.Visible = true;
            ItemComboBox.Visible = true;
            appendSeparatorCheckBox.Visible = true;
            signatureComboBox.Visible = true;
            signatureComboBox.SelectedIndex = 0;

            // Preset selection is usable only while auto-save is checked.
            presetComboBox.Enabled = autoSaveCheckBox.Checked;

            pathTextBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            SaveDialog.InitialDirectory = pathTextBox.Text;
            defaultExportName = StringTable.GetString(57207);

            bool batchMode = BatchModeCheckBox.Checked;
            // The timestamp format comes from the string table, so the shape of the file name
            // follows that entry.
            string timeStamp = DateTime.Now.ToString(StringTable.GetString(9757));
            string fileName;

            // Outside batch mode after an admin mailbox listing, the name is just the timestamp.
            // Otherwise, after a completed search, it is baseFileName, a string-table separator
            // and the timestamp. In all other cases it is a fixed string-table prefix followed by
            // the timestamp.
            if (!batchMode && accountsChosenFromDialog)
                fileName = timeStamp;
            else if (hasSearchCompleted)
                fileName = baseFileName + StringTable.GetString(9819) + timeStamp;
            else
                fileName = StringTable.GetString(57220) + timeStamp;

            SaveDialog.FileName = fileName;
            // The name is appended to the desktop path after a backslash. Outside batch mode a
            // further string-table suffix is added, so batch mode leaves the name without it.
            pathTextBox.Text = pathTextBox.Text + @"\" + fileName;

            if (!batchMode)
                pathTextBox.Text = pathTextBox.Text + StringTable.GetString(40476);

            // After a completed search, currentSection is compared with string-table entries to
            // preselect item 22, 23 or 24; -1 means no match or no completed search.
            int sectionIndex = -1;

            if (hasSearchCompleted)
            {
                if (currentSection == StringTable.GetString(10098))
                    sectionIndex = 22;
                else if (currentSection == StringTable.GetString(10133))
                    sectionIndex = 23;
                else if (currentSection == StringTable.GetString(10172) || currentSection == StringTable.GetString(10276))
                    sectionIndex = 24;
            }

            if (sectionIndex != -1)
            {
                ItemList.SelectedIndex = sectionIndex;
                // ProviderType is set to the same value as the list index, so ResetFormState's
                // type checks line up with the selected item. The selection handler is then called
                // directly with ItemList as the sender.
                ProviderType = sectionIndex;
                logCountLabel.Visible = false;
                ItemComboBox.Visible = false;

                HandleItemSelected(ItemList, new EventArgs());
            }
            else if (!isSilent)
            {
                // Removing index 25 nine times drops items 25 through 33, because each removal
                // shifts the next item down. The list must hold at least 34 items, or an
                // out-of-range exception is thrown.
                for (int i = 0; i < 9; i++)
                {
                    ItemList.Items[25].Remove();
                }

                groupExpandCheck.Visible = false;
            }

            // CC and BCC start checked, HTML body starts off, and the body text box starts
            // disabled.
            ccCheckBox.Checked = true;
            htmlBodyCheckBox.Checked = false;
            bodyTextBox.Enabled = false;
            keepFolderStructureCheckBox.Checked = true;

            return true;
        }
    }
}
