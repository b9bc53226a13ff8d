// Stand-in for Aspose.Email for .NET (licence-only, not served by any registry): only the members QuadeRio calls.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;


namespace Aspose.Email
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            // Every call throws here, whatever the stream holds. Aspose.Email instead reads a
            // licence from the stream and applies it.
            throw new InvalidOperationException("no licence");
        }
    }

    public class MailAddress
    {
        public MailAddress(string address)
            : this(address, null)
        {
        }

        public MailAddress(string address, string displayName)
        {
            OriginalAddressString = address;
            Address = address;
            DisplayName = displayName;
            int at = address == null ? -1 : address.IndexOf('@');
            User = at < 0 ? address : address.Substring(0, at);
        }

        public string Address { get; set; }

        public string DisplayName { get; set; }

        public string User { get; set; }

        public string OriginalAddressString { get; set; }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(DisplayName))
                return Address ?? string.Empty;
            return DisplayName + " <" + Address + ">";
        }
    }

    public class MailAddressCollection : Collection<MailAddress>
    {
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (MailAddress address in this)
            {
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append(address.ToString());
            }
            return sb.ToString();
        }
    }

    public class Attachment
    {
        internal Attachment(MimeKit.MimeEntity entity)
        {
            Entity = entity;
            Name = MailMessage.NameOf(entity);
            ContentType = new Mime.ContentType { MediaType = entity.ContentType.MimeType, Name = Name };
        }

        internal MimeKit.MimeEntity Entity { get; }

        public string Name { get; set; }

        public Mime.ContentType ContentType { get; set; }

        public void Save(string fileName)
        {
            File.WriteAllBytes(fileName, MailMessage.ContentOf(Entity));
        }
    }

    public class AttachmentCollection : Collection<Attachment>
    {
    }

    public class LinkedResource
    {
        internal LinkedResource(MimeKit.MimeEntity entity)
        {
            Entity = entity;
            ContentType = new Mime.ContentType { MediaType = entity.ContentType.MimeType, Name = MailMessage.NameOf(entity) };
        }

        internal MimeKit.MimeEntity Entity { get; }

        public Mime.ContentType ContentType { get; set; }

        public void Save(string fileName)
        {
            File.WriteAllBytes(fileName, MailMessage.ContentOf(Entity));
        }
    }

    public class LinkedResourceCollection : Collection<LinkedResource>
    {
    }

    public class SaveOptions
    {
        internal SaveOptions(string format)
        {
            Format = format;
        }

        // Which output the options ask for: "eml", "html", "mhtml" or a MailMessageSaveType name.
        internal string Format { get; }

        public static SaveOptions DefaultEml => new SaveOptions("eml");

        public static SaveOptions DefaultHtml => new SaveOptions("html");

        public static SaveOptions DefaultMhtml => new SaveOptions("mhtml");
    }

    public class MailMessageSaveType
    {
        private MailMessageSaveType(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public static MailMessageSaveType OutlookMessageFormatUnicode => new MailMessageSaveType("msg-unicode");
    }

    public class MsgSaveOptions : SaveOptions
    {
        public MsgSaveOptions(MailMessageSaveType saveType)
            : base(saveType.Name)
        {
            SaveType = saveType;
        }

        internal MailMessageSaveType SaveType { get; }

        public bool PreserveOriginalDates { get; set; }
    }

    // A message held as its MIME form: the public members are read from it when it is loaded, and
    // ToMime builds it again from them.
    public class MailMessage
    {
        readonly MimeKit.MimeMessage mime;

        // The stand-ins that move messages over the network (IMAP, EWS) hand them on in their
        // MIME form.
        internal MailMessage(MimeKit.MimeMessage mime)
        {
            this.mime = mime;
            Subject = mime.Subject;
            Date = mime.Headers.Contains(MimeKit.HeaderId.Date) ? mime.Date.LocalDateTime : DateTime.MinValue;
            Fill(From, mime.From);
            Fill(To, mime.To);
            Fill(CC, mime.Cc);
            Fill(Bcc, mime.Bcc);
            MimeKit.TextPart text = null;
            MimeKit.TextPart html = null;
            foreach (MimeKit.MimeEntity entity in mime.BodyParts)
            {
                MimeKit.TextPart part = entity as MimeKit.TextPart;
                if (part != null && !part.IsAttachment && part.IsPlain && text == null)
                    text = part;
                else if (part != null && !part.IsAttachment && part.IsHtml && html == null)
                    html = part;
                else if (entity is MimeKit.MimePart && !entity.IsAttachment && !string.IsNullOrEmpty(entity.ContentId))
                    LinkedResources.Add(new LinkedResource(entity));
                else
                    Attachments.Add(new Attachment(entity));
            }
            Body = text?.Text;
            HtmlBody = html?.Text;
        }

        internal MimeKit.MimeMessage ToMime()
        {
            MimeKit.MimeMessage message = new MimeKit.MimeMessage();
            message.Headers.Clear();
            foreach (MimeKit.Header header in mime.Headers)
            {
                if (!header.Field.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    message.Headers.Add(header.Clone());
            }
            Copy(From, message.From);
            Copy(To, message.To);
            Copy(CC, message.Cc);
            Copy(Bcc, message.Bcc);
            if (Subject != null && (Subject != mime.Subject || SubjectEncoding != null))
                message.Headers.Replace(MimeKit.HeaderId.Subject, SubjectEncoding ?? Encoding.UTF8, Subject);
            if (Date != DateTime.MinValue && Date != mime.Date.LocalDateTime)
                message.Date = Date;
            MimeKit.BodyBuilder builder = new MimeKit.BodyBuilder { TextBody = Body, HtmlBody = HtmlBody };
            foreach (Attachment attachment in Attachments)
                builder.Attachments.Add(attachment.Entity);
            foreach (LinkedResource resource in LinkedResources)
                builder.LinkedResources.Add(resource.Entity);
            message.Body = builder.ToMessageBody();
            if (BodyEncoding != null)
            {
                foreach (MimeKit.TextPart part in message.BodyParts)
                {
                    if (!part.IsAttachment && (part.IsPlain || part.IsHtml))
                        part.SetText(BodyEncoding, part.Text);
                }
            }
            return message;
        }

        static void Fill(MailAddressCollection target, MimeKit.InternetAddressList source)
        {
            foreach (MimeKit.MailboxAddress mailbox in source.Mailboxes)
                target.Add(new MailAddress(mailbox.Address, string.IsNullOrEmpty(mailbox.Name) || mailbox.Name == mailbox.Address ? null : mailbox.Name));
        }

        static void Copy(MailAddressCollection source, MimeKit.InternetAddressList target)
        {
            MailAddressCollection current = new MailAddressCollection();
            Fill(current, target);
            if (current.ToString() == source.ToString())
                return;
            target.Clear();
            foreach (MailAddress address in source)
                target.Add(new MimeKit.MailboxAddress(address.DisplayName, address.Address));
        }

        internal static string NameOf(MimeKit.MimeEntity entity)
        {
            MimeKit.MessagePart attached = entity as MimeKit.MessagePart;
            if (attached != null)
                return (attached.Message?.Subject ?? "message") + ".eml";
            return entity.ContentDisposition?.FileName ?? entity.ContentType.Name ?? "attachment";
        }

        internal static byte[] ContentOf(MimeKit.MimeEntity entity)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                MimeKit.MimePart part = entity as MimeKit.MimePart;
                if (part != null)
                    part.Content?.DecodeTo(stream);
                else if (entity is MimeKit.MessagePart)
                    ((MimeKit.MessagePart)entity).Message.WriteTo(stream);
                else
                    entity.WriteTo(stream, true);
                return stream.ToArray();
            }
        }

        public static MailMessage Load(string fileName)
        {
            using (FileStream file = File.OpenRead(fileName))
            {
                byte[] head = new byte[4];
                int read = file.Read(head, 0, 4);
                file.Position = 0;
                // An Outlook .msg is an OLE compound file; MsgKit turns it back into MIME.
                if (read == 4 && head[0] == 0xD0 && head[1] == 0xCF && head[2] == 0x11 && head[3] == 0xE0)
                {
                    MemoryStream eml = new MemoryStream();
                    MsgKit.Converter.ConvertMsgToEml(file, eml);
                    eml.Position = 0;
                    return new MailMessage(MimeKit.MimeMessage.Load(eml));
                }
                return new MailMessage(MimeKit.MimeMessage.Load(file));
            }
        }

        public void Save(string fileName, SaveOptions options)
        {
            MimeKit.MimeMessage message = ToMime();
            MsgSaveOptions msgOptions = options as MsgSaveOptions;
            if (msgOptions != null)
                SaveMsg(message, fileName, msgOptions.PreserveOriginalDates);
            else if (options.Format == "html")
                File.WriteAllText(fileName, HtmlWithData());
            else if (options.Format == "mhtml")
            {
                MimeKit.MultipartRelated related = new MimeKit.MultipartRelated();
                related.Root = new MimeKit.TextPart("html") { Text = HtmlOrText() };
                foreach (LinkedResource resource in LinkedResources)
                    related.Add(resource.Entity);
                message.Body = related;
                message.WriteTo(fileName);
            }
            else
                message.WriteTo(fileName);
        }

        string HtmlOrText()
        {
            if (!string.IsNullOrEmpty(HtmlBody))
                return HtmlBody;
            return "<html><body><pre>" + WebUtility.HtmlEncode(Body ?? string.Empty) + "</pre></body></html>";
        }

        // The body as one HTML file: inline images referred to by cid: become data: URLs.
        string HtmlWithData()
        {
            string html = HtmlOrText();
            foreach (LinkedResource resource in LinkedResources)
            {
                string data = "data:" + resource.Entity.ContentType.MimeType + ";base64," + Convert.ToBase64String(ContentOf(resource.Entity));
                html = html.Replace("cid:" + resource.Entity.ContentId, data);
            }
            return html;
        }

        static void SaveMsg(MimeKit.MimeMessage message, string fileName, bool preserveDates)
        {
            MimeKit.MailboxAddress from = message.From.Mailboxes.FirstOrDefault();
            using (MsgKit.Email email = new MsgKit.Email(new MsgKit.Sender(from?.Address ?? string.Empty, from?.Name ?? string.Empty), message.Subject ?? string.Empty))
            {
                foreach (MimeKit.MailboxAddress to in message.To.Mailboxes)
                    email.Recipients.AddTo(to.Address, to.Name ?? string.Empty);
                foreach (MimeKit.MailboxAddress cc in message.Cc.Mailboxes)
                    email.Recipients.AddCc(cc.Address, cc.Name ?? string.Empty);
                foreach (MimeKit.MailboxAddress bcc in message.Bcc.Mailboxes)
                    email.Recipients.AddBcc(bcc.Address, bcc.Name ?? string.Empty);
                email.BodyText = message.TextBody ?? string.Empty;
                if (message.HtmlBody != null)
                    email.BodyHtml = message.HtmlBody;
                email.InternetMessageId = message.MessageId;
                if (preserveDates && message.Headers.Contains(MimeKit.HeaderId.Date))
                {
                    email.SentOn = message.Date.UtcDateTime;
                    email.ReceivedOn = message.Date.UtcDateTime;
                }
                foreach (MimeKit.MimeEntity entity in message.BodyParts)
                {
                    MimeKit.TextPart text = entity as MimeKit.TextPart;
                    if (text != null && !text.IsAttachment && (text.IsPlain || text.IsHtml))
                        continue;
                    bool inline = !entity.IsAttachment && !string.IsNullOrEmpty(entity.ContentId);
                    email.Attachments.Add(new MemoryStream(ContentOf(entity)), NameOf(entity), -1, inline, inline ? entity.ContentId : string.Empty);
                }
                email.Save(fileName);
            }
        }

        public AttachmentCollection Attachments { get; } = new AttachmentCollection();

        public LinkedResourceCollection LinkedResources { get; } = new LinkedResourceCollection();

        public MailAddressCollection From { get; } = new MailAddressCollection();

        public MailAddressCollection To { get; } = new MailAddressCollection();

        public MailAddressCollection CC { get; } = new MailAddressCollection();

        public MailAddressCollection Bcc { get; } = new MailAddressCollection();

        public string Subject { get; set; }

        public string Body { get; set; }

        public string HtmlBody { get; set; }

        public Encoding BodyEncoding { get; set; }

        public Encoding SubjectEncoding { get; set; }

        public DateTime Date { get; set; }
    }
}

