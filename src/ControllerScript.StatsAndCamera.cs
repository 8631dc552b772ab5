/*
 * Carries out script-driven requests on characters, items, doors, NPCs, scripts and achievements,
 * and drives skill buttons, camera rotation and zoom, and the loading of data libraries from XML.
 * Character requests find their target through getUnitDataFromName and treat a category of "Not
 * Found" as no match, so a missing name does nothing. Door, stat and rotation work is passed on to
 * battlefieldScript. Camera methods only set targets and flags such as targetFOV, zoomSpeed,
 * zoomingCam, tiltCamAroundY and rotatingCam, which other code then uses to move the camera. The
 * library builders share one LoadXML component on controller, and each one hands its parsed result
 * to a static store.
 */
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Assertions.Must;
using System;
using System.Linq;
using UnityEngine.Rendering.Universal;

public partial class ControllerScript : MonoBehaviour, IActionBridge {

    /// <summary>
    /// Sends an item to a roster's reserve supplies or to a named character. An item that goes to a
    /// character is equipped only when autoEquip is set. A character whose inventory is full gets
    /// nothing, and the item falls back to the current roster's reserve.
    /// </summary>
    public void giveItemTo(Item itemData, string recipientName, bool autoEquip)
    {
        // The reserve branch is taken for the literal name "reserve supplies", compared after
        // Util.stringToAllLowerCase, or for any name that Util.isStringANumber accepts. A numeric
        // name picks the roster by number.
        if (Util.stringToAllLowerCase(recipientName) == "reserve supplies" || Util.isStringANumber(recipientName))
        {
            // Starts from the current roster, so "reserve supplies" targets Util.currRoster and
            // only a numeric name such as "2" redirects the item to roster 2.
            int rosterToHax = Util.currRoster;
            if (Util.isStringANumber(recipientName))
            {
                int.TryParse(recipientName, out rosterToHax);
            }

            // A reserve list is made on first use, so a roster that has no entry in
            // commonInventories gets a new list holding just this item.
            if (commonInventories.ContainsKey(rosterToHax))
            {
                Logger.Log("   adding " + itemData.itemName + " to reserve inventory for roster " + rosterToHax);
                commonInventories[rosterToHax].Add(itemData);
            }
            else
            {
                Logger.Log("   couldn't find reserve inventory for roster " + rosterToHax + "; creating with " + itemData.itemName + " inside");
                commonInventories.Add(rosterToHax, new List<Item> { itemData });
            }
        }
        else
        {
            // The lookup passes null as the second argument, and a miss is signalled by the "Not
            // Found" category rather than by a null result.
            LoadedCharacter charToGetData = getUnitDataFromName(recipientName, null);
            if (charToGetData.category != "Not Found")
            {
                Logger.Log("   giving " + itemData.itemName + " to " + recipientName);
                // The inventory holds at most 12 items. A character with 11 items still takes the
                // new one, and a character with 12 sends it to reserve.
                if (charToGetData.inventory.Count < 12)
                {
                    charToGetData.inventory.Add(itemData);
                    // Equips by itemID right after the Add, so the item is already in the
                    // inventory when equip looks for it.
                    if (autoEquip)
                    {
                        // equip newly added item
                        charToGetData.equip(itemData.itemID, false);
                    }
                }
                else
                {
                    // The overflow always goes to Util.currRoster's reserve and never to any
                    // roster named elsewhere. The list is created here if it is missing.
                    Logger.Log("   ...but " + recipientName + "'s inventory is full!  dropping in reserve supplies instead");
                    if (commonInventories.ContainsKey(Util.currRoster))
                    {
                        Logger.Log("   adding " + itemData.itemName + " to reserve inventory for roster " + Util.currRoster);
                        commonInventories[Util.currRoster].Add(itemData);
                    }
                    else
                    {
                        Logger.Log("   couldn't find reserve inventory for roster " + Util.currRoster + "; creating with " + itemData.itemName + " inside");
                        commonInventories.Add(Util.currRoster, new List<Item> { itemData });
                    }
                    // Reads commonInventories[Util.currRoster] after the add-or-create above, so
                    // the key is certain to exist by this point.
                    Logger.Log("   new roster " + Util.currRoster + " reserve supplies: " + Util.concatenateItemsList(commonInventories[Util.currRoster], ", ", true, 0));
                }
            }
        }
    }

    /// <summary>
    /// Changes a loaded character's class through Util.adjustUnitDataForNewClass. It does nothing
    /// when loadedCharacters is null or the name does not resolve.
    /// </summary>
    public void changeCharClass(string charName, string charClass)
    {
        Logger.Log("running changeCharClass() in ControllerScript; charName: " + charName + ", charClass: " + charClass);
        if (loadedCharacters != null)
        {
            LoadedCharacter charToChange = getUnitDataFromName(charName, null);
            if (charToChange.category != "Not Found")
            {
                charToChange = Util.adjustUnitDataForNewClass(charToChange, charClass);
            }
        }
    }

    /// <summary>
    /// The three door methods pass coordinates in y,x order together with the door name to
    /// battlefieldScript. Each is silently skipped when no battlefield exists.
    /// </summary>
    public void lockDoor(int atY, int atX, string doorName)
    {
        if (battlefieldScript != null)
        {
            Logger.Log("running lockDoor() in ControllerScript; coords " + atY + "," + atX + " and doorName " + doorName);
            // Before loading finishes, the change counts as precombat, and that flag is passed on
            // so the battlefield can treat setup-time door changes apart from changes made in
            // play.
            bool precombat = !finishedLoading;
            battlefieldScript.lockDoor(atY, atX, doorName, precombat);
        }
    }

    public void openDoorAction(int atY, int atX, string doorName)
    {
        if (battlefieldScript != null)
        {
            Logger.Log("running openDoorAction() in ControllerScript; coords " + atY + "," + atX + " and doorName " + doorName);
            bool precombat = !finishedLoading;
            battlefieldScript.openDoorAction(atY, atX, doorName, precombat);
        }
    }

