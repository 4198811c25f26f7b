// Stand-in of the Standard Assets' CharacterShadow renderer, which the game's files do not hold:
// it only counts the camera callbacks that CharacterShadowHelper forwards to it.
using UnityEngine;

public class CharacterShadow : MonoBehaviour {
	public int pPreCulls;
	public int pPostRenders;

	public void OnPreCull () {
		pPreCulls++;
	}

	public void OnPostRender () {
		pPostRenders++;
	}
}
