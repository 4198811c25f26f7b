// The painted wings against the web backend stand-in started here: painting and saving
// through Paint3D, the photo, a remote butterfly without a stored picture, and the
// rules painting rests on (edge dabs, flood fill, undo, palette).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ButterflyServers;
using UnityEngine;
using Xunit;

public class PaintTests : IDisposable
{
	readonly PhotonServer pPhoton = new PhotonServer();
	readonly WebBackend pWeb = new WebBackend();

	public PaintTests() { pPhoton.Start(0); pWeb.Start(0); }
	public void Dispose() { MUSScript.DisconnectFromServer(); pPhoton.Stop(); pWeb.Stop(); }

	StringWriter Fresh() { return TestHost.Fresh("127.0.0.1:" + pPhoton.Port, "127.0.0.1:" + pWeb.Port); }

	/// <summary>As a player: the name entered, the first room, until the butterfly stands.</summary>
	StringWriter Join(string name)
	{
		StringWriter vOut = Fresh();
		TestHost.EnterName(name);
		TestHost.Click("Old Sycamore1");
		TestHost.Until(() => EngineHost.ScreenItems().Any(i => i.text == "[paint]"));
		return vOut;
	}

	/// <summary>The game started straight into a level, without a server.</summary>
	static Paint3D InLevel()
	{
		TestHost.InLevel("Old Sycamore");
		return Paint3D.gThis;
	}

