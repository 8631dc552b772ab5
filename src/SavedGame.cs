using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A version of the campaign class that stores information in a format that is
/// portable via the clipboard (ie using default JsonUtility). It does not have
/// any functions for working with the information it stores; it just holds it.
/// You shouldn't need to interact with a SavedGame class outside of SaveLoad.cs.
/// </summary>
[System.Serializable]
public class SavedGame
{
    public int saveSlotNum;

    public int battleStartSlotNum;

    /// <summary>
    /// The date and time of day, as a string, to be displayed with the saved campaign.
    /// </summary>
    public string savedOnDayAndTime;

    /// <summary>
    /// A custom name set to save with the campaign in the slot, that could be
    /// used to display an alternate name for the save.
    /// </summary>
    public string customSaveSlotVar;

    /// <summary>
    /// A variable to set for a custom string for the save slot.
    /// </summary>
    public string customSaveSlotString;

    /// <summary>
    /// A second string variable to save with the campaign in the slot, just in
    /// case there's some additional info to use for a custom save message.
    /// </summary>
    public string customSaveSlotVar2;

    /// <summary>
    /// A custom name set to save with the campaign in the slot, that could be
    /// used to display an alternate name for the save.
    /// </summary>
    public string customSaveSlotString2;

    /// <summary>
    /// The seed of the campaign (including maps generated within it) being saved.
    /// </summary>
    public int savedSeed;

    /// <summary>
    /// The name of the campaign being saved.
    /// </summary>
    public string campaign;

    /// <summary>
    /// The name of the scene within the campaign being saved.
    /// </summary>
    public string scene;

    /// <summary>
    /// The name of the scene within unity that the campaign was being played in
    /// when the save was written. (Cached to know where to restore when loading
    /// back into campaigns that use multiple unity scenes.)
    /// </summary>
    public string unityScene;

    /// <summary>
    /// The number of days which had passed in the campaign when the save was written.
    /// </summary>
    public int daysPassed;

    /// <summary>
    /// The StartDay property of the save's campaign (ie with campaign variation money modifiers).
    /// </summary>
    public int startDay;

    /// <summary>
    /// The startMonth var of the campaign being saved.
    /// </summary>
    public int startMonth;

    /// <summary>
    /// The startYear value of the campaign being saved.
    /// </summary>
    public int startYear;

    /// <summary>
    /// A value saved from the campaign being saved.
    /// </summary>
    public int daysInAMonth;

    /// <summary>
    /// The calendar for the campaign month names, saved as they were when the
    /// file was written.
    /// </summary>
    public List<string> monthNames;

    /// <summary>
    /// The list of events and triggers that were active when the save was written.
    /// </summary>
    public List<string> scheduledEvents;

    /// <summary>
    /// Boolean value saved from the campaign being saved. If true, weapons
    /// will lose uses as the game is played.
    /// </summary>
    public bool weaponDurabilityOn;

    /// <summary>
    /// Boolean value saved from the campaign being saved. If true, death in
    /// battle will be permanent for all player side units. If another save
    /// file is not loaded with another roster, this will result in a game over.
    /// </summary>
    public bool ironManMode;

    /// <summary>
    /// A multiplier being applied to all experience gained by the player units
    /// in campaign.
    /// </summary>
    public float expScaling;

    /// <summary>
    /// The number of times the player can save mid-battle during this campaign.
    /// (In a standard campaign this limit never applies, but in variations where
    /// Iron Man style rules are used, mid-battle saving creates save scumming
    /// opportunities.)
    /// </summary>
    public int midBattleSavesPermitted;

    /// <summary>
    /// An flat % modifier applied to AI attack rolls, by AI and only if they
    /// are on the player's team (ie this doesn't affect player rolls vs enemy)
    /// </summary>
    public int aiHandicap;

    /// <summary>
    /// The number of aura points earned by the player (A-S) during campaign
    /// battles when this save was written.
    /// </summary>
    public int aura;

    /// <summary>
    /// The number of 'food units' earned by the player campaign inventory
    /// when this save was written. Only relevant if this campaign uses
    /// food as sustenance for the player's forces (does not change rosters).
    /// </summary>
    public int food;

    /// <summary>
    /// A List<string> version of key/value pairs which are the common item
    /// inventories for each playable roster being used during campaign.
    /// </summary>
    public List<string> commonInventories;

    /// <summary>
    /// The number of the roster currently being used by the player in campaign.
    /// </summary>
    public int currRoster;

    /// <summary>
    /// A list of "ints".Join(|) strings that are the serialized rosters of
    /// character uniqueIDs saved from the campaign when this save was written.
    /// </summary>
    public List<string> rosters;

    /// <summary>
    /// A List<string> version of key/value pairs which shows how much reputation
    /// point accumulation had been shown across multiple factions during this campaign.
    /// </summary>
    public List<string> reputations;

    /// <summary>
    /// A dictionary of int values which can be given custom keys to store persistent int
    /// values across a campaign.  Consider using this instead of the universal dictPersistentSaveVariables,
    /// so that if multiple campaigns are being played out in saved files, the values don't 'bleed'
    /// into other campaigns when scripts run.
    /// </summary>
    public List<string> customInts;

    /// <summary>
    /// A dictionary of string values which can be given custom keys to store persistent string
    /// values across a campaign.  Consider using this instead of the universal var, so that if multiple
    /// campaigns are being played out in saved files, the values don't 'bleed' into other campaigns
    /// when scripts run.
    /// </summary>
    public List<string> customStrings;

    /// <summary>
    /// A dictionary of string/string lists which can be given custom keys to store persistent string list
    /// values across a campaign.  Consider using this instead of the universal dictPersistentSaveLists,
    /// so that if multiple campaigns are being played out in saved files, the values don't 'bleed'
    /// into other campaigns when scripts run.
    /// </summary>
    public List<string> customLists;

    /// <summary>
    /// Like customLists but with List<List<sring>> values for alternate storage.
    /// </summary>
    public List<string> customAreas;

    /// <summary>
    /// The int value of the UniqueID.saveID counter, in case any new charcters
    /// are generated after campaign battles to fill in injured player roster units
    /// who cannot be used in a given battle.
    /// </summary>
    public int lastUniqueCharID;

