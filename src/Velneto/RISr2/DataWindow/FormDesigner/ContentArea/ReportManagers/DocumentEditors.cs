using System.Windows.Forms;

namespace Velneto.RISr2.DataWindow.FormDesigner.ContentArea.ReportManagers
{
    /// <summary>
    /// The form designer's document editing area; IsAutotext tells whether it edits an auto text.
    /// </summary>
    public class DocumentEditors : UserControl
    {
        public bool IsAutotext;

        public DocumentEditors()
        {
            Name = "DocumentEditors";
        }
    }
}
