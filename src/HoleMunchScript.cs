/*
 * Removes its object twenty seconds after it starts updating.
 */
using UnityEngine;

public class HoleMunchScript : MonoBehaviour
{
		float pTimer = 20;

		void Update()
		{
				pTimer -= Time.deltaTime;
			
				if (pTimer <= 0)
				{
						Destroy(gameObject);
				}
		}
}
