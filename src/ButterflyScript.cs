/*
 * Drives the player butterfly. FixedUpdate wraps the position through GameTile, then probes 5
 * units below to choose between flight physics and surface crawling, and then moves the chase
 * camera through DoPhysCam. Flap sets the upward and forward impulses that the flight branch
 * spends and decays each physics step. DoAnimations picks a clip from the same input flags and the
 * velocity, and stores its name for GoodMUS to broadcast. Move drains nectar from the flower whose
 * trigger the butterfly is inside, which OnTriggerEnter and OnTriggerExit keep current. MakeLove
 * mixes this butterfly's texture with another player's into a new texture and then switches to
 * caterpillar mode.
 */
using UnityEngine;
using System.Collections;

public class ButterflyScript : GoodyScript
{
    /// <summary>
    /// Roll and pitch in radians that flight eases toward their targets, closing 5% of the gap each
    /// physics step.
    /// </summary>
    float bank, tilt;
    float pJump;
    /// <summary>
    /// thrust is a forward force set by Flap and halved on each flying step; turn is set from the
    /// forward or backward flag while flying.
    /// </summary>
    float thrust, turn, pTimer;
    Material pGunMaterial;
    public Material pStealthMaterial;
    public Material[] pUberChargeMaterials;
    public Material[] pTeamMaterials;
    Material[] pNormalMaterials;
    public TrailRenderer pUberTrail1, pUberTrail2;
    /// <summary>
    /// Upward force set by Flap; in flight it is applied and then multiplied by 0.7 each step, so
    /// 1900 becomes 1330, then 931.
    /// </summary>
    float pUpThrust;
    ParticleSystem pBurnParticles;
    float pBurnTime;
    Transform pThrusters;
    float pMaxHeight;
    /// <summary>
    /// Flap animation speed, raised by input, decayed by 0.97 and capped at 8 in DoAnimations.
    /// </summary>
    float pFlapSpeed;
    [HideInInspector]
    public bool pFlying;
    /// <summary>
    /// Name of the clip last chosen by DoAnimations; GoodMUS sends it as "anim".
    /// </summary>
    string pAnimName;

    /// <summary>
    /// pSurfaceNormal is the normal under the butterfly, or world up when flying; pMyNormal is the
    /// up vector that ground alignment steers toward.
    /// </summary>
    Vector3 pSurfaceNormal, pMyNormal;
    /// <summary>
    /// Seconds left of falling through a see-through part of a tree; while it is positive the body
    /// is kinematic and dropped one unit per step.
    /// </summary>
    float pFallThroughAlphaTimer;
    Collider pFallThrough;

    Vector3 pPlayerShadowDelta;
    Transform pShadow;

    float hoverHeight = 40.0f;
    float hoverHeightStrictness = 0.03f;
    float forwardThrust = 10000f;
    float backwardThrust = 5000f;
    float bankAmount = 1.0f;
    float turnSpeed = 8000f;

	/// <summary>
	/// A squared speed of 25 means 5 units per second separates fast and slow linear drag.
	/// </summary>
	float sqrdSpeedThresholdForDrag = 25.0f;
	float superDrag = 0.8f;
	float fastDrag = 0.05f;
	float slowDrag = 0.01f;

	float sqrdAngularSpeedThresholdForDrag = 5.0f;
	float superADrag = 32;
	float fastADrag = 16;
	float slowADrag = 0.1f;

    bool gAimTog;
    /// <summary>
    /// Smoothed camera up vector, which follows the butterfly's up only while it is not tipped past
    /// horizontal.
    /// </summary>
    Vector3 pCamUp = new Vector3(0, 1, 0);
    Vector3 pOldCamTarPos = new Vector3(0, 0, 0);
    /// <summary>
    /// Yaw input accumulator: left or right adds 7 per flying step, and the value decays by 0.97.
    /// </summary>
    Vector3 rot = Vector3.zero;
    
    Vector3 gVelocity;

    /// <summary>
    /// Set once the painting camera has reached its spot above the butterfly; while true the
    /// painting camera stops moving.
    /// </summary>
    bool pReadyToPaint;

