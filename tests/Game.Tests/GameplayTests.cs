// Gameplay in Theme1: a level played through, a fall into the death trigger, and the rules the play rests on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameplayTests : FreshEngine
{
	[Fact]
	public void AutoplayPlaysTheFirstLevelThroughAndTheNextLevelStarts()
	{
		// Autoplay steers the ball, so the level can run with no input after the start tap.
		OpenGame(autoplay: true);
		Assert.Equal("TAP TO START", TextAt("Canvas/GameUI/TapToStart"));
		Assert.Equal("1", TextAt("Canvas/LevelUI/LevelBar/CurrentLevel"));
		Assert.Equal("2", TextAt("Canvas/LevelUI/LevelBar/NextLevel"));
		// A press followed by a release is the tap that starts the game.
		Host("press 360 640");
		Host("release");
		Assert.True(GameController.c.game);
		Assert.Null(TextAt("Canvas/GameUI/TapToStart"));

		// The music runs from the song's start time (0.5 s); one hop a beat (120 bpm).
		EngineHost.Run(1);
		// The start time of 0.5 s plus 1 s run gives a position of about 1.5, within ±0.05.
		Assert.InRange(SuperpoweredSDK.instance.GetPosition(), 1.45f, 1.55f);
		int hits = Ball.b.hitCount;
		EngineHost.Run(2);
		// At 120 bpm there are two beats a second, so 2 s adds 4 hits.
		Assert.Equal(hits + 4, Ball.b.hitCount);

		while (!GameController.c.isBoost) EngineHost.Frame();
		Assert.True(UIController.ui.levelUI.progressBar.fillAmount > 0.8f);
		// It waits at most 900 frames for the level to change.
		for (int i = 0; i < 60 * 15 && CoreData.GetGameLevel() == 1; i++) EngineHost.Frame();
		EngineHost.Run(3);
		int score = GameController.c.GetScore();
		Assert.Equal(2, CoreData.GetGameLevel());
		Assert.True(score > 0);
		Assert.Equal(score.ToString(), TextAt("Canvas/TopBar/Score/Text"));
		// No earlier best exists, so this run's score becomes the best.
		Assert.Equal(score, CoreData.GetBestScore());
		Assert.True(GameController.c.diamond > 0);
		Assert.Equal("New level!", TextAt("Canvas/LevelUI/NewLevel"));
		Assert.Equal("3", TextAt("Canvas/LevelUI/LevelBar/NextLevel"));

		// The next level starts from the bottom on a tap.
		Assert.True(Ball.b.transform.position.y < 15);
		Host("press 360 640");
		Host("release");
		EngineHost.Run(2);
		Assert.True(GameController.c.GetScore() > score);
	}

	[Theory]
	[InlineData(0, "Canvas/GameCompleted")]
	[InlineData(2, "Canvas/ContinueUI(Clone)")]
	public void SteeringOffTheBlocksFallsIntoTheDeathTrigger(int landings, string opens)
	{
		OpenGame();
		// Steer(0, landings) first lands dead centre: 0 landings opens GameCompleted, and 2 opens
		// the continue offer.
		Steer(0, landings);
		Assert.True(GameController.c.game);
		// Console is captured to find the "play die" log line, and the finally block puts stdout
		// back even if Steer throws.
		TextWriter stdout = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		// An offset of 10 drags the ball well off the next block.
		try { Steer(10, 1); }
		finally { Console.SetOut(stdout); }
		Assert.False(GameController.c.game);
		Assert.Contains("play die", log.ToString());
		Assert.True(Find(opens).activeInHierarchy);
	}

	[Fact]
	public void PerfectLandingsRaiseTheBonusAndAnOffCentreLandingResetsIt()
	{
		OpenGame();
		// Three centred landings give 2, 3 and 4. The 1.2 offset lands off centre and scores 1,
		// then a centred landing starts again at 2.
		List<int> gains = Steer(0, 3);
		gains.AddRange(Steer(1.2f, 1));
		gains.AddRange(Steer(0, 1));
		Assert.Equal(new[] { 2, 3, 4, 1, 2 }, gains);
	}

	[Theory]
	[InlineData(true, 9)]
	[InlineData(false, 11)]
	public void BonusScoreIsLevelTimesComboPlusTheBaseScoreInEndless(bool level, int expected)
	{
		// RemoteCfg and GameController are made bare, without a boot, and the level comes from the
		// GameLevel pref.
		new GameObject("RemoteCfg").AddComponent<RemoteCfg>();
		PlayerPrefs.SetInt("GameLevel", 3);
		GameController gc = new GameObject("GameController").AddComponent<GameController>();
		gc.isLevel = level;
		gc.IncreaseBonusScore();
		gc.IncreaseBonusScore();
		gc.IncreaseBaseScore();
		Assert.Equal(expected, gc.IncreaseScore());
		Assert.Equal(expected, gc.GetScore());
	}

	[Theory]
	[InlineData(12, 0, 0, 0)]
	[InlineData(12, 3, 0, 0)]
	[InlineData(12, 4, 0, 1)]
	[InlineData(13, 0, 0, 1)]
	[InlineData(13, 10, 0, 2)]
	[InlineData(18, 6, 0, 2)]
	[InlineData(18, 7, 0, 3)]
	[InlineData(12, 4, 3, 2)]
	public void DifficultyStartsAndGrowsByTheLevelsPhaseUnlessForced(int level, int stages, int forced, int expected)
	{
		// With the easier tutorial the 7 intro levels don't count: 12 is phase A (start 1, x1.14), 13 phase B
		// (2, x1.15), 18 phase C (3, x1.2); Normal below 1.5, Hard below 5, Challenge below 10.
		new GameObject("RemoteCfg").AddComponent<RemoteCfg>();
		// Any nonzero forced value overrides the phase's computed difficulty.
		RemoteCfg.instance.RemoteDict[RemoteCfg.Key.Difficulty_ForceUpdate] = forced;
		PlayerPrefs.SetInt("GameLevel", level);
		Spawner sp = new GameObject("Spawner").AddComponent<Spawner>();
		// GetDificultyId(true) starts the phase, and each later call advances one stage. For
		// example, level 12 starts at 1: after 4 stages 1 × 1.14⁴ ≈ 1.69 passes 1.5, so the id is
		// 1, while after 3 stages 1.48 gives 0.
		int id = sp.GetDificultyId(true);
		for (int i = 0; i < stages; i++) id = sp.GetDificultyId();
		Assert.Equal(expected, id);
	}

	[Theory]
	[InlineData(1, 2)]
	[InlineData(5, 2)]
	[InlineData(12, 9)]
	public void TheStageLengthsOfALevelSumIntoItsEnd(int level, int stages)
	{
		OpenGame();
		// The sum below uses each stage's first length entry.
		RemoteCfg.instance.RemoteDict[RemoteCfg.Key.Difficulty_ForceUpdate] = 1;
		PlayerPrefs.SetInt("GameLevel", level);
		// Do runs GamePrepare on the loop, where its continuations come back, and then one frame.
		Do(() => GameController.c.GamePrepare());
		List<int> array = Spawner.s.stageArray;
		Assert.Equal(stages, array.Count);
		Assert.Equal((int)GAME_STAGE.Normal, array[0]);
		// Below level 8, the second stage is the intro stage numbered by the level, and its length
		// counts twice.
		bool intro = level < 8;
		if (intro) Assert.Equal(level, array[1]);
		int end = -1;
		for (int i = 0; i < array.Count; i++)
			end += GAME_CONFIG.config[array[i]].length[0] * (intro && i == 1 ? 2 : 1) + 3;
		Assert.Equal(end, Spawner.s.endGameTrigger);
	}

	// With moving-all on, a level past the intro drops Aiming and Switching from the stages, also when they are next to each other.
	[Fact]
	public void ALevelPastTheIntroLeavesOutAimingAndSwitchingNextToEachOther()
	{
		string phases = string.Join(",", new[] { "Normal", "Timing", "Aiming", "Switching" }.Select(type => "{\"type\":\"" + type
			+ "\",\"length\":\"4,5,6,7\",\"blockSize\":\"1,1,1,1\",\"distanceVertical\":\"8,8,8,8\",\"distanceHorizontal\":\"9,12,15,18\",\"probabilityMoving\":\"0,20,50,70\"}"));
		// Only the four phases named here exist, and Aiming and Switching sit next to each other.
		SetRemoteConfig(new Dictionary<string, object> { { "Phases", "{\"data\":[" + phases + "]}" } });
		OpenGame();
		PlayerPrefs.SetInt("GameLevel", 10);
		Do(() => GameController.c.GamePrepare());
		Assert.Equal(new[] { GAME_STAGE.Normal, GAME_STAGE.Timing }, GAME_CONFIG.config.Select(c => c.type));
	}

	[Theory]
	[InlineData(1, 120, 1f)]
	[InlineData(1, 60, 80f / 60)]
	[InlineData(40, 120, 146f / 120)]
	[InlineData(100, 120, 200f / 120)]
	public void LevelSpeedStepsFromTheMinBpmUpToTheMaxButNotBelowTheSong(int level, float bpm, float scale)
	{
		// Speed = (level - 7) x 2 + 80 bpm, at most 200, at least the song's own bpm.
		OpenGame();
		// The song's bpm is overridden before UpdateTimeScale reads it. For example, level 40
		// gives (40 − 7) × 2 + 80 = 146, so the scale is 146/120. Level 1 at 60 bpm is raised to
		// the 80 minimum, giving 80/60.
		Spawner.s.bmp = bpm;
		PlayerPrefs.SetInt("GameLevel", level);
		Ball.b.ph.UpdateTimeScale();
		Assert.Equal(scale, Ball.b.ph.timeScale, 3);
		// Jump time shrinks by the same scale.
		Assert.Equal(Spawner.s.jumpTime / scale, Ball.b.ph.GetJumpTime(), 3);
	}
}
