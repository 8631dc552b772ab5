/*
 * Drives one row of the campaign editor list. passData fills the label and the optional tooltip
 * icon. The click handlers send the row's slotType and num to the owning CampaignEditor through
 * clickedSlot, and clone and delete requests differ from an open request only by a "Clone " or
 * "Delete " prefix on the type. show and hide work through the row's CanvasGroup, so the
 * GameObject stays active while hidden.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using Steamworks;


public class CampaignEditorSlotScript : MonoBehaviour
{
    public CampaignEditor campaignEditorScript;
    /// <summary>
    /// Index sent back with every click, so the editor can tell which entry of this slotType was
    /// chosen.
    /// </summary>
    public int num;
    public string slotType = "";
    /// <summary>
    /// Both flags are read when passData runs, and showClone is read again on each clone click, so
    /// changes made later still affect clicks.
    /// </summary>
    public bool showIcon = true;
    public bool showClone = true;

    public TextMeshProUGUI nameText;
    public CanvasGroup cg;
    public CanvasGroup clonerCG;
    public IconScript attachedIcon;

    public void passData(string slotName, string iconTooltipTitle, string iconTooltipText)
    {
        nameText.text = slotName;

        if (attachedIcon != null)
        {
            if (showIcon == false)
            {
                attachedIcon.showHide(false);
            }
            else
            {
                // The icon is shown when either field has text. A null string compares unequal to
                // "", so null also counts as content here.
                if (iconTooltipTitle != "" || iconTooltipText != "")
                {
                    attachedIcon.changeTooltip(iconTooltipTitle, iconTooltipText);
                    attachedIcon.showHide(true);
                }
                else
                {
                    attachedIcon.showHide(false); //nothing to show
                }
            }
        }


        // This only hides the cloner. When showClone is true, passData leaves clonerCG as it was
        // set in the scene.
        if (showClone == false)
        {
            clonerCG.alpha = 0;
            clonerCG.interactable = false;
            clonerCG.blocksRaycasts = false;
        }
    }

    public void clickedOpen() //Used when clicked
    {
        campaignEditorScript.clickedSlot(slotType, num);
    }

    public void clickedClone()
    {
        // With cloning off, a clone click sends the same request as clickedOpen.
        if (showClone)
        {
            campaignEditorScript.clickedSlot("Clone " + slotType, num);
        }
        else
        {
            campaignEditorScript.clickedSlot(slotType, num);
        }
    }

    public void clickedDelete()
    {
        campaignEditorScript.clickedSlot("Delete " + slotType, num);
    }

    public void show()
    {
        // All three properties change together, so a shown row both draws and takes clicks, and a
        // hidden one does neither.
        cg.alpha = 1;
        cg.interactable = true;
        cg.blocksRaycasts = true;
    }

    public void hide()
    {
        cg.alpha = 0;
        cg.interactable = false;
        cg.blocksRaycasts = false;
    }

}
