using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using TMPro;
using Steamworks;
using System; // for exception stuff

// BattlefieldScript contains the methods for running and interacting with the main battlefield, handling battle decisions, etc.
// ControllerScript contains the methods for the main menu and the "controller" side of the game
// SaveManageScript and UnloadedCharacters contain most of the game saving/loading related code


public partial class BattlefieldScript : MonoBehaviour {

    // called by SceneScripts' interpretActionMove method
    public void moveUnit(int moverID, List<string> movesSeq, List<int> elevShifts, List<string> facingSeq, int destY, int destX, int stepVal, string moveType, List<string> runScriptsOnMoveComplete, bool immobilizedOnMoveComplete, bool forcedMovement, bool playWalkAnim, List<int> overshootMove, List<bool> appearList, bool allowInstaMove = false) {
        Logger.Log("   running moveUnit() in BattlefieldScript for unit " + moverID + ", destination " + destY + "," + destX + ". moveType = " + moveType + "; forcedMovement = " + forcedMovement);
        int vectorPos = getVectorPosFromUniqueID(moverID);
        int unitPos = getUnitFromUnitsSpace(vectorPos, moverID);
        int newVectorPos = getVectorPosFromCoords(destY, destX);

        if (vectorPos > -1 && unitPos > -1) {
            
            if (stepVal > 0) {
                if(explorationMode) {
                    if(!controllerScript.isDialogueActive()) {
                        // move camera to where the unit is going
                        controllerScript.moveCamera(destY, destX, null, 1f, -0.5f);
                    }
                } else if (!forcedMovement) {
                    // The undo snapshot is taken before coords and Steps Taken change, so undo
                    // restores the state from before this move. Exploration and forced moves never
                    // add undo entries.
                    addToUndoStack(getUnitDataFromUniqueID(moverID));
                    units[vectorPos][unitPos].stats["Steps Taken"] += stepVal;
                }

                //data space movement: remove from old space and add to new space
                int newSpacePos = getVectorPosFromCoords(destY, destX);
                // The unit's data record is rewritten and moved to the destination space's list
                // before any animation starts. Later lookups by ID therefore find it at the
                // destination while its sprite is still travelling.
                units[vectorPos][unitPos].coords[0] = destY;
                units[vectorPos][unitPos].coords[1] = destX;
                // Elevation is read for the destination tile using the unit's current flying
                // state, so a flyer gets the flying elevation for that space.
                units[vectorPos][unitPos].coords[2] = getElevAtCoords(destY, destX, units[vectorPos][unitPos].isFlying(false));
                Logger.Log("   moving to " + destY + ", " + destX + " with elevation " + units[vectorPos][unitPos].coords[2]);
                // The record is appended to the new space before it is removed from the old one.
                // This keeps the old index unitPos valid for RemoveAt. If the destination is the
                // same space, unitPos still points at the original entry, because Add appends at
                // the end.
                LoadedCharacter tempData = units[vectorPos][unitPos];
                units[newSpacePos].Add(tempData);
                units[vectorPos].RemoveAt(unitPos);

                UnitScript unitScript = getUnitScript(moverID);
                // The position is looked up again because the unit now sits at the end of a
                // different list. The old unitPos does not apply to newSpacePos.
                int newUnitPos = getUnitFromUnitsSpace(newSpacePos, moverID);

                // apply move modifiers of new space and remove old move modifiers (some spaces, like shallow water?, may have both!)
                terrain[newSpacePos].receiveStatModifiers(units[newSpacePos][newUnitPos].spaceEffects, moverID);
                // Modifiers are received from the new space before the old space's are removed. A
                // space can grant and remove modifiers for the same mover, so this order matters.
                terrain[vectorPos].removeStatModifiers(moverID);

                // Animated movement is used for speed settings below 4. Forced moves are also
                // animated unless allowInstaMove is set. Otherwise the unit teleports and
                // finishMoving runs at once.
                if (Util.getUnitMoveSpeedLevel() < 4 || (forcedMovement && !allowInstaMove)) {
                    if (moveType == "Parabolic") {
                        unitScript.parabola(movesSeq.Count); // gets the jumpHeight bonus
                    }
                    // scene object movement
                    unitScript.moveUnit(movesSeq, elevShifts, facingSeq, unitPos, newUnitPos, moveType, runScriptsOnMoveComplete, immobilizedOnMoveComplete, forcedMovement, playWalkAnim, overshootMove, appearList, allowInstaMove);
                } else {
                    // simply jump to destination to save time
                    // scene object movement setup steps needed:
                    clearMoveTiles();
                    placeUnitOnSpace(moverID, destY, destX);
                    // The last entry of facingSeq is the final facing, so facingSeq must not be
                    // empty on the instant path.
                    faceUnit(unitScript, moverID, facingSeq[facingSeq.Count - 1]);
                    unitScript.forcedMove = forcedMovement;
                    unitScript.runScriptsOnMoveComplete = runScriptsOnMoveComplete;
                    unitScript.immobilizedOnMoveComplete = immobilizedOnMoveComplete;
                    if (moveType == "Parabolic") {
                        unitScript.inParabola = true;
                    }
                    // gives the unitScript a signal to disappear when it alerts its parent script it finished moving
                    if (appearList != null && appearList.Count > 0) {
                        // Only the last appear flag matters for an instant move, because no
                        // intermediate steps are shown.
                        unitScript.disappear(appearList[appearList.Count - 1]);
                    }
                    // scene object movement execution
                    unitScript.finishMoving();
                }

                // Each health bar is tied to a position, so the bars would be left in the wrong
                // place once the unit moves.
                removeStaticHealthBars();
                // if we're not in combat... we have to remove ALL the health bars
                if (!inCombat) {
                    removeAnimBars();
                }

                // There are no situations when holds should stay on the battlefield when a unit leaves a space
                clearHolds(-1, moverID);
                
            } else if (overshootMove != null) {
                // A stepVal of 0 with a non-empty overshoot list animates in place, passing
                // unitPos as both the old and new index, so only the elevation shifts play.
                if (overshootMove.Count > 0) {
                    // move no spaces to allow them to overshoot with the elevation shifts
                    getUnitScript(moverID).moveUnit(movesSeq, elevShifts, facingSeq, unitPos, unitPos, moveType, runScriptsOnMoveComplete, immobilizedOnMoveComplete, forcedMovement, playWalkAnim, overshootMove, appearList, allowInstaMove);
                    removeStaticHealthBars();
                    // if we're not in combat... we have to remove ALL the health bars
                    if (!inCombat) {
                        removeAnimBars();
                    }

                } else {
                    // since overshootMove is a valid list with stuff in it, but equal to zero, we don't overshoot, and we're done moving!
                    finishedMoving(moverID, units[vectorPos][unitPos].facing, runScriptsOnMoveComplete, immobilizedOnMoveComplete, forcedMovement, false, false);
                }
            } else {
                // No steps and no overshoot list means nothing to animate, so the move finishes
                // immediately using the unit's current facing.
                finishedMoving(moverID, units[vectorPos][unitPos].facing, runScriptsOnMoveComplete, immobilizedOnMoveComplete, forcedMovement, false, false);
            }
        }
    }
    
