/*
 * Draws one skill slot on each GUI pass and lets a dragged skill replace its contents when the
 * left mouse button is released over it. The caller's selected skill is passed by reference and
 * cleared here once it is dropped.
 */
using System;
using UnityEngine;

[Serializable]
public class SkillSlot
{
    [HideInInspector]
    public bool removable;
    [NonSerialized]
    public Skill skill;

    private Rect rect;

    public SkillSlot()
    {

    }
    /// <summary>
    /// Needs to run inside OnGUI because it draws with GUI and reads Event.current; myRect is also
    /// kept for the mouse hit test.
    /// </summary>
    public void Update(ref Skill selectedSkill, Rect myRect)
    {
        rect = myRect;
        if (skill != null)
        {
            if (skill.Icon)
                GUI.DrawTexture(myRect, skill.Icon);
            else
                GUI.DrawTexture(myRect, MainGame.Get.Hud_MissingIcon);
        }
        else
            GUI.DrawTexture(myRect, HUD.Get.TargetedTexture);

        // A drop on the slot always clears selectedSkill, but MCSelf and MCTarget skills are not
        // placed in the slot.
        if (rect.Contains(Event.current.mousePosition) && selectedSkill != null && Input.GetMouseButtonUp(0))
        {
            if (selectedSkill.targetType != TargetType.MCSelf && selectedSkill.targetType != TargetType.MCTarget)
            {
                Debug.Log("Switch skill");
                skill = selectedSkill;
            }
            selectedSkill = null;
        }        

        if (skill != null)
        {
            skill.DrawSkillDots(myRect, skill.mySize);
        }
    }
    public void SetSkill(Skill skills)
    {
        skill = skills;
    }
}
