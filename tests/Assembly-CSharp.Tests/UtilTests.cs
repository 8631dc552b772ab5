using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The Util members that were written for the game's own callers (src/Util.Strings.cs,
// Util.Lists.cs, Util.Random.cs, Util.GeneratedText.cs), tested through those callers: the save
// file's fields, the seeded generators, the parsers of data text and the generated dialogue.
// Util's seed and randomizer are static: these tests share one collection.
[Collection("Util statics")]
public class UtilTests
{
    // ---- save files: the fields written with '|', '/', ',' come back in their places ----

    [Fact]
    public void ASavedCommonInventoryComesBackFieldForFieldWithItsEmptyFields()
    {
        Item sword = new Item();
        sword.itemID = 12;
        sword.itemName = "Hero's Sword";
        sword.useableWith = "Main Hand";
        sword.value = 40;
        sword.usesRemaining = 3;
        sword.maxUses = 9;
        sword.grantedSkills = "";          // empty fields in the middle must keep the later ones in place
        sword.runsScripts = "";
        sword.grantedStatus = "Poison";
        sword.description = "Sharp.";
        sword.statModifiers = new Dictionary<string, int> { { "Strength", 2 }, { "Defense", -1 } };
        sword.grantsExperience = 5;
        sword.sellable = false;
        sword.bookContents = new List<string> { "page one", "page two" };

        Item bread = new Item();
        bread.itemName = "Bread";

        SavedGame saved = new SavedGame();
        saved.saveCommonInventories(new Dictionary<int, List<Item>> { { 0, new List<Item> { sword, bread } } });
        List<Item> back = saved.getCommonInventory(0);

        Assert.Equal(2, back.Count);
        Assert.Equal(12, back[0].itemID);
        Assert.Equal("Hero's Sword", back[0].itemName);
        Assert.Equal(40, back[0].value);
        Assert.Equal(9, back[0].maxUses);
        Assert.Equal("", back[0].grantedSkills);
        Assert.Equal("Poison", back[0].grantedStatus);
        Assert.Equal("Sharp.", back[0].description);
        Assert.Equal(2, back[0].statModifiers["Strength"]);
        Assert.Equal(-1, back[0].statModifiers["Defense"]);
        Assert.Equal(5, back[0].grantsExperience);
        Assert.False(back[0].sellable);
        Assert.Equal("Bread", back[1].itemName);
        Assert.Empty(back[1].statModifiers);
    }

    // An item's later fields, as the battle and cut scene read the common inventories of a loaded save.
    [Fact]
    public void ASavedCommonInventoryKeepsItsItemsLaterFieldsAndBookPages()
    {
        Item book = new Item();
        book.itemName = "Fire Tome";
        book.generatedFrom = "Tome";
        book.loadID = "FireTome";
        book.removedStatus = "Frozen/Wet";
        book.altersEquipment = "Main Hand/value/+5";
        book.bookContents = new List<string> { "page one", "page two" };

        SavedGame saved = new SavedGame();
        saved.saveCommonInventories(new Dictionary<int, List<Item>> { { 0, new List<Item> { book, new Item { itemName = "Bread" } } } });
        List<Item> back = saved.deserializeCommonInventories()[0];

        Assert.Equal("Tome", back[0].generatedFrom);
        Assert.Equal("FireTome", back[0].loadID);
        Assert.Equal("Frozen/Wet", back[0].removedStatus);
        Assert.Equal("Main Hand/value/+5", back[0].altersEquipment);
        Assert.Equal(new List<string> { "page one", "page two" }, back[0].bookContents);
        Assert.Empty(back[1].bookContents);
        // The cut scene takes the loaded reserve as clones of its items.
        Item carried = Util.cloneListOfItems(back)[0];
        Assert.Equal("Main Hand/value/+5", carried.altersEquipment);
        Assert.Equal(new List<string> { "page one", "page two" }, carried.bookContents);
    }

