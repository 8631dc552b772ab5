using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The character creator, reached from the campaign editor's New Character button
// (CampaignEditor.newCharacter loads "Character Creator"): a unit built step by step, saved to
// the campaign's PremadeUnits.xml, listed in the campaign editor and opened again from there.
public class CharacterCreatorTests : EditorTest
{
    [Fact]
    public void UnitBuiltInTheCreatorIsSavedToTheCampaign()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        EditorRun.Editor<CampaignEditor>().newCharacter();
        EditorRun.Frames(2);
        Assert.Equal("Character Creator", Host.ActiveScene);
        CreateCharacterScript creator = EditorRun.Editor<CreateCharacterScript>();

        // the wizard's steps, each confirmed by its window's button: a generic unit, its
        // species and class (the game's libraries: Resources/XML/Species, Classes), gender,
        // name, stat growths, stats, skills and inventory, then the review and Save
        Util.setSeed(1);             // the class buttons list the classes shuffled; the stat growths are drawn too
        Build(creator, "Generic", 0, "Male", "Guard", "");
        creator.saveCharacter();
        Assert.Equal("Saved!", creator.savedText.text);
        System.Xml.XmlDocument units = new System.Xml.XmlDocument();
        units.Load(Path.Combine(EditorRun.CampaignPath("Test"), "PremadeUnits.xml"));
        System.Xml.XmlElement unit = (System.Xml.XmlElement)units.GetElementsByTagName("u")[0];
        Assert.Equal("Guard/", unit.GetAttribute("loadID"));
        Assert.Equal("true", unit.GetAttribute("isGeneric"));
        Assert.Equal("Human", unit.GetAttribute("race"));
        Assert.Equal("Male", unit.GetAttribute("sex"));
        Assert.Equal("Fighter", unit.GetAttribute("charClass"));
        Assert.Equal("Fighter_Male", unit.GetAttribute("spriteSet"));
        Assert.Equal("Strike", unit.GetAttribute("skills"));
        Assert.Matches("^(Health|Strength),[1-3]/(Health|Strength),[1-3]/Energy,0/", unit.GetAttribute("statGrowths"));   // Fighter's 4 growth points over its two stats

        // the campaign editor lists it; its button opens it again in the creator
        creator.goToCampaignEditor();
        EditorRun.Frames(2);
        Assert.Equal("Campaign Editor", Host.ActiveScene);
        EditorRun.Editor<CampaignEditor>().clickedSlot("Character", 0);
        EditorRun.Frames(2);
        Assert.Equal("Character Creator", Host.ActiveScene);
        creator = EditorRun.Editor<CreateCharacterScript>();
        Assert.Equal("Guard", creator.firstNameField.text);
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // Nothing is saved before the character is complete (reviewed); saved again under the same
    // name, the unit replaces its entry (matched by loadID) rather than adding a second one.
    [Fact]
    public void OnlyACompleteUnitIsSavedAndSavingAgainReplacesIt()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        EditorRun.Editor<CampaignEditor>().newCharacter();
        EditorRun.Frames(2);
        CreateCharacterScript creator = EditorRun.Editor<CreateCharacterScript>();
        string file = Path.Combine(EditorRun.CampaignPath("Test"), "PremadeUnits.xml");
        creator.saveCharacter();
        Assert.False(File.Exists(file));

        creator.showLoadCharWindow();
        creator.selectNewUnit(LoadButton(creator, "Scout"));
        creator.saveCharacter();
        creator.saveCharacter();
        string saved = File.ReadAllText(file);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(saved, "loadID=\"Rin/Ash\""));
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // A unique Fighter carrying an item goes through her portrait and barks to the review, whose
    // character screen shows the item; a generic Squire (a class without forced growth stats)
    // follows. Both are saved and opened again from the creator's load window.
    [Fact]
    public void UniqueUnitWithAnItemAndAGenericSquireAreSavedAndOpenedAgain()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        EditorRun.Editor<CampaignEditor>().newCharacter();
        EditorRun.Frames(2);
        CreateCharacterScript creator = EditorRun.Editor<CreateCharacterScript>();
        Build(creator, "Unique", 0, "Female", "Ada", "Tonic");
        creator.validateDeploymentBarks();
        creator.validateAttackBarks();
        creator.validateHealBarks();
        creator.validateBuildBarks();
        creator.validateVictoryBarks();
        creator.validateDefeatBarks();
        creator.validateCampActivities();
        creator.saveCharacter();
        creator.newCharacter();
        Build(creator, "Generic", 1, "Female", "Tom", "");
        creator.saveCharacter();
        string saved = File.ReadAllText(Path.Combine(EditorRun.CampaignPath("Test"), "PremadeUnits.xml"));
        Assert.Matches("isGeneric=\"false\"[^>]*loadID=\"Ada/\"[^>]*charClass=\"Fighter\"[^>]*inventory=\"Tonic\"", saved);
        Assert.Matches("isGeneric=\"true\"[^>]*loadID=\"Tom/\"[^>]*charClass=\"Squire\"", saved);

        creator.showLoadCharWindow();
        creator.selectNewUnit(LoadButton(creator, "Ada/"));
        Assert.Equal("Tonic", creator.invField.text);
        creator.selectNewUnit(LoadButton(creator, "Tom/"));
        Assert.Equal("Tom", creator.firstNameField.text);
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // An inventory entry that names no item of Items.xml is refused with the step's error, and
    // the wizard stays at the inventory step.
    [Fact]
    public void UnknownItemInTheInventoryIsRefused()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        EditorRun.Editor<CampaignEditor>().newCharacter();
        EditorRun.Frames(2);
        CreateCharacterScript creator = EditorRun.Editor<CreateCharacterScript>();
        Build(creator, "Generic", 0, "Male", "Guard", "Tonic/Moonstone Flute");
        Assert.Equal("Error: could not find an item in Items.xml corresponding to the name Moonstone Flute! Fix to proceed.", creator.invErrorText.text);
        Assert.True(Host.Errors.Count == 0, EditorRun.Log());
    }

    // The wizard's steps from unique or generic to the inventory, a human of the class on the given button.
    static void Build(CreateCharacterScript creator, string uniqueOrGeneric, int classButton, string gender, string firstName, string inventory)
    {
        creator.chooseUniqueVsGeneric(uniqueOrGeneric);
        creator.chooseSpecies("Human");
        creator.chooseClass(classButton);
        creator.chooseGender(gender);
        if (uniqueOrGeneric == "Unique") creator.confirmPortrait();
        creator.firstNameField.text = firstName;
        creator.lastNameField.text = "";
        creator.validateCharNameField();
        creator.confirmStatGrowths();
        creator.confirmStats();
        creator.skillsField.text = "Strike";
        creator.validateSkills();
        creator.invField.text = inventory;
        creator.validateInvCounterattacks();
    }

    static int LoadButton(CreateCharacterScript creator, string loadID)
    {
        Button[] buttons = { creator.charBtn0, creator.charBtn1, creator.charBtn2, creator.charBtn3, creator.charBtn4, creator.charBtn5, creator.charBtn6, creator.charBtn7 };
        int found = Array.FindIndex(buttons, b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == loadID);
        Assert.True(found >= 0, loadID + " is not in the load window");
        return found;
    }
}
