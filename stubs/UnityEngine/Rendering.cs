// Stand-in of the Unity engine's rendering: Graphics and GL draw into the active RenderTexture;
// Shader, Material and Renderer hold their settings; Mesh, TrailRenderer and ParticleSystem are
// bare types the game's fields name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Graphics
	{
		/// <summary>Copies the texture into the RenderTexture, stretched to its size.</summary>
		public static void Blit(Texture source, RenderTexture dest)
		{
			for (int y = 0; y < dest.height; y++)
				for (int x = 0; x < dest.width; x++)
					dest.pPixels[y * dest.width + x] = Sample(source, (x + 0.5f) / dest.width, (y + 0.5f) / dest.height);
		}

		public static void DrawTexture(Rect r, Texture t) { DrawTexture(r, t, new Rect(0, 0, 1, 1), 0, 0, 0, 0, Color.white, null); }

		/// <summary>Draws the texture into the active RenderTexture over the rect in the pixel space
		/// of GL.LoadPixelMatrix (y up), tinted by the colour and blended by its alpha. sourceRect is
		/// the part of the texture in texture coordinates (0..1, repeating); the borders stretch
		/// nothing here and the material's shader is not run.</summary>
		public static void DrawTexture(Rect r, Texture t, Rect sourceRect, int left, int right, int top, int bottom, Color color, Material mat)
		{
			RenderTexture rt = RenderTexture.active;
			if (rt == null) return;
			float[] m = GL.gMatrix ?? new float[] { 0, rt.width, 0, rt.height };
			float sx = rt.width / (m[1] - m[0]), sy = rt.height / (m[3] - m[2]);
			float x0 = (r.xMin - m[0]) * sx, x1 = (r.xMax - m[0]) * sx, y0 = (r.yMin - m[2]) * sy, y1 = (r.yMax - m[2]) * sy;
			for (int y = Mathf.Max(0, Mathf.CeilToInt(y0 - 0.5f)); y < rt.height && y + 0.5f < y1; y++)
				for (int x = Mathf.Max(0, Mathf.CeilToInt(x0 - 0.5f)); x < rt.width && x + 0.5f < x1; x++)
				{
					float u = sourceRect.x + (x + 0.5f - x0) / (x1 - x0) * sourceRect.width;
					float v = sourceRect.y + (y + 0.5f - y0) / (y1 - y0) * sourceRect.height;
					Color c = Sample(t, u, v) * color;
					Color d = rt.pPixels[y * rt.width + x];
					rt.pPixels[y * rt.width + x] = Color.Lerp(d, c, c.a);
				}
		}

		/// <summary>The nearest texel at texture coordinates u, v (repeating).</summary>
		static Color Sample(Texture t, float u, float v)
		{
			Color[] p = t is RenderTexture rt ? rt.pPixels : ((Texture2D)t).pPixels;
			int x = Mathf.FloorToInt(u * t.width) % t.width, y = Mathf.FloorToInt(v * t.height) % t.height;
			return p[(y < 0 ? y + t.height : y) * t.width + (x < 0 ? x + t.width : x)];
		}
	}

	/// <summary>The pixel matrix as left, right, bottom, top; null is the active target's own pixels.</summary>
	public static class GL
	{
		internal static float[] gMatrix;
		static readonly Stack<float[]> gStack = new Stack<float[]>();
		public static void PushMatrix() { gStack.Push(gMatrix); }
		public static void PopMatrix() { gMatrix = gStack.Count > 0 ? gStack.Pop() : null; }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { gMatrix = new[] { left, right, bottom, top }; }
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
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] pShared = new Material[0];
		bool pInstanced;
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
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class Mesh : Object { }

	public class ParticleSystem : Component { }
}
