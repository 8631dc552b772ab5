/*
 * Shows up to 18 characters of a roster, one per ArmyOverviewRowScript. newOverview stores the
 * roster, characters, colour and dismissal rule, rebuilds the row list, fills one row per
 * character and hides the rest, then clears the error and fades the menu in. updateUnit later
 * refreshes a single character's row and list entry by uniqueID. Rows report dismissal errors back
 * through showError.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ArmyOverviewScript : MonoBehaviour
{
	public MenuHolderScript menuHolderScript;

	public RectTransform interfaceTransform;

	public ArmyOverviewRowScript row0;

	public ArmyOverviewRowScript row1;

	public ArmyOverviewRowScript row2;

	public ArmyOverviewRowScript row3;

	public ArmyOverviewRowScript row4;

	public ArmyOverviewRowScript row5;

	public ArmyOverviewRowScript row6;

	public ArmyOverviewRowScript row7;

	public ArmyOverviewRowScript row8;

	public ArmyOverviewRowScript row9;

	public ArmyOverviewRowScript row10;

	public ArmyOverviewRowScript row11;

	public ArmyOverviewRowScript row12;

	public ArmyOverviewRowScript row13;

	public ArmyOverviewRowScript row14;

	public ArmyOverviewRowScript row15;

	public ArmyOverviewRowScript row16;

	public ArmyOverviewRowScript row17;

	/// <summary>
	/// Holds row0 to row17 in order; row i shows unitsToDisplay[i].
	/// </summary>
	private List<ArmyOverviewRowScript> unitRows;

	private List<LoadedCharacter> unitsToDisplay;

	public TextMeshProUGUI noCharactersText;

	public TextMeshProUGUI errorText;

	private int rosterNum;

	private string armyColor;

	public bool dismissalAllowed = true;

	public bool active;

	public void show()
	{
		resize();
		menuHolderScript.playFadeInAnim();
		active = true;
	}

	public void hide()
	{
		menuHolderScript.playDisappearAnim();
		active = false;
	}

	public void resize()
	{
		// On 16:10 displays the interface is shrunk to 95 percent; any other ratio uses full size.
		if (Util.displayRatio == "16:10")
		{
			interfaceTransform.localScale = new Vector3(0.95f, 0.95f, 1f);
		}
		else
		{
			interfaceTransform.localScale = new Vector3(1f, 1f, 1f);
		}
	}

	public void newOverview(int forRoster, List<LoadedCharacter> _unitsToDisplay, string _armyColor, bool allowDismissal)
	{
		rosterNum = forRoster;
		unitsToDisplay = _unitsToDisplay;
		armyColor = _armyColor;
		dismissalAllowed = allowDismissal;
		Logger.Log("running newOverview()! rosterNum = " + rosterNum + ", unitsToDisplay.Count = " + unitsToDisplay.Count + "; allowDismissal = " + allowDismissal);
		populateUnitRowList();
		configureUnitRows();
		errorText.text = "";
		show();
	}

	public void showError(string errorMsg)
	{
		errorText.text = errorMsg;
	}

	private void populateUnitRowList()
	{
		unitRows = new List<ArmyOverviewRowScript>();
		unitRows.Add(row0);
		unitRows.Add(row1);
		unitRows.Add(row2);
		unitRows.Add(row3);
		unitRows.Add(row4);
		unitRows.Add(row5);
		unitRows.Add(row6);
		unitRows.Add(row7);
		unitRows.Add(row8);
		unitRows.Add(row9);
		unitRows.Add(row10);
		unitRows.Add(row11);
		unitRows.Add(row12);
		unitRows.Add(row13);
		unitRows.Add(row14);
		unitRows.Add(row15);
		unitRows.Add(row16);
		unitRows.Add(row17);
	}

	private void configureUnitRows()
	{
		if (unitRows == null)
		{
			populateUnitRowList();
		}
		for (int i = 0; i < unitRows.Count; i++)
		{
			// Characters past the eighteenth get no row, and rows beyond the character count are
			// hidden.
			if (i < unitsToDisplay.Count)
			{
				Logger.Log(" unitRows " + i + " should be shown! " + unitsToDisplay[i].getName() + " with morale " + unitsToDisplay[i].stats["Morale"]);
				// Equipment effects are applied before the row reads the stats, so the morale and
				// other values shown include them.
				unitsToDisplay[i].applyEqEffects(grantSkillsOnly: false);
				Logger.Log(" now has morale " + unitsToDisplay[i].stats["Morale"] + " after applying equipment effects");
				unitRows[i].passData(unitsToDisplay[i], armyColor, dismissalAllowed);
				unitRows[i].show();
			}
			else
			{
				unitRows[i].hide();
			}
		}
		if (unitsToDisplay.Count > 0)
		{
			noCharactersText.text = "";
		}
		else
		{
			noCharactersText.text = "No characters to display.";
		}
	}

	public void updateUnit(LoadedCharacter unitData)
	{
		// Requires unitRows from an earlier newOverview. Every row with a matching ID is
		// refreshed, but only the first matching list entry is replaced.
		for (int i = 0; i < unitRows.Count; i++)
		{
			if (unitRows[i].getUnitUniqueID() == unitData.uniqueID)
			{
				// Unlike configureUnitRows, this does not apply equipment effects, so the row
				// shows the stats unitData already carries.
				unitRows[i].passData(unitData, armyColor, dismissalAllowed);
			}
		}
		for (int j = 0; j < unitsToDisplay.Count; j++)
		{
			if (unitsToDisplay[j].uniqueID == unitData.uniqueID)
			{
				unitsToDisplay[j] = unitData;
				break;
			}
		}
	}
}
