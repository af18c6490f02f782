/*
 * Drives the whole game from its start menu with simulated clicks, key presses and frame runs,
 * then asserts on menu state, time scale, cursor, save files, profile data and the loaded level.
 * The private helpers chain the usual steps. NewGame makes a profile and plays. Pause presses
 * Escape. OpenDebugMenu and SaveAs expect the pause menu to be open already. Save files are
 * checked under World.Data by a name built from the test's own profile. Tests that call
 * StartMenu(false) after saving expect that profile and its saves to still be there for CONTINUE.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game from the start: a new game, the pause menu, saving and loading, stats,
/// credits, the debug menu, leaving a level and game over, through the levels as the start builds
/// them and a person's clicks and keys.
/// </summary>
public class FlowTests
{
    // A new profile plays: the loading screen passes and level 1 begins.
    static void NewGame(string name)
    {
        // The second argument of Click is how long to run after the click. Here 400 lets the level
        // load finish, while the first test passes 60 to catch the loading screen.
        World.StartMenu();
        World.NewProfile(name);
        World.Click("PLAY", 400);
    }

    /// <summary>
    /// The same Escape press both opens and closes the pause menu, so two calls in a row return to
    /// play.
    /// </summary>
    static void Pause()
    {
        Input.Press(KeyCode.Escape);
        Engine.Run(100);
    }

    // From the pause menu, as started with "debug" on the command line.
    static void OpenDebugMenu()
    {
        // The DEBUG button is absent unless this flag is set, as the debug-menu test asserts
        // first. Two frames let the next pause-menu draw include it.
        MainGame.Get.DebugBuild = true;
        Engine.Run(2);
        World.Click("DEBUG");
    }

    static void SaveAs(string name)
    {
        // Leaves the typed name in the new-save field without confirming. Callers can then check
        // whether [Accept] is enabled and click Accept or Decline themselves. The field is found
        // by its index in the recorded GUI.
        World.Click("SAVE");
        World.Click("New Save");
        GUIRecorder.Type(World.Control("TextField").Index, name);
        Engine.Run(2);
    }

    [Fact]
    public void PlayOnANewProfileShowsTheLoadingScreenThenLevelOneWithTheHud()
    {
        World.StartMenu();
        World.NewProfile("Gabe");
        World.Click("PLAY", 60);
        Assert.NotNull(World.Control("Label", "LOADING.."));
        // Any recorded caption that is one of the main menu's tips is accepted, not one particular
        // tip.
        Assert.Contains(GUIRecorder.Controls, c => MainMenu.Get.Tips.Contains(c.Caption));
        Engine.Run(400);
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(MainMenu.State.GAME, MainMenu.Get.state);
        Assert.NotNull(Player.Get);
        Assert.True(HUD.Check());
    }

    [Fact]
    public void EscapePausesWithTimeStoppedAndContinueOrEscapeResumes()
    {
        NewGame("Hana");
        // In play the cursor is locked and hidden; the pause menu must show it.
        Assert.True(Screen.lockCursor);
        Assert.False(Screen.showCursor);
        Pause();
        Assert.Equal(MainMenu.State.MENU, MainMenu.Get.state);
        Assert.True(Screen.showCursor);
        foreach (string b in new[] { "CONTINUE", "SAVE", "LOAD", "OPTIONS", "PROFILES", "STATS", "CREDITS", "QUIT" })
            Assert.NotNull(World.Control("Button", b));
        // A time scale just above zero is tolerated while paused, but CONTINUE must restore
        // exactly 1.
        Assert.True(Time.timeScale < 0.001f);
        World.Click("CONTINUE");
        Assert.Equal(MainMenu.State.GAME, MainMenu.Get.state);
        Assert.Equal(1f, Time.timeScale);
        Pause();
        Pause();
        Assert.Equal(MainMenu.State.GAME, MainMenu.Get.state);
        // Accept in the load window with no save listed loads nothing.
        Pause();
        World.Click("LOAD");
        World.Click("Accept");
        Assert.Empty(World.Errors);
        Assert.Equal(MainMenu.State.MENU, MainMenu.Get.state);
    }

    [Fact]
    public void ASaveIsWrittenUnderItsNameAndBecomesTheLastSaveWhileReservedNamesAreRefused()
    {
        NewGame("Ivan");
        Pause();
        // The empty name, Start and the quick and auto save names must each leave [Accept]
        // disabled. Decline closes the window before the next try.
        foreach (string refused in new[] { "", "Start", "quicksave", "autosave" })
        {
            SaveAs(refused);
            Assert.False(World.Control("Button", "[Accept]").Enabled);
            World.Click("Decline");
        }
        SaveAs("mine");
        World.Click("Accept");
        // The file is named profile_save_level.sav, while LastSave keeps only save_level without
        // the profile part.
        Assert.True(File.Exists(Path.Combine(World.Data, "Ivan_mine_Tutorial.sav")));
        Assert.Equal("mine_Tutorial", MainGame.Get.SelectedProfile.data.LastSave);
        // A name already used for a save is refused like a reserved one.
        SaveAs("mine");
        Assert.False(World.Control("Button", "[Accept]").Enabled);
    }

    [Fact]
    public void QuicksaveAndQuickloadWithTheSaveAndLoadKeysRestoreThePlayer()
    {
        NewGame("Jade");
        Vector3 saved = Player.Get.transform.position;
        // F5 writes the reserved quicksave. F9 reloads it, which needs a level load, so the player
        // moved by (3, 0, 4) must end up within 0.01 of the saved spot.
        Input.Press(KeyCode.F5);
        Engine.Run(5);
        Assert.True(File.Exists(Path.Combine(World.Data, "Jade_quicksave_Tutorial.sav")));
        Player.Get.transform.position = saved + new Vector3(3, 0, 4);
        Input.Press(KeyCode.F9);
        Engine.Run(400);
        Assert.True(Vector3.Distance(saved, Player.Get.transform.position) < 0.01f);
        Assert.Equal(MainMenu.State.GAME, MainMenu.Get.state);
    }

    [Fact]
    public void LoadListsSavesNewestFirstAndContinueLoadsTheLastSaveAfterARestart()
    {
        NewGame("Kira");
        Pause();
        SaveAs("first");
        World.Click("Accept");
        // Backdating the first file by five minutes keeps the two saves' write times apart, so
        // newest-first order must list second before first.
        File.SetLastWriteTime(Path.Combine(World.Data, "Kira_first_Tutorial.sav"), System.DateTime.Now.AddMinutes(-5));
        World.Click("Decline");
        SaveAs("second");
        World.Click("Accept");
        World.Click("Decline");
        World.Click("LOAD");
        // Each save in the load window is a toggle whose caption starts with the save name; the
        // first space-separated word keeps just that name.
        string[] listed = GUIRecorder.Controls.Where(c => c.Kind == "Toggle").Select(c => c.Caption.Split(' ')[0]).ToArray();
        Assert.Equal(new[] { "second", "first" }, listed);

        // Returning to the start menu keeps the profile. Its CONTINUE must load LastSave, here the
        // second save in Tutorial.
        World.StartMenu(false);
        World.Click("Kira");
        World.Click("CONTINUE", 400);
        Assert.Equal("Tutorial", Application.loadedLevelName);
        Assert.Equal(MainMenu.State.GAME, MainMenu.Get.state);
    }

    [Fact]
    public void StatsShowTheProfileTotalsAndTheShippedAchievementsAndCreditsTheShippedRows()
    {
        NewGame("Liam");
        Pause();
        World.Click("STATS");
        Assert.NotNull(World.Control("Label", "Murder count:"));
        // The achievements list opens from the stats page, and Decline closes it before CREDITS is
        // reached.
        World.Click("ACHIEVEMENTS");
        Assert.Contains(GUIRecorder.Controls, c => c.Caption.Contains("Headhunter"));
        World.Click("Decline");
        World.Click("CREDITS");
        Assert.NotNull(World.Control("Label", "Special Thanks"));
        Assert.NotNull(World.Control("Label", "Our players"));
    }

    [Fact]
    public void TheDebugMenuFinishesTheLevelIntoTheNextOneAndAddsSkillpoints()
    {
        NewGame("Mona");
        Pause();
        Assert.Null(World.Control("Button", "DEBUG"));
        OpenDebugMenu();
        // Read after the debug menu opens, so the +1 is measured against the current count.
        int points = SkillEditor.Get.SkillPoints;
        World.Click("Add Skillpoints");
        Assert.Equal(points + 1, SkillEditor.Get.SkillPoints);
        // Finish Level brings up the level-complete screen. Its CONTINUE loads the next level and
        // writes that level's start save, named with the short form C1L1.
        World.Click("Finish Level");
        Assert.NotNull(World.Control("Label", "LEVEL COMPLETE!"));
        World.Click("CONTINUE", 400);
        Assert.Equal("Chapter01_Level01", Application.loadedLevelName);
        Assert.True(File.Exists(Path.Combine(World.Data, "Mona_start_C1L1.sav")));
        Assert.Equal(MainMenu.State.GAME, MainMenu.Get.state);
        // The skill point added in the first level came along through the "start" save.
        Assert.Equal(points + 1, SkillEditor.Get.SkillPoints);
    }

    [Fact]
    public void ASkillSlottedInTheTutorialCastsThereInTheNextLevelAndAfterARestartContinue()
    {
        NewGame("Pia");
        Pause();
        OpenDebugMenu();
        // Two points are added and one is spent on Invisibility, which is why exactly one is left
        // after the restart.
        World.Click("Add Skillpoints");
        World.Click("Add Skillpoints");
        // Closing the pause menu lets C reach the game. C opens the skill screen, where
        // Invisibility is picked and accepted into the first slot.
        Pause();
        World.Key(KeyCode.C);
        World.ClickSkill("Invisibility");
        World.Click("Accept", 3);
        CastsInvisibility();

        Pause();
        OpenDebugMenu();
        World.Click("Finish Level");
        World.Click("CONTINUE", 400);
        Assert.Equal("Chapter01_Level01", Application.loadedLevelName);
        CastsInvisibility();

        // Restart keeping the profile. CONTINUE loads the start save of the next level, which must
        // carry the slotted skill, its single level and the spare point.
        World.StartMenu(false);
        World.Click("Pia");
        World.Click("CONTINUE", 400);
        Assert.Equal("Chapter01_Level01", Application.loadedLevelName);
        Assert.Equal(1, SkillEditor.Get.SkillPoints);
        Assert.Equal(1, World.TreeSkill("Invisibility").levels);
        CastsInvisibility();
    }

    // The first slot holds Invisibility and its key casts it.
    static void CastsInvisibility()
    {
        // Assert.Same requires the slot to hold the skill tree's own skill object, not just one
        // with the same name.
        Assert.Same(World.TreeSkill("Invisibility"), SkillEditor.Get.slots[0].skill);
        Assert.False(Player.Get.invisible);
        // Alpha1 is the key of slot 0; 20 frames pass before invisibility is checked.
        World.Key(KeyCode.Alpha1, 20);
        Assert.True(Player.Get.invisible);
    }

    [Fact]
    public void TheDebugMenuClearsTheKeptStats()
    {
        NewGame("Olga");
        // Setting a stat writes Achievements.ach at once. Clear Achievements must delete that
        // file, and after a restart the stat must read 0.
        Achievements.Get.SetStat("ACH_CROSS", 5, 1);
        Assert.True(File.Exists(Path.Combine(World.Data, "Achievements.ach")));
        Pause();
        OpenDebugMenu();
        World.Click("Clear Achievements");
        Assert.False(File.Exists(Path.Combine(World.Data, "Achievements.ach")));

        World.StartMenu(false);
        Assert.Equal(0f, Achievements.Get.GetStat("ACH_CROSS"));
    }

    [Fact]
    public void GameOverReloadsTheLastSave()
    {
        NewGame("Nora");
        Vector3 start = Player.Get.transform.position;
        // The quicksave gives game over a last save to reload. After the death, GAME OVER shows
        // within 100 frames. After 600 more, the player must be back at the saved spot with the
        // game-over flag cleared.
        Input.Press(KeyCode.F5);
        Engine.Run(5);
        Player.Get.transform.position = start + Vector3.forward * 5;
        Player.Get.Die();
        Engine.Run(100);
        Assert.Contains(GUIRecorder.Controls, c => c.Caption == "GAME OVER");
        Engine.Run(600);
        Assert.True(Vector3.Distance(start, Player.Get.transform.position) < 0.01f);
        Assert.False(Player.Get.GetGameOver);
    }

    [Fact]
    public void LevelNamesMapToTheirShortSaveFormAndBack()
    {
        World.StartMenu();
        SaveManager saves = MainGame.Get.saves;
        // ParsedLevelName shortens ChapterNN_LevelNN to CxLy. GetLevelName reverses this from a
        // save name ending in the short form, and returns Tutorial unchanged.
        Assert.Equal("C1L2", saves.ParsedLevelName("Chapter01_Level02"));
        Assert.Equal("Chapter01_Level02", saves.GetLevelName("mine_C1L2"));
        Assert.Equal("Tutorial", saves.GetLevelName("Tutorial"));
    }

    [Fact]
    public void TheHudShowsOnlyInAPlayedLevelWhileEnabledAndNotHidden()
    {
        World.StartMenu();
        World.NewProfile("Otto");
        // No level is played yet, so the HUD check fails even though the profile exists.
        Assert.False(HUD.Check());
        World.Click("PLAY", 400);
        Assert.True(HUD.Check());
        // Hidden alone turns the check off, and clearing it turns it back on.
        HUD.Get.Hidden = true;
        Assert.False(HUD.Check());
        HUD.Get.Hidden = false;
        // The pause menu turns the HUD off.
        Pause();
        Assert.False(HUD.Check());
    }
}