    [HideInInspector]
    public float pMaxNectar = 127;
    [HideInInspector]
    public float pNectar;
    [HideInInspector]
    public float pOldNectar;

    [HideInInspector]
    public FlowerScript pFlowerScript;

    public Texture2D pQWETex;

	void Start() 
	{
        // Registers the game mode and this instance in the shared statics that other scripts read.
        GameScript.gModus = "butterfly";
        GoodyScript.gButterfly = this;

        pFlapSpeed = 8;
        animation["flap1"].speed = pFlapSpeed;

        pMyNormal = GoodyScript.gTrans.up;
    }
	
    public override void Move()
    {
        // Does nothing until OnTriggerEnter has stored a flower.
        if (pFlowerScript != null)
        {
            if (pFlowerScript.pNectar > 0)
            {
                // Nectar moves from the flower at a 1:5 rate: the flower loses gFrame while the
                // butterfly gains five times that.
                if (pNectar < pMaxNectar)
                {
                    pFlowerScript.pNectar -= gFrame;
                    pNectar += gFrame * 5;
                    // The palette is rebuilt only when the whole-number part changes, for example
                    // going from 12.8 to 13.1, not on every fractional gain.
                    if ((int)pNectar != (int)pOldNectar)
                    {
                        Paint3D.gThis.SetPalette((int)pNectar);
                        pOldNectar = pNectar;
                    }
                    // Pitch rises from 0.7 when empty to 1.7 when full, so the sound tracks the
                    // fill level.
                    audio.pitch = 0.7f + pNectar / pMaxNectar;
                    if (audio.isPlaying == false)
                    {
                        audio.Play();
                    }
                }
            }
            else
            {
                // An empty flower silences the sound even while the butterfly stays in its
                // trigger.
                if (audio.isPlaying == true)
                {
                    audio.Stop();
                }
            }
        }
    }

    public override void DoAnimations()
    {
        // Holding forward or backward adds 1.1 before the 0.97 decay and the cap at 8. From 8, 9.1
        // × 0.97 = 8.83, which is capped back to 8; once released it falls to 7.76, then 7.53, and
        // so on.
        if ((gFwds)||(gBwds)) pFlapSpeed += 1.1f;
        pFlapSpeed *= 0.97f;
        if (pFlapSpeed > 8) pFlapSpeed = 8;

        if (pFlying == true)
        {
            // Rising or level flight flaps, using the rise clip when backward is held. Falling
            // plays the glide clip unless forward or backward overrides it in the same call.
            if (rigidbody.velocity.y >= 0)
            {
                if (gBwds)
                {
                    animation["flaprise"].speed = pFlapSpeed;
                    animation["flaprise"].wrapMode = WrapMode.PingPong;
                    animation.CrossFade("flaprise");
                    pAnimName = "flaprise";
                }
                else
                {
                    animation["flap1"].speed = pFlapSpeed;
                    animation["flap1"].wrapMode = WrapMode.PingPong;
                    animation.CrossFade("flap1");
                    pAnimName = "flap1";
                }
            }
            else
            {
                animation["glidedown"].speed = 6;
                animation["glidedown"].wrapMode = WrapMode.PingPong;
                animation.CrossFade("glidedown");
                pAnimName = "glidedown";
                // The later CrossFade replaces the glide fade, so the name sent to other players
                // is the flap clip.
                if (gFwds)
                {
                    animation["flap1"].speed = pFlapSpeed;
                    animation["flap1"].wrapMode = WrapMode.PingPong;
                    animation.CrossFade("flap1");
                    pAnimName = "flap1";
                }
                else
                    if (gBwds)
                    {
                        animation["flaprise"].speed = pFlapSpeed;
                        animation["flaprise"].wrapMode = WrapMode.PingPong;
                        animation.CrossFade("flaprise");
                        pAnimName = "flaprise";
                    }

            }

        }
        else
            if (Paint3D.gPainting == false)
            {
                if (gBwds)
                {
                    animation["flaprise"].speed = pFlapSpeed;
                    animation["flaprise"].wrapMode = WrapMode.PingPong;
                    animation.CrossFade("flaprise");
                    pAnimName = "flaprise";
                }
                else if (rigidbody.velocity.sqrMagnitude < 0.01f)
                    {
                        animation["idle"].speed = 0.1f;
                        animation["idle"].wrapMode = WrapMode.Loop;
                        animation.CrossFade("idle");
                        pAnimName = "idle";
                    }

                    else
                    {
                        // Walk speed is 0.2 × the body speed, capped at 2, so moving at 5 units
                        // per second plays the clip at 1.
                        animation["walk"].speed = Mathf.Clamp(rigidbody.velocity.magnitude * 0.2f, 0, 2);
                        animation["walk"].wrapMode = WrapMode.PingPong;
                        animation.CrossFade("walk");
                        pAnimName = "walk";
                    }


            }
            else
            {
                animation["paint"].speed = 2.0f;
                animation["paint"].wrapMode = WrapMode.ClampForever;
                animation.CrossFade("paint");
                pAnimName = "paint";
            }
	}


