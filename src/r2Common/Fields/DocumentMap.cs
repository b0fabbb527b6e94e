using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Velneto.RISr2.r2Common.Event_Handlers.EventHandlers;

namespace r2Common.Fields
{
  /// <summary>The fields of a report document, kept as XML in REPORT.MAP.</summary>
  public class DocumentMap
  {
    public enum FieldContentType
    {
      Text,
      Image
    }

    private static readonly XmlSerializer mSerializer = new XmlSerializer(typeof(DocumentMap));

    /// <summary>The display text of a field inserted without one.</summary>
    public readonly string mDisplayTextDefault = "...";

    /// <summary>Raised with the id of each field that DeleteField removes.</summary>
    public event StringEventHandler FieldRemoved;

    public List<Field> Fields { get; } = new List<Field>();

    /// <summary>The data window file (e.g. "STND_REPORT_ITEMS.dwc") the data fields come from.</summary>
    public string DWCName { get; set; }

    /// <summary>The report as RTF, kept when ReportingSaveRTFInDocumentMap is set.</summary>
    public string RTFComplete { get; set; }

    /// <summary>Jump points and user inputs, and data fields the user may update.</summary>
    [XmlIgnore]
    public List<Field> AllEditableFields
    {
      get { return Fields.FindAll(f => f is JumpPointField || (f is DataField && ((DataField)f).AllowUserManualUpdate)); }
    }

    [XmlIgnore]
    public List<JumpPointField> JumpPoints
    {
      get { return Fields.OfType<JumpPointField>().ToList(); }
    }

    [XmlIgnore]
    public List<DataField> DataFields
    {
      get { return Fields.OfType<DataField>().ToList(); }
    }

    public Field GetFieldById(string aId)
    {
      return Fields.Find(f => f.Id == aId);
    }

    public Field GetFieldById(string aId, Type aType)
    {
      return Fields.Find(f => f.Id == aId && aType.IsInstanceOfType(f));
    }

    /// <summary>Fields of the type whose name or phonetic name is aName (case ignored).</summary>
    public List<Field> GetFieldsByName(string aName, Type aType)
    {
      return Fields.FindAll(f => aType.IsInstanceOfType(f) && (string.Equals(f.Name, aName, StringComparison.OrdinalIgnoreCase) ||
        (f is JumpPointField && string.Equals(((JumpPointField)f).NamePhonetic, aName, StringComparison.OrdinalIgnoreCase))));
    }

    public List<Field> GetFieldByName(string aName)
    {
      return Fields.FindAll(f => f.Name == aName);
    }

    /// <summary>The "DataWindow.XPathExpression" keys of the data fields, each once.</summary>
    public List<string> GetFieldNamesInDocument()
    {
      return DataFields.Select(f => f.DataWindow + "." + f.XPathExpression).Distinct().ToList();
    }

    /// <summary>Removes the field and, with it, the fields nested in it.</summary>
    public void DeleteField(Field aField)
    {
      if (aField == null || !Fields.Remove(aField)) return;
      foreach (Field child in Fields.FindAll(f => f.ParentID == aField.Id))
        DeleteField(child);
      if (FieldRemoved != null) FieldRemoved(aField.Id);
    }

    public string Serialize()
    {
      StringWriter sw = new StringWriter();
      // Entitized line breaks keep the "\r" of report texts through a round trip.
      using (XmlWriter xw = XmlWriter.Create(sw, new XmlWriterSettings { NewLineHandling = NewLineHandling.Entitize, OmitXmlDeclaration = true }))
        mSerializer.Serialize(xw, this);
      return sw.ToString();
    }

    public static DocumentMap Deserialize(string aXml)
    {
      using (XmlReader xr = XmlReader.Create(new StringReader(aXml)))
        return (DocumentMap)mSerializer.Deserialize(xr);
    }
  }
}
