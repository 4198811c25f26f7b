/*
 * Gives each flower random nectar and foliage values at 60 to 100 percent of the first table
 * entry, which is between 6 and 10 with these arrays.
 */
using UnityEngine;

public class FlowerScript : MonoBehaviour {

	public float pNectar;
	public float pFoliage;
	
	string[] pNames = new string[] { "Aster Frikartii Monch", "mgun", "bgun" };
	int[] pNectars = new int[] { 10, 80, 20 };
	int[] pFoliages = new int[] { 10, 80, 20 };
	
	// Use this for initialization
	void Start () {
		pNectar = Random.Range(0.6f, 1) * pNectars[0];
		pFoliage = Random.Range(0.6f, 1) * pFoliages[0];
	}
}
