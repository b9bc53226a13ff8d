/*
 * Turns progress codes from a background scan into changes on the wizard form, loads the component
 * licences, lays out the window on resize, and handles a request to quit. Each update method takes
 * one integer code. If it is called off the UI thread, it sends itself back through Invoke with
 * the same code and then acts on that code on the UI thread. UpdateSearchResults uses code 0 to
 * reset the results grid and code 1 to fill it, and it relies on folderNames2, archivedContacts
 * and skippedItems being filled before code 1 arrives. The other update methods only change labels
 * and the progress bar. OnExitRequested will not quit while scanThread is alive; otherwise it
 * asks, deletes the data folder and ends the process.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Reflection.Emit;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Mail;
using System.Net.Security;
using System.Linq;
using Aspose.Email;
using MailBee.ImapMail;
using System.Data;
using App.Resources;

namespace QuadeRio
{
    public partial class Wizard : System.Windows.Forms.Form
    {
        #region Methods
        /// <summary>
        /// function,which is called by the thread
        /// updates the progress bar and fills the results grid
        /// </summary>
        private void UpdateSearchResults(Int32 iProgMessageCount)
        {
            // Every failure is swallowed here, so a bad code or a missing control leaves the form
            // as it was and does not stop the worker thread.
            try
            {
                // All these controls belong to the same form, so checking folderTree is enough to
                // tell whether this call is on the UI thread.
                if (this.folderTree.InvokeRequired == false)
                {
                    // The bar and label are shown for every code, including 1 and -1, although
                    // code 1 hides them again further down once the grid is ready.
                    this.ProgressBar.Visible = true;
                    this.tempPathLabel.Visible = true;

                    // Zero and negative values are status codes, not progress, so only positive
                    // values move the bar; a value above the bar's Maximum throws and is swallowed
                    // by the outer catch.
                    if (iProgMessageCount > 0)
                        this.ProgressBar.Value = iProgMessageCount;

                    try
                    {
                        // Code 0 starts a new search: it clears the grid rows, the match list and
                        // the context menu so that entries from an earlier run are not mixed into
                        // this one.
                        if (iProgMessageCount == 0)
                        {
                            this.tempPathLabel.Visible = true; this.tempPathLabel.Text = "Checking Accounts...";
                            this.saveButton.Enabled = false;
                            this.settingsGrid.Rows.Clear();
                            this.messageSubjects.Clear();
                            this.gridContextMenu.Items.Clear();
                            this.gridTabPage.Text = "Remove Duplicates";
                            this.gridGroupBox.Text = "\r\nThe wizard shows duplicates in your selected accounts, to remove them select the accounts and delete them to recover space on your drive.\r\n";
                            // Only the column header and captions depend on ProviderType: 25 gets
                            // "Accounts", 26 and 27 get "Folders", and any other value switches
                            // the page to the dropped-accounts wording.
                            if (this.ProviderType == 25)
                                this.settingsGrid.Columns[1].HeaderText = "Accounts";
                            else if (this.ProviderType == 26 || this.ProviderType == 27)
                                this.settingsGrid.Columns[1].HeaderText = "Folders";
                            else
                            {
                                this.gridTabPage.Text = "Remove Dropped Accounts";
                                this.settingsGrid.Columns[1].HeaderText = "Folder Swap to Account";
                                this.gridGroupBox.Text = "\r\nThe wizard shows dropped accounts in your email service provider archive, to remove them select the accounts and delete them to recover space on your drive.\r\n";
                            }
                        }

                        else if (iProgMessageCount == 1)
                        {
                            // For ProviderType 25, 26 or 27 the account labels come from
                            // archivedContacts (through a picker dialog or built directly); for
                            // any other type they come from skippedItems in the else branch.
                            if (this.ProviderType == 25 || this.ProviderType == 26 || this.ProviderType == 27)
                            {
                                List<string> strAccountsSelected = new List<string>();
                                List<string> strUserNameSelected = new List<string>();

                                if (this.archivedContacts != null)
                                {
                                    // With 100 or more contacts the user picks accounts in a
                                    // dialog instead of getting a menu entry for every contact.
                                    if (this.archivedContacts.Length >= 100)
                                    {
                                        SearchMails FromBoxAccountCheckerObj = new SearchMails(this.archivedContacts, this.ProviderType, true);
                                        try
                                        {
                                            // The caption and index are set in their own try, so
                                            // if setting them fails the dialog still opens with
                                            // its defaults.
                                            FromBoxAccountCheckerObj.strMessageBoxCaption = this.dialogTitle;
                                            FromBoxAccountCheckerObj.iListViewSelectedIndex = this.ProviderType;
                                        }
                                        catch { }

                                        // ShowDialog blocks until the picker closes; after that
                                        // its result is read only from iButtonPressed, and the
                                        // DialogResult is not used.
                                        DialogResult result = FromBoxAccountCheckerObj.ShowDialog();

                                        // Selections are taken only when iButtonPressed is 2; any
                                        // other value leaves messageSubjects empty, and the
                                        // fallback below then lists every contact.
                                        if (FromBoxAccountCheckerObj.iButtonPressed == 2)
                                        {
                                            strUserNameSelected = FromBoxAccountCheckerObj.strUserName;
                                            strAccountsSelected = FromBoxAccountCheckerObj.strAccountsSelected;

                                            // strUserName and strAccountsSelected are read as
                                            // parallel lists by the same index; if
                                            // strAccountsSelected is shorter, the index throws,
                                            // that entry is skipped, and the loop goes on.
                                            for (int i = 0; i < strUserNameSelected.Count; i++)
                                            {
                                                try
                                                {
                                                    string SelectedFromBoxName = strAccountsSelected[i];
                                                    string SelectedFromBoxEmailID = strUserNameSelected[i];
                                                    // The count is always written as 0 here. Example:
                                                    // user name "x@y" and account "Sales" give "x@y  <:>
                                                    // Sales <:>   (0) Mails.".
                                                    string accountLabel = SelectedFromBoxEmailID + "  " + "<:>" + " " + SelectedFromBoxName + " " + "<:>" + "  " + " (" + 0 + ") Mails.";
                                                    this.messageSubjects.Add(accountLabel);
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                }

                                // This fallback runs when the picker was not shown, was dismissed,
                                // or returned nothing, so every contact (if any) becomes a candidate label.
                                if (this.messageSubjects.Count == 0 && this.archivedContacts != null)
                                {
                                    for (int p = 0; p < this.archivedContacts.Length; p++)
                                    {
                                        try
                                        {
                                            // Takes the contact's first address; a contact with no
                                            // addresses throws on the index and is skipped by the
                                            // catch.
                                            string contactAddress = ((Aspose.Email.MailAddress)(this.archivedContacts[p].EmailAddresses[0])).Address;
                                            // An address that begins with "CN=" (any case) is
                                            // swapped for the contact's second address when there
                                            // is one; otherwise the CN= value is kept.
                                            if (contactAddress.IndexOf(@"CN=", 0, System.StringComparison.OrdinalIgnoreCase) == 0)
                                            {
                                                if (this.archivedContacts[p].EmailAddresses.Count > 1)
                                                {
                                                    contactAddress = ((Aspose.Email.MailAddress)(this.archivedContacts[p].EmailAddresses[1])).Address;
                                                }
                                            }

                                            ListViewItem item = new ListViewItem();
                                            // Only the text before the first comma is used, so
                                            // "x@y,more" becomes "x@y"; a value with no comma is
                                            // kept whole.
                                            string[] words = contactAddress.Split(',');
                                            // Here the display name comes before the address.
                                            // Example: "Sales" with "x@y" gives "Sales  <:> x@y
                                            // <:>   (0) Mails.".
                                            string accountLabel = this.archivedContacts[p].DisplayName + "  " + "<:>" + " " + words[0] + " " + "<:>" + "  " + " (" + 0 + ") Mails.";
                                            this.messageSubjects.Add(accountLabel);
                                        }

                                        catch
                                        {

                                        }
                                    }
                                }
                                // The page is removed and then inserted again so that it lands at
                                // index 3, or index 4 when batch mode adds an extra page before
                                // it.
                                this.MainTabs.TabPages.Remove(gridTabPage);

                                if (this.BatchModeCheckBox.Checked)
                                    this.MainTabs.TabPages.Insert(4, gridTabPage);
                                else
                                    this.MainTabs.TabPages.Insert(3, gridTabPage);

                                // The progress UI is hidden once the grid is ready, which undoes
                                // the show at the top of this method.
                                this.tempPathLabel.Visible = false;
                                this.tempPathLabel.Text = "";
                                this.ProgressBar.Visible = false;


                                // Selects the page that was just inserted; this index must stay
                                // equal to the Insert index above.
                                if (this.BatchModeCheckBox.Checked)
                                    this.MainTabs.SelectedIndex = 4;
                                else
                                    this.MainTabs.SelectedIndex = 3;

                                this.saveButton.Enabled = true;

                                // Makes one row for each folder, with the placeholder string 10869
                                // that ValidateGridRows looks for and a count of "0". Rows are addressed by i, so this
                                // relies on code 0 having cleared the grid first.
                                for (int i = 0; i < this.folderNames2.Count; i++)
                                {
                                    try
                                    {
                                        this.settingsGrid.Rows.Add();
                                        this.settingsGrid.Rows[i].Cells[0].Value = this.folderNames2[i];
                                        this.settingsGrid.Rows[i].Cells[1].Value = StringTable.GetString(10869);
                                        this.settingsGrid.Rows[i].Cells[2].Value = "0";
                                    }
                                    catch
                                    {

                                    }
                                }

                                // This condition repeats the outer one, so inside this branch it
                                // is always true.
                                if (this.ProviderType == 25 || this.ProviderType == 26 || this.ProviderType == 27)
                                {
                                    ToolStripMenuItem menuItem = null;
                                    for (int i = 0; i < this.messageSubjects.Count; i++)
                                    {
                                        try
                                        {
                                            // Each candidate label becomes a context-menu item,
                                            // and every item uses the same click handler, which
                                            // receives the clicked item as sender.
                                            menuItem = ((ToolStripMenuItem)(this.gridContextMenu.Items.Add(this.messageSubjects[i])));
                                            menuItem.Click += new System.EventHandler(this.OnToolStripItemClicked);
                                        }
                                        catch
                                        {

                                        }
                                    }

                                    // Compares each folder name with every candidate label. A
                                    // later match overwrites an earlier one in the same row, so
                                    // the last matching label in messageSubjects wins.
                                    for (int i = 0; i < this.folderNames2.Count; i++) //Loop through each folder/account extracted
                                    {
                                        try
                                        {
                                            string folderName = this.folderNames2[i];
                                            for (int j = 0; j < this.messageSubjects.Count; j++) //Loop through the selected usernames(with email address)
                                            {
                                                try
                                                {
                                                    string candidateLabel = this.messageSubjects[j];

                                                    // A case-sensitive substring check is tried first,
                                                    // then a case-insensitive one; the first test that
                                                    // succeeds sets the cell.
                                                    if (candidateLabel.Contains(folderName))
                                                        this.settingsGrid.Rows[i].Cells[1].Value = candidateLabel;
                                                    else if (candidateLabel.IndexOf(folderName, 0, System.StringComparison.OrdinalIgnoreCase) != -1)
                                                        this.settingsGrid.Rows[i].Cells[1].Value = candidateLabel;
                                                    else
                                                    {

                                                        // If neither check matches and the folder name has a
                                                        // dot, only the text before the first dot is
                                                        // compared. For example "sales.pst" is tried as
                                                        // "sales" against the label.
                                                        int dotIndex = folderName.IndexOf('.');
                                                        if (dotIndex != -1)
                                                        {
                                                            folderName = folderName.Substring(0, dotIndex); //Only anchor text

                                                            if (candidateLabel.Contains(folderName))
                                                                this.settingsGrid.Rows[i].Cells[1].Value = candidateLabel;
                                                            else if (candidateLabel.IndexOf(folderName, 0, System.StringComparison.OrdinalIgnoreCase) != -1)
                                                                this.settingsGrid.Rows[i].Cells[1].Value = candidateLabel;
                                                        }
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
                                }
                            }

                            else
                            {
                                // Other provider types build the same page and grid, but take
                                // their menu entries and matches from skippedItems instead of
                                // messageSubjects.
                                this.MainTabs.TabPages.Remove(gridTabPage);

                                if (this.BatchModeCheckBox.Checked)
                                    this.MainTabs.TabPages.Insert(4, gridTabPage);
                                else
                                    this.MainTabs.TabPages.Insert(3, gridTabPage);

                                // Hides the progress UI in the same way as the account branch, so
                                // both branches leave the form in the same state.
                                this.tempPathLabel.Visible = false;
                                this.tempPathLabel.Text = "";
                                this.ProgressBar.Visible = false;


                                // The selected index has to match the insert position chosen just
                                // above.
                                if (this.BatchModeCheckBox.Checked)
                                    this.MainTabs.SelectedIndex = 4;
                                else
                                    this.MainTabs.SelectedIndex = 3;

                                // Saving is allowed again only after the grid is filled; code 0
                                // turned it off.
                                this.saveButton.Enabled = true;

                                // Row filling is the same as in the account branch: one
                                // placeholder row for each folder, addressed by i.
                                for (int i = 0; i < this.folderNames2.Count; i++)
                                {
                                    try
                                    {
                                        this.settingsGrid.Rows.Add();
                                        this.settingsGrid.Rows[i].Cells[0].Value = this.folderNames2[i];
                                        this.settingsGrid.Rows[i].Cells[1].Value = StringTable.GetString(10869);
                                        this.settingsGrid.Rows[i].Cells[2].Value = "0";
                                    }
                                    catch
                                    {

                                    }
                                }


                                // Each skipped item becomes a context-menu entry wired to the same
                                // click handler as the account entries.
                                ToolStripMenuItem menuItem = null;
                                for (int i = 0; i < this.skippedItems.Count; i++)
                                {
                                    try
                                    {
                                        menuItem = ((ToolStripMenuItem)(this.gridContextMenu.Items.Add(this.skippedItems[i])));
                                        menuItem.Click += new System.EventHandler(this.OnToolStripItemClicked);
                                    }
                                    catch
                                    {

                                    }
                                }

                                // Matching follows the same rules as the account branch: exact
                                // substring, then case-insensitive, then the part before the first
                                // dot; the last match wins.
                                for (int i = 0; i < this.folderNames2.Count; i++) //Loop through each folder/account extracted
                                {
                                    try
                                    {
                                        string folderName = this.folderNames2[i];
                                        for (int j = 0; j < this.skippedItems.Count; j++)
                                        {
                                            try
                                            {
                                                // Each skippedItems string is used directly as the
                                                // cell value, with no count suffix added.
                                                string candidateLabel = this.skippedItems[j];

                                                // The exact check runs before the case-insensitive
                                                // one; both write the same label, so the order only
                                                // decides which test succeeds first.
                                                if (candidateLabel.Contains(folderName))
                                                    this.settingsGrid.Rows[i].Cells[1].Value = candidateLabel;
                                                else if (candidateLabel.IndexOf(folderName, 0, System.StringComparison.OrdinalIgnoreCase) != -1)
                                                    this.settingsGrid.Rows[i].Cells[1].Value = candidateLabel;
                                                else
                                                {

                                                    // Only the text before the first dot is compared, in
                                                    // the same way as the account branch, for folder
                                                    // names such as "name.ext".
                                                    int dotIndex = folderName.IndexOf('.');
                                                    if (dotIndex != -1)
                                                    {
                                                        folderName = folderName.Substring(0, dotIndex); //Only anchor text

                                                        if (candidateLabel.Contains(folderName))
                                                            this.settingsGrid.Rows[i].Cells[1].Value = candidateLabel;
                                                        else if (candidateLabel.IndexOf(folderName, 0, System.StringComparison.OrdinalIgnoreCase) != -1)
                                                            this.settingsGrid.Rows[i].Cells[1].Value = candidateLabel;
                                                    }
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
                            }
                        }

                        else if (iProgMessageCount == -1)
                        {
                            // Code -1 only changes the label text; the grid and the progress bar
                            // are not touched.
                            this.tempPathLabel.Visible = true;
                            this.tempPathLabel.Text = "Finished Checking Accounts...";
                        }
                    }
                    catch
                    {

                    }
                }
                else
                {
                    // Invoke is synchronous, so the worker thread waits here until the UI thread
                    // has finished this same update.
                    this.Invoke(new SearchUpdateHandler(this.UpdateSearchResults), iProgMessageCount);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// function,which is called by the thread
        /// updates the progress bar and its label
        /// </summary>
        private void UpdateProgressStatus(Int32 iProgMessageCount)
        {
            // The bar update and the label update are in separate try blocks, so an out-of-range
            // bar value does not stop the label text below from being set.
            try
            {
                // Any control on this form answers InvokeRequired for the UI thread; folderTree is
                // used as the probe.
                if (this.folderTree.InvokeRequired == false)
                {
                    this.ProgressBar.Visible = true;
                    this.tempPathLabel.Visible = true;

                    // Only positive codes are progress values; 0 and negative codes carry status
                    // only.
                    if (iProgMessageCount > 0)
                        this.ProgressBar.Value = iProgMessageCount;
                }
                else
                {
                    // Re-runs the whole method on the UI thread, where both blocks then run.
                    this.Invoke(new ProgressUpdateHandler(this.UpdateProgressStatus), iProgMessageCount);
                }
            }
            catch
            {

            }

            // Chooses the label text from the code: -1, 0 and -3 are fixed messages, 1 and other
            // positive values make a count message, and -2 leaves the label unchanged.
            try
            {
                // Checks the thread again for the label, so the label text is always set on the UI
                // thread.
                if (this.tempPathLabel.InvokeRequired)
                {
                    this.Invoke(new ProgressUpdateHandler(this.UpdateProgressStatus), iProgMessageCount);
                }
                else if (iProgMessageCount == -1)
                {
                    this.tempPathLabel.Visible = true;
                    this.tempPathLabel.Text = StringTable.Get(10889);
                }
                else if (iProgMessageCount == 0)
                {
                    this.tempPathLabel.Visible = true;
                    this.tempPathLabel.Text = StringTable.Get(10994);
                }
                else if (iProgMessageCount == -3)
                {
                    this.tempPathLabel.Visible = true;
                    // Code -3 adds statusMessage in front of the two table strings, with no
                    // number.
                    this.tempPathLabel.Text = this.statusMessage + StringTable.Get(11041) + StringTable.Get(10994);
                }
                else if (iProgMessageCount == 1)
                {
                    this.tempPathLabel.Visible = true;
                    string strExtraText = string.Empty;
                    // Code 1 uses string 11048 after the number and larger counts use 11075, so a
                    // count of one can have its own wording.
                    strExtraText = strExtraText + this.statusMessage + StringTable.Get(11041) + iProgMessageCount.ToString() + StringTable.Get(11048);
                    this.tempPathLabel.Text = strExtraText;
                }
                else if (iProgMessageCount != -2)
                {
                    this.tempPathLabel.Visible = true;
                    string strExtraText = string.Empty;
                    // Example: with code 7, the text is statusMessage, then string 11041, then
                    // "7", then string 11075.
                    strExtraText = strExtraText + this.statusMessage + StringTable.Get(11041) + iProgMessageCount.ToString() + StringTable.Get(11075);
                    this.tempPathLabel.Text = strExtraText;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// function,which is called by the thread
        /// updates the duplicates count label
        /// </summary>
        private void UpdateCountLabel(Int32 iProgMessageCount)
        {
            // Sets or hides the duplicate-count label; the text depends on ProviderType and on the
            // count.
            try
            {
                if (this.logLabel.InvokeRequired)
                {
                    // Passes the call to the UI thread and waits for it to finish before the
                    // worker thread goes on.
                    this.Invoke(new CountUpdateHandler(this.UpdateCountLabel), iProgMessageCount);
                }
                else if (iProgMessageCount == 0)
                {
                    // A count of 0 hides the label instead of showing a zero count.
                    this.logLabel.Visible = false;
                }
                else if (iProgMessageCount == 1)
                {

                    this.logLabel.Visible = true;
                    string strExtraText = string.Empty;

                    // For a count of 1, ProviderType 23 gets the whole-mailbox wording, 24 gets
                    // the selected-folders wording, and any other type gets a general English
                    // wording.
                    switch (this.ProviderType)
                    {
                        case 23:
                            strExtraText = "No. of Duplicates(in whole mailbox) till now are " + iProgMessageCount.ToString();
                            break;

                        case 24:
                            strExtraText = "No. of Duplicates(in selected folders) till now are " + iProgMessageCount.ToString();

                            break;

                        default:
                            strExtraText = "No. of Duplicates till now are " + iProgMessageCount.ToString();
                            break;
                    }

                    this.logLabel.Text = strExtraText;
                }
                else if (iProgMessageCount != -2)
                {
                    this.logLabel.Visible = true;
                    string strExtraText = string.Empty;
                    if (this.ProviderType == 23)
                        strExtraText = "No. of Duplicates(in whole mailbox) till now are " + iProgMessageCount.ToString();
                    else if (this.ProviderType == 24)
                        strExtraText = "No. of Duplicates(in selected folders) till now are " + iProgMessageCount.ToString();
                    else
                        strExtraText = StringTable.Get(11233) + iProgMessageCount.ToString();


                    // A count of -2 never reaches this line, so -2 leaves the label text and its
                    // visibility unchanged.
                    this.logLabel.Text = strExtraText;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// function,which is called by the thread
        /// updates the progress message label
        /// </summary>
        private void UpdateProgressMessage(Int32 iProgMessageCount)
        {
            // Codes -1 and -2 mean the scan has reached an end state: they hide the progress bar
            // and show a fixed message.
            try
            {
                // The first block handles the progress bar; the second block below sets the label
                // for the remaining codes.
                if (this.folderTree.InvokeRequired == false)
                {
                    // Code -1 shows string 11276 and hides the bar.
                    if (iProgMessageCount == -1)
                    {
                        this.tempPathLabel.Visible = true;
                        this.tempPathLabel.Text = StringTable.Get(11276);
                        this.ProgressBar.Visible = false;
                    }
                    else if (iProgMessageCount == -2)
                    {
                        // Code -2 shows string 11355 and hides the bar.
                        this.tempPathLabel.Visible = true;
                        this.tempPathLabel.Text = StringTable.Get(11355);
                        this.ProgressBar.Visible = false;
                    }
                    else
                    {
                        // Any other code keeps the bar visible; only positive codes move it.
                        this.ProgressBar.Visible = true;
                        this.tempPathLabel.Visible = true;

                        if (iProgMessageCount > 0)
                            this.ProgressBar.Value = iProgMessageCount;
                    }
                }
                else
                {
                    // Passes the call to the UI thread, where both blocks of this method then run.
                    this.Invoke(new MessageUpdateHandler(this.UpdateProgressMessage), iProgMessageCount);
                }
            }
            catch
            {

            }

            try
            {
                // The -1 and -2 cases are repeated here, so the label and bar end in the same
                // state even when the first block failed.
                if (this.tempPathLabel.InvokeRequired)
                {
                    this.Invoke(new MessageUpdateHandler(this.UpdateProgressMessage), iProgMessageCount);
                }
                else if (iProgMessageCount == -1)
                {
                    this.tempPathLabel.Visible = true;
                    this.tempPathLabel.Text = StringTable.Get(11276);
                    this.ProgressBar.Visible = false;
                }
                else if (iProgMessageCount == -2)
                {
                    this.tempPathLabel.Visible = true;
                    this.tempPathLabel.Text = StringTable.Get(11355);
                    this.ProgressBar.Visible = false;
                }
                else if (iProgMessageCount == 0)
                {
                    this.tempPathLabel.Visible = true;
                    // Code 0 shows a fixed starting message (string 11430).
                    this.tempPathLabel.Text = StringTable.Get(11430);
                }
                else if (iProgMessageCount == 1)
                {
                    this.tempPathLabel.Visible = true;
                    string strExtraText = string.Empty;
                    // Code 1 joins two table strings and shows no number.
                    strExtraText = strExtraText + StringTable.Get(11479) + StringTable.Get(11526);
                    this.tempPathLabel.Text = strExtraText;
                }
                else if (iProgMessageCount > 1)
                {
                    this.tempPathLabel.Visible = true;
                    string strExtraText = string.Empty;
                    // Larger counts are placed between two table strings. Example: 12 gives string
                    // 11541, then "12", then string 11590.
                    strExtraText = strExtraText + StringTable.Get(11541) + iProgMessageCount.ToString() + StringTable.Get(11590);
                    this.tempPathLabel.Text = strExtraText;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// function,which is called by the thread
        /// updates the status label
        /// </summary>
        private void SetStatusText(string strFooterLabelText)
        {
            // Sets the footer text from any thread; the text is shown as given, with no code
            // mapping.
            try
            {
                if (this.logLabel.InvokeRequired == true)
                {
                    // Runs again on the UI thread with the same string and waits for it to finish.
                    this.Invoke(new StatusTextHandler(this.SetStatusText), strFooterLabelText);
                }
                else
                {
                    // The label is set to hidden and then to visible, so it always ends up shown
                    // with the new text even if UpdateCountLabel had hidden it.
                    this.logLabel.Visible = false;
                    this.logLabel.Visible = true;
                    this.logLabel.Text = strFooterLabelText;
                }
            }
            catch
            {

            }
        }

        #endregion
        #region License
        /// <summary>
        /// Each licence is loaded in its own try block, so a failure with one component does not
        /// stop the others from being loaded.
        /// </summary>
        private void ApplyLicenses()
        {
            // The licence text is stored as Base64. It is decoded to UTF-8 text, turned back into
            // bytes, and passed to SetLicense as a stream.
            try //Aspose Email License

            {
                string b64 = "ASPOSE_LICENSE_BASE64";
                string b64Decoded = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(b64));
                byte[] byteArray = Encoding.UTF8.GetBytes(b64Decoded);
                // The stream is created here and not disposed in this method.
                MemoryStream stream = new MemoryStream(byteArray);
                Aspose.Email.License license = new Aspose.Email.License();
                license.SetLicense(stream);
            }
            catch
            {

            }

            // The MailBee key is set as a global value for the process, so this has to run before
            // any MailBee object is used.
            try //MailBee License
            {
                MailBee.Global.LicenseKey = "MAILBEE_LICENSE_KEY";

            }
            catch
            {

            }

            // Loaded the same way as the Email licence: Base64 decoded to text, then bytes, then a
            // stream passed to SetLicense.
            try //Words License
            {
                string b64 = "ASPOSE_LICENSE_BASE64";
                string b64Decoded = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(b64));
                byte[] byteArray = Encoding.UTF8.GetBytes(b64Decoded);
                MemoryStream stream = new MemoryStream(byteArray);
                Aspose.Words.License license = new Aspose.Words.License();
                license.SetLicense(stream);
            }
            catch (Exception)
            {

            }

            // Sets the waiting message whether or not any licence loaded, because every failure
            // above is swallowed.
            this.selectedFileName = "Please wait patiently while we process the mailbox...";
        }

        /// <summary>
        /// Resize handler
        /// lays out the tabs and the logo for the window state
        /// </summary>
        private void OnWizardResize(object sender, System.EventArgs e)
        {
            // Maximized and minimized both use this branch: taller tabs, and the help link moved
            // further right.
            if (this.WindowState != FormWindowState.Normal)
            {
                this.MainTabs.Size = new Size(269, 520);
                this.helpLinkLabel.Location = new System.Drawing.Point(1200, 24);
            }

            else
            {
                // On return to Normal the window is centred again and the tabs are put back to
                // their normal height and position.
                this.CenterToScreen();
                this.MainTabs.Size = new Size(269, 280);
                // The tab location is set only in the Normal branch; the other branch keeps
                // whatever location the tabs already had.
                this.MainTabs.Location = new System.Drawing.Point(0, 110);
                this.helpLinkLabel.Location = new System.Drawing.Point(650, 24);
            }

        }

        #endregion

        /// <summary>
        /// Standard form disposal: designer components are released only on an explicit Dispose and
        /// not during finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Methods

        /// <summary>
        /// Asks the user to confirm exiting the wizard.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnExitRequested(object sender, EventArgs e)
        {
            // Outer catch: any failure while handling a quit request leaves the app running
            // instead of crashing it.
            try
            {
                // scanRunning records that a running scan was found; in that case the quit
                // question is skipped and the app keeps running.
                bool scanRunning = false;
                if (this.scanThread != null)
                {
                    try
                    {
                        // A running scan thread keeps running while the warning is shown; the
                        // user cannot quit while a scan is running.
                        if (this.scanThread.IsAlive)
                        {
                            scanRunning = true;
                            MessageBox.Show(@"The app is currently processing your request, Please wait for it to finish before closing down the app.", dialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                    catch
                    {
                        // If the warning throws, the code goes on as if nothing was running and
                        // asks the quit question.
                        scanRunning = false;

                    }
                }

                // The quit question is asked only when no scan is running, or when the warning
                // could not be shown.
                if (!scanRunning)
                {
                    string question = "Are you sure you want to cancel the email duplicates utility?";
                    string caption = dialogTitle;
                    MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                    DialogResult result = MessageBox.Show(question, caption, buttons, MessageBoxIcon.Question);
                    // Only a Yes answer deletes data and ends the app; No returns to the wizard
                    // unchanged.
                    if (result == DialogResult.Yes)
                    {
                        try
                        {
                            // Deletes the data folder and everything in it; if deleting fails, for
                            // example because the folder is missing or a file is locked, the app
                            // still exits.
                            Directory.Delete(dataFolderPath, true);
                        }
                        catch
                        {

                        }
                        // Kill ends the process at once, so the form's closing events and any
                        // pending finally blocks in other threads do not run.
                        Process.GetCurrentProcess().Kill();
                    }
                }
            }
            catch
            {

            }
        }
        #endregion
    }
}
