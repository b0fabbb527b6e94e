/*
 * Converts plain text into a minimal RTF document with one Arial font. Each character is mapped on
 * its own to an RTF control word, an escape or itself.
 */
using System.Text;

namespace Velneto.RISr2.r2Common.Word
{
    public static partial class ReportHelper
    {
        /// <summary>Plain text as RTF: '\r' ends a paragraph, '\v' is a line break.</summary>
        public static string TextToRtf(string aText)
        {
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}");
            foreach (char c in aText)
            {
                if (c == '\r')
                    rtf.Append(@"\par ");
                else if (c == '\v')
                    rtf.Append(@"\line ");
                else if (c == '\t')
                    rtf.Append(@"\tab ");
                else if (c == '\\' || c == '{' || c == '}')
                    rtf.Append('\\').Append(c);
                else if (c > 127)
                    rtf.Append(@"\u").Append((short)c).Append('?');
                else
                    rtf.Append(c);
            }
            return rtf.Append('}').ToString();
        }
    }
}
