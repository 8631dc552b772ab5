using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The cut scene editor, reached from the campaign editor's New Scene button
// (CampaignEditor.newCutScene loads "Cut Scene Editor"). A scene is named, given frames and
// narration, a conversation and a script written in the dialogue/script editor, and a shop with
// its prices, saved into the campaign's Maps folder; back in the campaign editor the scene's
// button opens it again, read back through CutSceneScript.newScene and LoadLevel as the editor
// loads it.
public class CutSceneEditorTests : EditorTest
{
    [Fact]
    public void SceneWrittenInTheEditorIsSavedAndLoadedBack()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        EditorRun.Editor<CampaignEditor>().newCutScene();
        EditorRun.Frames(2);
        Assert.Equal("Cut Scene Editor", Host.ActiveScene);
        CutSceneEditorScript editor = EditorRun.Editor<CutSceneEditorScript>();

        editor.sceneNameField.text = "Meeting";
        editor.validateNewSceneFields();
        editor.showEditNarrationWindow();
        editor.editNarrationField.text = "Dawn breaks.";
        editor.validateEditNarrationField();
        editor.newFrame();
        Step(editor, 1);
        editor.showEditNarrationWindow();
        editor.editNarrationField.text = "They meet.";
        editor.validateEditNarrationField();

        // a conversation written in the dialogue/script editor
        editor.showDialogueEditor();
        DialogueScriptEditorScript dialogues = editor.dialogueEditorScript;
        dialogues.createNewDialogue();
        dialogues.newDialogueConvIDField.text = "Greeting";
        dialogues.validateNewDialogueFields();   // no trigger: "None"
        dialogues.addNewClicked("Dialogue", 0, 0);
        dialogues.showEditBranchWindow(0, 0, 0);
        dialogues.editBranchSpeakerField.text = "Ana";
        dialogues.editBranchTextField.text = "Well met.";
        dialogues.validateEditBranchFields();
        // and a script of one action
        dialogues.showNewScriptWindow();
        dialogues.newScriptNameField.text = "Reward";
        dialogues.validateNewScriptFields();
        dialogues.addNewClicked("Script", 0, 0);
        dialogues.showEditActionWindow(0, -1, -1, 0, 0);
        dialogues.editActionTypeField.text = "SetVal";
        dialogues.editActionParamsField.text = "Gold,+,5";
        dialogues.validateEditActionFields();
        editor.hideDialogueEditor();
        // and a shop with its prices
        editor.showEditShopsWindow();
        editor.createNewShop();
        editor.shopNameInputField.text = "Stall";
        editor.costMultInputField.text = "150";
        editor.sellingPriceInputField.text = "40";
        editor.validateEditShopWindow();
        editor.clickSave();
        EditorRun.Frames(1);

        string saved = Path.Combine(EditorRun.CampaignPath("Test"), "Maps", "Meeting.xml");
        Assert.True(File.Exists(saved), EditorRun.Log());
        string xml = File.ReadAllText(saved);
        Assert.True(xml.Contains("Dawn breaks.|They meet.") && xml.Contains("convID=\"Greeting\"") && xml.Contains("Ana/Well met.") && xml.Contains("SetVal/Gold,+,5"), xml + EditorRun.Log());

