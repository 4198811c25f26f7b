/*
 * Keeps this rigidbody dropping from random points: every 20 seconds it moves to a random spot
 * within 1200 of the origin at height 1000, with a random spin.
 */
using UnityEngine;

public class SugarSkullScript : MonoBehaviour {
	
    float pTimer;

    void Start () {
        Repos();
    }

    void Repos () {
        pTimer = 20;
        transform.position = new Vector3(Random.Range(-1200, 1200), 1000, Random.Range(-1200, 1200));
        float t = 1500;
        rigidbody.AddTorque(new Vector3(Random.Range(-t, t), Random.Range(-t, t), Random.Range(-t, t)));
    }

    void Update () {
        // Extra downward force of 10 times the mass, applied once per frame.
        rigidbody.AddForce(-10 * rigidbody.mass * Vector3.up);
        if (pTimer > 0) {
            pTimer -= Time.deltaTime;
        }
        else {
            Repos();
        }
    }
}
