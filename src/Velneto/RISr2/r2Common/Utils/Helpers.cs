/*
 * Small static helpers with no shared state: a designer-hosting check, a string extension that
 * treats white space as empty, and a pass-through to the debugger output.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace Velneto.RISr2.r2Common.Utils
{
    public static class DesignTime
    {
        /// <summary>True while a designer hosts the controls.</summary>
        public static bool Check
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }
    }

    public static class ExtensionMethods
    {
        public static bool IsNullEmptyOrSpaces(this string aText)
        {
            // The null test comes first so Trim never runs on null; white space alone, such as "
            // ", trims to length 0 and counts as empty.
            return aText == null || aText.Trim().Length == 0;
        }
    }

    public static class VSDebug
    {
        /// <summary>Writes to the debugger output.</summary>
        public static void WriteLine(string aMessage)
        {
            Debug.WriteLine(aMessage);
        }
    }
}
