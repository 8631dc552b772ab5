using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// A battle, started by the title screen's New Game (TitleScreenScript.newGame) of a campaign
// whose first scene is a battle (Util.resetGameValues, the starter save, the scene type that
// LoadLevel.getSceneType reads),
// on a custom campaign made here: a one-row map, the premade units "Hero" (army 0, human) and
// "Brute" (army 1, computer) of Resources/XML/PremadeUnits.xml and the skill "Strike" of
// Resources/XML/Attacks.xml. The player's part goes through the handlers the game gives it: the turn
// box's click, the hovered tile and the Submit of the selector (overTile, selectCurrSpace: a unit
// is selected, a move tile or an attack tile clicked), the skill button's click and End Turn.
// Items come from Resources/XML/Items.xml (the level's unit inventory, ItemGen) and are used from the
// character screen's item box; deployment runs from a roster that a cut scene fills; promotion
// follows the level-up screen to the promotion screen (Classes.xml: Squire, Knight; premade "Page").
public class BattleTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
    readonly string home = Environment.GetEnvironmentVariable("HOME");
    ControllerScript controller;
    BattlefieldScript field;

    public void Dispose()
    {
        Host.Reset();
        Environment.SetEnvironmentVariable("HOME", home);
        if (Directory.Exists(root)) Directory.Delete(root, true);
    }

    [Fact]
    public void MoveAttackEndTurnComputerTurnVictoryAndExperience()
    {
        StartBattle(4, "0,0,Hero,0,0,Right,None", "0,1,Brute,0,3,Left,None");
        LoadedCharacter hero = At(0, 0);
        Assert.Equal("Ada Hale", hero.getName());

        Click(0, 0);                        // select her
        Click(0, 2);                        // her move tile beside the enemy
        Frames(200);
        Assert.Equal(hero.uniqueID, At(0, 2).uniqueID);

        UseSkillOn(0, 3);                   // Strike: Strength 8 x strDmgFactor 1
        Assert.Equal(8, At(0, 3).stats["Damage"]);
        Assert.Equal(12, Unit(hero).stats["Experience"]);

        controller.endTurnButtonClicked();  // the computer's turn: the enemy strikes, its turn ends
        Frames(1500);
        Assert.Equal(4, Unit(hero).stats["Damage"]);
        Assert.Equal(-1, controller.winningArmy);

        controller.turnBox.boxClicked();    // the player's second turn
        Frames(10);
        Click(0, 2);
        UseSkillOn(0, 3);                   // the enemy falls: army 0 wins
        Assert.Null(At(0, 3));
        Assert.Equal(0, controller.winningArmy);
        Assert.Equal(51, Unit(hero).stats["Experience"]);

        // "Continue" (twice: the first click ends the tally) goes to the level's nextbattle and
        // saves the player's army with what it gained
        controller.victoryBox.boxClicked();
        controller.victoryBox.boxClicked();
        Assert.Equal("After", Util.currScene);
        SavedGame saved = SaveLoad.loadGame(0, false);
        LoadedCharacter kept = new LoadedCharacter();
        kept.convert(saved.savedCharacters.Find(c => c.uniqueID == hero.uniqueID));
        Assert.Equal(51, kept.stats["Experience"]);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AUnitMovesOnlyWithinItsSpeed()
    {
        StartBattle(6, "0,0,Hero,0,0,Right,None", "0,1,Brute,0,5,Left,None");
        int hero = At(0, 0).uniqueID;
        Click(0, 0);
        Click(0, 4);                        // four spaces: beyond her Speed 3, no move tile there
        Frames(100);
        Assert.Equal(hero, At(0, 0).uniqueID);
        Click(0, 3);                        // three spaces
        Frames(200);
        Assert.Equal(hero, At(0, 3).uniqueID);
        Assert.Null(At(0, 0));
        Assert.Empty(Host.Errors);
    }

    // The board turned (BattlefieldScript.adjustFacingSequences, which the camera's rotation calls)
    // turns the facings that a move ends in: of a path the keys' selector showed before, and of one
    // hovered after.
    [Fact]
    public void AMoveAfterTheBoardTurnsFacesTheTurnedWay()
    {
        StartBattle(8, "0,0,Hero,0,0,Right,None", "0,1,Brute,0,4,Left,None", "0,0,Page,0,7,Left,None");
        Click(0, 0);
        field.moveSelector(0, 3);           // the selector onto her move tile shows its path
        field.adjustFacingSequences(180);
        field.selectCurrSpace();
        Frames(200);
        Assert.Equal("Left", At(0, 3).facing);      // Right, seen from the other side
        Click(0, 7);
        field.adjustFacingSequences(90);
        Click(0, 5);
        Frames(200);
        Assert.Equal("Down", At(0, 5).facing);      // Left, turned a quarter
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AStrikeInTheBackDealsHalfAgainAsMuch()
    {
        // the enemy faces away (Right): Strike's backstab multiplier, 1.5 x 8, fells its 12 Health
        StartBattle(4, "0,0,Hero,0,1,Right,None", "0,1,Brute,0,2,Right,None");
        int brute = At(0, 2).uniqueID;
        Click(0, 1);
        UseSkillOn(0, 2);
        Assert.Null(At(0, 2));
        Assert.Contains("    unit " + brute + " Damage is now 12, with endHealth of 0/12 from startHealth of 12/12; wasCharacterHurt = True", Logger.consoleLog);
        Assert.Equal(0, controller.winningArmy);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SurrenderIsADefeatThatGoesBackToTheLastSave()
    {
        StartBattle(4, "0,0,Hero,0,0,Right,None", "0,1,Brute,0,3,Left,None");
        controller.surrender();             // the actions menu's Surrender
        Frames(60);
        controller.victoryBox.boxClicked();
        controller.victoryBox.boxClicked();
        Assert.Contains("   no defeatSceneName detected; goToSceneInsteadOfLoading = False", Logger.consoleLog);
        Frames(120);                        // the fade out, then the saved game's scene
        Assert.Equal("Battle", Host.ActiveScene);
        Assert.NotSame(controller, Host.Find<ControllerScript>());
        Assert.Equal("Ada Hale", Host.Find<BattlefieldScript>().getTopTargetDataAtCoords(0, 0).getName());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AHundredExperienceRaisesALevelWithItsStatGrowths()
    {
        // the scripts' giveExperience action (IActionBridge), as a level's script gives it
        StartBattle(4, "0,0,Hero,0,0,Right,None", "0,1,Brute,0,3,Left,None");
        LoadedCharacter hero = At(0, 0);
        controller.giveExperience("Ada Hale", 99, -1);
        Assert.Equal(1, Unit(hero).stats["Level"]);
        controller.giveExperience("Ada Hale", 1, -1);
        Frames(100);
        Assert.Equal(2, Unit(hero).stats["Level"]);
        Assert.True(Unit(hero).stats["Health"] > 20 || Unit(hero).stats["Strength"] > 8);
        Assert.Empty(Host.Errors);
    }

    // Two skills learned on one level-up that cost more than the unit's Energy each get the
    // Energy top-up they still lack, so both can be cast: Energy 10, costs 13 then 15.
    [Fact]
    public void SkillsLearnedOnALevelUpGetTheEnergyToCastThem()
    {
        Player.Setup(Player.FindResources(), root);
        string campaign = Util.getCustomContentPath("Custom Campaigns/Tiny Battle");
        Directory.CreateDirectory(campaign);
        File.WriteAllText(campaign + "/Attacks.xml", "<Attacks><Fire>"
            + "<Attack name=\"Spark\" element=\"Heat\" affects=\"Health\" cost=\"13\" minRange=\"1\" maxRange=\"2\" AOE=\"1/1\"/>"
            + "<Attack name=\"Blaze\" element=\"Heat\" affects=\"Health\" cost=\"15\" minRange=\"1\" maxRange=\"2\" AOE=\"1/1\"/></Fire></Attacks>");
        File.WriteAllText(campaign + "/PremadeUnits.xml", "<PremadeUnits><Units><Unit loadID=\"Mage\" category=\"character\" name=\"Ida/Vane\" charClass=\"Fighter\" race=\"Human\" sex=\"Female\" moveType=\"Land\" skills=\"Strike\" "
            + "skillProgression=\"2,Blaze/2,Spark\" stats=\"Level,1/Health,20/Energy,10/Strength,8/Psy,2/Speed,3/Dodge,0/Accuracy,100/Counter Limit,0/Reflexes,1\" statGrowths=\"Health,50\"/></Units></PremadeUnits>");
        StartBattle(4, "0,0,Mage,0,0,Right,None", "0,1,Brute,0,3,Left,None");
        LoadedCharacter mage = At(0, 0);
        controller.giveExperience("Ida Vane", 100, -1);
        Frames(100);
        Assert.Equal(2, Unit(mage).stats["Level"]);
        Assert.Contains("Blaze", Unit(mage).skills);
        Assert.Equal(15, Unit(mage).baseStats["Energy"]);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ATonicFromTheInventoryHealsItsUserOnceATurn()
    {
        // the level gives her two Tonics of Resources/XML/Items.xml (ItemGen); they trade blows first
        StartBattle(4, "0,0,Hero,0,0,Right,Tonic/Tonic", "0,1,Brute,0,1,Left,None");
        LoadedCharacter hero = At(0, 0);
        Assert.Equal("Tonic", hero.inventory[0].itemName);
        Click(0, 0);
        UseSkillOn(0, 1);
        controller.endTurnButtonClicked();
        Frames(1500);
        controller.turnBox.boxClicked();
        Frames(10);
        Assert.Equal(4, Unit(hero).stats["Damage"]);

        UseFirstItem(hero);                 // 4 - 5 Damage stops at 0, and the Tonic is spent
        Assert.Equal(0, Unit(hero).stats["Damage"]);
        Assert.Single(Unit(hero).inventory);
        UseFirstItem(hero);                 // one item a turn: the second stays
        Assert.Single(Unit(hero).inventory);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DeploymentPutsARosterUnitOnItsTileBeforeTheFirstTurn()
    {
        // a cut scene puts Hero in roster 0 (NewRoster); the battle's army 0 deploys from it
        // (its Deployment condition) onto the spot of its FromPlayerRoster unit
        StartLevel("<Level mapname=\"Field\" maptype=\"Battle\" nextbattle=\"After\">" + Armies
            + "<Tileset>g,app:/Tiles/Grass</Tileset><Row>g.a,g.a,g.a,g.a</Row><RowElev>0,0,0,0</RowElev>"
            + "<Condition>Deployment,0,1</Condition><Unit>0,0,FromPlayerRoster,0,1,Right,None</Unit>"
            + "<Unit>0,1,Brute,0,3,Left,None</Unit></Level>", "Hero");
        Assert.Null(At(0, 1));
        Assert.Equal("Blue Army Deployment", controller.deploymentScript.mainText.text);

        controller.deploymentScript.unitButton1.buttonClicked();       // Ada Hale
        Host.Find<TileDeploymentScript>().tileClicked();                // the yellow space
        controller.finishDeployment(true);                               // Done
        Frames(30);
        Assert.Equal("Ada Hale", At(0, 1).getName());
        controller.turnBox.boxClicked();
        Frames(10);
        Click(0, 1);
        Click(0, 2);                        // she moves in the first turn
        Frames(200);
        Assert.Equal("Ada Hale", At(0, 2).getName());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ASquireReachingLevelTwoIsPromotedToKnight()
    {
        // Resources/XML/Classes.xml: a Squire (premade "Page") may become a Knight from level 2,
        // whose base Strength is 3 more
        StartBattle(4, "0,0,Page,0,0,Right,None", "0,1,Brute,0,3,Left,None");
        LoadedCharacter page = At(0, 0);
        controller.giveExperience("Tom Reed", 100, -1);
        Frames(200);                        // the experience bar fills, then the level-up screen
        Assert.Equal(2, Unit(page).stats["Level"]);
        int strength = Unit(page).baseStats["Strength"];
        Frames(60);
        controller.levelUpScreenScript.clickLevelScreen();     // a click on it: the promotion screen
        Frames(10);
        PromotionScreenScript promotion = controller.promotionScreenScript;
        promotion.clickedClass(0);          // Knight
        promotion.choosePromotion();        // the confirm button
        Frames(300);
        Assert.Equal("Knight", Unit(page).charClass);
        Assert.Equal(1, Unit(page).stats["Level"]);
        Assert.Equal(2, Unit(page).stats["PromotionLevels"]);
        Assert.Equal(strength + 3, Unit(page).baseStats["Strength"]);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TwoLevelToTagsRaiseAUnitToTheHigherLevel()
    {
        // the level's tag on her Unit: level 1 to 3, then to 5
        StartLevel("<Level mapname=\"Tiny Battle\" maptype=\"Battle\" nextbattle=\"After\">" + Armies
            + "<Tileset>g,app:/Tiles/Grass</Tileset><Row>g.a,g.a,g.a,g.a</Row><RowElev>0,0,0,0</RowElev>"
            + "<Unit tag=\"LevelTo,3/LevelTo,5\">0,0,Hero,0,0,Right,None</Unit><Unit>0,1,Brute,0,3,Left,None</Unit></Level>");
        Assert.Equal(5, At(0, 0).stats["Level"]);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AUnitBothRegeneratingAndPoisonedTakesBothAtItsTurn()
    {
        // the scripts' addStatusByName action; her next turn heals 10% and poisons 20% of her Health,
        // both on Health in one damageChar
        StartBattle(8, "0,0,Hero,0,0,Right,None", "0,1,Brute,0,7,Left,None");
        LoadedCharacter hero = At(0, 0);
        controller.addStatusByName("Ada Hale", "Regenerating", "AutoAdd", 3, 10);
        controller.addStatusByName("Ada Hale", "Poisoned", "AutoAdd", 3, 20);
        Click(0, 0);
        Click(0, 1);                        // she moves a step; the enemy stays out of reach
        Frames(200);
        controller.endTurnButtonClicked();
        Frames(1500);
        controller.turnBox.boxClicked();
        Frames(200);
        Assert.Equal(4, Unit(hero).stats["Damage"]);   // the heal comes first, on full Health
        Assert.Empty(Host.Errors);
    }

    // The level bars skills but for those it lists (<Condition>Bar Skills,Strike</Condition>), one or
    // more: the Skill 1 key still uses Strike, the first or the second listed.
    [Theory]
    [InlineData("Strike")]
    [InlineData("Guard,Strike")]
    public void ASkillExceptedFromBarredSkillsCanStillBeUsed(string excepted)
    {
        StartLevel("<Level mapname=\"Tiny Battle\" maptype=\"Battle\" nextbattle=\"After\">" + Armies
            + "<Tileset>g,app:/Tiles/Grass</Tileset><Row>g.a,g.a,g.a,g.a</Row><RowElev>0,0,0,0</RowElev>"
            + "<Condition>Bar Skills," + excepted + "</Condition><Unit>0,0,Hero,0,0,Right,None</Unit><Unit>0,1,Brute,0,1,Left,None</Unit></Level>");
        field.overTile(4);
        Click(0, 0);
        Host.QueueButton("Skill 1");
        Frames(5);
        Click(0, 1);
        Frames(600);
        Assert.Equal(8, At(0, 1).stats["Damage"]);
        Assert.Empty(Host.Errors);
    }

    // A level's script lists army 0's units whose Class is Squire (UnitsToList, "Class:false:Squire").
    [Fact]
    public void AScriptListsTheUnitsWhoseClassMatches()
    {
        StartLevel("<Level mapname=\"Tiny Battle\" maptype=\"Battle\" nextbattle=\"After\">" + Armies
            + "<Tileset>g,app:/Tiles/Grass</Tileset><Row>g.a,g.a,g.a,g.a</Row><RowElev>0,0,0,0</RowElev>"
            + "<Script>Pick<Action>UnitsToList/Picked,0,Class:false:Squire</Action></Script>"
            + "<Unit>0,0,Hero,0,0,Right,None</Unit><Unit>0,0,Page,0,1,Right,None</Unit><Unit>0,1,Brute,0,3,Left,None</Unit></Level>");
        controller.runScripts(new List<string> { "Pick" }, controller.formatDialogueInfo(new Dialogue(), null, null));
        Assert.Equal(new List<string> { "Tom Reed" }, ActionRunner.customLists["Picked"]);
        Assert.Empty(Host.Errors);
    }

    // A Squire left without skills (the scripts' clearSkills action) previews the Knight's Strike
    // as a new skill when the Knight is hovered on the promotion screen.
    [Fact]
    public void APromotionShowsNewSkillsBeyondTheUnitsOwn()
    {
        StartBattle(4, "0,0,Page,0,0,Right,None", "0,1,Brute,0,3,Left,None");
        controller.clearSkills("Tom Reed");
        controller.giveExperience("Tom Reed", 100, -1);
        Frames(260);
        controller.levelUpScreenScript.clickLevelScreen();
        Frames(10);
        PromotionScreenScript promotion = controller.promotionScreenScript;
        promotion.mousedOverClass(0);       // Knight
        Assert.Equal(1f, promotion.displayerCG.alpha);
        Assert.True(promotion.skillButton1.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    // Her character screen (a right click on her), its first item box, and Use in its options.
    void UseFirstItem(LoadedCharacter unit)
    {
        field.rightClickUnit(unit.uniqueID, "character");
        ItemBoxScript box = Host.Find<CharacterScreenScript>().invButton1.GetComponent<ItemBoxScript>();
        box.buttonClicked();
        box.optionsUseEquipClicked();
        Frames(100);
    }

    // A generated battle ("procgen" level with its ProcGenRules): BattlefieldScript.randomizeMap
    // makes the map with BattleGen and an army group with CharGen (Resources/XML/Classes.xml,
    // Species.xml) from a map seed that each new game draws afresh, with the rules' ranged settings
    // picked from that seed; a mid-battle save keeps the seed, so the battle loaded back from the
    // title screen is built the same.
    [Fact]
    public void EachNewGameGeneratesItsOwnBattleAndAMidBattleSaveLoadsItBack()
    {
        string first = GeneratedBattle();
        Assert.Contains("Grub the Fighter of army 1", first);
        Assert.Contains("Ada Hale the Fighter of army 0", first);
        string second = GeneratedBattle();
        Assert.NotEqual(first, second);
        Assert.Empty(Host.Errors);

        controller.showSaveGameMenu();
        controller.saveMenuScript.selectSaveFile(1);
        controller.saveMenuScript.saveGame();
        TitleScreenScript title = CampaignTestRun.StartTitle(root);
        title.showLoadGameWindow();
        title.selectSaveFile(1);
        title.loadGame();
        for (int i = 0; i < 300 && Host.ActiveScene != "Battle"; i++) Player.Frame();
        Frames(30);
        field = Host.Find<BattlefieldScript>();
        Assert.Equal(second, Battle());
        Assert.Empty(Host.Errors);

        // the map seed alone decides the map (randomizeMap keeps the game's own seed aside)
        int gameSeed = Util.getSeed();
        List<string> maps = new List<string>();
        for (int seed = 1; seed <= 4; seed++)
        {
            maps.Add(Describe(Generate(seed)));
            Assert.Equal(maps[maps.Count - 1], Describe(Generate(seed)));
        }
        Assert.Equal(gameSeed, Util.getSeed());
        Assert.True(new HashSet<string>(maps).Count > 1);
    }

    // The rules' Deployment army 1 deploys from roster 0 onto the generated spot: its tile is army 1's.
    [Fact]
    public void AGeneratedBattleDeploysTheRulesArmyOnItsSpots()
    {
        StartLevel(Generated("1", "<Condition>Deployment,1,1</Condition>"), "Hero");
        TileDeploymentScript tile = Host.Find<TileDeploymentScript>();
        Assert.Equal(1, tile?.forArmy);
        controller.deploymentScript.unitButton1.buttonClicked();       // Ada Hale
        tile.tileClicked();
        controller.finishDeployment(true);
        Frames(30);
        Assert.Equal(1, field.getAllUnits().Find(u => u.getName() == "Ada Hale").unitArmy);
        Assert.Empty(Host.Errors);
    }

    // A battle template of "Battle Templates" (ProcGenPlus: PGPTemplateGenerator.Load, rollTemplate)
    // rolls what it sets: four player units, and one to two enemies more than that.
    [Fact]
    public void ABattleTemplateRollsWhatItSets()
    {
        Player.Setup(Player.FindResources(), root);
        string templates = Util.getCustomContentPath("Battle Templates/");
        Directory.CreateDirectory(templates);
        File.WriteAllText(templates + "Ambush.xml", "<PGPTemplate><mapParameters><validMusicTitles/><validObjectives/>"
            + "<validTerrainTypes/><validHazardTypes/></mapParameters>"
            + "<numberOfPlayerDeployableUnits><type>HardValue</type><baseValue>4</baseValue></numberOfPlayerDeployableUnits>"
            + "<numberOfEnemies><type>PlayerBasedRange</type><playerBasedRange><minimumMod>1</minimumMod><maximumMod>3</maximumMod></playerBasedRange></numberOfEnemies>"
            + "</PGPTemplate>");
        PGP.PGPTemplateGenerator generator = new GameObject("Templates", typeof(PGP.PGPTemplateGenerator)).GetComponent<PGP.PGPTemplateGenerator>();
        generator.loadFileName = "Ambush";
        generator.Load();
        Util.setSeed(7);
        generator.rollTemplate();
        Assert.Equal(4, generator.template.numberOfPlayerDeployableUnits.finalValue);
        Assert.InRange(generator.template.numberOfEnemies.finalValue, 5, 6);
        Assert.Empty(Host.Errors);
    }

    // A hand-made battle after a generated one is built from its own map.
    [Fact]
    public void AHandMadeBattleAfterAGeneratedOneStarts()
    {
        GeneratedBattle();
        StartBattle(4, "0,0,Hero,0,0,Right,None", "0,1,Brute,0,3,Left,None");
        Assert.Equal("Ada Hale", At(0, 0).getName());
        Assert.Empty(Host.Errors);
    }

    // A generated battle, whose level has no <Row>, is sized by its rules: the controller takes
    // the generated 12 rows, and the zoom-out that the longer side allows, from the loaded level.
    [Fact]
    public void AGeneratedBattleTallerThanWideIsSizedByItsRules()
    {
        StartLevel(Generated("0").Replace("width=\"6\" height=\"5\"", "width=\"4\" height=\"12\""), "Hero");
        Assert.Contains("   bFieldHeight = 12; bFieldWidth = 4; maxZoomOut now being set to 5", Logger.consoleLog);
        Assert.Empty(Host.Errors);
    }

    static string Generated(string deploymentArmy, string conditions = "")
    {
        return "<Level mapname=\"Generated\" maptype=\"Battle\" procgen=\"true\">" + Armies + conditions
            + "<ProcGenRules><Dimensions width=\"6\" height=\"5\"/><Logic>Open</Logic><Tilesets>Grass</Tilesets>"
            + "<HazardSets>Water</HazardSets><Hazards frequency=\"1-3\" area=\"1-2\"/><Elevation maximum=\"2-3\" smoothing=\"1-2\"/>"
            + "<Deployment numOfSpots=\"1\" army=\"" + deploymentArmy + "\"/>"
            + "<Armies army=\"1\" numOfUnits=\"1\" group=\"0\" levelRange=\"1\" classes=\"Fighter\" forceName=\"Grub\" forceSpecies=\"Human\" itemChance=\"0\" itemCommonalityRange=\"0\"/>"
            + "</ProcGenRules></Level>";
    }

    // Roster 0's Hero spawns on the generated spot of army 0.
    string GeneratedBattle()
    {
        StartLevel(Generated("0"), "Hero");
        controller.turnBox.boxClicked();
        Frames(10);
        return Battle();
    }

    // Each space's tile and elevation, and the unit on it.
    string Battle()
    {
        string battle = "";
        for (int y = 0; y < 5; y++)
            for (int x = 0; x < 6; x++)
            {
                BattleSpace space = field.getSpaceData(y * 6 + x);
                LoadedCharacter unit = At(y, x);
                battle += y + "," + x + ": " + space.tileset + "/" + space.tileID + "@" + space.elevation
                    + (unit == null ? "" : " " + unit.getName() + " the " + unit.charClass + " of army " + unit.unitArmy) + "\n";
            }
        return battle;
    }

    List<BattleSpace> Generate(int seed)
    {
        List<string> grass = new List<string> { "Grass" };
        return field.randomizeMap(controller.battleGenerator, LoadLevel.armies, seed, 8, 6, "Open", grass, new List<string>(),
            1, 1, 2, 1, 0, 0, new List<ProcGenObjGroup>(), new List<ProcGenArmyGroup>(), true);
    }

    static string Describe(List<BattleSpace> map)
    {
        string s = "";
        foreach (BattleSpace space in map) s += space.tileID + "@" + space.elevation + " ";
        return s;
    }

    const string Armies = "<Army num=\"0\" AI=\"false\" name=\"Blue Army\" color=\"Blue\" alliedWith=\"0\"/>"
        + "<Army num=\"1\" AI=\"true\" name=\"Red Army\" color=\"Red\" alliedWith=\"1\"/>";

    // A one-row battle map of the given width with these units, its nextbattle a cut scene.
    void StartBattle(int width, params string[] units)
    {
        string row = string.Join(",", Repeat("g.a", width));
        string elev = string.Join(",", Repeat("0", width));
        string map = "<Level mapname=\"Tiny Battle\" maptype=\"Battle\" nextbattle=\"After\">" + Armies
            + "<Tileset>g,app:/Tiles/Grass</Tileset><Row>" + row + "</Row><RowElev>" + elev + "</RowElev>";
        foreach (string unit in units) map += "<Unit>" + unit + "</Unit>";
        StartLevel(map + "</Level>");
        field.overTile(width);              // the mouse comes onto the board off the first space
    }

    // A new game of a custom campaign whose first scene ("Introduction") is this level, started from
    // the title screen's New Game, then the "Battle" scene as the game loads it, up to the first turn,
    // which waits for the turn box's click. With introRoster, the first scene is a cut scene that makes
    // roster 0 of these units and goes on to this level ("Field"), up to its deployment screen.
    void StartLevel(string level, string introRoster = null)
    {
        Player.Setup(Player.FindResources(), root);
        ItemGen.nullifyItemParameters();    // as a new process has it: the battle loads Resources/XML/Items.xml only then
        string campaign = Util.getCustomContentPath("Custom Campaigns/Tiny Battle");
        Directory.CreateDirectory(campaign + "/Maps");
        File.WriteAllText(campaign + "/CampaignInfo.xml", "<CampaignInfo><Name txt=\"Tiny Battle\"/><Description txt=\"\"/><FirstScene txt=\"Introduction\"/></CampaignInfo>");
        if (introRoster != null)            // a cut scene first, whose roster 0 is these units, then the battle
        {
            File.WriteAllText(campaign + "/Maps/Field.xml", level);
            level = "<Level mapname=\"Introduction\" maptype=\"Cut Scene\" nextbattle=\"Field\"><NewRoster num=\"0\">"
                + introRoster + "</NewRoster><Narration>Onward.</Narration></Level>";
        }
        File.WriteAllText(campaign + "/Maps/Introduction.xml", level);
        File.WriteAllText(campaign + "/Maps/After.xml", "<Level mapname=\"After\" maptype=\"Cut Scene\"/>");

        TitleScreenScript title = CampaignTestRun.StartTitle(root);
        Host.Seed(7);
        title.showNewGameWindow();
        title.selectCampaign(1);            // the custom campaign follows Telepath Tourney
        title.confirmCampaign();
        title.selectNewGameSlot(0);
        title.newGame();
        for (int i = 0; i < 600 && Host.ActiveScene == "Title Screen"; i++) Player.Frame();
        Frames(30);
        Assert.Equal(introRoster == null ? "Battle" : "Cut Scene", Host.ActiveScene);
        if (introRoster != null)
        {
            CampaignTestRun.NextScene(Host.Find<CutSceneScript>());
            Frames(30);
        }
        Util.setSeed(7);                    // the game's draws from here on (a new game draws a fresh seed)
        controller = Host.Find<ControllerScript>();
        field = Host.Find<BattlefieldScript>();
        if (introRoster != null) return;    // the deployment screen waits
        controller.turnBox.boxClicked();
        Frames(10);
    }

    static IEnumerable<string> Repeat(string s, int n)
    {
        for (int i = 0; i < n; i++) yield return s;
    }

    // The mouse over the space, then Submit on the selector there.
    void Click(int y, int x)
    {
        field.overTile(y * LoadLevel.levelWidth + x);
        field.selectCurrSpace();
        Frames(5);
    }

    // The selected unit's first skill button, then its attack tile, and the combat played out.
    void UseSkillOn(int y, int x)
    {
        controller.skillButton1.GetComponent<ButtonSkillScript>().buttonClicked();
        Frames(5);
        Click(y, x);
        Frames(600);
    }

    LoadedCharacter At(int y, int x)
    {
        return field.getTopTargetDataAtCoords(y, x);
    }

    LoadedCharacter Unit(LoadedCharacter unit)
    {
        return field.getUnitDataFromUniqueID(unit.uniqueID);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Player.Frame();
    }
}
