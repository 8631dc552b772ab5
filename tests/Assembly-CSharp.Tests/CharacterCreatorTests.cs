using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Job 18: the character creator, reached from the campaign editor's New Character button
// (CampaignEditor.newCharacter loads "Character Creator"): a unit built step by step, saved to
// the campaign's PremadeUnits.xml, listed in the campaign editor and opened again from there.
public class CharacterCreatorTests : EditorTest
{
    [Fact]
    public void UnitBuiltInTheCreatorIsSavedToTheCampaign()
    {
        EditorRun.OpenCampaignEditor(root, "Test");
        Util.setSeed(18);
        EditorRun.Editor<CampaignEditor>().newCharacter();
        EditorRun.Frames(2);
        Assert.Equal("Character Creator", Host.ActiveScene);
        CreateCharacterScript creator = EditorRun.Editor<CreateCharacterScript>();

        // the wizard's steps, each confirmed by its window's button: a generic unit, its
        // species and class (the game's libraries: Resources/XML/Species, Classes), gender,
        // name, stat growths, stats, skills and inventory, then the review and Save
        creator.chooseUniqueVsGeneric("Generic");
        creator.chooseSpecies("Human");
        creator.chooseClass(0);
        creator.chooseGender("Male");
        creator.firstNameField.text = "Guard";
        creator.lastNameField.text = "";
        creator.validateCharNameField();
        creator.confirmStatGrowths();
        creator.confirmStats();
        creator.skillsField.text = "Strike";
        creator.validateSkills();
        creator.validateInvCounterattacks();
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

    static int LoadButton(CreateCharacterScript creator, string loadID)
    {
        Button[] buttons = { creator.charBtn0, creator.charBtn1, creator.charBtn2, creator.charBtn3, creator.charBtn4, creator.charBtn5, creator.charBtn6, creator.charBtn7 };
        int found = Array.FindIndex(buttons, b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == loadID);
        Assert.True(found >= 0, loadID + " is not in the load window");
        return found;
    }
}
