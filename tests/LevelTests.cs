// The levels through the game's scripts in the player's own level scenes
// and prefabs, and the rules they rest on.
using System;
using System.Linq;
using ButterflyPlayer;
using ButterflyServers;
using UnityEngine;
using Xunit;
using Hashtable = System.Collections.Hashtable;

public class LevelTests
{
	/// <summary>Starts the game and enters the level as a room join does.</summary>
	static void Enter()
	{
		TestHost.Fresh();
		GameScript.gName = "Bob";
		TestHost.InLevel("Golden Pond");
	}

	/// <summary>Puts the player's creature at rest at a place, facing +z.</summary>
	static Transform Place(Vector3 at)
	{
		Transform t = GoodyScript.gThis.transform;
		t.position = at; t.rotation = Quaternion.identity;
		if (t.GetComponent<Rigidbody>() != null) t.GetComponent<Rigidbody>().velocity = Vector3.zero;
		return t;
	}

	/// <summary>A position update (WHERE) from another player's butterfly.</summary>
	static void Where(int sender, string name, Vector3 pos)
	{
		TestHost.Event(19, sender, TestHost.Where(name, pos, "butterfly"));
	}

	static GuiItem Drawn(string kind, string text, float minY = 0)
	{
		return EngineHost.ScreenItems().First(i => i.kind == kind && i.text.Contains(text) && i.rect.y >= minY);
	}

	/// <summary>Starts a server on a free port; the game joins a room through MUSScript as the
	/// room list does, then the remote peer joins the same room and hears the game's position;
	/// then the test runs, and both peers and the server stop, whatever happened.</summary>
	static void InRoomWith(Action<TestHost.RemotePeer> test)
	{
		PhotonServer server = new PhotonServer();
		TestHost.RemotePeer alice = new TestHost.RemotePeer();
		try
		{
			server.Start(0);
			TestHost.Fresh("127.0.0.1:" + server.Port);
			TestHost.Splash();
			GameScript.gName = "Bob";
			MUSScript.ConnectToServer();
			TestHost.Until(() => GameScript.gState == "Choose Room");
			MUSScript.JoinRoom(1);
			TestHost.Until(() => GameScript.gState == "Play");
			alice.Join(server.Port, MUSScript.gRoomName);
			TestHost.Until(() => alice.pEvents.Any(e => e.Code == 19 && (string)((Hashtable)e[245])["name"] == "Bob"), alice);
			test(alice);
		}
		finally
		{
			MUSScript.DisconnectFromServer();
			alice.pPeer.Disconnect();
			server.Stop();
		}
	}

	[Fact]
	public void RemotePlayerJoinsGlidesChangesFormTeleportsAndExits()
	{
		InRoomWith(alice =>
		{
			alice.pPeer.OpRaiseEvent(19, TestHost.Where("Alice", new Vector3(330, 5, 100), "butterfly"), false);
			TestHost.Until(() => BaddyScript.FindBaddy(alice.pNumber) != null, alice);
			Assert.Equal("Alice has joined ", GoodyScript.gFeedback[0]);
			Transform shown = BaddyScript.FindBaddy(alice.pNumber).transform;
			alice.pPeer.OpRaiseEvent(19, TestHost.Where("Alice", new Vector3(340, 5, 100), "butterfly"), false);
			TestHost.Until(() => shown.position.x > 330.5f, alice);
			Assert.True(shown.position.x < 339.5f);
			alice.pPeer.OpRaiseEvent(19, TestHost.Where("Alice", new Vector3(340, 5, 100), "caterpillar"), false);
			TestHost.Until(() => BaddyScript.FindBaddy(alice.pNumber) is BaddyCaterpillarScript, alice);
			alice.pPeer.OpRaiseEvent(28, MUSScript.QuatToHash(MUSScript.VecToHash(new Hashtable(), new Vector3(10, 5, 20), "p"), Quaternion.identity, "r"), false);
			TestHost.Until(() => BaddyScript.FindBaddy(alice.pNumber).transform.position == new Vector3(10, 5, 20), alice);
			alice.pPeer.OpLeave();
			TestHost.Until(() => BaddyScript.FindBaddy(alice.pNumber) == null, alice);
			Assert.Equal("Alice exits", GoodyScript.gFeedback[0]);
		});
	}

