// Stand-in for Aspose.Words (paid, not used here): its PDF output, drawn with PDFsharp. Each paragraph's
// text (the headers' first, the footers' last) is wrapped onto A4 pages and pictures are drawn in place.
// The text is kept readable in the file (WinAnsi encoding, uncompressed content streams).
using System;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    internal class PdfOutput : IFontResolver
    {
        private const double Margin = 50;
        private readonly PdfDocument mPdf = new PdfDocument();
        private readonly XFont mFont;
        private XGraphics mGraphics;
        private double mY;

        static PdfOutput()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new PdfOutput();
        }

        private PdfOutput()
        {
        }

        private PdfOutput(Document document)
        {
            mPdf.Options.CompressContentStreams = false;
            // All text is drawn in this one 10-point font, with no run or paragraph formatting and
            // no table layout, unlike Aspose, which renders the document's formatting.
            mFont = new XFont("Sans", 10, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
            NewPage();
            foreach (W.Paragraph paragraph in document.Stories.SelectMany(s => s.Descendants<W.Paragraph>()))
            {
                StringBuilder line = new StringBuilder();
                foreach (OpenXmlElement e in paragraph.Descendants())
                {
                    string text = Document.TextOf(e);
                    if (text == "\v" || e is DocumentFormat.OpenXml.Drawing.Blip)
                    {
                        DrawText(line.ToString());
                        line.Clear();
                    }
                    else
                        line.Append(text);
                    if (e is DocumentFormat.OpenXml.Drawing.Blip)
                        DrawImage(document.PartOf(e).GetPartById(((DocumentFormat.OpenXml.Drawing.Blip)e).Embed.Value));
                }
                DrawText(line.ToString());
            }
            mGraphics.Dispose();
        }

        internal static void Write(Document document, string path)
        {
            new PdfOutput(document).mPdf.Save(path);
        }

        private void NewPage()
        {
            mGraphics?.Dispose();
            mGraphics = XGraphics.FromPdfPage(mPdf.AddPage());
            mY = Margin;
        }

        private void Advance(double height)
        {
            if (mY + height > mGraphics.PageSize.Height - Margin && mY > Margin)
                NewPage();
        }

        /// <summary>Draws the text, wrapped at spaces to the page width.</summary>
        private void DrawText(string text)
        {
            double width = mGraphics.PageSize.Width - 2 * Margin, height = mFont.GetHeight();
            string line = "";
            foreach (string word in text.Replace("\t", "    ").Split(' '))
            {
                string longer = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && mGraphics.MeasureString(longer, mFont).Width > width)
                {
                    Advance(height);
                    mGraphics.DrawString(line, mFont, XBrushes.Black, Margin, mY, XStringFormats.TopLeft);
                    mY += height;
                    longer = word;
                }
                line = longer;
            }
            Advance(height);
            mGraphics.DrawString(line, mFont, XBrushes.Black, Margin, mY, XStringFormats.TopLeft);
            mY += height;
        }

        private void DrawImage(OpenXmlPart part)
        {
            using (Stream data = part.GetStream())
            using (XImage image = XImage.FromStream(data))
            {
                double scale = Math.Min(1, (mGraphics.PageSize.Width - 2 * Margin) / image.PointWidth);
                Advance(image.PointHeight * scale);
                mGraphics.DrawImage(image, Margin, mY, image.PointWidth * scale, image.PointHeight * scale);
                mY += image.PointHeight * scale;
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            return new FontResolverInfo("Sans", bold, italic);
        }

        /// <summary>The bytes of the machine's sans font (DejaVu Sans or Arial, else the first TrueType font found).</summary>
        public byte[] GetFont(string faceName)
        {
            string file = new[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts" }
                .Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d, "*.ttf", SearchOption.AllDirectories))
                .OrderBy(f => Path.GetFileName(f).ToLowerInvariant() == "dejavusans.ttf" || Path.GetFileName(f).ToLowerInvariant() == "arial.ttf" ? 0 : 1)
                .First();
            return File.ReadAllBytes(file);
        }
    }
}
