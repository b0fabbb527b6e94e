using Velneto.RISr2.Configuration;

namespace Velneto.RISr2.r2Common.Utils
{
    /// <summary>
    /// Access to the client's configuration.
    /// </summary>
    public static class GUIConfiguration
    {
        public static SystemConfiguration getInstance()
        {
            return SystemConfiguration.Current;
        }
    }
}
