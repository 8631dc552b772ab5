/*
 * Static helpers that sort and clone items and describe their use effects, and that score, test
 * and update the relationships between characters. sortItems groups cloned items into buckets and
 * emits them in a caller-chosen rotation of modes. convertTemplateToItem builds an Item from a
 * string-keyed template, and getItem and cloneItem produce fresh or copied items, optionally with
 * new IDs. Other methods read familiarity, friendship and romance values, morale, moods, memories
 * and gender and genes data to pick a closest companion, apply grief after a death, and gate
 * dialogue. The dictionary and list cloners copy each entry into new containers so callers can
 * change the copies independently.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/**
 * The Util class is somewhat misleadingly named. A lot of the most "central"
 * functions are in here, even though it isn't really a big utilities class as
 * the name might imply.
 */
public static partial class Util {

	/// <summary>
	/// Returns clones of every item in startInv, bucketed and then emitted in the order the modes
	/// are visited. The loop starts at startWithMode, wraps to 0 and visits each mode exactly once.
	/// For example, with modes Consumables, Weapons, Armor, Misc. and startWithMode 2, the order is
	/// Armor, Misc., Consumables, Weapons. A mode string that matches none of the four names adds
	/// nothing, and a repeated mode adds its items twice. startWithMode must be a valid index
	/// unless sortModes is empty, in which case the result is empty.
	/// </summary>
	public static List<Item> sortItems (List<Item> startInv, List<string> sortModes, int startWithMode) {
		List<Item> sortedItems = new List <Item>();
		// categorize the item listing
		List<Item> itemConsumables = new List <Item>();
		List<Item> itemStrengths = new List <Item> ();
		List<Item> itemDrains = new List <Item> ();
		List<Item> itemPOTS = new List <Item> ();
		List<Item> itemMeleeWeapons = new List <Item> ();
		List<Item> itemArmor = new List <Item> ();
		List<Item> itemWeapons = new List <Item> ();
		List<Item> itemMisc = new List <Item> ();
		// The checks run in order and the first match wins. A Weapon Hand item with a nonzero
		// Strength effect and granted skills goes to itemStrengths, and any other Weapon Hand item
		// falls through to itemWeapons.
		foreach (Item entry in startInv) {
			Item tempItem = cloneItem ( entry );
            // Consumable and Quest items are split three ways: items whose Damage effect is
            // negative, then items whose Drain effect is negative, then everything else. The
            // Damage test runs first, so an item with both effects negative lands only in
            // itemConsumables.
            if (entry.useableWith == "Consumable" || entry.useableWith == "Quest") {
                if (entry.effectOnStat("Damage") < 0) {
                    itemConsumables.Add (tempItem);
                } else if (entry.effectOnStat("Drain") < 0) {
                    itemDrains.Add (tempItem);
                } else {
                    itemPOTS.Add (tempItem);
                }
			} else if (entry.useableWith == "Weapon Hand" && entry.effectOnStat("Strength") != 0 && entry.grantedSkills != null) {
				itemStrengths.Add (tempItem);
			} else if (entry.useableWith == "Torso") {
				itemArmor.Add ( tempItem );
			} else if (entry.useableWith == "Weapon Hand" || entry.useableWith == "Off Hand" || entry.useableWith == "Head" || entry.useableWith == "Feet" || entry.useableWith == "Back") {
				itemWeapons.Add ( tempItem );
			} else {
				itemMisc.Add ( tempItem );
			}
		}
		// Each bucket is sorted by name on its own, so names are ordered only within a bucket,
		// never across the final list.
		itemConsumables = itemConsumables.OrderBy (entry => entry.itemName).ToList();
		itemDrains = itemDrains.OrderBy (entry => entry.itemName).ToList();
		itemPOTS = itemPOTS.OrderBy (entry => entry.itemName).ToList();
    	itemStrengths = itemStrengths.OrderBy (entry => entry.itemName).ToList();
		itemArmor = itemArmor.OrderBy (entry => entry.itemName).ToList();
		itemWeapons = itemWeapons.OrderBy (entry => entry.itemName).ToList();
		itemMisc = itemMisc.OrderBy (entry => entry.itemName).ToList();
		int upperModeLimit = sortModes.Count;
		int modesCounter = 0;
		int currMode = startWithMode;
		while (modesCounter < upperModeLimit) {
			if (sortModes[currMode] == "Consumables") {
				foreach (Item entry in itemConsumables) {
					sortedItems.Add (entry);
				}
				foreach (Item entry in itemDrains) {
					sortedItems.Add (entry);
				}
				foreach (Item entry in itemPOTS) {
					sortedItems.Add (entry);
				}
			} else if (sortModes[currMode] == "Weapons") {
				foreach (Item entry in itemStrengths) {
					sortedItems.Add (entry);
				}
			} else if (sortModes[currMode] == "Armor") {
				foreach (Item entry in itemArmor) {
					sortedItems.Add (entry);
				}
			} else if (sortModes[currMode] == "Misc.") {
				foreach (Item entry in itemWeapons) {
					sortedItems.Add (entry);
				}
				foreach (Item entry in itemMisc) {
					sortedItems.Add (entry);
				}
			}
			++currMode;
			if (currMode >= sortModes.Count) {
				currMode = 0;
			}
			modesCounter++;
		}
		return sortedItems;
	}

