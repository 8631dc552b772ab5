/*
 * Drives a text tooltip: setText cuts a '|'-separated string into a title, a subtitle and up to
 * four body lines, setMoveIcon picks a movement icon, and show and hide set the CanvasGroup alpha.
 * Every text box and the icon are optional, and unassigned ones are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;



/* 
 * This script controls how the Tooltip, which appears when the player
 * hovers over a menu button or action, appears on screen.
 * 
 */ 
public class TooltipScript : MonoBehaviour
{
    public TextMeshProUGUI titleTextBox, subtitleTextBox, bodyTextBox1, bodyTextBox2, bodyTextBox3, bodyTextBox4;
    public Image moveIcon;
    public CanvasGroup tooltipCG;



    public void show()
    {
        tooltipCG.alpha = 1;
    }

    public void hide()
    {
        tooltipCG.alpha = 0;
    }

    public void setMoveIcon(string moveType)
    {
        // "Land" shows the generic Movement icon. A move type with no sprite file gives a
        // null sprite.
        if (moveIcon != null && moveType != "Land")
        {
            Sprite moveIconSprite = Resources.Load<Sprite>("UI Sprites/Status Icons/" + moveType);
            moveIcon.sprite = moveIconSprite;
        }
        else if (moveIcon != null)
        {
            moveIcon.sprite = Resources.Load<Sprite>("UI Sprites/Status Icons/Movement");
        }
    }

    public void setText(string rawStr)
    {
        List<string> tooltipText = Util.splitString(rawStr, '|');

        if (titleTextBox != null)
        {
            titleTextBox.text = "";
            if (tooltipText.Count > 0)
                titleTextBox.text = tooltipText[0];
        }
        if (subtitleTextBox != null)
        {
            subtitleTextBox.text = "";
            if (tooltipText.Count > 1)
                subtitleTextBox.text = tooltipText[1];
        }
        if (bodyTextBox1 != null)
        {
            bodyTextBox1.text = "";
            if (tooltipText.Count > 2)
                bodyTextBox1.text = tooltipText[2];
        }
        if (bodyTextBox2 != null)
        {
            bodyTextBox2.text = "";
            if (tooltipText.Count > 3)
                bodyTextBox2.text = tooltipText[3];
        }
        if (bodyTextBox3 != null)
        {
            bodyTextBox3.text = "";
            if (tooltipText.Count > 4)
                bodyTextBox3.text = tooltipText[4];
        }
        if (bodyTextBox4 != null)
        {
            bodyTextBox4.text = "";
            if (tooltipText.Count > 5)
                bodyTextBox4.text = tooltipText[5];
        }

    }
}
