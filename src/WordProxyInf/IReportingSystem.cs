using System.Collections;
using System.Collections.Generic;
using r2Common.Fields;

namespace WordProxyInf
{
  /// <summary>The open report document, edited through its fields.</summary>
  public interface IReportingSystem
  {
    /// <summary>The edited document; null until Open.</summary>
    WordHost.Document Document { get; }
    DocumentMap DocumentMap { get; set; }
    string FileName { get; }
    bool ReadOnly { get; }
    bool Saved { get; set; }
    /// <summary>The "DataWindow.Node" names a data field may show.</summary>
    List<string> ValidNodes { get; set; }

    /// <summary>Opens aFileName (written first from aDocument unless null) with the map XML (may be empty).</summary>
    void Open(string aFileName, byte[] aDocument, string aMap);
    /// <summary>Writes the document to FileName.</summary>
    void Save();

    bool IsEditableRegion();
    Field GetCurrentField();
    string GetParentFieldID();
    DocumentArea GetSelectionDocumentArea();
    bool IsInsideHeaderFooter();
    bool IsInsideUserInputField(bool aIsJumpPoint);
    bool IsTextSelected();
    int GetStartPositionOfField(Field aField);

    void MoveToJumpField(bool aForward);
    void MoveToField(Field aField);
    void NextFieldInRange(List<Field> aFields);
    void MoveToEndOfField();
    void MoveToStartOfField();

    void InsertField(ref Field aField);
    void DeleteField(Field aField);
    void ClearField(Field aField);
    void SetUserInput(Hashtable aUserInputs, bool aReplace);

    void ReDraw();
    string GetRTF();
  }
}
