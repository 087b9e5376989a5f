// Stand-in for the IronSource mediation SDK (ads): a plain ad service. After init, rewarded videos are available and a
// loaded interstitial becomes ready; shows and loads raise the SDK's events on the loop's next frame, as the real SDK does.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IronSourceAdUnits
{
	public const string REWARDED_VIDEO = "rewardedvideo", INTERSTITIAL = "interstitial", BANNER = "banner";
}

public class IronSourceBannerSize
{
	public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize();
}

public class IronSourceConfig
{
	public static IronSourceConfig Instance { get; } = new IronSourceConfig();
	public void setClientSideCallbacks(bool status) { }
}

public class IronSourceError
{
	readonly string description;
	internal IronSourceError(string errorDescription) { description = errorDescription; }
	public string getDescription() => description;
}

public class IronSourcePlacement { }

public class IronSourceSegment
{
	public Dictionary<string, string> customs = new Dictionary<string, string>();
	public void setCustom(string key, string value) { customs[key] = value; }
}

public static class IronSourceEvents
{
	public static event Action onInterstitialAdReadyEvent, onInterstitialAdClosedEvent, onRewardedVideoAdClosedEvent, onBannerAdLoadedEvent;
	public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent, onRewardedVideoAdShowFailedEvent, onBannerAdLoadFailedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	// Clicks, video ends, banner screens and segments never happen here: their handlers are not kept.
	public static event Action onInterstitialAdClickedEvent { add { } remove { } }
	public static event Action onRewardedVideoAdEndedEvent { add { } remove { } }
	public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent { add { } remove { } }
	public static event Action onBannerAdClickedEvent { add { } remove { } }
	public static event Action onBannerAdScreenPresentedEvent { add { } remove { } }
	public static event Action onBannerAdScreenDismissedEvent { add { } remove { } }
	public static event Action onBannerAdLeftApplicationEvent { add { } remove { } }
	public static event Action<string> onSegmentReceivedEvent { add { } remove { } }

	internal static void Clear()
	{
		onInterstitialAdReadyEvent = onInterstitialAdClosedEvent = onRewardedVideoAdClosedEvent = onBannerAdLoadedEvent = null;
		onInterstitialAdLoadFailedEvent = onRewardedVideoAdShowFailedEvent = onBannerAdLoadFailedEvent = null;
		onRewardedVideoAdRewardedEvent = null;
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
	float noVideoUntil;
	static IronSource() { EngineHost.OnReset += () => { Agent.initialized = Agent.interstitialReady = false; Agent.noVideoUntil = 0; IronSourceEvents.Clear(); }; }

	// Tests: the network has no rewarded video to serve for that many seconds (none loaded yet), as a device often sees.
	public static void NoVideoFor(float seconds) { Agent.noVideoUntil = Time.time + seconds; }

	static IronSourceError NotInitialized => new IronSourceError("Init failed - the SDK was not initialized");

	/// <summary>
	/// The app key and ad units are ignored here and init cannot fail, whereas the real SDK starts
	/// its native layer for the listed units.
	/// </summary>
	public void init(string appKey, params string[] adUnits) { initialized = true; }
	public void validateIntegration() { }
	public void setSegment(IronSourceSegment segment) { }
	public void onApplicationPause(bool isPaused) { }

	public bool isRewardedVideoAvailable() => initialized && Time.time >= noVideoUntil;
	/// <summary>
	/// No video is shown here: the reward and the close both follow on the next frame, whereas the
	/// real SDK raises them only after the video plays.
	/// </summary>
	public void showRewardedVideo()
	{
		if (!initialized) { EngineHost.Post(() => IronSourceEvents.RewardedVideoShowFailed(NotInitialized)); return; }
		EngineHost.Post(() =>
		{
			IronSourceEvents.RewardedVideoRewarded(new IronSourcePlacement());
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
	/// <summary>
	/// Empty here, unlike the real SDK, which shows or hides the loaded banner.
	/// </summary>
	public void displayBanner() { }
	public void hideBanner() { }
}
