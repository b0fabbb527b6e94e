using System.Windows.Forms;

namespace Velneto.RISr2.r2Common.Tools
{
    /// <summary>
    /// Text box used for the search form's description entry.
    /// </summary>
    public class TextboxLabel : TextBox
    {
    }
}
