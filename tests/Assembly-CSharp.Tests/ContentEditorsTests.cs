using System;
using System.IO;
using UnityEngine;
using Xunit;

// The campaign editor's item and skill editors (New Item / New Skill open them; Save
// writes Items.xml / Attacks.xml in the campaign folder; the item's and skill's buttons in the
// campaign editor open them again from those files), the map editor's armies editor and the
// audio browsers.
public class ContentEditorsTests : EditorTest
{
    [Fact]
    public void ItemAndSkillMadeInTheEditorsAreSavedAndOpenedAgain()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        CampaignEditor campaignEditor = EditorRun.Editor<CampaignEditor>();

        campaignEditor.newItem();
        ItemEditorScript items = campaignEditor.itemEditorScript;
        items.newItemNameField.text = "Tonic";
        items.newItemUsabilityField.text = "Head";     // a usability type of the editor's prompt
        items.validateNewItemFields();
        items.valueField.text = "30";
        items.descriptionField.text = "Restores vigour.";
        items.saveItem();
        campaignEditor.exitItemEditor();

        campaignEditor.newSkill();
        SkillEditorScript skills = campaignEditor.skillEditorScript;
        skills.newSkillNameField.text = "Fire Bolt";
        skills.newSkillElementField.text = "Shadow";     // an element of the editor's prompt
        skills.validateNewSkillFields();
        skills.maxRangeField.text = "3";
        skills.saveSkill();
        campaignEditor.exitSkillEditor();

        string campaign = EditorRun.CampaignPath("Test");
        string itemsXml = File.ReadAllText(Path.Combine(campaign, "Items.xml"));
        Assert.Contains("name=\"Tonic\" useableWith=\"Head\"", itemsXml);
        Assert.Contains("itemValue=\"30\"", itemsXml);
        string attacksXml = File.ReadAllText(Path.Combine(campaign, "Attacks.xml"));
        Assert.Contains("name=\"Fire Bolt\"", attacksXml);
        Assert.Contains("maxRange=\"3\"", attacksXml);

        campaignEditor.clickedSlot("Item", 0);
        Assert.Equal("Tonic", items.nameField.text);
        Assert.Equal("30", items.valueField.text);
        Assert.Equal("Restores vigour.", items.descriptionField.text);
        campaignEditor.exitItemEditor();
        campaignEditor.clickedSlot("Skill", 0);
        Assert.Equal("Fire Bolt", skills.nameField.text);
        Assert.Equal("3", skills.maxRangeField.text);
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // The item's stat rows and the skill's class and race requirements and particles reach the
    // saved files: a stat named in two rows keeps the later amount, a non-numeric amount is
    // skipped, and the rest of the item is still saved.
    [Fact]
    public void ItemStatRowsAndSkillRequirementsAreSaved()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        CampaignEditor campaignEditor = EditorRun.Editor<CampaignEditor>();

        campaignEditor.newItem();
        ItemEditorScript items = campaignEditor.itemEditorScript;
        items.newItemNameField.text = "Charm";
        items.newItemUsabilityField.text = "Head";
        items.validateNewItemFields();
        items.statName1Field.text = "Strength";
        items.statAmt1Field.text = "2";
        items.statName2Field.text = "Strength";
        items.statAmt2Field.text = "3";
        items.statName3Field.text = "Speed";
        items.statAmt3Field.text = "1a";
        items.saveItem();
        campaignEditor.exitItemEditor();

        campaignEditor.newSkill();
        SkillEditorScript skills = campaignEditor.skillEditorScript;
        skills.newSkillNameField.text = "Fire Bolt";
        skills.newSkillElementField.text = "Shadow";
        skills.validateNewSkillFields();
        skills.classReqField.text = "Fighter";
        skills.raceReqField.text = "Human";
        skills.particlesField.text = "Sparks";
        skills.saveSkill();
        campaignEditor.exitSkillEditor();

        string campaign = EditorRun.CampaignPath("Test");
        Assert.Contains("statPlus=\"Strength,3\"", File.ReadAllText(Path.Combine(campaign, "Items.xml")));
        string attacksXml = File.ReadAllText(Path.Combine(campaign, "Attacks.xml"));
        Assert.Contains("classReq=\"Fighter\"", attacksXml);
        Assert.Contains("raceReq=\"Human\"", attacksXml);
        Assert.Contains("particles=\"Sparks\"", attacksXml);
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // The map editor's Armies button and the window's confirm: a third army added (its slot's
    // default), the second renamed; the map saves them. Fewer than two armies is refused.
    [Fact]
    public void ArmiesEditedForAMapAreSavedWithIt()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        MapEditorScript map = NewMap();

