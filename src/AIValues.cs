using UnityEngine;
using System.Collections.Generic;

public class AIValues {
	// profile name
	public string profileName;

	// selection method should be one of: [Consider All, Final Threats Near]
	public string selectionMethod;

	// a short description that goes with the profile
	public string description;

	// AI handicap
	public int handicapLvl;

	// aggression multiplier; the higher this value, the more frequently the enemy will be aggressive, ie, moving
	// towards people to attack them instead of retreating away (to heal, e.g.)
	public float aggressionMultiplier;

	// defense; the higher this value, the more likely the enemy is to attack units wth high defense
	// recommended range: 0–5
	public float defenseConstant;

	// danger; the higher this value, the more likely the enemy is to attack units that can hit it back
	public float dangerConstant;

	// healing; the higher this value, the more likely the enemy is to attack allied healers
	public float healingConstant;

	// energy; the higher this value, the more likely the enemy is to attack units w/ low energy
	public float energyConstant;

	// accuracy; the higher this is, the more likely an enemy unit will be to attack enemies with low evade
	public float accuracyConstant;

	// env damage; the higher this is, the more likely an enemy unit will be to lure people towards env damage sources
	public float envDamageConstant;

	// cost, or how expensive it is to kill a unit in, e.g., damage from env attacks; the higher this is, the more
	// expensive these costs are perceived to be (thus discouraging them more)
	public float costConstant;
	
	// counter; the higher this value, the more likely the enemy is to be 'afraid' and avoid coming into contact 
	// with other enemies' countering attacks
	public float counterConstant;

	// (extra phrasing: a unit is considered to be lethally countered if the target's current hitpoints are less
	// than or equal to the counterattack damage they would take)
	// lethal counter; the higher this value, the more likely the enemy is to be 'afraid' and avoid coming into
	// contact with other enemies' *lethal* countering attacks
	// this should be greater than the general 'counter' value, since lethal counters should incur additional 
	// (ie, more intense) fear
	public float lethalCounterConstant;

	// the proportion of a target's maxHP that is considered 'low' health. hitting such a target gets a multiplier
	// applied afterward. currently at 35%
	public float lowHealthProportion;

	/// <summary>
	/// The multiplier applied after hitting a target that falls under lowHealthProportion.
	/// </summary>
	public float lowHealthConstant;

	// a multiplier for healing units; allied healer's health gets multiplied by this value
	public float healerMultiplier;

	// a multiplier for protected units; allied protected units' (ie, units who don't have the 'Protect' trait)
	// health gets multiplied by this amount
	public float protectedMultiplier;

	// item use gate; the higher the value here, the less willing the AI will be to consider using items to affect
	// other units in battle
	// default value is 1
	public float itemUseGate;

	// greed constant
	// the lower this value, the more likely it is that AI grubs for weapons/energy drops left by the CPU when battle ends
	public float greedConstant;

	// grab-a-sack constant
	// this number gets added to the calculated target score for potential moves (mv-att) that target gold sacks; the higher this is,
	// the more likely the AI units are to grab sacks (other things being equal)
	public float grabSackConstant;

	// long range gate
	// proportion of max dist. that must be covered for the AI to consider that area a place it's
	// 'safe enough' to move to - will ignore areas further away than this
	public float longRangeGate;

	// forge path gate
	// proportion of max dist. that must be covered for the AI to consider that area a place it's
	// 'safe enough' to move to - will ignore areas further away than this. if the path exceeds the gate
	// defined here, an otherwise viable attack will not be carried, nor considered viable.
	public float forgePathGate;

	// long range constant
	// the effect the sum of the distances moved by a long-range move have on the resulting long-range
	// move's value; will subtract this value times the sum of move distances
	public float longRangeConstant;

	// attack bridges multiplier
	// site values (and target unit values?) get multiplied by this much if there's an attack-bridge on the path to them
	public float attackBridgesMultiplier;

	// unpredictability constant
	// adds random numeric noise to move values
	public float unpredictabilityConstant;

	// afterAtkValues
	public Dictionary<string, float> afterAtkValues;



	/* called once each per CPU-faction unit before beginning decision-making; copies the global
	   handicap value unless the AI Values profile specified a manual handicap value.
	*/
	public void setHandicap() {

		// -1 marks "no manual handicap"; only then is the global value copied, so a profile's own
		// value is kept and repeated calls leave it alone.
		if (this.handicapLvl == -1) {
			this.handicapLvl = Util.aiHandicap;
		}

	}



	/// <summary>
	/// Logs only part of the profile; the counter, gate and long-range values are left out.
	/// </summary>
	public void listValues() {
		Logger.Log("profile: " + profileName + " (AI handicap: " + handicapLvl + ")");
		Logger.Log("  - description = " + description);
		Logger.Log("  - aggressionMultiplier = " + aggressionMultiplier);
		Logger.Log("  - defenseConstant = " + defenseConstant);
		Logger.Log("  - dangerConstant = " + dangerConstant);
		Logger.Log("  - healingConstant = " + healingConstant);
		Logger.Log("  - energyConstant = " + energyConstant);
		Logger.Log("  - greedConstant = " + greedConstant);
	}




	// default constructor
	public AIValues() {
		this.profileName = "Default";
		this.selectionMethod = "Consider All";
		this.description = "";
		// -1 is the "not set" marker that setHandicap() replaces with the global handicap.
		this.handicapLvl = -1;

		// Default profile values used whenever a profile doesn't replace them.
		this.aggressionMultiplier = 1.3f;

		this.defenseConstant = 1f;
		this.dangerConstant = 1.8f;
		this.healingConstant = 1.5f;
		this.energyConstant = 1.2f;

		this.accuracyConstant = 0.75f;

		this.envDamageConstant = 2f;
		this.costConstant = 0.75f;

		this.counterConstant = 0.5f;
		// Kept well above counterConstant (2.8 against 0.5), so that a lethal counter weighs more
		// than an ordinary one.
		this.lethalCounterConstant = 2.8f;

		// With the default 0.35, a target at 35 of 100 max HP or less counts as low health.
		this.lowHealthProportion = 0.35f;
		// The multiplier applied to a low-health target's score; at the default it is ten times
		// the base.
		this.lowHealthConstant = 10f;

		this.healerMultiplier = 1.8f;
		this.protectedMultiplier = 1.5f;

		this.itemUseGate = 1f;
		this.greedConstant = 0.05f;

		this.grabSackConstant = 0.2f;

		// A proportion of max distance; the default 0.08 means 8%.
		this.longRangeGate = 0.08f;
		this.forgePathGate = 0.01f;
		// Subtracted per unit of summed move distance; at 0.01, a total of 20 tiles removes 0.2.
		this.longRangeConstant = 0.01f;

		// Below 1, so a bridge on the path lowers the site's value by 15% at the default.
		this.attackBridgesMultiplier = 0.85f;

		this.unpredictabilityConstant = 0.1f;

		// Keyed by the state a unit is left in after attacking; these are the default bonuses per
		// state, and "Die" and "End Turn" add nothing.
		var sd = new Dictionary<string, float>();
		sd.Add("Die", 0f);
		sd.Add("End Turn", 0f);
		sd.Add("Can Move", 0.02f);
		sd.Add("Use Once", 0.1f);
		sd.Add("Unlimited", 0.15f);

		this.afterAtkValues = sd;
	}
}
