/*
 * Handles unit death and removal on the battlefield, plus the lookups that find units by unique
 * ID, script ID, load ID, name or board position. Board state lives in `units`, one list of
 * LoadedCharacter per board space, indexed by the row-major position from getVectorPosFromCoords.
 * The visible GameObjects live separately in `unitObjects`, so removal has to clear both. Deaths
 * are collected in `deathsQueued`: checkForOnDeathAttacks can launch each dying unit's onDeath
 * skills, and processDeathsQueue then applies the death rules, removes the units, drops their
 * items and empties the queue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using UnityEngine.EventSystems;

public partial class BattlefieldScript : MonoBehaviour
{
    /// <summary>
    /// Works through every queued unique ID from the end of the list back to the start. For each
    /// unit it applies the controller's death rules, strips status effects, removes the unit, and
    /// may drop its items into an item sack on its space. Afterwards the queue is replaced with an
    /// empty list and peopleDied is set if anything was queued.
    /// </summary>
    public void processDeathsQueue()
    {
        Logger.Log("_______________________________________");
        Logger.Log("running processDeathsQueue() in BattlefieldScript; " + deathsQueued.Count + " units queued up to die!");
        Logger.Log("   current death rules: " + controllerScript.deathRules);
        // The count is taken before the loop because the queue is replaced at the end; it decides
        // whether peopleDied is set.
        int deathCount = deathsQueued.Count;
        bool dialogueQueued = false;

        for (int i = deathsQueued.Count - 1; i >= 0; i--)
        {
            // Inventory and coords are read into locals here, before removeUnit takes the unit off
            // the board further down.
            LoadedCharacter deadUnitData = getUnitDataFromUniqueID(deathsQueued[i]);
            List<Item> deadUnitInv = deadUnitData.inventory;
            List<int> deadUnitCoords = deadUnitData.coords;
            bool noResurrection = false;

            //make sure the uniqueID of the person dying is not present on the battlefield
            if (controllerScript.deathRules == "Back at Full")
            {
                if (deadUnitData.baseStats != null && deadUnitData.stats != null)
                {
                    deadUnitData.stats["Damage"] = 0;
                    deadUnitData.baseStats["Damage"] = 0;
                }
            }
            else if (controllerScript.deathRules == "Back at 1")
            {
                if (deadUnitData.baseStats != null && deadUnitData.stats != null)
                {
                    deadUnitData.stats["Damage"] = deadUnitData.stats["Health"] - 1;
                    deadUnitData.baseStats["Damage"] = deadUnitData.stats["Health"] - 1;
                }
            }
            else if (controllerScript.deathRules.Contains("Max Health -1"))
            {
                if (deadUnitData.baseStats != null && deadUnitData.stats != null)
                {
                    deadUnitData.baseStats["Health"] -= 1;
                    deadUnitData.stats["Health"] -= 1;
                    deadUnitData.stats["Damage"] = deadUnitData.stats["Health"] - 1;
                    deadUnitData.baseStats["Damage"] = deadUnitData.stats["Health"] - 1;
                    Logger.Log("   w/ " + controllerScript.deathRules + " deathRules, unit's base max Health is now " + deadUnitData.baseStats["Health"]);
                    // Once base max Health falls below 1 the unit cannot come back, so it is
                    // handled like Permadeath. noResurrection then forces its items to drop.
                    if (deadUnitData.baseStats["Health"] < 1)
                    {
                        Logger.Log("     unit's base max Health is now less than 1; unit will be taken off of all rosters");
                        treatCharacterAsDead(deadUnitData);
                        noResurrection = true;
                    }
                }
            }
            else if (controllerScript.deathRules == "Permadeath")
            {
                Logger.Log("   w/ " + controllerScript.deathRules + " deathRules, unit will be taken off of all rosters");
                treatCharacterAsDead(deadUnitData);
                noResurrection = true;
            }

            // Status effects are removed before removeUnit so nothing is left attached to a unit
            // that is leaving the board.
            removeStatusEffects(deadUnitData, 9999);
            removeUnit(deathsQueued[i], -1);

            if (deadUnitInv != null && deadUnitInv.Count > 0)
            {
                bool dropItems = true;

                Logger.Log("   deadUnitInv.Count = " + deadUnitInv.Count);
                Logger.Log("   deadUnitInv = " + Util.concatenateItemsList(deadUnitInv, ", ", false, 0));

                // Items are kept only for named (non-generic) characters of a human army that can
                // still come back. Generic units, non-characters, AI-army units and permanently
                // dead characters all drop their items.
                if (!deadUnitData.isGeneric && controllerScript.getArmyInfo(deadUnitData.unitArmy).isHuman && deadUnitData.category == "character" && !noResurrection)
                    dropItems = false;
                
                if (dropItems)
                {
                    LoadedCharacter itemSack = null;
                    // A throwaway LoadedCharacter that carries just the items dropped this time,
                    // so the OnDrop dialogue check sees what fell rather than the whole sack.
                    LoadedCharacter itemsSpecifierObj = new LoadedCharacter();
                    itemsSpecifierObj.inventory = new List<Item>();
                    // Uses the coords saved before removal; the unit is no longer on the board at
                    // this point.
                    int atVectorPos = getVectorPosFromCoords(deadUnitCoords[0], deadUnitCoords[1]);

                    // If a sack already sits on the space, the non-personal items are added to it;
                    // otherwise a new ItemSack unit is created there. Personal items are never
                    // dropped either way.
                    if (isItemSackOnSpace(atVectorPos))
                    {
                        int itemSackID = this.itemSackID(atVectorPos);
                        if (itemSackID > -1)
                        {
                            itemSack = getUnitDataFromUniqueID(itemSackID);
                            foreach (Item item in deadUnitInv)
                            {
                                if (!item.personalItem)
                                {
                                    itemSack.inventory.Add(item);
                                    itemsSpecifierObj.inventory.Add(item);
                                }
                            }
                        }
                        else
                            Logger.Log("ERROR: could not spawn item sack");
                    }
                    else
                    {
                        // The arguments 99, "None" and "ItemSack" are passed as they stand. A
                        // negative return means no sack was created and the items are not moved.
                        int newItemSackID = this.createUnitOfType(deadUnitCoords[0], deadUnitCoords[1], 99, "None", "ItemSack", null, null, null, true);

                        if (newItemSackID > -1)
                        {
                            itemSack = getUnitDataFromUniqueID(newItemSackID);

                            foreach (Item item in deadUnitInv)
                            {
                                if (!item.personalItem)
                                {
                                    itemSack.inventory.Add(item);
                                    itemsSpecifierObj.inventory.Add(item);
                                }
                            }
                        }
                        else
                            Logger.Log("ERROR: could not spawn item sack");
                    }

                    // Only when an OnDrop dialogue matches is a delayed check of the dialogue
                    // queue started.
                    if (controllerScript.checkForDialogue("OnDrop", deadUnitData, itemsSpecifierObj, getCoordsFromVectorPos(atVectorPos), true))
                        dialogueQueued = true;
                }
            }

            // dialogueQueued is never reset inside the loop, so every unit processed after the
            // first match also starts the one-second waitToCheckDialogueQueue coroutine.
            if (dialogueQueued)
            {
                StartCoroutine(waitToCheckDialogueQueue(1f));
            }
        }

        // A fresh list replaces the queue, so units queued while this ran are not processed here.
        deathsQueued = new List<int>();
        if (deathCount > 0)
            peopleDied = true;
    }

    /// <summary>
    /// Removes a unit from every roster through Util.removeFromRoster. For named characters it
    /// first lets the rest of the unit's army react to the death, except under the game name
    /// checked below.
    /// </summary>
    private void treatCharacterAsDead(LoadedCharacter unitData)
    {
        //units are taken off rosters, and their "reactToDeath" behavior runs, which can also alter other rosters. basically you ascend canonically at this point and your character never returns again (for whatever reason)
        if (unitData.category == "character" && !unitData.isGeneric)
        {
            Logger.Log("running treatCharacterAsDead() in BattlefieldScript for " + unitData.getName());
            if (Util.gameName != "Telepath Tactics Liberated")
            {
                // Each army member is replaced in the list by the result of Util.reactToDeath. The
                // updated list then goes to the controller so roster mates react as well.
                List<LoadedCharacter> playerArmy = getPlayerArmy(unitData.unitArmy, true, false);
                for (int i = 0; i < playerArmy.Count; i++)
                {
                    playerArmy[i] = Util.reactToDeath(playerArmy[i], unitData);
                }

                controllerScript.makeRosterMatesReactToDeath(unitData, playerArmy);
            }
        }

        // Runs for every unit passed in, whatever its category, not only characters.
        Util.removeFromRoster(-1, unitData.uniqueID);
    }

    /// <summary>
    /// Queues the onDeath skills of each unit in deathsQueued and returns how many attacks were
    /// queued. The caller can use that count to hold off processDeathsQueue until the attacks
    /// resolve.
    /// </summary>
    public int checkForOnDeathAttacks()
    {
        Logger.Log("running checkForOnDeathAttacks() in BattlefieldScript; deathsQueued.Count = " + deathsQueued.Count);
        int atksForLater = 0;

        for (int i = deathsQueued.Count - 1; i >= 0; i--)
        {
            LoadedCharacter deadUnitData = getUnitDataFromUniqueID(deathsQueued[i]);
            // launchingOnDeathAtk is set the first time, so a unit that is still queued on a later
            // call does not fire its onDeath skills again.
            if (deadUnitData.onDeath != null && deadUnitData.onDeath.Length > 0 && !deadUnitData.launchingOnDeathAtk)
            {
                deadUnitData.launchingOnDeathAtk = true;
                // onDeath holds skill names separated by '/'. For example "A/B" queues two attacks
                // and adds 2 to the returned count.
                List<string> onDeathSkills = Util.splitString(deadUnitData.onDeath, '/');
                for (int j = 0; j < onDeathSkills.Count; j++)
                {
                    queueOnDeathAttack(deadUnitData, onDeathSkills[j]);
                    atksForLater++;
                }
            }
        }

        // The attack check starts right away only when atkCheckCountdown is -1; any other value is
        // left as it is.
        if (atksForLater > 0 && atkCheckCountdown == -1)
        {
            checkAttacks();
        }

        return atksForLater;
    }
    
    /// <summary>
    /// Builds and queues one attack for a dying unit, using its current position, facing and
    /// elevation as though it had chosen the skill normally.
    /// </summary>
    public void queueOnDeathAttack(LoadedCharacter unitData, string skillName)
    {
        Logger.Log("running queueOnDeathAttack() in BattlefieldScript; unit " + unitData.uniqueID + " using onDeath skill " + skillName);

        //get skill data
        Attack skillData = Util.getSkillData(skillName, -1);
        // Setting afterAttack to "Die" makes the unit actually die once the skill resolves,
        // instead of firing it and carrying on.
        skillData.afterAttack = "Die";

        //get skill details for setting up the attack
        int cost = Util.getSkillCost(skillData.skillName, unitData);
        int spacePos = getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]);
        // Terrain stat modifiers on the unit's own space go into the base damage calculation.
        int baseDmg = Util.getBaseDmg(skillData.skillName, unitData, terrain[spacePos].getStatModifiersForUnit(unitData.uniqueID));
        string facing = unitData.facing;
        int elevation = getElevAtCoords(unitData.coords[0], unitData.coords[1], false);
        // The reticle pattern is unpacked, then rotated to match the unit's facing, so the attack
        // points the way the unit faces.
        List<List<string>> pattern = Util.rotatePattern(Util.unpackReticlePattern(skillData.reticlePattern), facing);
        int ignoredStatusFX_Res = 0;

        //check for ignoreStatusFX res tags
        if (unitData.hasTag("IgnoreStatFXRes", skillName, "", false))
        {
            List<UnitTag> ignoreStatusFXResTags = unitData.getTags("IgnoreStatFXRes", skillName, "", false);
            for (int i = 0; i < ignoreStatusFXResTags.Count; i++)
            {
                ignoredStatusFX_Res += ignoreStatusFXResTags[i].intProperty;
            }
        }

        //check if this weapon is powered by the unit's stat or boost scaling means
        bool powered = true;
        // A skill with both strength and psy damage factors at zero is passed as unpowered.
        if (skillData.strengthDmgFactor == 0 && skillData.psyDmgFactor == 0)
            powered = false;

        //queue the attack as it normally would be and end turn (need to make sure unit actually dies and doesn't just launch the onDeath thing and move on with life)
        List<List<int>> targets = new List<List<int>>();
        // An empty targets list is passed; queueAttack is given the unit's coords and the pattern
        // built above.
        queueAttack(unitData.coords[0], unitData.coords[1], unitData.uniqueID, cost, facing, Util.getBaseDmg(skillName, unitData, terrain[spacePos].getStatModifiersForUnit(unitData.uniqueID)), 0, elevation, pattern, powered, ignoredStatusFX_Res, skillData, targets, false);
    }

    /// <summary>
    /// Calls removeTriggers with the given type on every unit stacked on the space. The units
    /// themselves stay on the board.
    /// </summary>
    public void removeTrigger(int atY, int atX, string ofType)
    {
        Logger.Log("running removeTrigger() in BattlefieldScript; at " + atY + " , " + atX + ", ofType " + ofType);
        int spacePos = getVectorPosFromCoords(atY, atX);
        for (int i = units[spacePos].Count - 1; i > -1; i--)
        {
            units[spacePos][i].removeTriggers(ofType);
        }
    }

    /// <summary>
    /// Removes the whole unit that carries a matching trigger on the space, not just the trigger.
    /// At most one unit is removed: the search starts at the top of the stack and stops at the
    /// first match.
    /// </summary>
    public void removeTriggerObj(int atY, int atX, string triggeringScript)
    {
        Logger.Log("running removeTriggerObj() in BattlefieldScript; at " + atY + " , " + atX + ", triggering " + triggeringScript);
        int triggerID = -1;
        int spacePos = getVectorPosFromCoords(atY, atX);

        for (int i = units[spacePos].Count - 1; i > -1; i--)
        {
            LoadedCharacter c = units[spacePos][i];
            // The special value "AnyScriptAtAll" matches units with a trigger of type "Any"; any
            // other value matches by script name.
            if (triggeringScript == "AnyScriptAtAll")
            {
                if (c.hasTriggerOfType("Any"))
                {
                    Logger.Log("   " + c.getName() + ", unit " + c.uniqueID + ", has a matching trigger; removing!");
                    triggerID = c.uniqueID;
                    break;
                }
            }
            else if (c.hasTriggerForScript(triggeringScript))
            {
                Logger.Log("   " + c.getName() + ", unit " + c.uniqueID + ", has a matching trigger; removing!");
                triggerID = c.uniqueID;
                break;
            }
        }
        
        if (triggerID > -1)
        {
            removeUnit(triggerID, -1);
        }
    }

    /// <summary>
    /// Removes a named unit either quietly (kill false: no death rules, no item drop) or as a
    /// death. A name that finds no unit does nothing.
    /// </summary>
    public void removeUnitFromAction(string charName, bool killsUnit)
    {
        Logger.Log("running removeUnitFromAction() in BattlefieldScript; killsUnit = " + killsUnit);
        LoadedCharacter unitToRemove = getUnitDataFromName(charName);
        if (unitToRemove.category != "Not Found")
        {
            if (!killsUnit)
            {
                removeStatusEffects(unitToRemove, 9999);
                removeUnit(unitToRemove.uniqueID, -1);
            }
            else
            {
                // Setting Damage equal to Health marks the unit as fully damaged before it is
                // queued.
                unitToRemove.stats["Damage"] = unitToRemove.stats["Health"];
                deathsQueued.Add(unitToRemove.uniqueID);
                // The queue is processed at once, so death rules and item drops apply. Any other
                // units already queued die in the same pass.
                processDeathsQueue();
            }
        }
    }

    /// <summary>
    /// An empty ofCategory picks the top target on the space; otherwise the first unit of that
    /// category found on the space is removed. Killing works as in removeUnitFromAction.
    /// </summary>
    public void removeUnitAt(int atY, int atX, bool killsUnit, string ofCategory)
    {
        Logger.Log("running removeUnitAt() in BattlefieldScript; ofCategory = " + ofCategory);
        LoadedCharacter unitToRemove = null;
        if (ofCategory == "")
        {
            unitToRemove = getTopTargetDataAtCoords(atY, atX);
        }
        else
        {
            int vectorPos = getVectorPosFromCoords(atY, atX);
            int uniqueIDOfCat = getUnitOfCategoryOnSpace(vectorPos, ofCategory, -1);
            unitToRemove = getUnitDataFromUniqueID(uniqueIDOfCat);
        }

        if (unitToRemove != null)
        {
            if (unitToRemove.category != "Not Found")
            {
                if (!killsUnit)
                {
                    removeStatusEffects(unitToRemove, 9999);
                    removeUnit(unitToRemove.uniqueID, -1);
                }
                else
                {
                    unitToRemove.stats["Damage"] = unitToRemove.stats["Health"];
                    deathsQueued.Add(unitToRemove.uniqueID);
                    processDeathsQueue();
                }
            }
        }
        else
            Logger.Log("ERROR: could not find matching unit to remove on " + atY + "," + atX);
    }

    /// <summary>
    /// Takes a unit off the battlefield. It destroys the visible GameObject, removes the unit's
    /// data from its space and clears the unit's terrain modifiers and holds. Units left on a space
    /// that loses its bridge or its flying hazard cover may then be dropped. It does not apply
    /// death rules; processDeathsQueue does that.
    /// </summary>
    public void removeUnit(int uniqueID, int attackerID = -1)
    {
        Logger.Log("running removeUnit( " + uniqueID + " ) in BattlefieldScript; currArmyNum = " + currArmyNum);

        // Deselecting first keeps the UI from still pointing at a unit that is gone.
        if (uniqueID == selectedUnit)
        {
            deselectUnit();
            controllerScript.revertActionsMenu();
        }

        //don't forget to kill the little fucker
        int unitObjPos = getUnitObjectPos(uniqueID);
        if (unitObjPos > -1 && unitObjPos < unitObjects.Count)
        {
            GameObject unitObject = unitObjects[unitObjPos];
            unitObject.GetComponent<UnitScript>().showStatusEffects(null);

            // The death particle effect plays only after the first turn has begun, so units
            // removed during setup vanish without an effect.
            if (startedFirstTurn)
                createParticleFountain(-1, unitObject.transform.position.x, unitObject.transform.position.y, unitObject.transform.position.z, "Unit Death", -1);

            Object.Destroy(unitObject);
            unitObjects.RemoveAt(unitObjPos);
        }
        else
        {
            Logger.Log("   ERROR: cannot remove char " + uniqueID + " unit object; unitObjectsPos " + unitObjPos + " is out of range!");
        }

        //we don't kill them til we know everything about them
        int vectorPos = getVectorPosFromUniqueID(uniqueID);
        if (vectorPos > -1)
        {
            int posInUnitsSpace = getUnitFromUnitsSpace(vectorPos, uniqueID);
            LoadedCharacter unitData = units[vectorPos][posInUnitsSpace];
            bool dropUnits = false;
            int elevUnitsToDrop = 0;

            //these types of units should be removed at the end of their scripts by default, but will be checked here anyway, just in case
            if (controllerScript.getArmyInfo(unitData.unitArmy).isHuman && unitData.category == "character")
            {
                Logger.Log("   adding " + unitData.getName() + " to removedUnits; Wound Level = " + unitData.stats["Wound Level"]);
                removedUnits.Add(unitData);
            }

            if (unitData.category == "bridge")
            {
                // A bridge's drop height is its elevation minus the terrain's. With a bridge at 3
                // over terrain at 1, the units on it fall 2; a difference of 0 drops nothing.
                elevUnitsToDrop = getBridgeElevOnSpace(vectorPos) - terrain[vectorPos].elevation;
                Logger.Log("   " + unitData.getName() + " is a bridge; check for other units on the space to drop! elevUnitsToDrop = " + elevUnitsToDrop);
                if (elevUnitsToDrop != 0)
                    dropUnits = true;
            }
            else if (unitData.category == "object" && unitData.moveType == "Flying")
            {
                Logger.Log("   " + unitData.getName() + " is an object with Flying passability; check for other units on the space to drop!");
                if (isSpaceHazard(vectorPos))
                {
                    dropUnits = true;
                    elevUnitsToDrop = 1;
                }
            }

            // Removing the unit before dropping the others means the drop loop only sees the units
            // that remain. Pressure triggers are re-checked for the new occupants.
            units[vectorPos].RemoveAt(posInUnitsSpace);
            updatePressureTriggersOnSpace(vectorPos);
            terrain[vectorPos].removeStatModifiers(uniqueID);
            clearHolds(-1, uniqueID);

            if (dropUnits)
            {
                for (int i = 0; i < units[vectorPos].Count; i++)
                {
                    Logger.Log("   preparing to drop " + units[vectorPos][i].getName() + "; is unit flying? " + units[vectorPos][i].isFlying(false));
                    // Units that fly stay where they are; every other unit left on the space
                    // falls, and attackerID is passed to dropUnit.
                    if (!units[vectorPos][i].isFlying(false))
                        dropUnit(units[vectorPos][i], vectorPos, elevUnitsToDrop, attackerID);
                }
            }
        }

        // The AI is told about the removal only while it is active.
        if (isComputerBrainActive())
        {
            computerBrainScript.removeUnit(uniqueID);
        }
        if (selectedUnit == uniqueID)
        {
            selectedUnit = -1;
        }
    }

    /// <summary>
    /// Removes every unit of one army. Without killing, each unit is removed quietly. With killing,
    /// all of them are queued first and then processed in one processDeathsQueue pass.
    /// </summary>
    public void removeUnitsOfArmy(int armyNum, bool killUnits = false)
    {
        List<LoadedCharacter> armyToKill = getPlayerArmy(armyNum, true, false);
        if (!killUnits)
        {
            foreach (LoadedCharacter member in armyToKill)
            {
                removeStatusEffects(member, 9999);
                removeUnit(member.uniqueID, -1);
            }
        }
        else
        {
            foreach (LoadedCharacter member in armyToKill)
            {
                member.stats["Damage"] = member.stats["Health"];
                deathsQueued.Add(member.uniqueID);
            }
            processDeathsQueue();
        }
    }

    //special tiles
    private void clearAttackTiles()
    {
        for (int i = attackTileObjects.Count - 1; i >= 0; i--)
        {
            Object.Destroy(attackTileObjects[i]);
        }
        attackTileObjects = new List<GameObject>();
        selectorConstrainedTo = new List<List<int>>();
    }

    private void clearGiveTiles()
    {
        for (int i = giveTileObjects.Count - 1; i >= 0; i--)
        {
            Object.Destroy(giveTileObjects[i]);
        }
        giveTileObjects = new List<GameObject>();
    }

    private void clearUseTiles()
    {
        for (int i = useTileObjects.Count - 1; i >= 0; i--)
        {
            Object.Destroy(useTileObjects[i]);
        }
        useTileObjects = new List<GameObject>();
    }

    private void clearTalkTiles()
    {
        for (int i = talkTileObjects.Count - 1; i >= 0; i--)
        {
            Object.Destroy(talkTileObjects[i]);
        }
        talkTileObjects = new List<GameObject>();
    }

    private void clearDoorTiles()
    {
        for (int i = doorTileObjects.Count - 1; i >= 0; i--)
        {
            Object.Destroy(doorTileObjects[i]);
        }
        doorTileObjects = new List<GameObject>();
    }

    //For Units/////////
    private int getVectorPosFromUniqueID(int uniqueID)
    {
        int vectorPos = -1;

        for (int i = units.Count - 1; i >= 0; i--)
        {
            for (int j = units[i].Count - 1; j >= 0; j--)
            {
                if (units[i][j].uniqueID == uniqueID)
                {
                    vectorPos = i;
                    break;
                }
            }
        }

        return vectorPos;
    }

    /// <summary>
    /// Returns the unit's index within one space's stack. An out-of-range space or a missing ID
    /// gives -1.
    /// </summary>
    private int getUnitFromUnitsSpace(int spacePos, int uniqueID)
    {
        int pos = -1;

        if (spacePos < units.Count && spacePos > -1)
        {
            for (int i = units[spacePos].Count - 1; i >= 0; i--)
            {
                if (units[spacePos][i].uniqueID == uniqueID)
                {
                    pos = i;
                    break;
                }
            }
        }

        return pos;
    }

    /// <summary>
    /// Applies "=", "+", "-", "*" or "/" with amount to one stat of the unit. Any other operation
    /// string leaves the value as it was, but the clamps below still run. "/" is integer division,
    /// so 7 / 2 gives 3.
    /// </summary>
    private void setStat(int uniqueID, string statName, string operation, int amount)
    {
        int vectorPos = getVectorPosFromUniqueID(uniqueID);

        if (vectorPos > -1)
        {
            int posInUnitsSpace = getUnitFromUnitsSpace(vectorPos, uniqueID);
            if (posInUnitsSpace > -1)
            {
                if (units[vectorPos][posInUnitsSpace].stats.ContainsKey(statName))
                {
                    if (operation == "=")
                        units[vectorPos][posInUnitsSpace].stats[statName] = amount;
                    else if (operation == "+")
                        units[vectorPos][posInUnitsSpace].stats[statName] += amount;
                    else if (operation == "-")
                        units[vectorPos][posInUnitsSpace].stats[statName] -= amount;
                    else if (operation == "*")
                        units[vectorPos][posInUnitsSpace].stats[statName] *= amount;
                    else if (operation == "/")
                        units[vectorPos][posInUnitsSpace].stats[statName] /= amount;

                    // Damage and Drain are never left below zero. For example, healing 5 off
                    // Damage 3 leaves 0, not -2.
                    if (statName == "Damage" || statName == "Drain")
                    {
                        if (units[vectorPos][posInUnitsSpace].stats[statName] < 0)
                        {
                            units[vectorPos][posInUnitsSpace].stats[statName] = 0;
                        }
                    }

                    // A Speed change is applied to Max Steps as well. Util.operate receives it as
                    // a string such as "+:2".
                    if (statName == "Speed")
                    {
                        units[vectorPos][posInUnitsSpace].stats["Max Steps"] = Util.operate(operation + ":" + amount, units[vectorPos][posInUnitsSpace].stats["Max Steps"]);
                    }

                    // Morale is clamped to the range -10 to 10. Morale 8 plus 5 gives 13, which is
                    // stored as 10.
                    if (statName == "Morale")
                    {
                        if (units[vectorPos][posInUnitsSpace].stats[statName] < -10)
                        {
                            units[vectorPos][posInUnitsSpace].stats[statName] = -10;
                        }
                        else if (units[vectorPos][posInUnitsSpace].stats[statName] > 10)
                        {
                            units[vectorPos][posInUnitsSpace].stats[statName] = 10;
                        }
                    }
                }
                else
                {
                    Logger.Log("Error: attempted to set value for nonexistent stat " + statName);
                }

            }
        }
    }

    /// <summary>
    /// A negative ID skips the turn but still lets the active AI continue through
    /// waitToExecuteBestMove after 0.2.
    /// </summary>
    public void faceUnitByID(int uniqueID, string newFacing)
    {
        Logger.Log("running faceUnitByID() for unit " + uniqueID + "; newFacing = " + newFacing);
        if (uniqueID > -1)
        {
            UnitScript unitScript = getUnitScript(uniqueID);
            this.faceUnit(unitScript, uniqueID, newFacing);
        }

        if (isComputerBrainActive())
        {
            waitToExecuteBestMove(0.2f);
        }
    }

    /// <summary>
    /// Updates the sprite's facing and rest animation, then the stored facing. If no UnitScript
    /// exists, nothing changes and an error is logged.
    /// </summary>
    private void faceUnit(UnitScript unitScript, int uniqueID, string newFacing)
    {
        if (unitScript != null)
        {
            unitScript.setFacing(newFacing, false);
            unitScript.newAnim("Rest", true, false, "");

            int vectorPos = getVectorPosFromUniqueID(uniqueID);
            if (vectorPos > -1)
            {
                int posInUnitsSpace = getUnitFromUnitsSpace(vectorPos, uniqueID);
                if (posInUnitsSpace > -1)
                {
                    units[vectorPos][posInUnitsSpace].facing = newFacing;
                }
            }
        }
        else
            Logger.Log("ERROR: unitScript = null! unit is not on battlefield.");
    }

    /// <summary>
    /// "None" means leave the facing alone. The stored facing changes only when the unit also has a
    /// GameObject.
    /// </summary>
    private void setFacing(int uniqueID, string newFacing)
    {
        if (newFacing != "None")
        {
            int unitObjPos = getUnitObjectPos(uniqueID);
            if (unitObjPos > -1 && unitObjPos < unitObjects.Count)
            {
                unitObjects[unitObjPos].GetComponent<UnitScript>().setFacing(newFacing, false);
                int vectorPos = getVectorPosFromUniqueID(uniqueID);
                if (vectorPos > -1 && vectorPos < units.Count)
                {
                    int posInUnitsSpace = getUnitFromUnitsSpace(vectorPos, uniqueID);
                    if (posInUnitsSpace > -1 && posInUnitsSpace < units[vectorPos].Count)
                    {
                        units[vectorPos][posInUnitsSpace].facing = newFacing;
                    }
                }
            }
        }
    }

    private bool isAnAlly(int armyOfPotentialAlly, int armyToCheckAgainst)
    {
        return controllerScript.isAnAlly(armyOfPotentialAlly, armyToCheckAgainst);
   }

    /// <summary>
    /// True only when the unit ID is found in a space's stack.
    /// </summary>
    public bool isUnitPresentOnBattlefield(int uniqueID)
    {
        bool present = false;

        int vectorPos = getVectorPosFromUniqueID(uniqueID);
        if (vectorPos > -1)
        {
            int posInUnitsSpace = getUnitFromUnitsSpace(vectorPos, uniqueID);
            if (posInUnitsSpace > -1)
            {
                present = true;
            }
        }

        return present;
    }

    /// <summary>
    /// Returns Util.cloneIntList of the unit's coords, or null when no unit has the ID.
    /// </summary>
    public List<int> getUnitCoords(int uniqueID)
    {
        List<int> coords = null;
        for (int i = units.Count - 1; i >= 0; i--)
        {
            for (int j = units[i].Count - 1; j >= 0; j--)
            {
                if (units[i][j].uniqueID == uniqueID)
                {
                    coords = Util.cloneIntList(units[i][j].coords);
                    break;
                }
            }
        }
        return coords;
    }
    
    /// <summary>
    /// Converts the unit's coords back into a space index; -1 when the unit is missing or the
    /// coords are off the board.
    /// </summary>
    public int getUnitPos(int uniqueID)
    {
        int vectorPos = -1;
        List<int> coords = getUnitCoords(uniqueID);

        if (coords != null)
        {
            vectorPos = getVectorPosFromCoords(coords[0], coords[1]);
        }

        return vectorPos;
    }

    public bool isUniqueIDInUse(int uniqueID)
    {
        bool match = false;
        for (int i = units.Count - 1; i >= 0; i--)
        {
            for (int j = units[i].Count - 1; j >= 0; j--)
            {
                if (units[i][j].uniqueID == uniqueID)
                {
                    match = true;
                    break;
                }
            }
        }
        return match;
    }

    /// <summary>
    /// Never returns null. When no unit matches, it returns a new LoadedCharacter with category
    /// "Not Found", so callers check the category rather than testing for null.
    /// </summary>
    public LoadedCharacter getUnitDataFromUniqueID(int uniqueID)
    {
        LoadedCharacter unitData = new LoadedCharacter();
        bool atLeastOneMatch = false;
        for (int i = units.Count - 1; i >= 0; i--)
        {
            for (int j = units[i].Count - 1; j >= 0; j--)
            {
                if (units[i][j].uniqueID == uniqueID)
                {
                    unitData = units[i][j];
                    atLeastOneMatch = true;
                    break;
                }
            }
        }

        if (!atLeastOneMatch)
        {
            unitData.category = "Not Found";
        }

        return unitData;
    }

    /// <summary>
    /// Collects the coords of trap units belonging to forArmy; forArmy -1 takes traps of every
    /// army. One entry is added per trap, so a space with two matching traps appears twice.
    /// </summary>
    private List<List<int> > getAlliedTrapCoords(int forArmy)
    {
        List< List<int> > trapCoords = new List<List<int>>();

        for (int i = units.Count - 1; i >= 0; i--)
        {
            for (int j = units[i].Count - 1; j >= 0; j--)
            {
                if (units[i][j].isTrap)
                {
                    if (units[i][j].unitArmy == forArmy || forArmy == -1)
                        trapCoords.Add(this.getCoordsFromVectorPos(i));
                }
            }
        }

        for (int i = trapCoords.Count - 1; i >= 0; i--)
        {
            Logger.Log("    " + trapCoords[i][0] + " , " + trapCoords[i][1]);
        }

        return trapCoords;
    }

    /// <summary>
    /// Finds a unit by loadID and stops at the first match. A missing ID gives a "Not Found"
    /// placeholder.
    /// </summary>
    public LoadedCharacter getUnitDataFromLoadID(string loadID)
    {
        Logger.Log("running getUnitDataFromLoadID() in BattlefieldScript; loadID " + loadID);
        LoadedCharacter unitData = new LoadedCharacter();
        bool atLeastOneMatch = false;
        for (int i = units.Count - 1; i >= 0; i--)
        {
            for (int j = units[i].Count - 1; j >= 0; j--)
            {
                if (units[i][j].loadID == loadID)
                {
                    Logger.Log("   found match: " + units[i][j].getName() + " the " + units[i][j].charClass);
                    unitData = units[i][j];
                    atLeastOneMatch = true;
                    break;
                }
            }
            if (atLeastOneMatch)
            {
                break;
            }
        }

        if (!atLeastOneMatch)
        {
            unitData.category = "Not Found";
        }

        return unitData;
    }

    /// <summary>
    /// Resolves a name to a unique ID in three ways. "ID[5]" is read as script ID 5. Otherwise a
    /// unit with that name is looked up. Failing that, an all-number string such as "42" is used
    /// directly as unique ID 42, without checking that such a unit exists.
    /// </summary>
    public int getUnitIDFromName(string charName)
    {
        int retVal = -1;

        if (charName.Contains("ID["))
        {
            Logger.Log("   name is a script ID reference!");
            string idString = charName.Replace("ID[", "");
            idString = idString.Replace("]", "");
            int scriptIDInt = -1;
            if (int.TryParse(idString, out scriptIDInt) && scriptIDInt > -1)
                retVal = getUniqueIDFromScriptID(scriptIDInt);
            else
                Logger.Log("ERROR: unable to parse idString " + idString + " into int form");
        }
        else
        {
            for (int i = units.Count - 1; i >= 0; i--)
            {
                for (int j = units[i].Count - 1; j >= 0; j--)
                {
                    if (units[i][j].getName() == charName)
                    {
                        retVal = units[i][j].uniqueID;
                        break;
                    }
                }
            }

            // The numeric fallback is tried only after no unit's name matched, so a unit actually
            // named "42" wins.
            if (retVal == -1 && Util.canParseStringToInt(charName))
                retVal = Util.getIntFromString(charName);
        }

        return retVal;
    }

    /// <summary>
    /// Like getUnitIDFromName but returns the unit data. The optional checkFirst list is searched
    /// before the board for both script IDs and names. A miss gives a "Not Found" placeholder.
    /// </summary>
    public LoadedCharacter getUnitDataFromName(string charName, List<LoadedCharacter> checkFirst = null)
    {
        bool atLeastOneMatch = false;
        LoadedCharacter retVal = new LoadedCharacter();
        retVal.category = "Not Found";

        if (charName.Contains("ID["))
        {
            Logger.Log("   name is a script ID reference!");
            string idString = charName.Replace("ID[", "");
            idString = idString.Replace("]", "");
            int scriptIDInt = -1;
            // TryParse leaves scriptIDInt at 0 when parsing fails, so an unparseable "ID[...]" is
            // looked up as script ID 0 rather than reaching the error branch.
            int.TryParse(idString, out scriptIDInt);

            if (scriptIDInt > -1)
            {
                if (checkFirst != null)
                {
                    for (int i = checkFirst.Count - 1; i >= 0; i--)
                    {
                        if (checkFirst[i].scriptID == scriptIDInt)
                        {
                            retVal = checkFirst[i];
                            atLeastOneMatch = true;
                        }
                    }
                }

                if (!atLeastOneMatch)
                    retVal = getUnitDataFromScriptID(scriptIDInt);
            }
            else
                Logger.Log("ERROR: unable to parse idString " + idString + " into int form");
        }
        else
        {
            if (checkFirst != null)
            {
                for (int i = checkFirst.Count - 1; i >= 0; i--)
                {
                    if (checkFirst[i].getName() == charName)
                    {
                        retVal = checkFirst[i];
                        atLeastOneMatch = true;
                    }
                }
            }

            if (!atLeastOneMatch)
            {
                for (int i = units.Count - 1; i >= 0; i--)
                {
                    for (int j = units[i].Count - 1; j >= 0; j--)
                    {
                        if (units[i][j].getName() == charName)
                        {
                            retVal = units[i][j];
                            break;
                        }
                    }
                }
            }
            
            // A numeric name is treated as a unique ID only when no name matched.
            if (retVal.category == "Not Found" && Util.canParseStringToInt(charName))
                retVal = getUnitDataFromUniqueID(Util.getIntFromString(charName));
        }
        
        return retVal;
    }

    /// <summary>
    /// Returns the unique ID of the unit with this script ID, or -1 with an error logged when it is
    /// missing or the script ID is negative.
    /// </summary>
    public int getUniqueIDFromScriptID(int scriptID)
    {
        Logger.Log("running getUniqueIDFromScriptID(); scriptID = " + scriptID);
        int retVal = -1;

        if (scriptID > -1)
        {
            Logger.Log("   searching for unit with scriptID " + scriptID);
            for (int i = units.Count - 1; i >= 0; i--)
            {
                for (int j = units[i].Count - 1; j >= 0; j--)
                {
                    if (units[i][j].scriptID == scriptID)
                    {
                        Logger.Log("   found match: " + units[i][j].getName() + " the " + units[i][j].charClass);
                        retVal = units[i][j].uniqueID;
                        break;
                    }
                }
            }
            if (retVal == -1)
                Logger.Log("ERROR: could not find unit with scriptID " + scriptID + "!");
        }
        else
            Logger.Log("ERROR: scriptID " + scriptID + " is less than zero");

        return retVal;
    }

    /// <summary>
    /// Same search as getUniqueIDFromScriptID, but returns the unit data or a "Not Found"
    /// placeholder.
    /// </summary>
    public LoadedCharacter getUnitDataFromScriptID(int scriptID)
    {
        Logger.Log("running getUnitDataFromScriptID(); scriptID = " + scriptID);
        LoadedCharacter retVal = new LoadedCharacter();
        retVal.category = "Not Found";

        if (scriptID > -1)
        {
            Logger.Log("   searching for unit with scriptID " + scriptID);
            for (int i = units.Count - 1; i >= 0; i--)
            {
                for (int j = units[i].Count - 1; j >= 0; j--)
                {
                    if (units[i][j].scriptID == scriptID)
                    {
                        Logger.Log("   found match: " + units[i][j].getName() + " the " + units[i][j].charClass);
                        retVal = units[i][j];
                        break;
                    }
                }
            }
            if (retVal.category == "Not Found")
                Logger.Log("ERROR: could not find unit with scriptID " + scriptID + " on battlefield!");
        }
        else
            Logger.Log("ERROR: scriptID " + scriptID + " is less than zero");

        return retVal;
    }

    /// <summary>
    /// Both this method and the next rely on getUnitDataFromName returning a placeholder on a miss,
    /// so an unknown name yields the placeholder's fields rather than a null reference.
    /// </summary>
    public PortraitValues getPortraitValuesFromName(string name)
    {
        return getUnitDataFromName(name).portrait;
    }

    public string getDefaultFacialExpressionFromName(string name)
    {
        return getUnitDataFromName(name).defaultFacialExpression;
    }

    /// <summary>
    /// Returns an index into unitObjects, not a board space; -1 when no object has the ID.
    /// </summary>
    private int getUnitObjectPos(int uniqueID)
    {
        int vectorPos = -1;

        for (int i = unitObjects.Count - 1; i >= 0; i--)
        {
            if (unitObjects[i].GetComponent<UnitScript>().uniqueID == uniqueID)
            {
                vectorPos = i;
                break;
            }
        }

        return vectorPos;
    }

    public Transform getUnitTransform(int uniqueID)
    {
        Transform t = null;
        for (int i = unitObjects.Count - 1; i >= 0; i--)
        {
            if (unitObjects[i].GetComponent<UnitScript>().uniqueID == uniqueID)
            {
                t = unitObjects[i].transform;
                break;
            }
        }
        return t;
    }

    private GameObject getUnitObject(int uniqueID)
    {
        GameObject retVal = null;

        for (int i = unitObjects.Count - 1; i >= 0; i--)
        {
            if (unitObjects[i].GetComponent<UnitScript>().uniqueID == uniqueID)
            {
                retVal = unitObjects[i];
                break;
            }
        }

        return retVal;
    }

    public void changeUnitSprite(int uniqueID, string toSpriteSet)
    {
        UnitScript unitScript = getUnitScript(uniqueID);
        if (unitScript != null)
        {
            unitScript.changeSprite(toSpriteSet, true);
        }
    }

    /// <summary>
    /// retVal is reset to null after each non-matching object, so the method returns null when no
    /// object has the ID.
    /// </summary>
    private UnitScript getUnitScript(int uniqueID)
    {
        UnitScript retVal = null;

        for (int i = unitObjects.Count - 1; i >= 0; i--)
        {
            retVal = unitObjects[i].GetComponent<UnitScript>();
            if (retVal.uniqueID == uniqueID)
            {
                break;
            }
            retVal = null;
        }

        return retVal;
    }

    /// <summary>
    /// Returns the unit of the given category on a space, searching from the top of the stack down;
    /// -1 for an off-board index or no match.
    /// </summary>
    public int getUniqueIDFromVectorPos(int spacePos, string category)
    {
        int uniqueID = -1;
        if (spacePos > -1 && spacePos < units.Count)
        {
            for (int i = units[spacePos].Count - 1; i > -1; i--)
            {
                LoadedCharacter unitData = units[spacePos][i];
                if (unitData.category == category)
                {
                    uniqueID = unitData.uniqueID;
                    break;
                }
            }
        }

        return uniqueID;
    }

    /// <summary>
    /// A negative ID returns -1 without scanning. The category argument is not used by the search.
    /// </summary>
    public int getVectorPosFromUniqueID(int uniqueID, string category)
    {
        int spacePos = -1;

		if (uniqueID > -1) {
	        for (int i = units.Count - 1; i >= 0; i--) {
	            for (int j = units[i].Count - 1; j >= 0; j--) {
	                if (units [i] [j].uniqueID == uniqueID) {
	                    spacePos = i;
	                    break;
	                }
	            }
	        }
		}

        return spacePos;
    }

    /// <summary>
    /// Unlike getUnitIDFromName, a plain name here matches only units of category "character", and
    /// there is no numeric fallback.
    /// </summary>
    public int getUniqueIDFromName(string name)
    {
        Logger.Log("running getUniqueIDFromName(); name = " + name);
        int retVal = -1;

        if (name.Contains("ID["))
        {
            Logger.Log("   name is a script ID reference!");
            string idString = name.Replace("ID[", "");
            idString = idString.Replace("]", "");
            int scriptIDInt = -1;
            int.TryParse(idString, out scriptIDInt);

            if (scriptIDInt > -1)
            {
                Logger.Log("   searching for unit with scriptID " + scriptIDInt);
                for (int i = units.Count - 1; i >= 0; i--)
                {
                    for (int j = units[i].Count - 1; j >= 0; j--)
                    {
                        if (units[i][j].scriptID == scriptIDInt)
                        {
                            retVal = units[i][j].uniqueID;
                            break;
                        }
                    }
                }
            }
            else
                Logger.Log("ERROR: unable to parse idString " + idString + " into int form");
        }
        else
        {
            for (int i = units.Count - 1; i >= 0; i--)
            {
                for (int j = units[i].Count - 1; j >= 0; j--)
                {
                    if (units[i][j].category == "character" && units[i][j].getName() == name)
                    {
                        retVal = units[i][j].uniqueID;
                        break;
                    }
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Returns the position of units in terrain, and most other lists), given their 2D coordinates in terms of game geometry.
    /// </summary>
    /// <param name="yCoord">Y Coordinate in terms of the battlefield.</param>
    /// <param name="xCoord">X Coordinate in terms of the battlefield.</param>
    /// <returns>An int containing the position.</returns>
    public int getVectorPosFromCoords(int yCoord, int xCoord)
    {
        // Positions are row-major. On a board 10 wide, y 2 and x 3 give 2 * 10 + 3 = 23. Any
        // coordinate off the board gives -1.
        int retVal = -1;

        if (yCoord > -1 && yCoord < bFieldHeight && xCoord > -1 && xCoord < bFieldWidth)
        {
            retVal = (yCoord * bFieldWidth) + xCoord;
        }

        return retVal;
    }

    /// <summary>
    /// Inverse of getVectorPosFromCoords, returning [y, x]. With width 10, position 23 gives [2,
    /// 3]. The position is not range-checked.
    /// </summary>
    private List<int> getCoordsFromVectorPos(int pos)
    {
        int u = (int)Mathf.Floor(pos / bFieldWidth);
        int v = pos % bFieldWidth;
        List<int> coords = new List<int>();
        coords.Add(u);
        coords.Add(v);
        return coords;
    }

    /// <summary>
    /// coords are stored as [y, x], so they reach the controller in x, y order. Static health bars
    /// are cleared before the camera moves.
    /// </summary>
    public void panCamToCoords(List<int> coords, int elev, float atSpeed = 1f)
    {
        this.removeStaticHealthBars();
        controllerScript.panCamToCoords(coords[1], coords[0], -0.5f, elev, atSpeed);
    }

    private void panCamTo(float toX, float toY, float toZ, float atSpeed = 1f)
    {
        this.removeStaticHealthBars();
        // The controller receives the z value before the y value.
        controllerScript.panCamTo(toX, toZ, toY, atSpeed);
    }

    private void zoomCamera(string zoomTrigger)
    {
        controllerScript.zoomForCombat(zoomTrigger);
        // animatingCamera is set as soon as the zoom is requested.
        animatingCamera = true;
    }

    public bool isComputerBrainActive()
    {
        return computerBrainScript.active;
    }

    /// <summary>
    /// Locks the camera only while units are moving and no dialogue is active, and stores the
    /// result in cameraLocked as well as returning it.
    /// </summary>
    public bool checkCameraLock()
    {
        cameraLocked = false;
        if (!controllerScript.isDialogueActive() && this.areUnitsMoving())
            cameraLocked = true;

        return cameraLocked;
    }
}
