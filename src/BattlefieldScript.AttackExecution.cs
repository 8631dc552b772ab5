using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class BattlefieldScript : MonoBehaviour {

	//------------------
	//  UNIT ACTIONS
	public void queueAttack(int atkY, int atkX, int attackerID, int cost, string direction, int baseDmg, int distPastMin, int attackerElev, List<List<string>> reticlePattern, bool displayDmg, int ignoreStatFXRes, Attack skillData, List<List<int>> chargePath, bool atkSurvivesDeath = false) {
		Logger.Log("_______________________________________");
		Logger.Log("running queueAttack() for unit " + attackerID + " skill " + skillData.skillName + "; " + skillData.statusEffects.Count + " statusEffects; stopsCounters = " + skillData.stopsCounters);

		// Only Move skills are recorded for undo, and this must happen before Drain and facing
		// alter the unit.
		if (skillData.element == "Move")
			addToUndoStack(getUnitDataFromUniqueID(attackerID));

		// drain stat of attacker
		setStat(attackerID, "Drain", "+", cost);
		setFacing(attackerID, direction);

		LoadedCharacter attackerData = getUnitDataFromUniqueID(attackerID);

		AttackInfo atkInfo = Util.copySkillDataToAttackInfo(skillData);
		atkInfo.attackerID = attackerID;
		atkInfo.baseDmg = baseDmg;
		atkInfo.cost = cost;
		atkInfo.allowDmgPopup = displayDmg;
		atkInfo.survivesDeath = atkSurvivesDeath;
		atkInfo.distPastMin = distPastMin;
		atkInfo.originElev = attackerElev;
		atkInfo.direction = direction;
		atkInfo.ignoreStatFXRes = ignoreStatFXRes;

		// moved below the copySkillDataToAttackInfo() function so that the dependsUpon tag works properly
		atkInfo.centeredOnCoords = new List<int> {atkY, atkX};
		// This stores the attacker's coords list itself. The attacker's position when FX play
		// later depends on whether that list is replaced or changed in place.
		atkInfo.attackerCoords = attackerData.coords;

		atkInfo.hittingSpaces = getReticlePositions(atkY, atkX, reticlePattern.Count, reticlePattern);

		atkInfo.selfMovePath = chargePath;	// only for skills that move the attacker, in which case is itinerary of spaces attacker moves through

		// search for ModSkillSFX tags
		bool skillHadTag = false;
		// Tags keyed to the skill's own name take precedence. Tags on the dependsUpon skill are
		// used only when none exist for the skill itself.
		if (attackerData.hasTag("ModSkillSFX", skillData.skillName, "", false)) {
			List<UnitTag> tags = attackerData.getTags("ModSkillSFX", skillData.skillName);
			Logger.Log(" detected " + tags.Count + " ModSkillSFX tag(s) for skill " + skillData.skillName + "!");
			for (int i=0; i < tags.Count; i++) {
				Logger.Log("   adding sfx " + tags[i].stringProperty + " to skill's existing " + atkInfo.statusEffects.Count + " status effects");
				atkInfo.statusEffects.Add(Util.getStatusEffect(tags[i].stringProperty));
				skillHadTag = true;
			}
		} else if (skillData.dependsUpon.Length > 0 && attackerData.hasTag("ModSkillSFX", skillData.dependsUpon, "", false)) {
			List<UnitTag> tags = attackerData.getTags("ModSkillSFX", skillData.dependsUpon);
			Logger.Log(" detected " + tags.Count + " ModSkillSFX tag(s) for dependsUpon skill " + skillData.skillName + "!");
			for (int i=0; i < tags.Count; i++) {
				Logger.Log("   adding sfx " + tags[i].stringProperty + " to skill's existing " + atkInfo.statusEffects.Count + " status effects");
				atkInfo.statusEffects.Add(Util.getStatusEffect(tags[i].stringProperty));
				skillHadTag = true;
			}
		}
		if (!skillHadTag)
			Logger.Log(" no ModSkillSFX tags applicable to skill " + skillData.skillName + " here");

		// search for ModSkillKnockback tags
		if (attackerData.hasTag("ModSkillKnockback", skillData.skillName, "", false)) {
			Logger.Log(" detected ModSkillKnockback tag(s)! checking to see if base knockback of " + atkInfo.knockback + " is modified");
			// The dependsUpon name is passed along so its knockback tags can apply too. The
			// knockback check below uses the possibly modified value.
			atkInfo.knockback = Util.modifyIntegerFromTag(atkInfo.knockback, "ModSkillKnockback", skillData.skillName, skillData.dependsUpon, attackerData);
		}
		// The impact damage limit is computed only when knockback is nonzero after tag
		// modification.
		if (atkInfo.knockback != 0)
			atkInfo.calculateImpactDamageLimit(skillData, attackerData.baseStats["Strength"], attackerData.baseStats["Psy"], attackerData.stats["Strength"], attackerData.stats["Psy"]);

		atkInfo.buildFXList(skillData.soundAndFXString);

		attacksQueued.Add( atkInfo );
		Logger.Log("     ===>  " + atkInfo.name + " deals " + atkInfo.baseDmg + " base " + atkInfo.element + " dmg facing " + atkInfo.direction + "; attacksQueued.Count now = " + attacksQueued.Count);
	}

	public void checkAttacks() {
		Logger.Log("_______________________________________");
		Logger.Log("running checkAttacks() in BattlefieldScript; attacksQueued.Count = " + attacksQueued.Count);

		// StopCoroutine given a fresh enumerator does not stop a waitToCheckAttacks already
		// running.
		StopCoroutine(waitToCheckAttacks());

		if (attacksQueued.Count > 0) {
			controllerScript.showTextOverlay(attacksQueued[0].name);

			// run an animation on the attacker based on name of attack, if animation exists
			string animName;
			if (attacksQueued[0].animName.Length > 0) {
				animName = attacksQueued[0].animName;
			} else {
				animName = attacksQueued[0].name;
			}
			GameObject attackerObject = getUnitObject(attacksQueued[0].attackerID);
			if (attackerObject != null) {
				attackerObject.GetComponent<UnitScript>().newAnim(animName, false, true, attacksQueued[0].dependsUpon);
			}

			Logger.Log("   determining spaces hit by next queued attack, " + attacksQueued[0].name + "; " + attacksQueued[0].hittingSpaces.Count + " total. stopsCounters? " + attacksQueued[0].stopsCounters);
			LoadedCharacter attackerData = getUnitDataFromUniqueID(attacksQueued[0].attackerID);

			DialogueInfo dInfo = controllerScript.formatDialogueInfo(new Dialogue(), attackerData, null);
			dInfo.atkY = attacksQueued[0].centeredOnCoords[0];
			dInfo.atkX = attacksQueued[0].centeredOnCoords[1];

			bool attackHitAnyone = false;
			for (int i=0; i < attacksQueued[0].hittingSpaces.Count; i++) {
				int spacePos = attacksQueued[0].hittingSpaces[i];

				// Create and Move spaces are resolved in coroutines and never roll to hit. Only
				// other elements clear the undo stack.
				if (attacksQueued[0].element == "Create") {
					attackHitAnyone = true;
					StartCoroutine(waitToCreate(attackerData, spacePos, dInfo));
				} else if (attacksQueued[0].element == "Move") {
					attackHitAnyone = true;
					StartCoroutine(waitToMoveSkill(attackerData, spacePos, attacksQueued[0], dInfo));
				} else {
					clearUndoStack();	// else clear undo stack since any move attack we process now can no longer be undone

					// get list of people who will be hit on that space
					bool checkAttack = applyAttackAt(attacksQueued[0].attackerID, spacePos, 0);

					if (checkAttack)
						attackHitAnyone = true;
				}
			}

			if (attackHitAnyone)
				checkForEquipmentDegradation(attackerData, attacksQueued[0]);

			// check for any fx (VFX or SFX) to play based on this attack, stick in queue
			queueAttackFX(attacksQueued[0].fxList, attackHitAnyone);

			// no one was knocked back, so after a delay, remove this attack from the queue and proceed to the next attack
			if (unitsBeingMoved.Count == 0 && unitsBeingKnockedBack.Count == 0) {
				Logger.Log("   unitsBeingMoved.Count = " + unitsBeingMoved.Count + "; no one's been knocked back. about to initiate waitToConcludeAttack() coroutine");
				waitToConcludeAttackRoutines.Add(StartCoroutine(waitToConcludeAttack(howLongToWaitForConclusion())));
			}
		} else {
			// no more attacks to process according attacksQueued list! back to action phase

			Logger.Log("   no more attacks queued! checking for any queued dialogue before ending combat sequence; " + controllerScript.getDialogueQueueCount() + " dialogues found");

			// Queued dialogue runs first. Damage, deaths, experience and the camera are handled
			// only once no dialogue remains.
			if (controllerScript.getDialogueQueueCount() > 0) {
				controllerScript.checkDialogueQueue();
			} else {
				if (damageQueued.Count > 0) {
					processDamageQueue();
				}
				processDeathsQueue();
				distributeExperience();

				Logger.Log("   combatZoomTriggered = " + combatZoomTriggered);
				if (combatZoomTriggered) {
					StartCoroutine(waitToZoomOut());
				} else {
					doneAnimatingCamera();
					StartCoroutine(waitToEndCombatSequence());
				}
			}
		}
	}

	// applies durability damage to the equipment granting the used skill (or the skill it depends upon)
	void checkForEquipmentDegradation(LoadedCharacter unitData, AttackInfo attackInfo) {
		Logger.Log("running checkForEquipmentDegradation() in BattlefieldScript");

		List<Item> eligibleEquipment = unitData.getEquipmentGranting(attackInfo.name);

		// if no attackName equipment found, look for dependsUpon name equipment, which will degrade instead
		if (eligibleEquipment.Count == 0 && attackInfo.canDegradeWeapon) {
			eligibleEquipment = unitData.getEquipmentGranting(attackInfo.dependsUpon);
		}

		if (eligibleEquipment.Count > 0) {
			for (int i=0; i < eligibleEquipment.Count; i++) {
				degradeItem(unitData, eligibleEquipment[i], 1);
			}
		}
	}

	void queueAttackFX(List<VFXSFX> fxList, bool attackHitAnyone) {
		Logger.Log("running queueAttackFX() in BattlefieldScript; new attack's fxList contains " + fxList.Count + " effects; attackHitAnyone = " + attackHitAnyone);

		for (int i=0; i < fxList.Count; i++) {
			// Sound effects and effects without showOnlyIfHit are always queued. Hit-only VFX are
			// dropped on a miss.
			if (attackHitAnyone || !fxList[i].showOnlyIfHit || !fxList[i].isVFX) {
				Logger.Log("   adding " + fxList[i].name + ", with onTime value of " + fxList[i].onTime + " and onVFXDeath of " + fxList[i].onVFXDeath);
				fxQueued.Add(fxList[i]);
			}
		}
	}

	void playAttackFX(VFXSFX fxToPlay) {
		Logger.Log("running playAttackFX() in BattlefieldScript; playing " + fxToPlay.name + "!");

		// check if SFX or VFX
		if (!fxToPlay.isVFX) {
			Logger.Log("   is SFX");
			playSound(fxToPlay.name);
		} else {
			Logger.Log("   ============================================================");
			Logger.Log("   is VFX; refName = " + fxToPlay.refName + "; placementRule = " + fxToPlay.placementRule + "!");

			// use placement rule to determine where / how to place this effect
			if (fxToPlay.placementRule == "OnTargets") {
				// The spaces are walked from last to first, which sets the order VFX are created
				// on the targets.
				for (int i = fxToPlay.hittingSpaces.Count-1; i >= 0; i--) {
					List<int> coords = getCoordsFromVectorPos(fxToPlay.hittingSpaces[i]);
					createVFX( coords[0], coords[1], fxToPlay.frontBackOffset, fxToPlay.leftRightOffset, fxToPlay.heightOffset, fxToPlay.name, fxToPlay.type, fxToPlay.refName, fxToPlay.facing, fxToPlay.glowColor, -1, -1, false, fxToPlay.animScale );
				}
			} else if (fxToPlay.placementRule == "OnSelf") {
				createVFX( fxToPlay.attackerCoords[0], fxToPlay.attackerCoords[1], fxToPlay.frontBackOffset, fxToPlay.leftRightOffset, fxToPlay.heightOffset, fxToPlay.name, fxToPlay.type, fxToPlay.refName, fxToPlay.facing, fxToPlay.glowColor, -1, -1, false, fxToPlay.animScale );
			} else if (fxToPlay.placementRule == "OnCenter") {
				createVFX( fxToPlay.centeredOnCoords[0], fxToPlay.centeredOnCoords[1], fxToPlay.frontBackOffset, fxToPlay.leftRightOffset, fxToPlay.heightOffset, fxToPlay.name, fxToPlay.type, fxToPlay.refName, fxToPlay.facing, fxToPlay.glowColor, -1, -1, false, fxToPlay.animScale );

			} else if (fxToPlay.placementRule == "TowardTargets") {
				for (int i = fxToPlay.hittingSpaces.Count-1; i >= 0; i--) {
					List<int> coords = getCoordsFromVectorPos(fxToPlay.hittingSpaces[i]);
					Logger.Log("     target spacePos " + fxToPlay.hittingSpaces[i] + " = " + coords[0] + " , " + coords[1]);
					createVFX( fxToPlay.attackerCoords[0], fxToPlay.attackerCoords[1], fxToPlay.frontBackOffset, fxToPlay.leftRightOffset, fxToPlay.heightOffset, fxToPlay.name, fxToPlay.type, fxToPlay.refName, fxToPlay.facing, fxToPlay.glowColor, coords[0], coords[1], false, fxToPlay.animScale );
				}
			} else if (fxToPlay.placementRule == "TowardCenter") {
				createVFX( fxToPlay.attackerCoords[0], fxToPlay.attackerCoords[1], fxToPlay.frontBackOffset, fxToPlay.leftRightOffset, fxToPlay.heightOffset, fxToPlay.name, fxToPlay.type, fxToPlay.refName, fxToPlay.facing, fxToPlay.glowColor, fxToPlay.centeredOnCoords[0], fxToPlay.centeredOnCoords[1], false, fxToPlay.animScale );

			} else if (fxToPlay.placementRule == "Forward") {
				createVFX( fxToPlay.attackerCoords[0], fxToPlay.attackerCoords[1], fxToPlay.frontBackOffset, fxToPlay.leftRightOffset, fxToPlay.heightOffset, fxToPlay.name, fxToPlay.type, fxToPlay.refName, fxToPlay.facing, fxToPlay.glowColor, fxToPlay.centeredOnCoords[0], fxToPlay.centeredOnCoords[1], true, fxToPlay.animScale );
			}

		}
	}

	void checkAttackFX() {
		if (fxQueued.Count > 0) {
			bool playedFX = false;

			// Iterating backwards lets entries be removed without skipping the next one.
			for (int i=fxQueued.Count-1; i >= 0; i--) {
				// play any fx whose timer has reached its trigger time
				if ( fxQueued[i].updateTimer() ) {
					// play it
					Logger.Log("running checkAttackFX() in BattlefieldScript; playing " + fxQueued[i].name + " at " + fxQueued[i].timeCounter + " with onTime trigger " + fxQueued[i].onTime);
					playedFX = true;
					playAttackFX( fxQueued[i] );

					// remove it from queue
					fxQueued.RemoveAt(i);
				}
			}
		}
	}

	public void triggerAttackFX(string deadFXRefName) {
		if (deadFXRefName.Length > 0) {
			Logger.Log("  running triggerAttackFX() in BattlefieldScript; deadFXRefName = " + deadFXRefName);
			for (int i=fxQueued.Count-1; i >= 0; i--) {
				// The length check keeps FX with no onVFXDeath name from firing.
				if (fxQueued[i].onVFXDeath.Length > 0 && fxQueued[i].onVFXDeath == deadFXRefName) {
					// play it
					playAttackFX( fxQueued[i] );

					// remove it from queue
					fxQueued.RemoveAt(i);
				}
			}
		}
	}

	// applies damage and pop ups of attack[queuedAtk] to all loadedCharacters in units list at space spacePos.
	// returns bool representing whether an attack hit anything valid
	public bool applyAttackAt(int attackerID, int spacePos, int queuedAtk) {
		Logger.Log("_______________________________________");
		Logger.Log("running applyAttackAt( " + spacePos + " ) in BattlefieldScript; attackerID = " + attackerID + ";" + units[spacePos].Count + " units on space, atk's pos in attacksQueued = " + queuedAtk + "; attacksQueued.Count = " + attacksQueued.Count);

		// get list of units on that space pos
		List<LoadedCharacter> unitsOnSpace = units[spacePos];

		bool attackHitAnyone = false;

		// re-order units on the space to ensure characters are targeted first, objects second, bridges third, item sacks last
		List<SortableListEntry> sortedList = new List<SortableListEntry>();
		for (int i=0; i < unitsOnSpace.Count; i++) {
			LoadedCharacter unitData = unitsOnSpace[i];
			SortableListEntry tempEntry = new SortableListEntry();
			tempEntry.unitData = unitData;
			if (unitData.category == "character") {
				tempEntry.val = 0;
				sortedList.Add(tempEntry);
			} else if (unitData.category == "object") {
				if (!unitData.isItemSack)
					tempEntry.val = 1;
				else
					tempEntry.val = 3;		// loot trail item sacks last
				sortedList.Add( tempEntry );
			} else if (unitData.category == "bridge") {
				tempEntry.val = 2;
				sortedList.Add( tempEntry );
			}
		}	// end for i : sortedList.Count
		// OrderBy is a stable sort, so units with the same priority keep their order on the space.
		// Units of any other category are not added and cannot be hit.
		sortedList = sortedList.OrderBy( entry => entry.val ).ToList();


		// determine how many units the attack can hit at that space
		int numUnitsHitAtOnce = 1;
		if (attacksQueued[queuedAtk].element == "Explosive")
			numUnitsHitAtOnce = 99;

		LoadedCharacter attackerData = getUnitDataFromUniqueID(attackerID);

		// hit each unit with the attack
		for (int i=0; i < numUnitsHitAtOnce; i++) {
			if (i < sortedList.Count) {
				LoadedCharacter targetData = sortedList[i].unitData;

				// if attacker or target possesses Pursue tag, and target's a non-ally CHARACTER, remove Passive and Immobile tags
				if (!isAnAlly(attackerData.unitArmy, targetData.unitArmy) && targetData.category == "character") {
					if (attackerData.hasTag("Pursue", "", "", true)) {
						Logger.Log("   unit " + attackerID + " has Pursue tag and is using skill on non-ally character " + targetData.getName() + "! preparing to remove any Passive tags from attacker");
						controllerScript.removeTagFromUnit(attackerData, "Passive");
						controllerScript.removeTagFromUnit(attackerData, "Immobile");
					}
					if (targetData.hasTag("Pursue", "", "", true)) {
						Logger.Log("   non-ally character using skill on " + targetData.getName() + " and " + targetData.getName() + " has Pursue tag! preparing to remove any Passive tags from target");
						controllerScript.removeTagFromUnit(targetData, "Passive");
						controllerScript.removeTagFromUnit(targetData, "Immobile");
					}
				}

				if (checkForHit(attackerID, targetData, spacePos, queuedAtk)) {
					Logger.Log("   attack will hit unit " + targetData.uniqueID + " on space " + spacePos + "! stops counters? " + attacksQueued[queuedAtk].stopsCounters);
					attackHitAnyone = true;	// if this turns out of false, it means the attack didn't hit anyone (didn't even apply a skill's SFX status effect that won't hurt anyone)

					// reflexes check - call useReflexes if applicable
					bool reflexesUsed = false;
					// Reflexes can trigger only when the attack gets stab text (a back or side
					// hit) and the target still has Reflexes left.
					if (Util.getStabText(attackerData, attacksQueued[queuedAtk].direction, attacksQueued[queuedAtk].backstabMultiplier, attacksQueued[queuedAtk].sidestabMultiplier, targetData).Length > 0 && targetData.getReflexes() > 0) {
						reflexesUsed = useReflexes(attacksQueued[queuedAtk].attackerID, targetData, spacePos);
					}

					// apply height difference bonus
					int heightDif = 0;
					// An origin elevation of -99 or lower means no height bonus, so heightDif
					// stays 0.
					if (attacksQueued [queuedAtk].originElev > -99) {
						heightDif = attacksQueued[queuedAtk].originElev - getElevOnSpace(spacePos);
					}

					// calculate damage this target will take
					DamageInfo dmgInfo = new DamageInfo();
					dmgInfo.targetID = targetData.uniqueID;
					dmgInfo.attackerID = attackerID;
					dmgInfo.amount = Util.calculateDamage(attacksQueued[queuedAtk].baseDmg, attacksQueued[queuedAtk].distPastMin, heightDif, Util.convertAttackInfoToSkillData(attacksQueued[queuedAtk]), attackerData, targetData, terrain[spacePos].getStatModifiersForUnit(targetData.uniqueID), attacksQueued[queuedAtk].direction, attacksQueued[queuedAtk].grantsStatus("Heavy") );
					dmgInfo.fromQueuedAttack = queuedAtk;
					dmgInfo.skillName = attacksQueued[queuedAtk].name;
					dmgInfo.element = attacksQueued[queuedAtk].element;
					dmgInfo.affects = attacksQueued[queuedAtk].affects;
					dmgInfo.particles = attacksQueued[queuedAtk].particles;
					dmgInfo.hitStaggerDir = attacksQueued[queuedAtk].direction;
					dmgInfo.allowDmgPopup = attacksQueued[queuedAtk].allowDmgPopup;
					dmgInfo.shakeDuration = attacksQueued[queuedAtk].shakeDuration;
					dmgInfo.shakeMagnitude = attacksQueued[queuedAtk].shakeMagnitude;
					dmgInfo.statusEffects = attacksQueued[queuedAtk].statusEffects;
					dmgInfo.ignoreStatFXRes = attacksQueued[queuedAtk].ignoreStatFXRes;
					int totalBonusDmgAmt = 0;

					List<DamageInfo> bonusDamageElements = new List<DamageInfo>();

					// add bonus damage elements
					List<BonusDmg> gotBonusDmg = getBonusDmgForAttack(attackerData, attacksQueued[queuedAtk]);
					if ( gotBonusDmg.Count > 0 ) {
						for (int b=0; b < gotBonusDmg.Count; b++) {
							Logger.Log("   got data for bonus damage: " + gotBonusDmg[b].amt.ToString() + ", " + gotBonusDmg[b].element);

							int thisAmt = gotBonusDmg[b].amt;
							string thisElement = gotBonusDmg[b].element;

							// convert atkInfo to a new skillData following this element
							Attack oldData = Util.convertAttackInfoToSkillData( attacksQueued[queuedAtk] );
							oldData.element = thisElement;

							DamageInfo bonusDmgInfo = new DamageInfo();
							bonusDmgInfo.targetID = targetData.uniqueID;
							bonusDmgInfo.attackerID = attackerID;
							// Bonus elements ignore distance, height and direction. Only the
							// element is swapped in a copy of the skill data.
							bonusDmgInfo.amount = Util.calculateDamage(thisAmt, 0, 0, oldData, attackerData, targetData, terrain[spacePos].getStatModifiersForUnit(targetData.uniqueID), "", attacksQueued[queuedAtk].grantsStatus("Heavy") );
							bonusDmgInfo.fromQueuedAttack = queuedAtk;
							bonusDmgInfo.element = thisElement;
							bonusDmgInfo.affects = attacksQueued[queuedAtk].affects;
							bonusDmgInfo.particles = attacksQueued[queuedAtk].particles;
							bonusDmgInfo.allowDmgPopup = attacksQueued[queuedAtk].allowDmgPopup;
							bonusDmgInfo.shakeDuration = attacksQueued[queuedAtk].shakeDuration;
							bonusDmgInfo.shakeMagnitude = attacksQueued[queuedAtk].shakeMagnitude;
							bonusDmgInfo.ignoreStatFXRes = attacksQueued[queuedAtk].ignoreStatFXRes;

							bonusDamageElements.Add(bonusDmgInfo);

							totalBonusDmgAmt += bonusDmgInfo.amount;
						}	// end for b : gotBonusDmg.Count

						// This branch runs only when gotBonusDmg has entries, so one item is
						// always added per entry and this null assignment is never reached.
						if (bonusDamageElements.Count == 0)
							bonusDamageElements = null;

					}

					// include actions requiring scripts
					if (attacksQueued[queuedAtk].runsScripts != null && attacksQueued[queuedAtk].runsScripts.Count > 0) {
						Logger.Log("     found " + attacksQueued[queuedAtk].runsScripts.Count + " scripts attached to skill--running now!");
						DialogueInfo dInfo = controllerScript.formatDialogueInfo(new Dialogue(), attackerData, targetData);
						dInfo.dmgAmt = dmgInfo.amount;

						ActionRunner.resetExecutionTimer();
						controllerScript.runScripts( attacksQueued[queuedAtk].runsScripts, dInfo );
					}

					// reflexes popup if used
					if (reflexesUsed) {
						List<string> reflexesPopup = new List<string>();
						reflexesPopup.Add("Reflexes!");	// initial text
						reflexesPopup.Add("PopUp3D");	// text, animation
						reflexesPopup.Add("yellow");	// text, version (black or yellow)
						dmgInfo.popups.Add(reflexesPopup);
					}

					// add stab text if applicable
					if (targetData.uniqueID != attackerID) {
						bool addStabText = true;

						// don't add stab text for Shield skill unless its total amount is negative
						if (attacksQueued[queuedAtk].element == "Shield" && dmgInfo.amount+totalBonusDmgAmt >= 0)
							addStabText = false;

						if (addStabText) {
							string stabText = Util.getStabText( attackerData, attacksQueued[queuedAtk].direction, attacksQueued[queuedAtk].backstabMultiplier, attacksQueued[queuedAtk].sidestabMultiplier, targetData );
							if (stabText.Length > 0) {
								List<string> stabPopup = new List<string>();
								stabPopup.Add(stabText);
								stabPopup.Add("PopUp3D");
								stabPopup.Add("yellow");
								dmgInfo.popups.Add(stabPopup);
							}
						}	// end if addStabText
					}

					damageQueued.Add(dmgInfo);
					Logger.Log("     total damage to deal to char " + targetData.uniqueID + ": " + dmgInfo.amount);

					// add any bonus damage to the damageQueue after the main damage--it needs to come after if, like "Shield", it would add stab text depending on final value of the damage
					if (bonusDamageElements != null) {
						for (int b=0; b < bonusDamageElements.Count; b++) {
							// Bonus damage goes to the front of damageQueued and main damage to
							// the back. Each later bonus entry is inserted before earlier ones, so
							// their relative order reverses.
							damageQueued.Insert(0, bonusDamageElements[b]);
							Logger.Log("     bonus " + bonusDamageElements[b].element + " damage to deal to char " + targetData.uniqueID + ": " + bonusDamageElements[b].amount);
						}	// end for b : bonusDamageElements.Count
					}

					// heal self if applicable
					if (attacksQueued[queuedAtk].selfHeal != 0f) {
						DamageInfo selfDmgInfo = new DamageInfo();
						selfDmgInfo.targetID = attackerID;
						selfDmgInfo.attackerID = -1;
						// Heal equals damage dealt times selfHeal, with the sign flipped. For
						// example, dmgInfo.amount -20 with selfHeal 0.5 gives +10 health for the
						// attacker. Bonus damage is not included.
						selfDmgInfo.amount = Mathf.RoundToInt( attacksQueued[queuedAtk].selfHeal * dmgInfo.amount * -1 );	// dmgInfo.amount is a negative number; account for a potential negative value for selfHeal property of attack
						selfDmgInfo.fromQueuedAttack = -1;
						selfDmgInfo.element = "UnaffectedByResistance";
						selfDmgInfo.affects = "Health";
						damageQueued.Add(selfDmgInfo);
						Logger.Log("     self-heal effect on attacker, unit " + attackerID + ": " + selfDmgInfo.amount);
					}
					// refresh self if applicable
					if (attacksQueued[queuedAtk].selfFocus != 0f) {
						DamageInfo selfDmgInfo = new DamageInfo();
						selfDmgInfo.targetID = attackerID;
						selfDmgInfo.attackerID = -1;
						// Same sign rule as self-heal, applied to Energy. For example, -20 damage
						// with selfFocus 0.25 gives +5.
						selfDmgInfo.amount = Mathf.RoundToInt( attacksQueued[queuedAtk].selfFocus * dmgInfo.amount * -1 ); // dmgInfo.amount is a negative number; account for a potential negative value for selfFocus property of attack
						selfDmgInfo.fromQueuedAttack = -1;
						selfDmgInfo.element = "UnaffectedByResistance";
						selfDmgInfo.affects = "Energy";
						damageQueued.Add(selfDmgInfo);
						Logger.Log("     self-focus effect on attacker, unit " + attackerID + ": " + selfDmgInfo.amount);
					}
				}

			}	// end if i < sortedList.Count
		}	// end for i = numUnitsHitAtOnce

		// if attack skill was Cold and space targeted was Water (water that isn't a bridge), attack always hits (to cause watertragedy animation in createVFX() function)
		if (attacksQueued[queuedAtk].element == "Cold" && terrain[spacePos].description == "Water" && !isBridgeOnSpace(spacePos)) {
			attackHitAnyone = true;
		}

		return attackHitAnyone;
	}

	bool useReflexes(int attackerID, LoadedCharacter targetData, int spacePos) {
		bool reflexesUsed = false;

		// lookup coords of attack
		List<int> atkCoords = getCoordsFromVectorPos( getVectorPosFromUniqueID(attackerID) );
		// determine opposite facing of planned attack as relative to targetData
		string oppFacing = Util.getFacingDirectionFromCoords(targetData.coords[0], targetData.coords[1], atkCoords[0], atkCoords[1], false);
		// When the direction cannot be resolved ("None"), the target does not turn and Reflexes is
		// neither spent nor reported.
		if (oppFacing != "None") {
			// turn this targetData to face attacker
			GameObject unitObject = unitObjects[getUnitObjectPos(targetData.uniqueID)];
			faceUnit(unitObject.GetComponent<UnitScript>(), targetData.uniqueID, oppFacing);

			// make sure this unit being hit knows this turn it used up its Reflexes ability
			int targetIndex = getUnitFromUnitsSpace(spacePos, targetData.uniqueID);
			// The counter is raised on the entry in units[spacePos] found by uniqueID, not on
			// targetData directly.
			units[spacePos][targetIndex].stats["Reflexes Used"]++;

			reflexesUsed = true;
		}

		return reflexesUsed;
	}

	// returns a list of status effects that reflects the ones that were applied against a particular target
	List<StatusEffect> checkForStatusEffectsHit(List<StatusEffect> statusEffectsOfSkill, string atkElement, LoadedCharacter targetData, int ignoreRes = 0, int attackerAccuracy = 100) {
		Logger.Log("running checkForStatusEffectsHit()");
		List<StatusEffect> fxHit = new List<StatusEffect>();

		// Only accuracy above 100 helps, at half rate. For example, accuracy 140 gives +20 and
		// accuracy 90 gives 0.
		int accBonus = Mathf.RoundToInt((attackerAccuracy - 100) * 0.5f);	// let accuracy influce affliction Hit Chance by 50%
		if (accBonus < 0)
			accBonus = 0;

		int vPos = getVectorPosFromUniqueID( targetData.uniqueID );

		for (int i=0; i < statusEffectsOfSkill.Count; i++) {
			if (!Util.isStringInList(targetData.statFXImmunities, statusEffectsOfSkill[i].name)) {

				// The roll is taken in the range 0 to 100, and an effect lands only if the roll is
				// below the modified chance. Immune effects are skipped before any roll.
				int randAtkFXRoll = Util.getRandomInt(0, 100);
				int hitChance = statusEffectsOfSkill[i].baseChance;
				Logger.Log("   checking to see if " + statusEffectsOfSkill[i].name + " hits; base hit chance of " + hitChance);

				// apply any space modifiers if applicable
				List<SpaceStatMod> modifiers = new List<SpaceStatMod>();
				// This guard keeps a missing unit (vPos -1) from indexing the terrain, and leaves
				// no space modifiers in that case.
				if (vPos > -1 && vPos < terrain.Count) {
					modifiers = terrain[vPos].getStatModifiersForUnit(targetData.uniqueID);
				}

				// apply any affliction resistance of target, as well as attacker's ignore status
				hitChance = (int) Util.applyResistance(hitChance, atkElement, ignoreRes, targetData, modifiers);
				// apply any accuracy influence
				hitChance += accBonus;

				Logger.Log("      ignoreRes = " + ignoreRes + "; hitRoll = " + randAtkFXRoll + ", hit chance modified by resistance = " + hitChance);

				if (randAtkFXRoll < hitChance) {
					fxHit.Add(statusEffectsOfSkill[i]);
					Logger.Log("   " + statusEffectsOfSkill[i].name + " hits! lasts " + statusEffectsOfSkill[i].length);
				} else {
					Logger.Log("   " + statusEffectsOfSkill[i].name + " does not hit (it must roll beneath hit chance)!");
				}
			} else {
				Logger.Log("   target is immune to " + statusEffectsOfSkill[i].name + "!");
			}
		}	// end for i : statusEffectsOfSkill.Count

		return fxHit;
	}

	bool checkForHit(int attackerID, LoadedCharacter targetData, int spacePos, int queuedAtk) {
		bool hits = false;

		bool alliedTarget = false;

		string element = attacksQueued[queuedAtk].element;
		int atkAccuracy = 100;
		Logger.Log("running checkForHit() to see if attack " + queuedAtk + " hits spacePos " + spacePos);
		// if there is an attacker, use its accuracy and coords
		List<int> atkCoords = new List<int> {0, 0};
		if (attackerID > -1) {
			LoadedCharacter attackerData = getUnitDataFromUniqueID(attackerID);
			int attackerVectorPos = getVectorPosFromCoords(attackerData.coords[0], attackerData.coords[1]);
			atkCoords = new List<int> { attackerData.coords[0], attackerData.coords[1] };
			atkAccuracy = Util.getSkillAccuracy(attacksQueued[queuedAtk].name, attackerData, terrain[attackerVectorPos].getStatModifiersForUnit(attackerData.uniqueID));
			// Same-army targets are treated as allied only for non-damaging skills (baseDmg <= 0)
			// or skills with knockback. Such skills cannot miss or be blocked.
			if (attackerData.unitArmy == targetData.unitArmy) {
				if (attacksQueued[queuedAtk].baseDmg <= 0 || attacksQueued[queuedAtk].knockback != 0)
					alliedTarget = true;
			}
		}

		int targetDodge = 0;
		// Any of these statuses zeroes dodge. Otherwise dodge is read with TryGetValue, so a unit
		// without a Dodge stat gets 0.
		if (targetData.hasStatus("Slowed") || targetData.hasStatus("Blinded") || targetData.hasStatus("Immobilized") || targetData.hasStatus("Stunned") || targetData.hasStatus("Frozen")) {
			targetDodge = 0;
		} else {
			targetData.stats.TryGetValue("Dodge", out targetDodge);
		}

		if (element != "Create") {	// Create element always hits, so skip all this

			// Hit calculation
			int atkLowerLimit = atkAccuracy;
			int atkUpperLimit = 0;
			if (atkLowerLimit < 100) {
				atkUpperLimit = atkLowerLimit - 100;
			}
			// Rolls between accuracy minus 100 and accuracy, so the die always spans 100 values.
			// For example, accuracy 80 rolls in [-20, 80) and accuracy 130 rolls in [0, 130). Only
			// sub-100 accuracy can produce a negative roll, which is reported as "Missed!".
			int atkRoll = Util.getRandomInt(atkUpperLimit, atkLowerLimit);	// for a 100-sided die

			Logger.Log("   accuracy is " + atkAccuracy + ", targetDodge is " + targetDodge + ", atkRoll is " + atkRoll);

			// Shield, Mental and allied-target attacks skip the dodge test. Their roll still has
			// dodge subtracted, so it may go negative before the block test below, which they also
			// skip.
			if (atkRoll >= targetDodge || element == "Shield" || element == "Mental" || alliedTarget) {
				// After this the roll measures the margin over dodge, and the block test compares
				// that margin against the Defending power.
				atkRoll -= targetDodge;

				// check if target is defending
				int defPower = targetData.getStatusEffectPower( "Defending" );
				// Defending has no effect when the attack travels the way the target is facing,
				// i.e. the attack comes from behind.
				if (targetData.facing == attacksQueued[queuedAtk].direction)
					defPower = 0;

				if (atkRoll >= defPower || defPower <= 0 || element == "Shield" || element == "Mental" || alliedTarget) {
					hits = true;

					// process knockback value upon hit
					int knockback = attacksQueued[queuedAtk].knockback;
					// A target with zero pushability is never queued for knockback. Entries added
					// to unitsBeingKnockedBack make checkAttacks skip its own conclusion timer.
					if ( knockback != 0 && targetData.getPushability() > 0 ) {
						Logger.Log("   knockback detected; value: " + knockback);
						unitsBeingKnockedBack.Add( targetData.uniqueID );	// queue it for knock back
						StartCoroutine(waitToKnockback( targetData, spacePos, attacksQueued[queuedAtk] ));
					}
					
				} else if (atkRoll <= defPower) {

					// block the impact to display result
					float dodgeDelay = attacksQueued[0].impactTiming - 0.5f;
					if (dodgeDelay < 0)
						dodgeDelay = 0f;

					StartCoroutine( waitToDodge ( dodgeDelay, targetData, attacksQueued[queuedAtk], "Blocked!", "", "Blocked" ) );
				}

			} else if (atkRoll <= targetDodge) {
				// dodge the impact to display result
				float dodgeDelay = attacksQueued[0].impactTiming - 0.5f;
				if (dodgeDelay < 0)
					dodgeDelay = 0f;

				string dodgeMsg = "";
				string moveDir = "";

				// Zero dodge or a negative roll means the accuracy roll itself failed. Only
				// otherwise does the target sidestep away from the attacker.
				if (targetDodge <= 0 || atkRoll < 0) {	// rolled a missed attack
					dodgeMsg = "Missed!";
				} else {
					dodgeMsg = "Dodged!";
					moveDir = Util.getOppositeFacing( Util.getFacingDirectionFromCoords(atkCoords[0], atkCoords[1], targetData.coords[0], targetData.coords[1]) );
				}

				StartCoroutine( waitToDodge ( dodgeDelay, targetData, attacksQueued[queuedAtk], dodgeMsg, moveDir, "Swoosh Dodge" ) );

				// if a counter action is in play, queue it up
				float counterDelay = 1f;
				// The counter waits for whichever is later, the impact time or one second.
				if (attacksQueued[0].impactTiming > 1f) {
					counterDelay = attacksQueued[0].impactTiming;
				}
				StartCoroutine( waitToCheckForCounter ( counterDelay, attackerID, targetData, attacksQueued[queuedAtk], true ) );

			}
		}	// end if element != "Create"
		return hits;
	}	// end checkForHit()

	public IEnumerator waitToDodge(float delay, LoadedCharacter targetData, AttackInfo atkInfo, string dodgeMsg, string moveDir, string sfxName) {
		Logger.Log("  running waitToDodge() with " + delay + "-second delay"); 
		yield return new WaitForSeconds(delay);

		dodgeOrBlock(targetData, atkInfo, dodgeMsg, moveDir, sfxName);
	}
	void dodgeOrBlock(LoadedCharacter targetData, AttackInfo atkInfo, string dodgeMsg, string moveDir, string sfxName) {
		Logger.Log("   " + dodgeMsg);

		List<string> popup = new List<string>();
		popup.Add(dodgeMsg);
		popup.Add("PopUp3D");
		popup.Add("yellow");

		GameObject unitObject = getUnitObject(targetData.uniqueID);

		List<List<string>> popups = new List<List<string>>();
		popups.Add(popup);

		// This assumes the target still has a unit object; a null one would throw here.
		createPopups(popups, unitObject.transform, targetData.uniqueID);

		playSound(sfxName);

		if (moveDir.Length > 0)
			unitObject.GetComponent<UnitScript>().dodgeAnim(moveDir);
	}
}
