/*
 * Draws the game's front menu as a state machine driven by the shared string GameScript.gState. On
 * each OnGUI call, the case for the current state fills three parallel arrays (labels, icons,
 * enabled flags) and acts on vButChosen, the label picked on an earlier call. The code after the
 * switch then lays the arrays out as buttons and records the next pick. pDoItOnce lets only one
 * pick through per mouse press and is rearmed on MouseUp. On the name screen, typed text is
 * filtered and cut by the static string helpers at the bottom before it is saved and MUSScript is
 * asked to connect.
 */
using UnityEngine;

public class FrontMenuScript : MonoBehaviour
{

	/// <summary>
	/// Label picked during an earlier OnGUI call, reset to "Null" just before the buttons are
	/// redrawn, so a pick is acted on by the switch of the next call only; the Android back key
	/// also writes "Back" here directly.
	/// </summary>
	string vButChosen;

	/// <summary>
	/// Name being typed, restored from PlayerPrefs in Start and written back under the same key
	/// when play is accepted.
	/// </summary>
	string pInputText;

	#region GUI variables
	public Texture pCoverTex;	
	public Texture pMelvatroTex;
	public Texture pBackTex;
	public Texture pSettingsTex;
	public Texture pPlayTex;
	public Texture pFFTex;
	public Texture pUpTex;
	public Texture pDownTex;
	public Texture pHelpTex;
	public Texture pLockedTex;
	public Texture pSmallButtonTex;
	public Texture pSmallButtonOverTex;
	public Texture pSmallButtonDownTex;
	public Texture pQualityTex;
	public Texture pResolutionTex;
	public Texture pNameFieldTex;
	public Texture pLiteTex;
	public Texture pCalendarTex;
	public Texture pShopTex;
	public Texture pInstructionsTex;
	public Texture pRainbowTex;
	
	/// <summary>
	/// pChoices, pChoicesPics and pAllowed are parallel: index i of each describes one button, so a
	/// state case must give all three the same length before the drawing loops read them.
	/// </summary>
	string [] pChoices;
	Texture [] pChoicesPics;
	bool [] pAllowed;
	GUISkin pGUISkin;
	/// <summary>
	/// Offset into the room list passed to MUSScript.ShowRooms; reset to 0 while on Splash and
	/// moved by the arrows on the room screen.
	/// </summary>
	int pRoomIndex;
	
	/// <summary>
	/// While false, further presses reported by MakeButton are ignored; it is cleared when a pick
	/// is taken and set again on MouseUp.
	/// </summary>
	bool pDoItOnce = true;

	bool pMouseOver;
	
