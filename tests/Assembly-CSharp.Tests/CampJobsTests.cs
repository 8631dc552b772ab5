using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static CampaignTestRun;

// A custom campaign "Camp Test" made by the test (Custom Campaigns/Camp Test/*.xml),
// started as the title screen starts a new game; its scenes are played with the handlers that the
// buttons hold (CutSceneScript.clickedBackground, Nighttime.executeNextActivity, the shop's item
// boxes, the save menu's slot and Save buttons, the title screen's Load Game, ...).
public class CampJobsTests
{

    // Camp: a conversation whose first branch makes camp (the night's picks seeded); the night's end
    // moves it to the next branch.
    const string Night = "<Narration>Night.-DIA:night-|Morning.</Narration><Dialogue trigger=\"none\" convID=\"night\"><Branch num=\"0\">/We make camp."
        + "<Action>SetSeed/2</Action><Action>ShowCampActivities</Action><Reply>Sleep./NewBranch/1</Reply></Branch><Branch num=\"1\">/Dawn.</Branch></Dialogue></Level>";
    static string CampScene(string next) => "<Level mapname=\"Camp\" maptype=\"Cut Scene\" nextbattle=\"" + next + "\">" + Night;
    static string Practice(string food) => "<CampActivities><Practice><N id=\"p1\" type=\"Practice\" txt=\"-NAME- practices.\" n=\"1\" mor1=\"2\" food=\"" + food + "\" mood1=\"Content,3,1\"/></Practice></CampActivities>";
    const string Day2 = "<Level mapname=\"Day 2\" maptype=\"Cut Scene\"><Condition>Calendar,+:1</Condition><Narration>A new day.</Narration></Level>";
    // Ann (with the given camp activities, first in the seeded order) and Bo, who practises; the
    // Introduction makes them from their templates and makes camp at once.
    static Dictionary<string, string> AnnAndBo(string annActivities, string campActivities) => new Dictionary<string, string> {
        { "PremadeUnits", "<PremadeUnits><Allies><Unit loadID=\"Ann\" name=\"Ann\" category=\"character\" campActivities=\"" + annActivities + "\" stats=\"Appetite,5\"/>"
            + "<Unit loadID=\"Bo\" name=\"Bo\" category=\"character\" campActivities=\"Practice\" stats=\"Appetite,5\"/></Allies></PremadeUnits>" },
        { "Maps/Introduction", "<Level mapname=\"Introduction\" maptype=\"Cut Scene\" nextbattle=\"Day 2\"><NewRoster num=\"0\">Ann,Bo</NewRoster>" + Night },
        { "CampActivities", campActivities } };

    // Two nights, a day apart: Ann and Bo each practise with a portrait and a morale bar; each
    // one's mood preface names that unit.
    [Fact]
    public void CampNightsApplyEachUnitsActivityAndMood()
    {
        Dictionary<string, string> files = AnnAndBo("Practice", Practice("8"));
        files["Maps/Day 2"] = Day2.Replace("<Narration>A new day.</Narration></Level>", Night);
        Run(files, cut =>
        {
            cut = NextScene(cut);          // the Introduction's conversation makes camp
            Assert.Equal(new[] { "Ann practices.", "Bo practices." }, RunNight(cut).OrderBy(t => t));
            Assert.Equal(6, Util.food);                                  // 8 from each practice, less the meal of 5 each

            cut = NextScene(cut);          // a day later (Day 2), camp again
            Assert.Equal(1, Util.daysPassed);
            Assert.Equal(new[] { "Ann is content.\n \nAnn practices.", "Bo is content.\n \nBo practices." }, RunNight(cut).OrderBy(t => t));
            foreach (string name in new[] { "Ann", "Bo" })
            {
                LoadedCharacter unit = Unit(cut, name);
                Assert.Equal(4, unit.stats["Morale"]);                   // mor1, each night
                Assert.Equal(name + " is content.", unit.getStrongestMood().narrPreface);
            }
            Assert.Empty(Host.Errors);
        });
    }

    // Ann's only activity has no narration, so she has none tonight; Bo's activity still comes.
    [Fact]
    public void UnitWithNoActivityLeavesTheNightToTheOthers()
    {
        Run(AnnAndBo("Brood", Practice("8")), cut =>
        {
            cut = NextScene(cut);
            Assert.Equal(new[] { "Bo practices." }, RunNight(cut));
            Assert.Empty(Host.Errors);
        });
    }

