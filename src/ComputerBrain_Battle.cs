/*
 * Plans and carries out one computer army's turn in a grid battle. passData takes references to
 * the board lists and an AI weight profile, gives every unit and object a base target value, and
 * then scores candidate moves for each computer unit into allViableMoves: attacks from reachable
 * spaces, retreats, long-range advances, swim exits and attached item use. In "Consider All" mode
 * a chain of coroutines scores every unit before choosing; in "Unit By Unit" mode only the unit at
 * currUnitPos is scored. processMoves adds random jitter, sorts the list and hands the top entry
 * to executeBestMove, which performs one action per call through battlefieldScript. When a move is
 * used up, it is removed, the five action flags are reset and determineNextMove runs again. Spaces
 * are indexed as y * width + x in both the units and terrain lists.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//===================================================================================================================
public class ComputerBrain_Battle : MonoBehaviour {

    //ARTIFICIAL INTELLIGENCE STUFF
    //-----------------------------------------------------------------------------------------------------
    // controls stats and weights of CPU params
    private AIValues currAI = new AIValues();

    //scripts
    private ControllerScript controllerScript;
    private BattlefieldScript battlefieldScript;
    
    // one-time behavior flags
    public bool active; //bool to allow the computer AI to make its move
    /// <summary>
    /// While true, determineNextMove and executeBestMove do nothing. determineNextMove also sets
    /// waitingToReactivateOrUnpause so initiateAITurn can restart the evaluation later.
    /// </summary>
    public bool paused; //bool to pause the computer AI's move
    /// <summary>
    /// Set only by processMoves and reset by passData. No method in this class reads it.
    /// </summary>
    private bool finishedInitialProcessing; //flag set when computer starts making moves
    /// <summary>
    /// Raised by processMoves once allViableMoves is sorted. It is also raised by removeFromMovers
    /// when the army empties. initiateAITurn reads it to decide whether to execute at once.
    /// </summary>
    private bool finishedProcessingMoves; //flag set when calculations complete
    /// <summary>
    /// Set by initiateAITurn. processMoves checks it after sorting: true runs executeBestMove at
    /// once, false leaves the sorted list waiting for a later call.
    /// </summary>
    private bool executeUponCompletion; //flag set when calculations complete
    /// <summary>
    /// Guards initiateAITurn against a second call in the same turn. Only passData clears it.
    /// </summary>
    private bool turnInitiated; //flag set when we can continue turn
    /// <summary>
    /// Raised when determineNextMove is called while inactive or paused. initiateAITurn uses it to
    /// restart evaluation after a one-second delay, since no evaluation is running to finish on its
    /// own.
    /// </summary>
    private bool waitingToReactivateOrUnpause;
    /// <summary>
    /// True from the start of waitToDetermineNextMove's delay until determineNextMove runs. While
    /// it is set, executeBestMove refuses to act, so no move is executed from a list about to be
    /// rebuilt.
    /// </summary>
    private bool waitingToDetermineNextMove; //flag for determineNextMove / executeBestMove bouts of time lag
    
    private List<ArmyInfo> armyInfo;//passed data
    /// <summary>
    /// Each inner list is read as a pair of numbers. Only unitsToProtect is read in this class, by
    /// isProtected, which compares index 1 with a unit's uniqueID.
    /// </summary>
    private List<List<int>> armiesToDefeat;
    private List<List<int>> unitsToProtect;
    private List<List<int>> unitsToCapture;
    private List<LoadedCharacter> computerArmy = new List<LoadedCharacter>();//filled in local function
    /// <summary>
    /// Passive units that produced no moves in "Unit By Unit" mode. findExPassiveUnitMoves moves
    /// such a unit back into computerArmy when the caller asks for it.
    /// </summary>
    private List<LoadedCharacter> skippedPassives = new List<LoadedCharacter>();
    /// <summary>
    /// One stack of units per board space, indexed by space position. This is the caller's own list
    /// object, so removeUnit's removals change the caller's data too.
    /// </summary>
    private List<List<LoadedCharacter>> units;//passed data
    /// <summary>
    /// Terrain for each space, with the same indexing as units. It supplies damage, element, phase
    /// and stat modifiers.
    /// </summary>
    private List<BattleSpace> terrain;//passed=data
    private int computerArmyNum;//passed data
    private int bFieldWidth; //passed data
    private int bFieldHeight; //passed data
    /// <summary>
    /// The longer board side. Twice this value is the search range for long-range, retreat and
    /// path-building movement maps.
    /// </summary>
    private int largerDimension;

    /// <summary>
    /// Index into computerArmy of the unit being scored. In "Consider All" mode it starts at -1
    /// because evaluateMovesForNextUnit increments it before use. In "Unit By Unit" mode it is used
    /// as it stands.
    /// </summary>
    private int currUnitPos = -1;
    /// <summary>
    /// Maps a computer unit's uniqueID to its TargetPreference tags. createTargetValue reads it to
    /// attach per-attacker value changes to matching targets.
    /// </summary>
    private Dictionary<int, List<UnitTag>> targetPrefs = new Dictionary<int, List<UnitTag>>();
    /// <summary>
    /// One entry per owned unit or object, plus unowned objects with a greed bonus. It is the main
    /// source of target values, alliance and enemy positions for every scoring routine.
    /// </summary>
    private List<PotentialTarget> baseTargetValues = new List<PotentialTarget>();
    /// <summary>
    /// Unowned, non-hidden objects other than item sacks. It is read only when a caller asks
    /// getBaseTargetValue for scenery values.
    /// </summary>
    private List<PotentialTarget> sceneryTargetValues = new List<PotentialTarget>();
    /// <summary>
    /// UniqueIDs of allied units that pass isAHealer. Filled only when aiHandicap is below 7, and
    /// used to reward moves toward healing.
    /// </summary>
    private List<int> alliedHealers = new List<int>();
    private List<int> dontAnnounceStatusEffect = new List<int>();

    //all moves evaluated by the CPU
    private List<PotentialMove> allViableMoves = new List<PotentialMove>();

    //flags for determining when current move complete
    private PotentialMove currentMove;
    /// <summary>
    /// Per-move progress flags for the move at the head of allViableMoves. Each executeBestMove
    /// call performs the first phase whose flag is still false. Every path that finishes or
    /// abandons a move resets all five together.
    /// </summary>
    private bool usedItem;
    private bool movedUnit;
    private bool grabbedSack;
    private bool usedUnitSkill;
    private bool facedDefensively;
    

    //METHODS
    //-----------------------------------------------------------------------------------------------------

    // runs when this script receives passed data from BattlefieldScript
    public void passData(ControllerScript _controllerScript, BattlefieldScript _battlefieldScript, List<ArmyInfo> _armyInfo, AIValues aiProfile, List<List<int>> _armiesToDefeat, List<List<int>> _unitsToProtect, List<List<int>> _unitsToCapture, List<List<LoadedCharacter>> _units, List<BattleSpace> _terrain, int _computerArmyNum, int _bFieldWidth, int _bFieldHeight) {

        //import passed data / script refs
        controllerScript = _controllerScript;
        // Entry point for a new turn. The lists are kept by reference, not copied. All turn state
        // is reset, the army and targets are built, and evaluation starts right away; nothing
        // executes until initiateAITurn sets executeUponCompletion.
        battlefieldScript = _battlefieldScript;
        active = true;
        paused = false;
        currAI = aiProfile;
        armyInfo = _armyInfo; //central to DiploMap / target selection
        armiesToDefeat = _armiesToDefeat; //relates computer units to AI targetPlan targeting data
        unitsToProtect = _unitsToProtect; //ditto
        unitsToCapture = _unitsToCapture; //ditto
        units = _units; //list tracking all units by space for easier reference
        terrain = _terrain; //list tracking all terrain by space for easier reference
        computerArmyNum = _computerArmyNum; //inidividual army index
        bFieldWidth = _bFieldWidth; //size control
        bFieldHeight = _bFieldHeight; //size control

        //more mathery
        largerDimension = bFieldHeight;
        // For example, a 12-wide, 8-high board gives 12, so long-range searches reach 24 steps.
        if(bFieldWidth > bFieldHeight){
          largerDimension = bFieldWidth;
        }

        //list of moves to be evaluated
        allViableMoves = new List<PotentialMove>();

        //one-time flags
        turnInitiated = false;
        // Clearing these ensures a sorted list from the previous turn is never mistaken for this
        // turn's result.
        finishedInitialProcessing = false;
        finishedProcessingMoves = false;
        executeUponCompletion = false; //bool to indicate whether to execute moves immediately upon completion of calculations
        
        //move action flags
        usedItem = false;
        // Every action flag starts false, so executeBestMove begins the first move with its item
        // phase.
        movedUnit = false;
        grabbedSack = false;
        usedUnitSkill = false;
        facedDefensively = false;
        
        Logger.Log("` ` ` ~~~===*** passed data to ComputerBrain_Battle! currAI = " + currAI.profileName + "; beginning AI routines! ***===~~~ ` ` `");

        //update cursor
        controllerScript.changeCursor("Hourglass");

        //extract computer units from available units list and test out moves
        fillComputerArmy();

        //extract all targets from available units list and assign them preliminary weighted move values based on stats and situation
        fillAllTargets();

        //one at a time, take all moves that computer can make and assign them weighted scores of desirability
        if(computerArmy.Count > 8){
          // Large armies are switched to unit-by-unit scoring, overwriting the profile's
          // selectionMethod. The army is then reordered so units that can reach an enemy this turn
          // are scored first.
          currAI.selectionMethod = "Unit By Unit";
          Logger.Log("   more than 8 units in army; forcing move selection method " + currAI.selectionMethod);
          orderComputerArmy();
        }

        //start our counter / array iteraters if we're limiting evaluation to a single unit per loop
        if(currAI.selectionMethod == "Unit By Unit"){
          // "Unit By Unit" reads computerArmy[currUnitPos] directly without incrementing first, so
          // it must start at 0. "Consider All" resets the cursor itself inside determineNextMove.
          currUnitPos = 0;
        }
        determineNextMove(currAI.selectionMethod);
    }

    //----------------------------------------------------
    private void fillComputerArmy(){

      // All per-turn collections are rebuilt here, so repeated passData calls do not stack old
      // entries.
      computerArmy = new List<LoadedCharacter>();
      targetPrefs = new Dictionary<int, List<UnitTag>>();
      skippedPassives = new List<LoadedCharacter>();
      dontAnnounceStatusEffect = new List<int>();

      Logger.Log("populating computerArmy in ComputerBrain_Battle; computerArmyNum = " + computerArmyNum.ToString());
      //all units
      for(int i = 0; i < units.Count; i++){
        for(int j = 0; j < units[i].Count; j++){
          // Membership uses the effective army, not the stored unitArmy field. Only category
          // "character" units whose effective army equals computerArmyNum are added.
          int unitArmy = units[i][j].getEffectiveArmy(); 
          //this army
          if(units[i][j].category == "character" && unitArmy == computerArmyNum){
            computerArmy.Add(units[i][j]);
            // TargetPreference tags are stored once per unit. Because Dictionary.Add throws on a
            // repeated key, uniqueIDs must be distinct across the board.
            if(units[i][j].hasTag("TargetPreference", "", "", true)){
              targetPrefs.Add(units[i][j].uniqueID, units[i][j].getTags("TargetPreference", "", "", false));
            }
          }
        }
      }
      //isolate randomized data if applicable
      
      if(currAI.selectionMethod != "Consider All"){
        // Every method except "Consider All" shuffles the army, so unit-by-unit play varies
        // between turns. For armies over eight, passData then reorders the shuffled list.
        computerArmy = Util.shuffleUnits(computerArmy);
      }

      Logger.Log("      computerArmy.Count = " + computerArmy.Count.ToString());
    }

    //----------------------------------------------------
    private void fillAllTargets(){

      // Target lists are rebuilt from scratch. Entries are then created for every unit on every
      // space, including the computer's own units, which come out as allies.
      baseTargetValues = new List<PotentialTarget>();
      sceneryTargetValues = new List<PotentialTarget>();
      alliedHealers = new List<int>();  

      Logger.Log("_________________________________________________________________________");
      Logger.Log("populating baseTargetValues in ComputerBrain_Battle for army " + computerArmyNum.ToString());
      //all targets
      for(int i = 0; i < units.Count; i++){
        for(int j = 0; j < units[i].Count; j++){
          // Spaces are scanned in index order, so target lists follow board order rather than army
          // order.
          createTargetValue(units[i][j]);
        }
      }
    }

    //----------------------------------------------------
    public void createTargetValue(LoadedCharacter targetData){

      // Builds one target record and files it in the right list. It computes a base value from
      // category, greed, healer or protected status, tags and pending damage. It also attaches the
      // per-attacker preferences that getValueFor applies later.
      PotentialTarget newTarget = new PotentialTarget();
      newTarget.uniqueID = targetData.uniqueID;
      newTarget.unitData = targetData;

      //AI prioritizes targets based on complex factors as we may want it to overlook Allies or target Terrain / Objects even if the players are Retaliating
      int armyNumToAssess = targetData.unitArmy;
      // When a unit has several TreatAsArmy tags, the last one decides the army used for every
      // alliance and ownership check below.
      if(targetData.hasTag("TreatAsArmy", "", "", true)){
          List<UnitTag> tags = targetData.getTags("TreatAsArmy", "", "", true);
          foreach(UnitTag tag in tags){
            armyNumToAssess = tag.intProperty;
        }
      }

      newTarget.coords = targetData.coords;

      // Armies numbered below 99 count as owned. A number of 99 or above falls to the
      // unowned-object branch, and a character with such an army gets no target entry at all.
      if(armyNumToAssess < 99 ){//if a character or scenery item owned by an army
        newTarget.isAnAlly = controllerScript.isAnAlly(armyNumToAssess, computerArmyNum);

        //skip further calculations if hidden
        if(targetData.hasStatus("Hidden", -1) && !newTarget.isAnAlly){
          Logger.Log("     unit " + targetData.uniqueID.ToString() + " the " + targetData.charClass + " is Hidden; disregard as a target!");
          newTarget.isHidden = true;
        }

        if(targetData.category != "character"){//if an object

          // Objects start near zero so they are almost never chosen unless a bridge multiplier,
          // greed or tags raise them.
          newTarget.value = 0.01f;
          newTarget.isCharacter = false;

          if(!newTarget.isAnAlly){
            if(targetData.category == "bridge"){;
              if(currAI.attackBridgesMultiplier > 1f){
                Logger.Log("   unit " + targetData.uniqueID.ToString() + " is an enemy bridge; applying attackBridgesMultiplier " + currAI.attackBridgesMultiplier.ToString() + "!");
              }
              // The multiplier applies only to enemy bridges. The log line appears only when it
              // actually raises the value.
              newTarget.value *= currAI.attackBridgesMultiplier;
            }

            if(targetData.inventory != null && targetData.inventory.Count > 0){
              // Greed makes loaded enemy objects worth breaking. For example, greedConstant 1 and
              // 3 items give 0.01 + 1 + 0.2 * 3 = 1.61.
              newTarget.value += currAI.greedConstant + (0.2f * (currAI.greedConstant * targetData.inventory.Count));
            }
          }
        }else{
          //same as object except no defense / heals / etc
          newTarget.value = 1f;
          newTarget.isCharacter = true;

          if(!newTarget.isAnAlly){
            if(targetData.inventory != null && targetData.inventory.Count > 0){
              // Characters get a much smaller greed term than objects. For example, greedConstant
              // 1 and 3 items add 0.02 * 3 = 0.06, giving 1.06.
              newTarget.value += 0.02f * (currAI.greedConstant * targetData.inventory.Count);
            }
          }

        }

        // Handicap levels 7 and up skip both the healer and the protected multiplier. They also
        // leave alliedHealers empty, which turns off the healer-seeking bonuses in retreat and
        // advance scoring.
        if(Util.aiHandicap < 7){
          if(targetData.isAHealer()){
            newTarget.value *= currAI.healerMultiplier;
            if(newTarget.isAnAlly){
              alliedHealers.Add(targetData.uniqueID);
            }
          }

          if(isProtected(targetData)){
            newTarget.value *= currAI.protectedMultiplier;
          }
        }
        
        // Each TargetValue tag multiplies the value in turn. For example, two tags of 2 and 0.5
        // leave it unchanged.
        if(targetData.hasTag("TargetValue", "", "", true)){
            List<UnitTag> tags = targetData.getTags("TargetValue", "", "", true);
            foreach(UnitTag tag in tags){
                newTarget.value *= tag.floatProperty;
            }
        }

        int targetPos = getVectorPosFromUniqueID(targetData.uniqueID);
        // The start and end position are the same here, so getSpaceDamage adds no fall damage,
        // only terrain damage.
        DamageInfo spaceDamage = getSpaceDamage(targetPos, targetData, targetPos);//if terrain does damage this player now, add to player threat

        int statusEffectDmg = getStatusEffectDamage(targetData);//if "damaging" statuses affecting this player now, add to player threat

        // If terrain plus burn or poison will finish the unit anyway, an enemy is not worth
        // attacking (value 0). An ally is worth twice as much to help when aiHandicap is below 4.
        // For example, health 10 with 4 terrain and 6 status damage meets the 10 threshold.
        if(statusEffectDmg > 0 || spaceDamage.amount > 0){
          if(spaceDamage.amount + statusEffectDmg >= targetData.getHealth()){
            if(!newTarget.isAnAlly){
              newTarget.value = 0;
            }else if(Util.aiHandicap < 4){
              newTarget.value *= 2f; 
            }
          }
        }

        Logger.Log("        unit " + targetData.uniqueID.ToString() + " the " + targetData.charClass + " base target value: " + newTarget.value.ToString());
        baseTargetValues.Add(newTarget);

      }else if(targetData.category != "character" ){//if a scenery object w/o an owning army
        // An unowned hidden object is marked hidden but added to no list, so no score can pick it.
        if(targetData.hasStatus("Hidden", -1)){
          newTarget.isHidden = true;
        }
        // Item sacks never become scenery targets. They are reached only through the sack bonuses.
        if(!targetData.hasStatus("Hidden", -1) && !targetData.isItemSack){
          newTarget.isAnAlly = false;
          newTarget.isCharacter = false;
          newTarget.value = 0.01f;
          sceneryTargetValues.Add(newTarget);

          // An unowned object with items also goes into baseTargetValues, where advance scoring
          // can target it, once greed raises its value with the same formula as owned objects.
          if(currAI.greedConstant > 0f && targetData.inventory != null && targetData.inventory.Count > 0){
            newTarget.value += currAI.greedConstant + (0.2f * (currAI.greedConstant * targetData.inventory.Count));
            Logger.Log("     unit " + targetData.uniqueID.ToString() + " is an army 99 object w/ " + targetData.inventory.Count.ToString() + " items in inventory; army " + computerArmyNum.ToString() + " has greedConstant of " + currAI.greedConstant.ToString() + "; target value raised to " + newTarget.value.ToString());
            baseTargetValues.Add(newTarget);
          }
        }
      }

      //base value of target might be changed for this specific army due to tags; in these cases add to list of prefs; with tags in place for checking later after changes to target data
      //(we perform the heavy lifting this way here to avoid a tremendous amount of CPU time evaluating dictionary at runtime)
      foreach(KeyValuePair<int, List<UnitTag>> entry in targetPrefs){
        for(int i = 0; i < entry.Value.Count; i++){
          bool applyPref = false;
          if(entry.Value[i].affectingSkillOrCharacter == targetData.getName()){
            applyPref = true;
          }else if(entry.Value[i].affectingSkillOrCharacter.Contains("ID[")){
            // For example, "ID[42]" becomes "42" and then 42, which is compared with the target's
            // scriptID.
            string convert = entry.Value[i].affectingSkillOrCharacter.Replace("ID[", "").Replace("]", "");
            int toInt = -1;
            int.TryParse(convert, out toInt);
            if(toInt > -1 && targetData.scriptID == toInt){
              applyPref = true;
            }
          }
          if(applyPref){
            newTarget.addPreferredValue(entry.Key, entry.Value[i].operations);
          }
        }
      }
    }

    //----------------------------------------------------
    private float getBaseTargetValue(int attackerID, int uniqueID, bool useSceneryTargetValues, bool canSeeHidden = false){
      // Finds a target by uniqueID in the chosen list and returns its value for this attacker. A
      // hidden target without canSeeHidden, or an ID that is not found, returns 0, which every
      // caller treats as not worth hitting.
      float baseTargetVal = 0f;

      if(!useSceneryTargetValues){
        for(int i = 0; i < baseTargetValues.Count; i++){
          if(baseTargetValues[i].uniqueID == uniqueID){
            if(!canSeeHidden && baseTargetValues[i].isHidden){
              break;
            }
            baseTargetVal = baseTargetValues[i].getValueFor(attackerID);
            break;
          }
        }
      }else{
        for(int i = 0; i < sceneryTargetValues.Count; i++){
          if(sceneryTargetValues[i].uniqueID == uniqueID){
            if(!canSeeHidden && sceneryTargetValues[i].isHidden){
              break;
            }
            baseTargetVal = sceneryTargetValues[i].getValueFor(attackerID);
            break;
          }
        }
      }
      return baseTargetVal;
    }

    //-----------------------------------------------
    private bool getTargetAlliance(int uniqueID){
      // Scans the whole list and keeps the last match. An unknown ID, including scenery that is
      // only in sceneryTargetValues, reads as not an ally.
      bool isAnAlly = false;
      foreach(PotentialTarget target in baseTargetValues){
        if(target.uniqueID == uniqueID){
          isAnAlly = target.isAnAlly;
        }
      }
      return isAnAlly;
    }
    
    //----------------------------------------------------
    private void orderComputerArmy(){
      // Builds the evaluation order in three passes: one unit tagged MoveFirst, then units within
      // move-plus-skill range of an enemy, then everyone else. Each pass walks computerArmy
      // backwards, and each unit is added once, guarded by isUnitInList.
      Logger.Log("reordering computerArmy very roughly by proximity to any enemies");
      List<LoadedCharacter> reorderedArmy = new List<LoadedCharacter>();

      //find first MoveFirst unit
      if(computerArmy.Count > 0){
        // Searching from the end picks the highest-index MoveFirst unit; the break keeps a second
        // tagged unit out of the front slot.
        for(int i = computerArmy.Count - 1; i >= 0; i--){
          if(computerArmy[i].hasTag("MoveFirst", "", "", false)){
            reorderedArmy.Add(computerArmy[i]);
            Logger.Log("   - adding unit " + computerArmy[i].uniqueID.ToString() + ", " + computerArmy[i].getName() + " with MoveFirst tag");
            break;
          }
        }
        //add units close to enemies 
        for(int i = computerArmy.Count - 1; i >= 0; i--){
          if(!Util.isUnitInList(reorderedArmy, computerArmy[i].uniqueID)){
            int moveAndAtkRange = computerArmy[i].getMoveAndSkillRange(true, true);
            int closestEnemyDist = 999;
            for(int j = 0; j < baseTargetValues.Count; j++){
              // The 0.9 cutoff skips plain objects at 0.01 and enemies zeroed by pending lethal
              // damage. Objects whose greed bonus lifts them above 0.9 still count as enemies for
              // this ordering.
              if(baseTargetValues[j].value > 0.9f && !baseTargetValues[j].isAnAlly){
                closestEnemyDist = Util.getDistBetweenCoords(computerArmy[i].coords[0], computerArmy[i].coords[1], baseTargetValues[j].coords[0], baseTargetValues[j].coords[1]);
                if(closestEnemyDist <= moveAndAtkRange){
                  reorderedArmy.Add(computerArmy[i]);
                  Logger.Log("   - adding unit " + computerArmy[i].uniqueID.ToString() + ", " + computerArmy[i].getName() + " at " + computerArmy[i].coords[0].ToString() + "," + computerArmy[i].coords[1].ToString() + ", with distToEnemy " + closestEnemyDist.ToString() + " w/in moveAndAtkRange " + moveAndAtkRange.ToString());
                  break;
                }
              }
            }
          }
        }
        //add units w/ no chance to get close to enemies
        if(computerArmy.Count > 0){
          // Leftover units keep their reversed list order at the end, so each unit appears exactly
          // once in the rebuilt army.
          for(int i = computerArmy.Count - 1; i >= 0; i--){
            if(!Util.isUnitInList(reorderedArmy, computerArmy[i].uniqueID)){
              Logger.Log("   - adding unit " + computerArmy[i].uniqueID.ToString() + ", " + computerArmy[i].getName() + " at " + computerArmy[i].coords[0].ToString() + "," + computerArmy[i].coords[1].ToString() + ", with no enemy characters in moveAndAtkRange");
              reorderedArmy.Add(computerArmy[i]);
            }
          }
        }
      }
      computerArmy = reorderedArmy;
    }

    //----------------------------------------------------
    private void determineNextMove(string byMethod){
      //reset
      finishedProcessingMoves = false;
      waitingToDetermineNextMove = false;
      allViableMoves = new List<PotentialMove>();

      // When inactive or paused, nothing is scored and the waiting flag is raised, so a later
      // initiateAITurn knows it must restart evaluation.
      if(active && !paused){
        Logger.Log("[===------- running determineNextMove() in ComputerBrain_Battle; method = " + byMethod + " -------===]");

        //quick hard reset of array mover for if player is attacking the ai during its turn by triggering retaliation
        waitingToReactivateOrUnpause = false;

        // Called before every fresh evaluation so battlefieldScript does not keep an execute
        // request meant for the list just cleared.
        battlefieldScript.endExecuteBestMoveAfterDelay();

        //go unit by unit through all moves
        if(byMethod == "Consider All"){

          // evaluateMovesForNextUnit increments before use, so -1 makes the chain start at unit 0.
          // It also means every "Consider All" round rescores the whole army.
          currUnitPos = -1;
          StartCoroutine(evaluateMovesForNextUnit());

        }else{//"Unit By Unit" method

          Logger.Log("currUnitPos = " + currUnitPos.ToString() + " / " + (computerArmy.Count - 1).ToString());
          // In unit-by-unit mode only the current unit is scored. If it yields moves, processMoves
          // takes over. If not, findViableMoves advances the cursor itself and schedules another
          // determineNextMove. A cursor of -1 does nothing here.
          if(currUnitPos < computerArmy.Count){
            if(currUnitPos > -1){

              StopCoroutine(waitToDetermineNextMove(0.001f));
              Logger.Log("getting moves *just* for unit " + computerArmy[currUnitPos].uniqueID.ToString() + ", " + computerArmy[currUnitPos].getName() + ", w/o considering other units");
              findViableMoves(computerArmy[currUnitPos]);

              //now convert the results of that one unit roster search to absolute order of moves, else wait
              if(allViableMoves.Count > 0){
                processMoves();
                return;
              }
            }

          }else{
            //end turn if no more units to move
            Logger.Log("no units left to move--ending CPU turn!");
            // A cursor past the end of the army means every unit has been handled, so the turn is
            // handed back to the controller.
            endAITurn();
            return;
          }

        }

      }else{
        waitingToReactivateOrUnpause = true;
      }

    }

    //----------------------------------------------------
    public void endAITurn(){
      Logger.Log("running endAITurn() in ComputerBrain_Battle!");
      // Clearing active makes evaluateMovesForNextUnit, determineNextMove and executeBestMove all
      // stop acting before the controller begins the next turn.
      active = false;
      StopCoroutine(waitToDetermineNextMove(2f));
      battlefieldScript.endExecuteBestMoveAfterDelay();

      //change cursor icon
      controllerScript.changeCursor("Default");

      //call back to controller
      controllerScript.newTurn();
    }

    //----------------------------------------------------
    IEnumerator waitToDetermineNextMove(float waitFor){
      Logger.Log("~~~ running waitToDetermineNextMove() in ComputerBrain_Battle! waitFor = " + waitFor.ToString());
      // The flag is raised before the wait, so any executeBestMove call during the delay is
      // ignored. determineNextMove clears it when the wait ends.
      waitingToDetermineNextMove = true;

      yield return new WaitForSeconds(waitFor);
      determineNextMove(currAI.selectionMethod);
    }

    //----------------------------------------------------
    public void findExPassiveUnitMoves(LoadedCharacter unitData){
      Logger.Log("running findExPassiveUnitMoves() in ComputerBrain_Battle! for unit " + unitData.uniqueID.ToString() + ", " + unitData.getName());

      //this Passive got a status indicating it should Actve and had a move on its last turn
      for(int i = skippedPassives.Count - 1; i >= 0; i--){
        if(skippedPassives[i].uniqueID == unitData.uniqueID){
          Logger.Log("   found unit " + skippedPassives[i].uniqueID.ToString() + " in skippedPassives; re-adding to computerArmy for move consideration");
          skippedPassives.RemoveAt(i);
          computerArmy.Add(unitData);
          break;
        }
      }
    }

    //----------------------------------------------------
    public void newTurnForUnit(LoadedCharacter unitData){
      Logger.Log("running newTurnForUnit() in ComputerBrain_Battle! for unit " + unitData.uniqueID.ToString() + ", " + unitData.getName());

      // Appends with no duplicate check, so a unit already in computerArmy would be scored twice.
      computerArmy.Add(unitData);
    }

    //----------------------------------------------------
    IEnumerator evaluateMovesForNextUnit(){
      // One link of the "Consider All" chain. It waits briefly, advances the cursor and scores one
      // unit, and findViableMoves starts the next link. Once the cursor passes the end, the
      // combined list is processed, or the controller is told there are no moves. For example,
      // three units take four links.
      if(active){//just in case 1/100 OCD, but very critical to have active check here
        yield return new WaitForSeconds(0.035f);
        currUnitPos++;
        if(currUnitPos < computerArmy.Count){
          if(currUnitPos > -1){
            Logger.Log("-----------------------------------------------------------------");
            Logger.Log("running evaluateMovesForNextUnit() for computerArmy unit " + currUnitPos.ToString() + " / " + (computerArmy.Count - 1).ToString());
            findViableMoves(computerArmy[currUnitPos]);
          }

        }else if(allViableMoves.Count > 0){
          Logger.Log("done evaluating moves for CPU units; now sorting allViableMoves by moveValue");
          processMoves();
          stopEvaluatingMoves();

        }else{
          Logger.Log("no viable moves--ending CPU turn!");
          active = false;
          controllerScript.changeCursor("Default");
          controllerScript.noViableAIMoves();
          stopEvaluatingMoves();
        }
      }
    }

    //----------------------------------------------------
    private void stopEvaluatingMoves(){
      StopCoroutine(evaluateMovesForNextUnit());
    }

    //----------------------------------------------------
    private void findViableMoves(LoadedCharacter unitData){
        // Scores every option for one unit and appends them to allViableMoves. Skipped units are
        // stunned or frozen units, which are dropped from the army. Swimmers only look for land.
        // Units with steps but nothing usable retreat. Everyone else scores attacks from reachable
        // spaces, falls back to long-range advances when those are weak, and may attach an item.
        // The method ends by driving the next step of the active selection method.
        Logger.Log("  finding viable moves for unit " + unitData.uniqueID.ToString() + ", " + unitData.getName() + " the " + unitData.charClass + ", currently at " + unitData.coords[0].ToString() + " , " + unitData.coords[1].ToString());

        //make sure unit hasn't ended turn
        if(!unitData.turnEnded){

          // A hold is applied before any scoring, so the step count read below already reflects
          // it.
          if(battlefieldScript.isOnHold(unitData.getEffectiveArmy(), unitData.coords)){
            battlefieldScript.applyHold(unitData);
          }

          bool noMove = unitData.hasTag("Immobile", "", "", true);
          Logger.Log("   unit " + unitData.uniqueID.ToString() + ", " + unitData.getName() + " is tagged Immobile? " + noMove.ToString());
          bool passive = unitData.hasTag("Passive", "", "", true);
          Logger.Log("   unit " + unitData.uniqueID.ToString() + ", " + unitData.getName() + " is tagged Passive? " + passive.ToString());
          // Twice the longer board side. It is the range for retreat, long-range and path-building
          // searches.
          int longestPossibleMoveSeq = largerDimension * 2;

          //check for stun 
          if(unitData.hasStatus("Stunned", 0)){
            battlefieldScript.announceStatus(unitData.uniqueID, "Stunned");
            for(int i = computerArmy.Count - 1; i >= 0; i--){
              if(unitData.uniqueID == computerArmy[i].uniqueID){
                computerArmy.RemoveAt(i);
                currUnitPos--;
                break;
              }
            }
            Logger.Log("   stunned--no viable moves for unit " + unitData.uniqueID.ToString() + " this turn!");

            //check for freeze
          }else if(unitData.hasStatus("Frozen", 0)){
            battlefieldScript.announceStatus(unitData.uniqueID, "Frozen");
            for(int i = computerArmy.Count - 1; i >= 0; i--){
              if(unitData.uniqueID == computerArmy[i].uniqueID){
                computerArmy.RemoveAt(i);
                currUnitPos--;
                break;
              }
            }
            Logger.Log("   frozen--no viable moves for unit " + unitData.uniqueID.ToString() + " this turn!");

          }else if(unitData.moveType == "Swimming"){
            findSwimToSpot(unitData);

          }else{

            //check for retreat
            bool retreating = false;
            // An Immobile tag zeroes steps, which also turns off retreat and long-range movement
            // for the unit.
            int unitSteps = unitData.getSteps();
            if(noMove){
              unitSteps = 0;
            }
            // Retreat is chosen only when the unit can still move but has no skills, has used
            // every skill, or cannot afford any skill.
            if(unitSteps > 0){
              if(unitData.getSkills(false, false).Count == 0){
                retreating = true;
                Logger.Log("  " + unitData.getName() + " possesses no skills, has " + unitSteps.ToString() + " steps remaining; retreat for this turn!");
              }else if(unitData.skillsUsed.Count > 0 && unitData.skillsUsed.Count == unitData.getSkills(false, false).Count){
                retreating = true;
                Logger.Log("  " + unitData.getName() + " has used all possible skills, has " + unitSteps.ToString() + " steps remaining; retreat for this turn!");
              }else if(!unitData.hasEnoughEnergyToUseAnySkills()){
                retreating = true;
                Logger.Log("  " + unitData.getName() + " does not have enough energy to use any of their skills, has " + unitSteps.ToString() + " steps remaining; retreat for this turn!");
              }
            }

            //retreat only if we have that option
            if(retreating){
              // Retreat destinations start at 1 step, so staying in place is never offered as a
              // retreat.
              List<List<int>> retreatDestinations = findAllMovementDestinations(unitData, 1, longestPossibleMoveSeq, false, false);

              float lowHealthBonus = 0f;
              // The bonus applies once damage exceeds lowHealthProportion of max Health, and it is
              // capped at 3. For example, lowHealthConstant 6 with getHealth 4 gives 1.5; with
              // getHealth 1 it gives 6, capped to 3.
              if(unitData.stats["Damage"] > currAI.lowHealthProportion * unitData.stats["Health"]){
                lowHealthBonus = currAI.lowHealthConstant / unitData.getHealth();
                if(lowHealthBonus > 3f){
                  lowHealthBonus = 3f;
                }
              }
              Logger.Log("    checking " + retreatDestinations.Count.ToString() + " retreatDestinations...");
              foreach(List<int> dest in retreatDestinations){
                getRetreatValue(unitData, dest, lowHealthBonus);
              }

            }else{

              //check for clarified
              bool isClarified = unitData.hasStatus("Clarity", -1);

              //look for already-viable moves first
              float maxShortRangeValue = 0f;

              //find units we should ignore
              List<int> ignoredArmies = unitData.getIgnoredArmies();
                Logger.Log("    unit " + unitData.uniqueID.ToString() + ", " + unitData.getName() + " is ignoring army(ies) " + Util.concatenateIntList(ignoredArmies, ","));

              //short-range
              List<List<int>> moveDestinations = findAllMovementDestinations(unitData, 0, unitSteps, false, false);

              // A unit that is done attacking scores no attacks and keeps a maximum of 0. The
              // clone stands in for the unit at each trial destination, so area skills that cover
              // that space count the unit itself as a target.
              if(!unitData.isDoneAttacking()){
                int numberOfPossibleDestinations = moveDestinations.Count;
                LoadedCharacter selfTargetCopy = Util.cloneUnit(unitData);
                foreach(List<int> dest in moveDestinations){
                  float destShortRangeValue = getDestinationValue(unitData, selfTargetCopy, dest, numberOfPossibleDestinations, ignoredArmies, false, isClarified);
                  if(destShortRangeValue > maxShortRangeValue){
                    maxShortRangeValue = destShortRangeValue;
                  }
                }
                Logger.Log(unitData.getName() + " maxShortRangeValue = " + maxShortRangeValue.ToString() + "; currAI.longRangeGate = " + currAI.longRangeGate.ToString());
              }

              //if no short-range move exceeds some threshold, look for long-range moves; long-range moves don't generate skills, just advance to closest target
              if(maxShortRangeValue < currAI.longRangeGate){
                if(!passive && unitSteps > 0){
                  //long-range
                  List<List<int>> longRange = findAllMovementDestinations(unitData, unitSteps, longestPossibleMoveSeq, false, true); //need all moves, though, because there's no prepackaged attack with this move 

                  float lowHealthBonus = 0f;
                  if(unitData.stats["Damage"] > currAI.lowHealthProportion * unitData.stats["Health"]){
                    lowHealthBonus = currAI.lowHealthConstant / unitData.getHealth();
                    if(lowHealthBonus > 3f){
                      lowHealthBonus = 3f;
                    }
                  }
                  Logger.Log("no short-range move exceeds currAI.longRangeGate; scoring " + longRange.Count.ToString() + " long-range moves for " + unitData.getName());

                  bool isHealer = unitData.isAHealer();
                  bool hasDamagingAttacks = hasAttacks(unitData);
                  int maxSkillRange = unitData.getMaxSkillRange(false);

                  float maxLongRangeValue = 0f;
                  int j = 1;
                  //all moves
                  foreach(List<int> dest in longRange){
                    float longRangeVal = getAdvancingValue(unitData, dest, ignoredArmies, lowHealthBonus, isHealer, hasDamagingAttacks, maxSkillRange, baseTargetValues);
                    if(longRangeVal > maxLongRangeValue){
                      maxLongRangeValue = longRangeVal;
                    }
                    j++;
                  }

                  //back up assignment of long range moves
                  if(Util.allowPathClearingBehavior && maxLongRangeValue <= 0f){
                    Logger.Log("no long-range move exceeds 0; maxLongRangeValue = " + maxLongRangeValue.ToString() + ". checking if " + unitData.getName() + " can open up a path!");

                    List<List<int>> moveDests = findAllMovementDestinations(unitData, 0, longestPossibleMoveSeq, true, false); //need all moves, though, because there's no prepackaged attack with this move 
                    List<List<int>> spacesWithEnemies = getCoordsWithEnemies(unitData, 2, longestPossibleMoveSeq, getArmyInfo(unitData.unitArmy));

                    maxShortRangeValue = 0f;
                    foreach(List<int> targetSpace in spacesWithEnemies){
                      int targetSpacePos = getVectorPosFromCoords(targetSpace[0], targetSpace[1]);
                      LoadedCharacter pathTarget = getCharacterOnSpace(targetSpacePos);
                      if(pathTarget != null){
                        float pathTargetValue = getBaseTargetValue(unitData.uniqueID, pathTarget.uniqueID, false, isClarified);
                        for(int p = 0; p < moveDests.Count; p++){
                          if(Util.getDistBetweenCoords(moveDests[p][0], moveDests[p][1], targetSpace[0], targetSpace[1]) == 1){
                            getSceneryClearingValue(unitData, moveDests[p], pathTargetValue, moveDestinations, hasDamagingAttacks, isClarified);
                          }
                        }
                      }
                    }
                  }

                }else{
                  Logger.Log("no short-range move exceeds currAI.longRangeGate, but " + unitData.getName() + " is Passive or unable to move");
                }
              }

              //item use candidates added if any exist and rating exceeds any block or skill candidate
              evaluateItemsForUse(unitData);
            }
          }

          // "Consider All" always continues the chain. In unit-by-unit mode, an empty result
          // advances the cursor, parks Passive units and schedules the next unit. A non-empty
          // result returns to determineNextMove, which calls processMoves.
          if(currAI.selectionMethod == "Consider All"){
            StartCoroutine(evaluateMovesForNextUnit());

          }else if(allViableMoves.Count == 0){

            if(passive){
              skippedPassives.Add(unitData);
            }

            Logger.Log("   preparing to skip to next unit!");
            currUnitPos++;
            StartCoroutine(waitToDetermineNextMove(0.001f));
          }
        }else{
          Logger.Log("   but this unit has already ended its turn; preparing to skip this unit!");
          // In "Consider All" mode the finished unit is removed outright. The scheduled
          // determineNextMove then restarts scoring for the whole army from index 0 with a cleared
          // list.
          if(currUnitPos < computerArmy.Count){
            if(currAI.selectionMethod == "Consider All"){
              computerArmy.RemoveAt(currUnitPos);
            }else{
              currUnitPos++;
              Logger.Log("     advancing currUnitPos to " + currUnitPos.ToString() + "/" + (computerArmy.Count - 1).ToString());
            }
            StartCoroutine(waitToDetermineNextMove(0.001f));

          }else if(allViableMoves.Count > 0){
            Logger.Log("done evaluating moves for CPU units; now sorting allViableMoves by moveValue");
            processMoves();
            stopEvaluatingMoves();

          }else{
            Logger.Log("no viable moves--ending CPU turn!");
            active = false;
            controllerScript.changeCursor("Default");
            controllerScript.noViableAIMoves();
            stopEvaluatingMoves();
          }
        }
    }
    


    //----------------------------------------------------
    private void findSwimToSpot(LoadedCharacter unitData){
      // Finds the nearest land space a swimmer can reach within 20 moves and queues a single
      // "Swim" step toward it. That step is fired as a skill at the first path square.
      List<int> dest = new List<int>();

      List<int> baseCoords = Util.cloneIntList(unitData.coords);
      List<SpaceRow> allDests = MoveMap.findMoveableSpots(bFieldWidth, bFieldHeight, 20, unitData.moveType, unitData.coords[0], unitData.coords[1], unitData.category, unitData.unitArmy, units, terrain, false, getArmyInfo(unitData.unitArmy), false);
      List<List<int>> swimSpots = new List<List<int>>();

      //make a list of all spaces this unit can reach, isolating all swim-specific spaces
      for(int i = 0; i < allDests.Count; i++){
        for(int j = 0; j < allDests[i].col.Count; j++){
          int moveVal = allDests[i].col[j].spaceVal;
          if(moveVal >= 0){
            int spacePos = battlefieldScript.getVectorPosFromCoords(i, j);
            // Keeps only reachable spaces that are open land at the unit's elevation (coords[2]).
            // Each entry stores y, x and its move value.
            if(battlefieldScript.isOpenLandSpace(spacePos, unitData.coords[2])){
              swimSpots.Add(new List<int>(){i, j, moveVal});
            }
          }
        }
      }

      int shortestDist = 999;//arbitrary to local loop
      int shortestDistIndex = -1;
      // Straight-line distance from the start decides, and the first of several equally near
      // spaces wins.
      for(int i = 0; i < swimSpots.Count; i++){
        int thisDist = Util.getDistBetweenCoords(swimSpots[i][0], swimSpots[i][1], baseCoords[0], baseCoords[1]);
        if(thisDist < shortestDist){
          shortestDistIndex = i;
          shortestDist = thisDist;
        }
      }

      if(shortestDistIndex > -1){        
        dest = Util.cloneIntList(swimSpots[shortestDistIndex]);
        // With swimSteps 1 the path is cut to its first step, so targetingCoords holds one
        // adjacent square plus the step and path-length values.
        List<int> finalDest = convertLongRangeDestToShortTermDest(unitData, dest, 1, false);

        PotentialMove longRangeMove = new PotentialMove();
        longRangeMove.moveToCoords = null;
        longRangeMove.unitID = unitData.uniqueID;
        longRangeMove.unitName = unitData.getName();
        longRangeMove.skillName = "Swim";
        longRangeMove.targetingCoords = Util.cloneIntList(finalDest);
        // Nearer land scores higher: 20 / distance, so distance 4 gives 5. removeFromListAfter
        // ends the unit's involvement once the swim is done.
        longRangeMove.moveValue = 20f * (1f / shortestDist);
        longRangeMove.removeFromListAfter = true;

        allViableMoves.Add(longRangeMove);
      }
    }

    //----------------------------------------------------
    private void evaluateItemsForUse(LoadedCharacter unitData){
      // Scores each usable consumable once per unit per turn. The score starts at itemUseGate, so
      // an item must beat that floor to be chosen.
      if(!unitData.usedItem){
        float maxItemScore = currAI.itemUseGate;
        int currItemByID = -1;

        foreach(Item item in unitData.inventory){
          if(item.useableWith == "Consumable" && meetsReqs(unitData, item)){
            float valueOfUsage = 0f;
            if((item.grantedSkills != null) && (item.grantedSkills.Length > 0)){
              List<string> skills =  Util.splitString(item.grantedSkills, '/');
              for(int i = 0; i < skills.Count; i++){
                if(skills[i].Length > 0 && !unitData.hasSkill(skills[i], true)){
                  // Each granted skill the unit lacks adds a flat 5.
                  valueOfUsage += 5f;
                  Logger.Log("   unit " + unitData.uniqueID.ToString() + "'s item " + item.itemName + " has " + skills.Count + " grantedSkills = " + item.grantedSkills + "; grants skill " + skills[i] + "; valueOfUsage now = " + valueOfUsage.ToString());
                }
              }
            }
            if((item.grantedStatus != null) && (item.grantedStatus.Length > 0)){
              List<string> statusEffects =  Util.splitString(item.grantedStatus, '/');
              foreach(string s in statusEffects){
                valueOfUsage += Util.getStatusEffectValue(s, unitData);
              }
            }
            if((item.removedStatus != null) && (item.removedStatus.Length > 0)){
              List<string> statusEffects =  Util.splitString(item.removedStatus, '/');
              foreach(string s in statusEffects){
                if(unitData.hasStatus(s, -1)){
                  // Removing a status counts the negative of that status's value, but only for
                  // statuses the unit currently has. Clearing a harmful, negatively valued status
                  // therefore scores positively.
                  valueOfUsage += -1f * Util.getStatusEffectValue(s, unitData);
                }
              }
            }
            if(item.statModifiers.Count > 0){
              foreach(KeyValuePair<string, int> entry in item.statModifiers){
                string statModifierType = entry.Key;
                int affectsBy = entry.Value;
                Logger.Log("   unit " + unitData.uniqueID.ToString() + "'s item " + item.itemName + " affects " + statModifierType + "; valueOfUsage = " + valueOfUsage.ToString());
                // For a Damage modifier, a negative amount heals. For example, Health 20, Damage 8
                // and an item of -5 give 3 damage, a changed proportion of 17 / 20 = 0.85, and
                // healingConstant times the gain over the current proportion.
                if(statModifierType == "Damage"){
                  int changedHealth = unitData.stats[statModifierType] + affectsBy;
                  if(changedHealth < 0){
                    changedHealth = 0;
                  }
                  float initialHealthProportion = unitData.getHealthProportion();
                  float changedHealthProportion = (unitData.stats["Health"] - changedHealth) / (float)unitData.stats["Health"];
                  if(changedHealthProportion > 1f){
                    changedHealthProportion = 1f;
                  }
                  valueOfUsage += currAI.healingConstant * (changedHealthProportion - initialHealthProportion);
                  Logger.Log("   initialHealthProportion = " + initialHealthProportion.ToString() + ", changedHealthProportion = " + changedHealthProportion.ToString() + "; valueOfUsage = " + valueOfUsage.ToString());

                  // A badly hurt unit adds the same capped low-health bonus used in retreat
                  // scoring, on top of the healing gain.
                  if(unitData.stats["Damage"] > currAI.lowHealthProportion * unitData.stats["Health"]){
                    float lowHealthBonus = currAI.lowHealthConstant / unitData.getHealth();
                    Logger.Log("   unit " + unitData.uniqueID.ToString() + " has " + unitData.stats["Damage"].ToString() + " damage; more than " + currAI.lowHealthConstant.ToString() + " out of " + unitData.stats["Health"].ToString() + " max health. lowHealthBonus = " + lowHealthBonus.ToString());
                    if(lowHealthBonus > 3f){
                      lowHealthBonus = 3f;
                    }
                    valueOfUsage += lowHealthBonus;
                  }
                  
                }else if(statModifierType == "Drain"){
                  // Drain works like Damage for energy: lowering Drain raises the energy
                  // proportion, and the gain is weighted by energyConstant.
                  int changedEnergy = unitData.stats[statModifierType] + affectsBy;
                  if(changedEnergy < 0){
                    changedEnergy = 0;
                  }

                  float initialEnergyProportion = unitData.getEnergy() / (float)unitData.stats["Energy"];
                  float changedEnergyProportion = (unitData.stats["Energy"] - changedEnergy) / (float)unitData.stats["Energy"];
                  if(changedEnergyProportion > 1f){
                    changedEnergyProportion = 1f;
                  }
                  valueOfUsage += currAI.energyConstant * (changedEnergyProportion - initialEnergyProportion);
                }  else if(statModifierType == "Strength"){

                  // Strength and Psy boosts are worth 2.2 per point, and only if at least one of
                  // the unit's skills scales with that stat.
                  bool hasAttacks = false;
                  foreach(string skill in unitData.getSkills(false, false)){
                    if(Util.getSkillData(skill).strengthDmgFactor > 0f){
                      hasAttacks = true;
                      break;
                    }
                  }

                  if(hasAttacks){
                    valueOfUsage += affectsBy * 2.2f;
                  }

                }else if(statModifierType == "Psy"){
                  bool hasAttacks = false;
                  foreach(string skill in unitData.getSkills(false, false)){
                    if(Util.getSkillData(skill).psyDmgFactor > 0f){
                      hasAttacks = true;
                      break;
                    }
                  }
                  if(hasAttacks){
                    valueOfUsage += affectsBy * 2.2f;
                  }
                }else if(statModifierType == "Dodge"){
                    // Dodge counts 2 per point, Accuracy and any stat containing "Res." count 0.1,
                    // and every other stat counts at face value.
                    valueOfUsage += affectsBy * 2f;

                }else if(statModifierType == "Accuracy"){
                    valueOfUsage += affectsBy * 0.1f;
                }else if(statModifierType.Contains("Res.")){
                    valueOfUsage += affectsBy * 0.1f;
                }else{
                  valueOfUsage += affectsBy;
                }
              }
            }

            if(valueOfUsage > maxItemScore){
              maxItemScore = valueOfUsage;
              currItemByID = item.itemID;
            }
          }
        }

        //add move candidate if AI considers using an item to be a valuable use of an action
        if(currItemByID > -1){
          Logger.Log("   for unit " + unitData.uniqueID.ToString() + ", max scoring item is " + unitData.getItemByID(currItemByID).itemName + " with maxItemScore of " + maxItemScore.ToString());
            for(int i = 0; i < allViableMoves.Count; i++){
              if(allViableMoves[i].unitID == unitData.uniqueID){
                allViableMoves[i].itemID = currItemByID;
              }
            }
        }
      }
    }

    //----------------------------------------------------
    private bool meetsReqs(LoadedCharacter unitData, Item item){
      // Only a non-empty mastery requirement is checked; items with no requirement always pass.
      bool meets = true;

      if(item.masteriesReq != null && item.masteriesReq.Length > 0){
        if(!unitData.hasMastery(item.masteriesReq)){
          meets = false;
        }
      }

      return meets;
    }

    //----------------------------------------------------
    private float getSceneryClearingValue(LoadedCharacter unitData, List<int> destinationCoords, float targetValueAtLRDest, List<List<int>> moveDestinations, bool hasDamagingAttacks, bool isClarified){
      // For units with damaging attacks, this finds object barriers on paths to a long-range
      // destination. Each barrier is valued as the target's value times the barrier's scenery
      // value. The resulting attack moves are added to allViableMoves by
      // determineAttackOnParticularTarget.
      float pathValue = 0f;

      //look at barriers to LR target
      if(hasDamagingAttacks){
        List<List<int>> blockingSpaces = getBarriersToLongRangeDest(unitData, destinationCoords);
        if(blockingSpaces != null && blockingSpaces.Count > 0){
          for(int i = 0; i < blockingSpaces.Count; i++){
            int blockSpacePos = getVectorPosFromCoords(blockingSpaces[i][0], blockingSpaces[i][1]);
            LoadedCharacter blockingCharacter = getObjectOnSpace(blockSpacePos);
            float assessedBarrierValue = targetValueAtLRDest * getBaseTargetValue(unitData.uniqueID, blockingCharacter.uniqueID, true, isClarified);//true for scenery value
            //find clearance score at that barrier
            determineAttackOnParticularTarget(unitData, blockingCharacter, assessedBarrierValue, targetValueAtLRDest, moveDestinations, minEffectiveDmgProportion : 0.2f);
          }
        }
      }
      return pathValue;
    }

    //----------------------------------------------------
    private void determineAttackOnParticularTarget(LoadedCharacter unitData, LoadedCharacter targetData, float baseValue, float longRangeDestValue, List<List<int>> moveDestinations, float minEffectiveDmgProportion = 0f){
      // Adds a move that attacks one given target, used for path clearing. Each distinct
      // affordable, unused skill that passes its dependency check and reaches the target is
      // scored. Skills with element Move, Create or Shield are skipped. The best skill is then
      // placed at the first destination whose rotated reticle covers the target.
      if(targetData != null){

        List<string> skills = unitData.getSkills(false, false);
        bool foundAtLeastOneValidSkill = false;

        Attack bestSkill = new Attack(null);
        List<string> evaluatedSkills = new List<string>();
        Dictionary<Attack, float> validSkillsRemaining = new Dictionary<Attack, float>();

        if(skills != null && skills.Count > 0){
          int destSpacePos = getVectorPosFromCoords(targetData.coords[0], targetData.coords[1]);
          for(int i = 0; i < skills.Count; i++){
            if(!Util.isStringInList(evaluatedSkills, skills[i])){
              Attack s = Util.getSkillData(skills[i]);
              if(s.element != "Move" && s.element != "Create" && s.element != "Shield"){
                int atkCost = Util.getSkillCost(s.skillName, unitData);
                int unitEnergy = unitData.getEnergy();

                if(unitEnergy >= atkCost && !unitData.usedSkill(s.skillName)){
                  if(unitData.meetsDependencyReq(s.skillName)){
                    intRng atkRange = new intRng(0, 0);
                    // The allowed distance widens by the unit's steps in both directions. For
                    // example, range 1–3 with 4 steps accepts distances -3 to 7.
                    atkRange.Set(s.minRange - unitData.getSteps(), s.maxRange + unitData.getSteps());
                    int distToUnitToCheck = Util.getDistBetweenCoords(unitData.coords[0], unitData.coords[1], targetData.coords[0], targetData.coords[1]);
                      if(atkRange.Contains(distToUnitToCheck)){
                        int baseDmg = Util.getBaseDmg(s.skillName, unitData, new List<SpaceStatMod>());

                        int finalDmg = Util.calculateDamage(baseDmg, 0, 0, s, unitData, targetData, terrain[destSpacePos].statModifiers);


                        float targetValForSkill = 1f;//mathuate damage, then status effectsmod if dmg < unitHealth
                        float effectiveDmgProportion = 0f;

                        foundAtLeastOneValidSkill = true;

                        if(atkCost > 0f && unitEnergy > 0f){
                          // Despite its name, this is the share of current energy the skill costs,
                          // and it is subtracted from the skill's worth.
                          effectiveDmgProportion = (float)atkCost / (float)unitEnergy;
                        }

                        // A lethal hit scores 3. Otherwise the score is 1 plus the square of the
                        // damage share, or 0 below minEffectiveDmgProportion. For example, 5 of 10
                        // health gives 1.25; with cost 2 from 8 energy, the final value is base *
                        // (1.25 - 0.25).
                        if(finalDmg >= targetData.getHealth()){
                          targetValForSkill = 3f;
                        }else{
                          float dmgProportion = (float)finalDmg / (float)targetData.getHealth();
                          if(dmgProportion > minEffectiveDmgProportion){
                            targetValForSkill += dmgProportion * dmgProportion;
                          }else{
                            targetValForSkill = 0f;
                          }
                        }

                          float finalTargetValForSkill = baseValue * (targetValForSkill - effectiveDmgProportion);
                          validSkillsRemaining.Add(s, finalTargetValForSkill);
                          evaluatedSkills.Add(s.skillName);
                      }
                  }
                }
              }
            }
          }

          //move on to the next point in the path if nothing valid and needing valueless attack clearance
          if(foundAtLeastOneValidSkill){
            bool foundFinalValidMove = false;
            int cycles = 0;

            // Repeatedly takes the highest-valued remaining skill and removes it. It then searches
            // every destination for an attack tile whose reticle covers the target. cycles counts
            // attack-grid rows scanned, capping the search at 20 rows.
            while(!foundFinalValidMove && cycles < 20){

              float maxTargetValueForSkill = 0f;
              foreach(KeyValuePair<Attack, float> entry in validSkillsRemaining){
                Attack thisAttack = entry.Key;
                float thisTargetValue = entry.Value;
                if(thisTargetValue > maxTargetValueForSkill){
                  bestSkill = thisAttack;
                  maxTargetValueForSkill = thisTargetValue;
                }
              }
              validSkillsRemaining.Remove(bestSkill);



              //now loop through all move destinations to find a good one for this skill / unit combo
              List<List<string>> reticlePatternVariants = Util.unpackReticlePattern(bestSkill.reticlePattern);//patterns may vary by directional rotation!

              for(int i = 0; i < moveDestinations.Count; i++){//move destinations
                List<int> moveDest = moveDestinations[i];
                List<SpaceAtkRow> atkableSpots = AttackMap.findAttackableSpots(controllerScript, bFieldWidth, bFieldHeight, bestSkill.minRange, bestSkill.maxRange, moveDest[0], moveDest[1], unitData.moveType, bestSkill, unitData.unitArmy, units, terrain);

                for(int j = 0; j < atkableSpots.Count; j++){
                  for(int k = 0; k < atkableSpots[j].col.Count; k++){
                    if(atkableSpots[j].col[k].spaceVal > -1){
                      List<List<string>> positionedReticlePatternVariants = Util.rotatePattern(reticlePatternVariants, Util.getFacingDirectionFromCoords(moveDest[0], moveDest[1], j, k, false));
                      // The reticle is rotated to face from the destination toward the attack
                      // tile, and the move is valid only if the target's space falls inside it.
                      if(Util.isIntInList(getReticlePositions(j, k, positionedReticlePatternVariants.Count, positionedReticlePatternVariants), destSpacePos)){
                        float dangerModifier = 0f;
                        if(Util.aiHandicap < 2){
                          // Danger at the attack space is weighed lightly (one tenth) and only at
                          // aiHandicap below 2.
                          dangerModifier = evaluateSpaceForSafety(unitData, moveDest) * 0.1f; //no move type for flyers!
                        }
                        maxTargetValueForSkill -= dangerModifier;

                        PotentialMove potentialMove = new PotentialMove();

                        if(unitData.coords[0] != moveDest[0] || unitData.coords[1] != moveDest[1]){
                          potentialMove.moveToCoords = moveDest;
                        }
                        potentialMove.unitID = unitData.uniqueID;
                        potentialMove.unitName = unitData.getName();
                        potentialMove.skillName = bestSkill.skillName;
                        potentialMove.targetingUnits.Add(targetData.uniqueID);
                        potentialMove.targetingCoords = new List<int>(){targetData.coords[0], targetData.coords[1]};
                        potentialMove.moveValue = maxTargetValueForSkill;
                        if(bestSkill.afterAttack == "End Turn"){
                          potentialMove.removeFromListAfter = true;
                        }
                        // The stored value is scaled by the long-range destination value, tying
                        // the clearing attack's worth to the goal it opens.
                        potentialMove.moveValue = longRangeDestValue * maxTargetValueForSkill;
                        allViableMoves.Add(potentialMove);
                        foundFinalValidMove = true;
                        break;
                      }
                    }
                    cycles++;
                  }
                }
              }
            }
          }

        }
      }
    }

    //----------------------------------------------------
    private float getSackBonus(int spacePos){
      // Returns item count times grabSackConstant for a sack on this space, or 0 if there is none.
      // For example, 3 items at 0.5 give 1.5.
      float val = 0f;
      int sackID = battlefieldScript.itemSackID(spacePos);
      if(sackID > -1){
        Logger.Log("running getSackBonus(); sack identified on spacePos " + spacePos.ToString() + " as unit " + sackID.ToString());
        LoadedCharacter sackUnit = getUnitData(sackID);
        if(sackUnit.inventory != null){
          val = sackUnit.inventory.Count * currAI.grabSackConstant;
          Logger.Log("   unit " + sackID.ToString() + " has " + sackUnit.inventory.Count.ToString() + " items; grabSackConstant = " + currAI.grabSackConstant.ToString() + "; grabSackBonus = " + val.ToString());
        }else{
          Logger.Log("   ERROR: item sack has a null inventory!");
        }
      }

      return val;
    }

    //----------------------------------------------------
    private float getDestinationValue(LoadedCharacter unitData, LoadedCharacter selfTargetCopy, List<int> destination, int numberOfPossibleDestinations, List<int> ignoredArmies, bool useSceneryTargetValues, bool isClarified){
      // Scores every skill from one trial destination and returns the best total found there.
      // Qualifying moves are appended along the way. The clone is moved to the destination, so
      // skills that cover that space treat the unit as standing there.
      int destSpacePos = getVectorPosFromCoords(destination[0], destination[1]);
      selfTargetCopy.coords = Util.cloneIntList(destination);

      float maxSkillScore = 0f;
      float spaceDangerModifier = 0f;
      // Danger is scaled by how many spaces the unit can reach, up to Speed squared. For example,
      // Speed 3 gives a cap of 9, so 5 reachable spaces scale danger by 5 / 9. With a single
      // choice (staying put), no danger is charged.
      int maxPossibleDestinations = unitData.stats["Speed"] * unitData.stats["Speed"]; //each possible destination is worth (destMaxMoveVal / maxPossibleDestinations)

      if(numberOfPossibleDestinations > 1){//no danger assessed for staying put
        if(numberOfPossibleDestinations > maxPossibleDestinations){
          numberOfPossibleDestinations = maxPossibleDestinations;
        }
        if(Util.aiHandicap < 2){
          spaceDangerModifier = evaluateSpaceForSafety(unitData, destination) * (numberOfPossibleDestinations / (float)maxPossibleDestinations);
        }
      }
      int unitSteps = unitData.getSteps();
      float grabSackBonus = getSackBonus(destSpacePos);
      Logger.Log("Checking skills from destination " + destination[0].ToString() + " , " + destination[1].ToString() + ", destSpacePos " + destSpacePos.ToString() + "; spaceDangerModifier = " + spaceDangerModifier.ToString() + "; grabSackBonus = " + grabSackBonus.ToString());
      List<SpaceStatMod> spaceStatModifiers = terrain[destSpacePos].getStatModifiersForUnit(unitData.uniqueID);

      List<string> skills = unitData.getSkills(false, false);

      bool hasStrategy = unitData.hasTag("SkillPreference", "", "", true);
      string bestSkillName = "";

      //evaluate target value of remaining skills
      foreach(string skillName in skills){
        if(!unitData.usedSkill(skillName)){

          int costToUse = Util.getSkillCost(skillName, unitData);

          if(unitData.getEnergy() >= costToUse){
            Attack s = Util.getSkillData(skillName);
            bool selfMoveAttack = false;
            int baseDmg = Util.getBaseDmg(s.skillName, unitData, spaceStatModifiers);
            float dangerModifier = spaceDangerModifier;
            float counterDmgIndicators = 0f;
            float afterAttackValue = 0f;
            float finalRotationProtection = 0f;

            //skills that don't end the turn leave steps for moving on afterwards
            if(s.afterAttack != "End Turn"){
              if(unitSteps > 0){
                int distFromStart = Util.getDistBetweenCoords(unitData.coords[0], unitData.coords[1], destination[0], destination[1]);
                float stepsValue = currAI.defenseConstant / currAI.aggressionMultiplier;
                afterAttackValue = stepsValue - stepsValue * distFromStart / unitSteps;
                if(dangerModifier > 0f && unitSteps - distFromStart > 0){
                  dangerModifier *= 1f / (unitSteps + 1 - distFromStart);
                }
              }
              if(currAI.afterAtkValues.ContainsKey(s.afterAttack)){
                afterAttackValue += currAI.afterAtkValues[s.afterAttack];
              }
            }

            int minRange = s.minRange;
            int maxRange = getModifiedRange(s.maxRange, s.skillName, unitData);
            // Each grid cell with a value above -1 is an attack tile the skill can aim at, and
            // that value is later used as the tile elevation. Rows index y and columns index x.
            List<SpaceAtkRow> atkableSpots = AttackMap.findAttackableSpots(controllerScript, bFieldWidth, bFieldHeight, minRange, maxRange, destination[0], destination[1], unitData.moveType, s, unitData.unitArmy, units, terrain);
            List<List<string>> reticlePatternVariants = Util.unpackReticlePattern(s.reticlePattern);

            for(int j = 0; j < atkableSpots.Count; j++){
              for(int k = 0; k < atkableSpots[j].col.Count; k++){
                if(atkableSpots[j].col[k].spaceVal > -1){
                  string attackDir = Util.getFacingDirectionFromCoords(destination[0], destination[1], j, k, false);

                  List<int> selfMoveCoords = battlefieldScript.getSelfMoveCoords(destination, s, j, k, attackDir);

                  string pullTargetDir = attackDir;//defaults to this attack's facing
                  bool selfPulls = false;

                  // A pull with moveWithTarget sends the target toward the attacker, who takes its
                  // place, so the self-move check uses the reversed facing.
                  if(s.moveWithTarget && s.knockback < 0){//target is pulled this direction and self takes target's place
                    pullTargetDir = Util.getOppositeFacing(attackDir);
                    selfPulls = true;
                  }

                  if(s.isSelfMoveAttack){
                    // checkSelfMove returns true when the self-move path is blocked, and a blocked
                    // tile is skipped entirely.
                    selfMoveAttack = checkSelfMove(selfMoveCoords[0], selfMoveCoords[1], unitData.moveType, destination[0], destination[1], pullTargetDir, s, selfPulls);
                  }

                  if(!selfMoveAttack){
                    bool casualty = doesSkillCauseHeavy(s);

                    PotentialMove potentialMove = new PotentialMove();
                    if(unitData.coords[0] != destination[0] || unitData.coords[1] != destination[1]){
                      potentialMove.moveToCoords = destination;
                    }
                    potentialMove.unitID = unitData.uniqueID;
                    potentialMove.unitName = unitData.getName();
                    potentialMove.skillName = s.skillName;
                    // targetingCoords holds the aimed tile, not a unit position, so
                    // executeBestMove fires the skill at that tile.
                    potentialMove.targetingCoords = new List<int>(){j, k};
                    
                    potentialMove.moveValue = 0f;
                    if(s.afterAttack == "End Turn"){
                      potentialMove.removeFromListAfter = true;
                    }

                    List<LoadedCharacter> potentialTargets = new List<LoadedCharacter>();
                    int attackTileElevation = atkableSpots[j].col[k].spaceVal;
                    finalRotationProtection = 0f;

                    List<List<string>> positionedReticlePattern = Util.rotatePattern(reticlePatternVariants, attackDir);
                    List<int> reticlePositions = getReticlePositions(j, k, positionedReticlePattern.Count, positionedReticlePattern);
                    // Gathers targets under the rotated reticle. Normal skills hit only the top
                    // unit on each space. Explosive skills hit every unit on it. The destination
                    // space always contributes the moved clone rather than whoever stands there
                    // now.
                    for(int m = 0; m < reticlePositions.Count; m++){
                      int spacePos = reticlePositions[m];
                      if(spacePos > -1){
                        //add target(s) on space 
                        if(s.element != "Explosive"){
                          if(spacePos == destSpacePos){
                            potentialTargets.Add(selfTargetCopy);
                          }else if(units[spacePos].Count > 0){
                            LoadedCharacter topTarget = getTopTargetDataOnSpace(spacePos);
                            // On the unit's current space, the unit itself is excluded so it is
                            // not scored as hitting itself.
                            if(topTarget.uniqueID != unitData.uniqueID){//no suicide
                              potentialTargets.Add(topTarget);
                            }
                          }
                        }else{//explosive skills affect all objects on that tile, not just the topmost target
                          if(spacePos == destSpacePos){
                            potentialTargets.Add(selfTargetCopy);
                          }
                          foreach(LoadedCharacter obj in units[spacePos]){
                            if(obj.uniqueID != unitData.uniqueID){
                              potentialTargets.Add(obj);
                            }
                          }
                        }
                      }
                    }

                    if(potentialTargets.Count > 0){

                      // Facing reward for the back-cover behind the attacker: a wall scores 0.8 ×
                      // defenseConstant; a fly-only object, fly-only space or ally scores 0.4 ×. A
                      // board edge also scores 0.8 ×. It applies only at aiHandicap below 2, for
                      // non-self-move skills with no after-attack value, and when defenseConstant
                      // exceeds 0.09.
                      if(Util.aiHandicap < 2 && !s.isSelfMoveAttack && afterAttackValue == 0f && currAI.defenseConstant > 0.09f){
                        string oppositeFacing = Util.getOppositeFacing(attackDir);
                        List<int> adjacent = Util.getAdjacentCoords(destination, oppositeFacing, bFieldWidth, bFieldHeight);
                        if(adjacent != null){
                          int adjacentPos = getVectorPosFromCoords(adjacent[0], adjacent[1]);
                          if(adjacentPos > -1){
                            if(battlefieldScript.isWallOnSpace(adjacentPos, false)){
                              finalRotationProtection = 0.8f * currAI.defenseConstant;
                            }else if(battlefieldScript.isFlyOnlyObjOnSpace(adjacentPos)){
                              finalRotationProtection = 0.4f * currAI.defenseConstant;
                            }else if(battlefieldScript.isFlyOnlySpace(adjacentPos)){
                              finalRotationProtection = 0.4f * currAI.defenseConstant;
                            }else if(battlefieldScript.isAllyOnSpace(adjacentPos, unitData.unitArmy, unitData.uniqueID)){
                              finalRotationProtection = 0.4f * currAI.defenseConstant;
                            }
                          }
                        }else{
                          finalRotationProtection = 0.8f * currAI.defenseConstant; //out of bounds, but facing there is safe
                        }
                      }

                      foreach(LoadedCharacter potTarget in potentialTargets){
                        // Targets from ignored armies add nothing and are not listed among the
                        // move's targets.
                        if(!Util.isIntInList(ignoredArmies, potTarget.getEffectiveArmy())){
                          potentialMove.targetingUnits.Add(potTarget.uniqueID);
                          int targetArrayIndex = getVectorPosFromUniqueID(potTarget.uniqueID);
                          int elevDifference = battlefieldScript.getElevDiff(destination[0], destination[1], potTarget.coords[0], potTarget.coords[1]);
                          int finalDmg = Util.calculateDamage(baseDmg, attackTileElevation, elevDifference, s, unitData, potTarget, terrain[targetArrayIndex].getStatModifiersForUnit(potTarget.uniqueID), attackDir, casualty, true);

                          float baseTargetVal = getBaseTargetValue(unitData.uniqueID, potTarget.uniqueID, useSceneryTargetValues, isClarified);

                          // Targets worth 0 add nothing to the move, including hidden targets,
                          // enemies doomed by pending damage and unknown IDs.
                          if(baseTargetVal > 0f){

                            float targetValForSkill = baseTargetVal;
                            bool isAnAlly = getTargetAlliance(potTarget.uniqueID);
                            bool valuableUse = false;

                            // Shield skills go to the support branch below. Move and Create skills
                            // skip offensive scoring and keep the base value. Every other element
                            // is scored as an attack.
                            if(s.element != "Shield"){
                              if(s.element != "Move" && s.element != "Create"){

                                // A kill triples the value and multiplies it by aggression, but
                                // only at aiHandicap below 4. For example, base 1 and aggression
                                // 1.5 give 4.5.
                                if(finalDmg >= potTarget.getHealth()){
                                  if(Util.aiHandicap < 4){
                                    targetValForSkill *= 3f;
                                    targetValForSkill *= currAI.aggressionMultiplier;
                                    valuableUse = true;
                                  }
                                }else if(finalDmg > 0 && targetValForSkill > 0f){
                                  if(Util.aiHandicap < 5){
                                    // Adds the damage share times aggression. A hit from the
                                    // direction the target faces is treated as from behind and
                                    // multiplied by aggression again when aggression exceeds 1.
                                    // For example, 4 of 10 health at aggression 1.5 adds 0.6, or
                                    // 0.9 from behind.
                                    float addedValue = (float)finalDmg / (float)potTarget.getHealth() * currAI.aggressionMultiplier;
                                    if(Util.aiHandicap < 3 && attackDir == potTarget.facing && currAI.aggressionMultiplier > 1f){//attack from behind
                                      addedValue *= currAI.aggressionMultiplier;
                                    }
                                    targetValForSkill += addedValue;
                                    valuableUse = true;
                                  }else{
                                    // At aiHandicap 5 and above, any damage adds a flat 0.5 ×
                                    // aggression, shrunk by 0.6 for hits from behind at the
                                    // highest levels.
                                    float addedValue = 0.5f * currAI.aggressionMultiplier;
                                    if(Util.aiHandicap > 7 && attackDir == potTarget.facing){
                                      addedValue *= 0.4f;
                                    }
                                    targetValForSkill += addedValue;
                                    valuableUse = true;
                                  }
                                }

                                if(!isAnAlly){
                                  Logger.Log("   finalDmg from " + potentialMove.skillName + " to unit " + potTarget.uniqueID.ToString() + ", " + potTarget.getName() + " = " + finalDmg.ToString() + "/" + potTarget.getHealth().ToString() + "; baseTargetValue = " + baseTargetVal.ToString() + ", aggressionMultiplier = " + currAI.aggressionMultiplier.ToString() + ", combined targetValue = " + targetValForSkill.ToString());
                                }

                                if(s.statusEffects.Count > 0 && baseTargetVal > 0.1f){
                                  float allChanges = 0f;
                                  for(int n = 0; n < s.statusEffects.Count; n++){
                                    float scoredValChange = Util.applyResistanceToStatus(s.statusEffects[n].name, s.element, 0f, potTarget, terrain[targetArrayIndex].getStatModifiersForUnit(potTarget.uniqueID));
                                    if(scoredValChange > 0f){
                                      // Status values are negative for harmful effects, so they
                                      // are negated and weighted by the chance that resistance
                                      // lets them land.
                                      allChanges += -1f * Util.getStatusEffectValue(s.statusEffects[n].name, potTarget) * scoredValChange;
                                    }
                                  }
                                  if(allChanges > 0f){
                                    targetValForSkill += allChanges;
                                    valuableUse = true;
                                  }
                                }

                                if(s.runsScripts.Count > 0){
                                  valuableUse = true;
                                }

                                // Knockback is scored only at aiHandicap 0. It compares terrain
                                // and fall damage at the landing space with damage at the start,
                                // as a share of health, plus any status effects from the fall.
                                if(Util.aiHandicap < 1 && s.knockback != 0 && targetValForSkill > 0f && potTarget.getPushability() == 1){
                                  //get env damage at potTarget pos vs whatever damage we'll get when this skill moves the target
                                  DamageInfo spaceDmgAtStart = getSpaceDamage(targetArrayIndex, potTarget, targetArrayIndex);
                                  DamageInfo knockBackDmgResults = getKnockbackResults(potTarget, s, attackDir, targetArrayIndex);
                                  int environmentalDamageChange = knockBackDmgResults.amount - spaceDmgAtStart.amount;
                                  targetValForSkill += currAI.envDamageConstant * (environmentalDamageChange / (float)potTarget.getHealth());

                                  float parsedStatusDamage = 0f;
                                  if(knockBackDmgResults.statusEffects.Count > 0){
                                    for(int n = 0; n < knockBackDmgResults.statusEffects.Count; n++){
                                      float statusDmgChange = -1f * Util.getStatusEffectValue(knockBackDmgResults.statusEffects[n].name, potTarget);
                                      targetValForSkill += statusDmgChange;
                                      parsedStatusDamage += statusDmgChange;
                                    }
                                  }

                                  if(environmentalDamageChange > 0 || parsedStatusDamage > 0f){
                                    Logger.Log("   knockback " + s.knockback.ToString() + " from " + potentialMove.skillName + " used on " + potTarget.getName() + " has envDmgChange " + environmentalDamageChange.ToString() + " and statusEffectsValue " + parsedStatusDamage.ToString() + "--marking as a useful move!");
                                    valuableUse = true;
                                  }
                                }

                                // SkillPreference operations are applied in tag order to the
                                // running value, so a multiply then add differs from an add then
                                // multiply.
                                if(hasStrategy && unitData.hasTag("SkillPreference", s.skillName, "", true)){
                                  Logger.Log("     unit has a SkillPreference tag affecting the value of " + skillName + "; targetValue changed from " + targetValForSkill.ToString() + "...");
                                  List<UnitTag> prefTags = unitData.getTags("SkillPreference", s.skillName, "", true);
                                  for(int n = 0; n < prefTags.Count; n++){
                                    for(int p = 0; p < prefTags[n].operations.Count; p++){
                                      targetValForSkill = Util.operateFloat(prefTags[n].operations[p], targetValForSkill);
                                    }
                                  }
                                  Logger.Log("     ...to " + targetValForSkill.ToString() + "!");
                                }

                                // A hit that achieved nothing is worth 0. A useful hit on an ally
                                // is negated, so friendly fire pulls the move's total down.
                                if(!valuableUse){
                                  targetValForSkill = 0f;
                                }else if(isAnAlly){
                                  targetValForSkill *= -1f;
                                }

                                // Forecasts a counterattack when the target has one, the skill
                                // does not stop counters, the target is an enemy and the army has
                                // more than one unit. From the front, the counter's damage becomes
                                // a penalty that is lethalCounterConstant when lethal. From
                                // behind, a counter adds 0.25 × counterConstant at aiHandicap
                                // below 2.
                                if(Util.aiHandicap < 9 && !s.stopsCounters && potTarget.counterAttacks != null && computerArmy.Count > 1 && !isAnAlly){
                                  counterDmgIndicators = 0f;
                                  AttackInfo baseAttackForCounter = new AttackInfo(null);
                                  baseAttackForCounter.element = s.element;
                                  baseAttackForCounter.statusEffects = Util.cloneStatusEffectsList(s.statusEffects);
                                  Attack counterAtkUsed = battlefieldScript.checkForCounterAttack(unitData.uniqueID, potTarget, baseAttackForCounter, false, false, false);
                                  if(counterAtkUsed.skillName.Length > 0){
                                    if(attackDir != potTarget.facing){
                                      counterAtkUsed.baseDmg = Util.getBaseDmgFromData(counterAtkUsed, potTarget, terrain[destSpacePos].getStatModifiersForUnit(unitData.uniqueID));
                                      string directionOfAttack = Util.getFacingDirectionFromCoords(potTarget.coords[0], potTarget.coords[1], destination[0], destination[1], false);
                                      int elevDifferenceAtkd = battlefieldScript.getElevDiff(potTarget.coords[0], potTarget.coords[1], destination[0], destination[1]);
                                      int atkdmg = Util.calculateDamage(counterAtkUsed.baseDmg, attackTileElevation, elevDifferenceAtkd, counterAtkUsed, potTarget, unitData, terrain[destSpacePos].getStatModifiersForUnit(unitData.uniqueID), directionOfAttack, doesSkillCauseHeavy(counterAtkUsed), true);

                                      int maxHealthCountered = unitData.getHealth();
                                      if(maxHealthCountered > 0){
                                        if(atkdmg >= maxHealthCountered){
                                          counterDmgIndicators = currAI.lethalCounterConstant;
                                          Logger.Log("   ! " + skillName + " will draw " + counterAtkUsed.skillName + " counterattack dealing " + atkdmg.ToString() + " dmg: *lethal damage!*");
                                        }else{
                                          counterDmgIndicators = currAI.counterConstant * (atkdmg / (float)maxHealthCountered);
                                          Logger.Log("   ! " + skillName + " will draw " + counterAtkUsed.skillName + " counterattack dealing " + atkdmg.ToString() + " dmg");
                                        }
                                      }
                                    }else if(Util.aiHandicap < 3 && targetValForSkill > 0f){
                                      targetValForSkill += 0.25f * currAI.counterConstant; //player unit ignored AI unit facing and retaliated
                                    }
                                  }
                                  // counterDmgIndicators is declared per skill but reset for each
                                  // target, so only this target's counter penalty is subtracted.
                                  targetValForSkill -= counterDmgIndicators;
                                }

                                //examine deathwisp retaliation impact 
                                if(Util.aiHandicap < 9 && potTarget.onDeath != null && potTarget.onDeath.Length > 0){

                                  // Each death-wisp skill the target releases on death is tested
                                  // against its hittable spaces. Landing on the destination
                                  // charges a penalty for the attacker; landing on an ally's space
                                  // charges a penalty for that ally. Both are scaled like counter
                                  // damage.
                                  List<string> deathWisps = Util.splitString(potTarget.onDeath, '/');

                                  for(int n = 0; n < deathWisps.Count; n++){
                                    Attack deathWispAtk = new Attack(Util.getSkillData(deathWisps[n]));
                                    deathWispAtk.afterAttack = "Die";

                                    List<List<int>> placesOfPossibleWispDamage = battlefieldScript.getHittableSpaces(potTarget, deathWispAtk, -1, -1);
                                    for(int p = 0; p < placesOfPossibleWispDamage.Count; p++){
                                      // Each hittable-space entry holds a space position in its
                                      // first slot, which is compared with the destination's
                                      // position.
                                      int relativeTargetPos = placesOfPossibleWispDamage[p][0];
                                      if(destSpacePos == relativeTargetPos){
                                        deathWispAtk.baseDmg = Util.getBaseDmgFromData(deathWispAtk, potTarget, terrain[destSpacePos].getStatModifiersForUnit(unitData.uniqueID));
                                        int elevDifferenceAtkd = battlefieldScript.getElevDiff(potTarget.coords[0], potTarget.coords[1], destination[0], destination[1]);
                                        int dmg = Util.calculateDamage(deathWispAtk.baseDmg, 0, elevDifferenceAtkd, deathWispAtk, potTarget, unitData, terrain[destSpacePos].getStatModifiersForUnit(unitData.uniqueID), potTarget.facing, doesSkillCauseHeavy(deathWispAtk), true);

                                        int maxHealthRetaliated = unitData.getHealth();
                                        if(maxHealthRetaliated > 0){
                                          if(dmg >= maxHealthRetaliated){
                                            targetValForSkill -= currAI.lethalCounterConstant;
                                          }else{
                                            targetValForSkill -= currAI.counterConstant * (dmg / (float)maxHealthRetaliated);
                                          }
                                        }
                                      }else if(battlefieldScript.isAllyOnSpace(relativeTargetPos, unitData.unitArmy, -1)){ //deathwisps can hurt allies (and self)
                                        LoadedCharacter allyOnSpace = getCharacterOnSpace(relativeTargetPos);
                                        deathWispAtk.baseDmg = Util.getBaseDmgFromData(deathWispAtk, potTarget, terrain[destSpacePos].getStatModifiersForUnit(unitData.uniqueID));
                                        int elevDifferenceAtkd = battlefieldScript.getElevDiff(potTarget.coords[0], potTarget.coords[1], destination[0], destination[1]);
                                        int dmg = Util.calculateDamage(deathWispAtk.baseDmg, 0, elevDifferenceAtkd, deathWispAtk, potTarget, allyOnSpace, terrain[destSpacePos].getStatModifiersForUnit(allyOnSpace.uniqueID), potTarget.facing, doesSkillCauseHeavy(deathWispAtk), true);

                                        int maxHealthRetaliated = allyOnSpace.getHealth();
                                        if(maxHealthRetaliated > 0){
                                          if(dmg >= maxHealthRetaliated){
                                            targetValForSkill -= currAI.lethalCounterConstant;
                                          }else{
                                            targetValForSkill -= currAI.counterConstant * (dmg / (float)maxHealthRetaliated);
                                          }
                                        }
                                      }
                                    }
                                  }
                                }

                                // Back-cover reward is added only to moves that are already worth
                                // something.
                                if(targetValForSkill > 0f){
                                  targetValForSkill += finalRotationProtection;
                                }
                              }
                            }else if(potTarget.category == "character"){//healing / support skills

                              // In the support branch, finalDmg is read as healing. For example,
                              // Health 20 at 10 with a heal of 6 moves the proportion from 0.5 to
                              // 0.8, adding 0.3 × healingConstant, plus the capped low-health
                              // bonus when badly hurt.
                              if(finalDmg > 0 && potTarget.stats["Damage"] > 0){

                                float initialHealthProportion = potTarget.getHealthProportion();
                                float changedHealthProportion = (potTarget.getHealth() + finalDmg) / (float)potTarget.stats["Health"];
                                if(changedHealthProportion > 1f){
                                  changedHealthProportion = 1f;
                                }
                                targetValForSkill += currAI.healingConstant * (changedHealthProportion - initialHealthProportion);
                                if(potTarget.stats["Damage"] > currAI.lowHealthProportion * potTarget.stats["Health"]){
                                  float lowHealthBonus = currAI.lowHealthConstant / potTarget.getHealth();
                                  if(lowHealthBonus > 3f){
                                    lowHealthBonus = 3f;
                                  }
                                  targetValForSkill += lowHealthBonus;
                                }

                                Logger.Log("     " + s + " effects: initialHealthProportion = " + initialHealthProportion.ToString() + "; changedHealthProportion = " + changedHealthProportion.ToString() + "; healing constant = " + currAI.healingConstant.ToString() + "; targetValue = " + targetValForSkill.ToString() + ".");

                                valuableUse = true;
                              }

                              if(s.statusEffects.Count > 0){
                                // A status on an ally that needs no healing counts as useful only
                                // if an enemy is fewer than three turns from reaching it, so buffs
                                // are not spent far from the fight.
                                bool playStatusIfNotValuable = true;
                                if(!valuableUse){
                                  if(isAnAlly){
                                    playStatusIfNotValuable = false;
                                    if(turnsAwayFromEnemyContact(potTarget.coords) < 3){
                                      playStatusIfNotValuable = true;
                                    }
                                  }
                                }

                                for(int n = 0; n < s.statusEffects.Count; n++){
                                  float statusValue = Util.getStatusEffectValue(s.statusEffects[n].name, potTarget);
                                  if(statusValue != 0f){
                                    // Positive statuses are weighted by defenseConstant on allies
                                    // and by aggression on others. The non-ally total is negated
                                    // below, so buffing an enemy lowers the move.
                                    if(isAnAlly){
                                      if(statusValue > 0f){
                                        statusValue *= currAI.defenseConstant;
                                      }
                                    }else if(statusValue > 0f){
                                      statusValue *= currAI.aggressionMultiplier;
                                    }
                                    targetValForSkill += statusValue;
                                    if(playStatusIfNotValuable){
                                      valuableUse = true;
                                    }
                                  }
                                }
                              }

                              if(isAnAlly && s.runsScripts.Count > 0){
                                valuableUse = true;
                              }

                              if(!valuableUse){
                                targetValForSkill = 0f;
                              }

                              // Support skills cast on oneself with no healing that end the turn
                              // are capped at 0.2, so they rank below real actions.
                              if(finalDmg == 0 && unitData.uniqueID == potTarget.uniqueID && s.afterAttack == "End Turn" && targetValForSkill > 0.2f){
                                targetValForSkill = 0.2f;
                              }

                              if(hasStrategy && unitData.hasTag("SkillPreference", s.skillName, "", true)){
                                List<UnitTag> strategyTags = unitData.getTags("SkillPreference", s.skillName, "", true);
                                for(int n = 0; n < strategyTags.Count; n++){
                                  for(int p = 0; p < strategyTags[n].operations.Count; p++){
                                    targetValForSkill = Util.operateFloat(strategyTags[n].operations[p], targetValForSkill);
                                  }
                                }
                              }
                              if(!isAnAlly){
                                targetValForSkill *= -1f;
                              }
                              Logger.Log("   finalDmg from " + potentialMove.skillName + " to unit " + potTarget.uniqueID.ToString() + ", " + potTarget.getName() + " = " + finalDmg.ToString() + "/" + potTarget.getHealth().ToString() + "; baseTargetValue = " + baseTargetVal.ToString() + ", healing constant = " + currAI.healingConstant.ToString() + ", defenseConstant = " + currAI.defenseConstant.ToString() + ", combined targetValue = " + targetValForSkill.ToString());
                            }else{
                              // Shield skills aimed at non-characters score nothing.
                              targetValForSkill = 0f;
                            }

                            // selfHeal returns a share of damage dealt as healing and is valued
                            // with the same healing-proportion formula used for allies.
                            if(s.selfHeal > 0f && unitData.stats["Damage"] > 0){
                              float finalDmgToHeal = finalDmg * s.selfHeal;
                              float initialHealthProportion = unitData.getHealthProportion();
                              float changedHealthProportion = (unitData.getHealth() + finalDmgToHeal) / unitData.stats["Health"];
                              if(changedHealthProportion > 1f){
                                changedHealthProportion = 1f;
                              }
                              targetValForSkill += currAI.healingConstant * (changedHealthProportion - initialHealthProportion);
                              if(unitData.stats["Damage"] > currAI.lowHealthProportion * unitData.stats["Health"]){
                                float lowHealthBonus = currAI.lowHealthConstant / unitData.getHealth();
                                if(lowHealthBonus > 3f){
                                  lowHealthBonus = 3f;
                                }
                                targetValForSkill += lowHealthBonus;
                              }
                            }

                            if(s.selfFocus > 0f && unitData.stats["Drain"] > 0){
                              float finalDmgToFocus = finalDmg * s.selfFocus;
                              float initialEnergyProportion = unitData.getEnergy() / (float)unitData.stats["Energy"];
                              float changedEnergyProportion = (unitData.getEnergy() + finalDmgToFocus) / unitData.stats["Energy"];
                              if(changedEnergyProportion > 1f){
                                changedEnergyProportion = 1f;
                              }
                              targetValForSkill += currAI.energyConstant * (changedEnergyProportion - initialEnergyProportion);
                            }

                            //get accuracy
                            int finalAccuracy = Util.calculateFinalAccuracy(Util.getSkillAccuracy(s.skillName, unitData, terrain[destSpacePos].getStatModifiersForUnit(unitData.uniqueID)), s.element, potTarget);
                            if(unitData.hasStatus("Blinded", -1)){
                              finalAccuracy -= 100;
                            }
                            float accuracyPenalty = (100 - finalAccuracy) * 0.01f * currAI.accuracyConstant;
                            targetValForSkill -= accuracyPenalty;

                            //get skill cost
                            if(costToUse > 0){
                              // Energy cost is charged as a share of current energy. For example,
                              // cost 3 from 6 energy at costConstant 1 costs 0.5.
                              float energyCost = costToUse / (float)unitData.getEnergy() * currAI.costConstant;
                              targetValForSkill -= energyCost;
                            }

                            // Danger and the step-retention reward count only for useful moves by
                            // units with steps, so idle options are not ranked by safety.
                            if(valuableUse && unitSteps > 0){
                              targetValForSkill -= dangerModifier;
                              targetValForSkill += afterAttackValue;
                            }

                            if(targetValForSkill > 0f){
                              targetValForSkill += finalRotationProtection;
                            }
                            // Values add up over all targets in the reticle, so area skills that
                            // hit several enemies outrank single hits, and friendly fire
                            // subtracts.
                            potentialMove.moveValue += targetValForSkill;
                          }
                        }
                      }
                      // Sack bonus is added only to positive moves. A move is stored only when it
                      // beats the best seen so far at this destination, so each destination
                      // contributes a rising series rather than every option.
                      if(potentialMove.moveValue > 0f){
                        potentialMove.moveValue += grabSackBonus;

                        if(potentialMove.moveValue > maxSkillScore){
                          maxSkillScore = potentialMove.moveValue;
                          bestSkillName = skillName;
                          allViableMoves.Add(potentialMove);
                        }
                      }

                      if(potentialTargets.Count > 0){
                        Logger.Log("      skill " + skillName + " used at " + destination[0].ToString() + "," + destination[1].ToString() + ", facing " + attackDir + ", targeting (" + j.ToString() + "," + k.ToString() + "), hits " + potentialTargets.Count.ToString() + " targets: unit(s) " + Util.concatenateIntList(potentialMove.targetingUnits, ", ") + ". final value of " + potentialMove.moveValue.ToString() + " incl danger penalty of " + dangerModifier.ToString() + ", counterPenalty of " + counterDmgIndicators.ToString() + ", and backCoverModifier of " + finalRotationProtection.ToString());
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      //this is for extremely low-scoring moves that the AI ought not bother with unless there's nothing else to do
      if(maxSkillScore > 0f){
        Logger.Log("        max score for any skill at " + destination[0].ToString() + "," + destination[1].ToString() + ": " + maxSkillScore.ToString() + " for " + bestSkillName + " (grabSackBonus: " + grabSackBonus.ToString() + ") relative to spaceDangerModifier " + spaceDangerModifier.ToString());
      }else if(currAI.grabSackConstant >= 1f){//item sack will never be attractive without high grabSackConstant
        Logger.Log("        no skill scores above 0 at " + destination[0].ToString() + "," + destination[1].ToString() + ", but AI grabSackConstant is " + currAI.grabSackConstant.ToString() + "; grabSackBonus here is " + grabSackBonus.ToString());
        if(grabSackBonus > 0f){
          //this becomes a movement PotentialMove
          Logger.Log("        ...good enough! creating a movement PotentialMove to grab the sack.");
          PotentialMove potentialMove = new PotentialMove();
          if(unitData.coords[0] != destination[0] || unitData.coords[1] != destination[1]){
            potentialMove.moveToCoords = destination;
          }
          potentialMove.unitID = unitData.uniqueID;
          potentialMove.unitName = unitData.getName();
          potentialMove.moveValue = grabSackBonus;
          potentialMove.removeFromListAfter = false;
          allViableMoves.Add(potentialMove);
        }
      }

      return maxSkillScore;
    }
    
    //----------------------------------------------------
    private float evaluateSpaceForSafety(LoadedCharacter unitData, List<int> destination){
      // Estimates the risk of standing on a space. For each enemy character, it takes the worst
      // single affordable non-Shield skill that could reach the space after moving. That is damage
      // over health (times dangerConstant when lethal) plus status harm, summed over enemies.
      // Allies within their base Speed of the space reduce the result.
      float modifier = 0f;
      int spacePos = getVectorPosFromCoords(destination[0], destination[1]);
      List<SpaceStatMod> spaceStatModifiers = terrain[spacePos].getStatModifiersForUnit(unitData.uniqueID);

      int unitHealth = unitData.getHealth();

      int alliesWithinMaxReaction = 0;

      foreach(PotentialTarget entry in baseTargetValues){
        if(entry.isCharacter && entry.uniqueID != unitData.uniqueID){
          if(entry.isAnAlly){
            if(Util.getDistBetweenCoords(entry.unitData.coords[0], entry.unitData.coords[1], destination[0], destination[1]) <= entry.unitData.baseStats["Speed"]){
              alliesWithinMaxReaction++;
            }
          }else{
            float potDangerModifier = 0f;

            int potentialThreatPos = getVectorPosFromUniqueID(entry.uniqueID);
            List<SpaceStatMod> potentialThreatSpaceStatModifiers = terrain[potentialThreatPos].getStatModifiersForUnit(entry.uniqueID);
            List<string> potThreatSkills = entry.unitData.getSkills(false, false);

            //evaluate target value of each remaining skill
            for(int i = 0; i < potThreatSkills.Count; i++){
              float potentialThreatModifier = 0f;
              if(!entry.unitData.usedSkill(potThreatSkills[i])){
                int atkCost = Util.getSkillCost(potThreatSkills[i], entry.unitData);
                if(entry.unitData.getEnergy() >= atkCost){
                  Attack potPerson = Util.getSkillData(potThreatSkills[i]);
                  if(potPerson.element != "Shield"){
                    int atkRangeMin = potPerson.minRange;
                    int atkRangeMax = getModifiedRange(potPerson.maxRange, potPerson.skillName, entry.unitData) + entry.unitData.stats["Speed"];
                    int spaceDist = Util.getDistBetweenCoords(entry.unitData.coords[0], entry.unitData.coords[1], destination[0], destination[1]);
                    if(spaceDist <= atkRangeMax && spaceDist >= atkRangeMin){
                      int baseDmg = Util.getBaseDmg(potPerson.skillName, entry.unitData, potentialThreatSpaceStatModifiers);
                      // Without a real attack tile, half the skill's range span stands in as the
                      // elevation value passed to the damage formula.
                      int atkTileElevation = Mathf.RoundToInt((atkRangeMax - atkRangeMin) * 0.5f);
                      int finalDmg = Util.calculateDamage(baseDmg, atkTileElevation, 0, potPerson, entry.unitData, unitData, terrain[spacePos].getStatModifiersForUnit(unitData.uniqueID), "None", doesSkillCauseHeavy(potPerson), true);
                      potentialThreatModifier = finalDmg / (float)unitHealth;
                      if(potentialThreatModifier >= 1f){
                        potentialThreatModifier *= currAI.dangerConstant;
                      }
                      if(potPerson.statusEffects.Count > 0){
                        for(int j = 0; j < potPerson.statusEffects.Count; j++){
                          float statusApplies = Util.applyResistanceToStatus(potPerson.statusEffects[j].name, potPerson.element, 0f, unitData, spaceStatModifiers);
                          if(statusApplies > 0f){
                            potentialThreatModifier += -1f * Util.getStatusEffectValue(potPerson.statusEffects[j].name, unitData) * statusApplies;
                          }
                        }
                      }
                      if(potentialThreatModifier > potDangerModifier){
                        potDangerModifier = potentialThreatModifier;                       
                      }
                    }
                  }
                }
              }
            }
            modifier += potDangerModifier;
          }
        }
      }

      float grabAllyModifier = 0.1f;
      // Fewer nearby allies mean more exposure. For example, 0 allies give a multiplier of 1.0, 3
      // give 0.7 and 10 or more give 0.1. The result is defenseConstant × 0.05 × summed threat ×
      // multiplier.
      if(alliesWithinMaxReaction < 10){//penalty for overcommitting
        grabAllyModifier = (10 - alliesWithinMaxReaction) * 0.1f;
      }

      return ((currAI.defenseConstant * 0.05f) * modifier) * grabAllyModifier;
    }

    //----------------------------------------------------
    private int turnsAwayFromEnemyContact(List<int> destination){
      // Returns the fewest turns any enemy character needs to bring a skill to this space:
      // ceil((distance - max skill range) / Speed). For example, distance 10, range 2 and Speed 3
      // give ceil(8 / 3) = 3. It returns 99 when no enemy can move, and 0 or less when one already
      // reaches it.
      int shortestTurnsAway = 99;
      foreach(PotentialTarget baseTargetValue in baseTargetValues){
        if(!baseTargetValue.isAnAlly && baseTargetValue.isCharacter){
          int speed = baseTargetValue.unitData.stats["Speed"];
          if(speed > 0){
            int distToAlly = Util.getDistBetweenCoords(destination[0], destination[1], baseTargetValue.unitData.coords[0], baseTargetValue.unitData.coords[1]) - baseTargetValue.unitData.getMaxSkillRange(true);
            int turnsAway = Mathf.CeilToInt(distToAlly / (float)speed);
            if(turnsAway < shortestTurnsAway){
              shortestTurnsAway = turnsAway;
            }
          }
        }
      }
      return shortestTurnsAway;
    }

    //----------------------------------------------------
    private void getRetreatValue(LoadedCharacter unitData, List<int> destination, float lowHealthBonus){
      // Turns a far destination into this turn's first leg and scores it. It starts at 1,
      // subtracts danger at both ends and a distance term, then adds a pull toward the nearest
      // allied healer when hurt. Only a positive score becomes a move, flagged long-range so the
      // unit leaves the army once it has moved.
      List<int> shortTermDest = convertLongRangeDestToShortTermDest(unitData, destination, 0);
      if(shortTermDest != null){

        float shortDestDangerMod = 0f;
        float longDestDangerMod = evaluateSpaceForSafety(unitData, destination);
        if(Util.aiHandicap < 2){
          shortDestDangerMod = evaluateSpaceForSafety(unitData, shortTermDest);
        }

        // The penalty grows with distance from the unit's current position. For example, a
        // destination 6 away with longRangeConstant 0.2 costs 0.6, so nearer refuges rank higher.
        float distFromAllyBonus = (findDistanceToSelf(destination, unitData)) * (0.5f * currAI.longRangeConstant);

        float moveValue = (1f - (longDestDangerMod + shortDestDangerMod)) - distFromAllyBonus;

        if(Util.aiHandicap < 2){
          float backCoverModifier = 0f;
          List<List<int>> adjacentSpaces = Util.getAllAdjacentCoords(shortTermDest, bFieldWidth, bFieldHeight);
          if(adjacentSpaces != null){
            for(int j = 0; j < adjacentSpaces.Count; j++){
              int adjacentPos = getVectorPosFromCoords(adjacentSpaces[j][0], adjacentSpaces[j][1]);
              float allyCoverValue = 0f;
              if(adjacentPos > -1){
                if(battlefieldScript.isWallOnSpace(adjacentPos, false)){
                  allyCoverValue = 0.8f * currAI.defenseConstant;
                }else{
                  bool hasFlyOnlyHere = battlefieldScript.isFlyOnlyObjOnSpace(adjacentPos);
                  bool hasAllyHere = battlefieldScript.isAllyOnSpace(adjacentPos, unitData.unitArmy, unitData.uniqueID);

                  if(hasFlyOnlyHere){
                    allyCoverValue = 0.4f * currAI.defenseConstant;
                  }else if(battlefieldScript.isFlyOnlySpace(adjacentPos)){
                    allyCoverValue = 0.4f * currAI.defenseConstant;
                  }
                  if(hasAllyHere){
                    allyCoverValue = 0.4f * currAI.defenseConstant;
                  }
                }
              }else{
                allyCoverValue = 0.8f * currAI.defenseConstant;//at edge of field
              }

              if(allyCoverValue > backCoverModifier){//only one ally cover bonus applies per destination, even if multiple allies cover destination
                backCoverModifier = allyCoverValue;
              }
            }
          }
        }

        if(lowHealthBonus > 0f){
          // With no allied healer, the distance is 9999, so the healer bonus is negligible.
          int distToClosestHealer = findDistanceToClosestAlliedHealer(destination, unitData);
          if(distToClosestHealer > 0){
            float healingBonus = (1f/distToClosestHealer) * lowHealthBonus;
            moveValue += healingBonus;
          }
        }
        if(moveValue > 0f){
          float grabSackModifier = getSackBonus(battlefieldScript.getVectorPosFromCoords(shortTermDest[0], shortTermDest[1]));
          // Sacks count only a tenth as much on a retreat as in advance scoring.
          moveValue += 0.1f * grabSackModifier;

          PotentialMove potentialMove = new PotentialMove();

            potentialMove.moveToCoords = shortTermDest;
          potentialMove.unitID = unitData.uniqueID;
          potentialMove.unitName = unitData.getName();
          potentialMove.skillName = null;
          potentialMove.targetingCoords = null;

          potentialMove.moveValue = moveValue;

            potentialMove.removeFromListAfter = false;
          potentialMove.longRangeMove = true;
          allViableMoves.Add(potentialMove);
        }
      }
    }

    //----------------------------------------------------
    private float getAdvancingValue(LoadedCharacter unitData, List<int> destination, List<int> ignoredArmies, float lowHealthBonus, bool isHealer, bool hasDamagingAttacks, int maxSkillRange, List<PotentialTarget> potentialTargets){
      // Scores this turn's leg toward a far destination from which a target is within skill range.
      // One move is queued per qualifying target. Enemies score target value × distance value ×
      // distance, minus danger, scaled by longRangeConstant. Healers also score allies they could
      // reach. The result is the best of these.
      float maxSkillScore = 0f;
      string bestSkillTarget = "";

      List<int> shortTermDest = convertLongRangeDestToShortTermDest(unitData, destination, 0, true);//extra true param for alternate path option incl allies
      // Slot 3 is the full path length. The destination must be more than the unit's Max Steps
      // away along the path, so the unit is truly advancing over several turns.
      if(shortTermDest != null && shortTermDest[3] > unitData.stats["Max Steps"]){//require some distance

        float shortDestDangerMod = 0f;
        float longDestDangerMod = 0.1f * evaluateSpaceForSafety(unitData, destination);
        if(Util.aiHandicap < 2){
          shortDestDangerMod = 0.4f * evaluateSpaceForSafety(unitData, shortTermDest);
        }
        float combinedDangerModifier = shortDestDangerMod + longDestDangerMod;

        float targetValueOfBestSkill = 0f;
        float bestDistValue = 0f;
        float distVal;

        // Path length minus steps taken this turn is what remains after this leg. For example, 12
        // total and 4 taken leave 8, so distVal = 100 / 8 = 12.5 × aggression, and shorter
        // remaining paths score higher.
        int moveSeqLength = Mathf.RoundToInt(shortTermDest[3] - shortTermDest[2]);

        distVal = 100f/moveSeqLength;
        distVal *= currAI.aggressionMultiplier;

        //scores values that reward the unit for advancing toward units
        foreach(PotentialTarget potTargetData in potentialTargets){
          float targetVal = potTargetData.getValueFor(unitData.uniqueID);
          //if a target has no value for this unit due to prefs, ignore it
          if(targetVal > 0f){
            if(!potTargetData.isAnAlly){
              if(!Util.isIntInList(ignoredArmies, potTargetData.unitData.unitArmy)){
                int distance = Util.getDistBetweenCoords(destination[0], destination[1], potTargetData.unitData.coords[0], potTargetData.unitData.coords[1]);

                // Only enemies a skill could hit from the long-range destination count. Because
                // distance multiplies the score, spots at the far edge of skill range are
                // preferred.
                if(distance > 0 && distance <= maxSkillRange){//only score destinations from which we can currently hit the target

                  if(hasDamagingAttacks){
                    if(isHealer){
                      // A healer's danger is raised by 1.5 each time an enemy qualifies, so
                      // healers stay further back.
                      combinedDangerModifier *= 1.5f;
                    }

                    float maxAdvancingScore = (targetVal * distVal * distance) - (combinedDangerModifier);
                    maxAdvancingScore *= currAI.longRangeConstant;

                    if(lowHealthBonus > 0f){
                      int distToClosestHealer = findDistanceToClosestAlliedHealer(destination, unitData);
                      if(distToClosestHealer > 0){
                        float healingBonus = (1f/distToClosestHealer) * lowHealthBonus;
                        maxAdvancingScore += healingBonus;
                      }
                    }

                    //ADVANCING!!!!!!
                    if(targetVal > 0f){
                      maxAdvancingScore += getSackBonus(battlefieldScript.getVectorPosFromCoords(shortTermDest[0], shortTermDest[1]));

                      Logger.Log("     adding " + shortTermDest[0].ToString() + " , " + shortTermDest[1].ToString() + " en route to " + destination[0].ToString() + " , " + destination[1].ToString() + "; " + potTargetData.unitData.getName() + " target value = " + targetVal.ToString() + "; distValue = " + distVal.ToString() + "; combinedDangerModifier = " + combinedDangerModifier.ToString() + "; final value: " + maxAdvancingScore.ToString());
                      PotentialMove potentialMove = new PotentialMove();

                        potentialMove.moveToCoords = shortTermDest;
                      potentialMove.unitID = unitData.uniqueID;
                      potentialMove.unitName = unitData.getName();

                      potentialMove.skillName = null;
                      potentialMove.targetingUnits.Add(potTargetData.unitData.uniqueID);
                      potentialMove.targetingCoords = null;

                      potentialMove.moveValue = maxAdvancingScore;
                        potentialMove.removeFromListAfter = false;
                      potentialMove.longRangeMove = true;
                      allViableMoves.Add(potentialMove);

                      if(potentialMove.moveValue > maxSkillScore){
                        maxSkillScore = potentialMove.moveValue;
                        bestSkillTarget = potTargetData.unitData.getName() + " (unit " + potTargetData.unitData.uniqueID.ToString() + ")";
                        targetValueOfBestSkill = targetVal;
                        bestDistValue = distVal;
                      }
                    }
                  }
                }
              }
            }else if(isHealer){
                //set as allied healer target
                int distance = Util.getDistBetweenCoords(shortTermDest[0], shortTermDest[1], potTargetData.unitData.coords[0], potTargetData.unitData.coords[1]);
                // For an ally, the score peaks when the leg ends exactly at skill range:
                // targetValue - |maxSkillRange - distance|. For example, value 1, range 3 and
                // distance 5 give -1. Missing health then adds targetValue × healingConstant ×
                // damaged share, plus the low-health bonus.
                if(distance > 0){
                  distVal = targetVal - Mathf.Abs(maxSkillRange - distance);
                  float healerMoveValue = (distVal - combinedDangerModifier) * currAI.longRangeConstant;

                  //healing bonus based on target value * healing constant * proportion damaged
                  if(potTargetData.unitData.stats["Damage"] > 0){
                    float initialHealthProportion = potTargetData.unitData.getHealthProportion();
                    float healingBonus = targetVal * (currAI.healingConstant * (1f - initialHealthProportion)) + lowHealthBonus;
                    healerMoveValue += healingBonus;
                  }
                  
                  if(healerMoveValue > 0f){

                    healerMoveValue += (0.5f * getSackBonus(battlefieldScript.getVectorPosFromCoords(shortTermDest[0], shortTermDest[1])));

                    PotentialMove potentialMove = new PotentialMove();

                      potentialMove.moveToCoords = shortTermDest;
                    potentialMove.unitID = unitData.uniqueID;
                    potentialMove.unitName = unitData.getName();

                    potentialMove.skillName = null;
                    potentialMove.targetingUnits.Add(potTargetData.unitData.uniqueID);
                    potentialMove.targetingCoords = null;

                    potentialMove.moveValue = healerMoveValue;
                      potentialMove.removeFromListAfter = false;
                    potentialMove.longRangeMove = true;
                    allViableMoves.Add(potentialMove);

                    if(potentialMove.moveValue > maxSkillScore){
                      maxSkillScore = potentialMove.moveValue;
                      bestSkillTarget = potTargetData.unitData.getName() + " (unit " + potTargetData.unitData.uniqueID.ToString() + ")";
                      targetValueOfBestSkill = targetVal;
                      bestDistValue = distVal;
                    }
                  }

                  
                }


            }
          }
        }
        if(targetValueOfBestSkill > 0f){
          Logger.Log("   maxSkillScore at LT dest " + shortTermDest[0].ToString() + "," + shortTermDest[1].ToString() + " en route to " + bestSkillTarget + " at " + destination[0].ToString() + "," + destination[1].ToString() + " = " + maxSkillScore.ToString() + " (targetValue " + targetValueOfBestSkill.ToString() + ", total path length " + shortTermDest[3].ToString() + ", distValue " + bestDistValue.ToString() + ", dangerValue " + combinedDangerModifier.ToString() + ")");
        }
      }
      return maxSkillScore;
    }

    //----------------------------------------------------
    public string getDefensiveRotation(int uniqueID){
      // Chooses a facing for the end of a unit's move. Every nearby enemy adds its worst threat to
      // the direction it lies in, so the unit faces danger. Cover in a direction adds to the
      // opposite facing, so the unit's back is against it. It returns null at aiHandicap 6 or
      // more, or if the unit's turn has ended.
      string idealRotation = null;
      if(Util.aiHandicap < 6){
        LoadedCharacter unitData = getUnitData(uniqueID);
        if(!unitData.turnEnded){
          List<SpaceStatMod> spaceStatModifiers = terrain[getVectorPosFromUniqueID(uniqueID)].getStatModifiersForUnit(uniqueID);
          Logger.Log("running getDefensiveRotation() for " + unitData.getName() + "!");

          // PotentialMove is reused as a score holder; skillName carries the direction name and
          // moveValue its score.
          PotentialMove up = new PotentialMove();
          up.skillName = "Up";
          up.moveValue = 0f;
          PotentialMove down = new PotentialMove();
          down.skillName = "Down";
          down.moveValue = 0f;
          PotentialMove left = new PotentialMove();
          left.skillName = "Left";
          left.moveValue = 0f;
          PotentialMove right = new PotentialMove();
          right.skillName = "Right";
          right.moveValue = 0f;
          List<PotentialMove> dirScores = new List<PotentialMove>(){up, down, left, right};

          bool threatenedAtRange = false;
          //score each direction by the threat coming from it
          foreach(PotentialTarget target in baseTargetValues){
            if(!target.isAnAlly && target.isCharacter){
              // The small floor means even an enemy with no usable attack adds a tiny preference
              // for its direction.
              float maxThreat = 0.0001f;
              int distToThreat = Util.getDistBetweenCoords(target.unitData.coords[0], target.unitData.coords[1], unitData.coords[0], unitData.coords[1]);
              if(distToThreat <= target.unitData.getMoveAndSkillRange(true, true)){
                List<SpaceStatMod> threatStatModifiers = terrain[getVectorPosFromUniqueID(target.unitData.uniqueID)].getStatModifiersForUnit(target.unitData.uniqueID);
                int threatEnergy = target.unitData.getEnergy();
                // Energy gained next turn is counted, since a threat acts after this unit.
                threatEnergy += target.unitData.focusGain;
                List<string> threatSkills = target.unitData.getSkills(false, false);
                for(int i = 0; i < threatSkills.Count; i++){
                  if(threatEnergy >= Util.getSkillCost(threatSkills[i], target.unitData)){
                    Attack threatSkill = Util.getSkillData(threatSkills[i]);
                    if(threatSkill.element != "Shield"){
                      int minRange = threatSkill.minRange;
                      int maxRange = getModifiedRange(threatSkill.maxRange, threatSkill.skillName, target.unitData);
                      int reach = maxRange + target.unitData.stats["Speed"];
                      if(distToThreat <= reach){
                        int baseDmg = Util.getBaseDmg(threatSkill.skillName, target.unitData, threatStatModifiers);
                        int atkTileElevation = Mathf.RoundToInt((maxRange - minRange) * 0.5f);
                        int finalDmg = Util.calculateDamage(baseDmg, atkTileElevation, 0, threatSkill, target.unitData, unitData, spaceStatModifiers, "None", doesSkillCauseHeavy(threatSkill), true);
                        // Any ranged damaging skill marks the unit as threatened at range, which
                        // lowers the value of cover behind it.
                        if(maxRange > 1 && finalDmg > 0){
                          threatenedAtRange = true;
                        }
                        float threat = 1f * finalDmg / unitData.getHealth();
                        if(threat >= 1f){
                          threat *= currAI.lethalCounterConstant;
                        }
                        foreach(StatusEffect effect in threatSkill.statusEffects){
                          threat += -1f * Util.getStatusEffectValue(effect.name, unitData);
                        }
                        if(threat > maxThreat){
                          maxThreat = threat;
                        }
                      }
                    }
                  }
                }
              }
              string dirToThreat = Util.getFacingDirectionFromCoords(unitData.coords[0], unitData.coords[1], target.unitData.coords[0], target.unitData.coords[1], false);
              addToDirScores(dirScores, maxThreat, dirToThreat);
            }
          }

          //cover behind the unit makes facing away from it more attractive
          foreach(PotentialMove dirScore in dirScores){
            List<int> adjacent = Util.getAdjacentCoords(unitData.coords, dirScore.skillName, bFieldWidth, bFieldHeight);
            string oppositeDir = Util.getOppositeFacing(dirScore.skillName);
            if(adjacent != null){
              int adjacentPos = getVectorPosFromCoords(adjacent[0], adjacent[1]);
              if(adjacentPos > -1){
                // A wall behind gives +100 to the opposite facing and an off-board edge +999, so
                // those almost always win. Fly-only cover and allies give smaller bonuses that
                // grow when there is no ranged threat. An elevation of exactly one step higher
                // subtracts 1.
                if(battlefieldScript.isWallOnSpace(adjacentPos, false)){
                  addToDirScores(dirScores, 100f, oppositeDir);
                }else{
                  bool hasFlyOnlyHere = battlefieldScript.isFlyOnlyObjOnSpace(adjacentPos);
                  bool hasAllyHere = battlefieldScript.isAllyOnSpace(adjacentPos, unitData.unitArmy, -1);
                  if(hasFlyOnlyHere){
                    addToDirScores(dirScores, 0.05f, oppositeDir);
                    if(!threatenedAtRange){
                      addToDirScores(dirScores, 0.3f, oppositeDir);
                    }
                  }else if(battlefieldScript.isFlyOnlySpace(adjacentPos)){
                    addToDirScores(dirScores, 0.05f, oppositeDir);
                    if(!threatenedAtRange){
                      addToDirScores(dirScores, 0.3f, oppositeDir);
                    }
                  }
                  if(hasAllyHere){
                    addToDirScores(dirScores, 0.1f, oppositeDir);
                    if(!threatenedAtRange){
                      addToDirScores(dirScores, 0.5f, oppositeDir);
                    }
                  }
                  int adjacentElev = battlefieldScript.getElevOnSpace(adjacentPos, false);
                  if(battlefieldScript.getElevAtCoords(adjacent[0], adjacent[1], false) == adjacentElev + 1){
                    addToDirScores(dirScores, -1f, oppositeDir);
                  }
                }
              }
            }else{
              addToDirScores(dirScores, 999f, oppositeDir);
            }
          }

          // Scores are sorted ascending, so index 3 is the highest-scoring of the four directions.
          dirScores = dirScores.OrderBy(entry => entry.moveValue).ToList();
          idealRotation = dirScores[3].skillName;
        }
      }
      return idealRotation;
    }

    //----------------------------------------------------
    private List<PotentialMove> addToDirScores(List<PotentialMove> dirScores, float addValue, string toDir){
      // Adds to the first entry matching the direction and returns the same list. Unknown
      // direction names change nothing.
      foreach(PotentialMove dirScore in dirScores){
        if(dirScore.skillName == toDir){
          dirScore.moveValue += addValue;
          break;
        }
      }
      return dirScores;
    }

    //----------------------------------------------------
    private int findDistanceToSelf(List<int> destination, LoadedCharacter unitData){
      return Util.getDistBetweenCoords(destination[0], destination[1], unitData.coords[0], unitData.coords[1]);
    }

    //----------------------------------------------------
    private int findDistanceToClosestAlliedHealer(List<int> destination, LoadedCharacter unitData){
      // Returns the distance to the nearest allied healer other than the unit itself, ignoring any
      // at distance 0. It returns 9999 when none qualifies.
      int closestDist = 9999;
      for(int i = 0; i < alliedHealers.Count; i++){
        if(alliedHealers[i] != unitData.uniqueID){
          LoadedCharacter healer = getUnitData(alliedHealers[i]);
          if(healer.coords != null){
            int dist = Util.getDistBetweenCoords(destination[0], destination[1], healer.coords[0], healer.coords[1]);
            if(dist > 0 && dist < closestDist){
              closestDist = dist;
            }
          }
        }
      }
      return closestDist;
    }

    //----------------------------------------------------
    private List<int> convertLongRangeDestToShortTermDest(LoadedCharacter unitData, List<int> destination, int swimSteps, bool ignoreAllies = false){
      // Finds a full path to the destination and walks its first `steps` moves. It returns [y, x,
      // stepsTaken, fullPathLength], or null when there is no path or no step can be taken. When
      // allies are ignored, the path may cross characters, so the walk stops before an occupied
      // space. For example, 4 steps on a 10-step path blocked at step 3 gives stepsTaken 2.
      List<int> shortTermDest = null;
      int unitArmy = unitData.unitArmy;
      List<SpaceRow> allDests = MoveMap.findMoveableSpots(bFieldWidth, bFieldHeight, largerDimension * 2, unitData.moveType, unitData.coords[0], unitData.coords[1], unitData.category, unitArmy, units, terrain, false, getArmyInfo(unitArmy), ignoreAllies);
      int steps = unitData.getSteps();
      if(unitData.moveType == "Swimming"){
        // Swimmers use the caller's step count: 1 from findSwimToSpot and 0 from retreat and
        // advance scoring.
        steps = swimSteps;
      }
      MoveData moveData = new MoveData(unitData, unitData.coords, allDests, steps, -1, -1, -1);
      MoveSequenceGenerator moveSeqGenerator = new MoveSequenceGenerator();
      moveSeqGenerator.passData(battlefieldScript, moveData, destination[0], destination[1], destination[2], 0, null);
      if(moveSeqGenerator.findMovesSequence()){
        int fullSeqLength = moveSeqGenerator.movesSeq.Count;
        shortTermDest = Util.cloneIntList(unitData.coords);
        // Slot 2 is reused to count steps taken, replacing the elevation copied from coords.
        shortTermDest[2] = 0;//steps taken
        for(int i = 0; i < steps; i++){
          if(i < moveSeqGenerator.movesSeq.Count){
            List<int> step = Util.getValFromMove(moveSeqGenerator.movesSeq[i]);
            bool blocked = false;
            if(ignoreAllies){
              blocked = battlefieldScript.isCharOnCoords(new List<int>(){shortTermDest[0] + step[0], shortTermDest[1] + step[1]});
            }
            if(blocked){
              break;
            }
            shortTermDest[0] += step[0];
            shortTermDest[1] += step[1];
            shortTermDest[2]++;
          }
        }
        shortTermDest.Add(fullSeqLength);
        if(shortTermDest[2] == 0){
          shortTermDest = null;
        }
      }
      return shortTermDest;
    }

    //----------------------------------------------------
    private List<List<int>> getBarriersToLongRangeDest(LoadedCharacter unitData, List<int> destination){
      // Gathers path candidates to the destination as if destructible objects were absent. It
      // makes six attempts at the destination's move value and six more at value + 2, then drops
      // duplicates. Each path is walked and every solid space holding a blocking object is
      // recorded; only objects whose moveType is neither All nor Open count.
      int destMoveVal = destination[2];
      List<List<int>> barriers = new List<List<int>>();
      List<SpaceRow> allDests = MoveMap.findMoveableSpots(bFieldWidth, bFieldHeight, largerDimension * 2, unitData.moveType, unitData.coords[0], unitData.coords[1], unitData.category, unitData.unitArmy, units, terrain, true, getArmyInfo(unitData.unitArmy), false);
      MoveData moveData = new MoveData(unitData, unitData.coords, allDests, unitData.getSteps(), -1, -1, -1);
      MoveSequenceGenerator moveSeqGenerator = new MoveSequenceGenerator();
      List<List<string>> paths = new List<List<string>>();

      moveSeqGenerator.passData(battlefieldScript, moveData, destination[0], destination[1], destMoveVal, 0, null);
      for(int i = 0; i < 6; i++){
        if(moveSeqGenerator.findMovesSequence()){
          paths.Add(Util.cloneStringList(moveSeqGenerator.movesSeq));
        }
      }
      moveSeqGenerator.passData(battlefieldScript, moveData, destination[0], destination[1], destMoveVal + 2, 0, null);
      for(int i = 0; i < 6; i++){
        if(moveSeqGenerator.findMovesSequence()){
          paths.Add(Util.cloneStringList(moveSeqGenerator.movesSeq));
        }
      }
      paths = Util.cullDuplicateStringLists(paths);

      //walk each path and note spaces blocked by objects
      for(int i = 0; i < paths.Count; i++){
        List<int> pathCoords = Util.cloneIntList(unitData.coords);
        pathCoords[2] = 0;
        List<string> path = paths[i];
        for(int j = 0; j < path.Count; j++){
          List<int> step = Util.getValFromMove(path[j]);
          pathCoords[0] += step[0];
          pathCoords[1] += step[1];
          pathCoords[2]++;
          int spacePos = getVectorPosFromCoords(pathCoords[0], pathCoords[1]);
          if(terrain[spacePos].phase == "solid" && units[spacePos].Count > 0){
            for(int k = 0; k < units[spacePos].Count; k++){
              if(units[spacePos][k].category == "object" && units[spacePos][k].moveType != "All" && units[spacePos][k].moveType != "Open"){
                barriers.Add(Util.cloneIntList(pathCoords));
                break;
              }
            }
          }
        }
      }
      return barriers;
    }

    //----------------------------------------------------
    private bool checkSelfMove(int atkY, int atkX, string unitMoveType, int startY, int startX, string direction, Attack skillData, bool pullTarget){
      // Returns true when the attacker's own movement for a self-move skill is blocked. The walk
      // goes from the start toward the attack tile and stops one short unless the skill moves with
      // its target. For example, a tile 3 away without moveWithTarget needs 2 clear steps. A pull
      // is also blocked when fewer than |knockback| steps were possible.
      bool blocked = false;
      int distance = Util.getDistBetweenCoords(atkY, atkX, startY, startX);
      if(!skillData.moveWithTarget){
        distance--;
      }
      Logger.Log("  " + direction + " from " + startY.ToString() + "," + startX.ToString() + " to " + atkY.ToString() + "," + atkX.ToString() + ", distance = " + distance.ToString() + ", " + skillData.skillName + " is moveWithTarget? " + skillData.moveWithTarget.ToString());

      List<int> currCoords = new List<int>(){startY, startX};
      int startElev = battlefieldScript.getElevAtCoords(startY, startX, false);
      int stepsTaken = 0;
      while(distance > 0){
        List<int> nextCoords = Util.getAdjacentCoords(currCoords, direction, bFieldWidth, bFieldHeight);
        if(nextCoords == null){
          break;
        }
        // getAdjacentCoords may return the same space. Only a real change counts as a step;
        // otherwise the walk stops.
        if(nextCoords[0] != currCoords[0] || nextCoords[1] != currCoords[1]){
          List<int> beyondCoords = Util.getAdjacentCoords(nextCoords, direction, bFieldWidth, bFieldHeight);
          // Each step is checked against the starting elevation and the space beyond it, so a
          // blocked step ends the walk as blocked.
          if(battlefieldScript.checkSpace(nextCoords, beyondCoords, unitMoveType, startElev, direction, distance, "Normal", true, false, false)){
            currCoords = Util.cloneIntList(nextCoords);
            distance--;
            stepsTaken++;
          }else{
            blocked = true;
            break;
          }
        }else{
          break;
        }
      }
      if(pullTarget && stepsTaken < Mathf.Abs(skillData.knockback)){
        blocked = true;
      }
      return blocked;
    }

    //----------------------------------------------------
    private DamageInfo getKnockbackResults(LoadedCharacter unitData, Attack skillData, string facing, int startPos){
      // Only non-flying characters are moved by knockback. The damage is that of the final landing
      // space, with fall damage measured from the original space.
      DamageInfo damageInfo = new DamageInfo();
      if(unitData.category == "character" && unitData.moveType != "Flying"){
        List<List<int>> knockbackPath = battlefieldScript.getKnockbackPath(unitData.moveType, unitData.category, unitData.coords, facing, Mathf.Abs(skillData.knockback), skillData.extraData, 0, 0, unitData.uniqueID, unitData.uniqueID, skillData.shakeDuration, skillData.shakeMagnitude, false, false, unitData.isItemSack);
        if(knockbackPath.Count > 0){
          int endY = knockbackPath[knockbackPath.Count - 1][0];
          int endX = knockbackPath[knockbackPath.Count - 1][1];
          int endPos = getVectorPosFromCoords(endY, endX);
          damageInfo = getSpaceDamage(endPos, unitData, startPos);
        }
      }
      return damageInfo;
    }

    //----------------------------------------------------
    private DamageInfo getSpaceDamage(int spacePos, LoadedCharacter unitData, int startPos){
      // Terrain damage applies unless a bridge or fly-only object covers the space; it is resisted
      // as an attack with neutral back and side multipliers. When start and end differ and the
      // landing is lower, fall damage is added and its status effects replace any others.
      DamageInfo damageInfo = new DamageInfo();
      int spaceDamage = terrain[spacePos].damage;
      string spaceElement = terrain[spacePos].element;
      if(spaceDamage != 0 && !battlefieldScript.isBridgeOnSpace(spacePos) && !battlefieldScript.isFlyOnlyObjOnSpace(spacePos)){
        Attack spaceAttack = new Attack(null);
        spaceAttack.element = spaceElement;
        spaceAttack.backstabMultiplier = 1f;
        spaceAttack.sidestabMultiplier = 1f;
        damageInfo.amount = Util.calculateDamage(spaceDamage, 0, 0, spaceAttack, null, unitData, null, "None", false, true);
      }
      if(spacePos != startPos && startPos > -1){
        int fallHeight = battlefieldScript.getNonAbsElevDiffSpaces(startPos, spacePos);
        if(fallHeight > 0){
          DamageInfo fallDamage = Util.getFallDamage(unitData, fallHeight);
          damageInfo.amount += fallDamage.amount;
          damageInfo.statusEffects = fallDamage.statusEffects;
        }
      }
      return damageInfo;
    }

    //----------------------------------------------------
    private int getStatusEffectDamage(LoadedCharacter unitData){
      // Burning and Poisoned each deal their power as a percentage of max Health, after
      // resistance. For example, power 10 with Health 30 gives 3 before resistance.
      int totalDamage = 0;
      if(unitData.hasStatus("Burning", -1)){
        Attack burnAttack = new Attack(null);
        burnAttack.element = "Heat";
        burnAttack.backstabMultiplier = 1f;
        burnAttack.sidestabMultiplier = 1f;
        int burnDmg = Mathf.RoundToInt(unitData.getStatusEffectPower("Burning") * 0.01f * unitData.stats["Health"]);
        totalDamage += Util.calculateDamage(burnDmg, 0, 0, burnAttack, null, unitData, null, "None", false, true);
      }
      if(unitData.hasStatus("Poisoned", -1)){
        Attack poisonAttack = new Attack(null);
        poisonAttack.element = "Poison";
        poisonAttack.backstabMultiplier = 1f;
        poisonAttack.sidestabMultiplier = 1f;
        int poisonDmg = Mathf.RoundToInt(unitData.getStatusEffectPower("Poisoned") * 0.01f * unitData.stats["Health"]);
        totalDamage += Util.calculateDamage(poisonDmg, 0, 0, poisonAttack, null, unitData, null, "None", false, true);
      }
      return totalDamage;
    }

    //----------------------------------------------------
    private bool doesSkillCauseHeavy(Attack skillData){
      bool causesHeavy = false;
      foreach(StatusEffect effect in skillData.statusEffects){
        if(effect.name == "Heavy"){
          causesHeavy = true;
          break;
        }
      }
      return causesHeavy;
    }

    //----------------------------------------------------
    private int getModifiedRange(int baseMaxRange, string atkName, LoadedCharacter unitData){
      // ModSkillRange operations apply first, then RangeBonus, but only to skills whose base range
      // exceeds 1, so melee reach is never extended.
      int modifiedRange = baseMaxRange;
      if(unitData.hasTag("ModSkillRange", atkName, "", false)){
        List<UnitTag> tags = unitData.getTags("ModSkillRange", atkName, "", false);
        for(int i = 0; i < tags.Count; i++){
          for(int j = 0; j < tags[i].operations.Count; j++){
            modifiedRange = Util.operate(tags[i].operations[j], modifiedRange);
          }
        }
      }
      if(baseMaxRange > 1 && unitData.hasTag("RangeBonus", atkName, "", false)){
        List<UnitTag> tags = unitData.getTags("RangeBonus", atkName, "", false);
        for(int i = 0; i < tags.Count; i++){
          for(int j = 0; j < tags[i].operations.Count; j++){
            modifiedRange = Util.operate(tags[i].operations[j], modifiedRange);
          }
        }
      }
      return modifiedRange;
    }

    //----------------------------------------------------
    private List<int> getReticlePositions(int atkTileY, int atkTileX, int patternSize, List<List<string>> reticlePattern){
      // Lays a square pattern of the given size centered on the attack tile and returns the
      // positions of cells marked "1". For example, size 3 at (5, 5) covers rows and columns 4 to
      // 6. Off-board cells are skipped, but the pattern index still advances, so the alignment
      // holds at edges.
      List<int> positions = new List<int>();
      int minY = atkTileY - Mathf.FloorToInt(patternSize * 0.5f);
      int maxY = atkTileY + Mathf.FloorToInt(patternSize * 0.5f);
      int minX = atkTileX - Mathf.FloorToInt(patternSize * 0.5f);
      int maxX = atkTileX + Mathf.FloorToInt(patternSize * 0.5f);
      int patternCol = 0;
      int patternRow = 0;
      for(int y = minY; y < maxY + 1; y++){
        for(int x = minX; x < maxX + 1; x++){
          if(y >= 0 && y < bFieldHeight && x >= 0 && x < bFieldWidth && reticlePattern[patternRow][patternCol] == "1"){
            positions.Add(getVectorPosFromCoords(y, x));
          }
          patternCol++;
        }
        patternRow++;
        patternCol = 0;
      }
      return positions;
    }

    //----------------------------------------------------
    public int getVectorPosFromCoords(int yCoord, int xCoord){
      // Row-major index: for example, width 10 and (2, 3) give 23. Off-board coordinates give -1,
      // which callers treat as no space.
      int spacePos = -1;
      if(yCoord > -1 && yCoord < bFieldHeight && xCoord > -1 && xCoord < bFieldWidth){
        spacePos = yCoord * bFieldWidth + xCoord;
      }
      return spacePos;
    }

    //----------------------------------------------------
    private LoadedCharacter getCharacterOnSpace(int spacePos){
      // Returns the first character on the space, or null for empty or off-board spaces.
      LoadedCharacter character = null;
      if(spacePos > -1 && units[spacePos].Count > 0){
        for(int i = 0; i < units[spacePos].Count; i++){
          if(units[spacePos][i].category == "character"){
            character = units[spacePos][i];
            break;
          }
        }
      }
      return character;
    }

    //----------------------------------------------------
    private LoadedCharacter getObjectOnSpace(int spacePos){
      // Returns the first unit in category "object", so characters, bridges and sacks of other
      // categories are passed over.
      LoadedCharacter obj = null;
      if(spacePos > -1 && units[spacePos].Count > 0){
        for(int i = 0; i < units[spacePos].Count; i++){
          if(units[spacePos][i].category == "object"){
            obj = units[spacePos][i];
            break;
          }
        }
      }
      return obj;
    }

    //----------------------------------------------------
    private LoadedCharacter getTopTargetDataOnSpace(int spacePos){
      // Ranks the units on a space as character, then object, then bridge. It returns the first
      // after a stable sort, so ties keep stacking order.
      LoadedCharacter topTarget = null;
      if(spacePos > -1){
        List<LoadedCharacter> unitsOnSpace = units[spacePos];
        if(unitsOnSpace.Count > 0){
          List<SortableListEntry> sortedUnits = new List<SortableListEntry>();
          for(int i = 0; i < unitsOnSpace.Count; i++){
            LoadedCharacter unit = unitsOnSpace[i];
            SortableListEntry entry = new SortableListEntry();
            entry.unitData = unit;
            if(unit.category == "character"){
              entry.val = 0;
            }else if(unit.category == "object"){
              entry.val = 1;
            }else if(unit.category == "bridge"){
              entry.val = 2;
            }
            sortedUnits.Add(entry);
          }
          sortedUnits = sortedUnits.OrderBy(entry => entry.val).ToList();
          if(sortedUnits.Count > 0){
            topTarget = sortedUnits[0].unitData;
          }
        }
      }
      return topTarget;
    }

    //----------------------------------------------------
    private void processMoves(){
      // Needs a non-empty list. Every caller checks the count first, since the head entry is read
      // without a check.
      Logger.Log("running processMoves(); allViableMoves.Count = " + allViableMoves.Count.ToString() + "; executeUponCompletion = " + executeUponCompletion.ToString());

      for(int i = 0; i < allViableMoves.Count; i++){
        // Random jitter between 0 and unpredictabilityConstant lets near-equal moves trade places
        // from turn to turn; 0 makes the choice deterministic.
        allViableMoves[i].moveValue += Random.Range(0f, currAI.unpredictabilityConstant);
      }

      //sort ordered candidates by desirability
      allViableMoves = allViableMoves.OrderByDescending(move => move.moveValue).ToList();

      Logger.Log("---- << TOP 10 MOVES >> ----");
      for(int i = 0; i < allViableMoves.Count; i++){
        if(i < 10){
          PotentialMove candidate = allViableMoves[i];
          if(candidate.moveToCoords != null && candidate.skillName != null && candidate.itemID > -1){
            Logger.Log(i.ToString() + ": [" + candidate.moveValue.ToString() + "] " + candidate.unitName + " (unit " + candidate.unitID.ToString() + ") use item " + candidate.itemID.ToString() + ", move to " + candidate.moveToCoords[0].ToString() + "," + candidate.moveToCoords[1].ToString() + " and use skill " + candidate.skillName + " at " + candidate.targetingCoords[0].ToString() + "," + candidate.targetingCoords[1].ToString());
          }else if(candidate.moveToCoords != null && candidate.skillName != null){
            Logger.Log(i.ToString() + ": [" + candidate.moveValue.ToString() + "] " + candidate.unitName + " (unit " + candidate.unitID.ToString() + ") to " + candidate.moveToCoords[0].ToString() + "," + candidate.moveToCoords[1].ToString() + " and use skill " + candidate.skillName + " at " + candidate.targetingCoords[0].ToString() + "," + candidate.targetingCoords[1].ToString());
          }else if(candidate.itemID > -1 && candidate.skillName != null){
            Logger.Log(i.ToString() + ": [" + candidate.moveValue.ToString() + "] " + candidate.unitName + " (unit " + candidate.unitID.ToString() + ") use item " + candidate.itemID.ToString() + " and use skill " + candidate.skillName + " at " + candidate.targetingCoords[0].ToString() + "," + candidate.targetingCoords[1].ToString());
          }else if(candidate.itemID > -1 && candidate.moveToCoords != null){
            Logger.Log(i.ToString() + ": [" + candidate.moveValue.ToString() + "] " + candidate.unitName + " (unit " + candidate.unitID.ToString() + ") use item " + candidate.itemID.ToString() + " ] and move to " + candidate.moveToCoords[0].ToString() + " , " + candidate.moveToCoords[1].ToString());

          }else if(candidate.moveToCoords != null){
            Logger.Log(i.ToString() + ": [" + candidate.moveValue.ToString() + "] " + candidate.unitName + " (unit " + candidate.unitID.ToString() + ") move to " + candidate.moveToCoords[0].ToString() + " , " + candidate.moveToCoords[1].ToString());
          }else{
            Logger.Log(i.ToString() + ": [" + candidate.moveValue.ToString() + "] " + candidate.unitName + " (unit " + candidate.unitID.ToString() + ") to stay put and use skill " + candidate.skillName + " at " + candidate.targetingCoords[0].ToString() + "," + candidate.targetingCoords[1].ToString());
          }
        }
      }

      PotentialMove bestOption = allViableMoves[0];

      if(bestOption.moveToCoords != null && bestOption.skillName != null){
        Logger.Log("best move [value " + bestOption.moveValue.ToString() + "]: " + bestOption.unitName + " (unit " + bestOption.unitID.ToString() + ") to " + bestOption.moveToCoords[0].ToString() + "," + bestOption.moveToCoords[1].ToString() + " and use " + bestOption.skillName + " at " + bestOption.targetingCoords[0].ToString() + "," + bestOption.targetingCoords[1].ToString());
      }else if(bestOption.moveToCoords != null){
        Logger.Log("best move [value " + bestOption.moveValue.ToString() + "]: " + bestOption.unitName + " (unit " + bestOption.unitID.ToString() + ") to " + bestOption.moveToCoords[0].ToString() + "," + bestOption.moveToCoords[1].ToString());
      }else{
        Logger.Log("best move [value " + bestOption.moveValue.ToString() + "]: " + bestOption.unitName + " (unit " + bestOption.unitID.ToString() + ") to stay put and use " + bestOption.skillName + " at " + bestOption.targetingCoords[0].ToString() + "," + bestOption.targetingCoords[1].ToString());
      }

      //set flag
      finishedInitialProcessing = true;
      finishedProcessingMoves = true;

      // If initiateAITurn already ran, the best move executes now. Otherwise initiateAITurn will
      // execute it when called.
      if(executeUponCompletion){//SET ON INITIAL INITIATEAITURN() CALL
        executeBestMove();
      }else{
        Logger.Log("   executeUponCompletion is false; waiting for an independent executeBestMove() call");
      }
    }

    //----------------------------------------------------
    public bool hasTurnInitiated(){
      return turnInitiated;
    }

    //----------------------------------------------------
    public void initiateAITurn(){
      // Called once per turn to start executing. If moves are ready, it executes at once. If
      // evaluation stalled while paused or inactive, it restarts after one second. Otherwise
      // processMoves executes when it finishes.
      Logger.Log("running initiateAITurn() in ComputerBrain_Battle; turnInitiated = " + turnInitiated.ToString());
      if(!turnInitiated){
        //move queue flag
        executeUponCompletion = true;

        turnInitiated = true;

        //if this gets called before processMoves() has finished computing the move, the process will start later on
        //otherwise we can grab and execute the max score move from the calced list
        if(finishedProcessingMoves){//SET IN PROCESSMOVES() 
          Logger.Log("   already finished processing moves; now executing the best one");
          executeBestMove();

        //this will only happen if player interrupts AI during a calc/move series, in which case we canned the determineNextMove() coroutine
        //to allow in turn AI consequences (enemy retaliation, energy regain, Conduit trigger for CPU, etc).
        //this passthrough means that waitToDetermineNextMove(1f) is going to get called twice -- once from the wrapped-up determineNextMove()
        //and once from here. so we now have to close the wait gate here.
        }else if(waitingToReactivateOrUnpause){
          Logger.Log("   haven't finished processing moves, but determineNextMove() isn't running; wait a second and try to restart");
          StopCoroutine(waitToDetermineNextMove(1f));
          StartCoroutine(waitToDetermineNextMove(1f));
        }else{
          Logger.Log("   haven't finished processing moves yet; will execute upon completion");
        }

      }else{
        Logger.Log("   already initiated turn--ignoring duplicate call");
      }
    }

    //----------------------------------------------------
    public void executeNextBestMove(){//this is how we move on in the move list in accordance with directions given by battlefieldScript!
      // Drops the head move and runs the next one without resetting the action flags, so phases
      // already marked done stay skipped for the new head.
      Logger.Log("running executeNextBestMove() in ComputerBrain_Battle; allViableMoves.Count = " + allViableMoves.Count.ToString());
      
      if(allViableMoves.Count > 0){
        allViableMoves.RemoveAt(0);
      }
      executeBestMove();
    }

    //----------------------------------------------------
    public void executeBestMove(){//this function runs the move item represented by 0 in allViableMoves  

      Logger.Log("running executeBestMove() in ComputerBrain_Battle; active = " + active.ToString() + ", paused = " + paused.ToString() + ", waitingToDetermineNextMove = " + waitingToDetermineNextMove.ToString());
      // Performs at most one phase of the head move per call, in a fixed order: item, move, sack,
      // skill, facing. Another call is needed for each following phase. When all apply phases are
      // done, the move is removed and a new round of scoring starts.
      if(active && !paused && !waitingToDetermineNextMove){//cost is to CPU process span
        if(allViableMoves.Count > 0){

          currentMove = allViableMoves[0];
          
          Logger.Log("   current unit = " + currentMove.unitID.ToString() + "; usedItem = " + usedItem.ToString() + "; movedUnit = " + movedUnit.ToString() + "; grabbedSack = " + grabbedSack.ToString() + "; usedUnitSkill = " + usedUnitSkill.ToString() + "; facedDefensively = " + facedDefensively.ToString());

          if(!usedItem && currentMove.itemID > -1){//fine for one item use per unit?
            Logger.Log("   unit " + currentMove.unitID.ToString() + " hasn't used an item yet yet--doing so");

            usedItem = true;
            battlefieldScript.selectNewUnitAI(currentMove.unitID);
            battlefieldScript.useItemForAI(currentMove.unitID, currentMove.itemID);
            return;

          }else if(!movedUnit && currentMove.moveToCoords != null){//two-step verifies that we've (1) moved and (2) are not going to move any further
            Logger.Log("   unit " + currentMove.unitID.ToString() + " hasn't moved yet--doing so");

            // If another character took the destination meanwhile, the move is dropped and scoring
            // reruns, so the unit can still act from where it stands.
            if(!battlefieldScript.isCharOnCoords(currentMove.moveToCoords)){//no unit moving from another space to this one has interrupted
              movedUnit = true;
              Logger.Log("   SETTING MOVEDUNIT TO TRUE!!!!!!");

              //grab and center on unit
              battlefieldScript.selectNewUnitAI(currentMove.unitID);
              battlefieldScript.moveToCoords(currentMove.unitID, currentMove.moveToCoords[0], currentMove.moveToCoords[1], false, true);

              // Faster unit animation settings use a faster camera pan toward the midpoint between
              // the unit and its destination.
              float panSpeed = 2f;
              if(Util.getUnitMoveSpeedLevel() > 3){
                panSpeed = 8f;
              }
              List<List<int>> coordsToAverage = new List<List<int>>();
              coordsToAverage.Add(getUnitData(currentMove.unitID).coords);
              coordsToAverage.Add(currentMove.moveToCoords);
              List<int> averageCoords = Util.averageCoords(coordsToAverage);
              battlefieldScript.panCamToCoords(averageCoords, battlefieldScript.getElevAtCoords(averageCoords[0], averageCoords[1], false), panSpeed);

            }else{//another unit beat us to the space, etc. just nullify the list item and recalc
              Logger.Log("   but wait--another character is now blocking this move! time to recalculate...");
              allViableMoves.RemoveAt(0);

              //set one-pass flags to false so unit can do everything again
              usedItem = false;
              movedUnit = false;
              grabbedSack = false;
              usedUnitSkill = false;
              facedDefensively = false;
              Logger.Log("   SETTING UNIT MOVE FLAGS TO FALSE as part of executeBestMove() due to blocked space!");
              determineNextMove(currAI.selectionMethod);
            }
          }else if(!grabbedSack && shouldGrabSack(currentMove.unitID)){//unit and priorly noted sack ought to line up (-1?)
            Logger.Log("   unit " + currentMove.unitID.ToString() + " hasn't grabbed a sack yet--doing so");

            grabbedSack = true;
            battlefieldScript.selectNewUnitAI(currentMove.unitID);
            battlefieldScript.grabItemSack(currentMove.unitID);
          }else if(!usedUnitSkill && currentMove.skillName != null){//used for actual move AND to make sure no skill at all is used
            Logger.Log("   unit " + currentMove.unitID.ToString() + " hasn't used skill yet--doing so");

            usedUnitSkill = true;

            battlefieldScript.selectNewUnitAI(currentMove.unitID);
            battlefieldScript.launchAIAttack(currentMove.unitID, currentMove.skillName, currentMove.targetingCoords);
          }else if(!facedDefensively && !currentMove.removeFromListAfter){//no attacks on this unit
            Logger.Log("   unit " + currentMove.unitID.ToString() + " hasn't rotated self defensively yet--doing so");

            facedDefensively = true;

            string idealRotation = getDefensiveRotation(currentMove.unitID);
            if(idealRotation != null){
              battlefieldScript.faceUnitByID(currentMove.unitID, idealRotation);
            }else{//skip
              executeBestMove();
            }
          }else{

            Logger.Log("   no move or skill left to execute for unit " + currentMove.unitID.ToString() + "--moving on to calculate next best move. removeFromListAfter = " + currentMove.removeFromListAfter.ToString());
            // Turn-ending and long-range moves retire the unit: it is grayed out and removed from
            // the army. The cursor drops only when the removed unit sat before it. For example,
            // removing index 0 with the cursor at 2 moves the cursor to 1, still on the same unit.
            if(currentMove.removeFromListAfter || currentMove.longRangeMove){
              battlefieldScript.grayOutUnit(currentMove.unitID);
              //remove into here so we don't have to remove it on a planned retreat
              for(int i = computerArmy.Count - 1; i >= 0; i--){
                if(currentMove.unitID == computerArmy[i].uniqueID){
                  computerArmy.RemoveAt(i);
                  if(i >= currUnitPos){
                    break;
                  }
                  currUnitPos--;
                  break;
                }
              }
              Logger.Log("   unit " + currentMove.unitID.ToString() + " removed from computerArmy; new army count = " + computerArmy.Count.ToString());
            }else{
              Logger.Log("   unit " + currentMove.unitID.ToString() + " left in computerArmy; removeFromListAfter = " + currentMove.removeFromListAfter.ToString());
            }
            allViableMoves.RemoveAt(0);//finished exe
            
            //set one-pass flags to false so unit can do everything again
            usedItem = false;
            movedUnit = false;
            grabbedSack = false;
            usedUnitSkill = false;
            facedDefensively = false;
            determineNextMove(currAI.selectionMethod);
            Logger.Log("   SETTING UNIT MOVE FLAGS TO FALSE as part of executeBestMove() due to exhausted actions!");

          }
        }else{
          Logger.Log("   no moves left in allViableMoves; prepping determineNextMove()");
          // With no moves left, unit-by-unit play advances to the next unit before rescoring.
          if(currAI.selectionMethod == "Unit By Unit"){
            currUnitPos++;
          }

          //set one-pass flags to false so unit can do everything again
          usedItem = false;
          movedUnit = false;
          grabbedSack = false;
          usedUnitSkill = false;
          facedDefensively = false;

          Logger.Log("   SETTING UNIT MOVE FLAGS TO FALSE as part of executeBestMove() due to no moves left!");
          determineNextMove(currAI.selectionMethod);

        }

      }else{
        Logger.Log("   not executing a move!");
      }
    }
    


    //PATH-GENERATING FUNCTIONS
    //-----------------------------------------------------------------------------------------------------

    //LONG-RANGE MOVEMENT GENERATOR
    //----------------------------------------------------
    private List<List<int>> findAllMovementDestinations(LoadedCharacter unitData, int minRange, int moveRange, bool ignoreDestructibleObjectsOnMap, bool ignoreAllies){
      // Returns [y, x, moveValue] for each reachable space whose move value is at least minRange;
      // negative values mark unreachable spaces.
      List<List<int>> moveableSpacesToReturn = new List<List<int>>();

      List<SpaceRow>  allDests = MoveMap.findMoveableSpots(bFieldWidth, bFieldHeight, moveRange, unitData.moveType, unitData.coords[0], unitData.coords[1], unitData.category, unitData.unitArmy, units, terrain, ignoreDestructibleObjectsOnMap, getArmyInfo(unitData.unitArmy), ignoreAllies);
      for(int i = 0; i < allDests.Count; i++){
        for(int j = 0; j < allDests[i].col.Count; j++){
          int moveVal = allDests[i].col[j].spaceVal;
          if(moveVal >= minRange){
            moveableSpacesToReturn.Add(new List<int>(){i, j, moveVal});
          }
        }
      }
      return moveableSpacesToReturn;
    }

    //----------------------------------------------------
    private List<List<int>> getCoordsWithEnemies(LoadedCharacter unitData, int minRange, int maxRange, ArmyInfo armyData){
      // Collects coordinates of non-allied target entries between minRange and maxRange. Entries
      // include objects and hidden units, since only alliance is checked.
      List<List<int>> spacesWithEnemies = new List<List<int>>();
      for(int i = 0; i < baseTargetValues.Count; i++){
        if(!baseTargetValues[i].isAnAlly){
          List<int> targetCoords = Util.cloneIntList(baseTargetValues[i].unitData.coords);
          int dist = Util.getDistBetweenCoords(targetCoords[0], targetCoords[1], unitData.coords[0], unitData.coords[1]);
          if(dist >= minRange && dist <= maxRange){
            spacesWithEnemies.Add(targetCoords);
          }
        }
      }
      return spacesWithEnemies;
    }

    //----------------------------------------------------
    private ArmyInfo getArmyInfo(int forArmyNum){
      // Returns the last entry with a matching number, or a new empty ArmyInfo when none matches.
      ArmyInfo targetArmy = new ArmyInfo();
      foreach(ArmyInfo entry in armyInfo){
        if(entry.num == forArmyNum){
          targetArmy = entry;
        }
      }
      return targetArmy;
    }

    //----------------------------------------------------
    private bool isAnAlly(int armyOfPotentialAlly, int armyToCheckAgainst){
      // Treats an army as allied with itself; otherwise it asks the second army's ArmyInfo.
      bool isAlly = false;
      if(armyOfPotentialAlly == armyToCheckAgainst){
        isAlly = true;
      }else{
        isAlly = getArmyInfo(armyToCheckAgainst).isAlly(armyOfPotentialAlly);
      }
      return isAlly;
    }

    //----------------------------------------------------
    private bool hasAttacks(LoadedCharacter unitData){
      // True once any non-Shield skill with range above 0 that affects Health either scales with
      // Psy or Strength, or has knockback.
      bool hasAttacks = false;
      List<string> skills = unitData.getSkills(false, false);
      foreach(string skillName in skills){
        Attack attack = Util.getSkillData(skillName);

        if(attack.element != "Shield" && attack.affects == "Health" && attack.maxRange > 0){
        
          if(attack.psyDmgFactor > 0f){
            Logger.Log(unitData.getName() + " possesses " + attack.skillName + ", an offensive Psy skill!");
            hasAttacks = true;
            break;
          }else if(attack.strengthDmgFactor > 0f){
            Logger.Log(unitData.getName() + " possesses " + attack.skillName + ", an offensive Strength skill!");
            hasAttacks = true;
            break;
          }else if(attack.knockback != 0){
            Logger.Log(unitData.getName() + " possesses " + attack.skillName + ", a skill with knockback!");
            hasAttacks = true;
            break;
          }

        }
      }
      if(!hasAttacks){
        Logger.Log(unitData.getName() + " possesses no offensive skills at all!");
      }
      return hasAttacks;
    }

    //----------------------------------------------------
    private bool isProtected(LoadedCharacter unitData){
        // Matches the unit's uniqueID against index 1 of each unitsToProtect entry.
        bool isProtected = false;
        foreach(List<int> block in unitsToProtect){
          if(unitData.uniqueID == block[1]){
            isProtected = true;
            break;
          }
        }
        return isProtected;
    }

    //----------------------------------------------------
    private bool shouldGrabSack(int uniqueID){//only issued for a unit that has found a sack within rng and advanced to it

        // True when a sack lies on the unit's current space, the unit holds fewer than 12 items
        // and it has not used Swim this turn.
        bool isGrabbed = false;
        int spacePos = getVectorPosFromUniqueID(uniqueID);

        int sackID = battlefieldScript.itemSackID(spacePos);

        if(sackID > -1){
          LoadedCharacter unit = getUnitData(uniqueID);
          if(unit.inventory.Count < 12 && !Util.isStringInList(unit.skillsUsed, "Swim")){
            isGrabbed = true;
          }
        }
        
        return isGrabbed;
    }

    //----------------------------------------------------
    public LoadedCharacter getUnitData(int uniqueID){
      // Returns an empty new LoadedCharacter when the unit is not found, never null, so callers
      // that read its fields get default values.
      LoadedCharacter unitData = new LoadedCharacter();
      int coordsIndex = getVectorPosFromUniqueID(uniqueID);
      if(coordsIndex > -1){
        int unitsIndex = getUnitFromUnitsSpace(coordsIndex, uniqueID);
        if(unitsIndex > -1){
          unitData = units[coordsIndex][unitsIndex];
        }else{
          Logger.Log("   unit " + uniqueID.ToString() + " not found");
        }
      }
      return unitData;
    }

    //----------------------------------------------------
    public void clearUnitMoves(int uniqueID){
      // Removes every move by this unit. If the head move was among them, the action flags are
      // reset and scoring reruns after two seconds.
      Logger.Log("running clearUnitMoves() in Computerbrain_Battle; uniqueID = " + uniqueID.ToString());
      bool endMove = false;
      battlefieldScript.endExecuteBestMoveAfterDelay();
      for(int i = allViableMoves.Count - 1; i >= 0; i--){
        if(allViableMoves[i].unitID == uniqueID){
          allViableMoves.RemoveAt(i);
          if(i == 0){
            endMove = true;
          }
        }
      }
      if(endMove){
        Logger.Log("   oops; unit " + uniqueID.ToString() + " is the current unit. Finding next best move not involving them!");

        //set one-pass flags to false so unit can do everything again
        usedItem = false;
        movedUnit = false;
        grabbedSack = false;
        usedUnitSkill = false;
        facedDefensively = false;
        Logger.Log("   SETTING UNIT MOVE FLAGS TO FALSE as part of clearUnitMoves()!");

        StopCoroutine(waitToDetermineNextMove(2f));
        StartCoroutine(waitToDetermineNextMove(2f));
      }
    }

    //----------------------------------------------------
    public void unitStunnedFrozenEtc(int uniqueID){//got a status effect preventing action in AI battlebrain
      // Drops the unit from the army, and also ends its turn through battlefieldScript if it owns
      // the head move. Its moves are then cleared as well.
      Logger.Log("running unitStunnedFrozenEtc() in Computerbrain_Battle; uniqueID = " + uniqueID.ToString());
      for(int i = computerArmy.Count - 1; i >= 0; i--){//remove from army
        if(computerArmy[i].uniqueID == uniqueID){
            computerArmy.RemoveAt(i);
        }
      }
      if(allViableMoves.Count > 0 && allViableMoves[0].unitID == uniqueID){
        battlefieldScript.endCharTurn(uniqueID);
      }
      clearUnitMoves(uniqueID);//remove any valuation from us b/c the select phase looks at this list first for current / next unit
    }

    //----------------------------------------------------
    public void removeUnit(int uniqueID){
      // Removes a defeated or removed unit from the shared board list, the target list, the army
      // and its moves, and the healer list. Every queued move that targets it is discarded too.
      Logger.Log("running removeUnit() in Computerbrain_Battle; uniqueID = " + uniqueID.ToString());

      //remove from umbrella list

      int coordsIndex = getVectorPosFromUniqueID(uniqueID);
      if(coordsIndex > -1){
        int unitsIndex = getUnitFromUnitsSpace(coordsIndex, uniqueID);
        if(unitsIndex > -1){
          units[coordsIndex].RemoveAt(unitsIndex);
        }else{
          Logger.Log("   unit not found; not in AI army or prob already removed");
        }
      }else{
        Logger.Log("   unit not found; not in AI army or prob already removed");
      }

      //remove from potential attackOption target lists
      for(int i = baseTargetValues.Count - 1; i >= 0; i--){
        if(baseTargetValues[i].uniqueID == uniqueID){
          baseTargetValues.RemoveAt(i);
          break;
        }
      }

      // Done before move pruning, so the unit's own head move is handled with its flag reset and
      // rescheduling.
      removeFromMovers(uniqueID);

      for(int i = alliedHealers.Count - 1; i >= 0; i--){
        if(alliedHealers[i] == uniqueID){
          alliedHealers.RemoveAt(i);
          Logger.Log("   unit removed from alliedHealers; alliedHealers.Count = " + alliedHealers.Count.ToString());
          break;
        }
      }

      for(int i = allViableMoves.Count - 1; i >= 0; i--){
        if(allViableMoves[i].targetsUnit(uniqueID)){
          Logger.Log("move by unit " + allViableMoves[i].unitID.ToString() + ", " + allViableMoves[i].unitName + ", tries to target this unit; removing move from list");
          allViableMoves.RemoveAt(i);
        }
      }

    }

    //----------------------------------------------------
    public void removeFromMovers(int uniqueID){
      // Removes the unit from the army and then its moves. An empty army counts as finished
      // processing. If the unit owned the head move, flags are reset and the whole list is
      // cleared. During combat it stops there; otherwise it reschedules scoring in two seconds and
      // returns.
      for(int i = computerArmy.Count - 1; i >= 0; i--){
        if(computerArmy[i].uniqueID == uniqueID){
          computerArmy.RemoveAt(i);
          Logger.Log("   unit removed from computerArmy; computerArmy.Count = " + computerArmy.Count.ToString());
          break;
        }
      }

      if(computerArmy.Count == 0){
        finishedProcessingMoves = true;
      }
      
      for(int i = allViableMoves.Count - 1; i >= 0; i--){
        if(allViableMoves[i].unitID == uniqueID){

          if(i == 0){//disable flags if the current unit has been wrapped up
            usedItem = false;
            movedUnit = false;
            grabbedSack = false;
            usedUnitSkill = false;
            facedDefensively = false;
            allViableMoves = new List<PotentialMove>();//clear remaining evaluations to finish loop early rather than make repetitive determineNextMove() calls
            Logger.Log("   SETTING UNIT MOVE FLAGS TO FALSE as part of removeUnit()!");

            if(battlefieldScript.inCombat){
              break;
            }

            StartCoroutine(waitToDetermineNextMove(2f));

            return;

          }
          allViableMoves.RemoveAt(i);
        }
      }
    }

    //----------------------------------------------------
    private int getVectorPosFromUniqueID(int uniqueID){
      // Returns the lowest space index holding the unit, or -1. The break exits only the inner
      // loop, so lower indices scanned later overwrite the result.
      int spacePos = -1;
      for(int i = units.Count - 1; i >= 0; i--){
        for(int j = units[i].Count - 1; j >= 0; j--){
          if(units[i][j].uniqueID == uniqueID){
            spacePos = i;
            break;
          }
        }
      }
      return spacePos;
    }

    //----------------------------------------------------
    private int getUnitFromUnitsSpace(int spacePos, int uniqueID){
      // Returns the unit's index within one space's stack, or -1 when it is not there. spacePos
      // must be a valid index.
      int foundIndex = -1;

      for(int i = units[spacePos].Count - 1; i >= 0; i--){
        if(units[spacePos][i].uniqueID == uniqueID){
         foundIndex = i;
         break;
        }
      }
      return foundIndex;
    }
}
