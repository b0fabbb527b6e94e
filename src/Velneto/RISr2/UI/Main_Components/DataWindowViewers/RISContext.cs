using Velneto.RISr2.DataWindow.DataWindowBase;

namespace Velneto.RISr2.UI.Main_Components.DataWindowViewers
{
    /// <summary>The context of an open exam form.</summary>
    public class RISContext
    {
        public RISContext(DataSetContainer aDSC)
        {
            DSC = aDSC;
        }

        public DataSetContainer DSC { get; set; }
    }
}