        map.showArmiesWindow();
        ArmiesEditorScript armies = map.armiesEditorScript;
        Assert.True(armies.module1.active && !armies.module2.active);
        armies.module2.show();                      // the empty slot's add button
        armies.module1.nameField.text = "Raiders";
        map.confirmArmyChanges();
        Assert.Equal(0f, armies.cg.alpha);
        map.clickSave();

        System.Xml.XmlDocument level = new System.Xml.XmlDocument();
        level.Load(Path.Combine(EditorRun.CampaignPath("Test"), "Maps", "Field.xml"));
        System.Xml.XmlNodeList saved = level.GetElementsByTagName("Army");
        Assert.Equal(3, saved.Count);
        Assert.Equal("Raiders", ((System.Xml.XmlElement)saved[1]).GetAttribute("name"));
        Assert.Equal("Army 3", ((System.Xml.XmlElement)saved[2]).GetAttribute("name"));
        Assert.Equal("2", ((System.Xml.XmlElement)saved[2]).GetAttribute("num"));

        map.showArmiesWindow();
        armies.module1.clickDelete();
        armies.module2.clickDelete();
        map.confirmArmyChanges();
        Assert.Equal("Error: there must be at least two armies!", armies.errorText.text);
        Assert.Equal(1f, armies.cg.alpha);
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // The map editor's audio browser lists music: the game's own tracks (XML/AssetNames) and the
    // campaign's .ogg files. A slot's Choose writes its track into the map settings' music field,
    // which the map saves as its music track; a file of another kind is listed but refused.
    [Fact]
    public void MusicChosenInTheMapEditorsBrowserIsTheMapsTrack()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        string music = Path.Combine(EditorRun.CampaignPath("Test"), "Music");
        Directory.CreateDirectory(music);
        File.WriteAllBytes(Path.Combine(music, "Campfire.ogg"), new byte[0]);
        File.WriteAllBytes(Path.Combine(music, "Draft.wav"), new byte[0]);
        MapEditorScript map = NewMap();

        map.showMapSettingsWindow();
        map.showAudioBrowser();
        AudioBrowserScript audio = map.audioBrowserScript;
        Assert.Equal("Browse Music", audio.titleText.text);
        Slot(audio, "Humorous Interlude");     // a track of the game's own is listed
        Slot(audio, "[X] Custom/Draft").clickedOpen();
        Assert.StartsWith("Invalid content type!", audio.editorText.text);
        Assert.Equal("", map.mapSettingsMusicField.text);
        Slot(audio, "Custom/Campfire").clickedOpen();
        map.validateMapSettingsFields();
        map.clickSave();
        System.Xml.XmlDocument level = new System.Xml.XmlDocument();
        level.Load(Path.Combine(EditorRun.CampaignPath("Test"), "Maps", "Field.xml"));
        Assert.Equal("Custom/Campfire", level.DocumentElement.GetAttribute("musictrack"));
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // The browser's Play on one of the campaign's tracks, then on another: the other is played.
    [Fact]
    public void TwoCustomTracksPlayedInTheBrowserPlayOneAfterTheOther()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        string music = Path.Combine(EditorRun.CampaignPath("Test"), "Music");
        Directory.CreateDirectory(music);
        File.WriteAllBytes(Path.Combine(music, "Campfire.ogg"), new byte[0]);
        File.WriteAllBytes(Path.Combine(music, "March.ogg"), new byte[0]);
        MapEditorScript map = NewMap();