    // A script's custom list that is empty when the game is saved (SetList/Met with no entries) is
    // read back empty by the load, as SaveLoad.saveGame and loadGame convert ActionRunner.customLists.
    [Fact]
    public void ASavedEmptyCustomListReadsBackEmpty()
    {
        SavedGame saved = new SavedGame();
        Dictionary<string, List<string>> lists = new Dictionary<string, List<string>> { { "Met", new List<string>() }, { "Faces", new List<string> { "Wink", "Mean" } } };
        Dictionary<string, List<string>> back = saved.stringListToStringStringListDictionary(saved.stringStringListDictionaryToStringList(lists));

        Assert.Empty(back["Met"]);
        Assert.Equal(new List<string> { "Wink", "Mean" }, back["Faces"]);
    }

    [Fact]
    public void SavedAlliesAndListsOfListsReadBackAsWritten()
    {
        ArmyInfo alone = new ArmyInfo();
        alone.num = 1;
        alone.armyName = "Rebels";
        alone.allies = new List<int>();
        ArmyInfo allied = new ArmyInfo();
        allied.num = 4;
        allied.allies = new List<int> { 2, 3 };

        SavedGame saved = new SavedGame();
        saved.armyInfo = saved.armyInfoToStringList(new List<ArmyInfo> { alone, allied });
        List<ArmyInfo> back = saved.deserializeArmyInfo();

        Assert.Equal("Rebels", back[0].armyName);
        Assert.Empty(back[0].allies);              // "" reads back as no ally, not as army 0
        Assert.Equal(new List<int> { 2, 3 }, back[1].allies);

        List<List<string>> lists = new List<List<string>> { new List<string> { "a", "b" }, new List<string> { "c" } };
        Assert.Equal(lists, saved.stringListListListString(saved.listListStringToStringList(lists)));
    }

    // A unit deployed in roster 0 and kept in the stronghold's roster 1 is found in both (the
    // rosters whose mates react to its death).
    [Fact]
    public void AUnitInTwoRostersIsFoundInBoth()
    {
        Dictionary<int, List<int>> before = Util.rosters;
        try
        {
            Util.setRosters(new Dictionary<int, List<int>> { { 0, new List<int> { 5, 7 } }, { 1, new List<int> { 7, 9 } }, { 2, new List<int> { 9 } } });
            Assert.Equal(new List<int> { 0, 1 }, Util.findRostersContaining(7));
        }
        finally { Util.rosters = before; }
    }

    // ---- seeds: a seed set before generating gives the same result again ----

    [Fact]
    public void TheSameSeedGrowsTheSameStatsAndGetSeedReportsIt()
    {
        CharGen charGen = new GameObject("CharGen", typeof(CharGen)).GetComponent<CharGen>();
        CharClass charClass = new CharClass();
        charClass.growthPoints = 9;
        charClass.forceGrowthStats = new List<string> { "Health", "Energy", "Strength", "Psy" };

        Util.setSeed(2024);
        Dictionary<string, int> first = charGen.generateStatGrowthsForClass(charClass);
        Assert.Equal(2024, Util.getSeed());   // what SaveLoad stores and loads back with setSeed
        Util.setSeed(2024);
        Dictionary<string, int> second = charGen.generateStatGrowthsForClass(charClass);

        Assert.Equal(first, second);

        Util.generateSeed();                   // a new game's seed: never negative, replays too
        int newSeed = Util.getSeed();
        Assert.True(newSeed >= 0);
        List<int> draws = new List<int> { Util.getRandomInt(0, 1000), Util.getRandomInt(0, 1000) };
        Util.setSeed(newSeed);
        Assert.Equal(draws, new List<int> { Util.getRandomInt(0, 1000), Util.getRandomInt(0, 1000) });
    }

    // A Fighter's 4 growth points go over Health and Strength: each chunk leaves a point for the
    // stat still waiting, so each gets 1 to 3.
    [Fact]
    public void EveryFighterGrowsBothItsStatsFromItsFourPoints()
    {
        CharGen charGen = new GameObject("CharGen", typeof(CharGen)).GetComponent<CharGen>();
        CharClass fighter = new CharClass();
        fighter.growthPoints = 4;
        fighter.forceGrowthStats = new List<string> { "Health", "Strength" };
        Util.setSeed(16);
        for (int i = 0; i < 2000; i++)
        {
            Dictionary<string, int> growths = charGen.generateStatGrowthsForClass(fighter);
            Assert.InRange(growths.GetValueOrDefault("Health"), 1, 3);
            Assert.InRange(growths.GetValueOrDefault("Strength"), 1, 3);
            Assert.Equal(4, growths["Health"] + growths["Strength"]);
        }
    }

