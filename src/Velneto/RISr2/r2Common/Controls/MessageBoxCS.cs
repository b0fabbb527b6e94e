using System;
using System.Windows.Forms;
using Velneto.RISr2.r2Common.ControlIntercept;

namespace Velneto.RISr2.r2Common.Controls
{
    /// <summary>
    /// The client's message box: texts are translated before they are shown.
    /// </summary>
    public static class MessageBoxCS
    {
        /// <summary>When set, answers in place of the dialog (text, caption, buttons); for unattended runs.</summary>
        public static Func<string, string, MessageBoxButtons, DialogResult> Answer;

        public static DialogResult Show(string aText)
        {
            return Show(aText, "", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, true);
        }

        public static DialogResult Show(string aText, string aCaption, MessageBoxButtons aButtons, MessageBoxIcon aIcon, MessageBoxDefaultButton aDefaultButton, bool aTranslate)
        {
            if (aTranslate)
            {
                aText = GUIIntercept.ApplyTranslation(aText);
                aCaption = GUIIntercept.ApplyTranslation(aCaption);
            }
            if (Answer != null)
                return Answer(aText, aCaption, aButtons);
            return MessageBox.Show(aText, aCaption, aButtons, aIcon, aDefaultButton);
        }
    }
}
