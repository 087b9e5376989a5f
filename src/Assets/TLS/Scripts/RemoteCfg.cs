/*
 * Holds the game's tunable settings in a dictionary keyed by the Key enum, seeded with hard-coded
 * defaults and then overwritten by values saved in PlayerPrefs on an earlier run. LoadRemoteConfig
 * starts a Firebase Remote Config fetch. On success, FetchComplete activates and merges the
 * fetched values and saves them to PlayerPrefs, so they also apply at startup on the next launch.
 * Whatever the fetch outcome, FetchComplete then calls EndLoad, which runs once per process to set
 * up ads and build the song list. Other code reads settings through static getters that go through
 * the single instance, so Awake must have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.RemoteConfig;
using System.Threading.Tasks;
using Firebase;
using Firebase.Extensions;
using System;
using System.Text.RegularExpressions;
using Facebook.MiniJSON;

public class RemoteCfg : MonoBehaviour
{
	/// <summary>
	/// Member names are the lookup keys. Remote keys and prefixed JSON fields are matched to them
	/// by exact Enum.Parse, and each PlayerPrefs key is built from the name. A member with no
	/// default in RemoteDict cannot be merged or read: the merge logs it as an invalid key, and the
	/// getters throw KeyNotFoundException.
	/// </summary>
	public enum Key
	{
		ConfigPath, DataPath,
		FingerSensitivity,
		FingerSpeed,
		CammeraFollowSpeed,JumpHeight,
		FixLatency,
		UpSpeedMax,
		AdsTime,
		PushNewSongDate,
		Block_Span,
		Block_MaxSize,
		Block_MinSize,
		Block_Sag,
		Block_MovingTime,
		Block_Total,
		UpSpeedScore,
		Video_LocalSong,
		RateAtPlayCount,
		RateAtScore,
		Unlock_NewChallenge,
		DataVersion, LanguageVersion,
		ActiveBanner,
		Price_Ball,
		Price_Upload_Song,
		Continue_UI_Style,
		Diamond_Init,
		Diamond_StarBonus,
		Diamond_Video_1st, Diamond_Video_Step, Diamond_Video_Max,
		Diamond_LOGIN_1ST,
		Diamond_SCORE_100,
		Diamond_SCORE_250,
		Diamond_SCORE_500,
		Diamond_SCORE_1000,
		Diamond_STARS_1,
		Diamond_STARS_10,
		Diamond_STARS_ALL,
		Diamond_UNLOCK_SONG_5,
		Diamond_UNLOCK_SONG_10,
		Diamond_UNLOCK_SONG_ALL,
		Diamond_PERFECT_10,
		Diamond_UNLOCK_BALL_5,
		Diamond_UNLOCK_BALL_10,
		Diamond_UNLOCK_BALL_ALL,
		Diamond_RETRY_50,
		Diamond_RETRY_100,
		Diamond_REVIVE_20,
		Diamond_REVIVE_50,
		Diamond_HIGHEST_SCORE,
		Diamond_FB_SHARE,
		Diamond_TWITTER_SHARE,
		DailyGift_Day1,
		DailyGift_Day2,
		DailyGift_Day3,
		DailyGift_Day4,
		DailyGift_Day5,
		Enable_TutorialAds, 
		Enable_NewArt, // Enable artwork
		Enable_Superpowered,
		X2Diamond_Popup, X2Diamond_Condition,
        Reborn_Options, Reborn_Price, Reborn_MaxReborn, Reborn_MinScore,
		Songs,
		Songs_Path,
		ShowBoosterAfterStageCount,
		Block_SpanZ,
		BoosterInterval,
		LevelInterval,
		Level_Enable, Level_MaxLength, Level_StartLength, Level_LengthStep,
		Level_PhaseA_DifficultyStart, Level_PhaseB_DifficultyStart,Level_PhaseC_DifficultyStart,
		Level_PhaseA_DifficultyModify, Level_PhaseB_DifficultyModify, Level_PhaseC_DifficultyModify,
		Level_Easy_DifficultyValue, Level_Normal_DifficultyValue, Level_Hard_DifficultyValue, Level_Challenge_DifficultyValue,
		MaxLevel_Enable, MaxLevel_Segment,
		UpSpeed_Segment, UpSpeed_MinBpm, UpSpeed_MaxBpm, UpSpeed_StepBpm,
		Phases,
		FS_Option,FS_Segment,FS_CacheAdTime,
		Difficulty_ForceUpdate,
		IronSourceSegment,
		NewUserParams,
		FriendPermission,
		RateAtScore2,
		Enable_SaleOffIAP,
		Enable_TutorialEasier,
		MovingAll_Enable,
		PerfectMode_SoundVolume, PerfectMode_Enable, PerfectMode_Size,
		Ad_DelayBetweenRVAndFS,Ad_DelayBeforeFirstFS, Ad_DelayBetweenFS, Ad_MaxGamesBetweenFS, Ad_RebornNoFS,
		Enable_SongAchievement, Enable_Endless,
		Force_Theme
	}

	/// <summary>
	/// Set only at the end of EndLoad and never reset, so EndLoad's work happens at most once per
	/// process even if several fetches complete.
	/// </summary>
	public static bool loaded = false;

	public static string DataVersion_Local = "1.0", LanguageVersion_Local = "1.0";

	/// <summary>
	/// Set by the first Awake; every static getter dereferences it, so reading a setting before
	/// then throws NullReferenceException.
	/// </summary>
	public static RemoteCfg instance;

	// Other fields
	public Dictionary<Key, object> RemoteDict;

	/// <summary>
	/// PlayerPrefs keys are this prefix plus the enum name, e.g. Key.AdsTime is stored as
	/// rc_AdsTime.
	/// </summary>
	private string prefix = "rc_";


	private void Awake()
	{
		// This is the main entry point for the integration.
		if (instance == null)
		{
			instance = this;
			// Keeps the first instance across scene loads; later copies destroy their own
			// GameObject, so RemoteDict is built only once.
			DontDestroyOnLoad(gameObject);

			InitRemoteConfig();
		}
		else if (instance != null)
		{
			Destroy(gameObject);
		}
	}

	public void InitRemoteConfig()
	{
		// The boxed type of each default (string, float or int) is a contract. LoadFromPrefs,
		// SaveToPrefs and both merge methods choose their conversion from it, and the getters
		// unbox it directly, so GetFloat on Block_Total, stored as int 7, throws
		// InvalidCastException.
		RemoteDict = new Dictionary<Key, object>
		{
        // General
        { Key.ConfigPath, "http://cdn.example/Songs/songconfig.csv" },
		{ Key.DataPath, "http://cdn.example/Songs/" },

		{ Key.FingerSensitivity, 4f },
        { Key.FingerSpeed, 40f },
        { Key.CammeraFollowSpeed, 0.05f },
        { Key.JumpHeight, 12f},
		{ Key.Block_Span, 8.5f},
		{ Key.Block_SpanZ, 0f},
		{ Key.FixLatency, 0.0f },
		
		{ Key.UpSpeedMax, 1.3f },
		{ Key.AdsTime, 70f },
		{ Key.PushNewSongDate, 2f },
		{ Key.Block_MaxSize, 1f },
		{ Key.Block_MinSize, 0.5f},
		{ Key.Block_Sag, 1f},
		{ Key.Block_MovingTime, 2f},
		{ Key.Block_Total, 7},

		{ Key.UpSpeedScore, 30},

		{ Key.Video_LocalSong, 1},
		{ Key.Price_Ball, 200},
		{ Key.Price_Upload_Song, 100},
		{Key.Diamond_StarBonus, 1},
		{ Key.RateAtPlayCount, 5},
		{ Key.RateAtScore, 1000},
		{ Key.RateAtScore2, 3000},
		{ Key.Unlock_NewChallenge, 5},

		{ Key.DataVersion, "1.0"},
		{ Key.LanguageVersion, "1.0"},

		{ Key.ActiveBanner, 0 },

		//Booster-----
		{Key.LevelInterval, 50},
		{Key.BoosterInterval, 50},
		{Key.ShowBoosterAfterStageCount, 5},
		{Key.Level_Enable, 1 },
		{Key.Level_StartLength, 2 },
		{Key.Level_MaxLength, 20},
		{Key.Level_LengthStep, 1f},
		{Key.Level_PhaseA_DifficultyStart, 1f},
		{Key.Level_PhaseB_DifficultyStart, 2f},
		{Key.Level_PhaseC_DifficultyStart, 3f},
		{Key.Level_PhaseA_DifficultyModify, 1.14f},
		{Key.Level_PhaseB_DifficultyModify, 1.15f},
		{Key.Level_PhaseC_DifficultyModify, 1.2f},
		{Key.Level_Easy_DifficultyValue, 1f},
		{Key.Level_Normal_DifficultyValue, 1.5f},
		{Key.Level_Hard_DifficultyValue, 5f},
		{Key.Level_Challenge_DifficultyValue, 10f},
		{Key.MaxLevel_Enable, 1 },
		{Key.MaxLevel_Segment, string.Empty },
		{Key.UpSpeed_MinBpm, 80 },
		{Key.UpSpeed_MaxBpm, 200 },
		{Key.UpSpeed_StepBpm, 2 },
		{Key.UpSpeed_Segment, string.Empty },

		//____DIAMOND-------
		{ Key.Diamond_Init, 15}, 
		{ Key.Diamond_Video_1st, 20}, 
		{ Key.Diamond_Video_Step, 5}, 
		{Key.Diamond_Video_Max, 40},
		{Key.Diamond_LOGIN_1ST, 20}, 
		{Key.Diamond_SCORE_100, 20}, 
		{Key.Diamond_SCORE_250, 30}, 
		{Key.Diamond_SCORE_500, 40}, 
		{Key.Diamond_SCORE_1000, 50}, 
		{Key.Diamond_STARS_1, 10}, 
		{Key.Diamond_STARS_10, 20}, 
		{Key.Diamond_STARS_ALL, 50}, 
		{Key.Diamond_UNLOCK_SONG_5, 10},
		{Key.Diamond_UNLOCK_SONG_10, 20},
		{Key.Diamond_UNLOCK_SONG_ALL, 50},
		{Key.Diamond_PERFECT_10, 50},
		{Key.Diamond_UNLOCK_BALL_5, 10}, 
		{Key.Diamond_UNLOCK_BALL_10, 20},
		{Key.Diamond_UNLOCK_BALL_ALL, 50}, 

		{Key.Diamond_RETRY_50, 20}, 
		{Key.Diamond_RETRY_100, 50}, 
		{Key.Diamond_REVIVE_20, 20}, 
		{Key.Diamond_REVIVE_50, 50}, 
		{Key.Diamond_HIGHEST_SCORE, 100}, 

		{Key.Diamond_FB_SHARE, 20}, 
		{Key.Diamond_TWITTER_SHARE, 20},

		{Key.DailyGift_Day1, "20"}, 
		{Key.DailyGift_Day2, "40"}, 
		{Key.DailyGift_Day3, "60"}, 
		{Key.DailyGift_Day4, "100"}, 
		{Key.DailyGift_Day5, "S"},

		{Key.Enable_TutorialAds, 1},
		{Key.Enable_NewArt, 1},
		{Key.Enable_Superpowered, 1},
		{Key.Continue_UI_Style, 1},
		{Key.Ad_DelayBeforeFirstFS, 30},
		{Key.Ad_DelayBetweenFS, 30},
		{Key.Ad_MaxGamesBetweenFS, 3},
		{Key.Ad_DelayBetweenRVAndFS, 30},
		{Key.Ad_RebornNoFS, 1},
		{Key.Enable_SongAchievement, 0},
		{Key.Enable_Endless, 0},
		{Key.FS_Option, 0},
		{Key.FS_Segment, string.Empty},
		{Key.FS_CacheAdTime, 5f},
		{Key.Difficulty_ForceUpdate, 0},

		{Key.Reborn_Options, string.Empty},
		{Key.Reborn_Price, "50,50,50,50,50"},
		{Key.Reborn_MaxReborn, 5},
		{Key.Reborn_MinScore, 10},
		{Key.IronSourceSegment, string.Empty},
		{Key.NewUserParams, string.Empty},

		{Key.FriendPermission, 1},
		{Key.X2Diamond_Popup, 0},
		{Key.X2Diamond_Condition, 10},
		{Key.Enable_SaleOffIAP, 1},
		{Key.Enable_TutorialEasier, 1},
		{Key.MovingAll_Enable, 1},
		{Key.PerfectMode_Enable, 1},
		{Key.PerfectMode_Size, 0.6f},
		{Key.PerfectMode_SoundVolume, 0.3f},

    	{Key.Force_Theme, 4},
		{Key.Phases,string.Empty},

		{Key.Songs,string.Empty},
		{ Key.Songs_Path, "{\"1\":\"http://cdn.example/Songs/\",\"2\":\"http://cdn.example/Songs//\",\"3\":\"http://cdn.example/Songs/\"}" }
		};
		// Runs after the defaults are in place so stored values replace them; each default is the
		// fallback when its PlayerPrefs key is absent.
		LoadFromPrefs();
	}

	/// <summary>
	/// The returned task is discarded; completion is handled by FetchComplete.
	/// </summary>
	public void LoadRemoteConfig()
	{
		// Start a fetch request.
		// FetchAsync only fetches new data if the current data is older than the provided
		// timespan.  Otherwise it assumes the data is "recent enough", and does nothing.
		// Here the timespan is zero, so that changes in the console always show up immediately.
		FetchDataAsync();
	}

	public void EndLoad()
	{
		// Needed because FetchComplete calls this after every fetch, whatever its outcome.
		if (loaded)
			return;

		// Non-empty segment strings are appended to the ad segment list before AdsManager.Init
		// runs; empty ones add nothing.
		if (!string.IsNullOrEmpty(GetString (Key.UpSpeed_Segment)))
			AdIronSource.segments.Add(GetString (Key.UpSpeed_Segment));
		if (!string.IsNullOrEmpty(GetString (Key.FS_Segment)))
			AdIronSource.segments.Add(GetString (Key.FS_Segment));

		// Only the value 1 allows banners, and this is set before Init is called.
		AdsManager.instance.allowBanner = GetInt (Key.ActiveBanner) == 1;
		AdsManager.instance.Init();

		// Replaces whatever FixLatency held from defaults, prefs or the fetch. FetchComplete saves
		// prefs before calling EndLoad, so that save does not write this value.
		RemoteDict[Key.FixLatency] = -0.03f;

		//Song: load fixed if has token
		Dictionary<string, Item> tmplist = new Dictionary<string, Item>();
		// A decoding exception is logged and leaves tmplist empty, so the code falls back to
		// LoadSongConfig just as it does when Songs is empty.
		try
		{
			if (!string.IsNullOrEmpty(RemoteCfg.GetString (Key.Songs)))
			{
				tmplist = ItemContainer.JsonDecode(RemoteCfg.GetString (Key.Songs));
			}
		}
		catch(Exception ex)
		{
			Debug.Log(ex.ToString());
		}
		if (tmplist.Count > 0) {
			RemoteFilesData.instance.songList = tmplist;
		} else {
			RemoteFilesData.instance.LoadSongConfig();
		}

		// Renumbers songs 1, 2, 3 and so on in the dictionary's enumeration order and re-keys them
		// by path; two items with the same path make Add throw ArgumentException.
		int itemCount = 1;
		Dictionary<string, Item> songListTemp = new Dictionary<string, Item>();
		foreach(Item itemModel in RemoteFilesData.instance.songList.Values)
		{
			itemModel.stt = itemCount;
			itemCount++;
			songListTemp.Add(itemModel.path, itemModel);
		}
		RemoteFilesData.instance.songList = songListTemp;
		// Listeners are notified only after the renumbered list is in place.
		RemoteFilesData.instance.TriggerEvent ();

		loaded = true;
	}

	private Task FetchDataAsync()
	{
		Debug.Log("Fetching data...");
		Task fetchTask = FirebaseRemoteConfig.FetchAsync(
	TimeSpan.Zero);
		// Runs FetchComplete on Unity's main thread, where it writes PlayerPrefs and sets up ads.
		return fetchTask.ContinueWithOnMainThread(FetchComplete);
	}

	void FetchComplete(Task fetchTask)
	{
		// Canceled and faulted are checked first because such a task also reports IsCompleted as
		// true; these branches only log.
		if (fetchTask.IsCanceled)
		{
			Debug.Log("Fetch canceled.");
		}
		else if (fetchTask.IsFaulted)
		{
			Debug.Log("Fetch encountered an error.");
		}
		else if (fetchTask.IsCompleted)
		{
			Debug.Log("Fetch completed successfully!");
		}

		// The decision uses the SDK's LastFetchStatus rather than the task state. Only Success
		// activates, merges and saves; failure and pending only log, and current values stay in
		// use.
		var info = FirebaseRemoteConfig.Info;
		switch (info.LastFetchStatus)
		{
			case LastFetchStatus.Success:
				FirebaseRemoteConfig.ActivateFetched();
				MergeAllKeys ();
				SaveToPrefs();
				Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).",
									   info.FetchTime));
				break;
			case LastFetchStatus.Failure:
				switch (info.LastFetchFailureReason)
				{
					case FetchFailureReason.Error:
						Debug.Log("Fetch failed for unknown reason");
						break;
					case FetchFailureReason.Throttled:
						Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
						break;
				}
				break;
			case LastFetchStatus.Pending:
				Debug.Log("Latest Fetch call still pending.");
				break;
		}

		// Reached on every path, so EndLoad runs with cached or default values even when the fetch
		// fails.
		EndLoad();
	}

	private void SaveToPrefs()
	{
		foreach(KeyValuePair<Key, object> kp in RemoteDict)
		{
			// Values of any type other than string, float or int are not saved.
			if(kp.Value is string)
			{
				PlayerPrefs.SetString (prefix + kp.Key.ToString(), kp.Value.ToString ());
			}
			else if (kp.Value is float)
			{
				PlayerPrefs.SetFloat (prefix + kp.Key.ToString(), (float)kp.Value);
			}
			else if (kp.Value is int)
			{
				PlayerPrefs.SetInt (prefix + kp.Key.ToString(), (int)kp.Value);
			}
		}
		// Writes the preferences to disk now rather than at application quit.
		PlayerPrefs.Save ();
	}

	private void LoadFromPrefs()
	{
		// Iterates over a copy of the keys because assigning to RemoteDict while enumerating its
		// own key collection can invalidate the enumerator.
		List<Key> keys = new List<Key>(RemoteDict.Keys);
		foreach (Key key in keys)
		{
			if(RemoteDict[key] is string)
			{
				RemoteDict[key] = PlayerPrefs.GetString (prefix + key.ToString(), RemoteDict[key] as string);
			}
			else if (RemoteDict[key] is float)
			{
				RemoteDict[key] = PlayerPrefs.GetFloat (prefix + key.ToString(), (float)RemoteDict[key]);
			}
			else if (RemoteDict[key] is int)
			{
				RemoteDict[key] = PlayerPrefs.GetInt (prefix + key.ToString(), (int)RemoteDict[key]);
			}
		}
	}
	public void MergeAllKeys()
	{
		IEnumerable<string> remoteKeys = FirebaseRemoteConfig.Keys;
		//New user params have to come first, they decide which keys are skipped
		foreach (string key in remoteKeys)
		{
			// NewUserParams gets its own pass first because IsSkipUpdate reads it to decide which
			// keys the second pass leaves unchanged.
			if (key == Key.NewUserParams.ToString())
			{
				RemoteDict[Key.NewUserParams] = FirebaseRemoteConfig.GetValue(key).StringValue;
			}
		}
		foreach (string key in remoteKeys)
		{
			if (IsSkipUpdate (key))
				continue;
			
			// A key containing Settings holds a JSON object whose fields are merged under a
			// prefix; e.g. DiamondSettings with field _Init targets Key.Diamond_Init.
			if (key.Contains("Settings"))
			{
				Dictionary<string, object> jsonDict = (Dictionary<string, object>)Json.Deserialize(FirebaseRemoteConfig.GetValue(key).StringValue);
				MergePreKeys(jsonDict, key.Replace("Settings", string.Empty));
			}
			else
			{
				try{
				// Unknown names fail in Enum.Parse, and members without a default fail on the
				// RemoteDict lookup. Both are caught and logged, and the loop continues.
				Key keyEnum = (Key)(Enum.Parse(typeof(Key), key));
				// The default's type decides how the remote value is read: string keys take
				// StringValue, float keys narrow DoubleValue, and int keys truncate LongValue.
				if(RemoteDict [keyEnum] is string)
				{
					RemoteDict[keyEnum] = FirebaseRemoteConfig.GetValue(key).StringValue;
				}
				else if (RemoteDict [keyEnum] is float)
				{
					RemoteDict[keyEnum] = (float)FirebaseRemoteConfig.GetValue(key).DoubleValue;

				}
				else if (RemoteDict [keyEnum] is int)
				{
					RemoteDict[keyEnum] = (int)FirebaseRemoteConfig.GetValue(key).LongValue;
				}
				}catch(Exception){
					//invalid key
					Debug.Log("Invalid key: "+key);
					}
			}
		}
	}

	public void MergePreKeys(Dictionary<string, object> jsonDict, string pre) //for nest string as object {} example "Diamond" and "Enemy"	
	{
		foreach (KeyValuePair<string, object> kp in jsonDict)
		{
			// The combined name is checked, so NewUserParams must list e.g. Diamond_Init, not the
			// bare JSON field name.
			if (IsSkipUpdate (pre + kp.Key))
				continue;
			try{
			Key keyEnum = (Key) (Enum.Parse (typeof(Key), pre + kp.Key));
			if(RemoteDict [keyEnum] is string)
			{
				RemoteDict [keyEnum] = kp.Value.ToString();
			}
			else if (RemoteDict [keyEnum] is float)
			{
				// JSON values are converted through their string form. A value like 2.5 sent for
				// an int key makes int.Parse throw; the error is logged and the key keeps its
				// value.
				RemoteDict [keyEnum] = float.Parse(kp.Value.ToString());
			}
			else if (RemoteDict [keyEnum] is int)
			{
				RemoteDict [keyEnum] = int.Parse(kp.Value.ToString());
			}
			}catch(Exception ex){
				//invalid key
				Debug.Log("Invalid key: "+pre + kp.Key);
				Debug.Log("ex: "+ex.ToString());
			}
		}
	}
	bool IsSkipUpdate(string key)
	{
		// Skipping happens only when isAdmin() is false and the game is not in the tutorial. The
		// match is a whole word: with NewUserParams "AdsTime,Block_Span", Block_Span is skipped
		// but Block_SpanZ is not, because Z is a word character, so no boundary follows Span.
		return !Configuration.isAdmin() && !Configuration.instance.isTutorial
			&& RemoteCfg.GetString (Key.NewUserParams) != null && Regex.IsMatch (RemoteCfg.GetString (Key.NewUserParams), "\\b" + Regex.Escape (key) + "\\b");
	}

	//Used to get outside
	public static string GetString(Key key)
	{
		// Returns null rather than throwing when the stored value is not a string, because of the
		// as cast.
		return instance.RemoteDict[key] as string;
	}
	public static float GetFloat(Key key)
	{
		// Unboxing requires the stored value to be exactly a float; an int value makes this throw
		// InvalidCastException.
		return (float)instance.RemoteDict[key];
	}
	public static int GetInt(Key key)
	{
		// Unboxing requires an int; a float value such as FixLatency throws InvalidCastException.
		return (int)instance.RemoteDict [key];
	}
	public static bool GetBool(Key key)
	{
		// Only 1 is true; 0, 2 and -1 are all false.
		return GetInt (key) == 1;
	}
	public static int[] GetIntArray(Key key, char separator = ',', int[] def = null)
	{
		try
		{
			// An empty string splits into one empty part, so int.Parse throws and def is returned:
			// the empty Reborn_Options default gives def, while the Reborn_Price default
			// "50,50,50,50,50" gives five 50s. A null string is also caught and returns def.
			string[] strArr = GetString (key).Split (separator);
			int[] intArr = new int[strArr.Length];
			for (int i = 0; i < strArr.Length; i++)
				intArr [i] = int.Parse (strArr [i]);
			return intArr;
		}
		catch(Exception ex)
		{
			Debug.Log ("ex: " + ex.ToString ());
			return def;
		}
	}
	public static float[] GetFloatArray(Key key, char separator = ',', float[] def = null)
	{
		try
		{
			// Parsed the same way as GetIntArray: any unparsable part discards the whole array and
			// returns def.
			string[] strArr = GetString (key).Split (separator);
			float[] floatArr = new float[strArr.Length];
			for (int i = 0; i < strArr.Length; i++)
				floatArr [i] = float.Parse (strArr [i]);
			return floatArr;
		}
		catch(Exception ex)
		{
			Debug.Log ("ex: " + ex.ToString ());
			return def;
		}
	}

	public static string[] GetStringArray(Key key)
	{
		// Expects a JSON object and returns its values in enumeration order, ignoring the keys;
		// the Songs_Path default, with three entries, yields three strings.
		var jsonString = GetString (key);
		Dictionary<string, object> jsonDict = (Dictionary<string, object>)Json.Deserialize(jsonString);
		string[] arrStrs = new string[jsonDict.Count];
		int j = 0;
		foreach(var kp in jsonDict)
		{
			arrStrs [j] = kp.Value.ToString ();
			j++;
		}
		return arrStrs;
	}
}
