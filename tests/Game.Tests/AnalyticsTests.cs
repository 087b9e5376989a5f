// Analytics: what the game fires reaches Firebase Analytics (the stand-in keeps events and user properties), and
// AnalyticHelper's counting of play time and sessions.
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using Xunit;

public class AnalyticsTests : FreshEngine
{
	/// <summary>
	/// User properties are held as strings, so every count and time below is compared as text.
	/// </summary>
	static Dictionary<string, string> Properties => FirebaseAnalytics.UserProperties;

	[Fact]
	public void AGameThatStartsAndFallsSendsSongStartThenSongFailAndTheStartCountIsKept()
	{
		Boot();
		Host("click Canvas/Home/Play");
		EngineHost.Run(5);
		// Start, land on block 1 (x ±5; 18 px a unit at FingerSpeed 40), then steer off the track.
		Host("press 360 900");
		Host("wait 0.3");
		Host("move " + (360 + Spawner.s.blockList[1].transform.position.x * 18) + " 900");
		Host("wait 1");
		// 576 is 216 px right of the start, which is 12 units at 18 px a unit.
		Host("move 576 900");
		Host("wait 2");
		// The game flag being off shows that the steer ended the run.
		Assert.False(GameController.c.game);

		List<string> names = FirebaseAnalytics.LoggedEvents.Select(e => e.Name).ToList();
		int fail = names.IndexOf("song_fail");
		// If song_start is missing or comes after song_fail, this range fails; if song_fail is
		// missing, fail is -1, the range becomes 0 to -2 and nothing passes.
		Assert.InRange(names.IndexOf("song_start"), 0, fail - 1);
		Dictionary<string, object> p = FirebaseAnalytics.LoggedEvents[fail].Parameters;
		Assert.Equal("Morning Run", p["song_name"]);
		// Whole-number parameters are stored as long, so the score is checked against 2L and
		// against the game's own GetScore cast to long.
		Assert.Equal(2L, p["score"]);
		Assert.Equal((long)GameController.c.GetScore(), p["score"]);
		Assert.Equal("Normal", p["stage"]);
		string started = Properties["song_start"];
		// song_start holds the number of song_start events fired so far.
		Assert.Equal(names.Count(n => n == "song_start").ToString(), started);
		// Opening a second song here is what makes song_buy read 2 on the next launch.
		Do(() => CoreData.SetOpenSong("Neon_Lights.mp3"));

		Restart();
		Boot();
		// The start count survives the restart, and no new game is started before this check.
		Assert.Equal(started, Properties["song_start"]);
		Assert.Equal("2", Properties["song_buy"]);
		Host("click Canvas/DailyGift(Clone)/Window/Claim");
		EngineHost.Run(2);
		// After the daily gift is claimed, cown matches the diamond count shown in the top bar.
		Assert.Equal(TextAt("Canvas/TopBar/Diamonds/Count"), Properties["cown"]);
	}

	[Fact]
	public void PlayDurationAddsUpIntoPlayTimeAndIsKeptForTheNextRun()
	{
		Boot();
		Do(() => AnalyticHelper.instance.IncreasePlayDuration(7));
		Do(() => AnalyticHelper.instance.IncreasePlayDuration(5));
		// 7 + 5 = 12 seconds of play.
		Assert.Equal("12", Properties["play_time"]);
		Restart();
		Boot();
		Assert.Equal("12", Properties["play_time"]);
		Do(() => AnalyticHelper.instance.IncreasePlayDuration(3));
		// The 12 seconds kept from the last run plus 3 gives 15.
		Assert.Equal("15", Properties["play_time"]);
	}

	[Fact]
	public void EachRunIsANewSessionAndTotalTimeCountsEverySecondOnce()
	{
		Boot(seconds: 10);
		AnalyticHelper a = AnalyticHelper.instance;
		Assert.Equal(1, a.sessionID);
		// sessionDuration counts whole seconds, so 10 seconds of running may read as 9 or 10.
		Assert.InRange(a.sessionDuration, 9, 10);
		// A pause saves: the session so far goes into total_time.
		EngineHost.Pause(true);
		Assert.Equal(a.sessionDuration.ToString(), Properties["total_time"]);
		Assert.Equal(a.sessionDuration.ToString(), Properties["session_duration"]);
		Assert.Equal("1", Properties["session"]);
		EngineHost.Pause(false);
		EngineHost.Run(5);
		int first = a.sessionDuration;
		// The 10 seconds from boot plus the 5 run after the pause.
		Assert.InRange(first, 14, 15);
		// Quitting adds only the seconds since the pause.
		Restart();
		Boot(seconds: 4);
		a = AnalyticHelper.instance;
		Assert.Equal(2, a.sessionID);
		// In the new session, total_time starts from the first session's full count. For example,
		// 15 from the first run plus 4 seconds now gives 19 at the next pause.
		Assert.Equal(first.ToString(), Properties["total_time"]);
		EngineHost.Pause(true);
		Assert.Equal((first + a.sessionDuration).ToString(), Properties["total_time"]);
		Assert.Equal("2", Properties["session"]);
		Assert.InRange(a.sessionDuration, 3, 4);
	}
}
