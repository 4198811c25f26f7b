/*
 * Timer-driven decision loop for a frog: Update counts pTimer down from 5 seconds, and once it
 * reaches zero MakeDecision switches on pMode and resets the timer to 3, so decisions follow every
 * 3 seconds. GetJumpVector computes a launch velocity that carries a body under gravity from one
 * point to another in a given time.
 */
using UnityEngine;

public class FrogRBScript : MonoBehaviour {
	
	float pTimer;
	
	public WayPoint[] pPatrolPath;
	WayPoint pLocation = null;
	WayPoint pDestination = null;
	WayPoint pLastSeen = null;
	
	string pMode = "patrol";
	
	// Use this for initialization
	void Start () {
		pTimer = 5;
	}
	
	// Update is called once per frame
	void Update () {
		if (pTimer > 0) {
			pTimer -= Time.deltaTime;
		} else {
			MakeDecision();
		}
	}

	void MakeDecision() {
		switch (pMode) {
			case "patrol":
				break;
			
			case "attack":
				break;
			
			case "bored":
				break;
			
		}
		pTimer = 3;
	}

	Vector3 GetJumpVector(Vector3 origin, Vector3 target, float timeToTarget) {
 
	        // Calculate the jump's launch velocity.
	        Vector3 vDelta = target - origin;
	        Vector3 vDelta_xz = vDelta;
	        vDelta_xz.y = 0;
	 
	        float fDelta_y = vDelta.y;
	        float fDelta_xz = vDelta_xz.magnitude;
	         
	        float fTime = timeToTarget;
	         
	        // Solves dy = vy t - g t^2 / 2 for vy; e.g. dy = 0, t = 1 and g = 9.81 give vy =
	        // 4.905. Horizontal speed is constant at distance / time, and a time of zero divides
	        // by zero.
	        float yVelocity = fDelta_y/fTime+0.5f*Physics.gravity.magnitude*fTime;
	        float xzVelocity = fDelta_xz/fTime;
	         
	        Vector3 result = vDelta_xz.normalized;
	        result *= xzVelocity;
	        result.y = yVelocity;
	 
	        return result;
    }
}
