// The terrain tools a host attaches: tree swapping near the player, per-tree colliders and
// objects, runtime editing, terrain from textures and tiling, with the tiling rules.
using System.Linq;
using System.Reflection;
using ButterflyPlayer;
using UnityEngine;
using Xunit;

public class HostedTerrainTests
{
	/// <summary>A 1280-unit terrain whose middle is the 640-unit game tile: trees below 0.25 or
	/// above 0.75 of it lie outside the tile.</summary>
	static Terrain Land(params TreeInstance[] trees)
	{
		GameTile.gTileRect = new Rect(0, 0, 640, 640);
		Terrain t = TestHost.Add<Terrain>("Terrain", new Vector3(-320, 0, -320));
		t.terrainData = new TerrainData { size = new Vector3(1280, 100, 1280), treeInstances = trees };
		return t;
	}

	/// <summary>A tree at a world place (y 0) of the terrain above.</summary>
	static TreeInstance Tree(float x, float z, int prototype = 0)
	{
		return new TreeInstance { position = new Vector3((x + 320) / 1280, 0, (z + 320) / 1280), widthScale = 2, heightScale = 3, prototypeIndex = prototype, lightmapColor = Color.red };
	}

	static string Trees(Terrain t) { return string.Join(" ", t.terrainData.treeInstances.Select(i => Vector3.Scale(i.position, t.terrainData.size) + t.transform.position)); }

	static GameObject Prefab(string name)
	{
		GameObject g = TestHost.Make(name, Vector3.zero, null, true);
		g.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
		return g;
	}

