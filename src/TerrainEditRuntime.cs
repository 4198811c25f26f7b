/*
 * Lets the user raise or lower heights, paint splat layers, place or remove trees and set detail
 * cells on the terrain this component is on, by holding the left mouse button over it. Start
 * copies the full heightmap and alphamaps so that OnApplicationQuit can write them back. Update
 * rebuilds the working brush, raycasts from the main camera and passes the hit to Height, Paint,
 * Trees or Details, chosen by the string pMode. OnGUI draws only while the static gPainting flag
 * is on. It sets the mode, the shared pSelected index and the brush settings. Height and Paint
 * read the brush's alpha channel from pBrushInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



        public class TerrainEditRuntime : MonoBehaviour
{

	TerrainData pTerrainData;
	/// <summary>
	/// Full heightmap copied in Start and written back in OnApplicationQuit.
	/// </summary>
	float[,] pSavedHeight;


	/// <summary>
	/// One less than the heightmap width, so it is the largest sample index; Height maps world x
	/// onto 0..this value.
	/// </summary>
	int pXHeightmapRes ;
	int pYHeightmapRes ;
	/// <summary>
	/// OnGUI buttons set this value. Update's switch handles "height", "trees", "paint" and
	/// "details"; "autofill" matches none of those cases, so clicks in that mode do nothing.
	/// </summary>
	string pMode="height";
	/// <summary>
	/// Factor applied to the chosen brush's pixel size; the slider keeps it between 0.1 and 2.
	/// </summary>
	float pBrushSize = 0.2f;
	float pBrushStrength = 0.3f;

	Vector3 pHitPoint;

	bool pShowBrushes = false;


	float[,,] pSavedTexture;

	/// <summary>
	/// Main texture of each tree prototype's prefab, used as button icons and indexed like
	/// treePrototypes.
	/// </summary>
	Texture[] pTreeTextures;

    /// <summary>
    /// Toggled by the space bar; only OnGUI checks it, so mouse editing in Update works whether or
    /// not it is set.
    /// </summary>
    public static bool gPainting = false;

	public Texture2D[] pBrushes;
	/// <summary>
	/// Working brush, a scaled or rotated copy of pBrushChosen; this class creates it and destroys
	/// the previous one.
	/// </summary>
	Texture2D pBrush;

	Texture2D pBrushChosen ;

	/// <summary>
	/// Row-major pixels of pBrush: pixel (ox, oy) is at oy * width + ox.
	/// </summary>
	Color[] pBrushInfo;




	Vector3 pRot = Vector3.zero;

	/// <summary>
	/// Starts at 0 and so differs from pBrushSize, which makes the first Update build a scaled
	/// brush.
	/// </summary>
	float pOldBrushSize;

	/// <summary>
	/// Index into splat layers, tree prototypes or detail prototypes, depending on the mode.
	/// </summary>
	int pSelected =0;
	/// <summary>
	/// Accumulated rotation in degrees.
	/// </summary>
	float pBrushRot;

	void Start ()
	{
		Terrain lTerrain = GetComponent<Terrain>();
		pTerrainData = lTerrain.terrainData;
        pXHeightmapRes = pTerrainData.heightmapWidth-1;
        pYHeightmapRes = pTerrainData.heightmapHeight-1;
     

        // GetHeights returns an array indexed [y, x]; this whole-map copy is the restore point.
        pSavedHeight = pTerrainData.GetHeights(0,0, pTerrainData.heightmapWidth,pTerrainData.heightmapHeight);


		// pBrushes needs at least one entry.
		pBrushChosen = pBrushes[0];
		pBrushInfo = pBrushChosen.GetPixels();
    
        pSavedTexture = pTerrainData.GetAlphamaps(0,0,pTerrainData.alphamapWidth,pTerrainData.alphamapHeight);

        pTreeTextures = new Texture[pTerrainData.treePrototypes.Length];

        for (int i=0;i< pTerrainData.treePrototypes.Length;i++)
        {

            GameObject lPrefab = pTerrainData.treePrototypes[i].prefab;

            // Each tree prototype prefab needs a renderer whose shared material has a _MainTex.
            pTreeTextures[i] = lPrefab.renderer.sharedMaterial.GetTexture("_MainTex") ;
        }    	
		
        Debug.Log("MOOOOO:" + pTerrainData.name); 
       



	}

	void Update (){
		if (pBrushSize != pOldBrushSize || pBrush != pBrushChosen)
		{
			// Size is a factor of the source brush; e.g. a 64-pixel brush at 0.2 gives a 12x12
			// brush (int truncation of 12.8). The brush it replaces is destroyed.
			Destroy(pBrush);
			pBrush = (ScaleTexture(pBrushChosen,(int)(pBrushChosen.width*pBrushSize),(int)(pBrushChosen.height*pBrushSize)));
			pBrushInfo = pBrush.GetPixels();
			
			pOldBrushSize = pBrushSize;
		}
		
		if (Input.GetKey(KeyCode.Mouse1))
		{
			// The angle grows by 5 degrees each frame the right button is held; rotation starts
			// from the unscaled pBrushChosen, at its full size.
			pBrushRot+=5;
			
			Destroy(pBrush);
			pBrush =(RotateTexture(pBrushChosen,pBrushRot));
			pBrushInfo = pBrush.GetPixels();
		}





		
		if(Input.GetKey(KeyCode.Mouse0))
		{
			// Raycast up to 1000 units from the main camera through the cursor. Any collider
			// counts as a hit, but Details also requires the terrain's collider.
			Ray lRay = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit lHitInfo;
			if (Physics.Raycast(lRay,out lHitInfo,1000))
			{
				pHitPoint = lHitInfo.point;
				switch(pMode)
				{
				case "height":
					Height();
					break;
				case "trees":
					Trees();
					break;
				case "paint":
					Paint();
					break;
				case "details":
                    if (lHitInfo.collider == Terrain.activeTerrain.collider)
                    {
                        Details(lHitInfo.textureCoord);
                    }
					break;
				}
			}
		}
		
		if(Input.GetKeyDown(KeyCode.Space))
		{
			gPainting =!gPainting;
			if (!gPainting)
			{
				pTerrainData.SetHeights(0,0,pTerrainData.GetHeights(0,0,pXHeightmapRes,pYHeightmapRes));
				
			}
		}

	}



	void Height()
	{
		// Maps the world hit position onto heightmap samples using the range 0..size. For example,
		// a 500-unit terrain with pXHeightmapRes 512 and a hit at x 250 gives sample 256.
		int x =(int) Mathf.Lerp(0,pXHeightmapRes,Mathf.InverseLerp(0,pTerrainData.size.x,pHitPoint.x));
		int y =(int) Mathf.Lerp(0,pYHeightmapRes,Mathf.InverseLerp(0,pTerrainData.size.z,pHitPoint.z));
		
		// Keeps the brush window inside the map. With a 12-wide brush, x 3 becomes 6, so the
		// window starts at 0.
		x=Mathf.Clamp(x,pBrush.width/2, pXHeightmapRes - pBrush.width/2);
		y=Mathf.Clamp(y,pBrush.height/2, pYHeightmapRes - pBrush.height/2);
		
		
		// GetHeights returns [y, x], which matches the oy * width + ox brush indexing.
		float[,] lData = pTerrainData.GetHeights(x- (pBrush.width/2),y - (pBrush.height/2) ,pBrush.width,pBrush.height);
		for(int oy=0;oy<pBrush.height;oy++)
		{
			for(int ox=0;ox<pBrush.width;ox++)
			{
				if(Input.GetKey(KeyCode.LeftShift))
				{
					// Each frame changes height by alpha * 0.01 * strength. With full alpha and
					// strength 0.3, that is 0.003 of the terrain height per frame.
					lData[oy,ox]-=pBrushInfo[oy * pBrush.width + ox].a *0.01f*pBrushStrength;
				}
				else
				{
					lData[oy,ox]+=pBrushInfo[oy * pBrush.width + ox].a *0.01f*pBrushStrength;
				}
			}
		}
		pTerrainData.SetHeights(x- (pBrush.width/2),y - (pBrush.height/2) ,lData);
        Debug.Log("painting h eights" + Time.time);
	}
	
	void Paint( )
	{
		// Uses the alphamap size rather than size minus one.
		int x =(int) Mathf.Lerp(0, pTerrainData.alphamapWidth,Mathf.InverseLerp(0,pTerrainData.size.x,pHitPoint.x));
		int y =(int) Mathf.Lerp(0, pTerrainData.alphamapHeight,Mathf.InverseLerp(0,pTerrainData.size.z,pHitPoint.z));
		
		// The upper bound keeps start + width within alphamapWidth. With a 512 alphamap and a 12
		// brush, x stays in 6..506, so the window is at most 500..511.
		x=Mathf.Clamp(x,pBrush.width/2, pTerrainData.alphamapWidth - pBrush.width + pBrush.width/2);
		y=Mathf.Clamp(y,pBrush.height/2, pTerrainData.alphamapHeight - pBrush.height + pBrush.height/2);
		float[,,] lData = pTerrainData.GetAlphamaps(x- (pBrush.width/2),y - (pBrush.height/2) ,pBrush.width,pBrush.height);
		for(int oy=0;oy<pBrush.height;oy++)
		{
			for(int ox=0;ox<pBrush.width;ox++)
			{
				// Adds to the selected layer and subtracts from all others, each weight kept
				// within 0..1.
				for (int i=0;i<pTerrainData.alphamapLayers;i++)
				{
					if (i == pSelected)
					{
						// Example: a selected weight of 0.5 with alpha 1 and strength 0.3 becomes
						// 0.8, and every other layer drops by 0.3, to no less than 0.
						lData[oy,ox,i]=Mathf.Clamp01(lData[oy,ox,i]+pBrushInfo[oy * pBrush.width + ox].a *pBrushStrength);
					}
					else
					{
						lData[oy,ox,i]=Mathf.Clamp01(lData[oy,ox,i]-pBrushInfo[oy * pBrush.width + ox].a *pBrushStrength);
					}
				}
			}
		}
		
		pTerrainData.SetAlphamaps(x- (pBrush.width/2),y - (pBrush.height/2) ,lData);
		Debug.Log("pitin"+pHitPoint);
		
	}
	void Trees()
	{
        if (Input.GetKey(KeyCode.LeftShift))
		{
			// With Shift held, only trees farther than 3 units from the hit are kept, and the
			// whole instance array is replaced.
			List<TreeInstance> lNewTrees = new List<TreeInstance>();
			for (int i=0;i<pTerrainData.treeInstances.Length;i++)
			{
                // Tree positions are normalised 0..1, so they are scaled to world offsets for the
                // 9.0 (3 units squared) radius.
                Vector3 lDist = Vector3.Scale(pTerrainData.treeInstances[i].position, pTerrainData.size) - (pHitPoint - Terrain.activeTerrain.transform.position);
				if (lDist.sqrMagnitude> 9.0f)
				{
					lNewTrees.Add(pTerrainData.treeInstances[i]);
				}
			}
			
			pTerrainData.treeInstances = lNewTrees.ToArray();
		}
		else
		{
			// Places one tree of the selected prototype at the hit, with a random uniform scale
			// from 0.9 to 1.1.
			TreeInstance lTreeInstance = new TreeInstance();
			lTreeInstance.prototypeIndex = pSelected;
			float lScale = UnityEngine.Random.Range(0.9f,1.1f);
			lTreeInstance.widthScale = lScale;
			lTreeInstance.heightScale = lScale;
			lTreeInstance.color = Color.white;
			lTreeInstance.lightmapColor = Color.white;
			lTreeInstance.position = GetNormalizedPos();
                // Added through Terrain.activeTerrain, which GetNormalizedPos also uses as the
                // reference.
                Terrain.activeTerrain.AddTreeInstance(lTreeInstance);
			
		}
        

	}
	void Details(Vector2 nCoords)
	{
        
 		// textureCoord runs from 0 to 1 across the terrain collider. For example, 0.25 on a 1024
 		// detail width gives cell 256.
 		int x = (int)((nCoords.x) * pTerrainData.detailWidth);
		int y = (int)((nCoords.y) * pTerrainData.detailHeight);
        Debug.Log(x + ":" + y);
        if (Input.GetKey(KeyCode.LeftShift))
		{
			// Shift writes a 1x1 array of zeros, clearing that cell in every detail layer.
			for (int j = 0; j < pTerrainData.detailPrototypes.Length; j++)
			{
				pTerrainData.SetDetailLayer( x, y, j, new int[1, 1]);
			}
		}
		else
		{
			// Sets density 1 in one cell of the selected layer; pSelected is shared with the paint
			// and tree pickers, so each mode's button starts it again at the first item.
			pTerrainData.SetDetailLayer( x, y, pSelected, new int[,]{{1}});
		}
	}
	/// <summary>
	/// X, Y and Z become 0..1 fractions of terrain size relative to the active terrain's origin.
	/// </summary>
	Vector3 GetNormalizedPos()
	{
        // Positions outside the terrain clamp to 0 or 1 through InverseLerp.
        Vector3 lDiff = pHitPoint - Terrain.activeTerrain.transform.position;
        return new Vector3(Mathf.InverseLerp(0, Terrain.activeTerrain.terrainData.size.x, lDiff.x), Mathf.InverseLerp(0, Terrain.activeTerrain.terrainData.size.y, lDiff.y), Mathf.InverseLerp(0, Terrain.activeTerrain.terrainData.size.z, lDiff.z));
	}
	
	//-----------------------
	
	
	
	Texture2D ScaleTexture(Texture2D source,int targetWidth,int targetHeight) 
	{
		// A non-positive width makes the result 1x1.
		if (targetWidth <= 0) {targetWidth = targetHeight = 1;}
		Texture2D result=new Texture2D(targetWidth,targetHeight,source.format,true);
		// Mip level 0 holds targetWidth * targetHeight pixels in row-major order.
		Color[] rpixels=result.GetPixels(0);
		float incX=(1.0f / targetWidth);
		float incY=(1.0f / targetHeight);
		// Pixel px is at column px % w and row px / w, sampled bilinearly at (col/w, row/h). For
		// example, with w 12, px 25 is column 1 and row 2, giving about (0.083, 0.167).
		for(int px=0; px<rpixels.Length; px++) {rpixels[px] = source.GetPixelBilinear(incX*((float)px%targetWidth),incY*Mathf.Floor(px/targetWidth) );}
		result.SetPixels(rpixels,0);
		// Apply uploads the pixels before the texture is read or drawn.
		result.Apply();
		return result;
	}
	Texture2D RotateTexture(Texture2D tex,float angle) {
		
		Texture2D rotImage= new Texture2D(tex.width, tex.height);
		int x,y;
		float x1,y1,x2,y2,x3,y3;
		
		int w = tex.width;
		int h = tex.height;
		
		// (x0, y0) is the source point for destination pixel (0,0): the corner offset (-w/2,
		// -h/2), rotated and moved back about the centre.
		float x0 = rot_x(angle, -w/2.0f, -h/2.0f) + w/2.0f;
		float y0 = rot_y(angle, -w/2.0f, -h/2.0f) + h/2.0f;
		
		// The dx pair is the source step for one destination column and the dy pair for one row,
		// both rotated unit vectors. The inner loop walks a column by adding dy.
		float dx_x = rot_x (angle, 1.0f, 0.0f);
		float dx_y = rot_y (angle, 1.0f, 0.0f);
		
		float dy_x = rot_x (angle, 0.0f, 1.0f);
		float dy_y = rot_y (angle, 0.0f, 1.0f);
		
		x1 = x0;
		y1 = y0;
		
		for (x = 0; x < tex.width; x++) {
			
			x2 = x1;
			y2 = y1;
			
			for(y = 0; y < tex.height; y++) {
				
				// Nearest-pixel sampling; points that fall off the source give transparent pixels.
				rotImage.SetPixel (x, y, getPixel (tex, x2, y2));
				
				x2 += dy_x;
				y2 += dy_y;
			}
			
			x1 += dx_x;
			y1 += dx_y;
		}
		rotImage.Apply();
		return rotImage;
	}
	Color getPixel (Texture2D tex, float x, float y){
		Color lSample ;
		int lI = (int)Mathf.Floor(x);
		int lJ = (int) Mathf.Floor(y);
		// Indices below 0 or above the width or height return Color.clear. The rotated corners
		// therefore have zero alpha and leave the terrain unchanged.
		if (lI > tex.width || lI < 0 || lJ > tex.height || lJ < 0)
		{
			lSample = Color.clear;
		}
		else
		{
			lSample=tex.GetPixel(lI,lJ);
		}
		return lSample;
	} 
	/// <summary>
	/// 2D rotation by degrees: x' = x cos − y sin, and rot_y gives y' = x sin + y cos. At 90
	/// degrees, (1, 0) becomes (0, 1).
	/// </summary>
	float rot_x(float angle, float x, float y) {
		float cos = Mathf.Cos(angle / 180.0f * Mathf.PI);
		float sin = Mathf.Sin(angle / 180.0f * Mathf.PI);
		return (x * cos + y * (-sin));
	}
	
	float rot_y(float angle, float x, float y) {
		float cos = Mathf.Cos(angle / 180.0f * Mathf.PI);
		float sin = Mathf.Sin(angle / 180.0f * Mathf.PI);
		return (x * sin + y * cos);
	}
	
	/// <summary>
	/// Paints the selected splat layer around every tree; tree positions are normalised 0..1, so
	/// they are scaled by the terrain size to the hit point Paint expects.
	/// </summary>
	void AutoFill()
	{
		for (int i=0;i<pTerrainData.treeInstances.Length;i++)
		{
			// Overwrites pHitPoint, so the last tree's position stays until the next raycast.
			pHitPoint = Vector3.Scale(pTerrainData.treeInstances[i].position, pTerrainData.size);
			Paint();
		}
	}
	void ObjectExplore()
	{
		pRot.x += Input.GetAxis("Mouse X") *10;
		pRot.y += Input.GetAxis("Mouse Y") *10 ;
		// Limits pitch to ±90 degrees so the view cannot turn past vertical.
		pRot.y = Mathf.Clamp(pRot.y  ,-90,90);
		// Yaw is set first and pitch is multiplied on after, about the local left axis, so looking
		// up and down does not roll the view.
		transform.localRotation = Quaternion.AngleAxis(pRot.x, Vector3.up);

		
		transform.localRotation *= Quaternion.AngleAxis(pRot.y, Vector3.left); 
		
		// Moves 5 units per frame at full axis input, not scaled by frame time.
		transform.position += transform.forward * 5 * Input.GetAxis("Vertical");
		transform.position += transform.right * 5 * Input.GetAxis("Horizontal");

	}
	
	void OnApplicationQuit()
	{
		// Edits to the TerrainData asset made in play mode would otherwise stay after quitting;
		// the null check means Start has run.
		if (pSavedHeight != null)
		{
			pTerrainData.SetHeights(0,0,pSavedHeight);
            pTerrainData.SetAlphamaps(0, 0, pSavedTexture);
		}
		
	}
	void OnGUI()
	{
		if (gPainting)
		{
			// Local and set only in the frame a button is clicked, so the hint shows for that
			// frame alone.
			string lDetails = string.Empty;
			if (GUI.Button(new Rect(10,10,90,30) , "Height"))
			{
				pMode = "height";
				lDetails = "Use brushes +SHIFT to lower height";
			}
			
			if (GUI.Button(new Rect(110,10,90,30) , "Paint"))
			{
				pMode = "paint";
				pSelected = 0;
				lDetails = "Use brushes";
			}
			
			if (GUI.Button(new Rect(210,10,90,30) , "Trees"))
			{
				pMode = "trees";
				pSelected = 0;
				lDetails = "Click to place + SHIFT to remove";
				
			}
			
			if (GUI.Button(new Rect(310,10,90,30) , "Details"))
			{
				pMode = "details";
				pSelected = 0;
				lDetails ="Click to place + SHIFT to remove";
			}
			if (GUI.Button(new Rect(410,10,90,30) , "AutoFill"))
			{
				pMode = "autofill";
				AutoFill();
			}
			
			GUI.Label(new Rect(10,40,300,30),"Mode: " + pMode + " >" + lDetails );
			
			// pShowBrushes is set by the mode switch below, so the change shows on the next OnGUI
			// call.
			if (pShowBrushes) 
			{
				
				GUI.Box(new Rect(10,160,270,300),"Brush Settings");
				for(int i=0;i<pBrushes.Length;i++)
				{
					if (GUI.Button(new Rect(15+i*50,180,50,50),pBrushes[i]))
					{
						// Update sees the new source and rebuilds pBrush from it.
						pBrushChosen = pBrushes[i];
						
					}
					
				}
				
				pBrushSize = GUI.HorizontalSlider(new Rect(25,390,100,30),pBrushSize,0.1f,2);
				GUI.Label(new Rect(130,390,150,30) , "Brush Size: "+ pBrushSize.ToString("f2"));
				
				pBrushStrength = GUI.HorizontalSlider(new Rect(25,440,100,30),pBrushStrength,0.1f,1f);
				GUI.Label(new Rect(130,440,150,30) , "Brush Strength: "+ pBrushStrength.ToString("f2"));
				
				// The preview's transparency follows the brush strength.
				GUI.color = new Color(1,1,1,pBrushStrength);
				GUI.DrawTexture(new Rect(120-pBrush.width/2,300-pBrush.height/2,pBrush.height,pBrush.width),pBrush);
				GUI.color = Color.white;
				
				
			}
			switch (pMode)
			{
			case "height":
				pShowBrushes = true;
				break;
			case "paint":
				pShowBrushes = true;
				
				// One button per alphamap layer, showing the matching splat prototype's texture.
				for (int i=0;i<pTerrainData.alphamapLayers;i++)
				{
					if (GUI.Button(new Rect(10+i*80,70,80,80),pTerrainData.splatPrototypes[i].texture))
					{
						pSelected =i;
						
					}
				}
				
				break;
			case "trees":
				pShowBrushes = false;
				
				for (int i=0;i<pTerrainData.treePrototypes.Length;i++)
				{
					

                    if (GUI.Button(new Rect(10 + i * 90, 70, 80, 80), pTreeTextures[i]))
					{
						pSelected =i;
						
					}
				}
				
				break;
			case "details":
				pShowBrushes = false;
				
				for (int i=0;i<pTerrainData.detailPrototypes.Length;i++)
				{
					if (GUI.Button(new Rect(10+i*80,70,80,80),pTerrainData.detailPrototypes[i].prototypeTexture))
					{
						pSelected =i;
						
					}
				}
				break;
			case "autofill":
                pShowBrushes = false;
				break;
				

				
			}
		}
		else
		{
            GUI.Label(new Rect(10,40,200,30),"SPACE BAR to toggle draw mode");
		}
	}
	
}
