/*
 * Forwards a camera's pre-cull and post-render callbacks to the CharacterShadow on its parent,
 * looked up on every call.
 */
using UnityEngine;

[AddComponentMenu("")]
public class CharacterShadowHelper : MonoBehaviour {

	void OnPreCull () {
		CharacterShadow vShadow = (CharacterShadow)transform.parent.GetComponent(typeof(CharacterShadow));
		vShadow.OnPreCull();
	}

	void OnPostRender () {
		CharacterShadow vShadow = (CharacterShadow)transform.parent.GetComponent(typeof(CharacterShadow));
		vShadow.OnPostRender();
	}
}
