// Stand-in of the Unity engine's legacy Animation: states by name, CrossFade, clip events.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public class AnimationEvent
	{
		public string functionName;
		public float time;
	}

	public class AnimationClip : Object
	{
		public float length = 1;
		public WrapMode wrapMode;
		internal List<AnimationEvent> pEvents = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent e) { pEvents.Add(e); }
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1, time, weight;
		public WrapMode wrapMode;
		public bool enabled;
		public float length { get { return clip != null ? clip.length : 0; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		Dictionary<string, AnimationState> pStates = new Dictionary<string, AnimationState>();
		internal AnimationState pCurrent;
		public WrapMode wrapMode;
		internal override void OnCloned()
		{
			Dictionary<string, AnimationState> copy = new Dictionary<string, AnimationState>();
			foreach (var s in pStates) copy[s.Key] = new AnimationState { name = s.Value.name, clip = s.Value.clip, speed = s.Value.speed, wrapMode = s.Value.wrapMode };
			pStates = copy; pCurrent = null;
		}
		public AnimationState this[string name] { get { AnimationState s; return pStates.TryGetValue(name, out s) ? s : null; } }
		public void AddClip(AnimationClip clip, string name) { pStates[name] = new AnimationState { name = name, clip = clip, wrapMode = clip.wrapMode }; }
		public bool isPlaying { get { return pCurrent != null; } }
		public bool IsPlaying(string name) { return pCurrent != null && pCurrent.name == name; }
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public bool Play(string name) { AnimationState s = this[name]; if (s == null) return false; if (pCurrent != s) { s.time = 0; pCurrent = s; } return true; }
		public bool Play() { return false; }
		public void Stop() { pCurrent = null; }
		public IEnumerator GetEnumerator() { return pStates.Values.GetEnumerator(); }
		internal static void StepAll() { }
	}
}
