/*
 * One inventory-list button for a single character: it shows that character's portrait, shows a
 * hover tooltip, and hands left and right clicks to the owning ReserveInventoryScript. passData
 * must run first, since it supplies the character, the owner and the tooltip component; hovering
 * before that only logs an error. Tooltip text is built on the first hover and reused until
 * passData is called again. Clicks are found by polling the mouse buttons in Update while the
 * pointer is over the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class UnitInvButtonScript : MonoBehaviour
{

    ReserveInventoryScript reserveInvScript;
    public GameObject thisButton;
    public int num;
    public GameObject portraitObject;
    public CanvasGroup cg;
    public GameObject tooltip;
    TooltipUnitScript toolTipScript;
    LoadedCharacter unitData;
    public int uniqueID;

    bool passedData = false;
    bool hasSetText = false;
    bool overButton = false;
    /// <summary>
    /// Starts true so the first hover shows the tooltip; mousedOver clears it and mousedOut sets it
    /// again, so each hover shows the tooltip at most once.
    /// </summary>
    bool mousedOffButtonPostTooltip = true;
    public void passData(ReserveInventoryScript _reserveInvScript, LoadedCharacter _unitData, string color, int number)
    {

        reserveInvScript = _reserveInvScript;
        unitData = _unitData;
        num = number;
        uniqueID = unitData.uniqueID;

        portraitObject.GetComponent<PortraitScript>().newPortrait(unitData.portrait, unitData.defaultFacialExpression, color, "", false);

        if (tooltip != null)
        {
            toolTipScript = tooltip.GetComponent<TooltipUnitScript>();
        }

        passedData = true;
        // Clearing this makes the next hover rebuild the tooltip text for the newly passed
        // character.
        hasSetText = false;

    }

    public void resetColor()
    {
        thisButton.GetComponent<Image>().color = Util.whiteBase;
    }
    public void grayOut()
    {
        thisButton.GetComponent<Image>().color = Util.grayedOutOpaque;
    }
    public void redOut()
    {
        thisButton.GetComponent<Image>().color = Util.reddedOut;
    }


    void createTooltip()
    {
        if (toolTipScript != null)
        {
            if(hasSetText == false)
            {
                string masteries = Util.concatenateStringList(unitData.masteries, ", ", false, 0);
                // An empty joined list means no masteries, so a fixed sentence replaces the "Can
                // use:" line.
                if(masteries == "")
                {
                    masteries = "Has no equipment masteries.";
                }
                else
                {
                    masteries = "Can use: " + masteries + ".";
                }
                // The "|" separates the name and class from the masteries line in the text given
                // to the tooltip.
                toolTipScript.setText(unitData.getName() + ", " + unitData.charClass + "|" + masteries);
                hasSetText = true;
            }
            toolTipScript.show();
        }
    }



    public void mousedOver()
    {
        overButton = true;
        if (passedData)
        {
            if (mousedOffButtonPostTooltip == true)
            {
                createTooltip();
                mousedOffButtonPostTooltip = false;
            }
        }
        else
        {
            Logger.Log("   ERROR: haven't passed button data!");
        }
    }


    public void mousedOut()
    {
        overButton = false;
        // Only resets the hover flag when a tooltip exists and data was passed.
        if (toolTipScript != null && passedData == true)
        {

            toolTipScript.hide();
            mousedOffButtonPostTooltip = true;
        }
    }


    public void buttonClicked()
    {
        reserveInvScript.showUnitInv(unitData);
    }

    public void rightClicked()
    {
        if(unitData != null)
        {
            reserveInvScript.showCharacterScreen(unitData);
        }
    }


    public void show()
    {
        cg.alpha = 1f;
        cg.interactable = true;
        cg.blocksRaycasts = true;
    }
    public void hide()
    {
        // Turning off interaction and raycasts as well as alpha stops the hidden button from
        // receiving hover or clicks.
        cg.alpha = 0f;
        cg.interactable = false;
        cg.blocksRaycasts = false;
    }



    void Update()
    {
        if (overButton)
        {
            // The right button is tested first, so a frame where both buttons go down opens only
            // the character screen.
            if (Input.GetMouseButtonDown(1))
            {
                rightClicked();
            }else if(Input.GetMouseButtonDown(0))
            {
                buttonClicked();
            }
        }
    }
}
