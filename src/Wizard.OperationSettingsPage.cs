/*
 * Reconfigures the wizard's settings page each time a row is picked in ItemList. It first hides
 * and unchecks every optional control, then uses the selected row index, stored in ProviderType,
 * to switch back on only what that operation needs. Four branches follow: index 0; a group of
 * account-based indices that ask for e-mail, password and sometimes server fields; index 13; and
 * all remaining indices, of which 15 searches the roaming application-data folder for a profile
 * folder. Each branch also seeds pathTextBox, defaultExportName and often SaveDialog with a
 * default output name built from a time stamp, and from baseFileName once hasSearchCompleted is
 * set. The result depends on state left by other handlers: accountsChosenFromDialog,
 * BatchModeCheckBox, groupExpandCheck, autoSaveCheckBox and authStage.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;
using BrightIdeasSoftware;
using App.Resources;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        private void HandleItemSelected(object sender, EventArgs e)
        {
            int index = this.ItemList.SelectedIndex;
            // SelectedIndex is -1 when no row is selected; returning here leaves the current
            // layout and ProviderType exactly as they were.
            if (index == -1)
                return;
            // From here down to the path field, every optional control is put back into a known
            // hidden or unchecked state, so options shown for the previous operation never carry
            // over; the branches below only switch on what they use.
            this.ActionButton.Text = StringTable.GetString(14905);
            this.deleteCheckBox.Visible = false;
            this.DateStampLabel.Visible = false;
            this.SingleFileOptionCheckBox.Visible = false;
            this.SingleFileOptionCheckBox.Text = StringTable.GetString(20691);
            this.appendSeparatorCheckBox.Visible = false;
            this.signatureComboBox.Visible = false;
            this.publicFolderCheckBox.Visible = false;
            this.draftCheckBox.Visible = false;
            // The grid tab is taken off the tab control on every selection, and nothing in this
            // method adds it back.
            this.MainTabs.TabPages.Remove(this.gridTabPage);
            // Unless groupExpandCheck is checked, the flag saying accounts were picked from the
            // dialog is cleared, so branches that test accountsChosenFromDialog treat the choice
            // as fresh; with the box checked, an earlier pick survives a change of operation.
            if (!this.groupExpandCheck.Checked)
            {
                this.accountsChosenFromDialog = false;
                this.SingleFileOptionCheckBox.Visible = false;
            }
            // Dropping credential2 keeps a credential entered for the previous operation from
            // being reused by the new one.
            this.credential2 = null;
            this.FormatComboBox.Visible = true;
            this.FormatLabel.Visible = true;
            // Preview is both unchecked and hidden; only a subset of the account group shows it
            // again, and it never starts checked.
            this.PreviewCheckBox.Checked = false;
            this.PreviewCheckBox.Visible = false;
            this.bccPromptLabel.Visible = false;
            this.extractCheckBox.Visible = false;
            this.IncludeSenderCheck.Visible = false;
            this.IncludeToCheck.Visible = false;
            this.IncludeCcCheck.Visible = false;
            this.IncludeSubjectCheck.Visible = false;
            this.IncludeBodyCheck.Visible = false;
            this.deleteSourceCheckBox.Visible = false;
            this.IncludeAttachmentsCheck.Visible = false;
            this.IncludeDateCheck.Visible = false;
            // Unchecking matters as well as hiding, because a hidden check box still reports its
            // Checked value to whatever reads it later; indices 22 and 24 check these boxes again
            // below.
            this.extractCheckBox.Checked = false;
            this.IncludeSenderCheck.Checked = false;
            this.IncludeToCheck.Checked = false;
            this.IncludeCcCheck.Checked = false;
            this.IncludeSubjectCheck.Checked = false;
            this.IncludeBodyCheck.Checked = false;
            this.deleteSourceCheckBox.Checked = false;
            this.IncludeAttachmentsCheck.Checked = false;
            this.IncludeDateCheck.Checked = false;
            this.encryptLabel.Visible = false;
            this.ccCheckBox.Visible = false;
            this.htmlBodyCheckBox.Visible = false;
            this.bodyTextBox.Visible = false;
            this.bodyLabel.Visible = false;
            this.keepFolderStructureCheckBox.Visible = false;
            this.priorityCheckBox.Visible = false;
            this.backupCheckBox.Visible = false;
            // Footer and header get their default texts back here because indices 18, 20 and 29
            // overwrite them.
            this.footerLabel.Text = StringTable.GetString(18096);
            this.headerLabel.Text = StringTable.GetString(18701);
            this.footerLabel.Visible = false;
            this.headerLabel.Visible = false;
            this.chilkatCheckBox.Visible = false;
            this.ItemList.Hide();
            this.ItemList.TabStop = true;
            // The chosen row's text is copied into ItemComboBox, so the combo shows the picked
            // operation while the list itself is hidden.
            OLVListItem olvListItem = this.ItemList.GetItem(index);
            this.ItemComboBox.Text = olvListItem.Text;
            // The path is cleared so that no branch can inherit the previous operation's path;
            // every branch writes it again, except index 15 when no profile is found.
            this.pathTextBox.Text = "";
            this.BrowseButton.Enabled = true;
            // The row index itself is the operation code, and every test below compares it with
            // fixed numbers, so reordering the rows of ItemList changes which layout each row
            // gets.
            this.ProviderType = index;
            // Index 0 writes to a local path: path field and browse shown, credential and server
            // fields hidden, format combo hidden, auto-save, separator and signature controls
            // offered.
            if (this.ProviderType == 0)
            {
                this.PathLabel.Visible = true;
                this.pathTextBox.Visible = true;
                this.BrowseButton.Visible = true;
                this.DetailLabel4.Visible = false;
                this.emailTextBox.Visible = false;
                this.DetailLabel3.Visible = false;
                this.passwordTextBox.Visible = false;
                this.DetailLabel2.Visible = false;
                this.DetailLabel1.Visible = false;
                this.serverTextBox.Visible = false;
                this.portTextBox.Visible = false;
                this.OutputPathLabel.Visible = false;
                this.chilkatCheckBox.Visible = false;
                this.autoSaveCheckBox.Visible = true;
                this.presetComboBox.Visible = true;
                this.autoSaveCheckBox.Enabled = true;
                // The preset combo is only usable while auto-save is checked; the account group
                // repeats the same rule.
                if (this.autoSaveCheckBox.Checked)
                    this.presetComboBox.Enabled = true;
                else
                    this.presetComboBox.Enabled = false;
                this.FormatComboBox.Visible = false;
                this.FormatLabel.Visible = false;
                this.FormatComboBox.Enabled = false;
                this.FormatLabel.Enabled = false;
                // The default folder is the Desktop, and the save dialog is pointed there so
                // browsing starts where the default path points.
                this.pathTextBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                this.SaveDialog.InitialDirectory = this.pathTextBox.Text;
                this.defaultExportName = StringTable.GetString(57207);
                this.appendSeparatorCheckBox.Visible = true;
                this.signatureComboBox.Visible = true;
                this.appendSeparatorCheckBox.Enabled = true;
                this.signatureComboBox.Enabled = true;
                // Three naming cases follow. Batch mode uses base plus stamp, leaves the dialog
                // filter unchanged and appends nothing after the name. A dialog pick of accounts
                // uses the stamp alone and shows the single-file option. Otherwise the batch name
                // is used, but with the 26821 filter and the trailing 40476 entry.
                if (this.BatchModeCheckBox.Checked)
                {
                    // The stamp is DateTime.Now formatted with pattern 9757. The base is
                    // baseFileName once hasSearchCompleted is true, otherwise entry 57220, with
                    // entry 9819 between base and stamp: for baseFileName "Inbox" the name is
                    // "Inbox", then the 9819 text, then the stamp.
                    string stamp = DateTime.Now.ToString(StringTable.GetString(9757));
                    string path = string.Empty;
                    if (this.hasSearchCompleted)
                        path = this.baseFileName + StringTable.GetString(9819) + stamp;
                    else
                        path = StringTable.GetString(57220) + stamp;
                    this.SaveDialog.FileName = path;
                    // SaveDialog.FileName holds only the name, while pathTextBox shows the folder,
                    // entry 9754 and the name joined into the full target.
                    this.pathTextBox.Text = this.pathTextBox.Text + StringTable.GetString(9754) + path;
                }
                else if (this.accountsChosenFromDialog)
                {
                    this.SingleFileOptionCheckBox.Visible = true;
                    this.FormatComboBox.Visible = false;
                    this.FormatLabel.Visible = false;
                    string stamp = DateTime.Now.ToString(StringTable.GetString(9757));
                    this.SaveDialog.FileName = stamp;
                    this.SaveDialog.Filter = StringTable.GetString(26821);
                    this.pathTextBox.Text = this.pathTextBox.Text + StringTable.GetString(9754) + stamp + StringTable.GetString(40476);
                }
                else
                {
                    string stamp = DateTime.Now.ToString(StringTable.GetString(9757));
                    string path = string.Empty;
                    if (this.hasSearchCompleted)
                        path = this.baseFileName + StringTable.GetString(9819) + stamp;
                    else
                        path = StringTable.GetString(57220) + stamp;
                    this.SaveDialog.FileName = path;
                    this.SaveDialog.Filter = StringTable.GetString(26821);
                    this.pathTextBox.Text = this.pathTextBox.Text + StringTable.GetString(9754) + path + StringTable.GetString(40476);
                }
                // Returning here keeps the shared code below from hiding the auto-save controls
                // this branch just enabled.
                return;
            }
            // Every other operation starts with auto-save hidden and disabled; only the account
            // group turns it back on.
            this.autoSaveCheckBox.Visible = false;
            this.presetComboBox.Visible = false;
            this.autoSaveCheckBox.Enabled = false;
            this.presetComboBox.Enabled = false;
            // This account group (18 to 21 and 25 to 32) asks for an e-mail address and usually a
            // password instead of a local path, with a delete option and date-stamp label shown
            // and the format combo hidden.
            if (this.ProviderType == 18 || this.ProviderType == 19 || this.ProviderType == 20 || this.ProviderType == 21 || this.ProviderType == 25 || this.ProviderType == 26 || this.ProviderType == 27 || this.ProviderType == 29 || this.ProviderType == 30 || this.ProviderType == 31 || this.ProviderType == 32 || this.ProviderType == 28)
            {
                this.deleteCheckBox.Visible = true;
                this.DateStampLabel.Visible = true;
                this.FormatComboBox.Visible = false;
                this.FormatLabel.Visible = false;
                // Each index gets its own caption for the e-mail field; 27 and 28 share entry
                // 57728. Indices 18, 20 and 29 also show header and footer labels with their own
                // footer text and the shared header entry 67920.
                if (this.ProviderType == 25)
                    this.DetailLabel4.Text = StringTable.GetString(21213);
                else if (this.ProviderType == 26)
                    this.DetailLabel4.Text = StringTable.GetString(57499);
                else if (this.ProviderType == 27)
                    this.DetailLabel4.Text = StringTable.GetString(57728);
                else if (this.ProviderType == 18)
                {
                    this.DetailLabel4.Text = StringTable.GetString(67871);
                    this.footerLabel.Visible = true;
                    this.headerLabel.Visible = true;
                    this.footerLabel.Text = StringTable.GetString(57786);
                    this.headerLabel.Visible = true;
                    this.headerLabel.Text = StringTable.GetString(67920);
                }
                else if (this.ProviderType == 29)
                {
                    this.DetailLabel4.Text = StringTable.GetString(68390);
                    this.footerLabel.Visible = true;
                    this.headerLabel.Visible = true;
                    this.footerLabel.Text = StringTable.GetString(68443);
                    this.headerLabel.Visible = true;
                    this.headerLabel.Text = StringTable.GetString(67920);
                }
                else if (this.ProviderType == 19)
                    this.DetailLabel4.Text = StringTable.GetString(68552);
                else if (this.ProviderType == 20)
                {
                    this.DetailLabel4.Text = StringTable.GetString(68591);
                    this.footerLabel.Visible = true;
                    this.headerLabel.Visible = true;
                    this.footerLabel.Text = StringTable.GetString(58197);
                    this.headerLabel.Visible = true;
                    this.headerLabel.Text = StringTable.GetString(67920);
                }
                else if (this.ProviderType == 21)
                    this.DetailLabel4.Text = StringTable.GetString(68638);
                else if (this.ProviderType == 30)
                    this.DetailLabel4.Text = StringTable.GetString(68685);
                else if (this.ProviderType == 31)
                    this.DetailLabel4.Text = StringTable.GetString(68730);
                else if (this.ProviderType == 32)
                    this.DetailLabel4.Text = StringTable.GetString(68767);
                else if (this.ProviderType == 28)
                    this.DetailLabel4.Text = StringTable.GetString(57728);
                // Preview and the bcc prompt appear only for 18, 20, 21 and 28 to 32, only in
                // batch mode or after a dialog pick of accounts, and never while authStage is 19.
                // For example, index 21 with batch mode off and no dialog pick keeps preview
                // hidden.
                if ((this.ProviderType == 18 || this.ProviderType == 20 || (this.ProviderType == 21 || this.ProviderType == 29) || this.ProviderType == 30 || this.ProviderType == 31 || this.ProviderType == 32 || this.ProviderType == 28) && (this.BatchModeCheckBox.Checked || this.accountsChosenFromDialog) && this.authStage != 19)
                {
                    this.PreviewCheckBox.Visible = true;
                    this.bccPromptLabel.Visible = true;
                }
                // For 25, 26 and 27, the public-folder box starts checked and draft unchecked, and
                // the single-file box is relabelled; its check is cleared unless accounts came
                // from the dialog, which keeps the user's earlier choice in that case.
                if (this.ProviderType == 25 || this.ProviderType == 26 || this.ProviderType == 27)
                {
                    this.publicFolderCheckBox.Visible = true;
                    this.draftCheckBox.Visible = true;
                    this.publicFolderCheckBox.Checked = true;
                    this.draftCheckBox.Checked = false;
                    this.SingleFileOptionCheckBox.Visible = true;
                    this.SingleFileOptionCheckBox.Text = StringTable.GetString(18450);
                    if (!this.accountsChosenFromDialog)
                        this.SingleFileOptionCheckBox.Checked = false;
                }
                this.autoSaveCheckBox.Visible = true;
                this.presetComboBox.Visible = true;
                this.autoSaveCheckBox.Enabled = true;
                if (this.autoSaveCheckBox.Checked)
                    this.presetComboBox.Enabled = true;
                else
                    this.presetComboBox.Enabled = false;
                this.defaultExportName = StringTable.GetString(56866);
                this.FormatComboBox.Visible = false;
                this.FormatLabel.Visible = false;
                this.FormatComboBox.Enabled = false;
                this.FormatLabel.Enabled = false;
                // The chilkat option is shown for every index in the group except 19, 25, 26 and
                // 27.
                if (this.ProviderType != 19 && this.ProviderType != 25 && (this.ProviderType != 26 && this.ProviderType != 27))
                    this.chilkatCheckBox.Visible = true;
                else
                    this.chilkatCheckBox.Visible = false;
                this.PathLabel.Visible = false;
                this.pathTextBox.Visible = false;
                this.BrowseButton.Visible = false;
                this.DetailLabel4.Visible = true;
                this.emailTextBox.Visible = true;
                // Index 25 asks only for the e-mail address; every other index in the group also
                // shows the password field.
                if (this.ProviderType == 25)
                {
                    this.DetailLabel3.Visible = false;
                    this.passwordTextBox.Visible = false;
                }
                else
                {
                    this.DetailLabel3.Visible = true;
                    this.passwordTextBox.Visible = true;
                }
                // The path field is hidden for this group, yet it still receives the bare time
                // stamp, so code reading pathTextBox later gets a stamp rather than an empty
                // string.
                string stampText = DateTime.Now.ToString(StringTable.GetString(9757));
                this.pathTextBox.Text = stampText;
                // 26 and 27 need only a server field, not a port, and return early so the hiding
                // code at the end of the block is skipped.
                if (this.ProviderType == 26 || this.ProviderType == 27)
                {
                    this.DetailLabel2.Visible = true;
                    this.DetailLabel2.Text = StringTable.GetString(57573);
                    this.serverTextBox.Visible = true;
                    this.DetailLabel1.Visible = false;
                    this.portTextBox.Visible = false;
                    return;
                }
                // Index 28 needs server, port and the output-path label, with its own caption for
                // the server field, and also returns early.
                if (this.ProviderType == 28)
                {
                    this.DetailLabel2.Text = StringTable.GetString(68808);
                    this.DetailLabel2.Visible = true;
                    this.DetailLabel1.Visible = true;
                    this.serverTextBox.Visible = true;
                    this.portTextBox.Visible = true;
                    this.OutputPathLabel.Visible = true;
                    return;
                }
                // The rest of the group uses no server settings, so those fields stay hidden.
                this.DetailLabel2.Visible = false;
                this.DetailLabel1.Visible = false;
                this.serverTextBox.Visible = false;
                this.portTextBox.Visible = false;
                this.OutputPathLabel.Visible = false;
            }
            else if (this.ProviderType == 13)
            {
                // Index 13 writes to a Desktop path like index 0 but offers no auto-save,
                // separator or signature controls; outside batch mode its stamp uses pattern
                // 48622, with filter 66724 and trailing entry 48516 instead of 9757, 26821 and
                // 40476.
                this.PathLabel.Visible = true;
                this.pathTextBox.Visible = true;
                this.BrowseButton.Visible = true;
                this.DetailLabel4.Visible = false;
                this.emailTextBox.Visible = false;
                this.DetailLabel3.Visible = false;
                this.passwordTextBox.Visible = false;
                this.DetailLabel2.Visible = false;
                this.DetailLabel1.Visible = false;
                this.serverTextBox.Visible = false;
                this.portTextBox.Visible = false;
                this.OutputPathLabel.Visible = false;
                this.chilkatCheckBox.Visible = false;
                this.FormatComboBox.Visible = false;
                this.FormatLabel.Visible = false;
                this.FormatComboBox.Enabled = false;
                this.FormatLabel.Enabled = false;
                this.pathTextBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                this.SaveDialog.InitialDirectory = this.pathTextBox.Text;
                this.defaultExportName = StringTable.GetString(57207);
                // Batch naming is identical to index 0: no filter change and nothing appended
                // after the name.
                if (this.BatchModeCheckBox.Checked)
                {
                    string stamp = DateTime.Now.ToString(StringTable.GetString(9757));
                    string path = string.Empty;
                    if (this.hasSearchCompleted)
                        path = this.baseFileName + StringTable.GetString(9819) + stamp;
                    else
                        path = StringTable.GetString(57220) + stamp;
                    this.SaveDialog.FileName = path;
                    this.pathTextBox.Text = this.pathTextBox.Text + StringTable.GetString(9754) + path;
                }
                else
                {
                    string stamp = DateTime.Now.ToString(StringTable.GetString(48622));
                    string path = string.Empty;
                    if (this.hasSearchCompleted)
                        path = this.baseFileName + StringTable.GetString(9819) + stamp;
                    else
                        path = StringTable.GetString(57220) + stamp;
                    this.SaveDialog.FileName = path;
                    this.SaveDialog.Filter = StringTable.GetString(66724);
                    this.pathTextBox.Text = this.pathTextBox.Text + StringTable.GetString(9754) + path + StringTable.GetString(48516);
                }
            }
            else
            {
                // Remaining indices start with a visible format combo and path field; the
                // sub-cases below hide what they do not use.
                this.FormatComboBox.Visible = true;
                this.FormatLabel.Visible = true;
                this.FormatComboBox.Enabled = true;
                this.FormatLabel.Enabled = true;
                this.PathLabel.Visible = true;
                this.pathTextBox.Visible = true;
                this.BrowseButton.Visible = true;
                this.DetailLabel4.Visible = false;
                this.emailTextBox.Visible = false;
                this.DetailLabel3.Visible = false;
                this.passwordTextBox.Visible = false;
                this.DetailLabel2.Visible = false;
                this.DetailLabel1.Visible = false;
                this.serverTextBox.Visible = false;
                this.portTextBox.Visible = false;
                this.OutputPathLabel.Visible = false;
                if (this.ProviderType == 15)
                {
                    // isPstLoaded is cleared first, so any failed lookup below leaves it false; it
                    // is set only when a profile folder is found.
                    this.isPstLoaded = false;
                    this.FormatComboBox.Visible = false;
                    this.FormatLabel.Visible = false;
                    this.FormatComboBox.Enabled = false;
                    this.FormatLabel.Enabled = false;
                    string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string profilesDir = appData + StringTable.GetString(68839);
                    // If the profiles folder is missing, a warning is shown and the path stays
                    // empty, as cleared earlier.
                    if (!Directory.Exists(profilesDir))
                    {
                        string warning = StringTable.GetString(68882);
                        MessageBox.Show(warning, this.dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        string profileName = string.Empty;
                        try
                        {
                            // The profile name is taken from the second line of a settings file
                            // under application data, with entry 69073 removed. Any exception,
                            // such as a missing file or ReadLine returning null so Replace throws,
                            // is swallowed and leaves profileName empty.
                            string settingsFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + StringTable.GetString(69022);
                            using (StreamReader streamReader = new StreamReader(settingsFile))
                            {
                                streamReader.ReadLine();
                                profileName = streamReader.ReadLine().Replace(StringTable.GetString(69073), "");
                            }
                        }
                        catch
                        {
                        }
                        // Like most non-local operations, this one uses export name 56866.
                        this.defaultExportName = StringTable.GetString(56866);
                        DirectoryInfo directoryInfo = new DirectoryInfo(profilesDir);
                        string profileDir = string.Empty;
                        // The named folder is used only if it exists and the name is non-empty;
                        // with an empty name the joined path points at the profiles folder itself,
                        // which exists, so the length test is what sends control to the scan. The
                        // scan takes the first subfolder, in enumeration order, whose name ends
                        // with entry 69108.
                        if (Directory.Exists(profilesDir + StringTable.GetString(9754) + profileName) && profileName.Length > 0)
                            profileDir = profilesDir + StringTable.GetString(9754) + profileName;
                        else
                        {
                            foreach (DirectoryInfo subfolder in directoryInfo.EnumerateDirectories())
                            {
                                if (subfolder.Name.EndsWith(StringTable.GetString(69108)))
                                {
                                    profileDir = subfolder.FullName;
                                    break;
                                }
                            }
                        }
                        // When a folder is found, stagingPath and the path box both get that
                        // folder joined with entry 69125; otherwise a second warning is shown and
                        // the path stays empty.
                        if (profileDir.Length > 0)
                        {
                            this.isPstLoaded = true;
                            string stagingFile = profileDir + StringTable.GetString(69125);
                            this.stagingPath = stagingFile;
                            this.pathTextBox.Text = this.stagingPath;
                        }
                        else
                        {
                            string warning = StringTable.GetString(69164);
                            MessageBox.Show(warning, this.dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                }
                else
                {
                    // These indices hide the format combo; some of them then add their own
                    // controls.
                    if (this.ProviderType == 4 || this.ProviderType == 12 || this.ProviderType == 14 || this.ProviderType == 16 || this.ProviderType == 17 || this.ProviderType == 22 || this.ProviderType == 23 || this.ProviderType == 24)
                    {
                        this.FormatComboBox.Visible = false;
                        this.FormatLabel.Visible = false;
                        this.FormatComboBox.Enabled = false;
                        this.FormatLabel.Enabled = false;
                        // Indices 14 and 16 show the single-file option, with a different caption
                        // for each, but only after accounts were picked from the dialog.
                        if ((this.ProviderType == 14 || this.ProviderType == 16) && this.accountsChosenFromDialog)
                        {
                            this.SingleFileOptionCheckBox.Visible = true;
                            if (this.ProviderType == 16)
                                this.SingleFileOptionCheckBox.Text = StringTable.GetString(56780);
                            else
                                this.SingleFileOptionCheckBox.Text = StringTable.GetString(56823);
                        }
                        else if (this.ProviderType == 22)
                        {
                            // Index 22 shows the extract option and five field boxes, all checked
                            // by default.
                            this.extractCheckBox.Visible = true;
                            this.IncludeSenderCheck.Visible = true;
                            this.IncludeToCheck.Visible = true;
                            this.IncludeCcCheck.Visible = true;
                            this.IncludeSubjectCheck.Visible = true;
                            this.IncludeBodyCheck.Visible = true;
                            this.extractCheckBox.Checked = true;
                            this.IncludeSenderCheck.Checked = true;
                            this.IncludeToCheck.Checked = true;
                            this.IncludeCcCheck.Checked = true;
                            this.IncludeSubjectCheck.Checked = true;
                            this.IncludeBodyCheck.Checked = true;
                        }
                        else if (this.ProviderType == 23)
                        {
                            // Index 23 relabels the cc box, shows a body editor with an HTML
                            // option, and checks keepFolderStructureCheckBox by default. encryptCheckBox and
                            // priorityTextBox are hidden here because the reset block does not
                            // touch them.
                            this.ccCheckBox.Text = StringTable.GetString(24020);
                            this.ccCheckBox.Visible = true;
                            this.htmlBodyCheckBox.Visible = true;
                            this.bodyTextBox.Visible = true;
                            this.bodyLabel.Visible = true;
                            this.keepFolderStructureCheckBox.Visible = true;
                            this.keepFolderStructureCheckBox.Checked = true;
                            this.encryptCheckBox.Visible = false;
                            this.priorityTextBox.Visible = false;
                        }
                        else if (this.ProviderType == 24)
                        {
                            // Index 24 shows every field box, checked except date, hides the path
                            // field and browse button, and gives the action button its own
                            // caption.
                            this.encryptLabel.Visible = true;
                            this.ccCheckBox.Text = StringTable.GetString(69332);
                            this.encryptLabel.Text = StringTable.GetString(69441);
                            this.extractCheckBox.Visible = true;
                            this.IncludeSenderCheck.Visible = true;
                            this.IncludeToCheck.Visible = true;
                            this.IncludeCcCheck.Visible = true;
                            this.IncludeSubjectCheck.Visible = true;
                            this.IncludeBodyCheck.Visible = true;
                            this.deleteSourceCheckBox.Visible = true;
                            this.IncludeAttachmentsCheck.Visible = true;
                            this.IncludeDateCheck.Visible = true;
                            this.IncludeSenderCheck.Checked = true;
                            this.IncludeToCheck.Checked = true;
                            this.IncludeCcCheck.Checked = true;
                            this.IncludeSubjectCheck.Checked = true;
                            this.IncludeBodyCheck.Checked = true;
                            this.deleteSourceCheckBox.Checked = true;
                            this.IncludeAttachmentsCheck.Checked = true;
                            this.IncludeDateCheck.Checked = false;
                            this.PathLabel.Visible = false;
                            this.pathTextBox.Visible = false;
                            this.BrowseButton.Visible = false;
                            this.ActionButton.Text = StringTable.GetString(3697);
                        }
                    }
                    else
                    {
                        // Every index not listed above picks an output format from the combo.
                        this.FormatComboBox.Visible = true;
                        this.FormatLabel.Visible = true;
                        this.FormatComboBox.Enabled = true;
                        this.FormatLabel.Enabled = true;
                    }
                    // Only index 33 shows the priority option.
                    if (this.ProviderType == 33)
                        this.priorityCheckBox.Visible = true;
                    // Default output for all these indices, including 24, whose path field is
                    // hidden. After a search it is Desktop, then entry 9754, baseFileName, entry
                    // 9819 and the stamp; before one it is Desktop, then entry 42619 and the
                    // stamp. SaveDialog is not touched, so it keeps whatever an earlier selection
                    // set.
                    string stamp = DateTime.Now.ToString(StringTable.GetString(9757));
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    string outputPath = this.hasSearchCompleted ? path + StringTable.GetString(9754) + this.baseFileName + StringTable.GetString(9819) + stamp : path + StringTable.GetString(42619) + stamp;
                    this.pathTextBox.Text = outputPath;
                    this.defaultExportName = StringTable.GetString(56866);
                }
            }
        }
    }
}
