// The prefabs and sounds that GameScript.ResetAll loads, built in code as templates: each with the
// components and fields its scripts use, placeholder art blank, sounds silent.
using UnityEngine;

namespace ButterflyPlayer
{
	public static class Prefabs
	{
		/// <summary>The wing pictures' size: the player's own, the remote ones and the mixed one
		/// must match pixel for pixel.</summary>
		public const int gWingSize = 128;

		public static void Register()
		{
			EngineHost.BuildingTemplates = true;
			EngineHost.RegisterResource("Prefabs/ButterflyPrefab", Butterfly());
			EngineHost.RegisterResource("Prefabs/CaterpillarPrefab", Caterpillar());
			EngineHost.RegisterResource("Prefabs/PupaPrefab", Pupa());
			EngineHost.RegisterResource("Prefabs/BaddyButterflyPrefab", BaddyButterfly());
			EngineHost.RegisterResource("Prefabs/BaddyCaterpillarPrefab", BaddyCaterpillar());
			EngineHost.RegisterResource("Prefabs/BaddyPupaPrefab", BaddyPupa());
			EngineHost.RegisterResource("Prefabs/PickUpPrefab", PickUp());
			EngineHost.RegisterResource("Prefabs/FireworkPrefab", Firework());
			EngineHost.RegisterResource("Prefabs/MunchHolePrefab", Shape("MunchHolePrefab", "hole", Color.black).AddComponent<HoleMunchScript>().gameObject);
			EngineHost.RegisterResource("Prefabs/CaterpillarSegmentPrefab", Shape("CaterpillarSegmentPrefab", "segment", Color.green));
			EngineHost.BuildingTemplates = false;
			EngineHost.RegisterResource("Sounds/CheekyAccept", Art.Clip("CheekyAccept", 1.5f));
			EngineHost.RegisterResource("Sounds/CheekyGiven", Art.Clip("CheekyGiven", 1.2f));
			EngineHost.RegisterResource("Sounds/Upvote", Art.Clip("Upvote", 1));
		}

		/// <summary>An object with a renderer whose material shows a blank picture.</summary>
		public static GameObject Shape(string name, string material, Color colour)
		{
			GameObject vObj = new GameObject(name);
			Material vMat = new Material(Shader.Find("Diffuse")) { name = material };
			vMat.mainTexture = Art.Blank(material, 8, 8, colour);
			vObj.AddComponent<MeshRenderer>().sharedMaterial = vMat;
			return vObj;
		}

		static GameObject Wings(string name, Color colour)
		{
			GameObject vObj = Shape(name, "butterfly", colour);
			vObj.renderer.sharedMaterial.mainTexture = Art.Blank("wings", gWingSize, gWingSize, colour);
			return vObj;
		}

		static BoxCollider Box(GameObject obj, Vector3 size)
		{
			BoxCollider vBox = obj.AddComponent<BoxCollider>();
			vBox.size = size;
			return vBox;
		}

		static void Body(GameObject obj, float mass, Vector3 size)
		{
			obj.AddComponent<Rigidbody>().mass = mass;
			Box(obj, size);
		}

		/// <summary>A caterpillar's shape, the player's or a remote one, with the source its chomps play from.</summary>
		static GameObject Crawler(string name)
		{
			GameObject vObj = Shape(name, "butterfly", Color.white);
			vObj.AddComponent<AudioSource>();
			return vObj;
		}

		static AudioClip[] Chomps()
		{
			return new[] { Art.Clip("chomp1", 0.3f), Art.Clip("chomp2", 0.4f) };
		}

		/// <summary>The flight and walk states the butterflies cross-fade; the flap clips call
		/// Flap halfway through each beat.</summary>
		static void Animations(GameObject obj)
		{
			Animation vAnim = obj.AddComponent<Animation>();
			foreach (string vName in new[] { "flap1", "flaprise", "glidedown", "idle", "walk", "paint" })
			{
				// Setting the length works only in this stub; Unity's AnimationClip has a
				// read-only length that comes from its curves. These clips hold no curves, only
				// that length and, for the flap clips, the event.
				AnimationClip vClip = new AnimationClip { name = vName, length = 1 };
				if (vName.StartsWith("flap")) vClip.AddEvent(new AnimationEvent { functionName = "Flap", time = 0.5f });
				vAnim.AddClip(vClip, vName);
			}
		}

