using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static CampaignTestRun;

// Jobs 10-12: a custom campaign "Camp Test" made by the test (Custom Campaigns/Camp Test/*.xml),
// started as the title screen starts a new game; its scenes are played with the handlers that the
// buttons hold (CutSceneScript.clickedBackground, Nighttime.executeNextActivity, the shop's item
// boxes, the save menu's slot and Save buttons, the title screen's Load Game, ...).
public class CampJobsTests
{

    // Camp: a conversation whose first branch makes camp; the night's end moves it to the next branch.
    static string CampScene(string next) => "<Level mapname=\"Camp\" maptype=\"Cut Scene\" nextbattle=\"" + next + "\"><Narration>Night.-DIA:night-|Morning.</Narration>"
        + "<Dialogue trigger=\"none\" convID=\"night\"><Branch num=\"0\">/We make camp.<Action>ShowCampActivities</Action><Reply>Sleep./NewBranch/1</Reply></Branch><Branch num=\"1\">/Dawn.</Branch></Dialogue></Level>";
    static string Practice(string food) => "<CampActivities><Practice><N id=\"p1\" type=\"Practice\" txt=\"[Char1] practices.\" mor1=\"2\" food=\"" + food + "\" mood1=\"Content,1,1\"/></Practice></CampActivities>";
    const string Day2 = "<Level mapname=\"Day 2\" maptype=\"Cut Scene\"><Condition>Calendar,+:1</Condition><Narration>A new day.</Narration></Level>";

    [Fact]
    public void CampNightAppliesItsActivityAndTheNextDayComes()
    {
        Run(new Dictionary<string, string> { { "Maps/Camp", CampScene("Day 2") }, { "CampActivities", Practice("8") }, { "Maps/Day 2", Day2 } }, cut =>
        {
            cut = NextScene(cut);          // Introduction -> Camp; the conversation makes camp
            Assert.Contains("executing night activity #0 out of 2: Practice", Logger.consoleLog);
            LoadedCharacter ann = Ann(cut);
            Assert.Equal(2, ann.stats["Morale"]);                       // mor1
            Assert.Equal("Content", ann.getStrongestMood().name);        // mood1
            Assert.Equal(8, Util.food);                                  // food

            Nighttime night = cut.campActivitiesScript;
            for (int i = 0; i < 5 && !Logger.consoleLog.Contains("running endCampActivities() in CutSceneScript"); i++) night.executeNextActivity();
            Assert.Equal(3, Util.food);                                  // the night's meal: Ann's appetite of 5
            Assert.DoesNotContain(Logger.consoleLog, l => l.Contains(": Hungry"));

            cut = NextScene(cut);          // the conversation and the narration end: Day 2
            Assert.Equal("Day 2", Util.currScene);
            Assert.Equal(1, Util.daysPassed);
            ann = Ann(cut);
            Assert.Equal(2, ann.stats["Morale"]);                        // kept through the save
            Assert.Empty(ann.moods);                                     // a one-day mood is over
            Assert.Empty(Host.Errors);
        });
    }

    // The night's meal: too little food leaves none, and a Hungry activity follows.
    [Fact]
    public void TooLittleFoodForTheNightMakesTheCampHungry()
    {
        Run(new Dictionary<string, string> { { "Maps/Camp", CampScene("") }, { "CampActivities", Practice("1") } }, cut =>
        {
            cut = NextScene(cut);
            Nighttime night = cut.campActivitiesScript;
            for (int i = 0; i < 5 && !Logger.consoleLog.Contains("running endCampActivities() in CutSceneScript"); i++) night.executeNextActivity();
            Assert.Equal(0, Util.food);
            Assert.Contains(Logger.consoleLog, l => l.Contains("out of 3: Hungry"));
            Assert.Empty(Host.Errors);
        });
    }

