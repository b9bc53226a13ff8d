/*
 * Sets up a wizard form's working session and drives its screens after a mailbox login attempt.
 * PrepareSession creates a fresh timestamped folder under the user's temp directory, then runs
 * configuration, option, licence and certificate setup in that order. UpdateStatus takes a numeric
 * status from the login step and acts on it on the UI thread. On success it builds the list of
 * accounts to process, either from a selection dialog or the single signed-in user, moves to the
 * right tab, locks the filter controls and starts loadWorker. BuildDesktopTree fills a tree with
 * every folder under the Desktop, storing each node's full path in its Tag.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange.WebService;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using BrightIdeasSoftware;
using Aspose.Email.PersonalInfo;
using App.Resources;
namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Gives other code read and write access to the same EWS client instance that the wizard
        /// holds in ewsClient.
        /// </summary>
        public IEWSClient Client
        {
            get { return ewsClient; }
            set { ewsClient = value; }
        }
        
        void SelectLastTab(object sender, EventArgs e)
        {
            // TabCount minus one is the index of the last tab, so this jumps to the final page
            // however many tabs the wizard currently has.
            MainTabs.SelectedIndex = MainTabs.TabCount - 1;
        }

        #region Folder Browser

        /// <summary>
        /// Builds a Desktop root node and hangs the whole folder hierarchy beneath it, then puts
        /// that root first under desktopNode.
        /// </summary>
        void BuildDesktopTree()
        {
            TreeNode rootNode = new TreeNode("Desktop", 7, 7);
            DirectoryInfo dirInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            // The root Tag holds the real Desktop path, because AddDirectoryNodes builds each
            // child's path by appending to its parent's Tag.
            rootNode.Tag = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            foreach (var directory in dirInfo.EnumerateDirectories())
            {
                AddDirectoryNodes(directory, rootNode); // for displaying only folders
            }
            desktopNode.Nodes.Insert(0, rootNode);
        }

        /// <summary>
        /// Adds one node for dirInfo under treeNode, then recurses into every subdirectory, so the
        /// call walks the entire subtree depth-first.
        /// </summary>
        void AddDirectoryNodes(DirectoryInfo dirInfo, TreeNode treeNode)
        {
            DirectoryInfo[] subDirs;
            subDirs = dirInfo.GetDirectories();
            TreeNode newNode = new TreeNode(dirInfo.Name, 2, 2);
            // The child's full path is the parent Tag plus a backslash plus the folder name, so a
            // folder Work on the Desktop gets the Desktop path followed by \Work.
            newNode.Tag = treeNode.Tag + "\\" + dirInfo.Name;
            treeNode.Nodes.Add(newNode);
            if (subDirs.Length != 0)
            {
                foreach (DirectoryInfo subDir in subDirs)
                    AddDirectoryNodes(subDir, newNode);
            }
        }

        #endregion

        /// <summary>
        /// Runs the session setup steps in a fixed order: first the data folder, then registry
        /// configuration, options, licences and certificate handling.
        /// </summary>
        void PrepareSession(object sender, EventArgs e)
        {
            //Set the temporary folder name
            dataFolderPath = Path.GetTempPath();

            try
            {
                DateTime now = DateTime.Now;
                // The stamp has month, day, year, hour and minute, so every run within the same
                // minute maps to the same folder name.
                string timeStamp = now.ToString("MM-dd-yyyy-HH-mm");
                dataFolderPath = dataFolderPath + "\\EmailDuplicateTools" + "_" + timeStamp;

                try
                {
                    // An existing folder with this name is deleted along with its contents and
                    // made again, so each session starts with an empty data folder.
                    if (!Directory.Exists(dataFolderPath))
                    {
                        DirectoryInfo directory = Directory.CreateDirectory(dataFolderPath);
                    }
                    else
                    {
                        Directory.Delete(dataFolderPath, true);
                        Directory.CreateDirectory(dataFolderPath);
                    }
                }
                catch
                {

                }

                // The trailing separator lets later code append a file name directly to
                // dataFolderPath.
                dataFolderPath += @"\";

            }
            catch
            {

            }

            ConfigureFromRegistry();
            InitializeOptions();
            ApplyLicenses();
            BypassCertificateError();
        }
        #region Stift

        /// <summary>
        /// Acts on a login or processing status: 0 shows a busy message, 1 means the user was
        /// verified, -1 means access was refused, and -2 means the server could not be reached. Any
        /// other value changes nothing.
        /// </summary>
        void UpdateStatus(int status)
        {
            try
            {
                // Calls from a background thread are sent to the UI thread through Invoke and then
                // return, so the body below only ever runs on the UI thread.
                if(StatusLabel.InvokeRequired)
                {
                    Invoke(new MethodInvoker(() => UpdateStatus(status)));
                    return;
                }
                if (status == 0)
                {
                    StatusLabel.Visible = true;
                    StatusLabel.Text = "Processing, please wait…";
                }
                else if (status == 1)
                {
                    if (hasSearchCompleted == true)
                    {
                        if ((currentSection == "outlook.office365.com") || (currentSection == "outlook.office365.com" ))
                        {
                            if (authMethod == 1)
                                ProductList.SelectedIndex = 1;

                        }
                    }

                    // Input controls are enabled again and the session is marked as authenticated
                    // before any account selection happens, so these stay set even if the dialog
                    // below is cancelled.
                    CancelButton.Enabled = true;
                    FilterTextBox.Enabled = true;
                    QueryTextBox.Enabled = true;
                    browseButton.Enabled = true;
                    groupExpandCheck.Enabled = true;
                    blSuccessAuth = true;

                    StatusLabel.Text = "User verified.";

                    isMboxMode = true;

                    // Starts from an empty account list so that accounts from an earlier attempt
                    // are not processed twice.
                    folderNames2.Clear();
                    // Some authStage values can pick several accounts through a dialog when
                    // groupExpandCheck is ticked. Every other case uses only userName3, and in
                    // batch mode it adds nothing here.
                    if (authStage == 5) //drop down
                    {


                        if (groupExpandCheck.Checked)
                        {



                            SearchMails searchMails = new SearchMails(contactList, authStage, false);


                            try
                            {
                                searchMails.strMessageBoxCaption = dialogTitle;
                                searchMails.iListViewSelectedIndex = authStage;
                            }
                            catch
                            { }

                            DialogResult dialogResult = searchMails.ShowDialog();
                            searchMails.Dispose();

                            // Only button code 2 from the dialog goes on. Any other result returns
                            // early, so the tab change and the loadWorker start below never
                            // happen.
                            if (searchMails.iButtonPressed == 2)
                            { }
                            else
                            {
                                return;
                            }

                            // The dialog's selected accounts replace the list, and the flag
                            // records that they came from the dialog and not from the single
                            // signed-in user.
                            folderNames2 = searchMails.strAccountsSelected;

                            accountsChosenFromDialog = true;
                        }
                        else
                        {
                            accountsChosenFromDialog = false;
                            if (!BatchModeCheckBox.Checked)
                                folderNames2.Add(userName3);
                        }
                    }
                    else if ((authStage == 41) || (authStage == 75) || (authStage == 90))
                    {

                        if (groupExpandCheck.Checked)
                        {

                            SearchMails searchMails = new SearchMails(contactList, authStage, false);


                            try
                            {
                                searchMails.strMessageBoxCaption = dialogTitle;
                                searchMails.iListViewSelectedIndex = authStage;
                            }
                            catch
                            { }

                            DialogResult dialogResult = searchMails.ShowDialog();
                            searchMails.Dispose();

                            if (searchMails.iButtonPressed == 2)
                            { }
                            else
                            {
                                return;
                            }

                            folderNames2 = searchMails.strAccountsSelected;

                            accountsChosenFromDialog = true;
                        }
                        else
                        {
                            accountsChosenFromDialog = false;
                            if (!BatchModeCheckBox.Checked)
                                folderNames2.Add(userName3);
                        }
                    }
                    else
                    {
                        accountsChosenFromDialog = false;
                        if (!BatchModeCheckBox.Checked) // we have only one user,so we store directly - mail account selected
                        {
                            folderNames2.Add(userName3);
                        }
                    }

                    // The target tab index starts at 1, and batch mode and advanced options each
                    // add one. For example, batch mode with advanced options gives 1 + 1 + 1 = 3.
                    if (BatchModeCheckBox.Checked)
                        MainTabs.SelectedIndex = 2;
                    else
                        MainTabs.SelectedIndex = 1;
                    if (AdvancedOptionsCheckBox.Checked)
                    {
                        if (BatchModeCheckBox.Checked)
                            MainTabs.SelectedIndex = 3;
                        else
                            MainTabs.SelectedIndex = 2;
                    }

                    #region TreeView Events
                    // The folder tree replaces the logo only when a search has completed and
                    // currentSection matches none of the listed values. Otherwise the product list
                    // is hidden.
                    if (hasSearchCompleted
                        && currentSection != StringTable.GetString(9976)
                        && currentSection != "outlook.office365.com"
                        && currentSection != "outlook.office365.com"
                        && currentSection != StringTable.GetString(10013)
                        && currentSection != StringTable.GetString(10046)
                        && currentSection != StringTable.GetString(10071)
                        && currentSection != StringTable.GetString(10098)
                        && currentSection != StringTable.GetString(10133)
                        && currentSection != StringTable.GetString(10172)
                        && currentSection != StringTable.GetString(10201)
                        && currentSection != StringTable.GetString(10222)
                        && currentSection != StringTable.GetString(10253)
                        && currentSection != StringTable.GetString(10276))
                    {
                        LogoPicture.Visible = false;
                        folderTree.Visible = true;
                    }
                    else
                    {
                        ProductList.Visible = false;
                    }
                    #endregion

                    BackButton.Enabled = false;
                    NextButton.Enabled = true;

                    // filterPage uses the same index rule as the tab selection above, and
                    // resultsPage sits one tab after it. With batch mode and advanced options that
                    // gives 3 and 4.
                    if (blSuccessAuth)
                    {
                        TabPage filterPage = null;
                        if (BatchModeCheckBox.Checked)
                            filterPage = MainTabs.TabPages[2];
                        else
                            filterPage = MainTabs.TabPages[1];
                        if (AdvancedOptionsCheckBox.Checked)
                        {
                            if (BatchModeCheckBox.Checked)
                                filterPage = MainTabs.TabPages[3];
                            else
                                filterPage = MainTabs.TabPages[2];
                        }
                        filterPage.Enabled = true;

                        TabPage resultsPage = null;
                        if (BatchModeCheckBox.Checked)
                            resultsPage = MainTabs.TabPages[3];
                        else
                            resultsPage = MainTabs.TabPages[2];
                        if (AdvancedOptionsCheckBox.Checked)
                        {
                            if (BatchModeCheckBox.Checked)
                                resultsPage = MainTabs.TabPages[4];
                            else
                                resultsPage = MainTabs.TabPages[3];
                        }
                        resultsPage.Enabled = true;

                        filterGroupBox.Visible = true;
                        // The tree is emptied here so that loadWorker can fill it again.
                        folderTree.Nodes.Clear();
                        exportButton.Visible = true;
                        // Cancel, the format choice and every filter control are disabled while
                        // loadWorker runs.
                        CancelButton.Enabled = false;
                        FormatComboBox.Visible = false;
                        FormatLabel.Visible = false;
                        FormatComboBox.Enabled = false;
                        FormatLabel.Enabled = false;
                        ItemComboBox.Enabled = false;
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

                        // Starts the background load. RunWorkerAsync throws if loadWorker is
                        // already busy, and the catch below swallows that exception.
                        loadWorker.RunWorkerAsync();
                    }

                }

                else if (status == -1)
                {
                    //Invalid Credential, UnAuthorised access
                    CancelButton.Enabled = true;
                    // On a refused login only the input controls are enabled again, so the user
                    // can change the credentials and try again.
                    FilterTextBox.Enabled = true;
                    QueryTextBox.Enabled = true;
                    browseButton.Enabled = true;
                    groupExpandCheck.Enabled = true;
                    StatusLabel.Visible = true;
                    StatusLabel.Text = "You are not authorized to access this mailbox.";
                }
                else if (status == -2)
                {
                    // On a connection failure only the message changes, and no control is enabled
                    // or disabled.
                    StatusLabel.Visible = true;
                    StatusLabel.Text = "Invalid connection, server is wrong or not running.";
                }

            }
            catch
            {


            }

        }
        #endregion Stift
        #region - LookInCertificate -
        public static void BypassCertificateError()
        {
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, ssl) => true;
        }
        #endregion
    }
}
