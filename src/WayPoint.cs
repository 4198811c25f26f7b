/*
 * Builds a directed graph of scene waypoints and answers route queries on it. ResetWayPoints
 * gathers every WayPoint into the static gWayPoints, whose index order keys each pNodeWeights
 * table. It then fills each table with shortest path lengths along pAllowed links. ReturnBestMove
 * and GetClosest read these tables, so ResetWayPoints must run again after links or positions
 * change.
 */
using System.Collections.Generic;
using UnityEngine;

public class WayPoint : MonoBehaviour {
	
	public bool pCalculate;
	public bool pScanForConns;
	/// <summary>
	/// Marks an unreached target in pNodeWeights and bounds the GetClosest search.
	/// </summary>
	public static float gMaxDist = 1000000f;


	public static WayPoint[] gWayPoints;
	public WayPoint[] pAllowed;  // points that the waypoint can travel to
	public Vector3 pPos;

	/// <summary>
	/// Entry j is the shortest path length from here to gWayPoints[j]; pDistances[k] is the length
	/// of link pAllowed[k].
	/// </summary>
	public float[] pNodeWeights;  // weight array
	public float[] pDistances;

	// Use this for initialization
	void Start () {
		Renderer tRenderer = (Renderer) GetComponent("MeshRenderer");
		if(tRenderer != null){
		} 
	}

	/// <summary>
	/// Returns the nearest node closer than gMaxDist, or null; if nWay is in gWayPoints, only nodes
	/// with a path to nWay qualify.
	/// </summary>
	public static WayPoint GetClosest(Vector3 nPos, WayPoint nWay = null){
		float tBDist = gMaxDist;
		WayPoint tClosest = null;
		int tMyIndex = GetWayIndex(nWay, gWayPoints);

		foreach (WayPoint tNode in gWayPoints) {
			bool tSoFar = true;
			if(tMyIndex > -1){
				tSoFar = (tNode.pNodeWeights[tMyIndex] < gMaxDist);
			}
			if(tSoFar == true){
				Vector3 tV = tNode.pPos - nPos;
				if(tV.magnitude < tBDist){
					tBDist = tV.magnitude;
					tClosest = tNode;
				}
			}

		}
		return tClosest;
	}
	
	public static WayPoint ReturnBestMove(WayPoint nStart, WayPoint nEnd){
		WayPoint tBest = nStart;
		int tIndex = GetWayIndex(nEnd, gWayPoints);
		float tWeight = gMaxDist * 2f;
		
		if(tIndex == -1){
			Debug.Log("endpoint is null");
		} else if(nStart == null){
			Debug.Log("start is null");
		} else if(nStart == nEnd){
			Debug.Log("endpoint is same");
		} else {
			// Ranks neighbours by the step from nStart plus their own path length to nEnd.
			foreach(WayPoint tNode in nStart.pAllowed){
				if(tNode != null){
					float tWeight1 = (tNode.pPos - nStart.pPos).magnitude + tNode.pNodeWeights[tIndex];
					if(tWeight1 < tWeight){
						tWeight = tWeight1;
						tBest = tNode;
					}
				}
			}
			if(tBest == nStart){
				Debug.Log("points not connected");
			}
		}
		return tBest;
	}

	public static WayPoint ReturnRandomMove(WayPoint nStart){
		WayPoint tBest = nStart;
		if(nStart != null && nStart.pAllowed.Length > 0) {
			// The int overload of Random.Range excludes its upper bound, so any index of pAllowed
			// can come out; with no links nStart stays.
			tBest = nStart.pAllowed[Random.Range(0, nStart.pAllowed.Length)];
		}
		return tBest;
	}
	
	void OnDrawGizmos(){
		GetDistances();
	}

	/// <summary>
	/// A tick on either flag rescans links if asked, then rebuilds every table so it reflects the
	/// new links.
	/// </summary>
	void OnDrawGizmosSelected () {
		Gizmos.color = Color.blue;
		for(int i = 0; i < pAllowed.Length; i += 1){
			if(pAllowed[i] != null){
				Gizmos.DrawLine(pPos, pAllowed[i].pPos);
			}
		}
		if(pCalculate || pScanForConns){
			pCalculate = false;
			if(pScanForConns){
				pScanForConns = false;
				ScanForConnections();
			}
			ResetWayPoints();
		}
		
	}

