/*
 * Drives a promotion menu in which the player picks one of up to ten new classes for a unit and
 * previews what each would change. newPromotion resets the screen and starts a preload: Update
 * calls loadNextClassChanges once per frame, which asks Util for one class's change list and
 * caches it in changesDirectory by class name. Hovering or clicking a class button shows a cached
 * preview through displayClass. displayClass fills skills, masteries and counterattacks via
 * showNonStatChanges, then stat and resistance text via setText. A click toggles the selection and
 * the confirm button, and choosePromotion hands the chosen class to the cut scene script when one
 * is set, otherwise to the controller script.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PowerTools;

public class PromotionScreenScript : MonoBehaviour
{
    private BattlefieldScript battlefieldScript;
    public ControllerScript controllerScript;
    public CutSceneScript cutSceneScript;
    public MenuHolderScript menuHolderScript;
    public CanvasGroup displayerCG, confirmBtnCG;
    public SpriteAnim spriteAnim;
    public Button classBtn0, classBtn1, classBtn2, classBtn3, classBtn4, classBtn5, classBtn6, classBtn7, classBtn8, classBtn9;
    /// <summary>
    /// Index into promotionClasses of the chosen class, or -1 for none; clickedClass toggles it,
    /// and the confirm button is only made interactable while it holds a real index.
    /// </summary>
    int selectedClassNum = -1;
    /// <summary>
    /// Counterattacks gained by the class being previewed. showNonStatChanges fills it and setText
    /// reads it, so showNonStatChanges must run first for the counter line to include them.
    /// </summary>
    List<string> newCounterAttacks = new List<string>();
    Color whiteBase = new Color(1, 1, 1, 1);
    Color reddedOut = new Color(1, 0, 0, .6f);
    LoadedCharacter unitData;
    /// <summary>
    /// Candidate classes for this promotion; index i matches class button i and the order in which
    /// the preload visits classes.
    /// </summary>
    List<CharClass> promotionClasses;
    List<TextMeshProUGUI> resTexts = new List<TextMeshProUGUI>();
    List<Button> classButtons = new List<Button>();
    List<ButtonSkillScript> skillButtons = new List<ButtonSkillScript>();
    public TextMeshProUGUI titleTextBox, descriptionTextBox, classSelectedText, healthTextBox, energyTextBox, movementTextBox, counterattackTextBox,
    reflexesTextBox, strengthTextBox, psyTextBox, accuracyTextBox, dodgeTextBox, perceptionTextBox, masteriesTextBox;
    public GameObject portraitObject, healthIcon, energyIcon, speedIcon, counterIcon, reflexesIcon, strengthIcon, psyIcon, accuracyIcon, dodgeIcon, 
    perceptionIcon, resSlashIcon, resPierceIcon, resCrushIcon, resPoisonIcon, resMentalIcon, resHeatIcon, resColdIcon, resShadowIcon, resLightIcon;
    public UnityEngine.UI.Image moveImage;
    public TextMeshProUGUI resSlashText, resPierceText, resCrushText, resPoisonText, resMentalText, resHeatText, resColdText, resShadowText, resLightText;
    public ButtonSkillScript skillButton1, skillButton2, skillButton3, skillButton4, skillButton5,
                                skillButton6, skillButton7, skillButton8, skillButton9;
    List<string> buttonSkillsList = new List<string>();
    string allMasteries = "None";
    CharGen charGen;
    /// <summary>
    /// Cache of each class's change list, keyed by class name. Each inner list is one change: its
    /// first element is the kind (stat, skill, mastery and counterattack are the kinds read here),
    /// its second is the name and, for stats, its third is the new value.
    /// </summary>
    Dictionary<string, List<List<string>>> changesDirectory = new Dictionary<string, List<List<string>>>();
    /// <summary>
    /// Index of the next class in promotionClasses to preload; it rises by one on every call,
    /// including the call that finds it past the end.
    /// </summary>
    int loadingChange = -1;
    /// <summary>
    /// Set by newPromotion and cleared by loadNextClassChanges once every class has been visited;
    /// while it is true, Update preloads one class per frame.
    /// </summary>
    bool loadingChanges = false;

    /// <summary>
    /// Entry point for each promotion. It stores the unit, its candidate classes and both callers,
    /// clears the selection and the change cache, and arms the per-frame preload. Both script
    /// references are overwritten with the arguments, so passing null for one decides which of them
    /// receives the result in choosePromotion.
    /// </summary>
    public void newPromotion(LoadedCharacter _unitData, string color, List<CharClass> promoClasses, ControllerScript _controllerScript, CutSceneScript _cutSceneScript)
    {
        Logger.Log("running newPromotion() in PromotionScreenScript: " + _unitData.getName());
        if (charGen == null)
        {
            charGen = new CharGen();
        }
        controllerScript = _controllerScript;
        cutSceneScript = _cutSceneScript;
        unitData = _unitData;
        promotionClasses = promoClasses;
        selectedClassNum = -1;
        classSelectedText.text = "Selected: none.";
        populateResistanceTextList();
        populateButtonLists();
        configureClassButtons();
        stopThrobbing();
        // A fresh cache per promotion, because the change lists are computed for this unit;
        // reusing the old one would show a previous unit's changes for any shared class name.
        changesDirectory = new Dictionary<string, List<List<string>>>();
        // Starting at 0 with the flag set makes the next Update frame load class 0, the one after
        // load class 1, and so on.
        loadingChange = 0;
        loadingChanges = true;

        hideClasses(); //hide changes panel until player mouses over a choice
        // The confirm button stays invisible and unclickable until clickedClass records a choice.
        confirmBtnCG.alpha = 0;
        confirmBtnCG.interactable = false;
        confirmBtnCG.blocksRaycasts = false;
        menuHolderScript.playAppearAnim();
    }

    /// <summary>
    /// Reads selectedClassNum, so it relies on the confirm button only being usable after a class
    /// was selected. The cut scene script takes precedence when both references are set.
    /// </summary>
    public void choosePromotion()
    {
        Logger.Log("running choosePromotion() in PromotionScreenScript; selected class " + selectedClassNum + ", " + promotionClasses[selectedClassNum].name );
        CharClass promotionSelected = promotionClasses[selectedClassNum];
        if (cutSceneScript != null)
        {
            cutSceneScript.concludePromotion(unitData, promotionSelected);
        }
        else if (controllerScript != null)
        {
            controllerScript.concludePromotion(unitData, promotionSelected);
        }
    }

    public void hide()
    {
        menuHolderScript.playDisappearAnim();
    }


    /// <summary>
    /// Binds the ten class buttons to promotionClasses by index: the first Count buttons get a
    /// class name and are shown, and the rest are blanked and hidden. With more than ten classes,
    /// those past index 9 get no button. Needs populateButtonLists to have run first.
    /// </summary>
    void configureClassButtons()
    {
        Logger.Log("running configureClassButtons() in PromotionScreenScript; promotionClasses.Count = " + promotionClasses.Count);
        for(int i = 0; i < classButtons.Count; i++)
        {
            if (i < promotionClasses.Count)
            {
                Logger.Log("   classButtons " + i + ": " + promotionClasses[i].name);
                classButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = promotionClasses[i].name;
                classButtons[i].gameObject.SetActive(true);
            }
            else
            {
                classButtons[i].GetComponentInChildren<TextMeshProUGUI>().text = "";
                classButtons[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Preloads at most one class per call. For example, with three classes, the calls with
    /// loadingChange 0, 1 and 2 cache each class, and the call at 3 clears loadingChanges so Update
    /// stops. A class whose name is already cached is skipped, so a duplicate name reuses the first
    /// entry.
    /// </summary>
    void loadNextClassChanges()
    {
        //pre-load changes for each possible class; 
        //do this consecutively, since it can cause a serious lag when done en masse on, e.g., a simulated level
        if (loadingChange < promotionClasses.Count)
        {
            if (!changesDirectory.ContainsKey(promotionClasses[loadingChange].name))
            {
                List<List<string>> classChanges = Util.getChangesForPromotion(unitData, promotionClasses[loadingChange].name);
                changesDirectory.Add(promotionClasses[loadingChange].name, classChanges);
                // When Util.usingGamepad is set, class 0's preview is shown as soon as its changes
                // are cached, without waiting for a hover.
                if (loadingChange == 0 && Util.usingGamepad)
                {
                    mousedOverClass(0);
                }
            }
        }
        else
        {
            loadingChanges = false;
        }
        loadingChange++;
    }

    /// <summary>
    /// Hover handler. The returned validity is ignored, so hovering an unloaded or unnamed class
    /// just hides the panel.
    /// </summary>
    public void mousedOverClass(int classBtnNum)
    {
        displayClass(classBtnNum);
    }

    /// <summary>
    /// Click handler that toggles the selection. Clicking a valid class that isn't selected selects
    /// it and reveals the confirm button; clicking the selected class again clears the selection
    /// and hides the button, while the preview stays shown. A class whose changes aren't cached yet
    /// counts as invalid and plays the error sound, which can happen in the frames before the
    /// preload reaches it.
    /// </summary>
    public void clickedClass(int classBtnNum)
    {
        if (displayClass(classBtnNum) == true) //true says player has clicked on a valid class unit
        {
            if (selectedClassNum != classBtnNum)
            {
                confirmBtnCG.alpha = 1;
                confirmBtnCG.interactable = true;
                confirmBtnCG.blocksRaycasts = true;
                if (SoundManager.player != null)
                {
                    SoundManager.player.playSound("menuClick");
                }
                selectedClassNum = classBtnNum;
                classSelectedText.text = "Selected: " + promotionClasses[classBtnNum].name + ".";
                Logger.Log("running clickedClass() in PromotionScreenScript; classBtnNum = " + classBtnNum + ", " + promotionClasses[classBtnNum].name);
            }
            else
            {
                confirmBtnCG.alpha = 0;
                confirmBtnCG.interactable = false;
                confirmBtnCG.blocksRaycasts = false;
                selectedClassNum = -1;
                classSelectedText.text = "Selected: none.";
            }
        }
        else
        {
            if (SoundManager.player != null)
            {
                SoundManager.player.playSound("menuError");
            }
        }
    }

    /// <summary>
    /// Shows the preview for one class and returns true only when it was shown. A class is shown
    /// only if its name isn't empty, its index is in range and its changes are already in
    /// changesDirectory; every other case hides the panel and returns false.
    /// </summary>
    public bool displayClass(int classBtnNum)
    {
        bool validClass = false;
        string nullCheck = promotionClasses[classBtnNum].name;
        Logger.Log("running displayClass() in PromotionScreenScript; classBtnNum " + classBtnNum + " class name = " + nullCheck);
        if (nullCheck != "")
        {
            if (classBtnNum < promotionClasses.Count)
            {
                CharClass thisClass = promotionClasses[classBtnNum];
                if (changesDirectory.ContainsKey(thisClass.name))
                {
                    titleTextBox.text = thisClass.name;
                    descriptionTextBox.text = thisClass.desc;
                    // Clears throbs left from the previous preview and reactivates all skill
                    // buttons, before showNonStatChanges hides the unused ones.
                    stopThrobbing();
                    Logger.Log("   " + thisClass.name + " is a valid class!");
                    List<List<string>> changesMade = changesDirectory[thisClass.name];
                    // showNonStatChanges runs before setText because it fills newCounterAttacks,
                    // which setText appends to the counter line.
                    showNonStatChanges(changesMade);
                    setText(changesMade);
                    validClass = true;
                    //show class change panel 
                    displayerCG.alpha = 1;
                    displayerCG.interactable = true;
                    displayerCG.blocksRaycasts = true;
                }
                else
                {
                    Logger.Log("   " + thisClass.name + " is not a valid class--hiding displayer!");
                    hideClasses();
                }
            }
            else
            {
                Logger.Log("   class button num " + classBtnNum + " does not correspond to a button--hiding displayer!");
                hideClasses();
            }
        }
        else
        {
            Logger.Log("   class button num " + classBtnNum + " does not correspond to a promotion class--hiding displayer!");
            hideClasses();
        }
        return validClass;
    }

    /// <summary>
    /// Called when the pointer leaves the class buttons. With a selection, the preview returns to
    /// the selected class instead of staying on the last hovered one.
    /// </summary>
    public void mousedOffChoices() //if player doesn't have an option selected, hide changes screen
    {
        Logger.Log("running mousedOffChoices() in PromotionScreenScript");
        if (selectedClassNum == -1)
        {
            hideClasses();
        }
        else
        {
            mousedOverClass(selectedClassNum);
        }
    }

    /// <summary>
    /// Only fades and disables the panel; its text and icons keep the last preview until
    /// displayClass rewrites them.
    /// </summary>
    void hideClasses() //hide changes screen
    {
        Logger.Log("running hideClasses() in PromotionScreenScript");
        displayerCG.alpha = 0;
        displayerCG.interactable = false;
        displayerCG.blocksRaycasts = false;
    }

    /// <summary>
    /// Writes every stat box for the previewed class. When findStatChange finds a new value in
    /// changesMade, the stat shows it at 1.2 scale with its icon throbbing; otherwise it shows the
    /// unit's base value at normal scale. For instance, a change entry of stat, Health, 30 puts 30
    /// in the health box enlarged, while a Strength absent from changesMade shows the base
    /// Strength.
    /// </summary>
    void setText(List<List<string>> changesMade)
    {
        Logger.Log("setting text in PromotionScreenScript");
        int healthVal, energyVal, movementVal, counterLimitVal, reflexes, strength, psy, accuracy, dodge, perception;
        // TryGetValue leaves the out value at 0 when a key is missing, so a stat absent from
        // baseStats displays as 0.
        unitData.baseStats.TryGetValue("Health", out healthVal);
        unitData.baseStats.TryGetValue("Energy", out energyVal);
        unitData.baseStats.TryGetValue("Speed", out movementVal);
        unitData.baseStats.TryGetValue("Counter Limit", out counterLimitVal);
        // Current counterattacks followed by those this class adds, joined with commas for the
        // counter line.
        string allCounterAttacks = Util.concatenateStringList(Util.combineStringLists(unitData.counterAttacks, newCounterAttacks), ", ", false);
        unitData.baseStats.TryGetValue("Reflexes", out reflexes);
        unitData.baseStats.TryGetValue("Strength", out strength);
        unitData.baseStats.TryGetValue("Psy", out psy);
        unitData.baseStats.TryGetValue("Accuracy", out accuracy);
        unitData.baseStats.TryGetValue("Dodge", out dodge);
        unitData.baseStats.TryGetValue("Perception", out perception);

        if (findStatChange("Health", changesMade) != "Not Found")
        {
            healthTextBox.text = findStatChange("Health", changesMade);
            healthTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
            healthIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            healthTextBox.text = "" + healthVal;
            healthTextBox.rectTransform.localScale = new Vector3(1, 1, 1);
        }

        if (findStatChange("Energy", changesMade) != "Not Found")
        {
            energyTextBox.text = findStatChange("Energy", changesMade);
            energyTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
            energyIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            energyTextBox.text = "" + energyVal;
            energyTextBox.rectTransform.localScale = new Vector3(1, 1, 1);
        }

        if (findStatChange("Speed", changesMade) != "Not Found")
        {
            movementTextBox.text = findStatChange("Speed", changesMade);
            movementTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
            speedIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            movementTextBox.text = "" + movementVal;
            movementTextBox.rectTransform.localScale = new Vector3(1, 1, 1);
        }

        // The counter line has three cases. A changed limit shows the new limit with the
        // counterattack list, an unchanged limit of 0 shows No counterattack, and any other
        // unchanged limit shows that limit with the list.
        string counterGrowth = findStatChange("Counter Limit", changesMade);
        if (counterGrowth != "Not Found")
        {
            counterattackTextBox.text = counterGrowth + "(" + allCounterAttacks + ")";
            counterattackTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
            counterIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else if (counterLimitVal == 0)
        {
            counterattackTextBox.text = "No counterattack";
            counterattackTextBox.rectTransform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            counterattackTextBox.text = counterLimitVal + "(" + allCounterAttacks + ")";
            counterattackTextBox.rectTransform.localScale = new Vector3(1, 1, 1);
        }

        if (findStatChange("Reflexes", changesMade) != "Not Found")
        {
            reflexesTextBox.text = findStatChange("Reflexes", changesMade);
            reflexesTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
            reflexesIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            reflexesTextBox.text = "" + reflexes;
            reflexesTextBox.rectTransform.localScale = new Vector3(1, 1, 1);
        }

        if (findStatChange("Strength", changesMade) != "Not Found")
        {
            strengthTextBox.text = findStatChange("Strength", changesMade);
            strengthTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
            strengthIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            strengthTextBox.text = "" + strength;
            strengthTextBox.rectTransform.localScale = new Vector3(1, 1, 1);
        }

        if (findStatChange("Psy", changesMade) != "Not Found")
        {
            psyTextBox.text = findStatChange("Psy", changesMade);
            psyTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
            psyIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            psyTextBox.text = "" + psy;
            psyTextBox.rectTransform.localScale = new Vector3(1, 1, 1);
        }

        if (findStatChange("Accuracy", changesMade) != "Not Found")
        {
            // Accuracy, dodge and the resistances carry a percent sign; the other stats are plain
            // numbers.
            accuracyTextBox.text = findStatChange("Accuracy", changesMade) + "%";
            accuracyTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
            accuracyIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            accuracyTextBox.text = "" + accuracy + "%";
            accuracyTextBox.rectTransform.localScale = new Vector3(1, 1, 1);
        }

        if (findStatChange("Dodge", changesMade) != "Not Found")
        {
            dodgeTextBox.text = findStatChange("Dodge", changesMade) + "%";
            dodgeTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
            dodgeIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            dodgeTextBox.text = "" + dodge + "%";
            dodgeTextBox.rectTransform.localScale = new Vector3(1, 1, 1);
        }

        if (findStatChange("Perception", changesMade) != "Not Found")
        {
            perceptionTextBox.text = findStatChange("Perception", changesMade);
            perceptionTextBox.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
            perceptionIcon.GetComponent<IconScript>().playThrobAnim();
        }
        else
        {
            perceptionTextBox.text = "" + perception;
            perceptionTextBox.rectTransform.localScale = new Vector3(1, 1, 1);
        }

        int currResText = 0;
        // Resistance keys come from scanning unitData.stats for names containing Res., while the
        // base value shown is read from baseStats. A key containing Res. that matches none of the
        // nine names below leaves every text box unchanged.
        foreach (KeyValuePair<string, int> stat in unitData.stats)
        {
            if (stat.Key.Contains("Res."))
            {
                int thisResVal;
                unitData.baseStats.TryGetValue(stat.Key, out thisResVal);
                if (findStatChange(stat.Key, changesMade) != "Not Found")
                {
                    if (stat.Key == "Slash Res.")
                    {
                        resSlashText.text = findStatChange(stat.Key, changesMade) + "%";
                        resSlashText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
                        resSlashIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if (stat.Key == "Pierce Res.")
                    {
                        resPierceText.text = findStatChange(stat.Key, changesMade) + "%";
                        resPierceText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
                        resPierceIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if (stat.Key == "Crush Res.")
                    {
                        resCrushText.text = findStatChange(stat.Key, changesMade) + "%";
                        resCrushText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
                        resCrushIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if (stat.Key == "Poison Res.")
                    {
                        resPoisonText.text = findStatChange(stat.Key, changesMade) + "%";
                        resPoisonText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
                        resPoisonIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if (stat.Key == "Mental Res.")
                    {
                        resMentalText.text = findStatChange(stat.Key, changesMade) + "%";
                        resMentalText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
                        resMentalIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if (stat.Key == "Heat Res.")
                    {
                        resHeatText.text = findStatChange(stat.Key, changesMade) + "%";
                        resHeatText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
                        resHeatIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if (stat.Key == "Cold Res.")
                    {
                        resColdText.text = findStatChange(stat.Key, changesMade) + "%";
                        resColdText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
                        resColdIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if (stat.Key == "Shadow Res.")
                    {
                        resShadowText.text = findStatChange(stat.Key, changesMade) + "%";
                        resShadowText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
                        resShadowIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                    else if (stat.Key == "Light Res.")
                    {
                        resLightText.text = findStatChange(stat.Key, changesMade) + "%";
                        resLightText.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1);
                        resLightIcon.GetComponent<IconScript>().playThrobAnim();
                    }
                }
                else
                {
                    if (stat.Key == "Slash Res.")
                    {
                        resSlashText.text = "" + thisResVal + "%";
                        resSlashText.rectTransform.localScale = new Vector3(1, 1, 1);
                    }
                    else if (stat.Key == "Pierce Res.")
                    {
                        resPierceText.text = "" + thisResVal + "%";
                        resPierceText.rectTransform.localScale = new Vector3(1, 1, 1);
                    }
                    else if (stat.Key == "Crush Res.")
                    {
                        resCrushText.text = "" + thisResVal + "%";
                        resCrushText.rectTransform.localScale = new Vector3(1, 1, 1);
                    }
                    else if (stat.Key == "Poison Res.")
                    {
                        resPoisonText.text = "" + thisResVal + "%";
                        resPoisonText.rectTransform.localScale = new Vector3(1, 1, 1);
                    }
                    else if (stat.Key == "Mental Res.")
                    {
                        resMentalText.text = "" + thisResVal + "%";
                        resMentalText.rectTransform.localScale = new Vector3(1, 1, 1);
                    }
                    else if (stat.Key == "Heat Res.")
                    {
                        resHeatText.text = "" + thisResVal + "%";
                        resHeatText.rectTransform.localScale = new Vector3(1, 1, 1);
                    }
                    else if (stat.Key == "Cold Res.")
                    {
                        resColdText.text = "" + thisResVal + "%";
                        resColdText.rectTransform.localScale = new Vector3(1, 1, 1);
                    }
                    else if (stat.Key == "Shadow Res.")
                    {
                        resShadowText.text = "" + thisResVal + "%";
                        resShadowText.rectTransform.localScale = new Vector3(1, 1, 1);
                    }
                    else if (stat.Key == "Light Res.")
                    {
                        resLightText.text = "" + thisResVal + "%";
                        resLightText.rectTransform.localScale = new Vector3(1, 1, 1);
                    }
                }
                currResText++;
            }
        }

        // For a unit with masteries, the masteries line written here replaces the "New Masteries"
        // text set by showNonStatChanges, because setText runs second. A unit with no masteries
        // keeps that preview.
        if (unitData.masteries.Count > 0)
        {
            allMasteries = Util.concatenateStringList(unitData.masteries, ", ", false);
            masteriesTextBox.text = "Masteries: " + allMasteries;
        }
    }

    /// <summary>
    /// Stops the throb on every stat and resistance icon, and reactivates all skill buttons while
    /// stopping their throb too. displayClass calls it before redrawing, so icons throb only for
    /// the class now shown.
    /// </summary>
    void stopThrobbing()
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
    /// Returns the value of the last stat entry in changesMade whose name equals statChanged, or
    /// the sentinel Not Found that every caller compares against. Entries of other kinds are passed
    /// over once their first element is checked, so their second element is never read here.
    /// </summary>
    string findStatChange(string statChanged, List<List<string>> changesMade)
    {
        string value = "Not Found";
        for (int i = 0; i< changesMade.Count; i++)
        {
            if (changesMade[i][0] == "stat" && changesMade[i][1] == statChanged)
            {
                value = changesMade[i][2].ToString();
            }
        }
        return value;
    }

    /// <summary>
    /// Logs the kind, name and value of each change entry, so it expects every entry to hold at
    /// least three elements.
    /// </summary>
    void listStatChanges(List<List<string>> changesMade)
    {
        for (int i = 0; i < changesMade.Count; i++)
        {
            Logger.Log("changesMade[" + i + "] = " + changesMade[i][0] + " , " + changesMade[i][1] + " , " + changesMade[i][2]);
        }
    }

    /// <summary>
    /// Fills the non-stat part of the preview from changesMade. New skills go onto skill buttons in
    /// order, mastery names are collected for the masteries line, and counterattack names go into
    /// newCounterAttacks for setText. It hides all skill buttons first, so only those used for this
    /// class stay visible.
    /// </summary>
    void showNonStatChanges(List<List<string>> changesMade) //skills, masteries, counter attacks
    {
        buttonSkillsList = unitData.getSkills(false, false);
        // This local list shadows the allMasteries field, which only setText writes.
        List<string> allMasteries = new List<string>();
        // Recreated on every call so counterattacks from a class previewed earlier don't carry
        // into this one.
        newCounterAttacks = new List<string>();
        int currButtonSkill;

        for (int i = 0; i < skillButtons.Count; i++)
        {
            skillButtons[i].gameObject.SetActive(false);
        }

        currButtonSkill = 0; //reset list whenever we're prepping changes for a new class -- avoids redundancies
        for (int i = 0; i < changesMade.Count; i++)
        {
            if (changesMade[i][0] == "skill")
            {
                string newSkill = changesMade[i][1];
                Logger.Log("   changesMade " + i + " = new skill: " + newSkill);
                // Only nine skill buttons exist, so skills past the ninth are left out of the
                // preview.
                if (currButtonSkill < skillButtons.Count)
                {
                    skillButtons[currButtonSkill].passData(battlefieldScript, null, null, unitData, newSkill, unitData.uniqueID, true, null, null);
                    int skilLCost = Util.getSkillCost(newSkill, unitData);

                    Logger.Log("   configuring skill button " + currButtonSkill + " in PromotionScreenScript with " + newSkill);
                    skillButtons[currButtonSkill].gameObject.SetActive(true);
                    currButtonSkill++;
                }
            }
            else if (changesMade[i][0] == "mastery")
            {
                Logger.Log("   found " + changesMade[i][0] + " in changesMade: " + changesMade[i][1]);
                // Drops the Mastery suffix and bolds the name with TextMeshPro rich text, so Fire
                // Mastery becomes <b>Fire</b>.
                allMasteries.Add("<b>" + changesMade[i][1].Replace(" Mastery", "") + "</b>");
            }
            else if (changesMade[i][0] == "counterattack")
            {
                Logger.Log("   found " + changesMade[i][0] + " in changesMade: " + changesMade[i][1]);
                // Drops the Counterattack suffix, so only the base name joins the counter line.
                newCounterAttacks.Add(changesMade[i][1].Replace(" Counterattack", ""));
            }
        }

        if (allMasteries.Count > 0) 
        {
            masteriesTextBox.text = "New Masteries: " + Util.concatenateStringList(allMasteries, ", ", true);
        }
        else
        {
            masteriesTextBox.text = "New Masteries: None.";
        }



    }

    /// <summary>
    /// Land units show the generic Movement icon. Other move types load a sprite
    /// named after the move type from Resources, and a missing asset leaves moveImage.sprite null.
    /// </summary>
    void setMoveIcon()
    {
        if (unitData.moveType != "Land")
        {
            Sprite thisSprite = Resources.Load<Sprite>("UI Sprites/Status Icons/" + unitData.moveType);
            moveImage.sprite = thisSprite;
        }
        else
        {
            moveImage.sprite = Resources.Load<Sprite>("UI Sprites/Status Icons/Movement");
        }
    }

    /// <summary>
    /// Collects the nine resistance text boxes once; the Count check keeps later promotions from
    /// adding them again.
    /// </summary>
    void populateResistanceTextList()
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
    /// Fills both button lists once, on first use. classButtons index i lines up with
    /// promotionClasses index i, and skillButton1 through skillButton9 fill skillButtons indices 0
    /// to 8, the order in which showNonStatChanges assigns skills.
    /// </summary>
    void populateButtonLists()
    {
        if (classButtons.Count == 0)
        {
            classButtons.Add(classBtn0); classButtons.Add(classBtn1); classButtons.Add(classBtn2); classButtons.Add(classBtn3); classButtons.Add(classBtn4);
            classButtons.Add(classBtn5); classButtons.Add(classBtn6); classButtons.Add(classBtn7); classButtons.Add(classBtn8); classButtons.Add(classBtn9);
        }
        if (skillButtons.Count == 0)
        {
            skillButtons.Add(skillButton1); skillButtons.Add(skillButton2); skillButtons.Add(skillButton3); skillButtons.Add(skillButton4);
            skillButtons.Add(skillButton5); skillButtons.Add(skillButton6); skillButtons.Add(skillButton7); skillButtons.Add(skillButton8); skillButtons.Add(skillButton9);
        }
    }

    /// <summary>
    /// While loadingChanges is set, one class is preloaded per frame. The flag is cleared one frame
    /// after the last class, when loadNextClassChanges sees the index past the end.
    /// </summary>
    void Update() //runs once per frame
    {
        /**
        each frame, attach a class's changes to a directory if needed
        then start loading next class if needed
        **/
        if (loadingChanges)
        {
            loadNextClassChanges();
        }
    }


}
