/*
 * Finishes the second half of an attack: it pushes or pulls a knocked-back target, moves or
 * teleports a unit for movement skills, creates units or holds for build skills, and closes the
 * attack out once movement has settled. Knockbacks and move skills cut their step lists short at
 * holds and pressure triggers, gather terrain scripts and pass the result to moveUnit, tracking
 * the mover in unitsBeingMoved. A collision with no room to move waits, then plays an overshoot in
 * place. Move-skill and build finishes are delayed by coroutines keyed to the front queued
 * attack's impactTiming, and waitToConcludeAttack calls concludeAttack only when unitsBeingMoved
 * and unitsBeingKnockedBack are both empty. concludeAttack processes damage, applies the front
 * attack's afterAttack rule, pops it from attacksQueued and checks for onDeath attacks, while the
 * remaining methods gray out finished units, poll pop-ups before zooming out, and pause or resume
 * pop-ups, animation bars and particle fountains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class BattlefieldScript : MonoBehaviour
{
    /// <summary>
    /// Resolves a knockback on one target: builds a straight path in the push direction, shortens
    /// it at holds or pressure triggers for "Normal" knockbacks, hands the steps to moveUnit, and
    /// then queues falling damage from the elevation changes. If no step is possible but the path
    /// search queued collision damage, it starts waitToCollide instead. In every case the target is
    /// finally removed from unitsBeingKnockedBack, which waitToConcludeAttack checks. spacePos is
    /// not read here.
    /// </summary>
    private void finishKnockback( LoadedCharacter targetData, int spacePos, AttackInfo attackInfo ) {

        string dirToMove = attackInfo.direction;

        if ( attackInfo.knockback < 0 ) {
            //a negative knockback pulls the target instead of pushing it, so the direction is reversed
            dirToMove = Util.getOppositeFacing( attackInfo.direction );
        }

        //calculate dmg amt, if the target splats against an obstacle...
        int impactDmg = Mathf.RoundToInt( targetData.stats[ "Health" ] * 0.33f );
        // Impact damage is a third of the target's Health, rounded, floored at 5 and capped at
        // impactDamageLimit. For example, Health 30 gives 9.9, which rounds to 10; Health 12 gives
        // 3.96, rounds to 4 and is raised to 5; Health 100 gives 33 and, with a limit of 20, drops
        // to 20.
        if ( impactDmg < 5 ) {
            impactDmg = 5;
        } else if ( impactDmg > attackInfo.impactDamageLimit ) {
            impactDmg = attackInfo.impactDamageLimit;
        }

        Logger.Log( "running finishKnockback()! target " + targetData.getName() + " is pushable; dirToMove = " + dirToMove + "; impactDmg = " + impactDmg.ToString() );

        int attackInfoKnockback = attackInfo.knockback;

        // This runs only with a non-empty selfMovePath and an extraData string containing
        // "WithTarget". The attacker is sent along dirToMove as well as the original attack
        // direction; the two differ when the knockback is a pull.
        if ( attackInfo.selfMovePath != null && attackInfo.selfMovePath.Count > 0 && attackInfo.extraData.Contains( "WithTarget" ) ) {
            //when a knockback is associated with self move-with-target behavior, self move must be executed when the knockback starts, and selfMovePath must be set to null
            Logger.Log( "   SELF MOVE ALONG WITH TARGET DETECTED!!!!!!!!!!! dirToMove = " + dirToMove );
            selfMoveWithAttack( getUnitDataFromUniqueID( attackInfo.attackerID ), "Normal", dirToMove, attackInfo.direction, attackInfo.selfMovePath );

            attackInfo.selfMovePath = null;
        }

        bool hitObstacle = false;

        //a knockback into another unit or object queues damage, so we grab a count of that for comparison here
        int startingDamageQueuedCount = damageQueued.Count;

        // The path is searched with the absolute knockback distance, because pulls have already
        // been turned into a reversed direction. The result is a list of [x, y] steps. It comes
        // back empty when the target cannot leave its space, and the search may add collision
        // damage to damageQueued along the way.
        List<List<int>> path = getKnockbackPath(
            targetData.moveType,
            targetData.category,
            targetData.coords, dirToMove,
            Mathf.Abs( attackInfoKnockback ),
            attackInfo.extraData, 0,
            impactDmg, targetData.uniqueID, attackInfo.attackerID,
            attackInfo.shakeDuration, attackInfo.shakeMagnitude,
            true, false, targetData.isItemSack
        );

        // Growth in damageQueued during the path search is the only signal that the target struck
        // a unit or object. The target is marked as moving right away, so the attack cannot
        // conclude while the impact is still playing out.
        if ( damageQueued.Count > startingDamageQueuedCount ) {
            unitsBeingMoved.Add( targetData.uniqueID );
            hitObstacle = true;
        }

        // One entry per path step goes into directionList and facingList. Every step uses the same
        // direction, and the target keeps its current facing throughout.
        if ( path.Count > 0 ) {
            List<string> directionList = new List<string>();
            List<int> elevShifts = new List<int>();
            List<string> facingList = new List<string>();

            //directionList will be the dirToMove they get--it's what's needed to animate the appearance
            for ( int a = 0; a < path.Count; a++ ) {
                directionList.Add( dirToMove );
                facingList.Add( targetData.facing );
            }

            // The last path step is the full-distance destination; the hold and pressure-trigger
            // checks below may replace it with an earlier space.
            int newLocationX = path[ path.Count - 1 ][ 0 ];
            int newLocationY = path[ path.Count - 1 ][ 1 ];

            List<string> linkedScript = null;
            bool requiresAdditionalPlacementCheck = false;

            if ( attackInfo.extraData == "Normal" ) {
                
                // The hold check returns [flag, x, y, stepNum]. A flag above -1 means a hold stops
                // the move at (x, y) after stepNum steps.
                List<int> holdUpdateCheck = checkMoveSequenceForHolds( targetData.unitArmy, targetData.coords, directionList );
                //if a Hold Placement triggered to stop the movement, new destination coords are stored in holdUpdateCheck[ 1 ] and holdUpdateCheck[ 2 ]
                bool hitAKnockbackHold = false;
                if ( holdUpdateCheck[ 0 ] > -1 ) {
                    Logger.Log( "   detected hold; new destination is " + holdUpdateCheck[ 1 ].ToString() + " , " + holdUpdateCheck[ 2 ].ToString() + " , " + holdUpdateCheck[ 3 ].ToString() + " steps away from starting spot" );
                    newLocationX = holdUpdateCheck[ 1 ];
                    newLocationY = holdUpdateCheck[ 2 ];

                    //remove proceeding segments
                    int stepNum = holdUpdateCheck[ 3 ];
                    // Each pass removes the entry at index stepNum, and the loop runs Count minus
                    // stepNum times, so only the first stepNum steps remain. For example, with 4
                    // steps and stepNum 1, three removals at index 1 leave a single step.
                    for ( int a = directionList.Count; a > stepNum; a-- ) {
                        directionList.RemoveAt( stepNum );
                        facingList.RemoveAt( stepNum );
                    }

                    // A stepNum of 0 means the hold stops the target before its first step. Both
                    // lists are then empty, so the moveUnit call below is skipped.
                    if ( stepNum == 0 ) {
                        hitAKnockbackHold = true;
                    }

                    // The flag is passed to moveUnit as its placement-check argument whenever a
                    // hold shortened the move.
                    requiresAdditionalPlacementCheck = true;
                }

                // Pressure triggers are checked against the list that may already have been
                // trimmed by a hold, so a trigger can only stop the target at or before the hold's
                // stop. When a trigger is found, its space's terrain scripts become linkedScript.
                holdUpdateCheck = checkMoveSequenceForPressureTriggers( targetData.coords, directionList );
                
                if ( holdUpdateCheck[ 0 ] > -1 ) {
                    Logger.Log( "   detected pressure trigger; new destination is " + holdUpdateCheck[ 1 ].ToString() + " , " + holdUpdateCheck[ 2 ].ToString() + " , " + holdUpdateCheck[ 3 ].ToString() + " steps away from starting spot" );
                    newLocationX = holdUpdateCheck[ 1 ];
                    newLocationY = holdUpdateCheck[ 2 ];

                    //remove proceeding segments
                    int stepNum = holdUpdateCheck[ 3 ];
                    for ( int a = directionList.Count; a > stepNum; a-- ) {
                        directionList.RemoveAt( stepNum );
                        facingList.RemoveAt( stepNum );
                    }

                    //store scriptable terrain triggers--so they actually trigger!
                    linkedScript = terrain[ getVectorPosFromCoords( newLocationX, newLocationY ) ].triggersScripts();
                }
                //so this makes it so the unit being pushed can step on detector arrows when knocked back into them
                else if ( terrain[ getVectorPosFromCoords( newLocationX, newLocationY ) ].triggers.Count > 0 ) {
                    // Even without a trigger found along the way, a destination whose terrain has
                    // triggers still supplies its scripts.
                    linkedScript = terrain[ getVectorPosFromCoords( newLocationX, newLocationY ) ].triggersScripts();
                }
                
                //if their animation was cut short...
                if ( hitAKnockbackHold ) {
                    //done moving--take care of stuff that would've taken place at the end of a full-distance knockback
                    int unitObjectPos = getUnitObjectPos( targetData.uniqueID );

                    //create a pop-up to indicate the interrupt
                    List<List<string>> newPopupList = new List<List<string>>();

                    //each list within a pop-up list holds the text, the popup spawner type and the color
                    newPopupList.Add( new List<string>() {
                        "Held!",
                        "PopUp3D",
                        "yellow"
                    } );

                    // The "Held!" pop-up is attached to the target's unit object, found through
                    // getUnitObjectPos.
                    createPopups( newPopupList, unitObjects[ unitObjectPos ].transform, targetData.uniqueID, 30 );

                    // The target is taken out of unitsBeingMoved and the attack is concluded here,
                    // because no move will run to finish it in the usual way.
                    unitsBeingMoved = Util.cullIntFromList( unitsBeingMoved, targetData.uniqueID );

                    concludeAttack();
                }
            }
            //..that is, if this unit wasn't knocked back normally
            else {
                // Knockbacks that are not "Normal" skip the hold and pressure-trigger checks and
                // always take the scripts of the destination terrain.
                int bspos = getVectorPosFromCoords( newLocationX, newLocationY );
                linkedScript = terrain[ bspos ].triggersScripts();
            }

            // When scripts will fire at the landing spot and the computer brain is running, the
            // target's planned moves are cleared.
            if ( linkedScript != null && linkedScript.Count > 0 && isComputerBrainActive() ) {
                computerBrainScript.clearUnitMoves( targetData.uniqueID );
            }

            if ( attackInfo.extraData == "Parabolic" ) {
                // A parabolic knockback gets a single elevation shift, from the start straight to
                // the destination. Other knockbacks get one shift per remaining step.
                elevShifts.Add( getElevShift( targetData.coords[ 0 ], targetData.coords[ 1 ], newLocationX, newLocationY, targetData.isFlying(), false ) );
            } else {
                elevShifts = generateElevShifts( targetData.coords, directionList, targetData.isFlying(), targetData.isFlyOnlyObject() );
            }

            // Appearance flags are built per remaining step from the target's starting coords.
            List<bool> moveAppearance = generateAppearList( targetData.coords, directionList );
            
            Logger.Log( "   detected a viable knockback path; target will be pushed " + path.Count.ToString() + " spaces to " + newLocationX.ToString() + " , " + newLocationY.ToString() );

            if ( directionList.Count > 0 ) {

                // impactedUnitMoveValues stays null unless the target hit something. In that case
                // it carries the direction's move values, and the target was already added to
                // unitsBeingMoved when the collision was detected, so it is not added twice.
                List<int> impactedUnitMoveValues = null;

                //was already moving?
                if ( hitObstacle ) {
                    //the move is already going because this unit was hit by something; they've already been added to unitsBeingMoved
                    impactedUnitMoveValues = Util.getValFromMove( dirToMove );
                }
                //not?
                else {
                    unitsBeingMoved.Add( targetData.uniqueID );
                }

                // The step count passed is the length of the unshortened path, even when holds or
                // triggers trimmed directionList.
                moveUnit( targetData.uniqueID,
                    directionList,
                    elevShifts,
                    facingList,
                    newLocationX,
                    newLocationY,
                    path.Count,
                    attackInfo.extraData,
                    linkedScript,
                    requiresAdditionalPlacementCheck,
                    true,
                    false,
                    impactedUnitMoveValues,
                    moveAppearance
                );

                List<int> newCamCoordsN = new List<int>() {
                    newLocationX,
                    newLocationY
                };

                // The camera pans to the final destination at that space's elevation.
                panCamToCoords( newCamCoordsN, getElevAtCoords( newLocationX, newLocationY ) );
            }

            //falling damage for units that drop down during the knockback
            if ( elevShifts.Count > 0 && ( attackInfo.extraData == "Parabolic" || targetData.moveType != "Flying" ) ) {
                // The fall height is the largest drop among the elevation shifts, where a negative
                // shift is a drop. For example, shifts [0, -2, 1] give candidate heights 0, 2 and
                // -1, so maxFallHeight is 2. This runs for parabolic knockbacks and for any target
                // whose moveType is not "Flying".
                int maxFallHeight = 0;
                for ( int a = 0; a < elevShifts.Count; a++ ) {
                    int fallHeight = elevShifts[ a ] * -1;
                    if ( fallHeight > maxFallHeight ) {
                        maxFallHeight = fallHeight;
                    }
                }

                Logger.Log( "     maxFallHeight = " + maxFallHeight.ToString() );

                float fallElevOffset = 0f;
                // The landing space decides the final height. A fly-only object or a bridge
                // replaces the height with the target's starting elevation minus that surface's
                // elevation. Liquid lowers it by 1, a void sets it to 10, and plain ground keeps
                // it.
                int landingSpacePos = getVectorPosFromCoords( newLocationX, newLocationY );

                if ( !isFlyOnlyObjOnSpace( landingSpacePos, -1 ) ) {
                    if ( !isBridgeOnSpace( landingSpacePos ) ) {
                        // Landing in liquid reduces the height by one and leaves fallElevOffset at
                        // 0.
                        if ( areCoordsLiquid( newLocationX, newLocationY ) ) {
                            maxFallHeight--;
                            Logger.Log( "     landing in liquid; maxFallHeight for dmg/sfx purposes = " + maxFallHeight.ToString() );
                        }
                        else if ( areCoordsVoid( newLocationX, newLocationY ) ) {
                            // A void landing always uses a height of 10, whatever the actual drop
                            // was.
                            maxFallHeight = 10;
                            Logger.Log( "     landing in void; maxFallHeight for dmg/sfx = " + maxFallHeight.ToString() );
                        }
                        else {
                            // On plain ground the visual offset is a tenth per level; for example,
                            // a height of 2 gives 0.2.
                            fallElevOffset = 0.1f * maxFallHeight;
                        }
                    }
                    else {
                        int bridgeElev = getBridgeElevOnSpace( landingSpacePos );
                        // The bridge height is measured from the target's starting elevation
                        // coords[2], not from the elevation shifts. A start at 5 onto a bridge at
                        // 3 gives 2 and an offset of 0.2.
                        maxFallHeight = targetData.coords[ 2 ] - bridgeElev;
                        fallElevOffset = 0.1f * maxFallHeight;
                        Logger.Log( "     landing on bridge; bridge elevation = " + bridgeElev.ToString() + ", maxFallHeight for dmg/sfx = " + maxFallHeight.ToString() );
                    }
                }
                else {
                    int objElev = getObjElevOnSpace( landingSpacePos );
                    // The same start-elevation measure is used when landing on top of a fly-only
                    // object.
                    maxFallHeight = targetData.coords[ 2 ] - objElev;
                    fallElevOffset = 0.1f * maxFallHeight;
                    Logger.Log( "     landing on object; object elevation = " + objElev.ToString() + ", maxFallHeight for dmg/sfx = " + maxFallHeight.ToString() );
                }

                // Falling damage is queued with the attacker as its source, so it resolves with
                // the rest of damageQueued when concludeAttack runs processDamageQueue.
                queueFallingDamage( targetData, maxFallHeight, landingSpacePos, attackInfo.attackerID, 0, fallElevOffset );
            }
        }
        else if ( hitObstacle ) {
            // No step was possible, but the path search queued collision damage, so the target is
            // hitting something directly adjacent to it.
            Logger.Log( "   `:!<X>!:` detected collision w/ adjacent char or object!" );

            unitsBeingMoved.Add( targetData.uniqueID );
            // The target is marked as moving before the delayed collision animation starts, which
            // holds off any conclusion until it is handled.
            StartCoroutine( waitToCollide( targetData, dirToMove, attackInfo ) );
        }

        unitsBeingKnockedBack.Remove( targetData.uniqueID );
    }

    /// <summary>
    /// Plays the bump for a target that collided without moving. It registers a conclusion
    /// watchdog, waits, and then calls moveUnit with empty step lists, zero steps and the unit's
    /// current coords, passing the direction's move values as the impact values so the unit
    /// overshoots and returns in place.
    /// </summary>
    private IEnumerator waitToCollide( LoadedCharacter unitData, string dirToMove, AttackInfo attackInfo ) {

        float waitFor = attackInfo.impactTiming - (spaceSize * 0.6f);
        if ( waitFor < 0 ) {
            waitFor = 0;
            Logger.Log( "   " + attackInfo.name + " has an impactTiming less than 0; setting to 0!" );
        }
        // The delay used is 0.6 of spaceSize; for example, a spaceSize of 1 waits 0.6 seconds.
        waitFor = (spaceSize * 0.6f);

        Logger.Log( "     running waitToCollide() coroutine; attackInfo.impactTiming = " + attackInfo.impactTiming.ToString() + "; waitFor = " + waitFor.ToString() );

        // The watchdog coroutine is stored in waitToConcludeAttackRoutines, so concludeAttack can
        // stop it if the attack finishes some other way first.
        waitToConcludeAttackRoutines.Add( StartCoroutine( waitToConcludeAttack( howLongToWaitForConclusion() ) ) );
        yield return new WaitForSeconds( waitFor );

        //there's not really a way to animate a direction without listing the directions you want the unit to be facing, even if it's going to be facing one direction the whole time
        List<string> directionList = new List<string>();
        List<int> elevShifts = new List<int>();
        List<string> facingList = new List<string>();

        // getValFromMove must return at least two values for the direction; otherwise the
        // overshoot is skipped and only an error is logged.
        List<int> coordChanges = Util.getValFromMove( dirToMove );

        if ( coordChanges.Count > 1 ) {
            Logger.Log( "     animating collision--prepping overshoot anim. moveVal = " + coordChanges[ 0 ].ToString() + "," + coordChanges[ 1 ].ToString() );

            moveUnit( unitData.uniqueID, directionList, elevShifts, facingList, unitData.coords[ 0 ], unitData.coords[ 1 ], 0, attackInfo.extraData, new List<string>(), false, true, false, coordChanges, null );

        }
        else {
            Logger.Log( "ERROR: invalid moveVal for dirToMove " + dirToMove + "!" );
        }

        stopCollisionCoroutine( unitData, dirToMove, attackInfo );
    }

    private void stopCollisionCoroutine(LoadedCharacter unitData, string dirToMove, AttackInfo attackInfo ) {
        StopCoroutine( waitToCollide( unitData, dirToMove, attackInfo ) );
    }

    /// <summary>
    /// Delays a movement skill by the front queued attack's impactTiming, falling back to 2 seconds
    /// when the queue is empty or the timing is not positive, and then runs finishMoveSkill.
    /// </summary>
    private IEnumerator waitToMoveSkill( LoadedCharacter unitData, int spacePos, AttackInfo attackInfo, DialogueInfo newScriptInfo ) {
        float waitFor = 2;
        if ( attacksQueued.Count > 0 ) {
            if ( attacksQueued[ 0 ].impactTiming > 0 ) {
                waitFor = attacksQueued[ 0 ].impactTiming;
            }
            else {
                Logger.Log( "ERROR: " + attacksQueued[ 0 ].name + " has a impactTiming less than 0 -- needs to be updated!" );
            }
        }
        yield return new WaitForSeconds( waitFor );

        finishMoveSkill( unitData, spacePos, attackInfo, newScriptInfo );
    }

    /// <summary>
    /// Moves a unit by skill according to extraData. "Special" pans the camera and runs the skill's
    /// scripts with the unit now on the target space, "Teleport" places the attacker directly on
    /// the target, and every other value walks the unit in a straight line, using the same path,
    /// hold and trigger handling as a knockback.
    /// </summary>
    private void finishMoveSkill( LoadedCharacter unitData, int spacePos, AttackInfo attackInfo, DialogueInfo newScriptInfo ) {
        Logger.Log( "running finishMoveSkill() for " + attackInfo.name + "; move type: " + attackInfo.extraData );

        List<string> scriptsTriggered = null;

        // The skill's own scripts seed scriptsTriggered; terrain scripts picked up later are
        // combined with them.
        if ( attackInfo.runsScripts != null && attackInfo.runsScripts.Count > 0 ) {
            Logger.Log( "     found " + attackInfo.runsScripts.Count.ToString() + " scripts attached to skill--adding to scriptsTriggered!" );
            scriptsTriggered = Util.cloneStringList( attackInfo.runsScripts );
        }

        if ( attackInfo.extraData == "Special" ) {

            List<int> camXY = new List<int>() { attackInfo.centeredOnCoords[ 0 ], attackInfo.centeredOnCoords[ 1 ]  };
            panCamToCoords( camXY, getElevAtCoords( attackInfo.centeredOnCoords[ 0 ], attackInfo.centeredOnCoords[ 1 ] ) );

            // A result whose category is "Not Found" means no unit is on the space, so
            // secondaryCharData is cleared rather than left over from earlier use.
            LoadedCharacter unitAtSpace = getTopTargetDataOnSpace( spacePos );
            if ( unitAtSpace.category != "Not Found" ) {
                newScriptInfo.secondaryCharData = unitAtSpace;
            }
            else {
                //protects against confusion that can stem from extra data getting into newScriptInfo if the placed char is gone by the time cast ends
                newScriptInfo.secondaryCharData = null;
            }

            if ( scriptsTriggered != null && scriptsTriggered.Count > 0 ) {
                ActionRunner.resetExecutionTimer();
                controllerScript.runScripts( scriptsTriggered, newScriptInfo );
            }
        }
        else if ( attackInfo.extraData == "Teleport" ) {
            Logger.Log( "   Teleport movement detected! preparing to place unit on space " + attackInfo.centeredOnCoords[ 0 ].ToString() + " , " + attackInfo.centeredOnCoords[ 1 ].ToString() );
            // The attacker is placed by attackInfo.attackerID, while unitData.coords still give
            // the original spot that is used in the camera average below.
            placeUnitOnSpace( attackInfo.attackerID, attackInfo.centeredOnCoords[ 0 ], attackInfo.centeredOnCoords[ 1 ] );

            //the camera targets the average of the original spot and the space picked
            List<List<int>> unitSpaceInfo = new List<List<int>>() { unitData.coords, attackInfo.centeredOnCoords };
            // For example, a start at (2, 4) and a target at (6, 8) would average to (4, 6), given
            // that averageCoords takes a plain mean.
            List<int> averagedSpace = Util.averageCoords( unitSpaceInfo );

            panCamToCoords( averagedSpace, getElevAtCoords( averagedSpace[ 0 ], averagedSpace[ 1 ] ) );

            // Terrain scripts are gathered from the averaged space, not from the teleport
            // destination.
            scriptsTriggered = Util.combineStringLists( terrain[ getVectorPosFromCoords( averagedSpace[ 0 ], averagedSpace[ 1 ] ) ].triggersScripts(), scriptsTriggered );
            if ( scriptsTriggered != null && scriptsTriggered.Count > 0 ) {
                ActionRunner.resetExecutionTimer();
                controllerScript.runScripts( scriptsTriggered, newScriptInfo );
            }
        }
        //same as a knockback, all calculations happen just as if it's a normal move
        else {
            // The offset picks a single axis, and X takes priority: positive X means "Down",
            // negative X means "Up", then Y gives "Right" or "Left". For example, moving from (2,
            // 3) to (5, 3) gives "Down" for 3 steps. When both axes differ, only the X distance is
            // walked. When both are zero, the direction is empty and the count is 0.
            int newLocationX = attackInfo.centeredOnCoords[ 0 ] - unitData.coords[ 0 ];
            int newLocationY = attackInfo.centeredOnCoords[ 1 ] - unitData.coords[ 1 ];

            string dirToMove = "";
            int initialmoveCount = 0;
            if ( newLocationX > 0 ) {
                dirToMove = "Down";
                initialmoveCount = Mathf.Abs( newLocationX );
            }
            else if ( newLocationX < 0 ) {
                dirToMove = "Up";
                initialmoveCount = Mathf.Abs( newLocationX );
            }
            else if ( newLocationY > 0 ) {
                dirToMove = "Right";
                initialmoveCount = Mathf.Abs( newLocationY );
            }
            else if ( newLocationY < 0 ) {
                dirToMove = "Left";
                initialmoveCount = Mathf.Abs( newLocationY );
            }

            // The path search uses zero impact damage and zero shake, with the moving unit given
            // as both target and attacker.
            List<List<int>> shortenedPath = getKnockbackPath( unitData.moveType, unitData.category, unitData.coords, dirToMove, initialmoveCount, attackInfo.extraData, 0, 0, unitData.uniqueID, unitData.uniqueID, 0, 0, true, true, unitData.isItemSack );
            if ( shortenedPath.Count > 0 ) {
                List<string> directionList = new List<string>();
                List<int> elevShifts = new List<int>();
                List<string> facingList = new List<string>();
                List<bool> moveAppearance;

                foreach ( List<int> step in shortenedPath ) {
                    directionList.Add( dirToMove );
                    facingList.Add( unitData.facing );
                }

                // The last step of the shortened path is the default destination, before any hold
                // or trigger moves it earlier.
                int newLocationX2 = shortenedPath[ shortenedPath.Count - 1 ][ 0 ];
                int newLocationY2 = shortenedPath[ shortenedPath.Count - 1 ][ 1 ];

                bool hitHold = false;

                if ( attackInfo.extraData == "Normal" ) {
                    List<int> holdUpdateCheck = checkMoveSequenceForHolds( unitData.unitArmy, unitData.coords, directionList );
                    //if a Hold Placement triggered to stop the movement, new destination coords are stored in holdUpdateCheck[ 1 ] and holdUpdateCheck[ 2 ]
                    if ( holdUpdateCheck[ 0 ] > -1 ) {
                        Logger.Log( "   detected hold; new destination is " + holdUpdateCheck[ 1 ].ToString() + " , " + holdUpdateCheck[ 2 ].ToString() + " , " + holdUpdateCheck[ 3 ].ToString() + " steps away from starting spot" );
                        newLocationX2 = holdUpdateCheck[ 1 ];
                        newLocationY2 = holdUpdateCheck[ 2 ];

                        //remove proceeding segments
                        int stepNum = holdUpdateCheck[ 3 ];
                        for ( int a = directionList.Count; a > stepNum; a-- ) {
                            directionList.RemoveAt( stepNum );
                            facingList.RemoveAt( stepNum );
                        }

                        // Unlike a knockback, any hold here, even one after several steps, sets
                        // hitHold. hitHold clears the AI's moves and is passed to moveUnit as the
                        // placement-check flag.
                        hitHold = true;
                    }

                    holdUpdateCheck = checkMoveSequenceForPressureTriggers( unitData.coords, directionList );
                    
                    if ( holdUpdateCheck[ 0 ] > -1 ) {
                        Logger.Log( "   detected pressure trigger; new destination is " + holdUpdateCheck[ 1 ].ToString() + " , " + holdUpdateCheck[ 2 ].ToString() + " , " + holdUpdateCheck[ 3 ].ToString() + " steps away from starting spot" );
                        newLocationX2 = holdUpdateCheck[ 1 ];
                        newLocationY2 = holdUpdateCheck[ 2 ];

                        //remove extra direction facings
                        int stepNum = holdUpdateCheck[ 3 ];
                        for ( int a = directionList.Count; a > stepNum; a-- ) {
                            directionList.RemoveAt( stepNum );
                            facingList.RemoveAt( stepNum );
                        }

                        // Trigger scripts at the stop space are combined with the skill's scripts,
                        // so both run when the move completes.
                        scriptsTriggered = Util.combineStringLists( terrain[ getVectorPosFromCoords( newLocationX2, newLocationY2 ) ].triggersScripts(), scriptsTriggered );
                    }
                    //so this makes it so the unit being moved can step on detector arrows
                    else if ( terrain[ getVectorPosFromCoords( newLocationX2, newLocationY2 ) ].triggers.Count > 0 ) {
                        scriptsTriggered = Util.combineStringLists( terrain[ getVectorPosFromCoords( newLocationX2, newLocationY2 ) ].triggersScripts(), scriptsTriggered );
                    }
                }
                else {
                    // Move skills that are not "Normal" take only the destination terrain's
                    // scripts, with no hold or trigger checks.
                    int bspos = getVectorPosFromCoords( newLocationX2, newLocationY2 );
                    scriptsTriggered = Util.combineStringLists( terrain[ bspos ].triggersScripts(), scriptsTriggered );
                }

                // The AI's planned moves for this unit are dropped if any scripts will fire or a
                // hold stopped it.
                if ( ( ( scriptsTriggered != null && scriptsTriggered.Count > 0 ) || hitHold ) && isComputerBrainActive() ) {
                    computerBrainScript.clearUnitMoves( unitData.uniqueID );
                }

                // As with knockbacks, a parabolic move uses one elevation shift from the start
                // straight to the destination.
                if ( attackInfo.extraData == "Parabolic" ) {
                    elevShifts.Add( getElevShift( unitData.coords[ 0 ], unitData.coords[ 1 ], newLocationX2, newLocationY2, unitData.isFlying(), false ) );
                }
                else {
                    elevShifts = generateElevShifts( unitData.coords, directionList, unitData.isFlying(), unitData.isFlyOnlyObject() );
                }

                moveAppearance = generateAppearList( unitData.coords, directionList );

                Logger.Log( "   detected a viable move path; target will be moved " + shortenedPath.Count.ToString() + " spaces to " + newLocationX2.ToString() + " , " + newLocationY2.ToString() );
                if ( directionList.Count > 0 ) {
                    unitsBeingMoved.Add( unitData.uniqueID );
                    // moveUnit receives the merged scriptsTriggered list, so the skill's own
                    // scripts fire with the move rather than right away.
                    moveUnit( unitData.uniqueID, directionList, elevShifts, facingList, newLocationX2, newLocationY2, shortenedPath.Count, attackInfo.extraData, scriptsTriggered, hitHold, true, false, null, moveAppearance );

                    List<int> newCamCoords = new List<int>() { newLocationX2, newLocationY2 };

                    panCamToCoords( newCamCoords, getElevAtCoords( newLocationX2, newLocationY2 ) );
                }
            }
        }
    }

    /// <summary>
    /// Delays a build skill by the front queued attack's impactTiming (2 seconds if none is
    /// usable), plus counterAttackCheckWaitTimer, and then runs finishBuilding.
    /// </summary>
    private IEnumerator waitToCreate( LoadedCharacter unitData, int spacePos, DialogueInfo newScriptInfo ) {
        float waitFor = 2;
        if ( attacksQueued.Count > 0 ) {
            if ( attacksQueued[ 0 ].impactTiming > 0 ) {
                waitFor = attacksQueued[ 0 ].impactTiming;
            }
            else {
                Logger.Log( "ERROR: " + attacksQueued[ 0 ].name + " has an impactTiming less than 0 -- needs to be updated!" );
            }
        }
        waitFor += counterAttackCheckWaitTimer;
        yield return new WaitForSeconds( waitFor );

        finishBuilding( unitData, spacePos, newScriptInfo );
    }

    /// <summary>
    /// Resolves the front queued attack as a build. "HoldPlacement" adds a hold on the space. Any
    /// other extraData is read as the load ID of a unit to create, which is refused if a unit of
    /// the same category already occupies the space. Experience is stored only when the hold or
    /// unit is actually made, but the skill's scripts run either way.
    /// </summary>
    private void finishBuilding( LoadedCharacter unitData, int spacePos, DialogueInfo newScriptInfo ) {
        StopCoroutine( waitToCreate( unitData, spacePos, newScriptInfo ) );

        // The undo stack is cleared before anything is created.
        clearUndoStack();

        if ( attacksQueued[ 0 ].extraData == "HoldPlacement" ) {
            Logger.Log( "   creating: " + attacksQueued[ 0 ].extraData );
            addHold( unitData, spacePos );

            checkToStoreExp( 0, attacksQueued[ 0 ].cost, attacksQueued[ 0 ].name, attacksQueued[ 0 ].attackerID, null, "Create" );
        }
        else {
            Logger.Log( "   it's a Create skill! creating: " + attacksQueued[ 0 ].extraData );
            string unitLoadID = attacksQueued[ 0 ].extraData;
            string facing = unitData.facing;

            List<int> coords = getCoordsFromVectorPos( spacePos );
            int army = unitData.unitArmy;

            //you can only spawn units in spaces that don't have units of the same category occupying those tiles
            string category = Util.getUnitTemplateProperty( unitLoadID, "category" );
            string tagStr = null;
            bool invalidPlacement = false;
            // A second bridge is refused. Otherwise the creator's elevation, coords[2], is passed
            // in as a tag so the new bridge sits at that height.
            if ( category == "bridge" ) {
                if ( isBridgeOnSpace( spacePos ) ) {
                    invalidPlacement = true;
                }
                else {
                    //passing the creator elev down for neighboring bridge creation
                    tagStr = "Elev,=:" + unitData.coords[ 2 ].ToString();
                }
            }
            else if ( category == "object" ) {
                // Objects are refused when isObjOnSpace reports one with its second argument set
                // to true.
                if ( isObjOnSpace( spacePos, true ) ) {
                    invalidPlacement = true;
                }
            }
            else if ( category == "character" ) {
                // Categories other than bridge, object and character are not checked for occupancy
                // at all.
                if ( isCharOnSpace( spacePos ) ) {
                    invalidPlacement = true;
                }
            }

            if ( !invalidPlacement ) {
                // createUnitOfType signals failure with a value below 0; in that case no creator,
                // experience or bark is recorded.
                int uniqueID = createUnitOfType( coords[ 0 ], coords[ 1 ], army, facing, unitLoadID, null, tagStr );
                if ( uniqueID > -1 ) {
                    LoadedCharacter unitCreated = getUnitDataFromUniqueID( uniqueID );

                    //grab attacker's ID
                    unitCreated.creator = attacksQueued[ 0 ].attackerID;

                    // A bridge created over ground that is not land is extended onto the adjoining
                    // land spaces at the creator's elevation.
                    if ( unitCreated.category == "bridge" ) {
                        if ( !areCoordsLand( coords[ 0 ], coords[ 1 ] ) ) {
                            connectBridgeToLand( unitCreated, unitData.coords[ 2 ] );
                        }
                    }

                    //store created unit--this is good for complex scripts requiring continuous targeting
                    newScriptInfo.secondaryCharData = unitCreated;


                    // Experience is checked with zero damage and the skill's cost, tagged as a
                    // "Create" action.
                    checkToStoreExp( 0, attacksQueued[ 0 ].cost, attacksQueued[ 0 ].name, attacksQueued[ 0 ].attackerID, null, "Create" );


                    checkForCombatBark( unitData, null, "Build", 15 );
                }
            }
            else {
                Logger.Log( "   uh oh--space is already occupied by a unit of the same category. creation canceled!" );
            }
        }

        //script triggered by skill?
        if ( attacksQueued[ 0 ].runsScripts != null && attacksQueued[ 0 ].runsScripts.Count > 0 ) {
            // The skill's scripts run whether or not creation succeeded. newScriptInfo carries the
            // created unit only when one was made.
            Logger.Log( "     found " + attacksQueued[ 0 ].runsScripts.Count.ToString() + " scripts attached to skill--running now!" );
            ActionRunner.resetExecutionTimer();

            controllerScript.runScripts( attacksQueued[ 0 ].runsScripts, newScriptInfo );
        }
    }

    /// <summary>
    /// Adds matching bridge pieces on each orthogonal neighbour of the bridge that is land. A
    /// creatorElev of -1, the default, adds no elevation tag.
    /// </summary>
    private void connectBridgeToLand( LoadedCharacter unitData, int creatorElev = -1 ) {
        Logger.Log( "running connectBridgeToLand() in BattlefieldScript!" );

        List<List<int>> coordsToCheckForLand = new List<List<int>>();

        //check both neighbors along each axis
        for ( int b = -1; b < 2; b += 2 ) {
            // With b set to -1 and then 1, the loop checks both X neighbours and both Y
            // neighbours. For a bridge at (4, 6), those are (3, 6), (4, 5), (5, 6) and (4, 7).
            int xCoord = unitData.coords[ 0 ] + b;
            int yCoord = unitData.coords[ 1 ];

            if ( areCoordsLand( xCoord, yCoord ) ) {
                coordsToCheckForLand.Add( new List<int>() { xCoord, yCoord } );
            }

            xCoord = unitData.coords[ 0 ];
            yCoord = unitData.coords[ 1 ] + b;
            if ( areCoordsLand( xCoord, yCoord ) ) {
                coordsToCheckForLand.Add( new List<int>() { xCoord, yCoord } );
            }
        }

        //create bridges on the ground's sides, at the bridge's elev
        string tagStr = null;
        if ( creatorElev > -1 ) {
            tagStr = "Elev,=:" + creatorElev.ToString();
        }
        
        for ( int a = 0; a < coordsToCheckForLand.Count; a ++ ) {
            // Each extension uses the original bridge's loadID and facing, but is created in army
            // 99 rather than the bridge's own army.
            createUnitOfType( coordsToCheckForLand[ a ][ 0 ], coordsToCheckForLand[ a ][ 1 ], 99, unitData.facing, unitData.loadID, null, tagStr );
        }
    }

    /// <summary>
    /// When the front queued attack has the "Cold" element, every water space it hits gets an ice
    /// bridge, as long as the water holds no swimming character and no bridge.
    /// </summary>
    private void checkForIceBridgeCreation() {
        if ( attacksQueued.Count > 0 ) {
            if ( attacksQueued[ 0 ].element == "Cold" ) {
                Logger.Log( "running checkForIceBridgeCreation(); this is a Cold skill!" );

                for ( int a = 0; a < attacksQueued[ 0 ].hittingSpaces.Count ; a++ ) {
                    int spacePos = attacksQueued[ 0 ].hittingSpaces[ a ];

                    //creates an ice bridge on each water space hit by the cold skill
                    if ( terrain[ spacePos ].description == "Water" && !doesLiquidContainCharacter( spacePos ) && !isBridgeOnSpace( spacePos ) ) {
                        Logger.Log( "   ...and it's hitting a water tile without a swimming character or an existing bridge; creating an ice bridge!" );

                        List<int> coords = getCoordsFromVectorPos( spacePos );

                        // The ice bridge belongs to the attacker's army.
                        int army = getUnitDataFromUniqueID( attacksQueued[ 0 ].attackerID ).unitArmy;

                        int newUniqueID = createUnitOfType( coords[ 0 ], coords[ 1 ], army, "None", "BridgeIce" );

                        // The new unit's transform gives the world position where the snow
                        // particles are spawned.
                        Transform unitTransform = getUnitTransform( newUniqueID );

                        playSound( "Ice Forming" );
                        createParticleFountain( spacePos, unitTransform.position.x, unitTransform.position.y, unitTransform.position.z, "Landing Snow" );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts as a watchdog: after the given delay plus counterAttackCheckWaitTimer, it concludes the
    /// attack only if no unit is moving or being knocked back. Otherwise it returns without doing
    /// anything.
    /// </summary>
    private IEnumerator waitToConcludeAttack( float waitFor ) {
        waitFor += counterAttackCheckWaitTimer;

        Logger.Log( "running waitToConcludeAttack(); waitFor = " + waitFor.ToString() );

        yield return new WaitForSeconds( waitFor );

        if ( unitsBeingMoved.Count == 0 && unitsBeingKnockedBack.Count == 0 ) {
            concludeAttack();
        }

    }

    /// <summary>
    /// Stops every stored watchdog and replaces the list, so a watchdog cannot call concludeAttack
    /// again after it has already run.
    /// </summary>
    private void stopWaitingForConcludeAttackCoroutines() {
        for ( int a = 0; a < waitToConcludeAttackRoutines.Count; a++ ) {
            StopCoroutine( waitToConcludeAttackRoutines[ a ] );
        }

        waitToConcludeAttackRoutines = new List<Coroutine>();
    }

    /// <summary>
    /// Closes out the front attack in a fixed order: it stops the watchdogs, checks swimming,
    /// creates ice bridges, processes queued damage, applies afterAttack, removes the attack,
    /// checks onDeath attacks and resets atkCheckCountdown. Damage runs after ice bridge creation,
    /// so the bridges already exist when damage resolves.
    /// </summary>
    private void concludeAttack() {
        Logger.Log( "~~~~ running concludeAttack()! attacksQueued.Count = " + attacksQueued.Count.ToString() + "; damageQueued.Count = " + damageQueued.Count.ToString() );
        stopWaitingForConcludeAttackCoroutines();

        checkForSwimming();

        checkForIceBridgeCreation();

        processDamageQueue();

        List<int> prevSkillCenter = new List<int>();

        if ( attacksQueued.Count > 0 ) {
            Logger.Log( "   finished processing damage queue; preparing to apply afterAtk behavior" );

            // The finished attack's center is saved so it can be compared with the next queued
            // attack's center below.
            if ( attacksQueued[ 0 ].centeredOnCoords.Count > 1 ) {
                List<int> centerLocation = new List<int>();
                centerLocation.Add( attacksQueued[ 0 ].centeredOnCoords[ 0 ] );
                centerLocation.Add( attacksQueued[ 0 ].centeredOnCoords[ 1 ] );
                prevSkillCenter = centerLocation;
            }

            Logger.Log( "     attacksQueued[ 0 ].attackerID = " + attacksQueued[ 0 ].attackerID.ToString() + "; selectedUnit = " + selectedUnit.ToString() + "; attacksQueued[ 0 ].afterAttack = " + attacksQueued[ 0 ].afterAttack );

            // afterAttack is applied only when the attacker is the selected unit and exploration
            // mode is off. For any other attacker the attack is removed without any effect on its
            // turn.
            if ( attacksQueued[ 0 ].attackerID == selectedUnit && !explorationMode ) {
                //get unitsSpacePos and unitPos
                int unitsSpacePos = getVectorPosFromUniqueID( attacksQueued[ 0 ].attackerID );

                // The space index and the position within that space are bounds-checked before
                // units[][] is read; either failure only logs.
                if ( unitsSpacePos > -1 && unitsSpacePos < units.Count ) {

                    int unitPos = getUnitFromUnitsSpace( unitsSpacePos, attacksQueued[ 0 ].attackerID );

                    if ( unitPos > -1 && unitPos < units[ unitsSpacePos ].Count ) {

                        string afterAttack = attacksQueued[ 0 ].afterAttack;

                        if ( units[ unitsSpacePos ][ unitPos ].hasTag( "ModAfterAttack", attacksQueued[ 0 ].name ) ) {
                            Logger.Log( " detected ModAfterAttack tag(s) for skill " + attacksQueued[ 0 ].name + "!" );
                            List<UnitTag> tagsAbleToModify = units[ unitsSpacePos ][ unitPos ].getTags( "ModAfterAttack", attacksQueued[ 0 ].name );

                            // When several ModAfterAttack tags match the skill, each one
                            // overwrites afterAttack, so the last tag returned wins.
                            for ( int a = 0; a < tagsAbleToModify.Count; a++ ) {
                                afterAttack = tagsAbleToModify[ a ].stringProperty;
                            }
                        }

                        // "End Turn" marks the attacker done and queues it for grayOutUnits. "Can
                        // Move" marks it done but reopens the actions menu. "Use Once" records the
                        // skill in skillsUsed and reopens the menu. Any other value changes
                        // nothing.
                        if ( afterAttack == "End Turn" ) {
                            units[ unitsSpacePos ][ unitPos ].doneAttacking();
                            toGrayOut.Add( attacksQueued[ 0 ].attackerID );
                        }
                        else if ( afterAttack == "Can Move" ) {
                            units[ unitsSpacePos ][ unitPos ].doneAttacking();
                            configureActionsMenu( units[ unitsSpacePos ][ unitPos ], unitsSpacePos );
                        }
                        else if ( afterAttack == "Use Once" ) {
                            units[ unitsSpacePos ][ unitPos ].skillsUsed.Add( attacksQueued[ 0 ].name );
                            configureActionsMenu( units[ unitsSpacePos ][ unitPos ], unitsSpacePos );
                        }
                    }
                    else {
                        Logger.Log( "   ...but could not find attacker!" );
                    }
                }
                else {
                    Logger.Log( "   ...but could not find attacker!" );
                }
            }

            // The finished attack always leaves the queue here, whether or not afterAttack was
            // applied.
            attacksQueued.RemoveAt( 0 );
        }

        if ( attacksQueued.Count == 0 ) {
            Logger.Log( "   no attacks left in queue--check for onDeath attacks now!" );
            // onDeath attacks are checked only once the queue has emptied, and they may add new
            // entries to it.
            checkForOnDeathAttacks();
        }

        Logger.Log( "   done checking for onDeath attacks; attacksQueued.Count = " + attacksQueued.Count.ToString() );

        // If a next attack exists and both centers are known, the camera pans when the centers are
        // more than 2 apart by Util.getDistBetweenCoords.
        if ( attacksQueued.Count > 0 && prevSkillCenter.Count > 1 && attacksQueued[ 0 ].centeredOnCoords.Count > 1 ) {
            List<int> currSkillCenter = new List<int>();
            currSkillCenter.Add( attacksQueued[ 0 ].centeredOnCoords[ 0 ] );
            currSkillCenter.Add( attacksQueued[ 0 ].centeredOnCoords[ 1 ] );

            if ( Util.getDistBetweenCoords( prevSkillCenter[ 0 ], prevSkillCenter[ 1 ], currSkillCenter[ 0 ], currSkillCenter[ 1 ] ) > 2 ) {
                panCamToCoords( currSkillCenter, getElevAtCoords( currSkillCenter[ 0 ], currSkillCenter[ 1 ] ) );

                Logger.Log( "   new attack in queue centered more than 2 spaces away from prior attack--pan to new attack location!" );
            }
        }

        atkCheckCountdown = atkCheckCountdownLength;
    }

    /// <summary>
    /// Grays out a single unit's object. A position of -1 from getUnitObjectPos means no object was
    /// found, and nothing happens.
    /// </summary>
    public void grayOutUnit( int uniqueID ) {
        Logger.Log( "graying out unit " + uniqueID.ToString() );

        int objectPos = getUnitObjectPos( uniqueID );
        if ( objectPos > -1 ) {
            UnitScript unitScript = unitObjects[ objectPos ].GetComponent<UnitScript>();
            unitScript.grayOut( true );
        }
    }

    /// <summary>
    /// Ends the turn of every unit queued in toGrayOut by concludeAttack, then starts a fresh list.
    /// </summary>
    public void grayOutUnits() {
        Logger.Log( "graying out " + toGrayOut.Count.ToString() + " units" );

        foreach( int id in toGrayOut ) {
            endCharTurn( id );
        }

        toGrayOut = new List<int>();
    }

    /// <summary>
    /// Marks the unit's turn as ended, grays out its object if one exists, deselects it if it is
    /// the selected unit, and removes it from the computer brain's movers.
    /// </summary>
    public void endCharTurn( int uniqueID ) {
        LoadedCharacter unitData = getUnitDataFromUniqueID( uniqueID );
        Logger.Log( "running endCharTurn() for " + unitData.getName() + ", unit " + uniqueID.ToString() );

        unitData.turnEnded = true;
        //conclusion of turn = gray out!
        if ( getUnitObject( uniqueID ) != null ) {
            getUnitObject( uniqueID ).GetComponent<UnitScript>().grayOut( true );
        }

        if ( uniqueID == selectedUnit ) {
            deselectUnit();
        }

        if ( isComputerBrainActive() ) {
            computerBrainScript.removeFromMovers( uniqueID );
        }
    }

    //sees if conditions are met to finish combat by listening for popups to finish
    private bool zoomOutCheck() {
        bool zoomIsClear = true;

        // Destroyed spawners compare equal to null in Unity and are pruned from the back, so
        // removal does not skip entries.
        if ( popupSpawners.Count > 0 ) {
            for ( int a = popupSpawners.Count - 1; a >= 0; a-- ) {
                if ( popupSpawners[ a ] == null ) {
                    popupSpawners.RemoveAt( a );
                }
            }
        }
        
        // While pop-ups remain, the check returns false and schedules waitToZoomOut, which calls
        // this check again; this repeats until the screen is clear.
        if ( popupSpawners.Count > 0 ) {
            Logger.Log( "~~~~ running zoomOutCheck(), but pop-ups remain onscreen! popupSpawners.Count = " + popupSpawners.Count.ToString() );
            
            zoomIsClear = false;

            StopCoroutine( waitToZoomOut() );
            StartCoroutine( waitToZoomOut() );
        }

        return zoomIsClear;
    }

    /// <summary>
    /// Waits 0.5 seconds, or 1.5 seconds when combat zoom was not triggered, and then rechecks the
    /// pop-ups. When they are clear, it zooms out if the camera is zoomed in; otherwise it
    /// refocuses the camera and ends the combat sequence.
    /// </summary>
    private IEnumerator waitToZoomOut() {
        float waitFor = 0.5f;

        //if zoom isn't on...
        if ( !combatZoomTriggered ) {
            //more time to process and get everything in line
            waitFor = 1.5f;
        }

        yield return new WaitForSeconds( waitFor );

        if ( zoomOutCheck() ) {
            if ( zoomedIn ) {
                zoomedIn = false;
                zoomCamera( "Zoom Out" );
            }
            else {
                //the zoom out completed before everything else could end, so refocus the camera
                doneAnimatingCamera();

                endCombatSequence();
            }
        }
    }

    public bool isCameraZoomedIn() {
        return zoomedIn;
    }

    /// <summary>
    /// Returns true when any status effect on the unit has exactly the given name. A null unit or a
    /// null status list gives false.
    /// </summary>
    private bool findStatus( LoadedCharacter unitData, string ofType ) {
        bool isFound = false;
        if ( unitData != null && unitData.statusEffects != null ) {
            for ( int a = 0; a < unitData.statusEffects.Count; a++ ) {
                if ( unitData.statusEffects[ a ].name == ofType ) {
                    isFound = true;
                    break;
                }
            }
        }

        return isFound;
    }

    //use this for things like menu pops and stuff, to tell machinery that it must pause
    public bool isGamePaused() {
        return gamePaused;
    }

    /// <summary>
    /// Sets the paused flag. For combat, pop-ups, animation bars and particle fountains keep
    /// running; for any other pause, they are paused as well.
    /// </summary>
    public void pauseGame( bool pauseForCombat ) {
        gamePaused = true;

        //spell menu, etc.
        if ( !pauseForCombat ) {
            pausePopups( true );
            pauseAnimBars( true );
            pauseParticleFountains( true );
        }
    }

    /// <summary>
    /// Clears the paused flag and resumes all three effect lists, whichever kind of pause was used.
    /// A move held in pausedMove is finished now, unless dialogue is active, and is then cleared so
    /// it cannot finish twice.
    /// </summary>
    public void unpauseGame() {
        gamePaused = false;

        pausePopups( false );
        pauseAnimBars( false );
        pauseParticleFountains( false );

        if ( !controllerScript.isDialogueActive() && pausedMove != null ) {
            Logger.Log( "************* ran unpauseGame() in BattlefieldScript and found pausedMove data. Resuming move!" );
            finishedMoving( pausedMove.uniqueID, pausedMove.newFacing, pausedMove.runScripts, pausedMove.immobilizedOnMoveComplete, pausedMove.forcedMove, pausedMove.checkForOnReachingAreaDialogue, pausedMove.wasParabolic );
            pausedMove = null;
        }
    }

    public void pausePopups( bool shouldPause ) {
        // Iterating from the back lets destroyed entries be removed without skipping the next one;
        // the same pattern is used for animation bars and particle fountains.
        for ( int a = popupSpawners.Count - 1; a > -1; a-- ) {

            if ( popupSpawners[ a ] != null ) {
                popupSpawners[ a ].GetComponent<PopupSpawnerScript>().pause( shouldPause );
            }
            else {
                popupSpawners.RemoveAt( a );
            }
        }
    }

    public void pauseAnimBars( bool shouldPause ) {
        for ( int a = animBars.Count - 1; a > -1; a-- ) {

            if ( animBars[ a ] != null ) {
                animBars[ a ].GetComponent<MultiBarHolderScript>().pause( shouldPause );
            }
            else {
                animBars.RemoveAt( a );
            }
        }
    }

    public void pauseParticleFountains( bool shouldPause ) {
        for ( int a = particleFountains.Count - 1; a > -1; a-- ) {

            if ( particleFountains[ a ] != null ) {
                particleFountains[ a ].GetComponent<ParticleFountainScript>().pause( shouldPause );
            }
            else {
                particleFountains.RemoveAt( a );
            }
        }
    }
}
