// Stand-in of the Unity engine's textures: Texture2D holds real pixels (PNG through BigGustave),
// RenderTexture is a pixel buffer that ReadPixels reads.
using System;
using System.IO;
using BigGustave;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0 }
	public enum FilterMode { Point, Bilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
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
		/// <summary>
		/// The mip level is ignored because this stub keeps only the full-size pixels. The mipmap
		/// flag of the constructor is likewise dropped.
		/// </summary>
		public Color[] GetPixels(int miplevel) { return GetPixels(); }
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
		void CheckBlock(int x, int y, int w, int h)
		{
			if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + w + " > " + width + " or " + y + " + " + h + " > " + height + ")");
		}
		/// <summary>
		/// In Unity, Apply uploads the pixels to the GPU. Here it does nothing, since GetPixel,
		/// drawing and encoding read pPixels directly.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		/// <summary>Reads from the active RenderTexture, or from a blank screen when none is active.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture rt = RenderTexture.active;
			// as the engine does, a rect reaching past the screen (or the active target) is an error
			if (source.xMin < 0 || source.yMin < 0 || source.xMax > (rt != null ? rt.width : Screen.width) || source.yMax > (rt != null ? rt.height : Screen.height))
				EngineHost.Print("[error] Trying to read pixel out of bounds");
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
		/// <summary>
		/// The depth argument is ignored.
		/// </summary>
		public RenderTexture(int w, int h, int depth) { width = w; height = h; pPixels = new Color[w * h]; }
		/// <summary>
		/// Unity reuses pooled textures here, but this stub returns a new buffer on every call and
		/// ignores the format.
		/// </summary>
		public static RenderTexture GetTemporary(int w, int h, int depth, RenderTextureFormat format) { return new RenderTexture(w, h, depth); }
		/// <summary>
		/// Unity frees the texture's hardware memory here; in this stub the pixel buffer stays as
		/// it is.
		/// </summary>
		public void Release() { }
	}
}