    /// <summary>
    /// The int value of the UniqueID.itemID counter, in case any new charcters
    /// are generated after campaign battles to fill in injured player roster units
    /// who cannot be used in a given battle.
    /// </summary>
    public int lastUniqueItemID;

    /// <summary>
    /// A cached List<string> version of a pool of names which can be used to generate
    /// random player personalities for new monster units that are created withint the
    /// active campaign.  (Is refreshed every time a character is generated with a null
    /// personality value.)
    /// </summary>
    public List<string> lastPersonalities;

    /// <summary>
    /// A cached List<string> version of a pool of life skills which can be used to generate
    /// random start kits for new monster units that are created withint the active
    /// campaign.  (Is refreshed every time a character is generated with a null
    /// lifeSkill value.)
    /// </summary>
    public List<string> lastLifeSkills;

    /// <summary>
    /// A cached List<string> version of a pool of player-controllable classes which can be
    /// used to generate new player character classes that are created withint the active
    /// campaign. (Is refreshed every time a character is generated with a null one.)
    /// </summary>
    public List<string> lastClasses;

    /// <summary>
    /// A List<string> version of the scores of campaign battles won or lost by the player
    /// during the active campaign. (Used to determine aura gains.)
    /// </summary>
    public List<string> battleScores;

    /// <summary>
    /// A List<SavedCharacter> version of the all human player-controlled roster units
    /// across all rosters, currently active or not, across the campaign when saved.
    /// </summary>
    public List<SavedCharacter> savedCharacters;

    /// <summary>
    /// A boolean value indicating whether or not this campaign save is mid-battle.
    /// </summary>
    public bool isMidBattle;

    /// <summary>
    /// The seed used for random map generation during the active stretch of campaign.
    /// </summary>
    public int mapSeed;

    /// <summary>
    /// The value of the rounds passed to track in battle time that has passed.
    /// </summary>
    public int roundsPassed;

    /// <summary>
    /// The value of actio of the active battle being played out, if this campaign is saved
    /// mid-battle.
    /// </summary>
    public int absoluteTurn;

    /// <summary>
    /// The value of one unit's current movement during the active battle being played
    /// out, if this campaign is saved mid-battle.
    /// </summary>
    public int moveTurn;

    /// <summary>
    /// The number indicating which Army is taking its turn in the active battle being played
    /// out if this campaign is saved mid-battle.
    /// </summary>
    public int currArmyNum;

    /// <summary>
    /// Number used to calculate aura gains during campaign.
    /// </summary>
    public int winAura;

    /// <summary>
    /// Number used to calculate aura gains during campaign.
    /// </summary>
    public float lossAura;

    /// <summary>
    /// Value stored for campaign variations wherein commanders have morale
    /// that causes their units to experience inspiration or disarray due to
    /// outcomes of various commander-only events.
    /// </summary>
    public int winMorale;

    /// <summary>
    /// Value stored for campaign variations wherein commanders have morale
    /// that causes their units to experience inspiration or disarray due to
    /// outcomes of various commander-only events.
    /// </summary>
    public int lossMorale;

    /// <summary>
    /// If a campaign music setting is on, this is the sound name of the music started (repeating).
    /// </summary>
    public string music;

    /// <summary>
    /// Any looping sound effects that were going when this save was written.
    /// </summary>
    public List<string> soundLoops;

    /// <summary>
    /// If this save was written mid-battle, a serialized version of the armyInfo objects for
    /// any armies in the active battle.
    /// </summary>
    public List<string> armyInfo;

    /// <summary>
    /// Any of the scheduled convs (ie ifMidBattleWantToSeeThisConv) that had already been viewed
    /// and cancelled during this campaign.
    /// </summary>
    public List<string> removedConvs;

    /// <summary>
    /// Any campaign-long conditions being tracked.
    /// </summary>
    public List<string> activeConditions;

    /// <summary>
    /// Any campaign-long objectives being displayed.
    /// </summary>
    public List<string> activeObjectives;

    /// <summary>
    /// If a campaign long objective is being tracked, a serialized 2D array of objective reticles
    /// being tracked by tile.
    /// </summary>
    public List<string> objectiveReticles;

    /// <summary>
    /// Any locations which convajuror spawning has been prevented for during this campaign.
    /// </summary>
    public List<string> holds;

    /// <summary>
    /// Any spawns that had already been removed from this campaign via script.
    /// </summary>
    public List<string> removedSpawns;

    /// <summary>
    /// During a mid-battle save, a List<SavedCharacter> containing any player-side controlled
    /// human units that are NOT part of any one roster at the time.  Useful for a campaign like
    /// Varijhan's in which the player's units change every time the player accomplishes a given
    /// objective. Also useful for things like stealing units wherein the battle attempts to save
    /// a unit as it is being done with via script.
    /// </summary>
    public List<SavedCharacter> battleCharacters;

    /// <summary>
    /// Takes dictionary of rosters used during a campaign and serializes it
    /// into a List of strings so that the SavedGame object can be saved as
    /// a json file.
    /// </summary>
    public void saveRosters(Dictionary<int, List<int>> rostersToSave)
    {
        Logger.Log("running saveRosters() in SavedGame; serializing " + rostersToSave.Count + " rosters as a List<string>");
        // Replaces the whole list, so rosters absent from rostersToSave are dropped from the save.
        rosters = new List<string>();
        foreach (KeyValuePair<int, List<int>> kvp in rostersToSave)
        {
            int rosterNum = kvp.Key;
            List<int> uniqueIDsOfUnitsInRoster = kvp.Value;

            rosters.Add(createRosterString(rosterNum, uniqueIDsOfUnitsInRoster));
        }
    }