    /// <summary>
    /// Builds one popup per stat modifier, then one for experience if the item grants any. Each
    /// popup is a three-string list of text, the popup kind "PopUp3D" and a color name. For
    /// example, Damage 5 gives "-5" in white, Damage -5 gives "+5" in green, Drain -3 gives "+3"
    /// plus the Energy sprite in cyan, and Strength 2 gives "+2" plus the Strength sprite in
    /// yellow.
    /// </summary>
    public static List<List<string>> formatItemUsePopups (Item item, LoadedCharacter unitData) {
    	List<List<string>> itemUsePopups = new List<List<string>>();
    	string modifierExpr = "+";
    	string modifierColor = "yellow";
    	string iconExpr = "";
		// The sign, color and icon variables are reset on every pass so one modifier's styling
		// never carries over to the next.
		foreach (KeyValuePair<string, int> entry in item.statModifiers) {
			modifierExpr = "+";
			modifierColor = "yellow";
			iconExpr = "";
			int val = entry.Value;
		   	string tag = entry.Key;
			if (entry.Key == "Damage") {
				if (val > 0){
					modifierColor = "white";
					modifierExpr = "-";
				} else {
					modifierColor = "green";
				}
				// An empty tag suppresses the sprite, so Damage popups show only the number. Drain
				// swaps its own key for the Energy sprite name.
				tag = "";
			} else if (entry.Key == "Drain") {
				if (val > 0){
					modifierColor = "white";
					modifierExpr = "-";
				} else {
					modifierColor = "cyan";
				}
				tag = "Energy";
			}
			// The direction is already carried by modifierExpr, so only the magnitude is printed.
			val = Mathf.Abs(val);
			if (tag.Length > 0) {
				iconExpr = "<sprite name=\"" + tag + "\">";
			}
            List<string> thisList = new List<string>() {
    				modifierExpr + val.ToString() + iconExpr,
                "PopUp3D",
                modifierColor
            };
            itemUsePopups.Add(thisList);
		}
		if (item.grantsExperience > 0) {
			int expGrant = item.grantsExperience;
			// A value of -1 or below means the experience is flat. Otherwise scaleExp adjusts the
			// grant using the unit's Level and PromotionLevels stats, so both keys must be present
			// in unitData.stats.
			if (item.expScaledAgainstLevel > -1) {
				expGrant = scaleExp(item.grantsExperience, unitData.stats["Level"], unitData.stats["PromotionLevels"], item.expScaledAgainstLevel);
			}
            List<string> thisList = new List<string>() {
    				"+" + expGrant.ToString() + " Exp.",
                "PopUp3D",
                "yellow"
            };
            itemUsePopups.Add(thisList);
		}
		return itemUsePopups;
	}

    /// <summary>
    /// Returns a random ordering of the units and leaves fromSource unchanged. It works on a copy,
    /// repeatedly picks a random remaining entry, moves it to the result and removes it from the
    /// copy. This relies on getRandomInt(0, n) returning an index below n, because the pool shrinks
    /// by one on every pass.
    /// </summary>
    public static List<LoadedCharacter> shuffleUnits(List<LoadedCharacter> fromSource) {
        List<LoadedCharacter> returnList = new List<LoadedCharacter>();
        List<LoadedCharacter> sourceList = new List<LoadedCharacter>();
        for (int i = 0; i < fromSource.Count; i++) {
            sourceList.Add(fromSource[i]);
        }
        int upperLimit = sourceList.Count;
        for (int i = 0; i < upperLimit; i++) {
            int randomIndex = getRandomInt(0, sourceList.Count);
            LoadedCharacter entry = sourceList[randomIndex];
            returnList.Add(entry);
            sourceList.RemoveAt(randomIndex);
        }
        return returnList;
    }

    /// <summary>
    /// charName is read as at least two parts: a first part and a second part that may be empty.
    /// For example, ["Ann", ""] gives "Ann" and ["Ann", "Lee"] gives "Ann Lee". With no name the
    /// class is used, and with neither the result is "None".
    /// </summary>
    public static string joinName(List<string> charName, string charClass = null) {
        string charSub = "None";
        if (charName != null) {
            if (charName[1] == "") {
                charSub = charName[0];
            } else {
                charSub = charName[0] + " " + charName[1];
            }
        } else if (charClass != null) {
            charSub = charClass;
        }
        return charSub;
    }

    /// <summary>
    /// Builds an NPC record straight from the arguments, with no validation or defaults.
    /// </summary>
    public static NPC newNPC(string relation, List<string> name, string nickname, string species, string gender, bool isAlive, string location, string assocFeeling) {
        NPC newNPC = new NPC() {
        	relation = relation,
			name = name,
            nickname = nickname,
			species = species,
			gender = gender,
			isAlive = isAlive,
			location = location,
			assocFeeling = assocFeeling
        };
        return newNPC;
    }