    // called by moveUnit (above) and SceneScripts' interpretActionMove method (for forced movements)
    // after it successfully finishes the move, this method resets the unit's facing (if needed), updates fog of war if needed, 
    // tries to queue up dialogue and/or run scripted events. If neither of those trigger, it checks if the move is the result of a forced movement; if so, 
    // it checks if the unit is done with all forced moves; if not, it selects their next hit box; and if so, it looks for and concludes any attacks that have
    // occurred during movement. If it's player control, it defaults to selecting the next available movable unit and if that fails, it deselects
    // all units and brings up the main action bar.
    public void finishedMoving(int uniqueID, string newFacing, List<string> runScripts, bool immobilizedOnMoveComplete, bool forcedMove, bool checkOnReachingAreaDialogue, bool wasParabolicMovement) {
        Logger.Log("running finishedMoving() in BattlefieldScript for unit " + uniqueID + "; inCombat = " + inCombat + "; forcedMove = " + forcedMove + "; controllerScript.isDialogueActive() = " + controllerScript.isDialogueActive() + "; useAfterMove = " + useAfterMove);
        
        // uniqueID -1 is allowed. It skips all per-unit work but still resets the after-move
        // targets and re-sorts the units at the end.
        if (uniqueID > -1) {
            setFacing(uniqueID, newFacing);
            // update fog of war if needed
            if (!isComputerBrainActive() && fogOfWarOn) {
                // Revealing fog changes what the player knows, so undo history is dropped to stop
                // moves from being taken back after the reveal.
                clearUndoStack();
                updateFogOfWar(true);
            }
        }

        // if we are wrapping up a scripted move to execute before dialogue...
        scriptedMovers = Util.cullIntFromList(scriptedMovers, uniqueID);
        if (controllerScript.isDialogueActive() && scriptedMovers.Count == 0) {
            ActionRunner.resetExecutionTimer();
            ActionRunner.resumePausedExecution();
            restoreTalkSymbol();
            controllerScript.restoreDialogueMenus();
        }
        
        bool scriptedEventTriggered = false;
        bool dialogueQueued = false;
        LoadedCharacter unitData = new LoadedCharacter();
        if (uniqueID > -1) {
            unitData = getUnitDataFromUniqueID(uniqueID);

            if (checkOnReachingAreaDialogue) {
                // only check once, so only for the purposes of ending the scripted move
                dialogueQueued = controllerScript.checkForDialogue("OnReachingArea", unitData, null, unitData.coords, true);
                Logger.Log("   triggered OnReachingArea dialogue? " + dialogueQueued);
            }
            
            // Only one of talk, use or door is handled per move, in that order of priority.
            if (talkToAfterMove > -1) {
                LoadedCharacter receivingUnit = getUnitDataFromUniqueID(talkToAfterMove);
                // Talk, use and door actions after a move need the two units to be within one
                // elevation level. For example, heights 3 and 4 pass, but 3 and 5 do not.
                if(Mathf.Abs(receivingUnit.coords[2] - unitData.coords[2]) < 2) {
                    // same or one elevation above/below, good enough
                    dialogueQueued = controllerScript.checkForDialogue("OnTalk", unitData, receivingUnit, unitData.coords, true);
                }

            } else if (useAfterMove > -1) {
                LoadedCharacter receivingUnit = getUnitDataFromUniqueID(useAfterMove);
                if (Mathf.Abs(receivingUnit.coords[2] - unitData.coords[2]) < 2) {
                    // same or one elevation above/below, good enough
                    controllerScript.stopDragPanning();
                    activateUseTriggerFor(receivingUnit.uniqueID);
                }
            } else if (doorAfterMove > -1) {
                LoadedCharacter doorUnit = getUnitDataFromUniqueID(doorAfterMove);
                if (Mathf.Abs(doorUnit.coords[2] - unitData.coords[2]) < 2) {
                    // same or one elevation above/below, good enough
                    controllerScript.stopDragPanning();
                    openDoor(unitData, doorUnit, "", false);
                }

            }


            // When dialogue is queued, the rest of the finish, including scripts, attacks and
            // holds, is deferred. All arguments are saved in pausedMove so the finish can be
            // replayed after the dialogue.
            if (dialogueQueued) {
                pausedMove = new PausedMoveFinishData();
                pausedMove.uniqueID = uniqueID;
                pausedMove.newFacing = newFacing;
                pausedMove.runScripts = runScripts;
                pausedMove.immobilizedOnMoveComplete = immobilizedOnMoveComplete;
                pausedMove.forcedMove = forcedMove;
                pausedMove.wasParabolic = wasParabolicMovement;
                // dialogueQueued is always true in this branch, so this flag is always stored as
                // false. That keeps the resumed finish from checking OnReachingArea again.
                pausedMove.checkForOnReachingAreaDialogue = !dialogueQueued; // since we're running the OnReachingArea script, once it's over we don't want to check again to avoid an infinite loop
                controllerScript.stopDragPanning(); // stop it from continuing to drag pan after the destination is reached
                controllerScript.checkDialogueQueue();
            } else {
                pausedMove = null;

                // play any scripts passed in, e.g. when we're moving along a path that is triggered by player input
                if (runScripts != null && runScripts.Count > 0) {
                    // if we're taking a litle trip off screen and we're going to return, do not change the battlefield to a playerPhase state yet!
                    Logger.Log("   detected " + runScripts.Count + " scripts to run!");
                    ActionRunner.resetExecutionTimer();
                    controllerScript.runScripts(runScripts, controllerScript.formatDialogueInfo(new Dialogue(), getUnitDataFromUniqueID(uniqueID), null));
                    scriptedEventTriggered = true;
                }

                // turned to true if we're triggering an automatically-targeted skill
                if (selectSkillAfterMove.Length > 0) {
                    skillButtonClicked(selectSkillAfterMove);
                    // finally, plant the reticle on the selection we have - if we don't, it will default to center instead of whatever was passed in.
                    int attackTileObjectPos = getAttackTileOnSpace(displayReticleOnSpace);
                    TileAttackScript tileAttackScript = attackTileObjects[attackTileObjectPos].GetComponent<TileAttackScript>();
                    // unitCoords are the space coordinates for the direct on top of the actual hit box
                    tileAttackScript.reticleDisplay();
                    setFacing(uniqueID, tileAttackScript.getFacing());
                    removeStaticHealthBars();
                    if (!isComputerBrainActive()) {
                        controllerScript.changeCursor("Default"); // handles the whether to show the mouse cursor on screen or not correctly
                    }
                }
                

                // continue your fight, handle exceptions, etc.
                if (!forcedMove) {
                    if (selectSkillAfterMove.Length == 0) {

                        // just select it again and its finishMove command will be checked again and run
                        if (checkForMovement(unitData)) {
                            // Reselecting a unit that can still move runs its finish logic again
                            // through the selection path.
                            selectNewUnit(uniqueID, false, true, true, false);
                        }
                        else if (!Util.usingGamepad) {
                            deselectUnit();
                        }
                        if (Util.usingGamepad && targetsAreInAttackRange(unitData))
                        {
                            controllerScript.switchToMenu("Actions Bar", "Skill Button " + selectSkillBtn); // this method will also cancel settingsMenu if it's open
                        }
                    }
                } else if (forcedMove) {
                    // remove this from the list so we can track when all units are done moving in a multi-forced move-- but I don't wanna call this for every finished move oftentimes
                    // or when it's pointless (when it's already done being culled, like an encore after a parabola push)!
                    unitsBeingMoved = Util.cullIntFromList(unitsBeingMoved, uniqueID);

                    // ending a non-AI forced displacement
                    if (inCombat) {
                        // check for bounce on land!
                        int movingObjectPos = getUnitObjectPos(uniqueID);
                        if(movingObjectPos > -1) {
                            // Bounce effects are skipped for true flyers. They still apply to
                            // objects and to any unit that travelled in a parabola.
                            if (unitData.moveType != "Flying" || wasParabolicMovement || unitData.category == "object") {
                                // if its flying move type changed to ground for the purposes of movement, but...
                                int vectorPos = getVectorPosFromUniqueID(uniqueID);
                                GameObject movingObject = unitObjects[movingObjectPos];

                                createParticleFountain(vectorPos, movingObject.transform.position.x, movingObject.transform.position.y, movingObject.transform.position.z, "Terrain", unitData.uniqueID);
                                bool noParticles = false;
                                string particleSound = "";
                                // Bridges and fly-only objects soften the landing to a plain thud
                                // with no terrain particles. Objects on fly-only spaces still use
                                // the terrain sound.
                                if (isBridgeOnSpace(vectorPos) || (isFlyOnlyObjOnSpace(vectorPos, -1) && unitData.category != "object")) {
                                    // when units move on bridges, they engage in a flying-like move type but their movingObject is not flying
                                    noParticles = true;
                                    particleSound = "Thud";
                                } else {
                                    if (damageQueued.Count > 0) {
                                        particleSound = damageQueued[0].impactSound;
                                    }
                                    // The first queued damage's impact sound takes priority. The
                                    // terrain sound is the fallback when that sound is empty.
                                    if (particleSound == "") {
                                        // if we couldn't get it from damageQueued, set it from the terrain
                                        particleSound = getImpactSoundOnSpace(vectorPos);
                                    }
                                }
                                // The sound is skipped if it is already playing within 0.5, so
                                // several units landing at once do not stack the same sound.
                                if (SoundManager.player != null && SoundManager.player.isSFXAlreadyPlaying(particleSound, 0.5f) == -1) {
                                    Logger.Log("   PLAYING IMPACT SOUND!!!! " + particleSound);
                                    playSound(particleSound);
                                }
                                UnitScript unitScript = movingObject.GetComponent<UnitScript>();
                                if (isSpaceVoid(vectorPos) && !noParticles) {
                                    unitScript.darken();
                                    unitScript.showStatusEffects(null); // removes any status overlays
                                } else if (isUnitInLiquid(unitData, vectorPos) && unitData.category != "object") {
                                    unitScript.enteringLiquid();
                                }

                                configureActionsMenu(unitData, vectorPos);
                            }
                        }

                        // look for attacks!
                        // all checks to make sure no more forced movements are completed are nested into the below callbacks
                        Logger.Log("    post-movement, attacksQueued.Count = " + attacksQueued.Count + " and unitsBeingMoved.Count = " + unitsBeingMoved.Count);

                        if (attacksQueued.Count > 0) {
                            // The attack concludes only after every pushed and knocked-back unit
                            // has settled. Earlier finishes just return here and wait.
                            if (unitsBeingMoved.Count == 0 && unitsBeingKnockedBack.Count == 0) {
                                Logger.Log("       about to call concludeAttack() coroutine");
                                concludeAttack();
                            }

                        } else {
                            // This branch runs when attacksQueued is empty. It rechecks for
                            // attacks so a push chain blocked by an intermediate unit can
                            // continue.
                            Logger.Log("       still atttacks left somehow--call checkAttacks()!");
                            // covers situations like when a unit more to the bottom right than the top left and they try to push away the unit on the far down far right
                            // but there's still an unbounced intermediate unit in between.
                            checkAttacks();
                        }


                    }
                    else if (isComputerBrainActive()) {
                        Logger.Log("finished AI movement for unit " + uniqueID + "!");
                        waitToExecuteBestMove(0.5f);
                    }
                    
                }

                // apply immobilization in case of unit tethering two units (holding them down)
                // AND reapply a hold condition to the unit set to become Immobilized after finishing its move IF that's the case
                if (immobilizedOnMoveComplete) {
                    clearMoveTiles();
                    applyHold(unitData);
                }
            }
        }

        // The after-move targets reset on every call, including paused ones, so a second move
        // cannot trigger them again.
        talkToAfterMove = -1;
        useAfterMove = -1;
        doorAfterMove = -1;
        resortUnits();
        // Running scripts can change the board outside of moves, so old undo snapshots would no
        // longer match the board.
        if (scriptedEventTriggered) {
            clearUndoStack();
        }
    }


