/*
 * Runs one editable army panel. passData loads an army's number, roster, name, allies, colour,
 * human flag and AI profile into its pickers and fields, and getData reads them back into a new
 * ArmyInfo. The checkbox stores the opposite of isHuman, and the AI profile picker is visible only
 * while it is checked. show marks the panel active and, on first use without data, loads the
 * default entry at index num.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ArmyModuleScript : MonoBehaviour
{
	public int num;

	public bool active;

	public CanvasGroup cg;

	public NumberPickerScript numberPicker;

	public TMP_InputField nameField;

	public TMP_InputField alliesField;

	public NumberPickerScript assignRosterPicker;

	public ColorPickerScript colorPicker;

	public TextPickerScript aiProfilePicker;

	public CheckBoxScript notHumanCheckBox;

	private bool passedData;

	public void passData(int armyNum, string armyName, string armyColor, List<int> allies, int usingRoster, bool isHuman, AIValues aiProfile)
	{
		Logger.Log("running passData() in ArmyModuleScript " + num + "; armyNum = " + armyNum + ", armyName = " + armyName + ", armyColor = " + armyColor + ", allies = " + Util.concatenateIntList(allies) + ", usingRoster = " + usingRoster + ", isHuman = " + isHuman);
		numberPicker.passData(armyNum, "0-5", 2, "+", "-");
		assignRosterPicker.passData(usingRoster, "-1-9", 3, "+", "-");
		nameField.text = armyName;
		alliesField.text = Util.concatenateIntList(allies);
		colorPicker.passData(PaletteHandler.getArmyPaletteNum(armyColor), "0-6", 2, "Next", "Prev.");
		// The checkbox means not human, so it receives the inverse of isHuman.
		notHumanCheckBox.passState(Util.boolToString(!isHuman), defaultToValue: true);
		aiProfilePicker.passData(Util.getAIProfileNames(), aiProfile.profileName, "Next", "Prev", Util.getAIProfileTooltips());
		if (isHuman)
		{
			aiProfilePicker.hide();
		}
		// Set before show() so that show does not load defaults over the values just passed.
		passedData = true;
		show();
	}

	public ArmyInfo getData()
	{
		Logger.Log("running getData() in ArmyModuleScript " + num);
		ArmyInfo armyInfo = new ArmyInfo();
		armyInfo.num = numberPicker.getValue();
		armyInfo.armyName = nameField.text;
		// An empty allies field leaves allies as the new ArmyInfo provides them.
		if (alliesField.text != "")
		{
			List<string> list = Util.splitString(alliesField.text, ',');
			armyInfo.allies = Util.stringListToIntList(list);
		}
		armyInfo.usingRoster = assignRosterPicker.getValue();
		armyInfo.colorName = PaletteHandler.getArmyPaletteName(colorPicker.getValue());
		armyInfo.isHuman = !notHumanCheckBox.isChecked;
		armyInfo.setNewAIProfile(aiProfilePicker.getText());
		return armyInfo;
	}

	public void clickedAI()
	{
		if (notHumanCheckBox.isChecked)
		{
			aiProfilePicker.show();
		}
		else
		{
			aiProfilePicker.hide();
		}
	}

	public void show()
	{
		Logger.Log("running show() in ArmyModuleScript " + num);
		active = true;
		cg.alpha = 1f;
		cg.interactable = true;
		cg.blocksRaycasts = true;
		if (!passedData)
		{
			// Defaults are built for six armies, so num must be 0 to 5.
			List<ArmyInfo> defaultArmyInfo = Util.getDefaultArmyInfo(6);
			passData(defaultArmyInfo[num].num, defaultArmyInfo[num].armyName, defaultArmyInfo[num].colorName, defaultArmyInfo[num].allies, defaultArmyInfo[num].usingRoster, defaultArmyInfo[num].isHuman, defaultArmyInfo[num].aiProfile);
		}
	}

	public void clickDelete()
	{
		Logger.Log("running clickDelete() in ArmyModuleScript " + num);
		if (SoundManager.player != null)
		{
			SoundManager.player.playSound("menuClick");
		}
		hide();
	}

	public void hide()
	{
		Logger.Log("running hide() in ArmyModuleScript " + num);
		// Clearing active drops this panel from the editor's getArmyInfo. passedData stays set, so
		// a later show keeps the old values.
		active = false;
		cg.alpha = 0f;
		cg.interactable = false;
		cg.blocksRaycasts = false;
	}
}
