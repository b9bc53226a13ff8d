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
            FileStream zipStream = null;
            try
            {
                // Stream offset at which each entry's first-pass record begins, in entry order.
                // The second pass reads it back by index, and its Count is written as the entry
                // count.
                List<long> entryOffsets = new List<long>();

                string filename = "";
                // Returns both files and folders at every depth. Both passes walk this same array,
                // so their records come in the same order.
                string[] files = System.IO.Directory.GetFileSystemEntries(@sourceDirectory, @"*.*", System.IO.SearchOption.AllDirectories);

                zipStream = System.IO.File.Create(outputArchiveFullPath);

                byte[] localHeaderStart = new byte[] { 0x50, 0x4b, 0x03, 0x04, 0x2D, 0x00, 0x00, 0x08, 0x00, 0x00 };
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
                        entryOffsets.Add(zipStream.Position);

                        // Each record opens with these ten fixed bytes and the four fixed bytes
                        // below; none of them depend on the entry.
                        zipStream.Write(localHeaderStart, 0, 10);

                        try
                        {
                            byte[] modifiedTimeDate = new byte[] { 0x23, 0x3e, 0xa7, 0x4c };
                            zipStream.Write(modifiedTimeDate, 0, 4);
                        }
                        catch (System.Exception ex) { MessageBox.Show(ex.Message); }

                        // Stays 0 for folders, so such entries record a zero length.
                        int len = 0;
                        try
                        {
                            if (!finfo.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                byte[] fileBytes = File.ReadAllBytes(file);
                                var w3crc = 0U;
                                // The whole file is read into memory to compute the CRC with
                                // W3CRC.
                                w3crc = W3CRC.CRC32Calc(fileBytes);

                                // put crc checksum
                                byte[] crc = new byte[4];

                                // Stored low byte first: a CRC of 0x12345678 is written as 78 56
                                // 34 12. Every multi-byte number below uses the same byte order.
                                crc[3] = (byte)((w3crc >> 0x18) & 0xFF);
                                crc[2] = (byte)((w3crc >> 0x10) & 0xFF);
                                crc[1] = (byte)((w3crc >> 0x08) & 0xFF);
                                crc[0] = (byte)((w3crc >> 0x00) & 0xFF);

                                zipStream.Write(crc, 0, 4);

                                len = fileBytes.Length;
                            }
                            else
                            {
                                byte[] zeroCrc = new byte[] { 0x00, 0x00, 0x00, 0x00 };
                                zipStream.Write(zeroCrc, 0, 4);
                            }
                        }
                        // A file that cannot be read fails the entry rather than leaving out its CRC.
                        catch (System.Exception) { throw; }


                        // Eight 0xff bytes come before the name; the real length is written after
                        // the name, twice.
                        byte[] zip64SizeMarkers = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff};
                        zipStream.Write(zip64SizeMarkers, 0, 8);


                        // filename length
                        // Counts UTF-8 bytes rather than characters, so names with non-ASCII
                        // characters get the length of their encoded form.
                        int fileNameLen = System.Text.Encoding.UTF8.GetByteCount(filename);

                        var lenByte = (byte)fileNameLen;
                        // Two bytes, low first: a 300-byte name (0x12C) is written as 2C 01.
                        zipStream.WriteByte(lenByte);

                        {
                            var secondByte = (byte)(fileNameLen >> 8);
                            zipStream.WriteByte(secondByte);

                            byte[] extraFieldLength = new byte[] { 0x14, 0x00};
                            zipStream.Write(extraFieldLength, 0, 2);
                        }

                        // write filename
                        byte[] filenameBytes = System.Text.Encoding.UTF8.GetBytes(filename);
                        zipStream.Write(filenameBytes, 0, filenameBytes.Length);

                        // After four fixed bytes, len is written twice, each copy followed by four
                        // zero bytes, forming two 8-byte values whose upper halves are zero.
                        byte[] zip64ExtraHeader = new byte[] { 0x01, 0x00, 0x10, 0x00};
                        zipStream.Write(zip64ExtraHeader, 0, 4);

                        // write unpacked length
                        byte[] length_bytes = new byte[4];

                        length_bytes[3] = (byte)((len >> 0x18) & 0xFF);
                        length_bytes[2] = (byte)((len >> 0x10) & 0xFF);
                        length_bytes[1] = (byte)((len >> 0x08) & 0xFF);
                        length_bytes[0] = (byte)((len >> 0x00) & 0xFF);
                        zipStream.Write(length_bytes, 0, 4);

                        //empty [4]
                        byte[] zeroHighHalf = new byte[4];
                        zipStream.Write(zeroHighHalf, 0, 4);

                        zipStream.Write(length_bytes, 0, 4);
                        zipStream.Write(zeroHighHalf, 0, 4);

                        // The contents are read again and copied unchanged, without compression,
                        // directly after the record.
                        if (!finfo.Attributes.HasFlag(FileAttributes.Directory))
                        {
                            byte[] fileBytes = File.ReadAllBytes(file);
                            zipStream.Write(fileBytes, 0, fileBytes.Length);
                        }


                    }
                    // An entry that fails partway fails the whole archive, so no partial record
                    // is left for the directory to point at.
                    catch { throw; }
                }

                // Position after the last entry's contents, where the second pass starts; it is
                // later written as an 8-byte offset and used to size the second-pass block.
                var centralDirectoryStart = zipStream.Position;

                // central dirstructure start ?
                byte[] centralHeaderStart = new byte[] { 0x50, 0x4b, 0x01, 0x02, 0x2D, 0x00, 0x0a, 0x00, 0x00, 0x08, 0x00, 0x00 };
                int centralEntryIndex = 0;

                files_count = 0;

                foreach (string file in files)
                {
                    try
                    {
                        FileInfo finfo = new FileInfo(file);
                        filename = "";

                        filename = file;

                        filename = filename.Remove(0, sourceDirectory.Length + 1);
                        filename = filename.Replace(@"\", "/");

                        if (finfo.Attributes.HasFlag(FileAttributes.Directory))
                            filename += "/";

                        files_count += 1;

                        // The second pass rebuilds the name, CRC and length for each entry in the
                        // same way, with different fixed bytes and an added offset.
                        zipStream.Write(centralHeaderStart, 0, 12);

                        try
                        {
                            byte[] modifiedTimeDate = new byte[] { 0x23, 0x3e, 0xa7, 0x4c };
                            zipStream.Write(modifiedTimeDate, 0, 4);
                        }
                        catch (System.Exception ex) { MessageBox.Show(ex.Message); }

                        int len = 0;
                        try
                        {
                            if (!finfo.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                byte[] fileBytes = File.ReadAllBytes(file);
                                var w3crc = 0U;
                                w3crc = W3CRC.CRC32Calc(fileBytes);

                                // put crc checksum
                                byte[] crc = new byte[4];

                                crc[3] = (byte)((w3crc >> 0x18) & 0xFF);
                                crc[2] = (byte)((w3crc >> 0x10) & 0xFF);
                                crc[1] = (byte)((w3crc >> 0x08) & 0xFF);
                                crc[0] = (byte)((w3crc >> 0x00) & 0xFF);

                                zipStream.Write(crc, 0, 4);

                                len = fileBytes.Length;
                            }
                            else
                            {
                                byte[] zeroCrc = new byte[] { 0x00, 0x00, 0x00, 0x00 };
                                zipStream.Write(zeroCrc, 0, 4);
                            }
                        }
                        catch (System.Exception) { throw; }


                        byte[] zip64SizeMarkers = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
                        zipStream.Write(zip64SizeMarkers, 0, 8);


                        // filename length
                        int fileNameLen = System.Text.Encoding.UTF8.GetByteCount(filename);

                        var lenByte = (byte)fileNameLen;
                        zipStream.WriteByte(lenByte);

                        {
                            var secondByte = (byte)(fileNameLen >> 8);
                            zipStream.WriteByte(secondByte);

                            byte[] extraFieldLength = new byte[] { 0x1c, 0x00 };
                            zipStream.Write(extraFieldLength, 0, 2);
                        }

                        // write filename
                        byte[] filenameBytes = System.Text.Encoding.UTF8.GetBytes(filename);

                        {
                            // Eight zero bytes and six fixed bytes sit between the name length and
                            // the name in this record.
                            byte[] zeroFields = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, };
                            zipStream.Write(zeroFields, 0, 8);

                            byte[] dirModeAndOffsetMarker = new byte[] { 0xed, 0x41, 0xff, 0xff, 0xff, 0xff};
                            zipStream.Write(dirModeAndOffsetMarker, 0, 6);
                        }


                        zipStream.Write(filenameBytes, 0, filenameBytes.Length);

                        byte[] zip64ExtraHeader = new byte[] { 0x01, 0x00,0x18, 0x00 };
                        zipStream.Write(zip64ExtraHeader, 0, 4);

                        // write unpacked length
                        byte[] length_bytes = new byte[4];

                        length_bytes[3] = (byte)((len >> 0x18) & 0xFF);
                        length_bytes[2] = (byte)((len >> 0x10) & 0xFF);
                        length_bytes[1] = (byte)((len >> 0x08) & 0xFF);
                        length_bytes[0] = (byte)((len >> 0x00) & 0xFF);
                        zipStream.Write(length_bytes, 0, 4);

                        //empty [4]
                        byte[] zeroHighHalf = new byte[4];
                        zipStream.Write(zeroHighHalf, 0, 4);

                        zipStream.Write(length_bytes, 0, 4);
                        zipStream.Write(zeroHighHalf, 0, 4);

                        byte[] localHeaderOffsetBytes = new byte[8];

                        // The record ends with this entry's first-pass offset as 8 bytes: an entry
                        // starting at 0x1234 is written as 34 12 00 00 00 00 00 00.
                        // centralEntryIndex selects the offset and advances only after a record has
                        // been fully written.
                        localHeaderOffsetBytes[7] = (byte)((entryOffsets[centralEntryIndex] >> 0x38) & 0xFF);
                        localHeaderOffsetBytes[6] = (byte)((entryOffsets[centralEntryIndex] >> 0x30) & 0xFF);
                        localHeaderOffsetBytes[5] = (byte)((entryOffsets[centralEntryIndex] >> 0x28) & 0xFF);
                        localHeaderOffsetBytes[4] = (byte)((entryOffsets[centralEntryIndex] >> 0x20) & 0xFF);
                        localHeaderOffsetBytes[3] = (byte)((entryOffsets[centralEntryIndex] >> 0x18) & 0xFF);
                        localHeaderOffsetBytes[2] = (byte)((entryOffsets[centralEntryIndex] >> 0x10) & 0xFF);
                        localHeaderOffsetBytes[1] = (byte)((entryOffsets[centralEntryIndex] >> 0x08) & 0xFF);
                        localHeaderOffsetBytes[0] = (byte)((entryOffsets[centralEntryIndex] >> 0x00) & 0xFF);
                        zipStream.Write(localHeaderOffsetBytes, 0, 8);
                        centralEntryIndex += 1;

                    }
                    catch { throw; }
                }

                // Position where the closing records start; subtracting centralDirectoryStart
                // gives the byte size of the second pass.
                var centralDirectoryEnd = zipStream.Position;

                //end of central dir record start 

                byte[] zip64EndRecordStart = new byte[] { 0x50, 0x4b, 0x06, 0x06, 0x2C, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x2D, 0x00, 0x0a, 0x00};
                try
                {
                    // The closing part opens with this fixed 16-byte block, followed by eight zero
                    // bytes.
                    zipStream.Write(zip64EndRecordStart, 0, zip64EndRecordStart.Length);
                }
                catch { }

                byte[] zeros = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                zipStream.Write(zeros, 0, 8);

                // files_count
                byte[] files_count_bytes = new byte[4];
                // The entry count is written twice, each copy followed by four zero bytes, so each
                // reads as an 8-byte value.
                files_count_bytes[3] = (byte)((entryOffsets.Count >> 0x18) & 0xFF);
                files_count_bytes[2] = (byte)((entryOffsets.Count >> 0x10) & 0xFF);
                files_count_bytes[1] = (byte)((entryOffsets.Count >> 0x08) & 0xFF);
                files_count_bytes[0] = (byte)((entryOffsets.Count >> 0x00) & 0xFF);
                zipStream.Write(files_count_bytes, 0, 4);

                zipStream.Write(zeros, 0, 4);

                zipStream.Write(files_count_bytes, 0, 4);

                zipStream.Write(zeros, 0, 4);

                // length ?
                byte[] valueBytes = new byte[8];

                // Size of the second pass as 8 bytes: centralDirectoryStart 1000 and
                // centralDirectoryEnd 1460 give 460 (0x1CC), written as CC 01 00 00 00 00 00 00.
                valueBytes[7] = (byte)((centralDirectoryEnd - centralDirectoryStart >> 0x38) & 0xFF);
                valueBytes[6] = (byte)((centralDirectoryEnd - centralDirectoryStart >> 0x30) & 0xFF);
                valueBytes[5] = (byte)((centralDirectoryEnd - centralDirectoryStart >> 0x28) & 0xFF);
                valueBytes[4] = (byte)((centralDirectoryEnd - centralDirectoryStart >> 0x20) & 0xFF);
                valueBytes[3] = (byte)((centralDirectoryEnd - centralDirectoryStart >> 0x18) & 0xFF);
                valueBytes[2] = (byte)((centralDirectoryEnd - centralDirectoryStart >> 0x10) & 0xFF);
                valueBytes[1] = (byte)((centralDirectoryEnd - centralDirectoryStart >> 0x08) & 0xFF);
                valueBytes[0] = (byte)((centralDirectoryEnd - centralDirectoryStart >> 0x00) & 0xFF);

                zipStream.Write(valueBytes, 0, 8);



                // Start offset of the second pass, written as 8 bytes after its size.
                // fill begining 
                byte[] centralDirectoryStartBytes = new byte[8];

                centralDirectoryStartBytes[7] = (byte)((centralDirectoryStart >> 0x38) & 0xFF);
                centralDirectoryStartBytes[6] = (byte)((centralDirectoryStart >> 0x30) & 0xFF);
                centralDirectoryStartBytes[5] = (byte)((centralDirectoryStart >> 0x28) & 0xFF);
                centralDirectoryStartBytes[4] = (byte)((centralDirectoryStart >> 0x20) & 0xFF);
                centralDirectoryStartBytes[3] = (byte)((centralDirectoryStart >> 0x18) & 0xFF);
                centralDirectoryStartBytes[2] = (byte)((centralDirectoryStart >> 0x10) & 0xFF);
                centralDirectoryStartBytes[1] = (byte)((centralDirectoryStart >> 0x08) & 0xFF);
                centralDirectoryStartBytes[0] = (byte)((centralDirectoryStart >> 0x00) & 0xFF);

                zipStream.Write(centralDirectoryStartBytes, 0, 8);

                byte[] zip64LocatorSignature = new byte[] { 0x50, 0x4b, 0x06, 0x07 };

                try
                {
                    // After these four fixed bytes come four zero bytes, then centralDirectoryEnd as
                    // 8 bytes, which is the position of the first closing block.
                    zipStream.Write(zip64LocatorSignature, 0, zip64LocatorSignature.Length);
                }
                catch (System.Exception) { }

                zipStream.Write(zeros, 0, 4);

                // valueBytes is reused; all eight bytes are overwritten, so nothing from the size
                // value remains.
                valueBytes[7] = (byte)((centralDirectoryEnd) >> 0x38 & 0xFF);
                valueBytes[6] = (byte)((centralDirectoryEnd) >> 0x30 & 0xFF);
                valueBytes[5] = (byte)((centralDirectoryEnd) >> 0x28 & 0xFF);
                valueBytes[4] = (byte)((centralDirectoryEnd) >> 0x20 & 0xFF);
                valueBytes[3] = (byte)((centralDirectoryEnd) >> 0x18 & 0xFF);
                valueBytes[2] = (byte)((centralDirectoryEnd) >> 0x10 & 0xFF);
                valueBytes[1] = (byte)((centralDirectoryEnd) >> 0x08 & 0xFF);
                valueBytes[0] = (byte)((centralDirectoryEnd) >> 0x00 & 0xFF);

                zipStream.Write(valueBytes, 0, 8);

                // A single 0x01 byte followed by three zero bytes.
                zipStream.WriteByte(0x01);
                zipStream.Write(zeros, 0, 3);


                // last part ?
                byte[] endRecordSignature = new byte[] { 0x50, 0x4b, 0x05, 0x06};
                try
                {
                    // The archive ends with this four-byte block and the fixed 18 bytes below:
                    // sixteen 0xff bytes and two zero bytes.
                    zipStream.Write(endRecordSignature, 0, endRecordSignature.Length);
                }
                catch { }

                byte[] endRecordFields = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0x00, 0x00 };

                try
                {
                    zipStream.Write(endRecordFields, 0, endRecordFields.Length);
                }
                catch { }

                // Flushes and releases the file. It is reached only when no exception escapes to
                // the outer catch.
                zipStream.Close();
            }
            catch (System.Exception)
            {
                // The unfinished archive is released and removed before the caller hears of it.
                if (zipStream != null)
                {
                    zipStream.Close();
                    File.Delete(outputArchiveFullPath);
                }
                throw;
            }
        }
    }
}
