using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using r2Common.Fields;
using Velneto.RISr2.DataWindow;
using WordHost;

namespace WordProxyInf
{
  /// <summary>
  /// The reporting system on a Word document: a field is the bookmark START&lt;Id&gt; around
  /// FieldBegin + text + FieldEnd, and the document map holds its properties.
  /// </summary>
  public class WordProxy : IReportingSystem
  {
    private const string BookmarkPrefix = "START";

    /// <summary>
    /// Raised by InsertField for a voice enabled jump point: its name, the bookmark to go to, its
    /// phonetics (null without one), its display text, the document and the file.
    /// </summary>
    public static event Action<string, string, string[], string, object, string> VoiceEnabledJumpPointInserted;

    private Document mDocument;
    private string mFileName;

    public Document Document
    {
      get { return mDocument; }
    }

    public DocumentMap DocumentMap { get; set; } = new DocumentMap();

    public string FileName
    {
      get { return mFileName; }
    }

    public bool ReadOnly
    {
      get { return mDocument != null && mDocument.ReadOnly; }
    }

    public bool Saved
    {
      get { return mDocument == null || mDocument.Saved; }
      set { if (mDocument != null) mDocument.Saved = value; }
    }

    private List<string> mValidNodes;

    /// <summary>Unless set, the controls of STND_REPORT_ITEMS.dwc, as the field editor lists its containers.</summary>
    public List<string> ValidNodes
    {
      get { return mValidNodes ?? (mValidNodes = DSOHelper.GetNodeNamesFromDwcXml("STND_REPORT_ITEMS.dwc")); }
      set { mValidNodes = value; }
    }

    public void Open(string aFileName, byte[] aDocument, string aMap)
    {
      if (aDocument != null) File.WriteAllBytes(aFileName, aDocument);
      mDocument = File.Exists(aFileName) ? Document.Open(aFileName) : new Document();
      mFileName = aFileName;
      DocumentMap = string.IsNullOrEmpty(aMap) ? new DocumentMap() : DocumentMap.Deserialize(aMap);
    }

    public void Save()
    {
      mDocument.SaveAs(mFileName);
    }

    #region Reading the cursor

    private Bookmark Mark(Field aField)
    {
      return aField == null ? null : mDocument[BookmarkPrefix + aField.Id];
    }

    /// <summary>The field's text without its delimiters.</summary>
    private Bookmark Inner(Field aField)
    {
      Bookmark b = Mark(aField);
      string text = mDocument.GetText(b);
      bool delimited = text.Length >= aField.FieldBegin.Length + aField.FieldEnd.Length && text.StartsWith(aField.FieldBegin) && text.EndsWith(aField.FieldEnd);
      return delimited ? new Bookmark { Story = b.Story, Start = b.Start + aField.FieldBegin.Length, End = b.End - aField.FieldEnd.Length } : b;
    }

    /// <summary>
    /// The fields whose text (within the delimiters) holds the selection, so that text typed there
    /// goes into them, innermost first. A cursor on a field's edge outside its delimiters is not in it.
    /// </summary>
    private List<Field> Enclosing()
    {
      Bookmark sel = mDocument.Selection;
      return DocumentMap.Fields.Where(f => Mark(f) != null).Select(f => new { f, b = Mark(f), r = Inner(f) })
        .Where(x => x.b.Story == sel.Story && x.r.Start <= sel.Start && sel.End <= x.r.End && x.b.Start < sel.End && sel.Start < x.b.End)
        .OrderBy(x => x.b.End - x.b.Start).Select(x => x.f).ToList();
    }

    /// <summary>Without fields the whole document is editable; else only inside an editable field.</summary>
    public bool IsEditableRegion()
    {
      return !ReadOnly && (DocumentMap.Fields.Count == 0 || DocumentMap.AllEditableFields.Contains(GetCurrentField()));
    }

    public Field GetCurrentField()
    {
      return Enclosing().FirstOrDefault();
    }

    public string GetParentFieldID()
    {
      Field f = GetCurrentField();
      return f == null ? null : f.Id;
    }

    public DocumentArea GetSelectionDocumentArea()
    {
      // Story and DocumentArea list the areas in the same order.
      return (DocumentArea)(int)mDocument.Selection.Story;
    }

    public bool IsInsideHeaderFooter()
    {
      return mDocument.Selection.Story != Story.Main;
    }

    /// <summary>A jump point may go anywhere within a user input; other fields only straight into one.</summary>
    public bool IsInsideUserInputField(bool aIsJumpPoint)
    {
      List<Field> around = Enclosing();
      return aIsJumpPoint ? around.Any(f => f is UserInputField) : around.FirstOrDefault() is UserInputField;
    }

    public bool IsTextSelected()
    {
      return mDocument.Selection.End > mDocument.Selection.Start;
    }

    /// <summary>The field's start within its story, or -1 when it is not in the document.</summary>
    public int GetStartPositionOfField(Field aField)
    {
      Bookmark b = Mark(aField);
      return b == null ? -1 : b.Start;
    }

    #endregion

    #region Moving

    /// <summary>Selects the field's text; throws when the field is not in the document.</summary>
    public void MoveToField(Field aField)
    {
      if (Mark(aField) == null)
        throw new InvalidOperationException("The field is not in the document.");
      Bookmark r = Inner(aField);
      mDocument.Select(r.Story, r.Start, r.End);
    }

