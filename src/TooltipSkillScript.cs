/*
 * Fills the skill card from an Attack plus numbers passed in by the caller. It then adjusts the
 * damage and accuracy fields and two icons according to the skill's element. show and hide only
 * set the CanvasGroup alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;



/* 
 * This script controls how the Tooltip, which appears when the player
 * hovers over a menu button or action, appears on screen.
 * 
 */ 
public class TooltipSkillScript : MonoBehaviour
{
    public TextMeshProUGUI skillNameTextBox, elementTextBox, damageTextBox, costTextBox, accuracyTextBox, rangeTextBox, descriptionTextBox;
    public Image changeableIcon1, changeableIcon2, changeableIcon3, changeableIcon4;
    public CanvasGroup tooltipCG;



    public void show()
    {
        tooltipCG.alpha = 1;
    }

    public void hide()
    {
        tooltipCG.alpha = 0;
    }

    public void setText(Attack skillData, int skillCost, intRng skillRange, int baseDmg, string bonusDmgSummary, int baseAccuracy)
    {
        skillNameTextBox.text = skillData.skillName;
        elementTextBox.text = skillData.element;
        damageTextBox.text = baseDmg.ToString();
        costTextBox.text = skillCost.ToString();
        accuracyTextBox.text = baseAccuracy.ToString() + "%";
        rangeTextBox.text = "";
        if (skillRange != null)
        {
            rangeTextBox.text = skillRange.ToString();
        }
        if (bonusDmgSummary != "")
            descriptionTextBox.text = skillData.description + " " + bonusDmgSummary;
        else
            descriptionTextBox.text = skillData.description;

        // replace effect icon
        changeableIcon1.enabled = true;
        // Icons 1 and 3 are turned back on each call because the element branches below may have
        // hidden them for a previous skill.
        changeableIcon3.enabled = true;

        // STATUS EFFECT AMOUNT
        if (skillData.affects != "Health" && skillData.affects != "None" && skillData.affects != "")
        {
            Logger.Log(skillData.skillName + " affects " + skillData.affects + "; adding icon to damage text!");
            // For a skill that changes another stat, the damage number gets a TextMeshPro sprite
            // tag named after that stat, with "Max " stripped and " M. " inserted. For example, 4
            // against "Max Energy" reads 4 M. plus the Energy sprite tag. This runs before the
            // element branches, so Move, Create and a zero-factor Shield clear it again.
            if (skillData.affects.Contains("Max "))
            {
                damageTextBox.text = damageTextBox.text + " M. ";
            }
            damageTextBox.text = damageTextBox.text + "<sprite name=\"" + skillData.affects.Replace("Max ", "") + "\">";

        }

        if (skillData.element == "Shield") // shield
        {
            Sprite statusIcon = Resources.Load<Sprite>("UI Sprites/Status Icons/Health");
            changeableIcon1.sprite = statusIcon;
            // A shield with both psyDmgFactor and strengthDmgFactor at 0 has no amount to show, so
            // both the icon and the number are hidden.
            if (skillData.psyDmgFactor == 0 && skillData.strengthDmgFactor == 0)
            {
                changeableIcon1.enabled = false;
                damageTextBox.text = "";
            }
        }
        else if (skillData.element == "Move") // move
        {
            Sprite statusIcon = Resources.Load<Sprite>("UI Sprites/Status Icons/Movement");
            changeableIcon1.sprite = statusIcon;
            damageTextBox.text = "";
            changeableIcon3.enabled = false;
            accuracyTextBox.text = "";
        }
        else if (skillData.element == "Create")
        {
            // Create skills show neither damage nor accuracy; unlike Move, icon 1 is hidden rather
            // than given a new sprite.
            changeableIcon1.enabled = false;
            damageTextBox.text = "";
            changeableIcon3.enabled = false;
            accuracyTextBox.text = "";
        }
        else
        {
            Sprite statusIcon = Resources.Load<Sprite>("UI Sprites/Status Icons/Damage");
            changeableIcon1.sprite = statusIcon;
        }

        // replace element icon
        Sprite elementIcon = Resources.Load<Sprite>("UI Sprites/Skill Icons/" + skillData.element);
        // The element icon path uses the element name as given; a missing file leaves a null
        // sprite.
        changeableIcon2.sprite = elementIcon;
    }
}
