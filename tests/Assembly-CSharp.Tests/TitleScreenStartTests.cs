using System;
using System.IO;
using UnityEngine;
using Xunit;

// "Title Screen" loaded as the Player loads it (stubs/Player: its scene table, the repo's
// Resources/, a temp data folder). TitleScreenScript.Start loads the settings, palettes and saved
// games; the intro ends in introOver, whose last step switches the menus to "Main Menu". Settings
// kept as the options screen keeps them (SaveLoad.saveGameSettings) are found by the next start.
public class TitleScreenStartTests
{
    const string MainMenuReached = "   ...currMenu: Main Menu";   // GamepadMenuNavigator.switchToMenu's log

    [Fact]
    public void StartReachesTheMainMenuAndFindsTheSavedSettings()
    {
        string root = Path.Combine(Path.GetTempPath(), "title-start-" + Guid.NewGuid().ToString("N"));
        string home = Environment.GetEnvironmentVariable("HOME");
        try
        {
            Start(root);
            Assert.Empty(Host.Errors);
            Assert.Contains(MainMenuReached, Logger.consoleLog);
            Assert.Contains("ERROR: gameSettings does not exist at location " + Util.getAppDataPath() + "/GameSettings.telepath!", Logger.consoleLog);

            SoundManager.player.setGlobalMusicVolume(0.25f);
            Util.battlefieldGridOn = true;
            SaveLoad.saveGameSettings();

            // the next start, as a new process has it: no sound player yet, the default grid
            SoundManager.player = null;
            SteamManager.manager = null;
            Util.battlefieldGridOn = false;
            Start(root);
            Assert.Empty(Host.Errors);
            Assert.Contains(MainMenuReached, Logger.consoleLog);
            Assert.Equal(0.25f, SoundManager.player.globalMusicVolume);
            Assert.True(Util.battlefieldGridOn);
        }
        finally
        {
            Host.Reset();
            Environment.SetEnvironmentVariable("HOME", home);
            Directory.Delete(root, true);
        }
    }

    static void Start(string root)
    {
        Player.Setup(Player.FindResources(), root);
        Host.LogToConsole = false;
        Logger.clearLog();
        Player.Load("Title Screen");
        for (int i = 0; i < 600 && !Logger.consoleLog.Contains(MainMenuReached); i++) Player.Frame();
    }
}
