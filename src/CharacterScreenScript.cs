/*
 * Fills a character panel with one unit's data. newCharacter stores the unit and its helper
 * scripts, then writes the text boxes, the move and morale icons, the status-effect icons, and the
 * skill and inventory buttons. It then shows a portrait or an object image and plays the menu's
 * appear animation. update repeats only the fill steps for a fresh data object, so newCharacter
 * must have run first to build the fixed button and icon lists. Item boxes call back into the
 * flag, use, equip and unequip methods, which forward to the cut-scene script under the stored
 * unit's uniqueID.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Random=UnityEngine.Random;
using System.Linq;

public class CharacterScreenScript : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until newCharacter copies unitData.uniqueID into it; update does not change it,
    /// even when given a different unit.
    /// </summary>
    public int displayingUniqueID = -1;

    /// <summary>
    /// These three are set only by newCharacter; when cutSceneScript is null, every item action
    /// below does nothing.
    /// </summary>
    BattlefieldScript battlefieldScript;
    CutSceneScript cutSceneScript;
    ReserveInventoryScript reserveInvScipt;

    List<Image> resIcons = new List<Image>();
    /// <summary>
    /// Holds the 28 statFXIcon fields in order, so at most 28 status effects can be shown.
    /// </summary>
    List<GameObject> statFXIcons = new List<GameObject>();
    /// <summary>
    /// Holds 18 slots, so skills past the eighteenth get no button.
    /// </summary>
    List<Button> skillButtons = new List<Button>();
    /// <summary>
    /// Holds 12 slots; invButtons[i] always shows inventory[i].
    /// </summary>
    List<Button> invButtons = new List<Button>();

    /// <summary>
    /// Rebuilt from unitData.getSkills on each configureSkillButtons call; index i matches
    /// skillButtons[i].
    /// </summary>
    List<string> buttonSkillsList = new List<string>();
    /// <summary>
    /// Holds the list returned by Util.cloneListOfItems, not unitData.inventory itself, and is
    /// replaced on every configureInvButtons call.
    /// </summary>
    List<Item> inventory = new List<Item>();

    /// <summary>
    /// Must carry a MenuHolderScript, which show and hide fetch on each call.
    /// </summary>
    public GameObject menuHolder;

    /// <summary>
    /// Hidden from the inspector, so it is set from code; it gates useItem, equipItem and
    /// unequipItem.
    /// </summary>
    [HideInInspector]
    public bool usingItemsAllowed;

    LoadedCharacter unitData;

    /// <summary>
    /// When false, every item box gets playerCanUse = true, whatever the unit's turn state.
    /// </summary>
    bool playerControlledUnit;

    public TextMeshProUGUI titleTextBox;
    public TextMeshProUGUI subtitleTextBox;

    public TextMeshProUGUI classTooltipTitleText;
    public TextMeshProUGUI classTooltipDescText;

    public TextMeshProUGUI statusEffectsTextBox;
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
    public TextMeshProUGUI moraleTextBox;

    public TextMeshProUGUI inventoryTextBox;
    public TextMeshProUGUI masteriesTextBox;
    public TextMeshProUGUI skillsTextBox;

    public TextMeshProUGUI physicalAttributesTextBox;

    /// <summary>
    /// Only three attribute buttons exist, so a character's fourth and later physical attributes
    /// are not shown.
    /// </summary>
    public ButtonGenericScript physicalAttributes0;
    public ButtonGenericScript physicalAttributes1;
    public ButtonGenericScript physicalAttributes2;

    public PortraitScript portrait;

    public Image moveIcon;
    public Image moraleIcon;
    /// <summary>
    /// The order of these fields sets the order of the effect icons, matching the order of
    /// unitData.statusEffects.
    /// </summary>
    public GameObject statFXIcon1,statFXIcon2,statFXIcon3,statFXIcon4,statFXIcon5,statFXIcon6,statFXIcon7,statFXIcon8,statFXIcon9,statFXIcon10,statFXIcon11,statFXIcon12,statFXIcon13,statFXIcon14,statFXIcon15,statFXIcon16,statFXIcon17,statFXIcon18,statFXIcon19,statFXIcon20,statFXIcon21,statFXIcon22,statFXIcon23,statFXIcon24,statFXIcon25,statFXIcon26,statFXIcon27,statFXIcon28;
    /// <summary>
    /// resText1 to resText9 show, in order, slash, pierce, crush, mental, heat, cold, poison,
    /// shadow and light resistance.
    /// </summary>
    public TextMeshProUGUI resText1, resText2, resText3, resText4, resText5, resText6, resText7, resText8, resText9;

    public Button skillButton1, skillButton2, skillButton3, skillButton4, skillButton5, skillButton6, skillButton7, skillButton8, skillButton9, skillButton10, skillButton11, skillButton12, skillButton13, skillButton14, skillButton15, skillButton16, skillButton17, skillButton18;
    public Button invButton1, invButton2, invButton3, invButton4, invButton5, invButton6, invButton7, invButton8, invButton9, invButton10, invButton11, invButton12;

    /// <summary>
    /// color goes only to the portrait of "character" units. isUnderPlayersControl is kept for the
    /// inventory buttons' playerCanUse rule.
    /// </summary>
    public void newCharacter(LoadedCharacter _unitData, BattlefieldScript _battlefieldScript, CutSceneScript _cutSceneScript, ReserveInventoryScript _reserveInvScipt, string color, bool isUnderPlayersControl = true)
    {
        unitData = _unitData;
        battlefieldScript = _battlefieldScript;
        cutSceneScript = _cutSceneScript;
        reserveInvScipt = _reserveInvScipt;
        displayingUniqueID = unitData.uniqueID;
        playerControlledUnit = isUnderPlayersControl;

		setText();
        setMoveIcon();
        setMoraleIcon();

        // Each populate call must come before its configure call, because configure loops over the
        // list; on later calls the populate guards skip the work, so nothing is added twice.
        populateSFXIconList();
        configureSFXIcons();

        populateSkillButtonList();
        configureSkillButtons();
        populateInvButtonList();

        // Sorts the unit's own inventory and writes it back before configureInvButtons clones it,
        // so the buttons follow the category order Weapons, Misc., Armor, Consumables; update
        // skips this sort.
        unitData.inventory = Util.sortItems(unitData.inventory, new List<string>(){"Weapons", "Misc.", "Armor", "Consumables"}, 0);
        configureInvButtons();

        // Only "character" units get a face portrait; other units show their spriteSet, and 3D
        // ones pass an empty sprite URL.
        if (unitData.category == "character")
        {
            portrait.newPortrait(unitData.portrait, unitData.defaultFacialExpression, color, "", true);
        } else {
            string spriteURL = unitData.spriteSet;
            if (unitData.is3D)
            {
                spriteURL = "";
            }
            portrait.newObject(spriteURL);
        }

        menuHolder.GetComponent<MenuHolderScript>().playAppearAnim();
    }

    public void hide()
    {
        menuHolder.GetComponent<MenuHolderScript>().playDisappearAnim();
    }

    /// <summary>
    /// Refreshes text, icons and buttons for _unitData. It does not re-sort the inventory, redraw
    /// the portrait, change displayingUniqueID or replay the appear animation; if newCharacter
    /// never ran, the lists are empty and no icons or buttons change.
    /// </summary>
    public void update(LoadedCharacter _unitData)
    {
        unitData = _unitData;
        setText();
        setMoveIcon();
        setMoraleIcon();

        configureSFXIcons();
        configureInvButtons();
        configureSkillButtons();
    }

    private void setText()
    {
        titleTextBox.text = unitData.getName();
        // Level and Experience are read with the indexer, so a unit without either key throws
        // KeyNotFoundException here. Example: Level 3, class Scout, Experience 40 gives "Level 3
        // Scout  ( 40 / 100 experience )".
        subtitleTextBox.text = "Level " + unitData.stats["Level"] + " " + unitData.charClass + "  ( " + unitData.stats["Experience"] + " / 100 experience )";

        classTooltipTitleText.text = unitData.charClass;
        CharClass classRef = Util.getCharClass(unitData.charClass);
        // "NOT FOUND" is the name Util.getCharClass's result carries when the class has no match;
        // the tooltip description is then left blank.
        if (classRef.name != "NOT FOUND")
        {
            classTooltipDescText.text = classRef.shortDesc;
        } else {
            classTooltipDescText.text = "";
        }

        // The effects themselves appear as icons from configureSFXIcons; this box only holds the
        // label, or "None".
        if (unitData.statusEffects == null || unitData.statusEffects.Count == 0)
        {
            statusEffectsTextBox.text = "Status Effects: None";
        } else {
            statusEffectsTextBox.text = "Status Effects:";
        }

        // TryGetValue sets its out value to 0 when the key is missing, so a stat absent from
        // either dictionary shows as 0 and does not throw.
        int health_stat = 0;
        unitData.stats.TryGetValue("Health", out health_stat);
        int health_base_stat = 0;
        unitData.baseStats.TryGetValue("Health", out health_base_stat);

        int energy_stat = 0;
        unitData.stats.TryGetValue("Energy", out energy_stat);
        int energy_base_stat = 0;
        unitData.baseStats.TryGetValue("Energy", out energy_base_stat);

        int steps_stat = 0;
        // The current movement maximum comes from "Max Steps", but the bracketed base value comes
        // from "Speed" in baseStats.
        unitData.stats.TryGetValue("Max Steps", out steps_stat);
        int steps_base_stat = 0;
        unitData.baseStats.TryGetValue("Speed", out steps_base_stat);

        int counter_limit_stat = 0, counter_limit_base_stat = 0, reflexes_stat = 0, reflexes_base_stat = 0, strength_stat = 0, strength_base_stat = 0, psy_stat = 0, psy_base_stat = 0, accuracy_stat = 0, accuracy_base_stat = 0, dodge_stat = 0, dodge_base_stat = 0, perception_stat = 0, perception_base_stat = 0, morale_stat = 0;
        unitData.stats.TryGetValue("Counter Limit", out counter_limit_stat);
        unitData.baseStats.TryGetValue("Counter Limit", out counter_limit_base_stat);
        unitData.stats.TryGetValue("Reflexes", out reflexes_stat);
        unitData.baseStats.TryGetValue("Reflexes", out reflexes_base_stat);
        unitData.stats.TryGetValue("Strength", out strength_stat);
        unitData.baseStats.TryGetValue("Strength", out strength_base_stat);
        unitData.stats.TryGetValue("Psy", out psy_stat);
        unitData.baseStats.TryGetValue("Psy", out psy_base_stat);
        unitData.stats.TryGetValue("Accuracy", out accuracy_stat);
        unitData.baseStats.TryGetValue("Accuracy", out accuracy_base_stat);
        unitData.stats.TryGetValue("Dodge", out dodge_stat);
        unitData.baseStats.TryGetValue("Dodge", out dodge_base_stat);
        unitData.stats.TryGetValue("Perception", out perception_stat);
        unitData.baseStats.TryGetValue("Perception", out perception_base_stat);
        unitData.stats.TryGetValue("Morale", out morale_stat);

        string masteriesText = Util.concatenateStringList(unitData.masteries);

        // Format is current/max (base); for example getHealth() 12, stats Health 20 and baseStats
        // Health 18 give "12/20  (18)".
        healthTextBox.text = unitData.getHealth() + "/" + health_stat + "  (" + health_base_stat + ")";
        energyTextBox.text = unitData.getEnergy() + "/" + energy_stat + "  (" + energy_base_stat + ")";
        movementTextBox.text = unitData.getSteps() + "/" + steps_stat + "  (" + steps_base_stat + ")";

        // A Counter Limit below 1, including a missing key read as 0, means no counterattack.
        // Otherwise the unit's counterAttacks list is shown, or getTempCounterAttacks() when that
        // list is empty.
        if (counter_limit_stat < 1)
        {
            counterattackTextBox.text = "No counterattack";
        } else if (unitData.counterAttacks.Count == 0) {
            counterattackTextBox.text = unitData.getCounters() + "/" + counter_limit_stat + "  (" + counter_limit_base_stat + "): " + Util.concatenateStringList(unitData.getTempCounterAttacks(), ", ", true);
        } else {
            string counterText = Util.concatenateStringList(unitData.counterAttacks);
            counterattackTextBox.text = unitData.getCounters() + "/" + counter_limit_stat + "  (" + counter_limit_base_stat + "): " + counterText;
        }

        reflexesTextBox.text = unitData.getReflexes() + "/" + reflexes_stat + "  (" + reflexes_base_stat + ")";
        strengthTextBox.text = strength_stat + "  (" + strength_base_stat + ")";
        psyTextBox.text = psy_stat + "  (" + psy_base_stat + ")";
        // Accuracy and dodge are shown as percentages; the other attribute lines show plain
        // numbers as stat (base).
        accuracyTextBox.text = accuracy_stat + "%  (" + accuracy_base_stat + "%)";
        dodgeTextBox.text = dodge_stat + "%  (" + dodge_base_stat + "%)";
        perceptionTextBox.text = perception_stat + "  (" + perception_base_stat + ")";

        // All three attribute buttons are hidden and the text cleared first, so a previously shown
        // unit's attributes do not stay on screen for a unit with fewer or none.
        physicalAttributesTextBox.text = "";
        List<ButtonGenericScript> phsyAttrButtons = new List<ButtonGenericScript>(){ physicalAttributes0, physicalAttributes1, physicalAttributes2 };
        for (int i = 0; i < phsyAttrButtons.Count; i++)
        {
            phsyAttrButtons[i].hide();
        }
        if (unitData.category == "character" && unitData.physicalAttributes != null && unitData.physicalAttributes.Count > 0)
        {
            // The text box only gets this heading; each attribute's name appears on its button,
            // and its "txt" entry is passed to that button with the name.
            string attributesText = "<b>Physical attributes:</b> ";
            for (int i = 0; i < unitData.physicalAttributes.Count; i++)
            {
                string name = null;
                unitData.physicalAttributes[i].TryGetValue("name", out name);
                string description = null;
                unitData.physicalAttributes[i].TryGetValue("txt", out description);
                // An attribute without a "name" entry is skipped and its button stays hidden; the
                // later attributes keep their own indexes and are not shifted down. Indexes 3 and
                // above are ignored.
                if (name != null && i < phsyAttrButtons.Count)
                {
                    phsyAttrButtons[i].passData(name, description);
                    phsyAttrButtons[i].setBtnText(name);
                    phsyAttrButtons[i].show();
                }
            }
            physicalAttributesTextBox.text = attributesText;
        }

        // Morale is only turned into text for characters; a character with no Morale key passes 0
        // to Util.getMoraleString.
        if (unitData.category == "character")
        {
            moraleTextBox.text = Util.getMoraleString(morale_stat);
        } else {
            moraleTextBox.text = "Not applicable";
        }

        // Current resistances come from stats and base ones from baseStats, shown as current%
        // (base%); for example 25 and 10 give "25%  (10%)".
        int slashDmgPc = 0, pierceDmgPc = 0, crushDmgPc = 0, mentalDmgPc = 0, heatDmgPc = 0, coldDmgPc = 0, poisonDmgPc = 0, shadowDmgPc = 0, lightDmgPc = 0;
        unitData.stats.TryGetValue("Slash Res.", out slashDmgPc);
        unitData.stats.TryGetValue("Pierce Res.", out pierceDmgPc);
        unitData.stats.TryGetValue("Crush Res.", out crushDmgPc);
        unitData.stats.TryGetValue("Mental Res.", out mentalDmgPc);
        unitData.stats.TryGetValue("Heat Res.", out heatDmgPc);
        unitData.stats.TryGetValue("Cold Res.", out coldDmgPc);
        unitData.stats.TryGetValue("Poison Res.", out poisonDmgPc);
        unitData.stats.TryGetValue("Shadow Res.", out shadowDmgPc);
        unitData.stats.TryGetValue("Light Res.", out lightDmgPc);

        int slashRess = 0, pierceRess = 0, crushRess = 0, mentalRess = 0, heatRess = 0, coldRess = 0, poisonRess = 0, shadowRess = 0, lightRess = 0;
        unitData.baseStats.TryGetValue("Slash Res.", out slashRess);
        unitData.baseStats.TryGetValue("Pierce Res.", out pierceRess);
        unitData.baseStats.TryGetValue("Crush Res.", out crushRess);
        unitData.baseStats.TryGetValue("Mental Res.", out mentalRess);
        unitData.baseStats.TryGetValue("Heat Res.", out heatRess);
        unitData.baseStats.TryGetValue("Cold Res.", out coldRess);
        unitData.baseStats.TryGetValue("Poison Res.", out poisonRess);
        unitData.baseStats.TryGetValue("Shadow Res.", out shadowRess);
        unitData.baseStats.TryGetValue("Light Res.", out lightRess);

        resText1.text = slashDmgPc + "%  (" + slashRess + "%)";
        resText2.text = pierceDmgPc + "%  (" + pierceRess + "%)";
        resText3.text = crushDmgPc + "%  (" + crushRess + "%)";
        resText4.text = mentalDmgPc + "%  (" + mentalRess + "%)";
        resText5.text = heatDmgPc + "%  (" + heatRess + "%)";
        resText6.text = coldDmgPc + "%  (" + coldRess + "%)";
        resText7.text = poisonDmgPc + "%  (" + poisonRess + "%)";
        resText8.text = shadowDmgPc + "%  (" + shadowRess + "%)";
        resText9.text = lightDmgPc + "%  (" + lightRess + "%)";

        masteriesTextBox.text = "<b>Equipment Masteries:</b> " + masteriesText;
        // Replaces the heading's empty tail with "None" when the joined masteries text is empty.
        if (masteriesText == "")
        {
            masteriesTextBox.text = "<b>Equipment Masteries:</b> None";
        }

        // Runs last on purpose, so it blanks the subtitle, masteries and skills text set above for
        // every non-character unit.
        if (unitData.category != "character")
        {
            subtitleTextBox.text = "";
            masteriesTextBox.text = "";
            skillsTextBox.text = "";
        }
    }

    /// <summary>
    /// Non-land movers among characters get an icon named after their moveType; every other case
    /// uses the "Movement" icon. Resources.Load returns null for a missing sprite, which leaves the
    /// image with no sprite.
    /// </summary>
    private void setMoveIcon()
    {
        if (unitData.category == "character" && unitData.moveType != "Land")
        {
            Sprite moveIconSprite = Resources.Load<Sprite>("UI Sprites/Status Icons/" + unitData.moveType);
            moveIcon.sprite = moveIconSprite;
        } else {
            moveIcon.sprite = Resources.Load<Sprite>("UI Sprites/Status Icons/Movement");
        }
    }

    /// <summary>
    /// Only a negative Morale switches to the "Morale Low" icon. Zero, positive values and a
    /// missing key all show "Morale".
    /// </summary>
    private void setMoraleIcon()
    {
        if (unitData.stats.ContainsKey("Morale"))
        {
            string moraleIconName = "Morale";
            if (unitData.stats["Morale"] < 0)
            {
                moraleIconName = "Morale Low";
            }
            moraleIcon.sprite = Resources.Load<Sprite>("UI Sprites/Status Icons/" + moraleIconName);
        } else {
            moraleIcon.sprite = Resources.Load<Sprite>("UI Sprites/Status Icons/Morale");
        }
    }

    /// <summary>
    /// The empty-list guard lets newCharacter run repeatedly without appending the 28 icons again.
    /// </summary>
    private void populateSFXIconList()
    {
        if (statFXIcons.Count == 0)
        {
            statFXIcons.Add(statFXIcon1);
            statFXIcons.Add(statFXIcon2);
            statFXIcons.Add(statFXIcon3);
            statFXIcons.Add(statFXIcon4);
            statFXIcons.Add(statFXIcon5);
            statFXIcons.Add(statFXIcon6);
            statFXIcons.Add(statFXIcon7);
            statFXIcons.Add(statFXIcon8);
            statFXIcons.Add(statFXIcon9);
            statFXIcons.Add(statFXIcon10);
            statFXIcons.Add(statFXIcon11);
            statFXIcons.Add(statFXIcon12);
            statFXIcons.Add(statFXIcon13);
            statFXIcons.Add(statFXIcon14);
            statFXIcons.Add(statFXIcon15);
            statFXIcons.Add(statFXIcon16);
            statFXIcons.Add(statFXIcon17);
            statFXIcons.Add(statFXIcon18);
            statFXIcons.Add(statFXIcon19);
            statFXIcons.Add(statFXIcon20);
            statFXIcons.Add(statFXIcon21);
            statFXIcons.Add(statFXIcon22);
            statFXIcons.Add(statFXIcon23);
            statFXIcons.Add(statFXIcon24);
            statFXIcons.Add(statFXIcon25);
            statFXIcons.Add(statFXIcon26);
            statFXIcons.Add(statFXIcon27);
            statFXIcons.Add(statFXIcon28);
        }
    }

    /// <summary>
    /// Reads unitData.statusEffects.Count without a null check, so statusEffects must be non-null
    /// here, although setText accepts null. Every icon object must carry an IconScript.
    /// </summary>
    private void configureSFXIcons()
    {
        for (int i = 0; i < statFXIcons.Count; i++)
        {
            IconScript iconRef = statFXIcons[i].GetComponent<IconScript>();
            // Icon i shows effect i; the tooltip text comes from Util.getStatusEffectDescription
            // and the sprite path from the effect's name. Icons past the effect count are hidden.
            if (i < unitData.statusEffects.Count) {
                iconRef.changeTooltip(unitData.statusEffects[i].name, Util.getStatusEffectDescription(unitData.statusEffects[i].name));
                iconRef.changeSprite("UI Sprites/Status Effect Icons/" + unitData.statusEffects[i].name);
                iconRef.showHide(true);
            } else {
                iconRef.showHide(false);
            }
        }
    }

    /// <summary>
    /// Guarded like populateSFXIconList, so the 18 buttons are added once only.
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

    private void configureSkillButtons()
    {
        buttonSkillsList = unitData.getSkills(false, false);
        for (int i = 0; i < skillButtons.Count; i++)
        {
            if (i < buttonSkillsList.Count)
            {
                skillButtons[i].gameObject.SetActive(true);
            } else {
                skillButtons[i].gameObject.SetActive(false);
            }

            // Right after the SetActive call above, activeSelf is true only when i <
            // buttonSkillsList.Count, so buttonSkillsList[i] is always in range here.
            if (skillButtons[i].gameObject.activeSelf)
            {
                // Hands the button its battlefield, unit, skill name and unit ID; the null
                // arguments and true flag are passed as they stand.
                skillButtons[i].GetComponent<ButtonSkillScript>().passData(battlefieldScript, null, null, unitData, buttonSkillsList[i], unitData.uniqueID, true, null, null);

                int skillCost = Util.getSkillCost(buttonSkillsList[i], unitData);

                Logger.Log("   configuring skill button " + i + " in CharacterScreenScript; buttonSkillsList[" + i + "/" + buttonSkillsList.Count + "] = " + buttonSkillsList[i]);
                // Buttons are reused between units, so the color is reset to white before it may
                // be dimmed. Cost 5 with energy 3 turns red; cost 3 with energy 3 stays white,
                // since only a cost above the current energy dims.
                skillButtons[i].image.color = Util.whiteBase;
                if (skillCost > unitData.getEnergy())
                {
                    skillButtons[i].image.color = Util.reddedOut;
                }
            }
        }
    }

    /// <summary>
    /// Guarded like the other populate methods, so the 12 buttons are added once only.
    /// </summary>
    private void populateInvButtonList()
    {
        if (invButtons.Count == 0)
        {
            invButtons.Add(invButton1);
            invButtons.Add(invButton2);
            invButtons.Add(invButton3);
            invButtons.Add(invButton4);
            invButtons.Add(invButton5);
            invButtons.Add(invButton6);
            invButtons.Add(invButton7);
            invButtons.Add(invButton8);
            invButtons.Add(invButton9);
            invButtons.Add(invButton10);
            invButtons.Add(invButton11);
            invButtons.Add(invButton12);
        }
    }

    /// <summary>
    /// itemBoxNum is the index of the box that opened its options. Every other box closes its
    /// options and is marked as having another box open. An index outside 0 to 11 closes and marks
    /// all twelve.
    /// </summary>
    public void flagItemBoxOptionsOpen(int itemBoxNum)
    {
        for (int i = 0; i < invButtons.Count; i++)
        {
            if (i != itemBoxNum)
            {
                invButtons[i].GetComponent<ItemBoxScript>().hideOptions();
            }
        }
        for (int i = 0; i < invButtons.Count; i++)
        {
            if (i != itemBoxNum)
            {
                invButtons[i].GetComponent<ItemBoxScript>().otherBoxHasOptionsOpen = true;
            }
        }
    }

    /// <summary>
    /// Clears the flag on all twelve boxes, the opening box included.
    /// </summary>
    public void flagItemBoxOptionsClosed()
    {
        for (int i = 0; i < invButtons.Count; i++)
        {
            invButtons[i].GetComponent<ItemBoxScript>().otherBoxHasOptionsOpen = false;
        }
    }

    /// <summary>
    /// When no cut-scene script is set or items are not allowed, the request is dropped without
    /// feedback.
    /// </summary>
    public void useItem(Item item, ItemBoxScript itemBox)
    {
        if (cutSceneScript != null && usingItemsAllowed)
        {
            cutSceneScript.useItem(unitData.uniqueID, item, itemBox);
        }
    }

    /// <summary>
    /// Unlike use and unequip, a refused equip shows a "Can't equip items here!" pop-up, but only
    /// when a cut-scene script exists.
    /// </summary>
    public void equipItem(Item item, ItemBoxScript itemBox)
    {
        if (cutSceneScript != null)
        {
            if (usingItemsAllowed == true)
            {
                cutSceneScript.equipItem(unitData.uniqueID, item, itemBox);
            } else {
                itemBox.spawnPopUp("Can't equip items here!", "maroon");
            }
        }
    }

    public void unequipItem(Item item)
    {
        if (cutSceneScript != null && usingItemsAllowed)
        {
            cutSceneScript.unequipItem(unitData.uniqueID, item);
        }
    }

    public PortraitScript getPortrait()
    {
        return portrait;
    }

    /// <summary>
    /// Only characters and item sacks show items; for any other unit all twelve buttons are hidden
    /// and the label is blank.
    /// </summary>
    private void configureInvButtons()
    {
        inventoryTextBox.text = "";
        if (unitData.category == "character" || unitData.isItemSack == true)
        {
            // GetComponent returns the first CharacterScreenScript on this object; it is passed to
            // every item box for its callbacks.
            CharacterScreenScript thisScript = this.gameObject.GetComponent<CharacterScreenScript>();
            inventory = Util.cloneListOfItems(unitData.inventory);
            Logger.Log("unit " + unitData.uniqueID + ", " + unitData.getName() + ", has an inventory of " + unitData.inventory.Count + " items");
            if (unitData.isItemSack == false)
            {
                // The "/12" matches the twelve buttons; items past the twelfth are counted but get
                // no button.
                inventoryTextBox.text = "Inventory (" + inventory.Count + "/12)";
            } else {
                inventoryTextBox.text = "Contains:";
            }

            for (int i = 0; i < invButtons.Count; i++)
            {
                if (i < inventory.Count)
                {
                    Logger.Log("   inv button " + i + " in CharacterScreenScript; item " + i + "/" + (inventory.Count - 1) + " = " + inventory[i].itemName + " with removedStatus " + inventory[i].removedStatus);
                    invButtons[i].gameObject.SetActive(true);
                } else {
                    invButtons[i].gameObject.SetActive(false);
                }

                if (invButtons[i].gameObject.activeSelf)
                {
                    // playerCanUse starts as turnEnded. It is forced true for units not under
                    // player control, and for stunned or frozen ones. Example: a player unit whose
                    // turn has not ended and has no such status gets false.
                    bool playerCanUse = unitData.turnEnded;
                    if (playerControlledUnit == false)
                    {
                        playerCanUse = true;
                    } else if (unitData.hasStatus("Stunned", -1) == true || unitData.hasStatus("Frozen", -1) == true)
                    {
                        playerCanUse = true;
                    }
                    
                    ItemBoxScript itemBoxRef = invButtons[i].GetComponent<ItemBoxScript>();
                    // Equipped state is looked up by itemID. The box also receives the Enthralled
                    // status, the unit's category and its uniqueID.
                    itemBoxRef.passData(battlefieldScript, thisScript, reserveInvScipt, null, null, null, null, inventory[i], unitData.isEquipped(inventory[i].itemID), unitData.usedItem, playerCanUse, unitData.hasStatus("Enthralled", -1), unitData.category, unitData.uniqueID, -1);
                    // optionsCancelClicked is called on each box after its new data is passed.
                    itemBoxRef.optionsCancelClicked();
                    // Reset to white first, then dimmed for characters when canUseItem fails. Once
                    // usedItem is set, items whose useableWith is "Consumable" are dimmed as well.
                    invButtons[i].image.color = Util.whiteBase;
                    if (unitData.category == "character")
                    {
                        if (unitData.canUseItem(inventory[i]) == false)
                        {
                            invButtons[i].image.color = Util.reddedOut;
                        }
                        if (unitData.usedItem == true && inventory[i].useableWith == "Consumable")
                        {
                            invButtons[i].image.color = Util.reddedOut;
                        }
                    }
                }
            }
        } else {
            for (int i = 0; i < invButtons.Count; i++)
            {
                invButtons[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the data object last passed to newCharacter or update.
    /// </summary>
    public LoadedCharacter showingWhom()
    {
        return unitData;
    }
}
