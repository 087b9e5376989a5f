/*
 * Plays two kinds of music. The ground track is loaded and played through SuperpoweredSDK from a
 * saved position. Song previews are downloaded with WWW and looped on audioSource with volume
 * fades. The static songID and time persist across instances, so a position saved by StopMusic is
 * where a later PlayMusic or ResumeMusic restarts. isLoading blocks a second PlayMusic during a
 * load, and waitingStop makes a new preview wait until a fade-out already in progress has stopped
 * the source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroundMusic : MonoBehaviour {
    static string songID = string.Empty;
    static float time = 0;

    bool isLoading = false;
    Coroutine coroutine;

    public AudioSource audioSource;
    bool waitingStop = false;

    IEnumerator LoadMp3Data() {
        if (!RemoteFilesData.instance.IsLocalSong(songID))
        {
            // A remote song is played only when IsNewData is false. It then waits for
            // RemoteFilesData to report READY and loads the cached local file; otherwise the
            // coroutine ends without playing anything.
            if (!RemoteFilesData.instance.IsNewData(songID))
            {
                isLoading = true;
                while (RemoteFilesData.instance.currentFileStatus != FILE_DATA_STATUS.READY) {
                    yield return null;
                }

                SuperpoweredSDK.instance.LoadMusic(RemoteFilesData.LocalPath(songID), false, true);
                while (!SuperpoweredSDK.instance.IsReady()) {
                    yield return null;
                }
                SuperpoweredSDK.instance.SetPosition(time, false);
                SuperpoweredSDK.instance.SetSpeed(1f);
                SuperpoweredSDK.instance.SmoothPlay(0.5f, 0.4f);
                isLoading = false;
            }
        } else {
            isLoading = true;
            SuperpoweredSDK.instance.LoadMusic(songID, false, true);
            while (!SuperpoweredSDK.instance.IsReady()) {
                yield return null;
            }
            SuperpoweredSDK.instance.SetPosition(time, false);
            SuperpoweredSDK.instance.SetSpeed(1f);
            SuperpoweredSDK.instance.SmoothPlay(0.5f, 0.4f);
            isLoading = false;
        }
    }

    public void PlayMusic()
    {
        if (Configuration.instance.MusicIsOn() && !isLoading)
        {
            Item item = CoreData.instance.GetCurrentSong();
            // A different song starts from zero; the same song resumes at the saved time.
            if (songID != item.path)
            {
                time = 0f;
                songID = item.path;
            }
            coroutine = StartCoroutine(LoadMp3Data());
        }
    }

    public void ResumeMusic() {
        SuperpoweredSDK.instance.SetPosition(time, false);
        SuperpoweredSDK.instance.SetSpeed(1f);
        SuperpoweredSDK.instance.SmoothPlay(0.5f, 0.4f);
    }

    public void StopMusic(bool replayGround = false) {
        if (coroutine != null)
            StopCoroutine(coroutine);
        // Cleared here because stopping the coroutine mid-load skips the line that resets it,
        // which would otherwise block PlayMusic for good.
        isLoading = false;

        if (SuperpoweredSDK.instance.IsPlaying()) {
            time = SuperpoweredSDK.instance.GetPosition();
            SuperpoweredSDK.instance.SmoothPause(0.3f, true);
        }

        if (audioSource.isPlaying) {
            StartCoroutine(SmoothPauseAudioSource());
        }

        if (replayGround) {
            ResumeMusic();
        }
    }

    public void PlayMusicOnline(string songName) {
        AnalyticHelper.PreviewSong_Click(songName);

        StopMusic();
        if (coroutine != null)
            StopCoroutine(coroutine);

        if (RemoteFilesData.instance.IsLocalSong(songName))
            coroutine = StartCoroutine(ReadyToPlay("file://"+songName));
        else
            coroutine = StartCoroutine(ReadyToPlay(RemoteFilesData.RemotePath("Preview/" + songName)));
    }

    IEnumerator ReadyToPlay(string url) {
        if (SongItem.loadingImg != null) {
            SongItem.loadingImg.SetActive(true);
        }
        WWW www = new WWW(url);

        yield return www;

        // Every exit path hides the loading image, and the request is disposed at the end.
        if (www.error == null) {
            AudioClip clip = www.GetAudioClip(false, false);
            // Only a fully loaded clip is played; a failed or partial decode just hides the
            // loading image.
            if (clip != null && clip.loadState == AudioDataLoadState.Loaded) {
                audioSource.clip = clip;

                if (SongItem.loadingImg != null) {
                    SongItem.loadingImg.SetActive(false);
                }

                coroutine = StartCoroutine(SmoothPlayAudioSource());
            }
            else {
                if (SongItem.loadingImg != null) {
                    SongItem.loadingImg.SetActive(false);
                }
            }
        }
        else {
            Debug.Log(www.url + ":" + www.error);
            if (SongItem.loadingImg != null) {
                SongItem.loadingImg.SetActive(false);
            }
        }
        www.Dispose();
    }

    IEnumerator SmoothPlayAudioSource(float timer = 1f) {
        while (waitingStop) {
            yield return null;
        }
        if (SongItem.loadingImg != null) {
            SongItem.loadingImg.SetActive(false);
        }
        audioSource.Play();

        float orignial = 0f;
        float destination = 1f;
        // With music switched off, the preview still plays but its volume fades to zero.
        if (!Configuration.instance.MusicIsOn()) {
            destination = 0f;
        }
        float t = 0f;
        float delta = 1f / timer;
        while (t < 1f) {
            t += delta * Time.deltaTime;
            audioSource.volume = Mathf.Lerp(orignial, destination, t);
            yield return null;
        }

        // Loops the preview. For example, a 30 s clip with timer 1 fades in over 1 s, plays 28 s
        // more, then fades out over 1 s. After 1.1 s this coroutine restarts, and it first waits
        // for the fade-out to clear waitingStop.
        yield return new WaitForSeconds(audioSource.clip.length - timer * 2f);

        StartCoroutine(SmoothPauseAudioSource());
        yield return new WaitForSeconds(timer * 1.1f);

        coroutine = StartCoroutine(SmoothPlayAudioSource());
    }

    IEnumerator SmoothPauseAudioSource(float timer = 1f) {
        // A second fade-out while one is running is ignored, so only one coroutine owns the volume
        // ramp.
        if (waitingStop)
            yield break;

        waitingStop = true;

        {
            // Fades from the current volume rather than from 1, so a preview stopped mid fade-in
            // ramps down from where it was.
            float orignial = audioSource.volume;
            float destination = 0f;
            float t = 0f;
            float delta = 1f / timer;
            while (t < 1f) {
                t += delta * Time.deltaTime;
                audioSource.volume = Mathf.Lerp(orignial, destination, t);
                yield return null;
            }
        }

        audioSource.Stop();

        waitingStop = false;
    }
}
