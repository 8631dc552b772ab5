/*
 * Places and removes the marker tiles drawn on the battlefield (move, dummy, hold and objective
 * tiles), answers elevation queries for grid spaces, and carries a unit's move from a clicked tile
 * through hold and pressure-trigger checks into moveUnit. Grid spaces are addressed either as (y,
 * x) coordinates or as a single position index into terrain and units, converted with
 * getVectorPosFromCoords and getCoordsFromVectorPos. Each kind of spawned tile is tracked in its
 * own list (moveTileObjects, dummyMoveTileObjects, holdTileObjects, objectiveTileObjects), so
 * later lookups and removals scan those lists. A move is prepared in a fixed order: it is cut
 * short at the first hold or trigger, then per-step elevation shifts and fog visibility are
 * computed, the highlight tiles are cleared, and moveUnit runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public partial class BattlefieldScript : MonoBehaviour
{
    /// <summary>
    /// Creates either a "TileDummy" or a "TileMover" tile over moveData's destination. Only the
    /// "TileMover" branch fills tileScript, so a dummy tile returns null. The tile takes the
    /// battlefield's rotation first, so the three Translate calls move it along the battlefield's
    /// own axes: for destX 3 the tile moves 3 * spaceSize + spaceOffset to the right.
    /// </summary>
    private TileMoverScript placeMoveTile(MoveData moveData, string tileType, int atkAtCoordY, int atkAtCoordX, bool dangerOnly, List<List<int>> alliedTrapCoords)
    {
        TileMoverScript tileScript = null;
        GameObject moveTileObj = Instantiate(Resources.Load(tileType), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        moveTileObj.transform.SetParent(transform);
        moveTileObj.transform.rotation = transform.rotation;
        float xPos = moveData.destX * spaceSize + spaceOffset;
        float zPos = moveData.destY * spaceSize + spaceOffset;
        // The small added heights keep each tile type at its own level above the surface: 0.002
        // for move tiles, 0.004 for dummy tiles, 0.005 for objective tiles and 0.007 for hold
        // tiles.
        float yPos = getElevAtCoords(moveData.destY, moveData.destX) * elevHeightUnit + 0.002f;
        int destPos = getVectorPosFromCoords(moveData.destY, moveData.destX);
        // A liquid or void space with no bridge is drawn half an elevation unit higher than its
        // stored elevation. The same adjustment appears in placeHoldTile and placeObjectiveTile.
        if (terrain[destPos].phase == "liquid" || terrain[destPos].phase == "void")
        {
            if (!isBridgeOnSpace(destPos))
            {
                yPos += 0.5f * elevHeightUnit;
            }
        }
        if (tileType == "TileDummy")
        {
            yPos += 0.002f;
            // The dummy tile's move layer is hidden when only danger is being shown.
            moveTileObj.GetComponent<TileDummyScript>().showMoveLayer(!dangerOnly);
            dummyMoveTileObjects.Add(moveTileObj);
        }
        moveTileObj.transform.Translate(Vector3.right * xPos);
        moveTileObj.transform.Translate(Vector3.up * yPos);
        moveTileObj.transform.Translate(Vector3.back * zPos);
        // Tips the tile 90 degrees about the world X axis so that it lies flat on the grid.
        moveTileObj.transform.Rotate(90, 0, 0, Space.World);
        if (tileType == "TileMover")
        {
            // Turns the tile opposite to rotatedTo: 90 becomes 270, -90 becomes 90, and ±180
            // becomes 180. At 0 no extra turn is applied.
            if (rotatedTo == 90)
            {
                moveTileObj.transform.Rotate(0, 0, 270, Space.World);
            }
            else if (rotatedTo == -90)
            {
                moveTileObj.transform.Rotate(0, 0, 90, Space.World);
            }
            else if (Mathf.Abs(rotatedTo) == 180)
            {
                moveTileObj.transform.Rotate(0, 0, 180, Space.World);
            }
            tileScript = moveTileObj.GetComponent<TileMoverScript>();
            // The tile receives this battlefield, the full move data, its own coordinates, the
            // step count needed to reach it and the allied trap coordinates. assocCoordY/X then
            // records the space for which the move was generated.
            tileScript.passData(this, moveData, moveData.destY, moveData.destX, moveData.stepsToReach, rotatedTo, alliedTrapCoords);
            tileScript.assocCoordY = atkAtCoordY;
            tileScript.assocCoordX = atkAtCoordX;
            // If the selector is already resting on this space and the pointer is not over a UI
            // element, the tile's display is shown at once instead of waiting for the selector to
            // move.
            if (destPos == lastSelectorPos && !EventSystem.current.IsPointerOverGameObject())
            {
                tileScript.moveTileDisplay();
            }
            moveTileObjects.Add(moveTileObj);
        }
        return tileScript;
    }

    /// <summary>
    /// Spawns a hold marker at (atCoordY, atCoordX) and records it in holdTileObjects so that
    /// removeHoldTile can find it by its coordinates. Unlike placeObjectiveTile, this method
    /// indexes terrain without a range check.
    /// </summary>
    public void placeHoldTile (int atCoordY, int atCoordX)
    {
        Logger.Log("   running placeHoldTile( " + atCoordY.ToString() + " , " + atCoordX.ToString() + " ) in BattlefieldScript");
        GameObject tileObj = Instantiate(Resources.Load("TileHold"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        tileObj.GetComponent<TileObjectiveScript>().passData(atCoordY, atCoordX);
        tileObj.transform.SetParent(transform);
        tileObj.transform.rotation = transform.rotation;
        float xPos = atCoordX * spaceSize + spaceOffset;
        float zPos = atCoordY * spaceSize + spaceOffset;
        float yPos = getElevAtCoords(atCoordY, atCoordX) * elevHeightUnit + 0.007f;
        int destPos = getVectorPosFromCoords(atCoordY, atCoordX);
        if (terrain[destPos].phase == "liquid" || terrain[destPos].phase == "void")
        {
            if (!isBridgeOnSpace(destPos))
            {
                yPos += 0.5f * elevHeightUnit;
            }
        }
        tileObj.transform.Translate(Vector3.right * xPos);
        tileObj.transform.Translate(Vector3.up * yPos);
        tileObj.transform.Translate(Vector3.back * zPos);
        tileObj.transform.Rotate(90, 0, 0, Space.World);
        holdTileObjects.Add(tileObj);
    }

    public void removeHoldTile(int atCoordY, int atCoordX)
    {
        Logger.Log("   running removeHoldTile( " + atCoordY.ToString() + " , " + atCoordX.ToString() + " ) in BattlefieldScript");
        // Walks the list backwards so RemoveAt does not shift entries that are still to be
        // checked. Every marker matching the coordinates is destroyed, including duplicates.
        for (int i = holdTileObjects.Count - 1; i >= 0; i--)
        {
            if (holdTileObjects[i].GetComponent<TileObjectiveScript>().checkCoords(atCoordY, atCoordX))
            {
                Destroy(holdTileObjects[i]);
                holdTileObjects.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Spawns an objective marker. The steps that index terrain, the positioning and the
    /// registration in objectiveTileObjects run only when the position lies inside terrain.
    /// </summary>
    public void placeObjectiveTile (int atCoordY, int atCoordX)
    {
        Logger.Log("   running placeObjectiveTile( " + atCoordY.ToString() + " , " + atCoordX.ToString() + " ) in BattlefieldScript");
        GameObject tileObj = Instantiate(Resources.Load("TileObjective"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        tileObj.GetComponent<TileObjectiveScript>().passData(atCoordY, atCoordX);
        tileObj.transform.SetParent(transform);
        tileObj.transform.rotation = transform.rotation;
        float xPos = atCoordX * spaceSize + spaceOffset;
        float zPos = atCoordY * spaceSize + spaceOffset;
        float yPos = getElevAtCoords(atCoordY, atCoordX) * elevHeightUnit + 0.005f;
        int destPos = getVectorPosFromCoords(atCoordY, atCoordX);
        if (destPos > -1 && destPos < terrain.Count)
        {
            if (terrain[destPos].phase == "liquid" || terrain[destPos].phase == "void")
            {
                if (!isBridgeOnSpace(destPos))
                {
                    yPos += 0.5f * elevHeightUnit;
                }
            }
            tileObj.transform.Translate(Vector3.right * xPos);
            tileObj.transform.Translate(Vector3.up * yPos);
            tileObj.transform.Translate(Vector3.back * zPos);
            tileObj.transform.Rotate(90, 0, 0, Space.World);
            objectiveTileObjects.Add(tileObj);
        }
    }

    public void removeObjectiveTile (int atCoordY, int atCoordX)
    {
        Logger.Log("   running removeObjectiveTile( " + atCoordY.ToString() + " , " + atCoordX.ToString() + " ) in BattlefieldScript");
        // Iterates backwards for the same reason as removeHoldTile, and removes every objective
        // marker at the coordinates.
        for (int i = objectiveTileObjects.Count - 1; i >= 0; i--)
        {
            if (objectiveTileObjects[i].GetComponent<TileObjectiveScript>().checkCoords(atCoordY, atCoordX))
            {
                Destroy(objectiveTileObjects[i]);
                objectiveTileObjects.RemoveAt(i);
            }
        }
    }

    public int getElevAtCoords(int yCoord, int xCoord, bool forFlyer = false)
    {
        return getElevOnSpace(getVectorPosFromCoords(yCoord, xCoord), forFlyer);
    }

    /// <summary>
    /// Gives the elevation of a space. A bridge's elevation takes priority over both the terrain's
    /// elevation and its flyerElev. Any position outside terrain is logged and returns -1.
    /// </summary>
    public int getElevOnSpace(int spacePos, bool forFlyer = false)
    {
        int elev = -1;
        if (spacePos > -1 && spacePos < terrain.Count)
        {
            int bridgeElev = getBridgeElevOnSpace(spacePos);
            // A bridge elevation of -1 means the space has no bridge, so the terrain value is
            // used: flyerElev for flyers, elevation for everyone else.
            if (bridgeElev == -1)
            {
                if (forFlyer)
                {
                    elev = terrain[spacePos].flyerElev;
                }
                else
                {
                    elev = terrain[spacePos].elevation;
                }
            }
            else
            {
                elev = bridgeElev;
            }
        }
        else
        {
            Logger.Log("Error: spacePos " + spacePos.ToString() + " is out of range! terrain.Count = " + terrain.Count.ToString());
        }
        return elev;
    }

    /// <summary>
    /// Gives the highest elevation among the bFieldWidth consecutive positions starting at column 0
    /// of rowNum. The result starts at 0, so a row made entirely of negative elevations reports 0,
    /// and an invalid row start also returns 0.
    /// </summary>
    public int getMaxElevInRow(int rowNum)
    {
        int firstSpace = getVectorPosFromCoords(rowNum, 0);
        int lastSpace = firstSpace + bFieldWidth;
        int bestElev = 0;
        if (firstSpace > -1)
        {
            for (int i = firstSpace; i < lastSpace; i++)
            {
                if (getElevOnSpace(i) > bestElev)
                {
                    bestElev = getElevOnSpace(i);
                }
            }
        }
        return bestElev;
    }

    /// <summary>
    /// Gives the absolute difference in ground elevation (flyer elevation is not used) between two
    /// coordinate pairs. An out-of-range space counts as -1 in the calculation.
    /// </summary>
    public int getElevDiff(int y1, int x1, int y2, int x2)
    {
        return Mathf.Abs(getElevAtCoords(y1, x1) - getElevAtCoords(y2, x2));
    }

    public int getElevDiffSpaces(int spacePos1, int spacePos2)
    {
        return Mathf.Abs(getElevOnSpace(spacePos1) - getElevOnSpace(spacePos2));
    }

    /// <summary>
    /// Keeps the sign of the difference: it is positive when the first space is higher. For
    /// elevations 3 and 1 the result is 2; with the spaces swapped it is -2.
    /// </summary>
    public int getNonAbsElevDiffSpaces(int spacePos1, int spacePos2)
    {
        return getElevOnSpace(spacePos1) - getElevOnSpace(spacePos2);
    }

    /// <summary>
    /// Gives the elevation change for one step from (fromY, fromX) to (toY, toX). Ground units that
    /// are not objects treat a space holding a fly-only object as one level higher. Example: from
    /// elevation 2 with such an object to plain elevation 2 gives 2 - 3 = -1.
    /// </summary>
    public int getElevShift(int fromY, int fromX, int toY, int toX, bool forFlyer = false, bool isObj = false)
    {
        int fromElev = getElevAtCoords(fromY, fromX, forFlyer);
        int toElev = getElevAtCoords(toY, toX, forFlyer);
        if (!forFlyer && !isObj)
        {
            if (isFlyOnlyObjAtCoords(fromY, fromX))
            {
                fromElev += 1;
            }
            if (isFlyOnlyObjAtCoords(toY, toX))
            {
                toElev += 1;
            }
        }
        return toElev - fromElev;
    }

    /// <summary>
    /// Reports whether a move tile is currently registered at the space at spacePos.
    /// </summary>
    private bool isMoveTileSpace(int spacePos)
    {
        List<int> coords = getCoordsFromVectorPos(spacePos);
        int tileNum = moveTileAt(coords[0], coords[1]);
        bool result = false;
        if (tileNum > -1)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Scans the move tiles from the newest to the oldest and returns the list index of the first
    /// one whose coordinates match, or -1 if none do.
    /// </summary>
    private int moveTileAt(int atY, int atX)
    {
        int tileNum = -1;
        for (int i = moveTileObjects.Count - 1; i >= 0; i--)
        {
            TileMoverScript tileScript = moveTileObjects[i].GetComponent<TileMoverScript>();
            if (tileScript.coordY == atY && tileScript.coordX == atX)
            {
                tileNum = i;
                break;
            }
        }
        return tileNum;
    }

    /// <summary>
    /// Clears the move tile under the given unit, if there is one. The early Count check skips the
    /// position lookups when no move tiles exist.
    /// </summary>
    public void clearTileBelowUnit(int uniqueID)
    {
        if (moveTileObjects.Count > 0)
        {
            List<int> coords = getCoordsFromVectorPos(getVectorPosFromUniqueID(uniqueID));
            int tileNum = moveTileAt(coords[0], coords[1]);
            if (tileNum > -1)
            {
                moveTileObjects[tileNum].GetComponent<TileMoverScript>().clearTile();
            }
        }
    }

    public void clearMovePath()
    {
        foreach(GameObject moveTileObj in moveTileObjects)
        {
            moveTileObj.GetComponent<TileMoverScript>().hideBulletPoint();
        }
    }

    /// <summary>
    /// Draws direction arrows along a path on the existing move tiles. Earlier arrows are cleared
    /// first. Entries are read from the last one down to index 1, so index 0 is never applied, and
    /// each move vector is added to a running position that starts at startCoords.
    /// </summary>
    public void showMovePath(List<string> movesSeq, List<int> startCoords)
    {
        if (!cameraLocked && !gamePaused)
        {
            int currentCoordY = startCoords[0];
            int currentCoordX = startCoords[1];
            clearMovePath();
            if (movesSeq.Count > 1)
            {
                for (int i = movesSeq.Count - 1; i > 0; i--)
                {
                    List<int> moveVector = Util.getValFromMove(movesSeq[i]);
                    currentCoordY += moveVector[0];
                    currentCoordX += moveVector[1];
                    int tileNum = moveTileAt(currentCoordY, currentCoordX);
                    if (tileNum > -1)
                    {
                        TileMoverScript tileScript = moveTileObjects[tileNum].GetComponent<TileMoverScript>();
                        string bullet = "•";
                        // The vertical component is checked before the horizontal one. A positive
                        // Y gives ⇩ and a negative Y gives ⇧, then positive or negative X gives ⇨
                        // or ⇦. A zero vector keeps the plain dot.
                        if (moveVector[0] > 0)
                        {
                            bullet = "⇩";
                        }
                        else if (moveVector[0] < 0)
                        {
                            bullet = "⇧";
                        }
                        else if (moveVector[1] > 0)
                        {
                            bullet = "⇨";
                        }
                        else if (moveVector[1] < 0)
                        {
                            bullet = "⇦";
                        }
                        tileScript.showBulletPoint(bullet);
                    }
                    else
                    {
                        Logger.Log("    ERROR: cannot display bullet point at " + currentCoordY.ToString() + " , " + currentCoordX.ToString());
                    }
                }
            }
        }
    }

    /// <summary>
    /// When fog of war is on, returns one flag per move: true when the space reached by that move
    /// is not fog covered. When fog of war is off it returns null, so callers must accept a null
    /// list.
    /// </summary>
    private List<bool> generateAppearList(List<int> startCoords, List<string> movesSeq)
    {
        if (fogOfWarOn)
        {
            Logger.Log("running generateAppearList() for " + movesSeq.Count.ToString() + " moves");
        }
        List<bool> appearList = new List<bool>();
        if (fogOfWarOn)
        {
            int currentY = startCoords[0];
            int currentX = startCoords[1];
            for (int i = 0; i < movesSeq.Count; i++)
            {
                List<int> moveVector = Util.getValFromMove(movesSeq[i]);
                int thisMoveY = currentY + moveVector[0];
                int thisMoveX = currentX + moveVector[1];
                bool fogCovered = getSpaceDataFromCoords(thisMoveY, thisMoveX).fogCovered;
                appearList.Add(!fogCovered);
                currentY = thisMoveY;
                currentX = thisMoveX;
            }
        }
        else
        {
            appearList = null;
        }
        return appearList;
    }

    /// <summary>
    /// Returns one elevation change per move, each measured with getElevShift from the previous
    /// space to the next. Example: a path over elevations 1, 3 then 2 gives [2, -1]. The list
    /// always has the same length as movesSeq.
    /// </summary>
    private List<int> generateElevShifts(List<int> startCoords, List<string> movesSeq, bool forFlyer, bool isFlyOnlyObject)
    {
        Logger.Log("running generateElevShifts() for " + movesSeq.Count.ToString() + " moves; forFlyer = " + forFlyer.ToString());
        List<int> elevShifts = new List<int>();
        int currentY = startCoords[0];
        int currentX = startCoords[1];
        for (int i = 0; i < movesSeq.Count; i++)
        {
            List<int> moveVector = Util.getValFromMove(movesSeq[i]);
            int thisMoveY = currentY + moveVector[0];
            int thisMoveX = currentX + moveVector[1];
            int elevDiff = getElevShift(currentY, currentX, thisMoveY, thisMoveX, forFlyer, isFlyOnlyObject);
            elevShifts.Add(elevDiff);
            currentY = thisMoveY;
            currentX = thisMoveX;
        }
        return elevShifts;
    }

    /// <summary>
    /// With no unit selected (selectedUnit is -1), this returns a fresh LoadedCharacter whose
    /// category is "Not Found". Callers test for that value rather than for null.
    /// </summary>
    public LoadedCharacter getSelectedUnitData()
    {
        LoadedCharacter selectedUnitData = new LoadedCharacter();
        if (selectedUnit > -1)
        {
            selectedUnitData = getUnitDataFromUniqueID(selectedUnit);
        }
        else
        {
            selectedUnitData.category = "Not Found";
        }
        return selectedUnitData;
    }

    /// <summary>
    /// Returns the terrain entry under the unit. If the unit's position cannot be found, it returns
    /// a new BattleSpace whose tileType is "Not Found".
    /// </summary>
    public BattleSpace getUnitSpace(int uniqueID)
    {
        BattleSpace unitSpace = new BattleSpace();
        unitSpace.tileType = "Not Found";
        int vectPos = getVectorPosFromUniqueID(uniqueID);
        if (vectPos > -1)
        {
            unitSpace = terrain[vectPos];
        }
        return unitSpace;
    }

    /// <summary>
    /// Checks a chosen skill in a fixed order: the unit owns it, has energy to cover its cost, is
    /// not done attacking, has not used it this turn, and meets its dependency requirement. Only
    /// after every check passes are the attack tiles placed. A unit that is done attacking gets no
    /// feedback at all.
    /// </summary>
    public void skillButtonClicked(string skillName)
    {
        checkCameraLock();
        if (!cameraLocked)
        {
            if (skillName != "None Found")
            {
                Logger.Log("   running skillButtonClicked() in BattlefieldScript; selectedUnit = " + selectedUnit.ToString() + ", skillName = " + skillName);
                if (selectedUnit > -1)
                {
                    LoadedCharacter selectedScript = getUnitDataFromUniqueID(selectedUnit);
                    if (selectedScript.hasSkill(skillName, true))
                    {
                        Logger.Log("      " + selectedScript.getName() + " has " + skillName);
                        int eCost = Util.getSkillCost(skillName, selectedScript);
                        if (selectedScript.getEnergy() >= eCost)
                        {
                            Logger.Log("      " + selectedScript.getName() + " has enough energy to meet the cost of " + eCost.ToString());
                            if (!selectedScript.isDoneAttacking())
                            {
                                if (!selectedScript.usedSkill(skillName))
                                {
                                    Logger.Log("      " + selectedScript.getName() + " hasn't used the skill already this turn");
                                    if (selectedScript.meetsDependencyReq(skillName))
                                    {
                                        Logger.Log("      " + selectedScript.getName() + " meets the skill dependency requirements!");
                                        Attack skillData = Util.getSkillData(skillName);
                                        // clickedSkill comes from the skill data record, not from
                                        // the button's string.
                                        clickedSkill = skillData.skillName;
                                        placeAttackTiles(selectedScript, skillData);
                                        playSound("woodKnock");
                                        // A blank unit record carrying only the skill name is
                                        // passed to the dialogue check as its second unit, so
                                        // "OnSkillSelected" dialogue can react to which skill was
                                        // chosen.
                                        LoadedCharacter skillOn = Util.formatNewUnitData();
                                        skillOn.skillsUsed.Add(skillName);
                                        if (controllerScript.checkForDialogue("OnSkillSelected", selectedScript, skillOn, selectedScript.coords, true))
                                        {
                                            controllerScript.checkDialogueQueue();
                                        }
                                    }
                                    else
                                    {
                                        // A failed dependency check produces a "Needs a weapon!"
                                        // popup. Each popup entry is a list of message text, popup
                                        // prefab and colour, wrapped in a queue list for
                                        // createPopups.
                                        playSound("menuError");
                                        List<string> messageData = new List<string>();
                                        messageData.Add("Needs a weapon!");
                                        messageData.Add("PopUp3D");
                                        messageData.Add("yellow");
                                        List<string> messageQueue = messageData;
                                        int selectedUnitObjectPos = getUnitObjectPos(selectedUnit);
                                        List<List<string>> messageQueues = new List<List<string>>();
                                        messageQueues.Add(messageQueue);
                                        createPopups(messageQueues, unitObjects[selectedUnitObjectPos].transform, selectedUnit);
                                        // With a gamepad, focus returns to the "Actions Bar" menu
                                        // after 0.1 seconds so that the player can choose again.
                                        if (Util.usingGamepad)
                                        {
                                            StartCoroutine(controllerScript.waitToSwitchMenu(0.1f, "Actions Bar"));
                                        }
                                    }
                                }
                                else
                                {
                                    playSound("menuError");
                                    List<string> messageData = new List<string>();
                                    messageData.Add("Skill unavailable!");
                                    messageData.Add("PopUp3D");
                                    messageData.Add("yellow");
                                    List<string> messageQueue = messageData;
                                    int selectedUnitObjectPos = getUnitObjectPos(selectedUnit);
                                    List<List<string>> messageQueues = new List<List<string>>();
                                    messageQueues.Add(messageQueue);
                                    createPopups(messageQueues, unitObjects[selectedUnitObjectPos].transform, selectedUnit);
                                    if (Util.usingGamepad)
                                    {
                                        StartCoroutine(controllerScript.waitToSwitchMenu(0.1f, "Actions Bar"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            playSound("menuError");
                            List<string> messageData = new List<string>();
                            messageData.Add("Needs energy!");
                            messageData.Add("PopUp3D");
                            messageData.Add("yellow");
                            List<string> messageQueue = messageData;
                            int selectedUnitObjectPos = getUnitObjectPos(selectedUnit);
                            List<List<string>> messageQueues = new List<List<string>>();
                            messageQueues.Add(messageQueue);
                            createPopups(messageQueues, unitObjects[selectedUnitObjectPos].transform, selectedUnit);
                            if (Util.usingGamepad)
                            {
                                StartCoroutine(controllerScript.waitToSwitchMenu(0.1f, "Actions Bar"));
                            }
                        }
                    }
                    else
                    {
                        Logger.Log("ERROR: " + selectedScript.getName() + " doesn't even have skill " + skillName + "!");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs a move chosen on a move tile. It does nothing while the camera is locked, or while the
    /// game is paused unless the move is forced. movesSeq and facingSeq are shortened in place when
    /// a hold or trigger stops the unit early, so facingSeq must be at least as long as movesSeq.
    /// </summary>
    public void moveTileClicked(int moverID, List<string> movesSeq, List<string> facingSeq, List<int> startCoords, int destY, int destX, int stepVal, int moverArmy, string moveType, bool forcedMovement, bool playWalkAnim, bool preventSFX = false, bool allowInstaMove = false)
    {
        if (!cameraLocked)
        {
            if (!gamePaused || forcedMovement)
            {
                resetTimeOutTimer();
                if (!preventSFX)
                {
                    playSound("woodKnock");
                }
                controllerScript.stopDragPanning();
                List<string> additionalFuncs = null;
                bool moveEndedByHold = false;

                LoadedCharacter moverData = getUnitDataFromUniqueID(moverID);
                Logger.Log("   running moveTileClicked() in BattlefieldScript; " + moverData.getName() + " moving " + stepVal.ToString() + " spaces to " + destY.ToString() + " , " + destX.ToString() + "; movesSeq.Count = " + movesSeq.Count.ToString() + "; facingSeq.Count = " + facingSeq.Count.ToString() + "; preventSFX = " + preventSFX.ToString() + "; allowInstaMove = " + allowInstaMove.ToString());
                // check if unit walked into holds or traps
                List<int> holdCheck = checkMoveSequenceForHolds(moverData.unitArmy, moverData.coords, movesSeq);
                // holdCheck holds [hold position or -1, stop Y, stop X, steps taken]. Entries from
                // index stepVal onward are removed by deleting at stepVal once for each entry
                // beyond it. Example: with 5 moves and a stop after 2 steps, three removals leave
                // 2 moves.
                if (holdCheck[0] > -1)
                {
                    Logger.Log("   detected hold; new destination is " + holdCheck[1].ToString() + " , " + holdCheck[2].ToString() + " , " + holdCheck[3].ToString() + " steps away from starting spot");
                    destY = holdCheck[1];
                    destX = holdCheck[2];
                    stepVal = holdCheck[3];
                    int currentSeqEntries = movesSeq.Count;
                    for (int i = stepVal; i < currentSeqEntries; i++)
                    {
                        movesSeq.RemoveAt(stepVal);
                        facingSeq.RemoveAt(stepVal);
                    }
                    moveEndedByHold = true;
                }
                // The trigger check runs on the sequence already cut at a hold, so the unit stops
                // at whichever comes first. It starts from startCoords, while the hold check
                // starts from the mover's stored coords.
                holdCheck = checkMoveSequenceForPressureTriggers(startCoords, movesSeq);
                if (holdCheck[0] > -1)
                {
                    Logger.Log("   detected pressure trigger; new destination is " + holdCheck[1].ToString() + " , " + holdCheck[2].ToString() + " , " + holdCheck[3].ToString() + " steps away from starting spot");
                    destY = holdCheck[1];
                    destX = holdCheck[2];
                    stepVal = holdCheck[3];
                    int currentSeqEntries = movesSeq.Count;
                    for (int i = stepVal; i < currentSeqEntries; i++)
                    {
                        movesSeq.RemoveAt(stepVal);
                        facingSeq.RemoveAt(stepVal);
                    }
                    // A trigger changes the planned destination, so the computer brain's queued
                    // moves for this unit are dropped.
                    if (isComputerBrainActive())
                    {
                        computerBrainScript.clearUnitMoves(moverData.uniqueID);
                    }
                    additionalFuncs = terrain[getVectorPosFromCoords(destY, destX)].triggersScripts();
                }
                else if (terrain[getVectorPosFromCoords(destY, destX)].triggers.Count > 0)
                {
                    additionalFuncs = terrain[getVectorPosFromCoords(destY, destX)].triggersScripts();
                }
                
                // Elevation shifts and fog flags are computed after any truncation, so they match
                // the shortened path. The highlight tiles are cleared only after that and before
                // moveUnit starts.
                List<int> elevShifts = generateElevShifts(startCoords, movesSeq, moverData.isFlying(false), moverData.isFlyOnlyObject());
                List<bool> appearList = generateAppearList(startCoords, movesSeq);
                clearMoveTiles();
                clearDummyMoveTiles();
                clearAttackTiles();
                moveUnit(moverID, movesSeq, elevShifts, facingSeq, destY, destX, stepVal, moveType, additionalFuncs, moveEndedByHold, forcedMovement, playWalkAnim, null, appearList, allowInstaMove);
                if (explorationMode && !forcedMovement)
                {
                    List<int> newSpot = new List<int>();
                    newSpot.Add(destY);
                    newSpot.Add(destX);
                    panCamToCoords(newSpot, getElevAtCoords(destY, destX));
                }
                if (isComputerBrainActive())
                {
                    // The computer brain's next action is scheduled after a delay unless the move
                    // is instant and the move speed level is 4 or higher.
                    if (!allowInstaMove || Util.getUnitMoveSpeedLevel() < 4)
                    {
                        endExecuteBestMoveAfterDelay();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the path and checks each space before stepping off it, stopping on the first space
    /// with a hold from a non-allied army. The space reached after the final step is never
    /// examined. The result is [hold position or -1, stop Y, stop X, steps taken]. Example: a hold
    /// on the second space reached gives steps taken = 2.
    /// </summary>
    public List<int> checkMoveSequenceForHolds (int moverArmy, List<int> startCoords, List<string> movesSeq)
    {
        Logger.Log("   running checkMoveSequenceForHolds() in BattlefieldScript");
        int currentY = startCoords[0];
        int currentX = startCoords[1];
        int holdPos = -1;
        int seqIndex = 0;
        for (int i = 0; i < movesSeq.Count; i++)
        {
            int spacePos = getVectorPosFromCoords(currentY, currentX);
            if (spacePos > -1 && spacePos < terrain.Count)
            {
                if (!doesSpaceHaveHold(spacePos, moverArmy))
                {
                    List<int> moveVector = Util.getValFromMove(movesSeq[i]);
                    int thisMoveY = currentY + moveVector[0];
                    int thisMoveX = currentX + moveVector[1];
                    currentY = thisMoveY;
                    currentX = thisMoveX;
                    seqIndex++;
                }
                else
                {
                    Logger.Log("   found an applicable hold at " + currentY.ToString() + " , " + currentX.ToString() + "!");
                    holdPos = spacePos;
                    break;
                }
            }
        }
        List<int> results = new List<int>();
        results.Add(holdPos);
        results.Add(currentY);
        results.Add(currentX);
        results.Add(seqIndex);
        return results;
    }

    public bool isOnHold(int moverArmy, List<int> atCoords)
    {
        return doesSpaceHaveHold(getVectorPosFromCoords(atCoords[0], atCoords[1]), moverArmy);
    }

    /// <summary>
    /// Each hold entry keeps its owner's army in index 0. Any single non-allied hold on the space
    /// is enough for a true result.
    /// </summary>
    public bool doesSpaceHaveHold(int spacePos, int armyOfMover)
    {
        bool holdFound = false;
        if (terrain[spacePos].holds.Count > 0)
        {
            foreach(List<int> hold in terrain[spacePos].holds)
            {
                int armyOfHold = hold[0];
                if (!isAnAlly(armyOfMover, armyOfHold))
                {
                    holdFound = true;
                }
            }
        }
        return holdFound;
    }

    /// <summary>
    /// Writes each objective marker as "y,x", in the order of objectiveTileObjects.
    /// </summary>
    public List<string> serializeObjectiveReticles()
    {
        List<string> results = new List<string>();
        for (int i = 0; i < objectiveTileObjects.Count; i++)
        {
            TileObjectiveScript tileObject = objectiveTileObjects[i].GetComponent<TileObjectiveScript>();
            results.Add(tileObject.coordY.ToString() + "," + tileObject.coordX.ToString());
        }
        return results;
    }

    /// <summary>
    /// Produces one string per terrain position, in terrain order. Within a string each hold is
    /// written as its first two values joined by ",", and holds are separated by "/", for example
    /// "2,5/3,1". A space with no holds gives an empty string.
    /// </summary>
    public List<string> serializeAllHolds()
    {
        List<string> results = new List<string>();
        for (int i = 0; i < terrain.Count; i++)
        {
            string thisSpaceHolds = "";
            for (int j = 0; j < terrain[i].holds.Count; j++)
            {
                thisSpaceHolds += terrain[i].holds[j][0].ToString() + "," + terrain[i].holds[j][1].ToString();
                if (j < terrain[i].holds.Count - 1)
                {
                    thisSpaceHolds += "/";
                }
            }
            results.Add(thisSpaceHolds);
        }
        return results;
    }

    /// <summary>
    /// Reads the format written by serializeAllHolds and appends the holds to each space without
    /// clearing the holds already there. Strings beyond terrain.Count are ignored, and parts with
    /// fewer than two fields are skipped. Only the first two fields are kept, in the order they
    /// were written. int.TryParse sets a value to 0 when it cannot parse it.
    /// </summary>
    public void deserializeHolds(List<string> allHolds)
    {
        for (int i = 0; i < allHolds.Count; i++)
        {
            if (i < terrain.Count)
            {
                List<string> holdsOnSpace = Util.splitString(allHolds[i], '/');
                for (int j = 0; j < holdsOnSpace.Count; j++)
                {
                    List<string> holdInfo = Util.splitString(holdsOnSpace[j], ',');
                    if (holdInfo.Count > 1)
                    {
                        int coordY = -1;
                        int coordX = -1;
                        int.TryParse(holdInfo[0], out coordY);
                        int.TryParse(holdInfo[1], out coordX);
                        terrain[i].holds.Add(new List<int> { coordY, coordX });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works like checkMoveSequenceForHolds but looks for spaces whose triggers produce scripts.
    /// Result index 0 is 1 when a trigger stops the move and -1 otherwise, so it is a flag rather
    /// than a position.
    /// </summary>
    public List<int> checkMoveSequenceForPressureTriggers(List<int> startCoords, List<string> movesSeq)
    {
        Logger.Log("   running checkMoveSequenceForPressureTriggers() in BattlefieldScript");
        int currentY = startCoords[0];
        int currentX = startCoords[1];
        int triggerPos = -1;
        int seqIndex = 0;
        for (int i = 0; i < movesSeq.Count; i++)
        {
            int spacePos = getVectorPosFromCoords(currentY, currentX);
            if (spacePos > -1 && spacePos < terrain.Count)
            {
                if (terrain[spacePos].triggersScripts().Count == 0)
                {
                    List<int> moveVector = Util.getValFromMove(movesSeq[i]);
                    int thisMoveY = currentY + moveVector[0];
                    int thisMoveX = currentX + moveVector[1];
                    currentY = thisMoveY;
                    currentX = thisMoveX;
                    seqIndex++;
                }
                else
                {
                    // A trigger on the starting space (seqIndex 0) is stepped off without
                    // stopping, so only a trigger reached after at least one step stops the move.
                    if (seqIndex > 0)
                    {
                        Logger.Log("   found a pressure trigger at " + currentY.ToString() + " , " + currentX.ToString() + "!");
                        triggerPos = 1;
                        break;
                    }
                    else
                    {
                        List<int> moveVector = Util.getValFromMove(movesSeq[i]);
                        currentY += moveVector[0];
                        currentX += moveVector[1];
                        seqIndex++;
                    }
                }
            }
        }
        List<int> results = new List<int>();
        results.Add(triggerPos);
        results.Add(currentY);
        results.Add(currentX);
        results.Add(seqIndex);
        return results;
    }

    /// <summary>
    /// Sound requests are ignored when no SoundManager player exists.
    /// </summary>
    public void playSound(string sfxName)
    {
        if (SoundManager.player != null)
        {
            SoundManager.player.playSound(sfxName);
        }
    }

    /// <summary>
    /// Teleports a unit with no path, no step cost and no animation. Its coords, including the
    /// elevation in index 2 (flyer elevation for flyers), are updated. The record is added to the
    /// destination space's list before it is removed from the origin list, and then the unit object
    /// is placed and the units are re-sorted.
    /// </summary>
    public void placeUnitOnSpace(int uniqueID, int destY, int destX)
    {
        Logger.Log("   running placeUnitOnSpace() in BattlefieldScript for unit " + uniqueID.ToString() + "; destY = " + destY.ToString() + ", destX = " + destX.ToString());
        int orgPos = getVectorPosFromUniqueID(uniqueID);
        int orgChildPos = getUnitFromUnitsSpace(orgPos, uniqueID);
        int destPos = getVectorPosFromCoords(destY, destX);
        bool isFlyer = units[orgPos][orgChildPos].isFlying(false);
        units[orgPos][orgChildPos].coords[0] = destY;
        units[orgPos][orgChildPos].coords[1] = destX;
        units[orgPos][orgChildPos].coords[2] = getElevAtCoords(destY, destX, isFlyer);
        string orgFacing = units[orgPos][orgChildPos].facing;
        LoadedCharacter charData = units[orgPos][orgChildPos];
        units[destPos].Add(charData);
        units[orgPos].RemoveAt(orgChildPos);
        placeUnitObjectAtCoords(uniqueID, new List<int> { destY, destX }, orgFacing, isFlyer);
        resortUnits();
    }

    /// <summary>
    /// Converts an offset into absolute coordinates from the unit's current position and hands them
    /// to moveToCoords. The move is never instant and nothing happens for an unknown unit.
    /// </summary>
    public void moveUnitBy(int moverID, int byY, int byX, bool ignoreMaxSteps)
    {
        LoadedCharacter moverData = getUnitDataFromUniqueID(moverID);
        if (moverData.category != "Not Found")
        {
            int destY = byY + moverData.coords[0];
            int destX = byX + moverData.coords[1];
            moveToCoords(moverID, destY, destX, ignoreMaxSteps, false);
        }
    }

    /// <summary>
    /// Moves a unit by code rather than by a click. It builds a move map from the unit's current
    /// position and creates a TileMover tile for the destination. The tile is registered in
    /// moveTileObjects but is not parented or positioned, and its click is then fired directly.
    /// </summary>
    public void moveToCoords(int moverID, int destY, int destX, bool ignoreMaxSteps, bool allowInstaMove = false)
    {
        LoadedCharacter moverData = getUnitDataFromUniqueID(moverID);
        if (moverData.category != "Not Found")
        {
            Logger.Log("   running moveToCoords() in BattlefieldScript for unit " + moverID.ToString() + "; moving from " + moverData.coords[0].ToString() + "," + moverData.coords[1].ToString() + " to " + destY.ToString() + "," + destX.ToString() + "; ignoreMaxSteps = " + ignoreMaxSteps.ToString() + "; allowInstaMove = " + allowInstaMove.ToString());
            int maxSteps = moverData.getSteps();
            if (ignoreMaxSteps)
            {
                // Ignoring the step limit replaces it with a cap of 99 steps.
                maxSteps = 99;
            }
            // Destinations outside the battlefield are silently ignored.
            if (destY >= 0 && destY < bFieldHeight && destX >= 0 && destX < bFieldWidth)
            {
                List<SpaceRow> moveMap = MoveMap.findMoveableSpots(bFieldWidth, bFieldHeight, maxSteps, moverData.moveType, moverData.coords[0], moverData.coords[1], moverData.category,
                    moverData.unitArmy, units, terrain, false, controllerScript.getArmyInfo(moverData.unitArmy));
                // The move map's spaceVal at the destination is the step count used for the move.
                // The "Steps Taken" stat grows by that amount only when the step limit applies.
                int bullseyeStepVal = moveMap[destY].col[destX].spaceVal;
                Logger.Log("   maxMove = " + maxSteps.ToString() + "; stepVal = " + bullseyeStepVal.ToString());
                if (!ignoreMaxSteps)
                {
                    moverData.stats["Steps Taken"] += bullseyeStepVal;
                    Logger.Log("     new StepsTaken = " + moverData.stats["Steps Taken"].ToString());
                }
                MoveData moveData = new MoveData(moverData, moverData.coords, moveMap, maxSteps);
                List<List<int>> alliedTrapCoords = getAlliedTrapCoords(moverData.unitArmy);
                GameObject moveTileObj = Instantiate(Resources.Load("TileMover"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                TileMoverScript tileScript = moveTileObj.GetComponent<TileMoverScript>();
                tileScript.passData(battlefieldInstance.GetComponent<BattlefieldScript>(), moveData, destY, destX, bullseyeStepVal, rotatedTo, alliedTrapCoords);
                moveTileObjects.Add(moveTileObj);
                tileScript.moveTileClicked(true, true, allowInstaMove);
            }
        }
        else
        {
            Logger.Log("   running moveToCoords() in BattlefieldScript, but unit " + moverID.ToString() + " was not found!");
        }
    }

    /// <summary>
    /// Hands the move data to the controller, which shows a yes/no window about walking through a
    /// trap.
    /// </summary>
    public void showTrapWarning(MoveData moveData)
    {
        controllerScript.showWalkThruTrapYesNoWindow(moveData);
    }
}
