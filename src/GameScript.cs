/*
 * Holds game-wide state in static fields: loaded prefabs and sounds, the GUI skin, the player's
 * name and ID, and the current mode and level. Awake keeps the object alive across scene loads,
 * moves from the splash scene to the titles, and loads assets through ResetAll. Update runs a
 * string-keyed state machine: "Start game" resets, loads gLevel and moves to "Make Goody". That
 * state spawns the player's butterfly once and then moves to "Play". Static helpers play one-shot
 * sounds through temporary objects, clamp angles and search one string for another.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//--------------------------------------- Game Logic - Timings etc -------------------------------------------

public class GameScript : MonoBehaviour {
	
	public static ArrayList gPlayers;

	public static GameObject gFireworkPrefab;
	public static GameObject gPickUpPrefab;
	public static GameObject gButterflyPrefab;
	public static GameObject gBaddyButterflyPrefab;
	public static GameObject gCaterpillarPrefab;
	public static GameObject gBaddyCaterpillarPrefab;
	public static GameObject gPupaPrefab;
	public static GameObject gBaddyPupaPrefab;
	public static GameObject gMunchHole;
	public static GameObject gCaterpillarSegment;
	
	public static AudioClip gAudioCheekyAccept;
	public static AudioClip gAudioCheekyGiven;
	public static AudioClip gAudioUpvote;
    
	/// <summary>
	/// Update acts only on states that have a case. Any other value, including the empty string set
	/// in Awake, leaves it idle until code elsewhere sets a new state.
	/// </summary>
	public static string gState;
	public static bool gAndroid   = false;
	public static bool gLite    = false;
	
	public static GUISkin gGUISkin;
	public static string gName;
	public static int gID;
	public static int gPhotonPlayers;
	public static string gModus;
	
	public static GameScript gThis;
	
	public static int gInvertMouse = 1;
	public static bool gMultiplayer = true;
	public static float gFriendliness = 0.5f;
	public static string gLevel = "butterfly";
	
	[HideInInspector]
	public Texture2D pMyTexture;
	[HideInInspector]
	public Texture2D pTheirTexture;
	[HideInInspector]
	public Texture2D pMyFinaltexture;
	
	static Dictionary<string, int> gTransactions;
	
	public static void LeaveGame(){
		
		Application.LoadLevel("GameOver");
		gState = "GameOver";
	}
	
	void Awake (){
		
	 	// ResetAll, called a few lines below, assigns gGUISkin again.
	 	gGUISkin = Resources.Load("BFSkin") as GUISkin;
		
		if( Application.platform == RuntimePlatform.Android ){
			gAndroid = true;
		}
		
		// Keeps this object, and with it the Update state machine, alive across level loads.
		UnityEngine.Object.DontDestroyOnLoad( gameObject );
		
		if( Application.loadedLevelName == "splash" ){
			Application.LoadLevel( "titles");
		}
		
		// Set before ResetAll so that gThis is ready as soon as the resources load.
		gThis = this;
		ResetAll();
		gState = string.Empty;
	
	}

	public static void SetName( string vName){
		gName = vName;
	}


	public static string GetName( ){
		return gName;
	}
	
	public static int GetID( ){
		return gID;
	}
	
	public static void SetID( int vNum){
		gID = vNum;
	}

	void Update (){
		
		switch( gState ){
		
		// Resets, then moves to "Choose Room", which has no case, so Update idles there.
		case "Connecting":
			ResetAll();
			gState = "Choose Room";
			break;
		
		case "FindRoom":		
			break;
	
		case "Start game":
			// Baddies and pickups are cleared before the level loads, and the goody is spawned on
			// a later pass.
			ResetAll();
			Application.LoadLevel( gLevel );
			gState = "Make Goody";
			break;
			
		case "Make Goody":
				
			// This runs only once, because the state switches to "Play" straight after.
			GameObject thebutterfly = (GameObject)Instantiate( gButterflyPrefab, new Vector3( -165, 291, -500), Quaternion.identity);

			thebutterfly.name = "GoodyButterfly";
				
			gState = "Play";
			break;
				
		case "Play":
			break;
			
		case "Game Over":
			break;
        }
    }
	
	public void ResetAll(){

		gGUISkin = Resources.Load("BSkin") as GUISkin;
	
		gPickUpPrefab = (GameObject)Resources.Load("Prefabs/PickUpPrefab");
		gFireworkPrefab = (GameObject)Resources.Load("Prefabs/FireworkPrefab");
		gButterflyPrefab = (GameObject)Resources.Load("Prefabs/ButterflyPrefab");
		gCaterpillarPrefab = (GameObject)Resources.Load("Prefabs/CaterpillarPrefab");
		gPupaPrefab = (GameObject)Resources.Load("Prefabs/PupaPrefab");
		gMunchHole = (GameObject)Resources.Load("Prefabs/MunchHolePrefab");
		gCaterpillarSegment = (GameObject)Resources.Load("Prefabs/CaterpillarSegmentPrefab");
	
		gBaddyButterflyPrefab = (GameObject)Resources.Load("Prefabs/BaddyButterflyPrefab");
		gBaddyCaterpillarPrefab = (GameObject)Resources.Load("Prefabs/BaddyCaterpillarPrefab");
		gBaddyPupaPrefab = (GameObject)Resources.Load("Prefabs/BaddyPupaPrefab");

		gAudioCheekyAccept = (AudioClip)Resources.Load("Sounds/CheekyAccept");
		gAudioCheekyGiven = (AudioClip)Resources.Load("Sounds/CheekyGiven");
		gAudioUpvote = (AudioClip)Resources.Load("Sounds/Upvote");
		
		//Baddies
		BaddyScript.gBaddies = new ArrayList();
		BaddyScript.ResetBaddies();
		
		//Pickup
		PickUpScript.ResetPickUps();
	}
	
	/// <summary>
	/// Plays a clip on a temporary object parented to nTrans, so the sound follows it. The object
	/// is destroyed 0.1 s after the clip's length.
	/// </summary>
	public static void PlaySound( AudioClip nSound, Transform nTrans, bool nPitchRand ){
		
		GameObject vTempObj;
		AudioSource vTempSource;
		
		vTempObj = new UnityEngine.GameObject("tempsound");
		vTempSource = vTempObj.AddComponent(typeof(AudioSource)) as AudioSource;
		vTempSource.clip = nSound;
	
		vTempSource.dopplerLevel = 0;
		
		if( nPitchRand == false ){
			vTempSource.pitch = 1;
		} else {
			// Integer Range(10,20) gives 10 to 19, so the pitch is one of 1.0, 1.1, … 1.9.
			vTempSource.pitch = UnityEngine.Random.Range(10,20)*0.1f;
		}
		
		vTempObj.transform.parent = nTrans;
		vTempObj.transform.position = nTrans.position;
		vTempSource.Play();
		UnityEngine.Object.Destroy(vTempObj, nSound.length+0.1f);
	}
	
	/// <summary>
	/// Unlike PlaySound, the temporary object is not parented, so the sound stays where nTrans was
	/// when it started.
	/// </summary>
	public static void PlaySoundSimple( AudioClip nSound, Transform nTrans, bool nPitchRand ){
		
		GameObject vTempObj;
		AudioSource vTempSource;
		
		vTempObj = new UnityEngine.GameObject("tempsound");
		vTempSource = vTempObj.AddComponent(typeof(AudioSource)) as AudioSource;
		vTempSource.clip = nSound;
		vTempSource.volume = 1.5f;
		
		vTempSource.dopplerLevel = 0;
		
		if( nPitchRand == false ){
			vTempSource.pitch = 1;
		} else {
			vTempSource.pitch = UnityEngine.Random.Range(10,20)*0.1f;
		}
		
		vTempObj.transform.position = nTrans.position;
		vTempSource.Play();
		UnityEngine.Object.Destroy(vTempObj, nSound.length+0.1f);
	}
	
	// clamps the given value between the given minimum and maximum values
	public static float ClampAngle (float angle, float min, float max) {
		// Wraps by one turn at most. -400 becomes -40 before clamping, while -800 stays below -360
		// and is clamped straight to min.
		if(angle<-360F) {
			angle += 360F;
		}
		
		if(angle>360F) {
			angle -= 360F;
		}
		
		return UnityEngine.Mathf.Clamp (angle, min, max); // built-in
	}
	
	//-------------------- STRING METHODS --------------------
	
	public static bool ContainsString( string nString, string nKey ){
	
		// An empty key is found at once.
		bool vContains = nKey.Length == 0;
		// How many characters of nKey have matched so far in a row.
		int vProgress = 0;
		
		for( int i=0; i<nString.Length && !vContains; i++ ){
		
			// Compares the next expected key character with the current character of nString.
			if( nKey[vProgress] == nString[i] ){
				
				vProgress++;
					
				if( vProgress == nKey.Length ){
					return true;
				}
			} else if( vProgress > 0 ){
				// A broken match starts again one past where it began, so "aab" is found in "aaab".
				i -= vProgress;
				vProgress = 0;
			} else {
				vProgress = 0;
			}
		}
		
		// A full match has already returned, so this is true only for an empty key. A non-empty
		// key in an empty string gives false.
		return vContains;
	}
}
