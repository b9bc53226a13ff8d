using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Xunit;

namespace QuadeRio.Tests
{
    // The Exchange stand-in's server: <root>/<host>/<mailbox address>/.password and the mailbox's folders of .eml files.
    public class ExchangeTests : IDisposable
    {
        /// <summary>
        /// The GUID makes each test's root unique. The directory itself is created by the first
        /// Mailbox call, since CreateDirectory also builds any missing parents.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "quaderio-exchange-" + Guid.NewGuid().ToString("N"));

        public ExchangeTests()
        {
            Environment.SetEnvironmentVariable("QUADERIO_EXCHANGE_ROOT", root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        // A mailbox with its password, optionally filled with a copy of a seeded account's folders.
        string Mailbox(string host, string address, string password, string seed = null)
        {
            string mailbox = Path.Combine(root, host, address);
            Directory.CreateDirectory(mailbox);
            // The password is written with a trailing newline.
            File.WriteAllText(Path.Combine(mailbox, ".password"), password + "\n");
            if (seed != null)
                foreach (string file in Directory.GetFiles(seed, "*.eml", SearchOption.AllDirectories))
                {
                    // Keeps the path relative to the seed. For example, with seed ".../alice" and
                    // file ".../alice/INBOX/01.eml", the +1 skips the separator and gives
                    // "INBOX/01.eml".
                    string copy = Path.Combine(mailbox, file.Substring(seed.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
            return mailbox;
        }

        static string Seed(string folder)
        {
            // GetFullPath resolves "..", so Seed("../" + TargetUser) names the target user's
            // folder beside alice's. Combining with "" leaves no trailing separator, which the
            // Substring in Mailbox relies on.
            return Path.GetFullPath(Path.Combine(MailServer.RepoRoot, "stubs", "mailserver", "seed", MailServer.User, folder));
        }

        static string[] Subjects(string folder)
        {
            // Sorting makes the comparison ignore file order. Repeated subjects still count once
            // each.
            return Directory.GetFiles(folder, "*.eml").Select(file => MimeKit.MimeMessage.Load(file).Subject).OrderBy(subject => subject).ToArray();
        }

        // Types the target account and presses Start; the job ends when its workers have.
        static void Start(WizardDriver wizard, string server, string password)
        {
            wizard.Do(() =>
            {
                wizard.Get<TextBox>("serverTextBox").Text = server;
                wizard.Get<TextBox>("emailTextBox").Text = MailServer.TargetUser;
                wizard.Get<TextBox>("passwordTextBox").Text = password;
            });
            wizard.Click("ActionButton");
            wizard.Do(() => { });
            // Both conditions must hold within 300. With no scan thread, `?.IsAlive` is null, and
            // null != true is true, so a job that never starts a scan still counts as ended.
            Assert.True(wizard.WaitUntil(() => !wizard.Get<BackgroundWorker>("exportWorker").IsBusy && wizard.Get<Thread>("scanThread")?.IsAlive != true, 300));
        }

        // The ticked INBOX and Work arrived with their messages in one copy, under a folder named by the start
        // (levels joined with string 29675 within a name, '/' between the tree's levels).
        static void AssertCopied(string mailbox)
        {
            // The copy's folder name is the three given strings and the user joined into one
            // level, not nested directories.
            string copy = Path.Combine(mailbox, "9757" + "29675" + MailServer.User + "29675" + "58157");
            Assert.Equal(Subjects(Seed("INBOX")), Subjects(Path.Combine(copy, "INBOX")));
            Assert.Equal(Subjects(Seed("Work")), Subjects(Path.Combine(copy, "Work")));
        }

        [Fact]
        public void Row26CopiesTheTickedFoldersIntoTheServersMailbox()
        {
            // No seed is given, so the mailbox holds only .password; any folder that appears later
            // comes from the job.
            string mailbox = Mailbox("exchange.quaderio.test", MailServer.TargetUser, MailServer.TargetPassword);
            using (WizardDriver wizard = WizardDriver.SignIn(2, "INBOX", "Work"))
            {
                // Row 26 lies behind the edition gate: the job is chosen as its row does.
                wizard.Set("ProviderType", 26);
                Start(wizard, "exchange.quaderio.test", MailServer.TargetPassword);
                AssertCopied(mailbox);
            }
        }

        [Fact]
        public void Row19SignsInAtTheFirstEndpointThatAnswers()
        {
            // Only the second endpoint of the list (string 74963) has the mailbox.
            string mailbox = Mailbox("74963", MailServer.TargetUser, MailServer.TargetPassword);
            using (WizardDriver wizard = WizardDriver.SignIn(2, "INBOX", "Work"))
            {
                wizard.PickJob(19);
                // The server box is left empty, so the job has to find the mailbox through its
                // endpoint list.
                Start(wizard, "", MailServer.TargetPassword);
                AssertCopied(mailbox);
                // The endpoint that answered is expected in secondaryImageKey.
                Assert.Equal("74963", wizard.Get<string>("secondaryImageKey"));
            }
        }

        [Fact]
        public void AnEmptyPasswordWarnsAndCopiesNothing()
        {
            // The mailbox has the right password, yet the single-space password typed below must
            // still stop the job.
            string mailbox = Mailbox("70523", MailServer.TargetUser, MailServer.TargetPassword);
            using (WizardDriver wizard = WizardDriver.SignIn(2, "INBOX", "Work"))
            {
                wizard.PickJob(19);
                Start(wizard, "", " ");
                Assert.Contains("74836", wizard.Messages);
                // Only the .password file may be present, so no folder may have been created.
                Assert.Empty(Directory.GetDirectories(mailbox));
            }
        }

        // Signs in to the Exchange server source (stage 41) with alice's mailbox, as a user does.
        static WizardDriver SignInToExchange(bool admin)
        {
            WizardDriver wizard = new WizardDriver();
            // Selecting row 41 of the product list should move the wizard to auth stage 41.
            wizard.Do(() => wizard.Get<ObjectListView>("ProductList").SelectedIndex = 41);
            Assert.Equal(41, wizard.Get<int>("authStage"));
            wizard.Do(() =>
            {
                wizard.Get<TextBox>("hostTextBox").Text = "exchange.quaderio.test";
                wizard.Get<TextBox>("FilterTextBox").Text = MailServer.User;
                wizard.Get<TextBox>("QueryTextBox").Text = MailServer.Password;
                // The admin box is shown only behind the edition gate.
                wizard.Get<CheckBox>("groupExpandCheck").Checked = admin;
            });
            wizard.Click("browseButton");
            return wizard;
        }

        [Fact]
        public void AnExchangeSourceListsTheMailboxFoldersWithTheirCounts()
        {
            // Seed("") copies every one of alice's seeded folders.
            Mailbox("exchange.quaderio.test", MailServer.User, MailServer.Password, Seed(""));
            using (WizardDriver wizard = SignInToExchange(false))
            {
                TreeView tree = wizard.Get<TreeView>("folderTree");
                string[] expected = { "Duplicates (3)", "INBOX (3)", "Work (2)", "Reports[1]" };
                // The tree is polled until all expected texts appear somewhere below its first
                // root node. Each text carries its folder's message count.
                Assert.True(wizard.WaitUntil(() => wizard.Do(() => tree.Nodes.Count > 0 && expected.All(All(tree.Nodes[0]).Select(node => node.Text).Contains))));
            }
        }

        [Fact]
        public void TheAdminOptionOffersTheServersMailboxesAndKeepsTheOnesChosen()
        {
            Mailbox("exchange.quaderio.test", MailServer.User, MailServer.Password, Seed(""));
            // The target user's mailbox is filled from that user's own seed folder.
            Mailbox("exchange.quaderio.test", MailServer.TargetUser, MailServer.TargetPassword, Seed("../" + MailServer.TargetUser));
            using (WizardDriver wizard = SignInToExchange(true))
            {
                string[] offered = null;
                // The picker's callback records every entry offered and ticks only the target
                // user's mailbox.
                wizard.AcceptDialog(picker =>
                {
                    CheckedListBox list = picker.Controls.OfType<CheckedListBox>().Single();
                    offered = list.Items.Cast<string>().ToArray();
                    list.SetItemChecked(Array.FindIndex(offered, item => item.Contains(MailServer.TargetUser)), true);
                });
                // Two entries are offered, one for each mailbox created on the host.
                Assert.Equal(2, offered.Length);
                Assert.True(wizard.WaitUntil(() => wizard.Do(() => wizard.Get<System.Collections.Generic.List<string>>("folderNames2").SequenceEqual(new[] { MailServer.TargetUser }))));
                TreeView tree = wizard.Get<TreeView>("folderTree");
                // The tree should now show the chosen mailbox, whose INBOX holds one message.
                Assert.True(wizard.WaitUntil(() => wizard.Do(() => tree.Nodes.Count > 0 && All(tree.Nodes[0]).Any(node => node.Text == "INBOX (1)"))));
            }
        }

        [Fact]
        public void TheAdminGridNeedsAMailboxPickedFromItsMenuBeforeItCopies()
        {
            // The admin's mailbox and one other; the source account has none on this server.
            Mailbox("exchange.quaderio.test", MailServer.TargetUser, MailServer.TargetPassword);
            // An empty third mailbox to be picked as the destination.
            Mailbox("exchange.quaderio.test", "carol@quaderio.test", "carol-pass");
            using (WizardDriver wizard = WizardDriver.SignIn(2, "INBOX", "Work"))
            {
                // Row 26 and its admin option, on the job page, lie behind the edition gate.
                wizard.Do(() => wizard.Get<TabControl>("MainTabs").SelectedTab.Controls.OfType<Button>().First(button => button.Text == "Next").PerformClick());
                wizard.Set("ProviderType", 26);
                wizard.Do(() =>
                {
                    CheckBox admin = wizard.Get<CheckBox>("SingleFileOptionCheckBox");
                    // Made visible by hand, because the edition gate hides it.
                    admin.Visible = true;
                    admin.Checked = true;
                });
                Start(wizard, "exchange.quaderio.test", MailServer.TargetPassword);
                DataGridView grid = wizard.Get<DataGridView>("settingsGrid");
                ContextMenuStrip menu = wizard.Get<ContextMenuStrip>("gridContextMenu");
                // Before any pick, the first row pairs the source account with the string "10869".
                Assert.Equal(new object[] { MailServer.User, "10869" }, wizard.Do(() => new[] { grid.Rows[0].Cells[0].Value, grid.Rows[0].Cells[1].Value }));
                // The menu lists the two mailboxes on the server.
                Assert.Equal(2, wizard.Do(() => menu.Items.Count));

                // Saved with no mailbox picked, the grid warns and nothing starts.
                wizard.Do(() => wizard.Get<Button>("saveButton").PerformClick());
                Assert.True(wizard.WaitUntil(() => wizard.Messages.Contains("69970")));
                // A null scanThread shows that no job was started.
                Assert.Null(wizard.Get<Thread>("scanThread"));

                // Clicking the row's count cell opens the menu of the server's mailboxes; the user picks one and saves.
                wizard.Do(() =>
                {
                    // OnCellClick is protected, so it is invoked through reflection. The arguments
                    // are column 2, row 0: the count cell of the first row.
                    typeof(DataGridView).GetMethod("OnCellClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { new DataGridViewCellEventArgs(2, 0) });
                    menu.Items.Cast<ToolStripItem>().First(item => item.Text.Contains("carol@quaderio.test")).PerformClick();
                });
                Assert.Contains("carol@quaderio.test", wizard.Do(() => grid.Rows[0].Cells[1].Value as string));
                wizard.Do(() => wizard.Get<Button>("saveButton").PerformClick());
                Assert.True(wizard.WaitUntil(() => wizard.JobEnded(), 120));
                // The seeded mailboxes hold no .eml files, so all files come from the copy:
                // INBOX's 3 plus Work's 2 give 5.
                Assert.Equal(5, Directory.GetFiles(root, "*.eml", SearchOption.AllDirectories).Length);
            }
        }

        static TreeNode[] All(TreeNode node)
        {
            // Flattens the whole tree below the node in depth-first order, leaving out the node
            // itself.
            return node.Nodes.Cast<TreeNode>().SelectMany(child => new[] { child }.Concat(All(child))).ToArray();
        }
    }
}
