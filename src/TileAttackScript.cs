/*
 * Clickable attack-target tile: passData stores the attacker, skill and damage figures plus a
 * reticle pattern turned to the attack direction, and the mouse handlers forward them to
 * BattlefieldScript. Hovering shows the reticle preview and a sword cursor once per entry, leaving
 * clears it, and a right click cancels. An attack fires only when the press and the release both
 * happen on the tile without leaving it in between, and the press was not over UI. A dummy tile
 * keeps its visuals but ignores all mouse input.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;


//handles attack targeting tiles by calling the BattlefieldScript's appropriate functions. 

public class TileAttackScript : MonoBehaviour {

    private BattlefieldScript battlefieldScript; //setReference

    private bool isDummy = false;
    public int coordY;
    public int coordX;
    private int cost;
    private int attackerID;
    private int attackerArmy;
    private int attackerCoordY;
    private int attackerCoordX;
    private int distancePastMin;
    private int attackerElev;
    private int baseDmg;
    private List<BonusDmg> bonusDmg;
    private int baseAccuracy;
    private string direction;
    private int ignoreStatFXRes;
    private LoadedCharacter unitData;
    private Attack skillData;
    private bool displayDmg = true;
    private List<List<string>> reticlePattern = new List<List<string>>();
    private bool causesHeavy; //currently, Heavy is the only status effect that can be applied at range.
    private int patternSize;
    public ParticleSystem mouseOverParticles;
    private bool mousedOver;
    private bool mousedDown;
    public int tileElev = -1;

    public void passData(GameObject theParent, int toCoordY, int toCoordX, List<int> startCoords, int atkCost, 
        LoadedCharacter attackerData, string dir, bool _displayDmg, int dmg, List<BonusDmg> _bonusDmg, int accuracy, int distPastMin, 
        int attackerElevation, List<List<string>> reticlePattern2D, int _ignoreStatFXRes, Attack _skillData, int atElev)
    {
        // The BattlefieldScript is looked up once here and cached, so passData must run before any
        // mouse event reaches the tile.
        battlefieldScript = theParent.GetComponent<BattlefieldScript>();
        coordY = toCoordY;
        coordX = toCoordX;
        // startCoords is read as [y, x] and must hold at least two entries.
        attackerCoordY = startCoords[0];
        attackerCoordX = startCoords[1];
        cost = atkCost;
        unitData = attackerData;
        direction = dir;
        ignoreStatFXRes = _ignoreStatFXRes;
        baseDmg = dmg;
        bonusDmg = _bonusDmg;
        baseAccuracy = accuracy;
        distancePastMin = distPastMin;
        attackerElev = attackerElevation;
        displayDmg = _displayDmg;
        tileElev = atElev;

        //adjust reticlePattern based on dir:
        reticlePattern = Util.rotatePattern(reticlePattern2D, direction);

        skillData = _skillData;
        // skillData must be non-null. The scan stops at the first status effect named exactly
        // "Heavy", and the resulting flag is passed only to the reticle preview.
        foreach (StatusEffect aStatusEffect in skillData.statusEffects)
        {
            if (aStatusEffect.name == "Heavy")
            {
                causesHeavy = true;
                break;
            }
        }
    }

    //mark this tileAttack as a dummy (for when it's out of stamina but needs its visuals)
    public void markAsDummy()
    {
        isDummy = true;
    }

    /// <summary>
    /// Debug helper that logs each row of the rotated pattern as space-separated cells.
    /// </summary>
    private void displayPattern()
    {
        Logger.Log("Displaying reticle pattern for tile at " + this.coordY + " , " + this.coordX + "; direction: " + direction);
        for (int i = 0; i < this.reticlePattern.Count; i++)
        {
            string rowStr = "";
            for (int j = 0; j < this.reticlePattern[i].Count; j++)
            {
                string aChar = this.reticlePattern[i][j];
                rowStr = rowStr + aChar + " ";
            }
            Logger.Log("   reticlePattern[" + i + "] = " + rowStr);
        }
    }

    public string getFacing()
    {
        return direction;
    }

    private void OnMouseOver()
    {
        if (!isDummy)
        {
            // OnMouseOver fires every frame, so the flag limits the preview and cursor change to
            // the first frame of each hover.
            if (mousedOver == false)
            {
                reticleDisplay();
                battlefieldScript.changeCursor("Sword");
                mousedOver = true;
            }
            // The right button is checked on every hover frame, so a right click cancels the
            // targeting without needing a left press.
            if (Input.GetMouseButtonDown(1))
            {
                battlefieldScript.cancelButton();
            }
        }
    }

    private void OnMouseExit()
    {
        if (!isDummy)
        {
            battlefieldScript.mouseOffUnit();
            battlefieldScript.clearReticles();
            // Resetting mousedDown here means a press that drags off the tile before release no
            // longer counts as a click.
            mousedOver = false;
            mousedDown = false;
        }
    }

    private void OnMouseDown()
    {
        // A press over a UI element is ignored, and so is any press on a dummy; either way
        // mousedDown stays false.
        if (!isDummy && !EventSystem.current.IsPointerOverGameObject())
        { //don't allow clicks to pass through UI
            mousedDown = true;
        }

    }

    private void OnMouseUp()
    {
        // Only a release that follows an accepted press fires the attack. The flag is then cleared
        // so one press gives one attack.
        if (mousedDown)
        {
            attackTileClicked();
            mousedDown = false;
        }
    }

    public void attackTileClicked()
    {
        Logger.Log("Mouse clicked on TileAttack at " + this.coordY + " , " + this.coordX);
        // The preview reticles are cleared before the attack is handed off.
        battlefieldScript.clearReticles();
        battlefieldScript.attackTileClicked(coordY, coordX, unitData, cost, direction, baseDmg, distancePastMin, attackerElev, reticlePattern, displayDmg, ignoreStatFXRes, skillData, false, false);
    }

    public void reticleDisplay()
    {
        // The preview also receives bonus damage, base accuracy and the Heavy flag, which the
        // click path does not pass.
        battlefieldScript.showReticles(coordY, coordX, reticlePattern, displayDmg, baseDmg, bonusDmg, baseAccuracy, direction, distancePastMin, attackerElev, causesHeavy, unitData, skillData);
    }

}
