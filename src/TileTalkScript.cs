/*
 * Talk-target tile that holds the triggering unit, the second unit and the [y, x] position the
 * tile stands for. A hover shows the give-style reticle once per entry, a right click cancels, and
 * leaving clears the reticles. A click that is not over UI clears the reticles and asks
 * BattlefieldScript to start a talk between the two units at those coordinates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;


//handles Talk targeting tiles by calling the BattlefieldScript's appropriate functions. 

public class TileTalkScript : MonoBehaviour {

    /// <summary>
    /// The parent must carry a BattlefieldScript. It is fetched with GetComponent on each use
    /// instead of being cached.
    /// </summary>
    private GameObject battlefieldInstance; //setReference

    public LoadedCharacter triggerUnit;
    public LoadedCharacter secondUnit;
    public List<int> coords; //y, x acts as the interactionUnit's "tile"
    private bool mousedOver;

    public void passData(GameObject theParent, LoadedCharacter unitData, LoadedCharacter secondUnitData, List<int> atCoords) {
        // atCoords must hold at least two entries, read as y then x. The list is stored as given.
        Logger.Log("running passData() in TileTalk at " + atCoords[0] + " , " + atCoords[1]);
        battlefieldInstance = theParent;
        coords = atCoords;
        triggerUnit = unitData;
        secondUnit = secondUnitData;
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
            battlefieldInstance.GetComponent<BattlefieldScript>().cancelButton();
        }
    }

    private void OnMouseExit()
    {
        battlefieldInstance.GetComponent<BattlefieldScript>().clearReticles();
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
        Logger.Log("Mouse clicked on TileTalk at " + coords[0] + " , " + coords[1]);
        battlefieldInstance.GetComponent<BattlefieldScript>().clearReticles();
        // The stored coordinate list itself is passed along with both units.
        battlefieldInstance.GetComponent<BattlefieldScript>().talkTo(triggerUnit, secondUnit, coords);
    }

    public void reticleDisplay()
    {
        battlefieldInstance.GetComponent<BattlefieldScript>().showGiveReticle(coords[0], coords[1]);
    }




}
