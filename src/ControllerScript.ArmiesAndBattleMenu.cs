/*
 * Army lookups, unit creation and the in-battle menus for the controller. Army queries scan the
 * shared armyInfo list by each entry's num, except getCurrArmyInfo, which indexes by moveTurn.
 * Unit creation runs from generateUnitOfType or createUnitOfType into createUnit. createUnit hands
 * the unit to battlefieldScript when a battlefield exists and otherwise appends it to
 * loadedCharacters. configureActionsMenu lays out the skill buttons for the selected unit and
 * calls the talk, use and door checks, which refill useTriggerUnits, pairsOfViableTalkers and
 * doorUnits. The matching click handlers later pass those lists to battlefieldScript, so a unit
 * must be configured before its buttons are clicked. createBattleMenu pauses the battlefield and
 * saves the grid setting, and clearBattleMenu compares against that saved value to restore the
 * grid before unpausing.
 */
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.Universal;
using TMPro;

public partial class ControllerScript : MonoBehaviour, IActionBridge {

  /// <summary>
  /// Loads and parses the moods XML only while Util.moodsLibrary is null, then hands the parsed
  /// dictionary to Util.getAllMoods.
  /// </summary>
  private void buildMoodsLibrary () {
    if (Util.moodsLibrary == null) {
      LoadXML lxml = controller.GetComponent<LoadXML>();
      lxml.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "Moods") + "|XML/Moods");

