using System;
using Velneto.RISr2.r2Common.Utils;

namespace Velneto.RISr2.r2Common.Login
{
    /// <summary>
    /// Permission levels. Write, Permit, Enabled and AuthLevel_PERMISSION are one level: allowed.
    /// </summary>
    public enum AuthLevelEnum
    {
        Write = 0,
        Permit = 0,
        Enabled = 0,
        AuthLevel_PERMISSION = 0,
        Deny = 1
    }

    /// <summary>
    /// The signed-in user's permission level per resource, from the permissions section of the
    /// settings (<c>&lt;permission name="resource" value="Write"/&gt;</c>). A resource that is
    /// not listed, and any other person, is denied.
    /// </summary>
    public static class AuthorizationManager
    {
        public static AuthLevelEnum GetAuthLevelCurrentUser(string aResource)
        {
            return GetAuthLevel(aResource, UserContext.getInstance().userPersonKey);
        }

        public static AuthLevelEnum GetAuthLevel(string aResource, decimal aPersonKey)
        {
            string level = aPersonKey == UserContext.getInstance().userPersonKey
                ? GUIConfiguration.getInstance().GetValue("permissions/permission", aResource)
                : null;
            return level == null ? AuthLevelEnum.Deny : (AuthLevelEnum)Enum.Parse(typeof(AuthLevelEnum), level, true);
        }
    }
}
