/*
 * Helpers for the wizard form: one cleans a folder name in place, one uses the body type and MAPI
 * properties to decide whether an attachment is shown inline, and one turns a message into an MD5
 * fingerprint. BuildMessageFingerprint reads the form's Include checkboxes to pick fields, joins their
 * trimmed text in a fixed order and passes the result to ComputeMd5Hex. Two messages therefore
 * match only when every selected field gives the same text.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Aspose.Email.Mapi;
using Aspose.Email;
using System.Runtime.InteropServices;

namespace QuadeRio
{
	public partial class Wizard : System.Windows.Forms.Form
	{
		#region helpers
		/// <summary>
		/// Trims first, then replaces each character listed below with an underscore, so " Q1: a/b
		/// " becomes "Q1_ a_b". If the string is null, Trim throws, the empty catch swallows it and
		/// the reference stays null.
		/// </summary>
		public void CheckFolderName(ref string strFolderName)
		{
		    try
		    {
		        strFolderName = strFolderName.Trim();
                strFolderName = strFolderName.Replace(':', '_');
                strFolderName = strFolderName.Replace('*', '_');
                strFolderName = strFolderName.Replace('?', '_');
                strFolderName = strFolderName.Replace('>', '_');
                strFolderName = strFolderName.Replace('<', '_');
                strFolderName = strFolderName.Replace('|', '_');
                strFolderName = strFolderName.Replace('"', '_');
                strFolderName = strFolderName.Replace('\\', '_');
                strFolderName = strFolderName.Replace('/', '_');
                strFolderName = strFolderName.Replace('\t', '_');
                strFolderName = strFolderName.Replace('\n', '_');
                strFolderName = strFolderName.Replace('\r', '_');
		    }
            catch { }
		}
		public static bool IsInlineAttachment(MapiAttachment att, MapiMessage msg)
		{
			// Each body type has its own test, and a body type not listed here throws instead of
			// returning false.
			switch (msg.BodyType)
			{
				case BodyContentType.PlainText:
					return false;
				case BodyContentType.Html:
					// If this flags property is absent, or its 0x4 bit is clear, the check falls
					// through to the class-string test at the end of this case.
					if (att.Properties.ContainsKey(0x37140003))
					{
						var flags = att.GetPropertyLong(0x37140003);
						// For example, flags 0x5 gives hidden true and flags 0x1 gives false.
						var hidden = (flags & 0x00000004) == 0x00000004;
						if (hidden)
						{
							if (att.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID) || att.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
							{
								// The narrow property is used when both exist, and the attachment
								// counts as inline only if this id text occurs in the HTML body.
								var contentId = att.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID) ? att.Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID].GetString() : att.Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID_W].GetString();
								if (msg.BodyHtml.Contains(contentId))
									return true;
							}
							// Either form of this property is enough to make a flagged attachment
							// inline, even when its content id is not in the body.
							if (att.Properties.ContainsKey(0x3713001E) || att.Properties.ContainsKey(0x3713001F))
								return true;
							return false;
						}
					}
					// The wide and narrow string forms are each compared exactly, case-sensitive,
					// with the embedded-image class.
					if (att.Properties.ContainsKey(0x3716001F) && att.GetPropertyString(0x3716001F) == "IPM.Microsoft.WebP.Image.Embedded" ||
						att.Properties.ContainsKey(0x3716001E) && att.GetPropertyString(0x3716001E) == "IPM.Microsoft.WebP.Image.Embedded")
						return true;
					break;
				case BodyContentType.Rtf:
					if (att.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_METHOD))
					{
						var attachmentMethod = att.GetPropertyLong(MapiPropertyTag.PR_ATTACH_METHOD);
						// Only the value 6 makes an RTF attachment inline; a missing property or
						// any other value ends in false.
						if (attachmentMethod == 6)
							return true;
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			return false;
		}
		/// <summary>
		/// Returns a 32-character lowercase hex hash, or an empty string if anything outside the
		/// inner catches fails.
		/// </summary>
		private string BuildMessageFingerprint(MapiMessage msg, MailMessage msgMail)
		{
		    try
		    {
                StringBuilder sbHash = new StringBuilder();
                StringBuilder sbHashAttachmentsSource = new StringBuilder();
                if (IncludeAttachmentsCheck.Checked)
                {
                    // Names and contents of all attachments are joined with no separators, in the
                    // order the message lists them.
                    foreach (MapiAttachment att in msg.Attachments)
                    {
                        try
                        {
                            string strName = att.FileName.ToString().Trim();
                            if (strName != string.Empty)
                                sbHashAttachmentsSource.Append(strName.Trim());
                        }
                        catch { }
                        try
                        {
                            string strContent = Convert.ToBase64String(att.Content);
                            if (strContent != string.Empty)
                                sbHashAttachmentsSource.Append(strContent.Trim());
                        }
                        catch { }
                    }
                }
                // To and CC addresses share one builder, To first, and are added to the hash text
                // only near the end.
                StringBuilder sbToCCHash = new StringBuilder();
                if (IncludeToCheck.Checked)
                {
                    try
                    {
                        for (int intRecipient = 0; intRecipient < msgMail.To.Count; intRecipient++)
                        {
                            try
                            {
                                MailAddress mailRecipient = msgMail.To[intRecipient];
                                // The original address text is used as written, so the same
                                // mailbox written another way gives a different hash.
                                if (mailRecipient.OriginalAddressString != string.Empty)
                                    sbToCCHash.Append(mailRecipient.OriginalAddressString.Trim());
                            }
                            catch { }
                        }
                    }
                    catch { }
                }
                if (IncludeCcCheck.Checked)
                {
                    try
                    {
                        for (int intRecipient = 0; intRecipient < msgMail.CC.Count; intRecipient++)
                        {
                            try
                            {
                                MailAddress mailRecipient = msgMail.CC[intRecipient];
                                if (mailRecipient.OriginalAddressString != string.Empty)
                                    sbToCCHash.Append(mailRecipient.OriginalAddressString.Trim());
                            }
                            catch { }
                        }
                    }
                    catch { }
                }
                if (IncludeBodyCheck.Checked)
                {
                    try
                    {
                        // Each field has its own try, so a missing or failing field is left out
                        // without spoiling the whole fingerprint.
                        if (msg.Body.Trim() != string.Empty)
                            sbHash.Append(msg.Body.Trim());
                    }
                    catch { }
                }
                if (IncludeSubjectCheck.Checked)
                {
                    try
                    {
                        if (msg.Subject.Trim() != string.Empty)
                            sbHash.Append(msg.Subject.Trim());
                    }
                    catch { }
                }
                if (IncludeSenderCheck.Checked)
                {
                    try
                    {
                        if (msg.SenderName.Trim() != string.Empty)
                            sbHash.Append(msg.SenderName.Trim());
                    }
                    catch { }
                }
                if (IncludeDateCheck.Checked)
                {
                    try
                    {
                        DateTime dtDate = msg.DeliveryTime;
                        // The default ToString follows the current culture, so the same time can
                        // give different text under another regional setting.
                        sbHash.Append(dtDate.ToString().Trim());
                    }
                    catch { }
                }
                try
                {
                    // Recipients are added after body, subject, sender and date, whenever To or CC
                    // gave text.
                    if (sbToCCHash.ToString().Trim() != string.Empty)
                        sbHash.Append(sbToCCHash.ToString().Trim());
                }
                catch { }
                try
                {
                    // Attachment text is always added last, whatever the other fields gave.
                    if (sbHashAttachmentsSource.ToString().Trim() != string.Empty)
                        sbHash.Append(sbHashAttachmentsSource.ToString().Trim());
                }
                catch { }
                return ComputeMd5Hex(sbHash.ToString());
			}
			catch { return ""; }
		}
		private static string ComputeMd5Hex(string strSource)
		{
                using (MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(strSource)))
                using (MD5 md5 = MD5.Create())
                {
                    // BitConverter gives text like "9E-10-..."; removing the dashes and
                    // lowercasing leaves 32 hex digits for the 16-byte hash.
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                }
		}
        #endregion		
	}
}