    // Ann spars, which takes two, with Bo: each one's friendship for the other grows.
    [Fact]
    public void SparringPartnersRecordTheirFriendship()
    {
        Run(AnnAndBo("Spar", "<CampActivities><Spar><N id=\"Spar1\" type=\"Spar\" txt=\"-FNAME- spars.\" n=\"2\" frnd1=\"1\" frnd2=\"1\"/></Spar></CampActivities>"), cut =>
        {
            cut = NextScene(cut);
            Assert.Equal(new[] { "Ann spars." }, RunNight(cut));
            LoadedCharacter ann = Unit(cut, "Ann"), bo = Unit(cut, "Bo");
            Assert.Equal(1, ann.getFriendshipValue(bo.uniqueID));
            Assert.Equal(1, bo.getFriendshipValue(ann.uniqueID));
            Assert.Empty(Host.Errors);
        });
    }

    // Ann talks with Bo at the camp of the scene that made them from their templates (no save
    // loaded between): her approach and greeting name them both, and the Greeting is recorded for
    // each.
    [Fact]
    public void TalkAtTheFirstCampNamesThePairAndRecordsTheGreeting()
    {
        Dictionary<string, string> files = AnnAndBo("Talk", Practice("8"));
        files["PremadeUnits"] = files["PremadeUnits"].Replace("\"Talk\"", "\"Talk\" approachLine=\"[-NAME- walks up to -CHAR2-.]\" greetingLines=\"Hello, -CHAR2-. I am -NAME-.\"");
        Run(files, cut =>
        {
            cut = NextScene(cut);
            DialogueMenuScript dialogue = cut.dialogueMenuScript;
            Assert.Equal("[Ann walks up to Bo.]", dialogue.text.text);
            dialogue.clickedMenu();
            for (int f = 0; f < 150; f++) Player.Frame();
            Assert.Equal("Ann", dialogue.speakerText.text);
            Assert.Equal("Hello, Bo. I am Ann.", dialogue.text.text);
            LoadedCharacter ann = Unit(cut, "Ann"), bo = Unit(cut, "Bo");
            Assert.Equal(new List<string> { "Greeting" }, ann.getDialogueHadWith(bo.uniqueID));
            Assert.Equal(new List<string> { "Greeting" }, bo.getDialogueHadWith(ann.uniqueID));
            Assert.Empty(Host.Errors);
        });
    }

    // Ann talks with Bo, but only Bo has an approach, so Bo opens: the Greeting is recorded for
    // the two units of the army themselves.
    [Fact]
    public void TalkOpenedByThePartnerRecordsTheGreetingForBoth()
    {
        Dictionary<string, string> files = AnnAndBo("Talk", Practice("8"));
        files["PremadeUnits"] = files["PremadeUnits"].Replace("\"Practice\"", "\"Practice\" approachLine=\"[-NAME- walks up to -CHAR2-.]\" greetingLines=\"Hello, -CHAR2-. I am -NAME-.\"");
        Run(files, cut =>
        {
            cut = NextScene(cut);
            Assert.Equal("[Bo walks up to Ann.]", cut.dialogueMenuScript.text.text);
            LoadedCharacter ann = Unit(cut, "Ann"), bo = Unit(cut, "Bo");
            Assert.Equal(new List<string> { "Greeting" }, bo.getDialogueHadWith(ann.uniqueID));
            Assert.Equal(new List<string> { "Greeting" }, ann.getDialogueHadWith(bo.uniqueID));
            Assert.Empty(Host.Errors);
        });
    }

