/*
 * Keeps a shared list of spinning pickups that the player collects by coming near, reports each
 * collection to MUSScript, and regrows each pickup at its start point after a delay. ResetPickUps
 * must create the list before NewPickUp or any pickup's Start runs, because both add to it. Start
 * places the pickup above the ground and registers it. FixedUpdate checks the distance on every
 * physics step, and Collect calls Pop, which starts the shrink-and-respawn cycle. Die removes
 * pickups by ID.
 */
using System.Collections;
using UnityEngine;

public class PickUpScript : MonoBehaviour {

    /// <summary>
    /// Every registered pickup; Die and ClassOpacity walk it, and Start builds ID strings from its
    /// indices.
    /// </summary>
    public static ArrayList gPickUps;

    public enum pTypes { mgun };
    public pTypes pMyType = pTypes.mgun;

    public AudioClip pAudioPickup;
    public AudioClip pAudioUberthon;

    public Transform pIcon;

    /// <summary>
    /// Set after Start's ground snap; FixedUpdate returns the pickup here while it regrows and on
    /// respawn.
    /// </summary>
    Vector3 pStartPos;
    Vector3 pStartScale;

    Transform pTrans;
    Transform pTarget;
    public string pID;

    public bool pAirDropped;
    Vector3 pTarPos;
    public bool pISOnFloor = true;
        
    /// <summary>
    /// Collection radius passed to GoodyScript.IsCloser; the editor gizmo draws the same sphere.
    /// </summary>
    int pDist = 10;
    /// <summary>
    /// While false, pTimer counts down from 6 seconds: the pickup shrinks until 2 seconds remain,
    /// stays hidden, then respawns once the timer drops below zero.
    /// </summary>
    bool pActive = true;
    float pTimer = 6;

    float pLifeTime = 60;

    public Color pTeam = Color.white;

    //Creates another pickup at the given position and registers it
    public static void NewPickUp(Vector3 nPos, string nType, Color nTeam, string nID) {
        GameObject go = (GameObject)Instantiate(GameScript.gPickUpPrefab, nPos, Quaternion.Euler(new Vector3(90f, 0f, 0f)));
        PickUpScript ps = go.GetComponent<PickUpScript>();
        // Start later sets the name again from pMyType.
        ps.name = nType;
        ps.pAirDropped = true;
        ps.pTeam = nTeam;
        ps.pID = nID;
        ps.pISOnFloor = true;
        // Registered here, so Start neither adds it again nor replaces its ID.
        gPickUps.Add(ps);
    }

    //Sets the icon opacity of all pickups
    public static void ClassOpacity() {
        for (int i = 0; i < gPickUps.Count; i++)
        {
            PickUpScript ps = (PickUpScript)gPickUps[i];
            Color tempCol = ps.pIcon.renderer.material.GetColor("_TintColor");
            if (ps.pISOnFloor)
            {
                ps.pIcon.renderer.material.SetColor("_TintColor", new Color(tempCol.r, tempCol.g, tempCol.b, 0.1f));
            }
            else
            {
                ps.pIcon.renderer.material.SetColor("_TintColor", new Color(tempCol.r, tempCol.g, tempCol.b, 0.1f));
            }
        }
    }

    void Start () {
        pTrans = transform;
        if (pISOnFloor) {
            RaycastHit hit;
            // Casts straight down; with no hit the position is left as it is.
            Physics.Raycast(transform.position, -Vector3.up, out hit);
            if (hit.collider != null) {
                // Placed pickups hover 4 units above the hit point; air-dropped ones stay where
                // they spawned and only record a point 40 above it.
                if (!pAirDropped) {
                    transform.position = hit.point + new Vector3(0, 4, 0);
                }
                else {
                    pTarPos = hit.point + new Vector3(0, 40, 0);
                }
            }
        }
        pIcon = transform.Find("icon");
        name = pMyType.ToString();
        pIcon.renderer.material.SetColor("_TintColor", new Color(1f, 0.6f, 0f, 0.5f));
        // Random.Range with ints excludes the upper bound, so the random turn is 1 to 179 degrees.
        pTrans.Rotate(new Vector3(0, 0, Random.Range(1, 180)), Space.Self);
        // Taken after the ground snap, so respawns return to the snapped spot.
        pStartPos = pTrans.position;
        pStartScale = pTrans.localScale;
        if (!gPickUps.Contains(this)) {
            gPickUps.Add(this);
            // The ID is the list index at registration, e.g. the third pickup added gets "_2";
            // one made by NewPickUp is already listed and keeps the ID it was given.
            pID = "_" + (PickUpScript.gPickUps.Count - 1).ToString();
        }
    }