	public Texture[] pLevelPics;
	/// <summary>
	/// Reset at the top of each OnGUI and set by MakeButton when the mouse is inside any button it
	/// draws; copied into pMouseOver at the end.
	/// </summary>
	bool pIsOver;
	#endregion
	/// <summary>
	/// Loads the skin, restores the saved name or starts empty, and enters Splash with empty choice
	/// arrays; pAllowed stays unset, which is harmless because the drawing loops do not run for
	/// zero choices.
	/// </summary>
	void Start ()
	{	
		pGUISkin = Resources.Load ("BSkin") as GUISkin;
		
		if (PlayerPrefs.HasKey("ButterflyName"))
		{
			pInputText = PlayerPrefs.GetString("ButterflyName");
		}
		else
		{
			pInputText = string.Empty;
		}
		
		GameScript.gState = "Splash";
		pChoices = new string [0];
		pChoicesPics = new Texture[0];

	}

	
	void OnGUI ()
	{		
		

		pIsOver = false;
		
		GUI.skin = pGUISkin;

		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), pRainbowTex);
		
		// The cover is drawn twice, black and then white one pixel lower, giving it a dark edge;
		// both it and the version label are skipped on the name screen.
		if(GameScript.gState != "Choose name")
		{
		GUI.color = Color.black;
		GUI.DrawTexture(new Rect(-10, Screen.height/2-256, 512,512), pCoverTex);
		GUI.color = Color.white;
		GUI.DrawTexture(new Rect(-10, Screen.height/2-255, 512,512), pCoverTex);
		
		GUI.color = new Color(0.83f,1f,0.83f,1f);
		GUI.Label(new Rect(10,10,300,200), "Butterfly game, Beta 1.2.3f");
		GUI.color = new Color(256.0f/256.0f,256.0f/256.0f,256.0f/256.0f,256.0f/256.0f);
		}
		
		#region layout
		string vHelp = "\n";

		int border = 0;
		int divider = 1;
		
		if(GameScript.gAndroid)
		{
			divider = 1;
		}
		// Example with Screen.height 720: buttonHeight is 720/15 = 48, buttonWidth 48*6 = 288,
		// buttonSpacing (int)(72*0.05f) = 3; divider is 1 on both branches.
		int buttonHeight = Screen.height / 15*divider;
		int buttonWidth =  (Screen.height / 15)*divider * 6;
		
		int buttonSpacing = (int)(Screen.height / 10 * 0.05f)*divider;
		
		// x right-aligns the column (1280 wide gives 1280-288-3 = 989); y stacks the buttons up
		// from the bottom, e.g. 3 choices give 720-3*51 = 567. pChoices here still holds the
		// previous call's array, because the switch replaces it afterwards.
		int x =Screen.width - buttonWidth - buttonSpacing;
		int y = Screen.height - pChoices.Length * (buttonHeight + buttonSpacing);
		#endregion
		
		#region about button
		if(GameScript.gState == "Splash")
		{
		// MakeButton keeps returning true while the mouse is held, so pDoItOnce keeps one press
		// from opening the page repeatedly.
		if (MakeButton(new Rect(10, Screen.height-(buttonHeight + buttonSpacing), buttonWidth, buttonHeight), "MELVATRO", pMelvatroTex, null, null))
		{
			if (pDoItOnce){
				pDoItOnce = false;
				if(GameScript.gAndroid)
				{
					Application.OpenURL("http://market.android.com/search?q=melvatro");
				}
				else
				{
					Application.OpenURL("http://www.melvatro.example/");
				}
			}
		}
		}
		#endregion
		
		#region back button in android 
		if(GameScript.gAndroid)
		{
			// On Android the back key quits from Awake or Splash; otherwise it sets "Back", which
			// the switch below reads in this same call.
			if(Input.GetKey(KeyCode.Escape))
			{
				if(GameScript.gState == "Awake" || GameScript.gState == "Splash")
				{
					Application.Quit();
				}
				else
				{
					vButChosen = "Back";
				}
			}
						
			if(GameScript.gLite)
			{
				GUI.DrawTexture(new Rect(Screen.width-138,10,128,128), pLiteTex);
			}
		}
		#endregion
		
		// Each case rebuilds its arrays on every call, then compares vButChosen with its labels; a
		// state set here is drawn by the code after the switch in this same call.
		switch (GameScript.gState)
		{
			case "Awake":
			pChoices = new string[]{"Play"};
			pChoicesPics = new Texture[]{pPlayTex};
			pAllowed = new bool[]{true};
			if (vButChosen == "Play")
			{
					GameScript.gState = "Splash";
			}
			break;
			case "Splash":
				pRoomIndex = 0;
				vHelp += string.Empty;
				pChoices = new string[]{"PLAY","INSTRUCTIONS","OPTIONS"};
				pChoicesPics = new Texture[]{pPlayTex,pInstructionsTex,pSettingsTex};
				pAllowed = new bool[]{true,true,true};
				if (vButChosen == "PLAY")
				{
					GameScript.gState = "Choose name";
				}
				if (vButChosen == "INSTRUCTIONS")
				{
					GameScript.gState = "Instructions";
				}
				if (vButChosen == "OPTIONS")
				{
					GameScript.gState = "Options";
				}
				break;
			case "Instructions":
				border = 100;
				pChoices = new string[]{"BACK"};
				pChoicesPics = new Texture[]{pBackTex};
				pAllowed = new bool[]{true};
				vHelp = "ARROW KEYS to FLY/WALK\n\nBRUSH BUTTON TO PAINT USING MOUSE\n\nCOLLECT NECTAR FOR COLOURS";
				if (vButChosen == "BACK")
				{
					GameScript.gState = "Splash";
				}
				break;
			case "Options":
				pChoices = new string[]{"RESOLUTION","QUALITY","BACK"};
				pChoicesPics = new Texture[]{pResolutionTex,pQualityTex,pBackTex};
				pAllowed = new bool[]{true,true,true};
				vHelp = string.Empty;
				if (vButChosen == "RESOLUTION")
				{
					GameScript.gState = "Resolution";
				}
				else if (vButChosen == "QUALITY")
				{
					GameScript.gState = "Quality";
				}
				else if (vButChosen == "BACK")
				{
					GameScript.gState = "Splash";
				}
				break;
			case "Resolution" :
				vHelp = string.Empty;
				pChoices = new string[]{"640x480","800x600","1024x768","BACK"};
				pChoicesPics = new Texture[]{pResolutionTex,pResolutionTex,pResolutionTex,pBackTex};
				pAllowed = new bool[]{true,true,true,true};
				switch (vButChosen)
				{
					case "640x480":
						// The true argument asks for full screen; every choice returns to Options.
						Screen.SetResolution(640,480,true);
						GameScript.gState = "Options";
						break;
					case "800x600":
						Screen.SetResolution(800,600,true);
						GameScript.gState = "Options";
						break;
					case "1024x768":
						Screen.SetResolution(1024,768,true);
						GameScript.gState = "Options";
						break;
					case "1200x720":
						Screen.SetResolution(1200,720,true);
						GameScript.gState = "Options";
						break;
					case "1440x900":
						Screen.SetResolution(1440,900,true);
						GameScript.gState = "Options";
						break;
					case "BACK":
						GameScript.gState = "Options";
						break;
				}
				break;
			case "Quality":
				pChoices = new string[]{"4 Star","3 Star","2 Star","1 Star","BACK"};
				pChoicesPics = new Texture[]{pQualityTex,pQualityTex,pQualityTex,pQualityTex,pBackTex};
				pAllowed = new bool[]{true,true,true,true,true};
				switch (vButChosen)
				{
					case "4 Star":
						// The star labels map to quality indices 6, 4, 3 and 1, applied with
						// expensive changes enabled.
						QualitySettings.SetQualityLevel(6,true);
						GameScript.gState = "Options";
						break;
					case "Beautiful":
						QualitySettings.SetQualityLevel(5,true);
						GameScript.gState = "Options";
						break;
					case "3 Star":
						QualitySettings.SetQualityLevel(4,true);
						GameScript.gState = "Options";
						break;
					case "2 Star":
						QualitySettings.SetQualityLevel(3,true);
						GameScript.gState = "Options";
						break;
					case "Fast":
						QualitySettings.SetQualityLevel(2,true);
						GameScript.gState = "Options";
						break;
					case "1 Star":
						QualitySettings.SetQualityLevel(1,true);
						GameScript.gState = "Options";
						break;
					case "BACK":
						GameScript.gState = "Options";
						break;
				}
				break;
			case "Choose name":
				vHelp="BUTTERFLY NAME:";

				// Any typed character that is not an ASCII letter or digit is blanked before the
				// text area handles the event, so spaces and punctuation never enter the name.
				char c = Event.current.character;
				if (!(c >= 'a' && c <= 'z') && !(c >= 'A' && c <= 'Z') && !(c >= '0' && c <= '9'))
				{
					Event.current.character = '\0';

				}	

				GUI.SetNextControlName ("MyTextField");

				Rect vNameRect = new Rect(x,y-1 * (buttonHeight-buttonSpacing),buttonWidth,30);

				// The result is cut to 15 characters with newlines dropped, so Return cannot add a
				// line to the field.
				pInputText = LimitTheString(GUI.TextArea(vNameRect,pInputText),15);
	
				// Focus is forced on every call so typing reaches the field without a click.
				GUI.FocusControl("MyTextField");
				pChoices = new string[]{"PLAY","BACK"};
				pChoicesPics = new Texture[]{pPlayTex,pBackTex};
				pAllowed = new bool[]{true,true};

							
				// A held Return counts like pressing PLAY; LongEnough then requires at least two
				// non-space characters.
				if (vButChosen == "PLAY" || Input.GetKey(KeyCode.Return))
				{
					if(LongEnough(pInputText))
					{
						// The warning cut to 15 characters is "rudeness is ban", which is exactly
						// what the field holds after the replacement below.
						if(!IsRude(pInputText) && pInputText != LimitTheString("rudeness is banned",15))
						{
							// This class never sets Pre-lobby, Choose Room, Start game or Put
							// stuff in itself; it only moves to Waiting and asks MUSScript to
							// connect.
							PlayerPrefs.SetString("ButterflyName", pInputText);
							GameScript.SetName(pInputText);
							pChoices = new string[]{};
							GameScript.gState = "Waiting";
							MUSScript.ConnectToServer();
						}
						else
						{
							// The warning replaces the typed name in the field; the check above
							// refuses it as the field cuts it, so a held Return does not take it
							// as the name.
							pInputText = "rudeness is banned";
						}
					}
				}
				if (vButChosen == "BACK")
				{
					GameScript.gState = "Splash";
				}
				break;
			case "Waiting":
				vHelp = "Please wait, connecting...";
				pChoices = new string[]{"STOP"};
				pChoicesPics = new Texture[]{pBackTex};
				pAllowed = new bool[]{true};

				if (vButChosen == "STOP")
				{
					// Stopping disconnects before returning to Splash, so the next PLAY starts a
					// fresh connection.
					MUSScript.DisconnectFromServer();
					GameScript.gState = "Splash";
				}
				break;
			case "Start game":
				
				vHelp = "Please wait, loading...";
				pChoices = new string[]{};
				pAllowed = new bool[]{};
				pChoicesPics = new Texture[]{};

				
				break;
			case "Put stuff in":
				vHelp = "Please wait, loading...";
				pChoices = new string[]{};
				pAllowed = new bool[]{};
				pChoicesPics = new Texture[]{};
				break;
			case "Pre-lobby":
				vHelp = "Loading rooms";
				pChoices = new string[]{"Back"};
				pChoicesPics = new Texture[]{pBackTex};
				pAllowed = new bool[]{true};
				if (vButChosen == "Back")
				{
					MUSScript.DisconnectFromServer();
					GameScript.gState = "Splash";
				}
				break;
			case "Choose Room":
				// One slot is added after the rooms for BACK, so 4 rooms give 5 entries with BACK
				// at index 4.
				string[] vRooms = MUSScript.ShowRooms(pRoomIndex,6);
				int vChoicesNum = vRooms.Length+1;
				pChoices = new string[vChoicesNum];
				pChoicesPics = new Texture[vChoicesNum];
				pAllowed = new bool[vChoicesNum];
				for(int i = 0; i < vRooms.Length; i++)
				{
					pChoices[i] = vRooms[i];
					// Rooms whose label contains "FULL" are disabled; on Android lite builds,
					// labels containing either of the two named areas are disabled too.
					if(ContainsString(vRooms[i],"FULL"))
					{
						pAllowed[i] = false;
					}
					else
					{
					if(GameScript.gAndroid && GameScript.gLite)
					{
					if(pChoices[i].IndexOf("BallPark") >= 0 || pChoices[i].IndexOf("AirIsland") >= 0)
					{
						pAllowed[i] = false;
					}
					else
					{

					pAllowed[i] = true;
					}
					}
					else
					{
						pAllowed[i] = true;
					}
					}
					
				}
				pChoices[vRooms.Length] = "BACK";
				pAllowed[vRooms.Length] = true;
				pChoicesPics[vRooms.Length] = pBackTex;
			
				if (vButChosen == "BACK")
				{
					GameScript.gState = "Choose name";
				} else if
				(vButChosen != "Null")
				{
					for(int i = 0; i < vRooms.Length; i++)
					{
						
						if(vButChosen == vRooms[i])
						{
							GameScript.gState = "Waiting";
							MUSScript.JoinRoom(i+pRoomIndex);
						}
					}
				}
				break;
			
		}
		if(GameScript.gState == "Choose Room")
		{
			vButChosen = "Null";
			int vColumn = 0;
			int vRow = -1;
			
			float vScale = 2f;
			
			y = 10;
			int vStartX = x;
			
			for (int c=0; c<pChoices.Length; c++)
			{

				// c%1 is 0 for every c, so each choice starts a new row and the rooms form one
				// column.
				vColumn = c%1;
				if(vColumn == 0)
				{
					vRow++;
				}

				Rect vOutRect;
				if(pChoices[c] != "BACK" && pChoices[c] != "BUY")
				{
					// Rooms are drawn at double size from y = 10 downward: with buttonHeight 48
					// and spacing 3, room c sits at 10 + c*102. BACK is drawn at normal size in
					// the bottom-right corner.
					vOutRect = new Rect (vStartX+(buttonWidth+buttonSpacing)*vColumn, y+vRow*((buttonHeight*vScale)+(buttonSpacing*vScale)), buttonWidth*vScale, buttonHeight*vScale);
				}
				else if(pChoices[c] == "BUY")
				{
					vOutRect = new Rect (x,Screen.height-(buttonHeight + buttonSpacing)*2, buttonWidth, buttonHeight);
				}
				else
				{
					vOutRect = new Rect (x,Screen.height-(buttonHeight + buttonSpacing), buttonWidth, buttonHeight);
				}
				Texture vLevelPic = new Texture ();
				int vLevelNum =0;
				// A room matching none of the four names keeps preview 0.
				if (pChoices[c].IndexOf("Old Sycamore")>= 0)
				{
					vLevelNum = 0;
				}
				else if (pChoices[c].IndexOf("Golden Pond")>= 0)
				{
					vLevelNum = 1;
				}
				else if (pChoices[c].IndexOf("Jardin de Nuit")>= 0)
				{
					vLevelNum = 2;
				}
				else if (pChoices[c].IndexOf("Utopia")>= 0)
				{
					vLevelNum = 3;
				}
				
				if(pChoices[c] != "BACK" && pChoices[c] != "BUY")
				{
					vLevelPic = pLevelPics[vLevelNum];
				}
				else
				{
					vLevelPic = pChoicesPics[c];
				}

				// A disabled room shows its preview with a red label and no button, so it cannot
				// be picked.
				if(pAllowed[c])
				{
					if(pChoices[c] != "BACK" && pChoices[c] != "BUY")
					{
				if(MakeButton(vOutRect,pChoices[c],pChoicesPics[c],null,vLevelPic))
				{					
					
					if (pDoItOnce)
					{
						vButChosen = pChoices[c];
						pDoItOnce = false;
					}	
				}
				}
				else if(MakeButton(vOutRect,pChoices[c],pChoicesPics[c],null,null))
				{					
					
					if (pDoItOnce)
					{
						vButChosen = pChoices[c];
						pDoItOnce = false;
					}	
				
				}
				}
				else
				{

					GUI.DrawTexture(vOutRect,vLevelPic);
					vOutRect.y += (int)(vOutRect.height*0.3f);
					vOutRect.x = vOutRect.x + vOutRect.width*0.05f;
					GUI.color = new Color(256.0f/256.0f,0f,0f,256.0f/256.0f);
					GUI.Label (vOutRect, pChoices[c]);
					GUI.color = new Color(256.0f/256.0f,256.0f/256.0f,256.0f/256.0f,256.0f/256.0f);
					
				}
					
			}
			
			
			// The arrows sit left of the column; pRoomIndex stays within 0 to 6.
			Rect vUp = new Rect(vStartX-(buttonWidth+(buttonSpacing*2))*0.5f, y+(pChoices.Length-2)*((buttonHeight*vScale)+(buttonSpacing)), buttonHeight, buttonHeight);
			if(GUI.Button(vUp,pUpTex))
			{
				if(pRoomIndex > 0)
				{
					pRoomIndex--;
				}
			}
			if(GUI.Button(new Rect(vUp.x,vUp.y+(vUp.height+buttonSpacing),vUp.width,vUp.height),pDownTex))
			{
				if(pRoomIndex < 6)
				{
					pRoomIndex++;
				}
			}
		}
		else
		{
			
		// Help text sits one and a half button slots above the stack, and border (100 on
		// Instructions) lifts it further; e.g. y 567 gives 567 - (int)76.5 = 491.
		int vyPos = y-border-(int)((buttonHeight+buttonSpacing)*1.5f);
		GUI.Label(new Rect(x,vyPos,buttonWidth,vyPos),vHelp);
		
		vButChosen = "Null";
		for (int c=0; c<pChoices.Length; c++)
			{
				Rect vOutRect = new Rect (x, y+c*(buttonHeight+buttonSpacing), buttonWidth, buttonHeight);
				// Outside the room screen, a disabled choice would be drawn as the locked texture
				// instead of a button.
				if(pAllowed[c])
				{
				if(MakeButton(vOutRect,pChoices[c],pChoicesPics[c],null,null))
				{					
					
					if (pDoItOnce)
					{
						vButChosen = pChoices[c];
						pDoItOnce = false;
					}	
				}
				}
				else
				{
					GUI.DrawTexture(vOutRect, pLockedTex);
				}
					
			}
		}


		// Rearming only on MouseUp means one held press yields a single pick, even across several
		// buttons.
		if(Event.current.type == EventType.MouseUp)
		{
			pDoItOnce = true;
		}

		if(pIsOver != pMouseOver)
		{
			pMouseOver = pIsOver;
		}
	}
	
	/// <summary>
	/// A press is judged from the hover and the raw Mouse0 state, not from GUI click events, so
	/// this returns true on every call while the button is held; callers guard with pDoItOnce. A
	/// custom over texture replaces both the over and down looks. With a preview, the label moves
	/// 5% right and 30% down and gets a black shadow one pixel off; without one it moves 20% right
	/// and 10% down.
	/// </summary>
	bool MakeButton(Rect nRect, string nLabel, Texture nTex, Texture nTexRoomOver, Texture nTexPreview)
	{
		Texture vTex = pSmallButtonTex;
		bool nIsPressed = false;
		if(nRect.Contains(Event.current.mousePosition))
		{
			pIsOver = true;
			if(nTexRoomOver == null)
			{
				vTex  = pSmallButtonOverTex;
			}
			else
			{
				vTex = nTexRoomOver;
			}
	
			if(Input.GetKey(KeyCode.Mouse0))
			{
				if(nTexRoomOver == null)
				{
					vTex  = pSmallButtonDownTex;
				}
				nIsPressed = true;
			}
		}

		GUI.DrawTexture(nRect,vTex);
		if(nTex != null)
		{
		GUI.DrawTexture(new Rect(nRect.x+nRect.width*0.05f,nRect.y,nRect.height,nRect.height), nTex);
		}
		if(nTexPreview != null)
		{
			GUI.DrawTexture(nRect, nTexPreview);
		}
		if(nLabel != null)
		{
			if(nLabel != string.Empty)
			{

			if(nTexPreview != null)
			{
				nRect.x = nRect.x+nRect.width*0.05f;
				nRect.y += (int)(nRect.height*0.3f);
			}
			else
			{
				nRect.x = nRect.x+nRect.width*0.2f;
				nRect.y += (int)(nRect.height*0.1f);
			}
			
			if(nTexPreview != null)
			{
				GUI.color = Color.black;
				GUI.Label (new Rect(nRect.x+1,nRect.y+1,nRect.width,nRect.height), nLabel);
				GUI.color = Color.white;
			}
			GUI.Label (new Rect(nRect.x,nRect.y,nRect.width,nRect.height), nLabel);
			}
		}
		
		return nIsPressed;
	}

	
	/// <summary>
	/// Scans nString once while nIndex counts how many key characters have matched in a row; on a
	/// mismatch it restarts at 1 if the character equals the key's first character, else at 0. For
	/// "Room FULL" with "FULL", nIndex climbs 0 to 3 across F, U, L, and the last L returns true.
	/// An empty nString returns false.
	/// </summary>
	public static bool ContainsString(string nString, string nKey)
	{
		int nIndex = 0;
		for (int i = 0; i<nString.Length; i++)
		{
			if (nKey[nIndex]== nString[i])
			{
				if(nIndex >= nKey.Length-1)
				{
					return true;
				}
				nIndex ++;
			}
			else if (nKey[0] == nString[i])
			{
				nIndex = 1;
			}
			else
			{
				nIndex = 0;
			}
		}
		return false;
	}

	/// <summary>
	/// Keeps the characters within the first nNum positions except newlines, so the result can be
	/// shorter than nNum; "ab\ncd" with 4 gives "abc".
	/// </summary>
	public static string LimitTheString(string nString, int nNum)
	{
		string vOutputString = string.Empty;
		for(int i = 0; i < nNum; i++)
		{
			if(nString.Length > i)
			{
				if(string.Empty+nString[i] != "\n")
				{
					vOutputString += nString[i];
				}
			}
		}
		return vOutputString;
	}
	
	/// <summary>
	/// Counts characters that are not a space; "a" and " a " fail, "ab" passes.
	/// </summary>
	public static bool LongEnough(string nString)
	{
		
		int vCount = 0;
		
		for(int i = 0; i < nString.Length; i++)
		{
			

			if(string.Empty+ nString[i] != " ")
			{
				vCount++;
			}
		}
		if(vCount > 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Lower-cases the name and checks each listed word with ContainsString; any match returns
	/// true, including a word found inside a longer one.
	/// </summary>
	public static bool IsRude(string nString)
	{
		
		string vRudeString = nString.ToLower();
					
		string[] vRudeWords = new string[]{"fuck","wank","cunt","sex","dick","fuk","fanny","bastard","prick","whore","nigger","cock","pussy","dildo","shit","kunt","masterbate"};
		
		
		for(int i =0; i < vRudeWords.Length; i++)
		{
			if(FrontMenuScript.ContainsString(vRudeString,vRudeWords[i]))
			{
				
				return true;
			}
		}
		return false;
	}
}
