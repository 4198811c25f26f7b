/*
 * Shows a caterpillar baddy made of a root object and ten trailing segment objects that follow its
 * path. InitBaddy reads the pose and identity from a Hashtable, requests the skin and then
 * MakeBody spawns the segments. Each Move eases the root toward its target. DoAnimations adds a
 * breadcrumb each time the head has travelled pSegDist and places every segment between two
 * breadcrumbs. After each new breadcrumb it plays a chomp with a ground mark.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
		
public class BaddyCaterpillarScript : BaddyScript
{
	public AudioClip[]	pChompSounds;
	public AudioClip	pAudioJump;
	public AudioClip	pAudioUberUp;
	public Texture2D	pTexture;
	
	public string			pState = "ready";
	public string			pOldState = "ready";
	
	private Transform[]		pSegments;
	/// <summary>
	/// Breadcrumbs, newest first. The list keeps pSegCount + 1 entries (11 by default), so segment
	/// i can sit between entries i + 1 and i.
	/// </summary>
	private List<Vector3>	pSegPosList;
	
	private int				pSegCount = 10;
	private float			pSegDist = 0.25f;
	
	/// <summary>
	/// Set to 1 when a breadcrumb is added and reset to 0 after a chomp, so at most one chomp
	/// follows each breadcrumb.
	/// </summary>
	private float			pChompTime = 0;
	
	private float			pWavePos = 0;
	
	public BaddyCaterpillarScript()
	{
		
	}
	
	public override void ChildAwake()
	{
		
	}
	
	IEnumerator HasReallyLoaded()
	{
		yield return new WaitForEndOfFrame();
		
	}
	
	public void UpdpateInfo(System.Collections.Hashtable nData)
	{
		
	}
	
	public void MUSChat(string nState)
	{
	}
	
	public override void InitBaddy(System.Collections.Hashtable nData,bool nNew)
	{
		pName 		= (string)nData["name"];
		pPos 		= MUSScript.StringToVector3((string)nData["posx"], (string)nData["posy"], (string)nData["posz"]);
		pRot 		= MUSScript.StringToQuat((string)nData["rotx"], (string)nData["roty"], (string)nData["rotz"], (string)nData["rotw"]);
		pTarPos			= pPos;
		pTarRot			= pRot;
		pFullTime 	= 1.0f/MUSScript.gMUSSteps;
		pID			= (int)nData["id"];
		if((string)nData["anim"] != null)
		{
			if((string)nData["anim"] != pAnimName)
			{
				pAnimName 	= (string)nData["anim"];
				
			}
			
		}
		pType		= (string)nData["type"];
		
		pTrans.position	= pPos;
		
		if(GoodyScript.gThis != null && nNew == true)
		{
			GoodyScript.Feedback(pName + " has joined ", Color.white, -1);
			
		}
		GetImage();
		// MakeBody runs after pTrans is placed, because the segments and the first breadcrumb are
		// laid out from its position.
		MakeBody();
	}
	
	void MakeBody()
	{
		pSegPosList = new List<Vector3>();
		pSegPosList.Add(pTrans.position);
		
		pSegments = new Transform[pSegCount];
		for(int i=0; i<pSegCount; i++)
		{
			// Segments start stacked along the root's up axis at 0, 0.25, 0.5 and so on. Each
			// shares the root's material and becomes its child.
			GameObject vNew = (GameObject)Instantiate(GameScript.gCaterpillarSegment, pTrans.position + pTrans.up*(i*pSegDist), Quaternion.identity);
			
			vNew.renderer.material = pTrans.renderer.material;
			pSegments[i] = vNew.transform;
			vNew.transform.parent = pTrans;
		}
		
		for(int i=0;i<pSegments.Length;i++)
		{
			pSegPosList.Add(pSegments[i].position);
		}
		
	}
	
	public override void Talk()
	{
	}
	
	public override void Move()
	{
		pMUSTime -= Time.deltaTime;
		
		
		float vSpeed = Time.deltaTime*MUSScript.gMUSSteps;
		if(vSpeed > 1)
		{
			vSpeed = 1;
		}
		
		pTrans.position		= Vector3.Lerp(pTrans.position, pTarPos, vSpeed);
		pPos = pTrans.position;
		pTrans.localRotation	= Quaternion.Slerp(pTrans.localRotation, pTarRot, vSpeed);
		DoAnimations();
		
		if(pUpvoteTimer > 0)
		{
			pUpvoteTimer -= Time.deltaTime;
			
			
		}
		
		// The wave phase advances only while moving, so the body ripples in travel and rests when
		// still.
		if(pPos != pTarPos)
			pWavePos -= 0.2f;
	}
	
	
	void DoAnimations()
	{
		// A chomp happens on the call after a breadcrumb was added, and only if a 5-unit ray down
		// the root's negative up axis hits a collider. The hole sits 0.1 units off the surface,
		// and the sound uses a random clip at a pitch of 0.5 to 2.
		if(pAnimName != string.Empty && pChompTime > 0.1f)
		{
			
			RaycastHit vHit;
			Physics.Raycast(pTrans.position, -pTrans.up, out vHit, 5);
			if(vHit.collider != null)
			{
				Instantiate(GameScript.gMunchHole, vHit.point + vHit.normal*0.1f, Quaternion.FromToRotation(-Vector3.up,vHit.normal));
				
				audio.pitch = Random.Range(0.5f,2.0f);
				audio.clip = pChompSounds[Random.Range(0,pChompSounds.Length)];
				audio.Play();
				pChompTime = 0;
			}
			
		}
		
		
		// Lifts the head point by at most 0.125 units, half of pSegDist.
		float vWaveHeight = Mathf.Abs(Mathf.Sin(pWavePos*0.8f)*pSegDist*0.5f);
		
		Vector3 vCurWay = pTrans.position + pTrans.up*vWaveHeight - pSegPosList[0]; // get movement since last update
		float vNewDist = vCurWay.magnitude; // movement in distance
		
		// Drops the oldest breadcrumb and pushes the head in front, so the list length stays the
		// same. The leftover distance becomes the blend: a move of 0.3 leaves 0.05, a fraction of
		// 0.2.
		if(vNewDist >= pSegDist)
		{
			pSegPosList.RemoveAt(pSegPosList.Count-1);
			pSegPosList.Insert(0, pTrans.position + pTrans.up*vWaveHeight);
			
			
			vNewDist %= pSegDist;
			
			pChompTime = 1.0f;
		}
		
		if(vNewDist != 0)
		{
			
			Quaternion q1;
			// LookRotation needs a non-zero direction, so identity is used instead.
			if(pSegPosList[0] - pSegPosList[1] != Vector3.zero)
				q1 = Quaternion.LookRotation(pSegPosList[0] - pSegPosList[1]);
			else
				q1 = Quaternion.Euler(Vector3.zero);
			
			Quaternion q2;
			if(pTrans.position - pSegPosList[0] != Vector3.zero)
				q2 = Quaternion.LookRotation(pTrans.position - pSegPosList[0]);
			else
				q2 = Quaternion.Euler(Vector3.zero);
			
			
			// Each segment slides from breadcrumb i + 1 toward i by the same fraction. It turns
			// from its trailing pair's heading toward its leading pair's heading, and segment 0
			// takes the root as its leading point.
			pSegments[0].position = Vector3.Lerp(pSegPosList[1],pSegPosList[0],vNewDist/pSegDist);
			pSegments[0].rotation = Quaternion.Slerp(q1,q2,vNewDist/pSegDist);
			pSegments[0].Rotate(-90f,-90f,0);
			for(int i=1; i<pSegments.Length; i++)
			{
				pSegments[i].position = Vector3.Lerp(pSegPosList[i+1],pSegPosList[i],vNewDist/pSegDist);
				
				if(pSegPosList[i] - pSegPosList[i+1] != Vector3.zero)
					q1 = Quaternion.LookRotation(pSegPosList[i] - pSegPosList[i+1]);
				else
					q1 = Quaternion.Euler(Vector3.zero);
				if(pSegPosList[i-1] - pSegPosList[i] != Vector3.zero)
					q2 = Quaternion.LookRotation(pSegPosList[i-1] - pSegPosList[i]);
				else
					q2 = Quaternion.Euler(Vector3.zero);
				
				
				pSegments[i].rotation = Quaternion.Slerp(q1,q2,vNewDist/pSegDist);
				pSegments[i].Rotate(-90f,-90f,0);
			}
			
			
			
		}
		
		
	}
	
	public void Flap()
	{
	}
	
	public override void Teleport(Vector3 nPos,  Quaternion nRot)
	{
		pTarPos 	= nPos;
		pTarRot		= nRot;
		transform.position = pTarPos;
		transform.rotation = pTarRot;
	}
	
	public override void StateChange(string nState)
	{
		GetImage();
		
		pUpvoteTimer = 0;
		
		Instantiate(GameScript.gFireworkPrefab, transform.position, Quaternion.identity);
	}
	
	public override void ReposMe()
	{
		
	}
	
	void GetImage()
	{
		
		PHP.RequestTexture("http://www.wings-host.example/butterfly/upload/" + pName + ".png?t=" + (UnityEngine.Random.Range(0,10000)), new PHPScript.CallbackTexture(ImageGetReply));
	}
	
	public void ImageGetReply(WWW nW)
	{
		// Any successful download is applied without a type check, and afterwards each segment
		// takes the root's new material.
		if(nW.error == null)
		{
			if(nW.texture != null)
			{
				if(this != null)
				{
					Material vOld = renderer.material;
					renderer.material = Instantiate(vOld) as Material;
					Destroy(vOld);
					renderer.material.SetTexture("_MainTex", 	nW.texture);
					
					
					foreach(Transform vTrans in this.transform)
					{
						if(vTrans.renderer != null)
						{
							if(vTrans.renderer.materials[0].name.Contains("utterfly"))
							{
								vTrans.renderer.materials[0].SetTexture("_MainTex", 	nW.texture);
							}
						}
					}

					Debug.Log("baddy image loaded " + pName);
					for(int i=0;i<pSegments.Length;i++)
					{
						pSegments[i].renderer.material = pTrans.renderer.material;
					}
				}
				else
				{
					Debug.Log("BaddyCaterpillar has already been deleted, is a butterfly? :("  + pName);
				}
			}
		}
		else
		{
			// Returns at once if the component was destroyed while the request was pending.
			if(this == null) return;
			Material vOld = renderer.material;
			renderer.material = Instantiate(vOld) as Material;
			Destroy(vOld);
			renderer.material.SetTexture("_MainTex", 	pTexture);
			
			
			foreach(Transform vTrans in this.transform)
			{
				
				if(vTrans.renderer != null)
				{
					if(vTrans.renderer.materials[0].name.Contains("utterfly"))
					{
						vTrans.renderer.materials[0].SetTexture("_MainTex", 	pTexture);
						
					}
				}
			}
			for(int i=0;i<pSegments.Length;i++)
			{
				pSegments[i].renderer.material = pTrans.renderer.material;
			}
			Debug.Log("baddy image load failed" + pName);
		}
	}
}
