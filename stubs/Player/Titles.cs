// The player's splash and titles scenes and the GUI skins.
using System.Reflection;
using UnityEngine;

namespace ButterflyPlayer
{
	public static class Titles
	{
		public static void Register()
		{
			EngineHost.RegisterResource("BSkin", new GUISkin { name = "BSkin" });
			EngineHost.RegisterResource("BFSkin", new GUISkin { name = "BFSkin" });
			EngineHost.RegisterScene("splash", Splash);
			EngineHost.RegisterScene("titles", TitleScreen);
		}

		/// <summary>The game's scripts; GameScript keeps them across loads and goes on to titles.</summary>
		static void Splash()
		{
			GameObject vScripts = new GameObject("GameScripts");
			vScripts.AddComponent<GameScript>();
			vScripts.AddComponent<MUSScript>();
			vScripts.AddComponent<PHPScript>();
			vScripts.AddComponent<CheatScript>();
			vScripts.AddComponent<HUDFPS>();
		}

		static void TitleScreen()
		{
			GameObject vCamera = new GameObject("Main Camera") { tag = "MainCamera" };
			vCamera.AddComponent<Camera>();

			GameObject vMenu = new GameObject("FrontMenu");
			FrontMenuScript vScript = vMenu.AddComponent<FrontMenuScript>();
			// every texture field gets a blank texture named after it, so `screen` tells the buttons apart
			foreach (FieldInfo vField in typeof(FrontMenuScript).GetFields())
				if (vField.FieldType == typeof(Texture)) vField.SetValue(vScript, Art.Blank(vField.Name));
			vScript.pLevelPics = new Texture[4];
			for (int i = 0; i < vScript.pLevelPics.Length; i++) vScript.pLevelPics[i] = Art.Blank("pLevelPics" + i);

			GameObject vButterfly = new GameObject("IntroButterfly");
			vButterfly.transform.position = new Vector3(0, 0, 5);
			Animation vAnimation = vButterfly.AddComponent<Animation>();
			vAnimation.AddClip(new AnimationClip { name = "idle", length = 1, wrapMode = WrapMode.Loop }, "idle");
			vAnimation.CrossFade("idle"); // its default clip, which the engine plays by itself
			vButterfly.AddComponent<IntroButterflyScript>();
		}
	}
}
