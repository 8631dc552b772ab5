/*
 * Builds the battlefield's floating visuals and spawns units onto the grid. Health, energy,
 * experience and morale bars share one holder object per unit, tracked in animBars (and
 * staticHealthBars for static health bars), so later bar calls for the same uniqueID reuse the
 * holder. Particle fountains and VFX are instantiated under the battlefield, kept in lists for
 * later removal, and placed at space centres from spaceSize and elevHeightUnit. Unit creation
 * resolves or corrects spawn coordinates, applies level and tag changes to a cloned
 * LoadedCharacter, and then embodies it into units[spacePos] and unitObjects. Every unit-creation
 * entry point ends by refreshing pressure triggers on the target space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Steamworks;

public partial class BattlefieldScript : MonoBehaviour {

	//Health Bars

	//Create a new health bar and attach it to something (an instance of its ProgressBarScript component is returned)
	private void createHealthBar(int maxHealth, int startHealth, int endHealth, int uniqueID, Transform atLocation, bool animating) {
		
		// Health bars only appear when animating, or outside combat while the computer brain is
		// idle; otherwise nothing is created and multiBarHolder stays null, which also skips the
		// placement block below.
		GameObject multiBarHolder = null;
		int existingMultiBar = -1;
		string barType = "Health Static";

		if (animating || (!inCombat && !isComputerBrainActive())) { //don't show health bars during combat unless they're animating; OR, show static health bars if computer isn't thinking
			// A negative index means this unit has no holder yet. A new holder goes into animBars
			// when animating and into staticHealthBars otherwise, so removeStaticHealthBars can
			// destroy the static ones separately.
			existingMultiBar = getMultiBarForUnit(uniqueID);
			if (existingMultiBar < 0) {
				multiBarHolder = Instantiate(Resources.Load<GameObject>("UI Objects/Bars/MultiBarHolder3D"), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
				multiBarHolder.GetComponent<MultiBarHolderScript>().associatedWithUnit = uniqueID;
				if (animating) {
					animBars.Add(multiBarHolder);
				} else {
					staticHealthBars.Add(multiBarHolder);
				}
			} else {
				multiBarHolder = animBars[existingMultiBar];
			}
			
			if (animating) {
				barType = "Health";
			}
			multiBarHolder.GetComponent<MultiBarHolderScript>().activateBar(barType, maxHealth, startHealth, endHealth, this, atLocation, false);
		}
		// Placement and camera setup run only for a holder created in this call; a reused holder
		// keeps the position it already has.
		if ((multiBarHolder != null) && existingMultiBar == -1) {
			multiBarHolder.transform.SetParent(gameObject.transform);
			// The holder starts at the battlefield's own position and is then shifted by
			// atLocation's x, y and z through Translate.
			multiBarHolder.transform.position = gameObject.transform.position;
			multiBarHolder.transform.Translate(Vector3.right * atLocation.position.x);
			multiBarHolder.transform.Translate(Vector3.up * atLocation.position.y);
			multiBarHolder.transform.Translate(Vector3.forward * atLocation.position.z);
			multiBarHolder.GetComponent<MultiBarHolderScript>().setCamera(controllerScript.getReticleCamera());
		}
	}

	/// <summary>
	/// Unlike health bars, energy bars are not gated on combat or the computer brain: a holder is
	/// always found or created in animBars, and its "Energy" bar is activated.
	/// </summary>
	private void createEnergyBar(int maxVal, int startVal, int endVal, int uniqueID, Transform atLocation) {
		GameObject multiBarHolder = null;
		int existingMultiBar = getMultiBarForUnit(uniqueID);
		if (existingMultiBar < 0) {
			multiBarHolder = Instantiate(Resources.Load<GameObject>("UI Objects/Bars/MultiBarHolder3D"), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
			multiBarHolder.GetComponent<MultiBarHolderScript>().associatedWithUnit = uniqueID;
			animBars.Add(multiBarHolder);
			multiBarHolder.transform.SetParent(gameObject.transform);
			multiBarHolder.transform.position = gameObject.transform.position;
			multiBarHolder.transform.Translate(Vector3.right * atLocation.position.x);
			multiBarHolder.transform.Translate(Vector3.up * atLocation.position.y);
			multiBarHolder.transform.Translate(Vector3.forward * atLocation.position.z);
			multiBarHolder.GetComponent<MultiBarHolderScript>().setCamera(controllerScript.getReticleCamera());
		} else {
			multiBarHolder = animBars[existingMultiBar];
		}
			
		multiBarHolder.GetComponent<MultiBarHolderScript>().activateBar("Energy", maxVal, startVal, endVal, this, atLocation, false);
			
	}

	/// <summary>
	/// Works like createEnergyBar, but the bar's maximum is expToLevel and a level-up is flagged
	/// when the gain reaches that threshold.
	/// </summary>
	private void createExpBar(int startExp, int endExp, int expToLevel, int uniqueID, Transform atLocation) {
		//Set up a multibar if it doesn't exist
		GameObject multiBarHolder = null;
		int existingMultiBar = getMultiBarForUnit(uniqueID);
		if (existingMultiBar < 0) {
			multiBarHolder = Instantiate(Resources.Load<GameObject>("UI Objects/Bars/MultiBarHolder3D"), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
			multiBarHolder.GetComponent<MultiBarHolderScript>().associatedWithUnit = uniqueID;
			animBars.Add(multiBarHolder);
			multiBarHolder.transform.SetParent(gameObject.transform);
			multiBarHolder.transform.position = gameObject.transform.position;
			multiBarHolder.transform.Translate(Vector3.right * atLocation.position.x);
			multiBarHolder.transform.Translate(Vector3.up * atLocation.position.y);
			multiBarHolder.transform.Translate(Vector3.forward * atLocation.position.z);
			multiBarHolder.GetComponent<MultiBarHolderScript>().setCamera(controllerScript.getReticleCamera());
		} else {
			multiBarHolder = animBars[existingMultiBar];
		}

		//check if this bar will animate a level-up event
		bool levelingUp = false;
		// Reaching the threshold exactly counts as a level-up: with expToLevel 100, 80 => 100 sets
		// levelingUp. The sparkle burst uses spacePos -1, so createParticleFountain skips terrain
		// lookup and uses row 0.
		if (endExp >= expToLevel) {
			levelingUp = true;
			createParticleFountain(-1, atLocation.position.x, atLocation.position.y, atLocation.position.z, "Sparkle Burst");
		}

		Logger.Log(">> running createExpBar() in BattlefieldScript; " + startExp + " XP => " + endExp + "XP; levelingUp = " + levelingUp);
		
		multiBarHolder.GetComponent<MultiBarHolderScript>().activateBar("Experience", expToLevel, startExp, endExp, this, atLocation, levelingUp);
	}

	/// <summary>
	/// Scans every live holder in animBars and stops at the first one reporting a queued level-up.
	/// Entries that are null (including destroyed Unity objects) are skipped. An empty list yields
	/// false.
	/// </summary>
	private bool isAnimBarLevelUpQueued() {
		bool lvlUpQueuedInAnimBar = false;
		for (int i = 0; i < animBars.Count; i++) {
			if (animBars[i] != null) {
				MultiBarHolderScript multiBar = animBars[i].GetComponent<MultiBarHolderScript>();
				if (multiBar != null && multiBar.isLevelUpQueued()) {
					lvlUpQueuedInAnimBar = true; //done
					break;
				}
			}
		}
		Logger.Log("   lvlUpQueuedInAnimBar = " + lvlUpQueuedInAnimBar);
		return lvlUpQueuedInAnimBar;
	}

	/// <summary>
	/// Same find-or-create flow as createEnergyBar, activating a "Morale" bar on the unit's holder.
	/// </summary>
	private void createMoraleBar(int maxVal, int startVal, int endVal, int uniqueID, Transform atLocation) {
		GameObject multiBarHolder = null;
		int existingMultiBar = getMultiBarForUnit(uniqueID);
		if (existingMultiBar < 0) {
			multiBarHolder = Instantiate(Resources.Load<GameObject>("UI Objects/Bars/MultiBarHolder3D"), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
			multiBarHolder.GetComponent<MultiBarHolderScript>().associatedWithUnit = uniqueID;
			animBars.Add(multiBarHolder);
			multiBarHolder.transform.SetParent(gameObject.transform);
			multiBarHolder.transform.position = gameObject.transform.position;
			multiBarHolder.transform.Translate(Vector3.right * atLocation.position.x);
			multiBarHolder.transform.Translate(Vector3.up * atLocation.position.y);
			multiBarHolder.transform.Translate(Vector3.forward * atLocation.position.z);
		} else {
			multiBarHolder = animBars[existingMultiBar];
		}

		multiBarHolder.GetComponent<MultiBarHolderScript>().activateBar("Morale", maxVal, startVal, endVal, this, atLocation, false);
	}

	//Particle Fountains

	//Generate a visual effect at a position
	public ParticleFountainScript createParticleFountain(int spacePos, float atX, float atY, float atZ, string ofType, int ignoreUniqueID = -1) {

		// Spawns a fountain, records it in particleFountains and gives it id equal to its list
		// index. removeParticleFountain relies on that id matching the index.
		Logger.Log(">> running createParticleFountain() in BattlefieldScript at " + atX + " , " + atY + " , " + atZ + ", of type " + ofType);

		GameObject particleFountainInstance = Instantiate(Resources.Load< GameObject >("Particles/_ParticleFountain"), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
		particleFountainInstance.transform.SetParent(gameObject.transform);
		// The instance is created at the world origin, parented, moved to the battlefield's
		// position, and then shifted by the requested coordinates.
		particleFountainInstance.transform.position = gameObject.transform.position; //because there's no other way to sync global and local position?????
		particleFountainInstance.transform.Translate(Vector3.right * atX);
		particleFountainInstance.transform.Translate(Vector3.up * atY);
		particleFountainInstance.transform.Translate(Vector3.forward * atZ);
		// The 270-degree turn about the local x axis changes the orientation the fountain sprays
		// in.
		particleFountainInstance.transform.Rotate(270f, 0f, 0f, Space.Self);
		particleFountains.Add(particleFountainInstance);

		int yCoord = 0;
		// With a real space, the "Terrain" type is swapped for the particle type of that space,
		// skipping the unit given by ignoreUniqueID. The space's row from getCoordsFromVectorPos
		// is then handed to spray. With spacePos -1, both steps are skipped and row 0 is used.
		if (spacePos > -1) {
			if (ofType == "Terrain") {
				ofType = getParticlesOnSpace(spacePos, ignoreUniqueID); //pass any special particle comments about the terrain the fountain is spawning on
				Logger.Log(terrain[spacePos].description + " terrain has " + terrain[spacePos].particles + " particles; ofType now = " + ofType);
			}

			yCoord = getCoordsFromVectorPos(spacePos)[0];
		}
		ParticleFountainScript pfScript = particleFountainInstance.GetComponent<ParticleFountainScript>();
		pfScript.id = particleFountains.Count - 1;
		pfScript.spray(ofType, yCoord, battlefieldInstance);

		return pfScript;
	}

	/// <summary>
	/// Every fountain after atPos has its id lowered by one so ids keep matching list indices after
	/// the removal. For example, removing index 2 from five fountains turns ids 3 and 4 into 2 and
	/// 3.
	/// </summary>
	public void removeParticleFountain(int atPos) {
		for (int i = particleFountains.Count - 1; i > atPos; i--) {
			particleFountains[i].GetComponent<ParticleFountainScript>().id -= 1;
		}
		Destroy(particleFountains[atPos]);
		particleFountains.RemoveAt(atPos);
	}

	//Progress bars - remove any existing health bars
	public void removeStaticHealthBars() {
		// Static health bars are destroyed, but animated holders are only hidden, so their objects
		// stay in animBars for reuse by later bar calls.
		for (int k = staticHealthBars.Count - 1; k >= 0; k--) {
			Destroy(staticHealthBars[k]);
		}
		for (int k = animBars.Count - 1; k >= 0; k--) {
			if (animBars[k] != null) {
				animBars[k].GetComponent<MultiBarHolderScript>().hideBar();
			}
		}
		staticHealthBars = new List<GameObject>();
	}

	/// <summary>
	/// Destroys every holder and starts a fresh list, so the next bar call for any unit creates a
	/// new holder.
	/// </summary>
	public void removeAnimBars() {
		for (int k = animBars.Count - 1; k >= 0; k--) {
			Destroy(animBars[k]);
		}
		animBars = new List<GameObject>();
	}

	//Check if a set of coordinates is on the battlefield at all
	public bool areCoordsOnBattlefield(int coordY, int coordX) {
		// Valid rows run from 0 to bFieldHeight - 1 and valid columns from 0 to bFieldWidth - 1;
		// either bound failing returns false.
		bool result = true;
		if (coordY < 0 || coordY >= bFieldHeight) {
			result = false;
		}
		if (coordX < 0 || coordX >= bFieldWidth) {
			result = false;
		}
		return result;
	}

	//VFX

	public VFXScript createVFX (int atCoordY, int atCoordX, float frontBackOffset, float leftRightOffset, float heightOffset, string vfxName, string vfxType, string refName, string facing, Color glowColor, int towardY, int towardX, bool offsetTarget, float animScale, bool showOnlyIfHit = false) {

		// Nothing is created, and null is returned, when the start coordinates are off the grid.
		// Otherwise the VFX is placed at the centre of the space on grounded elevation plus
		// heightOffset, and it is tracked in vfxObjects until clearVFX removes it.
		Logger.Log(">> running createVFX() in BattlefieldScript: " + vfxName + " at " + atCoordY + " , " + atCoordX + ", facing " + facing + "; toward " + towardY + " , " + towardX);

		VFXScript vfxScript = null;

		if (atCoordY >= 0 && atCoordY < bFieldHeight && atCoordX >= 0 && atCoordX < bFieldWidth) {


			GameObject vfxInstance = Instantiate(Resources.Load< GameObject >("VFX/VFX"), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
			vfxInstance.transform.SetParent(gameObject.transform);


			Vector3 towardTarget = new Vector3();
			bool moveTowardTarget = false;
			// The centre of the space is used, e.g. column 3 with spaceSize 2 gives placeAtX = 6 +
			// 1 = 7. The row value is later applied along Vector3.back, so rows run toward
			// negative z.
			float placeAtX = (atCoordX * spaceSize) + (0.5f * spaceSize);
			float placeAtZ = (atCoordY * spaceSize) + (0.5f * spaceSize) - 0.01f;
			float placeAtY = (getElevAtCoords(atCoordY, atCoordX, false) * elevHeightUnit) + heightOffset; //start vfx at grounded elevation

			//Apply optional offsets - this is a little calculation-heavy, but hopefully the spawn function still isn't invoked often enough to be a serious drain...
			float zOffset = 0f;
			float xOffset = 0f;
			// Offsets are relative to the facing and are converted to grid axes. For example,
			// facing "Right" with frontBackOffset 0.5 and spaceSize 2 yields xOffset 1. A facing
			// of "None", an empty facing or any facing not listed leaves both offsets at zero.
			if (frontBackOffset != 0 || leftRightOffset != 0) {
				if (facing.Length > 0 && facing != "None") {
					Logger.Log("   offsets detected! frontBackOffset = " + frontBackOffset + " , leftRightOffset = " + leftRightOffset);
					if (facing == "Up") {
						zOffset = spaceSize * frontBackOffset * -1;
						xOffset = spaceSize * leftRightOffset;
					} else if (facing == "Down") {
						zOffset = spaceSize * frontBackOffset;
						xOffset = spaceSize * leftRightOffset * -1;
					} else if (facing == "Right") {
						zOffset = spaceSize * leftRightOffset;
						xOffset = spaceSize * frontBackOffset;
					} else if (facing == "Left") {
						zOffset = spaceSize * leftRightOffset * -1;
						xOffset = spaceSize * frontBackOffset * -1;
					}
					if (zOffset != 0 || xOffset != 0) {
						placeAtZ += zOffset;
						placeAtX += xOffset;
						Logger.Log("   ...offsets translated to z and x axes: zOffset = " + zOffset + " , xOffset = " + xOffset);
					}
				}
			}

			vfxInstance.transform.Translate(Vector3.right * placeAtX);
			vfxInstance.transform.Translate(Vector3.back * placeAtZ);
			vfxInstance.transform.Translate(Vector3.up * placeAtY);

			vfxScript = vfxInstance.GetComponentInChildren<VFXScript>();

			// A target off the grid leaves towardTarget as the zero vector and moveTowardTarget
			// false, so the VFX stays put.
			if (towardY >= 0 && towardY < bFieldHeight && towardX >= 0 && towardX < bFieldWidth) {
				towardTarget = getVector3FromCoords(towardY, towardX, getElevAtCoords(towardY, towardX, false));
				// The target's z is nudged by 0.01 and then negated, mirroring how the start
				// position is laid along Vector3.back.
				towardTarget.z += 0.01f;
				towardTarget.z *= -1;
				towardTarget.y += heightOffset;
				Logger.Log("  VFX " + vfxName + " moving " + facing + " to target detected! towardTarget " + towardY + " , " + towardX + ":  X = " + towardTarget.x + " , Z = " + towardTarget.z + " , Y = " + towardTarget.y + ", total distance " + Vector3.Distance(vfxInstance.transform.position, towardTarget));
				if (offsetTarget) {
					// zOffset is subtracted here because the target's z was negated above, while
					// the start added zOffset before being applied along Vector3.back.
					if (zOffset != 0 || xOffset != 0) {
						Logger.Log("   !!! offsetting travel target! facing = " + facing + "; zOffset = " + zOffset + " , xOffset = " + xOffset);
						towardTarget.x += xOffset;
						towardTarget.z -= zOffset;
					}
				}
				moveTowardTarget = true;
			}

			float totalDist = Vector3.Distance(vfxInstance.transform.position, towardTarget);
			vfxInstance.GetComponentInChildren<VFXScript>().startAnim(this, vfxName, vfxType, refName, glowColor, towardTarget, moveTowardTarget, totalDist, animScale);

			vfxObjects.Add(vfxInstance);
		}

		return vfxScript;
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not shift entries that have not been visited yet. Only VFX
	/// whose script reports done are destroyed; the rest stay for a later call.
	/// </summary>
	private void clearVFX() {
		if (vfxObjects.Count > 0) {
			for (int k = vfxObjects.Count - 1; k >= 0; k--) {
				if (vfxObjects[k].GetComponentInChildren<VFXScript>().isDone()) {
					Destroy(vfxObjects[k]);
					vfxObjects.RemoveAt(k);
				}
			}
		}
	}

	//Generate a unit given BF coords
	public int generateUnitOfType(int atCoordY, int atCoordX, int forPlayer, string facing, string charClass, string charName, string forceSpecies, string gender, string factionName, string withInv, bool generateInv, string generateInvMaterials, int generateInvQuality, string tags, string triggers, int charLevel, bool spawnSmoke, bool isGeneric, int baseCost, int costVariance) {

		//Check if coords actually passed (Hybrid spawns but doesn't know where to until right now)
		if (atCoordX == -1 || atCoordY == -1) {
			// A -1 in either coordinate asks characterDrop for a land character spot. The result
			// is used only when it holds at least two values; otherwise the -1 coordinates are
			// passed on unchanged.
			List<int> coords = characterDrop(forPlayer, "character", "Land");
			if (coords != null) {
				if (coords.Count > 1) {
					atCoordY = coords[0];
					atCoordX = coords[1];
				}
			}
		}

		//Debug tag check
		if (tags != null) {
			Logger.Log("   tags = " + tags);
		}

		// The controller does the actual creation and returns the new unit's ID; a negative ID
		// means no unit, which skips the smoke.
		int newID = controllerScript.generateUnitOfType(atCoordY, atCoordX, forPlayer, facing, charClass, charName, forceSpecies, gender, factionName, withInv, generateInv, generateInvMaterials, generateInvQuality, tags, triggers, charLevel, isGeneric, baseCost, costVariance);
		if (newID > -1) {
			//Create a particle explosion
			if (spawnSmoke) {
				GameObject instance = getUnitObject(newID);
				float xrot = instance.transform.position.x;
				float yrot = instance.transform.position.y;
				float zrot = instance.transform.position.z;
				// The smoke fountain only plays once the first turn has started, at the unit
				// object's world position, with the space's terrain particle type.
				if (startedFirstTurn) {
					createParticleFountain(getVectorPosFromCoords(atCoordY, atCoordX), xrot, yrot, zrot, "Terrain");
				}
			}
		}

		// The triggers on the target space are refreshed even when creation failed.
		updatePressureTriggersOnSpace(getVectorPosFromCoords(atCoordY, atCoordX));

		return newID;
	}

	/// <summary>
	/// Same flow as generateUnitOfType, but the unit comes from a library template by loadID.
	/// </summary>
	public int createUnitOfType(int atCoordY, int atCoordX, int forPlayer, string facing, string loadID, string forceInv = null, string tags = null, string triggers = null, bool spawnSmoke = false) {
		
		//Check if coords actually passed (Hybrid spawns but doesn't know where to until right now)
		if (atCoordX == -1 || atCoordY == -1) {
			Dictionary<string, string> template = Util.getUnitTemplateFromLibrary(loadID);
			if (template != null) {
				string charCategory = "";
				string charMoveType = "";
				// When a key is missing, TryGetValue sets the string to null, and that null is
				// what characterDrop receives.
				template.TryGetValue("category", out charCategory);
				template.TryGetValue("moveType", out charMoveType);

				List<int> coords = characterDrop(forPlayer, charCategory, charMoveType);
				if (coords != null) {
					if (coords.Count > 1) {
						atCoordY = coords[0];
						atCoordX = coords[1];
					}
				}
			}
		}

		int newID = controllerScript.createUnitOfType(atCoordY, atCoordX, forPlayer, facing, loadID, forceInv, tags, triggers);
		
		if (newID > -1) {
			//Create a particle explosion
			if (spawnSmoke) {
				GameObject instance = getUnitObject(newID);
				float xrot = instance.transform.position.x;
				float yrot = instance.transform.position.y;
				float zrot = instance.transform.position.z;
				if (startedFirstTurn) {
					createParticleFountain(getVectorPosFromCoords(atCoordY, atCoordX), xrot, yrot, zrot, "Terrain");
				}
			}
		}

		updatePressureTriggersOnSpace(getVectorPosFromCoords(atCoordY, atCoordX));
		
		return newID;
	}

	//'Embody' an existing unit - rez it into the scene
	public int createUnit(int atCoordY, int atCoordX, int forPlayer, string ofColor, string facing, string tags, string triggers, LoadedCharacter _unitData, string addToInv) {

		// Every change below, including level-ups, tags, the coordinate rewrite and a new ID,
		// lands on this clone, never on _unitData.
		LoadedCharacter unitData = Util.cloneUnit(_unitData); //copy by value; important to keep grimoires from being modified among different battles

		Logger.Log(">->->->-> running createUnit() in BattlefieldScript; " + unitData.category + ", unit " + unitData.uniqueID + ": " + unitData.getName() + " the " + ofColor + " " + unitData.charClass + " at " + atCoordY + " , " + atCoordX + ", in army " + forPlayer);
		int newUniqueID = -1;
		// Off-grid coordinates skip creation and return -1, though pressure triggers and
		// resortUnits still run at the end.
		if (atCoordY >= 0 && atCoordY < bFieldHeight && atCoordX >= 0 && atCoordX < bFieldWidth) {

			//doors and other object-type characters will get a special property to make them open if they were closed at start
			bool objectStartedOpenOrClosed = false;
			// Doors count only when their moveType is Closed, Open or Locked; this is checked
			// before the tags are added.
			if (unitData.category == "object") {
				if (unitData.moveType == "Closed" || unitData.moveType == "Open" || unitData.moveType == "Locked") {
					objectStartedOpenOrClosed = true;
				}
			}
			
			//Add any extra tags and triggers
			if (tags != null) {
				Logger.Log("   adding tags to " + unitData.getName() + ": " + tags);
				unitData.addTags(tags, -1);
			}			
			if (triggers != null) {
				Logger.Log("   adding triggers to " + unitData.getName() + ": " + triggers);
				unitData.addTriggers(triggers);
				if (unitData.triggers != null) {
					Logger.Log("   " + unitData.triggers.Count + " triggers found on " + unitData.getName() + ": " + Util.concatenateStringList(unitData.triggers, ", "));
				}
			}

			//Check for level-up tags before embodying
			int levelsToGain = 0;
			// The highest LevelTo above the current level wins, measured from the original level.
			// At level 3 with LevelTo 5 and LevelTo 8, the gain is first 2 and then 8 - 3 = 5.
			// With the tags in reverse order, 8 < 5 fails, so the gain stays 5.
			if (unitData.hasTag("LevelTo")) {
				List<UnitTag> levelToTags = unitData.getTags("LevelTo");
				int currentCharLevel = unitData.getLevel();
				for (int i = 0; i < levelToTags.Count; ++i) {
					if (currentCharLevel < levelToTags[i].intProperty) {
						levelsToGain = levelToTags[i].intProperty - unitData.getLevel();
						currentCharLevel = levelToTags[i].intProperty;
					}
				}
				// Both level tag kinds are removed from the clone after being counted, so the
				// stored unit does not carry them any further.
				unitData.removeTags("LevelTo");
			}
			// LevelUp amounts add on top of any LevelTo gain, e.g. LevelTo 5 at level 3 plus
			// LevelUp 1 gives 3 levels.
			if (unitData.hasTag("LevelUp")) {
				List<UnitTag> levelUpTags = unitData.getTags("LevelUp");
				for (int i = 0; i < levelUpTags.Count; ++i) {
					levelsToGain += levelUpTags[i].intProperty;
				}
				unitData.removeTags("LevelUp");
			}
			if (levelsToGain > 0) {
				unitData = levelUpQuietly(unitData, levelsToGain);
			}

			//Are we adding a new weapon/item to this unit before deploying?
			if (addToInv != null && addToInv.Length > 0 && addToInv != "None") {
				unitData = controllerScript.addToUnitInv(addToInv, unitData, true);
			}

			//find a space to spawn on (if not available, try to find the closest one)
			List<int> checkedCoords = checkCoordsForSpawn(atCoordY, atCoordX, unitData);
			// A null result means neither the requested space nor any allowed alternative can take
			// this unit, and the unit is not created.
			if (checkedCoords != null) {
				Logger.Log("    " + unitData.getName() + " was to spawn at " + atCoordY + " , " + atCoordX + "; spawn coords are now " + checkedCoords[0] + " , " + checkedCoords[1]);
				atCoordY = checkedCoords[0];
				atCoordX = checkedCoords[1];
										
				// coords is rebuilt as exactly three entries: row, column and height.
				unitData.coords = new List<int>(); //wipe unitData's coordinates to facilitate instantiating objects as the Unit component
				unitData.coords.Add(0);
				unitData.coords.Add(0);
				unitData.coords.Add(0);
				
				//Stamp new data onto the character		
				unitData.coords[0] = atCoordY;
				unitData.coords[1] = atCoordX;
				unitData.coords[2] = getElevAtCoords(atCoordY, atCoordX, unitData.isFlying(true));
				// A flying unit over a space whose elevation reads negative is clamped to height
				// 0.
				if (unitData.coords[2] < 0 && unitData.moveType == "Flying") {
					unitData.coords[2] = 0;
				}
				unitData.facing = facing;
				unitData.unitArmy = forPlayer;
		
				//Ensure no duplicate unique IDs exist
				if (isUniqueIDInUse(unitData.uniqueID)) {
					Logger.Log("    *** unitData.uniqueID " + unitData.uniqueID + " is already in use!");
					unitData.uniqueID = UniqueID.nextCharID();
					Logger.Log("    *** assigned " + unitData.getName() + " a new unique ID of " + unitData.uniqueID);
				}

				if (unitData.category == "character") {
					unitData.applyEqEffects(false); //dress!
				} else if (unitData.category == "bridge") {
					// A bridge over a hazard is raised one level. Any Elev tag operations are then
					// applied in tag order, each one taking the previous height as input.
					if (areCoordsHazard(atCoordY, atCoordX)) {
						unitData.coords[2] += 1; //bump up to detect if it is a walkable bridge character, and to display it correctly
						Logger.Log("     bridge at " + atCoordY + "," + atCoordX + " above hazard--updating height coord to " + unitData.coords[2]);
					}
					if (unitData.hasTag("Elev")) {
						List<UnitTag> elevTags = unitData.getTags("Elev");
						Logger.Log("     bridge has " + elevTags.Count + " Elev tag(s)! updating height coord to operations in tag(s)");
						for (int i = 0; i < elevTags.Count; i++) {
							for (int j = 0; j < elevTags[i].operations.Count; j++) {
								Logger.Log("        elev operation " + j + ": " + elevTags[i].operations[j]);
								unitData.coords[2] = Util.operate(elevTags[i].operations[j], unitData.coords[2]);
							}
						}
						Logger.Log("     !- new bridge height coord: " + unitData.coords[2]);
					}						
				}
				if (objectStartedOpenOrClosed) {
					// Doors get their open sprite name as default animation; see
					// determineDoorOpenPosition for the Open/OpenAlt choice.
					unitData.defaultSkillAnim = determineDoorOpenPosition(unitData);
				}
				UnitScript spawnedUnitScript = embodyUnit(unitData); //create the Unit object in the game world, and store it
				if (spawnedUnitScript != null) {
					// Each stored status effect is reapplied with its own name, length and power
					// before being shown on the new unit object.
					if (unitData.statusEffects != null && unitData.statusEffects.Count > 0) {
						for (int i = 0; i < unitData.statusEffects.Count; i++) { //reset all status effects to their maximum--all units embody with new anims
							unitData = Util.reapplyStatusEffect(unitData, unitData.statusEffects[i].name, unitData.statusEffects[i].length, unitData.statusEffects[i].power);
						}
						spawnedUnitScript.showStatusEffects(unitData.statusEffects);
					}
				}
				// The spawn is reported and the AI target value is set up even if embodyUnit
				// returned null.
				controllerScript.markUnitSpawned(unitData.uniqueID);
				if (isComputerBrainActive()) {
					computerBrainScript.createTargetValue(unitData);
				}

				newUniqueID = unitData.uniqueID;
			} else {
				Logger.Log("ERROR: spawn location occupied by same type of unit, and no viable alternative spawn location was found. Aborting!");
			}
		}

		updatePressureTriggersOnSpace(getVectorPosFromCoords(atCoordY, atCoordX));
		resortUnits();
		
		return newUniqueID;
	}

	//Level a unit up but don't call the LevelUpEvent for grimoires, stat gain displays, etc
	public LoadedCharacter levelUpQuietly(LoadedCharacter unitData, int levelsToGain) {

		// Delegates all stat work to charLeveler, which keeps its results in its own fields. Those
		// fields must be read back after levelUp. The same unitData object is changed and
		// returned.
		Logger.Log("running levelUpQuietly() in BattlefieldScript; " + unitData.getName() + " quietly gaining " + levelsToGain + " levels");

		//let the CharLeveler process all values, as normal
		charLeveler.levelUp(levelsToGain, unitData.stats, unitData.baseStats, unitData.statGrowths, unitData.skills, unitData.masteries, unitData.counterAttacks, unitData.tags, unitData.skillProgression, unitData, true);
		unitData.stats = charLeveler.stats;
		unitData.baseStats = charLeveler.baseStats;
		unitData.skillProgression = charLeveler.skillProgression;
		unitData.skills = charLeveler.skills;
		unitData.masteries = charLeveler.masteries;
		unitData.counterAttacks = charLeveler.counterAttacks;
		unitData.tags = charLeveler.tags;

		return unitData;
	}

	//Create a new occurance of any kind of unit using info from the unit data file
	private UnitScript embodyUnit(LoadedCharacter unitData) {
		// units holds one list per space index. Only a spacePos within that range creates a unit
		// object; otherwise null is returned and nothing is added.
		int spacePos = getVectorPosFromCoords(unitData.coords[0], unitData.coords[1]);
		Logger.Log("running embodyUnit() in BattlefieldScript; creating Unit object for unit " + unitData.uniqueID + ", " + unitData.getName() + " the level " + unitData.stats["Level"] + " " + unitData.charClass + " at " + unitData.coords[0] + "," + unitData.coords[1] + " (spacePos " + spacePos + ")"); //logspam
		UnitScript unitScript = null;
		if (spacePos > -1 && spacePos < units.Count) {
			GameObject unitInstance = Instantiate(Resources.Load<GameObject>("Unit"), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
			unitObjects.Add(unitInstance);
			unitInstance.transform.SetParent(gameObject.transform);
			unitInstance.transform.rotation = gameObject.transform.rotation;	
			unitScript = unitInstance.GetComponent<UnitScript>();
			// The army colour comes from the controller's army info for unitData.unitArmy, so that
			// army must exist.
			unitScript.passData(battlefieldInstance, spaceSize, elevHeightUnit, unitData.uniqueID, unitData.getName(), unitData.is3D, unitData.swayStr, unitData.category, unitData.spriteSet, unitData.facing, unitData.defaultSkillAnim, controllerScript.getArmyInfo(unitData.unitArmy).colorName, unitData.moveType, unitData.moveSound, unitData.emitsSmoke);
			// Self-lit units use their own light; all others take the current lightingTint, which
			// adjustLighting keeps updated.
			if (unitData.selfLight != null) {
				unitScript.selfLight(unitData.selfLight, unitData.selfLightAnim);
			} else {
				unitScript.applyTint(lightingTint);
			}
			if (unitData.moveType == "Open") {
				unitScript.setOpen(true);
			}

			// The data is registered on the space before the elevation checks.
			// isFlyOnlyObjAtCoords is given this unit's own ID, so it does not count the new unit
			// itself.
			units[spacePos].Add(unitData);	

			//Find out where to place the unit
			bool isFlying = unitData.isFlying(true);
			bool isBridge = false;
			if (unitData.category == "bridge") {
				isBridge = true;
			}
			int yToSpawnOn = getElevAtCoords(unitData.coords[0], unitData.coords[1], isFlying);
			Logger.Log("   placing " + unitData.getName() + " at elevation " + yToSpawnOn + "!");
			// A grounded, non-bridge unit sharing a space with a fly-only object is placed one
			// elevation level higher.
			if (!isBridge && !isFlying && isFlyOnlyObjAtCoords(unitData.coords[0], unitData.coords[1], unitData.uniqueID)) {
				yToSpawnOn += 1;
			}
			// Coordinates map to the centre of the space. For example, row 2, column 4, spaceSize
			// 1, elevation 3 and elevHeightUnit 0.5 give x 4.5, z 2.5 along back, and y 1.5.
			float placeAtX = (unitData.coords[1] * spaceSize) + (0.5f * spaceSize);
			float placeAtZ = (unitData.coords[0] * spaceSize) + (0.5f * spaceSize);
			float placeAtY = yToSpawnOn * elevHeightUnit;

			if (isBridge) {
				placeAtY -= 0.02f; //bridge units are shorter than other kinds of objects (because they're supposed to be stepped on), lower by 2cm to compensate (because other terrain sits on top of it at exactly 1.0)
			} else if (isUnitInLiquid(unitData)) {
				// Units in liquid sit one full elevation unit lower and are flagged as submerged.
				// The lookup by uniqueID relies on the object already being in unitObjects, which
				// happened above.
				placeAtY -= elevHeightUnit; //offset by 1 to get the right liquid height
				getUnitScript(unitData.uniqueID).submerged = true;
			}

			Logger.Log("   placeAtX = " + placeAtX + " , placeAtZ = " + placeAtZ + " , placeAtY = " + placeAtY + " (spaceSize = " + spaceSize + ")");
			terrain[spacePos].receiveStatModifiers(unitData.spaceEffects, unitData.uniqueID);
			unitInstance.transform.Translate(Vector3.right * placeAtX);
			unitInstance.transform.Translate(Vector3.back * placeAtZ);
			unitInstance.transform.Translate(Vector3.up * placeAtY);

		} else {
			Logger.Log("Error: spacePos " + spacePos + " is outside the range of units; units.Count = " + units.Count);
		}

		return unitScript;
	}

	/// <summary>
	/// Returns the requested [y, x] when it is spawnable. Otherwise it returns the nearest allowed
	/// space by distance, or null if none fits.
	/// </summary>
	private List<int> checkCoordsForSpawn(int y, int x, LoadedCharacter unitData) {
		
		List<int> result = new List<int>() {y, x};
		int spacePos = getVectorPosFromCoords(y, x);

		//Check first if a Character of this class is already here - is there any fade for it?
		if (!canUnitSpawnOnSpace(spacePos, unitData.category, unitData.moveType, unitData.isItemSack, unitData.unitArmy)) {
			Logger.Log("  uh oh--" + unitData.getName() + " can't spawn on " + y + " , " + x + "! searching for the closest alternative...");
		
			bool isFlying = unitData.isFlying(false);
			bool hybrid = false;
			if (unitData.isItemSack) {
				hybrid = true;
			}
			List<SpaceAndDist> activeSearchSpaces = new List<SpaceAndDist>();
			for (int i = 0; i < bFieldHeight; i++) { //Y
				for (int j = 0; j < bFieldWidth; j++) { //X
					// Every other space on the grid is a candidate, scored with
					// Util.getDistBetweenCoords from the requested space.
					if (i != y || j != x) { //Skip the target space (we already know it's occupied)
						SpaceAndDist latestEntry = new SpaceAndDist();
						latestEntry.spacePos = getVectorPosFromCoords(i, j);
						latestEntry.dist = Util.getDistBetweenCoords(y, x, i, j);
						latestEntry.elevDiff = getElevDiff(y, x, i, j);
						// Item sacks pay 2 per elevation level in distance instead of being
						// excluded, e.g. base distance 1 with elevDiff 2 scores 5.
						if (hybrid) { //Elevation has less of an effect on search if it's a Hybrid unit - a two-point rise is the same as one distance
							latestEntry.dist += latestEntry.elevDiff * 2;
						}
						// Units that neither fly nor are item sacks only consider spaces with
						// elevDiff below 2.
						if (isFlying || hybrid || latestEntry.elevDiff < 2) { //Flying & Hybrid units can spawn at other heights
							activeSearchSpaces.Add(latestEntry);
						}
					}
				}
			}

			// LINQ's OrderBy is stable, so spaces at equal distance keep their row-by-row scan
			// order and the first in that order wins.
			activeSearchSpaces = activeSearchSpaces.OrderBy(entry => entry.dist).ToList();
			bool foundClosestSpawnSpace = false;
			for (int i = 0; i < activeSearchSpaces.Count; i++) {
				foundClosestSpawnSpace = canUnitSpawnOnSpace (activeSearchSpaces[i].spacePos, unitData.category, unitData.moveType, unitData.isItemSack, unitData.unitArmy);
				if (foundClosestSpawnSpace) {
					result = getCoordsFromVectorPos(activeSearchSpaces[i].spacePos);
					Logger.Log("  found closest alternative spawn: " + result[0] + " , " + result[1] + "--" + activeSearchSpaces[i].dist + " space(s) away");
					break;
				}
			}
			if (!foundClosestSpawnSpace) {
				result = null; //No dice.
			}
		}
		
		return result;
	}

	/// <summary>
	/// Walls block every category except bridges. A category other than character, object or bridge
	/// never finds a space.
	/// </summary>
	private bool canUnitSpawnOnSpace(int spacePos, string category, string moveType, bool isItemSack, int unitArmy) {
		bool result = false;
		if (!isWallOnSpace(spacePos, true) || category == "bridge") { //cannot spawn a unit on a wall in fields--bridges are an exception
			if (category == "character") { //characters need their own space
				// A character needs a space with no other character and no object belonging to an
				// enemy of unitArmy.
				if (!isCharOnSpace(spacePos) && !isEnemyObjOnSpace(spacePos, unitArmy)) {
					result = true; //Found the space!
				}
			} else if (category == "object") { //objects can spawn on spaces with other objects.
				if (isItemSack) {
					if (isItemSackSpawnableSpace(spacePos)) {
						result = true;
					}
				} else if (!isObjOnSpace(spacePos, true)) {
					result = true; //Found the space!
				}
			} else if (category == "bridge") { //bridges need their own space, just like characters
				if (!isBridgeOnSpace(spacePos)) {
					result = true; //Found the space!
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Picks "Open" or "OpenAlt" after the sprite set. Vertical doors (sprite set containing
	/// "Vert") check the space one row above, other doors the space one column left, and a wall
	/// there selects "OpenAlt".
	/// </summary>
	private string determineDoorOpenPosition(LoadedCharacter unitData) {
		bool isVert = false;
		if (unitData.spriteSet.Contains("Vert")) {
			isVert = true;
		}
		string imgName = unitData.spriteSet + "Open";
		if (isVert) {
			if (isWallOnSpace(getVectorPosFromCoords(unitData.coords[0] - 1, unitData.coords[1]), false)) {
				imgName = unitData.spriteSet + "OpenAlt";
			}
		} else {
			if (isWallOnSpace(getVectorPosFromCoords(unitData.coords[0], unitData.coords[1] - 1), false)) {
				imgName = unitData.spriteSet + "OpenAlt";
			}
		}
		return imgName;
	}

	//Sent by spell effects
	public void adjustLighting(Color newTint) {
		// Self-lit units keep their own light. The tint is also stored so that units embodied
		// later start with it.
		Logger.Log("running adjustLighting() in BattlefieldScript; newTint = " + newTint);
		for (int i = 0; i < unitObjects.Count; i++) {
			UnitScript us = unitObjects[i].GetComponent<UnitScript>();
			if (!us.selfLit) {
				us.applyTint(newTint);
			}
		}
		lightingTint = newTint;
	}

	//Used to spawn control menu on unit
	public Transform getTransformFromCoords(int atCoordY, int atCoordX) {
		// Each call instantiates a new blank object under the battlefield at the centre of the
		// space, on its ground elevation. Its transform is returned, or null for off-grid
		// coordinates.
		Transform result = null;
		if (atCoordY >= 0 && atCoordY < bFieldHeight && atCoordX >= 0 && atCoordX < bFieldWidth) {
			GameObject bla = Instantiate(Resources.Load<GameObject>("Blank"), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
			bla.transform.SetParent(gameObject.transform);
			bla.transform.rotation = gameObject.transform.rotation;
			int spacePos = getVectorPosFromCoords(atCoordY, atCoordX);
			float placeAtX = (atCoordX * spaceSize) + (0.5f * spaceSize);
			float placeAtZ = (atCoordY * spaceSize) + (0.5f * spaceSize);
			float placeAtY = getElevOnSpace(spacePos, false) * elevHeightUnit;
			bla.transform.Translate(Vector3.right * placeAtX);
			bla.transform.Translate(Vector3.back * placeAtZ);
			bla.transform.Translate(Vector3.up * placeAtY);
			result = bla.transform;
		}
		return result;
	}

	//Turn a unit
	public void turnUnit(GameObject unitInstance, bool clockwise) {
		// Turns the unit one step in the given direction via Util.getTurnedFacing and applies the
		// new facing through UnitScript.setFacing.
		UnitScript us = unitInstance.GetComponent<UnitScript>();
		string newFacing = Util.getTurnedFacing(us.facing, clockwise);
		us.setFacing(newFacing, false);
	}

}
