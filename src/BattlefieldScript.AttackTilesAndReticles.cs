/*
 * Draws and queries the battlefield overlays used while choosing a skill target: attack tiles,
 * their inert dummy copies, reticles, and lookups over the other tile lists.
 * AttackMap.findAttackableSpots returns a grid whose outer index is the row (Y) and inner index
 * the column (X); any cell with spaceVal above -1 gets an attack tile. Each tile keeps the
 * attack's precomputed cost, damage and accuracy, and reticles are later placed over the cells of
 * a rotated reticle pattern to show per-target damage. Each placed GameObject is parented to the
 * battlefield and recorded in a list such as attackTileObjects or reticleObjects, so the matching
 * clear method can destroy it and the *TileAt lookups can find it. Gamepad play also fills
 * selectorConstrainedTo and moves the selector to a likely target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class BattlefieldScript : MonoBehaviour
{
	private void placePlacerTile(int atCoordY, int atCoordX, string unitToPlace, int forPlayer, string context)
	{     
		// Every overlay placed by this file is positioned the same way: copy the battlefield's
		// rotation, then translate in local space so the offsets follow the board's orientation.
		Logger.Log("   running placePlacerTile( " + atCoordY + " , " + atCoordX + " ) in BattlefieldScript");
		GameObject placerTileObj = Instantiate(Resources.Load("TilePlacer"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		placerTileObj.transform.SetParent(this.transform);
		placerTileObj.transform.rotation = this.transform.rotation;
		                              
		// Grid coordinates become world units; if spaceSize were 1 and spaceOffset 0.5, column 3
		// would sit 3.5 units to the right, putting the tile in the middle of its space.
		float curCoordXUnits = atCoordX * spaceSize + spaceOffset;
		float curCoordYUnits = atCoordY * spaceSize + spaceOffset;
		// A placer tile ignores terrain height and floats a fixed 0.002 units above the
		// battlefield's base plane.
		float yLevel = 0.002f;

		placerTileObj.transform.Translate(Vector3.right * curCoordXUnits);
		placerTileObj.transform.Translate(Vector3.up * yLevel);
		// Rows grow toward Vector3.back, so higher Y coordinates move the tile away from the
		// battlefield's forward direction.
		placerTileObj.transform.Translate(Vector3.back * curCoordYUnits);
		placerTileObj.transform.Rotate(90, 0, 0, Space.Self);
		// The tile is also kept in placerTileObjects, which placerTileAt searches by the
		// coordinates handed over here.
		placerTileObj.GetComponent<TilePlacerScript>().passData(battlefieldInstance, atCoordY, atCoordX, unitToPlace, 1, forPlayer, context);
		placerTileObjects.Add(placerTileObj);
	}

	private int placerTileAt(int atY, int atX)
	{     
		// Searches from the end of the list, so when two placer tiles share a space, the one added
		// last wins; -1 means no tile there.
		int placerI = -1;
		for(int i = placerTileObjects.Count - 1; i >= 0; i--)
		{
			TilePlacerScript placeScript = placerTileObjects[i].GetComponent<TilePlacerScript>();
			if(placeScript.coordY == atY && placeScript.coordX == atX)
			{
				placerI = i;
				break;
			}
		}
		return placerI;
	}       

	public void placeDummyAttackTiles(LoadedCharacter unitData, Attack skillData)
	{
		// Dummy tiles are only drawn when checkCameraLock leaves the camera unlocked; otherwise
		// the call changes nothing.
		checkCameraLock();
		if(!cameraLocked)
		{
			showMoveTiles(false);
			clearAttackTiles();
			clearDummyAttackTiles();
			int minRange = skillData.minRange, maxRange = skillData.maxRange;
			// The range read from skillData is replaced by Util.getSkillRangeFromData, which takes
			// the unit into account as well as the skill.
			intRng rangeData = Util.getSkillRangeFromData(skillData, unitData);
			minRange = rangeData.min;
			maxRange = rangeData.max;
			int forceElevation = -1;
			// A Create skill whose template category is "bridge" draws its tiles at the caster's
			// own elevation (coords[2]) instead of each space's terrain height; -1 means use the
			// terrain.
			if(skillData.element == "Create" && Util.getUnitTemplateProperty(skillData.extraData, "category") == "bridge")
			{
				forceElevation = unitData.coords[2];
			}
			List<SpaceAtkRow> attackableSpots = AttackMap.findAttackableSpots(controllerScript, bFieldWidth, bFieldHeight, minRange, maxRange, unitData.coords[0], unitData.coords[1], unitData.moveType, skillData, unitData.unitArmy, units, terrain);
			for(int i = 0; i < attackableSpots.Count; i++)
			{
				for(int i2 = 0; i2 < attackableSpots[i].col.Count; i2++)
				{
					// Row index i is passed as Y and column index i2 as X, matching
					// placeDummyAttackTile's (atCoordY, atCoordX) order.
					if(attackableSpots[i].col[i2].spaceVal > -1)
					{
						placeDummyAttackTile(i, i2, forceElevation);
					}
				}
			}
		}
	}

	public void launchAIAttack(int uniqueID, string skillName, List<int> targetingCoords)
	{
		Logger.Log("running launchAIAttack() in BattlefieldScript; unit " + uniqueID + " using " + skillName + " at " + targetingCoords[0] + "," + targetingCoords[1]);
		// Repeats the player-side targeting calculations for an AI unit and then fires the attack
		// directly through attackTileClicked, without drawing any attack tiles.
		LoadedCharacter unitData = getUnitDataFromUniqueID(uniqueID);     
		Attack skillData = Util.getSkillData(skillName);
		int cost = Util.getSkillCost(skillData.skillName, unitData), lowDist = skillData.minRange;               
		// Skills marked "Unlimited" are added to skillsUsed as soon as the AI launches them.
		if(skillData.afterAttack == "Unlimited")
		{
			unitData.skillsUsed.Add(skillName);
		}

		// distPastMin is the Manhattan-style distance reported by Util.getDistBetweenCoords minus
		// the skill's base minRange; with the unit at (2,2), the target at (2,5) and minRange 1,
		// it is 3 - 1 = 2.
		int distPastMin = Util.getDistBetweenCoords(unitData.coords[0], unitData.coords[1], targetingCoords[0], targetingCoords[1]) - lowDist;
		intRng rangeData = Util.getSkillRangeFromData(skillData, unitData);
		lowDist = rangeData.min;
		int i = getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]);
		int baseDmg = Util.getBaseDmg(skillData.skillName, unitData, terrain[i].getStatModifiersForUnit(unitData.uniqueID));
		string atkOriginDirection = Util.getFacingDirectionFromCoords(unitData.coords[0], unitData.coords[1], targetingCoords[0], targetingCoords[1]);                         
		// The reticle pattern is rotated to face from attacker to target, so an asymmetric pattern
		// lands the same way it would for a player aiming in that direction.
		List<List<string>> reticlePattern2D = Util.rotatePattern(Util.unpackReticlePattern(skillData.reticlePattern), atkOriginDirection);

		//Check for various tags:
		if(skillData.stopsCounters == false)
		{
			// The StopsCounters flag is written onto the skillData object itself when the unit has
			// the tag for this skill or for the skill it depends upon.
			if(unitData.hasTag("StopsCounters", skillData.skillName))
			{
				skillData.stopsCounters = true;
			}
			else if(unitData.hasTag("StopsCounters", skillData.dependsUpon))
			{
				skillData.stopsCounters = true;
			}
		}
		int attackerElev = getElevAtCoords(unitData.coords[0], unitData.coords[1]);
        int ignoreStatFXRes = 0;
        // IgnoreStatFXRes amounts are summed across all matching tags; tags on the skill itself
        // take priority, and the dependsUpon tags are only read when the skill has none.
        if(unitData.hasTag("IgnoreStatFXRes", skillData.skillName))
        {
            List<UnitTag> subjStatFXIgnoreTags = unitData.getTags("IgnoreStatFXRes", skillData.skillName);
            for(int i3 = 0; i3 < subjStatFXIgnoreTags.Count; i3++)
            {
                ignoreStatFXRes += subjStatFXIgnoreTags[i3].intProperty;
            }
        }
        else if(unitData.hasTag("IgnoreStatFXRes", skillData.dependsUpon))
        {
            List<UnitTag> subjStatFXIgnoreTags = unitData.getTags("IgnoreStatFXRes", skillData.dependsUpon);
            for(int i3 = 0; i3 < subjStatFXIgnoreTags.Count; i3++)
            {
                ignoreStatFXRes += subjStatFXIgnoreTags[i3].intProperty;
            }
        }

		List<List<int>> triPos = new List<List<int>>();
		triPos.Add(unitData.coords);
		triPos.Add(targetingCoords);
		// The camera pans to the average of attacker and target coordinates, using the attacker's
		// elevation, so both stay in view.
		List<int> camPanPos = Util.averageCoords(triPos);
		panCamToCoords(camPanPos, attackerElev, 3);                             

		// The two trailing true arguments and the one after reticlePattern2D set attackTileClicked
		// flags for this AI path; their meaning lies in attackTileClicked.
		attackTileClicked(targetingCoords[0], targetingCoords[1], unitData, cost, atkOriginDirection, baseDmg, distPastMin, attackerElev, reticlePattern2D, true, ignoreStatFXRes, skillData, true, true);
	}

	public void placeAttackTiles(LoadedCharacter unitData, Attack skillData)
	{
		// All four tile sets are cleared first, so a previously drawn move or attack overlay never
		// mixes with the new one.
		clearDummyMoveTiles();
		clearDummyAttackTiles();
		clearAttackTiles();
		clearMoveTiles();
		
		controllerScript.hideActionsMenu();
		controllerScript.releaseShift();
		resetTimeOutTimer();
		
		Logger.Log("   running placeAttackTiles() in BattlefieldScript for character " + unitData.uniqueID + ", skill " + skillData.skillName);
		controllerScript.showTextOverlay(skillData.skillName, 0);
		
		bool displayDmg = true;
		// Damage numbers are hidden only when the skill has no strength factor, no psy factor and
		// no tag that applies "Damage" to the target, as with a pure buff.
		if(skillData.strengthDmgFactor == 0 && skillData.psyDmgFactor == 0 && skillData.skillTags.getTagsAffectingTarget("Damage").Count == 0)
		{
			displayDmg = false;
		}

		int cost = Util.getSkillCost(skillData.skillName, unitData);
		int minRange = skillData.minRange, maxRange = skillData.maxRange;
		intRng rangeData = Util.getSkillRangeFromData(skillData, unitData);
		minRange = rangeData.min;
		maxRange = rangeData.max;
		List<SpaceAtkRow> attackableSpots = AttackMap.findAttackableSpots(controllerScript, bFieldWidth, bFieldHeight, minRange, maxRange, unitData.coords[0], unitData.coords[1], unitData.moveType, skillData, unitData.unitArmy, units, terrain);
		// Base damage and accuracy are computed once here, with the stat modifiers of the space
		// the attacker is standing on, and every tile shares those values.
		int unitPos = getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]);                              
		List<SpaceStatMod> unitMods = terrain[unitPos].getStatModifiersForUnit(unitData.uniqueID);                                  
		int baseDmg = Util.getBaseDmg(skillData.skillName, unitData, unitMods);
		// Bonus damage comes from the unit's BonusDmg tags, gathered by getBonusDmgForAttack from
		// an AttackInfo copy of the skill.
		List<BonusDmg> bonusDmg = getBonusDmgForAttack(unitData, Util.copySkillDataToAttackInfo(skillData));                      
		int baseAccuracy = Util.getSkillAccuracy(skillData.skillName, unitData, unitMods);
		// The pattern is passed to each tile unrotated; directional rotation is applied later, as
		// in launchAIAttack and getHittableSpaces.
		List<List<string>> reticlePattern2D = Util.unpackReticlePattern(skillData.reticlePattern);

		//Check for various tags:
		if(skillData.stopsCounters == false)
		{
			if(unitData.hasTag("StopsCounters", skillData.skillName))
			{
				skillData.stopsCounters = true;
			}
			else if(unitData.hasTag("StopsCounters", skillData.dependsUpon))
			{
				skillData.stopsCounters = true;
			}
		}
		
		int ignoreStatFXRes = 0;
		if(unitData.hasTag("IgnoreStatFXRes", skillData.skillName))
		{
			List<UnitTag> subjStatFXIgnoreTags = unitData.getTags("IgnoreStatFXRes", skillData.skillName);
			for(int i = 0; i < subjStatFXIgnoreTags.Count; i++)
			{
				ignoreStatFXRes += subjStatFXIgnoreTags[i].intProperty;
			}
			Logger.Log("      ignoreStatFXRes = " + ignoreStatFXRes);
		}
		else if(unitData.hasTag("IgnoreStatFXRes", skillData.dependsUpon))
		{
			List<UnitTag> subjStatFXIgnoreTags = unitData.getTags("IgnoreStatFXRes", skillData.dependsUpon);
			for(int i = 0; i < subjStatFXIgnoreTags.Count; i++)
			{
				ignoreStatFXRes += subjStatFXIgnoreTags[i].intProperty;
			}
			Logger.Log("      ignoreStatFXRes = " + ignoreStatFXRes);
		}

		int forceElevation = -1;
		if(skillData.element == "Create" && Util.getUnitTemplateProperty(skillData.extraData, "category") == "bridge")
		{
			forceElevation = unitData.coords[2];
		}
		List<List<int>> spotsPlacedAt = new List<List<int>>();
		// selectorConstrainedTo is reset on every call and filled only under gamepad input, so
		// mouse play leaves it empty and positionSelectorOnConstrainedTiles does nothing.
		selectorConstrainedTo = new List<List<int>>();
		for(int i = 0; i < attackableSpots.Count; i++)
		{
			for(int i2 = 0; i2 < attackableSpots[i].col.Count; i2++)
			{
				if(attackableSpots[i].col[i2].spaceVal > -1)
				{
					// The SpaceMoveData cell goes with each tile because placeAttackTile reads its
					// spaceVal as the distance past minimum range.
					placeAttackTile(i, i2, unitData, cost, baseDmg, bonusDmg, baseAccuracy, displayDmg, attackableSpots[i].col[i2], reticlePattern2D, ignoreStatFXRes, skillData, forceElevation);
					// spotsPlacedAt records {Y, X} for every tile in row-major order, which sets
					// the order autoTargetAttackTile tries them in.
					spotsPlacedAt.Add(new List<int>{i, i2});
					if(Util.usingGamepad)
					{
						selectorConstrainedTo.Add(new List<int>{i, i2});
					}
				}
			}
		}
		if(Util.usingGamepad)
		{
			autoTargetAttackTile(unitData, skillData, spotsPlacedAt);
		}
	}

	public List<BonusDmg> getBonusDmgForAttack(LoadedCharacter unitData, AttackInfo skillData)
	{
		// Tags matched by the skill's own name come first; their tagIDs are kept so the
		// dependsUpon pass adds only tags not already taken.
		List<BonusDmg> realBonusDmgs = new List<BonusDmg>();
		List<UnitTag> unitBonusDmgTags = new List<UnitTag>();
		List<int> bdTagIDsUsed = new List<int>();
		if(unitData.hasTag("BonusDmg", skillData.name))
		{
			Logger.Log("  detected bonus damage for skill " + skillData.name + "!");
			unitBonusDmgTags = unitData.getTags("BonusDmg", skillData.name);
			for(int i = 0; i < unitBonusDmgTags.Count; i++)
			{
				bdTagIDsUsed.Add(unitBonusDmgTags[i].tagID);
			}
		}
		// An empty dependsUpon string skips the second lookup. Example: skill tags with IDs 4 and
		// 7 plus dependsUpon tags 7 and 9 give tags 4, 7 and 9.
		if(skillData.dependsUpon.Length > 0 && unitData.hasTag("BonusDmg", skillData.dependsUpon))
		{
			Logger.Log("  detected bonus damage for dependsUpon skill " + skillData.name + "!");
			List<UnitTag> tempBDTags = unitData.getTags("BonusDmg", skillData.dependsUpon);
			for(int i = 0; i < tempBDTags.Count; i++)
			{
				if(!Util.isIntInList(bdTagIDsUsed, tempBDTags[i].tagID))
				{
					unitBonusDmgTags.Add(tempBDTags[i]);
				}
			}
		}
		// Each collected tag becomes one BonusDmg built from its string and int properties; with
		// no tags the method returns an empty list, which placeReticle iterates over safely.
		if(unitBonusDmgTags.Count > 0)
		{
			for(int i = 0; i < unitBonusDmgTags.Count; i++)
			{
				Logger.Log("   got data for bonus damage: " + unitBonusDmgTags[i].intProperty + ", " + unitBonusDmgTags[i].stringProperty);
				realBonusDmgs.Add(new BonusDmg(unitBonusDmgTags[i].stringProperty, unitBonusDmgTags[i].intProperty));
			}
			if(realBonusDmgs.Count == 0)
			{
				realBonusDmgs = null;
			}
		}
		return realBonusDmgs;
	}

	/// <summary>
	/// Picks the first placed tile, in row order, whose reticle covers a valid target; if none, a
	/// knockback or shield tile with any unit on it; otherwise the first placed tile, if placedAt
	/// holds any entry.
	/// </summary>
	private void autoTargetAttackTile(LoadedCharacter unitData, Attack skillData, List<List<int>> placedAt)
	{
		// The pattern is unpacked once and rotated per candidate tile, since the facing from
		// attacker to tile changes with each tile.
		List<List<string>> reticlePattern2D = Util.unpackReticlePattern(skillData.reticlePattern);
		bool foundEnemies = false;
		// deadChars collects vector positions that had no valid target in the first pass; the
		// second pass picks the first of them with any unit standing on it.
		List<int> deadChars = new List<int>();
		for(int i = 0; i < placedAt.Count; i++)
		{
			int selPos = getVectorPosFromCoords(placedAt[i][0], placedAt[i][1]);
			// Ordinary attacks look for enemies under the rotated reticle; with knockback, a tile
			// without enemies becomes a fallback candidate, since any unit on it could still be
			// pushed.
			if(skillData.element != "Move" && skillData.element != "Create" && skillData.element != "Shield")
			{
				string atkDirection = Util.getFacingDirectionFromCoords(unitData.coords[0], unitData.coords[1], placedAt[i][0], placedAt[i][1]);                         
				List<List<string>> reticlePattern = Util.rotatePattern(reticlePattern2D, atkDirection);
				if(enemyTargetsArePresent(unitData.unitArmy, skillData.element, placedAt[i][0], placedAt[i][1], reticlePattern))
				{
					positionSelector(selPos);
					selectorOverSpace(placedAt[i][0], placedAt[i][1]);
					foundEnemies = true;
					break;
				}
				else if(skillData.knockback != 0)
				{
					deadChars.Add(selPos);
				}
			}
			else if(skillData.element == "Shield")
			{
				string atkDirection = Util.getFacingDirectionFromCoords(unitData.coords[0], unitData.coords[1], placedAt[i][0], placedAt[i][1]);                         
				List<List<string>> reticlePattern = Util.rotatePattern(reticlePattern2D, atkDirection);
				if(allyTargetsArePresent(unitData.unitArmy, skillData.element, placedAt[i][0], placedAt[i][1], reticlePattern))
				{
					positionSelector(selPos);
					selectorOverSpace(placedAt[i][0], placedAt[i][1]);
					foundEnemies = true;
					break;
				}
				else
				{
					deadChars.Add(selPos);
				}
			}
			else
			{
				// Move and Create skills pick the first tile with no character on it, since they
				// need an open space.
				if(!isCharOnSpace(selPos))
				{
					positionSelector(selPos);
					selectorOverSpace(placedAt[i][0], placedAt[i][1]);
					foundEnemies = true;
					break;
				}
			}
		}
		if(!foundEnemies && deadChars.Count > 0)
		{
			for(int i = 0; i < deadChars.Count; i++)
			{
				if(isCharOnSpace(deadChars[i]))
				{
					positionSelector(deadChars[i]);
					List<int> targetingCoords = getCoordsFromVectorPos(deadChars[i]);
					selectorOverSpace(targetingCoords[0], targetingCoords[1]);
					foundEnemies = true;
					break;
				}
			}
		}
		if(!foundEnemies && placedAt.Count > 0)
		{
			// This fallback reads placedAt[0], so it runs only when placedAt holds an entry.
			int selPos = getVectorPosFromCoords(placedAt[0][0], placedAt[0][1]);
			positionSelector(selPos);
			selectorOverSpace(placedAt[0][0], placedAt[0][1]);
		}
	}

	//Positions the selector on the constrained tiles
	public void positionSelectorOnConstrainedTiles()
	{
		// Does nothing when no constraint is active or the selector is already on an allowed
		// space.
		if(selectorConstrainedTo.Count > 0 && !Util.areCoordsInList(selectorConstrainedTo, selectorCoords))
		{
			int pos = -1;
			if(inDeployment)
			{
				// During deployment the selector goes to the first constrained space whose
				// deployment tile exists and has no unit yet; if every space is occupied, pos
				// stays -1 and the selector stays put.
				for(int i = 0; i < selectorConstrainedTo.Count; i++)
				{
					int posI = deploymentTileAt(selectorConstrainedTo[i][0], selectorConstrainedTo[i][1]);
					if(posI > -1 && deploymentTileObjects[posI].GetComponent<TileDeploymentScript>().getUnitData() == null)
					{
						//Only position the selector on a tile that has no unit on it:
						pos = getVectorPosFromCoords(selectorConstrainedTo[i][0], selectorConstrainedTo[i][1]);
						break;
					}
				}
			}
			else
			{
				// Outside deployment the first constrained space is used, which for attacks is the
				// first tile in row-major order.
				pos = getVectorPosFromCoords(selectorConstrainedTo[0][0], selectorConstrainedTo[0][1]);
			}
			if(pos > -1)
			{
				positionSelector(pos);
			}
		}
	}

    public List<List<int>> getHittableSpaces(LoadedCharacter unitData, Attack skillData, int startY = -1, int startX = -1)
    {
		List<List<int>> hSpaces = new List<List<int>>();
		int minRange = skillData.minRange, maxRange = skillData.maxRange;
		intRng rangeData = Util.getSkillRangeFromData(skillData, unitData);
		minRange = rangeData.min;
		maxRange = rangeData.max;
		// A negative startY or startX means "use the unit's current position", which lets callers
		// test hits from a hypothetical spot.
		if(startY < 0)
		{
			startY = unitData.coords[0];
		}
		if(startX < 0)
		{
			startX = unitData.coords[1];
		}
		List<SpaceAtkRow> attackableSpots = AttackMap.findAttackableSpots(controllerScript, bFieldWidth, bFieldHeight, minRange, maxRange, startY, startX, unitData.moveType, skillData, unitData.unitArmy, units, terrain);
		List<List<string>> reticlePattern2D = Util.unpackReticlePattern(skillData.reticlePattern);
		for(int i = 0; i < attackableSpots.Count; i++)
		{
			for(int i2 = 0; i2 < attackableSpots[i].col.Count; i2++)
			{
				if(attackableSpots[i].col[i2].spaceVal > -1)
				{
					// Each candidate tile gets its own facing, so the rotated pattern matches what
					// a real attack aimed at that tile would cover.
					string atkDirection = Util.getFacingDirectionFromCoords(startY, startX, i, i2);                         
					List<List<string>> reticlePattern = Util.rotatePattern(reticlePattern2D, atkDirection);
					List<int> reticlePositions = getReticlePositions(i, i2, reticlePattern.Count, reticlePattern);
					foreach(int pos in reticlePositions)
					{
						// Each entry is {hit vector position, aimed tile Y, aimed tile X,
						// spaceVal}; a space covered from several aimed tiles appears once per
						// tile, so the list can hold repeats.
						hSpaces.Add(new List<int>{pos, i, i2, attackableSpots[i].col[i2].spaceVal});
					}                  
				}
			}
		}
		return hSpaces;
    }
    
    private void placeAttackTile(int atCoordY, int atCoordX, LoadedCharacter unitData, int cost, int baseDmg, List<BonusDmg> bonusDmg, int baseAccuracy, bool displayDmg, SpaceMoveData attackableSpot, List<List<string>> reticlePattern2D, int ignoreStatFXRes, Attack skillData, int forceElevation)
    {                               
		GameObject tile2 = Instantiate(Resources.Load("TileAttack"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		tile2.transform.SetParent(this.transform);
		tile2.transform.rotation = this.transform.rotation;
		// forceElevation -1 selects terrain height; any other value, set for bridge creation,
		// overrides it.
		int elev = forceElevation;
		if(forceElevation == -1)
		{
			elev = getElevAtCoords(atCoordY, atCoordX);
		}
		float curCoordXUnits = atCoordX * spaceSize + spaceOffset;
		float curCoordYUnits = atCoordY * spaceSize + spaceOffset;
		// Example: elev 2 with elevHeightUnit 0.5 gives yLevel 1.002, which sits the tile just
		// above the surface of that height.
		float yLevel = elev * elevHeightUnit + 0.002f;
		int targetPos = getVectorPosFromCoords(atCoordY, atCoordX);
		// Only a coordinate that maps into terrain gets positioned, initialised and added to
		// attackTileObjects.
		if(targetPos > -1 && targetPos < terrain.Count)
		{     
			if(terrain[targetPos].phase == "liquid" || terrain[targetPos].phase == "void")
			{
				// Liquid or void spaces without a bridge raise the tile by half an elevation unit
				// more.
				if(!isBridgeOnSpace(targetPos))
				{
					yLevel += 0.5f * elevHeightUnit;
				}
			}
			tile2.transform.Translate(Vector3.right * curCoordXUnits);
			tile2.transform.Translate(Vector3.up * yLevel);
			tile2.transform.Translate(Vector3.back * curCoordYUnits);
			tile2.transform.Rotate(90, 0, 0, Space.Self);      
			string atkDirection = Util.getFacingDirectionFromCoords(unitData.coords[0], unitData.coords[1], atCoordY, atCoordX);
			// A tile on the attacker's own space takes the unit's current facing rather than a
			// direction computed between identical coordinates.
			if(atCoordY == unitData.coords[0] && atCoordX == unitData.coords[1])
			{
				atkDirection = unitData.facing;
			}
			int attackerElev = getElevAtCoords(unitData.coords[0], unitData.coords[1]);
			// The cell's spaceVal is handed to the tile as distPastMin, which calculateDamage
			// later receives through placeReticle.
			int distPastMin = attackableSpot.spaceVal;
			TileAttackScript tileScript = tile2.GetComponent<TileAttackScript>();
			tileScript.passData(battlefieldInstance, atCoordY, atCoordX, unitData.coords, cost, unitData, atkDirection, displayDmg, baseDmg, bonusDmg, baseAccuracy, distPastMin, attackerElev, reticlePattern2D, ignoreStatFXRes, skillData, elev);
			// When the selector already rests on this space, its reticle preview is shown at once,
			// without waiting for the selector to move.
			if(targetPos == lastSelectorPos)
			{
				tileScript.reticleDisplay();
			}
			attackTileObjects.Add(tile2);
		}                              
    }
    
    private void placeDummyAttackTile(int atCoordY, int atCoordX, int forceElevation)
    {                               
		GameObject tile2 = Instantiate(Resources.Load("TileAttack"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		// Dummy tiles are flagged before use and receive no attack data; they are tracked
		// separately in dummyAttackTileObjects so clearDummyAttackTiles can remove them without
		// touching live attack tiles.
		tile2.GetComponent<TileAttackScript>().markAsDummy();
		tile2.transform.SetParent(this.transform);
		tile2.transform.rotation = this.transform.rotation;
		int elev = forceElevation;
		if(forceElevation == -1)
		{
			elev = getElevAtCoords(atCoordY, atCoordX);
		}
		float curCoordXUnits = atCoordX * spaceSize + spaceOffset;
		float curCoordYUnits = atCoordY * spaceSize + spaceOffset;
		float yLevel = elev * elevHeightUnit + 0.002f;
		int targetPos = getVectorPosFromCoords(atCoordY, atCoordX);
		if(targetPos > -1 && targetPos < terrain.Count)
		{     
			if(terrain[targetPos].phase == "liquid" || terrain[targetPos].phase == "void")
			{
				if(!isBridgeOnSpace(targetPos))
				{
					yLevel += 0.5f * elevHeightUnit;
				}
			}
			tile2.transform.Translate(Vector3.right * curCoordXUnits);
			tile2.transform.Translate(Vector3.up * yLevel);
			tile2.transform.Translate(Vector3.back * curCoordYUnits);
			tile2.transform.Rotate(90, 0, 0, Space.Self);      
			dummyAttackTileObjects.Add(tile2);
		}
    }

    private bool placeReticle(int atCoordY, int atCoordX, bool displayDmg, int baseDmg, List<BonusDmg> bonusDmg, int baseAccuracy, LoadedCharacter unitData, Attack skillData, string atkDirection, int distPastMin, int originElev, bool causesHeavy)
    {
		//Returns true if there's a target at the specified coordinates.
		bool foundTarget = false;
		GameObject tile2 = Instantiate(Resources.Load("TileReticle"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		tile2.transform.SetParent(this.transform);
		tile2.transform.rotation = this.transform.rotation;

		float curCoordXUnits = atCoordX * spaceSize + spaceOffset;
		float curCoordYUnits = atCoordY * spaceSize + spaceOffset;
		// Reticles use a 0.005 offset, higher than the 0.002 of attack tiles, so they sit above
		// the tile on the same space.
		float yLevel = getElevAtCoords(atCoordY, atCoordX) * elevHeightUnit + 0.005f;
		
		int targetPos = getVectorPosFromCoords(atCoordY, atCoordX);
		if(targetPos > -1 && targetPos < terrain.Count)
		{     
			if(terrain[targetPos].phase == "liquid" || terrain[targetPos].phase == "void")
			{
				if(!isBridgeOnSpace(targetPos))
				{
					yLevel += 0.5f * elevHeightUnit;
				}
			}
			tile2.transform.Translate(Vector3.right * curCoordXUnits);
			tile2.transform.Translate(Vector3.up * yLevel);
			tile2.transform.Translate(Vector3.back * curCoordYUnits);
			tile2.transform.Rotate(90, 0, 0, Space.Self);                               
			// The reticle is turned about its local Z axis by the opposite of the battlefield's
			// rotatedTo (270 equals -90), so it keeps the same orientation whichever way the board
			// is rotated.
			if(rotatedTo == 90)
			{
				tile2.transform.Rotate(0, 0, 270, Space.Self);
			}
			else if(rotatedTo == -90)
			{
				tile2.transform.Rotate(0, 0, 90, Space.Self);
			}
			else if(Mathf.Abs(rotatedTo) == 180)
			{
				tile2.transform.Rotate(0, 0, 180, Space.Self);
			}

			LoadedCharacter target = getTopTargetDataAtCoords(atCoordY, atCoordX);
			if(target != null)
			{
				foundTarget = true;
				int distToAttacker = 0;
				// originElev of -99 or below turns off the height difference; otherwise, attacker
				// elevation 3 over a target at 1 gives distToAttacker 2.
				if(originElev > -99)
				{
					distToAttacker = originElev - getElevAtCoords(atCoordY, atCoordX);
				}
				int finalDmg = Util.calculateDamage(baseDmg, distPastMin, distToAttacker, skillData, unitData, target, terrain[targetPos].getStatModifiersForUnit(target.uniqueID), atkDirection, causesHeavy);
				if(bonusDmg.Count > 0)
				{
					for(int i2 = 0; i2 < bonusDmg.Count; i2++)
					{
						// Each bonus is scored as a separate Attack copy renamed "Bonus <element>
						// Dmg" with that element, no distance, height or direction terms, and then
						// added to the main damage.
						Attack effectiveSkill = new Attack(skillData);
						effectiveSkill.skillName = "Bonus " + bonusDmg[i2].element + " Dmg";
						effectiveSkill.element = bonusDmg[i2].element;
						int bDmg = Util.calculateDamage(bonusDmg[i2].amt, 0, 0, effectiveSkill, unitData, target, terrain[targetPos].getStatModifiersForUnit(target.uniqueID), "", causesHeavy);
						finalDmg += bDmg;
					}
				}
				int finalAccuracy = Util.calculateFinalAccuracy(baseAccuracy, skillData.element, target);

				tile2.GetComponent<ReticleScript>().passData(battlefieldInstance, atCoordY, atCoordX, displayDmg, finalDmg, finalAccuracy, skillData.element, skillData.affects, target.getStatString(skillData.affects));
			}
			else
			{
				// An empty space shows 0 damage, 100 accuracy and the element label "No Target",
				// and the method returns false.
				tile2.GetComponent<ReticleScript>().passData(battlefieldInstance, atCoordY, atCoordX, displayDmg, 0, 100, "No Target", skillData.affects, "");
			}
			reticleObjects.Add(tile2);
		}				
		return foundTarget;
    }
	
	public List<SpaceStatMod> getSpaceStatModsForUnitAtCoords(int y, int x, int uniqueID)
	{
		// The coordinates must map to a valid terrain index; no bounds check is made here.
		List<SpaceStatMod> sMods = terrain[getVectorPosFromCoords(y, x)].getStatModifiersForUnit(uniqueID);
		return sMods;
	}
	
	public List<SpaceStatMod> getSpaceStatModsForUnit(int uniqueID)
	{
		List<SpaceStatMod> sMods = terrain[getVectorPosFromUniqueID(uniqueID)].getStatModifiersForUnit(uniqueID);
		return sMods;
	}

	public void showGiveReticle(int coordY, int coordX)
	{
		overTile(getVectorPosFromCoords(coordY, coordX));
		// A give reticle hides damage and passes no unit, an empty Attack, no direction and
		// originElev 0.
		placeReticle(coordY, coordX, false, 0, new List<BonusDmg>(), 0, null, new Attack(null), "", 0, 0, false);
	}

    public bool showReticles(int coordY, int coordX, List<List<string>> reticlePattern, bool displayDmg, int baseDmg, List<BonusDmg> bonusDmg, int baseAccuracy, string atkDirection, int distPastMin, int attackerElev, bool causesHeavy, LoadedCharacter unitData, Attack skillData)
    {
		bool foundTarget = false;
		// Nothing is drawn while the camera is locked or the game is paused, and the result is
		// then false.
		if(!cameraLocked && !gamePaused)
		{
			overTile(getVectorPosFromCoords(coordY, coordX));

			controllerScript.showTextOverlay(skillData.skillName, 0);
			
			// The pattern's row count is its size; the result is true if any covered space holds a
			// target.
			List<int> reticlePositions = getReticlePositions(coordY, coordX, reticlePattern.Count, reticlePattern);
			for(int i = 0; i < reticlePositions.Count; i++)
			{
				int targetPos = reticlePositions[i];
				List<int> targetCoords = getCoordsFromVectorPos(targetPos);
				bool hasTarget = placeReticle(targetCoords[0], targetCoords[1], displayDmg, baseDmg, bonusDmg, baseAccuracy, unitData, skillData, atkDirection, distPastMin, attackerElev, causesHeavy);
				if(hasTarget)
				{
					foundTarget = true;
				}
			}
		}
		return foundTarget;
    }
    
    public void clearReticles()
    {
		for(int i = reticleObjects.Count - 1; i >= 0; i--)
		{
			Destroy(reticleObjects[i]);
		}
		// The list is replaced after the objects are destroyed, so no destroyed references stay
		// behind in it.
		reticleObjects = new List<GameObject>();
    }

	public void clearTalkingSymbols(bool clearTalkingAfterMove)
	{
		for(int i = unitObjects.Count - 1; i >= 0; i--)
		{
			UnitScript unitScr = unitObjects[i].GetComponent<UnitScript>();
			// Every unit's talking indicator is switched off, and clearTalkingAfterMove is passed
			// through unchanged.
			unitScr.talking(false, clearTalkingAfterMove);
		}
	}

	public void showTalkingSymbol(string charName, List<LoadedCharacter> speakersData = null)
	{
		LoadedCharacter unitData = getUnitDataFromName(charName, speakersData);
		Logger.Log("running showTalkingSymbol() for " + charName + " in BattlefieldScript; unitData found = " + unitData.getName());
		// A failed name lookup is detected by category "Not Found" rather than by a null check.
		if(unitData.category != "Not Found")
		{
			int unitObjectPos = getUnitObjectPos(unitData.uniqueID);
			// The index is range-checked because getUnitObjectPos may return -1 for a unit with no
			// spawned object.
			if(unitObjectPos > -1 && unitObjectPos < unitObjects.Count)
			{
				UnitScript unitScr = unitObjects[unitObjectPos].GetComponent<UnitScript>();
				unitScr.talking(true, false);
			}
		}
		else
		{
			Logger.Log("ERROR: " + charName + " not found!");
		}
	}

	private int giveTileAt(int atY, int atX)
	{     
		int giveI = -1;
		for(int i = giveTileObjects.Count - 1; i >= 0; i--)
		{
			TileGiveScript giveScript = giveTileObjects[i].GetComponent<TileGiveScript>();
			if(giveScript.coordY == atY && giveScript.coordX == atX)
			{
				giveI = i;
				break;
			}
		}
		return giveI;
	}

	public List<List<int>> getDeploymentTileCoords()
	{
		List<List<int>> result = new List<List<int>>();
		// Walks the list backward, so the result lists deployment spaces in reverse order of
		// placement.
		for(int i = deploymentTileObjects.Count - 1; i >= 0; i--)
		{
			TileDeploymentScript depScript = deploymentTileObjects[i].GetComponent<TileDeploymentScript>();
			result.Add(new List<int>{depScript.coordY, depScript.coordX});
		}
		return result;
	}

	private int deploymentTileAt(int atY, int atX)
	{     
		int depI = -1;
		for(int i = deploymentTileObjects.Count - 1; i >= 0; i--)
		{
			TileDeploymentScript depScript = deploymentTileObjects[i].GetComponent<TileDeploymentScript>();
			if(depScript.coordY == atY && depScript.coordX == atX)
			{
				depI = i;
				break;
			}
		}
		return depI;
	}
	
	private int doorTileAt(int atY, int atX)
	{     
		int doorI = -1;
		for(int i = doorTileObjects.Count - 1; i >= 0; i--)
		{
			TileDoorScript doorScript = doorTileObjects[i].GetComponent<TileDoorScript>();
			if(doorScript.coords[0] == atY && doorScript.coords[1] == atX)
			{
				doorI = i;
				break;
			}
		}
		return doorI;
	}       
	
	private int useTileAt(int atY, int atX)
	{     
		int useI = -1;
		for(int i = useTileObjects.Count - 1; i >= 0; i--)
		{
			TileUseScript useScript = useTileObjects[i].GetComponent<TileUseScript>();
			if(useScript.coords[0] == atY && useScript.coords[1] == atX)
			{
				useI = i;
				break;
			}
		}
		return useI;
	}       
	
	private int talkTileAt(int atY, int atX)
	{     
		int talkI = -1;
		for(int i = talkTileObjects.Count - 1; i >= 0; i--)
		{
			TileTalkScript talkScript = talkTileObjects[i].GetComponent<TileTalkScript>();
			if(talkScript.coords[0] == atY && talkScript.coords[1] == atX)
			{
				talkI = i;
				break;
			}
		}
		return talkI;
	}       

	private int attackTileAt(int atY, int atX)
	{     
		int attackI = -1;
		for(int i = attackTileObjects.Count - 1; i >= 0; i--)
		{
			TileAttackScript atkScript = attackTileObjects[i].GetComponent<TileAttackScript>();
			if(atkScript.coordY == atY && atkScript.coordX == atX)
			{
				attackI = i;
				break;
			}
		}
		return attackI;
	}

	private int attackTileElevAt(int atY, int atX)
	{     
		// Returns the stored tileElev of the matching attack tile, or -1 when none exists.
		int elevV = -1;
		for(int i = attackTileObjects.Count - 1; i >= 0; i--)
		{
			TileAttackScript atkScript = attackTileObjects[i].GetComponent<TileAttackScript>();
			if(atkScript.coordY == atY && atkScript.coordX == atX)
			{
				elevV = atkScript.tileElev;
				break;
			}
		}
		return elevV;
	}

	private List<int> getReticlePositions(int atkTileY, int atkTileX, int patternSize, List<List<string>> reticlePattern)
	{
		List<int> reticlePositions = new List<int>();
		
		// The window is centred on the aimed tile; for patternSize 3, floor(1.5) = 1 spans rows
		// Y-1 to Y+1 and columns X-1 to X+1, and for 5 it spans two on each side.
		int startY = atkTileY - Mathf.FloorToInt(patternSize * 0.5f);
		int endY = atkTileY + Mathf.FloorToInt(patternSize * 0.5f);
		int startX = atkTileX - Mathf.FloorToInt(patternSize * 0.5f);
		int endX = atkTileX + Mathf.FloorToInt(patternSize * 0.5f);
		
		int xPos = 0, yPos = 0;
		for(int y = startY; y < endY + 1; y++)
		{
			for(int x = startX; x < endX + 1; x++)
			{
				// Out-of-board cells are skipped, but yPos and xPos still advance, so the pattern
				// stays aligned; aiming at row 0 with size 3 skips pattern row 0 and checks rows 1
				// and 2.
				if(y >= 0 && y < bFieldHeight && x >= 0 && x < bFieldWidth && reticlePattern[yPos][xPos] == "1")
				{
					int targetPos = getVectorPosFromCoords(y, x);
					reticlePositions.Add(targetPos);
				}
				xPos++;
			}
			yPos++;
			xPos = 0;
		}
		
		return reticlePositions;
	}

	private bool areWeZoomingIn(LoadedCharacter unitData, string skillName, int skillKnockback, bool enemiesAreTargeted)
	{
		//Standalone method for determining when to activate Combat Zoom:
		bool didWeZoomIn = false;
		// With zoom off the result is false; zoom for all actions gives true; attacks-only zoom
		// needs enemies targeted and either an attack skill or nonzero knockback.
		if(Util.combatZoomOn)
		{
			if(!Util.combatZoomAttacksOnly)
			{
				didWeZoomIn = true;
			}
			else if(enemiesAreTargeted)
			{
				bool isAtkSkill = unitData.isSkillAnAttackSkill(skillName, false);
				if(isAtkSkill)
				{
					didWeZoomIn = true;
				}
				else if(skillKnockback != 0)
				{
					didWeZoomIn = true;
				}
			}
		}
		return didWeZoomIn;
	}
}