	[Fact]
	public void ChatOpensWithTSendsTypedLineOnReturnToBothLogsRudeTextReplacedCrossCancels()
	{
		InRoomWith(alice =>
		{
			TestHost.Press(KeyCode.T);
			Assert.True(GoodyScript.gTalkTog);
			TestHost.Type("hi all\n");
			Assert.False(GoodyScript.gTalkTog);
			Assert.Equal("Bob> hi all", GoodyScript.gFeedback[0]);
			TestHost.Until(() => alice.pEvents.Any(e => e.Code == 17 && (string)((Hashtable)e[245])["talk"] == "Bob> hi all"), alice);
			alice.pPeer.OpRaiseEvent(17, new Hashtable { { "talk", "Alice> hello" }, { "team", "1;1;1" } }, false);
			TestHost.Until(() => GoodyScript.gFeedback[0] == "Alice> hello", alice);
			TestHost.Press(KeyCode.T);
			TestHost.Type("sexy\n");
			Assert.Equal("Bob> rudeness detected", GoodyScript.gFeedback[0]);
			TestHost.Press(KeyCode.T);
			TestHost.Type("oops");
			TestHost.Click("cross");
			Assert.False(GoodyScript.gTalkTog);
			Assert.Equal("Bob> rudeness detected", GoodyScript.gFeedback[0]);
		});
	}

	[Fact]
	public void UpvoteButtonNearARemoteButterflyAndUpvotesReceived()
	{
		Enter();
		Place(new Vector3(320, 0.3f, 100));
		Where(2, "Alice", new Vector3(320, 2, 115));
		TestHost.Frames(150);
		Rect r = Drawn("button", "upvote", 100).rect;
		EngineHost.SetMouse(r.x + 5, r.y + 5);
		TestHost.Press(KeyCode.Mouse0);
		Assert.Equal("You upvoted Alice", GoodyScript.gFeedback[0]);
		Assert.InRange(BaddyScript.FindBaddy(2).pUpvoteTimer, 59, 60);
		TestHost.Frames(1);
		Assert.DoesNotContain(EngineHost.ScreenItems(), i => i.kind == "button" && i.text.Contains("upvote") && i.rect.y > 100);
		int upvotes = GoodyScript.gUpvotes;
		TestHost.Event(26, 2, new Hashtable { { "id", GameScript.gID } });
		Assert.Equal(upvotes + 1, GoodyScript.gUpvotes);
		Assert.Equal("Alice just upvoted you :)", GoodyScript.gFeedback[0]);
		r = Drawn("repeatbutton", "upvote").rect;
		EngineHost.SetMouse(r.x + 5, r.y + 5);
		EngineHost.SetKey(KeyCode.Mouse0, true); TestHost.Frames(2);
		Assert.Contains(EngineHost.ScreenItems(), i => i.text == "Most Upvotes");
	}

	[Fact]
	public void HeartGivesAWriggleAnsweredWhileHotGivesTwoUpvotesAndLoveReceivedMakesACaterpillar()
	{
		Enter();
		Place(new Vector3(320, 0.3f, 100));
		Where(2, "Alice", new Vector3(320, 2, 115));
		BaddyScript alice = BaddyScript.FindBaddy(2);
		// Alice keeps talking while her picture's request fails (no backend here), or she goes silent
		TestHost.Until(() => { Where(2, "Alice", new Vector3(320, 2, 115)); return alice.renderer.material.mainTexture.name == "remote wings"; });
		TestHost.Frames(150);
		TestHost.Click("love");
		Assert.Equal("You gave Alice a cheeky wriggle", GoodyScript.gFeedback[0]);
		alice.pLoveTimer = 0; // its 60 s cooldown over
		TestHost.Event(30, 2, new Hashtable { { "id", GameScript.gID } });
		TestHost.Frames(1);
		int upvotes = GoodyScript.gUpvotes;
		TestHost.Click("love");
		Assert.Equal(upvotes + 2, GoodyScript.gUpvotes);
		TestHost.Event(30, 2, new Hashtable { { "id", GameScript.gID }, { "bb", "" } });
		Color mixed = GameScript.gThis.pMyFinaltexture.GetPixel(5, 5);
		Color[] modes = { new Color(0.5f, 0.5f, 1, 1), new Color(1, 1, 2, 2), new Color(1, 1, 0, 0), new Color(0, 0, 1, 1) };
		Assert.Contains(mixed, modes);
		Assert.Equal("You have made a catepillar with Alice", GoodyScript.gFeedback[0]);
		TestHost.Frames(2);
		Assert.Equal("caterpillar", GameScript.gModus);
		Assert.NotNull(GameObject.Find("CaterpillarPrefab(Clone)"));
		Assert.Null(GameObject.Find("GoodyButterfly"));
	}

