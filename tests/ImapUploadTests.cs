using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Xunit;

namespace QuadeRio.Tests
{
    public class ImapUploadTests : IDisposable
    {
        // The root folder of a copy: the time-stamp title the start writes, whose format is string 9757.
        const string Root = "9757";

        public ImapUploadTests()
        {
            MailServer.Start();
            Dispose();
        }

        // Leaves the target account as seeded: only its INBOX (subfolders go first).
        public void Dispose()
        {
            foreach (string name in Target("mailbox list").Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0 && line != "INBOX").OrderByDescending(line => line.Length))
                Target("mailbox delete -s \"" + name + "\"");
        }

        static string Target(string command)
        {
            string[] words = command.Split(new[] { ' ' }, 3);
            return MailServer.Doveadm(words[0] + " " + words[1] + " -u " + MailServer.TargetUser + (words.Length > 2 ? " " + words[2] : ""));
        }

        // Fills the target account, presses Start and waits until the job and its upload thread have ended.
        static void Start(WizardDriver wizard, string password, bool replace = false, int port = MailServer.Port)
        {
            wizard.Do(() =>
            {
                wizard.Get<TextBox>("emailTextBox").Text = MailServer.TargetUser;
                wizard.Get<TextBox>("passwordTextBox").Text = password;
                wizard.Get<TextBox>("serverTextBox").Text = MailServer.Host;
                wizard.Get<TextBox>("portTextBox").Text = port.ToString();
                wizard.Get<CheckBox>("deleteCheckBox").Checked = replace;
                typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(wizard.Get<Button>("ActionButton"), new object[] { EventArgs.Empty });
            });
            Assert.True(wizard.WaitUntil(() => !wizard.Get<BackgroundWorker>("exportWorker").IsBusy && wizard.Get<Thread>("scanThread")?.IsAlive != true, 300));
        }

        // Name and message count of every folder of the target account, as the server reports them.
        static string[] TargetFolders()
        {
            return Target("mailbox status messages *").Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0).OrderBy(line => line).ToArray();
        }

        // The ticked folders arrived under the given root with all their messages (the names join the levels with string 29675).
        static void AssertCopied(string root)
        {
            string[] folders = TargetFolders();
            Assert.Contains(folders, folder => folder.StartsWith(root) && folder.EndsWith("INBOX messages=3") && folder != "INBOX messages=3");
            Assert.Contains(folders, folder => folder.StartsWith(root) && folder.EndsWith("Work messages=2"));
        }

        [Fact]
        public void Row28CopiesTheTickedFoldersIntoTheTargetAccount()
        {
            using (WizardDriver wizard = WizardDriver.SignIn(2, "INBOX", "Work"))
            {
                wizard.Set("ProviderType", 28);
                Start(wizard, MailServer.TargetPassword);
                Assert.Contains(Root + " messages=0", TargetFolders());
                AssertCopied(Root);
            }
        }

        [Fact]
        public void Row18CopiesThroughItsProviderHostName()
        {
            using (WizardDriver wizard = WizardDriver.SignIn(2, "INBOX", "Work"))
            {
                wizard.PickJob(18);
                // The alternative client signs in at the provider's host name, which the hosts file points here.
                wizard.Do(() => wizard.Get<CheckBox>("chilkatCheckBox").Checked = true);
                Start(wizard, MailServer.TargetPassword);
                // Row 18 copies into a folder named after the source account under the root.
                AssertCopied(Root + "29675" + MailServer.User);
            }
        }

        [Fact]
        public void TheDeleteOptionReplacesTheEarlierCopy()
        {
            using (WizardDriver wizard = WizardDriver.SignIn(2, "INBOX", "Work"))
            {
                wizard.Set("ProviderType", 28);
                // An earlier copy under the root that the start names.
                Target("mailbox create " + Root + "/58157/INBOX");
                Start(wizard, MailServer.TargetPassword, true);
                Assert.DoesNotContain(TargetFolders(), folder => folder.StartsWith(Root));
                AssertCopied("58157");
            }
        }

        [Fact]
        public void ARefusedTargetSignInWarnsAndResetsTheForm()
        {
            using (WizardDriver wizard = WizardDriver.SignIn(2, "INBOX", "Work"))
            {
                wizard.Set("ProviderType", 28);
                Start(wizard, "wrong");
                Assert.Contains("Invalid folder path.", wizard.Messages);
                Assert.Equal("&Start", wizard.Do(() => wizard.Get<Button>("ActionButton").Text));
                Assert.Equal(new[] { "INBOX messages=1" }, TargetFolders());
                // A port where no server listens warns the same way and starts no copy.
                Start(wizard, MailServer.TargetPassword, port: 1);
                Assert.Equal(2, wizard.Messages.Count(message => message == "Invalid folder path."));
                Assert.Equal("&Start", wizard.Do(() => wizard.Get<Button>("ActionButton").Text));
            }
        }
    }
}
