using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    // Job 24, find duplicates, on the seeded Duplicates folder: 01 and 02 are the same message, 03 another.
    public class DuplicateTests
    {
        // Runs the job with the field and delete boxes set as given; returns the closing message.
        static string FindDuplicates(bool delete, params string[] fields)
        {
            return FindDuplicatesIn("Duplicates", delete, fields);
        }

        static string FindDuplicatesIn(string folder, bool delete, params string[] fields)
        {
            using (WizardDriver wizard = WizardDriver.SignIn(2, folder))
            {
                wizard.PickJob(24);
                wizard.Do(() =>
                {
                    foreach (string box in new[] { "IncludeSenderCheck", "IncludeToCheck", "IncludeCcCheck", "IncludeSubjectCheck", "IncludeBodyCheck", "IncludeAttachmentsCheck", "IncludeDateCheck" })
                        wizard.Get<CheckBox>(box).Checked = fields.Contains(box);
                    wizard.Get<CheckBox>("deleteSourceCheckBox").Checked = delete;
                });
                wizard.Click("ActionButton");
                Assert.True(wizard.WaitUntil(() => wizard.JobEnded(), 120), "job 24 ended");
                // Start asks first, and the closing message comes after the scan.
                Assert.Equal("64499", wizard.Messages[0]);
                return wizard.Messages.First(message => message.StartsWith("49542"));
            }
        }

        static string[] Subjects()
        {
            return MailServer.Doveadm("fetch -u " + MailServer.User + " hdr.subject mailbox Duplicates all").Split('\n').Where(line => line.StartsWith("hdr.subject:")).ToArray();
        }

        static readonly string[] AllFields = { "IncludeSenderCheck", "IncludeToCheck", "IncludeCcCheck", "IncludeSubjectCheck", "IncludeBodyCheck", "IncludeAttachmentsCheck" };

        [Fact]
        public void TheRepeatedMessageIsFoundAndKeptWhenDeleteIsOff()
        {
            Assert.Equal("49542" + "11041" + "1", FindDuplicates(false, AllFields));
            Assert.Equal(3, Subjects().Length);
        }

        [Fact]
        public void WithDeleteTickedTheServerKeepsOneCopy()
        {
            try
            {
                Assert.Equal("49542" + "11041" + "1", FindDuplicates(true, AllFields));
                Assert.Equal(new[] { "hdr.subject: Repeated newsletter", "hdr.subject: Single message" }, Subjects().OrderBy(line => line).ToArray());
            }
            finally
            {
                MailServer.Doveadm("expunge -u " + MailServer.User + " mailbox Duplicates all");
                foreach (string seed in Directory.GetFiles(Path.Combine(MailServer.RepoRoot, "stubs", "mailserver", "seed", MailServer.User, "Duplicates")).OrderBy(file => file))
                    Process.Start("/bin/sh", "-c \"doveadm -c /tmp/quaderio-mail/dovecot.conf save -u " + MailServer.User + " -m Duplicates < '" + seed + "'\"").WaitForExit();
            }
        }

        [Fact]
        public void TheFieldsTickedDecideWhatIsARepeat()
        {
            // Recipients alone count too: in INBOX only the third message has another To list.
            Assert.Equal("49542" + "11041" + "1", FindDuplicatesIn("INBOX", false, "IncludeToCheck"));
            // Attachment contents and bodies count in full: these two differ only in the content
            // of a same-named attachment and in a non-ASCII character of the body.
            string message = "From: Ivan Green <ivan@example.test>\nTo: alice@quaderio.test\nSubject: Price list\nMIME-Version: 1.0\n"
                + "Content-Type: multipart/mixed; boundary=b\n\n--b\nContent-Type: text/plain; charset=utf-8\n\nPrice: 5 {0}\n"
                + "--b\nContent-Type: text/plain; name=list.txt\nContent-Disposition: attachment; filename=list.txt\n\n{1}\n--b--\n";
            using (MailServer.AddFolder("Prices", string.Format(message, "€", "one"), string.Format(message, "£", "two")))
            {
                Assert.Equal("49542" + "11041" + "0", FindDuplicatesIn("Prices", false, "IncludeAttachmentsCheck"));
                Assert.Equal("49542" + "11041" + "0", FindDuplicatesIn("Prices", false, "IncludeBodyCheck"));
            }
        }
    }
}
