/*
 * Draws the in-game HUD on every OnGUI pass, but only while GoodyScript.gThis exists. It shows the
 * player's upvote count, a resource bar for the current mode, the chat feedback lines, the chat
 * input panel, name tags and action buttons over baddies in view, and a scoreboard. The chat text
 * and the scoreboard scroll position are kept in fields between passes. Chat, upvotes and love
 * actions are passed on to GoodyScript.Feedback and the MUSScript Submit calls. Update keeps
 * ambient sound going by starting a random clip from pOmbionce whenever the AudioSource stops.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIScript : MonoBehaviour {

	// Feedback Icons
	public Texture pTexBar;
	public Texture pTexBarRainbow;
	public Texture pTexBarBk;
	public Texture pTexNectar;
	public Texture pTexLeaf;
	public Texture pTexWater;
	public Texture pTickTex;
	public Texture pCrossTex;
	public Texture pTexUpvote;
	
	public Texture pLoveTex;
	
	public Texture pJoyTex;
	
	/// <summary>
	/// Scroll position of the scoreboard; it is fed back into BeginScrollView each pass so the view
	/// stays where the player left it.
	/// </summary>
	Vector2 pScroller	= new Vector2(0,0);

	/// <summary>
	/// Chat text being typed; it survives between passes and is cleared after a submit or a cancel.
	/// </summary>
	string pInputText	= string.Empty;

	/// <summary>
	/// True only during passes in which the upvote button is held down, because it is reassigned
	/// from the RepeatButton every pass.
	/// </summary>
	bool pShowScores;

	public AudioClip[] pOmbionce;
	
	// Use this for initialization
	void Start (){
	
	}
	
	// Update is called once per frame
	void Update (){
		
		if( !audio.isPlaying ){
			
			// The integer Range excludes its upper bound, so any index from 0 to Length-1 can be
			// picked.
			audio.clip = pOmbionce[UnityEngine.Random.Range(0, pOmbionce.Length)];
			audio.Play();
		}
	}
	
	// Create the GUI
	void OnGUI (){
	
		// With no goody yet, nothing at all is drawn.
		if( GoodyScript.gThis != null ){

		GUI.skin = GameScript.gGUISkin;
		
		int vWidth = Screen.width;
		int vHeight = Screen.height;
		
		// Full length of a resource bar, one fifth of the screen width, so a 1280-pixel-wide
		// screen gives a 256-pixel bar.
		int vBarWid = (int)(vWidth * 0.2f);
		 
		if( GameScript.gAndroid && GoodyScript.gThis != null ) {
			// On Android the touch joystick is drawn at the rectangle that GoodyScript uses for
			// it.
			GUI.DrawTexture( GoodyScript.gThis.pJoyRect, pJoyTex );
		}
		
		
		// RepeatButton reports true on every pass while it is pressed, so the scoreboard appears
		// only while the button is held and closes as soon as it is released.
		if( GUI.RepeatButton(new Rect(vWidth/2-32, 10, 64, 64), pTexUpvote) ){
			pShowScores = true;
		} else {
			pShowScores = false; 
		}
		GUI.Label( new Rect(vWidth/2-64, 70, 128, 50), ""+GoodyScript.gUpvotes, "big" );
		
		float vWid;
			
		if( GameScript.gModus == "butterfly" ){
		
			// The fill width is the nectar fraction times the bar length: 30 out of 60 nectar on a
			// 256-pixel bar gives 128 pixels.
			vWid = (GoodyScript.gButterfly.pNectar/GoodyScript.gButterfly.pMaxNectar) * vBarWid;
			GUI.color = new Color( 1,1,1, 1 );
			
			if( GoodyScript.gButterfly.pFlowerScript != null && GoodyScript.gButterfly.pFlowerScript.pNectar > 0.0f ){ 
				// The alpha swings between 0.3 and 1.0, repeating about every 0.63 s, and it
				// pulses only while the flower under the butterfly still holds nectar.
				float vRipple = 0.3f + Mathf.Abs(Mathf.Sin(Time.time*5) * 0.7f);
				GUI.color = new Color( 1,1,1, vRipple );
			}

			GUI.DrawTexture( new Rect(20,10, 40, 40), pTexNectar );
			// The fill uses the palette texture and is tinted by GUI.color, so it is the fill that
			// pulses.
			GUI.DrawTexture( new Rect(65, 28, vWid, 4), Paint3D.gThis.pPalette ); 
			
			// Resets the colour so that the background strip drawn just below the fill stays
			// opaque at full bar length.
			GUI.color = new Color( 1,1,1, 1 );
			GUI.DrawTexture( new Rect(65, 32, vBarWid, 4), pTexBarBk );
		
		} else if( GameScript.gModus == "caterpillar" ){
			
			vWid = (GoodyScript.gCaterpillar.pLeaf/GoodyScript.gCaterpillar.pMaxLeaf) * vBarWid;
			GUI.color = new Color( 0,1,0, 1 );
			
			// The leaf bar pulses while the caterpillar plays its "eat" animation.
			if( GoodyScript.gCaterpillar.pAnimName == "eat" ){ 
				float vRipple = 0.3f + Mathf.Abs(Mathf.Sin(Time.time*5) * 0.7f);
				GUI.color = new Color( 0,1,0, vRipple );
			}
			
			GUI.DrawTexture( new Rect(65, 28, vWid, 4), pTexBar );
			GUI.color = new Color( 1,1,1, 1 );
			GUI.DrawTexture( new Rect(20,10, 40, 40), pTexLeaf );
			GUI.DrawTexture( new Rect(65, 32, vBarWid, 4), pTexBarBk );
		}
		
		GUI.Label( new Rect(10, Screen.height-230, 356, 30), "TAB or T to open Chat");
		
		//show feedback
		for( int i=0; i<GoodyScript.gFeedback.Length; i++ ){
					
			// Each line is drawn first in black one pixel higher, then in its own colour, which
			// gives it a dark edge. Rows are 20 pixels apart, starting 200 pixels above the
			// bottom.
			GUI.color = Color.black;
		
			GUI.Label( new Rect(10, Screen.height-201+i*20, 450, 30), ""+GoodyScript.gFeedback[i] );
			
			GUI.color = GoodyScript.gFeedbackColor[i];
		
			GUI.Label( new Rect(10, Screen.height-200+i*20, 450, 30), ""+GoodyScript.gFeedback[i] );
		}
	

		// The loop leaves GUI.color at the last feedback colour, so it is reset before the chat
		// panel is drawn.
		GUI.color = new Color( 1,1,1, 1 );
		if( GoodyScript.gTalkTog ){
			
			// A box the size of the whole screen sits behind the chat controls.
			GUI.Box( new Rect(0,0, vWidth, vHeight), string.Empty );
			
			GUI.color = new Color( 1, 0.6F, 0f,1 );
			GUI.Label( new Rect(vWidth/2-160,vHeight-160, 150, 40), "Chat" );
			GUI.color = new Color( 1,1,1, 1 );
		
			bool vReturn = false;
			
			// The control is named and then focused on every pass, so keystrokes keep going into
			// the chat field.
			GUI.SetNextControlName( "MyTextField" );
			pInputText = GUI.TextArea( new Rect(vWidth/2-150,vHeight-100, 300, 30), pInputText );
		
			GUI.FocusControl( "MyTextField" );
			
			// A TextArea accepts Enter as a newline character, so finding one is how an Enter
			// press is detected.
			if( FrontMenuScript.ContainsString(pInputText, "\n") ){
				vReturn = true;
				
			}
		
			// Either Enter or the tick button submits. Only Enter closes the panel; the tick
			// button leaves gTalkTog set.
			if( vReturn == true || GUI.Button(new Rect(vWidth/2+160,vHeight-100, 50, 50), pTickTex) ){	
	
				if( vReturn ) {
					GoodyScript.gTalkTog = false;
					// Drops every newline, wherever the cursor or a paste put it.
					pInputText = pInputText.Replace( "\n", string.Empty );
				}
				
				// Rude text is not dropped. The placeholder phrase is posted in its place.
				if( FrontMenuScript.IsRude(pInputText) ){
					pInputText = "rudeness detected";
				}
				
				
				// Text that fails LongEnough is neither shown nor sent, but it is still cleared
				// below.
				if( FrontMenuScript.LongEnough(pInputText) ){
					GoodyScript.Feedback( GameScript.GetName() + "> " +pInputText, Color.white, -1 );
					if( GameScript.gMultiplayer ){
						MUSScript.SubmitTalk( GameScript.GetName() + "> " + pInputText, Color.white );
					}
				}
				pInputText = string.Empty;
				
			} else if( GUI.Button(new Rect(vWidth/2+220,vHeight-100, 50, 50), pCrossTex) ){	
				// The cross button closes the panel and throws the text away without posting it.
				GoodyScript.gTalkTog = false;
				pInputText = string.Empty;
			}
		}
		
		for( int i=0; i<BaddyScript.gBaddies.Count; i++ ){
			
			// gBaddies is an ArrayList, so each entry has to be cast.
			BaddyScript vBaddy = (BaddyScript)BaddyScript.gBaddies[i];
			
			if( Camera.main != null ){
				
				Vector3 Dir = Camera.main.transform.forward;
				Vector3 Dir2 = vBaddy.pPos - Camera.main.transform.position;
				Dir2.Normalize();
				
				// Both vectors are unit length, so the difference has magnitude 2·sin(θ/2). Below
				// 0.9 means the baddy lies within about 53° of the view direction, and this also
				// leaves out baddies behind the camera.
				Vector3 Testofdirection = Dir - Dir2;
				
				if( Testofdirection.magnitude < 0.9 ){
					
					Vector2 vScreenPos = vBaddy.pScreenPos + new Vector3(0,0.2f,0);
					
					GUI.color = vBaddy.pTeam;
					
					// GUI y grows downward while screen y grows upward, hence vHeight minus y.
					GUI.Label( new Rect(vScreenPos.x-50, vHeight-vScreenPos.y, 100, 30), vBaddy.pName );
					
					GUI.color = new Color(1,1,1, 1);
					
					//Upvotes and cheeky wriggles
					if( GoodyScript.IsCloser(vBaddy.pPos, 30) && vBaddy.pType == "butterfly" && GameScript.gModus == "butterfly" ){
						
						//upvote button
						if( vBaddy.pUpvoteTimer <= 0 && GUI.Button(new Rect(vScreenPos.x-50,vHeight-vScreenPos.y+42, 40, 40), pTexUpvote)){
							
							// The button is drawn only while the timer is at or below zero, so
							// setting it to 60 hides the button.
							vBaddy.pUpvoteTimer = 60;
							MUSScript.SubmitUpvote( vBaddy.pID );
							GoodyScript.Feedback( "You upvoted " + vBaddy.pName, Color.white, -1 );
						
						}
						
						// The love button is hidden while this baddy's love timer is positive.
						if( vBaddy.pLoveTimer <= 0 ){
						
							//zing button
							if( vBaddy.pHotForYou > 0 ){
								
								// When pHotForYou is positive, the red button sends SubmitLove
								// with true and adds 2 to the player's own upvotes. Otherwise the
								// same button sends false.
								GUI.color = Color.red;
								if( GUI.Button(new Rect(vScreenPos.x-50-43,vHeight-vScreenPos.y+42, 40, 40), pLoveTex) ){
								
									MUSScript.SubmitLove( vBaddy.pID, true );
									vBaddy.pLoveTimer = 60;
									GameScript.PlaySoundSimple( GameScript.gAudioCheekyAccept, GoodyScript.gTrans, false ); 
								
									GoodyScript.gUpvotes += 2;
								}
								GUI.color = Color.white;
								
							} else {
							
								//lub button
								if( GUI.Button(new Rect(vScreenPos.x-50-43,vHeight-vScreenPos.y+42, 40, 40), pLoveTex) ){
									
									vBaddy.pLoveTimer = 60;
									MUSScript.SubmitLove( vBaddy.pID, false );							
		
									GoodyScript.Feedback( "You gave " + vBaddy.pName + " a cheeky wriggle", new Color(1, 0.733F, 0.733F), -1 );
									
									GameScript.PlaySoundSimple( GameScript.gAudioCheekyGiven, GoodyScript.gTrans, false ); 
								}
							}
						}
					}
				}	
			}
		}
		
		
		//Most Upvotes Box
		if( pShowScores ){
			
			// Darkened middle third of the screen.
			GUI.Box( new Rect(vWidth*0.33f, 0, vWidth*0.33f, vHeight), string.Empty );
			
			string[] vSorted = new string[BaddyScript.gBaddies.Count+1];
			int[] vSortedUp = new int[BaddyScript.gBaddies.Count+1];
			
			// Every baddy plus the local player goes into one list, so the board holds Count+1
			// rows.
			List<Player> vPlayers = new List<Player>();
			Player vTemp = null;
			
			for( int i=0; i<BaddyScript.gBaddies.Count; i++ ){ 
				BaddyScript vBaddy = BaddyScript.gBaddies[i] as BaddyScript;
				vTemp = new Player();
				vTemp.pName = vBaddy.pName;
				vTemp.pUpvotes = vBaddy.pUpvotes;
				vPlayers.Add( vTemp );
			}
			vTemp = new Player();
			vTemp.pName = GameScript.gName;
			vTemp.pUpvotes = GoodyScript.gUpvotes;
			vPlayers.Add( vTemp );
			
			// Comparing p2 to p1 sorts by upvotes, highest first. List.Sort is not stable, so the
			// order of tied players is not fixed.
			vPlayers.Sort(delegate(Player p1, Player p2) { return p2.pUpvotes.CompareTo(p1.pUpvotes);});
			
			//height of window
			float vLarge = vPlayers.Count*30;
		
	
			// Content height is 30 pixels per row but never less than the view's 60% of screen
			// height. For example, 10 players on a 720-pixel screen give 300, which is raised to
			// 432.
			if( vLarge < vHeight*0.6f ){
				vLarge = vHeight*0.6f;
			}		
			// The final arguments hide the horizontal scrollbar and always show the vertical one.
			pScroller = GUI.BeginScrollView (new Rect (vWidth*0.33f, 90, vWidth*0.33f-30, vHeight*0.6f), pScroller, new Rect (0, 0, vWidth*0.33f-100, vLarge), false, true);
			int vOff = 30;

		
			GUI.color = new Color( 1, 0.6F, 0f,1 );
			
			for( int i=0;i<vPlayers.Count; i++ ){
				// The player's own row is found by name, so a baddy with the same name is marked
				// too.
				if( vPlayers[i].pName == GameScript.gName ) {
					GUI.DrawTexture(new Rect(10, 0 + (i*vOff), 30, 30), pTexUpvote );
				}
				
					// Ranks start from 1.
					GUI.Label( new Rect(50, 10 + (i*vOff), 100, 30), ""+(i+1) +"." );
					GUI.Label( new Rect(50+Screen.width*0.05f, 10 + (i*vOff), 200, 30), ""+vPlayers[i].pName );
					GUI.Label( new Rect(50+Screen.width*0.15f, 10 + (i*vOff), 100, 30), ""+vPlayers[i].pUpvotes );
			}
			
			GUI.EndScrollView();
			
			
			GUI.color = new Color(1,1,1,1);

			GUI.color = new Color( 0.73f, 1, 1,1 );
			GUI.Label( new Rect(vWidth*0.5f-120,10, 240, 40), "Most Upvotes", "big" );
			GUI.color = new Color(1,1,1,1);
		}
		}
	}
	
	/// <summary>
	/// A plain name and upvote pair, used only to sort and draw the scoreboard.
	/// </summary>
	public class Player {
		
		public string pName;
		public int pUpvotes;
	};
}
