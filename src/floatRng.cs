/*
 * Stores a float range with inclusive ends, set from two numbers or parsed from text, and uses it
 * to test, clamp or randomly pick values. ToString returns the text last set or parsed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class floatRng {
    public bool hasParsed;
    public float min;
    public float max;

    string stringVersion;

    public floatRng (float newMin = 0, float newMax = 0) {
        Set (newMin, newMax);
    }

    public void Set (float newMin, float newMax) {
        min = newMin;
        max = newMax;

        // A single value prints as one number: Set(2, 2) gives "2", Set(1, 3) gives "1-3".
        if (min != max) {
            stringVersion = min.ToString () + "-" + max.ToString ();
        } else {
            stringVersion = min.ToString ();
        }
    }

    public bool Parse (string theString) {
        if (string.IsNullOrEmpty (theString)) {
            return false;
        }

        // The raw text is stored before any check, so ToString echoes it even when parsing returns
        // false.
        stringVersion = theString;

        // A leading minus is stripped so it is not read as the separator, then reapplied to min
        // only, never to max.
        float isNegative = 1.0f;
        if (theString.First ().ToString () == "-") {
            isNegative = -1f;
            theString = theString.Substring (1);
        }

        bool parsingWorked = false;
        bool minParsed = false;
        bool maxParsed = false;
        List<string> splitString = Util.splitStringInTwo (theString, '-');

        if (Util.isStringAFloat (splitString[0])) {
            minParsed = float.TryParse (splitString[0], out min);
            if (splitString.Count > 1) {
                maxParsed = float.TryParse (splitString[1], out max);
            }
        }

        min = (min * isNegative);

        if (minParsed && maxParsed) {
            // A reversed range such as 8 then 3 is rejected: max is set to min, false is returned
            // and hasParsed is left as it was.
            if (min <= max) {
                parsingWorked = true;
                hasParsed = true;
            } else {
                max = min;
            }
        } else if (minParsed && (maxParsed == false)) {
            max = min;
            parsingWorked = true;
            hasParsed = true;
        }

        return parsingWorked;
    }

    public override string ToString () {
        return stringVersion;
    }

    public bool Contains (float num) {
        bool contains = false;

        if (num >= min && num <= max) {
            contains = true;
        }
        return contains;
    }

    public float ConstrainToRange (float num) {
        if (num < min) {
            num = min;
        } else if (num > max) {
            num = max;
        }
        return num;
    }

    public float ChooseFromRange () {
        // The float overload of UnityEngine.Random.Range can return either end of the range.
        return Random.Range(min, max);
    }
}
