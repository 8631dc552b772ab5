using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The title screen's new game, load game, options, Workshop downloads and news, run as the
// Player runs "Title Screen" (its scene table, the repo's Resources/, a temp data folder),
// through the handlers that the screen's buttons hold.
public class TitleScreenJobsTests : IDisposable
{
    const string MainMenuReached = "   ...currMenu: Main Menu";   // GamepadMenuNavigator.switchToMenu's log

    readonly string root = Path.Combine(Path.GetTempPath(), "title-jobs-" + Guid.NewGuid().ToString("N"));
    readonly string home = Environment.GetEnvironmentVariable("HOME");

    public void Dispose()
    {
        Host.Reset();
        Environment.SetEnvironmentVariable("HOME", home);
        if (Directory.Exists(root)) Directory.Delete(root, true);
    }

    // New game: the campaign picked, then the slot; newGame writes the slot's starter save and fades
    // out to the first scene's scene type ("Introduction" is a cut scene).
    [Fact]
    public void NewGameSavesToTheSlotAndLoadsTheCampaignsFirstScene()
    {
        TitleScreenScript title = Start();
        title.showNewGameWindow();
        Assert.Equal("Telepath Tourney", title.campaignButtonText1.text);
        Assert.False(title.campaignButton2.gameObject.activeSelf);

        title.selectCampaign(0);
        Assert.Equal("Selected: Telepath Tourney.", title.newGameSelectedText.text);
        title.confirmCampaign();
        Assert.True(title.newGame2CG.interactable);
        title.selectNewGameSlot(2);
        Assert.Equal("Selected: slot #2.", title.newGameFileSelectedText.text);
        title.newGame();

        Assert.True(File.Exists(Util.getAppDataPath() + "/savedGame2.telepath"));
        RunUntilSceneChanges();
        Assert.Equal("Cut Scene", Host.ActiveScene);
        Assert.Equal("Telepath Tourney", Util.currCampaign);
        Assert.Equal("Introduction", Util.currScene);
        SavedGame saved = SaveLoad.listSaveFiles(2, 2)[0];
        Assert.Equal("Cut Scene", saved.unityScene);
        Assert.Equal("Telepath Tourney", saved.campaign);
        Assert.Empty(Host.Errors);
    }

