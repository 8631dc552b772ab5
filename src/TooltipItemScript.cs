/*
 * Fills the battle-screen item card from an Item: its name, up to six signed stat rows with icons,
 * the slot line, a uses line, an optional price and the description. show and hide only set the
 * CanvasGroup alpha and leave the text alone. While filling, setText adds 8 to moveUpBy for each
 * of the slot and uses lines it leaves blank. shiftElements then moves the lower elements up by
 * that total.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;



/* 
 * This script controls how the Item card features in the top-left
 * of the battle screen.
 * 
 */ 
public class TooltipItemScript : MonoBehaviour
{
    public TextMeshProUGUI itemNameTextBox, equippedTextBox, usesLeftTextBox, statTextBox1, statTextBox2, statTextBox3, statTextBox4, statTextBox5, statTextBox6, descriptionTextBox;
    public Image statIcon1, statIcon2, statIcon3, statIcon4, statIcon5, statIcon6;
    int moveUpBy;
    public CanvasGroup tooltipCG;
    public CanvasGroup priceDisplayerCG;
    public TMPro.TextMeshProUGUI priceTextBox;

    public void show()
    {
        tooltipCG.alpha = 1;
    }

    public void hide()
    {
        tooltipCG.alpha = 0;
    }

    public void setText(Item item, bool isEquipped, int price)
    {
        moveUpBy = 0;
        itemNameTextBox.text = item.itemName;

        List<TextMeshProUGUI> statTextBoxes = new List<TextMeshProUGUI>();
        statTextBoxes.Add(statTextBox1);
        statTextBoxes.Add(statTextBox2);
        statTextBoxes.Add(statTextBox3);
        statTextBoxes.Add(statTextBox4);
        statTextBoxes.Add(statTextBox5);
        statTextBoxes.Add(statTextBox6);
        

        // set stat icons
        List<Image> statIcons = new List<Image>();
        statIcons.Add(statIcon1);
        statIcons.Add(statIcon2);
        statIcons.Add(statIcon3);
        statIcons.Add(statIcon4);
        statIcons.Add(statIcon5);
        statIcons.Add(statIcon6);

        // Keys in the order statModifiers enumerates them; that order decides which stat goes in
        // which row.
        List<string> orderedStatNames = new List<string>();
        foreach (KeyValuePair<string, int> entry in item.statModifiers)
        {
            orderedStatNames.Add(entry.Key.ToString());
        }

	
        // Index into orderedStatNames of the last stat already shown. Each row takes the first
        // later stat with a nonzero value, so no stat repeats and zero stats are skipped. Example:
        // with modifiers enumerated as Strength 2, Psyche 0, Damage -3, row 1 reads "+2" with the
        // Strength icon, row 2 reads "+3" with the Health icon, and rows 3 to 6 stay blank. Stats
        // past the sixth nonzero one are not shown.
        int relevantUpTo = -1;
        for (int i = 0; i < statTextBoxes.Count; i++)
        {
            statTextBoxes[i].text = "";
            statIcons[i].enabled = false;
            for (int j = 0; j < orderedStatNames.Count; j++)
            {
                string statName = orderedStatNames[j];
                int value = 0;
                item.statModifiers.TryGetValue(orderedStatNames[j], out value);

                if (j > relevantUpTo && value != 0)
                {
                    // show +/- sign
                    if (statName == "Damage")
                    {
                        // Damage and Drain are shown inverted under the Health and Energy icons,
                        // so a negative value reads as a gain: Damage -3 becomes "+3" and Damage 3
                        // becomes "-3".
                        statName = "Health";
                        if (value < 0)
                            statTextBoxes[i].text = "+" + Mathf.Abs(value).ToString();
                        else
                            statTextBoxes[i].text = "-" + value.ToString();
                    }
                    else if (statName == "Drain")
                    {
                        statName = "Energy";
                        if (value < 0)
                            statTextBoxes[i].text = "+" + Mathf.Abs(value).ToString();
                        else
                            statTextBoxes[i].text = "-" + value.ToString();
                    }
                    else if (value > -1)
                        statTextBoxes[i].text = "+" + value.ToString();
                    else
                        statTextBoxes[i].text = value.ToString();

                    statIcons[i].sprite = Resources.Load<Sprite>("UI Sprites/Status Icons/" + statName);
                    statIcons[i].enabled = true;
                    relevantUpTo = j;
                    break;
                }
            }
        }

		// Only equippable items show which slot they use, with a bold E appended when isEquipped
		// is true.
		if (item.isEquippableType())
        {
            string withString = "";
            if (isEquipped)
                withString = " <b>E</b>";
            equippedTextBox.text = item.useableWith + withString;
        }
        else
        {
            equippedTextBox.text = "";
            moveUpBy = moveUpBy + 8;
        }

        // update uses string
        if (item.usesRemaining > 0)
        {
            // A positive count wins. At zero or below, Weapon Hand, Consumable and Key items read
            // as unbreakable, and anything else leaves the line blank.
            usesLeftTextBox.text = item.usesRemaining.ToString() + " uses left.";
        }
        else if (item.useableWith == "Weapon Hand" || item.useableWith == "Consumable" || item.useableWith == "Key")
        {
            usesLeftTextBox.text = "Unbreakable.";
        }
        else
        {
            usesLeftTextBox.text = "";
            moveUpBy = moveUpBy + 8;
        }

        // show price if applicable
        if (priceDisplayerCG != null)
        {
            // priceDisplayerCG may be unassigned on cards that never show prices. When it is
            // present, a price of -1 or lower hides it and 0 or more shows it.
            if (price > -1)
            {
                priceDisplayerCG.alpha = 1;
                priceTextBox.text = price.ToString();
            }
            else
            {
                priceDisplayerCG.alpha = 0;

            }
        }


        descriptionTextBox.text = item.description;

    }

    private void shiftElements()
    {
        // Adds moveUpBy to the anchored y of the uses line, the six stat rows and icons, and the
        // description; the name and slot line stay put. The shift is relative, so each call moves
        // them further.
        if (moveUpBy > 0)
        { 
            List<TextMeshProUGUI> statTextBoxes = new List<TextMeshProUGUI>();
            statTextBoxes.Add(usesLeftTextBox);
            statTextBoxes.Add(statTextBox1);
            statTextBoxes.Add(statTextBox2);
            statTextBoxes.Add(statTextBox3);
            statTextBoxes.Add(statTextBox4);
            statTextBoxes.Add(statTextBox5);
            statTextBoxes.Add(statTextBox6);
            statTextBoxes.Add(descriptionTextBox);

            List<Image> statIcons = new List<Image>();
            statIcons.Add(statIcon1);
            statIcons.Add(statIcon2);
            statIcons.Add(statIcon3);
            statIcons.Add(statIcon4);
            statIcons.Add(statIcon5);
            statIcons.Add(statIcon6);

            foreach (TextMeshProUGUI statTextBox in statTextBoxes)
            {
                Vector2 newPosition = statTextBox.rectTransform.anchoredPosition;
                newPosition.y = newPosition.y + moveUpBy;
                statTextBox.rectTransform.anchoredPosition = newPosition;
            }

            foreach (Image statIcon in statIcons)
            {
                Vector2 newPosition = statIcon.rectTransform.anchoredPosition;
                newPosition.y = newPosition.y + moveUpBy;
                statIcon.rectTransform.anchoredPosition = newPosition;
            }
        }
    }
}
