/*
 * Builds a viewable copy of one message by copying a template file to targetFile, reading it back
 * as UTF-8 text and splicing message data into it at fixed HTML marker strings before writing it
 * out again. The sections work in a fixed order on one shared html string: attachment list, body,
 * CC, From, To, subject, three date spots, and for HTML bodies a pre block. Each section has its
 * own try block, so a missing marker or a bad value leaves that section of the template as it was
 * while the later sections still run. Attachments from both the MapiMessage and the MailMessage
 * are saved under targetDirectory\Attachments, and IsPathInsideDirectory checks every save path
 * first. Most of the markup pieces come from StringTable by number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using App.Resources;
using ResourceStrings = App.Resources;

namespace QuadeRio
{
    public partial class Wizard : System.Windows.Forms.Form
    {
        /// <summary>
        /// Takes the same message in both Aspose forms, writes the filled-in page to targetFile and
        /// saves attachments below targetDirectory; nothing is returned and every failure is
        /// swallowed, so callers cannot tell whether the export succeeded.
        /// </summary>
        private void ExportMessageToFile(Aspose.Email.MailMessage mailMessage, Aspose.Email.Mapi.MapiMessage mapiMessage, string targetFile, string targetDirectory)
        {
            try
            {
                // Copy overwrites, so an earlier targetFile is replaced on each export; if the
                // template is missing, Copy throws and the outer catch ends the export before
                // anything is written.
                string templateFile = outputFolder + "\\" + "NotSpam.eml";
                System.IO.File.Copy(templateFile, targetFile, true); // Overwrite

                // The copied file is read back rather than the template, and all later edits work
                // on this one decoded string until the single write at the end.
                byte[] fileBytes = System.IO.File.ReadAllBytes(targetFile);
                string html = System.Text.Encoding.UTF8.GetString(fileBytes);

                try
                {
                    string attachmentHtml = string.Empty;

                    string attachmentDirectory = targetDirectory + "\\" + "Attachments";

                    // define attachment <OUTPUTDIR><\attachments>
                    if ((mailMessage.Attachments.Count > 0) || (mapiMessage.Attachments.Count > 0))
                    {
                        // The folder is created only when at least one of the two messages has
                        // attachments, so messages without attachments leave no empty Attachments
                        // folder behind.
                        if (!Directory.Exists(attachmentDirectory))
                        {
                            DirectoryInfo di = Directory.CreateDirectory(attachmentDirectory);
                        }

                        // find thumbnail
                        try
                        {
                            // The list starts with an inline image referenced by content id, which
                            // shows only if the template carries a part with that id.
                            string thumbnail = "<img src=\"cid:inventory.png\" alt=\"\" width=\"223\" height=\"191\" /></p>";
                            attachmentHtml = thumbnail + "<p>";
                        }
                        catch { }
                    }


                    ///  Attachments

                    Aspose.Email.Mapi.MapiAttachmentCollection mapiAttachments = mapiMessage.Attachments;

                    for (int index = 0; index < mapiAttachments.Count; index++)
                    {
                        Aspose.Email.Mapi.MapiAttachment mapiAttachment = mapiAttachments[index];
                        // Only MAPI attachments whose display name occurs somewhere in the HTML
                        // body text are saved and listed; all others are skipped by this loop.
                        if (mapiMessage.BodyHtml.Contains(mapiAttachment.DisplayName))
                        {
                            try
                            {
                                string contentId = string.Empty;

                                try
                                {
                                    // The ANSI content-id property is tried before the wide one;
                                    // if neither exists or reading fails, contentId stays empty
                                    // and the content-id row is left out below.
                                    if (mapiAttachment.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID))
                                        contentId = mapiAttachment.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID].GetString();
                                    else if (mapiAttachment.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
                                        contentId = mapiAttachment.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID_W].GetString();
                                }
                                catch { }

                                string fileName = string.Empty;

                                // The file name is the first non-null of LongFileName, DisplayName
                                // and FileName, the same order the record builder uses; if all
                                // three are null the name stays empty and the path check below
                                // rejects it.
                                if ((object)mapiAttachment.LongFileName != null)
                                    fileName = mapiAttachment.LongFileName;
                                else if ((object)mapiAttachment.DisplayName != null)
                                    fileName = mapiAttachment.DisplayName;
                                else if ((object)mapiAttachment.FileName != null) fileName = mapiAttachment.FileName;

                                string attachmentPath = attachmentDirectory + "\\" + fileName;
                                // Names that resolve outside the Attachments folder are skipped
                                // before anything is written, so a name with parent-folder parts
                                // cannot place a file elsewhere.
                                if (!IsPathInsideDirectory(attachmentPath, attachmentDirectory))
                                    continue;
                                mapiAttachment.Save(attachmentPath);

                                // A row is built only when the file is actually on disk after
                                // Save, and the size shown is read from that saved file.
                                if (File.Exists(attachmentPath))
                                {
                                    long fileSize = new System.IO.FileInfo(attachmentPath).Length;

                                    // Each row follows one pattern: a label from the string table,
                                    // the value between two copies of the same delimiter string,
                                    // then a separator string; the final row closes with a
                                    // different string.
                                    string entry = "<ul class=\"filelist\">" + ResourceStrings.StringTable.GetString(7097);

                                    string extension = string.Empty;

                                    // Without a MAPI extension, the text after the last dot is
                                    // used, so "report.final.pdf" gives "pdf" and a name without a
                                    // dot gives an empty extension.
                                    if ((object)mapiAttachment.Extension != null)
                                        extension = mapiAttachment.Extension;
                                    else
                                    {
                                        int dotIndex = fileName.LastIndexOf(".");
                                        if (dotIndex != -1)
                                            extension = fileName.Substring(dotIndex + 1);
                                    }

                                    entry = entry + ResourceStrings.StringTable.GetString(29941) + ResourceStrings.StringTable.GetString(30002) + System.Net.WebUtility.HtmlEncode(extension)
                                        + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);

                                    string sizeFormat = "0#,0";
                                    // The comma in the format groups the byte count into thousands
                                    // using the current culture's separator, so 1234567 shows as
                                    // 1,234,567 under en-US.
                                    string sizeText = fileSize.ToString(sizeFormat);

                                    entry = entry + ResourceStrings.StringTable.GetString(30010) + ResourceStrings.StringTable.GetString(30002) + sizeText
                                        + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);

                                    // The content-id row appears only when a content id was found
                                    // above.
                                    if (contentId.Length > 0)
                                    {
                                        entry = entry + ResourceStrings.StringTable.GetString(30069) + ResourceStrings.StringTable.GetString(30002) + contentId
                                            + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);
                                    }

                                    entry = entry + ResourceStrings.StringTable.GetString(30116) + ResourceStrings.StringTable.GetString(30002) + mapiAttachment.MimeTag.ToString()
                                        + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);

                                    entry = entry + ResourceStrings.StringTable.GetString(30167) + ResourceStrings.StringTable.GetString(30002) + System.Net.WebUtility.HtmlEncode(fileName)
                                        + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);

                                    string relativePath = string.Empty;
                                    string fullPath = attachmentPath;
                                    // This assumes attachmentPath begins with the text of
                                    // pathTextBox plus one separator: with "C:\Out" typed and a
                                    // file at "C:\Out\Msg\Attachments\a.pdf", the result is
                                    // "Msg\Attachments\a.pdf"; a shorter path makes Remove throw
                                    // and the catch drops this row.
                                    relativePath = fullPath.Remove(0, pathTextBox.Text.ToString().Length + 1);

                                    // Backslashes become forward slashes, so the example above
                                    // yields "Msg/Attachments/a.pdf" for use as a link in the
                                    // page.
                                    relativePath = relativePath.Replace("\\", "/");

                                    entry = entry + ResourceStrings.StringTable.GetString(30204) + ResourceStrings.StringTable.GetString(30002) + System.Net.WebUtility.HtmlEncode(relativePath)
                                        + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(30239);

                                    // Rows build up in attachment order, MAPI ones first and then
                                    // MailMessage ones.
                                    attachmentHtml = attachmentHtml + entry;
                                }
                            }

                            catch
                            { }
                        }
                    }

                    System.Collections.ObjectModel.Collection<Aspose.Email.Attachment> mailAttachments = mailMessage.Attachments;

                    // This second loop has no body-text filter, so every MailMessage attachment
                    // whose name passes the path check is saved and listed, including files
                    // already written by the MAPI loop under the same name.
                    foreach (Aspose.Email.Attachment mailAttachment in mailAttachments)
                    {
                        try
                        {
                            string attachmentPath = attachmentDirectory + "\\" + mailAttachment.Name;
                            if (!IsPathInsideDirectory(attachmentPath, attachmentDirectory))
                                continue;
                            mailAttachment.Save(attachmentPath);

                            if (File.Exists(attachmentPath))
                            {
                                long fileSize = new System.IO.FileInfo(attachmentPath).Length;

                                string entry = "<ul class=\"filelist\">" + ResourceStrings.StringTable.GetString(7097);

                                string extension = string.Empty;
                                // The extension is taken from the text after the last dot of Name;
                                // there is no separate extension property on this path.
                                int dotIndex = mailAttachment.Name.LastIndexOf(".");
                                if (dotIndex != -1)
                                    extension = mailAttachment.Name.Substring(dotIndex + 1);

                                entry = entry + ResourceStrings.StringTable.GetString(29941) + ResourceStrings.StringTable.GetString(30002) + System.Net.WebUtility.HtmlEncode(extension)
                                    + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);

                                string sizeFormat = "0#,0";
                                string sizeText = fileSize.ToString(sizeFormat);

                                entry = entry + ResourceStrings.StringTable.GetString(30010) + ResourceStrings.StringTable.GetString(30002) + sizeText
                                    + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);

                                // MailMessage rows have no content-id row and show the content
                                // type's media type in place of the MAPI tag.
                                entry = entry + ResourceStrings.StringTable.GetString(30116) + ResourceStrings.StringTable.GetString(30002) + mailAttachment.ContentType.MediaType.ToString()
                                    + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);

                                entry = entry + ResourceStrings.StringTable.GetString(30167) + ResourceStrings.StringTable.GetString(30002) + System.Net.WebUtility.HtmlEncode(mailAttachment.Name)
                                    + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);

                                string relativePath = string.Empty;
                                string fullPath = attachmentPath;
                                relativePath = fullPath.Remove(0, pathTextBox.Text.ToString().Length + 1);

                                relativePath = relativePath.Replace("\\", "/");

                                entry = entry + ResourceStrings.StringTable.GetString(30204) + ResourceStrings.StringTable.GetString(30002) + System.Net.WebUtility.HtmlEncode(relativePath)
                                    + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(30239);

                                attachmentHtml = attachmentHtml + entry;
                            }
                        }

                        catch
                        { }
                    }


                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        // The closing markup is added only when the opening thumbnail was added,
                        // since both use the same attachment-count test.
                        attachmentHtml = attachmentHtml + "</table></p>";

                        string bodyMarker = @"<div class=""message-body decorated-link-container"">";
                        int bodyMarkerIndex = html.IndexOf(bodyMarker, 0);
                        // The list goes in front of the body marker, so the body replacement
                        // below, which removes from that marker onward, leaves it in place; if the
                        // marker is missing, Insert with -1 throws and the whole list is dropped
                        // although the files stay saved.
                        html = html.Insert(bodyMarkerIndex, attachmentHtml);
                    }
                }
                catch
                { }

                try
                {
                    /// Write back body


                    // Text and HTML bodies alike replace the template's body block.
                    string bodyStart = "<div class=\"message-body decorated-link-container\">";
                    // The end marker must match the template's whitespace exactly; if it is not
                    // found after the start, the -1 plus its length yields a wrong range and the
                    // catch leaves the body unchanged.
                    string bodyEnd = " </div>             </div>                             </div>                 </div></div>                                </div>                            </td>";


                    int bodyStartIndex = html.IndexOf(bodyStart, 0);
                    int bodyEndIndex = html.IndexOf(bodyEnd, bodyStartIndex);
                    bodyEndIndex += bodyEnd.Length;
                    // Everything from the start marker through the end of the end marker is cut
                    // out, and the rebuilt block goes back in at the same index.
                    html = html.Remove(bodyStartIndex, bodyEndIndex - bodyStartIndex);


                    string bodyHtml = string.Empty;


                    string bodyText = string.Empty;

                    // An HTML body is inserted as is; any other body type uses the plain text
                    // body.
                    if (mapiMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    { bodyText = mapiMessage.BodyHtml; }
                    else { bodyText = mapiMessage.Body; }

                    if (mapiMessage.BodyType != Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        // Plain text angle brackets are turned into entities, each preceded by a
                        // space, so the text cannot open tags in the page.
                        bodyText = bodyText.Replace("<", " &lt;");
                        bodyText = bodyText.Replace(">", " &gt;");
                    }

                    // The rebuilt block keeps both markers around the new text, so the marker
                    // search for attachments stays valid in the result.
                    bodyHtml = bodyStart + "<p>" + bodyText + bodyEnd;

                    html = html.Insert(bodyStartIndex, bodyHtml);
                }
                catch
                {
                }

                try
                {
                    /// Write back CC
                    string ccHtml = string.Empty;

                    // The "CC : " label appears only when there is at least one CC recipient.
                    if (mailMessage.CC.Count > 0)
                    {
                        ccHtml = "CC : ";
                    }

                    for (int index = 0; index < mailMessage.CC.Count; index++)
                    {
                        // User and address are HTML-encoded before being wrapped in the same row
                        // strings used for From and To.
                        string userName = System.Net.WebUtility.HtmlEncode(mailMessage.CC[index].User);
                        string address = System.Net.WebUtility.HtmlEncode(mailMessage.CC[index].Address);
                        ccHtml = ccHtml + ResourceStrings.StringTable.GetString(30646);
                        ccHtml = ccHtml + ResourceStrings.StringTable.GetString(30717) + ResourceStrings.StringTable.GetString(30002) + address
                            + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);
                        ccHtml = ccHtml + ResourceStrings.StringTable.GetString(30778) + ResourceStrings.StringTable.GetString(30002) + userName
                            + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);
                        ccHtml = ccHtml + ResourceStrings.StringTable.GetString(30833);
                    }

                    if (mailMessage.CC.Count > 0) { ccHtml = ccHtml + "<p>"; }



                    if (mailMessage.CC.Count > 0)
                        if (ccHtml.Length > 0)
                        {
                            // CC text goes in front of the span that the To section uses as its
                            // start marker; since To removes from that span onward, the CC text
                            // survives only because this section runs first.
                            string ccMarker = "<span class=\"ember-basic-dropdown-content-wormhole-origin\"></span>";
                            int ccMarkerIndex = html.IndexOf(ccMarker, 0);
                            html = html.Insert(ccMarkerIndex, ccHtml);

                        }
                }
                catch
                {
                }

                try
                {
                    /// Write back from
                    string fromStart = ResourceStrings.StringTable.GetString(31036);
                    string fromEnd = ResourceStrings.StringTable.GetString(31093);

                    int fromStartIndex = html.IndexOf(fromStart, 0);
                    // The end marker is searched only after the start, so an earlier copy of it in
                    // the page is ignored.
                    int fromEndIndex = html.IndexOf(fromEnd, fromStartIndex);

                    fromEndIndex += fromEnd.Length;
                    html = html.Remove(fromStartIndex, fromEndIndex - fromStartIndex);

                    // The From block is rebuilt from an opening string plus one row group per
                    // sender, and the end marker is appended again so the page keeps it.
                    string fromHtml = ResourceStrings.StringTable.GetString(31154);

                    for (int index = 0; index < mailMessage.From.Count; index++)
                    {
                        string userName = System.Net.WebUtility.HtmlEncode(mailMessage.From[index].User);
                        string address = System.Net.WebUtility.HtmlEncode(mailMessage.From[index].Address);
                        fromHtml = fromHtml + ResourceStrings.StringTable.GetString(30646);
                        fromHtml = fromHtml + ResourceStrings.StringTable.GetString(30717) + ResourceStrings.StringTable.GetString(30002) + address
                            + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);
                        fromHtml = fromHtml + ResourceStrings.StringTable.GetString(30778) + ResourceStrings.StringTable.GetString(30002) + userName
                            + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);
                        fromHtml = fromHtml + ResourceStrings.StringTable.GetString(30833);
                    }

                    fromHtml = fromHtml + fromEnd;

                    html = html.Insert(fromStartIndex, fromHtml);
                }
                catch
                {
                }

                try
                {
                    /// Write back to
                    string toStart = "<span class=\"ember-basic-dropdown-content-wormhole-origin\"></span>";
                    // The To block reuses the CC insertion span as its start marker and removes
                    // from there up to and including the end marker.
                    string toEnd = ResourceStrings.StringTable.GetString(31255);

                    int toStartIndex = html.IndexOf(toStart, 0);
                    int toEndIndex = html.IndexOf(toEnd, toStartIndex);

                    toEndIndex += toEnd.Length;
                    html = html.Remove(toStartIndex, toEndIndex - toStartIndex);

                    // With no To recipients, only the opening and end strings are put back, which
                    // empties the list shown in the page.
                    string toHtml = ResourceStrings.StringTable.GetString(31312);

                    for (int index = 0; index < mailMessage.To.Count; index++)
                    {
                        string userName = System.Net.WebUtility.HtmlEncode(mailMessage.To[index].User);
                        string address = System.Net.WebUtility.HtmlEncode(mailMessage.To[index].Address);
                        toHtml = toHtml + ResourceStrings.StringTable.GetString(30646);
                        toHtml = toHtml + ResourceStrings.StringTable.GetString(30717) + ResourceStrings.StringTable.GetString(30002) + address
                            + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);
                        toHtml = toHtml + ResourceStrings.StringTable.GetString(30778) + ResourceStrings.StringTable.GetString(30002) + userName
                            + ResourceStrings.StringTable.GetString(30002) + ResourceStrings.StringTable.GetString(7097);
                        toHtml = toHtml + ResourceStrings.StringTable.GetString(30833);
                    }

                    toHtml = toHtml + toEnd;

                    html = html.Insert(toStartIndex, toHtml);
                }
                catch
                {
                }

                try
                {
                    /// Write back subject
                    string subjectStart = "<div id=\"thread-subject\" class=\"header-body--row header-body--thread-subject truncate\" data-test-thread-subject=\"\">";

                    // The first closing div after the subject start ends the removed range, so the
                    // template's subject div must contain no nested div.
                    string subjectEnd = "</div>";

                    int subjectStartIndex = html.IndexOf(subjectStart, 0);
                    int subjectEndIndex = html.IndexOf(subjectEnd, subjectStartIndex);

                    subjectEndIndex += subjectEnd.Length;
                    html = html.Remove(subjectStartIndex, subjectEndIndex - subjectStartIndex);


                    string subjectHtml = string.Empty;
                    // The subject is HTML-encoded; the other header values use the same start, p
                    // and end layout.
                    subjectHtml = subjectStart + "<p>" + System.Net.WebUtility.HtmlEncode(mapiMessage.Subject) + subjectEnd;

                    html = html.Insert(subjectStartIndex, subjectHtml);
                }
                catch
                {
                }

                try
                {
                    // The first of three date spots, each found by its own start and end markers
                    // and filled with the same delivery time text.
                    string dateStart = "<div id=\"thread-date\" class=\"header-body--row-column header-body--sent-at\" title=\"\" aria-label=\"\">";

                    string dateEnd = "</div>";

                    int dateStartIndex = html.IndexOf(dateStart, 0);
                    int dateEndIndex = html.IndexOf(dateEnd, dateStartIndex);

                    dateEndIndex += dateEnd.Length;
                    html = html.Remove(dateStartIndex, dateEndIndex - dateStartIndex);


                    // The parts are joined without zero padding and in year-month-day order
                    // regardless of culture, so a single-digit month or minute appears as one
                    // digit.
                    string deliveryDate = mapiMessage.DeliveryTime.Year.ToString() + "-" + mapiMessage.DeliveryTime.Month.ToString() + "-" + mapiMessage.DeliveryTime.Day.ToString()
                        + " at " + mapiMessage.DeliveryTime.Hour.ToString() + ":" + mapiMessage.DeliveryTime.Minute.ToString() + ":" + mapiMessage.DeliveryTime.Second.ToString();

                    string dateHtml = string.Empty;
                    dateHtml = dateStart + "<p>" + deliveryDate + dateEnd;

                    html = html.Insert(dateStartIndex, dateHtml);
                }
                catch
                {
                }

                try
                {
                    // The second date spot uses markers taken from the string table instead of
                    // literals; if they are absent, this block is left unchanged.
                    string dateStart = ResourceStrings.StringTable.GetString(31603);

                    string dateEnd = ResourceStrings.StringTable.GetString(31658);

                    int dateStartIndex = html.IndexOf(dateStart, 0);
                    int dateEndIndex = html.IndexOf(dateEnd, dateStartIndex);

                    dateEndIndex += dateEnd.Length;
                    html = html.Remove(dateStartIndex, dateEndIndex - dateStartIndex);


                    string deliveryDate = mapiMessage.DeliveryTime.Year.ToString() + "-" + mapiMessage.DeliveryTime.Month.ToString() + "-" + mapiMessage.DeliveryTime.Day.ToString()
                        + " at " + mapiMessage.DeliveryTime.Hour.ToString() + ":" + mapiMessage.DeliveryTime.Minute.ToString() + ":" + mapiMessage.DeliveryTime.Second.ToString();

                    string dateHtml = string.Empty;
                    dateHtml = dateStart + "<p>" + deliveryDate + dateEnd;

                    html = html.Insert(dateStartIndex, dateHtml);
                }
                catch
                {
                }

                try
                {
                    // The third date spot works the same way with its own pair of markers.
                    string dateStart = ResourceStrings.StringTable.GetString(31717);

                    string dateEnd = ResourceStrings.StringTable.GetString(31764);

                    int dateStartIndex = html.IndexOf(dateStart, 0);
                    int dateEndIndex = html.IndexOf(dateEnd, dateStartIndex);

                    dateEndIndex += dateEnd.Length;
                    html = html.Remove(dateStartIndex, dateEndIndex - dateStartIndex);


                    string deliveryDate = mapiMessage.DeliveryTime.Year.ToString() + "-" + mapiMessage.DeliveryTime.Month.ToString() + "-" + mapiMessage.DeliveryTime.Day.ToString()
                        + " at " + mapiMessage.DeliveryTime.Hour.ToString() + ":" + mapiMessage.DeliveryTime.Minute.ToString() + ":" + mapiMessage.DeliveryTime.Second.ToString();

                    string dateHtml = string.Empty;
                    dateHtml = dateStart + "<p>" + deliveryDate + dateEnd;

                    html = html.Insert(dateStartIndex, dateHtml);
                }
                catch
                {
                }

                // For HTML bodies only, the first pre block in the page is replaced by fixed text
                // from the string table.
                if (mapiMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                {
                    try
                    {
                        /// Replace preformatted block

                        string preStart = "<pre>";

                        string preEnd = "</pre>";

                        int preStartIndex = html.IndexOf(preStart, 0);
                        int preEndIndex = html.IndexOf(preEnd, preStartIndex);

                        preEndIndex += preEnd.Length;
                        html = html.Remove(preStartIndex, preEndIndex - preStartIndex);


                        String preHtml = preStart + ResourceStrings.StringTable.GetString(31905) + preEnd;

                        html = html.Insert(preStartIndex, preHtml);
                    }
                    catch
                    {
                    }
                }

                // The html string is written once, after all sections have run, overwriting the
                // copy made at the start and written as UTF-8.
                System.IO.File.WriteAllBytes(targetFile, System.Text.Encoding.UTF8.GetBytes(html));
            }
            catch
            { }
        }

        /// <summary>
        /// Returns true only when path resolves to an entry strictly below directory, comparing
        /// case-insensitively as Windows paths are.
        /// </summary>
        private static bool IsPathInsideDirectory(string path, string directory)
        {
            // The base is normalised to end in exactly one separator, so a sibling folder such as
            // "AttachmentsOld" does not pass the prefix test.
            string basePath = Path.GetFullPath(directory).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            // The length test rejects the folder itself: an empty file name makes the path
            // "...\Attachments\", whose full form equals basePath and so fails, while "..\x.txt"
            // resolves outside the folder and fails the prefix test.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) && fullPath.Length > basePath.Length;
        }
    }
}
