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
            using (WizardDriver wizard = WizardDriver.SignIn(2, "Duplicates"))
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
            // Recipients count only next to another field: alone they leave every fingerprint
            // empty, so the two other messages repeat the first.
            Assert.Equal("49542" + "11041" + "2", FindDuplicates(false, "IncludeToCheck"));
        }
    }
}
