using System.Collections.Generic;

// basically, an aggregated collection of data that can be passed between various targetting methods/classes; represents
// an potential target.
public class PotentialTarget {
	// a unique ID for the target, in case we need it for sorting someday.
	public int uniqueID = -1;

	// the target's value, calculated elsewhere
	public float value;

	// a dictionary of IDs (of potential attackers) to preferred values (values that will ignore whatever 
	// the base value is); no reason for this to currently include the target's ID in here
	public Dictionary<int, float> preferredValues = new Dictionary<int, float>();

	// the x,y coords of target
	public List<int> coords = new List<int>();

	// the target's (LoadedCharacter) unit data
	public LoadedCharacter unitData;

	// is the target ally or an enemy? if ally, don't attack!
	public bool isAnAlly;

	// is the target a character? if not, is probably a CombatTerrain.
	// could, of course, be a bridge or something. or a catapult!
	public bool isCharacter;

	// is the target one a unit should avoid attacking? (i.e., a citadel)
	public bool isPassive;

	// is the target hidden? (e.g., a SpikeTrap or other trap)
	public bool isHidden;



	// given an attacker's ID, returns the preferred value, if it exists, or the base value if it does not
	public float getValueFor(int attackerID) {
		float retVal = this.value;

		// An attacker with no preferred entry gets the shared base value.
		if (this.preferredValues.ContainsKey(attackerID)) {
			retVal = this.preferredValues[attackerID];
		}

		return retVal;
	}



	// a method that calculates what the preferred value for a given attacker should be (for whatever reason);
	// takes a list of operators (eg, '*0.5', '+10', etc.) and runs them in order. (If a given attacker already
	// has a value in the dictionary, takes that as base value instead.)
	public void addPreferredValue(int forAttackerID, List<string> floatOperations) {
		// Attacker IDs below 0, a null list and an empty list are all ignored, so no entry gets
		// added.
		if (forAttackerID > -1 && floatOperations != null && floatOperations.Count > 0) {
			if (!this.preferredValues.ContainsKey(forAttackerID)) {
				// The first entry copies the base value, so operations start from value; later
				// calls build on the stored preferred value instead.
				this.preferredValues.Add(forAttackerID, this.value);
			}

			for (int i = 0; i < floatOperations.Count; i++) {
				// Operations are applied in order and each acts on the last result, so order
				// matters: from 10, '*0.5' then '+10' gives 15, while '+10' then '*0.5' gives 10.
				this.preferredValues[forAttackerID] = Util.operateFloat(floatOperations[i], this.preferredValues[forAttackerID]);
			}
		}
	}
}