	[Fact]
	public void PickUpPopsNearThePlayerAndComesBackAfterSixSeconds()
	{
		Enter();
		PickUpScript pick = (PickUpScript)PickUpScript.gPickUps[0];
		Assert.Equal(Levels.gPickUp.x, pick.transform.position.x, 3);
		Assert.Equal(4, pick.transform.position.y, 3);
		Place(pick.transform.position + new Vector3(0, -3.7f, -5));
		TestHost.Frames(1);
		Place(new Vector3(100, 0.3f, 100));
		TestHost.Frames(150);
		Assert.False(pick.pIcon.renderer.enabled);
		TestHost.Frames(160);
		Assert.True(pick.pIcon.renderer.enabled);
		Assert.Equal(Levels.gPickUp.x, pick.transform.position.x, 3);
		// two pickups dropped under the server's ID "drop": another player takes them, then they go
		Where(2, "Alice", new Vector3(330, 5, 100));
		PickUpScript.NewPickUp(new Vector3(300, 20, 100), "mgun", Color.white, "drop");
		PickUpScript.NewPickUp(new Vector3(340, 20, 100), "mgun", Color.white, "drop");
		TestHost.Frames(1);
		Assert.Equal(3, PickUpScript.gPickUps.Count);
		TestHost.Event(13, 2, new Hashtable { { "id", "drop" } });
		TestHost.Frames(150);
		Assert.False(((PickUpScript)PickUpScript.gPickUps[2]).pIcon.renderer.enabled);
		PickUpScript.Die("drop");
		Assert.Equal(new object[] { pick }, PickUpScript.gPickUps.ToArray());
		PickUpScript.ClassOpacity();
	}

	[Fact]
	public void HeldWFliesTheButterflyForwardUntilItLandsAndWalks()
	{
		Enter();
		Transform t = Place(new Vector3(320, 40, 100));
		EngineHost.SetKey(KeyCode.W, true);
		TestHost.Frames(50);
		Assert.True(GoodyScript.gButterfly.pFlying);
		Assert.True(t.position.z > 110);
		for (int i = 0; i < 500 && GoodyScript.gButterfly.pFlying; i++) TestHost.Frames(1);
		Assert.False(GoodyScript.gButterfly.pFlying);
		float z = t.position.z;
		TestHost.Frames(50);
		Assert.False(GoodyScript.gButterfly.pFlying);
		Assert.True(t.position.z > z + 10);
		Assert.Equal(0.3f, t.position.y, 1);
		Assert.InRange((Camera.main.transform.position - t.position).magnitude, 10, 40);
		Place(new Vector3(320, 0.3f, 639.9f));
		TestHost.Frames(2);
		Assert.InRange(t.position.z, 0, 1);
		// landing on a see-through texel of a tree drops the butterfly through it
		EngineHost.SetKey(KeyCode.W, false);
		GameObject tree = Prefabs.Shape("Tree", "bark", Color.clear);
		tree.tag = "Tree"; tree.transform.position = new Vector3(320, 10, 300); tree.transform.localScale = new Vector3(20, 20, 20);
		tree.AddComponent<BoxCollider>();
		Place(new Vector3(320, 22, 300));
		TestHost.Frames(10);
		Assert.True(t.position.y < 15);
	}

	[Fact]
	public void ButterflyInAFlowersNectarDrinksAndTheHudBarGrows()
	{
		Enter();
		Place(Levels.gFlowers[0] + new Vector3(0, 1.3f, 0));
		TestHost.Frames(100);
		ButterflyScript b = GoodyScript.gButterfly;
		Assert.NotNull(b.pFlowerScript);
		Assert.InRange(b.pNectar, 9, 10.1f);
		Assert.True(b.audio.isPlaying);
		Assert.True(b.audio.pitch > 0.7f);
		Assert.True(EngineHost.ScreenItems().Single(i => i.rect.x == 65 && i.rect.y == 28).rect.width > 10);
	}

	[Fact]
	public void CaterpillarCrawlsChompsTheLeafAndTurnsIntoAButterflyWhenFull()
	{
		Enter();
		Place(Levels.gFlowers[0] + new Vector3(0, 0.3f, -3.5f));
		GoodyScript.ChangeModus("caterpillar");
		TestHost.Frames(3);
		CatepillarScript c = GoodyScript.gCaterpillar;
		Assert.Equal("caterpillar", GameScript.gModus);
		EngineHost.SetKey(KeyCode.W, true);
		TestHost.Frames(40);
		Assert.True(c.pLeaf > 0.5f);
		Assert.NotNull(GameObject.Find("MunchHolePrefab(Clone)"));
		Transform[] parts = c.gameObject.GetComponentsInChildren<Transform>();
		Assert.True(parts.Last().position.z < c.transform.position.z - 1);
		c.pLeaf = c.pMaxLeaf;
		TestHost.Frames(20);
		Assert.Equal("butterfly", GameScript.gModus);
	}

