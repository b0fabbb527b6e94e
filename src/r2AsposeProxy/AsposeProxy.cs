using System;
using Aspose.Words;

namespace r2AsposeProxy
{
    /// <summary>Puts an image or another document at a bookmark of a report document.</summary>
    public class AsposeProxy
    {
        /// <summary>Replaces the bookmark's content with the image; a null image only clears it.</summary>
        public void SetBookmarkImage(byte[] aImage, string aBookmarkName, Document aDocument)
        {
            aDocument.Range.Bookmarks[aBookmarkName].Text = "";
            if (aImage == null)
                return;
            DocumentBuilder builder = new DocumentBuilder(aDocument);
            builder.MoveToBookmark(aBookmarkName);
            builder.InsertImage(aImage);
        }

        /// <summary>Inserts the source document's content after the paragraph that holds the bookmark's start.</summary>
        public void InsertDocumentAtBookmark(string aBookmarkName, Document aSource, Document aDocument)
        {
            DocumentBuilder builder = new DocumentBuilder(aDocument);
            if (!builder.MoveToBookmark(aBookmarkName))
                throw new ArgumentException("Bookmark not found: " + aBookmarkName);
            builder.InsertDocument(aSource);
        }
    }
}
