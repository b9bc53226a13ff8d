using System;
using System.Threading;
using System.Windows.Forms;
using Chilkat;

namespace QuadeRio
{
	public partial class Wizard : Form
	{
        public void IMAPOption()
        {
            try
            {
                //connect to IMAP Server

                Stage = 0;
                if (emailTextBox.Text.Trim() == "" || passwordTextBox.Text.Trim() == "")
                {
                    string strMessage = "";

                    if (ProviderType == 18)
                    {
                        strMessage = "Please enter your full gmail email username and password.";
                    }
                    else if (ProviderType == 29)
                    {
                        strMessage = "Please enter your full yahoo email username and password.";
                    }
                    else if (ProviderType == 20)
                    {
                        strMessage = "Please enter your full AOL email username and password.";
                    }
                    else if (ProviderType == 21)
                    {
                        strMessage = "Please enter your full Office 365 email username and password.";
                    }
                    else if (ProviderType == 30)
                    {
                        strMessage = "Please enter your full iCloud email username and password.";
                    }
                    else if (ProviderType == 31)
                    {
                        strMessage = "Please enter your full Exchange email username and password.";
                    }
                    else if (ProviderType == 32)
                    {
                        strMessage = "Please enter your full Yahoo.ru email username and password.";
                    }
                    else if (ProviderType == 28)
                    {
                        strMessage = "Please enter your full GoDaddy email username and password.";
                    }

                    DialogResult result = MessageBox.Show(strMessage, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    PreviewCheckBox.Checked = false;
                    ResetFormState();
                    return;

                }

                string strNewFolder = pathTextBox.Text;
                if (ProviderType == 21)
                {
                    strNewFolder = pathTextBox.Text;
                    strNewFolder = strNewFolder.Replace("/", ".");
                    strNewFolder = strNewFolder.Replace("\\", ".");
                }

                Imap imap;



                try
                {
                    imap = new Imap();
                    bool success = imap.UnlockComponent("CHILKAT_UNLOCK_CODE");

                }
                catch
                {
                    DialogResult result = MessageBox.Show("Trial version Initialization failed (used to exit).", dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }


                try
                {
                    UpdateProgressStatus(-1);

                    if (ProviderType == 18 || ProviderType == 29)
                    {
                        serverHost = STR_GMAIL_IMAP_HOST;
                        serverPort = 993;
                    }
                    else if (ProviderType == 20)
                    {
                        serverHost = STR_YAHOO_IMAP_HOST;
                        serverPort = 993;
                    }
                    else if (ProviderType == 21)
                    {
                        serverHost = STR_YAHOO_RU_IMAP_HOST;
                        serverPort = 993;
                    }
                    else if (ProviderType == 30)
                    {
                        serverHost = STR_AOL_IMAP_HOST;
                        serverPort = 993;
                    }
                    else if (ProviderType == 31)
                    {
                        serverHost = STR_office365_IMAP_HOST;
                        serverPort = 993;
                    }
                    else if (ProviderType == 32)
                    {
                        int nAt = emailTextBox.Text.IndexOf('@');
                        if (nAt != -1)
                            serverHost = emailTextBox.Text.Substring(nAt + 1);
                        serverPort = 993;



                    }
                    else if (ProviderType == 28)
                    {
                        if (serverTextBox.Text.Trim() == "" || portTextBox.Text.Trim() == "")
                        {
                            string strMessage = "";
                            if (serverTextBox.Text.Trim() == "")
                                strMessage = "Please enter IMAP server name for other server";
                            else
                                strMessage = "Please enter IMAP port for other server";

                            DialogResult result = MessageBox.Show(strMessage, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            PreviewCheckBox.Checked = false;
                            ResetFormState();
                            return;

                        }
                        serverHost = serverTextBox.Text;
                        Int32.TryParse(portTextBox.Text, out serverPort);


                    }
                    userName = emailTextBox.Text;
                    password = passwordTextBox.Text;
                    string strUser = userName;
                    imap.Ssl = true;
                    imap.Port = serverPort;


                    bool boolIMAPConn = imap.Connect(serverHost);
                    bool boolLogin = true;


                    if (boolIMAPConn)
                    {
                        boolLogin = imap.Login(strUser, password);

                        if (boolLogin)
                        {
                            boolLogin = imap.CreateMailbox(strNewFolder);

                            if (!boolLogin)
                            {
                                strNewFolder = STR_PREFIX_IMAP_DEST_FOLDER + strNewFolder;

                                boolLogin = imap.CreateMailbox(strNewFolder);
                                if (boolLogin)
                                {
                                    SetFolderText(strNewFolder);
                                    FolderCreated = true;
                                }



                            }

                            bool disconnected = imap.Disconnect();
                        }

                        if (!boolLogin)
                        {
                            if (ProviderType == 31)
                            {
                                //try with the other
                                serverHost = STR_YAHOO_RU_IMAP_HOST;
                                serverPort = 993;
                                boolIMAPConn = imap.Connect(serverHost);
                                boolLogin = true;


                                if (boolIMAPConn)
                                {
                                    boolLogin = imap.Login(strUser, password);

                                    if (boolLogin)
                                    {
                                        boolLogin = imap.CreateMailbox(strNewFolder);

                                        if (!boolLogin)
                                        {
                                            strNewFolder = STR_PREFIX_IMAP_DEST_FOLDER + strNewFolder;

                                            boolLogin = imap.CreateMailbox(strNewFolder);
                                            if (boolLogin)
                                            {
                                                SetFolderText(strNewFolder);
                                                FolderCreated = true;
                                            }



                                        }

                                        bool disconnected = imap.Disconnect();
                                    }
                                    if (!boolLogin)
                                    {

                                        serverHost = STR_YAHOO_IMAP_HOST;
                                        serverPort = 993;
                                        boolIMAPConn = imap.Connect(serverHost);
                                        boolLogin = true;
                                        if (boolIMAPConn)
                                        {
                                            boolLogin = imap.Login(strUser, password);

                                            if (boolLogin)
                                            {
                                                boolLogin = imap.CreateMailbox(strNewFolder);

                                                if (!boolLogin)
                                                {
                                                    strNewFolder = STR_PREFIX_IMAP_DEST_FOLDER + strNewFolder;

                                                    boolLogin = imap.CreateMailbox(strNewFolder);
                                                    if (boolLogin)
                                                    {
                                                        SetFolderText(strNewFolder);
                                                        FolderCreated = true;
                                                    }



                                                }

                                                bool disconnected = imap.Disconnect();
                                            }
                                        }


                                    }
                                }

                            }
                        }
                    }

                    if (!boolIMAPConn || !boolLogin)
                    {


                        if (ProviderType == 18 || ProviderType == 29)
                        {
                            string strMessage = "Please ensure that your email usernamen and password is correct and app access settings had been configured correctly.";
                            DialogResult result = MessageBox.Show(strMessage, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        }
                        else if (ProviderType == 20)
                        {
                            DialogResult result = MessageBox.Show(STR_MESSAGE_CREATE_FOLDER_FAILED_Y, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else if (ProviderType == 21 || ProviderType == 30 || ProviderType == 31 || ProviderType == 32 || ProviderType == 28)
                        {
                            DialogResult result = MessageBox.Show(STR_MESSAGE_CREATE_FOLDER_FAILED_A, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        PreviewCheckBox.Checked = false;
                        ResetFormState();
                        return;
                    }
                    userName = strUser;
                }
                catch
                {
                    if (ProviderType == 18 || ProviderType == 29)
                    {
                        string strMessage = "Please ensure that your email usernamen and password is correct and app access settings had been configured correctly.";
                        DialogResult result = MessageBox.Show(strMessage, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    }
                    else if (ProviderType == 20)
                    {
                        DialogResult result = MessageBox.Show(STR_MESSAGE_CREATE_FOLDER_FAILED_Y, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else if (ProviderType == 21 || ProviderType == 30 || ProviderType == 31 || ProviderType == 32 || ProviderType == 28)
                    {
                        DialogResult result = MessageBox.Show(STR_MESSAGE_CREATE_FOLDER_FAILED_A, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    PreviewCheckBox.Checked = false;
                    ResetFormState();
                    return;

                }

                if (PreviewCheckBox.Checked)
                {
                    if (PreviewCheckBox.Visible)
                    {
                        UpdateSearchResults(0);
                        UpdateSearchResults(1);
                    }
                    else
                        StartChilkatWorker();
                }
                else
                    StartChilkatWorker();
            }
            catch
            {
                string strMessage = "Connect to host failed.";
                DialogResult result = MessageBox.Show(strMessage, dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ResetFormState();

                return;

            }
        }
        private void StartChilkatWorker()
        {

            try
            {

                if (!IncludeHistoryCheckBox.InvokeRequired)
                {

                    CancelButton.Enabled = true;
                    scanThread = new Thread(RunImapOperation);
                    if (scanThread != null)
                    {
                        ActionButton.Text = STR_PROCESSING;
                        BrowseButton.Enabled = false;
                        emailTextBox.Enabled = false;
                        passwordTextBox.Enabled = false;
                        serverTextBox.Enabled = false;
                        portTextBox.Enabled = false;
                        chilkatCheckBox.Enabled = false;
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
                    InvokeCallback d = new InvokeCallback(StartChilkatWorker);
                    object result = this.Invoke(d, new object[] { });
                }


            }
            catch
            {
                ResetFormState();
            }
        }


	}
}
