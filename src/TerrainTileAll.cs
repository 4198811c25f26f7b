/*
 * Copies the first half on both axes of this terrain's heights, splat weights, detail layers and
 * trees into the other three quarters, in the editor. Ticking TileLand sets all four per-map
 * flags; OnDrawGizmos then clears each flag before running its tiler, so one tick runs each once.
 */
using UnityEngine;
using System.Collections;


   public class TerrainTileAll : MonoBehaviour
{
public bool TileLand = false;
public bool TileSplatMaps=false;
public bool TileHeightMap=false;
public bool TileDetailMap=false;  
public bool TileTrees;

TreeInstance[]  pTreeInstances;
TreeInstance[]  pSpares;
Terrain pTerrain;
TerrainData pTerrainData;

void OnDrawGizmos ()
{
	if (TileLand)
	{
		TileLand = false;
		TileHeightMap = true;

        TileSplatMaps = true;
        TileDetailMap = true;
        TileTrees = true;
	}

    pTerrain = GetComponent<Terrain>();
    pTerrainData = pTerrain.terrainData;
    pTreeInstances = pTerrainData.treeInstances;

	if (TileHeightMap)
	{
		TileHeightMap =false;
		TileHeight();
	}
	if (TileSplatMaps)
	{
		TileSplatMaps = false;
		TileSplat();
	}
    if (TileDetailMap)
    {
        TileDetailMap = false;
        TileDetails();
    }
	if (TileTrees)
	{
		TileTrees = false;
		TileTheTrees();
	}
}

void TileSplat()
{
	int lYSize = pTerrainData.alphamapHeight;
	int lXSize = pTerrainData.alphamapWidth;
	// Reads the half-size block at the origin and pastes it at the three other quarter offsets.
	// For a 512 alphamap, the 256x256 block goes to (256,0), (0,256) and (256,256).
	float[,,] lMaps = pTerrainData.GetAlphamaps(0,0,lXSize/2,lYSize/2);

	//Tile
	pTerrainData.SetAlphamaps(lXSize/2,0,lMaps);
	pTerrainData.SetAlphamaps(0,lYSize/2,lMaps);
	pTerrainData.SetAlphamaps(lXSize/2,lYSize/2,lMaps);
}

void TileHeight()
{

    int lXSize = pTerrainData.heightmapWidth;
	int lYSize = pTerrainData.heightmapHeight;
	// Heightmap widths are odd, for example 513, so the halves are 256 and the last row and column
	// keep their old values.
	float[,] lHeights = pTerrainData.GetHeights(0,0,lXSize/2,lYSize/2);
	
	//Tile
	pTerrainData.SetHeights(0,lYSize/2,lHeights);
	pTerrainData.SetHeights(lXSize/2,0,lHeights);
	pTerrainData.SetHeights(lXSize/2,lYSize/2,lHeights);
}

void TileDetails()
{
	int lLayers = pTerrainData.detailPrototypes.Length;
	int lXRes = pTerrainData.detailWidth;
	int lYRes = pTerrainData.detailHeight;

	for (int i=0 ;i <lLayers ;i++)
	{
		int[,] lData = pTerrainData.GetDetailLayer(0,0,lXRes/2,lYRes/2,i); 

		pTerrainData.SetDetailLayer(lXRes/2,0,i,lData);
		pTerrainData.SetDetailLayer(0,lYRes/2,i,lData);
		pTerrainData.SetDetailLayer(lXRes/2,lYRes/2,i,lData);

	}
}

void TileTheTrees()
{
	pTreeInstances = pTerrainData.treeInstances;
	System.Collections.ArrayList lList = new System.Collections.ArrayList();
	
	for (int i=0;i< pTreeInstances.Length;i++)
	{
		TreeInstance lTreeInstance = pTreeInstances[i];
		// Only trees with x and z below 0.5 are kept, and trees elsewhere are dropped. Each kept
		// tree is added with copies offset by 0.5 in x, in x and z, and in z. TreeInstance is a
		// struct, so each Add stores a separate copy.
		if (lTreeInstance.position.x < 0.5f)
		{
			if (lTreeInstance.position.z <0.5f)
			{
				lList.Add(lTreeInstance);
				lTreeInstance.position += new Vector3(0.5f,0,0);
				lList.Add(lTreeInstance);
				lTreeInstance.position += new Vector3(0,0,0.5f);
				lList.Add(lTreeInstance);
				lTreeInstance.position += new Vector3(-0.5f,0,0);
				lList.Add(lTreeInstance);
			}
		}
	}
	pTerrainData.treeInstances = (TreeInstance[])lList.ToArray(typeof(TreeInstance));
}

void Update ()
{
}
	

}
