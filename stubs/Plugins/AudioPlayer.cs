// Stand-in for AudioPlayer (native sound-effect player plugin): no sound device; Play writes what would be played as a log line.
using UnityEngine;

public static class AudioPlayer
{
	static bool paused;

	static AudioPlayer() { EngineHost.OnReset += () => paused = false; }

	/// <summary>
	/// Nothing is loaded here.
	/// </summary>
	public static void Load(string name) { }
	public static void EndLoad() { }
	public static void Play(int channel, string name, float volume, bool loop, float pitch)
	{
		if (!paused) Debug.Log("[AudioPlayer] play " + name + " channel=" + channel + " volume=" + volume + " loop=" + loop + " pitch=" + pitch);
	}
	public static void Pause() { paused = true; }
	public static void Resume() { paused = false; }
}
