/*
 * Draws the text of a tree's nodes itself: an unselected node keeps the system drawing, while a
 * selected node gets its bounds filled with SelectionBackColor and its text drawn in the system
 * highlight text colour. Setting SelectionBackColor repaints the control at once.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Velneto.RISr2.r2Common.Controls
{
    /// <summary>How many nodes a TreeView lets the user select.</summary>
    public enum TreeViewSelectionMode
    {
        SingleSelect
    }

    /// <summary>
    /// A tree view that paints the selected node with SelectionBackColor.
    /// </summary>
    public class TreeView : System.Windows.Forms.TreeView
    {
        private Color mSelectionBackColor = SystemColors.Highlight;

        public TreeView()
        {
            // OwnerDrawText is what makes OnDrawNode run for each node's text area; without it
            // SelectionBackColor would never be painted.
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        public Color SelectionBackColor
        {
            get { return mSelectionBackColor; }
            set { mSelectionBackColor = value; Invalidate(); }
        }

        public TreeViewSelectionMode SelectionMode { get; set; }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            if ((e.State & TreeNodeStates.Selected) == 0)
            {
                e.DrawDefault = true;
            }
            else
            {
                using (Brush brush = new SolidBrush(mSelectionBackColor))
                    e.Graphics.FillRectangle(brush, e.Bounds);
                // A node without its own NodeFont falls back to the control's Font.
                TextRenderer.DrawText(e.Graphics, e.Node.Text, e.Node.NodeFont ?? Font, e.Bounds, SystemColors.HighlightText, TextFormatFlags.VerticalCenter);
            }
            base.OnDrawNode(e);
        }
    }
}
