using System.Windows.Forms;
using System.Xml;

namespace Velneto.RISr2.DataWindow.DataWindowBase
{
    /// <summary>
    /// A data window container made from a cached .dwc definition. It holds its DWContainer as Controls[0],
    /// which stops following the data while suspended (the helper panel's collapsed data window box).
    /// </summary>
    public class CachableDWContainer : UserControl
    {
        private bool mSuspend = false;

        /// <summary>
        /// A new container for "DataWindow.dwc.&lt;name&gt;", from the data folder's &lt;name&gt;.dwc; null when that file
        /// is missing. The assembly name is that of the library that once held the definitions and is not used.
        /// </summary>
        public static CachableDWContainer GetInstance(string aAssemblyName, string aResourceName)
        {
            string name = aResourceName.Substring(aResourceName.LastIndexOf('.') + 1);
            XmlDocument definition = DSOHelper.GetDwcXml(name + ".dwc");
            if (definition == null)
                return null;
            CachableDWContainer container = new CachableDWContainer();
            container.Controls.Add(new DWContainer(name, definition) { Dock = DockStyle.Fill });
            return container;
        }

        /// <summary>While true the data window does not follow the data; on resuming it shows the current values.</summary>
        public bool Suspend
        {
            get { return mSuspend; }
            set
            {
                mSuspend = value;
                DWContainer dwc = (DWContainer)Controls[0];
                dwc.Suspended = value;
                if (!value)
                    dwc.RefreshControls();
            }
        }
    }
}