        // back to the campaign editor (no next scene: the prompt's Proceed), and the scene's
        // button there opens it again in a new editor
        editor.exitEditor();
        editor.skipNextScene();
        EditorRun.Frames(2);
        Assert.Equal("Campaign Editor", Host.ActiveScene);
        EditorRun.Editor<CampaignEditor>().clickedSlot("Scene", 1);   // 0 is always "Introduction"
        EditorRun.Frames(2);
        Assert.Equal("Cut Scene Editor", Host.ActiveScene);
        editor = EditorRun.Editor<CutSceneEditorScript>();
        Assert.Equal("Test: Meeting", editor.campaignText.text);
        Assert.Equal(new List<string> { "Dawn breaks.", "They meet." }, editor.cutSceneScript.shareData().loadedNarration);
        Dialogue greeting = Assert.Single(LoadLevel.dialogue);
        Assert.Equal("Greeting", greeting.convID);
        Assert.Equal("Ana", greeting.branches[0].speakerName);
        Assert.Equal("Well met.", greeting.branches[0].text);
        Script reward = Assert.Single(LoadLevel.scripts);
        Assert.Equal("Reward", reward.scriptName);
        Assert.Equal(new List<string> { "SetVal/Gold,+,5" }, reward.actions);
        ShopData stall = Assert.Single(LoadLevel.shops);
        Assert.Equal(("Stall", 150, 40), (stall.name, stall.costPercent, stall.baseSalePricePercent));
        Assert.Empty(Host.Errors);
    }

    // A scene needs a name; a frame moves by its Move buttons, but never into the last slot;
    // leaving with no next scene asks first.
    [Fact]
    public void FramesMoveWithinTheSceneAndANamelessSceneIsRefused()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        EditorRun.Editor<CampaignEditor>().newCutScene();
        EditorRun.Frames(2);
        CutSceneEditorScript editor = EditorRun.Editor<CutSceneEditorScript>();
        editor.validateNewSceneFields();
        Assert.Equal("Your cut scene needs a name!", editor.mainText.text);

        editor.sceneNameField.text = "Order";
        editor.validateNewSceneFields();
        Write(editor, "A");
        editor.newFrame();
        Step(editor, 1);
        Write(editor, "B");
        editor.newFrame();
        Step(editor, 1);
        Write(editor, "C");
        editor.moveFrame(1);         // the last frame: refused
        Step(editor, -2);
        editor.moveFrame(1);         // A after B
        editor.moveFrame(1);         // into the last slot: refused
        editor.clickSave();
        string xml = File.ReadAllText(Path.Combine(EditorRun.CampaignPath("Test"), "Maps", "Order.xml"));
        Assert.True(xml.Contains("<Narration>B|A|C</Narration>"), xml);

        editor.exitEditor();
        Assert.Equal(1f, editor.nextScenePromptWindowCG.alpha);
        Assert.Equal("Cut Scene Editor", Host.ActiveScene);
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // A shop and a menu edited again: a shop's price expression that is kept while the window is
    // confirmed unchanged and replaced by a plain number typed later, and a menu button's warning
    // confirmed twice, which the scene saves once.
    [Fact]
    public void ReeditedShopAndMenuButtonAreSavedWithTheirLatestValues()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        EditorRun.Editor<CampaignEditor>().newCutScene();
        EditorRun.Frames(2);
        CutSceneEditorScript editor = EditorRun.Editor<CutSceneEditorScript>();
        editor.sceneNameField.text = "Market";
        editor.validateNewSceneFields();
        string saved = Path.Combine(EditorRun.CampaignPath("Test"), "Maps", "Market.xml");

        editor.showEditShopsWindow();
        editor.createNewShop();
        editor.shopNameInputField.text = "Stall";
        editor.costMultInputField.text = "-VAL:price-";
        editor.validateEditShopWindow();
        editor.editShop(0);
        editor.validateEditShopWindow();
        editor.clickSave();
        Assert.Contains("costPercent=\"-VAL:price-\"", File.ReadAllText(saved));
        editor.editShop(0);
        editor.costMultInputField.text = "150";
        editor.validateEditShopWindow();

        editor.showEditMenusWindow();
        editor.createNewMenu();
        editor.menuNameInputField.text = "Main";
        editor.showEditMenuButtonWindow(0);
        editor.menuButtonNameInputField.text = "Buy";
        editor.menuButtonRunsInputField.text = "Pay";
        editor.menuButtonGrayOutInputField.text = "gold/0-10/Too poor";
        editor.validateEditMenuButtonWindow();
        editor.validateEditMenuWindow();
        editor.editMenu(0);
        editor.editMenuButtonSlot("Menu", 0, 0);
        editor.validateEditMenuButtonWindow();
        editor.validateEditMenuWindow();
        editor.clickSave();

        string xml = File.ReadAllText(saved);
        Assert.True(xml.Contains("costPercent=\"150\"") && xml.Contains("grayOut=\"gold/0-10/Too poor\""), xml + EditorRun.Log());
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // A branch of seven actions opened in the dialogue editor: the Remove button of the one action
    // on the second page removes that action.
    [Fact]
    public void ActionRemovedFromTheSecondPageOfABranchIsTheOneShown()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        string actions = "";
        for (int i = 0; i < 7; i++) actions += "<Action>SetVal/n,=," + i + "</Action>";
        File.WriteAllText(Path.Combine(EditorRun.CampaignPath("Test"), "Maps", "Talk.xml"), "<Level mapname=\"Talk\" maptype=\"Cut Scene\" nextbattle=\"\">"
            + "<Narration>Hi.</Narration><Dialogue trigger=\"none\" convID=\"a\"><Branch num=\"0\">/Hello." + actions + "</Branch></Dialogue></Level>");
        CampaignEditor campaignEditor = EditorRun.Editor<CampaignEditor>();
        campaignEditor.showOpenCampaignWindow();
        campaignEditor.selectCampaign(0);
        campaignEditor.confirmCampaign();
        campaignEditor.clickedSlot("Scene", 1);   // 0 is always "Introduction"
        EditorRun.Frames(2);
        CutSceneEditorScript editor = EditorRun.Editor<CutSceneEditorScript>();

        editor.showDialogueEditor();
        DialogueScriptEditorScript dialogues = editor.dialogueEditorScript;
        dialogues.showEditBranchWindow(0, 0, 0);
        dialogues.editBranchActionsPicker.increment(1);
        dialogues.incrementActionsPage();
        dialogues.removeActionReplySlot("Action", 0, 0, 0);
        Assert.Equal(new List<string> { "SetVal/n,=,0", "SetVal/n,=,1", "SetVal/n,=,2", "SetVal/n,=,3", "SetVal/n,=,4", "SetVal/n,=,5" },
            dialogues.getDialogue()[0].branches[0].actions);
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // The dialogue/script editor from the campaign editor's Global Dialogue button: a script for
    // the whole campaign, saved to PersistentDialogue.xml on leaving, and read back from it when
    // the campaign is opened again.
    [Fact]
    public void CampaignWideScriptIsSavedAndReadBackWhenTheCampaignOpens()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        CampaignEditor campaignEditor = EditorRun.Editor<CampaignEditor>();
        campaignEditor.editPersistentDialogue();
        DialogueScriptEditorScript dialogues = campaignEditor.dialogueEditorScript;
        dialogues.showNewScriptWindow();
        dialogues.newScriptNameField.text = "Heal All";
        dialogues.validateNewScriptFields();
        dialogues.addNewClicked("Script", 0, 0);
        dialogues.showEditActionWindow(0, -1, -1, 0, 0);
        dialogues.editActionTypeField.text = "SetVal";
        dialogues.editActionParamsField.text = "Healed,=,1";
        dialogues.validateEditActionFields();
        campaignEditor.exitDialogueEditor();
        Assert.Equal(0f, campaignEditor.dialogueEditorCG.alpha);
        Assert.Contains("SetVal/Healed,=,1", File.ReadAllText(Path.Combine(EditorRun.CampaignPath("Test"), "PersistentDialogue.xml")));

        campaignEditor.showOpenCampaignWindow();
        campaignEditor.selectCampaign(0);
        campaignEditor.confirmCampaign();
        campaignEditor.editPersistentDialogue();
        Script script = Assert.Single(dialogues.getScripts());
        Assert.Equal("Heal All", script.scriptName);
        Assert.Equal(new List<string> { "SetVal/Healed,=,1" }, script.actions);
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    static void Write(CutSceneEditorScript editor, string text)
    {
        editor.showEditNarrationWindow();
        editor.editNarrationField.text = text;
        editor.validateEditNarrationField();
    }

    // the frame picker's Next/Prev. buttons: the picker moves, then the editor's handler
    static void Step(CutSceneEditorScript editor, int by)
    {
        editor.framePicker.increment(by);
        editor.incrementFrame(by);
    }
}

