// Scripts a host attaches (heart, munch hole, flower), the waypoint graph, GameScript, the
// value conversions and the rules of the name entry; then the rules they rest on.
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using UnityEngine;
using Xunit;

public class CoreTests
{
	[Fact]
	public void HeartClimbsAndTurnsFiveASecond()
	{
		TestHost.Fresh();
		HeartScript heart = TestHost.Add<HeartScript>("Heart", new Vector3(1, 0, 0));
		TestHost.Frames(50); // one second
		// The heart starts at y 0 and rises 5 units in those 50 frames, while x and z stay put.
		Assert.True(heart.transform.position == new Vector3(1, 5, 0), heart.transform.position.ToString());
		Vector3 f = heart.transform.forward;
		// Atan2 of forward's x over z gives the turn away from +z. After one second it is 5
		// degrees, checked to two decimals.
		Assert.Equal(5.0, System.Math.Atan2(f.x, f.z) * 180 / System.Math.PI, 2);
	}

	[Fact]
	public void MunchHoleIsGoneAfterTwentySeconds()
	{
		TestHost.Fresh();
		TestHost.Splash();
		// as the caterpillar munches: a hole from the prefab GameScript loaded
		GameObject hole = (GameObject)Object.Instantiate(GameScript.gMunchHole, new Vector3(0, 1, 0), Quaternion.identity);
		// At 50 frames a second, twenty seconds end at frame 1000, so the hole is still there at
		// 995 and gone by 1005.
		TestHost.Frames(995);
		Assert.True(hole != null);
		TestHost.Frames(10);
		// The comparison with null uses the engine's equality, which counts a destroyed object as
		// null.
		Assert.True(hole == null);
		Assert.Null(GameObject.Find("MunchHolePrefab(Clone)"));
		Assert.True(GameScript.gMunchHole != null); // the prefab itself never ran
	}

	[Fact]
	public void FlowerGetsNectarAndFoliageBetweenSixAndTen()
	{
		TestHost.Fresh();
		FlowerScript flower = TestHost.Add<FlowerScript>("flower", Vector3.zero);
		TestHost.Frames(1);
		Assert.InRange(flower.pNectar, 6f, 10f);
		Assert.InRange(flower.pFoliage, 6f, 10f);
	}

	// A -3-> B -4-> D and A -2-> C -6.4-> D, links one-way (A-B given twice)
	static WayPoint[] Graph()
	{
		// The numbers after the positions are index pairs, each a link from the first point to the
		// second. The pair 0,1 comes twice, and the assertion below shows that a repeat still
		// gives only one link.
		WayPoint[] w = TestHost.Waypoints(new[] { Vector3.zero, new Vector3(3, 0, 0), new Vector3(-2, 0, 0), new Vector3(3, 4, 0) }, 0, 1, 1, 3, 0, 2, 2, 3, 0, 1);
		// Weights come from ResetWayPoints, so it runs once the links are set and again after any
		// change to them.
		WayPoint.ResetWayPoints();
		return w;
	}
	static float Weight(WayPoint from, WayPoint to) { return from.pNodeWeights[WayPoint.GetWayIndex(to, WayPoint.gWayPoints)]; }

	[Fact]
	public void WayPointGraphWeighsMovesConnectsAndScans()
	{
		TestHost.Fresh();
		WayPoint[] w = Graph();
		WayPoint a = w[0], b = w[1], c = w[2], d = w[3];
		Assert.Equal(2, a.pAllowed.Length);
		// Via B the way is 3 + 4 = 7, and via C it is 2 + about 6.4 = 8.4, so the lower sum wins.
		Assert.Equal(7f, Weight(a, d), 3);
		Assert.Equal(0f, Weight(a, a));
		Assert.Equal(WayPoint.gMaxDist, Weight(d, a));
		Assert.Same(b, WayPoint.GetClosest(new Vector3(2.5f, 0, 0)));
		Assert.Same(a, WayPoint.GetClosest(new Vector3(3, 4, 0), a));
		Assert.Same(b, WayPoint.ReturnBestMove(a, d));
		for (int i = 0; i < 20; i++) Assert.Contains(WayPoint.ReturnRandomMove(a), new[] { b, c });
		Assert.Same(d, WayPoint.ReturnRandomMove(d)); // no links: it stays

		WayPoint.DisconnectWayPoint(a, b);
		WayPoint.ResetWayPoints();
		Assert.Equal(new[] { c }, a.pAllowed);
		Assert.Same(c, WayPoint.ReturnBestMove(a, d));

		WayPoint e = TestHost.Add<WayPoint>("E", new Vector3(0, 0, 5));
		e.pAllowed = new WayPoint[0];
		e.pScanForConns = true;
		// The scan runs in the gizmo pass. E is 5 from A along z, so its weight to A is that
		// straight distance.
		EngineHost.DrawGizmos(e.gameObject);
		Assert.Equal(4, e.pAllowed.Length);
		Assert.Equal(5f, Weight(e, a), 3);

		d.pScanForConns = true; // not first in the list: points measured before it walk through it
		EngineHost.DrawGizmos(d.gameObject);
		// D now links straight to A, 5 away. B still links only to D, so its way to A is 4 + 5 =
		// 9.
		Assert.Equal(new[] { 5f, 9f }, new[] { Weight(d, a), Weight(b, a) });

		// S: a step of 1 to N, 9 from G, beats a step of 12 to F, 8 from G
		WayPoint[] g = TestHost.Waypoints(new[] { new Vector3(0, 0, 20), new Vector3(1, 0, 20), new Vector3(9, 0, 28), new Vector3(10, 0, 20) }, 0, 1, 0, 2, 1, 3, 2, 3);
		WayPoint.ResetWayPoints();
		// Through N the sum is 1 + 9 = 10 and through F about 12 + 8 = 20, so the first step goes
		// to N.
		Assert.Same(g[1], WayPoint.ReturnBestMove(g[0], g[3]));
	}

