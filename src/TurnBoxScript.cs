using UnityEngine;
using TMPro;

/* 
 * This script controls how the TurnBox, which features information about what is going
 * on in the battle and when the player's turn has started/ended, appears on screen.
 * 
 */ 
public class TurnBoxScript : MonoBehaviour
{
    private ControllerScript controllerScript;
    public MenuHolderScript menuHolderScript;
    public TextMeshProUGUI boxText;
    public TextMeshProUGUI clickText;
    public Sprite bgSprite;
    public GameObject saveButton, proceedButton;
    public BannerScript bannerVertL, bannerVertR;
    private int armyPalette, selfDestructCounter;
    private bool shouldSelfDestruct;

    public void show()
    {
        menuHolderScript.playAppearAnim();
    }

    public void hide()
    {
        menuHolderScript.playDisappearAnim();
    }

    /// <summary>
    /// The selfDestruct countdown is set to 40 frames, so the box is hidden after 40 Update calls,
    /// whatever the frame rate.
    /// </summary>
    public void passData(string text, string armyColor, bool selfDestruct, bool showSaveButton, bool showStartTurnButton, ControllerScript _controllerScript)
    {
        boxText.text = text;
        saveButton.SetActive(showSaveButton);
        proceedButton.SetActive(showStartTurnButton);
        bannerVertL.changeColor(armyColor);
        bannerVertR.changeColor(armyColor);
        shouldSelfDestruct = selfDestruct;
        selfDestructCounter = 40;
        controllerScript = _controllerScript;
    }

    public void hideSaveButton()
    {
        saveButton.SetActive(false);
    }

    /// <summary>
    /// Changes only the message and leaves the buttons, banners and countdown as they are.
    /// </summary>
    public void updateText(string text) // used for the cpu turns paradigm
    {
        boxText.text = text;
    }

    public void showClickText()
    {
        if (clickText != null)
        {
            clickText.text = "Click to continue.";
        }
    }

    public void hideClickText()
    {
        if (clickText != null)
        {
            clickText.text = "";
        }
    }

    // functions to help with calling from buttom
    public void boxClicked()
    {
        // TurnBox clicking method only works with the new-school paradigm
        if (controllerScript != null)
        {
            Logger.Log("clicked TurnBox!");
            controllerScript.hideTurnBox();
        }
    }

    private void Update()
    {
        if (shouldSelfDestruct)
        {
            selfDestructCounter--;
            // The check is for exactly 0, so hideTurnBox fires once. The counter keeps going
            // negative afterwards.
            if (selfDestructCounter == 0)
            {
                controllerScript.hideTurnBox();
            }
        }
    }
}
