using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// A cut scene, its console and the campaign editor's reference screen, run as the game joins
// them. "Telepath Tourney" (Resources/XML/Telepath Tourney) starts with the cut scene
// "Introduction": a frame of narration, then the conversation "Welcome"
// (a portrait that walks to its place, two replies). "Yes." leads to a branch that sets a value
// and runs the script "Enter" on the condition that the value is 1, which names "Arrival" the next
// scene; its one reply ends the conversation and the scene. "Not yet." leads to a branch that
// leaves the next scene unnamed.
public class CutSceneJobsTests
{
    const string MainMenuReached = "   ...currMenu: Main Menu";

    // The title screen's new game loads the campaign's first cut scene; a click on the
    // background shows the conversation; the reply buttons and a click on the dialogue box run it
    // to its next-scene reply, after which the fader loads "Arrival" and the game was saved for it.
    [Fact]
    public void CutSceneRunsItsDialogueConditionAndNextScene()
    {
        Run(root =>
        {
            CutSceneScript cut = NewGame(root);
            Assert.Equal("Introduction", Util.currScene);
            Assert.True(cut.usingItemsAllowed);                 // <Condition>Use Items,true</Condition>
            Assert.Equal("The telepaths gather for the tourney.", cut.narrationText.text);

            DialogueMenuScript dialogue = cut.dialogueMenuScript;
            cut.clickedBackground();
            Frames(150);
            Assert.Equal("Welcome", dialogue.getCurrConvID());
            Assert.Equal("Mira", dialogue.speakerText.text);
            Assert.Equal("Are you ready to enter the tourney?", dialogue.text.text);
            Assert.NotNull(dialogue.getPortrait("Mira"));         // AddPortrait/Mira, then MovePortrait/Mira,4,0,300 to peg 4
            Assert.Equal(new Vector2(4 * dialogue.movePegLength - 210f, 0f), dialogue.getPortraitTransform("Mira").anchoredPosition);
            Assert.Equal("Yes.", dialogue.reply0.replyText.text);
            Assert.Equal("Not yet.", dialogue.reply1.replyText.text);

            dialogue.reply0.clickedReply();
            Frames(150);
            Assert.Equal("Then follow me.", dialogue.text.text);
            Assert.Equal(1, ActionRunner.getIntValue("ready"));
            Assert.Equal("Arrival", LoadLevel.levelInfo["nextbattle"]);   // IfValRun/ready,=,1,Enter

            dialogue.clickedMenu();
            for (int i = 0; i < 300 && Host.Find<CutSceneScript>() == cut; i++) Player.Frame();
            Assert.Equal("Cut Scene", Host.ActiveScene);
            Assert.Equal("Arrival", Util.currScene);
            Assert.Equal("The arena gates open.", Host.Find<CutSceneScript>().narrationText.text);
            Assert.Equal("Arrival", SaveLoad.loadGame(1, false).scene);
            Assert.Empty(Host.Errors);
        });
    }

    // A portrait sent on two moves and removed while they still run: both moves go with it, and the
    // frames after run without a script error.
    [Fact]
    public void RemovedPortraitTakesAllItsQueuedMovesWithIt()
    {
        const string talk = "<Level mapname=\"Talk\" maptype=\"Cut Scene\" nextbattle=\"\"><Narration>-DIA:a-</Narration>"
            + "<Dialogue trigger=\"none\" convID=\"a\"><Branch num=\"0\">/Hello.<Action>AddPortrait/Mira</Action><Action>MovePortrait/Mira,4,0,300</Action>"
            + "<Action>MovePortrait/Mira,8,0,300</Action><Action>RemovePortrait/Mira</Action><Reply>Done./NextScene</Reply></Branch></Dialogue></Level>";
        CampaignTestRun.Run(new Dictionary<string, string> { { "Maps/Introduction", CampaignTestRun.Intro("Talk") }, { "Maps/Talk", talk } }, cut =>
        {
            cut = CampaignTestRun.NextScene(cut);        // Introduction -> Talk, which opens "a"
            Frames(150);
            Assert.Null(cut.dialogueMenuScript.getPortrait("Mira"));
            Assert.Empty(Host.Errors);
        });
    }

