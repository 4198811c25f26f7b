// Rooms and connection states through FrontMenuScript and MUSScript against the Photon
// server stand-in on a free loopback port, and the rules MUSScript.OnEvent rests on.
using System;
using System.IO;
using System.Linq;
using ButterflyServers;
using UnityEngine;
using Xunit;
using Hashtable = System.Collections.Hashtable;

public class MultiplayerTests : IDisposable
{
	readonly PhotonServer pServer = new PhotonServer();
	readonly StringWriter pOut;
	readonly TestHost.RemotePeer pOther = new TestHost.RemotePeer();

	public MultiplayerTests()
	{
		pServer.Start(0);
		pOut = TestHost.Fresh("127.0.0.1:" + pServer.Port);
	}

	public void Dispose()
	{
		MUSScript.DisconnectFromServer();
		pOther.pPeer.Disconnect();
		pServer.Stop();
	}

	void Until(Func<bool> nCondition) { TestHost.Until(nCondition, pOther); }

	void OtherJoins(string nRoom) { pOther.Join(pServer.Port, nRoom); }

	static string[] Rooms() { return EngineHost.ScreenItems().Where(i => i.text != null && i.text.Contains("_____")).Select(i => i.text).Distinct().ToArray(); }

	[Fact]
	public void RoomsListCountsPageBackAndJoin()
	{
		OtherJoins("Golden Pond1");
		TestHost.EnterName("Tester", pOther);
		Until(() => Rooms().Contains("Golden Pond1_____1/20"));
		Assert.Equal(new[] { "Old Sycamore1_____0/20", "Golden Pond1_____1/20", "Jardin de Nuit1_____0/20", "Old Sycamore2_____0/20", "Golden Pond2_____0/20", "Jardin de Nuit2_____0/20" }, Rooms());
		TestHost.Click("pDownTex");
		TestHost.Frames(2);
		Assert.Equal("Golden Pond1_____1/20", Rooms()[0]);
		Assert.Equal("Old Sycamore3_____0/20", Rooms()[5]);
		TestHost.Click("pUpTex");
		TestHost.Frames(2);
		Assert.Equal("Old Sycamore1_____0/20", Rooms()[0]);
		TestHost.Click("BACK");
		Assert.Equal("Choose name", GameScript.gState);
		TestHost.Frames(2);
		TestHost.Click("PLAY");
		Until(() => Rooms().Length == 6);
		TestHost.Click("Golden Pond1_____1/20");
		Until(() => GameScript.gState == "Play");
		Assert.Equal("Golden Pond", Application.loadedLevelName);
		Assert.Equal(pOther.pNumber + 1, GameScript.gID);
	}

	[Fact]
	public void ConnectionStatesLogsLeaveAndDisconnect()
	{
		OtherJoins(null);
		TestHost.EnterName("Tester", pOther);
		Assert.Contains("[log] connected successfully to 127.0.0.1:" + pServer.Port, pOut.ToString());
		TestHost.Click("Jardin de Nuit1");
		Until(() => pOther.pEvents.Any(e => e.Code == 251 && (int)((Hashtable)e[245])["Jardin de Nuit1"] == 1));
		pOther.pPeer.OpJoinFromLobby("Jardin de Nuit1", MUSScript.LobbyForGame, null, false);
		Until(() => GameScript.gState == "Play");
		int vMe = GameScript.gID;

		MUSScript.LeaveRoom();
		Until(() => pOut.ToString().Contains("[log] connection closed"));
		Until(() => pOther.pEvents.Any(e => e.Code == 254 && (int)e[254] == vMe));

		// A server that is gone: the connect fails, and one that goes closes the connection.
		MUSScript.ConnectToServer();
		Until(() => pOut.ToString().Split("connected successfully").Length == 3);
		pServer.Stop();
		Until(() => pOut.ToString().Split("[log] connection closed").Length == 3);
		MUSScript.ConnectToServer();
		Until(() => pOut.ToString().Contains("[log] Connection failed.\nIs the server online? Firewall open?"));
	}

	static Hashtable Where(string nName)
	{
		Hashtable vData = TestHost.Where(nName, new Vector3(1, 2, 3), "butterfly");
		vData["id"] = 99;
		return vData;
	}

	[Fact]
	public void WhereFromUnknownSender_MakesRemotePlayerOutsideTitlesOnly()
	{
		TestHost.Splash();
		Assert.Equal("titles", Application.loadedLevelName);
		TestHost.Event(19, 7, Where("Ann"));
		Assert.Null(BaddyScript.FindBaddy(7));

		TestHost.InLevel("Golden Pond");
		Assert.NotNull(GoodyScript.gThis);
		TestHost.Event(19, 7, Where("Ann"));
		Assert.Equal("Ann", BaddyScript.FindBaddy(7).pName);
		Assert.Null(BaddyScript.FindBaddy(99));
	}

	[Fact]
	public void MalformedTeleportOrTalkColour_IsIgnored()
	{
		TestHost.InLevel("Golden Pond");
		TestHost.Event(19, 7, Where("Ann"));
		Transform vAnn = BaddyScript.FindBaddy(7).transform;
		Hashtable vTele = MUSScript.QuatToHash(MUSScript.VecToHash(new Hashtable(), new Vector3(4, 5, 6), "p"), Quaternion.identity, "r");
		vTele["py"] = "five";
		TestHost.Event(28, 7, vTele);
		Assert.Equal(new Vector3(1, 2, 3), vAnn.position);
		vTele["py"] = "5";
		TestHost.Event(28, 7, vTele);
		Assert.Equal(new Vector3(4, 5, 6), vAnn.position);

		TestHost.Event(17, 7, new Hashtable { { "talk", "Ann> hi" }, { "team", "1;0.5" } });
		Assert.DoesNotContain("Ann> hi", GoodyScript.gFeedback);
		TestHost.Event(17, 7, new Hashtable { { "talk", "Ann> hi" }, { "team", "1;0.5;0" } });
		Assert.Equal("Ann> hi", GoodyScript.gFeedback[0]);
	}

	[Fact]
	public void Upvote_ToMeCountsAndToAnotherOnlyTells()
	{
		TestHost.InLevel("Golden Pond");
		TestHost.Event(19, 7, Where("Ann"));
		TestHost.Event(19, 8, Where("Bob"));
		GameScript.SetID(1);
		int vUpvotes = GoodyScript.gUpvotes;

		TestHost.Event(26, 7, new Hashtable { { "id", 8 } });
		TestHost.Event(26, 7, new Hashtable { { "id", "" + GameScript.gID } });
		Assert.Equal(vUpvotes, GoodyScript.gUpvotes);
		Assert.Equal("Bob upvoted by Ann", GoodyScript.gFeedback[0]);
	}
}