    // for units translated through the air who have hold

    public bool applyHold(LoadedCharacter unitData) {
        Logger.Log("running applyHold() on unit " + unitData.uniqueID + "!");
        playSound("Grab");
        // The exception index is 0 only when the held unit belongs to the army whose turn it is.
        // In every other case it stays -1.
        int caallyExceptionIndex = -1;
        if (unitData.getEffectiveArmy() == currArmyNum) {
            caallyExceptionIndex = 0;
        }
        // add one layer of the immobilized status to unit
        bool addedImmobilized = addStatusOfType(unitData.uniqueID, "Immobilized", "AutoAdd", caallyExceptionIndex, -1);

        // popup!!
        int movingObjectIndex = getUnitObjectPos(unitData.uniqueID);
        // The "broken" popup is the default. It shows whenever Immobilized could not be added.
        List<string> flybyCommand = new List<string>() {"Hold broken!", "PopUp3D", "yellow"};
        if (addedImmobilized) {
            flybyCommand = new List<string>() { "Held!", "PopUp3D", "yellow" };
        }
        List<List<string>> popupList = new List<List<string>>() { flybyCommand };
        // This indexes unitObjects directly, so the unit must have a scene object. An index of -1
        // would throw.
        createPopups(popupList, unitObjects[movingObjectIndex].transform, unitData.uniqueID, 30);

        // clear the grab move from the cursorPrograms now that the unit has finished grabbing, and the unit is getting held
        if (isComputerBrainActive()) {
            computerBrainScript.clearUnitMoves(unitData.uniqueID);
        }
        return addedImmobilized;
    }