    // New game in the game's other builds: the demo's New Game starts its one campaign (startDemo) with
    // the demo's time-out in force; the isTelepathTactics build's second campaign is refused until the
    // "Liberator" achievement unlocks it. Each native campaign's first scene loads from Resources/XML.
    [Fact]
    public void NewGameOfTheOtherBuildsLoadsTheirNativeCampaigns()
    {
        string gameName = Util.getGameName();
        bool timesOut = Util.timesOut;
        try
        {
            Start(typeof(DemoBuild)).showNewGameWindow();
            FirstSceneLoads("Together in Battle Demo");
            Assert.True(Util.timesOut);

            TitleScreenScript title = Start(typeof(TelepathTacticsBuild));
            title.showNewGameWindow();
            Assert.Equal("The Vengeance of Emma Strider", title.campaignButtonText1.text);
            title.selectCampaign(1);
            Assert.Equal("This campaign has not been unlocked yet!", title.newGameSelectedText.text);
            title.selectCampaign(0);
            title.confirmCampaign();
            title.selectNewGameSlot(1);
            title.newGame();
            FirstSceneLoads("The Vengeance of Emma Strider");

            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Steam"));     // the player's Steam account
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "Steam", "achievements.txt"), "Liberator=1");
            title = Start(typeof(TelepathTacticsBuild));
            title.showNewGameWindow();
            title.selectCampaign(1);
            title.confirmCampaign();
            title.selectNewGameSlot(2);
            title.newGame();
            FirstSceneLoads("The Randomizer of Emma Strider");
        }
        finally
        {
            Util.changeGameName(gameName);
            Util.timesOut = timesOut;
            Util.unlocked = new System.Collections.Generic.List<string>();
        }
    }

    static void FirstSceneLoads(string campaign)
    {
        RunUntilSceneChanges();
        Assert.Equal("Cut Scene", Host.ActiveScene);
        Assert.Equal(campaign, Util.currCampaign);
        Assert.Equal("Introduction", Util.currScene);
        Assert.Equal("Cut Scene", SaveLoad.listSaveFiles(SaveLoad.lastUsedSaveSlot, SaveLoad.lastUsedSaveSlot)[0].unityScene);
        Assert.Empty(Host.Errors);
    }

    // Load game: games saved by the game's own save (SaveLoad.saveGame), listed in the load window; one
    // deleted (both its parts), an emptied slot refused, the other loaded into its scene.
    [Fact]
    public void SavedGamesAreListedDeletedAndLoaded()
    {
        Start();
        Util.setCampaign("Telepath Tourney");
        Util.setScene("Introduction");
        SaveLoad.saveGame(new SavedGame { unityScene = "Cut Scene" }, 1);
        SaveLoad.saveGame(new SavedGame { unityScene = "Cut Scene" }, 1, false, "BS");
        SaveLoad.saveGame(new SavedGame { unityScene = "Cut Scene" }, 3);

        TitleScreenScript title = Start();      // the next start finds them
        title.showLoadGameWindow();
        Assert.True(title.loadGameCG.interactable);
        Assert.Equal("Telepath Tourney", title.saveFileButton2.saveCampaignName.text);
        Assert.Equal("", title.saveFileButton3.saveSavedTime.text);
        Assert.Equal("Telepath Tourney", title.saveFileButton4.saveCampaignName.text);

        title.deleteGameClick(1);
        Assert.Equal("Really delete save file in slot 1?", title.deleteSaveYesNoWindowText.text);
        title.confirmSlotDeletion();
        Assert.False(File.Exists(Util.getAppDataPath() + "/savedGame1.telepath"));
        Assert.False(File.Exists(Util.getAppDataPath() + "/savedGameBS1.telepath"));
        Assert.Equal("", title.saveFileButton2.saveSavedTime.text);     // the list is redrawn
        title.loadGame();
        Assert.Equal("Select a slot with a saved game!", title.loadGameSelectedText.text);

        title.selectSaveFile(3);
        Assert.Equal("Selected: save slot #3.", title.loadGameSelectedText.text);
        Util.setCampaign("");
        title.loadGame();
        RunUntilSceneChanges();
        Assert.Equal("Cut Scene", Host.ActiveScene);
        Assert.Equal("Telepath Tourney", Util.currCampaign);
        Assert.Equal(3, SaveLoad.lastUsedSaveSlot);
        Assert.Empty(Host.Errors);
    }

    // A save file from elsewhere (shared online) that holds a type no save holds: the load refuses
    // the type as it reads its name, before an object of it is made.
    [Fact]
    public void ASaveFileHoldingAnotherTypeIsRefusedBeforeItIsMade()
    {
        Start();
        using (FileStream file = File.Create(Util.getAppDataPath() + "/savedGame5.telepath"))
        {
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file,
                new System.Collections.Generic.Dictionary<string, string> { { "campaign", "Telepath Tourney" } });
        }
        var refused = Assert.Throws<System.Runtime.Serialization.SerializationException>(() => SaveLoad.loadGame(5));
        Assert.Contains("System.Collections.Generic.Dictionary", refused.Message);
    }

    // The options screen changes audio, speeds, grid, combat zoom, display size, windowed mode
    // and quality; its close keeps them in the settings, which the next start finds.
    [Fact]
    public void OptionsAreKeptInTheSettingsAndFoundAtTheNextStart()
    {
        bool grid = Util.battlefieldGridOn;
        string zoom = Util.getCombatZoom(), quality = Util.visualQuality;
        int moveSpeed = Util.getUnitMoveSpeedLevel(), dialogueSpeed = Util.dialogueSpeed;
        Resolution display = Screen.currentResolution;
        try
        {
            SetSettings(false, "On", "High", 1, 1);
            Start();
            OptionsScreenScript options = Host.Find<OptionsScreenScript>();
            options.open();
            options.musicVolumePicker.increment(-40);
            options.sfxVolumePicker.increment(-10);
            options.unitMoveSpeedPicker.increment(2);
            options.dialogueSpeedPicker.increment(1);
            options.showGridCheckBox.click();
            options.combatZoomPicker.increment(1);
            options.visualQualityPicker.increment(-1);
            options.resolutionPicker.increment(-1);                 // 1920 x 1080 to 1280 x 720
            options.windowedModeCheckBox.click();
            for (int i = 0; i < 10; i++) Player.Frame();       // the screen applies the pickers as it checks them
            Assert.Equal(0.6f, SoundManager.player.globalMusicVolume, 3);
            options.close();
            Assert.True(File.Exists(Util.getAppDataPath() + "/GameSettings.telepath"));

            // the next start, as a new process has it
            SetSettings(false, "On", "High", 1, 1);
            Screen.SetResolution(display.width, display.height, true);
            Start();
            Assert.Equal(1280, Screen.width);
            Assert.Equal(0.6f, SoundManager.player.globalMusicVolume, 3);
            Assert.Equal(0.9f, SoundManager.player.globalSoundVolume, 3);
            Assert.Equal(3, Util.getUnitMoveSpeedLevel());
            Assert.Equal(2, Util.dialogueSpeed);
            Assert.True(Util.battlefieldGridOn);
            Assert.Equal("Attacks Only", Util.getCombatZoom());
            Assert.Equal("Medium", Util.visualQuality);
            Assert.False(Screen.fullScreen);

            // windowed at the display's own size: the next start keeps the size and is windowed
            options = Host.Find<OptionsScreenScript>();
            options.open();
            Assert.True(options.windowedModeCheckBox.getState());
            options.resolutionPicker.increment(1);
            options.musicVolumePicker.increment(40);
            for (int i = 0; i < 10; i++) Player.Frame();
            options.close();
            Screen.SetResolution(display.width, display.height, true);
            Start();
            Assert.Equal(1920, Screen.width);
            Assert.False(Screen.fullScreen);
            Assert.Empty(Host.Errors);
        }
        finally
        {
            SetSettings(grid, zoom, quality, moveSpeed, dialogueSpeed);
            Util.setFullscreen(true);
            Screen.SetResolution(display.width, display.height, true);
            Util.getResolutions();
        }
    }

    static void SetSettings(bool grid, string zoom, string quality, int moveSpeed, int dialogueSpeed)
    {
        Util.battlefieldGridOn = grid;
        Util.setCombatZoom(zoom);
        Util.setVisualQuality(quality);
        Util.setUnitMoveSpeed(moveSpeed);
        Util.setDialogueSpeed(dialogueSpeed);
    }

    // The full game: the news ticker reads the news file that the scene's setting names
    // (PLAYER_NEWS_URL) and shows its first item, whose link a click opens; quit is refused during
    // the intro, then quits.
    [Fact]
    public void NewsTickerShowsTheNewsOfTheSettingAndQuit()
    {
        string news = Path.Combine(root, "news.xml");
        Directory.CreateDirectory(root);
        File.WriteAllText(news, "<NewsFeed><News txt=\"Patch 2 is out\" url=\"file:///patch2.html\"/><News txt=\"Sale\"/></NewsFeed>");
        string setting = Environment.GetEnvironmentVariable("PLAYER_NEWS_URL");
        Environment.SetEnvironmentVariable("PLAYER_NEWS_URL", new Uri(news).AbsoluteUri);
        try
        {
            NewProcess();
            Logger.clearLog();
            Player.Load("Title Screen");
            Player.Frame();
            TitleScreenScript title = Host.Find<TitleScreenScript>();
            title.quitGame();
            Player.Frame();
            Assert.False(Host.QuitRequested);
            Assert.Contains("loaded 2 news items in NewsTickerScript!", Logger.consoleLog);

            for (int i = 0; i < 600 && !Logger.consoleLog.Contains(MainMenuReached); i++) Player.Frame();
            Assert.Equal("Patch 2 is out  ", title.newsTicker.newsTickerText.text);
            title.newsTicker.clickTicker();
            Assert.Contains("   opening newsURL file:///patch2.html!", Logger.consoleLog);

            title.quitGame();
            Player.Frame();
            Assert.True(Host.QuitRequested);
            Assert.Empty(Host.Errors);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PLAYER_NEWS_URL", setting);
        }
    }

    // The offline demo: it times out, asks for an e-mail at once and cannot quit; Tab and
    // Enter on the title screen move between the fields and sign up.
    [Fact]
    public void DemoSignsUpByTabAndEnterAndCannotQuit()
    {
        string gameName = Util.getGameName();
        bool timesOut = Util.timesOut;
        try
        {
            NewProcess();
            EmailList.namesAndEmails.Clear();
            Type[] roots = Host.Scenes["Title Screen"];
            Host.Scenes["Title Screen"] = roots.Append(typeof(DemoBuild)).ToArray();
            Player.Load("Title Screen");
            TitleScreenScript title = Host.Find<TitleScreenScript>();
            for (int i = 0; i < 200; i++) Player.Frame();
            Assert.True(Util.timesOut);
            Assert.Equal(1f, title.emailSignUpScript.cg.alpha);
            title.quitGame();
            Player.Frame();
            Assert.False(Host.QuitRequested);

            EmailSignUpScript signUp = title.emailSignUpScript;
            signUp.nameInputField.ActivateInputField();     // the user clicks into the name field
            Player.Frame();
            Keys("Ann");
            Host.QueueKey(KeyCode.Tab);
            Player.Frame();
            Player.Frame();
            Assert.True(signUp.emailInputField.isFocused);
            Keys("ann@example.com");
            Host.QueueButton("Submit");
            Player.Frame();
            Player.Frame();

            string[] saved = Directory.GetFiles(root, "Emails *.txt", SearchOption.AllDirectories);
            Assert.Equal("Ann,ann@example.com", File.ReadAllLines(Assert.Single(saved))[2]);
            Assert.Equal("", signUp.nameInputField.text);
            Assert.Empty(Host.Errors);
        }
        finally
        {
            EmailList.namesAndEmails.Clear();
            Util.changeGameName(gameName);
            Util.timesOut = timesOut;
        }
    }

    // New game's rules: no campaign or no slot chosen is refused; an occupied slot warns of its
    // overwrite; a custom campaign is listed from its folder, and "Multiplayer" skips the slot
    // window for slot 100, beyond the players' slots, reading its first scene from its own folder.
    [Fact]
    public void NewGameRefusesMissingChoicesWarnsOfOverwritesAndTakesMultiplayerToSlot100()
    {
        TitleScreenScript title = Start();
        string multiplayer = Util.getCustomContentPath("Custom Campaigns/Multiplayer");
        Directory.CreateDirectory(multiplayer + "/Maps");
        File.WriteAllText(multiplayer + "/Maps/Introduction.xml", "<Level mapname=\"Introduction\" maptype=\"Multiplayer\"/>");
        Util.setCampaign("Telepath Tourney");
        SaveLoad.saveGame(new SavedGame { unityScene = "Cut Scene" }, 1);

        title.showNewGameWindow();
        title.confirmCampaign();
        Assert.Equal("You must select a campaign!", title.newGameSelectedText.text);
        Assert.False(title.newGame2CG.interactable);
        title.selectCampaign(0);
        title.confirmCampaign();
        title.newGame();
        Assert.Equal("You must select a campaign!", title.newGameSelectedText.text);   // no slot yet
        Assert.Single(Directory.GetFiles(Util.getAppDataPath(), "savedGame*"));      // nothing written
        title.selectNewGameSlot(1);
        Assert.Equal("Warning: this save file will be overwritten!", title.newGameFileSelectedText.text);

        title.closeMenus();
        title.showNewGameWindow();
        Assert.Equal("Multiplayer", title.campaignButtonText2.text);
        title.selectCampaign(1);
        title.confirmCampaign();
        Assert.True(File.Exists(Util.getAppDataPath() + "/savedGame100.telepath"));
        Assert.Equal(1, SaveLoad.lastUsedSaveSlot);
        Assert.Contains("running fadeOut() in FaderScript; nextSceneName = Introduction, nextSceneType = Battle", Logger.consoleLog);
        Assert.Empty(Host.Errors);
    }

    // Load game's rules: with no saves the load window stays shut; both windows open on the page of
    // the last-used slot (kept in the settings); loading needs a selection; a delete in the new
    // game's slot window counts on that window's page.
    [Fact]
    public void SaveWindowsOpenOnTheLastUsedPageAndDeleteOnTheirOwnPage()
    {
        TitleScreenScript title = Start();
        title.showLoadGameWindow();
        Assert.False(title.loadGameCG.interactable);
        Util.setCampaign("Telepath Tourney");
        SaveLoad.saveGame(new SavedGame { unityScene = "Cut Scene" }, 3);
        SaveLoad.saveGame(new SavedGame { unityScene = "Cut Scene" }, 12);
        SaveLoad.saveGameSettings();

        title = Start();
        title.showLoadGameWindow();
        Assert.Equal("12.", title.saveFileButton3.saveFileNum.text);     // page 2: slots 10-14
        title.loadGame();
        Assert.Equal("You must select a saved game!", title.loadGameSelectedText.text);
        title.selectSaveFile(2);
        Assert.Equal("Selected: save slot #12.", title.loadGameSelectedText.text);

        title.showNewGameWindow();
        title.selectCampaign(0);
        title.confirmCampaign();
        title.newGameFilePagePicker.increment(-2);
        title.incrementGameFileWindowPage();
        title.deleteGameClick(3);
        title.confirmSlotDeletion();
        Assert.False(File.Exists(Util.getAppDataPath() + "/savedGame3.telepath"));
        Assert.True(File.Exists(Util.getAppDataPath() + "/savedGame12.telepath"));
        Assert.Equal("3.", title.newFileButton4.saveFileNum.text);
        Assert.Equal("", title.newFileButton4.saveSavedTime.text);
        Assert.Empty(Host.Errors);
    }

    // Workshop download's rules: a download needs a selected campaign; a Workshop title that names a folder
    // outside the custom campaigns ("..") is left where Steam put it.
    [Fact]
    public void DownloadNeedsASelectionAndKeepsOutsideTitlesInTheDownloadFolder()
    {
        Start();
        string item = Path.Combine(Application.persistentDataPath, "Workshop", "items", "7");
        Directory.CreateDirectory(Path.Combine(item, "content"));
        File.WriteAllText(Path.Combine(item, "content", "Items.xml"), "<Items/>");
        File.WriteAllText(Path.Combine(item, "details.json"), "{\"Id\":7,\"Title\":\"..\",\"Tags\":[\"Campaign\"],\"Public\":true}");

        DownloadCampaignScreenScript screen = Host.Find<TitleScreenScript>().downloadCampaignScreen;
        screen.beginQueryingCampaigns();
        Assert.True(SpinWait.SpinUntil(() => { Player.Frame(); return screen.campaignButtonText1.text == ".."; }, 10000));   // the query's await resumes in a frame
        screen.clickedDownloadButton();
        Assert.Equal("You must select a valid campaign before you can download!", screen.selectedText.text);
        screen.clickedCampaignButton(0);
        screen.clickedDownloadButton();
        for (int f = 0; f < 120; f++) Player.Frame();

        Assert.StartsWith("<b>Success!</b> Downloaded to " + Path.Combine(Application.persistentDataPath, "Workshop", "content"), screen.selectedText.text);
        Assert.Empty(Directory.GetFiles(Util.getCustomContentPath(""), "Items.xml", SearchOption.AllDirectories));
        Assert.Empty(Host.Errors);
    }

    // Workshop download's rules: a Workshop campaign with an empty title names no folder within the custom
    // campaigns; it stays in the download folder and the campaigns already there are kept.
    [Fact]
    public void DownloadOfAnUntitledCampaignKeepsTheCustomCampaigns()
    {
        Start();
        string kept = Util.getCustomContentPath("Custom Campaigns/Sky Keep/CampaignInfo.xml");
        Directory.CreateDirectory(Path.GetDirectoryName(kept));
        File.WriteAllText(kept, "<CampaignInfo/>");
        string item = Path.Combine(Application.persistentDataPath, "Workshop", "items", "8");
        Directory.CreateDirectory(Path.Combine(item, "content"));
        File.WriteAllText(Path.Combine(item, "content", "Items.xml"), "<Items/>");
        File.WriteAllText(Path.Combine(item, "details.json"), "{\"Id\":8,\"Title\":\"\",\"Tags\":[\"Campaign\"],\"Public\":true}");

        DownloadCampaignScreenScript screen = Host.Find<TitleScreenScript>().downloadCampaignScreen;
        screen.beginQueryingCampaigns();
        Assert.True(SpinWait.SpinUntil(() => { Player.Frame(); return screen.selectedText.text == "Select a campaign for more information."; }, 10000));
        screen.clickedCampaignButton(0);
        screen.clickedDownloadButton();
        for (int f = 0; f < 120; f++) Player.Frame();

        Assert.StartsWith("<b>Success!</b> Downloaded to " + Path.Combine(Application.persistentDataPath, "Workshop", "content"), screen.selectedText.text);
        Assert.True(File.Exists(kept));
        Assert.Empty(Host.Errors);
    }

    static void Keys(string text)
    {
        Host.QueueText(text);
        Player.Frame();
    }

    // The game's state as a new process has it (no sound player or Steam yet, slot 0 last used,
    // the intro not played), the engine set up as the Player sets it.
    void NewProcess()
    {
        SoundManager.player = null;
        SteamManager.manager = null;
        SaveLoad.lastUsedSaveSlot = 0;
        Util.playedIntroMovie = false;
        Player.Setup(Player.FindResources(), root);
        Host.LogToConsole = false;
    }

    TitleScreenScript Start(Type build = null)
    {
        NewProcess();
        if (build != null) Host.Scenes["Title Screen"] = Host.Scenes["Title Screen"].Append(build).ToArray();
        Logger.clearLog();
        Player.Load("Title Screen");
        for (int i = 0; i < 600 && !Logger.consoleLog.Contains(MainMenuReached); i++) Player.Frame();
        Assert.Contains(MainMenuReached, Logger.consoleLog);
        return Host.Find<TitleScreenScript>();
    }

    static void RunUntilSceneChanges()
    {
        string scene = Host.ActiveScene;
        for (int i = 0; i < 300 && Host.ActiveScene == scene; i++) Player.Frame();
    }
}
