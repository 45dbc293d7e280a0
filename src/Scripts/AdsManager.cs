/*
 * Wraps the MoPub Android plugin for one banner, one interstitial and one rewarded video ad unit,
 * with AppsFlyer set up alongside it in InitAds. Callers run InitAds, then use the request and
 * show methods, and results come back through MoPubManager's static events, which OnEnable
 * subscribes and OnDisable removes. Two static flags record whether an interstitial or a rewarded
 * video is ready: the load methods clear them and the loaded handlers set them, so a show only
 * goes through once a load has completed. Banner and interstitial calls return early while
 * PurchaseManager.isNoAds is set, but rewarded video calls do not check it.
 */
using MoPubInternal.ThirdParty.MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance; PurchaseManager reaches the banner
    /// through it after a purchase.
    /// </summary>
    public static AdsManager Instance;

    private static readonly string[] _bannerAdUnits = new[] {"YOUR_BANNER_AD_UNIT_ID"}; // standard (320x50) adunits

    // An array of interstitial ad units for this particular app.
    private static readonly string[] _interstitialAdUnits = new[] {"YOUR_INTERSTITIAL_AD_UNIT_ID"};

    // An array of rewarded video ad units for this particular app.
    private static readonly string[] _rewardedVideoAdUnits = new[] {"YOUR_REWARDED_VIDEO_AD_UNIT_ID"};

    /// <summary>
    /// Unlike the other unit lists this one is an instance field, and in the shown code it is only
    /// handed to plugin loading in InitAds.
    /// </summary>
    private readonly        string[] _rewardedRichMediaAdUnits = new[] {"YOUR_REWARDED_RICH_MEDIA_AD_UNIT_ID"};
    /// <summary>
    /// Static readiness flags shared by every instance: isInterstitialLoaded and
    /// isRewardVideoLoaded go false when a request starts and true in the matching loaded handler,
    /// while isGetReward goes true when a reward is received and back to false when the next
    /// rewarded video loads.
    /// </summary>
    private static          bool     isInterstitialLoaded      = false;
    private static          bool     isRewardVideoLoaded       = false;
    private static          bool     isGetReward               = false;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Each handler added here has a matching removal in OnDisable; because the events are static,
    /// a handler left subscribed would keep calling this component after it is disabled.
    /// </summary>
    void OnEnable()
    {
        // Register for all the events
        MoPubManager.OnSdkInitializedEvent          += OnSdkInitializedEvent;
        MoPubManager.OnConsentStatusChangedEvent    += OnConsentStatusChangedEvent;
        MoPubManager.OnConsentDialogLoadedEvent     += OnConsentDialogLoadedEvent;
        MoPubManager.OnConsentDialogFailedEvent     += OnConsentDialogFailedEvent;
        MoPubManager.OnConsentDialogShownEvent      += OnConsentDialogShownEvent;
        MoPubManager.OnAdLoadedEvent                += OnAdLoadedEvent;
        MoPubManager.OnAdFailedEvent                += OnAdFailedEvent;
        MoPubManager.OnAdClickedEvent               += OnAdClickedEvent;
        MoPubManager.OnAdExpandedEvent              += OnAdExpandedEvent;
        MoPubManager.OnAdCollapsedEvent             += OnAdCollapsedEvent;
        MoPubManager.OnInterstitialLoadedEvent      += OnInterstitialLoadedEvent;
        MoPubManager.OnInterstitialFailedEvent      += OnInterstitialFailedEvent;
        MoPubManager.OnInterstitialShownEvent       += OnInterstitialShownEvent;
        MoPubManager.OnInterstitialClickedEvent     += OnInterstitialClickedEvent;
        MoPubManager.OnInterstitialDismissedEvent   += OnInterstitialDismissedEvent;
        MoPubManager.OnInterstitialExpiredEvent     += OnInterstitialExpiredEvent;
        MoPubManager.OnRewardedVideoLoadedEvent     += OnRewardedVideoLoadedEvent;
        MoPubManager.OnRewardedVideoFailedEvent     += OnRewardedVideoFailedEvent;
        MoPubManager.OnRewardedVideoExpiredEvent    += OnRewardedVideoExpiredEvent;
        MoPubManager.OnRewardedVideoShownEvent      += OnRewardedVideoShownEvent;
        MoPubManager.OnRewardedVideoClickedEvent    += OnRewardedVideoClickedEvent;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent +=  OnRewardedVideoLeavingApplicationEvent;
    }

    void OnDisable()
    {
        // Remove all event handlers
        MoPubManager.OnSdkInitializedEvent          -= OnSdkInitializedEvent;
        MoPubManager.OnConsentStatusChangedEvent    -= OnConsentStatusChangedEvent;
        MoPubManager.OnConsentDialogLoadedEvent     -= OnConsentDialogLoadedEvent;
        MoPubManager.OnConsentDialogFailedEvent     -= OnConsentDialogFailedEvent;
        MoPubManager.OnConsentDialogShownEvent      -= OnConsentDialogShownEvent;
        MoPubManager.OnAdLoadedEvent                -= OnAdLoadedEvent;
        MoPubManager.OnAdFailedEvent                -= OnAdFailedEvent;
        MoPubManager.OnAdClickedEvent               -= OnAdClickedEvent;
        MoPubManager.OnAdExpandedEvent              -= OnAdExpandedEvent;
        MoPubManager.OnAdCollapsedEvent             -= OnAdCollapsedEvent;
        MoPubManager.OnInterstitialLoadedEvent      -= OnInterstitialLoadedEvent;
        MoPubManager.OnInterstitialFailedEvent      -= OnInterstitialFailedEvent;
        MoPubManager.OnInterstitialShownEvent       -= OnInterstitialShownEvent;
        MoPubManager.OnInterstitialClickedEvent     -= OnInterstitialClickedEvent;
        MoPubManager.OnInterstitialDismissedEvent   -= OnInterstitialDismissedEvent;
        MoPubManager.OnInterstitialExpiredEvent     -= OnInterstitialExpiredEvent;
        MoPubManager.OnRewardedVideoLoadedEvent     -= OnRewardedVideoLoadedEvent;
        MoPubManager.OnRewardedVideoFailedEvent     -= OnRewardedVideoFailedEvent;
        MoPubManager.OnRewardedVideoExpiredEvent    -= OnRewardedVideoExpiredEvent;
        MoPubManager.OnRewardedVideoShownEvent      -= OnRewardedVideoShownEvent;
        MoPubManager.OnRewardedVideoClickedEvent    -= OnRewardedVideoClickedEvent;
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent -= OnRewardedVideoLeavingApplicationEvent;
    }
    // Use this for initialization
    void Start()
    {
        
    }

    /// <summary>
    /// Sets up AppsFlyer with its key and app id, then initializes the MoPub SDK with the first
    /// interstitial unit and loads plugins for each unit list, with the rich media list going
    /// through the rewarded video loader.
    /// </summary>
    public void InitAds()
    {
        AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID ("YOUR_APP_ID");
        AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY","AppsFlyerTrackerCallbacks");  
        // Every request and show method below also reads element 0, so each unit list needs at
        // least one entry or the indexing throws IndexOutOfRangeException.
        string initAdUnitId = _interstitialAdUnits[0];
        
        MoPubAndroid.InitializeSdk( initAdUnitId);

        MoPubAndroid.LoadBannerPluginsForAdUnits( _bannerAdUnits);
        MoPubAndroid.LoadInterstitialPluginsForAdUnits( _interstitialAdUnits);
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits( _rewardedVideoAdUnits);
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits( _rewardedRichMediaAdUnits);
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    #region Banner

    /// <summary>
    /// Creates the banner at the bottom centre for the first banner unit; nothing happens once
    /// no-ads has been bought.
    /// </summary>
    public void RequestBanner()
    {
        if(PurchaseManager.isNoAds)
        {
            return;
        }
        // If you are using ad view prefabs, you can request your ad simply by calling MoPubManager.LoadBanner().
        // We don't provide prefabs on Android, so create your ad programmatically.
        Debug.Log("requesting banner with AdUnit: " + _bannerAdUnits[0] );
        MoPubAndroid.CreateBanner( _bannerAdUnits[0], MoPubBase.AdPosition.BottomCenter );
    }

    /// <summary>
    /// Shows or hides the banner created by RequestBanner; once isNoAds is true even a hide request
    /// returns early.
    /// </summary>
    public void SwitchBanner(bool on)
    {
        if(PurchaseManager.isNoAds)
        {
            return;
        }
        MoPubAndroid.ShowBanner( _bannerAdUnits[0], on );
    }

    #endregion

    #region interstitial

    public void LoadInterstitialAd()
    {
        if(PurchaseManager.isNoAds)
        {
            return;
        }
        // Cleared before the request so ShowInterstitialAd cannot show anything while this load is
        // pending; OnInterstitialLoadedEvent sets it again.
        isInterstitialLoaded = false;
        Debug.Log("requesting interstitial with AdUnit: " + _interstitialAdUnits[0]);
        MoPubAndroid.RequestInterstitialAd( _interstitialAdUnits[0], string.Empty, string.Empty );
    }
    
    /// <summary>
    /// With no ready interstitial this only starts a load and shows nothing, so a caller has to
    /// call again after OnInterstitialLoadedEvent has fired.
    /// </summary>
    public void ShowInterstitialAd()
    {
        if(PurchaseManager.isNoAds)
        {
            return;
        }
        Debug.Log("显示插屏：" + isInterstitialLoaded);
        if (isInterstitialLoaded)
        {
            MoPubAndroid.ShowInterstitialAd( _interstitialAdUnits[0] );
        }
        else
        {
            LoadInterstitialAd();
        }
    }

    #endregion

    #region reward

    public void LoadRewardVideo()
    {
        // Clearing the flag first means IsRewardVideoLoaded reports false from the moment a new
        // request starts until OnRewardedVideoLoadedEvent.
        isRewardVideoLoaded = false;
        Debug.Log("requesting rewarded video with AdUnit: " + _rewardedVideoAdUnits[0] );
        MoPubAndroid.RequestRewardedVideo( _rewardedVideoAdUnits[0], null, null, null, 99999, 99999, null );
    }
    
    /// <summary>
    /// Does nothing, and starts no load, when no rewarded video is ready; callers can check
    /// IsRewardVideoLoaded first.
    /// </summary>
    public void ShowRewardVideo()
    {
        Debug.Log("显示激励视频：" + isRewardVideoLoaded);
        if (isRewardVideoLoaded)
        {
            MoPubAndroid.ShowRewardedVideo( _rewardedVideoAdUnits[0], null );
        }
    }

    public static bool IsRewardVideoLoaded()
    {
        return isRewardVideoLoaded;
    }
    /// <summary>
    /// Reports whether a reward was received since the last rewarded video finished loading;
    /// closing the video starts a new load but leaves this true until that load completes, so the
    /// value can still be read after the close.
    /// </summary>
    public bool IsGetReward()
    {
        return isGetReward;
    }
    void OnSdkInitializedEvent( string adUnitId )
    {
        Debug.Log( "OnSdkInitializedEvent: " + adUnitId );
    }
    
    void OnConsentStatusChangedEvent( MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus, bool canCollectPersonalInfo )
    {
        Debug.Log( "OnConsetStatusChangedEvent: old=" + oldStatus + " new=" + newStatus + " personalInfoOk=" + canCollectPersonalInfo );
    }
    
    void OnConsentDialogLoadedEvent()
    {
        Debug.Log( "OnConsentDialogLoadedEvent: dialog loaded" );
    }
    
    void OnConsentDialogFailedEvent( string err )
    {
        Debug.Log( "OnConsentDialogFailedEvent: " + err );
    }
    
    void OnConsentDialogShownEvent()
    {
        Debug.Log( "OnConsentDialogShownEvent: dialog shown" );
    }
    
    void OnAdLoadedEvent( string adUnitId, float height )
    {
        Debug.Log( "OnAdLoadedEvent: " + adUnitId + " height: " + height );
    }
    
    void OnAdFailedEvent( string adUnitId, string error )
    {
        Debug.Log( "OnAdFailedEvent: " + adUnitId + " error: " + error );
    }
    
    void OnAdClickedEvent( string adUnitId )
    {
        Debug.Log( "OnAdClickedEvent: " + adUnitId );
    }
    
    void OnAdExpandedEvent( string adUnitId )
    {
        Debug.Log( "OnAdExpandedEvent: " + adUnitId );
    }
    
    void OnAdCollapsedEvent( string adUnitId )
    {
        Debug.Log( "OnAdCollapsedEvent: " + adUnitId );
    }
    
    void OnInterstitialLoadedEvent( string adUnitId )
    {
        Debug.Log( "OnInterstitialLoadedEvent: " + adUnitId );
        isInterstitialLoaded = true;
    }
    
    /// <summary>
    /// Only logs: isInterstitialLoaded stays false and the next ShowInterstitialAd call starts a
    /// new load.
    /// </summary>
    void OnInterstitialFailedEvent( string adUnitId, string error )
    {
        Debug.Log( "OnInterstitialFailedEvent: " + adUnitId + " error: " + error );
    }
    
    void OnInterstitialShownEvent( string adUnitId )
    {
        Debug.Log( "OnInterstitialShownEvent: " + adUnitId );
    }
    
    void OnInterstitialClickedEvent( string adUnitId )
    {
        Debug.Log( "OnInterstitialClickedEvent: " + adUnitId );
    }
    
    /// <summary>
    /// Reloading here also clears isInterstitialLoaded, which stayed true while the ad was on
    /// screen, so the next show waits for a fresh ad.
    /// </summary>
    void OnInterstitialDismissedEvent( string adUnitId )
    {
        Debug.Log( "OnInterstitialDismissedEvent: " + adUnitId );
        LoadInterstitialAd();
    }
    
    /// <summary>
    /// Without the reload an expired ad would leave the flag true; LoadInterstitialAd clears it
    /// before requesting a replacement.
    /// </summary>
    void OnInterstitialExpiredEvent( string adUnitId )
    {
        Debug.Log( "OnInterstitialExpiredEvent: " + adUnitId );
        LoadInterstitialAd();
    }

    void OnRewardedVideoLoadedEvent( string adUnitId )
    {
        isRewardVideoLoaded = true;
        isGetReward = false;
        Debug.Log( "OnRewardedVideoLoadedEvent: " + adUnitId );
    }

    /// <summary>
    /// Only logs; isRewardVideoLoaded stays false until something calls LoadRewardVideo again.
    /// </summary>
    void OnRewardedVideoFailedEvent( string adUnitId, string error )
    {
        Debug.Log( "OnRewardedVideoFailedEvent: " + adUnitId + " error: " + error );
    }
    
    void OnRewardedVideoExpiredEvent( string adUnitId )
    {
        Debug.Log( "OnRewardedVideoExpiredEvent: " + adUnitId );
        LoadRewardVideo();
    }
    
    void OnRewardedVideoShownEvent( string adUnitId )
    {
        Debug.Log( "OnRewardedVideoShownEvent: " + adUnitId );
    }
    
    void OnRewardedVideoClickedEvent( string adUnitId )
    {
        Debug.Log( "OnRewardedVideoClickedEvent: " + adUnitId );
    }
    
    void OnRewardedVideoFailedToPlayEvent( string adUnitId, string error )
    {
        Debug.Log( "OnRewardedVideoFailedToPlayEvent: " + adUnitId + " error: " + error );
    }
    
    /// <summary>
    /// Only sets the flag; label and amount are logged but not stored, so IsGetReward gives a yes
    /// or no rather than an amount.
    /// </summary>
    void OnRewardedVideoReceivedRewardEvent( string adUnitId, string label, float amount )
    {
        isGetReward = true;
        Debug.Log( "OnRewardedVideoReceivedRewardEvent for ad unit id " + adUnitId + " currency:" + label + " amount:" + amount );
    }

    void OnRewardedVideoClosedEvent( string adUnitId )
    {
        // Preloads the next video as soon as this one closes, leaving isGetReward as it is.
        LoadRewardVideo();
        Debug.Log( "OnRewardedVideoClosedEvent: " + adUnitId );
    }
    
    void OnRewardedVideoLeavingApplicationEvent( string adUnitId )
    {
        Debug.Log( "OnRewardedVideoLeavingApplicationEvent: " + adUnitId );
    }

    #endregion
}
