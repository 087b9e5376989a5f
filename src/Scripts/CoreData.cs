/*
 * Keeps the player's progress in PlayerPrefs and exposes it mostly through static helpers:
 * diamonds, the current song, best scores and stars, song versions, unlocked balls, themes and
 * songs, the game level and the game mode. One instance survives scene loads and holds the diamond
 * count in memory, writing each change back to PlayerPrefs; the static methods reach it through
 * instance. Song lookups go through RemoteFilesData.instance, and RemoteCfg switches change
 * several results, notably Level_Enable, which folds every best score into one total. Unlocks
 * trigger AchievementObj checks and AnalyticHelper events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CoreData : MonoBehaviour {
	public Gradient[] ballGradient;
	public List<AchievementObj> achievementList;
	/// <summary>
	/// Starting value only until Start replaces it with the stored count or the remote default.
	/// </summary>
	private int diamonds = 15;
	public static CoreData instance = null;

	/// <summary>
	/// The first instance becomes the shared one and persists across scenes; any later copy, such
	/// as one in a reloaded scene, destroys its own GameObject.
	/// </summary>
	private void Awake() {
		if (instance == null){
			instance = this;
			DontDestroyOnLoad(gameObject);
		}else{
			if (instance != null){
				Destroy(gameObject);
			}		
		}
	}
	void Start() {
		// The remote Diamond_Init value is used only when no diamond count has ever been saved.
		diamonds = PlayerPrefs.GetInt("diamonds", RemoteCfg.GetInt(RemoteCfg.Key.Diamond_Init));
		// Every achievement is re-evaluated each time the song list reports that it has loaded.
		RemoteFilesData.instance.onSongListLoaded += UpdateAchievement;
	}
	public void UpdateAchievement(){
		for (int i = 0; i < instance.achievementList.Count; i++) {
			instance.achievementList[i].UpdateStatus(true);
		}
	}
	/// <summary>
	/// Resolves the saved song id in order: local songs first; an id missing from the remote list
	/// falls back to the first remote song whose default type is OPEN; otherwise the remote entry
	/// is returned by key.
	/// </summary>
	public Item GetCurrentSong(){
		string path = PlayerPrefs.GetString("current_song");
		if(RemoteFilesData.instance.localSongList.ContainsKey(path))
		{
			return RemoteFilesData.instance.localSongList[path];
		}
		if (!RemoteFilesData.instance.songList.ContainsKey(path))
		{
			foreach(Item item in RemoteFilesData.instance.songList.Values)
			{
				if(item.type==SONGTYPE.OPEN.ToString())
				{
					return item;
				}
			}
		}
		return RemoteFilesData.instance.songList[path];
	}
	/// <summary>
	/// Returns the first remote song whose unlockLevel equals level and that is still locked for
	/// this player, or null when none matches.
	/// </summary>
	public static Item GetAchivementSong(int level){
		foreach (Item item in RemoteFilesData.instance.songList.Values) {
			if (level == item.unlockLevel && CoreData.GetSongType(item.path, item.type) == SONGTYPE.LOCK)
				return item;
		}
		return null;
	}
	public static void SetCurrentSong(string id){
		PlayerPrefs.SetString("current_song",id);
	}
	public static int GetBestScore()
	{
		return GetBestScore(instance.GetCurrentSong().path);
	}
	/// <summary>
	/// With Level_Enable on, every id reads the single total. "bestscoreTotal" is the same key as
	/// "bestscore" + "Total", so GetBestScore("Total") reads it in both modes.
	/// </summary>
	public static int GetBestScore(string id)
	{
        if (RemoteCfg.GetBool(RemoteCfg.Key.Level_Enable))
        {
            return PlayerPrefs.GetInt("bestscoreTotal", 0);
        }
        else
        {
            return PlayerPrefs.GetInt("bestscore" + id, 0);
        }
	}
    public static int GetSongVersion(string id)
    {
        return PlayerPrefs.GetInt("v" + id, 0);
    }
    public static void SetSongVersion(string id, int version)
    {
        PlayerPrefs.SetInt("v" + id, version );
    }
    public static void SetBestStars(int stars,string id)
	{
		PlayerPrefs.SetInt ("beststars" + id, stars);
	}
    public static int GetBestStars(string id)
	{
		return PlayerPrefs.GetInt ("beststars" + id, 0);
	}
	public static void SetBestScore(int score,string songid)
	{
        if (RemoteCfg.GetBool(RemoteCfg.Key.Level_Enable))
        {
            songid = "Total";
        }
        int current = GetBestScore(songid);
        // Only a strictly lower score is rejected, so an equal score is written again.
        if (current > score)
            return;

        // Outside level mode, each remote song keeps its own best, and the running total grows by
        // the gain. Example: a total of 500, an old best of 120 and a new score of 150 give 500 +
        // 150 - 120 = 530.
        if (!RemoteFilesData.instance.IsLocalSong(songid) && 
            ! RemoteCfg.GetBool(RemoteCfg.Key.Level_Enable))
        {
            int totalScore = GetBestScore("Total");
            // A total of zero is treated as never computed, so it is rebuilt by summing every
            // remote song's stored best before the gain is added.
            if (totalScore == 0)
            {
                foreach (string id in RemoteFilesData.instance.songList.Keys)
                {
                    totalScore += GetBestScore(id);
                }
            }
            totalScore += score - GetBestScore(songid);
            PlayerPrefs.SetInt("bestscoreTotal", totalScore);
        }
		PlayerPrefs.SetInt("bestscore"+songid, score);
	}
	public int GetDiamonds(){
		return diamonds;
	}
	/// <summary>
	/// change may be negative; the new count is saved right away.
	/// </summary>
	public void IncreaseDiamonds(int change)
	{
		diamonds += change;
		PlayerPrefs.SetInt("diamonds",diamonds);
	}
	public void SetDiamonds(int amount){
		diamonds = amount;
		PlayerPrefs.SetInt("diamonds", amount);
	}
	/// <summary>
	/// Id 0 is always unlocked. Other ids are stored as ",id," pieces in one string, so searching
	/// with commas on both sides keeps 1 from matching 11; after unlocking 3 and 12 the string is
	/// ",3,,12,".
	/// </summary>
	public static bool IsOpenBall(int id)
	{
		return (id == 0 || PlayerPrefs.GetString("balls", string.Empty).Contains("," + id + ",")) ? true : false;
	}
	/// <summary>
	/// Does nothing for a ball that is already open. Otherwise it logs the purchase at the remote
	/// ball price, stores the unlock, optionally runs the ball achievements and selects the ball.
	/// </summary>
	public static void SetOpenBall(int id,bool achievement=true)
	{
		if (!IsOpenBall (id)) {
            AnalyticHelper.Item_Buy(Buy_Type.BALL, id.ToString(), RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball));
			PlayerPrefs.SetString ("balls", PlayerPrefs.GetString ("balls", string.Empty) + "," + id + ",");
            if (achievement) AchievementObj.CheckTypes(AchievementType.UNLOCK_BALL_5, AchievementType.UNLOCK_BALL_ALL);
			SetSelectedBall (id);
		}
	}
	public static int GetSelectedBall()
	{
		return PlayerPrefs.GetInt ("selected_ball", 0);
	}
	public static void SetSelectedBall(int id)
	{
        // Analytics fire only on an actual change; ChangeBall receives the id plus one.
        if (GetSelectedBall() != id)
        {
            AnalyticHelper.ChangeBall(id + 1);
            AnalyticHelper.Item_Usage(Buy_Type.BALL, id.ToString());
            PlayerPrefs.SetInt("selected_ball", id);
        }
	}
	public static bool IsOpenTheme(int id)
	{
		return (id == 0 || PlayerPrefs.GetString("themes", string.Empty).Contains("," + id + ",")) ? true : false;
	}
	/// <summary>
	/// Uses the same comma-delimited scheme as balls, without analytics or automatic selection.
	/// </summary>
	public static void SetOpenTheme(int id,bool achievement=true)
	{
		if (!IsOpenTheme (id)) {
			PlayerPrefs.SetString ("themes", PlayerPrefs.GetString ("themes", string.Empty) + "," + id + ",");
            if (achievement) AchievementObj.CheckTypes(AchievementType.UNLOCK_THEME_2, AchievementType.UNLOCK_THEME_ALL);
		}
	}

	public static int GetSelectedTheme(string songID)
	{
		// A positive remote Force_Theme overrides every song's own theme.
		return RemoteCfg.GetInt(RemoteCfg.Key.Force_Theme) > 0 ? RemoteCfg.GetInt(RemoteCfg.Key.Force_Theme) : RemoteFilesData.instance.songList[songID].theme;
	}

    /// <summary>
    /// A song's unlocked state is stored under a PlayerPrefs key equal to its id.
    /// </summary>
    public static void SetOpenSong(string id,bool achievement=true)
	{
		if (PlayerPrefs.GetString(id) != SONGTYPE.OPEN.ToString()) {

            Item item = RemoteFilesData.instance.songList[id];
            // A song whose default type is LOCK is logged at its diamond price; any other song is
            // logged at zero.
            if (item.type == SONGTYPE.LOCK.ToString())
                AnalyticHelper.Item_Buy(Buy_Type.SONG, item.name, item.diamonds);
            else AnalyticHelper.Item_Buy(Buy_Type.SONG, item.name, 0f);

            PlayerPrefs.SetString (id, SONGTYPE.OPEN.ToString());
            PlayerPrefs.SetInt("SongUnlockCount", SongUnlockCount()+1);
            if (achievement) AchievementObj.CheckTypes(AchievementType.UNLOCK_SONG_5, AchievementType.UNLOCK_SONG_10, AchievementType.UNLOCK_SONG_ALL);
		}
	}
	/// <summary>
	/// The stored state wins over def, and a missing or empty value falls back to def. Enum.Parse
	/// throws if the string is not a SONGTYPE name.
	/// </summary>
	public static SONGTYPE GetSongType(string id,string def){
		string songType = PlayerPrefs.GetString(id,def);
		if (songType==string.Empty) {
			songType=def;
		}
		return (SONGTYPE) Enum.Parse (typeof(SONGTYPE), songType);
	}
	public static int SongUnlockCount(){
		int count= PlayerPrefs.GetInt("SongUnlockCount",0);
		// Zero means not yet counted, so open songs are counted and the result is cached; when no
		// song is open, this recount runs on every call.
		if(count==0)
		{
			foreach (Item item in RemoteFilesData.instance.songList.Values) {
				if (GetSongType (item.path, item.type) == SONGTYPE.OPEN)
					count++;
			}
			PlayerPrefs.SetInt("SongUnlockCount",count);
		}
		return count;
	}
	public static int GetGameLevel(){
		return PlayerPrefs.GetInt("GameLevel",1);
	}
	/// <summary>
	/// Levels up to the last config index map to rule level 0, and later levels count up from
	/// there. Example: 5 configs give maxIndex 4, so level 4 gives 0 and level 7 gives 3.
	/// </summary>
	public static int GetGameRuleLevel(){
		int level = GetGameLevel();
		int maxIndex = GAME_CONFIG.config.Count -1;
		if (level > maxIndex)
			level -= maxIndex;
		else
			level = 0;
		return level;
	}
	public static void IncreaseGameLevel(){
		SetGameLevel(GetGameLevel()+1);
        if (GameController.c != null)
            SetBestScore(GameController.c.GetScore(), null);
		AnalyticHelper.LevelUp();
	}
	public static void SetGameLevel(int level){
		PlayerPrefs.SetInt("GameLevel",level);
	}
	/// <summary>
	/// Writes 1 when in level mode and 0 otherwise. While Enable_Endless is off, IsLevelMode stays
	/// true, so toggling has no effect on it.
	/// </summary>
	public static void SwitchGameMode(){
		if (IsLevelMode()) {
			PlayerPrefs.SetInt("GameMode",1);
		} else {
			PlayerPrefs.SetInt("GameMode",0);
		}
	}
	public static bool IsLevelMode(){
		return PlayerPrefs.GetInt("GameMode",0)==0 || ! RemoteCfg.GetBool(RemoteCfg.Key.Enable_Endless);
	}
}
