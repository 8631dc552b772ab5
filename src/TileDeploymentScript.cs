/*
 * Deployment slot: passData fixes its slot ID, grid position, owning army and army colour, and
 * passUnitData places or removes a unit, showing or hiding its portrait. A click that is not over
 * UI reports the slot ID to BattlefieldScript. A hover reports the coordinates and, when the slot
 * holds a unit, opens that unit's tooltip. Leaving the slot clears the tooltips.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


public class TileDeploymentScript : MonoBehaviour {

    public int tileID;
    public GameObject portraitObject;
    private BattlefieldScript battlefieldScript;
    private LoadedCharacter unitData;
    public int forArmy;
    public int coordY;
    public int coordX;

    /// <summary>
    /// Position index that BattlefieldScript derives from the coordinates. It is handed to the
    /// tooltip call.
    /// </summary>
    public int spacePos;

    private string armyColor;

    private bool mousedOver;
    
    
    
    public void passData(BattlefieldScript _battlefieldScript, int tileNum, int atCoordY, int atCoordX, int forPlayer, string _armyColor) {
        
        tileID = tileNum;
        coordY = atCoordY;
        coordX = atCoordX;
        forArmy = forPlayer;
        armyColor = _armyColor;

        battlefieldScript = _battlefieldScript;
        // battlefieldScript must be assigned before this line, because it supplies the position
        // index.
        spacePos = battlefieldScript.getVectorPosFromCoords(atCoordY, atCoordX);

    }

    public void passUnitData(LoadedCharacter _unitData) {
        unitData = _unitData;
        // Passing null empties the slot.
        if (unitData != null)
        {
            Logger.Log("   deployment tile " + tileID + " at " + coordY + " , " + coordX + " now contains unit " + unitData.getName() + "!");
            // The portrait is shown or hidden through CanvasGroup alpha (1 or 0) rather than by
            // deactivating it.
            portraitObject.GetComponent<CanvasGroup>().alpha = 1;
            // The portrait is drawn with the unit's default expression and tinted with this slot's
            // army colour.
            portraitObject.GetComponent<PortraitScript>().newPortrait(unitData.portrait, unitData.defaultFacialExpression, armyColor, "", false);
        }
        else
        {
            Logger.Log("   deployment tile " + tileID + " at " + coordY + " , " + coordX + " cleared of deployed units.");
            portraitObject.GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    public LoadedCharacter getUnitData()
    {
        return unitData;
    }

    public int getUnitUniqueID()
    {
        // An empty slot reports -1.
        int retVal = -1;
        if (unitData != null)
        {
            retVal = unitData.uniqueID;
        }
        return retVal;
    }

    private void OnMouseDown()
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        { //don't allow clicks to pass through UI
            tileClicked();
        }
    }

    private void OnMouseOver() {
        if (mousedOver == false)
        {
            // If the pointer is over UI on the first hover frame, mousedOver stays false, so the
            // display is tried again on the next frame.
            if (!EventSystem.current.IsPointerOverGameObject())
            { //don't allow clicks to pass through UI
                tileDisplay();
                battlefieldScript.overCoords(coordY, coordX);
                mousedOver = true;
            }
        }
    }

    private void OnMouseExit() {
        // Leaving the tile goes through the public clearTile, which other code can also call to
        // reset the hover state.
        clearTile();
    }

    public void clearTile() {
        battlefieldScript.clearTooltips();
        mousedOver = false;
    }

    public void tileClicked() {
        battlefieldScript.deploymentTileClicked(tileID);
    }

    public void tileDisplay() {
        if (unitData != null)
        {
            // The tooltip text depends on whether the unit's army is human-controlled. The
            // item-sack flag is passed along as well.
            battlefieldScript.createCharTooltip(Util.getUnitTooltipText(unitData, battlefieldScript.isCharacterHumanControlled(unitData.unitArmy)),
                unitData.moveType, unitData.category, unitData.inventory, null, gameObject.transform, spacePos, unitData.isItemSack);
        }
    }

}
