/*
 * Edits up to six armies, each shown in one ArmyModuleScript panel. passData fills the modules in
 * order from the imported list and hides the rest. getArmyInfo and checkArmyInfoForDuplicates read
 * back only modules whose active flag is set, and hiding a module clears that flag.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ArmiesEditorScript : MonoBehaviour
{
	public CanvasGroup cg;

	public ArmyModuleScript module0;

	public ArmyModuleScript module1;

	public ArmyModuleScript module2;

	public ArmyModuleScript module3;

	public ArmyModuleScript module4;

	public ArmyModuleScript module5;

	public TextMeshProUGUI errorText;

	private List<ArmyModuleScript> armyModules;

	/// <summary>
	/// Builds the list only once; getArmyInfo and checkArmyInfoForDuplicates depend on passData
	/// having run it first.
	/// </summary>
	private void populateModuleList()
	{
		if (armyModules == null)
		{
			armyModules = new List<ArmyModuleScript>();
			armyModules.Add(module0);
			armyModules.Add(module1);
			armyModules.Add(module2);
			armyModules.Add(module3);
			armyModules.Add(module4);
			armyModules.Add(module5);
		}
	}

	public List<ArmyInfo> getArmyInfo()
	{
		List<ArmyInfo> list = new List<ArmyInfo>();
		for (int i = 0; i < armyModules.Count; i++)
		{
			if (armyModules[i].active)
			{
				ArmyInfo data = armyModules[i].getData();
				list.Add(data);
			}
		}
		return list;
	}

	public bool checkArmyInfoForDuplicates()
	{
		List<int> list = new List<int>();
		for (int i = 0; i < armyModules.Count; i++)
		{
			if (armyModules[i].active)
			{
				ArmyInfo data = armyModules[i].getData();
				// Only army numbers are compared, so two modules set to the same number count as a
				// duplicate.
				list.Add(data.num);
			}
		}
		return Util.hasDuplicateInts(list);
	}

	public void setErrorMsg(string newMsg)
	{
		errorText.text = newMsg;
	}

	public void passData(List<ArmyInfo> importedArmies)
	{
		setErrorMsg("");
		populateModuleList();
		// Example: three imported armies fill modules 0 to 2 and hide 3 to 5; entries past the
		// sixth are ignored.
		for (int i = 0; i < armyModules.Count; i++)
		{
			if (i < importedArmies.Count)
			{
				armyModules[i].passData(importedArmies[i].num, importedArmies[i].armyName, importedArmies[i].colorName, importedArmies[i].allies, importedArmies[i].usingRoster, importedArmies[i].isHuman, importedArmies[i].aiProfile);
			}
			else
			{
				armyModules[i].hide();
			}
		}
	}

	public void show()
	{
		cg.alpha = 1f;
		cg.interactable = true;
		cg.blocksRaycasts = true;
	}

	public void hide()
	{
		cg.alpha = 0f;
		cg.interactable = false;
		cg.blocksRaycasts = false;
	}
}
