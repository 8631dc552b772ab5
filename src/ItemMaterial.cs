/*
 * Builds a material definition from string key/value pairs and applies its stat operations to an
 * item's generated stats. shouldModifyItem matches only when both the material name and the
 * category are equal. modifyStatModifiers copies the input stats and applies each of the
 * material's operation strings through Util.operateFloat. It then rounds every result to an int.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemMaterial {

	public string materialName = "";
	public string forCategory = "";
	public string valueMod = "";
	public int baseDurability = 10;
	public Dictionary<string, string> statModifiers = new Dictionary<string, string>();

	public ItemMaterial(Dictionary<string,string> dictionaryToConvert = null){
		if (dictionaryToConvert != null) {
			foreach(KeyValuePair<string,string> newKvp in dictionaryToConvert) {
				string key = newKvp.Key.ToString ();
				string value = newKvp.Value.ToString ();
				// Keys other than these five are ignored, and "~~" in the material name is stored
				// as an apostrophe.
				if (key == "mat") {
					this.materialName = value.Replace ("~~", "'");
				} else if (key == "cat") {
					this.forCategory = value;
				} else if (key == "valueMod") {
					this.valueMod = value;
				} else if (key == "baseDurability") {
					// int.Parse throws on a value that is not a number.
					this.baseDurability = int.Parse(value);
				} else if (key == "statMods") {
					// The expected form is "stat,operation/stat,operation", so two pairs give two
					// entries; Add throws if a stat name appears twice.
					List<string> statMods = Util.splitString (value, '/');
					for (int i = 0; i < statMods.Count; i++) {
						List<string> modStatTypeNOperation = Util.splitStringInTwo (statMods [i], ',');
						this.statModifiers.Add (modStatTypeNOperation [0], modStatTypeNOperation [1]);
					}
				}
			}
		}
	}

	public bool shouldModifyItem(string itemCategory, string itemMaterial){
		bool toReturn = false;
		if (this.materialName == itemMaterial && this.forCategory == itemCategory) {
			toReturn = true;
		}
		return toReturn;
	}

	public Dictionary<string,int> modifyStatModifiers(Dictionary<string,float> dictionaryToModify){
		// The work is done on a copy, so the caller's dictionary is not changed.
		Dictionary<string,float> temp = new Dictionary<string,float> ();
		Dictionary<string,int> toReturn = new Dictionary<string,int> ();
		if (dictionaryToModify != null) {
			foreach (KeyValuePair<string, float> kvp in dictionaryToModify) {
				temp.Add (kvp.Key, kvp.Value);
			}
			foreach (KeyValuePair<string, string> kvp in this.statModifiers) {
				if (temp.ContainsKey (kvp.Key)) {
					temp [kvp.Key] = Util.operateFloat (kvp.Value, temp [kvp.Key]);
				} else {
					// A stat the material changes but the input lacks starts from 0.
					temp.Add (kvp.Key, Util.operateFloat (kvp.Value, 0));
				}
			}
			foreach (KeyValuePair<string, float> kvp in temp) {
				toReturn.Add (kvp.Key, Util.roundToInt(kvp.Value));
			}
		} else {
			// Null input is logged and an empty dictionary is returned.
			Logger.Log ("   ERROR: base gen stats are null!");
		}
		return toReturn;
	}
}