	[Fact]
	public void PupaWearsThePlayersWingsAndTurnsIntoAButterflyAfterTwentySeconds()
	{
		Enter();
		GoodyScript.ChangeModus("pupa");
		TestHost.Frames(2);
		Assert.Equal("pupa", GameScript.gModus);
		Assert.Same(GameScript.gThis.pMyTexture, GoodyScript.gThis.renderer.material.mainTexture);
		TestHost.Frames(990);
		Assert.Equal("pupa", GameScript.gModus);
		TestHost.Frames(20);
		Assert.Equal("butterfly", GameScript.gModus);
	}

	[Fact]
	public void UnderWaterControlsStopAndAfterSixSecondsThePlayerRespawns()
	{
		Enter();
		GoodyScript.gUpvotes = 3;
		Place(new Vector3(100, -29.7f, 540));
		EngineHost.SetKey(KeyCode.W, true);
		TestHost.Frames(2);
		Assert.True(SeaScript.gGoodyUnderWater);
		Assert.False(GoodyScript.gFwds);
		TestHost.Frames(290);
		Assert.Equal(3, GoodyScript.gUpvotes);
		TestHost.Frames(15);
		Assert.Equal(0, GoodyScript.gUpvotes);
		Assert.Equal(20.3f, GoodyScript.gThis.transform.position.y, 0);
		Assert.False(SeaScript.gGoodyUnderWater);
	}

	[Fact]
	public void EscapeLeavesTheLevelForTheTitles()
	{
		Enter();
		TestHost.Press(KeyCode.Escape);
		Assert.Equal("titles", Application.loadedLevelName);
		Assert.True(GoodyScript.gThis == null);
	}

	[Fact]
	public void HudLoopsAmbientClipsAndTagsRemotePlayersInView()
	{
		Enter();
		AudioSource ambient = GameObject.Find("GUI").audio;
		Assert.True(ambient.isPlaying);
		TestHost.Frames((int)(ambient.clip.length / 0.02f) + 2);
		Assert.True(ambient.isPlaying);
		Assert.InRange(ambient.time, 0, 0.1f);
		Place(new Vector3(320, 0.3f, 100));
		Where(2, "Alice", new Vector3(320, 2, 130));
		Where(3, "Carol", new Vector3(320, 2, 20));
		TestHost.Frames(150);
		Assert.Contains(EngineHost.ScreenItems(), i => i.kind == "label" && i.text == "Alice");
		Assert.DoesNotContain(EngineHost.ScreenItems(), i => i.kind == "label" && i.text == "Carol");
	}

	[Fact]
	public void FeedbackKeepsEightLinesTheOldestFading()
	{
		Enter();
		for (int i = 1; i <= 9; i++) GoodyScript.Feedback("line " + i, Color.white, -1);
		Assert.Equal(8, GoodyScript.gFeedback.Length);
		Assert.Equal("line 9", GoodyScript.gFeedback[0]);
		Assert.Equal("line 2", GoodyScript.gFeedback[7]);
		Assert.Equal(new[] { 1, 1, 1, 1, 1, 0.8f, 0.4f, 0.2f }, GoodyScript.gFeedbackColor.Select(c => c.a));
	}

	[Fact]
	public void TileWrapsAPositionPastAnEdgeOnce()
	{
		Enter();
		Assert.Equal(new Vector3(10, 0, 630), GameTile.Tile(new Vector3(650, 0, -10)));
		Assert.Equal(new Vector3(660, 0, 5), GameTile.Tile(new Vector3(1300, 0, 5)));
		Assert.Equal(new Vector3(640, 0, 0), GameTile.Tile(new Vector3(640, 0, 0)));
	}

	[Fact]
	public void ButterflyWalksWithinFiveUnitsOfASurfaceAndFliesBeyond()
	{
		Enter();
		ButterflyScript b = GoodyScript.gButterfly;
		Place(new Vector3(320, 4.5f, 100));
		TestHost.Frames(1);
		Assert.False(b.pFlying);
		Place(new Vector3(320, 5.5f, 100));
		TestHost.Frames(1);
		Assert.True(b.pFlying);
	}

	[Fact]
	public void RemotePlayerSilentPastFiveSecondsIsRemoved()
	{
		Enter();
		Where(2, "Alice", new Vector3(330, 5, 100));
		TestHost.Frames(240);
		Assert.NotNull(BaddyScript.FindBaddy(2));
		TestHost.Frames(20);
		Assert.Null(BaddyScript.FindBaddy(2));
	}
}
