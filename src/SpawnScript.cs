/*
 * Shows an 80-unit sphere and a 120-unit forward line when selected.
 */
using UnityEngine;

public class SpawnScript : MonoBehaviour {

    void OnDrawGizmosSelected () {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, 80);
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * 120);
    }
}
