/*
 * Rewrites the Terrain on this GameObject so its heights, splat maps, detail layers and trees
 * repeat its central block in a seamless two-by-two pattern. Each map is cut into a 4×4 grid of
 * tiles, and the four centre tiles are copied onto the twelve outer ones. Along each axis, tile i
 * takes centre tile 2 when i is even and centre tile 1 when i is odd. Ticking a bool in the
 * Inspector triggers OnDrawGizmos, which clears the bool and runs the matching pass once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TerrainTiler : MonoBehaviour {
	
	public bool TileLand;
	public bool TileSplatMaps;
	public bool TileHeightMap;
	public bool TileDetailMap;
	public bool TileTrees;
	
	private TreeInstance[] pTreeInstances;
	private TreeInstance[] pSpares;
	private Terrain pTerrain;
	private TerrainData pTerrainData;
	
	void OnDrawGizmos () {
		
		if(TileLand){
			// Flags are cleared before their pass runs, so each tick runs a pass once rather than
			// on every repaint.
			TileLand = false;
			TileHeightMap = true;
			TileSplatMaps = true;
			TileDetailMap = true;
			TileTrees = true;
		}
		
		// Refetched on every gizmo draw; without a Terrain on this GameObject the next line fails.
		pTerrain = GetComponent<Terrain>();
		pTerrainData = pTerrain.terrainData;
		pTreeInstances = pTerrainData.treeInstances;
		
		if(TileHeightMap){
			TileHeightMap = false;
			TileHeight();
		}
		if(TileSplatMaps){
			TileSplatMaps = false;
			TileSplat();
		}
		if(TileDetailMap){
			TileDetailMap = false;
			TileDetails();
		}
		if(TileTrees){
			TileTrees = false;
			TileTheTrees();
		}
	}
	
	/// <summary>
	/// Tile size t is a quarter of alphamapHeight, used on both axes, and quad1 to quad4 are the
	/// centre tiles at (t,t), (2t,t), (t,2t) and (2t,2t); with a height of 512, t is 128.
	/// </summary>
	void TileSplat(){
		int tTiles = pTerrainData.alphamapHeight;
		tTiles /= 4;
		float[,,] tQuad1 = pTerrainData.GetAlphamaps(tTiles, tTiles, tTiles, tTiles);
		float[,,] tQuad2 = pTerrainData.GetAlphamaps(tTiles * 2, tTiles, tTiles, tTiles);
		float[,,] tQuad3 = pTerrainData.GetAlphamaps(tTiles, tTiles * 2, tTiles, tTiles);
		float[,,] tQuad4 = pTerrainData.GetAlphamaps(tTiles * 2, tTiles * 2, tTiles, tTiles);
		
		// Row 0 takes centre row 2t and alternates centre columns 2t and t, hence quad4, quad3,
		// quad4, quad3; row 3t below repeats the pattern with centre row t.
		pTerrainData.SetAlphamaps(0, 0, tQuad4);
		pTerrainData.SetAlphamaps(tTiles, 0, tQuad3);
		pTerrainData.SetAlphamaps(tTiles * 2, 0, tQuad4);
		pTerrainData.SetAlphamaps(tTiles * 3, 0, tQuad3);
		
		pTerrainData.SetAlphamaps(0, tTiles, tQuad2);
		pTerrainData.SetAlphamaps(tTiles * 3, tTiles, tQuad1);
		pTerrainData.SetAlphamaps(0, tTiles * 2, tQuad4);
		pTerrainData.SetAlphamaps(tTiles * 3, tTiles * 2, tQuad3);
		pTerrainData.SetAlphamaps(0, tTiles * 3, tQuad2);
		pTerrainData.SetAlphamaps(tTiles, tTiles * 3, tQuad1);
		pTerrainData.SetAlphamaps(tTiles * 2, tTiles * 3, tQuad2);
		pTerrainData.SetAlphamaps(tTiles * 3, tTiles * 3, tQuad1);
		
	}
	/// <summary>
	/// Same tiling on the heightmap; with a width of 513, t is 128, so the tiles cover indices 0 to
	/// 511 and the last row and column are not written.
	/// </summary>
	void TileHeight(){
		int tTiles = pTerrainData.heightmapWidth;
		tTiles /= 4;
		float[,] tQuad1 = pTerrainData.GetHeights(tTiles, tTiles, tTiles, tTiles);
		float[,] tQuad2 = pTerrainData.GetHeights(tTiles * 2, tTiles, tTiles, tTiles);
		float[,] tQuad3 = pTerrainData.GetHeights(tTiles, tTiles * 2, tTiles, tTiles);
		float[,] tQuad4 = pTerrainData.GetHeights(tTiles * 2, tTiles * 2, tTiles, tTiles);
		
		pTerrainData.SetHeights(0, 0, tQuad4);
		pTerrainData.SetHeights(tTiles, 0, tQuad3);
		pTerrainData.SetHeights(tTiles * 2, 0, tQuad4);
		pTerrainData.SetHeights(tTiles * 3, 0, tQuad3);
		
		pTerrainData.SetHeights(0, tTiles, tQuad2);
		pTerrainData.SetHeights(tTiles * 3, tTiles, tQuad1);
		pTerrainData.SetHeights(0, tTiles * 2, tQuad4);
		pTerrainData.SetHeights(tTiles * 3, tTiles * 2, tQuad3);
		pTerrainData.SetHeights(0, tTiles * 3, tQuad2);
		pTerrainData.SetHeights(tTiles, tTiles * 3, tQuad1);
		pTerrainData.SetHeights(tTiles * 2, tTiles * 3, tQuad2);
		pTerrainData.SetHeights(tTiles * 3, tTiles * 3, tQuad1);
	}

	/// <summary>
	/// Same tiling once per detail layer index, with t taken from detailWidth; with no prototypes
	/// the loop does nothing.
	/// </summary>
	void TileDetails(){
		int tLength = pTerrainData.detailPrototypes.Length;
		int tTiles = pTerrainData.detailWidth;
		tTiles /= 4;
		int[,] tQuad1;
		int[,] tQuad2;
		int[,] tQuad3;
		int[,] tQuad4;
		for (int i = 0; i < tLength; i += 1) {
			tQuad1 = pTerrainData.GetDetailLayer(tTiles, tTiles, tTiles, tTiles, i);
			tQuad2 = pTerrainData.GetDetailLayer(tTiles * 2, tTiles, tTiles, tTiles, i);
			tQuad3 = pTerrainData.GetDetailLayer(tTiles, tTiles * 2, tTiles, tTiles, i);
			tQuad4 = pTerrainData.GetDetailLayer(tTiles * 2, tTiles * 2, tTiles, tTiles, i);
			
			pTerrainData.SetDetailLayer(0, 0, i, tQuad4);
			pTerrainData.SetDetailLayer(tTiles, 0, i, tQuad3);
			pTerrainData.SetDetailLayer(tTiles * 2, 0, i, tQuad4);
			pTerrainData.SetDetailLayer(tTiles * 3, 0, i, tQuad3);
			
			pTerrainData.SetDetailLayer(0, tTiles, i, tQuad2);
			pTerrainData.SetDetailLayer(tTiles * 3, tTiles, i, tQuad1);
			pTerrainData.SetDetailLayer(0, tTiles * 2, i, tQuad4);
			pTerrainData.SetDetailLayer(tTiles * 3, tTiles * 2, i, tQuad3);
			pTerrainData.SetDetailLayer(0, tTiles * 3, i, tQuad2);
			pTerrainData.SetDetailLayer(tTiles, tTiles * 3, i, tQuad1);
			pTerrainData.SetDetailLayer(tTiles * 2, tTiles * 3, i, tQuad2);
			pTerrainData.SetDetailLayer(tTiles * 3, tTiles * 3, i, tQuad1);
		}
	}
	
	
	/// <summary>
	/// Tree positions are normalised 0 to 1, so 0.25 is one tile. Only trees strictly inside the
	/// centre block (0.25 to 0.75 on x and z) survive. Each survivor is written four times: in
	/// place, and shifted by 0.5 on x, on z, or on both, into its matching outer tiles. Trees
	/// elsewhere or exactly on a tile edge are dropped.
	/// </summary>
	void TileTheTrees(){
		float tQuadSize = .25f;
		Vector3 tPos;
		
		pTreeInstances = pTerrainData.treeInstances;
		List<TreeInstance> tMainQuad = new List<TreeInstance>();
		List<TreeInstance> tQuad1 = new List<TreeInstance>();
		List<TreeInstance> tQuad2 = new List<TreeInstance>();
		List<TreeInstance> tQuad3 = new List<TreeInstance>();
		List<TreeInstance> tQuad4 = new List<TreeInstance>();

		ArrayList tOtherQuads = new ArrayList();

		// Example: a tree at x 0.3, z 0.6 meets the third block and yields copies at (0.3, 0.6),
		// (0.8, 0.6), (0.3, 0.1) and (0.8, 0.1).
		for (int i = 0; i < pTreeInstances.Length; i += 1) {
			TreeInstance tTree = pTreeInstances[i];
			tPos = tTree.position;
			if(tTree.position.x > tQuadSize){
				if(tTree.position.x < tQuadSize * 2){
					if(tTree.position.z > tQuadSize){
						if(tTree.position.z < tQuadSize * 2){
							tQuad1.Add(tTree);
							tTree.position = tPos + new Vector3(tQuadSize * 2, 0, 0);
							tQuad1.Add(tTree);
							tTree.position = tPos + new Vector3(0, 0, tQuadSize * 2);
							tQuad1.Add(tTree);
							tTree.position = tPos + new Vector3(tQuadSize * 2, 0, tQuadSize * 2);
							tQuad1.Add(tTree);
						}
					}
				}
			}

			// tTree.position may already hold a shifted copy here, but every shifted copy falls
			// outside the later ranges, so a tree matches one block at most.
			if(tTree.position.x > tQuadSize * 2){
				if(tTree.position.x < tQuadSize * 3){
					if(tTree.position.z > tQuadSize){
						if(tTree.position.z < tQuadSize * 2){
							tQuad3.Add(tTree);
							tTree.position = tPos + new Vector3(-tQuadSize * 2, 0, 0);
							tQuad3.Add(tTree);
							tTree.position = tPos + new Vector3(0, 0, tQuadSize * 2);
							tQuad3.Add(tTree);
							tTree.position = tPos + new Vector3(-tQuadSize * 2, 0, tQuadSize * 2);
							tQuad3.Add(tTree);
						}
					}
				}
			}


			if(tTree.position.x > tQuadSize){
				if(tTree.position.x < tQuadSize * 2){
					if(tTree.position.z > tQuadSize * 2){
						if(tTree.position.z < tQuadSize * 3){
							tQuad2.Add(tTree);
							tTree.position = tPos + new Vector3(tQuadSize * 2, 0, 0);
							tQuad2.Add(tTree);
							tTree.position = tPos + new Vector3(0, 0, -tQuadSize * 2);
							tQuad2.Add(tTree);
							tTree.position = tPos + new Vector3(tQuadSize * 2, 0, -tQuadSize * 2);
							tQuad2.Add(tTree);
						}
					}
				}
			}

			if(tTree.position.x > tQuadSize * 2){
				if(tTree.position.x < tQuadSize * 3){
					if(tTree.position.z > tQuadSize * 2){
						if(tTree.position.z < tQuadSize * 3){
							tQuad4.Add(tTree);
							tTree.position = tPos + new Vector3(-tQuadSize * 2, 0, 0);
							tQuad4.Add(tTree);
							tTree.position = tPos + new Vector3(0, 0, -tQuadSize * 2);
							tQuad4.Add(tTree);
							tTree.position = tPos + new Vector3(-tQuadSize * 2, 0, -tQuadSize * 2);
							tQuad4.Add(tTree);
						}
					}
				}
			}

		}
		
		tMainQuad.AddRange(tQuad1.ToArray());
		tMainQuad.AddRange(tQuad3.ToArray());
		tMainQuad.AddRange(tQuad2.ToArray());
		tMainQuad.AddRange(tQuad4.ToArray());
		// Replaces the terrain's whole tree list with the four groups.
		pTerrainData.treeInstances = tMainQuad.ToArray();
	}
	
}
