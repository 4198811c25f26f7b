/*
 * Replaces the solid trees near the player with prefab instances and writes the other trees back
 * into the terrain's tree array. Start caches the trees and splits them with GameTile.IsSolidTree,
 * judged at each tree's world position. It then files every tree into a 32 by 32 grid of cells.
 * Once Update has a player transform, it calls TreeLOD every third frame. FindTreesAt and TreeCell
 * form a per-cell path that shares pCell and pCellModels, and OnApplicationQuit restores the array
 * captured in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Swaps the solid trees near the player for prefab models and leaves the rest as terrain trees.
/// OnApplicationQuit puts the original tree array back.
/// </summary>
public class MagicTerrain : MonoBehaviour {

	private TreeInstance[] pTreeInstances;
	private Terrain pTerrain;
	private TerrainData pTerrainData;
	
	private int pTreeCount;
	
	private const int RES = 32;
	
	public static MagicTerrain gMagicTerrain;
	
	public GameObject[] pReplacements;
	private Transform pPlayer;
	
	/// <summary>
	/// Holds one prefab instance per solid tree, indexed like pSolidTrees. It is sized to the full
	/// tree count in Start, so every solid index fits.
	/// </summary>
	private GameObject[] pModels;
	private int pFrameCount;
	private TreeInstance[] pStartTrees;
	private ArrayList pTerrainTrees;
	private ArrayList pSolidTrees;
	private ArrayList pHiddenTrees;
	
	void Start () {
		InitVars();
		
		pModels = new GameObject[pTreeInstances.Length];
		pCellModels = new List<GameObject>();
		
		pStartTrees = pTerrainData.treeInstances;
		
		pTerrainTrees = new ArrayList();
		pSolidTrees = new ArrayList();
		pHiddenTrees = new ArrayList();
		
		for (int i = 0; i < pTreeInstances.Length; i++){
			// Tree positions are normalised to 0..1 of the terrain, so scaling by the terrain size
			// and adding the terrain origin gives the world position. For example, 0.5, 0, 0.25 on
			// a 1000 × 600 × 1000 terrain at the origin gives 500, 0, 250.
			if (GameTile.IsSolidTree((Vector3.Scale(pTreeInstances[i].position, pTerrainData.size)+pTerrain.transform.position))){
				pSolidTrees.Add(pTreeInstances[i]);
			}else{
				pTerrainTrees.Add(pTreeInstances[i]);
			}
		}
		BuildTreeDictionary();
	}
	
	void PhysicsCheckTrees(){

		Collider[] hits = Physics.OverlapSphere(pPlayer.position, 100.0f);

		for(var i = 0; i < hits.Length; i++){
			Debug.Log(hits[i].gameObject.name);
		}
		
	
	}
	private Vector2 pOldCell;
	private Vector2 pCell;
	
	private List<GameObject> pCellModels;
	 
	private Dictionary<Vector2, List<TreeInstance>> _treeDictionary;
	
	void BuildTreeDictionary(){
		// Build cell/tree dictionary, there are 32 cells X/Z.
		
		_treeDictionary = new Dictionary<Vector2, List<TreeInstance>>();
		
		// All keys from 0,0 to 31,31 are added first, so the clamped lookups below never miss a
		// key.
		for ( int i = 0; i < RES; i++ ){
			for ( int j = 0; j < RES; j++ ){
				_treeDictionary.Add(new Vector2(i, j), new List<TreeInstance>());
			}
		}

		foreach ( TreeInstance tree in pTerrainData.treeInstances ){
			Vector3 pos = tree.position;
			
			// The cell index is the normalised position times RES, truncated. For example, x 0.5
			// gives cell 16 of 0..31; the far edge, 1.0, stays in cell 31.
			int _x = Mathf.Min((int)((pos.x) * RES), RES - 1);
			int _y = Mathf.Min((int)((pos.z) * RES), RES - 1);
			
			_treeDictionary[new Vector2(_x, _y)].Add(tree);
		}
	}
	
	private int pTreesPerSeg;
	private int pTreeNumSeg;
	private int pTreeNum;
	
	void FindTreesAt() {
		// Replaces the solid list with every tree filed in the player's cell, solid or not, for
		// TreeCell to turn into models.
		pSolidTrees = new ArrayList();
		
		// Find the cell trees for the current cell.
		for (var i = 0; i < _treeDictionary[PosToTerrainLoc(pPlayer.position)].Count; i++){
			pSolidTrees.Add(_treeDictionary[PosToTerrainLoc(pPlayer.position)][i]);
		}
		pCell = PosToTerrainLoc(pPlayer.position);
	}
	
	public Vector2 PosToTerrainLoc(Vector3 nPos){
		// InverseLerp clamps to 0..1, so points off the terrain map to edge cells. For example, x
		// = 1500 on a 1000-wide terrain gives 1, then 32, clamped to 31.
		Vector3 _pos = nPos - pTerrain.transform.position;

		Vector3 _return = new Vector2(
			Mathf.InverseLerp(0, pTerrain.terrainData.size.x, _pos.x),
			Mathf.InverseLerp(0, pTerrain.terrainData.size.z, _pos.z)
		);
		
		_return.x = Mathf.Min((int)(_return.x * RES), RES - 1);
		_return.y = Mathf.Min((int)(_return.y * RES), RES - 1);
		
		return _return;
	}

	void InitVars(){
		MagicTerrain.gMagicTerrain = this;
		pTerrain = GetComponent<Terrain>();
		pTerrainData = pTerrain.terrainData;
		
		pTreeCount = pTerrainData.treeInstances.Length;
		
		pTreeInstances = pTerrainData.treeInstances;
	}
	
	void SpreadTheLove(){
		pTreesPerSeg = (int)(pTreeCount / (Time.frameCount*1.0f));
		
		pTreeNum = 0;
		pTreeNumSeg = 1;
	}
	
	void Update () {
		if (pPlayer != null){
			pFrameCount += 1;
			
			// The counter is reset only inside this branch. It reaches 1002, the first multiple of
			// 3 above 1000, runs TreeLOD and restarts at 0.
			if (pFrameCount % 3 == 0){
				TreeLOD();
				if (pFrameCount > 1000){
					pFrameCount = 0;
				}
			}
		}else{
			// The player's transform is picked up once GoodyScript.gTrans exists. Until then no
			// swapping happens.
			if (GoodyScript.gTrans != null){
				pPlayer = GoodyScript.gTrans;
			}
		}
	}
	
	void TreeCell() {
		// Clear the trees
		for (var i = 0; i < pCellModels.Count; i++){
			Destroy(pCellModels[i]);
		}
		pCellModels.Clear();

		List<TreeInstance> theList = new List<TreeInstance>();
			
		foreach (KeyValuePair<Vector2, List<TreeInstance>> kvp in _treeDictionary)
		{
			// Only the player's cell becomes prefab models. Trees in every other cell are handed
			// back to the terrain.
			if (kvp.Key == pCell){
				// pSolidTrees is the cell list built by FindTreesAt, so FindTreesAt must run first
				// for the models to match pCell.
				for (var i = 0; i < pSolidTrees.Count; i++){
					
					TreeInstance treeInstance = (TreeInstance)pSolidTrees[i];
					
					// Spawn the game prefab!
					Vector3 treePos = (Vector3.Scale(treeInstance.position, pTerrainData.size) + pTerrain.transform.position);
					// The prefab is picked by prototype index, so pReplacements needs one entry
					// per terrain tree prototype, in the same order.
					GameObject go = (GameObject) Instantiate(pReplacements[treeInstance.prototypeIndex], treePos, Quaternion.identity);
					go.transform.localScale = new Vector3( treeInstance.widthScale, treeInstance.heightScale, treeInstance.widthScale );
					
					pCellModels.Add(go);
				}
			}else{
				theList.AddRange( kvp.Value.ToArray() );
			}
		}
		
		// Trees in the player's cell are drawn only as the spawned models.
		pTerrainData.treeInstances = theList.ToArray ();
	}
	
	void TreeLOD(){
		ArrayList theList = new ArrayList();
		
		float dsq;
		
		// This is a squared distance, compared with squared distances so that no root is taken.
		// The 0.2 factor gives a swap radius of about 0.45 of the billboard distance: a distance
		// of 50 gives 2500 × 0.2 = 500, a radius of about 22.4.
		var billboard	= pTerrain.treeBillboardDistance*pTerrain.treeBillboardDistance;
		for (var i = 0; i < pSolidTrees.Count; i++){
			
			TreeInstance treeInstance = (TreeInstance)pSolidTrees[i];
			Vector3 treePos = (Vector3.Scale(treeInstance.position, pTerrainData.size) + pTerrain.transform.position);

			dsq = (treePos-pPlayer.position).sqrMagnitude;
			if (dsq < billboard*0.2f){
				
				if (pModels[i] == null){
					// Spawn the game prefab!
					GameObject go = (GameObject) Instantiate(pReplacements[treeInstance.prototypeIndex], treePos, Quaternion.identity);
					go.transform.localScale = new Vector3( treeInstance.widthScale, treeInstance.heightScale, treeInstance.widthScale );
					pModels[i] = go;
				}
				
			}else{
				theList.Add(treeInstance);
				if (pModels[i] != null){
					// A destroyed object compares equal to null in Unity, so the slot is refilled
					// when the player comes near again.
					Destroy(pModels[i]);
				}
			}
		}
		// Plain trees always stay in the terrain array, after the far solid trees.
		theList.AddRange( pTerrainTrees );
		
		pTerrainData.treeInstances = (TreeInstance[])theList.ToArray (typeof(TreeInstance));
	}
	
	void OnApplicationQuit(){
		if (pTerrainData != null){
			// Writes back the array read in Start, so the terrain keeps its starting trees after
			// play.
			pTerrainData.treeInstances = pStartTrees;
		}
	}
}
