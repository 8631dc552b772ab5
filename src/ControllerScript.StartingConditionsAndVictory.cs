using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class ControllerScript : MonoBehaviour, IActionBridge
{

    // method to handle starting conditions piped in with loadedMapData
    private void applyStartingConditions() {
        // Victory and loss goals are rebuilt first, before the per-condition effects below. Every
        // condition is handled by exact name match, and names that match no branch are ignored.
        Logger.Log("running applyStartingConditions() in ControllerScript");

        // handle victory conditions first
        updateVictoryAndLossConditions();

        if (conditions != null) {
            // apply any starting conditions, like dialogue
            Logger.Log("   applying "+conditions.Count+" conditions...");
            for (int i=0;i<conditions.Count;i++) {
                Condition loadedCondition = conditions[i];

                if (loadedCondition.name == "Go First") {

                    // Turn order, fatigue and recovery are skipped on a mid-battle load, so a
                    // restored save keeps its turn and its stored health and energy instead of
                    // having the starting effects applied a second time.
                    if (!loadedMidBattle) {
                        // first, we need to evaluate which arm to set moveTurn to
                        for (int j=0;j<armyInfo.Count;j++) {
                            if (armyInfo[j].num == loadedCondition.forArmy) {
                                // set moveTurn to one behind this index, so the next time DoneToNext is called, it'll go to this army
                                moveTurn = j-1;
                                break;
                            }
                        }
                    }

                } else if (loadedCondition.name == "Delay Maneuvers") {

                    // record the army and the number of turns to delay its maneuvers
                    delayManeuvers.Add(new List<int>{loadedCondition.forArmy, loadedCondition.intData[0]});

                } else if (loadedCondition.name == "Attack Bridges") {

                    // adjust this army's attackBridgesMultiplier
                    if (loadedCondition.floatData.Count > 0) {
                        for (int j=0;j<armyInfo.Count;j++) {
                            if (armyInfo[j].num == loadedCondition.forArmy) {
                                // query the floatData to adjust the multiplier accordingly
                                armyInfo[j].aiProfile.attackBridgesMultiplier = loadedCondition.floatData[0];
                                break;
                            }
                        }
                    }

                } else if (loadedCondition.name == "Exploration Mode") {

                    // experimental; adjust modes accordingly
                    explorationMode = loadedCondition.boolData;

                    // adjust battlefield scene, too
                    if (battlefieldScript != null) {
                        battlefieldScript.explorationMode = explorationMode;
                    }

                    // adjust endTurnButton accordingly
                    if (explorationMode) {
                        // red out the end turn button
                        endTurnButton.image.color = Util.reddedOut;
                    } else {
                        endTurnButton.image.color = Util.whiteBase;
                    }

                } else if (loadedCondition.name == "Bar Skills") {

                    // prevent skills from being used in battle
                    barSkills = true;

                    // check stringData to see if there's any char exceptions defined for this condition
                    if (loadedCondition.stringData != null) {
                        // The exception list is kept only when stringData is non-null. Otherwise
                        // barSkillsExceptions keeps whatever value it had before.
                        barSkillsExceptions = loadedCondition.stringData;
                    }

                } else if (loadedCondition.name == "Fatigue") {

                    // adjust drain of all characters, depending on which side the condition is being applied for
                    // using the floatData value as a percentage; if loadedCondition.floatData[0] = 0.5, gain 50% of total energy as drain at the start
                    if (!loadedMidBattle) {
                        // floatData[0] is a fraction of each unit's max energy added as drain. For
                        // example, 0.5 with 40 max energy adds 20 drain.
                        adjustFatigue(loadedCondition.forArmy, loadedCondition.floatData[0]);
                    }

                } else if (loadedCondition.name == "Recover") {

                    // adjust current health and energy (toward max THP and energy, in the positive case, and toward zero health and max drain, in the negative case)
                    if (!loadedMidBattle) {
                        // floatData[0] is the health fraction and floatData[1] is the energy
                        // fraction, so this condition needs at least two floats.
                        recover(loadedCondition.forArmy, loadedCondition.floatData[0], loadedCondition.floatData[1]);
                    }
                    

                } else if (loadedCondition.name == "Fog of War") {

                    // adjust Fog of War accordingly
                    if (battlefieldScript != null) {
                        battlefieldScript.fogOfWarOn = loadedCondition.boolData;

                        // run updateFogOfWar to reflect this
                        battlefieldScript.updateFogOfWar(humanTurn: true);
                    }

                } else if (loadedCondition.name == "Global Lighting") {

                    // adjust lighting accordingly
                    adjustGlobalLighting(loadedCondition.floatData);

                } else if (loadedCondition.name == "Space Bonus") {

                    // intData[0] and intData[1] are the x and y of the space, so the bonus amounts
                    // start at index 2.
                    Logger.Log("   applying Space Bonus at "+loadedCondition.intData[0]+","+loadedCondition.intData[1]+"!");

                    // places a SpaceStatMod on a space with a value

                    // first, get the space data from the xCoord and yCoord
                    var spaceData = battlefieldScript.getSpaceDataFromCoords(loadedCondition.intData[0],loadedCondition.intData[1]);

                    // stringData holds the stat names; intData, from index 2 on, holds the matching amounts

                    for (int s=2;s<loadedCondition.intData.Count;s++) {
                        // our stat modifier name index is 2 less than our iterator

                        // build a SpaceStatMod for each bonus/penalty
                        SpaceStatMod newMod = new SpaceStatMod();
                        // stringData[k] pairs with intData[k+2]. For example, intData {3,4,2,-1}
                        // with stringData {"Attack","Defense"} gives Attack +2 and Defense -1 on
                        // space 3,4.
                        newMod.statName = loadedCondition.stringData[s-2];
                        newMod.amount = loadedCondition.intData[s];

                        // add this to the space's statModifiers list
                        spaceData.statModifiers.Add(newMod);
                    }

                } else if (loadedCondition.name == "Space Damage") {

                    Logger.Log("   applying Space Damage at "+loadedCondition.intData[0]+","+loadedCondition.intData[1]+"!");

                    // places damage on a space with an element

                    // first, get the space data from the xCoord and yCoord
                    var spaceData = battlefieldScript.getSpaceDataFromCoords(loadedCondition.intData[0],loadedCondition.intData[1]);

                    // update damage and element
                    spaceData.damage = loadedCondition.intData[2];
                    // Any existing damage and element on the space are overwritten, not added to.
                    spaceData.element = loadedCondition.stringData[0];

                } else if (loadedCondition.name == "Weather") {

                    // adjust weather accordingly
                    adjustWeather(loadedCondition.stringData[0]);

                } else if (loadedCondition.name == "Death Rules") {

                    // adjusts deathRules (busy traitors, classic, etc.) accordingly
                    if (loadedCondition.stringData.Count > 0) {
                        // If stringData is empty, the current deathRules value stays in place.
                        deathRules = loadedCondition.stringData[0];
                        Logger.Log("   setting deathRules to "+deathRules+"!");
                    }
                    
                } else if (loadedCondition.name == "Defeat Scene") {

                    // scene to load upon player defeat
                    defeatSceneName = loadedCondition.stringData[0];
                    
                }

            }
        }

        // this can now be accessed
        appliedStartingConditions = true;

    }

    /// <summary>
    /// Each delta is rounded to the nearest whole point. A nonzero fraction that rounds to zero
    /// still moves the stat one point in its sign's direction. For example, 0.005 of 50 health
    /// rounds to 0, so 1 damage is healed.
    /// </summary>
    public void recover(int forArmy, float healthRecovery, float energyRecovery) {
        // given circumstances, adjusts real hit points (difference b/t max HP and current HP) and effective drain (max energy - drain = current energy) of units
        // given percentage-based stats, units will recover or lose healthRecovery percent of their total health and energyRecovery percent of their total energy. 
        // if the resulting change rounds to zero, a change of one point is applied in the direction of the float arg

        // I. gather units
        List<LoadedCharacter> allLiveUnits = battlefieldScript.getPlayerArmy(forArmy, charactersOnly:true, includeEnthralledEnemies:false);
        // if we're in a deployment map, get adjusted list of units
        if (isArmyInDeploymentConditions(forArmy)) {
            // In deployment conditions, roster units are merged into the battlefield list so that
            // units not yet placed also get the recovery.
            allLiveUnits = Util.entwineUnitLists(allLiveUnits, getUnitsFromRoster(getUsingRosterForArmy(forArmy), loadedCharacters, false), allowDuplicates:false);
        }
        Logger.Log("   running recover() in ControllerScript; recovering "+allLiveUnits.Count+" units in army "+forArmy+"; healthRecovery = "+healthRecovery+", energyRecovery = "+energyRecovery);

        // II. loop through units; determine how much health/energy they're recovering, and how they handle edge cases/enforce rules
        for (int i=0;i<allLiveUnits.Count;i++) {
            
            // first, adjust health/damage
            int maxHP = allLiveUnits[i].stats["Health"];
            // maxHP is taken from the "Health" stat, and the current state is held as "Damage", so
            // healing lowers Damage.
            int HPdelta = Mathf.RoundToInt(maxHP*healthRecovery);

            if (HPdelta == 0) {
                // HPdelta could be a low percentage, like 0.005; in this case, we'll just restore one health (in a positive recovery situation)
                if (healthRecovery > 0) {
                    HPdelta = 1;
                } else if (healthRecovery < 0) {
                    HPdelta = -1;
                }
            }
            
            allLiveUnits[i].stats["Damage"] -= HPdelta;

            // enforce damage rules

            // damage is capped at maxHP-1, so this effect can never kill, and it can't go below zero
            if (allLiveUnits[i].stats["Damage"] > maxHP-1) {
                // With 30 max health, damage is clamped to 29. A negative recovery can therefore
                // leave a unit at 1 health, but never kill it.
                allLiveUnits[i].stats["Damage"] = maxHP-1;
            } else if (allLiveUnits[i].stats["Damage"] < 0) {
                allLiveUnits[i].stats["Damage"] = 0;
            }
            
            // next, adjust energy/Drain
            int maxEnergy = allLiveUnits[i].stats["Energy"];
            // With 40 max energy and an energyRecovery of -0.25, EnergyDelta is -10 and Drain
            // rises by 10.
            int EnergyDelta = Mathf.RoundToInt(maxEnergy*energyRecovery);

            if (EnergyDelta == 0) {
                // EnergyDelta could be a low percentage, like 0.005; in this case, we'll just restore one energy (in a positive recovery situation)
                if (energyRecovery > 0) {
                    EnergyDelta = 1;
                } else if (energyRecovery < 0) {
                    EnergyDelta = -1;
                }
            }

            // Drain will likely be harder to wrap one's head around, since Drain is a cost; more drain = lower current energy etc.
            // therefore, we'll subtract our EnergyDelta from Drain, functionally reversing how it works
            allLiveUnits[i].stats["Drain"] -= EnergyDelta;

            // next, enforce Drain rules

            // if Drain goes above maxEnergy and EnergyDelta was negative, then set Drain to maxEnergy (if Drain was, for instance, max energy, all other negative effects should be nullified too)
            if (allLiveUnits[i].stats["Drain"] > maxEnergy) {
                // Drain stays within 0 to maxEnergy, so current energy (max minus drain) never
                // goes negative or above max.
                allLiveUnits[i].stats["Drain"] = maxEnergy;
            } else if (allLiveUnits[i].stats["Drain"] < 0) {
                allLiveUnits[i].stats["Drain"] = 0;
            }
            Logger.Log("      "+allLiveUnits[i].getName()+" recovered "+HPdelta+" health and "+EnergyDelta+" energy");
        }
    }

    /// <summary>
    /// The units come from the battlefield only; deployment roster units are not included here,
    /// unlike in recover.
    /// </summary>
    private void adjustFatigue(int forArmy, float fatiguelevel) {
        Logger.Log("   running adjustFatigue(); setting army "+forArmy+"'s fatigue level to "+fatiguelevel+"!");

        // gather units
        List<LoadedCharacter> allLiveUnits = battlefieldScript.getPlayerArmy(forArmy, charactersOnly:true, includeEnthralledEnemies:false);

        // loop through units and apply drainage accordingly
        for (int i=0;i<allLiveUnits.Count;i++) {
            
            // cap drain at the max amount of energy a unit has; we don't want any weird-ass math sequences with pulling energy in a fatigue situation
            int unitMaxEnergy = allLiveUnits[i].stats["Energy"];
            // A negative fatiguelevel lowers drain, and the clamp below keeps it at no less than
            // zero.
            allLiveUnits[i].stats["Drain"] += Mathf.RoundToInt(unitMaxEnergy*fatiguelevel);

            // Drain is clamped to 0 through unitMaxEnergy, the same range recover enforces.
            if (allLiveUnits[i].stats["Drain"] > unitMaxEnergy) {
                allLiveUnits[i].stats["Drain"] = unitMaxEnergy;
            } else if (allLiveUnits[i].stats["Drain"] < 0) {
                allLiveUnits[i].stats["Drain"] = 0;
            }
        }
    }

    /// <summary>
    /// Does nothing when weatherScript is absent. Matching ignores case, and names that are not
    /// listed leave the weather unchanged.
    /// </summary>
    private void adjustWeather(string weatherType) {

        if (weatherScript != null) {
            // make sure it's in all lowercase
            weatherType = weatherType.ToLowerInvariant();

            if (weatherType == "rain") {
                weatherScript.initiatePropertyChange("precipitation", "rain", 8f, 0.010f, 0.05f, 150f, -45f, 0f, true);
            } else if (weatherType == "heavy rain") {
                weatherScript.initiatePropertyChange("precipitation", "rain", 8f, 0.030f, 0.05f, 500f, -45f, 0f, true);
            } else if (weatherType == "storm") {
                weatherScript.initiatePropertyChange("precipitation", "rain", 9f, 0.030f, 0.05f, 1400f, -45f, 0f, true);
            } else if (weatherType == "snow") {
                weatherScript.initiatePropertyChange("precipitation", "snow", 1f, 0.003f, 0.0045f, 300f, -70f, 0f, true);
            } else if (weatherType == "heavy snow") {
                weatherScript.initiatePropertyChange("precipitation", "snow", 2f, 0.003f, 0.005f, 800f, -70f, 0f, true);
            } else if (weatherType == "blizzard") {
                weatherScript.initiatePropertyChange("precipitation", "snow", 3f, 0.005f, 0.0065f, 2400f, -70f, -0.100f, true);
            } else if (weatherType == "ash") {
                weatherScript.initiatePropertyChange("precipitation", "lava", 0.3f, 0.0025f, 0.004f, 35f, -70f, 0f, true);
            } else if (weatherType == "none") {
                // "none" stops every particle system rather than switching to a calm preset.
                weatherScript.stopSystem("all");
            }

        }

    }

    /// <summary>
    /// The layout is [intensity, a, r, g, b]. Color is applied only when all five values are
    /// present, and intensity only when at least one is.
    /// </summary>
    private void adjustGlobalLighting(List<float> lightingValues) {
        // if there are less than five floats in the list, fall back on not trying to adjust the color of the lighting, instead only adjusting the intensity
        Color lightingColor = directionalLight.color;

        // If there are fewer than five values, the light's current color is kept and any colour
        // values given are ignored.
        if (lightingValues.Count > 4) {
            // the four values after the first in the list are a, r, g, b; set color accordingly
            lightingColor.a = lightingValues[1];
            lightingColor.r = lightingValues[2];
            lightingColor.g = lightingValues[3];
            lightingColor.b = lightingValues[4];

            directionalLight.color = lightingColor;
        }

        if (lightingValues.Count > 0) {
            // first value in the list is the intensity
            directionalLight.intensity = lightingValues[0];

            // if the lightingValues hold no color, we're gonna adjust the alpha value to go along with intensity 
            // (ranges between 0 and 1, so for the default max intensity value of 8, alpha should equal 1)
            if (lightingValues.Count < 4) {
                // With the default max intensity of 8, an intensity of 4 gives alpha 0.5. This
                // alpha reaches only the tile sprites, not the light itself.
                lightingColor.a = directionalLight.intensity/8;
            }
        }

        // if the battlefield is up, we should also pass the color values to the tile sprites
        if (battlefieldScript != null) {
            // Tiles receive the computed color even when the directional light's color was not
            // changed.
            battlefieldScript.adjustLighting(lightingColor);
        }
    }

    // called by applyStartingConditions to see if there are special victory and loss conditions in effect
    private void updateVictoryAndLossConditions() {
        // Called at the start of applyStartingConditions and can be run again. The three lists are
        // recreated each time, but killAllVictory entries stay and are overwritten per army.
        Logger.Log("running updateVictoryAndLossConditions() in ControllerScript; conditions.Count = "+conditions.Count);

        // reset lists first
        armiesToDefeat = new List<List<int>>();
        unitsToProtect = new List<List<int>>();
        unitsToCapture = new List<List<int>>();

        // loop through conditions
        if (conditions != null) {
            for (int i=0;i<conditions.Count;i++) {
                Condition loadedCondition = conditions[i];
                Logger.Log("   found "+loadedCondition.name+" condition");

                if (loadedCondition.name == "Kill-All Victory") {

                    if (killAllVictory.ContainsKey(loadedCondition.forArmy)) {
                        // A later Kill-All Victory condition for the same army replaces an earlier
                        // one.
                        killAllVictory[loadedCondition.forArmy] = loadedCondition.boolData;
                    } else {
                        killAllVictory.Add(loadedCondition.forArmy, loadedCondition.boolData);
                    }

                } else if (loadedCondition.name == "Defeat Army") {

                    // necessary to run victoryCheck to see if it has been met; add as a list with enemy army num in first term, army num to defeat in last term
                    armiesToDefeat.Add(new List<int>{loadedCondition.forArmy, loadedCondition.intData[0]});
                    
                } else if (loadedCondition.name == "Protect Char") {

                    // check to see if this unit is on the battlefield already
                    string charName = loadedCondition.stringData[0];
                    int uniqueID = getUniqueIDFromName(charName);

                    // A name that cannot be resolved (-1) adds no entry, so that protect goal is
                    // dropped silently.
                    if (uniqueID > -1) {
                        bool hasSpawned = battlefieldScript.isUnitPresentOnBattlefield(uniqueID);

                        // necessary to run victoryCheck to see if it has been met
                        unitsToProtect.Add(new List<int>{loadedCondition.forArmy, uniqueID, Util.convertBoolToInt(hasSpawned)});
                        Logger.Log("   army "+loadedCondition.forArmy+" must protect "+charName+"!");
                    }

                } else if (loadedCondition.name == "Capture Char") {

                    // check to see if this unit is on the battlefield already
                    string charName = loadedCondition.stringData[0];
                    int uniqueID = getUniqueIDFromName(charName);

                    if (uniqueID > -1) {
                        bool hasSpawned = battlefieldScript.isUnitPresentOnBattlefield(uniqueID);

                        // necessary to run victoryCheck to see if it has been met
                        unitsToCapture.Add(new List<int>{loadedCondition.forArmy, uniqueID, Util.convertBoolToInt(hasSpawned)});
                    }

                }
            }
        }
    }

    /// <summary>
    /// Used to skip rebuilding the goal lists when a character's change cannot affect them. Only
    /// Protect and Capture conditions refer to characters by name.
    /// </summary>
    private bool checkToUpdateVictoryAndLossConditions(string charName) {
        // returns true if a character is involved in a Victory or loss condition, to avoid unnecessary calls to updateVictoryAndLossConditions
        bool isInvolved = false;

        if (conditions != null) {
            foreach (Condition c in conditions) {
                if (c.name == "Protect Char" || c.name == "Capture Char") {
                    // check to see if the name is referenced
                    if (c.stringData[0] == charName) {
                        isInvolved = true;
                        break;
                    }
                }
            }
        }
        

        return isInvolved;
    }

    // called by victoryCheck to determine if any side has fulfilled a particular loss condition
    public List<int> lossCheck() {
        Logger.Log("   running lossCheck() to see if any army has flunked a specific loss condition! unitsToProtect.Count = "+unitsToProtect.Count);
        // An army can appear in the list more than once if several of its protected units have
        // fallen.
        List<int> hasLost = new List<int>();

        // check to see if any units are to be protected, and see if they've fallen
        if (unitsToProtect.Count > 0) {
            Logger.Log("   detected Protect Char condition(s) in effect!");

            foreach (List<int> uTP in unitsToProtect) {
                int armyNum = uTP[0];
                int uniqueID = uTP[1];
                int hasSpawnedInt = uTP[2];
                Logger.Log("      army "+armyNum+" must protect unit "+uniqueID+". has spawned? "+hasSpawnedInt);

                // if the unit spawned, see if they removed from the map
                if (hasSpawnedInt == 1 && battlefieldScript != null) {

                    if (!battlefieldScript.isUnitPresentOnBattlefield(uniqueID)) {
                        Logger.Log("      army "+armyNum+" has failed to protect unit "+uniqueID+"; added to hasLost list");
                        hasLost.Add(armyNum);
                    } else {
                        Logger.Log("      unit "+uniqueID+" has not fallen; army "+armyNum+" is okay on that count");
                    }
                }
            }
        }

        // check for kill-all victories now; if any army has killed all enemy units and is set to gain a Victory, check to see if every unit is dead
        foreach (ArmyInfo aI in armyInfo) {
            // Armies already marked as losing are not checked again here.
            if (!Util.isIntInList(hasLost, aI.num)) {
                Logger.Log("  is army "+aI.num+" wiped out?");
                // check to see if the condition is in effect for any enemy army
                if (doesAnyEnemyHaveKillAllVictory(aI.num)) {
                    // we only need to check to see if they're wiped out if killAllVictory is in effect for any enemy army
                    Logger.Log("   detected Kill-All Victory condition in effect for at least one enemy of army "+aI.num+"; checking their units left");
                    // An army counts as wiped out only when it has no live units and none waiting
                    // to spawn.
                    if (isArmyDefeated(aI.num)) {
                        Logger.Log("      army "+aI.num+" has lost all of its units; added to hasLost list");
                        hasLost.Add(aI.num);
                    } else {
                        Logger.Log("      army "+aI.num+" still has units; has not lost");
                    }
                }
                
            }
        }

        return hasLost;
    }

    private bool doesArmyHaveKillAllVictoryInEffect(int forArmy) {
        // little helper function that makes sure killAllVictory is set to true, and explorationMode is NOT in effect
        Logger.Log("   running doesArmyHaveKillAllVictoryInEffect(); forArmy = "+forArmy);
        bool condInEffect = false;
        // Exploration mode turns off every kill-all victory, no matter what the conditions set.
        if (!explorationMode) {

            if (killAllVictory.ContainsKey(forArmy)) {
                Logger.Log("           killAllVictory[ "+forArmy+" ] = "+killAllVictory[forArmy]);
                if (killAllVictory[forArmy]) {
                    condInEffect = true;
                }
            }

        } else {
            Logger.Log("           aborting killAllVictory check; explorationMode = "+explorationMode+"!");
        }

        return condInEffect;

    }

    private bool doesAnyEnemyHaveKillAllVictory(int forArmy) {
        // little helper function cycles thru all enemies of the given army; if any have a kill all victory set to true, return true
        Logger.Log("   running doesAnyEnemyHaveKillAllVictory() -- enemies defined relative to army "+forArmy);
        bool condInEffect = false;

        if (!explorationMode) {

            // Enemies are the armies getEnemyArmyInfo returns for forArmy.
            List<ArmyInfo> enemyArmies = getEnemyArmyInfo(forArmy);
            for (int i=0;i<enemyArmies.Count;i++) {
                int num = enemyArmies[i].num;
                
                condInEffect = doesArmyHaveKillAllVictoryInEffect(num);
                if (condInEffect) {
                    break;
                }
            }

        } else {
            Logger.Log("           aborting killAllVictory check; explorationMode = "+explorationMode+"!");
        }

        return condInEffect;
    }

    // called by non-loss checks on a victory scene to display Victory animation and show dialogue
    public void forceVictory(bool playerVictory) {
        // this is run by a condition, usually event-driven, to force either the player victory or the player defeat scene

        // noting what army the human player is, just in case
        int humanArmyNum = 0;
        
        // humanArmyNum stores a list index, not an army num. It defaults to 0 when no army is
        // human.
        for (int i=0;i<armyInfo.Count;i++) {
            if (armyInfo[i].isHuman) {
                humanArmyNum = i;
                break;
            }
        }

         // Runs after the human army is found and before the camera and victory state change.
         Logger.Log("running forceVictory() in ControllerScript; playerVictory = "+playerVictory);

        // right off the bat, zoom the camera out in case it's zoomed in or in some weird transition state
        if (battlefieldScript.isCameraZoomedIn()) {
            zoomForCombat("Zoom Out");
        }

        // Setting this makes the next victoryCheck keep winningArmy instead of resetting it and
        // searching for a winner.
        forcedVictory = true;

        // if the player is set to lose, pan the camera to the first non-human, non-allied army we can find
        if (!playerVictory) {
            humanPlayerLost = true;

            for (int i=0;i<armyInfo.Count;i++) {
                if (!armyInfo[i].isHuman && !armyInfo[i].isAlly(humanArmyNum)) {
                    // winningArmy is also an index into armyInfo here, while victoryCheck stores
                    // army nums in it.
                    winningArmy = i;
                    Logger.Log("   found that army "+winningArmy+" is an enemy of human army "+humanArmyNum+"; setting as winningArmy");
                    break;
                }
            }

            // in case something bad happened, if we still don't have the winning army, give it to the first non-human army in the loop
            if (winningArmy == -1) {
                // Falls back to index 1 when no enemy was found and winningArmy was still unset.
                winningArmy = 1;
            }

            // we want the victory animation to happen reasonably soon
            battlefieldScript.panToArmy(winningArmy, 1f);

            // wipe the dialogueTriggered list just in case; we don't want the player to see OnVictory dialogue when they lost
            dialogueTriggered = new List<DialogueInfo>();

            endConv();

            return;
        } 
        // if the player is set to win, cover all dialogue-triggering bases, then pan to the human-controlled army
        else {
            winningArmy = humanArmyNum;
            Logger.Log("   found that army "+winningArmy+" is the player; setting as winningArmy");
        }

        // we want the victory animation to happen reasonably soon
        battlefieldScript.panToArmy(winningArmy, 1f);
        
        // reset all other triggers so none of them screw up victory adjoinments
        // we know victory has been sparked! we don't want enemies uttering their last letters
        dialogueTriggered = new List<DialogueInfo>();

        Logger.Log("   checking for OnVictory dialogue");
        checkForDialogue("OnVictory", queueIfFound:true);

        // finally, start the conversation
        endConv();
    }

    /// <summary>
    /// Despite the name, isMultiplayer ends up true only when every army is human.
    /// </summary>
    private void checkForAIPlayers() {
        // little helper function to tell us if there are AI players in the match, indicative of a multiplayer
        isMultiplayer = true;
        for (int i=0;i<armyInfo.Count;i++) {
            if (!armyInfo[i].isHuman) {
                isMultiplayer = false;
                break;
            }
        }
    }

    // called by HandMovement after a turn ends and some part of a battle is over
    public void victoryCheck() {
        // check for victory; there are lots of special conditions defined by the various loaded dialogue triggers that can be called here
        Logger.Log("running victoryCheck() in ControllerScript");

        bool gameIsOver = false;

        // Must run before the hasLost loop, which treats single-player and multiplayer losses
        // differently.
        checkForAIPlayers();

        // first, check to see if any special loss conditions have been met (ex. Protect the Princess, or your general falls)
        List<int> hasLost = lossCheck();

        // if forcedVictory is in effect, we don't want to interfere with any victory scenes
        if (forcedVictory) {
            gameIsOver = true;
        } else {
            // only if forcedVictory is off do we reset the winningArmy to -1, and keep it set to that all the way through this series of checks
            winningArmy = -1;
        }

        // check for capturing via Capture Char condition next
        if (!gameIsOver && unitsToCapture.Count > 0) {
            Logger.Log("   detected Capture Char condition(s) in effect!");

            foreach (List<int> uTC in unitsToCapture) {
                int armyNum = uTC[0];
                int uniqueID = uTC[1];

                // see if the enemy army is in hasLost -- if so, ignore this; if not, see if the unit has spawned
                if (!Util.isIntInList(hasLost, armyNum) && battlefieldScript.isUnitPresentOnBattlefield(uniqueID)) {

                    // if it has, is the unit missing 1/2 hp or more?
                    LoadedCharacter loadedUnit = battlefieldScript.getUnitDataFromUniqueID(uniqueID);
                    // Counts as half health or less when damage is at least half of max health.
                    // For example, 15 damage out of 30 health qualifies.
                    if (loadedUnit.stats["Damage"] >= 0.5f*loadedUnit.stats["Health"]) {

                        // get a list of the character's remaining allies; if there are no allies left, they cannot receive aid, so there's nothing else to do but capture them
                        if (battlefieldScript.getPlayerArmy(loadedUnit.unitArmy, charactersOnly:true, includeEnthralledEnemies:false).Count == 1) {
                            Logger.Log("   "+loadedUnit.getName()+" at half health or less, and no allies remaining!");
                            battlefieldScript.announceStatus(loadedUnit.uniqueID,"Captured");
                            winningArmy = armyNum;
                            gameIsOver = true;
                            break;
                        }
                        
                    }

                }
            }

        }

        // seee if any armies have been wiped/defeated via a Defeat Army condition
        if (!gameIsOver && armiesToDefeat.Count > 0) {
            Logger.Log("   detected Defeat Army condition(s) in effect!");

            foreach (List<int> aTD in armiesToDefeat) {
                int enemyArmyNum = aTD[0];
                int targetArmyNum = aTD[1];

                // if the enemy army is in hasLost, that counts as defeating targetArmyNum
                if (!Util.isIntInList(hasLost, enemyArmyNum)) {

                    if (Util.isIntInList(hasLost, targetArmyNum)) {
                        Logger.Log("      army "+targetArmyNum+" detected in hasLost list; "+enemyArmyNum+" is victorious!");
                        winningArmy = enemyArmyNum;
                        gameIsOver = true;
                        break;
                    }

                    if (isArmyDefeated(targetArmyNum)) {
                        Logger.Log("      army "+targetArmyNum+" has lost all of its units; "+enemyArmyNum+" is victorious!");
                        winningArmy = enemyArmyNum;
                        gameIsOver = true;
                        break;
                    } 
                    
                }
            }

        }

        // check hasLost, and see if anyone on the list is human (if so, they've lost)
        if (hasLost.Count > 0) {
            
            for (int i=0;i<hasLost.Count;i++) {
                if (getArmyInfo(hasLost[i]).isHuman) {
                    humanPlayerLost = true;
                    Logger.Log("      army "+hasLost[i]+" is human-controlled and detected in hasLost! humanPlayerLost set to true for Defeat screen");

                    // if this is a single player mission and the human player has lost, the computer-controlled army wins; if multiplayer, no-one has "won" yet from this
                    if (!isMultiplayer) {
                        Logger.Log("      since this is a single player map, this means "+getEnemyArmy(hasLost[i])+" is treated as victorious!");
                        winningArmy = getEnemyArmy(hasLost[i]);
                        gameIsOver = true;   
                    }
                }

                // also call removeArmy on all lost armies, so that there aren't remaining ghost units running around on the map
                removeArmy(hasLost[i], killUnits:false);
            }
            
        }

        // check for kill-all victories LAST; if any army has killed all enemy units and is set to gain a Victory, check to see if every unit is dead
        if (!gameIsOver) {
            Logger.Log("   no win conditions met via Capture Char or Defeat Army; has any army achieved a Kill-All Victory?");
            foreach (ArmyInfo aI in armyInfo) {
                if (!Util.isIntInList(hasLost, aI.num)) {
                    // check to see if the condition is in effect for this army
                    if (doesArmyHaveKillAllVictoryInEffect(aI.num)) {
                        // we only need to check to see if they're wiped out if killAllVictory is in effect for them
                        Logger.Log("   detected Kill-All Victory condition in effect for army "+aI.num+"!");

                        // more optimized version; instead of calling isArmyDefeated on each other army, we'll...
                        // ...first, make sure all other non-allied armies have wiped all other non-allied enemy armies out (being allies and enemies...
                        // determined relative to itself; enemy of my enemy is technically my ally); and..
                        // ...second, make sure that none of the enemy armies have units yet to spawn

                        // start with assuming victory
                        bool victorInNL = true;

                        Logger.Log("      checking to see if all enemies of army "+aI.num+" have been destroyed...");

                        // loop through armyInfo, exempting the player army and the winning army
                        foreach (ArmyInfo eVi in armyInfo) {
                            // Allies and the army itself are skipped. Every other army must have
                            // no live units and none left to spawn.
                            if (eVi.num != aI.num && !isAnAlly(eVi.num, aI.num)) {
                                Logger.Log("        army "+eVi.num+" and army "+aI.num+" are not allies");
                                // get a list of units on the battlefield from the army
                                List<LoadedCharacter> armyListMs = battlefieldScript.getPlayerArmy(eVi.num, charactersOnly:true, includeEnthralledEnemies:false);

                                // ask the battlefieldScript how many units haven't been spawned yet -- if they haven't been spawned yet, then they haven't been defeated, no Victory can be gotten!
                                int mUnitsLeft = battlefieldScript.unitsLeftToSpawn(eVi.num, absoluteTurn);

                                // if there are any units remaining that were not spawned, or they're alive, set victorInNL to false and break
                                int totalEnemiesRemaining = armyListMs.Count + mUnitsLeft;
                                if (totalEnemiesRemaining > 0) {
                                    Logger.Log("        army "+eVi.num+" still has "+totalEnemiesRemaining+" units on the battlefield or ready to spawn, preventing army "+aI.num+" from achieving a kill-all victory");
                                    victorInNL = false;
                                    break;
                                }
                            }
                        }

                        // if victorInNL is still true, this army has won!
                        if (victorInNL) {
                            Logger.Log("      army "+aI.num+" has wiped out all enemies, is victorious!");
                            winningArmy = aI.num;
                            gameIsOver = true;
                            break;
                        }

                    }
                }
            }
        }

        Logger.Log("   winningArmy = "+winningArmy);

        // if winningArmy is still above -1, there is a winner
        if (winningArmy > -1) {

            // increment Victory score on winning armies and their allies
            for (int i=0;i<armyInfo.Count;i++) {
                // loop through armyInfo, matching any winning army nums and ally nums
                if (armyInfo[i].num == winningArmy || armyInfo[i].isAlly(winningArmy)) {
                    // make sure armyInfo[i] isn't in the hasLost list
                    if (!Util.isIntInList(hasLost, armyInfo[i].num)) {
                        // increment the Victory stat, if available, for the army
                        armyInfo[i].incrementScoreStat("Victory", 1);
                    }
                }
            }

            // once there is a winner, run checkForDialogue to see if there are OnVictory triggers in effect, and add to the dialogueQueue if so
            Logger.Log("   checking for OnVictory dialogue");
            checkForDialogue("OnVictory", queueIfFound:true);

            // only continue once no level up screen is open and no level ups are queued
            if (!inLevelUpScreen && battlefieldScript.numOfLevelUpsQueued() == 0) {
                // clear conditions were met, zero levelups are queued, enter Victory mode!
                
                checkDialogueQueue();
            }
            
        } else {
            Logger.Log("     ...no victor yet!");
        }
    }

    private bool isArmyDefeated(int armyNum) {
        // little helper function checks to see if an army has any units left and any units left to spawn -- if not, it's officially defeated
        bool isDefeated = false;
        if (battlefieldScript.getPlayerArmy(armyNum, charactersOnly:true, includeEnthralledEnemies:false).Count == 0) {

            // need to also see if it's waiting on units to spawn if a defeat has been detected
            if (battlefieldScript.unitsLeftToSpawn(armyNum, absoluteTurn) == 0) {
                Logger.Log("      army "+armyNum+" has lost all of its units");
                isDefeated = true;
            } else {
                Logger.Log("      army "+armyNum+" still has units remaining to spawn");
            }
        }

        return isDefeated;
    }

    /// <summary>
    /// Returns the num of the first army that is not allied, or 1 when every other army is allied.
    /// </summary>
    private int getEnemyArmy(int ofArmyNum) {
        // little helper to get the num of a non-allied army
        int enemyArmyNum = 1;
        foreach (ArmyInfo aI in armyInfo) {
            if (aI.num != ofArmyNum && !aI.isAlly(ofArmyNum)) {
                enemyArmyNum = aI.num;
                break;
            }
        }

        return enemyArmyNum;
    }

    private List<int> getArmyNumbers() {
        // little helper that returns a list of all army numbers, plus 99, for conditions like deployment slots that aren't defined to an army
        List<int> armyNums = new List<int>{99};

        foreach (ArmyInfo aI in armyInfo) {
            armyNums.Add(aI.num);
        }
        return armyNums;
    }

    private void compileTalkersList() {
        talkers = new List<List<string>>();

        if (loadedDialogue != null) {
            // when loading a map, scan the dialogue list for OnTalk triggers; add them to the talkers list
            Logger.Log("running compileTalkersList(); scanning "+loadedDialogue.Count+" dialogue trees for OnTalk triggers");
            for (int i=0;i<loadedDialogue.Count;i++) {

                if (loadedDialogue[i].trigger == "OnTalk") {
                    // triggerParams is split at the comma into the two talking characters.
                    List<string> nextTalkers = Util.splitStringInTwo(loadedDialogue[i].triggerParams, ',');
                    talkers.Add(nextTalkers);
                    Logger.Log("   ...adding "+loadedDialogue[i].triggerParams+" to talkers list");
                }
            }
        }
    }

    /// <summary>
    /// Appends to the lists without clearing them, so a second call would add duplicate buttons.
    /// </summary>
    private void populateSkillButtonList() {
        skillButtons.Add(skillButton1);
        skillButtons.Add(skillButton2);
        skillButtons.Add(skillButton3);
        skillButtons.Add(skillButton4);
        skillButtons.Add(skillButton5);
        skillButtons.Add(skillButton6);
        skillButtons.Add(skillButton7);
        skillButtons.Add(skillButton8);
        skillButtons.Add(skillButton9);

        buttonNumbers.Add(buttonNum1);
        buttonNumbers.Add(buttonNum2);
        buttonNumbers.Add(buttonNum3);
        buttonNumbers.Add(buttonNum4);
        buttonNumbers.Add(buttonNum5);
        buttonNumbers.Add(buttonNum6);
        buttonNumbers.Add(buttonNum7);
        buttonNumbers.Add(buttonNum8);
        buttonNumbers.Add(buttonNum9);
    }

    // called when a map is loaded in via loadMap or loadMapFromName
    void positionStartingCamera() {
        // 1. center the camera horizontally
        // bFieldWidth, the +2 in it, the 0.5 mult, and xOffset (-1f) in BattlefieldScript are all factors to consider in moving the camera 
        float xVal = bFieldWidth;
        float yVal = bFieldHeight;

        // the 0.25f is stable with all map sizes and leaves us with our desired camera position
        float xCamPosition = 0.25f + 0.25f*xVal;

        // 2. the y position comes from orthoYTarget
        float yCamPosition = orthoYTarget;

        // 3. figure out camera zoom: we want the user to be able to see as much of the map as possible at the start
        // bFieldHeight uses a 1.2f mult and a 0.8f offset
        float zCamPosition = -1*(0.8f + 1.2f*yVal);

        mainCamera.transform.position = new Vector3(xCamPosition, yCamPosition, zCamPosition);
        
        // once the camera has been set, reset the selector position if a gamepad is in use
        if (usingGamepad()) {
            resetSelectorPosition();
        }
    }

    public void resetSelectorPosition() {
        Logger.Log("running resetSelectorPosition() in ControllerScript; mainCamera position = "+mainCamera.transform.position.z+","+mainCamera.transform.position.x);
        List<int> coords = Util.getCoordsFromPoint(mainCamera.transform.position);
        Logger.Log("   should reset selector to "+coords[0]+","+coords[1]);
        battlefieldScript.overCoords(coords[0],coords[1]);
    }

    public void reselectCurrCharacter() {
        Logger.Log("running reselectCurrCharacter() in ControllerScript");
        // Skipped once a winner is set, so victory scenes are not interrupted.
        if (battlefieldScript != null && winningArmy == -1) {
            // reset position to where the currentUnit is; also in case the move tiles are residual, remove them
            battlefieldScript.returnMoveTiles();
            battlefieldScript.refreshSelector();
        }
    }

    public void newBackground(string backgroundName, bool skipTransitionAnim = false) {
        Logger.Log("running newBackground() in ControllerScript; does nothing!");
    }

    public void tintBackground(string lightingPreset, float rVal, float gVal, float bVal) {
        Logger.Log("running tintBackground() in ControllerScript; does nothing!");
    }

    public void newNarration(string narrationStr) {
        Logger.Log("running newNarration() in ControllerScript; does nothing!");
    }

    public void shakeScreen(float forDuration, float atMagnitude) {
        mainCamera.GetComponent<Screenshake>().initiateShake(forDuration, atMagnitude);
    }

    IEnumerator waitToChangeCursor(string toType) {
        float cursorBuffer = 0.2f;
        // The cursor changes only if drag-panning is still active after the 0.2 s delay.
        yield return new WaitForSeconds(cursorBuffer);
        if (dragPanning) {
            changeCursor(toType);
        }
    }

    public void changeCursor(string toType) {
        if (toType == "Hourglass") {
            Cursor.SetCursor(cursorHourglass, Vector2.zero, cursorMode);
        } else if (toType == "Default") {
            Cursor.SetCursor(cursorDefault, Vector2.zero, cursorMode);
        } else if (toType == "Sword") {
            Cursor.SetCursor(cursorSword, Vector2.zero, cursorMode);
        } else if (toType == "Talk") {
            Cursor.SetCursor(cursorTalk, Vector2.zero, cursorMode);
        } else if (toType == "Inspect") {
            Cursor.SetCursor(cursorInspect, Vector2.zero, cursorMode);
        } else if (toType == "Grab") {
            Cursor.SetCursor(cursorGrab, Vector2.zero, cursorMode);
        } else if (toType == "Grab 2" || toType == "Grab2") {
            Cursor.SetCursor(cursorGrab2, Vector2.zero, cursorMode);
        } else {
            // Unrecognised cursor names fall back to the default cursor.
            Cursor.SetCursor(cursorDefault, Vector2.zero, cursorMode);
        }

        // no artifact "waitToChangeCursor" should keep running after cursor has been changed
        StopCoroutine(waitToChangeCursor(toType));
    }

    public void createItemTooltip(Item item, Vector2 atLocation, bool isEquipped) {
        // create "tooltip" version of inventory menu when mouse cursor hovers over an object

        // first, clear any other tooltips (since this is a mouse-driven function, there should only ever be one tooltip on the screen at a time)
        clearTooltips();

        GameObject newTooltip = Instantiate(Resources.Load("UI Objects/TooltipItemBox"), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        // doesn't need to override default vector positions, because children automatically inherit the parent's position
        newTooltip.transform.SetParent(tooltipsCanvas.transform, false);

        // offset a few pixels above where you're currently hovering
        atLocation.y += 75f;

        // set tooltip to that spot
        newTooltip.GetComponent<RectTransform>().anchoredPosition = atLocation;

        newTooltip.GetComponent<TooltipItemScript>().setText(item, isEquipped, -1);
        tooltips.Add(newTooltip);
    }

    public TooltipSkillInfo getSkillTooltipInfo(string skillName, LoadedCharacter unitData) {
        // when user hovers over a skill button, tooltip info is generated to display a rich text bit of information
        // this needs to reside entirely in ControllerScript, so function calls to the skills/services lists and terrain modifiers requested from a particular char, coord, or "hoveredOverCoords"...
        // ...only need to be called once, instead of on both a TooltipUnitScript and TooltipItemScript object both up under the Tooltip canvas

        // reset the timeOutTimer on gamepad presses
        resetTimeOutTimer();

        List<SpaceStatMod> mods = null;
        if (battlefieldScript != null) {
            // mods stays null when there is no battlefield, and Util.getSkillTooltipInfo receives
            // that null.
            mods = battlefieldScript.getSpaceStatModsForUnit(unitData.uniqueID);
        }

        TooltipSkillInfo tsi = Util.getSkillTooltipInfo(skillName, unitData, mods);

        // we need to see if we're in the charScreen or level up screen, so we know to prevent raising the timeout timer from the gamepad if...
        // ...user doesn't leave menu for player phase skills to trigger the tooltip
        if (inCharacterScreen || inLevelUpScreen) {
            tsi.characterOrLevelUpScreenOpen = true;
        }

        return tsi;
    }

    public bool isCharScreenOpen() {
        // for use by GamepadScript; if character screen is not open, don't fill modeSwitcherFill
        return inCharacterScreen;
    }

    public LoadedCharacter showingInCharScreen() {
        // to call from GamepadScript without requiring charScreenScript public by proxy
        return charScreenScript.showingWhom();
    }

    public bool isLevelUpScreenOpen() {
        // for use by GamepadScript; if level up screen is not open, don't fill modeSwitcherFill
        return inLevelUpScreen;
    }

    public void createCharTooltip(string rawText, string moveType, string category, List<Item> inv, List<Item> aboveInv, Transform atLocation, bool isItemSack) {
        // v2, using a Canvas + RectTransform 

        // reset the timeOutTimer on gamepad presses
        resetTimeOutTimer();

        GameObject newTooltip = Instantiate(Resources.Load("UI Objects/TooltipUnit"), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        Vector2 charScreenPoint = Camera.main.WorldToScreenPoint(atLocation.position);
        // doesn't need to override default vector positions, because children automatically inherit the parent's position
        newTooltip.transform.SetParent(tooltipsCanvas.transform, false);
        newTooltip.transform.position = charScreenPoint;

        // need to perform math on how it should shift so that it's not going to end outside of the screen
        Vector3[] tooltipCorners = newTooltip.GetComponent<TooltipUnitScript>().getWorldCorners();
        
        // Corner index 2 is the top-right corner in world space. The tooltip is moved left by
        // however far it goes past the right edge of the screen.
        if (tooltipCorners[2].x > Screen.width) {
            // bottom right corner
            charScreenPoint.x += Screen.width - tooltipCorners[2].x;
            newTooltip.transform.position = charScreenPoint;
        }

        // Likewise, the tooltip is moved down by however far it goes past the top edge.
        if (tooltipCorners[2].y > Screen.height) {
            // bottom right corner, technically
            charScreenPoint.y += Screen.height - tooltipCorners[2].y;
            newTooltip.transform.position = charScreenPoint;
        }

        TooltipUnitScript tts = newTooltip.GetComponent<TooltipUnitScript>();
        tts.setText(rawText);
        tts.setMoveIcon(moveType, category);

        // enable fade
        tts.show();

        // An item sack shows its own inventory. Otherwise the items above the unit are shown, if
        // there are any.
        if (isItemSack) {
            tts.displayItems(inv);
        } else if (aboveInv != null && aboveInv.Count > 0) {
            tts.displayItems(aboveInv);
        }

        tooltips.Add(newTooltip);

        // if holding shift and the player is being shown a char tooltip, change cursor to "Attack" type to indicate shift-to-attack function
        if (shiftPressed && !isComputerBrainActive()) {
            changeCursor("Sword");
        }
    }

    public void clearTooltips() {
        // Destroy is deferred, so the list is replaced afterwards instead of removing entries one
        // by one.
        for (int i=tooltips.Count-1;i>-1;i--) {
            Destroy(tooltips[i]);
        }
        tooltips = new List<GameObject>();

        // return cursor to normal if not in computerBrainActive
        if (shiftPressed && !isComputerBrainActive()) {
            changeCursor("Default");
        }
    }

    public void clearDummyAttackTiles() {
        // give battlefieldScript the goahead to do this in IActionBridge
        if (battlefieldScript != null) {
            battlefieldScript.clearDummyAttackTiles();
        }
    }
}