	void FixedUpdate () 
	{
        if (Paint3D.gPainting == false)
        {

            Vector3 pOldPos = gTrans.position;
            // GameTile.Tile may move the position to wrap the world. When it does, the camera is
            // shifted by the same amount so the view does not jump, and the new pose is sent as a
            // teleport.
            gTrans.position = GameTile.Tile(gTrans.position);

            if (pOldPos != gTrans.position)
            {
                Vector3 pDelta = (gTrans.position - pOldPos);
                gCamObj.transform.position += pDelta;
                MUSScript.SendTeleport(gTrans.position, gTrans.rotation);
            }

            if (gFwds)
            {
                if (rigidbody.velocity.sqrMagnitude > sqrdSpeedThresholdForDrag)
                {
                    rigidbody.drag = fastDrag;
                }
                else
                {
                    rigidbody.drag = slowDrag;

                }
            }
            else
            {
                rigidbody.drag = superDrag;
            }
            if (Mathf.Abs(turn) > 0.01f)
            {
                if (rigidbody.angularVelocity.sqrMagnitude > sqrdAngularSpeedThresholdForDrag)
                {
                    rigidbody.angularDrag = fastADrag;
                }
                else
                {
                    rigidbody.angularDrag = slowADrag;

                }
            }
            else
            {
                rigidbody.angularDrag = superADrag;
            }


            rigidbody.drag = superDrag;
            rigidbody.angularDrag = 5f;

            RaycastHit pRaycastHit;
            // A 5-unit probe along the butterfly's own down axis decides between the ground branch
            // and the flight branch.
            Physics.Raycast(gTrans.position, -gTrans.up, out pRaycastHit, 5);
            if (pRaycastHit.collider != null)
            {
                pFlying = false;
                pSurfaceNormal = pRaycastHit.normal;
                if (pRaycastHit.collider.tag == "Tree")
                {
                    // On a tree, the texture pixel under the hit point is read. If it is nearly
                    // transparent (alpha below 0.05), the body is made kinematic and a two-second
                    // fall-through starts.
                    Texture2D pTexture = (Texture2D)pRaycastHit.collider.renderer.material.mainTexture;
                    Color pCol = pTexture.GetPixel((int)(pRaycastHit.textureCoord.x * pTexture.width), (int)(pRaycastHit.textureCoord.y * pTexture.height));
                    if (pCol.a < 0.05f)
                    {
                        rigidbody.isKinematic = true;

                        pFallThroughAlphaTimer = 2;
                        pFallThrough = pRaycastHit.collider;
                    }
                }

            }
            else
            {
                pFlying = true;
                pSurfaceNormal = Vector3.up;
            }

            if (pFallThroughAlphaTimer > 0)
            {
                // The timer falls by gFrame each step while the butterfly drops one world unit;
                // once it is below 0.1, physics takes over again.
                pFallThroughAlphaTimer -= gFrame;
                gTrans.position -= new Vector3(0, 1, 0);
                if (pFallThroughAlphaTimer < 0.1f)
                {
                    rigidbody.isKinematic = false;
                    pFallThroughAlphaTimer = 0;
                }

            }
            if (pFlying == true)
            {

                // The bank target follows the yaw rate. The tilt target is +1, -1 or 0 depending
                // on input. Each is passed through GameScript.ClampAngle with the limits shown.
                float pBananaBending = GameScript.ClampAngle(rigidbody.angularVelocity.y * bankAmount, -1.0f, 1.0f);
                float pWaveBending = GameScript.ClampAngle(0 * bankAmount, -0.6f, 0.3f);

                if (gFwds)
                {
                    pWaveBending = GameScript.ClampAngle(1 * bankAmount, -0.6f, 0.3f);
                }
                else
                    if (gBwds)
                    {
                        pWaveBending = GameScript.ClampAngle(-1 * bankAmount, -0.6f, 0.3f);
                    }

                bank = Mathf.Lerp(bank, pBananaBending, 0.05f);
                tilt = Mathf.Lerp(tilt, pWaveBending, 0.05f);

                // Only the yaw of the current rotation is kept. Pitch and roll are rebuilt from
                // tilt and bank in radians, then converted back to degrees.
                Vector3 pEul = gTrans.rotation.eulerAngles;
                pEul *= Mathf.Deg2Rad;

                pEul.x = 0;
                pEul.z = 0;

                pEul += new Vector3(0, 0, -1) * bank;
                pEul += new Vector3(1, 0, 0) * tilt;

                pEul *= Mathf.Rad2Deg;

                gTrans.rotation = Quaternion.Euler(pEul);

                turn = 0;
                if (gFwds)
                {
                    turn = 1f * turnSpeed;
                }
                else
                    if (gBwds)
                    {
                        turn = -1f* turnSpeed;
                    }
                    // Left and right nudge rot.y by 7 each step and it decays by 0.97, so holding
                    // left settles near -226, where r = 0.97 × (r - 7).
                    if (gLeft)
                    {
                        rot.y -= 7;
                    }
                    else
                        if (gRight)
                        {
                            rot.y += 7;
                        }
                rot.y *= 0.97f;

                {
                    if (gFwds)
                    {
                        // With forward held, yaw torque scales with the decaying pUpThrust, and a
                        // constant push of 400 is added along the heading.
                        rigidbody.AddTorque(rigidbody.transform.up * rot.y * pUpThrust * 0.006f);

                        // Crossing the transform's right axis with world up gives a level forward
                        // direction even while banked.
                        rigidbody.AddForce(Vector3.Cross(gTrans.right, new Vector3(0, 1, 0)).normalized * 400);
                    }
                    else
                    {
                        rigidbody.AddTorque(rigidbody.transform.up * rot.y * 3);

                    }

                }
                // Flap's impulse is spread over several steps by halving: 2000, then 1000, then
                // 500, and so on.
                rigidbody.AddForce(Vector3.Cross(gTrans.right, new Vector3(0, 1, 0)).normalized * thrust);

                rigidbody.AddForce(new Vector3(0, 1, 0) * pUpThrust);
                pUpThrust *= 0.7f;

                thrust *= 0.5f;

                gVelocity = rigidbody.velocity;

                // An extra downward pull of 30 per unit of mass makes flight sink unless flaps
                // push back.
                rigidbody.AddForce(-30 * rigidbody.mass * Vector3.up);

                // The velocity is turned into local space, only its sideways part is kept and
                // scaled by -50, and the result is turned back to world space. Sideways sliding is
                // damped while forward and vertical motion are left alone.
                rigidbody.AddForce(gTrans.TransformDirection(-Vector3.Scale(gTrans.InverseTransformDirection(rigidbody.velocity), new Vector3(50, 0, 0))) * 1f);

            }
            else
            {
                if (gLeft)
                {
                    // On the ground, yaw is applied directly at 1.2 degrees per physics step.
                    gTrans.Rotate(0, -1.2f, 0);
                }
                else
                    if (gRight)
                    {
                        gTrans.Rotate(0, 1.2f, 0);
                    }

                // Pulling along the body's own down axis keeps it pressed to walls and slopes as
                // well as floors.
                rigidbody.AddForce(-30 * rigidbody.mass * gTrans.up);

                // Vector3.Lerp clamps its factor to 1, so pMyNormal takes the surface normal
                // outright.
                pMyNormal = Vector3.Lerp(pMyNormal, pSurfaceNormal, 5);

                // Crossing the right axis with the surface normal gives a forward direction along
                // the surface; the rotation then moves 10% toward it each step.
                Vector3 pTargetDir = Vector3.Cross(gTrans.right, pMyNormal);

                Quaternion targetRotation = Quaternion.LookRotation(pTargetDir, pMyNormal);
                gTrans.rotation = Quaternion.Lerp(gTrans.rotation, targetRotation, 0.1f);

                if (gFwds)
                {
                    gTrans.Translate(0, 0, 0.2f);
                }
                else
                    if (gBwds)
                    {
                        rigidbody.AddRelativeForce(new Vector3(0, 1, 0) * 2 * pUpThrust);
                    }

                // While any thrust remains, the ground upward force is 1.3. Otherwise it drops by
                // 0.8 per step until it is no longer above 0.2.
                if (thrust != 0)
                {
                    pUpThrust = 1.3f;
                }
                else
                    if (pUpThrust > 0.2f) pUpThrust -= 0.8f;
            }
        }
        // The camera is updated on every physics step, including while painting.
        DoPhysCam();
	}