	/// <summary>
	/// Links this node, one way, to every other waypoint whose straight line from here hits no
	/// collider.
	/// </summary>
	void ScanForConnections(){
		ResetWayPoints();
		pAllowed = new WayPoint[0];
		foreach (WayPoint tNode in gWayPoints) {
			if(tNode != this){
				Vector3 tVDist = tNode.pPos - pPos;
				float tMag = tVDist.magnitude;
				tVDist.Normalize();
				RaycastHit tHit;
				Physics.Raycast(pPos, tVDist, out tHit, tMag);
				if(tHit.collider == null){
					pAllowed = AddAWayPoint(tNode, pAllowed);
				}
			}
		}
	}

	void GetDistances(){
		pPos = transform.position;
		pDistances = new float[pAllowed.Length];
		for(int i = 0; i < pAllowed.Length; i += 1){
			if(pAllowed[i] != null){
				Vector3 tV = pAllowed[i].transform.position - pPos;
				pDistances[i] = tV.magnitude;
			}
		}
	}
	
	/// <summary>
	/// All link lengths are refreshed before any weights, since AddPointWeights walks into other
	/// nodes and reads their pDistances.
	/// </summary>
	public static void ResetWayPoints(){
		gWayPoints = (WayPoint[]) FindObjectsOfType(typeof(WayPoint));
		foreach (WayPoint tNode in gWayPoints) {
			tNode.GetDistances();
		}
		foreach (WayPoint tNode in gWayPoints) {
			tNode.MeasurePointWeights();
		}
	}

	/// <summary>
	/// The own entry is forced to 0 after the walk, because the walk may have stored the length of
	/// a cycle back here.
	/// </summary>
	public void MeasurePointWeights(){
		pNodeWeights = new float[gWayPoints.Length];
		for(int i = 0; i < pNodeWeights.Length; i += 1){
			pNodeWeights[i] = gMaxDist;
		}
		pNodeWeights = AddPointWeights(0f, pNodeWeights);
		int tMyIndex = GetWayIndex(this, gWayPoints);
		pNodeWeights[tMyIndex] = 0f;
	}
	/// <summary>
	/// Depth-first relaxation: nWeight is the path length so far, added and taken back around each
	/// link, and a node is descended only when it lowers an entry. Example: with A→B 3, B→C 4 and
	/// A→C 10, the walk from A gives B 3 and C 7.
	/// </summary>
	public float[] AddPointWeights(float nWeight, float[] nWeights){
		int tQ = 0;
		foreach (WayPoint tNode in pAllowed) {
			if(tNode!=null){
				int tIndex = GetWayIndex(tNode, gWayPoints);
				// tQ also counts null links, which keeps it aligned with pDistances.
				float tDistance = pDistances[tQ];
				nWeight += tDistance;
				if(nWeights[tIndex] > nWeight){
					nWeights[tIndex] = nWeight;
					nWeights = tNode.AddPointWeights(nWeight, nWeights);
				}
				nWeight -= tDistance;
			}
			tQ += 1;
		}
		return nWeights;
	}

	public static int GetWayIndex(WayPoint nWay, WayPoint[] nWayList){
		int tIndex = -1;
		for(int i = 0; i < nWayList.Length; i += 1){
			if(nWayList[i] == nWay){
				tIndex = i;
				break;
			}
		}
		return tIndex;
	}

	public static WayPoint[] AddAWayPoint(WayPoint nWay, WayPoint[] nWayList){
		WayPoint[] tNewWayList = new WayPoint[nWayList.Length + 1];
		nWayList.CopyTo(tNewWayList, 0);
		tNewWayList[nWayList.Length] = nWay;
		return tNewWayList;
	}

	/// <summary>
	/// Returns the input array when nWay is absent.
	/// </summary>
	public static WayPoint[] RemoveAWayPoint(WayPoint nWay, WayPoint[] nWayList){
		if(GetWayIndex(nWay, nWayList) >= 0){
			WayPoint[] tNewWayList = new WayPoint[nWayList.Length - 1];
			int tIndex = 0;
			foreach (WayPoint tNode in nWayList) {
				if(tNode != nWay){
					tNewWayList[tIndex] = tNode;
					tIndex += 1;
				}
			}
			return tNewWayList;
		}
		return nWayList;
	}

	/// <summary>
	/// Adds nWay2 to nWay1's links only, skipping duplicates.
	/// </summary>
	public static void ConnectWayPoint(WayPoint nWay1, WayPoint nWay2){
		if(GetWayIndex(nWay2, nWay1.pAllowed) < 0){
			nWay1.pAllowed = AddAWayPoint(nWay2, nWay1.pAllowed);
		}
	}
	
	public static void DisconnectWayPoint(WayPoint nWay1, WayPoint nWay2){
		nWay1.pAllowed = RemoveAWayPoint(nWay2, nWay1.pAllowed);
	}
}