        map.showMapSettingsWindow();
        map.showAudioBrowser();
        Slot(map.audioBrowserScript, "Custom/Campfire").clickedPlay();
        EditorRun.Frames(5);
        Slot(map.audioBrowserScript, "Custom/March").clickedPlay();
        EditorRun.Frames(5);
        Assert.Equal("March", SoundManager.player.musicSource01.clip.name);
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // The cut scene editor's dialogue editor opens its own browser for a PlaySound action; the
    // sound chosen there is the action's parameter.
    [Fact]
    public void SoundChosenInTheDialogueEditorsBrowserGoesIntoItsAction()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        EditorRun.Editor<CampaignEditor>().newCutScene();
        EditorRun.Frames(2);
        CutSceneEditorScript editor = EditorRun.Editor<CutSceneEditorScript>();
        editor.sceneNameField.text = "Camp";
        editor.validateNewSceneFields();
        editor.showDialogueEditor();
        DialogueScriptEditorScript dialogues = editor.dialogueEditorScript;
        dialogues.showNewScriptWindow();
        dialogues.newScriptNameField.text = "Knock";
        dialogues.validateNewScriptFields();
        dialogues.addNewClicked("Script", 0, 0);
        dialogues.showEditActionWindow(0, -1, -1, 0, 0);
        dialogues.editActionTypeField.text = "PlaySound";
        dialogues.predictActionType();      // the type field's onValueChanged
        Assert.Equal("Browse Sound Effects", dialogues.audioBrowserScript.titleText.text);
        Slot(dialogues.audioBrowserScript, "woodKnock").clickedOpen();
        dialogues.validateEditActionFields();
        editor.hideDialogueEditor();
        editor.clickSave();
        EditorRun.Frames(1);
        Assert.Contains("PlaySound/woodKnock", File.ReadAllText(Path.Combine(EditorRun.CampaignPath("Test"), "Maps", "Camp.xml")));
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // The campaign editor's New Map: a map "Field" of 4 by 3 in the map editor.
    static MapEditorScript NewMap()
    {
        EditorRun.Editor<CampaignEditor>().newMap();
        EditorRun.Frames(2);
        MapEditorScript map = EditorRun.Editor<MapEditorScript>();
        map.mapNameField.text = "Field";
        map.mapWidthField.text = "4";
        map.mapHeightField.text = "3";
        map.validateNewMapFields();
        return map;
    }

    // The browser's slot (of the first page) that shows the name.
    static AudioBrowserSlotScript Slot(AudioBrowserScript audio, string name)
    {
        AudioBrowserSlotScript[] slots = { audio.btn0, audio.btn1, audio.btn2, audio.btn3, audio.btn4, audio.btn5, audio.btn6, audio.btn7,
            audio.btn8, audio.btn9, audio.btn10, audio.btn11, audio.btn12, audio.btn13, audio.btn14 };
        AudioBrowserSlotScript slot = Array.Find(slots, b => b.cg.alpha == 1f && b.nameText.text == name);
        Assert.True(slot != null, name + " is not listed");
        return slot;
    }

    // Only the usability types and elements of the game's guides (XML/ActionsReplies) make a new
    // item or skill; an item deleted from the campaign editor's list leaves its file.
    [Fact]
    public void UnknownKindsAreRefusedAndADeletedItemLeavesTheFile()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        CampaignEditor campaignEditor = EditorRun.Editor<CampaignEditor>();
        campaignEditor.newItem();
        ItemEditorScript items = campaignEditor.itemEditorScript;
        items.newItemNameField.text = "Rock";
        items.newItemUsabilityField.text = "Pocket";
        items.validateNewItemFields();
        Assert.Equal("You must give your item a valid usability type!", items.mainText.text);
        items.saveItem();
        Assert.Equal("You must have an item loaded to save it.", items.mainText.text);
        campaignEditor.exitItemEditor();

        campaignEditor.newSkill();
        SkillEditorScript skills = campaignEditor.skillEditorScript;
        skills.newSkillNameField.text = "Gust";
        skills.newSkillElementField.text = "Wind";
        skills.validateNewSkillFields();
        Assert.Equal("You must give your skill a valid element!", skills.mainText.text);
        campaignEditor.exitSkillEditor();
        string campaign = EditorRun.CampaignPath("Test");
        Assert.False(File.Exists(Path.Combine(campaign, "Items.xml")) || File.Exists(Path.Combine(campaign, "Attacks.xml")));

        foreach (string name in new[] { "Rope", "Torch" })
        {
            campaignEditor.newItem();
            items.newItemNameField.text = name;
            items.newItemUsabilityField.text = "Weapon Hand";
            items.validateNewItemFields();
            items.saveItem();
            campaignEditor.exitItemEditor();
        }
        campaignEditor.clickedSlot("Delete Item", 0);      // the first item button's Delete
        string doomed = campaignEditor.deleteSceneText.text.Replace("Delete ", "").Replace("?", "");
        string kept = doomed == "Rope" ? "Torch" : "Rope";
        Assert.Contains(doomed, new[] { "Rope", "Torch" });
        campaignEditor.clickedDelete();
        string itemsXml = File.ReadAllText(Path.Combine(campaign, "Items.xml"));
        Assert.DoesNotContain("name=\"" + doomed + "\"", itemsXml);
        Assert.Contains("name=\"" + kept + "\"", itemsXml);
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }
}
