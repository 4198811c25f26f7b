/*
 * Builds this object's terrain from textures when BuildTerrain is ticked in the editor:
 * OnDrawGizmosSelected clears the flag and runs BuildTheTerrain once. The heightmap image sets
 * heights and terrain size, and the splat image fills four texture layers. The prefab and texture
 * arrays become tree and detail prototypes, and detail alpha images mark where each detail layer
 * appears. Splat and detail prototypes are assigned before the alphamaps and detail layers that
 * index them.
 */
using UnityEngine;




public class TerrainFromTex : MonoBehaviour {
    /// <summary>
    /// Inspector checkbox used as a button; it resets after one build.
    /// </summary>
    public bool BuildTerrain = false;

    public Texture2D pHeightMap;
    public Texture2D pSplatMap;

    public Texture2D[] pSplatTextures;

    Terrain pTerrain;

    TerrainData pTerrainData;

    public GameObject[] pTreeFabs;
    public Texture2D[] pTreeMap;
    public Texture2D[] pDetailTextures;
    public GameObject[] pDetailObjects;
    public Texture2D[] pDetailAlphas;

    /// <summary>
    /// World width and length of the terrain; pHeight is its maximum height.
    /// </summary>
    public float pUnit = 640.0f;
    public float pHeight = 100.0f;

    void Init()
    {


    }

	// Use this for initialization
    void Start()
    {
        Init();
    
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void BuildTheTerrain()
    {

        pTerrain = GetComponent<Terrain>();
        pTerrainData = pTerrain.terrainData;
        BuildHeights();
        AddSplatPrototypes();
        BuildSplat();
        AddTreePrototypes();

        AddDetailPrototypes();
        BuildDetailAlphas();
        

    }

    void BuildHeights()
    {
        // One more than the image width, so a 512-pixel map gives the 513-sample heightmap Unity
        // terrains use.
        int  lSize = pHeightMap.width + 1;


        pTerrainData.heightmapResolution = lSize;
        // Size is set after resolution, and heights are then scaled by pHeight.
        pTerrainData.size = new Vector3(pUnit, pHeight, pUnit);

        Color lTemp;
        float[ , ] lData = new float [lSize,lSize];

        for (int y = 0; y < lSize;y++)
        {
            for (int x= 0; x < lSize;x++)
            {
                lTemp = pHeightMap.GetPixel(x,y);
                // Indexed [y,x] as SetHeights expects, so the image lies on the terrain as drawn.
                // Only the red channel is used, as 0..1 normalised height.
                lData[y,x]= lTemp.r ;
            }
        }
        pTerrainData.SetHeights(0,0,lData);

    }

    void AddDetailPrototypes()
    {
        DetailPrototype[] lPrototypes = new DetailPrototype[pDetailTextures.Length];
        
         
        for (int i = 0; i < pDetailTextures.Length;i++)
        {
            DetailPrototype lTemp = new DetailPrototype();
            lTemp.prototypeTexture = pDetailTextures[i];
            bool lIsObject = false;
            // A detail becomes a mesh detail when pDetailObjects has a non-null entry at the same
            // index. Otherwise it is a grass billboard from the texture, 3 to 5 units in size.
            if(pDetailObjects.Length > i && pDetailObjects[i] != null)
            {
                lIsObject = true;
            }

            if (lIsObject)
            {
                lTemp.prototype = pDetailObjects[i];
                lTemp.usePrototypeMesh = true;
                lTemp.renderMode = DetailRenderMode.VertexLit;
            }
            else
            {
                lTemp.maxHeight = 5;
                lTemp.maxWidth = 5;
                lTemp.minHeight = 3;
                lTemp.minWidth = 3;
                lTemp.renderMode = DetailRenderMode.GrassBillboard;
                lTemp.healthyColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                lTemp.dryColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                lTemp.bendFactor = 0.1f;
            }

            lPrototypes[i] = lTemp;

        }

        pTerrainData.detailPrototypes = lPrototypes;
        
    }

    void BuildDetailAlphas()
    {
        // An empty array skips this step; every alpha image is read at the first image's size.
        if (pDetailAlphas.Length > 0)
        {
            int lSize = pDetailAlphas[0].width;
            // Detail resolution comes from the first image's width, with 8 cells per patch.
            pTerrainData.SetDetailResolution(lSize,8);
            for (int a = 0; a < pDetailAlphas.Length; a++)
            {
 
                int[,] lData = new int[lSize, lSize];
                for (int y = 0; y < lSize; y++)
                {
                    for (int x = 0; x < lSize; x++)
                    {
                        // Alpha above 0.5 gives density 1 and anything else gives 0, so placement
                        // is on or off.
                        if (pDetailAlphas[a].GetPixel(x, y).a > 0.5f)
                        {
                            lData[y, x] = 1;
                        }
                        else
                        {
                            lData[y, x] = 0;
                        }
                    }
                }

                pTerrainData.SetDetailLayer(0, 0, a, lData);
            }
        }
    }

    void AddTreePrototypes()
    {
        TreePrototype[] lData = new TreePrototype[pTreeFabs.Length];

        for (int i = 0; i < pTreeFabs.Length; i++)
        {
            TreePrototype lPrototype = new TreePrototype();
            lPrototype.prefab = pTreeFabs[i];
            // Trees do not bend.
            lPrototype.bendFactor = 0;
            lData[i] = lPrototype;
        }

        pTerrainData.treePrototypes = lData;
    }

    

    void BuildTrees()
    {
    }

    void AddSplatPrototypes()
    {


        SplatPrototype lTemp;
        SplatPrototype[] lSplats = new  SplatPrototype[  pSplatTextures.Length];
        for (int i= 0;i< pSplatTextures.Length;i++)
        {
            lTemp = new SplatPrototype();
            lTemp.texture =pSplatTextures[i];
            
            // Each splat texture repeats every 15 world units.
            lTemp.tileSize = new Vector2(15,15);
            lTemp.tileOffset = new Vector2(0,0);
            lSplats[i] = lTemp;
        }
        pTerrainData.splatPrototypes = lSplats;

    }

    void BuildSplat()
    {
        // One more than the image width, as in BuildHeights.
        int lSize = pSplatMap.width + 1;
        pTerrainData.alphamapResolution = lSize;
        


        float[,,] lData = new float [lSize,lSize,pSplatTextures.Length];

        for (int y =0; y < lSize;y++)
        {
            for (int x=0;x < lSize;x++)
            {
                Color lTemp = pSplatMap.GetPixel(x,y);
                // Indexed [y,x] like the heights, so the splat map lines up with the heightmap.
                // R, G and B drive layers 0 to 2, so at least four splat textures are required.
                lData[y,x,0] = lTemp.r;
            lData[y,x,1] = lTemp.g;
            lData[y,x,2] = lTemp.b;
            // The fourth layer gets whatever R + G + B leaves. For example, (0.2, 0.3, 0.1) gives
            // 0.4, and a black pixel gives 1.
            float lBlack = 1.0f- lTemp.r - lTemp.g - lTemp.b;
            if (lBlack < 0)
            {
                lBlack =0;
            }
            lData[y,x,3] = lBlack;
            }
        }
        pTerrainData.SetAlphamaps(0,0,lData);
    }
    void OnDrawGizmosSelected()
    {
        if (BuildTerrain)
        {
            // Cleared before building so that the repeated gizmo redraws build only once per tick.
            BuildTerrain= false;
            BuildTheTerrain();
        }
    }
}
