/*
 * Covers scene changes with a full-screen image whose alpha follows an animation curve and, when a
 * song is given, gets that song's audio ready before the next scene is allowed to show. FadeTo
 * starts FadeOut, which fades the cover in, makes sure the song file is present (downloading it
 * behind a progress bar when it is new), loads it into the music player and then lets the held
 * scene load activate. Unity's sceneLoaded event calls OnSceneLoaded, which runs FadeIn to clear
 * the cover and then shows any message queued through SetError. isAnimated is set for the length
 * of a transition so repeated FadeTo calls are dropped; OnSceneLoaded and DownloadFailed clear it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneFader : MonoBehaviour {
    /// <summary>
    /// The single fader kept across scenes; Awake sets it and removes any later copy.
    /// </summary>
    public static SceneFader instance;

    public Image img;
    public Text text;
    public AnimationCurve curve;
    public GameObject canvas;
    /// <summary>
    /// Scene load started by FadeOut and kept from activating until the song work is done; the last
    /// step of FadeOut releases it.
    /// </summary>
    AsyncOperation async;
    /// <summary>
    /// When false, the next scene load skips FadeIn once and this flag is set back to true.
    /// </summary>
    public bool allowFadeIn = true;
    [HideInInspector]
    public bool isAnimated;

    /// <summary>
    /// Curve time gained per second of scaled game time, set to 3 in Start, so a full fade takes
    /// about a third of a second.
    /// </summary>
    float tSpeed;
    /// <summary>
    /// Black with a changing alpha, written to img on every frame of a fade.
    /// </summary>
    Color tColor = new Color(0, 0, 0, 0);
    public GameObject loadingBar;
    public Image overlay;
    public Text overlayText;
    public Image loadingProgress;
    public Text percent;
    /// <summary>
    /// Queued message, shown once the next FadeIn ends and then cleared.
    /// </summary>
    string messageError;
    private float startLoadTime;
    /// <summary>
    /// Seconds allowed for each wait on the song file and on the player before the load counts as
    /// failed.
    /// </summary>
    float loadSongTime = 5f;

    /// <summary>
    /// The first fader survives scene loads; a fader placed in a later scene destroys its own
    /// GameObject so only one listens for scene loads.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else if (instance != this) {
            Destroy(gameObject);
        }
    }

    void Start() {
        SceneManager.sceneLoaded += this.OnSceneLoaded;
        tSpeed = 3;
    }

    /// <summary>
    /// With fade, the overlay starts fully transparent and cross-fades to opaque over 0.3 seconds;
    /// otherwise it appears at full alpha at once.
    /// </summary>
    public void ShowOverlay(bool fade = false, bool showText = true) {
        canvas.SetActive(true);
        overlay.gameObject.SetActive(true);
        if (fade) {
            overlay.canvasRenderer.SetAlpha(0);
            overlay.CrossFadeAlpha(1.0f, .3f, false);
        } else {
            overlay.canvasRenderer.SetAlpha(1f);
        }
        overlayText.gameObject.SetActive(showText);
    }

    public void HideOverlay() {
        canvas.SetActive(false);
        overlay.gameObject.SetActive(false);
    }

    public void SetError(string error) {
        messageError = error;
    }

    /// <summary>
    /// Clearing isAnimated here lets the new scene start its own transition.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        isAnimated = false;
        if (allowFadeIn) {
            StartCoroutine(FadeIn());
        } else {
            allowFadeIn = true;
        }
    }

    /// <summary>
    /// The banner is hidden even when the call is dropped because a transition is already running.
    /// </summary>
    public void FadeTo(string scene, string song = null) {
        AdsManager.instance.HideBanner();
        if (!isAnimated) {
            isAnimated = true;
            StartCoroutine(FadeOut(scene, song));
        }
    }

    IEnumerator FadeIn() {
        img.canvasRenderer.SetAlpha(1.0f);
        text.transform.gameObject.SetActive(false);
        loadingBar.SetActive(false);
        {
            float t = 1.0f;

            // t runs from 1 down to 0 and the curve maps it to alpha; at 60 fps with tSpeed 3, t
            // falls 0.05 a frame, so the fade lasts about 20 frames.
            while (t > 0.0f) {
                t -= tSpeed * Time.deltaTime;        //If you want to disable game time then use unscaledDeltaTime
                float a = curve.Evaluate(t);
                tColor.a = a;
                img.color = tColor;
                yield return null;
            }
            canvas.SetActive(false);
        }

        // Shown after the cover is gone so the message is not hidden behind it.
        if (messageError != null) {
            Util.ShowMessage(messageError);
            messageError = null;
        }

        AdsManager.instance.ShowBanner();
    }

    IEnumerator FadeOut(string scene, string song = null) {
        canvas.SetActive(true);
        loadingBar.SetActive(false);
        float t = 0.0f;
        bool newData = false;
        // A remote song missing from songList fails at once, before any fade starts.
        if (song != null && !RemoteFilesData.instance.IsLocalSong(song)) {
            if (!RemoteFilesData.instance.songList.ContainsKey(song)) {
                DownloadFailed(scene, song);
                yield break;
            }
            newData = RemoteFilesData.instance.IsNewData(song);
        }

        // New data skips the curve fade so the download screen can come up straight away.
        if (!newData) {
            img.canvasRenderer.SetAlpha(1);
            while (t < 1) {
                t += tSpeed * Time.deltaTime;        //If you want to disable game time then use unscaledDeltaTime
                tColor.a = curve.Evaluate(t);
                img.color = tColor;
                yield return null;
            }
        }

        // For a download, the home screen shows tips, while in gameplay the game-over panel is
        // hidden and the cover is set to partial opacity.
        if (newData) {
            AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.DOWNLOAD_SONG);
            if (HomeManager.instance != null)
                HomeManager.instance.ShowTips(2);
            else if (UIController.ui != null) {
                UIController.ui.gameover.SetActive(false);
                tColor.a = 1;
                img.color = tColor;
                img.canvasRenderer.SetAlpha(.7f);
            }
        } else {
            // Without a song the scene load starts now and waits; with a song it starts only after
            // the audio is ready.
            if (song == null) {
                async = SceneManager.LoadSceneAsync(scene);
                async.allowSceneActivation = false;
            }
            text.transform.gameObject.SetActive(true);
        }
        if (song != null) {
            if (newData) {
                RemoteFilesData.instance.PrepareRemoteData(song);
                percent.text = string.Empty;
                loadingProgress.fillAmount = 0;
				loadingBar.SetActive(true);
				// Polls the download each frame; an error fails the load unless the status is
				// NEED_UPDATE, in which case the status is forced to READY and loading goes on
				// with the file at the local path.
				while (RemoteFilesData.instance.currentFileStatus != FILE_DATA_STATUS.READY) {
					if (RemoteFilesData.instance.GetError() != null) {
						if (RemoteFilesData.instance.currentFileStatus != FILE_DATA_STATUS.NEED_UPDATE) {
							DownloadFailed(scene, song);
							yield break;
						} else {
							RemoteFilesData.instance.currentFileStatus = FILE_DATA_STATUS.READY;
							break;
						}
					}
                    UpdateProgress();
                    yield return null;
                }
            } else {
                // Known data: waits up to loadSongTime for the file status to reach READY or for
                // the song to count as local.
                startLoadTime = Time.time;
                while (RemoteFilesData.instance.currentFileStatus != FILE_DATA_STATUS.READY && !RemoteFilesData.instance.IsLocalSong(song)) {
                    if (Time.time - startLoadTime > loadSongTime) {
                        DownloadFailed(scene, song);
                        yield break;
                    }
                    yield return null;
                }
            }
            // Remote songs are loaded from their local download path, local songs by their own ID.
            if (!RemoteFilesData.instance.IsLocalSong(song))
                SuperpoweredSDK.instance.LoadMusic(RemoteFilesData.LocalPath(song), false, false);
            else SuperpoweredSDK.instance.LoadMusic(song, false, false);
            startLoadTime = Time.time;
            // If the player is not ready within loadSongTime, a downloaded file is deleted before
            // failing so a bad copy is not kept.
            while (!SuperpoweredSDK.instance.IsReady()) {
                if (Time.time - startLoadTime > loadSongTime) {
                    if (!RemoteFilesData.instance.IsLocalSong(song))
                        RemoteFilesData.DeleteLocalFile(song);
                    DownloadFailed(scene, song);
                    yield break;
                }
                yield return null;
            }
            // Only once the audio is ready are the length, current song and note data set, and the
            // scene load begins.
            SuperpoweredSDK.instance.UpdateMusicLength();
            CoreData.SetCurrentSong(song);
            RemoteFilesData.instance.LoadCurrentNoteData();
            async = SceneManager.LoadSceneAsync(scene);
        }

        // Releases whichever load is pending: the one from the song-less branch or the one just
        // started for the song.
        async.allowSceneActivation = true;
    }

    /// <summary>
    /// Hides the cover and frees isAnimated so the player can try again; remote songs get a generic
    /// download message, local ones a message naming the song.
    /// </summary>
    void DownloadFailed(string scene, string song) {
        canvas.SetActive(false);
        if (!RemoteFilesData.instance.IsLocalSong(song))
            Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("DOWNLOAD_FAILED"));
        else
            Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("CANT_LOAD_SONG") + ": " + song);
        isAnimated = false;
    }

    /// <summary>
    /// The bar only grows, so a lower reading is ignored; a progress of 0.456 shows as "46%".
    /// </summary>
    void UpdateProgress() {
        var p = RemoteFilesData.instance.GetProgress();
        if (p > loadingProgress.fillAmount) {
            loadingProgress.fillAmount = RemoteFilesData.instance.GetProgress();
            percent.text = System.Math.Round(loadingProgress.fillAmount * 100) + "%";
        }
    }
}
