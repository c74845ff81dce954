// Stand-in for the MoPub ads SDK's MoPubManager: its static events, raised by a hidden runner object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raises the ads SDK's events. One hidden instance, kept across scene loads, runs the loads and shows.
/// </summary>
public class MoPubManager : MonoBehaviour
{
    /// <summary>The reward of a watched rewarded video.</summary>
    public class RewardedVideoData
    {
    }

    public static event Action onInterstitialLoadedEvent;
    public static event Action onInterstitialFailedEvent;
    public static event Action onInterstitialDismissedEvent;
    public static event Action onInterstitialExpiredEvent;
    public static event Action onInterstitialShownEvent;
    public static event Action onInterstitialClickedEvent;

    public static event Action<string> onRewardedVideoLoadedEvent;
    public static event Action<string> onRewardedVideoFailedEvent;
    public static event Action<string> onRewardedVideoExpiredEvent;
    public static event Action<string> onRewardedVideoShownEvent;
    public static event Action<string> onRewardedVideoFailedToPlayEvent;
    public static event Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;
    public static event Action<string> onRewardedVideoClosedEvent;
    public static event Action<string> onRewardedVideoLeavingApplicationEvent;

    static MoPubManager s_Runner;

    /// <summary>Drops the listeners of an earlier run in this process, as a fresh app start has none (the host calls it on start).</summary>
    public static void ResetEvents()
    {
        foreach (System.Reflection.FieldInfo f in typeof(MoPubManager).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
        {
            if (typeof(Delegate).IsAssignableFrom(f.FieldType))
            {
                f.SetValue(null, null);
            }
        }
    }

    /// <summary>Ad units whose ad is loaded, for interstitials and rewarded videos apart.</summary>
    readonly HashSet<string> m_LoadedInterstitials = new HashSet<string>();
    readonly HashSet<string> m_LoadedRewarded = new HashSet<string>();

    /// <summary>The hidden instance, made on first use.</summary>
    internal static MoPubManager Runner()
    {
        if (s_Runner == null)
        {
            GameObject go = new GameObject("MoPubManager");
            go.hideFlags = HideFlags.DontSave;
            DontDestroyOnLoad(go);
            s_Runner = go.AddComponent<MoPubManager>();
        }
        return s_Runner;
    }

    internal void Load(string adUnitId, bool rewarded)
    {
        StartCoroutine(LoadNextFrame(adUnitId, rewarded));
    }

    internal void Show(string adUnitId, bool rewarded)
    {
        if (!(rewarded ? m_LoadedRewarded : m_LoadedInterstitials).Remove(adUnitId))
        {
            if (rewarded && onRewardedVideoFailedToPlayEvent != null)
            {
                onRewardedVideoFailedToPlayEvent("no ad loaded for " + adUnitId);
            }
            return;
        }
        StartCoroutine(PlayAd(adUnitId, rewarded));
    }

    IEnumerator LoadNextFrame(string adUnitId, bool rewarded)
    {
        yield return null;
        if (rewarded)
        {
            m_LoadedRewarded.Add(adUnitId);
            if (onRewardedVideoLoadedEvent != null)
            {
                onRewardedVideoLoadedEvent(adUnitId);
            }
        }
        else
        {
            m_LoadedInterstitials.Add(adUnitId);
            if (onInterstitialLoadedEvent != null)
            {
                onInterstitialLoadedEvent();
            }
        }
    }

    IEnumerator PlayAd(string adUnitId, bool rewarded)
    {
        if (rewarded)
        {
            if (onRewardedVideoShownEvent != null)
            {
                onRewardedVideoShownEvent(adUnitId);
            }
            yield return null;
            if (onRewardedVideoReceivedRewardEvent != null)
            {
                onRewardedVideoReceivedRewardEvent(new RewardedVideoData());
            }
            if (onRewardedVideoClosedEvent != null)
            {
                onRewardedVideoClosedEvent(adUnitId);
            }
        }
        else
        {
            if (onInterstitialShownEvent != null)
            {
                onInterstitialShownEvent();
            }
            yield return null;
            if (onInterstitialDismissedEvent != null)
            {
                onInterstitialDismissedEvent();
            }
        }
    }
}