    // called by controllerScript's showDialogueCase() after readying a dialogue and by finishedMoving() after a finished move
    public void restoreTalkSymbol() {
        for (int i = 0; i < unitObjects.Count; i++) {
            UnitScript unitScript = unitObjects[i].GetComponent<UnitScript>();
            if (unitScript.showTalkingAfterMove) {
                unitScript.restoreTalkSymbol();
            }
        }
    }



    /// <summary>
    /// The wait defaults to 2 when no attack is queued. It also stays 2 if the first attack's
    /// timing is zero or negative.
    /// </summary>
    public float howLongToWaitForConclusion() {
        float waitTime = 2f;
        if (attacksQueued.Count > 0) {
            if (attacksQueued[0].impactTiming > 0) {
                waitTime = attacksQueued[0].impactTiming;
            } else {
                Logger.Log("ERROR: " + attacksQueued[0].name + " has an impactTiming less than 0 -- needs to be updated!");
            }
        }
        return waitTime;
    }


    public void addToUndoStack(LoadedCharacter unitData) {
        UndoInfo newUndo = new UndoInfo();
        newUndo.uniqueID = unitData.uniqueID;
        // Coords are cloned so later moves that change the live list do not alter the snapshot.
        newUndo.coords = Util.cloneIntList(unitData.coords);
        newUndo.facing = unitData.facing;
        newUndo.drain = unitData.stats["Drain"];
        newUndo.stepsTaken = unitData.stats["Steps Taken"];
        Logger.Log("   adding to undo stack at " + unitData.coords[0] + ", " + unitData.coords[1] + " with elevation " + unitData.coords[2]);
        undoStack.Add(newUndo);

        // The undo button updates only on the first push, when the stack goes from empty to
        // non-empty.
        if (undoStack.Count == 1) {
            controllerScript.reddenUndoButton(false);
        }
    }

    public void clearUndoStack() {
        undoStack = new List<UndoInfo>();
        controllerScript.reddenUndoButton(true);
    }

    /// <summary>
    /// Returns how many undo entries remain. When the game is paused or the AI is active, it
    /// returns the count unchanged.
    /// </summary>
    public int undo() {
        // get the last unit in the undostack
        if (!gamePaused && !isComputerBrainActive()) {
            Logger.Log("running undo() in BattlefieldScript");
            int undoStackPos = undoStack.Count - 1;
            if (undoStackPos > -1) {

                if (attackTileObjects.Count > 0) {
                    controllerScript.fadeTextOverlay(); // fade out the text overlay
                }

                clearAllTiles();
                clearReticles();

                UndoInfo undoInfo = undoStack[undoStackPos];
                int unitToUndo = undoInfo.uniqueID;
                int vectorPos = getVectorPosFromUniqueID(unitToUndo);
                int unitPos = getUnitFromUnitsSpace(vectorPos, unitToUndo);
                Logger.Log("   pre-undo coords " + undoInfo.coords[0] + " , " + undoInfo.coords[1] + " at elevation " + undoInfo.coords[2]);

                // Undo restores position, facing, Drain and Steps Taken. It does not restore stat
                // modifiers from the terrain spaces.
                units[vectorPos][unitPos].coords = Util.cloneIntList(undoInfo.coords);
                units[vectorPos][unitPos].facing = undoInfo.facing;
                units[vectorPos][unitPos].stats["Drain"] = undoInfo.drain;
                units[vectorPos][unitPos].stats["Steps Taken"] = undoInfo.stepsTaken;
                // The flying state is read before the unit is placed. selectNewUnit below settles
                // the final state.
                bool isFlying = units[vectorPos][unitPos].isFlying(false); // false because we don't care if it's escaping a fly-only-space -- it needs to double check which state it wants to go into
                int newSpacePos = getVectorPosFromCoords(undoInfo.coords[0], undoInfo.coords[1]);
                // The data record is moved between space lists only when the space actually
                // changed. Undoing a move made on the same space leaves the list order as it is.
                if (newSpacePos != vectorPos) {
                    LoadedCharacter tempData = units[vectorPos][unitPos];
                    units[newSpacePos].Add(tempData);
                    units[vectorPos].RemoveAt(unitPos);
                }
                placeUnitObjectAtCoords(unitToUndo, undoInfo.coords, undoInfo.facing, isFlying);


                undoStack.RemoveAt(undoStackPos);
                clickedSkill = "";

                selectNewUnit(unitToUndo, false, true, false, false); // this will also update isFlying if isFlying is false up above
            } else {
                playSound("menuError");
                Logger.Log("   nothing left in the undoStack!");
            }
            
        }
        return undoStack.Count;
    }

