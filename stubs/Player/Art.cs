// Placeholder art for the player's scenes and prefabs: blank single-colour textures named after
// the fields they fill, and silent clips with a length.
using UnityEngine;

namespace ButterflyPlayer
{
	public static class Art
	{
		public static Texture2D Blank(string name) { return Blank(name, 8, 8, Color.white); }
		public static Texture2D Blank(string name, int width, int height, Color colour)
		{
			Texture2D vTex = new Texture2D(width, height) { name = name };
			Color[] vPixels = new Color[width * height];
			System.Array.Fill(vPixels, colour);
			vTex.SetPixels(vPixels);
			return vTex;
		}
		public static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }
	}
}
