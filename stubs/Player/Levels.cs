// The player's level scenes: one builder serves the rooms' levels (named as MUSScript.FillRooms
// names them) and GameOver, with only what the level's scripts look up or need.
using UnityEngine;

namespace ButterflyPlayer
{
	public static class Levels
	{
		public static readonly string[] gNames = { "Old Sycamore", "Golden Pond", "Jardin de Nuit", "GameOver" };

		/// <summary>Ground tops at y 0; the lake (x 0-200, z 440-640) has its bed at y -30 under
		/// the sea at y -10.</summary>
		public const float gSeaLevel = -10;
		public static readonly Vector3[] gSpawns = { new Vector3(100, 30, 100), new Vector3(320, 30, 320), new Vector3(500, 30, 200) };
		public static readonly Vector3[] gFlowers = { new Vector3(300, 0, 300), new Vector3(480, 0, 180), new Vector3(560, 0, 520) };
		public static readonly Vector3 gPickUp = new Vector3(320, 20, 200);

		public static void Register()
		{
			foreach (string vName in gNames) EngineHost.RegisterScene(vName, Build);
		}

		static GameObject Make(string name, Vector3 position)
		{
			GameObject vObj = new GameObject(name);
			vObj.transform.position = position;
			return vObj;
		}

		static GameObject Box(string name, string tag, Vector3 position, Vector3 scale, Color colour)
		{
			GameObject vObj = Prefabs.Shape(name, name, colour);
			vObj.transform.position = position;
			vObj.tag = tag;
			vObj.transform.localScale = scale;
			vObj.AddComponent<BoxCollider>();
			return vObj;
		}

		static void Build()
		{
			GameObject vCam = Make("Main Camera", new Vector3(320, 60, -40));
			vCam.tag = "MainCamera";
			vCam.AddComponent<Camera>();

			Make("GameTile", Vector3.zero).AddComponent<GameTile>().pTileRect = new Rect(0, 0, 640, 640);
			Make("Directional light", new Vector3(0, 300, 0)).AddComponent<Light>();

			Color vGrass = new Color(0.3f, 0.6f, 0.2f, 1);
			Box("Ground", "Untagged", new Vector3(320, -50, 220), new Vector3(640, 100, 440), vGrass);
			Box("Ground", "Untagged", new Vector3(420, -50, 540), new Vector3(440, 100, 200), vGrass);
			Box("Lake bed", "Untagged", new Vector3(100, -80, 540), new Vector3(200, 100, 200), new Color(0.4f, 0.3f, 0.2f, 1));
			Make("Sea", new Vector3(100, gSeaLevel, 540)).AddComponent<SeaScript>();

			GameObject vSpawns = Make("Spawns", Vector3.zero);
			for (int i = 0; i < gSpawns.Length; i++)
			{
				GameObject vSpot = new GameObject("Spawn" + (i + 1));
				vSpot.transform.parent = vSpawns.transform;
				vSpot.transform.position = gSpawns[i];
				vSpot.transform.rotation = Quaternion.Euler(0, i * 120, 0);
				vSpot.AddComponent<SpawnScript>();
			}

			foreach (Vector3 vAt in gFlowers)
			{
				GameObject vFlower = Make("Flower", vAt);
				vFlower.AddComponent<FlowerScript>();
				GameObject vLeaf = Box("leaf", "flower", vAt + new Vector3(0, 0.5f, 0), new Vector3(8, 1, 8), Color.green);
				vLeaf.transform.parent = vFlower.transform;
				GameObject vNectar = Make("nectar", vAt + new Vector3(0, 3, 0));
				vNectar.tag = "nectar";
				vNectar.transform.localScale = new Vector3(4, 4, 4);
				vNectar.transform.parent = vFlower.transform;
				vNectar.AddComponent<BoxCollider>().isTrigger = true;
			}

			GameObject vGui = Make("GUI", Vector3.zero);
			vGui.AddComponent<AudioSource>();
			GUIScript vHud = vGui.AddComponent<GUIScript>();
			vHud.pTexBar = Art.Blank("bar");
			vHud.pTexBarBk = Art.Blank("bar back");
			vHud.pTexNectar = Art.Blank("nectar");
			vHud.pTexLeaf = Art.Blank("leaf");
			vHud.pTickTex = Art.Blank("tick");
			vHud.pCrossTex = Art.Blank("cross");
			vHud.pTexUpvote = Art.Blank("upvote");
			vHud.pLoveTex = Art.Blank("love");
			vHud.pJoyTex = Art.Blank("joystick");
			vHud.pOmbionce = new[] { Art.Clip("birdsong", 4), Art.Clip("breeze", 3) };

			Object.Instantiate(Resources.Load("Prefabs/PickUpPrefab"), gPickUp, Quaternion.Euler(90, 0, 0));
		}
	}
}
