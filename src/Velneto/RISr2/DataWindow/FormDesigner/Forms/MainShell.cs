using System.Windows.Forms;

namespace Velneto.RISr2.DataWindow.FormDesigner.Forms
{
    /// <summary>
    /// The form designer's main window; curContext is the content area currently shown in it.
    /// </summary>
    public class MainShell : Form
    {
        public Control curContext;
    }
}
