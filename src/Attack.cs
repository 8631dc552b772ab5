/*
 * Carries the full definition of one skill: cost, range, damage factors, accuracy, targeting,
 * status effects, scripts and presentation timings. The copy constructor duplicates another attack
 * field by field. processData derives the self-move, move-with-target and offensive flags from
 * element, extraData, knockback, damage factors and status effects. processData only ever sets
 * those flags to true, so a flag copied from another attack or set by an earlier call stays set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Attack
{
    public string skillName = "";
    public int skillID = -1;
    public string image = "";
    public string animName = "";
    public string element = "";
    public string affects = "";
    public string dependsUpon = "";

    public string classReq = "";
    public string raceReq = "";

    public int cost = 0;
    public int baseDmg = 0;
    public int knockback = 0;
    public int numOfHits = 1;
    public int minRange = 1;
    public int maxRange = 1;
    public float strengthDmgFactor = 0f;
    public float psyDmgFactor = 0f;
    public string limitDmgTo = "";

    public float backstabMultiplier = 1.5f;
    public float sidestabMultiplier = 1f;

    public float selfHeal = 0f;
    public float selfFocus = 0f;

    public int accuracyModifier = 0;

    public AttackTags skillTags = new AttackTags();
    public string targeting = "constrained";
    public string reticlePattern = "1/X";
    public float shakeMagnitude = 0f;
    public float shakeDuration = 0f;
    public List<StatusEffect> statusEffects = new List<StatusEffect>();
    public List<string> runsScripts = new List<string>();
    public string extraData = "";
    public string afterAttack = "End Turn";
    public bool stopsCounters = false;
    public bool isSelfMoveAttack = false;
    public bool moveWithTarget = false;
    public bool isOffensiveSkill = false;
    public string particles = "Sparks";
    public string soundAndFXString = "";
    public float knockbackTiming = 0.5f;
    public float impactTiming = 1f;

    public string description = "";

    /// <summary>
    /// With no argument, all field defaults are kept. Strings and numbers are copied by value, but
    /// skillTags, statusEffects and runsScripts end up referring to the source's objects, so
    /// changing their contents through either attack affects both.
    /// </summary>
    public Attack(Attack otherAttack = null)
    {
        if (otherAttack != null)
        {
            skillName = otherAttack.skillName;
            skillID = otherAttack.skillID;
            image = otherAttack.image;
            animName = otherAttack.animName;
            element = otherAttack.element;
            affects = otherAttack.affects;
            dependsUpon = otherAttack.dependsUpon;
            classReq = otherAttack.classReq;
            raceReq = otherAttack.raceReq;
            cost = otherAttack.cost;
            baseDmg = otherAttack.baseDmg;
            knockback = otherAttack.knockback;
            numOfHits = otherAttack.numOfHits;
            minRange = otherAttack.minRange;
            maxRange = otherAttack.maxRange;
            strengthDmgFactor = otherAttack.strengthDmgFactor;
            psyDmgFactor = otherAttack.psyDmgFactor;
            limitDmgTo = otherAttack.limitDmgTo;
            backstabMultiplier = otherAttack.backstabMultiplier;
            sidestabMultiplier = otherAttack.sidestabMultiplier;
            selfHeal = otherAttack.selfHeal;
            selfFocus = otherAttack.selfFocus;
            skillTags = otherAttack.skillTags;
            accuracyModifier = otherAttack.accuracyModifier;
            targeting = otherAttack.targeting;
            reticlePattern = otherAttack.reticlePattern;
            statusEffects = otherAttack.statusEffects;
            runsScripts = otherAttack.runsScripts;
            extraData = otherAttack.extraData;
            afterAttack = otherAttack.afterAttack;
            particles = otherAttack.particles;
            soundAndFXString = otherAttack.soundAndFXString;
            knockbackTiming = otherAttack.knockbackTiming;
            impactTiming = otherAttack.impactTiming;
            shakeMagnitude = otherAttack.shakeMagnitude;
            shakeDuration = otherAttack.shakeDuration;
            stopsCounters = otherAttack.stopsCounters;
            isSelfMoveAttack = otherAttack.isSelfMoveAttack;
            moveWithTarget = otherAttack.moveWithTarget;
            isOffensiveSkill = otherAttack.isOffensiveSkill;
            description = otherAttack.description;
        }
    }

    /// <summary>
    /// Create and Move elements are skipped entirely, so their flags keep whatever value they
    /// already had.
    /// </summary>
    public void processData()
    {
        if (element != "Create" && element != "Move")
        {
            // "ToTarget:" alone marks a self-moving attack. Otherwise "WithTarget" marks a self
            // move that also carries the target, but only when knockback is nonzero; with
            // knockback 0 the tag has no effect here.
            if (extraData.Contains("ToTarget:"))
            {
                isSelfMoveAttack = true;
            }
            else if (extraData.Contains("WithTarget") && knockback != 0)
            {
                isSelfMoveAttack = true;
                moveWithTarget = true;
            }

            // Any positive strength or psy factor, or any status effect, makes the skill offensive
            // unless its element is Shield. A Shield skill that applies a status effect therefore
            // stays non-offensive.
            if (strengthDmgFactor > 0 || psyDmgFactor > 0 || statusEffects.Count > 0)
            {
                if (element != "Shield")
                {
                    isOffensiveSkill = true;
                }
            }
        }
    }
}