    public static SavedCharacter convertLoadedCharacterToSavedCharacter (LoadedCharacter unitData) {
        //must match order in SavedCharacter class!
        SavedCharacter newChar = new SavedCharacter();
        // Every value is passed by position, and many neighbouring parameters share a type, so an
        // argument out of place may still compile but land in the wrong field.
        newChar.construct(unitData.uniqueID, unitData.scriptID, unitData.creator, unitData.loadID, unitData.category, unitData.is3D, unitData.swayStr, unitData.isGeneric, unitData.isProcGen, unitData.isTrap, unitData.isItemSack, unitData.charName, unitData.raceAndGender, unitData.genes, unitData.charClass, unitData.baseClass, unitData.spriteSet, unitData.defaultSkillAnim, unitData.onDeath, unitData.selfLight, unitData.selfLightAnim, unitData.emitsSmoke, unitData.portrait, unitData.defaultFacialExpression, unitData.unitArmy, unitData.faction, unitData.facing, unitData.coords, unitData.physicalAttributes, unitData.moveSound, unitData.moveType, unitData.defaultMoveType, unitData.inventory, unitData.equipment, unitData.stats, unitData.baseStats, unitData.startingStats, unitData.statusEffects, unitData.spaceEffects, unitData.skills, unitData.grantedSkills, unitData.skillsUsed, unitData.skillTrackers, unitData.focusGain, unitData.passives, unitData.usedItem, unitData.turnEnded, unitData.masteries, unitData.counterAttacks, unitData.statGrowths, unitData.skillProgression, unitData.tags, unitData.triggers, unitData.lifeSkill, unitData.personalityAttributes, unitData.thingsLiked, unitData.dialogueSentences, unitData.bioDetails, unitData.NPCs, unitData.campActivities, unitData.projects, unitData.memories, unitData.statFXImmunities, unitData.familiarity, unitData.friendship, unitData.romance, unitData.nicknames, unitData.dialogueHad, unitData.moods, unitData.nickThresh, unitData.playerRef, unitData.tic, unitData.laugh, unitData.expletive, unitData.voiceSet, unitData.voicePitch);
        return newChar;
    }

    public static Item getItem(string itemName) {
        Logger.Log("running getItem() in Util; itemName = " + itemName);
        // The third argument is a random value from getRandomInt(-1, 2) that is passed through to
        // the generator for each call.
        Item newItem = ItemGen.generateItem(itemName, "", getRandomInt(-1, 2), null);
        // A null itemName marks a failed lookup. Such an item is still returned, but without a new
        // ID, so callers must check itemName.
        if (newItem.itemName != null) {
            Logger.Log("   found " + newItem.itemName + "! assigning item a unique ID");
            newItem.itemID = UniqueID.nextItemID();
        }
        return newItem;
    }

    /// <summary>
    /// Maps known template keys onto a new Item, and unknown keys are ignored. A null dictionary
    /// yields a default Item. Numeric fields use int.Parse, so a non-numeric value for
    /// consumedAfter, maxUses, itemValue, commonality or the expPlus amount throws instead of
    /// defaulting.
    /// </summary>
    public static Item convertTemplateToItem (Dictionary <string, string> dictionaryToConvert) {
        Logger.Log("running convertTemplateToItem() in Util; dictionaryToConvert = " + dictionaryToConvert + "; dictionaryToConvert.ContainsKey( runsScripts ) = " + (dictionaryToConvert != null && dictionaryToConvert.ContainsKey("runsScripts")));
        Item template = new Item();
        if (dictionaryToConvert != null) {
            foreach (KeyValuePair<string, string> entry in dictionaryToConvert) {
                string thisEntryKey = entry.Key.ToString();
                string thisEntryValue = entry.Value.ToString();
                if (thisEntryKey == "name") {
                    // In name and loadID, "~~" is turned back into an apostrophe.
                    template.itemName = thisEntryValue.Replace ("~~", "'");
                } else if (thisEntryKey == "loadID") {
                    template.loadID = thisEntryValue.Replace ("~~", "'");
                } else if (thisEntryKey == "useableWith") {
                    template.useableWith = thisEntryValue;
				} else if (thisEntryKey == "personalItem") {
					// The second argument is the fallback: a personalItem value that can't be read
					// becomes false, and an unreadable sellable value becomes true.
					template.personalItem = stringToBool (thisEntryValue, false);
				} else if (thisEntryKey == "sellable") {
					template.sellable = stringToBool (thisEntryValue, true);
				} else if (thisEntryKey == "consumedAfter") {
                    template.usesRemaining = int.Parse(thisEntryValue);
                } else if (thisEntryKey == "maxUses") {
                    template.maxUses = int.Parse(thisEntryValue);
                } else if (thisEntryKey == "itemValue") {
                    template.value = int.Parse(thisEntryValue);
                } else if (thisEntryKey == "commonality") {
                    template.commonality = int.Parse(thisEntryValue);
                } else if (thisEntryKey == "addsStatus") {
                    template.grantedStatus = thisEntryValue;
                } else if (thisEntryKey == "endsStatus") {
                    template.removedStatus = thisEntryValue;
                } else if (thisEntryKey == "addsTags") {
                    template.grantedTags = thisEntryValue;
                } else if (thisEntryKey == "grantsSkills") {
                    template.grantedSkills = thisEntryValue;
                } else if (thisEntryKey == "runsScripts") {
                    template.runsScripts = thisEntryValue;
				} else if (thisEntryKey == "masteriesReq") {
					template.masteriesReq = thisEntryValue;
                } else if (thisEntryKey == "image") {
                    template.image = thisEntryValue;
                } else if (thisEntryKey == "sound") {
                    template.sound = thisEntryValue;
                } else if (thisEntryKey == "description") {
                    template.description = thisEntryValue;
				} else if (thisEntryKey == "altersEquipment") {
					template.altersEquipment = thisEntryValue;
				} else if (thisEntryKey == "bookContents") {
					// Book pages are stored as one string with '|' between pages.
					template.bookContents = splitString (thisEntryValue, '|');
                } else if (thisEntryKey == "expPlus") {
					// The format is kind, amount and an optional level. "Scaled,50,3" sets 50
					// experience scaled against level 3. "Flat,50" sets 50 and leaves the scaling
					// field untouched, and so does "Scaled,50" with no level. At least two parts
					// are required, or the index throws.
					List<string> expPlusSplit = splitString (thisEntryValue, ',');
                    template.grantsExperience = int.Parse(expPlusSplit[1]);
					if (expPlusSplit[0] == "Scaled" && expPlusSplit.Count > 2) {
						template.expScaledAgainstLevel = int.Parse(expPlusSplit[2]);
					}
                } else if (thisEntryKey == "statPlus") {
					// Several stat modifiers are separated by '/', and each has the form
					// name,value. For example, "Strength,2/Damage,-5" adds Strength 2 and Damage
					// -5. A segment without a comma is skipped, and a value that won't parse is
					// stored as 0.
					List<string> totalStatPluses = splitString(thisEntryValue, '/');
					for (int i = 0; i < totalStatPluses.Count; i++) {
						if (totalStatPluses[i].Contains(",")) {
							List<string> pluses = splitString (totalStatPluses[i].ToString(), ',');
							int modVal = 0;
							int.TryParse (pluses[1], out modVal);
							template.statModifiers.Add (pluses[0].ToString(), modVal);
						}
					}
				}
            }
            // This runs after all keys are read, so the order of consumedAfter and maxUses in the
            // template doesn't matter. maxUses is raised so it is never below usesRemaining; with
            // consumedAfter 3 and maxUses 1, maxUses becomes 3.
            if (template.usesRemaining > template.maxUses) {
                template.maxUses = template.usesRemaining;
            }
        }

        return template;
    }

