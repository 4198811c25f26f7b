/*
 * Controls a caterpillar from the keyboard. FixedUpdate keeps the head pressed to and aligned with
 * the surface below, turns and moves it from the input axes, chomps holes in opaque parts of
 * flowers, and drives a trailing camera. Update lays a trail of breadcrumb positions one segment
 * length apart and places the ten body segments between neighbouring breadcrumbs, adding a small
 * up-and-down wave while crawling.
 */
using UnityEngine;
using System.Collections.Generic;
public class CatepillarNoGoodyScript : MonoBehaviour
{ 
    Transform pHead;
    /// <summary>
    /// Ten segments, spaced 0.25 units apart along the trail.
    /// </summary>
    int pSegCount = 10;
    float pSegDist = 0.25f;
    Vector3 pSurfaceNormal, pMyNormal;
    Transform[] pSegments;
    public GameObject pSegObj;
    Vector3 pOldCamTarPos, pCamUp;
    /// <summary>
    /// Breadcrumb trail, newest first: the head point plus one per segment, which makes 11 entries.
    /// </summary>
    List<Vector3> pSegPosList;

    public GameObject pMunchHole;
    float pChompTime;
    public AudioClip[] pChompSounds;

    float pWavePos;
    public Texture pCoverTex;

    void Start()
    {
        pHead = transform;
        RaycastHit pRaycastHit;
        // Drops the head onto whatever lies up to 1000 units below, placing it one unit above the
        // hit point.
        Physics.Raycast(pHead.position, -Vector3.up, out pRaycastHit, 1000);
        if (pRaycastHit.collider != null)
        {
            pHead.position = pRaycastHit.point + new Vector3(0, 1, 0);
        }
        pMyNormal = pHead.up;

        pSegPosList = new List<Vector3>();
        pSegPosList.Add(pHead.position);
        pSegments = new Transform[pSegCount];
        for (int i = 0; i < pSegCount; i++)
        {
            // Segments start stacked along the head's up axis and are parented to the head.
            GameObject pSeg = (GameObject)Instantiate(pSegObj, pHead.position + pHead.up * (i * pSegDist), Quaternion.identity);
            pSegments[i] = pSeg.transform;
            pSeg.transform.parent = pHead;
        }
        for (int i = 0; i < pSegments.Length; i++)
        {
            pSegPosList.Add(pSegments[i].position);
        }
        
    }