    [Fact]
    public void ARandomRollStaysBelowItsMaximumAndReachesEveryValueUnderIt()
    {
        // operate's "r:3" rolls getRandomInt(0, 3); the list picks index with (0, Count) the same way.
        Util.setSeed(7);
        HashSet<int> seen = new HashSet<int>();
        for (int i = 0; i < 200; i++)
        {
            seen.Add(Util.operate("r:3", 50));
        }
        Assert.Equal(new HashSet<int> { 0, 1, 2 }, seen);

        HashSet<string> picked = new HashSet<string>();
        for (int i = 0; i < 100; i++)
        {
            picked.Add(Util.pickFromString("Wink/Mean/Happy", '/'));
        }
        Assert.Equal(new HashSet<string> { "Wink", "Mean", "Happy" }, picked);

        // a text's PICKFROMLIST{list} picks any entry of the list, the last one too
        ActionRunner.customLists["Faces"] = new List<string> { "Wink", "Mean" };
        picked.Clear();
        for (int i = 0; i < 50; i++)
        {
            picked.Add(Util.processText("PICKFROMLIST{Faces}", new DialogueInfo(), false, null, false));
        }
        ActionRunner.customLists.Remove("Faces");
        Assert.Equal(new HashSet<string> { "Wink", "Mean" }, picked);
    }

    // ---- data text: numbers, cases and separators as the parsers read them ----

    [Fact]
    public void ATagsLeadingNumberIsItsSourceOnlyWhenItIsAWholeNumber()
    {
        Assert.Equal(12, new UnitTag("12,AggroGroup,3", 5).fromSource);
        UnitTag withoutNumber = new UnitTag("AggroGroup,3", 5);
        Assert.Equal(5, withoutNumber.fromSource);
        Assert.Equal("AggroGroup", withoutNumber.type);
        Assert.Equal(3, withoutNumber.intProperty);
        UnitTag tooLong = new UnitTag("99999999999,Pursue", 5);   // digits, but no int
        Assert.Equal(-1, tooLong.fromSource);
        Assert.Equal("Pursue", tooLong.type);
        Assert.Equal("1.5", new UnitTag("1.5,Pursue", 5).type);   // not a whole number: it is the type

        Assert.True(Util.stringToBool("TRUE", false));
        Assert.True(Util.stringToBool("7", false));
        Assert.False(Util.stringToBool("0", true));
        Assert.True(Util.stringToBool("maybe", true));
    }

    [Fact]
    public void RangesAndResolutionsAreReadFromTheirText()
    {
        floatRng range = new floatRng();
        range.Parse("-1.5-2");
        Assert.Equal(-1.5f, range.min);
        Assert.Equal(2f, range.max);

        Resolution small = new Resolution { width = 1280, height = 720, refreshRate = 60 };
        Resolution large = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        Util.supportedResolutions = new List<Resolution> { small, large };
        Util.currResolution = small;
        Assert.Equal(1920, Util.getResolutionFromString(Util.getStringFromResolution(large)).width);
        Assert.Equal(1080, Util.getResolutionFromString("  1920   x 1080  (144Hz)").height);
        Assert.Equal(1280, Util.getResolutionFromString("big").width);   // unreadable: the current one
    }

