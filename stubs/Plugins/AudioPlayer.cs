// Stand-in for AudioPlayer (native sound-effect player plugin): no sound device; Play writes what would be played as a log line.
using System.Collections.Generic;
using UnityEngine;

public static class AudioPlayer
{
	static readonly HashSet<string> loaded = new HashSet<string>();
	static bool paused;

	static AudioPlayer() { EngineHost.OnReset += () => { loaded.Clear(); paused = false; }; }

	public static void Load(string name) { loaded.Add(name); }
	public static void EndLoad() { }
	public static void Play(int channel, string name, float volume, bool loop, float pitch)
	{
		if (!paused) Debug.Log("[AudioPlayer] play " + name + (loaded.Contains(name) ? "" : " (not loaded)") + " channel=" + channel + " volume=" + volume + " loop=" + loop + " pitch=" + pitch);
	}
	public static void Pause() { paused = true; }
	public static void Resume() { paused = false; }
}
