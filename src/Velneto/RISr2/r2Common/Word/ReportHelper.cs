using System.Data;
using System.Linq;

namespace Velneto.RISr2.r2Common.Word
{
    public static partial class ReportHelper
    {
        /// <summary>True when every row of the table is marked deleted.</summary>
        public static bool IsAllRowsDeleted(DataTable aTable)
        {
            return aTable.Rows.Cast<DataRow>().All(r => r.RowState == DataRowState.Deleted);
        }

        /// <summary>The index of the first row not marked deleted, or -1.</summary>
        public static int GetNotDeletedRowIndex(DataTable aTable)
        {
            for (int i = 0; i < aTable.Rows.Count; i++)
                if (aTable.Rows[i].RowState != DataRowState.Deleted)
                    return i;
            return -1;
        }
    }
}
