using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QuadeRio;

namespace QuadeRio.Tests
{
    /// <summary>The local mail server of stubs/mailserver, started once per test run.</summary>
    public static class MailServer
    {
        public const string Host = "127.0.0.1";
        public const int Port = 993;
        public const string User = "alice@quaderio.test";
        public const string Password = "alice-pass";
        public const string TargetUser = "bob@quaderio.test";
        public const string TargetPassword = "bob-pass";
        static readonly object gate = new object();
        static bool started;

        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "QuadeRio.slnx")))
                    dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                return dir;
            }
        }

        /// <summary>Starts the server with its seeded mailboxes, unless it is running already.</summary>
        public static void Start()
        {
            lock (gate)
            {
                if (started)
                    return;
                try
                {
                    using (TcpClient probe = new TcpClient(Host, Port))
                    {
                    }
                }
                catch (SocketException)
                {
                    Run("/bin/bash", Path.Combine(RepoRoot, "stubs", "mailserver", "start.sh"));
                }
                started = true;
            }
        }

        /// <summary>Runs doveadm against the running server, e.g. to read a mailbox's state.</summary>
        public static string Doveadm(string arguments)
        {
            return Run("doveadm", "-c /tmp/quaderio-mail/dovecot.conf " + arguments);
        }

        /// <summary>Adds a folder to alice's mailbox holding the messages given, for as long as the
        /// result is not disposed.</summary>
        public static IDisposable AddFolder(string folder, params string[] messages)
        {
            Doveadm("mailbox create -u " + User + " " + folder);
            foreach (string message in messages)
            {
                string file = Path.GetTempFileName();
                File.WriteAllText(file, message.Replace("\n", "\r\n"));
                Run("/bin/sh", "-c \"doveadm -c /tmp/quaderio-mail/dovecot.conf save -u " + User + " -m " + folder + " < " + file + "\"");
                File.Delete(file);
            }
            return new Removal(() =>
            {
                Doveadm("expunge -u " + User + " mailbox " + folder + " all");
                Doveadm("mailbox delete -u " + User + " " + folder);
            });
        }

        sealed class Removal : IDisposable
        {
            readonly Action remove;
            public Removal(Action remove) { this.remove = remove; }
            public void Dispose() { remove(); }
        }

        /// <summary>Holds the server's processes (a held server answers nothing) or lets them go on.</summary>
        public static void Hold(bool hold)
        {
            Run("pkill", (hold ? "-STOP" : "-CONT") + " -f dovecot");
        }

        static string Run(string file, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }

    /// <summary>
    /// Runs a real Wizard on a UI thread of its own, as a user starts it, and gives the test access
    /// to its private fields and handlers. Every message box that opens is recorded and answered
    /// with the first button whose result is in Answers (by default Yes, then OK).
    /// </summary>
    public sealed class WizardDriver : IDisposable
    {
        static readonly Type messageBoxForm = typeof(Form).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm");
        public readonly Wizard Form;
        public readonly List<string> Messages = new List<string>();
        public DialogResult[] Answers = { DialogResult.Yes, DialogResult.OK };
        readonly System.Threading.Timer answerer;

        // Mono's WindowsFormsSynchronizationContext posts every worker's completion to a control of the
        // first thread that ran a message loop, so all wizards live on one UI thread that outlives them.
        static Control uiHost;

        static Control UiHost()
        {
            lock (messageBoxForm)
            {
                if (uiHost == null)
                {
                    // A finished job opens its folder with the program named by string 29581 or with
                    // explorer.exe: the stand-ins of stubs/opener on the PATH, as the README's start puts them.
                    string opener = Path.Combine(MailServer.RepoRoot, "stubs", "opener");
                    Environment.SetEnvironmentVariable("PATH", opener + ":" + Environment.GetEnvironmentVariable("PATH"));
                    ManualResetEvent ready = new ManualResetEvent(false);
                    Thread uiThread = new Thread(() =>
                    {
                        uiHost = new Control();
                        uiHost.CreateControl();
                        ready.Set();
                        Application.Run();
                    });
                    uiThread.IsBackground = true;
                    uiThread.SetApartmentState(ApartmentState.STA);
                    uiThread.Start();
                    ready.WaitOne();
                }
                return uiHost;
            }
        }

        public WizardDriver()
        {
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            ManualResetEvent shown = new ManualResetEvent(false);
            Wizard form = null;
            UiHost().Invoke(new MethodInvoker(() =>
            {
                form = new Wizard();
                form.Shown += (sender, e) => shown.Set();
                form.Show();
            }));
            answerer = new System.Threading.Timer(state => AnswerMessageBoxes(), null, 200, 200);
            if (!shown.WaitOne(60000))
                throw new TimeoutException("the wizard did not come up");
            Form = form;
        }

        void AnswerMessageBoxes()
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
            {
                // A box that another thread's dialog has disabled ignores a click: it is answered later.
                if (box.GetType() != messageBoxForm || box.Tag as string == "answered" || !box.Enabled)
                    continue;
                Button[] buttons = (Button[])messageBoxForm.GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                // Mono's message box buttons carry no DialogResult: their caption names it.
                Button answer = Answers.Select(result => buttons.FirstOrDefault(b => b != null && (b.DialogResult == result || b.Text.Replace("&", "") == result.ToString()))).FirstOrDefault(b => b != null);
                if (answer == null)
                    continue;
                box.Tag = "answered";
                lock (Messages)
                    Messages.Add((string)messageBoxForm.GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                box.BeginInvoke(new MethodInvoker(answer.PerformClick));
            }
        }

        /// <summary>
        /// Opens the wizard and signs in to alice's seeded mailbox as a user does: the port typed
        /// first (the box is read when the source row is picked, and the host box cleared), then the
        /// row, the server, the account, any settings given and "Sign in".
        /// </summary>
        public static WizardDriver Open(int sourceRow, string port, string password, Action<WizardDriver> settings = null)
        {
            MailServer.Start();
            WizardDriver wizard = new WizardDriver();
            wizard.Do(() =>
            {
                wizard.Get<TextBox>("portTextBox").Text = port;
                wizard.Get<BrightIdeasSoftware.ObjectListView>("ProductList").SelectedIndex = sourceRow;
                wizard.Get<TextBox>("hostTextBox").Text = MailServer.Host;
                wizard.Get<TextBox>("FilterTextBox").Text = MailServer.User;
                wizard.Get<TextBox>("QueryTextBox").Text = password;
            });
            settings?.Invoke(wizard);
            wizard.Click("browseButton");
            return wizard;
        }

        /// <summary>Signs in on the source row given and ticks the folders named once the tree has loaded.</summary>
        public static WizardDriver SignIn(int sourceRow, params string[] folders)
        {
            WizardDriver wizard = Open(sourceRow, MailServer.Port.ToString(), MailServer.Password);
            TreeView tree = wizard.Get<TreeView>("folderTree");
            if (!wizard.WaitUntil(() => wizard.Do(() => folders.All(folder => Find(tree.Nodes, folder) != null) && !wizard.Get<BackgroundWorker>("loadWorker").IsBusy)))
                throw new TimeoutException("folder tree: " + wizard.Do(() => wizard.Get<Label>("StatusLabel").Text) + " " + string.Join(" | ", wizard.Messages));
            wizard.Do(() => Array.ForEach(folders, folder => Find(tree.Nodes, folder).Checked = true));
            return wizard;
        }

        /// <summary>The node of a folder: its label is the name, string 10861 and the count.</summary>
        public static TreeNode Find(TreeNodeCollection nodes, string folder)
        {
            foreach (TreeNode node in nodes)
            {
                TreeNode found = (node.Tag as string ?? node.Text).StartsWith(folder + "10861") ? node : Find(node.Nodes, folder);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Picks the job row as a user does.</summary>
        public void PickJob(int job)
        {
            Do(() => Get<BrightIdeasSoftware.ObjectListView>("ItemList").SelectedIndex = job);
            Click("ItemList");
            if (!WaitUntil(() => Get<int>("ProviderType") == job))
                throw new TimeoutException("job row " + job);
        }

        public bool JobEnded()
        {
            Thread job = Get<Thread>("scanThread");
            return job != null && !job.IsAlive;
        }

        /// <summary>Runs code on the wizard's UI thread and waits for it.</summary>
        public T Do<T>(Func<T> action)
        {
            return (T)Form.Invoke(action);
        }

        public void Do(Action action)
        {
            Form.Invoke(action);
        }

        public T Get<T>(string field)
        {
            return Do(() => (T)Member(field).GetValue(Form));
        }

        public void Set(string field, object value)
        {
            Do(() => Member(field).SetValue(Form, value));
        }

        static FieldInfo Member(string field)
        {
            return typeof(Wizard).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }

        /// <summary>Calls a handler or method of the wizard on its UI thread without waiting.</summary>
        public void Post(string method, params object[] arguments)
        {
            MethodInfo info = typeof(Wizard).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            Form.BeginInvoke(new MethodInvoker(() => info.Invoke(Form, arguments)));
        }

        /// <summary>Raises a control's Click event the way a mouse click does.</summary>
        public void Click(string control)
        {
            Control target = Get<Control>(control);
            Form.BeginInvoke(new MethodInvoker(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { EventArgs.Empty })));
        }

        public bool WaitUntil(Func<bool> condition, int seconds = 60)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                if (condition())
                    return true;
                Thread.Sleep(200);
            }
            return false;
        }

        /// <summary>
        /// Lets a job that still runs come to its end (its closing boxes are answered), then
        /// closes the window without the exit question.
        /// </summary>
        public void Dispose()
        {
            if (Form.IsDisposed)
                return;
            WaitUntil(() => !Do(() => (Get<Thread>("scanThread")?.IsAlive ?? false) || Get<BackgroundWorker>("exportWorker").IsBusy || Get<BackgroundWorker>("loadWorker").IsBusy), 180);
            answerer.Dispose();
            Do(Form.Dispose);
        }

        /// <summary>
        /// Waits for a dialog the wizard opened (a file or folder dialog, a picker), lets fill
        /// set it up on the UI thread, then presses its accept button as a user does.
        /// </summary>
        public void AcceptDialog(Action<Form> fill = null)
        {
            Form dialog = null;
            if (!WaitUntil(() => (dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.AcceptButton != null && f.GetType() != messageBoxForm)) != null, 30))
                throw new TimeoutException("no dialog opened");
            dialog.Invoke(new MethodInvoker(() =>
            {
                fill?.Invoke(dialog);
                dialog.AcceptButton.PerformClick();
            }));
        }
    }
}
