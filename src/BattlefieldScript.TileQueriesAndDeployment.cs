/*
 * Answers grid questions for the battlefield and drives several turn phases from them. Most
 * queries take a unit's unique ID, turn it into a flat vector position, then into [y, x]
 * coordinates, and ask whether a move, attack, give, deployment, door, use or talk tile sits
 * there; -1 means "none" for positions, tile indexes and unit IDs throughout. Other methods set
 * and apply per-turn focus gain, reset unit turn state and selection, and peel tile overlays off
 * one layer at a time on cancel. The deployment phase places deployment tiles, whose IDs are their
 * list indexes, and moves units between them. Movement and danger tiles are laid out from a move
 * map. Tile lists are shared fields that the clear methods shown here destroy and replace with
 * empty lists, and many queries skip work when a list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using System.Linq;

public partial class BattlefieldScript : MonoBehaviour
{
    // called when unit uses pickup skill
    private void recruitOnUnitSpace(int whichUnitUniqueID)
    {
        // A negative position means the unit was not found on the field, so nothing is clicked.
        int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
        if (theirPos > -1)
        {
            // Coordinates come back as [y, x], the order every *TileAt lookup in this class takes.
            List<int> theirCoords = getCoordsFromVectorPos(theirPos);

            // placerTileAt gives an index into placerTileObjects, or -1 when no placer tile covers
            // this square.
            int whichPlacerTile = placerTileAt(theirCoords[0], theirCoords[1]);
            if (whichPlacerTile > -1)
            {
                playSound("menuClick");
                // Reuses the tile's own click handler, so the pickup runs exactly as if the player
                // had clicked the tile.
                placerTileObjects[whichPlacerTile].GetComponent<TilePlacerScript>().placerTileClicked();
            }
        }
    }
    // used primarily to decide when to show unit "path preview" ghost
    public bool isUnitOnAnyTileSpace(int whichUnitUniqueID)
    {
        // Only attack and move tiles count here; give, use, talk, door and deployment tiles are
        // not considered. The attack check runs first and the move check is skipped once it
        // succeeds.
        bool outcome = false;

        // With neither list holding tiles the unit cannot be on one, so the ID lookup is skipped.
        if (attackTileObjects.Count > 0 || moveTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                if (attackTileAt(theirCoords[0], theirCoords[1]) > -1)
                    outcome = true;
                else if (moveTileAt(theirCoords[0], theirCoords[1]) > -1)
                    outcome = true;
            }
        }

        return outcome;
    }
    public bool isUnitOnMoveTileSpace(int whichUnitUniqueID)
    {
        // True only while move tiles exist and one sits on the unit's square.
        bool outcome = false;

        if (moveTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                if (moveTileAt(theirCoords[0], theirCoords[1]) > -1)
                    outcome = true;
            }
        }

        return outcome;
    }
    private int getMoveTileOnUnitSpace(int whichUnitUniqueID)
    {
        // Returns an index into moveTileObjects, or -1 when there are no move tiles, the unit is
        // off the field, or no move tile covers its square.
        int whichTile = -1;

        if (moveTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                whichTile = moveTileAt(theirCoords[0], theirCoords[1]);
            }
        }

        return whichTile;
    }
    public bool isUnitOnAttackTileSpace(int whichUnitUniqueID)
    {
        // Same pattern as isUnitOnMoveTileSpace but against attackTileObjects.
        bool outcome = false;

        if (attackTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                if (attackTileAt(theirCoords[0], theirCoords[1]) > -1)
                    outcome = true;
            }
        }

        return outcome;
    }
    private int getAttackTileOnUnitSpace(int whichUnitUniqueID)
    {
        // Unlike the sibling lookups, this passes the position on unchecked; getAttackTileOnSpace
        // rejects a negative position itself.
        int whichTile = -1;

        if (attackTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            whichTile = getAttackTileOnSpace(theirPos);
        }

        return whichTile;
    }
    private int getAttackTileOnSpace(int spacePos)
    {
        // Works from a raw vector position, so callers holding a space rather than a unit can use
        // it; returns an attack-tile index or -1.
        int whichTile = -1;

        if (attackTileObjects.Count > 0)
        {
            if (spacePos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(spacePos);

                whichTile = attackTileAt(theirCoords[0], theirCoords[1]);
            }
        }

        return whichTile;
    }
    public bool isUnitOnGiveTileSpace(int whichUnitUniqueID)
    {
        // True only while give tiles exist and one covers the unit's square.
        bool outcome = false;

        if (giveTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                if (giveTileAt(theirCoords[0], theirCoords[1]) > -1)
                    outcome = true;
            }
        }

        return outcome;
    }
    private int getGiveTileOnUnitSpace(int whichUnitUniqueID)
    {
        // Returns an index into giveTileObjects, or -1 for no tiles, an unplaced unit, or no tile
        // on its square.
        int whichTile = -1;

        if (giveTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                whichTile = giveTileAt(theirCoords[0], theirCoords[1]);
            }
        }

        return whichTile;
    }
    private void activateGiveTileFor(int whichUnitUniqueID)
    {
        // Does nothing at all when no give tiles are up, so calling it outside a give action is
        // harmless.
        if (giveTileObjects.Count > 0)
        {
            Logger.Log("running activateGiveTileFor() in BattlefieldScript; uniqueID = " + whichUnitUniqueID);
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);

            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                // Searches from the end, so if two give tiles share a square the one added last is
                // activated.
                for (int i = (giveTileObjects.Count - 1); i >= 0; i--)
                {
                    TileGiveScript tileData = giveTileObjects[i].GetComponent<TileGiveScript>();
                    // Give tiles hold separate coordY and coordX fields, compared with the [y, x]
                    // pair in that order.
                    if (tileData.coordY == theirCoords[0] && tileData.coordX == theirCoords[1])
                    {
                        Logger.Log("   activating TileGive " + i + " at " + tileData.coordY + " , " + tileData.coordX);
                        tileData.tileClicked();
                        // Stops after the first match, so at most one give tile fires per call.
                        break;
                    }
                }
            }
        }
    }
    public bool areCoordsLand(int y, int x)
    {
        // Converts [y, x] to a vector position and defers to isSpaceLand, which also handles
        // positions off the map.
        return isSpaceLand(getVectorPosFromCoords(y, x));
    }
    public bool isSpaceLand(int spacePos)
    {
        // Only the "solid" phase counts as land; "liquid", "void" and any other phase, a negative
        // position, or one at or past terrain.Count all give false.
        bool outcome = false;

        if (spacePos > -1)
        {
            if (spacePos < terrain.Count)
            {
                if (terrain[spacePos].phase == "solid")
                    outcome = true;
            }
        }

        return outcome;
    }
    public bool isDeploymentTileOnSpace(int spacePos)
    {
        // Has no empty-list shortcut, so it relies on deploymentTileAt returning -1 when no tile
        // is there.
        bool outcome = false;

        if (spacePos > -1)
        {
            List<int> theirCoords = getCoordsFromVectorPos(spacePos);

            if (deploymentTileAt(theirCoords[0], theirCoords[1]) > -1)
                outcome = true;
        }

        return outcome;
    }
    public bool isUnitOnDeploymentTileSpace(int whichUnitUniqueID)
    {
        // True only while deployment tiles exist and one covers the unit's square.
        bool outcome = false;

        if (deploymentTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                if (deploymentTileAt(theirCoords[0], theirCoords[1]) > -1)
                    outcome = true;
            }
        }

        return outcome;
    }
    private int getDeploymentTileOnUnitSpace(int whichUnitUniqueID)
    {
        // Returns an index into deploymentTileObjects, or -1 for no tiles, an unplaced unit, or no
        // tile on its square.
        int whichTile = -1;

        if (deploymentTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                whichTile = deploymentTileAt(theirCoords[0], theirCoords[1]);
            }
        }

        return whichTile;
    }
    public bool isUnitOnDoorTileSpace(int whichUnitUniqueID)
    {
        // True only while door tiles exist and one covers the unit's square.
        bool outcome = false;

        if (doorTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                if (doorTileAt(theirCoords[0], theirCoords[1]) > -1)
                    outcome = true;
            }
        }

        return outcome;
    }
    public bool isUnitOnUseTileSpace(int whichUnitUniqueID)
    {
        // True only while use tiles exist and one covers the unit's square.
        bool outcome = false;

        if (useTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                if (useTileAt(theirCoords[0], theirCoords[1]) > -1)
                    outcome = true;
            }
        }

        return outcome;
    }
    public bool isUnitOnTalkTileSpace(int whichUnitUniqueID)
    {
        // True only while talk tiles exist and one covers the unit's square.
        bool outcome = false;

        if (talkTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                if (talkTileAt(theirCoords[0], theirCoords[1]) > -1)
                    outcome = true;
            }
        }

        return outcome;
    }
    private int getTalkTileOnUnitSpace(int whichUnitUniqueID)
    {
        // Returns an index into talkTileObjects, or -1 for no tiles, an unplaced unit, or no tile
        // on its square.
        int whichTile = -1;

        if (talkTileObjects.Count > 0)
        {
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);
            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                whichTile = talkTileAt(theirCoords[0], theirCoords[1]);
            }
        }

        return whichTile;
    }
    private void activateTalkTileFor(int whichUnitUniqueID)
    {
        // Mirrors activateGiveTileFor, but talk tiles keep their position in a coords list rather
        // than in separate fields.
        if (talkTileObjects.Count > 0)
        {
            Logger.Log("running activateTalkTileFor() in BattlefieldScript; uniqueID = " + whichUnitUniqueID);
            int theirPos = getVectorPosFromUniqueID(whichUnitUniqueID);

            if (theirPos > -1)
            {
                List<int> theirCoords = getCoordsFromVectorPos(theirPos);

                // Searches backward, so the most recently added talk tile on the square wins, and
                // the break limits activation to one tile.
                for (int i = (talkTileObjects.Count - 1); i >= 0; i--)
                {
                    TileTalkScript tileData = talkTileObjects[i].GetComponent<TileTalkScript>();
                    if (tileData.coords[0] == theirCoords[0] && tileData.coords[1] == theirCoords[1])
                    {
                        Logger.Log("   activating TileTalk " + i + " at " + tileData.coords[0] + " , " + tileData.coords[1]);
                        tileData.tileClicked();
                        break;
                    }
                }
            }
        }
    }
    public bool isUnitOnSpace(int uniqueID, int spacePos)
    {
        // A uniqueID of -1 means "any unit": isUnitOnSpace(-1, 12) is true when units[12] is
        // non-empty, while isUnitOnSpace(7, 12) is true only when unit 7's position is 12. The -1
        // branch indexes units directly, so spacePos must be a valid index there.
        bool outcome = false;

        if (uniqueID == -1)
        {
            if (units[spacePos].Count > 0)
                outcome = true;
        }
        else if (getVectorPosFromUniqueID(uniqueID) == spacePos)
            outcome = true;

        return outcome;
    }
    public bool isUnitOfCategoryOnSpace(int spacePos, string ofCategory, int ofArmy)
    {
        // An empty category matches every category and an army of -1 matches every army, so ("",
        // -1) asks whether anything at all stands on the square. Out-of-range positions give
        // false.
        bool found = false;

        if (spacePos > -1)
        {
            if (spacePos < units.Count)
            {
                for (int i = 0; i < units[spacePos].Count; i++)
                {
                    if (units[spacePos][i].category == ofCategory || ofCategory == "")
                    {
                        if (ofArmy == -1 || units[spacePos][i].unitArmy == ofArmy)
                        {
                            found = true;
                            // The first unit that passes both filters ends the search.
                            break;
                        }
                    }
                }
            }
        }

        return found;
    }
    public int getUnitOfCategoryOnSpace(int spacePos, string ofCategory, int ofArmy)
    {
        // Uses the same filters as isUnitOfCategoryOnSpace but returns the uniqueID of the first
        // match in the square's list order, or -1. There is no range check here, so spacePos must
        // already be valid.
        int whichUnit = -1;

        for (int i = 0; i < units[spacePos].Count; i++)
        {
            if (units[spacePos][i].category == ofCategory || ofCategory == "")
            {
                if (ofArmy == -1 || units[spacePos][i].unitArmy == ofArmy)
                {
                    whichUnit = units[spacePos][i].uniqueID;
                    break;
                }
            }
        }

        return whichUnit;
    }
    public bool isTargeting()
    {
        // Targeting is in progress whenever any move or attack tiles are on the board.
        bool outcome = false;

        if (moveTileObjects.Count > 0)
            outcome = true;
        else if (attackTileObjects.Count > 0)
            outcome = true;

        return outcome;
    }


    // focus / refocus related //
    // sets unit focusGain to 0 for units that used a skill, 1 for units who moved and did nothing else, 2 for defenders who
    // moved and did nothing else, 4 for units who didn't move and did nothing else, 5 for defenders who didn't move
    public void calculateFocusGain(int forArmy)
    {
        // Runs per army; only "character" units are scored, and units whose skillsUsed list is
        // null keep whatever focusGain they already had.
        Logger.Log("running calculateFocusGain() for army " + forArmy);
        List<LoadedCharacter> armyUnits = getPlayerArmy(forArmy, true, false);
        foreach (LoadedCharacter unitData in armyUnits)
        {
            if (unitData.category == "character")
            {
                if (unitData.skillsUsed != null)
                {
                    // Any used skill wins over movement, so a unit that moved and then used a
                    // skill still scores 0.
                    if (unitData.skillsUsed.Count > 0)
                        unitData.focusGain = 0;
                    else if (unitData.stats["Steps Taken"] > 0)
                    {
                        // A positive Morale stat is read as "defended", adding 1 to the
                        // moved/stayed base of 1 or 4. Reading Steps Taken and Morale through the
                        // indexer needs those keys present; resetUnitData guarantees Steps Taken.
                        if (unitData.stats["Morale"] > 0)
                            unitData.focusGain = 2; // i.e. defended having moved
                        else
                            unitData.focusGain = 1; // i.e. didn't defend having moved
                    }
                    else
                    {
                        if (unitData.stats["Morale"] > 0)
                            unitData.focusGain = 5; // i.e. didn't move, but defended
                        else
                            unitData.focusGain = 4; // i.e. didn't move and didn't defend
                    }
                }
            }
        }
    }
    public void regainFocus()
    {
        // Applies the gain for currArmyNum, not for a passed army, so it must run while that army
        // is current.
        Logger.Log("running regainFocus() for army " + currArmyNum);

        List<LoadedCharacter> unitData = getPlayerArmy(currArmyNum, true, false);

        foreach (LoadedCharacter currData in unitData)
        {
            // Sickness zeroes the gain first, but the ModFocus operations below still run
            // afterward and can raise it again.
            if (currData.hasStatus("Sick", -1))
                currData.focusGain = 0;
            
            if (currData.hasTag("ModFocus", "", "", false))
            {
                // Each tag's operations are applied in list order, each one taking the previous
                // result as input.
                List<UnitTag> mods = currData.getTags("ModFocus", "", "", false);
                for (int j=0; j<mods.Count; j++)
                {
                    for (int k=0; k<mods[j].operations.Count; k++)
                        currData.focusGain = Util.operate(mods[j].operations[k], currData.focusGain);
                }
            }

            Logger.Log("   " + currData.getName() + " focus gain = " + currData.focusGain + "; current Drain = " + currData.stats["Drain"]);
            // The gain is capped by the Drain stat. Example: focusGain 4 with Drain 3 gives 3, and
            // Drain then drops to 0, so later turns regain nothing until Drain rises again.
            if (currData.stats["Drain"] < currData.focusGain)
                currData.focusGain = currData.stats["Drain"];
            // A zero or negative gain creates no bar, no popup, and changes neither Drain nor
            // focusGain.
            if (currData.focusGain > 0)
            {
                Transform theirTransform = getUnitObject(currData.uniqueID).transform;

                int theirEnergy = currData.stats["Energy"];
                int theirCurrEnergy = currData.getEnergy();
                int numberToAdd = currData.focusGain;
                int newCurrEnergy = (theirCurrEnergy + numberToAdd);

                // The bar receives both the current energy and the energy after the gain, with the
                // Energy stat as its maximum.
                createEnergyBar(theirEnergy, theirCurrEnergy, newCurrEnergy, currData.uniqueID, theirTransform);

                // Each popup is a list of text, prefab name and colour; a single "+N" cyan popup
                // is shown above the unit.
                List<List<string>> focusPopups = new List<List<string>>();
                List<string> findFocus = new List<string>();
                findFocus.Add("+" + currData.focusGain);
                findFocus.Add("PopUp3D");
                findFocus.Add("cyan");
                focusPopups.Add(findFocus);
                createPopups(focusPopups, theirTransform, currData.uniqueID, 30);

                // Drain is reduced by the amount regained and focusGain is zeroed, so a second
                // call in the same turn adds nothing.
                currData.stats["Drain"] -= currData.focusGain;
                currData.focusGain = 0;
            }
        }
    }


    // resetting //
    public void resetUnits()
    {
        Logger.Log("running resetUnits() in BattlefieldScript");
        // Units are stored as one list per board square, so every unit on the field is reset,
        // square by square.
        foreach (List<LoadedCharacter> list in units)
        {
            for (int i = 0; i < list.Count; i++)
                resetUnit(list[i]);
        }

        // memory reset
        selectSkillAfterMove = "";
        // Only this pending-skill and reticle memory is cleared; selection state is handled in
        // deselectUnit.
        displayReticleOnSpace = -1;
    }
    public void resetUnitData(LoadedCharacter unitData, bool battleOver)
    {
        if (unitData != null)
        {
            // Each per-turn counter is set to 0, or added when missing, so later indexer reads of
            // these keys cannot throw.
            if (unitData.stats != null)
            {
                if (unitData.stats.ContainsKey("Steps Taken"))
                    unitData.stats["Steps Taken"] = 0;
                else
                    unitData.stats.Add("Steps Taken", 0);
                if (unitData.stats.ContainsKey("Counters Used"))
                    unitData.stats["Counters Used"] = 0;
                else
                    unitData.stats.Add("Counters Used", 0);
                if (unitData.stats.ContainsKey("Reflexes Used"))
                    unitData.stats["Reflexes Used"] = 0;
                else
                    unitData.stats.Add("Reflexes Used", 0);
            }
            else
            {
                // A unit with no stats gets the defaults, and baseStats becomes a copy produced by
                // Util.cloneDictionaryStringInt from them.
                unitData.stats = Util.getDefaultUnitStats();
                unitData.baseStats = Util.cloneDictionaryStringInt(unitData.stats);
            }

            unitData.skillsUsed = new List<string>();
            unitData.usedItem = false;
            unitData.turnEnded = false;

            // focusGain and the skill trackers survive an ordinary reset (battleOver false) and
            // are cleared only when the battle is over.
            if (battleOver)
            {
                unitData.focusGain = 0;
                unitData.clearSkillTrackers();
            }
        }
    }
    private void resetUnit(LoadedCharacter unitData)
    {
        resetUnitData(unitData, false);

        // The bounds check keeps a unit without a live GameObject from throwing before its
        // gray-out is removed.
        int unitObjPos = getUnitObjectPos(unitData.uniqueID);
        if (unitObjPos > -1 && unitObjPos < unitObjects.Count)
            unitObjects[unitObjPos].GetComponent<UnitScript>().grayOut(false);
    }
    public void deselectUnit()
    {
        // Move and attack tiles are always cleared, including for computer-controlled turns.
        clearMoveTiles();
        clearAttackTiles();

        // Selection animation and UI changes apply only when the computer brain is inactive.
        if (!isComputerBrainActive())
        {
            GameObject tempUnit = getUnitObject(selectedUnit);
            if (tempUnit != (GameObject)null)
                tempUnit.GetComponent<UnitScript>().clearSelectionAnim();

            controllerScript.reddenRotateButton(true);
            controllerScript.reddenGrabButton(true);
            controllerScript.reddenDoorButton(true);
            controllerScript.reddenTalkButton(true);
            controllerScript.reddenUseButton(true);

            // The actions menu returns only outside combat and while winningArmy is still -1,
            // meaning no army has won yet.
            if (!inCombat && controllerScript.winningArmy == -1)
            {
                controllerScript.showActionsMenu();
                controllerScript.revertActionsMenu();
            }
        }

        // memory reset
        selectedUnit = -1;
        clickedSkill = "";
        selectSkillAfterMove = "";
        displayReticleOnSpace = -1;
    }
    public bool cancelButton()
    {
        bool returnVal = false;

        // While paused nothing is cancelled and false is returned.
        if (!gamePaused)
        {
            // Each press undoes only one layer, in the order give, dummy move, move, dummy attack,
            // attack, then selection. Example: with both move and attack tiles up, the first press
            // clears only the move tiles and a second press clears the attack tiles.
            if (giveTileObjects.Count > 0)
            {
                clearGiveTiles();
                controllerScript.fadeTextOverlay();
                returnVal = true;
            }
            else if (dummyMoveTileObjects.Count > 0)
            {
                // Dummy move tiles go before real move tiles, so a preview shown over a live move
                // selection is dismissed first.
                clearDummyMoveTiles();
                returnVal = true;
            }
            else if (moveTileObjects.Count > 0)
            {
                clearMoveTiles();
                returnVal = true;
            }
            else if (dummyAttackTileObjects.Count > 0)
            {
                clearDummyAttackTiles();
                returnVal = true;
            }
            else if (attackTileObjects.Count > 0)
            {
                // Leaving attack targeting also drops reticles, the text overlay and the chosen
                // skill, and brings back the actions menu.
                clearAttackTiles();
                clearReticles();
                controllerScript.fadeTextOverlay();
                controllerScript.showActionsMenu();
                clickedSkill = "";
                returnVal = true;
            }
            else if (selectedUnit > -1)
            {
                // With no overlays left, the selected unit is deselected and its portrait hidden.
                deselectUnit();
                controllerScript.hidePortrait();
                returnVal = true;
            }
        }

        // False tells the caller nothing was cancelled.
        return returnVal;
    }


    // tile-clearing //
    public void clearAllTiles()
    {
        // Deployment and objective tiles are left in place; they have their own clear methods.
        clearMoveTiles();
        clearDummyMoveTiles();
        clearAttackTiles();
        clearDummyAttackTiles();
        clearGiveTiles();
        clearUseTiles();
        clearTalkTiles();
        clearDoorTiles();
        clearReticles();
    }


    // movement tiles //
    private bool checkForMovement(LoadedCharacter unitData)
    {
        Logger.Log("running checkForMovement() in BattlefieldScript; unit " + unitData.uniqueID);
        bool unitCanMove = false;

        // Immobilized, Frozen or Stunned status blocks movement outright.
        if (!findStatus(unitData, "Immobilized") && !findStatus(unitData, "Frozen") && !findStatus(unitData, "Stunned"))
        {
            // A Swimming move type never passes this check.
            if (unitData.moveType != "Swimming")
                unitCanMove = true;
        }

        return unitCanMove;
    }
    private void clearMoveTiles()
    {
        // Each tile GameObject is destroyed, then the list is replaced so its Count reads 0 for
        // the many queries above that test it.
        for (int i = (moveTileObjects.Count - 1); i >= 0; i--)
            Destroy(moveTileObjects[i]);

        moveTileObjects = new List<GameObject>();
    }
    private void clearDummyMoveTiles()
    {
        // showingUnitMove returns to -1 along with the dummy tiles, since no unit's move range is
        // on display any more.
        showingUnitMove = -1;
        for (int i = (dummyMoveTileObjects.Count - 1); i >= 0; i--)
            Destroy(dummyMoveTileObjects[i]);

        dummyMoveTileObjects = new List<GameObject>();
    }
    private void clearObjectiveTiles()
    {
        for (int i = (objectiveTileObjects.Count - 1); i >= 0; i--)
            Destroy(objectiveTileObjects[i]);

        objectiveTileObjects = new List<GameObject>();
    }


    // deployment phase //
    public void clearDeploymentTiles()
    {
        Logger.Log("running clearDeploymentTiles() in BattlefieldScript");
        // Destroys every deployment tile, then replaces the list with an empty one.
        for (int i = (deploymentTileObjects.Count - 1); i >= 0; i--)
            Destroy(deploymentTileObjects[i]);

        deploymentTileObjects = new List<GameObject>();
        // The gamepad selector constraint list, which placeDeploymentTiles fills, is emptied too
        // so the selector can roam freely again.
        selectorConstrainedTo = new List<List<int>>();
    }
    public void clearDummyAttackTiles()
    {
        for (int i = (dummyAttackTileObjects.Count - 1); i >= 0; i--)
            Destroy(dummyAttackTileObjects[i]);

        dummyAttackTileObjects = new List<GameObject>();
        // Move tiles are made visible again once the dummy attack preview is gone;
        // showMoveTiles(false) is the way they are hidden.
        showMoveTiles(true);
    }
    private void showMoveTiles(bool makeVisible)
    {
        // Toggles active state only; the tiles stay in moveTileObjects either way.
        foreach (GameObject theTile in moveTileObjects)
            theTile.SetActive(makeVisible);
    }
    public void changeDeployingUnit(LoadedCharacter unitData)
    {
        deployingUnit = unitData;
        // A null unit switches clicks into recall mode, in which clicking a tile removes its
        // character.
        if (unitData != null)
            controllerScript.deploymentMsg("Click a yellow space to deploy " + unitData.getName() + " there!");
        else
            controllerScript.deploymentMsg("Click a yellow space to recall its character.");
        playSound("menuClick");
    }
    public void deploymentTileClicked(int tileID)
    {
        Logger.Log("running deploymentTileClicked() in BattlefieldScript; tileID = " + tileID);
        // tileID is the tile's index in deploymentTileObjects, because placeDeploymentTile passes
        // the list Count just before adding the tile.
        if (deployingUnit != null)
        {
            Logger.Log("   deployingUnit = " + deployingUnit.getName());

            // find and destroy redundant deployment tiles, recalling its unit, if any
            for (int i = (deploymentTileObjects.Count - 1); i >= 0; i--)
            {
                TileDeploymentScript scriptAt = deploymentTileObjects[i].GetComponent<TileDeploymentScript>();

                if (scriptAt.getUnitUniqueID() == deployingUnit.uniqueID)
                    deploymentTileObjects[i].GetComponent<TileDeploymentScript>().passUnitData(null);
            }

            // Read after the loop above. Example: unit A already on tile 2 and tile 2 clicked
            // again; the loop empties tile 2, so the occupant is null and deployedUnit(A) runs
            // instead of swapUnits.
            LoadedCharacter recalledUnit = deploymentTileObjects[tileID].GetComponent<TileDeploymentScript>().getUnitData();

            if (recalledUnit == null)
            {
                Logger.Log("   preparing to call controllerScript.deployedUnit()!");
                // An empty target tile means a plain deployment.
                controllerScript.deployedUnit(deployingUnit);
            }
            else
            {
                Logger.Log("   preparing to call controllerScript.swapUnits()!");
                // An occupied target swaps the two units, and the current occupant is displaced by
                // deployingUnit.
                controllerScript.swapUnits(deployingUnit, recalledUnit);
            }

            // The tile receives the deploying unit in both cases.
            deploymentTileObjects[tileID].GetComponent<TileDeploymentScript>().passUnitData(deployingUnit);
            playSound("menuClicked");
        }
        else // if unit is null, then also remove the character!
        {
            Logger.Log("   deployingUnit is null--recalling unit from tile, if any!");
            // The occupant is handed to recalledUnit before the tile is emptied, and it may be
            // null when the tile was already vacant.
            controllerScript.recalledUnit(deploymentTileObjects[tileID].GetComponent<TileDeploymentScript>().getUnitData());
            deploymentTileObjects[tileID].GetComponent<TileDeploymentScript>().passUnitData(null);
        }
    }


    // checking on deployment status
    public int getNumOfCharsDeployed()
    {
        int count = 0;

        // Counts occupied deployment tiles; order does not matter here.
        for (int i = (deploymentTileObjects.Count - 1); i >= 0; i--)
        {
            if (deploymentTileObjects[i].GetComponent<TileDeploymentScript>().getUnitData() != null)
                count++;
        }
        Logger.Log("   detected " + count + " chars deployed total");

        return count;
    }


    // placing pre-battle deployment tiles
    public List<List<int>> placeDeploymentTiles(int currDeployingArmy, string armyColor)
    {
        Logger.Log("running placeDeploymentTiles() in BattlefieldScript; currDeployingArmy = " + currDeployingArmy);
        List<List<int>> vacantDeploymentSpaces = new List<List<int>>();

        // Deployment mode is switched on even when no tiles end up being placed.
        inDeployment = true;
        // Generated deployment spots are used only on procedurally generated levels and only for
        // the army they were generated for.
        if (LoadLevel.procGenLevel && generatedDeploymentArmy == currDeployingArmy)
        {
            for (int i = 0; i < generatedDeploymentSpots.Count; i++)
            {
                List<int> theDestination = getCoordsFromVectorPos(generatedDeploymentSpots[i]);
                vacantDeploymentSpaces.Add(theDestination);
                // With a gamepad, the selector is limited to the deployment squares gathered here.
                if (Util.usingGamepad)
                    selectorConstrainedTo.Add(theDestination);

                placeDeploymentTile(theDestination[0], theDestination[1], generatedDeploymentArmy, armyColor);
            }
        }

        // Level unit entries whose Load ID contains "FromPlayerRoster" reserve a deployment square
        // for the matching army; the loop runs backward, so those squares are added last-to-first.
        for (int i = (LoadLevel.unitTypes.Count - 1); i >= 0; i--)
        {
            string theLoadID;
            LoadLevel.unitTypes[i].TryGetValue("Load ID", out theLoadID);
            if (theLoadID != null)
            {
                if (theLoadID.Contains("FromPlayerRoster"))
                {
                    string whichArmyS;
                    LoadLevel.unitTypes[i].TryGetValue("Army", out whichArmyS);
                    // int.Parse throws when the Army, Y Coord or X Coord field is missing or not
                    // an integer.
                    int whichArmy = int.Parse(whichArmyS);
                    if (whichArmy == currDeployingArmy)
                    {
                        string initCoordYS;
                        LoadLevel.unitTypes[i].TryGetValue("Y Coord", out initCoordYS);
                        string initCoordXS;
                        LoadLevel.unitTypes[i].TryGetValue("X Coord", out initCoordXS);

                        int initCoordY = int.Parse(initCoordYS);
                        int initCoordX = int.Parse(initCoordXS);

                        List<int> theDestination = new List<int>();
                        theDestination.Add(initCoordY);
                        theDestination.Add(initCoordX);

                        vacantDeploymentSpaces.Add(theDestination);
                        if (Util.usingGamepad)
                            selectorConstrainedTo.Add(theDestination);

                        placeDeploymentTile(initCoordY, initCoordX, whichArmy, armyColor);
                    }
                }
            }
            else
                Logger.Log("   unit loadID is null...");
        }

        // The selector starts on the first square gathered: the first generated spot if there is
        // one, otherwise the roster entry furthest down LoadLevel.unitTypes.
        if (vacantDeploymentSpaces.Count > 0)
        {
            int whichVectorPos = getVectorPosFromCoords(vacantDeploymentSpaces[0][0], vacantDeploymentSpaces[0][1]);
            positionSelector(whichVectorPos);
        }

        // Returns [y, x] pairs for every square a tile was requested for, in placement order.
        return vacantDeploymentSpaces;
    }
    // generates tile that when clicked, allows you to reassign deployment
    private void placeDeploymentTile(int atCoordY, int atCoordX, int forPlayer, string armyColor)
    {
        // The tile prefab is loaded from Resources and parented to the battlefield, matching its
        // rotation so that the local translations below follow the board's axes.
        GameObject newTileObject = Instantiate(Resources.Load("TileDeployment"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        newTileObject.transform.SetParent(transform);
        newTileObject.transform.rotation = transform.rotation;

        // Columns map to x and rows to z: with a spaceSize of 1 and a spaceOffset of 0.5, column 3
        // gives x = 3.5.
        float myX = (atCoordX * spaceSize) + spaceOffset;
        float myZ = (atCoordY * spaceSize) + spaceOffset;
        // The tile rests at the square's elevation plus a small 0.002 lift so it sits just above
        // the surface.
        float myY = (getElevAtCoords(atCoordY, atCoordX, false) * elevHeightUnit) + 0.002f;

        int vectorPos = getVectorPosFromCoords(atCoordY, atCoordX);
        // A position off the map skips placement and logs an error instead.
        if (vectorPos > -1 && vectorPos < terrain.Count)
        {
            if (terrain[vectorPos].phase == "liquid" || terrain[vectorPos].phase == "void")
            {
                // Liquid or void squares without a bridge put the tile half an elevation unit
                // higher.
                if (!isBridgeOnSpace(vectorPos))
                    myY += (0.5f * elevHeightUnit);
            }

            // and move the tile onto it
            newTileObject.transform.Translate(Vector3.right * myX);
            // Translate works in the object's local space, so these three moves place the tile
            // along the battlefield's own right, up and back directions.
            newTileObject.transform.Translate(Vector3.up * myY);
            newTileObject.transform.Translate(Vector3.back * myZ);
            // The 90-degree turn on the X axis comes after the moves so the tile faces up without
            // bending the translation axes.
            newTileObject.transform.Rotate(90, 0, 0, Space.Self); // must wait until after overall BattlefieldScript rotation speci to rotate so-as to face upwards

            // pass its data!
            newTileObject.GetComponent<TileDeploymentScript>().passData
                    (battlefieldInstance.GetComponent<BattlefieldScript>(),
                    deploymentTileObjects.Count,
                    atCoordY, atCoordX, forPlayer, armyColor);

            // update memory with this tile
            deploymentTileObjects.Add(newTileObject);

            // tint any dudes already on top of it
            if (isObjOnSpace(vectorPos, false))
            {
                // Every unit object already on the square gets a tint whose alpha is 0.5.
                for (int i = 0; i < units[vectorPos].Count; i++)
                {
                    int whichUnitObj = getUnitObjectPos(units[vectorPos][i].uniqueID);
                    if (whichUnitObj > -1)
                    {
                        // new Color() starts at zero for every channel, so the tint is black at
                        // half alpha.
                        Color transpColor = new Color();
                        transpColor.a = 0.5f;
                        unitObjects[whichUnitObj].GetComponent<UnitScript>().applyTint(transpColor);
                    }
                }
            }
        }
        else
            Logger.Log("ERROR: deployment tile destination " + atCoordY + " , " + atCoordX + " exceeds the dimensions of the map!");
    }


    // misc //
    public bool doesCharHaveClearPath(string charName, int toY, int toX)
    {
        Logger.Log("running doesCharHaveClearPath() in BattlefieldScript; charName = " + charName + " to spot " + toY + "," + toX);
        bool clearPath = false;
        // A missing character comes back as a record whose category is "Not Found" rather than as
        // null.
        LoadedCharacter foundChar = getUnitDataFromName(charName, null);

        if (foundChar.category != "Not Found")
        {
            List<int> charCoords = foundChar.coords;

            // A 50-point move budget is used in place of the character's own steps, so the test is
            // about reachability rather than this turn's range.
            int initPoints = 50;
            List<SpaceRow> moveableSpots = MoveMap.findMoveableSpots(bFieldWidth, bFieldHeight, initPoints, 
                foundChar.moveType, charCoords[0], charCoords[1], foundChar.category, foundChar.unitArmy, units, terrain, false, 
                controllerScript.getArmyInfo(foundChar.unitArmy), false);

            MoveData theMoveKey = new MoveData(foundChar, charCoords, moveableSpots, initPoints, -1, -1, -1);

            // Targets beyond the move map's rows or columns count as no clear path.
            if (toY < moveableSpots.Count && toX < moveableSpots[toY].col.Count)
            {
                // spaceVal holds the cost to reach the target square, and the sequence generator
                // checks that it can be walked.
                int moveCost = moveableSpots[toY].col[toX].spaceVal;
                // Passing -1 requests trap coordinates under that argument rather than under a
                // specific army.
                List<List<int>> alliedTraps = getAlliedTrapCoords(-1);
                MoveSequenceGenerator sequenceChecker = new MoveSequenceGenerator();
                sequenceChecker.passData(base.GetComponent<BattlefieldScript>(), theMoveKey, toY, toX, moveCost, -1, alliedTraps);
                clearPath = sequenceChecker.findMovesSequence();

                // Move tiles are cleared after the check.
                clearMoveTiles();
            }
        }
        else
            Logger.Log("Could not find character " + charName + " on battlefield!");

        Logger.Log("   hasClearPath = " + clearPath);
        return clearPath;
    }


    // creates a movement-tile structure that can be manipulated for further displays;
    // current model creates move tiles from map outward (as opposed to movement paths inwards), and 
    // never places tiles where none of the chars can end their turn.
    public void placeMoveTilesForScriptedMovement(int uniqueID)
    {
        // Scripted movement always uses the 24-point budget set in placeMoveSpaces.
        placeMoveSpaces("Scripted Movement", uniqueID);
    }
    private void placeMoveSpaces(string behavior, int moverID)
    {
        // Give tiles are cleared before any move tiles are placed.
        clearGiveTiles();

        int movingUnitPos = getVectorPosFromUniqueID(moverID);
        // The index into that square's unit list is required, since several units can share a
        // square.
        int whichMover = getUnitFromUnitsSpace(movingUnitPos, moverID);

        Logger.Log("running placeMoveSpaces() in BattlefieldScript; moverID = " + moverID + "; movingUnitPos = " + movingUnitPos);
        if (movingUnitPos > -1 && whichMover > -1)
        {
            List<int> movingUnitCoords = getCoordsFromVectorPos(movingUnitPos);

            LoadedCharacter movingUnitData = units[movingUnitPos][whichMover];

            // The budget is the unit's steps, raised to 24 for scripted movement or exploration
            // mode.
            int movelistA = movingUnitData.getSteps();
            if (behavior == "Scripted Movement")
                movelistA = 24;
            else if (explorationMode)
                movelistA = 24; // MODIFIER FOR EXPLORATION MODE; set to max move range to check
            List<SpaceRow> fullMoveRange = MoveMap.findMoveableSpots(bFieldWidth, bFieldHeight, movelistA, movingUnitData.moveType,
                movingUnitCoords[0], movingUnitCoords[1], movingUnitData.category, movingUnitData.unitArmy, units, terrain, false,
                controllerScript.getArmyInfo(movingUnitData.unitArmy), false);

            // "Show Move Limits" places dummy preview tiles instead of clickable mover tiles.
            string tileType = "TileMover";
            if (behavior == "Show Move Limits")
                tileType = "TileDummy";

            List<List<int>> traps = getAlliedTrapCoords(movingUnitData.unitArmy);
            List<List<int>> coordsCheckedStrict = new List<List<int>>(); // list of eligible moveable_spots so dangerTiles don't overlap
            // Rows of the move map are y and columns are x; a positive spaceVal marks a reachable
            // square along with its cost.
            for (int i = 0; i < fullMoveRange.Count; i++)
            {
                for (int j = 0; j < fullMoveRange[i].col.Count; j++)
                {
                    int moveCost = fullMoveRange[i].col[j].spaceVal;
                    if (moveCost > 0)
                    {
                        MoveData keyAt = new MoveData(movingUnitData, movingUnitCoords, fullMoveRange, 
                            movelistA, i, j, moveCost);

                        bool skipTile = false;
                        // With fog of war on, squares under fog get no tile, and so they also get
                        // no danger tiles spread from them.
                        if (fogOfWarOn)
                        {
                            BattleSpace thisSpaceData = getSpaceDataFromCoords(i, j);
                            skipTile = thisSpaceData.fogCovered;
                        }

                        if (!skipTile)
                        {
                            placeMoveTile(keyAt, tileType, -1, -1, false, traps);
                            // Only squares that actually got a move tile are recorded, and they
                            // become the origins for danger tiles.
                            coordsCheckedStrict.Add(new List<int> { i, j });
                        }
                    }
                }
            }

            // showing danger tiles, too //
            if (behavior == "Show Move Limits")
            {
                Logger.Log("calculating placement of danger tiles");
                // Allies of the current army are previewed with every skill; other armies only
                // with their attack skills.
                bool areFriendly = controllerScript.isAnAlly(movingUnitData.getEffectiveArmy(), currArmyNum);

                // The unit's own square is added so danger is also shown from where it stands, and
                // so no danger tile lands on it.
                coordsCheckedStrict.Add(new List<int> { movingUnitData.coords[0], movingUnitData.coords[1] }); // add on this unit's coords so danger tiles never placed on it
                List<List<int>> dangerTilesAlreadyPlaced = new List<List<int>>();
                List<Attack> weaponSkills = new List<Attack>();
                if (areFriendly)
                {
                    List<string> foundMoves = movingUnitData.getSkills(false, false);
                    for (int i = 0; i < foundMoves.Count; i++)
                        weaponSkills.Add(Util.getSkillData(foundMoves[i], -1));
                }
                else
                {
                    List<string> foundWeapons = movingUnitData.getAttackSkills();
                    for (int i=0; i<foundWeapons.Count; i++)
                        weaponSkills.Add(Util.getSkillData(foundWeapons[i], -1));
                }

                for (int i = 0; i < coordsCheckedStrict.Count; i++)
                {
                    for (int j = 0; j < weaponSkills.Count; j++)
                    {
                        // A skill for which getSkillData returns null is skipped.
                        if (weaponSkills[j] != null)
                        {
                            List<List<int>> hittableFromHere = getHittableSpaces(movingUnitData,
                                weaponSkills[j], coordsCheckedStrict[i][0], coordsCheckedStrict[i][1]);
                            foreach (List<int> eachCoord in hittableFromHere)
                            {
                                // Each hittable entry holds a vector position in slot 0, converted
                                // here back to [y, x].
                                List<int> convCoords = getCoordsFromVectorPos(eachCoord[0]);
                                int hitY = convCoords[0];
                                int hitX = convCoords[1];

                                if (movingUnitCoords[0] != hitY || movingUnitCoords[1] != hitX)
                                {
                                    // Danger tiles never cover a square that already has a move
                                    // tile or an earlier danger tile, so each square is marked at
                                    // most once.
                                    if (!Util.areCoordsInList(coordsCheckedStrict, new List<int> { hitY, hitX }))
                                    {
                                        if (!Util.areCoordsInList(dangerTilesAlreadyPlaced, new List<int> { hitY, hitX }))
                                        {
                                            // must not overlap onto another dangerTile or moveableSpace 
                                        
                                            MoveData key = new MoveData(movingUnitData, movingUnitCoords, fullMoveRange, 
                                                movelistA, hitY, hitX, 999);
                                            // A danger tile is a move tile with cost 999 and the
                                            // danger flag set.
                                            placeMoveTile(key, tileType, -1, -1, true, traps);
                                            dangerTilesAlreadyPlaced.Add(new List<int> { hitY, hitX });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
