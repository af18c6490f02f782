/*
 * Serializable skill whose level and enabled state are changed by AddLevel, RemoveLevel, OpenSkill
 * and CloseSkill, and which draws its icon with level dots while dragged. OpenSkill and CloseSkill
 * also add or remove it from the player's MCSkills list when its target type is MCSelf or
 * MCTarget.
 */
using UnityEngine;

using System.Collections.Generic;

[System.Serializable]
public class Skill
{
  public string name;

	public Texture2D Icon;

  [HideInInspector]
  public bool ready = true;

  public bool inUse;

  public Rect myRect;

  public Vector2 mySize = new Vector2(50, 50);
  /// <summary>
  /// The default is taken from the screen size when the instance is constructed.
  /// </summary>
  public Vector2 myPos = new Vector2(Screen.width/2, Screen.height/2);
  [HideInInspector]
  public bool correct = true;

	[HideInInspector]
  public float cooldownState = 1;

  public AudioClip sound;

	public TargetType targetType = TargetType.Both;
	public SkillType type;

	public Item.PropertyType neededProp; 

	
	
	public float cooldown = 1;
	public float mana = 10;

	public int id;
	
	public string skillname = string.Empty;
	public string description = "Description Missing..";
  

  
	public int hash;

	public List<ParentSkill> pids = new List<ParentSkill>();

	public bool enabled = false;
	public bool channeling;
	public bool channelMove;
	public bool disabled;
public int levels;


public Transform EffectObject;


	public void Dragged()
	{


		Event e = Event.current;
		// The icon is centred on the mouse; level dots appear only when an icon exists.
		Rect r = new Rect(e.mousePosition.x - (mySize.x * 0.5f), e.mousePosition.y -(mySize.y  * 0.5f), mySize.x, mySize.y);
		
		if (Icon)
		{
			GUI.DrawTexture(r, Icon);
			DrawSkillDots(r, mySize);
		}
		else
		{
			GUI.DrawTexture(r, MainGame.Get.Hud_MissingIcon);
		}
		
	}

	public void DrawSkillDots(Rect skillIconRect, Vector2 iconSize)
	{


		// One red dot is drawn per level, stepping 23% of the icon width, with odd dots lowered by
		// 8% of its height. A 50-pixel icon puts dots at offsets 7.5, 19 and 30.5.
		for(int i = 0; i<levels; i++)
		{
			
			
			float dotPosX = skillIconRect.x + iconSize.x*0.15f + (iconSize.x * 0.23f) * i;
			float dotPosY = skillIconRect.y + skillIconRect.height*0.7f + (iconSize.y*0.08f)*(i%2);
   
			Color col = GUI.color;
			GUI.color = new Color(1,0,0, col.a);
			GUI.DrawTexture(new Rect(dotPosX, dotPosY, iconSize.x*0.25f, iconSize.y*0.25f), HUD.Get.SkillsLevel, ScaleMode.ScaleToFit, true);
			GUI.color = col;
		}
	}

	public bool AddLevel()
	{
	// Levels cap at 3. A closed skill is opened first, so its level goes 0 to 1. The call returns
	// true only when the level reaches or stays at 3, and there is no sound once it is already 3.
	if(levels < 2)
	{
		if(!enabled)
			OpenSkill();
		
		levels++;
		
		Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
		// Skills whose name contains "attack" mirror their level into MCAttack.
		if (name.ToLower().Contains("attack"))
        {
            PlayerSkills.Get.MCAttack = levels;
        }

		return false;
	}
		else
	{
		if(levels == 2)
		{
			Audio.Get.HudSound(Audio.Get.HudSnd_Correct);
		}

		levels = 3;
		if (name.ToLower().Contains("attack"))
		{
			PlayerSkills.Get.MCAttack = levels;
		}

		return true;
	}
	}


	public bool RemoveLevel()
	{
		levels -= 1;
			
		// Returns true when the decrement lands on 2, meaning the skill just left its top level.
		if(levels == 2)
		{
			return true;
		}
		return false;
	}
	
	public void OpenSkill()
	{
		levels = 0;
		enabled = true;
		
		
		
		if(targetType == TargetType.MCSelf || targetType == TargetType.MCTarget)
			Player.Get.pSkills.MCSkills.Add(this);
	}
	
	public void CloseSkill()
	{

		// -1 marks a closed skill; OpenSkill resets it to 0.
		levels = -1;
		enabled = false;
		
		
		if(targetType == TargetType.MCSelf || targetType == TargetType.MCTarget)
			Player.Get.pSkills.MCSkills.Remove(this);
	}

	public Skill Clone()
	{
		// The copy is shallow, so pids and the asset references are shared with the original.
		return (Skill)MemberwiseClone ();
	}

}
