using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Velneto.RISr2.r2Common.Utils
{
    /// <summary>
    /// Helpers for the host's main window.
    /// </summary>
    public static class GuiHelper
    {
        private static readonly Dictionary<Form, Form> mLoadingScreens = new Dictionary<Form, Form>();

        /// <summary>The active child of the host's MDI window, else the active form (null when no form is open).</summary>
        public static Form ActiveMdiChild
        {
            get
            {
                Form main = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsMdiContainer);
                return main?.ActiveMdiChild ?? Form.ActiveForm ?? Application.OpenForms.Cast<Form>().FirstOrDefault();
            }
        }

        /// <summary>Covers the form with a "Loading..." screen, so that its changes are not drawn one by one.</summary>
        public static void HideWithLoadingScreen(Form aForm)
        {
            if (aForm == null || mLoadingScreens.ContainsKey(aForm))
                return;
            Form screen = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                Bounds = aForm.RectangleToScreen(aForm.ClientRectangle),
                BackColor = SystemColors.Window
            };
            screen.Controls.Add(new Label { Text = "Loading...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            mLoadingScreens[aForm] = screen;
            screen.Show(aForm);
            screen.Refresh();
        }

        /// <summary>Removes the loading screen of the form.</summary>
        public static void RemoveLoadingScreen(Form aForm)
        {
            if (aForm != null && mLoadingScreens.TryGetValue(aForm, out Form screen))
            {
                mLoadingScreens.Remove(aForm);
                screen.Close();
                screen.Dispose();
            }
        }
    }
}
