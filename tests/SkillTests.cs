/*
 * Runs the skill system end to end: each fact builds a fresh level through World, feeds keys and
 * axes through Input, advances the engine with Engine.Run frames, then asserts on Player,
 * PlayerSkills, SkillEditor, enemy state and the captions GUIRecorder captured. Skills are learned
 * either by clicking the tree or through World.Learn, and a learned skill is cast with the number
 * key matching its slot, Alpha1 for the first. The [Collection("Engine")] attribute puts these
 * tests in one xUnit collection, so they do not run in parallel with the others in it that share
 * the engine's static state. Small helpers build limbs and knives, measure floor distance and find
 * a skill's key.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Experience, the skill tree, casting, the enemies' skill handlers and mind control,
/// through the game's own code on a level built as the scene holds it, with the player's keys.
/// </summary>
[Collection("Engine")]
public class SkillTests
{
    /// <summary>
    /// True when any captured control's caption contains the text; controls with a null caption are
    /// skipped rather than dereferenced.
    /// </summary>
    static bool Shows(string caption)
    {
        return GUIRecorder.Controls.Any(c => c.Caption != null && c.Caption.Contains(caption));
    }

    [Fact]
    public void EveryHundredXpAndASoulGiveALevelAndASkillPoint()
    {
        World.NewSkillGame();
        PlayerSkills skills = PlayerSkills.Get;
        // 60 XP is below the hundred a level needs, so no point is given yet; the second 60 makes
        // 120, which gives one level and leaves 20 experience.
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
        // Samples the effect a second after the level-up, once its light has gone above intensity
        // 1 and it has risen above 0.2 locally.
        Assert.True(fx.light.intensity > 1f && fx.transform.localPosition.y > 0.2f);

        GameObject soul = new GameObject("Soul");
        soul.transform.position = new Vector3(0, 1, 3);
        // The Soul is given the SoulBurst resource as the object it spawns when it is consumed;
        // after 1000 frames it must be gone and have paid the second point.
        soul.AddComponent<Soul>().DestroyObj = (Resources.Load("SoulBurst") as GameObject).transform;
        Engine.Run(1000);
        // UnityEngine.Object converts to false once destroyed, so this checks that the soul object
        // was destroyed, not that a reference is null.
        Assert.False(soul);
        Assert.Equal(2, SkillEditor.Get.SkillPoints);
    }

    [Fact]
    public void TheSkillTreeSpendsPointsOpensChildrenAndFillsSlots()
    {
        World.NewSkillGame();
        SkillEditor editor = SkillEditor.Get;
        // Five level-ups give the five points the tree then shows as available.
        for (int i = 0; i < 5; i++)
        {
            Player.Get.LevelUp();
        }
        World.Key(KeyCode.C);
        Assert.True(Shows("AVAILABLE POINTS: 5"));
        Skill push = World.TreeSkill("Push"), pull = World.TreeSkill("Pull");
        // A child is shut until its parent reaches level 3; a fourth level is not sold.
        World.ClickSkill("Pull");
        World.ClickSkill("Push", 2);
        Assert.False(pull.enabled);
        // Four Push clicks buy only three levels; with Pull and Blind at one each, 3 + 1 + 1
        // spends all five points.
        World.ClickSkill("Push", 2);
        Assert.Equal(3, push.levels);
        Assert.True(pull.enabled);
        World.ClickSkill("Pull");
        World.ClickSkill("Blind");
        Assert.Equal(1, pull.levels);
        Assert.Equal(0, editor.SkillPoints);
        // Bought skills take the first free slots; a right click empties one, a drag fills one.
        Assert.Equal(new[] { "Push", "Pull", "Blind" }, editor.slots.Where(s => s.skill != null).Select(s => s.skill.name));
        // Slots are indexed from 0, so slot 1 holds Pull; the mouse is moved over it and mouse
        // button 1 (right) empties it before Pull's icon is dragged into slot 5.
        World.MouseAt(World.SlotCentre(1));
        Engine.Run(1);
        Input.PressMouse(1);
        Engine.Run(2);
        World.Drag(World.IconCentre(pull), World.SlotCentre(5));
        Assert.Same(pull, editor.slots[5].skill);
        Assert.Null(editor.slots[1].skill);
        // Accept closes the tree and hands the slots to PlayerSkills in slot order with empty
        // slots skipped, which is why Pull now comes after Blind.
        GUIRecorder.Click("Accept");
        Engine.Run(3);
        Assert.False(Shows("Skill Tree"));
        Assert.Equal(new[] { "Push", "Blind", "Pull" }, PlayerSkills.Get.Skills.Select(s => s.name));
    }

    [Fact]
    public void ASlottedSkillIsCastOnItsTargetPaysPowerThenCoolsDown()
    {
        EnemyScript jack = World.NewSkillGameWithJack();
        World.Learn("Blind", 1);
        // The frames let the player's targeting settle on Jack before the key is pressed.
        Engine.Run(100);
        Player player = Player.Get;
        Skill blind = PlayerSkills.Get.Skills[0];
        Assert.Same(jack.transform, player.TargetedObject);
        World.Key(KeyCode.Alpha1, 20);
        // The cast leaves 70 power, and the same figure stays below as the proof that the refused
        // second press charged nothing.
        Assert.Equal(70f, player.Mana);
        Assert.Equal(EnemyScript.State.Incapacitated, jack.state);
        Assert.False(blind.ready);

        // Pressed again while it cools down, it is refused.
        World.Key(KeyCode.Alpha1, 30);
        Assert.Equal(70f, player.Mana);
        Assert.True(Shows("COOLDOWN"));
        // 250 more frames are enough for Blind's cooldown to end and ready to be set again.
        Engine.Run(250);
        Assert.True(blind.ready);
    }

    [Fact]
    public void TwoSkillKeysInOneFrameCastOnlyTheFirst()
    {
        World.NewSkillGameWithJack();
        World.Learn("Blind", 1, "Push", 1);
        Engine.Run(100);
        Assert.Equal(new[] { "Blind", "Push" }, PlayerSkills.Get.Skills.Select(s => s.name));
        // Both keys go down before a single frame runs; only Blind is paid for and only Blind
        // starts cooling, while Push stays ready.
        Input.Press(KeyCode.Alpha1);
        Input.Press(KeyCode.Alpha2);
        Engine.Run(20);
        Assert.Equal(70f, Player.Get.Mana);
        Assert.False(PlayerSkills.Get.Skills[0].ready);
        Assert.True(PlayerSkills.Get.Skills[1].ready);
    }

    [Fact]
    public void DeclineRefundsThePointsAndShutsTheOpenedChildAgain()
    {
        World.NewSkillGame();
        World.Learn("Push", 1);
        // Points are read after Push has one level, so Decline must return exactly to this count.
        int points = SkillEditor.Get.SkillPoints;
        World.Key(KeyCode.C);
        World.ClickSkill("Push", 2);
        World.ClickSkill("Pull");
        Assert.Equal(1, World.TreeSkill("Pull").levels);
        GUIRecorder.Click("Decline");
        Engine.Run(3);
        Assert.Equal(points, SkillEditor.Get.SkillPoints);
        Assert.Equal(1, World.TreeSkill("Push").levels);
        Assert.False(World.TreeSkill("Pull").enabled);
        // Pull, bought and then declined, must also be absent from every slot.
        Assert.DoesNotContain(World.TreeSkill("Pull"), SkillEditor.Get.slots.Select(s => s.skill));
    }

    [Fact]
    public void ACastIsRefusedWithoutTargetOrPower()
    {
        World.NewSkillGame();
        World.Learn("Blind", 1);
        // NewSkillGame places no enemy, so nothing can be targeted.
        World.Key(KeyCode.Alpha1, 30);
        Assert.True(Shows("NEED A TARGET"));

        // The world is rebuilt with Jack, and Blind is learned again on the new player.
        EnemyScript jack = World.NewSkillGameWithJack();
        World.Learn("Blind", 1);
        Engine.Run(100);
        // 15 power is too little for Blind: the cast is refused, nothing is charged, Jack stays
        // Normal and the skill stays ready.
        Player.Get.Mana = 15;
        World.Key(KeyCode.Alpha1, 30);
        Assert.True(Shows("NOT ENOUGH POWER"));
        Assert.Equal(15f, Player.Get.Mana);
        Assert.Equal(EnemyScript.State.Normal, jack.state);
        Assert.True(PlayerSkills.Get.Skills[0].ready);
    }

    [Fact]
    public void AChannelledSkillDrainsPowerUntilDropped()
    {
        World.NewSkillGame();
        World.Learn("Invisibility", 2);
        Player player = Player.Get;
        World.Key(KeyCode.Alpha1, 20);
        Assert.True(player.invisible);
        Assert.Equal(90f, player.Mana);
        // Each second at level 2 costs 15 / 2.
        Engine.Run(60);
        // Power falls in steps of 7.5: 90 after the cast, 82.5 after 60 more frames, 75 after 110.
        Assert.Equal(82.5f, player.Mana);
        Engine.Run(50);
        Assert.Equal(75f, player.Mana);
        // X drops the channel; the 100 frames after it prove nothing more is drained.
        World.Key(KeyCode.X);
        Assert.False(PlayerSkills.Get.channeling);
        Assert.False(player.invisible);
        Engine.Run(100);
        Assert.Equal(75f, player.Mana);
    }

    [Fact]
    public void FireSoulRegeneratesPowerAndAKillAddsIt()
    {
        EnemyScript jack = World.NewSkillGameWithJack();
        Player player = Player.Get;
        player.Mana = 50;
        Engine.Run(200);
        // Without FireSoul, 200 frames bring no regeneration.
        Assert.Equal(50f, player.Mana);
        World.Learn("FireSoul", 2);
        // Two points a second per level, once the bar has settled.
        Engine.Run(400);
        // At level 2 each step adds 4, so from 50 the bar holds 50 + 4k; a remainder of 2 mod 4
        // and at least 58 mean two or more whole steps and no partial ones.
        Assert.True(player.Mana >= 58f && player.Mana % 4 == 2, "power " + player.Mana);
        player.Mana = 20;
        Engine.Run(60);
        // From 20: 20 + 40 for the kill + 2 levels × 10 = 80.
        jack.Die();
        Engine.Run(2);
        // 40 for the kill and 10 a FireSoul level.
        Assert.Equal(80f, player.Mana);
    }

    [Fact]
    public void AnAreaSkillReachesWhatLiesAroundThePlayer()
    {
        World.NewSkillGame();
        World.Learn("Cremation", 2);
        // The near limb lies about 2.2 from the player on the floor and the far one 6 away, so
        // Cremation at level 2 must reach the first and not the second.
        GameObject near = Limb("Arm", new Vector3(1, 0.2f, 2)), far = Limb("Leg", new Vector3(0, 0.2f, 6));
        World.Key(KeyCode.Alpha1, 20);
        Assert.False(near.activeSelf);
        Assert.True(far.activeSelf);
        // One limb burned gives 5 experience.
        Assert.Equal(5, PlayerSkills.Get.experience);
    }

    // A limb cut off a body, as the slicing leaves it.
    static GameObject Limb(string name, Vector3 pos)
    {
        // A bare body part: collider, rigidbody and SkillComponent, with no Item or enemy on it.
        GameObject limb = new GameObject(name);
        limb.transform.position = pos;
        limb.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        limb.AddComponent<Rigidbody>();
        limb.AddComponent<SkillComponent>();
        return limb;
    }

    [Theory]
    [InlineData("Push", 2)]
    [InlineData("Pull", 2)]
    [InlineData("Blind", 1)]
    [InlineData("Paralyze", 2)]
    [InlineData("Rage", 3)]
    [InlineData("Burn", 1)]
    [InlineData("HeatStroke", 3)]
    [InlineData("CardiacArrest", 3)]
    [InlineData("ChokePoison", 1)]
    public void EachEnemySkillReachesTheEnemyWithItsEffectAtItsLevel(string name, int level)
    {
        EnemyScript jack = World.NewSkillGameWithJack();
        // Bob stands beside Jack so that Rage has a second enemy to go for and Burn has a witness.
        EnemyScript bob = World.NewSkillEnemy("Bob", new Vector3(2, 0, 4));
        List<string> log = World.GuardLog();
        // Learns the skill with every parent it needs and returns the number key of the skill's
        // slot.
        KeyCode key = World.LearnWithParents(name, level);
        Engine.Run(100);
        World.Key(key, 20);
        // Chest velocity is read right after the cast, before the ragdoll slows it.
        Vector3 chest = jack.transform.Find("Hips/Spine/Chest").rigidbody.velocity;
        switch (name)
        {
            case "Push":
            case "Pull":
                // Thrown, away or towards the player, at 20 a level.
                Assert.True(jack.GetComponent<Ragdoll>().ragdolled);
                // Level 2 at 20 a level gives 40 along z: positive for Push, negative for Pull,
                // checked to zero decimal places.
                Assert.Equal(name == "Push" ? 40f : -40f, chest.z, 0);
                // It lands (a body hit sounds).
                Engine.Run(50);
                break;
            case "Blind":
                // Five seconds a level.
                Assert.Equal(EnemyScript.State.Incapacitated, jack.state);
                PieTimer timer = Object.FindObjectOfType<PieTimer>();
                Assert.Equal("BLINDED", timer.Text);
                // At level 1 Blind lasts five seconds, so 20 frames after the press its timer
                // still reads between 4.5 and 5.
                Assert.InRange(timer.Timer, 4.5f, 5f);
                Engine.Run(260);
                Assert.Equal(EnemyScript.State.Normal, jack.state);
                break;
            case "Paralyze":
                // A second a level.
                Engine.Run(80);
                Assert.Equal(0f, jack.animatr.speed);
                Engine.Run(20);
                Assert.Equal(1f, jack.animatr.speed);
                break;
            case "Rage":
                // Goes for the enemy within as many steps as its level.
                Engine.Run(200);
                Assert.Equal(EnemyScript.State.Distracted, bob.state);
                Assert.True(Vector3.Distance(jack.transform.position, bob.transform.position) < 1f);
                break;
            case "Burn":
                Assert.Equal(EnemyScript.State.Dead, jack.state);
                Assert.NotNull(jack.transform.Find("Hips").Find("Hips FIRE"));
                // Bob, beside him, sees the fire and runs from it.
                Engine.Run(40);
                // panicvalue of 1 marks that Bob has reacted to Jack's fire.
                Assert.Equal(1, bob.panicvalue);
                // He runs on the floor and lives.
                Engine.Run(40);
                Assert.Equal(0f, bob.transform.position.y, 1);
                Assert.NotEqual(EnemyScript.State.Dead, bob.state);
                break;
            case "HeatStroke":
            case "CardiacArrest":
                // Struck; whether it kills is the level's chance (see the test below).
                Assert.Equal(EnemyScript.State.Distracted, jack.state);
                break;
            case "ChokePoison":
                Engine.Run(40);
                Assert.Equal(EnemyScript.State.Incapacitated, jack.state);
                Assert.True(jack.animatr.GetCurrentAnimatorStateInfo(0).IsName("Choke"));
                break;
        }
        // No error or exception may have been logged by the handler or the effects that followed
        // it.
        Assert.DoesNotContain(log, l => l.StartsWith("Error") || l.StartsWith("Exception"));
    }

    [Theory]
    [InlineData("HeatStroke", 0.35f)]
    [InlineData("CardiacArrest", 0.5f)]
    public void HeatStrokeAndCardiacArrestKillMoreSurelyAtAHigherLevel(string name, float draw)
    {
        EnemyScript jack = World.NewSkillGameWithJack();
        // Bob stands 20 away so that nothing Jack's handler does can reach him.
        EnemyScript bob = World.NewSkillEnemy("Bob", new Vector3(20, 0, 4));
        Engine.Run(100);
        // The same chance at level 1 spares Jack and at level 3 kills Bob.
        int seed = 0;
        // Searches for the first seed whose first Random.value lies within 0.02 of draw.
        for (Random.seed = seed; System.Math.Abs(Random.value - draw) > 0.02f; Random.seed = ++seed) { }
        Random.seed = seed;
        // Both handlers run on the same seed, so both draw the same value; SendMessage calls the
        // method named by the skill on the enemy, passing the level.
        jack.SendMessage(name, 1);
        Random.seed = seed;
        bob.SendMessage(name, 3);
        Engine.Run(150);
        Assert.Equal(EnemyScript.State.Normal, jack.state);
        Assert.Equal(EnemyScript.State.Dead, bob.state);
    }

    [Fact]
    public void MindControlTakesABodyWalksAttacksAndEnds()
    {
        EnemyScript jack = World.NewSkillGameWithJack();
        // The knife sits at shelf height in front of the player, where the controlled body can
        // reach it.
        Item knife = Knife(new Vector3(0, 1.6f, 5.2f));
        World.Learn("Mindcontrol", 3, "ControlAttack", 1, "ControlPickup", 1);
        Engine.Run(100);
        Player player = Player.Get;
        // 120 frames cover the cast and the move of the camera onto Jack.
        World.Key(KeyCode.Alpha1, 120);
        Assert.True(player.MindContrlling);
        Assert.Same(jack, player.mindControlled);
        Assert.Equal(EnemyScript.State.Mindcontrol, jack.state);
        Assert.Same(jack.transform, Camera.main.transform.root.GetComponent<SmoothFollow>().target);

        // Looking down at the knife, the body picks it up and swings it, for power.
        Input.SetAxis("Mouse Y", 2f);
        Engine.Run(1);
        Input.SetAxis("Mouse Y", 0f);
        Engine.Run(5);
        // E picks up the item in view with the controlled body's hands, which ControlPickup
        // allows.
        World.Key(KeyCode.E, 60);
        Assert.Same(knife.transform, player.SelectedItem);
        Assert.Same(jack.transform, knife.transform.root);
        float power = player.Mana;
        // Each swing with ControlAttack costs 10 power.
        World.Key(KeyCode.Mouse0, 2);
        Assert.Equal(power - 10, player.Mana);
        Assert.True(jack.attacking);
        Engine.Run(8);
        Assert.True(jack.animatr.GetNextAnimatorStateInfo(0).IsName("Swing"));
        Engine.Run(100);

        // The player's keys walk the body; the player stays put.
        Vector3 start = player.transform.position;
        // W drives Jack forward along z while the player's own position must stay exactly where it
        // was.
        Input.Hold(KeyCode.W);
        Engine.Run(50);
        Input.Release(KeyCode.W);
        Engine.Run(2);
        Assert.True(jack.transform.position.z > 5.5f);
        Assert.Equal(start, player.transform.position);

        // Drop ends it.
        World.Key(KeyCode.X);
        Assert.False(player.MindContrlling);
        Assert.Equal(EnemyScript.State.Normal, jack.state);
        Assert.Same(player.transform, Camera.main.transform.root.GetComponent<SmoothFollow>().target);
    }

    [Fact]
    public void MindControlLeapsToAnotherBodyInView()
    {
        EnemyScript jack = World.NewSkillGameWithJack();
        // Bob stands 9 ahead, behind Jack, and the slight downward tilt afterwards brings him into
        // view.
        EnemyScript bob = World.NewSkillEnemy("Bob", new Vector3(0, 0, 9));
        World.Learn("Mindcontrol", 3, "ControlLeap", 1);
        Engine.Run(100);
        World.Key(KeyCode.Alpha1, 120);
        Assert.Same(jack, Player.Get.mindControlled);
        Input.SetAxis("Mouse Y", 0.5f);
        Engine.Run(1);
        Input.SetAxis("Mouse Y", 0f);
        Engine.Run(30);

        // Pressing Mindcontrol's key again while in control leaps to Bob, which ControlLeap
        // allows, and frees Jack.
        World.Key(KeyCode.Alpha1, 60);
        Assert.True(Player.Get.MindContrlling);
        Assert.Same(bob, Player.Get.mindControlled);
        Assert.Equal(EnemyScript.State.Mindcontrol, bob.state);
        Assert.Equal(EnemyScript.State.Normal, jack.state);
        Assert.Same(bob.transform, Camera.main.transform.root.GetComponent<SmoothFollow>().target);
    }

    [Fact]
    public void BlastImplodeHeatVisionAndTheMindControlPassivesAreCastFromTheTree()
    {
        // Blast and Implode, cast on an item, push and pull what lies around the player.
        World.NewSkillGame();
        // Every parent is listed so each child can be learned: Push at 3 opens Blast, and FireSoul
        // and Burn at 3 open HeatVision.
        World.Learn("Push", 3, "Blast", 3, "Implode", 1, "FireSoul", 3, "Burn", 3, "HeatVision", 1);
        World.NewItem("Crate", new Vector3(0, 1, 4), new Vector3(1, 2, 1));
        Item rock = World.NewItem("Rock", new Vector3(1, 0.2f, 1), Vector3.one * 0.2f);
        Engine.Run(100);
        // KeyOf picks each skill's key from where the learned list placed it.
        World.Key(KeyOf("Blast"), 20);
        Assert.True(Away(rock) > 2f);
        // The pause lets Blast cool down before it is used again.
        Engine.Run(300);
        // The rock is put about 0.85 from the player on the floor, so Implode must pull it closer
        // than 0.7.
        rock.transform.position = new Vector3(0.6f, 0.2f, 0.6f);
        World.Key(KeyOf("Implode"), 20);
        Assert.True(Away(rock) < 0.7f);
        // The player, standing, does not hold the rock beside him: Blast throws it again.
        Engine.Run(300);
        World.Key(KeyOf("Blast"), 20);
        Assert.True(Away(rock) > 2f);

        // Heat vision lasts while it is channelled.
        Engine.Run(100);
        World.Key(KeyOf("HeatVision"), 20);
        Assert.True(Player.Get.heatVision);
        World.Key(KeyCode.X);
        Assert.False(Player.Get.heatVision);

        // A controlled body may use an item with ControlUse and charge a throw with ControlThrow.
        World.NewSkillGameWithJack();
        // The Usable property is what lets the "USE [" prompt appear for the controlled body.
        Knife(new Vector3(0, 1.6f, 5.2f)).Properties.Add(new ItemProperty { type = Item.PropertyType.Usable });
        World.Learn("Mindcontrol", 3, "ControlPickup", 1, "ControlUse", 1, "ControlThrow", 1);
        Engine.Run(100);
        World.Key(KeyCode.Alpha1, 120);
        Input.SetAxis("Mouse Y", 2f);
        Engine.Run(1);
        Input.SetAxis("Mouse Y", 0f);
        Engine.Run(5);
        Assert.True(Shows("USE ["));
        World.Key(KeyCode.E, 60);
        // Holding the right button for 25 frames charges the throw to about half strength.
        Input.Hold(KeyCode.Mouse1);
        Engine.Run(25);
        Input.Release(KeyCode.Mouse1);
        Assert.InRange(Player.Get.GetComponent<ItemHandler>().throwStrength, 0.45f, 0.55f);
    }

    // How far an item lies from the player, on the floor's plane.
    static float Away(Item item)
    {
        // Height is ignored: only the x and z offsets count.
        Vector3 d = item.transform.position - Player.Get.transform.position;
        return new Vector2(d.x, d.z).magnitude;
    }

    static KeyCode KeyOf(string skill)
    {
        // The key is Alpha1 plus the skill's index in PlayerSkills.Skills; a skill missing from
        // the list gives index -1 and so KeyCode.Alpha0.
        return KeyCode.Alpha1 + PlayerSkills.Get.Skills.FindIndex(s => s.name == skill);
    }

    // A knife lying on a shelf.
    static Item Knife(Vector3 pos)
    {
        GameObject knife = new GameObject("Knife");
        knife.transform.position = pos;
        knife.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        knife.AddComponent<Rigidbody>();
        // A sharp knife that can be picked up (Pickup) and used to attack (OnAttack).
        Item item = knife.AddComponent<Item>();
        item.itemName = "Knife";
        item.type = Item.ItemType.Sharp;
        item.Properties.Add(new ItemProperty { type = Item.PropertyType.Pickup });
        item.Properties.Add(new ItemProperty { type = Item.PropertyType.OnAttack });
        return item;
    }

    [Fact]
    public void MindControlRefusesAStunnedBodyAndEndsWhenPowerRunsOut()
    {
        EnemyScript jack = World.NewSkillGameWithJack();
        World.Learn("Blind", 1, "Mindcontrol", 1);
        Engine.Run(100);
        // Blind leaves Jack Incapacitated, and in that state Mindcontrol is refused without
        // starting a channel.
        World.Key(KeyCode.Alpha1, 20);
        World.Key(KeyCode.Alpha2, 40);
        Assert.True(Shows("TOO HARD TO MINDCONTROL"));
        Assert.False(Player.Get.MindContrlling);
        Assert.False(PlayerSkills.Get.channeling);

        jack = World.NewSkillGameWithJack();
        World.Learn("Mindcontrol", 1);
        Engine.Run(100);
        World.Key(KeyCode.Alpha1, 120);
        Assert.True(Player.Get.MindContrlling);
        // Level 1 costs 15 every half second.
        Engine.Run(200);
        Assert.Equal(0f, Player.Get.Mana);
        Assert.False(Player.Get.MindContrlling);
        Assert.Equal(EnemyScript.State.Normal, jack.state);
    }

    /// <summary>
    /// Telekinesis (ObjectControl): the item hangs from a spring to a controller that rises above
    /// the player, then follows the keys: up, to the right and away from the camera.
    /// </summary>
    [Fact]
    public void ObjectControlLiftsTheItemAndTheKeysMoveIt()
    {
        World.NewSkillGame();
        // ObjectControl at level 3, with its parents learned first.
        KeyCode key = World.LearnWithParents("ObjectControl", 3);
        Engine.Run(100);
        Input.SetAxis("Mouse Y", 2);
        Engine.Run(1);
        Input.SetAxis("Mouse Y", 0);
        Transform cam = Camera.main.transform;
        // The box is placed 3 ahead along the camera's pitched-down view, so it is in view when
        // the key is pressed.
        Item box = World.Usable("Box", cam.position + cam.forward * 3, Item.PropertyType.Pickup);
        Engine.Run(10);
        Vector3 lying = box.transform.position;
        // The 180 frames let the spring draw the box up beyond 0.2 above where it lay.
        World.Key(key, 180);
        Vector3 held = box.transform.position;
        Assert.True(held.y > lying.y + 0.2f, "held at " + held);

        // The UpDown axis raises the controller, then D moves it right and W pushes it away, each
        // followed by 50 frames for the spring to catch up.
        Input.SetAxis("UpDown", 1);
        Engine.Run(50);
        Input.SetAxis("UpDown", 0);
        Engine.Run(50);
        Vector3 raised = box.transform.position;
        Assert.True(raised.y - held.y > 0.5f, "raised to " + raised);
        Input.Hold(KeyCode.D);
        Engine.Run(50);
        Input.Release(KeyCode.D);
        Engine.Run(50);
        Vector3 right = box.transform.position;
        Assert.True(right.x - raised.x > 0.5f, "moved right to " + right);
        Input.Hold(KeyCode.W);
        Engine.Run(50);
        Input.Release(KeyCode.W);
        Engine.Run(50);
        Vector3 away = box.transform.position;
        Assert.True(away.z - right.z > 1f, "pushed away to " + away);
    }
}
