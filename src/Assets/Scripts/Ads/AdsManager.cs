/*
 * Decides when rewarded, interstitial and banner ads run on the current AdNetwork, and acts on
 * their results, as one instance that persists across scenes. Interstitials are gated by a time
 * limit and a game counter, both reset by SetNextAdsTime after an ad. PrepareVideo preloads, and
 * isCaching keeps loads from overlapping. The network calls back into the public *Event methods. A
 * reward is granted only after both the rewarded and the closed callbacks have arrived.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdsManager : MonoBehaviour {
	public static AdsManager instance;
	public AdNetwork adn;
	public AdNetwork secondaryAdn;
	public List<string> secondaryCountries;

	VIDEOREWARD rewardType;
	private VIDEOREWARD interstitialType = VIDEOREWARD.SKIPABLE_ENDGAME;

	Transform source;

	[HideInInspector]
	public bool allowBanner = true;

	[HideInInspector]
	public bool isInterstitialAdShow = false;
	int rewardCompleteStep = 0;

	/// <summary>
	/// The first instance survives scene loads; any later copy destroys its own game object.
	/// </summary>
	void Awake() {
		if(instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if(instance != null) {
			Destroy(gameObject);
		}
	}

	public void Init() {
		adn.init();
		StartCoroutine(PrepareVideo(0f, true));
	}

	/// <summary>
	/// The switch replaces adn for all later calls. Banner status resets to LOADING, and the banner
	/// is loaded one second after the new network's init.
	/// </summary>
	public void ChangeSecondaryAdn() {
		adn = secondaryAdn;
		adn.init();
		adn.bannerStatus = AdNetwork.BANNER_STATUS.LOADING;
		StartCoroutine(PrepareShowBanner());
	}
	
	IEnumerator PrepareShowBanner() {
		yield return new WaitForSeconds(1.0f);
		adn.loadBanner();
	}

	public void ShowRewardAds(VIDEOREWARD type, Transform src = null, bool wait = true) {
		// Reset so a reward needs two fresh steps. Debug mode presets the count to 1 and calls
		// CheckCompleteAdRewarded, which reaches 2 and grants the reward at once without any ad.
		rewardCompleteStep = 0;
		if(Configuration.instance.isDebug == true) {
			rewardType = type;
			source = src;
			rewardCompleteStep = 1;
			CheckCompleteAdRewarded();
			return;
		}
		// If no video is ready and wait is true, an overlay appears and WatingRewardedVideo
		// retries once after three seconds with wait false. If the video is still missing then,
		// the unavailable message is shown instead of another retry.
		bool isAvailable = adn.isAdVideoAvailable();
		AnalyticHelper.videoads(Click_Show.request, type);
		if(isAvailable == true) {
			ToggleGameActivities(true);
			adn.showAdVideo();
			rewardType = type;
			source = src;
			AnalyticHelper.videoads(Click_Show.show, rewardType);
		}
		else {
			adn.cacheAdVideo();
			if(wait == true) {
				rewardType = type;
				source = src;
				SceneFader.instance.ShowOverlay(true, true);
				StartCoroutine(WatingRewardedVideo());
			}
			else {
				Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("REWARD_VIDEO_UNAVAILABLE"));
			}
		}
	}

	private IEnumerator WatingRewardedVideo() {
		yield return new WaitForSeconds(3f);
		SceneFader.instance.HideOverlay();
		ShowRewardAds(rewardType, source, false);
	}

	[HideInInspector]
	public bool isCaching = false;

	public void InterstitialAdReadyEvent() {
		isCaching = false;
		AnalyticHelper.FireString(FIRE_EVENT.fullads_game_cached.ToString());
	}

	public void RequestInterstitialVideo() {
		isInterstitialAdShow = false;
		if(Configuration.instance.isNoAds == false && Configuration.instance.isDebug == false) {
			// Due once the delay has passed or enough games have gone by. With
			// Ad_MaxGamesBetweenFS at 3, the count goes 1, 2, 3 over three calls after an ad, so
			// the third call shows one even inside the delay.
			if(Time.time > nextAdsTime || nextGameCount >= RemoteCfg.GetInt(RemoteCfg.Key.Ad_MaxGamesBetweenFS)) {
				ShowInterstitialVideo(VIDEOREWARD.SKIPABLE_ENDGAME);
			}
		}
		// Counted on every call, also under NoAds or debug. It is reset only by SetNextAdsTime, so
		// an interstitial that was not ready is tried again on the next call.
		nextGameCount++;
	}

	private int nextGameCount = 1; // How many games passed from the last FS

	public bool IsInterstitialAvailable() {
		return Configuration.instance.isNoAds == false && Configuration.instance.isDebug == false && (Time.time > nextAdsTime || nextGameCount >= RemoteCfg.GetInt(RemoteCfg.Key.Ad_MaxGamesBetweenFS)) && adn.isInterstitialVideoAvailable();
	}

	IEnumerator PrepareVideo(float delay = 0f, bool isFirstLoad = false) {
		if(Configuration.instance.isNoAds == false) {
			if(delay > 0f) {
				yield return new WaitForSeconds(delay);
			}
			// A load is requested only when no interstitial is ready and none is in flight. The
			// ready and load-failed callbacks clear isCaching.
			if(adn.isInterstitialVideoAvailable() == false) {
				if(isCaching == false) {
					isCaching = true;
					AnalyticHelper.FireString(FIRE_EVENT.fullads_game_request.ToString());
					adn.cacheInterstitialVideo();
				}
			}
			else {
				isCaching = false;
			}
		}
		// This preload sits outside the NoAds check, so it runs on first load even for NoAds
		// users.
		if(isFirstLoad == true) {
			if(adn.isAdVideoAvailable() == false) {
				adn.cacheAdVideo();
			}
		}
	}

	public void LoadBanner() {
		if(Configuration.instance.isNoAds == false && allowBanner == true) {
			adn.loadBanner();
		}
	}

	public void ShowBanner() {
		if(Configuration.instance.isNoAds == false && allowBanner == true && adn.bannerStatus != AdNetwork.BANNER_STATUS.FAILED) {
			adn.showBanner();
		}
	}

	public void HideBanner() {
		if(Configuration.instance.isNoAds == false && allowBanner == true && adn.bannerStatus != AdNetwork.BANNER_STATUS.FAILED) {
			adn.hideBanner();
		}
	}

	/// <summary>
	/// With ads off or banners disallowed, callers see FAILED, the same as a failed load.
	/// </summary>
	public AdNetwork.BANNER_STATUS GetBannerStatus() {
		if(Configuration.instance.isNoAds == false && allowBanner == true) {
			return adn.bannerStatus;
		}
		return AdNetwork.BANNER_STATUS.FAILED;
	}

	public void ShowInterstitialVideo(VIDEOREWARD type) {
		AnalyticHelper.fullads(Click_Show.request);
		this.interstitialType = type;
		if(adn.isInterstitialVideoAvailable()) {
			ToggleGameActivities(true);
			AnalyticHelper.fullads(Click_Show.show);
			adn.showInterstitialVideo();
		}
		else {
			StartCoroutine(PrepareVideo(0f));
		}
	}

	public void InterstitialAdClickedEvent() {
		AnalyticHelper.fullads(Click_Show.click);
	}

	public void RewardedVideoClickedEvent() {
		AnalyticHelper.videoads(Click_Show.click, rewardType);
	}

	public void InterstitialAdLoadFailedEvent(string error) {
		isCaching = false;
		AnalyticHelper.fullads(Click_Show.loadfailed);
	}

	public void CleanOverlay() {
		isInterstitialAdShow = false;
		SceneFader.instance.HideOverlay();
	}

	public void ToggleGameActivities(bool isPause = true) {
		if(isPause == true) {
			SceneFader.instance.ShowOverlay(false, true);
			// Also used for rewarded videos, so isInterstitialAdShow is true while any full-screen
			// ad is up.
			isInterstitialAdShow = true;
		}
		else {
			isInterstitialAdShow = false;
			SceneFader.instance.HideOverlay();
		}
	}

	public void InterstitialAdClosedEvent() {
		// Uses the interstitial delay: closed at Time.time 100 with Ad_DelayBetweenFS 60 gives
		// nextAdsTime 160. The next interstitial is then preloaded.
		SetNextAdsTime(1);
		ToggleGameActivities(false);
		StartCoroutine(PrepareVideo(0f));
	}
	public void CheckCompleteAdRewarded() {
		rewardCompleteStep++;
		// Steps come from RewardedVideoAdRewardedEvent and RewardedVideoAdClosedEvent in either
		// order. A close without a reward leaves the count at 1 and grants nothing.
		if(rewardCompleteStep >= 2) {
			// Set Next Ads Time
			SetNextAdsTime(2);
			AnalyticHelper.videoads(Click_Show.finish, rewardType);
			switch(rewardType) {
				// For the unlock types, an open FreeVideo screen takes precedence. Otherwise the
				// matching list, the song source or the game-over screen receives the reward.
				case VIDEOREWARD.UNLOCKBALL: 
					if(FreeVideo.instance != null) {
						FreeVideo.instance.CompletedVideoAds();
					}
					else if(BallList.instance != null) {
						BallList.instance.UnlockBall();
					}
				break;
				case VIDEOREWARD.UNLOCKTHEME:
					if(FreeVideo.instance != null) {
						FreeVideo.instance.CompletedVideoAds();
					}
					else if(ThemeList.instance != null) {
						ThemeList.instance.UnlockTheme();
					}
				break;
				case VIDEOREWARD.UNLOCKSONG:
					if(FreeVideo.instance != null) {
						FreeVideo.instance.CompletedVideoAds();
					}
					else if(source != null) {
						SongList.instance.OpenSong(source);
					}
					else if(UIController.ui != null) {
						UIController.ui.gameover.GetComponent<GameCompletedUI>().UnlockedVideo();
					}
				break;
				case VIDEOREWARD.CONTINUE:
					if(GameController.c != null) {
						GameController.c.GameContinue(SONG_PLAY_COST.RewardVideo);
						UIController.ui.continueui.SetActive(false);
					}
				break;
				case VIDEOREWARD.GETDIAMOND:
					TopBar.instance.UpdateDiamond(RemoteCfg.GetInt(RemoteCfg.Key.Diamond_Video_1st), Income_Type.VIDEO);
				break;
				case VIDEOREWARD.UPLOADSONG:
					SongList.instance.PrepareShowFileSelector(0f);
				break;
				case VIDEOREWARD.X2DIAMOND:
					if(UIController.ui != null) {
						UIController.ui.gameover.GetComponent<GameCompletedUI>().X2DiamondFinish();
					}
				break;
			}
		}
	}

	public void RewardedVideoAdSkipped() {
		Util.ShowMessage("Rewared video was skipped!");
		adn.cacheAdVideo();
		if(UIController.ui != null) {
			if(UIController.ui.continueui.activeSelf == true) {
				UIController.ui.continueui.GetComponent<ContinueUI>().Cancel();
			}
		}
	}

	public void RewardedVideoAdRewardedEvent() {
		CheckCompleteAdRewarded();
	}

	public void RewardedVideoAdClosedEvent() {
		ToggleGameActivities(false);
		adn.cacheAdVideo();
		CheckCompleteAdRewarded();
	}

	/// <summary>
	/// A failed show restores the game and caches a new video but leaves the step count, so no
	/// reward follows.
	/// </summary>
	public void RewardedVideoAdShowFailedEvent(string error) {
		AnalyticHelper.videoads(Click_Show.showfailed, rewardType);
		ToggleGameActivities(false);
		adn.cacheAdVideo();
	}

	public void RewardedVideoAdEndedEvent() {
	}

	float nextAdsTime = 0;
	
	public void SetNextAdsTime(int opt) {
		// Any ad resets the game counter to 1. opt picks the remote delay added to the current
		// time; every value other than 0 and 1 uses the rewarded-video delay.
		nextGameCount = 1;
		
		if(opt == 0) { // First FS has been shown
			nextAdsTime = Time.time + RemoteCfg.GetInt(RemoteCfg.Key.Ad_DelayBeforeFirstFS);
		}
		else if(opt == 1) { // 1 FS has been shown
			nextAdsTime = Time.time + RemoteCfg.GetInt(RemoteCfg.Key.Ad_DelayBetweenFS);
		}
		else { // 1 Reward video has been shown
			nextAdsTime = Time.time + RemoteCfg.GetInt(RemoteCfg.Key.Ad_DelayBetweenRVAndFS);
		}
	}

	public void OnApplicationPause(bool pauseStatus) {
		if(adn != null) {
			adn.appPause(pauseStatus);
		}
	}
}
