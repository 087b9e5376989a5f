/*
 * Tracks achievements whose progress comes from saved PlayerPrefs counters, per-song best scores
 * and stars, song unlock states, and ball and theme ownership. Each status is stored as an int
 * under PRE_STATUS plus the type name. UpdateStatus recomputes the status, and SetStatus writes it
 * to both the field and PlayerPrefs. CheckTypes looks each type up in CoreData's achievement list,
 * re-evaluates only the ones still LOCK, and shows an AchievementPopUp for each that turns UNLOCK,
 * except song and ball unlock types.
 */
using UnityEngine;

[System.Serializable]
public class AchievementObj 
{
	/// <summary>
	/// Prefix of the PlayerPrefs key for each status; for example, type SCORE_100 is saved under
	/// achie_SCORE_100.
	/// </summary>
	public static string PRE_STATUS = "achie_";

	public AchievementType type;
    public Sprite icon;
	public int diamonds;

	[HideInInspector]
    public AchievementStatus status;
    /// <summary>
    /// Target count or score. For star, song, ball and theme types, UpdateStatus replaces a 0 with
    /// the full total, so 0 means all of them.
    /// </summary>
    public int value;
	[HideInInspector]
	public int current;
    
	/// <summary>
	/// Scans the list in order and returns the first entry with a matching type, or null when no
	/// entry matches.
	/// </summary>
	public static AchievementObj GetByType(AchievementType stype)
	{
		for( int i = 0; i < CoreData.instance.achievementList.Count; i++)
		{
			if( CoreData.instance.achievementList[i].type == stype)
				return CoreData.instance.achievementList[i];
		}
		return null;
	}

	public static void CheckTypes(params AchievementType[] types)
	{
		// Walks the arguments from last to first, so popups are created in reverse argument order.
		for( int i = types.Length - 1; i >= 0; i--)
		{
            AchievementObj obj = AchievementObj.GetByType(types[i]);
            // Only LOCK entries are re-evaluated, so an achievement that is already UNLOCK or
            // RECEIVED does not raise its popup again.
            if( obj.status == AchievementStatus.LOCK){
                obj.UpdateStatus(true);
				// Matches on the enum name text, so any type whose name contains UNLOCK_SONG or
				// UNLOCK_BALL gets no popup.
				if( obj.status == AchievementStatus.UNLOCK && !obj.type.ToString().Contains("UNLOCK_SONG") && !obj.type.ToString().Contains("UNLOCK_BALL"))
				{
					GameObject confirmObj = Util.ShowPopUp("AchievementPopUp");
					confirmObj.GetComponent<AchievementPopUp>().SetObj(obj);
				}
            }
		}
	}

