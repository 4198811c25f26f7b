/*
 * Shows a butterfly baddy described by a Hashtable. InitBaddy reads its pose, id, animation and
 * type, places it and requests its skin image. Each Move call eases the transform toward the
 * target pose, replays the named animation and counts down timers. ImageGetReply puts the
 * downloaded texture, or pTexture if the request fails, on the cloned root material and on
 * matching child renderers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
		
public class BaddyButterflyScript : BaddyScript
{
	public AudioClip	pAudioJump;
	public AudioClip	pAudioUberUp;
	public Texture2D	pTexture;

	public string			pState = "ready";
	public string			pOldState = "ready";

	public BaddyButterflyScript()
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

	/// <summary>
	/// Expects strings for name, type, anim and the seven pose parts, and an int id. The target
	/// pose starts equal to the read pose, so Move holds still until a new target is set.
	/// </summary>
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

		// The join message appears only for new baddies, and only while GoodyScript.gThis is set.
		if(GoodyScript.gThis != null && nNew == true)
		{
			GoodyScript.Feedback(pName + " has joined ", Color.white, -1);
		
		}
		GetImage();
		
	}

	public override void Talk()
	{
	}

	public override void Move()
	{
		pMUSTime -= Time.deltaTime;
		

		// With gMUSSteps of 10 and a 0.02 s frame, vSpeed is 0.2, so the object closes a fifth of
		// the remaining gap. A frame of 1/gMUSSteps seconds or longer is clamped to 1 and snaps to
		// the target.
		float vSpeed = Time.deltaTime*MUSScript.gMUSSteps;
		if(vSpeed > 1)
		{
			vSpeed = 1;
		}

		pTrans.position		= Vector3.Lerp(pTrans.position, pTarPos, vSpeed);
		pPos = pTrans.position;
		pTrans.localRotation	= Quaternion.Slerp(pTrans.localRotation, pTarRot, vSpeed);
		DoAnimations();
		
		// Each timer counts down only while it is positive, so it can stop slightly below zero.
		if(pUpvoteTimer > 0)
		{
			pUpvoteTimer -= Time.deltaTime;
			

		}
	
		if(pLoveTimer > 0)
		{
			pLoveTimer -= Time.deltaTime;
			

		}
		
		if(pHotForYou > 0)
		{
			pHotForYou -= Time.deltaTime;
			

		}
	}
	

	/// <summary>
	/// Speed, wrap mode and cross-fade are applied again every frame. An empty name, or any name
	/// other than the six listed, leaves the current animation playing.
	/// </summary>
	void DoAnimations()
	{
		if(pAnimName != string.Empty)
		{
		if(pAnimName == "flaprise")
		{
				animation["flaprise"].speed = 8;
				animation["flaprise"].wrapMode = WrapMode.PingPong;
				animation.CrossFade("flaprise");
			
			}
			else if(pAnimName == "flap1")
			{
				animation["flap1"].speed = 8;
				animation["flap1"].wrapMode = WrapMode.PingPong;
				animation.CrossFade("flap1");
			
			}
			else if(pAnimName == "glidedown")
			{
				animation["glidedown"].speed = 6;
				animation["glidedown"].wrapMode = WrapMode.PingPong;
				animation.CrossFade("glidedown");
				
			}
			else if(pAnimName == "idle") 
			{
				animation["idle"].speed = 0.1f;
				animation["idle"].wrapMode = WrapMode.Loop;
				animation.CrossFade("idle");
			
			}
			else if(pAnimName == "walk")
			{
				animation["walk"].speed = 2;
				animation["walk"].wrapMode = WrapMode.PingPong;
				animation.CrossFade("walk");
			
			}
			else if(pAnimName == "paint")
			{
				animation["paint"].speed = 2;
				animation["paint"].wrapMode = WrapMode.ClampForever;
				animation.CrossFade("paint");
			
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
		// Setting the transform as well as the target leaves Move nothing to interpolate.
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

		// A random number from 0 to 9999 is appended, so repeated requests for one name use
		// differing addresses.
		PHP.RequestTexture("http://www.wings-host.example/butterfly/upload/" + pName + ".png?t=" + (UnityEngine.Random.Range(0,10000)), new PHPScript.CallbackTexture(ImageGetReply));
	}

	public void ImageGetReply(WWW nW)
	{
		// On success the texture is applied only when pType is butterfly. On error pTexture is
		// applied whatever the type.
		if(nW.error == null)
		{
			if(nW.texture != null)
			{
				if(this != null)
				{
					if(renderer.material != null)
					{
						if(pType == "butterfly")
						{
							// The renderer gets a clone of its material, and the replaced material
							// is destroyed before the texture is set.
							Material vOld = renderer.material;
							renderer.material = Instantiate(vOld) as Material;
							Destroy(vOld);
							renderer.material.SetTexture("_MainTex", 	nW.texture);
		
							// Only direct children are visited, and only their first material,
							// when its name contains utterfly.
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
						}
						else
						{
							Debug.Log("Image get reply from pillar not bfly :(" + pName);
							
						}
						
					}
					else
					{
						Debug.Log("material null :(" + pName);
						
					}
				}
				else
				{
					Debug.Log("BaddyButterfly has already been deleted, is a caterpillar? :("  + pName);
				}
			}
		}
		else
		{
			if(this!= null)
			{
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
			}
			Debug.Log("baddy image load failed" + pName);
		}
	}


}
