using System;
using System.IO;
using UnityEngine;
using Xunit;

// Job 19: the campaign editor's item and skill editors (New Item / New Skill open them; Save
// writes Items.xml / Attacks.xml in the campaign folder; the item's and skill's buttons in the
// campaign editor open them again from those files), the map editor's armies editor and the
// audio browser.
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

    // The map editor's Armies button and the window's confirm: a third army added (its slot's
    // default), the second renamed; the map saves them. Fewer than two armies is refused.
    [Fact]
    public void ArmiesEditedForAMapAreSavedWithIt()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        EditorRun.Editor<CampaignEditor>().newMap();
        EditorRun.Frames(2);
        MapEditorScript map = EditorRun.Editor<MapEditorScript>();
        map.mapNameField.text = "Field";
        map.mapWidthField.text = "4";
        map.mapHeightField.text = "3";
        map.validateNewMapFields();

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

    // The audio browser as the cut scene editor's dialogue editor opens it for music: the
    // campaign's own .ogg files are listed and chosen into the action's field; a file of another
    // kind is listed but refused.
    [Fact]
    public void AudioBrowserListsTheCampaignsMusicAndRefusesOtherFiles()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        string music = Path.Combine(EditorRun.CampaignPath("Test"), "Music");
        Directory.CreateDirectory(music);
        File.WriteAllBytes(Path.Combine(music, "Campfire.ogg"), new byte[0]);
        File.WriteAllBytes(Path.Combine(music, "Draft.wav"), new byte[0]);
        EditorRun.Editor<CampaignEditor>().newCutScene();
        EditorRun.Frames(2);
        CutSceneEditorScript editor = EditorRun.Editor<CutSceneEditorScript>();
        editor.sceneNameField.text = "Camp";
        editor.validateNewSceneFields();
        editor.showDialogueEditor();
        DialogueScriptEditorScript dialogues = editor.dialogueEditorScript;

        dialogues.showAudioBrowser("Music");
        AudioBrowserScript audio = dialogues.audioBrowserScript;
        Assert.Equal("Browse Music", audio.titleText.text);
        // the folder's files in the order the disk lists them
        string[] listed = { audio.btn0.nameText.text, audio.btn1.nameText.text };
        int ogg = Array.IndexOf(listed, "Custom/Campfire"), wav = Array.IndexOf(listed, "[X] Custom/Draft");
        Assert.True(ogg >= 0 && wav >= 0, string.Join(", ", listed));
        audio.clickedSlot("Choose", ogg);
        Assert.Equal("Custom/Campfire", audio.attachedField.text);
        audio.clickedSlot("Choose", wav);
        Assert.Equal("Custom/Campfire", audio.attachedField.text);
        Assert.StartsWith("Invalid content type!", audio.editorText.text);
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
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
