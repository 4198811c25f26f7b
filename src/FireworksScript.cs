/*
 * Plays the tinkle clip at this object's position when it spawns.
 */
using UnityEngine;

public class FireworksScript : MonoBehaviour {

	public AudioClip pTinkles;
	
	void Start () {
		GameScript.PlaySoundSimple (pTinkles, transform, false);
	}
}
