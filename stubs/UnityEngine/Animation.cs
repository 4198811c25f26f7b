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
		public float speed = 1, time;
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
		/// <summary>Makes the state current; a state faded out earlier goes on from its time (only
		/// a state that ran out starts again).</summary>
		public void CrossFade(string name)
		{
			AnimationState s = this[name];
			if (s == null) return;
			if (!s.enabled) s.time = 0;
			s.enabled = true;
			pCurrent = s;
		}
		public IEnumerator GetEnumerator() { return pStates.Values.GetEnumerator(); }
		// how many times the played time, running from t0 to t1, passes clip time x
		static int Passes(float t0, float t1, float x, float length, WrapMode mode)
		{
			if (mode == WrapMode.Loop) return Cycles(t0, t1, x, length);
			if (mode == WrapMode.PingPong) return Cycles(t0, t1, x, 2 * length) + (x < length ? Cycles(t0, t1, 2 * length - x, 2 * length) : 0);
			return t0 < x && x <= t1 ? 1 : 0;
		}
		static int Cycles(float t0, float t1, float x, float period) { return (int)(Math.Floor((t1 - x) / period) - Math.Floor((t0 - x) / period)); }

		/// <summary>Each frame: the current state's time advances by its speed, the clip's events
		/// it passes are sent to the object's behaviours, and a Once state stops at its end.</summary>
		internal static void StepAll()
		{
			foreach (Animation a in EngineHost.FindAll<Animation>())
			{
				AnimationState s = a.pCurrent;
				if (!a.enabled || s == null || s.clip == null) continue;
				float t0 = s.time, length = Math.Max(s.length, 1e-4f);
				s.time += Time.deltaTime * s.speed;
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : a.wrapMode;
				foreach (AnimationEvent e in s.clip.pEvents)
					for (int n = Passes(t0, s.time, e.time, length, mode); n > 0; n--) EngineHost.Send(a.gameObject, e.functionName);
				if ((mode == WrapMode.Once || mode == WrapMode.Default) && s.time >= length) { a.pCurrent = null; s.enabled = false; }
				else if (mode == WrapMode.ClampForever) s.time = Math.Min(s.time, length);
			}
		}
	}
}