	/// <summary>
	/// Clones each item with cloneItem, keeping its ID. Items with an empty name are left out, so
	/// the result can be shorter than the input. A null or empty list gives an empty list.
	/// </summary>
	public static List<Item> cloneListOfItems ( List<Item> theList ) {
		List<Item> clonedList = new List<Item>();
		if (theList != null && theList.Count > 0) {
			for (int i = 0; i < theList.Count; i++) {
				if (theList[i].itemName.Length > 0) {
					clonedList.Add( cloneItem( theList[i] ) );
				}
			}
		}
		return clonedList;
	}

    /// <summary>
    /// Builds a new Item by assigning each listed field from the source. Only bookContents goes
    /// through a list-cloning helper, cloneStringList. With giveNewID the copy gets a fresh ID from
    /// UniqueID, so it can exist alongside the original as a separate item; otherwise both share an
    /// ID.
    /// </summary>
    public static Item cloneItem (Item itemToBeCloned, bool giveNewID = false) {
        Item clonedItem = new Item();
        clonedItem.itemID = itemToBeCloned.itemID;
        clonedItem.loadID = itemToBeCloned.loadID;
		clonedItem.itemName = itemToBeCloned.itemName;
		clonedItem.baseMaterial = itemToBeCloned.baseMaterial;
		clonedItem.commonality = itemToBeCloned.commonality;
		clonedItem.value = itemToBeCloned.value;
		clonedItem.canSellOut = itemToBeCloned.canSellOut;
		clonedItem.seenYet = itemToBeCloned.seenYet;
        clonedItem.usesRemaining = itemToBeCloned.usesRemaining;
        clonedItem.maxUses = itemToBeCloned.maxUses;
		clonedItem.grantedSkills = itemToBeCloned.grantedSkills;
		clonedItem.grantedStatus = itemToBeCloned.grantedStatus;
		clonedItem.removedStatus = itemToBeCloned.removedStatus;
		clonedItem.grantedTags = itemToBeCloned.grantedTags;
		clonedItem.runsScripts = itemToBeCloned.runsScripts;
		clonedItem.useableWith = itemToBeCloned.useableWith;
		clonedItem.personalItem = itemToBeCloned.personalItem;
		clonedItem.sellable = itemToBeCloned.sellable;
		clonedItem.image = itemToBeCloned.image;
		clonedItem.sound = itemToBeCloned.sound;
		clonedItem.description = itemToBeCloned.description;
		clonedItem.masteriesReq = itemToBeCloned.masteriesReq;
		clonedItem.statModifiers = itemToBeCloned.statModifiers;
        clonedItem.grantsExperience = itemToBeCloned.grantsExperience;
        clonedItem.expScaledAgainstLevel = itemToBeCloned.expScaledAgainstLevel;
        clonedItem.generatedFrom = itemToBeCloned.generatedFrom;
        clonedItem.altersEquipment = itemToBeCloned.altersEquipment;
        clonedItem.bookContents = cloneStringList(itemToBeCloned.bookContents);
        if (giveNewID) {
            clonedItem.itemID = UniqueID.nextItemID();
        }
		return clonedItem;
    }

    /// <summary>
    /// Returns a new list holding a cloneBattleSpace copy of each space, in the same order. A null
    /// or empty input gives an empty list.
    /// </summary>
    public static List<BattleSpace> cloneListOfSpaces ( List<BattleSpace> theList ) {
        List<BattleSpace> clonedList = new List<BattleSpace>();
        if (theList != null && theList.Count > 0) {
            for (int i = 0; i < theList.Count; i++) {
                clonedList.Add( cloneBattleSpace( theList[i] ) );
            }
        }
        return clonedList;
    }

