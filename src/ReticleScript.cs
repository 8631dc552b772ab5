/*
 * Configures one targeting reticle. passData stores the reticle's grid coordinates and attack
 * figures, then fills the damage, hit-chance and status labels and toggles the two icon objects.
 * What it shows depends on whether damage display is on and on the element. The status icon is
 * loaded by name from Resources. getAdjustedFacing maps a facing through the reticle's rotatedTo
 * angle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Steamworks;



public class ReticleScript : MonoBehaviour {

    private GameObject battlefieldInstance;
    private char bulletPoint = 'ŉ';
    public int coordY;
    public int coordX;
    private int dmg;
    private int hitPercent;
    private string element;
    private string affecting;
    public GameObject affectingSprite;
    public GameObject hitSprite;
    public TextMeshPro affectingTextField;
    public TextMeshPro dmgTextField;
    public TextMeshPro hitTextField;
    /// <summary>
    /// Rotation in degrees. getAdjustedFacing reacts only to 90, -90, 180 and -180; any other value
    /// returns the facing unchanged.
    /// </summary>
    public int rotatedTo;
    private bool mousedOver;

    public void passData(GameObject theParent, int atCoordY, int atCoordX, bool displayDmgInReticles, int dmgAmt, int accuracy,
        string elem, string affects, string currStatus) {
        coordY = atCoordY;
        coordX = atCoordX;
        dmg = dmgAmt;
        hitPercent = accuracy;
        element = elem;
        affecting = affects;

        if (displayDmgInReticles) {
            // Movement, creation and untargeted actions show no numbers or icons, the same as when
            // damage display is off.
            if (element == "Move" || element == "Create" || element == "No Target") {
                dmgTextField.text = "";
                hitTextField.text = "";
                affectingTextField.text = "";
                affectingSprite.SetActive(false);
                hitSprite.SetActive(false);
            } else if (element == "Shield") {
                // Shield amounts are shown as gains: 5 becomes "+5", while -3 keeps its own sign
                // as "-3".
                if (dmgAmt >= 0) {
                    dmgTextField.text = "+" + dmgAmt;
                } else {
                    dmgTextField.text = dmgAmt.ToString();
                }
                hitTextField.text = hitPercent.ToString() + "%";
                affectingTextField.text = currStatus;
                changeAffectingSymbol();
                hitSprite.SetActive(true);
            } else {
                // For other elements a positive amount is shown as a loss, so 12 becomes "-12",
                // and a negative amount flips to a plus, so -4 becomes "+4".
                if (dmgAmt >= 0) {
                    dmgTextField.text = "-" + dmgAmt;
                } else {
                    dmgTextField.text = "+" + Mathf.Abs(dmgAmt);
                }
                hitTextField.text = hitPercent.ToString() + "%";
                affectingTextField.text = currStatus;
                changeAffectingSymbol();
                hitSprite.SetActive(true);
            }
        } else {
            dmgTextField.text = "";
            hitTextField.text = "";
            affectingTextField.text = "";
            affectingSprite.SetActive(false);
            hitSprite.SetActive(false);
        }
    }

    private void changeAffectingSymbol() {
        // The sprite path is built from the affecting string. When no asset has that name, the
        // icon is hidden rather than left showing an earlier sprite.
        Sprite theSprite = Resources.Load<Sprite>("UI Sprites/Status Icons/" + affecting);
        if (theSprite != null) {
            affectingSprite.GetComponent<SpriteRenderer>().sprite = theSprite;
            affectingSprite.SetActive(true);
        } else {
            affectingSprite.SetActive(false);
        }
    }

    private string getAdjustedFacing(string forFacing) {
        string retVal = forFacing;

        // 90 and -90 turn the facing in opposite directions through the same helper's flag, and a
        // half turn either way takes the opposite facing.
        if (rotatedTo == 90) {
            retVal = Util.getTurnedFacing(forFacing, false);
        } else if (rotatedTo == -90) {
            retVal = Util.getTurnedFacing(forFacing, true);
        } else if (Mathf.Abs(rotatedTo) == 180) {
            retVal = Util.getOppositeFacing(forFacing);
        }

        return retVal;
    }
}
