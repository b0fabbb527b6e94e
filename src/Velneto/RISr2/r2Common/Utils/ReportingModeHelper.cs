namespace Velneto.RISr2.r2Common.Utils
{
    /// <summary>
    /// The site's and user's reporting modes, from the settings.
    /// </summary>
    public static class ReportingModeHelper
    {
        /// <summary>Whether the microphone/pedal device is connected when reporting starts.</summary>
        public static bool ReportingConnectToSpeechMikeOnLoad()
        {
            return GUIConfiguration.getInstance().getBoolean("ReportingConnectToSpeechMikeOnLoad", true);
        }

        /// <summary>External users report without dictation or speech.</summary>
        public static bool ExternalReportingUser()
        {
            return GUIConfiguration.getInstance().getBoolean("ExternalReportingUser", false);
        }

        /// <summary>Whether the site has speech recognition.</summary>
        public static bool SMEnabledSite()
        {
            return GUIConfiguration.getInstance().getBoolean("SMEnabledSite", false);
        }

        public static bool IsSideBySideReportingAvailableForUser()
        {
            return GUIConfiguration.getInstance().getBoolean("SideBySideReporting", false);
        }
    }
}
