// Host: the project's player settings, its scenes and prefabs, and Remote Config pointed at the songs beside the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Facebook.MiniJSON;
using UnityEngine;

public static class Game
{
	public static void Register()
	{
		Application.version = "1.0";
		Application.productName = "Music Ball";
		Application.identifier = "com.evvezo.musicball";
		EngineHost.RegisterScene("Init", InitScene.Build);
		EngineHost.RegisterScene("Home", HomeScene.Build);
		Theme1Scene.Register();
		Prefabs.Register();
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("REMOTE_CONFIG")))
			Environment.SetEnvironmentVariable("REMOTE_CONFIG", WriteRemoteConfig());
	}

	// The songs' mp3 files (and the config folder) as file:// URLs of the Songs folder copied beside the host.
	static string WriteRemoteConfig()
	{
		string songs = new Uri(Path.Combine(Application.dataPath, "Songs") + "/").AbsoluteUri;
		var cfg = new Dictionary<string, object>
		{
			{ "Songs_Path", Json.Serialize(new Dictionary<string, object> { { "1", songs }, { "2", songs }, { "3", songs } }) },
			{ "DataPath", songs },
			{ "ConfigPath", songs + "songconfig.csv" },
		};
		// One file per songs folder (programs built to other folders may run at the same time), written whole.
		string dir = Path.Combine(Path.GetTempPath(), "musicball-host");
		Directory.CreateDirectory(dir);
		string file = Path.Combine(dir, "remote-config-" + Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(songs)), 0, 6) + ".json");
		string tmp = file + "." + Environment.ProcessId;
		File.WriteAllText(tmp, Json.Serialize(cfg));
		File.Move(tmp, file, true);
		return file;
	}
}