    private void placeUnitObjectAtCoords(int uniqueID, List<int> newCoords, string newFacing, bool forFlyer) {
        // when undo is called, need to implement change in elevation along with space change
        int unitObjectPos = getUnitObjectPos(uniqueID);

        if (unitObjectPos > -1) {
            GameObject movingObject = unitObjects[unitObjectPos];
            UnitScript unitScript;
            if (newCoords != null && newCoords.Count > 1) {
                int elevAtCoords = getElevAtCoords(newCoords[0], newCoords[1], forFlyer);
                // A non-flyer standing on a fly-only object is raised one level so its sprite
                // draws above the object.
                if (!forFlyer && isFlyOnlyObjAtCoords(newCoords[0], newCoords[1], uniqueID)) {
                    elevAtCoords += 1; // added so the sprite appears on top of the object
                }
                Logger.Log("running placeUnitObjectAtCoords(); unit " + uniqueID + ", newCoords = " + newCoords[0] + " , " + newCoords[1] + ", elevation " + elevAtCoords);
                // The tile centre is the index times spaceSize plus half a space. Z is negated
                // because row numbers grow downward. For example, with spaceSize 1, coordinates
                // (2,3) give X 3.5 and Z -2.5.
                float placeAtX = newCoords[1] * spaceSize + (0.5f * spaceSize);
                float placeAtZ = (newCoords[0] * spaceSize + (0.5f * spaceSize)) * -1f;
                float placeAtY = elevAtCoords * elevHeightUnit;
                Logger.Log("   prior pos: " + movingObject.transform.position.y + " , " + movingObject.transform.position.z + " , " + movingObject.transform.position.x);
                movingObject.transform.position = new Vector3(placeAtX, placeAtY, placeAtZ);
                Logger.Log("   placeAtX = " + placeAtX + " , placeAtZ = " + placeAtZ + " , placeAtY = " + placeAtY);
                Logger.Log("   new pos: " + movingObject.transform.position.y + " , " + movingObject.transform.position.z + " , " + movingObject.transform.position.x);
            }


            unitScript = movingObject.GetComponent<UnitScript>();
            if (newFacing != null && newFacing != "None" && newFacing.Length > 0) {
                unitScript.setFacing(newFacing, false);
            }
            unitScript.updateSort();

        }
    }

    private int getNumOfRelevantUnitsAtCoords(int atY, int atX, string unitCategory, int unitArmy) {
        // returns the number of units that are of a relevant type at the space - unitCategory should be "Enemies", "Any", "character", or "object"
        // unitArmy can be any game military army like -1, or 0- 3; -1 is essentially ignored

        int vectorPos = getVectorPosFromCoords(atY, atX);
        return getNumOfRelevantUnitsOnSpace(vectorPos, unitCategory, unitArmy);
    }

    /// <summary>
    /// Returns 0 for spaces outside the map. "Enemies" pairs armies 0 and 2 against armies 1 and 3.
    /// When counting enemies for any other army, the result is always 0.
    /// </summary>
    private int getNumOfRelevantUnitsOnSpace(int spacePos, string unitCategory, int unitArmy) {
        // returns the number of units that are of a relevant type at the space - unitCategory should be "Enemies", "Any", "character", or "object"
        // unitArmy can be any game military army like -1, or 0- 3; -1 is essentially ignored

        int numOfRelevantUnits = 0;
        if (spacePos > -1 && spacePos < units.Count) {
            for (int u = units[spacePos].Count - 1; u >= 0; u--) {
                LoadedCharacter checkUnit = units[spacePos][u];
                if (unitCategory == "Enemies") {
                    if (unitArmy == 0 || unitArmy == 2) {
                        // player and ally
                        if (checkUnit.unitArmy == 1 || checkUnit.unitArmy == 3) {
                            // enemy and rebel at the same space? number of relevant units counts all forms
                            numOfRelevantUnits++;
                        }
                    } else if ((unitArmy == 1 || unitArmy == 3)) {
                        if (checkUnit.unitArmy == 0 || checkUnit.unitArmy == 2) {
                            // player and ally at the same space? number of relevant units counts all forms
                            numOfRelevantUnits++;
                        }
                    }
                } else if (unitCategory == "Any") {
                    numOfRelevantUnits++;
                } else if (checkUnit.category == unitCategory) {
                    // Army -1 counts every unit of the given category, whatever its army.
                    if (unitArmy == -1) {
                        // if you don't care about what army it is 
                        numOfRelevantUnits++;
                    } else if (checkUnit.unitArmy == unitArmy) {
                        // if it matches the army alignment you're counting for
                        numOfRelevantUnits++;
                    }
                }

            }
        }


        return numOfRelevantUnits;
    }