    /// <summary>
    /// Creates a string of unique IDs associated with a roster.
    /// </summary>
    /// <param name="rosterNum">The number key for the roster in the saved game</param>
    /// <param name="uniqueIDsOfUnitsInRoster">A list of unique IDs of the units associated
    /// with the keyed roster</param>
    /// <returns>A single string formatted to indicate a roster number followed by a list of
    /// unique IDs</returns>
    private string createRosterString(int rosterNum, List<int> uniqueIDsOfUnitsInRoster)
    {
        string rosterString = rosterNum.ToString() + ":";

        // IDs are comma-joined with no trailing comma, for example roster 2 with IDs 5 and 9 gives
        // "2:5,9"; an empty roster gives "2:", matched by the split on ':' and ',' in
        // deserializeRosters.
        for (int i = 0; i < uniqueIDsOfUnitsInRoster.Count; i++)
        {
            rosterString += uniqueIDsOfUnitsInRoster[i].ToString();
            if (i < uniqueIDsOfUnitsInRoster.Count - 1)
            {
                rosterString += ",";
            }
        }

        Logger.Log("   adding roster " + rosterNum.ToString() + " as string of "
            + uniqueIDsOfUnitsInRoster.Count.ToString() + " IDs: " + rosterString);
        return rosterString;
    }

    /// <summary>
    /// Returns a List of SavedCharacter objects in the desired roster (if a roster
    /// for that number exists).
    /// </summary>
    /// <param name="rosterNum">The number of the roster to search for</param>
    /// <returns>A list of SavedCharacter objects belonging to the keyed roster.
    /// Returns an empty list if the roster could not be found.</returns>
    public List<SavedCharacter> getCharactersInRoster(int rosterNum)
    {
        Logger.Log("running getCharactersInRoster() in SaveLoad; rosterNum = " + rosterNum);
        List<SavedCharacter> charactersInRoster = new List<SavedCharacter>();
        Dictionary<int, List<int>> rostersFound = deserializeRosters();
        if (rostersFound.ContainsKey(rosterNum))
        {
            List<int> uniqueIDsInRoster = rostersFound[rosterNum];
            for (int i = 0; i < uniqueIDsInRoster.Count; i++)
            {
                // Output follows the roster's ID order; the break keeps only the first saved
                // character per ID, and IDs with no saved character are skipped.
                for (int j = 0; j < savedCharacters.Count; j++)
                {
                    // cycle through all saved characters to see if their uniqueID
                    // exists within the roster
                    if (savedCharacters[j].uniqueID == uniqueIDsInRoster[i])
                    {
                        charactersInRoster.Add(savedCharacters[j]);
                        break;
                    }
                }
            }
        }
        return charactersInRoster;
    }

    /// <summary>
    /// De-serializes the string of rosters from a SavedGame's roster into a
    /// dictionary of roster numbers and the unique character IDs associated with
    /// the rosters.
    /// </summary>
    /// <returns></returns>
    public Dictionary<int, List<int>> deserializeRosters()
    {
        Logger.Log("running deserializeRosters() in SavedGame");
        Dictionary<int, List<int>> rostersFound = new Dictionary<int, List<int>>();
        if (rosters != null)
        {
            for (int i = 0; i < rosters.Count; i++)
            {
                // Format is "roster:id,id,...". A string with no ':' makes index 1 throw below.
                string[] rosterAndCharIDs = (rosters[i].Split(':'));
                int rosterNum = -1;
                // An unparseable roster number leaves 0 (TryParse sets its out value to 0 on
                // failure), and two entries with the same number make Add throw.
                Int32.TryParse(rosterAndCharIDs[0], out rosterNum);
                List<int> uniqueIDsOfUnitsInRoster = new List<int>();
                string[] individualCharIDs = rosterAndCharIDs[1].Split(',');
                Logger.Log("   found roster " + rosterNum + "; now converting " + individualCharIDs.Length + " IDs to ints: " + rosterAndCharIDs[1]);
                for (int j = 0; j < individualCharIDs.Length; j++)
                {
                    int charID = -1;
                    bool parsedID = Int32.TryParse(individualCharIDs[j], out charID);
                    // Parts that fail to parse, such as the single empty part of an empty ID list
                    // ("3:"), are skipped, so an empty roster reads back as empty.
                    if (parsedID && charID > -1)
                    {
                        uniqueIDsOfUnitsInRoster.Add(charID);
                    }
                }
                rostersFound.Add(rosterNum, uniqueIDsOfUnitsInRoster);
            }
        }
        else
        {
            Logger.Log("   rosters is null!");
        }
        // Besides returning the rosters, this pushes them into Util, so every read, including the
        // one inside getCharactersInRoster, also overwrites Util's roster state.
        Util.setRosters(rostersFound);
        return rostersFound;
    }

    /// <summary>
    /// Clears out this save file's list of savedCharacters. Typically only done once at the beginning
    /// of a mid-battle save so that the battle can be stored in the save file, if any units are lost.
    /// </summary>
    public void clearSavedCharacters(List<SavedCharacter> charsToSave)
    {
        // Only savedCharacters is emptied; charsToSave is ignored and battleCharacters is left as
        // is.
        savedCharacters.Clear();
    }

    /// <summary>
    /// Provided with a list of units capturing the current state of a campaign roster,
    /// this function takes the converted SavedCharacter versions of the unit and adds them to the
    /// SavedGame object that will be saved as a file. (After the file is saved.)
    /// </summary>
    /// <param name="charsToSave">A list of SavedCharacter objects to be saved as part of the game
    /// save file that will be turned into a file.</param>
    public void addSavedCharacters(List<SavedCharacter> charsToSave)
    {
        // Appends without checking uniqueID, so adding the same characters twice stores
        // duplicates, and getCharactersInRoster then returns only the first match.
        for (int i = 0; i < charsToSave.Count; i++)
        {
            SavedCharacter savedChar = charsToSave[i];
            savedCharacters.Add(savedChar);
        }
    }

    /// <summary>
    /// Provided with a list of units capturing the current state of a campaign roster, this
    /// function takes the converted SavedCharacter versoins of the unit and adds them to the
    /// SavedGame object that will be saved as a file at the end of a campaign battle.
    /// </summary>
    /// <param name="charsToSave">A list of LoadedCharacters objects taken from the array holding
    /// all units in the current campaign battle.</param>
    public void addLoadedCharacters(List<LoadedCharacter> charsToSave)
    {
        for (int i = 0; i < charsToSave.Count; i++)
        {
            savedCharacters.Add(Util.convertLoadedCharacterToSavedCharacter(charsToSave[i]));
        }
    }