		static GameObject Butterfly()
		{
			GameObject vObj = Wings("ButterflyPrefab", Color.white);
			Body(vObj, 30, new Vector3(2, 0.6f, 2));
			Animations(vObj);
			vObj.AddComponent<AudioSource>().clip = Art.Clip("buzz", 2);
			vObj.AddComponent<ButterflyScript>();
			vObj.renderer.sharedMaterial.SetTexture("_Preview", Art.Blank("preview", gWingSize, gWingSize, Color.clear));

			Paint3D vPaint = vObj.AddComponent<Paint3D>();
			vPaint.pColorPickerTex = Art.Blank("colours", 128, 128, Color.red);
			vPaint.pBlank = Art.Blank("blank", gWingSize, gWingSize, Color.white);
			vPaint.pTexSize = Art.Blank("size");
			vPaint.pTexStrength = Art.Blank("strength");
			vPaint.pTexRotation = Art.Blank("rotation");
			vPaint.pIcons = Textures("paint", "fill", "fillall", "pipette", "move", "zoom");
			vPaint.pIconsAdmin = Textures("save", "close", "undo");
			vPaint.pBrushes = new[] { Art.Blank("brush round", 32, 32, Color.white), Art.Blank("brush soft", 32, 32, new Color(1, 1, 1, 0.5f)) };
			vPaint.pPaintTextures = Textures("pattern");
			vPaint.pPhotoAudio = Art.Clip("shutter", 0.5f);
			vPaint.pStampPhotoTexture = Art.Blank("stamp");
			vPaint.pPhotoRectTexture = Art.Blank("photo frame");
			vPaint.pPhotoButton = Art.Blank("photo");

			// the painting surface over the body: shown only while painting, under the camera looking down
			GameObject vMesh = new GameObject("bodymesh");
			vMesh.tag = "Subject";
			vMesh.transform.parent = vObj.transform;
			vMesh.transform.localPosition = new Vector3(0, 0.35f, 0);
			Box(vMesh, new Vector3(4, 0.1f, 4));
			vMesh.SetActive(false);
			return vObj;
		}

		static Texture2D[] Textures(params string[] names)
		{
			return System.Array.ConvertAll(names, n => Art.Blank(n));
		}

		static GameObject Caterpillar()
		{
			GameObject vObj = Crawler("CaterpillarPrefab");
			Body(vObj, 30, new Vector3(0.5f, 0.5f, 0.5f));
			vObj.AddComponent<CatepillarScript>().pChompSounds = Chomps();
			return vObj;
		}

		static GameObject Pupa()
		{
			GameObject vObj = Shape("PupaPrefab", "butterfly", Color.white);
			vObj.AddComponent<PupaScript>();
			return vObj;
		}

		/// <summary>The picture a remote creature wears when its own cannot be fetched.</summary>
		static Texture2D RemoteWings()
		{
			return Art.Blank("remote wings", gWingSize, gWingSize, Color.blue);
		}

		static GameObject BaddyButterfly()
		{
			GameObject vObj = Wings("BaddyButterflyPrefab", Color.white);
			Animations(vObj);
			vObj.AddComponent<BaddyButterflyScript>().pTexture = RemoteWings();
			return vObj;
		}

		static GameObject BaddyCaterpillar()
		{
			GameObject vObj = Crawler("BaddyCaterpillarPrefab");
			BaddyCaterpillarScript vBaddy = vObj.AddComponent<BaddyCaterpillarScript>();
			vBaddy.pChompSounds = Chomps();
			vBaddy.pTexture = RemoteWings();
			return vObj;
		}

		static GameObject BaddyPupa()
		{
			GameObject vObj = Shape("BaddyPupaPrefab", "butterfly", Color.white);
			Animations(vObj);
			vObj.AddComponent<BaddyPupaScript>().pTexture = RemoteWings();
			return vObj;
		}

		static GameObject PickUp()
		{
			GameObject vObj = new GameObject("PickUpPrefab");
			vObj.AddComponent<PickUpScript>().pAudioPickup = Art.Clip("pickup", 0.8f);
			vObj.transform.localScale = new Vector3(3, 3, 3);
			Shape("icon", "icon", Color.yellow).transform.parent = vObj.transform;
			return vObj;
		}

		static GameObject Firework()
		{
			GameObject vObj = new GameObject("FireworkPrefab");
			vObj.AddComponent<FireworksScript>().pTinkles = Art.Clip("tinkles", 1);
			return vObj;
		}
	}
}
