// Stand-in for Aspose.Words (paid, not used here): a builder that inserts an image or another document
// at a bookmark, with DocumentFormat.OpenXml.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public class DocumentBuilder
    {
        private readonly Document mDocument;
        private OpenXmlElement mCursor;

        public DocumentBuilder(Document document)
        {
            mDocument = document;
        }

        /// <summary>Puts the cursor just after the bookmark's start; false when there is no such bookmark.</summary>
        public bool MoveToBookmark(string name)
        {
            Bookmark bookmark = mDocument.Range.Bookmarks[name];
            mCursor = bookmark?.StartElement;
            return bookmark != null;
        }

        /// <summary>Inserts the picture (any format System.Drawing reads, stored as PNG) at its own size.</summary>
        public void InsertImage(byte[] image)
        {
            // Unlike Aspose, whose InsertImage returns the inserted Shape and keeps the picture's
            // own format, this stub returns nothing and re-encodes every picture as PNG.
            OpenXmlPart owner = mDocument.PartOf(mCursor);
            ImagePart part = owner.AddNewPart<ImagePart>("image/png", null);
            long cx, cy;
            using (Image picture = Image.FromStream(new MemoryStream(image)))
            using (MemoryStream png = new MemoryStream())
            {
                picture.Save(png, ImageFormat.Png);
                png.Position = 0;
                part.FeedData(png);
                cx = (long)(picture.Width * 914400 / picture.HorizontalResolution);
                cy = (long)(picture.Height * 914400 / picture.VerticalResolution);
            }
            int id = mDocument.Element.Descendants<W.Drawing>().Count() + 1;
            string xml = "<w:drawing xmlns:w='http://schemas.openxmlformats.org/wordprocessingml/2006/main' xmlns:wp='http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing' xmlns:a='http://schemas.openxmlformats.org/drawingml/2006/main' xmlns:pic='http://schemas.openxmlformats.org/drawingml/2006/picture' xmlns:r='http://schemas.openxmlformats.org/officeDocument/2006/relationships'>"
                + "<wp:inline><wp:extent cx='{0}' cy='{1}'/><wp:docPr id='{2}' name='Picture {2}'/><a:graphic><a:graphicData uri='http://schemas.openxmlformats.org/drawingml/2006/picture'>"
                + "<pic:pic><pic:nvPicPr><pic:cNvPr id='0' name='image.png'/><pic:cNvPicPr/></pic:nvPicPr><pic:blipFill><a:blip r:embed='{3}'/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>"
                + "<pic:spPr><a:xfrm><a:off x='0' y='0'/><a:ext cx='{0}' cy='{1}'/></a:xfrm><a:prstGeom prst='rect'/></pic:spPr></pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>";
            OpenXmlElement run = new W.Run(new W.Drawing(string.Format(xml, cx, cy, id, owner.GetIdOfPart(part))));
            if (mCursor.Parent is W.Body)
                run = new W.Paragraph(run);
            mCursor.InsertAfterSelf(run);
            mCursor = run;
        }

        /// <summary>Inserts the other document's paragraphs and tables (with their pictures) after the cursor's
        /// paragraph, or at the cursor when it stands between paragraphs.</summary>
        public void InsertDocument(Document source)
        {
            // Unlike Aspose, which inserts at the cursor, takes an ImportFormatMode and imports
            // styles and lists, this stub inserts after the cursor's whole paragraph and returns
            // nothing. It copies only the source body's paragraphs and tables with their pictures,
            // and no styles, lists or other linked parts.
            OpenXmlElement after = mCursor.Ancestors<W.Paragraph>().FirstOrDefault() ?? mCursor;
            OpenXmlPart owner = mDocument.PartOf(mCursor);
            // The copied bookmarks get ids after the document's own, so that every start still finds its end.
            int firstId = mDocument.Element.Descendants<W.BookmarkStart>().Select(b => int.Parse(b.Id.Value)).DefaultIfEmpty().Max() + 1;
            foreach (OpenXmlElement block in source.Element.ChildElements.Where(e => !(e is W.SectionProperties)))
            {
                OpenXmlElement copy = block.CloneNode(true);
                foreach (OpenXmlElement mark in new[] { copy }.Concat(copy.Descendants()))
                {
                    if (mark is W.BookmarkStart)
                        ((W.BookmarkStart)mark).Id = (firstId + int.Parse(((W.BookmarkStart)mark).Id.Value)).ToString();
                    else if (mark is W.BookmarkEnd)
                        ((W.BookmarkEnd)mark).Id = (firstId + int.Parse(((W.BookmarkEnd)mark).Id.Value)).ToString();
                }
                foreach (DocumentFormat.OpenXml.Drawing.Blip blip in copy.Descendants<DocumentFormat.OpenXml.Drawing.Blip>())
                {
                    OpenXmlPart picture = source.MainPart.GetPartById(blip.Embed.Value);
                    ImagePart part = owner.AddNewPart<ImagePart>(picture.ContentType, null);
                    using (Stream data = picture.GetStream())
                        part.FeedData(data);
                    blip.Embed = owner.GetIdOfPart(part);
                }
                after.InsertAfterSelf(copy);
                after = copy;
            }
            mCursor = after;
        }
    }
}
