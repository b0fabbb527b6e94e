using System.IO;
using Velneto.RISr2.Configuration;
using Velneto.RISr2.r2Common.Utils;

namespace Velneto.RISr2.r2Common.Reporting
{
    /// <summary>
    /// Folders of the reporting side, from the settings.
    /// </summary>
    public static class ReportingSettings
    {
        /// <summary>The folder that inserted auto texts are written to (created if missing), ending with a separator.</summary>
        public static string ReportingAutoTextPath
        {
            get
            {
                string path = ((SystemConfiguration)GUIConfiguration.getInstance()).ReportingAutoTextPath;
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
