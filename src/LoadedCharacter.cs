/*
 * Keeps the live state of one map unit, a character or a tile object, and answers the game's
 * questions about it: name and stats, remaining health, energy and steps, skills and their ranges,
 * counterattacks, equipment, tags, triggers, status effects, dialogue, relationships and memories.
 * Numbers live in stats, which holds current values built on baseStats. Equip, unequip and
 * applyEqEffects keep stats, grantedSkills and tags in step with the equipment slot map, and they
 * find each item by its ID in inventory. Most skill queries start from getSkills and fetch each
 * skill's data through Util.getSkillData. Apart from grantedSkills and moods, the collection
 * fields start null; convert fills them from a SavedCharacter by parsing its string lists with the
 * private stringListTo* and deserialize helpers.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class LoadedCharacter
{
	//stuff for game functioning:
	public int uniqueID = -1;
	/// <summary>
	/// Overwritten by addTags when it receives an "ID," entry that parses to a non-negative number.
	/// </summary>
	public int scriptID = -1;
	public int creator = -1;
	public int prefTargetID = -1;
	public string particle = "Sparks";
	public string selfLightAnim = "";
	public string moveSound = "";
	public string defaultMoveType = ""; //for Servant transformations only
	//parameters tied to state data / skills:
	public string loadID;
	/// <summary>
	/// isFlying, isFlyOnlyObject and isADoor compare this only against "character", so any other
	/// value is treated as an object.
	/// </summary>
	public string category; //character, monoTile, or layeredTile
	public bool is3D;
	public float swayStr;
	public bool isGeneric;
	public bool isProcGen;
	public bool isTrap;
	public bool isItemSack;
	public int unitArmy;
	public string color;
	public string faction;
	/// <summary>
	/// getName reads index 0 as the first name and index 1 as the second; getNicknamePossibilities
	/// returns everything from index 2 on.
	/// </summary>
	public List<string> charName;
	/// <summary>
	/// getStringStat reads index 0 as "Race", 1 as "Sex" and 2 as "Sexual Preference".
	/// </summary>
	public List<string> raceAndGender;
	public int genes;
	public string charClass;
	public string baseClass;
	public string spriteSet;
	public string defaultSkillAnim; 
	public string onDeath;
	public bool launchingOnDeathAtk;
	public List<float> selfLight;
	public bool emitsSmoke;
	public PortraitValues portrait;
	public string defaultFacialExpression;
	/// <summary>
	/// Also holds door state for non-character objects: isADoor accepts "Closed", "Open" and
	/// "Locked", and addTags switches between them.
	/// </summary>
	public string moveType;
	public string facing;
	/// <summary>
	/// Read as a pair, coords[0] then coords[1], by getStringStat (as "x:y") and by the trigger log
	/// lines.
	/// </summary>
	public List<int> coords;
	/// <summary>
	/// Natural skills. getSkills merges them with grantedSkills, putting granted ones first and
	/// dropping granted names already listed here.
	/// </summary>
	public List<string> skills;
	public int skillsPage;
	/// <summary>
	/// Skills supplied by equipped items: grantSkills adds to it, unequip and learnSkills remove
	/// from it, and applyEqEffects rebuilds it from scratch.
	/// </summary>
	public List<string> grantedSkills = new List<string>();
	public List<Passive> passives;
	public List<string> masteries;
	/// <summary>
	/// Skill names allowed as counterattacks; canCounterAttack only counts those the unit currently
	/// has through getSkills.
	/// </summary>
	public List<string> counterAttacks;
	public Dictionary<string, int> statGrowths;
	public List<SkillProgression> skillProgression;
	public List<UnitTag> tags; //used to track skill & status effect properties.
	public int lastTagID; //used to track tags as they change, for syncing
	public List<string> triggers;
	/// <summary>
	/// Skills already used this turn; the range queries skip any skill listed here, and
	/// doneAttacking fills it with every current skill.
	/// </summary>
	public List<string> skillsUsed;
	public List<SkillTracker> skillTrackers;
	public int focusGain;
	public bool usedItem;
	public bool turnEnded;
	/// <summary>
	/// Each entry is a dictionary whose "name" key is what the attribute checks compare; entries
	/// without "name" are ignored. personalityAttributes has the same shape.
	/// </summary>
	public List<Dictionary<string, string>> physicalAttributes;
	public List<Dictionary<string, string>> personalityAttributes;
	public Dictionary<string, string> lifeSkill;
	/// <summary>
	/// Each line is a dictionary; the code here reads its "type" and "id" keys, and the fallback
	/// lines built in getDialogue also set "txt".
	/// </summary>
	public List<Dictionary<string, string>> dialogueSentences;
	/// <summary>
	/// getLikes treats index 0 as the hobby and every later entry as a miscellaneous like.
	/// </summary>
	public List<Dictionary<string, string>> thingsLiked;
	public Dictionary<string, List<string>> bioDetails;
	public List<NPC> NPCs;
	public List<Item> inventory;
	/// <summary>
	/// Maps slot name to the itemID of the equipped item, with -1 meaning empty; item data is
	/// fetched through getItemByID from inventory.
	/// </summary>
	public Dictionary<string, int> equipment;
	/// <summary>
	/// Current values including equipment bonuses and running counters such as Damage, Drain, Steps
	/// Taken and Counters Used. applyEqEffects resets most of them from baseStats and re-adds item
	/// modifiers.
	/// </summary>
	public Dictionary<string, int> stats;
	public Dictionary<string, int> startingStats;
	public Dictionary<string, int> baseStats;
	public List<StatusEffect> statusEffects;
	public Dictionary<string, int> spaceEffects;
	public List<string> campActivities;
	/// <summary>
	/// Only index 0 of each list is read or written here; it holds the project's progress.
	/// </summary>
	public Dictionary<string, List<int>> projects;
	public List<Memory> memories;
	public List<Mood> moods = new List<Mood>();
	public List<string> statFXImmunities;
	/// <summary>
	/// Keyed by the other unit's uniqueID; friendship, romance, nicknames and dialogueHad are keyed
	/// the same way.
	/// </summary>
	public Dictionary<int, int> familiarity;
	public Dictionary<int, int> friendship;
	public Dictionary<int, int> romance;
	public Dictionary<int, string> nicknames;
	/// <summary>
	/// Each value is the dialogue types already had with that unit, joined by '/' as
	/// addDialogueHadWith appends them.
	/// </summary>
	public Dictionary<int, string> dialogueHad;
	public int nickThresh;
	public string playerRef;
	public List<string> tic;
	public List<string> laugh;
	public List<string> expletive;
	public string voiceSet;
	public float voicePitch;

	/// <summary>
	/// Builds the display name from charName: ["Ana","Reed"] gives "Ana Reed", ["Ana",""] gives
	/// "Ana", ["",""] falls back to charClass, and a null charName gives charClass, or "None" when
	/// that is null too. An empty first name with a non-empty second gives a result starting with a
	/// space, such as " Reed".
	/// </summary>
	public string getName()
	{
		string whichName = "None";
		if (charName != null)
		{
			if (charName[1] == "")
			{
				if (charName[0] == "")
				{
					whichName = charClass;
				}
				else
				{
					whichName = charName[0];
				}
			}
			else
			{
				whichName = charName[0] + " " + charName[1];
			}
		}
		else if (charClass != null)
		{
			whichName = charClass;
		}
		return whichName;
	}

	public List<string> getNicknamePossibilities()
	{
		List<string> nicknamePossibilities = new List<string>();
		// Starts at index 2 because the first two entries are the name parts getName uses; a list
		// of two or fewer entries yields an empty result.
		for (int k=2; k<charName.Count; k++)
		{
			nicknamePossibilities.Add(charName[k]);
		}
		return nicknamePossibilities;
	}

	public string getNickname(int uniqueID)
	{
		string nickname;
		// TryGetValue leaves nickname null when no entry exists for that unit, so callers get null
		// rather than an empty string.
		nicknames.TryGetValue(uniqueID, out nickname);
		return nickname;
	}

	public List<string> getDialogueHadWith(int uniqueID)
	{
		List<string> dialogueHadList = null;
		string dialogueHadStr;
		// Returns null, not an empty list, when nothing has been recorded with that unit;
		// getDialogue passes the result straight into Util.isStringInList.
		dialogueHad.TryGetValue(uniqueID, out dialogueHadStr);
		if (dialogueHadStr != null)
		{
			dialogueHadList = Util.splitString(dialogueHadStr, '/');
		}
		return dialogueHadList;
	}

	public void addDialogueHadWith(int uniqueID, string newDialogueType)
	{
		string dialogueHadStr;
		dialogueHad.TryGetValue(uniqueID, out dialogueHadStr);
		if (dialogueHadStr != null)
		{
			// Types are appended without a duplicate check, so recording "Chat" twice for the same
			// unit stores "Chat/Chat".
			dialogueHadStr = dialogueHadStr + "/" + newDialogueType;
			dialogueHad[uniqueID] = dialogueHadStr;
		}
		else
		{
			dialogueHad.Add(uniqueID, newDialogueType);
		}
	}

	public int getEffectiveArmy()
	{
		int maybeArmy = unitArmy;
		// getStatusEffectPower sums the power of every Enthralled entry, so the effective army is
		// that sum; two Enthralled effects of power 2 each would yield army 4.
		if (hasStatus("Enthralled", -1))
		{
			maybeArmy = getStatusEffectPower("Enthralled");
		}
		return maybeArmy;
	}

	public List<int> getIgnoredArmies()
	{
		List<int> ignoredArmies = new List<int>();
		// Only tags marked forAI count, because aiTagsOnly is true; each tag's intProperty is
		// taken as an army number, and repeats are kept.
		List<UnitTag> armyTags = getTags("IgnoreArmy", "", "", true);
		for (int k=0; k<armyTags.Count; k++)
		{
			ignoredArmies.Add(armyTags[k].intProperty);
		}
		return ignoredArmies;
	}

	public bool isFlying(bool ignoreCategory=false)
	{
		bool flying = false;
		// ignoreCategory lets a non-character with moveType "Flying" count too; otherwise only
		// characters qualify, and isFlyOnlyObject covers the non-character case.
		if ( (category == "character" || ignoreCategory) && moveType == "Flying")
		{
			flying = true;
		}
		return flying;
	}

	public bool isFlyOnlyObject()
	{
		bool flyingObj = false;
		if ( category != "character" && moveType == "Flying")
		{
			flyingObj = true;
		}
		return flyingObj;
	}

	public int setMorale(string operationStr)
	{
		// The same operation is applied separately to stats and baseStats, each clamped to
		// -10..10. Because baseStats changes too, a later applyEqEffects(false), which copies
		// baseStats back into stats, keeps the new morale. Example: Morale 8 with "+:5", the form
		// useItem builds, gives 13, stored as 10.
		if (stats.ContainsKey("Morale") == true)
		{
			int startingMorale = stats["Morale"];
			int newMorale = Util.operate(operationStr, startingMorale);
			Logger.Log("running setMorale() with operationStr " + operationStr + "; startingMorale was " + startingMorale.ToString() + ", and newMorale = " + newMorale.ToString());
			if (newMorale > 10)
			{
				stats["Morale"] = 10;
				Logger.Log("   constraining Morale to " + stats["Morale"].ToString());
			}
			else if (newMorale < -10)
			{
				stats["Morale"] = -10;
				Logger.Log("   constraining Morale to " + stats["Morale"].ToString());
			}
			else
			{
				stats["Morale"] = newMorale;
			}
		}
		if (baseStats.ContainsKey("Morale") == true)
		{
			int startingMorale = baseStats["Morale"];
			int newMorale = Util.operate(operationStr, startingMorale);
			if (newMorale > 10)
			{
				baseStats["Morale"] = 10;
			}
			else if (newMorale < -10)
			{
				baseStats["Morale"] = -10;
			}
			else
			{
				baseStats["Morale"] = newMorale;
			}
		}
		return stats["Morale"];
	}

	public bool setMood(Mood moodData)
	{
		bool foundMood = false;
		// A mood named "NOT FOUND" is rejected and false returned; any other mood is appended,
		// even if one with the same name is already present.
		if (moodData.name != "NOT FOUND")
		{
			moods.Add(moodData);
			foundMood = true;
		}
		return foundMood;
	}

	public Mood getStrongestMood(string ofType = "")
	{
		Mood strongestMood = null;
		int strongestMoodActivation = 0; //for data's purposes, strongest mood = highest activation
		for (int k=0; k<moods.Count; k++)
		{
			if (ofType == "" || moods[k].type == ofType)
			{
				// The comparison is >=, so among equally strong moods the one later in the list
				// wins, and since the threshold starts at 0 a mood with negative power is never
				// returned. With no qualifying mood the result is null.
				if (moods[k].power >= strongestMoodActivation)
				{
					strongestMood = moods[k];
					strongestMoodActivation = moods[k].power;
				}
			}
		}
		return strongestMood;
	}
	
	public List<Mood> decrementMoodsDuration(int byAmt)
	{
		List<Mood> endedMoods = new List<Mood>();
		// Walks backward so RemoveAt does not shift moods not yet visited. Example: a mood with
		// duration 2 decremented by 1 stays at 1; the next decrement brings it to 0, below 1, so
		// it is removed and returned in the ended list.
		for (int k=moods.Count-1; k>=0; k--)
		{
			Logger.Log("   " + getName() + "'s mood " + moods[k].name + " duration decremented by " + byAmt.ToString() + ", from " + moods[k].duration.ToString() + "...");
			moods[k].duration -= byAmt;
			Logger.Log("   ...to " + moods[k].duration.ToString() + ".");
			if (moods[k].duration < 1)
			{
				Logger.Log("   mood is now ending!");
				endedMoods.Add(moods[k]);
				moods.RemoveAt(k);
			}
		}
		return endedMoods;
	}

	public int getLevel()
	{
		int level = 1;
		// Level defaults to 1 when absent and PromotionLevels is added on top: Level 5 with
		// PromotionLevels 10 gives 15, and PromotionLevels 3 without Level gives 4.
		if (stats.ContainsKey("Level"))
		{
			level = stats["Level"];
		}
		if (stats.ContainsKey("PromotionLevels"))
		{
			level = level + stats["PromotionLevels"];
		}
		return level;
	}

	public int getExpToLevel()
	{
		int expToLevel = 0;
		// Experience needed is 100 minus Aptitude: Aptitude 20 gives 80, and a missing Aptitude
		// leaves 0 and gives 100.
		stats.TryGetValue("Aptitude", out expToLevel);
		return (100-expToLevel);
	}

	public string getLevelAndExpString()
	{
		// Formats as "Level (Experience/needed)", such as "4 (35/80)"; stats must hold Level and
		// Experience.
		return stats["Level"].ToString() + " (" + stats["Experience"].ToString() + "/" + getExpToLevel().ToString() + ")";
	}

	public string getStatString(string statName)
	{
		string statStr = "";
		// Health and Damage both show current over max, and Energy and Drain do the same. Names
		// containing "Res." get a percent sign, so 25 becomes "25%"; a name matching nothing gives
		// "".
		if (statName == "Health" || statName == "Damage")
		{
			statStr = getHealthString();
		}
		else if (statName == "Energy" || statName == "Drain")
		{
			statStr = getEnergyString();
		}
		else if (statName == "Experience")
		{
			statStr = stats["Experience"].ToString() + "/" + getExpToLevel().ToString();
		}
		else if (statName.Contains("Res."))
		{
			statStr = stats[statName].ToString() + "%";
		}
		else if (stats.ContainsKey(statName))
		{
			statStr = stats[statName].ToString() ?? "";
		}
		return statStr;
	}

	public int getHealth()
	{
		int maxHealth = 0;
		// Health holds the maximum and Damage the damage taken so far; the difference is floored
		// at 0, so 30 Health with 35 Damage reports 0.
		stats.TryGetValue("Health", out maxHealth);
		int currentDamage = 0;
		stats.TryGetValue("Damage", out currentDamage);
		int currentHealth = maxHealth-currentDamage;
		if (currentHealth < 0)
		{
			currentHealth = 0;
		}
		return currentHealth;
	}

	public string getHealthString()
	{
		return getHealth().ToString() + "/" + stats["Health"].ToString();
	}

	public float getHealthProportion()
	{
		// Float division; when Health is 0, getHealth is also 0 and the result is NaN rather than
		// an exception.
		return (float)getHealth()/(float)stats["Health"];
	}

	public int getEnergy()
	{
		int maxEnergy = 0;
		// Same scheme as getHealth, with Energy as the maximum and Drain as the amount spent,
		// floored at 0.
		stats.TryGetValue("Energy", out maxEnergy);
		int currentDrain = 0;
		stats.TryGetValue("Drain", out currentDrain);
		int currentEnergy = maxEnergy-currentDrain;
		if (currentEnergy < 0)
		{
			currentEnergy = 0;
		}
		return currentEnergy;
	}

	public string getEnergyString()
	{
		return getEnergy().ToString() + "/" + stats["Energy"].ToString();
	}

	public int getSteps()
	{
		int maxSteps = 0;
		int stepsTaken = 0;
		// An Immobilized unit, of any length, skips the lookups, so both values stay 0 and it has
		// no steps. Otherwise Max Steps 5 with Steps Taken 2 leaves 3, and overspending is floored
		// at 0.
		if (hasStatus("Immobilized", -1) == false)
		{
			stats.TryGetValue("Max Steps", out maxSteps);
			stats.TryGetValue("Steps Taken", out stepsTaken);
		}
		int stepsRemaining = maxSteps-stepsTaken;
		if (stepsRemaining < 0)
		{
			stepsRemaining = 0;
		}
		return stepsRemaining;
	}

	/// <summary>
	/// Returns the unused skill with the lowest minRange, optionally only offensive ones. Returns
	/// null if no skill has a minRange below 999.
	/// </summary>
	public Attack getMinRangeSkill(bool offensiveMovesOnly)
	{
		List<string> mySkills = getSkills(false);
		int minRange = 999;
		Attack minRangeSkill = null;
		Attack usedRangeSkill = null;
		for (int k=0; k<mySkills.Count; k++)
		{
			if (usedSkill(mySkills[k]) == false)
			{
				minRangeSkill = Util.getSkillData(mySkills[k]);
				// The strict < keeps the first skill found among equal ranges. In offensive-only
				// mode a closer non-offensive skill is passed over without lowering minRange, so a
				// later offensive skill can still win.
				if (minRangeSkill.minRange < minRange)
				{
					if (offensiveMovesOnly == false)
					{
						minRange = minRangeSkill.minRange;
						usedRangeSkill = minRangeSkill;
					}
					else
					{
						if (minRangeSkill.isOffensiveSkill == true)
						{
							minRange = minRangeSkill.minRange;
							usedRangeSkill = minRangeSkill;
						}
					}
				}
			}
		}
		return usedRangeSkill;
	}

	public Attack getMaxRangeSkill(bool offensiveMovesOnly)
	{
		List<string> mySkills = getSkills(false);
		int maxRange = 0;
		Attack maxRangeSkill = null;
		Attack usedRangeSkill = null;
		for (int k=0; k<mySkills.Count; k++)
		{
			if (usedSkill(mySkills[k]) == false)
			{
				maxRangeSkill = Util.getSkillData(mySkills[k]);
				// Starts from 0 with a strict >, so the first skill reaching the longest range
				// wins and a unit whose unused skills all have maxRange 0 gets null. Example:
				// unused ranges 1, 3, 3 return the first skill with 3.
				if (maxRangeSkill.maxRange > maxRange)
				{
					if (offensiveMovesOnly == false)
					{
						maxRange = maxRangeSkill.maxRange;
						usedRangeSkill = maxRangeSkill;
					}
					else
					{
						if (maxRangeSkill.isOffensiveSkill == true)
						{
							maxRange = maxRangeSkill.maxRange;
							usedRangeSkill = maxRangeSkill;
						}
					}
				}
			}
		}
		return usedRangeSkill;
	}

	public int getMaxSkillRange(bool offensiveMovesOnly)
	{
		// Same scan as getMaxRangeSkill but returns only the number, 0 when no unused skill
		// qualifies.
		List<string> mySkills = getSkills(false);
		int maxRange = 0;
		Attack maxRangeSkill = null;
		for (int k=0; k<mySkills.Count; k++)
		{
			if (usedSkill(mySkills[k]) == false)
			{
				maxRangeSkill = Util.getSkillData(mySkills[k]);
				if (maxRangeSkill.maxRange > maxRange)
				{
					if (offensiveMovesOnly == false)
					{
						maxRange = maxRangeSkill.maxRange;
					}
					else
					{
						if (maxRangeSkill.isOffensiveSkill == true)
						{
							maxRange = maxRangeSkill.maxRange;
						}
					}
				}
			}
		}
		return maxRange;
	}

	public int getMoveAndSkillRange(bool offensiveMovesOnly, bool ignoreBaseThreatRange)
	{
		// Threat range is remaining steps plus a reach. Summed BaseThreatRange tags give the reach
		// when present, otherwise the longest unused skill does. Example: 3 steps, no tags and a
		// best skill range of 2 give 5; tags of 2 and 1 give 6 without looking at skills.
		int stepsRemaining = getSteps();
		int rangeFromSkills = 0;
		bool hasSkills = false;
		if (ignoreBaseThreatRange == false && hasTag("BaseThreatRange", "", ""))
		{
			List<UnitTag> baseTagsFound = getTags("BaseThreatRange", "", "");
			for (int k=0; k<baseTagsFound.Count; k++)
			{
				rangeFromSkills = rangeFromSkills + baseTagsFound[k].intProperty;
			}
		}
		// Set before the skill lookup so a reach taken from tags counts as having skills; it only
		// turns false when there is no tag reach and no unused skill qualifies.
		hasSkills = true;
		if (rangeFromSkills == 0)
		{
			Attack skillForRange = getMaxRangeSkill(offensiveMovesOnly);
			if (skillForRange != null)
			{
				rangeFromSkills = skillForRange.maxRange;
			}
			else
			{
				hasSkills = false;
			}
		}
		// Only when base tags are ignored does a unit with no usable skill total 0; otherwise it
		// still threatens its step range.
		if (hasSkills == false && ignoreBaseThreatRange == true)
		{
			stepsRemaining = 0;
		}
		return (stepsRemaining + rangeFromSkills);
	}

	public int trackSkillUse(string skillName, int targetID)
	{
		// A new tracker always reports 1, since timesUsed is only overwritten when an existing
		// tracker is found. An empty skill name records nothing and also returns 1.
		int timesUsed = 1;
		bool wasTracking = false;
		if (skillName.Length > 0)
		{
			for (int k=0; k<skillTrackers.Count; k++)
			{
				if (skillTrackers[k].skillName == skillName)
				{
					wasTracking = true;
					timesUsed = skillTrackers[k].usedOn(targetID);
					break;
				}
			}
			if (wasTracking == false) //skill not yet tracked, add tracker!
			{
				// Built with null instead of a serialized string, unlike the trackers made by
				// deserializeSkillTrackers.
				SkillTracker newTracker = new SkillTracker(null);
				newTracker.skillName = skillName;
				newTracker.usedOn(targetID);
				skillTrackers.Add(newTracker);
			}
			Logger.Log(getName() + " has now used " + skillName + " " + timesUsed.ToString() + " times on unit " + targetID.ToString());
		}
		return timesUsed;
	}

	public void clearSkillTrackers()
	{
		for (int k=0; k<skillTrackers.Count; k++)
		{
			// Resets only the per-target usage; the trackers and their skill names stay for later
			// uses.
			skillTrackers[k].usedOnWhom = new List<List<int>>();
		}
	}

	public bool canCounterAttack()
	{
		bool foundCounterAttack = false;
		// Requires counters left and at least one current skill named in counterAttacks; a listed
		// skill the unit no longer has, such as one from an unequipped weapon, does not count.
		if (getCounters() > 0)
		{
			List<string> mySkills = getSkills(false);
			for (int k=0; k<mySkills.Count; k++)
			{
				if (Util.isStringInList(counterAttacks, mySkills[k]))
				{
					foundCounterAttack = true;
					break;
				}
			}
		}
		return foundCounterAttack;
	}

	public int getCounters()
	{
		int maxCounters = 0;
		stats.TryGetValue("Counter Limit", out maxCounters);
		int countersUsed = 0;
		stats.TryGetValue("Counters Used", out countersUsed);
		// Not floored: Counter Limit 2 with 3 Counters Used gives -1, which canCounterAttack
		// treats as none left.
		int countersRemaining = maxCounters-countersUsed;
		return countersRemaining;
	}

	public string getCounterString()
	{
		string counterString = "No Counterattack";
		int maxCounters = 0;
		stats.TryGetValue("Counter Limit", out maxCounters);
		// A Counter Limit of 0 or less keeps "No Counterattack". Otherwise the form is "left/max
		// (skills)", such as "1/2 (Slash, Stab)"; when counterAttacks is null or empty the names
		// come from getTempCounterAttacks instead.
		if (maxCounters > 0)
		{
			int countersLeft = getCounters();
			bool stringSet = false;
			if (counterAttacks != null && counterAttacks.Count > 0)
			{
				string concatenatedCounterAttacksList = Util.concatenateStringList(counterAttacks, ", ", true, 0);
				counterString = countersLeft.ToString() + "/" + maxCounters.ToString() + " (" + concatenatedCounterAttacksList + ")";
				stringSet = true;
			}
			if (stringSet == false)
			{
				Logger.Log("   no counterAttacks detected; getting temporary counterattacks!");
				List<string> theTempCounterAttacks = getTempCounterAttacks();
				string tempString = Util.concatenateStringList(theTempCounterAttacks, ", ", true, 0);
				counterString = countersLeft.ToString() + "/" + maxCounters.ToString() + " (" + tempString + ")";
			}
		}
		return counterString;
	}

	public int getReflexes()
	{
		int maxReflexes = 0;
		// Remaining dodges are Reflexes minus Reflexes Used, not floored; Slowed, Immobilized,
		// Stunned or Frozen of any length overrides the count with 0.
		stats.TryGetValue("Reflexes", out maxReflexes);
		int reflexesUsed = 0;
		stats.TryGetValue("Reflexes Used", out reflexesUsed);
		int reflexesRemaining = maxReflexes-reflexesUsed;
		if (hasStatus("Slowed") || hasStatus("Immobilized") || hasStatus("Stunned") || hasStatus("Frozen")) //can't dodge if slowed
		{
			reflexesRemaining = 0;
		}
		return reflexesRemaining;
	}

	public int getStat(string stat)
	{
		// A missing stat reads as 0 rather than throwing.
		int statValue = 0;
		if (stats.ContainsKey(stat))
		{
			statValue = stats[stat];
		}
		return statValue;
	}

	public string getStringStat(string stat)
	{
		string statValue = "";
		// Named fields are checked before stats, so a numeric stat sharing one of these names is
		// never reached. Coords come back as "x:y", Turn Ended goes through Util.boolToString, and
		// a name matching nothing gives "".
		if (stat == "Base Class")
		{
			statValue = baseClass;
		}
		else if (stat == "Category")
		{
			statValue = category;
		}
		else if (stat == "Class")
		{
			statValue = charClass;
		}
		else if (stat == "Coords")
		{
			statValue = coords[0].ToString() + ":" + coords[1].ToString();
		}
		else if (stat == "Default Expression")
		{
			statValue = defaultFacialExpression;
		}
		else if (stat == "Facing")
		{
			statValue = facing;
		}
		else if (stat == "Load ID")
		{
			statValue = loadID;
		}
		else if (stat == "Move Sound")
		{
			statValue = moveSound;
		}
		else if (stat == "Move Type")
		{
			statValue = moveType;
		}
		else if (stat == "Name")
		{
			statValue = getName();
		}
		else if (stat == "Player Ref")
		{
			statValue = playerRef;
		}
		else if (stat == "Race")
		{
			statValue = raceAndGender[0];
		}
		else if (stat == "Sex")
		{
			statValue = raceAndGender[1];
		}
		else if (stat == "Sexual Preference")
		{
			statValue = raceAndGender[2];
		}
		else if (stat == "Sprite Set")
		{
			statValue = spriteSet;
		}
		else if (stat == "Default Move Type")
		{
			statValue = defaultMoveType;
		}
		else if (stat == "Turn Ended")
		{
			statValue = Util.boolToString(turnEnded);
		}
		else if (stats.ContainsKey(stat))
		{
			statValue = stats[stat].ToString();
		}
		return statValue;
	}

	public int getPushability()
	{
		int pushability = -1;
		stats.TryGetValue("Pushable", out pushability);
		return pushability;
	}

	public bool usedSkill(string checkForSkill)
	{
		bool skillUsed = false;
		// Exact, case-sensitive match against skillsUsed.
		for (int k=0; k<skillsUsed.Count; k++)
		{
			if (skillsUsed[k] == checkForSkill)
			{
				skillUsed = true;
				break;
			}
		}
		return skillUsed;
	}

	public bool hasEnoughEnergyToUseAnySkills()
	{
		bool hasEnough = false;
		int currentEnergy = getEnergy();
		// Passes forActionsMenu true, so a swimming unit only has "Swim" checked. The first skill
		// whose cost, as Util.getSkillCost works it out for this unit, fits in current energy
		// settles the answer.
		List<string> mySkills = getSkills(true);
		for (int k=0; k<mySkills.Count; k++)
		{
			if (Util.getSkillCost(mySkills[k], this) <= currentEnergy)
			{
				hasEnough = true;
				break;
			}
		}
		return hasEnough;
	}

	public void doneAttacking()
	{
		List<string> mySkills = getSkills(false);
		// Marking every current skill used makes usedSkill true for each, so afterwards
		// getMaxRangeSkill returns null and getMaxSkillRange returns 0.
		skillsUsed = Util.cloneStringList(mySkills);
	}

	public bool isDoneAttacking() 
	{
		bool doneAttacking = false;
		// turnEnded alone ends attacking; otherwise any used skill whose Util.getSkillAfterAttack
		// value is "Can Move" does.
		if (turnEnded)
		{
			doneAttacking = true;
		}
		else 
		{
			for (int k=0; k<skillsUsed.Count; k++)
			{
				if (Util.getSkillAfterAttack(skillsUsed[k]) == "Can Move")
				{
					doneAttacking = true;
					break;
				}
			}
		}
		return doneAttacking;
	}

	public List<string> getPersonalityAttributeNames()
	{
		List<string> personAttNames = new List<string>();
		for (int k=0; k<personalityAttributes.Count; k++)
		{
			string thisAttributeName = "";
			// TryGetValue sets the name to null when the key is missing, and such entries are
			// skipped.
			personalityAttributes[k].TryGetValue("name", out thisAttributeName);
			if (thisAttributeName != null)
			{
				personAttNames.Add(thisAttributeName);
			}
		}
		return personAttNames;
	}

	public bool hasPersonalityAttribute(string attributeName)
	{
		bool foundAttribute = false;
		for (int k=0; k<personalityAttributes.Count; k++)
		{
			string thisAttributeName = "";
			personalityAttributes[k].TryGetValue("name", out thisAttributeName);
			if (thisAttributeName != null)
			{
				if (thisAttributeName == attributeName)
				{
					foundAttribute = true;
					break;
				}
			}
		}
		return foundAttribute;
	}

	public bool hasPhysicalAttribute(string attributeName)
	{
		bool foundAttribute = false;
		for (int k=0; k<physicalAttributes.Count; k++)
		{
			string thisAttributeName = "";
			physicalAttributes[k].TryGetValue("name", out thisAttributeName);
			if (thisAttributeName != null)
			{
				if (thisAttributeName == attributeName)
				{
					foundAttribute = true;
					break;
				}
			}
		}
		return foundAttribute;
	}

	public bool hasMemory(string memoryType)
	{
		bool foundMemory = false;
		// Both sides are lowered with Util.stringToAllLowerCase, so "Victory" matches a memory
		// typed "victory"; memories with a null type are skipped.
		memoryType = Util.stringToAllLowerCase(memoryType);
		for (int k=0; k<memories.Count; k++)
		{
			if (memories[k].type != null)
			{
				if (Util.stringToAllLowerCase(memories[k].type) == memoryType)
				{
					foundMemory = true;
					break;
				}
			}
		}
		return foundMemory;
	}

	public bool hasLike(string likeName)
	{
		bool foundAttribute = false;
		// Exact, case-sensitive match on each entry's "name"; entries without one are skipped.
		for (int k=0; k<thingsLiked.Count; k++)
		{
			string thisLikeName = "";
			thingsLiked[k].TryGetValue("name", out thisLikeName);
			if (thisLikeName != null)
			{
				if (thisLikeName == likeName)
				{
					foundAttribute = true;
				}
			}
		}
		return foundAttribute;
	}

	public List<string> getLikes(bool excludeHobby, bool excludeMisc)
	{
		List<string> likes = new List<string>();
		for (int k=0; k<thingsLiked.Count; k++)
		{
			// Index 0 is the hobby slot and every later index a miscellaneous like. With three
			// entries, excludeHobby alone returns entries 1 and 2, excludeMisc alone returns entry
			// 0, and both together return nothing.
			if (!(k == 0 && excludeHobby))
			{
				if (!(k > 0 && excludeMisc))
				{
					string thisLikeName = "";
					thingsLiked[k].TryGetValue("name", out thisLikeName);
					if (thisLikeName != null)
					{
						likes.Add(thisLikeName);
					}
				}
			}
		}
		return likes;
	}

	public bool hasLifeSkill(string attributeName)
	{
		bool foundAttribute = false;
		string thereValue;
		// Matches the life skill's "name" first and falls back to its "class"; with no "name" key
		// the result is false even when "class" would match.
		lifeSkill.TryGetValue("name", out thereValue);
		if (thereValue != null)
		{
			if (thereValue == attributeName)
			{
				foundAttribute = true;
			}
			else
			{
				lifeSkill.TryGetValue("class", out thereValue);
				if (thereValue == attributeName)
				{
					foundAttribute = true;
				}
			}
		}
		return foundAttribute;
	}

	public bool hasAttribute(string attributeType, string attributeValue)
	{
		bool foundAttribute = false;
		// An empty type searches personality, physical, life skill, likes and memories in that
		// order, stopping at the first hit; a type name not listed below returns false.
		if (attributeType == "")
		{
			foundAttribute = hasPersonalityAttribute(attributeValue);
			if (foundAttribute == false)
			{
				foundAttribute = hasPhysicalAttribute(attributeValue);
			}
			if (foundAttribute == false)
			{
				foundAttribute = hasLifeSkill(attributeValue);
			}
			if (foundAttribute == false)
			{
				foundAttribute = hasLike(attributeValue);
			}
			if (foundAttribute == false)
			{
				foundAttribute = hasMemory(attributeValue);
			}
		}
		else if (attributeType == "Personality")
		{
			foundAttribute = hasPersonalityAttribute(attributeValue);
		}
		else if (attributeType == "Physical")
		{
			foundAttribute = hasPhysicalAttribute(attributeValue);
		}
		else if (attributeType == "Life Skill")
		{
			foundAttribute = hasLifeSkill(attributeValue);
		}
		else if (attributeType == "Like")
		{
			foundAttribute = hasLike(attributeValue);
		}
		else if (attributeType == "Memory")
		{
			foundAttribute = hasMemory(attributeValue);
		}
		return foundAttribute;
	}

	public List<string> getSkills(bool forActionsMenu, bool excludeGrantedSkills=false)
	{
		List<string> allMySkills = new List<string>();
		// On the actions menu a swimming unit is offered only "Swim"; natural and granted skills
		// are left out entirely.
		if (moveType == "Swimming" && forActionsMenu == true)
		{
			allMySkills.Add("Swim");
		}
		else
		{
			// Granted skills come first and skip names also in the natural list, so a skill in
			// both lists appears once. Example: skills [Slash, ""] with granted [Fire, Slash]
			// gives [Fire, Slash] once the empty name is dropped.
			if (excludeGrantedSkills == false && grantedSkills.Count > 0)
			{
				for (int k=0; k<grantedSkills.Count; k++)
				{
					if (Util.isStringInList(skills, grantedSkills[k]) == false)
					{
						allMySkills.Add(grantedSkills[k]);
					}
				}
			}
			if (skills.Count > 0)
			{
				for (int k=0; k<skills.Count; k++)
				{
					allMySkills.Add(skills[k]);
				}
			}
		}
		// Empty names are removed walking backward so RemoveAt does not skip the next entry.
		for (int k=allMySkills.Count-1; k>=0; k--)
		{
			if (allMySkills[k] == "")
			{
				allMySkills.RemoveAt(k);
			}
		}
		return allMySkills;
	}

	public List<string> getAttackSkills()
	{
		List<string> offensiveSkills = new List<string>();
		List<string> mySkills = getSkills(false);
		// Walks backward, so the result is in reverse getSkills order.
		for (int k=mySkills.Count-1; k>=0; k--)
		{
			bool isAttackSkill = isSkillAnAttackSkill(mySkills[k]);
			if (isAttackSkill)
			{
				offensiveSkills.Add(mySkills[k]);
			}
		}
		return offensiveSkills;
	}

	public bool hasStrengthSkills()
	{
		bool hasStrengthSkills = false;
		List<string> mySkills = getSkills(false);
		for (int k=mySkills.Count-1; k>=0; k--)
		{
			Attack againstSkill;
			againstSkill = Util.getSkillData(mySkills[k]);
			// Skills with element Create or Move are excluded even when they have a strength
			// factor; hasPsySkills applies the same rule to the psy factor.
			if (againstSkill.strengthDmgFactor > 0 && againstSkill.element != "Create" && againstSkill.element != "Move")
			{
				hasStrengthSkills = true;
				break;
			}
		}
		return hasStrengthSkills;
	}

	public bool hasPsySkills()
	{
		bool hasPsySkills = false;
		List<string> mySkills = getSkills(false);
		for (int k=mySkills.Count-1; k>=0; k--)
		{
			Attack againstSkill;
			againstSkill = Util.getSkillData(mySkills[k]);
			if (againstSkill.psyDmgFactor > 0 && againstSkill.element != "Create" && againstSkill.element != "Move")
			{
				hasPsySkills = true;
				break;
			}
		}
		return hasPsySkills;
	}

	public List<string> getHealingSkills()
	{
		List<string> healingSkills = new List<string>();
		List<string> mySkills = getSkills(false);
		for (int k=mySkills.Count-1; k>=0; k--)
		{
			Attack maybeHealingSkill;
			maybeHealingSkill = Util.getSkillData(mySkills[k]);
			// Keeps skills that shield Health at a maxRange above 0 and scale with psy or
			// strength; skills with maxRange 0 are left out.
			if (maybeHealingSkill.element == "Shield" && maybeHealingSkill.affects == "Health" && maybeHealingSkill.maxRange > 0)
			{
				if (maybeHealingSkill.psyDmgFactor > 0)
				{
					healingSkills.Add(maybeHealingSkill.skillName);
				}
				else if (maybeHealingSkill.strengthDmgFactor > 0)
				{
					healingSkills.Add(maybeHealingSkill.skillName);
				}
			}
		}
		return healingSkills;
	}

	public bool isADoor()
	{
		bool isDoor = false;
		if (category != "character")
		{
			if (moveType == "Closed")
			{
				isDoor = true;
			}
			else if (moveType == "Open")
			{
				isDoor = true;
			}
			else if (moveType == "Locked")
			{
				isDoor = true;
			}
		}
		return isDoor;
	}

	public bool isAHealer()
	{
		bool isHealer = false;
		List<string> mySkills = getSkills(false);
		for (int k=mySkills.Count-1; k>=0; k--)
		{
			Attack maybeHealingSkill;
			maybeHealingSkill = Util.getSkillData(mySkills[k]);
			if (maybeHealingSkill.element == "Shield" && maybeHealingSkill.affects == "Health")
			{
				// Unlike getHealingSkills, a reticlePattern longer than three characters also
				// qualifies a range-0 skill, and the unit needs a positive Psy or Strength
				// matching the skill's factor; the psy factor is checked first when both are set.
				if (maybeHealingSkill.maxRange > 0 || maybeHealingSkill.reticlePattern.Length > 3)
				{
					if (maybeHealingSkill.psyDmgFactor > 0)
					{
						if (getStat("Psy") > 0)
						{
							isHealer = true;
							break;
						}
					}
					else if (maybeHealingSkill.strengthDmgFactor > 0)
					{
						if (getStat("Strength") > 0)
						{
							isHealer = true;
							break;
						}
					}
				}
			}
		}
		return isHealer;
	}

	public bool isSkillAnAttackSkill(string skillName, bool ignoreStatusEffects=false)
	{
		bool isAttackSkill = false;
		bool isAtkType = false;
		Attack againstSkill;
		againstSkill = Util.getSkillData(skillName);
		// The verdict depends on this unit's stats: a strength skill only counts if Strength is
		// above 0, so the same skill can be an attack for one unit and not another. The skill must
		// then hit Health without being Shield, Create or Move.
		if (againstSkill.strengthDmgFactor > 0 && stats.ContainsKey("Strength") && stats["Strength"] > 0)
		{
			isAtkType = true;
		}
		if (isAtkType == false)
		{
			if (againstSkill.psyDmgFactor > 0 && stats.ContainsKey("Psy") && stats["Psy"] > 0)
			{
				isAtkType = true;
			}
		}
		if (isAtkType && againstSkill.element != "Shield" && againstSkill.element != "Create" && againstSkill.element != "Move" && againstSkill.affects == "Health") //element === move types are just ways to assign default move types to weapons, not active skills
		{
			isAttackSkill = true;
		}
		// Failing that, a skill that imposes at least one negative status effect and no positive
		// one also counts, unless ignoreStatusEffects is set, as findCounterSkills does.
		if (isAttackSkill == false && ignoreStatusEffects == false && doesSkillImposeNegativeSFX(skillName) == true && doesSkillImposePositiveSFX(skillName) == false)
		{
			isAttackSkill = true;
		}
		return isAttackSkill;
	}

	public bool doesSkillImposeNegativeSFX(string skillName)
	{
		bool imposesNegativeSFX = false;
		Attack againstSkill;
		againstSkill = Util.getSkillData(skillName);
		if (againstSkill.statusEffects.Count > 0)
		{
			for (int k=againstSkill.statusEffects.Count-1; k>=0; k--)
			{
				// The sign of Util.getStatusEffectValue classifies each effect;
				// doesSkillImposePositiveSFX checks the opposite sign, so an effect valued 0
				// counts as neither.
				if (Util.getStatusEffectValue(againstSkill.statusEffects[k].name) < 0)
				{
					imposesNegativeSFX = true;
					break;
				}
			}
		}
		return imposesNegativeSFX;
	}

	public bool doesSkillImposePositiveSFX(string skillName)
	{
		bool imposesPositiveSFX = false;
		Attack againstSkill;
		againstSkill = Util.getSkillData(skillName);
		if (againstSkill.statusEffects.Count > 0)
		{
			for (int k=againstSkill.statusEffects.Count-1; k>=0; k--)
			{
				if (Util.getStatusEffectValue(againstSkill.statusEffects[k].name) > 0)
				{
					imposesPositiveSFX = true;
					break;
				}
			}
		}
		return imposesPositiveSFX;
	}

	public List<string> getTempCounterAttacks()
	{
		List<string> tempCounterSkills = new List<string>();
		// First choice is granted attack skills that come from the item in the Weapon Hand slot;
		// skills granted by other slots are not used.
		if (grantedSkills.Count > 0)
		{
			for (int k=0; k<grantedSkills.Count; k++)
			{
				if (isSkillAnAttackSkill(grantedSkills[k]))
				{
					Item weaponItem = getItemInEquipmentSlot("Weapon Hand");
					if (weaponItem != null && Util.isStringInList(Util.splitString(weaponItem.grantedSkills, '/'), grantedSkills[k]))
					{
						tempCounterSkills.Add(grantedSkills[k]);
					}
				}
			}
		}
		Logger.Log("   among granted skills, tempCounterSkills.Count = " + tempCounterSkills.Count.ToString());
		if (tempCounterSkills.Count == 0) //no equipment-granted offensive skills; let's find the cheapest natural skill
		{
			Dictionary<string, int> offensiveSkills = new Dictionary<string, int>();
			if (skills != null && skills.Count > 0)
			{
				for (int k=skills.Count-1; k>=0; k--)
				{
					if (isSkillAnAttackSkill(skills[k]))
					{
						Attack thisAttack = Util.getSkillData(skills[k]);
						offensiveSkills.Add(skills[k], thisAttack.cost);
					}
				}
			}
			if (offensiveSkills.Count > 0)
			{
				string cheapestSkillName = "";
				int smallestCost = 9999;
				foreach (KeyValuePair<string, int> entry in offensiveSkills)
				{
					// With <= the last cheapest entry in the dictionary's enumeration wins ties.
					// Example: natural attack skills Slash costing 3 and Bash costing 2 yield
					// Bash. A cost above 9999 is never chosen.
					if (entry.Value <= smallestCost)
					{
						cheapestSkillName = entry.Key;
						smallestCost = entry.Value;
					}
				}
				tempCounterSkills.Add(cheapestSkillName);
				Logger.Log("   picked " + cheapestSkillName + " from among natural skills to be tempCounterSkill");
			}
		}
		return tempCounterSkills;
	} //end getTempCounterAttacks()

	public void gainCounterAttacks(int numToGain=1)
	{
		// Passing counterAttacks as the ignore list keeps already-known counters from being picked
		// again; fewer names are added when candidates run out.
		List<string> newCounterSkills = findCounterSkills(counterAttacks, numToGain);
		for (int k=0; k<newCounterSkills.Count; k++)
		{
			counterAttacks.Add(newCounterSkills[k]);
		}
	}

	public List<string> findCounterSkills(List<string> ignoreSkills, int returnNum=1)
	{
		List<string> newCounterSkills = new List<string>();
		Dictionary<string, int> offensiveSkills = new Dictionary<string, int>();
		if (grantedSkills.Count > 0)
		{
			for (int k=0; k<grantedSkills.Count; k++)
			{
				if (isSkillAnAttackSkill(grantedSkills[k]))
				{
					Item weaponItem = getItemInEquipmentSlot("Weapon Hand");
					// The extra isSkillAnAttackSkill(..., true) call drops skills that qualify
					// only by imposing negative status effects, so only damaging skills become
					// counters.
					if (weaponItem != null && Util.isStringInList(Util.splitString(weaponItem.grantedSkills, '/'), grantedSkills[k]) && Util.isStringInList(ignoreSkills, grantedSkills[k]) == false && isSkillAnAttackSkill(grantedSkills[k], true))
					{
						Attack thisAttack = Util.getSkillData(grantedSkills[k]);
						offensiveSkills.Add(thisAttack.skillName, thisAttack.cost);
					}
				}
			}
		}
		if (skills != null && skills.Count > 0)
		{
			for (int k=skills.Count-1; k>=0; k--)
			{
				if (Util.isStringInList(ignoreSkills, skills[k]) == false && isSkillAnAttackSkill(skills[k], true))
				{
					Attack thisAttack = Util.getSkillData(skills[k]);
					offensiveSkills.Add(thisAttack.skillName, thisAttack.cost);
				}
			}
		}
		int counter = 0;
		// Picks the cheapest remaining candidate, removes it and repeats, up to returnNum times.
		// Example: costs 2, 3 and 5 with returnNum 2 give the cost-2 and cost-3 skills; with one
		// candidate only one name comes back.
		while (counter < returnNum)
		{
			if (offensiveSkills.Count > 0)
			{
				string cheapestSkillName = "";
				int smallestCost = 9999;
				foreach (KeyValuePair<string, int> entry in offensiveSkills)
				{
					if (entry.Value <= smallestCost)
					{
						cheapestSkillName = entry.Key;
						smallestCost = entry.Value;
					}
				}
				newCounterSkills.Add(cheapestSkillName);
				offensiveSkills.Remove(cheapestSkillName);
				counter++;
				Logger.Log("   picked " + cheapestSkillName + " from among natural skills to be a new counterattack skill");
			}
			else
			{
				break;
			}
		}
		return newCounterSkills;
	} //ends findCounterSkills()

	public bool meetsDependencyReq(string forSkill)
	{
		bool meetsReq = false;
		Attack relevantSkill = Util.getSkillData(forSkill);
		// A null or empty dependsUpon means no prerequisite; otherwise the prerequisite must be
		// among this unit's current skills, natural or granted.
		if (relevantSkill.dependsUpon == null)
		{
			meetsReq = true;
		}
		else
		{
			if (relevantSkill.dependsUpon == "")
			{
				meetsReq = true;
			}
			else
			{
				List<string> mySkills = getSkills(false);
				for (int k=0; k<mySkills.Count; k++)
				{
					if (mySkills[k] == relevantSkill.dependsUpon)
					{
						meetsReq = true;
						break;
					}
				}
			}
		}
		return meetsReq;
	}

	public string teachSkill(LoadedCharacter unitData)
	{
		// This unit teaches and unitData learns. Candidates are the teacher's natural skills whose
		// dependsUpon is empty or a mastery the learner has, whose psy factor is backed by a
		// positive learner Psy, that the learner lacks (checked with forActionsMenu true), and
		// that pass the race and class checks. The cheapest candidate wins; with none, a stat
		// proficiency is offered instead.
		string skillToTeach = null;
		List<SortableListEntry> myNaturalSkills = new List<SortableListEntry>();
		foreach (string naturalSkill in skills)
		{
			Attack thisSkill = Util.getSkillData(naturalSkill);
			bool raceReqMet = false;
			// A skill is ruled out when it names a raceReq different from the learner's race; the
			// class check does the same with baseClass. A skill with no requirement passes both.
			if (thisSkill.raceReq.Length > 0 && thisSkill.raceReq != unitData.raceAndGender[0])
			{
				raceReqMet = true;
			}
			bool classReqMet = false;
			if (thisSkill.classReq.Length > 0 && thisSkill.classReq != unitData.baseClass)
			{
				classReqMet = true;
			}
			bool dependencyMet = false;
			if (thisSkill.dependsUpon == null)
			{
				dependencyMet = true;
			}
			else
			{
				if (thisSkill.dependsUpon == "")
				{
					dependencyMet = true;
				}
				else
				{
					if (unitData.hasMastery(thisSkill.dependsUpon))
					{
						dependencyMet = true;
					}
				}
			}
			bool requiredDamageTypeNatural = false;
			if (thisSkill.psyDmgFactor > 0)
			{
				if (unitData.stats["Psy"] > 0)
				{
					requiredDamageTypeNatural = true;
				}
			}
			else
			{
				requiredDamageTypeNatural = true;
			}
			if (dependencyMet && requiredDamageTypeNatural && raceReqMet == false && classReqMet == false && !unitData.hasSkill(naturalSkill, true))
			{
				SortableListEntry newContainer = new SortableListEntry();
				newContainer.str = naturalSkill;
				newContainer.val = thisSkill.cost;
				myNaturalSkills.Add(newContainer);
			}
		}
		if (myNaturalSkills.Count > 0)
		{
			// OrderBy is a stable sort, so among equal costs the skill listed first in skills is
			// taught.
			myNaturalSkills = myNaturalSkills.OrderBy(entry => entry.val).ToList();
			skillToTeach = myNaturalSkills[0].str;
		}
		else
		{
			List<string> baseStatsList = new List<string>();
			baseStatsList.Add("Health");
			baseStatsList.Add("Energy");
			baseStatsList.Add("Strength");
			baseStatsList.Add("Psy");
			baseStatsList.Add("Accuracy");
			baseStatsList.Add("Dodge");
			baseStatsList.Add("Reflexes");
			baseStatsList.Add("Counter Limit");
			List<string> statsSuperiorList = new List<string>();
			for (int k=0; k < baseStatsList.Count; k++)
			{
				string thisStat = baseStatsList[k];
				// Offers "<stat> Proficiency" for each listed base stat where the teacher's
				// baseStats exceed the learner's; all eight must exist in both baseStats
				// dictionaries. With no such stat, Health and Energy Proficiency are the options,
				// and Util.pickFromAmongStrings picks one.
				if (baseStats[thisStat] > unitData.baseStats[thisStat])
				{
					statsSuperiorList.Add(thisStat + " Proficiency");
				}
			}
			if (statsSuperiorList.Count == 0) //fallbacks
			{
				statsSuperiorList.Add("Health Proficiency");
				statsSuperiorList.Add("Energy Proficiency");
			}
			skillToTeach = Util.pickFromAmongStrings(statsSuperiorList);
		}
		return skillToTeach;
	}

	public List<Item> getEquipmentGranting(string skillName)
	{
		List<Item> itemsGranting = new List<Item>();
		if (skillName != null)
		{
			// Each slot holding an itemID is checked, and an item that lists the skill among its
			// '/'-separated grants is added once for that slot.
			foreach (KeyValuePair<string, int> entry in equipment)
			{
				if (entry.Value > -1)
				{
					Item maybeItem = getItemByID(entry.Value);
					if (maybeItem != null && maybeItem.grantedSkills != null && maybeItem.grantedSkills.Length > 0)
					{
						List<string> grantedSkillsList = Util.splitString(maybeItem.grantedSkills, '/');
						for (int k=0; k<grantedSkillsList.Count; k++)
						{
							if (grantedSkillsList[k] == skillName)
							{
								itemsGranting.Add(maybeItem);
								break;
							}
						}
					}
				}
			}
		}
		return itemsGranting;
	}

	public void applyEqEffects(bool grantSkillsOnly)
	{
		Logger.Log("running applyEqEffects() in LoadedCharacter " + getName());
		if (grantSkillsOnly == false)
		{
			// Resets each stat that also exists in baseStats, except Experience, Damage and Drain,
			// whose running values survive. Because of this reset, the item modifiers added below
			// are counted once rather than stacked on earlier calls.
			List<string> inStatsDictionaryNames = new List<string>(stats.Keys);
			for (int k=0; k<inStatsDictionaryNames.Count; k++)
			{
				if (inStatsDictionaryNames[k] != "Experience" && inStatsDictionaryNames[k] != "Damage" && inStatsDictionaryNames[k] != "Drain" && baseStats.ContainsKey(inStatsDictionaryNames[k]) == true)
				{
					int startVal = baseStats[inStatsDictionaryNames[k]];
					stats[inStatsDictionaryNames[k]] = startVal;
				}
			}
		}
		// grantedSkills is always rebuilt from equipped items, so skills granted any other way are
		// dropped. With grantSkillsOnly true, stats and tags are left as they are.
		grantedSkills = new List<string>();
		foreach (KeyValuePair<string, int> entry in equipment)
		{
			if (entry.Value > -1)
			{
				Logger.Log("  detected item " + entry.Value.ToString() + " equipped in " + entry.Key + " slot");
				Item thisItem = getItemByID(entry.Value);
				if (thisItem != null)
				{
					Logger.Log("  item " + thisItem.itemID.ToString() + " is a(n) " + thisItem.itemName + "...");
					if (thisItem.grantedSkills != null && thisItem.grantedSkills.Length > 0)
					{
						Logger.Log("  ...and grants " + thisItem.grantedSkills);
						grantSkills(thisItem.grantedSkills);
					}
					if (grantSkillsOnly == false)
					{
						if (thisItem.grantedTags != null && thisItem.grantedTags.Length > 0)
						{
							Logger.Log("  ...and grants " + thisItem.grantedTags);
							// Clearing the item's earlier tags first stops each call from adding a
							// second copy of them.
							removeTagsFromSource(thisItem.itemID);
							grantTags(thisItem.grantedTags, thisItem.itemID);
						}
						foreach (KeyValuePair<string, int> modEntry in thisItem.statModifiers)
						{
							string thisStat = modEntry.Key.ToString();
							int modValue = modEntry.Value;
							if (modValue != 0)
							{
								Logger.Log("  ...and adds " + modValue.ToString() + " to " + thisStat);
								stats[thisStat] = stats[thisStat] + modValue;
								// Speed also moves Max Steps by the same amount, so an item with
								// Speed +1 raises both by 1; equip, unequip and useItem keep the
								// same pairing.
								if (thisStat == "Speed")
								{
									stats["Max Steps"] = stats["Max Steps"] + modValue;
								}
							}
						}
					}
				}
			}
		}
	}

	public void learnCampActivities(string newActivities)
	{
		// Input is '/'-separated; activities already known are skipped.
		List<string> newActivitiesList = Util.splitString(newActivities, '/');
		for (int k=0; k<newActivitiesList.Count; k++)
		{
			if (!Util.isStringInList(campActivities, newActivitiesList[k]))
			{
				campActivities.Add(newActivitiesList[k]);
				Logger.Log("  " + getName() + " learned " + newActivitiesList[k] + " camp activity!");
			}
		}
	}

	public void learnMasteries(string newMasteries)
	{
		List<string> newMasteriesList = Util.splitString(newMasteries, '/');
		for (int k=0; k<newMasteriesList.Count; k++)
		{
			// hasMastery splits on '/', but each piece here is already a single name, so this is
			// an exact lookup.
			if (!hasMastery(newMasteriesList[k]))
			{
				masteries.Add(newMasteriesList[k]);
				Logger.Log("  " + getName() + " learned " + newMasteriesList[k] + " mastery!");
			}
		}
	}

	public void learnSkills(string newSkills)
	{
		bool alreadyHasSkill = false;
		List<string> newSkillsList = Util.splitString(newSkills, '/');
		for (int k=0; k<newSkillsList.Count; k++)
		{
			alreadyHasSkill = false;
			foreach (string hasSkill in skills)
			{
				if (newSkillsList[k] == hasSkill)
				{
					alreadyHasSkill = true;
					break;
				}
			}
			if (alreadyHasSkill == false)
			{
				skills.Add(newSkillsList[k]);
				Logger.Log("  " + getName() + " learned " + newSkillsList[k] + " as a natural skill!");
				// Once a skill becomes natural, any equipment-granted copy is dropped from
				// grantedSkills.
				for (int x=grantedSkills.Count-1; x>=0; x--)
				{
					if (grantedSkills[x] == newSkillsList[k])
					{
						Logger.Log("  removing duplicate " + grantedSkills[x] + " from grantedSkills");
						grantedSkills.RemoveAt(x);
					}
				}
			}
		}
	}

	public void grantSkills(string newSkills)
	{
		bool alreadyHasSkill = false;
		List<string> newSkillsList = Util.splitString(newSkills, '/');
		// A name already granted or already natural is logged and skipped.
		foreach (string newSkill in newSkillsList)
		{
			alreadyHasSkill = false;
			foreach (string hasSkill in grantedSkills)
			{
				if (newSkill == hasSkill)
				{
					alreadyHasSkill = true;
					break;
				}
			}
			foreach (string hasSkill in skills)
			{
				if (newSkill == hasSkill)
				{
					alreadyHasSkill = true;
					break;
				}
			}
			if (alreadyHasSkill == false)
			{
				grantedSkills.Add(newSkill);
				Logger.Log("  granted " + getName() + " " + newSkill + "!");
			}
			else
			{
				Logger.Log("  but " + getName() + " already has " + newSkill + "!"); 
			}
		}
	}

	void grantTags(string newTags, int itemID)
	{
		if (tags == null)
		{
			tags = new List<UnitTag>();
		}
		List<string> newTagsList = Util.splitString(newTags, '/');
		foreach (string newTag in newTagsList)
		{
			Logger.Log("  granting tag " + newTag + " (out of " + newTagsList.Count.ToString() + " total tags being granted)!");
			// lastTagID is incremented before use, so tag IDs keep rising across grantTags,
			// addTags and stringListToUnitTags. The itemID is stored as the tag's source so
			// removal by source can find it.
			lastTagID++;
			tags.Add(new UnitTag(newTag, itemID, lastTagID));
		}
	}

	public void removeItem(int itemID)
	{
		Logger.Log("running removeItem() in LoadedCharacter " + getName() + "; itemID = " + itemID.ToString());
		// Unequipping first matters: unequip finds the item through inventory, so after removal it
		// could no longer revert the item's stats, skills and tags. Only the first inventory entry
		// with that ID, searching from the end, is removed.
		if (isEquipped(itemID))
		{
			unequip(itemID);
		}
		for (int k=inventory.Count-1; k>=0; k--)
		{
			if (inventory[k].itemID == itemID)
			{
				Logger.Log("   found itemID on " + inventory[k].itemName + "; removing from inventory");
				inventory.RemoveAt(k);
				break;
			}
		}
	}

	public void removeItemByName(string itemName)
	{
		// Substring match, searching from the end: removing "Potion" would also hit "Large
		// Potion". At most one item is removed.
		for (int k=inventory.Count-1; k>=0; k--)
		{
			if (inventory[k].itemName.Contains(itemName))
			{
				if (isEquipped(inventory[k].itemID))
				{
					unequip(inventory[k].itemID);
				}
				inventory.RemoveAt(k);
				break;
			}
		}
	}

	public void useItem(int itemID, bool explorationModeOn=false)
	{
		Item itemData = getItemByID(itemID);
		Logger.Log("running useItem() on " + itemData.itemName + " in LoadedCharacter " + getName());
		// Modifiers are added to stats directly, with no unequip to subtract them; a later
		// applyEqEffects(false) resets every stat that has a baseStats entry, apart from
		// Experience, Damage and Drain, which drops such gains. Morale goes through setMorale and
		// its clamp.
		foreach (KeyValuePair<string, int> modEntry in itemData.statModifiers)
		{
			string thisStat = modEntry.Key.ToString();
			int modValue = modEntry.Value;
			Logger.Log("  ...adds " + modValue.ToString() + " to " + thisStat);
			if (thisStat == "Morale")
			{
				setMorale("+:" + modValue.ToString());
			}
			else
			{
				stats[thisStat] = stats[thisStat] + modValue;
			}
			if (thisStat == "Damage")
			{
				// Damage and Drain are floored at 0, so healing past full is absorbed: Damage 5
				// with a modifier of -8 ends at 0.
				if (stats["Damage"] < 0)
				{
					stats["Damage"] = 0;
				}
			}
			else if (thisStat == "Drain")
			{
				if (stats["Drain"] < 0)
				{
					stats["Drain"] = 0;
				}
			}
			else if (thisStat == "Speed")
			{
				stats["Max Steps"] = stats["Max Steps"] + modValue;
			}
		}
		if (itemData.grantedTags != null && itemData.grantedTags.Length > 0)
		{
			Logger.Log("  ...and grants " + itemData.grantedTags);
			grantTags(itemData.grantedTags, itemData.itemID);
		}
		if (itemData.altersEquipment != null && itemData.altersEquipment.Length > 0)
		{
			Logger.Log("  ...and alters equipment: " + itemData.altersEquipment);
			List<string> altrParams = Util.splitString(itemData.altersEquipment, '/');
			// altersEquipment reads as "slot/attribute/operation"; fewer than three parts only
			// logs an error.
			if (altrParams.Count > 2)
			{
				alterEquipment(altrParams[0], altrParams[1], altrParams[2]);
			}
			else
			{
				Logger.Log("ERROR: only " + altrParams.Count.ToString() + " parameters found for alteration. Need 3!");
			}
		}
		// A last use removes the item, higher counts tick down, and 0 or less is left alone, so
		// such an item is never used up here.
		if (itemData.usesRemaining > 0)
		{
			if (itemData.usesRemaining == 1)
			{
				removeItem(itemID);
			}
			else
			{
				itemData.usesRemaining--;
			}
		}
		// Marks the turn's item use only outside exploration mode.
		if (!explorationModeOn) 
		{
			usedItem = true;
		}
	}

	public void alterEquipment(string eqSlot, string attributeName, string operation)
	{
		Item thisEqItem = getItemInEquipmentSlot(eqSlot);
		if (thisEqItem != null)
		{
			// applyEqEffects(false) runs even when the slot is empty, rebuilding stats, granted
			// skills and tags from all equipment so the altered item takes effect.
			thisEqItem.alter(attributeName, operation);
		}
		applyEqEffects(false);
	}

	public bool isEquipped(int itemID)
	{
		bool isEquipped = false;
		// True if any slot holds that itemID.
		foreach (KeyValuePair<string, int> entry in equipment)
		{
			if (entry.Value == itemID)
			{
				isEquipped = true;
				break;
			}
		}
		return isEquipped;
	}

	/// <summary>
	/// Empty slots (-1) are skipped, since getItemByID returns null for them.
	/// </summary>
	public bool isNamedItemEquipped(string itemName)
	{
		bool isEquipped = false;
		foreach (KeyValuePair<string, int> entry in equipment)
		{
			if (getItemByID(entry.Value) != null && getItemByID(entry.Value).itemName == itemName)
			{
				isEquipped = true;
				break;
			}
		}
		return isEquipped;
	}

	public int inEquipmentSlot(string slotName)
	{
		int equippedItem = -1;
		foreach (KeyValuePair<string, int> entry in equipment)
		{
			// Returns -1 both for an unknown slot and for an empty one.
			if (entry.Key == slotName)
			{
				equippedItem = entry.Value;
				break;
			}
		}
		return equippedItem;
	}

	public Item getItemInEquipmentSlot(string slotName)
	{
		Item equippedItem = null;
		foreach (KeyValuePair<string, int> entry in equipment)
		{
			if (entry.Key == slotName)
			{
				equippedItem = getItemByID(entry.Value);
				break;
			}
		}
		return equippedItem;
	}

	public bool canEquipItem(Item item, bool ignoreMasteries=false, bool treatConsumablesAsEquippable=false)
	{
		bool canEquip = false;
		// "Not Found", "None" and "Quest" items are never equippable; "Consumable" and "Key" items
		// only when treatConsumablesAsEquippable is set. Items passing this still need their
		// mastery requirement unless ignoreMasteries is set.
		if (item.useableWith != "Not Found" && (item.useableWith != "Consumable" || treatConsumablesAsEquippable == true) && (item.useableWith != "Key" || treatConsumablesAsEquippable == true) && (item.useableWith != "None" && item.useableWith != "Quest"))
		{
			if (ignoreMasteries)
			{
				canEquip = true;
			}
			else
			{
				canEquip = canUseItem(item);
			}
		}
		return canEquip;
	}

	public bool canUseItem(Item item)
	{
		bool canUse = false;
		// A null or empty masteriesReq lets anyone use the item; otherwise hasMastery accepts any
		// one of its '/'-separated names, so "Sword/Axe" is usable with only Axe.
		if (item.masteriesReq == null)
		{
			canUse = true;
		}
		else
		{
			if (item.masteriesReq == "")
			{
				canUse = true;
			}
			else
			{
				if (hasMastery(item.masteriesReq))
				{
					canUse = true;
				}
			}
		}
		return canUse;
	}

	public bool wantsItem(Item item, bool ignoreMasteries=false, bool treatConsumablesAsEquippables=false)
	{
		bool wantsItem = false;
		if (canEquipItem(item, ignoreMasteries, treatConsumablesAsEquippables))
		{
			
			// An empty slot means the item is wanted. For an occupied slot the checks run in order
			// and stop at the first reason: a stat the current item lacks or a larger modifier,
			// the granted-skill test, the granted-tag test, a value above 1.19 times the current
			// one, or a Weapon Hand item whose current weapon has fewer than 20 uses left.
			if (inEquipmentSlot(item.useableWith) == -1)
			{
				wantsItem = true;
			}
			else 
			{
				bool wantsItemAssessment = false;
				Item currentEqItem = getItemInEquipmentSlot(item.useableWith);
				if (currentEqItem != null)
				{
					if (item.statModifiers.Count > 0)
					{
						foreach (KeyValuePair<string, int> modEntry in item.statModifiers)
						{
							if (currentEqItem.statModifiers.ContainsKey(modEntry.Key) == false)
							{
								wantsItemAssessment = true;
								break;
							}
							else
							{
								if (modEntry.Value > currentEqItem.statModifiers[modEntry.Key])
								{
									wantsItemAssessment = true;
									break;
								}
							}
						}
					}
					if (wantsItemAssessment == false)
					{
						List<string> newSkills = Util.splitString(item.grantedSkills, '/');
						if (newSkills.Count > 0)
						{
							for (int k=0; k<newSkills.Count; k++)
							{
								// When the current item grants no skills and the new one does, it
								// is wanted at once; otherwise the verdict rests on
								// Util.cullListByList over the two skill lists.
								if (currentEqItem.grantedSkills == "" && item.grantedSkills.Length > 0)
								{
									wantsItemAssessment = true;
									break;
								}
								List<string> currentEqSkillsList = Util.splitString(currentEqItem.grantedSkills, '/');
								List<string> intersectList = Util.cullListByList(newSkills, currentEqSkillsList, false);
								if (intersectList.Count > 0)
								{
									wantsItemAssessment = true;
									break;
								}
							}
						}
					}
					if (wantsItemAssessment == false && item.grantedTags.Length > 0)
					{
						List<string> newTagsList = Util.splitString(item.grantedTags, '/');
						if (newTagsList.Count > 0)
						{
							if (currentEqItem.grantedTags == "" && item.grantedTags.Length > 0)
							{
								wantsItemAssessment = true;
							}
							else
							{
								List<string> currentEqTagsList = Util.splitString(currentEqItem.grantedTags, '/');
								List<string> intersectList = Util.cullListByList(newTagsList, currentEqTagsList, false);
								if (intersectList.Count > 0)
								{
									wantsItemAssessment = true;
								}
							}
						}
					}
					if (wantsItemAssessment == false)
					{
						// Example: a current item worth 100 is beaten by one worth 120, since 120
						// > 119, but not by one worth 119.
						if (item.value > currentEqItem.value*1.19f)
						{
							wantsItemAssessment = true;
						}
						else if (item.useableWith == "Weapon Hand" && currentEqItem.usesRemaining < 20) 
						{
							wantsItemAssessment = true;
						}
					}
				}
				else 
				{
					// The slot holds an ID that is not in inventory, so the new item counts as
					// wanted.
					wantsItemAssessment = true;
				}
				if (wantsItemAssessment == true)
				{
					wantsItem = true;
				}
			}
		}
		return wantsItem;
	} //end wantsItem()

	public void checkEquipmentForReqs()
	{
		// Iterates a snapshot taken with ToList because unequip writes -1 into equipment while the
		// loop runs.
		foreach (KeyValuePair<string, int> entry in equipment.ToList())
		{
			Item thisItem = getItemInEquipmentSlot(entry.Key);
			if (thisItem != null)
			{
				if (canEquipItem(thisItem) == false)
				{
					unequip(thisItem.itemID);
				}
			}
		}
	}

	public void markItemSeen(int itemID)
	{
		Item itemData = getItemByID(itemID);
		if (itemData != null)
		{
			itemData.seenYet = true;
		}
	}

	public void markItemEquipped(int itemID)
	{
		Item thisItem = getItemByID(itemID);
		if (itemID > -1 && thisItem.useableWith != null && thisItem.itemID > -1)
		{
			Logger.Log("   marking eq. slot " + thisItem.useableWith + " equipped with " + thisItem.itemName);
			// Only slot names already present in equipment are written; an item whose useableWith
			// is not a slot key is not recorded.
			if (equipment.ContainsKey(thisItem.useableWith))
			{
				equipment[thisItem.useableWith] = thisItem.itemID;
			}
		}
	}

	public void markItemUnequipped(int itemID)
	{
		Item thisItem = getItemByID(itemID);
		// Clears the slot only while it still holds this item, so a slot holding some other item
		// is left alone.
		if (itemID > -1 && thisItem.useableWith != null && thisItem.itemID > -1 && equipment.ContainsKey(thisItem.useableWith) && equipment[thisItem.useableWith] == thisItem.itemID)
		{
			equipment[thisItem.useableWith] = -1;
		}
	}

	public bool equip(int itemID, bool ignoreMasteries=false)
	{
		Logger.Log("running equip() in LoadedCharacter " + getName() + "; ignoreMasteries = " + ignoreMasteries.ToString());
		Item itemData = getItemByID(itemID);
		if (canEquipItem(itemData, ignoreMasteries) == true)
		{
			// The current occupant is unequipped first so its modifiers, skills and tags are
			// removed before the new item's are added. When canEquipItem refuses, false is
			// returned with no changes.
			int itemAlreadyEquipped = inEquipmentSlot(itemData.useableWith);
			if (itemAlreadyEquipped > -1)
			{
				unequip(itemAlreadyEquipped);
			}
			markItemEquipped(itemID);
			itemData.seenYet = true;
			Logger.Log("  equipping item " + itemData.itemName + " to " + itemData.useableWith + " slot");
			if (itemData.grantedSkills != null && itemData.grantedSkills.Length > 0)
			{
				Logger.Log("  ...and grants " + itemData.grantedSkills);
				grantSkills(itemData.grantedSkills);
			}
			if (itemData.grantedTags != null && itemData.grantedTags.Length > 0)
			{
				Logger.Log("  ...and grants " + itemData.grantedTags);
				removeTagsFromSource(itemData.itemID);
				grantTags(itemData.grantedTags, itemData.itemID);
			}
			foreach (KeyValuePair<string, int> modEntry in itemData.statModifiers)
			{
				string thisStat = modEntry.Key.ToString();
				int modValue = modEntry.Value;
				Logger.Log("  ...and adds " + modValue.ToString() + " to " + thisStat);
				// Modifiers are added on top of current stats and unequip subtracts the same
				// amounts. Example: Strength 5 with a +2 item gives 7, and unequipping returns it
				// to 5.
				stats[thisStat] = stats[thisStat] + modValue;
				if (thisStat == "Speed")
				{
					stats["Max Steps"] = stats["Max Steps"] + modValue;
				}
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	public int unequipFromSlot(string eqSlotName)
	{
		Logger.Log("running unequipFromSlot() in LoadedCharacter " + getName() + "; eqSlotName = " + eqSlotName);
		int unequippedItemID = -1;
		if (equipment.ContainsKey(eqSlotName))
		{
			// Returns the ID that was in the slot, or -1 for an empty or unknown slot.
			unequippedItemID = equipment[eqSlotName];
			if (unequippedItemID > -1)
			{
				unequip(unequippedItemID);
			}
		}
		return unequippedItemID;
	}


	public void unequip(int itemID)
	{
		Logger.Log("running unequip() in LoadedCharacter " + getName());
		// Reverses equip for the first slot holding itemID: drops every grantedSkills entry the
		// item names, removes tags whose source is the item, and subtracts its modifiers. The
		// break right after markItemUnequipped ends the loop before the enumerator moves on over
		// the changed dictionary.
		foreach (KeyValuePair<string, int> entry in equipment)
		{
			if (entry.Value > -1)
			{
				if (entry.Value == itemID)
				{
					Logger.Log("  detected item " + entry.Value.ToString() + " equipped in " + entry.Key + " slot");
					Item thisItem = getItemByID(entry.Value);
					if (thisItem != null)
					{
						thisItem.seenYet = true;
						Logger.Log("  item " + thisItem.itemID.ToString() + " is a(n) " + thisItem.itemName + "...");
						if (thisItem.grantedSkills != null && thisItem.grantedSkills.Length > 0)
						{
							List<string> loseTheseSkills = Util.splitString(thisItem.grantedSkills, '/');
							for (int k=0; k<loseTheseSkills.Count; k++)
							{
								for (int x=grantedSkills.Count-1; x>=0; x--)
								{
									if (loseTheseSkills[k] == grantedSkills[x])
									{
										grantedSkills.RemoveAt(x);
									}
								}
							}
						}
						if (thisItem.grantedTags != null && thisItem.grantedTags.Length > 0)
						{
							List<string> tagsBeingLost = Util.splitString(thisItem.grantedTags, '/');
							Logger.Log("  detected " + tagsBeingLost.Count.ToString() + " tags granted by item " + thisItem.itemID.ToString() + ": " + thisItem.grantedTags);
							// Tags are removed by source ID, not by the names in grantedTags;
							// those names are only counted for the log.
							for (int k=tags.Count-1; k>=0; k--)
							{
								Logger.Log("    tag " + k.ToString() + ", " + tags[k].type + ", fromSource = " + tags[k].fromSource.ToString());
								if (tags[k].fromSource == thisItem.itemID)
								{
									Logger.Log("      tag " + k.ToString() + " came from the unequipped item! removing");
									tags.RemoveAt(k);
								}
							}
						}
						foreach (KeyValuePair<string, int> modEntry in thisItem.statModifiers)
						{
							string thisStat = modEntry.Key.ToString();
							int modValue = modEntry.Value;
							stats[thisStat] = stats[thisStat] + (-1*modValue);
							if (thisStat == "Speed")
							{
								stats["Max Steps"] = stats["Max Steps"] + (-1*modValue);
							}
						}
					}
					else
					{
						Logger.Log("ERROR: item is null!");
					}
					markItemUnequipped(itemID);
					break;
				}
			}
		}
	}

	public bool hasDialogueOfType(string dialogueType)
	{
		bool foundDialogue = false;
		if (dialogueSentences != null)
		{
			// Lines without a "type" key never match.
			for (int k=dialogueSentences.Count-1; k>=0; k--)
			{
				if (dialogueSentences[k].ContainsKey("type"))
				{
					if (dialogueSentences[k]["type"] == dialogueType)
					{
						foundDialogue = true;
						break;
					}
				}
			}
		}
		return foundDialogue;
	}

	public List<Dictionary<string, string>> getAllDialogueOfType(string type)
	{
		List<Dictionary<string, string>> matchingLines = new List<Dictionary<string, string>>();
		if (dialogueSentences != null)
		{
			// Walks backward, so matches come out in reverse order; the returned dictionaries are
			// the ones stored in dialogueSentences.
			for (int k=dialogueSentences.Count-1; k>=0; k--)
			{
				if (dialogueSentences[k].ContainsKey("type"))
				{
					if (dialogueSentences[k]["type"] == type)
					{
						matchingLines.Add(dialogueSentences[k]);
					}
				}
			}
		}
		return matchingLines;
	}

	public Dictionary<string, string> getDialogue(List<string> dialogueTypes, LoadedCharacter withUnit, bool excludeDuplicates = false, bool createSubstitutes=true)
	{
		List<Dictionary<string, string>> dialogueCandidates = new List<Dictionary<string, string>>();
		Dictionary<string, string> dialogue = null;
		Logger.Log("running getDialogue() in " + getName() + "; dialogueTypes = " + Util.concatenateStringList(dialogueTypes, ", ", false, 0));
		// A null dialogueSentences returns null, with no fallback line.
		if (dialogueSentences != null)
		{
			// A line qualifies if its type was requested, it was not already had with withUnit
			// when excludeDuplicates is set, and, when withUnit is given,
			// Util.areInterpersonalRequirementsMet accepts it. One candidate is then chosen
			// through Util.pickRandomPos.
			for (int k=dialogueSentences.Count-1; k>=0; k--)
			{
				if (dialogueSentences[k].ContainsKey("type"))
				{
					if (Util.isStringInList(dialogueTypes, dialogueSentences[k]["type"]))
					{
						bool skipDuplicate = false;
						if (excludeDuplicates && withUnit != null)
						{
							List<string> hadWithUnit = getDialogueHadWith(withUnit.uniqueID);
							if (Util.isStringInList(hadWithUnit, dialogueSentences[k]["type"]))
							{
								skipDuplicate = true;
							}
						}
						if (skipDuplicate == false)
						{
							bool dialogueRequirementsMet = true;
							if (withUnit != null)
							{
								dialogueRequirementsMet = Util.areInterpersonalRequirementsMet(this, withUnit, dialogueSentences[k]);
							}
							if (dialogueRequirementsMet)
							{
								dialogueCandidates.Add(dialogueSentences[k]);
							}
						}
					}
				}
			}
			if (dialogueCandidates.Count > 0)
			{
				Logger.Log("   found " + dialogueCandidates.Count.ToString() + " lines of " + Util.concatenateStringList(dialogueTypes, ", ", false, 0) + " dialogue within " + getName() + " that meets requirements; picking 1!");
				dialogue = dialogueCandidates[Util.pickRandomPos(0, dialogueCandidates.Count)];
			}
			else
			{
				Logger.Log("ERROR: no dialogue of the specified type(s) was found!");
				// With no candidate a generic line is built: an approach request gets one run
				// through Util.processGeneratedLine with this unit's name, race, first tic and
				// first laugh, and any other request gets a fixed line typed as the first
				// requested type.
				if (Util.isStringInList(dialogueTypes, "Approach") || Util.isStringInList(dialogueTypes, "Approach 2"))
				{
					Logger.Log("   detected need for approach dialogue--replacing with generic line:");
					dialogue = new Dictionary<string, string>();
					dialogue.Add("type", "Approach");
					dialogue.Add("id", "app_Generic");
					dialogue.Add("txt", "[Char1 approaches Char2.] ");
					dialogue = Util.processGeneratedLine(dialogue, charName, raceAndGender, tic[0], laugh[0], lifeSkill, thingsLiked, 0, false, false);
				}
				else
				{
					Logger.Log("   detected need for non-approach dialogue--replacing with generic line:");
					dialogue = new Dictionary<string, string>();
					dialogue.Add("type", dialogueTypes[0]);
					dialogue.Add("id", "_Generic");
					dialogue.Add("txt", "Hm. Actually, I can't think of anything to say. Never mind.");
				}
			}
		}
		return dialogue;
	}

	public void addDialogue(List<Dictionary<string, string>> newLines)
	{
		if (newLines != null)
		{
			Logger.Log("running addDialogue() in " + getName() + "; adding " + newLines.Count.ToString() + " new lines!");
			// Util.processGeneratedDialogue receives lifeSkill and thingsLiked, so null ones are
			// replaced with empty collections first.
			if (lifeSkill == null)
			{
				lifeSkill = new Dictionary<string, string>();
			}
			if (thingsLiked == null)
			{
				thingsLiked = new List<Dictionary<string, string>>();
			}
			newLines = Util.processGeneratedDialogue(newLines, charName, raceAndGender, tic[0], laugh[0], lifeSkill, thingsLiked, 0, false, false);
			if (dialogueSentences == null)
			{
				dialogueSentences = new List<Dictionary<string, string>>();
			}
			for (int k=0; k<newLines.Count; k++)
			{
				// Each processed line goes through Util.cloneDictionaryStringString before it is
				// stored.
				dialogueSentences.Add(Util.cloneDictionaryStringString(newLines[k]));
			}
		}
	}

	public void removeDialogue(string ofType, string ofID)
	{
		if (dialogueSentences != null)
		{
			Logger.Log("running removeDialogue() in " + getName() + "; ofType = " + ofType + "; ofID = " + ofID);
			for (int k=dialogueSentences.Count-1; k>=0; k--)
			{
				bool removeThisLine = false;
				bool typeAllowsRemove = false;
				if (dialogueSentences[k].ContainsKey("type"))
				{
					// An empty ofType or ofID acts as a wildcard and both conditions must hold, so
					// removeDialogue("", "x") removes every line with id "x". Lines missing either
					// key are kept.
					if (dialogueSentences[k]["type"] == ofType || ofType == "")
					{
						typeAllowsRemove = true;
					}
				}
				if (dialogueSentences[k].ContainsKey("id"))
				{
					if (dialogueSentences[k]["id"] == ofID || ofID == "")
					{
						removeThisLine = true;
					}
				}
				if (typeAllowsRemove && removeThisLine)
				{
					dialogueSentences.RemoveAt(k);
				}
			}
		}
	}

	public void updateDialogue(Dictionary<string, string> newVersion)
	{
		if (dialogueSentences != null)
		{
			string findDialogueID = "";
			// Replaces only the first line whose id matches; a newVersion without "id", or one
			// matching nothing, changes nothing.
			if (newVersion.TryGetValue("id", out findDialogueID))
			{
				Logger.Log("running updateDialogue() in " + getName() + "; updating dialogue ID " + findDialogueID + "!");
				for (int k=0; k<dialogueSentences.Count; k++)
				{
					if (dialogueSentences[k].ContainsKey("id"))
					{
						if (dialogueSentences[k]["id"] == findDialogueID)
						{
							dialogueSentences[k] = Util.cloneDictionaryStringString(newVersion);
							break;
						}
					}
				}
			}
		}
	}

	public bool hasActivity(string activityName)
	{
		bool hasActivity = false;
		foreach (string thisActivity in campActivities)
		{
			if (thisActivity == activityName)
			{
				hasActivity = true;
				break;
			}
		}
		return hasActivity;
	}

	public int getProjectProgress(string projectName)
	{
		int progress = 0;
		if (projects.ContainsKey(projectName))
		{
			// An unknown project reports 0.
			progress = projects[projectName][0];
		}
		return progress;
	}

	public void advanceProject(string projectName, string operation)
	{
		// An unknown project starts as [0], then Util.operate applies the operation to that value,
		// as setMorale does with morale.
		if (projects.ContainsKey(projectName) == false)
		{
			List<int> newStartList = new List<int>();
			newStartList.Add(0);
			projects.Add(projectName, newStartList);
		}
		projects[projectName][0] = Util.operate(operation, projects[projectName][0]);
		Logger.Log(projectName + " project progress is now at " + projects[projectName][0].ToString());
	}

	public int addMemory(string type, string where, string withWhom, int concerningAlly, string positiveOrNegative)
	{
		// Nothing is recorded when personalityAttributes is null, and -1 is returned; otherwise
		// the returned ID is the new memory's index in memories.
		int memoryID = -1;
		if (memories == null)
		{
			memories = new List<Memory>();
		}
		if (personalityAttributes != null)
		{
			// The feeling comes from a list where repeats give a feeling more entries for
			// Util.pickFromAmongStrings to choose from. "positive" starts with happy and wistful
			// and traits add copies, so Cheerful makes five happy to one wistful; "negative" works
			// the same way with sad and angry. Any other value is taken as a '/'-separated list of
			// feelings.
			List<string> possibleFeelings = new List<string>();
			possibleFeelings.Add("neutral");
			if (positiveOrNegative == "positive")
			{
				possibleFeelings = new List<string>();
				possibleFeelings.Add("happy");
				possibleFeelings.Add("wistful");
				if (hasPersonalityAttribute("Cheerful")) 
				{
					possibleFeelings.Add("happy");
					possibleFeelings.Add("happy");
					possibleFeelings.Add("happy");
					possibleFeelings.Add("happy");
				}
				if (hasPersonalityAttribute("Friendly")) 
				{
					possibleFeelings.Add("happy");
					possibleFeelings.Add("happy");
				}
				if (hasPersonalityAttribute("Imaginative")) 
				{
					possibleFeelings.Add("wistful");
					possibleFeelings.Add("wistful");
					possibleFeelings.Add("wistful");
					possibleFeelings.Add("wistful");
				}
				if (hasPersonalityAttribute("Awkward")) 
				{
					possibleFeelings.Add("wistful");
					possibleFeelings.Add("wistful");
				}
			}
			else if (positiveOrNegative == "negative")
			{
				possibleFeelings = new List<string>();
				possibleFeelings.Add("sad");
				possibleFeelings.Add("angry");
				if (hasPersonalityAttribute("Depressive")) 
				{
					possibleFeelings.Add("sad");
					possibleFeelings.Add("sad");
					possibleFeelings.Add("sad");
					possibleFeelings.Add("sad");
				}
				if (hasPersonalityAttribute("Pessimistic")) 
				{
					possibleFeelings.Add("sad");
					possibleFeelings.Add("sad");
				}
				if (hasPersonalityAttribute("Hot-tempered")) 
				{
					possibleFeelings.Add("angry");
					possibleFeelings.Add("angry");
					possibleFeelings.Add("angry");
					possibleFeelings.Add("angry");
				}
				if (hasPersonalityAttribute("Arrogant")) 
				{
					possibleFeelings.Add("angry");
					possibleFeelings.Add("angry");
				}
			}
			else 
			{
				possibleFeelings = Util.splitString(positiveOrNegative, '/');
			}
			memoryID = memories.Count;
			Memory newMemory = new Memory();
			newMemory.daysPassed = Util.getDaysPassed();
			newMemory.type = type;
			newMemory.where = where;
			newMemory.whom = withWhom;
			newMemory.concerningAlly = concerningAlly;
			newMemory.assocFeeling = Util.pickFromAmongStrings(possibleFeelings);
			memories.Add(newMemory);
		}
		return memoryID;
	}

	public void addBioDetail(string type, string detail)
	{
		// Creates the dictionary, or the type's list, on first use; details are appended without a
		// duplicate check.
		if (bioDetails == null)
		{
			bioDetails = new Dictionary<string, List<string>>();
			bioDetails.Add(type, new List<string> {detail});
		}
		else 
		{
			if (bioDetails.ContainsKey(type))
			{
				bioDetails[type].Add(detail);
			}
			else 
			{
				bioDetails.Add(type, new List<string> {detail});
			}
		}
	}

	public bool hasBioDetail(string type, string value)
	{
		bool hasDetail = false;
		if (bioDetails != null)
		{
			// "-ANY-" only asks whether the type exists; any other value needs an exact entry in
			// that type's list.
			if (value == "-ANY-")
			{
				if (bioDetails.ContainsKey(type))
				{
					hasDetail = true;
				}
			}
			else 
			{
				hasDetail = Util.isStringInList(getBioDetails(type), value);
			}
		}
		return hasDetail;
	}

	public List<string> getBioDetails(string type)
	{
		List<string> details = new List<string>();
		if (bioDetails != null)
		{
			if (bioDetails.ContainsKey(type))
			{
				// Returns the stored list itself, so a caller adding to it changes bioDetails; an
				// unknown type returns a new empty list.
				details = bioDetails[type];
			}
		}
		return details;
	}

	public void addNPC(string relation, List<string> name, string nickname, string species, string gender, bool isAlive, string location, string assocFeeling)
	{
		if (NPCs == null)
		{
			NPCs = new List<NPC>();
		}
		NPCs.Add(Util.newNPC(relation, name, nickname, species, gender, isAlive, location, assocFeeling));
	}

	public NPC getNPC(string npcName)
	{
		NPC theNPC = null;
		if (NPCs != null)
		{
			// Searches from the end, so of two NPCs with the same name the one added later is
			// returned.
			for (int k=NPCs.Count-1; k>=0; k--)
			{
				string thisName = NPCs[k].getName();
				if (thisName == npcName)
				{
					theNPC = NPCs[k];
					break;
				}
			}
		}
		return theNPC;
	}

	public bool hasNPC(string relation, string location, string species, string gender, string isAliveStr)
	{
		bool hasNPC = false;
		if (getNPCs(relation, location, species, gender, isAliveStr).Count > 0)
		{
			hasNPC = true;
		}
		return hasNPC;
	}

	public List<NPC> getNPCs(string relation, string location, string species, string gender, string isAliveStr)
	{
		List<NPC> theNPCs = new List<NPC>();
		if (NPCs != null)
		{
			// Each filter accepts "" or "-ANY-" as a wildcard; otherwise the NPC's field must be
			// non-null and equal. isAliveStr goes through Util.stringToBool with true as its
			// default, and results come out in reverse order of NPCs.
			bool checkAlive = false;
			bool isAlive = true;
			if (isAliveStr.Length > 0 && isAliveStr != "-ANY-")
			{
				checkAlive = true;
				isAlive = Util.stringToBool(isAliveStr, true);
			}
			for (int k=NPCs.Count-1; k>=0; k--)
			{
				bool isAliveRequirementMet = false;
				if (checkAlive == false)
				{
					isAliveRequirementMet = true;
				}
				else 
				{
					if (NPCs[k].isAlive == isAlive)
					{
						isAliveRequirementMet = true;
					}
				}
				if (isAliveRequirementMet)
				{
					bool relationRequirementMet = false;
					if (relation == "" || relation == "-ANY-")
					{
						relationRequirementMet = true;
					}
					else 
					{
						if (NPCs[k].relation != null)
						{
							if (NPCs[k].relation == relation)
							{
								relationRequirementMet = true;
							}
						}
					}
					if (relationRequirementMet)
					{
						bool locationRequirementMet = false;
						if (location == "" || location == "-ANY-")
						{
							locationRequirementMet = true;
						}
						else 
						{
							if (NPCs[k].location != null)
							{
								if (NPCs[k].location == location)
								{
									locationRequirementMet = true;
								}
							}
						}
						if (locationRequirementMet)
						{
							bool genderRequirementMet = false;
							if (gender == "" || gender == "-ANY-")
							{
								genderRequirementMet = true;
							}
							else 
							{
								if (NPCs[k].gender != null)
								{
									if (NPCs[k].gender == gender)
									{
										genderRequirementMet = true;
									}
								}
							}
							if (genderRequirementMet)
							{
								bool speciesRequirementMet = false;
								if (species == "" || species == "-ANY-")
								{
									speciesRequirementMet = true;
								}
								else 
								{
									if (NPCs[k].species != null)
									{
										if (NPCs[k].species == species)
										{
											speciesRequirementMet = true;
										}
									}
								}
								if (speciesRequirementMet)
								{
									theNPCs.Add(NPCs[k]);
								}
							}
						}
					}
				}
			}
		}
		return theNPCs;
	}

	public List<Memory> getMemories(string type, string feeling)
	{
		List<Memory> theMemories = new List<Memory>();
		for (int k=0; k<memories.Count; k++)
		{
			// Substring, case-sensitive matches, with "" matching all; type "Battle" also matches
			// a memory typed "Battle Won".
			if (type == "" || memories[k].type.Contains(type))
			{
				if (feeling == "" || memories[k].assocFeeling.Contains(feeling))
				{
					theMemories.Add(memories[k]);
				}
			}
		}
		return theMemories;
	}

	public bool canDoPartneredActivities()
	{
		bool canDo = false;
		foreach (KeyValuePair<int, int> entry in familiarity)
		{
			// A familiarity above 4 with any one unit is enough.
			if (entry.Value > 4)
			{
				canDo = true;
				break;
			}
		}
		return canDo;
	}

	public int getFamiliarityValue(int otherUnitUniqueID)
	{
		int value = 0;
		if (familiarity != null)
		{
			familiarity.TryGetValue(otherUnitUniqueID, out value);
		}
		return value;
	}

	public int getHighestFamiliarityValue()
	{
		int value = 0;
		// Starts at 0, so an empty dictionary or all non-positive values return 0; the friendship
		// and romance versions behave the same way.
		foreach (KeyValuePair<int, int> entry in familiarity)
		{
			if (entry.Value > value)
			{
				value = entry.Value;
			}
		}
		return value;
	}

	public int getFriendshipValue(int otherUnitUniqueID)
	{
		int value = 0;
		if (friendship != null)
		{
			friendship.TryGetValue(otherUnitUniqueID, out value);
		}
		return value;
	}

	public int getHighestFriendshipValue()
	{
		int value = 0;
		foreach (KeyValuePair<int, int> entry in friendship)
		{
			if (entry.Value > value)
			{
				value = entry.Value;
			}
		}
		return value;
	}

	public List<int> getCharsWithinFriendshipRange(intRng friendshipRange)
	{
		List<int> charsWithinRange = new List<int>();
		foreach (KeyValuePair<int, int> entry in friendship)
		{
			// Returns the uniqueIDs of every unit whose friendship value friendshipRange.Contains
			// accepts.
			if (friendshipRange.Contains(entry.Value))
			{
				charsWithinRange.Add(entry.Key);
			}
		}
		return charsWithinRange;
	}

	public int getRomanceValue(int otherUnitUniqueID)
	{
		int value = 0;
		if (romance != null)
		{
			romance.TryGetValue(otherUnitUniqueID, out value);
		}
		return value;
	}

	public int getHighestRomanceValue()
	{
		int value = 0;
		foreach (KeyValuePair<int, int> entry in romance)
		{
			if (entry.Value > value)
			{
				value = entry.Value;
			}
		}
		return value;
	}

	public bool hasItem(int uniqueID)
	{
		bool hasItem = false;
		foreach (Item thisItem in inventory)
		{
			if (thisItem.itemID == uniqueID)
			{
				hasItem = true;
				break;
			}
		}
		return hasItem;
	}

	public bool hasItemOfName(string itemName)
	{
		bool hasItem = false;
		foreach (Item thisItem in inventory)
		{
			// Substring match, so "Key" also finds "Key Ring".
			if (thisItem.itemName.Contains(itemName))
			{
				hasItem = true;
				break;
			}
		}
		return hasItem;
	}

	public Item getItemByID(int uniqueID)
	{
		// The placeholder Item is replaced by the match or by null, so an ID not in inventory,
		// including -1 from an empty slot, gives null.
		Item theItem = new Item();
		bool foundItem = false;
		foreach (Item thisItem in inventory)
		{
			if (thisItem.itemID == uniqueID)
			{
				foundItem = true;
				theItem = thisItem;
				break;
			}
		}
		if (!foundItem)
		{
			theItem = null;
		}
		return theItem;
	}

	public List<Item> getKeys()
	{
		List<Item> keys = new List<Item>();
		foreach (Item thisItem in inventory)
		{
			// Exact names only: "Key" and "Key Ring".
			if (thisItem.itemName == "Key")
			{
				keys.Add(thisItem);
			}
			else if (thisItem.itemName == "Key Ring")
			{
				keys.Add(thisItem);
			}
		}
		return keys;
	}

	public List<Item> getItemsByName(string nameToMatch)
	{
		List<Item> itemsFound = new List<Item>();
		foreach (Item thisItem in inventory)
		{
			// Exact name match, unlike the substring match in hasItemOfName.
			if (thisItem.itemName == nameToMatch)
			{
				itemsFound.Add(thisItem);
			}
		}
		return itemsFound;
	}

	public bool hasMastery(string masteriesRequired)
	{
		bool hasMastery = false;
		if (masteries != null)
		{
			// True if any one of the '/'-separated names is a known mastery, so "Sword/Axe" passes
			// with only Axe; a null masteries list gives false.
			List<string> manyRequirement = Util.splitString(masteriesRequired, '/');
			for (int j=0; j<manyRequirement.Count; j++)
			{
				for (int k=0; k<masteries.Count; k++)
				{
					if (manyRequirement[j] == masteries[k])
					{
						hasMastery = true;
						break;
					}
				}
			}
		}
		return hasMastery;
	}

	public bool hasStatus(string ofType, int requireLength=-1)
	{
		bool foundStatus = false;
		if (statusEffects != null)
		{
			for (int k=0; k<statusEffects.Count; k++)
			{
				if (statusEffects[k].name == ofType)
				{
					// requireLength -1 accepts any length; otherwise the effect must last at least
					// that long, so a length-2 Slowed passes a requirement of 2 but not 3.
					if (requireLength == -1 || statusEffects[k].length >= requireLength)
					{
						foundStatus = true;
						break;
					}
				}
			}
		}
		return foundStatus;
	}

	public bool isImmuneToStatus(string ofType)
	{
		bool immune = false;
		// Exact match against statFXImmunities through Util.isStringInList.
		if (Util.isStringInList(statFXImmunities, ofType))
		{
			immune = true;
		}
		return immune;
	}

	public List<string> listStatusEffects()
	{
		List<string> statusList = new List<string>();
		if (statusEffects != null)
		{
			for (int k=0; k<statusEffects.Count; k++)
			{
				statusList.Add(statusEffects[k].name);
			}
		}
		return statusList;
	}

	public List<StatusEffect> getStatus(string ofType, int requireLength = -1)
	{
		List<StatusEffect> thisList = new List<StatusEffect>();
		if (statusEffects != null)
		{
			for (int k=0; k<statusEffects.Count; k++)
			{
				if (statusEffects[k].name == ofType)
				{
					if (requireLength == -1 || statusEffects[k].length >= requireLength)
					{
						// Returns new StatusEffect objects holding only name, length and power;
						// imposedBy is not carried over, and edits to them do not reach the unit.
						StatusEffect thisSFX = new StatusEffect();
						thisSFX.name = statusEffects[k].name;
						thisSFX.length = statusEffects[k].length;
						thisSFX.power = statusEffects[k].power;
						thisList.Add(thisSFX);
					}
				}
			}
		}
		return thisList;
	}

	public void removeStatusesOfType(string ofType)
	{
		Logger.Log("removing all " + ofType + " status effects from " + getName() + "; statusEffects.Count = " + statusEffects.Count.ToString());
		if (statusEffects != null)
		{
			// Backward loop so RemoveAt does not skip entries; every effect of that name goes,
			// whatever its length.
			for (int k=statusEffects.Count-1; k>-1; k--)
			{
				if (statusEffects[k].name == ofType)
				{
					statusEffects.RemoveAt(k);
				}
			}
		}
		Logger.Log("   " + statusEffects.Count.ToString() + " status effects remaining");
	}

	public int getStatusEffectPower(string ofType)
	{
		int fxPower = 0;
		if (statusEffects != null)
		{
			for (int k=0; k<statusEffects.Count; k++)
			{
				if (statusEffects[k].name == ofType)
				{
					// Powers of same-named effects add up, giving 0 when there are none.
					fxPower = fxPower + statusEffects[k].power;
				}
			}
		}
		return fxPower;
	}

	public void addTriggers(string triggersToAdd)
	{
		Logger.Log("running addTriggers() in " + getName() + "; triggersToAdd = " + triggersToAdd);
		// Entries are '/'-separated and appended as they are, duplicates included. Each trigger is
		// a comma list whose first field is its type and second the script it runs.
		if (triggers == null)
		{
			triggers = Util.splitString(triggersToAdd, '/');
		}
		else 
		{
			string[] triggersArray = triggersToAdd.Split('/');
			foreach (string t in triggersArray)
			{
				triggers.Add(t);
			}
		}
	}

	public void listTriggers()
	{
		if (triggers != null)
		{
			if (triggers.Count > 0)
			{
				Logger.Log("running listTriggers() for " + getName() + " at " + coords[0].ToString() + "," + coords[1].ToString());
				for (int k=0; k<triggers.Count; k++)
				{
					Logger.Log("      - trigger " + k.ToString() + ": " + triggers[k]);
				}
			}
			else 
			{
				Logger.Log("     - No triggers left!");
			}
		}
	} //end listTriggers()

	public bool hasTriggerOfType(string triggerType)
	{
		bool hasTrigger = false;
		if (triggers != null)
		{
			if (triggers.Count > 0)
			{
				// "Any" is true for any trigger at all. Otherwise only the first comma field is
				// compared, so a trigger holding just a type counts here though getTriggersOfType
				// needs a second field.
				if (triggerType == "Any")
				{
					if (triggers.Count > 0)
					{
						hasTrigger = true;
					}
				}
				else
				{
					for (int k=0; k<triggers.Count; k++)
					{
						string[] parameters = triggers[k].Split(',');
						if (parameters.Length > 0)
						{
							if (parameters[0] == triggerType)
							{
								Logger.Log("  " + getName() + " at " + coords[0].ToString() + "," + coords[1].ToString() + " possesses " + triggerType + " trigger(s); triggers.Count = " + triggers.Count.ToString());
								hasTrigger = true;
								break;
							}
						}
					}
				}
			}
		}
		return hasTrigger;
	}

	public bool hasTriggerForScript(string scriptName)
	{
		Logger.Log("checking " + getName() + " for triggers triggering the " + scriptName + " script");
		bool hasTrigger = false;
		if (triggers != null)
		{
			for (int k=0; k<triggers.Count; k++)
			{
				string[] parameters = triggers[k].Split(',');
				// Only the second comma field is compared; triggers with a single field are
				// skipped.
				if (parameters.Length > 1)
				{
					if (parameters[1] == scriptName)
					{
						hasTrigger = true;
						break;
					}
				}
			}
		}
		return hasTrigger;
	}

	public List<string> getTriggersOfType(string triggerType)
	{
		List<string> matchingTriggers = new List<string>();
		if (triggers != null)
		{
			for (int k=0; k<triggers.Count; k++)
			{
				string[] parameters = triggers[k].Split(',');
				if (parameters.Length > 1)
				{
					if (parameters[0] == triggerType)
					{
						matchingTriggers.Add(triggers[k]);
					}
				}
			}
		}
		return matchingTriggers;
	}

	public List<string> getTriggeredScripts(List<string> triggerTypes)
	{
		List<string> triggeredScriptNames = new List<string>();
		if (triggers != null)
		{
			for (int k=0; k<triggers.Count; k++)
			{
				string[] parameters = triggers[k].Split(',');
				if (parameters.Length > 1)
				{
					if (Util.isStringInList(triggerTypes, parameters[0]))
					{
						// Returns the script names, in trigger order, of triggers whose type is in
						// triggerTypes; duplicates are kept.
						triggeredScriptNames.Add(parameters[1] + "");
					}
				}
			}
		}
		return triggeredScriptNames;
	}

	public void removeTriggers(string triggerType)
	{
		Logger.Log("running removeTriggers() in " + getName() + "; triggerType = " + triggerType);
		if (triggers != null)
		{
			Logger.Log("   " + triggers.Count.ToString() + " triggers detected on " + getName());
			for (int k=triggers.Count-1; k>=0; k--)
			{
				string[] parameters = triggers[k].Split(',');
				if (parameters.Length > 1)
				{
					// An empty triggerType removes every trigger with at least two fields;
					// single-field triggers are never removed.
					if (parameters[0] == triggerType || triggerType == "")
					{
						Logger.Log("   found trigger of type " + triggerType + " in " + getName() + "; removing");
						triggers.RemoveAt(k);
					}
				}
			}
			Logger.Log("     ...now " + triggers.Count.ToString() + " triggers remain on " + getName());
			listTriggers();
		}
	}

	public List<string> addTags(string tagsToAdd, int fromSource = -1)
	{
		string[] newTagsArray = tagsToAdd.Split('/');
		List<string> tagsAdded = new List<string>();
		foreach (string t in newTagsArray)
		{
			string newTag = t;
			// Each '/' entry has "Add," stripped and empty entries are skipped. The tests below
			// are substring checks in order, so any entry containing "Locked" or "Open" is handled
			// as a door change. "Trigger,Step:Fire" becomes the trigger "Step,Fire", "ID,12" sets
			// scriptID to 12, and everything else becomes a UnitTag from fromSource.
			if (newTag.Contains("Add,"))
			{
				newTag = newTag.Replace("Add,", "");
			}
			if (newTag.Length > 0) {
				if (newTag.Contains("Locked"))
				{
					// Door changes only apply when moveType is already a door state; otherwise
					// moveType is left alone.
					if (moveType == "Closed" || moveType == "Open")
					{
						moveType = "Locked";
					}
				}
				else if (newTag.Contains("Open"))
				{
					if (moveType == "Closed" || moveType == "Locked")
					{
						moveType = "Open";
					}
				}
				else if (newTag.Contains("Trigger,"))
				{
					string newTrigger = newTag.Replace("Trigger,", "");
					newTrigger = newTrigger.Replace(":", ",");
					addTriggers(newTrigger);
				}
				else if (newTag.Contains("ID,")) //tag IDs punch through the data structure here! it's not a tag, is it?
				{
					Logger.Log("   detected ID tag!");
					string newID = newTag.Replace("ID,", "");
					int newIDInt = -1;
					int.TryParse(newID, out newIDInt);
					if (newIDInt > -1)
					{
						scriptID = newIDInt;
						Logger.Log("   " + getName() + " scriptID now = " + scriptID.ToString());
					}
					else 
					{
						Logger.Log("ERROR: unable to parse idString " + newID + " into int form");
					}
				}
				else 
				{
					if (tags == null)
					{
						tags = new List<UnitTag>();
					}
					lastTagID++;
					UnitTag thisNewTag = new UnitTag(newTag, fromSource, lastTagID);
					Logger.Log("neither an ID nor a Trigger tag; converted to UnitTag type " + thisNewTag.type + "!");
					tags.Add(thisNewTag);
				}
				// The returned list holds every processed entry, including door, trigger and ID
				// entries that made no UnitTag.
				tagsAdded.Add(newTag);
			}
		}
		return tagsAdded;
	}

	public bool hasSkill(string skillName, bool forActionsMenu = false)
	{
		bool hasSkill = false;
		// Membership in getSkills, so granted skills count; with forActionsMenu true a swimming
		// unit has only "Swim".
		List<string> mySkills = getSkills(forActionsMenu);
		foreach (string thisSkill in mySkills)
		{
			if (skillName == thisSkill)
			{
				hasSkill = true;
				break;
			}
		}
		return hasSkill;
	}

	public bool hasTag(string tagName, string affectingSkillOrCharacter = "", string affectingOther = "", bool aiTagsOnly=false)
	{
		bool hasTag = false;
		if (tags != null)
		{
			for (int k=0; k<tags.Count; k++)
			{
				if (aiTagsOnly == false || tags[k].forAI == true)
				{
					if (tags[k].type == tagName)
					{
						// A tag with an empty affectingSkillOrCharacter matches any requested
						// target, while affectingOther must equal stringProperty unless empty.
						// aiTagsOnly limits the search to forAI tags, and a null tags list is
						// logged and reads as false.
						if (affectingSkillOrCharacter == "" || tags[k].affectingSkillOrCharacter == affectingSkillOrCharacter || tags[k].affectingSkillOrCharacter == "")
						{
							if (affectingOther == "" || tags[k].stringProperty == affectingOther)
							{
								hasTag = true;
								break;
							}
						}
					}
				}
			}
		}
		else 
		{
			Logger.Log("ERROR: unit " + uniqueID.ToString() + ", " + getName() + ", has a tags List value of null!");
		}
		return hasTag;
	}

	public List<UnitTag> getTags(string tagName, string affectingSkillOrCharacter = "", string affectingOther = "", bool aiTagsOnly=false)
	{
		List<UnitTag> foundTags = new List<UnitTag>();
		if (tags != null)
		{
			for (int k=0; k<tags.Count; k++)
			{
				if (aiTagsOnly == false || tags[k].forAI == true)
				{
					if (tags[k].type == tagName)
					{
						if (affectingSkillOrCharacter == "" || tags[k].affectingSkillOrCharacter == affectingSkillOrCharacter || tags[k].affectingSkillOrCharacter == "")
						{
							if (affectingOther == "" || tags[k].stringProperty == affectingOther)
							{
								// Returns the unit's own tag objects, so changing them changes the
								// unit.
								foundTags.Add(tags[k]);
							}
						}
					}
				}
			}
		}
		return foundTags;
	}

	public void removeTagsFromSource(int fromSource)
	{
		if (tags != null)
		{
			for (int k=tags.Count-1; k>-1; k--)
			{
				// Removes every tag from that source, whatever its type.
				if (tags[k].fromSource == fromSource)
				{
					tags.RemoveAt(k);
				}
			}
		}
	}

	public void removeTags(string tagName, string affectingSkillOrCharacter = "", string affectingOther = "", int fromSource = -999)
	{
		// The extra logging, before and after removal, is only for TargetValue.
		if (tagName == "TargetValue")
		{
			Logger.Log("running removeTags() for unit " + uniqueID.ToString() + ", " + getName() + "; tagName = " + tagName + ", affectingSkillOrCharacter = " + affectingSkillOrCharacter + ", affectingOther = " + affectingOther);
		}
		if (tags != null)
		{
			// With the -999 default or any other negative fromSource, the source is ignored; a
			// fromSource of 0 or more must also match. Unlike hasTag, a tag's empty
			// affectingSkillOrCharacter is not a wildcard here: removeTags("Guard", "Ana") leaves
			// a Guard tag with no target.
			for (int k=tags.Count-1; k>-1; k--)
			{
				if (fromSource == -999) //no need to check source at all; remove anything that matches
				{
					if (tags[k].type == tagName && (affectingSkillOrCharacter == "" || tags[k].affectingSkillOrCharacter == affectingSkillOrCharacter) && (affectingOther == "" || tags[k].stringProperty == affectingOther))
					{
						tags.RemoveAt(k);
					}
				}
				else if (fromSource < 0)
				{
					if (tags[k].type == tagName) //fromSource doesn't matter; remove all
					{
						if (affectingSkillOrCharacter == "" || tags[k].affectingSkillOrCharacter == affectingSkillOrCharacter)
						{
							if (affectingOther == "" || tags[k].stringProperty == affectingOther)
							{
								tags.RemoveAt(k);
							}
						}
					}
				}
				else 
				{
					if (tags[k].fromSource == fromSource)
					{
						if (tags[k].type == tagName)
						{
							if (affectingSkillOrCharacter == "" || tags[k].affectingSkillOrCharacter == affectingSkillOrCharacter)
							{
								if (affectingOther == "" || tags[k].stringProperty == affectingOther)
								{
									tags.RemoveAt(k);
								}
							}
						}
					}
				}
			}
			if (tagName == "TargetValue")
			{
				for (int k=0; k<tags.Count; k++)
				{
					Logger.Log("   remaining tags: " + k.ToString() + " - " + tags[k].ToString());
				}
			}
		}
	}


	public void printStats()
	{
		// Logs every stat name and value, or a note when stats is empty.
		if (stats.Count > 0)
		{
			Logger.Log(getName() + " stats:");
			foreach (KeyValuePair<string, int> entry in stats)
			{
				Logger.Log("          " + entry.Key + ": " + entry.Value);
			}
		}
		else
		{
			Logger.Log(getName() + " has no stats!");
		}
	}
	
	//below are conversions to/from ctypes, since those can't accept certain data types:
	public void convert(SavedCharacter savedChar)
	{
		// Most lists go through Util clone helpers and the rest through the parsers below; tic,
		// laugh and expletive are assigned directly, so those lists are shared with savedChar.
		// particle, prefTargetID, skillsPage, launchingOnDeathAtk and lastTagID are not read from
		// savedChar.
		this.uniqueID = savedChar.uniqueID;
		this.scriptID = savedChar.scriptID;
		this.creator = savedChar.creator;
		this.loadID = savedChar.loadID;
		this.category = savedChar.category;
		this.is3D = savedChar.is3D;
		this.swayStr = savedChar.swayStr;
		this.isGeneric = savedChar.isGeneric;
		this.isProcGen = savedChar.isProcGen;
		this.isTrap = savedChar.isTrap;
		this.isItemSack = savedChar.isItemSack;
		this.unitArmy = savedChar.unitArmy;
		this.color = savedChar.color;
		this.faction = savedChar.faction;
		this.charName = Util.cloneStringList(savedChar.charName);
		this.raceAndGender = Util.cloneStringList(savedChar.raceAndGender);
		this.genes = savedChar.genes;
		this.charClass = savedChar.charClass;
		this.baseClass = savedChar.baseClass;
		this.spriteSet = savedChar.spriteSet;
		this.defaultSkillAnim = savedChar.defaultSkillAnim;
		this.onDeath = savedChar.onDeath;
		this.selfLight = stringListToFloatList(savedChar.selfLight);
		this.selfLightAnim = savedChar.selfLightAnim;
		this.emitsSmoke = savedChar.emitsSmoke;
		this.portrait = stringListToPortraitValues(savedChar.portrait);
		this.defaultFacialExpression = savedChar.defaultFacialExpression;
		this.moveSound = savedChar.moveSound;
		this.moveType = savedChar.moveType;
		this.defaultMoveType = savedChar.defaultMoveType;
		this.facing = savedChar.facing;
		this.coords = Util.cloneIntList(savedChar.coords);
		this.skills = Util.cloneStringList(savedChar.skills);
		this.passives = stringListToPassives(savedChar.passives);
		this.skillsUsed = Util.cloneStringList(savedChar.skillsUsed);
		this.skillTrackers = deserializeSkillTrackers(savedChar.skillTrackers);
		this.focusGain = savedChar.focusGain;
		this.usedItem = savedChar.usedItem;
		this.turnEnded = savedChar.turnEnded;
		this.grantedSkills = Util.cloneStringList(savedChar.grantedSkills);
		this.masteries = Util.cloneStringList(savedChar.masteries);
		this.counterAttacks = Util.cloneStringList(savedChar.counterAttacks);
		this.statGrowths = stringListToStringIntDictionary(savedChar.statGrowths);
		this.skillProgression = deserializeSkillProgression(savedChar.skillProgression);
		// stringListToUnitTags numbers each tag from the current lastTagID, so IDs keep counting
		// up from whatever value the unit already holds.
		this.tags = stringListToUnitTags(savedChar.tags);
		this.triggers = Util.cloneStringList(savedChar.triggers);
		this.physicalAttributes = stringListToDictionaryList(savedChar.physicalAttributes);
		this.personalityAttributes = stringListToDictionaryList(savedChar.personalityAttributes);
		this.lifeSkill = stringListToStringStringDictionary(savedChar.lifeSkill);
		this.dialogueSentences = stringListToDictionaryList(savedChar.dialogueSentences);
		this.thingsLiked = stringListToDictionaryList(savedChar.thingsLiked);
		this.bioDetails = stringListToStringStringListDictionary(savedChar.bioDetails);
		this.NPCs = stringListToNPCList(savedChar.NPCs);
		this.inventory = stringListToItemList(savedChar.inventory);
		this.equipment = stringListToStringIntDictionary(savedChar.equipment);
		this.stats = stringListToStringIntDictionary(savedChar.stats);
		this.startingStats = stringListToStringIntDictionary(savedChar.startingStats);
		this.baseStats = stringListToStringIntDictionary(savedChar.baseStats);
		this.statusEffects = stringListToSFXList(savedChar.statusEffects);
		this.spaceEffects = stringListToStringIntDictionary(savedChar.spaceEffects);
		this.campActivities = Util.cloneStringList(savedChar.campActivities);
		this.projects = stringListToStringIntListDictionary(savedChar.projects);
		this.memories = stringListToMemories(savedChar.memories);
		this.statFXImmunities = Util.cloneStringList(savedChar.statFXImmunities);
		this.familiarity = stringListToIntIntDictionary(savedChar.familiarity);
		this.friendship = stringListToIntIntDictionary(savedChar.friendship);
		this.romance = stringListToIntIntDictionary(savedChar.romance);
		this.nicknames = stringListToIntStringDictionary(savedChar.nicknames);
		this.dialogueHad = stringListToIntStringDictionary(savedChar.dialogueHad);
		// Util.getMoodData receives this unit, and by now everything except the trailing scalar
		// fields has been filled.
		this.moods = stringListToMoods(savedChar.moods);
		this.nickThresh = savedChar.nickThresh;
		this.playerRef = savedChar.playerRef;
		this.tic = savedChar.tic;
		this.laugh = savedChar.laugh;
		this.expletive = savedChar.expletive;
		this.voiceSet = savedChar.voiceSet;
		this.voicePitch = savedChar.voicePitch;
	}

	private List<float> stringListToFloatList(List<string> serializableVersion)
	{
		// Returns null for null input, unlike the other parsers here, which return empty
		// collections; an unparseable entry becomes 0.
		List<float> chopsuey = null;
		if (serializableVersion != null)
		{
			chopsuey = new List<float>();
			for (int k=0; k<serializableVersion.Count; k++)
			{
				float output = 0f;
				float.TryParse(serializableVersion[k], out output);
				chopsuey.Add(output);
			}
		}
		return chopsuey;
	}

	private PortraitValues stringListToPortraitValues(List<string> serializableVersion)
	{
		PortraitValues chopsuey = new PortraitValues();
		// A non-empty list is read by fixed position: 0-3 are name, race, gender and class, 4-7
		// palettes, 8 base scale, 9 base X, 10-16 face elements as "id|image|x|y|scale", 17 the
		// unique flag, and 18 onward accessories with a sixth accessoryType field. A null or empty
		// list gives a default PortraitValues.
		if (serializableVersion != null && serializableVersion.Count > 0)
		{
			if (serializableVersion[0] != null)
			{
				chopsuey.pName = serializableVersion[0];
			}
			if (serializableVersion[1] != null)
			{
				chopsuey.race = serializableVersion[1];
			}
			if (serializableVersion[2] != null)
			{
				chopsuey.gender = serializableVersion[2];
			}
			if (serializableVersion[3] != null)
			{
				chopsuey.charClass = serializableVersion[3];
			}
			if (serializableVersion[4] != null)
			{
				int.TryParse(serializableVersion[4], out chopsuey.skinPalette);
			}
			if (serializableVersion[5] != null)
			{
				int.TryParse(serializableVersion[5], out chopsuey.hairPalette);
			}
			if (serializableVersion[6] != null)
			{
				int.TryParse(serializableVersion[6], out chopsuey.eyePalette);
			}
			if (serializableVersion[7] != null)
			{
				int.TryParse(serializableVersion[7], out chopsuey.garbPalette);
			}
			if (serializableVersion[8] != null)
			{
				float.TryParse(serializableVersion[8], out chopsuey.baseScale);
			}
			if (serializableVersion[9] != null)
			{
				int.TryParse(serializableVersion[9], out chopsuey.baseX);
			}
			if (serializableVersion[10] != null)
			{
				string[] splitIt = serializableVersion[10].Split('|');
				chopsuey.head = new PortraitElement();
				chopsuey.head.elementID = splitIt[0];
				chopsuey.head.image = splitIt[1];
				chopsuey.head.elementX = float.Parse(splitIt[2]);
				chopsuey.head.elementY = float.Parse(splitIt[3]);
				chopsuey.head.elementScale = float.Parse(splitIt[4]);
			}
			if (serializableVersion[11] != null)
			{
				string[] splitIt = serializableVersion[11].Split('|');
				chopsuey.hairHornsSpikes = new PortraitElement();
				chopsuey.hairHornsSpikes.elementID = splitIt[0];
				chopsuey.hairHornsSpikes.image = splitIt[1];
				chopsuey.hairHornsSpikes.elementX = float.Parse(splitIt[2]);
				chopsuey.hairHornsSpikes.elementY = float.Parse(splitIt[3]);
				chopsuey.hairHornsSpikes.elementScale = float.Parse(splitIt[4]);
			}
			if (serializableVersion[12] != null)
			{
				string[] splitIt = serializableVersion[12].Split('|');
				chopsuey.eyeL = new PortraitElement();
				chopsuey.eyeL.elementID = splitIt[0];
				chopsuey.eyeL.image = splitIt[1];
				chopsuey.eyeL.elementX = float.Parse(splitIt[2]);
				chopsuey.eyeL.elementY = float.Parse(splitIt[3]);
				chopsuey.eyeL.elementScale = float.Parse(splitIt[4]);
			}
			if (serializableVersion[13] != null)
			{
				string[] splitIt = serializableVersion[13].Split('|');
				chopsuey.eyeR = new PortraitElement();
				chopsuey.eyeR.elementID = splitIt[0];
				chopsuey.eyeR.image = splitIt[1];
				chopsuey.eyeR.elementX = float.Parse(splitIt[2]);
				chopsuey.eyeR.elementY = float.Parse(splitIt[3]);
				chopsuey.eyeR.elementScale = float.Parse(splitIt[4]);
			}
			if (serializableVersion[14] != null)
			{
				string[] splitIt = serializableVersion[14].Split('|');
				chopsuey.nose = new PortraitElement();
				chopsuey.nose.elementID = splitIt[0];
				chopsuey.nose.image = splitIt[1];
				chopsuey.nose.elementX = float.Parse(splitIt[2]);
				chopsuey.nose.elementY = float.Parse(splitIt[3]);
				chopsuey.nose.elementScale = float.Parse(splitIt[4]);
			}
			if (serializableVersion[15] != null)
			{
				string[] splitIt = serializableVersion[15].Split('|');
				chopsuey.mouthSnout = new PortraitElement();
				chopsuey.mouthSnout.elementID = splitIt[0];
				chopsuey.mouthSnout.image = splitIt[1];
				chopsuey.mouthSnout.elementX = float.Parse(splitIt[2]);
				chopsuey.mouthSnout.elementY = float.Parse(splitIt[3]);
				chopsuey.mouthSnout.elementScale = float.Parse(splitIt[4]);
			}
			if (serializableVersion[16] != null)
			{
				string[] splitIt = serializableVersion[16].Split('|');
				chopsuey.hairHornsSpikes2 = new PortraitElement();
				chopsuey.hairHornsSpikes2.elementID = splitIt[0];
				chopsuey.hairHornsSpikes2.image = splitIt[1];
				chopsuey.hairHornsSpikes2.elementX = float.Parse(splitIt[2]);
				chopsuey.hairHornsSpikes2.elementY = float.Parse(splitIt[3]);
				chopsuey.hairHornsSpikes2.elementScale = float.Parse(splitIt[4]);
			}
			if (serializableVersion[17] != null)
			{
				chopsuey.isUniquePortrait = Util.stringToBool(serializableVersion[17], false);
			}
			if (serializableVersion.Count > 18)
			{
				for (int k=18; k<serializableVersion.Count; k++)
				{
					string[] splitIt = serializableVersion[k].Split('|');
					PortraitElement newAccessory = new PortraitElement();
					newAccessory.elementID = splitIt[0];
					newAccessory.image = splitIt[1];
					newAccessory.elementX = float.Parse(splitIt[2]);
					newAccessory.elementY = float.Parse(splitIt[3]);
					newAccessory.elementScale = float.Parse(splitIt[4]);
					newAccessory.accessoryType = splitIt[5];
					chopsuey.accessories.Add(newAccessory);
				}
			}
		}
		return chopsuey;
	}

	private List<UnitTag> stringListToUnitTags(List<string> serializableVersion)
	{
		List<UnitTag> chopsuey = new List<UnitTag>();
		if (serializableVersion != null)
		{
			for (int k=0; k<serializableVersion.Count; k++)
			{
				// Each saved tag string is passed whole to UnitTag; only its first comma field is
				// parsed here, as the source ID.
				List<string> parameters = Util.splitString(serializableVersion[k], ',');
				int fromSource = -999;
				int.TryParse(parameters[0], out fromSource);
				lastTagID++;
				UnitTag newTag = new UnitTag(serializableVersion[k], fromSource, lastTagID);
				chopsuey.Add(newTag);
			}
		}
		return chopsuey;
	}

	private List<SkillTracker> deserializeSkillTrackers(List<string> serializableVersion)
	{
		List<SkillTracker> skillTrackers = new List<SkillTracker>();
		if (serializableVersion != null)
		{
			foreach (string entry in serializableVersion)
			{
				// Each saved entry is handed whole to the SkillTracker constructor.
				skillTrackers.Add(new SkillTracker(entry));
			}
		}
		return skillTrackers;
	}

	private List<SkillProgression> deserializeSkillProgression(List<string> serializableVersion)
	{
		List<SkillProgression> skillProgression = new List<SkillProgression>();
		if (serializableVersion != null)
		{
			foreach (string entry in serializableVersion)
			{
				// Each entry is "level,skill": "5,Fireball" requires level 5, and a missing second
				// field gives "".
				string[] parameters = entry.Split(',');
				string stringA = parameters[0];
				int levelReq = 0;
				int.TryParse(stringA, out levelReq);
				string stringB = "";
				if (parameters.Length > 1)
				{
					stringB = parameters[1];
				}
				skillProgression.Add(new SkillProgression(levelReq, stringB));
			}
		}
		return skillProgression;
	}

	private List<Passive> stringListToPassives(List<string> serializableVersion)
	{
		List<Passive> passyParts = new List<Passive>();
		if (serializableVersion != null)
		{
			for (int k=0; k<serializableVersion.Count; k++)
			{
				// Sixteen '|' fields in fixed order. Field 8 holds '/'-separated stat
				// requirements, each kept as its comma parts; field 14 is a '/' list of added
				// status effects; field 15 holds '/'-separated "key,value" modifiers, and a
				// modifier without a comma is dropped.
				string[] splitIt = serializableVersion[k].Split('|');
				Passive purdeyPart = new Passive();
				purdeyPart.name = splitIt[0];
				purdeyPart.category = splitIt[1];
				purdeyPart.image = splitIt[2];
				purdeyPart.description = splitIt[3];
				purdeyPart.withinRange = new intRng(0, 0);
				purdeyPart.withinRange.Parse(splitIt[4]);
				purdeyPart.targetsAllies = Util.stringToBool(splitIt[5], false);
				purdeyPart.requiredDistance = new intRng(0, 0);
				purdeyPart.requiredDistance.Parse(splitIt[6]);
				purdeyPart.fromAllies = Util.stringToBool(splitIt[7], false);
				List<string> reqStats = Util.splitString(splitIt[8], '/');
				for (int x=0; x<reqStats.Count; x++)
				{
					List<string> statStuff = Util.splitString(reqStats[x], ',');
					purdeyPart.requiredStats.Add(statStuff);
				}
				purdeyPart.affectsType = splitIt[9];
				purdeyPart.affectsName = splitIt[10];
				purdeyPart.costMod = splitIt[11];
				purdeyPart.rangeMod = splitIt[12];
				purdeyPart.powerMod = splitIt[13];
				purdeyPart.addSFX = Util.splitString(splitIt[14], '/');
				Dictionary<string, string> modInfo = new Dictionary<string, string>{};
				List<string> modList = Util.splitString(splitIt[15], '/');
				foreach (string mod in modList)
				{
					List<string> modParams = Util.splitStringInTwo(mod, ',');
					if (modParams.Count > 1)
					{
						string key = modParams[0];
						string thatValue = modParams[1];
						modInfo.Add(key, thatValue);
					}
				}
				purdeyPart.statModifiers = modInfo;
				passyParts.Add(purdeyPart);
			}
		}
		return passyParts;
	}

	private List<NPC> stringListToNPCList(List<string> serializableVersion)
	{
		List<NPC> chopsuey = new List<NPC>();
		if (serializableVersion != null)
		{
			for (int k=0; k<serializableVersion.Count; k++)
			{
				// Eight '|' fields; the name is split in two on '/', and isAlive goes through
				// Util.stringToBool with true as its default.
				string[] splitIt = serializableVersion[k].Split('|');
				NPC newNPC = new NPC();
				newNPC.relation = splitIt[0];
				newNPC.name = Util.splitStringInTwo(splitIt[1], '/');
				newNPC.nickname = splitIt[2];
				newNPC.species = splitIt[3];
				newNPC.gender = splitIt[4];
				newNPC.isAlive = Util.stringToBool(splitIt[5], true);
				newNPC.location = splitIt[6];
				newNPC.assocFeeling = splitIt[7];
				chopsuey.Add(newNPC);
			}
		}
		return chopsuey;
	}

	private List<Item> stringListToItemList(List<string> serializableVersion)
	{
		List<Item> chopsuey = new List<Item>();
		if (serializableVersion != null)
		{
			for (int k=0; k<serializableVersion.Count; k++)
			{
				// Fields 0-17 are required and parsed with int.Parse; 18 and 19 (personal,
				// sellable) come as a pair, and later fields are optional. "~~" in the name is
				// turned back into an apostrophe, and a line with extra fields but no field 21
				// takes the item name as loadID.
				string[] splitIt = serializableVersion[k].Split('|');
				Item newItem = new Item();
				newItem.itemID = int.Parse(splitIt[0]);
				newItem.itemName = splitIt[1].Replace("~~", "\'");
				newItem.useableWith = splitIt[2];
				newItem.commonality = int.Parse(splitIt[3]);
				newItem.value = int.Parse(splitIt[4]);
				newItem.usesRemaining = int.Parse(splitIt[5]);
				newItem.maxUses = int.Parse(splitIt[6]);
				newItem.grantedSkills = splitIt[7];
				newItem.runsScripts = splitIt[8];
				newItem.grantedStatus = splitIt[9];
				newItem.grantedTags = splitIt[10];
				newItem.masteriesReq = splitIt[11];
				newItem.image = splitIt[12];
				newItem.sound = splitIt[13];
				newItem.description = splitIt[14];
				Dictionary<string, int> modInfo = new Dictionary<string, int>{};
				List<string> modList = Util.splitString(splitIt[15], '/');
				foreach (string mod in modList)
				{
					List<string> modParams = Util.splitStringInTwo(mod, ',');
					if (modParams.Count > 1)
					{
						string key = modParams[0];
						int thatValue = int.Parse(modParams[1]);
						modInfo.Add(key, thatValue);
					}
				}
				newItem.statModifiers = modInfo;
				newItem.grantsExperience = int.Parse(splitIt[16]);
				newItem.expScaledAgainstLevel = int.Parse(splitIt[17]);
				if (splitIt.Length > 18)
				{
					newItem.personalItem = Util.stringToBool(splitIt[18], false);
					newItem.sellable = Util.stringToBool(splitIt[19], true);
					if (splitIt.Length > 20)
					{
						newItem.generatedFrom = splitIt[20];
					}
					if (splitIt.Length > 21)
					{
						newItem.loadID = splitIt[21];
					}
					else 
					{
						newItem.loadID = newItem.itemName;
					}
					if (splitIt.Length > 22)
					{
						newItem.removedStatus = splitIt[22];
					}
					if (splitIt.Length > 23)
					{
						newItem.altersEquipment = splitIt[23];
					}
					if (splitIt.Length > 24)
					{
						// Everything from field 24 on is rejoined with '|' and split again, so
						// each remaining field becomes one entry of bookContents.
						newItem.bookContents = Util.splitString(string.Join("|", splitIt, 24, splitIt.Length - 24), '|');
					}
				}
				// maxUses is raised to match when usesRemaining exceeds it: 5 uses left with
				// maxUses 3 gives maxUses 5.
				if (newItem.usesRemaining > newItem.maxUses)
				{
					newItem.maxUses = newItem.usesRemaining;
				}
				chopsuey.Add(newItem);
			}
		}
		return chopsuey;
	}

	private List<Memory> stringListToMemories(List<string> serializableVersion)
	{
		List<Memory> chopsuey = new List<Memory>();
		if (serializableVersion != null)
		{
			for (int k=0; k<serializableVersion.Count; k++)
			{
				// Six '|' fields: days passed, type, where, whom, ally ID and feeling.
				string[] splitIt = serializableVersion[k].Split('|');
				Memory newMemory = new Memory();
				newMemory.daysPassed = int.Parse(splitIt[0]);
				newMemory.type = splitIt[1];
				newMemory.where = splitIt[2];
				newMemory.whom = splitIt[3];
				newMemory.concerningAlly = int.Parse(splitIt[4]);
				newMemory.assocFeeling = splitIt[5];
				chopsuey.Add(newMemory);
			}
		}
		return chopsuey;
	}

	private List<Mood> stringListToMoods(List<string> serializableVersion)
	{
		List<Mood> theseMoods = new List<Mood>();
		if (serializableVersion != null)
		{
			for (int k=0; k<serializableVersion.Count; k++)
			{
				// "name|duration|power", optionally followed by a memory index and a character ID;
				// the base mood comes from Util.getMoodData and then gets the saved values.
				string[] splitIt = serializableVersion[k].Split('|');
				Mood thisMood = Util.getMoodData(splitIt[0], this);
				thisMood.duration = int.Parse(splitIt[1]);
				thisMood.power = int.Parse(splitIt[2]);
				if (splitIt.Length > 3)
				{
					thisMood.tiedToMemory = int.Parse(splitIt[3]);
				}
				if (splitIt.Length > 4)
				{
					thisMood.tiedToChar = int.Parse(splitIt[4]);
				}
				theseMoods.Add(thisMood);
			}
		}
		return theseMoods;
	}

	private List<StatusEffect> stringListToSFXList(List<string> serializableVersion)
	{
		List<StatusEffect> chopsuey = new List<StatusEffect>();
		if (serializableVersion != null)
		{
			for (int k=0; k<serializableVersion.Count; k++)
			{
				// "name|length|power|imposedBy", with all but the name parsed as integers.
				string[] splitIt = serializableVersion[k].Split('|');
				StatusEffect newStatus = new StatusEffect();
				newStatus.name = splitIt[0];
				newStatus.length = int.Parse(splitIt[1]);
				newStatus.power = int.Parse(splitIt[2]);
				newStatus.imposedBy = int.Parse(splitIt[3]);
				chopsuey.Add(newStatus);
			}
		}
		return chopsuey;
	}

	private List<Dictionary<string, string>> stringListToDictionaryList(List<string> serializableVersion)
	{
		List<Dictionary<string, string>> chopsuey = new List<Dictionary<string, string>>();
		if (serializableVersion != null)
		{
			for (int k=0; k<serializableVersion.Count; k++)
			{
				// Empty strings are skipped; otherwise pairs are '^'-separated and each pair is
				// "key`value".
				if (serializableVersion[k].Length > 0)
				{
					string[] splitIt = serializableVersion[k].Split('^');
					Dictionary<string, string> thisDict = new Dictionary<string, string>{};
					foreach (string t in splitIt)
					{
						string[] splitIt2 = t.Split('`');
						string key = splitIt2[0];
						string value = splitIt2[1];
						thisDict.Add(key, value);
					}
					chopsuey.Add(thisDict);
				}
			}
		}
		return chopsuey;
	}

	private Dictionary<int, int> stringListToIntIntDictionary(List<string> serializableVersion)
	{
		Dictionary<int, int> output = new Dictionary<int, int>();
		if (serializableVersion != null)
		{
			foreach (string entry in serializableVersion)
			{
				// Each entry is "key|value" with both parsed as integers; Dictionary.Add throws on
				// a repeated key, as in the other dictionary parsers here.
				string[] splitIt = entry.Split('|');
				int stringA = int.Parse(splitIt[0]);
				int stringB = int.Parse(splitIt[1]);
				output.Add(stringA, stringB);
			}
		}
		return output;
	}

	private Dictionary<string, int> stringListToStringIntDictionary(List<string> serializableVersion)
	{
		Dictionary<string, int> output = new Dictionary<string, int>();
		if (serializableVersion != null)
		{
			foreach (string entry in serializableVersion)
			{
				string[] splitIt = entry.Split('|');
				string stringA = splitIt[0];
				int stringB = int.Parse(splitIt[1]);
				output.Add(stringA, stringB);
			}
		}
		return output;
	}

	private Dictionary<int, string> stringListToIntStringDictionary(List<string> serializableVersion)
	{
		Dictionary<int, string> output = new Dictionary<int, string>();
		if (serializableVersion != null)
		{
			foreach (string entry in serializableVersion)
			{
				string[] splitIt = entry.Split('|');
				int stringA = int.Parse(splitIt[0]);
				string stringB = splitIt[1];
				output.Add(stringA, stringB);
			}
		}
		return output;
	}

	private Dictionary<string, string> stringListToStringStringDictionary(List<string> serializableVersion)
	{
		Dictionary<string, string> output = new Dictionary<string, string>();
		if (serializableVersion != null)
		{
			foreach (string entry in serializableVersion)
			{
				// lifeSkill entries use a backtick, not '|', between key and value.
				string[] splitIt = entry.Split('`');
				string stringA = splitIt[0];
				string stringB = splitIt[1];
				output.Add(stringA, stringB);
			}
		}
		return output;
	}

	private Dictionary<string, List<string>> stringListToStringStringListDictionary(List<string> serializableVersion)
	{
		Dictionary<string, List<string>> output = new Dictionary<string, List<string>>();
		if (serializableVersion != null)
		{
			foreach (string entry in serializableVersion)
			{
				// "type|a/b/c" becomes type mapped to [a, b, c].
				string[] splitIt = entry.Split('|');
				string stringA = splitIt[0];
				List<string> stringBList = Util.splitString(splitIt[1], '/');
				List<string> newStringBList = new List<string>();
				for (int j=0; j<stringBList.Count; j++)
				{
					newStringBList.Add(stringBList[j]);
				}
				output.Add(stringA, newStringBList);
			}
		}
		return output;
	}

	private Dictionary<string, List<int>> stringListToStringIntListDictionary(List<string> serializableVersion)
	{
		Dictionary<string, List<int>> output = new Dictionary<string, List<int>>();
		if (serializableVersion != null)
		{
			foreach (string entry in serializableVersion)
			{
				// "name|3/0" becomes name mapped to [3, 0]; only index 0 is used by the project
				// methods.
				string[] splitIt = entry.Split('|');
				string stringA = splitIt[0];
				List<string> theString = Util.splitString(splitIt[1], '/');
				List<int> intList = new List<int>();
				for (int j=0; j<theString.Count; j++)
				{
					intList.Add(int.Parse(theString[j]));
				}
				output.Add(stringA, intList);
			}
		}
		return output;
	}
}
