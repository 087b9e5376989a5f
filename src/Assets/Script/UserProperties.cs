/*
 * Keeps per-user analytics counters, saved as JSON under the User_Properties PlayerPrefs key and
 * pushed to AnalyticHelper as string user properties. Each Update_ method either adds to a counter
 * or recomputes a live value, then sends the result under its KEY_ name. Load restores saved
 * counters, and InitProperties re-sends every property without changing the counters. Save copies
 * session data from AnalyticHelper before writing.
 */
using UnityEngine;

[System.Serializable]
public class UserProperties 
{
    /// <summary>
    /// Property names sent to AnalyticHelper. ccold, cown, screen, lvl and uid have no matching
    /// field because their values are read live when sent.
    /// </summary>
    public const string KEY_ccold = "ccold";
    public const string KEY_cown = "cown";
    public const string KEY_sown = "sown";
    public const string KEY_screen = "screen";
    public const string KEY_bannerads_click = "bannerads_click";
    public const string KEY_bannerads_show = "bannerads_show";
    public const string KEY_videoads_show = "videoads_show";
    public const string KEY_videoads_click = "videoads_click";
    public const string KEY_videoads_finish = "videoads_finish";
    public const string KEY_fullads_show = "fullads_show";
    public const string KEY_fullads_click = "fullads_click";
    public const string KEY_fullads_finish = "fullads_finish";
    public const string KEY_song_buy = "song_buy";
    public const string KEY_song_start = "song_start";
    public const string KEY_song_end = "song_end";
    public const string KEY_play_time = "play_time";
    public const string KEY_total_time = "total_time";
    public const string KEY_iapltv = "iapltv";
    public const string KEY_lvl = "lvl";
    public const string KEY_uid = "uid";
    public const string KEY_session = "session";
    public const string KEY_session_duration = "session_duration";

    /// <summary>
    /// Running totals, which survive restarts only through Save and Load.
    /// </summary>
    public int bannerads_click;
    public int bannerads_show;
    public int videoads_show;
    public int videoads_click;
    public int videoads_finish;
    public int fullads_show;
    public int fullads_click;
    public int fullads_finish;
    public int song_buy;
    public int song_start;
    public int song_end;
    public int play_time;
    public int total_time;
    public int iapltv;
    public int session;
    public int session_duration;

    /// <summary>
    /// Each new instance requests the advertising ID asynchronously and sends uid when the callback
    /// arrives. It uses the device unique identifier when the ID is empty.
    /// </summary>
    public UserProperties()
    {
        Application.RequestAdvertisingIdentifierAsync(
        (string advertisingId, bool trackingEnabled, string error) =>
        {
            string uid = advertisingId;

            if (string.IsNullOrEmpty(uid))
                uid = SystemInfo.deviceUniqueIdentifier;
            AnalyticHelper.SetUserProperty(KEY_uid, uid);
        });
    }

    /// <summary>
    /// Starts from a fresh instance and replaces it with the saved JSON when present. A missing key
    /// or a parse exception leaves the fresh counters at 0.
    /// </summary>
    public static UserProperties Load()
    {
        UserProperties prop = new UserProperties();

        string savedJson = PlayerPrefs.GetString ("User_Properties", null);
        if (string.IsNullOrEmpty(savedJson) == false) {
            try {
                prop = JsonUtility.FromJson<UserProperties> (savedJson);
            } catch {
            }
        }
        return prop;
    }

    public void Save()
    {
        // Session values are copied in first, so the saved JSON and the sent properties agree.
        session = AnalyticHelper.instance.sessionID;
        session_duration = AnalyticHelper.instance.sessionDuration;
        Debug.Log(JsonUtility.ToJson(this));
        PlayerPrefs.SetString("User_Properties", JsonUtility.ToJson(this));

        AnalyticHelper.SetUserProperty(KEY_session, session.ToString());
        AnalyticHelper.SetUserProperty(KEY_session_duration, session_duration.ToString());
    }

    public void Update_ccold()
    {
        // Sends the current diamond balance; Update_cown sends the same value under its own key.
        AnalyticHelper.SetUserProperty(KEY_ccold, CoreData.instance.GetDiamonds().ToString());
    }

