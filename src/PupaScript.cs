using System.Collections;
using UnityEngine;

public class PupaScript : GoodyScript {

    Vector3 pOldCamTarPos;
    Vector3 pCamUp;
    Transform pUpa;

    //And the duration of this stage in seconds
    float pTimer = 20;

    //The pupa mode is being reset
    void Start () {
        GameScript.gModus = "pupa";
        pUpa = transform;
        RaycastHit hit;
        Physics.Raycast(pUpa.position, -Vector3.up, out hit, 1000);
        if (hit.collider != null)
        {
            // On a flower the pupa sits exactly on the hit point; anywhere else it is lifted 5
            // units.
            if (hit.collider.tag == "flower") {
                transform.position = hit.point;
            }
            else {
                transform.position = hit.point + new Vector3(0, 5, 0); //The starting height
            }
        }
        renderer.material.SetTexture("_MainTex", GameScript.gThis.pMyTexture);
    }

    //This stage is over as soon as its countdown is over then the program switches to its next stage
    public override void Move () {
        if (pTimer > 0) {
            pTimer -= Time.deltaTime;
        }
        else {
            ChangeModus("butterfly");
        }
    }

    //physics camera code
    void FixedUpdate () {
        DoPhysCam();
    }

    //physics camera function
    void DoPhysCam () {
        float f = 0.1f;
        // The camera up vector only follows while the pupa is not upside down or on its side,
        // avoiding a flip.
        if (pUpa.up.y > 0.1f) {
            pCamUp += (pUpa.up - pCamUp) * 0.1f;
        }
        // Target point is 10 units behind and 3 along the smoothed up vector.
        pOldCamTarPos = pUpa.position - pUpa.forward * 10;
        pOldCamTarPos += pCamUp * 3;
        // Moves 3% of the remaining gap per physics step, and turns with a 0.56 slerp factor.
        Camera.main.transform.position += (pOldCamTarPos - Camera.main.transform.position) * (f * 0.3f);
        Quaternion tarCamRot = Quaternion.LookRotation(pUpa.position - Camera.main.transform.position);
        Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, tarCamRot, f * 5.6f);
    }

    //sends the info to MUS
    public override void GoodMUS () {
        GoodyScript.pMUSTime -= GoodyScript.gFrame;
        if (GoodyScript.pMUSTime < 0) {
            // Resets so updates go out gMUSSteps times per second.
            GoodyScript.pMUSTime = 1f / MUSScript.gMUSSteps;
            Hashtable lData = new Hashtable();
            lData = MUSScript.VecToHash(lData, GoodyScript.gTrans.position, "pos");
            lData = MUSScript.QuatToHash(lData, GoodyScript.gTrans.localRotation, "rot");
            lData.Add("name", GameScript.GetName());
            lData.Add("age", MUSScript.IntToString(GoodyScript.gTime));
            lData.Add("upv", MUSScript.IntToString(GoodyScript.gUpvotes));
            MUSScript.SubmitWhere(lData);
        }
    }
}
