/*
 * Drives the game through scripted Run steps (clicks, waits, a player fall) and checks the shop,
 * settings and ad behaviour through UI objects, PlayerPrefs and the Calls sequences of
 * UnityPurchasing and MoPubAndroid. Hud reads the state of the purchase overlay. Some tests set
 * Application.platform or UnityPurchasing.TestStorePays before the steps that depend on them.
 * Checks with Last or TakeLast depend on the order in which calls are appended.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Gives "hidden" when the HUD object is inactive, or else the comma-joined names of its active
    /// children, checked in the order loading, success, fail. For example, only success active
    /// gives "success", and no child active gives an empty string.
    /// </summary>
    private static string Hud()
    {
        var hud = UI.hud;
        return hud.activeSelf ? string.Join(",", new[] { "loading", "success", "fail" }.Where(v => hud.transform.Find(v).gameObject.activeSelf)) : "hidden";
    }

    [Fact]
    public void SettingsSwitchVibrationRestorePurchasesAndCloseOnTap()
    {
        Run("click settings");
        var icon = UI.settingView.transform.Find("vibration").GetComponent<Image>();
        Assert.Equal("vibration on", icon.sprite.name);
        Run("click vibration");
        Assert.Equal("vibration off", icon.sprite.name);
        // One tap turns the icon off and stores 1. The check after the second tap uses a default
        // of 1, so a missing key cannot pass as 0.
        Assert.Equal(1, PlayerPrefs.GetInt("disableShake", 0));
        Run("click vibration");
        Assert.Equal(0, PlayerPrefs.GetInt("disableShake", 1));

        // Restore reaches the store only on the iPhone platform. The Android test below shows the
        // HUD stays hidden there.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Run("click restore");
        Assert.Equal("loading", Hud());
        Run("wait 1");
        Assert.Equal("fail", Hud());
        Assert.Equal("RestoreTransactions false", UnityPurchasing.Calls.Last());
        Run("click settingView");
        Assert.False(UI.settingView.activeSelf);
    }

    [Fact]
    public void RestoreOnAndroidAsksTheStoreNothing()
    {
        Run("click settings", "click restore", "wait 1");
        Assert.Equal("hidden", Hud());
        // Compares the whole sequence, so it proves that initialization was the only store call
        // and restore added none.
        Assert.Equal(new[] { "Initialize 1 products" }, UnityPurchasing.Calls);
    }

    [Fact]
    public void RemoveAdsIsDeclinedByTheStoreThenPaidWhenTheTestSwitchesIt()
    {
        Run("click removeAds");
        Assert.Equal("loading", Hud());
        Run("wait 1");
        Assert.Equal("fail", Hud());
        Assert.False(PurchaseManager.isNoAds);
        Assert.True(MoPubAndroid.BannerShown);
        // After the failed purchase, a second tap is still loading at 0.6 s, shows fail by 1.1 s
        // and is hidden again 2.1 s after that.
        Run("wait 1.5", "click removeAds", "wait 0.6");
        Assert.Equal("loading", Hud());
        Run("wait 0.5");
        Assert.Equal("fail", Hud());
        Run("wait 2.1");
        Assert.Equal("hidden", Hud());

        // Makes the test store accept purchases from here on.
        UnityPurchasing.TestStorePays = true;
        Run("click removeAds", "wait 1");
        Assert.Equal("success", Hud());
        Assert.True(PurchaseManager.isNoAds);
        Assert.Equal("true", PlayerPrefs.GetString("noads"));
        Assert.Equal("ShowBanner YOUR_BANNER_AD_UNIT_ID hidden", MoPubAndroid.Calls.Last());
        Assert.False(MoPubAndroid.BannerShown);
        Run("wait 0.1");
        Assert.False(UI.waitingView.transform.Find("removeAds").gameObject.activeSelf);
    }

    [Fact]
    public void PaidRestoreGivesBackTheOwnedProduct()
    {
        UnityPurchasing.TestStorePays = true;
        Application.platform = RuntimePlatform.IPhonePlayer;
        Run("click removeAds", "wait 1", "click settings", "click restore", "wait 1");
        Assert.Equal("RestoreTransactions true, owned: No_Ads", UnityPurchasing.Calls.Last());
        Assert.Equal("success", Hud());
    }

    [Fact]
    public void NoBannerAndNoInterstitialOnceAdsAreRemoved()
    {
        // The callback stores noads before the game starts again, so the no-ads state is already
        // set when startup decides whether to create the banner and request an interstitial.
        Restart(() => PlayerPrefs.SetString("noads", "true"));
        Assert.DoesNotContain(MoPubAndroid.Calls, c => c.StartsWith("CreateBanner") || c.StartsWith("RequestInterstitial"));
        Play();
        Run("fall player", "wait 1.1");
        Assert.False(UI.resultView.transform.Find("removeAds").gameObject.activeSelf);
        Run("click continue", "wait 0.1");
        // The LoadInterstitialPlugins entry contains "Interstitial" and is excluded, so only show
        // or request calls would fail this check.
        Assert.DoesNotContain(MoPubAndroid.Calls, c => c.Contains("Interstitial") && !c.StartsWith("LoadInterstitialPlugins"));
    }

    [Fact]
    public void InterstitialBetweenRoundsOrANewLoadWhenNoneIsReadyAndRewardedVideoRewards()
    {
        Play();
        Run("fall player", "wait 1.1");
        Assert.True(UI.resultView.transform.Find("removeAds").gameObject.activeSelf);
        // the ad network had none ready: the loaded event never came
        typeof(AdsManager).GetField("isInterstitialLoaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        Run("click continue", "wait 0.1");
        // With no interstitial loaded, continue requests a new one instead of showing.
        Assert.Equal("RequestInterstitialAd YOUR_INTERSTITIAL_AD_UNIT_ID", MoPubAndroid.Calls.Last());
        Assert.DoesNotContain("ShowInterstitialAd YOUR_INTERSTITIAL_AD_UNIT_ID", MoPubAndroid.Calls);

        Play();
        Run("fall player", "wait 1.1", "click continue", "wait 0.1");
        // With one loaded, continue shows it and then requests the next.
        Assert.Equal(new[] { "ShowInterstitialAd YOUR_INTERSTITIAL_AD_UNIT_ID", "RequestInterstitialAd YOUR_INTERSTITIAL_AD_UNIT_ID" }, MoPubAndroid.Calls.TakeLast(2));

        AdsManager.Instance.ShowRewardVideo();
        // A reward video shown before any load grants no reward.
        Assert.False(AdsManager.Instance.IsGetReward());
        AdsManager.Instance.LoadRewardVideo();
        Run("wait 0.1");
        Assert.True(AdsManager.IsRewardVideoLoaded());
        AdsManager.Instance.ShowRewardVideo();
        Assert.True(AdsManager.Instance.IsGetReward());
        Assert.Equal("RequestRewardedVideo YOUR_REWARDED_VIDEO_AD_UNIT_ID", MoPubAndroid.Calls.Last());

        // a loaded ad that expires unshown is asked for again
        Run("wait 0.1");
        foreach (var expired in new[] { "OnInterstitialExpiredEvent", "OnRewardedVideoExpiredEvent" })
        {
            // Reads the static event delegate by reflection and invokes it as if the ad network
            // had reported the expiry.
            var raise = (System.Action<string>)typeof(MoPubManager).GetField(expired, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            raise("unit");
        }
        Assert.Equal(new[] { "RequestInterstitialAd YOUR_INTERSTITIAL_AD_UNIT_ID", "RequestRewardedVideo YOUR_REWARDED_VIDEO_AD_UNIT_ID" }, MoPubAndroid.Calls.TakeLast(2));
        // Expiry clears the loaded flag until the new request completes 0.1 s later.
        Assert.False(AdsManager.IsRewardVideoLoaded());
        Run("wait 0.1");
        Assert.True(AdsManager.IsRewardVideoLoaded());
    }
}
