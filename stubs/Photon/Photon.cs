// Stand-in of the Photon client library (ExitGames.Client.Photon, Lite Lobby): the types that
// MUSScript uses. The peer talks to the server stand-in in stubs/Servers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
	public enum StatusCode
	{
		Connect = 1024, Disconnect = 1025, Exception = 1026, ExceptionOnConnect = 1023, SecurityExceptionOnConnect = 1022,
		TimeoutDisconnect = 1040, DisconnectByServerTimeout = 1041, DisconnectByServerUserLimit = 1042, DisconnectByServerLogic = 1043
	}

	public enum DebugLevel : byte { }

	public interface IPhotonPeerListener
	{
		void OnOperationResponse(OperationResponse operationResponse);
		void OnStatusChanged(StatusCode statusCode);
		void OnEvent(EventData eventData);
	}

	public class EventData
	{
		public byte Code;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
		public object this[byte key] { get { object v; return Parameters.TryGetValue(key, out v) ? v : null; } set { Parameters[key] = value; } }
	}

	public class OperationResponse
	{
		public byte OperationCode;
		public short ReturnCode;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
		public object this[byte key] { get { object v; return Parameters.TryGetValue(key, out v) ? v : null; } set { Parameters[key] = value; } }
	}

	/// <summary>The Lite Lobby client: a TCP connection to the server stand-in. A background thread
	/// connects and reads; statuses, responses and events wait in a queue until the game dispatches
	/// them, so the listener is only called from the game's own thread.</summary>
	public class LiteLobbyPeer
	{
		readonly IPhotonPeerListener pListener;
		readonly Queue<Action> pIncoming = new Queue<Action>();
		readonly Queue<byte[]> pOutgoing = new Queue<byte[]>();
		TcpClient pTcp;
		NetworkStream pStream;
		bool pClosed;
		int pServerTime;
		readonly Stopwatch pSinceServerTime = new Stopwatch();

		public LiteLobbyPeer(IPhotonPeerListener listener) { pListener = listener; }

		/// <summary>The server's clock: its last stamp plus the time since it arrived.</summary>
		public int ServerTimeInMilliSeconds { get { lock (pIncoming) return pServerTime + (int)pSinceServerTime.ElapsedMilliseconds; } }

		/// <summary>Starts connecting to "host:port"; the outcome arrives as a status.</summary>
		public bool Connect(string address, string application)
		{
			if (pTcp != null) return false;
			int vColon = address.LastIndexOf(':');
			pTcp = new TcpClient();
			TcpClient vTcp = pTcp;
			new Thread(() => Run(vTcp, address.Substring(0, vColon), int.Parse(address.Substring(vColon + 1)))) { IsBackground = true }.Start();
			return true;
		}

		void Run(TcpClient nTcp, string nHost, int nPort)
		{
			try
			{
				nTcp.Connect(nHost, nPort);
				lock (pIncoming) { if (pClosed) return; pStream = nTcp.GetStream(); }
			}
			catch (Exception)
			{
				Status(StatusCode.ExceptionOnConnect, false);
				return;
			}
			Status(StatusCode.Connect, false);
			StatusCode vEnd = StatusCode.Disconnect;
			try
			{
				BinaryReader vR;
				while ((vR = Wire.Read(pStream)) != null) Receive(vR);
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
			catch (Exception) { vEnd = StatusCode.Exception; }
			Status(vEnd, true);
			nTcp.Close();
		}

		void Receive(BinaryReader nR)
		{
			int vTime = nR.ReadInt32();
			byte vKind = nR.ReadByte(), vCode = nR.ReadByte();
			Dictionary<byte, object> vParams = Wire.ReadParams(nR);
			lock (pIncoming)
			{
				pServerTime = vTime;
				pSinceServerTime.Restart();
				if (vKind == Wire.RESPONSE) pIncoming.Enqueue(() => pListener.OnOperationResponse(new OperationResponse { OperationCode = vCode, Parameters = vParams }));
				else if (vKind == Wire.EVENT) pIncoming.Enqueue(() => pListener.OnEvent(new EventData { Code = vCode, Parameters = vParams }));
			}
		}

		/// <summary>Queues a status; a closing status is queued once, and none after the peer is closed.</summary>
		void Status(StatusCode nCode, bool nCloses)
		{
			lock (pIncoming)
			{
				if (pClosed) return;
				if (nCloses) pClosed = true;
				pIncoming.Enqueue(() => pListener.OnStatusChanged(nCode));
			}
		}

		bool Put(byte nCode, Dictionary<byte, object> nParams)
		{
			lock (pIncoming)
			{
				if (pStream == null || pClosed) return false;
				pOutgoing.Enqueue(Wire.Frame(Wire.OPERATION, nCode, nParams, null));
				return true;
			}
		}

		/// <summary>Joins the lobby by name.</summary>
		public bool OpJoin(string lobby) { return Put(Wire.JOIN, new Dictionary<byte, object> { { 255, lobby } }); }

		/// <summary>Joins a room listed in the lobby; the actor properties and broadcast flag are not used.</summary>
		public bool OpJoinFromLobby(string room, string lobby, Hashtable actorProperties, bool broadcast)
		{
			return Put(Wire.JOIN, new Dictionary<byte, object> { { 255, room }, { 242, lobby } });
		}

		public bool OpLeave() { return Put(Wire.LEAVE, null); }

		/// <summary>Sends an event to the others in the room; TCP delivers it either way, reliable or not.</summary>
		public bool OpRaiseEvent(byte code, Hashtable data, bool reliable)
		{
			return Put(Wire.RAISEEVENT, new Dictionary<byte, object> { { 244, (int)code }, { 245, data } });
		}

		/// <summary>Writes the queued operations; a broken connection shows as a status from the reader.</summary>
		public bool SendOutgoingCommands()
		{
			byte[][] vFrames;
			lock (pIncoming)
			{
				vFrames = pStream != null && !pClosed ? pOutgoing.ToArray() : new byte[0][];
				pOutgoing.Clear();
			}
			try
			{
				foreach (byte[] vFrame in vFrames) pStream.Write(vFrame);
			}
			catch (Exception) { }
			return false;
		}

		/// <summary>Delivers one waiting status, response or event; true if more wait.</summary>
		public bool DispatchIncomingCommands()
		{
			Action vNext;
			lock (pIncoming)
			{
				if (pIncoming.Count == 0) return false;
				vNext = pIncoming.Dequeue();
			}
			vNext();
			lock (pIncoming) return pIncoming.Count > 0;
		}

		public void Service()
		{
			SendOutgoingCommands();
			while (DispatchIncomingCommands()) { }
		}

		/// <summary>Closes the connection; the Disconnect status follows if it was open.</summary>
		public void Disconnect()
		{
			lock (pIncoming) { if (pStream == null) return; }
			Status(StatusCode.Disconnect, true);
			StopThread();
		}

		/// <summary>Closes the socket, which ends the reading thread.</summary>
		public void StopThread()
		{
			lock (pIncoming) { pClosed = true; }
			if (pTcp != null) pTcp.Close();
		}
	}
}
