// After a fall: the continue screen (diamonds, video, count-down), the results screen and its rules.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultsTests : FreshEngine
{
	static string TextAt(string path)
	{
		GameObject go = Find(path);
		return go != null && go.activeInHierarchy ? go.GetComponent<Text>().text : null;
	}

	static void OpenGame()
	{
		PlayerPrefs.SetInt("isAutoPlay", 0);
		Boot(home: true);
		Host("click Canvas/Home/Play");
		EngineHost.Run(5);
		Assert.Equal("Theme1", EngineHost.ActiveSceneName);
	}

	// Drags the ball to the next block's centre + offset until it lands on that many more blocks (or the game stops).
	static void Steer(float offset, int landings)
	{
		if (!Input.GetMouseButton(0)) Host("press 360 640");
		GameController gc = GameController.c;
		int target = Ball.b.hitCount + landings;
		for (int f = 0; f < 120 * (landings + 1) && gc.game && Ball.b.hitCount < target; f++)
		{
			Physics2 ph = Ball.b.ph;
			if (ph.allowForward)
			{
				Block next = null;
				foreach (Block b in Spawner.s.blockList)
					if (b.transform.position.y > ph.cameraFollowPosition.y + 4 && (next == null || b.transform.position.y < next.transform.position.y)) next = b;
				float x = next.transform.position.x + offset - gc.centerX;
				EngineHost.PointerMove(gc.mousePos.x + x * Screen.width / RemoteCfg.GetFloat(RemoteCfg.Key.FingerSpeed), 640);
			}
			EngineHost.Frame();
		}
	}

	static void Log(string what) { Console.WriteLine("## " + what + ": game " + GameController.c.game + " diamonds " + CoreData.instance.GetDiamonds() + " score " + GameController.c.GetScore() + " music " + SuperpoweredSDK.instance.GetPosition() + " playing " + SuperpoweredSDK.instance.IsPlaying() + " spawn " + Spawner.s.spawnCount + " replay " + GameController.c.replayCount); }

	[Fact]
	public void Explore()
	{
		OpenGame();
		RemoteCfg.instance.RemoteDict[RemoteCfg.Key.Continue_UI_Style] = 0;
		PlayerPrefs.SetInt("bestscoreTotal", 100);
		CoreData.instance.SetDiamonds(20);
		Steer(0, 2);
		Steer(10, 1);
		Log("fell");
		Host("show");
		Host("click Canvas/ContinueUI(Clone)/Cancel");
		Host("wait 1");
		Host("show");
		Host("click Canvas/GameCompleted/UnlockSong/Video");
		Host("wait 4");
		Log("video unlock");
		Console.WriteLine(Spawner.s.song.name + " " + CoreData.GetSongType("Ocean_Drive.mp3", "VIDEO"));
		Host("show");
	}
}
