/*
 * Runs the player's skill bar, mana and experience as a scene singleton. Each frame, Update
 * re-checks whether each skill suits the current target, maps Skill1–Skill6 input to slots, and
 * hands a ready skill to Skill, which starts SkillRoutine to deliver it by SendMessage and run its
 * cooldown. Mana has two values: Player.Get.Mana changes at once, while movingMana eases toward it
 * for the bar, and regeneration waits while they differ. RemoveMana, Channeling and the global
 * cooldown coroutines share the channeling, manaChanging and globalCooldown flags, and OnGUI draws
 * slots, cooldowns, floating mana numbers and the bar from this state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerSkills : MonoBehaviour
{
	public bool skillsVisible = true;
	public int experience = 0;
	public int neededExperience = 100;
	public bool globalCooldown = false;
	
	/// <summary>
	/// Works as a lock so only one RemoveMana animates movingMana at a time; others wait until it
	/// is cleared.
	/// </summary>
	public bool manaChanging = false;
	
	/// <summary>
	/// Normal skill slots in bar order; Skill1 maps to index 0.
	/// </summary>
	public List<Skill> Skills = new List<Skill>();
	/// <summary>
	/// Skills used while Player.Get.MindContrlling is set, chosen by the same slot indices.
	/// </summary>
	public List<Skill> MCSkills = new List<Skill>();
	/// <summary>
	/// Floating "+n"/"-n" mana texts; OnGUI draws them and drops those whose Draw returns false.
	/// </summary>
	private List<LogText> manaLog = new List<LogText>();
	
	public bool SkillWindow = false;
	public bool channeling = false;
	public bool disabled = false;
	
	public Color unusableSkillColor = new Color(1.0f,1.0f,1.0f,0.2f);
	public Color globalCooldownColor = new Color(0.5f,0.5f,0.5f,0.5f);
	/// <summary>
	/// Displayed mana that eases toward Player.Get.Mana; the bar width and the 100 cap assume a
	/// 0–100 range.
	/// </summary>
	float movingMana = 100.0f;
	float vel;
	public float regenSpeed = 1.0f;
	public int regenAmount = 10;
	public bool regenEnabled;
	/// <summary>
	/// Seconds until the next regeneration tick; reset to 1 while the bar is still animating.
	/// </summary>
	float regenTime;
	/// <summary>
	/// A negative value means no level has been stored yet, so the getter looks it up instead.
	/// </summary>
	int firesoul = -1;
	int mcatck = -1;
	
	Transform LastTarget;
	
	
	/// <summary>
	/// Returns the stored level once set; otherwise reads the levels of the first SkillEditor skill
	/// whose name contains "FireSoul", or 0 if none.
	/// </summary>
	public int FireSoul
	{
		get
		{
			if(firesoul < 0)
			{
				var temp = SkillEditor.Get.skills.Find(o => o.name.Contains("FireSoul"));
				if(temp != null)
					return temp.levels;
				return 0;
			}
			else
				return firesoul;
		}
		set
		{
			firesoul = value;
		}
	}
	
	/// <summary>
	/// Same pattern as FireSoul, but the fallback searches MCSkills for a name containing "Attack".
	/// </summary>
	public int MCAttack
	{
		get
		{
			if(mcatck < 0)
			{
				var temp = MCSkills.Find(o => o.name.Contains("Attack"));
				if(temp != null)
					return temp.levels;
				return 0;
			}
			else
				return mcatck;
		}
		set
		{
			mcatck = value;
		}
	}
	
	bool isManamoving;

	static PlayerSkills _instance;
	
	/// <summary>
	/// Lazily finds the scene's PlayerSkills if Awake has not run yet or the cached one was
	/// destroyed.
	/// </summary>
	public static PlayerSkills Get
	{
		get
		{
			if(!_instance)
				_instance = FindObjectOfType(typeof(PlayerSkills)) as PlayerSkills;
			return _instance;
		}
	}
	
	void Awake()
	{
		_instance = this;
	}
		
	/// <summary>
	/// Clears every cooldown and reloads the stored FireSoul and MCAttack levels from the matching
	/// slots.
	/// </summary>
	public void ResetSkills()
	{
		foreach(Skill tempSkill in Skills)
		{
			tempSkill.cooldownState = 0.0f;
			tempSkill.ready = true;
			if(tempSkill.name.ToLower().Contains("firesoul"))
				FireSoul = tempSkill.levels;
			if(tempSkill.name.ToLower().Contains("attack"))
				MCAttack = tempSkill.levels;
		}
		foreach(Skill tempSkill in Player.Get.pSkills.Skills)
		{
			tempSkill.cooldownState = 0.0f;
			tempSkill.ready = true;
		}
		// Outside tutorial levels, Fuelfire and MindControl skills are also re-enabled and their
		// pids list emptied.
		if(!Application.loadedLevelName.Contains("Tutorial"))
		{
			foreach(Skill tempSkill in Player.Get.pSkills.Skills)
			{
				if(tempSkill.name.Contains("Fuelfire") || tempSkill.name.Contains("MindControl"))
				{
					tempSkill.pids.Clear();
					tempSkill.enabled = true;
					tempSkill.disabled = false;
				}
			}
		}
	}
	
	void checkPassives()
	{
		if(FireSoul < 0)
		{
			foreach(Skill tempSkill in SkillEditor.Get.skills)
			{
				if(tempSkill.name.ToLower().Contains("firesoul"))
					FireSoul = tempSkill.levels;
			}
		}
	}
	
	public int JoySelectedSlot = 1;
	/// <summary>
	/// Order matters: a running cutscene skips everything including mana regeneration, while
	/// channeling is still ended before the disabled/busted/game-over check returns early.
	/// </summary>
	void Update()
	{
		checkPassives();
		
		if((MainGame.Get && MainGame.Get.CutsceneRunning))
			return;
		
		if(channeling)
		{
			// Channeling stops on empty mana, the Drop button, or being busted; the Channeling
			// coroutine sees the flag on its next pass.
			if((Player.Get && Player.Get.Mana <= 0) || Input.GetButton("Drop") || Player.Get.Busted)
				EndChanneling();
		}
		
		if(Player.Get && MissionLog.Get)
		{
			if(disabled || Player.Get.Busted || Player.Get.GetGameOver || MissionLog.Get.chapterComplete)
				return;
		}
		
		if(MainGame.Get && Player.Get)
		{
			if(!globalCooldown)
			{
				// Suitability is only recomputed when the target changes; SkillRoutine clears
				// LastTarget so the next frame recomputes it after a cast.
				if(Player.Get.TargetedObject && Player.Get.TargetedObject != LastTarget)
				{
					LastTarget = Player.Get.TargetedObject;
					foreach(Skill tempSkill in Skills)
					{
						// Enemy-type skills become unusable on an object without EnemyScript,
						// Item-type ones on an object without Item; anything else counts as
						// suitable.
						if(tempSkill.targetType == TargetType.Both)
							tempSkill.correct = true; 
						else if(tempSkill.targetType == TargetType.Item && !Player.Get.TargetedObject.GetComponent<Item>())
							tempSkill.correct = false;
						else if(tempSkill.targetType == TargetType.Enemy && !Player.Get.TargetedObject.GetComponent<EnemyScript>())
							tempSkill.correct = false;
						else
							tempSkill.correct = true;
						
						// A required property overrides the above: the target must be an Item
						// whose CheckType accepts it.
						if(tempSkill.neededProp != Item.PropertyType.None)
						{
							if(Player.Get.TargetedObject.GetComponent<Item>() && Player.Get.TargetedObject.GetComponent<Item>().CheckType(tempSkill.neededProp))
							{
								tempSkill.correct = true;
							}
							else
								tempSkill.correct = false; 
						}
					}
				}
	
					// With a gamepad, Skill1 also moves the selected slot right and Skill2 left,
					// at most once per 0.25 of MainMenu's nextButtonChange, clamped to
					// 1..Skills.Count.
					if(MainGame.Get.input.GetButton("Skill1"))
					{
						if(MainGame.Get.input.JoysticAttached && MainMenu.Get.nextButtonChange > 0.25f)
						{
							MainMenu.Get.nextButtonChange = 0.0f;
							if(JoySelectedSlot < Skills.Count)
								JoySelectedSlot++;	
						}
						CheckSkillButton(0);	
					}
					
					if(MainGame.Get.input.GetButton("Skill2"))
					{
						if(MainGame.Get.input.JoysticAttached && MainMenu.Get.nextButtonChange > 0.25f)
						{
							MainMenu.Get.nextButtonChange = 0.0f;
							if(JoySelectedSlot > 1)
								JoySelectedSlot--;	
							if(JoySelectedSlot < 1)
								JoySelectedSlot = 1;
						}
						CheckSkillButton(1);
					}
					
					// With a gamepad, Skill3 fires the selected slot and then slot 3 as well; the
					// global cooldown set by the first call makes the second do nothing.
					if(MainGame.Get.input.GetButton("Skill3"))
					{
						if(MainGame.Get.input.JoysticAttached)
						{
							if(JoySelectedSlot > Skills.Count)
								JoySelectedSlot = Skills.Count;
							CheckSkillButton(JoySelectedSlot-1);	
						}
						CheckSkillButton(2);
					}
					
					if(MainGame.Get.input.GetButton("Skill4"))
					{
						CheckSkillButton(3);
					}
					
					if(MainGame.Get.input.GetButton("Skill5"))
					{
						CheckSkillButton(4);
					}
					
					if(MainGame.Get.input.GetButton("Skill6"))
					{
						CheckSkillButton(5);
					}
			}
		}
		ManaMoving();
		
		// Removes the particle buff once channeling has ended, whichever path ended it.
		if(!channeling && channelingEffect)
			Destroy(channelingEffect);
		
		
	}
	
	public bool crossDisable = false;
	/// <summary>
	/// Slot index is zero-based; out-of-range indices are ignored. Under mind control, MCSkills
	/// fire with no type or target check, while normal Target skills need a target and Passive ones
	/// never fire from here.
	/// </summary>
	void CheckSkillButton(int skill)
	{
		if(Player.Get.MindContrlling)
		{
			if(MCSkills.Count > skill)
			{
				Skill(MCSkills[skill]);
			}
		}
		else
		{
			if(crossDisable)
			{
				Player.Get.SetScreenText("DENIED BY A CROSS");
			}
			else if(Skills.Count > skill)
			{
				if(Skills[skill].type == SkillType.Target)
				{
					if(Player.Get.TargetedObject)
					{
						Skill(Skills[skill]);
					}
					else
						Player.Get.SetScreenText("NEED A TARGET");
				}
				else if(Skills[skill].type == SkillType.Area || Skills[skill].type == SkillType.Self)
				{
					Skill(Skills[skill]);
				}
			}
		}
	}
	
	/// <summary>
	/// Regeneration only ticks in the Normal state, so RemoveMana switching the player to Combat
	/// halts it. Example: FireSoul 3 gives +6 each second; at 96 mana the next tick caps at 100.
	/// </summary>
	void ManaMoving()
	{
		if(!Player.Get)
			return;
			
		if(Player.Get.pState == Player.State.Normal && !channeling)
		{
			// Without FireSoul the timer is never decremented, so the +2 branch only runs if
			// regenTime is already below zero.
			if(FireSoul > 0)
				regenTime -= Time.deltaTime;
			
			if(regenTime < 0.0f)
			{
				int amount = 0;
				if(FireSoul > 0)
					amount = 2*FireSoul;
				else 
					amount = 2;
				regenTime = 1.0f;
				if(Player.Get.Mana <= 100 - amount)
				{
					Player.Get.Mana += amount;
					ManaLog(amount);
				}
				else if(Player.Get.Mana < 100.0f)
				{
					Player.Get.Mana = 100.0f;
					ManaLog(30);
				}
			}
		}
		// The 0.1 tolerance stops the easing once close; isManamoving then turns off the flashing
		// bar in OnGUI.
		if(movingMana < Player.Get.Mana-0.1f || movingMana > Player.Get.Mana+0.1f)
		{
			movingMana = Mathf.SmoothDamp(movingMana,Player.Get.Mana,ref vel,0.5f);
			regenTime = 1.0f;
			isManamoving = true;
		}
		else
			isManamoving = false;
	}
	
	/// <summary>
	/// Lifts the 0.25 s global cooldown that Skill sets on every successful cast.
	/// </summary>
	IEnumerator GCooldown()
	{
		yield return new WaitForSeconds(0.25f);
		globalCooldown = false;
	}
	
	GameObject channelingEffect;
	/// <summary>
	/// One pass per interval, restarting itself while mana lasts. Example: levels 3 waits 1.5 s and
	/// drains 5 mana; levels 0 waits 0 s and drains 15.
	/// </summary>
	IEnumerator Channeling(Skill skill)
	{
		Audio.Get.HudSound(Audio.Get.HudSnd_Channeling);
		yield return new WaitForSeconds(skill.levels*0.5f);
		
		// For channelMove skills each pass also waits until there is vertical or horizontal axis
		// input.
		if(skill.channelMove)
		{
			bool nonmoving = true;
			while(nonmoving)
			{
				if(Mathf.Abs(Input.GetAxis("Vertical")) > 0.0f || Mathf.Abs(Input.GetAxis("Horizontal")) > 0.0f)
				{
					nonmoving = false;
				}
				
				yield return null;
			}
		}
		
		if(!channelingEffect)
		{
			channelingEffect = Instantiate(Resources.Load("PurpleParticlesBuff"),Player.Get.transform.position, Quaternion.identity) as GameObject;
			channelingEffect.transform.parent = Player.Get.transform;
		}
		
		// Checked after the waits, so ending channeling mid-pass stops before any drain.
		if(!channeling)
			yield break;
		if(skill.levels > 0)
			StartCoroutine(RemoveMana(15.0f/skill.levels));
		else
			StartCoroutine(RemoveMana(15.0f));
			
		
		if(Player.Get.Mana > 0.0f && channeling)
		{
			StartCoroutine(Channeling(skill));
		}
		else
		{
			channeling = false;
			Destroy(channelingEffect);
		}
		
	}
	
	float expIsMoving = 0.0f;
	/// <summary>
	/// Only one level-up per call: 90 + 130 xp leaves 120, and the rest waits for the next AddExp.
	/// </summary>
	public void AddExp(int amount)
	{
		expIsMoving = 3.0f;
		experience += amount;
		MainGame.Get.WorldText("+" + amount + " xp", transform.position + Vector3.up,4.0f,1.0f,Color.green,3);
		Audio.Get.HudSound(Audio.Get.HudSnd_Experience,1,3);
		if(experience >= 100)
		{
			experience = experience - 100;
			Player.Get.LevelUp();
		}
	}
	
	/// <summary>
	/// FireSoul adds 10 per level: amount 5 with FireSoul 2 gives 25; if that would exceed 100 mana
	/// is capped, and at 100 nothing is added but the text still shows.
	/// </summary>
	public void AddMana(int amount)
	{
		int total = amount + 10*FireSoul;
		if(Player.Get.Mana <= 100 - total)
		{
			Player.Get.Mana += total;
			ManaLog(total);
		}
		else if(Player.Get.Mana < 100.0f)
		{
			Player.Get.Mana = 100.0f;
			ManaLog(total);
		}
		Player.Get.SetScreenText("MORE POWER +" + total +"!");
	}
	
	/// <summary>
	/// A cast needs both real and displayed mana to cover the cost, so while the bar is still
	/// easing down a skill can silently fail even with enough Player.Get.Mana.
	/// </summary>
	void Skill(Skill skill)
	{
		if(skill.ready && !globalCooldown && (!channeling || Player.Get.MindContrlling) && skill.correct)
		{
					Player.Get.UseAnim(transform.position+transform.forward);
					if(Player.Get.Mana >= skill.mana && movingMana >= skill.mana)
					{
						globalCooldown = true;
						StartCoroutine(GCooldown());
						StartCoroutine(SkillRoutine(skill,Player.Get.TargetedObject));
						if(skill.sound != null)
							Audio.Get.HudSound(skill.sound);
						else
							Audio.Get.HudSound(Audio.Get.HudSnd_Skill);
					}
					else if(Player.Get.Mana < skill.mana)
					{
						Player.Get.SetScreenText("NOT ENOUGH POWER");
					}
		}
		else if(!skill.ready)
		{
			Player.Get.SetScreenText("COOLDOWN");
		}
	}
	
	/// <summary>
	/// Callers pass a name's GetHashCode value; matching is by that hash only, over MCSkills of any
	/// type.
	/// </summary>
	public bool CheckMCSkill(int hash)
	{
		foreach(Skill mcSkill in MCSkills)
		{
			if(hash == mcSkill.name.GetHashCode())
				return true;
		}
		return false;
	}
	
		/// <summary>
		/// Like CheckMCSkill, but only Passive entries in MCSkills can match.
		/// </summary>
		public bool CheckPassiveSkill(int hash)
	{
		foreach(Skill mcSkill in MCSkills)
		{
			if(mcSkill.type == SkillType.Passive && hash == mcSkill.name.GetHashCode())
				return true;
		}
		return false;
	}
	
	public void EndChanneling()
	{
		channeling = false;
	}
	
	/// <summary>
	/// Sends the skill's skillname message, not its name, to every collider within levels*2 units
	/// (level 3 gives 6) whose centre the head can see past WallsMask.
	/// </summary>
	public void Area(Skill skill)
	{
		Collider[] colliders = null;
		colliders = Physics.OverlapSphere(Player.Get.transform.position,skill.levels*2);
		
		foreach(Collider c in colliders)
		{
			if(!Physics.Linecast(Player.Get.Head.position, c.bounds.center, MainGame.Get.WallsMask))
			{
				Debug.Log(string.Empty+skill.skillname+" To "+c.transform);
				c.transform.SendMessage(skill.skillname, skill.levels, SendMessageOptions.DontRequireReceiver);
				c.transform.SendMessage("SoundPlay", skill.levels, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// The 0.25 s delay before the effect matches the global cooldown; the skill only becomes
	/// not-ready after it, and a Target skill whose target vanished meanwhile delivers nothing but
	/// still goes on cooldown.
	/// </summary>
	IEnumerator SkillRoutine(Skill skill, Transform targetedObject)
	{
		Debug.Log("Skill: " + skill.name);
		if(targetedObject)
			Player.Get.UseAnim(targetedObject.position);
		else
			Player.Get.UseAnim(Player.Get.Head.position);
			
		GameObject particle  = Instantiate(Resources.Load("MagicParticles"),Player.Get.transform.position+Player.Get.transform.forward,Quaternion.identity) as GameObject;
		if(targetedObject)
			particle.GetComponent<EffectSettings>().Target = targetedObject.gameObject;
		
		if(skill.EffectObject != null)
		{
			Instantiate(skill.EffectObject);
			Debug.Log("Spawned an Effect");
		}
		yield return new WaitForSeconds(0.25f);
		
		skill.ready = false;
		if(skill.type == SkillType.Self)
		{
			SkillManaDrain(skill);
			Player.Get.SendMessage(skill.name, skill.levels, SendMessageOptions.DontRequireReceiver);
		}
		else if(skill.type == SkillType.Target && targetedObject)
		{
			SkillManaDrain(skill);
			targetedObject.SendMessage(skill.name, skill.levels, SendMessageOptions.DontRequireReceiver);			
		}
		else if(skill.type == SkillType.Area)
		{
			SkillManaDrain(skill);
			Area(skill);
		}
		
		// Non-channeled skills pay their cost at once without a ManaLog entry or bar flash;
		// channeled ones pay through Channeling instead.
		if(!skill.channeling)
			Player.Get.Mana -= skill.mana;
		else if(!channelingEffect)
		{
			channelingEffect = Instantiate(Resources.Load("PurpleParticlesBuff"),Player.Get.transform.position, Quaternion.identity) as GameObject;
			channelingEffect.transform.parent = Player.Get.transform;
		}
		
		skill.cooldownState = 0.0f;
		// cooldownState rises from 0 to 1 over skill.cooldown seconds; a cooldown of 0 makes the
		// step infinite and ends the loop in one frame.
		while(skill.cooldownState < 1.0f)
		{
			skill.cooldownState += Time.deltaTime/skill.cooldown;
			yield return null;
		}
		skill.cooldownState = 0.0f;
		skill.ready = true;
		LastTarget = null;
	}
	
	/// <summary>
	/// Starts the channel loop only for channeling skills and only if none is already running.
	/// </summary>
	void SkillManaDrain(Skill skill)
	{
		if(skill.channeling && !channeling)
		{
			channeling = true;
			StartCoroutine(Channeling(skill));
		}
	}
	
	/// <summary>
	/// The text's x follows the current bar end: at movingMana 100 it sits 162.8 px right of screen
	/// centre.
	/// </summary>
	void ManaLog(float amount)
	{
		LogText log = new LogText();
		if(amount > 0)
			log.col = Color.green;
		else
			log.col = Color.red;
		if(amount > 0)
			log.text = "+" + amount.ToString();
		else
			log.text = amount.ToString("F1");
		log.pos = new Vector2((Screen.width/2 - 162.2f)+(3.25f*movingMana)-5,Screen.height-95);
		
		manaLog.Add(log);
	}
	
	public void UseMana(float amount)
	{
		StartCoroutine(RemoveMana(amount));
	}
	
	
	/// <summary>
	/// Player.Get.Mana drops immediately, clamped at 0; with no mana left nothing happens at all.
	/// The vignette and Combat state are set before waiting, and movingMana only eases down once
	/// manaChanging is free.
	/// </summary>
	IEnumerator RemoveMana(float amount)
	{
		if(Player.Get.Mana > 0.0f)
		{
			Vignetting vig = Camera.main.GetComponent<Vignetting>();
			vig.intensity = 4;
			vig.chromaticAberration = 30;
			vig.blur = 0;
			vig.enabled = true;
			Player.Get.pState = Player.State.Combat;
			
			ManaLog(-amount);
			
			float target = Mathf.Max(Player.Get.Mana - amount,0);
			Player.Get.Mana = target;
							
			while(manaChanging)
				yield return null;
			
			manaChanging = true;
			float vel = 0.0f;
			while(movingMana > target + 0.5f)
			{
			vig.intensity -= Time.deltaTime*4;
			vig.chromaticAberration -= Time.deltaTime*30; 
			movingMana = Mathf.SmoothDamp(movingMana,target,ref vel,0.5f);;
				yield return null;
			}
			movingMana = target;
			manaChanging = false;
			// Fades the vignette after the bar has settled, then disables it.
			while(vig.intensity > 0)
			{
				vig.intensity -= Time.deltaTime*5;
				yield return null;
			}
			while(vig.chromaticAberration > 0)
			{
				vig.chromaticAberration -= Time.deltaTime*100;
				yield return null;
			}
			vig.enabled = false;
		}
	}
	
	IEnumerator Cooldown(int skill)
	{
		Skills[skill].ready = false;
		while(Skills[skill].cooldownState > 0)
		{
			Skills[skill].cooldownState -= Time.deltaTime/Skills[skill].cooldown;
			yield return null;
		}
		Skills[skill].cooldownState = 1;
		Skills[skill].ready = true;
	}
	
	/// <summary>
	/// Slots are 50 px squares spaced 55 px apart from 162.2 px left of centre.
	/// </summary>
	void OnGUI()
	{
		if(!skillsVisible)
			return;
			
		if(!HUD.Get || !HUD.Get.skillbars)
			return;
		if((MainGame.Get && MainGame.Get.CutsceneRunning))
			return;
			
		Rect pos = new Rect((Screen.width/2 - 162.2f),Screen.height-60,50,50);
		int width = 55;
		Rect slotRect = new Rect(pos);
		
		
		if(!HUD.Check())
			return;
		
		
		GUI.DrawTexture(new Rect(Screen.width/2 - 256,Screen.height-118,512,128), HUD.Get.SkillsBottomBG,ScaleMode.StretchToFill,true);
		
		
		
		if(!Player.Get.MindContrlling)
		{
			int index = 1;
			foreach(Skill skill in Skills)
			{
				
				if(skill.type == SkillType.Self)
				{
					if(!skill.ready || crossDisable)
					{
						GUI.color = unusableSkillColor;
					}
					else if(globalCooldown == true)
						GUI.color = globalCooldownColor;
					else
						GUI.color = Color.white;
					
				}
				else if(skill.type == SkillType.Target)
				{
					if((!skill.ready || crossDisable) || Player.Get.TargetedObject == null || !skill.correct)
					{
						GUI.color = unusableSkillColor;
					}	
					else if(globalCooldown == true)
						GUI.color = globalCooldownColor;
					else
						GUI.color = Color.white;
				}
				else if(skill.type == SkillType.Area)
				{
					if(!skill.ready || crossDisable)
					{
						GUI.color = unusableSkillColor;
					}
					else if(globalCooldown == true)
						GUI.color = globalCooldownColor;
					else
						GUI.color = Color.white;
				}
				GUI.DrawTexture(slotRect,skill.Icon,ScaleMode.StretchToFill,true);
				if(crossDisable)
				{
					GUI.color = Color.red*0.5f;
					GUI.DrawTexture(slotRect, HUD.Get.Decline, ScaleMode.StretchToFill,true);
					GUI.color = unusableSkillColor;
				}
				
				skill.DrawSkillDots(slotRect,skill.mySize);
				// Example: cooldown 10, state 0.4 shows "6" and a red overlay 30 px high,
				// shrinking as the cooldown ends.
				if(skill.cooldownState < 1)
				{
					GUIStyle countStyle = MainGame.Get.DefaultStyle != null ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle();
					countStyle.fontSize = 30;
					countStyle.alignment = TextAnchor.MiddleCenter;
					countStyle.normal.textColor = Color.white;
					GUI.color = Color.white*0.75f;
					float count = skill.cooldown - (skill.cooldown*skill.cooldownState);
					if(count < skill.cooldown)
						GUI.Label(slotRect,count.ToString("F0"),countStyle);
					GUI.color = Color.white*0.35f;
					// Height is scaled in place and restored to pos.height after drawing so the
					// next slot is full size.
					if(skill.cooldownState > 0)
						slotRect.height *= 1-skill.cooldownState;
					else
						slotRect.height = 0;
					GUI.DrawTexture(slotRect, HUD.Get.Red, ScaleMode.StretchToFill,true);
					slotRect.height = pos.height;
				}
				
				
				// index starts at 1 to match JoySelectedSlot, which is one-based.
				if(MainGame.Get.input.JoysticAttached)
					if(JoySelectedSlot == index)
					{	
						GUI.color = Color.white*0.5f;
						GUI.DrawTexture(slotRect, HUD.Get.Red, ScaleMode.StretchToFill,true);
						GUI.color = Color.white;
					}
				
				GUIStyle slotNumberStyle = MainGame.Get.DefaultStyle != null ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle();
				slotNumberStyle.fontSize = 15;
				slotNumberStyle.alignment = TextAnchor.UpperLeft;
				GUI.color = Color.white*0.5f;
				GUI.Label(slotRect," " + index,slotNumberStyle);
				
				index ++;
				GUI.color = Color.white;
				slotRect.x+=width;
			}
		}
		else
		{
			foreach(Skill skill in MCSkills)
			{
				if(skill.type != SkillType.Passive)
				{
					if(skill.targetType == TargetType.MCTarget || skill.targetType == TargetType.MCSelf)
					{
						if(!skill.ready)
						{
							GUI.color = unusableSkillColor;
						}
						else if(globalCooldown == true)
							GUI.color = globalCooldownColor;
						else
							GUI.color = Color.white;
					}
					
					GUI.DrawTexture(slotRect,HUD.Get.SlotText,ScaleMode.StretchToFill,true);
					GUI.DrawTexture(slotRect,skill.Icon,ScaleMode.StretchToFill,true);
					if(skill.cooldownState < 1)
					{
						// In mind-control mode the overlay instead grows from 0 to full height as
						// the cooldown progresses; Passive skills take no slot.
						slotRect.height *= skill.cooldownState;
						
						GUI.DrawTexture(slotRect, HUD.Get.SlotFocus, ScaleMode.StretchToFill,true);
						slotRect.height = pos.height;
					}
		
					skill.DrawSkillDots(slotRect,skill.mySize);
					slotRect.x+=width;
				}
			}
		}
		
		LogText toRemove = null;
		// Only the last finished entry is removed each frame, so several expiring together leave
		// over successive frames.
		foreach(LogText log in manaLog)
		{
			if(!log.Draw(Time.deltaTime,-Vector2.up))
				toRemove = log;
		}
		
		
		if(toRemove != null)
			manaLog.Remove(toRemove);
		
		if(HUD.Get.manabar)
		{
			GUI.color = new Color(0f,0.2f,0.5f,1f);
			// Width 3.2 per mana point makes 100 mana fill the 320 px frame.
			GUI.DrawTexture(new Rect((Screen.width/2 - 160),Screen.height-83,3.2f*movingMana,10), HUD.Get.Manabar,ScaleMode.StretchToFill,true);
			if(isManamoving)
			{
				GUI.color = Color.Lerp(Color.black,Color.red,Mathf.PingPong(Time.time*5,1));
				GUI.DrawTexture(new Rect((Screen.width/2 - 160),Screen.height-83,3.2f*movingMana,10), HUD.Get.Manabar,ScaleMode.StretchToFill,true);
				GUI.DrawTexture(new Rect((Screen.width/2 - 160),Screen.height-83,3.2f*movingMana,10), HUD.Get.Manabar,ScaleMode.StretchToFill,true);
			}
			GUI.color = Color.white*0.75f;
			GUI.DrawTexture(new Rect((Screen.width/2 - 160),Screen.height-83,320,10), HUD.Get.ManaFrame,ScaleMode.StretchToFill,true);
			GUI.color = Color.white;
			GUIStyle lb = MainGame.Get.DefaultStyle != null ? new GUIStyle(MainGame.Get.DefaultStyle) : new GUIStyle();
			lb.fontSize = 9;
			lb.normal.textColor = new Color(1,1,1,0.5f);
			lb.alignment = TextAnchor.MiddleRight;
			GUI.Label(new Rect((Screen.width/2 + 190),Screen.height-82.5f,20,10),movingMana.ToString("F0")+"/"+100,lb);		
		}
	}
	
	/// <summary>
	/// Drops the lists so later calls on this destroyed component hit nulls instead of stale
	/// skills.
	/// </summary>
	void OnDestroy()
	{
		Skills = null;
		MCSkills = null;
		manaLog = null;
	}
}