    /// <summary>
    /// Builds a new BattleSpace by assigning each listed field from the source in one initializer.
    /// </summary>
    public static BattleSpace cloneBattleSpace (BattleSpace spaceToClone) {
        BattleSpace cloned = new BattleSpace() {
			tileset = spaceToClone.tileset,
			tileID = spaceToClone.tileID,
			tileType = spaceToClone.tileType,
			damage = spaceToClone.damage,
			description = spaceToClone.description,
			element = spaceToClone.element,
			elevation = spaceToClone.elevation,
			fillID = spaceToClone.fillID,
			holds = spaceToClone.holds,
			particles = spaceToClone.particles,
			passability = spaceToClone.passability,
			phase = spaceToClone.phase,
			statModifiers = spaceToClone.statModifiers,
			triggers = spaceToClone.triggers
		};
        return cloned;
    }

    /// <summary>
    /// Picks the unit, other than unitData itself, that feels closest to unitData, using what each
    /// candidate feels toward unitData. The score is 7 times friendship plus 11 times romance,
    /// counting each only when positive, plus familiarity when either of those is positive. For
    /// example, friendship 2, romance 1 and familiarity 5 score 14 + 11 + 5 = 30.
    /// </summary>
    public static LoadedCharacter getCharacterClosestToCharacter(List<LoadedCharacter> potentialUnits, LoadedCharacter unitData) {
		LoadedCharacter closest = null;
		int currClosest = 0;
		for (int i = 0; i < potentialUnits.Count; i++) {
			if (potentialUnits[i].uniqueID != unitData.uniqueID){
				int thisCharScore = 0;
				int fam = potentialUnits[i].getFamiliarityValue(unitData.uniqueID);
				int friend = potentialUnits[i].getFriendshipValue(unitData.uniqueID);
				int love = potentialUnits[i].getRomanceValue(unitData.uniqueID);
				if (friend > 0) {
					thisCharScore += (friend * 7);
				}
				if (love > 0) {
					thisCharScore += (love * 11);
				}
				if (love > 0 || friend > 0) {
					thisCharScore += fam;
				}
				// Only a score above the current best replaces it, starting from 0. So a tie keeps
				// the earlier unit, and the result is null when no unit scores above zero.
				if (thisCharScore > currClosest) {
					closest = potentialUnits[i];
					currClosest = thisCharScore;
				}
			}
		}
		return closest;
	}

    /// <summary>
    /// Applies grief to reactingUnit for the death of unitData and returns the same unit. If both
    /// are the same unit, nothing changes. The reaction starts at 1, adds friendship if positive
    /// and twice romance if positive, and is doubled for a Sensitive unit. The morale drop is
    /// therefore always at least 1.
    /// </summary>
    public static LoadedCharacter reactToDeath(LoadedCharacter reactingUnit, LoadedCharacter unitData) {
		if (reactingUnit.uniqueID != unitData.uniqueID){
			int reaction = 1;
			int friend = reactingUnit.getFriendshipValue(unitData.uniqueID);
			int love = reactingUnit.getRomanceValue(unitData.uniqueID);
			if (friend > 0) {
				reaction += friend;
			}
			if (love > 0) {
				reaction += (love*2);
			}
			if (reactingUnit.hasPersonalityAttribute("Sensitive")) {
				reaction *= 2;
			}
			reactingUnit.setMorale("-:" + reaction.ToString());
			// A reaction of exactly 1 only lowers morale. A larger one also records a memory, and
			// the mood attached to it is chosen by size.
			if (reaction > 1) {
				string memory = "friend died";
				// The memory is "lover died" only when romance is above 1; romance of exactly 1
				// still records "friend died".
				if (love > 1) {
					memory = "lover died";
				}
                int thisMemoryNum = reactingUnit.addMemory( memory, currScene, unitData.getName(), unitData.uniqueID, "depressed" );
                // For example, friendship 2 and romance 1 give 1 + 2 + 2 = 5, so Mourning is set
                // for 10 turns at power 99. Friendship 1 alone gives 2, which falls to the
                // DepressedAbout branch below.
                if (reaction > 3) {
                    Logger.Log("  morale drop greater than 3; giving " + reactingUnit.getName() + " a sad memory and the Mourning mood");
					Mood newMood = getMoodData("Mourning", reactingUnit);
					// Each mood is tied to the new memory and the dead unit's ID, linking it to
					// that specific loss.
					newMood.duration = (reaction * 2);
                    newMood.power = 99;
                    newMood.tiedToMemory = thisMemoryNum;
					newMood.tiedToChar = unitData.uniqueID;
					reactingUnit.setMood ( newMood );
                } else {
                    Logger.Log("  morale drop of 2-3; giving " + reactingUnit.getName() + " a sad memory and the DepressedAbout mood");
					Mood newMood = getMoodData("DepressedAbout", reactingUnit);
                    newMood.duration = reaction + getRandomInt(1, 2);
                    newMood.power = reaction * 25; //50-75
                    newMood.tiedToMemory = thisMemoryNum;
					newMood.tiedToChar = unitData.uniqueID;
					reactingUnit.setMood ( newMood );
                }
			}
		}
		return reactingUnit;
	}

