// After a fall: the continue screen (diamonds, video, count-down), the results screen and its rules.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultsTests : FreshEngine
{
	// The job: a fall with continues left opens the continue screen; paying 50 diamonds drops the ball back and the play
	// (score, music) goes on; the next fall's count-down runs out into the results, which save the best score.
	[Fact]
	public void PayingDiamondsContinuesThePlayAndTheCountRunningOutOpensTheResults()
	{
		OpenGame();
		CoreData.instance.SetDiamonds(100);
		// The ball lands three centred blocks, then is steered far off so that it falls.
		Steer(0, 3);
		Steer(10, 1);
		GameController gc = GameController.c;
		int score = gc.GetScore();
		Assert.False(gc.game);
		Assert.Equal("Continue?", TextAt("Canvas/ContinueUI(Clone)/ContinueText"));
		Assert.Equal("3", TextAt("Canvas/ContinueUI(Clone)/CountDown"));

		Host("click Canvas/ContinueUI(Clone)/Diamond");
		Host("release");
		Assert.Equal(50, CoreData.instance.GetDiamonds());
		Assert.Null(TextAt("Canvas/ContinueUI(Clone)/CountDown"));
		Assert.Equal("TAP TO START", TextAt("Canvas/GameUI/TapToStart"));
		float music = Spawner.s.savedMusicTime;
		Host("press 360 640");
		Assert.True(gc.game);
		Assert.Equal(score, gc.GetScore());
		// The music resumes from where it was saved, within 0.1 s.
		Assert.InRange(SuperpoweredSDK.instance.GetPosition(), music, music + 0.1f);
		Steer(0, 6);
		Assert.True(gc.GetScore() > score);
		Steer(10, 1);
		score = gc.GetScore();
		Assert.NotNull(TextAt("Canvas/ContinueUI(Clone)/CountDown"));

		// The count-down starts at 3, so 3.5 s runs it out.
		Host("wait 3.5");
		Assert.Null(TextAt("Canvas/ContinueUI(Clone)/CountDown"));
		Host("wait 1");
		Assert.Equal(score.ToString(), TextAt("Canvas/GameCompleted/Score"));
		Assert.Equal("Best: " + score, TextAt("Canvas/GameCompleted/BestScore"));
		Assert.Equal(score, PlayerPrefs.GetInt("bestscoreTotal"));
		// The 50 diamonds left after paying, plus the diamonds gathered in play.
		Assert.Equal(50 + gc.diamond, CoreData.instance.GetDiamonds());
		Assert.Equal(1, PlayerPrefs.GetInt("revive"));
	}

	// The results open with this score against a full score of 100 (the song's length in jumps) and a best before.
	static void Results(int score, int best = 0)
	{
		PlayerPrefs.SetInt("bestscoreTotal", best);
		// 100 s over 1 s per jump is a full score of 100, so the score equals the percentage.
		Spawner.s.fullTime = 100;
		Spawner.s.jumpTime = 1;
		GameController.c.IncreaseScore(score);
		Do(() => UIController.ui.gameover.SetActive(true));
	}

	/// <summary>
	/// Thresholds are 30, 60 and 100. In the last row, 40 does not beat the best of 50, so the 2
	/// stars kept before stay instead of 1.
	/// </summary>
	[Theory]
	[InlineData(29, 0, 0, 0)]
	[InlineData(30, 0, 0, 1)]
	[InlineData(59, 0, 0, 1)]
	[InlineData(60, 0, 0, 2)]
	[InlineData(99, 0, 0, 2)]
	[InlineData(100, 0, 0, 3)]
	[InlineData(40, 50, 2, 2)]
	public void StarsAreThirtySixtyAndAHundredPercentOfTheSongAndKeptUnlessTheBestIsBeaten(int score, int best, int before, int stars)
	{
		OpenGame();
		CoreData.SetBestStars(before, "Morning_Run.mp3");
		Results(score, best);
		Assert.Equal(stars, CoreData.GetBestStars("Morning_Run.mp3"));
	}

	[Theory]
	[InlineData(1, 50, 50, 50, 50)]
	[InlineData(0, 50, 40, 30, 90)]
	public void BestScoreIsTheTotalInLevelModeElsePerSongWithATotalOfTheServedSongs(int level, int morning, int neon, int local, int total)
	{
		Boot(home: true);
		// With Level_Enable 1 every song reads back the total. With 0, a lower score (20 after 50)
		// does not replace the best, and the total is 50 + 40 over the served songs only:
		// Local.mp3's 30 is left out.
		RemoteCfg.instance.RemoteDict[RemoteCfg.Key.Level_Enable] = level;
		RemoteFilesData.instance.localSongList["Local.mp3"] = new Item();
		PlayerPrefs.SetInt("bestscoreNeon_Lights.mp3", 40);
		CoreData.SetBestScore(50, "Morning_Run.mp3");
		CoreData.SetBestScore(20, "Morning_Run.mp3");
		CoreData.SetBestScore(30, "Local.mp3");
		Assert.Equal(morning, CoreData.GetBestScore("Morning_Run.mp3"));
		Assert.Equal(neon, CoreData.GetBestScore("Neon_Lights.mp3"));
		Assert.Equal(local, CoreData.GetBestScore("Local.mp3"));
		Assert.Equal(total, PlayerPrefs.GetInt("bestscoreTotal"));
	}

	// Shared, then replayed: the next results show the new play's score.
	[Fact]
	public void TheResultsAfterASharedOneAndAReplayShowTheNewScore()
	{
		OpenGame();
		Results(40);
		EngineHost.Run(1.5f);
		Assert.Equal("40", TextAt("Canvas/GameCompleted/Score"));
		Host("click Canvas/GameCompleted/Share");
		EngineHost.Run(0.5f);
		Host("click Canvas/GameCompleted/Replay");
		EngineHost.Run(1);
		Results(10);
		EngineHost.Run(1.5f);
		Assert.Equal("10", TextAt("Canvas/GameCompleted/Score"));
	}

	// Next song: the first locked song the diamonds buy or video song, else the other song with the fewest stars.
	[Theory]
	[InlineData(15, null, "Ocean Drive", "Video")]
	[InlineData(200, null, "Neon Lights", "Price")]
	[InlineData(0, "3,2,1,3,3,3", "Star Chaser", "Play")]
	public void TheResultsOfferTheNextSong(int diamonds, string openWithStars, string song, string button)
	{
		OpenGame();
		CoreData.instance.SetDiamonds(diamonds);
		if (openWithStars != null)
		{
			// The leading 0 is for the first song in songList. The given stars follow in list
			// order.
			string[] stars = ("0," + openWithStars).Split(',');
			int i = 0;
			foreach (string path in RemoteFilesData.instance.songList.Keys)
			{
				PlayerPrefs.SetString(path, "OPEN");
				CoreData.SetBestStars(int.Parse(stars[i++]), path);
			}
		}
		Results(0);
		Assert.Equal(song, TextAt("Canvas/GameCompleted/UnlockSong/Name"));
		// Only the expected button is active; the other two must be hidden.
		foreach (string b in new[] { "Video", "Price", "Play" })
			Assert.Equal(b == button, Find("Canvas/GameCompleted/UnlockSong/" + b).activeInHierarchy);
	}
}
