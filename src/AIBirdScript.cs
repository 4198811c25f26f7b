using UnityEngine;
		
/// <summary>
/// Start and Update are empty, so attaching it changes nothing.
/// </summary>
public class AIBirdScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
