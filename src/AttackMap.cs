using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// All state is static and is overwritten by each findAttackableSpots call, so only one map can be
/// built at a time and the results share one attackableSpots list.
/// </summary>
public static class AttackMap {
    //the AttackMap object takes certain variables and uses them to create a matrix of weights for a unit (variables: move type, move distance, skill type, etc.)
    //the AttackMap matrix can then be used to make a MultiMap, which is a combination of all enemy AttackMaps

    //declare all variables as private, since we use many of them in both the AttackMap calculations and the later pathfinding
    private static int boardHeight, boardWidth, attackerYCoord, attackerXCoord, attackerArmy;

    //attackerMoveType determines which spaces the unit can move on, and whether there's anything that would hinder their movement
    private static string attackerMoveType;

    //as we calculate the AttackMap, we want to keep track of the unit's minimum and maximum ranges of action, which they can move to
    private static int minRange, maxRange, startRow, endRow, startCol, endCol;
    private static Attack skillData;

    //since the contents of individual spaces can affect movement and attacks (e.g. preventing flying enemies from going there, or unleashing traps), we need to keep track of units and terrain from the BattleController
    private static List<List<LoadedCharacter>> units;
    private static List<BattleSpace> boardTerrain;
    private static ControllerScript controllerScript;

    /// <summary>
    /// Returns a grid of boardHeight rows by boardWidth columns; only cells within maxRange
    /// (Manhattan) of the attacker get dist, valid, impassable and spaceVal set, the rest keep
    /// SpaceAtkRow defaults.
    /// </summary>
    public static List<SpaceAtkRow> findAttackableSpots(ControllerScript _controllerScript, int mapWidth, int mapHeight,
      int _minRange, int _maxRange, int attackerY, int attackerX, string _attackerMoveType, Attack _skillData, int fromArmy,
      List<List<LoadedCharacter>> _units, List<BattleSpace> _boardTerrain) {
        //set up our variables so we know what we're looking at
        boardWidth = mapWidth;
        boardHeight = mapHeight;
        minRange = _minRange;
        maxRange = _maxRange;
        attackerYCoord = attackerY;
        attackerXCoord = attackerX;
        attackerMoveType = _attackerMoveType;
        attackerArmy = fromArmy;
        skillData = _skillData;
        units = _units;
        boardTerrain = _boardTerrain;

        //free targeting allows a unit to target anywhere on the map, within skill range, instead of the constrained targeting that follows the "Q" or "plus-sign" shape
        freeTargeting = false;
        // Any targeting value other than exactly "constrained", including an empty string, counts
        // as free targeting.
        if (skillData.targeting != "constrained") {
            freeTargeting = true;
        }

        //some units ignore all impassability for the purpose of movement (like Minaclette's ally-warping skill)
        ignoreImpassables = false;
        if (skillData.extraData == "Teleport" || skillData.extraData == "Special") {
            ignoreImpassables = true;
        }

        //first, I note the specific region of the map that the unit can actually travel
        //then, I fill the identified region with SpaceVal variables based on terrain type and move type
        //finally, I ripple out from the attacker's position to add numbers and record which spaces are reachable by the unit
        startRow = attackerYCoord - maxRange;
        endRow = attackerYCoord + maxRange;
        if (startRow < 0) {
            startRow = 0;
        }
        if (endRow > boardHeight-1) {
            endRow = boardHeight-1;
        }
        //these var's above keep my SpaceVal search within bounds
        startCol = attackerXCoord - maxRange;
        endCol = attackerXCoord + maxRange;
        if (startCol < 0) {
            startCol = 0;
        }
        if (endCol > boardWidth-1) {
            endCol = boardWidth-1;
        }
        //these var's above keep the move-through-able regions within bounds

        createAttackableSpotsList();
        prepAIMap();
        fillAIMap();
        // The returned list is discarded; this step is run for the elevBonus it writes into
        // attackableSpots.
        getElevationBonuses();
        killMeleeWithBigElevDiffs();
        return attackableSpots;
    }

    private static void createAttackableSpotsList() {
        //the attackableSpots variable allows me to keep track of which parts of a map the unit can move around in, as well as allowing me to determine where to attack from
        attackableSpots = new List<SpaceAtkRow>();
        for (int a = 0; a < boardHeight; a++) {
            SpaceAtkRow newRow = new SpaceAtkRow();
            newRow.fillRow(boardWidth);
            attackableSpots.Add(newRow);
        }
    }