namespace Aspose.Email.Mime
{
    public class ContentType
    {
        public string MediaType { get; set; }

        public string Name { get; set; }
    }
}

namespace Aspose.Email.Exceptions
{
    internal class ImportOnly
    {
    }
}

namespace Aspose.Email.Tools.Search
{
    internal class ImportOnly
    {
    }
}

namespace Aspose.Email.Clients.Smtp
{
    internal class ImportOnly
    {
    }
}

namespace Aspose.Email.Clients.Exceptions
{
    internal class ImportOnly
    {
    }
}

namespace Aspose.Email.Mapi
{
    public enum BodyContentType
    {
        PlainText,
        Html,
        Rtf,
    }

    public static class MapiPropertyTag
    {
        public const long PR_ATTACH_METHOD = 0x37050003;
        public const long PR_ATTACH_CONTENT_ID = 0x3712001E;
        public const long PR_ATTACH_CONTENT_ID_W = 0x3712001F;
    }

    public class MapiProperty
    {
        public MapiProperty(long tag, object value)
        {
            Tag = tag;
            Value = value;
        }

        public long Tag { get; }

        public object Value { get; }

        public string GetString()
        {
            return Value as string ?? Convert.ToString(Value);
        }
    }

    public class MapiPropertyCollection
    {
        private readonly System.Collections.Generic.Dictionary<long, MapiProperty> properties = new System.Collections.Generic.Dictionary<long, MapiProperty>();

