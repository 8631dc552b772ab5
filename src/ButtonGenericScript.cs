/*
 * Drives a general UI button that shows and hides itself through a CanvasGroup, passes its index
 * to a sub-menu on click, and shows a tooltip on hover. The tooltip text is built from a name and
 * info string given through passData or updateData, and is written only once per new set of data.
 * When mustPassDataToShowTooltip is off, the tooltip is fetched in Start and shown with whatever
 * text it already holds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonGenericScript : MonoBehaviour
{
    public GameObject thisButton;
    public GameObject tooltip;
    public TextMeshProUGUI btnText;
    public CanvasGroup cg;

    public int num = -1;
    public SubMenuScript subMenuScript;

    /// <summary>
    /// When false, the tooltip does not wait for passData, and this script never sets its text.
    /// </summary>
    public bool mustPassDataToShowTooltip = true;
    /// <summary>
    /// Lets each hover show the tooltip only once, until a mouse-out allows the next show.
    /// </summary>
    private bool mousedOffButtonPostTooltip = true;

    private TooltipScript toolTipScript;
    private string buttonName;
    private string buttonInfo;

    private bool passedData = false;
    private bool hasSetText = false;

    private void Start()
    {
        if (mustPassDataToShowTooltip == false)
        {
            if (tooltip != null)
            {
                toolTipScript = tooltip.GetComponent<TooltipScript>();
            }
        }
    }

    /// <summary>
    /// The first call stores the data and caches the tooltip component. Later calls go to
    /// updateData so the text is rebuilt on the next hover. A null info keeps the earlier info
    /// string.
    /// </summary>
    public void passData(string _buttonName, string _buttonInfo = null)
    {
        if (passedData == true)
        {
            updateData(_buttonName, _buttonInfo);
        }
        else
        {
            buttonName = _buttonName;

            if (_buttonInfo != null)
            {
                buttonInfo = _buttonInfo;
            }

            if (tooltip != null)
            {
                toolTipScript = tooltip.GetComponent<TooltipScript>();
            }
            passedData = true;
        }
    }

    public void updateData(string _buttonName, string _buttonInfo)
    {
        buttonName = _buttonName;

        if (_buttonInfo != null)
        {
            buttonInfo = _buttonInfo;
        }

        // Makes createTooltip rewrite the tooltip text on the next hover.
        hasSetText = false;
    }

    public void setBtnText(string newBtnText)
    {
        btnText.text = newBtnText;
    }

    public string getBtnText()
    {
        return btnText.text;
    }

    private void createTooltip()
    {
        if (toolTipScript != null)
        {
            if (hasSetText == false)
            {
                if (mustPassDataToShowTooltip == true)
                {
                    // Name and info are joined with a pipe, so "Attack" and "Hits hard" give
                    // "Attack|Hits hard". A null info gives "Attack|", because string
                    // concatenation treats null as empty.
                    toolTipScript.setText(buttonName + "|" + buttonInfo);
                    hasSetText = true;
                }
            }

            toolTipScript.show();
        }
    }

    public void mousedOver()
    {
        if (passedData == true || mustPassDataToShowTooltip == false)
        {
            if (mousedOffButtonPostTooltip == true)
            {
                createTooltip();
                mousedOffButtonPostTooltip = false;
            }
        }
    }
    public void mousedOut()
    {
        if (toolTipScript != null)
        {
            if (passedData == true || mustPassDataToShowTooltip == false)
            {
                toolTipScript.hide();
                mousedOffButtonPostTooltip = true;
            }
        }
    }

    public void buttonClicked()
    {
        if (subMenuScript != null)
        {
            Logger.Log("   subMenuScript isn't null!");
            subMenuScript.clickedButton(num);
        }

        // The tooltip is hidden only if data was passed; otherwise an error is logged and the
        // tooltip is left as it is.
        if (toolTipScript != null)
        {
            if (passedData == true)
            {
                toolTipScript.hide();
            }
            else
            {
                Logger.Log("   ERROR: haven't passed button data!");
            }
        }
    }

    public void show()
    {
        if (cg != null)
        {
            cg.alpha = 1;
            cg.interactable = true;
            cg.blocksRaycasts = true;
        }
        else
        {
            Logger.Log("   ERROR: button CanvasGroup is null!");
        }
    }

    public void hide()
    {
        if (cg != null)
        {
            cg.alpha = 0;
            cg.interactable = false;
            cg.blocksRaycasts = false;
        }
        else
        {
            Logger.Log("   ERROR: button CanvasGroup is null!");
        }
    }
}
