/*
 * Keeps one Photon LiteLobby connection for a multiplayer game. It connects, joins a fixed lobby,
 * tracks player counts for a fixed set of room slots, joins and leaves rooms, raises game events,
 * and turns received events into calls on the local and remote player objects. The flow is:
 * ConnectToServer creates the peer. Update pumps it. The Connect status joins the lobby, and the
 * JOINROOM response shows the room list. JoinRoom then enters a room, and its JOINROOM response
 * starts the game. All connection and room state is static, so Start must run before any connect
 * or send call. Numbers travel as en-US strings, so every client reads "1.5" the same way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Collections.Generic;
using System;
using System.Text;
using ExitGames.Client.Photon;
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// Implements IPhotonPeerListener so that the peer built in SetupMUS can call back into OnEvent,
/// OnOperationResponse and OnStatusChanged on this instance.
/// </summary>
public class MUSScript : MonoBehaviour, IPhotonPeerListener
{
    // Photon
    public static string pServer = "127.0.0.1:5055";
    /// <summary>
    /// Used only for display: ShowAllRooms and ShowRooms print count/20 below this value and "FULL"
    /// at or above it.
    /// </summary>
    const int pMaxPlayers = 20;
    /// <summary>
    /// Number of room slots FillRooms builds in Start.
    /// </summary>
    const int pMaxRooms = 40;
    /// <summary>
    /// Joined by OpJoin as soon as the connection comes up, and passed again as the lobby in
    /// OpJoinFromLobby.
    /// </summary>
    public const string LobbyForGame = "Butterfly_lobby";

    //Lite Lobby Calls
    const byte JOINROOM = 255;
    const byte LEAVEROOM = 254;
    const byte PLAYPROPSCHANGED = 253;
    const byte RLSTART = 252;
    const byte RLUPDATE = 251;

    //Our calls - Events
    const byte PICKUP = 13;
    const byte SING = 16;
    const byte TALK = 17;
    const byte DEAD = 18;
    const byte WHERE = 19;
    const byte HEART = 20;
    const byte FOLK = 22;
    const byte HURTS = 23;
    const byte TEAM = 24;
    const byte STATECHANGE = 25;
    const byte UPVOTE = 26;
    const byte INFO = 27;
    const byte TELE = 28;
    const byte CHATSTATE = 29;
    const byte LOVE = 30;
    const byte ME = 37;

    /// <summary>
    /// Set in Start. SetupMUS passes it to the peer as the listener, so ConnectToServer must not
    /// run before Start.
    /// </summary>
    public static MUSScript gMUS;
    /// <summary>
    /// String state machine. Values written here are noname, connecting, joininglobby, joining,
    /// joined, recieving, leaving, disconnecting and disconnected. The JOINROOM response reads it
    /// to tell a lobby join from a room join.
    /// </summary>
    static string STATE_CURRENT;
    /// <summary>
    /// Stays null until SetupMUS runs. The send methods below use it directly, so they must not be
    /// called before ConnectToServer.
    /// </summary>
    static LiteLobbyPeer Peer = null;		// this api's peer
    /// <summary>
    /// Parallel arrays indexed by room slot: a unique room name, a base name used as the level, and
    /// the last player count reported by the lobby.
    /// </summary>
    static string[] pRoomIDs = null;
    static string[] pRoomType = null;
    static int[] pRoomCounts = null;
    public static string gRoomName = null;
    /// <summary>
    /// Time of the last pump in Update, used to space pumps about 0.1 s apart.
    /// </summary>
    static float lastSend;
    /// <summary>
    /// Passed as the reliable flag on every OpRaiseEvent, so all game events go out unreliable.
    /// </summary>
    static bool reliable = false;
    /// <summary>
    /// When true, the next Update pumps the peer whatever the time gap, then clears the flag.
    /// </summary>
    static bool sendInstantly;
    GUISkin pSkin;

    public static float gMUSSteps = 3.0f;

    void Start()
    {
        gMUS = this;
        // Fills the room arrays before any connection, so the room lists can be shown at once and
        // room-list events have slots to update.
        FillRooms("uberthon", pMaxRooms);
        // Keeps this object, and so the listener the peer calls back, alive across scene loads.
        DontDestroyOnLoad(this);
    }

    void Update()
    {
        float lTime = Time.time;
        // The only transition made here is joined to recieving, one frame after a room join
        // succeeds. The other states are changed by the callbacks and the public calls.
        switch (STATE_CURRENT)
        {
            case ("joininglobby"):
                break;

            case ("joined"):
                STATE_CURRENT = "recieving";
                break;

            // FAILURES
            case ("can't connect"):
                break;
            default:
                break;
        }

        if (Peer != null)
        {
            // Throttle. With lastSend at 0, a frame at 0.05 s does nothing and a frame at 0.11 s
            // pumps. Outgoing and incoming traffic both wait for this gap.
            if ((sendInstantly || (lTime - lastSend) > 0.1f))
            {
                sendInstantly = false;
                lastSend = lTime;
                Peer.SendOutgoingCommands();
                // Each DispatchIncomingCommands call handles one queued command and returns true
                // while more remain. The loop drains the queue, and the listener callbacks run
                // inside it on Unity's main thread.
                while (Peer.DispatchIncomingCommands()) { }	// only send and dispatch if connection is there. if we are on our way to a server, this avoids log errors like: "posting close event"
            }

        }

    }

    // ----------------EVENT SENDING--------------------
    public static void SubmitTalk(string nMessage, Color nCol)
    {
        Hashtable lData = new Hashtable();

        lData.Add("talk", nMessage);
        lData.Add("team", ColorToString(nCol));
        Peer.OpRaiseEvent(TALK, lData, reliable);
    }

    /// <summary>
    /// Sends the caller's table as it is. Its keys are whatever the caller put in.
    /// </summary>
    public static void SubmitFolk(System.Collections.Hashtable nData)
    {
        Peer.OpRaiseEvent(FOLK, nData, reliable);
    }

    /// <summary>
    /// Receivers only log a line for SING.
    /// </summary>
    public static void SubmitSong(System.Collections.Hashtable nData)
    {
        Peer.OpRaiseEvent(SING, nData, reliable);
    }

    /// <summary>
    /// Writes keys px, py, pz, rx, ry, rz and rw, which the TELE handler needs all seven of.
    /// </summary>
    public static void SendTeleport(Vector3 nPos, Quaternion nRot)
    {
        Hashtable lData = new Hashtable();

        // VecToHash and QuatToHash use Hashtable.Add, so reusing a prefix on the same table would
        // throw ArgumentException.
        lData = VecToHash(lData, nPos, "p");
        lData = QuatToHash(lData, nRot, "r");

        Peer.OpRaiseEvent(TELE, lData, reliable);
    }

    /// <summary>
    /// Receivers take no action on CHATSTATE.
    /// </summary>
    public static void SendChatState(string nStr)
    {
        Hashtable lData = new Hashtable();
        lData.Add("chat", nStr);

        Peer.OpRaiseEvent(CHATSTATE, lData, reliable);
    }

    /// <summary>
    /// Receivers take no action on INFO.
    /// </summary>
    public static void SendInfo(int nID)
    {
        Hashtable lData = new Hashtable();
        lData.Add("id", nID);
        Peer.OpRaiseEvent(INFO, lData, reliable);
    }

    public static void SubmitState(string nStr)
    {
        Hashtable lData = new Hashtable();

        lData.Add("state", nStr);

        Peer.OpRaiseEvent(STATECHANGE, lData, reliable);
    }

    /// <summary>
    /// The id goes as a boxed int. The UPVOTE handler ignores the event unless "id" is an int.
    /// </summary>
    public static void SubmitUpvote(int nID)
    {
        Hashtable lData = new Hashtable();
        lData.Add("id", nID);
        Peer.OpRaiseEvent(UPVOTE, lData, reliable);
    }

    /// <summary>
    /// Only the presence of "bb" matters. The receiver tests it against null to choose caterpillar
    /// over wriggle.
    /// </summary>
    public static void SubmitLove(int nID, bool nBaby)
    {
        Hashtable lData = new Hashtable();
        lData.Add("id", nID);
        if(nBaby) lData.Add("bb","");
        Peer.OpRaiseEvent(LOVE, lData, reliable);
    }


    /// <summary>
    /// The receiver updates the sender's object with this table, or builds a new one from it.
    /// </summary>
    public static void SubmitWhere(System.Collections.Hashtable nData)
    {
        Peer.OpRaiseEvent(WHERE, nData, reliable);
    }

    public static void SubmitGameInfo()
    {

    }
    /// <summary>
    /// The ME handler parses age back with int.TryParse in en-US and stores name. It finds the
    /// sender by actor number, not by the "id" sent here.
    /// </summary>
    public static void SubmitMe()
    {
        Hashtable lData = new Hashtable();

        lData.Add("id", IntToString(GameScript.gID));
        lData.Add("age", IntToString(GoodyScript.gTime));
        lData.Add("name", GameScript.gName);

        Peer.OpRaiseEvent(ME, lData, reliable);
    }

    /// <summary>
    /// The id stays a string because the receiver compares it with each pickup's pID. The presence
    /// of "modus" selects Pop(..., true).
    /// </summary>
    public static void SubmitPickUp(string nID, bool nModus)
    {
        Hashtable lData = new Hashtable();

        lData.Add("id", nID);
        if(nModus) lData.Add("modus","");

        Peer.OpRaiseEvent(PICKUP, lData, reliable);
    }

    /// <summary>
    /// Receivers take no action on HEART.
    /// </summary>
    public static void SubmitHeart(int nID)
    {
        Hashtable lData = new Hashtable();
        lData.Add("id", nID);
        Peer.OpRaiseEvent(HEART, lData, reliable);
    }

    /// <summary>
    /// Builds a fresh peer on every call, with gMUS as its listener.
    /// </summary>
    public static void SetupMUS()
    {
        Peer = new LiteLobbyPeer(gMUS);
        STATE_CURRENT = "noname";
    }

    /// <summary>
    /// Returns 0 until a peer exists.
    /// </summary>
    public static int GetServerTime()
    {
        if (Peer != null)
        {
            return Peer.ServerTimeInMilliSeconds;
        }
        return 0;
    }

    /// <summary>
    /// Reads the sender and payload once, then switches on the event code. Handlers that need a
    /// known sender skip the event while lBaddy is null.
    /// </summary>
    public virtual void OnEvent(EventData photonEvent)
    {
        int sender = 0;
        BaddyScript lBaddy = null;
        // Starts as an empty table, so a missing or non-table payload gives null lookups instead
        // of throwing.
        Hashtable lData = new Hashtable();

        // In Lite, parameter 254 carries the sender's actor number and 245 the custom event data.
        if (photonEvent.Parameters.ContainsKey(254))
        {
            sender = (int)photonEvent[254];
            // Null when no BaddyScript exists yet for this actor. WHERE is the only case that
            // creates one.
            lBaddy = BaddyScript.FindBaddy(sender);
        }

        if (photonEvent.Parameters.ContainsKey(245))
        {
            Hashtable lEventData = photonEvent[245] as Hashtable;
            if (lEventData != null)
            {
                lData = lEventData;
            }
        }

        switch (photonEvent.Code)
        {
            
            // The full list and the updates are handled the same way. Only slots whose names match
            // get new counts.
            case (RLSTART):

                RoomsToLists(lData);
                break;

            case (RLUPDATE):

                RoomsToLists(lData);
                break;

            case (TALK):

                // Feedback needs the local player to exist and the colour to parse. Talk on the
                // sender runs either way.
                if (GoodyScript.gThis != null)
                {
                    Color lTeam;
                    if (TryStringToColor(lData["team"], out lTeam))
                    {
                        GoodyScript.Feedback(""+lData["talk"], lTeam,-1);
                    }
                }

                if (lBaddy != null) lBaddy.Talk();

                break;

            // An unknown sender gets a new BaddyScript. Its "id" is overwritten with the actor
            // number, so the payload's own id is never trusted, and none is created on the
            // "titles" level.
            case (WHERE):
                if (lBaddy != null)
                {
                    lBaddy.NewStuff(lData);
                }else
                {
                    lData["id"] = sender;
                    if (Application.loadedLevelName != "titles") { BaddyScript.NewBaddy(lData, true); }
                }
                break;

            case (TELE):
                float lPx, lPy, lPz, lRx, lRy, lRz, lRw;
                // The && chain stops at the first value that is missing or unparsable. In that
                // case no teleport happens.
                if (lBaddy != null
                    && TryParseFloat(lData["px"], out lPx) && TryParseFloat(lData["py"], out lPy) && TryParseFloat(lData["pz"], out lPz)
                    && TryParseFloat(lData["rx"], out lRx) && TryParseFloat(lData["ry"], out lRy) && TryParseFloat(lData["rz"], out lRz) && TryParseFloat(lData["rw"], out lRw))
                {
                    Vector3 lPos = new Vector3(lPx, lPy, lPz);
                    Quaternion lRot = new Quaternion(lRx, lRy, lRz, lRw);

                    lBaddy.Teleport(lPos, lRot);
                }
                break;

            case (CHATSTATE):
                break;

            case (STATECHANGE):

                if (lBaddy != null) lBaddy.StateChange("" + lData["state"]);

                break;

            // If the upvote is for this client, it counts and plays a sound. Otherwise it is
            // announced only when the local player and the recipient are both known.
            case (UPVOTE):
                if (lBaddy == null || !(lData["id"] is int)) break;
                int lRecipientID = (int)lData["id"];
                if (lRecipientID == GameScript.gID)
                {
                    GoodyScript.gUpvotes += 1;
                    GoodyScript.Feedback(lBaddy.pName + " just upvoted you :)", new Color(0.733f, 1.0f, 1.0f), -1);
                    GameScript.PlaySoundSimple(GameScript.gAudioUpvote, GoodyScript.gTrans, false);
                }
                else
                {
                    BaddyScript lRecipient = BaddyScript.FindBaddy(lRecipientID);
                    if (GoodyScript.gThis != null && lRecipient != null) GoodyScript.Feedback(lRecipient.pName + " upvoted by " + lBaddy.pName, Color.white, -1);
                }

                break;

            // Without "bb" it is a wriggle, which marks the sender through pHotForYou when this
            // client is the target. With "bb" aimed at this client, MakeLove runs only in
            // "butterfly" modus.
            case (LOVE):
                if (lBaddy == null || !(lData["id"] is int)) break;
                int lRecipientIDL = (int)lData["id"];
                BaddyScript lRecipientL = BaddyScript.FindBaddy(lRecipientIDL);
                if (lData["bb"] == null)
                {
                    //Just a regular Cheeky Wriggle
                    if (lRecipientIDL == GameScript.gID)
                    {
                        GoodyScript.Feedback(lBaddy.pName + " gives you a cheeky wriggle", Color.red, -1);
                        lBaddy.pHotForYou = 30.0f;
                        GameScript.PlaySoundSimple(GameScript.gAudioCheekyGiven, GoodyScript.gTrans, false);
                    }
                    else
                    {
                        if (GoodyScript.gThis != null && lRecipientL != null)
                        {
                            GoodyScript.Feedback(lBaddy.pName + " gives " + lRecipientL.pName + " a cheeky wriggle", new Color(1,0.733f,0.733f), -1);
                            GameScript.PlaySoundSimple(GameScript.gAudioCheekyGiven, lBaddy.pTrans, false);
                        }

                    }
                }
                else
                {
                    if (lRecipientIDL == GameScript.gID)
                    {
                        if (GameScript.gModus == "butterfly" && GoodyScript.gThis != null)
                        {
                            GoodyScript.gThis.MakeLove(lBaddy.pID);
                            GoodyScript.Feedback("You have made a catepillar with " + lBaddy.pName, Color.red, -1);
                            GameScript.PlaySoundSimple(GameScript.gAudioCheekyAccept, GoodyScript.gTrans, false);

                        }
                    }
                    else
                    {
                        if (GoodyScript.gThis != null && lRecipientL != null)
                        {
                            GoodyScript.Feedback(lBaddy.pName + " makes a caterpillar with " + lRecipientL.pName, new Color(1,0.733f,0.733f), -1);
                            GameScript.PlaySoundSimple(GameScript.gAudioCheekyAccept, lBaddy.pTrans, false);
                        }

                    }
                }

                break;

            case (INFO):
                break;

            case (HEART):
                break;

            // Scans every pickup without stopping at the first match, so each pickup whose pID
            // equals the id pops. "modus" picks the Pop flag.
            case (PICKUP):
                if (lBaddy != null)
                {
                    int k;
                    for (k = 0; k < PickUpScript.gPickUps.Count; k++)
                    {
                        PickUpScript lPop = (PickUpScript)PickUpScript.gPickUps[k];
                        if (lPop.pID == lData["id"] as string)
                        {
                            if (lData["modus"] != null)
                            {
                                lPop.Pop(lBaddy.transform,true);
                            }
                            else lPop.Pop(lBaddy.transform,false);
                        }
                    }
                }
                break;

            case (ME):

                // Age changes only when it parses. Name is set even when missing and then becomes
                // null.
                if (lBaddy != null)
                {
                    string lAge = lData["age"] as string;
                    int lAgeValue;
                    if (lAge != null && int.TryParse(lAge, NumberStyles.Integer, new CultureInfo("en-US"), out lAgeValue))
                    {
                        lBaddy.pTime = lAgeValue;
                    }
                    lBaddy.pName = lData["name"] as string;
                }
                break;



            case (SING):
                Debug.Log("bloodyell gov he's singin!!?!?!");
                break;

            // Another actor left the room. Its BaddyScript is told to Die, with an announcement
            // only when the local player exists.
            case (LEAVEROOM):

                if (lBaddy != null)
                {
                    
                    if (GoodyScript.gThis != null) GoodyScript.Feedback(lBaddy.pName + " exits", Color.white, -1);
                        
                    lBaddy.Die();
                }
                break;
                        
            default:
                break;
        }
    }

    /// <summary>
    /// The same JOINROOM code answers both OpJoin for the lobby and OpJoinFromLobby for a room.
    /// STATE_CURRENT tells them apart.
    /// </summary>
    public virtual void OnOperationResponse(OperationResponse operationResponse)
    {
        switch (operationResponse.OperationCode)
        {
            case (JOINROOM):
                // A refused join (e.g. a full room) holds no actor number and enters nothing, so
                // the room list shows again.
                if (operationResponse.ReturnCode != 0) { GameScript.gState = "Choose Room"; break; }
                // Parameter 254 is this client's actor number. Stored in gID, it is what UPVOTE
                // and LOVE compare recipient ids against.
                GameScript.gID = (int)operationResponse[254];
                // Set to joininglobby on Connect, so this branch is the lobby. JoinRoom sets
                // joining, which leads to the else branch.
                if (STATE_CURRENT == "joininglobby")
                {
                    GameScript.gState = "Choose Room";
                }
                else
                {
                    GameScript.SetID((int)operationResponse[254]);
                    GameScript.gState = "Start game";
                    STATE_CURRENT = "joined";
                }
                break;

            // A completed room leave ends the whole connection, not just the room.
            case (LEAVEROOM):
                DisconnectFromServer();
                break;
            default:
                break;

        }

    }

    // called when status-updates occur inside the dll. maps them to events in your game
    /// <summary>Override this method for custom handling of status changes.</summary>
    /// <remarks>
    /// The client will handle a few EventCodes internally. Your derived object will get the following:
    /// EventCodes: (CONNECT, DISCONNECT, TIMEOUT)
    /// Use this value to implement better error handling in your game.
    /// </remarks>
    public virtual void OnStatusChanged(StatusCode statusCode)
    {
        // Connecting is asynchronous. This callback arrives from the dispatch loop in Update.
        switch (statusCode)
        {
            case StatusCode.Connect:

                Debug.Log("connected successfully to " + pServer);
                // Joins the lobby right away. Its JOINROOM response then moves the game to "Choose
                // Room".
                Peer.OpJoin(LobbyForGame);
                STATE_CURRENT = "joininglobby";
                break;

            case StatusCode.Disconnect:
                Debug.Log("connection closed");
                STATE_CURRENT = "disconnected";
                break;

            // EXCEPTIONS and ERRORS
            case StatusCode.DisconnectByServerLogic:
                Debug.Log("Disconnect by server.\nThe servers logic (application) disconnected this client for some reason.");
                break;

            case StatusCode.DisconnectByServerUserLimit:
                Debug.Log("Server reached it's user limit.\nThe server is currently not accepting connections.\nThe license does not allow it.");
                break;

            case StatusCode.ExceptionOnConnect:
                Debug.Log("Connection failed.\nIs the server online? Firewall open?");
                break;

            case StatusCode.SecurityExceptionOnConnect:
                Debug.Log("Security Exception on connect.\nMost likely, the policy request failed.\nIs Photon and the Policy App running?");
                break;

            case StatusCode.Exception:
                Debug.Log("Communication terminated by Exception.\nProbably the server shutdown locally.\nOr the network connection terminated.");
                break;

            case StatusCode.TimeoutDisconnect:
                Debug.Log("Disconnect due to timeout.\nProbably the server shutdown locally.\nOr the network connection terminated.");
                break;

            case StatusCode.DisconnectByServerTimeout:
                Debug.Log("Timeout Disconnect by server.\nThe server did not get responses in time.");
                break;

            default:
                Debug.Log("StatusCode not handled: " + statusCode.ToString());
                break;
        }

    }

    /// <summary>
    /// Implements the listener's level-based debug callback and discards its messages.
    /// </summary>
    public void DebugReturn(DebugLevel level, string message)
    {

    }

    // console logging helpers

    public static string HashtableToConsole(Hashtable nHash)
    {
        if (nHash == null)
        {
            return "null";
        }

        string lString = string.Empty;
        foreach (object key in nHash.Keys)
        {
            lString = lString + "(" + key.GetType() + ")" + key + "=(" + nHash[key].GetType() + ")" + nHash[key] + "*";
        }

        return lString;
    }

    /// <summary>
    /// Concatenates pairs as "&gt; key:value", e.g. "&gt; talk:hi&gt; team:1;0;0".
    /// </summary>
    public static string ShowHash(Hashtable nHash)
    {
        string lString = string.Empty;
        foreach (string lKey in nHash.Keys)
        {
            lString = lString + "> " + lKey + ":" + nHash[lKey];
        }
        return lString;
    }

    /// <summary>
    /// Needs FillRooms to have run. A slot with 3 players reads "Golden Pond1...3/20", and one with
    /// 20 or more reads "Golden Pond1...FULL".
    /// </summary>
    public static string[] ShowAllRooms()
    {
        string[] lStrings = new string[pRoomIDs.Length];
        for (int i = 0; i < pRoomIDs.Length; i++)
        {
            string lRoomName;
            if (pRoomCounts[i] < pMaxPlayers)
            {
                lRoomName = pRoomIDs[i] + "..." + pRoomCounts[i] + "/" + pMaxPlayers;

            }
            else
            {
                lRoomName = pRoomIDs[i] + "..." + "FULL";

            }
            lStrings[i] = lRoomName;
        }

        return lStrings;
    }

    /// <summary>
    /// Returns one page of nHowmany labels starting at nIndex. A page that would run past the end
    /// is shifted back: with 40 rooms, nIndex 38 and nHowmany 5 becomes 35, which shows slots 35 to
    /// 39. Positions past the list stay empty strings.
    /// </summary>
    public static string[] ShowRooms(int nIndex, int nHowmany)
    {
        if ((nIndex + nHowmany) > pRoomIDs.Length)
        {
            nIndex = pRoomIDs.Length - nHowmany;
        }

        string[] lStrings = new string[nHowmany];
        for (int i = nIndex; i < nHowmany + nIndex; i++)
        {
            string lRoomName = string.Empty;
            if (i < pRoomIDs.Length)
            {
                if (pRoomCounts[i] < pMaxPlayers)
                {
                    lRoomName = pRoomIDs[i] + "_____" + pRoomCounts[i] + "/" + pMaxPlayers;

                }
                else
                {
                    lRoomName = pRoomIDs[i] + "_____" + "FULL";

                }
            }
            lStrings[i-nIndex] = lRoomName;
        }

        return lStrings;
    }

    /// <summary>
    /// Keys are room names and values are player counts. Keys matching no slot are ignored, and
    /// slots not named keep their last count.
    /// </summary>
    public void RoomsToLists(Hashtable nData)
    {
        String lStr;
        foreach (object key in nData.Keys)
        {

            lStr = String.Empty + key;
            int lNum = Convert.ToInt32(nData[key]);
            for (int i = 0; i < pRoomIDs.Length; i++)
            {
                if (pRoomIDs[i] == lStr)
                {
                    pRoomCounts[i] = lNum;
                }
            }

        }
    }

    /// <summary>
    /// Slot i gets name index i%3 plus suffix i/3+1. So i=0 is "Old Sycamore1", i=3 is "Old
    /// Sycamore2", and i=39 is "Old Sycamore14". The type keeps the bare name for use as the level.
    /// </summary>
    private void FillRooms(string nName, int nLength)
    {
        pRoomIDs = new string[nLength];
        pRoomType = new string[nLength];
        pRoomCounts = new int[nLength];

        string[] lNames = {"Old Sycamore", "Golden Pond", "Jardin de Nuit"};

        for (int i = 0; i < pRoomIDs.Length; i++)
        {
            pRoomIDs[i] = String.Empty + lNames[i%lNames.Length] + ((i / lNames.Length) + 1);
            pRoomType[i] = String.Empty + lNames[i % lNames.Length];
            pRoomCounts[i] = 0;
        }
    }

    /// <summary>
    /// Takes a slot index. It records the level and the last known player count for the game, and
    /// sets joining so the JOINROOM response is treated as a room join.
    /// </summary>
    public static void JoinRoom(int nRoomNum)
    {
        gRoomName = pRoomIDs[nRoomNum];
        GameScript.gLevel = String.Empty + pRoomType[nRoomNum];
        Debug.Log(GameScript.gLevel);
        Peer.OpJoinFromLobby(gRoomName, LobbyForGame, null, false);
        GameScript.gPhotonPlayers = pRoomCounts[nRoomNum];
        STATE_CURRENT = "joining";
    }

    /// <summary>
    /// Does nothing without a peer. The LEAVEROOM response later calls DisconnectFromServer.
    /// </summary>
    public static void LeaveRoom()
    {
        if (Peer != null)
        {
            Peer.OpLeave();
            STATE_CURRENT = "leaving";
        }
    }

    /// <summary>
    /// Service pumps once, so the disconnect goes out without waiting for Update, before the peer's
    /// thread stops. The state is set even when there is no peer.
    /// </summary>
    public static void DisconnectFromServer()
    {
        if (Peer != null)
        {
            Peer.Disconnect();
            Peer.Service();
            Peer.StopThread();
        }

        STATE_CURRENT = "disconnecting";
    }

    /// <summary>
    /// Replaces any existing peer. The result comes later through OnStatusChanged.
    /// </summary>
    public static void ConnectToServer()
    {
        SetupMUS();

        Peer.Connect(pServer, "LiteLobby");

        STATE_CURRENT = "connecting";
    }

    void OnApplicationQuit()
    {
        ForceQuit();
    }

    /// <summary>
    /// Leaves, then disconnects straight away without waiting for the leave response.
    /// </summary>
    private void ForceQuit()
    {
        LeaveRoom();
        DisconnectFromServer();
    }

    /// <summary>
    /// Logs peer debug text with a fixed prefix.
    /// </summary>
    public void DebugReturn(string debug)
    {
        Debug.Log("Neutron debugOut:" + debug);
    }

    const string CollectionStart = "{";
    const string CollectionEnd = "}";

    /// <summary>
    /// Formats a collection for logging. {1,2} as an ArrayList gives "[1, 2]", a Hashtable {a:1}
    /// gives "{a=1}", a null element prints "null" and a null collection gives "null".
    /// </summary>
    public static string CollectionToString(ICollection c)
    {
        StringBuilder builder = new StringBuilder();
        if (c != null)
        {
            ArrayList cc = new ArrayList(c);

            // Dictionary form is chosen for the dictionary types, or when the first element is a
            // DictionaryEntry.
            bool isDictionary = (c is Hashtable || c is IDictionary || c is NameValueCollection || (cc.Count > 0 && cc[0] is DictionaryEntry));
            for (int i = 0; i < cc.Count; i++)
            {
                if (cc[i] == null)
                {
                    builder.Append("null");
                }
                else if (!isDictionary)
                {
                    builder.Append(cc[i]);
                }
                else
                {
                    isDictionary = true;
                    if (c is NameValueCollection)
                    {
                        // NameValueCollection elements are keys, so pairs come from GetKey(i) and
                        // the first of that key's values.
                        builder.Append(((NameValueCollection)c).GetKey(i));
                    }
                    else
                    {
                        builder.Append(((DictionaryEntry)cc[i]).Key);
                    }

                    builder.Append("=");
                    if (c is NameValueCollection)
                    {
                        builder.Append(((NameValueCollection)c).GetValues(i)[0]);
                    }
                    else
                    {
                        builder.Append(((DictionaryEntry)cc[i]).Value);
                    }
                }
                if (i < cc.Count - 1)
                {
                    builder.Append(", ");
                }
            }
            // An ArrayList of DictionaryEntry items still prints key=value pairs, but inside
            // square brackets.
            if (isDictionary && (c is ArrayList))  // if alist came in with dict keys
            {
                isDictionary = false;
            }
            if (isDictionary)
            {
                builder.Insert(0, CollectionStart);
                builder.Append(CollectionEnd);
            }
            else
            {
                builder.Insert(0, "[");
                builder.Append("]");
            }
        }
        else
        {
            builder.Insert(0, "null");
        }
        return builder.ToString();
    }

    /// <summary>
    /// Parses with en-US, so "1.5" reads as one and a half on any device locale. float.Parse throws
    /// on bad input.
    /// </summary>
    public static Vector3 StringToVector3(string nX, string nY, string nZ)
    {
        CultureInfo lC = new CultureInfo("en-US");

        Vector3 lVec = new Vector3(0, 0, 0);
        lVec.x = float.Parse(nX, lC);
        lVec.y = float.Parse(nY, lC);
        lVec.z = float.Parse(nZ, lC);

        return lVec;
    }

    /// <summary>
    /// Takes the components in x, y, z, w order, the order QuatToHash writes them.
    /// </summary>
    public static Quaternion StringToQuat(string nX, string nY, string nZ, string nW)
    {
        CultureInfo lC = new CultureInfo("en-US");

        Quaternion lQuat = new Quaternion(0, 0, 0, 0);
        lQuat.x = float.Parse(nX, lC);
        lQuat.y = float.Parse(nY, lC);
        lQuat.z = float.Parse(nZ, lC);
        lQuat.w = float.Parse(nW, lC);

        return lQuat;
    }

    public static float StringToFloat(string nNum)
    {
        CultureInfo lC = new CultureInfo("en-US");
        return float.Parse(nNum,lC);
    }

    /// <summary>
    /// en-US keeps "." as the decimal point, so 1.5f becomes "1.5" even where the device locale
    /// uses a comma.
    /// </summary>
    public static string FloatToString(float nNum)
    {
        CultureInfo lC = new CultureInfo("en-US");
        return nNum.ToString(lC);
    }

    public static int StringToInt(string nNum)
    {
        CultureInfo lC = new CultureInfo("en-US");
        return int.Parse(nNum, lC);
    }

    public static string IntToString(int nNum)
    {
        CultureInfo lC = new CultureInfo("en-US");
        return nNum.ToString(lC);
    }

    /// <summary>
    /// With prefix "p" it adds px, py and pz. It returns the same table so calls can chain.
    /// </summary>
    public static Hashtable VecToHash(Hashtable nData, Vector3 nVec, string nString)
    {
        CultureInfo lC = new CultureInfo("en-US");
        nData.Add(nString + "x", nVec.x.ToString(lC));
        nData.Add(nString + "y", nVec.y.ToString(lC));
        nData.Add(nString + "z", nVec.z.ToString(lC));
        return nData;
    }

    /// <summary>
    /// Same as VecToHash with an added w key, e.g. rx, ry, rz and rw for prefix "r".
    /// </summary>
    public static Hashtable QuatToHash(Hashtable nData, Quaternion nQuat, string nString)
    {
        CultureInfo lC = new CultureInfo("en-US");
        nData.Add(nString + "x", nQuat.x.ToString(lC));
        nData.Add(nString + "y", nQuat.y.ToString(lC));
        nData.Add(nString + "z", nQuat.z.ToString(lC));
        nData.Add(nString + "w", nQuat.w.ToString(lC));
        return nData;
    }

    /// <summary>
    /// Reads "r;g;b" with alpha 1. It throws on malformed text, unlike TryStringToColor, which
    /// OnEvent uses for network input.
    /// </summary>
    public static Color StringToColor(string nStr)
    {
        CultureInfo lC = new CultureInfo("en-US");
        string[] lParts = nStr.Split(';');
        return new Color(float.Parse(lParts[0], lC), float.Parse(lParts[1], lC), float.Parse(lParts[2], lC), 1);
    }

    /// <summary>
    /// Gives false and 0 for anything that is not a string. The style allows signs, exponents,
    /// whitespace and thousands separators, so "1,000.5" reads as 1000.5.
    /// </summary>
    private static bool TryParseFloat(object nValue, out float nResult)
    {
        nResult = 0f;
        string lStr = nValue as string;
        return lStr != null && float.TryParse(lStr, NumberStyles.Float | NumberStyles.AllowThousands, new CultureInfo("en-US"), out nResult);
    }

    /// <summary>
    /// Needs at least three parts and ignores any extra. "1;0.5;0" gives (1, 0.5, 0, 1). On failure
    /// it returns false and leaves nCol white.
    /// </summary>
    private static bool TryStringToColor(object nValue, out Color nCol)
    {
        nCol = Color.white;
        string lStr = nValue as string;
        if (lStr == null) return false;
        string[] lParts = lStr.Split(';');
        float lR, lG, lB;
        if (lParts.Length < 3 || !TryParseFloat(lParts[0], out lR) || !TryParseFloat(lParts[1], out lG) || !TryParseFloat(lParts[2], out lB)) return false;
        nCol = new Color(lR, lG, lB, 1);
        return true;
    }

    /// <summary>
    /// Drops alpha, so red becomes "1;0;0". This is the format StringToColor and TryStringToColor
    /// read.
    /// </summary>
    public static string ColorToString(Color nCol)
    {
        CultureInfo lC = new CultureInfo("en-US");
        return "" + nCol.r.ToString(lC) + ";" + nCol.g.ToString(lC) + ";" + nCol.b.ToString(lC);
    }
}