    /// <summary>
    /// One flap: backward gives a strong lift only, forward gives a smaller lift plus forward
    /// thrust, and with neither held it does nothing.
    /// </summary>
    public void Flap()
    {
        if (gBwds)
        {
            pUpThrust = 3000;
        }
        else
            if (gFwds)
            {
                pUpThrust = 1900;
                thrust = 2000;
            }
    }
	void LateUpdate()
	{
	}

    void DoPhysCam()
    {
        // This is called from FixedUpdate, where Unity reports the fixed step as Time.deltaTime.
        float pDeltaTime = Time.deltaTime;
        if (Paint3D.gPainting == false)
        {
	
        if (gTrans.up.y > 0.1f)
            pCamUp += (gTrans.up - pCamUp) * pDeltaTime;

        // The camera target is 20 units behind along the butterfly's forward and 7 along the
        // smoothed up; the camera closes 3 × deltaTime of the gap on each call.
        pOldCamTarPos = gTrans.position - gTrans.forward * 20;
        pOldCamTarPos += pCamUp * 7;

            gCamObj.transform.position += ((pOldCamTarPos - gCamObj.transform.position) * (pDeltaTime * 3));

        Quaternion targetRotation = Quaternion.LookRotation(gTrans.position - gCamObj.transform.position);
        gCamObj.transform.rotation = Quaternion.Slerp(gCamObj.transform.rotation, targetRotation, pDeltaTime * 2.6f);
        
        
        // Leaving paint mode clears the flag so the next painting session moves the camera again.
        pReadyToPaint = false;
        }
        else
        {
            if(pReadyToPaint == false)
            {
                if (gTrans.up.y > 0.1f)
                    pCamUp += (gTrans.up - pCamUp) * pDeltaTime;

                // For painting, the camera heads to a point 12 units above the butterfly along its
                // up and turns to look down at it.
                pOldCamTarPos = gTrans.position + gTrans.up * 12;

                gCamObj.transform.position += ((pOldCamTarPos - gCamObj.transform.position) * (pDeltaTime * 3));

                gCamObj.transform.rotation = Quaternion.Slerp(gCamObj.transform.rotation, gTrans.rotation * Quaternion.Euler(90, 0, 0), pDeltaTime * 2.6f);


                // Within 0.1 units of that spot, the camera is frozen by setting pReadyToPaint.
                if (Vector3.Distance(gCamObj.transform.position, gTrans.position + gTrans.up * 12) < 0.1f)
                {
                    pReadyToPaint = true;
                }
            }
        }
    }
    void OnTriggerEnter(Collider nColl)
    {
        if (nColl.gameObject.tag == "nectar")
        {
            // The flower script is taken from the trigger's parent object, so nectar triggers must
            // be children of a flower.
            pFlowerScript = nColl.gameObject.transform.parent.GetComponent<FlowerScript>();

        }
    }

