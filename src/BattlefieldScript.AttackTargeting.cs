/*
 * Runs an attack from the moment a target tile is clicked, by a player or by the CPU, up to the
 * timed hand-off to checkAttacks. attackTileClicked checks the reticle for targets, checks any
 * self-move charge path, lets preempting defenders act through checkForPreemption, queues barks
 * and the attack, then pans or zooms the camera and calls initiateAttackCountdown. The helper
 * queries all read the board the same way: getReticlePositions turns a reticle pattern into board
 * positions, and the units list at each position holds the units stacked there. The shared state
 * is attacksQueued, whose first entry is the attack being run, along with combatZoomTriggered,
 * zoomedIn, inCombat, queuedCombatBark and selectSkillBtn. proceedWithStalledAttack repeats the
 * camera and countdown steps for attacksQueued[0], and cancelBadAttack empties the queue and hands
 * control back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using TMPro;

public partial class BattlefieldScript : MonoBehaviour
{
    //ACTION-HANDLING FUNCTIONS

    public void attackTileClicked(int atkY, int atkX, LoadedCharacter unitData, int cost, string direction, int baseDmg, int distPastMin, int attackerElev, List<List<string>> reticlePattern, bool displayDmg, int ignoreStatFXRes, Attack skillData, bool CPUAttacker, bool ignoreFriendlyFire)
    {
        // Clicks are ignored while the camera is locked or the game is paused, but CPU attacks
        // always get through so the AI can still act during those states.
        if ((!cameraLocked && !gamePaused) || CPUAttacker == true)
        {
            resetTimeOutTimer();
            // clickedSkill is cleared before any check is made, so even a click rejected with "No
            // targets!" drops the pending skill choice.
            clickedSkill = "";
            if (Util.usingGamepad == true)
            {
                controllerScript.clearTooltips();
            }
            Logger.Log("   running attackTileClicked( " + atkY.ToString() + " , " + atkX.ToString() + " ) in BattlefieldScript; CPUAttacker = " + CPUAttacker.ToString() + "; displayDmg = " + displayDmg.ToString());

            // When no target is found, none of the combat state below is reset and the game is not
            // paused; the player only hears an error and sees an overlay.
            if (validTargetsPresent(skillData.element, atkY, atkX, reticlePattern, CPUAttacker) == true)
            {
                // Per-attack flags and lists are reset here, before any dialogue, knockback or
                // death tracking for this attack can add to them.
                queuedCombatBark = false;
                queuedDeathMonologue = new List<int> { };
                unitsBeingKnockedBack = new List<int> { };
                peopleDied = false;
                if (CPUAttacker == false)
                {
                    // Only a human click gets the knock sound and loses the text overlay; a CPU
                    // attacker instead ends its pending delayed best-move call.
                    playSound("woodKnock");
                    controllerScript.hideTextOverlay();
                }
                else
                {
                    endExecuteBestMoveAfterDelay();
                }

                // The game stays paused from here on; cancelBadAttack later unpauses it for a
                // human player, and the combat sequence takes over otherwise.
                pauseGame(true);

                // checkPath ends up true only when the self-move path comes out shorter than
                // needed, which routes the click to cancellation further down.
                bool checkPath = false; //for spaces which we can't possibly reach, avoid all the pathing and get straight to cancellation
                List<List<int>> chargePath = new List<List<int>> { };
                bool goingBackward = false;
                if (skillData.isSelfMoveAttack == true)
                {
                    // For moveWithTarget skills the end point comes from the attacker's own
                    // position pushed along the facing by the knockback; for other skills it is
                    // simply the clicked tile.
                    List<int> endCoords = getSelfMoveCoords(unitData.coords, skillData, atkY, atkX, direction);
                    string connoteFacing = direction;
                    // A moveWithTarget skill with negative knockback moves the attacker away from
                    // the facing, so the path is traced in the opposite facing and the length
                    // check below uses the knockback size.
                    if (skillData.moveWithTarget == true && skillData.knockback < 0)
                    {
                        connoteFacing = Util.getOppositeFacing(direction);
                        goingBackward = true;
                    }
                    chargePath = checkForSelfMoveWithAttack(endCoords[0], endCoords[1], unitData.uniqueID, connoteFacing, skillData);
                    if (goingBackward)
                    {
                        // Example: knockback -2 gives a required length of 2; if getKnockbackPath
                        // returns only 1 step because something is in the way, the attack is
                        // cancelled as blocked.
                        if (chargePath.Count < Mathf.Abs(skillData.knockback))
                        {
                            checkPath = true;
                        }
                    }
                    else
                    {
                        // Distance from the attacker to the end point; checkForSelfMoveWithAttack
                        // measures the same distance and takes one off for non-moveWithTarget
                        // skills, so for a ToTarget charge both sides expect the same step count.
                        int distToMove = Util.getDistBetweenCoords(unitData.coords[0], unitData.coords[1], endCoords[0], endCoords[1]);
                        // Example: target 4 spaces away with "ToTarget:" gives a required 3 steps,
                        // and a returned path of 3 passes while a path of 2 counts as blocked.
                        if (skillData.extraData.Contains("ToTarget:") == true) //check the type of self-move-with-attack; ToTarget always ends at least 1 space before its destination
                        {
                            distToMove--;
                        }
                        Logger.Log("   distance to target " + distToMove.ToString() + "; chargePath.Count = " + chargePath.Count.ToString());
                        if (chargePath.Count < distToMove)
                        {
                            checkPath = true;
                        }
                    }
                }
                // Taken before any movement, so it marks where the attacker stands now; the camera
                // midpoint and the actions menu below both use it.
                int unitVectorPos = getVectorPosFromUniqueID(unitData.uniqueID);
                if (checkPath == false)
                {
                    // checkForPreemption returns true only when a preempting target had reflexes
                    // left; in that case no attack is queued and the attacker's turn is settled in
                    // the else branch.
                    if (checkForPreemption(atkY, atkX, unitData.uniqueID, cost, direction, baseDmg, distPastMin, attackerElev, reticlePattern, displayDmg, ignoreStatFXRes, skillData) == false)
                    {
                        // Any afterAttack value other than "End Turn" leaves the unit free to move
                        // after the attack.
                        inCombat = true;

                        concludedAttack = false;
                        canMoveAfterAttack = false;
                        if (skillData.afterAttack != "End Turn")
                        {
                            canMoveAfterAttack = true;
                        }

                        // For "Move" and "Create" skills enemyTargetsArePresent always reports
                        // true, so hasHostiles does not depend on the board for them.
                        bool hasHostiles = enemyTargetsArePresent(unitData.unitArmy, skillData.element, atkY, atkX, reticlePattern);
                        combatZoomTriggered = areWeZoomingIn(unitData, skillData.skillName, skillData.knockback, hasHostiles);
                        // Offensive barks are only sought for elements other than Shield, Move and
                        // Create, and only when the skill scales with strength or psy and at least
                        // one hostile character is inside the reticle.
                        if (skillData.element != "Shield" && skillData.element != "Move" && skillData.element != "Create")
                        {
                            if (skillData.strengthDmgFactor > 0 || skillData.psyDmgFactor > 0) //we don't test offensive skills which deal 0 damage
                            {
                                if (hasHostiles == true) //we don't run this if no hostiles are caught in the net...
                                {
                                    // Dialogue triggered on the targets comes first; a generic
                                    // "Attack" bark from a randomly picked victim, not counting
                                    // the attacker, is tried only when no target dialogue was
                                    // queued.
                                    queuedCombatBark = checkTargetsForDialogue("OnCharAttacked", unitData, skillData.element, atkY, atkX, reticlePattern);
                                    if (queuedCombatBark == false)
                                    {
                                        queuedCombatBark = checkForCombatBark(unitData, Util.pickFromAmongUnits(willHit(unitData.uniqueID, atkY, atkX, reticlePattern, false)), "Attack", 10);
                                    }
                                }
                            }
                        }
                        else if (skillData.element == "Shield")
                        {
                            if (skillData.strengthDmgFactor > 0 || skillData.psyDmgFactor > 0)
                            {
                                // A Shield skill only looks for a "Heal" bark when the reticle
                                // holds some unit other than the caster and at least one allied
                                // character, so pure self-heals stay silent.
                                if (targetingNonSelfUnit(unitData.uniqueID, atkY, atkX, reticlePattern) == true && allyTargetsArePresent(unitData.unitArmy, skillData.element, atkY, atkX, reticlePattern) == true) //we don't run this in the case of an entirely-self-targeted healing skill...
                                {
                                    queuedCombatBark = checkForCombatBark(unitData, Util.pickFromAmongUnits(willHit(unitData.uniqueID, atkY, atkX, reticlePattern, false)), "Heal", 25);
                                }
                            }
                        }
                        // The charge path found above goes into the queued attack, and
                        // initiateAttackCountdown reads it back from attacksQueued[0].
                        queueAttack(atkY, atkX, unitData.uniqueID, cost, direction, baseDmg, distPastMin, attackerElev, reticlePattern, displayDmg, ignoreStatFXRes, skillData, chargePath, false);
                    }
                    else
                    {
                        // A preempted attack still uses up the attacker's action outside
                        // exploration mode, following the skill's afterAttack rule; in exploration
                        // mode nothing is recorded.
                        if (explorationMode == false)
                        {
                            if (skillData.afterAttack == "End Turn")
                            {
                                // "End Turn" marks the unit done and queues it for graying out,
                                // without reopening the actions menu.
                                unitData.doneAttacking();
                                toGrayOut.Add(unitData.uniqueID);
                                Logger.Log("adding unit " + unitData.uniqueID.ToString() + " to toGrayOut");
                            }
                            else if (skillData.afterAttack == "Can Move")
                            {
                                // "Can Move" marks attacking as done but reopens the actions menu
                                // on the unit's current space so movement is still offered.
                                unitData.doneAttacking();
                                controllerScript.configureActionsMenu(unitData, terrain[unitVectorPos]);
                            }
                            else if (skillData.afterAttack == "Use Once")
                            {
                                // "Use Once" only records the skill as used, so the unit keeps its
                                // other actions and the menu is rebuilt.
                                unitData.skillsUsed.Add(skillData.skillName);
                                controllerScript.configureActionsMenu(unitData, terrain[unitVectorPos]);
                            }
                        }
                    }
                }
                else
                {
                    // The error sound plays only for a human turn, while the "Path blocked!"
                    // overlay shows for both sides.
                    if (isComputerBrainActive() == false)
                    {
                        playSound("menuError");
                    }
                    controllerScript.showTextOverlay("Path blocked!", 1.0f);
                    // cancelBadAttack gives back the cost of any queued attack and either unpauses
                    // or moves the AI on to its next move.
                    cancelBadAttack(unitData);
                }
                // Attack tiles are cleared in every outcome: queued, preempted or blocked.
                clearAttackTiles();
                if (checkPath == false)
                {
                    controllerScript.terrainInspector.hide();
                    hideSelector();
                    if (CPUAttacker == false)
                    {
                        // The selection animation belongs to selectedUnit, which is only
                        // meaningful for a human click.
                        getUnitObject(selectedUnit).GetComponent<UnitScript>().clearSelectionAnim();
                    }
                    Logger.Log("   checking for any queued dialogue before beginning combat sequence; " + controllerScript.getDialogueQueueCount().ToString() + " dialogues found");
                    // When a bark was queued and dialogue is waiting, the dialogue runs instead of
                    // the camera and countdown steps; proceedWithStalledAttack performs those same
                    // steps for attacksQueued[0], so combat can go on from there.
                    if (queuedCombatBark == true && controllerScript.getDialogueQueueCount() > 0)
                    {
                        controllerScript.checkDialogueQueue();
                    }
                    else if (ignoreFriendlyFire == false && willOnlyHurtAllies(unitData.getEffectiveArmy(), skillData.element, atkY, atkX, reticlePattern) == true)
                    {
                        controllerScript.showAttackYesNoWindow(unitData);
                    }
                    else
                    {
                        // The camera target is weighted toward the target by distance. Example:
                        // distance 4 or more gives (p1 + 3·p3)/4, three quarters of the way to the
                        // target; distance 3 gives (p1 + 2·p3)/3; distance 2 or less gives the
                        // plain midpoint.
                        List<int> origCoords = getCoordsFromVectorPos(unitVectorPos);
                        int distToTarget = Util.getDistBetweenCoords(origCoords[0], origCoords[1], atkY, atkX);

                        Vector3 p1 = Util.getCameraPointFromCoords(origCoords[0], origCoords[1], getElevAtCoords(origCoords[0], origCoords[1], false));
                        Vector3 p3 = Util.getCameraPointFromCoords(atkY, atkX, getElevAtCoords(atkY, atkX, false));
                        Vector3 midPoint = (p1 + p3) / 2;

                        if (distToTarget > 3)
                        {
                            midPoint = (p1 + p3 + p3 + p3) / 4;
                        }
                        else if (distToTarget > 2)
                        {
                            midPoint = (p1 + p3 + p3) / 3;
                        }

                        float distToCamera = Vector3.Distance(controllerScript.getCamPos(), midPoint);
                        Logger.Log("   camera distance from pan target at " + midPoint + " = " + distToCamera);
                        // Pan speed grows with how far the camera must travel. Example: a camera
                        // 20 units from the midpoint pans at 1 + 0.25·20 = 6.
                        float panSpeed1 = (1 + (0.25f * distToCamera));

                        if (combatZoomTriggered == true)
                        {
                            // Zooming in needs both a target within 4 spaces and a reticle pattern
                            // of fewer than 4 rows; the pan below happens whenever combat zoom was
                            // triggered.
                            if (distToTarget < 5 && reticlePattern.Count < 4) //also don't zoom in if you're targeting with some sort of radius (the camera needs to see effects for targets in radiuses far from the epicenter)
                            {
                                zoomedIn = true;
                            }

                            // Bounds are computed only after zoomedIn is settled, because they
                            // take the zoom state as input.
                            controllerScript.calculateCamBounds(zoomedIn);
                            controllerScript.calculateCamBounds(zoomedIn);
                            panCamTo(midPoint.x, midPoint.y, midPoint.z, panSpeed1);
                            if (distToTarget < 5 && reticlePattern.Count < 4) //also don't zoom in if you're targeting with some sort of radius (the camera needs to see effects for targets in radiuses far from the epicenter)
                            {
                                zoomCamera("Zoom In");
                            }
                        }
                        else
                        {
                            // Without a combat zoom the camera does not move, but animatingCamera
                            // is still raised as it is in the pan path.
                            animatingCamera = true;
                        }

                        // Starts the timed hand-off to checkAttacks, after any ToTarget charge has
                        // been started or scheduled.
                        initiateAttackCountdown();
                    }
                }
            }
            else
            {
                // A rejected click plays the error sound even for a CPU attacker, but CPU attacks
                // never reach this branch because validTargetsPresent always accepts them.
                playSound("menuError");
                controllerScript.showTextOverlay("No targets!", 1.0f);
            }
        }
        else
        {
            Logger.Log("   running attackTileClicked(), but alas: cameraLocked = " + cameraLocked.ToString() + " , gamePaused = " + gamePaused.ToString());
        }
    }

    public void proceedWithStalledAttack()
    {
        // Resumes an attack held back in attackTileClicked, using the attacker and target centre
        // stored in attacksQueued[0]; with nothing queued it closes out combat instead.
        Logger.Log("running proceedWithStalledAttack() in BattlefieldScript");
        if (attacksQueued.Count > 0)
        {
            AttackInfo attackInfo = attacksQueued[0];

            int unitVectorPos = getVectorPosFromUniqueID(attackInfo.attackerID);
            List<int> origCoords = getCoordsFromVectorPos(unitVectorPos);
            // The camera midpoint is weighted by distance exactly as in attackTileClicked, so the
            // framing matches an attack that was never stalled.
            int distToTarget = Util.getDistBetweenCoords(origCoords[0], origCoords[1], attackInfo.centeredOnCoords[0], attackInfo.centeredOnCoords[1]);

            Vector3 p1 = Util.getCameraPointFromCoords(origCoords[0], origCoords[1], getElevAtCoords(origCoords[0], origCoords[1], false));
            Vector3 p3 = Util.getCameraPointFromCoords(attackInfo.centeredOnCoords[0], attackInfo.centeredOnCoords[1], getElevAtCoords(attackInfo.centeredOnCoords[0], attackInfo.centeredOnCoords[1], false));
            Vector3 midPoint = (p1 + p3) / 2;

            if (distToTarget > 3)
            {
                midPoint = (p1 + p3 + p3 + p3) / 4;
            }
            else if (distToTarget > 2)
            {
                midPoint = (p1 + p3 + p3) / 3;
            }

            // Unlike attackTileClicked, the zoom here ignores reticle size, pans at a fixed speed
            // of 1.0 and computes the bounds only once.
            if (combatZoomTriggered == true)
            {
                if (distToTarget < 5)
                {
                    zoomedIn = true;
                }

                controllerScript.calculateCamBounds(zoomedIn);
                panCamTo(midPoint.x, midPoint.y, midPoint.z, 1.0f);
                if (distToTarget < 5)
                {
                    zoomCamera("Zoom In");
                }
            }
            else
            {
                animatingCamera = true;
            }

            initiateAttackCountdown();
        }
        else
        {
            Logger.Log("   ...no attacks queued, though; processing deaths, distributing experience and prepping for zoom-out");
            // Deaths are processed before experience is handed out, and the zoom-out coroutine
            // comes last.
            processDeathsQueue();
            distributeExperience();
            StartCoroutine(waitToZoomOut());
        }
    }

    public void cancelBadAttack(LoadedCharacter unitData)
    {
        // Cancels the queued attack: only the first entry's cost and name are used, and the whole
        // queue is then discarded.
        Logger.Log("running cancelBadAttack() in BattlefieldScript");
        inCombat = false;

        string cancelledSkillName = "";
        if (attacksQueued.Count > 0)
        {
            // A null unitData is filled in from the first queued attack's attacker; if the queue
            // is empty it stays null, and configureActionsMenu then falls back to selectedUnit.
            if (unitData == null)
            {
                unitData = getUnitDataFromUniqueID(attacksQueued[0].attackerID);
            }
            Logger.Log("   unit " + unitData.uniqueID.ToString());
            Logger.Log("   skill " + attacksQueued[0].name);
            // Calls setStat on "Drain" with "-" and the queued cost, as the queue's spend is
            // undone before the queue is dropped.
            setStat(unitData.uniqueID, "Drain", "-", attacksQueued[0].cost);
            cancelledSkillName = attacksQueued[0].name;
        }

        attacksQueued = new List<AttackInfo> { };
        // Passing -1 makes configureActionsMenu look up the space from the unit's own coordinates.
        configureActionsMenu(unitData, -1);

        // A human turn simply unpauses. For the AI the game stays paused, and the cancelled skill
        // goes into skillsUsed so the next best move won't choose it again; that list is touched
        // only when a name came from the queue, by which point unitData is set.
        if (isComputerBrainActive() == false)
        {
            Logger.Log("   ...ComputerBrain is not active; preparing to unpause game");
            unpauseGame();
        }
        else
        {
            Logger.Log("   ...ComputerBrain is active; adding " + cancelledSkillName + " to skillsUsed for unit and preparing executeNextBestMove()");
            if (cancelledSkillName.Length > 0)
            {
                unitData.skillsUsed.Add(cancelledSkillName);
            }
            computerBrainScript.executeNextBestMove();
        }
    }

    private void configureActionsMenu(LoadedCharacter providedUnitData, int spacePos)
    {
        // Picks the unit from the argument unless it is null or has the "Not Found" category,
        // otherwise from selectedUnit; the space comes from spacePos when it is in range of
        // terrain, otherwise from the unit's coordinates.
        LoadedCharacter unitData = null;
        BattleSpace space = null;
        if (providedUnitData != null && providedUnitData.category != "Not Found")
        {
            unitData = providedUnitData;
        }
        if (unitData == null && selectedUnit > -1)
        {
            unitData = getUnitDataFromUniqueID(selectedUnit);
        }
        if (spacePos > -1 && spacePos < terrain.Count)
        {
            space = terrain[spacePos];
        }
        else if (unitData != null)
        {
            space = terrain[getVectorPosFromCoords(unitData.coords[0], unitData.coords[1])];
        }

        // Nothing is shown when no unit can be resolved; the grab button's look is set from
        // isItemSackOnSpace on spacePos as passed in.
        if (unitData != null)
        {
            controllerScript.configureActionsMenu(unitData, space);
            if (isItemSackOnSpace(spacePos) == true)
            {
                controllerScript.reddenGrabButton(false);
            }
            else
            {
                controllerScript.reddenGrabButton(true);
            }
        }
    }

    //FUNCTIONS THAT COALESCE TARGETING-RELATED INFORMATION INTO A USEFUL COLLECTION OF DATA

    private bool checkTargetsForDialogue(string triggerType, LoadedCharacter attackerData, string element, int atkY, int atkX, List<List<string>> reticlePattern)
    {
        // Every non-allied unit on every reticle space gets a dialogue check; the loop does not
        // stop at the first hit, so several dialogues can be queued, and the result is true if any
        // of them was.
        bool sayingSomething = false;
        List<int> targetPositions = getReticlePositions(atkY, atkX, reticlePattern.Count, reticlePattern);

        for (int x = 0; x < targetPositions.Count; x++)
        {
            // units is indexed by board vector position, and each entry is the list of units
            // stacked on that space, which may be null or empty.
            if (units[targetPositions[x]] != null && units[targetPositions[x]].Count > 0)
            {
                for (int y = 0; y < units[targetPositions[x]].Count; y++)
                {
                    if (controllerScript.isAnAlly(units[targetPositions[x]][y].unitArmy, attackerData.unitArmy) == false)
                    {
                        bool sayStuff = controllerScript.checkForDialogue(triggerType, units[targetPositions[x]][y], attackerData, getCoordsFromVectorPos(targetPositions[x]), true);
                        if (sayStuff == true)
                        {
                            sayingSomething = true;
                        }
                    }
                }
            }
        }

        return sayingSomething;
    }

    private bool validTargetsPresent(string element, int atkY, int atkX, List<List<string>> reticlePattern, bool CPUAttacker)
    {
        // The CPU is trusted to have picked its target already. Move and Create always pass. Any
        // other element needs some unit of any army or category under the reticle, or a Cold skill
        // over open water.
        bool validTargetsPresent = false;
        if (CPUAttacker == true) //if it's the CPU attacking, we just skip this
        {
            validTargetsPresent = true;
        }
        else if (element != "Move" && element != "Create") //reticlePreview run previously takes care of element == "Create" cases
        {
            List<int> targetPositions = getReticlePositions(atkY, atkX, reticlePattern.Count, reticlePattern);

            for (int x = 0; x < targetPositions.Count; x++)
            {
                if (units[targetPositions[x]] != null && units[targetPositions[x]].Count > 0)
                {
                    validTargetsPresent = true;
                    break;
                }
                else if (validTargetsPresent == false)
                {
                    // A Cold skill aimed at Water that has no bridge counts as having a target
                    // even when no unit stands there.
                    if (element == "Cold" && terrain[targetPositions[x]].description == "Water" && isBridgeOnSpace(targetPositions[x]) == false)
                    {
                        validTargetsPresent = true;
                        break;
                    }
                }
            }
        }
        else //if element is "Move" or "Create"
        {
            validTargetsPresent = true;
        }

        return validTargetsPresent;
    }

    private bool enemyTargetsArePresent(int attackerArmy, string element, int atkY, int atkX, List<List<string>> reticlePattern)
    {
        // True once any non-allied unit with the "character" category is under the reticle; other
        // categories never count. Move and Create return true without looking.
        bool enemiesArePresent = false;
        if (element != "Move" && element != "Create") //reticlePreview run previously takes care of element == "Create" cases
        {
            List<int> targetPositions = getReticlePositions(atkY, atkX, reticlePattern.Count, reticlePattern);

            for (int x = 0; x < targetPositions.Count; x++)
            {
                if (units[targetPositions[x]] != null && units[targetPositions[x]].Count > 0)
                {
                    for (int y = 0; y < units[targetPositions[x]].Count; y++)
                    {
                        if (controllerScript.isAnAlly(units[targetPositions[x]][y].unitArmy, attackerArmy) == false)
                        {
                            if (units[targetPositions[x]][y].category == "character")
                            {
                                enemiesArePresent = true;
                                // This break leaves only the loop over stacked units; the check
                                // after it also stops the loop over spaces.
                                break; //break out as soon as we find a hostile
                            }
                        }
                    }
                }
                if (enemiesArePresent == true)
                {
                    break; //break out as soon as we find a single character target
                }
            }
        }
        else //if element is "Move" or "Create"
        {
            enemiesArePresent = true;
        }

        return enemiesArePresent;
    }

    private bool allyTargetsArePresent(int attackerArmy, string element, int atkY, int atkX, List<List<string>> reticlePattern)
    {
        // Mirrors enemyTargetsArePresent with the ally test reversed: true once an allied
        // "character" is under the reticle, and true without looking for Move and Create.
        bool alliesArePresent = false;
        if (element != "Move" && element != "Create") //reticlePreview run previously takes care of element == "Create" cases
        {
            List<int> targetPositions = getReticlePositions(atkY, atkX, reticlePattern.Count, reticlePattern);

            for (int x = 0; x < targetPositions.Count; x++)
            {
                if (units[targetPositions[x]] != null && units[targetPositions[x]].Count > 0)
                {
                    for (int y = 0; y < units[targetPositions[x]].Count; y++)
                    {
                        if (controllerScript.isAnAlly(units[targetPositions[x]][y].unitArmy, attackerArmy) == true)
                        {
                            if (units[targetPositions[x]][y].category == "character")
                            {
                                alliesArePresent = true;
                                break; //break out as soon as we find an ally
                            }
                        }
                    }
                }
                if (alliesArePresent == true)
                {
                    break; //break out as soon as we find a single character target
                }
            }
        }
        else //if element is "Move" or "Create"
        {
            alliesArePresent = true;
        }

        return alliesArePresent;
    }

    private bool willOnlyHurtAllies(int attackerArmy, string element, int atkY, int atkX, List<List<string>> reticlePattern)
    {
        // Counts allied and enemy characters under the reticle, then decides whether the skill
        // lands only on the wrong side. Move, Falling and Create are treated as having enemies and
        // no allies, so they never trigger the friendly-fire prompt.
        bool onlyAllies = false;
        bool alliesArePresent = false;
        bool enemiesArePresent = false;

        if (element != "Move" && element != "Falling" && element != "Create") //reticlePreview run previously takes care of element == "Create" cases
        {
            List<int> targetPositions = getReticlePositions(atkY, atkX, reticlePattern.Count, reticlePattern);

            for (int x = 0; x < targetPositions.Count; x++)
            {
                if (units[targetPositions[x]] != null && units[targetPositions[x]].Count > 0)
                {
                    for (int y = 0; y < units[targetPositions[x]].Count; y++)
                    {
                        if (units[targetPositions[x]][y].category == "character")
                        {
                            if (controllerScript.isAnAlly(units[targetPositions[x]][y].unitArmy, attackerArmy) == true)
                            {
                                alliesArePresent = true;
                            }
                            else
                            {
                                enemiesArePresent = true;
                            }
                        }
                    }
                }
                // Cold over open water counts as an enemy target, so a Cold skill covering one
                // ally and an unbridged Water tile gives allies=true, enemies=true and no prompt.
                if (enemiesArePresent == false)
                {
                    if (element == "Cold" && terrain[targetPositions[x]].description == "Water" && isBridgeOnSpace(targetPositions[x]) == false)
                    {
                        enemiesArePresent = true;
                    }
                }
            }
        }
        else
        {
            enemiesArePresent = true;
            alliesArePresent = false;
        }

        // For Shield the test is flipped: a heal that reaches enemies but no allies counts as
        // "only allies", so the same confirmation window appears. A reticle with no characters at
        // all returns false for every element.
        if (element == "Shield")
        {
            if (alliesArePresent == false)
            {
                if (enemiesArePresent == true)
                {
                    onlyAllies = true;
                }
            }
        }
        else if (alliesArePresent == true && enemiesArePresent == false)
        {
            onlyAllies = true;
        }

        return onlyAllies;
    }

    private bool targetingNonSelfUnit(int attackerID, int atkY, int atkX, List<List<string>> reticlePattern)
    {
        // True when any unit other than the attacker, of any army or category, stands in the
        // reticle; the break ends only the stack loop, but the result cannot go back to false.
        bool targetingNonSelf = false;
        List<int> targetPositions = getReticlePositions(atkY, atkX, reticlePattern.Count, reticlePattern);

        for (int x = 0; x < targetPositions.Count; x++)
        {
            if (units[targetPositions[x]] != null && units[targetPositions[x]].Count > 0)
            {
                for (int y = 0; y < units[targetPositions[x]].Count; y++)
                {
                    if (units[targetPositions[x]][y].uniqueID != attackerID)
                    {
                        Logger.Log("   unit " + units[targetPositions[x]][y].uniqueID.ToString() + " detected, whereas attackerID = " + attackerID.ToString() + "; targeting at least one non-self unit confirmed!");
                        targetingNonSelf = true;
                        break;
                    }
                }
            }
        }

        return targetingNonSelf;
    }

    List<LoadedCharacter> willHit(int attackerID, int atkY, int atkX, List<List<string>> reticlePattern, bool includeAttacker)
    {
        // Collects every unit on every reticle space in reticle order, leaving out the attacker
        // unless includeAttacker is set; stacked units are each added.
        List<LoadedCharacter> victims = new List<LoadedCharacter>();
        List<int> targetPositions = getReticlePositions(atkY, atkX, reticlePattern.Count, reticlePattern);

        for (int x = 0; x < targetPositions.Count; x++)
        {
            if (units[targetPositions[x]] != null && units[targetPositions[x]].Count > 0)
            {
                for (int y = 0; y < units[targetPositions[x]].Count; y++)
                {
                    if (includeAttacker || units[targetPositions[x]][y].uniqueID != attackerID)
                    {
                        victims.Add(units[targetPositions[x]][y]);
                    }
                }
            }
        }

        return victims;
    }

    private bool targetsAreInAttackRange(LoadedCharacter unitData)
    {
        // Walks the unit's skills in order and stops at the first one that is affordable, unused
        // and meets its dependency, and that can actually place its reticle over a unit in range;
        // that skill's index goes into selectSkillBtn. Offensive skills look for enemies and
        // non-offensive Shield skills look for allies; any other non-offensive skill never
        // matches.
        bool onTarget = false;
        List<string> skillsToExamine = unitData.getSkills(false, false);
        if (skillsToExamine != null && skillsToExamine.Count > 0)
        {
            // AttackMap.findAttackableSpots takes width before height, so the two are copied out
            // here to keep the argument order clear.
            int mapHeight = bFieldHeight;
            int mapWidth = bFieldWidth;
            int atkrY = unitData.coords[0];
            int atkrX = unitData.coords[1];

            List<ArmyInfo> hostileArmies = controllerScript.getEnemyArmyInfo(unitData.unitArmy);
            List<List<int>> enemyCoords = new List<List<int>> { };
            // Coordinates of every unit in every hostile army, gathered once and reused for each
            // skill.
            for (int x = 0; x < hostileArmies.Count; x++)
            {
                List<LoadedCharacter> enemyArmy = getPlayerArmy(hostileArmies[x].num, true, true);
                for (int y = 0; y < enemyArmy.Count; y++)
                {
                    enemyCoords.Add(enemyArmy[y].coords);
                }
            }

            List<ArmyInfo> friendlyArmies = controllerScript.getAlliedArmyInfo(unitData.unitArmy);
            List<List<int>> friendlyCoords = new List<List<int>> { };
            for (int x = 0; x < friendlyArmies.Count; x++)
            {
                List<LoadedCharacter> friendlyArmy = getPlayerArmy(friendlyArmies[x].num, true, true);
                for (int y = 0; y < friendlyArmy.Count; y++)
                {
                    friendlyCoords.Add(friendlyArmy[y].coords);
                }
            }

            Logger.Log("   checking if any good targets are within range of " + unitData.getName() + "'s skills...");
            for (int x = 0; x < skillsToExamine.Count; x++)
            {
                bool canUseSkillOnSomething = false;
                List<int> targetCoords = new List<int> { };
                Attack ARData = Util.getSkillData(skillsToExamine[x], -1);
                int skillCost = Util.getSkillCost(ARData.skillName, unitData);

                // Skills the unit cannot afford, has already used, or whose dependency is not met
                // are skipped without touching the board.
                if (unitData.getEnergy() >= skillCost && unitData.usedSkill(ARData.skillName) == false && unitData.meetsDependencyReq(ARData.skillName))
                {
                    if (ARData.isOffensiveSkill == true)
                    {
                        intRng chosenRange = new intRng(0, 0);
                        chosenRange.Set(ARData.minRange, ARData.maxRange);
                        for (int y = 0; y < enemyCoords.Count; y++)
                        {
                            int distToEnemy = Util.getDistBetweenCoords(unitData.coords[0], unitData.coords[1], enemyCoords[y][0], enemyCoords[y][1]);
                            if (chosenRange.Contains(distToEnemy) == true)
                            {
                                canUseSkillOnSomething = true;
                                // The loop does not break, so when several enemies are within
                                // range the last one in the list becomes the target used below.
                                // Example: enemies at distances 2 and 3 with range 1 to 3 leave
                                // the second enemy in the list as targetCoords.
                                targetCoords = enemyCoords[y];
                            }
                        }
                    }
                    else //if healing skill, find out if any friendlies within range
                    {
                        if (ARData.element == "Shield")
                        {
                            intRng chosenRange = new intRng(0, 0);
                            chosenRange.Set(ARData.minRange, ARData.maxRange);
                            for (int y = 0; y < friendlyCoords.Count; y++)
                            {
                                int distToFriend = Util.getDistBetweenCoords(unitData.coords[0], unitData.coords[1], friendlyCoords[y][0], friendlyCoords[y][1]);
                                if (chosenRange.Contains(distToFriend) == true)
                                {
                                    canUseSkillOnSomething = true;
                                    targetCoords = friendlyCoords[y];
                                }
                            }
                        }
                    }

                    if (canUseSkillOnSomething == true)
                    {
                        // Only skills with some unit in raw distance range pay for the
                        // attackable-spot search, which also takes the move type, army and board
                        // into account.
                        List<SpaceAtkRow> attackableSquares = AttackMap.findAttackableSpots(controllerScript, mapWidth, mapHeight, ARData.minRange, ARData.maxRange, atkrY, atkrX, unitData.moveType, ARData, unitData.unitArmy, units, terrain);
                        List<List<string>> attackReticlePattern = Util.unpackReticlePattern(ARData.reticlePattern);

                        for (int y = 0; y < attackableSquares.Count; y++)
                        {
                            for (int z = 0; z < attackableSquares[y].col.Count; z++)
                            {
                                // Rows are read as board y and columns as board x; a spaceVal of
                                // -1 marks a spot the skill cannot be aimed at.
                                if (attackableSquares[y].col[z].spaceVal > -1)
                                {
                                    // The reticle is turned to face from the attacker toward each
                                    // candidate spot before asking which positions it would cover,
                                    // matching how a rotated pattern lands in play.
                                    List<List<string>> adjustedPattern = Util.rotatePattern(attackReticlePattern, Util.getFacingDirectionFromCoords(atkrY, atkrX, y, z, false));
                                    List<int> possibleTargetPositions = getReticlePositions(y, z, adjustedPattern.Count, adjustedPattern);
                                    int vectorPos = getVectorPosFromCoords(targetCoords[0], targetCoords[1]);
                                    if (Util.isIntInList(possibleTargetPositions, vectorPos) == true)
                                    {
                                        onTarget = true;
                                        // selectSkillBtn holds the index into the list from
                                        // getSkills(false, false), so it only lines up with a
                                        // skill button if that list has the same order.
                                        selectSkillBtn = x;
                                        break;
                                    }
                                }
                            }
                            if (onTarget == true)
                            {
                                break;
                            }
                        }
                        if (onTarget == true)
                        {
                            break;
                        }
                    }
                }
            }
        }

        return onTarget;
    }

    //FUNCTIONS REGARDING THE ATTACK SEQUENCE

    public void initiateAttackCountdown()
    {
        // Only a queued attack with a non-empty self-move path and a "ToTarget:" entry in
        // extraData gets a charge here; waitToCheckAttacks is started in every case.
        if (attacksQueued.Count > 0 && attacksQueued[0].selfMovePath != null && attacksQueued[0].selfMovePath.Count > 0 && attacksQueued[0].extraData.Contains("ToTarget:") == true)
        {
            Logger.Log("running initiateAttackCountdown(); detected extraData of " + attacksQueued[0].extraData + ", meaning a self-move-with-attack skill!");
            LoadedCharacter unitData = getUnitDataFromUniqueID(attacksQueued[0].attackerID);

            float waitFor = 0.0f;
            // The text after the first ':' is read as a delay in seconds. Example: "ToTarget:0.5"
            // parses to 0.5 and schedules the charge; a missing, unparsable or zero value makes
            // the charge start right away.
            bool passed = float.TryParse(Util.splitString(attacksQueued[0].extraData, ':')[1], out waitFor);
            Logger.Log("   waitFor = " + waitFor.ToString());
            if (passed == true && waitFor > 0.0f)
            {
                StartCoroutine(waitToSelfMoveWithAttack(waitFor, unitData, attacksQueued[0]));
            }
            else //if we don't specify a waitFor time, just proceed immediately with the charge
            {
                // extraData is passed as selfMoveWithAttack's moveType, so for these "ToTarget:"
                // strings the move takes the branches used for anything other than "Normal" or
                // "Parabolic".
                selfMoveWithAttack(unitData, attacksQueued[0].extraData, attacksQueued[0].direction, attacksQueued[0].direction, attacksQueued[0].selfMovePath);
                attacksQueued[0].selfMovePath = null; //this means we won't need to cue some bonk noises
            }
        }
        StartCoroutine(waitToCheckAttacks());
    }

    IEnumerator waitToSelfMoveWithAttack(float waitFor, LoadedCharacter unitData, AttackInfo attackInfo)
    {
        Logger.Log("running waitToSelfMoveWithAttack()");

        // The added 0.1 or 0.4 seconds match waitToCheckAttacks, so the charge starts waitFor
        // seconds after checkAttacks. Example: waitFor 0.5 with combat zoom runs checkAttacks at
        // 0.4 s and the charge at 0.9 s.
        if (combatZoomTriggered == false)
        {
            waitFor += 0.1f;
        }
        else
        {
            waitFor += 0.4f;
        }

        yield return new WaitForSeconds(waitFor);
        // Works on the AttackInfo captured when the coroutine started rather than re-reading
        // attacksQueued[0], so the path it nulls belongs to that attack even if the queue has
        // changed.
        selfMoveWithAttack(unitData, attackInfo.extraData, attackInfo.direction, attackInfo.direction, attackInfo.selfMovePath);
        attackInfo.selfMovePath = null; //this means we won't need to cue some bonk noises
    }

    IEnumerator waitToCheckAttacks()
    {
        // Gives the camera pan and zoom time to play: 0.4 s when combat zoom was triggered, 0.1 s
        // otherwise.
        float waitFor = 0.4f;
        if (combatZoomTriggered == false)
        {
            waitFor = 0.1f;
        }
        yield return new WaitForSeconds(waitFor);
        checkAttacks();
    }

    public List<int> getSelfMoveCoords(List<int> startCoords, Attack skillData, int atkY, int atkX, string facing)
    {
        // Without moveWithTarget the end point is the clicked tile, ignoring the start and facing.
        // With it, the start is shifted by the facing offsets times knockback. Example: start
        // (5,5), offsets (-1,0), knockback 2 gives (3,5); knockback -2 gives (7,5).
        List<int> endCoords = new List<int> { };
        if (skillData.moveWithTarget == false)
        {
            List<int> destCoords = new List<int> { };
            destCoords.Add(atkY);
            destCoords.Add(atkX);
            endCoords = destCoords;
        }
        else
        {
            // Cloned so the unit's own coordinate list is not shifted in place.
            endCoords = Util.cloneIntList(startCoords);
            List<int> facingVals = Util.getValFromMove(facing);
            endCoords[0] += (facingVals[0] * skillData.knockback);
            endCoords[1] += (facingVals[1] * skillData.knockback);
        }

        return endCoords;
    }

    private List<List<int>> checkForSelfMoveWithAttack(int y, int x, int attackerID, string direction, Attack skillData)
    {
        // Builds the step-by-step path the attacker would take toward (y,x) in the given
        // direction, using the knockback path-finder with the attacker as both mover and source.
        // The caller treats a path shorter than the distance it expects as blocked.
        List<List<int>> chargePath = new List<List<int>> { };
        if (skillData.isSelfMoveAttack == true)
        {
            Logger.Log("   detected self-move attack!");
            LoadedCharacter unitData = getUnitDataFromUniqueID(attackerID);
            int distToMove = 0;
            distToMove = Util.getDistBetweenCoords(y, x, unitData.coords[0], unitData.coords[1]);
            if (skillData.moveWithTarget == false)
            {
                // Example: a clicked tile 4 spaces away asks for 3 steps, leaving the attacker
                // next to the tile.
                distToMove--; //so the unit doesn't join the clicked-on space, but moves up to it, but not including it
            }
            Logger.Log("   distance to move = " + distToMove.ToString());
            Logger.Log("   direction = " + direction);
            chargePath = getKnockbackPath(unitData.moveType, unitData.category, unitData.coords, direction, distToMove, "Normal", 0, 0, unitData.uniqueID, unitData.uniqueID, 0.0f, 0.0f, false, true, unitData.isItemSack);
            Logger.Log("   created a " + chargePath.Count.ToString() + "-step chargePath");
            if (chargePath.Count == distToMove)
            {
                Logger.Log("   the chargePath matches the distToMove; self-move is go!");
            }
        }

        return chargePath;
    }

    private bool selfMoveWithAttack(LoadedCharacter unitData, string moveType, string moveDirection, string faceDirection, List<List<int>> chargePath)
    {
        // Needs a non-empty chargePath, since the destination is read from its last step;
        // initiateAttackCountdown only calls it when the path has entries. Each step gets the same
        // move and face direction, and the return value tells whether a hold or pressure trigger
        // cut the move short.
        bool interrupted = false;
        List<string> directions = new List<string> { };
        List<int> elevShifts = new List<int> { };
        List<string> faceDirections = new List<string> { };

        for (int x = 0; x < chargePath.Count; x++)
        {
            directions.Add(moveDirection);
            faceDirections.Add(faceDirection);
        }

        int destY = chargePath[chargePath.Count - 1][0];
        int destX = chargePath[chargePath.Count - 1][1];
        Logger.Log("running selfMoveWithAttack()! destY = " + destY.ToString() + ", destX = " + destX.ToString() + ", moveDirection = " + moveDirection + ", faceDirection = " + faceDirection);

        List<string> triggerScripts = null;
        bool previouslyTriggered = false;
        if (moveType == "Normal")
        {
            // Result layout: index 0 is above -1 when a hold is found, indexes 1 and 2 give the
            // new stop, and index 3 gives how many steps remain.
            List<int> holdResults = checkMoveSequenceForHolds(unitData.unitArmy, unitData.coords, directions);
            if (holdResults[0] > -1)
            {
                interrupted = true;
                Logger.Log("   detected hold; new destination is " + holdResults[1].ToString() + " , " + holdResults[2].ToString() + " , " + holdResults[3].ToString() + " steps away from starting spot");

                destY = holdResults[1];
                destX = holdResults[2];
                int newMoveCount = holdResults[3];
                // Repeatedly removes the entry at newMoveCount until only that many remain.
                // Example: 4 directions and a hold after 2 steps removes two entries and leaves 2.
                for (int x = directions.Count; x > newMoveCount; x--)
                {
                    directions.RemoveAt(newMoveCount);
                    faceDirections.RemoveAt(newMoveCount);
                }
                previouslyTriggered = true;
            }

            // Pressure triggers are checked on the already shortened direction list, so a hold
            // earlier on the path wins over a trigger beyond it.
            holdResults = checkMoveSequenceForPressureTriggers(unitData.coords, directions);
            if (holdResults[0] > -1)
            {
                Logger.Log("   detected pressure trigger; new destination is " + holdResults[1].ToString() + " , " + holdResults[2].ToString() + " , " + holdResults[3].ToString() + " steps away from starting spot");

                interrupted = true;
                destY = holdResults[1];
                destX = holdResults[2];
                int newMoveCount = holdResults[3];
                for (int x = directions.Count; x > newMoveCount; x--)
                {
                    directions.RemoveAt(newMoveCount);
                    faceDirections.RemoveAt(newMoveCount);
                }

                int destTerrainPosition = getVectorPosFromCoords(destY, destX);
                triggerScripts = terrain[destTerrainPosition].triggersScripts();
            }
            else if (terrain[getVectorPosFromCoords(destY, destX)].triggers.Count > 0)
            {
                int destTerrainPosition = getVectorPosFromCoords(destY, destX);
                triggerScripts = terrain[destTerrainPosition].triggersScripts();
            }
        }
        else
        {
            int destTerrainPosition = getVectorPosFromCoords(destY, destX);
            triggerScripts = terrain[destTerrainPosition].triggersScripts();
        }

        // A parabolic move gets one elevation shift for the whole jump from start to destination;
        // other moves get one shift per step.
        if (moveType == "Parabolic")
        {
            elevShifts.Add(getElevShift(unitData.coords[0], unitData.coords[1], destY, destX, unitData.isFlying(false), false));
        }
        else
        {
            elevShifts = generateElevShifts(unitData.coords, directions, unitData.isFlying(false), unitData.isFlyOnlyObject());
        }
        List<bool> knownAppear = generateAppearList(unitData.coords, directions);
        Logger.Log("   detected a viable move path; target will be moved " + chargePath.Count.ToString() + " spaces to " + destY.ToString() + " , " + destX.ToString());
        // The unit is listed as being moved before moveUnit starts, so anything that checks
        // unitsBeingMoved already sees it.
        unitsBeingMoved.Add(unitData.uniqueID);
        moveUnit(unitData.uniqueID, directions, elevShifts, faceDirections, destY, destX, chargePath.Count, moveType, triggerScripts, previouslyTriggered, true, false, null, knownAppear, false);

        List<int> destination = new List<int> { };
        destination.Add(destY);
        destination.Add(destX);
        // The camera follows to the final stop, including a stop cut short by a hold or trigger.
        panCamToCoords(destination, getElevAtCoords(destY, destX, false), 1.0f);

        return interrupted;
    }

    private bool checkForPreemption(int atkY, int atkX, int attackerID, int cost, string direction, int baseDmg, int distPastMin, int attackerElev, List<List<string>> reticlePattern, bool displayDmg, int ignoreStatFXRes, Attack skillData)
    {
        // Builds the same AttackInfo the queued attack would carry and offers the top unit on each
        // hit space that has "Preempting" a counter. A counter with reflexes left cancels the
        // attack; without reflexes there is only an overlay and the attack goes ahead.
        bool preemptionHappened = false;

        if (skillData.element != "Create") //a Create move doesn't actually move a character
        {
            AttackInfo attackInfo = Util.copySkillDataToAttackInfo(skillData);
            attackInfo.attackerID = attackerID;
            attackInfo.baseDmg = baseDmg;
            attackInfo.cost = cost;
            attackInfo.allowDmgPopup = displayDmg;
            attackInfo.distPastMin = distPastMin;
            attackInfo.originElev = attackerElev;
            attackInfo.direction = direction;
            attackInfo.ignoreStatFXRes = ignoreStatFXRes;
            attackInfo.centeredOnCoords = new List<int> { atkY , atkX };
            // The hit spaces come from the reticle as already rotated by the caller, so preemption
            // sees exactly the spaces the attack will hit.
            attackInfo.hittingSpaces = getReticlePositions(atkY, atkX, reticlePattern.Count, reticlePattern);
            for (int x = 0; x < attackInfo.hittingSpaces.Count; x++)
            {
                int pos = attackInfo.hittingSpaces[x];
                // Only the top unit on each space is considered; units stacked under it cannot
                // preempt.
                LoadedCharacter otherUnitData = getTopTargetDataOnSpace(pos);

                if (otherUnitData != null && otherUnitData.hasStatus("Preempting", -1))
                {
                    // An empty skill name means the defender has no usable counter against this
                    // attack.
                    string eName = checkForCounterAttack(attackerID, otherUnitData, attackInfo, true, false, false).skillName;
                    if (eName.Length > 0)
                    {
                        // inCombat is raised as soon as any counter is found, even when it fails
                        // to cancel the attack.
                        inCombat = true;
                        if (otherUnitData.getReflexes() > 0)
                        {
                            preemptionHappened = true;
                            Logger.Log("attack is completely preempted!");
                            // Each successful preemption spends one reflex by raising "Reflexes
                            // Used". The loop goes on, so several preempting defenders can each
                            // spend one against the same attack.
                            otherUnitData.stats["Reflexes Used"]++;

                            List<string> instructions = new List<string> { "Reflexes -1", "PopUp3D", "yellow" };
                            int otherUnitPos = getUnitObjectPos(otherUnitData.uniqueID);
                            List<List<string>> popupElements = new List<List<string>> { instructions };
                            createPopups(popupElements, unitObjects[otherUnitPos].transform, otherUnitData.uniqueID, 30);
                            controllerScript.showTextOverlay("Preemptive strike defeats the attack!", 1.0f);
                        }
                        else
                        {
                            controllerScript.showTextOverlay("A preemptive strike!", 1.0f);
                        }
                    }
                }
            }
        }

        return preemptionHappened;
    }
}
