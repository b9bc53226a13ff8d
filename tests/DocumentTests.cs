using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BrightIdeasSoftware;
using iTextSharp.text.pdf;
using Xunit;

namespace QuadeRio.Tests
{
    public class DocumentTests
    {
        // The text a PDF shows, its pieces joined by spaces where lines wrap.
        static string PdfText(string file)
        {
            PdfReader reader = new PdfReader(file);
            string content = string.Concat(Enumerable.Range(1, reader.NumberOfPages).Select(page => Encoding.GetEncoding(28591).GetString(reader.GetPageContent(page))));
            reader.Close();
            return string.Join(" ", Regex.Matches(content, @"\((.*?)\)Tj").Cast<Match>().Select(match => match.Groups[1].Value));
        }

        // The one file of a message: its name holds the subject and ends with the format's suffix.
        static string Output(string folder, string subject, string suffix)
        {
            return Directory.GetFiles(folder, "*" + subject + "*" + suffix, SearchOption.AllDirectories).Single();
        }

        [Fact]
        public void Job5RendersEachMessageWithItsHeaderToPdf()
        {
            string output = Path.Combine(Export.NewFolder(), "out");
            using (Export.Run(5, output, "INBOX"))
            {
                Assert.Contains("Welcome to the team", PdfText(Output(output, "Welcome to the team", "43668")));
                Assert.Contains("Shall we meet at noon on Friday?", PdfText(Output(output, "Lunch on Friday", "43668")));
            }
        }

        [Fact]
        public void Job8PrintsEachMessageToPdf()
        {
            string output = Path.Combine(Export.NewFolder(), "out");
            using (Export.Run(8, output, "INBOX"))
            {
                string text = PdfText(Output(output, "Invoice March", "43720"));
                Assert.Contains("Invoice March", text);
                Assert.Contains("Please find the invoice attached.", text);
            }
        }

        // Job 9 saves RTF, job 10 a Word document, which is RTF too.
        [Theory]
        [InlineData(9, "43729")]
        [InlineData(10, "43738")]
        public void Jobs9And10WriteEachMessageAsRtf(int job, string suffix)
        {
            string output = Path.Combine(Export.NewFolder(), "out");
            using (Export.Run(job, output, "INBOX"))
            {
                string rtf = File.ReadAllText(Output(output, "Invoice March", suffix));
                Assert.StartsWith(@"{\rtf1", rtf);
                Assert.Contains("Invoice March", rtf);
                Assert.Contains("Please find the invoice attached.", rtf);
            }
        }
    }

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
            WizardDriver wizard = WizardDriver.SignIn(2, folders);
            wizard.PickJob(job);
            wizard.Do(() => wizard.Get<TextBox>("pathTextBox").Text = path);
            wizard.Click("ActionButton");
            Assert.True(wizard.WaitUntil(() => wizard.Get<Thread>("scanThread") != null));
            Assert.True(wizard.WaitUntil(() => !wizard.Get<Thread>("scanThread").IsAlive, 120));
            return wizard;
        }
    }
}
