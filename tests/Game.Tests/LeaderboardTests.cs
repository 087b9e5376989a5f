/*
 * Runs the login and board flows against a local database file that FirebaseDatabase reads from
 * the data folder. The file is written by Seed or WriteDb before Boot. The Facebook identity and
 * friends come from environment variables set in the constructor, after the base constructor has
 * cleared them. Results are read back both from the database, through Snapshot and Db, and from
 * the board UI, through Rows. Tests that log in twice call Restart between logins, so the second
 * login has to find the account that the first one wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;
using Firebase.Database;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Leaderboard and account: Facebook login, the Firebase profile, friends and global boards, scores, backup and restore.
public class LeaderboardTests : FreshEngine
{
	/// <summary>
	/// Every board UI path starts under this prefix.
	/// </summary>
	const string Board = "Canvas/LeaderBoard(Clone)/";

	public LeaderboardTests()
	{
		// The player logs in as fb id 100, named Me. The friends include 999, which has no
		// account.
		Env("FACEBOOK_USER_ID", "100");
		Env("FACEBOOK_USER_NAME", "Me");
		Env("FACEBOOK_FRIENDS", "201,203,204,999");
	}

	static void Env(string name, string value)
	{
		Environment.SetEnvironmentVariable(name, value);
	}

	// Users (id, fbId or null, name, score on the board, "Total" unless named) as the game writes them: Users, Links, LeaderBoards.
	void Seed(params (string id, string fb, string name, int score)[] users)
	{
		// This overload puts each score on the "Total" board.
		Seed(users.Select(u => (u.id, u.fb, u.name, "Total", u.score)).ToArray());
	}

	/// <summary>
	/// Each user gets level 3 and one score on its board. For example, ("uA", "201", "Alice",
	/// "Total", 5000) gives Users/uA, with fbId 201 and score Total 5000, then Links/201 = uA, then
	/// LeaderBoards/Total/uA = 5000.
	/// </summary>
	void Seed((string id, string fb, string name, string board, int score)[] users)
	{
		var all = new Dictionary<string, object>();
		var links = new Dictionary<string, object>();
		var boards = new Dictionary<string, object>();
		foreach (var u in users)
		{
			var user = new Dictionary<string, object> { { "name", u.name }, { "level", 3 }, { "score", new Dictionary<string, object> { { u.board, u.score } } } };
			// Links maps a Facebook id to an account id, and only users that have an fb id get a
			// link.
			if (u.fb != null) { user["fbId"] = u.fb; links[u.fb] = u.id; }
			all[u.id] = user;
			if (!boards.ContainsKey(u.board)) boards[u.board] = new Dictionary<string, object>();
			((Dictionary<string, object>)boards[u.board])[u.id] = u.score;
		}
		// The whole database file is replaced by this tree.
		WriteDb(new Dictionary<string, object> { { "Users", all }, { "Links", links }, { "LeaderBoards", boards } });
	}

	void WriteDb(object tree)
	{
		File.WriteAllText(Path.Combine(dataPath, FirebaseDatabase.FileName), Json.Serialize(tree));
	}

	static DataSnapshot Snapshot(string path)
	{
		// The read blocks on Result.
		return FirebaseDatabase.DefaultInstance.RootReference.Child(path).GetValueAsync().Result;
	}

	static object Db(string path)
	{
		return Snapshot(path).Value;
	}

	static void Login(string button = "Canvas/Home/LeaderBoard/Login")
	{
		Host("click " + button);
		EngineHost.Run(1);
	}

	// The board's rows in order, "rank name".
	static string[] Rows()
	{
		// Only active rows count, and the template row named "BoardItem" is skipped.
		return Find(Board + "Scroll View/Viewport/Content").GetComponentsInChildren<BoardItem>()
			.Where(r => r.gameObject.activeInHierarchy && r.name != "BoardItem")
			.Select(r => r.rankText.text + " " + r.nameText.text).ToArray();
	}

	[Fact]
	public void GlobalBoardListsUsersInRankOrderAndLoginOfANewAccountWritesItsProfileAndRewardsOnce()
	{
		Seed(("uA", "201", "Alice", 5000), ("uB", "202", "Bob", 1200), ("uC", "203", "Carol", 3000));
		PlayerPrefs.SetInt("bestscoreTotal", 2000);
		Boot();
		Host("click Canvas/Bottom/LeaderBoard");
		EngineHost.Run(1);
		// Rows are sorted by score, not by the order they were seeded in.
		Assert.Equal(new[] { "1 Alice", "2 Carol", "3 Bob" }, Rows());
		Assert.True(Find(Board + "Window/Login").activeInHierarchy);
		int diamonds = CoreData.instance.GetDiamonds();

		// Logging in with id 100 creates a new account, because Links has no entry for 100.
		Login(Board + "Window/Login");
		string id = CoreUser.instance.user.auId;
		Assert.Equal("Me", Db("Users/" + id + "/name"));
		Assert.Equal("100", Db("Users/" + id + "/fbId"));
		Assert.Equal(id, Db("Links/100"));
		// Numbers come back from the database as long, so 2000 is compared as 2000L.
		Assert.Equal(2000L, Db("Users/" + id + "/score/Total"));
		Assert.Equal(2000L, Db("LeaderBoards/Total/" + id));
		Assert.Equal(1L, Db("Users/" + id + "/level"));
		Assert.Equal("1.0", Db("Users/" + id + "/version"));
		Assert.NotNull(Db("Users/" + id + "/lastDate"));
		// The backup taken at the login, before the reward: the diamonds shown (never saved yet: Diamond_Init).
		var gameData = (Dictionary<string, object>)Json.Deserialize((string)Db("Users/" + id + "/gameData"));
		Assert.Equal((1L, (long)diamonds), ((long)gameData["bonus_fb_login"], (long)gameData["diamonds"]));
		// The 20-diamond login reward is added after the backup.
		Assert.Equal(diamonds + 20, CoreData.instance.GetDiamonds());
		Assert.False(Find(Board + "Window/Login").activeInHierarchy);

		Restart();
		Boot();
		Login();
		// The second login finds the same account through Links/100 and does not pay the reward
		// again.
		Assert.Equal(id, CoreUser.instance.user.auId);
		Assert.Equal(diamonds + 20, CoreData.instance.GetDiamonds());
	}

	[Fact]
	public void BindReadsTheProfileAndSkipsScoresThatAreNoNumbers()
	{
		// Morning_Run is stored as the string "42" and Bad as "x".
		WriteDb(Json.Deserialize("{\"Users\":{\"uA\":{\"name\":\"Alice\",\"fbId\":\"201\",\"level\":7,\"lang\":\"vi\",\"version\":\"1.2\"," +
			"\"lastDate\":\"2024-01-02\",\"createdDate\":\"2023-05-06\",\"gameData\":\"{}\",\"score\":{\"Total\":5000,\"Morning_Run\":\"42\",\"Bad\":\"x\"}}}}"));
		UserEntry u = new UserEntry(Snapshot("Users/uA"));
		Assert.Equal(("uA", "201", "Alice", 7, "vi", "1.2"), (u.auId, u.fbId, u.name, u.level, u.lang, u.version));
		Assert.Equal(("2024-01-02", "2023-05-06", "{}"), (u.lastDate, u.createdDate, u.gameData));
		// The photo URL is built from fbId.
		Assert.Equal("https://graph.facebook.com/201/picture?type=normal", u.photoUrl);
		// "42" parses to a number, and "x" is left out.
		Assert.Equal(new Dictionary<string, int> { { "Total", 5000 }, { "Morning_Run", 42 } }, u.scores);
		// A missing user leaves auId null.
		Assert.Null(new UserEntry(Snapshot("Users/nobody")).auId);
	}

	[Fact]
	public void RestoreGameDataReplacesSongsScoresAndReceivedAchievementsAndSetsIntsAndStrings()
	{
		SetRemoteConfig(new Dictionary<string, object> { { "Level_Enable", 0 } });
		Boot();
		// This local progress and the received achievement are not in the backup, so the restore
		// must clear them.
		PlayerPrefs.SetString("Star_Chaser.mp3", "OPEN");
		PlayerPrefs.SetInt("beststarsStar_Chaser.mp3", 3);
		PlayerPrefs.SetInt("bestscoreStar_Chaser.mp3", 800);
		PlayerPrefs.SetInt("achie_STARS_1", (int)AchievementStatus.RECEIVED);
		// Level 9 becomes GameLevel. Neon_Lights 900 becomes bestscoreNeon_Lights.mp3 = 900, and
		// that song is opened.
		var u = new UserEntry { level = 9, scores = new Dictionary<string, int> { { "Neon_Lights", 900 } } };
		u.gameData = Json.Serialize(new Dictionary<string, object> {
			{ "diamonds", 321 }, { "noads", 1 }, { "selected_ball", "4" }, { "beststarsNeon_Lights.mp3", 2 },
			{ "achie_SCORE_100", (int)AchievementStatus.RECEIVED }, { "Midnight_Echo.mp3", "OPEN" }, { "balls", "0,4" } });
		Do(() => u.RestoreGameData());

		Assert.Equal(321, CoreData.instance.GetDiamonds());
		// The string "4" for selected_ball is stored as an int.
		Assert.Equal((1, 4, 2, 9), (PlayerPrefs.GetInt("noads"), PlayerPrefs.GetInt("selected_ball"), PlayerPrefs.GetInt("beststarsNeon_Lights.mp3"), PlayerPrefs.GetInt("GameLevel")));
		Assert.Equal((900, "OPEN"), (PlayerPrefs.GetInt("bestscoreNeon_Lights.mp3"), PlayerPrefs.GetString("Neon_Lights.mp3")));
		Assert.Equal(("OPEN", "0,4"), (PlayerPrefs.GetString("Midnight_Echo.mp3"), PlayerPrefs.GetString("balls")));
		Assert.Equal(("", 0, 0), (PlayerPrefs.GetString("Star_Chaser.mp3"), PlayerPrefs.GetInt("beststarsStar_Chaser.mp3"), PlayerPrefs.GetInt("bestscoreStar_Chaser.mp3")));
		Assert.Equal((int)AchievementStatus.RECEIVED, PlayerPrefs.GetInt("achie_SCORE_100"));
		// Received achievements that are missing from the backup are reset.
		Assert.NotEqual((int)AchievementStatus.RECEIVED, PlayerPrefs.GetInt("achie_STARS_1"));
	}

	[Fact]
	public void PausingBacksUpTheGameDataThatANewInstallOfTheAccountRestores()
	{
		SetRemoteConfig(new Dictionary<string, object> { { "Level_Enable", 0 } });
		PlayerPrefs.SetInt("bestscoreMorning_Run.mp3", 700);
		Boot();
		Login();
		Do(() => CoreData.SetOpenSong("Neon_Lights.mp3"));
		int diamonds = CoreData.instance.GetDiamonds();
		// Pausing while logged in writes the backup to the account.
		EngineHost.Pause(true);

		Restart();
		// Deleting every pref after Restart stands for a new install.
		PlayerPrefs.DeleteAll();
		Boot();
		// Before login only one song is open, so there is no second opened row.
		Assert.Null(Find("Canvas/Home/SongList/Scroll View/Viewport/Content/OpenedItem(Clone)#2"));
		Login();
		Assert.Equal(diamonds.ToString(), Find("Canvas/TopBar/Diamonds/Count").GetComponent<Text>().text);
		Assert.Equal(700, CoreData.GetBestScore("Morning_Run.mp3"));
		Assert.Equal("Neon Lights", Find("Canvas/Home/SongList/Scroll View/Viewport/Content/OpenedItem(Clone)#2/Name").GetComponent<Text>().text);
	}

	[Fact]
	public void FriendsAreTheLinkedAccountsWithAScoreRankedByItAndABetterScoreIsReported()
	{
		// Dan (204) has no Total score; 202 is no friend; 999 has no account.
		Seed(new[] { ("uA", "201", "Alice", "Total", 5000), ("uB", "202", "Bob", "Total", 9000), ("uC", "203", "Carol", "Total", 3000), ("uD", "204", "Dan", "Other", 10) });
		PlayerPrefs.SetInt("bestscoreTotal", 4000);
		Boot();
		Login();
		// Dan, 202 and 999 drop out, and Me with 4000 ranks between Alice and Carol.
		List<UserEntry> friends = CoreUser.instance.GetFriendList("Total");
		Assert.Equal(new[] { "Alice 1", "Me 2", "Carol 3" }, friends.Select(f => f.name + " " + f.ranks["Total"]));
		// The player's friend rank shows on the first opened song row.
		Assert.Equal("2", Find("Canvas/Home/SongList/Scroll View/Viewport/Content/OpenedItem(Clone)/Rank/Text").GetComponent<Text>().text);

		// 6000 goes to the board and to the profile, and it moves Me to rank 1.
		Do(() => CoreUser.instance.ReportScore(6000, "Morning_Run.mp3"));
		string id = CoreUser.instance.user.auId;
		Assert.Equal((6000L, 6000L), ((long)Db("LeaderBoards/Total/" + id), (long)Db("Users/" + id + "/score/Total")));
		Assert.Equal(1, CoreUser.instance.user.GetMyRank("Total"));
	}

	// Logged in, the global board shows the top 20 (you among them by your score) and your rank row when you are below.
	[Theory]
	[InlineData(1250, null)]
	[InlineData(50, "26")]
	public void GlobalBoardRanksAroundYourScore(int myScore, string myRow)
	{
		// There are 25 users, p1 to p25, each named "P" plus a score from 100 to 2500, and none
		// linked to Facebook.
		var users = Enumerable.Range(1, 25).Select(i => ("p" + i, (string)null, "P" + i * 100, i * 100)).ToArray();
		Seed(users);
		PlayerPrefs.SetInt("bestscoreTotal", myScore);
		Boot();
		Login();
		Host("click Canvas/Bottom/LeaderBoard");
		Host("click " + Board + "Window/Tabs/Global");
		EngineHost.Run(1);
		// 1250 puts Me at rank 13, inside the top 20, so no extra row is shown. 50 is below all 25
		// users, so the Me row shows 26.
		var expected = users.Select(u => (u.Item3, u.Item4)).Append(("Me", myScore)).OrderByDescending(u => u.Item2)
			.Take(20).Select((u, i) => (i + 1) + " " + u.Item1);
		Assert.Equal(expected, Rows());
		BoardItem me = Find(Board + "Window/Me").GetComponent<BoardItem>();
		Assert.Equal(myRow, me.gameObject.activeSelf ? me.rankText.text : null);
	}

	// Global opened right after a login, while the friends still load: the global board still comes once they are in.
	[Fact]
	public void GlobalBoardOpenedWhileFriendsStillLoadStillLoads()
	{
		Seed(("uA", "201", "Alice", 5000), ("uB", "202", "Bob", 1200));
		PlayerPrefs.SetInt("bestscoreTotal", 2000);
		Boot();
		Host("click Canvas/Home/LeaderBoard/Login");
		while (CoreUser.instance.user == null) EngineHost.Frame();
		Host("click Canvas/Bottom/LeaderBoard");
		// Global is clicked once during the friend load, then again after a second has run.
		Host("click " + Board + "Window/Tabs/Global");
		EngineHost.Run(1);
		Host("click " + Board + "Window/Tabs/Global");
		EngineHost.Run(1);
		Assert.Equal(new[] { "1 Alice", "2 Me", "3 Bob" }, Rows());
	}

	// A profile picture that is not square is rounded at its own size, around its centre.
	[Fact]
	public void RoundingAWidePictureKeepsItsSizeAndCentre()
	{
		// The picture is 40 × 20 and all red.
		var wide = new Texture2D(40, 20);
		for (int x = 0; x < 40; x++)
			for (int y = 0; y < 20; y++) wide.SetPixel(x, y, Color.red);
		Texture2D round = Util.RoundTexture(wide);
		Assert.Equal((40, 20), (round.width, round.height));
		// Pixels near the middle stay red, while one near the left edge turns clear.
		Assert.Equal((Color.red, Color.red, Color.clear), (round.GetPixel(19, 9), round.GetPixel(25, 9), round.GetPixel(2, 9)));
	}
}
