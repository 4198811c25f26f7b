/*
 * Handles the creature's input, placement and messages. JustOneKey turns single keys into talk and
 * exit actions once per press. It then calls GetInputs, which fills the four static direction
 * flags from arrow or WASD keys or, on Android, from touches inside the on-screen joystick square.
 * ReposMe drops the creature at a random spawn spot. Feedback keeps a rolling list of eight
 * messages, and Die resets the game and removes the creature.
 */
using UnityEngine;
using System.Collections;

public partial class GoodyScript : MonoBehaviour
{
		public virtual void ReposMe()
		{
				GameObject pSpawnContain = GameObject.Find("Spawns");
				// This needs an object named "Spawns" with at least one child.
				Transform[] pSpawns = pSpawnContain.GetComponentsInChildren<Transform>();
				// GetComponentsInChildren lists the container's own transform first, so the pick
				// starts at 1 to choose only the spots below it.
				Transform pSpot = pSpawns[Random.Range(1,pSpawns.Length)];
				if (pSpot != null)
				{
						transform.position = pSpot.position;
						
						RaycastHit pHit;
						// The ray is cast down up to 1100 units, and the creature is placed 20
						// units above the ground it hits, then turned -50 degrees about the
						// vertical from the spot's facing.
						Physics.Raycast(transform.position,-Vector3.up,out pHit,1100);
						transform.position = pHit.point+new Vector3(0,20,0);
						transform.rotation = pSpot.rotation;
						transform.RotateAround(transform.position,Vector3.up,-50);
				}
		}


		private void JustOneKey()
		{
				string pMsg = "";	
				
				
				// Only the first held key in this order counts, so holding "t" and Tab reports
				// only Tab.
				if (Input.GetKey("r"))
				{
						pMsg = "r";
				}
				else if (Input.GetKey("m"))
				{
						pMsg = "m";
				}
				else if (Input.GetKey("v"))
				{
						pMsg = "v";
				}
				else if (Input.GetKey(KeyCode.Tab))
				{
						pMsg = "tab";						
				}		
				else if (Input.GetKey("t"))
				{
						pMsg = "t";
				}
				else if (Input.GetKey(KeyCode.LeftShift)||Input.GetKey(KeyCode.RightShift)||Input.GetKey(KeyCode.Mouse1))
				{
						pMsg = "shift";
				}
				else if (Input.GetKey(KeyCode.Escape))
				{
						pMsg = "escape";
				}		
				
				// Comparing with last frame's key makes each action fire once per press. Here "r",
				// "m", "v" and "shift" only take part in this tracking.
				if (gOldKey != pMsg)
				{
						if (pMsg == "t")
						{
								// "t" only opens talk, while Tab toggles it.
								if (!gTalkTog)
								{
										gTalkTog = true;		
								}
						
						} else
						if (pMsg == "tab")
						{
								gTalkTog = !gTalkTog;		
						}else
						if (pMsg == "escape" && !CheatScript.gTest)
						{						
								Die();
								Application.LoadLevel("titles");		
						}
				}
				gOldKey = pMsg;	
				
				
				//getting some keystrokes
				
				GetInputs();				
		}
		
		
		protected void GetInputs()
		{
				
				if (!GameScript.gAndroid)
				{
						//getting some keystrokes
						gRight = (Input.GetKey(KeyCode.RightArrow)||Input.GetKey("d"));
						gLeft = (Input.GetKey(KeyCode.LeftArrow)||Input.GetKey("a"));
	
						gFwds = (Input.GetKey(KeyCode.UpArrow)||Input.GetKey("w"));
						gBwds = (Input.GetKey(KeyCode.DownArrow)||Input.GetKey("s"));				
				}else
				{
						pJoyRect = new Rect(Screen.height*0.01f,Screen.height-(Screen.height*0.36f),Screen.height*0.35f,Screen.height*0.35f);
						// Flags are cleared first, so a lifted finger leaves no direction set.
						// With several touches in the square, the last one wins.
						gBwds = gFwds = gLeft = gRight = false;
				  	if (Input.touches.Length > 0)
				  	{				  			
				    		for (int i=0; i < Input.touches.Length; i++)
				    		{
											Vector2 pPos = Input.touches[i].position;
											// Touch y counts from the bottom, so it is flipped to
											// match the rect's top-down coordinates.
											pPos.y = Screen.height-pPos.y;
				    		
				    					if (pJoyRect.Contains(pPos))
				    					{
		
		
												// A dead zone of a fifth of the side surrounds the
												// centre. A height of 1000 gives a centre of (185,
												// 815), so a touch at y 700, which is below 745,
												// sets forward.
												gFwds = (pPos.y < pJoyRect.center.y - pJoyRect.width/5);
												gBwds = (pPos.y > pJoyRect.center.y + pJoyRect.width/5);
												gLeft = (pPos.x < pJoyRect.center.x - pJoyRect.height/5);
												gRight = (pPos.x > pJoyRect.center.x + pJoyRect.height/5);
				    					}
				    		}
				    }
				}
				
				if (SeaScript.gGoodyUnderWater)
		    {
		    		gBwds = gFwds = gLeft = gRight = false;
		    }
		}
		
		public static void CamShake(float nMuch)
		{
				Vector3 pRand = new Vector3(Random.Range(-nMuch,nMuch),Random.Range(-nMuch,nMuch),Random.Range(-nMuch,nMuch));
				// Each shake is added to the current rotation, so repeated shakes build up.
				gCamObj.transform.Rotate(pRand,Space.World);
		}
		
		public static void InFeedback(string nStr)
		{

		}
			
		public static void Feedback(string nStr,Color nCol,int nWeap)
		{
				string[] pStr = new string[8];
				Color[] pCol = new Color[8];
				int[] pWeap = new int[8];
			
				// Each entry moves one slot down and the oldest is dropped, then slot 0 takes the
				// new message.
				for (int i=gFeedback.Length-1;i>0;i--)
				{
						pStr[i] = gFeedback[i-1];
						pCol[i] = gFeedbackColor[i-1];
						pWeap[i] = gFeedbackWeap[i-1];
				}
			
				pStr[0] = nStr;
				gFeedback = pStr;
			
				pCol[0] = nCol;
				if (pCol.Length > 5)
				{
						// The three oldest slots fade to alpha 0.8, 0.4 and 0.2, and an entry's
						// alpha is set again each time it reaches one of them.
						pCol[pCol.Length-3].a = 0.8f;
						pCol[pCol.Length-2].a = 0.4f;
						pCol[pCol.Length-1].a = 0.2f;
				}
				
				gFeedbackColor = pCol;
			
				pWeap[0] = nWeap;
				gFeedbackWeap = pWeap;
		}
			
		public static bool IsCloser(Vector3 nPos,float nRange)
		{
				if (gThis != null)
				{
						// The test is strictly closer than the range, and it is false while no
						// creature exists.
						if (((nPos-gThis.transform.position).magnitude < nRange))
						{
								return(true);
						}
				}
				return(false);
		}
		
		public static void FuckOffCheat()
		{
				Die();
		}
		
		public static void Die()
		{
				Debug.Log("arse");
				GameScript.gThis.ResetAll();
				Destroy(gThis.gameObject);
				if (GameScript.gMultiplayer)
				{
				 		MUSScript.LeaveRoom();
				}
		}
		
		
		public static void SendAboutMe()
		{
				Hashtable pData = new Hashtable();
				pData.Add("name",gName);
		}
}
