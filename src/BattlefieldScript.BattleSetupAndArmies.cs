using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public partial class BattlefieldScript : MonoBehaviour
{
	public void repopulateLoadedBattle(List<LoadedCharacter> allUnits)
    {
		Logger.Log("running repopulateLoadedBattle() in BattlefieldScript; allUnits.Count = " + allUnits.Count);

		// The per-space unit lists are built only when none exist yet, so there are height*width
		// entries indexed by vector position. A reload onto an already built grid adds to the
		// existing lists.
		if (units.Count == 0)
        {
			for (int i=0; i<(bFieldHeight*bFieldWidth); i++)
            {
				units.Add(new List<LoadedCharacter>());
            }
        }

		for (int i=0; i<allUnits.Count; i++)
        {
			Logger.Log("   reloading allUnits[ " + i + " ], " + allUnits[i].getName() + " with script ID " + allUnits[i].scriptID);
			if (allUnits[i].triggers != null)
            {
				Logger.Log("   " + allUnits[i].triggers.Count + " triggers found on " + allUnits[i].getName() + ": " + Util.concatenateStringList(allUnits[i].triggers));
			}
			// Status effects are shown only after embodyUnit, because the unit object must already
			// exist for getUnitObjectPos to find it.
			embodyUnit(allUnits[i]); //also adds unit to terrain
			if (allUnits[i].statusEffects.Count > 0)
            {
				int index = getUnitObjectPos(allUnits[i].uniqueID);
				unitObjects[index].GetComponent<UnitScript>().showStatusEffects(allUnits[i].statusEffects);
            }
		}
		// Pressure triggers are updated and units re-sorted only once, after every unit is placed,
		// so each trigger sees the whole final layout.
		updatePressureTriggers();
		resortUnits();
    }

	public List<BattleSpace> randomizeMap(BattleGen battleGenerator, List<ArmyInfo> armyInfo, int mapSeed, int mapWidth, int mapHeight, string genLogic, List<string> tilesets, List<string> hazardSets, int hazardFreq, int hazardArea, int maxElev, int elevSmoothing, int deploymentSpawns, int deploymentArmy, List<ProcGenObjGroup> objectsToGenerate, List<ProcGenArmyGroup> armiesToGenerate, bool skipUnitGeneration)
    {
		// The caller's seed is saved first and restored after generation, so map generation from
		// mapSeed gives the same layout for the same seed without changing any random sequence
		// used outside this method.
		int temp = Util.getSeed(); //saving the seed here so we can reset back to it (since we're using mapSeed, which could be different from the overall seed, but we don't want to mess with the overall seed just for map generation
		Util.setSeed(mapSeed);

		battleGenerator.resetDefaultValues(); //Start() runs after Awake(), so this resets all of BattleGen's default values to the default ones set in ScriptableObjects (that way, the next map is generated based off of what the original info says, not from the last map that was just generated!)

		bFieldWidth = mapWidth;
		bFieldHeight = mapHeight;
		//randomize list of units on the map
		//randomize terrain elevation, roughness
		//randomize automatic weather/terrain hazards (and their area of effect) across multiple terrain spaces
		terrain = battleGenerator.generateMap(mapWidth, mapHeight, genLogic, tilesets, hazardSets, hazardFreq, hazardArea, maxElev, elevSmoothing);
		List<LoadedCharacter> allUnits = new List<LoadedCharacter>();

		if (!skipUnitGeneration)
        {
			generatedDeploymentSpots = battleGenerator.generateDeploymentSpaces(deploymentSpawns, deploymentArmy);
			generatedDeploymentArmy = deploymentArmy;

			//generate units to place on the map that cannot randomly move
			List<List<LoadedCharacter>> takenSpots = new List<List<LoadedCharacter>>(); //for keep track of spaces that have been taken; we'll generate the loadedCharacters along with their coords first, so we can easily check if we're generating something on top of a pre-existing unit or not
			for (int i=0; i<terrain.Count; i++)
            {
				takenSpots.Add(new List<LoadedCharacter>());
            }
			for (int i = 0; i < generatedDeploymentSpots.Count; i++)
			{
				List<int> coords = getCoordsFromVectorPos(generatedDeploymentSpots[i]);
				// Elevation is read with the charged-target flag off, because some generated units
				// ignore elevation rules.
				coords.Add(getElevOnSpace(generatedDeploymentSpots[i], false)); //some units can be generated that are immune to taking elevation, so we skip the 'no elev for charged targets' here
				LoadedCharacter unitData = Util.formatNewUnitData();
				unitData.category = "character";
				unitData.unitArmy = deploymentArmy;
				unitData.coords = coords;
				Logger.Log("   deploymentPosition " + i + ": " + coords[0] + "," + coords[1]);

				// The placeholder units only mark their spaces as taken. They are never added to
				// allUnits, so no unit is created on a deployment spot here.
				takenSpots[generatedDeploymentSpots[i]].Add(unitData);
			}
			List<LoadedCharacter> generatedObjects = battleGenerator.generateDestructibleObjects(objectsToGenerate, Util.unitLibrary, generatedDeploymentSpots); //units are generated on top of deployment spots if and only if the chance of that happening is 100%; otherwise they are generated around it
			for (int i = 0; i < generatedObjects.Count; i++)
			{
				// Objects with an inventory, and objects with 12 health or less, are tagged to be
				// treated as part of the deployment army. The -1 is passed through to addTags
				// unchanged.
				if (generatedObjects[i].inventory.Count > 0) //treat objects w/ inventories as army units
				{
					generatedObjects[i].addTags("TreatAsArmy," + deploymentArmy, -1);
				}
                else if (generatedObjects[i].getHealth() <= 12)
                {
					generatedObjects[i].addTags("TreatAsArmy," + deploymentArmy, -1);
				}
				// The coords of each generated object must already be set; index 0 is treated as Y
				// and index 1 as X when converting to a space position.
				int spacePos = getVectorPosFromCoords(generatedObjects[i].coords[0], generatedObjects[i].coords[1]); //coords must have been set in generateDestructibleObjects() before this call is made
				Logger.Log(i + ": " + generatedObjects[i].coords[0] + "," + generatedObjects[i].coords[1] + " is spacePos " + spacePos + "; adding to takenSpots (Count " + takenSpots.Count + ")");
				takenSpots[spacePos].Add(generatedObjects[i]);

				allUnits.Add(generatedObjects[i]);
			}

			//generate control units on the map
			List<LoadedCharacter> generatedUnits = battleGenerator.generateArmies(armiesToGenerate, armyInfo, takenSpots, deploymentArmy);
			for (int i = 0; i < generatedUnits.Count; i++)
			{
				allUnits.Add(generatedUnits[i]);
			}
		}

		Logger.Log("RANDOMIZATION COMPLETE!");
		// The global seed is restored before repopulateLoadedBattle runs, so any randomness used
		// while embodying units draws from the caller's sequence rather than the map seed.
		Util.setSeed(temp);

		//all units must be added after all space calculations are done
		if (!skipUnitGeneration)
        {
			// Units are only embodied after every space calculation above is done, because
			// takenSpots and the deployment spots must be final before anything is placed on
			// terrain.
			repopulateLoadedBattle(allUnits); //might be fine to have this all be a single list?
		}
		return terrain;
	}

	public List<LoadedCharacter> finishDeployment()
    {
		Logger.Log("running finishDeployment() in BattlefieldScript");
		//search through all unit objects that have been spawned in (the units could have different spawn positions from last time they were on the field, or could have been killed off so that loadedCharacters no longer contains them
		//create a list of them all, and return this to ControllerScript so that it can store them is LevelInfo (they will no longer be stored with their current data anywhere else)
		int peakHeight = Util.roundToInt(bFieldHeight * 0.5f);
		int peakWidth = Util.roundToInt(bFieldWidth * 0.5f);

		List<LoadedCharacter> allUnits = new List<LoadedCharacter>();
		for (int i = 0; i < deploymentTileObjects.Count; i++)
		{
			TileDeploymentScript tds = deploymentTileObjects[i].GetComponent<TileDeploymentScript>();
			LoadedCharacter unitData = tds.getUnitData();
			int unitSpacePos = getVectorPosFromCoords(tds.coordY, tds.coordX);
			// Every unit already standing on a deployment tile gets the lighting tint, whether or
			// not a roster unit was deployed there.
			for (int j=0; j<units[unitSpacePos].Count; j++)
            {
				int index = getUnitObjectPos(units[unitSpacePos][j].uniqueID);
				if (index > -1)
				{
					unitObjects[index].GetComponent<UnitScript>().applyTint(lightingTint);
				}
			}
			if (unitData != null)
			{
				Logger.Log("   deployment tile " + i + " at " + tds.coordY + "," + tds.coordX + " has a unit deployed there!");
				//set facing direction based off of coords
				allUnits.Add(unitData);
				string direction = Util.getFacingDirectionFromCoords(tds.coordY, tds.coordX, peakHeight, peakWidth);
				string tags = null; string triggers = null; string inv = null;
				// A roster entry in LoadLevel.unitTypes whose coordinates match this tile
				// overrides the computed facing and supplies inventory, tags and triggers. The
				// first match wins. Without a match, the computed facing is used and the other
				// three stay null.
				for (int j=0; j<LoadLevel.unitTypes.Count; j++)
                {
					string loadID = null;
					LoadLevel.unitTypes[j].TryGetValue("Load ID", out loadID);
					if (loadID != null && loadID == "FromPlayerRoster")
                    {
						string yCoord; string xCoord;
						LoadLevel.unitTypes[j].TryGetValue("Y Coord", out yCoord);
						LoadLevel.unitTypes[j].TryGetValue("X Coord", out xCoord);
						// Int32.Parse throws if a roster entry lacks a Y or X coordinate, so
						// roster entries must always carry both.
						int yCoordInt = Int32.Parse(yCoord); int xCoordInt = Int32.Parse(xCoord);
						if (yCoordInt == tds.coordY && xCoordInt == tds.coordX)
						{
							Logger.Log("       found match in LoadLevel.unitTypes " + j + ", with facing " + LoadLevel.unitTypes[j]["Facing"]);
							LoadLevel.unitTypes[j].TryGetValue("Inventory", out inv);
							LoadLevel.unitTypes[j].TryGetValue("Facing", out direction);
							LoadLevel.unitTypes[j].TryGetValue("Tags", out tags);
							LoadLevel.unitTypes[j].TryGetValue("Triggers", out triggers);
							break;
						}
                    }
                }
				createUnit(tds.coordY, tds.coordX, tds.forArmy, controllerScript.getArmyInfo(tds.forArmy).colorName, direction, tags, triggers, unitData, inv);
			}
			else
            {
				Logger.Log("   deployment tile " + i + " at " + tds.coordY + "," + tds.coordX + " is EMPTY");
			}
		}
		// Clearing deployment state here is harmless when deployment was skipped, because these
		// values are already in their idle state.
		deployingUnit = null; //this is set to null not just if there are no more units to deploy, but also potentially when skipping deployment altogether (no choice from players, or units placed in the scenario info ahead of time, in which case the deployment function isn't even called. If this is the case, this duplicate call to null doesn't hurt)
		inDeployment = false;
		clearDeploymentTiles(); //shouldn't do anything if deployment was skipped
		return allUnits;
	}

	//returns a list of names for units that haven't been deployed yet (and who are still on the player's roster; presumably)
	public List<string> areCharsDeployed(int forArmy, List<string> unitNames)
    {
		List<string> undeployedUnits = new List<string>();
		for (int i = 0; i < unitNames.Count; i++)
		{
			bool deployed = false;
			for (int j = 0; j < deploymentTileObjects.Count; j++)
			{
				if (deployed == false)
				{
					TileDeploymentScript tds = deploymentTileObjects[j].GetComponent<TileDeploymentScript>();
					if (tds.getUnitData() != null && unitNames[i] == tds.getUnitData().getName())
					{
						deployed = true;
					}
				}
			}
			if (deployed == false)
			{
				undeployedUnits.Add(unitNames[i]);
				break;
			}
		}
		return undeployedUnits;
    }

	public int getNumOfDeploymentTiles()
    {
		return deploymentTileObjects.Count; //length of the list of game objects will tell us how many tiles have been generated
    }

	//top-level lighting-adding function; relies on helper functions in LoadLevel.cs to create distinct objects for each light, and set its properties
	//once created, we can parent it to the battlefield object and then load in the lighting values that are stored in lightInfo
	//(not all of each light object's lighting properties are necessarily stored in LightInfo; anything that we don't expect a map creator to want to modify can be set via code in the relevant MonoBehavior script; conversely, more important properties could just be stored directly on the object itself (e.g. baked lighting properties))
	public void addLights(List<LightInfo> lightInfo)
    {
		Logger.Log("running addLights() in BattlefieldScript; lightInfo.Count = " + lightInfo.Count);

		for(int i=0; i<lightInfo.Count; i++)
        {
			Logger.Log("   light " + i + ": " + lightInfo[i].type);
			GameObject newLight = Resources.Load(lightInfo[i].type) as GameObject;
			// A light type with no prefab under Resources is skipped without an error.
			if (newLight != null)
            {
				newLight = Instantiate(newLight, new Vector3(0,0,0), Quaternion.identity);
				newLight.transform.SetParent(transform);

				newLight.GetComponent<PointLightScript>().passData(lightInfo[i], false); //special accessor function that tells the lights to accept the data sent in lightInfo[i]

				// Half a space is added to each axis so the light sits at the centre of its tile.
				// Depth is elevation times elevHeightUnit plus 0.4 above the surface.
				float foundWidth = ((lightInfo[i].coords[1] * spaceSize) + (0.5f * spaceSize)); //+ half a space to center the light on its space
				float foundHeight = ((lightInfo[i].coords[0] * spaceSize) + (0.5f * spaceSize));
				float foundDepth = (getElevAtCoords(lightInfo[i].coords[0], lightInfo[i].coords[1], false) * elevHeightUnit) + 0.4f;

				newLight.transform.Translate(Vector3.right * foundWidth);
				newLight.transform.Translate(Vector3.back * foundHeight);
				newLight.transform.Translate(Vector3.up * foundDepth);
			}
		}
    }


	//replaces randomizeMap() when fully developed; used LoadLevel to get information for each unit; don't modify existing unit information; just use it!
	public List<LoadedCharacter> getUnitsFromRoster(int rosterNum, List<LoadedCharacter> loadedCharacters)
    {
		Logger.Log("running getUnitsFromRoster() in BattlefieldScript; rosterNum = " + rosterNum);
		List<LoadedCharacter> fromRoster = new List<LoadedCharacter>();
		List<int> uniqueIDs = Util.getRoster(rosterNum);
		if (uniqueIDs.Count > 0)
        {
			for (int i = 0; i < uniqueIDs.Count; i++)
			{
				LoadedCharacter fetchedData = getUnitDataFromUniqueID(uniqueIDs[i]);
				// A unit reported as "Not Found" on the battlefield falls back to the passed
				// loadedCharacters list. An ID found in neither place is silently dropped, so the
				// result can be shorter than the roster.
				if (fetchedData.category != "Not Found")
				{
					fromRoster.Add(fetchedData);
				}
                else
                {
					for (int j=0; j<loadedCharacters.Count; j++) //if the unit wasn't found on the battlefield, we'll look it up in passed loadedCharacters
                    {
						if (loadedCharacters[j].uniqueID == uniqueIDs[i])
                        {
							fromRoster.Add(loadedCharacters[j]);
                        }
                    }
                }
			}
		}
		return fromRoster;
    }

	/// <summary>
	/// Returns -1 when every eligible unit has acted, or otherwise the uniqueID of the first unit
	/// that has not acted. A unit counts as not acted only if it has not ended its turn, used no
	/// skill or item, taken zero steps, and is neither Stunned nor Frozen.
	/// </summary>
	public int unitsLeftToAct() //this function is a bit magical-number-ish, but it's still basically a boolean function (result = -1 indicates that all units from the player's army have acted already, result = was uniqueID forces a function that calls unitsLeftToAct() to call selectNewUnit() instead)
    {
		int unitsLeft = -1;
		List<LoadedCharacter> playerArmy = getPlayerArmy(currArmyNum, true, true); //charactersOnly=true, includeEnthralled=true
		for (int i=0; i<playerArmy.Count; i++)
        {
			if (playerArmy[i].turnEnded == false && playerArmy[i].skillsUsed.Count == 0 && playerArmy[i].usedItem == false && playerArmy[i].stats["Steps Taken"] == 0 && playerArmy[i].hasStatus("Stunned") == false && playerArmy[i].hasStatus("Frozen") == false) //units that are frozen or stunned cannot start their turn!
            {
				Logger.Log("   wait--" + playerArmy[i].getName() + " hasn't acted yet!");
				unitsLeft = playerArmy[i].uniqueID;
				break;
            }
        }
		return unitsLeft;
    }

	/// <summary>
	/// A unit belongs to armyNum either by its own army or, when enthralled units are included, by
	/// its effective army. The else-if means a unit is never added twice. Results follow space
	/// order, so callers cycling through the army get a stable order.
	/// </summary>
	public List<LoadedCharacter> getPlayerArmy(int armyNum, bool charactersOnly = true, bool includeEnthralledEnemies = false)
    {
		List<LoadedCharacter> foundUnits = new List<LoadedCharacter>();
		for (int i=0; i<units.Count; i++)
        {
			for (int j=0; j<units[i].Count; j++)
            {
				if (units[i][j].unitArmy == armyNum)
                {
					if (units[i][j].category == "character" || charactersOnly == false)
					{
						foundUnits.Add(units[i][j]);
					}
                }
				else if (includeEnthralledEnemies == true && units[i][j].getEffectiveArmy() == armyNum)
                {
					if (units[i][j].category == "character" || charactersOnly == false)
					{
						foundUnits.Add(units[i][j]);
					}
				}
			}
        }
		return foundUnits;
    }

	/// <summary>
	/// This count follows exactly the same rules as getPlayerArmy, so both must change together.
	/// </summary>
	public int getPlayerArmySize(int armyNum, bool charactersOnly, bool includeEnthralledEnemies)
    {
		int getSize = 0;
		for (int i = 0; i < units.Count; i++)
		{
			for (int j = 0; j < units[i].Count; j++)
			{
				if (units[i][j].unitArmy == armyNum)
				{
					if (units[i][j].category == "character" || charactersOnly == false)
					{
						getSize++;
					}
				}
				else if (includeEnthralledEnemies == true && units[i][j].getEffectiveArmy() == armyNum)
				{
					if (units[i][j].category == "character" || charactersOnly == false)
					{
						getSize++;
					}
				}
			}
		}
		return getSize;
    }

	/// <summary>
	/// The loop walks backwards so RemoveAt does not shift entries that are still to be checked.
	/// Only entries for forArmy with a Spawn Turn after absoluteTurn are removed. Entries with no
	/// Spawn Turn are kept.
	/// </summary>
	public void removeReinforcements(int forArmy, int absoluteTurn)
    {
		for (int i = LoadLevel.unitTypes.Count - 1; i > -1; i--)
		{
			string spawnTurn;
			LoadLevel.unitTypes[i].TryGetValue("Spawn Turn", out spawnTurn);
			string forArmyLine;
			LoadLevel.unitTypes[i].TryGetValue("Army", out forArmyLine);
			// Every unit type needs an Army value; a missing one makes Int32.Parse throw.
			int unitArmy = Int32.Parse(forArmyLine);
			if (unitArmy == forArmy)
			{
				if (spawnTurn != null)
				{
					int spawnTurnInt = Int32.Parse(spawnTurn);
					if (spawnTurnInt > absoluteTurn)
					{
						LoadLevel.unitTypes.RemoveAt(i);
					}
				}
			}
			//else, these are enemy units whose reinforcements should yeah not be touched
        }
	}

	/// <summary>
	/// This uses the same filter as removeReinforcements: it counts entries for forArmy whose Spawn
	/// Turn is later than absoluteTurn.
	/// </summary>
	public int unitsLeftToSpawn(int forArmy, int absoluteTurn)
    {
		int leftToSpawn = 0;
		for (int i = 0; i < LoadLevel.unitTypes.Count; i++)
		{
			string spawnTurn;
			LoadLevel.unitTypes[i].TryGetValue("Spawn Turn", out spawnTurn);
			string forArmyLine;
			LoadLevel.unitTypes[i].TryGetValue("Army", out forArmyLine);
			int unitArmy = Int32.Parse(forArmyLine);
			if (unitArmy == forArmy)
			{
				if (spawnTurn != null)
				{
					int spawnTurnInt = Int32.Parse(spawnTurn);
					if (spawnTurnInt > absoluteTurn)
					{
						leftToSpawn++;
					}
				}
			}
		}
		return leftToSpawn;
    }

	public List<LoadedCharacter> getRemovedUnitsFromArmy(int armyNum)
    {
		List<LoadedCharacter> foundUnits = new List<LoadedCharacter>();
		for (int i=0; i<removedUnits.Count; i++)
        {
			if (removedUnits[i].unitArmy == armyNum && removedUnits[i].category == "character")
            {
				foundUnits.Add(removedUnits[i]);
            }
        }
		return foundUnits;
    }

	public List<LoadedCharacter> getAllItemSacks()
    {
		List<LoadedCharacter> itemSackUnits = new List<LoadedCharacter>();
		for (int i=0; i<units.Count; i++)
        {
			int itemSackPos = itemSackOnSpace(i);
			if (itemSackPos > -1)
            {
				itemSackUnits.Add(units[i][itemSackPos]);
            }
        }
		return itemSackUnits;
    }

	public List<LoadedCharacter> getAllUnits()
    {
		List<LoadedCharacter> foundUnits = new List<LoadedCharacter>();
		for (int i = 0; i < units.Count; i++)
		{
			for (int j = 0; j < units[i].Count; j++)
			{
				foundUnits.Add(units[i][j]);
			}
		}
		return foundUnits;
	}

	/// <summary>
	/// A null uniqueIDs list returns every unit. An empty list returns none.
	/// </summary>
	public List<LoadedCharacter> getUnits(List<int> uniqueIDs)
    {
		List<LoadedCharacter> foundUnits = new List<LoadedCharacter>();
		for (int i = 0; i < units.Count; i++)
		{
			for (int j = 0; j < units[i].Count; j++)
			{
				LoadedCharacter currChar = units[i][j];
				if (uniqueIDs != null)
                {
					for (int k = 0; k < uniqueIDs.Count; k++)
					{
						if (currChar.uniqueID == uniqueIDs[k])
						{
							foundUnits.Add(currChar);
						}
					}
				}
				else
                {
					foundUnits.Add(currChar);
				}
			}
		}
		return foundUnits;
	}

	public bool panToArmy(int armyNum, float atSpeed=1f)
    {
		Logger.Log("running panToArmy(); armyNum = " + armyNum + "; atSpeed = " + atSpeed);
		List<LoadedCharacter> mustFindUnits = getPlayerArmy(armyNum, true, true); //charactersOnly=true, includeEnthralled=true
		return panToGroup(mustFindUnits, atSpeed);
    }

	void panToUnit(LoadedCharacter unitData, float atSpeed=1f)
    {
		panCamToCoords(unitData.coords, getElevAtCoords(unitData.coords[0], unitData.coords[1], false), atSpeed);
	}

	public void panToUnits(List<int> uniqueIDs, float atSpeed=1f)
    {
		List<LoadedCharacter> mustFindUnits = getUnits(uniqueIDs);
		panToGroup(mustFindUnits, atSpeed);
	}

	//returns bool signifying whether retargeting the camera means we're actually going somewhere different than we were before (in case we return a single target; that means we want to look down at that and only that for barks to appear (otherwise the reticle will show up centered on whatever target we're looking at as a result of reticleCanvas path updates and pullFromPool() calls)
	public bool panToGroup(List<LoadedCharacter> unitsData, float atSpeed=1f)
    {
		bool higherPriorityTarget = false;
		if (unitsData.Count > 0)
        {
			if (unitsData.Count > 1)
			{
				Logger.Log("   found group of units of size " + unitsData.Count + "; panning to center of the largest concentrated group");
				List<List<int>> concentrated = new List<List<int>>();
				List<List<int>> xyCoords = new List<List<int>>();
				foreach (LoadedCharacter unit in unitsData)
				{
					xyCoords.Add(new List<int> { unit.coords[0], unit.coords[1] });
				}
				// Only units within distance 6 of the average of the whole group are kept, and the
				// camera centres on their average. This way one distant straggler does not pull
				// the view into empty ground. If none are that close, the first unit in the list
				// is used instead.
				List<int> averageOfAll = Util.averageCoords(xyCoords);
				for (int i = 0; i < xyCoords.Count; i++)
				{
					if (Util.getDistBetweenCoords(averageOfAll[0], averageOfAll[1], xyCoords[i][0], xyCoords[i][1]) <= 6)
					{
						concentrated.Add(new List<int> { xyCoords[i][0], xyCoords[i][1] });
					}
				}
				if (concentrated.Count > 0)
				{
					List<int> average = Util.averageCoords(concentrated);
					Logger.Log("      panning to group average " + average[0] + "," + average[1]);
					List<int> lastPannedTo = controllerScript.lastCoordsPannedTo();
					if (average[0] != lastPannedTo[0] || average[1] != lastPannedTo[1])
                    {
						higherPriorityTarget = true;
                    }
					panCamToCoords(new List<int> {average[0], average[1] }, getElevAtCoords(average[0], average[1], false), atSpeed);
				}
				else
				{
					//pan to the first unit if the group isn't concentrated
					List<int> lastPannedTo = controllerScript.lastCoordsPannedTo();
					Logger.Log("      panning to first unit spawn point " + xyCoords[0][0] + "," + xyCoords[0][1]);
					if (xyCoords[0][0] != lastPannedTo[0] || xyCoords[0][1] != lastPannedTo[1])
					{
						higherPriorityTarget = true;
					}
					panCamToCoords(new List<int> { xyCoords[0][0], xyCoords[0][1] }, getElevAtCoords(xyCoords[0][0], xyCoords[0][1], false), atSpeed);
				}
			}
			else
			{
				Logger.Log("      only one unit in group; panning to unit!");
				List<int> lastPannedTo = controllerScript.lastCoordsPannedTo();
				if (unitsData[0].coords[0] != lastPannedTo[0] || unitsData[0].coords[1] != lastPannedTo[1])
				{
					higherPriorityTarget = true;
				}
				panToUnit(unitsData[0], atSpeed);
			}
		}
        else
        {
			Logger.Log("      no units in group; skipping pan!");
        }
		Logger.Log("         panToGroup() is panning somewhere different from before? " + higherPriorityTarget);
		return higherPriorityTarget;
	}

	public LoadedCharacter findNextCharInArmy(LoadedCharacter lastUnitData, bool reverseDir = false)
    {
		LoadedCharacter foundUnitData = null;

		List<LoadedCharacter> playerArmy = getPlayerArmy(lastUnitData.unitArmy, true, true);
		if (playerArmy != null && playerArmy.Count > 0)
        {
			// If lastUnitData is not in the army, the search starts from index 0. The loop wraps
			// at either end and skips the starting unit. It returns null when the army has only
			// that unit.
			int startLooking = 0;
			for (int i = 0; i < playerArmy.Count; i++)
			{
				if (playerArmy[i].uniqueID == lastUnitData.uniqueID)
				{
					startLooking = i;
					break;
				}
			}
			int directionModifier = 1;
			if (reverseDir == true)
			{
				directionModifier = -1;
			}
			int indexInPlayerArmy = startLooking + directionModifier;
			for (int i = 0; i < playerArmy.Count; i++) //keep going, firstly from the index of the last selected unit and wrapping around at either end of the list, until we get back to the starting unit
			{
				if (indexInPlayerArmy >= playerArmy.Count)
				{
					indexInPlayerArmy = 0;
				}
				else if (indexInPlayerArmy < 0)
				{
					indexInPlayerArmy = playerArmy.Count - 1;
				}
				if (playerArmy[indexInPlayerArmy].uniqueID != lastUnitData.uniqueID)
				{
					foundUnitData = playerArmy[indexInPlayerArmy]; //i.e. if we've found a unit that's not the starting unit, choose it and break out of loop (if for some reason we don't find any unit that's not the same as the starting unit, it's fine to just not select anything)
					break;
				}
				indexInPlayerArmy += directionModifier;
			}
		}
		return foundUnitData;
    }

	public void selectNextCharInArmy(int armyNum)
    {
		List<LoadedCharacter> playerArmy = getPlayerArmy(armyNum, true, true);
		if (playerArmy != null && playerArmy.Count > 0)
        {
			int startLooking = 0;
			if (selectedUnit > -1) //-1 indicates that no unit is currently selected for whatever reason (e.g. no units could be selected or are left to act; if one were left to act we wouldn't be calling tis function)
            {
				for (int i=0; i<playerArmy.Count; i++)
				{
					if (playerArmy[i].uniqueID == selectedUnit)
					{
						startLooking = i;
						break;
					}
				}
			}
			// The search starts just after the selected unit and wraps around. It stops at the
			// first unit that selectNewUnit accepts, so units that cannot be selected are skipped.
			// If none is accepted, the selection stays as it was.
			int indexInPlayerArmy = startLooking+1; //the player's army should be sorted already
			for (int i=0; i<playerArmy.Count; i++) //keep going, from the index of the last selected unit+1, until we get to the end (or go through the entire list)
            {
				if (indexInPlayerArmy >= playerArmy.Count) //if we've run out of characters in the list, go back to the beginning and keep going through the rest of the characters
				{
					indexInPlayerArmy = 0;
				}
				if (selectNewUnit(playerArmy[indexInPlayerArmy].uniqueID))
                {
					panToUnit(playerArmy[indexInPlayerArmy]);
					// The selector only follows the newly selected unit when a gamepad is in use;
					// with a mouse it stays under the pointer.
					if (Util.usingGamepad)
					{
						positionSelector(getVectorPosFromUniqueID(playerArmy[indexInPlayerArmy].uniqueID));
					}
					break;
                }
				indexInPlayerArmy++;
			}
		}
    }

	public void addSelector()
    {
		if (selector == null)
		{
			selector = Instantiate(Resources.Load("UI Objects/Space Selector"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			selector.transform.SetParent(gameObject.transform);
			selector.transform.rotation = gameObject.transform.rotation;
			// The selector is rotated 90 degrees about X to lie flat on the board. It is only
			// created once and is reactivated afterwards.
			selector.transform.Rotate(90, 0, 0);
		}
		else
        {
			selector.SetActive(true);
        }
	}

	public void hideSelector()
    {
		if (selector != null)
        {
			selector.SetActive(false);
        }
    }

	//top-level function that moves the space selector object to the given space
	public void positionSelector(int spacePos)
    {
		// Repositioning is skipped when the space is unchanged, so repeated hover calls cost
		// nothing.
		if (spacePos != lastSelectorPos)
		{
			selectorCoords = getCoordsFromVectorPos(spacePos);

			int elevSetting = getElevOnSpace(spacePos, false);
			if (attackTileObjects.Count > 0) //if targeting, take the raised shape of nearby tiles into account
			{
				// While attack tiles are shown, a raised targeting tile's elevation takes
				// priority, so the selector sits on top of it rather than on the ground under it.
				int elevatedElev = attackTileElevAt(selectorCoords[0], selectorCoords[1]); //returns -1 if no elevated targeting tile is found
				if (elevatedElev > -1)
				{
					elevSetting = elevatedElev;
				}
			}

			// Rows map to negative Z and columns to positive X. The small 0.001 lift keeps the
			// selector from z-fighting with the tile surface.
			float foundWidth = (selectorCoords[1] * spaceSize) + spaceOffset;
			float negHeight = -1 * ((selectorCoords[0] * spaceSize) + spaceOffset); //neg

			float ypos = (elevSetting * elevHeightUnit) + 0.001f;
			if (spacePos > -1 && spacePos < terrain.Count)
            {
				if (terrain[spacePos].phase == "liquid" || terrain[spacePos].phase == "void")
                {
					if (isBridgeOnSpace(spacePos) == false)
                    {
						// Unbridged liquid and void spaces lift the selector half an elevation
						// unit. Bridges are excluded because the selector should sit on the
						// bridge.
						ypos += 0.5f * elevHeightUnit; //so the selector doesn't appear inside the water or void space
					}
                }
			}

			Vector3 selectorPosition = new Vector3(foundWidth, ypos, negHeight);
			if (selector != null && selector.transform != null)
			{
				selector.transform.position = selectorPosition;
			}
			lastSelectorPos = spacePos;
		}
	}

	public void createCharTooltip(string rawText, string moveType, string category, List<Item> inv, List<Item> aboveInv, Transform atLocation, int spacePos, bool isItemSack)
    {
		if (isComputerBrainActive() == false && checkCameraLock() == false && controllerScript.isDialogueActive() == false)
        {
			bool skipBecauseFogOfWar = false;
			// Tooltips for spaces under fog of war are suppressed only when fog of war is on.
			// spacePos must be a valid terrain index in that case.
			if (fogOfWarOn)
			{
				skipBecauseFogOfWar = terrain[spacePos].fogCovered;
			}
			if (skipBecauseFogOfWar == false)
			{
				controllerScript.createCharTooltip(rawText, moveType, category, inv, aboveInv, atLocation, isItemSack);
			}
		}
	}

	public bool isCharacterHumanControlled(int armyNum)
	{
		return controllerScript.getArmyInfo(armyNum).isHuman;
	}

	public TooltipSkillInfo getSkillTooltipInfo(string skillName, int uniqueID)
    {
		TooltipSkillInfo toReturn = new TooltipSkillInfo();
		LoadedCharacter unitData = getUnitDataFromUniqueID(uniqueID);
		toReturn = controllerScript.getSkillTooltipInfo(skillName, unitData);

		// Dummy attack tiles are placed only when no character or level-up screen is open and no
		// computer army is acting.
		if (controllerScript.isCharScreenOpen() == false && controllerScript.isInLevelUpScreen() == false && isComputerBrainActive() == false) //don't show attack tiles when hovering over char screen, since we might not be able to see them [or] when the char screen isn't open and it's an enemy that's having something hovered over for some reason?
        {
			placeDummyAttackTiles(unitData, toReturn.skillData);
		}
		return toReturn;
	}

	public void clearTooltips()
    {
		controllerScript.clearTooltips();
    }

	public void createCharScreen(LoadedCharacter unitData)
	{
		bool dontShow = false;
		// A bridge's character screen is not opened while move or attack tiles are shown; the
		// action is cancelled instead.
		if (unitData.category == "bridge")
        {
			if (moveTileObjects.Count > 0 || attackTileObjects.Count > 0)
            {
				dontShow = true;
            }
        }
		if (dontShow)
        {
			cancelButton();
        }
        else
        {
			controllerScript.createCharScreen(unitData);
		}
	}

	public bool isCharScreenOpen()
    {
		return controllerScript.isCharScreenOpen();
    }

	public LoadedCharacter showingInCharScreen()
    {
		return controllerScript.showingInCharScreen();
    }

	//this function exists primarily to provide an API for other non-MonoBehavior scripts to call; it calls createPopups() to do the actual work once it figures out a transform position; associatedWithUnit is automatically set to -1
	public void createPopupsAt(List<List<string>> popups, int atY, int atX, int delayIncrement)
    {
		LoadedCharacter unit = getTopTargetDataAtCoords(atY, atX);
		if (unit != null)
        {
			createPopups(popups, getUnitTransform(unit.uniqueID), unit.uniqueID, delayIncrement); //passing this along means that if a pre-existing popup spawner exists, we can queue in that one instead
		}
		else
        {
			createPopups(popups, getTransformFromCoords(atY, atX), -1, delayIncrement);
        }
	}
    //if associatedWithUnit is -1, the popups will be treated as exactly how the previous code worked and accept any new popup spawners even when the unit hasn't changed
    //delayIncrement tells the popupSpawner how far to space out the delay of all of its popups (used when calls to createPopups() occur frequently (like when a barrage of attacks is occuring); if passed in a list of popups, the first is shown with a delay = delayIncrement, the second with a delay = the last one +delayIncrement*2, the third with delayIncrement*2 + 2*delayIncrement, etc.
	public void createPopups(List<List<string>> popups, Transform atLocation, int associatedWithUnit, int delayIncrement = 30)
    {
		Logger.Log(">> running createPopups() in BattlefieldScript; " + popups.Count + " popups associated with unit " + associatedWithUnit + " at " + atLocation.position.x + " , " + atLocation.position.y + " , " + atLocation.position.z + "; delayIncrement = " + delayIncrement);
		PopupSpawnerScript popupSpawner = null;

		bool foundExisting = false;
		int popupCounter = 0;
		int popupSpot = getVectorPosFromUniqueID(associatedWithUnit);
		// This counter check only runs for units that are on the board, and it matches by the
		// unit's space rather than by raw coordinates. Spawners for other units on the same space
		// push the new popups' delay back so they do not overlap.
		if (popupSpot > -1) //do not use coordinate-based checking for popups; it will cause problems for things that are equipped/otherwise controlled by enemy units (e.g. enemy Mythicals and Tomes)
		{
			//determine the target popup counter so that new popups don't appear directly over pre-existing ones
			for (int i = popupSpawners.Count - 1; i > -1; i--)
			{
				if (popupSpawners[i] != null)
				{
					if (popupSpawners[i].GetComponent<PopupSpawnerScript>().spacePos == popupSpot && popupSpawners[i].GetComponent<PopupSpawnerScript>().associatedWithUnit != associatedWithUnit)
					{
						popupCounter = popupSpawners[i].GetComponent<PopupSpawnerScript>().getNextDelay();
					}
				}
				else
				{
					// Destroyed spawners are pruned here. The next loop skips any null entries
					// that remain when popupSpot was not found.
					popupSpawners.RemoveAt(i);
				}
			}
		}

		// Reusing an existing spawner for the same unit queues the new popups behind the old ones
		// instead of stacking a second spawner at the same place.
		if (associatedWithUnit > -1)
		{
			for (int i = popupSpawners.Count - 1; i > -1; i--)
			{
				if (popupSpawners[i] != null && popupSpawners[i].GetComponent<PopupSpawnerScript>().associatedWithUnit == associatedWithUnit)
				{
					Logger.Log("      found existing popupSpawner for unit " + associatedWithUnit + "! queueing in that one");
					foundExisting = true;
					popupSpawner = popupSpawners[i].GetComponent<PopupSpawnerScript>();
					break;
				}
			}
		}

		if (foundExisting == false) //if no pre-existing popup spawner was found, just create a new one
		{
			GameObject newPopupSpawner = Instantiate(Resources.Load("UI Objects/PopupSpawner"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			newPopupSpawner.transform.SetParent(gameObject.transform);
			// The spawner is moved by the target's world position from the battlefield origin, so
			// it lands on the target only while the battlefield sits at the origin.
			newPopupSpawner.transform.position = gameObject.transform.position; //assumes BattlefieldTemplate is positioned at (0,0,0) exactly; if this isn't the case somehow, the BattlefieldScript that handles instantiation might need to pass in a parameter to this function telling it where it should go?
			newPopupSpawner.transform.Translate(Vector3.right * atLocation.position.x); //should just be the entity height, or even 0, + 0.4f; any differences from the calculated positionY of the transform and the actual top of the enemy should be handled there (and we don't need to add 0.4f, since we're operating out of the entity space, which is already slightly above the actual point on the spot object)
			newPopupSpawner.transform.Translate(Vector3.up * atLocation.position.y);
			newPopupSpawner.transform.Translate(Vector3.forward * atLocation.position.z);
			popupSpawners.Add(newPopupSpawner);
			Logger.Log("      no pre-existing popupSpawner for the current unit! creating a new one at position " + newPopupSpawner.transform.position.x + " , " + newPopupSpawner.transform.position.y + " , " + newPopupSpawner.transform.position.z);
			popupSpawner = newPopupSpawner.GetComponent<PopupSpawnerScript>();
			popupSpawner.setCamera(controllerScript.getReticleCamera());
		}

		popupSpawner.associatedWithUnit = associatedWithUnit;
		// spacePos is refreshed on every call, so a moving unit's spawner keeps tracking the space
		// the unit is currently on.
		popupSpawner.spacePos = popupSpot; //always update spacePos of popupSpawner even if associatedWithUnit doesn't change; this is how we are able to update popups for a given unit in a single animation as the unit moves around (since spacePos for new positions is passed in on each call to createPopups(), the popupSpawners will update their associated position in the spot array in realtime (as long as the call to teleportUnit() calls createPopups() per tile walked across)
		
		for (int i=0; i<popups.Count; i++)
        {
			// Each popup needs at least two strings; a third sets the colour, which defaults to
			// "yellow". Entries with fewer than two strings are ignored.
			if (popups[i].Count > 2)
			{
				popupSpawner.queue(popups[i][0], popups[i][1], popups[i][2], delayIncrement, popupCounter);
			}
            else if (popups[i].Count > 1)
			{
				popupSpawner.queue(popups[i][0], popups[i][1], "yellow", delayIncrement, popupCounter);
			}
		}

		popupSpawner.startCounter();
	}

	//publicly visible function that any code can call to create popups for a specific unit; this is used by UnitScript for its own death popup and when it has to call createPopups as part of its walk sequence
	public void createPopupsFor(List<List<string>> popups, int uniqueID, int delayIncrement = 30)
    {
		Logger.Log("running createPopupsFor() in BattlefieldScript; " + popups.Count + " popups for unit " + uniqueID + "; delayIncrement = " + delayIncrement);
		createPopups(popups, getUnitTransform(uniqueID), uniqueID, delayIncrement);
    }

	int getMultiBarForUnit(int uniqueID)
    {
		int spot = -1;
		// The list is scanned backwards so destroyed bars can be removed without skipping entries.
		// Returns the last index belonging to the unit, or -1 if none does.
		for (int i = animBars.Count - 1; i >= 0; i--)
		{
			if (animBars[i] != null)
			{
				if (animBars[i].GetComponent<MultiBarHolderScript>().associatedWithUnit != uniqueID)
				{
					continue;
				}
				spot = i;
				break;
			}
			else
			{
				animBars.RemoveAt(i);
			}
		}
		return spot;
    }
}
