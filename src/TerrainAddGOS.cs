/*
 * For each tree that GameTile.IsSolidTree accepts, instantiates the prefab in pGOS for that tree's
 * prototype. The copy is placed at the tree's world position with the tree's scale and made a
 * child of the terrain.
 */
using UnityEngine;

public class TerrainAddGOS : MonoBehaviour {

    TreeInstance[] pTreeInstances;
    TreeInstance[] pSpares;
    Terrain pTerrain;
    TerrainData pTerrainData;
    int pTreeCount;
    public GameObject[] pGOS;

    void Start () {
        Init();
        GameObject go;
        TreeInstance tree;
        Vector3 vT = transform.position;
        for (int i = 0; i < pTreeInstances.Length; i++) {
            if (GameTile.IsSolidTree(Vector3.Scale((pTerrain.terrainData.treeInstances[i].position), pTerrainData.size) + pTerrain.transform.position)) {
                tree = pTreeInstances[i];
                // The spawn position is the normalised tree position; the next line replaces it
                // with the world position.
                go = (GameObject)Instantiate(pGOS[tree.prototypeIndex], tree.position, Quaternion.identity);
                go.transform.position = Vector3.Scale(tree.position, pTerrainData.size) + vT;
                go.transform.localScale = new Vector3(tree.widthScale, tree.heightScale, tree.widthScale);
                go.transform.parent = transform;
            }
        }
    }

    void Init () {
        pTerrain = GetComponent<Terrain>();
        pTerrainData = pTerrain.terrainData;
        pTreeCount = pTerrainData.treeInstances.Length;
        pTreeInstances = pTerrainData.treeInstances;
    }
}
