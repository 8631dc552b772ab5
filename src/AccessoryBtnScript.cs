/*
 * Drives one accessory choice button in character creation. passData fills the button from a
 * PortraitElement and from the portrait's race and palettes, then loads its sprite from Resources
 * and tints it. A click hands the element back to the CreateCharacterScript. The mouse-over
 * handlers and hide fade a white overlay in and out through its CanvasGroup alpha.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AccessoryBtnScript : MonoBehaviour
{
    public CreateCharacterScript createCharScript;

    public CanvasGroup whitenerCG;
    public Image btnImg;
    public TextMeshProUGUI btnText;

    public string type;


    string currFolder = "";
    PortraitValues portraitValues;
    PortraitElement accessoryInfo;
    int armyPalette;

    public void passData(PortraitElement _accessoryInfo, PortraitValues _portraitValues, int _armyPalette)
    {
        gameObject.SetActive(true);

        portraitValues = _portraitValues;
        accessoryInfo = _accessoryInfo;
        armyPalette = _armyPalette;
        // The race segment picks a per-race subfolder under Resources, so an image name resolves
        // relative to that race. currFolder must be set before loadSprite runs.
        currFolder = "UI Sprites/Portraits/" + portraitValues.race + "/";

        btnText.text = accessoryInfo.elementID;

        loadSprite();
    }

    public void hide()
    {
        // Resetting the overlay here means the button comes back unhighlighted when passData
        // reactivates it.
        whitenerCG.alpha = 0f;

        gameObject.SetActive(false);
    }

    void loadSprite()
    {
        // The NONE entry has no image of its own and shows the shared X sprite instead, with no
        // palette swap.
        if (accessoryInfo.elementID != "NONE")
        {
            Logger.Log("running loadSprite() in AccessoryBtnScript for " + type + " accessory " + accessoryInfo.elementID + "; armyPalette = " + armyPalette);

            btnImg.sprite = Resources.Load<Sprite>(currFolder + accessoryInfo.image);

            if (btnImg.enabled == true)
            {
                // Scar or blemish accessories take the portrait's skin palette and then its hair
                // palette, each only when it is above -1. Every other type is recolored with the
                // army palette as clothes, whatever that value is.
                if (type == "ScarBlemish")
                {
                    if (portraitValues.hairPalette > -1 || portraitValues.skinPalette > -1)
                    {
                        if(portraitValues.skinPalette > -1)
                            btnImg.material = PaletteHandler.paletteSwap(btnImg.material, portraitValues.skinPalette, "skin", portraitValues.race, 1f);

                        if (portraitValues.hairPalette > -1)
                            btnImg.material = PaletteHandler.paletteSwap(btnImg.material, portraitValues.hairPalette, "hair", portraitValues.race, 1f);
                    }
                }
                else
                {
                    btnImg.material = PaletteHandler.paletteSwap(btnImg.material, armyPalette, "clothes", portraitValues.race, 1f);   
                }
            }
        }
        else
        {
            btnImg.sprite = Resources.Load<Sprite>("UI Sprites/X");
        }
    }

    public void clicked()
    {
        createCharScript.selectNewAccessory(accessoryInfo);
    }


    //mouse over
    public void mousedOver()
    {
        whitenerCG.alpha = 1f;
    }

    public void mousedOut()
    {
        whitenerCG.alpha = 0f;
    }
}
