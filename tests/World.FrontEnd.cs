using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The program's levels as the start registers and builds them, and a person's clicks.
/// </summary>
public static partial class World
{
    public static string Data;

    // Starts the program's Menu level on the data folder and lets the logo and intro pass.
    public static void StartMenu(bool fresh = true)
    {
        // Also clears World.Errors.
        Reset();
        Data = Path.Combine(Path.GetTempPath(), "front-end-tests");
        if (fresh && Directory.Exists(Data)) Directory.Delete(Data, true);
        Directory.CreateDirectory(Data);
        Engine.DataPath = Data;
        NewRun();
        Program.RegisterLevels();
        Engine.LoadLevelNow(0);
        Engine.Run(400);
    }

    public static void Click(string caption, int frames = 100)
    {
        Assert.True(GUIRecorder.Click(caption) || Program.Click3D(caption), "nothing to click: " + caption);
        Engine.Run(frames);
    }

    public static GUIControl Control(string kind, string caption = null)
    {
        return GUIRecorder.Controls.FirstOrDefault(c => c.Kind == kind && (caption == null || c.Caption == caption));
    }

    public static void NewProfile(string name)
    {
        Click("New Profile");
        Assert.True(GUIRecorder.Type(Control("TextField").Index, name));
        Engine.Run(2);
        Click("Accept", 100);
    }
}