    public void MoveToJumpField(bool aForward)
    {
      Move(new List<Field>(DocumentMap.JumpPoints), aForward, false);
    }

    /// <summary>Goes to the next of the fields after the cursor, or back to the first.</summary>
    public void NextFieldInRange(List<Field> aFields)
    {
      Move(aFields, true, true);
    }

    private void Move(List<Field> aFields, bool aForward, bool aWrap)
    {
      long here = Key(mDocument.Selection);
      var fields = aFields.Where(f => Mark(f) != null).Select(f => new { f, k = Key(Inner(f)) }).OrderBy(x => x.k).ToList();
      var next = aForward ? fields.FirstOrDefault(x => x.k > here) : fields.LastOrDefault(x => x.k < here);
      if (next == null && aWrap) next = fields.FirstOrDefault();
      if (next != null) MoveToField(next.f);
    }

    /// <summary>Document order: header, main text, footer, then the position.</summary>
    private static long Key(Bookmark aRange)
    {
      return ((long)aRange.Story << 32) + aRange.Start;
    }

    public void MoveToEndOfField()
    {
      Field f = GetCurrentField();
      if (f == null) return;
      Bookmark r = Inner(f);
      mDocument.Select(r.Story, r.End, r.End);
    }

    public void MoveToStartOfField()
    {
      Field f = GetCurrentField();
      if (f == null) return;
      Bookmark r = Inner(f);
      mDocument.Select(r.Story, r.Start, r.Start);
    }

    #endregion

    #region Changing fields

    /// <summary>Writes the field's delimited display text at the cursor, maps it and selects it.</summary>
    public void InsertField(ref Field aField)
    {
      if (string.IsNullOrEmpty(aField.Id)) aField.Id = Guid.NewGuid().ToString("N");
      Bookmark sel = mDocument.Selection;
      Story story = sel.Story;
      int at = sel.Start;
      string text = aField.FieldBegin + aField.DisplayText + aField.FieldEnd;
      mDocument.Replace(story, at, sel.End, text);
      mDocument.AddBookmark(BookmarkPrefix + aField.Id, story, at, at + text.Length);
      aField.ReportText = aField.DisplayText ?? "";
      DocumentMap.Fields.Add(aField);
      JumpPointField jump = aField as JumpPointField;
      if (jump != null && jump.VoiceEnabled)
        VoiceEnabledJumpPointInserted?.Invoke(jump.Name, BookmarkPrefix + jump.Id, jump.NamePhonetic == null ? null : new[] { jump.NamePhonetic }, jump.DisplayText, mDocument, mFileName);
      MoveToField(aField);
    }

    /// <summary>Removes the field's text, its bookmark and the fields within it from the document and the map.</summary>
    public void DeleteField(Field aField)
    {
      Bookmark b = Mark(aField);
      if (b != null)
      {
        List<Bookmark> within = mDocument.Bookmarks.FindAll(x => x.Story == b.Story && x.Start >= b.Start && x.End <= b.End);
        mDocument.Replace(b.Story, b.Start, b.End, "");
        mDocument.Bookmarks.RemoveAll(within.Contains);
      }
      DocumentMap.DeleteField(aField);
    }

    /// <summary>Empties the field's text, keeping its delimiters.</summary>
    public void ClearField(Field aField)
    {
      if (Mark(aField) != null) SetText(aField, "");
    }

    /// <summary>
    /// Fills the fields named by the keys with the values. Without aReplace the value is appended,
    /// unless the field still shows its display text.
    /// </summary>
    public void SetUserInput(Hashtable aUserInputs, bool aReplace)
    {
      foreach (DictionaryEntry e in aUserInputs)
      {
        foreach (Field f in DocumentMap.GetFieldByName(e.Key.ToString()).Where(f => Mark(f) != null))
        {
          string old = mDocument.GetText(Inner(f));
          string value = Convert.ToString(e.Value);
          SetText(f, aReplace || old == f.DisplayText ? value : old + value);
        }
      }
    }

    private void SetText(Field aField, string aText)
    {
      Bookmark b = Mark(aField);
      Bookmark r = Inner(aField);
      int start = b.Start;
      int end = r.Start + aText.Length + b.End - r.End;
      List<Field> marked = DocumentMap.Fields.FindAll(f => Mark(f) != null);
      mDocument.Replace(r.Story, r.Start, r.End, aText);
      // Set the range again: a field without delimiters loses its bookmark with its text, and an
      // empty one would not take the text.
      mDocument.AddBookmark(b.Name, b.Story, start, end);
      aField.ReportText = aText;
      // The fields whose text went with the replaced text leave the map too.
      marked.FindAll(f => Mark(f) == null).ForEach(DocumentMap.DeleteField);
    }

    #endregion

    #region Output

    /// <summary>The stand-in document has no view, so there is nothing to redraw.</summary>
    public void ReDraw()
    {
    }

    /// <summary>The main text as plain RTF.</summary>
    public string GetRTF()
    {
      return Velneto.RISr2.r2Common.Word.ReportHelper.TextToRtf(mDocument.GetText(Story.Main));
    }

    #endregion
  }
}
