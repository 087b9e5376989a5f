/*
 * Plays game music through one of two backends, chosen at each call by
 * Configuration.instance.isSuperpowered: Unity's AudioSource on this object, or static methods of
 * a Java MusicPlay class reached over JNI. Awake keeps a single persistent instance, builds the
 * Java bridge and adds the AudioSource, so both exist before any load or play call. The native
 * side works in milliseconds, which are converted here to seconds. SmoothPause and SmoothPlay fade
 * the volume through one shared coroutine slot. The application pause and quit hooks forward
 * lifecycle events to the native player.
 */
using UnityEngine;
using System.Collections;

public class SuperpoweredSDK : MonoBehaviour {
	public static SuperpoweredSDK instance;

	private float currentPosition;
	private AudioSource audioSource;
	private AndroidJavaClass  unityPlayer;
	private AndroidJavaObject activity;
	private AndroidJavaObject context;
	private AndroidJavaClass musicPlay;
	private const float VOLUME = 1f;
	/// <summary>
	/// Track length in seconds; LoadMusic resets it to 0 and only UpdateMusicLength fills it.
	/// </summary>
	[HideInInspector]public float musicLength;
	/// <summary>
	/// Last volume passed to SetVolume. Fades start from this value because the volume is never
	/// read back from either backend.
	/// </summary>
	private float currVolume = VOLUME;
	/// <summary>
	/// Load flag for the AudioSource backend, set by AudioClipLoadMusic or SetReady.
	/// </summary>
	private bool isReady = false;
	private Coroutine coroutine;
	/// <summary>
	/// Remembers whether music was playing when the app went to the background, so resuming
	/// restarts it only in that case.
	/// </summary>
	public bool isPlayingWhenPause = false;

	/// <summary>
	/// Reads Android's Build.VERSION.SDK_INT through JNI; the using block disposes the Java class
	/// reference.
	/// </summary>
	public static int GetAndroiSDKInt ()
	{
		using (var version = new AndroidJavaClass ("android.os.Build$VERSION"))
		{
			return version.GetStatic<int> ("SDK_INT");
		}
	}

	public static bool CheckUsingAudioSource()
	{
		return false;
	}

