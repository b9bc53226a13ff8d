/*
 * Exercises the wizard window's flows end to end: batch sign-in from a pairs file, starting and
 * stopping jobs, quitting while a job runs, the proxy page, page navigation, clearing the sign-in
 * boxes, option boxes, the output-folder browser, layout and help targets. Each test builds a
 * WizardDriver and sets controls and fields inside Do on the wizard's UI thread. It starts actions
 * with Click, Post or Press, then polls with WaitUntil. The driver answers message boxes from its
 * Answers list and collects their texts in Messages, which many assertions read. Tests that need
 * mail start the local server first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Xunit;

namespace QuadeRio.Tests
{
    public class WindowTests
    {
        // Raises a control's Click now, on the UI thread, as a mouse click does.
        static void Press(Control control)
        {
            // OnClick is protected, so it is reached by reflection. Calling it runs the handlers
            // at once on the calling thread, unlike WizardDriver.Click, which posts them. Press is
            // therefore only called inside Do.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        // Picks the EML export (job 2) into a new folder; returns the folder.
        static string PickExport(WizardDriver wizard)
        {
            // The GUID gives each call a folder of its own that does not exist yet, so counts of
            // files in it cover only what this job writes.
            string output = Path.Combine(Path.GetTempPath(), "quaderio-window-" + Guid.NewGuid().ToString("N"));
            wizard.PickJob(2);
            wizard.Do(() => wizard.Get<TextBox>("pathTextBox").Text = output);
            return output;
        }

        static TabControl Tabs(WizardDriver wizard)
        {
            return wizard.Get<TabControl>("MainTabs");
        }

        [Fact]
        public void BatchFileOfTwoAccountsSignsInWithTheFirstCheckedAndThePstJobWritesAStoreForEach()
        {
            // The server must be running before the batch sign-in. Start returns at once when it
            // is already up.
            MailServer.Start();
            string pairs = Path.GetTempFileName();
            // The third line has no comma, so the import is expected to skip it. The list must
            // then hold exactly the two accounts, in file order.
            File.WriteAllLines(pairs, new[] { MailServer.User + "," + MailServer.Password, MailServer.TargetUser + "," + MailServer.TargetPassword, "no comma here" });
            using (WizardDriver wizard = new WizardDriver())
            {
                wizard.Do(() =>
                {
                    wizard.Get<ObjectListView>("ProductList").SelectedIndex = 2;
                    wizard.Get<TextBox>("hostTextBox").Text = MailServer.Host;
                    wizard.Get<CheckBox>("BatchModeCheckBox").Checked = true;
                });
                Assert.Equal("Batch accounts", wizard.Do(() => Tabs(wizard).SelectedTab.Text));

                // The import button opens the file dialog; the user picks the pairs file.
                wizard.Do(() => wizard.Get<OpenFileDialog>("settingsOpenDialog").FileName = pairs);
                // Posted rather than invoked, because the handler blocks in the modal file dialog.
                // AcceptDialog then finds that dialog from this thread and presses its accept
                // button.
                wizard.Post("ImportPairsFromFile", null, EventArgs.Empty);
                wizard.AcceptDialog();
                ListView list = wizard.Get<ListView>("updateListView");
                // Polled, since the rows only appear after the dialog has closed and the handler
                // has read the file.
                Assert.True(wizard.WaitUntil(() => wizard.Do(() => list.Items.Count) == 2));
                Assert.Equal(new[] { MailServer.User, MailServer.TargetUser }, wizard.Do(() => list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray()));

                // Ticking this box is expected to check every imported row, which the next
                // assertion verifies.
                wizard.Do(() => wizard.Get<CheckBox>("autoUpdateCheckBox").Checked = true);
                Assert.True(wizard.Do(() => list.Items.Cast<ListViewItem>().All(item => item.Checked)));

                wizard.Click("helpButton");
                TreeView tree = wizard.Get<TreeView>("folderTree");
                // The sign-in is done once the tree is three levels deep: a root, its first child,
                // and at least three nodes under that child. Only then is the status label read.
                Assert.True(wizard.WaitUntil(() => wizard.Do(() => tree.Nodes.Count > 0 && tree.Nodes[0].Nodes.Count > 0 && tree.Nodes[0].Nodes[0].Nodes.Count >= 3)));
                Assert.Equal("User verified.", wizard.Do(() => wizard.Get<Label>("StatusLabel").Text));

                // The PST job writes a store for each checked account: alice's INBOX holds 3 messages, bob's 1.
                string folder = Export.NewFolder();
                // Only INBOX is ticked, yet the job is expected to export it for every checked
                // account, not just the signed-in one.
                wizard.Do(() => WizardDriver.Find(tree.Nodes, "INBOX").Checked = true);
                wizard.PickJob(0);
                wizard.Do(() => wizard.Get<TextBox>("pathTextBox").Text = folder);
                wizard.Click("ActionButton");
                // JobEnded is true once scanThread exists and has stopped. The wait is raised to
                // 120 seconds from the default 60.
                Assert.True(wizard.WaitUntil(() => wizard.JobEnded(), 120));
                foreach (var account in new[] { Tuple.Create(MailServer.User, 3), Tuple.Create(MailServer.TargetUser, 1) })
                    using (ZipArchive archive = new ZipArchive(File.OpenRead(Path.Combine(folder, account.Item1 + ".pst"))))
                    {
                        // Each .pst is opened as a zip archive. The count of .eml entries under an
                        // INBOX/ path must match that account's messages: 3 for the first account,
                        // 1 for the second. store.txt must hold the account name, so each store
                        // belongs to its own account.
                        Assert.Equal(account.Item2, archive.Entries.Count(entry => entry.FullName.Contains("INBOX/") && entry.Name.EndsWith(".eml")));
                        Assert.Equal(account.Item1, new StreamReader(archive.GetEntry("store.txt").Open()).ReadToEnd());
                    }
            }
            File.Delete(pairs);
        }

        [Fact]
        public void StopWhileAnExportRunsLeavesFewerFilesThanTheFolderHolds()
        {
            // SignIn returns only after INBOX is in the tree and loadWorker is idle, with INBOX
            // already ticked.
            using (WizardDriver wizard = WizardDriver.SignIn(2, "INBOX"))
            {
                string output = PickExport(wizard);
                // Start, then Stop at once: the job is held while the question is open, and Yes stops it.
                wizard.Do(() =>
                {
                    // Both presses run in one UI callback, so no queued UI work of the started job
                    // comes between the start and the stop question.
                    Press(wizard.Get<Button>("ActionButton"));
                    Press(wizard.Get<Button>("ActionButton"));
                });
                Assert.True(wizard.WaitUntil(() => wizard.JobEnded(), 120));
                // The stop is expected to show a box whose recorded text contains 53367.
                Assert.Contains("53367", wizard.Messages);
                // INBOX holds three messages, so fewer than three files, or no folder at all,
                // shows the export was cut short.
                Assert.True((Directory.Exists(output) ? Directory.GetFiles(output, "*", SearchOption.AllDirectories).Length : 0) < 3);
            }
        }

        [Fact]
        public void StopWhileFoldersLoadAsksAndCutsTheLoad()
        {
            MailServer.Start();
            using (WizardDriver wizard = new WizardDriver())
            {
                wizard.Do(() =>
                {
                    wizard.Get<ObjectListView>("ProductList").SelectedIndex = 2;
                    wizard.Get<TextBox>("hostTextBox").Text = MailServer.Host;
                    wizard.Get<TextBox>("FilterTextBox").Text = MailServer.User;
                    wizard.Get<TextBox>("QueryTextBox").Text = MailServer.Password;
                    // Yes is pressed as soon as the question opens, before the loader's first
                    // folder: this call is queued ahead of everything the loader asks of the window.
                    wizard.Form.BeginInvoke(new MethodInvoker(() => Application.OpenForms.Cast<Form>().Last().Controls.OfType<Button>().FirstOrDefault(button => button.Text == "Yes")?.PerformClick()));
                    // browseButton starts the folder load. exportButton, pressed while the load
                    // runs, raises the question that the queued call above answers Yes.
                    Press(wizard.Get<Button>("browseButton"));
                    Press(wizard.Get<Button>("exportButton"));
                });
                // Waits until loadWorker is idle. Work must then be missing from the tree, so the
                // load stopped before reaching that folder.
                Assert.True(wizard.WaitUntil(() => !wizard.Do(() => wizard.Get<System.ComponentModel.BackgroundWorker>("loadWorker").IsBusy)));
                Assert.Null(WizardDriver.Find(wizard.Get<TreeView>("folderTree").Nodes, "Work"));
            }
        }

        [Fact]
        public void ExitAndCloseRefuseWhileAJobRunsAndAskOtherwise()
        {
            using (WizardDriver wizard = WizardDriver.SignIn(2, "INBOX"))
            {
                string output = PickExport(wizard);
                // The Exit item is found once by its caption on the UI thread, so it can be
                // clicked later from a posted call.
                ToolStripItem exit = wizard.Do(() => wizard.Get<ToolStrip>("wizardToolStrip").Items.Cast<ToolStripItem>().First(item => item.Text == "Exit"));
                string warning = "The app is currently processing your request, Please wait for it to finish before closing down the app.";
                // The mail server is held, so the job is still reading when Exit and Close come.
                MailServer.Hold(true);
                try
                {
                    // Answering No keeps the process alive should a quit question come.
                    wizard.Answers = new[] { DialogResult.No, DialogResult.OK };
                    // Start, Exit and Close run in one UI callback while the held server keeps the
                    // job reading. The first two boxes answered must be the warning and the tree
                    // notice, in that order.
                    wizard.Do(() =>
                    {
                        Press(wizard.Get<Button>("ActionButton"));
                        exit.PerformClick();
                        wizard.Form.Close();
                    });
                    Assert.Equal(new[] { warning, "Please wait dynamic tree is getting ready. Please don't touch software until Dynamic Source Folder List will not show.!" }, wizard.Messages.Take(2).ToArray());
                    // While the warning stays open, the job goes on and writes its files.
                    wizard.Answers = new DialogResult[0];
                    // With Answers empty, no box is answered. The posted Exit leaves its warning
                    // open, and the wait sees an open MessageBoxForm.
                    wizard.Form.BeginInvoke(new MethodInvoker(exit.PerformClick));
                    Assert.True(wizard.WaitUntil(() => Application.OpenForms.Cast<Form>().Any(form => form.GetType().Name == "MessageBoxForm")));
                }
                finally
                {
                    // The server is let go even when an assertion fails, because later tests use
                    // the same server.
                    MailServer.Hold(false);
                }
                // The result is kept and asserted only after Answers is restored. Even when no
                // files appear, the open warning and any closing boxes still get answered, so
                // Dispose can end.
                bool wrote = wizard.WaitUntil(() => Directory.Exists(output) && Directory.GetFiles(output, "*", SearchOption.AllDirectories).Length >= 3, 30);
                wizard.Answers = new[] { DialogResult.No, DialogResult.OK };
                Assert.True(wrote);
                // Two warnings in all: the first Exit's and the posted Exit's, which is answered
                // once Answers is restored.
                Assert.True(wizard.WaitUntil(() => wizard.JobEnded() && wizard.Messages.Count(message => message == warning) == 2, 120));

                // With no job running, Close asks the quit question. The No answer keeps the form
                // undisposed and its data folder in place.
                wizard.Do(() => wizard.Form.Close());
                Assert.Contains("Are you sure want to close this window?", wizard.Messages);
                Assert.False(wizard.Do(() => wizard.Form.IsDisposed));
                Assert.True(Directory.Exists(wizard.Get<string>("dataFolderPath")));
            }
        }

        [Fact]
        public void TheFolderTreeLoadsThroughTheProxy()
        {
            MailServer.Start();
            using (WizardDriver wizard = new WizardDriver())
            {
                wizard.Do(() =>
                {
                    wizard.Get<ObjectListView>("ProductList").SelectedIndex = 2;
                    // Turning the advanced option on adds the proxy page. endDateTextBox and
                    // startDateTextBox hold the proxy host and port, as the next test shows
                    // through proxyHost2 and proxyPort.
                    wizard.Get<CheckBox>("AdvancedOptionsCheckBox").Checked = true;
                    wizard.Get<TextBox>("endDateTextBox").Text = MailServer.Host;
                    wizard.Get<TextBox>("startDateTextBox").Text = "1";
                    // The Save button is searched on the second tab page, where the proxy page
                    // sits while the option is on.
                    Tabs(wizard).TabPages[1].Controls.OfType<Button>().First(button => button.Text == "Save").PerformClick();
                    wizard.Get<TextBox>("hostTextBox").Text = MailServer.Host;
                    wizard.Get<TextBox>("FilterTextBox").Text = MailServer.User;
                    wizard.Get<TextBox>("QueryTextBox").Text = MailServer.Password;
                });
                wizard.Click("browseButton");
                // No proxy listens on port 1, so the folder list cannot be read.
                Assert.True(wizard.WaitUntil(() => wizard.Messages.Contains("Unable to get mailbox data using the supplied user credentials.")));
                // INBOX must be missing, so the load did not fall back to reaching the server
                // directly.
                Assert.Null(WizardDriver.Find(wizard.Get<TreeView>("folderTree").Nodes, "INBOX"));
            }
        }

        [Fact]
        public void ProxyPageNeedsHostAndPortAndStoresThem()
        {
            using (WizardDriver wizard = new WizardDriver())
            {
                wizard.Do(() => wizard.Get<CheckBox>("AdvancedOptionsCheckBox").Checked = true);
                Assert.Equal("Proxy", wizard.Do(() => Tabs(wizard).SelectedTab.Text));

                wizard.Do(() => wizard.Get<TextBox>("endDateTextBox").Text = "proxy.quaderio.test");
                // Posted without waiting, because the handler shows a box. With only the host
                // filled, message 62576 is recorded and proxyHost2 stays null, so nothing is
                // stored.
                wizard.Post("SaveTextInputs", null, EventArgs.Empty);
                Assert.True(wizard.WaitUntil(() => wizard.Messages.Contains("62576")));
                Assert.Null(wizard.Get<string>("proxyHost2"));

                wizard.Do(() => wizard.Get<TextBox>("startDateTextBox").Text = "1080");
                wizard.Post("SaveTextInputs", null, EventArgs.Empty);
                // Once both boxes are filled, the save stores the port and host together and
                // returns to the first tab.
                Assert.True(wizard.WaitUntil(() => wizard.Get<string>("proxyPort") == "1080"));
                Assert.Equal("proxy.quaderio.test", wizard.Get<string>("proxyHost2"));
                Assert.Equal(0, wizard.Do(() => Tabs(wizard).SelectedIndex));

                // Turning the option off drops the page and the stored values.
                wizard.Do(() => wizard.Get<CheckBox>("AdvancedOptionsCheckBox").Checked = false);
                // After turning the option off, the host is an empty string rather than the null
                // it held before the first save.
                Assert.Equal(string.Empty, wizard.Get<string>("proxyHost2"));
                Assert.False(wizard.Do(() => Tabs(wizard).TabPages.Contains(wizard.Get<TabPage>("dateTabPage"))));
            }
        }

        [Fact]
        public void NextShowsTheFolderTreeInPlaceOfTheSourceListAndBackBringsTheListBack()
        {
            using (WizardDriver wizard = new WizardDriver())
            {
                // Next selects tab 1 and shows the folder tree in place of ProductList. Back
                // selects tab 0 and shows the list again.
                wizard.Do(() => wizard.Get<ToolStripButton>("NextButton").PerformClick());
                Assert.Equal(1, wizard.Do(() => Tabs(wizard).SelectedIndex));
                Assert.False(wizard.Do(() => wizard.Get<ObjectListView>("ProductList").Visible));
                Assert.True(wizard.Do(() => wizard.Get<TreeView>("folderTree").Visible));

                wizard.Do(() => wizard.Get<ToolStripButton>("BackButton").PerformClick());
                Assert.Equal(0, wizard.Do(() => Tabs(wizard).SelectedIndex));
                Assert.True(wizard.Do(() => wizard.Get<ObjectListView>("ProductList").Visible));
            }
        }

        [Fact]
        public void ClearEmptiesTheSignInBoxesOnlyAfterAYes()
        {
            using (WizardDriver wizard = new WizardDriver())
            {
                wizard.Do(() =>
                {
                    wizard.Get<TextBox>("FilterTextBox").Text = MailServer.User;
                    wizard.Get<TextBox>("QueryTextBox").Text = MailServer.Password;
                });
                // CancelButton asks before clearing. Its question, recorded as 63547, is answered
                // No here, so the user name must remain.
                wizard.Answers = new[] { DialogResult.No };
                wizard.Click("CancelButton");
                Assert.True(wizard.WaitUntil(() => wizard.Messages.Contains("63547")));
                Assert.Equal(MailServer.User, wizard.Do(() => wizard.Get<TextBox>("FilterTextBox").Text));

                wizard.Answers = new[] { DialogResult.Yes };
                wizard.Click("CancelButton");
                // The two texts are joined, so the result is empty only when both boxes were
                // cleared.
                Assert.True(wizard.WaitUntil(() => wizard.Do(() => wizard.Get<TextBox>("FilterTextBox").Text + wizard.Get<TextBox>("QueryTextBox").Text) == string.Empty));
            }
        }

        [Fact]
        public void FilterAndOptionBoxesShowAndEnableTheirControls()
        {
            using (WizardDriver wizard = new WizardDriver())
            {
                wizard.Do(() => Tabs(wizard).SelectedIndex = 1);
                // On tab 1, subjectTextBox stays hidden until IncludeHistoryCheckBox is ticked,
                // which also shows filtersPanel.
                Assert.False(wizard.Do(() => wizard.Get<TextBox>("subjectTextBox").Visible));
                wizard.Do(() => wizard.Get<CheckBox>("IncludeHistoryCheckBox").Checked = true);
                Assert.True(wizard.Do(() => wizard.Get<Panel>("filtersPanel").Visible && wizard.Get<TextBox>("subjectTextBox").Visible));

                wizard.Do(() => wizard.Get<CheckBox>("autoSaveCheckBox").Checked = true);
                Assert.True(wizard.Do(() => wizard.Get<ComboBox>("presetComboBox").Enabled));
                // Picking the fourth preset, index 3, is expected to set totalCount to 3.
                wizard.Do(() => wizard.Get<ComboBox>("presetComboBox").SelectedIndex = 3);
                Assert.Equal(3, wizard.Get<int>("totalCount"));
            }
        }

        [Fact]
        public void BrowseMakesATimeStampedFolderInTheChosenPlace()
        {
            string place = Path.Combine(Path.GetTempPath(), "quaderio-browse");
            Directory.CreateDirectory(place);
            using (WizardDriver wizard = new WizardDriver())
            {
                // The job row is picked by hand here, as PickJob does, and the wait checks that
                // ProviderType follows.
                wizard.Do(() => wizard.Get<ObjectListView>("ItemList").SelectedIndex = 2);
                wizard.Click("ItemList");
                Assert.True(wizard.WaitUntil(() => wizard.Get<int>("ProviderType") == 2));
                wizard.Click("BrowseButton");
                // The fill runs on the UI thread before the accept button is pressed, setting
                // archiveFolderDialog's path to the prepared place.
                wizard.AcceptDialog(dialog => wizard.Get<FolderBrowserDialog>("archiveFolderDialog").SelectedPath = place);
                // The path box must begin with the chosen place followed by 42619, and that folder
                // must exist, so the browse step creates it.
                Assert.True(wizard.WaitUntil(() => wizard.Do(() => wizard.Get<TextBox>("pathTextBox").Text).StartsWith(place + "42619")));
                Assert.True(Directory.Exists(wizard.Do(() => wizard.Get<TextBox>("pathTextBox").Text)));
            }
            // Deletes the place together with the folder the wizard made in it.
            Directory.Delete(place, true);
        }

        [Fact]
        public void ResizingTheWindowLaysOutItsTabsForTheNormalState()
        {
            using (WizardDriver wizard = new WizardDriver())
            {
                // Without a window manager the window cannot be maximized here: only the normal state is seen.
                wizard.Do(() => wizard.Form.Width += 40);
                // After widening the window by 40 pixels, MainTabs must sit at (0, 110) with a
                // size of 269 by 280.
                Assert.Equal(new System.Drawing.Rectangle(0, 110, 269, 280), wizard.Do(() => Tabs(wizard).Bounds));
            }
        }

        [Fact]
        public void HelpButtonsAndLinksStartTheTargetsTheCodeNames()
        {
            // Each target is a string id; a program of that name on the PATH records its start.
            string bin = Path.Combine(Path.GetTempPath(), "quaderio-targets");
            string started = Path.Combine(bin, "started");
            Directory.CreateDirectory(bin);
            foreach (string target in new[] { "70256", "67456", "5285" })
            {
                // Each script appends its own name to the started file, so the file's lines show
                // which targets ran and how often.
                File.WriteAllText(Path.Combine(bin, target), "#!/bin/sh\necho " + target + " >> " + started + "\n");
                // The scripts need the execute bit to be started by name. WaitForExit makes sure
                // it is set before the wizard runs.
                Process.Start("chmod", "+x " + Path.Combine(bin, target)).WaitForExit();
            }
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepended with the Unix separator, so these scripts are found before any other
            // program of the same name.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                using (WizardDriver wizard = new WizardDriver())
                {
                    // Three triggers follow: the User guide menu item, the Help button on the
                    // first tab with row 0 picked, and the first link of helpLinkLabel.
                    wizard.Do(() => wizard.Get<ToolStrip>("wizardToolStrip").Items.Cast<ToolStripItem>().First(item => item.Text == "User guide").PerformClick());
                    wizard.Do(() => wizard.Get<ObjectListView>("ProductList").SelectedIndex = 0);
                    wizard.Do(() => wizard.Get<TabControl>("MainTabs").TabPages[0].Controls.OfType<Button>().First(button => button.Text == "Help").PerformClick());
                    LinkLabel link = wizard.Get<LinkLabel>("helpLinkLabel");
                    // OnLinkClicked is protected, so the link click is raised by reflection with
                    // the label's first link, as a mouse click would.
                    wizard.Do(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }));
                    Assert.True(wizard.WaitUntil(() => File.Exists(started) && File.ReadAllLines(started).Length == 3, 20));
                    // Sorted before comparing, since the three programs may finish in any order.
                    Assert.Equal(new[] { "5285", "67456", "70256" }, File.ReadAllLines(started).OrderBy(line => line).ToArray());
                }
            }
            finally
            {
                // PATH is restored and the scripts removed even when an assertion fails.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(bin, true);
            }
        }
    }
}