    /// <summary>
    /// Provided with a list of units that were in an active battle when it was saved mid-way,
    /// this function takes the converted SavedCharacter versions of the units and adds them to
    /// the game save file that will be written afterwards.
    /// </summary>
    /// <param name="charsToSave">A list of LoadedCharacters objects taken from the array holding
    /// all units in the current campaign battle.</param>
    public void addBattleCharacters(List<LoadedCharacter> charsToSave)
    {
        for (int i = 0; i < charsToSave.Count; i++)
        {
            battleCharacters.Add(Util.convertLoadedCharacterToSavedCharacter(charsToSave[i]));
        }
    }

    /// <summary>
    /// Logs a list of the character objects converted and stored in this SavedGame object.
    /// </summary>
    public void listCharacters()
    {
        for (int i = 0; i < savedCharacters.Count; i++)
        {
            Logger.Log("  loaded savedChar " + Util.getNameAsString(savedCharacters[i].charName)
                + " the " + savedCharacters[i].raceAndGender[1] + " "
                + savedCharacters[i].raceAndGender[0]
                + " " + savedCharacters[i].charClass);
        }
        for (int i = 0; i < battleCharacters.Count; i++)
        {
            Logger.Log("  loaded battleChar " + Util.getNameAsString(battleCharacters[i].charName)
                + " the " + battleCharacters[i].raceAndGender[1] + " "
                + battleCharacters[i].raceAndGender[0]
                + " " + battleCharacters[i].charClass);
        }
    }

    /// <summary>
    /// Takes the dictionary from Util class of actual item lists used during a game being saved
    /// and converts it to a List<string> that can be stored with a SavedGame object.
    /// </summary>
    /// <param name="commonInvs">Dictionary<int, List<Item>>, usually from Util static class</param>
    public void saveCommonInventories(Dictionary<int, List<Item>> commonInvs)
    {
        Logger.Log("running saveCommonInventories() in SaveLoad; commonInvs.Count = " + commonInvs.Count);
        commonInventories = commonInventoriesToStringList(commonInvs);
    }

    /// <summary>
    /// Call while running loadCampaign() to update a SavedGame's commonInventories
    /// member variable as it loads through, specifically so that if a script
    /// calls for an 'add all saved characters as returning player units', those
    /// new player units' items can be pulled from all associated commonInvnetories.
    /// </summary>
    /// <param name="commonInv">A common item inventory associated with a roster number,
    /// denoting which items are available to all player units who are also linked to that
    /// roster number.</param>
    public void addCommonInventory(int forRoster, List<Item> commonInventory)
    {
        Logger.Log("running addCommonInventory() " + forRoster + " in SaveLoad; contains " + commonInventory.Count + " items");
        // Round-trips all inventories through the string form, so the others are read back and
        // written again with this one.
        Dictionary<int, List<Item>> deserializedInventories = deserializeCommonInventories();
        if (deserializedInventories.ContainsKey(forRoster))
        {
            deserializedInventories[forRoster] = commonInventory;
        }
        else
        {
            deserializedInventories.Add(forRoster, commonInventory);
        }
        commonInventories = commonInventoriesToStringList(deserializedInventories);
        Logger.Log("   there are now " + commonInventories.Count + " common inventories in commonInventories");
    }

    /// <summary>
    /// Used to get an item's common inventory  for the rosterNum.
    /// Returns a copy of the inventory, so it does not affect the inventory
    /// stored in the deserialized dictionary.
    /// </summary>
    /// <param name="forRoster">Roster number of the common inventory desired.</param>
    /// <returns>A cloned list of Item objects associated with the roster number,
    /// or an empty list if one could not be found.</returns>
    public List<Item> getCommonInventory(int forRoster)
    {
        Dictionary<int, List<Item>> deserializedInventories = deserializeCommonInventories();
        List<Item> commonInventory = new List<Item>();
        if (deserializedInventories.ContainsKey(forRoster))
        {
            // Cloning keeps callers from altering the dictionary's lists, though that dictionary
            // is rebuilt from strings on every call anyway.
            commonInventory = Util.cloneListOfItems(deserializedInventories[forRoster]);
        }
        return commonInventory;
    }

    /// <summary>
    /// Serializes a dictionary of saved common inventories as a List<string>,
    /// so that it can be used when saving a campaign to a JSON file.
    /// </summary>
    /// <param name="dictionaryToConvert">Dictionary from Util class- usually this should be
    /// Util.combinedCommonInventories.</param>
    /// <returns>A List<string> version of the common inventories, with keys and values
    /// joined by '*'.</returns>
    private List<string> commonInventoriesToStringList(Dictionary<int, List<Item>> dictionaryToConvert)
    {
        List<string> dictionaryToStringList = new List<string>();
        if (dictionaryToConvert != null)
        {
            foreach (KeyValuePair<int, List<Item>> kvp in dictionaryToConvert)
            {
                string key = kvp.Key.ToString();
                string value = itemListToString(kvp.Value);
                // Format is "roster*items", for example "0*12|Sword|...@13|Shield|...".
                string serializedPair = key + "*" + value;
                dictionaryToStringList.Add(serializedPair);
            }
        }
        return dictionaryToStringList;
    }

