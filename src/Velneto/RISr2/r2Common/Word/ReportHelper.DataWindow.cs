using Velneto.RISr2.DataWindow.DataWindowBase;

namespace Velneto.RISr2.r2Common.Word
{
    public static partial class ReportHelper
    {
        /// <summary>Makes sure the data window container shows this exam's data.</summary>
        public static void EnsurePrimaryDWCHasBeenLoaded(DWContainer aDWC, DataSetContainer aDSC)
        {
            if (aDWC.DSC != aDSC)
                aDWC.LoadData(aDSC);
        }
    }
}
