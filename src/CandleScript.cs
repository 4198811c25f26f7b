/*
 * Makes a light flicker and bob by adding Perlin noise to its starting intensity and height, and
 * turns its flame plane to match the main camera's yaw.
 */
using UnityEngine;

public class CandleScript : MonoBehaviour
{
    Vector3 pStartPos;
    float pStartIntensity;
    Transform pFlamePlane;
    Transform pCam;
	void Start () 
    {
        pStartPos = transform.position;
        pStartIntensity = light.intensity;
        pFlamePlane = transform.Find("Plane");
        pCam = Camera.main.transform;
	}
	
	void Update () 
    {
        light.intensity = pStartIntensity + Mathf.PerlinNoise(Time.time * 5, 0);
        float pRnd = 0;
        // pRnd is 0, so the sideways jitter is always zero and only the Perlin downward offset
        // varies.
        transform.position = pStartPos + new Vector3(UnityEngine.Random.Range(-pRnd, pRnd), -Mathf.PerlinNoise(Time.time * 4, 0), UnityEngine.Random.Range(-pRnd, pRnd));

        pFlamePlane.rotation = Quaternion.Euler( new Vector3 ( pFlamePlane.rotation.eulerAngles.x, pCam.rotation.eulerAngles.y, pFlamePlane.rotation.eulerAngles.z ) );
	}
}
