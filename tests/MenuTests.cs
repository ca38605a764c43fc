/*
 * Loads the menu scene through World.menu, drives it with Engine runs and Program clicks, and
 * checks the play button, the loading panel's timing in each loading mode, and AdManager's banner,
 * interstitial and video ads. Ad activity is found in the lines collected in World.log. MobileAds
 * keeps one request configuration, so the ad test sets a fresh one before the menu loads.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void PlayHidesTheButtonAndLoadsTheGame()
    {
        World.menu();
        Program.command("click btnPlay");

        Assert.False(World.find("btnPlay").activeSelf);
        // After the click the button is hidden and the log ends with the wait message; by the next
        // frame the game scene has replaced the menu and its Canvas.
        Assert.EndsWith("Please wait.....", World.find("logText").GetComponent<Text>().text);
        Engine.frame();
        Assert.NotNull(Object.FindObjectOfType<GameManager>());
        Assert.Null(GameObject.Find("Canvas"));
    }

    [Fact]
    public void LoadingShowsDotsAndHidesOnceTheInterstitialIsReadyAfterTwoSeconds()
    {
        World.menu();
        Text text = World.find("textLoading").GetComponent<Text>();
        // One dot is added every half second, so 0.6 seconds show one dot and 1.6 seconds show
        // three, by which time the panel is already hidden.
        Engine.run(0.1f);
        Assert.Equal("Loading", text.text);
        Engine.run(0.5f);
        Assert.Equal("Loading.", text.text);
        Assert.True(World.find("Loading").activeSelf);
        Engine.run(1);
        Assert.Equal("Loading...", text.text);
        Assert.False(World.find("Loading").activeSelf);
    }

    [Fact]
    public void LoadingWithoutAnInterstitialHidesAfterSevenSeconds()
    {
        World.menu();
        // With no interstitial the panel stays up at 6 seconds and is gone by 7.
        Object.FindObjectOfType<AdManager>().destroyInterstitial();
        Engine.run(6);
        Assert.True(World.find("Loading").activeSelf);
        Engine.run(1);
        Assert.False(World.find("Loading").activeSelf);
    }

    [Fact]
    public void LoadingPlayShowsTheInterstitialThenLoadsTheGame()
    {
        World.menu();
        // In loadingPlay mode the interstitial shows by 1.6 seconds, before the game loads; the
        // game is loaded by 2.7.
        World.find("Loading").GetComponent<LoadingController>().setLoadingMode(LoadingMode.loadingPlay);
        Engine.run(1.6f);
        Assert.Contains("AdMob: interstitial shown", World.log.ToString());
        Assert.True(Object.FindObjectOfType<AdManager>().isInterstitialLoaded());
        Assert.Null(Object.FindObjectOfType<GameManager>());
        Engine.run(1.1f);
        Assert.NotNull(Object.FindObjectOfType<GameManager>());
    }

    [Fact]
    public void ScreenshotModeLoadsNoAdsHidesTheMoreGamesPanelAndTheLoadingAfterTwoSeconds()
    {
        // World.reset with Engine.load stands in for World.menu, so gameMode can be set before any
        // frame runs.
        World.reset();
        Engine.load(0);
        AdManager adManager = Object.FindObjectOfType<AdManager>();
        Engine.set(adManager, "gameMode", GameMode.screenshot);
        Engine.run(1.9f);
        Assert.True(World.find("Loading").activeSelf);
        Assert.False(World.find("scrollView").activeSelf);
        Engine.run(0.2f);
        Assert.False(World.find("Loading").activeSelf);
        Assert.False(adManager.isBannerReady());
        Assert.False(adManager.isVideoAdsAvailable());
    }

    [Fact]
    public void AdManagerRequestsShowsAndReportsEachKindOfAd()
    {
        // Starting from a fresh configuration means the child-directed tag checked below can only
        // come from the menu.
        MobileAds.SetRequestConfiguration(new RequestConfiguration());
        World.menu();
        AdManager ads = Object.FindObjectOfType<AdManager>();

        Assert.Equal(TagForChildDirectedTreatment.True, MobileAds.requestConfiguration.TagForChildDirectedTreatment);
        Assert.True(ads.isBannerReady());
        Assert.Equal(50f, ads.getAdSize());
        ads.setBannerViewInvisible(true);
        ads.setBannerViewInvisible(false);
        ads.destroyBanner();
        // Removing \r keeps the check independent of the line endings Console writes.
        Assert.Contains("AdMob: banner hidden\nAdMob: banner shown at the top\nAdMob: banner destroyed", World.log.ToString().Replace("\r", ""));

        Assert.True(ads.isInterstitialLoaded());
        // "ddHHmm" packs day, hour and minute into one number, so 14:59 on the 3rd gives 31459.
        // The end time may fall in either minute around the call, so both values are accepted.
        int before = int.Parse(System.DateTime.Now.ToString("ddHHmm"));
        ads.showInterstitial();
        Assert.True(ads.getInterstitialEnded());
        Assert.Contains(ads.getInterstitialEndTime(), new[] { before, int.Parse(System.DateTime.Now.ToString("ddHHmm")) });
        ads.refreshInterstitial();
        Assert.False(ads.getInterstitialEnded());
        Assert.True(ads.isInterstitialLoaded());
        ads.destroyInterstitial();
        Assert.False(ads.isInterstitialLoaded());

        ads.requestRewardedVideoAds();
        Assert.True(ads.isAdmobRewardAdsReady());

        Assert.True(ads.isVideoAdsAvailable());
        Assert.Equal(VideoEnds.notPlayed, ads.getVideoEnds());
        ads.showVideoAds();
        Assert.Equal(VideoEnds.completed, ads.getVideoEnds());
        ads.refreshVideoAds();
        Assert.Equal(VideoEnds.notPlayed, ads.getVideoEnds());
    }

    [Fact]
    public void OnlyAFinishedVideoOrARewardCountsAsCompleted()
    {
        World.menu();
        AdManager ads = Object.FindObjectOfType<AdManager>();
        ads.showVideoAds();
        // A skipped finish leaves notPlayed; only the reward handler sets completed here.
        ads.OnUnityAdsDidFinish("video", UnityEngine.Advertisements.ShowResult.Skipped);
        Assert.Equal(VideoEnds.notPlayed, ads.getVideoEnds());
        ads.handleOnUserEarnedReward(null, new Reward());
        Assert.Equal(VideoEnds.completed, ads.getVideoEnds());
    }
}
