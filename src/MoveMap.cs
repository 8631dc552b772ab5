/*
 * Computes which board squares a unit can reach in one move and how many steps each square takes.
 * findMoveableSpots stores its arguments in static fields and clips a square window of radius
 * maxMove around the mover to the board. It then runs three steps in order: it builds a fresh grid
 * of unvisited squares, marks each in-range square the mover may enter as "p", and spreads step
 * counts outward from the mover's spaceVal of 0. The returned grid is the static list itself, and
 * the next call replaces it. The display helpers log that grid.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One square of the move grid. valid is "n" until the square is marked "p" (enterable), then "u"
/// once it is reached. spaceVal is the step count, with -1 meaning unreached, and elev is the
/// height used for climb checks.
/// </summary>
public class SpaceMoveData {
	public string valid;
	public int spaceVal;
	public int elev;
	public int elevBonus;

	public SpaceMoveData () {
		valid = "n";
		spaceVal = -1;
	}
}

public static class MoveMap {
	private static int boardHeight;
	private static int boardWidth;
	private static int maxMove;
	/// <summary>
	/// This grid is shared by every call and rebuilt each time by createMoveableSpotsList.
	/// </summary>
	private static List<SpaceRow> moveableSpots = new List<SpaceRow>();
	private static string moveType;
	private static int moverYCoord;
	private static int moverXCoord;
	private static string moverCategory;
	private static int moverArmy;
	private static ArmyInfo moverArmyInfo = new ArmyInfo();
	private static int startRow;
	private static int endRow;
	private static int startCol;
	private static int endCol;
	private static List<List<LoadedCharacter>> boardUnits;
	private static List<BattleSpace> terrain;

	public static List<SpaceRow> findMoveableSpots(int mapWidth, int mapHeight, int maxMovement, string movementType, int moverY, int moverX, string _moverCategory, int fromArmy, List<List<LoadedCharacter>> _boardUnits, List<BattleSpace> _terrain, bool ignoreDestructibleObjects, ArmyInfo _moverArmyInfo, bool ignoreAllies = false) {
		boardWidth = mapWidth;
		boardHeight = mapHeight;
		maxMove = maxMovement;

		moveType = movementType;
		moverYCoord = moverY;
		moverXCoord = moverX;
		moverCategory = _moverCategory;
		moverArmy = fromArmy;
        moverArmyInfo = _moverArmyInfo;

		boardUnits = _boardUnits;
		terrain = _terrain;

		// Example: a mover at row 1 with maxMove 3 on a 10-row board gives rows -2 to 4, clipped
		// to 0 to 4.
		startRow = moverYCoord - maxMove;
		endRow = moverYCoord + maxMove;
		if (startRow < 0) { startRow = 0; }
		if (endRow > boardHeight - 1) { endRow = boardHeight - 1; }
		startCol = moverXCoord - maxMove;
		endCol = moverXCoord + maxMove;
		if (startCol < 0) { startCol = 0; }
		if (endCol > boardWidth - 1) { endCol = boardWidth - 1; }

		createMoveableSpotsList ();
		prepMoveableSpotsList (ignoreDestructibleObjects, ignoreAllies);
		weightMoveableSpotsList ();

		return moveableSpots;
	}

	private static void createMoveableSpotsList () {
		moveableSpots = new List<SpaceRow>();
		for (int i = 0; i < boardHeight; i++) {
			SpaceRow newRow = new SpaceRow ();
			newRow.fillRow (boardWidth);
			moveableSpots.Add (newRow);
		}
	}

	private static void prepMoveableSpotsList (bool ignoreDestructibleObjects, bool ignoreAllies) {
		
		for (int yPos = startRow; yPos < (endRow + 1); yPos++) {
			for (int xPos = startCol; xPos < (endCol + 1); xPos++) {
				// Util.getDistBetweenCoords trims the square window further; squares beyond
				// maxMove stay "n".
				if (Util.getDistBetweenCoords(moverYCoord, moverXCoord, yPos, xPos) <= maxMove) {
					//display all spaces within range on the moveableSpots 2d list
					int baseSpacePos = getVectorPosFromCoords (yPos, xPos);
					if (yPos != moverYCoord || xPos != moverXCoord) {
						//if basespace is passable by the moveType
						string spacePassability = terrain [baseSpacePos].passability;
						int bridgeCount = (getNumOfRelevantUnitsAtCoords (yPos, xPos, "bridge"));
						// A liquid square counts as fully passable for a Swimming mover, and any
						// bridge on a square makes it passable whatever its terrain.
						if (terrain[baseSpacePos].phase == "liquid" && moveType == "Swimming") { spacePassability = "All"; }
						if (spacePassability == "All" || spacePassability == "Open" || spacePassability == moveType || bridgeCount > 0) {
							//and isn't occupied by anyone on the wrong team (but can be occupied by an ally)
							if (getNumOfRelevantUnitsAtCoords (yPos, xPos, "Enemies") == 0 && getNumOfRelevantUnitsAtCoords (yPos, xPos, moverCategory, ignoreAllies) == 0) {
								//check for destructable objects that cannot be passed via moveType
								bool foundMovementBlocker = false;
								// Objects block unless their moveType is All, Open or the mover's
								// own type, or they are item sacks. ignoreDestructibleObjects
								// skips this check entirely.
								if (!ignoreDestructibleObjects) {
                                    foreach (LoadedCharacter tempObj in getRelevantUnitsAtCoords(yPos, xPos, "object")) {
                                        if (tempObj.moveType != "All" && !tempObj.isItemSack && tempObj.moveType != "Open" && tempObj.moveType != moveType) {
                                            foundMovementBlocker = true;
                                            break;
                                        }
                                    }
								}
								if (!foundMovementBlocker) {
									moveableSpots [yPos].col [xPos].valid = "p";
									moveableSpots [yPos].col [xPos].elev = terrain [baseSpacePos].elevation;
									//bridges have an elevation of 9999 in the terrain array
									List<LoadedCharacter> checkForBridge = getRelevantUnitsAtCoords (yPos, xPos, "bridge");
									// The first bridge found supplies the height in place of the
									// terrain value.
									if (checkForBridge.Count > 0) {
										//bridge coords elevation will be accurate, so take that from the bridge instead
										moveableSpots [yPos].col [xPos].elev = checkForBridge [0].coords[2];
									}
								}
							}
						}
					} else {
						//current location of mover
						moveableSpots [yPos].col [xPos].spaceVal = 0;	//make sure their current spot is first
						// The mover's own square is never marked "p", so the spreading step cannot
						// overwrite its 0.
						moveableSpots[yPos].col[xPos].elev = terrain [baseSpacePos].elevation;
					}
				}
			}
		}
	}

	/// <summary>
	/// Row-major index, so row 2, column 3 on an 8-wide board gives 2*8+3 = 19. Any off-board
	/// coordinate gives -1.
	/// </summary>
	private static int getVectorPosFromCoords (int yCoord, int xCoord) {
        int vectorPos = -1;
        if (yCoord > -1 && yCoord < boardHeight && xCoord > -1 && xCoord < boardWidth)
        {
            vectorPos = (yCoord * boardWidth) + xCoord;
        }
        return vectorPos;
	}

	/// <summary>
	/// Counts the units on a square that match unitType. "Enemies" counts characters outside the
	/// mover's allies, and "Any" counts every unit. "character" counts all characters, or only
	/// non-allied ones when ignoreAllies is set. Any other string must equal the unit's category
	/// exactly. An off-board square gives 0.
	/// </summary>
	private static int getNumOfRelevantUnitsAtCoords(int atY, int atX, string unitType, bool ignoreAllies = false) {
		int numOfUnits = 0;
		int spaceVector = getVectorPosFromCoords(atY, atX);
		if (spaceVector > -1 && spaceVector < boardUnits.Count) {
			for (int i = (boardUnits[spaceVector].Count - 1); i >= 0; i--) {
				LoadedCharacter testChar = boardUnits[spaceVector][i];
				if (unitType == "Enemies") {
                    if (testChar.category == "character" && !moverArmyInfo.isAlly(testChar.unitArmy)) {
                        numOfUnits++;
                    }
				} else if (unitType == "Any") {
					numOfUnits++;
				} else if (unitType == "character") {
					if (!ignoreAllies) {
						if (testChar.category == "character") {
							numOfUnits++;
						}
					} else {
                        if (!moverArmyInfo.isAlly(testChar.unitArmy) && testChar.category == "character") {
                            numOfUnits++;
						}
					}
				} else {
					if (unitType == testChar.category) {
						numOfUnits++;
					}
				}
			}
		}
		return numOfUnits;
	}

	/// <summary>
	/// Unlike the counter above, "Enemies" here returns every non-allied unit of any category, and
	/// "character" has no special case.
	/// </summary>
	private static List<LoadedCharacter> getRelevantUnitsAtCoords(int atY, int atX, string unitType) {
		List<LoadedCharacter> unitsFound = new List<LoadedCharacter>();
		int spaceVector = getVectorPosFromCoords (atY, atX);
		if (spaceVector > -1 && spaceVector < boardUnits.Count) {
			for (int i = (boardUnits [spaceVector].Count - 1); i >= 0; i--) {
				LoadedCharacter testChar = boardUnits [spaceVector] [i];
				if (unitType == "Enemies") {
                    if (!moverArmyInfo.isAlly(testChar.unitArmy)) {
                        unitsFound.Add(testChar);
                    }
				} else if (unitType == "Any") {
					unitsFound.Add (testChar);
				} else {
					if (unitType == testChar.category) {
						unitsFound.Add (testChar);
					}
				}
			}
		}
		return unitsFound;
	}

	/// <summary>
	/// Breadth-first spread in rounds: round w visits each square whose spaceVal is w, gives every
	/// left, right, up or down neighbour marked "p" the value w+1, and marks it "u" so it is not
	/// set again. A step is allowed when the heights differ by less than 2, when the mover is
	/// Flying, or when either side is 9999. Example: a mover at elevation 0 reaches a neighbour at
	/// elevation 1 in round 0, but from there a square at elevation 3 (difference 2) is skipped
	/// unless the mover is Flying.
	/// </summary>
	private static void weightMoveableSpotsList() {
		// A square set to w+1 during round w does not match weight until the next round, so step
		// counts never go past maxMove.
		for (int weight = 0; weight < maxMove; weight++) {
            int compareWeight = weight + 1;
			for (int yPos = startRow; yPos < endRow + 1; yPos++) {
				for (int xPos = startCol; xPos < endCol + 1; xPos++) {
					//if this position is the correct weight needed to check the surrounding area
					if (moveableSpots[yPos].col[xPos].spaceVal == weight) {
						int sourceElev = moveableSpots[yPos].col[xPos].elev;
						List<LoadedCharacter> checkForBridge = getRelevantUnitsAtCoords (yPos, xPos, "bridge");
						if (checkForBridge.Count > 0) {
							//bridge coords elevation will be accurate, so take that from the bridge instead
							sourceElev = checkForBridge [0].coords [2];
						}
						for (int i = -1; i < 2; i += 2) {
							// The bounds use the full grid width, but only "p" squares pass the
							// test, and every such square lies inside the clipped window.
							if (xPos + i >= 0 && xPos + i < moveableSpots[yPos].col.Count && moveableSpots[yPos].col[xPos + i].valid == "p") {
								int targetElev = moveableSpots[yPos].col[xPos + i].elev;
								if (Mathf.Abs(sourceElev - targetElev) < 2 || moveType == "Flying" || sourceElev == 9999 || targetElev == 9999) {
									moveableSpots [yPos].col [xPos + i].spaceVal = compareWeight;
									moveableSpots [yPos].col [xPos + i].valid = "u";
								}
							}
							if (yPos + i >= 0 && yPos + i < moveableSpots.Count && moveableSpots[yPos + i].col[xPos].valid == "p") {
								int targetElev = moveableSpots[yPos + i].col[xPos].elev;
								if (Mathf.Abs(sourceElev - targetElev) < 2 || moveType == "Flying" || sourceElev == 9999 || targetElev == 9999) {
									moveableSpots [yPos + i].col [xPos].spaceVal = compareWeight;
									moveableSpots [yPos + i].col [xPos].valid = "u";
								}
							}
						} 
					}
				}
			}
		}

	}

	/// <summary>
	/// Logs each valid flag, with the mover's square shown as X.
	/// </summary>
	private static void displayPassableSpots() {
		Logger.Log ("-------- passableSpots! --------");
		Logger.Log ("      0 1 2 3 4 5 6 7 8 9 0 1 2 3 4");
		for (int y = 0; y < moveableSpots.Count; y++) {
			string s = "";
			for (int x = 0; x < moveableSpots[y].col.Count; x++) {
				string val = moveableSpots[y].col[x].valid;
				if (y != moverYCoord || x != moverXCoord) {
					s += val;
				} else {
					s += "X";
				}
				s += " ";
			}
			Logger.Log (y.ToString () + ":   " + s);
		}
	}

	/// <summary>
	/// Unreached squares print as x.
	/// </summary>
	public static void displayMoveableSpots() {
		Logger.Log ("-------- moveableSpots! --------");
		Logger.Log ("      0 1 2 3 4 5 6 7 8 9 0 1 2 3 4");
		for (int y = 0; y < moveableSpots.Count; y++) {
			string s = "";
			for (int x = 0; x < moveableSpots[y].col.Count; x++) {
				int val = moveableSpots[y].col[x].spaceVal;
				string checkNoPass = val.ToString ();
				if (val == -1) { checkNoPass = "x"; }
				if (y != moverYCoord || x != moverXCoord) {
					s += checkNoPass;
				} else {
					s += "X";
				}
				s += " ";
			}
			Logger.Log (y.ToString() + ":   " + s);
		}
	}

	private static void displaySpotElevations() {
		Logger.Log ("-------- spotElevations! --------");
		Logger.Log ("      0 1 2 3 4 5 6 7 8 9 0 1 2 3 4");
		for (int y = 0; y < moveableSpots.Count; y++) {
			string s = "";
			for (int x = 0; x < moveableSpots[y].col.Count; x++) {
				int val = moveableSpots[y].col[x].elev;
				string checkNoPass = val.ToString ();
				s += checkNoPass;
				s += " ";
			}
			Logger.Log (y.ToString() + ":   " + s);
		}
	}

}
