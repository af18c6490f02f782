/*
 * An in-game skill tree editor built on Unity's immediate-mode GUI, reachable through a static
 * singleton. Toggle opens the editor by nearly pausing time, blurring the camera and registering
 * it as a menu, and closes it by reversing those steps. While it is open, OnGUI draws the tree,
 * where clicks spend points on skills and unlock their children, plus a six-slot action bar fed by
 * clicks and drags. Points and skills spent in a session are recorded so Decline can undo them.
 * Progress is saved either to a per-profile XML file (Save/Load) or to a SkillData object
 * (SaveSkills/LoadSkills).
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

[ExecuteInEditMode]
public class SkillEditor : MonoBehaviour {
	public GUISkin skin;
	public Texture2D Black;
	[HideInInspector]
	public bool drawNow;
	/// <summary>
	/// Fade value from 0 to 1. The backdrop is drawn at half of it, and SkillTreeWin raises it each
	/// GUI pass after Toggle resets it.
	/// </summary>
	float windowAlpha;
	public Texture2D drawArrow;
	[NonSerialized]
	public SkillSlot currentSkill;
	[HideInInspector]
	public List<Skill> skills = new List<Skill>();
	/// <summary>
	/// The action bar. CreateSlots fills it with six empty slots only when it is empty, and Load
	/// may rebuild it with fewer.
	/// </summary>
	public List<SkillSlot> slots = new List<SkillSlot>();
	
	public float IconSize = 150f;
	/// <summary>
	/// Recomputed each frame in Update from the screen height, so icon layout follows the
	/// resolution.
	/// </summary>
	float scaledIconSize = 150f;
	public float IconYCap = 20f;
	
	public Color EnabledSkillColor = new Color(0.76f, 0.76f, 0.4f, 1.0f);
	public Color DisabledSkillColor = new Color(0.5f, 0.5f, 0.5f, 0.75f);
	
	[NonSerialized]
	Skill ToolTipSkill = new Skill();
	
	public int SkillPoints = 0;
	/// <summary>
	/// The skills the player has slotted. It is rebuilt from the slots on Accept and on close, and
	/// Save writes it out as the slot list.
	/// </summary>
	List<Skill> slottedSkills = new List<Skill>();
	
	/// <summary>
	/// Points and skills spent since the editor opened. Decline uses them to refund the points and
	/// remove the levels.
	/// </summary>
	int addedPoints = 0;
	[NonSerialized]
	Skill selectedSkill = null;
	/// <summary>
	/// Debounce timer. Update lowers it every frame, and DrawIcon accepts a level-up click only
	/// while it is negative, then sets it back to 0.1.
	/// </summary>
	float nextLvl = 0;
	List<Skill> addedSkills = new List<Skill>();
	public bool editorEnabled = true;
	/// <summary>
	/// Joystick confirm requests, set inside SkillTreeWin and acted on during the next Repaint
	/// event.
	/// </summary>
	bool joyaccept = false;
	bool joydecline = false;
	
	static SkillEditor _instance = null;
	public static SkillEditor Get{
	    get { return _instance; }
	}
	void Awake()
	{
	    _instance = this;
	}
	
	void Start () {
		CreateSlots();
	}
	
	void CreateSlots()
	{
		if (slots.Count == 0)
		{
			for (int i = 0; i < 6; i++)
			{
				SkillSlot slot = new SkillSlot();
				slots.Add(slot);
			}
		}
	}
	
	BlurEffect blur;
	// Update is called once per frame
	void Update () {
		if(_instance == null)
		   _instance = this;
		
		// Decrementing every frame means the 0.1 set after a click expires after roughly 0.1
		// seconds of frames.
		nextLvl-=Time.fixedDeltaTime;
		
		// Example: at 720 pixels high, 720/1080*1.5 = 1.0, so an IconSize of 150 stays 150. At
		// 1080 it becomes 225.
		float scaler = Screen.height;
		scaler /= 1080;
		scaledIconSize = IconSize * (scaler * 1.5f);
		
		// Game over, being busted or chapter completion closes an open editor. LateUpdate stops
		// reopening it in those states.
		if(MissionLog.Get && Player.Get && editorEnabled ){
			if(Player.Get.GetGameOver || Player.Get.Busted || MissionLog.Get.chapterComplete){
				Toggle();
			}
		}
		if(Application.isEditor){
			if(Input.GetKeyDown(KeyCode.PageUp)) {
				SkillPoints +=20;
			}
		}
		if(editorEnabled){
			// The stick moves the highlighted entry up or down, at most once every 0.2 on
			// nextButtonChange. Only the lower bound is clamped here. SkillTreeWin clamps the
			// upper bound once it knows how many icons it drew.
			if(MainGame.Get.input.JoysticAttached){
				if(MainMenu.Get.nextButtonChange > 0.2f ){
					if(Input.GetAxis("Vertical") > 0.1){
						MainMenu.Get.nextButtonChange = 0; 
						MainMenu.Get.selectedMainbutton--;
						Debug.Log(MainMenu.Get.selectedMainbutton);
					}
					if(Input.GetAxis("Vertical") < -0.1){
						MainMenu.Get.nextButtonChange = 0; 
						MainMenu.Get.selectedMainbutton++;
						Debug.Log(MainMenu.Get.selectedMainbutton);
					}
				}
			}
			if(MainMenu.Get.selectedMainbutton <0)
				MainMenu.Get.selectedMainbutton = 0;
		}

	}
	void Toggle()
	{
		// Targets are cleared on every call, even when the checks below return without toggling.
		if(Player.Get.TargetedObject)
			Player.Get.TargetedObject = null;
		if(Player.Get.TargetObject)
			Player.Get.TargetObject = null;
		
		if (MainMenu.Get.state != MainMenu.State.GAME){
			return;
		}
		if(!HUD.Get.skillbars){
			return;
		}
		// Opening needs an empty menu stack. A tiny timeScale rather than zero keeps time moving
		// very slowly while the tree is shown.
		if (!editorEnabled){
			if(MainGame.Get.MenuStack.Count != 0){
				return;
			}
			Time.timeScale = 0.00001f;
			editorEnabled = true;
			Cursor.Get.Toggle(editorEnabled);
			MainGame.Get.AddMenu(this);
			HUD.Get.HudEnabled = false;

			if(Player.Get)
				slottedSkills = Player.Get.pSkills.Skills;
			if(Camera.main.GetComponent<BlurEffect>())
			{
				blur = Camera.main.GetComponent<BlurEffect>();
				blur.enabled = editorEnabled;
				blur.blurSpread = 0;
			}
			windowAlpha = 0;
			addedSkills.Clear();

		}else{
			// Closing restores normal time, rebuilds slottedSkills from the current slots, resets
			// the spent-point counter and removes the menu, blur and cursor.
			if(editorEnabled){
				editorEnabled = false;
				Time.timeScale = 1;
				
				slottedSkills.Clear();
				
				foreach(SkillSlot s in slots)
				{
					if(s.skill != null)
					slottedSkills.Add(s.skill);
				}
				
				addedPoints = 0;
				Cursor.Get.Toggle(editorEnabled);
				MainGame.Get.RemoveMenu(this);
				HUD.Get.HudEnabled = true;

				if(Player.Get)
					slottedSkills = Player.Get.pSkills.Skills;

				if(Camera.main.GetComponent<BlurEffect>())
				{
					blur = Camera.main.GetComponent<BlurEffect>();
					blur.enabled = editorEnabled;
					blur.blurSpread = 0;
				}
				windowAlpha = 0;
				addedSkills.Clear();
			}
		}
	}
	/// <summary>
	/// After a scene load, while a player exists, this re-enables the component and makes sure
	/// slots exist. Outside tutorial levels it enables skills whose names contain Fuelfire or
	/// MindControl, then calls Reset to refund every level.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if(Player.Get){
			enabled = true;
			CreateSlots();
			if(!Application.loadedLevelName.Contains("Tutorial")){
				foreach(var skill in skills)
				{
					if(skill.name.Contains("Fuelfire") || skill.name.Contains("MindControl"))
						skill.enabled = true;
				}
				Reset();
			}
		}
	}
	void OnGUI () {
		if(editorEnabled || drawNow)
		{
			GUI.skin = skin;
			GUI.color = new Color(1,1,1,windowAlpha*0.5f);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), HUD.Get.Black);
            GUI.color = new Color(1,1,1,1);
			// Window 5 covers the whole screen with the tree, and window 6 holds the help text
			// along the bottom. Bringing 5 to the front keeps the tree above the help.
			GUI.Window(5, new Rect(0, 0, Screen.width, Screen.height), SkillTreeWin, "Skill Tree");
			GUI.Window(6, new Rect(0, Screen.height-125, Screen.width, 250), HelpWindow, "Instructions");
			GUI.BringWindowToFront(5);
        }
	}
	
	void HelpWindow (int id) {
			GUIStyle style = new GUIStyle();
            style.alignment = TextAnchor.MiddleCenter; 
            style.normal.textColor = Color.white * 0.75f;  
            style.wordWrap = true;
			style.fontSize = 10;
				GUILayout.Label("Activate skills with available skillpoints by clicking on them.\n"+
					"You can drag activated skills to the bottom bar so you actually use them in game.\n"+
						"Remember to Press accept so that all the changes will stay."
						,style);
	}
	/// <summary>
	/// Draws the tooltip for whatever ToolTipSkill was set earlier in the same GUI pass, then
	/// clears it. Each pass must set it again for the tooltip to stay visible.
	/// </summary>
	void InfoWin()
	{
		var mousepos = Event.current.mousePosition;
		// Near the bottom 20% of the screen the 125-pixel box is drawn above the cursor. Example:
		// at 1080 pixels high, any y above 864 is shifted up by 125.
		if(mousepos.y > Screen.height*0.8f)
		{
			mousepos.y-=125;
		}
		
		Rect IconInfoWinRect = new Rect(mousepos.x, mousepos.y, 200,125);
		
		if(ToolTipSkill != null)
		{
			GUI.Box(IconInfoWinRect, string.Empty);
			GUI.Box(new Rect(mousepos.x+5, mousepos.y+5, 75,75), ToolTipSkill.Icon);
			ToolTipSkill.DrawSkillDots(new Rect(mousepos.x+5, mousepos.y+5, 75,75), new Vector2(75, 75));
			GUI.Label(new Rect(mousepos.x + 75, mousepos.y, 100,20), ToolTipSkill.name);
			// Passive skills have no mana cost or cooldown, so those lines are left out.
			if(ToolTipSkill.type != SkillType.Passive)
			{
				GUI.Label(new Rect(mousepos.x + 75, mousepos.y+20, 100,20), ToolTipSkill.mana + " Mana");
			}
			GUI.Label(new Rect(mousepos.x + 75, mousepos.y+40, 100,20), ToolTipSkill.type.ToString());
			if(ToolTipSkill.type != SkillType.Passive)
			{
				GUI.Label(new Rect(mousepos.x + 75, mousepos.y+60, 100,20), ToolTipSkill.cooldown + " Cooldown");
			}

			//--Description	
			GUIStyle style = new GUIStyle();
            style.alignment = TextAnchor.UpperLeft; 
            style.normal.textColor = Color.white;  
            style.wordWrap = true;
			style.fontSize = 10;
			
			GUI.Label(new Rect(mousepos.x+10, mousepos.y+85, 195,75), "" + ToolTipSkill.description, style);
		}
		ToolTipSkill = null;
	}
	/// <summary>
	/// Opens or closes the editor on the Skills button or on escape. Nothing happens once the
	/// chapter is complete or the player is out, because Update handles those cases.
	/// </summary>
	void LateUpdate () {
		if(MissionLog.Get && MissionLog.Get.chapterComplete)
			return;
		if(Player.Get){
			if(Player.Get.GetGameOver || Player.Get.Busted){
				return;
			}
		}
		if(MainGame.Get && MainGame.Get.GameHasStarted)
		{
			if(MainGame.Get.input.GetButtonDown("Skills") || MainGame.Get.CheckEscape(this, false))
			{
				Toggle();
			}
		}
	}
	
	void SkillTreeWin (int WindowID) {
		if(!HUD.Get)
			return;
		// Blur strength and window alpha ramp up by fixedDeltaTime on each GUI pass until they
		// reach 1.
		if(blur && blur.blurSpread < 1)
			blur.blurSpread+=Time.fixedDeltaTime;
		
		if(windowAlpha<1)
			windowAlpha += Time.fixedDeltaTime;
		GUI.color = Color.white;
		GUIStyle id = new GUIStyle();
		id.alignment = TextAnchor.UpperCenter;
		id.normal.textColor = Color.white;
		    
		GUI.Label(new Rect(Screen.width/2 - 55,50, 100, 25), "TELEKINETIC", id);
		GUI.Label(new Rect(Screen.width/2 - 290,50, 100, 25), "MENTAL", id);
		GUI.Label(new Rect(Screen.width/2 + 180,50, 100, 25), "HEAT", id);
		GUI.Label(new Rect(Screen.width/2 - 80 ,20,200,25), "AVAILABLE POINTS: " + SkillPoints);
		
		
		GUI.color = new Color(1f, 1f, 1f, 0.5f);
		
		int i = 0;
		GUI.skin.box.fontSize = (int)scaledIconSize;
		GUI.skin.box.alignment = TextAnchor.MiddleLeft;
		GUI.skin.box.normal.textColor = Color.black;
		// Five background bands, one per tree row, at y = s + row*(s + IconYCap). The labels count
		// up 0, 6, 12, 18, 24, in a font the size of an icon.
		for (int y = 1; y < 6; y++)
		{
			GUI.Box(new Rect(0, scaledIconSize + y*(scaledIconSize+IconYCap), Screen.width, scaledIconSize), i.ToString());
			i+=6;
		}
		GUI.color = Color.white;
			
		int index = 0;
		// DrawIcon raises index for each clickable icon, so afterwards index is the highest icon
		// selection number.
		foreach(Skill skill in skills)
		{
			if(skill.inUse){
				DrawIcon(skill, ref index);
			}
	    }
		
		// Selection numbers 1..index are icons, index+1 is Decline and index+2 is Accept. Example:
		// with 10 clickable icons, 11 highlights Decline and 12 highlights Accept.
		if(MainMenu.Get.selectedMainbutton > index+2)
			MainMenu.Get.selectedMainbutton = index+2;
		
		if(MainMenu.Get.selectedMainbutton > index+1){
			GUI.DrawTexture(new Rect(Screen.width-100, Screen.height-45, 70, 25), HUD.Get.Red);
			if(MainMenu.Get.nextButtonChange > 0.25f && Input.GetKey(KeyCode.JoystickButton0)){
				joyaccept = true;
				MainMenu.Get.nextButtonChange = 0;
			}
		}
		else if(MainMenu.Get.selectedMainbutton > index){
			GUI.DrawTexture(new Rect(Screen.width-180, Screen.height-45, 70, 25), HUD.Get.Red);
			if(MainMenu.Get.nextButtonChange > 0.25f && Input.GetKey(KeyCode.JoystickButton0)){
				joydecline = true;
				MainMenu.Get.nextButtonChange = 0;
			}
		}
		
		// GUI.Button reacts only to mouse events, so a joystick press is carried in a flag and
		// acted on once, during the Repaint event.
		if(GUI.Button (new Rect(Screen.width-100, Screen.height-45, 70, 25), "Accept")|| (joyaccept && Event.current.type == EventType.Repaint))
		{
			joyaccept = false;
			slottedSkills.Clear();
			
			
			foreach(SkillSlot s in slots)
			{
				if(s.skill != null)
				slottedSkills.Add(s.skill);
			}
			
			Toggle();
			addedPoints = 0;
		}
		if(GUI.Button (new Rect(Screen.width-180, Screen.height-45, 70, 25), "Decline")|| (joydecline && Event.current.type == EventType.Repaint))
		{
			joydecline = false;
			// Refunds the session's points, then removes levels newest first. When a level is
			// removed, every skill that lists the removed skill as a parent is closed again.
			SkillPoints = SkillPoints +addedPoints;
			addedPoints = 0;
			addedSkills.Reverse();
	
			foreach(Skill s in addedSkills)
			{
				if(s.RemoveLevel())
				{
					foreach(Skill skrappa in skills)
					{
						foreach(ParentSkill pids in skrappa.pids)
						{
							if(s.id == pids.id)
							{
								skrappa.CloseSkill();
							}
						}
					}
				}
			}
			// Slots that received one of this session's skills are emptied, so declined skills do
			// not stay on the bar.
			if(Player.Get)
			{
				foreach(SkillSlot ss in slots)
				{
					if(addedSkills.Contains(ss.skill))
					{
						ss.skill = null;
					}
				}
			}
			Toggle();
		}
		//Make the bottom icons
		BottomIcons();
		
		// While the left button is held, a selected non-passive skill follows the cursor through
		// Dragged. On release the selection clears, and the tooltip is drawn only when no drag is
		// in progress.
		if(selectedSkill != null && Input.GetMouseButton(0))
		{
			if(selectedSkill.type != SkillType.Passive)
			{
				selectedSkill.Dragged();
			}
		}else{
			if(Input.GetMouseButtonUp(0))
            	selectedSkill = null;
			InfoWin();
		}

	}
	/// <summary>
	/// Draws the six bar slots 55 pixels apart, centred near the bottom, and skips indices past
	/// slots.Count. Hovering shows the tooltip and a pulsing glow, a left press picks the slot's
	/// skill up for dragging, and a right press empties the slot.
	/// </summary>
	void BottomIcons()
	{
		for (int i = 0; i < 6; i++)
		{
			Rect rect = new Rect(Screen.width/2-150+i*55, Screen.height-60, 50, 50);
			if( slots.Count > i){
				var skill = slots[i].skill;
				
				if(rect.Contains(Event.current.mousePosition))
				{
					ToolTipSkill = skill;
					GUI.color = new Color(1f, 1f, 1f, Mathf.PingPong(Time.time, 1));
					GUI.DrawTexture(new Rect(Screen.width/2 - 175+i*55, Screen.height-85, 100, 100), HUD.Get.SlotGlow);
					GUI.color = new Color(1f, 1f, 1f, 1f);
					if(Input.GetMouseButtonDown(0))
					{
						selectedSkill = skill;
					}
					if(Input.GetMouseButtonDown(1))
					{
						slots[i].skill = null;
					}
				}

				Rect r = new Rect(Screen.width/2-150+i*55, Screen.height-60, 50, 50);
				// Each slot is given the current drag selection by reference, so the slot's own
				// Update can consume it or change it.
				slots[i].Update(ref selectedSkill, r);
			}
		}
	}
	/// <summary>
	/// Places the icon at column myPos.x and row myPos.y, which lines up with the bands. Example: s
	/// = 150, width 1920 and myPos (0,1) give x = 960+20-150 = 830 and y = 150+170 = 320. Only
	/// skills that are not disabled and are either enabled or have no parents can be clicked, and
	/// only those get a selection number.
	/// </summary>
	void DrawIcon(Skill skill, ref int id)
	{
			Rect rect = new Rect((Screen.width/2+20-scaledIconSize) + skill.myPos.x*scaledIconSize
			, (scaledIconSize) +skill.myPos.y*(scaledIconSize+IconYCap), scaledIconSize, scaledIconSize);
			if(!skill.disabled&&(skill.enabled || skill.pids.Count == 0))
			{
					// An available skill with no levels yet is tinted with EnabledSkillColor.
					if(skill.levels == 0)
					{
						GUI.color = EnabledSkillColor;
					}
					id++;
					if(rect.Contains(Event.current.mousePosition) ||
						(MainGame.Get.input.JoysticAttached && MainMenu.Get.selectedMainbutton == id))
					{
						ToolTipSkill = skill;
						GUI.color = new Color(1f, 1f, 1f, Mathf.PingPong(Time.time, 1));
						// The glow is twice the icon size and centred on it.
						Rect glowerrect = new Rect(rect.x-(rect.width/2), rect.y-(rect.height/2), rect.width *2, rect.height*2);
						GUI.DrawTexture(glowerrect, HUD.Get.SlotGlow);
						GUI.color = new Color(1, 1, 1, 1);
						bool joy = false;
						if(MainGame.Get.input.JoysticAttached && MainMenu.Get.nextButtonChange > 0.25f && Input.GetKey(KeyCode.JoystickButton0)){
							MainMenu.Get.nextButtonChange = 0;
							joy = true;
						}
						// A right click puts a learned, enabled, non-passive skill into the first
						// empty slot. The loop stops at the first empty slot whether or not the
						// skill qualified.
						if(Event.current.isMouse && Input.GetMouseButtonDown(1))
						{
							nextLvl = 0.1f;
							foreach(SkillSlot slot in slots)
							{
								if(slot.skill == null)
								{
									if(skill.enabled && skill.levels > 0 && skill.type != SkillType.Passive)
										slot.skill = skill;
									break;
								}
							}
						}else if(((Event.current.type != EventType.MouseDrag && Input.GetMouseButtonUp(0)) || joy) && nextLvl < 0){
								nextLvl = 0.1f;
								if(SkillPoints > 0 && skill.levels < 3)
								{
									if(skill.levels == 0)
									{
										foreach(SkillSlot slot in slots)
										{
											if(slot.skill == null && skill.type != SkillType.Passive)
											{
												slot.skill = skill;
												break;
											}
										}
									}
									// When AddLevel reports success, every locked skill that lists
									// this skill's id among its parents is opened.
									if(skill.AddLevel())
									{
											foreach(Skill child in skills)
											{
												foreach(ParentSkill pars in child.pids)
												{
													if(skill.id == pars.id)
													{
														if(!child.enabled)
															child.OpenSkill();
													}
												}
											}
									}
									// The point is spent and recorded for Decline whether or not
									// AddLevel returned true.
									SkillPoints--;
									addedPoints++;
									addedSkills.Add(skill);
								}
						}else if(Input.GetMouseButton(0))
						{
							// A left drag of more than 3 pixels on a learned, enabled skill starts
							// dragging it, provided nothing is already selected.
							if(Event.current.delta.magnitude > 3 && skill.enabled && skill.levels > 0 && selectedSkill == null)
							{
								selectedSkill = skill;
							}
						}
					}
					
					GUI.DrawTexture (rect, skill.Icon);
					GUI.color = Color.white;
					//=====--dots--=====
					skill.DrawSkillDots(rect, new Vector2(scaledIconSize, scaledIconSize));
				
			}else{
				GUI.color = DisabledSkillColor;
				GUI.DrawTexture (rect, skill.Icon);
				GUI.color = Color.white;
			}
            
            //Draw InfoWin
            if(rect.Contains(Event.current.mousePosition)){
				ToolTipSkill = skill;
			}
	}
	
	/// <summary>
	/// Sets every skill back to disabled and level 0 with its cooldown cleared, then refunds the
	/// total levels as points. Example: skills at levels 2 and 3 give back 5. Slots and the
	/// player's skill lists are emptied.
	/// </summary>
	public void Reset(){
		int points = 0;
		foreach(Skill s in skills)
		{
			s.enabled = false;
			points += s.levels;
			s.levels = 0;
			s.ready = true;
			s.cooldownState = 0;
		}
		foreach(SkillSlot ss in slots){
			ss.skill = null;
		}
		
		SkillPoints += points;
		if(Player.Get){
			Player.Get.pSkills.Skills.Clear();
			Player.Get.pSkills.MCSkills.Clear();
		}
	}
	public void Clear()
	{
		
		// If the profile's skill file exists, its contents are replaced with an empty Skilltree
		// root.
		FileInfo fil = new FileInfo(Application.persistentDataPath + "/Skills_"+MainGame.Get.SelectedProfile.name+".xml" );
		if(fil.Exists){
			StreamWriter writer;
			writer = fil.CreateText();
			writer.Write("<Skilltree>"+
							""+
							"</Skilltree>");
			writer.Close();
			Debug.Log("Deleted saves.");
		}
	}
	public void DeleteSkillFile(){
		FileInfo fil = new FileInfo(Application.persistentDataPath + "/Skills.xml" );
		fil.Delete();
		CheckFile();
	}
	/// <summary>
	/// Reads the profile's XML file and needs a Player. CheckFile runs first, so a missing file is
	/// created with 0 points and six slots of -1. Skill nodes are matched by id to copy enabled and
	/// levels. Slot nodes are matched to skills, and clones go into the player's skill list in file
	/// order.
	/// </summary>
	public void Load()
	{
		if(!Player.Get)
			return;
		CheckFile();

		string path = Application.persistentDataPath + "/Skills_"+MainGame.Get.SelectedProfile.name+".xml";
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		if(File.Exists(path))
		{
			doc.Load(Application.persistentDataPath + "/Skills_"+MainGame.Get.SelectedProfile.name+".xml");
			if(doc.ChildNodes.Count > 0){
				int.TryParse( doc.SelectSingleNode("Skilltree/points").InnerText, out SkillPoints);
			}
			XmlNodeList skillList = doc.GetElementsByTagName("skill");
			foreach(XmlNode node in skillList)
			{
				foreach(Skill skill in skills)
				{
					int id = -1;
					int.TryParse( node.SelectSingleNode("id").InnerText, out id);
					if(id == skill.id)
					{
						bool.TryParse(node.SelectSingleNode("enabled").InnerText, out skill.enabled);
						int.TryParse(node.SelectSingleNode("levels").InnerText, out skill.levels);
					}
				}
			}
			XmlNodeList slotList = doc.GetElementsByTagName("slot");
			if(Player.Get)
				Player.Get.pSkills.Skills.Clear();
			// The slots list is rebuilt from the first six player skills, so it can have fewer
			// than six entries. The slots then hold the clones, not the catalogue objects.
			slots.Clear();
			foreach(XmlNode node in slotList)
			{
				foreach(Skill skill in skills)
				{
					int id = -1;
					int.TryParse(node.InnerText, out id);
					if(id == skill.id)
					{
						if(Player.Get)
							Player.Get.pSkills.Skills.Add(skill.Clone());
						break;
					}
				}
			}
			for (int i = 0; i < 6; i++)
			{
				if(Player.Get.pSkills.Skills.Count > i){
					SkillSlot s = new SkillSlot();
					s.skill = Player.Get.pSkills.Skills[i];
					slots.Add(s);
				}
			}
			// Enabled skills that target through MCSelf or MCTarget are also cloned into the
			// player's MCSkills list.
			foreach( Skill skill in skills ){
				if(skill.targetType == TargetType.MCSelf || skill.targetType == TargetType.MCTarget)
				{
					if(skill.enabled)
						Player.Get.pSkills.MCSkills.Add(skill.Clone());
				}
			}
		}else{
			Debug.Log("Could not find the file");
		}
	}
	/// <summary>
	/// Writes a default file for the current profile only when none exists: 0 points and six slots
	/// of -1.
	/// </summary>
	void CheckFile()
	{
		Debug.Log("Saving skills..");
		StreamWriter writer;
		FileInfo fil = new FileInfo(Application.persistentDataPath + "/Skills_"+MainGame.Get.SelectedProfile.name+".xml" );
		if(!fil.Exists){
			writer = fil.CreateText();
			writer.Write("<Skilltree>\n"+
							"<points>0</points>\n"+
			              	"<slot>-1</slot>\n"+
							"<slot>-1</slot>\n"+
							"<slot>-1</slot>\n"+
							"<slot>-1</slot>\n"+
							"<slot>-1</slot>\n"+
							"<slot>-1</slot>\n"+
							"</Skilltree>");
			writer.Close();
			Debug.Log("Created new xml file to: " + Application.persistentDataPath);
		}
	}
	/// <summary>
	/// Rewrites the profile file only when it already exists. Every child of the root is removed,
	/// then slots, points and each skill are written: name, id, one parent element per parent (ID
	/// attribute, angle as text), then position, enabled and levels.
	/// </summary>
	public void Save()
	{
		string path = Application.persistentDataPath + "/Skills_"+MainGame.Get.SelectedProfile.name+".xml";
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		if(File.Exists(path))
		{
				Debug.Log("File found and saving to file Skills.xml");

				doc.Load(path);
				
				XmlElement root = doc.DocumentElement;
				root.RemoveAll();
			//slots
			if(slottedSkills.Count == 0){
				// When nothing is slotted, six -1 entries keep the same layout that CheckFile
				// writes.
				for (int i = 0; i < 6; i++)
				{
					XmlElement slot = doc.CreateElement("slot");
					slot.InnerText = "-1";
					root.AppendChild(slot);
				}
			}
			
			// Slot order in the file is the order of slottedSkills, which Load uses to rebuild the
			// slots.
			foreach(Skill slot in slottedSkills)
			{
				XmlElement slotElement = doc.CreateElement("slot");
				slotElement.InnerText = slot.id.ToString();
				root.AppendChild(slotElement);
			}
			//points
			XmlElement points = doc.CreateElement("points");
			// Load finds points by path, so its place among the root's children does not matter.
			points.InnerText = SkillPoints.ToString();
			root.AppendChild(points);
			//skills
			foreach( Skill skill in skills )
			{
				XmlElement skillElem = doc.CreateElement("skill");
				XmlElement name = doc.CreateElement("name");
				XmlElement id = doc.CreateElement("id");
				XmlElement pos = doc.CreateElement("pos");
				XmlElement enabled = doc.CreateElement("enabled");
				XmlElement levels = doc.CreateElement("levels");
				name.InnerText = skill.name.ToString();
				id.InnerText = skill.id.ToString();
				pos.InnerText = skill.myPos.ToString();
				enabled.InnerText = skill.enabled.ToString();
				levels.InnerText = skill.levels.ToString();
				skillElem.AppendChild(name);
				skillElem.AppendChild(id);
				foreach(ParentSkill par in skill.pids)
				{
					XmlElement isPar = doc.CreateElement("parent");
					isPar.SetAttribute("ID", par.id.ToString());
					isPar.InnerText = par.aAngle.ToString();
					skillElem.AppendChild(isPar);
				}
				skillElem.AppendChild(pos);
				skillElem.AppendChild(enabled);
				skillElem.AppendChild(levels);
				root.AppendChild(skillElem);
			}
			doc.Save(path);
			}
	}
	
	
	/// <summary>
	/// Returns the angle in degrees, from -180 to 180, of the vector from relativePos to targetPos.
	/// Example: target (1,1) from (0,0) gives 45.
	/// </summary>
	float CalcAngle( Vector2 targetPos, Vector2 relativePos )
    {
        Vector2 dir = targetPos - relativePos;
        float rad = Mathf.Atan2(dir.y, dir.x);
        return rad * Mathf.Rad2Deg;
    }
	
	/// <summary>
	/// Snapshots points and every in-use skill's id, level and enabled flag into a SkillData. The
	/// slot index is the position of the slot holding that skill, or -1 if no slot holds it. Six
	/// empty slots are created first if none exist.
	/// </summary>
	public SkillData SaveSkills(){
		SkillData sd = new SkillData();
		sd.skillpoints = SkillPoints;

		if (slots.Count == 0) {
			for (int i = 0; i < 6; i++) {
				SkillSlot slot = new SkillSlot ();
				slots.Add (slot);
			}
		}

		foreach(Skill s in Get.skills){
			if (!s.inUse)
				continue;

			var sslot = Get.slots.Find(o => o.skill == s);
			int slotIndex = -1;
			if (sslot != null) {
				slotIndex = slots.IndexOf (sslot);
			}

			sd.skills.Add (new SkillInfo(s.id, s.levels, s.enabled, slotIndex));
		}

		return sd;
	}

	/// <summary>
	/// Restores a SkillData snapshot, matching each entry to a catalogue skill by id. Outside
	/// tutorial levels, skills whose lowercased name contains fuelfire or mindcontrol are forced
	/// enabled and not disabled.
	/// </summary>
	public void LoadSkills( SkillData sd ){
		Debug.Log ("Loading Skills");

		if (sd != null) {
			Debug.Log ("Loading Skills with skilldata");
			SkillPoints = sd.skillpoints;
			foreach (SkillInfo si in sd.skills) {
				var skillindata = skills.Find(obj => obj.id == si.id);
				if(skillindata != null) {
					Debug.Log("Found skills");
					skillindata.levels = si.level;
					skillindata.enabled = si.enabled;
					if (!Application.loadedLevelName.Contains ("Tutorial")) {
						if (skillindata.name.ToLower ().Contains ("fuelfire")
						                              || skillindata.name.ToLower ().Contains ("mindcontrol")) {
							skillindata.enabled = true;
							skillindata.disabled = false;
						}
					}
					// A slot index other than -1 is used directly, so slots must already reach
					// that index.
					if(si.slotted != -1)
						slots[si.slotted].skill  = skillindata;
				} else {
					Debug.LogError("Didn't find skill!!"+si.id);
				}
			}

			// The player's skill list is rebuilt from clones of the slotted skills, in slot order.
			Player.Get.pSkills.Skills.Clear();

			foreach(var slot in slots) {
				if(slot.skill != null)
					Player.Get.pSkills.Skills.Add(slot.skill.Clone());
			}

			foreach( Skill skill in skills ){
				if(skill.targetType == TargetType.MCSelf || skill.targetType == TargetType.MCTarget)
				{
					if(skill.enabled)
						Player.Get.pSkills.MCSkills.Add(skill.Clone());
				}
			}
		} else {
			Debug.LogError("Skill data was null!!! This should not happen!");
		}
	}

	/// <summary>
	/// Drops every list and skill reference when the component is destroyed.
	/// </summary>
	void OnDestroy () {
		skills = null;
		currentSkill = null;
		slots = null;
		selectedSkill = null;
		ToolTipSkill = null;
		slottedSkills = null;
	}
}