    // Market: the conversation gives 20 aura and opens the shop, which sells Rope for 5 and Tent for
    // 50 (Items).
    const string Market = "<Level mapname=\"Market\" maptype=\"Cut Scene\" nextbattle=\"Day 2\"><Narration>-DIA:shop-|Bye.</Narration>"
        + "<Shop costPercent=\"100\">Market<Stock type=\"Misc.\" chance=\"100\">Rope,Tent</Stock></Shop>"
        + "<Dialogue trigger=\"none\" convID=\"shop\"><Branch num=\"0\">/Welcome.<Action>SetAura/+:20</Action><Action>ShowShop/Market</Action><Reply>Leave./NewBranch/1</Reply></Branch><Branch num=\"1\">/Come again.</Branch></Dialogue></Level>";
    const string Items = "<Items><Misc><Item name=\"Rope\" useableWith=\"Misc\" image=\"Rope\" itemValue=\"5\" maxUses=\"1\"/><Item name=\"Tent\" useableWith=\"Misc\" image=\"Tent\" itemValue=\"50\" maxUses=\"1\"/></Misc></Items>";

    [Fact]
    public void ShopSellsIntoTheReserveSuppliesThatTheArmyThenSees()
    {
        Run(new Dictionary<string, string> { { "Maps/Introduction", Intro("Market") }, { "Maps/Market", Market }, { "Items", Items }, { "Maps/Day 2", Day2 } }, cut =>
        {
            cut = NextScene(cut);          // Introduction -> Market; the conversation opens the shop
            Assert.True(cut.shopping);
            Assert.Equal(20, Util.aura);
            ShopScript shop = cut.shopScript;
            shop.changeBrowsingCategory("Misc.");
            shop.invButton1.GetComponent<ItemBoxScript>().buttonClicked();
            shop.proceedFromConfirmation();
            Assert.Equal(15, Util.aura);
            Assert.Equal(new[] { "Rope" }, shop.getCommonInventory().ConvertAll(i => i.itemName));
            shop.invButton2.GetComponent<ItemBoxScript>().buttonClicked();     // the Tent: too dear
            shop.proceedFromConfirmation();
            Assert.Equal("Not enough aura!", shop.browsingText.text);
            Assert.Equal(15, Util.aura);
            Assert.Single(shop.getCommonInventory());
            cut.exitShop();
            Assert.False(cut.shopping);

            cut = NextScene(cut);          // saved and loaded again: Day 2
            Assert.Equal(15, Util.aura);
            cut.showReserveSupplies("");
            Assert.Contains("   roster 0's commonInventory contains 1 items: Rope", Logger.consoleLog);
            cut.showCharacterScreen("Ann");
            cut.armyOverviewButtonClicked();
            Assert.True(cut.armyOverviewScript.active);
            Assert.Empty(Host.Errors);
        });
    }

    // Town: a conversation gives 20 aura; its reply goes on, and the scene ends for Day 2.
    const string Town = "<Level mapname=\"Town\" maptype=\"Cut Scene\" nextbattle=\"Day 2\"><Narration>-DIA:gift-|On.</Narration>"
        + "<Dialogue trigger=\"none\" convID=\"gift\"><Branch num=\"0\">/Take this.<Action>SetAura/+:20</Action><Reply>Thanks./NewBranch/1</Reply></Branch><Branch num=\"1\">/Farewell.</Branch></Dialogue></Level>";

