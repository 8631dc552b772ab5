/*
 * Builds a procedural battle map on a row-major grid and places units and objects on it.
 * generateMap (or procgenMap) fills the shared terrain list with weighted random elevations and
 * tilesets, levels low pits, carves hazard patches, counts tilesets, and then bakes each queued
 * space into a tile variant ID plus properties read from tile data. Placement reads the baked
 * phase and elevation, so a map must be generated before generateDeploymentSpaces,
 * generateDestructibleObjects or generateArmies run. Objects and units both go through
 * pickUnitCoords, which filters free solid spaces, weights them in weightSpaceList by distance to
 * teammates, enemies and player positions, and advances the unitsPlaced cycle that every placement
 * shares.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A position is an index into terrain equal to row * mapWidth + column. A coordinate list holds
/// the row first, then the column, and placed units get the elevation as a third entry.
/// </summary>
public class BattleGen : MonoBehaviour
{
    private int mapSeed;

    /// <summary>
    /// Only the genLogic overload of generateMap writes this. The value "Dungeon" selects the
    /// blank-grid branch, and any other value builds random-elevation terrain.
    /// </summary>
    private string generationLogic = "Open"; //determined by level file

    /// <summary>
    /// Grid size in spaces, overwritten by generateMap. Every index and coordinate conversion, and
    /// every bounds test in getTileVariant, divides or compares by these two, so they must match
    /// the terrain list in use.
    /// </summary>
    private int mapWidth = 12;
    private int mapHeight = 8;
    /// <summary>
    /// Number of random-walk hazard patches addHazards makes. The value 0 makes it pick the count
    /// from an intRng set to 1..5.
    /// </summary>
    private int hazardFreq = 1;
    /// <summary>
    /// Each unit adds five percent of the map to the total area that addHazards tries to cover,
    /// shared evenly among the patches.
    /// </summary>
    private int hazardArea = 1;
    /// <summary>
    /// Top of the elevation range 1..maxElev from which the weighted per-space elevation list is
    /// built.
    /// </summary>
    private int maxElev = 1;
    /// <summary>
    /// Multiplier applied at each step when lower elevations are duplicated into the weight list.
    /// Larger values bias maps toward low ground, and 0 leaves every level equally likely.
    /// </summary>
    private int elevSmoothing = 1;
    /// <summary>
    /// Length of the placement cycle. While unitsPlaced is below this, weightSpaceList rewards
    /// spaces near teammates. Once it reaches this value, that term is inverted for one placement
    /// and the counter wraps to 0.
    /// </summary>
    private int unitGroupings = 3;
    /// <summary>
    /// Advanced by every pickUnitCoords call, objects included. resetDefaultValues leaves it alone,
    /// so the cycle carries on from one generation call to the next.
    /// </summary>
    private int unitsPlaced;

    /// <summary>
    /// Shuffled tilesets for the current map. Low random terrain picks among them, and addHazards
    /// reskins hazard borders with the first entry.
    /// </summary>
    private List<string> tileSets;
    /// <summary>
    /// Tileset that addHazards stamps into the map. An empty string means the map gets no hazards
    /// and no border reskin.
    /// </summary>
    private string hazardTileSet = "";
    /// <summary>
    /// Lowercase base tile IDs. When getTileVariant receives one of these as baseID, it treats the
    /// space as a hazard: the ID comes back unchanged and only its same-level neighbours are
    /// queued.
    /// </summary>
    private List<string> baseHazardTiles = new List<string>() { "chasm", "lava", "water" };
    /// <summary>
    /// Capitalised tileset names, compared against BattleSpace.tileset when getTileVariant
    /// recognises hazard neighbours and when it picks the matching tileset for a transition.
    /// </summary>
    private List<string> hazardTilesets = new List<string>() { "Chasm", "Lava", "Water" };
    /// <summary>
    /// Fallback tileset name for transitions. countTilesets replaces it with the tileset that has
    /// the most spaces on the current map.
    /// </summary>
    private string baseSet = "Grass";

    /// <summary>
    /// Terrain indexes waiting for bakeTiles. Entries may repeat, and bakeTiles empties the list
    /// after each run.
    /// </summary>
    List<int> flaggedForBakeCheck = new List<int>();
    /// <summary>
    /// Space counts per tileset, filled by countTilesets. getTileVariant indexes it directly by
    /// tileset name, so it must hold every tileset on the map before baking.
    /// </summary>
    Dictionary<string, int> tilesetCount = new Dictionary<string, int>();

    /// <summary>
    /// The map itself: one BattleSpace per space in row-major order. generateMap rebuilds it, and
    /// every placement method reads it.
    /// </summary>
    private List<BattleSpace> terrain = new List<BattleSpace>();

    /// <summary>
    /// Character factory that generateArmies calls for every unit it creates. It must be assigned
    /// before that method runs.
    /// </summary>
    public CharGen charGenerator;

    /// <summary>
    /// Restores the generation settings and working lists to their defaults. After this call
    /// tileSets is an empty list rather than null. unitsPlaced and charGenerator are not changed.
    /// </summary>
    public void resetDefaultValues()
    {
        mapWidth = 12;
        mapHeight = 8;
        generationLogic = "Open";
        hazardFreq = 1;
        hazardArea = 1;
        maxElev = 1;
        elevSmoothing = 1;
        unitGroupings = 3;
        tileSets = new List<string>();
        hazardTileSet = "";
        baseHazardTiles = new List<string>() { "chasm", "lava", "water" };
        hazardTilesets = new List<string>() { "Chasm", "Lava", "Water" };
        baseSet = "Grass";
        flaggedForBakeCheck = new List<int>();
        tilesetCount = new Dictionary<string, int>();
        // With terrain emptied, the placement methods find no spaces until a new map is generated.
        terrain = new List<BattleSpace>();
    }

    /// <summary>
    /// Creates units for each army group and places them on the baked map, then returns only the
    /// new units. units holds, for each terrain position, what already stands on it. That grid is
    /// scanned first to build an occupancy list and to find the spaces held by human-army
    /// characters. Each group's units are then generated, placed and added to occupancy one by one,
    /// so later units take the earlier ones into account. Finally every new unit is turned toward
    /// its nearest enemy.
    /// </summary>
    public List<LoadedCharacter> generateArmies(List<ProcGenArmyGroup> armyGroupsToGenerate, List<ArmyInfo> armyInfo, List<List<LoadedCharacter>> units, int playerArmy)
    {
        List<LoadedCharacter> newUnits = new List<LoadedCharacter>();
        Logger.Log("generating " + armyGroupsToGenerate.Count + " army groups in BattleGen");
        //generate characters!
        if (armyGroupsToGenerate.Count > 0)
        {
            // Occupancy list shared by every pickUnitCoords call below. Army 99 marks a blocked
            // space with no army, which placement treats as neither teammate nor enemy for units
            // of other armies.
            List<CoordGenerationData> currentlyOccupiedCoords = new List<CoordGenerationData>();
            // Row and column pairs of existing characters from human armies. pickUnitCoords keeps
            // new units with reach outside threat range of these, and the facing pass can aim at
            // them.
            List<List<int>> allPlayerOccupiedSpaces = new List<List<int>>();

            // s is a terrain position, so units must hold one list for each terrain space, in the
            // same order.
            for (int s = 0; s < units.Count; s++)
            {
                bool breakMe = false;
                for (int a = 0; a < units[s].Count; a++)
                {
                    // Entries without coords or category skip the blocking tests and fall through
                    // to the neighbour check below.
                    if (units[s][a] != null && units[s][a].coords != null && units[s][a].category != null)
                    {
                        // A character blocks its space. If its army is human, the space is also
                        // recorded as a player position. The first blocking unit ends the scan of
                        // that space.
                        if (units[s][a].category == "character")
                        {
                            for (int ii = 0; ii < armyInfo.Count; ii++)
                            {
                                if (armyInfo[ii].num == units[s][a].unitArmy)
                                {
                                    if (armyInfo[ii].isHuman)
                                    {
                                        allPlayerOccupiedSpaces.Add(getCoordsFromVectorPos(s));
                                    }
                                }
                            }
                            // The character is recorded under its own army, so later placement
                            // sees it as a teammate or an enemy.
                            currentlyOccupiedCoords.Add(new CoordGenerationData(units[s][a].unitArmy, s, units[s][a].coords[0], units[s][a].coords[1]));
                            breakMe = true;
                            break;
                        }
                        else if (units[s][a].moveType != "All")
                        {
                            // Non-character units whose moveType is anything other than "All" also
                            // block their space, recorded under army 99.
                            currentlyOccupiedCoords.Add(new CoordGenerationData(99, s, units[s][a].coords[0], units[s][a].coords[1]));
                            breakMe = true;
                            break;
                        }

                    }
                    // Reached only for entries that did not block the space: null-field entries or
                    // non-character units with moveType "All". The space is still closed to
                    // placement unless one of its cardinal neighbours is solid and either empty or
                    // free of characters and non-"All" units.
                    List<int> adjacents = Util.getAllAdjacentPositions(s, mapWidth, mapHeight, false);
                    if (!breakMe)
                    {
                        bool foundValidUnit = false;
                        // Neighbours that are negative or past the end of terrain are ignored.
                        for (int z = 0; z < adjacents.Count; z++)
                        {
                            int adjSpace = adjacents[z];
                            if (adjSpace > -1 && adjSpace < terrain.Count)
                            {
                                if (terrain[adjSpace].phase == "solid")
                                {
                                    // An empty solid neighbour makes the space usable at once.
                                    if (units[adjSpace].Count == 0)
                                    {
                                        foundValidUnit = true;
                                        break;
                                    }
                                    else
                                    {
                                        //make sure there's no characters, or boss-y move type units like flying+climb
                                        bool thereIsProtectedUnit = false;
                                        // A neighbour with occupants still counts as open when
                                        // every occupant is a non-character whose moveType is
                                        // "All".
                                        for (int i = 0; i < units[adjSpace].Count; i++)
                                        {
                                            if (units[adjSpace][i].category == "character")
                                            {
                                                thereIsProtectedUnit = true;
                                                break;
                                            }
                                            else if (units[adjSpace][i].moveType != "All")
                                            {
                                                thereIsProtectedUnit = true;
                                                break;
                                            }
                                        }
                                        if (!thereIsProtectedUnit)
                                        {
                                            foundValidUnit = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // No open neighbour: the space is recorded under army 99 and its remaining
                        // units are not scanned.
                        if (!foundValidUnit)
                        {
                            List<int> coords = getCoordsFromVectorPos(s);
                            // The blocked entry is stored with the row and column of this terrain
                            // position.
                            currentlyOccupiedCoords.Add(new CoordGenerationData(99, s, coords[0], coords[1]));
                            break;
                        }
                    }
                }
            }

            // Groups are generated in list order. The units each group adds to
            // currentlyOccupiedCoords affect the weighting for every later group.
            for (int r = 0; r < armyGroupsToGenerate.Count; r++)
            {
                Logger.Log("- generating army " + armyGroupsToGenerate[r].armyNum + " group " + armyGroupsToGenerate[r].groupNum + " in BattleGen w/ " + armyGroupsToGenerate[r].numberOfUnits.ToString() + " level " + armyGroupsToGenerate[r].levelRange.ToString() + " units from classes " + Util.concatenateStringList(armyGroupsToGenerate[r].permittedClasses, ", ", true, 0));
                // The number of units in this group is drawn from its numberOfUnits range.
                int numberOfUnits = armyGroupsToGenerate[r].numberOfUnits.ChooseFromRange();
                // A fresh ArmyInfo is used when no entry matches armyNum. When several entries
                // match, the last one wins, because the loop does not stop at the first.
                ArmyInfo ourArmyInfo = new ArmyInfo();
                for (int ii = 0; ii < armyInfo.Count; ii++)
                {
                    if (armyInfo[ii].num == armyGroupsToGenerate[r].armyNum)
                    {
                        ourArmyInfo = armyInfo[ii];
                    }
                }

                for (int x = 0; x < numberOfUnits; x++)
                {
                    //generate this dude
                    string forceName = "RANDOM";
                    // An empty forceName falls back to "RANDOM", which is passed to
                    // generateGeneric as it is.
                    if (armyGroupsToGenerate[r].forceName != "")
                    {
                        forceName = armyGroupsToGenerate[r].forceName;
                    }
                    Logger.Log("   - - - - - - - - Group " + armyGroupsToGenerate[r].groupNum + " #" + x + " - - - - - - - - - ");
                    // The class is picked at random among permittedClasses and the level is drawn
                    // from levelRange. The other arguments are fixed values.
                    LoadedCharacter unitData = charGenerator.generateGeneric(forceName, null, "", Util.pickFromAmongStrings(armyGroupsToGenerate[r].permittedClasses), armyGroupsToGenerate[r].forceSpecies, "", false, "", -1, "", "", armyGroupsToGenerate[r].levelRange.ChooseFromRange(), 0, 0);
                    // The army must be set before pickUnitCoords, because placement sorts existing
                    // units into teammates and enemies by this number.
                    unitData.unitArmy = armyGroupsToGenerate[r].armyNum;
                    // pickUnitCoords uses this army's ArmyInfo to tell allies from enemies, and
                    // keeps units with reach away from the human characters found above.
                    unitData = pickUnitCoords(unitData, ourArmyInfo, currentlyOccupiedCoords, allPlayerOccupiedSpaces);

                    Logger.Log("   character " + x + " unitData created; item chance = " + armyGroupsToGenerate[r].itemChance.ToString() + " / 100");
                    // Item drop: the roll passes when it is below itemChance, so with itemChance
                    // 30 any roll from 0 to 29 gives an item. An item is made only when
                    // itemCommonalityRange has parsed. If generateItem fails, the failure is
                    // logged and the inventory is left as it was.
                    if (armyGroupsToGenerate[r].itemChance > 0)
                    {
                        int roll = Util.getRandomInt(0, 100);
                        if (roll < armyGroupsToGenerate[r].itemChance)
                        {
                            if (armyGroupsToGenerate[r].itemCommonalityRange.hasParsed == true)
                            {
                                // The item name is drawn within the group's commonality min and
                                // max, and generateItem then builds the item from that name.
                                string newName = ItemGen.getRandomItem("", "", -1, -1, armyGroupsToGenerate[r].itemCommonalityRange.min, armyGroupsToGenerate[r].itemCommonalityRange.max, true, true);
                                Logger.Log("     rolled a " + roll + "; now generating " + newName + " to add to inventory!");
                                Item newItem = ItemGen.generateItem(newName, "", 0, null);
                                if (newItem != null)
                                {
                                    unitData.inventory.Add(newItem);
                                }
                                else
                                {
                                    Logger.Log("Error: could not generate item " + newName + " to stick in " + unitData.getName());
                                }
                            }
                        }
                    }

                    newUnits.Add(unitData);
                    // The placed unit is recorded at once, so the next unit cannot take this space
                    // and is weighted against it.
                    currentlyOccupiedCoords.Add(new CoordGenerationData(unitData.unitArmy, getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]), unitData.coords[0], unitData.coords[1]));
                }
            }

            //now set unit facing dirs.
            for (int z = 0; z < newUnits.Count; z++)
            {
                // The facing pass runs after all groups are placed, so each unit can consider
                // every other new unit.
                List<int> closestEnemyPosition = new List<int>();
                // A fresh ArmyInfo is used when the unit's army has no entry; with several
                // matching entries, the last one wins.
                ArmyInfo unitArmyInfo = new ArmyInfo();
                for (int ii = 0; ii < armyInfo.Count; ii++)
                {
                    if (armyInfo[ii].num == newUnits[z].unitArmy)
                    {
                        unitArmyInfo = armyInfo[ii];
                    }
                }
                // 999 means no target was found. A unit with no target keeps its current facing,
                // which pickUnitCoords set to "Down" for characters.
                int closestEnemyDist = 999;
                for (int s = 0; s < newUnits.Count; s++)
                {
                    // Only other new units whose army this unit's isAlly does not accept are
                    // candidates. The strict < keeps the first of several equally distant targets.
                    if (s != z && !unitArmyInfo.isAlly(newUnits[s].unitArmy))
                    {
                        // Distance uses only row and column, so a difference in elevation does not
                        // count.
                        int dist = Util.getDistBetweenCoords(newUnits[z].coords[0], newUnits[z].coords[1], newUnits[s].coords[0], newUnits[s].coords[1]);
                        if (dist < closestEnemyDist)
                        {
                            closestEnemyDist = dist;
                            closestEnemyPosition = Util.cloneIntList(newUnits[s].coords);
                        }
                    }
                }
                // When isAlly says the player army is not an ally, the pre-existing human
                // characters are also candidate targets.
                if (!unitArmyInfo.isAlly(playerArmy))
                {
                    for (int a = 0; a < allPlayerOccupiedSpaces.Count; a++)
                    {
                        int dist = Util.getDistBetweenCoords(newUnits[z].coords[0], newUnits[z].coords[1], allPlayerOccupiedSpaces[a][0], allPlayerOccupiedSpaces[a][1]);
                        if (dist < closestEnemyDist)
                        {
                            closestEnemyDist = dist;
                            closestEnemyPosition = Util.cloneIntList(allPlayerOccupiedSpaces[a]);
                        }
                    }
                }
                Logger.Log("Setting facing dir for " + newUnits[z].getName() + "; closestEnemyDist = " + closestEnemyDist);
                if (closestEnemyDist < 999)
                {
                    // getFacingDirectionFromCoords gets the unit's row and column and the
                    // target's, and its result replaces the default facing.
                    newUnits[z].facing = Util.getFacingDirectionFromCoords(newUnits[z].coords[0], newUnits[z].coords[1], closestEnemyPosition[0], closestEnemyPosition[1], false);
                    Logger.Log("     ...now facing " + newUnits[z].facing + " toward " + closestEnemyPosition[0] + "," + closestEnemyPosition[1] + "!");
                }
            }
        }
        else
        {
            Logger.Log("NO ARMY GROUPS DEFINED; skipping!");
        }
        Logger.Log("FINISHED GENERATING CHARACTERS! newUnits.Count = " + newUnits.Count);
        return newUnits;
    }

    /// <summary>
    /// Chooses a space for one unit or object and writes its row, column and elevation into
    /// unitData.coords. Free spaces are solid terrain with no existingCoords entry. For a unit
    /// whose move-and-skill range is above zero they are weighted by weightSpaceList; otherwise
    /// each free space counts once. A drawn space is accepted only if one of its cardinal
    /// neighbours is also free and within one level. After up to 100 draws the method falls back to
    /// any free space, and with no free space at all the coords are left unchanged.
    /// </summary>
    public LoadedCharacter pickUnitCoords(LoadedCharacter unitData, ArmyInfo unitArmyInfo, List<CoordGenerationData> existingCoords, List<List<int>> playerOccupiedSpaces)
    {
        Logger.Log(" --== running pickUnitCoords() for " + unitData.getName() + " (" + unitData.charClass + "); existingCoords.Count = " + existingCoords.Count + "/" + terrain.Count + " terrain spots ==--");
        
        // tryAgain turns true once a space is accepted. Both the draw loop and the fallback below
        // test it as the success flag.
        bool tryAgain = false;
        int iteration = 0;
        // Caps the number of draws. Each rejected draw is removed from the list, so the loop can
        // also end early when the list runs out.
        int tooManyIterations = 100; //to prevent lockup
        List<int> unoccupiedSpaces = new List<int>();

        //find of valid spaces, where there's nobody else
        for (int i = 0; i < terrain.Count; i++)
        {
            bool stillAValidSpace = true;
            // Any existingCoords entry with this spacePos makes the space occupied, whatever its
            // army. The whole list is scanned for each terrain space.
            for (int x = 0; x < existingCoords.Count; x++)
            {
                if (existingCoords[x].spacePos == i)
                {
                    stillAValidSpace = false;
                    break;
                }
            }
            if (stillAValidSpace)
            {
                // Only spaces whose baked phase is "solid" can host a unit or object.
                if (terrain[i].phase == "solid")
                {
                    unoccupiedSpaces.Add(i);
                }
            }
        }
        // Without a threat range, every free space stays equally likely.
        List<int> weightedList = Util.cloneIntList(unoccupiedSpaces);

        //add logic for fancy weirdo move types
        int unitThreatRange = unitData.getMoveAndSkillRange(true, false);
        // The reach returned by getMoveAndSkillRange(true, false) decides whether positional
        // weighting applies at all.
        if (unitThreatRange > 0)
        {
            List<List<int>> teammateCoords = new List<List<int>>();
            List<List<int>> enemyCoords = new List<List<int>>();
            // The existing entries are sorted into teammates and enemies once per call.
            for (int a = 0; a < existingCoords.Count; a++)
            {
                // Coordinates are stored as row, column lists so they match
                // getCoordsFromVectorPos.
                if (existingCoords[a].armyNum == unitData.unitArmy)
                {
                    teammateCoords.Add(new List<int> { existingCoords[a].y, existingCoords[a].x });
                }
                else if (existingCoords[a].armyNum < 99)
                {
                    // Entries below army 99 that this army does not count as allies become
                    // enemies. Army 99 entries count as teammates only when the placed unit is
                    // itself in army 99, as objects are.
                    if (!unitArmyInfo.isAlly(existingCoords[a].armyNum))
                    {
                        enemyCoords.Add(new List<int> { existingCoords[a].y, existingCoords[a].x });
                    }
                }
            }
            // weightSpaceList receives the unfiltered free spaces. The player positions it filters
            // against are the ones the caller passed in.
            weightedList = weightSpaceList(unoccupiedSpaces, unitThreatRange, teammateCoords, enemyCoords, playerOccupiedSpaces);
        }

        //pick random unused player character start position
        int spaceToSkipTo = weightedList.Count > 0 ? weightedList[Util.getRandomInt(0, weightedList.Count)] : -1;
        // The weighted list holds repeats, so a space added seven times is seven times as likely
        // as one added once. The loop stops when a space is accepted, when the list is empty, or
        // after 100 draws.
        while (!tryAgain && weightedList.Count > 0 && iteration < tooManyIterations)
        {
            Logger.Log(" iteration " + iteration + " -- picked spacePos " + spaceToSkipTo + " from a weighted list of " + weightedList.Count + " entries");
            int newCoordPosition = spaceToSkipTo;
            // Only cardinal neighbours are examined.
            List<int> adjacentSpaces = Util.getAllAdjacentPositions(newCoordPosition, mapWidth, mapHeight, false);
            bool foundAdjacent = false;
            for (int a = 0; a < adjacentSpaces.Count; a++)
            {
                int adjSpace = adjacentSpaces[a];
                if (adjSpace > -1 && adjSpace < terrain.Count)
                {
                    // Checking Util.isIntInList against unoccupiedSpaces means the neighbour must
                    // be solid and unclaimed, not merely on the map. Its elevation must also
                    // differ by at most one.
                    if (Util.isIntInList(unoccupiedSpaces, adjSpace) && Mathf.Abs(terrain[newCoordPosition].elevation - terrain[adjSpace].elevation) < 2)
                    {
                        foundAdjacent = true;
                        break;
                    }
                }
            }
            // On acceptance, coords become the row, the column and then the space's elevation as a
            // third entry.
            if (foundAdjacent)
            {
                List<int> coords = getCoordsFromVectorPos(newCoordPosition);
                unitData.coords = coords;
                unitData.coords.Add(getElevOnSpace(newCoordPosition));
                tryAgain = true;
                break;
            }
            else
            {
                if (!tryAgain)
                {
                    // A rejected draw is culled from the weighted list before the next draw. An
                    // emptied list ends the search.
                    weightedList = Util.cullIntFromList(weightedList, spaceToSkipTo);
                    if (weightedList.Count <= 0)
                    {
                        break; //no more options
                    }
                }
                // The next draw is again weighted, so the heavier spaces among those left stay
                // more likely.
                spaceToSkipTo = weightedList[Util.getRandomInt(0, weightedList.Count)];
            }
            iteration++;
        }
        // The fallback ignores both the neighbour rule and the weighting, and picks uniformly
        // among all free spaces.
        if (!tryAgain) //didn't find an adjacent space
        {
            if (unoccupiedSpaces.Count > 0)
            {
                Logger.Log("Error: did not find a valid space for " + unitData.getName() + "! choosing one at random from " + unoccupiedSpaces.Count + " unoccupied spaces");
                int randomSpace = unoccupiedSpaces[Util.getRandomInt(0, unoccupiedSpaces.Count)];
                unitData.coords = getCoordsFromVectorPos(randomSpace);
                unitData.coords.Add(getElevOnSpace(randomSpace));
            }
        }
        // Characters start facing "Down". generateArmies may turn them toward an enemy afterwards.
        if (unitData.category == "character")
        {
            unitData.facing = "Down";
        }

        // unitsPlaced runs 0, 1, ..., unitGroupings and then wraps to 0. With unitGroupings 3 and
        // a fresh counter, every fourth placement sees the counter at 3 and gets the inverted
        // teammate weighting.
        if (unitsPlaced >= unitGroupings)
        {
            unitsPlaced = 0;
        }
        else
        {
            unitsPlaced++;
        }
        return unitData;
    }

    /// <summary>
    /// Turns the free spaces into a list of repeated positions used for weighted drawing. Spaces
    /// within threatRange of any player position are dropped first, and the range is shrunk step by
    /// step until at least one space survives. Each surviving space is then added between one and
    /// many times, depending on its distance to the nearest teammate and the nearest enemy.
    /// </summary>
    private List<int> weightSpaceList(List<int> unoccupiedSpaces, int threatRange, List<List<int>> teammateCoords, List<List<int>> enemyCoords, List<List<int>> playerOccupiedSpaces)
    {
        List<int> weightedList = new List<int>();
        List<int> outsideThreatRangeList = new List<int>();
        // foundAtLeastOne only drives the range-shrinking loop. The actual surviving list is built
        // in a separate pass after it.
        bool foundAtLeastOne = false;
        // With no player positions, or a range of 0, every free space passes this filter.
        if (threatRange > 0 && playerOccupiedSpaces.Count > 0)
        {
            // Example: threatRange 5 with every free space within 5 of a player. The range drops
            // to 4, then 3, until some space lies beyond it. At 0 only a space sitting on a player
            // position would be excluded.
            while (!foundAtLeastOne && threatRange > 0)
            {
                Logger.Log("}- threatRange: " + threatRange + "; unoccupiedSpaces.Count = " + unoccupiedSpaces.Count + " -{");
                for (int i = 0; i < unoccupiedSpaces.Count; i++)
                {
                    bool thisSpaceIsValid = true;
                    List<int> coords = getCoordsFromVectorPos(unoccupiedSpaces[i]);
                    for (int x = 0; x < playerOccupiedSpaces.Count; x++)
                    {
                        // A space is dropped when any player position is at most threatRange away,
                        // so a space exactly at that distance is dropped too.
                        if (Util.getDistBetweenCoords(coords[0], coords[1], playerOccupiedSpaces[x][0], playerOccupiedSpaces[x][1]) <= threatRange)
                        {
                            thisSpaceIsValid = false;
                            break;
                        }
                    }
                    if (thisSpaceIsValid)
                    {
                        foundAtLeastOne = true;
                        Logger.Log("   found unoccupied space outside threat range of " + threatRange + " at " + coords[0] + "," + coords[1] + "! proceeding...");
                        break;
                    }
                }
                if (!foundAtLeastOne)
                {
                    Logger.Log("  uh oh--found no unoccupied spaces outside threat range of " + threatRange + " for unit; reducing threat range by 1");
                    threatRange -= 1;
                }
            }
            // This second pass, with the possibly reduced range, collects every surviving space
            // rather than stopping at the first.
            for (int i = 0; i < unoccupiedSpaces.Count; i++)
            {
                bool thisSpaceIsValid = true;
                List<int> coords = getCoordsFromVectorPos(unoccupiedSpaces[i]);
                for (int x = 0; x < playerOccupiedSpaces.Count; x++)
                {
                    if (Util.getDistBetweenCoords(coords[0], coords[1], playerOccupiedSpaces[x][0], playerOccupiedSpaces[x][1]) <= threatRange)
                    {
                        thisSpaceIsValid = false;
                        break;
                    }
                }
                if (thisSpaceIsValid)
                {
                    outsideThreatRangeList.Add(unoccupiedSpaces[i]);
                }
            }
        }
        else
        {
            outsideThreatRangeList = Util.cloneIntList(unoccupiedSpaces);
        }
        if (outsideThreatRangeList.Count > 0)
        {
            for (int a = 0; a < outsideThreatRangeList.Count; a++)
            {
                // Base number of copies before the distance terms are applied.
                int timesToAdd = 5; //default value
                List<int> coords = getCoordsFromVectorPos(outsideThreatRangeList[a]);
                // 999 stands for no teammate or no enemy. It drives the teammate term far below
                // zero and the enemy term to a negative value that is not applied.
                int minDistTeammate = 999;
                int minDistEnemy = 999;
                // The nearest teammate and nearest enemy are found by linear scans, and only each
                // minimum distance is used.
                for (int x = 0; x < teammateCoords.Count; x++)
                {
                    int distToTeammate = Util.getDistBetweenCoords(coords[0], coords[1], teammateCoords[x][0], teammateCoords[x][1]);
                    if (distToTeammate < minDistTeammate)
                    {
                        minDistTeammate = distToTeammate;
                    }
                }
                for (int x = 0; x < enemyCoords.Count; x++)
                {
                    int distToEnemy = Util.getDistBetweenCoords(coords[0], coords[1], enemyCoords[x][0], enemyCoords[x][1]);
                    if (distToEnemy < minDistEnemy)
                    {
                        minDistEnemy = distToEnemy;
                    }
                }

                //if we're still populating our first batch of forces, avoid grouping
                float fromTeammateMultiplier = Util.roundToInt(0.1f * mapWidth * (4 - minDistTeammate));
                // The teammate term scales with map width. On a 12-wide map a teammate 1 away
                // gives 0.1*12*3 = 3.6, which rounds to 4; at distance 4 the term is 0, and beyond
                // that it is negative. The enemy term for an enemy 3 away is 0.5*4 = 2.
                int fromEnemyMultiplier = Util.roundToInt(0.5f * (7 - minDistEnemy));
                // Once the cycle reaches unitGroupings, the teammate term flips sign and doubles,
                // so nearness now costs weight and distance earns it. On a 12-wide map a teammate
                // 1 away gives 4 * -2 = -8, and one 9 away gives -6 * -2 = +12.
                if (unitsPlaced >= unitGroupings)
                {
                    fromTeammateMultiplier = fromTeammateMultiplier * -2;
                }

                // Example on a 12-wide map: a teammate 1 away (+4) and an enemy 3 away (-2) give 5
                // + 4 - 2 = 7 copies. With no teammate the term is about -1194, and the clamp
                // below leaves 1 copy.
                timesToAdd = timesToAdd + Mathf.RoundToInt(fromTeammateMultiplier);
                // The enemy term only ever subtracts. Enemies 7 or more away subtract nothing.
                if (fromEnemyMultiplier > 0)
                {
                    timesToAdd = timesToAdd - fromEnemyMultiplier;
                }
                // Every surviving space keeps at least one copy, so weighting alone never rules a
                // space out.
                if (timesToAdd < 1)
                {
                    timesToAdd = 1;
                }

                Logger.Log("   at " + coords[0] + "," + coords[1] + " minDistTeammate = " + minDistTeammate + " (+" + fromTeammateMultiplier + "); minDistEnemy = " + minDistEnemy + " (-" + fromEnemyMultiplier + "); timesToAdd = " + timesToAdd);
                // pickUnitCoords draws uniformly from this list, so a space's chance is
                // proportional to its number of copies.
                for (int x = 0; x < timesToAdd; x++)
                {
                    weightedList.Add(outsideThreatRangeList[a]);
                }
            }
        }
        else
        {
            // Reached when no space survived, for example when unoccupiedSpaces is empty. The
            // plain list is then returned without weights.
            Logger.Log(" outsideThreatRangeList has " + outsideThreatRangeList.Count + " entries--proceeding by just cloning all unoccupied spaces!");
            weightedList = Util.cloneIntList(unoccupiedSpaces);
        }
        return weightedList;
    }

    /// <summary>
    /// Picks totalSpaces connected deployment positions by a random walk that favours the rim of
    /// the map. The start is drawn with weight equal to its squared distance from the map centre.
    /// Each step moves to a solid cardinal neighbour within one level, drawn with the same
    /// weighting. A slot that fails 100 attempts is skipped, so the result can be shorter than
    /// totalSpaces.
    /// </summary>
    public List<int> generateDeploymentSpaces(int totalSpaces, int deployingArmy)
    {
        List<int> deploymentIDs = new List<int>();
        Logger.Log("generating " + totalSpaces + " different deployment spaces on the map for army " + deployingArmy);
        if (totalSpaces > 0)
        {
            // Weighted list of every space, repeated according to its squared distance from the
            // centre.
            List<int> spaceDistsFromCenter = new List<int>();

            // yCenter is half the width and xCenter half the height. The distance calls below pass
            // the rounded row centre and then the rounded column centre, so on a 12 by 8 map the
            // centre is row 4, column 6.
            float yCenter = mapWidth * 0.5f;
            float xCenter = mapHeight * 0.5f;
            int roundX = Util.roundToInt(yCenter);
            int roundY = Util.roundToInt(xCenter);

            for (int s = 0; s < terrain.Count; s++)
            { //count steps to get from 0,0 to the center; lower values mean closer
                List<int> coords = getCoordsFromVectorPos(s);
                int distFromCenter = Util.getDistBetweenCoords(coords[0], coords[1], roundY, roundX);
                // Squared distance is the repeat count. A space at distance 3 is added 9 times,
                // one at distance 6 is added 36 times, and the centre itself is never added, so
                // starts cluster toward the edges.
                int numberOfTimesToAdd = distFromCenter * distFromCenter;
                for (int x = 0; x < numberOfTimesToAdd; x++)
                {
                    spaceDistsFromCenter.Add(s);
                }
            }

            // The weighted list must not be empty, which holds on any map that has a space away
            // from the centre.
            int randomStartSpaceIndex = Util.getRandomInt(0, spaceDistsFromCenter.Count);
            int randomStartSpace = spaceDistsFromCenter[randomStartSpaceIndex];
            List<int> initialCoords = getCoordsFromVectorPos(randomStartSpace);
            // prioritizeYAxis is true when the start is farther from the centre row than from the
            // centre column, compared in unrounded half-size units. It is passed to
            // getAllAdjacentPositions at every step.
            bool prioritizeYAxis = false;
            if (Mathf.Abs(xCenter - initialCoords[0]) > Mathf.Abs(yCenter - initialCoords[1]))
            {
                prioritizeYAxis = true;
            }

            // Each slot gets up to 100 attempts, and the walk position carries over from one slot
            // to the next.
            for (int i = 0; i < totalSpaces; i++)
            {
                bool foundValidSpace = false;
                List<int> adjacentSpacesWithDistWeights = new List<int>();
                int iteration = 0;
                int tooManyIterations = 100; //to prevent lockup
                int lastSpaceIndex = -1;
                while (!foundValidSpace && iteration < tooManyIterations)
                {
                    // A non-solid current space fails outright and leads to a restart.
                    if (terrain[randomStartSpace].phase == "solid")
                    {
                        List<int> adjacentCells = Util.getAllAdjacentPositions(randomStartSpace, mapWidth, mapHeight, prioritizeYAxis);
                        for (int x = 0; x < adjacentCells.Count; x++)
                        {
                            int adjSpace = adjacentCells[x];

                            //just in case
                            if (adjSpace > -1 && adjSpace < terrain.Count && terrain[adjSpace].phase == "solid" && Mathf.Abs(terrain[randomStartSpace].elevation - terrain[adjSpace].elevation) < 2)
                            {
                                // A neighbour that is already a deployment space is allowed only
                                // for the last slot, after which no further step is needed.
                                if (!(Util.isIntInList(deploymentIDs, adjSpace)) || deploymentIDs.Count == (totalSpaces - 1))
                                {
                                    List<int> adjCoords = getCoordsFromVectorPos(adjSpace);
                                    int distFromCenter = Util.getDistBetweenCoords(adjCoords[0], adjCoords[1], roundY, roundX);
                                    // Neighbours get the same squared-distance weight, so a
                                    // neighbour at the exact centre adds no copies and cannot make
                                    // the space valid on its own.
                                    int numberOfTimesToAdd = distFromCenter * distFromCenter;
                                    for (int a = 0; a < numberOfTimesToAdd; a++)
                                    {
                                        adjacentSpacesWithDistWeights.Add(adjSpace);
                                    }
                                    Logger.Log("  confirmed that spacePos " + randomStartSpace + " is a valid spot for deployment space #" + deploymentIDs.Count);
                                    // The first qualifying neighbour with positive weight marks
                                    // the current space valid, but the remaining neighbours are
                                    // still added to the weighted list.
                                    foundValidSpace = adjacentSpacesWithDistWeights.Count > 0;
                                }
                            }
                        }
                    }
                    // The current space is committed, and the walk steps to a weighted random
                    // neighbour, which the next slot then tests.
                    if (foundValidSpace)
                    {
                        deploymentIDs.Add(randomStartSpace);
                        lastSpaceIndex = deploymentIDs.Count - 1;
                        randomStartSpace = adjacentSpacesWithDistWeights[Util.getRandomInt(0, adjacentSpacesWithDistWeights.Count)];
                    }
                    else
                    {
                        if (lastSpaceIndex > 0)
                        {
                            lastSpaceIndex -= 1;
                            randomStartSpace = deploymentIDs[lastSpaceIndex];
                        }
                        else
                        {
                            // A random restart may land on non-solid terrain or on a space already
                            // used. A non-solid landing fails again on the next attempt, within
                            // the 100-attempt cap.
                            randomStartSpace = Util.getRandomInt(0, terrain.Count);
                        }
                    }
                    iteration++;
                }
            }
        }
        return deploymentIDs;
    }

    /// <summary>
    /// Places bridges first, then the objects of each object group, all under army 99. Bridges and
    /// deployment positions seed the occupancy list, so objects avoid both. Deployment spaces also
    /// act as player positions, so objects with a threat range are kept outside it. Each object is
    /// built from the objectLibrary entry whose loadID matches a type chosen at random from the
    /// group's permitted types.
    /// </summary>
    public List<LoadedCharacter> generateDestructibleObjects(List<ProcGenObjGroup> objectGroupsToGenerate, List<Dictionary<string, string>> objectLibrary, List<int> deploymentPositions)
    {
        // Bridges are made first so their spaces are already taken when the groups are placed.
        List<LoadedCharacter> generatedObjects = generateBridges(objectLibrary);

        List<CoordGenerationData> currentlyOccupiedCoords = new List<CoordGenerationData>();
        List<List<int>> forbiddenSpacesCoords = new List<List<int>>();
        // The occupancy index of each bridge is recomputed from its row and column with
        // getVectorPosFromCoords.
        for (int i = 0; i < generatedObjects.Count; i++)
        {
            currentlyOccupiedCoords.Add(new CoordGenerationData(generatedObjects[i].unitArmy, getVectorPosFromCoords(generatedObjects[i].coords[0], generatedObjects[i].coords[1]), generatedObjects[i].coords[0], generatedObjects[i].coords[1]));
        }
        // Every deployment position is both forbidden, as a player position, and occupied.
        for (int i = 0; i < deploymentPositions.Count; i++)
        {
            List<int> coords = getCoordsFromVectorPos(deploymentPositions[i]);
            forbiddenSpacesCoords.Add(coords);
            // Deployment spaces are recorded under army 0, so objects count them as enemies unless
            // isAlly on the army-99 ArmyInfo accepts 0.
            currentlyOccupiedCoords.Add(new CoordGenerationData(0, deploymentPositions[i], coords[0], coords[1]));
            Logger.Log("   Forbidden Space #" + i + ": " + forbiddenSpacesCoords[forbiddenSpacesCoords.Count - 1][0] + "," + forbiddenSpacesCoords[forbiddenSpacesCoords.Count - 1][1]);
        }

        for (int i = 0; i < objectGroupsToGenerate.Count; i++)
        {
            Logger.Log("- generating objects in BattleGen w/ " + objectGroupsToGenerate[i].numberOfObjs.ToString() + " " + Util.concatenateStringList(objectGroupsToGenerate[i].permittedTypes, ", ", true, 0));
            // The object count is drawn from the group's numberOfObjs range.
            int numberOfObjects = objectGroupsToGenerate[i].numberOfObjs.ChooseFromRange();
            ArmyInfo armyForObjects = new ArmyInfo();
            // Objects are placed for army 99, using an ArmyInfo that is otherwise left at its
            // defaults.
            armyForObjects.num = 99;
            for (int x = 0; x < numberOfObjects; x++)
            {
                //generate this object
                string chosenType = Util.pickFromAmongStrings(objectGroupsToGenerate[i].permittedTypes);
                // unitData stays null when no library entry matches the chosen type.
                LoadedCharacter unitData = null;
                Logger.Log("   - - - - - - - - - - - - - - - - - ");
                Logger.Log("   object " + x + " will be a " + chosenType);
                // The first library entry whose loadID equals the chosen type is used. With no
                // match, the object is skipped with a log line.
                for (int a = 0; a < objectLibrary.Count; a++)
                {
                    string loadID;
                    objectLibrary[a].TryGetValue("loadID", out loadID);
                    if (loadID != null & loadID == chosenType)
                    {
                        // Util.convertTemplateToUnit builds the object from the library
                        // dictionary.
                        unitData = Util.convertTemplateToUnit(objectLibrary[a]);
                        break;
                    }
                }

                if (unitData != null)
                {
                    // With army 99, the object counts earlier objects and bridges, also army 99,
                    // as teammates in weightSpaceList.
                    unitData.unitArmy = 99;
                    // Placement works as for army units, with forbiddenSpacesCoords taking the
                    // place of player positions.
                    unitData = pickUnitCoords(unitData, armyForObjects, currentlyOccupiedCoords, forbiddenSpacesCoords);

                    Logger.Log("   object " + x + " unitData created at " + unitData.coords[0] + "," + unitData.coords[1] + "; item chance = " + objectGroupsToGenerate[i].itemChance.ToString() + " / 100");
                    // The item roll works as for army units: it passes when below itemChance and
                    // needs a parsed commonality range.
                    if (objectGroupsToGenerate[i].itemChance > 0)
                    {
                        int roll = Util.getRandomInt(0, 100);
                        if (roll < objectGroupsToGenerate[i].itemChance)
                        {
                            if (objectGroupsToGenerate[i].itemCommonalityRange.hasParsed == true)
                            {
                                string newName = ItemGen.getRandomItem("", "", -1, -1, objectGroupsToGenerate[i].itemCommonalityRange.min, objectGroupsToGenerate[i].itemCommonalityRange.max, true, true);
                                Logger.Log("     rolled a " + roll + "; now generating " + newName + " to add to inventory!");
                                Item newItem = ItemGen.generateItem(newName, "", 0, null);
                                if (newItem != null)
                                {
                                    unitData.inventory.Add(newItem);
                                }
                                else
                                {
                                    Logger.Log("Error: could not generate item " + newName + " to stick in " + unitData.getName());
                                }
                            }
                        }
                    }

                    generatedObjects.Add(unitData);
                    // The object is recorded at once so later objects skip this space.
                    currentlyOccupiedCoords.Add(new CoordGenerationData(unitData.unitArmy, getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]), unitData.coords[0], unitData.coords[1]));
                }
                else
                {
                    Logger.Log("Error: could not generate unit " + chosenType + "!");
                }
            }
        }
        Logger.Log("FINISHED GENERATING OBJECTS! generatedObjects.Count = " + generatedObjects.Count);
        return generatedObjects;
    }

    /// <summary>
    /// Finds one-space-wide gaps of non-solid terrain between solid banks and places a bridge
    /// object on each gap and on its level banks. A gap qualifies when exactly two cardinal
    /// neighbours share its phase, the entries at list positions 0 and 1 or 2 and 3 are solid, and
    /// a qualifying pair of diagonal positions is solid or off the map. One bridge type is chosen
    /// per call and used for every bridge.
    /// </summary>
    private List<LoadedCharacter> generateBridges(List<Dictionary<string, string>> objectLibrary)
    {
        Logger.Log("running generateBridges() in BattleGen");
        List<LoadedCharacter> generatedBridges = new List<LoadedCharacter>();
        // Wood appears twice in the choice string, so with an even pick two draws in three give
        // BridgeWood.
        string bridgeType = Util.pickFromString("BridgeWood/BridgeWood/BridgeStone", '/');
        for (int i = 0; i < terrain.Count; i++)
        {
            if (terrain[i].phase != "solid")
            {
                // The bridge height is one above the gap's own elevation. addHazards puts hazard
                // spaces at 0, so for those gaps the included banks are the ones at elevation 1.
                int spaceElevation = getElevOnSpace(i) + 1;
                List<int> adjSpaces = Util.getAdjacentAndDiagonalPositions(i, mapWidth, mapHeight, true); //diagonals live at the end of the list
                int matchingAdjacent = 0; //find tiles on opposite sides
                List<int> nonMatchString = new List<int>(); //find empty tiles in a line
                bool bridgeable = false;
                // The gap itself is always a bridge spot. Level solid cardinal banks are added
                // below.
                List<int> bridgeSpots = new List<int> { i };
                for (int j = 0; j < adjSpaces.Count; j++)
                {
                    int adjSpace = adjSpaces[j];
                    if (adjSpace > -1 && adjSpace < terrain.Count)
                    {
                        // Cardinal neighbours (list positions 0 to 3) that share the gap's phase
                        // are counted. Diagonals that share it are ignored.
                        if (terrain[adjSpace].phase == terrain[i].phase)
                        {
                            if (j < 4)
                            {
                                matchingAdjacent++;
                            }
                        }
                        else
                        {
                            // Solid neighbours are recorded by list position. Only cardinal banks
                            // at exactly the bridge height become extra bridge spots.
                            if (terrain[adjSpace].phase == "solid")
                            {
                                nonMatchString.Add(j);
                                if (j < 4 && getElevOnSpace(adjSpace) == spaceElevation)
                                {
                                    bridgeSpots.Add(adjSpace);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Off-map diagonals count as banks in the pattern test. Off-map cardinals
                        // do not.
                        if (j >= 4)
                        {
                            nonMatchString.Add(j);
                        }
                    }
                }
                // Exactly two matching cardinals plus one solid opposite pair means the other two
                // cardinals continue the gap, so the bridge spans across it.
                if (matchingAdjacent == 2)
                {
                    if (Util.isIntInList(nonMatchString, 0) && Util.isIntInList(nonMatchString, 1))
                    {
                        // The diagonal test accepts positions 4 and 5, 6 and 7, 4 and 6, or 5 and
                        // 7, each position being solid or off the map.
                        if (Util.isIntInList(nonMatchString, 4) && Util.isIntInList(nonMatchString, 5) || Util.isIntInList(nonMatchString, 6) && Util.isIntInList(nonMatchString, 7))
                        {
                            bridgeable = true;
                        }
                        else if (Util.isIntInList(nonMatchString, 4) && Util.isIntInList(nonMatchString, 6) || Util.isIntInList(nonMatchString, 5) && Util.isIntInList(nonMatchString, 7))
                        {
                            bridgeable = true;
                        }
                    }
                    else if (Util.isIntInList(nonMatchString, 2) && Util.isIntInList(nonMatchString, 3))
                    {
                        if (Util.isIntInList(nonMatchString, 4) && Util.isIntInList(nonMatchString, 5) || Util.isIntInList(nonMatchString, 6) && Util.isIntInList(nonMatchString, 7))
                        {
                            bridgeable = true;
                        }
                        else if (Util.isIntInList(nonMatchString, 4) && Util.isIntInList(nonMatchString, 6) || Util.isIntInList(nonMatchString, 5) && Util.isIntInList(nonMatchString, 7))
                        {
                            bridgeable = true;
                        }
                    }
                    
                    if (bridgeable)
                    {
                        LoadedCharacter unitData = null;
                        // The bridge template is looked up by loadID for each qualifying gap. If
                        // the library has no entry for the chosen type, the gap gets no bridge.
                        for (int a = 0; a < objectLibrary.Count; a++)
                        {
                            string loadID;
                            objectLibrary[a].TryGetValue("loadID", out loadID);
                            if (loadID != null & loadID == bridgeType)
                            {
                                unitData = Util.convertTemplateToUnit(objectLibrary[a]);
                                break;
                            }
                        }
                        // The same template object is updated for each spot and passed through
                        // Util.cloneUnit before it is stored. Each spot gets a fresh uniqueID.
                        for (int x = 0; x < bridgeSpots.Count; x++)
                        {
                            if (unitData != null)
                            {
                                unitData.unitArmy = 99; //bridges have no army--treat similarly to destructible terrain/objects
                                // Each spot stores its row, its column and the bridge height as
                                // coords.
                                unitData.coords = getCoordsFromVectorPos(bridgeSpots[x]);
                                unitData.coords.Add(spaceElevation);
                                unitData.uniqueID = UniqueID.nextCharID();
                                generatedBridges.Add(Util.cloneUnit(unitData));
                            }
                        }
                    }
                }
            }
        }
        return generatedBridges;
    }

    /// <summary>
    /// Rebuilds terrain from the given settings and returns it. Tilesets are shuffled and cut to at
    /// most two. Elevations are drawn from a weighted list, and spaces above elevation 1 use a
    /// single base tileset. The fixed order after building is: level pits, add hazards, count
    /// tilesets, bake. Hazards must be in place when counts are taken, and counts must exist before
    /// baking reads them.
    /// </summary>
    public List<BattleSpace> generateMap(int newWidth, int newHeight, string genLogic, List<string> newTilesets, List<string> newHazardTileSets, int newHazardFreq, int newHazardArea, int newMaxElev, int newElevSmoothing)
    {
        Logger.Log("running generateMap() in BattleGen");
        Logger.Log("   newWidth = " + newWidth + ", newHeight = " + newHeight + ", newHazardFreq = " + newHazardFreq + ", newHazardArea = " + newHazardArea + ", newMaxElev = " + newMaxElev + ", newElevSmoothing = " + newElevSmoothing);
        Logger.Log("   newTilesets = " + Util.concatenateStringList(newTilesets, ",", false, 0) + ", newHazardTileSets = " + Util.concatenateStringList(newHazardTileSets, ",", false, 0));
        mapWidth = newWidth;
        mapHeight = newHeight;
        generationLogic = genLogic;
        hazardFreq = newHazardFreq;
        hazardArea = newHazardArea;
        maxElev = newMaxElev;
        elevSmoothing = newElevSmoothing;
        // Tilesets are shuffled before the cut, so which ones survive the cut is random.
        tileSets = Util.shuffleStrings(newTilesets);

        tileSets = Util.cullStringListToLength(tileSets, 2, "end"); //limit to 2 tilesets per map
        Logger.Log("   shuffled and culled tileSets: " + Util.concatenateStringList(tileSets, ",", false, 0));

        hazardTileSet = "";
        // Only the first entry of newHazardTileSets is used.
        if (newHazardTileSets.Count > 0)
        {
            hazardTileSet = newHazardTileSets[0];
        }
        // newTilesets must hold at least one entry. The base tileset preference is Cave, then
        // Snow, then Grass, and otherwise the first shuffled tileset.
        string baseTileSet = tileSets[0];
        if (Util.isStringInList(tileSets, "Cave"))
        {
            baseTileSet = "Cave";
        }
        else if (Util.isStringInList(tileSets, "Snow"))
        {
            baseTileSet = "Snow";
        }
        else if (Util.isStringInList(tileSets, "Grass"))
        {
            baseTileSet = "Grass";
        }

        // Elevation weights. Example, if the range list is 1,2,3 and elevSmoothing is 2: index 2
        // adds nothing, index 1 adds two 2s, and index 0 adds four 1s. The result is
        // 1,2,3,2,2,1,1,1,1, so 1 comes up five times in nine, 2 three times and 3 once.
        intRng newRange = new intRng(0, 0);
        newRange.Set(1, newMaxElev);
        List<int> totalElevations = newRange.ToList();
        if (totalElevations.Count > 1) //"we're expanding our list"
        {
            int lastIndex = totalElevations.Count - 1; //"we're starting at the last index"
            int numTimesToAdd = 0; //"we always add last one to the end before we smooth the rest"
            for (int i = lastIndex; i >= 0; i--)
            {
                for (int x = 0; x < numTimesToAdd; x++)
                {
                    totalElevations.Add(totalElevations[i]);
                }
                if (numTimesToAdd == 0) //"we're always adding numElevations*2 duplicates of the first elevation"
                {
                    numTimesToAdd++;
                }
                numTimesToAdd *= elevSmoothing;
            }
        }

        // Earlier terrain is discarded. flaggedForBakeCheck is not cleared here, but bakeTiles
        // empties it after every run.
        terrain = new List<BattleSpace>();
        // Dungeon: every space becomes a Blank tile at elevation 0. These spaces are not queued
        // for baking here, so bakeTiles does not rework them.
        if (generationLogic == "Dungeon")
        {
            for (int i = 0; i < mapHeight * mapWidth; i++)
            {
                BattleSpace newSpace = new BattleSpace();
                newSpace.tileset = "Blank";
                newSpace.tileType = Util.decapitalizeString("blank");
                newSpace.elevation = 0;

                terrain.Add(newSpace);
            }
            // The room count is the smaller of floor(width / 6) and floor(height / 6), so a 12 by
            // 8 map gives min(2, 1) = 1.
            int roomsWide = Mathf.FloorToInt(mapWidth / 6f);
            int roomsHigh = Mathf.FloorToInt(mapHeight / 6f);
            int numRooms = roomsHigh;
            if (roomsWide < roomsHigh)
            {
                numRooms = roomsWide;
            }
            Logger.Log("   making " + numRooms + " rooms");
        }
        else
        {
            for (int i = 0; i < mapHeight * mapWidth; i++)
            {
                // Each space draws an elevation from the weighted list and is queued for baking.
                int pickRandomEntry = Util.pickFromAmongInts(totalElevations);
                // A tileset is always drawn, but an elevation above 1 overrides it with the base
                // tileset, so mixed tilesets appear only on the lowest level.
                string randomTileSet = Util.pickFromAmongStrings(tileSets);
                if (pickRandomEntry > 1)
                {
                    randomTileSet = baseTileSet;
                }
                BattleSpace newSpace = new BattleSpace();
                newSpace.tileset = randomTileSet;
                newSpace.tileType = Util.decapitalizeString(randomTileSet);
                newSpace.elevation = pickRandomEntry;

                terrain.Add(newSpace);
                flaggedForBakeCheck.Add(i);
            }
        }

        // Order matters: pits are levelled before hazards overwrite spaces, hazards exist before
        // tilesets are counted, and counts exist before bakeTiles calls getTileVariant.
        fixImpassableTiles();
        addHazards();
        countTilesets();
        bakeTiles();
        Logger.Log("FINISHED GENERATING TERRAIN! terrain.Count = " + terrain.Count);
        return terrain;
    }

    /// <summary>
    /// Derives a tile ID for one space from the elevation and tileset of its eight neighbours.
    /// Neighbour tile IDs are never read, so spaces can be baked in any order. Hazard base IDs come
    /// back unchanged. Otherwise a lower neighbour produces a cliff variant; with no lower
    /// neighbour, a different tileset next door at the same level produces a transition named
    /// baseID-othertileset plus a shape suffix. allowFlagging queues neighbours for rebaking, and
    /// forceBaseTile suppresses transitions.
    /// </summary>
    public string getTileVariant(int spacePos, string baseID, bool allowFlagging, bool forceBaseTile)
    {
        string tileID = baseID;
        string tileSet = terrain[spacePos].tileset;
        int elev = terrain[spacePos].elevation;

        // Hazard tiles keep baseID. With allowFlagging, their same-elevation neighbours are queued
        // so those neighbours can rebake their edges against the hazard.
        if (Util.isStringInList(baseHazardTiles, baseID))
        {
            if (allowFlagging)
            {
                // Neighbour layout used throughout: -1 is left, +1 right, -mapWidth above,
                // +mapWidth below, and the diagonals combine these. The % and / tests keep each
                // lookup on the map; for example, on a 12-wide map space 24 (row 2, column 0) has
                // no left or diagonal-left neighbours.
                if (spacePos % mapWidth > 0)
                {
                    if (terrain[spacePos - 1].elevation == elev)
                    {
                        flaggedForBakeCheck.Add(spacePos - 1);
                    }
                }
                if (spacePos % mapWidth < mapWidth - 1)
                {
                    if (terrain[spacePos + 1].elevation == elev)
                    {
                        flaggedForBakeCheck.Add(spacePos + 1);
                    }
                }
                // Integer division gives the row, so a row above 0 means an upper neighbour
                // exists.
                if (Mathf.Floor(spacePos / mapWidth) > 0)
                {
                    if (terrain[spacePos - mapWidth].elevation == elev)
                    {
                        flaggedForBakeCheck.Add(spacePos - mapWidth);
                    }
                }
                if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1)
                {
                    if (terrain[spacePos + mapWidth].elevation == elev)
                    {
                        flaggedForBakeCheck.Add(spacePos + mapWidth);
                    }
                }
                if (Mathf.Floor(spacePos / mapWidth) > 0 && spacePos % mapWidth > 0)
                {
                    if (terrain[spacePos - mapWidth - 1].elevation == elev)
                    {
                        flaggedForBakeCheck.Add(spacePos - mapWidth - 1);
                    }
                }
                if (Mathf.Floor(spacePos / mapWidth) > 0 && spacePos % mapWidth < mapWidth - 1)
                {
                    if (terrain[spacePos - mapWidth + 1].elevation == elev)
                    {
                        flaggedForBakeCheck.Add(spacePos - mapWidth + 1);
                    }
                }
                if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1 && spacePos % mapWidth > 0)
                {
                    if (terrain[spacePos + mapWidth - 1].elevation == elev)
                    {
                        flaggedForBakeCheck.Add(spacePos + mapWidth - 1);
                    }
                }
                if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1 && spacePos % mapWidth < mapWidth - 1)
                {
                    if (terrain[spacePos + mapWidth + 1].elevation == elev)
                    {
                        flaggedForBakeCheck.Add(spacePos + mapWidth + 1);
                    }
                }
            }
        }
        else
        {
            // Cliff check: a direction is recorded when that neighbour is lower. The exception is
            // a hazard neighbour exactly one level lower, which is left for the transition branch.
            bool foundAhigherTile = false;
            List<string> tooHighString = new List<string>();

            if (spacePos % mapWidth > 0)
            {
                if (terrain[spacePos - 1].elevation < elev)
                {
                    // Example: for this space at elevation 2, a Grass neighbour at 1 is recorded,
                    // a Water neighbour at 1 is not, and a Water neighbour at 0 is.
                    if (!Util.isStringInList(hazardTilesets, terrain[spacePos - 1].tileset) || terrain[spacePos - 1].elevation < elev - 1)
                    {
                        tooHighString.Add("L");
                        foundAhigherTile = true;
                    }
                }
            }
            if (spacePos % mapWidth < mapWidth - 1)
            {
                if (terrain[spacePos + 1].elevation < elev)
                {
                    if (!Util.isStringInList(hazardTilesets, terrain[spacePos + 1].tileset) || terrain[spacePos + 1].elevation < elev - 1)
                    {
                        tooHighString.Add("R");
                        foundAhigherTile = true;
                    }
                }
            }
            if (Mathf.Floor(spacePos / mapWidth) > 0)
            {
                if (terrain[spacePos - mapWidth].elevation < elev)
                {
                    if (!Util.isStringInList(hazardTilesets, terrain[spacePos - mapWidth].tileset) || terrain[spacePos - mapWidth].elevation < elev - 1)
                    {
                        tooHighString.Add("T");
                        foundAhigherTile = true;
                    }
                }
            }
            if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1)
            {
                if (terrain[spacePos + mapWidth].elevation < elev)
                {
                    if (!Util.isStringInList(hazardTilesets, terrain[spacePos + mapWidth].tileset) || terrain[spacePos + mapWidth].elevation < elev - 1)
                    {
                        tooHighString.Add("B");
                        foundAhigherTile = true;
                    }
                }
            }
            if (Mathf.Floor(spacePos / mapWidth) > 0 && spacePos % mapWidth > 0)
            {
                if (terrain[spacePos - mapWidth - 1].elevation < elev)
                {
                    if (!Util.isStringInList(hazardTilesets, terrain[spacePos - mapWidth - 1].tileset) || terrain[spacePos - mapWidth - 1].elevation < elev - 1)
                    {
                        tooHighString.Add("TL");
                        foundAhigherTile = true;
                    }
                }
            }
            if (Mathf.Floor(spacePos / mapWidth) > 0 && spacePos % mapWidth < mapWidth - 1)
            {
                if (terrain[spacePos - mapWidth + 1].elevation < elev)
                {
                    if (!Util.isStringInList(hazardTilesets, terrain[spacePos - mapWidth + 1].tileset) || terrain[spacePos - mapWidth + 1].elevation < elev - 1)
                    {
                        tooHighString.Add("TR");
                        foundAhigherTile = true;
                    }
                }
            }
            if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1 && spacePos % mapWidth > 0)
            {
                if (terrain[spacePos + mapWidth - 1].elevation < elev)
                {
                    if (!Util.isStringInList(hazardTilesets, terrain[spacePos + mapWidth - 1].tileset) || terrain[spacePos + mapWidth - 1].elevation < elev - 1)
                    {
                        tooHighString.Add("BL");
                        foundAhigherTile = true;
                    }
                }
            }
            if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1 && spacePos % mapWidth < mapWidth - 1)
            {
                if (terrain[spacePos + mapWidth + 1].elevation < elev)
                {
                    if (!Util.isStringInList(hazardTilesets, terrain[spacePos + mapWidth + 1].tileset) || terrain[spacePos + mapWidth + 1].elevation < elev - 1)
                    {
                        tooHighString.Add("BR");
                        foundAhigherTile = true;
                    }
                }
            }
            // With drops found, the suffix depends on which directions were recorded. The first
            // matching test wins, so test order decides overlapping cases.
            if (foundAhigherTile)
            {
                // One drop: a side gives Edge plus that side, and a corner gives Outer plus the
                // opposite corner. For example, when only the lower-left neighbour is lower, the
                // result is OuterTR.
                if (tooHighString.Count == 1)
                {
                    if (tooHighString[0] == "B" || tooHighString[0] == "T" || tooHighString[0] == "L" || tooHighString[0] == "R")
                    {
                        tileID = baseID + "Edge" + tooHighString[0];
                    }
                    else if (tooHighString[0] == "BL")
                    {
                        tileID = baseID + "OuterTR";
                    }
                    else if (tooHighString[0] == "BR")
                    {
                        tileID = baseID + "OuterTL";
                    }
                    else if (tooHighString[0] == "TL")
                    {
                        tileID = baseID + "OuterBR";
                    }
                    else if (tooHighString[0] == "TR")
                    {
                        tileID = baseID + "OuterBL";
                    }
                }
                else if (tooHighString.Count == 2)
                {
                    // Two drops: a side with a corner on the far side gives PJunc or P2Junc, and
                    // two opposite sides give Sides. Two adjacent sides give Tip named for the
                    // opposite corner. A side with a corner on its own side falls back to that
                    // side's Edge (B with BL gives EdgeB). Two corners give 2Tip or XTip.
                    if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "TR"))
                    {
                        tileID = baseID + "PJuncB";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "PJuncT";
                    }
                    else if (Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "PJuncL";
                    }
                    else if (Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "PJuncR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "P2JuncB";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "P2JuncT";
                    }
                    else if (Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "TR"))
                    {
                        tileID = baseID + "P2JuncL";
                    }
                    else if (Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "P2JuncR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "T"))
                    {
                        tileID = baseID + "SidesBT";
                    }
                    else if (Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "SidesLR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L"))
                    {
                        tileID = baseID + "TipTR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "TipTL";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "L"))
                    {
                        tileID = baseID + "TipBR";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "TipBL";
                    }
                    else if (Util.isStringInList(tooHighString, "B"))
                    {
                        tileID = baseID + "EdgeB";
                    }
                    else if (Util.isStringInList(tooHighString, "T"))
                    {
                        tileID = baseID + "EdgeT";
                    }
                    else if (Util.isStringInList(tooHighString, "L"))
                    {
                        tileID = baseID + "EdgeL";
                    }
                    else if (Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "EdgeR";
                    }
                    else if (Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "2TipB";
                    }
                    else if (Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "2TipT";
                    }
                    else if (Util.isStringInList(tooHighString, "BL") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "2TipL";
                    }
                    else if (Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "TR"))
                    {
                        tileID = baseID + "2TipR";
                    }
                    else if (Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "XTipL";
                    }
                    else if (Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "XTipR";
                    }
                }
                else if (tooHighString.Count == 3)
                {
                    // Three drops: three sides give 3 plus the side opposite the missing one, and
                    // three corners give 3Tip named for the corner opposite the missing one. Two
                    // adjacent sides with their shared corner give Tip, and a lone side with far
                    // corners gives a Junc suffix. Remaining mixes fall through to Sides, Crnr,
                    // Edge and Tip; for example, B, BL and BR give EdgeB.
                    if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "3B";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "3T";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "3R";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "L"))
                    {
                        tileID = baseID + "3L";
                    }
                    else if (Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "BL") && Util.isStringInList(tooHighString, "TR"))
                    {
                        tileID = baseID + "3TipBR";
                    }
                    else if (Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "3TipTR";
                    }
                    else if (Util.isStringInList(tooHighString, "BL") && Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "3TipBL";
                    }
                    else if (Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "3TipTL";
                    }
                    //dual corners

                    else if (!Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "TipTL";
                    }
                    else if (!Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "BL") && Util.isStringInList(tooHighString, "L"))
                    {
                        tileID = baseID + "TipTR";
                    }
                    else if (!Util.isStringInList(tooHighString, "BL") && Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "TipBL";
                    }
                    else if (!Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "L"))
                    {
                        tileID = baseID + "TipBR";
                    }

                    //flagged despite *not* appearing with the counterpart
                    else if (Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "TR"))
                    {
                        tileID = baseID + "PJuncB";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "PJuncT";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "PJuncL";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "BL") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "PJuncR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "P2JuncB";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "BL") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "P2JuncT";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "TR"))
                    {
                        tileID = baseID + "P2JuncL";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "P2JuncR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "TJuncB";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "TJuncT";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "TJuncL";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "TJuncR";
                    }

                    //flagged despite *not* appearing with alt counterpart, and also sides
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "SidesBT";
                    }
                    else if (Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "T"))
                    {
                        tileID = baseID + "SidesLR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "TR"))
                    {
                        tileID = baseID + "CrnrBL";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "CrnrBR";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "CrnrTL";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "CrnrTR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "BL") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "EdgeB";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "TR"))
                    {
                        tileID = baseID + "EdgeT";
                    }
                    else if (Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "BL") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "EdgeL";
                    }
                    else if (Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "TR"))
                    {
                        tileID = baseID + "EdgeR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L"))
                    {
                        tileID = baseID + "TipTR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "TipTL";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "L"))
                    {
                        tileID = baseID + "TipBR";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "TipBL";
                    }
                }
                else if (tooHighString.Count > 3)
                {
                    // Four or more drops: all four sides give 4, and three sides give 3 plus the
                    // side opposite the missing one. Other sets reuse the Sides, Crnr, Tip and
                    // Junc suffixes, and four corners with no side give 4Tip. A set that matches
                    // no test keeps baseID.
                    if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "4";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "3B";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "3T";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "3R";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "L"))
                    {
                        tileID = baseID + "3L";
                    }

                    //flagged despite *not* appearing with the counterpart or with the full 4
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "SidesBT";
                    }
                    else if (Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "T"))
                    {
                        tileID = baseID + "SidesLR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "TR"))
                    {
                        tileID = baseID + "CrnrBL";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "CrnrBR";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "CrnrTL";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "CrnrTR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "TipTR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "L"))
                    {
                        tileID = baseID + "TipTL";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "R"))
                    {
                        tileID = baseID + "TipBR";
                    }
                    else if (Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L"))
                    {
                        tileID = baseID + "TipBL";
                    }

                    //flagged despite *not* appearing with the counterpart, nor with cardinals
                    else if (Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "TR"))
                    {
                        tileID = baseID + "PJuncB";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "PJuncT";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "PJuncL";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "BL") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "PJuncR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "P2JuncB";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "BL") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "P2JuncT";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "TR"))
                    {
                        tileID = baseID + "P2JuncL";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && !Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "P2JuncR";
                    }
                    else if (Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "TL"))
                    {
                        tileID = baseID + "TJuncB";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "TJuncT";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && Util.isStringInList(tooHighString, "L") && !Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "BR"))
                    {
                        tileID = baseID + "TJuncL";
                    }
                    else if (!Util.isStringInList(tooHighString, "B") && !Util.isStringInList(tooHighString, "L") && Util.isStringInList(tooHighString, "R") && !Util.isStringInList(tooHighString, "T") && Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "TJuncR";
                    }

                    //4 corners (for 8-element lists only)
                    else if (Util.isStringInList(tooHighString, "BR") && Util.isStringInList(tooHighString, "TR") && Util.isStringInList(tooHighString, "TL") && Util.isStringInList(tooHighString, "BL"))
                    {
                        tileID = baseID + "4Tip";
                    }
                }
            }
            else
            {
                //natural and hazard tilesets:
                List<string> tooHighTileList = new List<string>();
                // Transition lists. tooHighTileList holds left, right, above and below; the corner
                // list holds top-left, top-right, bottom-left and bottom-right. A slot holds the
                // neighbour's tileset when it differs and sits at this level (or is a hazard one
                // level lower), and "" otherwise, so each list always has four entries.
                List<string> tooHighTileListCorners = new List<string>();
                // Turns true when any slot, side or corner, holds a different tileset.
                bool foundOtherTileset = false;

                // Neighbours at this level, or hazards one level below, are queued with
                // allowFlagging even when their tileset matches this one.
                if (spacePos % mapWidth > 0 && (terrain[spacePos - 1].elevation == terrain[spacePos].elevation || (Util.isStringInList(hazardTilesets, terrain[spacePos - 1].tileset) && terrain[spacePos - 1].elevation == terrain[spacePos].elevation - 1)))
                {
                    // A neighbour with the same tileset leaves "" in its slot.
                    if (terrain[spacePos - 1].tileset != tileSet)
                    {
                        //both can be non-grass biomes that are flagged for rebake!
                        tooHighTileList.Add(terrain[spacePos - 1].tileset);
                        foundOtherTileset = true;
                    }
                    else
                        tooHighTileList.Add("");
                    if (allowFlagging)
                    {
                        flaggedForBakeCheck.Add(spacePos - 1);
                    }
                }
                else
                    tooHighTileList.Add("");

                if (spacePos % mapWidth < mapWidth - 1 && (terrain[spacePos + 1].elevation == terrain[spacePos].elevation || (Util.isStringInList(hazardTilesets, terrain[spacePos + 1].tileset) && terrain[spacePos + 1].elevation == terrain[spacePos].elevation - 1)))
                {
                    if (terrain[spacePos + 1].tileset != tileSet)
                    {
                        //both can be non-grass biomes that are flagged for rebake!
                        tooHighTileList.Add(terrain[spacePos + 1].tileset);
                        foundOtherTileset = true;
                    }
                    else
                        tooHighTileList.Add("");
                    if (allowFlagging)
                    {
                        flaggedForBakeCheck.Add(spacePos + 1);
                    }
                }
                else
                    tooHighTileList.Add("");

                if (Mathf.Floor(spacePos / mapWidth) > 0 && (terrain[spacePos - mapWidth].elevation == terrain[spacePos].elevation || (Util.isStringInList(hazardTilesets, terrain[spacePos - mapWidth].tileset) && terrain[spacePos - mapWidth].elevation == terrain[spacePos].elevation - 1)))
                {
                    if (terrain[spacePos - mapWidth].tileset != tileSet)
                    {
                        //both can be non-grass biomes that are flagged for rebake!
                        tooHighTileList.Add(terrain[spacePos - mapWidth].tileset);
                        foundOtherTileset = true;
                    }
                    else
                        tooHighTileList.Add("");
                    if (allowFlagging)
                    {
                        flaggedForBakeCheck.Add(spacePos - mapWidth);
                    }
                }
                else
                    tooHighTileList.Add("");

                if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1 && (terrain[spacePos + mapWidth].elevation == terrain[spacePos].elevation || (Util.isStringInList(hazardTilesets, terrain[spacePos + mapWidth].tileset) && terrain[spacePos + mapWidth].elevation == terrain[spacePos].elevation - 1)))
                {
                    if (terrain[spacePos + mapWidth].tileset != tileSet)
                    {
                        //both can be non-grass biomes that are flagged for rebake!
                        tooHighTileList.Add(terrain[spacePos + mapWidth].tileset);
                        foundOtherTileset = true;
                    }
                    else
                        tooHighTileList.Add("");
                    if (allowFlagging)
                    {
                        flaggedForBakeCheck.Add(spacePos + mapWidth);
                    }
                }
                else
                    tooHighTileList.Add("");

                if (Mathf.Floor(spacePos / mapWidth) > 0 && spacePos % mapWidth > 0 && (terrain[spacePos - mapWidth - 1].elevation == terrain[spacePos].elevation || (Util.isStringInList(hazardTilesets, terrain[spacePos - mapWidth - 1].tileset) && terrain[spacePos - mapWidth - 1].elevation == terrain[spacePos].elevation - 1)))
                {
                    if (terrain[spacePos - mapWidth - 1].tileset != tileSet)
                    {
                        //both can be non-grass biomes that are flagged for rebake!
                        tooHighTileListCorners.Add(terrain[spacePos - mapWidth - 1].tileset);
                        foundOtherTileset = true;
                    }
                    else
                        tooHighTileListCorners.Add("");
                    if (allowFlagging)
                    {
                        flaggedForBakeCheck.Add(spacePos - mapWidth - 1);
                    }
                }
                else
                    tooHighTileListCorners.Add("");

                if (Mathf.Floor(spacePos / mapWidth) > 0 && spacePos % mapWidth < mapWidth - 1 && (terrain[spacePos - mapWidth + 1].elevation == terrain[spacePos].elevation || (Util.isStringInList(hazardTilesets, terrain[spacePos - mapWidth + 1].tileset) && terrain[spacePos - mapWidth + 1].elevation == terrain[spacePos].elevation - 1)))
                {
                    if (terrain[spacePos - mapWidth + 1].tileset != tileSet)
                    {
                        //both can be non-grass biomes that are flagged for rebake!
                        tooHighTileListCorners.Add(terrain[spacePos - mapWidth + 1].tileset);
                        foundOtherTileset = true;
                    }
                    else
                        tooHighTileListCorners.Add("");
                    if (allowFlagging)
                    {
                        flaggedForBakeCheck.Add(spacePos - mapWidth + 1);
                    }
                }
                else
                    tooHighTileListCorners.Add("");

                if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1 && spacePos % mapWidth > 0 && (terrain[spacePos + mapWidth - 1].elevation == terrain[spacePos].elevation || (Util.isStringInList(hazardTilesets, terrain[spacePos + mapWidth - 1].tileset) && terrain[spacePos + mapWidth - 1].elevation == terrain[spacePos].elevation - 1)))
                {
                    if (terrain[spacePos + mapWidth - 1].tileset != tileSet)
                    {
                        //both can be non-grass biomes that are flagged for rebake!
                        tooHighTileListCorners.Add(terrain[spacePos + mapWidth - 1].tileset);
                        foundOtherTileset = true;
                    }
                    else
                        tooHighTileListCorners.Add("");
                    if (allowFlagging)
                    {
                        flaggedForBakeCheck.Add(spacePos + mapWidth - 1);
                    }
                }
                else
                    tooHighTileListCorners.Add("");

                if (Mathf.Floor(spacePos / mapWidth) < mapHeight - 1 && spacePos % mapWidth < mapWidth - 1 && (terrain[spacePos + mapWidth + 1].elevation == terrain[spacePos].elevation || (Util.isStringInList(hazardTilesets, terrain[spacePos + mapWidth + 1].tileset) && terrain[spacePos + mapWidth + 1].elevation == terrain[spacePos].elevation - 1)))
                {
                    if (terrain[spacePos + mapWidth + 1].tileset != tileSet)
                    {
                        //both can be non-grass biomes that are flagged for rebake!
                        tooHighTileListCorners.Add(terrain[spacePos + mapWidth + 1].tileset);
                        foundOtherTileset = true;
                    }
                    else
                        tooHighTileListCorners.Add("");
                    if (allowFlagging)
                    {
                        flaggedForBakeCheck.Add(spacePos + mapWidth + 1);
                    }
                }
                else
                    tooHighTileListCorners.Add("");

                // forceBaseTile keeps the plain baseID even when other tilesets border the space.
                if (foundOtherTileset && !forceBaseTile)
                {
                    bool hazardDetected = false;
                    // Hazard neighbours take priority: if any slot holds a hazard tileset, the
                    // transition is drawn against a hazard.
                    List<string> combinedList = Util.getStringsInBothLists(hazardTilesets, tooHighTileList);
                    List<string> combinedListCorners = Util.getStringsInBothLists(hazardTilesets, tooHighTileListCorners);
                    if (combinedList.Count > 0 || combinedListCorners.Count > 0)
                    {
                        hazardDetected = true;
                    }

                    // baseSet is only the starting value, and both branches below replace it.
                    string tileMatch = baseSet;
                    if (!hazardDetected)
                    {
                        // Without a hazard, the most common different tileset among the sides is
                        // used, then among the corners, and finally baseSet.
                        tileMatch = Util.getMostCommonStringInList(tooHighTileList, baseSet);
                        if (tileMatch == null)
                        {
                            tileMatch = Util.getMostCommonStringInList(tooHighTileListCorners, baseSet);
                        }
                        if (tileMatch == null)
                        {
                            tileMatch = baseSet;
                        }
                    }
                    else
                    {
                        // Hazard names found among sides and corners are pooled before the most
                        // common one is taken.
                        tileMatch = Util.getMostCommonStringInList(Util.combineStringLists(combinedList, combinedListCorners), "");
                    }

                    // timesFound counts the sides and timesFoundCorners the corners that hold the
                    // matched tileset. Together they choose the shape suffix below.
                    int timesFound = Util.timesStringAppearsInList(tooHighTileList, tileMatch);
                    int timesFoundCorners = Util.timesStringAppearsInList(tooHighTileListCorners, tileMatch);

                    // Hazard transitions are always drawn on this space. Non-hazard ones are drawn
                    // only when this tileset has fewer spaces than the match, or the match is
                    // baseSet, so the rarer tileset carries the edge. Example: a Snow space (10
                    // spaces) next to Grass (60) gets a grass transition, while the Grass space
                    // stays plain unless Snow is baseSet. Castle and Wood count as 0, so they
                    // carry the edge against any counted tileset.
                    if (Util.isStringInList(hazardTilesets, tileMatch))
                    {
                        // Side counts: 4 gives suffix 4, and 3 gives 3 plus the side opposite the
                        // missing one. For 2, two adjacent sides give Crnr or Outer depending on
                        // the corner diagonally opposite them, and two opposite sides give Sides.
                        if (timesFound == 4)
                        {
                            // Example: Water on all four sides gives baseID-water4.
                            tileID = baseID + "-" + Util.decapitalizeString(tileMatch) + "4";
                        }
                        else if (timesFound == 3)
                        {
                            tileID = baseID + "-" + Util.decapitalizeString(tileMatch);
                            // Example: matches in slots 0, 1 and 3 (left, right, below) give 3B.
                            if (tooHighTileList[0] == tileMatch && tooHighTileList[1] == tileMatch && tooHighTileList[3] == tileMatch)
                            {
                                tileID = tileID + "3B";
                            }
                            else if (tooHighTileList[0] == tileMatch && tooHighTileList[1] == tileMatch && tooHighTileList[2] == tileMatch)
                            {
                                tileID = tileID + "3T";
                            }
                            else if (tooHighTileList[1] == tileMatch && tooHighTileList[2] == tileMatch && tooHighTileList[3] == tileMatch)
                            {
                                tileID = tileID + "3R";
                            }
                            else if (tooHighTileList[0] == tileMatch && tooHighTileList[2] == tileMatch && tooHighTileList[3] == tileMatch)
                            {
                                tileID = tileID + "3L";
                            }
                        }
                        else if (timesFound == 2)
                        {
                            tileID = baseID + "-" + Util.decapitalizeString(tileMatch);

                            // Above and left with a matching bottom-right corner give CrnrTL;
                            // without that corner they give OuterTL.
                            if (tooHighTileList[2] == tileMatch)
                            {
                                if (tooHighTileList[0] == tileMatch)
                                {
                                    if (tooHighTileListCorners[3] == tileMatch)
                                    {
                                        tileID = tileID + "CrnrTL";
                                    }
                                    else
                                    {
                                        tileID = tileID + "OuterTL";
                                    }
                                }
                                else if (tooHighTileList[1] == tileMatch)
                                {
                                    if (tooHighTileListCorners[2] == tileMatch)
                                    {
                                        tileID = tileID + "CrnrTR";
                                    }
                                    else
                                    {
                                        tileID = tileID + "OuterTR";
                                    }
                                }
                                else if (tooHighTileList[3] == tileMatch)
                                {
                                    tileID = tileID + "SidesBT";
                                }
                            }
                            else if (tooHighTileList[3] == tileMatch)
                            {
                                if (tooHighTileList[0] == tileMatch)
                                {
                                    if (tooHighTileListCorners[1] == tileMatch)
                                    {
                                        tileID = tileID + "CrnrBL";
                                    }
                                    else
                                    {
                                        tileID = tileID + "OuterBL";
                                    }
                                }
                                else if (tooHighTileList[1] == tileMatch)
                                {
                                    if (tooHighTileListCorners[0] == tileMatch)
                                    {
                                        tileID = tileID + "CrnrBR";
                                    }
                                    else
                                    {
                                        tileID = tileID + "OuterBR";
                                    }
                                }
                                else if (tooHighTileList[2] == tileMatch)
                                {
                                    tileID = tileID + "SidesBT";
                                }
                            }
                            else if (tooHighTileList[0] == tileMatch)
                            {
                                if (tooHighTileList[1] == tileMatch)
                                {
                                    tileID = tileID + "SidesLR";
                                }
                            }
                        }
                        else if (timesFound == 1)
                        {
                            tileID = baseID + "-" + Util.decapitalizeString(tileMatch);
                            // One side gives Edge for that side. When one of the two corners on
                            // the far side also matches, the result is PJunc or P2Junc, and when
                            // both match it is TJunc; for example, left plus the bottom-right
                            // corner gives PJuncL.
                            if (tooHighTileList[0] == tileMatch)
                            {
                                if (tooHighTileListCorners[1] == tileMatch && tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "TJuncL";
                                }
                                else if (tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "PJuncL";
                                }
                                else if (tooHighTileListCorners[1] == tileMatch)
                                {
                                    tileID = tileID + "P2JuncL";
                                }
                                else
                                {
                                    tileID = tileID + "EdgeL";
                                }
                            }
                            else if (tooHighTileList[1] == tileMatch)
                            {
                                if (tooHighTileListCorners[0] == tileMatch && tooHighTileListCorners[2] == tileMatch)
                                {
                                    tileID = tileID + "TJuncR";
                                }
                                else if (tooHighTileListCorners[0] == tileMatch)
                                {
                                    tileID = tileID + "PJuncR";
                                }
                                else if (tooHighTileListCorners[2] == tileMatch)
                                {
                                    tileID = tileID + "P2JuncR";
                                }
                                else
                                {
                                    tileID = tileID + "EdgeR";
                                }
                            }
                            else if (tooHighTileList[2] == tileMatch)
                            {
                                if (tooHighTileListCorners[2] == tileMatch && tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "TJuncT";
                                }
                                else if (tooHighTileListCorners[2] == tileMatch)
                                {
                                    tileID = tileID + "PJuncT";
                                }
                                else if (tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "P2JuncT";
                                }
                                else
                                {
                                    tileID = tileID + "EdgeT";
                                }
                            }
                            else if (tooHighTileList[3] == tileMatch)
                            {
                                if (tooHighTileListCorners[0] == tileMatch && tooHighTileListCorners[1] == tileMatch)
                                {
                                    tileID = tileID + "TJuncB";
                                }
                                else if (tooHighTileListCorners[1] == tileMatch)
                                {
                                    tileID = tileID + "PJuncB";
                                }
                                else if (tooHighTileListCorners[0] == tileMatch)
                                {
                                    tileID = tileID + "P2JuncB";
                                }
                                else
                                {
                                    tileID = tileID + "EdgeB";
                                }
                            }
                        }
                        else if (timesFound == 0)
                        {
                            // No side: a single corner gives Tip plus that corner, and two corners
                            // give 2Tip or XTip. Three corners give 3Tip named for the corner
                            // opposite the missing one, and all four give 4Tip.
                            if (timesFoundCorners == 1)
                            {
                                // Example: only the top-left corner matching gives baseID-match
                                // plus TipTL.
                                tileID = baseID + "-" + Util.decapitalizeString(tileMatch) + "Tip";
                                //now find the dang corner!
                                if (tooHighTileListCorners[0] == tileMatch) tileID = tileID + "TL";
                                else if (tooHighTileListCorners[1] == tileMatch) tileID = tileID + "TR";
                                else if (tooHighTileListCorners[2] == tileMatch) tileID = tileID + "BL";
                                else if (tooHighTileListCorners[3] == tileMatch) tileID = tileID + "BR";
                            }
                            else if (timesFoundCorners == 2)
                            {
                                tileID = baseID + "-" + Util.decapitalizeString(tileMatch);

                                if (tooHighTileListCorners[0] == tileMatch && tooHighTileListCorners[1] == tileMatch)
                                {
                                    tileID = tileID + "2TipT";
                                }
                                else if (tooHighTileListCorners[2] == tileMatch && tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "2TipB";
                                }
                                else if (tooHighTileListCorners[0] == tileMatch && tooHighTileListCorners[2] == tileMatch)
                                {
                                    tileID = tileID + "2TipL";
                                }
                                else if (tooHighTileListCorners[1] == tileMatch && tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "2TipR";
                                }
                                else if (tooHighTileListCorners[0] == tileMatch && tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "XTipL";
                                }
                                else if (tooHighTileListCorners[1] == tileMatch && tooHighTileListCorners[2] == tileMatch)
                                {
                                    tileID = tileID + "XTipR";
                                }
                            }
                            else if (timesFoundCorners == 3)
                            {
                                tileID = baseID + "-" + Util.decapitalizeString(tileMatch) + "3Tip";

                                // Example: top-left, top-right and bottom-left matched, with
                                // bottom-right missing, give 3TipTL.
                                if (tooHighTileListCorners[0] == tileMatch && tooHighTileListCorners[1] == tileMatch && tooHighTileListCorners[2] == tileMatch)
                                {
                                    tileID = tileID + "TL";
                                }
                                else if (tooHighTileListCorners[1] == tileMatch && tooHighTileListCorners[3] == tileMatch && tooHighTileListCorners[0] == tileMatch)
                                {
                                    tileID = tileID + "TR";
                                }
                                else if (tooHighTileListCorners[2] == tileMatch && tooHighTileListCorners[3] == tileMatch && tooHighTileListCorners[0] == tileMatch)
                                {
                                    tileID = tileID + "BL";
                                }
                                else if (tooHighTileListCorners[3] == tileMatch && tooHighTileListCorners[2] == tileMatch && tooHighTileListCorners[1] == tileMatch)
                                {
                                    tileID = tileID + "BR";
                                }
                            }
                            else if (timesFoundCorners == 4)
                            {
                                tileID = baseID + "-" + Util.decapitalizeString(tileMatch) + "4Tip";
                            }
                        }
                    }
                    else if (tilesetCount[tileSet] < tilesetCount[tileMatch] || tileMatch == baseSet)
                    {
                        // Same shape rules as the hazard path, except that the three-side case is
                        // named by finding the missing side, which yields the same suffixes.
                        if (timesFound == 4)
                        {
                            tileID = baseID + "-" + Util.decapitalizeString(tileMatch) + "4";
                        }
                        else if (timesFound == 3)
                        {
                            tileID = baseID + "-" + Util.decapitalizeString(tileMatch) + "3";
                            // Example: the matched tileset above, below and to the right but not
                            // to the left gives 3R.
                            if (tooHighTileList[0] != tileMatch)
                            {
                                tileID = tileID + "R";
                            }
                            else if (tooHighTileList[1] != tileMatch)
                            {
                                tileID = tileID + "L";
                            }
                            else if (tooHighTileList[2] != tileMatch)
                            {
                                tileID = tileID + "B";
                            }
                            else if (tooHighTileList[3] != tileMatch)
                            {
                                tileID = tileID + "T";
                            }
                        }
                        else if (timesFound == 2)
                        {
                            tileID = baseID + "-" + Util.decapitalizeString(tileMatch);
                            if (tooHighTileList[2] == tileMatch)
                            {
                                if (tooHighTileList[0] == tileMatch)
                                {
                                    if (tooHighTileListCorners[3] == tileMatch)
                                    {
                                        tileID = tileID + "CrnrTL";
                                    }
                                    else
                                    {
                                        tileID = tileID + "OuterTL";
                                    }
                                }
                                else if (tooHighTileList[1] == tileMatch)
                                {
                                    if (tooHighTileListCorners[2] == tileMatch)
                                    {
                                        tileID = tileID + "CrnrTR";
                                    }
                                    else
                                    {
                                        tileID = tileID + "OuterTR";
                                    }
                                }
                                else if (tooHighTileList[3] == tileMatch)
                                {
                                    tileID = tileID + "SidesBT";
                                }
                            }
                            else if (tooHighTileList[3] == tileMatch)
                            {
                                if (tooHighTileList[0] == tileMatch)
                                {
                                    if (tooHighTileListCorners[1] == tileMatch)
                                    {
                                        tileID = tileID + "CrnrBL";
                                    }
                                    else
                                    {
                                        tileID = tileID + "OuterBL";
                                    }
                                }
                                else if (tooHighTileList[1] == tileMatch)
                                {
                                    if (tooHighTileListCorners[0] == tileMatch)
                                    {
                                        tileID = tileID + "CrnrBR";
                                    }
                                    else
                                    {
                                        tileID = tileID + "OuterBR";
                                    }
                                }
                                else if (tooHighTileList[2] == tileMatch)
                                {
                                    tileID = tileID + "SidesBT";
                                }
                            }
                            else if (tooHighTileList[0] == tileMatch && tooHighTileList[1] == tileMatch)
                            {
                                tileID = tileID + "SidesLR";
                            }
                        }
                        else if (timesFound == 1)
                        {
                            tileID = baseID + "-" + Util.decapitalizeString(tileMatch);
                            if (tooHighTileList[0] == tileMatch)
                            {
                                if (tooHighTileListCorners[1] == tileMatch && tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "TJuncL";
                                }
                                else if (tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "PJuncL";
                                }
                                else if (tooHighTileListCorners[1] == tileMatch)
                                {
                                    tileID = tileID + "P2JuncL";
                                }
                                else
                                {
                                    tileID = tileID + "EdgeL";
                                }
                            }
                            else if (tooHighTileList[1] == tileMatch)
                            {
                                if (tooHighTileListCorners[0] == tileMatch && tooHighTileListCorners[2] == tileMatch)
                                {
                                    tileID = tileID + "TJuncR";
                                }
                                else if (tooHighTileListCorners[0] == tileMatch)
                                {
                                    tileID = tileID + "PJuncR";
                                }
                                else if (tooHighTileListCorners[2] == tileMatch)
                                {
                                    tileID = tileID + "P2JuncR";
                                }
                                else
                                {
                                    tileID = tileID + "EdgeR";
                                }
                            }
                            else if (tooHighTileList[2] == tileMatch)
                            {
                                if (tooHighTileListCorners[2] == tileMatch && tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "TJuncT";
                                }
                                else if (tooHighTileListCorners[2] == tileMatch)
                                {
                                    tileID = tileID + "PJuncT";
                                }
                                else if (tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "P2JuncT";
                                }
                                else
                                {
                                    tileID = tileID + "EdgeT";
                                }
                            }
                            else if (tooHighTileList[3] == tileMatch)
                            {
                                if (tooHighTileListCorners[0] == tileMatch && tooHighTileListCorners[1] == tileMatch)
                                {
                                    tileID = tileID + "TJuncB";
                                }
                                else if (tooHighTileListCorners[1] == tileMatch)
                                {
                                    tileID = tileID + "PJuncB";
                                }
                                else if (tooHighTileListCorners[0] == tileMatch)
                                {
                                    tileID = tileID + "P2JuncB";
                                }
                                else
                                {
                                    tileID = tileID + "EdgeB";
                                }
                            }
                        }
                        else if (timesFound == 0)
                        {
                            if (timesFoundCorners == 1)
                            {
                                tileID = baseID + "-" + Util.decapitalizeString(tileMatch) + "Tip";
                                //now find the dang corner!
                                if (tooHighTileListCorners[0] == tileMatch) tileID = tileID + "TL";
                                else if (tooHighTileListCorners[1] == tileMatch) tileID = tileID + "TR";
                                else if (tooHighTileListCorners[2] == tileMatch) tileID = tileID + "BL";
                                else if (tooHighTileListCorners[3] == tileMatch) tileID = tileID + "BR";
                            }
                            else if (timesFoundCorners == 2)
                            {
                                tileID = baseID + "-" + Util.decapitalizeString(tileMatch);
                                //2-element combos
                                if (tooHighTileListCorners[0] == tileMatch && tooHighTileListCorners[1] == tileMatch)
                                {
                                    tileID = tileID + "2TipT";
                                }
                                else if (tooHighTileListCorners[2] == tileMatch && tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "2TipB";
                                }
                                else if (tooHighTileListCorners[0] == tileMatch && tooHighTileListCorners[2] == tileMatch)
                                {
                                    tileID = tileID + "2TipL";
                                }
                                else if (tooHighTileListCorners[1] == tileMatch && tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "2TipR";
                                }
                                else if (tooHighTileListCorners[0] == tileMatch && tooHighTileListCorners[3] == tileMatch)
                                {
                                    tileID = tileID + "XTipL";
                                }
                                else if (tooHighTileListCorners[1] == tileMatch && tooHighTileListCorners[2] == tileMatch)
                                {
                                    tileID = tileID + "XTipR";
                                }
                            }
                            else if (timesFoundCorners == 3)
                            {
                                tileID = baseID + "-" + Util.decapitalizeString(tileMatch) + "3Tip";
                                //3-element combos
                                if (tooHighTileListCorners[0] == tileMatch && tooHighTileListCorners[1] == tileMatch && tooHighTileListCorners[2] == tileMatch)
                                {
                                    tileID = tileID + "TL";
                                }
                                else if (tooHighTileListCorners[1] == tileMatch && tooHighTileListCorners[3] == tileMatch && tooHighTileListCorners[0] == tileMatch)
                                {
                                    tileID = tileID + "TR";
                                }
                                else if (tooHighTileListCorners[2] == tileMatch && tooHighTileListCorners[3] == tileMatch && tooHighTileListCorners[0] == tileMatch)
                                {
                                    tileID = tileID + "BL";
                                }
                                else if (tooHighTileListCorners[3] == tileMatch && tooHighTileListCorners[2] == tileMatch && tooHighTileListCorners[1] == tileMatch)
                                {
                                    tileID = tileID + "BR";
                                }
                            }
                            else if (timesFoundCorners == 4)
                            {
                                tileID = baseID + "-" + Util.decapitalizeString(tileMatch) + "4Tip";
                            }
                        }
                    }
                }
            }
        }
        // Stays baseID when no rule matched.
        return tileID;
    }

    /// <summary>
    /// Applies getTileVariant to every queued space and copies the tile data for the resulting ID
    /// onto its BattleSpace. allowFlagging is false, so baking does not grow the queue it is
    /// walking. Because variants depend only on tilesets and elevations, which baking does not
    /// change, processing order and repeated indexes do not alter the result.
    /// </summary>
    public void bakeTiles()
    {
        for (int i = 0; i < flaggedForBakeCheck.Count; i++)
        {
            // Indexes outside terrain are skipped.
            if (terrain.Count > flaggedForBakeCheck[i] && flaggedForBakeCheck[i] > -1)
            {
                // The base ID comes from the tileset name through Util.decapitalizeString, the
                // same call generateMap uses for tileType.
                string baseID = Util.decapitalizeString(terrain[flaggedForBakeCheck[i]].tileset);
                string newTileID = getTileVariant(flaggedForBakeCheck[i], baseID, false, false);
                if (newTileID != terrain[flaggedForBakeCheck[i]].tileID)
                {
                    terrain[flaggedForBakeCheck[i]].tileID = newTileID;
                }
                // Tile data is looked up by the tileset and the newly chosen tile ID.
                Dictionary<string, string> tileData = LoadLevel.getDataForTileByID(terrain[flaggedForBakeCheck[i]].tileset, terrain[flaggedForBakeCheck[i]].tileID);

                string fillType = "cliffFill";
                string passability;
                string desc = terrain[flaggedForBakeCheck[i]].tileset ?? "";
                string dmg, element;
                string phase = "solid";
                // TryGetValue writes null for a missing key and so replaces the starting values
                // above. Each missing key therefore leaves the matching BattleSpace field as it
                // was.
                tileData.TryGetValue("fillType", out fillType);
                tileData.TryGetValue("passability", out passability);
                tileData.TryGetValue("desc", out desc);
                tileData.TryGetValue("dmg", out dmg);
                tileData.TryGetValue("element", out element);
                tileData.TryGetValue("phase", out phase);
                string particles;
                tileData.TryGetValue("particles", out particles);

                // Only keys present in the tile data overwrite BattleSpace fields.
                if (fillType != null)
                {
                    terrain[flaggedForBakeCheck[i]].fillID = fillType;
                }
                if (passability != null)
                {
                    terrain[flaggedForBakeCheck[i]].passability = passability;
                }
                if (desc != null)
                {
                    terrain[flaggedForBakeCheck[i]].description = desc;
                }
                if (dmg != null)
                {
                    // dmg must parse as an integer, because Int32.Parse throws otherwise.
                    terrain[flaggedForBakeCheck[i]].damage = Int32.Parse(dmg);
                }
                if (element != null)
                {
                    terrain[flaggedForBakeCheck[i]].element = element;
                }
                // phase is set only from tile data. Placement looks for "solid", so it needs the
                // map to be baked first.
                if (phase != null)
                {
                    terrain[flaggedForBakeCheck[i]].phase = phase;
                }
                if (particles != null)
                {
                    terrain[flaggedForBakeCheck[i]].particles = particles;
                }
                Logger.Log("   tile " + terrain[flaggedForBakeCheck[i]].tileID + " has desc " + desc + ", fillID " + fillType);
            }
        }
        // The queue is emptied so the next bake starts fresh.
        flaggedForBakeCheck = new List<int>();
    }

    /// <summary>
    /// Counts the spaces of each tileset and makes the most frequent one baseSet. Castle and Wood
    /// are entered with 0 and never incremented, so getTileVariant sees them as the rarest and they
    /// never become baseSet.
    /// </summary>
    public void countTilesets()
    {
        // Counts are rebuilt from scratch on each call.
        tilesetCount = new Dictionary<string, int>();
        int mostCommon = 0;
        string mostCommonString = "";
        for (int i = 0; i < terrain.Count; i++)
        {
            if (tilesetCount.ContainsKey(terrain[i].tileset))
            {
                if (terrain[i].tileset != "Castle" && terrain[i].tileset != "Wood")
                {
                    tilesetCount[terrain[i].tileset]++;
                }
            }
            else
            {
                if (terrain[i].tileset != "Castle" && terrain[i].tileset != "Wood")
                {
                    tilesetCount.Add(terrain[i].tileset, 1);
                }
                else
                {
                    tilesetCount.Add(terrain[i].tileset, 0);
                }
            }
            // The strict > means a tie goes to the tileset that first reached the top count in
            // index order. If every space is Castle or Wood, baseSet becomes an empty string.
            if (tilesetCount[terrain[i].tileset] > mostCommon)
            {
                mostCommon = tilesetCount[terrain[i].tileset];
                mostCommonString = terrain[i].tileset;
            }
        }
        if (mostCommonString != baseSet)
        {
            baseSet = mostCommonString;
            Logger.Log("found new most-common tileset: " + baseSet);
        }
    }

    /// <summary>
    /// Levels pits: a space below elevation 2 whose every cardinal neighbour is at least two levels
    /// higher pulls all those neighbours down to its own level. Example: a 1 surrounded by 3s turns
    /// its four neighbours into 1s. The pass runs once in index order, so later spaces see earlier
    /// changes.
    /// </summary>
    private void fixImpassableTiles()
    {
        //fix drastic differences in height that will always produce impassible tiles
        for (int i = 0; i < terrain.Count; i++)
        {
            // Only the two lowest levels are checked. Higher pits are left alone.
            if (terrain[i].elevation < 2)
            {
                bool hasStep = false;
                List<int> adjSpaces = Util.getAllAdjacentPositions(i, mapWidth, mapHeight, false);//get cardinals only
                for (int a = 0; a < adjSpaces.Count; a++)
                {
                    int adjSpace = adjSpaces[a];
                    if (adjSpace < terrain.Count)
                    {
                        // Any neighbour less than two levels higher, including a lower one, counts
                        // as a usable step.
                        if ((terrain[adjSpace].elevation - terrain[i].elevation) < 2)
                        {
                            hasStep = true;
                            break;
                        }
                    }
                }
                if (!hasStep)
                {
                    for (int a = 0; a < adjSpaces.Count; a++)
                    {
                        int adjSpace = adjSpaces[a];
                        if (adjSpace < terrain.Count)
                        {
                            terrain[adjSpace].elevation = terrain[i].elevation;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stamps hazardTileSet as random-walk patches and gives their surroundings a single tileset.
    /// Total coverage is 5% of the map per hazardArea unit, split across the patches. Example: a 12
    /// by 8 map (96 spaces) with hazardArea 2 and 2 patches aims for round(96 * 0.05) = 5 spaces
    /// per patch before noise. A walk can revisit spaces, so a patch may cover fewer distinct
    /// spaces than its count.
    /// </summary>
    private void addHazards()
    {
        // An empty hazardTileSet skips both the hazards and the border reskin.
        if (hazardTileSet != "")
        {
            List<int> hazardSpaces = new List<int>();
            int numberOfGroups = hazardFreq;
            if (hazardFreq == 0) //"random"
            {
                // With hazardFreq 0, an intRng over 1..5 chooses the number of patches.
                intRng tempRng = new intRng(0, 0);
                tempRng.Set(1, 5);
                numberOfGroups = tempRng.ChooseFromRange();
            }
            float percentageOfMapCovered = 0.05f * hazardArea;
            float percentPerGroup = percentageOfMapCovered / numberOfGroups;
            int numberPerGroup = Mathf.RoundToInt(terrain.Count * percentPerGroup);
            Logger.Log("adding " + numberOfGroups + " different groups of hazard tiles colelctively covering ~" + percentageOfMapCovered + " of the map");
            for (int i = 0; i < numberOfGroups; i++)
            {
                //+/- 20% random noise on size of the group
                int numberToAdd = numberPerGroup + Mathf.RoundToInt(Util.getRandomInt(-20, 20) * 0.01f * numberPerGroup);
                // With 5 spaces per patch, the noise term is a roll from getRandomInt(-20, 20)
                // times 0.05, so it moves the count by at most about one space either way.
                Logger.Log("   group " + i + " will have " + numberToAdd + " hazard tiles covering " + percentPerGroup + " of the map");
                // Each patch starts anywhere on the map, including spaces that are already
                // hazards.
                int randomStartSpace = Util.getRandomInt(0, terrain.Count);
                for (int x = 0; x < numberToAdd; x++)
                {
                    if (randomStartSpace < terrain.Count)
                    {
                        // Each stamped space gets a new BattleSpace at elevation 0 with only
                        // tileset and tileType set. Its other fields are filled when the space is
                        // baked.
                        BattleSpace newSpace = new BattleSpace();
                        newSpace.tileset = hazardTileSet;
                        newSpace.tileType = Util.decapitalizeString(hazardTileSet);
                        newSpace.elevation = 0;

                        terrain[randomStartSpace] = newSpace;
                        hazardSpaces.Add(randomStartSpace);

                        //pick random adjacent cell and start there
                        randomStartSpace = Util.pickFromAmongInts(Util.getAllAdjacentPositions(randomStartSpace, mapWidth, mapHeight, false));
                    }
                }
            }
            // Border pass: each non-hazard space among the eight neighbours of a hazard space that
            // sits at elevation 1 switches to tileSets[0], the first shuffled tileset, which need
            // not be the base tileset.
            for (int i = 0; i < hazardSpaces.Count; i++)
            {
                List<int> adjSpaces = Util.getAdjacentAndDiagonalPositions(hazardSpaces[i], mapWidth, mapHeight, false);
                for (int a = 0; a < adjSpaces.Count; a++)
                {
                    // Checking against hazardSpaces keeps hazard spaces themselves out of the
                    // reskin.
                    if (!(Util.isIntInList(hazardSpaces, adjSpaces[a])))
                    {
                        int adjSpace = adjSpaces[a];
                        if (adjSpace < terrain.Count)
                        {
                            if (terrain[adjSpace].elevation == 1)
                            {
                                // tileType is updated together with the tileset so the two stay in
                                // step. Elevation is not changed.
                                terrain[adjSpace].tileset = tileSets[0];
                                terrain[adjSpace].tileType = Util.decapitalizeString(tileSets[0]);
                            }
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Converts a row and column to a terrain index, row * mapWidth + column, and returns -1 when
	/// either value lies off the map. For example, row 2, column 5 on a 12-wide map gives 29.
	/// </summary>
	private int getVectorPosFromCoords(int yCoord, int xCoord)
	{
		int returnInt = -1;
		if (yCoord > -1 && yCoord < mapHeight && xCoord > -1 && xCoord < mapWidth)
		{
			returnInt = (yCoord * mapWidth) + xCoord;
		}
		return returnInt;
	}

	/// <summary>
	/// Inverse of getVectorPosFromCoords: index 29 on a 12-wide map gives row 2, column 5. The
	/// index is not range-checked.
	/// </summary>
	private List<int> getCoordsFromVectorPos(int pos)
	{
		int returnYint = Mathf.FloorToInt(pos / mapWidth);
		int returnXint = pos % mapWidth;
		List<int> returnCoords = new List<int>();
		returnCoords.Add(returnYint);
		returnCoords.Add(returnXint);
		return returnCoords;
	}

	/// <summary>
	/// Returns -1 for coordinates off the map, because the -1 index from getVectorPosFromCoords
	/// fails the range test in getElevOnSpace.
	/// </summary>
	public int getElevAtCoords(int yCoord, int xCoord)
    {
        return getElevOnSpace(getVectorPosFromCoords(yCoord, xCoord));
    }

    /// <summary>
    /// Returns -1 for an index outside terrain.
    /// </summary>
    private int getElevOnSpace(int spacePos)
    {
        int elev = -1;
        if (spacePos > -1 && spacePos < terrain.Count)
        {
            elev = terrain[spacePos].elevation;
        }
        return elev;
    }

	/// <summary>
	/// Simpler deployment walk without centre weighting. It starts at a uniformly random space. At
	/// each solid space it commits the space and moves to the first cardinal neighbour that is
	/// solid, within one level and not yet used; for the last slot a used neighbour is also
	/// accepted.
	/// </summary>
	public List<int> generateDeploymentSpaces(int totalSpaces, int deployingArmy, int seed)
	{
		List<int> deploymentIDs = new List<int>();
		Logger.Log("generating " + totalSpaces + " different deployment spaces on the map for army " + deployingArmy);
		if (totalSpaces > 0)
		{
			int randomStartSpace = Util.getRandomInt(0, terrain.Count);

			for (int i = 0; i < totalSpaces; i++)
			{
				bool foundValidSpace = false;
				int iteration = 0;
				int tooManyIterations = 100; //to prevent lockup
				int lastSpaceIndex = -1;
				// Up to 100 attempts per slot. A slot that runs out is skipped, so fewer than
				// totalSpaces positions can come back.
				while (!foundValidSpace && iteration < tooManyIterations)
				{
					if (terrain[randomStartSpace].phase == "solid")
					{
						// Neighbours are tried in the order getAllAdjacentPositions returns them,
						// and the first that qualifies is taken.
						List<int> adjacentCells = Util.getAllAdjacentPositions(randomStartSpace, mapWidth, mapHeight, false);
						for (int x = 0; x < adjacentCells.Count; x++)
						{
							int adjSpace = adjacentCells[x];
							if (terrain[adjSpace].phase == "solid" && Mathf.Abs(terrain[randomStartSpace].elevation - terrain[adjSpace].elevation) < 2)
							{
								if (!(Util.isIntInList(deploymentIDs, adjSpace)) || deploymentIDs.Count == (totalSpaces - 1))
								{
									deploymentIDs.Add(randomStartSpace);
									lastSpaceIndex = deploymentIDs.Count - 1;
									foundValidSpace = true;
									randomStartSpace = adjSpace;
									break;
								}
							}
						}
					}
					if (!foundValidSpace)
					{
						if (lastSpaceIndex > 0)
						{
							lastSpaceIndex -= 1;
							randomStartSpace = deploymentIDs[lastSpaceIndex];
						}
						else
						{
							// A failed space restarts the walk at a uniformly random space.
							randomStartSpace = Util.getRandomInt(0, terrain.Count);
						}
					}
					iteration++;
				}
			}
		}
		return deploymentIDs;
	}

	/// <summary>
	/// Same pipeline as the genLogic overload, but without the Dungeon branch and without cutting
	/// tilesets to two. generationLogic is left as it was.
	/// </summary>
	public List<BattleSpace> generateMap(int newWidth, int newHeight, List<string> newTilesets, List<string> newHazardTileSets, int newHazardFreq, int newHazardArea, int newMaxElev, int newElevSmoothing, int seed)
    {
		Logger.Log("running generateMap() in BattleGen");
		Logger.Log("   newWidth = " + newWidth + ", newHeight = " + newHeight + ", newHazardFreq = " + newHazardFreq + ", newHazardArea = " + newHazardArea + ", newMaxElev = " + newMaxElev + ", newElevSmoothing = " + newElevSmoothing);
		Logger.Log("   newTilesets = " + Util.concatenateStringList(newTilesets, ",", false, 0) + ", newHazardTileSets = " + Util.concatenateStringList(newHazardTileSets, ",", false, 0));
		mapWidth = newWidth;
		mapHeight = newHeight;
		hazardFreq = newHazardFreq;
		hazardArea = newHazardArea;
		maxElev = newMaxElev;
		elevSmoothing = newElevSmoothing;
		// Tilesets are shuffled but not cut, so every listed tileset can appear at elevation 1.
		tileSets = Util.shuffleStrings(newTilesets);

		hazardTileSet = "";
        if (newHazardTileSets.Count > 0)
        {
            hazardTileSet = newHazardTileSets[0];
        }
        // Same base-tileset preference as the other overload: Cave, then Snow, then Grass, else
        // the first shuffled tileset.
        string baseTileSet = tileSets[0];
        if (Util.isStringInList(tileSets, "Cave"))
        {
            baseTileSet = "Cave";
        }
        else if (Util.isStringInList(tileSets, "Snow"))
        {
            baseTileSet = "Snow";
        }
        else if (Util.isStringInList(tileSets, "Grass"))
        {
            baseTileSet = "Grass";
        }

		// Same elevation weighting as the other overload.
		intRng newRange = new intRng(0, 0);
		newRange.Set(1, newMaxElev);
		List<int> totalElevations = newRange.ToList();
		if (totalElevations.Count > 1) //"we're expanding our list"
		{
			int lastIndex = totalElevations.Count - 1; //"we're starting at the last index"
			int numTimesToAdd = 0; //"we always add last one to the end before we smooth the rest"
			for (int i = lastIndex; i >= 0; i--)
			{
				for (int x = 0; x < numTimesToAdd; x++)
				{
					totalElevations.Add(totalElevations[i]);
				}
				if (numTimesToAdd == 0) //"we're always adding numElevations*2 duplicates of the first elevation"
				{
					numTimesToAdd++;
				}
				numTimesToAdd *= elevSmoothing;
			}
		}

		terrain = new List<BattleSpace>();
		// Every space is queued, so the whole map is baked at the end.
		for (int i = 0; i < mapHeight * mapWidth; i++)
		{
			int pickRandomEntry = Util.pickFromAmongInts(totalElevations);
			string randomTileSet = Util.pickFromAmongStrings(tileSets);
			if (pickRandomEntry > 1)
			{
				randomTileSet = baseTileSet;
			}
			BattleSpace newSpace = new BattleSpace();
			newSpace.tileset = randomTileSet;
			newSpace.tileType = Util.decapitalizeString(randomTileSet);
			newSpace.elevation = pickRandomEntry;

			terrain.Add(newSpace);
			flaggedForBakeCheck.Add(i);
        }

		// Same fixed order: pits, hazards, counts, bake.
		fixImpassableTiles();
		addHazards();
		countTilesets();
		bakeTiles();
        Logger.Log("FINISHED GENERATING MAP! terrain.Count = " + terrain.Count);
        return terrain;
    }

    /// <summary>
    /// Forwards all arguments unchanged to the generateMap overload that takes a seed.
    /// </summary>
    public List<BattleSpace> procgenMap(int newWidth, int newHeight, List<string> newTilesets, List<string> newHazardTileSets, int newHazardFreq, int newHazardArea, int newMaxElev, int newElevSmoothing, int seed)
    {
        return generateMap(newWidth, newHeight, newTilesets, newHazardTileSets, newHazardFreq, newHazardArea, newMaxElev, newElevSmoothing, seed);
    }
}