    public void Update_cown()
    {
        AnalyticHelper.SetUserProperty(KEY_cown, CoreData.instance.GetDiamonds().ToString());
    }

    public void Update_Screen(string name)
    {
        AnalyticHelper.SetUserProperty(KEY_screen, name);
    }

    /// <summary>
    /// plus defaults to 1; passing 0 re-sends the total unchanged, as InitProperties does.
    /// </summary>
    public void Update_bannerads_click(int plus=1)
    {
        bannerads_click += plus;
        AnalyticHelper.SetUserProperty(KEY_bannerads_click, bannerads_click.ToString());
    }

    public void Update_bannerads_show(int plus=1)
    {
        bannerads_show += plus;
        AnalyticHelper.SetUserProperty(KEY_bannerads_show, bannerads_show.ToString());
    }

    public void Update_fullads_click(int plus=1)
    {
        fullads_click += plus;
        AnalyticHelper.SetUserProperty(KEY_fullads_click, fullads_click.ToString());
    }

    public void Update_fullads_show(int plus=1)
    {
        fullads_show += plus;
        AnalyticHelper.SetUserProperty(KEY_fullads_show, fullads_show.ToString());
    }

    public void Update_fullads_finish(int plus=1)
    {
        fullads_finish += plus;
        AnalyticHelper.SetUserProperty(KEY_fullads_finish, fullads_finish.ToString());
    }

    public void Update_videoads_click(int plus=1)
    {
        videoads_click += plus;
        AnalyticHelper.SetUserProperty(KEY_videoads_click, videoads_click.ToString());
    }

    public void Update_videoads_show(int plus=1)
    {
        videoads_show += plus;
        AnalyticHelper.SetUserProperty(KEY_videoads_show, videoads_show.ToString());
    }

    public void Update_videoads_finish(int plus=1)
    {
        videoads_finish += plus;
        AnalyticHelper.SetUserProperty(KEY_videoads_finish, videoads_finish.ToString());
    }

    public void Update_song_buy()
    {
        // Recounted from scratch as the number of songs whose type is OPEN, so repeated calls
        // don't accumulate.
        song_buy = 0;
        foreach (Item s in RemoteFilesData.instance.songList.Values)
        {
            if (CoreData.GetSongType(s.path, s.type) == SONGTYPE.OPEN)
                song_buy++;
        }
        AnalyticHelper.SetUserProperty(KEY_song_buy, song_buy.ToString());
    }

    public void Update_song_start(int plus=1)
    {
        song_start += plus;
        AnalyticHelper.SetUserProperty(KEY_song_start, song_start.ToString());
    }

    public void Update_song_end(int plus=1)
    {
        song_end += plus;
        AnalyticHelper.SetUserProperty(KEY_song_end, song_end.ToString());
    }

    /// <summary>
    /// Adds the given amount, which has no default value.
    /// </summary>
    public void Update_play_time(int amount)
    {
        play_time += amount;
        AnalyticHelper.SetUserProperty(KEY_play_time, play_time.ToString());
    }

    public void Update_total_time(int amount)
    {
        total_time += amount;
        AnalyticHelper.SetUserProperty(KEY_total_time, total_time.ToString());
    }

    public void Update_iapltv(int plus=1)
    {
        iapltv += plus;
        AnalyticHelper.SetUserProperty(KEY_iapltv, iapltv.ToString());
    }

    public void Update_lvl()
    {
        // The level comes from CoreData.GetGameLevel, not from a stored field.
        AnalyticHelper.SetUserProperty(KEY_lvl, CoreData.GetGameLevel().ToString());
    }

    /// <summary>
    /// Sends every property once. Counters get 0 so their loaded totals are published unchanged.
    /// </summary>
    public void InitProperties()
    {
        Update_ccold();
        Update_cown();
        Update_Screen(AnalyticHelper.instance.GetCurrentLocation());
        Update_bannerads_click(0);
        Update_bannerads_show(0);
        Update_videoads_show(0);
        Update_videoads_click(0);
        Update_videoads_finish(0);
        Update_fullads_show(0);
        Update_fullads_click(0);
        Update_fullads_finish(0);
        Update_song_buy();
        Update_song_start(0);
        Update_song_end(0);
        Update_play_time(0);
        Update_total_time(0);
        Update_iapltv(0);
        Update_lvl();
    }
}
