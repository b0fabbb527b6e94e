using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Velneto.RISr2.Configuration;

namespace Velneto.RISr2.r2Common.Utils
{
    /// <summary>
    /// The signed-in user's preferences, read from the preferences section of the settings. Each
    /// simple property is the preference of the same name; a new instance holds the defaults.
    /// </summary>
    public class UserPreferenceContainer
    {
        private const string PREFERENCE = "preferences/preference";
        private static readonly object mLock = new object();
        private static UserPreferenceContainer mInstance;
        private SystemConfiguration mConfig;

        public bool ShowReportHelper { get; set; } = true;
        public bool ShowReporting { get; set; } = true;
        public bool ShowDecisionTree { get; set; } = true;
        public bool ShowVoiceCommands { get; set; } = true;
        public bool ShowSections { get; set; } = true;
        public bool ShowAT { get; set; } = true;
        public bool ShowSA { get; set; } = true;
        public bool ShowTemplates { get; set; } = true;
        public bool ShowRadiologistSummaryDW { get; set; } = true;
        public bool ShowPlaybackSpeedAndTone { get; set; } = true;
        public bool ReportingHelperDWExpanded { get; set; } = true;
        public int ReportingHelperDWSplitter { get; set; } = 300;
        public bool RightToLeftSetting { get; set; }

        public string ReportTabNameFont { get; set; } = "Arial";
        public float ReportTabNameFontSize { get; set; } = 9F;
        /// <summary>A FontStyle name, e.g. "Bold".</summary>
        public string ReportTabNameFontStyle { get; set; } = "Bold";
        public string ReportTabBodyFont { get; set; } = "Arial";
        public float ReportTabBodyFontSize { get; set; } = 8.25F;
        public string ReportTabBodyFontStyle { get; set; } = "Regular";

        /// <summary>The speech profile; its Context is the "SMProfileContext" preference.</summary>
        public SMProfile GetSMProfile { get; } = new SMProfile();

        public static UserPreferenceContainer getInstance()
        {
            SystemConfiguration config = GUIConfiguration.getInstance();
            lock (mLock)
            {
                if (mInstance == null || mInstance.mConfig != config)
                {
                    UserPreferenceContainer preferences = new UserPreferenceContainer { mConfig = config };
                    foreach (PropertyInfo property in Properties)
                    {
                        string value = config.GetValue(PREFERENCE, property.Name);
                        if (value != null)
                            property.SetValue(preferences, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
                    }
                    preferences.GetSMProfile.Context = config.GetValue(PREFERENCE, "SMProfileContext") ?? preferences.GetSMProfile.Context;
                    mInstance = preferences;
                }
                return mInstance;
            }
        }

        /// <summary>
        /// Puts the current values into the loaded settings; with aWriteFile they are also written to the settings file.
        /// </summary>
        public void saveUserPreferences(bool aWriteFile)
        {
            foreach (PropertyInfo property in Properties)
            {
                mConfig.SetValue(PREFERENCE, property.Name, Convert.ToString(property.GetValue(this), CultureInfo.InvariantCulture));
            }
            if (aWriteFile)
                mConfig.Save();
        }

        private static PropertyInfo[] Properties =>
            typeof(UserPreferenceContainer).GetProperties().Where(p => p.CanWrite).ToArray();

        /// <summary>
        /// The user's speech recognition profile.
        /// </summary>
        public class SMProfile
        {
            /// <summary>The recognition context (topic) the user dictates in.</summary>
            public string Context { get; set; } = "Radiology";
        }
    }
}
