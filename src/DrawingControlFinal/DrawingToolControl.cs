using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace DrawingControlFinal
{
    /// <summary>A drawing pad of a data window: each drag of the left mouse button draws a stroke.</summary>
    public class DrawingToolControl : Control
    {
        /// <summary>The strokes drawn, each a list of points.</summary>
        internal List<List<Point>> Strokes = new List<List<Point>>();

        public DrawingToolControl()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
            Size = new Size(150, 100);
        }

        /// <summary>Whether the report shows the drawing even when nothing is drawn.</summary>
        public bool DisplayInReportWhenEmpty { get; set; }

        public int ItemCount
        {
            get { return Strokes.Count; }
        }

        /// <summary>The drawing as PNG bytes, the control's size on white.</summary>
        public byte[] SerializeImage()
        {
            using (Bitmap bitmap = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1)))
            using (MemoryStream png = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    Draw(g);
                }
                bitmap.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                Strokes.Add(new List<Point> { e.Location });
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && Strokes.Count > 0)
            {
                Strokes[Strokes.Count - 1].Add(e.Location);
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Draw(e.Graphics);
            base.OnPaint(e);
        }

        private void Draw(Graphics g)
        {
            foreach (List<Point> stroke in Strokes)
            {
                if (stroke.Count > 1)
                    g.DrawLines(Pens.Black, stroke.ToArray());
            }
        }
    }
}
