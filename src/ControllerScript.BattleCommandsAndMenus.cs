using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using UnityEngine.SceneManagement;

#nullable enable

/// <summary>
/// The controller script keeps track of various overarching aspects of the battlefield, most practically the info bar, the action menu, and animations
/// It also serves as a centralized location for functions that appear in various places, like navigating the map
/// </summary>
public partial class ControllerScript : MonoBehaviour, IActionBridge
{
    #region Action Menu

    /// <summary>
    /// Teaches the specified skill for the character on their team; can also add Proficiencies! 
    /// </summary>
    /// <param name="char1Name">Teaching character (must be on team with char2)</param>
    /// <param name="char2Name">Learning character</param>
    /// <param name="showOnLevelUpScreen">show on Level Up Screen?</param>
    public void teach(string char1Name, string char2Name, bool showOnLevelUpScreen)
    {
        // Every lookup here treats a LoadedCharacter whose category is "Not Found" as a miss, so a
        // name that doesn't resolve makes the whole call a silent no-op instead of an exception.
        Logger.Log("running teach() in Nighttime; char1Name = " + char1Name + ", char2Name = " + char2Name);
        LoadedCharacter teachChar = getUnitDataFromName(char1Name);
        if (teachChar.category != "Not Found")
        {
            LoadedCharacter learnChar = getUnitDataFromName(char2Name);
            if (learnChar.category != "Not Found")
            {
                // teach
                string skillOrProficiency = teachChar.teachSkill(learnChar);
                // A null result from teachSkill means nothing was passed on; in that case no
                // memories are recorded and no stats or skills change.
                if (skillOrProficiency != null)
                {
                    // Each level-up entry is three strings in a fixed order: the kind
                    // ("proficiency" or "skill"), the name, then the display line.
                    // createLevelUpScreen gets a list of such entries, here just one.
                    List<string> useInLevelUpScreen = new List<string>();
                    // handle text here
                    teachChar.addMemory("taught " + skillOrProficiency, Util.currScene, learnChar.getName(), learnChar.uniqueID, "positive");
                    learnChar.addMemory("learned " + skillOrProficiency, Util.currScene, teachChar.getName(), teachChar.uniqueID, "positive");
                    // A result ending in " Proficiency" raises a stat instead of adding a skill.
                    // The suffix is stripped so the rest is the stat key, e.g. "Sword Proficiency"
                    // becomes "Sword", and learnChar.stats["Sword"] goes up by
                    // Util.getStatIncreaseAmount("Sword").
                    if (skillOrProficiency.Contains(" Proficiency"))
                    {
                        skillOrProficiency = skillOrProficiency.Replace(" Proficiency", "");
                        int increaseAmount = Util.getStatIncreaseAmount(skillOrProficiency);
                        // The indexer add assumes the stat key already exists in stats; a
                        // proficiency with no matching stat entry will throw here.
                        learnChar.stats[skillOrProficiency] += increaseAmount;
                        useInLevelUpScreen.Add("proficiency");
                        useInLevelUpScreen.Add(skillOrProficiency);
                        useInLevelUpScreen.Add("Gained " + increaseAmount.ToString() + " bonus proficiency in " + skillOrProficiency + "!");
                    }
                    else
                    {
                        // Skills are appended with no duplicate check, so teaching the same skill
                        // twice leaves two entries.
                        learnChar.skills.Add(skillOrProficiency);
                        useInLevelUpScreen.Add("skill");
                        useInLevelUpScreen.Add(skillOrProficiency);
                        useInLevelUpScreen.Add("Learned new skill: " + skillOrProficiency + "!");
                    }
                    // The skill or proficiency has already been applied by this point, so
                    // showOnLevelUpScreen only decides whether the player sees it.
                    if (showOnLevelUpScreen)
                    {
                        createLevelUpScreen(learnChar, new List<List<string>>() { useInLevelUpScreen });
                    }
                }
            }
        }
    }

    /// <summary>
    /// clears all of the natural skills from a unit
    /// </summary>
    /// <param name="charName">name of char who will lose skills</param>
    public void clearSkills(string charName)
    {
        Logger.Log("running clearSkills() in ControllerScript; " + charName + " will lose all natural skills!");
        LoadedCharacter removeChar = getUnitDataFromName(charName);
        if (removeChar.category != "Not Found")
        {
            // Only the natural skills list is replaced. Skills granted by equipment are not held
            // in this list and stay.
            removeChar.skills = new List<string>();
            //update action menu if applicable
            if (actionsMenuCG.alpha == 1 && battlefieldScript != null)
            {
                if (battlefieldScript.selectedUnit == removeChar.uniqueID)
                {
                    configureActionsMenu(removeChar, battlefieldScript.getSpaceDataFromCoords(removeChar.coords[0], removeChar.coords[1]));
                }
            }
        }
    }

    /// <summary>
    /// Removes the specified skill from the unit with the associated name
    /// </summary>
    /// <param name="charName">name of char who will lose skill</param>
    /// <param name="skillName">name of skill that will be removed</param>
    public void removeSkill(string charName, string skillName)
    {
        Logger.Log("running removeSkill() in ControllerScript; " + charName + " will lose " + skillName);
        LoadedCharacter removeChar = getUnitDataFromName(charName);
        if (removeChar.category != "Not Found")
        {
            // The loop runs backward so RemoveAt doesn't shift the indices still to be visited;
            // every copy of skillName is removed, not just the first.
            for (int i = removeChar.skills.Count - 1; i >= 0; i--)
            {
                if (removeChar.skills[i] == skillName)
                {
                    removeChar.skills.RemoveAt(i);
                }
            }
            //update action menu if applicable
            if (actionsMenuCG.alpha == 1 && battlefieldScript != null)
            {
                if (battlefieldScript.selectedUnit == removeChar.uniqueID)
                {
                    configureActionsMenu(removeChar, battlefieldScript.getSpaceDataFromCoords(removeChar.coords[0], removeChar.coords[1]));
                }
            }
        }
    }

    /// <summary>
    /// Gives a Camp Activity to the specified unit; camp activities will not carry over between maps like masteries etc.
    /// </summary>
    /// <param name="charName">name of char who will learn activity</param>
    /// <param name="activityName">name of activity being learned</param>
    public void learnCampActivity(string charName, string activityName)
    {
        // Camp activities are kept by the character but, as the summary says, don't carry over
        // between maps the way masteries do.
        Logger.Log("running learnCampActivity() in ControllerScript; " + charName + " will learn " + activityName + " activityName");
        LoadedCharacter learnerChar = getUnitDataFromName(charName);
        if (learnerChar.category != "Not Found")
        {
            learnerChar.learnCampActivities(activityName);
        }
    }

    /// <summary>
    /// Gives a mastery to the specified unit for future levels
    /// </summary>
    /// <param name="charName">name of char who will learn mastery</param>
    /// <param name="masteryName">name of mastery being learned</param>
    public void learnMastery(string charName, string masteryName)
    {
        Logger.Log("running learnMastery() in ControllerScript; " + charName + " will learn " + masteryName + " mastery");
        LoadedCharacter learnerChar = getUnitDataFromName(charName);
        if (learnerChar.category != "Not Found")
        {
            learnerChar.learnMasteries(masteryName);
        }
    }

