// Stand-in of the Unity engine's textures and rendering: Texture2D holds real pixels (PNG through
// BigGustave), RenderTexture is a pixel buffer; Material, Shader, Renderer, Mesh, Light, Camera.
using System;
using System.Collections.Generic;
using System.IO;
using BigGustave;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int anisoLevel = 1;
	}

	public class Texture2D : Texture
	{
		internal Color[] pPixels;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
			pPixels = new Color[width * height];
			name = "";
		}
		/// <summary>A plain texture of one colour: the stand-in for missing art.</summary>
		public static Texture2D Blank(string name, int width, int height, Color c)
		{
			Texture2D t = new Texture2D(width, height) { name = name };
			for (int i = 0; i < t.pPixels.Length; i++) t.pPixels[i] = c;
			return t;
		}
		internal override Object CloneObject() { Texture2D t = (Texture2D)base.CloneObject(); t.pPixels = (Color[])pPixels.Clone(); return t; }

		int Wrap(int v, int size) { return wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(v, 0, size - 1) : ((v % size) + size) % size; }
		public Color GetPixel(int x, int y) { return pPixels[Wrap(y, height) * width + Wrap(x, width)]; }
		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * width - 0.5f, fy = v * height - 0.5f;
			int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
			float tx = fx - x0, ty = fy - y0;
			Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.Lerp(a, b, ty);
		}
		public Color[] GetPixels() { return (Color[])pPixels.Clone(); }
		public Color[] GetPixels(int miplevel) { return GetPixels(); }
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			CheckBlock(x, y, w, h);
			Color[] c = new Color[w * h];
			for (int j = 0; j < h; j++) Array.Copy(pPixels, (y + j) * width + x, c, j * w, w);
			return c;
		}
		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pPixels[y * width + x] = c;
		}
		public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }
		public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
		public void SetPixels(int x, int y, int w, int h, Color[] colors)
		{
			CheckBlock(x, y, w, h);
			if (colors.Length < w * h) throw new ArgumentException("Array size must be at least width*height");
			for (int j = 0; j < h; j++) Array.Copy(colors, j * w, pPixels, (y + j) * width + x, w);
		}
		public void SetPixels(int x, int y, int w, int h, Color[] colors, int miplevel) { SetPixels(x, y, w, h, colors); }
		void CheckBlock(int x, int y, int w, int h)
		{
			if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + w + " > " + width + " or " + y + " + " + h + " > " + height + ")");
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public bool Resize(int w, int h) { width = w; height = h; pPixels = new Color[w * h]; return true; }

		/// <summary>Reads from the active RenderTexture, or from a blank screen when none is active.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture rt = RenderTexture.active;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
				{
					int sx = (int)source.x + i, sy = (int)source.y + j;
					Color c = Color.black;
					if (rt != null && sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height) c = rt.pPixels[sy * rt.width + sx];
					SetPixel(destX + i, destY + j, c);
				}
		}

		public byte[] EncodeToPNG()
		{
			PngBuilder b = PngBuilder.Create(width, height, true);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = pPixels[y * width + x];
					b.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, height - 1 - y);
				}
			using (MemoryStream m = new MemoryStream()) { b.Save(m); return m.ToArray(); }
		}
		public bool LoadImage(byte[] data)
		{
			Png p;
			try { p = Png.Open(data); } catch (Exception) { return false; }
			width = p.Width; height = p.Height; pPixels = new Color[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Pixel px = p.GetPixel(x, height - 1 - y);
					pPixels[y * width + x] = new Color32(px.R, px.G, px.B, px.A);
				}
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		internal Color[] pPixels;
		public static RenderTexture active;
		public RenderTexture(int w, int h, int depth) { width = w; height = h; pPixels = new Color[w * h]; }
		public static RenderTexture GetTemporary(int w, int h, int depth, RenderTextureFormat format) { return new RenderTexture(w, h, depth); }
		public static void ReleaseTemporary(RenderTexture t) { }
		public void Release() { }
	}

	public static class Graphics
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

	public enum LightType { Spot, Directional, Point }
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1, range = 10;
		public LightType type = LightType.Directional;
	}

	public enum DepthTextureMode { None, Depth }
	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
		public Color backgroundColor = Color.black;
		public float depth;
		public static Camera main { get { GameObject g = GameObject.FindWithTag("MainCamera"); return g != null ? g.GetComponent<Camera>() : null; } }
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> l = new List<Camera>();
				foreach (Object o in EngineHost.FindAll(typeof(Camera))) if (((Camera)o).enabled) l.Add((Camera)o);
				return l.ToArray();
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