    // A branch wrapped by hand in the file reads as one line: the break and its indentation
    // give one space, and the layout around the text is dropped.
    [Fact]
    public void AHandWrappedBranchKeepsASpaceBetweenItsWords()
    {
        System.Xml.XmlDocument level = new System.Xml.XmlDocument();
        level.LoadXml("<Level mapname=\"Talk\" maptype=\"Cut Scene\">\n  <Dialogue trigger=\"none\" convID=\"Hi\">\n    <Branch num=\"0\">\n      Ana/How\n      are\n   you?\n    </Branch>\n  </Dialogue>\n</Level>");
        LoadLevel.parseLevel(level, true);
        Assert.Equal("Ana", LoadLevel.dialogue[0].branches[0].speakerName);
        Assert.Equal("How are you?", LoadLevel.dialogue[0].branches[0].text);
    }

    // ---- generated text: pronouns and a generated character's own lines ----

    [Fact]
    public void ARememberedPersonsAttributesAndPronounsAreReadInAnyCase()
    {
        NPC sister = new NPC();
        sister.name = new List<string> { "Mira", "Vale" };
        sister.species = "Human";
        sister.gender = "Female";
        Assert.Equal("Mira", sister.getAttribute("First Name"));
        Assert.Equal("She", sister.getAttribute("Heshe"));
        Assert.Equal("her", sister.getAttribute("hiser"));

        NPC golem = new NPC();
        golem.species = "Golem";
        golem.gender = "None";
        Assert.Equal("it", golem.getAttribute("himer"));
    }

    [Fact]
    public void AddedDialogueIsFixedToTheCharacterAndTheTemplateLineStaysAsItWas()
    {
        LoadedCharacter unit = new LoadedCharacter();
        unit.charName = new List<string> { "Ann", "Smith" };
        unit.raceAndGender = new List<string> { "Human", "Male" };
        unit.tic = new List<string> { " [Char1 scratches his chin.] ", "Char1 scratches his chin" };
        unit.laugh = new List<string> { " [Char1 chuckles.] ", "Char1 chuckles" };
        unit.lifeSkill = new Dictionary<string, string> { { "name", "Baker" }, { "activity", "baking" }, { "class", "middle" } };
        unit.thingsLiked = new List<Dictionary<string, string>>
        {
            new Dictionary<string, string> { { "name", "fishing" }, { "txt", "the quiet of the river" } },
            new Dictionary<string, string> { { "name", "rain" }, { "txt", "the smell of rain" } }
        };
        Dictionary<string, string> template = new Dictionary<string, string>
        {
            { "type", "Hobby" }, { "id", "hob_1" },
            { "txt", "-TIC-Heshe says baking -HOBBY- beats -LIFESKILLING-, but hiser heart is in -LIKETXT-. -LIFESKILLCLASS--NAME-" }
        };

        unit.addDialogue(new List<Dictionary<string, string>> { template });

        Assert.Single(unit.dialogueSentences);
        Assert.Equal(" [Char1 scratches his chin.] He says baking fishing beats baking, but his heart is in the smell of rain. middle-NAME-",
            unit.dialogueSentences[0]["txt"]);
        Assert.Equal("hob_1", unit.dialogueSentences[0]["id"]);
        Assert.StartsWith("-TIC-Heshe", template["txt"]);
    }

    // The speaker's own generated line keeps the listener's tokens (heshe2, himer2) for
    // processText, which fills them from the second character.
    [Fact]
    public void AGeneratedLineNamesTheListenerByTheListenersPronoun()
    {
        LoadedCharacter speaker = new LoadedCharacter();
        speaker.charName = new List<string> { "Ann", "Smith" };
        speaker.raceAndGender = new List<string> { "Human", "Male" };
        speaker.tic = new List<string> { "" };
        speaker.laugh = new List<string> { "" };
        LoadedCharacter listener = new LoadedCharacter();
        listener.charName = new List<string> { "Mira", "Vale" };
        listener.raceAndGender = new List<string> { "Human", "Female" };
        speaker.addDialogue(new List<Dictionary<string, string>> { new Dictionary<string, string> { { "type", "Chat" }, { "id", "chat_1" }, { "txt", "Heshe2 says heshe trusts himer2." } } });

        string shown = Util.processText(speaker.dialogueSentences[0]["txt"], new DialogueInfo { triggererData = speaker, secondaryCharData = listener }, false);

        Assert.Equal("She says he trusts her.", shown);
    }
}
