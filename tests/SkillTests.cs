using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Experience, the skill tree, casting, the enemies' skill handlers and mind control (issue 9),
/// through the game's own code on a level built as the scene holds it, with the player's keys.
/// </summary>
[Collection("Engine")]
public class SkillTests
{
    static bool Shows(string caption)
    {
        return GUIRecorder.Controls.Any(c => c.Caption != null && c.Caption.Contains(caption));
    }

    [Fact]
    public void EveryHundredXpAndASoulGiveALevelAndASkillPoint()
    {
        World.NewSkillGame(() => World.NewSkillPlayer());
        PlayerSkills skills = PlayerSkills.Get;
        skills.AddExp(60);
        Engine.Run(5);
        Assert.Equal(0, SkillEditor.Get.SkillPoints);
        skills.AddExp(60);
        Engine.Run(60);
        Assert.Equal(1, SkillEditor.Get.SkillPoints);
        Assert.Equal(20, skills.experience);
        Assert.True(Shows("LEVEL UP!"));
        // The level-up light brightens as it rises.
        LevelUpEffect fx = Object.FindObjectOfType<LevelUpEffect>();
        Assert.True(fx.light.intensity > 1f && fx.transform.localPosition.y > 0.2f);

        GameObject soul = new GameObject("Soul");
        soul.transform.position = new Vector3(0, 1, 3);
        soul.AddComponent<Soul>().DestroyObj = (Resources.Load("SoulBurst") as GameObject).transform;
        Engine.Run(1000);
        Assert.False(soul);
        Assert.Equal(2, SkillEditor.Get.SkillPoints);
    }
}