        public int Count => properties.Count;

        public bool ContainsKey(long tag)
        {
            return properties.ContainsKey(tag);
        }

        public MapiProperty this[long tag]
        {
            get { return properties[tag]; }
        }

        public void Add(MapiProperty property)
        {
            properties[property.Tag] = property;
        }

        public void Clear()
        {
            properties.Clear();
        }
    }

    public class MapiAttachment
    {
        internal MapiAttachment(MimeKit.MimeEntity entity, bool inline, bool unicode)
        {
            string name = MailMessage.NameOf(entity);
            Content = MailMessage.ContentOf(entity);
            DisplayName = name;
            FileName = name;
            LongFileName = name;
            Extension = Path.GetExtension(name);
            MimeTag = entity.ContentType.MimeType;
            Properties.Add(new MapiProperty(MapiPropertyTag.PR_ATTACH_METHOD, entity is MimeKit.MessagePart ? 5 : 1));
            if (!string.IsNullOrEmpty(entity.ContentId))
                Properties.Add(new MapiProperty(unicode ? MapiPropertyTag.PR_ATTACH_CONTENT_ID_W : MapiPropertyTag.PR_ATTACH_CONTENT_ID, entity.ContentId));
            if (entity.ContentLocation != null)
                Properties.Add(new MapiProperty(unicode ? 0x3713001F : 0x3713001E, entity.ContentLocation.ToString()));
            // PR_ATTACH_FLAGS: 4 marks an attachment the HTML body shows inline.
            Properties.Add(new MapiProperty(0x37140003, inline ? 4 : 0));
        }

