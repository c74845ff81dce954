// Stand-in for the MoPub ads SDK's MoPub class: ad requests load on the next frame, shown ads play out at once.
using System.Collections.Generic;

/// <summary>
/// The ads SDK's calls. A requested ad is loaded one frame later (loaded event); showing a loaded ad raises
/// shown, then on the next frame the reward (rewarded video) and closed/dismissed events; showing a rewarded
/// video that is not loaded raises failed-to-play; showing an interstitial that is not loaded does nothing.
/// </summary>
public static class MoPub
{
    public static void initializeRewardedVideo()
    {
        MoPubManager.Runner();
    }

    public static void requestRewardedVideo(string adUnitId, List<object> mediationSettings = null)
    {
        MoPubManager.Runner().Load(adUnitId, true);
    }

    public static void showRewardedVideo(string adUnitId)
    {
        MoPubManager.Runner().Show(adUnitId, true);
    }

    public static void requestInterstitialAd(string adUnitId, string keywords)
    {
        MoPubManager.Runner().Load(adUnitId, false);
    }

    public static void showInterstitialAd(string adUnitId)
    {
        MoPubManager.Runner().Show(adUnitId, false);
    }
}
