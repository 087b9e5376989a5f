/*
 * Drives the daily gift, the free-gift panel and achievements, both through host clicks and
 * through direct calls. Diamond counts are compared with the balance read just after Boot, so
 * every reward shows as a difference. The UI constants are path prefixes, and repeated clones are
 * told apart by "#2", "#3" and so on, with the first clone left bare. Achievement state is checked
 * both on the objects and in PlayerPrefs under "achie_" plus the type, and those prefs survive
 * Restart.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GiftAchievementTests : FreshEngine
{
	const string Gift = "Canvas/DailyGift(Clone)/Window/";
	const string List = "Canvas/Achievements/Scroll View/Viewport/Content/";
	const string Free = "Canvas/FreeVideo(Clone)/";

	static int Diamonds() => CoreData.instance.GetDiamonds();

	[Fact]
	public void DailyGiftOnceADayAndAReachedAchievementIsClaimedFromTheList()
	{
		// A retry count of 100, set before Boot, marks both retry achievements as reached when the
		// game loads.
		PlayerPrefs.SetInt("retry", 100);
		Boot();
		int start = Diamonds();
		Assert.Equal("3", TextAt("Canvas/Bottom/Achievements/Badge/Text"));
		// Claiming the first daily gift adds 20 diamonds and hides the Claim button.
		Host("click " + Gift + "Claim");
		Assert.Equal(start + 20, Diamonds());
		Assert.False(Find(Gift + "Claim").activeSelf);
		// A countdown in "hh : mm : ss" form replaces the button.
		Assert.Matches(@"^\d\d : \d\d : \d\d$", TextAt(Gift + "NextGift/Time"));
		Host("click " + Gift + "Close");
		EngineHost.Run(0.5f);
		// Reopened the same day, the gift still shows no Claim button.
		Host("click Canvas/Bottom/DailyGift");
		EngineHost.Run(0.5f);
		Assert.False(Find(Gift + "Claim").activeSelf);

		Host("click Canvas/Bottom/Achievements");
		EngineHost.Run(0.1f);
		Assert.Equal("Log in with Facebook", TextAt(List + "Item(Clone)/Title"));
		Assert.Equal("Retry 50 times", TextAt(List + "Item(Clone)#2/Title"));
		// The fourth row shows its progress with the current count coloured, 0 out of 100.
		Assert.Equal("<color='#00F8FE'>0</color>/100", TextAt(List + "Item(Clone)#4/Status/Text"));
		// Claiming Retry 50 pays another 20 and saves RECEIVED in its pref.
		Host("click " + List + "Item(Clone)#2/Claim");
		Assert.Equal(start + 40, Diamonds());
		Assert.True(Find(List + "Item(Clone)#2/Claimed").activeSelf);
		Assert.False(Find(List + "Item(Clone)#2/Claim").activeSelf);
		Assert.Equal((int)AchievementStatus.RECEIVED, PlayerPrefs.GetInt("achie_RETRY_50"));
		// Reopened, the list is sorted again: the reused rows show their own achievement's state.
		Host("click Canvas/Achievements/Close");
		Host("click Canvas/Bottom/Achievements");
		Assert.Equal("Retry 100 times", TextAt(List + "Item(Clone)#2/Title"));
		Assert.True(Find(List + "Item(Clone)#2/Claim").activeSelf);
		Assert.False(Find(List + "Item(Clone)#2/Claimed").activeSelf);
		Assert.Equal("Retry 50 times", TextAt(List + "Item(Clone)#3/Title"));
		Assert.True(Find(List + "Item(Clone)#3/Claimed").activeSelf);

		Restart();
		Boot();
		// The gift was claimed today, so no popup opens at Boot, and the badge drops from 3 to 2.
		Assert.Null(Find("Canvas/DailyGift(Clone)"));
		Assert.Equal(AchievementStatus.RECEIVED, AchievementObj.GetByType(AchievementType.RETRY_50).status);
		Assert.Equal("2", TextAt("Canvas/Bottom/Achievements/Badge/Text"));
	}

	[Fact]
	public void FreeGiftGivesTheHourlyDiamondsOnceAndAVideosReward()
	{
		Boot();
		Host("click Canvas/TopBar/FreeVideo");
		EngineHost.Run(0.1f);
		Assert.Equal(new[] { "20 diamonds", "Ball 6", "Ball 7", "Ocean Drive" },
			Enumerable.Range(1, 4).Select(i => TextAt(Free + "Scroll View/Viewport/Content/Item(Clone)" + (i > 1 ? "#" + i : "") + "/Title")));
		Assert.Equal("Free", TextAt(Free + "Window/Hourly/Btn/Text"));
		int start = Diamonds();
		// The second click pays nothing, so the balance is up by 20 only once.
		Host("click " + Free + "Window/Hourly/Btn");
		Host("click " + Free + "Window/Hourly/Btn");
		Assert.Equal(start + 20, Diamonds());
		// The button turns into a countdown that reads just under 30 minutes.
		Assert.Matches(@"^29 : 5\d$", TextAt(Free + "Window/Hourly/Btn/Text"));
		// The first row's video reward adds another 20.
		Host("click " + Free + "Scroll View/Viewport/Content/Item(Clone)/Btn");
		EngineHost.Run(0.1f);
		Assert.Equal(start + 40, Diamonds());
		Host("click " + Free + "Window/Close");
		EngineHost.Run(0.5f);
		Assert.Null(Find("Canvas/FreeVideo(Clone)"));
		// Closing the panel is recorded in Configuration.
		Assert.Equal(Configuration.FreeGifts.CLOSE, Configuration.instance.showFreeGifts);
	}

	// The claimed day and date kept in prefs (null: never claimed), days from now, the day offered (-1: none).
	[Theory]
	[InlineData(null, 0, 0)]
	[InlineData(0, 0, -1)]
	[InlineData(0, -1, 1)]
	[InlineData(1, -1, 2)]
	[InlineData(1, -2, 0)]
	[InlineData(2, -1, 0)]
	[InlineData(0, 2, -1)]
	public void DailyGiftActiveDay(int? claimed, int days, int expected)
	{
		// The claimed date is shifted by days. For example, day 1 claimed yesterday offers day 2,
		// while day 1 claimed two days ago offers 0. GetActiveDay is called twice to show that
		// reading does not change the result.
		if (claimed != null) Configuration.SetDailyGift(claimed.Value, DateTime.Now.AddDays(days).ToString());
		Assert.Equal(expected, DailyGift.GetActiveDay());
		Assert.Equal(expected, DailyGift.GetActiveDay());
	}

	// Reaching amount (best score, open songs, open balls, retries) against the achievement's goal.
	[Theory]
	[InlineData(AchievementType.SCORE_250, 249, AchievementStatus.LOCK, 249)]
	[InlineData(AchievementType.SCORE_250, 300, AchievementStatus.UNLOCK, 250)]
	[InlineData(AchievementType.UNLOCK_SONG_5, 4, AchievementStatus.LOCK, 4)]
	[InlineData(AchievementType.UNLOCK_SONG_5, 5, AchievementStatus.UNLOCK, 5)]
	[InlineData(AchievementType.UNLOCK_BALL_5, 4, AchievementStatus.LOCK, 4)]
	[InlineData(AchievementType.UNLOCK_BALL_5, 6, AchievementStatus.UNLOCK, 5)]
	[InlineData(AchievementType.RETRY_50, 49, AchievementStatus.LOCK, 49)]
	[InlineData(AchievementType.RETRY_50, 51, AchievementStatus.UNLOCK, 50)]
	public void AchievementStatusPerKind(AchievementType type, int amount, AchievementStatus status, int current)
	{
		Boot();
		Item[] songs = RemoteFilesData.instance.songList.Values.ToArray();
		// For the score kind, the best score is set on the second song.
		if (type == AchievementType.SCORE_250) CoreData.SetBestScore(amount, songs[1].path);
		// For the song kind, the first amount songs are opened and the rest locked.
		for (int i = 0; type == AchievementType.UNLOCK_SONG_5 && i < songs.Length; i++)
			PlayerPrefs.SetString(songs[i].path, (i < amount ? SONGTYPE.OPEN : SONGTYPE.LOCK).ToString());
		// For the ball kind, amount − 1 ids are appended in ",i," form.
		for (int i = 1; type == AchievementType.UNLOCK_BALL_5 && i < amount; i++)
			PlayerPrefs.SetString("balls", PlayerPrefs.GetString("balls", "") + "," + i + ",");
		if (type == AchievementType.RETRY_50) PlayerPrefs.SetInt("retry", amount);
		AchievementObj obj = AchievementObj.GetByType(type);
		// The current count is capped at the goal, so 300 shows 250, 6 shows 5 and 51 shows 50.
		// The status is saved in the pref as well.
		obj.UpdateStatus(true);
		Assert.Equal(status, obj.status);
		Assert.Equal(current, obj.current);
		Assert.Equal((int)status, PlayerPrefs.GetInt("achie_" + type));
	}

	[Fact]
	public void CheckTypesUnlocksReachedOnesWithAPopupSavedForSongsAndBalls()
	{
		Boot();
		int start = Diamonds();
		PlayerPrefs.SetInt("retry", 50);
		PlayerPrefs.SetString("balls", ",1,,2,,3,,4,");
		// CheckTypes runs on the loop so that its popups are created there.
		Do(() => AchievementObj.CheckTypes(AchievementType.RETRY_50, AchievementType.RETRY_100, AchievementType.UNLOCK_BALL_5));
		Assert.Equal(AchievementStatus.UNLOCK, AchievementObj.GetByType(AchievementType.RETRY_50).status);
		Assert.Equal(AchievementStatus.LOCK, AchievementObj.GetByType(AchievementType.RETRY_100).status);
		Assert.Equal(AchievementStatus.UNLOCK, AchievementObj.GetByType(AchievementType.UNLOCK_BALL_5).status);
		// Two achievements unlock, but only one popup exists, the one for Retry 50.
		Assert.Null(Find("Canvas/AchievementPopUp(Clone)#2"));
		Assert.Equal("Retry 50 times", TextAt("Canvas/AchievementPopUp(Clone)/Window/Name"));
		Assert.Equal("20", TextAt("Canvas/AchievementPopUp(Clone)/Window/Diamond"));

		Host("click Canvas/AchievementPopUp(Clone)/Window/Claim");
		EngineHost.Run(0.5f);
		Assert.Equal(start + 20, Diamonds());
		Assert.Null(Find("Canvas/AchievementPopUp(Clone)"));
		PlayerPrefs.SetInt("retry", 100);
		// An achievement already received is not unlocked again, and no popup opens.
		Do(() => AchievementObj.CheckTypes(AchievementType.RETRY_50));
		Assert.Equal(AchievementStatus.RECEIVED, AchievementObj.GetByType(AchievementType.RETRY_50).status);
		Assert.Null(Find("Canvas/AchievementPopUp(Clone)"));

		// Perfect landings in a row: the best streak is kept, ten of them reach "Make 10 perfect hits" in the game.
		Host("click Canvas/Home/Play");
		EngineHost.Run(5);
		// Five centred landings, then one off centre, then one more: the kept best streak stays 5,
		// not 1.
		Steer(0, 5);
		Steer(1.2f, 1);
		Steer(0, 1);
		Assert.Equal(5, AchievementObj.GetByType(AchievementType.PERFECT_10).current);
		// Nine more centred landings make a streak of 10, and the popup opens on OverlayCanvas
		// during play.
		Steer(0, 9);
		Assert.Equal("Make 10 perfect hits", TextAt("Canvas/OverlayCanvas/AchievementPopUp(Clone)/Window/Name"));
		Host("click Canvas/OverlayCanvas/AchievementPopUp(Clone)/Window/Claim");
		Assert.Equal(start + 70, Diamonds());
	}
}