        public MapiPropertyCollection Properties { get; } = new MapiPropertyCollection();

        public byte[] Content { get; set; }

        public string DisplayName { get; set; }

        public string Extension { get; set; }

        public string FileName { get; set; }

        public string LongFileName { get; set; }

        public string MimeTag { get; set; }

        public long GetPropertyLong(long tag)
        {
            return Convert.ToInt64(Properties[tag].Value);
        }

        public string GetPropertyString(long tag)
        {
            return Properties[tag].GetString();
        }

        public void Save(string fileName)
        {
            File.WriteAllBytes(fileName, Content);
        }
    }

    public class MapiAttachmentCollection : Collection<MapiAttachment>
    {
    }

    public class MapiConversionOptions
    {
        private MapiConversionOptions(bool unicode)
        {
            Unicode = unicode;
        }

        internal bool Unicode { get; }

        public static MapiConversionOptions UnicodeFormat => new MapiConversionOptions(true);
    }

    public class MailConversionOptions
    {
        public bool ConvertAsTnef { get; set; }
    }

    // The MAPI view of a message: its fields are read from the MailMessage it is made from, which
    // it keeps in MIME form for ToMailMessage and Save.
    public class MapiMessage
    {
        MimeKit.MimeMessage mime;

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            return Convert(message, false);
        }

