using System.Collections.Generic;
using System.Data;
using System.Linq;
using Velneto.RISr2.Datastore.WebReference;

namespace Velneto.RISr2.DataWindow.DataWindowBase.DWHelpers
{
    /// <summary>The exam's carbon-copy recipients (its CarbonCopyDetail), each keyed by person and address.</summary>
    public class CarbonCopy
    {
        private readonly bool mActiveOnly;
        private CarbonCopyDetail mDetail = new CarbonCopyDetail();
        private List<KeyValuePair<decimal, decimal>> mKeys = new List<KeyValuePair<decimal, decimal>>();

        /// <summary>aActiveOnly: leave out the recipients whose copy has been called off (ACTIVE false).</summary>
        public CarbonCopy(bool aActiveOnly)
        {
            mActiveOnly = aActiveOnly;
        }

        /// <summary>Takes the recipients of the exam.</summary>
        public void SetCCAddressKeys(DataSetContainer aDSC)
        {
            mDetail = aDSC.ccDetail ?? new CarbonCopyDetail();
            mKeys = mDetail.CARBON_COPY.Rows.Cast<CarbonCopyDetail.CARBON_COPYRow>()
                .Where(r => r.RowState != DataRowState.Deleted && (!mActiveOnly || r.IsACTIVENull() || r.ACTIVE))
                .Select(r => new KeyValuePair<decimal, decimal>(r.PERSON_KEY, r.ADDRESS_KEY)).ToList();
        }

        /// <summary>The (person key, address key) pairs of the recipients.</summary>
        public List<KeyValuePair<decimal, decimal>> GetCCAddressKeys()
        {
            return mKeys;
        }

        /// <summary>The recipient's name and address, one line each; empty when unknown.</summary>
        public string GetAddress(decimal aPersonKey, decimal aAddressKey)
        {
            CarbonCopyDetail.CARBON_COPYRow row = mDetail.CARBON_COPY.FindByPERSON_KEYADDRESS_KEY(aPersonKey, aAddressKey);
            if (row == null)
                return "";
            return string.Join("\r\n", new[] { row.IsNAMENull() ? "" : row.NAME, row.IsADDRESSNull() ? "" : row.ADDRESS }.Where(s => s != ""));
        }
    }
}