	/// <summary>
	/// raceAndGender is read as species, gender and an optional preferred gender. Both units must
	/// differ, share a species and each have a preference that is not "None". A missing preference
	/// counts as "None". Each unit's preference must equal the other's gender or be "All".
	/// </summary>
	public static bool areRomanticallyCompatible(LoadedCharacter unitData, LoadedCharacter unit2Data, bool ignoreGenes) {
		bool romComMatch = false;
		if (unitData.uniqueID != unit2Data.uniqueID && unitData.raceAndGender[0] == unit2Data.raceAndGender[0]) { // not self, and same species
			string char1Prefers = "None";
			string char2Prefers = "None";
			if (unitData.raceAndGender.Count > 2) {
				char1Prefers = unitData.raceAndGender[2];
			}
			if (unit2Data.raceAndGender.Count > 2) {
				char2Prefers = unit2Data.raceAndGender[2];
			}
			Logger.Log("   " + unitData.getName() + " the " + unitData.raceAndGender[1] + " " + unitData.raceAndGender[0] + " has a gender preference of " + char1Prefers);
			Logger.Log("   " + unit2Data.getName() + " the " + unit2Data.raceAndGender[1] + " " + unit2Data.raceAndGender[0] + " has a gender preference of " + char2Prefers);
			if (char1Prefers != "None" && char2Prefers != "None") {
				if (unit2Data.raceAndGender[1] == char1Prefers || char1Prefers == "All") {
					if (unitData.raceAndGender[1] == char2Prefers || char2Prefers == "All") {
						if (ignoreGenes) {
							Logger.Log("   ...and genes are being ignored!");
							romComMatch = true;
						} else if (unitData.genes % 2 != unit2Data.genes % 2) {
							Logger.Log("   ...and there's a genes match!");
							romComMatch = true;
						} else {
							Logger.Log ("   ...but alas, no genes match.");
						}
					}
				}
			}
		}
		return romComMatch;
	}

