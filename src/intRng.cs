using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Holds an inclusive whole-number range that can be built from values or parsed from text such as
/// "3-8", "3" or "-3-8".
/// </summary>
[System.Serializable]
public class intRng {
    // given a string containing two numbers seperated by the character "-" Parse will attempt to save those two numbers
    // as the min and the max of this range. If the input string cannot be interperted as such i.e. wrong number or wrong
    // format then Parse() will simply return false.
    // rangestrings should be formated as such -> "3-8" where min = 3 and max = 8. Alternatively just the string 
    // "3" could be passed in and Parse() should interperet that as min = 3 & max =3
    // The range will only accept minimums that are less than or equal to the maximum. If it is passed in the string
    // "8-3" then it sets max = min and Parse() returns false.

    public bool hasParsed;
    public bool isARange;
    public int min;
    public int max;

    private string stringVersion;

    public intRng (int newMin = 0, int newMax = 0) {

        Set (newMin, newMax);

    }

    public void Set (int newMin, int newMax) {

        min = newMin;
        max = newMax;

        // Equal bounds are written as a single number, the same form Parse accepts for a one-value
        // range. A negative min gives "-3-8", which Parse reads back.
        if (min != max) {
            stringVersion = min.ToString () + "-" + max.ToString ();
            isARange = true;
        } else {
            stringVersion = min.ToString ();
            isARange = false;
        }

    }

    public bool Parse (string theString) {

        bool parsingWorked = false;

        if (theString != null) {

            if (theString.Length > 0) {

                // The raw input is kept for ToString even when parsing then fails.
                stringVersion = theString;

                int isNegative = 1;
                // Only a leading "-" is treated as a sign, and it applies to min alone. So "-3-8"
                // gives min = -3 and max = 8, and max can never be read as negative.
                if (theString.First ().ToString () == "-") {
                    isNegative = -1;
                    theString = theString.Substring (1);
                }

                bool minParsed = false;
                bool maxParsed = false;

                // This is checked after the sign is stripped, so "-3" does not count as a range.
                if (theString.Contains ("-")) {
                    isARange = true;
                }

                List<string> splitString = Util.splitStringInTwo (theString, '-');

                if (Util.isStringANumber (splitString [0])) {

                    minParsed = int.TryParse (splitString [0], out min);

                    if (splitString.Count > 1) {

                        maxParsed = int.TryParse (splitString [1], out max);

                    }

                }

                // The sign is applied only after parsing, because the digits were split with the
                // sign removed.
                min = (min * isNegative);

                if (minParsed && maxParsed) {

                    if (min <= max) {

                        parsingWorked = true;
                        hasParsed = true;

                    } else {

                        // A reversed range such as "8-3" leaves min = max = 8 and returns false,
                        // yet the fields have still been changed.
                        max = min;

                    }

                } else if (minParsed && (maxParsed == false)) {

                    max = min;
                    parsingWorked = true;
                    hasParsed = true;

                }

            }

        }

        return parsingWorked;

    }

    public override string ToString () {

        return stringVersion;

    }

    /// <summary>
    /// Both bounds are inclusive.
    /// </summary>
    public bool Contains (int num) {

        bool contains = false;

        if (num >= min && num <= max) {

            contains = true;

        }

        return contains;

    }

    /// <summary>
    /// Returns num unchanged when it is already inside [min, max].
    /// </summary>
    public int ConstrainToRange (int num) {

        if (num < min) {

            num = min;

        } else if (num > max) {

            num = max;

        }

        return num;

    }

    public int ChooseFromRange () {

        return Util.getRandomInt (min, max + 1);

    }

    public List<int> ToList () {

        List<int> result = new List<int> ();

        // Bounds are inclusive, so "3-5" gives 3, 4, 5. The list is empty if min > max.
        for (int i = min; i <= max; i++) {

            result.Add (i);

        }

        return result;

    }

}
