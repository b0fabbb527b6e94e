/*
 * A user control filled by one docked tree view. The view is exposed together with pass-through
 * properties for check boxes and font, and a method that empties it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Velneto.RISr2.r2SmControl
{
    /// <summary>The voice commands tree: what can be said, by grammar.</summary>
    public class GrammarForm : UserControl
    {
        public GrammarForm()
        {
            // ShowNodeToolTips lets a node's ToolTipText, such as a voice command's name, show on
            // hover.
            TreeView = new TreeView { Dock = DockStyle.Fill, ShowNodeToolTips = true };
            Controls.Add(TreeView);
        }

        public TreeView TreeView { get; private set; }

        public bool ShowCheckBoxes
        {
            get { return TreeView.CheckBoxes; }
            set { TreeView.CheckBoxes = value; }
        }

        public Font TreeFont
        {
            get { return TreeView.Font; }
            set { TreeView.Font = value; }
        }

        public void Clear()
        {
            TreeView.Nodes.Clear();
        }
    }
}
