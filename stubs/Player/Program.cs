// Stands in for Unity's player: loads a scene by name and runs its scripts frame by frame.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// dotnet run --project stubs/Player -- "Title Screen" [frames]
/// Without a number of frames it runs until the scene has asked for another scene and that one
/// has run a frame, or 600 frames; Application.Quit ends it at once. The game's data goes to the
/// folder named by the PLAYER_DATA variable, else ~/.local/share/player.
/// </summary>
public static class Player
{
    const int DefaultFrames = 600;

    static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "Title Screen";
        int frames = args.Length > 1 ? int.Parse(args[1]) : DefaultFrames;
        bool untilNextScene = args.Length < 2;

        string dataRoot = Environment.GetEnvironmentVariable("PLAYER_DATA");
        if (string.IsNullOrEmpty(dataRoot))
            dataRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "player");

        Setup(FindResources(), dataRoot);
        if (!Host.Scenes.ContainsKey(scene))
        {
            Console.Error.WriteLine("Player: no scene \"" + scene + "\"; the scenes are: " + string.Join(", ", Host.Scenes.Keys));
            return 2;
        }

        Load(scene);
        int ran = 0;
        bool changed = false;
        while (ran < frames && !Host.QuitRequested)
        {
            string before = Host.ActiveScene;
            Frame();
            ran++;
            if (changed && untilNextScene) break;
            if (Host.ActiveScene != before) changed = true;
        }

        Console.WriteLine("Player: " + ran + " frames, scene \"" + Host.ActiveScene + "\"" + (Host.QuitRequested ? ", quit" : "") + ", " + Host.Errors.Count + " errors");
        return Host.Errors.Count > 0 ? 1 : 0;
    }

    /// <summary>
    /// Clears the engine, names the scenes and sets the folders: the Resources folder, and under
    /// dataRoot the persistent data folder and the user's home, whose Documents folder holds the
    /// game's custom content (Util.getCustomContentPath).
    /// </summary>
    public static void Setup(string resourcesPath, string dataRoot)
    {
        Host.Reset();
        Scenes.Register();
        Host.ResourcesPath = resourcesPath;
        Host.PersistentDataPath = Path.Combine(dataRoot, "data", "Player");
        string home = Path.Combine(dataRoot, "home");
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
    }

    /// <summary>Loads a scene, then makes the game's data folder (see MakeDataFolder).</summary>
    public static void Load(string scene)
    {
        Host.LoadScene(scene);
        MakeDataFolder();
    }

    /// <summary>Runs a frame; a scene that it loads may have named the data folder.</summary>
    public static void Frame()
    {
        Host.Frame();
        MakeDataFolder();
    }

    // Unity's persistentDataPath ends in the product's name, which is the name the game gives
    // itself, so the folder that Util.setAppDataPath makes of it (the last folder swapped for the
    // game's name) is persistentDataPath itself and exists. Here it is made once the game has
    // named it.
    static void MakeDataFolder()
    {
        string path = Util.getAppDataPath();
        if (!string.IsNullOrEmpty(path)) Directory.CreateDirectory(path);
    }

    /// <summary>The repo's Resources folder: beside Assembly-CSharp.csproj, above the working folder, the Player or (built elsewhere, --artifacts-path) its source.</summary>
    public static string FindResources()
    {
        foreach (string start in new string[] { Environment.CurrentDirectory, AppContext.BaseDirectory, SourceFolder() })
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj")))
                    return Path.Combine(dir.FullName, "Resources");
        return Path.Combine(Environment.CurrentDirectory, "Resources");
    }

    static string SourceFolder([CallerFilePath] string sourceFile = "")
    {
        return Path.GetDirectoryName(sourceFile);
    }
}
