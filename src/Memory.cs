/*
 * Plain data records for a character's acquaintances and remembered events. NPC answers text
 * queries: getAttribute maps an attribute name to a field, a first name or nickname, or a pronoun,
 * and returns an empty string for unknown names. Memory stores a type, place, person, feeling and
 * day count, and turns the day count into text through Util.getTimeDesc.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NPC
{
    public string relation;
    public List<string> name;
    public string nickname;
    public string species;
    public string gender;
    public bool isAlive;
    public string location;
    public string assocFeeling;

    public string getAttribute(string attribute)
    {
        string output = "";
        if (Util.decapitalizeString(attribute) == "relation")
        {
            output = relation;
        }
        else if (Util.decapitalizeString(attribute) == "first name")
        {
            output = getFirstName(false);
        }
        else if (Util.decapitalizeString(attribute) == "nickname")
        {
            output = getFirstName(true);
        }
        else if (Util.decapitalizeString(attribute) == "location")
        {
            output = location;
        }
        else if (Util.decapitalizeString(attribute) == "species")
        {
            output = species;
        }
        else if (Util.decapitalizeString(attribute) == "gender")
        {
            output = gender;
        }
        else if (Util.decapitalizeString(attribute) == "alive")
        {
            output = Util.boolToString(isAlive);
        }
        else if (Util.decapitalizeString(attribute) == "associated feeling")
        {
            output = assocFeeling;
        }
        else if (Util.decapitalizeString(attribute) == "himer" || Util.decapitalizeString(attribute) == "hiser" || Util.decapitalizeString(attribute) == "heshe")
        {
            List<string> speciesSex = new List<string>() { species, gender };
            output = Util.getPronoun(attribute, speciesSex);
        }
        return output;
    }

    /// <summary>
    /// name[0] is the first name. A non-empty nickname replaces it only when useNickname is true,
    /// and a null name list gives "" unless the nickname applies.
    /// </summary>
    public string getFirstName(bool useNickname)
    {
        string realName = "";
        if (name != null)
        {
            realName = name[0];
        }
        if (useNickname && nickname != null && nickname.Length > 0)
        {
            realName = nickname;
        }
        return realName;
    }

    /// <summary>
    /// Expects at least two entries. An empty second entry yields just the first name; otherwise
    /// both are joined by a space, so {"X","Y"} gives "X Y".
    /// </summary>
    public string getName()
    {
        string realName = "";
        if (name != null)
        {
            if (name[1] == "")
            {
                realName = name[0];
            }
            else
            {
                realName = name[0] + " " + name[1];
            }
        }
        return realName;
    }

    /// <summary>
    /// Starts name with two empty entries so getFirstName and getName can index them; assocFeeling
    /// is left null.
    /// </summary>
    public NPC()
    {
        relation = "";
        name = new List<string>() { "", "" };
        nickname = "";
        species = "";
        gender = "";
        isAlive = true;
        location = "";
    }
}

[System.Serializable]
public class Memory
{
    public string type;
    public string where;
    public string whom;

    /// <summary>
    /// -1 marks the day count as unset; timeDesc passes it to Util.getTimeDesc unchanged.
    /// </summary>
    public int daysPassed = -1;
    public int concerningAlly = -1;

    public string assocFeeling;

    public string timeDesc()
    {
        return Util.getTimeDesc(daysPassed);
    }
}
