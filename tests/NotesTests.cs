/*
 * Runs job 13 through the Export helper into a .nsf path and reads the result back as a zip
 * archive. Folder entries name document ids, and each document's items and attachments sit under
 * its id.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace QuadeRio.Tests
{
    public class NotesTests
    {
        [Fact]
        public void Job13WritesEachMessageAsADocumentInItsFolder()
        {
            string nsf = Path.Combine(Export.NewFolder(), "box.nsf");
            using (WizardDriver wizard = Export.Run(13, nsf, "INBOX", "Work"))
            using (ZipArchive archive = new ZipArchive(File.OpenRead(nsf)))
            {
                // Folders hold the documents' universal ids; a document's items and attachments are entries under its id.
                ILookup<string, string> folders = archive.Entries.Where(entry => entry.FullName.StartsWith("$Folders/")).ToLookup(entry => Path.GetFileName(Path.GetDirectoryName(entry.FullName)), entry => entry.Name);
                Func<string, string> read = name => new StreamReader(archive.GetEntry(name).Open()).ReadToEnd();
                Assert.Equal(2, folders["Work"].Count());
                // Each INBOX id's subject item is read and sorted, giving the three expected
                // subjects.
                Assert.Equal(new[] { "Invoice March", "Lunch on Friday", "Welcome to the team" }, folders["INBOX"].Select(id => read(id + "/items/24763")).OrderBy(subject => subject));
                string invoice = folders["INBOX"].Single(id => read(id + "/items/24763") == "Invoice March");
                Assert.Contains("Please find the invoice attached.", read(invoice + "/items/24827"));
                Assert.Contains(archive.Entries, entry => entry.FullName.StartsWith(invoice + "/attachments/") && entry.Name.EndsWith("invoice.txt"));
            }
        }
    }
}