        public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options)
        {
            return Convert(message, options.Unicode);
        }

        static MapiMessage Convert(MailMessage message, bool unicode)
        {
            MapiMessage mapi = new MapiMessage();
            mapi.mime = message.ToMime();
            mapi.Subject = message.Subject ?? string.Empty;
            mapi.BodyHtml = message.HtmlBody ?? string.Empty;
            mapi.Body = message.Body ?? (mapi.BodyHtml.Length > 0 ? WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(mapi.BodyHtml, "<[^>]*>", string.Empty)) : string.Empty);
            mapi.BodyType = mapi.BodyHtml.Length > 0 ? BodyContentType.Html : BodyContentType.PlainText;
            mapi.DeliveryTime = message.Date;
            mapi.DisplayTo = Display(message.To);
            mapi.DisplayCc = Display(message.CC);
            mapi.DisplayBcc = Display(message.Bcc);
            mapi.MessageClass = "IPM.Note";
            if (message.From.Count > 0)
            {
                mapi.SenderEmailAddress = message.From[0].Address;
                mapi.SenderName = message.From[0].DisplayName ?? message.From[0].Address;
            }
            foreach (Attachment attachment in message.Attachments)
                mapi.Attachments.Add(new MapiAttachment(attachment.Entity, false, unicode));
            foreach (LinkedResource resource in message.LinkedResources)
                mapi.Attachments.Add(new MapiAttachment(resource.Entity, true, unicode));
            return mapi;
        }

        static string Display(MailAddressCollection addresses)
        {
            return string.Join("; ", addresses.Select(address => address.DisplayName ?? address.Address));
        }

        public MailMessage ToMailMessage(MailConversionOptions options)
        {
            // The message is rebuilt from the MIME form taken in Convert, and only Subject is
            // copied back from this object's properties. Changes made here to Body, BodyHtml,
            // recipients or Attachments do not reach the result, and options, ConvertAsTnef
            // included, is never read. Aspose.Email builds the message from the MAPI properties.
            MailMessage message = new MailMessage(mime);
            message.Subject = Subject;
            return message;
        }

        public void Save(string fileName, SaveOptions options)
        {
            // Because this goes through ToMailMessage, Subject is the only edited MAPI field that
            // reaches the saved file.
            ToMailMessage(null).Save(fileName, options);
        }

        public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();

        public string Subject { get; set; }

        public string Body { get; set; }

        public string BodyHtml { get; set; }

        public BodyContentType BodyType { get; set; }

        public DateTime DeliveryTime { get; set; }

        public string DisplayTo { get; set; }

        public string DisplayCc { get; set; }

        public string DisplayBcc { get; set; }

        public string MessageClass { get; set; }

        public string SenderEmailAddress { get; set; }

        public string SenderName { get; set; }
    }
}

namespace Aspose.Email.Storage.Mbox
{
    public class MboxrdStorageReader
    {
    }

    // Writes an mboxrd file: each message follows a "From " line, and a body line that starts with
    // any number of '>' and then "From " gets one more '>'.
    public class MboxrdStorageWriter : IDisposable
    {
        readonly FileStream file;

        public MboxrdStorageWriter(string fileName, bool leaveOpen)
        {
            file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
        }

        public string WriteMessage(MailMessage message)
        {
            MimeKit.MimeMessage mime = message.ToMime();
            DateTime date = mime.Headers.Contains(MimeKit.HeaderId.Date) ? mime.Date.UtcDateTime : DateTime.UtcNow;
            string sender = mime.From.Mailboxes.Select(mailbox => mailbox.Address).FirstOrDefault() ?? "MAILER-DAEMON";
            string separator = "From " + sender + " " + string.Format(CultureInfo.InvariantCulture, "{0:ddd MMM} {1,2} {0:HH:mm:ss yyyy}", date, date.Day) + "\n";
            MemoryStream buffer = new MemoryStream();
            mime.WriteTo(new MimeKit.FormatOptions { NewLineFormat = MimeKit.NewLineFormat.Unix }, buffer);
            byte[] bytes = buffer.ToArray();
            byte[] head = Encoding.ASCII.GetBytes(separator);
            file.Write(head, 0, head.Length);
            int start = 0;
            while (start < bytes.Length)
            {
                int end = Array.IndexOf(bytes, (byte)'\n', start);
                if (end < 0)
                    end = bytes.Length;
                int quotes = start;
                while (quotes < end && bytes[quotes] == '>')
                    quotes++;
                if (end - quotes >= 5 && Encoding.ASCII.GetString(bytes, quotes, 5) == "From ")
                    file.WriteByte((byte)'>');
                file.Write(bytes, start, end - start);
                file.WriteByte((byte)'\n');
                start = end + 1;
            }
            file.WriteByte((byte)'\n');
            file.Flush();
            return mime.MessageId;
        }

        public void Dispose()
        {
            file.Dispose();
        }
    }
}
