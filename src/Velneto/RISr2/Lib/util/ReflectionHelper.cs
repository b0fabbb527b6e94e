using System;
using System.Collections;

namespace Velneto.RISr2.Lib.util
{
    public static class ReflectionHelper
    {
        /// <summary>Empties a list of controls or nodes and disposes them, last first.</summary>
        public static void ClearControlsWithDispose(IList aList)
        {
            if (aList.Count == 0)
                return;
            ArrayList items = new ArrayList(aList);
            items.Reverse();
            aList.Clear();
            foreach (IDisposable item in items)
            {
                item.Dispose();
            }
        }
    }
}