	public void UpdateStatus(bool forceChange=false)
	{
		// Saved status read as an int, with 0 when the key is missing.
		AchievementStatus stat = (AchievementStatus)PlayerPrefs.GetInt (PRE_STATUS + type.ToString(), 0);
        // Recomputes only when the stored int is 0 or the caller forces it; otherwise the saved
        // status is kept and simply written back at the end.
        if ((int)stat == 0 || forceChange == true)
        {
            // RECEIVED is final and is never recomputed or downgraded here.
            if (stat != AchievementStatus.RECEIVED)
            {
                switch (type)
                {
                    case AchievementType.LOGIN_1ST:
                        // UNLOCK is the default here; when the bonus_fb_login flag is 1, the
                        // status goes straight to RECEIVED with progress 1.
                        if (PlayerPrefs.GetInt("bonus_fb_login", 0) == 1)
                        {
                            stat = AchievementStatus.RECEIVED;
                            current = 1;
                        } else
                            stat = AchievementStatus.UNLOCK;
                        break;
                    case AchievementType.SCORE_100:
                    case AchievementType.SCORE_250:
                    case AchievementType.SCORE_500:
                    case AchievementType.SCORE_1000:
                        // IsReachScore fills current with the best score it has seen, and on
                        // success current is clamped to value. For example, target 500 with best
                        // scores 300 and 450 leaves LOCK with current 450.
                        if (IsReachScore(value, out current))
                        {
							current = value;
                            stat = AchievementStatus.UNLOCK;
                        }
                        else
                            stat = AchievementStatus.LOCK;
                        break;
                    case AchievementType.STARS_1:
                    case AchievementType.STARS_10:
                    case AchievementType.STARS_ALL:
                        // A 0 target is replaced by the number of songs in songList, so the ALL
                        // variant tracks the whole library.
                        if (value == 0)
                            value = RemoteFilesData.instance.songList.Count;
						if (IsReachStars(value, out current))
                        {
							current = value;
                            stat = AchievementStatus.UNLOCK;
                        }
                        else
                            stat = AchievementStatus.LOCK;
                        break;
                    case AchievementType.UNLOCK_SONG_5:
                    case AchievementType.UNLOCK_SONG_10:
                    case AchievementType.UNLOCK_SONG_ALL:
                        if (value == 0)
                            value = RemoteFilesData.instance.songList.Count;
						if (IsReachUnlocks(value, out current))
                        {
							current = value;
                            stat = AchievementStatus.UNLOCK;
                        }
                        else
                            stat = AchievementStatus.LOCK;
                        break;
                    case AchievementType.UNLOCK_BALL_5:
                    case AchievementType.UNLOCK_BALL_10:
                    case AchievementType.UNLOCK_BALL_ALL:
                        // For balls, the full total is the length of ballGradient.
                        if (value == 0)
                            value = CoreData.instance.ballGradient.Length;
						if (IsReachBalls(value, out current))
                        {
							current = value;
                            stat = AchievementStatus.UNLOCK;
                        }
                        else
                            stat = AchievementStatus.LOCK;
                        break;
                    case AchievementType.UNLOCK_THEME_2:
                    case AchievementType.UNLOCK_THEME_ALL:
                        // The theme total is fixed at 5, matching the five indices that
                        // IsReachThemes checks.
                        if (value == 0)
                            value = 5;
						if (IsReachThemes(value, out current))
                        {
							current = value;
							stat = AchievementStatus.UNLOCK;
                        }
                        else
                            stat = AchievementStatus.LOCK;
                        break;
                    case AchievementType.RETRY_50:
                    case AchievementType.RETRY_100:
						// Counter types compare a PlayerPrefs total with value; for example, retry
						// 73 against a target of 50 gives UNLOCK with current 50.
						current = PlayerPrefs.GetInt ("retry", 0);
                        if (current >= value)
                        {
							current = value;
							stat = AchievementStatus.UNLOCK;
                        }
                        else
                            stat = AchievementStatus.LOCK;
                        break;
                    case AchievementType.REVIVE_20:
                    case AchievementType.REVIVE_50:
						current = PlayerPrefs.GetInt("revive", 0);
                        if (current >= value)
                        {
							current = value;
							stat = AchievementStatus.UNLOCK;
                        }
                        else
                            stat = AchievementStatus.LOCK;
                        break;
                    case AchievementType.HIGHEST_SCORE:
						current = PlayerPrefs.GetInt("istop1", 0);
                        if (current >= value)
                        {
							current = value;
                            stat = AchievementStatus.UNLOCK;
                        }
                        else
                            stat = AchievementStatus.LOCK;
                        break;
                    case AchievementType.PERFECT_10:
						current = PlayerPrefs.GetInt("perfect_count", 0);
                        if (current >= value)
                        {
							current = value;
                            stat = AchievementStatus.UNLOCK;
                        }
                        else
                            stat = AchievementStatus.LOCK;
                        break;
                    default:
                        // Any type not listed above stays LOCK.
                        stat = AchievementStatus.LOCK;
                        break;
                }
            }
        }
        // Runs on every path, so the status field always mirrors what is saved, even when nothing
        // was recomputed.
        this.SetStatus(stat);
	}

	public void SetStatus(AchievementStatus status)
	{
		this.status = status;
		PlayerPrefs.SetInt (PRE_STATUS + type.ToString (), (int)status);
	}

	public void SetType(AchievementType type)
	{
		this.type = type;
	}

	/// <summary>
	/// Returns true as soon as any song's best score reaches score. In that case cur holds only the
	/// highest best score among songs checked before the hit. When no song qualifies, cur ends as
	/// the overall highest.
	/// </summary>
	private bool IsReachScore(int score, out int cur)
	{
		cur = 0;
		foreach(Item s in RemoteFilesData.instance.songList.Values)
		{
			if (CoreData.GetBestScore(s.path) >= score)
				return true;
			if (CoreData.GetBestScore(s.path) > cur)
				cur = CoreData.GetBestScore(s.path);
		}
		return false;
	}

	/// <summary>
	/// Counts songs with 3 or more best stars and stops once the count equals count. For example,
	/// count 10 returns true at the tenth such song with cur 10. A count of 0 never matches an
	/// incremented cur, so the method returns false.
	/// </summary>
	private bool IsReachStars(int count, out int cur)
	{
		cur = 0;
		foreach(Item s in RemoteFilesData.instance.songList.Values)
		{
			if (CoreData.GetBestStars (s.path) >= 3)
			{
                cur++;
				if (count == cur) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same counting rule, applied to songs whose type is OPEN.
	/// </summary>
	private bool IsReachUnlocks(int count, out int cur)
	{
		cur = 0;
		foreach(Item s in RemoteFilesData.instance.songList.Values)
		{
			if (CoreData.GetSongType(s.path, s.type) == SONGTYPE.OPEN)
			{	
				cur++;
				if (count == cur) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts open balls by index across ballGradient.
	/// </summary>
	private bool IsReachBalls(int count, out int cur)
	{
		cur = 0;
		for( int i = 0; i < CoreData.instance.ballGradient.Length; i++)
		{
            if (CoreData.IsOpenBall(i))
            {
                cur++;
                if (count == cur) return true;
            }
		}
		return false;
	}

	/// <summary>
	/// Checks only theme indices 0 to 4, so a target above 5 is never reached.
	/// </summary>
	private bool IsReachThemes(int count, out int cur)
	{
		cur = 0;
		for( int i = 0; i < 5; i++)
		{
			if (CoreData.IsOpenTheme(i))
            {
                cur++;
                if (count == cur) return true;
            }
		}
		return false;
	}
}
