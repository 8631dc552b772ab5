/*
 * Fills and shows a panel describing one battlefield space: terrain name, coordinates, elevation,
 * any damage with its element icon, and up to six stat modifiers with icons. setText writes all of
 * this in one call, hiding parts whose inputs are missing or whose UI fields are not assigned, and
 * records the coordinates it showed. show and hide toggle the panel, using a MenuHolderScript's
 * animations when one is attached.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

public class TerrainInspectorScript : MonoBehaviour
{
    public CanvasGroup cg;
    public GameObject menuHolder;
    /// <summary>
    /// Guards show so the fade-in plays only once until hide is called.
    /// </summary>
    bool showing = false;

    public TextMeshProUGUI terrainText; 
    public TextMeshProUGUI coordsText;
    public TextMeshProUGUI elevText;
    public TextMeshProUGUI damageText;
    public Image elementIcon;

    public CanvasGroup statModWindowCG;
    public TextMeshProUGUI statTextBox1;
    public TextMeshProUGUI statTextBox2;
    public TextMeshProUGUI statTextBox3;
    public TextMeshProUGUI statTextBox4;
    public TextMeshProUGUI statTextBox5;
    public TextMeshProUGUI statTextBox6;
    public Image statIcon1;
    public Image statIcon2;
    public Image statIcon3;
    public Image statIcon4;
    public Image statIcon5;
    public Image statIcon6;

    /// <summary>
    /// The coordinates last passed to setText, stored as given, including null; they are -1,-1
    /// until the first call.
    /// </summary>
    public List<int> lastCoords = new List<int> {-1, -1};

    public void setText(string terrainType, List<int> coords, int elev, int damage, string element, List<SpaceStatMod> statModifiers)
    {
        terrainText.text = terrainType;
        elevText.text = elev.ToString();

        // Unknown terrain also hides its elevation.
        if (terrainType == "???")
        {
            elevText.text = "?";
        }

        if (coords != null && coordsText != null)
        {
            // coords[0] is shown as Y and coords[1] as X, so [2, 5] reads "Y2,X5".
            coordsText.text = "Y" + coords[0] + ",X" + coords[1];
        }

        // if this function sent values, show the slot behind the elevation icon
        if (damageText != null && elementIcon != null)
        {
            // Both a positive damage value and a non-null element are needed; otherwise the number
            // is blanked and the icon hidden.
            if (damage > 0 && element != null)
            {
                damageText.text = damage.ToString();

                // load element icon sprite
                Sprite origIcon = Resources.Load<Sprite>("UI Sprites/Skill Icons/" + element);
                elementIcon.sprite = origIcon;
                elementIcon.enabled = true;

            }
            else
            {
                damageText.text = "";
                elementIcon.enabled = false;
            }
        }

        // if the display window for total terrain stat mod exists, update it
        if (statModWindowCG != null)
        {
            if (statModifiers != null)
            {
                if (statModifiers.Count > 0)
                {
                    statModWindowCG.alpha = 1f;

                    // format the textboxes and related images with sprites and text
                    List<TextMeshProUGUI> texts = new List<TextMeshProUGUI> {statTextBox1, statTextBox2, statTextBox3, statTextBox4, statTextBox5, statTextBox6};
                    // There are six fixed slots; modifiers beyond the sixth are not shown.
                    List<Image> icons = new List<Image> {statIcon1, statIcon2, statIcon3, statIcon4, statIcon5, statIcon6};

                    for (int i = 0; i < icons.Count; i++)
                    {
                        // if this slot needs to be used...
                        if (i < statModifiers.Count)
                        {
                            string statIconName = statModifiers[i].statName;

                            // Damage and Drain swap their sign for display: an amount of -3 shows
                            // "+3" with the Health or Energy icon, while 2 shows "-2".
                            if (statModifiers[i].statName == "Damage")
                            {
                                // if the terrain deals MORE damage than an additional -1, treat it as healing instead, and show a plus instead of a minus
                                statIconName = "Health";

                                if (statModifiers[i].amount < -1)
                                {
                                    texts[i].text = "+" + Mathf.Abs(statModifiers[i].amount);
                                }
                                else
                                {
                                    texts[i].text = "-" + statModifiers[i].amount;
                                }
                            }
                            else if (statModifiers[i].statName == "Drain")
                            {
                                // if the terrain deals MORE energy drain than an additional -1, treat it as energy replenish instead, and show a plus instead of a minus
                                statIconName = "Energy";

                                if (statModifiers[i].amount < -1)
                                {
                                    texts[i].text = "+" + Mathf.Abs(statModifiers[i].amount);
                                }
                                else
                                {
                                    texts[i].text = "-" + statModifiers[i].amount;
                                }
                            }
                            else
                            {
                                // Other stats keep their sign: 2 shows "+2", 0 shows "+0" and -2
                                // shows "-2".
                                if (statModifiers[i].amount > -1)
                                {
                                    texts[i].text = "+" + statModifiers[i].amount;
                                }
                                else
                                {
                                    texts[i].text = statModifiers[i].amount.ToString();
                                }
                            }



                            // The icon name is the stat name, except for Damage and Drain, which
                            // were mapped to Health and Energy above.
                            icons[i].sprite = Resources.Load<Sprite>("UI Sprites/Status Icons/" + statIconName);
                            icons[i].enabled = true;
                        }
                        else  // hide this slot
                        {
                            texts[i].text = "";
                            icons[i].enabled = false;
                        }
                    }
                }
                else  // hide the window
                {
                    // An empty list hides the window through alpha only; slot text from the
                    // previous call stays in place.
                    statModWindowCG.alpha = 0f;
                }
            }
            else  // hide the window
            {
                statModWindowCG.alpha = 0f;
            }
        }

        lastCoords = coords;
    }


    public void show()
    {
        if (showing == false)
        {
            cg.alpha = 1f;
            // menuHolder is optional; without it, the panel simply appears.
            if (menuHolder != null) { menuHolder.GetComponent<MenuHolderScript>().playFadeInAnim(); }
            showing = true;
        }
    }

    public void hide()
    {
        if (menuHolder != null)
        {
            // With a holder, alpha stays at 1 and the hiding is handed to playDisappearAnim.
            cg.alpha = 1f;
            menuHolder.GetComponent<MenuHolderScript>().playDisappearAnim();
        }
        else
        {
            cg.alpha = 0f;
        }

        // Reset in both cases, so the next show plays the fade-in again.
        showing = false;
    }
}
