/*
 * Declares one contract through which a caller drives game actions: armies, characters, moods and
 * memories, conversations, portraits, map effects, menus and scene flow. Characters are named by
 * strings and rosters and armies mostly by integers. Map squares are integer pairs given row first
 * (Y before X), while portrait pegs are given X before Y. Queries return bools, ints, strings or
 * lists. The rest return nothing, so a caller sees their effects only through later queries.
 * Several members take an operation string instead of a number, which leaves its meaning to the
 * implementing class.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PGP;
public interface IActionBridge {
    /// <summary>
    /// An army is added with a color name, an AI flag and a profile name, and its allies are passed
    /// as a list of army names rather than numbers.
    /// </summary>
    void addArmy(string armyName, string colorName, bool aiControlled, List<string> allyNames, string aiProfile);
    void changeArmyAI(string armyName, string aiProfileName);
    bool addBioDetail(string charName, string detailType, string detailValue);
    void addCondition(Condition condition);
    void addMemory(string charName, string type, string assocFeeling, string where, string whom, int forceDaysPassed);
    void addMood(string charName, string moodName, int forDays, int moodPower, string concerningChar);
    void addNPC(string charName, string npcFirstName, string npcLastName, string nickname, string relation, string species, string gender, bool alive, string location, string associatedFeeling);
    void addObjective(string objective, bool addToTop);
    /// <summary>
    /// Every map coordinate pair in this interface (at, to, toward, dest, by) is ordered Y then X;
    /// swapping them targets the mirrored square.
    /// </summary>
    void addObjectiveReticle(int atY, int atX);
    /// <summary>
    /// Unlike the map coordinates, portrait pegs are ordered X then Y, the same as in
    /// addSpeakerPortrait and movePortrait.
    /// </summary>
    void addPortrait(string charName, string portraitName, string portraitFacing, string portraitColor, string facialExpression, int destPegX, int destPegY);
    void addReplyToBranch(string convID, string branch, string reply);
    void addSpeakerPortrait(string portraitFacing, string forceExpression, int destPegX, int destPegY, string forceName);
    /// <summary>
    /// Takes the same status parameters as addStatusByName, but the target is a square rather than
    /// a named unit.
    /// </summary>
    void addStatusAtCoords(int atY, int atX, string ofType, string fromElement, int forceLength, int forcePower);
    void addStatusByName(string charName, string ofType, string fromElement, int forceLength, int forcePower);
    void addTag(string charName, string tag);
    void addTagToArmy(int armyNum, string tag);
    void addToCampActivities(string charName, string activityName, string partnerName);
    /// <summary>
    /// Roster entries are added by load ID here and by character name in the next member, with the
    /// target roster given as an int.
    /// </summary>
    void addToRoster(string loadID, int toRoster);
    void addToRosterByName(string charName, int toRoster);
    void addToBonusScore(int armyNum, int amount);
    void aggroGroup(int armyNum);
    void alterEquipment(string charName, string eqSlot, string attributeName, string operation);
    void assignSpeaker(string charName);
    void changeCharClass(string charName, string className);
    void changePortraitExpression(string referenceName, string facialExpression);
    void changeSecondaryCharacter(string charName);
    void changeTriggerCharacter(string charName);
    bool checkScriptsForEndConvImmediately(string scriptName);
    void clearBabbler();
    void clearPortraits();
    void clearSkills(string charName);
    void clearTalkingSymbols(bool clearTalkingAfterMove);
    /// <summary>
    /// Item properties beyond name, materials and quality travel as a string-to-string dictionary,
    /// so each value's type is up to the implementing class.
    /// </summary>
    void createUniqueItem(string invName, string itemName, string materials, int quality, Dictionary<string, string> itemTemplate);
    /// <summary>
    /// The three float offsets shift the effect from the centre of square (atCoordY, atCoordX), and
    /// the toward pair is ordered Y then X like the others.
    /// </summary>
    void createVFX(string ofType, string facing, int atCoordY, int atCoordX, float frontBackOffset, float leftRightOffset, float heightOffset, int towardY, int towardX);
    void showTalkingSymbol(string charName);
    void damageUnit(string charName, int baseDamageAmount, string element, string affects, string simulateDir);
    /// <summary>
    /// The default of false is fixed at each call site made through this interface, so a caller
    /// that omits charactersOnly passes false whatever an implementing class declares.
    /// </summary>
    void damageUnitAtCoords(int atY, int atX, int baseDamageAmount, string element, string affects, string simulateDir, bool charactersOnly = false);
    void decrementMoodsDuration(int byAmt);
    bool doesCharHaveClearPath(string charName, int toY, int toX);
    bool doesUnitHaveAttribute(string charName, string attributeType, string attributeValue);
    bool doesUnitHaveBioDetail(string charName, string detailType, string detailValues);
    bool doesUnitHaveItem(string charName, string itemName, bool mustBeEquipped);
    bool doesUnitHaveTag(string charName, string tagType, string tagParams);
    void endConv();
    void endTurnViaScript();
    void faceArmyToward(int armyNum, int towardY, int towardX, string towardUnit);
    void faceUnit(string charName, string direction);
    void faceUnitToward(string charName, int towardY, int towardX, string towardUnit);
    void fadeTextOverlay();
    void flipPortrait(string portraitName);
    void forceLastBranch(int stepsBack);
    void forceNextBranch();
    void forceNewBranch(int branchNum);
    void forceNewFrame(int frameNum);
    void forceVictory(bool playerVictory);
    /// <summary>
    /// Takes 19 parameters that build a unit from scratch, with tags and triggers as single
    /// strings; spawnUnit places an existing unit by load ID instead.
    /// </summary>
    void generateUnit(int atY, int atX, int forPlayer, string facing, string charClass, int charLevel, string charName, string species, string gender, string forceInv, bool generateInv, string generateInvMaterials, int generateInvQuality, string tags, string triggers, bool isGeneric, int baseCost, int costVariance, int addToRoster);
    /// <summary>
    /// Each inner list holds one character's coordinates; the lists carry no names, so the order is
    /// the only link back to a character.
    /// </summary>
    List<List<int>> getAllCharCoords();
    List<string> getCompatibleUnits(int rosterOrArmy, string charName, bool ignoreGenes);
    List<string> getSocialUnits(int rosterOrArmy, string charName, string paramType, string comparisonMethod, int compareToValue);
    /// <summary>
    /// Distance between two named characters is returned as an int, the same type as
    /// getDistanceToSpace.
    /// </summary>
    int getDistanceBetweenCharacters(string char1, string char2);
    int getDistanceToSpace(string charName, int yDest, int xDest);
    List<Item> getInventory(string charName);
    List<string> getNamesFromUniqueIDs(List<int> uniqueIDs, bool includeWounded);
    int getNewSalary(string charName, int percentageMultiplier, int lowMoraleFactor);
    string getNPCAttribute(string charName, string npcName, string attribute);
    int getStat(string charName, string stat);
    string getStringStat(string charName, string stat);
    List<string> getThingsLiked(string charName, bool excludeHobby, bool excludeThings);
    List<int> getUnitCoords(string charName);
    List<string> getUnitMasteries(string charName);
    List<string> getUnitNPCs(string charName, string narrowByRelation, string narrowByLocation, string narrowBySpecies, string narrowByGender, string narrowByIsAlive);
    /// <summary>
    /// Filters are passed as lists of strings, so a single call can combine several stat and
    /// attribute conditions.
    /// </summary>
    List<string> getUnitsForList(int rosterOrArmy, List<string> statConditionals, List<string> attributeConditionals);
    List<string> getUnitSkillProgression(string charName);
    List<string> getUnitSkills(string charName, bool onlyNaturalSkills);
    List<string> getUnitStatGrowths(string charName, bool weightList);
    List<string> getViableClassesForUnit(string charName, List<string> excludedClasses);
    void giveExperience(string charName, int amount, int scaleAgainstLvl);
    void giveItem(string charName, string itemName, string materials, int quality, bool autoEquip);
    void learnCampActivity(string charName, string masteryName);
    void learnMastery(string charName, string masteryName);
    void learnSkill(string charName, string skillName, string skillType);
    void levelUp(string charName, int levelsToGain, int levelTo);
    void hideInfoBar();
    void hideMenu();
    void hideOptionsButton();
    void hideArmyOverviewButton();
    bool isSpaceBlocked(int atY, int atX);
    bool isUnitPresent(string charName);
    void itemDrop(int minDistFromSpawns, List<intRng> itemCommonalities, List<string> specificItems);
    void loadConv(string convID, string char1Name, string char2Name);
    void lockDoor(int atY, int atX, string doorName);
    void openDoorAction(int atY, int atX, string doorName);
    void markCharForSaving(string charName);
    void moveCamera(int toY, int toX, string charName, float atSpeed, float plusY);
    void movePortrait(string portraitName, int destPegX, int destPegY, float moveSpeed, bool glide);
    /// <summary>
    /// Returns a bool so the caller can tell whether the move was accepted; moveUnitBy takes a
    /// relative Y and X offset instead of a destination.
    /// </summary>
    bool moveUnit(string charName, int destY, int destX, string char2Name);
    bool moveUnitBy(string charName, int byY, int byX);
    void newBackground(string backgroundName, bool skipTransitionAnim);
    void newNarration(string narrationStr);
    void newScene(string sceneName);
    void nextScene();
    void pauseExecution(float waitForSeconds);
    void payday();
    void playAnim(string charName, string animName);
    void promoteUnit(string charName);
    void recover(int armyOrRoster, float healthRecovery, float energyRecovery);
    void removeArmyByName(string armyName, bool killUnits);
    void removeCondition(string conditionType);
    void removeConv(string convID);
    void removeFromRoster(string loadID, int fromRoster);
    void removeFromRosterByName(string charName, int fromRoster);
    void removeItem(string charName, string itemStr);
    void removeMastery(string charName, string masteryName);
    void removeMood(string charName, string moodName);
    void removeObjective(string objective);
    void removeObjectiveReticle(int atY, int atX);
    void removePortrait(string portraitName);
    void removeReplyFromBranch(string convID, string branch, string reply);
    void removeSkill(string charName, string skillName);
    /// <summary>
    /// Unlike the other members, this one takes the army number, the coordinates and the turn all
    /// as strings.
    /// </summary>
    void removeSpawn(string loadID, string armyNum, string yCoord, string xCoord, string onTurn);
    void removeStatusByName(string charName, string ofType);
    void removeTag(string charName, string tag);
    void removeTagFromArmy(int armyNum, string tag);
    void removeTrigger(int atY, int atX, string ofType);
    void removeTriggerObj(int atY, int atX, string triggeringScript);
    void removeUnit(string charName, bool killsUnit);
    void removeUnitAt(int atY, int atX, bool killsUnit, string ofCategory);
    void returnToShop();
    /// <summary>
    /// Runs the named scripts with a DialogueInfo and returns a bool, like
    /// checkScriptsForEndConvImmediately.
    /// </summary>
    bool runScripts(List<string> scriptNames, DialogueInfo newScriptInfo);
    void selectUnitByName(string charName);
    void setAchievement(string achievementName);
    void setCameraZoom(int toZoomOutLevel);
    /// <summary>
    /// Shares its parameter shape with setMoney: an operation string plus flags for clamping at
    /// zero and for animating the change.
    /// </summary>
    void setFood(string operation, bool protectAgainstNegatives, bool animateChange);
    void setLevelMusic(string trackName);
    /// <summary>
    /// The loss aura takes a float fraction, while setWinAura takes an operation string.
    /// </summary>
    void setLossAura(float defeatFraction);
    void setMoney(string operation, bool protectAgainstNegatives, bool animateChange);
    void setNextScene(string sceneName);
    void setNPCAttribute(string charName, string npcName, string attribute, string newVal);
    void setStatFromAction(string charName, string stat, string operationOrString);
    void setUnitSkillProgression(string charName, List<string> newProgression);
    void setWinAura(string operation);
    void shakeScreen(float forDuration, float atMagnitude);
    void showActionsMenuBelowDialogue();
    void showArmyOverview(int rosterNum);
    void showCampActivities(string forcedActivity);
    void showCharacterScreen(string charName);
    void showEmailSignUp();
    void showInfoBar();
    void showMenu(string menuName);
    void showReport(string reportTitle, string reportString);
    void showOptionsButton();
    void showArmyOverviewButton();
    void showRecruitment(int numToGenerate, int baseRecruitLevel, List<string> recruitableSpecies, List<string> excludedClasses, int baseCost, int costVariance, int minimumRequiredRecruitment, bool showTutorial);
    void showReserveSupplies(string forWhom);
    void showShop(string shopName, bool showTutorial);
    void showTextOverlay(string text, float killAfter);
    /// <summary>
    /// The only member that returns a ParticleFountainScript, which lets the caller keep the
    /// spawned particles.
    /// </summary>
    ParticleFountainScript spawnParticlesAtCoords(string particleType, int atY, int atX);
    /// <summary>
    /// Pop-ups target a named character here and a square in spawnPopUpAtCoords, and both take an
    /// int delay.
    /// </summary>
    void spawnPopUpByName(string text, string charName, string color, int forcedDelay);
    void spawnPopUpAtCoords(string text, int atY, int atX, string color, int forcedDelay);
    void spawnPortraitParticles(string referenceName, string presetName, int spawnDelay);
    void spawnUnit(int atY, int atX, int forPlayer, string facing, string loadID, string forceInv, string tags, string triggers);
    void startBabble(string voiceSet, float vocalPitch);
    bool startBabbleForChar(string speakerName);
    void stopBabble();
    void switchRoster(int rosterNum);
    void teach(string char1Name, string char2Name, bool showOnLevelUpScreen);
    void tintBackground(string lightingPreset, float rVal, float gVal, float bVal);
    /// <summary>
    /// Moves the unit identified by loadID from one numbered roster to another;
    /// transferReserveSupplies uses the same from/to order.
    /// </summary>
    void transferBetweenRosters(string loadID, int fromRoster, int toRoster);
    void transferReserveSupplies(int fromRoster, int toRoster);
    void unlockDoor(int atY, int atX, string doorName);
    void resetTimeOutTimer();
}
