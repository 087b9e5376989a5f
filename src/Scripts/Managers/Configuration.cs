/*
 * One object that survives scene loads keeps the game's settings, and later copies are destroyed.
 * Awake fills the flags once: some come from PlayerPrefs and the rest are fixed. The other methods
 * read or write PlayerPrefs directly, using a default when a key is missing. Only AddNoAds calls
 * PlayerPrefs.Save, so the other setters rely on the engine's own saving.
 */
using System;
using UnityEngine;

public class Configuration : MonoBehaviour
{
  public enum FreeGifts { SHOW, CLOSE }

  public static Configuration instance;

  [HideInInspector] public bool isSuperpowered;
  [HideInInspector] public bool isDebug;
  [HideInInspector] public bool isTutorial;
  [HideInInspector] public bool isNoAds;
  [HideInInspector] public bool isAutoPlay;
  [HideInInspector] public bool allowEndless;
  [HideInInspector] public bool showFacebookLogin;
  [HideInInspector] public bool gameloaded;
  [HideInInspector] public FreeGifts showFreeGifts;
  public AnimationCurve defaultCurve;

  void Awake()
  {
    if (instance == null)
    {
      instance = this;
      DontDestroyOnLoad(gameObject);
      InitSettings();
    }
    else if (instance != null)
    {
      Destroy(gameObject);
    }
  }

  public void InitSettings()
  {
    // This flag can be true only on Android, where it is on unless the IsSuperpowered key holds a
    // value other than 1.
    isSuperpowered = Application.platform == RuntimePlatform.Android && PlayerPrefs.GetInt("IsSuperpowered", 1) == 1;
    isDebug = PlayerPrefs.GetInt("IsDebug", 0) == 1;
    isAutoPlay = PlayerPrefs.GetInt("isAutoPlay", 0) == 1;
    isNoAds = PlayerPrefs.GetInt("noads", 0) == 1;
    // These four are fixed every time and are not read from PlayerPrefs.
    isTutorial = false;
    allowEndless = true;
    showFacebookLogin = true;
    showFreeGifts = FreeGifts.SHOW;
  }

  /// <summary>
  /// Writing intro 0 makes IntroIsOn return false from then on, since that method defaults to 1
  /// only when the key is missing.
  /// </summary>
  public void GameLoaded(bool intro)
  {
    gameloaded = true;
    if (intro)
    {
      PlayerPrefs.SetInt("intro", 0);
    }
  }

  public bool MusicIsOn()
  {
    return PlayerPrefs.GetInt("music", 1) == 1;
  }

  public bool SoundIsOn()
  {
    return PlayerPrefs.GetInt("sound", 1) == 1;
  }

  public void SetMusicOn()
  {
    PlayerPrefs.SetInt("music", 1);
  }

  public void SetMusicOff()
  {
    PlayerPrefs.SetInt("music", 0);
  }

  public void SetSoundOn()
  {
    PlayerPrefs.SetInt("sound", 1);
  }

  public void SetSoundOff()
  {
    PlayerPrefs.SetInt("sound", 0);
  }

  /// <summary>
  /// The banner is hidden only if AdsManager exists, but the flag and the saved key are set either
  /// way. The save runs at once so the purchase persists.
  /// </summary>
  public void AddNoAds()
  {
    if (AdsManager.instance != null)
    {
      AdsManager.instance.HideBanner();
    }
    isNoAds = true;
    PlayerPrefs.SetInt("noads", 1);
    PlayerPrefs.Save();
  }

  public static bool isAdmin()
  {
    return PlayerPrefs.GetInt("IsAdmin", 0) == 1;
  }

  public static bool IntroIsOn()
  {
    return PlayerPrefs.GetInt("intro", 1) == 1;
  }

  public static bool FreeAddSongIsOn()
  {
    return PlayerPrefs.GetInt("free_add_song", 1) == 1;
  }

  public static void SetFreeAddSongOff()
  {
    PlayerPrefs.SetInt("free_add_song", 0);
  }

  public static string GetLanguageID()
  {
    return PlayerPrefs.GetString("language", string.Empty);
  }

  public static void SetLanguageID(string id)
  {
    PlayerPrefs.SetString("language", id);
  }

  public static string GetLanguageVersion()
  {
    // If a version was never stored, the local versions from RemoteCfg are returned.
    return PlayerPrefs.GetString("language_version", RemoteCfg.LanguageVersion_Local);
  }

  public static void SetLanguageVersion(string version)
  {
    PlayerPrefs.SetString("language_version", version);
  }

  public static string GetDataVersion()
  {
    return PlayerPrefs.GetString("data_version", RemoteCfg.DataVersion_Local);
  }

  public static string GetGiftTime(string key)
  {
    return DateOrDue(PlayerPrefs.GetString(key, string.Empty));
  }

  public static void SetGiftTime(string key, string time)
  {
    PlayerPrefs.SetString(key, time);
  }

  public static int GetDailyGiftNumber()
  {
    // Returns -1 when no daily gift was ever recorded.
    return PlayerPrefs.GetInt("dailygift_number", -1);
  }

  public static string GetDailyGiftDate()
  {
    return DateOrDue(PlayerPrefs.GetString("dailygift_date", string.Empty));
  }

  public static void SetDailyGift(int number, string date)
  {
    PlayerPrefs.SetInt("dailygift_number", number);
    PlayerPrefs.SetString("dailygift_date", date);
  }

  // A gift never claimed counts as claimed a day ago: it is due now.
  static string DateOrDue(string date)
  {
    // The fallback date is written with the current culture's default DateTime format, so whoever
    // parses it must read that same format.
    return string.IsNullOrEmpty(date) ? DateTime.Now.AddDays(-1).ToString() : date;
  }
}
