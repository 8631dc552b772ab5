/*
 * Answers occupancy and terrain questions about battlefield spaces, and builds knockback paths and
 * counterattacks on top of them. A space is addressed either as [y, x] coordinates or as a flat
 * index from getVectorPosFromCoords. That index points into the shared terrain and units lists,
 * and units holds every unit standing on each space. getKnockbackPath walks a push one step at a
 * time through checkSpace, which layers wall, item sack, fly-only object, elevation, land and
 * occupant tests; when the push is stopped it adds Crush entries to damageQueued and may call
 * checkForCounterAttack. checkForCounterAttack picks the first counter skill that can reach the
 * attacker and, when asked to, queues it and spends one of the unit's counters.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;

public partial class BattlefieldScript : MonoBehaviour
{
	/// <summary>
	/// Returns each space the pushed unit actually enters, in order, and may queue impact damage as
	/// a side effect. At most distance steps are taken, and a refused step ends the walk. When
	/// damage is wanted, the steps not taken multiply impactDamage. Example: impactDamage 4 and
	/// distance 3, with one free step and then a unit in the way, gives 4 * 2 = 8, which is
	/// calculated against both the blocker and the moving unit.
	/// </summary>
	public List<List<int>> getKnockbackPath(string unitMoveType, string unitCategory, List<int> startCoords, string direction, int distance, string moveType, int delay, int impactDamage, int movingUnitID, int initiatingUnitID, float shkDur, float shkMag, bool shouldQueueDamage, bool selfMove, bool isItemSack)
	{
		List<List<int>> knockbackPaths = new List<List<int>>();
		List<int> currCoords = Util.cloneIntList(startCoords);
		// Starting elevation is read once and handed unchanged to every checkSpace call, so each
		// step's climb is measured from the start rather than from the previous step.
		int currElev = getElevAtCoords(startCoords[0], startCoords[1]);
		bool isBlockedPath = false;
		int blockedIndex = -1;
		int blockedPosVector = -1;
		bool useDmgPopup = true;
		if (impactDamage == 0)
		{
			useDmgPopup = false; // because the impact damage in this case is just a flat damage for effect, not the true modified amount. suppress the angry popup that shows size by that amount lol
		}
		// The initiating unit's data is the attacker in both damage calculations below, even when
		// the moving unit is the one being hurt.
		LoadedCharacter initiatorData = getUnitDataFromUniqueID(initiatingUnitID);
		bool isObject = false;
		if(unitCategory == "object")
		{
			isObject = true;
		}
		LoadedCharacter blockedTargetData = null;
		while(distance > 0)
		{
			// continue pathing; get next space
			List<int> nextCoords = Util.getAdjacentCoords(currCoords, direction, bFieldWidth, bFieldHeight);
			if(nextCoords != null)
			{
				// Identical coordinates from getAdjacentCoords mean no step is possible; the else
				// branch then stops the walk without marking it blocked, so nothing is queued.
				if(nextCoords[0] != currCoords[0] || nextCoords[1] != currCoords[1])
				{
					// The space beyond the next one is used only by checkSpace, which needs it to
					// jump over characters during Parabolic and Teleport moves.
					List<int> followingCoords = Util.getAdjacentCoords(nextCoords, direction, bFieldWidth, bFieldHeight);

					// if next space is blocked, break loop (might still have to queue up knockback damage if applicable)
					if(checkSpace(nextCoords, followingCoords, unitMoveType, currElev, direction, distance, moveType, selfMove, isObject, isItemSack))
					{
						// currCoords advances only after a space is accepted, so it always holds
						// the last space actually reached.
						currCoords = Util.cloneIntList(nextCoords);
						knockbackPaths.Add(currCoords);
						distance -= 1;
					}
					else
					{
						// can't proceed, there's a valid target there
						if(impactDamage > 0 && shouldQueueDamage)
						{
							// blockedPosVector is the moving unit's last reached space; after the
							// loop it supplies the stat modifiers for the moving unit's own
							// damage.
							blockedPosVector = getVectorPosFromCoords(currCoords[0], currCoords[1]);
							// check position next to impactor position, opposite from direction moving
							bool isValidCollision = false;
							// A rise of 2 or more from the last reached space counts as a wall,
							// and so does terrain with passability None. Either case skips the
							// unit lookup, so only the moving unit is hurt, after the loop.
							int elevShift = getElevShift(currCoords[0], currCoords[1], nextCoords[0], nextCoords[1], false, false);
							// wall!
							if(elevShift > 1)
							{
								isValidCollision = true;
							}
							else
							{
								// character/object!
								int nextPosVector = getVectorPosFromCoords(nextCoords[0], nextCoords[1]);
								if(terrain[nextPosVector].passability == "None")
								{
									isValidCollision = true;
								}
							}

							if(isValidCollision)
							{
								Logger.Log("   hit a wall! multiplying impactDamage of " + impactDamage.ToString() + " by remaining distance, " + distance.ToString());
								// Example: impactDamage 3 with 2 steps left becomes 6.
								impactDamage = impactDamage * distance;
								isBlockedPath = true;
								break;
							}
							// has to be a reference to a unit at this point
							blockedTargetData = getTopTargetDataAtCoords(nextCoords[0], nextCoords[1]);
							// If checkSpace refused the space but no unit stands on it, the walk
							// ends without marking the path blocked, so no damage is queued for
							// either side.
							if(blockedTargetData == null)
							{
								break;
							}
							// blockedIndex is the blocker's space; its modifiers for the blocker
							// feed the blocker's damage calculation.
							blockedIndex = getVectorPosFromCoords(nextCoords[0], nextCoords[1]);
							Logger.Log("   multiplying impactDamage of " + impactDamage.ToString() + " by remaining distance, " + distance.ToString());
							impactDamage = impactDamage * distance;
							isBlockedPath = true;
							// queue up impactDamage vs. unit impacted
							Attack tempAtk = new Attack();
							tempAtk.element = "Crush";
							tempAtk.backstabMultiplier = 1f;
							tempAtk.sidestabMultiplier = 1f;
							DamageInfo iDmgInfo = new DamageInfo();
							iDmgInfo.targetID = blockedTargetData.uniqueID;
							iDmgInfo.attackerID = initiatingUnitID;
							iDmgInfo.amount = Util.calculateDamage(impactDamage, 0, 0, tempAtk, initiatorData, blockedTargetData, terrain[blockedIndex].getStatModifiersForUnit(blockedTargetData.uniqueID), "None", false, false);
							iDmgInfo.fromQueuedAttack = -1;
							iDmgInfo.element = "Crush";
							iDmgInfo.affects = "Health";
							iDmgInfo.particles = "Sparks";
							iDmgInfo.impactSound = "Crash";
							iDmgInfo.hitStaggerDir = "";
							iDmgInfo.shakeDuration = shkDur;
							iDmgInfo.shakeMagnitude = shkMag;
							iDmgInfo.statusEffects = new List<StatusEffect>();
							iDmgInfo.ignoreStatFXRes = 0;
							iDmgInfo.allowDmgPopup = useDmgPopup;
							// resolveImpactWithDamage is set only when the first step was already
							// refused and the unit never left its starting space.
							if(knockbackPaths.Count == 0)
							{
								iDmgInfo.resolveImpactWithDamage = true;
							}
							damageQueued.Add(iDmgInfo);
							Logger.Log("   queued up total impactDamage of " + impactDamage.ToString() + " against unit " + blockedTargetData.uniqueID.ToString() + "! allowDmgPopup = " + iDmgInfo.allowDmgPopup.ToString() + "; resolveImpactWithDamage = " + iDmgInfo.resolveImpactWithDamage.ToString());
							break;
						}
						else
						{
							// With impactDamage 0 or shouldQueueDamage false, a refused step just
							// stops the walk; isBlockedPath stays false and nothing is queued
							// after the loop.
							break;
						}
					}
				}
				else
				{
					// if no valid spaces, do not attempt to move!
					Logger.Log("   can't move anywhere--aborting knockback analysis!");
					break;
				}
			}
			else
			{
				// can't move any further
				Logger.Log("   no valid adjacent space in this direction--aborting knockback analysis, queuing impact damage vs edge of map!");
				// Running off the map edge counts as blocked even when shouldQueueDamage is false.
				// impactDamage is not multiplied in this case, so the moving unit takes the
				// unscaled amount.
				isBlockedPath = true;
				break;
			}
		}
		if(isBlockedPath)
		{
			// The moving unit's own damage is queued for every blocked case: wall, impassable
			// terrain, map edge or unit. It uses the same scaled impactDamage the blocker
			// received, and its shake duration and magnitude are each raised by 0.15.
			if(shouldQueueDamage)
			{
				LoadedCharacter movingUnitData = getUnitDataFromUniqueID(movingUnitID);
				// just queue up a quick scan damage described as a wall collision
				Attack tempAtk = new Attack();
				tempAtk.skillName = "Inter-Unit Impact";
				tempAtk.element = "Crush";
				tempAtk.backstabMultiplier = 1f;
				tempAtk.sidestabMultiplier = 1f;
				DamageInfo dInfo = new DamageInfo();
				List<SpaceStatMod> statMods = new List<SpaceStatMod>();
				// blockedPosVector is still -1 after a map-edge stop, so no space modifiers apply
				// then.
				if(blockedPosVector > -1 && blockedPosVector < terrain.Count)
				{
					statMods = terrain[blockedPosVector].getStatModifiersForUnit(movingUnitID);
				}
				dInfo.targetID = movingUnitID;
				dInfo.attackerID = initiatingUnitID;
				dInfo.amount = Util.calculateDamage(impactDamage, 0, 0, tempAtk, initiatorData, movingUnitData, statMods, "None", false, false);
				dInfo.fromQueuedAttack = -1;
				dInfo.element = "Crush";
				dInfo.affects = "Health";
				dInfo.particles = "Sparks";
				dInfo.hitStaggerDir = "";
				dInfo.shakeDuration = shkDur + 0.15f;
				dInfo.shakeMagnitude = shkMag + 0.15f;
				dInfo.statusEffects = new List<StatusEffect>();
				dInfo.ignoreStatFXRes = 0;
				dInfo.allowDmgPopup = useDmgPopup;
				if(knockbackPaths.Count == 0)
				{
					dInfo.resolveImpactWithDamage = true;
				}
				damageQueued.Add(dInfo);
				Logger.Log("   queued up inter-unit impact damage of " + impactDamage.ToString() + " against unit " + dInfo.targetID.ToString() + "! allowDmgPopup = " + dInfo.allowDmgPopup.ToString());
				// Only a unit that did the blocking can answer, and the moving unit is passed to
				// it as the attacker. Objects are checked with counterSurvivesDeath set.
				// Non-allied units are checked with allowOwnTurnCounter set, which bypasses the
				// current-army check. Allied blockers never counter here.
				if(blockedTargetData != null)
				{
					Logger.Log("   impactedUnitData.category = " + blockedTargetData.category + "; is an ally? " + isAnAlly(movingUnitData.unitArmy, blockedTargetData.unitArmy).ToString());
					if(blockedTargetData.category == "object")
					{
						checkForCounterAttack(movingUnitID, blockedTargetData, new AttackInfo(), true, true);
					}
					else if(!isAnAlly(movingUnitData.unitArmy, blockedTargetData.unitArmy))
					{
						checkForCounterAttack(movingUnitID, blockedTargetData, new AttackInfo(), true, false, true);
					}
				}
			}
		}
		return knockbackPaths;
	}


	/// <summary>
	/// Decides whether a unit can enter coordsToCheck; every nested test must pass in turn, and any
	/// failure leaves the result false, as does an index outside terrain. Flying units and
	/// Parabolic, Teleport or Bouncing moves skip the fly-only object, elevation and land tests. A
	/// Swimming move may pass a fly-only object only on a space that is not passable land. A
	/// walking unit moving itself needs land or a bridge, while a forced move or a Swimming move
	/// may end elsewhere.
	/// </summary>
	public bool checkSpace(List<int> coordsToCheck, List<int> nextCoords, string unitMoveType, int currElev, string direction, int distance, string moveType, bool selfMove, bool isObject, bool isItemSack)
	{
		bool spaceIsAvailable = false;
		int spacePos = getVectorPosFromCoords(coordsToCheck[0], coordsToCheck[1]);
		if(spacePos > -1 && spacePos < terrain.Count)
		{
			// check for wall
			if(!isWallOnSpace(spacePos, true))
			{
				// check item sack
				if (!isItemSack || !isItemSackOnSpace(spacePos))
				{
					// check for fly only obj
					if (unitMoveType == "Flying" || moveType == "Parabolic" || moveType == "Teleport" || moveType == "Bouncing" || !isFlyOnlyObjOnSpace(spacePos) || (moveType == "Swimming" && (!isFlyOnlyObjOnSpace(spacePos) || !isPassableLandSpace(spacePos))))
					{
							// check elevation
							int elevShift = getElevAtCoords(coordsToCheck[0], coordsToCheck[1]) - currElev;
						// Height is measured against the caller's starting elevation: a rise of 2
						// or more blocks, and a drop of any size is allowed. Example: starting at
						// 1 and checking a space at 3 gives a shift of 2, which blocks a walking
						// push.
						if (elevShift < 2 || unitMoveType == "Flying" || moveType == "Parabolic" || moveType == "Teleport" || moveType == "Bouncing")
						{
							// check for swim only space if not a bridge / land space
							if (isPassableLandSpace(spacePos) || !selfMove || unitMoveType == "Flying" || moveType == "Parabolic" || moveType == "Teleport" || moveType == "Bouncing" || moveType == "Swimming")
							{
								// check out of bounds - handled elsewhere
								// check obj
								bool withCorpse = false;
								// Only a moving object checks for other objects, and withCorpse
								// makes isObjOnSpace ignore item sacks. Characters and item sacks
								// skip this test.
								if (isObject)
								{
									withCorpse = true;
								}
								if (!isObject | isItemSack || !isObjOnSpace(spacePos, withCorpse))
								{
									// check char
									if (!isItemSack && isCharOnSpace(spacePos))
									{
										// teleport through!
										if (moveType == "Parabolic" || moveType == "Teleport")
										{
											// A character can be jumped only by a Parabolic or
											// Teleport move with steps left. The space is accepted
											// when the next space along passes the same check with
											// one less distance, which recurses over a row of
											// characters. Example: distance 1 onto a character
											// fails; distance 3 over two characters succeeds if
											// the third space is free.
											if (distance > 1 && nextCoords != null)
											{
												int nextDistance = distance - 1;
												List<int> followingCoords = Util.getAdjacentCoords(nextCoords, direction, bFieldWidth, bFieldHeight);
												if (checkSpace(nextCoords, followingCoords, unitMoveType, currElev, direction, nextDistance, moveType, selfMove, isObject, isItemSack))
												{
													spaceIsAvailable = true;
												}
											}
										}
									}
									else
									{
										// Reached when no character stands here, or when the mover
										// is an item sack, which ignores characters.
										spaceIsAvailable = true;
									}
								}
							}
						}
					}
				}
			}
		}
		return spaceIsAvailable;
	}


	/// <summary>
	/// A space counts as a wall when its terrain passability is None or an object on it has
	/// moveType None or Shoot Through. With includeDoors, Closed and Locked objects count too. When
	/// units is null the result is false, without terrain being read.
	/// </summary>
	public bool isWallOnSpace(int spacePos, bool includeDoors)
	{
		bool wallFound = false;
		if(units != null)
		{
			if(spacePos > -1)
			{
				if(terrain.Count > spacePos && terrain[spacePos].passability == "None")
				{
					wallFound = true;
				}
				// should break if it already found a wall, for efficient performance!
				if(!wallFound && units.Count > spacePos)
				{
					for(int r = 0; r < units[spacePos].Count; r++)
					{
						if(units[spacePos][r].category == "object")
						{
							if(units[spacePos][r].moveType == "None" || units[spacePos][r].moveType == "Shoot Through")
							{
								wallFound = true;
								break;
							}
							else if(includeDoors)
							{
								if(units[spacePos][r].moveType == "Closed" || units[spacePos][r].moveType == "Locked")
								{
									wallFound = true;
									break;
								}
							}
						}
					}
				}
			}
		}
		return wallFound;
	}


	/// <summary>
	/// True when any object is on the space; with excludeItemSacks set, item sacks do not count.
	/// </summary>
	public bool isObjOnSpace(int spacePos, bool excludeItemSacks = false)
	{
		bool objFound = false;
		if(units != null)
		{
			if(spacePos > -1)
			{
				if(units.Count > spacePos)
				{
					for(int r = 0; r < units[spacePos].Count; r++)
					{
						if(units[spacePos][r].category == "object")
						{
							if(!excludeItemSacks)
							{
								objFound = true;
								break;
							}
							else if(!units[spacePos][r].isItemSack)
							{
								objFound = true;
								break;
							}
						}
					}
				}
			}
		}
		return objFound;
	}


	/// <summary>
	/// Counts only objects that are not item sacks, whose army is not 99, and that
	/// controllerScript.isAnAlly does not pair with relativeToArmy.
	/// </summary>
	public bool isEnemyObjOnSpace(int spacePos, int relativeToArmy)
	{
		bool objFound = false;
		if(units != null)
		{
			if(spacePos > -1)
			{
				if(units.Count > spacePos)
				{
					for(int r = 0; r < units[spacePos].Count; r++)
					{
						if(units[spacePos][r].category == "object" && !units[spacePos][r].isItemSack && units[spacePos][r].unitArmy != 99 && !controllerScript.isAnAlly(units[spacePos][r].unitArmy, relativeToArmy))
						{
							objFound = true;
							break;
						}
					}
				}
			}
		}
		return objFound;
	}


	// unique ID to ignore = include "this unit", for moving objects so that they're not considered an obstacle to self. -1 to compare with all, since no unit has ID -1
	public bool isFlyOnlyObjAtCoords(int atY, int atX, int ignoreUniqueID = -1)
	{
		int posVector = getVectorPosFromCoords(atY, atX);
		return isFlyOnlyObjOnSpace(posVector, ignoreUniqueID);
	}


	public bool isFlyOnlyObjOnSpace(int spacePos, int ignoreUniqueID = -1)
	{
		bool objFound = false;
		if(units != null)
		{
			if(spacePos > -1)
			{
				if(units.Count > spacePos)
				{
					for(int r = 0; r < units[spacePos].Count; r++)
					{
						if(units[spacePos][r].uniqueID != ignoreUniqueID)
						{
							// Only objects whose moveType is Flying match; characters never do.
							if(units[spacePos][r].category == "object" && units[spacePos][r].moveType == "Flying")
							{
								objFound = true;
								break;
							}
						}
					}
				}
			}
		}
		return objFound;
	}


	public bool isBridgeOnSpace(int spacePos)
	{
		bool bridgeFound = false;
		if(units != null)
		{
			if(spacePos > -1)
			{
				if(units.Count > spacePos)
				{
					for(int r = 0; r < units[spacePos].Count; r++)
					{
						if(units[spacePos][r].category == "bridge")
						{
							bridgeFound = true;
							break;
						}
					}
				}
			}
		}
		return bridgeFound;
	}


	/// <summary>
	/// Returns the third coordinate of the first bridge on the space, or -1 when there is none or
	/// the index is out of range.
	/// </summary>
	public int getBridgeElevOnSpace(int spacePos)
	{
		int bridgeElev = -1;
		if(units != null)
		{
			if(spacePos > -1)
			{
				if(units.Count > spacePos)
				{
					for(int r = 0; r < units[spacePos].Count; r++)
					{
						if(units[spacePos][r].category == "bridge")
						{
							bridgeElev = units[spacePos][r].coords[2];
							break;
						}
					}
				}
			}
		}
		return bridgeElev;
	}


	/// <summary>
	/// Same as the bridge lookup, but for the first unit in the object category, item sacks
	/// included.
	/// </summary>
	public int getObjElevOnSpace(int spacePos)
	{
		int objElev = -1;
		if(units != null)
		{
			if(spacePos > -1)
			{
				if(units.Count > spacePos)
				{
					for(int r = 0; r < units[spacePos].Count; r++)
					{
						if(units[spacePos][r].category == "object")
						{
							objElev = units[spacePos][r].coords[2];
							break;
						}
					}
				}
			}
		}
		return objElev;
	}


	/// <summary>
	/// Collects the coordinates of every character across all spaces, in space-index order.
	/// </summary>
	public List<List<int>> getAllCharCoords()
	{
		List<List<int>> charCoords = new List<List<int>>();
		for(int s = 0; s < units.Count; s++)
		{
			for(int t = 0; t < units[s].Count; t++)
			{
				if(units[s][t].category == "character")
				{
					charCoords.Add(Util.cloneIntList(units[s][t].coords));
				}
			}
		}
		return charCoords;
	}


	public bool isCharOnCoords(List<int> destCoords)
	{
		bool foundChar = false;
		// Coordinates that map outside terrain count as occupied, so callers treat off-map
		// destinations as taken.
		int spacePos = getVectorPosFromCoords(destCoords[0], destCoords[1]);
		if(spacePos > -1 && spacePos < terrain.Count)
		{
			foundChar = isCharOnSpace(spacePos);
		}
		else
		{
			foundChar = true;
		}
		return foundChar;
	}


	private bool isCharOnSpace(int spacePos)
	{
		bool foundChar = false;
		if(units != null)
		{
			if(spacePos > -1)
			{
				if(units.Count > spacePos)
				{
					for(int r = 0; r < units[spacePos].Count; r++)
					{
						if(units[spacePos][r].category == "character")
						{
							foundChar = true;
							break;
						}
					}
				}
			}
		}
		return foundChar;
	}


	// relative to...because it could be a neutral unit on another neutral unit
	public bool isAllyOnSpace(int spacePos, int unitArmy, int excludeUnit = -1)
	{
		// excludeUnit lets a unit ignore itself; the default -1 excludes nobody.
		bool foundAlly = false;
		if(spacePos > -1)
		{
			if(units.Count > spacePos)
			{
				for(int r = 0; r < units[spacePos].Count; r++)
				{
					if(units[spacePos][r].category == "character" && isAnAlly(units[spacePos][r].unitArmy, unitArmy) && units[spacePos][r].uniqueID != excludeUnit)
					{
						foundAlly = true;
						break;
					}
				}
			}
		}
		return foundAlly;
	}


	/// <summary>
	/// A space is blocked when a character, a fly-only object or a wall (doors included) is on it.
	/// </summary>
	public bool isSpaceBlocked(int atY, int atX)
	{
		bool isBlocked = false;
		int atPos = getVectorPosFromCoords(atY, atX);
		if(isCharOnSpace(atPos))
		{
			isBlocked = true;
		}
		else if(isFlyOnlyObjOnSpace(atPos))
		{
			isBlocked = true;
		}
		else if(isWallOnSpace(atPos, true))
		{
			isBlocked = true;
		}
		return isBlocked;
	}


	/// <summary>
	/// A space is fly-only when its terrain passability is Flying and no bridge or fly-only object
	/// stands on it; either of those makes it not fly-only.
	/// </summary>
	public bool isFlyOnlySpace(int spacePos)
	{
		bool isFlyOnlySpace = false;
		if(spacePos > -1)
		{
			if(terrain.Count > spacePos && terrain[spacePos].passability == "Flying" && !isBridgeOnSpace(spacePos) && !isFlyOnlyObjOnSpace(spacePos))
			{
				isFlyOnlySpace = true;
			}
		}
		return isFlyOnlySpace;
	}


	/// <summary>
	/// Open land is an unoccupied space with passability All, or one with a bridge no more than one
	/// level above currElev. Example: currElev 2 accepts a bridge at 3 but not one at 4. A
	/// character or fly-only object closes both cases.
	/// </summary>
	public bool isOpenLandSpace(int spacePos, int currElev)
	{
		bool isOpenSpace = false;
		if(spacePos > -1)
		{
			if(terrain.Count > spacePos)
			{
				if(terrain[spacePos].passability == "All" && !isCharOnSpace(spacePos) && !isFlyOnlyObjOnSpace(spacePos))
				{
					isOpenSpace = true;
				}
				if(!isOpenSpace && isBridgeOnSpace(spacePos) && getBridgeElevOnSpace(spacePos) <= (currElev + 1) && !isCharOnSpace(spacePos) && !isFlyOnlyObjOnSpace(spacePos))
				{
					isOpenSpace = true;
				}
			}
		}
		return isOpenSpace;
	}


	/// <summary>
	/// Ignores occupants: only terrain passability All or a bridge matters.
	/// </summary>
	public bool isPassableLandSpace(int spacePos)
	{
		bool isPassableLandSpace = false;
		if(spacePos > -1)
		{
			if(terrain.Count > spacePos)
			{
				if(terrain[spacePos].passability == "All" || isBridgeOnSpace(spacePos))
				{
					isPassableLandSpace = true;
				}
			}
		}
		return isPassableLandSpace;
	}


	/// <summary>
	/// Applies only to flying characters; the liquid variant below also accepts void, so a
	/// character above void is above liquid too.
	/// </summary>
	private bool isCharAboveVoid(LoadedCharacter unitData)
	{
		bool overVoid = false;
		int groundSpacePos = getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]);
		if(groundSpacePos > -1 && groundSpacePos < terrain.Count)
		{
			if(terrain[groundSpacePos].phase == "void" && unitData.category == "character" && unitData.moveType == "Flying")
			{
				overVoid = true;
			}
		}
		return overVoid;
	}


	private bool isCharAboveLiquid(LoadedCharacter unitData)
	{
		bool overLiquid = false;
		int groundSpacePos = getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]);
		if(groundSpacePos > -1 && groundSpacePos < terrain.Count)
		{
			if(terrain[groundSpacePos].phase == "liquid" || terrain[groundSpacePos].phase == "void")
			{
				if(unitData.category == "character" && unitData.moveType == "Flying")
				{
					overLiquid = true;
				}
			}
		}
		return overLiquid;
	}


	/// <summary>
	/// Reads only occupants: the result is true when a Swimming character stands on the space, and
	/// the terrain phase is not consulted.
	/// </summary>
	private bool doesLiquidContainCharacter(int spacePos)
	{
		bool charInLiquid = false;
		if(spacePos > -1 && spacePos < terrain.Count)
		{
			for(int r = 0; r < units[spacePos].Count; r++)
			{
				if(units[spacePos][r].category == "character" && units[spacePos][r].moveType == "Swimming")
				{
					charInLiquid = true;
					break;
				}
			}
		}
		return charInLiquid;
	}


	/// <summary>
	/// Bridges and flying characters are never in liquid, but flying objects can be. On liquid
	/// without a bridge, a fly-only object keeps characters out of the liquid but not objects. A
	/// spacePos of -1 means the unit's own coordinates are used.
	/// </summary>
	private bool isUnitInLiquid(LoadedCharacter unitData, int spacePos = -1)
	{
		bool inLiquid = false;
		if(unitData.category != "bridge")
		{
			if(unitData.moveType != "Flying" || unitData.category != "character")
			{
				if(spacePos == -1)
				{
					spacePos = getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]);
				}
				if(terrain[spacePos].phase == "liquid" && !isBridgeOnSpace(spacePos))
				{
					if(!isFlyOnlyObjOnSpace(spacePos) || unitData.category == "object")
					{
						inLiquid = true;
					}
				}
			}
		}
		return inLiquid;
	}


	/// <summary>
	/// Narrower than isUnitInLiquid: only characters that are not flying can match.
	/// </summary>
	private bool isCharInLiquid(LoadedCharacter unitData)
	{
		bool inLiquid = false;
		if(unitData.category == "character" && unitData.moveType != "Flying")
		{
			int spacePos = getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]);
			if(terrain[spacePos].phase == "liquid" && !isBridgeOnSpace(spacePos) && !isFlyOnlyObjOnSpace(spacePos))
			{
				inLiquid = true;
			}
		}
		return inLiquid;
	}


	private bool isCharInVoid(LoadedCharacter unitData)
	{
		bool inVoid = false;
		if(unitData.category == "character" && unitData.moveType != "Flying")
		{
			int spacePos = getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]);
			if(terrain[spacePos].phase == "void" && !isBridgeOnSpace(spacePos) && !isFlyOnlyObjOnSpace(spacePos))
			{
				inVoid = true;
			}
		}
		return inVoid;
	}


	public bool areCoordsLiquid(int y, int x)
	{
		int spacePos = getVectorPosFromCoords(y, x);
		return isSpaceLiquid(spacePos);
	}


	/// <summary>
	/// These phase lookups index terrain directly, so spacePos must be a valid terrain index.
	/// </summary>
	public bool isSpaceLiquid(int spacePos)
	{
		bool isLiquid = false;
		if(terrain[spacePos].phase == "liquid")
		{
			isLiquid = true;
		}
		return isLiquid;
	}


	public bool areCoordsVoid(int y, int x)
	{
		int spacePos = getVectorPosFromCoords(y, x);
		return isSpaceVoid(spacePos);
	}


	public bool isSpaceVoid(int spacePos)
	{
		bool isVoid = false;
		if(terrain[spacePos].phase == "void")
		{
			isVoid = true;
		}
		return isVoid;
	}


	public bool areCoordsHazard(int y, int x)
	{
		int spacePos = getVectorPosFromCoords(y, x);
		return isSpaceHazard(spacePos);
	}


	/// <summary>
	/// Hazard means a void or liquid phase, whatever bridges or occupants the space holds.
	/// </summary>
	public bool isSpaceHazard(int spacePos)
	{
		bool isHazard = false;
		if(terrain[spacePos].phase == "void" || terrain[spacePos].phase == "liquid")
		{
			isHazard = true;
		}
		return isHazard;
	}


	private bool isItemSackOnSpace(int spacePos)
	{
		bool foundItemSack = false;
		if(units != null)
		{
			if(units.Count > spacePos && spacePos > -1)
			{
				for(int r = 0; r < units[spacePos].Count; r++)
				{
					if(units[spacePos][r].isItemSack)
					{
						foundItemSack = true;
						break;
					}
				}
			}
		}
		return foundItemSack;
	}


	/// <summary>
	/// Item sacks may spawn on land or bridge spaces that hold no sack yet; other occupants do not
	/// matter.
	/// </summary>
	public bool isItemSackSpawnableSpace(int spacePos)
	{
		bool isSpawnSpace = false;
		if(terrain[spacePos].passability == "All" || isBridgeOnSpace(spacePos))
		{
			if(!isItemSackOnSpace(spacePos))
			{
				isSpawnSpace = true;
			}
		}
		return isSpawnSpace;
	}


	// get topmost target in order: Character, Object, bridge, item sack
	private LoadedCharacter getTopTargetDataOnSpace(int spacePos)
	{
		// Ranks units as character 0, object 1, bridge 2 and item sack 3, and returns the lowest.
		// OrderBy is stable, so ties keep their order in units. Example: a space holding a bridge
		// and a sack yields the bridge. Empty or out-of-range spaces yield null.
		LoadedCharacter topTargetData = null;
		if(spacePos > -1 && spacePos < units.Count)
		{
			List<LoadedCharacter> unitsToCheck = units[spacePos];
			List<SortableListEntry> sortEntries = new List<SortableListEntry>();
			for(int r = 0; r < unitsToCheck.Count; r++)
			{
				LoadedCharacter unitData = unitsToCheck[r];
				SortableListEntry newSlEntry = new SortableListEntry();
				newSlEntry.unitData = unitData;
				if(unitData.category == "character")
				{
					newSlEntry.val = 0;
				}
				else if(unitData.category == "object")
				{
					if(!unitData.isItemSack)
					{
						newSlEntry.val = 1;
					}
					else
					{
						newSlEntry.val = 3;
					}
				}
				else if(unitData.category == "bridge")
				{
					newSlEntry.val = 2;
				}
				sortEntries.Add(newSlEntry);
			}
			sortEntries = sortEntries.OrderBy(entry => entry.val).ToList();
			if(sortEntries.Count > 0)
			{
				topTargetData = sortEntries[0].unitData;
			}
		}
		return topTargetData;
	}


	public LoadedCharacter getTopTargetDataAtCoords(int atCoordY, int atCoordX)
	{
		int spacePos = getVectorPosFromCoords(atCoordY, atCoordX);
		return getTopTargetDataOnSpace(spacePos);
	}


	/// <summary>
	/// Probes the four orthogonal neighbours in the order y-1, x-1, y+1, x+1, and adds a unit
	/// wherever isUnitOfCategoryOnSpace accepts the space for ofArmy. The unit added is then looked
	/// up by category with -1 as the army.
	/// </summary>
	public List<LoadedCharacter> findAdjacentUnits(List<int> toCoords, string ofCategory, int ofArmy)
	{
		List<LoadedCharacter> foundChars = new List<LoadedCharacter>();
		for(int r = -1; r < 2; r += 2)
		{
			int testY = (toCoords[0] + r);
			int testX = toCoords[1];
			int testPos = getVectorPosFromCoords(testY, testX);
			if(isUnitOfCategoryOnSpace(testPos, ofCategory, ofArmy))
			{
				int charUniqueID = getUnitOfCategoryOnSpace(testPos, ofCategory, -1);
				foundChars.Add(getUnitDataFromUniqueID(charUniqueID));
			}
			testY = toCoords[0];
			testX = (toCoords[1] + r);
			testPos = getVectorPosFromCoords(testY, testX);
			if(isUnitOfCategoryOnSpace(testPos, ofCategory, ofArmy))
			{
				int charUniqueID = getUnitOfCategoryOnSpace(testPos, ofCategory, -1);
				foundChars.Add(getUnitDataFromUniqueID(charUniqueID));
			}
		}
		return foundChars;
	}


	/// <summary>
	/// Adds delay to counterAttackCheckWaitTimer before waiting; checkForCounterAttack resets that
	/// timer to 0 when it runs.
	/// </summary>
	public IEnumerator waitToCheckForCounter(float delay, int attackerID, LoadedCharacter targetData, AttackInfo hitByAtk, bool queueCounter)
	{
		counterAttackCheckWaitTimer += delay;
		yield return new WaitForSeconds(delay);
		checkForCounterAttack(attackerID, targetData, hitByAtk, queueCounter);
	}


	// only used for checks against attacks. not used for items/spells
	public Attack checkForCounterAttack(int attackerID, LoadedCharacter targetData, AttackInfo hitByAtk, bool queueCounter, bool counterSurvivesDeath = false, bool allowOwnTurnCounter = false)
	{
		// Returns the chosen counter skill, or a blank Attack when there is none. With
		// queueCounter false it only reports which skill would be used, queueing nothing and
		// spending no counter.
		Attack chosenCounter = new Attack();
		bool canCounter = false;
		counterAttackCheckWaitTimer = 0;
		bool isObject = false;
		if(targetData.category == "object")
		{
			isObject = true;
		}
		List<int> centerCoords = new List<int>(){-1,-1};
		if(attackerID > -1 && (currArmyNum != targetData.getEffectiveArmy() || allowOwnTurnCounter || isObject) && attackerID != targetData.uniqueID)
		{ // if AI is targeting user, or user is targeting AI, or as an object, but never a self-attack (needs safeguard bc of powerHit & onDeath)
			LoadedCharacter attackerData = getUnitDataFromUniqueID(attackerID);
			centerCoords = attackerData.coords;
			if((!isAnAlly(attackerData.unitArmy, targetData.unitArmy) || isObject) && !hitByAtk.stopsCounters) // first check - not allied with attacker (or an object), and ignores attacks from stopsCounter atks
			{
				int maxCounter = 0;
				// Missing Counter Limit or Counters Used stats read as 0, so a unit without a
				// Counter Limit never counters. Example: with a limit of 1 and 0 used, one counter
				// is allowed; after it is queued, used becomes 1 and later checks fail.
				targetData.stats.TryGetValue("Counter Limit", out maxCounter);
				int currCounter = 0;
				targetData.stats.TryGetValue("Counters Used", out currCounter);
				// No counter is possible for a target that is swimming, is stunned, is frozen
				// (objects excepted), has the attacker behind it, has already used a skill, or
				// already has an attack queued. Shield-element hits, on-death attacks and
				// attackers that are not characters also draw no counter.
				if(currCounter < maxCounter && attackerData.category == "character" && !attackerData.launchingOnDeathAtk && hitByAtk.element != "Shield" && (!findStatus(targetData, "Frozen") || isObject) && !findStatus(targetData, "Stunned") && targetData.moveType != "Swimming" && !isUnitBehindUnit(attackerData, targetData) && targetData.skillsUsed.Count == 0 && !isUnitInAttacksQueue(targetData.uniqueID)) // second check - has counters left and nothing else prevents a counter
				{
					canCounter = true;
				}
			}
		}
		if(queueCounter)
		{
			Logger.Log("running checkForCounterAttack(); " + targetData.getName() + " meets basic requirements = " + canCounter.ToString());
		}
		if(canCounter)
		{
			List<string> availableCounters = new List<string>();
			if(targetData.counterAttacks != null) // if null, targetData is an object
			{
				availableCounters = Util.cloneStringList(targetData.counterAttacks);
			}
			// Temporary counters are used only when the unit lists none of its own.
			if(availableCounters.Count < 1)
			{
				availableCounters = targetData.getTempCounterAttacks();
			}
			if(availableCounters.Count > 0)
			{
				bool foundCounterSkill = false;
				for(int r = 0; r < availableCounters.Count; r++)
				{
					// Skills are tried in list order; the first one that is owned, affordable and
					// can reach the attacker wins.
					if(targetData.hasSkill(availableCounters[r], false))
					{
						int baseSkillCost = Util.getSkillCost(availableCounters[r], targetData);
						int energyVal = targetData.getEnergy();
						if(energyVal >= baseSkillCost)
						{ // if the skill is missing or costs too much, skip this counter! rest of loop
							Attack counterData = Util.getSkillData(availableCounters[r], -1);
							List<List<int>> calcAtkCoords = getHittableSpaces(targetData, counterData, -1, -1); // no free move check - too complicated, rarely used!
							for(int i = 0; i < calcAtkCoords.Count; i++)
							{
								// Each hittable entry is read as [space index, end y, end x,
								// elevation]. Only entries whose space holds the attacker are
								// used, and the first such entry sets the counter's aim and
								// facing.
								int checkVectorPos = calcAtkCoords[i][0];
								if(isUnitOnSpace(attackerID, checkVectorPos))
								 // otherwise, skip this space, does not deal damage to attacker
								{
									int atkEndTileY = calcAtkCoords[i][1];
									int atkEndTileX = calcAtkCoords[i][2];
									int projectedElev = calcAtkCoords[i][3];
									string counterfacingDir = Util.getFacingDirectionFromCoords(targetData.coords[0], targetData.coords[1], atkEndTileY, atkEndTileX, false);
									int fromElev = getElevAtCoords(targetData.coords[0], targetData.coords[1]);
									List<List<string>> counterPattern = Util.rotatePattern(Util.unpackReticlePattern(counterData.reticlePattern), counterfacingDir);
									int atkIgnoreResPercent = 0;
									LoadedCharacter attackerUnitData = getUnitDataFromUniqueID(attackerID);
									// Ignore-resistance percentages are summed from tags matching
									// the skill itself, or, failing those, from tags matching the
									// skill it depends upon; the two sets are never added
									// together.
									if(targetData.hasTag("IgnoreStatFXRes", availableCounters[r], "", false))
									{
										List<UnitTag> hasTags = targetData.getTags("IgnoreStatFXRes", availableCounters[r], "", false);
										for(int t = 0; t < hasTags.Count; t++)
										{
											atkIgnoreResPercent += hasTags[t].intProperty;
										}
									}
									else if(targetData.hasTag("IgnoreStatFXRes", counterData.dependsUpon, "", false))
									{
										List<UnitTag> hasTags = targetData.getTags("IgnoreStatFXRes", counterData.dependsUpon, "", false);
										for(int t = 0; t < hasTags.Count; t++)
										{
											atkIgnoreResPercent += hasTags[t].intProperty;
										}
									}
									bool weaponAtk = true;
									// A skill whose strength and psy damage factors are both 0 is
									// queued as a non-weapon attack.
									if(counterData.strengthDmgFactor == 0f && counterData.psyDmgFactor == 0f)
									{
										weaponAtk = false;
									}
									bool counterPathBlocked = false;
									List<List<int>> counterPath = new List<List<int>>();
									if(counterData.isSelfMoveAttack)
									{
										// A self-moving counter needs a non-empty move path:
										// getSelfMoveCoords gives the starting point, and
										// checkForSelfMoveWithAttack builds the path from it.
										List<int> defaultMoveCoords = getSelfMoveCoords(targetData.coords, counterData, atkEndTileY, atkEndTileX, counterfacingDir);
										string adjCounterDir = counterfacingDir;
										if((Array.IndexOf(counterData.extraData.ToArray(), "WithTarget") > -1) && counterData.knockback < 0) // NOTE - always defaults to 0 part x/y, so 0,-2 starting at 0,0 would be "left" regardless of where attacker is. use these kinds of knockback/pull effects with caution
										{
											// flip direction for self-moving in the same direction as the knockback move, since it defaults to facing target/-relative directions
											// since pull and knockback are usually run from an attack's perspective, not the unit's perspective (defender)
											adjCounterDir = Util.getOppositeFacing(counterfacingDir);
										}
										counterPath = checkForSelfMoveWithAttack(defaultMoveCoords[0], defaultMoveCoords[1], targetData.uniqueID, adjCounterDir, counterData);
										if(counterPath.Count == 0)
										{
											counterPathBlocked = true; // skip this skill, cannot counter properly
										}
									}
									if(!counterPathBlocked)
									{
										if(queueCounter)
										{
											int targetVectorPos = getVectorPosFromCoords(targetData.coords[0], targetData.coords[1]);
											Logger.Log("   >>> chose counterattack " + counterData.skillName + "!");
											// Base damage uses the modifiers of the countering
											// unit's own space.
											queueAttack(atkEndTileY, atkEndTileX, targetData.uniqueID, baseSkillCost, counterfacingDir, Util.getBaseDmg(availableCounters[r], targetData, terrain[targetVectorPos].getStatModifiersForUnit(targetData.uniqueID)), projectedElev, fromElev, counterPattern, weaponAtk, atkIgnoreResPercent, counterData, counterPath, true);
											targetData.stats["Counters Used"] += 1;
										}
										chosenCounter = counterData;
										foundCounterSkill = true;
										break;
									}
									else
									{
										Logger.Log("   can't counterattack with " + counterData.skillName + "--path blocked!");
										// A blocked path abandons this skill at its first entry
										// that reaches the attacker, and the outer loop moves on
										// to the next counter skill.
										break;
									}
								}
							}
						}
					}
				}
				if(!foundCounterSkill)
				{
					Logger.Log("    none of " + availableCounters.Count.ToString() + " availableCounters among current skills will work!");
				}
			}
		}
		return chosenCounter;
	}


	// "you're next to me, and behind me?"
	private bool isUnitBehindUnit(LoadedCharacter unit1Data, LoadedCharacter unit2Data) 
	{
		return Util.isUnitBehindUnit(unit1Data, unit2Data);
	}


	/// <summary>
	/// Lets checkForCounterAttack refuse a counter from a unit that already has an attack waiting
	/// in attacksQueued.
	/// </summary>
	private bool isUnitInAttacksQueue(int uniqueID)
	{
		bool foundUnitInQueue = false;
		foreach(AttackInfo atkInfo in attacksQueued)
		{
			if(atkInfo.attackerID == uniqueID)
			{
				foundUnitInQueue = true;
				break;
			}
		}
		return foundUnitInQueue;
	}


	private IEnumerator waitToKnockback(LoadedCharacter unitData, int spacePos, AttackInfo attackInfo)
	{
		// Waits for the first queued attack's knockbackTiming, or 2 seconds when the queue is
		// empty, before calling finishKnockback. A timing that is not positive is logged, and the
		// 2-second default is kept.
		float knockbackTiming = 2f;
		// magic number defaults to 2 which is most used. you can set it on an attack->knockbackTiming but maybe you don't need to bother!
		if(attacksQueued.Count > 0)
		{
			if(attacksQueued[0].knockbackTiming > 0f)
			{
				knockbackTiming = attacksQueued[0].knockbackTiming;
			}
			else
			{
				Logger.Log("ERROR: " + attacksQueued[0].name + " has a knockbackTiming less than 0. Set to 0!");
			}
		}
		yield return new WaitForSeconds(knockbackTiming);
		finishKnockback(unitData, spacePos, attackInfo);
	}
}
