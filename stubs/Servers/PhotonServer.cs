// Stand-in of the Photon server running the Lite Lobby application: TCP on loopback, speaking the
// framing of stubs/Photon/Wire.cs. A lobby lists the rooms joined from it with their player counts;
// a room passes each raised event to its other actors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;

namespace ButterflyServers
{
	public class PhotonServer
	{
		const byte JOINROOM = 255, LEAVEROOM = 254, RLSTART = 252, RLUPDATE = 251;

		class Actor
		{
			public TcpClient pTcp;
			public string pRoom;		// the room or lobby joined, or null
			public string pLobby;		// the lobby the room was joined from
			public bool pInLobby;
			public int pNumber;
		}

		TcpListener pListener;
		readonly List<Actor> pActors = new List<Actor>();
		readonly Dictionary<string, int> pLastNumber = new Dictionary<string, int>();

		/// <summary>The port listened on (the free one chosen when started with port 0).</summary>
		public int Port;

		public void Start(int nPort)
		{
			pListener = new TcpListener(IPAddress.Loopback, nPort);
			pListener.Start();
			Port = ((IPEndPoint)pListener.LocalEndpoint).Port;
			new Thread(AcceptAll) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			pListener.Stop();
			lock (pActors) { foreach (Actor vActor in pActors.ToArray()) vActor.pTcp.Close(); }
		}

		void AcceptAll()
		{
			try
			{
				while (true)
				{
					Actor vActor = new Actor { pTcp = pListener.AcceptTcpClient() };
					lock (pActors) { pActors.Add(vActor); Send(vActor, Wire.HELLO, 0, null); }
					new Thread(() => Serve(vActor)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		void Serve(Actor nActor)
		{
			try
			{
				BinaryReader vR;
				while ((vR = Wire.Read(nActor.pTcp.GetStream())) != null)
				{
					vR.ReadByte();
					byte vCode = vR.ReadByte();
					Dictionary<byte, object> vParams = Wire.ReadParams(vR);
					lock (pActors) { Operate(nActor, vCode, vParams); }
				}
			}
			catch (IOException) { }
			catch (InvalidOperationException) { }
			lock (pActors)
			{
				LeaveRoom(nActor);
				pActors.Remove(nActor);
			}
			nActor.pTcp.Close();
		}

		void Operate(Actor nActor, byte nCode, Dictionary<byte, object> nParams)
		{
			switch (nCode)
			{
				case Wire.JOIN:
					LeaveRoom(nActor);
					string vName = (string)nParams[255];
					bool vLobby = !nParams.ContainsKey(242);
					int vNumber;
					pLastNumber.TryGetValue(vName, out vNumber);
					pLastNumber[vName] = ++vNumber;
					nActor.pRoom = vName;
					nActor.pInLobby = vLobby;
					nActor.pLobby = vLobby ? vName : (string)nParams[242];
					nActor.pNumber = vNumber;
					Send(nActor, Wire.RESPONSE, JOINROOM, new Dictionary<byte, object> { { 254, vNumber } });
					if (vLobby) Send(nActor, Wire.EVENT, RLSTART, new Dictionary<byte, object> { { 245, RoomList(vName, null) } });
					else ToLobby(nActor.pLobby, vName);
					break;
				case Wire.LEAVE:
					Send(nActor, Wire.RESPONSE, LEAVEROOM, null);
					LeaveRoom(nActor);
					break;
				case Wire.RAISEEVENT:
					Dictionary<byte, object> vEvent = new Dictionary<byte, object> { { 254, nActor.pNumber }, { 245, nParams[245] } };
					foreach (Actor vOther in Others(nActor)) Send(vOther, Wire.EVENT, (byte)(int)nParams[244], vEvent);
					break;
			}
		}

		/// <summary>Takes the actor out of its room: a game room tells its others and its lobby.</summary>
		void LeaveRoom(Actor nActor)
		{
			string vRoom = nActor.pRoom;
			bool vGame = vRoom != null && !nActor.pInLobby;
			if (vGame) foreach (Actor vOther in Others(nActor)) Send(vOther, Wire.EVENT, LEAVEROOM, new Dictionary<byte, object> { { 254, nActor.pNumber } });
			nActor.pRoom = null;
			if (vGame) ToLobby(nActor.pLobby, vRoom);
		}

		List<Actor> Others(Actor nActor)
		{
			return pActors.FindAll(a => a != nActor && a.pRoom != null && a.pRoom == nActor.pRoom && a.pInLobby == nActor.pInLobby);
		}

		/// <summary>Room name to player count for the game rooms of a lobby: all occupied ones, or the one named.</summary>
		Hashtable RoomList(string nLobby, string nRoom)
		{
			Hashtable vList = new Hashtable();
			if (nRoom != null) vList[nRoom] = 0;
			foreach (Actor vActor in pActors)
			{
				if (vActor.pRoom == null || vActor.pInLobby || vActor.pLobby != nLobby || (nRoom != null && vActor.pRoom != nRoom)) continue;
				vList[vActor.pRoom] = (vList.ContainsKey(vActor.pRoom) ? (int)vList[vActor.pRoom] : 0) + 1;
			}
			return vList;
		}

		/// <summary>Sends the lobby's members the changed count of one room.</summary>
		void ToLobby(string nLobby, string nRoom)
		{
			Dictionary<byte, object> vEvent = new Dictionary<byte, object> { { 245, RoomList(nLobby, nRoom) } };
			foreach (Actor vActor in pActors)
			{
				if (vActor.pInLobby && vActor.pRoom == nLobby) Send(vActor, Wire.EVENT, RLUPDATE, vEvent);
			}
		}

		static void Send(Actor nActor, byte nKind, byte nCode, Dictionary<byte, object> nParams)
		{
			try { nActor.pTcp.GetStream().Write(Wire.Frame(nKind, nCode, nParams, Environment.TickCount)); }
			catch (IOException) { }
			catch (InvalidOperationException) { }
		}
	}
}
