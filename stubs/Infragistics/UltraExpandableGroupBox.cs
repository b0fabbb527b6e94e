// Stand-in for the Infragistics WinForms UltraExpandableGroupBox control (not available here), written
// from its callers: a titled box that a click on the header collapses to the header or expands to
// ExpandedSize. Its UltraExpandableGroupBoxPanel (Controls[0]) holds the content.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public class UltraExpandableGroupBox : UltraGroupBox
    {
        private bool expanded = true;

        public event EventHandler ExpandedStateChanged;

        /// <summary>The size when expanded; resizing an expanded box updates it.</summary>
        public Size ExpandedSize { get; set; }

        /// <summary>Held only; the indicator is drawn before the text.</summary>
        public GroupBoxExpansionIndicator ExpansionIndicator { get; set; }

        /// <summary>Held only.</summary>
        public UIElementBorderStyle HeaderBorderStyle { get; set; }

        /// <summary>Held only.</summary>
        public Appearance HeaderCollapsedAppearance { get; set; }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (expanded == value)
                    return;
                expanded = value;
                foreach (Control c in Controls)
                    c.Visible = value;
                Height = value ? ExpandedSize.Height : HeaderHeight;
                Invalidate();
                if (ExpandedStateChanged != null)
                    ExpandedStateChanged(this, EventArgs.Empty);
            }
        }

        protected override int TextIndent
        {
            get { return 16; }
        }

        /// <summary>A collapsed box keeps the header's height.</summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (!expanded)
                height = HeaderHeight;
            else if (!Initializing)
                ExpandedSize = new Size(width, height);
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>The panel fills the area below the header and shows while the box is expanded.</summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            foreach (Control c in Controls)
            {
                if (c is UltraExpandableGroupBoxPanel)
                {
                    c.Bounds = DisplayRectangle;
                    c.Visible = expanded;
                }
            }
            base.OnLayout(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (!expanded)
                Height = HeaderHeight;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Left && e.Y < HeaderHeight)
                Expanded = !expanded;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int m = HeaderHeight / 2;
            Point[] arrow = expanded
                ? new[] { new Point(4, m - 2), new Point(12, m - 2), new Point(8, m + 2) }
                : new[] { new Point(6, m - 4), new Point(10, m), new Point(6, m + 4) };
            e.Graphics.FillPolygon(SystemBrushes.ControlText, arrow);
        }
    }

    /// <summary>The panel that holds an expandable box's content; hidden while the box is collapsed.</summary>
    public class UltraExpandableGroupBoxPanel : Panel
    {
    }
}