    public void addHold(LoadedCharacter unitData, int spacePos) {
        Logger.Log("running addHold() in BattlefieldScript");
        // Each hold is stored as the pair [army, uniqueID], which is the order clearHolds reads
        // them in.
        terrain[spacePos].holds.Add(new List<int>() {unitData.unitArmy, unitData.uniqueID});
        List<int> coords = getCoordsFromVectorPos(spacePos);
        createVFX(coords[0], coords[1], 0f, 0f, 0f, "Hold", "Hold", "", "", Util.whiteBase, -1, -1, false, 1f, false);
        placeHoldTile(coords[0], coords[1]);
    }

    public void clearHolds(int forArmy, int forUnit = -1) {
        // forArmy and forUnit can be -1 to ignore; otherwise only holds matching them are cleared
        Logger.Log("running clearHolds() in BattlefieldScript");
        for (int spaceI = terrain.Count - 1; spaceI > -1; spaceI--) {
            if (terrain[spaceI].holds.Count > 0) {
                // can't break this b/c multiple holds can be left/stepped on
                for (int h = terrain[spaceI].holds.Count - 1; h > -1; h--) {
                    // A negative filter matches everything. When both filters are -1, every hold
                    // on the board is removed.
                    if (forArmy < 0 || terrain[spaceI].holds[h][0] == forArmy) {
                        if (forUnit < 0 || terrain[spaceI].holds[h][1] == forUnit) {
                            terrain[spaceI].holds.RemoveAt(h);
                        }
                    }
                    // This is checked on each pass of the loop, so the tile removal can be called
                    // more than once for the same emptied space.
                    if (terrain[spaceI].holds.Count == 0) {
                        List<int> coords = getCoordsFromVectorPos(spaceI);
                        removeHoldTile(coords[0], coords[1]);
                    }
                }
            }

        }
    }

    public void updatePressureTriggers() {
		// go through every space and check for pressure triggers on the unit on the space
		Logger.Log("running updatePressureTriggers()");
		for (int spacePos = terrain.Count - 1; spacePos > -1; spacePos--) {
			updatePressureTriggersOnSpace(spacePos);
		}
	}

    public void updatePressureTriggersOnSpace(int spacePos) {
        if (spacePos > -1 && spacePos < terrain.Count) {
            // First clear out the old triggers
            terrain[spacePos].triggers = new List<string>();
            for (int unitPos = units[spacePos].Count - 1; unitPos > -1; unitPos--) {
                if (units[spacePos][unitPos].triggers != null) {
                    if (units[spacePos][unitPos].hasTriggerOfType("Pressure")) {
                        // this unit on space has at least one pressure trigger! Let's add it to the scene controller
                        List<string> pressureTriggersOnUnit = units[spacePos][unitPos].getTriggersOfType("Pressure");
                        // Duplicate script names are kept. Two units with the same trigger add it
                        // twice.
                        foreach (string scriptName in pressureTriggersOnUnit) {
                            terrain[spacePos].triggers.Add(scriptName);
                        }
                    }
                }
            }

        } else {
            Logger.Log("ERROR: spacePos " + spacePos + " is outside the map!");
        }
    }

    // specifically for restoring after returning from a liquid
    private void restoreLandSpeed(LoadedCharacter unitData) {
        Logger.Log("running restoreLandSpeed()");
        // Max Steps is Speed, which already has any active Slowed power taken off.
        unitData.stats["Max Steps"] = unitData.stats["Speed"];
    }