// A test of an editor: its own temp folder for the game's data and home, cleared afterwards.
public abstract class EditorTest : IDisposable
{
    protected readonly string root = Path.Combine(Path.GetTempPath(), "editor-test-" + Guid.NewGuid().ToString("N"));
    readonly string home = Environment.GetEnvironmentVariable("HOME");

    public void Dispose()
    {
        EditorRun.Reset();
        Environment.SetEnvironmentVariable("HOME", home);
        if (Directory.Exists(root)) Directory.Delete(root, true);
    }
}

/// <summary>Starts the editors as the Player does, on a campaign of the test's own.</summary>
static class EditorRun
{
    public static string CampaignPath(string name)
    {
        return Util.getCustomContentPath("Custom Campaigns/" + name);
    }

    // The game started at the title screen as the Player starts it; its Campaign Editor button
    // (goToCampaignEditor) and the editor's Open Campaign window (showOpenCampaignWindow,
    // selectCampaign, confirmCampaign) open the campaign, a folder with the smallest
    // CampaignInfo.xml that LoadXML reads.
    public static void OpenCampaignEditor(string root, string campaign)
    {
        Reset();
        Player.Setup(Player.FindResources(), root);
        Host.LogToConsole = false;
        Logger.clearLog();
        string path = CampaignPath(campaign);
        Directory.CreateDirectory(Path.Combine(path, "Maps"));
        File.WriteAllText(Path.Combine(path, "CampaignInfo.xml"),
            "<CampaignInfo><Name txt=\"" + campaign + "\"/><Description txt=\"A test.\"/><FirstScene txt=\"Introduction\"/></CampaignInfo>");
        Player.Load("Title Screen");
        for (int i = 0; i < 600 && !Logger.consoleLog.Contains("   ...currMenu: Main Menu"); i++) Player.Frame();
        Editor<TitleScreenScript>().goToCampaignEditor();
        Frames(2);
        Assert.Equal("Campaign Editor", Host.ActiveScene);
        CampaignEditor campaignEditor = Editor<CampaignEditor>();
        campaignEditor.showOpenCampaignWindow();
        campaignEditor.selectCampaign(0);
        campaignEditor.confirmCampaign();
        Assert.Equal(campaign, Util.currCampaign);
    }

    // The game's statics that a run through the title screen and the editors leaves set, back as
    // a new process has them.
    public static void Reset()
    {
        Host.Reset();
        Util.currCampaign = "";
        Util.sceneSetting = "";
        Util.playedIntroMovie = false;
        Util.currScene = "";
        Util.lastClasses = new List<string>();      // the classes generated last, which the creator's class list leaves out
        SoundManager.player = null;
        SteamManager.manager = null;
        // the level last parsed (a level that fails to load leaves LoadLevel's lists as they were)
        foreach (System.Reflection.FieldInfo f in typeof(LoadLevel).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        typeof(LoadLevel).TypeInitializer?.Invoke(null, null);
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Player.Frame();
    }

    public static T Editor<T>() where T : Component
    {
        T found = Host.Find<T>();
        Assert.True(found != null, typeof(T).Name + " not found; " + Log());
        return found;
    }

    public static string Log()
    {
        string errors = string.Join("\n", Host.Errors);
        string log = string.Join("\n", Logger.consoleLog);
        return errors + "\n---\n" + (log.Length > 6000 ? log.Substring(log.Length - 6000) : log);
    }
}
