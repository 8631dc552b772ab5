/*
 * Movement-destination tile: passData stores the move's MoveData, writes this tile's destination
 * and step count into it, and primes a MoveSequenceGenerator. The path is computed lazily, once,
 * by findMovesSequence on the first hover or click. That call copies the generator's sequences
 * into moveData and raises a trap warning when no path is found or the tile is an allied trap. A
 * hover draws the path and the step count, or a move-type sprite in exploration mode. A normal
 * click stops at the trap warning, while forced movement skips it. adjustFacingSequence re-derives
 * the facings when the view rotates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


//handles movement highlight tiles by calling the BattlefieldScript's moveTileClicked() function. 

public class TileMoverScript : MonoBehaviour {

    private BattlefieldScript battlefieldScript; //setReference
    private MoveSequenceGenerator movesSeqGen = new MoveSequenceGenerator();

    private List<string> pathSeq = new List<string>();
    public List<string> movesSeq = new List<string>();
    private List<string> facingSeq = new List<string>();
    private List<int> elevShifts = new List<int>();
    private int moverID;
    public int coordY;
    public int coordX;
    public int stepVal;
    public int maxSteps;
    private char bulletPoint = 'ŉ';
    private string moveType;
    private List<int> movingFromCoords;
    private List<SpaceRow> moveableSpots;
    private int moverArmy;
    private MoveData moveData;


    public int assocCoordY; //if assigned, effectively the TileMover's "location" is right on top of this space rather than the space it was staged from. Primarily used to make move tiles render correctly when jump is in play.
    public int assocCoordX; //ditto
    public MeshRenderer meshRenderer;
    public TextMeshPro stepValTextField;
    public TextMesh bulletPointTextField;
    private List<List<int>> alliedTrapCoords;
    public int rotatedTo;
    private int lastY;
    private int lastX;
    private bool mousedOver;



    public void passData(BattlefieldScript _battlefieldScript, MoveData _moveData, int atCoordY, int atCoordX, int stepsToReach, int _rotatedTo, List<List<int>> _alliedTrapCoords)
    {
        moveData = _moveData;
        coordY = atCoordY;
        coordX = atCoordX;
        // moveTileClicked later reads the destination and step count from moveData rather than
        // from the tile's own fields.
        moveData.destY = atCoordY;
        moveData.destX = atCoordX;
        moveData.stepsToReach = stepsToReach;
        moveType = moveData.moveType;

        battlefieldScript = _battlefieldScript;
        stepVal = stepsToReach;
        rotatedTo = _rotatedTo;
        alliedTrapCoords = _alliedTrapCoords;

        // The generator gets the same inputs, but no path is computed until findMovesSequence
        // runs.
        movesSeqGen.passData(battlefieldScript, moveData, atCoordY, atCoordX, stepsToReach, rotatedTo, alliedTrapCoords);
        stepValTextField.text = "";
        bulletPointTextField.text = "";
        // This resets the warning for the case where a pooled tile is given new data. The
        // foundMovesSeq cache is reset as well.
        trapWarning = false;
        foundMovesSeq = false;
        if (battlefieldScript.explorationMode)
        {
            // In exploration mode the tile mesh is hidden, and a hover shows a move-type sprite
            // instead of a step count.
            meshRenderer.enabled = false;
        }
    }

    private void OnMouseDown()
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        { //don't allow clicks to pass through UI
            // A player click is a normal move: not forced, with the walk animation, and without
            // instant movement.
            moveTileClicked(false, true, false);
        }
    }

    private void OnMouseOver()
    {

        if (mousedOver == false)
        {
            // If the pointer is over UI, nothing is shown and mousedOver stays false, so the
            // display is tried again on the next frame.
            if (!EventSystem.current.IsPointerOverGameObject())
            { //don't allow clicks to pass through UI
                moveTileDisplay();
            }

        }
        if (Input.GetMouseButtonDown(1))
        {
            battlefieldScript.cancelButton();
        }
    }

    private void OnMouseExit()
    {
        // Leaving the tile erases the drawn path and the step text.
        battlefieldScript.clearMovePath();
        clearTile();
    }

    public void clearTile()
    {
        stepValTextField.text = "";
        mousedOver = false;
    }

    public void moveTileClicked(bool forcedMovement, bool playWalkAnim, bool allowInstaMove = false)
    {
        if (forcedMovement)
        {
            Logger.Log("'clicked' on TileMover at " + this.coordY + " , " + this.coordX + ", stepVal = " + this.stepVal + ", for forced movement; allowInstaMove = " + allowInstaMove);
        }
        else
        {
            Logger.Log("clicked on TileMover at " + this.coordY + " , " + this.coordX + ", trapWarning = " + this.trapWarning);
        }
        // This ensures the path and the trap flag exist before the check, even when the tile was
        // never hovered.
        findMovesSequence();
        if (!forcedMovement)
        {
            // For a normal click on a warned tile, BattlefieldScript receives moveData for the
            // warning prompt and no move is issued here.
            if (trapWarning)
            {
                battlefieldScript.showTrapWarning(moveData);
                return;
            }
        }

        // forcedMovement fills two separate argument positions. The path, facings and origin come
        // from moveData as filled by findMovesSequence.
        battlefieldScript.moveTileClicked(moveData.uniqueID, moveData.movesSeq, moveData.facingSeq, moveData.movingFromCoords, moveData.destY, moveData.destX, moveData.stepsToReach,
            moveData.unitArmy, moveData.moveType, forcedMovement, playWalkAnim, forcedMovement, allowInstaMove);
    }



    public void showBulletPoint(string symbol)
    {
        bulletPointTextField.text = symbol;
    }

    public void hideBulletPoint()
    {
        bulletPointTextField.text = "";
        stepValTextField.text = "";
    }

    /// <summary>
    /// Caches whether the path has been computed. passData resets it so a reused tile recomputes.
    /// </summary>
    private bool foundMovesSeq = false;
    public bool findMovesSequence()
    {
        bool status = false;
        if (foundMovesSeq == false)
        {
            // A false status means the generator found no path. The sequences are copied into
            // moveData either way.
            status = movesSeqGen.findMovesSequence();
            moveData.movesSeq = Util.cloneStringList(movesSeqGen.movesSeq);
            moveData.facingSeq = Util.cloneStringList(movesSeqGen.facingSeq);
            moveData.elevShifts = Util.cloneIntList(movesSeqGen.elevShifts);
            moveData.pathSeq = Util.cloneStringList(movesSeqGen.pathSeq);
            if (!status) {
                trapWarning = true;
            }
            else if (alliedTrapCoords != null)
            {
                for (int i = 0; i < alliedTrapCoords.Count; i++)
                {
                    if (alliedTrapCoords[i][0] == coordY && alliedTrapCoords[i][1] == coordX)
                    {
                        trapWarning = true;
                        break;
                    }
                }
            }
            // The flag is set even when no path was found, so later calls skip the generator and
            // return false. Only the first call's return value reflects the search.
            foundMovesSeq = true;
        }
        return status;
    }

    public void moveTileDisplay()
    {
        // While the game is paused, nothing is drawn and mousedOver stays false.
        if (!battlefieldScript.isGamePaused())
        {
            findMovesSequence();
            battlefieldScript.showMovePath(moveData.pathSeq, moveData.movingFromCoords);
            string showStr;

            if (battlefieldScript.explorationMode)
            {
                // A TextMeshPro sprite tag named after the move type, e.g. <sprite name="Walk">
                // for a moveType of "Walk".
                showStr = "<sprite name=\"" + moveType + "\">";
            }
            else
            {
                showStr = "" + stepVal;
            }
            stepValTextField.text = showStr;
            battlefieldScript.overCoords(coordY, coordX);
            mousedOver = true;
        }
    }



    /// <summary>
    /// Set by findMovesSequence and cleared by passData. It blocks non-forced clicks only.
    /// </summary>
    private bool trapWarning = false;
    /// <summary>
    /// Recomputes moveData.facingSeq, which the move uses, from moveData.movesSeq for the new
    /// rotation; a path not yet found is computed with it.
    /// </summary>
    public void adjustFacingSequence(int _rotatedTo)
    {
        // The generator gets the new rotation too, so a path computed later already uses it.
        rotatedTo = _rotatedTo;
        movesSeqGen.rotatedTo = _rotatedTo;
        // With no path found yet there are no facings to adjust.
        if (foundMovesSeq)
        {
            Logger.Log("adjusting facing sequence in TileMoverScript at " + this.coordY + " , " + this.coordX);
            List<string> adjustedFacingSeq = new List<string>();
            // The loop runs over facingSeq but reads movesSeq at the same index, so both lists
            // must be the same length. Each facing is rebuilt from the move step, not from the old
            // facing, so repeated rotations do not stack.
            for (int i = 0; i < moveData.facingSeq.Count; i++)
            {
                string adjustedFacing = getAdjustedFacing(moveData.movesSeq[i]);
                adjustedFacingSeq.Add(adjustedFacing);

            }
            moveData.facingSeq = Util.cloneStringList(adjustedFacingSeq);
        }
    }


    private string getAdjustedFacing(string forFacing)
    {
        // rotatedTo 90 turns the facing one way, -90 the other way, and 180 or -180 gives the
        // opposite facing. Any other value, including 0, leaves it unchanged.
        string newFacing = forFacing;
        if (rotatedTo == 90)
        {
            newFacing = Util.getTurnedFacing(forFacing, false);
        }
        else if (rotatedTo == -90)
        {
            newFacing = Util.getTurnedFacing(forFacing, true);
        }
        else if (Mathf.Abs(rotatedTo) == 180)
        {
            newFacing = Util.getOppositeFacing(forFacing);
        }
        return newFacing;
    }




}