    /// <summary>
    /// Only characters are checked. Objects never switch into or out of swimming here.
    /// </summary>
    public void checkForSwimming() {
        // updated version for voids

        Logger.Log("running checkForSwimming()");

        for (int r = units.Count - 1; r > -1; r--) {
            for (int u = units[r].Count - 1; u > -1; u--) {
                LoadedCharacter unitData = units[r][u];
                
                if (unitData.category == "character") {

                    // for units who have to start flying in order to cross liquid spaces
                    bool fromFlyingToGround = false;
                    bool fromSwimmingToGround = false;
                    if (unitData.moveType == "Swimming") {
                        fromSwimmingToGround = true;
                    } else if (unitData.moveType == "Flying") {
                        fromFlyingToGround = true;
                    }


                    // restore move type to default if it's not already set
                    if (!unitData.hasStatus("Heavy", -1) && !unitData.hasStatus("Levitating", -1)) {
                        if (unitData.defaultMoveType != null) {
                            if (unitData.defaultMoveType.Length > 0) {
                                unitData.moveType = unitData.defaultMoveType;
                            } else {
                                unitData.defaultMoveType = unitData.moveType;
                            }

                        } else {
                            unitData.defaultMoveType = unitData.moveType;
                        }
                    }

                    if (unitData.moveType != "Flying" && !isBridgeOnSpace(r) && !isFlyOnlyObjOnSpace(r, -1)) {
                        if (terrain[r].phase == "liquid") {
                            unitData.moveType = "Swimming";
                            // Max Steps is set to 0 while the unit is in liquid. It comes back
                            // through restoreLandSpeed when the unit leaves the liquid.
                            unitData.stats["Max Steps"] = 0; // convert movement to swim instead and remove move--should get overwritten later if unit was flying when damage calc occurs
                            if (fromFlyingToGround) {
                                // change height down so they're on the ground and the feet dangle into the water
                                dropUnit(unitData, r, 1, -1);
                                // particles (play a sound effect and create a splash at the unit's position)
                                getUnitScript(unitData.uniqueID).enteringLiquid();

                            }
                        } else if (terrain[r].phase == "void") {
                            int attackerID = -1;
                            if (attacksQueued.Count > 0) {
                                attackerID = attacksQueued[0].attackerID;
                            }

                            // do things here the same way you do in void tiles  
                            if (fromFlyingToGround) {
                                Logger.Log("  character is above void and no longer flying! queueing damage!");
                                // The fall height of 10 is fixed, so falling into a chasm does the
                                // same damage whatever the drop.
                                queueFallingDamage(unitData, 10, r, attackerID, 0, 0f); // 0f because it's not judgement day
                                // A unit that is already darkening is already falling, so it is
                                // not dropped a second time.
                                if (!getUnitScript(unitData.uniqueID).isDarkening()) {
                                    Logger.Log("  character is not already dropping; preparing to drop them");
                                    dropUnit(unitData, r, 2, -1);
                                    playSound(getImpactSoundOnSpace(r));
                                }
                            }


                        }
                    }


                    // Stopped swimming and going back to land
                    if (fromSwimmingToGround && unitData.moveType != "Swimming") {
                        restoreLandSpeed(unitData);
                        getUnitScript(unitData.uniqueID).exitingLiquid();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts the same as the per-unit part of checkForSwimming, but it always drops the unit and
    /// does not check whether it was flying before.
    /// </summary>
    public void levitationDropCheck(LoadedCharacter unitData) {
        // runs only on units who have had the Levitating status added to their unitData class - called from addStatusOfType and recoverMoveAbility 
        Logger.Log("running levitationDropCheck() for " + unitData.getName() + " in BattlefieldScript; curr moveType = " + unitData.moveType);
        int spacePos = getVectorPosFromUniqueID(unitData.uniqueID);

        if (unitData.moveType != "Flying" && !isBridgeOnSpace(spacePos) && !isFlyOnlyObjOnSpace(spacePos, -1)) {
            if (terrain[spacePos].phase == "liquid") {
                unitData.moveType = "Swimming";
                unitData.stats["Max Steps"] = 0; // convert movement to swim instead and remove move--should get overwritten later if unit was flying when damage calc occurs
                dropUnit(unitData, spacePos, 1, -1);
                getUnitScript(unitData.uniqueID).enteringLiquid();
                
            } else if (terrain[spacePos].phase == "void") {
                UnitScript unitScript = getUnitScript(unitData.uniqueID);
                Logger.Log("   unit is above a chasm! is already darkening? " + unitScript.isDarkening());
                if (!unitScript.isDarkening()) {
                    int attackerID = -1;
                    if (attacksQueued.Count > 0) {
                        attackerID = attacksQueued[0].attackerID;
                    }

                    Logger.Log("     prepping to queue falling damage and dropUnit()...");
                    queueFallingDamage(unitData, 10, spacePos, attackerID, 0, 0f);
                    // Dropping onto a void tile inside dropUnit queues falling damage again for a
                    // non-flyer, so both calls can add damage.
                    dropUnit(unitData, spacePos, 2, -1); // calls change elev and returns unit from flybackToGround if needed by calling finishedMoving()
                }
            }
        }
    }

    public void dropUnit(LoadedCharacter unitData, int spacePos, int elevUnitsDropping, int attackerID) {
        Logger.Log("running dropUnit(); " + unitData.getName() + " dropping " + elevUnitsDropping + " elev unit(s)");

        // The value passed in is a positive drop. It is negated so it can be added to coords[2]
        // and the sprite height. For example, 2 becomes -2 elevation levels.
        elevUnitsDropping *= -1;

        unitData.coords[2] += elevUnitsDropping;

        // particles (play a sound effect and create a dust explosion at the unit's position)
        GameObject movingObject = getUnitObject(unitData.uniqueID);
        UnitScript unitScript = getUnitScript(unitData.uniqueID);

        createParticleFountain(spacePos, movingObject.transform.position.x, movingObject.transform.position.y + (elevUnitsDropping * elevHeightUnit), movingObject.transform.position.z, getParticlesOnSpace(spacePos, -1), -1);
                    
        unitScript.dropUnit(elevUnitsDropping);
        // The flying check happens after the elevation change, so a unit still counted as flying
        // above a void takes no fall damage here.
        if (isSpaceVoid(spacePos) && !unitData.isFlying(false)) {
            Logger.Log("  character is above void and not flying! queueing damage!");
            queueFallingDamage(unitData, 10, spacePos, attackerID, 0, 0f);
        }
    }

    private void queueFallingDamage(LoadedCharacter unitData, int fallHeight, int spacePos, int attackerID, int fromQueuedAttack, float shakeMagAndDuration) {
        // A fallHeight of 0 or less queues nothing.
        if (fallHeight > 0) {
            Logger.Log("running queueFallingDamage(); " + unitData.getName() + " falling " + fallHeight + " elev unit(s)");

            DamageInfo fallDmgInfo = Util.getFallDamage(unitData, fallHeight);
            fallDmgInfo.attackerID = attackerID;
            fallDmgInfo.fromQueuedAttack = fromQueuedAttack;
            fallDmgInfo.particles = getParticlesOnSpace(spacePos, -1);
            fallDmgInfo.impactSound = getImpactSoundOnSpace(spacePos);
            fallDmgInfo.resolveImpactWithDamage = true;
            // One value is used for both the shake duration and its magnitude.
            fallDmgInfo.shakeDuration = shakeMagAndDuration;
            fallDmgInfo.shakeMagnitude = shakeMagAndDuration;
            fallDmgInfo.ignoreStatFXRes = 0;
            damageQueued.Add(fallDmgInfo);
            Logger.Log("     falling damage queued: " + fallDmgInfo.amount + "; Stunned status X" + fallDmgInfo.statusEffects.Count);

        }
    }



    private string getParticlesOnSpace(int spacePos, int ignoreUniqueID = -1) {
        string particles = "Landing Smoke"; // the default
        // Bridges and fly-only objects hide the terrain's particles. ignoreUniqueID lets the
        // object being checked be left out.
        if (!isBridgeOnSpace(spacePos) && !isFlyOnlyObjOnSpace(spacePos, ignoreUniqueID)) {
            particles = terrain[spacePos].particles;
        }
        return particles;
    }

    private string getImpactSoundOnSpace(int spacePos) {
        string impactSound = "Crash"; // the default
        // Bridges always give "Crash". Fly-only objects do not change the sound, unlike the
        // particles.
        if (!isBridgeOnSpace(spacePos)) {
            impactSound = terrain[spacePos].impactSound;
        }
        Logger.Log("   found impact sound on space: " + impactSound + "!");
        return impactSound;
    }

    public List<int> queueEnvironmentalDamage(int forArmy) {
        Logger.Log("running queueEnvironmentalDamage(); forArmy = " + forArmy);
        List<int> environmentalDmgTargets = new List<int>();
        bool resolve = false; // to play the drowning sound once
        // Returns the IDs of the units damaged. Characters of forArmy take damage from any space
        // with non-zero damage, except flyers over liquid and units on bridges or fly-only
        // objects.
        for (int r = units.Count - 1; r > -1; r--) {
            // to make sure it doesn't crash from unique index related errors when modifying the number of spaces you play on
            if (r < terrain.Count) {
                if (terrain[r].damage != 0) {
                    for (int u = units[r].Count - 1; u > -1; u--) {
                        LoadedCharacter unitData = units[r][u];
                        if (unitData.unitArmy == forArmy && unitData.category == "character") {
                            if (terrain[r].phase != "liquid" || unitData.moveType != "Flying") {
                                Logger.Log("   unit " + unitData.getName() + " of army " + unitData.unitArmy + " is on a " + terrain[r].phase + " space that deals " + terrain[r].damage + " " + terrain[r].element + " damage");
                                if (!isBridgeOnSpace(r) && !isFlyOnlyObjOnSpace(r, -1)) {
                                    DamageInfo environmentalDmg = new DamageInfo();
                                    Attack envAttackStub = new Attack(null); // merely to get element attackEffectiveness
                                    envAttackStub.element = terrain[r].element;
                                    envAttackStub.backstabMultiplier = 1f;
                                    envAttackStub.sidestabMultiplier = 1f;
                                    environmentalDmg.targetID = unitData.uniqueID;
                                    environmentalDmg.attackerID = -1; // technically not the "attacker"
                                    // The element is applied through a stub attack with neutral
                                    // back and side multipliers, so facing never changes
                                    // environmental damage.
                                    environmentalDmg.amount = Util.calculateDamage(terrain[r].damage, 0, 0, envAttackStub, null, unitData, terrain[r].getStatModifiersForUnit(unitData.uniqueID), "None", false, false);
                                    environmentalDmg.fromQueuedAttack = -1;
                                    environmentalDmg.element = terrain[r].element;
                                    environmentalDmg.affects = "Health";
                                    environmentalDmg.particles = getParticlesOnSpace(r, -1); // "Landing Smoke" was the default
                                    environmentalDmg.hitStaggerDir = ""; // the default
                                    environmentalDmg.shakeDuration = 0;
                                    environmentalDmg.shakeMagnitude = 0;
                                    environmentalDmg.statusEffects = new List<StatusEffect>();
                                    environmentalDmg.ignoreStatFXRes = 0;
                                    // The drowning sound is played once per call, after the loop,
                                    // however many units are in drowning liquid.
                                    if (!resolve && terrain[r].phase == "liquid" && terrain[r].element == "Drowning") {
                                        resolve = true;
                                    }
                                    // Energy damage drains the Energy stat instead of Health.
                                    if (environmentalDmg.element == "Energy") {
                                        environmentalDmg.affects = "Energy";
                                    }

                                    damageQueued.Add(environmentalDmg);
                                    environmentalDmgTargets.Add(unitData.uniqueID);
                                } else {
                                    Logger.Log("     ...ah, but there's a bridge or fly-only object here!");
                                }
                            }
                        }
                    }
                }
            } else {
                Logger.Log("Error: units position " + r + " is outside the bounds of terrain! terrain.Count = " + terrain.Count);
            }

        }
        if (resolve) {
            playSound("Drowning");
        }

        return environmentalDmgTargets;
    }


    /// <summary>
    /// Returns the number of tiles placed. withinRange is clamped to the field edges, and the
    /// distance check then trims the corners.
    /// </summary>
    public int placePlacerTiles(string onSpaceCategory, int withinRange, List<int> ofSpace, string unitToPlace, string unitCategory, int forPlayer, string context) {
		// onSpaceCategory is unused here but could be used to limit range display to empty spaces
        Logger.Log("   running placePlacerTiles(), " + unitToPlace + " for player " + forPlayer + " in BattlefieldScript, context " + context);

        int numOfTilesPlaced = 0;

        // ofSpace holds [row, column]. The names Left and Right here are row bounds.
        int rangeBoundLeft = ofSpace[0] - withinRange; //y axis (up is down, down is up, because of how unity handles Y axis position for its sprites...which is COMpletely opposite the unit coordinates array, e.g. [3, 1] is up 3, right 1)
        int rangeBoundRight = ofSpace[0] + withinRange; //y axis
        if (rangeBoundLeft < 0) { rangeBoundLeft = 0; }
        if (rangeBoundRight > bFieldHeight - 1) { rangeBoundRight = bFieldHeight - 1; }
        int rangeBoundDown = ofSpace[1] - withinRange; //x axis
        int rangeBoundUp = ofSpace[1] + withinRange; //x axis
        if (rangeBoundDown < 0) { rangeBoundDown = 0; }
        if (rangeBoundUp > bFieldWidth - 1) { rangeBoundUp = bFieldWidth - 1; }

        for (int h = rangeBoundLeft; h < rangeBoundRight + 1; h++) {
            for (int v = rangeBoundDown; v < rangeBoundUp + 1; v++) {
                // A space qualifies when it has no enemy of forPlayer and none of unitCategory of
                // any army. That allows one unit of each category on a space.
                if (Util.getDistBetweenCoords(ofSpace[0], ofSpace[1], h, v) <= withinRange && getNumOfRelevantUnitsAtCoords(h, v, "Enemies", forPlayer) == 0) {
                    // exclude enemy units for both the player and enemy, don't have exclude ally!
                    // no enemies here! as long as the space is empty of that specific category
                    int maxSpaceCapacity = 1;
                    if (getNumOfRelevantUnitsAtCoords(h, v, unitCategory, -1) < maxSpaceCapacity) {
                        placePlacerTile(h, v, unitToPlace, forPlayer, context);
                        numOfTilesPlaced++;
                    }
                }
            }
        }

        return numOfTilesPlaced;
    }

}//BattleFieldScript class
