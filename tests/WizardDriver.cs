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
        readonly Thread uiThread;
        readonly System.Threading.Timer answerer;

        // Mono posts the workers' completions of every UI thread to the thread that first made a
        // WindowsFormsSynchronizationContext: a message loop that outlives each wizard's thread.
        static WizardDriver()
        {
            ManualResetEvent made = new ManualResetEvent(false);
            new Thread(() =>
            {
                new WindowsFormsSynchronizationContext();
                made.Set();
                Application.Run();
            }) { IsBackground = true }.Start();
            made.WaitOne();
        }

        public WizardDriver()
        {
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            ManualResetEvent shown = new ManualResetEvent(false);
            Wizard form = null;
            uiThread = new Thread(() =>
            {
                form = new Wizard();
                form.Shown += (sender, e) => shown.Set();
                Application.Run(form);
            });
            uiThread.IsBackground = true;
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();
            answerer = new System.Threading.Timer(state => AnswerMessageBoxes(), null, 200, 200);
            if (!shown.WaitOne(60000))
                throw new TimeoutException("the wizard did not come up");
            Form = form;
        }

        void AnswerMessageBoxes()
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (box.GetType() != messageBoxForm || box.Tag as string == "answered")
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
        /// closes the window without the exit question and ends its UI thread, so that no thread
        /// of the wizard outlives the test.
        /// </summary>
        public void Dispose()
        {
            WaitUntil(() => !Do(() => (Get<Thread>("scanThread")?.IsAlive ?? false) || Get<BackgroundWorker>("exportWorker").IsBusy || Get<BackgroundWorker>("loadWorker").IsBusy), 180);
            Form.BeginInvoke(new MethodInvoker(Form.Dispose));
            uiThread.Join(30000);
            answerer.Dispose();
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
