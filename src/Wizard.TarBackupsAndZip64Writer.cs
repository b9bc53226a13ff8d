/*
 * Packs exported mail folders into compressed archives with Chilkat.Tar, and separately writes a
 * folder into a ZIP64-style archive byte by byte. BuildArchives first runs ReadFolderStructure,
 * then archives either each top-level subfolder of the path in pathTextBox or that whole path.
 * Each source folder is deleted after its archive is written. It then builds the final message
 * from the form's flags, resets the form, shows the dialogs, and opens the output log and folder
 * with Process.Start. WriteZipArchive shares no state with BuildArchives: it walks the source tree
 * twice, first writing each entry's record and contents while noting its offset, then writing a
 * second record per entry that points back to that offset, and ends with records giving the entry
 * count, sizes and offsets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using App.Resources;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Reads pathTextBox.Text and the flags accountsChosenFromDialog, useAlternateText,
        /// showSecondMessage and hasSearchCompleted. Anything thrown, inside the archiving block or
        /// outside it, reaches the outer catch, which shows the exception text and resets the form.
        /// </summary>
        private void BuildArchives()
        {
            try
            {
                // Runs before any archive is built, so whatever it does to the export folder is
                // finished before the tree is packed.
                this.ReadFolderStructure(9, null, null, pathTextBox.Text, "", "", null, null, null);

                // Holds the path of the archive last attempted; it feeds the log line and, when
                // one archive is built, the final message.
                string tarName = string.Empty;

                try
                {
                    // Both start as the export root; the branches below overwrite them, and
                    // archiveFolder ends up as the parent folder that receives the archive.
                    string directoryToZip = pathTextBox.Text;
                    string archiveFolder = pathTextBox.Text;

                    // All three conditions must hold (accounts chosen from the dialog, option
                    // checked and visible) for each subfolder to get its own archive; otherwise
                    // the export root becomes one archive below.
                    if (accountsChosenFromDialog)
                        if (SingleFileOptionCheckBox.Checked)
                            if (SingleFileOptionCheckBox.Visible)
                            {
                                // zip each directory separately
                                string[] subFolders = Directory.GetDirectories(archiveFolder, StringTable.GetString(28674), SearchOption.TopDirectoryOnly);
                                // Only top-level subfolders matching the string-table pattern are
                                // enumerated; each archive is written beside its folder, inside
                                // the export root.
                                for (int k = 0; k < subFolders.Length; k++)
                                {
                                    // Reset for each folder, so a folder whose archive fails does
                                    // not log the previous folder's path.
                                    tarName = string.Empty;

                                    directoryToZip = archiveFolder = subFolders[k];

                                    // Splits at the last backslash: C:\Out\Acct.pst gives
                                    // archiveFolder C:\Out and dirPart Acct.pst. With no backslash,
                                    // archiveFolder stays the full path and dirPart stays empty.
                                    int slashPos = directoryToZip.LastIndexOf('\\');

                                    string dirPart = string.Empty;

                                    if (slashPos != -1)
                                    {
                                        archiveFolder = directoryToZip.Substring(0, slashPos);
                                        dirPart = directoryToZip.Substring(slashPos+1);

                                    }

                                    // Called with -1 before packing and with -2 only after the
                                    // archive has been written.
                                    UpdateProgressMessage(-1);
                                    Chilkat.Tar tar = new Chilkat.Tar();
                                    // If unlocking fails, every later step for this folder is
                                    // skipped, so the folder stays in place and tarName stays
                                    // empty.
                                    bool success = tar.UnlockComponent(StringTable.GetString(29606));
                                    if (success == true)
                                    {
                                        tar.WriteFormat = "ustar"; // POSIX

                                        // The folder tree is added before any output is written;
                                        // if this fails, the folder is likewise left untouched.
                                        success = tar.AddDirRoot(directoryToZip);
                                        if (success == true)
                                        {
                                            // Drops everything from the last dot, so Acct.pst
                                            // becomes Acct and the archive path becomes
                                            // C:\Out\Acct_Backup.tar.gz.
                                            int lastDot = dirPart.LastIndexOf('.');
                                            if (lastDot != -1)
                                                dirPart = dirPart.Remove(lastDot, dirPart.Length - lastDot);

                                            string archivePath = archiveFolder + @"\" + dirPart + "_Backup.tar.gz";
                                            tarName = archivePath;

                                            // The source folder is deleted only when this write
                                            // reports success.
                                            success = tar.WriteTarGz(archivePath);
                                            if (success == true)
                                            {
                                                UpdateProgressMessage(-2);

                                                try
                                                {
                                                    // Recursive delete of the source tree. Any exception
                                                    // is ignored, so the folder can remain after its
                                                    // archive exists.
                                                    System.IO.Directory.Delete(directoryToZip, true);
                                                }
                                                catch (System.Exception)
                                                {

                                                }

                                            }
                                        }


                                    }

                                    try
                                    {
                                        // Logged for every subfolder, whether or not it was
                                        // archived; when this folder failed, tarName is empty and
                                        // only the prefix is logged.
                                        string fileLink = @"file://" + tarName;

                                        AppendToLogFile(fileLink);
                                    }
                                    catch (System.Exception) {
                                    }

                                }
                                // Jumps past the single-archive block, so the per-folder branch
                                // never also packs the export root.
                                goto After_Global_Archive;
                            }

                    // Reached only when the per-folder branch did not run, so directoryToZip is
                    // still the export root.
                    string rootDirPart = string.Empty;

                    // rootSlashPos is taken from directoryToZip, but archiveFolder holds the same
                    // string here, so the cut yields the root's parent folder and last name just as
                    // in the loop.
                    int rootSlashPos = directoryToZip.LastIndexOf('\\');

                    if (rootSlashPos != -1)
                    {
                        archiveFolder = archiveFolder.Substring(0, rootSlashPos);
                        rootDirPart = directoryToZip.Substring(rootSlashPos + 1);

                    }

                    UpdateProgressMessage(-1);
                    Chilkat.Tar tar1 = new Chilkat.Tar();
                    // Same unlock, add, write and delete sequence as in the loop, applied once to
                    // the export root; the archive lands in the root's parent folder.
                    bool success1 = tar1.UnlockComponent(StringTable.GetString(29606));
                    if (success1 == true)
                    {
                        tar1.WriteFormat = "ustar"; // POSIX

                        success1 = tar1.AddDirRoot(directoryToZip);
                        if (success1 == true)
                        {
                            int lastDot = rootDirPart.LastIndexOf('.');
                            if (lastDot != -1)
                                rootDirPart = rootDirPart.Remove(lastDot, rootDirPart.Length - lastDot);

                            string archivePath = archiveFolder + @"\" + rootDirPart + "_Backup.tar.gz";
                            // Set before writing, so the log and the final message name this path
                            // even if WriteTarGz fails.
                            tarName = archivePath;                            

                            success1 = tar1.WriteTarGz(archivePath);
                            if (success1 == true)
                            {
                                UpdateProgressMessage(-2);

                                try
                                {
                                    System.IO.Directory.Delete(directoryToZip, true);
                                }
                                catch (System.Exception)
                                {

                                }
                            }
                        }
                    }

                    try
                    {
                        string fileLink = @"file://" + tarName;

                        // The archive line is logged first, then one of two closing lines chosen
                        // by useAlternateText.
                        AppendToLogFile(fileLink);

                        if (useAlternateText)
                        {
                            AppendToLogFile(StringTable.GetString(28779));
                        }
                        else
                        {
                            AppendToLogFile(StringTable.GetString(28834));
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                After_Global_Archive:
                    ;

                }
                catch (System.Exception)
                {
                    // A failed listing or archive goes to the outer catch, which reports it.
                    throw;
                }


                // The base text is chosen by useAlternateText; the archive or folder path is
                // appended below.
                string finalMessage = string.Empty;

                if (useAlternateText)
                    finalMessage = StringTable.GetString(28919);
                else
                    finalMessage = StringTable.GetString(28958);

                string folderToOpen = string.Empty;

                // Same three conditions as the per-folder branch. Because there are several
                // archives, the message names the export root and that root is the folder opened
                // at the end.
                if ((accountsChosenFromDialog) && (SingleFileOptionCheckBox.Checked))
                    if (SingleFileOptionCheckBox.Visible)
                    {
                        finalMessage += StringTable.GetString(29027) + pathTextBox.Text.ToString();
                        folderToOpen = pathTextBox.Text.ToString();
                        try
                        {
                            if (useAlternateText)
                            {
                                AppendToLogFile(StringTable.GetString(28779));
                            }
                            else
                            {
                                AppendToLogFile(StringTable.GetString(28834));
                            }
                        }
                        catch (System.Exception)
                        {

                        }

                        // Skips the single-archive message and the folder derivation below, which
                        // apply only when one archive was built.
                        goto Final_Message;

                    }

                finalMessage += StringTable.GetString(29027) + tarName; // only 1 final archive

                // Cut at the export root's own last backslash, which leaves the folder holding the
                // archive. With no backslash, folderToOpen stays empty and no folder is opened
                // at the end.
                int pathSlashPos = pathTextBox.Text.LastIndexOf('\\');
                if (pathSlashPos != -1)
                {
                    folderToOpen = pathTextBox.Text.Substring(0);
                    folderToOpen = folderToOpen.Remove(pathSlashPos + 1);
                }

            Final_Message:
                ;

                // The form is reset before any dialog is shown.
                ResetFormState();

                Wizard.TopMostMessageBox.Show(finalMessage, dialogTitle);

                // A second dialog appears only when showSecondMessage is set; alternatePrefix is
                // prepended only when hasSearchCompleted is true.
                if (showSecondMessage)
                {
                    if (hasSearchCompleted)
                        finalMessage = alternatePrefix + StringTable.GetString(29094);
                    else
                        finalMessage = StringTable.GetString(29304);

                    Wizard.TopMostMessageBox.Show(finalMessage, dialogTitle);
                }

                // The log is opened only if it exists, with the program named in the string table.
                // The exported folder is opened the same way only if it exists, which also skips
                // an empty path.
                string tarOutputLog = outputFolder + StringTable.GetString(29552);

                if (System.IO.File.Exists(tarOutputLog))
                {
                    System.Diagnostics.Process.Start(StringTable.GetString(29581), tarOutputLog);
                }

                if (Directory.Exists(folderToOpen))
                    System.Diagnostics.Process.Start(StringTable.GetString(29581), folderToOpen);
            }
            catch (System.Exception ex)
            {
                // Failures from the archiving block also reach here; the form is reset so the
                // wizard can be used again.
                MessageBox.Show(ex.Message);
                ResetFormState();
            }
        }

        /// <summary>
        /// Entry names are cut relative to sourceDirectory by its length plus one, so the path must
        /// not end in a backslash. File.Create replaces any existing output before the first entry
        /// is written. Any failure removes the unfinished archive and is thrown on to the caller.
        /// </summary>
        private void WriteZipArchive(string sourceDirectory, string outputArchiveFullPath)
        {
            FileStream zipAddr = null;
            try
            {
                // Stream offset at which each entry's first-pass record begins, in entry order.
                // The second pass reads it back by index, and its Count is written as the entry
                // count.
                List<long> poss = new List<long>();

                string filename = "";
                // Returns both files and folders at every depth. Both passes walk this same array,
                // so their records come in the same order.
                string[] files = System.IO.Directory.GetFileSystemEntries(@sourceDirectory, @"*.*", System.IO.SearchOption.AllDirectories);

                zipAddr = System.IO.File.Create(outputArchiveFullPath);

                byte[] bytes = new byte[] { 0x50, 0x4b, 0x03, 0x04, 0x2D, 0x00, 0x00, 0x08, 0x00, 0x00 };
                int files_count = 0;

                foreach (string file in files)
                {
                    try
                    {
                        FileInfo finfo = new FileInfo(file);
                        filename = "";

                        filename = file;

                        // Source C:\Data and entry C:\Data\Sub\a.eml give Sub/a.eml: the extra
                        // character removes the separating backslash, and the remaining
                        // backslashes become forward slashes.
                        filename = filename.Remove(0, sourceDirectory.Length + 1);
                        filename = filename.Replace(@"\", "/");

                        // Every entry with the Directory attribute, whatever else it carries, gets a
                        // trailing slash and no contents; everything else is handled as a file.
                        if (finfo.Attributes.HasFlag(FileAttributes.Directory))
                            filename += "/";

                        files_count += 1;

                        // Taken before the record's first byte so the second pass can point back
                        // to the start of this record.
                        var pos = zipAddr.Position;
                        poss.Add(pos);

                        // Each record opens with these ten fixed bytes and the four fixed bytes
                        // below; none of them depend on the entry.
                        zipAddr.Write(bytes, 0, 10);

                        try
                        {
                            byte[] bytes2 = new byte[] { 0x23, 0x3e, 0xa7, 0x4c };
                            zipAddr.Write(bytes2, 0, 4);
                        }
                        catch (System.Exception ex) { MessageBox.Show(ex.Message); }

                        // Stays 0 for folders, so such entries record a zero length.
                        int len = 0;
                        try
                        {
                            if (!finfo.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                string path = file;
                                byte[] byts = File.ReadAllBytes(path);
                                var w3crc = 0U;
                                // The whole file is read into memory to compute the CRC with
                                // W3CRC.
                                w3crc = W3CRC.CRC32Calc(byts);

                                // put crc checksum
                                byte[] crc = new byte[4];

                                // Stored low byte first: a CRC of 0x12345678 is written as 78 56
                                // 34 12. Every multi-byte number below uses the same byte order.
                                crc[3] = (byte)((w3crc >> 0x18) & 0xFF);
                                crc[2] = (byte)((w3crc >> 0x10) & 0xFF);
                                crc[1] = (byte)((w3crc >> 0x08) & 0xFF);
                                crc[0] = (byte)((w3crc >> 0x00) & 0xFF);

                                zipAddr.Write(crc, 0, 4);

                                len = byts.Length;
                            }
                            else
                            {
                                byte[] bytes2 = new byte[] { 0x00, 0x00, 0x00, 0x00 };
                                zipAddr.Write(bytes2, 0, 4);
                            }
                        }
                        // A file that cannot be read fails the entry rather than leaving out its CRC.
                        catch (System.Exception) { throw; }


                        // Eight 0xff bytes come before the name; the real length is written after
                        // the name, twice.
                        byte[] uknown1 = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff};
                        zipAddr.Write(uknown1, 0, 8);


                        // filename length
                        string tmpFilename = filename;
                        // Counts UTF-8 bytes rather than characters, so names with non-ASCII
                        // characters get the length of their encoded form.
                        int fileNameLen = System.Text.Encoding.UTF8.GetByteCount(tmpFilename);

                        var lenByte = (byte)fileNameLen;
                        // Two bytes, low first: a 300-byte name (0x12C) is written as 2C 01.
                        zipAddr.WriteByte(lenByte);

                        {
                            var secondByte = (byte)(fileNameLen >> 8);
                            zipAddr.WriteByte(secondByte);

                            byte[] uknown4_14 = new byte[] { 0x14, 0x00};
                            zipAddr.Write(uknown4_14, 0, 2);
                        }

                        // write filename
                        byte[] bytes_tmpFilename = System.Text.Encoding.UTF8.GetBytes(tmpFilename);
                        zipAddr.Write(bytes_tmpFilename, 0, bytes_tmpFilename.Length);

                        // After four fixed bytes, len is written twice, each copy followed by four
                        // zero bytes, forming two 8-byte values whose upper halves are zero.
                        byte[] uknown2 = new byte[] { 0x01, 0x00, 0x10, 0x00};
                        zipAddr.Write(uknown2, 0, 4);

                        // write unpacked length
                        byte[] length_bytes = new byte[4];

                        length_bytes[3] = (byte)((len >> 0x18) & 0xFF);
                        length_bytes[2] = (byte)((len >> 0x10) & 0xFF);
                        length_bytes[1] = (byte)((len >> 0x08) & 0xFF);
                        length_bytes[0] = (byte)((len >> 0x00) & 0xFF);
                        zipAddr.Write(length_bytes, 0, 4);

                        //empty [4]
                        byte[] unknnwn = new byte[4];
                        zipAddr.Write(unknnwn, 0, 4);

                        zipAddr.Write(length_bytes, 0, 4);
                        zipAddr.Write(unknnwn, 0, 4);

                        // The contents are read again and copied unchanged, without compression,
                        // directly after the record.
                        if (!finfo.Attributes.HasFlag(FileAttributes.Directory))
                        {
                            string path = file;
                            byte[] byts = File.ReadAllBytes(path);
                            zipAddr.Write(byts, 0, byts.Length);
                        }


                    }
                    // An entry that fails partway fails the whole archive, so no partial record
                    // is left for the directory to point at.
                    catch { throw; }
                }

                // Position after the last entry's contents, where the second pass starts; it is
                // later written as an 8-byte offset and used to size the second-pass block.
                var form_begining = zipAddr.Position;

                // central dirstructure start ?
                byte[] central_dir = new byte[] { 0x50, 0x4b, 0x01, 0x02, 0x2D, 0x00, 0x0a, 0x00, 0x00, 0x08, 0x00, 0x00 };
                int files_count_2 = 0;

                files_count = 0;

                foreach (string file2 in files)
                {
                    try
                    {
                        FileInfo finfo = new FileInfo(file2);
                        filename = "";

                        filename = file2;

                        filename = filename.Remove(0, sourceDirectory.Length + 1);
                        filename = filename.Replace(@"\", "/");

                        if (finfo.Attributes.HasFlag(FileAttributes.Directory))
                            filename += "/";

                        files_count += 1;

                        // The second pass rebuilds the name, CRC and length for each entry in the
                        // same way, with different fixed bytes and an added offset.
                        zipAddr.Write(central_dir, 0, 12);

                        try
                        {
                            byte[] bytes2 = new byte[] { 0x23, 0x3e, 0xa7, 0x4c };
                            zipAddr.Write(bytes2, 0, 4);
                        }
                        catch (System.Exception ex) { MessageBox.Show(ex.Message); }

                        int len = 0;
                        try
                        {
                            if (!finfo.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                string path = file2;
                                byte[] byts = File.ReadAllBytes(path);
                                var w3crc = 0U;
                                w3crc = W3CRC.CRC32Calc(byts);

                                // put crc checksum
                                byte[] crc = new byte[4];

                                crc[3] = (byte)((w3crc >> 0x18) & 0xFF);
                                crc[2] = (byte)((w3crc >> 0x10) & 0xFF);
                                crc[1] = (byte)((w3crc >> 0x08) & 0xFF);
                                crc[0] = (byte)((w3crc >> 0x00) & 0xFF);

                                zipAddr.Write(crc, 0, 4);

                                len = byts.Length;
                            }
                            else
                            {
                                byte[] bytes2 = new byte[] { 0x00, 0x00, 0x00, 0x00 };
                                zipAddr.Write(bytes2, 0, 4);
                            }
                        }
                        catch (System.Exception) { throw; }


                        byte[] uknown1 = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
                        zipAddr.Write(uknown1, 0, 8);


                        // filename length
                        string tmpFilename = filename;
                        int fileNameLen = System.Text.Encoding.UTF8.GetByteCount(tmpFilename);

                        var lenByte = (byte)fileNameLen;
                        zipAddr.WriteByte(lenByte);

                        {
                            var secondByte = (byte)(fileNameLen >> 8);
                            zipAddr.WriteByte(secondByte);

                            byte[] uknown4_14 = new byte[] { 0x1c, 0x00 };
                            zipAddr.Write(uknown4_14, 0, 2);
                        }

                        // write filename
                        byte[] bytes_tmpFilename = System.Text.Encoding.UTF8.GetBytes(tmpFilename);

                        {
                            // Eight zero bytes and six fixed bytes sit between the name length and
                            // the name in this record.
                            byte[] uknown7 = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, };
                            zipAddr.Write(uknown7, 0, 8);

                            byte[] uknown8 = new byte[] { 0xed, 0x41, 0xff, 0xff, 0xff, 0xff};
                            zipAddr.Write(uknown8, 0, 6);
                        }


                        zipAddr.Write(bytes_tmpFilename, 0, bytes_tmpFilename.Length);

                        byte[] uknown2 = new byte[] { 0x01, 0x00,0x18, 0x00 };
                        zipAddr.Write(uknown2, 0, 4);

                        // write unpacked length
                        byte[] length_bytes = new byte[4];

                        length_bytes[3] = (byte)((len >> 0x18) & 0xFF);
                        length_bytes[2] = (byte)((len >> 0x10) & 0xFF);
                        length_bytes[1] = (byte)((len >> 0x08) & 0xFF);
                        length_bytes[0] = (byte)((len >> 0x00) & 0xFF);
                        zipAddr.Write(length_bytes, 0, 4);

                        //empty [4]
                        byte[] unknnwn = new byte[4];
                        zipAddr.Write(unknnwn, 0, 4);

                        zipAddr.Write(length_bytes, 0, 4);
                        zipAddr.Write(unknnwn, 0, 4);

                        byte[] len_position_bytes = new byte[8];

                        // The record ends with this entry's first-pass offset as 8 bytes: an entry
                        // starting at 0x1234 is written as 34 12 00 00 00 00 00 00. files_count_2
                        // selects the offset and advances only after a record has been fully
                        // written.
                        len_position_bytes[7] = (byte)((poss[files_count_2] >> 0x38) & 0xFF);
                        len_position_bytes[6] = (byte)((poss[files_count_2] >> 0x30) & 0xFF);
                        len_position_bytes[5] = (byte)((poss[files_count_2] >> 0x28) & 0xFF);
                        len_position_bytes[4] = (byte)((poss[files_count_2] >> 0x20) & 0xFF);
                        len_position_bytes[3] = (byte)((poss[files_count_2] >> 0x18) & 0xFF);
                        len_position_bytes[2] = (byte)((poss[files_count_2] >> 0x10) & 0xFF);
                        len_position_bytes[1] = (byte)((poss[files_count_2] >> 0x08) & 0xFF);
                        len_position_bytes[0] = (byte)((poss[files_count_2] >> 0x00) & 0xFF);
                        zipAddr.Write(len_position_bytes, 0, 8);
                        files_count_2 += 1;

                    }
                    catch { throw; }
                }

                // Position where the closing records start; subtracting form_begining gives the
                // byte size of the second pass.
                var form_end = zipAddr.Position;

                //end of central dir record start 

                byte[] end_of_cent_dir = new byte[] { 0x50, 0x4b, 0x06, 0x06, 0x2C, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x2D, 0x00, 0x0a, 0x00};
                try
                {
                    // The closing part opens with this fixed 16-byte block, followed by eight zero
                    // bytes.
                    zipAddr.Write(end_of_cent_dir, 0, end_of_cent_dir.Length);
                }
                catch { }

                byte[] unkwn_long = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                zipAddr.Write(unkwn_long, 0, 8);

                // files_count
                byte[] files_count_bytes = new byte[4];
                // The entry count is written twice, each copy followed by four zero bytes, so each
                // reads as an 8-byte value.
                files_count_bytes[3] = (byte)((poss.Count >> 0x18) & 0xFF);
                files_count_bytes[2] = (byte)((poss.Count >> 0x10) & 0xFF);
                files_count_bytes[1] = (byte)((poss.Count >> 0x08) & 0xFF);
                files_count_bytes[0] = (byte)((poss.Count >> 0x00) & 0xFF);
                zipAddr.Write(files_count_bytes, 0, 4);

                zipAddr.Write(unkwn_long, 0, 4);

                zipAddr.Write(files_count_bytes, 0, 4);

                zipAddr.Write(unkwn_long, 0, 4);

                // length ?
                byte[] Test0000 = new byte[8];

                // Size of the second pass as 8 bytes: form_begining 1000 and form_end 1460 give
                // 460 (0x1CC), written as CC 01 00 00 00 00 00 00.
                Test0000[7] = (byte)((form_end - form_begining >> 0x38) & 0xFF);
                Test0000[6] = (byte)((form_end - form_begining >> 0x30) & 0xFF);
                Test0000[5] = (byte)((form_end - form_begining >> 0x28) & 0xFF);
                Test0000[4] = (byte)((form_end - form_begining >> 0x20) & 0xFF);
                Test0000[3] = (byte)((form_end - form_begining >> 0x18) & 0xFF);
                Test0000[2] = (byte)((form_end - form_begining >> 0x10) & 0xFF);
                Test0000[1] = (byte)((form_end - form_begining >> 0x08) & 0xFF);
                Test0000[0] = (byte)((form_end - form_begining >> 0x00) & 0xFF);

                zipAddr.Write(Test0000, 0, 8);



                // Start offset of the second pass, written as 8 bytes after its size.
                var zp = form_begining;

                // fill begining 
                byte[] form_beg = new byte[8];

                form_beg[7] = (byte)((zp >> 0x38) & 0xFF);
                form_beg[6] = (byte)((zp >> 0x30) & 0xFF);
                form_beg[5] = (byte)((zp >> 0x28) & 0xFF);
                form_beg[4] = (byte)((zp >> 0x20) & 0xFF);
                form_beg[3] = (byte)((zp >> 0x18) & 0xFF);
                form_beg[2] = (byte)((zp >> 0x10) & 0xFF);
                form_beg[1] = (byte)((zp >> 0x08) & 0xFF);
                form_beg[0] = (byte)((zp >> 0x00) & 0xFF);

                zipAddr.Write(form_beg, 0, 8);

                byte[] empytarray = new byte[] { 0x50, 0x4b, 0x06, 0x07 };

                try
                {
                    // After these four fixed bytes come four zero bytes, then form_end as 8 bytes,
                    // which is the position of the first closing block.
                    zipAddr.Write(empytarray, 0, empytarray.Length);
                }
                catch (System.Exception) { }

                zipAddr.Write(unkwn_long, 0, 4);

                // Test0000 is reused; all eight bytes are overwritten, so nothing from the size
                // value remains.
                Test0000[7] = (byte)((form_end) >> 0x38 & 0xFF);
                Test0000[6] = (byte)((form_end) >> 0x30 & 0xFF);
                Test0000[5] = (byte)((form_end) >> 0x28 & 0xFF);
                Test0000[4] = (byte)((form_end) >> 0x20 & 0xFF);
                Test0000[3] = (byte)((form_end) >> 0x18 & 0xFF);
                Test0000[2] = (byte)((form_end) >> 0x10 & 0xFF);
                Test0000[1] = (byte)((form_end) >> 0x08 & 0xFF);
                Test0000[0] = (byte)((form_end) >> 0x00 & 0xFF);

                zipAddr.Write(Test0000, 0, 8);

                // A single 0x01 byte followed by three zero bytes.
                zipAddr.WriteByte(0x01);
                zipAddr.Write(unkwn_long, 0, 3);


                // last part ?
                byte[] l_part = new byte[] { 0x50, 0x4b, 0x05, 0x06};
                try
                {
                    // The archive ends with this four-byte block and the fixed 18 bytes below:
                    // sixteen 0xff bytes and two zero bytes.
                    zipAddr.Write(l_part, 0, l_part.Length);
                }
                catch { }

                byte[] final = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0x00, 0x00 };

                try
                {
                    zipAddr.Write(final, 0, final.Length);
                }
                catch { }

                // Flushes and releases the file. It is reached only when no exception escapes to
                // the outer catch.
                zipAddr.Close();
            }
            catch (System.Exception)
            {
                // The unfinished archive is released and removed before the caller hears of it.
                if (zipAddr != null)
                {
                    zipAddr.Close();
                    File.Delete(outputArchiveFullPath);
                }
                throw;
            }
        }
    }
}