    public static void ResetPickUps() 
    {
        Debug.Log("resetpickups");
        gPickUps = new ArrayList();
    }

    //Spins the pickup, checks for collection and handles the respawn
    void FixedUpdate () {
        if (pActive) {
            // 360 / 4 is integer division, giving 90 degrees per second.
            pTrans.Rotate(new Vector3(0, 0, 360 / 4) * Time.deltaTime, Space.Self);
            if (GoodyScript.gThis != null && GoodyScript.IsCloser(pTrans.position, pDist)) {
                Collect();
            }
            // Only true after a respawn has set the scale to 0.1. Each step closes a deltaTime*5
            // share of the remaining gap, and the position stays pinned to pStartPos meanwhile.
            if (pTrans.localScale.y < pStartScale.y) {
                float f = Mathf.Lerp(pTrans.localScale.y, pStartScale.y, Time.deltaTime * 5f);
                pTrans.localScale = new Vector3(f, f, f);
                pTrans.position = pStartPos;
            }
        }
        if (!pActive) {
            pTimer -= Time.deltaTime;
            // On respawn the pickup becomes visible again and returns to the start point at scale
            // 0.1, so the active branch regrows it, and the timer is rearmed for the next
            // collection.
            if (pTimer < 0) {
                pActive = true;
                pIcon.renderer.enabled = true;
                pTrans.position = pStartPos;
                pTrans.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                pTimer = 6;
            }
            // Shrink phase for the first 4 seconds. The factor compounds each step: at pTimer 5
            // the scale is multiplied by 0.75, so it soon falls below 0.1 and the icon stays
            // hidden for the rest.
            if (pTimer > 2) {
                if (pTrans.localScale.y >= 0.1f) {
                    pTrans.localScale *= (pTimer - 2) / 4;
                    if (pTarget != null)
                    {
                        pTrans.position += (pTarget.position - pTrans.position) * Time.deltaTime * 0.000001f;
                    }
                }
                else {
                    pIcon.renderer.enabled = false;
                }
            }
        }
    }

    //Collects the pickup and reports it to MUS
    void Collect() {
        // MUSScript receives the ID and false as the mode flag; Pop then takes the player's
        // transform as target.
        bool changeModus = false;
        MUSScript.SubmitPickUp(pID, changeModus);
        Pop(GoodyScript.gTrans, changeModus);
    }

    /// <summary>
    /// Public, so it can be called with any target; setting pActive to false is what starts the
    /// countdown in FixedUpdate.
    /// </summary>
    public void Pop(Transform nTarget, bool nChangeModus) {
        GameScript.PlaySound(pAudioPickup, pTrans, false);
        pTarget = nTarget;
        pActive = false;
    }
    public static void Die(string nID) {
        // Every pickup with the ID goes; i steps back after RemoveAt to check the one shifted in.
        for (int i = 0; i < gPickUps.Count; i++)
        {
            PickUpScript ps = (PickUpScript)gPickUps[i];
            if (ps.pID == nID)
            {
                gPickUps.RemoveAt(i--);
                Destroy(ps.gameObject);
            }
        }
    }

    //Functions needed to draw the pickup marker
    void OnDrawGizmosSelected() {
        // Shows the collection radius pDist in the editor.
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, pDist);
    }
}
