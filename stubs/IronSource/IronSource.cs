// Stand-in for the IronSource mediation SDK (ads): a plain ad service. After init, rewarded videos are available and a
// loaded interstitial becomes ready; shows and loads raise the SDK's events on the loop's next frame, as the real SDK does.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IronSourceAdUnits
{
	public static string REWARDED_VIDEO => "rewardedvideo";
	public static string INTERSTITIAL => "interstitial";
	public static string BANNER => "banner";
}

public class IronSourceBannerSize
{
	public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");
	public string Description { get; private set; }
	public IronSourceBannerSize(string description) { Description = description; }
}

public class IronSourceConfig
{
	public static IronSourceConfig Instance { get; } = new IronSourceConfig();
	public void setClientSideCallbacks(bool status) { }
}

public class IronSourceError
{
	readonly int code;
	readonly string description;
	public IronSourceError(int errorCode, string errorDescription) { code = errorCode; description = errorDescription; }
	public int getCode() => code;
	public string getDescription() => description;
}

public class IronSourcePlacement
{
	readonly string name, rewardName;
	readonly int rewardAmount;
	public IronSourcePlacement(string placementName, string rewardName, int rewardAmount) { name = placementName; this.rewardName = rewardName; this.rewardAmount = rewardAmount; }
	public string getPlacementName() => name;
	public string getRewardName() => rewardName;
	public int getRewardAmount() => rewardAmount;
}

public class IronSourceSegment
{
	public Dictionary<string, string> customs = new Dictionary<string, string>();
	public void setCustom(string key, string value) { customs[key] = value; }
}

public static class IronSourceEvents
{
#pragma warning disable CS0414 // clicks, segments and banner screens never happen here
	public static event Action onInterstitialAdReadyEvent, onInterstitialAdClosedEvent, onInterstitialAdClickedEvent;
	public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
	public static event Action onRewardedVideoAdClosedEvent, onRewardedVideoAdEndedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent, onRewardedVideoAdClickedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
	public static event Action onBannerAdLoadedEvent, onBannerAdClickedEvent, onBannerAdScreenPresentedEvent, onBannerAdScreenDismissedEvent, onBannerAdLeftApplicationEvent;
	public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
	public static event Action<string> onSegmentReceivedEvent;
#pragma warning restore CS0414

	internal static void Clear()
	{
		onInterstitialAdReadyEvent = onInterstitialAdClosedEvent = onInterstitialAdClickedEvent = null;
		onInterstitialAdLoadFailedEvent = onRewardedVideoAdShowFailedEvent = onBannerAdLoadFailedEvent = null;
		onRewardedVideoAdClosedEvent = onRewardedVideoAdEndedEvent = null;
		onRewardedVideoAdRewardedEvent = onRewardedVideoAdClickedEvent = null;
		onBannerAdLoadedEvent = onBannerAdClickedEvent = onBannerAdScreenPresentedEvent = onBannerAdScreenDismissedEvent = onBannerAdLeftApplicationEvent = null;
		onSegmentReceivedEvent = null;
	}

	internal static void InterstitialReady() => onInterstitialAdReadyEvent?.Invoke();
	internal static void InterstitialLoadFailed(IronSourceError e) => onInterstitialAdLoadFailedEvent?.Invoke(e);
	internal static void InterstitialClosed() => onInterstitialAdClosedEvent?.Invoke();
	internal static void RewardedVideoRewarded(IronSourcePlacement p) => onRewardedVideoAdRewardedEvent?.Invoke(p);
	internal static void RewardedVideoClosed() => onRewardedVideoAdClosedEvent?.Invoke();
	internal static void RewardedVideoShowFailed(IronSourceError e) => onRewardedVideoAdShowFailedEvent?.Invoke(e);
	internal static void BannerLoaded() => onBannerAdLoadedEvent?.Invoke();
	internal static void BannerLoadFailed(IronSourceError e) => onBannerAdLoadFailedEvent?.Invoke(e);
}

public class IronSource
{
	public static IronSource Agent { get; } = new IronSource();
	bool initialized, interstitialReady;
	static IronSource() { EngineHost.OnReset += () => { Agent.initialized = Agent.interstitialReady = false; IronSourceEvents.Clear(); }; }

	static IronSourceError NotInitialized => new IronSourceError(508, "Init failed - the SDK was not initialized");

	public void init(string appKey, params string[] adUnits) { initialized = true; }
	public void validateIntegration() { }
	public void setSegment(IronSourceSegment segment) { }
	public void onApplicationPause(bool isPaused) { }

	public bool isRewardedVideoAvailable() => initialized;
	public void showRewardedVideo()
	{
		if (!initialized) { EngineHost.Post(() => IronSourceEvents.RewardedVideoShowFailed(NotInitialized)); return; }
		EngineHost.Post(() =>
		{
			IronSourceEvents.RewardedVideoRewarded(new IronSourcePlacement("DefaultRewardedVideo", "Virtual Item", 1));
			IronSourceEvents.RewardedVideoClosed();
		});
	}

	public bool isInterstitialReady() => interstitialReady;
	public void loadInterstitial()
	{
		if (!initialized) { EngineHost.Post(() => IronSourceEvents.InterstitialLoadFailed(NotInitialized)); return; }
		EngineHost.Post(() => { interstitialReady = true; IronSourceEvents.InterstitialReady(); });
	}
	public void showInterstitial()
	{
		if (!interstitialReady) return;
		interstitialReady = false;
		EngineHost.Post(IronSourceEvents.InterstitialClosed);
	}

	// The position is the game's own IronSourceBannerPosition (declared in src).
	public void loadBanner(IronSourceBannerSize size, object position)
	{
		if (!initialized) EngineHost.Post(() => IronSourceEvents.BannerLoadFailed(NotInitialized));
		else EngineHost.Post(IronSourceEvents.BannerLoaded);
	}
	public void displayBanner() { }
	public void hideBanner() { }
}
