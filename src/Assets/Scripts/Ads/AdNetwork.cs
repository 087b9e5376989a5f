/*
 * Base component for an ad provider, with no-op defaults so a subclass overrides only what it
 * supports. Both availability checks default to true, and bannerStatus starts as LOADING until a
 * subclass changes it.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AdNetwork : MonoBehaviour {
	[HideInInspector]
	public BANNER_STATUS bannerStatus = BANNER_STATUS.LOADING;

	public enum BANNER_STATUS {LOADING, LOADED, SHOWED, HIDE, FAILED};

	public virtual void init() {}
	public virtual void setSegment(Dictionary<string, string> customParams){}

	/************* RewardedVideo API *************/
	public virtual bool isAdVideoAvailable(){ return true;}
	public virtual void cacheAdVideo(){}
	public virtual void showAdVideo(){}

	/************* Interstitial Video API *************/
	public virtual bool isInterstitialVideoAvailable() { return true; }
	public virtual void cacheInterstitialVideo (){}
	public virtual void showInterstitialVideo(){}

	public virtual void loadBanner(){}
	public virtual void showBanner(){}
	public virtual void hideBanner(){}
	public virtual void appPause(bool pauseStatus){}
}