    /// <summary>
    /// Turns a list of Item objects into a serialized string that can
    /// be stored with campaign save files, but must later be deserialized
    /// via the deserializedCommonInventory function.
    /// </summary>
    /// <param name="listToConvert">A set of Item objects (probably from
    /// Util. combinedCommonInventories)</param>
    /// <returns>A string joining the itmes with @ symbols and pure string data values
    /// for each item with | symbols. The values stored relevant to items are limited
    /// to the names of the items and their specific uses (the default values of an
    /// item if you access the Item prefab in the editor are no longer saved).</returns>
    private string itemListToString(List<Item> listToConvert)
    {
        Logger.Log("   converting commonInventory with " + listToConvert.Count + " items into a string");
        string listAsString = "";
        for (int i = 0; i < listToConvert.Count; i++)
        {
            Item item = listToConvert[i];
            // Field order here is the read order in deserializeCommonInventories: indexes 0 to 14,
            // then modifiers at 15, experience values at 16 and 17, booleans at 18 and 19.
            // Reordering or inserting fields breaks every existing save. A '|', '@' or '*' inside
            // any string field shifts or splits the fields when read back.
            string itemAsString = item.itemID
                + "|" + item.itemName.Replace("'", "~~")
                + "|" + item.useableWith
                + "|" + item.commonality
                + "|" + item.value
                + "|" + item.usesRemaining
                + "|" + item.maxUses
                + "|" + item.grantedSkills
                + "|" + item.runsScripts
                + "|" + item.grantedStatus
                + "|" + item.grantedTags
                + "|" + item.masteriesReq
                + "|" + item.image
                + "|" + item.sound
                + "|" + item.description;
            // Stat modifiers become "key,value" joined by '/', for example {str:2, def:-1} gives
            // "str,2/def,-1"; reading splits on '/' and then on the first ','.
            string modifiers = "";
            foreach (KeyValuePair<string, int> kvp in item.statModifiers)
            {
                if (modifiers.Length > 0)
                {
                    modifiers += "/";
                }
                modifiers += kvp.Key + "," + kvp.Value;
            }
            itemAsString += "|" + modifiers
            + "|" + item.grantsExperience
            + "|" + item.expScaledAgainstLevel
            + "|" + Util.boolToString(item.personalItem)
            + "|" + Util.boolToString(item.sellable)
            + "|" + item.generatedFrom
            + "|" + item.loadID
            + "|" + item.removedStatus
            + "|" + item.altersEquipment
            + "|" + Util.concatenateStringList(item.bookContents, "|", andFlank: true, addParentheses: 0);

            listAsString += itemAsString;
            // '@' separates items only between entries, never after the last, so one item gives no
            // '@' and an empty list gives "".
            if (i < listToConvert.Count - 1)
            {
                listAsString += "@";
            }
        }
        return listAsString;
    }

    /// <summary>
    /// Deserializes a List<string> saved in a SavedGame by campaign saver, back into
    /// the common inventories saved across a number of campaigns.
    /// </summary>
    /// <returns>A dictionary of common item inventories associated with their roster
    /// numbers.</returns>
    public Dictionary<int, List<Item>> deserializeCommonInventories()
    {
        Logger.Log("running deserializeCommonInventories() in SaveLoad");
        Dictionary<int, List<Item>> deserializedInventories = new Dictionary<int, List<Item>>();
        if (commonInventories != null)
        {
            for (int i = 0; i < commonInventories.Count; i++)
            {
                List<Item> commonInventory = new List<Item>();
                string rosterAndItems = commonInventories[i];
                string[] keyValues = rosterAndItems.Split('*');
                // Only the first '*' part is the roster number; a non-numeric key makes
                // Int32.Parse throw, unlike the TryParse used for rosters.
                int rosterNum = Int32.Parse(keyValues[0]);
                // Everything after the second '*' is dropped by this index, so an item field
                // containing '*' would cut that inventory short when reading it back.
                string listAsString = keyValues[1];
                // A roster whose inventory serialized to an empty string is never added to the
                // result, so an empty inventory saved for roster 3 reads back as no key 3 at all
                // rather than an empty list.
                if (listAsString.Length > 0)
                {
                    List<string> itemsAsStrings = Util.splitString(listAsString, '@');

                    for (int j = 0; j < itemsAsStrings.Count; j++)
                    {
                        List<string> itemAttributes = Util.splitString(itemsAsStrings[j], '|');
                        Item newItem = new Item();
                        newItem.itemID = Int32.Parse(itemAttributes[0]);
                        // Reverses the "'" to "~~" swap made when writing, so a name that really
                        // contained "~~" comes back with apostrophes instead.
                        newItem.itemName = itemAttributes[1].Replace("~~", "'");
                        newItem.useableWith = itemAttributes[2];
                        newItem.commonality = Int32.Parse(itemAttributes[3]);
                        newItem.value = Int32.Parse(itemAttributes[4]);
                        newItem.usesRemaining = Int32.Parse(itemAttributes[5]);
                        newItem.maxUses = Int32.Parse(itemAttributes[6]);
                        newItem.grantedSkills = itemAttributes[7];
                        newItem.runsScripts = itemAttributes[8];
                        newItem.grantedStatus = itemAttributes[9];
                        newItem.grantedTags = itemAttributes[10];
                        newItem.masteriesReq = itemAttributes[11];
                        newItem.image = itemAttributes[12];
                        newItem.sound = itemAttributes[13];
                        newItem.description = itemAttributes[14];
                        Dictionary<string, int> newStatModifiers = new Dictionary<string, int>();
                        List<string> modifiers = Util.splitString(itemAttributes[15], '/');
                        foreach (string modifier in modifiers)
                        {
                            List<string> keyValuePair = Util.splitStringInTwo(modifier, ',');
                            if (keyValuePair.Count > 1)
                            {
                                string statToModify = keyValuePair[0];
                                int statChange = Int32.Parse(keyValuePair[1]);
                                newStatModifiers.Add(statToModify, statChange);
                            }
                        }
                        newItem.statModifiers = newStatModifiers;
                        newItem.grantsExperience = Int32.Parse(itemAttributes[16]);
                        newItem.expScaledAgainstLevel = Int32.Parse(itemAttributes[17]);
                        // Entries with only 18 fields keep the Item defaults for personalItem and
                        // sellable, and entries with fewer than 25 keep them for generatedFrom,
                        // loadID, removedStatus, altersEquipment and bookContents.
                        if (itemAttributes.Count > 18)
                        {
                            newItem.personalItem = Util.stringToBool(itemAttributes[18]);
                            // When index 18 exists, index 19 is read as well, so an entry with
                            // exactly 19 fields throws here.
                            newItem.sellable = Util.stringToBool(itemAttributes[19], defaultToValue: true);
                        }
                        if (itemAttributes.Count > 24)
                        {
                            newItem.generatedFrom = itemAttributes[20];
                            newItem.loadID = itemAttributes[21];
                            newItem.removedStatus = itemAttributes[22];
                            newItem.altersEquipment = itemAttributes[23];
                            // Every field from index 24 on is a page; the single empty field written
                            // for an item with no pages reads back as no pages.
                            if (itemAttributes.Count > 25 || itemAttributes[24].Length > 0)
                            {
                                newItem.bookContents = itemAttributes.GetRange(24, itemAttributes.Count - 24);
                            }
                        }
                        commonInventory.Add(newItem);
                    }
                    Logger.Log("   common inventory " + rosterNum + " deserialized, contains "
                        + commonInventory.Count + " items: " + Util.concatenateItemsList(commonInventory, ",", andFlank: true, addParentheses: 0));
                    deserializedInventories.Add(rosterNum, commonInventory);
                }
            }
        }
        else
        {
            // A null field is replaced with an empty list so later calls see a list rather than
            // null.
            commonInventories = new List<string>();
        }
        return deserializedInventories;
    }

