using System.Collections.Generic;
using System.Linq;

namespace Velneto.RISr2.Lib.util
{
    public static class ListHelper
    {
        /// <summary>True when both hold the same items, each as often, in any order (or both are null).</summary>
        public static bool ScrambledEquals<T>(IEnumerable<T> aList1, IEnumerable<T> aList2)
        {
            if (aList1 == null || aList2 == null)
                return aList1 == null && aList2 == null;
            return aList1.OrderBy(x => x).SequenceEqual(aList2.OrderBy(x => x));
        }
    }
}
