/*
 * Represents one reply option in a dialogue menu. construct splits a slash-separated reply string
 * into display text, a click action and an optional parameter, and strips -SKILL:name- or
 * -ITEM:name- marks from the text, showing a skill or item button in their place. The canvas group
 * handles visibility, either at once through show and hide or gradually through fadeIn, which
 * Update advances each frame. Clicking sends this reply's num back to the dialogue menu.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class DialogueReplyScript : MonoBehaviour
{
    public DialogueMenuScript dialogueMenuScript;
    public CanvasGroup canvasGroup;
    private bool fading = false;
    /// <summary>
    /// Added to alpha every frame while fading; from alpha 0 at 0.15 the fade ends on the seventh
    /// frame, when alpha first reaches 1.
    /// </summary>
    private float fadeRate = 0.15f;
    public Image bgImg;
    public TextMeshProUGUI replyText;
    public ButtonSkillScript skillBtnScript;
    public ItemBoxScript itemBtnScript;
    public int num;
    public string replyString;
    public string whenClicked;
    public string clickParam;

    private LoadedCharacter unitData;

    //UnityEngine has built-in functions such as Start() and Update() that automatically run at the appropriate times.

    public void show()
    {
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.interactable = true;
    }

    public void hide()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.interactable = false;
    }

    /// <summary>
    /// A zero argument keeps the previous rate. Alpha is not reset here, so the fade starts from
    /// whatever alpha the group already has.
    /// </summary>
    public void fadeIn(float atRate = 0.0f)
    {
        if (atRate != 0.0f)
        {
            fadeRate = atRate;
        }
        fading = true;
    }

    public void highlight()
    {
        // Highlighting is ignored while the menu is still animating, but unhighlight always
        // applies.
        if(dialogueMenuScript.isDoneAnimating())
            bgImg.color = Util.higlighted;
    }

    public void unhighlight()
    {
        bgImg.color = Util.whiteBase;
    }

    public void construct(string fromString, DialogueInfo dialogueInfo, List<LoadedCharacter> loadedCharacters, LoadedCharacter triggeringUnitData)
    {
        // Both buttons are hidden first so a reused reply does not keep a button from an earlier
        // reply.
        hideSkillButton();
        hideItemButton();
        // This must be set before processForSkillOrItem runs, because showSkillButton reads
        // unitData.
        unitData = triggeringUnitData;
        fromString = Util.protectReplyFormatting(fromString);
        // At least two parts are expected, since index 1 is read without a count check.
        List<string> stringBits = Util.splitString(fromString, '/');
        replyString = Util.revertReplyFormatting(stringBits[0]);
        replyString = Util.processText(replyString, dialogueInfo, false, loadedCharacters, false); 
        replyString = processForSkillOrItem(replyString); // make sure the reply includes skill or item buttons where applicable
        replyText.text = replyString;
        // Unlike the text and the parameter, the click action is processed without the character
        // list.
        whenClicked = Util.processText(stringBits[1], dialogueInfo, false, null, false); 
        // With only two parts, clickParam is not cleared and keeps any earlier value.
        if(stringBits.Count > 2)
            clickParam = Util.processText(stringBits[2], dialogueInfo, false, loadedCharacters, false); 
        show();
    }

    private string processForSkillOrItem(string processedText)
    {
        // Skill marks take priority, so a text that has both kinds only gets its skill marks
        // handled. For example, "Learn -SKILL:Fireball- now" matches "-SKILL:Fireball-", gives the
        // name "Fireball", and leaves "Learn  now".
        if(processedText.Contains("-SKILL:"))
        {
            Logger.Log("     detected 1 or more skills in text:" + processedText);
            //--SHOW THE SKILL PROMPT BUTTON
            Regex rx = new Regex(@"-{1}SKILL:[^-]*-{1}");
            foreach (Match m in rx.Matches(processedText))
            {

                string skillMark = m.ToString(); //this should be just the mark; second step in next line

                //clean the match off of anything except the skill name
                string skillName = skillMark;
                skillName = skillName.Replace("-SKILL:", "");
                skillName = skillName.Replace("-", "");
                // Every match calls showSkillButton on the same single button.
                showSkillButton(skillName);

                //clean the string of the skillMark - first step in previous line
                processedText = processedText.Replace(skillMark, "");
            }

        }
        else if (processedText.Contains("-ITEM:"))
        {
            Logger.Log("     detected 1 or more items in text:" + processedText);
            //--SHOW THE ITEM PROMPT BUTTON
            Regex rx = new Regex(@"-{1}ITEM:[^-]*-{1}");
            foreach (Match m in rx.Matches(processedText))
            {

                string itemMark = m.ToString(); //this should be just the mark; second step in next line

                //clean the match off of anything except the item name
                string itemName = itemMark;
                itemName = itemName.Replace("-ITEM:", "");
                itemName = itemName.Replace("-", "");
                showItemButton(itemName);

                //clean the string of the itemMark - first step in previous line
                processedText = processedText.Replace(itemMark, "");
            }

        }

        return processedText;
    }

    public void clickedReply()
    {
        Logger.Log(">> clicked reply " + num + ": " + replyString+" <<");
        // The background is reset before the menu takes over handling of the click.
        unhighlight();
        dialogueMenuScript.clickedReply(num);
    }

    public void showSkillButton(string skillName)
    {
        Logger.Log("running showSkillButton() within reply " + num + "; skillName = " + skillName);

        // Unknown skill names are only logged, and the button stays hidden from construct.
        if (Util.doesSkillExist(skillName))
        {
            Logger.Log("   skill " + skillName + " exists!");

            skillBtnScript.show();
            skillBtnScript.passData(null, null, null, unitData, skillName, unitData.uniqueID, true, null, null);
        }
        else
        {
            Logger.Log("   oops: " + skillName + " is NOT an existing skill!");
        }
    }

    public void hideSkillButton()
    {
        skillBtnScript.hide();
    }

    public void showItemButton(string itemName)
    {
        Logger.Log("running showItemButton() within reply " + num + "; itemName = " + itemName);

        // A null result means no item could be generated from the name, and the item button stays
        // inactive.
        Item gennedItem = ItemGen.generateItem(itemName, "Leather/Boiled Leather/Bronze/Iron", 2, null);
        if (gennedItem != null)
        {
            itemBtnScript.gameObject.SetActive(true); 
            itemBtnScript.passData(null, null, null, null, null, null, null, gennedItem, false, true, true, false, "character", -1, -1);
        }
        else
        {
            Logger.Log("   oops: " + itemName + " could NOT be generated!");
        }
    }

    public void hideItemButton()
    {
        itemBtnScript.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (fading)
        {
            canvasGroup.alpha += fadeRate;
            // Interaction is turned back on only when a positive rate brings alpha up to 1.
            if(fadeRate > 0 && canvasGroup.alpha >= 1)
            {
                canvasGroup.blocksRaycasts = true;
                canvasGroup.interactable = true;
                fading = false;
            }
        }
    }
}
