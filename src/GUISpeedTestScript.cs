/*
 * Counts Update, FixedUpdate and OnGUI calls separately and shows all three totals on screen, so
 * their call rates can be compared.
 */
using UnityEngine;

public class GUISpeedTestScript : MonoBehaviour {

	int pTestGUI;
	int pTest;
	int pTestFixed;


	// Update is called once per frame
	void Update (){
		
		pTest++;
		
	}
	
	void FixedUpdate (){
		
		pTestFixed++;
		
	}
	
	
	void OnGUI (){	
	
	 	pTestGUI++;
		GUI.Label( new Rect(10, 10, 200, 30), "Update:"+pTest );
		GUI.Label( new Rect(10, 40, 200, 30), "GUI:"+pTestGUI ); 
		GUI.Label( new Rect(10, 70, 200, 30), "FixedUpdate:"+pTestFixed ); 
		
	}

}
