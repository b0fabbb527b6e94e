using System.Xml.Serialization;

namespace r2Common.Fields
{
  /// <summary>Where a field lies; fields sort by this value (header, body, footer).</summary>
  public enum DocumentArea
  {
    Header,
    Body,
    Footer
  }

  /// <summary>
  /// A field of a report: the bookmark START&lt;Id&gt; around FieldBegin + text + FieldEnd.
  /// </summary>
  [XmlInclude(typeof(JumpPointField)), XmlInclude(typeof(UserInputField)), XmlInclude(typeof(DataField)), XmlInclude(typeof(InternalField))]
  public abstract class Field
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public string DisplayText { get; set; }
    public string ParentID { get; set; }
    public DocumentArea DocumentArea { get; set; } = DocumentArea.Body;
    /// <summary>The field's text as last written into the report.</summary>
    public string ReportText { get; set; } = "";
    public byte[] ReportImage { get; set; }
    public bool Approved { get; set; }

    public virtual string FieldBegin
    {
      get { return "["; }
    }

    public virtual string FieldEnd
    {
      get { return "]"; }
    }
  }

  public class JumpPointField : Field
  {
    public bool VoiceEnabled { get; set; }
    public string NamePhonetic { get; set; }
  }

  public class UserInputField : JumpPointField
  {
  }

  public class DataField : Field
  {
    public string XPathExpression { get; set; }
    public string DataWindow { get; set; }
    public bool AllowUserManualUpdate { get; set; }
  }

  /// <summary>A system field (status, carbon copy, addendum…); it has no delimiters.</summary>
  public class InternalField : Field
  {
    public override string FieldBegin
    {
      get { return ""; }
    }

    public override string FieldEnd
    {
      get { return ""; }
    }
  }
}
