using System;
using System.Collections.Generic;
using r2Common.Fields;
using Velneto.RISr2.DataWindow.DataWindowBase;

namespace Velneto.RISr2.r2Common.Peripherals.Printing
{
    /// <summary>A report printing system: opens a report document, fills its fields and puts it out as PDF, DOC or on a printer.</summary>
    public interface IPrintingSystem : IDisposable
    {
        DocumentMap DocumentMap { get; set; }
        string FileName { get; }
        void OpenExistingDocument(string pathDoc);
        void PopulateDocument(DWContainer aDWC, DataSetContainer dsc);
        void SetFieldValue(Field aField, string aValue, DocumentMap.FieldContentType aFieldContentType);
        void SetFieldValue(Field aField, byte[] Image, DocumentMap.FieldContentType aFieldContentType);
        void InsertDocumentAtBookmark(string fieldId, string src);
        void RenameBookmarks(List<Field> oldIds, List<Field> newIds);
        void SetCCFields(string aCCText);
        void UndoCCFields();
        void SaveAsPDF(string path);
        void SaveAsDoc(string path);
        void Print(string printer, int NumCopies);
        void FinalizeReport(string reportFormat, string path);
    }
}
