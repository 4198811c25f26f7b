/*
 * Switches the fog and the orientation of the water surface whenever the main camera crosses this
 * object's height. It also drowns the player: if GoodyScript.gTrans stays below that height for 6
 * seconds, upvotes are zeroed and the player is repositioned. Start must run first to cache the
 * scene's fog, ambient and light values, which are restored when the camera surfaces.
 */
using UnityEngine;

public class SeaScript : MonoBehaviour {

    Transform pCamTrans;

    /// <summary>
    /// Holds the last applied state, so the fog changes only when the camera crosses the surface,
    /// not on every frame.
    /// </summary>
    private bool pUnderwater;
    public static bool gGoodyUnderWater = false;

    private Color pCol;
    private Color pColAmb;
    private Color pColLight;
    private float pFogDensity;

    private Light pLight;
    
    void Start () {
        pCol = RenderSettings.fogColor;
        pFogDensity = RenderSettings.fogDensity;
        pColAmb = RenderSettings.ambientLight;
        pLight = GameObject.Find("Directional light").light;
        pColLight = pLight.color;
        pCamTrans = Camera.main.transform;
    }

    float pTimer = 6;

    void Update () {
        if (pCamTrans.position.y < transform.position.y) {
            if (!pUnderwater) {
                // Turns the surface upside down while the camera is below it.
                transform.rotation = Quaternion.Euler(new Vector3(180, 0, 0));
                // Halves only the red channel; fog density becomes five times the cached value.
                RenderSettings.fogColor = new Color(pCol.r * 0.5f, pCol.g, pCol.b, 1);
                RenderSettings.fogDensity = pFogDensity * 5;
                RenderSettings.fog = true;
                pUnderwater = true;
            }
        }
        else {
            if (pUnderwater) {
                RenderSettings.fogColor = pCol;
                RenderSettings.fogDensity = pFogDensity;
                RenderSettings.ambientLight = pColAmb;
                pLight.color = pColLight;
                RenderSettings.fog = true;
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                pUnderwater = false;
            }
        }
        if (GoodyScript.gTrans != null) {
            if (GoodyScript.gTrans.position.y < transform.position.y) {
                if (!gGoodyUnderWater) {
                    gGoodyUnderWater = true;
                }
                // Darkens toward black and dim grey with weight 1 - pTimer/6, which is 0.5 after 3
                // seconds; lerping from the current value each frame makes the darkening compound.
                if (pTimer > 0) {
                    pTimer -= Time.deltaTime;
                    RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, Color.black, 1 - pTimer / 6);
                    pLight.color = Color.Lerp(pLight.color, new Color(0.1f, 0.1f, 0.1f, 1), 1 - pTimer / 6);
                }
                else {
                    GoodyScript.gUpvotes = 0;
                    GoodyScript.gThis.ReposMe();
                }
            }
            else {
                // The timer is rearmed only when the player actually surfaces, so separate dives
                // do not add up.
                if (gGoodyUnderWater) {
                    pTimer = 6;
                }
                gGoodyUnderWater = false;
            }
        }
    }
}