	static Texture2D Wings() { return (Texture2D)GameObject.Find("GoodyButterfly").renderer.material.mainTexture; }
	static int Red(Texture2D t) { return t.GetPixels().Count(c => c == Color.red); }
	static object Call(object o, string method, params object[] args) { return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args); }
	static void Set(object o, string field, object value) { o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value); }
	static object Get(object o, string field) { return o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }

	/// <summary>Holds Mouse0 for a few frames over the painting surface, 1.5 right of the body by default.</summary>
	static void Dab(float x = 1.5f, float z = 0)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find("GoodyButterfly").transform.position + new Vector3(x, 0, z));
		EngineHost.SetMouse(p.x, Screen.height - p.y);
		EngineHost.SetKey(KeyCode.Mouse0, true); TestHost.Frames(3);
		EngineHost.SetKey(KeyCode.Mouse0, false); TestHost.Frames(2);
	}

	[Fact]
	public void PaintCloseSaveAndTheStoredWingsLoadAtTheNextStart()
	{
		StringWriter vOut = Join("Bob");
		ButterflyScript vBody = GameObject.Find("GoodyButterfly").GetComponent<ButterflyScript>();
		TestHost.Click("[paint]"); TestHost.Frames(100);
		Dab();
		Assert.Equal(81, Red(Wings()));
		// undo takes back the stroke, then the fill; clicks on the tools window dragged over the wing paint nothing
		TestHost.Click("[undo]"); TestHost.Frames(1);
		Assert.Equal(0, Red(Wings()));
		TestHost.Click("[fillall]"); TestHost.Frames(1); TestHost.Click("[undo]"); TestHost.Frames(1);
		Assert.Equal(0, Red(Wings()));
		Set(Paint3D.gThis, "pToolsRect", new Rect(250, 324, 300, 550));
		Dab(-1.5f, -1.7f);
		Assert.Equal(0, Red(Wings()));
		// a turned brush keeps its turn when resized, and the brush it replaces is released
		object vOld = Get(Paint3D.gThis, "pBrush");
		Set(Paint3D.gThis, "pBrushRot", 45f); TestHost.Frames(2);
		Assert.True((Texture2D)vOld == null);
		Set(Paint3D.gThis, "pBrushSize", 0.31f);
		Dab();
		Assert.Equal(71, Red(Wings()));
		Set(Paint3D.gThis, "pBrushRot", 0f); Set(Paint3D.gThis, "pBrushSize", 0.3f);
		TestHost.Click("[close]"); TestHost.Frames(1);
		Assert.Equal(0, Red(Wings()));

		TestHost.Click("[paint]"); TestHost.Frames(100);
		TestHost.Click("[paint]");
		Dab();
		vBody.pNectar = 50;
		TestHost.Click("[save]");
		TestHost.Until(() => vOut.ToString().Contains("[log] Image Saved tha noo: "));
		Assert.Equal(0, vBody.pNectar);
		Assert.Equal("Bob paints Butterfly", GoodyScript.gFeedback[0]);
		WWW vStored = new WWW("http://www.butterfly-game.example/butterfly/upload/Bob.png");
		TestHost.Until(() => vStored.isDone);
		Assert.Equal(81, Red(vStored.texture));

		MUSScript.DisconnectFromServer();
		vOut = Join("Bob");
		TestHost.Until(() => vOut.ToString().Contains("[log] image loaded :)"));
		Assert.Equal(81, Red(Wings()));
	}

	[Fact]
	public void PhotoOpensAPngDataUrl()
	{
		StringWriter vOut = Join("Bob");
		TestHost.Click("[photo]");
		Assert.Contains("[eval] var url = 'data:image/png;base64,iVBORw0KGgo", vOut.ToString());
		Assert.Contains("[eval] window.open(url);", vOut.ToString());
		// as the camera swings back after painting, the frame reaches over the screen's top: only the screen is read
		TestHost.Click("[paint]"); TestHost.Frames(100);
		TestHost.Click("[close]"); TestHost.Frames(2);
		TestHost.Click("[photo]");
		Assert.DoesNotContain("out of bounds", vOut.ToString());
	}

	[Fact]
	public void RemoteButterflyWithoutStoredPictureKeepsItsDefault()
	{
		StringWriter vOut = Fresh();
		InLevel();
		// Al keeps talking while the answer comes, or he goes silent and is removed
		TestHost.Until(() => { TestHost.Event(19, 7, TestHost.Where("Al", new Vector3(300, 1, 300), "butterfly")); return vOut.ToString().Contains("[log] baddy image load failedAl"); });
		BaddyButterflyScript vAl = (BaddyButterflyScript)BaddyScript.FindBaddy(7);
		Assert.Same(vAl.pTexture, vAl.renderer.material.mainTexture);
	}

	[Fact]
	public void DabsNearTheEdgeAreDroppedAndFloodFillStopsAtOtherColours()
	{
		Fresh();
		Paint3D vPaint = InLevel();
		Texture2D vWings = Wings();
		Call(vPaint, "Paint", 4, 64);
		Call(vPaint, "Paint", 64, 123);
		Assert.Equal(0, Red(vWings));
		Call(vPaint, "Paint", 64, 64);
		Assert.Equal(81, Red(vWings));

		for (int y = 0; y < vWings.height; y++) vWings.SetPixel(100, y, Color.black);
		Call(vPaint, "FloodFill", vWings, 10, 10, Color.blue);
		Assert.Equal(Color.blue, vWings.GetPixel(99, 127));
		Assert.Equal(Color.red, vWings.GetPixel(64, 64));
		Assert.Equal(Color.black, vWings.GetPixel(100, 5));
		Assert.Equal(Color.white, vWings.GetPixel(101, 5));
	}

	[Fact]
	public void UndoKeepsFiveSteps()
	{
		Fresh();
		Paint3D vPaint = InLevel();
		Color[] vSteps = { Color.red, Color.green, Color.blue, Color.yellow, Color.cyan, Color.magenta };
		foreach (Color c in vSteps)
		{
			Set(vPaint, "pColorPicked", c);
			Call(vPaint, "SaveUndo");
			Call(vPaint, "FillAll");
		}
		// each step is saved before its fill, so the first undo gives back the fill before the last
		for (int i = 5; i >= 0; i--)
		{
			Call(vPaint, "UndoPic");
			Assert.Equal(vSteps[Math.Max(i - 1, 0)], Wings().GetPixel(3, 3));
		}
	}

	[Fact]
	public void PaletteSizeFollowsNectar()
	{
		Fresh();
		Paint3D vPaint = InLevel();
		Assert.Equal(1, vPaint.pPalette.width);
		vPaint.SetPalette(63);
		Assert.Equal(13, vPaint.pPalette.width);
		vPaint.SetPalette(127);
		Assert.Equal(128, vPaint.pPalette.width);
	}
}
