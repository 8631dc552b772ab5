/*
 * Give-target tile that stores an item, giver and recipient IDs, and the tile's coordinates. A
 * hover shows the reticle once per entry, a right click cancels, and leaving clears the reticles.
 * A click that is not over UI clears the reticles and tells BattlefieldScript to transfer the item
 * from giver to recipient.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;


//handles Give targeting tiles by calling the BattlefieldScript's appropriate functions. 

public class TileGiveScript : MonoBehaviour {

    private GameObject battlefieldInstance; //setReference
    public Item item;
    public int fromUnit;
    public int toUnit;
    public int coordY;
    public int coordX;
    private bool mousedOver;




    public void passData(GameObject theParent, Item theItem, int unitID, int recipientID, int _coordY, int _coordX) {
        Logger.Log("running passData() in TileGive at " + _coordY + " , " + _coordX);
        // theParent must carry a BattlefieldScript. Every handler fetches it again with
        // GetComponent instead of caching it.
        battlefieldInstance = theParent;
        coordY = _coordY;
        coordX = _coordX;
        item = theItem;
        fromUnit = unitID;
        toUnit = recipientID;
    }

    private void OnMouseOver() {
        if (mousedOver == false) {
            reticleDisplay();
            mousedOver = true;
        }
        // This is checked on every frame the pointer stays over the tile.
        if (Input.GetMouseButtonDown(1)) {
            battlefieldInstance.GetComponent< BattlefieldScript>().cancelButton();
        }
    }

    private void OnMouseExit() {
        battlefieldInstance.GetComponent< BattlefieldScript>().clearReticles();
        mousedOver = false;
    }

    private void OnMouseDown() {
        if (!EventSystem.current.IsPointerOverGameObject()) { //don't allow clicks to pass through UI
            tileClicked();
        }
    }

    public void tileClicked() {
        Logger.Log("Mouse clicked on TileGive at " + this.coordY + " , " + this.coordX);
        battlefieldInstance.GetComponent< BattlefieldScript>().clearReticles();
        // The transfer uses unit IDs, not unit objects.
        battlefieldInstance.GetComponent< BattlefieldScript>().transferItemTo(fromUnit, toUnit, item);
    }

    public void reticleDisplay()
    {
        battlefieldInstance.GetComponent< BattlefieldScript>().showGiveReticle(coordY, coordX);
    }



}
