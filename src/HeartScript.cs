/*
 * Spins the heart and lifts it, both at 5 a second about its own up axis.
 */
using UnityEngine;

public class HeartScript : MonoBehaviour
{
		float pTimer = 0;

		void Start()
		{

		}
		void Update()
		{
		   transform.Rotate(Vector3.up*Time.deltaTime*5,Space.Self);
		   transform.Translate(Vector3.up*Time.deltaTime*5,Space.Self);
		}
}