    /// <summary>
    /// Removes a mastery from the specified unit, then rechecks their equipment requirements
    /// </summary>
    /// <param name="charName">name of char who will lose mastery</param>
    /// <param name="masteryName">name of mastery being lost</param>
    public void removeMastery(string charName, string masteryName)
    {
        Logger.Log("running removeMastery() in ControllerScript; " + charName + " will lose " + masteryName + " mastery");
        LoadedCharacter removeChar = getUnitDataFromName(charName);
        if (removeChar.category != "Not Found")
        {
            // The loop runs backward so every duplicate entry of the mastery is removed safely
            // while iterating.
            for (int i = removeChar.masteries.Count - 1; i >= 0; i--)
            {
                if (removeChar.masteries[i] == masteryName)
                {
                    removeChar.masteries.RemoveAt(i);
                }
            }
            // Equipment is rechecked after the masteries change, since losing a mastery can leave
            // equipped items whose requirements are no longer met.
            removeChar.checkEquipmentForReqs();
        }
    }

    #endregion Fundamental Methods

    #region Battle Commands

    /// <summary>
    /// Removes the specified UnitSpawn from the level, to be sent to BattlefieldScript when the next level is loaded
    /// </summary>
    /// <param name="loadID">name of load ID</param>
    /// <param name="armyNum">army number (-1 = don't care; thus, any empty string params are ignored as this param is automatically set to -1 if blank
    /// <param name="yCoord">y coord as a string</param>
    /// <param name="xCoord">x coord as a string</param>
    /// <param name="onTurn">turn  as a string</param>
    public void removeSpawn(string loadID, string armyNum, string yCoord, string xCoord, string onTurn)
    {
        Logger.Log("running removeSpawn() in ControllerScript; loadID = " + loadID);
        // The loop runs backward so the single RemoveAt before returning can't skip entries. Only
        // the first matching spawn from the end of the list is removed.
        for (int i = LoadLevel.unitTypes.Count - 1; i >= 0; i--)
        {
            string inspectLoadID;
            LoadLevel.unitTypes[i].TryGetValue("Load ID", out inspectLoadID);
            // Spawn entries without a "Load ID" key are never candidates, even when loadID is
            // "-ANY-".
            if (inspectLoadID != null)
            {
                if (inspectLoadID == loadID || loadID == "-ANY-")
                {
                    // found it
                    bool checkArmyNum = false;
                    bool checkYCoord = false;
                    bool checkXCoord = false;
                    bool checkOnTurn = false;
                    // An empty string or "-1" means "don't filter on this field". The same rule
                    // covers army, Y, X and turn. Any other value must match the stored string
                    // exactly, so "05" doesn't match "5".
                    if (armyNum == "" || armyNum == "-1")
                    {
                        checkArmyNum = true;
                    }
                    else
                    {
                        string loadArmyNum;
                        LoadLevel.unitTypes[i].TryGetValue("Army", out loadArmyNum);
                        if (loadArmyNum != null)
                        {
                            if (loadArmyNum == armyNum)
                            {
                                checkArmyNum = true;
                            }
                        }
                    }
                    if (yCoord == "" || yCoord == "-1")
                    {
                        checkYCoord = true;
                    }
                    else
                    {
                        string loadYCoord;
                        LoadLevel.unitTypes[i].TryGetValue("Y Coord", out loadYCoord);
                        if (loadYCoord != null)
                        {
                            if (loadYCoord == yCoord)
                            {
                                checkYCoord = true;
                            }
                        }
                    }
                    if (xCoord == "" || xCoord == "-1")
                    {
                        checkXCoord = true;
                    }
                    else
                    {
                        string loadXCoord;
                        LoadLevel.unitTypes[i].TryGetValue("X Coord", out loadXCoord);
                        if (loadXCoord != null)
                        {
                            if (loadXCoord == xCoord)
                            {
                                checkXCoord = true;
                            }
                        }
                    }
                    if (onTurn == "" || onTurn == "-1")
                    {
                        checkOnTurn = true;
                    }
                    else
                    {
                        string loadTurn;
                        LoadLevel.unitTypes[i].TryGetValue("Spawn Turn", out loadTurn);
                        if (loadTurn != null)
                        {
                            if (loadTurn == onTurn)
                            {
                                checkOnTurn = true;
                            }
                        }
                    }
                    // A spawn is removed only when all four filters pass. A filter field missing
                    // from the spawn entry counts as a mismatch unless that filter is a wildcard.
                    if (checkArmyNum && checkYCoord && checkXCoord && checkOnTurn)
                    {
                        // remove this UnitSpawn
                        List<string> addToRemovedList = new List<string>() { loadID, armyNum, yCoord, xCoord, onTurn };
                        removedUnitSpawns.Add(addToRemovedList);
                        LoadLevel.unitTypes.RemoveAt(i);
                        return; // I'm going to say that there can only ever be one match, so once we've found a match, we're done here.
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes a whole army from the battlefield by their ArmyName
    /// </summary>
    /// <param name="armyName">Name of the Army to remove</param>
    /// <param name="killUnits">  if true, removed units aren't just set to inactive, they're destroyed from the game entirely</param>
    public void removeArmyByName(string armyName, bool killUnits=false)
    {
        Logger.Log("running removeArmyByName() in ControllerScript; armyName = " + armyName + ", killUnits = " + killUnits);
        removeArmy(getArmyNumByName(armyName), killUnits);
    }

    /// <summary>
    /// Removes a whole army from the battlefield
    /// </summary>
    /// <param name="armyNum">Army Num of the Army to remove</param>
    /// <param name="killUnits">  if true, removed units aren't just set to inactive, they're destroyed from the game entirely</param>
    public void removeArmy(int armyNum, bool killUnits=false)
    {
        Logger.Log("running removeArmy() in ControllerScript; armyNum = " + armyNum + ", killUnits = " + killUnits);
        // remove the units
        if (battlefieldInstance != null)
        {
            battlefieldScript.removeUnitsOfArmy(armyNum, killUnits);
            // Reinforcements are cut from absoluteTurn onward, so a removed army can't come back
            // through scheduled arrivals.
            battlefieldScript.removeReinforcements(armyNum, absoluteTurn);
        }
        // remove the army
        for (int i = armyInfo.Count - 1; i >= 0; i--)
        {
            if (armyInfo[i].num == armyNum)
            {
                Logger.Log("  setting armyInfo[ " + i + " ], army " + armyNum + "'s isDefeated to true");
                armyInfo[i].isDefeated = true;
            }
        }
        Logger.Log("   armies remaining: " + armyInfo.Count);
        for (int i = 0; i < armyInfo.Count; i++)
        {
            Logger.Log("   army " + armyInfo[i].num + ", " + armyInfo[i].armyName);
        }
        Logger.Log("      moveTurn = " + moveTurn);
    }

    /// <summary>
    /// Removes the unit at the specified coordinates from the battlefield, but does NOT destroy the GameObject 
    /// </summary>
    /// <param name="atY">y coord of unit to remove</param>
    /// <param name="atX">x coord of unit to remove</param>
    /// <param name="killsUnit">  if true, removed unit is destroyed from the game entirely</param>
    /// <param name="ofCategory">category of unit to target</param>
    public void removeUnitAt(int atY, int atX, bool killsUnit, string ofCategory) //"Ally, Enemy, Other"
    {
        Logger.Log("running removeUnitAt() in ControllerScript; at " + atY.ToString() + " , " + atX.ToString() + "; ofCategory = " + ofCategory);
        if (battlefieldScript != null)
        {
            battlefieldScript.removeUnitAt(atY, atX, killsUnit, ofCategory);
        }
    }

    /// <summary>
    /// Removes a trigger from the battlefield of the given type
    /// </summary>
    /// <param name="atY">y coord of trigger to remove</param>
    /// <param name="atX">x coord of tirgger to remove</param>
    /// <param name="ofType">Trigger Type to target</param>

    public void removeTrigger(int atY, int atX, string ofType)
    {
        if (battlefieldInstance != null)
        {
            Logger.Log("running removeTrigger() in ControllerScript; ofType " + ofType + " at " + atY.ToString() + " , " + atX.ToString());
            battlefieldScript.removeTrigger(atY, atX, ofType);
        }
    }

    /// <summary>
    /// Removes a specific trigger object from the battlefield at the given coords
    /// </summary>
    /// <param name="atY">y coord of trigger obj to remove</param>
    /// <param name="atX">x coord of trigger obj to remove</param>
    /// <param name="triggeringScript">triggerName of TriggerObj to remove</param>

    public void removeTriggerObj(int atY, int atX, string triggeringScript)
    {
        if (battlefieldInstance != null)
        {
            Logger.Log("running removeTriggerObj() in ControllerScript; obj triggering " + triggeringScript + " at " + atY.ToString() + " , " + atX.ToString());
            battlefieldScript.removeTriggerObj(atY, atX, triggeringScript);
        }
    }

    /// <summary>
    /// Updates the lossAura variable to the specified value
    /// </summary>
    /// <param name="newDefeatFraction">new defeat threshold</param>
    public void setLossAura(float newDefeatFraction)
    {
        Logger.Log("running setLossAura() in ControllerScript; newDefeatFraction = " + newDefeatFraction.ToString());
        defeatFraction = newDefeatFraction;
    }

    /// <summary>
    /// Updates the aura needed for victory by the specified operation
    /// </summary>
    /// <param name="operation">
    /// Operation string that should look something like:
    ///         = 0
    ///         +1
    ///         -<x> ... etc...
    /// </param>
    public void setWinAura(string operation)
    {
        Logger.Log("running setWinAura() in ControllerScript; operation = " + operation);
        // Util.operate applies a string such as "=0", "+1" or "-5" to the current value, e.g.
        // auraForVictory 10 with "-3" gives 7.
        auraForVictory = Util.operate(operation, auraForVictory);
    }

    /// <summary>
    /// Updates the player team's money (aura) total & updates the info bar & plays the animation
    /// </summary>
    /// <param name="operation">
    /// Operation string that should look something like:
    ///         =300
    ///         +1
    ///         -<x> ... etc...
    /// </param>
    /// <param name="protectAgainstNegatives">If true, this Aura value can't go below 0</param>
    /// <param name="animateChange">Do a whole thing with an animation and all that fun stuff</param>
    public void setMoney(string operation, bool protectAgainstNegatives, bool animateChange)
    {
        Logger.Log("running setMoney() in ControllerScript; operation = " + operation + "; protectAgainstNegatives = " + protectAgainstNegatives.ToString() + "; animateChange = " + animateChange.ToString());
        // The old total is captured before the change so the matching animation can be picked
        // afterward.
        int oldTotal = Util.aura;
        Util.aura = Util.operate(operation, Util.aura);
        // The clamp is applied only on request, so without protectAgainstNegatives the aura can go
        // below 0, e.g. 50 with "-80" gives -30.
        if (protectAgainstNegatives && Util.aura < 0)
        {
            Util.aura = 0;
        }
        if (animateChange)
        {
            // The text shown comes from getPayroll over all loadedCharacters, not the raw
            // Util.aura. Animated and instant updates only differ in how the info bar displays it.
            infoBarScript.changeAuraText(Util.getPayroll(loadedCharacters, Util.currRoster));
        }
        else {
            infoBarScript.setAuraText(Util.getPayroll(loadedCharacters, Util.currRoster));
        }
        // An unchanged total (for example "+0") counts as a gain and plays the sparkles; only a
        // strict decrease plays the fountain.
        if (Util.aura >= oldTotal)
        {
            infoBarScript.auraSparklesAnim();
        }
        else {
            infoBarScript.coinFountainAnim();
        }
        Logger.Log("running setMoney() in ControllerScript; operation = " + operation + ". aura went from " + oldTotal.ToString() + " to " + Util.aura.ToString());
    }

    /// <summary>
    /// Updates the player team's food  total & updates the info bar & plays the animation
    /// </summary>
    /// <param name="operation">
    /// Operation string that should look something like:
    ///         =300
    ///         +1
    ///         -<x> ... etc...
    /// </param>
    /// <param name="protectAgainstNegatives">If true, this foods value can't go below 0</param>
    /// <param name="animateChange">Do a whole thing with an animation and all that fun stuff</param>
    public void setFood(string operation, bool protectAgainstNegatives, bool animateChange)
    {
        Logger.Log("running setFood() in ControllerScript; operation = " + operation + "; protectAgainstNegatives = " + protectAgainstNegatives.ToString() + "; animateChange = " + animateChange.ToString());
        // Food follows the same rules as setMoney: the old value is captured first, the clamp is
        // optional, and an unchanged total plays the sparkles.
        int oldTotal = Util.food;
        Util.food = Util.operate(operation, Util.food);
        if (protectAgainstNegatives && Util.food < 0)
        {
            Util.food = 0;
        }
        if (animateChange)
        {
            infoBarScript.changeFoodText(Util.getAppetite(loadedCharacters, Util.currRoster));
        }
        else
        {
            infoBarScript.setFoodText(Util.getAppetite(loadedCharacters, Util.currRoster));
        }
        if (Util.food >= oldTotal)
        {
            infoBarScript.foodSparklesAnim();
        }
        else
        {
            infoBarScript.foodFountainAnim();
        }
        Logger.Log("running setFood() in ControllerScript; operation = " + operation + ". food went from " + oldTotal.ToString() + " to " + Util.food.ToString());
    }

    /// <summary>
    /// Removes the specified unit from the battlefield
    /// </summary>
    /// <param name="charName">unit to remove</param>
    /// <param name="killsUnit">  if true, removed unit is destroyed from the game entirely</param>
    public void removeUnit(string charName, bool killsUnit)
    {
        Logger.Log("running removeUnit() in ControllerScript; charName = " + charName + ", killsUnit = " + killsUnit.ToString());
        if (battlefieldInstance != null)
        {
            battlefieldScript.removeUnitFromAction(charName, killsUnit);
        }
    }

    /// <summary>
    /// Pays all of the units in the army their share of the money
    /// </summary>
    public void payday()
    {
        Logger.Log("running payday() in ControllerScript");
        // getPayroll's return value is discarded here, so any payment effect has to happen inside
        // that call.
        Util.getPayroll(loadedCharacters, Util.currRoster);
    }

    /// <summary>
    /// Gives experience to a character
    /// </summary>
    /// <param name="charName">Name of character recieving exp</param>
    /// <param name="amount">Amount recieved</param>
    /// <param name="scaleAgainstLvl"> if greater than -1, scales exp so that it's a fraction of the amount needed to reach that level (100 exp at level 10==close to 1/20th of the amount of exp you need to get to level 20)</param>
    public void giveExperience(string charName, int amount, int scaleAgainstLvl)
    {
        // Nothing happens without a battlefield, since gainExp lives on it.
        if (battlefieldScript != null)
        {
            Logger.Log("running giveExperience() in ControllerScript; on char " + charName);
            LoadedCharacter targetChar = getUnitDataFromName(charName);
            if (targetChar.category != "Not Found")
            {
                // Scaling is applied only when scaleAgainstLvl is 0 or more, and it uses the
                // unit's current Level and PromotionLevels. Both keys must be present in stats.
                if (scaleAgainstLvl > -1)
                {
                    amount = Util.scaleExp(amount, targetChar.stats["Level"], targetChar.stats["PromotionLevels"], scaleAgainstLvl);
                }
                if (battlefieldScript != null)
                {
                    battlefieldScript.gainExp(targetChar.uniqueID, amount);
                }
            }
        }
    }

    /// <summary>
    /// Levels up the given unit a certain number of times (and logs it on the Level Up screen)
    /// </summary>
    /// <param name="charName">Unit's name</param>
    /// <param name="levelsToGain">How many levels to gain</param>
    /// <param name="levelTo">Gain enough levels to get to this level (levelsToGain will be overridden by this, if above the unit's current level)</param>
    public void levelUp(string charName, int levelsToGain, int levelTo)
    {
        Logger.Log("running levelUp() in ControllerScript");
        if (battlefieldScript != null)
        {
            LoadedCharacter targetChar = getUnitDataFromName(charName);
            if (targetChar.category != "Not Found")
            {
                int charLvl = targetChar.getLevel();
                // levelTo overrides levelsToGain only when it is above the current level, e.g. a
                // level 5 unit with levelTo 8 gains 3 levels. A levelTo at or below the current
                // level leaves levelsToGain as given, which may be 0.
                if (levelTo > charLvl)
                {
                    levelsToGain = levelTo - charLvl;
                }
                battlefieldScript.levelUpQuietly(targetChar, levelsToGain);
            }
        }
    }

    /// <summary>
    /// Adds the specified amount to the Bonus score for the team with the given armyNum
    /// </summary>
    /// <param name="armyNum">Army Num of team that is recieving the Bonus</param>
    /// <param name="amount">Amount Bonus should changed by; negative values = decrease</param>
    public void addToBonusScore(int armyNum, int amount)
    {
        incrementScoreStat("Bonus", amount, armyNum);
    }

    /// <summary>
    /// Shows the email sign up menu (ControllerScript does nothing with this; ShopController has an active version of this function)
    /// </summary>
    public void showEmailSignUp()
    {
        Logger.Log("running showEmailSignUp() in ControllerScript; does nothing!");
    }

    /// <summary>
    /// Shows the specified menu (ControllerScript does nothing with this; ShopController has an active version of this function)
    /// </summary>
    /// <param name="menuName">Name of the menu to show</param>
    public void showMenu(string menuName)
    {
        Logger.Log("running showMenu() in ControllerScript; does nothing!");
    }

    /// <summary>
    /// Hides the menus (ControllerScript does nothing with this; ShopController has an active version of this function)
    /// </summary>
    public void hideMenu()
    {
        Logger.Log("running hideMenu() in ControllerScript; does nothing!");
    }

    /// <summary>
    /// Returns to the active shop (ControllerScript does nothing with this; ShopController has an active version of this function)
    /// </summary>
    public void returnToShop()
    {
        Logger.Log("running returnToShop() in ControllerScript; does nothing!");
    }

    /// <summary>
    /// Open the specified shop screen (ControllerScript does nothing with this; ShopController has an active version of this function)
    /// </summary>
    /// <param name="shopName">Name of the shop to open</param>
    /// <param name="showTutorial">Have the shop run any tutorialization steps?</param>
    public void showShop(string shopName, bool showTutorial)
    {
        Logger.Log("running showShop() in ControllerScript; does nothing!");
    }

    /// <summary>
    /// Open the recruitment screen (ControllerScript does nothing with this; ShopController has an active version of this function)
    /// </summary>
    /// <param name="numToGenerate">Number of candidates to create</param>
    /// <param name="baseRecruitLevel">Level they should start at (their level will probably be scaled against the player team level)</param>
    /// <param name="recruitableSpecies">List of species to choose from; one will be chosen randomly to create each char</param>
    /// <param name="excludedClasses">List of classes to choose from; one will be chosen randomly to create each char</param>
    /// <param name="baseCost">Base cost to hire the recruit</param>
    /// <param name="costVariance">How much the cost can vary (+ and -) from the base; ie 300 would allow for new cost to be anywhere from 301 to 899 with a base of 600 and a variance of 300 (costVariance would only need to be 297 to remove 0 as a possibility, too)</param>
    /// <param name="minimumRequiredRecruitment">Minimum amount of recruitment you need for them to be hirable</param>
    /// <param name="showTutorial">Should they run any relevant tutorial pop ups?</param>
    public void showRecruitment(int numToGenerate, int baseRecruitLevel, List<string> recruitableSpecies, List<string> excludedClasses, int baseCost, int costVariance, int minimumRequiredRecruitment, bool showTutorial)
    {
        Logger.Log("running showRecruitment() in ControllerScript; does nothing!");
    }

    /// <summary>
    /// Shows the army overview menu (ControllerScript does nothing with this; BattlefieldScript has an active version of this function)
    /// </summary>
    /// <param name="forRoster">The Roster Num of the army to display</param>
    public void showArmyOverview(int forRoster)
    {
        Logger.Log("running showArmyOverview() in ControllerScript; does nothing!");
    }

    /// <summary>
    /// Hides the army overview menu (ControllerScript does nothing with this; BattlefieldScript has an active version of this function)
    /// </summary>
    public void hideArmyOverview()
    {
        Logger.Log("running hideArmyOverview() in ControllerScript; does nothing!");
    }

    /// <summary>
    /// Opens up the report screen for showing objectives
    /// </summary>
    public void showObjectives()
    {
        Logger.Log("running showObjectives() in ControllerScript; objectives.Count = " + objectives.Count);

        clearBattleMenu();
        // The objectives are joined with "-NL--NL-" between them, then run through processText
        // with every battlefield unit and loaded character available. Without a battlefield, only
        // the loaded characters are available.
        string objString = Util.processText(Util.concatenateStringList(objectives, "-NL--NL-", false, 0), formatDialogueInfo(new Dialogue(), null, null), false, Util.combineUnitLists(battlefieldScript != null ? battlefieldScript.getAllUnits() : new List<LoadedCharacter>(), loadedCharacters, false), false);
        showReport("Objectives", objString);
    }

    /// <summary>
    /// Opens up the report screen
    /// </summary>
    /// <param name="reportTitle">what to put in the title</param>
    /// <param name="reportString">what to put in the main text body; pages are separated by '|'</param>
    public void showReport(string reportTitle, string reportString)
    {
        Logger.Log("running showReport() in ControllerScript");
        hideActionsMenu();
        clearPortraits();
        // '|' splits the report into pages, so a literal '|' can't appear in report text.
        List<string> reportPages = Util.splitString(reportString, '|');
        reportScreenScript.setText(reportTitle, reportPages);
        reportScreenScript.open();
        // The canvas group is made interactable and raycast-blocking here so clicks reach the
        // report and not the map behind it.
        reportScreenCG.interactable = true;
        reportScreenCG.blocksRaycasts = true;
        if (usingGamepad())
        {
            switchToMenu("Report Menu", "");
        }
    }

    /// <summary>
    /// Upon clicking the report screen, the action menu opens back up; this should eventually be good for any clickable report screen sort of thing
    /// </summary>
    public void clickedReportScreen()
    {
        // The actions menu comes back only after the report has finished and closed, and only when
        // no deployment is in progress (nowDeploying == -1).
        if (reportScreenScript.finished && !reportScreenScript.isOpen && nowDeploying == -1)
        {
            showActionsMenu();
        }
    }

    /// <summary>
    /// Hides the report screen and opens back up the action menu; for some reason the disappear anim prevents the report screen from hiding, so there's no animator for it
    /// </summary>
    public void hideReport()
    {
        Logger.Log("running hideReport() in ControllerScript");
        playSound("menuClick");
        reportScreenScript.close();
        // During dialogue, the dialogue menus are restored instead of the actions menu. During
        // deployment, neither is restored.
        if (dialogueActive)
        {
            dialogueMenuScript.showMenus(false);
        }
        else if (nowDeploying == -1)
        {
            showActionsMenu();
            if (usingGamepad())
            {
                switchToMenu("Battle", "");
            }
        }
    }

    
//### COMMON INVENTORY METHODS
    /// <summary>
    /// shows the active common inventory (use currRoster to check the appropriate one); forWhom will be reserve supplies, but is a Battlefield option, so I figured I'd leave it as an option in ControllerScript, too
    /// </summary>
    /// <param name="forWhom"></param>
    public void showReserveSupplies(string forWhom)
    {
        Logger.Log("running showReserveSupplies() in ControllerScript; forWhom = " + forWhom);
        // -1 opens the reserve supplies in normal mode. getUnitIDFromName may replace it with a
        // unit's ID, which opens equip mode for that unit.
        int useUniqueID = -1; // the -1 value is just saying don't open in equip mode for a char; we want reserve supplies to open in normal mode
        if (battlefieldScript != null)
        {
            useUniqueID = battlefieldScript.getUnitIDFromName(forWhom);
        }
        createReserveInvScreen(Util.currRoster, useUniqueID);
    }

//### CAMP ACTIVITIES
    /// <summary>
    /// shows the camp activity screen for now, only used in Battlefield; will do nothing because CharControllerScript will open its own CampActivityScreen (in the barracks) upon this function's signal
    /// </summary>
    /// <param name="forcedActivity">Name of activity that we'll force the loader to show first</param>
    public void showCampActivities(string forcedActivity)
    {
        Logger.Log("running showCampActivities() in ControllerScript; does nothing!");
    }

    /// <summary>
    /// adds the given activity to the lists of that name
    /// </summary>
    /// <param name="charName">Char name</param>
    /// <param name="activityName">Activity name</param>
    /// <param name="partnerName">Activity's partner name</param>
    public void addToCampActivities(string charName, string activityName, string partnerName)
    {
        Logger.Log("running addToCampActivities() in ControllerScript; does nothing!");
    }

//### CHARACTER SCREEN
    public void showCharacterScreen(string charName)
    {
        Logger.Log("running showCharacterScreen() in ControllerScript; charName = " + charName);
        LoadedCharacter showThisChar = getUnitDataFromName(charName);
        if (showThisChar.category != "Not Found")
        {
            createCharScreen(showThisChar);
        }
    }

//### INFOBAR
    public void showInfoBar()
    {
        Logger.Log("running showInfoBar() in ControllerScript");
        if (infoBarScript != null)
        {
            if (Util.getGameName() == "Telepath Tactics Liberated")
            {
                infoBarScript.useTTLDisplay();
            }
            infoBarScript.playAppearAnim();
            infoBarScript.setTimeText();
            // With a battlefield, totals come from the current player army. Otherwise they come
            // from all loadedCharacters.
            List<LoadedCharacter> useLoadedChars = new List<LoadedCharacter>();
            if (battlefieldScript != null)
            {
                useLoadedChars = battlefieldScript.getPlayerArmy(currArmyNum, true, false);
            }
            else
            {
                useLoadedChars = loadedCharacters;
            }
            // The null check is on loadedCharacters even when the battlefield army list is what
            // gets passed in.
            if (loadedCharacters != null)
            {
                infoBarScript.setAuraText(Util.getPayroll(useLoadedChars, Util.currRoster));
            }
            else {
                infoBarScript.setAuraText(0);
            }
            if (loadedCharacters != null)
            {
                infoBarScript.setFoodText(Util.getAppetite(useLoadedChars, Util.currRoster));
            }
            else {
                infoBarScript.setFoodText(0);
            }
        }
    }

    /// <summary>
    /// Hides the InfoBar
    /// </summary>
    public void hideInfoBar()
    {
        Logger.Log("running hideInfoBar() in ControllerScript");
        if (infoBarScript != null)
        {
            infoBarScript.playDisappearAnim();
        }
    }

//### HIDE MENU OPTIONS
    /// <summary>
    /// Shows the options button on the left side of the screen
    /// </summary>
    public void showOptionsButton()
    {
        if (optionsButton != null)
        {
            Logger.Log("running showOptionsButton() in ControllerScript!");
            optionsButton.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Hides the options button on the left side of the screen
    /// </summary>
    public void hideOptionsButton()
    {
        if (optionsButton != null)
        {
            Logger.Log("running hideOptionsButton() in ControllerScript!");
            optionsButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the army overview button on the right side of the screen (or maybe the left?)
    /// </summary>
    public void showArmyOverviewButton()
    {
        Logger.Log("running showArmyOverviewButton() in ControllerScript -- does nothing!");
    }

    /// <summary>
    /// Hides the army overview button
    /// </summary>
    public void hideArmyOverviewButton()
    {
        Logger.Log("running hideArmyOverviewButton() in ControllerScript -- does nothing!");
    }
    
    /// <summary>
    /// Shows the action menu over other menus; only really relevant for the DialogueActionsMenu, handled in Battlefield's override
    /// </summary>
    public void showActionsMenuBelowDialogue()
    {
        Logger.Log("running showActionsMenuBelowDialogue() in ControllerScript!");
        actionsMenuCG.alpha = 1;
        actionsMenuCG.interactable = true;
        actionsMenuCG.blocksRaycasts = true;
    }

    /// <summary>
    /// Changes the direction of the specific unit in the battlefield
    /// </summary>
    /// <param name="charName">name of unit to face</param>
    /// <param name="direction">what direction to face (down, left, right, up)</param>
    public void faceUnit(string charName, string direction)
    {
        if (battlefieldScript != null)
        {
            Logger.Log("running faceUnit() in ControllerScript; on char " + charName + ", direction = " + direction);
            battlefieldScript.faceUnitByID(battlefieldScript.getUniqueIDFromName(charName), direction);
        }
    }

    /// <summary>
    /// Changes the direction of the specific unit in the battlefield to face toward either specific coordinates or a different unit
    /// </summary>
    /// <param name="charName">name of unit to face</param>
    /// <param name="towardY">y coord to face this unit toward; use if unit to face toward param is empty</param>
    /// <param name="towardX">x coord to face unit toward; use if unit to face toward param is empty</param>
    /// <param name="towardUnit">unit to face this unit toward; overrides any coords passed in</param>
    public void faceUnitToward(string charName, int towardY, int towardX, string towardUnit)
    {
        if (battlefieldScript != null)
        {
            Logger.Log("running faceUnitToward() in ControllerScript; on char " + charName);
            LoadedCharacter useChar = getUnitDataFromName(charName);
            if (useChar.category != "Not Found")
            {
                // A target name takes priority. If that name isn't found, the passed coordinates
                // are used instead, and -1 in either coordinate means nothing happens.
                if (towardUnit.Length > 0 || (towardY > -1 && towardX > -1))
                {
                    string newFacing = useChar.facing;
                    if (towardUnit.Length > 0)
                    {
                        LoadedCharacter towardChar = getUnitDataFromName(towardUnit);
                        if (towardChar.category != "Not Found")
                        {
                            towardY = towardChar.coords[0];
                            towardX = towardChar.coords[1];
                            Logger.Log("   found unit to face, " + towardUnit + ", at " + towardY.ToString() + "," + towardX.ToString());
                        }
                    }
                    if (towardY > -1 && towardX > -1)
                    {
                        newFacing = Util.getFacingDirectionFromCoords(useChar.coords[0], useChar.coords[1], towardY, towardX, false);
                        Logger.Log("   preparing to face unit " + useChar.uniqueID + ", " + useChar.getName() + ", " + newFacing);
                        battlefieldScript.faceUnitByID(useChar.uniqueID, newFacing);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Changes the direction of all units in the specific army
    /// </summary>
    /// <param name="armyNum">Army Num of the Army to face</param>
    /// <param name="towardY">y coord to face units toward; use if unit to face toward param is empty</param>
    /// <param name="towardX">x coord to face units toward; use if unit to face toward param is empty</param>
    /// <param name="towardUnit">unit to face units toward; overrides any coords passed in</param>
    public void faceArmyToward(int armyNum, int towardY, int towardX, string towardUnit)
    {
        if (battlefieldScript != null)
        {
            Logger.Log("running faceArmyToward() in ControllerScript; for army " + armyNum.ToString() + "; towardUnit = " + towardUnit);
            // The army list is fetched before the target is resolved. The target itself is skipped
            // by name below, so it doesn't turn to face its own tile.
            List<LoadedCharacter> changingChars = battlefieldScript.getPlayerArmy(armyNum, true, true);
            if (towardUnit.Length > 0 || (towardY > -1 && towardX > -1))
            {
                if (towardUnit.Length > 0)
                {
                    LoadedCharacter towardChar = getUnitDataFromName(towardUnit);
                    if (towardChar.category != "Not Found")
                    {
                        towardY = towardChar.coords[0];
                        towardX = towardChar.coords[1];
                    }
                }
                if (towardY > -1 && towardX > -1)
                {
                    for (int i = 0; i < changingChars.Count; i++)
                    {
                        if (towardUnit != changingChars[i].getName())
                        {
                            battlefieldScript.faceUnitByID(changingChars[i].uniqueID, Util.getFacingDirectionFromCoords(changingChars[i].coords[0], changingChars[i].coords[1], towardY, towardX, false));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Formats a list of strings, where each one is a weighted statGrowth that the given unit has; For example: Con is 80%, Mag is 20%, so the list would return 8 strings of "Con" and 2 strings of "Mag";
    /// </summary>
    /// <param name="name">Unit name</param>
    /// <param name="weightList">if true, the returned list of stat growths will have a number of each stat matching their actual weight; if false, each potential value will appear only once</param>
    /// <returns>list, where the strings are the stats and how many strings of those stats should appear</returns>
    public List<string> getUnitStatGrowths(string name, bool weightList)
    {
        Logger.Log("running getUnitStatGrowths() in ControllerScript; name = " + name);
        List<string> returnList = new List<string>();
        LoadedCharacter useChar = getUnitDataFromName(name);
        if (useChar.category != "Not Found")
        {
            foreach (KeyValuePair<string, int> statGrowth in useChar.statGrowths)
            {
                string key = statGrowth.Key.ToString();
                int stat = statGrowth.Value;

                // When unweighted, every positive growth becomes a single entry. Zero or negative
                // growths add nothing in either mode.
                if (!weightList && stat > 0)
                {
                    stat = 1;
                }

                int value = 0;
                // value stays 0 for stats with no base entry, which passes every cap below.
                useChar.baseStats.TryGetValue(key, out value);

                // Stats at their caps are left out of the growth pool: Counter Limit at 4 or more
                // (or with no counter attacks), Reflexes at 1, Speed at 12, Dodge at 90, and any
                // "Res." stat at 80. Level and Experience never appear.
                if (key != "Level" &&
                    key != "Experience" &&
                    (key != "Counter Limit" || value < 4) &&
                    (key != "Counter Limit" || useChar.counterAttacks.Count > 0) &&
                    (key != "Reflexes" || value < 1) &&
                    (key != "Speed" || value < 12) &&
                    (key != "Dodge" || value < 90) &&
                    (!key.Contains("Res.") || value < 80))
                {
                    // Weighted mode adds one entry per growth point, e.g. Con 8 and Mag 2 give
                    // eight "Con" and two "Mag".
                    for (int j = stat; j > 0; j--)
                    {
                        returnList.Add(key);
                    }
                }
            }
        }
        return returnList;
    }

    /// <summary>
    /// Considers the unit's current stats and statGrowths (as well as any passed in excludedClasses), and figures out what classes they would be eligible for by the game's standards.
    /// </summary>
    /// <param name="charName">Unit's name</param>
    /// <param name="excludedClasses">List of class names that shouldn't be considered for the promotion</param>
    /// <returns>List of names of classes that the unit can choose from to promote; can contain duplicates, so that if filtered down randomly, the most desireable classes are more likely to appear</returns>
    public List<string> getViableClassesForUnit(string charName, List<string> excludedClasses)
    {
        Logger.Log("running getViableClassesForUnit() in ControllerScript; charName = " + charName);
        List<string> returnList = new List<string>();
        LoadedCharacter useChar = getUnitDataFromName(charName);
        if (useChar.category != "Not Found")
        {
            CharGen charGen = new CharGen();
            returnList = charGen.getPotentialClasses(useChar.raceAndGender, useChar.statGrowths, excludedClasses, useChar.getLevel());
        }
        return returnList;
    }

    /// <summary>
    /// Gets the listed skills that a unit has, and lists them all out (no duplicates); handles showing MP for masteries that are set to overrideMP==True
    /// </summary>
    /// <param name="name">Name of Unit to inspect for skills</param>
    /// <param name="onlyNaturalSkills">If true, doesn't parse through any equipment skills</param>
    /// <returns>list of skill names</returns>
    public List<string> getUnitSkills(string name, bool onlyNaturalSkills)
    {
        Logger.Log("running getUnitSkills() in ControllerScript; name = " + name);
        List<string> returnList = new List<string>();
        LoadedCharacter useChar = getUnitDataFromName(name);
        if (useChar.category != "Not Found")
        {
            if (!onlyNaturalSkills)
            {
                returnList = useChar.getSkills(false, false);
            }
            else
            {
                // The natural-skills path returns a clone, so callers can edit the list without
                // touching the unit's skills.
                returnList = Util.cloneStringList(useChar.skills);
            }
        }
        return returnList;
    }

    /// <summary>
    /// gets the skill progression for the given unit
    /// </summary>
    /// <param name="charName">Name of Unit to inspect for skill progression</param>
    /// <returns>list of skill names</returns>
    public List<string> getUnitSkillProgression(string charName)
    {
        Logger.Log("running getUnitSkillProgression() in ControllerScript; charName = " + charName);
        List<string> returnList = new List<string>();
        LoadedCharacter useChar = getUnitDataFromName(charName);
        if (useChar.category != "Not Found")
        {
            for (int i = 0; i < useChar.skillProgression.Count; i++)
            {
                returnList.Add(useChar.skillProgression[i].skillOrMasteryName);
            }
        }
        return returnList;
    }

    /// <summary>
    /// sets the skill progression for the specified unit
    /// </summary>
    /// <param name="charName">name</param>
    /// <param name="newProgression">new skill progression; entries beyond the length of the existing progression are ignored</param>
    public void setUnitSkillProgression(string charName, List<string> newProgression)
    {
        Logger.Log("running setUnitSkillProgression() in ControllerScript; charName = " + charName);
        LoadedCharacter changeChar = getUnitDataFromName(charName);
        if (changeChar.category != "Not Found")
        {
            Logger.Log("   setting new progression: " + Util.concatenateStringList(newProgression, ",", false, 0));
            // Entries past the existing progression length are dropped. A shorter newProgression
            // leaves the remaining slots unchanged.
            for (int i = 0; i < newProgression.Count; i++)
            {
                if (i < changeChar.skillProgression.Count)
                {
                    changeChar.skillProgression[i].skillOrMasteryName = newProgression[i];
                }
            }
        }
    }

    /// <summary>
    /// Gets all of the NPC data for the specified character;
    /// Proficiencies show with one key ("Proficiency"), and their corresponding stat as the value
    /// </summary>
    /// <param name="charName">Character's name</param>
    /// <param name="narrowByRelation">If it has a value, we only look at NPCs with that type of relation</param>
    /// <param name="narrowByLocation">If it has a value, we only look at NPCs with that type of location</param>
    /// <param name="narrowBySpecies">If it has a value, we only look at NPCs of this species</param>
    /// <param name="narrowByGender">If it has a value, we only look at NPCs of this gender</param>
    /// <param name="narrowByIsAlive">If it has a value, we only look at NPCs with this value for isAlive</param>
    /// <returns></returns>
    public List<string> getUnitNPCs(string charName, string narrowByRelation, string narrowByLocation, string narrowBySpecies, string narrowByGender, string narrowByIsAlive)
    {
        Logger.Log("running getUnitNPCs() in ControllerScript; charName = " + charName);
        List<string> returnList = new List<string>();
        LoadedCharacter useChar = getUnitDataFromName(charName);
        if (useChar.category != "Not Found")
        {
            List<NPC> useNpcs = useChar.getNPCs(narrowByRelation, narrowByLocation, narrowBySpecies, narrowByGender, narrowByIsAlive);
            for (int i = 0; i < useNpcs.Count; i++)
            {
                returnList.Add(useNpcs[i].getName());
            }
        }
        else {
            Logger.Log(" ERROR: could not find character with name " + charName);
        }
        return returnList;
    }

    /// <summary>
    /// Gets all of the mastery data for the specified character. Does not get included in Unit data by default, due to how involved mastery data is
    /// </summary>
    /// <param name="charName">Character's name</param>
    /// <returns>list of mastery names</returns>
    public List<string> getUnitMasteries(string charName)
    {
        Logger.Log("running getUnitMasteries() in ControllerScript; charName = " + charName);
        List<string> returnList = new List<string>();
        LoadedCharacter useChar = getUnitDataFromName(charName);
        if (useChar.category != "Not Found")
        {
            returnList = Util.cloneStringList(useChar.masteries);
        }
        return returnList;
    }

    /// <summary>
    /// Gets a list of entries that describe what things the character likes, in decreasing value (so "2x NPC" is more liked than "3x Hell" -- it doesn't weight with quantities taken into the math, only ranking, so quantities are just for wordsmithing)
    /// </summary>
    /// <param name="charName">Character's name</param>
    /// <param name="excludeHobby">If true, Hobbies are not considered, just TagValues, NPCs, and Locations</param>
    /// <param name="excludeThings">If true, Things are not considered, just Hobbies, NPCs, and Locations</param>
    /// <returns>list of entries that describe what things the character likes, in decreasing value; Entries are like "3x Faren" or "1x Arena", which means: "the character likes 3 things that are associated with Faren on their current team, and  Arena once"</returns>
    public List<string> getThingsLiked(string charName, bool excludeHobby, bool excludeThings)
    {
        Logger.Log("running getThingsLiked() in ControllerScript; charName = " + charName);
        List<string> returnList = new List<string>();
        LoadedCharacter useChar = getUnitDataFromName(charName);
        if (useChar.category != "Not Found")
        {
            returnList = useChar.getLikes(excludeHobby, excludeThings);
        }
        return returnList;
    }

    /// <summary>
    /// Gets a clone list of the character's inventory (ie the inventory can be freely modified without also modifying the source)
    /// </summary>
    /// <param name="name">character's name, or name of the common inventory (reserve supplies)</param>
    /// <returns>List of items, cloned</returns>
    public List<Item> getInventory(string name)
    {
        Logger.Log("running getInventory() in ControllerScript; name = " + name);
        List<Item> returnList = new List<Item>();
        // The match is case-insensitive, so "Reserve Supplies" also reads the current roster's
        // common inventory. A roster with no stored common inventory gives an empty list.
        if (Util.decapitalizeString(name) == "reserve supplies")
        {
            List<Item> reserveItems;
            if (commonInventories.TryGetValue(Util.currRoster, out reserveItems)) { returnList = Util.cloneListOfItems(reserveItems); }
        }
        else {
            LoadedCharacter useChar = getUnitDataFromName(name);
            if (useChar.category != "Not Found")
            {
                returnList = Util.cloneListOfItems(useChar.inventory);
            }
        }
        
        return returnList;
    }

    /// <summary>
    /// Removes an item, either specific or by name, from the specific character's inventory
    /// </summary>
    /// <param name="charName">Character's Name OR Common Inventory to reference ("reserve supplies")</param>
    /// <param name="itemStr">Either the string name of the item, or the index of the item; pass in numbers to use the index, anything else will look for items by name</param>
    public void removeItem(string charName, string itemStr)
    {
        Logger.Log("running removeItem() in ControllerScript; charName = " + charName + ", itemStr = " + itemStr);
        int itemNum = -1;
        // A numeric itemStr is treated as an index and anything else as a name. A negative number
        // fails the next check and nothing is removed.
        bool itemStrIsNumber = Util.isStringANumber(itemStr);
        if (itemStrIsNumber)
        {
            int.TryParse(itemStr, out itemNum);
        }
        if (!itemStrIsNumber || itemNum > -1) //otherwise we just look for items by their name
        {
            // A numeric charName is read as a roster number for its common inventory, so a
            // character whose name is all digits can't be targeted.
            if (Util.decapitalizeString(charName) == "reserve supplies" || Util.isStringANumber(charName))
            {
                // reserve supplies
                int useRoster = Util.currRoster;
                if (Util.isStringANumber(charName))
                {
                    // you can directly pass in the rosterNum you want
                    int.TryParse(charName, out useRoster);
                }
                // An unknown roster number removes nothing.
                if (commonInventories.ContainsKey(useRoster))
                {
                    if (!itemStrIsNumber)
                    {
                        //remove by name
                        //remove from the end, just in case multiple instances of an item with the same name exist
                        for (int i = commonInventories[useRoster].Count - 1; i >= 0; i--)
                        {
                            if (commonInventories[useRoster][i].itemName == itemStr)
                            {
                                commonInventories[useRoster].RemoveAt(i);
                            }
                        }
                    }
                    else {
                        // check that this item exists before removing it
                        if (itemNum < commonInventories[useRoster].Count)
                        {
                            commonInventories[useRoster].RemoveAt(itemNum);
                        }
                    }
                }
            }
            else {
                // targeting a specific LoadedCharacter
                LoadedCharacter removeFromChar = getUnitDataFromName(charName);
                if (removeFromChar.category != "Not Found")
                {
                    if (!itemStrIsNumber)
                    {
                        // remove this item by name
                        removeFromChar.removeItemByName(itemStr);
                    }
                    else {
                        // check that this item exists before removing it
                        if (itemNum < removeFromChar.inventory.Count)
                        {
                            // The item is removed by the itemID found at that index, not by its
                            // position.
                            removeFromChar.removeItem(removeFromChar.inventory[itemNum].itemID);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks up the named character and passes the equipment change to that character's
    /// alterEquipment. An unknown name does nothing.
    /// </summary>
    public void alterEquipment(string charName, string eqSlot, string attributeName, string operation)
    {
        Logger.Log("running alterEquipment() in ControllerScript; charName = " + charName + ", eqSlot = " + eqSlot + ", attributeName = " + attributeName + ", operation = " + operation);
        LoadedCharacter alterChar = getUnitDataFromName(charName);
        if (alterChar.category != "Not Found")
        {
            alterChar.alterEquipment(eqSlot, attributeName, operation);
        }
    }

    /// <summary>
    /// Creates an item and gives it to the specified LoadedCharacter
    /// </summary>
    /// <param name="recipientName">name of the character who'll get the item</param>
    /// <param name="itemName">name of the item to be generated</param>
    /// <param name="materials">String of materials this item is made of; currently only used for re-forging the item, but includes things like metals, leather, wood, minerals, etc.</param>
    /// <param name="quality">quality of item</param>
    /// <param name="itemTemplate">key/value pair of Item properties to alter after the item is generated</param>
    public void createUniqueItem(string recipientName, string itemName, string materials, int quality, Dictionary<string, string> itemTemplate)
    {
        Logger.Log("running createUniqueItem() in ControllerScript; recipientName = " + recipientName + ", itemName = " + itemName);
        Item thisItem = ItemGen.generateUniqueItem(itemName, materials, quality, itemTemplate);
        if (thisItem != null)
        {
            // Generated items whose name contains "ERROR" count as failed generation and are never
            // handed out. Unique items are always auto-equipped.
            if (!thisItem.itemName.Contains("ERROR"))
            {
                giveItemTo(thisItem, recipientName, true);
            }
        }
    }

    /// <summary>
    /// Creates an item and gives it to the specified LoadedCharacter
    /// </summary>
    /// <param name="recipientName">name of the character who'll get the item</param>
    /// <param name="itemName">name of the item to be generated</param>
    /// <param name="materials">String of materials this item is made of; currently only used for re-forging the item, but includes things like metals, leather, wood, minerals, etc.</param>
    /// <param name="quality">quality of item</param>
    /// <param name="autoEquip">should the item be automatically equipped?</param>
    public void giveItem(string recipientName, string itemName, string materials, int quality, bool autoEquip)
    {
        Logger.Log("running giveItem() in ControllerScript; recipientName = " + recipientName + ", itemName = " + itemName + ", autoEquip = " + autoEquip);
        Item thisItem = ItemGen.generateItem(itemName, materials, quality, null);
        if (thisItem != null)
        {
            // Same rule as createUniqueItem: a null item or one named with "ERROR" is dropped
            // without notice.
            if (!thisItem.itemName.Contains("ERROR"))
            {
                Logger.Log("   " + thisItem.itemName + " generated successfully!");
                giveItemTo(thisItem, recipientName, autoEquip);
            }
        }
    }

    #endregion Battle Commands

}

#nullable disable
