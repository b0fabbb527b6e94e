using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Words;
using r2Common.Fields;
using Velneto.RISr2.r2Common.Word;

namespace r2AsposeProxy
{
    /// <summary>Brings a filled report document into its final form and reads its user inputs back into the document map.</summary>
    public class AsposeFinalizer : IDisposable
    {
        private log4net.ILog mLogger;
        private readonly bool mKeepEmptyFields;
        private readonly bool mIncludeInternalFields;

        /// <param name="aLogger">The log to write to; null for the printing system's log.</param>
        /// <param name="aKeepEmptyFields">Keep the display text of fields nobody has filled in.</param>
        /// <param name="aIncludeInternalFields">Treat internal fields like the others.</param>
        public AsposeFinalizer(log4net.ILog aLogger, bool aKeepEmptyFields, bool aIncludeInternalFields)
        {
            mLogger = aLogger ?? Velneto.RISr2.Lib.LogWriter.LogManager.GetCachedLogger("ReportingController.NoWord");
            mKeepEmptyFields = aKeepEmptyFields;
            mIncludeInternalFields = aIncludeInternalFields;
        }

        /// <summary>Clears the fields that still show their display text (with or without delimiters).</summary>
        public void Finalization(Document aDocument, DocumentMap aMap)
        {
            if (mKeepEmptyFields)
                return;
            foreach (Field field in aMap.Fields.Where(f => mIncludeInternalFields || !(f is InternalField)))
            {
                Bookmark bookmark = aDocument.Range.Bookmarks["START" + field.Id];
                if (bookmark != null && (bookmark.Text == field.DisplayText || bookmark.Text == field.FieldBegin + field.DisplayText + field.FieldEnd))
                {
                    mLogger.Debug("Finalization: clearing the empty field " + field.Id);
                    bookmark.Text = "";
                }
            }
        }

        /// <summary>Sets each user input field's ReportText (every editable field's with aAllEditableFields) to its text in the document.</summary>
        public DocumentMap WriteUserInputsToDocumentMap(bool aAllEditableFields, DocumentMap aMap, Document aDocument)
        {
            IEnumerable<Field> fields = aAllEditableFields ? aMap.AllEditableFields : aMap.Fields.OfType<UserInputField>();
            foreach (Field field in fields)
            {
                Bookmark bookmark = aDocument.Range.Bookmarks["START" + field.Id];
                if (bookmark != null)
                    field.ReportText = bookmark.Text.Replace("\r", "\r\n").Replace("\v", "\r\n").Trim();
            }
            return aMap;
        }

        /// <summary>The document's text as RTF.</summary>
        public string GetDocumentAsRTF(Document aDocument)
        {
            return ReportHelper.TextToRtf(aDocument.GetText());
        }

        public void Dispose()
        {
            mLogger = null;
        }
    }
}
