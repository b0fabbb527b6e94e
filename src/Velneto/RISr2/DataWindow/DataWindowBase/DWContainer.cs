using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DrawingControlFinal;
using Velneto.RISr2.r2Common.Word;

namespace Velneto.RISr2.DataWindow.DataWindowBase
{
    /// <summary>
    /// A data window container built from its .dwc definition: a heading per data window and a control per
    /// XPathExpression, keyed "DataWindow.XPathExpression". A control bound to TABLE.COLUMN shows that column
    /// of the exam's first row (DataSetContainer) and writes an edit back unless it must not be saved.
    /// </summary>
    public class DWContainer : UserControl
    {
        private readonly Dictionary<string, Control> mControls = new Dictionary<string, Control>();
        private bool mReadOnly = false;

        internal DWContainer(string aName, XmlDocument aDefinition)
        {
            Name = aName;
            AutoScroll = true;
            TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Top };
            foreach (XmlElement dw in aDefinition.SelectNodes("/DataWindowContainer/DataWindow"))
            {
                Label heading = new Label { Text = dw.GetAttribute("Name"), AutoSize = true, Font = new Font(Font, FontStyle.Bold) };
                table.Controls.Add(heading);
                table.SetColumnSpan(heading, 2);
                foreach (XmlElement definition in dw.SelectNodes("Control"))
                {
                    Control control = definition.GetAttribute("Type") == "Drawing" ? new DrawingToolControl() : (Control)new TextBox { Width = 150 };
                    control.Tag = definition;
                    control.Validated += Control_Validated;
                    string label = definition.GetAttribute("Label");
                    table.Controls.Add(new Label { Text = label == "" ? definition.GetAttribute("XPathExpression") : label, AutoSize = true });
                    table.Controls.Add(control);
                    mControls[dw.GetAttribute("Name") + "." + definition.GetAttribute("XPathExpression")] = control;
                }
            }
            Controls.Add(table);
        }

        /// <summary>The exam whose data the controls show; null until LoadData.</summary>
        internal DataSetContainer DSC { get; private set; }

        /// <summary>When set, no control writes back to the data.</summary>
        public bool OverrideControlsDoNotSave { get; set; }

        /// <summary>While set, the controls do not follow changes of the data (CachableDWContainer.Suspend).</summary>
        internal bool Suspended { get; set; }

        public bool ReadOnly
        {
            get { return mReadOnly; }
            set
            {
                mReadOnly = value;
                foreach (Control control in mControls.Values)
                {
                    if (control is TextBox)
                        ((TextBox)control).ReadOnly = value;
                    else
                        control.Enabled = !value;
                }
            }
        }

        /// <summary>Shows the exam's data and follows its changes. A read-only exam makes the container read-only.</summary>
        internal void LoadData(DataSetContainer aDSC)
        {
            foreach (DataTable table in Tables(DSC))
                table.RowChanged -= Data_RowChanged;
            DSC = aDSC;
            foreach (DataTable table in Tables(DSC))
                table.RowChanged += Data_RowChanged;
            if (aDSC.ReadOnly)
                ReadOnly = true;
            RefreshControls();
        }

        /// <summary>The controls of the named fields ("DataWindow.XPathExpression") that this container has.</summary>
        public Hashtable GetValues(IEnumerable<string> aFieldNames)
        {
            Hashtable values = new Hashtable();
            foreach (string name in aFieldNames.Where(mControls.ContainsKey))
                values[name] = mControls[name];
            return values;
        }

        /// <summary>Loads the other container's exam, then takes over its values (and drawings) of the named fields.</summary>
        public void LoadDataFromAnotherDWC(DWContainer aSource, IEnumerable<string> aFieldNames)
        {
            if (aSource.DSC != null)
                LoadData(aSource.DSC);
            foreach (string name in aFieldNames.Where(n => mControls.ContainsKey(n) && aSource.mControls.ContainsKey(n)))
            {
                Control from = aSource.mControls[name], to = mControls[name];
                if (from is DrawingToolControl && to is DrawingToolControl)
                    ((DrawingToolControl)to).Strokes = ((DrawingToolControl)from).Strokes.Select(s => s.ToList()).ToList();
                else
                    to.Text = from.Text;
            }
        }

        /// <summary>Shows the bound columns' current values.</summary>
        internal void RefreshControls()
        {
            foreach (Control control in mControls.Values)
            {
                string column;
                DataRow row = BoundRow(control, out column);
                if (row != null)
                    control.Text = Convert.ToString(row[column]);
            }
        }

        private void Data_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (!Suspended)
                RefreshControls();
        }

        private void Control_Validated(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            string column;
            DataRow row = BoundRow(control, out column);
            if (row == null || mReadOnly || OverrideControlsDoNotSave || ((XmlElement)control.Tag).GetAttribute("DoNotSave") == "true" || Convert.ToString(row[column]) == control.Text)
                return;
            try
            {
                row[column] = control.Text == "" ? DBNull.Value : Convert.ChangeType(control.Text, row.Table.Columns[column].DataType);
            }
            catch (FormatException)
            {
                control.Text = Convert.ToString(row[column]);
            }
        }

        /// <summary>The exam row that the control's Binding (TABLE.COLUMN) names, or null.</summary>
        private DataRow BoundRow(Control aControl, out string aColumn)
        {
            string[] binding = ((XmlElement)aControl.Tag).GetAttribute("Binding").Split('.');
            aColumn = binding.Length == 2 ? binding[1] : null;
            string column = aColumn;
            DataTable table = Tables(DSC).FirstOrDefault(t => t.TableName == binding[0] && t.Columns.Contains(column));
            int index = table == null ? -1 : ReportHelper.GetNotDeletedRowIndex(table);
            return index < 0 ? null : table.Rows[index];
        }

        private static IEnumerable<DataTable> Tables(DataSetContainer aDSC)
        {
            if (aDSC == null)
                return Enumerable.Empty<DataTable>();
            return new DataSet[] { aDSC.ppsDetail, aDSC.spsDetail, aDSC.reportDetail, aDSC.dictationDetail }.Where(ds => ds != null).SelectMany(ds => ds.Tables.Cast<DataTable>());
        }
    }
}
