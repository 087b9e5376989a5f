/*
 * Holds the loading screen until the minimum loading time has passed and remote files are ready,
 * then either starts gameplay with the current song when the intro is on or loads the Home scene.
 * When remote config sets FS option 2, it may also wait up to FS_CacheAdTime seconds for an
 * interstitial to become available. If loading runs past 7 seconds without moving on, remote
 * config loading is ended.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScript : MonoBehaviour
{
    public float loadingTime = 3.0f;
    /// <summary>
    /// Set once gameplay has been requested so the intro branch runs only once.
    /// </summary>
    private bool moved;
    private float cacheAdTime;
    private float startWaitTime;

    private AsyncOperation async;

    private void Start()
    {
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.LOADING_GAME);
        startWaitTime = Time.time;
        if (!Configuration.IntroIsOn())
        {
            // Normal Start
        }
        else
        {
            // Start Game from App Open.
            Configuration.instance.showFacebookLogin = false;
            // Along with hiding the Facebook login, an intro start turns on the tutorial and
            // disables endless mode.
            Configuration.instance.isTutorial = true;
            Configuration.instance.allowEndless = false;
        }
    }

    private void Update()
    {
        if (!Configuration.instance.gameloaded)
        {
            // The ad wait clock starts once, on the first frame remote config is loaded with
            // option 2; 0 means not yet started.
            if (RemoteCfg.loaded && RemoteCfg.GetInt(RemoteCfg.Key.FS_Option) == 2 && Mathf.Approximately(cacheAdTime, 0))
            {
                cacheAdTime = Time.time;
            }
            // Returns early while inside the ad window with no interstitial ready; with a 2 s
            // window the wait ends 2 s after cacheAdTime even without an ad.
            if (cacheAdTime > 0 && Time.time - cacheAdTime < RemoteCfg.GetFloat(RemoteCfg.Key.FS_CacheAdTime) && !AdsManager.instance.adn.isInterstitialVideoAvailable())
            {
                return;
            }

            if (Time.time - startWaitTime > loadingTime && RemoteFilesData.instance.IsReady() && !moved)
            {
                // Load Banner instance
                AdsManager.instance.LoadBanner();
                if (Configuration.IntroIsOn())
                {
                    // Start Game
                    moved = true;
                    var path = CoreData.instance.GetCurrentSong().path;
                    // Go to game play
                    Configuration.instance.GameLoaded(true);
                    Util.GoToGamePlay(path);
                }
                else
                {
                    // Go Home
                    Configuration.instance.GameLoaded(false);
                    ShowHome();
                }
            }
            else if (Time.time - startWaitTime > 7)
            {
                // Failed cache.
                RemoteCfg.instance.EndLoad();
            }
        }
    }

    private void ShowHome()
    {
        async = SceneManager.LoadSceneAsync("Home");
        async.allowSceneActivation = false;
        // Fade-in is turned off for the transition into Home.
        SceneFader.instance.allowFadeIn = false;
        async.allowSceneActivation = true;        
    }
}
