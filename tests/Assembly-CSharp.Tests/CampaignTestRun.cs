using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// A custom campaign "Camp Test" written by a test and started as the title screen starts a new
// game (shared by CampJobsTests and RecruitmentTests).
internal static class CampaignTestRun
{
    internal const string MainMenuReached = "   ...currMenu: Main Menu";

    // Introduction: Ann joins roster 0 (from PremadeUnits); the next scene is Camp.
    internal static string Intro(string next) => "<Level mapname=\"Introduction\" maptype=\"Cut Scene\" nextbattle=\"" + next + "\"><NewRoster num=\"0\">Ann</NewRoster><Narration>Evening.</Narration></Level>";
    internal const string Units = "<PremadeUnits><Allies><Unit loadID=\"Ann\" name=\"Ann\" category=\"Ally\" campActivities=\"Practice\" stats=\"Appetite,5\"/></Allies></PremadeUnits>";
    internal const string Moods = "<Moods><Good><Mood name=\"Content\" preface=\"Char1 is content.\"/></Good></Moods>";

    internal static void Run(Dictionary<string, string> files, Action<CutSceneScript> job)
    {
        string root = Path.Combine(Path.GetTempPath(), "camp-" + Guid.NewGuid().ToString("N"));
        string home = Environment.GetEnvironmentVariable("HOME");
        try
        {
            job(NewGame(root, files));
        }
        finally
        {
            Host.Reset();
            Environment.SetEnvironmentVariable("HOME", home);
            Directory.Delete(root, true);
            // the loaded level is static: the next test starts without it, as a new process does
            LoadLevel.levelInfo = null; LoadLevel.narration = null; LoadLevel.dialogue = null; LoadLevel.scripts = null;
            LoadLevel.shops = null; LoadLevel.menus = null; LoadLevel.rawConditions = null; LoadLevel.newRosters = null;
        }
    }

    // Clicks the background until the scene ends, then runs frames until the next one has started.
    internal static CutSceneScript NextScene(CutSceneScript cut)
    {
        string scene = Util.currScene;
        for (int i = 0; i < 5 && Util.currScene == scene; i++) { cut.clickedBackground(); Player.Frame(); }
        for (int i = 0; i < 300 && Host.Find<CutSceneScript>() == cut; i++) Player.Frame();
        for (int i = 0; i < 5; i++) Player.Frame();
        return Host.Find<CutSceneScript>();
    }

    // The Player's start of the title screen, to its main menu.
    internal static TitleScreenScript StartTitle(string root)
    {
        Player.Setup(Player.FindResources(), root);
        Host.LogToConsole = false;
        Logger.clearLog();
        Player.Load("Title Screen");
        for (int i = 0; i < 600 && !Logger.consoleLog.Contains(MainMenuReached); i++) Player.Frame();
        return Host.Find<TitleScreenScript>();
    }

    // The campaign of the given files with Introduction and PremadeUnits (unless given) and Moods,
    // started as the title screen starts a new game in slot 0 (the custom campaign follows
    // Telepath Tourney).
    internal static CutSceneScript NewGame(string root, Dictionary<string, string> files)
    {
        Player.Setup(Player.FindResources(), root);
        string camp = Util.getCustomContentPath("Custom Campaigns/Camp Test");
        files["CampaignInfo"] = "<CampaignInfo><Name txt=\"Camp Test\"/><Description txt=\"\"/><FirstScene txt=\"Introduction\"/></CampaignInfo>";
        if (!files.ContainsKey("Maps/Introduction")) files["Maps/Introduction"] = Intro("Camp");
        if (!files.ContainsKey("PremadeUnits")) files["PremadeUnits"] = Units;
        files["Moods"] = Moods;
        foreach (KeyValuePair<string, string> f in files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(camp + "/" + f.Key));
            File.WriteAllText(camp + "/" + f.Key + ".xml", f.Value);
        }
        TitleScreenScript title = StartTitle(root);
        title.showNewGameWindow();
        title.selectCampaign(1);
        title.confirmCampaign();
        title.selectNewGameSlot(0);
        title.newGame();
        for (int i = 0; i < 600 && Host.ActiveScene == "Title Screen"; i++) Player.Frame();
        for (int i = 0; i < 30; i++) Player.Frame();
        return Host.Find<CutSceneScript>();
    }
}
