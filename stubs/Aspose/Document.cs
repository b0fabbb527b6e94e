// Stand-in for Aspose.Words (paid, not used here): the few members the report printing code calls.
// A document is a docx package (the ".doc" files hold docx bytes) edited in memory with DocumentFormat.OpenXml;
// PDF output goes through PDFsharp and printing to the stand-in printer device.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Doc, Pdf
    }

    public enum ProtectionType
    {
        NoProtection, ReadOnly
    }

    /// <summary>A report document; as a node it stands for the document's body, its range also covers the headers and footers.</summary>
    public class Document : CompositeNode
    {
        private const int SpinCount = 1000;
        private readonly MemoryStream mStream = new MemoryStream();
        internal readonly WordprocessingDocument Package;

        public Document(string path) : base(null)
        {
            byte[] bytes = File.ReadAllBytes(path);
            mStream.Write(bytes, 0, bytes.Length);
            Package = WordprocessingDocument.Open(mStream, true);
            Element = Package.MainDocumentPart.Document.Body;
        }

        internal MainDocumentPart MainPart
        {
            get { return Package.MainDocumentPart; }
        }

        /// <summary>Each header, the body, then each footer.</summary>
        internal override IEnumerable<OpenXmlElement> Stories
        {
            get { return MainPart.HeaderParts.Select(p => (OpenXmlElement)p.Header).Concat(base.Stories).Concat(MainPart.FooterParts.Select(p => p.Footer)); }
        }

        /// <summary>The part (main document, header or footer) that holds the element.</summary>
        internal OpenXmlPart PartOf(OpenXmlElement e)
        {
            return new OpenXmlPart[] { MainPart }.Concat(MainPart.HeaderParts).Concat(MainPart.FooterParts).First(p => e.Ancestors().Contains(p.RootElement));
        }

        public Color PageColor
        {
            get
            {
                string color = MainPart.Document.DocumentBackground?.Color?.Value;
                return color == null ? Color.Empty : ColorTranslator.FromHtml("#" + color);
            }
            set { MainPart.Document.DocumentBackground = new W.DocumentBackground { Color = string.Format("{0:X2}{1:X2}{2:X2}", value.R, value.G, value.B) }; }
        }

        public ProtectionType ProtectionType
        {
            get { return Protection == null ? ProtectionType.NoProtection : ProtectionType.ReadOnly; }
        }

        /// <summary>Makes the document read-only in Word, with the password's salted SHA-512 hash.</summary>
        public void Protect(ProtectionType type, string password)
        {
            W.Settings settings = Settings;
            settings.RemoveAllChildren<W.DocumentProtection>();
            if (type == ProtectionType.NoProtection)
                return;
            byte[] salt = Guid.NewGuid().ToByteArray();
            settings.AddChild(new W.DocumentProtection
            {
                Edit = W.DocumentProtectionValues.ReadOnly,
                Enforcement = true,
                AlgorithmName = "SHA-512",
                SaltValue = Convert.ToBase64String(salt),
                SpinCount = SpinCount,
                HashValue = Hash(password, salt)
            }, false);
        }

        /// <summary>Removes the protection if the password matches; false when it does not.</summary>
        public bool Unprotect(string password)
        {
            W.DocumentProtection protection = Protection;
            if (protection != null && protection.HashValue?.Value != Hash(password, Convert.FromBase64String(protection.SaltValue?.Value ?? "")))
                return false;
            protection?.Remove();
            return true;
        }

        public void Save(string path, SaveFormat format)
        {
            if (format == SaveFormat.Pdf)
            {
                PdfOutput.Write(this, path);
                return;
            }
            using (MemoryStream copy = new MemoryStream())
            {
                Package.Clone(copy).Dispose();
                File.WriteAllBytes(path, copy.ToArray());
            }
        }

        /// <summary>Sends the document's text to the printer device.</summary>
        public void Print(string printerName)
        {
            Devices.Printer.Print(printerName, GetText());
        }

        /// <summary>The text of the headers, the body and the footers: paragraphs end with '\r', line breaks are '\v'.</summary>
        public string GetText()
        {
            StringBuilder text = new StringBuilder();
            foreach (W.Paragraph paragraph in Stories.SelectMany(s => s.Descendants<W.Paragraph>()))
            {
                foreach (OpenXmlElement e in paragraph.Descendants())
                    text.Append(TextOf(e));
                text.Append('\r');
            }
            return text.ToString();
        }

        /// <summary>The text one element adds: a run's text, a line break or a tab.</summary>
        internal static string TextOf(OpenXmlElement e)
        {
            if (e is W.Text)
                return ((W.Text)e).Text;
            if (e is W.Break)
                return "\v";
            return e is W.TabChar ? "\t" : "";
        }

        private W.Settings Settings
        {
            get
            {
                DocumentSettingsPart part = MainPart.DocumentSettingsPart ?? MainPart.AddNewPart<DocumentSettingsPart>();
                if (part.Settings == null)
                    part.Settings = new W.Settings();
                return part.Settings;
            }
        }

        private W.DocumentProtection Protection
        {
            get { return MainPart.DocumentSettingsPart?.Settings?.GetFirstChild<W.DocumentProtection>(); }
        }

        private static string Hash(string password, byte[] salt)
        {
            using (SHA512 sha = SHA512.Create())
            {
                byte[] hash = sha.ComputeHash(salt.Concat(Encoding.Unicode.GetBytes(password ?? "")).ToArray());
                for (int i = 0; i < SpinCount; i++)
                    hash = sha.ComputeHash(hash.Concat(BitConverter.GetBytes(i)).ToArray());
                return Convert.ToBase64String(hash);
            }
        }
    }
}
