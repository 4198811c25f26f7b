// Stand-in of the Unity engine's rendering: Graphics and GL draw into the active RenderTexture;
// Shader, Material, Renderer, Mesh, TrailRenderer and ParticleSystem hold their settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void DrawTexture(Rect r, Texture t) { }
		public static void DrawTexture(Rect r, Texture t, Rect sourceRect, int left, int right, int top, int bottom, Color color, Material mat) { }
	}

	public static class GL
	{
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> pColors = new Dictionary<string, Color>();
		Dictionary<string, Texture> pTextures = new Dictionary<string, Texture>();
		public Shader shader;
		public int renderQueue = 2000;
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { shader = source.shader; name = source.name; pTextures = new Dictionary<string, Texture>(source.pTextures); renderQueue = source.renderQueue; foreach (var c in source.pColors) pColors[c.Key] = c.Value; }
		internal override Object CloneObject() { return new Material(this); }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string prop, Color c) { pColors[prop] = c; }
		public Color GetColor(string prop) { Color c; return pColors.TryGetValue(prop, out c) ? c : Color.white; }
		public void SetTexture(string prop, Texture t) { pTextures[prop] = t; }
		public Texture GetTexture(string prop) { Texture t; return pTextures.TryGetValue(prop, out t) ? t : null; }
		public bool HasProperty(string prop) { return pColors.ContainsKey(prop) || pTextures.ContainsKey(prop); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] pShared = new Material[0];
		bool pInstanced;
		public bool castShadows = true, receiveShadows = true;
		internal override void OnCloned() { pInstanced = false; }
		public Material sharedMaterial { get { return pShared.Length > 0 ? pShared[0] : null; } set { pShared = new[] { value }; pInstanced = false; } }
		public Material[] sharedMaterials { get { return pShared; } set { pShared = value; pInstanced = false; } }
		Material[] Instanced()
		{
			if (!pInstanced)
			{
				pShared = Array.ConvertAll(pShared, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
				pInstanced = true;
			}
			return pShared;
		}
		public Material material { get { Material[] m = Instanced(); return m.Length > 0 ? m[0] : null; } set { pShared = new[] { value }; pInstanced = true; } }
		public Material[] materials { get { return (Material[])Instanced().Clone(); } set { pShared = value; pInstanced = true; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public bool isVisible { get { return enabled; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { public float time = 1, startWidth = 1, endWidth = 1; }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;
	}
	public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool loop; public float startSize = 1; public Color startColor = Color.white; public float emissionRate = 10;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Emit(int count) { }
	}
}
