// Stand-in of the Unity engine's Terrain and TerrainData: real arrays of heights (0..1), alphamaps,
// detail layers and tree instances; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct TreeInstance
	{
		public Vector3 position;
		public float widthScale, heightScale;
		public Color color, lightmapColor;
		public int prototypeIndex;
	}

	public class TreePrototype { public GameObject prefab; public float bendFactor; }
	public enum DetailRenderMode { GrassBillboard, VertexLit }
	public class DetailPrototype
	{
		public GameObject prototype; public Texture2D prototypeTexture;
		public float minWidth = 1, maxWidth = 2, minHeight = 1, maxHeight = 2, bendFactor;
		public Color healthyColor = Color.white, dryColor = Color.white;
		public DetailRenderMode renderMode; public bool usePrototypeMesh;
	}
	public class SplatPrototype { public Texture2D texture; public Vector2 tileSize = new Vector2(15, 15), tileOffset; }

	public class TerrainData : Object
	{
		float[,] pHeights = new float[33, 33];
		float[,,] pAlphas = new float[16, 16, 1];
		List<int[,]> pDetails = new List<int[,]>();
		int pDetailRes = 16;
		DetailPrototype[] pDetailPrototypes = new DetailPrototype[0];
		SplatPrototype[] pSplats = new SplatPrototype[0];
		public Vector3 size = new Vector3(1000, 600, 1000);
		public TreePrototype[] treePrototypes = new TreePrototype[0];
		public TreeInstance[] treeInstances = new TreeInstance[0];

		public int heightmapResolution { get { return pHeights.GetLength(0); } set { pHeights = new float[value, value]; } }
		public int heightmapWidth { get { return pHeights.GetLength(1); } }
		public int heightmapHeight { get { return pHeights.GetLength(0); } }
		public float[,] GetHeights(int x, int y, int w, int h)
		{
			float[,] r = new float[h, w];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j, i] = pHeights[y + j, x + i];
			return r;
		}
		public void SetHeights(int x, int y, float[,] heights)
		{
			for (int j = 0; j < heights.GetLength(0); j++)
				for (int i = 0; i < heights.GetLength(1); i++)
					if (y + j < heightmapHeight && x + i < heightmapWidth) pHeights[y + j, x + i] = Mathf.Clamp01(heights[j, i]);
		}

		public int alphamapResolution { get { return pAlphas.GetLength(0); } set { pAlphas = new float[value, value, alphamapLayers]; } }
		public int alphamapWidth { get { return pAlphas.GetLength(1); } }
		public int alphamapHeight { get { return pAlphas.GetLength(0); } }
		public int alphamapLayers { get { return pAlphas.GetLength(2); } }
		public SplatPrototype[] splatPrototypes
		{
			get { return pSplats; }
			set { pSplats = value; pAlphas = new float[alphamapResolution, alphamapResolution, Math.Max(1, value.Length)]; }
		}
		public float[,,] GetAlphamaps(int x, int y, int w, int h)
		{
			float[,,] r = new float[h, w, alphamapLayers];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) for (int l = 0; l < alphamapLayers; l++) r[j, i, l] = pAlphas[y + j, x + i, l];
			return r;
		}
		public void SetAlphamaps(int x, int y, float[,,] maps)
		{
			for (int j = 0; j < maps.GetLength(0); j++)
				for (int i = 0; i < maps.GetLength(1); i++)
					for (int l = 0; l < Math.Min(maps.GetLength(2), alphamapLayers); l++)
						if (y + j < alphamapHeight && x + i < alphamapWidth) pAlphas[y + j, x + i, l] = maps[j, i, l];
		}

		public int detailWidth { get { return pDetailRes; } }
		public int detailHeight { get { return pDetailRes; } }
		/// <summary>
		/// The perPatch argument has no effect in this stub, and the call replaces every detail
		/// layer with an empty one at the new resolution; Unity's per-patch value only sets how the
		/// details are batched for drawing.
		/// </summary>
		public void SetDetailResolution(int res, int perPatch) { pDetailRes = res; pDetails = new List<int[,]>(); foreach (var p in pDetailPrototypes) pDetails.Add(new int[res, res]); }
		public DetailPrototype[] detailPrototypes
		{
			get { return pDetailPrototypes; }
			set { pDetailPrototypes = value; while (pDetails.Count < value.Length) pDetails.Add(new int[pDetailRes, pDetailRes]); }
		}
		public int[,] GetDetailLayer(int x, int y, int w, int h, int layer)
		{
			int[,] r = new int[h, w];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j, i] = pDetails[layer][y + j, x + i];
			return r;
		}
		public void SetDetailLayer(int x, int y, int layer, int[,] details)
		{
			for (int j = 0; j < details.GetLength(0); j++)
				for (int i = 0; i < details.GetLength(1); i++)
					if (y + j < pDetailRes && x + i < pDetailRes) pDetails[layer][y + j, x + i] = details[j, i];
		}
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData;
		public float treeBillboardDistance = 50;
		public static Terrain activeTerrain { get { return Object.FindObjectOfType(typeof(Terrain)) as Terrain; } }
		public void AddTreeInstance(TreeInstance t)
		{
			TreeInstance[] a = terrainData.treeInstances;
			Array.Resize(ref a, a.Length + 1);
			a[a.Length - 1] = t;
			terrainData.treeInstances = a;
		}
	}
}
