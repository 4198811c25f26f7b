/*
 * Keeps the player's creature and its shared state in static fields, which Awake fills in. Each
 * frame, Update first waits for the baddy count to match the network player count. Then, only in
 * the "Play" state, it reads input, moves, animates and, in multiplayer, syncs. The move, animate
 * and sync steps are virtual and empty here. ChangeModus swaps the creature for another prefab at
 * the same spot.
 */
using UnityEngine;
using System.Collections;

public partial class GoodyScript : MonoBehaviour
{
		public static GoodyScript gThis;
		
		public static string gName = "Bob";
		public static float gFriendliness;
		public static string[] gFeedback;	
		public static Color[] gFeedbackColor;	
		public static int[] gFeedbackWeap;
		public static ArrayList gAllPlayers;

		public static Transform gTrans;
		
		public static bool gTalkTog = false;
		public static float pMUSTime = 0;
		
		public static GameObject gCamObj;
		public static Camera gCam;
		public static GameObject gGoodyObj;
		
		public static bool gGameInfo;
		
		public static int gTime;

		public static float gFrame;
		
		public static int gUpvotes;
		
		public static ButterflyScript gButterfly;
		public static CatepillarScript gCaterpillar;
		public static WayPoint gNearestWay;
		
		public static bool gLeft;
		public static bool gRight;
		public static bool gFwds;
		public static bool gBwds;
		public Rect pJoyRect;
		
		void Awake()
		{
				gTime = Mathf.Abs(MUSScript.GetServerTime()/1000);

				gThis = this;		

				
				gTalkTog = false;
				// Feedback copies between these three arrays index by index, so they must keep the
				// same length of eight.
				gFeedback = new string[]{"","","","","","","",""};
				gFeedbackColor = new Color[8];
				gFeedbackWeap = new int[8];

				gTrans = transform;
				gCamObj = Camera.main.gameObject;
				gCam = Camera.main;				

				gTalkTog = false;				
				// This is a joystick square sized from the screen height, in top-down GUI
				// coordinates. With a height of 1000 it is (10, 640, 350, 350), in the lower-left
				// corner.
				pJoyRect = new Rect(Screen.height*0.01f,Screen.height-(Screen.height*0.36f),Screen.height*0.35f,Screen.height*0.35f);
		}
		
		static string gOldKey = "";
		
		void Update()					
		{
				gFrame = Time.deltaTime;
			
				if (!gGameInfo)
				{
						// Nothing here sets gGameInfo back to false, so this check stops after the
						// first match.
						if (BaddyScript.gBaddies.Count == GameScript.gPhotonPlayers)
						{
								BaddyScript pBaddy = BaddyScript.GetOldestBaddy();
								if (pBaddy != null)
								{
										gGameInfo = true;
								}
						}
				}

				if (GameScript.gState == "Play")
				{				
						// Input is read before Move so that movement uses this frame's direction
						// flags.
						JustOneKey();
						Move();
			
						DoAnimations();
				
						if (GameScript.gMultiplayer)
						{
								GoodMUS();
						}						
				}
		}
		

		public static void ChangeModus(string nModus)
		{
				if (GameScript.gModus != nModus)
				{
						Transform pTrans = gThis.gameObject.transform;
						
						// Unity delays the destroy until the end of the frame, so pTrans can still
						// be read below. Caterpillar and pupa appear one unit higher, and a
						// firework appears on any change, even for an unmatched name.
						Destroy(gThis.gameObject);
						
						if (nModus == "butterfly")
						{		
								Instantiate(GameScript.gButterflyPrefab,pTrans.position,pTrans.rotation);
						}
						
						if (nModus == "caterpillar")
						{
								Instantiate(GameScript.gCaterpillarPrefab,pTrans.position+new Vector3(0,1,0),pTrans.rotation);
						}
						
						if (nModus == "pupa")
						{
								Instantiate(GameScript.gPupaPrefab,pTrans.position+new Vector3(0,1,0),pTrans.rotation);
						}
						
						Instantiate(GameScript.gFireworkPrefab,pTrans.position,Quaternion.identity);
				}
		}
		
		public virtual void MovePhys()
		{
		}
		
		public virtual void CamMovePhys()
		{
		}
		
		public virtual void DoAnimations()
		{
		}

		public virtual void Move()
		{
		}
		
		public virtual void CamMove()
		{

		}
		
		public virtual void GoodMUS()
		{

		}

		public virtual void MakeLove(int nID)
		{

		}

		public static void Hurt(float nVal)
		{
				Debug.Log("OUCH"+Time.time);
		}
}
