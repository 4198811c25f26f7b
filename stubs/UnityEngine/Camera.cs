// Stand-in of the Unity engine's Camera (perspective projection from the transform) and Light.
using System;

namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public static Camera main { get { GameObject g = GameObject.FindWithTag("MainCamera"); return g != null ? g.GetComponent<Camera>() : null; } }
		public static Camera[] allCameras
		{
			get
			{
				return EngineHost.FindAll<Camera>().FindAll(c => c.enabled).ToArray();
			}
		}
		float Focal { get { return Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
		/// <summary>Screen pixels with a bottom-left origin; z is the depth in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
			return new Vector3(Screen.width * 0.5f + l.x * Focal / z, Screen.height * 0.5f + l.y * Focal / z, l.z);
		}
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 d = new Vector3(s.x - Screen.width * 0.5f, s.y - Screen.height * 0.5f, Focal);
			return new Ray(transform.position, transform.rotation * d);
		}
	}
}
