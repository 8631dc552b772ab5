/*
 * Holds one item's data and changes it through text operations. effectOnStat reads a stat
 * modifier, using 0 when the stat is absent. isEquippableType counts any useableWith value outside
 * a fixed list as equippable. alter passes an operation string and the current number to
 * Util.operate and stores the result for the value, the uses left or a stat.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item {

	public int itemID = -1;
	public string loadID = "";
	public string itemName = "";
	public string useableWith = "";
	public bool sellable = true;
	public bool canSellOut = true;
	public bool personalItem;
	public int commonality;
	public bool seenYet = true;
	public string baseMaterial = "";
	public List<string> bookContents = new List<string>();
	public int expScaledAgainstLevel = -1;
	public string masteriesReq = "";
	public string image = "";
	public string sound = "";
	public string description = "";
	public string generatedFrom = "";

	public Dictionary<string, int> statModifiers = new Dictionary<string, int>();
	public string grantedSkills = "";
	public string grantedStatus = "";
	public string removedStatus = "";
	public string grantedTags = "";
	public string runsScripts = "";
	public string altersEquipment = "";

	public int maxUses;
	public int usesRemaining = 0;

	public int grantsExperience;

	public int value;

	public int effectOnStat(string statName){
		int toReturn = 0;
		// TryGetValue leaves toReturn at 0 when the stat is missing.
		this.statModifiers.TryGetValue(statName, out toReturn);
		return toReturn;
	}

	public bool isEquippableType(){
		bool toReturn = false;
		// Only these five categories are excluded, so any other value counts as equippable.
		if (useableWith != "Not Found" && useableWith != "Consumable" && useableWith != "Key" &&
				useableWith != "Quest" && useableWith != "None") {
			toReturn = true;
		}
		return toReturn;
	}

	public void alter(string attributeName, string operation) {
		if (attributeName == "Value") {
			value = Util.operate (operation, value);
			// Value is clamped so it never drops below zero.
			if (value < 0) {
				value = 0;
			}
		}else if(attributeName == "Uses Left") {
			// An item that has no uses left is left unchanged.
			if (usesRemaining > 0) {
				usesRemaining = Util.operate (operation, usesRemaining);
				bool foundEqual = false;
				if (operation.Contains ("=")) {
					foundEqual = true;
				}
				// Without "=", the result is raised to at least 1, so a relative change never uses
				// up the item; with "=", any result is kept, even 0.
				if (!foundEqual && usesRemaining < 1) {
					usesRemaining = 1;
				}
			}
		}else{
			// An unknown attribute is added as a stat starting at 0 before the operation is
			// applied.
			if (!statModifiers.ContainsKey (attributeName)) {
				statModifiers.Add (attributeName, 0);
			}
			statModifiers [attributeName] = Util.operate (operation, statModifiers [attributeName]);
		}
	}


}
