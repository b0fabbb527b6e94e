using System.Globalization;

namespace Velneto.RISr2.r2Common.Utils
{
    /// <summary>
    /// The signed-in user. Sign-in is not part of the client here: the user is the
    /// "UserPersonKey" setting.
    /// </summary>
    public class UserContext
    {
        private static readonly UserContext mInstance = new UserContext();

        public static UserContext getInstance()
        {
            return mInstance;
        }

        public decimal userPersonKey
        {
            get { return decimal.Parse(GUIConfiguration.getInstance().getString("UserPersonKey", "0"), CultureInfo.InvariantCulture); }
        }
    }
}
