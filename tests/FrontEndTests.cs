/*
 * Checks the menu shown before play: World.StartMenu starts it, then the tests click buttons, type
 * into fields and press keys, with Engine.Run advancing frames between steps. Results are read
 * from the recorded GUI controls, from MainGame.Get and from files under World.Data. Every test
 * begins with World.StartMenu(). The tests that later call it again with false expect the profiles
 * and options written by the earlier start to still be there, so that second start is what tests
 * persistence.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The front end before a game: start-up, profiles, the 3D menu, options, controls and
/// quit, through the Menu level as the start builds it, driven by clicks and keys.
/// </summary>
public class FrontEndTests
{
    [Fact]
    public void StartUpWritesTheConfigAndShowsTheProfileWindowAndVersion()
    {
        World.StartMenu();
        // No saved achievements yet is no error.
        Assert.Empty(World.Errors);
        Assert.True(File.Exists(Path.Combine(World.Data, "Config.xml")));
        Assert.True(File.Exists(Path.Combine(World.Data, "ProfileData.pro")));
        Assert.Equal(MainMenu.State.MENU, MainMenu.Get.state);
        // Counted rather than just found, so a missing or an extra control with this caption fails
        // the start-up check.
        Assert.Equal(3, GUIRecorder.Controls.Count(c => c.Caption == "New Profile"));
        Assert.NotNull(World.Control("Label", "Build Version: " + MainGame.Get.VersionNumber));
    }

    [Fact]
    public void ProfileNamesAreStrippedAtLeastThreeLongAndUnique()
    {
        World.StartMenu();
        World.Click("New Profile");
        GUIRecorder.Type(World.Control("TextField").Index, "B_o#");
        Engine.Run(2);
        Assert.Equal("Bo", World.Control("TextField").Value);
        // Two characters fall short of the three a name needs, so Accept stays disabled.
        Assert.False(World.Control("Button", "[Accept]").Enabled);
        GUIRecorder.Type(World.Control("TextField").Index, "Bobby-Brown-Jr");
        Engine.Run(2);
        // At most ten characters are typed; the illegal ones are then removed.
        Assert.Equal("BobbyBrow", World.Control("TextField").Value);
        Assert.True(World.Control("Button", "[Accept]").Enabled);
        World.Click("Accept", 100);

        World.Click("PROFILES");
        World.Click("New Profile");
        // The same nine letters again: a name an existing profile already has keeps Accept
        // disabled, even though it is long enough.
        GUIRecorder.Type(World.Control("TextField").Index, "BobbyBrow");
        Engine.Run(2);
        Assert.False(World.Control("Button", "[Accept]").Enabled);
    }

    [Fact]
    public void ProfilesAreCreatedDeletedAndKeptAcrossARestart()
    {
        World.StartMenu();
        World.NewProfile("Alice");
        Assert.Equal("Alice", MainGame.Get.SelectedProfile.name);
        // The 3D title shows the profile and a new profile can only play.
        Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text == "Alice");
        Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.name == "TEXT_PLAY");
        Assert.DoesNotContain(Object.FindObjectsOfType<TextMesh>(), t => t.name == "TEXT_CONTINUE");

        World.Click("PROFILES");
        // A name that begins another's.
        World.NewProfile("Ali");
        World.Click("PROFILES");
        // The delete button beside Ali, then Accept in the confirm window.
        GUIControl ali = World.Control("Button", "Ali");
        World.Click((ali.Index + 1).ToString());
        Assert.NotNull(World.Control("Label", "ARE YOU SURE?"));
        World.Click("Accept", 100);
        Assert.Null(World.Control("Button", "Ali"));
        // Ali is a prefix of Alice, so these two file checks catch a deletion that matches names
        // by prefix rather than as a whole.
        Assert.False(File.Exists(Path.Combine(World.Data, "Options_Ali.opt")));
        Assert.True(File.Exists(Path.Combine(World.Data, "Options_Alice.opt")));

        // The second start, with false, must still list Alice and not Ali, so both the creation
        // and the deletion have to outlast the restart.
        World.StartMenu(false);
        Assert.NotNull(World.Control("Button", "Alice"));
        Assert.Null(World.Control("Button", "Ali"));
    }

    [Fact]
    public void AcceptedOptionsAreWrittenAppliedAndRestoredAfterARestartWhileBackUndoes()
    {
        World.StartMenu();
        World.NewProfile("Dana");
        World.Click("OPTIONS");
        World.Click("SOUND");
        // Controls are picked by position: the first slider is music, the fourth is video volume
        // and the first toggle is subtitles, as the checks after the restart read them back.
        GUIControl music = GUIRecorder.Controls.First(c => c.Kind == "Slider");
        GUIRecorder.Set(music.Index, "0.25");
        GUIRecorder.Set(GUIRecorder.Controls.Where(c => c.Kind == "Slider").ElementAt(3).Index, "0.3");
        GUIRecorder.Set(GUIRecorder.Controls.First(c => c.Kind == "Toggle").Index, "off");
        Engine.Run(2);
        World.Click("Accept", 100);
        Assert.True(File.Exists(Path.Combine(World.Data, "Options_Dana.opt")));
        Assert.Equal(0.25f, MainGame.Get.SelectedProfile.options.a_musicvolume, 3);

        World.Click("OPTIONS");
        World.Click("SOUND");
        GUIRecorder.Set(GUIRecorder.Controls.First(c => c.Kind == "Slider").Index, "0.9");
        Engine.Run(2);
        // Declining after a change leaves the accepted 0.25 in place, so the 0.9 never reaches the
        // profile.
        World.Click("Decline", 100);
        Assert.Equal(0.25f, MainGame.Get.SelectedProfile.options.a_musicvolume, 3);

        World.StartMenu(false);
        // The three values read here were set before the first Accept, so they come from what that
        // Accept kept, not from the declined change.
        World.Click("Dana", 100);
        Assert.Equal(0.25f, MainGame.Get.SelectedProfile.options.a_musicvolume, 3);
        Assert.Equal(0.3f, MainGame.Get.SelectedProfile.options.a_videovolume, 3);
        Assert.False(MainGame.Get.SelectedProfile.options.a_subtitles);
    }

    [Fact]
    public void ARebindingFromTheControlsTabHoldsAfterARestart()
    {
        World.StartMenu();
        World.NewProfile("Erin");
        World.Click("OPTIONS");
        World.Click("CONTROLS");
        // The button recorded right after the Forward label is its binding; clicking it and then
        // pressing UpArrow rebinds Forward.
        World.Click((World.Control("Label", "Forward").Index + 1).ToString(), 2);
        Input.Press(KeyCode.UpArrow);
        Engine.Run(5);
        Assert.Equal("UP ARROW", GUIRecorder.Controls.First(c => c.Index == World.Control("Label", "Forward").Index + 1).Caption);
        World.Click("Accept", 100);

        World.StartMenu(false);
        World.Click("Erin", 100);
        // Held through the frame that is run, and released only after GetButton has been read.
        Input.Hold(KeyCode.UpArrow);
        Engine.Run(1);
        Assert.True(MainGame.Get.input.GetButton("Forward"));
        Input.Release(KeyCode.UpArrow);
    }

    [Fact]
    public void QuitOnTheMenuEndsTheProgram()
    {
        World.StartMenu();
        World.NewProfile("Finn");
        World.Click("QUIT", 1);
        Assert.True(Engine.QuitRequested);
    }
}
