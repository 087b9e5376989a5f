using System;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Base for tests: a fresh engine state with its own PERSISTENT_DATA_PATH folder, and the host's commands.
public abstract class FreshEngine : IDisposable
{
	/// <summary>
	/// A GUID folder for each test instance, so no two tests share saved data.
	/// </summary>
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected FreshEngine()
	{
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
		// Environment variables are process-wide: settings from an earlier test (Facebook login, a
		// remote config file in a deleted folder) are cleared.
		foreach (string setting in new[] { "REMOTE_CONFIG", "EXTERNAL_STORAGE", "FACEBOOK_USER_ID", "FACEBOOK_USER_NAME", "FACEBOOK_FRIENDS" })
			Environment.SetEnvironmentVariable(setting, null);
		EngineHost.Reset();
		ResetGameStatics();
	}

	// Quits the game and starts a new run of the program on the same data folder.
	protected static void Restart()
	{
		EngineHost.Quit();
		EngineHost.Reset();
		ResetGameStatics();
	}

	// A new run of the program: the game's static fields (singletons, flags, events) back to their first values.
	static void ResetGameStatics()
	{
		foreach (Type type in typeof(CoreData).Assembly.GetTypes())
		{
			// A generic type definition has no static fields to set and no initializer to run
			// without type arguments.
			if (type.IsGenericTypeDefinition) continue;
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
			// Fields with initializers get their first values back from the static constructor.
			if (type.TypeInitializer == null) continue;
			// Reflection won't run a static constructor twice: call it from emitted code.
			var rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, type.Module, true);
			ILGenerator il = rerun.GetILGenerator();
			il.Emit(OpCodes.Call, type.TypeInitializer);
			il.Emit(OpCodes.Ret);
			((Action)rerun.CreateDelegate(typeof(Action)))();
		}
	}

	public void Dispose()
	{
		EngineHost.Reset();
		// Deletes the folder and everything the test saved in it.
		Directory.Delete(dataPath, true);
	}

	// Starts the game from Init as the host does; home: past the first launch, so it goes to Home.
	protected static void Boot(bool home = true, float seconds = 10)
	{
		// intro set to 0 means the first launch is already done.
		if (home) PlayerPrefs.SetInt("intro", 0);
		Game.Register();
		EngineHost.LoadScene("Init");
		EngineHost.Run(seconds);
	}

	// Remote Config for this test: the host's keys (the songs beside the host) and these.
	protected void SetRemoteConfig(Dictionary<string, object> keys)
	{
		// Register runs before the read, since the constructor cleared REMOTE_CONFIG.
		Game.Register();
		var config = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Environment.GetEnvironmentVariable("REMOTE_CONFIG")));
		foreach (KeyValuePair<string, object> key in keys) config[key.Key] = key.Value;
		string file = Path.Combine(dataPath, "remote-config.json");
		File.WriteAllText(file, Json.Serialize(config));
		Environment.SetEnvironmentVariable("REMOTE_CONFIG", file);
	}

	// One host command line (click, press, move, release, wait), as typed on the host's standard input.
	protected static void Host(string command)
	{
		// A path with spaces, such as "Scroll View", arrives split into several words.
		Program.Run(command.Split(' ', StringSplitOptions.RemoveEmptyEntries));
	}

	protected static GameObject Find(string path)
	{
		return Program.Find(path);
	}

	// Runs game code on the loop (so its task continuations come back to the loop), then one frame.
	protected static void Do(Action action)
	{
		EngineHost.Post(action);
		EngineHost.Frame();
	}

	protected static string TextAt(string path)
	{
		GameObject go = Find(path);
		// Null for an object that is absent or inactive, so tests can assert that a text is
		// hidden.
		return go != null && go.activeInHierarchy ? go.GetComponent<Text>().text : null;
	}

	// From Home, Play loads Theme1 with the tap-to-start panel up.
	protected static void OpenGame(bool autoplay = false)
	{
		PlayerPrefs.SetInt("isAutoPlay", autoplay ? 1 : 0);
		Boot(home: true);
		Host("click Canvas/Home/Play");
		EngineHost.Run(5);
		Assert.Equal("Theme1", EngineHost.ActiveSceneName);
	}

	// A player holding the pointer and dragging the ball to the next block's centre + offset, until it lands on
	// that many more blocks (or the game stops); returns the score each landing gave.
	protected static List<int> Steer(float offset, int landings)
	{
		// Presses only when the pointer isn't held yet, so consecutive Steer calls keep one
		// continuous hold.
		if (!Input.GetMouseButton(0)) Host("press 360 640");
		var gains = new List<int>();
		GameController gc = GameController.c;
		int target = Ball.b.hitCount + landings;
		// A cap of 120 frames for each landing plus one, so a missed landing can't loop forever.
		// The loop also stops when the game ends.
		for (int f = 0; f < 120 * (landings + 1) && gc.game && Ball.b.hitCount < target; f++)
		{
			Physics2 ph = Ball.b.ph;
			if (ph.allowForward)
			{
				Block next = null;
				foreach (Block b in Spawner.s.blockList)
					if (b.transform.position.y > ph.cameraFollowPosition.y + 4 && (next == null || b.transform.position.y < next.transform.position.y)) next = b;
				float x = next.transform.position.x + offset - gc.centerX;
				// World offset to pointer pixels: x × Screen.width / FingerSpeed, added to the
				// current pointer x, with y held at 640.
				EngineHost.PointerMove(gc.mousePos.x + x * Screen.width / RemoteCfg.GetFloat(RemoteCfg.Key.FingerSpeed), 640);
			}
			int score = gc.GetScore();
			EngineHost.Frame();
			// Only frames where the score rose add a gain.
			if (gc.GetScore() > score) gains.Add(gc.GetScore() - score);
		}
		return gains;
	}
}
