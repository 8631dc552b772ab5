/*
 * Static helpers for portrait accessory lookups, undoing and removing status effects on a
 * character's stat dictionary, scoring how much a status is worth to a target, computing salary,
 * building default stat and equipment tables, describing morale, and working out promotion options
 * and what a promotion would change. The two portrait lookups share the portraitData list, so
 * setPortraitData has to have stored a list before getAccessories or findPortraitDataPos scan it.
 * Status reversal adds or subtracts each status's power on named stats, and all of those names are
 * keys that getDefaultUnitStats creates. getChangesForPromotion compares a unit with a cloned copy
 * adjusted to the new class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Audio;
using UnityEngine.UI;
using TMPro;

public static partial class Util
{
//##########\\
///GRAPHICS\\\
////////////\\\\
	public static void setPortraitData(List<HeadElementPositions> newPortraitData) {
		Logger.Log("running setPortraitData() in Util; newPortraitData.Count = " + newPortraitData.Count.ToString());
		// Stores the list by reference and replaces any earlier one. getAccessories and
		// findPortraitDataPos both scan whatever list was stored here last, so later changes the
		// caller makes to that same list show up in those lookups.
		portraitData = newPortraitData;
	}

	/// <summary>
	/// Collects accessory elements from every portrait entry that matches race and headID, and
	/// whose gender matches or is "Either". The scan does not stop at the first match, so several
	/// matching entries all contribute. Both loops count down, so results come out in reverse list
	/// order. When nothing matches, the method returns an empty list.
	/// </summary>
	public static List<PortraitElement> getAccessories(string race, string gender, string headID, string charClass) {
		List<PortraitElement> accessoriesNeededForClass = new List<PortraitElement>();
		for (int elementInstanceC = portraitData.Count-1; elementInstanceC > -1; elementInstanceC--) {
			HeadElementPositions headElementPosA = portraitData[elementInstanceC];
			if (headElementPosA.race == race) {
				if (headElementPosA.gender == gender || headElementPosA.gender == "Either") {
					if (headElementPosA.headID == headID) {
						for (int elementInstanceD = headElementPosA.elementsWithPositions.Count-1; elementInstanceD > -1; elementInstanceD--) {
							// Elements with a null accessoryType are never added.
							if (headElementPosA.elementsWithPositions[elementInstanceD].accessoryType != null) {
								// Quiver and ForeheadBand elements are never returned, whatever
								// the class.
								if (headElementPosA.elementsWithPositions[elementInstanceD].accessoryType != "Quiver" && headElementPosA.elementsWithPositions[elementInstanceD].accessoryType != "ForeheadBand") {
									if (headElementPosA.elementsWithPositions[elementInstanceD].accessoryType != "NecklaceChokerBandana") {
										accessoriesNeededForClass.Add(headElementPosA.elementsWithPositions[elementInstanceD]);
									}
									else {
										// A NecklaceChokerBandana is kept only for classes outside
										// this list. For example, charClass "Spearman" drops it,
										// while any class name not listed keeps it.
										if (charClass != "Bowman" && charClass != "Cavalier" && charClass != "Cryokineticist" && charClass != "Skiakineticist" && charClass != "Spearman" && charClass != "Swordsman") {
											accessoriesNeededForClass.Add(headElementPosA.elementsWithPositions[elementInstanceD]);
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return accessoriesNeededForClass;
	}
	
	/// <summary>
	/// Scans from the end and stops at the first hit, so it returns the last matching entry in
	/// portraitData, or null when none match. With isUnique false, an entry must match species,
	/// headID and gender (or "Either"). With isUnique true, only headID is compared, and species
	/// and gender are ignored.
	/// </summary>
	public static HeadElementPositions findPortraitDataPos(bool isUnique, string species, string gender, string headID) {
		HeadElementPositions currentPortraitData = null;
		for (int elementInstanceB = portraitData.Count-1; elementInstanceB > -1; elementInstanceB--) {
			HeadElementPositions headElementPosA = portraitData[elementInstanceB];
			if (isUnique == false) {
				if (headElementPosA.race == species && (headElementPosA.gender == gender || headElementPosA.gender == "Either") && headElementPosA.headID == headID) {
					currentPortraitData = headElementPosA;
					break;
				}	
			}
			else {
				if (headElementPosA.headID == headID) {
					currentPortraitData = headElementPosA;
					break;
				}	
			}
			
		}
		return currentPortraitData;
	}
//############\\
///STATUS UTIL\\\
//############\\
	public static LoadedCharacter reverseStatusEffect(StatusEffect sfx, LoadedCharacter unitData) {
		// Undoes one status effect's stat change without taking the status off the unit. The
		// object passed in is modified and returned. Names not listed fall through and leave the
		// unit unchanged. Stats are read with the dictionary indexer, so a unit missing any stat
		// key named here throws KeyNotFoundException.
		Logger.Log("running reverseStatusEffect() in Util; " + sfx.name + " for " + unitData.getName());
		if (sfx.name == "Slowed") {
			unitData.stats["Speed"] += sfx.power;
			unitData.stats["Max Steps"] += sfx.power;
		}
		else if (sfx.name == "Move Bonus") {
			unitData.stats["Speed"] -= sfx.power;
			unitData.stats["Max Steps"] -= sfx.power;
		}
		else if (sfx.name == "Focused") {
			unitData.stats["Psy"] -= sfx.power;
		}
		else if (sfx.name == "Lucid") {
			unitData.stats["Psy"] -= sfx.power;
			// Reflexes drops by a fixed 1, not by power, so Lucid at power 3 takes away 3 Psy and
			// 1 Reflexes.
			unitData.stats["Reflexes"] -= 1;
		}
		else if (sfx.name == "Clarity") {
			unitData.stats["Accuracy"] -= sfx.power;
		}
		else if (sfx.name == "Clouded") {
			unitData.stats["Psy"] += sfx.power;
		}
		else if (sfx.name == "Frozen") {
			unitData.stats["Pierce Res."] -= sfx.power;
			unitData.stats["Slash Res."] -= sfx.power;
			// Frozen is not a plain mirror. Pierce and Slash drop by power while Crush rises by
			// half of it passed through roundToInt, so power 4 gives -4, -4 and +2.
			unitData.stats["Crush Res."] += roundToInt(0.5f * sfx.power);
		}
		else if (sfx.name == "Strengthened") {
			unitData.stats["Strength"] -= sfx.power;
		}
		else if (sfx.name == "Weakened") {
			unitData.stats["Strength"] += sfx.power;
		}
		else if (sfx.name == "Softened") {
			unitData.stats["Pierce Res."] += sfx.power;
			unitData.stats["Slash Res."] += sfx.power;
			unitData.stats["Crush Res."] += sfx.power;
		}
		else if (sfx.name == "Hardened") {
			unitData.stats["Pierce Res."] -= sfx.power;
			unitData.stats["Slash Res."] -= sfx.power;
			unitData.stats["Crush Res."] -= sfx.power;
		}
		else if (sfx.name == "Blinded") {
			unitData.stats["Accuracy"] += sfx.power;
		}
		else if (sfx.name == "Shining") {
			unitData.stats["Dodge"] -= sfx.power;
		}
		else if (sfx.name == "Alert") {
			unitData.stats["Counter Limit"] -= sfx.power;
			unitData.stats["Reflexes"] -= sfx.power;
		}
		else if (sfx.name == "Distracted") {
			unitData.stats["Counter Limit"] += sfx.power;
			unitData.stats["Reflexes"] += sfx.power;
		}
		else if (sfx.name == "Heavy") {
			// Heavy and Levitating restore defaultMoveType rather than a stored value. Unlike the
			// matching branch in removeStatus, this Heavy branch leaves Max Steps as it is.
			unitData.moveType = unitData.defaultMoveType;
		}
		else if (sfx.name == "Levitating") {
			unitData.moveType = unitData.defaultMoveType;
		}
		else if (sfx.name == "Stunned") {
			unitData.stats["Drowning Res."] += sfx.power;
		}
		return unitData;
	}

	/// <summary>
	/// Reverses every instance that getStatus returns for statusName and requireLength (-1 by
	/// default), then deletes statuses of that type. For example, two Slowed instances of power 1
	/// and 2 give Speed and Max Steps +3 in total. The deletion call receives only the name, not
	/// requireLength.
	/// </summary>
	public static LoadedCharacter removeStatus(LoadedCharacter unitData, string statusName, int requireLength = -1) {
		List<StatusEffect> foundEffects = unitData.getStatus(statusName, requireLength);
		Logger.Log("running removeStatus() in Util; " + foundEffects.Count.ToString() + " instances of " + statusName + " to remove from " + unitData.getName());
		// These branches match reverseStatusEffect one for one, apart from Heavy. A new or changed
		// status therefore needs the same edit in both methods to keep them agreeing.
		foreach(StatusEffect statFX in foundEffects) {
			Logger.Log("   - removing " + statFX.name + " with power " + statFX.power.ToString());
			
			//before removing statuses, we must check and adjust based on stat effects...
			if (statFX.name == "Slowed") {
				unitData.stats["Speed"] += statFX.power;
				unitData.stats["Max Steps"] += statFX.power;
			}
			else if (statFX.name == "Move Bonus") {
				unitData.stats["Speed"] -= statFX.power;
				unitData.stats["Max Steps"] -= statFX.power;
			}
			else if (statFX.name == "Focused") {
				unitData.stats["Psy"] -= statFX.power;
			}
			else if (statFX.name == "Lucid") {
				unitData.stats["Psy"] -= statFX.power;
				unitData.stats["Reflexes"] -= 1;
			}
			else if (statFX.name == "Clarity") {
				unitData.stats["Accuracy"] -= statFX.power;
			}
			else if (statFX.name == "Clouded") {
				unitData.stats["Psy"] += statFX.power;
			}
			else if (statFX.name == "Frozen") {
				unitData.stats["Pierce Res."] -= statFX.power;
				unitData.stats["Slash Res."] -= statFX.power;
				unitData.stats["Crush Res."] += roundToInt(0.5f * statFX.power);
			}
			else if (statFX.name == "Strengthened") {
				unitData.stats["Strength"] -= statFX.power;
			}
			else if (statFX.name == "Weakened") {
				unitData.stats["Strength"] += statFX.power;
			}
			else if (statFX.name == "Softened") {
				unitData.stats["Pierce Res."] += statFX.power;
				unitData.stats["Slash Res."] += statFX.power;
				unitData.stats["Crush Res."] += statFX.power;
			}
			else if (statFX.name == "Hardened") {
				unitData.stats["Pierce Res."] -= statFX.power;
				unitData.stats["Slash Res."] -= statFX.power;
				unitData.stats["Crush Res."] -= statFX.power;
			}
			else if (statFX.name == "Blinded") {
				unitData.stats["Accuracy"] += statFX.power;
			}
			else if (statFX.name == "Shining") {
				unitData.stats["Dodge"] -= statFX.power;
			}
			else if (statFX.name == "Alert") {
				unitData.stats["Counter Limit"] -= statFX.power;
				unitData.stats["Reflexes"] -= statFX.power;
			}
			else if (statFX.name == "Distracted") {
				unitData.stats["Counter Limit"] += statFX.power;
				unitData.stats["Reflexes"] += statFX.power;
			}
			else if (statFX.name == "Heavy") {
				unitData.moveType = unitData.defaultMoveType;
				// Heavy does not restore a stored delta. Max Steps is rebuilt from Speed, which
				// already reflects any remaining Slowed power, so Speed 4 with Slowed 2 gives Max Steps 4.
				int statNumA = unitData.stats["Speed"];
				unitData.stats["Max Steps"] = statNumA;
			}
			else if (statFX.name == "Levitating") {
				unitData.moveType = unitData.defaultMoveType;
			}
			else if (statFX.name == "Stunned") {
				unitData.stats["Drowning Res."] += statFX.power;
			}
		}
		
		// Deletion comes after the loop, once every found instance has been reversed.
		unitData.removeStatusesOfType(statusName);
		return unitData;
	}
	
//#########\\
///SUPPORT\\\
//#########\\
	public static float getStatusEffectValue(string statFX, LoadedCharacter targetData = null) {
		float statusEffectValue = 0f;
		bool isImmune = false;
		if (targetData != null) {
			bool isImmuneToStatusEffect = targetData.isImmuneToStatus(statFX);
			if (isImmuneToStatusEffect == true) {
				isImmune = true;
			}
		}
		// An immune target skips every branch, so the result stays 0 and the repeat discount below
		// never runs.
		if (isImmune == false) {
			if (statFX == "Alert") {
				statusEffectValue = 0.2f;
			}
			else if (statFX == "Back Guarded") {
				statusEffectValue = 0.2f;
			}
			else if (statFX == "Blinded") {
				statusEffectValue = -0.50f;
			}
			else if (statFX == "Burning") {
				statusEffectValue = -0.75f;
			}
			else if (statFX == "Clarity") {
				statusEffectValue = 0.2f;
			}
			else if (statFX == "Clouded") {
				statusEffectValue = -0.50f;
				if (targetData != null) {
					// Clouded, Focused and Lucid score 0 on any target whose hasPsySkills returns
					// false.
					if (targetData.hasPsySkills() == false) {
						statusEffectValue = 0f;
					}
				}	
			}
			else if (statFX == "Defending") {
				statusEffectValue = 0.15f;
			}
			else if (statFX == "Distracted") {
				statusEffectValue = -0.25f;
				if (targetData != null) {
					// Distracted drops to 0 only when both checks hold: the unit cannot
					// counterattack and has Reflexes below 1. A unit meeting just one of them
					// still scores -0.25.
					if (targetData.canCounterAttack() == false && targetData.getReflexes() < 1) {
						statusEffectValue = 0f;
					}
				}
			}
			else if (statFX == "Enthralled") {
				statusEffectValue = -0.75f;
			}
			else if (statFX == "Focused") {
				statusEffectValue = 0.50f;
				if (targetData != null) {
					if (targetData.hasPsySkills() == false) {
						statusEffectValue = 0f;
					}
				}	
			}
			else if (statFX == "Frozen") {
				statusEffectValue = -0.75f;
			}
			else if (statFX == "Hardened") {
				statusEffectValue = 0.50f;
			}
			else if (statFX == "Heavy") {
				statusEffectValue = -0.50f;
				if (targetData != null) {
					// Heavy keeps its score only on a unit whose moveType is Flying, while
					// Levitating below keeps its score only on a unit that is not Flying.
					if (targetData.moveType != "Flying") {
						statusEffectValue = 0f;
					}
				}	
			}
			else if (statFX == "Hidden") {
				statusEffectValue = 0.5f;
			}
			else if (statFX == "Immobilized") {
				statusEffectValue = -0.50f;
			}
			else if (statFX == "Levitating") {
				statusEffectValue = 0.25f;
				if (targetData != null) {
					if (targetData.moveType == "Flying") {
						statusEffectValue = 0f;
					}
				}
			}
			else if (statFX == "Lucid") {
				statusEffectValue = 0.50f;
				if (targetData != null) {
					if (targetData.hasPsySkills() == false) {
						statusEffectValue = 0f;
					}
				}	
			}
			else if (statFX == "Move Bonus") {
				statusEffectValue = 0.50f;
			}
			else if (statFX == "Disarmed") {
				statusEffectValue = -0.50f;
				if (targetData != null) {	
					// Disarmed is worth nothing when the Weapon Hand slot holds -1, the value
					// getDefaultEquipment gives an empty slot, or when the unit cannot
					// counterattack.
					if (targetData.inEquipmentSlot("Weapon Hand") == -1) {
						statusEffectValue = 0f;
					}
					else if (targetData.canCounterAttack() == false) {
						statusEffectValue = 0f;
					}
				}
			}
			else if (statFX == "New Turn") {
				// With no target, New Turn scores 0.75. With a target, it scores 1 if turnEnded is
				// true and 0 otherwise.
				statusEffectValue = 0.75f;
				if (targetData != null) {	
					if (targetData.turnEnded == true) {
						statusEffectValue = 1f;
					}
					else {
						statusEffectValue = 0f;
					}
				}
			}
			else if (statFX == "Poisoned") {
				statusEffectValue = -0.50f;
			}
			else if (statFX == "Preempting") {
				statusEffectValue = 0.50f;
			}
			else if (statFX == "Regenerating") {
				statusEffectValue = 0.55f;
			}
			else if (statFX == "Shining") {
				statusEffectValue = 0.50f;
			}
			else if (statFX == "Sick") {
				statusEffectValue = -0.30f;
			}
			else if (statFX == "Slowed") {
				statusEffectValue = -0.50f;
			}
			else if (statFX == "Softened") {
				statusEffectValue = -0.35f;
			}
			else if (statFX == "Strengthened") {
				statusEffectValue = 0.30f;
				if (targetData != null) {
					if (targetData.hasStrengthSkills() == false) {
						statusEffectValue = 0f;
					}
				}	
			}
			else if (statFX == "Stunned") {
				statusEffectValue = -0.65f;
			}
			else if (statFX == "Weakened") {
				statusEffectValue = -0.50f;
				if (targetData != null) {
					if (targetData.hasStrengthSkills() == false) {
						statusEffectValue = 0f;
					}
				}
			}
			else if (statFX == "Extinguished") { //metastatus
				// Each metastatus scores only when the target has the status named in its
				// hasStatus check. With no target, it stays 0.
				statusEffectValue = 0f;
				if (targetData != null) {
					if (targetData.hasStatus("Burning", -1) == true) {
						statusEffectValue = 0.75f;
					}
				}
			}
			else if (statFX == "Thawed") { //metastatus
				statusEffectValue = 0f;
				if (targetData != null) {
					if (targetData.hasStatus("Frozen", -1) == true) {
						statusEffectValue = 0.75f;
					}
				}
			}
			else if (statFX == "Unslowed") { //metastatus
				statusEffectValue = 0f;
				if (targetData != null) {
					if (targetData.hasStatus("Slowed", -1) == true) {
						statusEffectValue = 0.5f;
					}
				}
			}
			else if (statFX == "Unblinded") { //metastatus
				statusEffectValue = 0f;
				if (targetData != null) {
					if (targetData.hasStatus("Blinded", -1) == true) {
						statusEffectValue = 0.5f;
					}
				}
			}
			else if (statFX == "Neutralized") { //metastatus
				statusEffectValue = 0f;
				if (targetData != null) {
					if (targetData.hasStatus("Poisoned", -1) == true) {
						statusEffectValue = 0.5f;
					}
				}
			}
			// Repeats are discounted: a target already holding the same status scores a quarter,
			// so Slowed goes from -0.5 to -0.125. For a metastatus, this check looks for the
			// metastatus name itself, not the status it tests for above.
			if (statusEffectValue != 0f) {
				if (targetData != null) {
					if (targetData.hasStatus(statFX, -1) == true) {
						statusEffectValue *= 0.25f;
					}
				}
			}
		}
		return statusEffectValue;
	}
//#######################\\
///CALC AND DEFAULT STATS\\\
//#######################\\
	public static int calculateSalary(List<string> raceAndGender,
									  string _charClass,
									  Dictionary<string,int> _stats,
									  int promotedLevels,
									  int percentageMultiplier) {
		// Builds a salary from the class's baseSalary plus weighted stats, then scales it by
		// Materialism, the species modifier and percentageMultiplier in that order, applying
		// roundToInt after each step. For example, base 100 plus a Speed weight of 10 at Speed 6
		// adds (6-4)*10 = 20; Materialism 150 gives 180; a species modifier of 1 keeps 180; and
		// percentageMultiplier 50 gives 90.
		Logger.Log("running calculateSalary(); percentageMultiplier = " + percentageMultiplier.ToString());
		int salary = 0;
		CharClass charClassData = getCharClass(_charClass);
		// A class lookup named NOT FOUND is replaced by the UNIVERSAL VALUES entry.
		if (charClassData.name == "NOT FOUND") {
			charClassData = getCharClass("UNIVERSAL VALUES");
		}
		salary = charClassData.baseSalary;
		// Each entry pairs a stat name with a float weight, and each weighted stat is rounded
		// separately before it is added.
		foreach(KeyValuePair<string, float> entry_i in charClassData.salaryStatVals) {
			bool statFound = false;
			int totalResist = 0;
			// The key "Res." sums every stat whose name contains "Res.", so Pierce 2, Slash 1 and
			// Heat 3 give 6 before the weight is applied.
			if (entry_i.Key == "Res.") {
				foreach(KeyValuePair<string, int> entry_j in _stats) {
					if (entry_j.Key.Contains("Res.")) {
						statFound = true;
						totalResist = totalResist + entry_j.Value;
					}
				}
			}
			else {
				foreach(KeyValuePair<string, int> entry_j in _stats) {
					if (entry_j.Key == entry_i.Key) {
						totalResist = totalResist + entry_j.Value;
						statFound = true;
						break;
					}
				}
			}
			// Speed counts only above 4 and Accuracy only above 100, so lower values reduce the
			// salary. Level gets promotedLevels added on top of the stored Level.
			if (entry_i.Key == "Speed") {
				totalResist = totalResist - 4;
			}
			else if (entry_i.Key == "Accuracy") {
				totalResist = totalResist - 100;
			}
			else if (entry_i.Key == "Level") {
				totalResist = totalResist + promotedLevels;
			}
			// A weighted stat the unit does not have adds nothing, even though an offset above has
			// already changed totalResist.
			if (statFound == true) {
				salary = salary + roundToInt(totalResist*entry_i.Value);
			}
		}
		Logger.Log("   with class base of " + charClassData.baseSalary.ToString() + " and stats factored in, salary = " + salary.ToString());

		if (_stats.ContainsKey("Materialism") == true) {
			// Materialism acts as a percentage, so the default of 100 from getDefaultUnitStats
			// leaves salary unchanged.
			salary = roundToInt(_stats["Materialism"] * 0.01f * salary);
			Logger.Log("   factoring in Materialism, salary becomes float value " + salary.ToString());
		}

		// The first element of raceAndGender is taken as the species name, so an empty list
		// throws. An unknown species skips the modifier.
		Species speciesData = getSpecies(raceAndGender[0]);
		if (speciesData.name != "NOT FOUND") {
			salary = roundToInt(salary*speciesData.baseSalaryModifier);
		}

		// percentageMultiplier is also a percentage, so 100 returns the salary as already
		// computed.
		salary = roundToInt(salary * percentageMultiplier * 0.01f);
		Logger.Log("   applying percentageMultiplier " + percentageMultiplier.ToString() + ", final salary = " + salary.ToString());
		return salary;
		
	}

	public static Dictionary<string,int> getDefaultUnitStats() {
		// Returns a new dictionary on each call, so callers can change it freely. It holds every
		// stat key that removeStatus and reverseStatusEffect index into, so units built from it do
		// not throw on those lookups.
		Dictionary<string,int> statsToCreate = new Dictionary<string, int>();
		statsToCreate.Add("Level",1);
		statsToCreate.Add("PromotionLevels"	,0);
		statsToCreate.Add("Experience"		,0);
		statsToCreate.Add("Aptitude"		,0);
		statsToCreate.Add("Stat Gain"		,2);
		statsToCreate.Add("Morale"			,0);
		statsToCreate.Add("Damage"			,0);
		statsToCreate.Add("Wound Level"		,0);
		statsToCreate.Add("Drain"			,0);
		statsToCreate.Add("Steps Taken"		,0);
		statsToCreate.Add("Counters Used"	,0);
		statsToCreate.Add("Reflexes Used"	,0);
		statsToCreate.Add("Pushable"		,1);
		statsToCreate.Add("Health"			,0);
		statsToCreate.Add("Energy"			,0);
		statsToCreate.Add("Strength"		,0);
		statsToCreate.Add("Psy"				,0);
		statsToCreate.Add("Speed"			,0);
		statsToCreate.Add("Max Steps"		,0);
		statsToCreate.Add("Dodge"			,0);
		statsToCreate.Add("Accuracy"		,0);
		statsToCreate.Add("Counter Limit"	,0);
		statsToCreate.Add("Perception"		,5);
		statsToCreate.Add("Reflexes"		,0);
		statsToCreate.Add("Pierce Res."		,0);
		statsToCreate.Add("Slash Res."		,0);
		statsToCreate.Add("Crush Res."		,0);
		statsToCreate.Add("Mental Res."		,0);
		statsToCreate.Add("Heat Res."		,0);
		statsToCreate.Add("Cold Res."		,0);
		statsToCreate.Add("Shadow Res."		,0);
		statsToCreate.Add("Light Res."		,0);
		statsToCreate.Add("Poison Res."		,0);
		statsToCreate.Add("Drowning Res."	,0);
		statsToCreate.Add("Appetite"		,0);
		statsToCreate.Add("Salary"			,0);
		statsToCreate.Add("Recovery Rate"	,25);
		statsToCreate.Add("Materialism"		,100);
		statsToCreate.Add("Leadership"		,6);
		return statsToCreate;
	}

//###############\\
///INFO HANDLING\\\
//###############\\
	public static string getMoraleString(int moraleValue) {
		// The table is rebuilt on every call and covers morale from -10 to 10 only. For any other
		// value, TryGetValue sets returnStr to null, so the method returns null rather than an
		// empty string.
		Dictionary<int,string> moraleStrings = new Dictionary<int, string>();
		moraleStrings.Add(-10, "Abysmal (-20% attack/skill power, risk of quitting)");
		moraleStrings.Add(-9, "Bad (-20% attack/skill power)");
		moraleStrings.Add(-8, "Bad (-20% attack/skill power)");
		moraleStrings.Add(-7, "Bad (-20% attack/skill power)");
		moraleStrings.Add(-6, "Poor (-10% attack/skill power)");
		moraleStrings.Add(-5, "Poor (-10% attack/skill power)");
		moraleStrings.Add(-4, "Poor (-10% attack/skill power)");
		moraleStrings.Add(-3, "Adequate (no effect)");
		moraleStrings.Add(-2, "Adequate (no effect)");
		moraleStrings.Add(-1, "Adequate (no effect)");
		moraleStrings.Add(0, "Adequate (no effect)");
		moraleStrings.Add(1, "Good (+1 energy regen)");
		moraleStrings.Add(2, "Good (+1 energy regen)");
		moraleStrings.Add(3, "Good (+1 energy regen)");
		moraleStrings.Add(4, "Great (+1 energy regen; +10% attack/skill power)");
		moraleStrings.Add(5, "Great (+1 energy regen; +10% attack/skill power)");
		moraleStrings.Add(6, "Great (+1 energy regen; +10% attack/skill power)");
		moraleStrings.Add(7, "Fantastic (+1 energy regen; +20% attack/skill power)");
		moraleStrings.Add(8, "Fantastic (+1 energy regen; +20% attack/skill power)");
		moraleStrings.Add(9, "Fantastic (+1 energy regen; +20% attack/skill power)");
		moraleStrings.Add(10, "Incredible (+1 energy regen; +20% attack/skill power, reputation boost)");
		string returnStr = "";
		moraleStrings.TryGetValue(moraleValue, out returnStr);
		return returnStr;
	}

	public static bool didCharacterUseItemSkill(LoadedCharacter unitData, Item item) {
		// Returns true as soon as any entry of skillsUsed appears in grantedSkills, which is one
		// '/'-separated string; for example, "Slash/Parry" with a used "Parry" gives true. A null
		// grantedSkills, a null skillsUsed or an empty skillsUsed list gives false.
		bool skillOnItemUsed = false;
		if (item.grantedSkills != null && unitData.skillsUsed != null) {
			if (unitData.skillsUsed.Count > 0) {
				List<string> skillsOnItem = Util.splitString(item.grantedSkills, '/');
				for (int skillInstance = 0; skillInstance < unitData.skillsUsed.Count; skillInstance++) {
					if (isStringInList(skillsOnItem, unitData.skillsUsed[skillInstance]) == true) {
						skillOnItemUsed = true;
						break;
					}
				}
			}
		}
		return skillOnItemUsed;
	}

	public static Dictionary<string, int> getDefaultEquipment() {
		// Every slot starts at -1, which getStatusEffectValue reads as an empty Weapon Hand when
		// scoring Disarmed. A fresh dictionary is returned on each call.
		Dictionary<string,int> startSlots = new Dictionary<string, int>();
		startSlots.Add("Weapon Hand", -1);
		startSlots.Add("Off Hand", -1);
		startSlots.Add("Head", -1);
		startSlots.Add("Neck", -1);
		startSlots.Add("Torso", -1);
		startSlots.Add("Back", -1);
		startSlots.Add("Feet", -1);
		startSlots.Add("Accessory", -1);
		return startSlots;
	}
	
	public static List<CharClass> getPromotionOptions(LoadedCharacter unitData, bool forcePromotion = false) {
		// Looks up each name in the current class's promotionOptions and skips any that come back
		// NOT FOUND. With forcePromotion, every found class is accepted regardless of level.
		// Otherwise, a non-range reqLvl accepts a level at or above reqLvl.min, and a ranged
		// reqLvl accepts the level only if Contains returns true. For example, level 5 passes a
		// min of 5 but fails a range whose Contains(5) is false.
		Logger.Log("running getPromotionOptions() in Util for " + unitData.getName() + " the " + unitData.charClass);
		List<CharClass> validOptions = new List<CharClass>();
		CharClass unitCharClassData = Util.getCharClass(unitData.charClass);
		int unitCurrentLevel = unitData.getLevel();
		// Null promotionOptions logs an error and returns an empty list. A current class named NOT
		// FOUND also returns an empty list.
		if (unitCharClassData.promotionOptions != null) {
			Logger.Log("  " + unitData.getName() + " is at level " + unitCurrentLevel.ToString() + " in the " + unitData.charClass + " class; checking " + unitCharClassData.promotionOptions.Count.ToString() + " total class promotion options");
			if (unitCharClassData.name != "NOT FOUND") {
				for (int i = 0; i < unitCharClassData.promotionOptions.Count; i++) {
					CharClass nextClass = Util.getCharClass(unitCharClassData.promotionOptions[i]);
					if (nextClass.name != "NOT FOUND") {
						if (forcePromotion == true) {
							validOptions.Add(nextClass);
							Logger.Log("     ignoring min level for promotion option " + i.ToString() + ": " + nextClass.name);
						}
						else if (unitCurrentLevel >= nextClass.reqLvl.min && nextClass.reqLvl.isARange == false) {
							validOptions.Add(nextClass);
							Logger.Log("     exceeds min level for promotion option " + i.ToString() + ": " + nextClass.name);
						}
						else if (nextClass.reqLvl.Contains(unitCurrentLevel) && nextClass.reqLvl.isARange == true) {
							validOptions.Add(nextClass);
							Logger.Log("     within level range for promotion option " + i.ToString() + ": " + nextClass.name);
						}
					}
				}
				if (unitCharClassData.promotionOptions.Count == 0) {
					Logger.Log("     ... " + unitData.getName() + " has no available class promotion options.");
				}
			}
		}
		else {
			Logger.Log("ERROR: " + unitData.getName() + " is at level " + unitCurrentLevel.ToString() + " in the " + unitData.charClass + " class, but class promotion options are null!");
		}
		return validOptions;
	}
	
	public static List<List<string>> getChangesForPromotion(LoadedCharacter unitData, string newClass) {
		// Reports what switching to newClass would change by running adjustUnitDataForNewClass on
		// a cloneUnit copy and comparing the copy with unitData. Each row is three strings: a kind
		// (stat, skill, tag, mastery or counterattack), a name, and display text.
		Logger.Log("running getChangesForPromotion() in Util; checking changes to " + unitData.getName() + " from switch to " + newClass);
		List<List<string>> gainedStats = new List<List<string>>();
		Dictionary<string,int> differenceInStats = new Dictionary<string, int>();
		LoadedCharacter preview = Util.cloneUnit(unitData);
		preview = Util.adjustUnitDataForNewClass(preview, newClass);
		// Differences are taken only over keys in the preview's baseStats. A key missing from the
		// original counts from 0, and keys found only in the original are not reported.
		foreach(KeyValuePair<string,int> entry_i in preview.baseStats) {
			string keyName = entry_i.Key;
			int val = entry_i.Value;
			if (unitData.baseStats.ContainsKey(keyName) == true) {
				int existingVal = unitData.baseStats[keyName];
				differenceInStats.Add(keyName,val-existingVal);
			}
			else {
				differenceInStats.Add(keyName,val);
			}
		}
		foreach(KeyValuePair<string,int> entry_i in differenceInStats) {
			string printVal = "";
			// Unchanged stats are left out. Strength going from 5 to 7 gives the row stat,
			// Strength, "+2 (7)". Dropping to 4 gives "-1 (4)", because the negative number
			// already carries its sign.
			if(entry_i.Value < 0) {
				printVal = entry_i.Value.ToString() + " (" + preview.baseStats[entry_i.Key].ToString() + ")";
				gainedStats.Add(new List<string>{"stat",entry_i.Key,printVal});
			}
			else if(entry_i.Value > 0) {
				printVal = "+" + entry_i.Value.ToString() + " (" + preview.baseStats[entry_i.Key].ToString() + ")";
				gainedStats.Add(new List<string>{"stat",entry_i.Key,printVal});
			}
		}
		// Each entry of these culled lists becomes a row whose name and display text are the same
		// string, with " Tag", " Mastery" or " Counterattack" appended for the last three kinds.
		List<string> missingSkills = Util.cullListByList(preview.skills, unitData.skills, false);
		List<UnitTag> missingTags = Util.cullTagsByTags(preview.tags, unitData.tags, false);
		List<string> missingMasteries = Util.cullListByList(preview.masteries, unitData.masteries, false);
		List<string> missingCounterAttacks = Util.cullListByList(preview.counterAttacks, unitData.counterAttacks, false);
		for (int i = 0; i < missingSkills.Count; i++) {
			gainedStats.Add(new List<string>{"skill",missingSkills[i],missingSkills[i]});
		}
		for (int i = 0; i < missingTags.Count; i++) {
			gainedStats.Add(new List<string>{"tag",missingTags[i].ToString() + " Tag",missingTags[i].ToString() + " Tag"});
		}
		for (int i = 0; i < missingMasteries.Count; i++) {
			gainedStats.Add(new List<string>{"mastery",missingMasteries[i] + " Mastery",missingMasteries[i] + " Mastery"});
		}
		for (int i = 0; i < missingCounterAttacks.Count; i++) {
			gainedStats.Add(new List<string>{"counterattack",missingCounterAttacks[i] + " Counterattack",missingCounterAttacks[i] + " Counterattack"});
		}
		return gainedStats;
	}

	public static string statChangeToString(int startValue, int endValue) {
		// Places the TextMeshPro inline sprite tag with index 5 between the two numbers, so 3 and
		// 5 become "3 <sprite=5> 5".
		return startValue.ToString() + " <sprite=5> " + endValue.ToString();
	}
}
