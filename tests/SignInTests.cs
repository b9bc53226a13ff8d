/*
 * Drives the real wizard through sign-in against the local mail server and checks what the user
 * then sees: the folder tree, its labels and the status label. Each test calls WizardDriver.Open
 * with a source row, a port and a password. Open types these in and clicks the sign-in button
 * without waiting, so every check polls with WaitUntil. Controls are read only inside Do, so they
 * are touched on the wizard's UI thread, never on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Xunit;

namespace QuadeRio.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SignInShowsTheSeededFoldersWithTheirCounts()
        {
            using (WizardDriver wizard = WizardDriver.Open(2, "993", MailServer.Password))
            {
                // Each folder node carries its label, name and count cut by string 10861, as the export engine reads it.
                string[] expected = { "Duplicates108613)", "INBOX108613)", "Work108612)", "Work/Reports108611)" };
                TreeView tree = wizard.Get<TreeView>("folderTree");
                // The tags are gathered again on the UI thread at every poll, since the loader
                // keeps adding nodes. The check passes once every expected tag is present,
                // whatever other nodes the tree also holds.
                Assert.True(wizard.WaitUntil(() => expected.All(wizard.Do(() => All(tree.Nodes).Select(node => node.Tag as string).ToArray()).Contains)));
                // The first root node is labelled with the machine name and its first child with
                // 58157. Both labels are read in one UI call.
                Assert.Equal(new[] { Environment.MachineName, "58157" }, wizard.Do(() => new[] { tree.Nodes[0].Text, tree.Nodes[0].Nodes[0].Text }));
                Assert.Equal("User verified.", wizard.Do(() => wizard.Get<Label>("StatusLabel").Text));
            }
        }

        /// <summary>
        /// Walks the tree depth first, yielding each node before its children, so a folder at any
        /// depth is reached.
        /// </summary>
        static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in All(node.Nodes))
                    yield return child;
            }
        }

        [Fact]
        public void AWrongPasswordIsNotAuthorized()
        {
            using (WizardDriver wizard = WizardDriver.Open(2, "993", "wrong"))
                Assert.True(wizard.WaitUntil(() => wizard.Do(() => wizard.Get<Label>("StatusLabel").Text) == "You are not authorized to access this mailbox."));
        }

        [Fact]
        public void WithThePop3SettingsTheSignInChecksTheAccountOverPop3()
        {
            // Open runs this hook after filling the boxes and before the sign-in click, so these
            // two field values are in place when the check starts.
            Action<WizardDriver> pop3 = wizard =>
            {
                wizard.Set("hasSearchCompleted", true);
                wizard.Set("currentSection", "DEFAULT");
            };
            using (WizardDriver wizard = WizardDriver.Open(2, "995", MailServer.Password, pop3))
            {
                TreeView tree = wizard.Get<TreeView>("folderTree");
                Assert.True(wizard.WaitUntil(() => wizard.Do(() => All(tree.Nodes).Any(node => node.Text == "INBOX (3)"))));
            }
            // The same settings with a wrong password must end in the not-authorized status rather
            // than a tree.
            using (WizardDriver wizard = WizardDriver.Open(2, "995", "wrong", pop3))
                Assert.True(wizard.WaitUntil(() => wizard.Do(() => wizard.Get<Label>("StatusLabel").Text) == "You are not authorized to access this mailbox."));
        }

        [Fact]
        public void AnUnreachablePortIsAnInvalidConnection()
        {
            // Nothing answers on port 1, so the sign-in must report a failed connection, not a
            // refused login.
            using (WizardDriver wizard = WizardDriver.Open(2, "1", MailServer.Password))
                Assert.True(wizard.WaitUntil(() => wizard.Do(() => wizard.Get<Label>("StatusLabel").Text) == "Invalid connection, server is wrong or not running."));
        }
    }
}
