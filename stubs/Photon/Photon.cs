// Stand-in of the Photon client library (ExitGames.Client.Photon, Lite Lobby): the types that
// MUSScript uses. The peer talks to the server stand-in in stubs/Servers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public enum StatusCode
	{
		Connect = 1024, Disconnect = 1025, Exception = 1026, ExceptionOnConnect = 1023, SecurityExceptionOnConnect = 1022,
		TimeoutDisconnect = 1040, DisconnectByServerTimeout = 1041, DisconnectByServerUserLimit = 1042, DisconnectByServerLogic = 1043
	}

	public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

	public interface IPhotonPeerListener
	{
		void DebugReturn(DebugLevel level, string message);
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
		public string DebugMessage;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
		public object this[byte key] { get { object v; return Parameters.TryGetValue(key, out v) ? v : null; } set { Parameters[key] = value; } }
	}

	public class LiteLobbyPeer
	{
		readonly IPhotonPeerListener pListener;
		public LiteLobbyPeer(IPhotonPeerListener listener) { pListener = listener; }
		public int ServerTimeInMilliSeconds { get { return 0; } }
		public bool Connect(string address, string application) { return false; }
		public bool OpJoin(string lobby) { return false; }
		public bool OpJoinFromLobby(string room, string lobby, Hashtable actorProperties, bool broadcast) { return false; }
		public bool OpLeave() { return false; }
		public bool OpRaiseEvent(byte code, Hashtable data, bool reliable) { return false; }
		public bool SendOutgoingCommands() { return false; }
		public bool DispatchIncomingCommands() { return false; }
		public void Service() { }
		public void Disconnect() { }
		public void StopThread() { }
	}
}
