/*
 * Use-target tile that holds the using unit, the unit being used and the [y, x] position the tile
 * stands for. A hover shows the give-style reticle once per entry, a right click cancels, and
 * leaving clears the reticles. A click that is not over UI clears the reticles, builds a
 * DialogueInfo with the current turn and both units, and runs the used unit's scripts through
 * BattlefieldScript.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;


//handles Use targeting tiles by calling the BattlefieldScript's appropriate functions. 

public class TileUseScript : MonoBehaviour {

    private BattlefieldScript battlefieldScript; //setReference

    public LoadedCharacter usingUnit;
    public LoadedCharacter triggeredUnit;
    private bool mousedOver;


    public List<int> coords; //y, x acts as the interactionUnit's "tile"

    public void passData(BattlefieldScript _battlefieldScript, LoadedCharacter unitData, LoadedCharacter secondUnitData, List<int> atCoords)
    {
        // atCoords must hold at least two entries, read as y then x.
        Logger.Log("running passData() in TileUse at " + atCoords[0] + " , " + atCoords[1]);
        battlefieldScript = _battlefieldScript;
        coords = atCoords;
        usingUnit = unitData;
        triggeredUnit = secondUnitData;
    }

    private void OnMouseOver()
    {
        if (mousedOver == false)
        {
            reticleDisplay();
            mousedOver = true;
        }
        if (Input.GetMouseButtonDown(1))
        {
            battlefieldScript.cancelButton();
        }
    }

    private void OnMouseExit()
    {
        battlefieldScript.clearReticles();
        mousedOver = false;
    }

    private void OnMouseDown()
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        { //don't allow clicks to pass through UI
            tileClicked();
        }
    }

    public void tileClicked()
    {
        Logger.Log("Mouse clicked on TileUse at " + coords[0] + " , " + coords[1]);
        battlefieldScript.clearReticles();
        // The dialogue context records the current turn, the unit doing the use as triggerer and
        // the used unit as secondary character.
        DialogueInfo d = new DialogueInfo();
        d.moveTurn = battlefieldScript.moveTurn;
        d.triggererData = usingUnit;
        d.secondaryCharData = triggeredUnit;
        // triggeredUnit must be non-null. Only its scripts for the "Use" and "Use Once" triggers
        // are passed on.
        battlefieldScript.useTrigger(triggeredUnit.getTriggeredScripts(new List<string>() { "Use", "Use Once" }), d);
    }

    public void reticleDisplay()
    {
        battlefieldScript.showGiveReticle(coords[0], coords[1]);
    }




}
