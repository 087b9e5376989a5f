// Stand-in for UnityEngine.AudioSource and AudioClip (Unity engine): no sound; the source is a clock whose time advances
// by deltaTime * pitch while playing and stops at the clip's end unless looping.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Loading state is absent, so a clip is never seen mid-load here.
	/// </summary>
	public enum AudioDataLoadState { Unloaded = 0, Loaded = 2, Failed = 3 }

	public class AudioClip : Object
	{
		public float length { get; internal set; }
		public AudioDataLoadState loadState { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float pitch = 1f;
		public float volume = 1f;
		[NonSerialized] bool playing;
		[NonSerialized] float position;

		public bool isPlaying => playing;
		public float time
		{
			get => position;
			set => position = clip == null ? 0 : Math.Clamp(value, 0, clip.length);
		}

		public void Play() { if (clip != null) playing = true; }
		public void Pause() => playing = false;
		public void Stop() { playing = false; position = 0; }

		internal override void EngineEnable() { if (playOnAwake && clip != null) { position = 0; Play(); } }
		internal override void EngineDisable() => Stop();

		internal void Advance(float dt)
		{
			if (!playing || clip == null) return;
			position += dt * pitch;
			if (position < clip.length) return;
			if (loop && clip.length > 0) position %= clip.length;
			else Stop();
		}
	}
}
