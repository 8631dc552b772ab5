/*
 * One button on the deployment screen for a single character. passData shows the portrait and
 * caches the data, and hovering shows a unit tooltip. A left click tints the button green and
 * reports the character to the deployment screen, and a right click while hovering opens the
 * character screen. passData must run first; mousedOver only logs an error without it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitDeployButtonScript : MonoBehaviour
{
    private DeploymentScreenScript deploymentScript;
    public GameObject thisButton;
    public int num;

    public GameObject portraitObject;
    public GameObject tooltip;

    private TooltipUnitScript toolTipScript;

    private LoadedCharacter unitData;
    private bool passedData, hasSetText, overButton;
    private bool mousedOffButtonPostTooltip = true; // necessary to avoid going to skirmish screen after leaving tooltip while dragging and dropping
    public bool unitDeployed = false;

    public int unitUniqueID = -1;

    /// <summary>
    /// Only "red" marks the unit as deployed, and nothing here sets it back to false. Red, green
    /// and white are opaque; any other name leaves new Color() as all zeros, which is fully
    /// transparent black.
    /// </summary>
    public void tintBG(string colorName)
    {
        Image bgImg = thisButton.GetComponent<Image>();
        Color newCol;
        newCol = new Color();
        if (colorName == "red")
        {
            newCol.r = 1;
            newCol.b = 0;
            newCol.g = 0;
            newCol.a = 1;
            unitDeployed = true;
            bgImg.color = newCol;
        }
        if (colorName == "green")
        {
            newCol.r = 0;
            newCol.b = 0;
            newCol.g = 1;
            newCol.a = 1;
        }
        else if (colorName == "white")
        {
            newCol.r = 1;
            newCol.b = 1;
            newCol.g = 1;
            newCol.a = 1;
        }
        bgImg.color = newCol;
    }

    public void show()
    {
        this.gameObject.SetActive(true);
    }
    public void hide()
    {
        this.gameObject.SetActive(false);
    }

    public void passData(DeploymentScreenScript _deploymentScript, LoadedCharacter _unitData, string color, int number)
    {
        deploymentScript = _deploymentScript;
        unitData = _unitData;
        unitUniqueID = unitData.uniqueID;
        num = number;
        // Resets the step count to 0 on the LoadedCharacter passed in, and only if it already has
        // that stat.
        if (unitData.stats.ContainsKey("Steps Taken"))
            unitData.stats["Steps Taken"] = 0;

        PortraitScript portraitScript = portraitObject.GetComponent<PortraitScript>();
        portraitScript.newPortrait(unitData.portrait, unitData.defaultFacialExpression, color, "", false);
        if (tooltip != null)
        {
            toolTipScript = tooltip.GetComponent<TooltipUnitScript>();
        }
        // Clearing hasSetText makes the next hover build the tooltip text and move icon once for
        // the new character, then reuse them.
        hasSetText = false;
        passedData = true;
    }

    private void createTooltip()
    {
        if (toolTipScript != null)
        {

            if (!hasSetText)
            {
                if (unitData != null)
                {
                    string tooltipText = Util.getUnitTooltipText(unitData, true);

                    toolTipScript.setText(tooltipText);
                    toolTipScript.setMoveIcon(unitData.moveType, unitData.category);
                    hasSetText = true;
                }
            }
            toolTipScript.show();
        }
    }

    public void mousedOver()
    {
        overButton = true;

        if (passedData)
        {
            // The tooltip opens only on the first mouse-over after a mouse-out; the flag starts
            // true and mousedOut sets it true again.
            if (mousedOffButtonPostTooltip)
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
        if (toolTipScript != null && passedData)
        {
            toolTipScript.hide();
            mousedOffButtonPostTooltip = true;
        }
    }

    public void buttonClicked()
    {
        // If this runs on a frame where the right button went down, it does nothing. Update
        // handles that case by opening the character screen while the pointer is over the button.
        bool leftClick = !Input.GetMouseButtonDown(1);
        if (leftClick)
        {
            Logger.Log("clicked on UnitDeployButton for " + unitData.getName());
            tintBG("green");
            deploymentScript.clickedUnit(unitData);
        }

    }

    private void Update()
    {
        if (overButton)
        {
            if (Input.GetMouseButtonDown(1)) //  if it's a right-click
            {

                if (unitData != null)
                {
                    deploymentScript.showCharacterScreen(unitData);
                }
            }
        }
    }
}