	/// <summary>
	/// Checks the dialogue entry's relationship thresholds between the active unit, unitData, and
	/// the other unit, unit2Data. Keys with 1 compare unitData's value for unit2Data, and keys with
	/// 2 compare the reverse. Each check runs only while all earlier ones have passed, and a
	/// missing key skips its check. A threshold that won't parse counts as 0.
	/// </summary>
	public static bool areInterpersonalRequirementsMet(LoadedCharacter unitData, LoadedCharacter unit2Data, Dictionary <string, string> narration) {
		bool reqMet = true;
		string msgID = "";
		narration.TryGetValue ("id", out msgID);
		int charNum = 1;
		string charNumStr = null;
		// The "n" key gives the number of characters the line needs, defaulting to 1. A value that
		// won't parse makes charNum 0, which matches neither branch below, so the requirements
		// pass.
		narration.TryGetValue ("n", out charNumStr);
		if (charNumStr != null) {
			int.TryParse(charNumStr, out charNum);
		}
        // A two-character line fails outright when there is no second unit or the second unit is a
        // Player. Only a non-Player partner has its relationship values tested.
        if (charNum == 2) {
            if (unit2Data != null) {
                if (unit2Data.category != "Player") {
                    string minFam1 = null;
                    narration.TryGetValue ("min1Fam", out minFam1); //familiarity the APPLICABLE (active, being generated) character has for the OTHER (inactive) character
                    if (minFam1 != null) {
    					int minFam1Int = 0;
    					int.TryParse (minFam1, out minFam1Int);
                        if (unitData.getFamiliarityValue(unit2Data.uniqueID) < minFam1Int) {
                            reqMet = false;
                        }
                    }
                    //ACTIVE familiarity MAX 1
                    if (reqMet) {
                        string maxFam1 = null;
                        narration.TryGetValue ("max1Fam", out maxFam1);
                        if (maxFam1 != null) {
                            int maxFam1Int = 0;
                            int.TryParse (maxFam1, out maxFam1Int);
                            if (unitData.getFamiliarityValue(unit2Data.uniqueID) > maxFam1Int) {
                                reqMet = false;
                            }
                        }
                    }
                    //INACTIVE familiarity MIN 2
                    if (reqMet) {
                        string minFam2 = null;
                        narration.TryGetValue ("min2Fam", out minFam2);
                        if (minFam2 != null) {
                            int minFam2Int = 0;
                            int.TryParse (minFam2, out minFam2Int);
                            if (unit2Data.getFamiliarityValue(unitData.uniqueID) < minFam2Int) {
                                reqMet = false;
                            }
                        }
                    }
                    //INACTIVE familiarity MAX 2
                    if (reqMet) {
                        string maxFam2 = null;
                        narration.TryGetValue ("max2Fam", out maxFam2);
                        if (maxFam2 != null) {
                            int maxFam2Int = 0;
                            int.TryParse (maxFam2, out maxFam2Int);
                            if (unit2Data.getFamiliarityValue(unitData.uniqueID) > maxFam2Int) {
                                reqMet = false;
                            }
                        }
                    }
                    //ACTIVE friend MIN 1
                    if (reqMet) {
                        string minFriend1 = null;
                        narration.TryGetValue ("min1Friend", out minFriend1);
                        if (minFriend1 != null) {
                            int minFriend1Int = 0;
                            int.TryParse (minFriend1, out minFriend1Int);
                            if (unitData.getFriendshipValue(unit2Data.uniqueID) < minFriend1Int) {
                                reqMet = false;
                            }
                        }
                    }
                    //ACTIVE friend MAX 1
                    if (reqMet) {
                        string maxFriend1 = null;
                        narration.TryGetValue ("max1Friend", out maxFriend1);
                        if (maxFriend1 != null) {
                            int maxFriend1Int = 0;
                            int.TryParse (maxFriend1, out maxFriend1Int);
                            if (unitData.getFriendshipValue(unit2Data.uniqueID) > maxFriend1Int) {
                                reqMet = false;
                            }
                        }
                    }
                    //INACTIVE friend MIN 2
                    if (reqMet) {
                        string minFriend2 = null;
                        narration.TryGetValue ("min2Friend", out minFriend2);
                        if (minFriend2 != null) {
                            int minFriend2Int = 0;
                            int.TryParse (minFriend2, out minFriend2Int);
                            if (unit2Data.getFriendshipValue(unitData.uniqueID) < minFriend2Int) {
                                reqMet = false;
                            }
                        }
                    }
                    //INACTIVE friend MAX 2
                    if (reqMet) {
                        string maxFriend2 = null;
                        narration.TryGetValue ("max2Friend", out maxFriend2);
                        if (maxFriend2 != null) {
                            int maxFriend2Int = 0;
                            int.TryParse (maxFriend2, out maxFriend2Int);
                            if (unit2Data.getFriendshipValue(unitData.uniqueID) > maxFriend2Int) {
                                reqMet = false;
                            }
                        }
                    }
                    //ACTIVE romance MIN 1
                    if (reqMet) {
                        string minRom1 = null;
                        narration.TryGetValue ("min1Rom", out minRom1);
                        if (minRom1 != null) {
                            int minRom1Int = 0;
                            int.TryParse (minRom1, out minRom1Int);
                            if (unitData.getRomanceValue(unit2Data.uniqueID) < minRom1Int) {
                                reqMet = false;
                            }
                        }
                    }
                    //ACTIVE romance MAX 1
                    if (reqMet) {
                        string maxRom1 = null;
                        narration.TryGetValue ("max1Rom", out maxRom1);
                        if (maxRom1 != null) {
                            int maxRom1Int = 0;
                            int.TryParse (maxRom1, out maxRom1Int);
                            if (unitData.getRomanceValue(unit2Data.uniqueID) > maxRom1Int) {
                                reqMet = false;
                            }
                        }
                    }
                    //INACTIVE romance MIN 2
                    if (reqMet) {
                        string minRom2 = null;
                        narration.TryGetValue ("min2Rom", out minRom2);
                        if (minRom2 != null) {
                            int minRom2Int = 0;
                            int.TryParse (minRom2, out minRom2Int);
                            if (unit2Data.getRomanceValue(unitData.uniqueID) < minRom2Int) {
                                reqMet = false;
                            }
                        }
                    }
                    //INACTIVE romance MAX 2
                    if (reqMet) {
                        string maxRom2 = null;
                        narration.TryGetValue ("max2Rom", out maxRom2);
                        if (maxRom2 != null) {
                            int maxRom2Int = 0;
                            int.TryParse (maxRom2, out maxRom2Int);
                            if (unit2Data.getRomanceValue(unitData.uniqueID) > maxRom2Int) {
                                reqMet = false;
                            }
                        }
                    }
                } else {
                    reqMet = false;
                }
            } else {
                reqMet = false;
            }
        } else if (charNum == 1 && unit2Data != null && unit2Data.category != "Player") {
            Logger.Log("areInterpersonalRequirementsMet() detects single-character dialogue, but we need one for two characters here!");
            reqMet = false;
        }
		return reqMet;
	}

	/// <summary>
	/// The requirement is a comma-separated list of allowed values, compared by exact string match.
	/// For example, "Elf,Human" passes "Human" and fails "human". A null requirement always passes.
	/// </summary>
	public static bool isRaceClassOrGenderRequirementMet(string raceClassOrGenderRequirement, string charRaceClassOrGender) {
		bool passed = false;
		if (raceClassOrGenderRequirement != null) {
			List<string> raceClassOrGenders = splitString (raceClassOrGenderRequirement, ',');
			for (int i = 0; i < raceClassOrGenders.Count; i++) {
				if (charRaceClassOrGender == raceClassOrGenders[i]) {
					passed = true;
				}
			}
		} else {
			passed = true;
		}
		return passed;
	}

	/// <summary>
	/// The requirement has the form stat, comparison, number. The named stat is read from
	/// unitData.stats, and the comparison string is handed to compareValues along with the number.
	/// A number that won't parse counts as 0. A null requirement always passes, while one with
	/// fewer than three parts throws.
	/// </summary>
	public static bool isStatRequirementMet(string statRequirement, LoadedCharacter unitData) {
		bool passed = false;
		if (statRequirement != null) {
			List<string> stats = splitString (statRequirement, ',');
			int statVal = 0;
			int.TryParse (stats[2], out statVal);
			passed = compareValues (unitData.stats[stats[0]], stats[1], statVal);
		} else {
			passed = true;
		}
		return passed;
	}

