/*
 * One instance survives scene loads and later copies destroy themselves. It numbers sessions in
 * PlayerPrefs and counts unscaled session seconds, handing only the unsaved part to UserProperties
 * on pause or quit. It also tracks the current screen and popup. Its static helpers log Firebase
 * events and, where a counter exists, bump it through Count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;

public class AnalyticHelper : MonoBehaviour
{
  public static AnalyticHelper instance;

  [HideInInspector] public int sessionID;
  [HideInInspector] public int sessionDuration;

  private UserProperties userProperties;
  private float sessionTime;
  private int savedDuration;
  private string currentLocation = string.Empty;
  private string screenLocation = string.Empty;

  void Awake()
  {
    if (instance == null)
    {
      instance = this;
      DontDestroyOnLoad(gameObject);
      // The stored session number grows by one each launch: a stored 4 becomes 5 and is written
      // back, and the first launch gets 1.
      sessionID = PlayerPrefs.GetInt(ANALYTIC_STRING.Session_ID, 0) + 1;
      PlayerPrefs.SetInt(ANALYTIC_STRING.Session_ID, sessionID);
      userProperties = UserProperties.Load();
    }
    else if (instance != null)
    {
      Destroy(gameObject);
    }
  }

  void Start()
  {
    userProperties.InitProperties();
    // RemoteFilesData.instance must already exist when Start runs.
    RemoteFilesData.instance.onSongListLoaded += userProperties.Update_song_buy;
  }

  void Update()
  {
    // Unscaled time keeps counting while the time scale is 0.
    sessionTime += Time.unscaledDeltaTime;
    sessionDuration = (int)sessionTime;
  }

  void OnApplicationPause(bool paused)
  {
    if (paused)
    {
      Save();
    }
  }

  void OnApplicationQuit()
  {
    Save();
  }

  void Save()
  {
    // Only the seconds since the last save are added: 130 now with 100 saved adds 30, so repeated
    // saves never count a second twice.
    userProperties.Update_total_time(sessionDuration - savedDuration);
    savedDuration = sessionDuration;
    userProperties.Save();
  }

  public void SetCurrentLocation(LOCATION_NAME location, bool isPopup = false)
  {
    // Opening a popup over a screen changes currentLocation but keeps screenLocation, and closing
    // the popup restores that screen.
    if (location == LOCATION_NAME.POPUP_CLOSE)
    {
      currentLocation = screenLocation;
    }
    else
    {
      currentLocation = location.ToString();
      if (!isPopup)
      {
        screenLocation = currentLocation;
      }
    }
    userProperties.Update_Screen(currentLocation);
  }

  public string GetCurrentLocation()
  {
    return currentLocation;
  }

  public void IncreasePlayDuration(int seconds)
  {
    userProperties.Update_play_time(seconds);
  }

  static void Count(Action<UserProperties> update)
  {
    // Before an instance exists, events are only logged and nothing is counted.
    if (instance != null)
    {
      update(instance.userProperties);
    }
  }

  static Parameter Param(string name, object value)
  {
    // Only int and float stay numeric; every other value, even a double or long, is sent as text,
    // and a null becomes an empty string.
    if (value is int)
      return new Parameter(name, (int)value);
    if (value is float)
      return new Parameter(name, (float)value);
    return new Parameter(name, Convert.ToString(value));
  }

  public static void SetUserProperty(string name, string value)
  {
    FirebaseAnalytics.SetUserProperty(name, value);
  }

  public static void FireString(string eventName)
  {
    FirebaseAnalytics.LogEvent(eventName);
  }

  public static void FireEvent(FIRE_EVENT fireEvent, Dictionary<string, object> parameters = null)
  {
    List<Parameter> list = new List<Parameter>();
    if (parameters != null)
    {
      foreach (KeyValuePair<string, object> pair in parameters)
        list.Add(Param(pair.Key, pair.Value));
    }
    FirebaseAnalytics.LogEvent(fireEvent.ToString(), list.ToArray());
  }

  public static void button_click(FIRE_EVENT button)
  {
    FirebaseAnalytics.LogEvent("button_click", Param("button", button.ToString()));
  }

  public static void videoads(Click_Show status, VIDEOREWARD placement)
  {
    FirebaseAnalytics.LogEvent("videoads_" + status, Param("placement", placement.ToString()));
    // The event name is videoads_ plus the status, such as videoads_click. Any status without a
    // counter is only logged.
    if (status == Click_Show.click) Count(p => p.Update_videoads_click());
    else if (status == Click_Show.show) Count(p => p.Update_videoads_show());
    else if (status == Click_Show.finish) Count(p => p.Update_videoads_finish());
  }

  public static void fullads(Click_Show status)
  {
    FirebaseAnalytics.LogEvent("fullads_" + status);
    if (status == Click_Show.click) Count(p => p.Update_fullads_click());
    else if (status == Click_Show.show) Count(p => p.Update_fullads_show());
    else if (status == Click_Show.finish) Count(p => p.Update_fullads_finish());
  }

  public static void bannerads(Click_Show status)
  {
    FirebaseAnalytics.LogEvent("bannerads_" + status);
    if (status == Click_Show.click) Count(p => p.Update_bannerads_click());
    else if (status == Click_Show.show) Count(p => p.Update_bannerads_show());
  }

  public static void Song(SONG_STATUS status, Item song, float progress, int score, float playDuration, int diamonds, string stage = null)
  {
    List<Parameter> list = new List<Parameter>
    {
      Param("song_name", song.name),
      Param("progress", progress),
      Param("score", score),
      Param("play_duration", playDuration),
      Param("diamonds", diamonds)
    };
    // The stage parameter is added only when one is given.
    if (stage != null)
      list.Add(Param("stage", stage));
    FirebaseAnalytics.LogEvent(status.ToString(), list.ToArray());
    if (status == SONG_STATUS.song_start) Count(p => p.Update_song_start());
    else if (status == SONG_STATUS.song_result) Count(p => p.Update_song_end());
  }

  public static void Tutorial(string step)
  {
    FirebaseAnalytics.LogEvent(step);
  }

  public static void Item_Buy(Buy_Type type, string name, float price)
  {
    FirebaseAnalytics.LogEvent("item_buy", Param("type", type.ToString()), Param("name", name), Param("price", price));
    if (type == Buy_Type.SONG) Count(p => p.Update_song_buy());
  }

  public static void Item_Usage(Buy_Type type, string name)
  {
    FirebaseAnalytics.LogEvent("item_usage", Param("type", type.ToString()), Param("name", name));
  }

  public static void ChangeBall(int ball)
  {
    FirebaseAnalytics.LogEvent(FIRE_EVENT.Change_Ball.ToString(), Param("ball", ball));
  }

  public static void LevelUp()
  {
    // The level is read from CoreData at call time.
    FirebaseAnalytics.LogEvent("level_up", Param("level", CoreData.GetGameLevel()));
    Count(p => p.Update_lvl());
  }

  public static void FacebookLogin(LOGIN_TYPE type)
  {
    FirebaseAnalytics.LogEvent(FIRE_EVENT.Facebook_Login.ToString(), Param("type", type.ToString()));
  }

  public static void DownloadFailed(string url, string error, int retry)
  {
    FirebaseAnalytics.LogEvent("download_failed", Param("url", url), Param("error", error), Param("retry", retry));
  }

  public static void LocalSongAdd(int buttonType)
  {
    FirebaseAnalytics.LogEvent(FIRE_EVENT.LocalSong_Add.ToString(), Param("type", buttonType));
  }

  public static void Rank_View(FIRE_EVENT rank, string boardID)
  {
    FirebaseAnalytics.LogEvent(rank.ToString(), Param("board", boardID));
  }

  public static void Share(Item song)
  {
    FirebaseAnalytics.LogEvent("share", Param("song_name", song.name));
  }

  public static void Currency_Income(Income_Type type, int amount)
  {
    FirebaseAnalytics.LogEvent("currency_income", Param("type", type.ToString()), Param("amount", amount));
    // The property is set to the current diamonds plus amount, so this must be called before the
    // income is added to CoreData.
    SetUserProperty(UserProperties.KEY_cown, (CoreData.instance.GetDiamonds() + amount).ToString());
  }

  public static void IAP_Impression()
  {
    FirebaseAnalytics.LogEvent("iap_impression");
  }

  public static void IAP_Click(string productID)
  {
    FirebaseAnalytics.LogEvent("iap_click", Param("product_id", productID));
    // The counter rises on the click, before any purchase.
    Count(p => p.Update_iapltv());
  }

  public static void PreviewSong_Click(string songName)
  {
    FirebaseAnalytics.LogEvent(FIRE_EVENT.PreviewSong.ToString(), Param("song_name", songName));
  }
}
