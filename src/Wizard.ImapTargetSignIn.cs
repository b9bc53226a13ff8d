/*
 * Validates the account fields, connects to an IMAP server chosen by ProviderType and makes sure
 * the target folder exists before any transfer starts. GmailOption does the checking. It falls
 * back to other hosts when the first connection fails, and it ends either by running two preview
 * searches or by calling StartImapWorker. StartImapWorker locks the inputs and starts
 * RunImapOperation on its own thread. RunProviderOption dispatches to the option for the current
 * ProviderType. StartImapWorker and SetFolderText re-enter themselves through Invoke when called
 * off the UI thread, so they are safe to reach from background work.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;


#pragma warning disable


namespace QuadeRio
{
    public partial class Wizard : Form
    {

        /// <summary>
        /// Ends in one of three ways: preview searches run, the worker thread starts, or a warning
        /// is shown followed by ResetFormState. On success it leaves serverHost, serverPort,
        /// userName and password set for later stages, and pathTextBox may hold a folder name with
        /// a "[Wizard]/" prefix.
        /// </summary>
        public void GmailOption()
        {

            // When CreateMailFolder returns true, all validation and connection checks below are
            // skipped. Only Stage is set to 1 before the search or transfer starts.
            if (CreateMailFolder())
            {
                Stage = 1;
                if (PreviewCheckBox.Checked && PreviewCheckBox.Visible)
                {
                    UpdateSearchResults(0);
                    UpdateSearchResults(1);
                }
                else
                {
                    StartImapWorker();
                }
                return;
            }

            Aspose.Email.Clients.Imap.ImapClient client = null;
            // Stage 0 marks the path that validates and connects first, unlike the shortcut above,
            // which sets 1.
            Stage = 0;
            string msg;

            try
            {
                // Input is checked after Trim, so a value made only of spaces counts as missing.
                if (emailTextBox.Text.Trim() == string.Empty || passwordTextBox.Text.Trim() == string.Empty)
                {
                    msg = string.Empty;
                    // The warning wording depends on ProviderType. For a type not listed, msg
                    // stays empty and an empty warning box is shown.
                    if (ProviderType == 18)
                        msg = "Please enter the user name, password, and Directory path.";
                    else if (ProviderType == 29)
                        msg = "Please enter the email address, password, and PST file name.";
                    else if (ProviderType == 20)
                        msg = "Please enter the user name, password, and NSF file name.";
                    else if (ProviderType == 21)
                        msg = "Please enter the email address, password and Domino email database.";
                    else if (ProviderType == 30)
                        msg = "Please enter the user name, password and CSV file name.";
                    else if (ProviderType == 31)
                        msg = "Please enter the Evolution email address, password and TGZ file name.";
                    else if (ProviderType == 32)
                        msg = "Please enter the email address, password and MBOX Directory path.";
                    else if (ProviderType == 28)
                        msg = "Please enter the email address, password and PST Directory path.";
                    MessageBoxButtons messageTextButton = MessageBoxButtons.OK;
                    DialogResult dr = MessageBox.Show(msg, dialogTitle, messageTextButton, MessageBoxIcon.Warning);
                    // Unchecking preview and resetting the form returns the wizard to an editable
                    // state so the user can correct the input and try again.
                    PreviewCheckBox.Checked = false;
                    ResetFormState();
                    return;
                }

                string folderName = pathTextBox.Text;

                // For provider 21 the entered path becomes an IMAP-style path. For example,
                // "Archive\Work] Sent" becomes "Archive/Work/Sent".
                if (ProviderType == 21)
                {
                    folderName = pathTextBox.Text;
                    folderName = folderName.Replace(@"\", ("/"));
                    folderName = folderName.Replace("] ", ("/"));
                }

                try
                {
                    UpdateProgressStatus(-1);

                    string domainSuffix = string.Empty;

                    // Each branch sets a suffix to append to a bare user name, plus the host and
                    // port for the first connection attempt. Port 993 is the standard IMAPS port.
                    if (ProviderType == 18 || ProviderType == 29)
                    {
                        domainSuffix = "@gmail.com";
                        serverHost = "imap.gmail.com";
                        serverPort = 993;
                    }
                    else if (ProviderType == 20)
                    {
                        domainSuffix = "@mail-domain.example";
                        serverHost = "imap.gmail.com";
                        serverPort = 993;
                    }
                    else if (ProviderType == 21)
                    {
                        domainSuffix = "@mail-domain.example";
                        serverHost = "imap.gmail.com";
                        serverPort = 993;
                    }
                    else if (ProviderType == 30)
                    {
                        domainSuffix = "";
                        serverHost = "imap.gmail.com";
                        serverPort = 993;
                    }
                    else if (ProviderType == 31)
                    {
                        domainSuffix = "";
                        serverHost = "imap.gmail.com";
                        serverPort = 993;
                    }
                    else if (ProviderType == 32)
                    {
                        domainSuffix = "";
                        int atIndex = emailTextBox.Text.IndexOf('@');
                        if (atIndex != -1)
                            serverHost = emailTextBox.Text.Substring(atIndex + 1);
                        serverPort = 993;
                    }
                    else if (ProviderType == 28)
                    {
                        domainSuffix = "";
                        // Provider 28 takes host and port from the form. An empty server box gives
                        // the user-name warning, and otherwise an empty port box gives the
                        // PST-name warning.
                        if (serverTextBox.Text.Trim() == string.Empty || portTextBox.Text.Trim() == string.Empty)
                        {
                            msg = string.Empty;
                            if (serverTextBox.Text.Trim() == string.Empty)
                                msg = "Please enter the user name.";
                            else
                                msg = "Please enter the PST file name.";
                            MessageBoxButtons messageTextButton = MessageBoxButtons.OK;
                            DialogResult dr = MessageBox.Show(msg, dialogTitle, messageTextButton, MessageBoxIcon.Warning);
                            PreviewCheckBox.Checked = false;
                            ResetFormState();
                            return;
                        }
                        else
                        {
                            domainSuffix = "";
                            serverHost = serverTextBox.Text;
                            // int.TryParse sets serverPort to 0 when the text is not a number; the
                            // result is not checked.
                            int.TryParse(portTextBox.Text, out serverPort);
                        }
                    }
                    userName = emailTextBox.Text;
                    password = passwordTextBox.Text;
                    string emailAddress = userName;
                    if (userName.ToLower().Trim().Contains(domainSuffix))
                        client = new Aspose.Email.Clients.Imap.ImapClient(serverHost, serverPort, emailAddress, password);
                    else
                    {
                        client = new Aspose.Email.Clients.Imap.ImapClient(serverHost, serverPort, emailAddress + domainSuffix, password);
                        emailAddress += domainSuffix;
                    }

                    // The timeout is in milliseconds, so a stalled server fails after 15 seconds
                    // instead of blocking the wizard.
                    client.Timeout = 15000;

                    // The result is never used. The call serves to contact and log in to the
                    // server, so wrong credentials or host fail here and reach the retry catch
                    // below.
                    Aspose.Email.Clients.Imap.ImapFolderInfo folderInfo = client.GetFolderInfo("INBOX");
                    string separator = "";

                        // If reading the delimiter throws, separator stays empty and the else
                        // branch below tries a plain folder creation first.
                        try
                        {
                            separator = client.Delimiter;
                        }
                        catch { }

                    // Provider 21 never checks for or creates the target folder.
                    if (ProviderType != 21)
                        if (!client.ExistFolder(folderName))
                            if (separator == "/")
                            {
                                // With a "/" delimiter, the folder is always created under
                                // "[Wizard]/", so "Backup" becomes "[Wizard]/Backup".
                                // SetFolderText writes the new name back to the path box for later
                                // stages.
                                folderName = "[Wizard]/" + folderName;
                                client.CreateFolder(folderName);
                                SetFolderText(folderName);
                                FolderCreated = true;
                            }
                            else
                            {
                                // A plain create is tried first. Only if the server rejects it is
                                // the "[Wizard]/" prefix added. FolderCreated is set only when the
                                // prefixed name was used.
                                try { client.CreateFolder(folderName); }
                                catch
                                {
                                    folderName = "[Wizard]/" + folderName;
                                    client.CreateFolder(folderName);
                                    SetFolderText(folderName);
                                    FolderCreated = true;
                                }
                            }

                    client.Dispose();
                    // Stores the address with the suffix appended, so later stages log in with the
                    // full address. This line runs only after the first attempt succeeds.
                    userName = emailAddress;
                }
                catch (Exception)
                {
                    // Providers 30 and 31 retry against an alternate host. All other providers
                    // retry with the same host and port.
                    if (ProviderType == 30)
                    {
                        serverHost = "imap.mail-provider.example";
                        serverPort = 993;
                    }
                    else if (ProviderType == 31)
                    {
                        serverHost = "imap.mail-provider.example";
                        serverPort = 993;
                    }
                    try
                    {
                        // The folder name is read again from the text box, dropping any
                        // replacements made for provider 21. The retry logs in with userName as it
                        // stands, without the appended suffix.
                        folderName = pathTextBox.Text;
                        client?.Dispose();
                        client = new Aspose.Email.Clients.Imap.ImapClient(serverHost, serverPort, userName, password);
                        client.Timeout = 15000;
                        Aspose.Email.Clients.Imap.ImapFolderInfo folderInfo = client.GetFolderInfo("INBOX");
                        if (ProviderType != 21)
                            if (!client.ExistFolder(folderName))
                            {
                                try
                                {
                                    client.CreateFolder(folderName);
                                }
                                catch
                                {
                                    folderName = "[Wizard]/" + folderName;
                                    client.CreateFolder(folderName);
                                    SetFolderText(folderName);
                                    FolderCreated =  true;
                                }
                            }
                        client.Dispose();
                    }
                    catch (Exception)
                    {
                        // Only provider 30 gets a third attempt, back on imap.gmail.com with the
                        // same name and password. Every other provider shows its warning at once.
                        if (ProviderType == 30)
                        {
                            serverHost = "imap.gmail.com";
                            serverPort = 993;
                            try
                            {

                                client?.Dispose();
                                client = new Aspose.Email.Clients.Imap.ImapClient(serverHost, serverPort, userName, password);
                                client.Timeout = 15000;
                                Aspose.Email.Clients.Imap.ImapFolderInfo folderInfo = client.GetFolderInfo("INBOX");

                                if (ProviderType != 21)
                                    if (!client.ExistFolder(folderName))
                                    {
                                        try
                                        {
                                            client.CreateFolder(folderName);
                                        }
                                        catch
                                        {
                                            folderName = "[Wizard]/" + folderName;
                                            client.CreateFolder(folderName);
                                            SetFolderText(folderName);
                                            FolderCreated = true;
                                        }
                                    }

                                client.Dispose();
                            }
                            catch
                            {
                                // The warning text depends on the provider. After it, the form is
                                // reset and the method returns without starting a transfer.
                                MessageBoxButtons messageTextButton = MessageBoxButtons.OK;
                                if (ProviderType == 18 || ProviderType == 29)
                                {
                                    msg = "Please ensure that the email account is configured for imap.";
                                    DialogResult dr = MessageBox.Show(msg, dialogTitle, messageTextButton, MessageBoxIcon.Warning);
                                }
                                else if (ProviderType == 20)
                                {
                                    DialogResult dr = MessageBox.Show("Please ditiate ownership of domain to google.", dialogTitle, messageTextButton, MessageBoxIcon.Warning);
                                }
                                else if (ProviderType == 21 || ProviderType == 30 || ProviderType == 31 || ProviderType == 32 || ProviderType == 28)
                                    MessageBox.Show("Invalid folder path.", dialogTitle, messageTextButton, MessageBoxIcon.Warning);
                                PreviewCheckBox.Checked = false;
                                ResetFormState();
                                return;
                            }
                        }
                        else
                        {
                            // The same warnings as the branch above, for providers that get no
                            // third attempt.
                            MessageBoxButtons messageTextButton = MessageBoxButtons.OK;

                            if (ProviderType == 18 || ProviderType == 29)
                            {
                                msg = "Please ensure that the email account is configured for imap.";
                                DialogResult dr = MessageBox.Show(msg, dialogTitle, messageTextButton, MessageBoxIcon.Warning);
                            }
                            else if (ProviderType == 20)
                            {
                                DialogResult dr = MessageBox.Show("Please ditiate ownership of domain to google.", dialogTitle, messageTextButton, MessageBoxIcon.Warning);
                            }
                            else if (ProviderType == 21 || ProviderType == 30 || ProviderType == 31 || ProviderType == 32 || ProviderType == 28)
                                MessageBox.Show("Invalid folder path.", dialogTitle, messageTextButton, MessageBoxIcon.Warning);
                            PreviewCheckBox.Checked = false;
                            ResetFormState();
                            return;
                        }

                    }

                    
                }

                // Reached only when some attempt succeeded. Preview runs two searches (0 and 1);
                // otherwise the transfer thread starts.
                if (PreviewCheckBox.Checked && PreviewCheckBox.Visible)
                {
                    UpdateSearchResults(0);
                    UpdateSearchResults(1);
                }
                else
                    StartImapWorker();



            }
            catch
            {
                // Catches failures outside the retry chain, such as in validation, the warnings,
                // the preview searches or the worker start. All of them are reported with the same
                // unreachable-server message.
                string message;
                message = "Server is unreachable.";
                MessageBoxButtons messageButton = MessageBoxButtons.OK;

                DialogResult dr = MessageBox.Show(message, dialogTitle, messageButton, MessageBoxIcon.Warning);
                PreviewCheckBox.Checked = false;
                ResetFormState();
            }
        }

        /// <summary>
        /// Checks whether it is running on the UI thread, using one form control to decide. If not,
        /// it re-invokes itself there, so the controls are only touched on the thread that owns
        /// them.
        /// </summary>
        private void StartImapWorker()
        {
            try
            {
                if (!IncludeHistoryCheckBox.InvokeRequired)
                {

                    CancelButton.Enabled = true;
                    // The thread runs RunImapOperation. The action button becomes "Cancel" and
                    // every input is disabled before Start, so the settings cannot change while
                    // the transfer reads them.
                    scanThread = new System.Threading.Thread(RunImapOperation);
                    if (scanThread != null)
                    {
                        ActionButton.Text = "Cancel";
                        BrowseButton.Enabled = false;
                        emailTextBox.Enabled = false;
                        passwordTextBox.Enabled = false;
                        serverTextBox.Enabled = false;
                        portTextBox.Enabled = false;
                        IncludeHistoryCheckBox.Enabled = false;
                        ExtraOptionsCheckBox.Enabled = false;
                        ExtraOptionACheckBox.Enabled = false;
                        ArchiveCheckBox.Enabled = false;
                        DateFilterCheckBox.Enabled = false;
                        SenderFilterCheckBox.Enabled = false;
                        SubjectFilterCheckBox.Enabled = false;
                        IncludeRedirectsCheckBox.Enabled = false;
                        RecipientFilterCheckBox.Enabled = false;
                        EndDatePicker.Enabled = false;
                        StartDatePicker.Enabled = false;
                        SenderTextBox.Enabled = false;
                        subjectTextBox.Enabled = false;
                        MaxResultsTextBox.Enabled = false;
                        RecipientTextBox.Enabled = false;
                    }
                    scanThread.Start();
                }
                else
                {
                    NoArgCallback d = new NoArgCallback(StartImapWorker);
                    // Invoke blocks until the UI thread has run StartImapWorker, so the thread has
                    // been started when this call returns.
                    this.Invoke(d);
                }
            }
            catch { ResetFormState(); }
        }

        /// <summary>
        /// Its signature matches a BackgroundWorker DoWork handler. Provider types that use an IMAP
        /// target choose between GmailOption and IMAPOption by the checkbox. Types 19/25 and 26/27
        /// go to their own options, and any other value does nothing. Exceptions from the chosen
        /// option are discarded.
        /// </summary>
        private void RunProviderOption(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (ProviderType == 18 || ProviderType == 29 || ProviderType == 20 || ProviderType == 21 || ProviderType == 30 || ProviderType == 31 || ProviderType == 32 || ProviderType == 28)
                {
                    if (!chilkatCheckBox.Checked)
                        GmailOption();
                    else
                        IMAPOption();
                }
                else if (ProviderType == 19 || ProviderType == 25)
                    Office365Option();
                else if (ProviderType == 26 || ProviderType == 27)
                    ExchangeServerOption();
            }
            catch { }
        }

        private void OnFormLoad()
        {            
        }

        private void HandleUnusedClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keeps ProviderIndex equal to the combo box's current selection index.
        /// </summary>
        private void OnProviderChanged(object sender, EventArgs e)
            => this.ProviderIndex = FormatComboBox.SelectedIndex;

        private void HandleUnusedChange(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the product site with the system's default handler for the link.
        /// </summary>
        private void OpenHelpLink(object sender, EventArgs e) => Process.Start("https://www.product-site.example/");

        /// <summary>
        /// Writes a folder name into the path box from any thread. ProgressBar is used only to test
        /// whether marshalling is needed, since all the form's controls share one thread.
        /// </summary>
        void SetFolderText(string text)
        {
            try
            {
                if (!ProgressBar.InvokeRequired)
                {
                    pathTextBox.Text = text;
                }
                else
                {
                    // Calls itself on the UI thread with the same text. That call then takes the
                    // direct branch, and Invoke waits until the text is set. Errors are swallowed.
                    StringCallback d = new StringCallback(SetFolderText);
                    object[] args = { text };
                    object returnValue = this.Invoke(d, args);   
                }
            }
            catch { }
        }
    }
}
