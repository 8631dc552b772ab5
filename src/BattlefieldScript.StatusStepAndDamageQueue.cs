/*
 * Advances per-turn status effects for one army and resolves the shared damage queue that those
 * effects, environmental hazards and other callers fill. stepStatusEffects turns each unit's
 * Regenerating, Poisoned and Burning effects into DamageInfo entries on damageQueued. It then
 * drains the queue through processDamageQueue and finishes with distributeExperience.
 * processDamageQueue takes the queue one target at a time: it rolls queued status effects onto the
 * target, applies all that target's damage in one damageChar call, and handles experience, barks,
 * dialogue, memories and counterattacks. removeStatusEffectsFromArmy and removeStatusEffects count
 * effect durations down and undo expired effects via removeEffectsOfStatusEffect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class BattlefieldScript : MonoBehaviour
{
    /// <summary>
    /// Returns the uniqueID of every unit that got a queued entry, one ID per entry. A unit with
    /// both Poisoned and Burning, or one also hit by the environment, therefore appears more than
    /// once. The queue is drained before returning, so the listed units have already been damaged
    /// or healed.
    /// </summary>
    public List<int> stepStatusEffects(int forArmy)
    {
        Logger.Log("running stepStatusEffects() in BattlefieldScript; forArmy = " + forArmy.ToString());
        List<int> result = new List<int>();
        List<LoadedCharacter> army = getPlayerArmy(forArmy, false, false);

        foreach (LoadedCharacter characterData in army)
        {
            if (characterData.statusEffects != null && characterData.statusEffects.Count > 0)
            {
                // Terrain index of the unit's tile. It supplies the tile's stat modifiers to
                // calculateDamage and is used for the water and lava checks below.
                int vectorPosFromCoords = getVectorPosFromCoords(characterData.coords[0], characterData.coords[1]);
                for (int i = characterData.statusEffects.Count - 1; i > -1; i--)
                {
                    StatusEffect statusEffect = characterData.statusEffects[i];
                    Logger.Log("  " + characterData.getName() + " has status effect " + statusEffect.name);

                    // Heavy and Levitating only reassert the move type on each step; undoing them
                    // happens in removeEffectsOfStatusEffect when they expire.
                    if (statusEffect.name == "Heavy")
                    {
                        characterData.moveType = "Land";
                    }
                    else if (statusEffect.name == "Levitating")
                    {
                        characterData.moveType = "Flying";
                    }
                    else if (statusEffect.name == "Regenerating")
                    {
                        // The tick is a percentage of the Health stat. Power 10 on a unit with
                        // Health 80 gives round(0.1 * 80) = 8 before calculateDamage adjusts it
                        // for the unit and its tile.
                        int healAmount = Mathf.RoundToInt(statusEffect.power * 0.01f * characterData.stats["Health"]);
                        // A bare Attack with both stab multipliers at 1, so facing never scales
                        // the tick. The Shield element is what marks the entry as healing in
                        // processDamageQueue.
                        Attack healAttack = new Attack(null);
                        healAttack.element = "Shield";
                        healAttack.backstabMultiplier = 1f;
                        healAttack.sidestabMultiplier = 1f;

                        // attackerID credits the unit that imposed the effect, which drives
                        // experience and Hidden removal in processDamageQueue. fromQueuedAttack -1
                        // means no entry in attacksQueued backs this damage.
                        DamageInfo healDamage = new DamageInfo
                        {
                            targetID = characterData.uniqueID,
                            attackerID = statusEffect.imposedBy,
                            amount = Util.calculateDamage(healAmount, 0, 0, healAttack, null, characterData, terrain[vectorPosFromCoords].getStatModifiersForUnit(characterData.uniqueID), "None", false, false),
                            fromQueuedAttack = -1,
                            element = "Shield",
                            affects = "Health",
                            particles = "Sparks",
                            hitStaggerDir = "",
                            shakeDuration = 0f,
                            shakeMagnitude = 0f,
                            statusEffects = new List<StatusEffect>(),
                            ignoreStatFXRes = 0
                        };
                        // Only queued here; nothing is applied until processDamageQueue runs at
                        // the end of this method.
                        damageQueued.Add(healDamage);
                        result.Add(healDamage.targetID);

                        Logger.Log("   " + characterData.getName() + " due to be affected by Regenerating!");
                    }
                    else if (statusEffect.name == "Poisoned")
                    {
                        // Same percentage-of-Health formula as Regenerating, but with the Poison
                        // element and resolveImpactWithDamage set.
                        int poisonAmount = Mathf.RoundToInt(statusEffect.power * 0.01f * characterData.stats["Health"]);
                        Attack poisonAttack = new Attack(null);
                        poisonAttack.element = "Poison";
                        poisonAttack.backstabMultiplier = 1f;
                        poisonAttack.sidestabMultiplier = 1f;

                        DamageInfo poisonDamage = new DamageInfo
                        {
                            targetID = characterData.uniqueID,
                            attackerID = statusEffect.imposedBy,
                            amount = Util.calculateDamage(poisonAmount, 0, 0, poisonAttack, null, characterData, terrain[vectorPosFromCoords].getStatModifiersForUnit(characterData.uniqueID), "None", false, false),
                            fromQueuedAttack = -1,
                            element = "Poison",
                            affects = "Health",
                            particles = "Sparks",
                            impactSound = "Inhale",
                            hitStaggerDir = "",
                            resolveImpactWithDamage = true,
                            shakeDuration = 0f,
                            shakeMagnitude = 0f,
                            statusEffects = new List<StatusEffect>(),
                            ignoreStatFXRes = 0
                        };
                        damageQueued.Add(poisonDamage);
                        result.Add(poisonDamage.targetID);

                        Logger.Log("   " + characterData.getName() + " due to be damaged by Poisoned!");
                    }
                    else if (statusEffect.name == "Burning")
                    {
                        bool extinguished = false;
                        // Water puts the fire out only when the unit is actually in it. The tile
                        // must be liquid that is Cold, Drowning or described as Water; the unit
                        // must not be Flying; and no bridge or fly-only object may be on the
                        // space.
                        if (terrain[vectorPosFromCoords].phase == "liquid" && (terrain[vectorPosFromCoords].element == "Cold" || terrain[vectorPosFromCoords].element == "Drowning" || terrain[vectorPosFromCoords].description == "Water") && characterData.moveType != "Flying" && !isBridgeOnSpace(vectorPosFromCoords) && !isFlyOnlyObjOnSpace(vectorPosFromCoords, -1))
                        {
                            extinguished = true;
                        }

                        if (!extinguished)
                        {
                            int burnAmount = Mathf.RoundToInt(statusEffect.power * 0.01f * characterData.stats["Health"]);
                            Attack burnAttack = new Attack(null);
                            burnAttack.element = "Heat";
                            burnAttack.backstabMultiplier = 1f;
                            burnAttack.sidestabMultiplier = 1f;

                            DamageInfo burnDamage = new DamageInfo
                            {
                                targetID = characterData.uniqueID,
                                attackerID = statusEffect.imposedBy,
                                amount = Util.calculateDamage(burnAmount, 0, 0, burnAttack, null, characterData, terrain[vectorPosFromCoords].getStatModifiersForUnit(characterData.uniqueID), "None", false, false),
                                fromQueuedAttack = -1,
                                element = "Heat",
                                affects = "Health",
                                particles = "Sparks",
                                impactSound = "Fire Burn",
                                hitStaggerDir = "",
                                resolveImpactWithDamage = true,
                                shakeDuration = 0f,
                                shakeMagnitude = 0f,
                                statusEffects = new List<StatusEffect>(),
                                ignoreStatFXRes = 0
                            };
                            damageQueued.Add(burnDamage);
                            result.Add(burnDamage.targetID);

                            Logger.Log("   " + characterData.getName() + " due to be damaged by Burning!");
                        }
                        else
                        {
                            // When extinguished, no damage is queued and the unit's ID is not
                            // added to the result; only an Extinguished! popup is shown.
                            List<List<string>> popUpList = new();

                            popUpList.Add(new()
                            {
                                "Extinguished!",
                                "PopUp3D",
                                "yellow"
                            });

                            createPopups(popUpList, getUnitObject(characterData.uniqueID).transform, characterData.uniqueID, 0);
                        }
                    }
                    else if (statusEffect.name == "Frozen")
                    {
                        // Mirrors the Burning test, but for liquid that is Heat or described as
                        // Lava. In this method it only shows a Thawed! popup and leaves the effect
                        // list as it is.
                        if (terrain[vectorPosFromCoords].phase == "liquid" && (terrain[vectorPosFromCoords].element == "Heat" || terrain[vectorPosFromCoords].description == "Lava") && characterData.moveType != "Flying" && !isBridgeOnSpace(vectorPosFromCoords) && !isFlyOnlyObjOnSpace(vectorPosFromCoords, -1))
                        {
                            List<List<string>> popUpList2 = new();

                            popUpList2.Add(new()
                            {
                                "Thawed!",
                                "PopUp3D",
                                "yellow"
                            });

                            createPopups(popUpList2, getUnitObject(characterData.uniqueID).transform, characterData.uniqueID, 0);
                        }
                    }
                }
            }
        }

        // queueEnvironmentalDamage adds its own entries to damageQueued for this army. Their
        // target IDs join the result before the whole queue is drained.
        foreach (int envItem in queueEnvironmentalDamage(forArmy))
        {
            Logger.Log("   unit " + envItem.ToString() + " due to be damaged by the environment!");
            result.Add(envItem);
        }

        // processDamageQueue is where checkToStoreExp gets called, so it runs before
        // distributeExperience.
        processDamageQueue();
        distributeExperience();

        return result;
    }

    /// <summary>
    /// Counts effect durations down by amount for every unit of fromArmy. When includeRemovedUnits
    /// is true, units that have left the field are counted down too.
    /// </summary>
    public void removeStatusEffectsFromArmy(int fromArmy, int amount, bool includeRemovedUnits = false)
    {
        Logger.Log("running removeStatusEffects() in BattlefieldScript; fromArmy = " + fromArmy.ToString() + ", amount = " + amount.ToString() + ", includeRemovedUnits = " + includeRemovedUnits.ToString());
        // Pending deaths are resolved before the army list is read.
        processDeathsQueue();

        List<LoadedCharacter> army = getPlayerArmy(fromArmy, false, false);
        if (includeRemovedUnits)
        {
            List<LoadedCharacter> removedUnitsFromArmy = getRemovedUnitsFromArmy(fromArmy);
            for (int i = 0; i < removedUnitsFromArmy.Count; i++)
            {
                // Removed units whose uniqueID is already in the list are skipped, so no unit is
                // stepped twice.
                if (!Util.isUnitInList(army, removedUnitsFromArmy[i].uniqueID))
                {
                    army.Add(removedUnitsFromArmy[i]);
                    Logger.Log("   added removed unit " + removedUnitsFromArmy[i].uniqueID.ToString() + ", " + removedUnitsFromArmy[i].getName() + ", to list for sfx removal");
                }
            }
        }

        foreach (LoadedCharacter unitData in army)
        {
            removeStatusEffects(unitData, amount);
        }
    }

    /// <summary>
    /// Subtracts amount from each effect's length and strips effects that drop below zero. Lengths
    /// of 10000 or more are never changed, so they act as permanent. An effect still lasts at
    /// length 0: length 1 stepped by 1 becomes 0 and stays, and the next step gives -1 and removes
    /// it.
    /// </summary>
    public void removeStatusEffects(LoadedCharacter unitData, int amount)
    {
        if (unitData.statusEffects != null && unitData.statusEffects.Count > 0)
        {
            // Walks backwards because RemoveAt(i) below would shift the entries still to be
            // visited if the walk went forwards.
            for (int i = unitData.statusEffects.Count - 1; i > -1; i--)
            {
                StatusEffect sfx = unitData.statusEffects[i];
                if (sfx.length < 10000)
                {
                    Logger.Log("   stepping " + sfx.name + " length for unit " + unitData.uniqueID.ToString() + ", " + unitData.getName() + ", from sfx.length " + sfx.length.ToString() + "...");
                    sfx.length -= amount;
                    Logger.Log("   " + unitData.getName() + " now has " + sfx.name + " with sfx.length " + sfx.length.ToString());
                    if (sfx.length < 0)
                    {
                        Logger.Log("   < 0 rounds left; removing status effect!");

                        int unitObjectPos = getUnitObjectPos(unitData.uniqueID);
                        // The wore-off popup needs a live unit object and is skipped when amount
                        // is 9999 or more. A large amount therefore clears effects silently, while
                        // removal still happens either way.
                        if (amount < 9999 && unitObjectPos > -1 && unitObjectPos < unitObjects.Count)
                        {
                            List<List<string>> popUpList = new();

                            popUpList.Add(new()
                            {
                                sfx.name + " wore off",
                                "PopUp3D",
                                "yellow"
                            });

                            createPopups(popUpList, unitObjects[unitObjectPos].transform, unitData.uniqueID, 30);
                        }

                        // The effect's changes to the unit are undone before the effect leaves the
                        // list. The unit's status display is then refreshed from the shortened
                        // list.
                        removeEffectsOfStatusEffect(sfx, unitData);
                        unitData.statusEffects.RemoveAt(i);
                        if (unitObjectPos > -1 && unitObjectPos < unitObjects.Count)
                        {
                            unitObjects[unitObjectPos].GetComponent<UnitScript>().showStatusEffects(unitData.statusEffects);
                        }

                        Logger.Log("    " + unitData.getName() + " status effects are now: " + Util.concatenateStringList(unitData.listStatusEffects(), ",", true));
                    }
                }
                else
                {
                    Logger.Log("   " + sfx.name + " for " + unitData.getName() + " has sfx.length " + sfx.length.ToString() + "--leaving alone!");
                }
            }
        }
    }

    /// <summary>
    /// Util.reverseStatusEffect returns the adjusted unit first. Then Heavy restores land speed and
    /// Levitating runs levitationDropCheck on that unit.
    /// </summary>
    public void removeEffectsOfStatusEffect(StatusEffect sfx, LoadedCharacter unitData)
    {
        Logger.Log("running removeEffectsOfStatusEffect() in BattlefieldScript; " + sfx.name + " for " + unitData.getName());
        unitData = Util.reverseStatusEffect(sfx, unitData);
        if (sfx.name == "Heavy")
        {
            restoreLandSpeed(unitData);
        }
        else if (sfx.name == "Levitating")
        {
            levitationDropCheck(unitData);
        }
    }

    /// <summary>
    /// Drains damageQueued one target at a time, always picking the target of the last entry. For
    /// that target it rolls every queued status effect, then moves all its entries out of the queue
    /// and applies them together in one damageChar call, so several hits on one unit resolve as
    /// one. Attackers that hit someone other than themselves lose Hidden once the queue is empty.
    /// </summary>
    public void processDamageQueue()
    {
        Logger.Log("running processDamageQueue() in BattlefieldScript; " + damageQueued.Count.ToString() + " DamageInfo queued up!");
        if (damageQueued.Count > 0)
        {
            // Holds each attacker ID once, leaving out self-damage, for the Hidden removal after
            // the loop.
            List<int> revealedAttackers = new List<int>();
            // queuePos is reset to the last entry after each batch. Entries added to damageQueued
            // by calls made while a batch is handled are therefore also processed in this loop.
            int queuePos = damageQueued.Count - 1;
            while (damageQueued.Count > 0)
            {
                bool barkQueued = false;
                Logger.Log("  processing damage for target at queue position " + (queuePos + 1).ToString() + " / " + damageQueued.Count.ToString() + ":");

                if (queuePos > -1 && queuePos < damageQueued.Count)
                {
                    int targetID = damageQueued[queuePos].targetID;
                    string skillName = damageQueued[queuePos].skillName;

                    Logger.Log("   consolidating all queued status effects on unit " + targetID.ToString() + "...");
                    // Names of every effect that any queued entry carries for this target, whether
                    // or not it lands. A nonzero count later lets a zero-damage Shield entry still
                    // grant experience.
                    List<string> queuedEffectNames = new List<string>();

                    for (int l = 0; l < damageQueued.Count; l++)
                    {
                        if (damageQueued[l].targetID == targetID)
                        {
                            for (int m = 0; m < damageQueued[l].statusEffects.Count; m++)
                            {
                                queuedEffectNames.Add(damageQueued[l].statusEffects[m].name);
                            }
                        }
                    }

                    if (queuedEffectNames.Count > 0)
                    {
                        Logger.Log("     " + queuedEffectNames.Count.ToString() + " status effects *could* hit unit " + targetID.ToString() + ": " + Util.concatenateStringList(queuedEffectNames, ",", true));
                    }
                    else
                    {
                        Logger.Log("     no status effects are detected");
                    }

                    List<StatusEffect> statusEffectList = new List<StatusEffect>();
                    // Each queued entry for the target rolls its own effects with its own
                    // attacker's accuracy. Effects that land are added to the unit at once and
                    // also passed on to damageChar.
                    for (int q = damageQueued.Count - 1; q >= 0; q--)
                    {
                        if (damageQueued[q].targetID == targetID)
                        {
                            Logger.Log("   damageQueued[ " + q.ToString() + " ] imparts " + damageQueued[q].statusEffects.Count.ToString() + " status effects");

                            // Accuracy defaults to 100 when there is no attacker (ID -1) or the
                            // attacker is no longer found. Otherwise it is the Accuracy stat plus
                            // any Accuracy modifiers from the attacker's own tile; for example, 80
                            // with a +10 tile modifier gives 90.
                            int attackerAccuracy = 100;
                            if (damageQueued[q].attackerID > -1)
                            {
                                LoadedCharacter attackerData = getUnitDataFromUniqueID(damageQueued[q].attackerID);
                                if (attackerData.category != "Not Found")
                                {
                                    attackerAccuracy = attackerData.stats["Accuracy"];

                                    List<SpaceStatMod> statModifiersForUnit = terrain[getVectorPosFromUniqueID(attackerData.uniqueID)].getStatModifiersForUnit(attackerData.uniqueID);
                                    if (statModifiersForUnit != null)
                                    {
                                        for (int k = 0; k < statModifiersForUnit.Count; k++)
                                        {
                                            if (statModifiersForUnit[k].statName == "Accuracy")
                                            {
                                                attackerAccuracy += statModifiersForUnit[k].amount;
                                            }
                                        }
                                    }
                                }
                            }

                            // checkForStatusEffectsHit decides which effects land, using the
                            // entry's element, the target's current data, ignoreStatFXRes and the
                            // accuracy above.
                            List<StatusEffect> effectsHit = checkForStatusEffectsHit(damageQueued[q].statusEffects, damageQueued[q].element, getUnitDataFromUniqueID(targetID), damageQueued[q].ignoreStatFXRes, attackerAccuracy);
                            if (effectsHit.Count > 0)
                            {
                                Logger.Log("  detected " + effectsHit.Count.ToString() + " status effects actually hitting in processDamageQueue()");
                                foreach (StatusEffect statusEffect in effectsHit)
                                {
                                    statusEffectList.Add(statusEffect);
                                    addStatus(targetID, statusEffect.name, statusEffect.length, statusEffect.power, damageQueued[q].attackerID, true);
                                    Logger.Log("   status effect added: " + statusEffect.name);
                                }
                            }
                            else
                            {
                                Logger.Log("  detected no status effects actually hitting in processDamageQueue()");
                            }
                        }
                    }

                    Logger.Log("   next, consolidating all queued damage to unit " + targetID.ToString() + "...");
                    List<DamageInfo> targetDamage = new List<DamageInfo>();
                    // Runs backwards so RemoveAt(q) leaves the unvisited lower indices unchanged.
                    // As a result, targetDamage holds this target's entries in reverse queue
                    // order.
                    for (int q = damageQueued.Count - 1; q >= 0; q--)
                    {
                        if (damageQueued[q].targetID == targetID)
                        {
                            Logger.Log("   damageQueued[ " + q.ToString() + " ], " + damageQueued[q].amount.ToString() + " " + damageQueued[q].element + " from unit " + damageQueued[q].attackerID.ToString() + ", targets unit " + targetID.ToString() + "'s " + damageQueued[q].affects + "!");
                            targetDamage.Add(damageQueued[q]);
                            damageQueued.RemoveAt(q);
                        }
                    }

                    Logger.Log("   remaining damageQueued.Count = " + damageQueued.Count.ToString());
                    // damageResults describes the combined outcome, so targetIsDead, healedTarget
                    // and amountDealt are the same for every entry checked below.
                    DamageResults damageResults = damageChar(targetDamage, statusEffectList, false);
                    // Ensures kill experience, death dialogue, memories and Dead Attacker marking
                    // run at most once per batch, even when several attackers contributed.
                    bool deathHandled = false;
                    // Walking targetDamage from the end visits entries in their original queue
                    // order: queue entries 2 and 5 are stored as [5, 2] and handled as 2, then 5.
                    for (int d = targetDamage.Count - 1; d >= 0; d--)
                    {
                        if (targetDamage[d].attackerID > -1)
                        {
                            int attackerID = targetDamage[d].attackerID;
                            if (targetDamage[d].attackerID != targetDamage[d].targetID && !Util.isIntInList(revealedAttackers, targetDamage[d].attackerID))
                            {
                                revealedAttackers.Add(targetDamage[d].attackerID);
                            }

                            LoadedCharacter targetData = getUnitDataFromUniqueID(targetDamage[d].targetID);
                            bool grantsExp = true;
                            // A Shield (healing) entry grants no experience if it healed nothing,
                            // dealt less than 1 and came with no queued status effects for the
                            // target.
                            if (targetDamage[d].element == "Shield" && !damageResults.healedTarget && damageResults.amountDealt < 1 && queuedEffectNames.Count == 0)
                            {
                                grantsExp = false;
                            }

                            if (targetData.category == "Not Found")
                            {
                                Logger.Log("ERROR: damage target, unit " + targetDamage[d].targetID.ToString() + ", no longer exists! disregarding...");
                            }
                            else
                            {
                                int fromQueuedAttack = targetDamage[d].fromQueuedAttack;
                                AttackInfo attackInfo = new AttackInfo(null);
                                attackInfo.cost = 0;
                                attackInfo.element = targetDamage[d].element;
                                // With a valid index into attacksQueued, the queued attack's own
                                // AttackInfo is used. Otherwise a zero-cost AttackInfo carrying
                                // only the entry's element is used.
                                if (fromQueuedAttack > -1 && fromQueuedAttack < attacksQueued.Count)
                                {
                                    attackInfo = new AttackInfo(attacksQueued[fromQueuedAttack]);
                                }

                                if (!damageResults.targetIsDead)
                                {
                                    if (grantsExp)
                                    {
                                        // A surviving target passes 12 to checkToStoreExp, while a
                                        // kill passes 45 further below.
                                        checkToStoreExp(12, attackInfo.cost, skillName, targetDamage[d].attackerID, targetData, attackInfo.element);
                                    }

                                    LoadedCharacter attackerData = getUnitDataFromUniqueID(targetDamage[d].attackerID);
                                    Logger.Log("   unit " + targetID.ToString() + " isn't dead; element = " + targetDamage[d].element + " and amount = " + targetDamage[d].amount.ToString() + "!");

                                    // Friendly-fire barks are checked only outside the game name
                                    // excluded here. The hit must have dealt damage or come from a
                                    // skill that imposes negative effects, both units must be
                                    // allied characters, and the skill must be an attack skill.
                                    if (Util.getGameName() != "Telepath Tactics Liberated" && (damageResults.amountDealt > 0 || attackerData.doesSkillImposeNegativeSFX(attackInfo.name)) && controllerScript.isAnAlly(targetData.unitArmy, attackerData.unitArmy) && targetData.category == "character" && attackerData.category == "character" && attackerData.isSkillAnAttackSkill(attackInfo.name))
                                    {
                                        barkQueued = checkForCombatBark(targetData, attackerData, "Friendly Fire Response");
                                    }

                                    barkQueued = controllerScript.checkForDialogue("PostCharAttacked", targetData, attackerData, targetData.coords);
                                    // The surviving target then gets its chance to counterattack
                                    // the attacker, using this attack's info.
                                    checkForCounterAttack(targetDamage[d].attackerID, targetData, attackInfo, true, false, false);
                                }
                                else if (!deathHandled)
                                {
                                    Logger.Log("   unit " + targetData.uniqueID.ToString() + " has fallen...");
                                    LoadedCharacter killerData = getUnitDataFromUniqueID(attackerID);

                                    // A destroyed object still goes through checkForCounterAttack.
                                    if (targetData.category == "object")
                                    {
                                        checkForCounterAttack(attackerID, targetData, attackInfo, true, false, false);
                                    }

                                    if (killerData.category == "character")
                                    {
                                        if (grantsExp)
                                        {
                                            checkToStoreExp(45, attackInfo.cost, skillName, attackerID, targetData, attackInfo.element);
                                        }

                                        barkQueued = controllerScript.checkForDialogue("PostCharAttacked", targetData, killerData, targetData.coords);
                                    }

                                    barkQueued = controllerScript.checkForDialogue("OnCharDeath", targetData, killerData, targetData.coords);
                                    if (killerData.category == "character")
                                    {
                                        // Killing an enemy character can trigger a Victory bark
                                        // when no combat bark is queued yet. It also adds a
                                        // vanquished memory when the target outlevels the killer
                                        // by more than 5: killer level 3 against level 9
                                        // qualifies, since 3 + 5 = 8 < 9.
                                        if (!controllerScript.isAnAlly(targetData.unitArmy, killerData.unitArmy))
                                        {
                                            if (targetData.category == "character")
                                            {
                                                Logger.Log("   target unit " + targetData.uniqueID.ToString() + " is a character--if queuedCombatBark is false, check for victory bark! queuedCombatBark = " + queuedCombatBark.ToString());
                                                if (!queuedCombatBark)
                                                {
                                                    barkQueued = checkForCombatBark(killerData, targetData, "Victory", 35);
                                                }

                                                if (killerData.getLevel() + 5 < targetData.getLevel())
                                                {
                                                    if (targetData.isGeneric)
                                                    {
                                                        killerData.addMemory("vanquished", Util.currScene, Util.pickFromString("a/this") + " " + Util.pickFromString("powerful/scary/tough/terrifying/dangerous") + " " + Util.decapitalizeString(targetData.charClass), -1, "positive");
                                                    }
                                                    else
                                                    {
                                                        killerData.addMemory("vanquished", Util.currScene, targetData.getName(), -1, "positive");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                Logger.Log("   ...oh, wait; unit " + targetData.uniqueID.ToString() + " is not a character. No victory bark.");
                                            }
                                        }
                                        else if (targetData.category == "character")
                                        {
                                            if (targetData.isGeneric)
                                            {
                                                killerData.addMemory("struck down ally", Util.currScene, Util.addArticleTo(Util.decapitalizeString(targetData.charClass)), -1, "guilty/remorseful");
                                            }
                                            else
                                            {
                                                killerData.addMemory("struck down ally", Util.currScene, targetData.getName(), -1, "guilty/remorseful");
                                            }
                                        }
                                    }

                                    // Queued attacks whose attacker has just died are marked Dead
                                    // Attacker.
                                    for (int a = attacksQueued.Count - 1; a >= 0; a--)
                                    {
                                        if (targetData.uniqueID == attacksQueued[a].attackerID)
                                        {
                                            attacksQueued[a].afterAttack = "Dead Attacker";
                                        }
                                    }
                                }

                                deathHandled = true;
                            }
                        }
                        else if (damageResults.targetIsDead)
                        {
                            LoadedCharacter deadData = getUnitDataFromUniqueID(targetDamage[d].targetID);
                            if (deadData.category == "character")
                            {
                                barkQueued = controllerScript.checkForDialogue("OnCharDeath", deadData, new LoadedCharacter(), deadData.coords);
                            }
                        }

                        // This method only ever sets queuedCombatBark to true. Once set, the
                        // Victory bark check above is skipped for later kills in this call.
                        if (barkQueued)
                        {
                            queuedCombatBark = true;
                        }
                    }

                    queuePos = damageQueued.Count - 1;
                }
                else
                {
                    Logger.Log("  reached end of damage queue! breaking loop.");
                    break;
                }
            }

            // Hidden is removed only after all damage has been resolved.
            for (int r = 0; r < revealedAttackers.Count; r++)
            {
                removeStatus(revealedAttackers[r], "Hidden");
            }

            // The queue is replaced with a new empty list once processing ends.
            damageQueued = new List<DamageInfo>();
        }
    }
}
