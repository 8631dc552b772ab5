/*
 * Lets the player view and change game settings through number pickers, text pickers and
 * checkboxes. open() plays the menu's appear animation, fills each assigned picker and checkbox
 * from Util, Screen and SoundManager, and shows the controls button only for gamepad users. While
 * the menu is open, Update polls the number pickers and the controller picker every sixth frame
 * and applies any change at once. close() writes the checkbox and text-picker values back through
 * Util, then saves settings only if some change was recorded. open() must run first, since it
 * fills the pickers and sets the flags that Update and close() read.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionsScreenScript : MonoBehaviour
{

	public GameObject menuHolder;
	bool isOpen;
	/// <summary>
	/// Set true only inside configureNumPickers, when SoundManager.player exists and at least one
	/// number picker is assigned; nothing sets it back to false. It gates checkbox setup in open(),
	/// applying settings in close(), and polling in Update.
	/// </summary>
	bool containsPickers;
	/// <summary>
	/// Cleared by open(); set by Update when a polled value changes, or by madeChanges(). close()
	/// saves only when it is true.
	/// </summary>
	bool changesMade;

	public NumberPickerScript musicVolumePicker;
	public NumberPickerScript sfxVolumePicker;
	public NumberPickerScript dialogueVolumePicker;
	public NumberPickerScript dialogueSpeedPicker;
	public NumberPickerScript unitMoveSpeedPicker;
	public TextPickerScript combatZoomPicker;
	public TextPickerScript controllerPicker;
	public TextPickerScript resolutionPicker;
	public TextPickerScript visualQualityPicker;
	public CheckBoxScript showGridCheckBox;
	public CheckBoxScript screenEdgePanningCheckBox;
	public CheckBoxScript vsyncCheckBox;
	public CheckBoxScript windowedModeCheckBox;


	/// <summary>
	/// These cached values are what Update compares picker values against. Volumes here are
	/// percentages from 0 to 100, while SoundManager stores 0 to 1.
	/// </summary>
	int currMusicVolume = 100;
	int currSFXVolume = 100;
	int currDialogueVolume = 100;
	int currMoveSpeedLvl = 1;
	int currDialogueSpeedLvl = 1;
	string combatZoomSetting = "On";
	/// <summary>
	/// Update compares this against the controller picker's text. Its starting value is the same
	/// string that configureNumPickers inserts as the first option.
	/// </summary>
	string controllerSetting = "Mouse and Keyboard";
	string currentResolution = "1920 x 1280 (60 Hz)";

	public GameObject controlsButton;

	public CanvasGroup controlsDisplayCG;


	/// <summary>
	/// Counts skipped frames so that Update's polling runs only once every sixth frame.
	/// </summary>
	int checkCounter = 0;


	public void open()
	{
		menuHolder.GetComponent<MenuHolderScript>().playAppearAnim();
		
		isOpen = true;

		changesMade = false;

		// For example, width 1920, height 1080 and rate 60 give "1920 x 1080 (60Hz)". This string
		// is passed to resolutionPicker as its current value.
		currentResolution = Util.currResolution.width.ToString() + " x " + Util.currResolution.height.ToString() + " (" + Util.currResolution.refreshRate.ToString() + "Hz)";


		// This must come before the containsPickers check below, because configureNumPickers is
		// what sets that flag.
		configureNumPickers();

		if (containsPickers == true)
		{
			Logger.Log("running open() in OptionsScreenScript; Util.battlefieldGridOn = " + Util.battlefieldGridOn.ToString() + ", Util.combatZoomOn = " + Util.combatZoomOn.ToString());


			showGridCheckBox.setStateWithBool(Util.battlefieldGridOn);
			screenEdgePanningCheckBox.setStateWithBool(Util.screenEdgePanningOn);
			// The checkbox means windowed, so it takes the opposite of the fullscreen state;
			// close() flips it back when calling setFullscreen.
			windowedModeCheckBox.setStateWithBool(!Screen.fullScreen);
			vsyncCheckBox.setStateWithBool(Util.getVSyncState());
			

		}


		//Controls display for gamepads:
		if (controlsButton != null)
		{
			if (Util.usingGamepad == false)
			{
				hideControlsBtn();
			}
			else
			{
				showControlsBtn();
			}
		}

	}//end of open()

	public void close()
	{
		menuHolder.GetComponent<MenuHolderScript>().playDisappearAnim();

		isOpen = false;

		playSound("menuClick");

		// Checkbox and text-picker values are applied only here on close, whether or not
		// changesMade is set. Number pickers and the controller picker are applied live in Update
		// instead.
		if (containsPickers == true)
		{
			Util.battlefieldGridOn = showGridCheckBox.getState();
			Util.screenEdgePanningOn = screenEdgePanningCheckBox.getState();
			Util.setCombatZoom(combatZoomPicker.getText());

			Util.setFullscreen(!windowedModeCheckBox.getState());
			Util.setResolution(Util.getResolutionFromString(resolutionPicker.getText()));

			Util.setVSync(vsyncCheckBox.getState());

			Util.setVisualQuality(visualQualityPicker.getText());

		}//end of if containsPickers

		// The settings applied above do not set changesMade themselves, so a save happens only
		// after Update's polling has seen a change or madeChanges() has been called.
		if (changesMade == true)
		{
			Logger.Log("   saving game settings!");
			SaveLoad.saveGameSettings();
		}

	}//end of close()

	private void showControlsBtn()
	{
		controlsButton.SetActive(true);
	} 

	private void hideControlsBtn()
	{
		controlsButton.SetActive(false);
	}

	public void showControlsDisplay()
	{
		controlsDisplayCG.alpha = 1.0f;
		controlsDisplayCG.interactable = true;
		controlsDisplayCG.blocksRaycasts = true;
	}

	public void hideControlsDisplay()
	{
		controlsDisplayCG.alpha = 0.0f;
		controlsDisplayCG.interactable = false;
		controlsDisplayCG.blocksRaycasts = false;
	}

	private void configureNumPickers()
	{
		
		if (controllerPicker != null)
		{
			List<string> ctrl_options = Util.getGamepads();
			// Inserted at index 0 so the non-gamepad choice always comes first, ahead of whatever
			// Util.getGamepads returns.
			ctrl_options.Insert(0, "Mouse and Keyboard");
			controllerPicker.passData(ctrl_options, Util.getControllerProfile(), "Next", "Prev.");
		}

		if (visualQualityPicker != null)
		{
			List<string> vq_options = Util.getVQOptions();
			visualQualityPicker.passData(vq_options, Util.visualQuality, "Next", "Prev.");
		}

		if (resolutionPicker != null)
		{
			
			Logger.Log("   currentResolution = " + currentResolution);
			List<string> resOptions = Util.getDisplayOptions();
			resolutionPicker.passData(resOptions, currentResolution, "Next", "Prev.");
		}

		if (combatZoomPicker != null)
		{
			string currSetting = Util.getCombatZoom();
			List<string> szOptions = Util.getCombatZoomOptions();
			combatZoomPicker.passData(szOptions, currSetting, "Next", "Prev.");
		}

		if (SoundManager.player != null)
		{
			if (musicVolumePicker != null)
			{
				// Converts SoundManager's 0 to 1 volume into a whole percentage, so 0.75 becomes
				// 75. With a shift coefficient of 4, holding Shift on a picker moves it 4 steps at
				// a time.
				currMusicVolume = Mathf.RoundToInt(SoundManager.player.globalMusicVolume * 100.0f);
				musicVolumePicker.passData(currMusicVolume, "0-100", 4, "Louder", "Quieter");

				containsPickers = true;
			}
			
			if (sfxVolumePicker != null)
			{
				currSFXVolume = Mathf.RoundToInt(SoundManager.player.globalSoundVolume * 100.0f);
				sfxVolumePicker.passData(currSFXVolume, "0-100", 4, "Louder", "Quieter");

				containsPickers = true;
			}

			if (dialogueVolumePicker != null)
			{
				currDialogueVolume = Mathf.RoundToInt(SoundManager.player.globalDialogueVolume * 100.0f);
				dialogueVolumePicker.passData(currDialogueVolume, "0-100", 4, "Louder", "Quieter");

				containsPickers = true;
			}

			if (dialogueSpeedPicker != null)
			{

				currDialogueSpeedLvl = Util.dialogueSpeed;
				dialogueSpeedPicker.passData(currDialogueSpeedLvl, "1-5", 5, "Faster", "Slower");

				containsPickers = true;
			}
			if (unitMoveSpeedPicker != null)
			{
				currMoveSpeedLvl = Util.getUnitMoveSpeedLevel();
				unitMoveSpeedPicker.passData(currMoveSpeedLvl, "1-4", 4, "Faster", "Slower");
				
				containsPickers = true;
			}
		}//end of if soundmanager exists

	}//end of configureNumPickers()

	private void playSound(string soundName)
	{
		if (SoundManager.player != null)
		{
			SoundManager.player.playSound(soundName);
		}
	}

	/// <summary>
	/// Public hook that marks the settings as changed, so close() will save them.
	/// </summary>
	public void madeChanges()
	{
		changesMade = true;
	}

	// Update is called once per frame
	void Update ()
	{

		if (isOpen == true) 
		{

			if (containsPickers == true)
			{

				//check to see if we need to actually update anything:
				if (checkCounter < 5) //just doing this periodically for optimization - we don't need to make these checks every update, and checkCounter is reset below once the checks have run
				{
					// Returns early on five frames out of every six. The counter only advances
					// while the menu is open and containsPickers is true.
					checkCounter ++;
					return;
				}

				if (SoundManager.player != null)
				{
					if (musicVolumePicker != null)
					{
						if (musicVolumePicker.getValue() != currMusicVolume)
						{
							currMusicVolume = musicVolumePicker.getValue();
							// Turns the percentage back into SoundManager's scale, so 75 becomes
							// 0.75.
							SoundManager.player.setGlobalMusicVolume(((float)currMusicVolume) / 100.0f);
							changesMade = true;
						}
					}

					if (sfxVolumePicker != null)
					{
						if (sfxVolumePicker.getValue() != currSFXVolume)
						{
							currSFXVolume = sfxVolumePicker.getValue();
							SoundManager.player.setGlobalSoundVolume(((float)currSFXVolume) / 100.0f);
							changesMade = true;
						}
					}

					if (dialogueVolumePicker != null)
					{
						if (dialogueVolumePicker.getValue() != currDialogueVolume)
						{
							currDialogueVolume = dialogueVolumePicker.getValue();
							SoundManager.player.setGlobalDialogueVolume(((float)currDialogueVolume) / 100.0f);
							changesMade = true;
						}
					}

					if (dialogueSpeedPicker != null)
					{
						if (dialogueSpeedPicker.getValue() != currDialogueSpeedLvl)
						{
							currDialogueSpeedLvl = dialogueSpeedPicker.getValue();
							Util.setDialogueSpeed(currDialogueSpeedLvl);
							changesMade = true;
						}
					}

					if (unitMoveSpeedPicker != null)
					{
						if (unitMoveSpeedPicker.getValue() != currMoveSpeedLvl)
						{
							currMoveSpeedLvl = unitMoveSpeedPicker.getValue();
							Util.setUnitMoveSpeed(currMoveSpeedLvl);
							changesMade = true;
						}
					}

					if (controllerPicker != null)
					{
						if (controllerPicker.getText() != controllerSetting)
						{
							controllerSetting = controllerPicker.getText();
							Util.setControllerProfile(controllerSetting);
							changesMade = true;
						}
					}

					// The reset happens only inside the SoundManager branch. If
					// SoundManager.player is null, the counter stays at 5, and the check is tried
					// again on every frame.
					checkCounter = 0;

				}//end of if soundManager exists
			}
		}//end of if isOpen
	
	}//end of Update()

}//end of OptionsScreenScript
