using System.IO;
using Velneto.RISr2.Datastore.WebReference;

namespace Velneto.RISr2.DataWindow.DataWindowBase
{
    /// <summary>The open exam's datasets.</summary>
    public class DataSetContainer
    {
        public PPSDetail ppsDetail;
        public SPSDetail spsDetail;
        public ReportDetail reportDetail;
        public DictationDetail dictationDetail;
        public CarbonCopyDetail ccDetail;
        public bool ReadOnly;

        /// <summary>Reads the exam from the DataSet XML files &lt;ClassName&gt;.xml in aFolder; a missing file leaves its dataset null.</summary>
        public static DataSetContainer Load(string aFolder)
        {
            return new DataSetContainer
            {
                ppsDetail = Read<PPSDetail>(aFolder),
                spsDetail = Read<SPSDetail>(aFolder),
                reportDetail = Read<ReportDetail>(aFolder),
                dictationDetail = Read<DictationDetail>(aFolder),
                ccDetail = Read<CarbonCopyDetail>(aFolder)
            };
        }

        private static T Read<T>(string aFolder) where T : System.Data.DataSet, new()
        {
            T dataSet = new T();
            string file = Path.Combine(aFolder, dataSet.DataSetName + ".xml");
            if (!File.Exists(file))
                return null;
            dataSet.ReadXml(file, System.Data.XmlReadMode.IgnoreSchema);
            // The stored rows load unchanged; a report never saved (REPORT_KEY -1) stays a new row.
            dataSet.AcceptChanges();
            foreach (System.Data.DataRow row in (dataSet as ReportDetail)?.REPORT.Select("REPORT_KEY = -1") ?? new System.Data.DataRow[0])
                row.SetAdded();
            return dataSet;
        }
    }
}
