// Stand-in for Aspose.Email for .NET (licence-only, not served by any registry): only the members QuadeRio calls.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Text;


namespace Aspose.Email
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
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
        public string Name { get; set; }

        public Mime.ContentType ContentType { get; set; } = new Mime.ContentType();

        public void Save(string fileName)
        {
            throw new NotImplementedException();
        }
    }

    public class AttachmentCollection : Collection<Attachment>
    {
    }

    public class LinkedResource
    {
        public Mime.ContentType ContentType { get; set; } = new Mime.ContentType();

        public void Save(string fileName)
        {
            throw new NotImplementedException();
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

    public class MailMessage
    {
        readonly MimeKit.MimeMessage mime;

        // The stand-ins that move messages over the network (IMAP, EWS) hand them on in their
        // MIME form.
        internal MailMessage(MimeKit.MimeMessage mime)
        {
            this.mime = mime;
        }

        internal MimeKit.MimeMessage ToMime()
        {
            return mime;
        }

        public static MailMessage Load(string fileName)
        {
            throw new NotImplementedException();
        }

        public void Save(string fileName, SaveOptions options)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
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

    public class MapiMessage
    {
        public static MapiMessage FromMailMessage(MailMessage message)
        {
            throw new NotImplementedException();
        }

        public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options)
        {
            throw new NotImplementedException();
        }

        public MailMessage ToMailMessage(MailConversionOptions options)
        {
            throw new NotImplementedException();
        }

        public void Save(string fileName, SaveOptions options)
        {
            throw new NotImplementedException();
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

    public class MboxrdStorageWriter : IDisposable
    {
        public MboxrdStorageWriter(string fileName, bool leaveOpen)
        {
            throw new NotImplementedException();
        }

        public string WriteMessage(MailMessage message)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}