    /// <summary>
    /// Turns a list of armyInfo objects into a serialized version that can be stored in
    /// a SavedGame's json file when writing resume/save files.
    /// </summary>
    /// <param name="armyInfoToConvert">The List<ArmyInfo> to be converted; usually from the
    /// List<ArmyInfo> armies class variable in GridManager.</param>
    /// <returns>A serialized version for this list which can be stored (and deserialized out of)
    /// a SavedGame object for a campaign being saved.</returns>
    public List<string> armyInfoToStringList(List<ArmyInfo> armyInfoToConvert)
    {
        List<string> armyInfoToStringList = new List<string>();
        for (int i = 0; i < armyInfoToConvert.Count; i++)
        {
            // begin serializing per-army info
            string serializedArmy = armyInfoToConvert[i].num
                + "/" + Util.boolToString(armyInfoToConvert[i].isHuman) + "/"
                + Util.boolToString(armyInfoToConvert[i].isDefeated) + "/"
                + armyInfoToConvert[i].armyName + "/"
                + armyInfoToConvert[i].colorName + "/"
                + Util.concatenateIntList(armyInfoToConvert[i].allies, "|") + "/"
                + armyInfoToConvert[i].usingRoster + "/"
                + armyInfoToConvert[i].spawnedFromRoster + "/"
                + armyInfoToConvert[i].aiProfile.profileName + "/";
            // now serialize per-army stats information, since it's a dictionary
            List<string> armyStats = stringIntDictionaryToStringList(armyInfoToConvert[i].stats);
            for (int j = 0; j < armyStats.Count; j++)
            {
                serializedArmy += armyStats[j];
                if (j < armyStats.Count - 1)
                {
                    serializedArmy += "^";
                }
            }
            armyInfoToStringList.Add(serializedArmy);
        }
        return armyInfoToStringList;
    }

    /// <summary>
    /// De-serializes campaign army info stored in a game save file and re-creates a
    /// list of ArmyInfo objects.
    /// </summary>
    /// <returns>A List<ArmyInfo> objects because that is the variable
    /// in GridManager that should be loaded.</returns>
    public List<ArmyInfo> deserializeArmyInfo()
    {
        // armyInfo must be non-null here; the constructor sets it to an empty list.
        Logger.Log("running deserializeArmyInfo() in SaveLoad; armyInfo.Count = " + armyInfo.Count);
        List<ArmyInfo> listToReturn = new List<ArmyInfo>();
        for (int i = 0; i < armyInfo.Count; i++)
        {
            Logger.Log("   reassembling armyInfo " + i + ": " + armyInfo[i]);
            List<string> serializedArmyInfo = Util.splitString(armyInfo[i], '/');
            ArmyInfo armyInfoToReturn = new ArmyInfo();
            string indexString = serializedArmyInfo[0];
            int indexInt = 0;
            Int32.TryParse(indexString, out indexInt);
            armyInfoToReturn.num = indexInt;
            armyInfoToReturn.isHuman = Util.stringToBool(serializedArmyInfo[1]);
            armyInfoToReturn.isDefeated = Util.stringToBool(serializedArmyInfo[2]);
            armyInfoToReturn.armyName = serializedArmyInfo[3];
            armyInfoToReturn.colorName = serializedArmyInfo[4];
            armyInfoToReturn.allies = Util.stringListToIntList(Util.splitString(serializedArmyInfo[5], '|'));
            // conditional used to keep save file compatibility with things saved earlier
            // in 2020, when roster indicators were not saved for campaigns
            if (serializedArmyInfo.Count > 7)
            {
                // The return value is ignored; on a parse failure TryParse still writes 0 into the
                // field.
                Int32.TryParse(serializedArmyInfo[6], out armyInfoToReturn.usingRoster);
                Int32.TryParse(serializedArmyInfo[7], out armyInfoToReturn.spawnedFromRoster);
            }
            if (serializedArmyInfo.Count > 8)
            {
                Logger.Log("        AI profile info " + i + ", army " + indexInt + ", aiProfile: " + serializedArmyInfo[8]);
                armyInfoToReturn.setNewAIProfile(serializedArmyInfo[8]);
            }
            // conditional used to keep save file compatibility with things saved earlier than
            // August 2020, when individual armyInfo objects with different stat trackers
            // were introduced
            if (serializedArmyInfo.Count > 9)
            {
                List<string> stringListOfStats = Util.splitString(serializedArmyInfo[9], '^');
                Dictionary<string, int> statsForArmy = stringListToStringIntDictionary(stringListOfStats);
                armyInfoToReturn.passStats(statsForArmy);
            }
            listToReturn.Add(armyInfoToReturn);
        }
        return listToReturn;
    }