	/// <summary>
	/// Collects the "name" value of each attribute dictionary in order. Null dictionaries and ones
	/// without a name are skipped, and a null list gives an empty list.
	/// </summary>
	public static List<string> listCharAttributeNames(List<Dictionary <string, string>> charAttributes) {
		List<string> charAttrLabels = new List<string>();
		if (charAttributes != null) {
			for (int j = 0; j < charAttributes.Count; j++) {
				if (charAttributes[j] != null) {
					string foundLabel = null;
					charAttributes[j].TryGetValue ("name", out foundLabel);
					if (foundLabel != null) {
						charAttrLabels.Add(foundLabel);
					}
				}
			}
		}
		return charAttrLabels;
	}


	/// <summary>
	/// Returns true if any required entry names an attribute the character has. Each entry may
	/// itself be a comma-separated list, and null entries are skipped. The break only leaves the
	/// innermost loop, so scanning continues, but the result is the same.
	/// </summary>
	public static bool areAnyAttributesListed(List<string> listOfAttributes, List<Dictionary <string, string>> charAttributes) {
		bool match = false;
		List<string> attrLabels = listCharAttributeNames(charAttributes);
		foreach (string requiredAttribute in listOfAttributes) {
			if (requiredAttribute != null) {
				List<string> multipleAttrs = splitString (requiredAttribute, ',');
				foreach (string attr in multipleAttrs) {
					foreach (string attrLabel in attrLabels) {
						if (attr == attrLabel) {
							match = true;
							break;
						}
					}
				}
			}
		}
		return match;
	}

	/// <summary>
	/// Copies every key and value into a new dictionary, so later changes to either side don't
	/// affect the other. Null input gives an empty dictionary.
	/// </summary>
	public static Dictionary <string, int> cloneDictionaryStringInt(Dictionary <string, int> dictionaryToClone) {
		Dictionary <string, int> clonedDictionary = new Dictionary<string, int>();
		if (dictionaryToClone != null) {
			foreach (KeyValuePair<string, int> entry in dictionaryToClone) {
				string key = entry.Key.ToString();
				int val = entry.Value;
				clonedDictionary.Add(key, val);
			}
		}
		return clonedDictionary;
	}

	/// <summary>
	/// Copies every entry into a new dictionary the same way as the string-to-int version. Null
	/// input gives an empty dictionary.
	/// </summary>
	public static Dictionary <string, float> cloneDictionaryStringFloat(Dictionary <string, float> dictionaryToClone) {
		Dictionary <string, float> clonedDictionary = new Dictionary<string, float>();
		if (dictionaryToClone != null) {
			foreach (KeyValuePair<string, float> entry in dictionaryToClone) {
				string key = entry.Key.ToString();
				float val = entry.Value;
				clonedDictionary.Add(key, val);
			}
		}
		return clonedDictionary;
	}

	/// <summary>
	/// Copies every entry into a new dictionary. Calling ToString on each value means a null value
	/// throws. Null input gives an empty dictionary.
	/// </summary>
	public static Dictionary <string, string> cloneDictionaryStringString(Dictionary <string, string> dictionaryToClone) {
		Dictionary <string, string> clonedDictionary = new Dictionary<string, string>();
		if (dictionaryToClone != null) {
			foreach (KeyValuePair<string, string> entry in dictionaryToClone) {
				string key = entry.Key.ToString();
				string val = entry.Value.ToString();
				clonedDictionary.Add(key, val);
			}
		}
		return clonedDictionary;
	}

    /// <summary>
    /// Each list value is copied with cloneIntList, so the lists in the result are separate from
    /// the source's as well as the dictionary itself.
    /// </summary>
    public static Dictionary <int, List <int>> cloneDictionaryIntListInt(Dictionary <int, List <int>> dictionaryToClone) {
        Dictionary <int, List <int>> clonedDictionary = new Dictionary<int, List <int>>();
        if (dictionaryToClone != null) {
            foreach (KeyValuePair<int, List <int>> entry in dictionaryToClone) {
                int key = entry.Key;
				List <int> val = cloneIntList(entry.Value);
                clonedDictionary.Add(key, val);
            }
        }
        return clonedDictionary;
    }

	/**
	toClone is a LIST of DICTIONARIES
	*/
	public static List <Dictionary <string, string>> cloneListDictionaryStringString(List <Dictionary <string, string>> dictionaryListToClone, string onlyWithName) {
		// With onlyWithName null, every dictionary is copied. Otherwise only dictionaries whose
		// "name" entry equals onlyWithName are kept. The original order is kept, and each kept
		// dictionary is a new copy.
		List <Dictionary <string, string>> clonedDictionaryList = new List<Dictionary <string, string>>();
		if (dictionaryListToClone != null) {
			foreach (Dictionary <string, string> item in dictionaryListToClone) {
				bool anyConditionsMet = false;
				if (onlyWithName == null) {
					anyConditionsMet = true;
				}
				Dictionary <string, string> clonedDictionary = new Dictionary<string, string>();
				foreach (KeyValuePair<string, string> entry in item) {
					string key = entry.Key.ToString();
					string val = entry.Value.ToString();
					clonedDictionary.Add(key, val);
					if (onlyWithName != null && key == "name" && val == onlyWithName) {
						anyConditionsMet = true;
					}
				}
				if (anyConditionsMet) {
					clonedDictionaryList.Add(clonedDictionary);
				}
			}
		}
		return clonedDictionaryList;
	}

} //end Util