    //I run through each space on the map, add tiles based on their passability (eg, "land" and "lava" for a salamander), and fill the ones the unit can reach with valid "p"s
    public static void prepAIMap() {
        //set variable(s)
        bool removeFriendliesAsObstacles = false;
        if (skillData.element == "Move") {
            removeFriendliesAsObstacles = true;
        }

        int row, col;
        for (row = startRow; row < endRow+1; row++) {
            for (col = startCol; col < endCol+1; col++) {
                // Distance is used as the ripple step, so a cell at dist d can only be reached
                // through a neighbour at dist d-1.
                int rowDiff = Util.getDistBetweenCoords(attackerYCoord, attackerXCoord, row, col);
                int boardVectorPos = getVectorPosFromCoords(row, col);

                if (row == attackerYCoord && col == attackerXCoord) {
                    //if the coords are the source of our calculations and pathfinding, mark them with an "a"
                    attackableSpots[row].col[col].valid = "a";
                    attackableSpots[row].col[col].dist = 0;
                    attackableSpots[row].col[col].check = true;

                } else if (rowDiff <= maxRange) {
                    //if the row difference is less than the maximum range, there is a chance the unit can target the space
                    attackableSpots[row].col[col].dist = rowDiff;
                    attackableSpots[row].col[col].check = true;

                    //if the distance between attacker and target falls in the "Min Range - Max Range" bracket, mark the target as reachable/attackable
                    if (rowDiff >= minRange) {
                        attackableSpots[row].col[col].valid = "p";
                    }

                    //I need to check if a space is impassable based on its terrain type(s) and map content
                    if (!ignoreImpassables) {
                        string checkedPassability = boardTerrain[boardVectorPos].passability;

                        if (getNumOfRelevantUnitsAtCoords(row, col, "Impassables", removeFriendliesAsObstacles) > 0) {
                            attackableSpots[row].col[col].impassable = true;
                        } else {
                            if (checkedPassability == "None") {
                                attackableSpots[row].col[col].impassable = true;
                            }
                        }
                    }
                }

                //the elevation values for individual spaces are determined by the map's terrain - such as waterfalls being 0, and raised areas being 1
                //additionally, units (like bridges) can change a space's elevation, overriding what the terrain says
                int elev = boardTerrain[boardVectorPos].elevation;
                // A bridge's elevation replaces the terrain's; -1 from getBridgeElevation means no
                // bridge.
                int bridgeElev = getBridgeElevation(row, col);
                if (bridgeElev > -1) {
                    elev = bridgeElev;
                }
                attackableSpots[row].col[col].elev = elev;
            }
        }

        //if a space is surrounded by impassable spaces, none of which are closer to the attacker, it should be closed off as well
        for (int d = 0; d <= maxRange; d++) {
            for (row = startRow; row < endRow+1; row++) {
                for (col = startCol; col < endCol+1; col++) {
                    if (row >= 0 && row < boardHeight && col >= 0 && col < boardWidth) {
                        if (attackableSpots[row].col[col].check) {
                            // Without free targeting only the attacker's row and column are
                            // considered, giving the plus-sign shape.
                            if (row == attackerYCoord || col == attackerXCoord || freeTargeting) {
                                if (attackableSpots[row].col[col].dist == d) {
                                    for (int side = -1; side < 2; side += 2) {
                                        if (col+side >= 0 && col+side < attackableSpots[row].col.Count &&
                                            attackableSpots[row].col[col+side].dist == attackableSpots[row].col[col].dist-1 &&
                                            attackableSpots[row].col[col+side].impassable) {
                                            attackableSpots[row].col[col].impassable = true;
                                        }
                                        if (row+side >= 0 && row+side < attackableSpots.Count &&
                                            attackableSpots[row+side].col[col].dist == attackableSpots[row].col[col].dist-1 &&
                                            attackableSpots[row+side].col[col].impassable) {
                                            attackableSpots[row].col[col].impassable = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public static void fillAIMap() {
        //next, I ripple out from the attacker's coords, assigning "attackableSpots" values as I go
        bool spellIsPlacement = false;
        bool spellIsBridgePlacement = false;
        bool placeOnNonFlySpace = false;
        if (skillData.element == "Create") {
            spellIsPlacement = true;
            spellIsBridgePlacement = skillData.extraData.Contains("Bridge");
            if (!spellIsBridgePlacement) {
                placeOnNonFlySpace = true;
            }
        }

        for (int rowNum = 0; rowNum <= maxRange; rowNum++) {
            for (int row = startRow; row < endRow+1; row++) {
                for (int col = startCol; col < endCol+1; col++) {
                    if (row >= 0 && row < boardHeight && col >= 0 && col < boardWidth) {
                        if (attackableSpots[row].col[col].dist == rowNum) {
                            if (attackableSpots[row].col[col].valid == "a") {
                                // The attacker's own square only gets a spaceVal of 0 when
                                // minRange is 0, so self-targeting needs a minimum range of 0.
                                if (minRange < 1) {
                                    attackableSpots[row].col[col].spaceVal = 0;
                                }

                            } else if (row == attackerYCoord || col == attackerXCoord || freeTargeting) {
                                if (attackableSpots[row].col[col].check) {
                                    int vectorPos = getVectorPosFromCoords(row, col);
                                    bool spellIsVaildPlacement = true;
                                    if (spellIsPlacement) {
                                        if (spellIsBridgePlacement && getNumOfRelevantUnitsAtCoords(row, col, "Non-Item-Sacks") > 0) {
                                            //I don't allow for 'create bridge' spells to count target spaces with creator-killed bodies and weapons, so I needed to check for non-item sacks
                                            spellIsVaildPlacement = false;
                                        }
                                        if (getNumOfRelevantUnitsAtCoords(row, col, "Create Blockers") > 0) {
                                            spellIsVaildPlacement = false;
                                        }
                                    }

                                    if (spellIsVaildPlacement) {
                                        string checkedPassability = boardTerrain[vectorPos].passability;
                                        int numOfBridges = getNumOfRelevantUnitsAtCoords(row, col, "bridge");
                                        // Bridge placement needs a "Flying" space with no bridge
                                        // yet; other placements pass this test.
                                        if (spellIsBridgePlacement == false || checkedPassability == "Flying" && numOfBridges == 0) {
                                            //my placement checks are a bit confusing, but it essentially checks the following:
                                            //placement other than bridges can take place on all space categories
                                            //bridges can only be placed on Flying spaces that don't already have bridges
                                            if (placeOnNonFlySpace == false || checkedPassability == "All" || numOfBridges > 0) {
                                                //above condition checks for non-Fly spaces that already have bridges
                                                int num = attackableSpots[row].col[col].dist;
                                                // side takes the values -1 and then 1, so the
                                                // horizontal and vertical neighbours on both sides
                                                // are tried.
                                                for (int side = -1; side < 2; side += 2) {
                                                    //if any adjacent attackableSpots (within bounds) are closer to the attacker than this one, set the val and get out of each loop
                                                    //(I avoid setting a val on spaces that are *further away*, because this would potentially re-define better vals that have already been set)
                                                    if (row >= 0 && row < attackableSpots.Count && col+side >= 0 && col+side < attackableSpots[row].col.Count &&
                                                        attackableSpots[row].col[col+side].dist == num-1 && attackableSpots[row].col[col+side].impassable == false) {
                                                            // spaceVal counts up from minRange, so with minRange
                                                            // 2 a cell at dist 4 gets 2. Clearing check stops a
                                                            // later pass from overwriting it.
                                                            attackableSpots[row].col[col].spaceVal = num-minRange;
                                                            attackableSpots[row].col[col].check = false;
                                                            break;
                                                    } else if (row+side >= 0 && row+side < attackableSpots.Count && col >= 0 && col < attackableSpots[row+side].col.Count &&
                                                        attackableSpots[row+side].col[col].dist == num-1 && attackableSpots[row+side].col[col].impassable == false) {
                                                            attackableSpots[row].col[col].spaceVal = num-minRange;
                                                            attackableSpots[row].col[col].check = false;
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        //if I'm examining a movement range, I need to filter out/eliminate improper terrain types (and restrict spaces with friendlies)
        if (skillData.element == "Move") {
            for (int row = startRow; row < endRow+1; row++) {
                for (int col = startCol; col < endCol+1; col++) {
                    int vectorPos = getVectorPosFromCoords(row, col);
                    if (row >= 0 && row < boardHeight && col >= 0 && col < boardWidth) {
                        //condition checks that the coords are within the board
                        string checkedPassability = boardTerrain[vectorPos].passability;
                        int numOfBridges = getNumOfRelevantUnitsAtCoords(row, col, "bridge");
                        int numOfAllies = getNumOfRelevantUnitsAtCoords(row, col, "character");
                        int numOfImpassables = getNumOfRelevantUnitsAtCoords(row, col, "Impassables", true);
                        int numOfFlyOnly = getNumOfRelevantUnitsAtCoords(row, col, "FlyOnlyObjs");

                        //all this checks for is whether the space is has units in the way, or has a terrain type our unit CAN'T go on
                        if ((numOfAllies > 0 && skillData.extraData != "Special") || numOfImpassables > 0) {
                            attackableSpots[row].col[col].spaceVal = -1;
                        } else if (attackerMoveType == "Swimming") {
                            // Swimmers may use liquid spaces and "All" spaces; on a non-liquid
                            // "All" space, a fly-only object blocks them.
                            if (boardTerrain[vectorPos].phase != "liquid" && checkedPassability != "All") {
                                attackableSpots[row].col[col].spaceVal = -1;
                            } else if (boardTerrain[vectorPos].phase != "liquid" && numOfFlyOnly > 0) {
                                attackableSpots[row].col[col].spaceVal = -1;
                            }
                        } else if (skillData.extraData == "Parabolic" || skillData.extraData == "Teleport") {
                            // For Parabolic and Teleport moves, a fly-only object on the space
                            // also makes it usable.
                            if (checkedPassability != "All" && checkedPassability != attackerMoveType && numOfBridges == 0 && numOfFlyOnly == 0) {
                                attackableSpots[row].col[col].spaceVal = -1;
                            }
                        } else {
                            if (checkedPassability != "All" && checkedPassability != attackerMoveType && numOfBridges == 0) {
                                attackableSpots[row].col[col].spaceVal = -1;
                            }
                        }
                    }
                }
            }
        } else if (skillData.element == "Create") {
            //we also need to check for valid terrain if we're examining a constructive spell range
            for (int row = startRow; row < endRow+1; row++) {
                for (int col = startCol; col < endCol+1; col++) {
                    int vectorPos = getVectorPosFromCoords(row, col);
                    if (row >= 0 && row < boardHeight && col >= 0 && col < boardWidth) {
                        string checkedPassability = boardTerrain[vectorPos].passability;
                        int numOfBridges = getNumOfRelevantUnitsAtCoords(row, col, "bridge");

                        if (skillData.extraData == "BridgePlacement") {
                            if (checkedPassability != "Flying" || numOfBridges > 0) {
                                attackableSpots[row].col[col].spaceVal = -1;
                            }
                        } else if (skillData.extraData == "ObjPlacement") {
                            if (checkedPassability != "All" && numOfBridges == 0) {
                                attackableSpots[row].col[col].spaceVal = -1;
                            }
                        }
                    }
                }
            }
        }
    }

    //Elevation bonuses increase or decrease the damage a weapon does based on the difference in elevation between the striker and the target
    //This can make it easier to defeat enemies on high ground with range weapons, or make it easy to swat out those pesky little melee enemies
    private static List<List<int>> elevationBonuses = new List<List<int>>();
    public static List<List<int>> getElevationBonuses() {
        elevationBonuses = new List<List<int>>();

        // For Create, Move and Shield skills no elevBonus is written and the SpaceAtkRow defaults
        // stay in place.
        if (skillData.element != "Create" && skillData.element != "Move" && skillData.element != "Shield") {
            if (attackerYCoord >= 0 && attackerYCoord < boardHeight && attackerXCoord >= 0 && attackerXCoord < boardWidth) {
                int fromBoardVectorPos = getVectorPosFromCoords(attackerYCoord, attackerXCoord);
                int attackerElev = getBridgeElevation(attackerYCoord, attackerXCoord);
                if (attackerElev == -1) {
                    attackerElev = boardTerrain[fromBoardVectorPos].elevation;
                }

                for (int row = 0; row < attackableSpots.Count; row++) {
                    for (int col = 0; col < attackableSpots[row].col.Count; col++) {
                        //find the elevation value of all reachable and attackable spaces on the map, representing the elevation value of the square itself, 0 - whatever
                        int targetElev = attackableSpots[row].col[col].elev;
                        // elevBonus is positive when the attacker is higher; for example, attacker
                        // at 2 and target at 0 gives +2.
                        attackableSpots[row].col[col].elevBonus = attackerElev - targetElev;
                    }
                }
            }
        }

        return elevationBonuses;
    }

    public static void killMeleeWithBigElevDiffs() {
        if (skillData.element != "Create") {
            if (skillData.element != "Move" || skillData.extraData == "Normal" || skillData.extraData == "Swimming") {
                // This applies only to skills with maxRange below 2 used by Land or Swimming
                // units, and only to the four squares next to the attacker.
                if (attackerYCoord >= 0 && attackerYCoord < boardHeight && attackerXCoord >= 0 && attackerXCoord < boardWidth && skillData.maxRange < 2) {
                    if (attackerMoveType == "Land" || attackerMoveType == "Swimming") {
                        for (int row = 0; row < attackableSpots.Count; row++) {
                            for (int col = 0; col < attackableSpots[row].col.Count; col++) {
                                //ensure we're not examining the square we're standing on -- only neighbors
                                if ((Mathf.Abs(attackerYCoord-row) == 1 && Mathf.Abs(attackerXCoord-col) == 0) ||
                                    (Mathf.Abs(attackerYCoord-row) == 0 && Mathf.Abs(attackerXCoord-col) == 1)) {
                                    int fromBoardVectorPos = getVectorPosFromCoords(attackerYCoord, attackerXCoord);
                                    int attackerElev = getBridgeElevation(attackerYCoord, attackerXCoord);
                                    if (attackerElev == -1) {
                                        attackerElev = boardTerrain[fromBoardVectorPos].elevation;
                                    }

                                    int targetElev = attackableSpots[row].col[col].elev;
                                    int elevDiff = Mathf.Abs(attackerElev - targetElev);
                                    // A height gap of 2 or more between the squares removes a
                                    // melee target; a gap of 1 is still allowed.
                                    if (elevDiff > 1) {
                                        attackableSpots[row].col[col].spaceVal = -1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    //a vector pos is what I'm using to store 2D coords as 1D, so:
    //[0, 1, 2, 3,  ]
    //[4, 5, 6, 7,  ]
    //[8, 9, 10, 11]
    private static int getVectorPosFromCoords(int yCoord, int xCoord) {
        int boardVectorPos = -1;
        // Returns -1 for coordinates off the board, and callers check for -1 before indexing.
        if (yCoord > -1 && yCoord < boardHeight && xCoord > -1 && xCoord < boardWidth) {
            boardVectorPos = (yCoord * boardWidth) + xCoord;
        }

        return boardVectorPos;
    }

    //since I'm storing elevation as part of the space class, I need to check for an elevation increase from a bridge
    private static int getBridgeElevation(int atY, int atX) {
        int elev = -1;

        int boardVectorPos = getVectorPosFromCoords(atY, atX);
        if (boardVectorPos > -1 && boardVectorPos < units.Count) {
            // Walking from the top of the stack down means the bottom-most bridge is the last one
            // written, so its height wins over those placed later.
            for (int o = units[boardVectorPos].Count-1; o >= 0; o--) {//we need to check in reverse, because all bridges keep getting added to the top of the stack as you place them
                LoadedCharacter thisObj_at = units[boardVectorPos].ToArray()[o];
                if (thisObj_at.category == "bridge") {
                    elev = thisObj_at.coords[2];
                }
            }
        }

        return elev;
    }

    //different odds, effects, and tactics will hinge on whether the space has enemies, allies, NPCs, boss units, etc in it, so this counter helps to keep track
    private static int getNumOfRelevantUnitsAtCoords(int atY, int atX, string unitType, bool isMoveSkill = false) {
        int numOfRelevantUnits = 0;

        int boardVectorPos = getVectorPosFromCoords(atY, atX);
        if (boardVectorPos > -1 && boardVectorPos < units.Count) {
            for (int o = units[boardVectorPos].Count-1; o >= 0; o--) {//we need to check in reverse, because all bridges keep getting added to the top of the stack as you place them
                LoadedCharacter thisObj_at = units[boardVectorPos].ToArray()[o];
                 if (unitType == "Enemies") {
                    bool isEnemy = true;
                    if (controllerScript.isAnAlly(thisObj_at.unitArmy, attackerArmy)) {
                        isEnemy = false;
                    }
                    if (isEnemy) {
                        numOfRelevantUnits = numOfRelevantUnits + 1;
                    }
                } else if (unitType == "Any") {
                    numOfRelevantUnits = numOfRelevantUnits + 1;
                } else if (unitType == "Create Blockers") {
                    if (thisObj_at.category != "bridge" && thisObj_at.isItemSack == false) {
                        numOfRelevantUnits += 1;
                    }
                } else if (unitType == "Non-Bridges") {
                    if (thisObj_at.category != "bridge") {
                        numOfRelevantUnits = numOfRelevantUnits + 1;
                    }
                } else if (unitType == "Non-Item-Sacks") {
                    if (thisObj_at.isItemSack == false) {
                        numOfRelevantUnits = numOfRelevantUnits + 1;
                    }
                } else if (unitType == "Impassables") {
                    if (thisObj_at.category == "object") {
                        if (thisObj_at.moveType == "None") {
                            numOfRelevantUnits += 1;
                        } else if (thisObj_at.moveType == "Closed") {
                            numOfRelevantUnits += 1;
                        } else if (thisObj_at.moveType == "Locked") {
                            numOfRelevantUnits += 1;
                        } else if (isMoveSkill == true) {
                            if (thisObj_at.moveType == "Shoot Through") {
                                numOfRelevantUnits += 1;
                            }
                        }
                    }
                } else if (unitType == "FlyOnlyObjs") {
                    if (thisObj_at.category == "object") {
                        if (thisObj_at.moveType == "Flying") {
                            numOfRelevantUnits += 1;
                        }
                    }
                } else if (unitType == thisObj_at.category) {
                    numOfRelevantUnits += 1;
                }
            }
        }

        return numOfRelevantUnits;
    }

    //visualization helper methods used for debugging
    private static void displayReachableSpots() {
        Logger.Log("-------- reachableSpots in AttackMap! --------"); 
        Logger.Log("      0 1 2 3 4 5 6 7 8 9 0 1 2 3 4");
        for (int a = 0; a < attackableSpots.Count; a++) {
            string currRow = "";
            for (int b = 0; b < attackableSpots[a].col.Count; b++) {
                string newStr = attackableSpots[a].col[b].valid;
                currRow += newStr + " ";
            }
            Logger.Log(a + ":   " + currRow);
        }

        Logger.Log("-------- distances: --------"); 
        Logger.Log("      0 1 2 3 4 5 6 7 8 9 0 1 2 3 4");
        for (int a = 0; a < attackableSpots.Count; a++) {
            string currRow = "";
            for (int b = 0; b < attackableSpots[a].col.Count; b++) {
                string newStr = attackableSpots[a].col[b].dist.ToString();
                currRow += newStr + " ";
            }
            Logger.Log(a + ":   " + currRow);
        }
    }

    private static void displayAttackableSpots() {
        Logger.Log("-------- attackableSpots in AttackMap! --------"); 
        Logger.Log("      0 1 2 3 4 5 6 7 8 9 0 1 2 3 4");
        for (int a = 0; a < attackableSpots.Count; a++) {
            string currRow = "";
            for (int b = 0; b < attackableSpots[a].col.Count; b++) {
                int test = attackableSpots[a].col[b].spaceVal;
                string newStr = test.ToString();
                if (test == -1) {
                    newStr = "x";
                }
                if (a != attackerYCoord || b != attackerXCoord) {
                    currRow += newStr;
                } else { currRow += "A";}
                currRow += " ";
            }
            Logger.Log(a + ":   " + currRow);
        }
    }

    private static bool ignoreImpassables = false;
    private static bool freeTargeting = false;
    private static List<SpaceAtkRow> attackableSpots = new List<SpaceAtkRow>();
}