	void Awake ()
	{
		// Keeps the first instance across scene loads and destroys the object of any later
		// duplicate.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (this.gameObject);
			InitInstance ();
		} else if (instance != null) {
			Destroy (this.gameObject);
		}
	}

	private void InitInstance()
	{
		unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
		musicPlay = new AndroidJavaClass ("com.minonia.superpowered.MusicPlay");
		musicPlay.CallStatic<string> ("SetContext", activity);
		
		musicPlay.CallStatic<string> ("InitAudio");

		gameObject.AddComponent<AudioSource> ();
		audioSource = gameObject.GetComponent<AudioSource> ();
		// The AudioSource does not start by itself; playback waits for PlayMusic or SetPosition.
		audioSource.playOnAwake = false;
	}

	/// <summary>
	/// isPlayAfterLoad is passed only to the native side. In AudioSource mode, loading runs as a
	/// coroutine, and IsReady turns true once the clip has loaded.
	/// </summary>
	public void LoadMusic(string path, bool isPlayAfterLoad = false, bool isLoop = false)
	{
		isReady = false;
		musicLength = 0;

		if (Configuration.instance.isSuperpowered == false) {
			audioSource.loop = isLoop;
			StartCoroutine(AudioClipLoadMusic(path));
		} else {
			musicPlay.CallStatic<string> ("onSuperpoweredLoadMusic", new object[] { path, isPlayAfterLoad, isLoop });
		}
	}

	public void RemoveMusic(string path)
	{

	}

	private void SetReady(string ready)
	{
		if (ready == "1")
			isReady = true;
		else
			isReady = false;
	}

	public float[] GetBPM(string path)
	{
		string bpmStr = null;
		bpmStr = musicPlay.CallStatic<string> ("onSuperpoweredGetBPM", path);

		return ParseBPM (bpmStr);
	}

	public string AndroidSdCardPath()
	{
		return musicPlay.CallStatic<string> ("onSuperpoweredSDCardDir");
	}

	public string GetDeviceCountry()
	{       
		return musicPlay.CallStatic<string> ("GetDeviceCountry");
	}

    /// <summary>
    /// Parses "bpm|offsetMs" into bpm and a skip time in seconds, defaulting to 120 and 0 when the
    /// string is empty. Skip is the offset plus 0.835 of a beat, wrapped into one beat. For
    /// example, "120|100" gives a 0.5 s beat and skip 0.1 + 0.4175 = 0.5175, which wraps to 0.0175.
    /// A parse exception keeps whatever was set before it.
    /// </summary>
    public float[] ParseBPM(string bpmStr)
    {
        float bpm = 120;
		float skip = 0;
		if (!string.IsNullOrEmpty(bpmStr)){
			try{
				string[] ss = bpmStr.Split('|');
				bpm = float.Parse(ss[0], System.Globalization.CultureInfo.InvariantCulture);
				float beatTime = 60f/bpm;
				skip = float.Parse(ss[1], System.Globalization.CultureInfo.InvariantCulture)/1000f + 0.835f*beatTime;
				if (skip > beatTime)
					skip %= beatTime;
			}catch{
			}
		}
		return new float[]{ bpm,skip };
    }
		
	public void PlayMusic()
	{
		if (Configuration.instance.isSuperpowered == false) {
            audioSource.Play();
		}else
		{
			musicPlay.CallStatic<string> ("onSuperpoweredPlay");
		}
	}

	public void PauseMusic()
	{
		if (Configuration.instance.isSuperpowered == false) {
            audioSource.Pause();
		}else
		{
            musicPlay.CallStatic<string> ("onSuperpoweredPause");
		}
	}

	public void SetSpeed(float speed)
	{
		if (Configuration.instance.isSuperpowered == false) {
			// Pitch above 3 is capped for the AudioSource; the native speed is passed through
			// unchanged.
			if (speed > 3)
				speed = 3;
			audioSource.pitch = speed;
		}else
		{
			musicPlay.CallStatic<string> ("onSuperpoweredSetSpeed", speed);
		}
	}

	public void UpdateMusicLength()
	{
		if (Configuration.instance.isSuperpowered == false) {
			musicLength = audioSource.clip.length;
		}else
		{
			musicLength = (float)musicPlay.CallStatic<int> ("onSuperpoweredGetCurrentLength") / 1000f;
		}
	}

	public void SetPosition(float position, bool andStop = false)
	{
		if (Configuration.instance.isSuperpowered == false) {
            audioSource.time = position;

			if (andStop)
                audioSource.Pause();
			else
                audioSource.Play();
		}else
		{
			musicPlay.CallStatic<string> ("onSuperpoweredSetPosition", position * 1000f, andStop, false);
		}
	}

	public float GetPosition()
	{
		float position = 0;
		if (Configuration.instance.isSuperpowered == false) {
			position = audioSource.time;
		}else
		{
			position = musicPlay.CallStatic<float> ("onSuperpoweredGetPosition") / 1000f;
		}
		return position;
	}

	public float GetVolume()
	{
		return currVolume;
	}

	public void SetVolume(float volume)
	{
		if (Configuration.instance.isSuperpowered == false) {
			audioSource.volume = volume;
		}else
		{
			musicPlay.CallStatic<string> ("onSuperpoweredSetVolume", volume);
		}
		currVolume = volume;
	}

	public bool IsPlaying()
	{
		if (Configuration.instance.isSuperpowered == false) {
			return audioSource.isPlaying;
		}else
		{
			return musicPlay.CallStatic<bool> ("onSuperpoweredIsPlaying");
		}
	}

	public bool IsReady()
	{
		if (Configuration.instance.isSuperpowered == false) {
			return isReady;
		}else
		{
			// A native load result of 0 or 2 counts as ready, while IsFinished accepts only 2. In
			// AudioSource mode, both methods return the same flag.
			int result = 100;
			result = musicPlay.CallStatic<int> ("onSuperpoweredLoadMusicResult");
			return result == 0 || result == 2;
		}
	}

	public bool IsFinished()
	{
		if (Configuration.instance.isSuperpowered == false) {
			return isReady;
		}else
		{
			int result = 100;
			result = musicPlay.CallStatic<int> ("onSuperpoweredLoadMusicResult");
			return result == 2;
		}
	}

	public void SmoothPause(float sec, bool resetPosition=true)
	{
		// Stops any running fade first, so two fades never set the volume at once.
		if (coroutine != null)
			StopCoroutine (coroutine);
		coroutine = StartCoroutine(_SmoothPause (sec, resetPosition));
	}

	public void SmoothPlay(float sec, float vol)
	{
		if (coroutine != null)
			StopCoroutine (coroutine);
		coroutine = StartCoroutine(_SmoothPlay (sec, vol));
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Only the native backend is paused and resumed here.
		if (musicPlay != null && Configuration.instance.isSuperpowered) {
			if (pauseStatus == true) {
				isPlayingWhenPause = IsPlaying ();
				musicPlay.CallStatic<string> ("onSuperpoweredPause");
				musicPlay.CallStatic<string> ("onSuperpoweredBackground");
			} else {
				musicPlay.CallStatic<string> ("onSuperpoweredForeground");
				if (isPlayingWhenPause) {
					musicPlay.CallStatic<string> ("onSuperpoweredPlay");
				}
			}
		}
	}

	void OnApplicationQuit()
	{
		if (Configuration.instance.isSuperpowered) {
			musicPlay.CallStatic<string> ("onSuperpoweredDestroy");
		}
	}

	IEnumerator AudioClipLoadMusic(string path)
	{
		path = "file://" + path;
		WWW www = new WWW (path);
		yield return www;
		// A WWW error, or a clip that has not fully loaded, leaves the player not ready.
		if (www.error != null)
			isReady = false;
		else
		{
			AudioClip clip = www.GetAudioClip();
			if (clip.loadState == AudioDataLoadState.Loaded) {
				audioSource.clip = clip;
				isReady = true;
			}else
				isReady = false;
		}
	}

	IEnumerator _SmoothPause (float timer, bool resetPosition = true)
	{
		float orignial = GetVolume ();
		float destination = 0;
		// Fades using unscaled time, so the fade still runs when Time.timeScale is 0; a 0.5 s fade
		// at 60 fps takes about 30 frames. A timer of 0 skips straight to pausing.
		if (timer > 0) {
			float t = 0;
			while (t < 1) {
				t += Time.unscaledDeltaTime / timer;
				SetVolume (Mathf.Lerp (orignial, destination, t));
				yield return null;
			}
		}
		PauseMusic ();
		SetVolume(destination);
		if (resetPosition)
			instance.SetPosition (0);
	}

	IEnumerator _SmoothPlay (float timer, float destination)
	{
		PlayMusic ();
		// Playback starts muted; if music is turned off, it stays at volume 0 and the coroutine
		// ends.
		SetVolume (0);
		if (Configuration.instance.MusicIsOn() == false)
			yield break;

		float orignial = 0;
		if (timer > 0 && destination > 0) {
			float t = 0;
			while (t < 1) {
				t += Time.unscaledDeltaTime / timer;
				SetVolume (Mathf.Lerp (orignial, destination, t));
				yield return null;
			}
		}
		SetVolume(destination);
	}

	public static string GetStreamingPath()
	{
		string path = Application.streamingAssetsPath + "/";
		path = "jar:file://" + Application.dataPath + "!/assets/";
		return path;
	}

	public static string GetPersistentPath()
	{
		// Persistent data folder with a trailing slash.
		string path = Application.persistentDataPath + "/";
		path = Application.persistentDataPath + "/";
		return path;
	}
}
