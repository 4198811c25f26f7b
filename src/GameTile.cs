/*
 * Keeps the playfield rectangle in a static field, with Rect y standing for world z. Tile wraps a
 * position that has left it back across by one width or height, and IsSolidTree reports whether a
 * position lies inside it.
 */
using UnityEngine;

public class GameTile : MonoBehaviour {

  	public static Rect gTileRect = new Rect(0,0,640,640);
   
    public Rect pTileRect;
   

	void Awake (){
		gTileRect = pTileRect;
	}
	
  	void OnDrawGizmos (){
		
		// Copied here as well, so the gizmo follows edits made in the editor.
		gTileRect = pTileRect;
		
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube (new Vector3 (gTileRect.center.x, 0, gTileRect.center.y), new Vector3 (gTileRect.width, 300, gTileRect.height));
	}
	
 	/// <summary>
 	/// Shifts by a single width only. With a 0–640 rect, x=700 becomes 60, but x=1400 becomes 760,
 	/// which is still outside.
 	/// </summary>
 	public static Vector3 Tile( Vector3 nPos ){
		

		if( nPos.x > gTileRect.xMax ){ 
			nPos.x -= gTileRect.width;
		} else if( nPos.x < gTileRect.xMin ){
			nPos.x += gTileRect.width;
		} 
			
		if( nPos.z > gTileRect.yMax){ 
			nPos.z -= gTileRect.height;
		} else if( nPos.z < gTileRect.yMin ){
			nPos.z += gTileRect.height;
		} 
	
		return nPos;
	}
	
	public static bool IsSolidTree( Vector3 nPos ){
		
		bool vSolid = true;
	

		if( nPos.x > gTileRect.xMax ){ 
			vSolid = false;
		} else if( nPos.x < gTileRect.xMin ){
			vSolid = false;
		} 
			
		if( nPos.z > gTileRect.yMax){ 
			vSolid = false;
		} else if( nPos.z < gTileRect.yMin ){
			vSolid = false;
		} 
	
		return vSolid;
	}
}
