/*
 * Turns one comma-separated tag description into a UnitTag and can write it back in the same
 * layout. The constructor reads an optional leading source number and then a type keyword. It
 * routes the remaining parts into intProperty, floatProperty, stringProperty,
 * affectingSkillOrCharacter or the operations list, depending on the type. ToString emits those
 * fields in the order the constructor reads them, so its output is laid out for the constructor to
 * read back. Clone overwrites all ten fields of an existing tag with another tag's values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class UnitTag
{
    public int intProperty = 0;
    public float floatProperty = 0;
    public bool visible = false;
    public bool forAI = false;
    public string type = "";
    public string affectingSkillOrCharacter = "";
    public string stringProperty = "";
    public List<string> operations = new List<string>();
	/// <summary>
	/// Keeps -999 when the split yields no parts, which is distinct from the -1 a failed number
	/// parse gives.
	/// </summary>
	public int fromSource = -999;
	/// <summary>
	/// The constructor leaves this at -1. Only Clone sets it from another tag.
	/// </summary>
	public int tagID = -1;
    /// <summary>
    /// Example: parts "3", "BonusDmg", "Fire", "5", "Burn" give fromSource 3, type BonusDmg,
    /// affectingSkillOrCharacter "Fire", intProperty 5 and stringProperty "Burn". If there are no
    /// parts, every field keeps its initializer.
    /// </summary>
    public UnitTag(string fromString = "", int sourceOfTag = -1, int newTagID = -1)
    {
        List<string> stringParts = Util.splitString(fromString, ',');
        if(stringParts.Count  > 0)
        {
            // The caller's source is the fallback. It is replaced only when the first part passes
            // Util.isStringANumber.
            fromSource = sourceOfTag;
            if (Util.isStringANumber(stringParts[0]))
            {
                // If the number check passes but int parsing still fails, fromSource becomes -1
                // rather than keeping sourceOfTag. The part is removed either way, so the type
                // keyword is always read from index 0 afterwards.
                if (!int.TryParse(stringParts[0], out fromSource))
                {
                    fromSource = -1;
                }
                stringParts.RemoveAt(0);
            }
            if (stringParts.Count > 0)
            {
                type = stringParts[0];
                // These four types take no arguments and only mark the tag as forAI. Any other
                // type that needs arguments but has too few parts keeps just its type name and the
                // default values.
                if (type == "Passive")
                {
                    forAI = true;
                }
                else if (type == "Pursue")
                {
                    forAI = true;
                }
                else if (type == "Immobile")
                {
                    forAI = true;
                }
				else if(type == "MoveFirst")
				{
					forAI = true;
				}
                // Types read in this block need at least one argument after the type. int.TryParse
                // and float.TryParse leave 0 in the field when the text does not parse.
                if (stringParts.Count > 1)
                {
                    if(type == "TargetValue")
                    {
                        forAI = true;
                        float.TryParse(stringParts[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatProperty);
                    }
                    else if (type == "AggroGroup")
                    {
                        forAI = true;
                        int.TryParse(stringParts[1], out intProperty);
                    }
                    else if (type == "IgnoreArmy")
                    {
                        forAI = true;
                        int.TryParse(stringParts[1], out intProperty);
                    }
                    else if (type == "TreatAsArmy")
                    {
                        forAI = true;
                        int.TryParse(stringParts[1], out intProperty);
                    }
                    else if (type == "Promotable")
                    {
                        int.TryParse(stringParts[1], out intProperty);
                    }
                    else if (type == "LevelUp")
                    {
                        int.TryParse(stringParts[1], out intProperty);
                    }
                    else if (type == "LevelTo")
                    {
                        int.TryParse(stringParts[1], out intProperty);
                    }
                    else if (type == "BaseThreatRange")
                    {
                        int.TryParse(stringParts[1], out intProperty);
                    }
                    else if (type == "ForceNextStatUp")
                    {
                        stringProperty = stringParts[1];
                    }
                    else if (type == "StopsCounters")
                    {
                        affectingSkillOrCharacter = stringParts[1];
                    }
                    else if (type == "ModFocus")
                    {
                        // ModFocus and Elev keep every remaining part, in order, as operations.
                        for(int i = 1; i < stringParts.Count; i++)
                        {
                            operations.Add(stringParts[i]);
                        }
                    }
                    else if (type == "Elev")
                    {
                        for(int i = 1; i < stringParts.Count; i++)
                        {
                            operations.Add(stringParts[i]);
                        }
                    }

                    // This is a separate check, not an else of the block above. Types handled here
                    // need at least two arguments, so a ModSkillSFX tag with one argument is left
                    // with empty strings.
                    if (stringParts.Count > 2)
                    {
                        // ModSkillSFX must be tested before the Contains("ModSkill") branch below.
                        // Its name contains "ModSkill", so it would otherwise be parsed as a skill
                        // name plus operations.
                        if(type == "ModSkillSFX")
                        {
                            affectingSkillOrCharacter = stringParts[1];
                            stringProperty = stringParts[2];
                        }
                        else if (type == "ModAfterAttack")
                        {
                            affectingSkillOrCharacter = stringParts[1];
                            stringProperty = stringParts[2];
                        }
                        else if (type == "ForceNextCampActivity")
                        {
                            // This type stores its two arguments in the reverse field order of
                            // ModSkillSFX. ToString writes them back in this same order.
                            stringProperty = stringParts[1];
                            affectingSkillOrCharacter = stringParts[2];
                        }
                        else if (type == "SkillPreference")
                        {
                            forAI = true;
                            affectingSkillOrCharacter = stringParts[1];
                            for(int i = 2; i < stringParts.Count; i++)
                            {
                                operations.Add(stringParts[i]);
                            }
                        }
                        else if (type == "TargetPreference")
                        {
                            forAI = true;
                            affectingSkillOrCharacter = stringParts[1];
                            for (int i = 2; i < stringParts.Count; i++)
                            {
                                operations.Add(stringParts[i]);
                            }
                        }
                        else if (type == "RangeBonus")
                        {
                            affectingSkillOrCharacter = stringParts[1];
                            for (int i = 2; i < stringParts.Count; i++)
                            {
                                operations.Add(stringParts[i]);
                            }
                        }
                        else if (type == "BonusDmg")
                        {
                            // BonusDmg needs three arguments: skill or character, an integer
                            // amount and a string. With only two arguments, nothing beyond the
                            // type is stored.
                            if(stringParts.Count > 3)
                            {
                                affectingSkillOrCharacter = stringParts[1];
                                int.TryParse(stringParts[2], out intProperty);
                                stringProperty = stringParts[3];
                            }
                        }
                        else if (type == "BackstabFactorPlus" || type == "SidestabFactorPlus")
                        {
                            affectingSkillOrCharacter = stringParts[1];
                            float.TryParse(stringParts[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatProperty);
                        }
                        else if (type == "DmgIgnoreRes")
                        {
                            affectingSkillOrCharacter = stringParts[1];
                            float.TryParse(stringParts[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatProperty);
                        }
                        else if (type == "IgnoreStatFXRes")
                        {
                            affectingSkillOrCharacter = stringParts[1];
                            int.TryParse(stringParts[2], out intProperty);
                        }
                        else if (type.Contains("ModSkill"))
                        {
                            affectingSkillOrCharacter = stringParts[1];
                            for(int i = 2; i < stringParts.Count; i++)
                            {
                                operations.Add(stringParts[i]);
                            }
                        }
                        else if (type.Contains("ModDmgVs"))
                        {
                            // Any "ModDmgVs" variant also needs at least three arguments. The
                            // third argument onwards becomes operations.
                            if(stringParts.Count > 3)
                            {
                                affectingSkillOrCharacter = stringParts[1];
                                stringProperty = stringParts[2];
                                for(int i = 3; i < stringParts.Count; i++)
                                {
                                    operations.Add(stringParts[i]);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Emits fromSource and type, then the fields for that type in the order the constructor reads
    /// them. Types with no branch, such as Passive, produce only "source,type". visible, forAI and
    /// tagID are never written. The constructor recomputes forAI from the type, but visible and
    /// tagID are not restored from the text.
    /// </summary>
    public override string ToString()
    {
        string toReturn = fromSource.ToString();
        toReturn += "," + type;
        if(type == "TargetValue")
        {
            // float.ToString and float.TryParse both use the invariant culture, so text written
            // under one culture parses the same way under another.
            toReturn += "," + floatProperty.ToString(CultureInfo.InvariantCulture);
        }
        else if(type == "AggroGroup")
        {
            toReturn += "," + intProperty.ToString();
        }
        else if (type == "TreatAsArmy")
        {
            toReturn += "," + intProperty.ToString();
        }
        else if (type == "IgnoreArmy")
        {
            toReturn += "," + intProperty.ToString();
        }
        else if (type == "Promotable")
        {
            toReturn += "," + intProperty.ToString();
        }
        else if (type == "LevelUp")
        {
            toReturn += "," + intProperty.ToString();
        }
        else if (type == "LevelTo")
        {
            toReturn += "," + intProperty.ToString();
        }
        else if (type == "BaseThreatRange")
        {
            toReturn += "," + intProperty.ToString();
        }
        else if (type == "ForceNextStatUp")
        {
            toReturn += "," + stringProperty;
        }
        else if (type == "ModFocus")
        {
            // The operations list is joined with commas so each entry becomes its own part again
            // when parsed.
            toReturn += "," + Util.concatenateStringList(operations, ",");
        }
        else if (type == "StopsCounters")
        {
            toReturn += "," + affectingSkillOrCharacter;
        }
        else if (type == "ModSkillSFX")
        {
            toReturn += "," + affectingSkillOrCharacter + "," + stringProperty;
        }
        else if (type == "ModAfterAttack")
        {
            toReturn += "," + affectingSkillOrCharacter + "," + stringProperty;
        }
        else if (type == "ForceNextCampActivity")
        {
            toReturn += "," + stringProperty + "," + affectingSkillOrCharacter;
        }
        else if (type == "SkillPreference")
        {
            toReturn += "," + affectingSkillOrCharacter;
            toReturn += "," + Util.concatenateStringList(operations, ",");
        }
        else if (type == "TargetPreference")
        {
            toReturn += "," + affectingSkillOrCharacter;
            toReturn += "," + Util.concatenateStringList(operations, ",");
        }
        else if (type == "RangeBonus")
        {
            toReturn += "," + affectingSkillOrCharacter;
            toReturn += "," + Util.concatenateStringList(operations, ",");
        }
        else if (type == "BonusDmg")
        {
            toReturn += "," + affectingSkillOrCharacter + "," + intProperty.ToString() + "," + stringProperty;
        }
        else if (type == "BackstabFactorPlus" || type == "SidestabFactorPlus")
        {
            toReturn += "," + affectingSkillOrCharacter + "," + floatProperty.ToString(CultureInfo.InvariantCulture);
        }
        else if (type == "DmgIgnoreRes")
        {
            toReturn += "," + affectingSkillOrCharacter + "," + floatProperty.ToString(CultureInfo.InvariantCulture);
        }
        else if (type == "IgnoreStatFXRes")
        {
            toReturn += "," + affectingSkillOrCharacter + "," + intProperty.ToString();
        }
        else if (type.Contains("ModSkill"))
        {
            toReturn += "," + affectingSkillOrCharacter;
            toReturn += "," + Util.concatenateStringList(operations, ",");
        }
        else if (type.Contains("ModDmgVs"))
        {
            toReturn += "," + affectingSkillOrCharacter;
            toReturn += "," + stringProperty;
            toReturn += "," + Util.concatenateStringList(operations, ",");
        }
        else if (type == "Elev")
        {
            toReturn += "," + Util.concatenateStringList(operations, ",");
        }
        return toReturn;
    }
	/// <summary>
	/// Copies into this instance rather than returning a new tag. operations is replaced with the
	/// result of Util.cloneStringList instead of taking otherTag's list reference.
	/// </summary>
	public void Clone(UnitTag otherTag)
	{
		type = otherTag.type;
		affectingSkillOrCharacter = otherTag.affectingSkillOrCharacter;
		stringProperty = otherTag.stringProperty;
		intProperty = otherTag.intProperty;
		floatProperty = otherTag.floatProperty;
		operations = Util.cloneStringList(otherTag.operations);
		visible = otherTag.visible;
		forAI = otherTag.forAI;
		fromSource = otherTag.fromSource;
		tagID = otherTag.tagID;
	}
}
