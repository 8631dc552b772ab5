/*
 * Builds dialogue branches from rows of a CSV, and manages status effects on LoadedCharacter
 * units. convertDictionaryToDialogueBranch turns one row's columns into a DialogueBranch whose
 * actions are slash-separated command strings: portrait setup, a wait, stat changes with particles
 * and floating text, a sound, and a teach command, plus one reply that moves on or ends the talk.
 * Status effect strings look like "Name|Length:n|Power:n|Chance:n", joined by '/'. getStatusEffect
 * fills in each name's default numbers, then overrides them with any given values. applyStatus
 * changes a unit's stats and records the effect in statusEffects. removeEffectsOfStatusEffect
 * undoes that change using the stored power, and reapplyStatusEffect adds it back without touching
 * the list, so all three must agree on what the stored power means.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;

public static partial class Util {
    //Converts a dictionary of a single DialogueBranch's properties from a CSV into a DialogueBranch Object
    //Optionally takes in a second unit to be used for replies
    public static DialogueBranch convertDictionaryToDialogueBranch(LoadedCharacter unitData, Dictionary<string,string> lineDictionary,
        LoadedCharacter unit2Data, string leftOrRight, bool lastBranch, bool unit1PortraitPresent, bool unit2PortraitPresent = false) {

        // Only logs the portrait flags; nothing below depends on it.
        Logger.Log("running convertDictionaryToDialogueBranch() in Util! unit1PortraitPresent = "
            + unit1PortraitPresent + ", unit2PortraitPresent = " + unit2PortraitPresent);

        // TryGetValue sets its out value to null when the key is missing, so txt is null rather
        // than "" when the row has no "txt" column.
        string txt = ""; lineDictionary.TryGetValue("txt", out txt);
        // When "n" is missing or not an integer, TryParse sets num to 0, not 1. The second unit
        // then gets no portrait action, because that block needs num > 1.
        int num = 1; string numStr = ""; lineDictionary.TryGetValue("n", out numStr); System.Int32.TryParse(numStr, out num);

        // name1 labels the speaker and every unit-1 stat action. name2 stays null in a monologue,
        // and every unit-2 and relationship action below checks it.
        string name1 = unitData.getName();
        string name2 = null; if(unit2Data != null) {name2 = unit2Data.getName();}

        // Actions are added to newBranch.actions in the order of the calls below, so the relative
        // order of the portrait, wait, stat, particle and sound commands is set by this method.
        DialogueBranch newBranch = new DialogueBranch();
        newBranch.speakerName = name1;
        newBranch.text = txt;
        

        //Portrait Actions
        if(!unit1PortraitPresent && !unit2PortraitPresent) {newBranch.actions.Add("ClearPortraits");}
        // When neither portrait is present, ClearPortraits has already been added, so any
        // AddPortrait built below comes after it. The format is "AddPortrait/name,name,side,color"
        // or "ChangeExpression/name", with an optional expression added at the end later.
        string portraitAction = null;
        string portraitAction2 = null;

        // face and face2 are null when their columns are absent. A null face means a unit whose
        // portrait is already shown gets no ChangeExpression action.
        string face;
        lineDictionary.TryGetValue("face", out face);
        string face2;
        lineDictionary.TryGetValue("face2", out face2);

        if(unitData != null) {
            //the first unit doesn't have a portrait yet, so add it
            if(!unit1PortraitPresent){portraitAction = "AddPortrait/" + unitData.getName() + ","
                    + unitData.getName() + "," + leftOrRight + "," + unitData.color;}
            //the first unit has a portrait, but their portrait should change facial expression
            else if(face != null) {portraitAction = "ChangeExpression/" + unitData.getName();}
        }

        //there's more than one text right here, and the second unit is not the player
        if(num > 1 && unit2Data != null && unit2Data.category != "Player") { //no portrait is present for 2nd unit yet; add it
            // The second portrait goes on the side that getOppositeFacing returns for leftOrRight.
            // A second unit whose category is "Player" never gets a portrait action from this
            // block.
            if(!unit2PortraitPresent) {portraitAction2 = "AddPortrait/"
                    + unit2Data.getName() + "," + unit2Data.getName() + "," + getOppositeFacing(leftOrRight) + "," + unit2Data.color;}
            //the 2nd unit has a portrait, but their portrait should be changed
            else if (face2 != null) {portraitAction2 = "ChangeExpression/" + unit2Data.getName();}
        }

        //append the facial expressions to the portrait actions
        if(face != null && portraitAction != null) {portraitAction += "," + face; Logger.Log("   portraitAction = " + portraitAction);}
        // Example: a portraitAction of "AddPortrait/N,N,Left,Blue" with face "Smile" becomes
        // "AddPortrait/N,N,Left,Blue,Smile". A face whose unit has no portrait action is ignored.
        if(face2 != null && portraitAction2 != null) {portraitAction2 += "," + face2; Logger.Log("   portraitAction2 = " + portraitAction2);}

        // Unit 1's portrait action is added before unit 2's.
        if(portraitAction != null) {newBranch.actions.Add(portraitAction);}
        if(portraitAction2 != null) {newBranch.actions.Add(portraitAction2);}

        //PRELIMINARY STAT ACTIONS--wait for a dialogue to be present before you do these (so they appear AFTER the new txt does)
        string statChangesStr = "";
        // Each change stays 0 when its column is absent, and a 0 change adds no action. The mor,
        // fam, frnd, rom, xp and teachSkill columns hold plain integers, and Int32.Parse throws on
        // text that is not an integer, unlike the TryParse used for "n".
        int mor1Change = 0;
        int mor2Change = 0;
        int fam1Change = 0;
        int fam2Change = 0;
        int frnd1Change = 0;
        int frnd2Change = 0;
        int rom1Change = 0;
        int rom2Change = 0;
        int xp1Change = 0;
        int xp2Change = 0;
        // Damage and drain are derived from a fraction of the unit's Health or Energy stat, then
        // negated. Example: hp1 "0.25" with Health 40 gives roundToInt(10) = 10, then -10, and
        // later "SetStat/<name1>,Damage,+:-10".
        int dmg1Change = 0;
        int dmg2Change = 0;
        int drn1Change = 0;
        int drn2Change = 0;
        // A value of 1 emits Teach with name1 first, 2 emits it with name2 first, and any other
        // value adds no Teach action.
        int teachSkillTo = 0;

        // Collects the particle names added below, so the sound can be chosen once, after all
        // relationship changes are known.
        List<string> animActions = new List<string>();

        // Each line reads into the shared statChangesStr, which holds only the last column read.
        if(lineDictionary.ContainsKey("mor1")) {lineDictionary.TryGetValue("mor1", out statChangesStr); mor1Change = System.Int32.Parse(statChangesStr);}
        if(lineDictionary.ContainsKey("mor2")) {lineDictionary.TryGetValue("mor2", out statChangesStr); mor2Change = System.Int32.Parse(statChangesStr);}
        if(lineDictionary.ContainsKey("fam1")) {lineDictionary.TryGetValue("fam1", out statChangesStr); fam1Change = System.Int32.Parse(statChangesStr);}
        if(lineDictionary.ContainsKey("fam2")) {lineDictionary.TryGetValue("fam2", out statChangesStr); fam2Change = System.Int32.Parse(statChangesStr);}
        if(lineDictionary.ContainsKey("frnd1")) {lineDictionary.TryGetValue("frnd1", out statChangesStr); frnd1Change = System.Int32.Parse(statChangesStr);}
        if(lineDictionary.ContainsKey("frnd2")) {lineDictionary.TryGetValue("frnd2", out statChangesStr); frnd2Change = System.Int32.Parse(statChangesStr);}
        if(lineDictionary.ContainsKey("rom1")) {lineDictionary.TryGetValue("rom1", out statChangesStr); rom1Change = System.Int32.Parse(statChangesStr);}
        if(lineDictionary.ContainsKey("rom2")) {lineDictionary.TryGetValue("rom2", out statChangesStr); rom2Change = System.Int32.Parse(statChangesStr);}
        if(lineDictionary.ContainsKey("xp1")) {lineDictionary.TryGetValue("xp1", out statChangesStr); xp1Change = System.Int32.Parse(statChangesStr);}
        if(lineDictionary.ContainsKey("xp2")) {lineDictionary.TryGetValue("xp2", out statChangesStr); xp2Change = System.Int32.Parse(statChangesStr);}
        if(lineDictionary.ContainsKey("hp1")) {lineDictionary.TryGetValue("hp1", out statChangesStr);
            // float.Parse reads the text using the current culture's number format.
            dmg1Change = roundToInt(float.Parse(statChangesStr) * unitData.stats["Health"]);
            dmg1Change = dmg1Change * -1;}
        // The hp2 and en2 columns are read only when a second unit exists, because they need that
        // unit's own Health or Energy.
        if(lineDictionary.ContainsKey("hp2") && unit2Data != null) {lineDictionary.TryGetValue("hp2", out statChangesStr);
            dmg2Change = roundToInt(float.Parse(statChangesStr) * unit2Data.stats["Health"]);
            dmg2Change = dmg2Change * -1;}
        if(lineDictionary.ContainsKey("en1")) {lineDictionary.TryGetValue("en1", out statChangesStr);
            drn1Change = roundToInt(float.Parse(statChangesStr) * unitData.stats["Energy"]);
            drn1Change = drn1Change * -1;}
        if(lineDictionary.ContainsKey("en2") && unit2Data != null) {lineDictionary.TryGetValue("en2", out statChangesStr);
            drn2Change = roundToInt(float.Parse(statChangesStr) * unit2Data.stats["Energy"]);
            drn2Change = drn2Change * -1;}
        if(lineDictionary.ContainsKey("teachSkill")) {lineDictionary.TryGetValue("teachSkill", out statChangesStr); teachSkillTo = System.Int32.Parse(statChangesStr);}

        // The scene name must equal "Battle" exactly. Outside battle, a 0.5 wait follows the
        // dialogue wait. Either way the wait is added before every SetStat below.
        if(Util.getUnityScene() == "Battle") {newBranch.actions.Add("WaitForPostDialogue/");}
        else {//Not Battle
            newBranch.actions.Add("WaitForDialogue/");
            newBranch.actions.Add("Wait/0.5");
        }

        //morAction
        if(mor1Change != 0) {newBranch.actions.Add("SetStat/" + name1 + ",Morale,+:" + mor1Change);}

        //these will be false during monologues
        if(mor2Change != 0 && name2 != null) {newBranch.actions.Add("SetStat/" + name2 + ",Morale,+:" + mor2Change);}

        //fam
        if(fam1Change != 0 && name2 != null) {newBranch.actions.Add("SetStat/" + name1 + ",Familiarity " + name2 + ",+:" + fam1Change);
            // Only a positive familiarity change gets particles and floating text. A negative one
            // adds just the SetStat action.
            if(fam1Change > 0) {newBranch.actions.Add("PortraitParticles/" + name1 + ",Exclamations");
                newBranch.actions.Add("SpawnFloatingText/+ Familiarity," + name1 + ",white");
                animActions.Add("Exclamations");
            }
        }

        // The stat key is "Familiarity " plus the other unit's name, so each direction of a pair
        // is its own stat. Here name2's familiarity toward name1 changes.
        if(fam2Change != 0 && name2 != null) {newBranch.actions.Add("SetStat/" + name2 + ",Familiarity " + name1 + ",+:" + fam2Change);
            if(fam2Change > 0) {newBranch.actions.Add("PortraitParticles/" + name2 + ",Exclamations");
                newBranch.actions.Add("SpawnFloatingText/+ Familiarity," + name2 + ",white");
                animActions.Add("Exclamations");
            }
        }

        //frnd
        if(frnd1Change != 0 && name2 != null) {newBranch.actions.Add("SetStat/" + name1 + ",Friendship " + name2 + ",+:" + frnd1Change);
            // The sign picks the visuals: a rise shows Sparkles and yellow "+ Friendship", a drop
            // shows HeartsDrop and red "- Friendship".
            if(frnd1Change > 0) {
                newBranch.actions.Add("PortraitParticles/" + name1 + ",Sparkles");
                newBranch.actions.Add("SpawnFloatingText/+ Friendship," + name1 + ",yellow");
                animActions.Add("Sparkles");
            }
            else if(frnd1Change < 0) {
                newBranch.actions.Add("PortraitParticles/" + name1 + ",HeartsDrop");
                newBranch.actions.Add("SpawnFloatingText/- Friendship," + name1 + ",red");
                animActions.Add("HeartsDrop");
            }
        }

        // Mirror of the block above for name2's friendship toward name1.
        if(frnd2Change != 0 && name2 != null) {newBranch.actions.Add("SetStat/" + name2 + ",Friendship " + name1 + ",+:" + frnd2Change);
            if(frnd2Change > 0) {
                newBranch.actions.Add("PortraitParticles/" + name2 + ",Sparkles");
                newBranch.actions.Add("SpawnFloatingText/+ Friendship," + name2 + ",yellow");
                animActions.Add("Sparkles");
            }
            else if(frnd2Change < 0) {
                newBranch.actions.Add("PortraitParticles/" + name2 + ",HeartsDrop");
                newBranch.actions.Add("SpawnFloatingText/- Friendship," + name2 + ",red");
                animActions.Add("HeartsDrop");
            }
        }

        //rom
            if(rom1Change != 0 && name2 != null) {newBranch.actions.Add("SetStat/" + name1 + ",Romance " + name2 + ",+:" + rom1Change);
                // A romance rise shows a Heart with pink text, and a drop shares the HeartsDrop
                // visuals used for friendship.
                if(rom1Change > 0) {
                    newBranch.actions.Add("PortraitParticles/" + name1 + ",Heart");
                    newBranch.actions.Add("SpawnFloatingText/+ Romance," + name1 + ",pink");
                    animActions.Add("Heart");
                }
                else if(rom1Change < 0) {
                    newBranch.actions.Add("PortraitParticles/" + name1 + ",HeartsDrop");
                    newBranch.actions.Add("SpawnFloatingText/- Romance," + name1 + ",red");
                    animActions.Add("HeartsDrop");
                    
                }
            }

            // Mirror of the block above for name2's romance toward name1.
            if(rom2Change != 0 && name2 != null) {newBranch.actions.Add("SetStat/" + name2 + ",Romance " + name1 + ",+:" + rom2Change);
                if(rom2Change > 0) {
                    newBranch.actions.Add("PortraitParticles/" + name2 + ",Heart");
                    newBranch.actions.Add("SpawnFloatingText/+ Romance," + name2 + ",pink");
                    animActions.Add("Heart");
                }
                else if(rom2Change < 0) {
                    newBranch.actions.Add("PortraitParticles/" + name2 + ",HeartsDrop");
                    newBranch.actions.Add("SpawnFloatingText/- Romance," + name2 + ",red");
                    animActions.Add("HeartsDrop");
            }
        }

        //sounds
        if(isStringInList(animActions, "Hearts") || isStringInList(animActions, "Exclamations")) {
            // At most one of Pops or Pop is played, with Pops taking priority. Example: a
            // familiarity rise plus a romance rise records Exclamations and Heart, and only
            // PlaySound/Pops is added.
            newBranch.actions.Add("PlaySound/Pops");
        }
        else if(isStringInList(animActions, "Heart")) {
            newBranch.actions.Add("PlaySound/Pop");
        }

        // Checked apart from the pop sounds, so a branch with both a rise and a drop can get two
        // PlaySound actions.
        if(isStringInList(animActions, "HeartsDrop")) {
            newBranch.actions.Add("PlaySound/Breaking");
        }

        //xp
        if(xp1Change > 0) {newBranch.actions.Add("SetStat/" + name1 + ",Experience,+:" + xp1Change);}
        // Experience is only ever added. A zero or negative xp value adds no action.
        if(xp2Change > 0 && name2 != null) {newBranch.actions.Add("SetStat/" + name2 + ",Experience,+:" + xp2Change);}

        //damage/drain
        if(dmg1Change != 0) {newBranch.actions.Add("SetStat/" + name1 + ",Damage,+:" + dmg1Change);}
        // A non-zero value gets an action on either sign.
        if(dmg2Change != 0 && name2 != null) {newBranch.actions.Add("SetStat/" + name2 + ",Damage,+:" + dmg2Change);}

        // Drain follows the same rule as damage, using the negated Energy fraction.
        if(drn1Change != 0) {newBranch.actions.Add("SetStat/" + name1 + ",Drain,+:" + drn1Change);}
        if(drn2Change != 0 && name2 != null) {newBranch.actions.Add("SetStat/" + name2 + ",Drain,+:" + drn2Change);}

        //teach
        if(teachSkillTo == 1) {newBranch.actions.Add("Teach/" + name1 + "," + name2 + ",true");}
        else if(teachSkillTo == 2) {newBranch.actions.Add("Teach/" + name2 + "," + name1 + ",true");}

        // The log joins all actions with "||" to show the whole command sequence for this branch.
        Logger.Log("--------- newBranch actions: " + concatenateStringList(newBranch.actions, "||"));

        //Check for replies
        if(!lastBranch) { newBranch.replies.Add(".../NextBranch");}
        else {newBranch.replies.Add(".../EndConv");}
        // Each branch gets exactly one reply, ".../NextBranch" or, for the last branch,
        // ".../EndConv".
        return newBranch;
    }

    /// <summary>
    /// Returns true only for an exact, case-sensitive match with one of the listed stat names. Any
    /// other string, including null, gives false.
    /// </summary>
    public static bool isStatAStringStat(string stat) {
        bool isIt = false;
        if(stat == "Base Class") {isIt = true;}
        else if(stat == "Category") {isIt = true;}
        else if(stat == "Class") {isIt = true;}
        else if(stat == "Coords") {isIt = true;}
        else if(stat == "Default Expression") {isIt = true;}
        else if(stat == "Facing") {isIt = true;}
        else if(stat == "Load ID") {isIt = true;}
        else if(stat == "Move Sound") {isIt = true;}
        else if(stat == "Move Type") {isIt = true;}
        else if(stat == "Name") {isIt = true;}
        else if(stat == "Player Ref") {isIt = true;}
        else if(stat == "Race") {isIt = true;}
        else if(stat == "Sex") {isIt = true;}
        else if(stat == "Sexual Preference") {isIt = true;}
        else if(stat == "Sprite Set") {isIt = true;}
        else if(stat == "Sexual Preference") {isIt = true;}
        else if(stat == "Turn Ended") {isIt = true;}

        return isIt;
    }

	/// <summary>
	/// Null or empty input gives an empty list. Example: "Burning/Poisoned|Length:2" gives two
	/// effects. Empty pieces, such as those made by a trailing '/', are skipped.
	/// </summary>
	public static List<StatusEffect> convertStringToStatusEffects(string stringToConvert) {
		List<StatusEffect> statusEffects = new List<StatusEffect>();
		if(stringToConvert != null && stringToConvert.Length > 0) {
			if(stringToConvert.Contains("/")) {
				List<string> effectStrs = splitString(stringToConvert, '/');
				for(int i = 0; i < effectStrs.Count; i++) {
					if(effectStrs[i].Length > 0) {
						StatusEffect sfx = getStatusEffect(effectStrs[i]);
						statusEffects.Add(sfx);
                    }
				}
            }
			else {
                // Input without '/' is treated as a single effect string, "|" overrides included.
                List<StatusEffect> tempList = new List<StatusEffect>();
                tempList.Add(getStatusEffect(stringToConvert));
                statusEffects = tempList;
			}
        }
		return statusEffects;
    }

    //converts a List<StatusEffects into a String
    public static string listStatusEffectsAsString(List<StatusEffect> statusEffects, string connector = ", ") {
        // Joins each effect's stringVersion with connector between items, none after the last. An
        // empty list gives "".
        string statusEffectsAsStr = "";
        for(int i = 0; i < statusEffects.Count; i++) {
            statusEffectsAsStr += statusEffects[i].stringVersion;
            if(i < statusEffects.Count - 1) {
                statusEffectsAsStr += connector;
            }
        }

        return statusEffectsAsStr;
    }

    /// <summary>
    /// Builds a new list of new StatusEffect objects, so changing a clone's length or power leaves
    /// the originals unchanged.
    /// </summary>
    public static List<StatusEffect> cloneStatusEffectsList(List<StatusEffect> statusEffects) {
        List<StatusEffect> cloneList = new List<StatusEffect>();
        for(int i = 0; i < statusEffects.Count; i++) {
            StatusEffect clonedSFX = cloneStatusEffect(statusEffects[i]);
            cloneList.Add(clonedSFX);
        }

        return cloneList;
    }

    /// <summary>
    /// Copies only name, stringVersion, length, power, imposedBy and baseChance. Any other field of
    /// StatusEffect keeps its default in the clone.
    /// </summary>
    public static StatusEffect cloneStatusEffect(StatusEffect statusEffect) {
        StatusEffect cloneSFX = new StatusEffect();
        cloneSFX.name = statusEffect.name; cloneSFX.stringVersion = statusEffect.stringVersion;
        cloneSFX.length = statusEffect.length; cloneSFX.power = statusEffect.power;
        cloneSFX.imposedBy = statusEffect.imposedBy; cloneSFX.baseChance = statusEffect.baseChance;

        return cloneSFX;
    }

	//turns a string into a StatusEffect
    public static StatusEffect getStatusEffect(string statusEffectStr) {
        // -999 marks a value that was not given. The name table below sets the defaults, and only
        // parsed overrides replace them, so an override of exactly -999 counts as absent.
        StatusEffect statusEffect = new StatusEffect();

        string statusName = "";
        int length = -999;
        int power = -999;
        int chance = -999;

        // stringVersion keeps the full input text, overrides included, and
        // listStatusEffectsAsString prints this text.
        statusEffect.stringVersion = statusEffectStr;

        if(statusEffectStr.Contains("|")) {
            List<string> splitList = splitString(statusEffectStr, '|');
            // The first piece is the name. Later pieces are matched by label with Contains, so
            // their order is free, and a piece with no known label is ignored.
            statusName = splitList[0];

            for(int i = 1; i < splitList.Count; i++) {

                //parse the length
                if(splitList[i].Contains("Length:")) {
                    // Removing the label leaves the number text. If isStringANumber rejects it, as
                    // with "Length:abc", the default is kept.
                    string str = splitList[i].Replace("Length:","");
                    //convert the string to a number value...if it is not a number, skip it
                    if(isStringANumber(str)) {System.Int32.TryParse(str, out length);}
                }

                //parse the power
                else if(splitList[i].Contains("Power:")) {
                    string str = splitList[i].Replace("Power:","");
                    //convert the string to a number value...if it is not a number, skip it
                    if(isStringANumber(str)) {System.Int32.TryParse(str, out power);}
                }

                //parse the chance
                else if(splitList[i].Contains("Chance:")) {
                    string str = splitList[i].Replace("Chance:","");
                    //convert the string to a number value...if it is not a number, skip it
                    if(isStringANumber(str)) {System.Int32.TryParse(str, out chance);}
				}
			}
        }
		else {statusName = statusEffectStr;}

        // A name not in the table gets none of the values below and keeps StatusEffect's own field
        // values, apart from any overrides.
        statusEffect.name = statusName;
		// Default table of length, power and baseChance for each name. Example:
		// "Poisoned|Length:2|Power:15" starts at 5, 10, 75 and ends at length 2, power 15,
		// baseChance 75.
		if(statusName == "Alert") {
			statusEffect.length = 1;
			statusEffect.power = 1;
            statusEffect.baseChance = 100;
		}
		else if(statusName == "Back Guarded") {
			statusEffect.length = 1;
			statusEffect.power = 0;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Blinded") {
			statusEffect.length = 3;
			statusEffect.power = 150;
            statusEffect.baseChance = 50;
        }
		else if(statusName == "Burning") {
			statusEffect.length = 1;
			statusEffect.power = 20;
            statusEffect.baseChance = 50;
        }
		else if(statusName == "Clarity") {
			statusEffect.length = 3;
			statusEffect.power = 50;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Clouded") {
			statusEffect.length = 3;
			statusEffect.power = 50;
            statusEffect.baseChance = 75;
        }
        else if(statusName == "Defending") {
			statusEffect.length = 1;
			statusEffect.power = 50;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Disarmed") {
			// Length 0 entries, such as Disarmed, Distracted and Move Bonus, are instant or are
			// shortened further by applyStatus.
			statusEffect.length = 0;
			statusEffect.power = 0;
            statusEffect.baseChance = 50;
        }
		else if(statusName == "Distracted") {
			statusEffect.length = 0;
			statusEffect.power = 1;
            statusEffect.baseChance = 75;
        }
		else if(statusName == "Enthralled") {
			statusEffect.length = 0;
			statusEffect.power = 1;
            statusEffect.baseChance = 75;
        }
		else if(statusName == "Focused") {
			statusEffect.length = 2;
			statusEffect.power = 50;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Frozen") {
			statusEffect.length = 2;
			statusEffect.power = 50;
            statusEffect.baseChance = 50;
        }
		else if(statusName == "Hardened") {
			statusEffect.length = 3;
			statusEffect.power = 50;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Heavy") {
			statusEffect.length = 1;
			statusEffect.power = 0;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Hidden") {
			statusEffect.length = 1;
			statusEffect.power = 3;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Immobilized") {
			statusEffect.length = 1;
			statusEffect.power = 1;
            statusEffect.baseChance = 75;
        }
		else if(statusName == "Levitating") {
			statusEffect.length = 1;
			statusEffect.power = 0;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Lucid") {
			statusEffect.length = 4;
			statusEffect.power = 25;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Move Bonus") {
			statusEffect.length = 0;
			statusEffect.power = 40;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "New Turn") {
			statusEffect.length = 0;
			statusEffect.power = 0;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Poisoned") {
			statusEffect.length = 5;
			statusEffect.power = 10;
            statusEffect.baseChance = 75;
        }
        else if(statusName == "Preempting") {
			statusEffect.length = 1;
			statusEffect.power = 50;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Regenerating") {
			statusEffect.length = 5;
			statusEffect.power = 10;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Shining") {
			statusEffect.length = 3;
			statusEffect.power = 30;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Sick") {
			statusEffect.length = 3;
			statusEffect.power = 2;
            statusEffect.baseChance = 50;
        }
		else if(statusName == "Slowed") {
			statusEffect.length = 3;
			statusEffect.power = 50;
            statusEffect.baseChance = 50;
        }
		else if(statusName == "Softened") {
			statusEffect.length = 3;
			statusEffect.power = 50;
            statusEffect.baseChance = 75;
        }
		else if(statusName == "Strengthened") {
			statusEffect.length = 4;
			statusEffect.power = 25;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Stunned") {
			statusEffect.length = 1;
			statusEffect.power = 100;
            statusEffect.baseChance = 50;
        }
		else if(statusName == "Talkable") {
			// The length of 9999 stays below applyStatus's 10000 limit, so it is still reduced by
			// one for a unit of the current army.
			statusEffect.length = 9999;
			statusEffect.power = 0;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Weakened") {
			statusEffect.length = 4;
			statusEffect.power = 50;
            statusEffect.baseChance = 75;
        }
		else if(statusName == "Extinguished") {
			// Extinguished, Thawed, Unslowed, Unblinded and Neutralized are never added to a
			// unit's list by applyStatus; they only remove their opposite effect.
			statusEffect.length = 0;
			statusEffect.power = 100;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Thawed") {
			statusEffect.length = 0;
			statusEffect.power = 100;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Unslowed") {
			statusEffect.length = 0;
			statusEffect.power = 100;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Unblinded") {
			statusEffect.length = 0;
			statusEffect.power = 100;
            statusEffect.baseChance = 100;
        }
		else if(statusName == "Neutralized") {
			statusEffect.length = 0;
			statusEffect.power = 100;
            statusEffect.baseChance = 100;
        }


		// Overrides are applied after the table, so a given value always wins over the default.
		if(length > -999) {statusEffect.length = length;}
		if(power > -999) {statusEffect.power = power;}
		if(chance > -999) {statusEffect.baseChance = chance;}

        return statusEffect;
	}

	//takes a unit and undoes the stat changes associated with a status effect
    public static LoadedCharacter removeEffectsOfStatusEffect(StatusEffect sfx, LoadedCharacter unitData) {
        // Changes only the unit's stats or move type and returns the same object. It does not take
        // the effect out of statusEffects. Each branch applies the stored power with the opposite
        // sign to applyStatus. Example: Slowed stored with power 4 adds 4 back to Speed and to Max
        // Steps.
        if(sfx.name == "Slowed") {
            unitData.stats["Speed"] = unitData.stats["Speed"] + sfx.power;
            //mod max steps too
            unitData.stats["Max Steps"] = unitData.stats["Max Steps"] + sfx.power;
        }
        else if(sfx.name == "Move Bonus") {
            unitData.stats["Speed"] = unitData.stats["Speed"] - sfx.power;
            //mod max steps too
            unitData.stats["Max Steps"] = unitData.stats["Max Steps"] - sfx.power;
        }
        else if(sfx.name == "Focused") {
            // Focused stores the Psy amount that was actually added, so subtracting power undoes
            // it exactly.
            unitData.stats["Psy"] = unitData.stats["Psy"] - sfx.power;
        }
        else if(sfx.name == "Lucid") {
            // Lucid added a flat 1 to Reflexes on top of the Psy amount, so 1 is taken back here.
            unitData.stats["Psy"] = unitData.stats["Psy"] - sfx.power;
            unitData.stats["Reflexes"] = unitData.stats["Reflexes"] - 1;
        }
        else if(sfx.name == "Strengthened") {
            unitData.stats["Strength"] = unitData.stats["Strength"] - sfx.power;
        }
        else if(sfx.name == "Weakened") {
            unitData.stats["Strength"] = unitData.stats["Strength"] + sfx.power;
        }
        else if(sfx.name == "Softened") {
            // Softened lowered all three resistances by power, so each is raised by the same
            // amount.
            unitData.stats["Pierce Res."] = unitData.stats["Pierce Res."] + sfx.power;
            unitData.stats["Slash Res."] = unitData.stats["Slash Res."] + sfx.power;
            unitData.stats["Crush Res."] = unitData.stats["Crush Res."] + sfx.power;
        }
        else if(sfx.name == "Hardened") {
            unitData.stats["Pierce Res."] = unitData.stats["Pierce Res."] - sfx.power;
            unitData.stats["Slash Res."] = unitData.stats["Slash Res."] - sfx.power;
            unitData.stats["Crush Res."] = unitData.stats["Crush Res."] - sfx.power;
        }
        else if(sfx.name == "Blinded") {
            // Blinded and Clarity both work on Accuracy, with opposite signs.
            unitData.stats["Accuracy"] = unitData.stats["Accuracy"] + sfx.power;
        }
        else if(sfx.name == "Clarity") {
            unitData.stats["Accuracy"] = unitData.stats["Accuracy"] - sfx.power;
        }
        else if(sfx.name == "Clouded") {
            unitData.stats["Psy"] = unitData.stats["Psy"] + sfx.power;
        }
        else if(sfx.name == "Frozen") {
            // Matches applyStatus's Frozen change. Example: power 50 removes 50 Pierce and 50
            // Slash and gives back roundToInt(25) Crush.
            unitData.stats["Pierce Res."] = unitData.stats["Pierce Res."] - sfx.power;
            unitData.stats["Slash Res."] = unitData.stats["Slash Res."] - sfx.power;
            unitData.stats["Crush Res."] = unitData.stats["Crush Res."] + (Util.roundToInt(0.5f * sfx.power));
        }
        else if(sfx.name == "Stunned") {
            // Stunned lowered Drowning Res. by power, so it is raised again here.
            unitData.stats["Drowning Res."] = unitData.stats["Drowning Res."] + sfx.power;
        }
        else if(sfx.name == "Shining") {
            // Shining raised Dodge by power, so it is lowered again here.
            unitData.stats["Dodge"] = unitData.stats["Dodge"] - sfx.power;
        }
        else if(sfx.name == "Alert") {
            // Alert and Distracted use flat amounts on Counter Limit and Reflexes, in opposite
            // directions.
            unitData.stats["Counter Limit"] = unitData.stats["Counter Limit"] - sfx.power;
            unitData.stats["Reflexes"] = unitData.stats["Reflexes"] - sfx.power;
        }
        else if(sfx.name == "Distracted") {
            unitData.stats["Counter Limit"] = unitData.stats["Counter Limit"] + sfx.power;
            unitData.stats["Reflexes"] = unitData.stats["Reflexes"] + sfx.power;
        }
        else if(sfx.name == "Heavy") {
            // The move type goes back to the default, and Max Steps is rebuilt from the current
            // Speed, which already has any active Slowed power taken off.
            unitData.moveType = unitData.defaultMoveType;
            int currSpeed = unitData.stats["Speed"];

            unitData.stats["Max Steps"] = currSpeed;
        }
        else if(sfx.name == "Levitating") {
            // Levitating only changed the move type, so restoring defaultMoveType is all that is
            // needed.
            unitData.moveType = unitData.defaultMoveType;
        }

        // The same LoadedCharacter that was passed in, now changed in place.
        return unitData;
    }

    //modifies stats
    public static LoadedCharacter applyStatus(LoadedCharacter unitData, string ofType, int length, int power,
        int unitThatImpartedTheStatusEffect, int currArmyNum, bool addToStatusEffects = true) {

        // Works in two stages. First it decides from ofType whether to record the effect and what
        // opposite effect to remove, and changes the stats. Then, if addToStatusEffects is true,
        // it removes the opposite and adds, stacks or extends the entry. Percentage effects turn
        // power into the absolute stat amount before it is stored, which is what
        // removeEffectsOfStatusEffect and reapplyStatusEffect use.
        Logger.Log(">>>>>>>>> running applyStatus() on " + unitData.getName() + "! ofType = "
            + ofType + ", power = " + power + ", length = " + length);
        //can be false for certain status effects that end an opposite status effect
        bool shouldEffectBeAdded = true;
        // "None" means there is no opposite effect to remove.
        string statusEffectToRemove = "None";

        // Read before any change, so it shows the state before this call. Non-stackable effects
        // guarded by it change stats only on the first application; later ones only add to the
        // length.
        bool unitIsAlreadyAffected = unitData.hasStatus(ofType);

        //will stack (multiple instances can be created for unit)
        List<string> stackableEffects = new List<string>();
        // For stackable effects, each application adds a new list entry and its own stat change,
        // so repeated applications add up.
        stackableEffects.Add("Alert"); stackableEffects.Add("Distracted");
        stackableEffects.Add("Focused"); stackableEffects.Add("Lucid");
        stackableEffects.Add("Clouded"); 
        stackableEffects.Add("Strengthened"); stackableEffects.Add("Weakened");
        stackableEffects.Add("Softened");
        stackableEffects.Add("Move Bonus");

        bool stackable = isStringInList(stackableEffects, ofType);

        //status effects that do not eventually time out, require an opposite effect to end them,
        //and therefore don't need to be added to the statusEffects List
        if(ofType == "Extinguished") {shouldEffectBeAdded = false; statusEffectToRemove = "Burning";}
        else if(ofType == "Thawed") {shouldEffectBeAdded = false; statusEffectToRemove = "Frozen";}
        else if(ofType == "Unslowed") {shouldEffectBeAdded = false; statusEffectToRemove = "Slowed";}
        else if(ofType == "Unblinded") {shouldEffectBeAdded = false; statusEffectToRemove = "Blinded";}
        else if(ofType == "Neutralized") {shouldEffectBeAdded = false; statusEffectToRemove = "Poisoned";}
        else if(ofType == "New Turn") {shouldEffectBeAdded = false;}

        else if(ofType == "Enthralled") {statusEffectToRemove = "Enthralled"; power = currArmyNum; length = 0;}
        else if(ofType == "Heavy") {unitData.moveType = "Land";}
        else if(ofType == "Levitating") {unitData.moveType = "Flying";}

        //equippment unequipped
        else if(ofType == "Disarmed") {shouldEffectBeAdded = false; unitData.unequipFromSlot("Weapon Hand");}

        else if(ofType == "Burning") {statusEffectToRemove = "Frozen";}
        else if(ofType == "Frozen") {statusEffectToRemove = "Burning";
            // On the first Frozen only, Pierce and Slash go up by power and Crush goes down by
            // half of it. Example: power 50 gives +50, +50 and -roundToInt(25).
            if(!unitIsAlreadyAffected) {
                unitData.stats["Pierce Res."] = unitData.stats["Pierce Res."] + power;
                unitData.stats["Slash Res."] = unitData.stats["Slash Res."] + power;
                unitData.stats["Crush Res."] = unitData.stats["Crush Res."] - (Util.roundToInt(0.5f * power));
            }
        }

        //12.02.21 NEW - any modifications that should only use base modiciations are now calculated after shouldEffectBeAdded is established
        else if(ofType == "Slowed") {
            // Rounds up from a percentage of base Speed. Example: power 50 with base Speed 7 gives
            // CeilToInt(3.5) = 4, and Speed and Max Steps each drop by 4, stored as power 4.
            power = Mathf.CeilToInt(power * 0.01f * unitData.baseStats["Speed"]);
            //mod max steps too
            if(!unitIsAlreadyAffected) {unitData.stats["Speed"] -= power; unitData.stats["Max Steps"] -= power;}
        }
        else if(ofType == "Move Bonus") {
            // Rounded with roundToInt from base Speed. Each stack adds its own amount to Speed and
            // Max Steps.
            power = Util.roundToInt(power * 0.01f * unitData.baseStats["Speed"]);
            //mod max steps too
            unitData.stats["Speed"] += power; unitData.stats["Max Steps"] += power;
        }
        else if(ofType == "Softened") {statusEffectToRemove = "Hardened";
            // Stackable, so every application lowers all three resistances by the flat power. The
            // Hardened entry is removed later through removeStatus.
            unitData.stats["Pierce Res."] = unitData.stats["Pierce Res."] - power;
            unitData.stats["Slash Res."] = unitData.stats["Slash Res."] - power;
            unitData.stats["Crush Res."] = unitData.stats["Crush Res."] - power;
        }
        else if(ofType == "Hardened") {statusEffectToRemove = "Softened";
            if(!unitIsAlreadyAffected) {
                unitData.stats["Pierce Res."] = unitData.stats["Pierce Res."] + power;
                unitData.stats["Slash Res."] = unitData.stats["Slash Res."] + power;
                unitData.stats["Crush Res."] = unitData.stats["Crush Res."] + power;
            }
        }
        else if(ofType == "Shining") {
            if(!unitIsAlreadyAffected) {unitData.stats["Dodge"] += power;}
        }
        else if(ofType == "Focused") {
            // Based on base Psy, so stacks do not compound. Example: power 50 with base Psy 10
            // stores and adds 5.
            power = Util.roundToInt(power * 0.01f * unitData.baseStats["Psy"]);
            unitData.stats["Psy"] += power;
        }
        else if(ofType == "Lucid") {
            power = Util.roundToInt(power * 0.01f * unitData.baseStats["Psy"]);
            unitData.stats["Psy"] += power;
            unitData.stats["Reflexes"] = unitData.stats["Reflexes"] + 1;
        }
        else if(ofType == "Clarity") {
            power = Util.roundToInt(power * 0.01f * unitData.baseStats["Accuracy"]);
            if(!unitIsAlreadyAffected) {unitData.stats["Accuracy"] += power;}
        }
        else if(ofType == "Clouded") {
            power = Util.roundToInt(power * 0.01f * unitData.baseStats["Psy"]);
            unitData.stats["Psy"] -= power;
        }
        else if(ofType == "Strengthened") {
            // Uses current Strength, so stacks compound. Example: 25 with Strength 20 adds 5, and
            // a second application is computed from 25.
            power = Util.roundToInt(power * 0.01f * unitData.stats["Strength"]);
            unitData.stats["Strength"] = unitData.stats["Strength"] + power;
        }
        else if(ofType == "Weakened") {
            //5.3.21 bugfix - rounding down makes these convert unusable usually
            float rawWeakenVal = Mathf.Round(power * 0.01f * unitData.stats["Strength"]);
            // Mathf.Round sends halfway values to the even integer. Example: power 50 with
            // Strength 5 gives 2.5, which becomes 2.
            power = Util.roundToInt(rawWeakenVal);
            Logger.Log("   weakening by " + power + " (floatVal " + rawWeakenVal + "); starting Strength was " + unitData.stats["Strength"]  + "...");
            unitData.stats["Strength"] -= power;
            Logger.Log("   ...and is now reduced to " + unitData.stats["Strength"] + ".");
        }
        else if(ofType == "Alert") {
            // Alert uses the flat power, with no percentage conversion.
            unitData.stats["Counter Limit"] = unitData.stats["Counter Limit"] + power;
            unitData.stats["Reflexes"] = unitData.stats["Reflexes"] + power;
        }
        else if(ofType == "Distracted") {
            unitData.stats["Counter Limit"] = unitData.stats["Counter Limit"] - power;
            unitData.stats["Reflexes"] = unitData.stats["Reflexes"] - power;
        }
        else if(ofType == "Blinded") {
            // Blinded lowers Accuracy by the flat power, only on the first application.
            if(!unitIsAlreadyAffected) {unitData.stats["Accuracy"] = unitData.stats["Accuracy"] - power;}
        }//these don't need to do anything in terms of stats, but they are stored in the list,
        //so they can have an intended effect at the end of a turn or when the interval is reached
        else if (ofType == "Sick" || ofType == "Regenerating" || ofType == "Poisoned") {}
        else if(ofType == "Stunned") {
            // Stunned lowers Drowning Res. by the flat power, only on the first application.
            if(!unitIsAlreadyAffected) {unitData.stats["Drowning Res."] = unitData.stats["Drowning Res."] - power;}
        }
        else if(ofType == "Defending") {}
        else if(ofType == "Back Guarded") {}

        // When addToStatusEffects is false, the stat, move type and unequip changes above still
        // happen, but no opposite is removed and nothing is recorded.
        if(addToStatusEffects) {
            //remove the other status effect if there is one
            if(statusEffectToRemove != "None" && statusEffectToRemove.Length > 0) {
                // Runs before the add, so Enthralled first removes any earlier Enthralled entry
                // and then adds a fresh one.
                removeStatus(unitData, statusEffectToRemove);
            }

            if(shouldEffectBeAdded) {
                // An effect put on a unit of the army whose turn it is loses one round at once.
                // Example: Poisoned with length 5 is stored as 4, and Talkable 9999 as 9998.
                // Enthralled keeps its forced length 0.
                if(unitData.unitArmy == currArmyNum && ofType != "Enthralled" && length < 10000) {length--;}

                Logger.Log("    Character " + unitData.uniqueID + " is " + ofType + ", power of " + power + ", for " + length + " rounds");
                // stringVersion and baseChance are not set on this new entry. For Enthralled,
                // power already holds currArmyNum.
                StatusEffect sfx = new StatusEffect(); sfx.name = ofType; sfx.length = length;
                sfx.power = power; sfx.imposedBy = unitThatImpartedTheStatusEffect;

                //stackable status ffects get added to this list no matter what
                if(stackable) {unitData.statusEffects.Add(sfx);
                    // Stackable entries never extend an existing one; each is a separate instance
                    // with its own length.
                    if(unitIsAlreadyAffected) {Logger.Log("    char " + unitData.uniqueID + " is already " + ofType + ", but this effect stacks! added a new instance.");}
                }

                //if unit is not already affected by this status effect...
                else if(!unitIsAlreadyAffected || ofType == "Enthralled") {unitData.statusEffects.Add(sfx);}

                //otherwise, the existing status effect should be lengthened
                else {
                    // Extends the first entry with the same name. A length of 0 counts as 1, so
                    // repeating the effect always adds at least one round. Example: existing
                    // Frozen at 1 plus a new 0 becomes 2.
                    for(int j = 0; j < unitData.statusEffects.Count; j++) {
                        if(unitData.statusEffects[j].name == ofType) {
                            if(length == 0) {length = 1;}
                            unitData.statusEffects[j].length += length;
                            Logger.Log("    char " + unitData.uniqueID + " is already " + ofType + "; effect extended to " + unitData.statusEffects[j].length + " rounds");
                            break;
                        }
                    }
                }
            }//end if it should be added
        }
        // The same LoadedCharacter that was passed in, changed in place.
        return unitData;
    }

    /// <summary>
    /// Applies a stored power straight to the stats. It does no percentage conversion and no
    /// first-application checks, and does not change the list or remove opposites, so it expects
    /// power values as stored by applyStatus. It is the exact inverse of
    /// removeEffectsOfStatusEffect for each type both handle.
    /// </summary>
    public static LoadedCharacter reapplyStatusEffect(LoadedCharacter unitData, string ofType, int length, int power) {

        Logger.Log(">>>>>>>>> running reapplyStatusEffect() on " + unitData.getName() + "! ofType = "
            + ofType + ", power = " + power + ", length = " + length);

        // Example: Slowed stored as 4 takes 4 from Speed and 4 from Max Steps.
        if(ofType == "Slowed") {
            unitData.stats["Speed"] = unitData.stats["Speed"] - power;
            //mod max steps too
            unitData.stats["Max Steps"] = unitData.stats["Max Steps"] - power;
        }
        else if(ofType == "Move Bonus") {
            // Move Bonus adds its stored power back to Speed and Max Steps.
            unitData.stats["Speed"] = unitData.stats["Speed"] + power;
            //mod max steps too
            unitData.stats["Max Steps"] = unitData.stats["Max Steps"] + power;
        }
        else if(ofType == "Focused") {
            // Focused adds its stored Psy amount back.
            unitData.stats["Psy"] = unitData.stats["Psy"] + power;
        }
        else if(ofType == "Lucid") {
            // Lucid adds its stored Psy amount plus the flat 1 to Reflexes, as in applyStatus.
            unitData.stats["Psy"] = unitData.stats["Psy"] + power;
            unitData.stats["Reflexes"] = unitData.stats["Reflexes"] + 1;
        }
        else if(ofType == "Clarity") {
            // Clarity adds its stored Accuracy amount back.
            unitData.stats["Accuracy"] = unitData.stats["Accuracy"] + power;
        }
        else if(ofType == "Clouded") {
            // Clouded takes its stored Psy amount off again.
            unitData.stats["Psy"] = unitData.stats["Psy"] - power;
        }
        else if(ofType == "Frozen") {unitData.stats["Pierce Res."] = unitData.stats["Pierce Res."] + power;
            // Uses the same half-power Crush amount as applyStatus and
            // removeEffectsOfStatusEffect.
            unitData.stats["Slash Res."] = unitData.stats["Slash Res."] + power;
            unitData.stats["Crush Res."] = unitData.stats["Crush Res."] - (Util.roundToInt(0.5f * power));
        }
        else if(ofType == "Strengthened") {
            // Strength effects reuse the stored amount, not a new percentage of current Strength.
            unitData.stats["Strength"] = unitData.stats["Strength"] + power;
        }
        else if(ofType == "Weakened") {
            // Weakened takes its stored amount off Strength again.
            unitData.stats["Strength"] = unitData.stats["Strength"] - power;
        }
        else if(ofType == "Softened") {
            // Softened lowers all three resistances by the stored power.
            unitData.stats["Pierce Res."] = unitData.stats["Pierce Res."] - power;
            unitData.stats["Slash Res."] = unitData.stats["Slash Res."] - power;
            unitData.stats["Crush Res."] = unitData.stats["Crush Res."] - power;
        }
        else if(ofType == "Hardened") {
            // Hardened raises all three resistances by the stored power.
            unitData.stats["Pierce Res."] = unitData.stats["Pierce Res."] + power;
            unitData.stats["Slash Res."] = unitData.stats["Slash Res."] + power;
            unitData.stats["Crush Res."] = unitData.stats["Crush Res."] + power;
        }
        else if(ofType == "Blinded") {
            // Blinded lowers Accuracy by the stored power.
            unitData.stats["Accuracy"] = unitData.stats["Accuracy"] - power;
        }
        else if(ofType == "Shining") {unitData.stats["Dodge"] += power;}
        else if(ofType == "Alert") {
            // Alert raises Counter Limit and Reflexes by the stored power.
            unitData.stats["Counter Limit"] = unitData.stats["Counter Limit"] + power;
            unitData.stats["Reflexes"] = unitData.stats["Reflexes"] + power;
        }
        else if(ofType == "Distracted") {
            // Distracted lowers Counter Limit and Reflexes by the stored power.
            unitData.stats["Counter Limit"] = unitData.stats["Counter Limit"] - power;
            unitData.stats["Reflexes"] = unitData.stats["Reflexes"] - power;
        }
        else if(ofType == "Heavy") {unitData.moveType = "Land";}
        else if(ofType == "Levitating") {unitData.moveType = "Flying";}
        else if(ofType == "Stunned") {unitData.stats["Drowning Res."] = unitData.stats["Drowning Res."] - power;}

        // The same LoadedCharacter that was passed in, changed in place. Types not listed leave
        // the unit unchanged.
        return unitData;
    }
}
