/*
 * Checks the hosting page and game time: Start opens a games page in the browser unless the page
 * URL contains one domain or the game runs in the Windows editor, in test mode or on Android.
 * Every 5 seconds, CheckCheat compares elapsed game time with elapsed wall-clock time.
 */
using UnityEngine;
using System;

public class CheatScript : MonoBehaviour {
	
	public static bool gTest = false;
	private long pMachineTime;
	private float pLocalTime;

	void Start () {
		Application.runInBackground = gTest;
		string domain = Application.absoluteURL;
		if (FrontMenuScript.ContainsString(domain, "arcade-portal.example")) {
		} else if (Application.platform != RuntimePlatform.WindowsEditor
				&& !CheatScript.gTest && !GameScript.gAndroid) {
			Application.OpenURL("http://www.arcade-portal.example/games.php");
		}
		pMachineTime = DateTime.Now.Ticks;
		pLocalTime = Time.time;
		InvokeRepeating("CheckCheat", 0.01f, 5.00f);
	}

	void CheckCheat () {
		// Ticks are 100 ns, so dividing by 10000 gives milliseconds. If game time outruns wall
		// time by more than 40%, e.g. over 7000 ms of game time against 5000 ms of wall time, the
		// page opens.
		float mt = (DateTime.Now.Ticks - pMachineTime) / 10000;
		float lt = (Time.time - pLocalTime) * 1000;
		if (lt > mt * 1.4f) {
			Application.OpenURL("http://www.arcade-portal.example/games.php");
		}
		pLocalTime = Time.time;
		pMachineTime = DateTime.Now.Ticks;
	}

	void OnApplicationPause () {
		if (!CheatScript.gTest) {
			if (GoodyScript.gThis != null) {
				GoodyScript.Die();
			}
			Application.LoadLevel("titles");
		}
	}
}
