/*
 * Drives the shop, in-app purchases and ads through the booted game. TestStore.Approve lets a
 * product's purchase succeed, IronSource.NoVideoFor holds back videos, and
 * FirebaseAnalytics.LoggedEvents keeps the logged events so that Shown can count ads shown.
 * SetRemoteConfig before Boot sets the ad delays, the banner, the first-game interstitial option
 * and the rate-us thresholds. PlayGames plays whole games and returns Home so the rate-us check
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopAdsTests : FreshEngine
{
	const string ShopWindow = "Canvas/Shop(Clone)/Window/";

	static int Diamonds() => CoreData.instance.GetDiamonds();
	/// <summary>
	/// For example, "fullads_show" is counted once for each interstitial shown.
	/// </summary>
	static int Shown(string adEvent) => FirebaseAnalytics.LoggedEvents.Count(e => e.Name == adEvent);

	[Fact]
	public void ShopPackageIsDeclinedUnlessApprovedThenAddsDiamondsAndNoAdsTurnsAdsOff()
	{
		SetRemoteConfig(new Dictionary<string, object> { { "ActiveBanner", 1 } });
		Boot();
		// The shop opens titled with the missing count, and Close removes it.
		Do(() => Util.ShowNeedMore(30));
		EngineHost.Run(0.5f);
		Assert.Equal("You need 30 more diamonds", TextAt(ShopWindow + "Title"));
		Host("click " + ShopWindow + "Close");
		EngineHost.Run(0.5f);
		Assert.Null(Find("Canvas/Shop(Clone)"));
		Host("click Canvas/TopBar/Shop");
		EngineHost.Run(0.5f);
		Assert.Equal("+20", TextAt(ShopWindow + "Package0/Title"));
		Assert.Equal("$0.99", TextAt(ShopWindow + "Package1/Icon/Price"));
		Assert.Equal("diamond pack 1", TextAt(ShopWindow + "Package1/Title"));
		Assert.Equal(AdNetwork.BANNER_STATUS.LOADED, AdsManager.instance.GetBannerStatus());
		Assert.True(AdsManager.instance.IsInterstitialAvailable());
		int start = Diamonds();

		// Package0 adds 20 diamonds without store approval, and the overlay covers the screen
		// while it runs.
		Host("click " + ShopWindow + "Package0");
		Assert.True(Find("SceneFader/Canvas/Overlay").activeInHierarchy);
		EngineHost.Run(0.5f);
		Assert.Equal(start + 20, Diamonds());
		Assert.False(Find("SceneFader/Canvas/Overlay").activeInHierarchy);

		// Without approval, Package1 is declined: the balance is unchanged and no message appears.
		Host("click " + ShopWindow + "Package1");
		EngineHost.Run(0.5f);
		Assert.Equal(start + 20, Diamonds());
		Assert.Null(Find("Canvas/MessagePopup(Clone)"));

		// Once approved, Package1 adds 400, reaching start + 420. Package5 then adds 4000, turns
		// no-ads on, hides Package4 and hides the banner.
		TestStore.Approve(InAppPurchaser.instance.GetProductID(1));
		Host("click " + ShopWindow + "Package1");
		EngineHost.Run(0.5f);
		Assert.Equal(start + 420, Diamonds());
		Assert.Equal("Purchase successful", TextAt("Canvas/MessagePopup(Clone)/Window/Message"));

		TestStore.Approve(InAppPurchaser.instance.GetProductID(5));
		Host("click " + ShopWindow + "Package5");
		EngineHost.Run(0.5f);
		Assert.Equal(start + 4420, Diamonds());
		Assert.False(Find(ShopWindow + "Package4").activeSelf);
		Assert.True(Configuration.instance.isNoAds);
		Assert.Equal(AdNetwork.BANNER_STATUS.HIDE, AdsManager.instance.adn.bannerStatus);
		// Even 31 s later, with no-ads on, no interstitial is available and a request logs no new
		// show.
		EngineHost.Run(31);
		Assert.False(AdsManager.instance.IsInterstitialAvailable());
		int fullads = Shown("fullads_show");
		Do(() => AdsManager.instance.RequestInterstitialVideo());
		Assert.Equal(fullads, Shown("fullads_show"));
	}

	[Fact]
	public void RewardedVideoRewardsOnlyOnceBothTheRewardAndTheCloseArrived()
	{
		Boot();
		int start = Diamonds(), afterReward = 0, afterClose = 0;
		// All the steps run in one Do, so the balance is read right after each event. The reward
		// event alone adds nothing, and the 20 diamonds land only once the close event follows.
		Do(() =>
		{
			AdsManager.instance.ShowRewardAds(VIDEOREWARD.GETDIAMOND);
			AdsManager.instance.RewardedVideoAdRewardedEvent();
			afterReward = Diamonds();
			AdsManager.instance.RewardedVideoAdClosedEvent();
			afterClose = Diamonds();
		});
		Assert.Equal(start, afterReward);
		Assert.Equal(start + 20, afterClose);
	}

	// No video loaded yet when a video ball is tapped: after the wait, the video shown gives that ball, not the reward of
	// the video before it.
	[Fact]
	public void AVideoShownAfterWaitingGivesItsOwnReward()
	{
		Boot();
		int start = Diamonds();
		Host("click Canvas/TopBar/Shop");
		EngineHost.Run(0.5f);
		// Package0 gives the same 20 diamonds as a GETDIAMOND video, so another 20 here would mean
		// the earlier reward was paid again.
		Host("click " + ShopWindow + "Package0");
		EngineHost.Run(0.5f);
		Assert.Equal(start + 20, Diamonds());
		Host("click " + ShopWindow + "Close");
		Host("click Canvas/Bottom/Balls");
		// Tapping Ball7 while no video is available keeps the overlay up. After the wait, the
		// video's reward opens and selects ball index 6, and the balance stays at start + 20.
		IronSource.NoVideoFor(2);
		Host("click Canvas/BallList/Balls/Ball7");
		Assert.True(Find("SceneFader/Canvas/Overlay").activeInHierarchy);
		EngineHost.Run(3.5f);
		Assert.True(CoreData.IsOpenBall(6));
		Assert.Equal(6, CoreData.GetSelectedBall());
		Assert.Equal(start + 20, Diamonds());
	}

	// Delay 30 s between interstitials, 60 s after a rewarded video, or 3 games.
	[Fact]
	public void InterstitialWaitsForTheDelayOrTheGameCount()
	{
		SetRemoteConfig(new Dictionary<string, object> {
			{ "Ad_DelayBetweenFS", 30 }, { "Ad_MaxGamesBetweenFS", 3 }, { "Ad_DelayBetweenRVAndFS", 60 } });
		Boot();
		Assert.True(AdsManager.instance.IsInterstitialAvailable());
		// The first request shows an interstitial. The next two, inside the 30 s delay, show
		// nothing, but after them one is available again, and the fourth request shows a second
		// one.
		Do(() => AdsManager.instance.RequestInterstitialVideo());
		Assert.Equal(1, Shown("fullads_show"));
		EngineHost.Run(1);
		Assert.False(AdsManager.instance.IsInterstitialAvailable());
		Do(() => AdsManager.instance.RequestInterstitialVideo());
		Do(() => AdsManager.instance.RequestInterstitialVideo());
		Assert.Equal(1, Shown("fullads_show"));
		Assert.True(AdsManager.instance.IsInterstitialAvailable());
		Do(() => AdsManager.instance.RequestInterstitialVideo());
		Assert.Equal(2, Shown("fullads_show"));

		// Counted from the second show, 30 s is not yet up at 30 s but has passed at 32 s.
		EngineHost.Run(29);
		Assert.False(AdsManager.instance.IsInterstitialAvailable());
		EngineHost.Run(2);
		Assert.True(AdsManager.instance.IsInterstitialAvailable());

		// A rewarded video resets the wait to 60 s, so 31 s is too early and 61 s is enough.
		Do(() => AdsManager.instance.ShowRewardAds(VIDEOREWARD.GETDIAMOND));
		EngineHost.Run(31);
		Assert.False(AdsManager.instance.IsInterstitialAvailable());
		EngineHost.Run(30);
		Assert.True(AdsManager.instance.IsInterstitialAvailable());
	}

	// FS_Option 2: an interstitial at the first game; ActiveBanner: the banner shows after the fade-in.
	[Theory]
	[InlineData(0, 0, 0, AdNetwork.BANNER_STATUS.FAILED)]
	[InlineData(2, 1, 1, AdNetwork.BANNER_STATUS.SHOWED)]
	public void FirstGameInterstitialAndBannerFollowTheRemoteConfig(int fsOption, int activeBanner, int shown, AdNetwork.BANNER_STATUS banner)
	{
		// Boot with home false runs the first launch straight into Theme1. FS_Option 0 with no
		// banner gives no interstitial and a FAILED banner; FS_Option 2 with ActiveBanner 1 gives
		// one interstitial and a shown banner.
		SetRemoteConfig(new Dictionary<string, object> { { "FS_Option", fsOption }, { "ActiveBanner", activeBanner } });
		Boot(home: false, seconds: 15);
		Assert.Equal("Theme1", EngineHost.ActiveSceneName);
		Assert.Equal(shown, Shown("fullads_show"));
		Assert.Equal(banner, AdsManager.instance.GetBannerStatus());
	}

	// Games played from Home, each landing that many centred blocks (2 + 3 + 4 + ... points) and falling, back Home
	// from the results, where the rate-us check runs.
	static void PlayGames(int games, int landings)
	{
		OpenGame();
		for (int i = 0; i < games; i++)
		{
			// The first game is started by OpenGame; each later game is started by Play on Home.
			if (i > 0) Host("click Canvas/Home/Play");
			EngineHost.Run(5);
			// Centred landings score 2, 3, 4 and so on, so three landings give 9 points; steering
			// to 10 then makes the ball fall.
			Steer(0, landings);
			Steer(10, 1);
			Host("release");
			// Cancelling the continue screen leads to the results, and Menu returns Home, where
			// the rate-us check runs.
			Host("click Canvas/ContinueUI(Clone)/Cancel");
			EngineHost.Run(1);
			Host("click Canvas/GameCompleted/Menu");
			EngineHost.Run(3);
		}
	}

	// RateAtPlayCount 2, RateAtScore 5 (first ask), RateAtScore2 9 (after one "later"); 99: never again. In level mode
	// the best score is the total.
	[Theory]
	[InlineData(2, 3, 0, true)]
	[InlineData(1, 3, 0, false)]
	[InlineData(2, 2, 0, false)]
	[InlineData(2, 3, 1, false)]
	[InlineData(2, 4, 1, true)]
	[InlineData(2, 4, 99, false)]
	public void RateUsOpensOnHomeAtThePlayCountAndBestScore(int games, int landings, int rateLater, bool opens)
	{
		// Each row changes one input from the first: one game instead of two, two landings instead
		// of three, or RateLater 1, which raises the bar to RateAtScore2 and which four landings
		// clear. RateLater 99 blocks the panel.
		SetRemoteConfig(new Dictionary<string, object> { { "RateAtPlayCount", 2 }, { "RateAtScore", 5 }, { "RateAtScore2", 9 } });
		PlayerPrefs.SetInt("RateLater", rateLater);
		PlayGames(games, landings);
		Assert.Equal("Home", EngineHost.ActiveSceneName);
		Assert.Equal(opens, Find("Canvas/RateUs(Clone)") != null);
	}

	[Theory]
	[InlineData("Rate", 99, true)]
	[InlineData("Later", 1, false)]
	[InlineData("DontAsk", 99, false)]
	public void RateUsButtonsSetWhetherToAskAgain(string button, int rateLater, bool opensStore)
	{
		// Rate sets RateLater to 99 and opens the store page, Later sets it to 1, and DontAsk sets
		// it to 99 without opening the store.
		SetRemoteConfig(new Dictionary<string, object> { { "RateAtPlayCount", 1 }, { "RateAtScore", 5 } });
		PlayGames(1, 3);
		Host("click Canvas/RateUs(Clone)/Window/" + button);
		EngineHost.Run(1);
		Assert.Null(Find("Canvas/RateUs(Clone)"));
		Assert.Equal(rateLater, PlayerPrefs.GetInt("RateLater"));
		Assert.Equal(opensStore, EngineHost.OpenedUrls.Contains("http://play.google.com/store/apps/details?id=com.evvezo.musicball"));
	}
}
