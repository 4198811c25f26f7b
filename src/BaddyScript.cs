/*
 * Base component for remote creatures, plus a static list gBaddies of live instances. NewBaddy
 * builds a prefab by type, calls its InitBaddy and adds it to the list. NewStuff applies later
 * updates as new targets and, when the type changes, replaces the object with one of the new type
 * that carries its current state. Update runs the subclass Move each frame, removes instances that
 * have gone too long without an update, and caches the screen position. gBaddies is null until
 * ResetBaddies runs, so that call must come before any add or lookup.
 */
using UnityEngine;
using System.Collections;

public class BaddyScript : MonoBehaviour
{
	public static ArrayList gBaddies;
	public int pID;
	/// <summary>
	/// GetOldestBaddy picks the lowest value with a strict comparison, so an instance left at this
	/// default is never chosen.
	/// </summary>
	public int pTime = int.MaxValue;
	public string pName;
	public string pType;
	public int pUpvotes;
	public Vector3 pPos;
	public Vector3 pTarPos;
	public Quaternion pRot;
	public Quaternion pTarRot;
	public float pMUSTime;
	protected float pFullTime;
	protected bool pOnFloor;
	public float pBoundingSphere;
	private BaddyScript pKiller;
	public float pUpvoteTimer;
	public float pLoveTimer;
	public float pHotForYou;
	public Vector3 pScreenPos;
	public bool pShowMenu;
	public string pAnimName;

	public Transform pTrans;
	public Color pTeam = Color.white;
	public PHPScript PHP;

	void Awake ()
	{
		
		pTrans = transform;
		pTeam = Color.white;
		// Runs after pTrans is set, so subclasses can use it; a scene object named "GameScripts"
		// must exist, or the next line throws.
		ChildAwake ();
		PHP = GameObject.Find ("GameScripts").GetComponent<PHPScript> ();
	}

	void Update ()
	{
		Move ();
		// With gMUSSteps 10, NewStuff resets the timer to 0.1, so removal comes about 5.1 seconds
		// after the last update.
		if (pMUSTime < -5) {
			Debug.Log (pName + ": >>baddyscript removeMe called from pMUSTime <-4" + Time.time);
			RemoveMe (this);
		}
		// Uses the first entry of Camera.allCameras.
		pScreenPos = Camera.allCameras [0].camera.WorldToScreenPoint (pTrans.position);
	}

	public virtual void ChildAwake ()
	{
	}

	public virtual void UpdateWeapon (int nWeap)
	{
	}
	
	public virtual void InitBaddy (Hashtable nData, bool nNew)
	{
	}
	