      Util.getAllMoods(lxml.parsedDataDictionary);
    }
  }

  /// <summary>
  /// Logs each army's number, colour, name and human flag, then each ally number; an army whose
  /// allies list is null logs no ally lines.
  /// </summary>
  private void summarizeArmyInfo () {
    for (int a = 0; a < armyInfo.Count; a++) {
      Logger.Log("   - army " + armyInfo[a].num + ": " + armyInfo[a].colorName + ", " + armyInfo[a].armyName + ". Is human-controlled? " + armyInfo[a].isHuman);
      if (armyInfo[a].allies != null) {
        foreach (int allyNum in armyInfo[a].allies) {
          Logger.Log("      ally: army " + allyNum);
        }
      }
    }
  }

  //Army Stuff
  public ArmyInfo getCurrArmyInfo () {
    // moveTurn is used as a list position, not an army num, so this matches getArmyInfo(moveTurn)
    // only when armies sit in the list in num order.
    return armyInfo[moveTurn];
  }

  /// <summary>
  /// Linear search for the first entry whose num matches. When none matches, the result is a new
  /// default ArmyInfo rather than null, so callers can read colorName or isHuman without a null
  /// check. Changes made to that default object are not stored in armyInfo.
  /// </summary>
  public ArmyInfo getArmyInfo (int forArmyNum) {
    ArmyInfo toReturn = new ArmyInfo();
    for (int a = 0; a < armyInfo.Count; a++) {
      if (armyInfo[a].num == forArmyNum) {
        toReturn = armyInfo[a];
        break;
      }
    }

    return toReturn;
  }

  /// <summary>
  /// Collects every other army that does not list forArmyNum as an ally. The ally test is asked of
  /// each other army's own ArmyInfo, so a one-sided alliance counts from that army's side.
  /// </summary>
  public List<ArmyInfo> getEnemyArmyInfo (int forArmyNum) {
    List<ArmyInfo> toReturn = new List<ArmyInfo>();

    for (int a=0; a<armyInfo.Count; a++) {
      if (armyInfo[a].num != forArmyNum && !armyInfo[a].isAlly(forArmyNum)) {
        toReturn.Add(armyInfo[a]);
      }
    }

    return toReturn;
  }

  /// <summary>
  /// Mirror of getEnemyArmyInfo: other armies whose own isAlly reports forArmyNum as an ally. The
  /// army itself is never included.
  /// </summary>
  public List<ArmyInfo> getAlliedArmyInfo (int forArmyNum) {
    List<ArmyInfo> toReturn = new List<ArmyInfo>();

    for (int a=0; a<armyInfo.Count; a++) {
      if (armyInfo[a].num != forArmyNum && armyInfo[a].isAlly(forArmyNum)) {
        toReturn.Add(armyInfo[a]);
      }
    }

    return toReturn;
  }

  /// <summary>
  /// Exact, case-sensitive name comparison; returns the num of the first match, or -1 when no army
  /// has that name.
  /// </summary>
  public int getArmyNumByName (string armyName) {
    int toReturn = -1;

    for (int a=0; a<armyInfo.Count; a++) {
      if (armyInfo[a].armyName == armyName) {
        toReturn = armyInfo[a].num;
        break;
      }
    }

    return toReturn;
  }

  /// <summary>
  /// Returns 0 when no army has the given num. The per-army log line inside the loop prints every
  /// army checked before the match.
  /// </summary>
  public int getUsingRosterForArmy (int armyNum) {
    Logger.Log("running getUsingRosterForArmy(); looking for army " + armyNum + "'s roster num");
    int toReturn = 0;

    for (int a=0; a<armyInfo.Count; a++) {
      Logger.Log("       army " + armyInfo[a].num + " roster num = " + armyInfo[a].getRosterNum());
      if (armyInfo[a].num == armyNum) {
        toReturn = armyInfo[a].getRosterNum();
        break;
      }
    }

    return toReturn;
  }

  /// <summary>
  /// Returns the matching army's spawnedFromRoster count, or 0 when no army has that num.
  /// </summary>
  public int getSpawnedFromRosterForArmy (int armyNum) {
    int toReturn = 0;

    for (int a=0; a<armyInfo.Count; a++) {
      if (armyInfo[a].num == armyNum) {
        toReturn = armyInfo[a].spawnedFromRoster;
        break;
      }
    }

    return toReturn;
  }

  /// <summary>
  /// Adds byAmt, which may be negative, to the first matching army's spawnedFromRoster. If no army
  /// matches, nothing changes.
  /// </summary>
  public void incrementSpawnedFromRosterForArmy (int armyNum, int byAmt) {
    for (int a=0; a<armyInfo.Count; a++) {
      if (armyInfo[a].num == armyNum) {
        armyInfo[a].spawnedFromRoster += byAmt;
        break;
      }
    }
  }

  /// <summary>
  /// Only player numbers 0 through 98 are passed on; -1 and 99 or higher are ignored. For a number
  /// in that range with no matching army, getArmyInfo returns a fresh ArmyInfo, so the increment
  /// lands on an object that is then dropped.
  /// </summary>
  public void incrementScoreStat (string statType, int amt, int forPlayer) {
    Logger.Log("running incrementScoreStat() in ControllerScript; statType = " + statType + ", amt = " + amt + ", forPlayer = " + forPlayer);
    if (forPlayer > -1 && forPlayer < 99) {
      ArmyInfo theInfo = getArmyInfo(forPlayer);
      theInfo.incrementScoreStat(statType, amt);
    }
  }

  /// <summary>
  /// For an unknown army, this returns the stats of a new default ArmyInfo.
  /// </summary>
  public Dictionary<string, int> getScoreStats(int forPlayer) {
    ArmyInfo theInfo = getArmyInfo(forPlayer);
    return theInfo.getScoreStats();
  }

  /// <summary>
  /// An army always counts as its own ally. Otherwise the question goes to armyToCheckAgainst's
  /// ArmyInfo, so swapping the two arguments can give a different answer when alliances are
  /// one-sided.
  /// </summary>
  public bool isAnAlly (int armyOfPotentialAlly, int armyToCheckAgainst) {
    bool toReturn = false;

    if (armyOfPotentialAlly == armyToCheckAgainst) {
      toReturn = true;
    }
    else {
      ArmyInfo theInfo = getArmyInfo(armyToCheckAgainst);

      toReturn = theInfo.isAlly(armyOfPotentialAlly);
    }

    return toReturn;
  }

  public bool isNeutralScenery (int armyToCheck) {
    bool toReturn = false;

    // Any army number above 8 is treated as neutral scenery, for example 9 gives true and 8 gives
    // false.
    if (armyToCheck > 8) {
      toReturn = true;
    }

    return toReturn;
  }

  public CharGen getCharGenerator () {
    return gameObject.GetComponent<CharGen>();
  }

  /// <summary>
  /// Builds unit data through CharGen, either with generateGeneric or with generateChar using a
  /// race list. It then places the unit with createUnit and returns createUnit's result, which is
  /// the new unit's id, or -1 on failure.
  /// </summary>
  public int generateUnitOfType (int atCoordY, int atCoordX, int forPlayer, string facing, string charClass, string charName, string forceSpecies, string gender, string factionName, string withInv, bool generateInv, string generateInvMaterials, int generateInvQuality, string tags, string triggers, int charLevel, bool isGeneric, int baseCost, int costVariance) {
    Logger.Log("running generateUnitOfType() in ControllerScript: " + charName + " (level " + charLevel + " " + charClass + ") at " + atCoordY + " , " + atCoordX);

    CharGen cgScript = gameObject.GetComponent<CharGen>();
    // This starting value is replaced in both branches below.
    LoadedCharacter unitData = Util.formatNewUnitData();
    if (isGeneric) {
      unitData = cgScript.generateGeneric(charName, gender, factionName, charClass, forceSpecies, withInv, generateInv, generateInvMaterials, generateInvQuality, tags, triggers, charLevel, baseCost, costVariance);
    }
    else {
      // The race list comes from the class. A non-empty forceSpecies replaces it with a list
      // holding only that species.
      List<string> potentialRaces = Util.getPotentialRacesFromClass(charClass);
      if (forceSpecies != null && forceSpecies.Length > 0) {
        List<string> newPR = new List<string>();
        newPR.Add(forceSpecies);
        potentialRaces = newPR;
      }

      if (tags != null) { Logger.Log("   tags = " + tags); }

      // charLevel is passed as both the minimum and the maximum level. collectFirstNames supplies
      // the first names already in use.
      unitData = cgScript.generateChar (potentialRaces, charLevel, charLevel, charClass, charName, gender, generateInv, generateInvMaterials, generateInvQuality, tags, triggers, baseCost, costVariance, withInv, collectFirstNames());
    }

    int returnValue = createUnit(atCoordY, atCoordX, forPlayer, facing, unitData, withInv, tags, triggers);


    return returnValue;
  }

  /// <summary>
  /// Takes element 0 of each loaded character's charName, so every loaded character needs at least
  /// one name entry or the indexing throws.
  /// </summary>
  private List<string> collectFirstNames () {
    List<string> toReturn = new List<string>();
    for (int a = 0; a < loadedCharacters.Count; a++) {
      toReturn.Add(loadedCharacters[a].charName[0]);
    }

    return toReturn;
  }

  public LoadedCharacter createBlankUnit (string loadID, int forPlayer) {
    // Only a non-null result is added to saveCharacters; a null is still returned to the caller.
    LoadedCharacter toReturn = Util.createBlankUnit(loadID, forPlayer);
    if (toReturn != null) { saveCharacters.Add(toReturn); }

    return toReturn;
  }

  public int createUnitOfType (int atCoordY, int atCoordX, int forPlayer, string facing, string loadID, string withInv, string tags, string triggers) {
    Logger.Log("running createUnitOfType() in ControllerScript: loadID " + loadID + " at " + atCoordY + " , " + atCoordX);
    // Stays -1 when loadID is null or the library has no template for it.
    int toReturn = -1;

    if (loadID != null) {
      Dictionary<string, string> unitTemplate = Util.getUnitTemplateFromLibrary(loadID);

      if (unitTemplate != null) {
        LoadedCharacter unitData = Util.convertTemplateToUnit(unitTemplate);

        // Objects and bridges always get facing "None", whatever facing was requested.
        if (unitData.category == "object" || unitData.category == "bridge") {
          unitData.facing = "None";
        }
        else {
          unitData.facing = facing;
        }

        // With no battlefield, inventory, tags and triggers are applied here. Equipment is only
        // marked as equipped, because eqEffectsAppliedSeparately is passed as true. withInv is
        // then cleared so the string is not applied a second time.
        if (battlefieldScript == null) {   //if this method is being called just to build out various characters in the roster, add inventory manually
          if (withInv != null && withInv.Length > 0 && withInv != "None") { unitData = addToUnitInv(withInv, unitData, true); withInv = ""; }
          if (tags != null) { unitData.addTags(tags); }
          if (triggers != null) { unitData.addTriggers(triggers); }
        }

        // Passes unitData.facing rather than the facing argument, so the "None" override above
        // reaches createUnit.
        toReturn = createUnit(atCoordY, atCoordX, forPlayer, unitData.facing, unitData, withInv, tags, triggers);
      }
    }

    return toReturn;
  }

  /// <summary>
  /// Parses a list of item groups separated by '/'. Each group holds up to three '|' parts: an item
  /// path that may contain an "[E]" equip marker, properties with ':' in place of '/', and a
  /// quality range. For example, "pathA[E]|k:v/pathB" gives path "pathA", equipped, properties
  /// "k/v", then path "pathB" with no properties. Null, empty or "None" adds nothing.
  /// </summary>
  public LoadedCharacter addToUnitInv (string addToInv, LoadedCharacter unitData, bool eqEffectsAppliedSeparately) {
    if (addToInv != null && addToInv.Length > 0 && addToInv != "None") {

      Logger.Log("      detected addToInv string " + addToInv + " on unit " + unitData.uniqueID + ", " + unitData.getName());

      List<string> invGroups = Util.splitString(addToInv, '/');
      foreach (string eachGroup in invGroups) {

        Logger.Log("      adding item " + eachGroup);
        List<string> itemDetails = Util.splitString(eachGroup, '|');
        string itemPath = itemDetails[0];
        bool shouldEquip = false;

        if (itemPath.Contains("[E]")) {
          shouldEquip = true;
          // The "[E]" marker is removed before the path goes to ItemGen.
          itemPath = itemPath.Replace("[E]", "");
          Logger.Log("      should equip " + eachGroup + "!");
        }

        string properties = "";
        int quality = -1;
        // Properties cannot use '/' in the input string because it already separates groups, so
        // ':' is written instead and converted back here.
        if (itemDetails.Count > 1) { properties = itemDetails[1].Replace(":","/"); }          //properties divided by / with property|value pairs?
        // Quality stays -1 when there is no third part or when intRng cannot parse it. Otherwise
        // one value is chosen from the parsed range.
        if (itemDetails.Count > 2) {
          intRng qualityRange = new intRng(0, 0);
          if (qualityRange.Parse(itemDetails[2])) {
            quality = qualityRange.ChooseFromRange();
          }
        }
        
        Item newItem = ItemGen.generateItem(itemPath, properties, quality, null);
        unitData.inventory.Add(newItem);

        Logger.Log("      newItem.removedStatus = " + newItem.removedStatus);

        if (shouldEquip) {
          // When the item is already equipped, or the caller applies equip effects separately, it
          // is only marked as equipped. Otherwise equip(…, false) performs the full equip.
          if (unitData.isEquipped(newItem.itemID) || eqEffectsAppliedSeparately) {   //just let it be?
            unitData.markItemEquipped(newItem.itemID);
          }
          else {   //fully equip item
            unitData.equip(newItem.itemID, false);
          }
        }
      }
    }

    return unitData;
  }

  /// <summary>
  /// Returns the new unit's id, or -1 if battlefieldScript.createUnit reports it. The colour comes
  /// from the owning army; an unknown forPlayer gets the colour of a default ArmyInfo.
  /// </summary>
  public int createUnit (int atCoordY, int atCoordX, int forPlayer, string facing, LoadedCharacter unitData, string addToInv, string tags, string triggers) {
    Logger.Log("running createUnit() in ControllerScript: " + unitData.getName() + " at " + atCoordY + " , " + atCoordX);

    int toReturn = -1;

    string color = getArmyInfo(forPlayer).colorName;
    unitData.color = color;

    if (battlefieldScript != null) {
      if (tags != null) { Logger.Log("   tags = " + tags); }
      toReturn = battlefieldScript.createUnit(atCoordY, atCoordX, forPlayer, color, facing, tags, triggers, unitData, addToInv);

      // After placement on the battlefield, the unit's name is checked against the victory and
      // loss conditions. The conditions are rebuilt only when that check reports a change.
      bool victoryLossConditionsChanged = checkToUpdateVictoryAndLossConditions(unitData.getName());
      if (victoryLossConditionsChanged) { updateVictoryAndLossConditions(); }

      if (dialogueActive) {
        // While dialogue is open, the placed unit is fetched back by the returned id and added to
        // the dialogue menu.
        dialogueMenuScript.addCharacter(battlefieldScript.getUnitDataFromUniqueID(toReturn));
      }
    }
    else {                              //allow for manually creating new units in the roster, so they can be saved and transferred to the battlefield?
      // Without a battlefield, the id comes from the unit data itself and the unit goes into
      // loadedCharacters.
      toReturn = unitData.uniqueID;
      loadedCharacters.Add(unitData);

      if (dialogueActive) {
        dialogueMenuScript.addCharacter(unitData);
      }
    }

    return toReturn;
  }

  public void createBattleMenu () {
    Logger.Log("running createBattleMenu() in ControllerScript; usingGamepad() = " + usingGamepad());
    resetTimeOutTimer();
    playSound("woodKnock");
    clearTooltips();
    hideActionsMenu();
    hideTextOverlayForMenu();
    // Sets the in-menu flag and saves the current grid setting. clearBattleMenu later uses that
    // saved value to see whether the grid option was changed while the menu was open.
    inBattleMenu = true;
    lastShowGridValue = Util.battlefieldGridOn;
    optionsCanvas.enabled = true;
    battleMenu.open();

    // The turn number appears only in battle mode when nowDeploying is -1. During deployment and
    // in exploration mode the text is blank.
    if (!explorationMode) {
      if (nowDeploying == -1) { battleMenu.setText("Turn: " + absoluteTurn); }
      else { battleMenu.setText(""); }
    }
    else {
      battleMenu.setText("");
    }

    if (usingGamepad()) {
      switchToMenu("Battle Menu");
    }

    // The battlefield stays paused until clearBattleMenu calls unpauseGame.
    battlefieldScript.pauseGame(true);
  }

  public void clearBattleMenu () {
    resetTimeOutTimer();
    playSound("menuClick");
    battleMenu.close();
    optionsCanvas.enabled = false;
    clearTooltips();
    unhideTextOverlay();
    inBattleMenu = false;
    // The actions menu returns only when not deploying and no army has won, that is when
    // winningArmy is -1. During deployment, gamepad focus goes back to the deployment menu.
    if (nowDeploying == -1) {
      if (winningArmy == -1) {
        showActionsMenu();
        if (usingGamepad()) {
          switchToMenu("Battle");
        }
      }
    }
    else {
      if (usingGamepad()) {
        switchToMenu("Deployment Menu");
      }
    }

    if (battlefieldScript != null) {
      // Toggles the tile grid only if Util.battlefieldGridOn now differs from the value saved when
      // the menu opened.
      if (Util.battlefieldGridOn && !lastShowGridValue) { battlefieldScript.toggleTileGrid(true); }
      else if (!Util.battlefieldGridOn && lastShowGridValue) { battlefieldScript.toggleTileGrid(false); }

      battlefieldScript.unpauseGame();
    }
  }

  /// <summary>
  /// Hides every skill button and its number label and the portrait. Control buttons show only when
  /// the current army is human.
  /// </summary>
  public void revertActionsMenu () {
    actionsMenuTextDisplay.text = "Actions Menu";

    for (int a = 0; a < skillButtons.Count; a++) {
      skillButtons[a].gameObject.SetActive(false);
      buttonNumbers[a].gameObject.SetActive(false);
    }

    hidePortrait();

    if (!getArmyInfo(currArmyNum).isHuman) {
      hideControlButtons();
    }
    else {
      showControlButtons();
    }
  }

  public void configureActionsMenu (LoadedCharacter unitData, BattleSpace spaceData) {
    actionsMenuTextDisplay.text = "Actions - " + unitData.getName();

    // The skill list is stored in buttonSkillsList, which changeSkillsPage and
    // showChangeSkillsPageButtons later use to count pages.
    buttonSkillsList = unitData.getSkills(true, false);

    Logger.Log("   running configureActionsMenu() in ControllerScript; barSkills = " + barSkills + "; buttonSkillsList.Count = " + buttonSkillsList.Count + "; barSkills = " + barSkills);

    // In barSkills mode, only skills named in barSkillsExceptions are kept. The loop runs
    // backwards so that RemoveAt does not shift entries that have not been checked yet.
    if (barSkills) {
      for (int a = buttonSkillsList.Count - 1; a >= 0; a--) {
        if (!Util.isStringInList(barSkillsExceptions, buttonSkillsList[a])) {
          buttonSkillsList.RemoveAt(a);
        }
      }
    }

    // The unit's current page picks which skills fill the buttons. For example, page 1 with 6
    // skills per page shows skills 6 through 11. The same offset is saved in skillAddend.
    int skillsOffset = unitData.skillsPage * skillsPerPage;
    skillAddend = unitData.skillsPage * skillsPerPage;

    if (!getArmyInfo(currArmyNum).isHuman) {
      hideControlButtons();
    }
    else {
      showControlButtons();
    }

    showChangeSkillsPageButtons();

    // These three checks run on every configure, refreshing canTalk, canUse, the button colours
    // and the lists the click handlers use.
    checkForTalkOptions(unitData);
    checkForUseOptions(unitData);
    checkForDoorOptions(unitData);

    bool doneAttacking = unitData.isDoneAttacking();

    for (int a = 0; a < skillButtons.Count; a++) {
      int thisSkillNum = skillsOffset + a;
      string skillName = "";

      // Buttons past the end of the list are hidden together with their number labels. With a
      // gamepad, the matching navigation elements are disabled so focus cannot land on hidden
      // buttons.
      if (thisSkillNum < buttonSkillsList.Count) {
        skillButtons[a].gameObject.SetActive(true);
        skillName = buttonSkillsList[thisSkillNum];
      }
      else {
        skillButtons[a].gameObject.SetActive(false);
        buttonNumbers[a].gameObject.SetActive(false);
        if (usingGamepad()) {
          menuNavigator.disableMenuElements("Actions Bar", "Skill Button " + a);
        }
      }

      // activeSelf reflects the SetActive call just made in this pass.
      if (skillButtons[a].gameObject.activeSelf) {
        buttonNumbers[a].gameObject.SetActive(true);
        if (usingGamepad()) {
          menuNavigator.enableMenuElements("Actions Bar", "Skill Button " + a);
        }

        ButtonSkillScript scriptHandle = skillButtons[a].GetComponent<ButtonSkillScript>();
        List<SpaceStatMod> myModsFromSpace = null;
        // Space stat modifiers are fetched only when spaceData is given; otherwise the button
        // receives null.
        if (spaceData != null) { myModsFromSpace = spaceData.getStatModifiersForUnit(unitData.uniqueID); }
        scriptHandle.passData(battlefieldScript, null, null, unitData, skillName, unitData.uniqueID, false, null, myModsFromSpace);

        int skillCost = Util.getSkillCost(skillName, unitData);

        // Each button starts white and is reddened by the first condition that applies: the unit
        // is done attacking, the skill costs more than the unit's energy, the skill was already
        // used, or its dependency is unmet.
        skillButtons[a].image.color = Util.whiteBase;
        if (doneAttacking) { skillButtons[a].image.color = Util.reddedOut; }       //phase out on active player's turn if unit attacked
        else if (skillCost > unitData.getEnergy()) { skillButtons[a].image.color = Util.reddedOut; }
        else if (unitData.usedSkill(skillName)) { skillButtons[a].image.color = Util.reddedOut; }
        else if (!unitData.meetsDependencyReq(skillName)) { skillButtons[a].image.color = Util.reddedOut; }
      }
    }
  }

  private void showChangeSkillsPageButtons () {
    bool shouldShow = false;
    if (battlefieldScript != null) {
      // Page buttons show only with a battlefield, on a human army's turn, with a found selected
      // unit, and with more than one page. For example, 7 skills at 6 per page gives ceil(1.17) =
      // 2 pages, so they show.
      if (getArmyInfo(currArmyNum).isHuman && battlefieldScript.getSelectedUnitData().category != "Not Found") {   //hide when it's an enemy/ally turn?
        if (Mathf.CeilToInt((float)buttonSkillsList.Count / (float)skillsPerPage) > 1) {
          shouldShow = true;
        }
      }
    }

    // Both buttons must be assigned; if either is missing, neither is touched.
    if (prevSkillsBtn != null && nextSkillsBtn != null) {
      prevSkillsBtn.gameObject.SetActive(shouldShow);
      nextSkillsBtn.gameObject.SetActive(shouldShow);
    }
  }

  /// <summary>
  /// Works only on human turns with a selected unit. The page count comes from buttonSkillsList, so
  /// it reflects the last configured unit.
  /// </summary>
  public void changeSkillsPage (int byAmt) {
    if (battlefieldScript != null && getArmyInfo(currArmyNum).isHuman) {   //only works on human-controlled turns
      LoadedCharacter theUnit = battlefieldScript.getSelectedUnitData();
      if (theUnit.category != "Not Found") {
        int numOfSkillPages = Mathf.CeilToInt((float)buttonSkillsList.Count / (float)skillsPerPage);
        Logger.Log("   changing skills page! " + theUnit.getName() + " has " + buttonSkillsList.Count + " skills, filling " + numOfSkillPages + " pages in the Actions Bar");
        if (numOfSkillPages > 1) {
          Logger.Log("   current page " + theUnit.skillsPage + ", changing...");
          playSound("menuClick");
          theUnit.skillsPage += byAmt;
          // Past either end, the page wraps to the other end rather than taking a modulo. With 3
          // pages, page 2 plus 1 becomes 0, and page 0 minus 1 becomes 2.
          if (theUnit.skillsPage >= numOfSkillPages) { theUnit.skillsPage = 0; }
          else if (theUnit.skillsPage < 0) { theUnit.skillsPage = numOfSkillPages - 1; }

          Logger.Log("   ...to page " + theUnit.skillsPage + ".");

          // Reconfigures the menu so the buttons show the new page, using the space data at the
          // unit's coordinates.
          configureActionsMenu(theUnit, battlefieldScript.getSpaceDataFromCoords(theUnit.coords[0], theUnit.coords[1]));
        }
        else {
          Logger.Log("   only 1 page of skills; leaving alone.");
        }
      }
    }
  }

  public List<LoadedCharacter> checkForUseOptions (LoadedCharacter unitData) {
    // Rebuilt on every call, so useButtonClicked always receives the list from the most recent
    // check.
    useTriggerUnits = new List<LoadedCharacter>();

    if (battlefieldScript != null) {
      int myZ = unitData.coords[2];
      // The empty category filter means adjacent units of any category are considered.
      List<LoadedCharacter> adjChars = battlefieldScript.findAdjacentUnits(unitData.coords, "", -1);
      if (adjChars.Count > 0) {
        for (int a = 0; a < adjChars.Count; a++) {
          // A height difference of at most 1 qualifies. For example, Z 3 against Z 4 passes, and Z
          // 3 against Z 5 fails.
          if (Mathf.Abs(myZ - adjChars[a].coords[2]) < 2) {  //objects need to be on the same Z plane as the guy who wants to Use
            if (adjChars[a].hasTriggerOfType("Use")) {
              adjChars[a].listTriggers();
              // The stored entry is whatever Util.cloneUnit returns, not the board's own instance.
              useTriggerUnits.Add(Util.cloneUnit(adjChars[a]));
            }
            else if (adjChars[a].hasTriggerOfType("Use Once")) {
              adjChars[a].listTriggers();
              useTriggerUnits.Add(Util.cloneUnit(adjChars[a]));
            }
          }
        }
      }
    }
    
    // canUse and the Use button colour both follow whether any unit was found.
    if (useTriggerUnits.Count > 0) {
      Logger.Log("      found " + useTriggerUnits.Count + " adjacent units with a Use or Use Once trigger!");
      reddenUseButton(false);
      canUse = true;
    }
    else {
      reddenUseButton(true);
      canUse = false;
    }

    return useTriggerUnits;
  }

  /// <summary>
  /// True when any talkers entry matches the two units' names and script ids through
  /// checkForNameMatch. Only the first two strings of each entry are compared.
  /// </summary>
  public bool areTalkPartners (LoadedCharacter unitData, LoadedCharacter unit2Data) {
    bool toReturn = false;

    foreach(List<string> eachPair in talkers) {
      if (checkForNameMatch(unitData.getName(), unitData.scriptID, unit2Data.getName(), unit2Data.scriptID, eachPair[0], eachPair[1])) {
        toReturn = true;
        break;
      }
    }

    return toReturn;
  }

  public List<List<LoadedCharacter>> checkForTalkOptions (LoadedCharacter unitData) {
    // Reset to null, and it stays null when nothing matches. In that case the method returns null
    // rather than an empty list, and canTalk becomes false. Non-character units never find
    // partners.
    pairsOfViableTalkers = null;
    if (unitData.category == "character" && battlefieldScript != null) {
      int myZ = unitData.coords[2];
      List<LoadedCharacter> adjChars = battlefieldScript.findAdjacentUnits(unitData.coords, "character", -1);

      if (adjChars.Count > 0) {
        string myName = unitData.getName();
        int myScriptID = unitData.scriptID;
        foreach (LoadedCharacter eachChar in adjChars) {
          if (Mathf.Abs(myZ - eachChar.coords[2]) < 2) {        //characters need to be on the same Z plane as the guy who wants to talk
            string otherName = eachChar.getName();
            int otherScriptID = eachChar.scriptID;
            // Every talkers entry is checked, so a neighbour that matches several entries is added
            // once per matching entry.
            foreach (List<string> eachPair in talkers) {
              if (checkForNameMatch(myName, myScriptID, otherName, otherScriptID, eachPair[0], eachPair[1])) {
                if (pairsOfViableTalkers == null) { pairsOfViableTalkers = new List<List<LoadedCharacter>>(); }
                pairsOfViableTalkers.Add(new List<LoadedCharacter>() { unitData, eachChar });
                Logger.Log("     A MATCH! " + myName + " and " + otherName + " added to pairsOfViableTalkers");
              }
            }
          }
        }
      }
    }

    if (pairsOfViableTalkers != null) {
      Logger.Log("      found " + pairsOfViableTalkers.Count + " pairs of viable talkers!");
      reddenTalkButton(false);
      canTalk = true;
    }
    else {
      reddenTalkButton(true);
      canTalk = false;
    }

    return pairsOfViableTalkers;
  }

  /// <summary>
  /// Doors are adjacent objects whose moveType is Closed, Open or Locked and whose height is within
  /// 1. Only the Door button colour is set; no can-flag is changed.
  /// </summary>
  public List<LoadedCharacter> checkForDoorOptions (LoadedCharacter unitData) {
    doorUnits = new List<LoadedCharacter>();

    int myZ = unitData.coords[2];

    if (battlefieldScript != null) {
      List<LoadedCharacter> adjChars = battlefieldScript.findAdjacentUnits(unitData.coords, "object", -1);
      if (adjChars.Count > 0) {
        for (int a = 0; a < adjChars.Count; a++) {
          if (Mathf.Abs(myZ - adjChars[a].coords[2]) < 2) {        //doors need to be on the same Z plane as the guy who wants to open/close it
            if (adjChars[a].moveType == "Closed" || adjChars[a].moveType == "Open" || adjChars[a].moveType == "Locked") {    //door
              doorUnits.Add(adjChars[a]);
            }
          }
        }
      }
    }
    
    if (doorUnits.Count > 0) {
      Logger.Log("      found " + doorUnits.Count + " adjacent doors!");
      reddenDoorButton(false);
    }
    else {
      reddenDoorButton(true);
    }

    return doorUnits;
  }

  /// <summary>
  /// Only the button images are switched off; the Button components themselves are left as they
  /// are.
  /// </summary>
  private void hideControlButtons () {
    optionsButton.image.enabled = false;
    endTurnButton.image.enabled = false;
    undoButton.image.enabled = false;
    rotateButton.image.enabled = false;
    grabButton.image.enabled = false;
    talkButton.image.enabled = false;
    useButton.image.enabled = false;
    doorButton.image.enabled = false;
    terrainInspectorButton.image.enabled = false;
  }

  private void showControlButtons () {
    optionsButton.image.enabled = true;
    endTurnButton.image.enabled = true;
    undoButton.image.enabled = true;
    rotateButton.image.enabled = true;
    grabButton.image.enabled = true;
    talkButton.image.enabled = true;
    useButton.image.enabled = true;
    doorButton.image.enabled = true;
    terrainInspectorButton.image.enabled = true;
  }

  /// <summary>
  /// Ignored while the camera is manually locked or during deployment. A result of 0 from
  /// battlefieldScript.undo reddens the Undo button; any other result turns it white.
  /// </summary>
  public void undo () {
    resetTimeOutTimer();
    if (!manualCameraLock() && nowDeploying == -1) {
      Logger.Log("running undo() in ControllerScript");
      int result = battlefieldScript.undo();
      if (result == 0) {
        undoButton.image.color = Util.reddedOut;
      }
      else {
        undoButton.image.color = Util.whiteBase;
      }
    }
  }

  public void reddenUndoButton (bool shouldBeRed) {
    if (shouldBeRed) { undoButton.image.color = Util.reddedOut; }
    else { undoButton.image.color = Util.whiteBase; }
  }

  public void rotateButtonClicked () {
    resetTimeOutTimer();
    if (!manualCameraLock() && nowDeploying == -1) {
      // Passes the opposite of shiftPressed, so holding shift flips the flag sent to the
      // battlefield.
      battlefieldScript.rotateButtonClicked(!shiftPressed);
      extendPanDelay();
    }
  }

  public void reddenRotateButton (bool shouldBeRed) {
    if (shouldBeRed) { rotateButton.image.color = Util.reddedOut; }
    else { rotateButton.image.color = Util.whiteBase; }
  }

  public void grabButtonClicked () {
    resetTimeOutTimer();
    if (!manualCameraLock() && nowDeploying == -1 && battlefieldScript != null) {
      battlefieldScript.grabButtonClicked();
      extendPanDelay();
    }
  }

  public void reddenGrabButton (bool shouldBeRed) {
    if (shouldBeRed) { grabButton.image.color = Util.reddedOut; }
    else { grabButton.image.color = Util.whiteBase; }
  }

  public void reddenUseButton (bool shouldBeRed) {
    if (shouldBeRed) { useButton.image.color = Util.reddedOut; }
    else { useButton.image.color = Util.whiteBase; }
  }

  public void useButtonClicked () {
    if (!manualCameraLock() && nowDeploying == -1) {
      // Sends the list last built by checkForUseOptions, so it reflects the most recent
      // actions-menu configuration.
      battlefieldScript.useButtonClicked(useTriggerUnits);
      extendPanDelay();
    }
  }

  public void reddenTalkButton (bool shouldBeRed) {
    if (shouldBeRed) { talkButton.image.color = Util.reddedOut; }
    else { talkButton.image.color = Util.whiteBase; }
  }

  public void talkButtonClicked () {
    if (!manualCameraLock() && nowDeploying == -1) {
      // Sends pairsOfViableTalkers as last built, which may be null when no partners were found.
      battlefieldScript.talkButtonClicked(pairsOfViableTalkers);
      extendPanDelay();
    }
  }

  public void reddenDoorButton (bool shouldBeRed) {
    if (shouldBeRed) { doorButton.image.color = Util.reddedOut; }
    else { doorButton.image.color = Util.whiteBase; }
  }

  public void doorButtonClicked () {
    Logger.Log("running doorButtonClicked() in ControllerScript");
    if (!manualCameraLock() && nowDeploying == -1) {
      // Sends doorUnits as last filled by checkForDoorOptions.
      battlefieldScript.doorButtonClicked(doorUnits);
      extendPanDelay();
    }
  }

  public void nextCharButtonClicked () {
    Logger.Log("running nextCharButtonClicked() in ControllerScript");
    resetTimeOutTimer();
    // Acts only on a human army's turn, with a battlefield, and with no character screen, level-up
    // screen or dialogue open.
    if (getArmyInfo(currArmyNum).isHuman && battlefieldScript != null && !inCharacterScreen && !inLevelUpScreen && !dialogueActive) {
      if (nowDeploying == -1) {
        battlefieldScript.selectNextCharInArmy(currArmyNum);
        extendPanDelay();
      }
      else {
        // During deployment, the camera pans to the average of the deployment tiles. The averaged
        // pair is passed with its two values in swapped order.
        List<int> concernedCoords = Util.averageCoords(battlefieldScript.getDeploymentTileCoords());
        panCamToCoords(concernedCoords[1], concernedCoords[0], -0.5f, 0);
      }
    }
  }

  public void endTurnButtonClicked () {
    Logger.Log("running endTurnButtonClicked() in ControllerScript");
    Logger.Log("   manualCameraLock() = " + manualCameraLock() + "; battlefieldScript.isComputerBrainActive() = " + (battlefieldScript != null ? battlefieldScript.isComputerBrainActive().ToString() : "null"));
    // In exploration mode there are no turns, so the button only plays an error sound.
    if (!explorationMode) {
      if (!manualCameraLock() && nowDeploying == -1 && battlefieldScript != null && !battlefieldScript.isComputerBrainActive() && !inCharacterScreen && !inLevelUpScreen && !dialogueActive) {
        // A result of -1 means no unit can still act, so the turn ends at once. Otherwise that
        // unit is saved in concerningUnit and the early-end prompt opens.
        int idOfFirstCharWhoCanStillAct = battlefieldScript.unitsLeftToAct();
        if (idOfFirstCharWhoCanStillAct == -1) {
          newTurn();
          extendPanDelay();
        }
        else {   //ask to end turn anyway
          concerningUnit = getUnitDataFromUniqueID(idOfFirstCharWhoCanStillAct, false);
          askToEndTurnEarly();
        }
      }
    }
    else {
      playSound("menuError");
    }
  }

  public void askToEndTurn () {
    Logger.Log("running askToEndTurn() in ControllerScript; winningArmy = " + winningArmy);
    if (!explorationMode) {
      // The CanvasGroup is shown by setting alpha, interactable and blocksRaycasts together.
      // hideAskToEndTurnWindow reverses all three.
      endTurnYesNoWindowCG.alpha = 1;
      endTurnYesNoWindowCG.interactable = true;
      endTurnYesNoWindowCG.blocksRaycasts = true;

      if (usingGamepad()) {
        switchToMenu("End Turn YesNo Menu");
      }
    }
  }

  public void hideAskToEndTurnWindow () {
    endTurnYesNoWindowCG.alpha = 0;
    endTurnYesNoWindowCG.interactable = false;
    endTurnYesNoWindowCG.blocksRaycasts = false;
  }

  public void askToEndTurnEarly () {
    endTurnEarlyYesNoWindowCG.alpha = 1;
    endTurnEarlyYesNoWindowCG.interactable = true;
    endTurnEarlyYesNoWindowCG.blocksRaycasts = true;

    if (usingGamepad()) {
      switchToMenu("End Turn Early YesNo Menu");
    }
  }

  public void dontEndTurnEarly () {
    // Relies on concerningUnit set by endTurnButtonClicked. The camera moves to that unit and
    // selects it before the prompt is hidden.
    moveCamera(concerningUnit.coords[0], concerningUnit.coords[1], "", 1, -0.5f);
    battlefieldScript.selectNewUnit(concerningUnit.uniqueID);
    hideAskToEndTurnEarlyWindow();
  }
}
