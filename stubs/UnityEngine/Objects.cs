// Stand-in of the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour (coroutines, Invoke) and Transform with a real parent/child hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool pDestroyed;
		internal bool pKeep;
		public virtual string name { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && pDestroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.pDestroyed; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		// a copy of a non-scene object (a material, a texture); scene objects clone their hierarchy
		internal virtual Object CloneObject() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original) { return EngineHost.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, position, rotation); }
		public static void Destroy(Object o) { Destroy(o, 0); }
		public static void Destroy(Object o, float t) { if (!IsNull(o)) EngineHost.DestroyLater(o, t); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.pKeep = true;
		}
		public static Object[] FindObjectsOfType(Type t)
		{
			// an array of the asked type, as callers cast it to one (WayPoint.ResetWayPoints)
			List<Object> l = EngineHost.FindAll<Object>(t);
			Object[] a = (Object[])Array.CreateInstance(t, l.Count);
			l.CopyTo(a);
			return a;
		}
		public static Object FindObjectOfType(Type t) { List<Object> l = EngineHost.FindAll<Object>(t); return l.Count > 0 ? l[0] : null; }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> pComponents = new List<Component>();
		internal bool pActive = true;
		internal bool pTemplate;
		Transform pTransform;
		/// <summary>
		/// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, EngineHost.BuildingTemplates)
		{
			pTransform = new Transform();
			pTransform.Attach(this);
			pComponents.Add(pTransform);
		}
		internal GameObject(string name, bool template)
		{
			this.name = name;
			pTemplate = template;
			if (!template) EngineHost.gObjects.Add(this);
		}
		internal void SetTransform(Transform t) { pTransform = t; }

		public Transform transform { get { return pTransform; } }
		public bool activeSelf { get { return pActive; } }
		public bool activeInHierarchy { get { return pActive && (pTransform.parent == null || pTransform.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (pActive == value) return;
			pActive = value;
			if (value) EngineHost.AwakeTree(this);
		}

		public Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.Attach(this);
			pComponents.Add(c);
			if (!pTemplate && activeInHierarchy) EngineHost.AwakeComponent(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type t)
		{
			foreach (Component c in pComponents) if (t.IsInstanceOfType(c) && !c.pDestroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(string className)
		{
			foreach (Component c in pComponents) if (c.GetType().Name == className && !c.pDestroyed) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return pTransform.ComponentsInChildren<T>(); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject g in EngineHost.gObjects)
					if (!g.pDestroyed && g.transform.parent == null && g.activeInHierarchy && g.name == parts[0])
					{
						Transform t = g.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject g in EngineHost.gObjects)
				if (!g.pDestroyed && g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject g in EngineHost.gObjects)
				if (!g.pDestroyed && g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
	}

	public class Component : Object
	{
		GameObject pGameObject;
		internal bool pAwoken, pStarted;
		internal virtual void Attach(GameObject g) { pGameObject = g; }
		// called on the copy after Instantiate cloned it
		internal virtual void OnCloned() { }

		public GameObject gameObject { get { return pGameObject; } }
		public Transform transform { get { return pGameObject.transform; } }
		public override string name { get { return pGameObject.name; } set { pGameObject.name = value; } }
		public string tag { get { return pGameObject.tag; } set { pGameObject.tag = value; } }
		public Component GetComponent(Type t) { return pGameObject.GetComponent(t); }
		public T GetComponent<T>() where T : class { return pGameObject.GetComponent<T>(); }
		public Component GetComponent(string className) { return pGameObject.GetComponent(className); }

		public Renderer renderer { get { return pGameObject.renderer; } }
		public Rigidbody rigidbody { get { return pGameObject.rigidbody; } }
		public Collider collider { get { return pGameObject.collider; } }
		public AudioSource audio { get { return pGameObject.audio; } }
		public Animation animation { get { return pGameObject.animation; } }
		public Light light { get { return pGameObject.light; } }
		public Camera camera { get { return pGameObject.camera; } }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub, so changing it runs no code, whereas in Unity setting
		/// enabled calls OnEnable or OnDisable.
		/// </summary>
		public bool enabled = true;
	}

	public sealed class WaitForEndOfFrame { }
	public sealed class Coroutine
	{
		internal MonoBehaviour pOwner;
		internal Stack<IEnumerator> pStack = new Stack<IEnumerator>();
		internal object pWaitFor;
		internal bool pDone;
		internal int pFrame;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
		public void InvokeRepeating(string method, float delay, float rate) { EngineHost.AddInvoke(this, method, delay, rate); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform pParent;
		internal List<Transform> pChildren = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return pParent; }
			set
			{
				// keeps the world position, rotation and scale, as the engine does
				Vector3 p = position, s = lossyScale; Quaternion r = rotation;
				if (pParent != null) pParent.pChildren.Remove(this);
				pParent = value;
				if (value != null) value.pChildren.Add(this);
				rotation = r; position = p;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
			}
		}
		static float Div(float a, float b) { return Math.Abs(b) < 1e-8f ? a : a / b; }
		internal void SetParentRaw(Transform p)
		{
			if (pParent != null) pParent.pChildren.Remove(this);
			pParent = p;
			if (p != null) p.pChildren.Add(this);
		}
		/// <summary>
		/// root is internal in this stub but public in Unity.
		/// </summary>
		internal Transform root { get { Transform t = this; while (t.pParent != null) t = t.pParent; return t; } }
		public IEnumerator GetEnumerator() { return new List<Transform>(pChildren).GetEnumerator(); }

		public Vector3 lossyScale { get { return pParent == null ? localScale : Vector3.Scale(pParent.lossyScale, localScale); } }
		public Vector3 position
		{
			get { return pParent == null ? localPosition : pParent.TransformPoint(localPosition); }
			set { localPosition = pParent == null ? value : pParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return pParent == null ? localRotation : pParent.rotation * localRotation; }
			set { localRotation = pParent == null ? value : Quaternion.Inverse(pParent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(Vector3 d, Space space) { position += space == Space.World ? d : rotation * d; }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(Vector3 e, Space space)
		{
			if (space == Space.World) rotation = Quaternion.Euler(e) * rotation; else localRotation = localRotation * Quaternion.Euler(e);
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 worldUp)
		{
			Vector3 d = target - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.pChildren) if (!c.pDestroyed && c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		internal void Walk(List<Transform> into) { into.Add(this); foreach (Transform c in pChildren) c.Walk(into); }
		internal T[] ComponentsInChildren<T>() where T : Component
		{
			List<Transform> all = new List<Transform>(); Walk(all);
			List<T> l = new List<T>();
			foreach (Transform t in all)
				if (t.gameObject.activeInHierarchy)
					foreach (Component c in t.gameObject.pComponents) if (c is T tc && !c.pDestroyed) l.Add(tc);
			return l.ToArray();
		}
	}

	public enum Space { World, Self }

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