	static string Models(string name)
	{
		return string.Join(" ", Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.name == name + "(Clone)").Select(t => t.position));
	}

	// ---------- tree swapping ----------

	[Fact]
	public void MagicTerrainSwapsSolidTreesNearThePlayerForModels()
	{
		System.IO.StringWriter log = TestHost.Fresh();
		Terrain land = Land(Tree(100, 100), Tree(400, 400), Tree(-200, 100), Tree(960, 100)); // the last on the far edge
		land.treeBillboardDistance = 100;
		land.gameObject.AddComponent<MagicTerrain>().pReplacements = new[] { Prefab("Oak") };
		Transform player = GoodyScript.gTrans = TestHost.Make("Goody", new Vector3(110, 0, 100)).transform;
		TestHost.Frames(5);
		Assert.DoesNotContain("[error]", log.ToString());
		Assert.Equal("(100.0, 0.0, 100.0)", Models("Oak"));
		Assert.Equal("(400.0, 0.0, 400.0) (-200.0, 0.0, 100.0) (960.0, 0.0, 100.0)", Trees(land));
		player.position = new Vector3(390, 0, 410);
		TestHost.Frames(3);
		Assert.Equal("(400.0, 0.0, 400.0)", Models("Oak"));
		Assert.Equal("(100.0, 0.0, 100.0) (-200.0, 0.0, 100.0) (960.0, 0.0, 100.0)", Trees(land));
		EngineHost.Quit();
		Assert.Equal(4, land.terrainData.treeInstances.Length);
	}

	[Fact]
	public void MagicTerrainCellsSwapTheTreesOfThePlayersCell()
	{
		TestHost.Fresh();
		Terrain land = Land(Tree(100, 100), Tree(105, 105), Tree(400, 400), Tree(-200, 100), Tree(960, 100));
		GameTile.gTileRect = new Rect(0, 0, 960, 640); // the tile reaches the terrain's far edge, so the last tree is solid
		land.gameObject.AddComponent<MagicTerrainCells>().pReplacements = new[] { Prefab("Oak") };
		Transform player = GoodyScript.gTrans = TestHost.Make("Goody", new Vector3(110, 0, 110)).transform;
		TestHost.Frames(5);
		Assert.Equal("(100.0, 0.0, 100.0) (105.0, 0.0, 105.0)", Models("Oak"));
		Assert.All(Object.FindObjectsOfType(typeof(MeshRenderer)).Cast<MeshRenderer>(), r => Assert.Equal(Color.red, r.material.color));
		Assert.Equal("(400.0, 0.0, 400.0) (960.0, 0.0, 100.0) (-200.0, 0.0, 100.0)", Trees(land));
		player.position = new Vector3(400, 0, 400);
		TestHost.Frames(3);
		Assert.Equal("(400.0, 0.0, 400.0)", Models("Oak"));
		Assert.Equal(4, land.terrainData.treeInstances.Length);
		EngineHost.Quit();
		Assert.Equal(5, land.terrainData.treeInstances.Length);
		GameTile.gTileRect = new Rect(0, 0, 640, 640);
	}

	// ---------- per-tree colliders and objects ----------

	[Fact]
	public void TerrainAddCollidersGivesEachSolidTreeItsPrototypesMesh()
	{
		TestHost.Fresh();
		Terrain land = Land(Tree(100, 200, 1), Tree(-200, 100, 0));
		land.terrainData.treePrototypes = new[] { new TreePrototype(), new TreePrototype(), new TreePrototype() };
		TerrainAddColliders adder = land.gameObject.AddComponent<TerrainAddColliders>();
		Mesh trunk = new Mesh(), bush = new Mesh();
		adder.pMeshes = new[] { bush, trunk };
		EngineHost.DrawGizmos(land.gameObject);
		Assert.Equal(new[] { bush, trunk, null }, adder.pMeshes);
		EngineHost.Step();
		Transform t = Assert.Single(land.transform.Cast<Transform>());
		Assert.Equal("(100.0, 0.0, 200.0) (2.0, 3.0, 2.0)", t.position + " " + t.localScale);
		Assert.Same(trunk, t.GetComponent<MeshCollider>().sharedMesh);
	}

	[Fact]
	public void TerrainAddGOSPlacesEachSolidTreesPrefab()
	{
		TestHost.Fresh();
		Terrain land = Land(Tree(100, 200, 1), Tree(-200, 100, 0), Tree(300, 50, 0));
		land.gameObject.AddComponent<TerrainAddGOS>().pGOS = new[] { Prefab("Bush"), Prefab("Oak") };
		EngineHost.Step();
		Assert.Equal("(100.0, 0.0, 200.0) (300.0, 0.0, 50.0)", Models("Oak") + " " + Models("Bush"));
		Assert.Equal(2, land.transform.Cast<Transform>().Count(t => t.localScale == new Vector3(2, 3, 2)));
	}

	// ---------- runtime editing ----------

	/// <summary>A 100-unit terrain at the origin on a box collider, two splat layers (the first
	/// painted all over), two detail layers, three tree prototypes, a tree at (25, 75), the camera looking down on it from
	/// 500 up (so the GUI's buttons point off it); SPACE is pressed once.</summary>
	static TerrainData Editable()
	{
		TestHost.Fresh();
		TerrainEditRuntime.gPainting = false;
		HostedTests.MainCamera(new Vector3(50, 500, 50), Quaternion.Euler(90, 0, 0));
		TerrainData d = new TerrainData { size = new Vector3(100, 50, 100) };
		d.splatPrototypes = new[] { new SplatPrototype { texture = Art.Blank("grass") }, new SplatPrototype { texture = Art.Blank("rock") } };
		float[,,] a = new float[16, 16, 2];
		for (int j = 0; j < 16; j++) for (int i = 0; i < 16; i++) a[j, i, 0] = 1;
		d.SetAlphamaps(0, 0, a);
		d.detailPrototypes = new[] { new DetailPrototype(), new DetailPrototype() };
		d.treePrototypes = Enumerable.Repeat(new TreePrototype { prefab = Prefab("Oak") }, 3).ToArray();
		d.treeInstances = new[] { new TreeInstance { position = new Vector3(0.25f, 0, 0.75f) } };
		BoxCollider box = TestHost.Add<BoxCollider>("Terrain", Vector3.zero);
		box.center = new Vector3(50, -0.5f, 50);
		box.size = new Vector3(100, 1, 100);
		box.gameObject.AddComponent<Terrain>().terrainData = d;
		box.gameObject.AddComponent<TerrainEditRuntime>().pBrushes = new[] { Art.Blank("brush", 15, 15, Color.white) };
		EngineHost.Step();
		EngineHost.SetKey(KeyCode.Space, true); EngineHost.Step(); EngineHost.SetKey(KeyCode.Space, false);
		return d;
	}

	/// <summary>Holds Mouse0 at the given GUI place (the middle of the screen if none) for a frame,
	/// with the given key held too.</summary>
	static void Press(KeyCode with = KeyCode.None, float x = -1, float y = -1)
	{
		EngineHost.SetMouse(x < 0 ? Screen.width / 2 : x, y < 0 ? Screen.height / 2 : y);
		EngineHost.SetKey(with, true); EngineHost.SetKey(KeyCode.Mouse0, true); EngineHost.Step();
		EngineHost.SetKey(with, false); EngineHost.SetKey(KeyCode.Mouse0, false); EngineHost.Step();
	}

	[Fact]
	public void TerrainEditorRaisesAndPaintsUnderTheMouseAndRestoresOnQuit()
	{
		TerrainData d = Editable();
		Assert.Contains("Mode: height", TestHost.Item("Mode").text);
		Press();
		Assert.Equal(0.003f, d.GetHeights(16, 16, 1, 1)[0, 0], 4);
		Press(KeyCode.LeftShift);
		Assert.Equal(0f, d.GetHeights(16, 16, 1, 1)[0, 0], 4);
		Press();
		Press(KeyCode.None, 512, 319); // near the far edge: the 3-wide brush reaches the last row
		Assert.Equal(0.003f, d.GetHeights(16, 32, 1, 1)[0, 0], 4);
		TestHost.Click("Paint");
		Press(KeyCode.None, 130, 110); // the second layer's button
		Press();
		float[,,] a = d.GetAlphamaps(8, 8, 1, 1);
		Assert.Equal(new[] { 0.7f, 0.3f }, new[] { a[0, 0, 0], a[0, 0, 1] });
		Press(); Press(); Press(); // held on: the weights stay within 0..1
		a = d.GetAlphamaps(8, 8, 1, 1);
		Assert.Equal(new[] { 0f, 1f }, new[] { a[0, 0, 0], a[0, 0, 1] });
		Press(KeyCode.None, 512, 319); // the 3-wide brush reaches the alphamap's last row
		Assert.Equal(0.3f, d.GetAlphamaps(8, 15, 1, 1)[0, 0, 1]);
		EngineHost.Quit();
		a = d.GetAlphamaps(8, 8, 1, 1);
		Assert.Equal(new[] { 0f, 0f, 1f, 0f }, new[] { d.GetHeights(16, 16, 1, 1)[0, 0], d.GetHeights(16, 32, 1, 1)[0, 0], a[0, 0, 0], a[0, 0, 1] });
	}

	[Fact]
	public void TerrainEditorPlacesAndRemovesTreesAndDetailsAndFillsAroundTrees()
	{
		TerrainData d = Editable();
		TerrainEditRuntime ed = (TerrainEditRuntime)Object.FindObjectOfType(typeof(TerrainEditRuntime));
		FieldInfo brush = typeof(TerrainEditRuntime).GetField("pBrush", BindingFlags.NonPublic | BindingFlags.Instance);
		Texture2D old = (Texture2D)brush.GetValue(ed);
		for (int i = 8; i < 15; i++) for (int j = 0; j < 15; j++) ed.pBrushes[0].SetPixel(i, j, Color.clear); // its left half only
		Press(KeyCode.Mouse1); // raises under the brush turned by 5 degrees, at full size, whose turned lower corner (row 9) is clear
		Assert.True(old == null && d.GetHeights(12, 16, 1, 1)[0, 0] > 0 && d.GetHeights(20, 16, 1, 1)[0, 0] == 0 && d.GetHeights(12, 9, 1, 1)[0, 0] == 0);
		((BoxCollider)Object.FindObjectOfType(typeof(BoxCollider))).center = new Vector3(50, 9.5f, 50); // the ground 10 up
		TestHost.Click("Trees");
		Press(KeyCode.None, 50, 110); // the first prototype's button
		Press();
		Assert.Equal("(0.2, 0.0, 0.8) (0.5, 0.2, 0.5)", string.Join(" ", d.treeInstances.Select(t => t.position)));
		Press(KeyCode.LeftShift);
		Assert.Single(d.treeInstances);
		Press(KeyCode.None, 230, 110); // the third prototype's button: there is no third detail layer
		TestHost.Click("Details");
		Press();
		Assert.Equal(1, d.GetDetailLayer(8, 8, 1, 1, 0)[0, 0]);
		Press(KeyCode.None, 90, 110); // the second detail layer's button
		Press();
		Assert.Equal(1, d.GetDetailLayer(8, 8, 1, 1, 1)[0, 0]);
		Press(KeyCode.LeftShift);
		Assert.Equal(0, d.GetDetailLayer(8, 8, 1, 1, 1)[0, 0]);
		TestHost.Click("AutoFill");
		float[,,] a = d.GetAlphamaps(4, 12, 1, 1);
		Assert.Equal(new[] { 0.7f, 0.3f }, new[] { a[0, 0, 0], a[0, 0, 1] });
	}

	// ---------- terrain from textures ----------

	[Fact]
	public void TerrainFromTexBuildsHeightsSplatsTreesAndDetailsWhenTicked()
	{
		TestHost.Fresh();
		Terrain land = Land();
		TerrainFromTex b = land.gameObject.AddComponent<TerrainFromTex>();
		b.pHeightMap = Art.Blank("height", 4, 4, Color.black);
		b.pHeightMap.SetPixel(1, 2, new Color(0.5f, 0, 0));
		b.pSplatMap = Art.Blank("splat", 4, 4, Color.black);
		b.pSplatMap.SetPixel(1, 2, new Color(0.2f, 0.3f, 0.1f));
		b.pSplatTextures = new[] { Art.Blank("grass"), Art.Blank("rock"), Art.Blank("sand"), Art.Blank("soil") };
		b.pTreeFabs = new[] { Prefab("Oak") };
		b.pDetailTextures = new[] { Art.Blank("fern"), Art.Blank("tuft") };
		b.pDetailObjects = new[] { Prefab("Fern") };
		b.pDetailAlphas = new[] { Art.Blank("fernmask", 8, 8, Color.clear), Art.Blank("tuftmask", 8, 8, Color.clear) };
		b.pDetailAlphas[0].SetPixel(3, 5, Color.white);
		b.BuildTerrain = true;
		EngineHost.DrawGizmos(null);
		Assert.Equal(33, land.terrainData.heightmapWidth);
		EngineHost.DrawGizmos(land.gameObject);
		TerrainData d = land.terrainData;
		float[,] h = d.GetHeights(0, 0, 5, 5);
		Assert.True(!b.BuildTerrain && d.size == new Vector3(640, 100, 640) && d.heightmapWidth == 5 && h[2, 1] == 0.5f && h[1, 2] == 0);
		float[,,] a = d.GetAlphamaps(1, 2, 1, 1); // on the height drawn at the same place
		Assert.Equal(new[] { 0.2f, 0.3f, 0.1f, 0.4f }, Enumerable.Range(0, 4).Select(l => (float)System.Math.Round(a[0, 0, l], 3)));
		Assert.Equal("Oak", Assert.Single(d.treePrototypes).prefab.name);
		Assert.Equal(new[] { DetailRenderMode.VertexLit, DetailRenderMode.GrassBillboard }, d.detailPrototypes.Select(p => p.renderMode));
		int[,] ferns = d.GetDetailLayer(0, 0, 8, 8, 0);
		Assert.Equal(new[] { 8, 1, 1 }, new[] { d.detailWidth, ferns.Cast<int>().Sum(), ferns[5, 3] });
	}

	// ---------- tiling ----------

	/// <summary>A terrain with heights, one splat layer and one detail layer all numbered by place,
	/// so every copied sample can be traced back.</summary>
	static Terrain Numbered(params TreeInstance[] trees)
	{
		Terrain land = Land(trees);
		TerrainData d = land.terrainData;
		d.heightmapResolution = 9;
		d.alphamapResolution = 8;
		d.detailPrototypes = new[] { new DetailPrototype() };
		d.SetDetailResolution(8, 8);
		float[,] h = new float[9, 9]; float[,,] a = new float[8, 8, 1]; int[,] n = new int[8, 8];
		for (int j = 0; j < 9; j++)
			for (int i = 0; i < 9; i++)
			{
				h[j, i] = (j * 9 + i + 1) / 100f;
				if (i < 8 && j < 8) { a[j, i, 0] = (j * 8 + i) / 100f; n[j, i] = j * 8 + i; }
			}
		d.SetHeights(0, 0, h); d.SetAlphamaps(0, 0, a); d.SetDetailLayer(0, 0, 0, n);
		return land;
	}

	static TreeInstance At(float x, float z) { return new TreeInstance { position = new Vector3(x, 0, z) }; }
	static string Places(Terrain t) { return string.Join(" ", t.terrainData.treeInstances.Select(i => i.position)); }

	[Fact]
	public void TerrainTileAllCopiesTheLowerLeftQuarterOfEveryMapAndKeepsOnlyItsTreesFourTimesWhenTicked()
	{
		TestHost.Fresh();
		Terrain land = Numbered(At(0.1f, 0.2f), At(0.7f, 0.2f), At(0.2f, 0.6f), At(0.8f, 0.9f));
		TerrainData d = land.terrainData;
		float[,] h = d.GetHeights(0, 0, 9, 9);
		land.gameObject.AddComponent<TerrainTileAll>().TileLand = true;
		EngineHost.DrawGizmos(null);
		float[,] nh = d.GetHeights(0, 0, 9, 9); float[,,] na = d.GetAlphamaps(0, 0, 8, 8); int[,] nd = d.GetDetailLayer(0, 0, 8, 8, 0);
		for (int j = 0; j < 8; j++)
			for (int i = 0; i < 8; i++)
			{
				Assert.Equal(h[j % 4, i % 4], nh[j, i]);
				Assert.Equal((j % 4 * 8 + i % 4) / 100f, na[j, i, 0]);
				Assert.Equal(j % 4 * 8 + i % 4, nd[j, i]);
			}
		Assert.Equal(h[8, 8], nh[8, 8]);
		Assert.Equal("(0.1, 0.0, 0.2) (0.6, 0.0, 0.2) (0.6, 0.0, 0.7) (0.1, 0.0, 0.7)", Places(land));
	}

	/// <summary>Where the tiler takes index i (of cells two samples wide) from: the middle cell two
	/// steps away.</summary>
	static int Middle(int i) { int c = i / 2; return (c == 0 ? 2 : c == 3 ? 1 : c) * 2 + i % 2; }

	[Fact]
	public void TerrainTilerRepeatsTheMiddleOfEveryMapTwoStepsAwayWhenTicked()
	{
		TestHost.Fresh();
		Terrain land = Numbered(At(0.3f, 0.4f), At(0.1f, 0.1f), At(0.6f, 0.7f), At(0.5f, 0.3f));
		TerrainData d = land.terrainData;
		float[,] h = d.GetHeights(0, 0, 9, 9);
		TerrainTiler tiler = land.gameObject.AddComponent<TerrainTiler>();
		tiler.TileLand = true;
		TestHost.Frames(2);
		Assert.True(tiler.TileLand);
		EngineHost.DrawGizmos(null);
		float[,] nh = d.GetHeights(0, 0, 9, 9);
		for (int j = 0; j < 9; j++)
			for (int i = 0; i < 9; i++)
				Assert.Equal(j < 8 && i < 8 ? h[Middle(j), Middle(i)] : h[j, i], nh[j, i]);
		Assert.Equal(Middle(7) * 8 + Middle(0), Mathf.RoundToInt(d.GetAlphamaps(0, 7, 1, 1)[0, 0, 0] * 100));
		Assert.Equal(Middle(1) * 8 + Middle(6), d.GetDetailLayer(6, 1, 1, 1, 0)[0, 0]);
		Assert.Equal("(0.3, 0.0, 0.4) (0.8, 0.0, 0.4) (0.3, 0.0, 0.9) (0.8, 0.0, 0.9) (0.6, 0.0, 0.7) (0.1, 0.0, 0.7) (0.6, 0.0, 0.2) (0.1, 0.0, 0.2)", Places(land));
	}
}
