using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skills: a level with the player and enemies, and the player's hands on the tree and
/// the skill keys.
/// </summary>
public static partial class World
{
    public const int TreeLevel = 3;

    /// <summary>
    /// A start played into the program's Chapter01_Level02 (build adds the level's own objects)
    /// on a data folder of this run.
    /// </summary>
    public static void NewSkillGame(System.Action build = null)
    {
        // Reset's data folder is shared by every test run on the machine; these runs keep their own.
        Engine.Reset();
        Engine.EchoLog = false;
        Engine.DataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "skill-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
        if (System.IO.Directory.Exists(Engine.DataPath))
        {
            System.IO.Directory.Delete(Engine.DataPath, true);
        }
        System.IO.Directory.CreateDirectory(Engine.DataPath);
        Play("Chapter01_Level02", build);
        Engine.Run(60);
    }

    /// <summary>
    /// An enemy with the heat-vision mesh its prefab carries.
    /// </summary>
    public static EnemyScript NewSkillEnemy(string name, Vector3 pos)
    {
        EnemyScript enemy = NewEnemy(name, pos);
        GameObject mesh = new GameObject("HeatVisionMesh");
        mesh.AddComponent<SkinnedMeshRenderer>();
        mesh.transform.parent = enemy.transform;
        mesh.SetActive(false);
        enemy.heatVisionMesh = mesh;
        enemy.voicepack = ScriptableObject.CreateInstance<Voicepack>();
        Bone(enemy.transform.Find("Hips/Spine/Chest/RightUpperArm/RightLowerArm/RightHand"), "RightIndexProximal", new Vector3(0.08f, 0, 0));
        return enemy;
    }

    /// <summary>
    /// Moves the mouse to a point of the screen given in GUI coordinates (origin top left).
    /// </summary>
    public static void MouseAt(Vector2 gui)
    {
        Input.SetMousePosition(new Vector3(gui.x, Screen.height - gui.y, 0));
    }

    /// <summary>
    /// The centre of a skill's icon in the tree, as SkillEditor places it.
    /// </summary>
    public static Vector2 IconCentre(Skill s)
    {
        float size = SkillEditor.Get.IconSize * ((float)Screen.height / 1080 * 1.5f);
        return new Vector2(Screen.width / 2 + 20 - size + s.myPos.x * size + size / 2, size + s.myPos.y * (size + SkillEditor.Get.IconYCap) + size / 2);
    }

    public static Vector2 SlotCentre(int i)
    {
        return new Vector2(Screen.width / 2 - 150 + i * 55 + 25, Screen.height - 35);
    }

    public static Skill TreeSkill(string name)
    {
        return SkillEditor.Get.skills.Find(s => s.name == name);
    }

    /// <summary>
    /// Clicks a skill's icon in the open tree, as often as asked.
    /// </summary>
    public static void ClickSkill(string name, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            MouseAt(IconCentre(TreeSkill(name)));
            Engine.Run(1);
            Input.PressMouse(0);
            Engine.Run(8);
        }
    }

    /// <summary>
    /// Drags with the left button from one point of the screen to another (GUI coordinates).
    /// </summary>
    public static void Drag(Vector2 from, Vector2 to)
    {
        MouseAt(from);
        Engine.Run(1);
        Input.HoldMouse(0);
        Engine.Run(1);
        MouseAt(from + new Vector2(10, 0));
        Engine.Run(1);
        MouseAt(to);
        Engine.Run(1);
        Input.ReleaseMouse(0);
        Engine.Run(2);
    }

    /// <summary>
    /// Learns a skill at a level, and first each skill above it in the tree up to level 3; returns
    /// the key of its slot.
    /// </summary>
    public static KeyCode LearnWithParents(string name, int level)
    {
        List<object> buys = new List<object> { name, level };
        for (Skill s = TreeSkill(name); s.pids.Count > 0; )
        {
            s = SkillEditor.Get.skills.Find(o => o.id == s.pids[0].id);
            buys.InsertRange(0, new object[] { s.name, TreeLevel });
        }
        Learn(buys.ToArray());
        return KeyCode.Alpha1 + PlayerSkills.Get.Skills.FindIndex(o => o.name == name);
    }

    /// <summary>
    /// A level with the player and, four steps ahead of the camera, Jack.
    /// </summary>
    public static EnemyScript NewSkillGameWithJack()
    {
        NewSkillGame(() => NewSkillEnemy("Jack", new Vector3(0, 0, 4)));
        return GameObject.Find("Jack").GetComponent<EnemyScript>();
    }

    /// <summary>
    /// Presses a key for one frame and runs a few more.
    /// </summary>
    public static void Key(KeyCode key, int frames = 3)
    {
        Input.Press(key);
        Engine.Run(frames);
    }

    /// <summary>
    /// With points to spend, opens the tree, buys the levels asked (name, levels, ...), accepts.
    /// </summary>
    public static void Learn(params object[] buys)
    {
        SkillEditor.Get.SkillPoints += 20;
        Key(KeyCode.C);
        for (int i = 0; i < buys.Length; i += 2)
        {
            ClickSkill((string)buys[i], (int)buys[i + 1]);
        }
        GUIRecorder.Click("Accept");
        Engine.Run(3);
    }
}
