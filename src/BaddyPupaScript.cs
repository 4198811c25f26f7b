/*
 * Shows one remote creature that glides toward positions and rotations sent in data tables, plays
 * a named animation, and skins itself with an image fetched over the web. InitBaddy sets the
 * current and target pose from the table and requests the image. Move, which the base Update calls
 * each frame, eases the transform toward the targets and drives the animation from pAnimName.
 * StateChange requests the image again and spawns a firework. ImageGetReply puts the downloaded
 * texture, or pTexture on error, on a copied material and on matching child materials.
 */
using UnityEngine;
using System.Collections;

public class BaddyPupaScript : BaddyScript
{
    
    public Texture2D pTexture;
    public string pState="ready";
    public string pOldState="ready";
    
    public override void ChildAwake ()
    {
    }
    
    
    IEnumerator HasReallyLoaded()
    {
        yield return new WaitForEndOfFrame();
    }
    public void UpdpateInfo(Hashtable nData)
    {
    }
    
    public void MUSChat(string nState)
    {
    }
    
    
    public override void InitBaddy(Hashtable nData, bool nNew)
    {
        
        
        // Every value is cast straight from the table, so each key must hold a string, except
        // "id", which must hold a boxed int, or the cast throws.
        this.pName = (string)nData["name"];
        this.pPos = MUSScript.StringToVector3((string)nData["posx"], (string)nData["posy"], (string)nData["posz"]);
        this.pRot = MUSScript.StringToQuat((string)nData["rotx"], (string)nData["roty"], (string)nData["rotz"], (string)nData["rotw"]);
        // Target and current pose start equal, so Move does not glide from the origin.
        this.pTarPos = pPos;
        this.pTarRot = pRot;
        // With gMUSSteps 10 this is 0.1 seconds.
        this.pFullTime = 1.0f / MUSScript.gMUSSteps;
        
        this.pID = (int)nData["id"];
        // A missing "anim" key reads as null and keeps the previous animation.
        if ((string)nData["anim"] != null && (string)nData["anim"] != pAnimName)
        {
            pAnimName = (string)nData["anim"];
        }

        pTrans.position = pPos;
        
        
        // Only new arrivals are announced, and only once GoodyScript.gThis exists.
        if (GoodyScript.gThis != null && nNew) {
            GoodyScript.Feedback(pName + " has entered ", Color.white, -1);
        }
        GetImage();
    }
    
    
    
    
    public override void Talk()
    {
    }
    
    
    
    public override void Move()
    {
        
        // Counts down between server updates; the base Update removes this object once it drops
        // below -5, and NewStuff resets it.
        pMUSTime -= Time.deltaTime;
        
        // At 0.02 s per frame and gMUSSteps 10 the factor is 0.2, so each frame closes 20% of the
        // remaining gap; a frame long enough to exceed 1 snaps straight onto the target.
        float vSpeed = Time.deltaTime * MUSScript.gMUSSteps;
        if (vSpeed >1f) vSpeed = 1f;
        pTrans.position = Vector3.Lerp(pTrans.position, pTarPos, vSpeed);
        pPos = pTrans.position;
        
        
        pTrans.localRotation = Quaternion.Slerp(pTrans.localRotation, pTarRot, vSpeed);
        DoAnimations();

        if (pUpvoteTimer > 0)
        {
            pUpvoteTimer -= Time.deltaTime;
        };

    }
    /// <summary>
    /// Runs every frame and restarts the cross-fade each time; a null or unlisted name plays
    /// nothing new.
    /// </summary>
    void DoAnimations()
    {

        if (pAnimName != string.Empty)
        {
            if (pAnimName == "flaprise")
            {
                animation["flaprise"].speed = 8.0f;
                animation["flaprise"].wrapMode = WrapMode.Loop;
                animation.CrossFade("flaprise");
            }
            else if (pAnimName == "flap1")
            {
                animation["flap1"].speed = 8.0f;
                animation["flap1"].wrapMode = WrapMode.Loop;
                animation.CrossFade("flap1");
            }
            else if (pAnimName == "glidedown")
            {
                animation["glidedown"].speed = 6.0f;
                animation["glidedown"].wrapMode = WrapMode.Loop;
                animation.CrossFade("glidedown");
            }
            else if (pAnimName == "idle")
            {
                // Idle runs slowly and ping-pongs back and forth, while paint below holds on its
                // last frame.
                animation["idle"].speed = 0.1f;
                animation["idle"].wrapMode = WrapMode.PingPong;
                animation.CrossFade("idle");
            }
            else if (pAnimName == "walk")
            {
                animation["walk"].speed = 2.0f;
                animation["walk"].wrapMode = WrapMode.Loop;
                animation.CrossFade("walk");
            }
            else if (pAnimName == "paint")
            {
                animation["paint"].speed = 2.0f;
                animation["paint"].wrapMode = WrapMode.ClampForever;
                animation.CrossFade("paint");
            }
        }
    }
    
    public void Flap()
    {
    }
    
    public override void Teleport(Vector3 nPos, Quaternion nRot)
    {
        // Setting the targets as well as the transform leaves Move nothing to ease, so the jump is
        // not undone.
        pTarPos = nPos;
        pTarRot = nRot;
        gameObject.transform.position = pTarPos;
        gameObject.transform.rotation = pTarRot;
    }
    
    public override void StateChange(string nState)
    {
        // nState is not read; any state change refreshes the image and clears the upvote timer.
        GetImage();
        pUpvoteTimer = 0;
        Instantiate(GameScript.gFireworkPrefab, transform.position, Quaternion.identity);
    }
    public override void ReposMe()
    {
    }
    
    void GetImage()
    {
        // The random query value from 0 to 9999 makes repeated requests differ, so a cached copy
        // is less likely to come back.
        PHP.RequestTexture("http://www.butterfly-images.example/butterfly/upload/" + pName + ".png?t=" + Random.Range(0, 10000), ImageGetReply);
    }
    public void ImageGetReply(WWW nW)
    {
        // Unity's overloaded equality is true here when the object was destroyed before the reply
        // arrived.
        if (this == null) return;
        if (nW.error == null)
        {
            if (nW.texture != null)
            {
                // Clones the current material and destroys the old one, so the new texture lands
                // on this renderer's own copy.
                Material vOld = renderer.material;
                renderer.material = Instantiate(vOld) as Material;
                Destroy(vOld);
                renderer.material.SetTexture("_MainTex", nW.texture);
                
                // Hackish fix for cocoon
                foreach (Transform vChild in transform)
                {
                    // Only the first material of each child is checked, by a substring of its
                    // name.
                    if (vChild.renderer != null && vChild.renderer.materials[0].name.Contains("utterfly"))
                    {
                        vChild.renderer.materials[0].SetTexture("_MainTex", nW.texture);
                    }
                }
                
                Debug.Log("baddy image loaded " + pName);
            }
        }
        else
        {
            
            // On error the inspector-set pTexture is the fallback; a reply with no error and no
            // texture changes nothing.
            Material vOld = renderer.material;
            renderer.material = Instantiate(vOld) as Material;
            Destroy(vOld);
            renderer.material.SetTexture("_MainTex", pTexture);
            // Hackish fix for cocoon
            foreach (Transform vChild in transform)
            {
                if (vChild.renderer != null && vChild.renderer.materials[0].name.Contains("utterfly"))
                {
                    vChild.renderer.materials[0].SetTexture("_MainTex", pTexture);
                }
            }
            
            Debug.Log("baddy image load failed" + pName);
        }
    }

}
