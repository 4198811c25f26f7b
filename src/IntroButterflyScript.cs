/*
 * Plays each intro butterfly's idle animation at a random speed.
 */
using UnityEngine;

public class IntroButterflyScript : MonoBehaviour
{
		void Start()
		{
				animation["idle"].speed = Random.Range(0.1f,2.0f);
		}
}
