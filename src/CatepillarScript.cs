/*
 * Runs the player-controlled caterpillar: Start drops the head onto the ground, spawns a chain of
 * segment objects parented to it, and seeds a breadcrumb list with the head's position and each
 * segment's. FixedUpdate raycasts along the head's local down to find the surface, steers with the
 * shared left/right flags, pulls the head onto the surface, tilts it toward the surface normal,
 * moves it forward and eases the main camera after it. The Move override drops a new breadcrumb
 * each time the head gets a segment spacing past the newest one, and slides every segment between
 * neighbouring breadcrumbs. Eating a "flower"-tagged surface raises pLeaf, and passing pMaxLeaf
 * switches mode to "butterfly"; GoodMUS periodically submits pose and animation through MUSScript.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CatepillarScript : GoodyScript {

	public AudioClip[] pChompSounds;
	Transform pHead;
	Transform[] pSegments;
	/// <summary>
	/// Breadcrumb trail, newest first, holding pSegCount + 1 points; Move keeps that count by
	/// removing the last entry whenever it inserts one at the front, and segment i is placed
	/// between entries i + 1 and i.
	/// </summary>
	List<Vector3> pSegPosList;
	Vector3 pSurfaceNormal;
	Vector3 pMyNormal;
	Vector3 pOldCamTarPos;
	Vector3 pCamUp;
	[HideInInspector]
	public float pLeaf;
	float pChompTime;
	[HideInInspector]
	public string pAnimName;
	float pWavePos;
	int pSegCount = 10;
	float pSegDist = 0.25f;
	float pStartWalk = 3;
	[HideInInspector]
	public float pMaxLeaf = 124;
	
	void Start() {
		GameScript.gModus = "caterpillar";
		GoodyScript.gTrans = transform;
		pLeaf = 0;
		pMaxLeaf = 124 ;
		gCaterpillar = this;
		pHead = transform;
		pHead.renderer.material.SetTexture("_MainTex", GameScript.gThis.pMyTexture);
		RaycastHit hit;
		// Casts up to 1000 units straight down; when ground is found the head starts 1 unit above
		// the hit point.
		Physics.Raycast(pHead.position, -Vector3.up, out hit, 1000);
		if (hit.collider != null) {
			pHead.position = hit.point + new Vector3(0, 1, 0);
		}
		pMyNormal = pHead.up;
		pSegPosList = new List<Vector3>();
		pSegPosList.Add(pHead.position);
		pSegments = new Transform[pSegCount];
		for (int i = 0; i < pSegCount; i++) {
			// Segments start stacked along the head's up axis, pSegDist apart, so with the
			// defaults the last of the 10 sits 2.25 units above the head.
			GameObject o = (GameObject) Instantiate(GameScript.gCaterpillarSegment, pHead.position + pHead.up * (i * pSegDist), Quaternion.identity);
			pSegments[i] = o.transform;
			o.renderer.material = pHead.renderer.material;
			o.transform.parent = pHead;
		}
		for (int i = 0; i < pSegments.Length; i++) {
			pSegPosList.Add(pSegments[i].position);
		}
	}

	public override void Move() {
		// Vertical bob between 0 and half a spacing (0.125 with defaults); pWavePos falls by 0.2
		// per forward step, so the bob cycles as the caterpillar crawls.
		float dif = (Mathf.Abs(Mathf.Sin(pWavePos*0.8f)*pSegDist*0.5f));
		float delta = (pHead.position + pHead.up * dif - pSegPosList[0]).magnitude;
		if (delta >= pSegDist) {
			pSegPosList.RemoveAt(pSegPosList.Count - 1);
			pSegPosList.Insert(0, pHead.position + pHead.up * dif);
			// Keeps only the overshoot past one spacing: e.g. 0.3 becomes 0.05, so the segments
			// start 0.05 / 0.25 = 20% of the way into the new gap. Setting pChompTime here lets
			// FixedUpdate take one bite per spacing crawled.
			delta %= pSegDist;
			pChompTime = 1;
		}
		if (delta != 0) {
			// Each segment is interpolated from the older breadcrumb toward the newer one by the
			// same fraction, so the whole chain advances together.
			pSegments[0].position = Vector3.Lerp(pSegPosList[1], pSegPosList[0], delta / pSegDist);
			pSegments[0].rotation = Quaternion.Slerp(Quaternion.LookRotation(pSegPosList[0] - pSegPosList[1]), Quaternion.LookRotation(pHead.position - pSegPosList[0]), delta / pSegDist);
			pSegments[0].Rotate(-90, -90, 0);
			for (int i = 1; i < pSegments.Length; i++) {
				pSegments[i].position = Vector3.Lerp(pSegPosList[i + 1], pSegPosList[i], delta / pSegDist);
				pSegments[i].rotation = Quaternion.Slerp(Quaternion.LookRotation(pSegPosList[i] - pSegPosList[i + 1]), Quaternion.LookRotation(pSegPosList[i-1] - pSegPosList[i]), delta / pSegDist);
				pSegments[i].Rotate(-90, -90, 0);
			}
		}
	}

	void FixedUpdate() {
		RaycastHit hit;
		Physics.Raycast(pHead.position, -pHead.up, out hit, 5);
		// Cleared every physics step and set to "eat" only while over a flower; GoodMUS sends the
		// current value.
		pAnimName = string.Empty;
		if (hit.collider != null) {
			pSurfaceNormal = hit.normal;
			if (hit.collider.tag == "flower") {
				if (pChompTime > 0.1f) {
					Instantiate(GameScript.gMunchHole, hit.point + hit.normal * 0.1f, Quaternion.FromToRotation(-Vector3.up, hit.normal));
					audio.pitch = Random.Range(0.5f, 2);
					audio.clip = pChompSounds[Random.Range(0, pChompSounds.Length)];
					audio.Play();
					pChompTime = 0;
					// At 0.3 per bite, pLeaf first exceeds the default 124 on bite 414 (413 bites
					// give 123.9).
					pLeaf += 0.3f;
					if (pLeaf > pMaxLeaf) {
						GoodyScript.ChangeModus("butterfly");
					}
				}
				pAnimName = "eat";
			}
		} else {
			pSurfaceNormal = Vector3.up;
		}
		if (GoodyScript.gLeft) {
			pHead.Rotate(0, -5, 0);
		} else if (GoodyScript.gRight) {
			pHead.Rotate(0, 5, 0);
		}
		// Gravity-like pull along the head's own down axis, so the caterpillar sticks to walls and
		// slopes.
		rigidbody.AddForce(-30 * rigidbody.mass * pHead.up);
		// Vector3.Lerp clamps t to 1, so a factor of 5 makes pMyNormal equal the surface normal at
		// once.
		pMyNormal = Vector3.Lerp(pMyNormal, pSurfaceNormal, 5.0f);
		// Crossing the head's right with the new normal gives a forward that keeps the current
		// heading while lying in the surface; the head then turns 10% of the way there each step.
		Vector3 vaxis = Vector3.Cross(pHead.right, pMyNormal);
		Quaternion nrot = Quaternion.LookRotation(vaxis, pMyNormal);
		pHead.rotation = Quaternion.Lerp(pHead.rotation, nrot, 0.1f);
		if (GoodyScript.gFwds) {
			pHead.Translate(0, 0, 0.1f);
			pWavePos -= 0.2f;
		} else if (GoodyScript.gBwds) {
		}
		if (pStartWalk > 0) {
			// pStartWalk starts at 3, so this extra bob runs for the first 30 physics steps.
			pStartWalk -= 0.1f;
			pWavePos -= 0.2f;
		}
		DoPhysCam();
	}

	/// <summary>
	/// Camera target is 10 units behind the head and 3 along a smoothed up vector; the camera
	/// covers 3% of the remaining gap per step and slerps its rotation 56% toward looking at the
	/// head.
	/// </summary>
	void DoPhysCam() {
		float pSpeed = 0.1f;
		// The camera's up vector follows the head only while the head points at least slightly
		// upward, so the camera keeps its last up while the caterpillar is upside down.
		if (pHead.up.y > .1f) {
			pCamUp += (pHead.up - pCamUp) * 0.1f;
		}
		pOldCamTarPos = (pHead.position - pHead.forward * 10);
		pOldCamTarPos += pCamUp * (3);
		Camera.main.transform.position += (pOldCamTarPos - Camera.main.transform.position) * (pSpeed * 0.3f);
		Quaternion nRot = Quaternion.LookRotation(pHead.position - Camera.main.transform.position);
		Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, nRot, pSpeed * 5.6f);
	}

	public override void GoodMUS() {
		// Countdown reset to 1 / MUSScript.gMUSSteps after each send; e.g. 10 steps means one
		// submission every 0.1 units of gFrame.
		pMUSTime -= gFrame;
		if (pMUSTime < 0.0f) {
			pMUSTime = 1.0f / MUSScript.gMUSSteps;
			Hashtable tab = new Hashtable();
			tab = MUSScript.VecToHash(tab, gTrans.position, "pos");
			tab = MUSScript.QuatToHash(tab, gTrans.localRotation, "rot");
			tab.Add("name", GameScript.GetName());
			tab.Add("age", MUSScript.IntToString(gTime));
			tab.Add("upv", MUSScript.IntToString(gUpvotes));
			tab.Add("anim", pAnimName);
			tab.Add("type", GameScript.gModus);
			MUSScript.SubmitWhere(tab);
		}
	}
}
