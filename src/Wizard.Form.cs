/*
 * The form half of the Wizard: the constructor, the controls and the fields the other files of
 * the partial class use, the layout that places the controls on MainTabs' pages, the wiring of
 * every handler to its control, the delegates the workers marshal through, and the settings of a
 * plain unregistered install.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.PersonalInfo;
using Aspose.Email.Storage.Mbox;
using BrightIdeasSoftware;
using Microsoft.Identity.Client;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Builds the wizard's window entirely in code and holds the state that the other files of
        /// the partial class share. The constructor runs InitializeComponent, which creates each
        /// control through Put and subscribes the handlers. It stacks four views in the left column
        /// and fills the source list and the job lists from SourceCaptions and JobCaptions. It adds
        /// three pages to MainTabs and leaves three more built but detached. The constructor then
        /// forces window handles for seven controls, TopMostMessageBox routes message boxes to the
        /// wizard's thread, and ConfigureFromRegistry sets a fixed group of fields back to their
        /// install defaults.
        /// </summary>
        public const string STR_GMAIL_IMAP_HOST = "imap.gmail.com";
        public const string STR_YAHOO_IMAP_HOST = "imap.mail.yahoo.com";
        public const string STR_YAHOO_RU_IMAP_HOST = "imap.mail.yahoo.ru";
        public const string STR_AOL_IMAP_HOST = "imap.aol.com";
        public const string STR_office365_IMAP_HOST = "outlook.office365.com";
        public const string STR_PREFIX_IMAP_DEST_FOLDER = "INBOX.";
        /// <summary>
        /// The two create-folder messages are identical except for their last sentence: this one
        /// asks the user to check that IMAP access is allowed, and the next one asks the user to
        /// check the server.
        /// </summary>
        public const string STR_MESSAGE_CREATE_FOLDER_FAILED_Y = "The folder could not be created in the target mailbox. Please check the e-mail address, the password and that IMAP access is allowed.";
        public const string STR_MESSAGE_CREATE_FOLDER_FAILED_A = "The folder could not be created in the target mailbox. Please check the e-mail address, the password and the server.";
        public const string STR_PROCESSING = "Processing...";

        /// <summary>
        /// These are signatures that worker code in the other files can hand to Control.Invoke or
        /// BeginInvoke to reach the form's thread. Nothing in this file invokes any of them, and
        /// their parameter lists are the only contract they carry.
        /// </summary>
        public delegate void Add(TreeNode treeNodes, string strSource, int imageIndex, int selectedImageIndex);
        public delegate void RenameTreeNode(TreeNode treeNodes, string strNodeText, string strFullPath);
        public delegate void StringCallback(string text);
        public delegate void StatusTextHandler(string text);
        public delegate void ProgressUpdateHandler(int value);
        public delegate void MessageUpdateHandler(int value);
        public delegate void SearchUpdateHandler(int value);
        public delegate void CountUpdateHandler(int value);
        public delegate void StartWorkDelegate();
        public delegate void StartMailboxDelegate();
        public delegate void ResetFormDelegate();
        public delegate void EnableStartButtonDelegate();
        public delegate void NoArgCallback();
        public delegate void InvokeCallback();

        /// <summary>
        /// A message box in front of every window, owned by a top-most form of its own. Called from a
        /// worker thread, it opens on the wizard's thread (the caller waits for the answer), since
        /// libgdiplus cannot lay out text on two threads at once.
        /// </summary>
        public static class TopMostMessageBox
        {
            /// <summary>
            /// This overload shows a single OK button and takes the same path as the three-argument
            /// overload below.
            /// </summary>
            public static DialogResult Show(string message, string title)
            {
                return Show(message, title, MessageBoxButtons.OK);
            }

            public static DialogResult Show(string message, string title, MessageBoxButtons buttons)
            {
                // This takes the first open Wizard, if there is one. When no Wizard is open, or
                // the call is already on its thread, the box is shown directly on the calling
                // thread.
                Wizard wizard = Application.OpenForms.OfType<Wizard>().FirstOrDefault();
                if (wizard != null && wizard.InvokeRequired)
                    return (DialogResult)wizard.Invoke(new Func<DialogResult>(() => Show(message, title, buttons)));
                // The owner is a 1x1 form placed at -2000,-2000 with no taskbar button. It has to
                // be shown before it can own the box, and TopMost on the owner keeps the box above
                // other windows. The using block disposes the owner once MessageBox.Show returns.
                using (Form topmostForm = new Form())
                {
                    topmostForm.Size = new Size(1, 1);
                    topmostForm.StartPosition = FormStartPosition.Manual;
                    topmostForm.Location = new Point(-2000, -2000);
                    topmostForm.ShowInTaskbar = false;
                    topmostForm.TopMost = true;
                    topmostForm.Show();
                    // The result is whichever button the user pressed, for example DialogResult.OK
                    // for the single-button overload.
                    return MessageBox.Show(topmostForm, message, title, buttons);
                }
            }
        }

        /// <summary>
        /// These are the 92 source captions, indexed 0 to 91. InitializeComponent adds them to
        /// ProductList in array order, so a row's index in the list equals its index here.
        /// Inserting, removing or moving an entry shifts the index of every later row, and the
        /// trailing index comments would then need to be updated as well.
        /// </summary>
        static readonly string[] SourceCaptions =
        {
            "IMAP account with note (server preset 0)", // 0
            "IMAP account with note (server preset 1)", // 1
            "IMAP account (server preset 2)", // 2
            "IMAP account with note (server preset 3)", // 3
            "IMAP account with note (server preset 4)", // 4
            "Exchange Online (Microsoft sign-in)", // 5
            "Exchange Online (EWS, password)", // 6
            "IMAP account, you type the server (preset 7)", // 7
            "IMAP account, you type the server (preset 8)", // 8
            "IMAP account (server preset 9)", // 9
            "IMAP account (server preset 10)", // 10
            "IMAP on port 143 (server preset 11)", // 11
            "IMAP account (server preset 12)", // 12
            "IMAP account (server preset 13)", // 13
            "IMAP account with note (server preset 14)", // 14
            "IMAP with separate user name (preset 15)", // 15
            "IMAP with separate user name (preset 16)", // 16
            "IMAP account (server preset 17)", // 17
            "IMAP account (server preset 18)", // 18
            "IMAP account, alternative client (preset 19)", // 19
            "IMAP account (server preset 20)", // 20
            "IMAP account (server preset 21)", // 21
            "IMAP account (server preset 22)", // 22
            "IMAP account (server preset 23)", // 23
            "IMAP account (server preset 24)", // 24
            "IMAP account (server preset 25)", // 25
            "IMAP account (server preset 26)", // 26
            "IMAP account (server preset 27)", // 27
            "IMAP account (server preset 28)", // 28
            "IMAP account (server preset 29)", // 29
            "IMAP account (server preset 30)", // 30
            "IMAP account (server preset 31)", // 31
            "IMAP account (server preset 32)", // 32
            "IMAP account, you type the server (preset 33)", // 33
            "IMAP account (preset 34, login group shown)", // 34
            "IMAP account, you type the server (preset 35)", // 35
            "IMAP account, you type the server (preset 36)", // 36
            "IMAP account, you type the server (preset 37)", // 37
            "IMAP account (server preset 38)", // 38
            "IMAP account (server preset 39)", // 39
            "IMAP server with backslash folder names", // 40
            "Exchange server (domain\\user, EWS)", // 41
            "IMAP account (server preset 42)", // 42
            "IMAP account (server preset 43)", // 43
            "IMAP account (server preset 44)", // 44
            "IMAP account (server preset 45)", // 45
            "IMAP account (server preset 46)", // 46
            "IMAP account (server preset 47)", // 47
            "IMAP account (server preset 48)", // 48
            "IMAP account (server preset 49)", // 49
            "IMAP account (server preset 50)", // 50
            "IMAP account (server preset 51)", // 51
            "IMAP account (server preset 52)", // 52
            "IMAP account (server preset 53)", // 53
            "IMAP account (server preset 54)", // 54
            "IMAP account (server preset 55)", // 55
            "IMAP account (server preset 56)", // 56
            "IMAP account (server preset 57)", // 57
            "IMAP account (server preset 58)", // 58
            "IMAP account (server preset 59)", // 59
            "IMAP account (server preset 60)", // 60
            "IMAP account (server preset 61)", // 61
            "IMAP account (server preset 62)", // 62
            "IMAP account (server preset 63)", // 63
            "IMAP account (server preset 64)", // 64
            "IMAP account (server preset 65)", // 65
            "IMAP account (server preset 66)", // 66
            "IMAP account (server preset 67)", // 67
            "IMAP account (server preset 68)", // 68
            "IMAP account (server preset 69)", // 69
            "IMAP account (server preset 70)", // 70
            "IMAP account, you type the server (preset 71)", // 71
            "IMAP account (server preset 72)", // 72
            "IMAP account, you type the server (preset 73)", // 73
            "Exchange on-premise (EWS, password)", // 74
            "Exchange server (domain\\user, EWS, preset 75)", // 75
            "IMAP account, you type the server (preset 76)", // 76
            "IMAP account, you type the server (preset 77)", // 77
            "IMAP account (server preset 78)", // 78
            "IMAP account, you type the server (preset 79)", // 79
            "IMAP with separate user name (preset 80)", // 80
            "IMAP with separate user name (preset 81)", // 81
            "IMAP with separate user name (preset 82)", // 82
            "IMAP on port 143, you type server (preset 83)", // 83
            "IMAP on port 143, you type server (preset 84)", // 84
            "IMAP account (server preset 85)", // 85
            "IMAP account (server preset 86)", // 86
            "IMAP account (server preset 87)", // 87
            "IMAP account (server preset 88)", // 88
            "IMAP account, you type the server (preset 89)", // 89
            "Exchange server (domain\\user, EWS, 1 mailbox)", // 90
            "IMAP on port 1143, preset server and user", // 91
        };

        /// <summary>
        /// These are the 34 job captions, indexed 0 to 33. The same array fills both ItemComboBox
        /// and ItemList in the same order, so a given index means the same job in both controls.
        /// </summary>
        static readonly string[] JobCaptions =
        {
            "Export to PST file", // 0
            "Export to MSG files", // 1
            "Export to EML files", // 2
            "Export to EML files (extra name suffix)", // 3
            "Export to MBOX files", // 4
            "Export to PDF (attachments embedded)", // 5
            "Export to HTML files", // 6
            "Export to MHT files", // 7
            "Export to PDF (printed)", // 8
            "Export to RTF files", // 9
            "Export to DOC files", // 10
            "Export to EML files (same as row 2)", // 11
            "Export message list (CSV) and attachments", // 12
            "Export to NSF database", // 13
            "Export EML files as TAR.GZ archive", // 14
            "Import into mail client profile (MBOX)", // 15
            "Export EML files as ZIP archive", // 16
            "Export template message files, ZIP backup", // 17
            "Upload to Gmail account (IMAP)", // 18
            "Upload to Exchange Online (EWS, password)", // 19
            "Upload to AOL account (IMAP)", // 20
            "Upload to Office 365 account (IMAP)", // 21
            "Extract e-mail addresses", // 22
            "Extract attachments", // 23
            "Find duplicate messages", // 24
            "Upload to Exchange Online (Microsoft sign-in)", // 25
            "Upload to Exchange server (EWS)", // 26
            "Upload to Exchange server (EWS, alt. prompt)", // 27
            "Upload to IMAP server you type (GoDaddy)", // 28
            "Upload to Yahoo account (IMAP)", // 29
            "Upload to iCloud account (IMAP)", // 30
            "Upload to Exchange account (IMAP)", // 31
            "Upload to Yahoo.ru (IMAP, host from address)", // 32
            "Export EML files named with size", // 33
        };

        /// <summary>
        /// InitializeComponent creates this container, and gridContextMenu is constructed with it
        /// as its container.
        /// </summary>
        private IContainer components;
        private ToolStrip wizardToolStrip;
        private TabPage sourceTabPage;
        private TabPage filterTabPage;
        private TabPage jobTabPage;
        private Button ActionButton;
        private Button BrowseButton;
        private Button browseButton;
        private Button exportButton;
        private Button helpButton;
        private Button saveButton;
        private Button insertButton;
        /// <summary>
        /// The new modifier hides Form.CancelButton. Assigning to this field therefore does not
        /// make the button the form's cancel button, and Escape is not routed to it by this
        /// assignment.
        /// </summary>
        private new Button CancelButton;
        private CheckBox AdvancedOptionsCheckBox;
        private CheckBox ArchiveCheckBox;
        private CheckBox BatchModeCheckBox;
        private CheckBox ExtraOptionACheckBox;
        private CheckBox ExtraOptionsCheckBox;
        private CheckBox IncludeAttachmentsCheck;
        private CheckBox IncludeBodyCheck;
        private CheckBox IncludeCcCheck;
        private CheckBox IncludeDateCheck;
        private CheckBox IncludeHistoryCheckBox;
        private CheckBox IncludeRedirectsCheckBox;
        private CheckBox IncludeSenderCheck;
        private CheckBox IncludeSubjectCheck;
        private CheckBox IncludeToCheck;
        private CheckBox PreviewCheckBox;
        private CheckBox appendSeparatorCheckBox;
        private CheckBox autoSaveCheckBox;
        private CheckBox autoUpdateCheckBox;
        private CheckBox backupCheckBox;
        private CheckBox ccCheckBox;
        private CheckBox chilkatCheckBox;
        private CheckBox deleteCheckBox;
        private CheckBox encryptCheckBox;
        private CheckBox extractCheckBox;
        private CheckBox groupExpandCheck;
        private CheckBox htmlBodyCheckBox;
        private CheckBox insertCheckBox;
        private CheckBox priorityCheckBox;
        private CheckBox publicFolderCheckBox;
        private CheckBox deleteSourceCheckBox;
        private CheckBox draftCheckBox;
        private Label DateStampLabel;
        private Label DetailLabel1;
        private Label DetailLabel2;
        private Label DetailLabel3;
        private Label DetailLabel4;
        private Label FormatLabel;
        private Label OutputPathLabel;
        private Label StatusLabel;
        private Label dateToLabel;
        private Label domainLabel;
        private Label fileSizeLabel;
        private Label filterCategoryLabel;
        private Label filterLabel;
        private Label filterNoteLabel;
        private Label hostPromptLabel;
        private Label logCountLabel;
        private Label logLabel;
        private Label passwordPromptLabel;
        private Label portPromptLabel;
        private Label speedLabel;
        private Label tempPathLabel;
        private Label PathLabel;
        private Label bccPromptLabel;
        private Label bodyLabel;
        private Label encryptLabel;
        private Label filterFromLabel;
        private Label filterSubjectLabel;
        private Label footerLabel;
        private Label headerLabel;
        private Label headerNoteLabel;
        private LinkLabel helpLinkLabel;
        private TextBox FilterTextBox;
        private TextBox MaxResultsTextBox;
        private TextBox QueryTextBox;
        private TextBox bodyTextBox;
        private TextBox ccTextBox;
        private TextBox emailTextBox;
        private TextBox endDateTextBox;
        private TextBox hostTextBox;
        private TextBox insertTextBox;
        private TextBox licenseTextBox;
        private TextBox passwordTextBox;
        private TextBox portTextBox;
        private TextBox priorityTextBox;
        private TextBox recipientTextBox;
        private TextBox serverTextBox;
        private TextBox startDateTextBox;
        private TextBox userNameTextBox;
        private ComboBox FormatComboBox;
        private ComboBox ItemComboBox;
        private ComboBox presetComboBox;
        private ComboBox signatureComboBox;
        private GroupBox advancedGroupBox;
        private GroupBox authGroupBox;
        private GroupBox filterGroupBox;
        private GroupBox recipientGroupBox;
        private GroupBox gridGroupBox;
        private TabPage aboutTabPage;
        private TabPage dateTabPage;
        private TabPage gridTabPage;
        private Panel filtersPanel;
        private SaveFileDialog SaveDialog;
        private SaveFileDialog saveDialog;
        private FolderBrowserDialog archiveFolderDialog;
        private OpenFileDialog settingsOpenDialog;
        private DataGridView settingsGrid;
        private ContextMenuStrip gridContextMenu;
        private ListView updateListView;
        private ListView attachmentList;
        private ObjectListView ItemList;
        private System.Windows.Forms.ProgressBar ProgressBar;
        private TreeView desktopNode;
        private BackgroundWorker exportWorker;
        private BackgroundWorker loadWorker;

        /// <summary>
        /// These fields hold job and connection state that the other files of the partial class
        /// read and write. In this file, only ConfigureFromRegistry assigns a subset of them.
        /// </summary>
        private int ProviderType;
        private int ProviderIndex;
        private int Stage;
        private int authMethod;
        private int totalCount;
        private int defaultStepIndex;
        private int serverPort;
        private int serverPort2;
        private string accountAddress;
        private string domainName;
        private string serverHost;
        private string userName;
        private string password;
        private string userName3;
        private string password2;
        private string dataFolderPath;
        private string pstFilePath;
        private string tempFolder;
        private string archiveFile;
        private string baseFileName;
        private string certificatePath;
        private string calendarFolder;
        private string currentFolderPath;
        private string defaultExportName;
        private string ewsUrl;
        private string exchangeServer;
        private string fallbackFolderName;
        private string lastServer;
        private string lastStatusText;
        private string logPath;
        private string proxyHost;
        private string proxyHost2;
        private string proxyPort;
        private string registryKeyName;
        private string secondaryImageKey;
        private string selectedFileName;
        private string stagingPath;
        private string statusMessage;
        private string strSourceDirectory;
        private string thirdKeyPath;
        private bool FolderCreated;
        private bool blSuccessAuth;
        private bool cancelRequested;
        private bool isAuthFlowActive;
        private bool isDefaultLanguage;
        private bool isExportRunning;
        private bool isMboxMode;
        private bool isRetryPending;
        private bool isSearchActive;
        private bool isSilent;
        private bool isSyncing;
        private bool isPstLoaded;
        /// <summary>
        /// The lists start out empty rather than null, so callers can Add to them or enumerate them
        /// without a null check. The arrays and object fields that follow start out null.
        /// </summary>
        private List<string> folderNames2 = new List<string>();
        private List<string> messageSubjects = new List<string>();
        private List<string> messageIds = new List<string>();
        private List<string> imageKeys = new List<string>();
        private List<string> imageFileNames = new List<string>();
        private List<string> exportedNames = new List<string>();
        private List<string> srcMboxFiles = new List<string>();
        private List<string> ListSelectedPath = new List<string>();
        private List<string> ListSelectedTags = new List<string>();
        private List<string> skippedItems = new List<string>();
        private string[] excludedFolderNames;
        private string[] folderNames;
        private string[] sourceFolderPaths;
        private Thread scanThread;
        private TreeNode lastAddedNode;
        private ExchangeMailboxInfo mailboxInfo;
        private Contact[] archivedContacts;
        private Contact[] contactList;
        private OAuthNetworkCredential credential;
        private OAuthNetworkCredential credential2;
        private MboxrdStorageWriter mboxWriter;
        private ExchangeFolderInfo createdFolder;
        private Aspose.Email.Mapi.MapiAttachmentCollection attachments;
        private Chilkat.Imap imapClient;
        private IEWSClient ewsClient;
        private IPublicClientApplication msalClient;
        private IPublicClientApplication clientApplication;
        private Domino.NotesSession notesSession;
        private Domino.NotesDatabase newDatabase;
        private Domino.NotesDatabase notesTempDatabase;

        /// <summary>
        /// The wizard window is created here. Its install defaults come from ConfigureFromRegistry,
        /// which this constructor does not call.
        /// </summary>
        public Wizard()
        {
            // This has to run before the handle loop below, because the loop reads fields that
            // InitializeComponent assigns, such as folderTree and ProgressBar. Reading Handle on a
            // null field would throw.
            InitializeComponent();
            // Under Mono a control without a window never reports InvokeRequired, so a job thread
            // that checks one of these before touching the form would do it on its own thread.
            foreach (Control control in new Control[] { folderTree, tempPathLabel, logLabel, speedLabel, StatusLabel, ProgressBar, IncludeHistoryCheckBox })
                _ = control.Handle;
        }

        /// <summary>
        /// The settings of a plain unregistered install: the trial mode is on, the silent edition
        /// is off, no search section is preset, and the log, report and template files live in
        /// the program's own folder.
        /// </summary>
        private void ConfigureFromRegistry()
        {
            // Every assignment in this method is a constant or the program's base directory;
            // nothing is read from the registry or from any file. Several of the fields it sets,
            // such as dialogTitle, outputFolder and currentSection, are not declared in this file.
            dialogTitle = "QuadeRio";
            // The output folder is the directory the program was started from, so the log, report
            // and template files sit next to the executable.
            outputFolder = AppDomain.CurrentDomain.BaseDirectory;
            alternatePrefix = string.Empty;
            showSecondMessage = true;
            // Setting isSilent to false here matches the summary's "silent edition is off". The
            // flags that follow clear any running export, search, retry or sign-in state.
            isSilent = false;
            hasSearchCompleted = false;
            currentSection = string.Empty;
            baseFileName = string.Empty;
            isLocalInstall = false;
            isRetryPending = false;
            isExportRunning = false;
            isSearchActive = false;
            isAuthFlowActive = false;
            isDefaultLanguage = true;
            authMethod = 0;
            registryKeyName = string.Empty;
            thirdKeyPath = string.Empty;
        }

        /// <summary>
        /// This places control inside parent at (x, y) with the given size, sets its text, adds it
        /// to parent's Controls and returns it with its own type, so each call site can both place
        /// a control and assign it in one line. Passing null for text leaves the control's default
        /// text untouched. For example, Put(sourceTabPage, new TextBox(), 150, 40, 80, 22, "993")
        /// yields an 80x22 port box at (150,40) that already reads 993.
        /// </summary>
        static T Put<T>(Control parent, T control, int x, int y, int width, int height, string text) where T : Control
        {
            control.SetBounds(x, y, width, height);
            if (text != null)
                control.Text = text;
            parent.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// The whole layout is built in code between SuspendLayout and ResumeLayout. ProductList,
        /// folderTree, LogoPicture and desktopNode share the same bounds, and controls added
        /// earlier sit above later ones, so which one is seen depends on visibility. On the job
        /// page, several groups share coordinates (for example, three labels at y 188), so the
        /// other files must show one group at a time. ItemList is added last and brought to the
        /// front. The batch, proxy and mailbox pages are built here but are not added to MainTabs.
        /// Both workers report to HandleWorkerCompleted, and PrepareSession runs before HandleLoad
        /// because it is subscribed first.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            SuspendLayout();
            Text = "QuadeRio";
            ClientSize = new Size(1000, 660);
            MinimumSize = new Size(1016, 698);
            StartPosition = FormStartPosition.CenterScreen;

            // Tool strip: navigation, exit, help and the product links.
            wizardToolStrip = new ToolStrip();
            BackButton = new ToolStripButton("< Back");
            NextButton = new ToolStripButton("Next >");
            ToolStripButton exitToolButton = new ToolStripButton("Exit");
            ToolStripButton supportToolButton = new ToolStripButton("Support");
            ToolStripButton buyToolButton = new ToolStripButton("Buy");
            ToolStripButton updateToolButton = new ToolStripButton("Updates");
            ToolStripButton registerToolButton = new ToolStripButton("Register");
            ToolStripButton guideToolButton = new ToolStripButton("User guide");
            wizardToolStrip.Items.AddRange(new ToolStripItem[] { BackButton, NextButton, new ToolStripSeparator(), guideToolButton, supportToolButton, buyToolButton, updateToolButton, registerToolButton, new ToolStripSeparator(), exitToolButton });
            BackButton.Click += ResetToResults;
            NextButton.Click += UpdateWizardPage;
            exitToolButton.Click += OnExitRequested;
            supportToolButton.Click += OpenDefaultLink;
            buyToolButton.Click += OpenBuyLink;
            updateToolButton.Click += OpenUpdateLink;
            registerToolButton.Click += LaunchInstaller;
            guideToolButton.Click += OpenUserGuide;

            // Left side: the source list over the folder tree (hiding the list shows the tree), and
            // the logo.
            ProductList = Put(this, new ObjectListView(), 8, 34, 330, 590, null);
            ProductList.View = View.Details;
            ProductList.FullRowSelect = true;
            ProductList.HideSelection = false;
            ProductList.MultiSelect = false;
            ProductList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            ProductList.Columns.Add("Mail source", 305);
            for (int i = 0; i < SourceCaptions.Length; i++)
                ProductList.Items.Add(new OLVListItem(SourceCaptions[i]));
            ProductList.SelectedIndexChanged += ShowSelectedStep;
            ProductList.MouseDown += OnListMouseDown;
            ProductList.MouseUp += OnListMouseUp;
            ProductList.KeyDown += HandleKeyDown;
            folderTree = Put(this, new TreeView(), 8, 34, 330, 590, null);
            folderTree.CheckBoxes = true;
            folderTree.DrawMode = TreeViewDrawMode.OwnerDrawText;
            folderTree.AfterCheck += OnFolderTreeAfterCheck;
            folderTree.DrawNode += OnTreeDrawNode;
            LogoPicture = Put(this, new PictureBox(), 8, 34, 330, 590, null);
            LogoPicture.Visible = false;
            LogoPicture.Click += OpenProjectWebsite;
            desktopNode = Put(this, new TreeView(), 8, 34, 330, 590, null);
            desktopNode.Visible = false;

            MainTabs = Put(this, new TabControl(), 346, 34, 646, 590, null);
            sourceTabPage = new TabPage("Source account");
            filterTabPage = new TabPage("Folders and filters");
            jobTabPage = new TabPage("Job");
            aboutTabPage = new TabPage("Batch accounts");
            dateTabPage = new TabPage("Proxy");
            gridTabPage = new TabPage("Mailboxes");
            MainTabs.TabPages.AddRange(new TabPage[] { sourceTabPage, filterTabPage, jobTabPage });
            MainTabs.SelectedIndexChanged += UpdatePanelVisibility;
            helpLinkLabel = Put(this, new LinkLabel(), 346, 628, 120, 20, "Support");
            helpLinkLabel.LinkClicked += OpenSupportLink;
            LinkLabel supportLinkLabel = Put(this, new LinkLabel(), 480, 628, 140, 20, "Support (no browser check)");
            supportLinkLabel.LinkClicked += OpenSupportLinkQuiet;
            LinkLabel contactLinkLabel = Put(this, new LinkLabel(), 640, 628, 120, 20, "Contact us");
            contactLinkLabel.LinkClicked += OpenContactLink;

            // Page 0: the source account.
            hostPromptLabel = Put(sourceTabPage, new Label(), 12, 14, 130, 20, "Server");
            hostTextBox = Put(sourceTabPage, new TextBox(), 150, 12, 300, 22, null);
            portPromptLabel = Put(sourceTabPage, new Label(), 12, 42, 130, 20, "Port");
            portTextBox = Put(sourceTabPage, new TextBox(), 150, 40, 80, 22, "993");
            Put(sourceTabPage, new Label(), 12, 70, 130, 20, "E-mail address");
            FilterTextBox = Put(sourceTabPage, new TextBox(), 150, 68, 300, 22, null);
            Put(sourceTabPage, new Label(), 12, 98, 130, 20, "Password");
            QueryTextBox = Put(sourceTabPage, new TextBox(), 150, 96, 300, 22, null);
            QueryTextBox.UseSystemPasswordChar = true;
            authGroupBox = Put(sourceTabPage, new GroupBox(), 12, 126, 600, 84, null);
            authGroupBox.Visible = false;
            domainLabel = Put(authGroupBox, new Label(), 10, 20, 580, 20, "Domain");
            passwordPromptLabel = Put(authGroupBox, new Label(), 10, 50, 126, 20, "User name");
            userNameTextBox = Put(authGroupBox, new TextBox(), 138, 48, 300, 22, null);
            groupExpandCheck = Put(sourceTabPage, new CheckBox(), 12, 216, 600, 22, "Sign in as admin and pick mailboxes");
            groupExpandCheck.Visible = false;
            groupExpandCheck.CheckedChanged += RefreshModeVisibility;
            backupCheckBox = Put(sourceTabPage, new CheckBox(), 12, 240, 600, 22, "Keep a backup copy");
            filterNoteLabel = Put(sourceTabPage, new Label(), 12, 264, 600, 20, null);
            filterNoteLabel.Visible = false;
            dateToLabel = Put(sourceTabPage, new Label(), 12, 286, 600, 20, null);
            dateToLabel.Visible = false;
            fileSizeLabel = Put(sourceTabPage, new Label(), 12, 308, 600, 20, null);
            filterCategoryLabel = Put(sourceTabPage, new Label(), 12, 330, 600, 20, null);
            filterCategoryLabel.Visible = false;
            advancedGroupBox = Put(sourceTabPage, new GroupBox(), 12, 354, 600, 76, "Options");
            BatchModeCheckBox = Put(advancedGroupBox, new CheckBox(), 10, 20, 580, 22, "Several accounts from a file (batch)");
            BatchModeCheckBox.CheckedChanged += ToggleBatchModeTab;
            AdvancedOptionsCheckBox = Put(advancedGroupBox, new CheckBox(), 10, 46, 580, 22, "Connect through a SOCKS proxy");
            AdvancedOptionsCheckBox.CheckedChanged += ToggleAdvancedOptionsTab;
            browseButton = Put(sourceTabPage, new Button(), 12, 440, 100, 28, "Sign in");
            browseButton.Click += ProcessCheckedItems;
            CancelButton = Put(sourceTabPage, new Button(), 120, 440, 100, 28, "Clear");
            CancelButton.Click += ConfirmAndClearForm;
            Button sourceHelpButton = Put(sourceTabPage, new Button(), 228, 440, 100, 28, "Help");
            sourceHelpButton.Click += OpenHelpTopic;
            StatusLabel = Put(sourceTabPage, new Label(), 12, 476, 600, 40, null);

            // Batch page: a file of account,password lines.
            Put(aboutTabPage, new Label(), 12, 14, 130, 20, "Accounts file");
            licenseTextBox = Put(aboutTabPage, new TextBox(), 150, 12, 360, 22, null);
            licenseTextBox.ReadOnly = true;
            Button importButton = Put(aboutTabPage, new Button(), 520, 10, 100, 26, "Import...");
            importButton.Click += ImportPairsFromFile;
            updateListView = Put(aboutTabPage, new ListView(), 12, 44, 610, 300, null);
            updateListView.View = View.Details;
            updateListView.CheckBoxes = true;
            updateListView.FullRowSelect = true;
            updateListView.Columns.Add("Account", 300);
            updateListView.Columns.Add("Password", 280);
            updateListView.ColumnClick += HandleColumnClick;
            autoUpdateCheckBox = Put(aboutTabPage, new CheckBox(), 12, 350, 200, 22, "Select all");
            autoUpdateCheckBox.CheckedChanged += ToggleAllItems;
            recipientGroupBox = Put(aboutTabPage, new GroupBox(), 12, 378, 610, 80, "Server and user name for every account");
            recipientGroupBox.Visible = false;
            ccTextBox = Put(recipientGroupBox, new TextBox(), 10, 22, 290, 22, null);
            recipientTextBox = Put(recipientGroupBox, new TextBox(), 310, 22, 290, 22, null);
            helpButton = Put(aboutTabPage, new Button(), 12, 470, 140, 28, "Sign in to checked");
            helpButton.Click += SubmitCheckedItems;
            Button batchBackButton = Put(aboutTabPage, new Button(), 160, 470, 100, 28, "Back");
            batchBackButton.Click += ShowFirstTab;

            // Proxy page.
            Put(dateTabPage, new Label(), 12, 14, 130, 20, "SOCKS proxy host");
            endDateTextBox = Put(dateTabPage, new TextBox(), 150, 12, 300, 22, null);
            Put(dateTabPage, new Label(), 12, 42, 130, 20, "SOCKS proxy port");
            startDateTextBox = Put(dateTabPage, new TextBox(), 150, 40, 80, 22, null);
            Button proxySaveButton = Put(dateTabPage, new Button(), 12, 76, 100, 28, "Save");
            proxySaveButton.Click += SaveTextInputs;
            Button proxyBackButton = Put(dateTabPage, new Button(), 120, 76, 100, 28, "Back");
            proxyBackButton.Click += ShowFirstTab;
            Button proxyHelpButton = Put(dateTabPage, new Button(), 228, 76, 100, 28, "Help");
            proxyHelpButton.Click += LaunchHelpPage;

            // Page 1: the folder loading status and the message filters.
            filterGroupBox = Put(filterTabPage, new GroupBox(), 12, 8, 610, 60, "Loading folders");
            filterGroupBox.Visible = false;
            filterLabel = Put(filterGroupBox, new Label(), 10, 24, 440, 20, null);
            exportButton = Put(filterGroupBox, new Button(), 500, 20, 100, 28, "Stop");
            exportButton.Visible = false;
            exportButton.Click += ConfirmCancelRunningLoad;
            IncludeHistoryCheckBox = Put(filterTabPage, new CheckBox(), 12, 76, 300, 22, "Filter the messages");
            IncludeHistoryCheckBox.CheckedChanged += SetDetailVisibility;
            filtersPanel = Put(filterTabPage, new Panel(), 12, 100, 610, 200, null);
            SubjectFilterCheckBox = Put(filtersPanel, new CheckBox(), 0, 4, 170, 22, "Subject contains");
            subjectTextBox = Put(filtersPanel, new TextBox(), 176, 4, 300, 22, null);
            filterSubjectLabel = Put(filtersPanel, new Label(), 484, 6, 120, 20, "text in subject");
            SenderFilterCheckBox = Put(filtersPanel, new CheckBox(), 0, 32, 170, 22, "Sender contains");
            SenderTextBox = Put(filtersPanel, new TextBox(), 176, 32, 300, 22, null);
            filterFromLabel = Put(filtersPanel, new Label(), 484, 34, 120, 20, "text in sender");
            RecipientFilterCheckBox = Put(filtersPanel, new CheckBox(), 0, 60, 170, 22, "Recipient contains");
            RecipientTextBox = Put(filtersPanel, new TextBox(), 176, 60, 300, 22, null);
            DateFilterCheckBox = Put(filtersPanel, new CheckBox(), 0, 88, 170, 22, "Date between");
            StartDatePicker = Put(filtersPanel, new DateTimePicker(), 176, 88, 140, 22, null);
            EndDatePicker = Put(filtersPanel, new DateTimePicker(), 336, 88, 140, 22, null);
            insertCheckBox = Put(filtersPanel, new CheckBox(), 0, 116, 170, 22, "Skip folders");
            insertTextBox = Put(filtersPanel, new TextBox(), 176, 116, 300, 22, null);
            insertButton = Put(filtersPanel, new Button(), 484, 114, 100, 26, "Help");
            insertButton.Click += LaunchExternalTool;
            IncludeRedirectsCheckBox = Put(filtersPanel, new CheckBox(), 0, 144, 170, 22, "Limit");
            MaxResultsTextBox = Put(filtersPanel, new TextBox(), 176, 144, 100, 22, null);
            headerNoteLabel = Put(filtersPanel, new Label(), 0, 172, 600, 20, "Folder names to skip are separated by commas.");
            ExtraOptionsCheckBox = Put(filterTabPage, new CheckBox(), 12, 306, 300, 22, "More options");
            ExtraOptionACheckBox = Put(filterTabPage, new CheckBox(), 32, 330, 300, 22, "Only junk folders");
            ArchiveCheckBox = Put(filterTabPage, new CheckBox(), 32, 354, 400, 22, "Headers only (no body, no attachments)");
            encryptCheckBox = Put(filterTabPage, new CheckBox(), 12, 380, 170, 22, "Password");
            priorityTextBox = Put(filterTabPage, new TextBox(), 188, 380, 200, 22, null);
            Button filterBackButton = Put(filterTabPage, new Button(), 12, 470, 100, 28, "Back");
            filterBackButton.Click += ResetSelectionState;
            Button filterNextButton = Put(filterTabPage, new Button(), 120, 470, 100, 28, "Next");
            filterNextButton.Click += SelectLastTab;
            Button filterHelpButton = Put(filterTabPage, new Button(), 228, 470, 100, 28, "Help");
            filterHelpButton.Click += LaunchHelpProcess;

            // Page 2: the job, its options, the target and the start button.
            ItemComboBox = Put(jobTabPage, new ComboBox(), 12, 10, 420, 22, null);
            ItemComboBox.Items.AddRange(JobCaptions);
            ItemComboBox.Click += SelectStartPageItem;
            ItemComboBox.KeyDown += SuppressKeyPress;
            logCountLabel = Put(jobTabPage, new Label(), 440, 12, 190, 20, "Pick the job");
            ItemList = new ObjectListView();
            ItemList.SetBounds(12, 34, 420, 300);
            ItemList.View = View.Details;
            ItemList.FullRowSelect = true;
            ItemList.HideSelection = false;
            ItemList.MultiSelect = false;
            ItemList.HeaderStyle = ColumnHeaderStyle.None;
            ItemList.Columns.Add("Job", 395);
            for (int i = 0; i < JobCaptions.Length; i++)
                ItemList.Items.Add(new OLVListItem(JobCaptions[i]));
            ItemList.Visible = false;
            ItemList.Click += HandleItemSelected;
            ItemList.MouseEnter += SetControlCapture;
            headerLabel = Put(jobTabPage, new Label(), 12, 38, 610, 20, null);
            footerLabel = Put(jobTabPage, new Label(), 12, 60, 610, 20, null);
            FormatLabel = Put(jobTabPage, new Label(), 12, 86, 130, 20, "File names");
            FormatComboBox = Put(jobTabPage, new ComboBox(), 150, 84, 280, 22, null);
            FormatComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            FormatComboBox.Items.AddRange(new object[] { "Subject, date", "Sender, subject, year-month-day", "Sender, subject, day-month-year", "Date, sender, subject", "Date, time, sender, subject", "Date and time", "Sender, date and time", "Month-day-year, subject, sender", "Year-month-day, sender, subject", "Yearmonthday, subject, sender", "Number" });
            FormatComboBox.SelectedIndexChanged += OnProviderChanged;
            autoSaveCheckBox = Put(jobTabPage, new CheckBox(), 12, 112, 250, 22, "Map standard folder names");
            autoSaveCheckBox.CheckedChanged += SetComboEnabled;
            presetComboBox = Put(jobTabPage, new ComboBox(), 270, 112, 160, 22, null);
            presetComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            presetComboBox.Items.AddRange(new object[] { "None", "Set 1", "Set 2", "Set 3", "Set 4", "Set 5", "Set 6", "Set 7", "Set 8" });
            presetComboBox.SelectedIndexChanged += CaptureSelectedIndex;
            appendSeparatorCheckBox = Put(jobTabPage, new CheckBox(), 12, 138, 250, 22, "Split the file at");
            signatureComboBox = Put(jobTabPage, new ComboBox(), 270, 138, 160, 22, null);
            signatureComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            signatureComboBox.Items.AddRange(new object[] { "2 GB", "5 GB", "10 GB", "20 GB" });
            SingleFileOptionCheckBox = Put(jobTabPage, new CheckBox(), 12, 164, 610, 22, null);
            extractCheckBox = Put(jobTabPage, new CheckBox(), 12, 164, 300, 22, "Only new addresses");
            bccPromptLabel = Put(jobTabPage, new Label(), 12, 188, 300, 20, "Fields to use");
            IncludeSenderCheck = Put(jobTabPage, new CheckBox(), 12, 210, 100, 22, "Sender");
            IncludeToCheck = Put(jobTabPage, new CheckBox(), 116, 210, 100, 22, "To");
            IncludeCcCheck = Put(jobTabPage, new CheckBox(), 220, 210, 100, 22, "Cc");
            IncludeSubjectCheck = Put(jobTabPage, new CheckBox(), 324, 210, 100, 22, "Subject");
            IncludeBodyCheck = Put(jobTabPage, new CheckBox(), 428, 210, 100, 22, "Body");
            IncludeAttachmentsCheck = Put(jobTabPage, new CheckBox(), 12, 234, 120, 22, "Attachments");
            IncludeDateCheck = Put(jobTabPage, new CheckBox(), 136, 234, 100, 22, "Date");
            deleteSourceCheckBox = Put(jobTabPage, new CheckBox(), 240, 234, 300, 22, "Delete the duplicates");
            encryptLabel = Put(jobTabPage, new Label(), 12, 188, 300, 20, "Attachments");
            ccCheckBox = Put(jobTabPage, new CheckBox(), 12, 210, 200, 22, "Only these file types");
            htmlBodyCheckBox = Put(jobTabPage, new CheckBox(), 220, 210, 200, 22, "Use the list below");
            bodyLabel = Put(jobTabPage, new Label(), 12, 236, 120, 20, "File types");
            bodyTextBox = Put(jobTabPage, new TextBox(), 136, 234, 300, 22, null);
            keepFolderStructureCheckBox = Put(jobTabPage, new CheckBox(), 12, 260, 300, 22, "Keep the folder structure");
            priorityCheckBox = Put(jobTabPage, new CheckBox(), 12, 284, 300, 22, "Also create the three sub-folders");
            DetailLabel4 = Put(jobTabPage, new Label(), 12, 188, 130, 20, "E-mail address");
            emailTextBox = Put(jobTabPage, new TextBox(), 150, 186, 280, 22, null);
            DetailLabel3 = Put(jobTabPage, new Label(), 12, 214, 130, 20, "Password");
            passwordTextBox = Put(jobTabPage, new TextBox(), 150, 212, 280, 22, null);
            passwordTextBox.UseSystemPasswordChar = true;
            DetailLabel2 = Put(jobTabPage, new Label(), 12, 240, 130, 20, "Server");
            serverTextBox = Put(jobTabPage, new TextBox(), 150, 238, 280, 22, null);
            DetailLabel1 = Put(jobTabPage, new Label(), 440, 240, 180, 20, "Port: see the source page");
            chilkatCheckBox = Put(jobTabPage, new CheckBox(), 12, 264, 300, 22, "Use the alternative IMAP client");
            deleteCheckBox = Put(jobTabPage, new CheckBox(), 12, 288, 300, 22, "Replace the earlier copy");
            PreviewCheckBox = Put(jobTabPage, new CheckBox(), 320, 264, 300, 22, "Preview first");
            publicFolderCheckBox = Put(jobTabPage, new CheckBox(), 320, 288, 300, 22, "Public folders");
            draftCheckBox = Put(jobTabPage, new CheckBox(), 320, 312, 300, 22, "Drafts");
            DateStampLabel = Put(jobTabPage, new Label(), 12, 312, 300, 20, null);
            OutputPathLabel = Put(jobTabPage, new Label(), 12, 336, 610, 20, null);
            PathLabel = Put(jobTabPage, new Label(), 12, 364, 130, 20, "Save to");
            pathTextBox = Put(jobTabPage, new TextBox(), 150, 362, 370, 22, null);
            BrowseButton = Put(jobTabPage, new Button(), 526, 360, 96, 26, "Browse...");
            BrowseButton.Click += BrowseSaveLocation;
            ActionButton = Put(jobTabPage, new Button(), 12, 396, 120, 30, "&Start");
            ActionButton.Click += OnStartButtonClick;
            Button jobBackButton = Put(jobTabPage, new Button(), 140, 396, 100, 30, "Back");
            jobBackButton.Click += RefreshOptionPanel;
            Button jobHelpButton = Put(jobTabPage, new Button(), 248, 396, 100, 30, "Help");
            jobHelpButton.Click += OpenSupportSite;
            ProgressBar = Put(jobTabPage, new System.Windows.Forms.ProgressBar(), 12, 436, 610, 20, null);
            ProgressBar.Visible = false;
            tempPathLabel = Put(jobTabPage, new Label(), 12, 460, 610, 20, null);
            logLabel = Put(jobTabPage, new Label(), 12, 482, 610, 20, null);
            speedLabel = Put(jobTabPage, new Label(), 12, 504, 610, 20, null);
            attachmentList = Put(jobTabPage, new ListView(), 12, 504, 300, 20, null);
            attachmentList.Visible = false;
            attachmentList.DoubleClick += SaveSelectedAttachment;
            jobTabPage.Controls.Add(ItemList);
            ItemList.BringToFront();

            // Mailbox grid page (inserted by UpdateSearchResults).
            gridGroupBox = Put(gridTabPage, new GroupBox(), 12, 8, 610, 60, null);
            settingsGrid = Put(gridTabPage, new DataGridView(), 12, 76, 610, 360, null);
            settingsGrid.AllowUserToAddRows = false;
            settingsGrid.Columns.Add("source", "Source");
            settingsGrid.Columns.Add("target", "Target");
            settingsGrid.Columns.Add("count", "Count");
            settingsGrid.CellClick += ShowGridContextMenu;
            gridContextMenu = new ContextMenuStrip(components);
            saveButton = Put(gridTabPage, new Button(), 12, 446, 100, 28, "Start");
            saveButton.Click += ValidateGridRows;
            Button gridBackButton = Put(gridTabPage, new Button(), 120, 446, 100, 28, "Back");
            gridBackButton.Click += ResetFormLayout;
            Button gridHelpButton = Put(gridTabPage, new Button(), 228, 446, 100, 28, "Help");
            gridHelpButton.Click += OpenHelpLink;
            Button gridGuideButton = Put(gridTabPage, new Button(), 336, 446, 100, 28, "Support");
            gridGuideButton.Click += OpenSupportPage;

            SaveDialog = new SaveFileDialog();
            saveDialog = new SaveFileDialog();
            archiveFolderDialog = new FolderBrowserDialog();
            settingsOpenDialog = new OpenFileDialog();
            exportWorker = new BackgroundWorker();
            exportWorker.DoWork += RunProviderOption;
            exportWorker.RunWorkerCompleted += HandleWorkerCompleted;
            loadWorker = new BackgroundWorker();
            loadWorker.DoWork += (sender, e) => FillTree();
            loadWorker.RunWorkerCompleted += HandleWorkerCompleted;

            Controls.Add(wizardToolStrip);
            Load += PrepareSession;
            Load += HandleLoad;
            Shown += OnFormShown;
            Resize += OnWizardResize;
            FormClosing += HandleFormClosing;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
