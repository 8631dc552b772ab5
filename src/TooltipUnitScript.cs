/*
 * Drives the unit tooltip. setText fills the title, subtitle and body lines from a '|'-separated
 * string, and setMoveIcon sets or hides the movement icon. displayItems shows up to five item
 * images, loading custom PNGs from the current campaign's folder when needed. The CanvasGroup is
 * private and only looked up at the end of setText, so show and hide do nothing until setText has
 * run once. The size and corner helpers let callers place the tooltip on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;



/* 
 * This script controls how the Tooltip, which appears when the player
 * hovers over a menu button or action, appears on screen.
 * 
 */ 
public class TooltipUnitScript : MonoBehaviour
{
    public TextMeshProUGUI titleTextBox, subtitleTextBox, bodyTextBox1, bodyTextBox2, bodyTextBox3, bodyTextBox4;
    public Image bg;
    public Image changeableIcon1, changeableIcon2, changeableIcon3, changeableIcon4;
    private CanvasGroup tooltipCG;
    public CanvasGroup itemDisplayerCG;
    public Image itemImg1, itemImg2, itemImg3, itemImg4, itemImg5;
    public RectTransform rectTransform;

    public void setMoveIcon(string moveType, string category)
    {
        if (changeableIcon3 != null)
        {
            // Only units of category "character" show a movement icon; for any other category it
            // is hidden and its sprite left unchanged.
            if (category != "character") {
                changeableIcon3.enabled = false;
                return;
            }
            changeableIcon3.enabled = true;
            if (moveType != "Land")
            {
                Sprite moveIconSprite = Resources.Load<Sprite>("UI Sprites/Status Icons/" + moveType);
                changeableIcon3.sprite = moveIconSprite;
            } else {
                changeableIcon3.sprite = Resources.Load<Sprite>("UI Sprites/Status Icons/Movement");
            }
        }
    }

    public void show()
    {
        if (tooltipCG != null)
        {
            tooltipCG.alpha = 1;
        }
    }

    public void hide()
    {
        if (tooltipCG != null)
        {
            tooltipCG.alpha = 0;
        }
    }

    public void displayItems(List<Item> items)
    {
        // The strip starts hidden and is shown only for a non-empty list. Slots 0 to 4 take items
        // in list order, items past the fifth are not shown, and slots with no item are made
        // transparent.
        itemDisplayerCG.alpha = 0;
        if (items != null)
        {
            if (items.Count > 0)
            {
                itemDisplayerCG.alpha = 1;
                List<Image> images = new List<Image>();
                images.Add(itemImg1);
                images.Add(itemImg2);
                images.Add(itemImg3);
                images.Add(itemImg4);
                images.Add(itemImg5);

                for (int i = 0; i < 5; i++)
                {
                    if (i < items.Count)
                    {
                        if (items[i].image != null)
                        {
                            // An image name prefixed "Custom/" names a PNG file under the current
                            // campaign's Item Images folder; other names load from Resources under
                            // UI Sprites/Item Icons.
                            if (items[i].image.Contains("Custom/"))
                            {
                                string pngName = items[i].image.Replace("Custom/", "");
                                string filePath = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/Item Images/" + pngName + ".png";

                                // fork for non-Windows OS
                                filePath = filePath.Replace("\\", "/");
                                Logger.Log("searching for custom item graphic at " + filePath);
                                if (System.IO.File.Exists(filePath))
                                {
                                    Sprite spriteToWriteOver = images[i].sprite;
                                    // The new texture starts at the size of the slot's current
                                    // sprite texture, and LoadImage then resizes it to the PNG's
                                    // own dimensions. The new sprite covers the whole texture and
                                    // reuses the old sprite's pivot value.
                                    Texture2D newTexture = new Texture2D(spriteToWriteOver.texture.width, spriteToWriteOver.texture.height);
                                    byte[] fileData = System.IO.File.ReadAllBytes(filePath);
                                    newTexture.LoadImage(fileData);
                                    images[i].sprite = Sprite.Create(newTexture, new Rect(0.0f, 0.0f, newTexture.width, newTexture.height), spriteToWriteOver.pivot);
                                }
                                else
                                {
                                    Logger.Log("ERROR: file not found!");
                                    // A missing file falls back to the _NotFound placeholder
                                    // instead of keeping the old image.
                                    images[i].sprite = Resources.Load<Sprite>("UI Sprites/Item Icons/_NotFound");

                                }
                            }
                            else
                            {
                                images[i].sprite = Resources.Load<Sprite>("UI Sprites/Item Icons/" + items[i].image);
                            }
                            images[i].color = Util.whiteBase;
                        }

                        // Catches Resources.Load returning null for an unknown name, and also a
                        // slot that still has no sprite when the item's image is null.
                        if (images[i].sprite == null)
                        {
                            images[i].sprite = Resources.Load<Sprite>("UI Sprites/Item Icons/_NotFound");
                        }

                    }
                    else
                    {
                        images[i].color = Util.alphaZero;
                    }
                }
            }
        }
    }

    public Vector3[] getWorldCorners()
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        return corners;
    }

    public Vector3 getWorldPosition()
    {
        return rectTransform.TransformPoint(rectTransform.localPosition);
    }

    public float getWidth()
    {
        // Fixed size values, not read from rectTransform.
        return 160;
    }
    public float getHeight()
    {
        return 100;
    }

    public void setText(string rawStr)
    {
        List<string> tooltipText = Util.splitString(rawStr, '|');
        // Every box is cleared before filling, so fewer pieces never leave text from an earlier
        // unit. The title and subtitle must be assigned, while the body boxes may be missing.
        titleTextBox.text = "";
        subtitleTextBox.text = "";
        if (bodyTextBox1 != null)
        {
            bodyTextBox1.text = "";
        }
        if (bodyTextBox2 != null)
        {
            bodyTextBox2.text = "";
        }
        if (bodyTextBox3 != null)
        {
            bodyTextBox3.text = "";
        }
        if (bodyTextBox4 != null)
        {
            bodyTextBox4.text = "";
        }
        if (tooltipText.Count > 0)
            titleTextBox.text = tooltipText[0];
        if (tooltipText.Count > 1)
            subtitleTextBox.text = tooltipText[1];
        // bodyTextBox1 is null-checked here, like the other body boxes.
        if (tooltipText.Count > 2 && bodyTextBox1 != null)
            bodyTextBox1.text = tooltipText[2];
        if (tooltipText.Count > 3 && bodyTextBox2 != null)
            bodyTextBox2.text = tooltipText[3];
        if (tooltipText.Count > 4 && bodyTextBox3 != null)
            bodyTextBox3.text = tooltipText[4];
        if (tooltipText.Count > 5 && bodyTextBox4 != null)
            bodyTextBox4.text = tooltipText[5];

        if (tooltipCG == null)
        {
            // Looked up from this GameObject the first time setText runs; show and hide depend on
            // it.
            tooltipCG = gameObject.GetComponent<CanvasGroup>();
        }
    }
}
