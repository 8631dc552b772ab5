using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable data for one menu: the text shown above the buttons and the full ordered button
/// list, which is split into pages of six.
/// </summary>
[System.Serializable]
public class MenuData
{
    public string name = "";
    public string text = "";

    // The buttons that are present in this menu when it is loaded.
    public List<MenuButtonData> buttons = new List<MenuButtonData>();
}

[System.Serializable]
public class MenuButtonData
{
    public string name = "";
    public string explanation = "";
    public string runsScript = "";

    // Warnings and errors behave mostly the same, with a few differences.
    // Errors prevent the button from running the script, while warnings do not.
    // Errors always turn the button gray.
    // Warnings can choose whether or not they turn the button gray.
    public List<MenuWarning> warnings = new List<MenuWarning>();
}

[System.Serializable]
public class MenuWarning
{
    /// <summary>
    /// Returns false when withinRange has not parsed or basedOn matches no known source, so such
    /// warnings never fire.
    /// </summary>
    public bool isTriggered(List<LoadedCharacter> loadedCharacters)
    {
        bool triggered = false;
        if (withinRange.hasParsed)
        {
            if (basedOn == "rosterSize")
            {
                int rosterSize = Util.getRosterSize(Util.currRoster);
                triggered = withinRange.Contains(rosterSize);
            }
            else if (basedOn == "daysPassed")
            {
                int daysPassed = Util.getDaysPassed();
                triggered = withinRange.Contains(daysPassed);
            }
            else if (basedOn == "dayOfTheWeek")
            {
                int dayOfWeek = Util.getDayOfWeek();
                triggered = withinRange.Contains(dayOfWeek);
            }
            else if (basedOn == "aura")
            {
                int aura = Util.aura;
                triggered = withinRange.Contains(aura);
            }
            else if (basedOn == "food")
            {
                int food = Util.food;
                triggered = withinRange.Contains(food);
            }
            else if (basedOn == "foodMinusAppetite")
            {
                // Without a character list the appetite cannot be computed, so this warning stays
                // untriggered rather than guessing.
                if (loadedCharacters != null)
                {
                    int netFoodSurplus = Util.food - Util.getAppetite(loadedCharacters, Util.currRoster);
                    triggered = withinRange.Contains(netFoodSurplus);
                }
            }
            else if (basedOn.Contains("-VAL:"))
            {
                int value = Util.getIntFromString(basedOn);
                triggered = withinRange.Contains(value);
            }
        }
        return triggered;
    }

    public string type = "";
    public string warningText = "";
    public string basedOn = "";
    /// <summary>
    /// Default range is 0 to 0, so a parsed but unedited warning triggers only when the checked
    /// value is exactly zero.
    /// </summary>
    public intRng withinRange = new intRng(0, 0);
}
