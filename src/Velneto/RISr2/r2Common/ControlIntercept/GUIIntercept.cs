using System.Windows.Forms;

namespace Velneto.RISr2.r2Common.ControlIntercept
{
    /// <summary>
    /// Translation of the texts shown to the user. The client runs in English, the language its
    /// texts are written in, so a text is shown as it is.
    /// </summary>
    public static class GUIIntercept
    {
        public static string ApplyTranslation(string aText)
        {
            return aText;
        }

        /// <summary>Translates the texts of a control and its children before it is shown.</summary>
        public static void BeforeGUIObjectDisplayed(Control aControl)
        {
            aControl.Text = ApplyTranslation(aControl.Text);
            foreach (Control child in aControl.Controls)
            {
                BeforeGUIObjectDisplayed(child);
            }
        }
    }
}
