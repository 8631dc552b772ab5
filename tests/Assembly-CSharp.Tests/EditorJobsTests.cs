using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Xml;
using UnityEngine;
using Xunit;

// The campaign editor and the map editor, reached as a user reaches them: the
// title screen's Campaign Editor button (TitleScreenScript.goToCampaignEditor), then the handlers
// that the editors' buttons hold. Each test runs on its own temp folders.
public class EditorJobsTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), "editor-jobs-" + Guid.NewGuid().ToString("N"));
    readonly string home = Environment.GetEnvironmentVariable("HOME");

    public void Dispose()
    {
        // the game's own static state that a test run leaves behind (a campaign being tested, an editor's scene)
        Util.testing = false;
        Util.returnToPostTest = "";
        Util.sceneSetting = "";
        Util.setCampaign("Telepath Tourney");
        Host.Reset();
        Environment.SetEnvironmentVariable("HOME", home);
        if (Directory.Exists(root)) Directory.Delete(root, true);
    }

    CampaignEditor OpenEditor()
    {
        SoundManager.player = null;
        SteamManager.manager = null;
        Player.Setup(Player.FindResources(), root);
        Host.LogToConsole = false;
        Logger.clearLog();
        Util.setCampaign("Telepath Tourney");      // a native campaign: the editor opens on its browser
        Player.Load("Title Screen");
        for (int i = 0; i < 600 && !Logger.consoleLog.Contains("   ...currMenu: Main Menu"); i++) Player.Frame();
        Host.Find<TitleScreenScript>().goToCampaignEditor();
        Frames(2);
        Assert.Equal("Campaign Editor", Host.ActiveScene);
        return Host.Find<CampaignEditor>();
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Player.Frame();
    }

    static void MakeCampaign(CampaignEditor ed, string name, string desc)
    {
        ed.newCampaign();
        ed.campaignNameField.text = name;
        ed.campaignDescField.text = desc;
        ed.validateCampaignName();
    }

    static string CampaignPath(string name)
    {
        return Util.getCustomContentPath("Custom Campaigns/" + name);
    }

    // A drag on the map as the tiles report it: the mouse comes in from the invisible quad,
    // presses on the first tile, passes over each, and is released (Update then bakes or checks).
    static void Drag(MapEditorScript me, params int[] tiles)
    {
        me.overInvisiQuad();
        me.clickTile(tiles[0]);
        foreach (int t in tiles) me.overTile(t);
        Host.QueueMouseButton(0);
        Frames(3);
    }

    static XmlElement ReadLevel(string file)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(file);
        return doc.DocumentElement;
    }

    static List<string> Texts(XmlElement level, string tag)
    {
        return level.GetElementsByTagName(tag).Cast<XmlNode>().Select(n => n.InnerText).ToList();
    }

    // the class, first name, species and gender of the character that the map editor holds on a tile
    static string[] Placed(MapEditorScript me, int tile)
    {
        LoadedCharacter unit = me.getUnitOfCategoryOnSpace(tile, "character", -1);
        return new[] { unit.charClass, unit.charName[0], unit.raceAndGender[0], unit.raceAndGender[1] };
    }

    // A new map of a new campaign, "Sky Keep", with the new map window filled in and validated.
    MapEditorScript NewMap(string name, int width, int height)
    {
        CampaignEditor ed = OpenEditor();
        MakeCampaign(ed, "Sky Keep", "A keep in the sky");
        ed.newMap();
        Frames(2);
        Assert.Equal("MapEditor", Host.ActiveScene);
        MapEditorScript me = Host.Find<MapEditorScript>();
        me.mapNameField.text = name;
        me.mapWidthField.text = width.ToString();
        me.mapHeightField.text = height.ToString();
        me.validateNewMapFields();
        return me;
    }

    // A new map of a new campaign with the Generate Map window open, the randomizers seeded.
    MapEditorScript GenerateWindow(string name, int width, int height)
    {
        MapEditorScript me = NewMap(name, width, height);
        me.hideMapSettingsWindow();
        Host.Seed(7);
        Util.setSeed(7);
        me.showGenMapWindow();
        return me;
    }

    // Back in the campaign editor the map is a battle scene; its slot opens it again, and it is
    // saved anew in place of its file.
    static MapEditorScript OpenAgainAndSave(MapEditorScript me, string name, string file)
    {
        me.goToCampaignEditor();
        Frames(2);
        CampaignEditor ed = Host.Find<CampaignEditor>();
        Assert.Equal(name + " (Battle)", ed.sceneButton2.nameText.text);
        ed.sceneButton2.clickedOpen();
        Frames(2);
        me = Host.Find<MapEditorScript>();
        Assert.Equal(name + " successfully loaded!", me.mainText.text);
        File.Delete(file);
        me.clickSave();
        return me;
    }

    [Fact]
    public void CampaignIsMadeOpenedFromTheEditorsListAndTested()
    {
        CampaignEditor ed = OpenEditor();
        MakeCampaign(ed, "Sky Keep", "A keep in the sky");

        string path = CampaignPath("Sky Keep");
        Assert.True(ed.xmlLoader.loadXMLFrom(Util.getPathForCampaignXML("Sky Keep", "CampaignInfo", "")));
        Assert.Equal("Sky Keep", ed.xmlLoader.parsedCampaignInfo.campaignName);
        Assert.Equal("A keep in the sky", ed.xmlLoader.parsedCampaignInfo.description);
        Assert.Equal("Introduction", ed.xmlLoader.parsedCampaignInfo.firstScene);
        Assert.True(File.Exists(path + "/Maps/Introduction.xml"));
        Assert.Equal("Introduction (Cut Scene)", ed.sceneButton1.nameText.text);

        // A second campaign is opened at once; the first is opened again from the list.
        MakeCampaign(ed, "Moor", "A wet moor");
        Assert.Equal("Current campaign: Moor", ed.campaignDisplayText.text);
        ed.showOpenCampaignWindow();
        List<string> listed = new List<string> { ed.campaignButtonText1.text, ed.campaignButtonText2.text, ed.campaignButtonText3.text };
        Assert.Contains("Sky Keep", listed);
        ed.selectCampaign(listed.IndexOf("Sky Keep"));
        ed.confirmCampaign();
        Assert.Equal("Current campaign: Sky Keep", ed.campaignDisplayText.text);
        Assert.Equal("Sky Keep", Util.currCampaign);

        // Test it: the test window's scene list starts with the Introduction, a cut scene.
        ed.testCampaign();
        ed.testCampaignScript.scenesWindow.selectScene(0);
        ed.testCampaignScript.loadTestScene();
        Frames(3);
        Assert.Equal("Cut Scene", Host.ActiveScene);
        Assert.True(Util.testing);
        Assert.Equal("Campaign Editor", Util.returnToPostTest);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CampaignNamesAreCheckedAndARenameMovesTheFolder()
    {
        CampaignEditor ed = OpenEditor();
        MakeCampaign(ed, "Sky Keep", "A keep in the sky");

        MakeCampaign(ed, "Sky/Keep", "x");
        Assert.Equal("Error: your campaign name contains a forbidden character! Please fix to continue.", ed.newCampaignErrorText.text);
        MakeCampaign(ed, "Sky Keep", "again");
        Assert.Equal("Error: this campaign already exists! Please choose a different name.", ed.newCampaignErrorText.text);
        MakeCampaign(ed, "Moor", "");
        Assert.Equal("Please enter a description for your campaign.", ed.newCampaignErrorText.text);
        Assert.False(Directory.Exists(CampaignPath("Moor")));
        Assert.Equal("Current campaign: Sky Keep", ed.campaignDisplayText.text);

        ed.clickedRenameCampaign();
        ed.renameCampaignField.text = "High Keep";
        ed.renameDescField.text = "Higher now";
        ed.validateRenaming();
        Assert.False(Directory.Exists(CampaignPath("Sky Keep")));
        Assert.True(File.Exists(CampaignPath("High Keep") + "/Maps/Introduction.xml"));
        Assert.Equal("Current campaign: High Keep", ed.campaignDisplayText.text);
        Assert.True(ed.xmlLoader.loadXMLFrom(Util.getPathForCampaignXML("High Keep", "CampaignInfo", "")));
        Assert.Equal("Higher now", ed.xmlLoader.parsedCampaignInfo.description);

        // Back from a sub-editor, the renamed campaign is published with its description; a
        // changed description alone is published too.
        ed.newMap();
        Frames(2);
        Host.Find<MapEditorScript>().goToCampaignEditor();
        Frames(2);
        ed = Host.Find<CampaignEditor>();
        Assert.Equal("Higher now", Publish(ed));
        ed.clickedRenameCampaign();
        ed.renameDescField.text = "Highest";
        ed.validateRenaming();
        Assert.Equal("Highest", Publish(ed));
        Assert.Empty(Host.Errors);
    }

    // The Publish button: the Workshop's answers come back within the frames that run meanwhile;
    // answers the description of the campaign's one Workshop item.
    static string Publish(CampaignEditor ed)
    {
        ed.commenceUpload();
        Assert.True(SpinWait.SpinUntil(() => { Player.Frame(); return ed.uploadingText.text == "Success!"; }, 10000), ed.uploadingText.text);
        string item = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Workshop", "items"), "details.json", SearchOption.AllDirectories).Single();
        return JsonDocument.Parse(File.ReadAllText(item)).RootElement.GetProperty("Description").GetString();
    }

    // A new campaign, its name typed into the focused name field, has its defaults; its
    // Introduction opens from the first scene slot and takes narration.
    [Fact]
    public void NewCampaignsIntroductionOpensFromItsSlotAndTakesNarration()
    {
        CampaignEditor ed = OpenEditor();
        ed.newCampaign();
        Frames(1);                   // the name field takes the focus
        Host.QueueText("Sky Keep");
        Frames(1);
        ed.campaignDescField.text = "A keep in the sky";
        ed.validateCampaignName();
        Assert.Equal("Current campaign: Sky Keep", ed.campaignDisplayText.text);
        Assert.DoesNotContain(Logger.consoleLog, line => line.Contains("experienced error"));

        ed.sceneButton1.clickedOpen();
        Frames(2);
        Assert.Equal("Cut Scene Editor", Host.ActiveScene);
        CutSceneEditorScript cs = Host.Find<CutSceneEditorScript>();
        cs.showEditNarrationWindow();
        cs.editNarrationField.text = "Dawn breaks.";
        cs.validateEditNarrationField();
        cs.clickSave();
        Assert.Contains("<Narration>Dawn breaks.</Narration>", File.ReadAllText(CampaignPath("Sky Keep") + "/Maps/Introduction.xml"));
        Assert.Empty(Host.Errors);
    }

    // The campaign editor's sort button: in either order each scene is listed with its own type,
    // and its slot opens that type's editor.
    [Fact]
    public void SortedScenesKeepTheirTypesAndOpenTheirEditors()
    {
        MapEditorScript me = NewMap("Ambush", 4, 3);
        me.hideMapSettingsWindow();
        me.clickSave();
        me.goToCampaignEditor();
        Frames(2);
        Host.Find<CampaignEditor>().newCutScene();
        Frames(2);
        CutSceneEditorScript cs = Host.Find<CutSceneEditorScript>();
        cs.sceneNameField.text = "Camp";
        cs.validateNewSceneFields();
        cs.clickSave();
        cs.goToCampaignEditor();
        Frames(2);
        Host.Find<CampaignEditor>().sceneButton1.clickedOpen();       // the Introduction leads to Camp
        Frames(2);
        cs = Host.Find<CutSceneEditorScript>();
        cs.showSceneSettingsWindow();
        cs.sceneSettingsNextSceneField.text = "Camp";
        cs.validateSceneSettingsFields();
        cs.clickSave();
        cs.goToCampaignEditor();
        Frames(2);

        CampaignEditor ed = Host.Find<CampaignEditor>();
        foreach (string[] order in new[] { new[] { "Camp (Cut Scene)", "Ambush (Battle)" }, new[] { "Ambush (Battle)", "Camp (Cut Scene)" } })
        {
            ed.sortButtonClicked();      // scene order, then alphabetical
            Assert.Equal(order, new[] { ed.sceneButton2.nameText.text, ed.sceneButton3.nameText.text });
        }
        ed.sceneButton2.clickedOpen();
        Frames(2);
        Assert.Equal("MapEditor", Host.ActiveScene);
        Assert.Empty(Host.Errors);
    }

    static List<BattleSpace> Terrain(MapEditorScript me) => PathFindingTests.privateField<List<BattleSpace>>(me, "terrain");

    // Lava is a hazard: every Lava tile of the map is liquid
    static void AssertLavaIsLiquid(MapEditorScript me)
    {
        List<BattleSpace> lava = Terrain(me).Where(t => t.tileset == "Lava").ToList();
        Assert.NotEmpty(lava);
        Assert.All(lava, t => Assert.Equal("liquid", t.phase));
    }

    [Fact]
    public void MapIsMadePaintedPopulatedSavedAndOpenedAgain()
    {
        MapEditorScript me = NewMap("Ridge", 4, 3);
        me.mapSettingsNextSceneField.text = "Introduction";
        me.validateMapSettingsFields();

        me.selectPalette("Dirt");
        Drag(me, 1);                 // Dirt at row 0, column 1
        Drag(me, 11);                // and in the corner: it bakes to dirt-grassOuterTL
        Assert.Equal("cliffFill", Terrain(me)[11].fillID);   // its TileData row's fillType
        me.enterElevationUpMode();
        Drag(me, 5);                 // row 1, column 1 raised
        me.showNewUnitWindow();
        me.selectNewUnit(0);         // the first unit button: "Hero"
        Drag(me, 6);
        me.showNewObjWindow();
        me.selectNewUnit(0);         // the first object button: "Crate"
        Drag(me, 9);
        me.enterNewLightMode();
        Drag(me, 7);
        me.clickSave();
        Assert.Equal("Ridge.xml successfully saved!", me.mainText.text);

        string file = CampaignPath("Sky Keep") + "/Maps/Ridge.xml";
        XmlElement level = ReadLevel(file);
        Assert.Equal("Introduction", level.GetAttribute("nextbattle"));
        Assert.Equal("1", level.GetAttribute("maxplayers"));
        Assert.Equal(new[] { "A,Grass", "B,Dirt" }, Texts(level, "Tileset"));
        Assert.Equal(new[] { "A.g,B.e,A.g,A.g", "A.g,A.h,A.g,A.g", "A.g,A.g,A.g,B.ak" }, Texts(level, "Row"));
        Assert.Equal(new[] { "1,1,1,1", "1,2,1,1", "1,1,1,1" }, Texts(level, "RowElev"));
        Assert.Equal(new[] { "0,99,Crate,2,1,None,None", "0,0,Hero,1,2,,None" }, Texts(level, "Unit"));
        XmlElement light = (XmlElement)level.GetElementsByTagName("Light")[0];
        Assert.Equal("1", light.GetAttribute("y"));
        Assert.Equal("3", light.GetAttribute("x"));

        me = OpenAgainAndSave(me, "Ridge", file);
        XmlElement again = ReadLevel(file);
        foreach (string tag in new[] { "Tileset", "Row", "RowElev", "Unit", "Army" })
            Assert.Equal(Texts(level, tag), Texts(again, tag));
        Assert.Equal(light.OuterXml, again.GetElementsByTagName("Light")[0].OuterXml);

        // A new map made next in the editor starts without the light.
        me.showNewMapWindow();
        me.mapNameField.text = "Pass";
        me.validateNewMapFields();
        me.hideMapSettingsWindow();
        me.clickSave();
        Assert.Empty(ReadLevel(CampaignPath("Sky Keep") + "/Maps/Pass.xml").GetElementsByTagName("Light"));

        // Played from the campaign editor's test window, the map's units are on the field.
        me.goToCampaignEditor();
        Frames(2);
        CampaignEditor ed = Host.Find<CampaignEditor>();
        ed.testCampaign();
        ed.testCampaignScript.scenesWindow.selectScene(1);
        ed.testCampaignScript.loadTestScene();
        Frames(60);
        Assert.Equal("Battle", Host.ActiveScene);
        BattlefieldScript field = Host.Find<BattlefieldScript>();
        Assert.Equal("Hero", field.getTopTargetDataAtCoords(1, 2)?.loadID);
        Assert.Equal("Crate", field.getTopTargetDataAtCoords(2, 1)?.loadID);
        Assert.Empty(Host.Errors);
    }

    // The map editor's row and column tools: a row deleted under a crate leaves the hero below
    // it on the space it moves up to, and a column added at the right edge copies each row's last
    // tile into that row.
    [Fact]
    public void DeletedRowAndColumnAddedAtTheEdgeKeepUnitsAndTilesInTheirRows()
    {
        MapEditorScript me = NewMap("Ridge", 4, 3);
        me.hideMapSettingsWindow();
        me.enterElevationUpMode();
        Drag(me, 3);                 // row 0, column 3 raised
        me.showNewUnitWindow();
        me.selectNewUnit(0);         // "Hero"
        Drag(me, 9);                 // row 2, column 1
        me.showNewObjWindow();
        me.selectNewUnit(0);         // "Crate"
        Drag(me, 4);                 // row 1, column 0

        me.enterDeleteRowMode();
        me.clickTile(4);
        Assert.Equal("character", me.getUnitOfCategoryOnSpace(5, "character", -1).category);    // row 1, column 1
        me.enterNewColumnMode();
        me.clickTile(3);
        me.clickSave();
        Assert.Equal(new[] { "1,1,1,2,2", "1,1,1,1,1" }, Texts(ReadLevel(CampaignPath("Sky Keep") + "/Maps/Ridge.xml"), "RowElev"));
        Assert.Empty(Host.Errors);
    }

    // A column deleted under a hero and a light takes only what stands in it: the crate and the two
    // lights to its right (the second of size 5) move one column left, each keeping its own size,
    // and the hero and the light in the bottom row left of it stay; the save and the editor agree.
    [Fact]
    public void DeletedColumnTakesOnlyTheUnitsAndLightsStandingInIt()
    {
        MapEditorScript me = NewMap("Ridge", 4, 3);
        me.hideMapSettingsWindow();
        me.enterNewLightMode();
        foreach (int space in new[] { 1, 2, 3, 8, 9 }) Drag(me, space);   // row 0, columns 1 to 3; row 2, columns 0 and 1
        Drag(me, 3);                 // its properties window
        me.lightSizePropertyField.text = "5";
        me.validateLightPropertiesFields();
        me.showNewUnitWindow();
        me.selectNewUnit(0);         // "Hero"
        Drag(me, 1);                 // row 0, column 1
        Drag(me, 8);                 // row 2, column 0
        me.showNewObjWindow();
        me.selectNewUnit(0);         // "Crate"
        Drag(me, 2);                 // row 0, column 2

        me.enterDeleteColumnMode();
        me.clickTile(1);
        Assert.Equal("object", me.getUnitOfCategoryOnSpace(1, "object", -1).category);         // row 0, column 1
        Assert.Equal("character", me.getUnitOfCategoryOnSpace(6, "character", -1).category);   // row 2, column 0
        me.clickSave();
        XmlElement level = ReadLevel(CampaignPath("Sky Keep") + "/Maps/Ridge.xml");
        Assert.Equal(new[] { "0,99,Crate,0,1,None,None", "0,0,Hero,2,0,,None" }, Texts(level, "Unit"));
        List<string> saved = level.GetElementsByTagName("Light").Cast<XmlElement>().Select(l => l.GetAttribute("y") + "," + l.GetAttribute("x") + "," + l.GetAttribute("size")).ToList();
        Assert.Equal(new[] { "0,1,2", "0,2,5", "2,0,2" }, saved);
        Assert.Equal(saved, PathFindingTests.privateField<List<GameObject>>(me, "lights").Select(l => l.GetComponent<PointLightScript>().info).Select(li => li.coords[0] + "," + li.coords[1] + "," + li.size).OrderBy(c => c));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GeneratedMapIsSavedWithItsDeploymentSpots()
    {
        MapEditorScript me = GenerateWindow("Wilds", 5, 4);
        // no object groups and one army group of Squires and Knights beside the player's deployment spots
        foreach (var field in new[] { me.genObjs1NumField, me.genObjs2NumField, me.genObjs3NumField, me.genGroup2NumField, me.genGroup3NumField })
            field.text = "";
        me.genGroup1NumField.text = "4";
        me.genGroup1LvlField.text = "1";
        me.genGroup1ClassesField.text = "Squire/Knight";
        me.genGroup1SpeciesField.text = "Human";
        me.validateGenerateMapFields();
        Assert.Equal("New terrain generated! Now edit terrain and place units.", me.mainText.text);
        me.clickSave();

        XmlElement level = ReadLevel(CampaignPath("Sky Keep") + "/Maps/Wilds.xml");
        Assert.Equal(4, Texts(level, "Row").Count);
        Assert.All(Texts(level, "Row"), row => Assert.DoesNotContain(".,", row + ","));     // every tile with its character
        Assert.All(Texts(level, "RowElev"), row => Assert.Equal(5, row.Split(',').Length));
        List<string> units = Texts(level, "Unit");
        int spots = me.deploySpawnsPicker.getValue();
        Assert.Equal(spots + 4, units.Count);
        Assert.All(units.Take(spots), u => Assert.StartsWith("0,0,FromPlayerRoster,", u));
        Assert.Contains(units, u => u.StartsWith("0,1,Generate:Squire/"));
        Assert.Contains(units, u => u.StartsWith("0,1,Generate:Knight/"));
        Assert.Empty(Host.Errors);
    }

    // A 3x2 map, whose deployment run reaches the centre tile, asked for more generated units
    // than it has free tiles: the map is still made and saved.
    [Fact]
    public void GeneratedArmyLargerThanTheMapIsStillGenerated()
    {
        MapEditorScript me = GenerateWindow("Nook", 3, 2);
        foreach (var field in new[] { me.genObjs1NumField, me.genObjs2NumField, me.genObjs3NumField, me.genGroup2NumField, me.genGroup3NumField })
            field.text = "";
        me.genGroup1NumField.text = "8";
        me.genGroup1LvlField.text = "1";
        me.genGroup1ClassesField.text = "Squire";
        me.genGroup1SpeciesField.text = "Human";
        me.validateGenerateMapFields();
        Assert.Equal("New terrain generated! Now edit terrain and place units.", me.mainText.text);
        me.clickSave();
        Assert.True(File.Exists(CampaignPath("Sky Keep") + "/Maps/Nook.xml"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GeneratedSnowMapWithLavaIsSavedAndOpenedWithItsTiles()
    {
        MapEditorScript me = GenerateWindow("Frost", 8, 6);
        // the window starts on Grass, Dirt and Water: Grass and Snow with Lava instead
        foreach (CheckBoxScript box in new[] { me.genDirtCheckBox, me.genSnowCheckBox, me.genWaterCheckBox, me.genLavaCheckBox })
            box.click();
        me.validateGenerateMapFields();
        Assert.Equal("New terrain generated! Now edit terrain and place units.", me.mainText.text);
        me.clickSave();

        string file = CampaignPath("Sky Keep") + "/Maps/Frost.xml";
        XmlElement level = ReadLevel(file);
        Assert.Equal(new[] { "A,Grass", "B,Snow", "C,Lava" }, Texts(level, "Tileset"));
        Assert.All(Texts(level, "Row"), row => Assert.DoesNotContain(".,", row + ","));     // every tile with its character
        AssertLavaIsLiquid(me);

        // Opened again from its slot, the map is saved with the same tiles.
        me = OpenAgainAndSave(me, "Frost", file);
        AssertLavaIsLiquid(me);
        XmlElement again = ReadLevel(file);
        foreach (string tag in new[] { "Tileset", "Row", "RowElev" })
            Assert.Equal(Texts(level, tag), Texts(again, tag));
        Assert.Empty(Host.Errors);
    }

    // Dirt and Grass, whose TileData rows name no phase, are solid ground once painted or filled.
    [Fact]
    public void PaintedAndFilledTilesWithoutAPhaseAreSolid()
    {
        MapEditorScript me = NewMap("Ridge", 4, 3);
        me.hideMapSettingsWindow();
        me.selectPalette("Dirt");
        Drag(me, 5);                 // row 1, column 1
        Assert.Equal("solid", Terrain(me)[5].phase);
        me.enterFillMode();
        me.selectPalette("Grass");
        Assert.All(Terrain(me), t => Assert.Equal("solid", t.phase));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MapEditorRefusesBadInputAndKeepsElevationInRange()
    {
        MapEditorScript me = NewMap("", 4, 3);
        Assert.Equal("Your map needs a name!", me.mainText.text);
        me.mapNameField.text = "Flat";
        me.mapWidthField.text = "0";
        me.validateNewMapFields();
        Assert.Equal("Your map needs both a width and a height greater than 0!", me.mainText.text);
        me.mapWidthField.text = "2";
        me.mapHeightField.text = "2";
        me.validateNewMapFields();
        me.hideMapSettingsWindow();

        // the generated army may not be the player's army
        me.showGenMapWindow();
        me.deployArmyPicker.passData(1, "0-1", 1);
        me.validateGenerateMapFields();
        Assert.Equal("Generate Army # cannot be the same as Player Army #!", me.mainText.text);
        me.hideGenMapWindow();

        // elevation goes no lower than 0: a second lowering is skipped
        me.enterElevationDownMode();
        Drag(me, 0);
        Drag(me, 0);
        me.clickSave();
        Assert.Equal(new[] { "0,1", "1,1" }, Texts(ReadLevel(CampaignPath("Sky Keep") + "/Maps/Flat.xml"), "RowElev"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GeneratedHumanFighterIsPlacedFromTheGeneratedUnitWindowAndSaved()
    {
        MapEditorScript me = NewMap("Ridge", 4, 3);
        me.hideMapSettingsWindow();
        me.showNewUnitWindow();
        me.showGeneratedUnitWindow();
        me.generatedUnitClassField.text = "Fighter";
        me.generatedUnitNameField.text = "Rook";
        me.generatedUnitSpeciesField.text = "Human";
        me.generatedUnitGenderField.text = "Male";
        me.generatedUnitFactionField.text = "Bandits";
        me.generatedUnitLevelRangeField.text = "1";
        me.validateGeneratedUnit();
        Assert.Equal("Click spaces to place the unit; click units to edit.", me.mainText.text);
        Host.Seed(7);                // the unit is generated as it is placed
        Util.setSeed(7);
        Drag(me, 6);                 // row 1, column 2
        string[] rook = { "Fighter", "Rook", "Human", "Male" };
        Assert.Equal(rook, Placed(me, 6));
        me.clickSave();

        string file = CampaignPath("Sky Keep") + "/Maps/Ridge.xml";
        Assert.Equal(new[] { "0,0,Generate:Fighter/Rook/Human/Male/Bandits/1/true/0/0,1,2,,None" }, Texts(ReadLevel(file), "Unit"));

        // opened again from its slot in the campaign editor, the map generates the unit anew
        me = OpenAgainAndSave(me, "Ridge", file);
        Assert.Equal(rook, Placed(me, 6));
        Assert.Empty(Host.Errors);
    }
}
