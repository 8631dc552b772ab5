/*
 * Door-target tile that holds the unit doing the opening, the door unit and the [y, x] position
 * the tile stands for. A hover shows the give-style reticle once per entry, a right click cancels,
 * and leaving clears the reticles. A click that is not over UI clears the reticles and asks
 * BattlefieldScript to open the door with the stored units.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;


//handles door targeting tiles by calling the BattlefieldScript's appropriate functions. 

public class TileDoorScript : MonoBehaviour {

    private BattlefieldScript battlefieldScript; //setReference

    public LoadedCharacter usingUnit;
    public LoadedCharacter doorUnit;
    public List<int> coords; //y, x acts as the interactionUnit's "tile"
    private bool mousedOver;

    public void passData(BattlefieldScript _battlefieldScript, LoadedCharacter opener, LoadedCharacter doorData, List<int> atCoords) {
        // atCoords must hold at least two entries, read as y then x. The list is stored as given.
        Logger.Log("running passData() in TileDoor at " + atCoords[0] + " , " + atCoords[1]);
        battlefieldScript = _battlefieldScript;
        coords = atCoords;
        usingUnit = opener;
        doorUnit = doorData;
    }

    private void OnMouseOver()
    {
        if (mousedOver == false)
        {
            reticleDisplay();
            mousedOver = true;
        }
        // The right button is checked on every hover frame, so it cancels even after the reticle
        // is already shown.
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
        Logger.Log("Mouse clicked on TileDoor at " + coords[0] + " , " + coords[1]);
        battlefieldScript.clearReticles();
        // The reticles are cleared before the door opens, so no preview stays on screen.
        battlefieldScript.openDoor(usingUnit, doorUnit, "", false);
    }

    public void reticleDisplay()
    {
        battlefieldScript.showGiveReticle(coords[0], coords[1]);
    }




}
