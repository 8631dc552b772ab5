/*
 * Converts game data between objects and their saved string forms. Conditions are turned into
 * comma-separated strings, and portrait names are parsed into PortraitValues. A unit is built
 * either from defaults or from a template dictionary. For portraits, createPortraitValuesFor fills
 * the element IDs, and getPortraitElementNums pulls index numbers out of those IDs.
 * getPortraitMaximums gives upper bounds under the same nine keys ("SkinPalette" through "Hair
 * 2"), so the two dictionaries can be read side by side. getPotentialRacesFromClass maps a class
 * name to the races whose maxima apply.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Numerics;
using TMPro;
using System.Globalization;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public static partial class Util
{

    #region SAVE AND LOAD UTIL

    #region CONVERT TO/FROM OBJECT DATA

    #region CONVERT TO STRING
    /// <summary>
    /// Builds the string as the condition name followed by comma-separated fields, with the field
    /// order set by which name matched. Optional fields are appended only when their list is long
    /// enough, so short data gives a shorter string instead of an index error. A name matching no
    /// branch returns the bare name. Example: "Delay Maneuvers" with forArmy printing as 2 and
    /// intData [3] gives "Delay Maneuvers,2,3".
    /// </summary>
    public static string convertConditionToString(Condition condition) {
		string returnString = condition.name;
		if(condition.name == "New Army") {
			// All three strings are written or none: with two or fewer entries the result is just
			// "New Army".
			if(condition.stringData.Count > 2) {
				returnString += ("," + condition.stringData[0] + "," + condition.stringData[1] + "," + condition.stringData[2]);
			};
		} else if(condition.name == "Go First") {
			returnString += ("," + condition.forArmy.ToString());
		} else if(condition.name == "Delay Maneuvers") {
			returnString += ("," + condition.forArmy.ToString());
			if(condition.intData.Count > 0) {
				returnString += ("," + condition.intData[0].ToString());
			};
		} else if(condition.name == "Roster Number") {
			returnString += ("," + condition.forArmy.ToString());
			if(condition.intData.Count > 0) {
				returnString += ("," + condition.intData[0].ToString());
			};
		} else if(condition.name == "Item Use") {
			returnString += ("," + boolToString(condition.boolData));
		} else if(condition.name == "Fog of War") {
			returnString += ("," + boolToString(condition.boolData));
		} else if(condition.name == "Ally Pass-Through") {
			returnString += ("," + boolToString(condition.boolData));
		} else if(condition.name == "Death Rules") {
			if(condition.stringData.Count > 0) {
				returnString += ("," + condition.stringData[0]);
			};
		} else if(condition.name == "Exploration Mode") {
			returnString += ("," + boolToString(condition.boolData));
		} else if(condition.name == "Bar Skills") {
			// The whole stringData list is joined through concatenateStringList with a comma
			// separator, so the number of fields after the name varies with the list length.
			returnString += ("," + concatenateStringList(condition.stringData, ",", true, 0));
		} else if(condition.name == "Use Items") {
			returnString += ("," + boolToString(condition.boolData));
		} else if(condition.name == "Post-Battle Looting") {	
			returnString += ("," + boolToString(condition.boolData));
		} else if(condition.name == "Attack Bridges") {
			// Unlike most branches, forArmy is written here only when a float exists, so an empty
			// floatData gives the bare name.
			if(condition.floatData.Count > 0) {
				returnString += ("," + condition.forArmy.ToString());
				// InvariantCulture keeps the decimal separator as '.' on every locale; a culture
				// using ',' would split the number across two fields of this comma-separated
				// string.
				returnString += ("," + condition.floatData[0].ToString(CultureInfo.InvariantCulture));
			};
		} else if(condition.name == "Fatigue") {
			returnString += ("," + condition.forArmy.ToString());
			if(condition.intData.Count > 0) {
				returnString += ("," + condition.intData[0].ToString());
			};
		} else if(condition.name == "Recover") {
			returnString += ("," + condition.forArmy.ToString());
			// Both floats are needed; with only one float neither is written, leaving just the
			// name and forArmy.
			if(condition.floatData.Count>1) {
				returnString += ("," + condition.floatData[0].ToString(CultureInfo.InvariantCulture) + "," + condition.floatData[1].ToString(CultureInfo.InvariantCulture));
			};	
		} else if(condition.name == "Deployment") {
			returnString += ("," + condition.forArmy.ToString());
			if(condition.intData.Count > 0) {
				returnString += ("," + condition.intData[0].ToString());
			};
			if(condition.stringData.Count > 0) {
				returnString += ("," + condition.stringData[0]);
			};
		} else if(condition.name == "Kill-All Victory") {
			returnString += ("," + condition.forArmy.ToString());
			returnString += ("," + boolToString(condition.boolData));
		} else if(condition.name == "Defeat Army") {
			returnString += ("," + condition.forArmy.ToString());
			if(condition.intData.Count > 0) {
				returnString += ("," + condition.intData[0].ToString());
			};
		} else if(condition.name == "Protect Char") {
			returnString += ("," + condition.forArmy.ToString());
			if(condition.stringData.Count > 0) {
				returnString += ("," + condition.stringData[0]);
			};
		} else if(condition.name == "Capture Char") {
			returnString += ("," + condition.forArmy.ToString());
			if(condition.stringData.Count > 0) {
				returnString += ("," + condition.stringData[0]);
			};
		} else if(condition.name == "Weather") {
			if(condition.stringData.Count > 0) {
				returnString += ("," + condition.stringData[0]);
			};
		} else if(condition.name == "Global Lighting") {
			// All five lighting floats must be present, or none are written.
			if(condition.floatData.Count > 4) {
				returnString += ("," + condition.floatData[0].ToString(CultureInfo.InvariantCulture) + "," + condition.floatData[1].ToString(CultureInfo.InvariantCulture) + "," + condition.floatData[2].ToString(CultureInfo.InvariantCulture) + "," + condition.floatData[3].ToString(CultureInfo.InvariantCulture) + "," + condition.floatData[4].ToString(CultureInfo.InvariantCulture));
			};
		} else if(condition.name == "Calendar") {
			if(condition.stringData.Count > 0) {
				returnString += ("," + condition.stringData[0]);
			};
			// The bool is always written, so its position depends on whether stringData had an
			// entry: "Calendar,x,T..." versus "Calendar,<bool>".
			returnString += ("," + boolToString(condition.boolData));
		} else if(condition.name == "Defeat Scene") {
			returnString += ("," + condition.forArmy.ToString());
			if(condition.stringData.Count > 0) {
				returnString += ("," + condition.stringData[0]);
			};
		} else if(condition.name == "Set Army Alliance") {
			// Every int is written in list order with no forArmy field; an empty list gives the
			// bare name.
			for(int i=0;i<condition.intData.Count;i++) {
				returnString += ("," + condition.intData[i].ToString());
			};
		} else if(condition.name == "Set Army Color") {
			returnString += ("," + condition.forArmy.ToString());
			if(condition.stringData.Count > 0) {
				returnString += ("," + condition.stringData[0]);
			};
		} else if(condition.name == "Space Bonus") {
			// Needs at least three ints: the first two are written, then each string is paired
			// with intData[i+2]. Example: intData [1,2,5,7] and stringData ["a","b","c"] give
			// "Space Bonus,1,2,a,5,b,7"; "c" is skipped because index 4 does not exist.
			if(condition.intData.Count > 2) {
				returnString += ("," + condition.intData[0].ToString() + "," + condition.intData[1].ToString());
				for(int i=0;i<condition.stringData.Count;i++) {
					if(condition.intData.Count > (i+2)) {
						returnString += ("," + condition.stringData[i] + "," + condition.intData[i+2].ToString());
					};
				};
			};
		} else if(condition.name == "Space Damage") {
			// Written only when three ints and at least one string are present; otherwise the
			// result is just the name.
			if(condition.intData.Count > 2 && condition.stringData.Count > 0) {
				returnString += ("," + condition.intData[0].ToString() + "," + condition.intData[1].ToString() + "," + condition.intData[2].ToString());
				returnString += ("," + condition.stringData[0]);
			};
		};
		return returnString;
	}
    #endregion

    #region CONVERT FROM PORTRAIT

    // Build a Portrait (or a Portrait-as-object) from a portraitName. Deserializer.
    public static PortraitValues createPortraitValuesFor(string portraitName) {
		// A generated name is a '/'-separated list of "Key,Value" entries. Part values may carry
		// placement as "id(x_y_scale)". Example: "Generated:Species,Human/Head,head3(1.5_-2_0.9)"
		// sets race to "Human" and head ID and image to "head3", with X 1.5, Y -2 and scale 0.9.
		Logger.Log("   running createPortraitValuesFor() " + portraitName + " in Util");
		PortraitValues returnValues = new PortraitValues();
		// A null name returns null (see the else branch) rather than an empty PortraitValues, so
		// callers must check for null.
		if(portraitName != null) {
			if(portraitName.Contains("Generated:")) {
				// Replace removes every occurrence of the prefix, wherever it appears, not only at
				// the start.
				portraitName = portraitName.Replace("Generated:", "");
				
				List<string> parts = splitString(portraitName, '/');
				for(int i=0;i<parts.Count;i++) {
					// Only elementParts[0] (the key) and elementParts[1] (the value) are read.
					// Keys matching no branch are ignored.
					List<string> elementParts = splitString(parts[i], ',');
					if(elementParts[0] == "Species") {
						returnValues.race = elementParts[1];
					} else if(elementParts[0] == "Gender") {
						returnValues.gender = elementParts[1];
					} else if(elementParts[0] == "Class") {
						returnValues.charClass = elementParts[1];
					} else if(elementParts[0] == "SkinPalette") {
						// Palette values go through int.Parse, so a non-numeric value throws a
						// FormatException instead of being skipped.
						returnValues.skinPalette = int.Parse(elementParts[1]);
					} else if(elementParts[0] == "EyePalette") {
						returnValues.eyePalette = int.Parse(elementParts[1]);
					} else if(elementParts[0] == "HairPalette") {
						returnValues.hairPalette = int.Parse(elementParts[1]);
					} else if(elementParts[0] == "Head") {
						// The parenthesized form also sets placement. The plain form sets only the
						// ID and image, leaving X, Y and scale at the PortraitElement defaults.
						if(elementParts[1].Contains("(")) {
							// The ")" is stripped first so that splitting on '(' leaves the ID in
							// piece 0 and "x_y_scale" in piece 1.
							elementParts[1] = elementParts[1].Replace(")", "");
							List<string> elementSubParts = splitString(elementParts[1], '(');
							returnValues.head.elementID = elementSubParts[0];
							returnValues.head.image = elementSubParts[0];
							// X is required; Y and scale are optional and keep their defaults when
							// the underscore-separated list is shorter.
							List<string> xy = splitString(elementSubParts[1], '_');
							returnValues.head.elementX = float.Parse(xy[0]);
							if(xy.Count > 1) {
								returnValues.head.elementY = float.Parse(xy[1]);
							};
							if(xy.Count > 2) {
								returnValues.head.elementScale = float.Parse(xy[2]);
							};
						} else {
							returnValues.head.elementID = elementParts[1];
							returnValues.head.image = elementParts[1];
						};
					} else if(elementParts[0] == "HairHorns") {
						if(elementParts[1].Contains("(")) {
							elementParts[1] = elementParts[1].Replace(")", "");
							List<string> elementSubParts = splitString(elementParts[1], '(');
							returnValues.hairHornsSpikes.elementID = elementSubParts[0];
							returnValues.hairHornsSpikes.image = elementSubParts[0];
							List<string> xy = splitString(elementSubParts[1], '_');
							returnValues.hairHornsSpikes.elementX = float.Parse(xy[0]);
							if(xy.Count > 1) {
								returnValues.hairHornsSpikes.elementY = float.Parse(xy[1]);
							};
							if(xy.Count > 2) {
								returnValues.hairHornsSpikes.elementScale = float.Parse(xy[2]);
							};
						} else {
							returnValues.hairHornsSpikes.elementID = elementParts[1];
							returnValues.hairHornsSpikes.image = elementParts[1];
						};
					} else if(elementParts[0] == "HairHorns2") {
						if(elementParts[1].Contains("(")) {
							elementParts[1] = elementParts[1].Replace(")", "");
							List<string> elementSubParts = splitString(elementParts[1], '(');
							returnValues.hairHornsSpikes2.elementID = elementSubParts[0];
							returnValues.hairHornsSpikes2.image = elementSubParts[0];
							List<string> xy = splitString(elementSubParts[1], '_');
							returnValues.hairHornsSpikes2.elementX = float.Parse(xy[0]);
							if(xy.Count > 1) {
								returnValues.hairHornsSpikes2.elementY = float.Parse(xy[1]);
							};
							if(xy.Count > 2) {
								returnValues.hairHornsSpikes2.elementScale = float.Parse(xy[2]);
							};
						} else {
							returnValues.hairHornsSpikes2.elementID = elementParts[1];
							returnValues.hairHornsSpikes2.image = elementParts[1];
						};
					} else if(elementParts[0] == "EyeL") {
						if(elementParts[1].Contains("(")) {
							elementParts[1] = elementParts[1].Replace(")", "");
							List<string> elementSubParts = splitString(elementParts[1], '(');
							returnValues.eyeL.elementID = elementSubParts[0];
							returnValues.eyeL.image = elementSubParts[0];
							List<string> xy = splitString(elementSubParts[1], '_');
							returnValues.eyeL.elementX = float.Parse(xy[0]);
							if(xy.Count > 1) {
								returnValues.eyeL.elementY = float.Parse(xy[1]);
							};
							if(xy.Count > 2) {
								returnValues.eyeL.elementScale = float.Parse(xy[2]);
							};
						} else {
							returnValues.eyeL.elementID = elementParts[1];
							returnValues.eyeL.image = elementParts[1];
						};
					} else if(elementParts[0] == "EyeR") {
						if(elementParts[1].Contains("(")) {
							elementParts[1] = elementParts[1].Replace(")", "");
							List<string> elementSubParts = splitString(elementParts[1], '(');
							returnValues.eyeR.elementID = elementSubParts[0];
							returnValues.eyeR.image = elementSubParts[0];
							List<string> xy = splitString(elementSubParts[1], '_');
							returnValues.eyeR.elementX = float.Parse(xy[0]);
							if(xy.Count > 1) {
								returnValues.eyeR.elementY = float.Parse(xy[1]);
							};
							if(xy.Count > 2) {
								returnValues.eyeR.elementScale = float.Parse(xy[2]);
							};
						} else {
							returnValues.eyeR.elementID = elementParts[1];
							returnValues.eyeR.image = elementParts[1];
						};
					} else if(elementParts[0] == "Nose") {
						if(elementParts[1].Contains("(")) {
							elementParts[1] = elementParts[1].Replace(")", "");
							List<string> elementSubParts = splitString(elementParts[1], '(');
							returnValues.nose.elementID = elementSubParts[0];
							returnValues.nose.image = elementSubParts[0];
							List<string> xy = splitString(elementSubParts[1], '_');
							returnValues.nose.elementX = float.Parse(xy[0]);
							if(xy.Count > 1) {
								returnValues.nose.elementY = float.Parse(xy[1]);
							};
							if(xy.Count > 2) {
								returnValues.nose.elementScale = float.Parse(xy[2]);
							};
						} else {
							returnValues.nose.elementID = elementParts[1];
							returnValues.nose.image = elementParts[1];
						};
					} else if(elementParts[0] == "Mouth") {
						if(elementParts[1].Contains("(")) {
							elementParts[1] = elementParts[1].Replace(")", "");
							List<string> elementSubParts = splitString(elementParts[1], '(');
							returnValues.mouthSnout.elementID = elementSubParts[0];
							returnValues.mouthSnout.image = elementSubParts[0];
							List<string> xy = splitString(elementSubParts[1], '_');
							returnValues.mouthSnout.elementX = float.Parse(xy[0]);
							if(xy.Count > 1) {
								returnValues.mouthSnout.elementY = float.Parse(xy[1]);
							};
							if(xy.Count > 2) {
								returnValues.mouthSnout.elementScale = float.Parse(xy[2]);
							};
						} else {
							returnValues.mouthSnout.elementID = elementParts[1];
							returnValues.mouthSnout.image = elementParts[1];
						};
					} else if(elementParts[0].Contains("Accessory-")) {
						PortraitElement addElement = new PortraitElement();
						List<string> elementSubParts0 = splitStringInTwo(elementParts[0], '-');
						addElement.accessoryType = elementSubParts0[1];
						// An accessory is added only in the parenthesized form; a plain
						// "Accessory-x,id" entry creates an element that is never stored.
						if(elementParts[1].Contains("(")) {
							elementParts[1] = elementParts[1].Replace(")", "");
							List<string> elementSubParts = splitString(elementParts[1], '(');
							addElement.elementID = elementSubParts[0];
							addElement.image = elementSubParts[0];
							List<string> xy = splitString(elementSubParts[1], '_');
							addElement.elementX = float.Parse(xy[0]);
							if(xy.Count > 1) {
								addElement.elementY = float.Parse(xy[1]);
							};
							if(xy.Count > 2) {
								addElement.elementScale = float.Parse(xy[2]);
							};
							returnValues.accessories.Add(addElement);
						};
					};
				};
			} else {
				// Any name without the generated prefix is treated as a unique portrait. If
				// findPortraitDataPos returns null, only isUniquePortrait and pName are set.
				returnValues.isUniquePortrait = true;
				returnValues.pName = portraitName;
				HeadElementPositions hep = findPortraitDataPos(true, "", null, portraitName);
				if(hep != null) {
					returnValues.baseScale = hep.baseScale;
					returnValues.baseX = hep.baseX;
					returnValues.race = hep.race;
					foreach(PortraitElement pe in hep.elementsWithPositions) {
						// Elements are sorted by substrings of their ID, checked in this order:
						// "eye" (then "L" for left, else right), "head", "mouth", "nose", "hands",
						// and everything else. Because only the first matching test is used, an ID
						// containing both "eye" and "head" goes to an eye slot.
						if(pe.elementID.Contains("eye")) {
							if(pe.elementID.Contains("L")) {
								returnValues.eyeL.elementID = pe.elementID;
								returnValues.eyeL.image = pe.image;
								returnValues.eyeL.elementScale = pe.elementScale;
								returnValues.eyeL.elementX = pe.elementX;
								returnValues.eyeL.elementY = pe.elementY;
							} else {
								returnValues.eyeR.elementID = pe.elementID;
								returnValues.eyeR.image = pe.image;
								returnValues.eyeR.elementScale = pe.elementScale;
								returnValues.eyeR.elementX = pe.elementX;
								returnValues.eyeR.elementY = pe.elementY;
							};
						} else if(pe.elementID.Contains("head")) {
							returnValues.head.elementID = pe.elementID;
							returnValues.head.image = pe.image;
							returnValues.head.elementScale = pe.elementScale;
							returnValues.head.elementX = pe.elementX;
							returnValues.head.elementY = pe.elementY;
						} else if(pe.elementID.Contains("mouth")) {
							returnValues.mouthSnout.elementID = pe.elementID;
							returnValues.mouthSnout.image = pe.image;
							returnValues.mouthSnout.elementScale = pe.elementScale;
							returnValues.mouthSnout.elementX = pe.elementX;
							returnValues.mouthSnout.elementY = pe.elementY;
						} else if(pe.elementID.Contains("nose")) {
							returnValues.nose.elementID = pe.elementID;
							returnValues.nose.image = pe.image;
							returnValues.nose.elementScale = pe.elementScale;
							returnValues.nose.elementX = pe.elementX;
							returnValues.nose.elementY = pe.elementY;
						} else if(pe.elementID.Contains("hands")) {
							// IDs containing "hands" are stored in the nose slot.
							// getPortraitElementNums matches this by stripping "hands" from the
							// nose ID for Shadowling.
							returnValues.nose.elementID = pe.elementID;
							returnValues.nose.image = pe.image;
							returnValues.nose.elementScale = pe.elementScale;
							returnValues.nose.elementX = pe.elementX;
							returnValues.nose.elementY = pe.elementY;
						} else {
							// Every unmatched element writes to the same hairHornsSpikes slot, so
							// with several such elements the last one in the list wins.
							returnValues.hairHornsSpikes.elementID = pe.elementID;
							returnValues.hairHornsSpikes.image = pe.image;
							returnValues.hairHornsSpikes.elementScale = pe.elementScale;
							returnValues.hairHornsSpikes.elementX = pe.elementX;
							returnValues.hairHornsSpikes.elementY = pe.elementY;
						};
					};
					// Skin and hair palettes are reset to 0 for unique portraits; eyePalette is
					// left at its default.
					returnValues.skinPalette = 0;
					returnValues.hairPalette = 0;
				};
			};
		} else {
			returnValues = null;
		};
		return returnValues;
	}

	// Get a dictionary indexing the indices of each portrait element to and 
	//    from its corresponding base image.
	public static Dictionary<string, int> getPortraitElementNums(PortraitValues portrait) {
		// Each part number starts at -1, which survives only when that element's ID is null.
		// int.TryParse sets its output to 0 on failure, so an ID that is not numeric after
		// stripping yields 0, not -1. Example: head ID "head4" gives Head 4, while "headX" gives
		// 0.
		Dictionary<string, int> paletteOrElementNums = new Dictionary<string, int>();
		
		int head = -1;
		int mouth = -1;
		int eyes = -1;
		int nose = -1;
		int hair = -1;
		int hair2 = -1;
		
		// Only mouthSnout is null-checked. The head, eye, nose and hair element objects must be
		// non-null, or reading elementID throws.
		if(portrait.head.elementID != null) {
			int.TryParse(portrait.head.elementID.Replace("head",""), out head);
		};
		if(portrait.mouthSnout != null) {
			if(portrait.mouthSnout.elementID != null) {
				int.TryParse(portrait.mouthSnout.elementID.Replace("mouth",""), out mouth);
			};
		};
		// Lissit and Golem read the right eye with only "eye" stripped. Other races, or these two
		// when eyeR has no ID, read the left eye with both "eye" and "L" stripped. Example:
		// "eye5L" gives 5.
		if(portrait.eyeR.elementID != null && (portrait.race == "Lissit" || portrait.race == "Golem")) {
			int.TryParse(portrait.eyeR.elementID.Replace("eye",""), out eyes);
		} else if(portrait.eyeL.elementID != null) {
			int.TryParse(portrait.eyeL.elementID.Replace("eye","").Replace("L",""), out eyes);
		};
		if(portrait.nose.elementID != null) {
			if(portrait.race == "Shadowling") {
				int.TryParse(portrait.nose.elementID.Replace("hands",""), out nose);
			} else {
				int.TryParse(portrait.nose.elementID.Replace("nose",""), out nose);
			};
		};
		// The prefix removed depends on race: "smokeplume" for Shadowling, "horn" plus "L" for
		// Spriggat. Other races must store a bare number as the ID.
		if(portrait.hairHornsSpikes.elementID != null) {
			if(portrait.race == "Shadowling") {
				int.TryParse(portrait.hairHornsSpikes.elementID.Replace("smokeplume",""), out hair);
			} else if(portrait.race == "Spriggat") {
				int.TryParse(portrait.hairHornsSpikes.elementID.Replace("horn","").Replace("L",""), out hair);
			} else {
				int.TryParse(portrait.hairHornsSpikes.elementID, out hair);
			};
		};
		// Second hair slot mirrors the first: Shadowling strips "horns", and Spriggat strips
		// "horn" plus "R" (the right-hand counterpart of the "L" above).
		if(portrait.hairHornsSpikes2.elementID != null) {
			if(portrait.race == "Shadowling") {
				int.TryParse(portrait.hairHornsSpikes2.elementID.Replace("horns",""), out hair2);
			} else if(portrait.race == "Spriggat") {
				int.TryParse(portrait.hairHornsSpikes2.elementID.Replace("horn","").Replace("R",""), out hair2);
			} else {
				int.TryParse(portrait.hairHornsSpikes2.elementID, out hair2);
			};
		};
		
		// Palette numbers are copied straight from the portrait; only the element numbers come
		// from parsing IDs.
		paletteOrElementNums.Add("SkinPalette", portrait.skinPalette);
		paletteOrElementNums.Add("EyePalette", portrait.eyePalette);
		paletteOrElementNums.Add("HairPalette", portrait.hairPalette);
		paletteOrElementNums.Add("Head", head);
		paletteOrElementNums.Add("Mouth", mouth);
		paletteOrElementNums.Add("Eyes", eyes);
		paletteOrElementNums.Add("Nose", nose);
		paletteOrElementNums.Add("Hair", hair);
		paletteOrElementNums.Add("Hair 2", hair2);
		
		return paletteOrElementNums;
	}

	public static Dictionary<string, int> getPortraitMaximums(List<string> raceAndGender, string charClass, bool isGenericPortrait, bool isUniquePortrait) {
		// raceAndGender[0] is the race, and raceAndGender[1] is compared with "Male" for Human,
		// Spirit and Lissit, so the list needs at least one entry (two for those races). Unique
		// portraits get -1 for all nine keys. Generic portraits get -1 only for EyePalette and the
		// element keys, keeping skin and hair palette maxima. Example: a non-generic Human Male
		// gets Head 9, Mouth 12, Hair 13.
		Dictionary<string, int> maxima = new Dictionary<string, int>();
		
		Logger.Log("running getPortraitMaximums(); raceAndGender[ 0 ] = " + raceAndGender[0]);
		
		if(isUniquePortrait) {
			maxima.Add("SkinPalette", -1);
		} else if(raceAndGender[ 0 ] == "Human") {
			maxima.Add("SkinPalette", 6);
		} else if(raceAndGender[ 0 ] == "Lissit") {
			maxima.Add("SkinPalette", 4);
		} else {
			maxima.Add("SkinPalette", -1);
		};
		
		// Unlike skin and hair palettes, the eye palette is also -1 for generic portraits.
		if((isGenericPortrait || isUniquePortrait)) {
			maxima.Add("EyePalette", -1);
		} else if(raceAndGender[ 0 ] == "Human") {
			maxima.Add("EyePalette", 5);
		} else if(raceAndGender[ 0 ] == "Lissit") {
			maxima.Add("EyePalette", 6);
		} else {
			maxima.Add("EyePalette", -1);
		};
		
		if(isUniquePortrait) {
			maxima.Add("HairPalette", -1);
		} else if(raceAndGender[ 0 ] == "Human" || raceAndGender[ 0 ] == "Lissit") {
			maxima.Add("HairPalette", 7);
		} else {
			maxima.Add("HairPalette", -1);
		};
		
		if((isGenericPortrait || isUniquePortrait)) {
			maxima.Add("Head", -1);
		} else if(raceAndGender[ 0 ] == "Human" || raceAndGender[ 0 ] == "Spirit") {
			maxima.Add("Head", 9);
		} else if(raceAndGender[ 0 ] == "Lissit") {
			maxima.Add("Head", 12);
		} else if(raceAndGender[ 0 ] == "Spriggat") {
			maxima.Add("Head", 9);
		} else if(raceAndGender[ 0 ] == "Golem") {
			maxima.Add("Head", 4);
		} else {
			maxima.Add("Head", -1);
		};
		
		if((isGenericPortrait || isUniquePortrait)) {
			maxima.Add("Mouth", -1);
		} else if(raceAndGender[ 0 ] == "Human") {
			if(raceAndGender[1] == "Male") {
				maxima.Add("Mouth", 12);
			} else {
				maxima.Add("Mouth", 8);
			};
		} else if(raceAndGender[ 0 ] == "Lissit") {
			maxima.Add("Mouth", 8);
		} else if(raceAndGender[ 0 ] == "Spirit") {
			if(raceAndGender[1] == "Male") {
				maxima.Add("Mouth", 12);
			} else {
				maxima.Add("Mouth", 8);
			};
		} else if(raceAndGender[ 0 ] == "Spriggat") {
			maxima.Add("Mouth", 7);
		} else if(raceAndGender[ 0 ] == "Shadowling") {
			maxima.Add("Mouth", 16);
		} else if(charClass == "Stone Golem") {
			maxima.Add("Mouth", 3);
		} else {
			maxima.Add("Mouth", -1);
		};
		
		if((isGenericPortrait || isUniquePortrait)) {
			maxima.Add("Eyes", -1);
		} else if(raceAndGender[ 0 ] == "Human" || raceAndGender[ 0 ] == "Spirit") {
			maxima.Add("Eyes", 6);
		} else if(raceAndGender[ 0 ] == "Lissit" || raceAndGender[ 0 ] == "Shadowling") {
			maxima.Add("Eyes", 12);
		} else if(raceAndGender[ 0 ] == "Spriggat") {
			maxima.Add("Eyes", 7);
		} else if(charClass == "Bronze Golem") {
			maxima.Add("Eyes", 4);
		} else if(charClass == "Stone Golem") {
			maxima.Add("Eyes", 9);
		} else {
			maxima.Add("Eyes", -1);
		};
		
		if((isGenericPortrait || isUniquePortrait)) {
			maxima.Add("Nose", -1);
		} else if(raceAndGender[ 0 ] == "Human") {
			maxima.Add("Nose", 11);
		} else if(raceAndGender[ 0 ] == "Spirit") {
			maxima.Add("Nose", 7);
		} else if(raceAndGender[ 0 ] == "Shadowling") {
			maxima.Add("Nose", 16);
		} else {
			maxima.Add("Nose", -1);
		};
		
		if((isGenericPortrait || isUniquePortrait)) {
			maxima.Add("Hair", -1);
		} else if(raceAndGender[ 0 ] == "Human") {
			if(raceAndGender[1] == "Male") {
				maxima.Add("Hair", 13);
			} else {
				maxima.Add("Hair", 18);
			};
		} else if(raceAndGender[ 0 ] == "Spirit") {
			maxima.Add("Hair", 6);
		} else if(raceAndGender[ 0 ] == "Lissit") {
			// Lissit males get -1 for Hair while females get 12; any gender other than "Male"
			// takes the female branch.
			if(raceAndGender[1] == "Male") {
				maxima.Add("Hair", -1);
			} else {
				maxima.Add("Hair", 12);
			};
		} else if(raceAndGender[ 0 ] == "Spriggat") {
			maxima.Add("Hair", 16);
		} else if(raceAndGender[ 0 ] == "Shadowling") {
			maxima.Add("Hair", 12);
		} else {
			maxima.Add("Hair", -1);
		};
		
		if((isGenericPortrait || isUniquePortrait)) {
			maxima.Add("Hair 2", -1);
		} else if(raceAndGender[ 0 ] == "Spriggat") {
			maxima.Add("Hair 2", 16);
		} else if(raceAndGender[ 0 ] == "Shadowling") {
			maxima.Add("Hair 2", 17);
		} else {
			maxima.Add("Hair 2", -1);
		};
		
		return maxima;
	}

	public static List<string> getPotentialRacesFromClass(string charClass) {
		// Maps a class name to candidate races by exact, case-sensitive string comparison. Any
		// unlisted class, including null, yields both "Human" and "Shadowling", so the list always
		// has at least one entry.
		List<string> races = new List<string>();
		
		if(charClass == "Spirit") {
			races.Add("Spirit");
		} else if(charClass == "Barudit" || charClass == "Gasul") {
			races.Add("Lissit");
		} else if(charClass == "Bronze Golem" || charClass == "Stone Golem") {
			races.Add("Golem");
		} else if(charClass == "Dark Spriggat" || charClass == "Frost Spriggat" || charClass == "Golden Spriggat" || charClass == "Red Spriggat") {
			races.Add("Spriggat");
		} else if(charClass == "Assassin" || charClass == "Axefighter" || charClass == "Bowman" || charClass == "Cavalier" 
					|| charClass == "Crossbowman" || charClass == "Engineer" || charClass == "Spearman" || charClass == "Swordsman") {
			races.Add("Human");
		} else {
			races.Add("Human");
			races.Add("Shadowling");
		};
		
		return races;
	}
	#endregion

    #region CONVERT FROM CHARACTER TEMPLATE (F.K.A. UNIT PROFILE)

    public static LoadedCharacter createBlankUnit(string loadID, int forPlayer) {
		// Looks up the template by loadID and converts it. When the library has no match, a log
		// line is written and null is returned, so callers must handle null.
		LoadedCharacter returnUnit = null;
		Dictionary<string, string> template = getUnitTemplateFromLibrary(loadID);
		
		Logger.Log("running createBlankUnit() in Util; loadID = " + loadID);
		
		if(template != null) {
			returnUnit = convertTemplateToUnit(template);
		} else {
			Logger.Log("   could not find unit with loadID " + loadID + "!");
		};
		
		return returnUnit;
	}

	public static LoadedCharacter formatNewUnitData() {
		// Builds a unit with every collection created empty or with defaults, so later code can
		// add to any of them without null checks. The stats come from getDefaultUnitStats, and
		// base and starting stats go through cloneDictionaryStringInt.
		LoadedCharacter unit = new LoadedCharacter();
		// UniqueID.nextCharID() is called on each invocation, so two units formatted this way get
		// IDs from successive calls.
		unit.uniqueID = UniqueID.nextCharID();
		// Two empty name slots; getName() below is called while both are still empty.
		unit.charName = new List<string>(new string[] { "", "" });
		// Four race/gender slots, with the third defaulting to "None"; getPortraitMaximums reads
		// slots 0 and 1 of this list.
		unit.raceAndGender = new List<string>(new string[] { "", "", "None", "" });
		unit.isProcGen = false;
		unit.stats = getDefaultUnitStats();
		unit.baseStats = cloneDictionaryStringInt(unit.stats);
		unit.startingStats = cloneDictionaryStringInt(unit.stats);
		unit.masteries = new List<string>();
		unit.skills = new List<string>();
		unit.counterAttacks = new List<string>();
		unit.passives = new List<Passive>();
		unit.tags = new List<UnitTag>();
		// Coordinates start as three zeros.
		unit.coords = new List<int>(new int[] { 0, 0, 0 });
		unit.statusEffects = new List<StatusEffect>();
		unit.inventory = new List<Item>();
		unit.equipment = getDefaultEquipment();
		unit.triggers = new List<string>();
		unit.skillsUsed = new List<string>();
		unit.skillProgression = new List<SkillProgression>();
		unit.moveType = "Land";
		unit.onDeath = "";
		// "Rest" is the only starting camp activity.
		unit.campActivities = new List<string>(new string[] { "Rest" });
		unit.projects = new Dictionary<string, List<int>>();
		unit.familiarity = new Dictionary<int, int>();
		unit.friendship = new Dictionary<int, int>();
		unit.romance = new Dictionary<int, int>();
		unit.nicknames = new Dictionary<int, string>();
		unit.dialogueHad = new Dictionary<int, string>();
		unit.statFXImmunities = new List<string>();
		unit.lifeSkill = new Dictionary<string, string>();
		unit.bioDetails = new Dictionary<string, List<string>>();
		unit.portrait = new PortraitValues();
		unit.defaultFacialExpression = "Blank";
		unit.dialogueSentences = new List<Dictionary<string, string>>();
		// getName() runs now, before any name is set. Strings are immutable, so whatever it
		// returns here stays fixed in tic and laugh and does not change when charName is filled in
		// later.
		unit.tic = new List<string>(new string[] { "...", unit.getName()+" looks uncomfortable" });
		unit.laugh = new List<string>(new string[] { " [" + unit.getName() + " laughs.] ", unit.getName() + " laughs" });
		unit.expletive = new List<string>(new string[] { "Wow" });
		unit.voiceSet = "";
		// A pitch of 1 is the neutral default; voiceSet stays empty until assigned.
		unit.voicePitch = 1f;
		return unit;
	}

	public static nodeData convertTemplateToUnitNode(Dictionary<string, string> dictionaryToConvert) {
		// Creates a node via set("u", "") and copies every template entry into its attributes.
		nodeData returnNode = new nodeData();
		returnNode.set("u", "");
		
		foreach(KeyValuePair<string, string> kvp in dictionaryToConvert) {
			// The "innerText" entry is left out, so only the remaining key/value pairs become
			// attributes.
			if(kvp.Key != "innerText") {
				returnNode.attributes.Add(kvp.Key, kvp.Value);
			};
		};
		
		return returnNode;
	}
	#endregion

    #endregion

    #endregion
}
