/*
 * Holds one player's profile and scores and moves them between PlayerPrefs and a Firebase Realtime
 * Database tree. User records sit under /Users/<id>, per-board scores under
 * /LeaderBoards/<board>/<id>, and id links under /Links. Entries are built from a signed-in user,
 * a leaderboard row, or a full user snapshot via Bind. SaveProfiles, SaveScores and Backup batch
 * their writes into one path-keyed dictionary passed to UpdateValues, while RestoreGameData
 * replays Backup's stored JSON into PlayerPrefs. Ranks are not computed here; SetMyRank asks
 * CoreUser to fetch the friend list for a board.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Firebase.Database;
using Firebase.Auth;
using Facebook.MiniJSON;
using Facebook.Unity;

public class UserEntry
{
	public string auId;
	public string fbId;
	public string name;
	/// <summary>
	/// Best score per board id, with the key Total holding the total passed to SaveScores.
	/// </summary>
	public Dictionary<string, int> scores = new Dictionary<string, int>();
	/// <summary>
	/// Rank per board; a 0 or a missing key makes GetMyRank request a refresh.
	/// </summary>
	public Dictionary<string, long> ranks = new Dictionary<string, long>();
	public string photoUrl;

	/// <summary>
	/// Raw JSON of saved settings as read by Bind; RestoreGameData parses it.
	/// </summary>
	public string gameData;
	/// <summary>
	/// Written to the user tree by the next Backup, then cleared so it is sent once.
	/// </summary>
	public string createdDate;
	public string lastDate;
	public int level;
	public string lang;
	public string version;

	public UserEntry()
	{

	}
	/// <summary>
	/// Builds a leaderboard row whose snapshot key is the user id and whose value is the score. A
	/// value that will not parse as int is logged and leaves the score unset, though the rank is
	/// already stored.
	/// </summary>
	public UserEntry(DataSnapshot snapshot, string boardid, long rank)
	{
		try
		{
				auId = snapshot.Key;
				ranks[boardid] = rank;
				scores[boardid] = int.Parse(snapshot.Value.ToString());
		}
		catch (Exception ex)
		{
			Debug.Log(ex.ToString());
		}
	}

	/// <summary>
	/// Builds the entry for a signed-in user, with a large-size profile picture for fbId, and
	/// passes it to the leaderboard UI if one exists.
	/// </summary>
	public UserEntry(FirebaseUser user, string fbId)
	{
		this.auId = user.UserId;
		this.fbId = fbId;
		this.name = user.DisplayName;
		this.photoUrl = "https://graph.facebook.com/" + fbId + "/picture?type=large";
		if (LeaderBoardUI.instance != null)
		{
			LeaderBoardUI.instance.SetProfilePhoto(photoUrl);
		}
	}

	public UserEntry(DataSnapshot snapshot) //for load leaderboard
	{
		Bind(snapshot);
	}

	//for load user profile
	public void Bind(DataSnapshot snapshot)
	{
		// A snapshot with a null value leaves every field untouched. Each child is copied only
		// when present, so fields already set survive a missing child, and score entries or a
		// level that fail to parse are skipped silently.
		if (snapshot.Value != null)
		{
			auId = snapshot.Key;
			if (snapshot.Child("fbId").Value != null)
			{
				fbId = snapshot.Child("fbId").Value.ToString();
				// Normal-size picture here, unlike the large one used for a signed-in user.
				photoUrl = "https://graph.facebook.com/" + fbId + "/picture?type=normal";
			}

			if (snapshot.Child("name").Value != null)
			{
				name = snapshot.Child("name").Value.ToString();
			}
			if (snapshot.Child("score").Value != null)
			{
				var score = (IDictionary<string, System.Object>)snapshot.Child("score").Value;
				foreach (var pair in score)
				{
					try
					{
						scores[pair.Key] = int.Parse(pair.Value.ToString());
					}
					catch
					{
					}
				}
			}

			if (snapshot.Child("gameData").Value != null)
			{
				gameData = snapshot.Child("gameData").Value.ToString();
			}
			if (snapshot.Child("lastDate").Value != null)
			{
				lastDate = snapshot.Child("lastDate").Value.ToString();
			}
			if (snapshot.Child("createdDate").Value != null)
			{
				createdDate = snapshot.Child("createdDate").Value.ToString();
			}
			if (snapshot.Child("lang").Value != null)
			{
				lang = snapshot.Child("lang").Value.ToString();
			}
			if (snapshot.Child("level").Value != null)
			{
				try
				{
					level = int.Parse(snapshot.Child("level").Value.ToString());
				}
				catch
				{
				}
			}
			if (snapshot.Child("version").Value != null)
			{
				version = snapshot.Child("version").Value.ToString();
			}
		}
	}

	/// <summary>
	/// Skipped without auId. Sends name, fbId with its Links entry, and every score both to the
	/// user's score node and to the matching leaderboard in one UpdateValues call. For example,
	/// scores {Total: 90} yield /Users/&lt;id&gt;/score = {Total: 90} and
	/// /LeaderBoards/Total/&lt;id&gt; = 90.
	/// </summary>
	public void SaveProfiles()
	{
		if (auId != null)
		{
			var profiles = new Dictionary<string, System.Object>();
			string userTree = "/Users/" + auId;

			profiles[userTree + "/name"] = name;
			if (fbId != null)
			{
				profiles[userTree + "/fbId"] = fbId;
				profiles["/Links/" + fbId] = auId;
			}
			if (scores != null)
			{
				var userScores = new Dictionary<string, System.Object>();
				foreach (var pair in scores)
				{
					userScores[pair.Key] = pair.Value;
					profiles["/LeaderBoards/" + pair.Key + "/" + auId] = pair.Value;
				}
				profiles[userTree + "/score"] = userScores;
			}
			FirebaseSDK.instance.UpdateValues(profiles);
		}
	}

	/// <summary>
	/// Updates the local board and Total entries and mirrors both to the leaderboards and the
	/// user's score node, along with the current game level. It then requests fresh ranks for both
	/// boards.
	/// </summary>
	public void SaveScores(string boardId, int score,int total)
	{
		scores[boardId] = score;
		scores["Total"] = total;
		var scoreUpdates = new Dictionary<string, System.Object>();
		scoreUpdates["/LeaderBoards/" + boardId + "/" + auId] = score;
		scoreUpdates["/LeaderBoards/Total/" + auId] = total;

		scoreUpdates["/Users/" + auId + "/score/" + boardId] = score;
		scoreUpdates["/Users/" + auId + "/score/Total"] = total;
		scoreUpdates["/Users/" + auId + "/level"] = CoreData.GetGameLevel();
		FirebaseSDK.instance.UpdateValues(scoreUpdates);
		SetMyRank(boardId);
		SetMyRank("Total");
	}


	/// <summary>
	/// Uploads a settings snapshot plus language, level, local timestamp and app version.
	/// createdDate is sent only on the first backup after it was set, then nulled so later backups
	/// leave it alone.
	/// </summary>
	public void Backup() {

		var changes = new Dictionary<string, System.Object>();
		changes["/Users/" + auId +"/gameData"] = GetGameData();
		changes["/Users/" + auId + "/lang"] = Configuration.GetLanguageID();
		changes["/Users/" + auId + "/level"] = CoreData.GetGameLevel();
		changes["/Users/" + auId + "/lastDate"] = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		changes["/Users/" + auId + "/version"] = Application.version;
		if (createdDate != null)
		{
			changes["/Users/" + auId + "/createdDate"] = createdDate;
			createdDate = null;
		}

		FirebaseSDK.instance.UpdateValues(changes);
	}

	/// <summary>
	/// Returns 0 when the board still has no cached rank after the refresh request.
	/// </summary>
	public long GetMyRank(string boardID){
		if(!ranks.ContainsKey(boardID) || ranks[boardID] == 0){
			SetMyRank(boardID);
		}

		if(ranks.ContainsKey(boardID)){
			return ranks[boardID];
		} else {
			return 0;
		}
	}
	public void SetMyRank(string boardID){
		CoreUser.instance.GetFriendList(boardID);
	}
	/// <summary>
	/// Packs PlayerPrefs values into JSON; diamonds default to the remote initial amount when
	/// unset.
	/// </summary>
	private string GetGameData() { //gameconfig
		var gdata = new Dictionary<string, System.Object>();
		gdata["noads"] = PlayerPrefs.GetInt("noads");
		gdata["bonus_fb_login"] = PlayerPrefs.GetInt("bonus_fb_login");
		gdata["bonus_sharing"] = PlayerPrefs.GetInt("bonus_sharing");
		gdata["diamonds"] = PlayerPrefs.GetInt("diamonds", RemoteCfg.GetInt(RemoteCfg.Key.Diamond_Init));
		gdata["themes"] = PlayerPrefs.GetString("themes");
		gdata["selected_theme"] = PlayerPrefs.GetInt("selected_theme");
		gdata["balls"] = PlayerPrefs.GetString("balls");
		gdata["selected_ball"] = PlayerPrefs.GetInt("selected_ball");
		gdata["RateLater"] = PlayerPrefs.GetInt("RateLater", 0);
		gdata["dailygift_number"] = PlayerPrefs.GetInt("dailygift_number");
		gdata["dailygift_date"] = PlayerPrefs.GetString("dailygift_date");
		gdata["retry"] = PlayerPrefs.GetInt("retry");
		gdata["revive"] = PlayerPrefs.GetInt("revive");
		gdata["istop1"] = PlayerPrefs.GetInt("istop1");
		gdata["perfect_count"] = PlayerPrefs.GetInt("perfect_count");

		//songs and scores
		foreach (var song in RemoteFilesData.instance.songList.Values)
		{
			// For open songs the best stars are always saved, but the song's own string key only
			// when no score exists for its board; scored boards regain their OPEN state from
			// scores during restore.
			if(CoreData.GetSongType(song.path,song.type) == SONGTYPE.OPEN){
				gdata["beststars"+song.path] = PlayerPrefs.GetInt("beststars"+song.path);
				if(!scores.ContainsKey(Util.SongToBoardId(song.path))){
					gdata[song.path] = PlayerPrefs.GetString(song.path);
				}
			}
		}
		//achievements
		foreach (AchievementObj ach in CoreData.instance.achievementList)
		{
			// Only received achievements carry their status.
			if(ach.status == AchievementStatus.RECEIVED){
				gdata[AchievementObj.PRE_STATUS + ach.type.ToString()] = PlayerPrefs.GetInt(AchievementObj.PRE_STATUS + ach.type.ToString(), 0);
			}
		}
		return Utilities.ToJson(gdata);
	}

	/// <summary>
	/// Overwrites local progress from the backup. It resets the open song counter, sets the level
	/// when positive, and wipes best score, stars and state for every known song. It then rebuilds
	/// best score and OPEN state from scores, clears achievement statuses and applies each saved
	/// key. An exception is logged and ends the restore part-way, with earlier writes not undone.
	/// </summary>
	public void RestoreGameData() {
		try
		{
			if (gameData != null)
			{
				var data = Json.Deserialize(gameData);
				if (data != null)
				{
					PlayerPrefs.SetInt("opened_song_total", 0);

					if (level > 0)
					{
						PlayerPrefs.SetInt("GameLevel", level);
					}
					if (scores != null)
					{
						foreach (var song in RemoteFilesData.instance.songList.Values)
						{
							PlayerPrefs.DeleteKey("bestscore"+song.path);
							PlayerPrefs.DeleteKey("beststars" + song.path);
							PlayerPrefs.DeleteKey(song.path);
						}

						foreach (var pair in scores)
						{

							// Each board, Total included, is written back under the song id that
							// Util.BoardToSongId gives for it.
							PlayerPrefs.SetInt("bestscore" + Util.BoardToSongId(pair.Key), pair.Value);
							PlayerPrefs.SetString(Util.BoardToSongId(pair.Key), SONGTYPE.OPEN.ToString());
						}
					}

					//clear recieved achievements
					foreach (AchievementObj ach in CoreData.instance.achievementList)
					{
						PlayerPrefs.DeleteKey(AchievementObj.PRE_STATUS + ach.type.ToString());
					}

					// The cast assumes the JSON root is an object; anything else throws and lands
					// in the catch.
					var allPref = (Dictionary<string, System.Object>)data;
					foreach (var pair in allPref) {
						switch (pair.Key)
						{
							// Diamonds go through CoreData rather than a direct pref write; an
							// unparsable value is ignored.
							case "diamonds":
								int newDia = 0;
								if (int.TryParse(pair.Value.ToString(), out newDia))
								{
									CoreData.instance.SetDiamonds(newDia);
								}
								break;
							case "noads":
							case "bonus_fb_login":
							case "bonus_sharing":
							case "selected_theme":
							case "selected_ball":
							case "dailygift_number":
							case "RateLater":
							case "retry":
							case "revive":
							case "istop1":
							case "perfect_count":
								DataUpdate_Int(pair);
								break;
							default:
								// Known numeric keys, and any key containing beststars, bestscore
								// or the achievement prefix, are stored as ints; every other key,
								// song states included, is stored as a string.
								if ( pair.Key.Contains("beststars") || pair.Key.Contains("bestscore") || pair.Key.Contains(AchievementObj.PRE_STATUS) ) {
									DataUpdate_Int(pair);
								} else {
									PlayerPrefs.SetString(pair.Key, pair.Value.ToString());
								}
								break;
						}
					}
				}
				// Runs whenever gameData is present, even if it deserialized to null.
				CoreData.instance.UpdateAchievement();
				PlayerPrefs.Save();
			}
		}
		catch (Exception ex) {
			Debug.Log("RestoreGameData Error:" + ex.ToString());
		}
	}

	/// <summary>
	/// Writes only when the value parses as int; otherwise the existing pref stays.
	/// </summary>
	void DataUpdate_Int(KeyValuePair<string, object> pair) {
		int intValue = 0;
		if (int.TryParse(pair.Value.ToString(), out intValue)) {
			PlayerPrefs.SetInt(pair.Key, intValue);
		}
	}

	/// <summary>
	/// Starts removals for the user tree, the Total row and each known song's board row without
	/// waiting on them.
	/// </summary>
	public void Delete() {
		if (auId != null)
		{
			var userTree = "/Users/" + auId;
			FirebaseSDK.instance.db.Child(userTree).RemoveValueAsync();
			FirebaseSDK.instance.db.Child("/LeaderBoards/Total/" + auId).RemoveValueAsync();
			foreach (var song in RemoteFilesData.instance.songList.Values)
			{
				FirebaseSDK.instance.db.Child("/LeaderBoards/" + Util.SongToBoardId(song.path) + "/" + auId).RemoveValueAsync();
			}
		}
	}
}