    void OnTriggerExit(Collider other)
    {
        // Any trigger exit clears the flower, whatever tag that trigger has.
        pFlowerScript = null;
        if (audio.isPlaying == true)
        {
            audio.Stop();
        }
    }

    public override void MakeLove(int nID)
    {
		GameScript.gThis.pMyTexture = (Texture2D)renderer.material.GetTexture("_MainTex");
		GameScript.gThis.pMyTexture.Apply ();
		// The partner is looked up by id, and its main texture supplies the second colour for each
		// pixel.
		BaddyScript pBaddy = BaddyScript.FindBaddy(nID);
		
		GameScript.gThis.pTheirTexture = (Texture2D)pBaddy.renderer.material.GetTexture("_MainTex");
		
		GameScript.gThis.pMyFinaltexture = new Texture2D(GameScript.gThis.pMyTexture.width, GameScript.gThis.pMyTexture.height, TextureFormat.ARGB32, true);

		GameScript.gThis.pMyFinaltexture.Apply ();

		Color[] gMyFinalPixels;
		Color[] gMyPixels = GameScript.gThis.pMyTexture.GetPixels();
		
		Color[] gTheirPixels = GameScript.gThis.pTheirTexture.GetPixels();
		
		gMyFinalPixels = new Color[gMyPixels.Length];
	
        // "blend" appears twice, so Random.Range over six entries (upper bound exclusive) picks
        // blend or additive a third of the time each, and subtractive or multiply a sixth of the
        // time each.
        string[] pTextureModes = {"blend",  "blend", "additive", "additive", "subtractive", "multiply"};
        
		string nMode = pTextureModes[UnityEngine.Random.Range(0, pTextureModes.Length)];
		int i = 0;
		// The partner's pixel array is read at the same index, so their texture must have at least
		// as many pixels as this one.
		while (i < gMyPixels.Length)
		{
            switch (nMode)
			{
			    case "blend":
                    gMyFinalPixels[i] = Color.Lerp(gMyPixels[i], gTheirPixels[i], 0.5f);
                    break;
			    case "additive":
                    // Color operators work per channel, alpha included; for example, adding 0.6
                    // and 0.7 gives 1.3 in that channel.
                    gMyFinalPixels[i] = gMyPixels[i] + gTheirPixels[i];
                    break;
			    case "subtractive":
                    gMyFinalPixels[i] = gMyPixels[i] - gTheirPixels[i];
				    break;
                case "multiply":
                    gMyFinalPixels[i] = gMyPixels[i] * gTheirPixels[i];
                    break;
			};
			
			i++;
		}
		
		GameScript.gThis.pMyFinaltexture.SetPixels(gMyFinalPixels);
		GameScript.gThis.pMyFinaltexture.Apply ();
		Debug.Log("MODE: " + nMode);
        // After mixing, play switches to caterpillar mode.
        GoodyScript.ChangeModus("caterpillar");
    }

    public override void GoodMUS()
	{
		// This is a countdown by gFrame. Each time it passes zero it is reset to 1/gMUSSteps and
		// one state update is sent, so updates go out gMUSSteps times per unit of gFrame time.
		GoodyScript.pMUSTime -= gFrame;
		if (GoodyScript.pMUSTime < 0) 
		{
			GoodyScript.pMUSTime = 1f / MUSScript.gMUSSteps;
			Hashtable pHash = new Hashtable ();
			pHash = MUSScript.VecToHash (pHash, gTrans.position, "pos");
			pHash = MUSScript.QuatToHash (pHash, gTrans.localRotation, "rot");

			// Age and upvotes are sent as strings through MUSScript.IntToString; the anim name and
			// mode let others show the same clip and creature.
			pHash.Add ("name", GameScript.GetName ());
			pHash.Add ("age", MUSScript.IntToString (GoodyScript.gTime));
			pHash.Add ("upv", MUSScript.IntToString (gUpvotes));
			pHash.Add ("anim", pAnimName);
			pHash.Add("type", GameScript.gModus);
			MUSScript.SubmitWhere (pHash);
		}
	}
}