    public void unlockDoor(int atY, int atX, string doorName)
    {
        if (battlefieldScript != null)
        {
            Logger.Log("running unlockDoor() in ControllerScript; coords " + atY + "," + atX + " and doorName " + doorName);
            bool precombat = !finishedLoading;
            battlefieldScript.unlockDoor(atY, atX, doorName, precombat);
        }
    }

    /// <summary>
    /// Sets one field or stat on a character by its label. The battlefield unit is tried first, and
    /// the loaded character data is edited only when battlefieldScript.setStatFromAction returns
    /// false. When there is no battlefield at all, nothing is changed.
    /// </summary>
    public void setStatFromAction(string charName, string stat, string operationOrString)
    {
        Logger.Log("running setStat() in ControllerScript; charName: " + charName + ", stat: " + stat + ", operationOrString: " + operationOrString);
        if (battlefieldScript != null)
        {
            if (!battlefieldScript.setStatFromAction(charName, stat, operationOrString))
            {
                // This fallback needs the loaded character list. The stat labels are then matched
                // in order, and any label not matched exactly falls to the generic numeric stat
                // branch at the end.
                if (loadedCharacters != null)
                {
                    // do this if battlefieldScript couldn't find the unit
                    LoadedCharacter charToChange = getUnitDataFromName(charName, null);
                    if (charToChange.category != "Not Found")
                    {
                        if (stat == "Army")
                        {
                            // Numeric fields such as Army are changed through Util.operate, which
                            // takes the operation string and the current value, so the result is
                            // derived from the current army.
                            charToChange.unitArmy = Util.operate(operationOrString, charToChange.unitArmy);
                        }
                        else if (stat == "Coords")
                        {
                            // The value is expected in "y:x" form, so "4:7" puts the unit at row
                            // 4, column 7, stored as coords[0]=4 and coords[1]=7.
                            List<string> coordsSplit = Util.splitString(operationOrString, ':');
                            int y = charToChange.coords[0];
                            int x = charToChange.coords[1];
                            int.TryParse(coordsSplit[0], out y);
                            int.TryParse(coordsSplit[1], out x);
                            charToChange.coords[0] = y;
                            charToChange.coords[1] = x;
                        }
                        else if (stat == "Facing")
                        {
                            charToChange.facing = operationOrString;

                        }
                        else if (stat == "Name")
                        {
                            // The name is stored as a list of parts split on ':', so "Ana:Reyes"
                            // becomes ["Ana", "Reyes"].
                            charToChange.charName = Util.splitString(operationOrString, ':');

                        }
                        else if (stat == "Load ID")
                        {
                            // Colons stand in for path slashes in the action string, so
                            // "units:ana" is stored as the load ID "units/ana".
                            charToChange.loadID = operationOrString.Replace(':', '/');

                        }
                        else if (stat == "Class")
                        {
                            charToChange.charClass = operationOrString;
                        }
                        else if (stat == "Base Class")
                        {
                            charToChange.baseClass = operationOrString;
                        }
                        else if (stat == "Sprite Set")
                        {
                            charToChange.spriteSet = operationOrString;
                        }
                        else if (stat == "Player Ref")
                        {
                            charToChange.playerRef = operationOrString;
                        }
                        else if (stat == "Race")
                        {
                            // raceAndGender is positional: index 0 is race, 1 is sex and 2 is
                            // sexual preference. The Morale branch below reads index 0 to test for
                            // "Golem".
                            charToChange.raceAndGender[0] = operationOrString;
                        }
                        else if (stat == "Sex")
                        {
                            charToChange.raceAndGender[1] = operationOrString;
                        }
                        else if (stat == "Sexual Preference")
                        {
                            charToChange.raceAndGender[2] = operationOrString;
                        }
                        else if (stat == "Move Sound")
                        {
                            charToChange.moveSound = operationOrString;
                        }
                        else if (stat == "Move Type")
                        {
                            // Sets both the current and the default move type, so later code that
                            // restores the default does not undo this change.
                            charToChange.moveType = operationOrString;
                            charToChange.defaultMoveType = operationOrString;
                        }
                        else if (stat == "Default Expression")
                        {
                            charToChange.defaultFacialExpression = operationOrString;
                        }
                        else if (stat.Contains("Familiarity"))
                        {
                            // The label has the form "Familiarity <name>". Removing the prefix
                            // leaves either a character name or "List:<listName>". The Friendship
                            // and Romance branches below use the same scheme on their own
                            // dictionaries.
                            string charNameBeingSet = stat.Replace("Familiarity ", "");
                            // An ID above -1 means the name resolved to a character, and only then
                            // is a single entry updated.
                            int uniqueIDBeingSet = getUniqueIDFromName(charNameBeingSet);
                            if (uniqueIDBeingSet > -1)
                            {
                                int priorValue = charToChange.getFamiliarityValue(uniqueIDBeingSet);
                                Logger.Log(charToChange.getName() + "'s Familiarity value for " + charNameBeingSet + " was " + priorValue + "...");
                                // A relationship with no entry yet counts as 0 before the
                                // operation runs, so the first change is applied on top of zero.
                                if (charToChange.familiarity.ContainsKey(uniqueIDBeingSet))
                                {
                                    charToChange.familiarity[uniqueIDBeingSet] = Util.operate(operationOrString, priorValue);
                                }
                                else
                                {
                                    charToChange.familiarity.Add(uniqueIDBeingSet, Util.operate(operationOrString, 0));
                                }
                                Logger.Log("...and from priorValue priorValue, is now " + charToChange.getFamiliarityValue(uniqueIDBeingSet) + "!");
                            }
                            else if (charNameBeingSet.Contains("List:"))
                            {
                                // For "List:Party" the list name is "Party", and
                                // ActionRunner.getList supplies the member names. Each member is
                                // updated in turn, and members whose names do not resolve are
                                // skipped.
                                string listName = charNameBeingSet.Replace("List:", "");
                                List<string> charsInList = ActionRunner.getList(listName);
                                Logger.Log("list detected! setting " + charToChange.getName() + "'s Familiarity value for " + charsInList.Count + " characters in " + listName + "...");
                                for (int c = 0; c < charsInList.Count; c++)
                                {
                                    Logger.Log("   charsInList " + c + " = " + charsInList[c]);
                                    uniqueIDBeingSet = getUniqueIDFromName(charsInList[c]);
                                    if (uniqueIDBeingSet > -1)
                                    {
                                        Logger.Log(charToChange.getName() + "'s Familiarity value for " + charsInList[c] + " was " + charToChange.getFamiliarityValue(uniqueIDBeingSet) + "...");
                                        if (charToChange.familiarity.ContainsKey(uniqueIDBeingSet))
                                        {
                                            charToChange.familiarity[uniqueIDBeingSet] = Util.operate(operationOrString, charToChange.getFamiliarityValue(uniqueIDBeingSet));
                                        }
                                        else
                                        {
                                            charToChange.familiarity.Add(uniqueIDBeingSet, Util.operate(operationOrString, 0));
                                        }
                                        Logger.Log("...and is now " + charToChange.getFamiliarityValue(uniqueIDBeingSet) + "!");
                                    }
                                }
                            }
                        }
                        else if (stat.Contains("Friendship"))
                        {
                            // This uses the same single-name or "List:" handling as Familiarity,
                            // but works on the friendship dictionary and the getFriendshipValue
                            // accessor.
                            string charNameBeingSet = stat.Replace("Friendship ", "");
                            int uniqueIDBeingSet = getUniqueIDFromName(charNameBeingSet);
                            if (uniqueIDBeingSet > -1)
                            {
                                int priorValue = charToChange.getFriendshipValue(uniqueIDBeingSet);
                                Logger.Log(charToChange.getName() + "'s Friendship value for " + charNameBeingSet + " was " + priorValue + "...");
                                if (charToChange.friendship.ContainsKey(uniqueIDBeingSet))
                                {
                                    charToChange.friendship[uniqueIDBeingSet] = Util.operate(operationOrString, priorValue);
                                }
                                else
                                {
                                    charToChange.friendship.Add(uniqueIDBeingSet, Util.operate(operationOrString, 0));
                                }
                                Logger.Log("...and is now " + charToChange.getFriendshipValue(uniqueIDBeingSet) + "!");
                            }
                            else if (charNameBeingSet.Contains("List:"))
                            {
                                string listName = charNameBeingSet.Replace("List:", "");
                                List<string> charsInList = ActionRunner.getList(listName);
                                Logger.Log("list detected! setting " + charToChange.getName() + "'s Friendship value for " + charsInList.Count + " characters in " + listName + "...");
                                for (int c = 0; c < charsInList.Count; c++)
                                {
                                    Logger.Log("   charsInList " + c + " = " + charsInList[c]);
                                    uniqueIDBeingSet = getUniqueIDFromName(charsInList[c]);
                                    if (uniqueIDBeingSet > -1)
                                    {
                                        Logger.Log(charToChange.getName() + "'s Friendship value for " + charsInList[c] + " was " + charToChange.getFriendshipValue(uniqueIDBeingSet) + "...");
                                        if (charToChange.friendship.ContainsKey(uniqueIDBeingSet))
                                        {
                                            charToChange.friendship[uniqueIDBeingSet] = Util.operate(operationOrString, charToChange.getFriendshipValue(uniqueIDBeingSet));
                                        }
                                        else
                                        {
                                            charToChange.friendship.Add(uniqueIDBeingSet, Util.operate(operationOrString, 0));
                                        }
                                        Logger.Log("...and is now " + charToChange.getFriendshipValue(uniqueIDBeingSet) + "!");
                                    }
                                }
                            }
                        }
                        else if (stat.Contains("Romance"))
                        {
                            // This uses the same single-name or "List:" handling, but works on the
                            // romance dictionary and the getRomanceValue accessor.
                            string charNameBeingSet = stat.Replace("Romance ", "");
                            int uniqueIDBeingSet = getUniqueIDFromName(charNameBeingSet);
                            if (uniqueIDBeingSet > -1)
                            {
                                int priorValue = charToChange.getRomanceValue(uniqueIDBeingSet);
                                Logger.Log(charToChange.getName() + "'s Romance value for " + charNameBeingSet + " was " + charToChange.getRomanceValue(uniqueIDBeingSet) + "...");
                                if (charToChange.romance.ContainsKey(uniqueIDBeingSet))
                                {
                                    charToChange.romance[uniqueIDBeingSet] = Util.operate(operationOrString, priorValue);
                                }
                                else
                                {
                                    charToChange.romance.Add(uniqueIDBeingSet, Util.operate(operationOrString, 0));
                                }
                                Logger.Log("...and is now " + charToChange.getRomanceValue(uniqueIDBeingSet) + "!");
                            }
                            else if (charNameBeingSet.Contains("List:"))
                            {
                                string listName = charNameBeingSet.Replace("List:", "");
                                List<string> charsInList = ActionRunner.getList(listName);
                                Logger.Log("list detected! setting " + charToChange.getName() + "'s Romance value for " + charsInList.Count + " characters in " + listName + "...");
                                for (int c = 0; c < charsInList.Count; c++)
                                {
                                    Logger.Log("   charsInList " + c + " = " + charsInList[c]);
                                    uniqueIDBeingSet = getUniqueIDFromName(charsInList[c]);
                                    if (uniqueIDBeingSet > -1)
                                    {
                                        Logger.Log(charToChange.getName() + "'s Romance value for " + charsInList[c] + " was " + charToChange.getRomanceValue(uniqueIDBeingSet) + "...");
                                        if (charToChange.romance.ContainsKey(uniqueIDBeingSet))
                                        {
                                            charToChange.romance[uniqueIDBeingSet] = Util.operate(operationOrString, charToChange.getRomanceValue(uniqueIDBeingSet));
                                        }
                                        else
                                        {
                                            charToChange.romance.Add(uniqueIDBeingSet, Util.operate(operationOrString, 0));
                                        }
                                        Logger.Log("...and is now " + charToChange.getRomanceValue(uniqueIDBeingSet) + "!");
                                    }
                                }
                            }
                        }
                        else if (stat == "Morale")
                        {
                            // Morale changes are skipped for characters whose race is "Golem" and
                            // for characters with no Morale entry in stats. Otherwise the
                            // operation string goes whole to setMorale, not through Util.operate.
                            if (charToChange.raceAndGender[0] != "Golem" && charToChange.stats != null && charToChange.stats.ContainsKey(stat))
                            {
                                Logger.Log("setting morale in CutSceneScript!");
                                int priorVal = charToChange.stats[stat];
                                charToChange.setMorale(operationOrString);
                            }
                        }
                        else
                        {
                            // Any other label is treated as a numeric stat key. It is applied
                            // separately to stats and to baseStats, each only where that
                            // dictionary has the key, so one action can change both values.
                            if (charToChange.stats != null && charToChange.stats.ContainsKey(stat))
                            {
                                charToChange.stats[stat] = Util.operate(operationOrString, charToChange.stats[stat]);
                                // Damage and Drain are floored at zero after the operation, so
                                // subtracting 5 from a Damage of 3 leaves 0 rather than -2.
                                if (stat == "Damage" || stat == "Drain")
                                {
                                    if (charToChange.stats[stat] < 0)
                                    {
                                        charToChange.stats[stat] = 0;
                                    }
                                }
                            }
                            if (charToChange.baseStats != null && charToChange.baseStats.ContainsKey(stat))
                            {
                                charToChange.baseStats[stat] = Util.operate(operationOrString, charToChange.baseStats[stat]);
                                if (stat == "Damage" || stat == "Drain")
                                {
                                    if (charToChange.baseStats[stat] < 0)
                                    {
                                        charToChange.baseStats[stat] = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works out a character's salary from race and gender, class, base stats, promotion levels and
    /// a percentage multiplier. It returns 0 when the name does not resolve.
    /// </summary>
    public int getNewSalary(string charName, int percentageMultiplier, int lowMoraleFactor)
    {
        int newSalary = 0;
        LoadedCharacter charToChange = getUnitDataFromName(charName, null);
        if (charToChange.category != "Not Found")
        {
            // Reads stats["PromotionLevels"] and, further down, stats["Morale"] directly by
            // indexer. A found character must have both keys, or a KeyNotFoundException is thrown.
            newSalary = Util.calculateSalary(charToChange.raceAndGender, charToChange.charClass, charToChange.baseStats, charToChange.stats["PromotionLevels"], percentageMultiplier);
            Logger.Log("running getNewSalary() in ControllerScript; " + charName + "'s new salary calculated to be " + newSalary);
            // The low-morale factor applies only when it is positive and Morale is below zero. It
            // replaces the salary with a scaled copy rather than adding to it.
            if (lowMoraleFactor > 0 && charToChange.stats["Morale"] < 0)
            {
                // The salary scales with lowMoraleFactor percent per point of negative morale.
                // With a factor of 10, Morale of -3 and a salary of 200, the result is 10 * 0.01 *
                // 3 * 200 = 60.
                newSalary = Util.roundToInt(lowMoraleFactor * 0.01f * (Mathf.Abs(charToChange.stats["Morale"])) * newSalary);
                Logger.Log("   ...but morale is low! " + charToChange.stats["Morale"] + " morale, with lowMoraleFactor " + lowMoraleFactor + ", leads to salary of " + newSalary);
            }
        }
        return newSalary;
    }

    /// <summary>
    /// Returns 0 when no battlefield exists, and otherwise whatever battlefieldScript reports for
    /// that character and stat.
    /// </summary>
    public int getStat(string charName, string stat)
    {
        int returnedVal = 0;
        if (battlefieldScript != null)
        {
            Logger.Log("running getStat() in ControllerScript; on char " + charName);
            returnedVal = battlefieldScript.getStatFromChar(charName, stat);
        }
        return returnedVal; 
    }

    /// <summary>
    /// Returns an empty string when there is no battlefield instance. The value itself comes from
    /// battlefieldScript.
    /// </summary>
    public string getStringStat(string charName, string stat)
    {
        string returnedVal = "";
        if (battlefieldInstance != null)
        {
            Logger.Log("running getStringStat() in ControllerScript; on char " + charName);
            returnedVal = battlefieldScript.getStringStatFromChar(charName, stat);
        }
        return returnedVal;
    }

    /// <summary>
    /// Adds an NPC tied to a loaded character. First and last names are packed into a two-item
    /// list, and that order matches name[0] and name[1] in setNPCAttribute.
    /// </summary>
    public void addNPC(string charName, string npcFirstName, string npcLastName, string nickname, string relation, string species, string gender, bool alive, string location, string associatedFeeling)
    {
        LoadedCharacter charToChange = getUnitDataFromName(charName, null);
        if (charToChange.category != "Not Found")
        {
            List<string> newNameList = new List<string>();
            newNameList.Add(npcFirstName);
            newNameList.Add(npcLastName);
            charToChange.addNPC(relation, newNameList, nickname, species, gender, alive, location, associatedFeeling);
        }
    }

    /// <summary>
    /// Returns "" when either the character or the NPC cannot be found. Otherwise the NPC's
    /// getAttribute supplies the value.
    /// </summary>
    public string getNPCAttribute(string charName, string npcName, string attribute)
    {
        string returnedStr = "";
        LoadedCharacter charToChange = getUnitDataFromName(charName, null);
        if (charToChange.category != "Not Found")
        {
            NPC npcFound = charToChange.getNPC(npcName);
            if (npcFound != null)
            {
                returnedStr = npcFound.getAttribute(attribute);                
            }
        }
        return returnedStr;
    }

    /// <summary>
    /// Writes one NPC field chosen by its label. An unmatched label changes nothing, and only a
    /// missing NPC is logged as an error.
    /// </summary>
    public void setNPCAttribute(string charName, string npcName, string attribute, string newVal)
    {
        Logger.Log("running setNPCAttribute() in ControllerScript; charName = " + charName + ", npcName = " + npcName + ", attribute = " + attribute + ", newVal = " + newVal);
        LoadedCharacter charToChange = getUnitDataFromName(charName, null);
        if (charToChange.category != "Not Found")
        {
            NPC npcFound = charToChange.getNPC(npcName);
            if (npcFound != null)
            {
                // Each label is compared after Util.decapitalizeString against lower-case forms
                // such as "first name" and "associated feeling".
                if (Util.decapitalizeString(attribute) == "relation")
                {
                    npcFound.relation = newVal;
                }
                else if (Util.decapitalizeString(attribute) == "first name")
                {
                    npcFound.name[0] = newVal;
                }
                else if (Util.decapitalizeString(attribute) == "last name")
                {
                    npcFound.name[1] = newVal;
                }
                else if (Util.decapitalizeString(attribute) == "nickname")
                {
                    npcFound.nickname = newVal;
                }
                else if (Util.decapitalizeString(attribute) == "location")
                {
                    npcFound.location = newVal;
                }
                else if (Util.decapitalizeString(attribute) == "species")
                {
                    npcFound.species = newVal;
                }
                else if (Util.decapitalizeString(attribute) == "gender")
                {
                    npcFound.gender = newVal;
                }
                else if (Util.decapitalizeString(attribute) == "alive")
                {
                    // The alive flag is parsed with Util.stringToBool, passing true as the second
                    // argument.
                    npcFound.isAlive = Util.stringToBool(newVal, true);
                }
                else if (Util.decapitalizeString(attribute) == "associated feeling")
                {
                    npcFound.assocFeeling = newVal;
                }
            }
            if (npcFound == null)
            {
                Logger.Log("ERROR: NPC " + npcName + " not found in character " + charName + "!");
            }
        }
    }


    /// <summary>
    /// Reports whether any named script contains an action that ends or leaves the current flow:
    /// EndConvImmediately, EndTurn, NewScene or NextScene. These are found by substring, so any
    /// action text that contains one of them counts.
    /// </summary>
    public bool checkScriptsForEndConvImmediately(string scriptNamesStr)
    {
        bool containsEndConvImmediately = false;
        // The input is a '|'-separated list that may carry "Run/" prefixes, so "Run/A|Run/B" is
        // checked as scripts "A" and "B".
        List<string> scriptsToCheckNames = Util.splitString(scriptNamesStr.Replace("Run/", ""), '|');
        for (int c = scriptsToCheckNames.Count - 1; c >= 0; c--)
        {
            Logger.Log("   looking for script " + scriptsToCheckNames[c] + " within all " + loadedScripts.Count + " loadedScripts");
            foreach (Script s in loadedScripts)
            {
                if (s.scriptName == scriptsToCheckNames[c])
                {
                    for (int a = s.actions.Count - 1; a >= 0; a--)
                    {
                        if (s.actions[a].Contains("EndConvImmediately") || s.actions[a].Contains("EndTurn") || s.actions[a].Contains("NewScene") || s.actions[a].Contains("NextScene"))
                        {
                            containsEndConvImmediately = true;
                            // The break only leaves the action loop of the current script. The
                            // other scripts are still scanned, but the result cannot go back to
                            // false once it is set.
                            break;
                        }
                    }
                }
            }
        }
        return containsEndConvImmediately;
    }

    /// <summary>
    /// Records an achievement. It goes to Steam only when SteamManager.manager exists, and it is
    /// always passed to Util.setAchievement as well.
    /// </summary>
    public void setAchievement(string achievementName)
    {
        Logger.Log("running setAchievement() in ControllerScript; achievementName = " + achievementName);
        if (SteamManager.manager != null)
        {
            SteamManager.manager.setAchievement(achievementName);
        }
        Util.setAchievement(achievementName, true);
    }

    /// <summary>
    /// Queues the actions of each named script into ActionRunner and then runs the queue. It
    /// returns true if at least one name matched a loaded script.
    /// </summary>
    public bool runScripts(List<string> scriptNames, DialogueInfo newScriptInfo)
    {
        Logger.Log("running runScripts() in ControllerScript; scriptNames.Count = " + scriptNames.Count);
        bool scriptsFound = false;

        // The same newScriptInfo object is stamped with the current scene and turn state, then
        // shared by every script queued in this call.
        newScriptInfo.sceneName = Util.currScene;
        newScriptInfo.currArmyNum = currArmyNum;
        newScriptInfo.moveTurn = moveTurn;
        newScriptInfo.absoluteTurn = absoluteTurn;
        newScriptInfo.roundsPassed = roundsPassed;

        // Names are walked from the last to the first, and empty names are skipped without an
        // error.
        for (int s = scriptNames.Count - 1; s >= 0; s--)
        {
            if (scriptNames[s].Length > 0)
            {
                bool scriptFound = false;
                Logger.Log("   looking for script " + scriptNames[s] + " within all " + loadedScripts.Count + " loadedScripts");
                foreach (Script script in loadedScripts)
                {
                    if (script.scriptName == scriptNames[s])
                    {
                        Logger.Log("    match found!!! queueing up script actions in ActionRunner");
                        // Only the first loaded script with a matching name is queued, because the
                        // break stops the search there.
                        ActionRunner.interruptQueue(script.actions, newScriptInfo);
                        scriptFound = true;
                        scriptsFound = true;
                        break;
                    }
                }
                if (!scriptFound)
                {
                    Logger.Log("ERROR: could not find script " + scriptNames[s] + " to run!");
                }
            }
        }

        // The execution timer is reset and executeAll is called only when something was queued, so
        // a call where every name misses starts nothing.
        if (scriptsFound)
        {
            ActionRunner.resetExecutionTimer();
            ActionRunner.executeAll(loadedCharacters);
        }
        return scriptsFound;
    }

    /// <summary>
    /// Maps a button index to its skill. Out of range, it plays the "menuError" sound and returns
    /// the text "None Found".
    /// </summary>
    private string getSkillForButtonNum(int skillNum)
    {
        Logger.Log("running getSkillForButtonNum() in ControllerScript; skillNum = " + skillNum);
        string skillFound = "None Found";
        if (skillNum < buttonSkillsList.Count)
        {
            skillFound = buttonSkillsList[skillNum] + "";
        }
        else
        {
            // play error sound
            playSound("menuError");
        }
        return skillFound;
    }
    
    /// <summary>
    /// Each numbered handler acts only when buttonSkillsList holds that index. With a Count of 3,
    /// only buttons 1 and 2 respond, and no handler reaches index 0.
    /// </summary>
    public void skillButton1Clicked() {
        if (buttonSkillsList.Count > 1)
        {
            skillButton(1);
			// The pan delay is extended only after a skill button actually acted.
			extendPanDelay();
        }
    }
    
    public void skillButton2Clicked() {
        if (buttonSkillsList.Count > 2)
        {
            skillButton(2);
			extendPanDelay();
        }
    }
    
    public void skillButton3Clicked() {
        if (buttonSkillsList.Count > 3)
        {
            skillButton(3);
			extendPanDelay();
        }
    }
    
    public void skillButton4Clicked() {
        if (buttonSkillsList.Count > 4)
        {
            skillButton(4);
			extendPanDelay();
        }
    }
    
    public void skillButton5Clicked() {
        if (buttonSkillsList.Count > 5)
        {
            skillButton(5);
			extendPanDelay();
        }
    }
    
    public void skillButton6Clicked() {
        if (buttonSkillsList.Count > 6)
        {
            skillButton(6);
			extendPanDelay();
        }
    }
    
    public void skillButton7Clicked() {
        if (buttonSkillsList.Count > 7)
        {
            skillButton(7);
			extendPanDelay();
        }
    }
    
    public void skillButton8Clicked() {
        if (buttonSkillsList.Count > 8)
        {
            skillButton(8);
			extendPanDelay();
        }
    }
    
    public void skillButton9Clicked() {
        if (buttonSkillsList.Count > 9)
        {
            skillButton(9);
			extendPanDelay();
        }
    }

    /// <summary>
    /// Switches between the "topdown" and "ortho" camera presets by setting their rotation and
    /// position targets. The scroll value is not read, and when the camera is locked nothing
    /// changes but the log line.
    /// </summary>
    private void changeCameraPos(float scrollWheelValue)
    {
        if (!cameraLocked)
        {
            if (cameraPos == "topdown")
            {
                cameraPos = "ortho";
                tiltCamAroundX = orthoXRotTarget;
                moveCamTowardY = orthoYTarget;
                moveCamTowardZ = orthoZTarget;
            }
            else
            {
                cameraPos = "topdown";
                tiltCamAroundX = topdownXRotTarget;
                moveCamTowardY = topdownYTarget;
                moveCamTowardZ = topdownZTarget;
            }
            // Clearing the Y tilt target sends any earlier 90-degree rotation back to the default
            // heading whenever the preset changes.
            tiltCamAroundY = 0;
        }
        Logger.Log("running changeCameraPos() in ControllerScript; new cameraPos = " + cameraPos);
    }

    /// <summary>
    /// Applies the stored visual quality settings to the main camera's URP data and to the
    /// post-processing object. In Unity, a higher masterTextureLimit drops the top mip levels and
    /// lowers texture resolution.
    /// </summary>
    public void setVisualQuality()
    {
        VisualQualitySettings qualitySettings = Util.getVisualQualitySettings();
        UniversalAdditionalCameraData mainCameraURP = mainCamera.gameObject.GetComponent<UniversalAdditionalCameraData>();
        mainCameraURP.renderPostProcessing = qualitySettings.postProcessingOn;
        // The post-processor GameObject is switched with the same flag as the camera's
        // renderPostProcessing, so the two stay in step.
        postProcessor.SetActive(qualitySettings.postProcessingOn);
        mainCameraURP.antialiasing = qualitySettings.antiAliasingMode;
        QualitySettings.masterTextureLimit = qualitySettings.masterTextureLimit;
    }
    
    /// <summary>
    /// Turns the camera by 90 degrees about Y. A negative scroll turns left, and zero or a positive
    /// scroll turns right. A turn is refused when the target would pass ±180: from 180 a right turn
    /// to 270 fails the check against 181.
    /// </summary>
    private void changeCameraRot(float scrollWheelValue)
    {
        Logger.Log("running changeCameraRot() in ControllerScript; starting camera rotation y = " + mainCamera.transform.eulerAngles.y);
        if (!cameraLocked)
        {
            if (scrollWheelValue < 0)
            { 
                if (mainCameraEulers.y - 90 > -181)
                {
                    // The units are turned first, and then the camera targets, direction flags and
                    // rotatedTo are updated for the new heading.
                    rotateUnits(-90);
                    tiltCamAroundY = mainCameraEulers.y - 90;
                    tiltCamAroundX = 0;
                    rotationPanCoeff = 1f;
                    rotatingClockwise = false;
                    rotatedTo -= 90;
                    // Clearing refacedUnits marks that units still need refacing. refaceUnits and
                    // resortUnits set the flag again when they run.
                    refacedUnits = false;
                    // This must come after rotatedTo changes, because adjustFacingSequences passes
                    // the updated rotatedTo to the battlefield.
                    adjustFacingSequences();
                    rotatingCam = true;
                    // Static health bars and tooltips are cleared so they do not stay at screen
                    // spots set for the old heading.
                    battlefieldScript.removeStaticHealthBars();
                    clearTooltips();
                    Logger.Log("   rotating camera left; new tiltCamAroundY = " + tiltCamAroundY);
                }
                else
                {
                    // A refused turn clears rotatingCam, so no rotation is treated as in progress.
                    rotatingCam = false;
                }
            }
            else
            {
                if (mainCameraEulers.y + 90 < 181)
                {
                    rotateUnits(90);
                    tiltCamAroundY = mainCameraEulers.y + 90;
                    rotationPanCoeff = -1f;
                    tiltCamAroundX = 0;
                    rotatingClockwise = true;
                    rotatedTo += 90;
                    refacedUnits = false;
                    adjustFacingSequences();
                    rotatingCam = true;
                    battlefieldScript.removeStaticHealthBars();
                    clearTooltips();
                    Logger.Log("   rotating camera right; new tiltCamAroundY = " + tiltCamAroundY);
                }
                else
                {
                    rotatingCam = false;
                }
            }
        }
    }

    /// <summary>
    /// Zooms in or out for combat. Only the exact string "Zoom In" gives the close field of view of
    /// 7. Any other value returns to the field of view of the current zoom level and sets
    /// combatZoomOut.
    /// </summary>
    public void zoomForCombat(string inOrOut)
    {
        if (inOrOut == "Zoom In")
        {
            targetFOV = 7;
        }
        else
        {
            targetFOV = defaultFOV + zoomIncrement * zoomOutLevel;
            combatZoomOut = true;
        }
        // The zoom speed is proportional to the gap between the current and target field of view,
        // so a longer zoom gets a higher speed.
        zoomSpeed = combatZoomSpeedFactor * Mathf.Abs(getCurrFOV() - targetFOV);
        zoomingCam = true;
    }

    /// <summary>
    /// Turns one scroll step into a zoom-level change. The input is ignored while the camera is
    /// panning or already zooming.
    /// </summary>
    private void changeCameraZoom(float scrollWheelValue)
    {
        if (!panningCam)
        {
            if (!zoomingCam)
            {
                float priorZoomOutLevel = zoomOutLevel;
                // One scroll notch moves the zoom level by 3, clamped to the range 0 to
                // maxZoomOut.
                int stepsPerScroll = 3;
                // A positive scroll zooms in by lowering the level. From level 2 it goes to 0, and
                // at level 0 it does nothing and leaves zoomingCam false.
                if (scrollWheelValue > 0)
                {
                    if (zoomOutLevel > 0)
                    {
                        if ((zoomOutLevel - stepsPerScroll) > 0)
                        {
                            zoomOutLevel -= stepsPerScroll;
                        }
                        else
                        {
                            zoomOutLevel = 0;
                        }
                        zoomingCam = true;
                    }
                }
                else if (scrollWheelValue < 0)
                {
                    // A negative scroll zooms out by raising the level. With maxZoomOut at 10,
                    // level 8 goes to 10, and level 10 does nothing.
                    if (zoomOutLevel < maxZoomOut)
                    {
                        if ((zoomOutLevel + stepsPerScroll) < maxZoomOut)
                        {
                            zoomOutLevel += stepsPerScroll;
                        }
                        else
                        {
                            zoomOutLevel = maxZoomOut;
                        }
                        zoomingCam = true;
                    }
                }

                // zoomingCam is set only when the level changed, so the field of view, speed and
                // weather are recalculated only on a real step.
                if (zoomingCam)
                {
                    float diffZoomOutLevel = Mathf.Abs(priorZoomOutLevel - zoomOutLevel);
                    // The field of view grows linearly with the level, as defaultFOV plus
                    // zoomIncrement for each level.
                    targetFOV = defaultFOV + zoomIncrement * zoomOutLevel;
                    // The scroll speed factor of 16 times the level change is higher than the
                    // factor of 5 that setCameraZoom uses.
                    zoomSpeed = 16f * diffZoomOutLevel;
                    // Precipitation scales with the zoom level as 1 + 0.4 × level, so level 3
                    // gives 2.2 and level 0 keeps 1.
                    weatherScript.setScale("precipitation", 1f + (0.4f * zoomOutLevel));
                    Logger.Log("   new zoomOutLevel = " + zoomOutLevel + "; new targetFOV = " + targetFOV);
                }
            }
            else
            {
                Logger.Log("   can't adjust zoom now--camera is already zooming!");
            }
        }
        else
        {
            Logger.Log("   can't adjust zoom now--camera is panning!");
        }
    }

    /// <summary>
    /// Advances the zoom by 3 levels through setCameraZoom. It goes back to level 0 only when the
    /// current level is already above maxZoomOut.
    /// </summary>
    private void cycleCameraZoom()
    {
        int nextZoom = zoomOutLevel + 3;
        if (zoomOutLevel > maxZoomOut)
        {
            nextZoom = 0;
        }
        setCameraZoom(nextZoom);
    }
    
    /// <summary>
    /// Jumps straight to a given zoom level. When the level is unchanged it returns without setting
    /// zoomingCam.
    /// </summary>
    public void setCameraZoom(int toZoomOutLevel)
    {
        Logger.Log("running setCameraZoom(); existing zoomOutLevel = " + zoomOutLevel + ", toZoomOutLevel = " + toZoomOutLevel);
        if (toZoomOutLevel != zoomOutLevel)
        {
            float priorZoomOutLevel = zoomOutLevel;
            if (zoomOutLevel < 0)
            {
                zoomOutLevel = 0;
            }
            zoomOutLevel = toZoomOutLevel;
            
            float diffZoomOutLevel = Mathf.Abs(priorZoomOutLevel - zoomOutLevel);
            targetFOV = defaultFOV + zoomIncrement * zoomOutLevel;
            // The speed is 5 times the number of levels moved, so going from level 0 to 6 sets
            // zoomSpeed to 30.
            zoomSpeed = 5f * diffZoomOutLevel;
            Logger.Log("   new zoomOutLevel = " + zoomOutLevel + "; new targetFOV = " + targetFOV);
            weatherScript.setScale("precipitation", 1f + (0.4f * zoomOutLevel));
            zoomingCam = true;
        }
    }

    /// <summary>
    /// Sets the target field of view back to the one for the current zoom level. A zoom starts only
    /// if the camera is not already at that exact value.
    /// </summary>
    public void resetFOV()
    {
        targetFOV = defaultFOV + zoomIncrement * zoomOutLevel;
        if (targetFOV != getCurrFOV())
        {
            zoomingCam = true;
        }
    }

    public float getCurrFOV()
    {
        return mainCameraProperties.fieldOfView;
    }

    /// <summary>
    /// Writes the field of view to both the main and reticle cameras so that the reticle overlay
    /// keeps the same projection as the scene.
    /// </summary>
    public void setCurrFOV(float toValue)
    {
        mainCameraProperties.fieldOfView = toValue;
        reticleCameraProperties.fieldOfView = toValue;
    }

    public Camera getReticleCamera()
    {
        return reticleCameraProperties;
    }

    private void rotateUnits(float adjustYBy)
    {
        // tell BattlefieldScript that we want to rotate the units ourselves
        battlefieldScript.rotateUnits(adjustYBy);
    }

    /// <summary>
    /// Passes the total rotation so far, rotatedTo, to the battlefield so that unit facing
    /// sequences match the camera heading.
    /// </summary>
    private void adjustFacingSequences()
    {
        battlefieldScript.adjustFacingSequences(rotatedTo);
    }

    /// <summary>
    /// Passes the rotation direction to the battlefield and then marks the units as refaced, which
    /// settles the flag cleared in changeCameraRot.
    /// </summary>
    private void refaceUnits()
    {
        battlefieldScript.refaceUnits(rotatingClockwise);
        refacedUnits = true;
    }

    private void resortUnits()
    {
        battlefieldScript.resortUnits();
        refacedUnits = true;
    }

    /// <summary>
    /// Loads tile data and persistent dialogue and scripts, then hands all three to
    /// LoadLevel.passData. It falls back to this GameObject when controller has not been set.
    /// </summary>
    private void buildTileAndPersistentDataLibrary()
    {
        Logger.Log("running buildTileAndPersistentDataLibrary()");
        if (controller == null)
        {
            controller = this.gameObject;
        }
        LoadXML xmlLoader = controller.GetComponent<LoadXML>();
        Logger.Log("   ran GetComponent looking for LoadXML class; xmlLoader = " + xmlLoader);
        // Each path is given as a '|'-joined pair: a campaign-specific path from
        // Util.getPathForCampaignXML, then the built-in "XML/..." path.
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "TileData", "") + "|XML/TileData");
        // The tile data is read from the loader before it is reused for PersistentDialogue. The
        // dialogue and scripts are then read from that second load.
        List<Dictionary<string, string>> tileData = xmlLoader.parsedDataDictionary;
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PersistentDialogue", "") + "|XML/PersistentDialogue");
        List<Dialogue> persistentDialogue = xmlLoader.parsedDialogue;
        List<Script> persistentScripts = xmlLoader.parsedScripts;

        LoadLevel.passData(tileData, persistentDialogue, persistentScripts);
    }

    /// <summary>
    /// Loads portrait data only while Util.portraitData is empty, so later calls reuse the data
    /// already stored.
    /// </summary>
    private void buildPortraitDataLibrary()
    {
        if (Util.portraitData.Count == 0)
        {
            if (controller == null)
            {
                controller = this.gameObject;
            }
            LoadXML xmlLoader = controller.GetComponent<LoadXML>();
            xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PortraitData", "") + "|XML/PortraitData");
            Util.setPortraitData(xmlLoader.parsedPortraitElements);
        }
    }

    /// <summary>
    /// This builder, and those below it, do not fill in controller. They depend on controller
    /// already being set, for example by the tile or portrait builder.
    /// </summary>
    private void buildPalettesLibrary()
    {
        LoadXML xmlLoader = controller.GetComponent<LoadXML>();
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Palettes", "") + "|XML/Palettes");
        PaletteHandler.createPortraitPalettes(xmlLoader.parsedDataDictionary);
        Logger.Log("loaded " + xmlLoader.parsedDataDictionary.Count + " palettes");
    }

    private void buildUnitLibrary()
    {
        Logger.Log("running buildUnitLibrary()");
        LoadXML xmlLoader = controller.GetComponent<LoadXML>();
        Logger.Log("   ran GetComponent looking for LoadXML class; xmlLoader = " + xmlLoader);
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PremadeUnits", "") + "|XML/PremadeUnits");
        Util.setUnitLibrary(xmlLoader.parsedDataDictionary);
    }

    private void buildSkillLibrary()
    {
        Logger.Log("running buildSkillLibrary()");
        LoadXML xmlLoader = controller.GetComponent<LoadXML>();
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Attacks", "") + "|XML/Attacks");
        Util.convertDictionariesToSkillList(xmlLoader.parsedDataDictionary);
    }

    private void buildVFXLibrary()
    {
        Logger.Log("running buildVFXLibrary()");
        LoadXML xmlLoader = controller.GetComponent<LoadXML>();
        // Visual effects load from one fixed path and do not vary by campaign, unlike the other
        // libraries.
        xmlLoader.loadXMLFrom("XML/VisualEffects");
        Util.passVisualEffects(xmlLoader.parsedDataDictionary);
    }
    
    private void buildAIProfilesLibrary()
    {
        Logger.Log("running buildAIProfilesLibrary()");
        LoadXML xmlLoader = controller.GetComponent<LoadXML>();
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "AIProfiles", "") + "|XML/AIProfiles");
        Util.convertDictionariesToAIProfiles(xmlLoader.parsedDataDictionary);
    }
    
    private void buildPassivesLibrary()
    {
        Logger.Log("running buildPassivesLibrary()");
        LoadXML xmlLoader = controller.GetComponent<LoadXML>();
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Passives", "") + "|XML/Passives");
        Util.convertDictionariesToPassivesList(xmlLoader.parsedDataDictionary);
    }

    /// <summary>
    /// Items are loaded only while ItemGen reports that all item parameters are null, so a second
    /// call does not load them again.
    /// </summary>
    private void buildItemLibrary()
    {
        if (ItemGen.areAllItemParametersNull())
        {
            LoadXML xmlLoader = controller.GetComponent<LoadXML>();
            xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Items", "") + "|XML/Items");
            ItemGen.getAllItems(xmlLoader.parsedDataDictionary, false);
        }
    }

    /// <summary>
    /// Materials have no such check and are loaded again and passed to ItemGen on every call.
    /// </summary>
    private void buildMaterialsLibrary()
    {
        LoadXML xmlLoader = controller.GetComponent<LoadXML>();
        xmlLoader.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Materials", "") + "|XML/Materials");
        ItemGen.getAllMaterials(xmlLoader.parsedDataDictionary);
    }
}