    // A conversation whose only branch has no replies, opened as the scene starts: it runs its
    // action and ends at once, without a script error or a dialogue box left open, and a click
    // goes on to the next frame of narration.
    [Fact]
    public void ConversationWithoutRepliesEndsAsItStarts()
    {
        const string talk = "<Level mapname=\"Talk\" maptype=\"Cut Scene\" nextbattle=\"\"><Narration>-DIA:a-|After.</Narration>"
            + "<Dialogue trigger=\"none\" convID=\"a\"><Branch num=\"0\">/Hello.<Action>SetVal/met,=,1</Action></Branch></Dialogue></Level>";
        CampaignTestRun.Run(new Dictionary<string, string> { { "Maps/Introduction", CampaignTestRun.Intro("Talk") }, { "Maps/Talk", talk } }, cut =>
        {
            cut = CampaignTestRun.NextScene(cut);        // Introduction -> Talk, which opens "a"
            Frames(150);
            Assert.Equal(1, ActionRunner.getIntValue("met"));
            Assert.False(cut.dialogueMenuScript.isAcceptingInputs());
            cut.clickedBackground();
            Frames(150);
            Assert.Equal("After.", cut.narrationText.text);
            Assert.Empty(Host.Errors);
        });
    }

    // The other reply skips the condition's script: no next scene is named, so the scene's end
    // goes back to the title screen.
    [Fact]
    public void CutSceneWithoutNextSceneReturnsToTitle()
    {
        Run(root =>
        {
            CutSceneScript cut = NewGame(root);
            cut.clickedBackground();
            Frames(150);
            cut.dialogueMenuScript.reply1.clickedReply();
            Frames(150);
            Assert.Equal("Come back when you are.", cut.dialogueMenuScript.text.text);
            Assert.Equal(0, ActionRunner.getIntValue("ready"));
            cut.dialogueMenuScript.clickedMenu();
            for (int i = 0; i < 300 && Host.ActiveScene == "Cut Scene"; i++) Player.Frame();
            Assert.Equal("Title Screen", Host.ActiveScene);
            Assert.Empty(Host.Errors);
        });
    }

    // "~" opens the cut scene's console; the typed line, ended by Enter, runs as an action.
    // A line that is no action is logged as such and closes the console, leaving the scene as it was.
    [Fact]
    public void ConsoleRunsTypedAction()
    {
        Run(root =>
        {
            CutSceneScript cut = NewGame(root);
            TypeInConsole(cut, "Hello there\n");
            Assert.Contains("Error: Hello there is not a recognized action type!", Logger.consoleLog);
            Assert.False(cut.consoleScript.isActive);
            Assert.Equal("Introduction", Util.currScene);

            TypeInConsole(cut, "NewScene/Arrival\n");
            for (int i = 0; i < 300 && Host.Find<CutSceneScript>() == cut; i++) Player.Frame();
            Assert.Equal("Arrival", Util.currScene);
            Assert.Equal("The arena gates open.", Host.Find<CutSceneScript>().narrationText.text);
            Assert.Empty(Host.Errors);
        });
    }

    // The action FadeMusic (typed in the console) fades the music to its level of the music volume,
    // however the sound volume is set, and stays there.
    [Fact]
    public void FadeMusicLandsOnTheMusicVolume()
    {
        Run(root =>
        {
            CutSceneScript cut = NewGame(root);
            SoundManager.player.setGlobalMusicVolume(0.5f);
            SoundManager.player.setGlobalSoundVolume(0.8f);
            TypeInConsole(cut, "FadeMusic/1,8\n");
            Frames(120);
            Assert.Equal(0.5f, SoundManager.player.musicSource01.volume, 3);
            Assert.Empty(Host.Errors);
        });
    }

    // A conversation that loads another (LoadConv): the loaded one's actions all run, including
    // those after its Wait.
    [Fact]
    public void LoadedConversationRunsAllItsActionsAfterAWait()
    {
        const string talk = "<Level mapname=\"Talk\" maptype=\"Cut Scene\" nextbattle=\"\"><Narration>-DIA:a-</Narration>"
            + "<Dialogue trigger=\"none\" convID=\"a\"><Branch num=\"0\">/Hello.<Action>LoadConv/b</Action></Branch></Dialogue>"
            + "<Dialogue trigger=\"none\" convID=\"b\"><Branch num=\"0\">/Wait here.<Action>Wait/0.1</Action>"
            + "<Action>SetVal/x,=,1</Action><Action>SetVal/y,=,1</Action><Reply>Done./NextScene</Reply></Branch></Dialogue></Level>";
        CampaignTestRun.Run(new Dictionary<string, string> { { "Maps/Introduction", CampaignTestRun.Intro("Talk") }, { "Maps/Talk", talk } }, cut =>
        {
            cut = CampaignTestRun.NextScene(cut);        // Introduction -> Talk, which opens "a" and so "b"
            Frames(60);
            Assert.Equal("b", cut.dialogueMenuScript.getCurrConvID());
            Assert.Equal(1, ActionRunner.getIntValue("x"));
            Assert.Equal(1, ActionRunner.getIntValue("y"));
            Assert.Empty(Host.Errors);
        });
    }

