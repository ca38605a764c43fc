/*
 * Runs two ad services from one object that persists across scenes: Unity Ads for video placements
 * and Google Mobile Ads (AdMob) for banner, interstitial and rewarded ads. Start may first tag
 * requests as child-directed. Then, unless the game mode is screenshot, it loads an interstitial
 * and a banner and initializes Unity Ads; the AdMob rewarded ad loads only when
 * requestRewardedVideoAds is called. Each AdMob request picks its ad unit ID from the runtime
 * platform and whether the game mode is test, and load failures trigger a new request. A finished
 * video from either service sets the shared videoEnds state, while closing an interstitial sets
 * interstitialEnded and a time stamp.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;//Admob
using UnityEngine.Advertisements;//Unity Ads 

/// <summary>
/// Implements IUnityAdsListener so that, once setUnity registers this instance, Unity Ads reports
/// ready, start, finish and error events to it.
/// </summary>
public class AdManager : MonoBehaviour, IUnityAdsListener
{
    /// <summary>
    /// Holds the time the last interstitial closed, written by HandleOnAdClosed and returned by
    /// getInterstitialEndTime.
    /// </summary>
    [SerializeField] private int day;//戦面広告の日付
    
    /*UnityAds***/
    [SerializeField] private string iosGameIdUnity;
    [SerializeField] private string androidGameIdUnity;

    /// <summary>
    /// Unity Ads placement used by showVideoAds, showUnity and isUnityEnabled; isVideoAdsAvailable
    /// and isUnityAdsReady instead query readiness without a placement ID.
    /// </summary>
    [SerializeField] string myPlacementId;

    /*AdMob***/
    //Interstitial **/*****************************
    [SerializeField] private string androidInterstitialId;
    /// <summary>
    /// Used instead of iOSInterstitialId when gameMode is test; the other test ID fields are chosen
    /// the same way in their request methods.
    /// </summary>
    private string testId_iOS_Interstitial = "ca-app-pub-3940256099942544/4411468910";

    //Banner **/*********************************
    [SerializeField] private string androidBannerId;
    private string testId_iOS_Banner = "ca-app-pub-3940256099942544/2934735716";

    //RewardVideo **/*****************************
    [SerializeField] private string androidRewardId;
    private string testId_iOS_Reward = "ca-app-pub-3940256099942544/1712485313";

    //Reward Interstitial **********************************
    [SerializeField] private string androidRewardInterstitialId;
    private string testId_iOS_RewardInterstitial = "ca-app-pub-3940256099942544/1712485313";


    //iOS id **************************************
    [SerializeField] private string iOSInterstitialId;
    [SerializeField] private string iOSBannerId;
    [SerializeField] private string iOSRewardId;
    [SerializeField] private string iOSRewardInterstitialId;

    //AdMob test ID*************************************
    private string testID_Android_Interstitial = "ca-app-pub-3940256099942544/1033173712";
    private string testID_Android_Banner = "ca-app-pub-3940256099942544/6300978111";
    private string testID_Android_Reward = "ca-app-pub-3940256099942544/5224354917";
    private string testID_Android_RewardInterstitial = "ca-app-pub-3940256099942544/5224354917";


   
    private InterstitialAd interstitial;//AdMobインタスティシャル
    private BannerView bannerView;//AdMobバナー
    /// <summary>
    /// Assigned only in requestRewardedVideoAds, so isAdmobRewardAdsReady needs that method to have
    /// run first or the call throws a NullReferenceException.
    /// </summary>
    private RewardedAd rewardedAd;//AdMobビデオ広告

    /// <summary>
    /// Shared video result: a finished Unity Ads video or an AdMob reward sets it to completed, and
    /// refreshVideoAds or a skipped or failed Unity Ads show sets it back to notPlayed.
    /// </summary>
    [SerializeField] private VideoEnds videoEnds;//ビデオの状態を管理
    
    /// <summary>
    /// Set only by HandleOnAdLoaded; no method here resets it to false.
    /// </summary>
    private bool isBannerLoaded;
    /// <summary>
    /// Set true by HandleOnAdClosed and cleared by refreshInterstitial.
    /// </summary>
    [SerializeField] private bool interstitialEnded; //インタスティシャルが閉じられたかどうか

    /// <summary>
    /// Start, showVideoAds, showInterstitial and setBannerViewInvisible skip their ad work when
    /// this is screenshot; test selects the test ad unit IDs and Unity Ads test mode.
    /// </summary>
    [SerializeField] private GameMode gameMode;
    [SerializeField] private TargetAge targetAge;
    [SerializeField] private InterstitialMode interstitialMode;
    [SerializeField] private BannerMode bannerMode;
    [SerializeField] private BannerPosition bannerPosition;

    private float bannerHeight;

    private bool firstBanner = true;//初めてバナー広告をかけたか


    private void Awake()
    {
        //シーンが切り替わってもオブジェクトを破棄しない
        DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
        //年齢制限をかける
        if(targetAge == TargetAge.age12)
        {
           // Applied before RequestInterstitial and RequestBanner run below, so those requests
           // carry the child-directed tag; other TargetAge values keep the default configuration.
           RequestConfiguration requestConfiguration
           = new RequestConfiguration.Builder()
               .SetTagForChildDirectedTreatment(TagForChildDirectedTreatment.True)
               .build();
            MobileAds.SetRequestConfiguration(requestConfiguration);
        }

        //gameMode == GameMode.screenshotでなければ広告を読み込み
        if(gameMode != GameMode.screenshot)
        {
            RequestInterstitial();
            RequestBanner();
            // Unity Ads is initialized here, but no AdMob rewarded ad is requested;
            // requestRewardedVideoAds must be called separately.
            setUnity();
        }
    }

    //インタスティシャルの端末設定？
    public InterstitialMode GetInterstitialMode()
    {
        return interstitialMode;
    }

    //**3/8追加
    public void showVideoAds()
    {
        // Shows only when the placement is ready, so a call made before Unity Ads has loaded does
        // nothing and leaves videoEnds unchanged.
        if(gameMode != GameMode.screenshot && Advertisement.IsReady(myPlacementId))
            showUnity();
    }

    //**3/8追加
    public bool isVideoAdsAvailable()
    {
        // Checks readiness without a placement ID, so the result can differ from isUnityEnabled,
        // which checks myPlacementId.
        if (Advertisement.IsReady()) return true;
        else return false;
    }

    //**3/9追加
    public bool isAdmobRewardAdsReady()
    {
        return rewardedAd.IsLoaded();
    }

    public bool isUnityAdsReady()
    {
        // Same check as isVideoAdsAvailable.
        return Advertisement.IsReady();
    }




    public void setUnity()
    {
        string gameId = null;
        bool testMode = false;


        // Platforms other than Android and iOS, such as the editor, fall back to the Android game
        // ID.
        if (Application.platform == RuntimePlatform.Android) gameId = androidGameIdUnity;
        else if (Application.platform == RuntimePlatform.IPhonePlayer) gameId = iosGameIdUnity;
        else gameId = androidGameIdUnity;

        if (gameMode == GameMode.test) testMode = true;

        

        // Validate Game ID
        if (string.IsNullOrEmpty(gameId))
        {
            // Returning here skips both Initialize and AddListener, so OnUnityAdsDidFinish will
            // not update videoEnds.
            Debug.LogError("Failed to initialize Unity Ads. Game ID is null or empty.");
            return;
        }
        
        // Initialize Unity Ads service
        if (Advertisement.isSupported)
        {
            // Initialize and AddListener run together only on the first call, so calling setUnity
            // again does not register this listener twice.
            if (!Advertisement.isInitialized)
            {
                Debug.Log($"Initialize Unity Ads using Game ID {gameId} with Test Mode {(testMode ? "enabled" : "disabled")}.");
                Advertisement.Initialize(gameId, testMode);
                Advertisement.AddListener(this);
            }
            else Debug.Log("Unity Ads is already initialized.");
        }
        else Debug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
    }

    //**3/8追加
    public void showUnity()
    {       
        // Unlike showVideoAds, this checks neither gameMode nor placement readiness before
        // showing.
        Advertisement.Show(myPlacementId); //placementID
    }

    //**3/8追加
    public bool isUnityEnabled()
    {
        if (Advertisement.IsReady(myPlacementId)) return true;
        else return false;
    }

    public void refreshVideoAds()
    {
        // After this reset, getVideoEnds reports completed only if a video finishes after the
        // call.
        videoEnds = VideoEnds.notPlayed;
    }

    //**3/8追加
    public VideoEnds getVideoEnds()
    {
        return videoEnds;
    }

    //**3/8追加
    public void OnUnityAdsDidFinish(string placementId, ShowResult showResult)
    {
        // Only a finished video counts as completed; skipped and failed both map to notPlayed. The
        // placementId is not checked, so a result from any placement updates videoEnds.
        if(showResult == ShowResult.Finished)
        {
            videoEnds = VideoEnds.completed;
        }
        else if(showResult == ShowResult.Skipped)
        {
            videoEnds = VideoEnds.notPlayed;
        }
        else if(showResult == ShowResult.Failed)
        {
            videoEnds = VideoEnds.notPlayed;
        }
    }

    //**3/8追加
    public void OnUnityAdsReady(string placementId)
    {
    }

    //**3/8追加
    public void OnUnityAdsDidError(string message)
    {
        Debug.LogError("OnUnityAdsDidError :" + message);
    }

    //**3/8追加
    public void OnUnityAdsDidStart(string placementId)
    {
    }

    ///*********Admob Banner**************///
    public void RequestBanner()
    {
        // The placeholder ID stays in use on platforms other than Android and iOS.
        string adUnitId = "unexpected_platform";
        bool testMode = false;
        

        if (gameMode == GameMode.test) testMode = true; 
        

        if (Application.platform == RuntimePlatform.Android)
        {
            if (testMode) adUnitId = testID_Android_Banner;
            else adUnitId = androidBannerId;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (testMode) adUnitId = testId_iOS_Banner;
            else adUnitId = iOSBannerId;
        }
        else
        {
            adUnitId = "unexpected_platform";
        }

        // Empty skips creating and loading a banner, so bannerView stays unassigned unless an
        // earlier call set it.
        if(bannerMode != BannerMode.Empty)
        {
            if(bannerMode == BannerMode.Smart)
            {
                //common
                if (bannerPosition == BannerPosition.bottom)
                    bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
                else
                    bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);
            }
            else if(bannerMode == BannerMode.Banner)
            {
                if (bannerPosition == BannerPosition.bottom)
                    bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
                else
                    bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
            }
            else if(bannerMode == BannerMode.AdaptiveBanner)
            {
                // The adaptive size spans the full screen width in the current orientation, and
                // the SDK decides the height, which getAdSize reads back.
                AdSize adaptiveSize =
                            AdSize.GetCurrentOrientationAnchoredAdaptiveBannerAdSizeWithWidth(AdSize.FullWidth);

                if (bannerPosition == BannerPosition.bottom)
                    bannerView = new BannerView(adUnitId, adaptiveSize, AdPosition.Bottom);
                else
                    bannerView = new BannerView(adUnitId, adaptiveSize, AdPosition.Top);
            }

            
            // AdRequestで新しい広告リクエストを作成して、バナー広告を登録。
            AdRequest request = new AdRequest.Builder().Build();
            
            // Handlers are attached to the view created in this call, so each retry listens on its
            // own new view rather than on the destroyed one.
            bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoadBanner;
            bannerView.OnAdLoaded += HandleOnAdLoaded;
            // バナーの読み込みを始める指示。
            bannerView.LoadAd(request);
        }
        
    }

    //バナー広告が読み込まれた場合
    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        isBannerLoaded = true;
        
        Debug.Log("BannerLoaded");

    }

    //バナー広告が読み込まれなかった場合
    public void HandleOnAdFailedToLoadBanner(object sender, AdFailedToLoadEventArgs args)
    {
        
        // A failed banner load destroys its BannerView and immediately builds and loads a fresh one,
        // so retries repeat with no delay until one load succeeds.
        bannerView.Destroy();
        RequestBanner();//falseだとエラーが出るのでこの記述
        Debug.Log("BannerLoadFailed");
        

    }

    public void setBannerViewInvisible(bool val)
    {
        if (gameMode != GameMode.screenshot)
        {
            // Passing true hides the banner, and passing false shows it again.
            if (val == true) bannerView.Hide();
            else bannerView.Show();
        }
    }

    public float getAdSize()
    {
        // Reads the pixel height from whichever bannerView was created most recently.
        return bannerView.GetHeightInPixels();
    }

    //バナーの破棄を実行
    public void destroyBanner()
    {
        bannerView.Destroy();
    }

    public bool isBannerReady()
    {
        return isBannerLoaded;
    }

 

    //インタスティシャルをのリクエスト
    public void RequestInterstitial()
    {
        string adUnitId = "unexpected_platform";
        bool testMode = false;

        if (gameMode == GameMode.test) testMode = true;

        if (Application.platform == RuntimePlatform.Android)
        {
            if (testMode) adUnitId = testID_Android_Interstitial;
            else adUnitId = androidInterstitialId;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (testMode) adUnitId = testId_iOS_Interstitial;
            else adUnitId = iOSInterstitialId;
        }
        else
        {
            adUnitId = "unexpected_platform";
        }

       
        
        // Each call destroys the previous interstitial, then replaces it and attaches a new set of
        // handlers to it.
        if (interstitial != null) interstitial.Destroy();
        interstitial = new InterstitialAd(adUnitId);


        // AdRequestで新しい広告リクエストを登録。
        AdRequest request = new AdRequest.Builder().Build();

        interstitial.OnAdLoaded += HandleOnAdLoadedInterstitial;
        interstitial.OnAdClosed += HandleOnAdClosed;
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;

        interstitial.LoadAd(request);
    }

    public bool isInterstitialLoaded()
    {
        return interstitial.IsLoaded();
    }

    public void showInterstitial()
    {
        if(gameMode != GameMode.screenshot)
        {
            // If the ad has not finished loading, nothing is shown and no show is queued for
            // later.
            if (isInterstitialLoaded())
                interstitial.Show();
        }
    }

    public void HandleOnAdLoadedInterstitial(object sender, EventArgs args)
    {
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print(
            "Interstitial Failed to load: " + args.Message);
        // The new request destroys the failed interstitial before replacing it.
        RequestInterstitial();
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("OnAdLoaded event received.");
        // Set when the ad is dismissed rather than when it is shown, so getInterstitialEnded and
        // getInterstitialEndTime reflect the moment the user closed it.
        interstitialEnded = true;
        // Packs day, hour and minute into one integer: closing on the 5th at 14:30 gives the text
        // 051430, which parses to 51430.
        day = Int32.Parse(System.DateTime.Now.ToString("ddHHmm"));

    }

    //インタスティシャルの終了判定を渡す
    public bool getInterstitialEnded()
    {
        return interstitialEnded;
    }

    public void refreshInterstitial()
    {
        // A new interstitial is requested before the flag is cleared; RequestInterstitial destroys
        // the closed one first.
        RequestInterstitial();
        interstitialEnded = false;
    }

    //インタスティシャルのリソースを破棄
    public void destroyInterstitial()
    {
        interstitial.Destroy();
    }

    //インタスティシャルの終了時間を返す
    public int getInterstitialEndTime()
    {
        return day;
    }



    //*********AdMob Video**********///
    public void requestRewardedVideoAds()
    {
        string adUnitId = "unexpected_platform";
        bool testMode = false;

        if (gameMode == GameMode.test) testMode = true; 

        if (Application.platform == RuntimePlatform.Android)
        {
            if (testMode) adUnitId = testID_Android_Reward;
            else adUnitId = androidRewardId;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (testMode) adUnitId = testId_iOS_Reward;
            else adUnitId = iOSRewardId;
        }
        else
        {
            adUnitId = "unexpected_platform";
        }





        // Each call assigns a new RewardedAd and subscribes all six handlers below to it.
        rewardedAd = new RewardedAd(adUnitId);

        AdRequest request = new AdRequest.Builder().Build();


        rewardedAd.OnAdLoaded += handleOnAdLoadedReward;
        rewardedAd.OnAdFailedToLoad += handleFailedToLoadReward;
        rewardedAd.OnAdFailedToShow += handleOnAdFailedToShowReward;
        rewardedAd.OnAdOpening += handleOnAdOpeningReward;
        rewardedAd.OnAdClosed += handleOnAdClosedReward;
        rewardedAd.OnUserEarnedReward += handleOnUserEarnedReward;



        rewardedAd.LoadAd(request);
    }


    public void handleOnAdLoadedReward(object sender, EventArgs args)
    {
    }

    public void handleFailedToLoadReward(object sender, AdErrorEventArgs args)
    {
    }

    public void handleOnAdFailedToShowReward(object sender, AdErrorEventArgs args)
    {
    }

    public void handleOnAdOpeningReward(object sender, EventArgs args)
    {
    }

    public void handleOnAdClosedReward(object sender, EventArgs args)
    {
        // Closing a rewarded ad starts loading the next one, so another can be shown later.
        requestRewardedVideoAds();
    }

    public void handleOnUserEarnedReward(object sender, Reward args)
    {
        // Sets the same videoEnds state that a finished Unity Ads video sets, so getVideoEnds does
        // not tell the two services apart.
        videoEnds = VideoEnds.completed;
    }

    //ゲームモードを渡す
    public GameMode getGameMode()
    {
        return gameMode;
    }

}
