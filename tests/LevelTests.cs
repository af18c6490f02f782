/*
 * Builds small levels in code and checks the game's level scripts against them. The World.Play
 * callback creates the missions, triggers, enemies and other objects before the level runs. Each
 * test then plays frames and simulated input and asserts on game state, recorded GUI captions and
 * files under Engine.DataPath. World.Reset clears state at the start of each test. Engine.Reset
 * followed by World.Play is a fresh start that must read back what the earlier run saved. Being in
 * the Engine collection, these tests do not run in parallel with others in that collection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The level's own flow: missions, level end, triggers, tutorial, achievements,
/// cutscenes, music, map, the boss and the rest of the level's scripts, each run through the
/// game's code on objects built as a level holds them.
/// </summary>
[Collection("Engine")]
public class LevelTests
{
    static string Norm(string caption)
    {
        // Null becomes empty, and every run of whitespace becomes one space before trimming. For
        // example, "[COMPLETE]\n  ONE DONE " compares equal to "[COMPLETE] ONE DONE".
        return System.Text.RegularExpressions.Regex.Replace(caption ?? "", @"\s+", " ").Trim();
    }

    static bool Shows(string caption)
    {
        return GUIRecorder.Controls.Any(c => Norm(c.Caption) == caption);
    }

    /// <summary>The caption of the control drawn right after the one with this caption.</summary>
    static string After(string caption)
    {
        // Index is the drawing order of the recorded controls. First throws, failing the test,
        // when the caption is absent or nothing is drawn after it. The caption returned is not
        // normalised.
        int at = GUIRecorder.Controls.First(c => Norm(c.Caption) == caption).Index;
        return GUIRecorder.Controls.First(c => c.Index == at + 1).Caption;
    }

    static void Click(string caption)
    {
        // GUIRecorder.Click reports whether a control with that caption was drawn; the message
        // names the missing caption.
        Assert.True(GUIRecorder.Click(caption), caption + " not on screen");
        Engine.Run(2);
    }

    /// <summary>Three missions, the third waiting on the first two, each with a narration.</summary>
    static MissionLog ThreeMissions()
    {
        // The extra arguments make Three wait on missions 1 and 2 (1-based), so it stays inactive
        // until both are done.
        Mission three = World.NewMission("Three", 1, 2);
        MissionLog log = World.Missions(World.NewMission("One"), World.NewMission("Two"), three);
        // The narration texts are what the NARRATIONS page is later checked for.
        foreach (Mission m in log.Missions) m.narration = "The story of " + m.name;
        return log;
    }

    [Fact]
    public void CompletingAnObjectiveOpensTheNextSavesAndFillsTheLog()
    {
        World.Reset();
        MainGame main = World.Play("Chapter01_Level01", () => ThreeMissions());
        MissionLog log = MissionLog.Get;
        Engine.Run(50);

        // Completing One must show its caption within 5 frames and leave Three inactive with a
        // hidden map marker. Within 100 more frames, an autosave for C1L1 must exist under the
        // default profile name New Profile.
        Assert.True(log.MissionDone(1));
        Engine.Run(5);
        Assert.True(Shows("[COMPLETE] ONE DONE"));
        Assert.False(log.Missions[2].active);
        Assert.False(log.Missions[2].mapTarget.gameObject.activeSelf);
        Engine.Run(100);
        Assert.True(File.Exists(Path.Combine(Engine.DataPath, "New Profile_autosave_C1L1.sav")));

        // The second prerequisite done, Three opens and its marker appears.
        Assert.True(log.MissionDone(2));
        Assert.True(log.Missions[2].active);
        Assert.True(log.Missions[2].mapTarget.gameObject.activeSelf);
        // The narrations play one after the other.
        Engine.Run(1000);
        Assert.False(log.narrationRunning);

        // Q opens the log, which lists only active missions: the finished One is absent and Three
        // is shown.
        Input.Press(KeyCode.Q);
        Engine.Run(2);
        Assert.True(log.missionLogEnabled);
        Assert.True(Shows("CURRENTLY ACTIVE MISSIONS"));
        Assert.True(Shows("THREE"));
        Assert.False(Shows("ONE"));
        Click("NARRATIONS");
        Assert.True(Shows("The story of One"));
        Assert.True(Shows("The story of Two"));
        // From the tutorial, a mission's button shows that mission again.
        log.Missions[2].largeDescription = "Three in full";
        Click("TUTORIAL");
        Click("THREE");
        Assert.True(Shows("Three in full"));
        Click("CONTINUE");
        Assert.False(log.missionLogEnabled);
    }

    [Fact]
    public void TheLastMissionShowsTheScoreAndLoadsTheNextLevel()
    {
        World.Reset();
        MainGame main = World.Play("Chapter01_Level01", () => ThreeMissions());
        MissionLog log = MissionLog.Get;
        Engine.Run(50);
        // One secret and one suspicion logged before the end feed the score checked below.
        main.logger.LogSecret();
        main.logger.LogSuspect();
        // -1 completes the mission itself rather than a sub-mission. Completing the last one sets
        // chapterComplete and brings up the end screen.
        log.MissionDone(1, -1, true);
        log.MissionDone(2, -1, true);
        log.MissionDone(3);
        Engine.Run(10);

        Assert.True(log.chapterComplete);
        Assert.True(Shows("LEVEL COMPLETE!"));
        Assert.True(Shows("SECRETS:"));
        // 100 for the secret, 100 for no lifeline used, less one suspicion and a quarter a second.
        Assert.True(Shows("199"));
        Assert.True(Shows("SARGATANAS"));
        Assert.Equal(1, main.SelectedProfile.data.totalSecrets);
        // The level's play time is added to the profile's total, so more than a second must have
        // been counted.
        float time = main.SelectedProfile.data.totalTimeInSeconds;
        Assert.True(time > 1f);
        Assert.Equal(1f, Achievements.Get.achievementlist.Find(a => a.name == "ACH_LEVEL01").val);

        // CONTINUE loads the next level and points LastSave at its start save in short form.
        Click("CONTINUE");
        Engine.Run(300);
        Assert.Equal("Chapter01_Level02", Application.loadedLevelName);
        Assert.Equal(MainMenu.State.GAME, MainMenu.Get.state);
        Assert.Equal("start_C1L2", main.SelectedProfile.data.LastSave);
    }

    [Fact]
    public void TriggerZonesActWhenThePlayerWalksIn()
    {
        World.Reset();
        MainGame main = World.Play("Chapter01_Level01", () =>
        {
            ThreeMissions();
            // int01 picks the mission to complete, 0-based here, unlike MissionDone's numbering.
            World.NewTrigger("Done", Trigger.TriggerType.CompleteMission, new Vector3(10, 0, 0)).int01 = 0;
            World.NewTrigger("Restricted", Trigger.TriggerType.DetectionArea, new Vector3(20, 0, 0));
            World.NewTrigger("Heal", Trigger.TriggerType.AddHealth, new Vector3(30, 0, 0));
            World.NewTrigger("Mana", Trigger.TriggerType.AddMana, new Vector3(40, 0, 0));
            World.NewEnemy("Jack", new Vector3(0, 0, 30));
            // A one-waypoint loop. The Route trigger must hand it to each enemy in targets, so the
            // enemy's patrol becomes the container's own list, as Assert.Same checks.
            WaypointContainer loop = new GameObject("Loop").AddComponent<WaypointContainer>();
            GameObject point = new GameObject("Loop_WP");
            point.transform.position = new Vector3(10, 0, 30);
            loop.Waypoints.Add(point.AddComponent<Waypoint>());
            Trigger route = World.NewTrigger("Route", Trigger.TriggerType.ChangeWaypointloop, new Vector3(50, 0, 0));
            route.targets.Add(GameObject.Find("Jack").transform);
            route.wpcontainers.Add(loop);
            // A ChangeLevel trigger takes the level to load from message.
            World.NewTrigger("Exit", Trigger.TriggerType.ChangeLevel, new Vector3(60, 0, 0)).message = "Chapter01_Level03";
        });
        Engine.Run(150);
        Player player = Player.Get;

        Trigger done = GameObject.Find("Done").GetComponent<Trigger>();
        // World.Enter stands for the player walking in. A CompleteMission zone is single-use:
        // marked used and deactivated.
        World.Enter(done);
        Assert.True(MissionLog.Get.Missions[0].done);
        Assert.True(done.GetUsed);
        Assert.False(done.gameObject.activeSelf);

        Trigger restricted = GameObject.Find("Restricted").GetComponent<Trigger>();
        World.Enter(restricted);
        // A detection area flashes the player's detection but stays usable.
        Assert.True(player.Detectionflashtimer > 0);
        Assert.False(restricted.GetUsed);

        // The two pickups must raise health from 40 to 100 and mana from 10 to 50.
        player.SetHealth(40);
        player.Mana = 10;
        World.Enter(GameObject.Find("Heal").GetComponent<Trigger>());
        World.Enter(GameObject.Find("Mana").GetComponent<Trigger>());
        Assert.Equal(100f, player.Health);
        Assert.Equal(50f, player.Mana);

        World.Enter(GameObject.Find("Route").GetComponent<Trigger>());
        EnemyScript jack = GameObject.Find("Jack").GetComponent<EnemyScript>();
        Assert.Same(GameObject.Find("Loop").GetComponent<WaypointContainer>().Waypoints, jack.Patrolling);
        Engine.Run(100);
        // After 100 frames the enemy heads for the loop's only point and has moved along x.
        Assert.Equal(new Vector3(10, 0, 30), jack.GetComponent<NavMeshAgent>().destination);
        Assert.True(jack.transform.position.x > 1f);

        World.Enter(GameObject.Find("Exit").GetComponent<Trigger>());
        Engine.Run(2);
        Assert.Equal("Chapter01_Level03", Application.loadedLevelName);
    }

    /// <summary>The tutorial level: the guide with its groups of items, and a donut to pick up.</summary>
    static void TutorialLevel()
    {
        GameObject go = new GameObject("NewTutorial");
        NewTutorial tutorial = go.AddComponent<NewTutorial>();
        // A single devil voice clip loaded from Resources.
        tutorial.DevilVoices = new List<AudioClip> { (AudioClip)Resources.Load("Devil", typeof(AudioClip)) };
        GameObject combine = new GameObject("Combine");
        combine.transform.parent = go.transform;
        // The test looks the donut up by the name Donuts. Its collider, rigidbody and Pickup
        // property let PickUp take it in the Pickup step.
        GameObject donut = new GameObject("Donuts");
        donut.transform.parent = combine.transform;
        donut.transform.position = new Vector3(0, 0.5f, 1);
        donut.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        donut.AddComponent<Rigidbody>();
        donut.AddComponent<Item>().Properties.Add(new ItemProperty { type = Item.PropertyType.Pickup });
        new GameObject("Skills").transform.parent = go.transform;
    }

    static void Press(KeyCode key, int frames = 3)
    {
        Input.Press(key);
        Engine.Run(frames);
    }

    [Fact]
    public void TheTutorialAdvancesWithThePlayerKeepsItsProgressAndLeadsToTheFirstChapter()
    {
        World.Reset();
        MainGame main = World.Play("Tutorial", TutorialLevel);
        Engine.Run(20);
        NewTutorial tutorial = Object.FindObjectOfType<NewTutorial>();
        Assert.Equal(NewTutorial.NewTutorialState.Begin, tutorial.state);
        Assert.True(Shows("WELCOME TO THE TUTORIAL AT ANY POINT IN THE GAME YOU CAN PRESS [Q] TO RECHECK THE INFORMATION GIVEN HERE"));

        // Two Space presses move from Begin to the Pickup step, where the donut must be active.
        Press(KeyCode.Space);
        Press(KeyCode.Space);
        Assert.Equal(NewTutorial.NewTutorialState.Pickup, tutorial.state);
        Assert.True(GameObject.Find("Donuts").activeInHierarchy);
        Item donut = GameObject.Find("Donuts").GetComponent<Item>();
        // The pick-up must advance to Holster within 60 frames and store that step in the
        // profile's tutorialprogress.
        donut.PickUp(Player.Get.transform);
        Engine.Run(60);
        Assert.Equal(NewTutorial.NewTutorialState.Holster, tutorial.state);
        Assert.Equal((int)NewTutorial.NewTutorialState.Holster, main.SelectedProfile.options.tutorialprogress);
        // Each step was written to the mission log's tutorial page.
        Assert.Contains(MissionLog.Get.manual, m => m.StartsWith("Pickup-POINT AND PRESS [E]"));

        // Enter skips a step at a time; the Electrocution step, played, goes on with Space.
        for (int i = 0; i < 40 && tutorial.state != NewTutorial.NewTutorialState.Electrocution; i++) Press(KeyCode.Return);
        Press(KeyCode.Space);
        Assert.Equal(NewTutorial.NewTutorialState.Health, tutorial.state);
        for (int i = 0; i < 40 && tutorial.state != NewTutorial.NewTutorialState.Exit; i++) Press(KeyCode.Return);
        Assert.Equal(NewTutorial.NewTutorialState.Exit, tutorial.state);
        // Space on the Exit step must load the first chapter's first level within 300 frames.
        Press(KeyCode.Space);
        Engine.Run(300);
        Assert.Equal("Chapter01_Level01", Application.loadedLevelName);

        // On the next start the tutorial resumes where the profile left it.
        Engine.Reset();
        // Only tutorialprogress carries over, so the tutorial must start straight at Exit.
        World.Play("Tutorial", TutorialLevel);
        Engine.Run(5);
        Assert.Equal(NewTutorial.NewTutorialState.Exit, Object.FindObjectOfType<NewTutorial>().state);
    }

    [Fact]
    public void AStatCountsOncePerSourceIsKeptOverARestartAndUnlocksItsAchievement()
    {
        World.Reset();
        System.Action level = () =>
        {
            // An altar that turns the crosses in its reach, five points each, every second.
            SendMessageToObjects altar = new GameObject("Altar").AddComponent<SendMessageToObjects>();
            altar.transform.position = new Vector3(50, 0, 50);
            // A layer mask with one bit, for the Default layer.
            altar.layer = 1 << LayerMask.NameToLayer("Default");
            altar.size = 5;
            altar.Message = "Turn";
            altar.achievement = "ACH_CROSS";
            altar.achtype = 2;
            altar.achvalue = 5;
            for (int i = 0; i < 2; i++)
            {
                GameObject cross = new GameObject("Cross" + i);
                // Both crosses stand 3 units from the altar, inside its size of 5. After 300
                // frames the stat must be 10, five per cross. Each cross counts once however often
                // the altar fires.
                cross.transform.position = new Vector3(50 + i, 0, 53);
                cross.AddComponent<BoxCollider>();
            }
        };
        World.Play("Chapter01_Level01", level);
        Engine.Run(300);
        Assert.Equal(10f, Achievements.Get.GetStat("ACH_CROSS"));
        Assert.True(File.Exists(Path.Combine(Engine.DataPath, "Achievements.ach")));

        // The next start reads the stats back, and the pause menu's achievements show it done.
        Engine.Reset();
        // A different level on the fresh start must still read 10.
        World.Play("Chapter01_Level02");
        Engine.Run(100);
        Assert.Equal(10f, Achievements.Get.GetStat("ACH_CROSS"));
        Press(KeyCode.Escape, 60);
        Click("STATS");
        Engine.Run(60);
        Click("ACHIEVEMENTS");
        // After gives the caption drawn just after the achievement name, its percentage: Crosses
        // full, Headhunter untouched.
        Assert.Equal("100%", After("Crosses"));
        Assert.Equal("0%", After("Headhunter"));
    }

    [Fact]
    public void CutscenesPlayWithSubtitlesCanBeSkippedAndPlayOncePerSave()
    {
        World.Reset();
        // A start movie for the level, with subtitle lines of number|text. The test expects the
        // first line within 20 frames and the second after 100 more.
        World.NewMovie("Chapter01_Level01_start", 10, "1|They took my name.\n60|And now I take theirs.\n");
        MainGame main = World.Play("Chapter01_Level01", () =>
        {
            World.Missions(World.NewMission("One"));
            GameObject cam = new GameObject("CutCam");
            cam.AddComponent<Camera>().enabled = false;
            CutCam cut = cam.AddComponent<CutCam>();
            cut.enableTime = 5;
            cut.gamespeed = 0.5f;
            // Entering this zone sends EnableObject to the cutscene camera's object; gamespeed 0.5
            // is the time scale expected while it runs.
            Trigger zone = World.NewTrigger("CutZone", Trigger.TriggerType.SendMessage, new Vector3(0, 0, 10));
            zone.target = cam.transform;
            zone.message = "EnableObject";
        });
        CutsceneHandler movie = CutsceneHandler.Get;
        Engine.Run(20);
        Assert.True(movie.cutsceneIsPlaying);
        Assert.True(main.CutsceneRunning);
        // The movie stops time, and its subtitles are drawn upper-cased.
        Assert.True(Time.timeScale < 0.001f);
        Assert.True(Shows("THEY TOOK MY NAME."));
        Engine.Run(100);
        Assert.True(Shows("AND NOW I TAKE THEIRS."));
        // Escape skips the movie and restores normal time.
        Press(KeyCode.Escape);
        Assert.False(movie.cutsceneIsPlaying);
        Assert.False(main.CutsceneRunning);
        Assert.Equal(1f, Time.timeScale);

        // The cutscene camera of the level: the player walks into its zone.
        Engine.Run(100);
        World.Enter(GameObject.Find("CutZone").GetComponent<Trigger>());
        Engine.Run(5);
        GameObject cutCam = GameObject.Find("CutCam");
        Assert.True(cutCam.camera.enabled);
        Assert.False(HUD.Get.HudEnabled);
        Assert.True(main.CutsceneRunning);
        Assert.Equal(0.5f, Time.timeScale);
        Press(KeyCode.Escape);
        // Escape ends the camera cut: its object is deactivated, the HUD returns and no menu is
        // left on MenuStack.
        Assert.False(cutCam.activeSelf);
        Assert.True(HUD.Get.HudEnabled);
        Assert.Empty(main.MenuStack);
        // Its slow motion ends with it.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);

        // Saved and loaded again, the level does not replay its start movie.
        Press(KeyCode.F5, 10);
        Assert.Contains("Chapter01_Level01_Start", main.saves.Cutscenes);
        int played = World.Log.Count(l => l == "Movie loaded");
        Press(KeyCode.F9, 300);
        Assert.Equal(MainMenu.State.GAME, MainMenu.Get.state);
        Assert.Equal(played, World.Log.Count(l => l == "Movie loaded"));
        Assert.False(CutsceneHandler.Get.cutsceneIsPlaying);
    }

    [Fact]
    public void TheAreaChoosesTheSongEventMusicTakesOverAndTheVolumeFollowsTheOptions()
    {
        World.Reset();
        MainGame main = World.Play("Chapter01_Level01", () =>
        {
            World.Missions(World.NewMission("One"));
            GameObject street = new GameObject("Street");
            street.AddComponent<BoxCollider>().isTrigger = true;
            // The test expects the player inside this area from the start, so its song plays.
            street.AddComponent<MusicArea>().clipname = "b1s_street.wav";
            WaypointContainer madness = new GameObject("Madness").AddComponent<WaypointContainer>();
            GameObject point = new GameObject("Madness_WP");
            point.transform.position = new Vector3(0, 0, 30);
            madness.Waypoints.Add(point.AddComponent<Waypoint>());
            World.NewEnemy("Jack", new Vector3(0, 0, 20)).madnessContainer = madness;
        });
        MusicManager music = MusicManager.Get;
        MusicArea area = GameObject.Find("Street").GetComponent<MusicArea>();
        // Set before any frame runs, so the first song starts at 0.4.
        main.SelectedProfile.options.a_musicvolume = 0.4f;
        Engine.Run(100);
        Assert.Same(area, music.lastArea);
        Assert.Equal("b1s_street.wav", music.lastSong);
        Assert.Equal(0.4f, music.tmpSource.volume);
        Assert.True(music.tmpSource.isPlaying);

        // An enemy driven mad brings the detection music in.
        AudioSource areaSource = music.tmpSource;
        GameObject.Find("Jack").GetComponent<EnemyScript>().SetPanicValue(5);
        Engine.Run(1);
        Assert.Equal("b1s_detection", music.lastSong);
        Assert.NotSame(areaSource, music.tmpSource);
        Assert.True(music.tmpSource.isPlaying);
        // Standing in the area, its song comes back when the area fires again.
        Engine.Run(600);
        Assert.Equal("b1s_street.wav", music.lastSong);
        // Compared to two decimal places only.
        Assert.Equal(0.4f, music.tmpSource.volume, 2);

        // A murder stops the music for the kill jingle; the area's song then returns.
        Player.Get.Murder(Player.Get.transform.position);
        Engine.Run(1);
        // == rather than Assert.Null, because Unity's overloaded == also counts a destroyed source
        // as null.
        Assert.True(music.tmpSource == null);
        Engine.Run(600);
        Assert.Equal("b1s_street.wav", music.lastSong);
        Assert.True(music.tmpSource.isPlaying);

        // A next area with the same song keeps it playing; the one after, with its own song, changes it.
        World.Enter(World.NewMusicArea("Alley", "b1s_street.wav", new Vector3(0, 0, 40)));
        Engine.Run(10);
        Assert.Equal("Alley", music.lastArea.name);
        World.Enter(World.NewMusicArea("Harbor", "b1s_harbor.wav", new Vector3(0, 0, 80)));
        Engine.Run(10);
        Assert.Equal("b1s_harbor.wav", music.lastSong);
    }

    [Fact]
    public void TheMapOpensPansZoomsAndShowsTheMissionMarkers()
    {
        World.Reset();
        MainGame main = World.Play("Chapter01_Level01", () =>
        {
            Mission one = World.NewMission("One");
            World.Missions(one).Missions[0].mapTarget.position = new Vector3(20, 0, 0);
            GameObject map = new GameObject("MapCamera");
            map.AddComponent<Camera>().orthographic = true;
            map.AddComponent<Map>().MapTexture = new Texture2D(1, 1);
            GameObject mini = new GameObject("MiniMapCamera");
            mini.transform.parent = Player.Get.transform;
            mini.AddComponent<Camera>();
            mini.AddComponent<MiniMap>();
        });
        Map mapView = Object.FindObjectOfType<Map>();
        Transform marker = MissionLog.Get.Missions[0].mapTarget;
        Engine.Run(20);
        // Closed, the marker sits beside the player, pointing at the goal.
        Assert.Equal(4f, Vector3.Distance(marker.position, Player.Get.transform.position), 3);
        Assert.Equal(4f, marker.position.x, 1);
        Assert.Equal(9f, GameObject.Find("MiniMapCamera").camera.orthographicSize);

        // M opens the map: its camera turns on, the HUD turns off, and the marker moves to the
        // real goal with its text 2 above.
        Press(KeyCode.M);
        Assert.True(mapView.mapOpen);
        Assert.True(main.MapOpen);
        Assert.True(mapView.camera.enabled);
        Assert.False(HUD.Get.HudEnabled);
        Assert.Equal(new Vector3(20, 0, 0), marker.position);
        Assert.Equal(new Vector3(20, 2, 0), marker.GetComponent<MapTarget>().MapText.transform.position);

        // Dragging with the middle button pans, the wheel zooms.
        Vector3 before = mapView.transform.position;
        // Button 2 held for 20 frames with Mouse X at 1 must shift the map camera more than 10
        // toward negative x.
        Input.HoldMouse(2);
        Input.SetAxis("Mouse X", 1);
        Engine.Run(20);
        Input.ReleaseMouse(2);
        Input.SetAxis("Mouse X", 0);
        Assert.True(mapView.transform.position.x < before.x - 10);
        // One frame of scroll, then 200 frames to settle before the size is checked.
        Input.SetAxis("Mouse ScrollWheel", -0.25f);
        Engine.Run(1);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Engine.Run(200);
        Assert.Equal(25f, mapView.camera.orthographicSize, 1);

        Press(KeyCode.M);
        Assert.False(main.MapOpen);
        Assert.False(mapView.camera.enabled);
        Assert.True(HUD.Get.HudEnabled);
        Assert.Equal(4f, marker.position.x, 1);
    }

    [Fact]
    public void TheBossFightRunsToDeathAndMissionCompleteAndSurvivesSaveAndLoad()
    {
        World.Reset();
        MainGame main = World.Play("Chapter01_Level04", () =>
        {
            World.Missions(World.NewMission("Defeat Isaac"), World.NewMission("Escape"));
            World.NewBoss(new Vector3(0, 0, 15), 1);
            // The arena zone sends its message to the boss object; until then the boss must wait.
            Trigger arena = World.NewTrigger("Arena", Trigger.TriggerType.SendMessage, new Vector3(0, 0, 5));
            arena.target = GameObject.Find("Isaac").transform;
            arena.message = "StartIsac";
        });
        BossScript boss = Object.FindObjectOfType<BossScript>();
        Engine.Run(100);
        Assert.Equal(BossScript.MyState.WAITING, boss.mystate);
        World.Enter(GameObject.Find("Arena").GetComponent<Trigger>());
        Assert.Equal(BossScript.MyState.SHOOT, boss.mystate);
        Engine.Run(300);
        // After 300 frames the boss waits to jump and the music has changed. After 1200 more it
        // fights at about (0, 0, 10).
        Assert.Equal(BossScript.MyState.WAITFORJUMP, boss.mystate);
        Assert.Equal("b1s_TakingThehit", MusicManager.Get.lastSong);
        Engine.Run(1200);
        Assert.Equal(BossScript.MyState.FIGHTING, boss.mystate);
        Assert.True(Vector3.Distance(boss.transform.position, new Vector3(0, 0, 10)) < 0.5f);

        // Saved mid-fight and loaded again, the boss is back in the fight where it stood.
        Press(KeyCode.F5, 10);
        // Moved away after the quicksave, so the reload must put it back.
        boss.transform.position = new Vector3(30, 0, 30);
        Press(KeyCode.F9, 300);
        boss = Object.FindObjectOfType<BossScript>();
        Assert.Equal(BossScript.MyState.FIGHTING, boss.mystate);
        Assert.True(Vector3.Distance(boss.transform.position, new Vector3(0, 0, 10)) < 0.5f);

        // Salt thrown at it hurts through the shield here, 20 a hit at most every three seconds
        // (slowed down after each); the hit after the fifth kills.
        int throws = 0;
        // Capped at 20 throws, each followed by 160 frames so the next hit falls outside the
        // slowed-down wait.
        for (; throws < 20 && boss.mystate != BossScript.MyState.DEAD; throws++)
        {
            World.Hit(boss, "SaltCan", new Vector3(0, -5, 0));
            Engine.Run(160);
        }
        // Fewer than six throws would mean hits came too fast or hurt too much.
        Assert.True(throws >= 6);
        Assert.Equal(BossScript.MyState.DEAD, boss.mystate);
        Assert.True(boss.GetComponent<Ragdoll>().ragdolled);
        // 400 frames after death the first mission is done and the boss deactivated.
        Engine.Run(400);
        Assert.True(MissionLog.Get.Missions[0].done);
        Assert.False(boss.gameObject.activeSelf);
        Press(KeyCode.F5, 10);
        Press(KeyCode.F9, 300);
        // FindObjectsOfTypeAll also returns inactive objects, which FindObjectOfType skips. Single
        // also checks that the reload left exactly one boss.
        Assert.False(Resources.FindObjectsOfTypeAll<BossScript>().Single().gameObject.activeSelf);
    }

    [Fact]
    public void WeatherTrafficExplosivesBobbleheadsAndAnimatedObjectsDoTheirPartInTheLevel()
    {
        World.Reset();
        MainGame main = World.Play("Chapter01_Level03", () =>
        {
            World.Missions(World.NewMission("One"));
            Weather weather = new GameObject("Weather").AddComponent<Weather>();
            weather.o_rain = (Resources.Load("Rain") as GameObject).transform;
            weather.o_lightning = (Resources.Load("Lightning") as GameObject).transform;
            // Adds a light only when the prefab lacks one, so the lightning's light exists for the
            // intensity check.
            if (!weather.o_lightning.light) weather.o_lightning.gameObject.AddComponent<Light>();
            weather.Sound_Thunder = new[] { (AudioClip)Resources.Load("Thunder", typeof(AudioClip)) };
            GameObject taxi = Resources.Load("Taxi") as GameObject;
            // Gives the taxi a collider and a kinematic rigidbody if it has no collider.
            if (!taxi.collider) { taxi.AddComponent<BoxCollider>(); taxi.AddComponent<Rigidbody>().isKinematic = true; }
            CarSpawner road = new GameObject("Road").AddComponent<CarSpawner>();
            road.cars.Add(taxi);
            // Cars run along x -40 from z -200 to 200, through the spot where the first enemy
            // stands. They spawn with no interval or jitter.
            road.Origin = new Vector3(-40, 0, -200);
            road.Destination = new Vector3(-40, 0, 200);
            road.MaxSpeed = 0.5f;
            road.SpawnInterval = 0;
            road.SpawnYitter = 0;
            World.NewEnemy("Jack", new Vector3(-40, 0, 0));
            // Bob's prefab has the mesh it shows burned.
            GameObject burned = new GameObject("BobBurned");
            burned.AddComponent<SkinnedMeshRenderer>();
            burned.SetActive(false);
            World.NewEnemy("Bob", new Vector3(40, 0, 0)).heatVisionMesh = burned;
            GameObject bomb = new GameObject("Bomb");
            bomb.transform.position = new Vector3(10, 0, 10);
            bomb.AddComponent<ExplodeTimer>().timer = 4;
            // Worth 50 experience. The test expects it counted as a secret and that experience
            // granted within the first 20 frames.
            new GameObject("Bobblehead").AddComponent<BobbleHead>().xpAmount = 50;
            GameObject gate = new GameObject("Gate");
            gate.transform.position = new Vector3(0, 0, 20);
            Animation swing = gate.AddComponent<Animation>();
            // A 2-long clip named Open that does not play on start; AnimationSave keeps its
            // direction across save and load.
            swing.clip = new AnimationClip { name = "Open", length = 2 };
            swing.playAutomatically = false;
            gate.AddComponent<AnimationSave>();
        });
        Engine.Run(20);
        // The storm follows the player with its rain and lightning.
        Weather storm = Weather.Get ?? Object.FindObjectOfType<Weather>();
        Assert.Equal(Weather.WeatherType.STORM, storm.weathertype);
        Assert.Same(storm.transform, storm.lightning.parent);
        Assert.True(storm.lightning.light.intensity < 1f);
        Player.Get.transform.position = new Vector3(5, 0, 5);
        Engine.Run(5);
        Assert.Equal(5f, storm.transform.position.x, 1);

        // The bobblehead's secret counts in the level's and the profile's statistics.
        Assert.Equal(1, main.SelectedProfile.data.totalSecrets);
        Assert.Equal(50, Player.Get.pSkills.experience);

        // A taxi at speed runs Jack over.
        CarHandler car = Object.FindObjectOfType<CarHandler>();
        Engine.Run(60);
        // After 60 frames the taxi must be going at least 5.
        Assert.True(car.GetVelocity() >= 5f);
        EnemyScript jack = GameObject.Find("Jack").GetComponent<EnemyScript>();
        // Stepped one frame at a time, at most 600, until the enemy ragdolls.
        for (int i = 0; i < 600 && !jack.GetComponent<Ragdoll>().ragdolled; i++) Engine.Frame();
        Assert.True(jack.GetComponent<Ragdoll>().ragdolled);
        Assert.Equal(1f, Achievements.Get.achievementlist.Find(a => a.name == "ACH_SEECAR").val);

        // An explosion beside Bob kills him; the timed bomb goes off.
        GameObject blast = new GameObject("Blast");
        blast.transform.position = new Vector3(41, 0, 0);
        blast.AddComponent<ExplosionEffect>();
        Engine.Run(300);
        Assert.True(GameObject.Find("Bob").GetComponent<Ragdoll>().ragdolled);
        Assert.Null(GameObject.Find("Bomb"));

        // The gate opened, saved and loaded, is open again: used, it swings back shut.
        AnimationSave gate = GameObject.Find("Gate").GetComponent<AnimationSave>();
        // Played once and given 150 frames, the gate is open when quicksaved. After the reload,
        // clipFwd is false, so the next Play runs the clip backwards at speed -1.
        gate.Play();
        Engine.Run(150);
        Press(KeyCode.F5, 10);
        Press(KeyCode.F9, 300);
        gate = GameObject.Find("Gate").GetComponent<AnimationSave>();
        Assert.False(gate.clipFwd);
        gate.Play();
        Assert.Equal(-1f, gate.animation["Open"].speed);
        Assert.True(gate.animation.IsPlaying("Open"));
    }

    [Fact]
    public void MissionsOpenOnlyWhenAllTheyNeedIsDoneAndSubMissionsCompleteTheirMission()
    {
        World.Reset();
        World.Play("Chapter01_Level01", () =>
        {
            MissionLog log = ThreeMissions();
            // Mission Two gets two sub-missions, both active, which must each be done before Two
            // counts as done.
            log.Missions[1].subMissions.Add(new Mission { name = "Two-a", active = true });
            log.Missions[1].subMissions.Add(new Mission { name = "Two-b", active = true });
        });
        MissionLog missions = MissionLog.Get;
        Engine.Run(20);
        // Numbers are 1-based; out of range, or a mission not yet open, completes nothing.
        Assert.False(missions.MissionDone(0));
        Assert.False(missions.MissionDone(4));
        Assert.False(missions.MissionDone(3));
        // The second number picks a sub-mission, 1-based. The first one done leaves mission 2
        // open.
        Assert.True(missions.MissionDone(2, 1, true));
        Assert.False(missions.Missions[1].done);
        Assert.True(missions.MissionDone(1, -1, true));
        Assert.False(missions.Missions[2].active);
        // The last sub-mission completes Two, and with One already done Three opens.
        Assert.True(missions.MissionDone(2, 2, true));
        Assert.True(missions.Missions[1].done);
        Assert.True(missions.Missions[2].active);
        // A mission already done cannot be completed again.
        Assert.False(missions.MissionDone(2, -1, true));
    }

    [Fact]
    public void UnknownStatsAreIgnoredAndALevelsKillsCountOnce()
    {
        World.Reset();
        World.Play("Chapter01_Level01");
        Achievements ach = Achievements.Get;
        // An unknown stat is not stored: it reads 0 and logs a MISSING ACH line instead.
        ach.SetStat("ACH_NOSUCHSTAT", 1, 13);
        Assert.Equal(0f, ach.GetStat("ACH_NOSUCHSTAT"));
        Assert.Contains("MISSING ACH ACH_NOSUCHSTAT", World.Log);
        // Every kill in one level is one source: the level.
        World.NewEnemy("Jack", new Vector3(0, 0, 10));
        World.NewEnemy("Bob", new Vector3(5, 0, 10));
        Engine.Run(5);
        // Two kills, each logged, must raise ACH_KILLS by just 1 for the level.
        foreach (string name in new[] { "Jack", "Bob" })
        {
            GameObject.Find(name).GetComponent<EnemyScript>().DieRagdoll();
            Engine.Run(5);
            MainGame.Get.logger.LogDeath();
        }
        Assert.Equal(1f, ach.GetStat("ACH_KILLS"));
    }

    [Fact]
    public void TheLevelTitleFollowsTheScoreThresholds()
    {
        World.Reset();
        MainGame main = World.Play("Chapter01_Level01", () => ThreeMissions());
        Engine.Run(20);
        MissionLog log = MissionLog.Get;
        // The end screen is opened by hand. Each LoadData below replaces the logger's counts, and
        // one frame redraws the title.
        log.ToggleEndScreen();
        Engine.Run(2);
        // Ten lifelines used cancel their bonus; each death is 10, each secret 100.
        var table = new[] { new { deaths = 9, secrets = 0, title = "SUBORDINATE" }, new { deaths = 10, secrets = 0, title = "SARGATANAS" },
            new { deaths = 0, secrets = 2, title = "AGALIAREPT" }, new { deaths = 0, secrets = 4, title = "SATANACHIA" },
            new { deaths = 0, secrets = 5, title = "LUCIFUGE ROFOCALE" }, new { deaths = 0, secrets = 6, title = "ASTAROTH" },
            new { deaths = 0, secrets = 7, title = "BEELZEBUB" }, new { deaths = 0, secrets = 8, title = "SATAN" } };
        foreach (var row in table)
        {
            main.logger.LoadData(new LevelLoggerData { lifelinesUsed = 10, deaths = row.deaths, secrets = row.secrets });
            Engine.Run(1);
            Assert.Equal(row.title, After("TITLE:"));
        }
    }

    [Fact]
    public void SaveIDsComeFromThePositionAndStayApartForObjectsInOnePlace()
    {
        World.Reset();
        MainGame main = World.Play("Chapter01_Level01", () =>
        {
            ThreeMissions();
            // Three objects share the spot (10, 0, 0).
            World.NewTrigger("Heal", Trigger.TriggerType.AddHealth, new Vector3(10, 0, 0));
            World.NewTrigger("Mana", Trigger.TriggerType.AddMana, new Vector3(10, 0, 0));
            GameObject lamp = new GameObject("Lamp");
            lamp.transform.position = new Vector3(10, 0, 0);
            lamp.AddComponent<BoxCollider>();
            lamp.AddComponent<Rigidbody>();
            lamp.AddComponent<Item>().Properties.Add(new ItemProperty { type = Item.PropertyType.Pickup });
        });
        Engine.Run(150);
        Trigger heal = GameObject.Find("Heal").GetComponent<Trigger>();
        Trigger mana = GameObject.Find("Mana").GetComponent<Trigger>();
        // (10+500) * 500 * 500, one of the two stepped up by one.
        Assert.Equal(new[] { 127500000, 127500001 }, new[] { heal.ID, mana.ID }.OrderBy(i => i));
        // The item also gets the base ID. The test only needs the two triggers apart, with no
        // AllocateID error logged.
        Assert.Equal(127500000, GameObject.Find("Lamp").GetComponent<Item>().GetID);
        Assert.DoesNotContain(World.Errors, e => e.Contains("AllocateID"));

        Player.Get.SetHealth(50);
        // Full of mana, the player walks into both zones and uses the health one only.
        Player.Get.Mana = 100;
        World.Enter(heal);
        // After quicksave and load, the used health zone must stay gone while the unused mana zone
        // is active again. This shows each trigger's state came back under its own ID.
        Press(KeyCode.F5, 10);
        Press(KeyCode.F9, 300);
        Assert.False(GameObject.Find("Heal") != null);
        Assert.True(GameObject.Find("Mana").activeSelf);
    }
}