    // A conversation's list actions: CombineLists joins the first list with every other list
    // named, and a reverse CullListByList keeps the entries that the second list also holds.
    [Fact]
    public void ListActionsCombineEveryListAndReverseCullKeepsCommonEntries()
    {
        const string lists = "<Level mapname=\"Lists\" maptype=\"Cut Scene\" nextbattle=\"\"><Narration>-DIA:a-</Narration>"
            + "<Dialogue trigger=\"none\" convID=\"a\"><Branch num=\"0\">/Lists.<Action>SetList/a,1|2</Action><Action>SetList/b,3</Action>"
            + "<Action>SetList/c,4</Action><Action>CombineLists/a,b|c,all</Action><Action>CloneList/all,kept</Action>"
            + "<Action>SetList/wanted,4|2</Action><Action>CullListByList/kept,wanted,true</Action><Reply>Done./NextScene</Reply></Branch></Dialogue></Level>";
        CampaignTestRun.Run(new Dictionary<string, string> { { "Maps/Introduction", CampaignTestRun.Intro("Lists") }, { "Maps/Lists", lists } }, cut =>
        {
            cut = CampaignTestRun.NextScene(cut);        // Introduction -> Lists, which opens "a"
            Frames(60);
            Assert.Equal(new List<string> { "1", "2", "3", "4" }, ActionRunner.getList("all"));
            Assert.Equal(new List<string> { "2", "4" }, ActionRunner.getList("kept"));
            Assert.Empty(Host.Errors);
        });
    }

    // A script's GetDate counts on from the start date that SetStartDate gave (day 15 of the tenth
    // of ten 28-day months): 30 days later is day 17 of the first month of the next year.
    [Fact]
    public void GetDateCountsFromTheStartDayIntoTheNextYear()
    {
        const string talk = "<Level mapname=\"Talk\" maptype=\"Cut Scene\" nextbattle=\"\"><Narration>-DIA:a-</Narration>"
            + "<Dialogue trigger=\"none\" convID=\"a\"><Branch num=\"0\">/Hello.<Action>SetStartDate/15,10,4452</Action>"
            + "<Action>GetDate/30</Action><Reply>Done./NextScene</Reply></Branch></Dialogue></Level>";
        CampaignTestRun.Run(new Dictionary<string, string> { { "Maps/Introduction", CampaignTestRun.Intro("Talk") }, { "Maps/Talk", talk } }, cut =>
        {
            try
            {
                cut = CampaignTestRun.NextScene(cut);
                Frames(60);
                Assert.Equal("17", ActionRunner.getStringValue("CalendarDay"));
                Assert.Equal("Unimensis", ActionRunner.getStringValue("CalendarMonth"));
                Assert.Equal("4453", ActionRunner.getStringValue("CalendarYear"));
                Assert.Empty(Host.Errors);
            }
            finally { Util.setStartDate(1, 1, 4452); }
        });
    }

    // A script's AddStatus then RemoveStatus of Clarity and Stunned leaves the unit's stats as they
    // were: the game saved for the next scene keeps her Accuracy and Drowning Res.
    [Fact]
    public void RemovedStatusesGiveBackTheirStats()
    {
        const string units = "<PremadeUnits><Allies><Unit loadID=\"Ann\" name=\"Ann\" category=\"character\" stats=\"Accuracy,100/Drowning Res.,10\"/></Allies></PremadeUnits>";
        const string talk = "<Level mapname=\"Talk\" maptype=\"Cut Scene\" nextbattle=\"After\"><Narration>-DIA:a-</Narration>"
            + "<Dialogue trigger=\"none\" convID=\"a\"><Branch num=\"0\">/Hello.<Action>AddStatus/Ann,Clarity</Action><Action>AddStatus/Ann,Stunned</Action>"
            + "<Action>RemoveStatus/Ann,Clarity</Action><Action>RemoveStatus/Ann,Stunned</Action><Reply>Done./NextScene</Reply></Branch></Dialogue></Level>";
        CampaignTestRun.Run(new Dictionary<string, string> { { "Maps/Introduction", CampaignTestRun.Intro("Talk") }, { "Maps/Talk", talk },
            { "Maps/After", "<Level mapname=\"After\" maptype=\"Cut Scene\"><Narration>Later.</Narration></Level>" }, { "PremadeUnits", units } }, cut =>
        {
            cut = CampaignTestRun.NextScene(cut);
            Frames(60);
            cut.dialogueMenuScript.clickedMenu();
            for (int i = 0; i < 300 && Util.currScene != "After"; i++) Player.Frame();
            LoadedCharacter ann = new LoadedCharacter();
            ann.convert(SaveLoad.loadGame(0, false).savedCharacters.Find(c => c.loadID == "Ann"));
            Assert.Equal(100, ann.stats["Accuracy"]);
            Assert.Equal(10, ann.stats["Drowning Res."]);
            Assert.Empty(Host.Errors);
        });
    }

