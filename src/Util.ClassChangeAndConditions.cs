/*
 * Switches a loaded character to another class, places portrait parts from stored position data,
 * parses comma-separated battle condition strings into Condition objects, and maps tint preset
 * names to RGB triples. The class change runs in a fixed order. First the old class's growth
 * modifiers are undone and the new ones applied. Then base stat modifiers that differ between the
 * two classes are reversed or applied on a copy of the starting stats, and the net difference is
 * pushed into base stats. After that, equipment effects, status effects, skill progression and
 * skills are rebuilt, and dialogue is regenerated for procedurally generated units. The other
 * three methods stand alone and return the object they were given or built.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public static partial class Util
{

	/// <summary>
	/// Changes unitData to newClass in place and returns the same object. A name not in allClasses
	/// only logs an error, and the unit comes back untouched. A move counts as a promotion only
	/// when the old class lists the target in its promotionOptions; any other move, including
	/// moving back down, takes the non-promotion path for level and starting-skill handling.
	/// </summary>
	public static LoadedCharacter adjustUnitDataForNewClass(LoadedCharacter unitData, string newClass)
	{
		if (isStringInList(allClasses, newClass))
		{
			Logger.Log("_____________________________________________________________________");
			Logger.Log("running adjustUnitDataForNewClass() in Util; " + unitData.getName() + " changing to a " + newClass);
			string oldClassName = unitData.charClass;
			_ = unitData.baseClass;
			CharClass oldClass = getCharClass(oldClassName);
			CharClass targetClass = getCharClass(newClass);
			// The species is looked up from the first entry of raceAndGender. It is used only in
			// the species modifier pass further down.
			Species species = getSpecies(unitData.raceAndGender[0]);
			bool isPromotion = false;
			if (isStringInList(oldClass.promotionOptions, targetClass.name))
			{
				isPromotion = true;
			}
			CharGen charGen = new CharGen();
			unitData.charClass = targetClass.name;
			unitData.baseClass = targetClass.baseClassName;
			// Sprites and the portrait body are rebuilt from the target class before any stat
			// work, so they do not depend on the outcome of the stat changes.
			unitData.spriteSet = charGen.generateSpriteSet(targetClass, unitData.raceAndGender);
			unitData.portrait.charClass = targetClass.portraitBody;
			cloneDictionaryStringInt(unitData.statGrowths);
			// Each growth modifier entry is a pair: a stat name and a comma-separated list of
			// operations. The old class's operations are undone from last to first, the mirror of
			// the order they were applied, so each reversal acts on the value its matching
			// operation produced. An operation whose reverse comes back as the same string is
			// skipped, and its effect stays in the growth.
			for (int i = 0; i < oldClass.growthModifiers.Count; i++)
			{
				string growthStat = oldClass.growthModifiers[i][0];
				List<string> oldGrowthOps = splitString(oldClass.growthModifiers[i][1], ',');
				// A stat missing from the growth table starts at 0 so the operations have a value
				// to act on; the same rule is used for every table below.
				if (!unitData.statGrowths.ContainsKey(growthStat))
				{
					unitData.statGrowths.Add(growthStat, 0);
				}
				for (int op = oldGrowthOps.Count - 1; op >= 0; op--)
				{
					string reversedGrowthOp = reverseOperation(oldGrowthOps[op]);
					if (reversedGrowthOp != oldGrowthOps[op])
					{
						unitData.statGrowths[growthStat] = operate(reversedGrowthOp, unitData.statGrowths[growthStat]);
					}
				}
			}
			// The new class's operations run in their listed order on the growths left after the
			// old class's operations were removed.
			for (int j = 0; j < targetClass.growthModifiers.Count; j++)
			{
				string newGrowthStat = targetClass.growthModifiers[j][0];
				List<string> newGrowthOps = splitString(targetClass.growthModifiers[j][1], ',');
				if (!unitData.statGrowths.ContainsKey(newGrowthStat))
				{
					unitData.statGrowths.Add(newGrowthStat, 0);
				}
				for (int k = 0; k < newGrowthOps.Count; k++)
				{
					unitData.statGrowths[newGrowthStat] = operate(newGrowthOps[k], unitData.statGrowths[newGrowthStat]);
				}
			}
			Logger.Log(" checking " + oldClass.baseStatModifiers.Count + " " + oldClassName + " modifier operations against " + targetClass.baseStatModifiers.Count + " " + newClass + " operations");
			// A stat whose modifier string is identical in both classes would be undone and redone
			// to the same value, so each such pair is dropped from both lists first. The old list
			// is walked backward so RemoveAt never skips an entry, and the break stops scanning
			// the new list once its matching index is gone. This changes the baseStatModifiers
			// lists of the CharClass objects that getCharClass returned.
			for (int oldIndex = oldClass.baseStatModifiers.Count - 1; oldIndex >= 0; oldIndex--)
			{
				string modifiedStat = oldClass.baseStatModifiers[oldIndex][0];
				string oldOperations = oldClass.baseStatModifiers[oldIndex][1];
				Logger.Log("  old " + modifiedStat + " modifier operations: " + oldOperations);
				for (int newIndex = 0; newIndex < targetClass.baseStatModifiers.Count; newIndex++)
				{
					if (targetClass.baseStatModifiers[newIndex][0] == modifiedStat)
					{
						Logger.Log("     new " + modifiedStat + " modifier operations: " + targetClass.baseStatModifiers[newIndex][1]);
						if (targetClass.baseStatModifiers[newIndex][1] == oldOperations)
						{
							Logger.Log("  both old " + modifiedStat + " modifier operations and new are " + oldOperations + "; removing each from consideration");
							oldClass.baseStatModifiers.RemoveAt(oldIndex);
							targetClass.baseStatModifiers.RemoveAt(newIndex);
							break;
						}
					}
				}
			}
			Logger.Log("  remaining old class stat modifiers: " + oldClass.baseStatModifiers.Count);
			Logger.Log("  remaining new class stat modifiers: " + targetClass.baseStatModifiers.Count);
			// Lists every stat still named by either class after pruning. A stat may appear twice,
			// which does no harm because the list is only used for membership checks.
			List<string> statsChanging = new List<string>();
			for (int m = 0; m < oldClass.baseStatModifiers.Count; m++)
			{
				statsChanging.Add("" + oldClass.baseStatModifiers[m][0]);
			}
			for (int n = 0; n < targetClass.baseStatModifiers.Count; n++)
			{
				statsChanging.Add("" + targetClass.baseStatModifiers[n][0]);
			}
			Logger.Log("  statsChanging: " + concatenateStringList(statsChanging, ", ", andFlank: false));
			// The work is done on a copy, so unitData.startingStats keeps the old values that the
			// net change below is measured against.
			Dictionary<string, int> startingStats = cloneDictionaryStringInt(unitData.startingStats);
			// Captured before any change so the code can detect a unit that had no counters (limit
			// below 1) gaining some. baseStats must already hold Counter Limit, or this indexer
			// throws.
			int oldCounterLimit = unitData.baseStats["Counter Limit"];
			// Records stats with an old operation that could not be undone. Species modifiers are
			// re-applied only to these stats.
			List<string> irreversibleStats = new List<string>();
			for (int oldMod = 0; oldMod < oldClass.baseStatModifiers.Count; oldMod++)
			{
				string oldStat = oldClass.baseStatModifiers[oldMod][0];
				List<string> oldStatOps = splitString(oldClass.baseStatModifiers[oldMod][1], ',');
				if (!startingStats.ContainsKey(oldStat))
				{
					startingStats.Add(oldStat, 0);
				}
				// The reversal runs from last to first, as for growths. A stat can be added to
				// irreversibleStats more than once, which only matters for membership checks.
				for (int op = oldStatOps.Count - 1; op >= 0; op--)
				{
					string reversedStatOp = reverseOperation(oldStatOps[op]);
					if (reversedStatOp != oldStatOps[op])
					{
						Logger.Log("   removing " + oldClassName + " starting stat modifier for " + oldStat + ", " + oldStatOps[op] + " using operation " + reversedStatOp);
						startingStats[oldStat] = operate(reversedStatOp, startingStats[oldStat]);
						Logger.Log("      starting " + oldStat + " is now " + startingStats[oldStat]);
					}
					else
					{
						irreversibleStats.Add(oldStat);
						Logger.Log("   leaving " + oldClassName + " starting stat modifier for " + oldStat + ", " + oldStatOps[op] + "; operation cannot be reversed.");
					}
				}
			}
			for (int newMod = 0; newMod < targetClass.baseStatModifiers.Count; newMod++)
			{
				string newStat = targetClass.baseStatModifiers[newMod][0];
				List<string> newStatOps = splitString(targetClass.baseStatModifiers[newMod][1], ',');
				if (!startingStats.ContainsKey(newStat))
				{
					startingStats.Add(newStat, 0);
				}
				for (int op = 0; op < newStatOps.Count; op++)
				{
					Logger.Log("   applying " + newClass + " starting stat modifier for " + newStat + ", " + newStatOps[op]);
					startingStats[newStat] = operate(newStatOps[op], startingStats[newStat]);
					Logger.Log("      starting " + newStat + " is now " + startingStats[newStat]);
				}
			}
			// A species lookup whose name is NOT FOUND is skipped. Otherwise a species modifier is
			// applied only when its stat is both still changing and had an old operation that
			// could not be undone.
			if (species.name != "NOT FOUND" && species.baseStatModifiers != null)
			{
				for (int speciesMod = 0; speciesMod < species.baseStatModifiers.Count; speciesMod++)
				{
					string speciesStat = species.baseStatModifiers[speciesMod][0];
					if (isStringInList(statsChanging, speciesStat) && isStringInList(irreversibleStats, speciesStat))
					{
						List<string> speciesOps = splitString(species.baseStatModifiers[speciesMod][1], ',');
						if (!startingStats.ContainsKey(speciesStat))
						{
							startingStats.Add(speciesStat, 0);
						}
						for (int op = 0; op < speciesOps.Count; op++)
						{
							Logger.Log("   applying species stat modifier for " + speciesStat + ", " + speciesOps[op]);
							startingStats[speciesStat] = operate(speciesOps[op], startingStats[speciesStat]);
							Logger.Log("      starting " + speciesStat + " is now " + startingStats[speciesStat]);
						}
					}
				}
			}
			// Only stats in statsChanging move. Each base stat shifts by the difference between
			// its new and old starting value. Example: starting Strength goes from 10 to 13, so
			// change is 3 and base Strength 20 becomes 23.
			List<string> statKeys = startingStats.Keys.ToList();
			for (int keyIndex = 0; keyIndex < statKeys.Count; keyIndex++)
			{
				string stat = statKeys[keyIndex];
				if (!isStringInList(statsChanging, stat))
				{
					continue;
				}
				// A stat with no old starting value counts as 0, so a stat that only the new class
				// modifies moves by its full new starting value.
				int change = startingStats[stat] - (unitData.startingStats.ContainsKey(stat) ? unitData.startingStats[stat] : 0);
				Logger.Log("      - base " + stat + " getting changed by " + change + "...");
				if (!unitData.baseStats.ContainsKey(stat))
				{
					unitData.baseStats.Add(stat, 0);
				}
				unitData.baseStats[stat] += change;
				Logger.Log("         ...base " + stat + " is now " + unitData.baseStats[stat]);
				// Speed changes are mirrored onto Max Steps, which must already exist in
				// baseStats.
				if (stat == "Speed")
				{
					unitData.baseStats["Max Steps"] += change;
				}
				else if (stat == "Counter Limit" && oldCounterLimit < 1 && unitData.baseStats["Counter Limit"] > 0 && unitData.counterAttacks.Count == 0)
				{
					// Counter attacks are granted only when the old limit was below 1, the new one
					// is above 0, and the unit knows no counter attacks yet.
					unitData.gainCounterAttacks();
				}
			}
			// The adjusted copy replaces the starting stats only after every change has been
			// measured against the old values.
			unitData.startingStats = startingStats;
			if (isPromotion)
			{
				// Example: a level 12 unit that promotes drops to Level 1 and gains 12
				// PromotionLevels, in both stats and baseStats. Both dictionaries must already
				// hold Level and PromotionLevels.
				int oldLevel = unitData.stats["Level"];
				unitData.stats["Level"] = 1;
				unitData.baseStats["Level"] = 1;
				unitData.stats["PromotionLevels"] += oldLevel;
				unitData.baseStats["PromotionLevels"] += oldLevel;
			}
			// Equipment effects are reapplied after the stat rewrite, and then each active status
			// effect is reapplied.
			unitData.applyEqEffects(grantSkillsOnly: false);
			if (unitData.statusEffects != null && unitData.statusEffects.Count > 0)
			{
				for (int effect = 0; effect < unitData.statusEffects.Count; effect++)
				{
					// reapplyStatusEffect returns a unit that replaces unitData on each pass. The
					// effect's name, length and power are read from the current unit's list.
					unitData = reapplyStatusEffect(unitData, unitData.statusEffects[effect].name, unitData.statusEffects[effect].length, unitData.statusEffects[effect].power);
				}
			}
			// Skill progression is built in three steps. It is generated from the new class and
			// the current skills, adjusted by attributes and life skill (Starting Skills defaults
			// to 2 when absent), and then culled against the unit.
			unitData.skillProgression = charGen.generateSkillProgression(unitData.raceAndGender, targetClass, unitData.stats, unitData.skills, unitData.masteries, unitData.counterAttacks);
			unitData.skillProgression = charGen.adjustSkillProgression(unitData.skillProgression, unitData.physicalAttributes, unitData.personalityAttributes, unitData.lifeSkill, unitData.stats.ContainsKey("Starting Skills") ? unitData.stats["Starting Skills"] : 2);
			unitData.skillProgression = cullSkillProgression(unitData.skillProgression, unitData);
			// On promotion, extra starting skills earned beyond the old class's count carry over.
			// Example: Starting Skills 4 with an old class count of 3 gives 1 extra, so a target
			// class count of 3 yields 4. Outside a promotion, the stored Starting Skills value is
			// used, or 2 when it is absent.
			int startingSkillCount = 2;
			if (isPromotion)
			{
				int extraSkills = 0;
				if (unitData.stats.ContainsKey("Starting Skills"))
				{
					extraSkills = unitData.stats["Starting Skills"] - oldClass.startingSkillNum;
				}
				startingSkillCount = targetClass.startingSkillNum + extraSkills;
			}
			else if (unitData.stats.ContainsKey("Starting Skills"))
			{
				startingSkillCount = unitData.stats["Starting Skills"];
			}
			// Skills are scheduled up to the current base Level, which is 1 right after a
			// promotion.
			unitData.skillProgression = charGen.learnSkillsAtLevels(startingSkillCount, unitData.baseStats["Level"], unitData.skillProgression, unitData.physicalAttributes, unitData.personalityAttributes, unitData.lifeSkill, targetClass.skillProgressionSpecific);
			Logger.Log(" - - - - - - - - - - ");
			Logger.Log("   new skill progression: " + concatenateSkillProgression(unitData.skillProgression, ", ", includeQuotes: false));
			CharLeveler charLeveler = new CharLeveler();
			// CharLeveler is given the unit's collections and exposes its results as fields. Each
			// result is copied back onto unitData so the unit holds the leveler's output.
			charLeveler.getStartingSkillsAndMasteries(unitData.stats, unitData.baseStats, unitData.statGrowths, unitData.skills, unitData.masteries, unitData.counterAttacks, unitData.tags, unitData.skillProgression, unitData.baseStats["Level"]);
			unitData.stats = charLeveler.stats;
			unitData.baseStats = charLeveler.baseStats;
			unitData.skillProgression = charLeveler.skillProgression;
			unitData.skills = charLeveler.skills;
			unitData.masteries = charLeveler.masteries;
			unitData.counterAttacks = charLeveler.counterAttacks;
			unitData.tags = charLeveler.tags;
			Logger.Log(" - - - - - new skills - - - - - ");
			for (int skillIndex = 0; skillIndex < unitData.skills.Count; skillIndex++)
			{
				Logger.Log("  - skills " + skillIndex + ": " + unitData.skills[skillIndex]);
			}
			Logger.Log(" - - - - - new tags - - - - - ");
			for (int tagIndex = 0; tagIndex < unitData.tags.Count; tagIndex++)
			{
				Logger.Log("  - tag " + tagIndex + ": " + unitData.tags[tagIndex]);
			}
			// Only procedurally generated units get their dialogue rebuilt; any other unit returns
			// here.
			if (!unitData.isProcGen)
			{
				return unitData;
			}
			// TryGetValue sets dialogueType to null when a sentence has no type key, so such
			// sentences are left as they are. A sentence without char1Class is regenerated under
			// its existing id, and one with char1Class is regenerated with an empty id.
			for (int sentence = unitData.dialogueSentences.Count - 1; sentence >= 0; sentence--)
			{
				string dialogueType = "";
				unitData.dialogueSentences[sentence].TryGetValue("type", out dialogueType);
				if (dialogueType != null)
				{
					if (!unitData.dialogueSentences[sentence].ContainsKey("char1Class"))
					{
						unitData.dialogueSentences[sentence] = charGen.regenerateDialogue(unitData.dialogueSentences[sentence]["id"], dialogueType, unitData, skipLogs: true);
					}
					else
					{
						unitData.dialogueSentences[sentence] = charGen.regenerateDialogue("", dialogueType, unitData, skipLogs: true);
					}
				}
			}
		}
		else
		{
			Logger.Log("ERROR: " + newClass + " is not a valid class!");
		}
		return unitData;
	}



	/// <summary>
	/// Copies image, position and scale from the head-element position data found by race, gender
	/// and head elementID onto each portrait part with a matching elementID, and returns the same
	/// portrait. When no data is found, only the error log and the hair fallback below run.
	/// </summary>
	public static PortraitValues assignPositionDataToPortrait(PortraitValues portrait, string charClass, bool varyNoseSize = false)
	{
		Logger.Log("running assignPositionDataToPortrait() in Util; portrait.head.elementID = " + portrait.head.elementID);
		HeadElementPositions headElementPositions = findPortraitDataPos(isUnique: false, portrait.race, portrait.gender, portrait.head.elementID);
		if (headElementPositions != null)
		{
			// For a unique portrait the race is taken from the found data, so the Shadowling nose
			// check below sees that race.
			if (portrait.isUniquePortrait)
			{
				portrait.race = headElementPositions.race;
			}
			foreach (PortraitElement elementsWithPosition in headElementPositions.elementsWithPositions)
			{
				// A Mentalist or Photokineticist gets its own class's forehead band added as a new
				// accessory, copied field by field. For other classes that entry goes through the
				// checks below like any other.
				if ((charClass == "Mentalist" && elementsWithPosition.elementID == "foreheadBandMentalist") || (charClass == "Photokineticist" && elementsWithPosition.elementID == "foreheadBandPhotokineticist"))
				{
					PortraitElement portraitElement = new PortraitElement();
					portraitElement.elementID = elementsWithPosition.elementID;
					portraitElement.image = elementsWithPosition.image;
					portraitElement.elementX = elementsWithPosition.elementX;
					portraitElement.elementY = elementsWithPosition.elementY;
					portraitElement.elementScale = elementsWithPosition.elementScale;
					portraitElement.accessoryType = elementsWithPosition.accessoryType;
					portrait.accessories.Add(portraitElement);
					continue;
				}
				// An entry with an accessoryType only updates accessories already on the portrait
				// that share its elementID. It never adds one and never reaches the face-part
				// checks.
				if (elementsWithPosition.accessoryType != null)
				{
					for (int i = 0; i < portrait.accessories.Count; i++)
					{
						if (elementsWithPosition.elementID == portrait.accessories[i].elementID)
						{
							portrait.accessories[i].elementID = elementsWithPosition.elementID;
							portrait.accessories[i].image = elementsWithPosition.image;
							portrait.accessories[i].elementX = elementsWithPosition.elementX;
							portrait.accessories[i].elementY = elementsWithPosition.elementY;
							portrait.accessories[i].elementScale = elementsWithPosition.elementScale;
							portrait.accessories[i].accessoryType = elementsWithPosition.accessoryType;
						}
					}
					continue;
				}
				// Each entry updates the first face part whose elementID matches. The continue
				// statements keep it from also updating a later part that shares the ID.
				if (elementsWithPosition.elementID == portrait.head.elementID)
				{
					portrait.head.image = elementsWithPosition.image;
					portrait.head.elementX = elementsWithPosition.elementX;
					portrait.head.elementY = elementsWithPosition.elementY;
					portrait.head.elementScale = elementsWithPosition.elementScale;
					continue;
				}
				if (elementsWithPosition.elementID == portrait.hairHornsSpikes.elementID)
				{
					portrait.hairHornsSpikes.image = elementsWithPosition.image;
					portrait.hairHornsSpikes.elementX = elementsWithPosition.elementX;
					portrait.hairHornsSpikes.elementY = elementsWithPosition.elementY;
					portrait.hairHornsSpikes.elementScale = elementsWithPosition.elementScale;
					continue;
				}
				if (elementsWithPosition.elementID == portrait.hairHornsSpikes2.elementID)
				{
					portrait.hairHornsSpikes2.image = elementsWithPosition.image;
					portrait.hairHornsSpikes2.elementX = elementsWithPosition.elementX;
					portrait.hairHornsSpikes2.elementY = elementsWithPosition.elementY;
					portrait.hairHornsSpikes2.elementScale = elementsWithPosition.elementScale;
					continue;
				}
				if (elementsWithPosition.elementID == portrait.eyeL.elementID)
				{
					portrait.eyeL.image = elementsWithPosition.image;
					portrait.eyeL.elementX = elementsWithPosition.elementX;
					portrait.eyeL.elementY = elementsWithPosition.elementY;
					portrait.eyeL.elementScale = elementsWithPosition.elementScale;
					continue;
				}
				if (elementsWithPosition.elementID == portrait.eyeR.elementID)
				{
					portrait.eyeR.image = elementsWithPosition.image;
					portrait.eyeR.elementX = elementsWithPosition.elementX;
					portrait.eyeR.elementY = elementsWithPosition.elementY;
					portrait.eyeR.elementScale = elementsWithPosition.elementScale;
					continue;
				}
				if (elementsWithPosition.elementID == portrait.nose.elementID)
				{
					float noseScale = elementsWithPosition.elementScale;
					float noseY = elementsWithPosition.elementY;
					// When varyNoseSize is on and the race is not Shadowling, scale and Y each
					// shift by a random amount between -0.1 and 0.1. Y then drops by 10 times the
					// amount the scale falls short of 1. Example: scale 0.95 and base Y 2 with an
					// offset of +0.05 gives 2.05 - 0.5 = 1.55.
					if (portrait.race != "Shadowling" && varyNoseSize)
					{
						noseScale = elementsWithPosition.elementScale + UnityEngine.Random.Range(-0.1f, 0.1f);
						noseY = elementsWithPosition.elementY + UnityEngine.Random.Range(-0.1f, 0.1f);
						noseY -= 10f * (1f - noseScale);
					}
					portrait.nose.image = elementsWithPosition.image;
					portrait.nose.elementX = elementsWithPosition.elementX;
					portrait.nose.elementY = noseY;
					portrait.nose.elementScale = noseScale;
				}
				else if (elementsWithPosition.elementID == portrait.mouthSnout.elementID)
				{
					portrait.mouthSnout.image = elementsWithPosition.image;
					portrait.mouthSnout.elementX = elementsWithPosition.elementX;
					portrait.mouthSnout.elementY = elementsWithPosition.elementY;
					portrait.mouthSnout.elementScale = elementsWithPosition.elementScale;
				}
			}
		}
		else
		{
			Logger.Log("ERROR: could not find HeadElementPositions data for portrait.head.elementID " + portrait.head.elementID);
		}
		// After matching, a hair element with no image uses its elementID as the image name.
		// Smokeplume elements always have their image reset to the elementID, even when the
		// position data set another.
		if (portrait.hairHornsSpikes.elementID != null)
		{
			if (portrait.hairHornsSpikes.image == null)
			{
				portrait.hairHornsSpikes.image = portrait.hairHornsSpikes.elementID;
				Logger.Log("     didn't find matching data for hairHornsSpikes; setting portrait.hairHornsSpikes.image to " + portrait.hairHornsSpikes.image);
			}
			else if (portrait.hairHornsSpikes.elementID.Contains("smokeplume"))
			{
				portrait.hairHornsSpikes.image = portrait.hairHornsSpikes.elementID;
				Logger.Log("     ensuring that portrait.hairHornsSpikes.image matches elementID: " + portrait.hairHornsSpikes.image);
			}
		}
		return portrait;
	}



	/// <summary>
	/// Parses a comma-separated string whose first field is the condition name; the remaining
	/// fields depend on that name. An unknown name yields a condition with only its name set. A
	/// null input, or a missing field that the name needs, throws inside the try and is logged.
	/// </summary>
	public static Condition convertStringToCondition(string rawCondition)
	{
		Condition condition = new Condition();
		try
		{
			// Splitting happens on every comma, so no field can contain one. List-style conditions
			// instead read every field after a fixed position.
			string[] parts = rawCondition.Split(new char[1] { ',' });
			condition.name = parts[0];
			if (condition.name == "New Army")
			{
				condition.stringData = new List<string>();
				condition.stringData.Add(parts[1]);
				condition.stringData.Add(parts[2]);
				condition.stringData.Add(parts[3]);
			}
			else if (condition.name == "Go First")
			{
				int.TryParse(parts[1], out condition.forArmy);
			}
			else if (condition.name == "Delay Maneuvers")
			{
				condition.intData = new List<int>();
				int.TryParse(parts[1], out condition.forArmy);
				int delay = 1;
				int.TryParse(parts[2], out delay);
				condition.intData.Add(delay);
			}
			else if (condition.name == "Roster Number")
			{
				condition.intData = new List<int>();
				int.TryParse(parts[1], out condition.forArmy);
				int rosterNumber = 0;
				int.TryParse(parts[2], out rosterNumber);
				condition.intData.Add(rosterNumber);
			}
			else if (condition.name == "Item Use")
			{
				condition.boolData = stringToBool(parts[1]);
			}
			else if (condition.name == "Fog of War")
			{
				condition.boolData = stringToBool(parts[1]);
			}
			else if (condition.name == "Ally Pass-Through")
			{
				condition.boolData = stringToBool(parts[1]);
			}
			else if (condition.name == "Death Rules")
			{
				condition.stringData = new List<string>();
				// Death Rules may come without a second field, in which case stringData stays
				// empty.
				if (parts.Length > 1)
				{
					condition.stringData.Add(parts[1]);
				}
			}
			else if (condition.name == "Exploration Mode")
			{
				condition.boolData = stringToBool(parts[1]);
			}
			else if (condition.name == "Bar Skills")
			{
				condition.stringData = new List<string>();
				if (parts.Length > 1)
				{
					// The skills were written joined with commas, so they are parts[1] and beyond.
					condition.stringData = new List<string>(parts[1..]);
				}
			}
			else if (condition.name == "Use Items")
			{
				condition.boolData = stringToBool(parts[1]);
			}
			else if (condition.name == "Post-Battle Looting")
			{
				condition.boolData = stringToBool(parts[1], defaultToValue: true);
			}
			else if (condition.name == "Attack Bridges")
			{
				int.TryParse(parts[1], out condition.forArmy);
				float bridgeValue = 1f;
				// Parsed with the invariant culture, so '.' is always the decimal separator and
				// thousands separators are accepted.
				float.TryParse(parts[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out bridgeValue);
				condition.floatData.Add(bridgeValue);
			}
			else if (condition.name == "Fatigue")
			{
				condition.floatData = new List<float>();
				int.TryParse(parts[1], out condition.forArmy);
				float fatigue = 0f;
				float.TryParse(parts[2], out fatigue);
				condition.floatData.Add(fatigue);
			}
			else if (condition.name == "Recover")
			{
				condition.floatData = new List<float>();
				int.TryParse(parts[1], out condition.forArmy);
				float firstValue = 0f;
				float secondValue = 0f;
				// Recover stores its two values in field order as floatData[0] and floatData[1].
				float.TryParse(parts[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out firstValue);
				float.TryParse(parts[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out secondValue);
				condition.floatData.Add(firstValue);
				condition.floatData.Add(secondValue);
			}
			else if (condition.name == "Deployment")
			{
				condition.intData = new List<int>();
				int.TryParse(parts[1], out condition.forArmy);
				int deploymentValue = 0;
				int.TryParse(parts[2], out deploymentValue);
				condition.intData.Add(deploymentValue);
				// An optional fourth field is kept as the only entry of stringData.
				if (parts.Length > 3)
				{
					condition.stringData = new List<string>();
					condition.stringData.Add(parts[3]);
				}
			}
			else if (condition.name == "Kill-All Victory")
			{
				int.TryParse(parts[1], out condition.forArmy);
				condition.boolData = stringToBool(parts[2], defaultToValue: true);
			}
			else if (condition.name == "Defeat Army")
			{
				condition.intData = new List<int>();
				int.TryParse(parts[1], out condition.forArmy);
				int defeatValue = 1;
				int.TryParse(parts[2], out defeatValue);
				condition.intData.Add(defeatValue);
			}
			else if (condition.name == "Force Deployment")
			{
				condition.stringData = new List<string>();
				int.TryParse(parts[1], out condition.forArmy);
				// Every field from the third on is kept as a string, so any number of entries may
				// follow the army number; the same pattern is used for Protect Char and Capture
				// Char.
				for (int i = 2; i < parts.Length; i++)
				{
					condition.stringData.Add(parts[i]);
				}
			}
			else if (condition.name == "Protect Char")
			{
				condition.stringData = new List<string>();
				int.TryParse(parts[1], out condition.forArmy);
				for (int j = 2; j < parts.Length; j++)
				{
					condition.stringData.Add(parts[j]);
				}
			}
			else if (condition.name == "Capture Char")
			{
				condition.stringData = new List<string>();
				int.TryParse(parts[1], out condition.forArmy);
				for (int k = 2; k < parts.Length; k++)
				{
					condition.stringData.Add(parts[k]);
				}
			}
			else if (condition.name == "Weather")
			{
				condition.stringData = new List<string>();
				condition.stringData.Add(parts[1]);
			}
			else if (condition.name == "Global Lighting")
			{
				condition.floatData = new List<float>();
				// Six or more fields mean five explicit lighting values. Otherwise the second
				// field names a preset, compared after lowercasing, that expands to five values.
				if (parts.Length > 5)
				{
					float value1 = 0f;
					float value2 = 0f;
					float value3 = 0f;
					float value4 = 0f;
					float value5 = 0f;
					float.TryParse(parts[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value1);
					float.TryParse(parts[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value2);
					float.TryParse(parts[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value3);
					float.TryParse(parts[4], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value4);
					float.TryParse(parts[5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value5);
					condition.floatData.Add(value1);
					condition.floatData.Add(value2);
					condition.floatData.Add(value3);
					condition.floatData.Add(value4);
					condition.floatData.Add(value5);
				}
				else
				{
					Logger.Log("global lighting formatted for preset " + parts[1]);
					string preset = stringToAllLowerCase(parts[1]);
					if (preset == "cave")
					{
						condition.floatData.Add(1f);
						condition.floatData.Add(1f);
						condition.floatData.Add(0.4f);
						condition.floatData.Add(0.6f);
						condition.floatData.Add(0.6f);
					}
					else if (preset == "indoors")
					{
						condition.floatData.Add(1f);
						condition.floatData.Add(1f);
						condition.floatData.Add(1f);
						condition.floatData.Add(1f);
						condition.floatData.Add(1f);
					}
					else if (preset == "daylight")
					{
						condition.floatData.Add(1.8f);
						condition.floatData.Add(1f);
						condition.floatData.Add(1f);
						condition.floatData.Add(0.96f);
						condition.floatData.Add(0.84f);
					}
					else if (preset == "night")
					{
						condition.floatData.Add(1f);
						condition.floatData.Add(1f);
						condition.floatData.Add(0.4f);
						condition.floatData.Add(0.4f);
						condition.floatData.Add(1f);
					}
					else if (preset == "overcast")
					{
						condition.floatData.Add(1.3f);
						condition.floatData.Add(1f);
						condition.floatData.Add(0.75f);
						condition.floatData.Add(0.75f);
						condition.floatData.Add(0.8f);
					}
					else if (preset == "sunset")
					{
						condition.floatData.Add(1.7f);
						condition.floatData.Add(1f);
						condition.floatData.Add(1f);
						condition.floatData.Add(0.6f);
						condition.floatData.Add(0.5f);
					}
					else if (preset == "dawn")
					{
						condition.floatData.Add(1.7f);
						condition.floatData.Add(1f);
						condition.floatData.Add(0.9f);
						condition.floatData.Add(0.7f);
						condition.floatData.Add(0.5f);
					}
					else if (preset == "lava")
					{
						condition.floatData.Add(1.1f);
						condition.floatData.Add(1f);
						condition.floatData.Add(1f);
						condition.floatData.Add(0.7f);
						condition.floatData.Add(0.2f);
					}
					else
					{
						// An unrecognized preset is read as a single intensity. A value that is
						// not positive or does not parse leaves floatData empty.
						float intensity = 0f;
						float.TryParse(parts[1], out intensity);
						if (intensity > 0f)
						{
							condition.floatData.Add(intensity);
						}
					}
				}
			}
			else if (condition.name == "Calendar")
			{
				condition.stringData = new List<string>();
				condition.stringData.Add(parts[1]);
				// An optional third field sets boolData.
				if (parts.Length > 2)
				{
					condition.boolData = stringToBool(parts[2]);
				}
			}
			else if (condition.name == "Defeat Scene")
			{
				condition.stringData = new List<string>();
				int.TryParse(parts[1], out condition.forArmy);
				condition.stringData.Add(parts[2]);
			}
			else if (condition.name == "Set Army Alliance")
			{
				condition.intData = new List<int>();
				// Each field after the name becomes one int, in order; a field that does not parse
				// adds 0.
				for (int l = 1; l < parts.Length; l++)
				{
					int alliance = 0;
					int.TryParse(parts[l], out alliance);
					condition.intData.Add(alliance);
				}
			}
			else if (condition.name == "Set Army Color")
			{
				condition.stringData = new List<string>();
				int.TryParse(parts[1], out condition.forArmy);
				condition.stringData.Add(parts[2]);
			}
			else if (condition.name == "Space Bonus")
			{
				// Space Bonus needs at least five fields: two coordinates, then up to three name
				// and bonus pairs, split across stringData and intData. Example: "Space
				// Bonus,3,4,Armor,2,Evasion,10" gives intData [3,4,2,10] and stringData
				// [Armor,Evasion]. A third pair needs nine fields.
				if (parts.Length > 4)
				{
					condition.intData = new List<int>();
					condition.stringData = new List<string>();
					int firstCoordinate = 0;
					int secondCoordinate = 0;
					int bonus = 0;
					int.TryParse(parts[1], out firstCoordinate);
					int.TryParse(parts[2], out secondCoordinate);
					int.TryParse(parts[4], out bonus);
					condition.intData.Add(firstCoordinate);
					condition.intData.Add(secondCoordinate);
					condition.stringData.Add(parts[3]);
					condition.intData.Add(bonus);
					if (parts.Length > 6)
					{
						condition.stringData.Add(parts[5]);
						int.TryParse(parts[6], out bonus);
						condition.intData.Add(bonus);
					}
					if (parts.Length > 8)
					{
						condition.stringData.Add(parts[7]);
						int.TryParse(parts[8], out bonus);
						condition.intData.Add(bonus);
					}
				}
			}
			else if (condition.name == "Space Damage")
			{
				// The fields are two coordinates, a damage amount and one string. The three ints
				// go to intData and the string to stringData.
				condition.intData = new List<int>();
				condition.stringData = new List<string>();
				int firstCoordinate = 0;
				int secondCoordinate = 0;
				int damage = 0;
				int.TryParse(parts[1], out firstCoordinate);
				int.TryParse(parts[2], out secondCoordinate);
				int.TryParse(parts[3], out damage);
				condition.intData.Add(firstCoordinate);
				condition.intData.Add(secondCoordinate);
				condition.intData.Add(damage);
				condition.stringData.Add(parts[4]);
			}
		}
		catch
		{
			// Reached on any exception in parsing. The condition is still returned with whatever
			// was set before the failure.
			Logger.Log("ERROR: Util.convertStringToCondition() on string " + rawCondition + " failed!");
		}
		return condition;
	}



	/// <summary>
	/// Maps a preset name, matched case-sensitively, to an RGB triple with channels from 0 to 1.
	/// Unknown names, including null, give white {1,1,1}. Each call returns a new list.
	/// </summary>
	public static List<float> getTintFromPresetName(string preset)
	{
		List<float> tint = new List<float> { 1f, 1f, 1f };
		if (preset == "Black")
		{
			tint = new List<float> { 0f, 0f, 0f };
		}
		else if (preset == "Red")
		{
			tint = new List<float> { 1f, 0f, 0f };
		}
		else if (preset == "Green")
		{
			tint = new List<float> { 0f, 1f, 0f };
		}
		else if (preset == "Blue")
		{
			tint = new List<float> { 0f, 0f, 1f };
		}
		else if (preset == "Yellow")
		{
			tint = new List<float> { 1f, 1f, 0f };
		}
		else if (preset == "Purple")
		{
			tint = new List<float> { 1f, 0f, 1f };
		}
		else if (preset == "Dark")
		{
			tint = new List<float> { 0.4f, 0.4f, 0.4f };
		}
		else if (preset == "Night")
		{
			tint = new List<float> { 0.4f, 0.4f, 1f };
		}
		else if (preset == "Fire")
		{
			tint = new List<float> { 1f, 0.8f, 0.2f };
		}
		return tint;
	}
}