	[Fact]
	public void WayPointMovesReportWhyTheyStay()
	{
		System.IO.StringWriter log = TestHost.Fresh();
		WayPoint[] w = Graph();
		// Links are one-way, so D cannot reach A. Each refused move returns the start and logs its
		// reason, except that a null start returns null.
		Assert.Same(w[3], WayPoint.ReturnBestMove(w[3], w[0]));
		Assert.Same(w[0], WayPoint.ReturnBestMove(w[0], w[0]));
		Assert.Same(w[1], WayPoint.ReturnBestMove(w[1], null));
		Assert.Null(WayPoint.ReturnBestMove(null, w[0]));
		Assert.Equal("[log] points not connected|[log] endpoint is same|[log] endpoint is null|[log] start is null", log.ToString().Trim().ReplaceLineEndings("|"));
		// With the limit at 1, a point about 87 away has no waypoint near enough. gMaxDist is
		// static, so the finally puts back the usual value for later tests.
		WayPoint.gMaxDist = 1;
		try { Assert.Null(WayPoint.GetClosest(new Vector3(50, 50, 50))); }
		finally { WayPoint.gMaxDist = 1000000f; }
	}

	[Fact]
	public void SplashGoesOnToTitlesKeepingTheGameScripts()
	{
		TestHost.Fresh();
		EngineHost.LoadScene("splash");
		GameObject scripts = GameObject.Find("GameScripts");
		Assert.Same(scripts.GetComponent<GameScript>(), GameScript.gThis);
		// Before the first frame the state is still empty, and one frame later the splash has
		// loaded the titles scene.
		Assert.Equal("", GameScript.gState);
		TestHost.Frames(1);
		Assert.Equal("titles", Application.loadedLevelName);
		Assert.Same(scripts, GameObject.Find("GameScripts"));
		Assert.Single(Object.FindObjectsOfType(typeof(FrontMenuScript)));
	}

	[Fact]
	public void GameScriptSoundFollowsThenGoesAndLeaveGameLoadsGameOver()
	{
		TestHost.Fresh();
		TestHost.Splash();
		Transform owner = new GameObject("owner").transform;
		owner.position = new Vector3(1, 2, 3);
		Assert.Equal(1f, GameScript.gAudioUpvote.length);
		GameScript.PlaySound(GameScript.gAudioUpvote, owner, true);
		GameObject sound = GameObject.Find("tempsound");
		Assert.Same(owner, sound.transform.parent);
		Assert.InRange(sound.audio.pitch, 0.99f, 1.91f);
		owner.position = new Vector3(5, 5, 5);
		Assert.Equal(owner.position, sound.transform.position);
		// The sound goes between frames 54 and 56, that is between 1.08 and 1.12 seconds at 50
		// frames a second.
		TestHost.Frames(54);
		Assert.True(sound != null);
		TestHost.Frames(2);
		Assert.True(sound == null);

		GameScript.LeaveGame();
		// LeaveGame sets the state at once, but the GameOver scene loads only on the next frame,
		// and GameScripts stays.
		Assert.Equal("GameOver", GameScript.gState);
		TestHost.Frames(1);
		Assert.Equal("GameOver", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("GameScripts"));
	}