    // Entering Day 2 saves the game in its slot; the title screen's Load Game brings the campaign
    // back in a new start: the scene, the day, the aura and the army.
    [Fact]
    public void SavedMidCampaignGameLoadsBackFromTheTitleScreen()
    {
        Run(new Dictionary<string, string> { { "Maps/Introduction", Intro("Town") }, { "Maps/Town", Town }, { "Maps/Day 2", Day2 } }, cut =>
        {
            cut = NextScene(cut);          // Introduction -> Town
            cut.dialogueMenuScript.reply0.clickedReply();
            for (int i = 0; i < 60; i++) Player.Frame();
            cut.dialogueMenuScript.clickedMenu();
            Assert.Equal(20, Util.aura);
            cut = NextScene(cut);          // -> Day 2, saved in slot 0
            Assert.Equal("Day 2", Util.currScene);
            int annID = Ann(cut).uniqueID;

            // the next start, as a new process has it
            string root = Path.GetDirectoryName(Path.GetDirectoryName(Application.persistentDataPath));
            Util.aura = 0; Util.daysPassed = 0; Util.currScene = ""; Util.currCampaign = ""; Util.clearRosters();
            TitleScreenScript title = StartTitle(root);
            title.showLoadGameWindow();
            title.selectSaveFile(0);
            title.loadGame();
            for (int i = 0; i < 300 && Host.ActiveScene != "Cut Scene"; i++) Player.Frame();
            for (int i = 0; i < 5; i++) Player.Frame();
            cut = Host.Find<CutSceneScript>();
            Assert.Equal("Camp Test", Util.currCampaign);
            Assert.Equal("Day 2", Util.currScene);
            Assert.Equal(20, Util.aura);
            Assert.Equal(1, Util.daysPassed);
            Assert.Equal(new List<int> { annID }, Util.getRoster(0));
            Assert.Equal(annID, Ann(cut).uniqueID);
            Assert.Empty(Host.Errors);
        });
    }

    // A battle (the premade Hero and Brute of Resources/XML/PremadeUnits.xml on a row of grass):
    // its save menu writes the battle in progress to another slot, which the title screen loads.
    const string Battle = "<Level mapname=\"Introduction\" maptype=\"Battle\" nextbattle=\"\">"
        + "<Army num=\"0\" AI=\"false\" name=\"Blue Army\" color=\"Blue\" alliedWith=\"0\"/><Army num=\"1\" AI=\"true\" name=\"Red Army\" color=\"Red\" alliedWith=\"1\"/>"
        + "<Tileset>g,app:/Tiles/Grass</Tileset><Row>g.a,g.a,g.a,g.a</Row><RowElev>0,0,0,0</RowElev>"
        + "<Unit>0,0,Hero,0,0,Right,None</Unit><Unit>0,1,Brute,0,3,Left,None</Unit></Level>";

    [Fact]
    public void BattleSavedFromItsSaveMenuLoadsBackMidBattle()
    {
        Run(new Dictionary<string, string> { { "Maps/Introduction", Battle } }, cut =>
        {
            ControllerScript controller = Host.Find<ControllerScript>();
            BattlefieldScript field = Host.Find<BattlefieldScript>();
            controller.turnBox.boxClicked();
            for (int i = 0; i < 10; i++) Player.Frame();
            field.overTile(4);                      // the mouse comes onto the board
            foreach (int x in new[] { 0, 1 })      // the Hero selected, then moved one space on
            {
                field.overTile(x);
                field.selectCurrSpace();
                for (int i = 0; i < 5; i++) Player.Frame();
            }
            for (int i = 0; i < 200; i++) Player.Frame();
            Assert.Equal("Hero", field.getTopTargetDataAtCoords(0, 1).loadID);
            controller.showSaveGameMenu();
            controller.saveMenuScript.selectSaveFile(1);
            controller.saveMenuScript.saveGame();
            SavedGame saved = SaveLoad.loadGame(1, false);
            Assert.True(saved.isMidBattle);

            string root = Path.GetDirectoryName(Path.GetDirectoryName(Application.persistentDataPath));
            Util.currScene = ""; Util.currCampaign = "";
            TitleScreenScript title = StartTitle(root);
            title.showLoadGameWindow();
            title.selectSaveFile(1);
            title.loadGame();
            for (int i = 0; i < 300 && Host.ActiveScene != "Battle"; i++) Player.Frame();
            for (int i = 0; i < 30; i++) Player.Frame();
            field = Host.Find<BattlefieldScript>();
            Assert.Equal("Hero", field.getTopTargetDataAtCoords(0, 1).loadID);
            Assert.Equal("Brute", field.getTopTargetDataAtCoords(0, 3).loadID);
            Assert.Empty(Host.Errors);
        });
    }

    static LoadedCharacter Ann(CutSceneScript cut) => cut.passLoadedCharacters().Find(u => u.getName() == "Ann");
}
