/*
 * Sets up the wizard page for the option chosen in ProductList. Each call first resets a common
 * set of controls and fields and reads the port box. It then runs one long if/else chain keyed on
 * the selected index, which sets captions, visibility, the host text and the accountAddress and
 * domainName fields. When a search has completed, the current section name is compared with
 * StringTable entries, a small index within that section is mapped onto a stage number used
 * further down the chain, and ItemList is moved to a matching row. The chosen stage stays in
 * authStage, and serverPort2, credential, accountAddress and domainName stay set in form fields
 * after the call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using App.Resources;

namespace QuadeRio
{
    #region Wizard

    /// <summary>
    /// Class representing a Wizard.
    /// </summary>
    public partial class Wizard : System.Windows.Forms.Form
    {
        /// <summary>
        /// Metoda care seteaza ce se afiseaza pe pagina dependent de optiunea selectata.
        /// </summary>
        private void ShowSelectedStep(object sender, System.EventArgs e)
        {
            // This block puts the page into its base layout. It hides optional controls,
            // recaptions the single-file check box, removes three tab pages and moves ItemList to
            // its first row before any row for a section is picked.
            try
            {
                // Both controls are hidden on every selection. No stage branch below shows them
                // again, so they stay hidden whichever option is picked.
                deleteCheckBox.Visible = false;
                DateStampLabel.Visible = false;

                // The single-file check box is hidden and given the same caption on each call, so
                // it always starts from one known state.
                SingleFileOptionCheckBox.Visible = false;
                SingleFileOptionCheckBox.Text = StringTable.Get(20691);
                // Removing gridTabPage, aboutTabPage and dateTabPage on every call drops any of
                // them an earlier step added. Anything that needs one of these pages must add it
                // back after this method runs.
                MainTabs.TabPages.Remove(gridTabPage);
                MainTabs.TabPages.Remove(aboutTabPage);
                MainTabs.TabPages.Remove(dateTabPage);
                // Row 0 is the fallback. It is replaced only when a search has completed and
                // currentSection equals one of the section strings tested next.
                ItemList.SelectedIndex = 0;
                if (hasSearchCompleted)
                {
                    // Sections are recognized by comparing currentSection with StringTable text,
                    // so the row depends on the exact string. Example: if currentSection equals
                    // StringTable.Get(10133), the row becomes 23. The entries for keys 10172 and
                    // 10276 both lead to row 24.
                    if (currentSection == StringTable.Get(10098))
                        ItemList.SelectedIndex = 22;
                    else if (currentSection == StringTable.Get(10133))
                        ItemList.SelectedIndex = 23;
                    else if (currentSection == StringTable.Get(10172))
                        ItemList.SelectedIndex = 24;
                    else if (currentSection == StringTable.Get(10276))
                        ItemList.SelectedIndex = 24;
                }
            }
            catch
            {
            }

            // These defaults run on every call before the stage chain, and each branch below
            // changes only what differs from them. A control that a branch changes but this list
            // does not reset keeps its last value between calls. Examples are domainLabel.Text and
            // the visibility of userNameTextBox and passwordPromptLabel.
            backupCheckBox.Visible = true;
            groupExpandCheck.Visible = false;
            // groupExpandCheck starts hidden and unchecked on every selection. Stages that use it
            // show it again only when isSilent is set.
            groupExpandCheck.Checked = false;
            filterNoteLabel.Visible = false;
            // advancedGroupBox is enabled here, and no branch below disables it.
            advancedGroupBox.Enabled = true;
            authGroupBox.Visible = false;
            // The user name box is refilled with a default StringTable text on every call, so text
            // typed before switching options is replaced. Stage 91 overrides it with its own text.
            userNameTextBox.Text = StringTable.Get(887);
            hostTextBox.Text = string.Empty;
            // The host and port prompts go back to their default captions. Stages 0, 1, 3, 4 and
            // 14 and the stage-41-style layouts replace them again.
            hostPromptLabel.Text = StringTable.Get(18504);
            portPromptLabel.Text = StringTable.Get(18591);
            dateToLabel.Visible = false;
            // domainName is cleared here, so a stage that does not assign it ends with an empty
            // value. accountAddress is not reset here, so a stage that does not set it keeps the
            // value from the previous call.
            domainName = string.Empty;
            fileSizeLabel.Text = StringTable.Get(18096);
            filterCategoryLabel.Visible = false;
            portPromptLabel.Visible = true;
            // The port prompt and query box are shown by default. Only the stage-5 layouts hide
            // them.
            QueryTextBox.Visible = true;

            // Clearing the credential means none built for an earlier selection carries over into
            // the stage chosen now.
            credential = null;

            // TryParse writes 0 into serverPort2 when the port box is empty or not a whole number:
            // "abc" gives 0 and "993" gives 993. Stages 11, 83, 84 and 91 then overwrite
            // serverPort2 with a fixed port but leave portTextBox as it was.
            int.TryParse(portTextBox.Text, out serverPort2);

            // authStage starts as the raw ProductList index. That index is -1 when nothing is
            // selected, which matches none of the numbered tests below, so only the defaults
            // apply.
            authStage = ProductList.SelectedIndex;

            // The section-gated branches are tested first, so in these sections indices 0 to 2 are
            // turned into stage numbers instead of reaching the plain 0, 1 and 2 branches. Once an
            // outer test passes, the chain ends there. An index with no inner match in that
            // section gets only the defaults.
            if (hasSearchCompleted && currentSection == StringTable.Get(10013))
            {
                if (authStage == 0)
                {
                    // Index 0 in this section becomes stage 76. The values set here equal those of
                    // the stage-76 branch further down, which this call never reaches because the
                    // chain has already matched. authStage keeps 76 after the method returns.
                    authStage = 76;
                    hostTextBox.Text = "";
                    accountAddress = StringTable.Get(57262);
                    domainName = "";
                }
                else if (authStage == 1)
                {
                    // Example: choosing the second row (index 1) in this section stores 79 in
                    // authStage, clears the host box and domainName, and reads accountAddress from
                    // StringTable.Get(57281). This is the same result as choosing stage 79
                    // directly.
                    authStage = 79;
                    hostTextBox.Text = "";
                    accountAddress = StringTable.Get(57281);
                    domainName = "";
                }
                else if (authStage == 2)
                {
                    // Index 2 maps to stage 77 and repeats the stage-77 values.
                    authStage = 77;
                    hostTextBox.Text = "";
                    accountAddress = StringTable.Get(57292);
                    domainName = "";
                }
            }
            else if (hasSearchCompleted && (currentSection == StringTable.Get(9875) || currentSection == StringTable.Get(9908)))
            {
                // In either of these two sections, indices 0, 1 and 2 map to stages 7, 5 and 41.
                // Each repeats the settings of that stage's own branch further down.
                if (authStage == 0)
                {
                    // Stage 7 sets only accountAddress here. The host box and domainName keep the
                    // empty values from the defaults.
                    authStage = 7;
                    accountAddress = StringTable.Get(57317);
                }
                else if (authStage == 1)
                {
                    // In the stage-5 layout, the backup box, port prompt and query box are hidden.
                    // The note text is set on filterNoteLabel but not shown, and accountAddress
                    // takes a fixed value.
                    authStage = 5;

                    backupCheckBox.Visible = false;
                    portPromptLabel.Visible = false;
                    QueryTextBox.Visible = false;
                    filterNoteLabel.Text = StringTable.Get(18255);
                    accountAddress = StringTable.Get(40872);
                    // With isSilent set, groupExpandCheck gets its caption and is shown. The note
                    // and date labels become visible only if the box reads as checked at this
                    // point. Without isSilent the box stays hidden.
                    if (isSilent)
                    {
                        groupExpandCheck.Text = StringTable.Get(18450);
                        groupExpandCheck.Visible = true;

                        if (groupExpandCheck.Checked)
                        {
                            filterNoteLabel.Visible = true;
                            dateToLabel.Visible = true;
                        }
                    }
                    else
                    {
                        groupExpandCheck.Visible = false;
                    }
                }
                else if (authStage == 2)
                {
                    // In the stage-41 layout, the authentication group is shown with an empty
                    // title but without the password prompt and user name box. The host, port and
                    // domain captions switch to this stage's text.
                    authStage = 41;

                    backupCheckBox.Visible = false;
                    filterNoteLabel.Text = StringTable.Get(57355);
                    authGroupBox.Visible = true;
                    // The group box title is blanked on each stage that shows it, so a title set
                    // elsewhere does not carry over.
                    authGroupBox.Text = string.Empty;
                    passwordPromptLabel.Visible = false;
                    userNameTextBox.Visible = false;
                    hostPromptLabel.Text = StringTable.Get(57499);
                    portPromptLabel.Text = StringTable.Get(57536);
                    domainLabel.Text = StringTable.Get(57573);
                    accountAddress = StringTable.Get(53616);
                    if (isSilent)
                    {
                        groupExpandCheck.Text = StringTable.Get(18450);
                        groupExpandCheck.Visible = true;

                        if (groupExpandCheck.Checked)
                        {
                            filterNoteLabel.Visible = true;
                            dateToLabel.Visible = true;
                        }
                    }
                    else
                    {
                        groupExpandCheck.Visible = false;
                    }
                }
            }
            else if (hasSearchCompleted && (currentSection == StringTable.Get(9976) || currentSection == StringTable.Get(10253)))
            {
                // Index 0 here becomes stage 9, with the host text, accountAddress and domainName
                // of the stage-9 branch. Indices 1 and 2 map to stages 5 and 41 as in the previous
                // section pair.
                if (authStage == 0)
                {
                    authStage = 9;
                    hostTextBox.Text = StringTable.Get(57600);
                    accountAddress = StringTable.Get(57641);
                    domainName = StringTable.Get(57660);
                }
                else if (authStage == 1)
                {
                    // This is the same stage-5 layout as the previous section branch, with the
                    // same note key and account key.
                    authStage = 5;

                    backupCheckBox.Visible = false;
                    portPromptLabel.Visible = false;
                    QueryTextBox.Visible = false;
                    filterNoteLabel.Text = StringTable.Get(18255);
                    accountAddress = StringTable.Get(40872);
                    if (isSilent)
                    {
                        groupExpandCheck.Text = StringTable.Get(18450);
                        groupExpandCheck.Visible = true;

                        if (groupExpandCheck.Checked)
                        {
                            filterNoteLabel.Visible = true;
                            dateToLabel.Visible = true;
                        }
                    }
                    else
                    {
                        groupExpandCheck.Visible = false;
                    }
                }
                else if (authStage == 2)
                {
                    // This is stage 41 again, with one difference marked below.
                    authStage = 41;

                    backupCheckBox.Visible = false;
                    filterNoteLabel.Text = StringTable.Get(57355);
                    authGroupBox.Visible = true;
                    authGroupBox.Text = string.Empty;
                    passwordPromptLabel.Visible = false;
                    userNameTextBox.Visible = false;
                    hostPromptLabel.Text = StringTable.Get(57499);
                    portPromptLabel.Text = StringTable.Get(57536);
                    domainLabel.Text = StringTable.Get(57573);
                    // This path also fills the host box. Stage 41 reached from this section starts
                    // with a host value, while stage 41 chosen directly leaves the host box empty
                    // from the defaults.
                    hostTextBox.Text = StringTable.Get(57689);
                    accountAddress = StringTable.Get(53616);
                    if (isSilent)
                    {
                        groupExpandCheck.Text = StringTable.Get(18450);
                        groupExpandCheck.Visible = true;

                        if (groupExpandCheck.Checked)
                        {
                            filterNoteLabel.Visible = true;
                            dateToLabel.Visible = true;
                        }
                    }
                    else
                    {
                        groupExpandCheck.Visible = false;
                    }
                }
            }
            else if (hasSearchCompleted && currentSection == StringTable.Get(10222))
            {
                // Only two rows are mapped in this section: index 0 to stage 41 and index 1 to
                // stage 75. Index 2 and above get only the defaults.
                if (authStage == 0)
                {
                    authStage = 41;

                    backupCheckBox.Visible = false;
                    filterNoteLabel.Text = StringTable.Get(57355);
                    authGroupBox.Visible = true;
                    authGroupBox.Text = string.Empty;
                    passwordPromptLabel.Visible = false;
                    userNameTextBox.Visible = false;
                    hostPromptLabel.Text = StringTable.Get(57499);
                    portPromptLabel.Text = StringTable.Get(57536);
                    domainLabel.Text = StringTable.Get(57573);
                    accountAddress = StringTable.Get(53616);
                    if (isSilent)
                    {
                        groupExpandCheck.Text = StringTable.Get(18450);
                        groupExpandCheck.Visible = true;

                        if (groupExpandCheck.Checked)
                        {
                            filterNoteLabel.Visible = true;
                            dateToLabel.Visible = true;
                        }
                    }
                    else
                    {
                        groupExpandCheck.Visible = false;
                    }
                }
                else if (authStage == 1)
                {
                    // Stage 75 matches the stage-41 layout except for the host caption, which
                    // comes from a different StringTable key.
                    authStage = 75;

                    backupCheckBox.Visible = false;
                    filterNoteLabel.Text = StringTable.Get(57355);
                    authGroupBox.Visible = true;
                    authGroupBox.Text = string.Empty;
                    passwordPromptLabel.Visible = false;
                    userNameTextBox.Visible = false;
                    hostPromptLabel.Text = StringTable.Get(57728);
                    portPromptLabel.Text = StringTable.Get(57536);
                    domainLabel.Text = StringTable.Get(57573);
                    accountAddress = StringTable.Get(53616);
                    if (isSilent)
                    {
                        groupExpandCheck.Text = StringTable.Get(18450);
                        groupExpandCheck.Visible = true;

                        if (groupExpandCheck.Checked)
                        {
                            filterNoteLabel.Visible = true;
                            dateToLabel.Visible = true;
                        }
                    }
                    else
                    {
                        groupExpandCheck.Visible = false;
                    }
                }
            }
            else if (authStage == 0 || authStage == 1)
            {
                hostTextBox.Text = StringTable.Get(54636);
                accountAddress = StringTable.Get(57775);
                domainName = StringTable.Get(56546);
                // This caption group recurs for stages 3, 4 and 14, each with its own file-size
                // key. The group is fileSizeLabel's text, filterCategoryLabel shown with key
                // 57893, and host and port prompts from keys 58083 and 58128. Stage 91 reuses only
                // the file-size and category parts.
                fileSizeLabel.Text = StringTable.Get(57786);
                filterCategoryLabel.Visible = true;
                filterCategoryLabel.Text = StringTable.Get(57893);
                hostPromptLabel.Text = StringTable.Get(58083);
                portPromptLabel.Text = StringTable.Get(58128);
            }
            else if (authStage == 2)
            {
                // Stage 2 sets only the three values, and its captions stay at the defaults.
                hostTextBox.Text = StringTable.Get(54718);
                accountAddress = StringTable.Get(58157);
                domainName = StringTable.Get(56588);
            }
            else if (authStage == 3 || authStage == 4)
            {
                // Stages 3 and 4 use the same host key as stages 43 and 51, so changing that
                // StringTable entry changes the host text for all of them.
                hostTextBox.Text = StringTable.Get(54665);
                accountAddress = StringTable.Get(58178);
                domainName = StringTable.Get(56567);
                fileSizeLabel.Text = StringTable.Get(58197);
                filterCategoryLabel.Visible = true;
                filterCategoryLabel.Text = StringTable.Get(57893);
                hostPromptLabel.Text = StringTable.Get(58083);
                portPromptLabel.Text = StringTable.Get(58128);
            }
            else if (authStage == 5 || authStage == 6)
            {
                // Stages 5 and 6 both hide the backup box. Only stage 5 also hides the port prompt
                // and query box and applies the note text and isSilent handling.
                if (authStage == 5)
                {
                    portPromptLabel.Visible = false;
                    QueryTextBox.Visible = false;
                }
                backupCheckBox.Visible = false;
                if (authStage == 5)
                {
                    filterNoteLabel.Text = StringTable.Get(18255);
                    accountAddress = StringTable.Get(40872);
                    if (isSilent)
                    {
                        groupExpandCheck.Text = StringTable.Get(18450);
                        groupExpandCheck.Visible = true;

                        if (groupExpandCheck.Checked)
                        {
                            filterNoteLabel.Visible = true;
                            dateToLabel.Visible = true;
                        }
                    }
                    else
                    {
                        groupExpandCheck.Visible = false;
                    }
                }
                else
                {
                    // Stage 6 always hides groupExpandCheck, whatever isSilent is, and uses its
                    // own account value.
                    groupExpandCheck.Visible = false;

                    accountAddress = StringTable.Get(57332);
                }
            }
            else if (authStage == 7)
            {
                // Stage 7 sets only accountAddress. The host box and domainName stay empty from
                // the defaults.
                accountAddress = StringTable.Get(57317);
            }
            else if (authStage == 8)
            {
                // Stage 8 sets only accountAddress.
                accountAddress = StringTable.Get(58304);
            }
            else if (authStage == 9)
            {
                // Stage 9 assigns the same three values the section branch above uses for its
                // index 0.
                hostTextBox.Text = StringTable.Get(57600);
                accountAddress = StringTable.Get(57641);
                domainName = StringTable.Get(57660);
            }
            else if (authStage == 10)
            {
                hostTextBox.Text = StringTable.Get(58321);
                accountAddress = StringTable.Get(58346);
                domainName = StringTable.Get(58353);
            }
            else if (authStage == 11)
            {
                // Stage 11 sets a fixed port: serverPort2 becomes 143 whatever the port box held.
                // For example, a "25" parsed above is discarded.
                hostTextBox.Text = StringTable.Get(58370);
                accountAddress = StringTable.Get(58407);
                domainName = StringTable.Get(58426);
                serverPort2 = 143;
            }
            else if (authStage == 12)
            {
                hostTextBox.Text = StringTable.Get(58455);
                accountAddress = StringTable.Get(58488);
                domainName = StringTable.Get(58503);
            }
            else if (authStage == 13)
            {
                hostTextBox.Text = StringTable.Get(58528);
                accountAddress = StringTable.Get(58567);
                domainName = StringTable.Get(58574);
            }
            else if (authStage == 14)
            {
                hostTextBox.Text = StringTable.Get(58591);
                accountAddress = StringTable.Get(58622);
                domainName = StringTable.Get(58635);
                fileSizeLabel.Text = StringTable.Get(58658);
                filterCategoryLabel.Visible = true;
                filterCategoryLabel.Text = StringTable.Get(57893);
                hostPromptLabel.Text = StringTable.Get(58083);
                portPromptLabel.Text = StringTable.Get(58128);
            }
            else if (authStage == 15)
            {
                // Stages 15 and 16 show the authentication group with both the password prompt and
                // the user name box, which the stage-41-style layouts hide. domainLabel takes its
                // caption from key 965, and domainName stays empty.
                domainName = string.Empty;
                authGroupBox.Visible = true;
                passwordPromptLabel.Visible = true;
                userNameTextBox.Visible = true;
                domainLabel.Text = StringTable.Get(965);
                authGroupBox.Text = string.Empty;
                accountAddress = StringTable.Get(58767);
            }
            else if (authStage == 16)
            {
                domainName = string.Empty;
                authGroupBox.Visible = true;
                passwordPromptLabel.Visible = true;
                userNameTextBox.Visible = true;
                domainLabel.Text = StringTable.Get(965);
                authGroupBox.Text = string.Empty;
                accountAddress = StringTable.Get(17727);

                // Stage 16 has a variant for one section. When a search has completed in the
                // section named by key 28196, the domain caption and accountAddress set just above
                // are replaced.
                if (hasSearchCompleted && currentSection == StringTable.Get(28196))
                {
                    domainLabel.Text = StringTable.Get(28248);
                    accountAddress = StringTable.Get(58782);
                }
            }
            else if (authStage == 17 || authStage == 28 || authStage == 29 || authStage == 30 || authStage == 31 || authStage == 32)
            {
                // Stages 17 and 28 to 32 share host and domain values and differ only in
                // accountAddress, which the inner tests pick.
                hostTextBox.Text = StringTable.Get(58811);
                if (authStage == 17) accountAddress = StringTable.Get(58838);
                else if (authStage == 28) accountAddress = StringTable.Get(58855);
                else if (authStage == 29) accountAddress = StringTable.Get(58870);
                else if (authStage == 30) accountAddress = StringTable.Get(58887);
                else if (authStage == 31) accountAddress = StringTable.Get(58906);
                else if (authStage == 32) accountAddress = StringTable.Get(58923);
                domainName = StringTable.Get(58944);
            }
            else if (authStage == 18)
            {
                // Stages 18 and 20 to 27 each fill the host box, accountAddress and domainName
                // from their own keys and change no captions.
                hostTextBox.Text = StringTable.Get(58963);
                accountAddress = StringTable.Get(58988);
                domainName = StringTable.Get(59003);
            }
            else if (authStage == 19)
            {
                // Stage 19 also sets groupExpandCheck hidden, which the defaults already did.
                hostTextBox.Text = StringTable.Get(59020);
                accountAddress = StringTable.Get(59053);
                domainName = StringTable.Get(59066);

                groupExpandCheck.Visible = false;
            }
            else if (authStage == 20)
            {
                hostTextBox.Text = StringTable.Get(59089);
                accountAddress = StringTable.Get(59114);
                domainName = StringTable.Get(59123);
            }
            else if (authStage == 21)
            {
                hostTextBox.Text = StringTable.Get(59140);
                accountAddress = StringTable.Get(59163);
                domainName = StringTable.Get(59176);
            }
            else if (authStage == 22)
            {
                hostTextBox.Text = StringTable.Get(59191);
                accountAddress = StringTable.Get(59222);
                domainName = StringTable.Get(59229);
            }
            else if (authStage == 23)
            {
                hostTextBox.Text = StringTable.Get(59252);
                accountAddress = StringTable.Get(59281);
                domainName = StringTable.Get(59292);
            }
            else if (authStage == 24)
            {
                hostTextBox.Text = StringTable.Get(59313);
                accountAddress = StringTable.Get(59340);
                domainName = StringTable.Get(59349);
            }
            else if (authStage == 25)
            {
                hostTextBox.Text = StringTable.Get(59368);
                accountAddress = StringTable.Get(59407);
                domainName = StringTable.Get(59428);
            }
            else if (authStage == 26)
            {
                hostTextBox.Text = StringTable.Get(59459);
                accountAddress = StringTable.Get(59484);
                domainName = StringTable.Get(59491);
            }
            else if (authStage == 27)
            {
                hostTextBox.Text = StringTable.Get(59508);
                accountAddress = StringTable.Get(59533);
                domainName = StringTable.Get(59540);
            }
            else if (authStage == 33 || authStage == 34 || authStage == 35 || authStage == 36 || authStage == 37)
            {
                // Stages 33 to 37 start with an empty host. Only stage 34 fills it and shows the
                // authentication group, and all five clear domainName.
                hostTextBox.Text = "";
                if (authStage == 33)
                {
                    accountAddress = StringTable.Get(59557);
                }
                else if (authStage == 34)
                {
                    accountAddress = StringTable.Get(59574);
                    hostTextBox.Text = StringTable.Get(59593);
                    authGroupBox.Visible = true;
                    passwordPromptLabel.Visible = true;
                    userNameTextBox.Visible = true;
                }
                else if (authStage == 35) accountAddress = StringTable.Get(59640);
                else if (authStage == 36) accountAddress = StringTable.Get(59659);
                else if (authStage == 37) accountAddress = StringTable.Get(59680);
                domainName = "";
            }
            else if (authStage == 38)
            {
                // Stages 38 and 39 fill the three values from their own keys.
                hostTextBox.Text = StringTable.Get(59703);
                accountAddress = StringTable.Get(59728);
                domainName = StringTable.Get(59737);
            }
            else if (authStage == 39)
            {
                hostTextBox.Text = StringTable.Get(59750);
                accountAddress = StringTable.Get(59777);
                domainName = StringTable.Get(59794);
            }
            else if (authStage == 40)
            {
                // Stage 40 sets accountAddress and clears domainName but leaves the host box
                // empty.
                accountAddress = StringTable.Get(59813);
                domainName = "";
            }
            else if (authStage == 41)
            {
                // This is stage 41 chosen directly. It uses the same layout as the section-mapped
                // path, but the host box stays empty.
                backupCheckBox.Visible = false;
                filterNoteLabel.Text = StringTable.Get(57355);
                authGroupBox.Visible = true;
                authGroupBox.Text = string.Empty;
                passwordPromptLabel.Visible = false;
                userNameTextBox.Visible = false;
                hostPromptLabel.Text = StringTable.Get(57499);
                portPromptLabel.Text = StringTable.Get(57536);
                domainLabel.Text = StringTable.Get(57573);
                accountAddress = StringTable.Get(53616);
                if (isSilent)
                {
                    groupExpandCheck.Text = StringTable.Get(18450);
                    groupExpandCheck.Visible = true;

                    if (groupExpandCheck.Checked)
                    {
                        filterNoteLabel.Visible = true;
                        dateToLabel.Visible = true;
                    }
                }
                else
                {
                    groupExpandCheck.Visible = false;
                }
            }
            else if (authStage == 42)
            {
                // The keys here are not unique per stage. Stages 42, 43 and 45 share one
                // domainName key, and 42 and 43 share an accountAddress key. Stages 42 and 44 use
                // the host key of stage 13, and stage 43 uses that of stages 3, 4 and 51.
                hostTextBox.Text = StringTable.Get(58528);
                accountAddress = StringTable.Get(59830);
                domainName = StringTable.Get(59845);
            }
            else if (authStage == 43)
            {
                hostTextBox.Text = StringTable.Get(54665);
                accountAddress = StringTable.Get(59830);
                domainName = StringTable.Get(59845);
            }
            else if (authStage == 44)
            {
                hostTextBox.Text = StringTable.Get(58528);
                accountAddress = StringTable.Get(59870);
                domainName = StringTable.Get(59877);
            }
            else if (authStage == 45)
            {
                hostTextBox.Text = StringTable.Get(59894);
                accountAddress = StringTable.Get(59929);
                domainName = StringTable.Get(59845);
            }
            else if (authStage == 46)
            {
                hostTextBox.Text = StringTable.Get(59938);
                accountAddress = StringTable.Get(59963);
                domainName = StringTable.Get(59972);
            }
            else if (authStage == 47)
            {
                hostTextBox.Text = StringTable.Get(59989);
                accountAddress = StringTable.Get(60018);
                domainName = StringTable.Get(60029);
            }
            else if (authStage == 48)
            {
                hostTextBox.Text = StringTable.Get(60050);
                accountAddress = StringTable.Get(60075);
                domainName = StringTable.Get(60082);
            }
            else if (authStage == 49)
            {
                hostTextBox.Text = StringTable.Get(60099);
                accountAddress = StringTable.Get(60140);
                domainName = StringTable.Get(60163);
            }
            else if (authStage == 50)
            {
                hostTextBox.Text = StringTable.Get(60196);
                accountAddress = StringTable.Get(60233);
                domainName = StringTable.Get(60248);
            }
            else if (authStage == 51)
            {
                // Stage 51 reuses the host key of stages 3, 4 and 43 with its own account and
                // domain values.
                hostTextBox.Text = StringTable.Get(54665);
                accountAddress = StringTable.Get(60273);
                domainName = StringTable.Get(60286);
            }
            else if (authStage == 52)
            {
                hostTextBox.Text = StringTable.Get(60309);
                accountAddress = StringTable.Get(60348);
                domainName = StringTable.Get(60369);
            }
            else if (authStage == 53)
            {
                hostTextBox.Text = StringTable.Get(60400);
                accountAddress = StringTable.Get(60435);
                domainName = StringTable.Get(60454);
            }
            else if (authStage == 54)
            {
                hostTextBox.Text = StringTable.Get(60481);
                accountAddress = StringTable.Get(60510);
                domainName = StringTable.Get(60517);
            }
            else if (authStage == 55)
            {
                hostTextBox.Text = StringTable.Get(60538);
                accountAddress = StringTable.Get(60575);
                domainName = StringTable.Get(60590);
            }
            else if (authStage == 56)
            {
                hostTextBox.Text = StringTable.Get(60619);
                accountAddress = StringTable.Get(60648);
                domainName = StringTable.Get(60667);
            }
            else if (authStage == 57)
            {
                hostTextBox.Text = StringTable.Get(60688);
                accountAddress = StringTable.Get(60719);
                domainName = StringTable.Get(60734);
            }
            else if (authStage == 58)
            {
                hostTextBox.Text = StringTable.Get(60757);
                accountAddress = StringTable.Get(60794);
                domainName = StringTable.Get(60815);
            }
            else if (authStage == 59)
            {
                hostTextBox.Text = StringTable.Get(60836);
                accountAddress = StringTable.Get(60873);
                domainName = StringTable.Get(60888);
            }
            else if (authStage == 60)
            {
                hostTextBox.Text = StringTable.Get(60905);
                accountAddress = StringTable.Get(60938);
                domainName = StringTable.Get(60957);
            }
            else if (authStage == 61)
            {
                hostTextBox.Text = StringTable.Get(60982);
                accountAddress = StringTable.Get(61015);
                domainName = StringTable.Get(61046);
            }
            else if (authStage == 62)
            {
                hostTextBox.Text = StringTable.Get(61069);
                accountAddress = StringTable.Get(61114);
                domainName = StringTable.Get(61139);
            }
            else if (authStage == 63)
            {
                hostTextBox.Text = StringTable.Get(61164);
                accountAddress = StringTable.Get(61195);
                domainName = StringTable.Get(61210);
            }
            else if (authStage == 64)
            {
                hostTextBox.Text = StringTable.Get(61233);
                accountAddress = StringTable.Get(61264);
                domainName = StringTable.Get(61279);
            }
            else if (authStage == 65)
            {
                hostTextBox.Text = StringTable.Get(61302);
                accountAddress = StringTable.Get(61343);
                domainName = StringTable.Get(61368);
            }
            else if (authStage == 66)
            {
                hostTextBox.Text = StringTable.Get(61401);
                accountAddress = StringTable.Get(61432);
                domainName = StringTable.Get(61455);
            }
            else if (authStage == 67)
            {
                // Stages 67, 68 and 69 take the same host text and differ only in account and
                // domain values.
                hostTextBox.Text = StringTable.Get(61478);
                accountAddress = StringTable.Get(61517);
                domainName = StringTable.Get(61530);
            }
            else if (authStage == 68)
            {
                hostTextBox.Text = StringTable.Get(61478);
                accountAddress = StringTable.Get(61561);
                domainName = StringTable.Get(61582);
            }
            else if (authStage == 69)
            {
                hostTextBox.Text = StringTable.Get(61478);
                accountAddress = StringTable.Get(61605);
                domainName = StringTable.Get(61636);
            }
            else if (authStage == 70)
            {
                hostTextBox.Text = StringTable.Get(61677);
                accountAddress = StringTable.Get(61712);
                domainName = StringTable.Get(61729);
            }
            else if (authStage == 71)
            {
                // Stages 71, 73, 76, 77, 79, 83, 84 and 89 all clear the host box and domainName.
                // Only their accountAddress, and the fixed port for 83 and 84, sets them apart.
                hostTextBox.Text = "";
                accountAddress = StringTable.Get(61756);
                domainName = "";
            }
            else if (authStage == 72)
            {
                hostTextBox.Text = StringTable.Get(61771);
                accountAddress = StringTable.Get(61794);
                domainName = StringTable.Get(61807);
            }
            else if (authStage == 73)
            {
                hostTextBox.Text = "";
                accountAddress = StringTable.Get(61822);
                domainName = "";
            }
            else if (authStage == 74)
            {
                // Stage 74 hides groupExpandCheck and sets only accountAddress.
                groupExpandCheck.Visible = false;
                accountAddress = StringTable.Get(53815);
            }
            else if (authStage == 75)
            {
                // This is stage 75 chosen directly, identical to the section-mapped path for index
                // 1.
                backupCheckBox.Visible = false;
                filterNoteLabel.Text = StringTable.Get(57355);
                authGroupBox.Visible = true;
                authGroupBox.Text = string.Empty;
                passwordPromptLabel.Visible = false;
                userNameTextBox.Visible = false;
                hostPromptLabel.Text = StringTable.Get(57728);
                portPromptLabel.Text = StringTable.Get(57536);
                domainLabel.Text = StringTable.Get(57573);
                accountAddress = StringTable.Get(53616);
                if (isSilent)
                {
                    groupExpandCheck.Text = StringTable.Get(18450);
                    groupExpandCheck.Visible = true;

                    if (groupExpandCheck.Checked)
                    {
                        filterNoteLabel.Visible = true;
                        dateToLabel.Visible = true;
                    }
                }
                else
                {
                    groupExpandCheck.Visible = false;
                }
            }
            else if (authStage == 76)
            {
                // Stages 76, 77 and 79 are also targets of the section mapping at the top, which
                // produces the same values.
                hostTextBox.Text = "";
                accountAddress = StringTable.Get(57262);
                domainName = "";
            }
            else if (authStage == 77)
            {
                hostTextBox.Text = "";
                accountAddress = StringTable.Get(57292);
                domainName = "";
            }
            else if (authStage == 78)
            {
                hostTextBox.Text = StringTable.Get(61835);
                accountAddress = StringTable.Get(61866);
                domainName = StringTable.Get(61875);
            }
            else if (authStage == 79)
            {
                hostTextBox.Text = "";
                accountAddress = StringTable.Get(57281);
                domainName = "";
            }
            else if (authStage == 80)
            {
                // Stages 80 and 81 repeat the stage-15 authentication layout with their own
                // accountAddress.
                domainName = string.Empty;
                authGroupBox.Visible = true;
                passwordPromptLabel.Visible = true;
                userNameTextBox.Visible = true;
                domainLabel.Text = StringTable.Get(965);
                authGroupBox.Text = string.Empty;
                accountAddress = StringTable.Get(61898);
            }
            else if (authStage == 81)
            {
                domainName = string.Empty;
                authGroupBox.Visible = true;
                passwordPromptLabel.Visible = true;
                userNameTextBox.Visible = true;
                domainLabel.Text = StringTable.Get(965);
                authGroupBox.Text = string.Empty;
                accountAddress = StringTable.Get(61917);
            }
            else if (authStage == 82)
            {
                // Stage 82 shows the same authentication layout. It also relabels the host prompt
                // and uses its own domain caption instead of key 965.
                domainName = string.Empty;
                authGroupBox.Visible = true;
                passwordPromptLabel.Visible = true;
                userNameTextBox.Visible = true;
                hostPromptLabel.Text = StringTable.Get(61928);
                domainLabel.Text = StringTable.Get(61957);
                authGroupBox.Text = string.Empty;
                accountAddress = StringTable.Get(61982);
            }
            else if (authStage == 83)
            {
                hostTextBox.Text = "";
                accountAddress = StringTable.Get(61993);
                domainName = "";
                // As with stage 11, a fixed port replaces the value parsed from the port box.
                serverPort2 = 143;
            }
            else if (authStage == 84)
            {
                hostTextBox.Text = "";
                accountAddress = StringTable.Get(62006);
                domainName = "";
                serverPort2 = 143;
            }
            else if (authStage == 85)
            {
                // Stages 85 to 87 fill the three values from their own keys.
                hostTextBox.Text = StringTable.Get(62029);
                accountAddress = StringTable.Get(62062);
                domainName = StringTable.Get(62077);
            }
            else if (authStage == 86)
            {
                hostTextBox.Text = StringTable.Get(62102);
                accountAddress = StringTable.Get(62139);
                domainName = StringTable.Get(62150);
            }
            else if (authStage == 87)
            {
                hostTextBox.Text = StringTable.Get(62169);
                accountAddress = StringTable.Get(62196);
                domainName = StringTable.Get(62207);
            }
            else if (authStage == 88)
            {
                // Stage 88 fills the host box but leaves domainName empty.
                hostTextBox.Text = StringTable.Get(62226);
                accountAddress = StringTable.Get(62269);
                domainName = "";
            }
            else if (authStage == 89)
            {
                hostTextBox.Text = "";
                accountAddress = StringTable.Get(62288);
                domainName = "";
            }
            else if (authStage == 90)
            {
                // Stage 90 uses the stage-41 layout with its own accountAddress. It always hides
                // the note label, date label and groupExpandCheck, so the isSilent option never
                // appears for this stage.
                backupCheckBox.Visible = false;
                filterNoteLabel.Text = StringTable.Get(57355);
                authGroupBox.Visible = true;
                authGroupBox.Text = string.Empty;
                passwordPromptLabel.Visible = false;
                userNameTextBox.Visible = false;
                hostPromptLabel.Text = StringTable.Get(57499);
                portPromptLabel.Text = StringTable.Get(57536);
                domainLabel.Text = StringTable.Get(57573);
                accountAddress = StringTable.Get(62323);
                filterNoteLabel.Visible = false;
                dateToLabel.Visible = false;
                groupExpandCheck.Visible = false;
            }
            else if (authStage == 91)
            {
                // Stage 91 combines a filled host and domain with the full authentication group, a
                // preset user name, a fixed 1143 in serverPort2 and the alternate file-size
                // caption.
                hostTextBox.Text = StringTable.Get(62360);
                accountAddress = StringTable.Get(62379);
                domainName = StringTable.Get(62402);
                authGroupBox.Visible = true;
                passwordPromptLabel.Visible = true;
                userNameTextBox.Visible = true;
                serverPort2 = 1143;
                // This replaces the default user name text written at the top of the method.
                userNameTextBox.Text = StringTable.Get(62433);
                domainLabel.Text = StringTable.Get(965);
                authGroupBox.Text = string.Empty;
                // accountAddress is assigned twice in this branch, and this second value is the
                // one kept when the method returns.
                accountAddress = StringTable.Get(62442);
                fileSizeLabel.Text = StringTable.Get(62469);
                filterCategoryLabel.Visible = true;
                filterCategoryLabel.Text = StringTable.Get(57893);
            }
        }
    }

    #endregion
}
