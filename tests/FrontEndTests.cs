using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The front end before a game (issue 6): start-up, profiles, the 3D menu, options, controls and
/// quit, through the Menu level as the start builds it, driven by clicks and keys.
/// </summary>
public class FrontEndTests
{
    static string data;

    // Starts the program's Menu level on the data folder and lets the logo and intro pass.
    static void Start(bool fresh = true)
    {
        Engine.Reset();
        Engine.EchoLog = false;
        data = Path.Combine(Path.GetTempPath(), "front-end-tests");
        if (fresh && Directory.Exists(data)) Directory.Delete(data, true);
        Directory.CreateDirectory(data);
        Engine.DataPath = data;
        Program.RegisterLevels();
        Engine.LoadLevelNow(0);
        Engine.Run(400);
    }

    static void Click(string caption, int frames = 60)
    {
        Assert.True(GUIRecorder.Click(caption) || Program.Click3D(caption), "nothing to click: " + caption);
        Engine.Run(frames);
    }

    static GUIControl Control(string kind, string caption = null)
    {
        return GUIRecorder.Controls.FirstOrDefault(c => c.Kind == kind && (caption == null || c.Caption == caption));
    }

    static void NewProfile(string name)
    {
        Click("New Profile");
        Assert.True(GUIRecorder.Type(Control("TextField").Index, name));
        Engine.Run(2);
        Click("Accept", 100);
    }

    [Fact]
    public void StartUpWritesTheConfigAndShowsTheProfileWindowAndVersion()
    {
        Start();
        Assert.True(File.Exists(Path.Combine(data, "Config.xml")));
        Assert.True(File.Exists(Path.Combine(data, "ProfileData.pro")));
        Assert.Equal(MainMenu.State.MENU, MainMenu.Get.state);
        Assert.Equal(3, GUIRecorder.Controls.Count(c => c.Caption == "New Profile"));
        Assert.NotNull(Control("Label", "Build Version: " + MainGame.Get.VersionNumber));
    }

    [Fact]
    public void ProfileNamesAreStrippedAtLeastThreeLongAndUnique()
    {
        Start();
        Click("New Profile");
        GUIRecorder.Type(Control("TextField").Index, "B_o#");
        Engine.Run(2);
        Assert.Equal("Bo", Control("TextField").Value);
        Assert.False(Control("Button", "[Accept]").Enabled);
        GUIRecorder.Type(Control("TextField").Index, "Bobby-Brown-Jr");
        Engine.Run(2);
        // At most ten characters are typed; the illegal ones are then removed.
        Assert.Equal("BobbyBrow", Control("TextField").Value);
        Assert.True(Control("Button", "[Accept]").Enabled);
        Click("Accept", 100);

        Click("PROFILES");
        Click("New Profile");
        GUIRecorder.Type(Control("TextField").Index, "BobbyBrow");
        Engine.Run(2);
        Assert.False(Control("Button", "[Accept]").Enabled);
    }

    [Fact]
    public void ProfilesAreCreatedDeletedAndKeptAcrossARestart()
    {
        Start();
        NewProfile("Alice");
        Assert.Equal("Alice", MainGame.Get.SelectedProfile.name);
        // The 3D title shows the profile and a new profile can only play.
        Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text == "Alice");
        Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.name == "TEXT_PLAY");
        Assert.DoesNotContain(Object.FindObjectsOfType<TextMesh>(), t => t.name == "TEXT_CONTINUE");

        Click("PROFILES");
        NewProfile("Carol");
        Click("PROFILES");
        // The delete button beside Carol, then Accept in the confirm window.
        GUIControl carol = Control("Button", "Carol");
        Click((carol.Index + 1).ToString());
        Assert.NotNull(Control("Label", "ARE YOU SURE?"));
        Click("Accept", 100);
        Assert.Null(Control("Button", "Carol"));

        Start(false);
        Assert.NotNull(Control("Button", "Alice"));
        Assert.Null(Control("Button", "Carol"));
    }

    [Fact]
    public void AcceptedOptionsAreWrittenAppliedAndRestoredAfterARestartWhileBackUndoes()
    {
        Start();
        NewProfile("Dana");
        Click("OPTIONS");
        Click("SOUND");
        GUIControl music = GUIRecorder.Controls.First(c => c.Kind == "Slider");
        GUIRecorder.Set(music.Index, "0.25");
        Engine.Run(2);
        Click("Accept", 100);
        Assert.True(File.Exists(Path.Combine(data, "Options_Dana.opt")));
        Assert.Equal(0.25f, MainGame.Get.SelectedProfile.options.a_musicvolume, 3);

        Click("OPTIONS");
        Click("SOUND");
        GUIRecorder.Set(GUIRecorder.Controls.First(c => c.Kind == "Slider").Index, "0.9");
        Engine.Run(2);
        Click("Decline", 100);
        Assert.Equal(0.25f, MainGame.Get.SelectedProfile.options.a_musicvolume, 3);

        Start(false);
        Click("Dana", 100);
        Assert.Equal(0.25f, MainGame.Get.SelectedProfile.options.a_musicvolume, 3);
    }

    [Fact]
    public void ARebindingFromTheControlsTabHoldsAfterARestart()
    {
        Start();
        NewProfile("Erin");
        Click("OPTIONS");
        Click("CONTROLS");
        Click((Control("Label", "Forward").Index + 1).ToString(), 2);
        Input.Press(KeyCode.UpArrow);
        Engine.Run(5);
        Assert.Equal("UP ARROW", GUIRecorder.Controls.First(c => c.Index == Control("Label", "Forward").Index + 1).Caption);
        Click("Accept", 100);

        Start(false);
        Click("Erin", 100);
        Input.Hold(KeyCode.UpArrow);
        Engine.Run(1);
        Assert.True(MainGame.Get.input.GetButton("Forward"));
        Input.Release(KeyCode.UpArrow);
    }

    [Fact]
    public void QuitOnTheMenuEndsTheProgram()
    {
        Start();
        NewProfile("Finn");
        Click("QUIT", 1);
        Assert.True(Engine.QuitRequested);
    }
}