	public bool IsCloser (Vector3 nWhere, float nDist)
	{
		// Measures from pPos, the last stored position, not the live transform; the bound is
		// exclusive.
		if ((nWhere - pPos).magnitude < nDist) {
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Gives a per-frame Euler step per axis the short way round: from 350 to 10 the difference is
	/// -340, beyond 180 and negative, so (-340 + 360) / 4 = 5 per step for nSteps 4. A difference
	/// of exactly 180 goes directly.
	/// </summary>
	public static Vector3 RotInterp (Vector3 nRotFrom, Vector3 nRotTo, float nSteps)
	{
		Vector3 vRot = Vector3.zero;
		float vDist = nRotTo.x - nRotFrom.x;
		float vMag = Mathf.Sqrt (vDist * vDist);
		if (vMag > 180f) {
			if (vDist > 0) {
				vRot.x = (vDist - 360) / nSteps;
			} else {
				vRot.x = (vDist + 360) / nSteps;
			}
		} else {
			vRot.x = vDist / nSteps;
		}
		
		vDist = nRotTo.y - nRotFrom.y;
		vMag = Mathf.Sqrt (vDist * vDist);
		if (vMag > 180f) {
			if (vDist > 0) {
				vRot.y = (vDist - 360) / nSteps;
			} else {
				vRot.y = (vDist + 360) / nSteps;
			}
		} else {
			vRot.y = vDist / nSteps;
		}
		vDist = nRotTo.z - nRotFrom.z;
		vMag = Mathf.Sqrt (vDist * vDist);
		if (vMag > 180f) {
			if (vDist > 0) {
				vRot.z = (vDist - 360) / nSteps;
			} else {
				vRot.z = (vDist + 360) / nSteps;
			}
		} else {
			vRot.z = vDist / nSteps;
		}
		return vRot;
	}
	
	public void NewStuff (Hashtable nData)
	{
		// The name is read only when "age" is present.
		if (nData.ContainsKey ("age")) {
			pTime = MUSScript.StringToInt ((string)nData ["age"]);
			pName = (string)nData ["name"];
		}
		if (nData.ContainsKey ("upv")) {
			pUpvotes = MUSScript.StringToInt ((string)nData ["upv"]);
		}
		pMUSTime = pFullTime;
		
		pTarPos = MUSScript.StringToVector3 ((string)nData ["posx"], (string)nData ["posy"], (string)nData ["posz"]);
		pTarRot = MUSScript.StringToQuat ((string)nData ["rotx"], (string)nData ["roty"], (string)nData ["rotz"], (string)nData ["rotw"]);
		
		if ((string)nData ["anim"] != null && (string)nData ["anim"] != pAnimName) {
			pAnimName = (string)nData ["anim"];
		}
		
		// Adding to string.Empty turns a missing type into "", so the comparison cannot fail on
		// null.
		if (string.Empty + nData ["type"] != pType) {
			Hashtable vData = new Hashtable ();
			vData.Add ("id", pID);
			// The current smoothed position and turn are used, not the new target, so the
			// replacement appears where and as this one was last drawn.
			vData = MUSScript.VecToHash (vData, pPos, "pos");
			vData = MUSScript.QuatToHash (vData, pTrans.localRotation, "rot");
			vData.Add ("name", pName);
			vData.Add ("age", MUSScript.IntToString (pTime));
			vData.Add ("upv", MUSScript.IntToString (pUpvotes));
			vData.Add ("anim", pAnimName);

			vData.Add ("type", string.Empty + nData ["type"]);
			
			Debug.Log ("RemoveMe() from NewStuff and pType is: " + nData ["type"]);
			// The old entry is removed first, because the replacement has the same id and
			// GetBadNumber returns the first match; nNew false stops a second arrival message.
			RemoveMe (this);
			NewBaddy (vData, false);
		}
	}

	public virtual void Talk ()
	{
	}

	public virtual void StateChange (string nState)
	{
	}

	public virtual void Upvote ()
	{
	}

	public virtual void Love ()
	{
	}

	public static void ResetBaddies ()
	{
		Debug.Log ("resetbaddies");
		gBaddies = new ArrayList ();
	}
	
	void Start ()
	{
		pFullTime = 1f / MUSScript.gMUSSteps;
		// Outside multiplayer each instance adds itself to the list on its first frame.
		if (!GameScript.gMultiplayer) {
			gBaddies.Add (this);
		}
	}
	
	public static void NewBaddy (Hashtable nData, bool nNew)
	{
		Debug.Log ("yey NEWBADDY()" + gBaddies.Count + "hash:" + MUSScript.HashtableToConsole (nData));
		string vTyp = (string)nData ["type"];
		Debug.Log ("new baddy start pType: " + vTyp);
		
		if (vTyp != "butterfly" && vTyp != "caterpillar") {

			//Unknown types fall back to butterfly.
			vTyp = "butterfly";
			Debug.Log ("MASSIVE FART");
		}
		
		BaddyScript vBad = null;
		
		switch (vTyp) {
		case "butterfly":

			GameObject vObjBit = Instantiate (GameScript.gBaddyButterflyPrefab, Vector3.zero, Quaternion.identity) as GameObject;			
			vBad = vObjBit.GetComponent<BaddyButterflyScript> ();
			
			break;
		case "caterpillar":
			vObjBit = Instantiate (GameScript.gBaddyCaterpillarPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			vBad = vObjBit.GetComponent<BaddyCaterpillarScript> ();
			
			break;
		}
		vBad.InitBaddy (nData, nNew);
		gBaddies.Add (vBad);
		
	}

	/// <summary>
	/// Each creature's pBoundingSphere scales the radius (nDist 2 with sphere 1.5 gives 3); the
	/// first match in list order wins, not the nearest.
	/// </summary>
	public static BaddyScript NearABaddy (Vector3 nWhere, float nDist)
	{
		for (int i=0; i < gBaddies.Count; i++) {
			BaddyScript vBadGuy = gBaddies [i] as BaddyScript;
			
			if (vBadGuy.IsCloser (nWhere, nDist * vBadGuy.pBoundingSphere)) {
				return vBadGuy;
			}
		}
		return null;
		
	}
	
	public static BaddyScript FindBaddy (int nID)
	{
		int vBad = GetBadNumber (nID);
		if (vBad >= 0) {
			return gBaddies [vBad] as BaddyScript;
		} else {
			return null;
		}
	}
	
	public static int GetBadNumber (int nID)
	{
		// Linear scan; returns -1 when no id matches.
		for (int i = 0; i < gBaddies.Count; i++) {
			BaddyScript vBaddy = gBaddies [i] as BaddyScript;
			if (vBaddy.pID == nID) {
				return i;
			}
		}
		return -1;
	}

	public virtual void Move ()
	{
	}

	public virtual void Teleport (Vector3 nPos, Quaternion nRot)
	{
	}
	
	public static BaddyScript GetOldestBaddy ()
	{
		int vOldest = int.MaxValue;
		BaddyScript vOldestBaddy = null;
		// Ties keep the earlier entry; an empty list returns null.
		if (gBaddies.Count > 0) {
			for (int i = 0; i < gBaddies.Count; i++) {
				BaddyScript vScripty = (BaddyScript)gBaddies [i];
				if (vScripty.pTime < vOldest) {
					vOldest = vScripty.pTime;
					vOldestBaddy = vScripty;
				}
			}
		}
		return vOldestBaddy;
	}
	
	public static void RemoveMe (BaddyScript nBaddy)
	{
		// The object is destroyed even when its id is not in the list.
		int vWhereBaddy = GetBadNumber (nBaddy.pID);
		if (vWhereBaddy >= 0) {
			gBaddies.RemoveAt (vWhereBaddy);
		}
		Destroy (nBaddy.gameObject);
	}
	
	public virtual void ReposMe ()
	{
	}
	
	public virtual void Die ()
	{
		RemoveMe (this);
	}
}