    static void TypeInConsole(CutSceneScript cut, string line)
    {
        Host.QueueButton("~");
        Frames(3);
        Assert.True(cut.consoleScript.isActive);
        Host.QueueText(line);
        Frames(1);
    }

    // The campaign editor's reference screen lists the topics of XML/ActionsReplies; a
    // topic shows its entries, an entry its description and parameters; back returns to the root.
    [Fact]
    public void ReferenceScreenListsAndShowsTopics()
    {
        Run(root =>
        {
            StartTitle(root);
            Host.Find<TitleScreenScript>().goToCampaignEditor();
            Frames(3);
            Assert.Equal("Campaign Editor", Host.ActiveScene);
            ReferenceScreenScript reference = Host.Find<ReferenceScreenScript>();
            reference.toggleReferenceScreen();
            Assert.Equal(1f, reference.referenceScreenCG.alpha);
            Assert.Equal("Trigger", reference.topicBtn0.textField.text);     // the file's first type
            Assert.Equal(0f, reference.backButtonCG.alpha);

            Shown(reference, "Action").clickedTopic();
            Assert.Equal("Action", reference.categoryText.text);
            Assert.Equal(1f, reference.backButtonCG.alpha);
            Shown(reference, "SetVal").clickedTopic();
            Assert.Equal("Action > SetVal", reference.categoryText.text);
            Assert.Equal("Sets a custom int variable by an operation.", reference.describerDescText.text);
            Assert.Equal("Parameters: Variable, Operator, Operand", reference.describerParamsText.text);

            reference.clickedBack();
            reference.clickedBack();
            Assert.Equal("", reference.categoryText.text);
            Assert.Equal(0f, reference.backButtonCG.alpha);
            Assert.Empty(Host.Errors);
        });
    }

    // The shown topic button that reads the name (the page's buttons past its topics are hidden).
    static RefTopicScript Shown(ReferenceScreenScript reference, string name)
    {
        RefTopicScript[] buttons = { reference.topicBtn0, reference.topicBtn1, reference.topicBtn2, reference.topicBtn3, reference.topicBtn4,
            reference.topicBtn5, reference.topicBtn6, reference.topicBtn7, reference.topicBtn8, reference.topicBtn9,
            reference.topicBtn10, reference.topicBtn11, reference.topicBtn12, reference.topicBtn13 };
        return Array.Find(buttons, b => b.cg.alpha == 1f && b.textField.text == name);
    }

    static void Run(Action<string> test)
    {
        string root = Path.Combine(Path.GetTempPath(), "cutscene-" + Guid.NewGuid().ToString("N"));
        string home = Environment.GetEnvironmentVariable("HOME");
        try { test(root); }
        finally
        {
            Host.Reset();
            Environment.SetEnvironmentVariable("HOME", home);
            Directory.Delete(root, true);
        }
    }

    static void StartTitle(string root)
    {
        Player.Setup(Player.FindResources(), root);
        Host.LogToConsole = false;
        Logger.clearLog();
        Player.Load("Title Screen");
        for (int i = 0; i < 600 && !Logger.consoleLog.Contains(MainMenuReached); i++) Player.Frame();
    }

    // New game of "Telepath Tourney" in slot 1, run until the cut scene has faded in and shown
    // its first frame.
    static CutSceneScript NewGame(string root)
    {
        StartTitle(root);
        TitleScreenScript title = Host.Find<TitleScreenScript>();
        title.showNewGameWindow();
        title.selectCampaign(0);
        title.confirmCampaign();
        title.selectNewGameSlot(1);
        title.newGame();
        for (int i = 0; i < 600 && Host.ActiveScene != "Cut Scene"; i++) Player.Frame();
        Assert.Equal("Telepath Tourney", Util.currCampaign);
        Frames(120);
        return Host.Find<CutSceneScript>();
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Player.Frame();
    }
}