    /// <summary>
    /// Serializes a dictionary into a List<string>, usually of string/int pairings, so that the
    /// SavedGame class can store it. Deserialize using stringToStringIntDictionary.
    /// ***Tailored to dictionary of <string, int> types for key and value, be careful when using
    /// it for non-int dictionaries***
    /// </summary>
    /// <param name="dictionaryToConvert"></param>
    /// <returns></returns>
    public List<string> stringIntDictionaryToStringList(Dictionary<string, int> dictionaryToConvert)
    {
        List<string> dictionaryToStringList = new List<string>();
        foreach (KeyValuePair<string, int> kvp in dictionaryToConvert)
        {
            string key = kvp.Key.ToString();
            string value = kvp.Value.ToString();
            // Uses '|' between key and value, so a key containing '|' is split at that character
            // when read back.
            string serializedPair = key + "|" + value;
            dictionaryToStringList.Add(serializedPair);
        }
        return dictionaryToStringList;
    }

    /// <summary>
    /// Serializes a dictionary of <int, string> members so that it can be stored with a
    /// SavedGame object used in the SaveLoad system.
    /// </summary>
    /// <param name="dictionaryToConvert"></param>
    /// <returns></returns>
    private List<string> intStringDictionaryToStringList(Dictionary<int, string> dictionaryToConvert)
    {
        List<string> dictionaryToStringList = new List<string>();
        foreach (KeyValuePair<int, string> kvp in dictionaryToConvert)
        {
            string key = kvp.Key.ToString();
            string value = kvp.Value.ToString();
            string serializedPair = key + "|" + value;
            dictionaryToStringList.Add(serializedPair);
        }
        return dictionaryToStringList;
    }

    /// <summary>
    /// Serializes a dictionary of <string, string> members (usually for string variables) so
    /// that it can be stored with a save file (which follows the JSONSerializable protocol, so
    /// normal dictionaries cannot be stored).
    /// </summary>
    /// <param name="dictionaryToConvert"></param>
    /// <returns></returns>
    public List<string> stringStringDictionaryToStringList(Dictionary<string, string> dictionaryToConvert)
    {
        List<string> dictionaryToStringList = new List<string>();
        foreach (KeyValuePair<string, string> kvp in dictionaryToConvert)
        {
            string key = kvp.Key.ToString();
            string value = kvp.Value.ToString();
            // A backtick separates key and value here, unlike the '|' used elsewhere, so string
            // values may contain '|'. Reading takes only the text before the second backtick as
            // the value.
            string serializedPair = key + "`" + value;
            dictionaryToStringList.Add(serializedPair);
        }
        return dictionaryToStringList;
    }

    /// <summary>
    /// Serializes a dictionary of <string, string list> members (usually for string variables) so
    /// that it can be stored with a save file (which follows the JSONSerializable protocol, so
    /// normal dictionaries cannot be stored). This version follows the protocol that this
    /// serialized dictionary is for a group of strings that should be recreated as their own
    /// list, so it uses the split mark of ',' instead of ',' so that they aren't fused.
    /// </summary>
    /// <param name="dictionaryToConvert"></param>
    /// <returns></returns>
    public List<string> stringStringListDictionaryToStringList(Dictionary<string, List<string>> dictionaryToConvert)
    {
        List<string> dictionaryToStringList = new List<string>();
        foreach (KeyValuePair<string, List<string>> kvp in dictionaryToConvert)
        {
            string key = kvp.Key.ToString();
            List<string> value = kvp.Value;
            string serializedValueList = "";
            for (int i = 0; i < value.Count; i++)
            {
                serializedValueList += value[i];
                if (i < value.Count - 1)
                {
                    // Values are comma-joined under a '|' key separator, for example key "a" with
                    // ["x","y"] gives "a|x,y"; a value containing ',' splits into extra entries on
                    // reading.
                    serializedValueList += ",";
                }
            }
            string serializedPair = key + "|" + serializedValueList;
            dictionaryToStringList.Add(serializedPair);
        }
        return dictionaryToStringList;
    }

    /// <summary>
    /// Takes a List<List<string>> type and serializes it via the Util class's
    /// concatenateStringList regular list version into a List<string> so that it can be
    /// stored in a campaign save file. Reverse the procedure with Util.splitString.
    /// </summary>
    /// <param name="listToConvert"></param>
    /// <returns></returns>
    public List<string> listListStringToStringList(List<List<string>> listToConvert)
    {
        List<string> listSerialized = new List<string>();
        if (listToConvert != null)
        {
            foreach (List<string> list in listToConvert)
            {
                string serializedValue = Util.concatenateStringList(list, ",", andFlank: false, addParentheses: 0);
                listSerialized.Add(serializedValue);
            }
        }
        return listSerialized;
    }

    /// <summary>
    /// Serializes a dictionary of <string, area> members (usually for string variables) so
    /// that it can be stored with a save file (which follows the JSONSerializable protocol, so
    /// normal dictionaries cannot be stored).
    /// </summary>
    /// <param name="dictionaryToConvert"></param>
    /// <returns></returns>
    public List<string> stringAreaDictionaryToStringList(Dictionary<string, Area> dictionaryToConvert)
    {
        List<string> dictionaryToStringList = new List<string>();
        foreach (KeyValuePair<string, Area> kvp in dictionaryToConvert)
        {
            string key = kvp.Key.ToString();
            Area value = kvp.Value;
            // Written as top,bottom,left,right; Area.Parse on reading receives the four parts in
            // this order.
            string serializedValue = value.topYCoord.ToString() + ","
                + value.bottomYCoord.ToString() + ","
                + value.leftXCoord.ToString() + ","
                + value.rightXCoord.ToString();
            string serializedPair = key + "|" + serializedValue;
            dictionaryToStringList.Add(serializedPair);
        }
        return dictionaryToStringList;
    }

