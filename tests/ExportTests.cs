/*
 * Runs each export job through the application window against a seeded source mailbox and checks
 * the files the job leaves behind. Most tests call SignIn, which keeps the driver in the session
 * field so that Dispose can disconnect the window's IMAP client and close the driver. Run then
 * picks a job row, types a fresh temporary output path, applies any extra options, and calls
 * Start, which presses the action button and polls the scanThread field until the thread appears
 * and then stops. Files, Named and AttachmentOf locate and read the output, and Filtered reuses
 * Run to drive the filter options.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BrightIdeasSoftware;
using MimeKit;
using Xunit;

namespace QuadeRio.Tests
{
    // The file-export jobs, run from the window against alice's seeded mailbox with INBOX (3
    // messages) and Work (2) ticked. File names and extensions are the string table ids the code
    // builds them from.
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so this field holds at most the
        /// one driver that a test created, and Dispose closes that driver.
        /// </summary>
        WizardDriver session;
        /// <summary>
        /// This is the exact text of the seeded invoice attachment. Decoded attachment bytes and
        /// saved files are compared against it as UTF-8.
        /// </summary>
        const string Invoice = "Invoice 2026-03: 120.00 EUR";
        const string Plan = "Phase 1: design. Phase 2: build.";

        // Signs in to the source account as a user does (source row 19, IMAP over SSL) and ticks
        // the folders named.
        WizardDriver SignIn(params string[] folders)
        {
            // The driver is stored before anything else can throw, so Dispose still signs out if a
            // later assertion fails.
            session = WizardDriver.SignIn(19, folders);
            // Mono's message boxes leave DialogResult None on their buttons: answer with the first.
            session.Answers = new[] { DialogResult.None };
            return session;
        }

        WizardDriver SignIn()
        {
            // Both seeded folders are ticked, which gives 3 + 2 = 5 messages; the counts of 5
            // below depend on this.
            return SignIn("INBOX", "Work");
        }

        // The window stays signed in to the source for its folder tree: sign out so that the
        // server's per-user connection limit is not reached by later tests.
        public void Dispose()
        {
            // This return is hit only when the test made no driver. The empty-filter test assigns
            // session by hand, so its driver is closed as well.
            if (session == null)
                return;
            // The ?. skips the disconnect when the window holds no client, as happens when it
            // never signed in. The client is read from the window before the driver that owns the
            // window is disposed.
            session.Do(() => session.Get<Chilkat.Imap>("imapClient")?.Disconnect());
            session.Dispose();
        }

        // Picks the job row, points the output at a new folder, presses Start and waits for the
        // job's thread to end; returns the output folder.
        static string Run(WizardDriver wizard, int job, Action options = null)
        {
            // A GUID in N format (32 hex digits, no dashes) gives each run its own folder under
            // the temp path, so runs never see each other's files. The folder itself is not
            // created here.
            string output = Path.Combine(Path.GetTempPath(), "quaderio-export-" + Guid.NewGuid().ToString("N"));
            // The row is picked before the path is typed, because picking a row can fill the path
            // box itself, as the profile test shows. Typing afterwards makes the test's path the
            // one the job reads.
            wizard.PickJob(job);
            wizard.Do(() =>
            {
                wizard.Get<TextBox>("pathTextBox").Text = output;
                // Extra options run in the same Do call after the path is set, so they can read
                // that path back; the template test does this.
                options?.Invoke();
            });
            Start(wizard);
            return output;
        }

        static void Start(WizardDriver wizard)
        {
            wizard.Click("ActionButton");
            // The first wait (limit 30 in WaitUntil's units) ensures scanThread exists. Only after
            // that can IsAlive be read without hitting null; the second wait allows up to 300.
            Assert.True(wizard.WaitUntil(() => wizard.Get<Thread>("scanThread") != null, 30), "job started");
            Assert.True(wizard.WaitUntil(() => !wizard.Get<Thread>("scanThread").IsAlive, 300), "job ended");
        }

        static string[] Files(string folder, string ending)
        {
            // The ending is matched against the full path across every subfolder, so an ending
            // built from several joined ids only has to form the last characters of a file name.
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Where(file => file.EndsWith(ending)).ToArray();
        }

        static string Named(string[] files, string part)
        {
            // Single throws unless exactly one file name contains the part, so a missing message
            // or a duplicated name fails the test at this point.
            return files.Single(file => Path.GetFileName(file).Contains(part));
        }

        static byte[] AttachmentOf(MimeMessage message)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                ((MimePart)message.Attachments.Single()).Content.DecodeTo(stream);
                return stream.ToArray();
            }
        }

        [Fact]
        public void MsgJobWritesOutlookMessagesWithAttachmentsAndOriginalDates()
        {
            WizardDriver wizard = SignIn();
            // With 3 + 2 ticked messages, job row 1 should write 5 Outlook message files, found by
            // the id that their names end with.
            string output = Run(wizard, 1);
            string[] files = Files(output, "41822");
            Assert.Equal(5, files.Length);
            // The reader holds the file open, so it is read inside a using block.
            using (MsgReader.Outlook.Storage.Message msg = new MsgReader.Outlook.Storage.Message(Named(files, "Invoice March")))
            {
                Assert.Equal("Invoice March", msg.Subject);
                // The sent time must be the instant from the seeded Date header, in UTC, and not
                // the time of the export.
                Assert.Equal(new DateTimeOffset(2026, 3, 4, 14, 0, 0, TimeSpan.Zero), msg.SentOn);
                MsgReader.Outlook.Storage.Attachment attachment = (MsgReader.Outlook.Storage.Attachment)msg.Attachments.Single();
                Assert.Equal("invoice.txt", attachment.FileName);
                Assert.Equal(Invoice, Encoding.UTF8.GetString(attachment.Data));
            }
        }

        [Fact]
        public void EmlJobWritesOneFilePerMessageAndLogsEachFolder()
        {
            WizardDriver wizard = SignIn();
            // The job appends to a log that may already hold earlier runs, so the log's current
            // length is recorded first.
            string logFile = wizard.Get<string>("outputFolder") + "29552";
            // When the log does not exist yet, the length is 0 and the Substring call below reads
            // the whole file.
            long logged = File.Exists(logFile) ? new FileInfo(logFile).Length : 0;
            string output = Run(wizard, 2);
            string[] files = Files(output, "43656");
            Assert.Equal(5, files.Length);
            MimeMessage invoice = MimeMessage.Load(Named(files, "Invoice March"));
            Assert.Equal("Invoice March", invoice.Subject);
            Assert.Equal(Invoice, Encoding.UTF8.GetString(AttachmentOf(invoice)));
            // Only the text this run appended is kept, cut at the length recorded before the run.
            string log = File.ReadAllText(logFile).Substring((int)logged);
            // Each ticked folder adds one log line built from joined ids with the folder's message
            // count in two places: 3 for INBOX and 2 for Work.
            Assert.Contains("47678" + "11041" + "3" + "29675" + "3", log);
            Assert.Contains("47678" + "11041" + "2" + "29675" + "2", log);
        }

        [Fact]
        public void EmlVariantJobAddsItsSuffix()
        {
            WizardDriver wizard = SignIn();
            string output = Run(wizard, 3);
            // The variant's ending is the EML id followed by its own suffix id, and all 5 messages
            // must carry it.
            Assert.Equal(5, Files(output, "43656" + "43665").Length);
        }

        [Fact]
        public void MboxJobWritesOneMboxrdFilePerFolder()
        {
            WizardDriver wizard = SignIn();
            string output = Run(wizard, 4);
            string[] files = Files(output, "41769");
            // This job writes one file per folder, not one per message, so 2 files are expected.
            Assert.Equal(2, files.Length);
            string inbox = File.ReadAllText(Named(files, "INBOX"));
            // Each mbox message begins with a line that starts with "From ". mboxrd writes body
            // lines of that form as ">From ", so only separators are counted: 3 for INBOX.
            Assert.Equal(3, inbox.Split('\n').Count(line => line.StartsWith("From ")));
            Assert.Contains("Subject: Invoice March", inbox);
            Assert.Equal(2, File.ReadAllText(Named(files, "Work")).Split('\n').Count(line => line.StartsWith("From ")));
        }

        [Fact]
        public void HtmlJobWritesTheBodyBehindAHeaderBlock()
        {
            WizardDriver wizard = SignIn();
            string output = Run(wizard, 6);
            string[] files = Files(output, "43215");
            Assert.Equal(5, files.Length);
            string html = File.ReadAllText(Named(files, "Invoice March"));
            // The header block comes first in the file, so the body text checked below must follow
            // it.
            Assert.StartsWith("43276", html);
            Assert.Contains("43567Invoice March43472", html);
            Assert.Contains("43594invoice.txt", html);
            Assert.Contains("Please find the invoice attached.", html);
        }

        [Fact]
        public void MhtJobWritesMultipartRelatedFiles()
        {
            WizardDriver wizard = SignIn();
            string output = Run(wizard, 7);
            string[] files = Files(output, "43197");
            Assert.Equal(5, files.Length);
            MimeMessage mht = MimeMessage.Load(Named(files, "Project plan"));
            Assert.Equal("Project plan", mht.Subject);
            // An MHT file is a MIME message with a multipart/related body, so MimeKit can load it
            // and HtmlBody finds its HTML part.
            Assert.IsType<MultipartRelated>(mht.Body);
            Assert.Contains("The plan for the next quarter is attached.", mht.HtmlBody);
        }

        [Fact]
        public void ListJobWritesOneRecordFilePerFolderAndSavesAttachments()
        {
            WizardDriver wizard = SignIn();
            string output = Run(wizard, 12);
            // The record-file ending is two joined ids, and one record file is written per folder.
            string[] files = Files(output, "47081" + "42240");
            Assert.Equal(2, files.Length);
            Assert.Contains("Invoice March", File.ReadAllText(Named(files, "INBOX")));
            Assert.Contains("Meeting notes", File.ReadAllText(Named(files, "Work")));
            // Single requires that each attachment is saved exactly once anywhere in the output
            // tree, beside the record files.
            Assert.Equal(Invoice, File.ReadAllText(Files(output, "invoice.txt").Single()));
            Assert.Equal(Plan, File.ReadAllText(Files(output, "plan.txt").Single()));
        }

        [Fact]
        public void TarJobWritesEmlFilesAndSkipsTheRefusedArchive()
        {
            WizardDriver wizard = SignIn();
            string output = Run(wizard, 14);
            // The EML files go to the output path with an id appended, not to a folder inside the
            // output path.
            Assert.Equal(5, Files(output + "41831", "43656").Length);
            // The check runs in the output's parent, which is the shared temp folder. A
            // *_Backup.tar.gz left there by any other run would also fail this assert.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(output), "*_Backup.tar.gz"));
        }

        [Fact]
        public void ZipJobWritesEmlFilesAndSkipsTheRefusedArchive()
        {
            WizardDriver wizard = SignIn();
            string output = Run(wizard, 16);
            // As with the tar job, the files sit in the output path with an id appended.
            string[] files = Files(output + "66543", "43656");
            Assert.Equal(5, files.Length);
            Assert.Equal(Plan, Encoding.UTF8.GetString(AttachmentOf(MimeMessage.Load(Named(files, "Project plan")))));
        }

        [Fact]
        public void ProfileJobWritesMboxFilesIntoTheMailClientProfile()
        {
            string config = Path.Combine(Path.GetTempPath(), "quaderio-profile-" + Guid.NewGuid().ToString("N"));
            string profiles = config + "68839";
            Directory.CreateDirectory(Path.Combine(profiles, "default69108"));
            // This environment variable is set for the whole process. Tests run one at a time
            // because the assembly disables parallel runs, and the finally block removes the
            // variable again.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            try
            {
                WizardDriver wizard = SignIn();
                wizard.PickJob(15);
                // Picking row 15 fills the path box without help from the test, so the test waits
                // until the box has text instead of typing a path.
                Assert.True(wizard.WaitUntil(() => wizard.Do(() => wizard.Get<TextBox>("pathTextBox").Text.Length > 0)));
                Start(wizard);
                // Each folder gives an mbox file <parent>41672 + 9754 + <name> beside its own folder.
                Assert.Equal(3, File.ReadAllText(Files(profiles, "9754INBOX").Single()).Split('\n').Count(line => line.StartsWith("From ")));
                Assert.Equal(2, File.ReadAllText(Files(profiles, "9754Work").Single()).Split('\n').Count(line => line.StartsWith("From ")));
            }
            finally
            {
                // Passing null deletes the variable, so later tests see the normal profile
                // location.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            }
        }

        [Fact]
        public void TemplateJobWritesFilledTemplatesAndItsOwnZipArchive()
        {
            // One more folder for this test, holding an HTML message whose subject and Cc address
            // hold characters that HTML escapes.
            string output;
            WizardDriver wizard;
            // The folder is added before SignIn so that it appears in the tree and can be ticked.
            // The using block disposes what AddFolder returned once the run is over.
            using (MailServer.AddFolder("Markup", "From: Kim Lee <kim@example.test>\nTo: alice@quaderio.test\nCc: q&a@example.test\nSubject: Q&A <draft>\n"
                + "Date: Thu, 12 Mar 2026 08:00:00 +0000\nMIME-Version: 1.0\nContent-Type: text/html; charset=utf-8\n\n<p>Agenda: <b>budget</b></p>\n"))
            {
                wizard = SignIn("INBOX", "Work", "Markup");
                // The output folder already holds an earlier #-folder and a hidden folder.
                output = Run(wizard, 17, () =>
                {
                    string path = wizard.Get<TextBox>("pathTextBox").Text;
                    Directory.CreateDirectory(Path.Combine(path, "#old"));
                    File.WriteAllText(Path.Combine(path, "#old", "note.txt"), "earlier");
                    Directory.CreateDirectory(Path.Combine(path, ".hidden"));
                    File.WriteAllText(Path.Combine(path, ".hidden", "note.txt"), "hidden");
                });
            }
            string[] files = Files(output, "47310");
            // 3 INBOX messages + 2 Work messages + 1 Markup message give 6 filled templates.
            Assert.Equal(6, files.Length);
            // The subject and date blocks are filled and closed once each.
            Assert.Contains(files, file => File.ReadAllText(file).Contains("<p>Invoice March</div>"));
            // Regex.Matches counts non-overlapping matches, and Assert.Single requires exactly one
            // date block in every file.
            Assert.All(files, file => Assert.Single(Regex.Matches(File.ReadAllText(file), "id=\"thread-date\"")));
            // The HTML message keeps the template's header blocks; its body goes into the body block.
            string html = File.ReadAllText(files.Single(file => File.ReadAllText(file).Contains("budget")));
            // The &, < and > in the subject come out as HTML entities.
            Assert.Contains("<p>Q&amp;A &lt;draft&gt;</div>", html);
            Assert.Contains("q&amp;a@example.test", html);
            // The message's own HTML is inserted as it is, not escaped, inside the template's body
            // block.
            Assert.Contains("<div class=\"message-body decorated-link-container\"><p><p>Agenda: <b>budget</b></p>", html);
            Assert.Equal(Invoice, File.ReadAllText(Files(output, "invoice.txt").Single()));
            // The pattern is matched only directly in the output folder, and exactly one such
            // archive must exist.
            byte[] zip = File.ReadAllBytes(Directory.GetFiles(output, "#BKP_*#").Single());
            // These four bytes are the ZIP local file header signature.
            Assert.Equal(new byte[] { 0x50, 0x4b, 0x03, 0x04 }, zip.Take(4));
            // Decoding the whole archive as text finds this string only if some entry holds it
            // uncompressed.
            Assert.Contains("<p>Meeting notes", Encoding.UTF8.GetString(zip));
            // Both folders are packed as folders, then the #-folder is cleared.
            using (ZipArchive archive = new ZipArchive(new MemoryStream(zip)))
            {
                // Entry names use forward slashes, and each folder keeps its relative path inside
                // the archive.
                Assert.Equal("earlier", new StreamReader(archive.GetEntry("#old/note.txt").Open()).ReadToEnd());
                Assert.Equal("hidden", new StreamReader(archive.GetEntry(".hidden/note.txt").Open()).ReadToEnd());
            }
            Assert.False(Directory.Exists(Path.Combine(output, "#old")));
        }

        [Fact]
        public void AddressJobListsEachAddressOnce()
        {
            WizardDriver wizard = SignIn();
            string output = Run(wizard, 22);
            // The list is written beside the output folder: the code joins it with id 9754.
            string list = File.ReadAllText(output + "9754" + "47081" + "42240");
            foreach (string address in new[] { "carol@example.test", "dave@example.test", "erin@example.test", "frank@example.test", "grace@example.test", "alice@quaderio.test" })
                Assert.Equal(1, list.Split(new[] { address }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void AttachmentJobSavesEachAttachment()
        {
            WizardDriver wizard = SignIn();
            string output = Run(wizard, 23);
            // Every file in the tree is counted, so the job must write the two attachments and
            // nothing else.
            string[] files = Directory.GetFiles(output, "*", SearchOption.AllDirectories);
            Assert.Equal(2, files.Length);
            // Each file is identified by its content, not by its name.
            Assert.Contains(files, file => File.ReadAllText(file) == Invoice);
            Assert.Contains(files, file => File.ReadAllText(file) == Plan);
        }

        [Fact]
        public void SizeNamedEmlJobBehindTheEditionGateWritesEmlFiles()
        {
            WizardDriver wizard = SignIn();
            string output = Path.Combine(Path.GetTempPath(), "quaderio-export-" + Guid.NewGuid().ToString("N"));
            wizard.PickJob(2);
            // 33 replaces the value that the row pick set. Row 33 falls in the range the plain
            // edition drops from the job list, so the value is set directly here.
            wizard.Set("ProviderType", 33);
            wizard.Do(() => wizard.Get<TextBox>("pathTextBox").Text = output);
            Start(wizard);
            // Each file is named with its own size: <n>2218<name>47319<size>47326.
            string[] files = Files(output, "47326");
            Assert.Equal(5, files.Length);
            // Each name must end with its own byte length between two ids. For example, a
            // 1234-byte file ends in 47319123447326.
            Assert.All(files, file => Assert.EndsWith("47319" + new FileInfo(file).Length + "47326", file));
            Assert.Equal("Meeting notes", MimeMessage.Load(Named(files, "Meeting notes")).Subject);
        }

        // Runs the EML job with the filter options set and returns the subjects of the files.
        string[] Filtered(WizardDriver wizard, Action options)
        {
            string output = Run(wizard, 2, () =>
            {
                wizard.Get<CheckBox>("IncludeHistoryCheckBox").Checked = true;
                options();
            });
            // Subjects are sorted so the comparisons do not depend on the order in which files are
            // listed.
            return Files(output, "43656").Select(file => MimeMessage.Load(file).Subject).OrderBy(subject => subject).ToArray();
        }

        [Fact]
        public void SubjectFilterKeepsMessagesWhoseSubjectHoldsTheKeywordAndAllTickedFiltersMustMatch()
        {
            WizardDriver wizard = SignIn();
            // "INVOICE" keeps "Invoice March", so the subject match ignores case.
            Assert.Equal(new[] { "Invoice March" }, Filtered(wizard, () =>
            {
                wizard.Get<CheckBox>("SubjectFilterCheckBox").Checked = true;
                wizard.Get<TextBox>("subjectTextBox").Text = "INVOICE";
            }));
            // The checkboxes on the same window keep the subject filter from the first call, so
            // both filters are now ticked. No message passes both, and no file is written.
            Assert.Empty(Filtered(wizard, () =>
            {
                wizard.Get<CheckBox>("SenderFilterCheckBox").Checked = true;
                wizard.Get<TextBox>("SenderTextBox").Text = "dave";
            }));
        }

        [Fact]
        public void SenderFilterMatchesTheSenderNameAndAddress()
        {
            WizardDriver wizard = SignIn();
            Assert.Equal(new[] { "Lunch on Friday" }, Filtered(wizard, () =>
            {
                wizard.Get<CheckBox>("SenderFilterCheckBox").Checked = true;
                // The text combines part of a sender's name with part of an address, and exactly
                // one message passes.
                wizard.Get<TextBox>("SenderTextBox").Text = "Smith dave@";
            }));
        }

        [Fact]
        public void RecipientFilterSearchesEveryToAddress()
        {
            WizardDriver wizard = SignIn();
            Assert.Equal(new[] { "Invoice March" }, Filtered(wizard, () =>
            {
                wizard.Get<CheckBox>("RecipientFilterCheckBox").Checked = true;
                // The text is part of one To address that only the invoice message carries.
                wizard.Get<TextBox>("RecipientTextBox").Text = "frank@example";
            }));
        }

        [Fact]
        public void DateFilterKeepsDaysFromTheFirstPickerUpToButNotIncludingTheSecond()
        {
            WizardDriver wizard = SignIn();
            Assert.Equal(new[] { "Invoice March", "Lunch on Friday" }, Filtered(wizard, () =>
            {
                wizard.Get<CheckBox>("DateFilterCheckBox").Checked = true;
                // EndDatePicker gets the earlier day and StartDatePicker the later one, two days
                // apart. The two messages kept fall on the earlier day and the day after it.
                wizard.Get<DateTimePicker>("EndDatePicker").Value = new DateTime(2026, 3, 3);
                wizard.Get<DateTimePicker>("StartDatePicker").Value = new DateTime(2026, 3, 5);
            }));
        }

        [Fact]
        public void ExcludedFoldersAreNotRead()
        {
            WizardDriver wizard = SignIn();
            Assert.Equal(new[] { "Invoice March", "Lunch on Friday", "Welcome to the team" }, Filtered(wizard, () =>
            {
                wizard.Get<CheckBox>("insertCheckBox").Checked = true;
                // The list is comma-separated and matched without case, so "work" excludes the
                // Work folder. Only the 3 INBOX messages remain.
                wizard.Get<TextBox>("insertTextBox").Text = "Archive,work";
            }));
        }

        [Fact]
        public void StartWarnsOfAnEmptyFilterFieldAndStartsNothing()
        {
            // This is a bare window that never signed in. Assigning session lets Dispose close it.
            WizardDriver wizard = session = new WizardDriver();
            wizard.Answers = new[] { DialogResult.None };
            wizard.Do(() =>
            {
                wizard.Get<CheckBox>("IncludeHistoryCheckBox").Checked = true;
                wizard.Get<CheckBox>("RecipientFilterCheckBox").Checked = true;
            });
            wizard.Click("ActionButton");
            // The warning is matched by its id among the captured message box texts.
            Assert.True(wizard.WaitUntil(() => wizard.Messages.Contains("63800")));
            // A null scanThread shows that no job thread was created.
            Assert.Null(wizard.Get<Thread>("scanThread"));
            Assert.NotEqual("20941", wizard.Do(() => wizard.Get<Button>("ActionButton").Text));
        }
    }
}
