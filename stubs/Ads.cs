// Stand-in for the MoPub and AppsFlyer SDKs: records every call and raises the ad events, no network.
using System;
using System.Collections.Generic;

namespace MoPubInternal.ThirdParty.MiniJSON {
    internal static class Json { }
}

public static class AppsFlyer {
    public static readonly List<string> Calls = new List<string>();
    public static void setAppsFlyerKey(string key) { Calls.Add("setAppsFlyerKey " + key); }
    public static void setAppID(string appId) { Calls.Add("setAppID " + appId); }
    public static void init(string devKey, string callbackObject) { Calls.Add("init " + devKey + " " + callbackObject); }
}

public class MoPubBase {
    public enum AdPosition { BottomCenter }
    public class Consent {
        public enum Status { Unknown }
    }
}

#pragma warning disable CS0067 // events the stand-in never raises
public static class MoPubManager {
    public static event Action<string> OnSdkInitializedEvent;
    public static event Action<MoPubBase.Consent.Status, MoPubBase.Consent.Status, bool> OnConsentStatusChangedEvent;
    public static event Action OnConsentDialogLoadedEvent, OnConsentDialogShownEvent;
    public static event Action<string> OnConsentDialogFailedEvent;
    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent, OnInterstitialFailedEvent,
        OnRewardedVideoFailedEvent, OnRewardedVideoFailedToPlayEvent;
    public static event Action<string> OnAdClickedEvent, OnAdExpandedEvent, OnAdCollapsedEvent,
        OnInterstitialLoadedEvent, OnInterstitialShownEvent, OnInterstitialClickedEvent,
        OnInterstitialDismissedEvent, OnInterstitialExpiredEvent,
        OnRewardedVideoLoadedEvent, OnRewardedVideoExpiredEvent, OnRewardedVideoShownEvent,
        OnRewardedVideoClickedEvent, OnRewardedVideoClosedEvent, OnRewardedVideoLeavingApplicationEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;

    internal static void SdkInitialized(string u) { OnSdkInitializedEvent?.Invoke(u); }
    internal static void AdLoaded(string u, float h) { OnAdLoadedEvent?.Invoke(u, h); }
    internal static void InterstitialLoaded(string u) { OnInterstitialLoadedEvent?.Invoke(u); }
    internal static void InterstitialShownThenDismissed(string u) {
        OnInterstitialShownEvent?.Invoke(u);
        OnInterstitialDismissedEvent?.Invoke(u);
    }
    internal static void RewardedLoaded(string u) { OnRewardedVideoLoadedEvent?.Invoke(u); }
    internal static void RewardedShownRewardedClosed(string u, string label, float amount) {
        OnRewardedVideoShownEvent?.Invoke(u);
        OnRewardedVideoReceivedRewardEvent?.Invoke(u, label, amount);
        OnRewardedVideoClosedEvent?.Invoke(u);
    }
}

public static class MoPubAndroid {
    public static readonly List<string> Calls = new List<string>();
    public static bool BannerShown;

    // An ad loads within the frame, after the request returns.
    static void Loaded(Action loaded) { UnityEngine.Engine.later.Add((UnityEngine.Engine.time, loaded)); }

    static void Log(string call, string[] units) { Calls.Add(call + " " + string.Join(",", units)); }

    /// <summary>
    /// Here OnSdkInitializedEvent fires at once, inside the call; the real MoPub SDK reports
    /// initialization later, once it has started.
    /// </summary>
    public static void InitializeSdk(string u) { Calls.Add("InitializeSdk " + u); MoPubManager.SdkInitialized(u); }
    public static void LoadBannerPluginsForAdUnits(string[] units) { Log("LoadBannerPlugins", units); }
    public static void LoadInterstitialPluginsForAdUnits(string[] units) { Log("LoadInterstitialPlugins", units); }
    public static void LoadRewardedVideoPluginsForAdUnits(string[] units) { Log("LoadRewardedVideoPlugins", units); }

    public static void CreateBanner(string u, MoPubBase.AdPosition position) {
        BannerShown = true;
        Calls.Add("CreateBanner " + u + " " + position + " shown");
        // Every banner loads at once with a fixed height of 50; the real SDK fetches the ad over
        // the network and can fail.
        MoPubManager.AdLoaded(u, 50);
    }

    public static void ShowBanner(string u, bool show) {
        BannerShown = show;
        Calls.Add("ShowBanner " + u + (show ? " shown" : " hidden"));
    }

    public static void RequestInterstitialAd(string u, string keywords, string userDataKeywords) {
        Calls.Add("RequestInterstitialAd " + u);
        Loaded(() => MoPubManager.InterstitialLoaded(u));
    }

    public static void ShowInterstitialAd(string u) {
        Calls.Add("ShowInterstitialAd " + u);
        MoPubManager.InterstitialShownThenDismissed(u);
    }

    public static void RequestRewardedVideo(string u, List<object> mediationSettings, string keywords,
        string userDataKeywords, double latitude, double longitude, string customerId) {
        Calls.Add("RequestRewardedVideo " + u);
        Loaded(() => MoPubManager.RewardedLoaded(u));
    }

    public static void ShowRewardedVideo(string u, string customData) {
        Calls.Add("ShowRewardedVideo " + u);
        // Every rewarded video plays through and grants the fixed reward "coins" 1, unlike the
        // real SDK, which passes the ad unit's own reward.
        MoPubManager.RewardedShownRewardedClosed(u, "coins", 1);
    }
}