    /// <summary>
    /// Converts a List<string> that was serialized (usually for membership in a SavedGame object)
    /// back into a dictionary of string/int type.
    /// </summary>
    /// <param name="serializableVersion">A List<string> type representing a dictionary (usually
    /// key/value pairs that sandwich a | mark to reassemble a string/int type dictionary).</param>
    /// <returns></returns>
    public Dictionary<string, int> stringListToStringIntDictionary(List<string> serializableVersion)
    {
        Dictionary<string, int> dictionary = new Dictionary<string, int>();
        if (serializableVersion != null)
        {
            foreach (string str in serializableVersion)
            {
                string[] stringIntPair = str.Split('|');
                string key = stringIntPair[0];
                int value = 0;
                // An entry without '|' gets value 0, and an unparseable value also becomes 0; a
                // repeated key makes Add throw.
                if (stringIntPair.Length > 1)
                {
                    Int32.TryParse(stringIntPair[1], out value);
                }
                dictionary.Add(key, value);
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Converts a List<string> that was serialized (usually for membership in a SavedGame object)
    /// back into a dictionary of string/string type.
    /// </summary>
    /// <param name="serializableVersion">A List<string> type representing a dictionary (usually
    /// key/value pairs that sandwich a | mark to reassemble a string/int type dictionary).</param>
    /// <returns></returns>
    public Dictionary<string, string> stringListToStringStringDictionary(List<string> serializableVersion)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        if (serializableVersion != null)
        {
            foreach (string str in serializableVersion)
            {
                string[] stringIntPair = str.Split('`');
                string key = stringIntPair[0];
                // An entry with no backtick makes this index throw.
                string value = stringIntPair[1];
                dictionary.Add(key, value);
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Converts a List<string> that was serialized (usually for membership in a SavedGame object)
    /// back into a dictionary of string/string list type.
    /// </summary>
    /// <param name="serializableVersion">A List<string> type representing a dictionary (usually
    /// key/value pairs that sandwich a | mark to reassemble a string/int type dictionary).</param>
    /// <returns></returns>
    public Dictionary<string, List<string>> stringListToStringStringListDictionary(List<string> serializableVersion)
    {
        Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
        if (serializableVersion != null)
        {
            foreach (string str in serializableVersion)
            {
                string[] stringIntPair = str.Split('|');
                string key = stringIntPair[0];
                // An entry with no '|' makes this index throw; a repeated key makes Add throw. The
                // empty value written for an empty list reads back as an empty list.
                List<string> value = new List<string>();
                if (stringIntPair[1].Length > 0)
                {
                    value = Util.splitString(stringIntPair[1], ',');
                }
                dictionary.Add(key, value);
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Converts a List<string> which has been serialized from a List<List<string>> back
    /// into a List<List<string>>.
    /// </summary>
    /// <param name="serializableVersion">A List<string> type representing a dictionary (usually
    /// key/value pairs that sandwich a | mark to reassemble a string/int type dictionary).</param>
    /// <returns></returns>
    public List<List<string>> stringListListListString(List<string> serializableVersion)
    {
        List<List<string>> listToReturn = new List<List<string>>();
        if (serializableVersion != null)
        {
            foreach (string str in serializableVersion)
            {
                List<string> value = Util.splitString(str, ',');
                listToReturn.Add(value);
            }
        }
        return listToReturn;
    }

    /// <summary>
    /// Converts a List<string> that was serialized (usually for membership in a SavedGame object)
    /// back into a dictionary of string/area type.
    /// </summary>
    /// <param name="serializableVersion">A List<string> type representing a dictionary (usually
    /// key/value pairs that sandwich a | mark to reassemble a string/int type dictionary).</param>
    /// <returns></returns>
    public Dictionary<string, Area> stringListToStringAreaDictionary(List<string> serializableVersion)
    {
        Dictionary<string, Area> dictionary = new Dictionary<string, Area>();
        if (serializableVersion != null)
        {
            foreach (string str in serializableVersion)
            {
                // Same layout as stringAreaDictionaryToStringList writes:
                // "key|top,bottom,left,right".
                string[] stringIntPair = str.Split('|');
                string key = stringIntPair[0];
                List<string> value = Util.splitString(stringIntPair[1], ',');
                Area areaValue = new Area();
                areaValue.Parse(value);
                dictionary.Add(key, areaValue);
            }
        }
        return dictionary;
    }

    public SavedGame()
    {
        savedOnDayAndTime = "";
        customSaveSlotVar = "";
        customSaveSlotString = "";
        customSaveSlotVar2 = "";
        customSaveSlotString2 = "";
        // -1 in this and the battle counters below stands for a value that has not been set yet.
        savedSeed = -1;
        campaign = "";
        scene = "";
        unityScene = "";
        startDay = 1;
        startMonth = 1;
        startYear = 4452;
        daysInAMonth = 28;
        // Ten month names with 28 days each is the default calendar; a campaign's own values
        // replace these when it is saved.
        List<string> monthNamesSA = new List<string>();
        monthNamesSA.Add("Unimensis");
        monthNamesSA.Add("Duomensis");
        monthNamesSA.Add("Tresemensis");
        monthNamesSA.Add("Quattormensis");
        monthNamesSA.Add("Quincamensis");
        monthNamesSA.Add("Sextamensis");
        monthNamesSA.Add("Septemensis");
        monthNamesSA.Add("Octomensis");
        monthNamesSA.Add("Novamensis");
        monthNamesSA.Add("Decamensis");
        monthNames = monthNamesSA;
        scheduledEvents = new List<string>();
        weaponDurabilityOn = true;
        expScaling = 1.0f;
        // 999 acts as a practically unlimited number of mid-battle saves for campaigns that do not
        // restrict them.
        midBattleSavesPermitted = 999;
        aura = 2500;
        food = 100;
        // Taking the current ID counters means a save built before any characters or items exist
        // still restores counters consistent with the running game.
        lastUniqueCharID = UniqueID.lastCharID();
        lastUniqueItemID = UniqueID.lastItemID();
        lastPersonalities = new List<string>();
        lastLifeSkills = new List<string>();
        lastClasses = new List<string>();
        battleScores = new List<string>();
        savedCharacters = new List<SavedCharacter>();
        mapSeed = -1;
        roundsPassed = -1;
        absoluteTurn = -1;
        moveTurn = -1;
        currArmyNum = -1;
        music = "";
        soundLoops = new List<string>();
        armyInfo = new List<string>();
        objectiveReticles = new List<string>();
        holds = new List<string>();
        removedSpawns = new List<string>();
        // customInts, customStrings, customLists, customAreas, commonInventories, rosters and
        // reputations stay null here; the readers treat null as empty.
        battleCharacters = new List<SavedCharacter>();
    }
}
