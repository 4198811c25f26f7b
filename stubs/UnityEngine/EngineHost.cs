// Stand-in of the Unity engine's player loop. The host (stubs/Player, or a test) steps frames,
// registers scene builders and resources, sets input and reads what GUI drew. Not engine API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static List<GameObject> gObjects = new List<GameObject>();
		static readonly Dictionary<string, Action> gScenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> gResources = new Dictionary<string, Object>();
		static readonly List<KeyValuePair<Object, float>> gDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> gCoroutines = new List<Coroutine>();
		static readonly List<Invocation> gInvokes = new List<Invocation>();
		static readonly Dictionary<Type, Dictionary<string, KeyValuePair<MethodInfo, int>>> gMethods = new Dictionary<Type, Dictionary<string, KeyValuePair<MethodInfo, int>>>();
		static string gPendingLevel;
		static bool gLoading;

		class Invocation { public MonoBehaviour pOwner; public string pMethod; public float pAt, pRate; }

		/// <summary>While true, new GameObjects are prefab templates: kept out of the scene, no lifecycle calls.</summary>
		public static bool BuildingTemplates;
		/// <summary>Where the game's printed lines ([log], [open], [eval]) go.</summary>
		public static TextWriter Output = Console.Out;

		public static void RegisterScene(string name, Action builder) { gScenes[name] = builder; }
		public static void RegisterResource(string path, Object o) { gResources[path] = o; }
		internal static Object LoadResource(string path) { Object o; return gResources.TryGetValue(path, out o) ? o : null; }
		internal static void Print(string line) { lock (Output) Output.WriteLine(line); }

		// ---------- input, screen, pause, quit and gizmos, as the host gives them ----------

		public static void SetKey(KeyCode key, bool held) { if (held) Input.gHeld.Add(key); else Input.gHeld.Remove(key); }
		/// <summary>A character typed this frame (Return is '\n'); GUI sees it as a KeyDown event.</summary>
		public static void Type(char c) { Input.gTyped = c; }
		/// <summary>The mouse in GUI coordinates (top-left origin).</summary>
		public static void SetMouse(float x, float y) { Input.gMouse = new Vector3(x, Screen.height - y, 0); }
		public static void SetAxis(string axis, float value) { if (float.IsNaN(value)) Input.gAxes.Remove(axis); else Input.gAxes[axis] = value; }
		public static void SetTouches(params Touch[] touches) { Input.gTouches = touches; }
		public static KeyCode KeyFromName(string name) { return Input.KeyFromName(name); }
		/// <summary>What GUI drew in the last frame.</summary>
		public static List<GuiItem> ScreenItems() { return new List<GuiItem>(GUI.LastFrame); }
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", true, paused); }
		public static void Quit() { Broadcast("OnApplicationQuit", true); }
		/// <summary>Draws every gizmo as the editor does, with one object selected; returns the calls.</summary>
		public static List<string> DrawGizmos(GameObject selected)
		{
			Gizmos.gCalls.Clear();
			Broadcast("OnDrawGizmos", true);
			if (selected != null) Send(selected, "OnDrawGizmosSelected");
			return new List<string>(Gizmos.gCalls);
		}

		/// <summary>Forgets every object, resource, scene and pending call, and restarts the clock.</summary>
		public static void Reset()
		{
			gObjects.Clear(); gScenes.Clear(); gResources.Clear(); gDestroys.Clear();
			gCoroutines.Clear(); gInvokes.Clear(); gPendingLevel = null;
			Time.Reset(); Application.loadedLevelName = "";
			Input.Reset(); GUI.Reset();
		}

		/// <summary>Builds the named scene at once (as the player does for its first scene).</summary>
		public static void LoadScene(string name)
		{
			gPendingLevel = null;
			foreach (GameObject g in gObjects.ToArray())
				if (!g.pDestroyed && g.transform.parent == null && !g.pKeep) DestroyNow(g);
			Application.loadedLevelName = name;
			Action b;
			if (!gScenes.TryGetValue(name, out b)) { Print("[log] Level '" + name + "' couldn't be loaded"); return; }
			// as a scene loads, its objects wake once all of them are built and set
			gLoading = true;
			try { b(); }
			finally { gLoading = false; }
			foreach (GameObject g in gObjects.ToArray()) if (!g.pDestroyed && g.transform.parent == null) AwakeTree(g);
		}
		internal static void RequestLevel(string name) { gPendingLevel = name; }

		/// <summary>Runs one frame: Start, FixedUpdate and physics, Update, coroutines and invokes,
		/// animation, LateUpdate, camera callbacks, OnGUI, end-of-frame coroutines, destroys, level loads.</summary>
		public static void Step()
		{
			Time.Advance();
			Input.BeginFrame();
			foreach (MonoBehaviour b in FindAll<MonoBehaviour>()) if (!b.pStarted && b.enabled)
				{
					b.pStarted = true;
					if (Call(b, "Start") is IEnumerator e) StartCoroutine(b, e);
				}
			Broadcast("FixedUpdate", false);
			Physics.Step();
			Broadcast("Update", false);
			RunInvokes();
			RunCoroutines(false);
			Animation.StepAll();
			AudioSource.StepAll();
			Broadcast("LateUpdate", false);
			foreach (Camera c in Camera.allCameras) { Send(c.gameObject, "OnPreCull"); Send(c.gameObject, "OnPostRender"); }
			GUI.BeginFrame();
			Broadcast("OnGUI", false);
			GUI.EndFrame();
			RunCoroutines(true);
			Input.EndFrame();
			FinishFrame();
		}

		static void FinishFrame()
		{
			float now = Time.time;
			foreach (var d in gDestroys.ToArray())
				if (d.Value <= now + 1e-4f) { gDestroys.Remove(d); DestroyNow(d.Key); }
			if (gPendingLevel != null) LoadScene(gPendingLevel);
			gObjects.RemoveAll(g => g.pDestroyed);
		}

		// unstarted: behaviours not yet started get the call too (application and gizmo messages)
		static void Broadcast(string method, bool unstarted, params object[] args)
		{
			foreach (MonoBehaviour b in FindAll<MonoBehaviour>())
				if (b.enabled && !b.pDestroyed && b.gameObject.activeInHierarchy && (b.pStarted || unstarted))
					Call(b, method, args);
		}

		// the method and its parameter count
		static KeyValuePair<MethodInfo, int> Method(Type t, string name)
		{
			Dictionary<string, KeyValuePair<MethodInfo, int>> d;
			if (!gMethods.TryGetValue(t, out d)) gMethods[t] = d = new Dictionary<string, KeyValuePair<MethodInfo, int>>();
			KeyValuePair<MethodInfo, int> p;
			if (!d.TryGetValue(name, out p))
			{
				MethodInfo m = null;
				for (Type k = t; k != null && m == null; k = k.BaseType)
					m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				d[name] = p = new KeyValuePair<MethodInfo, int>(m, m == null ? 0 : m.GetParameters().Length);
			}
			return p;
		}

		/// <summary>Calls a behaviour's method by name, as the engine does; missing methods are skipped.</summary>
		internal static object Call(Component c, string name, params object[] args)
		{
			KeyValuePair<MethodInfo, int> m = Method(c.GetType(), name);
			if (m.Key == null || args.Length < m.Value) return null;
			object[] a = args.Length == m.Value ? args : args.Take(m.Value).ToArray();
			try { return m.Key.Invoke(c, a); }
			catch (TargetInvocationException e) { ReportException(e.InnerException); return null; }
		}

		/// <summary>What happens to an exception out of a script: the engine logs it and goes on.</summary>
		public static Action<Exception> ReportException = e => Print("[error] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

		internal static void Send(GameObject g, string method, params object[] args)
		{
			foreach (Component c in g.pComponents.ToArray())
				if (c is MonoBehaviour && !c.pDestroyed) Call(c, method, args);
		}

		internal static void AwakeComponent(Component c)
		{
			if (c.pAwoken || gLoading) return;
			c.pAwoken = true;
			if (c is MonoBehaviour) Call(c, "Awake");
		}
		internal static void AwakeTree(GameObject g)
		{
			if (g.pTemplate || !g.activeInHierarchy) return;
			foreach (Component c in g.pComponents.ToArray()) AwakeComponent(c);
			foreach (Transform t in g.transform.pChildren.ToArray()) AwakeTree(t.gameObject);
		}

		/// <summary>The live objects and components of type t (by default T), in scene order.</summary>
		internal static List<T> FindAll<T>(Type t = null) where T : Object
		{
			t = t ?? typeof(T);
			List<T> l = new List<T>();
			foreach (GameObject g in gObjects)
				if (!g.pDestroyed && g.activeInHierarchy)
				{
					if (t.IsInstanceOfType(g)) l.Add((T)(Object)g);
					foreach (Component c in g.pComponents) if (t.IsInstanceOfType(c) && !c.pDestroyed) l.Add((T)(Object)c);
				}
			return l;
		}

		// ---------- Instantiate ----------

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.CloneObject();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, null, map);
			foreach (var pair in map)
				if (pair.Value is Component c) { Remap(c, map); c.OnCloned(); }
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			AwakeTree(copy);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(source.name, BuildingTemplates);
			map[source] = g;
			g.tag = source.tag; g.layer = source.layer; g.pActive = source.pActive;
			foreach (Component c in source.pComponents)
			{
				if (c.pDestroyed) continue;
				Component k = (Component)c.CloneObject();
				k.pAwoken = k.pStarted = false;
				k.Attach(g);
				map[c] = k;
				g.pComponents.Add(k);
				if (k is Transform t)
				{
					g.SetTransform(t);
					t.pChildren = new List<Transform>();
					t.pParent = null;
					if (parent != null) t.SetParentRaw(parent);
				}
			}
			foreach (Transform child in source.transform.pChildren.ToArray())
				if (!child.pDestroyed) CloneTree(child.gameObject, g.transform, map);
			return g;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Object o && map.TryGetValue(o, out Object n)) f.SetValue(c, n);
					else if (v is Array arr)
					{
						// the copy gets its own array, as the engine copies a script's arrays
						Array copy = (Array)arr.Clone();
						if (typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
							for (int i = 0; i < copy.Length; i++)
								if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object ne)) copy.SetValue(ne, i);
						f.SetValue(c, copy);
					}
				}
		}

		// ---------- Destroy ----------

		internal static void DestroyLater(Object o, float t) { gDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		internal static void DestroyNow(Object o)
		{
			if (o.pDestroyed) return;
			if (o is GameObject g)
			{
				foreach (Transform c in g.transform.pChildren.ToArray()) DestroyNow(c.gameObject);
				g.transform.SetParentRaw(null);
				foreach (Component c in g.pComponents) { c.pDestroyed = true; StopCoroutines(c as MonoBehaviour); CancelInvokes(c as MonoBehaviour); }
				g.pDestroyed = true;
			}
			else if (o is Transform tr) DestroyNow(tr.gameObject);
			else if (o is Component c)
			{
				c.pDestroyed = true;
				c.gameObject.pComponents.Remove(c);
				StopCoroutines(c as MonoBehaviour); CancelInvokes(c as MonoBehaviour);
			}
			else o.pDestroyed = true;
		}

		// ---------- Coroutines and Invoke ----------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { pOwner = owner };
			c.pStack.Push(routine);
			gCoroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			if (owner == null) return;
			foreach (Coroutine c in gCoroutines) if (c.pOwner == owner) c.pDone = true;
		}

		// runs the coroutine until its next yield
		static void Advance(Coroutine c)
		{
			while (c.pStack.Count > 0)
			{
				IEnumerator e = c.pStack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { ReportException(x); c.pDone = true; return; }
				if (!more) { c.pStack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator nested) { c.pStack.Push(nested); continue; }
				c.pWaitFor = y;
				c.pFrame = Time.frameCount;
				return;
			}
			c.pDone = true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in gCoroutines.ToArray())
			{
				if (c.pDone || c.pOwner.pDestroyed) { c.pDone = true; continue; }
				object w = c.pWaitFor;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (w is WWW www) ready = www.isDone;
				else if (w is Coroutine other) ready = other.pDone;
				else ready = c.pFrame < Time.frameCount;
				if (ready) Advance(c);
			}
			gCoroutines.RemoveAll(c => c.pDone);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
		{
			gInvokes.Add(new Invocation { pOwner = owner, pMethod = method, pAt = Time.time + delay, pRate = rate });
		}
		internal static void CancelInvokes(MonoBehaviour owner)
		{
			if (owner != null) gInvokes.RemoveAll(i => i.pOwner == owner);
		}

		static void RunInvokes()
		{
			foreach (Invocation i in gInvokes.ToArray())
			{
				if (i.pOwner.pDestroyed) { gInvokes.Remove(i); continue; }
				if (Time.time + 1e-4f < i.pAt) continue;
				i.pAt += Math.Max(i.pRate, Time.deltaTime);
				Call(i.pOwner, i.pMethod);
			}
		}
	}
}
