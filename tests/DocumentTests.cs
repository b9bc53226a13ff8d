using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Xunit;

namespace QuadeRio.Tests
{
    /// <summary>Runs an export job on alice's seeded mailbox as a user does.</summary>
    static class Export
    {
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "quaderio-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // Signs in, ticks the named folders (with their subfolders), picks the job's row, sets the
        // output path, presses Start and waits for the job's thread to end.
        public static WizardDriver Run(int job, string path, params string[] folders)
        {
            MailServer.Start();
            WizardDriver wizard = new WizardDriver();
            wizard.Do(() => wizard.Get<ObjectListView>("ProductList").SelectedIndex = 2);
            wizard.Do(() =>
            {
                wizard.Get<TextBox>("hostTextBox").Text = MailServer.Host;
                wizard.Get<TextBox>("portTextBox").Text = MailServer.Port.ToString();
                wizard.Get<TextBox>("FilterTextBox").Text = MailServer.User;
                wizard.Get<TextBox>("QueryTextBox").Text = MailServer.Password;
            });
            wizard.Click("browseButton");
            TreeView tree = wizard.Get<TreeView>("folderTree");
            Func<string, TreeNode> node = name => wizard.Do(() => Nodes(tree.Nodes).FirstOrDefault(n => (n.Tag as string ?? "").StartsWith(name + "10861")));
            Assert.True(wizard.WaitUntil(() => folders.All(name => node(name) != null) && !wizard.Get<System.ComponentModel.BackgroundWorker>("loadWorker").IsBusy));
            foreach (string name in folders)
                wizard.Do(() => node(name).Checked = true);
            wizard.Do(() => wizard.Get<ObjectListView>("ItemList").SelectedIndex = job);
            wizard.Click("ItemList");
            Assert.True(wizard.WaitUntil(() => wizard.Get<int>("ProviderType") == job));
            wizard.Do(() => wizard.Get<TextBox>("pathTextBox").Text = path);
            wizard.Click("ActionButton");
            Func<Thread> scanThread = () => (Thread)typeof(Wizard).GetField("scanThread", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(wizard.Form);
            Assert.True(wizard.WaitUntil(() => scanThread() != null));
            Assert.True(wizard.WaitUntil(() => !scanThread().IsAlive, 120));
            return wizard;
        }

        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in Nodes(node.Nodes))
                    yield return child;
            }
        }
    }
}
