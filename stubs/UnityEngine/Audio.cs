// Stand-in of the Unity engine's audio: AudioClip with a length, AudioSource that plays until the
// clip's length has passed. No sound is made.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1, volume = 1, dopplerLevel = 1;
		internal float pPlayedAt = -1;
		public bool isPlaying { get; internal set; }
		public float time { get { return isPlaying ? (Time.time - pPlayedAt) * Math.Abs(pitch) : 0; } }
		public void Play() { isPlaying = clip != null; pPlayedAt = Time.time; }
		public void Stop() { isPlaying = false; }
		/// <summary>Each frame: a source stops once its clip's length has passed.</summary>
		internal static void StepAll()
		{
			foreach (AudioSource a in EngineHost.FindAll<AudioSource>())
			{
				if (a.isPlaying && (a.clip == null || a.time >= a.clip.length)) a.isPlaying = false;
			}
		}
	}
}
