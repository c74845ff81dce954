using static MSDK;

/// <summary>
/// MSDK Wrapper class for the MSDK User Profiel methods
/// </summary>
public static class MsdkUserProfile
{


    /// <summary>
    /// Reads the private profile domain. Any parse failure, whether from a null, non-numeric or
    /// out-of-range value, leaves the default.
    /// </summary>
    public static int GetUserDataInt(string key, int defaultVal)
    {
        int returnVal = defaultVal;
        string data = UserProfile_GetData(key, msdk_UserProfileDomain.MSDK_USERPROFILE_DOMAIN_PRIVATE);
        try { returnVal = int.Parse(data); } catch { }
        return returnVal;
    }

    /// <summary>
    /// float.Parse uses the current culture, so the decimal separator expected follows the device
    /// locale.
    /// </summary>
    public static float GetUserDataFloat(string key, float defaultVal)
    {
        float returnVal = defaultVal;
        string data = UserProfile_GetData(key, msdk_UserProfileDomain.MSDK_USERPROFILE_DOMAIN_PRIVATE);
        try { returnVal = float.Parse(data); } catch { }
        return returnVal;
    }
}
