/*
 * Holds one character's data as public fields, with no behaviour of its own: names, class,
 * presentation, movement, skills, attributes, inventory, equipment and several stat tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Recruit
{
    public string category = "character";

    public List<string> charName;

    public List<string> raceAndGender;

    public string charClass;

    public string baseClass;

    public string spriteSet;

    public string voiceSet;

    public float voicePitch;

    public string defaultSkillAnim;

    /// <summary>
    /// Unlike the other string fields apart from category, these two start as empty strings rather
    /// than null.
    /// </summary>
    public string defaultFacialExpression = "";

    public string moveSound = "";

    public PortraitValues portrait;

    public string moveType;

    public string defaultMoveType;

    public Dictionary<string, int> statGrowths;

    public List<SkillProgression> skillProgression;

    public List<UnitTag> tags;

    /// <summary>
    /// These four lists start empty, so entries can be added straight away; every other list and
    /// dictionary field stays null until assigned.
    /// </summary>
    public List<string> skills =  new List<string>();
    public List<string> masteries =  new List<string>();

    public List<string> counterAttacks =  new List<string>();
    public List<Memory> memories =  new List<Memory>();

    public List<Dictionary<string, string>> physicalAttributes;

    public List<Dictionary<string, string>> personalityAttributes;

    public Dictionary<string, string> lifeSkill;
    public List<Item> inventory;

    public Dictionary<string, int> equipment;

    public Dictionary<string, int> stats;

    public Dictionary<string, int> baseStats;

    public Dictionary<string, int> startingStats;
}
