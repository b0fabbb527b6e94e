/*
 * The constructor copies the row's fields into three text boxes. When the OK click is not a
 * preview, it first completes a detached row with key, owner, type and a person link. It then
 * writes the boxes back, saves the whole dataset through RISDataStore, and regenerates the stored
 * document from the text.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Velneto.RISr2.Configuration;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Datastore.WebReference;
using Velneto.RISr2.r2Common.Login;
using Velneto.RISr2.r2Common.Utils;
using static Velneto.RISr2.Datastore.WebReference.AutoText;

namespace Velneto.RISr2.ReportingController
{
    /// <summary>
    /// Shows an auto text or standard answer (name, phonetic, text): read-only in preview, where OK
    /// means insert; otherwise OK saves the edits to the store, the text also as the entry's content
    /// (the document that Insert inserts). A new (detached) row gets a key, the current user as owner
    /// and link, and the auto text or standard answer type.
    /// </summary>
    public class PropertiesForm : Form
    {
        private readonly AUTO_TEXTRow mRow;
        private readonly bool mPreview;
        private readonly bool mStandardAnswer;
        private TextBox txtName;
        private TextBox txtPhonetic;
        private TextBox txtText;

        /// <summary>
        /// Opens the auto text editor, not the standard answer one.
        /// </summary>
        public PropertiesForm(AUTO_TEXTRow aRow, bool aPreview) : this(aRow, aPreview, false)
        {
        }

        public PropertiesForm(AUTO_TEXTRow aRow, bool aPreview, bool aStandardAnswer)
        {
            mRow = aRow;
            mPreview = aPreview;
            mStandardAnswer = aStandardAnswer;
            InitializeComponent();
            // Convert.ToString turns DBNull fields into empty boxes.
            txtName.Text = Convert.ToString(aRow["NAME"]);
            txtPhonetic.Text = Convert.ToString(aRow["PHONETIC"]);
            txtText.Text = Convert.ToString(aRow["TEXT"]);
        }

        /// <summary>True when the dialog is for an auto text rather than a standard answer.</summary>
        public bool IsAutotextEditor
        {
            get { return !mStandardAnswer; }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // In preview the button's DialogResult still closes the form with OK, but nothing is
            // saved.
            if (mPreview)
                return;
            AutoText ds = (AutoText)mRow.Table.DataSet;
            if (mRow.RowState == DataRowState.Detached)
            {
                SystemConfiguration config = (SystemConfiguration)GUIConfiguration.getInstance();
                decimal user = UserContext.getInstance().userPersonKey;
                // The new key is one above the table's highest key: keys 3 and 7 give 8. An empty
                // table makes Compute return DBNull, giving 1.
                object max = ds.AUTO_TEXT.Compute("MAX(AUTO_TEXT_KEY)", null);
                mRow.AUTO_TEXT_KEY = (max is DBNull ? 0 : (decimal)max) + 1;
                mRow.OWNER_PERSON_KEY = user;
                mRow.AUTO_TEXT_TYPE_KEY = mStandardAnswer ? config.DocumentContentStandardAnswer : config.DocumentContentAutotext;
                ds.AUTO_TEXT.AddAUTO_TEXTRow(mRow);
                // A link row ties the new entry to the current user as radiologist.
                AUTO_TEXT_X_PERSONRow link = ds.AUTO_TEXT_X_PERSON.NewAUTO_TEXT_X_PERSONRow();
                link.AUTO_TEXT_KEY = mRow.AUTO_TEXT_KEY;
                link.RADIOLOGIST_PERSON_KEY = user;
                ds.AUTO_TEXT_X_PERSON.AddAUTO_TEXT_X_PERSONRow(link);
            }
            mRow.NAME = txtName.Text;
            // An empty phonetic is stored as DBNull rather than an empty string.
            mRow["PHONETIC"] = txtPhonetic.Text == "" ? (object)DBNull.Value : txtPhonetic.Text;
            mRow.TEXT = txtText.Text;
            // The rows are saved first. The content document is then rebuilt from TEXT, so Insert
            // yields the edited text.
            RISDataStore.getInstance().updateLookupTable(ds);
            RISDataStore.getInstance().updateAutoText(mRow.AUTO_TEXT_KEY, mRow.TEXT);
        }

        /// <summary>
        /// Label on the left and box at x 80; the box is read-only in preview.
        /// </summary>
        private TextBox AddField(string aLabel, int aTop, int aHeight)
        {
            Controls.Add(new Label { Text = aLabel, Location = new Point(12, aTop + 3), AutoSize = true });
            TextBox box = new TextBox { Location = new Point(80, aTop), Size = new Size(292, aHeight), ReadOnly = mPreview };
            Controls.Add(box);
            return box;
        }

        private Button AddButton(string aText, DialogResult aResult, int aLeft)
        {
            Button button = new Button { Text = aText, DialogResult = aResult, Location = new Point(aLeft, 296), Size = new Size(75, 23) };
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// btnOK_Click is attached to the accept button, so it runs before the dialog closes with
        /// OK.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            txtName = AddField("Name:", 12, 20);
            txtPhonetic = AddField("Phonetic:", 40, 20);
            txtText = AddField("Text:", 68, 216);
            txtText.Multiline = true;
            txtText.AcceptsReturn = true;
            txtText.ScrollBars = ScrollBars.Vertical;
            AcceptButton = AddButton("OK", DialogResult.OK, 216);
            CancelButton = AddButton("Cancel", DialogResult.Cancel, 297);
            ((Button)AcceptButton).Click += btnOK_Click;
            ClientSize = new Size(384, 331);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "PropertiesForm";
            Text = (mStandardAnswer ? "Standard Answer" : "Auto Text") + (mPreview ? " Preview" : " Properties");
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
