/*
 * Holds one skill with its cost, base damage, accuracy, range and bonus text for a skill tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class TooltipSkillInfo 
{
    public Attack skillData;
    public int skillCost, baseDmg, baseAccuracy;
    public intRng skillRange;
    public string bonusDmgSummary = "";
    public bool characterOrLevelUpScreenOpen;

}