    void Update()
    {
        // A lift of at most half a segment length, 0.125 units, from the absolute sine of the wave
        // phase that FixedUpdate advances while crawling.
        float pWaveHeight = Mathf.Abs(Mathf.Sin(pWavePos * 0.8f) * pSegDist * 0.5f);
        
        float dist = (pHead.position + pHead.up * pWaveHeight - pSegPosList[0]).magnitude;

        // Once the head has moved a full segment length from the newest breadcrumb, the oldest
        // breadcrumb is dropped and a new one is added at the front, so the list length stays
        // fixed. The remainder becomes the progress into the next step, and a chomp is allowed
        // again.
        if (dist >= pSegDist)
        {
            pSegPosList.RemoveAt(pSegPosList.Count - 1);
            pSegPosList.Insert(0, pHead.position + pHead.up * pWaveHeight);
            dist %= pSegDist;
            pChompTime = 1;
        }
        if (dist != 0)
        {
           
            // Each segment sits between breadcrumbs i+1 and i at the fraction dist / 0.25; for
            // example, dist 0.1 puts it 40% of the way along. It also blends between the two
            // neighbouring directions, and the Rotate afterwards applies a fixed offset to the
            // model's orientation.
            pSegments[0].position = Vector3.Lerp(pSegPosList[1], pSegPosList[0], dist / pSegDist);
            pSegments[0].rotation = Quaternion.Slerp(Quaternion.LookRotation(pSegPosList[0] - pSegPosList[1]), Quaternion.LookRotation(pHead.position - pSegPosList[0]), (dist / pSegDist));

            pSegments[0].Rotate(-90, -90, 0);

            for (int i = 1; i < pSegments.Length; i++)
            {
                pSegments[i].position = Vector3.Lerp(pSegPosList[i + 1], pSegPosList[i], dist / pSegDist);
                pSegments[i].rotation = Quaternion.Slerp(Quaternion.LookRotation(pSegPosList[i] - pSegPosList[i + 1]), Quaternion.LookRotation(pSegPosList[i - 1] -pSegPosList[i]),(dist / pSegDist));

                pSegments[i].Rotate(-90, -90, 0);
            }
        }
    }
    void FixedUpdate()
    {
        RaycastHit pRaycastHit;
        Physics.Raycast(pHead.position, -pHead.up, out pRaycastHit, 5);
        if (pRaycastHit.collider != null)
        {
            
            pSurfaceNormal = pRaycastHit.normal;
            // A chomp needs a flower hit, an opaque pixel (alpha above 0.05) under the hit point,
            // and pChompTime set by a new breadcrumb, so there is at most one hole per segment
            // length travelled.
            if ((pRaycastHit.collider.tag == "flower") && (pChompTime > 0.1f))
            {
                Texture2D pTexture = (Texture2D)pRaycastHit.collider.renderer.material.mainTexture;
                Color pCol = pTexture.GetPixel((int)(pRaycastHit.textureCoord.x * pTexture.width), (int)(pRaycastHit.textureCoord.y * pTexture.height));
                if (pCol.a > 0.05f)
                {
                    // The hole is placed 0.1 units off the surface and turned so its down axis
                    // follows the surface normal.
                    Instantiate(pMunchHole, pRaycastHit.point + pRaycastHit.normal * 0.1f, Quaternion.FromToRotation(-Vector3.up,  pRaycastHit.normal));

                    audio.pitch = UnityEngine.Random.Range(0.5f, 2);
                    audio.clip = pChompSounds[UnityEngine.Random.Range(0, pChompSounds.Length)];
                    audio.Play();

                    pChompTime = 0;
                    Debug.Log(Time.time);
                }
            }

        }
        else
        {
            pSurfaceNormal = Vector3.up;
        }
        
        pHead.Rotate(0, Input.GetAxis("Horizontal") * 5, 0);

        rigidbody.AddForce(-30 * rigidbody.mass * pHead.up);

        pMyNormal = Vector3.Lerp(pMyNormal, pSurfaceNormal, 5);

        Vector3 pTargetDir = Vector3.Cross(pHead.right, pMyNormal);

        Quaternion targetRotation = Quaternion.LookRotation(pTargetDir, pMyNormal);
        pHead.rotation = Quaternion.Lerp(pHead.rotation, targetRotation, 0.1f);

        // Only forward input moves the head, by 0.1 units per step at full input, and advances the
        // wave.
        if (Input.GetAxis("Vertical") > 0.1f)
        {
            pHead.Translate(0, 0, Input.GetAxis("Vertical") * 0.1f);

            pWavePos -= 0.2f;
        }
        DoPhysCam();

       
    }


    void DoPhysCam()
    {
        // With the fixed factor 0.1, the camera closes 3% of the gap to its spot 5 units behind
        // and 1.5 units up on each step, and turns 56% of the way toward the head.
        float pDeltaTime = 0.1f;
        if (pHead.up.y > 0.1f)
            pCamUp += (pHead.up - pCamUp) * 0.1f;

        pOldCamTarPos = pHead.position - pHead.forward * 5;
        pOldCamTarPos += pCamUp * 1.5f;

        Camera.main.transform.position += ((pOldCamTarPos - Camera.main.transform.position) * (pDeltaTime * 0.3f));

        Quaternion targetRotation = Quaternion.LookRotation(pHead.position - Camera.main.transform.position);
        Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, targetRotation, pDeltaTime * 
                                                            5.6f);
    }

    void OnGUI()
    {
        // The cover image is 512 pixels square, centred vertically and pushed 10 pixels past the
        // left edge.
        GUI.DrawTexture(new Rect(-10, Screen.height / 2 - 256, 512, 512), pCoverTex);

        GUI.Label(new Rect(10, 10, 300, 200), "Butterfly game tests- Meet the (very) hungry Caterpillar (Alpha 1.0)");
    }
}
