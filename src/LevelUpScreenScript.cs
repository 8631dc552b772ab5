/*
 * Fills a level-up panel for one character and steps the player through it with clicks.
 * newCharacter stores the character, builds the fixed button lists once, and resets icon
 * animations and the message box. It then writes the stat text, configures the skill buttons and
 * queues every non-stat change as a message before playing the appear animation. Each change entry
 * is a list of strings read by index: [0] is the kind ("stat", "skill" or other), [1] is the stat
 * or skill name, and [2] is the new value or the message text. clickLevelScreen first drains the
 * queued messages, then hands off a promotion once, then asks the cutscene or controller whether
 * more level-ups follow before hiding the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// The public fields are wired in the inspector and are used directly. Only cutSceneScript,
/// controllerScript and SoundManager.player are checked for null before use.
/// </summary>
public class LevelUpScreenScript : MonoBehaviour
{
    Color whiteBase = new Color(1f, 1f, 1f, 1f);
    Color reddedOut = new Color(1f, 0f, 0f, 0.6f);
    /// <summary>
    /// Filled once by populateResistanceTextList, in the same nine-resistance order as the res*Text
    /// fields.
    /// </summary>
    List<TextMeshProUGUI> resTexts = new List<TextMeshProUGUI>();
    /// <summary>
    /// Holds the eighteen skill button fields in order, filled on the first newCharacter call.
    /// Index s here lines up with index s in buttonSkillsList.
    /// </summary>
    List<ButtonSkillScript> skillButtons = new List<ButtonSkillScript>();
    /// <summary>
    /// Skill names of the current character, set by configureSkillButtons. showNonStatChanges
    /// matches skill changes against it by index, so it must be refreshed before that method runs.
    /// </summary>
    List<string> buttonSkillsList = new List<string>();
    private BattlefieldScript battlefieldScript;
    public ControllerScript controllerScript;
    public CutSceneScript cutSceneScript;
    public MenuHolderScript menuHolderScript;
    public GameObject messageBox;
    /// <summary>
    /// Looked up from messageBox on the first newCharacter call and reused on later calls.
    /// </summary>
    private MessageBoxScript messageBoxScript;
    private LoadedCharacter unitData;
    public TextMeshProUGUI titleTextBox;
    public TextMeshProUGUI subtitleTextBox;
    public TextMeshProUGUI healthTextBox;
    public TextMeshProUGUI energyTextBox;
    public TextMeshProUGUI movementTextBox;
    public TextMeshProUGUI counterattackTextBox;
    public TextMeshProUGUI reflexesTextBox;
    public TextMeshProUGUI strengthTextBox;
    public TextMeshProUGUI psyTextBox;
    public TextMeshProUGUI accuracyTextBox;
    public TextMeshProUGUI dodgeTextBox;
    public TextMeshProUGUI perceptionTextBox;
    public TextMeshProUGUI masteriesTextBox;
    public GameObject portraitObject;
    public GameObject healthIcon;
    public GameObject energyIcon;
    public GameObject speedIcon;
    public GameObject counterIcon;
    public GameObject reflexesIcon;
    public GameObject strengthIcon;
    public GameObject psyIcon;
    public GameObject accuracyIcon;
    public GameObject dodgeIcon;
    public GameObject perceptionIcon;
    public GameObject resSlashIcon;
    public GameObject resPierceIcon;
    public GameObject resCrushIcon;
    public GameObject resPoisonIcon;
    public GameObject resMentalIcon;
    public GameObject resHeatIcon;
    public GameObject resColdIcon;
    public GameObject resShadowIcon;
    public GameObject resLightIcon;
    public Image moveImage;
    public TextMeshProUGUI resSlashText;
    public TextMeshProUGUI resPierceText;
    public TextMeshProUGUI resCrushText;
    public TextMeshProUGUI resPoisonText;
    public TextMeshProUGUI resMentalText;
    public TextMeshProUGUI resHeatText;
    public TextMeshProUGUI resColdText;
    public TextMeshProUGUI resShadowText;
    public TextMeshProUGUI resLightText;
    public ButtonSkillScript skillButton1;
    public ButtonSkillScript skillButton2;
    public ButtonSkillScript skillButton3;
    public ButtonSkillScript skillButton4;
    public ButtonSkillScript skillButton5;
    public ButtonSkillScript skillButton6;
    public ButtonSkillScript skillButton7;
    public ButtonSkillScript skillButton8;
    public ButtonSkillScript skillButton9;
    public ButtonSkillScript skillButton10;
    public ButtonSkillScript skillButton11;
    public ButtonSkillScript skillButton12;
    public ButtonSkillScript skillButton13;
    public ButtonSkillScript skillButton14;
    public ButtonSkillScript skillButton15;
    public ButtonSkillScript skillButton16;
    public ButtonSkillScript skillButton17;
    public ButtonSkillScript skillButton18;

    /// <summary>
    /// Static, so its value is shared by every instance of this script. newCharacter sets it once
    /// the appear animation starts, and clickLevelScreen accepts clicks 0.7 seconds after it even
    /// if the menu has not reported finishedAppearing.
    /// </summary>
    private static float beganAppearingTime;
    /// <summary>
    /// Reset for each character. It makes sure the promotion is handed off at most once per screen,
    /// so the click after a promotion concludes the level-up instead of triggering the promotion
    /// again.
    /// </summary>
    private bool triggeredPromotion;


    /// <summary>
    /// The order of the steps matters. stopThrobbing reactivates every skill button before
    /// configureSkillButtons hides the unused ones. configureSkillButtons must run before
    /// showNonStatChanges, because showNonStatChanges reads the refreshed buttonSkillsList to
    /// choose which button throbs. clearMessages runs before any addMessage so that messages from
    /// the previous character do not carry over.
    /// </summary>
    public void newCharacter(LoadedCharacter _unitData, string color, BattlefieldScript _battlefieldScript, List<List<string>> changesMade)
    {
        unitData = _unitData;
        battlefieldScript = _battlefieldScript;
        triggeredPromotion = false;
        if (messageBoxScript == null)
        {
            messageBoxScript = messageBox.GetComponent<MessageBoxScript>();
        }
        // Both populate methods add entries only while their list is empty, so calling
        // newCharacter again does not add the buttons a second time.
        populateResistanceTextList();
        populateSkillButtonList();
        messageBoxScript.clearMessages();
        stopThrobbing();

        listStatChanges(changesMade);
        setText(changesMade);
        configureSkillButtons();
        showNonStatChanges(changesMade);

        if (SoundManager.player != null)
        {
            SoundManager.player.playSound("LevelUp");
        }
        // The color argument is passed straight to the portrait, together with the character's
        // default expression.
        portraitObject.GetComponent<PortraitScript>().newPortrait(unitData.portrait, unitData.defaultFacialExpression, color, "");
        menuHolderScript.playAppearAnim();
        // The timestamp is taken right after the appear animation starts. It is the fallback gate
        // that clickLevelScreen uses if menuHolderScript.finishedAppearing is still false.
        beganAppearingTime = Time.time;
    }


    /// <summary>
    /// Each accepted click advances exactly one step. While messagesRemaining is above zero, the
    /// click goes to the message box. Once it reaches zero, a character with promotion options gets
    /// the promotion handed off on that click and concludes on the next one. A character without
    /// options concludes on the first click after the messages.
    /// </summary>
    public void clickLevelScreen()
    {
        Logger.Log("running clickLevelScreen() in LevelUpScreenScript; finishedAppearing = " + menuHolderScript.finishedAppearing);
        // Either condition opens the gate. For example, if beganAppearingTime was 10.0 and
        // Time.time is 10.7, the click is accepted even while finishedAppearing is false.
        if (menuHolderScript.finishedAppearing || (Time.time - beganAppearingTime) >= 0.7f)
        {
            if (messageBoxScript.messagesRemaining() > 0)
            {
                //check for any remaining level-up messages
                messageBoxScript.boxClicked();
            }
            else
            {
                //check if the character is queued up for promotion
                List<CharClass> possiblePromotions = Util.getPromotionOptions(unitData, false);
                // Once triggeredPromotion is true, a non-empty option list no longer blocks the
                // conclude branch below.
                if (!triggeredPromotion && possiblePromotions.Count > 0)
                {
                    //unit is queued up for promotion!
                    if (cutSceneScript != null)
                    {
                        cutSceneScript.unitPromotion(unitData, possiblePromotions);
                    }
                    else if (controllerScript != null)
                    {
                        controllerScript.unitPromotion(unitData, possiblePromotions);
                    }
                    // Set whether or not a handler was found, so the next click always falls
                    // through to the conclude branch.
                    triggeredPromotion = true;
                    Logger.Log("   triggering promotion! triggeredPromotion = " + triggeredPromotion);
                }
                else
                {
                    //we either had a promotion to show and they have clicked once to handle the message box we just created (and we skip this code);
                    //OR we had no promotion to show, and they have clicked to skip this message, so we move right along; EITHER WAY, AFTER TRIGGERING A PROMOTION AND CLICKING ONCE TO GET RID OF THE MESSAGE BOX:
                    bool moreLevelUpsToShow = false;
                    // Uses the same priority order as the promotion hand-off. If both handlers are
                    // null, moreLevelUpsToShow stays false and the panel hides.
                    if (cutSceneScript != null)
                    {
                        moreLevelUpsToShow = cutSceneScript.concludeLevelUp();
                    }
                    else if (controllerScript != null)
                    {
                        moreLevelUpsToShow = controllerScript.concludeLevelUp();
                    }
                    Logger.Log("   triggeredPromotion = " + triggeredPromotion + "; more level-ups queued? " + moreLevelUpsToShow);
                    // When concludeLevelUp returns true, the panel is left showing and is not
                    // hidden.
                    if (!moreLevelUpsToShow)
                    {
                        menuHolderScript.playDisappearAnim();
                    }
                }
            }
        }
        else
        {
            Logger.Log("   no dice--hasn't finished appearing!");
        }
    }


    /// <summary>
    /// Replays the appear animation without touching the content or beganAppearingTime.
    /// </summary>
    public void show()
    {
        menuHolderScript.playAppearAnim();
    }


    public void hide()
    {
        menuHolderScript.playDisappearAnim();
    }


    /// <summary>
    /// Base values are read with TryGetValue, so a missing key shows as 0. A changed value is shown
    /// exactly as the text in the change entry. For example, with a base Health of 20 and an entry
    /// {"stat","Health","23"}, the box shows "23" at 1.2 scale and the health icon throbs. Without
    /// that entry, it shows "20" at normal scale.
    /// </summary>
    private void setText(List<List<string>> changesMade)
    {
        titleTextBox.text = unitData.getName();
        // Reads the level from stats, not baseStats. Every other stat in this method comes from
        // baseStats.
        subtitleTextBox.text = "has reached Level " + unitData.stats["Level"] + "!";

        int maxHealth = 0;
        unitData.baseStats.TryGetValue("Health", out maxHealth);
        int maxEnergy = 0;
        unitData.baseStats.TryGetValue("Energy", out maxEnergy);
        int movementSpeed = 0;
        unitData.baseStats.TryGetValue("Speed", out movementSpeed);
        int counterAttaque = 0;
        unitData.baseStats.TryGetValue("Counter Limit", out counterAttaque);
        // Only the counter line uses this string, inside the parentheses after the limit.
        string counterString = Util.concatenateStringList(unitData.counterAttacks);
        int reflexes = 0;
        unitData.baseStats.TryGetValue("Reflexes", out reflexes);
        int strength = 0;
        unitData.baseStats.TryGetValue("Strength", out strength);
        int psy = 0;
        unitData.baseStats.TryGetValue("Psy", out psy);
        int accuracy = 0;
        unitData.baseStats.TryGetValue("Accuracy", out accuracy);
        int dodge = 0;
        unitData.baseStats.TryGetValue("Dodge", out dodge);
        int perception = 0;
        unitData.baseStats.TryGetValue("Perception", out perception);
        string masteriesString = Util.concatenateStringList(unitData.masteries);


        // The else branches reset the scale to 1 because the same text object keeps the 1.2 scale
        // left over from a previous character whose stat changed.
        if (findStatChange("Health", changesMade) != "Not Found")
        {
            healthTextBox.text = findStatChange("Health", changesMade);
            healthTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            healthIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            healthTextBox.text = maxHealth.ToString();
            healthTextBox.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }
        if (findStatChange("Energy", changesMade) != "Not Found")
        {
            energyTextBox.text = findStatChange("Energy", changesMade);
            energyTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            energyIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            energyTextBox.text = maxEnergy.ToString();
            energyTextBox.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }
        if (findStatChange("Speed", changesMade) != "Not Found")
        {
            movementTextBox.text = findStatChange("Speed", changesMade);
            movementTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            speedIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            movementTextBox.text = movementSpeed.ToString();
            movementTextBox.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }
        // This check comes before the change lookup. A limit of 0 or an empty counter list shows
        // "No counterattack" with no throb, even if the Counter Limit changed. Otherwise, a limit
        // of 2 shows as "2(" + counterString + ")".
        if (counterAttaque == 0 || counterString == "")
        {
            counterattackTextBox.text = "No counterattack";
            counterattackTextBox.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (findStatChange("Counter Limit", changesMade) != "Not Found")
        {
            counterattackTextBox.text = findStatChange("Counter Limit", changesMade) + "(" + counterString + ")";
            counterattackTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            counterIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            counterattackTextBox.text = counterAttaque.ToString() + "(" + counterString + ")";
            counterattackTextBox.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }
        if (findStatChange("Reflexes", changesMade) != "Not Found")
        {
            reflexesTextBox.text = findStatChange("Reflexes", changesMade);
            reflexesTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            reflexesIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            reflexesTextBox.text = reflexes.ToString();
            reflexesTextBox.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }
        if (findStatChange("Strength", changesMade) != "Not Found")
        {
            strengthTextBox.text = findStatChange("Strength", changesMade);
            strengthTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            strengthIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            strengthTextBox.text = strength.ToString();
            strengthTextBox.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }
        if (findStatChange("Psy", changesMade) != "Not Found")
        {
            psyTextBox.text = findStatChange("Psy", changesMade);
            psyTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            psyIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            psyTextBox.text = psy.ToString();
            psyTextBox.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }
        // Accuracy and dodge get "%" appended in both branches, so their change values must hold
        // only the number.
        if (findStatChange("Accuracy", changesMade) != "Not Found")
        {
            accuracyTextBox.text = findStatChange("Accuracy", changesMade) + "%";
            accuracyTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            accuracyIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            accuracyTextBox.text = accuracy.ToString() + "%";
            accuracyTextBox.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }
        if (findStatChange("Dodge", changesMade) != "Not Found")
        {
            dodgeTextBox.text = findStatChange("Dodge", changesMade) + "%";
            dodgeTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            dodgeIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            dodgeTextBox.text = dodge.ToString() + "%";
            dodgeTextBox.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }
        if (findStatChange("Perception", changesMade) != "Not Found")
        {
            perceptionTextBox.text = findStatChange("Perception", changesMade);
            perceptionTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            perceptionIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            perceptionTextBox.text = perception.ToString();
            perceptionTextBox.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }


        // The loop walks the keys of stats to find which resistances exist, but the displayed base
        // value comes from baseStats. A key present in stats but missing from baseStats shows
        // "0%". A "Res." key that matches none of the nine names changes nothing. A resistance
        // absent from stats keeps whatever text and scale it already had.
        int resListCounter = 0;
        foreach (KeyValuePair<string, int> stat in unitData.stats)
        {
            if (stat.Key.Contains("Res."))
            {
                int resistance = 0;
                //basically use the^ loop to read through all their stats and act differently for the resistances
                unitData.baseStats.TryGetValue(stat.Key, out resistance);

                // Resistances use the same rule as the other stats: a changed value shows enlarged
                // with a throbbing icon, otherwise the base value shows at scale 1. Both branches
                // append "%".
                if (findStatChange(stat.Key, changesMade) != "Not Found")
                {
                    if (stat.Key == "Slash Res.")
                    {
                        resSlashText.text = findStatChange(stat.Key, changesMade) + "%";
                        resSlashText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
                        resSlashIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if(stat.Key == "Pierce Res.")
                    {
                        resPierceText.text = findStatChange(stat.Key, changesMade) + "%";
                        resPierceText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
                        resPierceIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if(stat.Key == "Crush Res.")
                    {
                        resCrushText.text = findStatChange(stat.Key, changesMade) + "%";
                        resCrushText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
                        resCrushIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if(stat.Key == "Poison Res.")
                    {
                        resPoisonText.text = findStatChange(stat.Key, changesMade) + "%";
                        resPoisonText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
                        resPoisonIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if(stat.Key == "Mental Res.")
                    {
                        resMentalText.text = findStatChange(stat.Key, changesMade) + "%";
                        resMentalText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
                        resMentalIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if(stat.Key == "Heat Res.")
                    {
                        resHeatText.text = findStatChange(stat.Key, changesMade) + "%";
                        resHeatText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
                        resHeatIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if(stat.Key == "Cold Res.")
                    {
                        resColdText.text = findStatChange(stat.Key, changesMade) + "%";
                        resColdText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
                        resColdIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if(stat.Key == "Shadow Res.")
                    {
                        resShadowText.text = findStatChange(stat.Key, changesMade) + "%";
                        resShadowText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
                        resShadowIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if(stat.Key == "Light Res.")
                    {
                        resLightText.text = findStatChange(stat.Key, changesMade) + "%";
                        resLightText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
                        resLightIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                }
                else
                {
                    if (stat.Key == "Slash Res.")
                    {
                        resSlashText.text = resistance + "%";
                        resSlashText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                    }
                    else if(stat.Key == "Pierce Res.")
                    {
                        resPierceText.text = resistance + "%";
                        resPierceText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                    }
                    else if(stat.Key == "Crush Res.")
                    {
                        resCrushText.text = resistance + "%";
                        resCrushText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                    }
                    else if(stat.Key == "Poison Res.")
                    {
                        resPoisonText.text = resistance + "%";
                        resPoisonText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                    }
                    else if(stat.Key == "Mental Res.")
                    {
                        resMentalText.text = resistance + "%";
                        resMentalText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                    }
                    else if(stat.Key == "Heat Res.")
                    {
                        resHeatText.text = resistance + "%";
                        resHeatText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                    }
                    else if(stat.Key == "Cold Res.")
                    {
                        resColdText.text = resistance + "%";
                        resColdText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                    }
                    else if(stat.Key == "Shadow Res.")
                    {
                        resShadowText.text = resistance + "%";
                        resShadowText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                    }
                    else if(stat.Key == "Light Res.")
                    {
                        resLightText.text = resistance + "%";
                        resLightText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                    }
                }
                resListCounter += 1;
            }
        }
        // TextMeshPro renders the <b> tags as bold. An empty masteries string is replaced by
        // "None" just below.
        masteriesTextBox.text = "<b>Equipment Masteries:</b> " + masteriesString;
        if (masteriesString == "")
        {
            masteriesTextBox.text = "<b>Equipment Masteries:</b> None";
        }
        
    }


    /// <summary>
    /// Stops the throb on all nineteen stat and resistance icons and on every skill button. Each
    /// skill button is also set active, and configureSkillButtons later hides any that have no
    /// skill. Before populateSkillButtonList has run, the list is empty and the loop does nothing.
    /// </summary>
    private void stopThrobbing()
    {
        healthIcon.GetComponent<IconScript>().stopThrobAnim();
        energyIcon.GetComponent<IconScript>().stopThrobAnim();
        speedIcon.GetComponent<IconScript>().stopThrobAnim();
        counterIcon.GetComponent<IconScript>().stopThrobAnim();
        reflexesIcon.GetComponent<IconScript>().stopThrobAnim();
        strengthIcon.GetComponent<IconScript>().stopThrobAnim();
        psyIcon.GetComponent<IconScript>().stopThrobAnim();
        accuracyIcon.GetComponent<IconScript>().stopThrobAnim();
        dodgeIcon.GetComponent<IconScript>().stopThrobAnim();
        perceptionIcon.GetComponent<IconScript>().stopThrobAnim();
        resSlashIcon.GetComponent<IconScript>().stopThrobAnim();
        resPierceIcon.GetComponent<IconScript>().stopThrobAnim();
        resCrushIcon.GetComponent<IconScript>().stopThrobAnim();
        resPoisonIcon.GetComponent<IconScript>().stopThrobAnim();
        resMentalIcon.GetComponent<IconScript>().stopThrobAnim();
        resHeatIcon.GetComponent<IconScript>().stopThrobAnim();
        resColdIcon.GetComponent<IconScript>().stopThrobAnim();
        resShadowIcon.GetComponent<IconScript>().stopThrobAnim();
        resLightIcon.GetComponent<IconScript>().stopThrobAnim();

        for (int i = 0; i < skillButtons.Count; i++)
        {
            skillButtons[i].gameObject.SetActive(true);
            skillButtons[i].GetComponent<ButtonSkillScript>().stopThrobAnim();
        }
    }


    /// <summary>
    /// Scans every entry without stopping at the first match, so the last matching "stat" entry
    /// wins. For example, {"stat","Strength","5"} followed by {"stat","Strength","6"} returns "6".
    /// With no match, it returns the sentinel "Not Found", which every caller compares against.
    /// Because of the short-circuit &amp;&amp;, index [1] is read only for "stat" entries, but
    /// those entries must have at least three items.
    /// </summary>
    private string findStatChange(string statChanged, List<List<string>> changesMade)
    {
        string result = "Not Found";

        for (int i = 0; i < changesMade.Count; i++)
        {
            if (changesMade[i][0] == "stat" && changesMade[i][1] == statChanged)
            {
                Logger.Log(statChanged + " was changed in CharLeveler!");
                result = changesMade[i][2];
            }
        }

        return result;
    }


    /// <summary>
    /// Logs every entry as kind, name and value. Every entry, not only "stat" ones, must have at
    /// least three items or the indexing here throws.
    /// </summary>
    private void listStatChanges(List<List<string>> changesMade)
    {
        for (int i = 0; i < changesMade.Count; i++)
        {
            Logger.Log("changesMade[" + i + "] = " + changesMade[i][0] + " , " + changesMade[i][1] + " , " + changesMade[i][2]);
        }
    }


    /// <summary>
    /// Every entry whose kind is not "stat" queues its [2] text as a message, and that includes
    /// "skill" entries. A "skill" entry also throbs each button whose skill name, at the same index
    /// in buttonSkillsList, equals its [1]. The check ii &lt; buttonSkillsList.Count keeps the
    /// lookup in range when the character has fewer than eighteen skills. setText runs once, after
    /// all the messages are queued.
    /// </summary>
    private void showNonStatChanges(List<List<string>> changesMade)
    {
        for (int i = 0; i < changesMade.Count; i++)
        {
            if (changesMade[i][0] != "stat")
            {
                //this is a message from the message box, so show it
                messageBoxScript.addMessage(changesMade[i][2]);
            }
            if (changesMade[i][0] == "skill")
            {
                //shake this icon
                for (int ii = 0; ii < skillButtons.Count; ii++)
                {
                    if (ii < buttonSkillsList.Count && buttonSkillsList[ii] == changesMade[i][1])
                    {
                        skillButtons[ii].GetComponent<ButtonSkillScript>().playThrobAnim();
                    }
                }
            }
        }
        messageBoxScript.setText();
    }


    /// <summary>
    /// Reads unitData.moveType, so unitData must be assigned before this runs.
    /// </summary>
    private void setMoveIcon()
    {
        // "Land" shows the generic Movement icon; any other type loads a sprite
        // named after it, and a missing file sets the sprite to null.
        if (unitData.moveType != "Land")
        {
            Sprite sprite = Resources.Load<Sprite>("UI Sprites/Status Icons/" + unitData.moveType);
            moveImage.sprite = sprite;
        }
        else
        {
            moveImage.sprite = Resources.Load<Sprite>("UI Sprites/Status Icons/Movement");
        }
    }


    /// <summary>
    /// Adding only when the list is empty keeps the nine entries from being added twice across
    /// characters.
    /// </summary>
    private void populateResistanceTextList()
    {
        if (resTexts.Count == 0)
        {
            resTexts.Add(resSlashText);
            resTexts.Add(resPierceText);
            resTexts.Add(resCrushText);
            resTexts.Add(resPoisonText);
            resTexts.Add(resMentalText);
            resTexts.Add(resHeatText);
            resTexts.Add(resColdText);
            resTexts.Add(resShadowText);
            resTexts.Add(resLightText);
        }
    }


    /// <summary>
    /// The eighteen buttons are added in numeric order, which fixes the index-to-skill mapping used
    /// by configureSkillButtons and showNonStatChanges.
    /// </summary>
    private void populateSkillButtonList()
    {
        if (skillButtons.Count == 0)
        {
            skillButtons.Add(skillButton1);
            skillButtons.Add(skillButton2);
            skillButtons.Add(skillButton3);
            skillButtons.Add(skillButton4);
            skillButtons.Add(skillButton5);
            skillButtons.Add(skillButton6);
            skillButtons.Add(skillButton7);
            skillButtons.Add(skillButton8);
            skillButtons.Add(skillButton9);
            skillButtons.Add(skillButton10);
            skillButtons.Add(skillButton11);
            skillButtons.Add(skillButton12);
            skillButtons.Add(skillButton13);
            skillButtons.Add(skillButton14);
            skillButtons.Add(skillButton15);
            skillButtons.Add(skillButton16);
            skillButtons.Add(skillButton17);
            skillButtons.Add(skillButton18);
        }
    }


    /// <summary>
    /// Shows one button per skill, in the order getSkills returns them. For example, with 5 skills,
    /// buttons 0 to 4 are activated and given data, and buttons 5 to 17 are hidden. With more than
    /// eighteen skills, only the first eighteen get a button.
    /// </summary>
    private void configureSkillButtons()
    {
        //update the skill icon buttons on the level-up screen
        buttonSkillsList = unitData.getSkills(false, true);
        for (int s = 0; s < skillButtons.Count; s++)
        {
            //turn off the buttons that have no skill to show, or turn them back on if they were previously wiped
            if (s < buttonSkillsList.Count)
            {
                skillButtons[s].gameObject.SetActive(true);
            }
            else
            {
                skillButtons[s].gameObject.SetActive(false);
            }

            // activeSelf reflects the SetActive call just above, so this branch runs only when s <
            // buttonSkillsList.Count. That keeps buttonSkillsList[s] in range.
            if (skillButtons[s].gameObject.activeSelf == true)
            {
                // Each active button receives the battlefield, the character, its skill name and
                // the character's uniqueID. The other arguments are fixed values.
                skillButtons[s].passData(battlefieldScript, null, null, unitData, buttonSkillsList[s], unitData.uniqueID, true, null, null);
                Util.getSkillCost(buttonSkillsList[s], unitData);
                Logger.Log("   configuring skill button " + s + " in LevelUpScreenScript; buttonSkillsList[" + s + "/" + buttonSkillsList.Count + "] = " + buttonSkillsList[s]);
            }
        }
    }
}
