/*
 * Swaps the solid trees in the player's grid cell for prefab models and keeps all other trees on
 * the terrain. Start splits the trees with GameTile.IsSolidTree into inner and outer lists and
 * files only the inner ones into a 32 by 32 grid. Once the player is known, Update finds the
 * player's cell every third frame. When the cell changes, FindTreesAt copies that cell's trees,
 * and TreeCell destroys the old models, spawns new ones and rewrites the terrain array.
 * OnApplicationQuit restores the array read in Start.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is the cell-based variant. It rebuilds prefab models only when the player crosses into a
/// new grid cell.
/// </summary>
public class MagicTerrainCells : MonoBehaviour {

	private Terrain pTerrain;
	private TerrainData pTerrainData;
	
	private const int RES = 32;
	
	public static MagicTerrainCells gMagicTerrain;
	
	public GameObject[] pReplacements;
	private Transform pPlayer;
	
	private int pFrameCount;
	private TreeInstance[] pStartTrees;
	private Dictionary<Vector2, List<TreeInstance>> pTreeDictionary;
	private Vector2 pOldCell = new Vector2(-1, -1);  // no cell, so the first cell is built
	private Vector2 pCell;
	
	private List<GameObject> pCellModels;
	private List<TreeInstance> pCellTrees;
	private List<TreeInstance> pOuterTrees;
	private List<TreeInstance> pInnerTrees;
	
	void Start () {
		MagicTerrainCells.gMagicTerrain = this;
		pTerrain = GetComponent<Terrain>();
		pTerrainData = pTerrain.terrainData;

		pCellModels = new List<GameObject>();
		pCellTrees = new List<TreeInstance>();
		pOuterTrees = new List<TreeInstance>();
		pInnerTrees = new List<TreeInstance>();
		
		pStartTrees = pTerrainData.treeInstances;
		
		for (int i = 0; i < pTerrain.terrainData.treeInstances.Length; i++){
			if (GameTile.IsSolidTree((Vector3.Scale(pTerrain.terrainData.treeInstances[i].position, pTerrainData.size)+pTerrain.transform.position))){
				pInnerTrees.Add(pTerrain.terrainData.treeInstances[i]);
			}else{
				pOuterTrees.Add(pTerrain.terrainData.treeInstances[i]);
			}
		}
		MakeCells();
	}

	void OnGUI(){
		// This is the count of all inner trees from Start, not of the current cell.
		GUI.Label(new Rect(10, 200, 200, 30), "Trees: "+pInnerTrees.Count );
	}
	
	void Update () {
		if (pPlayer != null){
			
			pFrameCount += 1;
			if (pFrameCount % 3 == 0){
				// pOldCell is updated only after the rebuild, so each change of cell rebuilds
				// once.
				pCell = PosToTerrainLoc(pPlayer.position);

				// Regenerate if cell moved.
				if (pOldCell != pCell){
					FindTreesAt();
					TreeCell();
					pOldCell = pCell;
				}
				
				if (pFrameCount > 1000){
					pFrameCount = 0;
				}
			}
		}else{
			if (GoodyScript.gTrans != null){
				pPlayer = GoodyScript.gTrans;
			}
		}
	}
	
	void MakeCells() {
		// Build cell/tree dictionary, there are RES cells X/Z.
		
		pTreeDictionary = new Dictionary<Vector2, List<TreeInstance>>();
		
		for ( int i = 0; i < RES; i++ ){
			for ( int j = 0; j < RES; j++ ){
				pTreeDictionary.Add(new Vector2(i, j), new List<TreeInstance>());
			}
		}

		// Only inner trees are filed, so outer trees never become models and TreeCell adds them to
		// the terrain separately.
		foreach ( TreeInstance tree in pInnerTrees.ToArray() ){
			Vector3 pos = tree.position;
			
			// The far edge, 1.0, stays in cell 31.
			var _x = Mathf.Min((int)((pos.x) * RES), RES - 1);
			var _y = Mathf.Min((int)((pos.z) * RES), RES - 1);
			
			pTreeDictionary[new Vector2(_x, _y)].Add(tree);
		}
	}
	
	void FindTreesAt() {
		// Cleared and refilled rather than replaced, so TreeCell reads the new cell's trees
		// through the same list.
		pCellTrees.Clear();
		
		// Find the cell trees for the current cell.
		for (var i = 0; i < pTreeDictionary[PosToTerrainLoc(pPlayer.position)].Count; i++){
			pCellTrees.Add(pTreeDictionary[PosToTerrainLoc(pPlayer.position)][i]);
		}
	}
	
	public Vector2 PosToTerrainLoc(Vector3 nPos){
		Vector3 _pos = nPos - pTerrain.transform.position;

		Vector3 _return = new Vector2(
			Mathf.InverseLerp(0, pTerrain.terrainData.size.x, _pos.x),
			Mathf.InverseLerp(0, pTerrain.terrainData.size.z, _pos.z)
		);
		
		// Uses the same clamped mapping as MakeCells, so a player position yields the key its
		// nearby trees were filed under.
		_return.x = Mathf.Min((int)(_return.x * RES), RES - 1);
		_return.y = Mathf.Min((int)(_return.y * RES), RES - 1);
		
		return _return;
	}
	
	void TreeCell() {
		
		// Clear the cell trees
		for (var i = 0; i < pCellModels.Count; i++){
			Destroy(pCellModels[i]);
		}
		pCellModels.Clear();

		List<TreeInstance> theList = new List<TreeInstance>();
			
		foreach (KeyValuePair<Vector2, List<TreeInstance>> kvp in pTreeDictionary)
		{
			if (kvp.Key == pCell){
				for (var i = 0; i < pCellTrees.Count; i++){
					
					TreeInstance treeInstance = pCellTrees[i];
					
					// Spawn the game prefab!
					Vector3 treePos = (Vector3.Scale(treeInstance.position, pTerrainData.size) + pTerrain.transform.position);
					GameObject go = (GameObject) Instantiate(pReplacements[treeInstance.prototypeIndex], treePos, Quaternion.identity);
					go.transform.localScale = new Vector3( treeInstance.widthScale, treeInstance.heightScale, treeInstance.widthScale );
					// Each model is tinted with the tree's lightmap colour.
					go.renderer.material.color = treeInstance.lightmapColor;
					
					pCellModels.Add(go);
				}
			}else if (kvp.Value.Count > 0){
					theList.AddRange( kvp.Value.ToArray() );
			}
		}
		
		// The terrain ends up with every tree except the inner trees of the player's cell.
		theList.AddRange( pOuterTrees.ToArray() );
		pTerrainData.treeInstances = theList.ToArray();
	}
	
	void OnApplicationQuit(){
		if (pTerrainData != null){
			// Restores the trees from Start.
			pTerrainData.treeInstances = pStartTrees;
		}
	}
}
