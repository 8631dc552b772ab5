/*
 * Applies damage, healing and stat changes to battlefield units, and turns the experience units
 * earn into level-ups. damageChar merges a target's DamageInfo list into popups, writes the
 * Damage, Drain and other stats, queues deaths into deathsQueued and records score stats through
 * controllerScript. damageUnit and damageUnitAtCoords build DamageInfo for scripted hits, push it
 * onto damageQueued, then call processDamageQueue and checkForOnDeathAttacks. Experience has its
 * own path: checkToStoreExp decides whether an attacker earns anything, storeExperience adds it up
 * per unit in expToDistribute, and distributeExperience sends that list through gainExp. Level-ups
 * wait in levelUpsQueued until displayLevelUp shows them outside combat, and the remaining methods
 * pause, resume or end the AI turn through computerBrainScript.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using Steamworks;
using UnityEngine.Rendering.Universal;

public partial class BattlefieldScript : MonoBehaviour
{
    /// <summary>
    /// Applies every DamageInfo in allDmgInfo to one target, the one named by the first entry's
    /// targetID, so all entries are expected to share that target. The result carries the space
    /// position, the total amount dealt, whether the target died or was healed, the status effects
    /// announced and every popup built. When the target is not found in its space (sub-position
    /// -1), no stats, bars or shakes change. In that case only the space position and an empty
    /// popup list come back, though the undo stack is still cleared.
    /// </summary>
    DamageResults damageChar(List<DamageInfo> allDmgInfo, List<StatusEffect> statusEffectsThatHit, bool alreadyAnnouncedStatus)
    {
        DamageResults results = new DamageResults();

        int unitPos = getVectorPosFromUniqueID(allDmgInfo[0].targetID);
        // unitSubPos is the target's index in the list of units that share the space, and every
        // stat write below goes through units[unitPos][unitSubPos].
        int unitSubPos = getUnitFromUnitsSpace(unitPos, allDmgInfo[0].targetID);
        
        results.spacePos = unitPos;
        List<int> coords = getCoordsFromVectorPos(unitPos);
        Transform unitSpaceTransform = getTransformFromCoords(coords[0], coords[1]);
        
        GameObject targetUnitObject = getUnitObject(allDmgInfo[0].targetID);

        // This runs before the target is checked, so the undo stack is emptied even when nothing
        // gets applied.
        clearUndoStack();
        // Popups from every entry, plus the ones built below, are collected here and shown
        // together at the end; the list is also returned in results.
        List<List<string>> allPopups = new List<List<string>>(); // name, animation, color optional

        if (unitSubPos > -1)
        {
            Logger.Log("   " + units[unitPos][unitSubPos].getName() + " starts with " + units[unitPos][unitSubPos].stats["Health"].ToString() + " max Health and " + units[unitPos][unitSubPos].stats["Damage"].ToString() + " Damage");
            int startMaxHealth = units[unitPos][unitSubPos].stats["Health"];
            // Stats hold the maximum and the accumulated loss separately, so current health is
            // Health minus Damage; Health 30 with Damage 12 gives startHealth 18. Energy and Drain
            // work the same way below.
            int startHealth = units[unitPos][unitSubPos].stats["Health"] - units[unitPos][unitSubPos].stats["Damage"];
            int endHealth = startHealth;

            int startMaxEnergy = units[unitPos][unitSubPos].stats["Energy"];
            int startEnergy = units[unitPos][unitSubPos].stats["Energy"] - units[unitPos][unitSubPos].stats["Drain"];
            int endEnergy = startEnergy;
            
            // Only the largest shake duration and the largest magnitude over all entries are kept,
            // not their sums, and they drive a single screen shake at the end.
            float shakeMagnitude = 0;
            float shakeDuration = 0;

            // aggregate popups!
            for (int q = 0; q < allDmgInfo.Count; q++)
            {
                for (int p = 0; p < allDmgInfo[q].popups.Count; p++)
                {
                    allPopups.Add(allDmgInfo[q].popups[p]);
                }
            }

            // Keyed by the affected stat, with Shield entries suffixed by |Shield. The values are
            // clones, so the display changes made below never reach allDmgInfo.
            Dictionary<string, DamageInfo> aggregateDmgInfo = new Dictionary<string, DamageInfo>();

            Logger.Log("   consolidating damage from " + allDmgInfo.Count.ToString() + " DamageInfo instance(s) in damageChar()");
            for (int d = 0; d < allDmgInfo.Count; d++)
            {
                string affectKey = allDmgInfo[d].affects;
                // A Shield amount is negated for display only: a Shield of 5 becomes -5 here,
                // which the display loop then shows as +5.
                int scrambledAmt = allDmgInfo[d].amount;
                if (allDmgInfo[d].element == "Shield")
                { // shield is scrambled to keep it from conveying information to FoW players
                    scrambledAmt *= -1;
                }
                Logger.Log("    display dmg: " + scrambledAmt.ToString() + " " + allDmgInfo[d].element + ", affecting " + affectKey);

                // Shield entries are keyed apart from non-Shield entries on the same stat, so a
                // found key holds an entry of the same kind.
                if (allDmgInfo[d].element == "Shield")
                {
                    affectKey += "|Shield";
                }
                // Entries with the same key are summed into one popup, so Fire hits of 4 and 3 on
                // Health show as a single -7.
                if (aggregateDmgInfo.ContainsKey(affectKey))
                {
                    bool mergeStatuses = true;
                    if (allDmgInfo[d].element == "Shield" && aggregateDmgInfo[affectKey].element != "Shield")
                    {
                        mergeStatuses = false;
                    }
                    else if (allDmgInfo[d].element != "Shield" && aggregateDmgInfo[affectKey].element == "Shield")
                    {
                        mergeStatuses = false;
                    }
                    if (mergeStatuses)
                    {
                        aggregateDmgInfo[affectKey].amount += scrambledAmt;
                    }
                    else
                    {
                        DamageInfo thisInfo = Util.cloneDamageInfo(allDmgInfo[d]);
                        thisInfo.amount = scrambledAmt;
                        aggregateDmgInfo.Add(affectKey, thisInfo);
                    }
                }
                else
                {
                    DamageInfo thisInfo = Util.cloneDamageInfo(allDmgInfo[d]);
                    thisInfo.amount = scrambledAmt;
                    aggregateDmgInfo.Add(affectKey, thisInfo);
                }
            }
           
            bool wasCharacterHurt = false;
            // Builds one number popup per aggregated entry. It reads only the clones, so the stat
            // changes further down still use each entry's own amount.
            foreach (KeyValuePair<string, DamageInfo> kvp in aggregateDmgInfo)
            {
                string prefix = "-";
                string dmgColor = "white";
                string affectsSuffix = "";

                DamageInfo thisInfo = kvp.Value;
                // Removing the suffix lets a Shield entry and a plain entry on Health both resolve
                // to the stat name Health for colour and sprite choices.
                string statKey = kvp.Key.Replace("|Shield", "");
                // A net negative total without Shield, such as a -6 Fire entry on Health, is
                // relabelled Shield on the clone, so it takes the gain colours and a + prefix
                // below.
                if (thisInfo.amount < 0 && thisInfo.element != "Shield")
                {
                    // inverting "damage": affecting Health will become healing, but we need to preserve shield's initial value
                    thisInfo.element = "Shield";
                }
                // The colour is chosen by stat: green for Health or Max Health, cyan for Energy or
                // Max Energy, yellow for anything else. A negative amount is a gain and shows as +
                // with its absolute value. A positive amount on Health switches to a white -
                // popup, while Energy and other stats keep their colour with a - prefix.
                if (thisInfo.element == "Shield")
                {
                    Logger.Log("         preparing to display " + thisInfo.amount.ToString() + " " + thisInfo.element + " damage");
                    bool turnWhiteIfDamaging = false;
                    if (statKey == "Health" || statKey == "Max Health")
                    {
                        dmgColor = "green";
                        turnWhiteIfDamaging = true;
                    }
                    else if (statKey == "Energy" || statKey == "Max Energy")
                    {
                        dmgColor = "cyan";
                    }
                    else
                    {
                        dmgColor = "yellow";
                    }
                    if (thisInfo.amount < 0)
                    { // "healing" shield, prep display
                        prefix = "+";
                        thisInfo.amount = Mathf.Abs(thisInfo.amount);
                    }
                    else
                    {
                        if (turnWhiteIfDamaging)
                        {
                            prefix = "-";
                            dmgColor = "white";
                        }
                    }
                    Logger.Log("   turnWhiteIfDamaging " + turnWhiteIfDamaging.ToString() + "; prefix " + prefix + "; dmgColor " + dmgColor);
                }

                // Stats other than Health, Energy and None get a sprite tag after the number, with
                // any "Max " prefix removed. So Max Energy 3 shows as -3 followed by the Energy
                // sprite, and Speed uses the Speed sprite.
                if (statKey != "Health" && statKey != "Energy" && statKey != "None")
                {
                    string affectingSprite = statKey;
                    affectingSprite = affectingSprite.Replace("Max ", "");
                    affectsSuffix = " <sprite name=\"" + affectingSprite + "\">";
                    Logger.Log("   affectingSprite = " + affectingSprite + "; affectsSuffix = " + affectsSuffix);
                }

                // A Shield popup is skipped only when its total is zero and the entry carries
                // status effects. Other popups appear when the amount is nonzero or allowDmgPopup
                // is set, so a zero hit with that flag still shows -0.
                if (thisInfo.element == "Shield")
                {
                    if (thisInfo.amount != 0 || thisInfo.statusEffects.Count == 0)
                    {
                        allPopups.Add(new List<string> { prefix + thisInfo.amount.ToString() + affectsSuffix, "PopUp3D", dmgColor });
                    }
                }
                else if (thisInfo.allowDmgPopup || thisInfo.amount != 0)
                {
                    allPopups.Add(new List<string> { prefix + thisInfo.amount.ToString() + affectsSuffix, "PopUp3D", dmgColor });
                }
            }

            // Applies each original entry in turn. Unlike the display pass, this loop changes the
            // caller's DamageInfo objects: it flips Shield signs, rewrites affects and amount on
            // an energy rollover, and raises shake values on a kill.
            for (int d = 0; d < allDmgInfo.Count; d++)
            {
                Logger.Log(" > applying " + allDmgInfo[d].amount.ToString() + " of element " + allDmgInfo[d].element + " affecting " + allDmgInfo[d].affects + " to unit " + allDmgInfo[d].targetID.ToString() + " in damageChar()");

                int attackerAccuracy = 100; // for now, give priority to the first attacker

                if (allDmgInfo[d].attackerID > -1)
                {
                    LoadedCharacter aChar = getUnitDataFromUniqueID(allDmgInfo[d].attackerID);
                    if (aChar.category != "Not Found")
                    {
                        attackerAccuracy = aChar.stats["Accuracy"];

                        List<SpaceStatMod> tileStats = terrain[getVectorPosFromUniqueID(aChar.uniqueID)].getStatModifiersForUnit(aChar.uniqueID);
                        if (tileStats != null)
                        {
                            for (int t = 0; t < tileStats.Count; t++)
                            {
                                if (tileStats[t].statName == "Accuracy")
                                {
                                    attackerAccuracy += tileStats[t].amount;
                                }
                            }
                        }
                    }
                }

                //generate magic effect on target
                if (allDmgInfo[d].particles.Length > 0)
                {
                    // Particles spawn at the target object's world position once for each entry
                    // that names a particle effect.
                    createParticleFountain(unitPos, targetUnitObject.transform.position.x, targetUnitObject.transform.position.y, targetUnitObject.transform.position.z, allDmgInfo[d].particles, -1);
                }

                if (allDmgInfo[d].resolveImpactWithDamage == true && allDmgInfo[d].impactSound.Length > 0)
                {
                    playSound(allDmgInfo[d].impactSound);
                }

                if (allDmgInfo[d].element == "Shield")
                {
                    // Negating a Shield amount turns a Shield of 5 into -5, so the subtraction
                    // below raises health or energy instead of lowering it.
                    allDmgInfo[d].amount *= -1;
                }

                // Set when excess Drain is turned into Health damage, so the Health branch below
                // does not count that damage in the score stats a second time.
                bool rolledOverIntoHealth = false;
                // Drain grows by the amount and is held between 0 and startMaxEnergy. If it drops
                // below 0 it resets to 0 and endEnergy is reported as full, so over-restoring
                // never banks extra energy.
                if (allDmgInfo[d].affects == "Energy")
                {
                    endEnergy -= allDmgInfo[d].amount;
                    if (allDmgInfo[d].amount < 0 && units[unitPos][unitSubPos].stats["Drain"] > 0)
                    { // if damage would be healing and target HP is already below max, they are "healed" (shows healing popup)
                        results.healedTarget = true;
                    }
                    units[unitPos][unitSubPos].stats["Drain"] += allDmgInfo[d].amount;
                    results.amountDealt += allDmgInfo[d].amount;
                    
                    if (units[unitPos][unitSubPos].stats["Drain"] < 0)
                    {
                        units[unitPos][unitSubPos].stats["Drain"] = 0;
                        endEnergy = startMaxEnergy;
                    }
                    else if (units[unitPos][unitSubPos].stats["Drain"] > startMaxEnergy)
                    {
                        // For characters, Drain past maximum energy spills into Health. With max
                        // Energy 10, Drain 8 and a hit of 5, Drain reaches 13, so affects becomes
                        // Health with amount 3 and Drain is set back to 10. Other unit categories
                        // are only clamped at the maximum.
                        if (units[unitPos][unitSubPos].category == "character")
                        {
                            Logger.Log("    " + units[unitPos][unitSubPos].stats["Drain"].ToString() + " Drain exceeds maxEnergy of " + startMaxEnergy + "; now rolling over into Health damage!");
                            allDmgInfo[d].affects = "Health";
                            allDmgInfo[d].amount = units[unitPos][unitSubPos].stats["Drain"] - startMaxEnergy;
                            rolledOverIntoHealth = true;

                            LoadedCharacter attackerChar = getUnitDataFromUniqueID(allDmgInfo[d].attackerID);
                            if (allDmgInfo[d].amount > 0)
                            { // damage was "real," incrementing metrics!
                                controllerScript.incrementScoreStat("Damage Taken", allDmgInfo[d].amount, units[unitPos][unitSubPos].unitArmy);
                                wasCharacterHurt = true;
                            }
                            // Damage Dealt is credited only when the two armies are not allies,
                            // and it is recorded here because the Health branch skips score stats
                            // for rolled-over damage.
                            if (!isAnAlly(units[unitPos][unitSubPos].unitArmy, attackerChar.unitArmy))
                            { // enemy attacks count towards kills/deaths scores
                                controllerScript.incrementScoreStat("Damage Dealt", allDmgInfo[d].amount, attackerChar.unitArmy);
                            }
                        }
                        units[unitPos][unitSubPos].stats["Drain"] = startMaxEnergy;
                    }
                    Logger.Log("    unit " + allDmgInfo[d].targetID.ToString() + " Drain is now " + units[unitPos][unitSubPos].stats["Drain"].ToString() + ", with endEnergy of " + endEnergy + "/" + startMaxEnergy + " from startHealth of " + startEnergy + "/" + startMaxEnergy + "; wasCharacterHurt = " + wasCharacterHurt);
                }
                // This is a separate if, not an else if, so an entry rewritten to Health by the
                // energy rollover is applied as health damage in the same pass.
                if (allDmgInfo[d].affects == "Health")
                {
                    LoadedCharacter attackerChar = getUnitDataFromUniqueID(allDmgInfo[d].attackerID);
                    
                    endHealth -= allDmgInfo[d].amount;
                    if (allDmgInfo[d].amount < 0 && units[unitPos][unitSubPos].stats["Damage"] > 0)
                    { // if damage would be healing and target HP is already below max, they are "healed" (shows healing popup)
                        results.healedTarget = true;
                    }
                    // Score stats are only kept for characters. Damage Taken counts positive
                    // amounts only, while a character hurt this way later triggers the Hurt
                    // animation.
                    if (units[unitPos][unitSubPos].category == "character" && !rolledOverIntoHealth)
                    {
                        if (allDmgInfo[d].amount > 0)
                        { // damage was "real," incrementing metrics!
                            controllerScript.incrementScoreStat("Damage Taken", allDmgInfo[d].amount, units[unitPos][unitSubPos].unitArmy);
                            wasCharacterHurt = true;
                        }
                        if (!isAnAlly(units[unitPos][unitSubPos].unitArmy, attackerChar.unitArmy))
                        { // enemy attacks count towards kills/deaths scores
                            controllerScript.incrementScoreStat("Damage Dealt", allDmgInfo[d].amount, attackerChar.unitArmy);
                        }
                    }
                    units[unitPos][unitSubPos].stats["Damage"] += allDmgInfo[d].amount;
                    results.amountDealt += allDmgInfo[d].amount;

                    // Healing past full leaves Damage at 0 and reports endHealth as the maximum.
                    // For example, Damage 3 healed by 5 would give -2 and is clamped.
                    if (units[unitPos][unitSubPos].stats["Damage"] < 0)
                    {
                        units[unitPos][unitSubPos].stats["Damage"] = 0;
                        endHealth = startMaxHealth;
                    }
                    Logger.Log("    unit " + allDmgInfo[d].targetID.ToString() + " Damage is now " + units[unitPos][unitSubPos].stats["Damage"].ToString() + ", with endHealth of " + endHealth + "/" + startMaxHealth + " from startHealth of " + startHealth + "/" + startMaxHealth + "; wasCharacterHurt = " + wasCharacterHurt);

                    // Death fires at most once per call, because targetIsDead stops a second entry
                    // from queuing the same target again. The unit is only added to deathsQueued
                    // here; it is not removed from the field.
                    if (units[unitPos][unitSubPos].stats["Damage"] >= startMaxHealth && !results.targetIsDead)
                    {
                        Logger.Log("    unit " + allDmgInfo[d].targetID.ToString() + " took " + allDmgInfo[d].amount.ToString() + " damage relative to maxHealth " + startMaxHealth);
                        results.targetIsDead = true;
                        deathsQueued.Add(allDmgInfo[d].targetID);
                        if (units[unitPos][unitSubPos].category == "character")
                        {
                            controllerScript.incrementScoreStat("Deaths", 1, units[unitPos][unitSubPos].unitArmy);
                            controllerScript.incrementScoreStat("Kills", 1, attackerChar.unitArmy);

                            // Unless Util.getGameName() matches the title compared here, falling
                            // in battle costs morale that scales with how far Damage went past max
                            // Health.
                            if (Util.getGameName() != "Telepath Tactics Liberated")
                            {
                                // With max Health 30 and Damage 41, excessDmg is 11 and
                                // woundIncrement is 5. woundLevel is then ceil(2.2) = 3, and
                                // moraleHit is 2 + 3/2 in integer division, which is 3. The hit is
                                // capped at 6 below.
                                int excessDmg = units[unitPos][unitSubPos].stats["Damage"] - startMaxHealth;
                                float woundIncrement = 2f + (0.1f * startMaxHealth);
                                int woundLevel = Mathf.CeilToInt(excessDmg / woundIncrement);
                                int moraleHit = 2 + Mathf.FloorToInt((float)(woundLevel / 2));
                                if (moraleHit > 6)
                                {
                                    moraleHit = 6;
                                }
                                units[unitPos][unitSubPos].setMorale("-:" + moraleHit);
                                Logger.Log("playing " + Util.getGameName() + "; morale loss for falling in battle is enabled!");
                                Logger.Log("   " + units[unitPos][unitSubPos].getName() + " taking " + excessDmg.ToString() + " excessDmg; woundIncrement = " + woundIncrement.ToString() + "; woundLevel = " + woundLevel.ToString() + "; moraleHit = " + moraleHit.ToString() + ", for a new morale of " + units[unitPos][unitSubPos].stats["Morale"].ToString());
                                // The computed wound level is stored on the unit only under the
                                // Wound Level death rule. Morale loss and the wounded memory apply
                                // either way.
                                if (controllerScript.deathRules == "Wound Level")
                                {
                                    units[unitPos][unitSubPos].stats["Wound Level"] = woundLevel;
                                    Logger.Log("   deathRules = " + controllerScript.deathRules + "; unit given wound level of " + woundLevel.ToString());
                                }
                                units[unitPos][unitSubPos].addMemory("wounded", Util.currScene, attackerChar.getName(), -1, "negative");
                            }
                            // queuedDeathMonologue limits the Defeat bark to one per unit, even if
                            // the unit is hit again before its death is processed.
                            if (!Util.isIntInList(queuedDeathMonologue, units[unitPos][unitSubPos].uniqueID))
                            {
                                checkForCombatBark(units[unitPos][unitSubPos], attackerChar, "Defeat", 100);
                                queuedDeathMonologue.Add(units[unitPos][unitSubPos].uniqueID);
                            }
                        }
                        // A killing blow gets a shake of at least 0.4 duration and 0.2 magnitude,
                        // which then competes in the maximum taken below.
                        if (allDmgInfo[d].shakeDuration < 0.4f)
                        {
                            allDmgInfo[d].shakeDuration = 0.4f;
                        }
                        if (allDmgInfo[d].shakeMagnitude < 0.2f)
                        {
                            allDmgInfo[d].shakeMagnitude = 0.2f;
                        }

                        // The loop runs backwards so that RemoveAt does not shift entries it has
                        // not visited yet. Attacks marked survivesDeath stay queued.
                        for (int q = attacksQueued.Count - 1; q > -1; q--)
                        { // removing any attacks queued up when the unit was alive, which should now be negated because the unit died
                            if (!attacksQueued[q].survivesDeath && attacksQueued[q].attackerID == allDmgInfo[d].targetID)
                            {
                                attacksQueued.RemoveAt(q);
                            }
                        }
                    }

                }
                else if (allDmgInfo[d].affects == "Max Health")
                {
                    // NOTE: could interfere with an existing max-health-lowering system!
                    units[unitPos][unitSubPos].stats["Health"] -= allDmgInfo[d].amount;
                    // Lowering the maximum while Damage stays the same also lowers current health
                    // by the same amount. endHealth does not change, so no health bar is drawn for
                    // it.
                    results.amountDealt += allDmgInfo[d].amount;
                    Logger.Log("    unit " + allDmgInfo[d].targetID.ToString() + " Max Health is now " + units[unitPos][unitSubPos].stats["Health"].ToString());
                }
                else if (allDmgInfo[d].affects == "Max Energy")
                {
                    // NOTE: could interfere with an existing max-energy-lowering system!
                    units[unitPos][unitSubPos].stats["Energy"] -= allDmgInfo[d].amount;
                    results.amountDealt += allDmgInfo[d].amount;
                    Logger.Log("    unit " + allDmgInfo[d].targetID.ToString() + " Max Energy is now " + units[unitPos][unitSubPos].stats["Energy"].ToString());
                }
                else if (units[unitPos][unitSubPos].stats.ContainsKey(allDmgInfo[d].affects))
                { // primarily here for Speed and x-movement debuffs; might have problems with side effects like triggered attacks
                    units[unitPos][unitSubPos].stats[allDmgInfo[d].affects] -= allDmgInfo[d].amount;
                    results.amountDealt += allDmgInfo[d].amount;
                    Logger.Log("    unit " + allDmgInfo[d].targetID.ToString() + " " + allDmgInfo[d].affects + " is now " + units[unitPos][unitSubPos].stats[allDmgInfo[d].affects].ToString());
                }

                // Keeps the largest shake values seen so far across entries.
                if (allDmgInfo[d].shakeDuration > shakeDuration)
                {
                    shakeDuration = allDmgInfo[d].shakeDuration;
                }
                if (allDmgInfo[d].shakeMagnitude > shakeMagnitude)
                {
                    shakeMagnitude = allDmgInfo[d].shakeMagnitude;
                }

                Logger.Log("unit " + allDmgInfo[d].targetID.ToString() + " took " + allDmgInfo[d].amount.ToString() + " " + allDmgInfo[d].affects + " damage; is dead? " + results.targetIsDead.ToString());
            }

            // Hurt plays at most once per call, and only when a character took positive Health
            // damage, including damage rolled over from energy.
            if (wasCharacterHurt)
            {
                targetUnitObject.GetComponent<UnitScript>().newAnim("Hurt", false, false, "");
            }

            // Status names are announced only when the target survived and the caller has not
            // already announced them. results.statusEffectsApplied is filled only in this branch.
            if (statusEffectsThatHit.Count > 0 && !results.targetIsDead && !alreadyAnnouncedStatus)
            {
                List<string> allHitEffectNames = new List<string>();
                List<string> uniqueHitEffectNames = new List<string>();

                foreach (StatusEffect sEffect in statusEffectsThatHit)
                {
                    allHitEffectNames.Add(sEffect.name);
                    results.statusEffectsApplied.Add(sEffect);
                    if (!Util.isStringInList(uniqueHitEffectNames, sEffect.name))
                    {
                        uniqueHitEffectNames.Add(sEffect.name);
                    }
                }

                // Repeated effects merge into one popup with a count, so two Poison hits become
                // "Poison x2", shown in the order each name first appeared.
                for (int i = 0; i < uniqueHitEffectNames.Count; i++)
                {
                    int instances = Util.timesStringAppearsInList(allHitEffectNames, uniqueHitEffectNames[i]);
                    if (instances > 1)
                    {
                        uniqueHitEffectNames[i] = uniqueHitEffectNames[i] + " x" + instances.ToString();
                    }
                }

                for (int i = 0; i < uniqueHitEffectNames.Count; i++)
                {
                    allPopups.Add(new List<string> { uniqueHitEffectNames[i] + "!", "PopUp3D", "yellow" });
                    Logger.Log("   status effect popup prepped: " + uniqueHitEffectNames[i] + "; allPopups.Count = " + allPopups.Count.ToString());
                }
            }

            // All popups go out in one createPopups call over the target's space.
            if (allPopups.Count > 0)
            {
                Logger.Log("   creating popups in damageChar(); allPopups.Count = " + allPopups.Count.ToString());
                createPopups(allPopups, unitSpaceTransform, units[unitPos][unitSubPos].uniqueID, 20);
            }
            // Each bar animates from start to end value only when that value changed. Changing
            // only Max Health or Max Energy draws no bar.
            if (endHealth != startHealth)
            {
                createHealthBar(startMaxHealth, startHealth, endHealth, allDmgInfo[0].targetID, unitSpaceTransform, true);
            }
            if (endEnergy != startEnergy)
            {
                createEnergyBar(startMaxEnergy, startEnergy, endEnergy, allDmgInfo[0].targetID, unitSpaceTransform);
            }
            if (shakeDuration > 0 && shakeMagnitude > 0)
            {
                Logger.Log("initiating SCREEN SHAKE: shakeMagnitude " + shakeMagnitude.ToString() + ", shakeDuration " + shakeDuration.ToString() + "!");
                controllerScript.shakeScreen(shakeDuration, shakeMagnitude);
            }
        }

        results.allPopups = allPopups;

        return results;
    }

    /// <summary>
    /// Damages the unit found by name with a scripted hit that has no attacker, then resolves the
    /// damage queue right away. The blank attack uses backstab and sidestab multipliers of 1, and
    /// calculateDamage gets zero for both offensive stats. That leaves target-side factors, such as
    /// the unit's terrain stat modifiers, as the only things that can change baseDamageAmount.
    /// </summary>
    public bool damageUnit(string charName, int baseDamageAmount, string element, string affects, string direction)
    { // used for custom damaging sources OUTSIDE of the normal attack sequence
        bool hadDeathMonologue = false;

        LoadedCharacter unitData = getUnitDataFromName(charName, null);

        // tPos is used only to look up terrain stat modifiers for the tile the unit stands on.
        int tPos = getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]);

        if (unitData.category != "Not Found")
        {
            Attack blankAttack = new Attack(null);
            blankAttack.element = element;
            blankAttack.backstabMultiplier = 1;
            blankAttack.sidestabMultiplier = 1;

            DamageInfo dmgInfo = new DamageInfo();
            dmgInfo.targetID = unitData.uniqueID;
            dmgInfo.attackerID = -1;
            dmgInfo.amount = Util.calculateDamage(baseDamageAmount, 0, 0, blankAttack, null, unitData, terrain[tPos].getStatModifiersForUnit(unitData.uniqueID), "None", false, false); // no strength/magic because comes from scripting
            dmgInfo.fromQueuedAttack = -1;
            dmgInfo.element = element;
            dmgInfo.affects = affects;
            dmgInfo.particles = "Sparks";
            // Unlike damageUnitAtCoords, this path passes the direction on as the hit stagger
            // direction.
            dmgInfo.hitStaggerDir = direction;
            dmgInfo.shakeDuration = 0.1f;
            dmgInfo.shakeMagnitude = 0.1f;
            dmgInfo.statusEffects = new List<StatusEffect>();
            dmgInfo.ignoreStatFXRes = 0;

            // The entry is queued rather than passed to damageChar, so it goes through
            // processDamageQueue, and checkForOnDeathAttacks runs after that damage has been
            // applied.
            damageQueued.Add(dmgInfo);

            processDamageQueue();
            checkForOnDeathAttacks();

            // Processing of deathsQueued is scheduled 0.1 seconds later only when
            // checkDialogueQueue returns false.
            if (!controllerScript.checkDialogueQueue())
            { // DEATH DIALOGUES will DELAY ON DEFEAT SCREEN DISPLAY!
                StartCoroutine(waitToProcessDeathsQueue(0.1f));
            }
        }

        return hadDeathMonologue;
    }

    /// <summary>
    /// Damages units on the tile at (atY, atX) with a scripted hit that has no attacker. A position
    /// outside the units list does nothing.
    /// </summary>
    public void damageUnitAtCoords(int atY, int atX, int baseDamageAmount, string element, string affects, string direction, bool charactersOnly = false)
    {
        Logger.Log("running damageUnitAtCoords() " + atY.ToString() + " , " + atX.ToString() + "; base amt = " + baseDamageAmount.ToString() + ", elem = " + element + ", affects = " + affects + ", charactersOnly = " + charactersOnly.ToString());

        int tPos = getVectorPosFromCoords(atY, atX);

        if (tPos > -1 && tPos < units.Count)
        {
            List<LoadedCharacter> unitsInTile = units[tPos];
            Logger.Log("   detected " + unitsInTile.Count.ToString() + " units on spacePos = " + tPos.ToString());

            // Each unit gets a sort value: characters 0, objects 1, bridges 2. Other categories
            // are never hit, and charactersOnly leaves out objects and bridges as well.
            List<SortableListEntry> unitsByCategory = new List<SortableListEntry>();

            for (int u = 0; u < unitsInTile.Count; u++)
            {
                SortableListEntry thisEntry = new SortableListEntry();
                thisEntry.unitData = unitsInTile[u];

                if (unitsInTile[u].category == "character")
                {
                    thisEntry.val = 0;
                    unitsByCategory.Add(thisEntry);
                }
                else if (!charactersOnly)
                {
                    if (unitsInTile[u].category == "object")
                    {
                        thisEntry.val = 1;
                        unitsByCategory.Add(thisEntry);
                    }
                    else if (unitsInTile[u].category == "bridge")
                    {
                        thisEntry.val = 2;
                        unitsByCategory.Add(thisEntry);
                    }
                }
            }

            // OrderBy is stable, so units with the same category keep their order within the tile.
            unitsByCategory = unitsByCategory.OrderBy(entry => entry.val).ToList();

            // Most elements hit only the first sorted unit, while Explosive hits every one. On a
            // tile with a bridge and a character, Fire damages only the character and Explosive
            // damages both. An empty tile queues nothing, but the queue is still processed.
            int numOfDmgInstances = 1;
            if (element == "Explosive")
            {
                numOfDmgInstances = unitsByCategory.Count;
            }

            Attack blankAttack = new Attack(null);
            blankAttack.element = element;
            blankAttack.backstabMultiplier = 1;
            blankAttack.sidestabMultiplier = 1;

            for (int u = 0; u < numOfDmgInstances; u++)
            {
                if (u < unitsByCategory.Count)
                {
                    LoadedCharacter uChar = unitsByCategory[u].unitData;

                    DamageInfo dmgInfo = new DamageInfo();
                    dmgInfo.targetID = uChar.uniqueID;
                    dmgInfo.attackerID = -1;
                    dmgInfo.amount = Util.calculateDamage(baseDamageAmount, 0, 0, blankAttack, null, uChar, terrain[tPos].getStatModifiersForUnit(uChar.uniqueID), "None", false, false); // no strength/magic because comes from scripting
                    dmgInfo.fromQueuedAttack = -1;
                    dmgInfo.element = element;
                    dmgInfo.affects = affects;
                    dmgInfo.particles = "Sparks";
                    dmgInfo.shakeDuration = 0.1f;
                    dmgInfo.shakeMagnitude = 0.1f;
                    dmgInfo.statusEffects = new List<StatusEffect>();
                    dmgInfo.ignoreStatFXRes = 0;

                    damageQueued.Add(dmgInfo);
                }
            }

            processDamageQueue();
            checkForOnDeathAttacks();

            if (!controllerScript.checkDialogueQueue())
            { // DEATH DIALOGUES will DELAY ON DEFEAT SCREEN DISPLAY!
                StartCoroutine(waitToProcessDeathsQueue(0.1f));
            }
        }
    }

    /// <summary>
    /// Decides whether an attacker earns experience for a skill use and passes it to
    /// storeExperience, returning whether anything was stored. Nothing is stored in exploration
    /// mode, for attackerID -1, for generic units or for armies that are not human. Create always
    /// gives a flat 15. A Shield on an allied character gives 15. Other elements on a character of
    /// a different army give level-scaled experience, and a use with no target gives the base
    /// amount less a repeat penalty.
    /// </summary>
    private bool checkToStoreExp(int baseExpAmt, int skillCost, string skillName, int attackerID, LoadedCharacter targetData, string element)
    {
        bool storedExp = false;
        if (!explorationMode)
        {
            Logger.Log("running checkToStoreExp(); attackerID = " + attackerID.ToString() + "; baseExpAmt = " + baseExpAmt.ToString());
            if (attackerID > -1)
            {
                LoadedCharacter aUnit = getUnitDataFromUniqueID(attackerID);
                if (aUnit.category != "Not Found" && !aUnit.isGeneric)
                {
                    if (controllerScript.getArmyInfo(aUnit.unitArmy).isHuman)
                    {
                        int targetID = -1;
                        if (targetData != null)
                        {
                            targetID = targetData.uniqueID;
                        }

                        // subsequentUsesVsTarget is one less than what trackSkillUse returns for
                        // this skill and target, with targetID -1 when there is no target;
                        // storeExperience cuts experience by it.
                        int subsequentUsesVsTarget = aUnit.trackSkillUse(skillName, targetID) - 1;
                        Logger.Log("   element = " + element + "; targetID = " + targetID.ToString() + "; subsequentUsesVsTarget = " + subsequentUsesVsTarget.ToString());

                        if (element == "Create")
                        {
                            storeExperience(attackerID, 15, skillCost, subsequentUsesVsTarget); // using a base skill gives only this much experience!
                            storedExp = true;
                        }
                        else if (targetData != null)
                        {
                            // A non-character target, such as an object, gives no experience
                            // whatever the element.
                            if (targetData.category == "character")
                            { // only characters can give experience/hurt your allies
                                if (element == "Shield")
                                { // giving a shield gives exp to the CASTER
                                    if (isAnAlly(targetData.unitArmy, aUnit.unitArmy))
                                    {
                                        storeExperience(attackerID, 15, skillCost, subsequentUsesVsTarget);
                                        storedExp = true;
                                    }
                                }
                                else if (aUnit.unitArmy != targetData.unitArmy)
                                { // attacks on your own army are for support only
                                    int expVal = Util.scaleExp(baseExpAmt, aUnit.stats["Level"], aUnit.stats["PromotionLevels"], targetData.getLevel());
                                    Logger.Log("   experience scaled from " + baseExpAmt.ToString() + " to " + expVal.ToString() + " based on level difference (attacker lvl " + aUnit.getLevel().ToString() + ", target lvl " + targetData.getLevel().ToString() + ")");
                                    storeExperience(attackerID, expVal, skillCost, subsequentUsesVsTarget);
                                    storedExp = true;
                                }
                            }
                        }
                        else
                        { // no target?
                            // With no target, 10% per earlier use is taken first. Base 20 with 2
                            // earlier uses drops by 4 to 16, and storeExperience then takes
                            // roundToInt(16 × 2 × 0.125) = 4 more, leaving 12.
                            int repeatPenalty = Util.roundToInt(baseExpAmt * subsequentUsesVsTarget * 0.1f);
                            baseExpAmt -= repeatPenalty;
                            if (baseExpAmt < 0)
                            {
                                baseExpAmt = 0;
                            }
                            storeExperience(attackerID, baseExpAmt, skillCost, subsequentUsesVsTarget);
                            storedExp = true;
                        }
                    }
                }
            }
            Logger.Log("   storedExp = " + storedExp.ToString());
        }
        return storedExp;
    }

    /// <summary>
    /// Applies a 12.5% penalty per earlier use to both the experience and the skill cost, clamps
    /// each at 0, then merges the result into expToDistribute by unit. For example, 40 experience
    /// with 3 earlier uses loses 15 and becomes 25. A skill cost of 8 loses 3 and becomes 5. With 9
    /// earlier uses, 40 loses 45 and clamps to 0.
    /// </summary>
    private void storeExperience(int uniqueID, int targetAmt, int skillCost, int subsequentUsesVsTarget)
    {
        Logger.Log("running storeExperience(); uniqueID = " + uniqueID.ToString() + "; targetAmt = " + targetAmt.ToString() + "; skillCost = " + skillCost.ToString() + "; subsequentUsesVsTarget = " + subsequentUsesVsTarget.ToString());

        bool entryFound = false;

        int repeatPenalty = Util.roundToInt(targetAmt * subsequentUsesVsTarget * 0.125f);
        targetAmt -= repeatPenalty;

        int skillRepeatPenalty = Util.roundToInt(skillCost * subsequentUsesVsTarget * 0.125f);
        skillCost -= skillRepeatPenalty;

        if (targetAmt < 0)
        {
            targetAmt = 0;
        }
        if (skillCost < 0)
        {
            skillCost = 0;
        }

        // A later call for the same unit adds to targetValue and numOfTargets only. The skillCost
        // kept is the one from the unit's first entry.
        for (int e = 0; e < expToDistribute.Count; e++)
        {
            if (expToDistribute[e].uniqueID == uniqueID)
            {
                expToDistribute[e].targetValue += targetAmt;
                expToDistribute[e].numOfTargets += 1;
                entryFound = true;
                break;
            }
        }

        if (!entryFound)
        { // add new entry
            ExpInfo newInfo = new ExpInfo();
            newInfo.uniqueID = uniqueID;
            newInfo.targetValue += targetAmt;
            newInfo.numOfTargets += 1;
            newInfo.skillCost = skillCost;
            expToDistribute.Add(newInfo);
        }
    }

    /// <summary>
    /// Grants each unit its combined total through gainExp, then replaces the list, so each stored
    /// amount is granted only once.
    /// </summary>
    private void distributeExperience()
    {
        Logger.Log("running distributeExperience()");
        for (int e = 0; e < expToDistribute.Count; e++)
        {
            int uniqueID = expToDistribute[e].uniqueID;
            int totalExp = expToDistribute[e].getTotalExp();
            Logger.Log("   stored exp " + e.ToString() + ": char " + uniqueID.ToString() + " should gain " + totalExp.ToString());
            gainExp(uniqueID, totalExp);
        }
        expToDistribute = new List<ExpInfo>();
    }

    /// <summary>
    /// Adds experience to a character, scaled by Util.expScaling and rounded, and returns whether
    /// the unit leveled up. charLeveler does the leveling and returns the updated unit, along with
    /// tags to remove and the level-up details read below. Units that are not characters, or are
    /// not found, only log.
    /// </summary>
    public bool gainExp(int uniqueID, int amt)
    {
        bool leveledUp = false;
        LoadedCharacter unit = getUnitDataFromUniqueID(uniqueID);
        if (unit.category == "character")
        {
            int adjustedAmt = Util.roundToInt(Util.expScaling * amt);
            
            int oldExp = unit.stats["Experience"];
            int oldLevel = unit.stats["Level"];

            Logger.Log("running gainExp(); char " + uniqueID.ToString() + ", " + unit.getName() + "; adding " + adjustedAmt.ToString() + " to " + oldExp.ToString());
            unit = charLeveler.gainExp(unit, adjustedAmt);

            // Tags listed by charLeveler after leveling are removed from the unit.
            if (charLeveler.removeTags.Count > 0)
            {
                for (int r = 0; r < charLeveler.removeTags.Count; r++)
                {
                    unit.removeTags(charLeveler.removeTags[r], "", "", -999);
                }
            }

            int newLevel = unit.stats["Level"];
            int newExp = unit.stats["Experience"];
            // On a level change, newExp is forced to 100, so the bar fills completely instead of
            // showing the leftover experience after the wrap.
            if (oldLevel != newLevel)
            {
                leveledUp = true;
                newExp = 100;
            }

            GameObject unitSpace = getUnitObject(uniqueID);
            createExpBar(oldExp, newExp, unit.getExpToLevel(), uniqueID, unitSpace.transform);

            // A level-up pauses an active AI turn and is queued with the original level and
            // changes, which displayLevelUp uses later.
            if (leveledUp)
            {
                if (isComputerBrainActive())
                {
                    pauseAITurn();
                }
                LevelUpInfo luInfo = new LevelUpInfo();
                luInfo.unitData = unit;
                luInfo.origLevel = charLeveler.origLevel;
                luInfo.changesMade = charLeveler.changesMade;
                levelUpsQueued.Add(luInfo);
                Logger.Log("   " + unit.getName() + " added to levelUpsQueued; " + levelUpsQueued.Count.ToString() + " units now queued to level up!");
            }
        }
        else if (unit.category == "Not Found")
        {
            Logger.Log("   character not found!");
        }
        else
        {
            Logger.Log("   not a character");
        }
        return leveledUp;
    }

    /// <summary>
    /// Shows the oldest queued level-up, but only outside combat, and returns true when one was
    /// taken off the queue. When createLevelUpScreen returns false, the entry stays first in the
    /// queue for the next call, so level-ups are shown one at a time in the order they were earned.
    /// </summary>
    public bool displayLevelUp()
    {
        bool storedQueueChange = false;
        if (!inCombat)
        { // processed once when battle ends, and once after each damage sequence afterward
            if (levelUpsQueued.Count > 0)
            {
                Logger.Log("running displayLevelUp() in BattlefieldScript; " + levelUpsQueued.Count.ToString() + " units queued up to level up!");
                if (controllerScript.createLevelUpScreen(levelUpsQueued[0].unitData, levelUpsQueued[0].changesMade))
                { // the level-up screen is already open when it returns false
                    controllerScript.changeCursor("Default");
                    storedQueueChange = true;
                    levelUpsQueued.RemoveAt(0);
                }
                else
                {
                    Logger.Log("   already displaying a level-up; current level-up remains in queue...");
                }
            }
        }
        else
        {
            Logger.Log("running displayLevelUp() in BattlefieldScript, but inCombat = true; wait.");
        }
        return storedQueueChange;
    }

    /// <summary>
    /// Lets callers check whether level-up screens are still pending before they move on.
    /// </summary>
    public int getLevelUpsQueued()
    {
        return levelUpsQueued.Count;
    }

    /// <summary>
    /// Sets the flag that resumeAITurn clears; gainExp calls this when a level-up happens while the
    /// AI brain is active.
    /// </summary>
    public void pauseAITurn()
    {
        Logger.Log("running pauseAITurn() in BattlefieldScript");
        computerBrainScript.paused = true;
    }

    /// <summary>
    /// Unpauses the AI only when no combat is running and no units are moving; otherwise it just
    /// logs and returns. If the AI turn has not started yet, it is initiated. Otherwise the best
    /// move is run after a 0.2 second wait.
    /// </summary>
    public void resumeAITurn()
    {
        bool unitsAreMoving = areUnitsMoving();
        Logger.Log("running resumeAITurn() in BattlefieldScript; inCombat = " + inCombat.ToString() + "; areUnitsMoving() = " + unitsAreMoving.ToString());
        if (!inCombat)
        {
            if (!unitsAreMoving)
            {
                controllerScript.changeCursor("Hourglass");
                computerBrainScript.paused = false;
                if (!computerBrainScript.hasTurnInitiated())
                {
                    initiateAITurn();
                }
                else
                {
                    waitToExecuteBestMove(0.2f);
                }
            }
            else
            {
                Logger.Log("ERROR: attempted to resume AI turn while units are moving! ignoring command.");
            }
        }
        else
        {
            Logger.Log("ERROR: attempted to resume AI turn while inCombat! ignoring command.");
        }
    }

    public void endAITurn()
    {
        Logger.Log("running endAITurn() in BattlefieldScript; forcing AI to end turn prematurely");
        computerBrainScript.endAITurn();
    }

    public void checkForExPassiveUnitMoves(LoadedCharacter unitData)
    { // accessed in Controller
        computerBrainScript.findExPassiveUnitMoves(unitData);
    }

    public bool areDeathsQueued()
    { // accessed in Controller
        // This local has the same name as the deathsQueued field, which is why the list is read
        // through this.deathsQueued.
        bool deathsQueued = false;
        if (this.deathsQueued.Count > 0)
        {
            deathsQueued = true;
        }
        return deathsQueued;
    }
}
