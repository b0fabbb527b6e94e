// Stand-in for the Infragistics WinForms appearance object and the shared enums (not available here),
// written from the callers ReportingHelper, JumpPointControl and DocumentMapViewer.
using System.Drawing;

namespace Infragistics.Win
{
    /// <summary>Colours a tree node or header is drawn with; Color.Empty means the system default.</summary>
    public class Appearance
    {
        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        /// <summary>Held only.</summary>
        public VAlign ImageVAlign { get; set; }
    }

    public enum DefaultableBoolean
    {
        False
    }

    public enum UIElementBorderStyle
    {
        None
    }

    public enum VAlign
    {
        Bottom
    }
}

namespace Infragistics.Shared
{
    /// <summary>Base of the objects found by a string key, such as tree nodes.</summary>
    public abstract class KeyedSubObjectBase
    {
        public string Key { get; protected set; }

        public object Tag { get; set; }
    }
}