    // The activities' texts that the night shows, one per activity, until it ends (the meal's and
    // the mess's left out).
    static List<string> RunNight(CutSceneScript cut)
    {
        Nighttime night = cut.campActivitiesScript;
        List<string> shown = new List<string>();
        for (int i = 0; i < 8 && !Logger.consoleLog.Contains("running endCampActivities() in CutSceneScript"); i++)
        {
            shown.Add(night.activityText.text);
            night.executeNextActivity();
        }
        Logger.clearLog();
        return shown.FindAll(t => t.Contains("practices.") || t.Contains("spars."));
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

    // Ann's cleaning, the night's last activity, runs on into a conversation (loadConv) on the
    // next click: the night's meal is eaten once, leaving 3 of the 8 she brought.
    [Fact]
    public void ANightEndingInALoadedConversationEatsOneMeal()
    {
        string camp = CampScene("").Replace("</Level>", "<Dialogue trigger=\"none\" convID=\"chat\"><Branch num=\"0\">/Well done.<Reply>Thanks./NewBranch/1</Reply></Branch><Branch num=\"1\">/Rest now.</Branch></Dialogue></Level>");
        Run(new Dictionary<string, string> { { "Maps/Camp", camp }, { "PremadeUnits", Units.Replace("Practice", "Clean") },
            { "CampActivities", "<CampActivities><Clean><N id=\"c1\" type=\"Clean\" txt=\"-NAME- cleans.\" n=\"1\" food=\"8\" loadConv=\"chat\"/></Clean></CampActivities>" } }, cut =>
        {
            cut = NextScene(cut);
            cut.campActivitiesScript.executeNextActivity();     // the next click starts the conversation
            Assert.True(cut.campActivitiesScript.dialogueActive);
            Assert.Equal(3, Util.food);
            Assert.Empty(Host.Errors);
        });
    }

    // The same night's conversation with no reply (it ends as it starts): the meal is still eaten
    // once; with Bo's practice after it, that activity follows.
    const string Note = "<Dialogue trigger=\"none\" convID=\"note\"><Branch num=\"0\">/The fire crackles.</Branch></Dialogue></Level>";
    const string CleanNote = "<Clean><N id=\"c1\" type=\"Clean\" txt=\"-NAME- cleans.\" n=\"1\" food=\"8\" loadConv=\"note\"/></Clean>";

    [Fact]
    public void ANightEndingInALoadedConversationWithoutRepliesEatsTheMeal()
    {
        Run(new Dictionary<string, string> { { "Maps/Camp", CampScene("").Replace("</Level>", Note) }, { "PremadeUnits", Units.Replace("Practice", "Clean") },
            { "CampActivities", "<CampActivities>" + CleanNote + "</CampActivities>" } }, cut =>
        {
            cut = NextScene(cut);
            cut.campActivitiesScript.executeNextActivity();     // the conversation starts and ends the night
            Assert.Contains("running endCampActivities() in CutSceneScript", Logger.consoleLog);
            Assert.Equal(3, Util.food);
            Assert.Empty(Host.Errors);
        });
    }

    [Fact]
    public void ALoadedConversationWithoutRepliesGoesOnToTheNextActivity()
    {
        Dictionary<string, string> files = AnnAndBo("Clean", Practice("8").Replace("<Practice>", CleanNote + "<Practice>"));
        files["Maps/Introduction"] = files["Maps/Introduction"].Replace("</Level>", Note);
        Run(files, cut =>
        {
            cut = NextScene(cut);
            Assert.Equal(new[] { "Bo practices." }, RunNight(cut));   // shown after Ann's conversation
            Assert.Equal(6, Util.food);                          // 8 from each, less the meal of 5 each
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
            ItemBoxScript rope = cut.reserveInvScript.invButton1.GetComponent<ItemBoxScript>();
            rope.buttonClicked();
            rope.optionsGiveClicked();     // then Ann's button: the Rope goes to her
            cut.reserveInvScript.unitButton1.GetComponent<UnitInvButtonScript>().buttonClicked();
            Assert.Equal(new[] { "Rope" }, Ann(cut).inventory.ConvertAll(i => i.itemName));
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

    // A roster that a conversation empties (Ann dismissed from roster 1) is saved on entering
    // Day 2 and read back empty by Day 2's start.
    [Fact]
    public void EmptiedRosterIsSavedAndReadBackEmpty()
    {
        const string intro = "<Level mapname=\"Introduction\" maptype=\"Cut Scene\" nextbattle=\"Day 2\"><NewRoster num=\"0\">Ann</NewRoster><NewRoster num=\"1\">Ann</NewRoster>"
            + "<Narration>-DIA:leave-</Narration><Dialogue trigger=\"none\" convID=\"leave\"><Branch num=\"0\">/Farewell.<Action>DismissByName/Ann,1</Action>"
            + "<Reply>Bye./NewBranch/1</Reply></Branch><Branch num=\"1\">/Gone.</Branch></Dialogue></Level>";
        const string ann = "<PremadeUnits><Allies><Unit loadID=\"Ann\" name=\"Ann\" category=\"character\"/></Allies></PremadeUnits>";
        Run(new Dictionary<string, string> { { "Maps/Introduction", intro }, { "Maps/Day 2", Day2 }, { "PremadeUnits", ann } }, cut =>
        {
            cut.dialogueMenuScript.reply0.clickedReply();
            for (int i = 0; i < 60; i++) Player.Frame();
            cut.dialogueMenuScript.clickedMenu();
            Assert.Empty(Util.getRoster(1));
            cut = NextScene(cut);          // -> Day 2, saved in slot 0 and read back
            Assert.Equal("Day 2", Util.currScene);
            Assert.Equal(new List<int> { Ann(cut).uniqueID }, Util.getRoster(0));
            Assert.Empty(Util.getRoster(1));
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

    static LoadedCharacter Ann(CutSceneScript cut) => Unit(cut, "Ann");
    static LoadedCharacter Unit(CutSceneScript cut, string name) => cut.passLoadedCharacters().Find(u => u.getName() == name);
}
