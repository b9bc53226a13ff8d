/*
 * Checks job 0, which writes the ticked folders into a .pst file that is read back here as a zip
 * archive, and checks how the store is split into numbered files. The split test skips the job: it
 * sets the window's storage and path fields directly, picks a size limit in signatureComboBox, and
 * calls the public CheckPstSize method on the form by reflection.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using Xunit;

namespace QuadeRio.Tests
{
    public class PstTests
    {
        [Fact]
        public void Job0WritesTheTickedFoldersAndTheirMessagesToThePst()
        {
            string pst = Path.Combine(Export.NewFolder(), "box.pst");
            using (WizardDriver wizard = Export.Run(0, pst, "INBOX", "Work"))
            using (ZipArchive archive = new ZipArchive(File.OpenRead(pst)))
            {
                // Each message is an .eml entry under its folder's path in the store.
                ILookup<string, string> folders = archive.Entries.Where(entry => entry.Name.EndsWith(".eml")).ToLookup(entry => Path.GetFileName(Path.GetDirectoryName(entry.FullName)), entry => entry.FullName);
                // Entries are grouped by parent folder name, giving 3 INBOX messages and 2 Work
                // messages.
                Assert.Equal(new[] { 3, 2 }, new[] { folders["INBOX"].Count(), folders["Work"].Count() });
                Assert.Contains(folders["INBOX"], name => new StreamReader(archive.GetEntry(name).Open()).ReadToEnd().Contains("Subject: Invoice March"));
            }
            // A store that cannot be created is reported, not announced as migrated.
            using (WizardDriver wizard = Export.Run(0, Path.Combine(Export.NewFolder(), "missing", "box.pst"), "INBOX"))
                Assert.DoesNotContain(wizard.Messages, message => message.StartsWith("Email(s) migrated"));
        }

        [Fact]
        public void TheStoreIsSplitAtTheSizeChosenInTheCombo()
        {
            string folder = Export.NewFolder();
            string big = Path.Combine(folder, "big.pst");
            // A sparse file: 3 GiB long, with nothing written.
            using (FileStream file = new FileStream(big, FileMode.Create))
                file.SetLength(3L << 30);
            try
            {
                using (WizardDriver wizard = new WizardDriver())
                {
                    PersonalStorage storage = PersonalStorage.Create(Path.Combine(folder, "box.pst"), FileFormatVersion.Unicode);
                    wizard.Set("pstStorage", storage);
                    wizard.Set("basePstPath", Path.Combine(folder, "box.pst"));
                    wizard.Set("currentPstPath", big);
                    MethodInfo check = typeof(Wizard).GetMethod("CheckPstSize");
                    // arguments[0] is read again after the call. Because the message added through
                    // it lands in the new file, the call replaces that element, which is how
                    // reflection returns a ref or out value.
                    object[] arguments = { storage.RootFolder, "", "INBOX", storage.RootFolder };

                    // 5 GB: a 3 GiB file is kept.
                    wizard.Do(() => wizard.Get<ComboBox>("signatureComboBox").SelectedIndex = 1);
                    // Index 1 is the 5 GB limit. 3,221,225,472 bytes is under 5 GB, so the current
                    // path stays the same.
                    check.Invoke(wizard.Form, arguments);
                    Assert.Equal(big, wizard.Get<string>("currentPstPath"));

                    // 2 GB: the next message goes to a new numbered file, into the same folder.
                    wizard.Do(() => wizard.Get<ComboBox>("signatureComboBox").SelectedIndex = 0);
                    check.Invoke(wizard.Form, arguments);
                    string next = wizard.Get<string>("currentPstPath");
                    // 3,221,225,472 bytes is over the 2 GB limit, so the new path is the base name
                    // plus an id, the counter 1, and a second id.
                    Assert.Equal(Path.Combine(folder, "box") + "9819" + "1" + "40476", next);
                    ((FolderInfo)arguments[0]).AddMessage(Aspose.Email.Mapi.MapiMessage.FromMailMessage(Aspose.Email.MailMessage.Load(Path.Combine(MailServer.RepoRoot, "stubs/mailserver/seed/alice@quaderio.test/INBOX/01.eml"))));
                    // The store is disposed before its file is opened as an archive.
                    wizard.Get<PersonalStorage>("pstStorage").Dispose();
                    using (ZipArchive archive = new ZipArchive(File.OpenRead(next)))
                        Assert.NotNull(archive.GetEntry("INBOX/1.eml"));

                    // A next file that cannot be created fails the message that asked for it.
                    wizard.Set("basePstPath", Path.Combine(folder, "missing", "box.pst"));
                    wizard.Set("currentPstPath", big);
                    // The base now points to a folder that does not exist, so creating the next
                    // store fails. Reflection wraps that failure in TargetInvocationException.
                    Assert.Throws<TargetInvocationException>(() => check.Invoke(wizard.Form, arguments));
                }
            }
            finally
            {
                // The 3 GiB file is deleted even when an assertion fails.
                File.Delete(big);
            }
        }
    }
}
