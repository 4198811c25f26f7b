/*
 * Gives terrain trees physical colliders. Start walks the terrain's tree instances, and for each
 * one that GameTile.IsSolidTree accepts it creates a child object with a MeshCollider. The
 * collider uses the mesh for that tree's prototype and takes the tree's width and height scale.
 */
using UnityEngine;

public class TerrainAddColliders : MonoBehaviour {

    TreeInstance[] pTreeInstances;
    TreeInstance[] pSpares;
    Terrain pTerrain;
    TerrainData pTerrainData;
    int pTreeCount;
    public Mesh[] pMeshes;

    void Start () {
        Init();
        GameObject go;
        TreeInstance tree;
        Vector3 vT = transform.position;
        for (int i = 0; i < pTreeInstances.Length; i++) {
            // Tree positions are normalised to the terrain, so scaling them by the terrain size
            // and adding its position gives world space.
            if (GameTile.IsSolidTree(Vector3.Scale((pTerrain.terrainData.treeInstances[i].position), pTerrainData.size) + pTerrain.transform.position)) {
                tree = pTreeInstances[i];
                go = new GameObject();
                go.transform.position = Vector3.Scale(tree.position, pTerrainData.size) + vT;
                go.transform.localScale = new Vector3(tree.widthScale, tree.heightScale, tree.widthScale);
                go.transform.parent = transform;
                MeshCollider temp = go.AddComponent<MeshCollider>();
                temp.sharedMesh = pMeshes[tree.prototypeIndex];
            }
        }
    }

    void Init () {
        pTerrain = GetComponent<Terrain>();
        pTerrainData = pTerrain.terrainData;
        pTreeCount = pTerrainData.treeInstances.Length;
        pTreeInstances = pTerrainData.treeInstances;
    }

    /// <summary>
    /// When the object is selected in the editor, resizes pMeshes to the prototype count, keeping
    /// existing meshes by index and dropping surplus ones, so Start's prototypeIndex lookup has a
    /// slot for each prototype.
    /// </summary>
    void OnDrawGizmosSelected () {
        Init();
        if (pMeshes.Length != pTerrainData.treePrototypes.Length) {
            Mesh[] tempMesh = new Mesh[pTerrainData.treePrototypes.Length];
            for (int i = 0; i < pMeshes.Length; i++) {
                if (tempMesh.Length > i) {
                    tempMesh[i] = pMeshes[i];
                }
            }
            pMeshes = tempMesh;
        }
    }
}
