/*
 * Runs an in-game tutorial as a linear state machine driven from OnGUI: each NewTutorialState
 * shows an instruction, may activate a group of child scenery objects, and advances by one when
 * its condition holds, either a SPACE confirmation or a player action. OnGUI draws the progress
 * list, the fading confirm prompt and then the current step. Update only records key presses,
 * which the GUI pass consumes. On each state change TutorialUpdate resets per-step caches,
 * restores HUD features unlocked by earlier steps and saves the furthest step reached into the
 * selected profile, which Start reads back to resume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewTutorial : MonoBehaviour
{
	public GameObject SpawnTarget;
	public GameObject CurrentObject;
	/// <summary>
	/// Item cached by SetCurrentItem for the current step; cleared on each state change so the next
	/// step searches again.
	/// </summary>
	public Item CurrentItem;
	/// <summary>
	/// Enemy cached by SetCurrentEnemy; on a state change it is deactivated before the reference is
	/// cleared.
	/// </summary>
	public GameObject CurrentEnemy;
	public GameObject lifter;
	/// <summary>
	/// Set once EnableChild has switched on the current step's scenery; cleared on each state
	/// change so the next step's group gets activated.
	/// </summary>
	public bool init;
	public NewTutorial.NewTutorialState state = NewTutorial.NewTutorialState.Begin;
	/// <summary>
	/// State whose transition work has already run; while it differs from state, TutorialUpdate
	/// runs the transition block. Because it starts equal to state, no transition runs at launch
	/// unless Start changes state.
	/// </summary>
	public NewTutorial.NewTutorialState lastState = NewTutorial.NewTutorialState.Begin;
	public string Message = string.Empty;
	public List<AudioClip> DevilVoices;
	/// <summary>
	/// Opacity of the SPACE prompt: 0 while hidden, rising toward 1 while a step waits for
	/// confirmation.
	/// </summary>
	private float alpha;
	private Rect textRect;
	/// <summary>
	/// Set by Update on SPACE or joystick button 0, and kept until a ConfirmText call consumes it.
	/// </summary>
	private bool spacePressed;
	private bool askingConfirm;
	/// <summary>
	/// True once the current step's text has been added to the mission log, so each state is logged
	/// only once.
	/// </summary>
	private bool textstate;
	private void Awake()
	{
	}
	private void Start()
	{
		// Outside the editor the tutorial starts at Begin; in the editor the inspector value is
		// kept, so a step can be tested directly.
		if (!Application.isEditor)
		{
			state = NewTutorial.NewTutorialState.Begin;
		}
		HUD.Get.cursorVisible = false;
		HUD.Get.healthbars = false;
		HUD.Get.skillbars = false;
		HUD.Get.manabar = false;
		HUD.Get.minimap = false;
		HUD.Get.itemcorn = false;
		Player.Get.ThrowingEnabled = false;
		// Resumes from saved progress when it is ahead. For example, saved 12 (Throw) with state
		// Begin (1) sets state to Throw; because lastState is still Begin, the first GUI pass then
		// runs the transition block.
		if (state == NewTutorial.NewTutorialState.None || MainGame.Get.SelectedProfile.options.tutorialprogress > (int)state)
		{
			state = (NewTutorial.NewTutorialState)MainGame.Get.SelectedProfile.options.tutorialprogress;
		}
	}
	public bool EnableChild(string objname)
	{
		// Returns true at once if this step's scenery was already activated or the named direct
		// child is already active.
		if (this.init || base.transform.FindChild(objname).gameObject.activeSelf)
		{
			return true;
		}
		else
		{
			// On the first call for a step, hides every direct child, then activates each
			// descendant, inactive ones included, whose name contains objname. Returning false
			// makes the caller's condition fail once, so the step can only advance on a later GUI
			// event. In this loop an empty objname matches every name.
			for (int i = 0; i < base.transform.childCount; i++)
			{
				base.transform.GetChild(i).gameObject.SetActive(false);
			}
			foreach (Transform child in base.transform.GetComponentsInChildren<Transform>(true))
			{
				if (child.name.Contains(objname))
				{
					child.gameObject.SetActive(true);
				}
			}
			this.init = true;
			return false;
		}
	}
	public bool SetCurrentEnemy(string name)
	{
		if (this.CurrentEnemy == null)
		{
			// Scans every EnemyScript in the scene and caches the first one whose object name
			// contains the text, so "Jack" can also match an object named "Jack Two".
			foreach (EnemyScript enemy in UnityEngine.Object.FindObjectsOfType<EnemyScript>())
			{
				if (enemy.transform.name.Contains(name))
				{
					this.CurrentEnemy = enemy.gameObject;
					return true;
				}
			}
			return false;
		}
		else
		{
			return true;
		}
	}
	public bool SetCurrentItem(string name)
	{
		if (this.CurrentItem == null)
		{
			// Only active children of the tutorial object are searched. The step conditions call
			// EnableChild before this, and the && order ensures the group is active first.
			foreach (Item item in base.transform.GetComponentsInChildren<Item>())
			{
				if (item.transform.name.Contains(name))
				{
					this.CurrentItem = item;
					return true;
				}
			}
			return false;
		}
		else
		{
			return true;
		}
	}
	private void DrawConfirmText()
	{
		// Drawn on every GUI event; while no confirmation is pending alpha stays 0, so the prompt
		// is invisible.
		GUILayout.BeginArea(new Rect(Screen.width / 2 - 130, Screen.height / 2 - 100, 300f, 75f));
		if (this.askingConfirm && this.alpha < 1f)
		{
			// Grows by half the frame time on each GUI event until it reaches 1, fading the prompt
			// in.
			this.alpha += Time.deltaTime * 0.5f;
		}
		GUI.color = new Color(1f, 1f, 1f, this.alpha);
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		GUILayout.Space(5f);
		GUIH.LabelShd("PRESS");
		GUILayout.Space(10f);
		GUILayout.EndVertical();
		GUIStyle keyStyle = new GUIStyle();
		keyStyle.normal.background = HUD.Get.KeyboardBG;
		keyStyle.onNormal.background = HUD.Get.KeyboardBG;
		keyStyle.onActive.background = HUD.Get.KeyboardBG;
		keyStyle.alignment = TextAnchor.MiddleCenter;
		keyStyle.contentOffset = new Vector2(-2f, 0f);
		string contents = "SPACE";
		GUILayout.Box(contents, keyStyle, new GUILayoutOption[]
		{
			GUILayout.Width(65f),
			GUILayout.Height(30f)
		});
		GUILayout.Space(10f);
		GUILayout.BeginVertical();
		GUILayout.Space(5f);
		GUIH.LabelShd("TO CONTINUE");
		GUILayout.Space(10f);
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		// Restores full opacity so later GUI drawing is not faded.
		GUI.color = new Color(1f, 1f, 1f, 1f);
		GUILayout.EndArea();
	}
	private bool ConfirmText()
	{
		// Marks a confirmation as pending so DrawConfirmText fades the prompt in.
		this.askingConfirm = true;
		// Succeeds only during Repaint, so the state advances after the frame's drawing and the
		// next Layout pass starts with the new state. A success also hides the prompt by resetting
		// alpha and both flags.
		if (this.spacePressed && Event.current.type == EventType.Repaint)
		{
			this.alpha = 0f;
			this.spacePressed = false;
			this.askingConfirm = false;
			return true;
		}
		else
		{
			return false;
		}
	}
	private void Text(string text, Rect rect)
	{
		GUIStyle style = (MainGame.Get.DefaultStyle != null) ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle();
		style.fontSize = 16;
		style.normal.textColor = Color.white;
		style.alignment = TextAnchor.UpperCenter;
		GUIH.LabelShd(rect, text, style);
		// The first call after each state change adds "State-text" to the mission log, e.g.
		// "Begin-WELCOME TO THE TUTORIAL ...".
		if (!this.textstate)
		{
			this.textstate = true;
			MissionLog.Get.manual.Add(this.state + "-" + text);
		}
	}
	/// <summary>
	/// Draws in a fixed centered rectangle, ignoring textRect, and does not write to the mission
	/// log.
	/// </summary>
	private void Text(string text)
	{
		GUIStyle style = (MainGame.Get.DefaultStyle != null) ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle();
		Rect rect = new Rect(Screen.width / 2 - 300, Screen.height / 2 - 200, 600f, 400f);
		style.fontSize = 16;
		style.normal.textColor = Color.white;
		style.alignment = TextAnchor.UpperCenter;
		GUIH.LabelShd(rect, text, style);
	}
	private void TutorialUpdate()
	{
		// Returns without drawing during Repaint, so the transition work runs in the next
		// non-Repaint event.
		if (this.state != this.lastState)
		{
			this.textstate = false;
			if (Event.current.type == EventType.Repaint)
			{
				return;
			}
			// The cursor, throwing and skill bars are re-enabled by comparing state order, so
			// resuming at a later saved step restores what earlier steps unlocked.
			if (this.state > NewTutorial.NewTutorialState.Pickup)
			{
				HUD.Get.cursorVisible = true;
			}
			if (this.state > NewTutorial.NewTutorialState.Throw)
			{
				Player.Get.ThrowingEnabled = true;
			}
			if (this.state > NewTutorial.NewTutorialState.Break)
			{
				HUD.Get.skillbars = true;
			}
			this.init = false;
			this.CurrentItem = null;
			if (this.CurrentEnemy)
			{
				this.CurrentEnemy.SetActive(false);
			}
			this.CurrentEnemy = null;
			this.lastState = this.state;
			Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
			// Only forward progress is saved; going back to an earlier step never lowers the
			// stored value.
			if (this.state > (NewTutorial.NewTutorialState)MainGame.Get.SelectedProfile.options.tutorialprogress)
			{
				MainGame.Get.SelectedProfile.options.tutorialprogress = (int)this.state;
			}
			// In tutorial scenes these two skills stay disabled until CompellingTest re-enables
			// them.
			if (this.state != NewTutorial.NewTutorialState.Exit && Application.loadedLevelName.Contains("Tutorial"))
			{
				foreach (Skill skill in SkillEditor.Get.skills)
				{
					if (skill.name.ToLower().Contains("fuelfire") || skill.name.ToLower().Contains("mindcontrol"))
					{
						skill.disabled = true;
					}
				}
			}
		}
		// Default centered text box; several steps replace it with a box nearer the top of the
		// screen.
		this.textRect = new Rect(Screen.width / 2 - 300, Screen.height / 2 - 200, 600f, 400f);
		switch (this.state)
		{
		// Reached when saved progress is 0. Confirming moves to Begin and disables the two
		// restricted skills.
		case NewTutorial.NewTutorialState.None:
			if (this.ConfirmText())
			{
				this.state += 1;
				foreach (Skill skill in SkillEditor.Get.skills)
				{
					if (skill.name.ToLower().Contains("fuelfire") || skill.name.ToLower().Contains("mindcontrol"))
					{
						skill.disabled = true;
					}
				}
			}
			break;
		case NewTutorial.NewTutorialState.Begin:
			this.Text("WELCOME TO THE TUTORIAL \n AT ANY POINT IN THE GAME YOU CAN PRESS [Q] TO RECHECK THE INFORMATION GIVEN HERE", this.textRect);
			if (this.ConfirmText())
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Introduction:
			this.Text("WE WILL BEGIN FROM ITEMS. HERE ARE TWO ITEMS FOR YOU. \n NOTICE THAT YOU CAN POINT AND INSPECT THEM. \n BOTH OF THESE ITEMS CAN BE PICKED UP. ", this.textRect);
			HUD.Get.cursorVisible = true;
			if (this.EnableChild("Combine") && this.ConfirmText())
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Pickup:
			Time.timeScale = 1f;
			this.Text("POINT AND PRESS [E] TO PICK UP AN OBJECT", this.textRect);
			HUD.Get.cursorVisible = true;
			MainGame.Get.input.GetButtonImage("USE");
			if (Event.current.type != EventType.Repaint)
			{
				GUILayout.BeginArea(new Rect(20f, Screen.height - 175, 200f, 75f));
				GUILayout.Space(10f);
				GUIH.LabelShd("PICKUP");
				GUILayout.Space(10f);
				GUILayout.EndArea();
				GUILayout.BeginArea(new Rect(150f, Screen.height - 175, 200f, 150f));
				GUILayout.BeginHorizontal();
				MainGame.Get.input.GetButtonImage("Interact1");
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
			}
			// Advances once the player holds an item or has anything in the inventory.
			if (this.EnableChild("Combine") && (Player.Get.SelectedItem != null || Player.Get.GetComponent<PlayerInventory>().Items.Count > 0))
			{
				this.state += 1;
				this.DevilVoice();
			}
			break;
		case NewTutorial.NewTutorialState.Holster:
			HUD.Get.cursorVisible = true;
			Time.timeScale = 1f;
			this.Text("HOLSTER BY PRESSING [G]");
			if (this.EnableChild("Combine") && Player.Get.SelectedItem == null)
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Inventory:
			HUD.Get.cursorVisible = true;
			Time.timeScale = 1f;
			this.Text("OPEN AND CLOSE INVENTORY BY PRESSING [I]");
			// Advances during Repaint once the inventory is open.
			if (Player.Get.GetComponent<PlayerInventory>().InventoryOpen && Event.current.type == EventType.Repaint)
			{
				this.state += 1;
				this.DevilVoice();
			}
			break;
		case NewTutorial.NewTutorialState.ExplainInventory:
			HUD.Get.cursorVisible = true;
			Time.timeScale = 1f;
			this.textRect = new Rect(Screen.width / 2 - 300, 100f, 600f, 400f);
			this.Text("HERE YOU CAN COMBINE, EQUIP, INSPECT ITEMS. \n TRY COMBINING THE ITEMS BY DRAGGING.");
			if (this.ConfirmText())
			{
				HUD.Get.cursorVisible = true;
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Combine:
			Time.timeScale = 1f;
			this.textRect = new Rect(Screen.width / 2 - 300, 50f, 600f, 400f);
			this.Text("PICKUP [E] AND HOLSTER [G] THE DONUTS AND THE PILLS. \n THEN OPEN THE INVENTORY AND DRAG THE PILLS TO THE DONUTS.", this.textRect);
			// Advances once the held item has at least one combined item.
			if (this.EnableChild("Combine") && Player.Get.SelectedItem && Player.Get.SelectedItem.GetComponent<Item>().CombinedItems.Count > 0)
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.UsableIntro:
			Time.timeScale = 1f;
			this.Text("POINTING ITEMS WILL SHOW YOU THEIR PROPERTIES \n YELLOW TAGS SHOW WHAT YOU CAN DO WITH THE ITEM");
			if (this.ConfirmText())
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Usable:
			Time.timeScale = 1f;
			this.Text("YOU CAN USE ITEMS THAT HAVE THE USABLE TAG IN IT");
			// The Switcher item is searched only after the lifter group is active. Advancing
			// requires the item to report being used.
			if (this.EnableChild("TutorialLifter") && this.SetCurrentItem("Switcher") && this.CurrentItem && this.CurrentItem.CheckUsed())
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.UsableConductive:
			Time.timeScale = 1f;
			this.Text("CONDUCTIVE TAG MEANS THAT YOU CAN USE ELECTRICITY TO TURN IT ON");
			if (this.ConfirmText())
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.ThrowUsable:
			Time.timeScale = 1f;
			this.Text("YOU CAN ALSO USE THE OBJECT BY THROWING SOMETHING TO IT ");
			if (this.ConfirmText())
			{
				if (this.CurrentItem && this.CurrentItem.CheckUsed())
				{
					this.CurrentItem.Use();
				}
				this.DevilVoice();
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Throw:
			Time.timeScale = 1f;
			this.textRect = new Rect(Screen.width / 2 - 400, 50f, 800f, 400f);
			this.Text("PRESS AND HOLD [RMOUSE] TO POWER YOUR THROW \n LET GO [RMOUSE] TO THROW AND HIT THE SWITCH", this.textRect);
			Player.Get.ThrowingEnabled = true;
			if (this.EnableChild("TutorialThrow") && this.SetCurrentItem("ThrowSwitcher") && this.CurrentItem && this.CurrentItem.CheckUsed())
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Break:
			Time.timeScale = 1f;
			this.textRect = new Rect(Screen.width / 2 - 400, 50f, 800f, 400f);
			this.Text("BREAKABLE ITEMS CAN BE BROKEN DIFFERENT WAYS", this.textRect);
			Player.Get.ThrowingEnabled = true;
			if (this.ConfirmText())
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.BreakTools:
			this.Text("ALL BREAKABLE ITEMS CAN BE BROKEN WITH A TOOL \n INCLUDING ITEMS MARKED STURDY", this.textRect);
			Player.Get.ThrowingEnabled = true;
			// Advances once the box's object is no longer active.
			if (this.EnableChild("Tools") && this.SetCurrentItem("BobleHeadBox") && !this.CurrentItem.gameObject.activeSelf)
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.BreakThrow:
			this.Text("ITEMS MARKED FRAGILE CAN BREAK BY THROWING SOMETHING AT THEM", this.textRect);
			Player.Get.ThrowingEnabled = true;
			if (this.EnableChild("ThrowBreak") && this.SetCurrentItem("FireAxeCaseGlass") && !this.CurrentItem.gameObject.activeSelf)
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Liquids:
			this.Text("THERE ARE THREE DIFFERENT TYPES OF LIQUIDS AVAILABLE \n CONDUCTIVE, FLAMMABLE AND SLIPPERY", this.textRect);
			if (this.EnableChild("WaterTutorial") && this.ConfirmText())
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Water:
			this.Text("WATER CONDUCTS CURRENT AND CAN BE USED TO TRANSPORT ELECTRICITY \n TRY USING WATER TO ACTIVATE THE SWITCH", this.textRect);
			if (this.EnableChild("WaterTutorial") && this.SetCurrentItem("Switcher") && this.ConfirmText())
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.WaterUse:
			this.Text("ALL LIQUIDS ARE USED FOR TRANSPORTATION. YOU CAN POUR THE LIQUID FROM THE CANISTER BY HOLDING [LEFTMOUSE] \n USE THE FAUCET TO REFILL", this.textRect);
			// Advances once the water switch item's type becomes Electrified. It then deactivates
			// every Electricity and Liquid object in the scene.
			if (this.SetCurrentItem("WaterSwitcher") && this.CurrentItem.type == Item.ItemType.Electrified)
			{
				this.state += 1;
				foreach (Electricity electricity in UnityEngine.Object.FindObjectsOfType<Electricity>())
				{
					electricity.gameObject.SetActive(false);
				}
				foreach (Liquid liquid in UnityEngine.Object.FindObjectsOfType<Liquid>())
				{
					liquid.gameObject.SetActive(false);
				}
			}
			break;
		case NewTutorial.NewTutorialState.Electrocution:
			this.Text("HUMANS WILL DIE IF ELECTROCUTED AND FLAMMABLE OBJECTS WILL BURST INTO FLAMES . ", this.textRect);
			HUD.Get.healthbars = true;
			// With an empty name, EnableChild activates every descendant at once.
			if (this.EnableChild(string.Empty) && this.ConfirmText())
			{
				this.state += 1;
				foreach (Electricity electricity in UnityEngine.Object.FindObjectsOfType<Electricity>())
				{
					electricity.gameObject.SetActive(false);
				}
				foreach (Liquid liquid in UnityEngine.Object.FindObjectsOfType<Liquid>())
				{
					liquid.gameObject.SetActive(false);
				}
			}
			break;
		case NewTutorial.NewTutorialState.Health:
			this.Text("EVEN THE DEVILS SON CAN GET HURT. ", this.textRect);
			HUD.Get.healthbars = true;
			// Advances once health drops below 100; Lifelines then waits for health to reach
			// exactly 100.
			if (this.EnableChild("Health") && Player.Get.Health < 100f)
			{
				this.state += 1;
				foreach (Electricity electricity in UnityEngine.Object.FindObjectsOfType<Electricity>())
				{
					electricity.gameObject.SetActive(false);
				}
				foreach (Liquid liquid in UnityEngine.Object.FindObjectsOfType<Liquid>())
				{
					liquid.gameObject.SetActive(false);
				}
			}
			break;
		case NewTutorial.NewTutorialState.Lifelines:
			this.Text("LIFELINE WILL RESTORE YOUR HEALTH", this.textRect);
			HUD.Get.healthbars = true;
			if (this.EnableChild("Health") && Player.Get.Health == 100f)
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Skills:
			this.Text("EXPERIENCE WILL GIVE YOU SKILLPOINTS \n PICKUP THE LEVELUP", this.textRect);
			HUD.Get.healthbars = true;
			HUD.Get.skillbars = true;
			// Advances once skill points are above 0; SelectSkill then waits until they are all
			// spent.
			if (this.EnableChild("Skills") && SkillEditor.Get.SkillPoints > 0)
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.SelectSkill:
			this.Text("YOU CAN OPEN SKILLS WINDOW BY PRESSING [C] \n TRY OBTAINING A NEW SKILL FROM THE SKILL WINDOW", this.textRect);
			HUD.Get.healthbars = true;
			HUD.Get.skillbars = true;
			if (SkillEditor.Get.SkillPoints == 0)
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.SkillUsage:
			this.Text("TRY USING THE SKILL TO AN OBJECT", this.textRect);
			HUD.Get.healthbars = true;
			HUD.Get.skillbars = true;
			HUD.Get.manabar = true;
			GUILayout.BeginArea(new Rect(20f, Screen.height - 175, 200f, 75f));
			GUILayout.Space(10f);
			GUIH.LabelShd("USE SKILLS ");
			GUILayout.Space(10f);
			GUILayout.EndArea();
			GUILayout.BeginArea(new Rect(150f, Screen.height - 175, 200f, 150f));
			GUILayout.BeginHorizontal();
			MainGame.Get.input.GetButtonImage("Skill1");
			MainGame.Get.input.GetButtonImage("Skill2");
			MainGame.Get.input.GetButtonImage("Skill3");
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			MainGame.Get.input.GetButtonImage("Skill4");
			MainGame.Get.input.GetButtonImage("Skill5");
			MainGame.Get.input.GetButtonImage("Skill6");
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			// Advances once the player starts channeling; Mana then requires channeling to stop
			// before the confirmation counts.
			if (this.EnableChild("SkillsUsage") && Player.Get.pSkills.channeling)
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Mana:
			this.Text("NOTICE THAT YOU ARE LOSING MANA WHEN YOU MOVE THE OBJECT \n PRESS [G] TO STOP CHANNELING YOUR MAGIC", this.textRect);
			if (!Player.Get.pSkills.channeling && this.ConfirmText())
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.GainMana:
			this.Text("THESE BLUE OBJECTS ARE MANA \n TRY PICKING THEM UP", this.textRect);
			// Advances once mana exceeds 95.
			if (this.EnableChild("Mana") && Player.Get.Mana > 95f)
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Map:
			this.Text("OPEN MAP BY PRESSING [M]", this.textRect);
			HUD.Get.minimap = true;
			if (MainGame.Get.MapOpen)
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.MapExplenations:
			this.Text("MAP WILL SHOW YOU ALL SORT OF DIFFERENT INFORMATION \n TRY MOVING AND ZOOMING THE MAP WITH THE \n [MIDMOUSE] AND [SCROLL] ", this.textRect);
			HUD.Get.minimap = true;
			if (this.ConfirmText())
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.Compelling:
			this.Text("SOME ITEMS ARE ALSO TAGGED COMPELLING. \n  THIS MEANS THAT ENEMIES WILL GET INTERESTED BY THEM AND PICK THEM UP.\n TRY THROWING THESE DONUTS TO HIM", this.textRect);
			if (this.EnableChild("Compelling1") && this.SetCurrentItem("CompDonuts1") && this.SetCurrentEnemy("Jack") && this.CurrentItem.is_marked)
			{
				this.state += 1;
			}
			break;
		case NewTutorial.NewTutorialState.CompellingTest:
			this.Text("THE THINGS HE PICKS UP WILL END UP HIS INVENTORY, BUT HE WILL FIRST TRY THEM OUT ACCORDINGLY. \n TRY POISONING THE DONUTS AND GIVING THEM TO JACK", this.textRect);
			// Caches the enemy named "Jack Two". The step advances once that object no longer has
			// an EnemyScript component; it then re-enables the two restricted skills, resets the
			// skill editor and zeroes skill points.
			if (this.EnableChild("Compelling2") && this.SetCurrentEnemy("Jack Two") && this.CurrentEnemy)
			{
				if (!this.CurrentEnemy.GetComponent<EnemyScript>())
				{
					foreach (Skill skill in SkillEditor.Get.skills)
					{
						if (skill.name.ToLower().Contains("fuelfire") || skill.name.ToLower().Contains("mindcontrol"))
						{
							UnityEngine.Debug.Log("Skill:" + skill.name);
							skill.pids.Clear();
							skill.enabled = true;
							skill.disabled = false;
						}
					}
					SkillEditor.Get.Reset();
					SkillEditor.Get.SkillPoints = 0;
					this.state += 1;
				}
				else
				{
					UnityEngine.Debug.Log("Current enemy NN");
				}
			}
			break;
		case NewTutorial.NewTutorialState.Exit:
			this.Text("CONGRATULATIONS! \n YOU HAVE COMPLETED THE TUTORIAL!", this.textRect);
			if (this.ConfirmText())
			{
				SkillEditor.Get.SkillPoints = 0;
				// Clears skill points, then loads the first chapter level.
				MainMenu.Get.LoadLevel("Chapter01_Level01");
			}
			break;
		}
	}
	private void DevilVoice()
	{
		// Random.Range with ints excludes the upper bound, so the index covers 0 to Count-1.
		Audio.Get.HudSound(this.DevilVoices[UnityEngine.Random.Range(0, this.DevilVoices.Count)], 1f);
	}
	private GameObject SpawnObject(string objectname)
	{
		// Spawns the portal at SpawnTarget's position and rotation, then the named resource at the
		// same point with no rotation. The as cast yields null if the loaded object is not a
		// GameObject.
		UnityEngine.Object.Instantiate(Resources.Load("SpawnPortal"), this.SpawnTarget.transform.position, this.SpawnTarget.transform.rotation);
		return UnityEngine.Object.Instantiate(Resources.Load(objectname), this.SpawnTarget.transform.position, Quaternion.identity) as GameObject;
	}
	private void Update()
	{
		// Enter skips one step per press but never moves past Exit.
		if (Input.GetKeyDown(KeyCode.Return) && this.state != NewTutorial.NewTutorialState.Exit)
		{
			this.state += 1;
		}
		if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton0))
		{
			this.spacePressed = true;
		}
	}
	private bool ExeptionStates()
	{
		// In these steps the tutorial still draws when HUD.Check() is false.
		return this.state == NewTutorial.NewTutorialState.Inventory || this.state == NewTutorial.NewTutorialState.ExplainInventory || this.state == NewTutorial.NewTutorialState.Map || this.state == NewTutorial.NewTutorialState.MapExplenations;
	}
	private void OnGUI()
	{
		// The progress list and prompt are drawn first, then the step text and its transition
		// logic.
		if (HUD.Check() || this.ExeptionStates())
		{
			this.TutorialProgress();
			this.DrawConfirmText();
			this.TutorialUpdate();
		}
	}
	private void TutorialProgress()
	{
		GUIStyle style = new GUIStyle();
		style.fontSize = 12;
		style.alignment = TextAnchor.MiddleRight;
		style.normal.textColor = Color.white;
		GUILayout.BeginArea(new Rect(Screen.width - 225, 125f, 200f, Screen.height - 300));
		GUILayout.Label("TUTORIAL PROGRESS", style);
		style.fontSize = 8;
		GUILayout.Label("PRESS [ENTER] TO SKIP", style);
		style.fontSize = 12;
		GUILayout.EndArea();
		int row = 0;
		// Lists the current step and every later one except None, one row every 15 pixels from y =
		// 130, with the current step brighter. For example, at Liquids (16) it shows 16 rows,
		// Liquids to Exit, the last at y = 355. Nothing is listed while a transition is pending.
		foreach (NewTutorial.NewTutorialState step in (NewTutorial.NewTutorialState[])Enum.GetValues(typeof(NewTutorial.NewTutorialState)))
		{
			if (this.state == step)
			{
				style.normal.textColor = new Color(0.75f, 0.75f, 0.75f, 1f);
			}
			else
			{
				style.normal.textColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			}
			if (this.state <= step && step != NewTutorial.NewTutorialState.None && this.state == this.lastState)
			{
				GUI.Label(new Rect(Screen.width - 225, 130 + 15 * row, 200f, 50f), step.ToString(), style);
				row++;
			}
		}
	}
	/// <summary>
	/// Order matters: states advance by +1, are compared with &lt; and &gt;, and are saved as their
	/// int value. Inserting or reordering members therefore changes how saved progress is read and
	/// where HUD features unlock.
	/// </summary>
	public enum NewTutorialState
	{
		None,
		Begin,
		Introduction,
		Pickup,
		Holster,
		Inventory,
		ExplainInventory,
		Combine,
		UsableIntro,
		Usable,
		UsableConductive,
		ThrowUsable,
		Throw,
		Break,
		BreakTools,
		BreakThrow,
		Liquids,
		Water,
		WaterUse,
		Electrocution,
		Health,
		Lifelines,
		Skills,
		SelectSkill,
		SkillUsage,
		Mana,
		GainMana,
		Map,
		MapExplenations,
		Compelling,
		CompellingTest,
		Exit
	}
}