	[Fact]
	public void ClampAngleShiftsOneTurnThenClamps()
	{
		Assert.Equal(10f, GameScript.ClampAngle(370f, -90, 90));
		Assert.Equal(-10f, GameScript.ClampAngle(-370f, -90, 90));
		Assert.Equal(90f, GameScript.ClampAngle(100f, -90, 90));
		// -800 shifted by one turn is -440, still below -90, so it clamps to -90. A full wrap
		// would have given -80, which lies in range.
		Assert.Equal(-90f, GameScript.ClampAngle(-800f, -90, 90));
	}

	[Fact]
	public void ConversionsKeepTheirPointWhateverTheLocale()
	{
		CultureInfo before = CultureInfo.CurrentCulture;
		// German formatting writes a decimal comma, so every value below must still come out with
		// a point.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			// The prefix names the keys, so p gives px, py and pz, and r gives rx, ry, rz and rw,
			// each stored as a string.
			Hashtable h = MUSScript.QuatToHash(MUSScript.VecToHash(new Hashtable(), new Vector3(1.5f, -2.25f, 3), "p"), new Quaternion(0.5f, 0, 0, 0.5f), "r");
			Assert.Equal("1.5", h["px"]);
			Vector3 v = MUSScript.StringToVector3((string)h["px"], (string)h["py"], (string)h["pz"]);
			Assert.Equal(new Vector3(1.5f, -2.25f, 3), v);
			Quaternion q = MUSScript.StringToQuat((string)h["rx"], (string)h["ry"], (string)h["rz"], (string)h["rw"]);
			Assert.Equal(new Quaternion(0.5f, 0, 0, 0.5f), q);
			Assert.Equal("0.25", MUSScript.FloatToString(MUSScript.StringToFloat("0.25")));
			Assert.Equal(-42, MUSScript.StringToInt(MUSScript.IntToString(-42)));
			Assert.Equal("1;0.5;0", MUSScript.ColorToString(new Color(1, 0.5f, 0, 0.3f)));
			Assert.Equal(new Color(1, 0.5f, 0, 1), MUSScript.StringToColor("1;0.5;0"));
			// Paint3D writes two decimals per channel and a fixed 1 where the alpha was 0.2.
			Assert.Equal("0.50;0.25;1.00;1", Paint3D.ColorToString(new Color(0.5f, 0.25f, 1, 0.2f)));
			Assert.Equal(new Color(0.5f, 0.25f, 1, 1), Paint3D.StringToColor("0.50;0.25;1.00;1"));
		}
		finally { CultureInfo.CurrentCulture = before; }
	}

	[Fact]
	public void CollectionToStringBracketsListsAndBracesDictionaries()
	{
		Assert.Equal("{a=1}", MUSScript.CollectionToString(new Hashtable { { "a", 1 } }));
		Assert.Equal("[1, null, x]", MUSScript.CollectionToString(new ArrayList { 1, null, "x" }));
		Assert.Equal("[k=v]", MUSScript.CollectionToString(new ArrayList { new DictionaryEntry("k", "v") }));
		Assert.Equal("{n=first}", MUSScript.CollectionToString(new NameValueCollection { { "n", "first" }, { "n", "second" } }));
		Assert.Equal("null", MUSScript.CollectionToString(null));
	}

	[Fact]
	public void Md5SumIsLowercaseHex()
	{
		TestHost.Fresh();
		PHPScript php = TestHost.Add<PHPScript>("php", Vector3.zero);
		// This is the standard MD5 digest of abc, in lowercase hex.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", php.Md5Sum("abc"));
	}

	[Fact]
	public void NameRulesTrimLimitAndRefuse()
	{
		// The first 15 characters include the newline, which is then dropped, leaving 14.
		Assert.Equal("abcdefghijklmn", FrontMenuScript.LimitTheString("abcdefg\nhijklmnopqrst", 15));
		Assert.Equal("ab", FrontMenuScript.LimitTheString("ab", 15));
		Assert.True(FrontMenuScript.LongEnough("ab"));
		// Length counts after trimming: one visible letter is too short, and two are enough.
		Assert.False(FrontMenuScript.LongEnough(" a "));
		Assert.True(FrontMenuScript.IsRude("MrSEXy"));
		Assert.False(FrontMenuScript.IsRude("Bob"));
		Assert.True(FrontMenuScript.ContainsString("Room 3 FULL", "FULL"));
		Assert.True(FrontMenuScript.ContainsString("ffuck", "fuck"));
		Assert.False(FrontMenuScript.ContainsString("FUL", "FULL"));
		Assert.True(GameScript.ContainsString("ffuck", "fuck"));
		Assert.False(GameScript.ContainsString("room", "FULL"));
	}
}
