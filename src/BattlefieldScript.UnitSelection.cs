using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public partial class BattlefieldScript : MonoBehaviour {

  public string getSelectionBehavior(LoadedCharacter unitData, bool treatAsShiftClick = false) {//determines the behaviors we'll engage in on this selection
    bool prepShiftClick = false;
    if (selectedUnit > -1) {//if this character selection will be based off of using a skill on another unit, then we're essentially clicking the unit manually with a skill
      if (treatAsShiftClick) {
        Logger.Log("   emulated a shift-click via the gamepad; prepping auto-attack");
        prepShiftClick = true;
      } else if (controllerScript.isShiftPressed() || clickedSkill.Length > 0) {
        Logger.Log("   is shift pressed? " + controllerScript.isShiftPressed().ToString() + ". clickedSkill = " + clickedSkill);
        prepShiftClick = true;
      }
    }
    string defaultBehavior = "Deselect";
    int unitSpacePos = getVectorPosFromUniqueID(unitData.uniqueID);
    bool isFogCovered = false;
    if (fogOfWarOn) {
      isFogCovered = terrain[unitSpacePos].fogCovered;
    }

    // Order matters: the first matching condition wins, so an attack tile on a unit's space takes
    // priority over give, talk, use, door, move and deploy tiles.
    if (areUnitsMoving()) { //if any unit is moving, none of these behaviors are allowed (no matter who's moving)
      defaultBehavior = "None";
    } else if (isFogCovered) {
      defaultBehavior = "None";
    } else if (isUnitOnAttackTileSpace(unitData.uniqueID)) {
      defaultBehavior = "Attack Space";
    } else if (isUnitOnGiveTileSpace(unitData.uniqueID) && unitData.category == "character") {
      defaultBehavior = "Give Item";
      // These activate calls run while the behavior is only being decided, so hovering or clicking
      // triggers them as a side effect.
      activateGiveTileFor(unitData.uniqueID);
    } else if (isUnitOnTalkTileSpace(unitData.uniqueID) && unitData.category == "character") {
      defaultBehavior = "Talk";
      activateTalkTileFor(unitData.uniqueID);
    } else if (isUnitOnUseTileSpace(unitData.uniqueID)) {
      defaultBehavior = "Use";
      activateUseTriggerFor(unitData.uniqueID);
    } else if (isUnitOnDoorTileSpace(unitData.uniqueID)) {
      defaultBehavior = "Door";
      activateOpenDoor(unitData.uniqueID);

    } else if (moveTileObjects.Count > 0 && unitData.category != "character") {//if some unit is selected, and we're clicking/hovering over its move tiles
      defaultBehavior = "Move To Space";
      // In exploration mode a unit that blocks movement becomes an interaction target instead of a
      // move destination; item sacks and units with move type "All" stay movable.
      if (explorationMode && unitData.moveType != "All" && !unitData.isItemSack) {//if in explorationMode, and this unit has a move type that reaches tiles outside the moveTileObjects list
        defaultBehavior = "Interact";
      }

    } else if (isUnitOnDeploymentTileSpace(unitData.uniqueID) && unitData.category != "character") {
      defaultBehavior = "Deploy";

    } else if (unitData.category == "character") {
      if (!inDeployment) {
        if (unitData.getEffectiveArmy() == currArmyNum) {
          defaultBehavior = "Take Turn";
        } else {
          defaultBehavior = "Show Move Limits";
        }
      } else {//if we're in deployment, always show move limits when clicking on a character
        defaultBehavior = "Show Move Limits";
      }
    } else if (unitData.coords != null) {
      //if we hover over a non-character unit that isn't anything we're interested in (like terrain), deal with possibly hovering over a character superceding it
      unitData = getTopTargetDataAtCoords(unitData.coords[0], unitData.coords[1]);
      if (unitData.category == "character") {
        if (unitData.getEffectiveArmy() == currArmyNum) {
          // The uniqueID is appended after a colon so selectNewUnit can parse out which character
          // to switch to.
          defaultBehavior = "Select Character:" + unitData.uniqueID.ToString();
        } else {
          defaultBehavior = "Show Move Limits:" + unitData.uniqueID.ToString();
        }
      } else if (prepShiftClick) {
        defaultBehavior = "Move To Space?";
      }
    }

    // The scoring only runs when a unit was already selected and shift, a clicked skill, or an
    // emulated gamepad shift-click asked for it; if no usable skill reaches the target, the
    // behavior chosen above is kept unchanged.
    if (prepShiftClick) {//assuming our default behavior allows it, we'll now check if our unit can attack the target this character is standing on with any skills (to determine whether it'll be a shift-attack or a movement)
      LoadedCharacter unitToMove = getUnitDataFromUniqueID(selectedUnit);
      if (unitToMove.category != "Not Found") {
        List<string> unitSkills = unitToMove.getSkills(false, false);
        bool canAttackTarget = false;
        selectedSkill = "";
        Dictionary<string, float> skillMoveValues = new Dictionary<string, float>();//include values so that, if this behavior is valid, we can move-and-attack intelligently

        if (unitSkills != null && unitSkills.Count > 0) {
          Logger.Log("   scoring skills for shift-click! previously clicked skill = " + clickedSkill);

          //loop through to determine if it'll be a move-and-attack instead
          for (int i = 0; i < unitSkills.Count; i++) {
            Attack theSkill = Util.getSkillData(unitSkills[i], -1);

            // An empty clickedSkill lets every skill compete; otherwise only the skill the player
            // picked is scored.
            if (clickedSkill == "" || theSkill.skillName == clickedSkill) {
              int skillCost = Util.getSkillCost(theSkill.skillName, unitToMove);
              int energy = unitToMove.getEnergy();
              // A skill is skipped when energy is short, it was already used, or its dependency
              // requirement is not met, so it never enters skillMoveValues.
              if (energy >= skillCost && !unitToMove.usedSkill(theSkill.skillName) && unitToMove.meetsDependencyReq(theSkill.skillName)) {
                intRng range = new intRng(0, 0);
                // The allowed distance is widened by the unit's steps on both ends, so a skill
                // with range 1 to 2 and 3 steps accepts targets from -2 to 5 away; the move tiles
                // actually reachable are checked later in selectNewUnit.
                range.Set(theSkill.minRange - unitToMove.getSteps(), theSkill.maxRange + unitToMove.getSteps());
                int distToTarget = Util.getDistBetweenCoords(unitToMove.coords[0], unitToMove.coords[1], unitData.coords[0], unitData.coords[1]);
                if (range.Contains(distToTarget)) {//if the distance between us and our target is within range of this skill
                  int skillDmg = Util.calculateDamage(Util.getBaseDmg(theSkill.skillName, unitToMove, new List<SpaceStatMod>()), 0, 0, theSkill, unitToMove, unitData, new List<SpaceStatMod>(), "None", false, true);

                  // Scores start at 1 and a kill sets them to 10, so a killing blow always
                  // outranks a non-lethal hit before the cost share is subtracted.
                  float moveValue = 1f;//movemvalue is used to determine the BEST attack to use
                  float costValue = 0;
                  //score the attack
                  if (defaultBehavior.Contains("Show Move Limits") || defaultBehavior.Contains("Move To Space")) {
                    if (theSkill.element != "Move" && theSkill.element != "Create" && theSkill.element != "Shield") {//NOTE: in the future, we might consider allowing AI usage of heals, if an ally is the target. Or moves, if the move will result in mutual adjacency of the character's current space and, I dunno, a key item on a switch or something
                      canAttackTarget = true;

                      // Zero energy leaves costValue at 0 instead of dividing by zero; with cost 3
                      // and energy 12 the penalty is 0.25.
                      if (energy > 0) {
                        costValue = (float)skillCost / (float)energy;
                      }

                      if (skillDmg > unitData.getHealth()) {//if it'll kill the target
                        moveValue = 10f;
                      } else {
                        float thrtValue = unitData.getHealthProportion();
                        // The health sum is divided by the Health stat, so the gain is the
                        // target's projected health share minus its current share.
                        float nextHP = (unitData.getHealth() + skillDmg) / unitData.stats["Health"];

                        moveValue += (nextHP - thrtValue);
                      }
                      // Add throws if the same skill name appears twice in unitSkills, since it
                      // would be scored twice under one key.
                      skillMoveValues.Add(theSkill.skillName, moveValue - costValue);
                    }
                  } else if (defaultBehavior.Contains("Take Turn")) {//this works against allies if they've got shields up within range
                    if (theSkill.element == "Shield") {
                      canAttackTarget = true;

                      if (energy > 0) {
                        costValue = (float)skillCost / (float)energy;
                      }

                      float thrtValue = unitData.getHealthProportion();
                      float nextHP = (unitData.getHealth() + skillDmg) / unitData.stats["Health"];
                      moveValue += (nextHP - thrtValue);
                      skillMoveValues.Add(theSkill.skillName, moveValue - costValue);
                    }
                  }
                }
              }
            }
          }
        }
        if (canAttackTarget) {//if a skill was found that will determine the point that we're about to click, set things up in attack-shift-click mode for a move and attack
          // Starting from 0 means a skill whose score is 0 or below is never picked; if every
          // score is that low selectedSkill stays empty, and selectNewUnit ignores "Move and
          // Attack" when selectedSkill is empty.
          float bestMoveVal = 0;
          foreach (KeyValuePair<string, float> entry in skillMoveValues) {
            //store the one with the highest value
            Logger.Log("   skill: " + entry.Key + "   score: " + entry.Value.ToString());
            if (entry.Value > bestMoveVal) {
              selectedSkill = entry.Key;
              bestMoveVal = entry.Value;
            }
          }
          // This overrides whichever behavior was chosen above once any skill qualified, even if
          // none scored above 0.
          defaultBehavior = "Move and Attack";
        }
      }
    }
    return defaultBehavior;
  }

  /// <summary>
  /// A character on the space is selected first; only when none is there, and neither the AI nor
  /// movement is active, does the click fall through to tile handling or drag panning.
  /// </summary>
  public void spaceClicked(int spacePos) {//called when a space on the battleifeld is clicked on
    bool didClickOnSomething = false;
    LoadedCharacter unitData = getTopTargetDataOnSpace(spacePos);
    if (unitData != null && unitData.category == "character") {//automatically select character units when they're clicked
      selectNewUnit(unitData.uniqueID, false, false);
      didClickOnSomething = true;
    }
    if (!didClickOnSomething && !isComputerBrainActive() && !areUnitsMoving()) {//if we're not clicking on anything else, see if we're clicking on a tile that will start drag panning
      List<int> coords = getCoordsFromVectorPos(spacePos);
      if (!clickTileAtCoords(coords[0], coords[1])) {
        controllerScript.startDragPanning();
      }
    }
  }

  public void spaceDragging() {
    controllerScript.startDragPanning();
  }

  public void spaceReleased() {
    controllerScript.stopDragPanning();
  }

  public void selectNewUnitAI(int newUnitUniqueID) {//called as part of selectNewUnit when an AI script selects a unit
    if (newUnitUniqueID != selectedUnit) {
      deselectUnit();
      // selectedUnit is set only after deselectUnit, which would otherwise clear the new value.
      selectedUnit = newUnitUniqueID; //NOTE: If this changes, make sure you change it as needed in the new version of selectNewUnit as well 
      LoadedCharacter unitData = getUnitDataFromUniqueID(newUnitUniqueID);
      int unitSpacePos = getVectorPosFromUniqueID(newUnitUniqueID);
      controllerScript.configureActionsMenu(unitData, terrain[unitSpacePos]);
      controllerScript.showPortrait(unitData.portrait, unitData.defaultFacialExpression, controllerScript.getUnitColor(unitData));
    }
  }

  public void returnMoveTiles() {//called in scripted combat when you select "back" on the action menu
    // Move tiles are only rebuilt outside combat and when no attack tiles are showing, so backing
    // out of targeting does not overlap tile sets.
    if (!inCombat && attackTileObjects.Count == 0) {
      clearMoveTiles();
      placeMoveSpaces("Take Turn", selectedUnit);
      // If the selector already rests on one of the new move tiles, its path display is refreshed
      // straight away.
      int tileOn = moveTileAt(selectorCoords[0], selectorCoords[1]);
      if (tileOn > -1) {
        moveTileObjects[tileOn].GetComponent<TileMoverScript>().moveTileDisplay();
      }
    }
  }

  private void resetTimeOutTimer() {
    if (controllerScript != null) {
      controllerScript.resetTimeOutTimer();
    }
  }

  /// <summary>
  /// Returns true only when a unit became selected; attacks, moves, deploys and dummy move ranges
  /// return false even though they act.
  /// </summary>
  public bool selectNewUnit(int newUnitUniqueID, bool selectingViaScriptAction = false, bool suppressPopups = false,
                            bool suppressDragPanInitiation = false, bool treatAsShiftClick = false) {
    bool selectedSomething = false;
    bool tempMove = false;
    selectSkillAfterMove = "";
    displayReticleOnSpace = -1;

    Logger.Log("running selectNewUnit() in BattlefieldScript; selecting character " + newUnitUniqueID.ToString() + "; gamePaused = " + gamePaused.ToString() + "; isComputerBrainActive() = " + isComputerBrainActive().ToString());
    resetTimeOutTimer();
    // Script actions may select while the game is paused; player input may not.
    if (!controllerScript.isFadingOut() && !controllerScript.isCharScreenOpen() && !controllerScript.isLevelUpScreenOpen() && (!gamePaused || selectingViaScriptAction)) {
      if (!isComputerBrainActive()) {
        LoadedCharacter unitToSelect = getUnitDataFromUniqueID(newUnitUniqueID);
        // Clicking a non-character unit with coordinates redirects the selection to the top unit
        // on that space, so a character standing on terrain wins.
        if (unitToSelect.coords != null) {//if we're selecting a non-character unit, try to select a character unit instead if there is one
          unitToSelect = getTopTargetDataAtCoords(unitToSelect.coords[0], unitToSelect.coords[1]);
        }
        string selectionBehavior = getSelectionBehavior(unitToSelect, treatAsShiftClick);
        if (selectionBehavior != "None") {
          int originalSelectedUnit = selectedUnit;
          newUnitUniqueID = unitToSelect.uniqueID;
          Logger.Log("   selection behavior = " + selectionBehavior + "; last selectedUnit = " + originalSelectedUnit.ToString());

          if (selectionBehavior.Contains("Select Character:")) {//selecting a character
            int newCharSelected;//parse out the uniqueID of the new character
            int.TryParse(selectionBehavior.Replace("Select Character:", ""), out newCharSelected);
            // TryParse leaves 0 on failure, so a malformed suffix would select uniqueID 0 rather
            // than being rejected by this check.
            if (newCharSelected > -1) {
              newUnitUniqueID = newCharSelected;
              selectionBehavior = "Take Turn";
            }
          } else if (!explorationMode && selectionBehavior.Contains("Show Move Limits:")) {
            int newCharSelected;//parse out the uniqueID of the new character
            int.TryParse(selectionBehavior.Replace("Show Move Limits:", ""), out newCharSelected);
            if (newCharSelected > -1) {
              newUnitUniqueID = newCharSelected;
              selectionBehavior = "Show Move Limits";
            }
          }

          if (selectionBehavior == "Take Turn") {
            if (!unitToSelect.turnEnded) {
              bool checkForCanMovePoint = checkForMovement(unitToSelect);
              Logger.Log("   canMove = " + checkForCanMovePoint.ToString());
              if (checkForCanMovePoint) {//try to show tiles for moving as this character
                Logger.Log("   prior selectedUnit = " + selectedUnit.ToString() + "; moveTileObjects.Count = " + moveTileObjects.Count.ToString());
                // Reselecting the same unit while its move tiles are shown falls through to the
                // else branch instead of rebuilding them.
                if (selectedUnit != newUnitUniqueID || moveTileObjects.Count == 0) {
                  //fade the map overlay (which shows map for reticle) if it's active
                  if (attackTileObjects.Count > 0 || giveTileObjects.Count > 0) {
                    controllerScript.fadeTextOverlay();
                  }
                  deselectUnit();
                  selectedUnit = newUnitUniqueID; //NOTE: If this changes, make sure you change it as needed in the new version of selectNewUnit test as well 
                  // Move spaces must be placed before showSelectionAnim runs at the end, since
                  // placing them may delete spaces.
                  placeMoveSpaces(selectionBehavior, newUnitUniqueID); // placing of move spaces must happen prior to calling showSelectionAnim() (because spaces may get deleted)
                  playSound("woodKnock");
                  int unitSpacePos = getVectorPosFromUniqueID(newUnitUniqueID);
                  controllerScript.configureActionsMenu(unitToSelect, terrain[unitSpacePos]);
                  controllerScript.showPortrait(unitToSelect.portrait, unitToSelect.defaultFacialExpression, controllerScript.getUnitColor(unitToSelect)); // we can update portrait here because there are no instances when selectedUnit == newUnitUniqueID and move tiles aren't already present
                  controllerScript.reddenRotateButton(false);
                  if (Util.usingGamepad) {
                    controllerScript.clearTooltips();
                  }
                  selectedSomething = true;
                } else if (!explorationMode) {//if we click on the same guy again
                  clearMoveTiles();//don't show move tiles if we didn't change units
                }//as for combat mode, if we click on the same guy we get here and leave them selected but displaying no tiles--helpful for reference for point of view, say
              } else if (!findStatus(unitToSelect, "Frozen")) {//can't move, not frozen, just bring up char screen
                if (!findStatus(unitToSelect, "Stunned")) {
                  deselectUnit();
                  selectedUnit = newUnitUniqueID;
                  playSound("woodKnock");
                  int unitSpacePos = getVectorPosFromUniqueID(newUnitUniqueID);
                  controllerScript.configureActionsMenu(unitToSelect, terrain[unitSpacePos]);
                  controllerScript.showPortrait(unitToSelect.portrait, unitToSelect.defaultFacialExpression, controllerScript.getUnitColor(unitToSelect));
                  controllerScript.reddenRotateButton(false);
                  selectedSomething = true;
                } else if (!suppressPopups) {
                  announceStatus(newUnitUniqueID, "Stunned");
                }
              } else if (!suppressPopups) {
                announceStatus(newUnitUniqueID, "Frozen");
              }
              if (selectedSomething) {
                //show a red-highlighted grab button if no item is on this unit's space; also prevent using the grab button via controller
                Logger.Log("   item sack on unit " + selectedUnit.ToString() + "'s space? unique ID: " + itemSackID(getVectorPosFromUniqueID(selectedUnit)).ToString());
                // The grab button is reddened when no item sack shares the selected unit's space.
                if (isItemSackOnSpace(getVectorPosFromUniqueID(selectedUnit))) {
                  controllerScript.reddenGrabButton(false);
                } else {
                  controllerScript.reddenGrabButton(true);
                }
              }
              if (controllerScript.checkForDialogue("OnCharSelected", unitToSelect, null, unitToSelect.coords, true)) {
                controllerScript.checkDialogueQueue();
              }

            } else if (!suppressPopups) {
              announceStatus(newUnitUniqueID, "Turn is over");
            }
          } else if (selectionBehavior == "Show Move Limits" || selectionBehavior == "Interact") {// go to this block if we are selecting to see the move limits of a unit
            if (!explorationMode) {
              Logger.Log("   " + unitToSelect.getName() + " script ID = " + unitToSelect.scriptID.ToString());
              if (checkForMovement(unitToSelect)) {//see if we're able to show speed-based move limits for the unit
                // Clicking the same unit again toggles its dummy move range off.
                if (showingUnitMove != newUnitUniqueID) {
                  clearDummyMoveTiles();
                  showingUnitMove = newUnitUniqueID;
                  placeMoveSpaces(selectionBehavior, unitToSelect.uniqueID); // placing of move spaces must happen prior to calling showSelectionAnim() (because spaces may get deleted)
                  playSound("woodKnock");
                  tempMove = true;
                } else {
                  clearDummyMoveTiles();//clear move tiles, we clicked on the same guy doofus
                }
              }
            } else if (selectedUnit > -1) {
              LoadedCharacter selectedUnitData = getUnitDataFromUniqueID(selectedUnit);
              if (getDistanceBetweenUnits(selectedUnitData, unitToSelect) > 1) {//if we're not already next to the unit, try to move there for convo or interact
                // The first call only checks reachability; the final call below performs the move
                // once the after-move interaction is recorded.
                if (checkForMovement(selectedUnitData) && moveNextToOccupiedSpace(selectedUnitData, unitToSelect, false, true)) {//if we can move toward the target, wait until we're next to them to talk/interact
                  playSound("menuClick");
                  if (controllerScript.areTalkPartners(selectedUnitData, unitToSelect)) {//check for talk partners
                    talkToAfterMove = unitToSelect.uniqueID;
                    Logger.Log("clicked on a talk partner in exploration mode! talkToAfterMove = " + talkToAfterMove.ToString());
                  } else {
                    // Only one of talkToAfterMove, useAfterMove and doorAfterMove stays set, so
                    // arriving triggers a single interaction.
                    talkToAfterMove = -1;//only one of talkAfterMove/useAfterMove/doorAfterMove can be set at a time
                    if (unitToSelect.hasTriggerOfType("Use") || unitToSelect.hasTriggerOfType("Use Once")) {//check for use triggers
                      useAfterMove = unitToSelect.uniqueID;
                      Logger.Log("clicked on object with Use trigger in exploration mode! useAfterMove = " + useAfterMove.ToString());
                    } else {
                      useAfterMove = -1;
                      if (unitToSelect.isADoor() && unitToSelect.moveType != "Open") {//close doors don't have a Use trigger, but are considered a door, but due to being able to unlock/open them, they can conceivably be "passed through". if we intend to unlock the door, we'll need to set this up for when we get there, just like talk settings and Use
                        doorAfterMove = unitToSelect.uniqueID;
                        Logger.Log("clicked on a non-open door in exploration mode! doorAfterMove = " + doorAfterMove.ToString());
                      } else {//if we clicked somewhere else, cancel the interactions
                        doorAfterMove = -1;
                      }
                    }
                  }
                  moveNextToOccupiedSpace(selectedUnitData, unitToSelect, false, false);//move next to target
                }
              } else if (Mathf.Abs(selectedUnitData.coords[2] - unitToSelect.coords[2]) < 2) {//if we're already there, initiate the conversation or interaction
                if (controllerScript.areTalkPartners(selectedUnitData, unitToSelect)) {
                  controllerScript.checkForDialogue("OnTalk", selectedUnitData, unitToSelect, selectedUnitData.coords, true);
                  controllerScript.checkDialogueQueue();
                } else if (unitToSelect.hasTriggerOfType("Use") || unitToSelect.hasTriggerOfType("Use Once")) {
                  useTrigger(unitToSelect.getTriggeredScripts(new List<string> { "Use", "Use Once" }), controllerScript.formatDialogueInfo(null, selectedUnitData, unitToSelect));
                } else if (unitToSelect.isADoor()) {
                  openDoor(selectedUnitData, unitToSelect, "", false);
                }
              }
            }
          } else if (selectionBehavior == "Move and Attack" && selectedSkill.Length > 0) {
            LoadedCharacter selectedUnitData = getUnitDataFromUniqueID(selectedUnit);
            Attack skillToUse = Util.getSkillData(selectedSkill, -1);
            int numTiles = moveTileObjects.Count;
            // Existing move tiles are cleared and replaced with only the spaces from which the
            // chosen skill's rotated reticle covers the target.
            clearMoveTiles();
            int steps = selectedUnitData.getSteps();
            List<SpaceRow> paths = MoveMap.findMoveableSpots(bFieldWidth, bFieldHeight, steps, selectedUnitData.moveType, selectedUnitData.coords[0], selectedUnitData.coords[1], selectedUnitData.category, selectedUnitData.unitArmy, units, terrain, false, controllerScript.getArmyInfo(selectedUnitData.unitArmy), false);
            int targetPos = getVectorPosFromUniqueID(unitToSelect.uniqueID);
            Logger.Log("   target unit is on spacePos " + targetPos.ToString());
            for (int i = 0; i < paths.Count; i++) {
              for (int j = 0; j < paths[i].col.Count; j++) {
                int spaceValue = paths[i].col[j].spaceVal;
                if (spaceValue > -1) {
                  // Attack tiles are computed as if standing on each reachable space, with the
                  // facing taken from that space toward each attackable tile.
                  List<SpaceAtkRow> atkTiles = AttackMap.findAttackableSpots(controllerScript, bFieldWidth, bFieldHeight, skillToUse.minRange, skillToUse.maxRange, i, j, selectedUnitData.moveType, skillToUse, selectedUnitData.unitArmy, units, terrain);
                  List<List<string>> unpackedReticle = Util.unpackReticlePattern(skillToUse.reticlePattern);
                  for (int k = 0; k < atkTiles.Count; k++) {
                    for (int l = 0; l < atkTiles[k].col.Count; l++) {
                      if (atkTiles[k].col[l].spaceVal > -1) {//if there is a tile to attack here
                        List<List<string>> rotatedPattern = Util.rotatePattern(unpackedReticle, Util.getFacingDirectionFromCoords(i, j, k, l, false));
                        if (Util.isIntInList(getReticlePositions(k, l, rotatedPattern.Count, rotatedPattern), targetPos)) {//if we could attack the target from here
                          MoveData moveData = new MoveData(selectedUnitData, selectedUnitData.coords, paths, steps, i, j, spaceValue);
                          Logger.Log("   " + selectedUnitData.getName() + " can hit " + unitToSelect.getName() + " with " + skillToUse.skillName + " from " + i.ToString() + "," + j.ToString() + " by attacking " + k.ToString() + "," + l.ToString());
                          List<List<int>> alliedTraps = getAlliedTrapCoords(selectedUnitData.unitArmy);
                          placeMoveTile(moveData, "TileMover", k, l, false, alliedTraps);
                        }
                      }
                    }
                  }
                }
              }
            }

            if (moveTileObjects.Count > 0) {
              // When several spaces work, one is picked at random rather than the closest.
              int randTile = Util.getRandomInt(0, moveTileObjects.Count);
              TileMoverScript tile = moveTileObjects[randTile].GetComponent<TileMoverScript>();
              displayReticleOnSpace = getVectorPosFromCoords(tile.assocCoordY, tile.assocCoordX);
              
              // A step value of 0 means the unit is already on a valid spot, so it just turns
              // toward the target and uses the skill without moving.
              if (tile.stepVal > 0) {
                selectSkillAfterMove = skillToUse.skillName;
                // selectSkillAfterMove is set first so the skill is used once the temporary move
                // ends.
                tile.moveTileClicked(false, true, false); //temp move to this place to attack from
              } else {
                string newFacing = Util.getFacingDirectionFromCoords(selectedUnitData.coords[0], selectedUnitData.coords[1], unitToSelect.coords[0], unitToSelect.coords[1], false);
                faceUnitByID(selectedUnitData.uniqueID, newFacing);
                skillButtonClicked(skillToUse.skillName); //use the skill to attack the target
              }
            } else if (numTiles > 0) {
              placeMoveSpaces("Take Turn", selectedUnitData.uniqueID); // placing of move spaces must happen prior to calling showSelectionAnim() (because spaces may get deleted)
            }

          } else if (selectionBehavior == "Move To Space") {
            Logger.Log("   " + unitToSelect.getName() + " script ID = " + unitToSelect.scriptID.ToString());
            selectUnitSpace(newUnitUniqueID);
          } else if (selectionBehavior == "Attack Space") { // go to this block if we are selecting to attack a space
            attackUnitSpace(newUnitUniqueID);
          } else if (selectionBehavior == "Deploy") {
            int tileIndex = deploymentTileAt(unitToSelect.coords[0], unitToSelect.coords[1]);
            deploymentTileClicked(tileIndex);
          }
        }
        // A click that selected nothing and showed no dummy range starts drag panning unless
        // suppressed or units are moving.
        if (!suppressDragPanInitiation && !selectedSomething && !tempMove && !areUnitsMoving()) {
          controllerScript.startDragPanning();
        }
      } else if (selectingViaScriptAction) {
        selectNewUnitAI(newUnitUniqueID);
      } else {
        Logger.Log("  no can do; isComputerBrainActive() is true, and selectingViaScriptAction is false");
        playSound("menuError");
      }
    }

    if (selectedSomething) {
      Logger.Log("   successfully selected unit " + selectedUnit.ToString() + "!");
      getUnitScript(selectedUnit).showSelectionAnim();
    } else if (!isComputerBrainActive() && gamePaused && inCombat) {
      Logger.Log("   !!! unable to select unit " + selectedUnit.ToString() + "--game is paused and in combat!");
    }

    return selectedSomething;
  }

  public void clickedUnit(int uniqueID) {
    positionSelector(getVectorPosFromUniqueID(uniqueID));
    controllerScript.startDragPanning();
  }

  public void releasedClickFromUnit() {
    controllerScript.stopDragPanning();
  }

  public bool moveNextToOccupiedSpace(LoadedCharacter unitData, LoadedCharacter targetData, bool forcedMovement, bool justChecking=false) {//tries to move a unit next to an occupied spaces, returns false if not possible
    Logger.Log("   running moveNextToOccupiedSpace(); checking to move " + unitData.getName() + " from " + unitData.coords[0].ToString() + "," + unitData.coords[1].ToString() + " next to " + targetData.getName() + " at " + targetData.coords[0].ToString() + "," + targetData.coords[1].ToString() + "!");
    bool movedUnit = false;

    string assocFacing = Util.getFacingDirectionFromCoords(unitData.coords[0], unitData.coords[1], targetData.coords[0], targetData.coords[1], false);
    List<List<int>> checkedSpaceCoords = new List<List<int>>();
    // Neighbour spaces are tried nearest side first, based on the direction from the mover to the
    // target, then the two flanks, then the far side.
    if (assocFacing == "Right") {
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0], targetData.coords[1] - 1 });
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0] - 1, targetData.coords[1] });
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0] + 1, targetData.coords[1] });
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0], targetData.coords[1] + 1 });
    } else if (assocFacing == "Left") {
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0], targetData.coords[1] + 1 });
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0] - 1, targetData.coords[1] });
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0] + 1, targetData.coords[1] });
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0], targetData.coords[1] - 1 });
    } else if (assocFacing == "Down") {
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0] - 1, targetData.coords[1] });
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0], targetData.coords[1] - 1 });
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0], targetData.coords[1] + 1 });
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0] + 1, targetData.coords[1] });
    } else { //up
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0] + 1, targetData.coords[1] });
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0], targetData.coords[1] - 1 });
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0], targetData.coords[1] + 1 });
      checkedSpaceCoords.Add(new List<int> { targetData.coords[0] - 1, targetData.coords[1] });
    }

    for (int i=0;i<checkedSpaceCoords.Count; i++) {
      // Only spaces already holding a move tile count, so move tiles must be placed before calling
      // this.
      int movePos = moveTileAt(checkedSpaceCoords[i][0], checkedSpaceCoords[i][1]);
      if (movePos > -1) {
        if (!justChecking) {
          moveTileObjects[movePos].GetComponent<TileMoverScript>().moveTileClicked(forcedMovement, true, false);
        }
        movedUnit = true;
        Logger.Log("   successful move detected! " + unitData.getName() + " moving to " + checkedSpaceCoords[i][0].ToString() + "," + checkedSpaceCoords[i][1].ToString());
        // The first reachable neighbour wins; with justChecking set the unit is not moved but true
        // is still returned.
        break;
      }
    }

    return movedUnit;
  }

  private bool selectUnitSpace(int uniqueID) {
    bool selectedUnit = false;
    int spaceID = getVectorPosFromUniqueID(uniqueID);
    if (spaceID > -1) {
      List<int> coords = getCoordsFromVectorPos(spaceID);
      int tileOn = moveTileAt(coords[0], coords[1]);
      if (tileOn > -1) {
        playSound("menuClick");
        moveTileObjects[tileOn].GetComponent<TileMoverScript>().moveTileClicked(false, true, false);
        selectedUnit = true;
      }
    }
    return selectedUnit;
  }

  public void changeCursor(string toCursor) {
    controllerScript.changeCursor(toCursor);
  }

  public void mouseOffUnit() {
    // While shift is held the cursor keeps its attack look after leaving a unit.
    if (!controllerScript.isShiftPressed()) {
      controllerScript.changeCursor("Default");
    }
  }

  public void mouseOverUnit(int whichUnitUniqueID, LoadedCharacter suppliedUnitData = null) {
    // Hover feedback is skipped when the pointer is over UI, so tiles under menus do not react.
    if (!cameraLocked && !gamePaused && !inCombat && !EventSystem.current.IsPointerOverGameObject()) {
      int unitSpacePos = getVectorPosFromUniqueID(whichUnitUniqueID);
      bool isFogCovered = false;
      if (fogOfWarOn) {
        isFogCovered = terrain[unitSpacePos].fogCovered;
      }
      if (!isFogCovered) {
        overTile(unitSpacePos);
        if (isUnitOnAttackTileSpace(whichUnitUniqueID)) {
          int tileIndex = getAttackTileOnUnitSpace(whichUnitUniqueID);
          attackTileObjects[tileIndex].GetComponent<TileAttackScript>().reticleDisplay();
          changeCursor("Sword");
        } else if (isUnitOnGiveTileSpace(whichUnitUniqueID)) {
          int tileIndex = getGiveTileOnUnitSpace(whichUnitUniqueID);
          giveTileObjects[tileIndex].GetComponent<TileGiveScript>().reticleDisplay();
        } else if (isUnitOnTalkTileSpace(whichUnitUniqueID)) {
          int tileIndex = getTalkTileOnUnitSpace(whichUnitUniqueID);
          talkTileObjects[tileIndex].GetComponent<TileTalkScript>().reticleDisplay();
        } else if (isUnitOnDeploymentTileSpace(whichUnitUniqueID)) {
          int tileIndex = getDeploymentTileOnUnitSpace(whichUnitUniqueID);
          deploymentTileObjects[tileIndex].GetComponent<TileDeploymentScript>().tileDisplay();
        } else if (whichUnitUniqueID > -1) {
          List<int> unitCoords = getCoordsFromVectorPos(unitSpacePos);
          LoadedCharacter unitData = null;
          if (suppliedUnitData != null) {
            unitData = suppliedUnitData;
          } else {
            unitData = getTopTargetDataAtCoords(unitCoords[0], unitCoords[1]);
          }
          if (isUnitOnMoveTileSpace(whichUnitUniqueID)) {
            int tileIndex = getMoveTileOnUnitSpace(whichUnitUniqueID);
            moveTileObjects[tileIndex].GetComponent<TileMoverScript>().moveTileDisplay();
          } else if (whichUnitUniqueID != selectedUnit) {
            if (clickedSkill.Length > 0) {
              controllerScript.changeCursor("Sword");
            } else if (explorationMode && selectedUnit > -1) {
              LoadedCharacter selectedUnitData = getUnitDataFromUniqueID(selectedUnit);
              if (controllerScript.areTalkPartners(selectedUnitData, unitData)) {
                controllerScript.changeCursor("Talk");
              } else if (unitData.hasTriggerOfType("Use") || unitData.hasTriggerOfType("Use Once") || unitData.isADoor()) {
                controllerScript.changeCursor("Inspect");
              }
            }
          } else {
            clearMovePath();
          }
          
          // The tooltip follows the top unit on the space, which may differ from the hovered
          // uniqueID.
          if (unitData != null && shouldShowCharTooltip(unitData, unitSpacePos)) {
            whichUnitUniqueID = unitData.uniqueID;
            showCharTooltip(unitData, unitSpacePos);
          }
        }
      }
    }
  }

  public bool shouldShowCharTooltip(LoadedCharacter unitData, int spacePos) {
    bool allowed = true;

    // A spacePos of -1 means the caller did not know the space, so it is looked up from the unit.
    if (spacePos == -1) {
      spacePos = getVectorPosFromUniqueID(unitData.uniqueID);
    }
    // Bridges show no tooltip when their space is in the solid phase or covered by a move tile;
    // all other units always may.
    if (unitData.category == "bridge") {
      //always disallowed from showing tooltips when a bridge is solid
      if (terrain[spacePos].phase == "solid") {
        allowed = false;
      } else if (isUnitOnMoveTileSpace(unitData.uniqueID)) {
        allowed = false;
      }
    }

    return allowed;
  }

  public void showCharTooltip(LoadedCharacter unitData, int spacePos) {
    Transform unitTransform = getUnitTransform(unitData.uniqueID);
    if (spacePos == -1) {
      spacePos = getVectorPosFromUniqueID(unitData.uniqueID);
    }
    if (unitTransform != null && unitData.stats != null) {
      string tooltipText = Util.getUnitTooltipText(unitData, isCharacterHumanControlled(unitData.unitArmy));

      List<Item> itemsToShow = null;
      // An item sack's own inventory is already passed; other units also show the contents of a
      // sack sharing their space.
      if (!unitData.isItemSack) {
        int itemSackUniqueID = itemSackID(spacePos);
        if (itemSackUniqueID > -1) {
          itemsToShow = getUnitDataFromUniqueID(itemSackUniqueID).inventory;
        }
      }

      createCharTooltip(tooltipText, unitData.moveType, unitData.category, unitData.inventory, itemsToShow, unitTransform, spacePos, unitData.isItemSack);
      if (unitData.category == "character") {
        createHealthBar(unitData.stats["Health"], unitData.getHealth(), -1, unitData.uniqueID, unitTransform, false);
      }
    }
  }

  public void mouseOverItemBox(Item theItem, bool isEquipped, Vector2 itemBoxPosition) {
    controllerScript.createItemTooltip(theItem, itemBoxPosition, isEquipped);
  }

  public void rightClickUnit(int whichUnitUniqueID, string unitCategory) {
    if (!gamePaused) {
      int unitSpacePos = getVectorPosFromUniqueID(whichUnitUniqueID);
      bool isFogCovered = false;
      if (fogOfWarOn) {
        isFogCovered = terrain[unitSpacePos].fogCovered;
      }
      if (!isFogCovered) {
        // Right-clicking a unit that has any tile on its space cancels the current action instead
        // of opening a screen.
        if (isUnitOnAnyTileSpace(whichUnitUniqueID)) {
          cancelButton();
        } else {
          if (unitCategory == "character") {
            LoadedCharacter selectedUnitData = getUnitDataFromUniqueID(whichUnitUniqueID);
            createCharScreen(selectedUnitData);
          } else {
            List<int> unitCoords = getCoordsFromVectorPos(unitSpacePos);
            LoadedCharacter unitData = getTopTargetDataAtCoords(unitCoords[0], unitCoords[1]);
            if (unitData.category != "bridge") {
              createCharScreen(unitData);
            } else if (terrain[unitSpacePos].phase != "solid") {
              createCharScreen(unitData);
            } else {
              cancelButton();
            }
          }
        }
      }
    }
  }

  private void attackUnitSpace(int whichUnitUniqueID) {
    int spaceID = getVectorPosFromUniqueID(whichUnitUniqueID);
    if (spaceID > -1) {
      List<int> coords = getCoordsFromVectorPos(spaceID);
      int tileOn = attackTileAt(coords[0], coords[1]);
      if (tileOn > -1) {
        playSound("menuClick");
        attackTileObjects[tileOn].GetComponent<TileAttackScript>().attackTileClicked();
      }
    }
  }

}
