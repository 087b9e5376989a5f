/*
 * Wraps the ironSource SDK behind the AdNetwork interface. init tags the user with segments,
 * starts the SDK for rewarded, interstitial and banner units, and subscribes to its events once.
 * Ad callbacks are forwarded to AdsManager.instance, which handles pacing, rewards and analytics.
 * Banner callbacks update the inherited bannerStatus here. The remaining overrides are thin calls
 * into IronSource.Agent, made by AdsManager on whichever network it currently holds.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AdIronSource : AdNetwork {
	/// <summary>
	/// Static, so the list is shared by every instance, and init appends the remote-config segment
	/// to whatever it already holds.
	/// </summary>
	public static List<string> segments = new List<string>();

	public string androidAppKey;
	public string iosAppKey;
	/// <summary>
	/// Set at the end of init and checked at its start, so a second init neither starts the SDK
	/// again nor subscribes each handler a second time.
	/// </summary>
	bool _listenerAttached;

	public override void init() {
        if (_listenerAttached == false)
        {
            // A missing or empty remote value adds nothing, and with an empty list the whole
            // segment step is skipped.
            if (!String.IsNullOrEmpty(RemoteCfg.GetString(RemoteCfg.Key.IronSourceSegment)))
            {
                segments.Add(RemoteCfg.GetString(RemoteCfg.Key.IronSourceSegment));
            }

            string key = "segment";

            if (segments.Count > 0)
            {
                var segment = new IronSourceSegment();
                foreach (var seg in segments)
                {
                    // A tutorial session saves a flag per segment: with segment "A", it writes
                    // segmentA = 1, so a later non-tutorial session still passes the check below
                    // through that saved flag.
                    if (Configuration.instance.isTutorial)
                    {
                        PlayerPrefs.SetInt(key + seg, 1);
                    }
                    // Users who did not reach the tutorial while the segment was configured get it
                    // only as admins.
                    if (Configuration.instance.isTutorial || PlayerPrefs.GetInt(key + seg) == 1 || Configuration.isAdmin())
                    {
                        segment.setCustom(seg, "1");
                        AnalyticHelper.FireString(seg);
                    }
                }

                // The segment is sent only when at least one custom value was set.
                if (segment.customs.Count > 0)
                {
                    IronSource.Agent.setSegment(segment);
                }
            }

            IronSourceConfig.Instance.setClientSideCallbacks(true);
            IronSource.Agent.validateIntegration();
            IronSource.Agent.init(this.androidAppKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER);

            IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
            IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;

            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;

            IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
            IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
            IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
            IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
            IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
            IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;

            IronSourceEvents.onSegmentReceivedEvent += OnSegmentReceived;

            _listenerAttached = true;
        }
	}

	void OnSegmentReceived(string segment)
	{
		Debug.Log("Received segment: " + segment);
	}

	/************* RewardedVideo API *************/
	public override bool isAdVideoAvailable () {
		return IronSource.Agent.isRewardedVideoAvailable();
	}
	public override void showAdVideo() {
		IronSource.Agent.showRewardedVideo();
	}
	public override void cacheAdVideo() {
	}
	public override bool isInterstitialVideoAvailable() {
		return IronSource.Agent.isInterstitialReady();
	}
	public override void cacheInterstitialVideo () {
		IronSource.Agent.loadInterstitial();
	}
	public override void showInterstitialVideo() {
		IronSource.Agent.showInterstitial();
	}
	public override void loadBanner() {
		// Loaded at the bottom and hidden at once, so the banner stays invisible until showBanner.
		// The load result arrives later through BannerAdLoadedEvent or BannerAdLoadFailedEvent.
		IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
		IronSource.Agent.hideBanner();
	}
	public override void showBanner() {
		IronSource.Agent.displayBanner();
		bannerStatus = BANNER_STATUS.SHOWED;
		AnalyticHelper.bannerads(Click_Show.show);
	}
	public override void hideBanner() {
		IronSource.Agent.hideBanner();
		bannerStatus = BANNER_STATUS.HIDE;
	}
	public override void appPause(bool pauseStatus) {
		IronSource.Agent.onApplicationPause(pauseStatus);
	}
	void InterstitialAdReadyEvent() {
		AdsManager.instance.InterstitialAdReadyEvent();
	}
	void InterstitialAdClickedEvent() {
		AdsManager.instance.InterstitialAdClickedEvent();
	}
	void InterstitialAdLoadFailedEvent(IronSourceError error) {
		// Only the description text is passed on. AdsManager clears its caching flag there, so a
		// later PrepareVideo can request another load.
		AdsManager.instance.InterstitialAdLoadFailedEvent(error.getDescription());
	}
	void InterstitialAdClosedEvent() {
		AdsManager.instance.InterstitialAdClosedEvent();
	}
	/// <summary>
	/// The placement is ignored. AdsManager counts this as one of the two steps it needs before
	/// granting a reward.
	/// </summary>
	void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp) {
		AdsManager.instance.RewardedVideoAdRewardedEvent();
	}
	void RewardedVideoAdClosedEvent() {
		AdsManager.instance.RewardedVideoAdClosedEvent();
	}
	void RewardedVideoAdEndedEvent() {
		AdsManager.instance.RewardedVideoAdEndedEvent();
	}
	void RewardedVideoAdShowFailedEvent (IronSourceError error) {
		AdsManager.instance.RewardedVideoAdShowFailedEvent(error.getDescription());
	}
	void RewardedVideoAdClickedEvent (IronSourcePlacement ssp) {
		AdsManager.instance.RewardedVideoClickedEvent();
	}

	//Banner Ad delegate
	public void OnApplicationPause(bool pauseStatus) {
		// Unity sends this message to the component directly, apart from the appPause path that
		// AdsManager drives.
		IronSource.Agent.onApplicationPause(pauseStatus);
	}
	void BannerAdLoadedEvent() {
		// Load results become LOADED or FAILED here. While the status is FAILED, AdsManager skips
		// show and hide requests.
		bannerStatus = BANNER_STATUS.LOADED;
	}
	void BannerAdLoadFailedEvent(IronSourceError error) {
		bannerStatus = BANNER_STATUS.FAILED;
	}
	void BannerAdClickedEvent() {
		AnalyticHelper.bannerads(Click_Show.click);
	}
	void BannerAdScreenPresentedEvent() {
	}
	void BannerAdScreenDismissedEvent() {
	}
	void BannerAdLeftApplicationEvent() {
	}
}
