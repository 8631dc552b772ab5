/*
 * Builds a LoadedCharacter from a template dictionary of string keys and values, and offers copy
 * and lookup helpers for units, items, dialogue, saved games and classes. convertTemplateToUnit
 * goes through the keys one at a time. It splits values on '/', ',' and '^' into the unit's fields
 * and collects dialogue entries through barkFromString. After the loop it fills in defaults and
 * derived values in a fixed order. cloneUnit and cloneSavedCharacter copy a unit through a round
 * trip between LoadedCharacter and SavedCharacter, and combineUnitLists and cloneSavedGame reuse
 * that round trip. entwineUnitLists and the isUnitInList, isItemInList, numOfItemInList and
 * cullItemFromList helpers work on the given objects directly and make no copies.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;

public static partial class Util
{
    //take a dictionary (likely coming from a .txt file or a web blob) 
    //and convert it into a LoadedCharacter object
    public static LoadedCharacter convertTemplateToUnit(Dictionary<string, string> dictionaryToConvert)
    {
        // The unit starts from formatNewUnitData's defaults; when the dictionary is null, that
        // default unit is returned untouched and none of the cleanup below runs.
        LoadedCharacter theUnit = formatNewUnitData();
        if (dictionaryToConvert != null)
        {
            Logger.Log("running convertTemplateToUnit() in Util");
            theUnit = formatNewUnitData();
            // Accuracy is seeded at 100 in both dictionaries before any key is read, so a "stats"
            // entry naming Accuracy overwrites it.
            theUnit.baseStats["Accuracy"] = 100;
            theUnit.stats["Accuracy"] = 100;
            // Set only when the template's sex is "Either"; the spriteSet and portrait suffixes
            // are applied after the loop, so they work whichever order the spriteSet, portrait and
            // sex keys arrive in.
            bool randSex = false;
            // Every bark entry from every dialogue key gathers here and is handed to addDialogue
            // once, after all keys are read.
            List<Dictionary<string, string>> dialogue = new List<Dictionary<string, string>>();

            // Keys must match exactly, including case, and unknown keys are ignored. Keys are
            // handled in the dictionary's enumeration order, so order-dependent keys such as
            // inventory after race depend on how the dictionary was filled.
            foreach (KeyValuePair<string, string> kvp in dictionaryToConvert)
            {
                string key = kvp.Key.ToString();
                // A null value in the dictionary throws here before any key check.
                string value = kvp.Value.ToString();
                if (key == "category")
                {
                    theUnit.category = value;
                }
                else if (key == "loadID")
                {
                    theUnit.loadID = value;
                }
                else if (key == "is3D")
                {
                    // bool.Parse accepts only "true" or "false" (any case, surrounding whitespace
                    // allowed) and throws FormatException on anything else. The other flags use
                    // stringToBool with a fallback instead.
                    theUnit.is3D = bool.Parse(value);
                }
                else if (key == "swayStr")
                {
                    float tempSell        = 0;
                    // TryParse leaves 0 when the text isn't a number, so a bad swayStr becomes 0.
                    float.TryParse(value, out tempSell);
                    theUnit.swayStr = tempSell;
                }
                else if (key == "isGeneric")
                {
                    theUnit.isGeneric = stringToBool(value, false);
                }
                else if (key == "isProcGen")
                {
                    theUnit.isProcGen = stringToBool(value, false);
                }
                else if (key == "isTrap")
                {
                    theUnit.isTrap = stringToBool(value, false);
                }
                else if (key == "isItemSack")
                {
                    theUnit.isItemSack = stringToBool(value, false);
                }
                else if (key == "name")
                {
                    // Each "~~" becomes an apostrophe, e.g. "O~~Brien" becomes "O'Brien".
                    string fullName = value.Replace("~~", "'");
                    //if name has subtitle
                    if (fullName.Contains("/"))
                    {
                        theUnit.charName = splitString(fullName, '/');
                    }
                    //no subtitle
                    else
                    {
                        // Without a slash the subtitle slot is filled with an empty string, so
                        // this branch always yields a two-entry charName.
                        theUnit.charName = new List<string>{ fullName, "" };
                    }
                    
                }
                else if (key == "charClass")
                {
                    theUnit.charClass = value;
                }
                else if (key == "baseClass")
                {
                    theUnit.baseClass = value;
                }
                else if (key == "spriteSet")
                {
                    theUnit.spriteSet = value;
                }
                else if (key == "defaultSkillAnim")
                {
                    theUnit.defaultSkillAnim = value;
                }
                else if (key == "onDeath")
                {
                    theUnit.onDeath = value;
                }
                else if (key == "particle")
                {
                    theUnit.particle = value;
                }
                else if (key == "selfLight")
                {
                    // Expected layout is r/g/b/a/brightness, then optionally radius/flickerSpeed,
                    // then optionally an animation name. With fewer than five parts, selfLight and
                    // selfLightAnim stay as they were.
                    List<string> lightValues = splitString(value, '/');
                    if (lightValues.Count > 4)
                    {
                        float rVal, gVal, bVal, aVal, brightVal;
                        // These defaults are kept when the radius and flicker parts are missing:
                        // radius 0.2, no flicker, "Static" animation.
                        float radiusNum = 0.2f; float flickerSpeed = 0; string radAnim = "Static";
                        // Any part that fails to parse becomes 0.
                        float.TryParse(lightValues[0], out rVal);
                        float.TryParse(lightValues[1], out gVal);
                        float.TryParse(lightValues[2], out bVal);
                        float.TryParse(lightValues[3], out aVal);
                        float.TryParse(lightValues[4], out brightVal);
                        // Radius and flicker are read only when both are present; a six-part value
                        // ignores its sixth part.
                        if (lightValues.Count > 6)
                        {
                            //add second entry for scale and flicker value
                            float.TryParse(lightValues[5], out radiusNum);
                            float.TryParse(lightValues[6], out flickerSpeed);
                            // The stored radius is the template's radius plus 0.2, e.g.
                            // "1/0.5/0/1/2/0.3/4/Pulse" stores [1,0.5,0,1,2,0.5,4] with animation
                            // "Pulse". A template radius of 0 gives the same 0.2 as leaving it
                            // out.
                            radiusNum = radiusNum + 0.2f;

                            if (lightValues.Count > 7)
                            {
                                radAnim = lightValues[7];
                            }
                        }
                        theUnit.selfLight = new List<float> { rVal, gVal, bVal, aVal, brightVal, radiusNum, flickerSpeed };
                        theUnit.selfLightAnim = radAnim;
                    }
                }
                else if (key == "smokeParticles")
                {
                    theUnit.emitsSmoke = stringToBool(value, false); 
                }
                else if (key == "portrait")
                {
                    // The portrait may be rebuilt after the loop with a sex suffix on its name
                    // when the sex was chosen at random.
                    theUnit.portrait = createPortraitValuesFor(value);
                }
                else if (key == "defaultExpression")
                {
                    theUnit.defaultFacialExpression = value;
                }
                else if (key == "race")
                {
                    // raceAndGender is used as four fixed slots: race, sex, sexPref, pronouns.
                    // This assumes formatNewUnitData already created all four.
                    theUnit.raceAndGender[0] = value;
                }
                else if (key == "sex")
                {
                    string sex = value;
                    if (value == "Either")
                    {
                        randSex = true; //handles spriteSet
                        // A floored result of 0 picks "Male" and any other result picks "Female".
                        // Only the chosen sex is stored, never "Either".
                        if (Mathf.FloorToInt(pickRandomPos(0, 2)) == 0)
                        {
                            sex = "Male";
                        }
                        else
                        {
                            sex = "Female";
                        }
                    }
                    theUnit.raceAndGender[1] = sex;
                }
                else if (key == "sexPref")
                {
                    theUnit.raceAndGender[2] = value;
                }
                else if (key == "pronouns")
                {
                    theUnit.raceAndGender[3] = value;
                }
                else if (key == "moveSound")
                {
                    theUnit.moveSound = value;
                }
                else if (key == "moveType")
                {
                    theUnit.moveType = value;
                    // Both fields get the template value, so the unit starts with its current move
                    // type equal to its default.
                    theUnit.defaultMoveType = value;
                }
                else if (key == "counterAttacks")
                {
                    // An empty value leaves the list from formatNewUnitData in place instead of
                    // replacing it with the split of an empty string; skills, masteries, tags and
                    // triggers do the same.
                    if (value.Length > 0)
                    {
                        theUnit.counterAttacks = splitString(value, '/');
                    }
                }
                else if (key == "skills")
                {
                    if (value.Length > 0)
                    {
                        theUnit.skills = splitString(value, '/');
                    }
                }
                else if (key == "masteries")
                {
                    if (value.Length > 0)
                    {
                        theUnit.masteries = splitString(value, '/');
                    }
                }
                else if (key == "tags")
                {
                    if (value.Length > 0)
                    {
                        theUnit.addTags(value, -1);
                    }
                }
                else if (key == "triggers")
                {
                    if (value.Length > 0)
                    {
                        theUnit.addTriggers(value);
                    }
                }
                //thie must come after 'race' so item fit properly 
                else if (key == "inventory")
                {
                    // Entries are item IDs separated by '/'. An entry containing "[E]" anywhere is
                    // equipped after the marker is removed, e.g. "Sword[E]/Potion" adds both items
                    // and equips the Sword.
                    List<string> inventoryIDs = splitString(value, '/');
                    foreach (string iiD in inventoryIDs)
                    {
                        string justItemName = iiD;
                        if (justItemName.Length > 0)
                        {
                            bool isEquipped = false;
                            //handle equipment
                            if (justItemName.Contains("[E]"))
                            {
                                isEquipped = true;
                                justItemName = justItemName.Replace("[E]", "");
                            }

                            // getItem signals a failed lookup with an itemID of -1 or lower; such
                            // entries are dropped without any message.
                            Item theItem = getItem(justItemName);
                            if (theItem.itemID > -1)
                            {
                                theUnit.inventory.Add(theItem);
                                if (isEquipped)
                                {
                                    Logger.Log("   equipping " + theItem.itemName + "!");
                                    // The equip call comes after the Add, so the item is already
                                    // in the inventory when it is marked by itemID.
                                    theUnit.markItemEquipped(theItem.itemID);
                                }
                            }
                        }
                    }
                }
                else if (key == "stats")
                {
                    // Each '/' entry is "Name,Value". A value that fails to parse becomes 0, and
                    // an entry without a comma fails on statLine[1].
                    List<string> unitStatLines = splitString(value, '/');
                    foreach (string aLine in unitStatLines)
                    {
                        List<string> statLine = splitString(aLine, ',');
                        //if key alrady exists, just overwrite initial value
                        if (theUnit.stats.ContainsKey(statLine[0]))
                        {
                            int statAmt = 0;
                            int.TryParse(statLine[1], out statAmt);
                            theUnit.stats[statLine[0]] = statAmt;
                            // Max Steps follows Speed only when Speed already existed in stats.
                            // For example, "Speed,5" sets both Speed and Max Steps to 5.
                            if (statLine[0] == "Speed")
                            {
                                theUnit.stats["Max Steps"] = statAmt;
                            }
                        }
                        //if key doesn't exist, add new key
                        else
                        {
                            int statAmt = 0;
                            int.TryParse(statLine[1], out statAmt);
                            theUnit.stats.Add(statLine[0], statAmt);
                        }
                    }
                    // startingStats is a snapshot of the stats as read from the template.
                    // baseStats is copied here too, but it is rebuilt from the final stats after
                    // the loop.
                    theUnit.baseStats = cloneDictionaryStringInt(theUnit.stats);
                    theUnit.startingStats = cloneDictionaryStringInt(theUnit.stats);
                }
                else if (key == "statGrowths")
                {
                    // Growths are replaced as a whole. int.Parse throws on a non-numeric value,
                    // and Add throws if a stat name repeats.
                    theUnit.statGrowths = new Dictionary<string, int>();
                    List<string> unitGrowthLines = splitString(value, '/');
                    foreach (string aLine in unitGrowthLines)
                    {
                        List<string> statLine = splitString(aLine, ',');

                        theUnit.statGrowths.Add(statLine[0], int.Parse(statLine[1]));
                    }
                }
                else if (key == "skillProgression")
                {
                    //splitting the string into a list of all the entries, the separator char is '/'
                    theUnit.skillProgression = new List<SkillProgression>();
                    List<string> unitSkillLines = splitString(value, '/');
                    foreach (string aLine in unitSkillLines)
                    {
                        List<string> skillProg = splitString(aLine, ',');
                        // An entry needs at least "level,skill". Entries with one part or a
                        // non-integer level are skipped, so "3,Fireball" yields a SkillProgression
                        // for level 3 and "x,Fireball" yields nothing.
                        if (skillProg.Count > 1)
                        {
                            int level = 0;
                            //trying to parse the first portion of the entry, the desired level, into an int
                            if (int.TryParse(skillProg[0], out level))
                            {
                                theUnit.skillProgression.Add(new SkillProgression(level, skillProg[1]));
                            }
                        }
                    }
                }
                else if (key == "statFXImmunities")
                {
                    theUnit.statFXImmunities = splitString(value, '/');
                }
                else if (key == "spaceEffects")
                {
                    List<string> unitSpaceLines = splitString(value, '/');
                    foreach (string aLine in unitSpaceLines)
                    {
                        // The dictionary is created only when missing, so existing effects are
                        // kept and new ones appended. A repeated effect name makes Add throw, and
                        // a missing value part fails on spaceLine[1].
                        if (theUnit.spaceEffects == null)
                        {
                            theUnit.spaceEffects = new Dictionary<string, int>();
                        }
                        List<string> spaceLine = splitString(aLine, ',');
                        int tempInt = 0;
                        int.TryParse(spaceLine[1], out tempInt);
                        theUnit.spaceEffects.Add(spaceLine[0], tempInt);
                    }
                }
                else if (key == "depBarks")
                {
                    // Barks are separated by '^'. Each id is the prefix plus the piece's index, so
                    // if splitString returns an empty piece, barkFromString gives null for it, it
                    // is skipped, and its index still counts (e.g. dep0, dep2).
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        // The one-speaker bark keys all pass 1 as the speaker count and "y" as the
                        // repeatable flag; only the type name and id prefix differ between them.
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 1, "Deployment", "dep" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "atkBarks")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 1, "Attack", "atk" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "healBarks")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 1, "Heal", "deal" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "buildBarks")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 1, "Build", "build" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "vicBarks")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 1, "Victory", "vic" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "defBarks")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 1, "Defeat", "def" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "playerRef")
                {
                    theUnit.playerRef = value;
                }
                else if (key == "approachLine")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        // Conversation keys from here on pass 2 speakers. Background, like and
                        // secret lines pass "n" instead of "y" for the repeatable flag.
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 2, "Approach", "app_" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "approachFollowUp")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 2, "Approach 2", "appF" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "backgroundLines")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        // Marked "n", unlike the approach and greeting lines around it.
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 2, "Background What", "bacgWhat" + i.ToString(), "n");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "greetingLines")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 2, "Greeting", "grt" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "greetingResponses")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 2, "Greeting Response", "grsp" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "likeLines")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 2, "Like", "like" + i.ToString(), "n");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "infoResponses")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 2, "Info Response", "irsp" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "deathResponses")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 2, "Defeat Response", "drsp" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "ffireResponses")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 2, "Friendly Fire Response", "ffrsp" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "nicknamingLine")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 2, "Nickname", "nick" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "teachLine")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 2, "Teach", "tch" + i.ToString(), "y");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "secretLine")
                {
                    List<string> barkLines = splitString(value, '^');
                    for (int i = 0; i < barkLines.Count; i++)
                    {
                        Dictionary<string, string> convLine = barkFromString(barkLines[i], 2, "Secret", "secr" + i.ToString(), "n");
                        if (convLine != null)
                        {
                            dialogue.Add(convLine);
                        }
                    }
                }
                else if (key == "bioDetails")
                {
                    // Each '/' line is "key,detail,detail…": the first part is the key and every
                    // later part is added under it through addBioDetail. A line with only a key
                    // adds nothing.
                    theUnit.bioDetails = new Dictionary<string, List<string>>();
                    List<string> bioLines = splitString(value, '/');
                    foreach (string aLine in bioLines)
                    {
                        List<string> bioDet = splitString(aLine, ',');
                        for (int i = 1; i < bioDet.Count; i++)
                        {
                            theUnit.addBioDetail(bioDet[0], bioDet[i]);
                        }
                    }
                }
                else if (key == "campActivities")
                {
                    // campActivities is replaced with the '/' parts with no empty-value check,
                    // unlike skills or tags.
                    theUnit.campActivities = splitString(value, '/');
                }
                else if (key == "voiceSet")
                {
                    theUnit.voiceSet = value;
                }
                else if (key == "voicePitch")
                {
                    float tempSell = 0;
                    float.TryParse(value, out tempSell);
                    // Zero, negative or unparseable pitches all become 1, so voicePitch stays
                    // positive.
                    if (tempSell <= 0)
                    {
                        tempSell = 1;
                    }
                    theUnit.voicePitch = tempSell;
                }
            }
            // Dialogue keeps the order the bark keys were enumerated in, and within a key the
            // order of its '^' pieces.
            theUnit.addDialogue(dialogue);

            //basic data cleanup
            if (theUnit.charClass == null)
            {
                theUnit.charClass = theUnit.getName();
            }
            else if (theUnit.charClass == "")
            {
                theUnit.charClass = theUnit.getName();
            }
            if (theUnit.baseClass == null)
            {
                theUnit.baseClass = theUnit.charClass;
            }
            else if (theUnit.baseClass == "")
            {
                theUnit.baseClass = theUnit.charClass;
            }
            Logger.Log("   theUnit.getName() = " + theUnit.getName() + "; theUnit.charClass = " + theUnit.charClass + "; theUnit.baseClass = " + theUnit.baseClass);

            /* handle 'Either' sex selection */
            if (randSex)
            {
                // Units whose race is "Shadowling" keep their spriteSet. Others get the sex
                // appended, e.g. "Knight" with a Female roll becomes "Knight_Female".
                if (theUnit.raceAndGender[0] != "Shadowling")
                {
                    theUnit.spriteSet = theUnit.spriteSet + "_" + theUnit.raceAndGender[1];
                }
                // Only unique portraits with a name get the suffix; the portrait is then rebuilt
                // from the suffixed name, e.g. "Mira" becomes "Mira_F".
                if (theUnit.portrait.isUniquePortrait)
                {
                    if (theUnit.portrait.pName != null)
                    {
                        if (theUnit.raceAndGender[1] == "Male")
                        {
                            theUnit.portrait.pName = theUnit.portrait.pName + "_M";
                        }
                        else
                        {
                            theUnit.portrait.pName = theUnit.portrait.pName + "_F";
                        }
                        theUnit.portrait = createPortraitValuesFor(theUnit.portrait.pName);
                    }
                }
            }

            /* poll the class to see if there's a backup default skill anim */
            if (theUnit.defaultSkillAnim == null)
            {
                // The lookup uses the final charClass, which may be the name fallback set above.
                // If the class isn't found or has no animation, defaultSkillAnim stays null.
                CharClass classPull = getCharClass(theUnit.charClass);
                if (classPull != null)
                {
                    if (classPull.defaultSkillAnim != null)
                    {
                        theUnit.defaultSkillAnim = classPull.defaultSkillAnim;
                    }
                }
            }

            /* handle if unit doesn't have unique skill number */
            if (!theUnit.stats.ContainsKey("Starting Skills"))
            {
                // This default uses the final skill count, so "skills" of "A/B/C" gives 3 unless
                // the template's stats supplied Starting Skills.
                theUnit.stats.Add("Starting Skills", theUnit.skills.Count);
            }

            /* store the character's starting stats in baseStats, which are their stats without skills */
            theUnit.baseStats = cloneDictionaryStringInt(theUnit.stats);
            // baseStats is rebuilt from the final stats, including Starting Skills and Max Steps,
            // minus these six keys. Remove does nothing when a key is absent, so templates without
            // them are fine.
            theUnit.baseStats.Remove("Damage");
            theUnit.baseStats.Remove("Drain");
            theUnit.baseStats.Remove("Steps Taken");
            theUnit.baseStats.Remove("Counters Used");
            theUnit.baseStats.Remove("Reflexes Used");
            theUnit.baseStats.Remove("Experience");
        }
        return theUnit;
    }

    /// <summary>
    /// Turns one bark string into a dialogue entry dictionary, or returns null for an empty string.
    /// A null string throws on Length. Every non-empty result holds "type", "id", "r", "n" and
    /// "txt", plus "face" when a tag is present.
    /// </summary>
    public static Dictionary<string, string> barkFromString(string theString, int numSpeakers, string type, string id, string repeatable) {
        Dictionary<string, string> barkLine = null;
        if (theString.Length > 0) {
            barkLine = new Dictionary<string, string>();

            barkLine.Add("type", type);
            barkLine.Add("id", id);
            barkLine.Add("r", repeatable);
            barkLine.Add("n", numSpeakers.ToString());
            if (theString.Contains("face["))
            {
                // The pattern matches "face[" up to the first "]", e.g. "face[Angry]Get back!"
                // stores face "Angry" and txt "Get back!".
                string pattern = "face\\[[^\\]]*\\]{1}";
                MatchCollection matchCol = new Regex(pattern).Matches(theString);
                
                foreach (Match m in matchCol)
                {
                    string finalMatch = m.ToString();
                    // Dropping the last character and then the "face[" prefix leaves only the text
                    // between the brackets.
                    string customUnitTag = finalMatch.Remove(finalMatch.Length - 1, 1);
                    customUnitTag = customUnitTag.Replace("face[", "");
                    // A second face tag in the same bark makes this Add throw, since "face" is
                    // already a key.
                    barkLine.Add("face", customUnitTag);
                    // All copies of the tag are removed from the text, so txt holds the spoken
                    // line without any face markers.
                    theString = theString.Replace(finalMatch, "");
                }
            }
            barkLine.Add("txt", theString);
        }
        return barkLine;
    }
    /// <summary>
    /// Maps a stat name to a fixed increment: 1 for Strength, Psy, Counter Limit and Reflexes; 2
    /// for Health and Energy; 3 for Dodge and Accuracy. Every other name, e.g. "Speed", gets 5.
    /// Names are compared exactly, including case.
    /// </summary>
    public static int getStatIncreaseAmount(string statName)
    {
        int theAmt = 0;
        if (statName == "Strength" || statName == "Psy" || statName == "Counter Limit" || statName == "Reflexes")
        {
            theAmt = 1;
        }
        else if (statName == "Health" || statName == "Energy")
        {
            theAmt = 2;
        }
        else if (statName == "Dodge" || statName == "Accuracy")
        {
            theAmt = 3;
        }
        else
        {
            theAmt = 5;
        }
        return theAmt;
    }
    public static DialogueInfo cloneDialogueInfo(DialogueInfo convToClone)
    {
        // Only dialogue is copied through cloneDialogue. The other members are assigned directly,
        // so any that are reference types stay shared with the source.
        DialogueInfo duplicateDI = new DialogueInfo
        {
            dialogue = cloneDialogue(convToClone.dialogue),
            triggererData = convToClone.triggererData,
            secondaryCharData = convToClone.secondaryCharData,
            sceneName = convToClone.sceneName,
            topic = convToClone.topic,
            moveTurn = convToClone.moveTurn,
            currArmyNum = convToClone.currArmyNum,
            absoluteTurn = convToClone.absoluteTurn,
            roundsPassed = convToClone.roundsPassed,
            dmgAmt = convToClone.dmgAmt,
            atkX = convToClone.atkX,
            atkY = convToClone.atkY,
            winAura = convToClone.winAura,
            autoClose = convToClone.autoClose,
            autoCloseAfter = convToClone.autoCloseAfter
        };

        return duplicateDI;
    }
    public static Dialogue cloneDialogue(Dialogue convToClone)
    {
        // Members are assigned directly. If branches or triggerParams are reference types, the
        // copy shares them with the source, and changes through one show in the other.
        Dialogue duplicateDialogue = new Dialogue
        {
            convID = convToClone.convID,
            trigger = convToClone.trigger,
            triggerParams = convToClone.triggerParams,
            repeatable = convToClone.repeatable,
            branches = convToClone.branches
        };

        return duplicateDialogue;
    }
    public static SavedGame cloneSavedGame(SavedGame savedGame)
    {
        // Copies a saved game for reuse; the savedCharacters list gets a fresh copy of each
        // character through the same round trip cloneSavedCharacter uses.
        SavedGame savedGameClone = new SavedGame();
        savedGameClone.saveSlotNum = savedGame.saveSlotNum;
        savedGameClone.battleStartSlotNum = savedGame.battleStartSlotNum;
        savedGameClone.savedOnDayAndTime = savedGame.savedOnDayAndTime;
        savedGameClone.customSaveSlotVar = savedGame.customSaveSlotVar;
        savedGameClone.customSaveSlotString = savedGame.customSaveSlotString;
        // The seed is not copied; the clone always gets -1.
        savedGameClone.savedSeed = -1;
        savedGameClone.campaign = savedGame.campaign;
        savedGameClone.scene = savedGame.scene;
        savedGameClone.unityScene = savedGame.unityScene;
        savedGameClone.daysPassed = savedGame.daysPassed;
        savedGameClone.startDay = savedGame.startDay;
        savedGameClone.startMonth = savedGame.startMonth;
        savedGameClone.startYear = savedGame.startYear;
        savedGameClone.daysInAMonth = savedGame.daysInAMonth;
        savedGameClone.monthNames = savedGame.monthNames;
        // These members are assigned as they are, unlike the string lists below that go through
        // cloneStringList.
        savedGameClone.scheduledEvents = savedGame.scheduledEvents;
        savedGameClone.weaponDurabilityOn = savedGame.weaponDurabilityOn;
        savedGameClone.ironManMode = savedGame.ironManMode;
        savedGameClone.expScaling = savedGame.expScaling;
        savedGameClone.midBattleSavesPermitted = savedGame.midBattleSavesPermitted;
        savedGameClone.aiHandicap = savedGame.aiHandicap;
        savedGameClone.aura = savedGame.aura;
        savedGameClone.food = savedGame.food;
        savedGameClone.commonInventories = cloneStringList(savedGame.commonInventories);
        savedGameClone.currRoster = savedGame.currRoster;
        savedGameClone.rosters = cloneStringList(savedGame.rosters);
        savedGameClone.reputations = cloneStringList(savedGame.reputations);
        savedGameClone.customInts = cloneStringList(savedGame.customInts);
        savedGameClone.customStrings = cloneStringList(savedGame.customStrings);
        savedGameClone.customLists = cloneStringList(savedGame.customLists);
        savedGameClone.customAreas = cloneStringList(savedGame.customAreas);
        savedGameClone.lastUniqueCharID = savedGame.lastUniqueCharID;
        savedGameClone.lastUniqueItemID = savedGame.lastUniqueItemID;
        savedGameClone.lastPersonalities = cloneStringList(savedGame.lastPersonalities);
        savedGameClone.lastLifeSkills = cloneStringList(savedGame.lastLifeSkills);
        savedGameClone.lastClasses = cloneStringList(savedGame.lastClasses);
        savedGameClone.battleScores = cloneStringList(savedGame.battleScores);
        savedGameClone.savedCharacters = new List<SavedCharacter>();
        // A null savedCharacters list in the source throws here.
        for (int i = 0; i < savedGame.savedCharacters.Count; i++)
        {
            savedGameClone.savedCharacters.Add(cloneSavedCharacter(savedGame.savedCharacters[i]));
        }
        return savedGameClone;
    }
    /// <summary>
    /// Copies a saved character by loading it into a fresh LoadedCharacter and converting it back.
    /// Only what those two conversions carry over ends up in the copy.
    /// </summary>
    public static SavedCharacter cloneSavedCharacter(SavedCharacter savedChar)
    {
        LoadedCharacter charToClone = new LoadedCharacter();
        charToClone.convert(savedChar);
        SavedCharacter saveCh = convertLoadedCharacterToSavedCharacter(charToClone);

        return saveCh;
    }
    /// <summary>
    /// The reverse round trip of cloneSavedCharacter: unit to SavedCharacter to a new
    /// LoadedCharacter. combineUnitLists uses it for every unit it returns.
    /// </summary>
    public static LoadedCharacter cloneUnit(LoadedCharacter unitData)
    {
        SavedCharacter savedChar = convertLoadedCharacterToSavedCharacter(unitData);
        LoadedCharacter theClone = new LoadedCharacter();
        theClone.convert(savedChar);

        return theClone;
    }
    /// <summary>
    /// A null input returns a new default CharClass rather than null. List and dictionary members
    /// are copied through the clone helpers, while strings and numbers are assigned.
    /// </summary>
    public static CharClass cloneCharClass(CharClass classInstance)
    {
        CharClass theClone = new CharClass();
        if (classInstance != null)
        {
            theClone.name = classInstance.name;
            theClone.desc = classInstance.desc;
            theClone.shortDesc = classInstance.shortDesc;
            theClone.reqSpecies = cloneStringList(classInstance.reqSpecies);
            theClone.reqGrowths = cloneStringList(classInstance.reqGrowths);
            theClone.reqGender = cloneStringList(classInstance.reqGender);
            theClone.reqLvl = classInstance.reqLvl;
            theClone.spriteSet = classInstance.spriteSet;
            theClone.spriteRaceOverride = classInstance.spriteRaceOverride;
            theClone.portraitBody = classInstance.portraitBody;
            theClone.defaultSkillAnim = classInstance.defaultSkillAnim;
            theClone.growthPoints = classInstance.growthPoints;
            theClone.forceGrowthStats = cloneStringList(classInstance.forceGrowthStats);
            theClone.startingSkillNum = classInstance.startingSkillNum;
            theClone.skillProgressionInitial = cloneStringList(classInstance.skillProgressionInitial);
            theClone.skillProgressionEarly = cloneStringList(classInstance.skillProgressionEarly);
            theClone.skillProgressionLate = cloneStringList(classInstance.skillProgressionLate);
            theClone.skillProgressionAny = cloneStringList(classInstance.skillProgressionAny);
            theClone.skillProgressionSpecific = cloneStringList(classInstance.skillProgressionSpecific);
            theClone.generatedInventoryItems = cloneStringList(classInstance.generatedInventoryItems);
            theClone.growthModifiers = cloneStringDoubleList(classInstance.growthModifiers);
            theClone.baseStatModifiers = cloneStringDoubleList(classInstance.baseStatModifiers);
            theClone.baseSalary = classInstance.baseSalary;
            theClone.salaryStatVals = cloneDictionaryStringFloat(classInstance.salaryStatVals);
            theClone.promotionOptions = cloneStringList(classInstance.promotionOptions);
            theClone.baseClassName = classInstance.baseClassName;
        }
        return theClone;
    }
    /// <summary>
    /// Returns new clones, never the input objects. If either list is null the result is empty,
    /// even when the other list has units.
    /// </summary>
    public static List<LoadedCharacter> combineUnitLists(List<LoadedCharacter> unitList1, List<LoadedCharacter> unitList2, bool allowDuplicates = false)
    {
        List<LoadedCharacter> theList = new List<LoadedCharacter>();

        if (unitList1 != null && unitList2 != null)
        {
            for (int i = 0; i < unitList1.Count; i++)
            {
                LoadedCharacter theUnit = cloneUnit(unitList1[i]);
                theList.Add(theUnit);
            }
            for (int i = 0; i < unitList2.Count; i++)
            {
                if (allowDuplicates)
                {
                    LoadedCharacter theUnit = cloneUnit(unitList2[i]);
                    theList.Add(theUnit);
                }
                else
                {
                    // Duplicates are checked only against unitList1 by uniqueID; repeats inside
                    // unitList2 are all kept. For example, IDs [1,2] and [2,3,3] give clones with
                    // IDs [1,2,3,3].
                    if (!isUnitInList(unitList1, unitList2[i].uniqueID))
                    {
                        LoadedCharacter theUnit = cloneUnit(unitList2[i]);
                        theList.Add(theUnit);
                    }
                }
            }
        }

        return theList;
    }
    /// <summary>
    /// Same selection rules as combineUnitLists, but the result holds the original objects, so
    /// changes to a returned unit also change the input lists. allowDuplicates has no default here.
    /// </summary>
    public static List<LoadedCharacter> entwineUnitLists(List<LoadedCharacter> unitList1, List<LoadedCharacter> unitList2, bool allowDuplicates)
    {
        List<LoadedCharacter> theList = new List<LoadedCharacter>();

        if (unitList1 != null && unitList2 != null)
        {
            for (int i = 0; i < unitList1.Count; i++)
            {
                theList.Add(unitList1[i]);
            }
            for (int i = 0; i < unitList2.Count; i++)
            {
                if (allowDuplicates)
                {
                    theList.Add(unitList2[i]);
                }
                else
                {
                    if (!isUnitInList(unitList1, unitList2[i].uniqueID))
                    {
                        theList.Add(unitList2[i]);
                    }
                }
            }
        }

        return theList;
    }
    /// <summary>
    /// Matches on uniqueID and stops at the first hit, scanning from the end; a null list gives
    /// false.
    /// </summary>
    public static bool isUnitInList(List<LoadedCharacter> theList, int uniqueID)
    {
        bool isInList = false;

        if (theList != null)
        {
            for (int i = theList.Count - 1; i >= 0; i--)
            {
                if (theList[i].uniqueID == uniqueID)
                {
                    isInList = true;
                    break;
                }
            }
        }
        return isInList;
    }
    /// <summary>
    /// Matches itemName exactly, including case; a null list gives false.
    /// </summary>
    public static bool isItemInList(List<Item> theList, string itemName)
    {
        bool isInList = false;

        if (theList != null)
        {
            for (int i = theList.Count - 1; i >= 0; i--)
            {
                if (theList[i].itemName == itemName)
                {
                    isInList = true;
                    break;
                }
            }
        }
        return isInList;
    }
    /// <summary>
    /// Counts every item with that exact name and logs the count on each call; a null list gives 0.
    /// </summary>
    public static int numOfItemInList(List<Item> theList, string itemName)
    {
        int theNum = 0;

        if (theList != null)
        {
            for (int i = theList.Count - 1; i >= 0; i--)
            {
                if (theList[i].itemName == itemName)
                {
                    theNum++;
                }
            }
        }
        Logger.Log("found " + theNum.ToString() + " of " + itemName + " in list");
        return theNum;
    }

    /// <summary>
    /// Removes only the last item whose itemID matches, changing the list passed in and returning
    /// that same list. A null list is returned as null, and a null itemToCull throws when the list
    /// has items.
    /// </summary>
    public static List<Item> cullItemFromList(List<Item> theList, Item itemToCull)
    {
        if (theList != null)
        {
            for (int i = theList.Count - 1; i >= 0; i--)
            {
                if (theList[i].itemID == itemToCull.itemID)
                {
                    theList.RemoveAt(i);
                    break;
                }
            }
        }

        return theList;
    }
}
