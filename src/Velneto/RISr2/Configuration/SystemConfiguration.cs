using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Velneto.RISr2.Configuration
{
    /// <summary>
    /// The client's settings, read from one XML file: <c>&lt;settings&gt;</c> with
    /// <c>&lt;setting name=".." value=".."/&gt;</c> elements, and the sections
    /// <c>preferences/preference</c> and <c>permissions/permission</c> of the same shape.
    /// The file is the one named by the RIS_SETTINGS environment variable, else
    /// ReportingController.settings.xml in the application folder, or the one given to Load.
    /// </summary>
    public class SystemConfiguration
    {
        public const string SettingFileName = "ReportingController.settings.xml";
        private static readonly object mLock = new object();
        private static SystemConfiguration mCurrent;
        private readonly XmlDocument mDocument = new XmlDocument { PreserveWhitespace = true };

        private SystemConfiguration(string aPath)
        {
            FilePath = Path.GetFullPath(aPath);
            mDocument.Load(FilePath);
        }

        /// <summary>The loaded settings, loading the default file on first use.</summary>
        internal static SystemConfiguration Current
        {
            get
            {
                lock (mLock)
                {
                    if (mCurrent == null)
                    {
                        string path = Environment.GetEnvironmentVariable("RIS_SETTINGS");
                        mCurrent = new SystemConfiguration(string.IsNullOrEmpty(path) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingFileName) : path);
                    }
                    return mCurrent;
                }
            }
        }

        /// <summary>Loads another settings file; it replaces the current settings.</summary>
        public static SystemConfiguration Load(string aPath)
        {
            SystemConfiguration config = new SystemConfiguration(aPath);
            lock (mLock)
            {
                mCurrent = config;
            }
            return config;
        }

        public string FilePath { get; }

        public string getString(string aName, string aDefault)
        {
            return GetValue("setting", aName) ?? aDefault;
        }

        public bool getBoolean(string aName, bool aDefault)
        {
            string value = GetValue("setting", aName);
            return value == null ? aDefault : bool.Parse(value);
        }

        private decimal GetDecimal(string aName)
        {
            return decimal.Parse(getString(aName, "-1"), CultureInfo.InvariantCulture);
        }

        /// <summary>A folder setting as an absolute path ending with a separator; relative paths are taken from the settings file's folder.</summary>
        private string GetFolder(string aName, string aDefault)
        {
            string path = Path.Combine(Path.GetDirectoryName(FilePath), getString(aName, aDefault));
            return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        /// <summary>The folder for the reporting files of the open exams (created if missing).</summary>
        public string TempStoragePath
        {
            get
            {
                string path = GetFolder("TempStoragePath", "Temp");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public string DataFolder => GetFolder("DataFolder", "Data");
        public string ReportingAutoTextPath => GetFolder("ReportingAutoTextPath", "Temp/AutoText");

        public string ReportingType => getString("ReportingType", "XML");
        public decimal SignLevel => GetDecimal("SignLevel");
        public decimal Signed1StatusKey => GetDecimal("Signed1StatusKey");
        public decimal Signed2StatusKey => GetDecimal("Signed2StatusKey");
        public decimal Signed3StatusKey => GetDecimal("Signed3StatusKey");
        public decimal ApprovedStatusKey => GetDecimal("ApprovedStatusKey");
        public decimal DocumentContentAutotext => GetDecimal("DocumentContentAutotext");
        public decimal DocumentContentStandardAnswer => GetDecimal("DocumentContentStandardAnswer");

        /// <summary>Comma lists of document type keys.</summary>
        public string DocumentTypeDiagnosticReport => getString("DocumentTypeDiagnosticReport", "-1");
        public string DocumentTypeLegacyReport => getString("DocumentTypeLegacyReport", "-1");
        public string DocumentTypeInboundORUReport => getString("DocumentTypeInboundORUReport", "-1");

        public bool SmoothATAddition => getBoolean("SmoothATAddition", false);
        public bool ReportingSaveRTFInDocumentMap => getBoolean("ReportingSaveRTFInDocumentMap", false);
        public bool ReportingShowPerformanceTime => getBoolean("ReportingShowPerformanceTime", false);
        public bool ReportingSMRegisterAdaptationAuto => getBoolean("ReportingSMRegisterAdaptationAuto", false);
        public bool SMSyncAutoOnSwitchUser => getBoolean("SMSyncAutoOnSwitchUser", true);

        /// <summary>"S": the speech engine handles the device's buttons; otherwise Windows does.</summary>
        public string PhilipsHardWareEventsHandling => getString("PhilipsHardWareEventsHandling", "W");

        /// <summary>The value attribute of the element at aPath (e.g. "preferences/preference") whose name is aName, or null.</summary>
        internal string GetValue(string aPath, string aName)
        {
            lock (mDocument)
            {
                return Find(aPath, aName)?.GetAttribute("value");
            }
        }

        /// <summary>Sets the value of an element at aPath, adding the element (and its section) when missing.</summary>
        internal void SetValue(string aPath, string aName, string aValue)
        {
            lock (mDocument)
            {
                XmlElement element = Find(aPath, aName);
                if (element == null)
                {
                    XmlElement parent = mDocument.DocumentElement;
                    string[] parts = aPath.Split('/');
                    for (int i = 0; i < parts.Length - 1; i++)
                    {
                        parent = (XmlElement)(parent.SelectSingleNode(parts[i]) ?? parent.AppendChild(mDocument.CreateElement(parts[i])));
                    }
                    element = (XmlElement)parent.AppendChild(mDocument.CreateElement(parts[parts.Length - 1]));
                    element.SetAttribute("name", aName);
                }
                element.SetAttribute("value", aValue);
            }
        }

        /// <summary>Writes the settings back to their file.</summary>
        internal void Save()
        {
            lock (mDocument)
            {
                mDocument.Save(FilePath);
            }
        }

        private XmlElement Find(string aPath, string aName)
        {
            foreach (XmlElement element in mDocument.DocumentElement.SelectNodes(aPath))
            {
                if (element.GetAttribute("name") == aName)
                    return element;
            }
            return null;
        }
    }
}
