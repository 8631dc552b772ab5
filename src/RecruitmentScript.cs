/*
 * Runs a recruitment screen: it generates a batch of candidate recruits, shows them six per page
 * as portrait buttons, previews one recruit's stats, items and skills on hover or click, and hires
 * the clicked recruit by spending aura. setupRecruitmentScene must run first, because it builds
 * the portrait, button and attribute lists that the other methods index, stores the gamepad
 * navigator, and then calls generateRecruits. The selection state (selectedCharacter,
 * selectedPortrait, selectedPage, clickedRecruit) is shared by the click, hover, paging and hire
 * paths, and clearRecruitText resets it. Each hired recruit is handed to cutSceneScript as a
 * LoadedCharacter. The salary and appetite totals and the roster size stay in this class, where
 * they feed the info bar and the exit check.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Random = System.Random;


/// <summary>
/// MonoBehaviour whose Inspector references point at the UI pieces. The six portraits, six portrait
/// buttons and three attribute buttons line up by index with each other and with one page of
/// recruits.
/// </summary>
public class RecruitmentScript : MonoBehaviour
{
	// color constants:
	private Color whiteBase = new Color(1f, 1f, 1f, 1f);
	private Color grayedOut = new Color(.8f, .8f, .8f, .4f);
	public RectTransform interfaceTransform;
	public InfoBarScript infoBarScript;
	public CutSceneScript cutSceneScript;
	public TutorialOverlayScript tutorialOverlayScript;
	public TextMeshProUGUI teamSizeText;

	/// <summary>
	/// Only the document's shown code would read this field, and it never assigns it.
	/// </summary>
	private Dictionary<int, List<Item>> commonInventories;
	public ReserveInventoryScript reserveInvScript;
	public GameObject menuHolder;

	/// <summary>
	/// Running payroll. It starts at the value passed to setupRecruitmentScene and grows by each
	/// hire's Salary; the info bar shows it as the aura figure.
	/// </summary>
	private int totalSalary = 0;
	/// <summary>
	/// Running food cost. It starts from the setup value and grows by each hire's Appetite.
	/// </summary>
	private int totalAppetite = 0;
	// Character Generator:
	public CharGen charGenerator;
	// Recruit Portraits:
	public GameObject portrait0;
	public GameObject portrait1;
	public GameObject portrait2;
	public GameObject portrait3;
	public GameObject portrait4;
	public GameObject portrait5;

	/// <summary>
	/// Rebuilt on every setup from portrait0..portrait5, so index i is the i-th slot on the current
	/// page.
	/// </summary>
	private List<GameObject> portraits = new List<GameObject>();

	// Recruit BTNs
	public Button pBtn0;
	public Button pBtn1;
	public Button pBtn2;
	public Button pBtn3;
	public Button pBtn4;
	public Button pBtn5;
	/// <summary>
	/// Parallel to portraits: pBtns[i] is the clickable button for portrait slot i, and its gamepad
	/// element is named "Portrait i".
	/// </summary>
	private List<Button> pBtns = new List<Button>();

	// Physical Attributes
	private List<ButtonGenericScript> physAttBtns = new List<ButtonGenericScript>();

	// Cancel Recruitment Button
	bool cancelButtonPressed = false;

	// recruit info
	public TextMeshProUGUI recruitNameText;
	public TextMeshProUGUI recruitRaceClassText;

	public TextMeshProUGUI recruitPhysAttrText;

	// Recruit EQ Text and BTNs
	public TextMeshProUGUI recruitInventoryText;

	// Recruit TRAITS BTNs
	public TextMeshProUGUI recruitSkillsText;

	// Recruit MASTERY BTNs
	public TextMeshProUGUI recruitMasteriesText;
	public TextMeshProUGUI recruitCostText;

	// Class and Race tooltip title and descs
	public TextMeshProUGUI recruitClassTooltipTitleText;
	public TextMeshProUGUI recruitClassTooltipDescText;
	// Stats
	public TextMeshProUGUI recruitLevelText;
	public TextMeshProUGUI recruitHealthText;
	public TextMeshProUGUI recruitEnergyText;
	public TextMeshProUGUI recruitSpeedText;
	public TextMeshProUGUI recruitReflexesText;
	public TextMeshProUGUI recruitPerceptionText;
	public TextMeshProUGUI recruitSlashResText;
	public TextMeshProUGUI recruitPierceResText;
	public TextMeshProUGUI recruitCrushResText;
	public TextMeshProUGUI recruitStrengthText;
	public TextMeshProUGUI recruitPsyText;
	public TextMeshProUGUI recruitAccuracyText;
	public TextMeshProUGUI recruitDodgeText;
	public TextMeshProUGUI recruitCounterAttacksText;
	public TextMeshProUGUI recruitMentalResText;
	public TextMeshProUGUI recruitHeatResText;
	public TextMeshProUGUI recruitColdResText;
	public TextMeshProUGUI recruitAppetiteText;
	public TextMeshProUGUI recruitPoisonResText;
	public TextMeshProUGUI recruitShadowResText;
	public TextMeshProUGUI recruitLightResText;
	// SKILL BUTTONS
	public Button skillButton1;
	public Button skillButton2;
	public Button skillButton3;
	public Button skillButton4;
	public Button skillButton5;
	public Button skillButton6;
	public Button skillButton7;
	public Button skillButton8;
	public Button skillButton9;
	public Button skillButton10;
	public Button skillButton11;
	public Button skillButton12;
	public Button skillButton13;
	public Button skillButton14;
	public Button skillButton15;
	public Button skillButton16;
	public Button skillButton17;
	public Button skillButton18;

	public TextMeshProUGUI physicalAttributesTextBox;
	public ButtonGenericScript physicalAttributes0;
	public ButtonGenericScript physicalAttributes1;
	public ButtonGenericScript physicalAttributes2;

	public Button invButton1;
	public Button invButton2;
	public Button invButton3;
	public Button invButton4;
	public Button invButton5;
	public Button invButton6;
	public Button invButton7;
	public Button invButton8;
	public Button invButton9;
	public Button invButton10;
	public Button invButton11;
	public Button invButton12;

	private List<Button> skillButtons = new List<Button>();
	private List<Button> invButtons = new List<Button>();

	public Image moveIcon;
	public CanvasGroup recruitmentInfoCG;
	public Image textDarkener;

	public CanvasGroup warningYesNoScreenCG;
	public TextMeshProUGUI teamSizeWarningTitle;
	public TextMeshProUGUI teamSizeWarningText;

	public CanvasGroup exitYesNoScreenCG;
	/// <summary>
	/// Characters currently on the team, including those hired here. clickedExitButton checks it
	/// against the cut scene's minimum.
	/// </summary>
	private int rosterSize;

	int recruitBaseLevel = 1;

	// Recruits
	private List<Recruit> recruits = new List<Recruit>();
	/// <summary>
	/// Parallel to recruits: recruited[i] turns true once recruits[i] is hired, so paging back
	/// hides that slot.
	/// </summary>
	private List<bool> recruited = new List<bool>();
	int recruitsPage = 0;
	public NumberPickerScript recruitsPagePicker;
	/// <summary>
	/// Despite the name, this holds the highest zero-based page index, not a page count.
	/// generateRecruits sets it.
	/// </summary>
	int recruitsTotalPages = 1;
	/// <summary>
	/// Matches the six portrait slots; the recruit index for a slot is page * 6 + slot.
	/// </summary>
	int recruitsPerPage = 6;
	private int recruitBaseCost = 0;
	private int recruitCostVariance = 0;
	/// <summary>
	/// Absolute index into recruits of the clicked recruit, or -1 when none is clicked. It differs
	/// from selectedPortrait once the page is not 0.
	/// </summary>
	int selectedCharacter = -1;
	/// <summary>
	/// Page the current click happened on. attemptRecruitment only hides a portrait if the player
	/// is still on that page.
	/// </summary>
	int selectedPage = -1;
	int selectedPortrait = -1;
	/// <summary>
	/// True while a recruit is locked in by a click. While set, hovering other portraits does not
	/// replace the shown info.
	/// </summary>
	bool clickedRecruit = false;

	private List<SavedCharacter> charactersToSave = new List<SavedCharacter>();
	private List<int> newRosterAdditions = new List<int>();

	//buttons:
	public MenuButtonScript hireButton;

	public ParticleSystem2DScript particleSystem2D;

	GamepadMenuNavigator gamepadMenuNavigator;

	public List<GamepadMenuElement> recruitInfoGamepadElements = new List<GamepadMenuElement>();

	/// <summary>
	/// A 16:10 display stretches the interface 5% taller; any other ratio resets the scale to 1.
	/// </summary>
	public void resize() {
		if (Util.displayRatio == "16:10") {
			interfaceTransform.localScale = new Vector3(1f, 1.05f, 1f);
		}
		else {
			interfaceTransform.localScale = new Vector3(1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Entry point for the scene. The lists must be built before clearRecruitInfo and
	/// generateRecruits run, because both loop over portraits, pBtns and physAttBtns. The navigator
	/// must be stored before generateRecruits, because turnOnButtons calls it. usedNames belongs to
	/// the caller and is modified: each generated recruit's first name is appended to it.
	/// </summary>
	public void setupRecruitmentScene( int numOfRecruits, int baseRecruitLevel, List<string> recruitableSpecies, List<string> excludedClasses, int baseCost, int costVariance, int payroll, int appetite, int _rosterSize, List<string> usedNames, GamepadMenuNavigator _gamepadMenuNavigator, bool shouldShowTutorial ) {
		newRosterAdditions = new List<int>();
		portraits = new List<GameObject>() {
			portrait0,
			portrait1,
			portrait2,
			portrait3,
			portrait4,
			portrait5
		};
		pBtns = new List<Button>() {
			pBtn0,
			pBtn1,
			pBtn2,
			pBtn3,
			pBtn4,
			pBtn5
		};
		physAttBtns = new List<ButtonGenericScript>() {
			physicalAttributes0,
			physicalAttributes1,
			physicalAttributes2
		};
		// The inventory and skill lists are filled only when empty, so repeated setups do not
		// stack duplicate entries.
		populateButtonLists();
		hideExitYesNoScreen();
		recruitBaseCost = baseCost;
		recruitCostVariance = costVariance;
		totalSalary = payroll;
		totalAppetite = appetite;

		rosterSize = _rosterSize;
		if (teamSizeText != null) {
			teamSizeText.text = rosterSize.ToString();
		}
		gamepadMenuNavigator = _gamepadMenuNavigator;
		// Hides every portrait and makes every portrait button non-interactable. generateRecruits
		// then re-enables only the slots whose recruit has a portrait.
		clearRecruitInfo();
		generateRecruits(numOfRecruits, baseRecruitLevel, recruitableSpecies, excludedClasses, usedNames);
		showRecruitment();
		if (shouldShowTutorial) {
			tutorialOverlayScript.fadeInWithDelay(1f);
		}
		return;
	} // end setupRecruitmentScene().

	/// <summary>
	/// Leaving with too few characters shows a warning screen with the counts instead of the plain
	/// yes/no confirmation.
	/// </summary>
	public void clickedExitButton() {
		if (cutSceneScript.meetsMinimumRecruitment(rosterSize)) {
			showExitYesNoScreen();
		}
		else {
			showTeamSizeWarningScreen();
		}
	}

	public void showTeamSizeWarningScreen() {
		warningYesNoScreenCG.alpha = 1f;
		warningYesNoScreenCG.interactable = true;
		warningYesNoScreenCG.blocksRaycasts = true;
		// The message uses the current rosterSize, so it reflects any hires made on this screen.
		teamSizeWarningTitle.text = "You only have " + rosterSize.ToString() + " characters.";
		teamSizeWarningText.text = "It is recommended that you have least " + cutSceneScript.getRecruitmentMinimum().ToString() + " characters. Are you sure you want to leave?";
	}

	public void hideTeamSizeWarningScreen() {
		warningYesNoScreenCG.alpha = 0f;
		warningYesNoScreenCG.interactable = false;
		warningYesNoScreenCG.blocksRaycasts = false;
	}

	public void hideExitYesNoScreen() {
		exitYesNoScreenCG.alpha = 0f;
		exitYesNoScreenCG.interactable = false;
		exitYesNoScreenCG.blocksRaycasts = false;
	}

	public void showExitYesNoScreen () {
		Logger.Log("running showExitYesNoScreen() in RecruitmentScript");
		exitYesNoScreenCG.alpha = 1f;
		exitYesNoScreenCG.interactable = true;
		exitYesNoScreenCG.blocksRaycasts = true;
	}

	/// <summary>
	/// Maps the numbered Inspector fields into ordered lists, so that index i in the lists matches
	/// the gamepad element named with i + 1.
	/// </summary>
	private void populateButtonLists() {
		if (invButtons.Count == 0) {
			invButtons.Add(invButton1);
			invButtons.Add(invButton2);
			invButtons.Add(invButton3);
			invButtons.Add(invButton4);
			invButtons.Add(invButton5);
			invButtons.Add(invButton6);
			invButtons.Add(invButton7);
			invButtons.Add(invButton8);
			invButtons.Add(invButton9);
			invButtons.Add(invButton10);
			invButtons.Add(invButton11);
			invButtons.Add(invButton12);
		}
		if (skillButtons.Count == 0) {
			skillButtons.Add(skillButton1);
			skillButtons.Add(skillButton2);
			skillButtons.Add(skillButton3);
			skillButtons.Add(skillButton4);
			skillButtons.Add(skillButton5);
			skillButtons.Add(skillButton6);
			skillButtons.Add(skillButton7);
			skillButtons.Add(skillButton8);
			skillButtons.Add(skillButton9);
			skillButtons.Add(skillButton10);
			skillButtons.Add(skillButton11);
			skillButtons.Add(skillButton12);
			skillButtons.Add(skillButton13);
			skillButtons.Add(skillButton14);
			skillButtons.Add(skillButton15);
			skillButtons.Add(skillButton16);
			skillButtons.Add(skillButton17);
			skillButtons.Add(skillButton18);
		}
	}

	public void showRecruitment() {
		resize();
		// Calls resize first, so the scale fits the display before the fade-in plays.
		menuHolder.GetComponent<MenuHolderScript>().playFadeInAnim();
	}

	public void hideRecruitment() {
		menuHolder.GetComponent<MenuHolderScript>().playDisappearAnim();
	}

	/// <summary>
	/// Returns the field's list itself, not a copy.
	/// </summary>
	public List<SavedCharacter> getNewCharacters() {
		return charactersToSave;
	}

	public void endRecruitmentScene() {
		hideRecruitment();
	}

	/// <summary>
	/// Replaces any earlier batch. recruits and recruited are recreated together so they stay
	/// parallel, and the generator counters are reset before the first recruit is made.
	/// </summary>
	void generateRecruits( int numToGenerate, int baseRecruitLevel, List<string> recruitableSpecies, List<string> excludedClasses, List<string> usedNames) {
		recruits = new List<Recruit>();
		recruited = new List<bool>();
		Util.resetCharGenCounters();
		clearRecruitInfo();
		turnOnButtons();
			// Floors a quarter of the base level, handed to the generator. Base level 10 gives 2;
			// levels 1 to 3 give 0.
			int tierRange = Mathf.FloorToInt(.25f * baseRecruitLevel);
		for ( int ri=0; ri<numToGenerate; ri++ ) {
			Logger.Log( "generating recruit " + (ri + 1).ToString() + " out of " + numToGenerate.ToString() );
			Recruit generatedRecruit = charGenerator.generateRecruit( recruitableSpecies, baseRecruitLevel, tierRange, excludedClasses, recruitBaseCost, recruitCostVariance, usedNames );
			recruits.Add( generatedRecruit );
			recruited.Add( false );
			// Adding each name right after generation lets later recruits in the same batch see it
			// in usedNames.
			usedNames.Add( generatedRecruit.charName[0] );
			// Only the first six recruits fill slots here, because ri must be below
			// portraits.Count. Later recruits appear only when incrementRecruitsPage shows their
			// page.
			if (recruits[ri].portrait != null && ri < portraits.Count) {
				portraits[ri].SetActive(true);
				pBtns[ri].interactable = true;
				portraits[ri].GetComponent<PortraitScript>().newPortrait(recruits[ri].portrait, recruits[ri].defaultFacialExpression, "Blue", "", false);
			}
		}
		// Integer division runs before the float cast, so this is (n - 1) / 6 truncated. For 13
		// recruits, 12 / 6 = 2, so pages 0 to 2. For 6 recruits, 5 / 6 = 0, a single page. For 0
		// recruits, -1 / 6 truncates to 0.
		recruitsTotalPages = Mathf.FloorToInt( (float)( ( numToGenerate - 1 ) / recruitsPerPage ) );
		// The picker's range string runs from page 0 to the highest page index computed above, and
		// it starts at 0.
		recruitsPagePicker.passData(0, "0-" + recruitsTotalPages.ToString(), 1, "Next", "Prev.");
		// Clears the UI selection, so no portrait button looks highlighted after the new batch
		// appears.
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( null );
		return;
	}// end generateRecruits().

	/// <summary>
	/// Turns the slot number into an absolute recruit index; page 1, slot 2 gives 1 * 6 + 2 = 8. A
	/// click on a different recruit selects it and locks the info panel. A second click on the same
	/// recruit deselects it.
	/// </summary>
	public void portraitBtnClicked(int portraitNum) {
		int newCharacterNum = (recruitsPage * recruitsPerPage) + portraitNum;
		Logger.Log("   selectedCharacter = " + selectedCharacter.ToString() + "; newCharacterNum = " + newCharacterNum.ToString());
		// If we're Selecting a character for the first time
		if (selectedCharacter != newCharacterNum) {
			selectedPortrait = portraitNum;
			selectedCharacter = newCharacterNum;
			selectedPage = recruitsPage;
			clickedRecruit = true;
			displayRecruitInfo(portraitNum);
			hireButton.show();
			pBtns[portraitNum].image.color = Util.whiteBase;
		}
		else {
		// Deselecting character clicked twice
			clickedRecruit = false;
			mouseOffPortrait(portraitNum);
			pBtns[portraitNum].image.color = Util.alphaZero;
		}
		playSound("menuClick");
		return;
	} //end portraitBtnClicked().

	public void playSound(string soundName) {
		if (SoundManager.player != null) {
			SoundManager.player.playSound(soundName, null);
		}
		return;
	}
	/// <summary>
	/// Does nothing unless a recruit is clicked. If the hire fails, for example for lack of aura,
	/// the selection and panel stay as they are.
	/// </summary>
	public void attemptRecruitment() {
		if (clickedRecruit) {
			bool successfulConversion = convertRecruitToCharacter(selectedCharacter);
			if (successfulConversion) {
				recruited[selectedCharacter] = true;
				// If the selectedPage == the page that the recruit was first selected,
				// hide the portrait; if not, player has paged to another page and that
				// recruit's portrait is not in sight
				if (selectedPage == recruitsPage) {
					portraits[selectedPortrait].SetActive(false);
					turnOffButton(selectedPortrait);
				}
				// Resets the selection fields and hides the info panel and hire button, so the
				// same recruit cannot be hired twice through the old selection.
				clearRecruitText();
				sparklesAnim();
			}
		}
		return;
	}

	public void sparklesAnim() {
		Particle2DSpawnData newRecruitSparkleSetting = new Particle2DSpawnData();
		newRecruitSparkleSetting.usePreset("SparkleBurst");
		particleSystem2D.passData(new List<Particle2DSpawnData>() { newRecruitSparkleSetting}, 1f);
		particleSystem2D.startSystem();
		return;
	}

	/// <summary>
	/// Also handles the Prev button: the page comes from the picker's current value rather than
	/// being incremented. All buttons are switched on first, then each slot past the end of the
	/// list, or holding a hired recruit, is switched off again.
	/// </summary>
	public void incrementRecruitsPage() {
		Logger.Log("running incrementRecruitsPage(); changing from recruitsPage " + recruitsPage.ToString());
		cutSceneScript.resetTimeOutTimer();
		turnOnButtons();
		recruitsPage = recruitsPagePicker.getValue();
		Logger.Log("   ...to recruitsPage: " + recruitsPage.ToString());
		int startAtRecruit = recruitsPage * recruitsPerPage;
		Logger.Log("     portraits.Count = " + portraits.Count.ToString() + ", startAtRecruit = " + startAtRecruit.ToString());
		for (int pi = 0; pi < portraits.Count; pi++) {
			// Absolute recruit index for this slot. On the last page of 13 recruits (page 2), only
			// slot 0 maps to a recruit, index 12.
			int ri = startAtRecruit + pi;
			if (ri >= recruits.Count) {
				portraits[pi].SetActive(false);
				turnOffButton(pi);
				continue;
			}
			if (!recruited[ri]) {
				if (recruits[ri].portrait != null) {
					portraits[pi].SetActive(true);
					portraits[pi].GetComponent<PortraitScript>().newPortrait(recruits[ri].portrait, recruits[ri].defaultFacialExpression, "Blue", "", false);
				}
			}
			else {
				portraits[pi].SetActive(false);
				turnOffButton(pi);
			}
			// Keeps the highlight on the clicked recruit when the player pages back to the page it
			// is on.
			if (selectedCharacter == ri) {
				Logger.Log("   higlighting selected character, " + recruits[ri].charName[0] + ", in pBtn " + pi.ToString());
				pBtns[pi].Select();
			}
		}
		return;
	}

	/// <summary>
	/// Hides the button and also disables its gamepad element, so controller navigation skips the
	/// empty slot.
	/// </summary>
	private void turnOffButton(int _btnNum) {
		pBtns[_btnNum].gameObject.SetActive(false);
		gamepadMenuNavigator.disableMenuElements("Recruitment Menu", "Portrait " + _btnNum.ToString());
		return;
	}

	/// <summary>
	/// Re-enables all six slot buttons and their gamepad elements. The callers then turn off the
	/// slots that should stay hidden.
	/// </summary>
	private void turnOnButtons() {
		for (int pi = 0; pi < pBtns.Count; pi++) {
			pBtns[pi].gameObject.SetActive(true);
			gamepadMenuNavigator.enableMenuElements("Recruitment Menu", "Portrait " + pi.ToString());
		}
		return;
	}

	/// <summary>
	/// Hires recruits[recruitNum] only if the index is in range and the player can afford its
	/// Salary. On success, the aura is deducted and the converted character goes to the cut scene.
	/// Payroll, appetite and roster size grow, and the info bar is refreshed. It returns false when
	/// the index is out of range or aura is short.
	/// </summary>
	private bool convertRecruitToCharacter(int recruitNum) {
		bool convertedRecruit = false;
		cutSceneScript.resetTimeOutTimer();
			if (recruitNum < recruits.Count) {
			Recruit recruit = recruits[recruitNum];
			if (Util.hasEnoughAura(recruit.stats["Salary"])) {
				playSound("Coins");
				Util.setAura("-", recruit.stats["Salary"]);
				LoadedCharacter recruitedCharacter = charGenerator.convertRecruitToCharacter(recruit);
				cutSceneScript.getLoadedCharacterFromRecruitment(recruitedCharacter);
				
				// Reads Salary and Appetite from the converted character, not from the recruit, so
				// these totals use whatever values the conversion produced.
				totalSalary += recruitedCharacter.stats["Salary"];
				totalAppetite += recruitedCharacter.stats["Appetite"];
				rosterSize++;
				if (teamSizeText != null) {
					teamSizeText.text = rosterSize.ToString();
				}
				infoBarScript.changeAuraText(totalSalary);
				infoBarScript.changeFoodText(totalAppetite);
				infoBarScript.coinFountainAnim();
				convertedRecruit = true;
			}
			else {
				playSound("menuError");
				Logger.Log("  not enough aura!");
			}
		}
		return convertedRecruit;
	} // end convertRecruitToCharacter()

	public int getTotalCharacters() {
		return rosterSize;
	}

	/// <summary>
	/// Resets the panel and the slots. It needs the portrait, button and attribute lists to be
	/// built already.
	/// </summary>
	void clearRecruitInfo() {
		clearRecruitText();
		for (int pi = 0; pi < portraits.Count; pi++) {
			portraits[pi].SetActive(false);
		}
		for ( int ri=0; ri<pBtns.Count; ri++ ) {
			pBtns[ri].interactable = false;
		}
		for (int pa = 0; pa < physAttBtns.Count; pa++) {
			physAttBtns[pa].hide();
		}
		return;
	} //end clearRecruitInfo().

	/// <summary>
	/// Besides hiding the panel, this disables the panel's gamepad elements and clears all
	/// selection fields. Every path that ends a selection runs through it.
	/// </summary>
	public void clearRecruitText() {
		//this is called when portrait is unselected or exiting screen
		if (textDarkener.GetComponent<MenuHolderScript>().isShowing) {
			textDarkener.GetComponent<MenuHolderScript>().playDisappearAnim();
		}
		recruitmentInfoCG.alpha = 0f;
		recruitmentInfoCG.interactable = false;
		recruitmentInfoCG.blocksRaycasts = false;
		for (int i = 0; i < recruitInfoGamepadElements.Count; i++) {
			recruitInfoGamepadElements[i].disable();
		}
		hireButton.hide();
		selectedCharacter = -1;
		selectedPortrait = -1;
		selectedPage = -1;
		clickedRecruit = false;
	}// End clearRecruitText()

	/// <summary>
	/// A hover preview applies only when nothing is clicked, so a locked selection is not replaced
	/// by the portrait under the cursor.
	/// </summary>
	public void mouseOverRecruit(int portraitNum) {
		if (!clickedRecruit) {
			pBtns[portraitNum].image.color = Util.whiteBase;
			displayRecruitInfo(portraitNum);
		}
	}

	public void mouseOffPortrait(int portraitNum) {
		if (!clickedRecruit) {
			pBtns[portraitNum].image.color = Util.alphaZero;
			clearRecruitText();
		}
	}

	private void disableRecruitedUnits() {
		return;
	}

	/// <summary>
	/// Fills the info panel for the recruit in the given slot on the current page. If the slot is
	/// past the end of the list, only the gamepad reset and timer reset happen. Panel controls are
	/// opened to the gamepad only for a clicked recruit, not for a hover preview.
	/// </summary>
	public void displayRecruitInfo(int portraitNum) {
		if (clickedRecruit) {
			gamepadMenuNavigator.clearDisabling("Recruitment Menu");
			disableRecruitedUnits();
		}
		cutSceneScript.resetTimeOutTimer();
		int ri = (recruitsPage * recruitsPerPage) + portraitNum;
		if (recruits.Count > ri) {
			if (!textDarkener.GetComponent<MenuHolderScript>().isShowing) {
				textDarkener.GetComponent<MenuHolderScript>().playAppearAnim();
			}
			recruitmentInfoCG.alpha = 1f;
			recruitmentInfoCG.interactable = true;
			recruitmentInfoCG.blocksRaycasts = true;
			if (clickedRecruit) {
				for (int i = 0; i < recruitInfoGamepadElements.Count; i++) {
					recruitInfoGamepadElements[i].enable();
				}
			}
			Recruit recruit = recruits[ri];
			// The hire button is grayed out, but still shown, when the Salary exceeds the current
			// aura. Aura is checked again at hire time.
			if (Util.hasEnoughAura(recruit.stats["Salary"])) {
				hireButton.grayOut(false);
			}
			else {
				hireButton.grayOut(true);
			}
			recruitNameText.text = Util.getNameAsString(recruit.charName);
			recruitRaceClassText.text = "Class: " + recruit.charClass;
			recruitCostText.text = "Salary: " + recruit.stats["Salary"] + " aura.";
			// Golem and Spirit recruits show their cost as a Price with an aura sprite tag instead
			// of a salary line.
			if (recruit.raceAndGender[0] == "Golem" || recruit.raceAndGender[0] == "Spirit") {
				recruitCostText.text = "Price: " + recruit.stats["Salary"] + " <sprite name=\"Aura\">" ;
			}


			// Class and Race names and tooltips
			recruitClassTooltipTitleText.text = recruit.charClass;
			CharClass charClass = Util.getCharClass(recruit.charClass);
			// The description is updated only when the class lookup succeeds. Otherwise the
			// previous recruit's description stays.
			if (charClass.name != "NOT FOUND") {
				recruitClassTooltipDescText.text = charClass.shortDesc;
			}

			// Physical Traits
			string physAttTxt = "Physical traits: none.";
			string eqMasTxt = "Equipment masteries: none.";
			// fist we hide all the btns; we'll unhide the valid ones.
			for (int i = 0; i < physAttBtns.Count; i++) {
				physAttBtns[i].hide();
			}
			// At most three attribute buttons can be shown. Entries beyond physAttBtns.Count, or
			// without a "name" key, are skipped. physAttTxt is only a label; the attribute names
			// go on the buttons.
			if (recruit.physicalAttributes.Count > 0) {
				
				physAttTxt = "Physical traits: ";
				for (int pi = 0; pi < recruit.physicalAttributes.Count; pi++) {
					string name;
					recruit.physicalAttributes[pi].TryGetValue("name", out name);
					string txt;
					recruit.physicalAttributes[pi].TryGetValue("txt", out txt);
					if (name != null && pi < physAttBtns.Count) {
						physAttBtns[pi].passData(name, txt);
						physAttBtns[pi].setBtnText(name);
						physAttBtns[pi].show();
					}
				}
			}
			recruitPhysAttrText.text = physAttTxt;

			// A non-Land move type uses its own name as the sprite file under the status icon
			// folder; Land uses the generic "Movement" icon.
			if (recruit.moveType != "Land") {
				Sprite icon = Resources.Load<Sprite>("UI Sprites/Status Icons/" + recruit.moveType); // Load the sprite from /resources.
				moveIcon.sprite = icon;
			}
			else {
				moveIcon.sprite = Resources.Load<Sprite>("UI Sprites/Status Icons/Movement");
			}
			
				
			
			// stats
			if (recruit.stats.Count > 0) {
				recruitLevelText.text = "Level: " + recruit.stats["Level"];
				recruitHealthText.text = "" + recruit.stats["Health"];
				recruitEnergyText.text = "" + recruit.stats["Energy"];
				recruitSpeedText.text = "" + recruit.stats["Speed"];
				recruitReflexesText.text = "" + recruit.stats["Reflexes"];
				recruitPerceptionText.text = "" + recruit.stats["Perception"];
				recruitSlashResText.text = recruit.stats["Slash Res."] + "%";
				recruitPierceResText.text = recruit.stats["Pierce Res."] + "%";
				recruitCrushResText.text = recruit.stats["Crush Res."] + "%";
				recruitStrengthText.text = "" + recruit.stats["Strength"];
				recruitPsyText.text = "" + recruit.stats["Psy"];
				recruitAccuracyText.text = recruit.stats["Accuracy"] + "%";
				recruitDodgeText.text = recruit.stats["Dodge"] + "%";
				string cAString = Util.concatenateStringList(recruit.counterAttacks, ", ");
				// The counter line reads "No counterattack" when the limit is 0 or no counter
				// names exist. Otherwise it shows the limit and the names, for example 2 (Slash,
				// Bash).
				if (recruit.stats["Counter Limit"] == 0 || cAString == "") {
					recruitCounterAttacksText.text = "No counterattack";
				} else {
					recruitCounterAttacksText.text = recruit.stats["Counter Limit"] + " (" + cAString + ")";
				}
				recruitMentalResText.text = recruit.stats["Mental Res."] + "%";
				recruitHeatResText.text = recruit.stats["Heat Res."] + "%";
				recruitColdResText.text = recruit.stats["Cold Res."] + "%";
				recruitAppetiteText.text = "" + recruit.stats["Appetite"];
				recruitPoisonResText.text = recruit.stats["Poison Res."] + "%";
				recruitShadowResText.text = recruit.stats["Shadow Res."] + "%";
				recruitLightResText.text = recruit.stats["Light Res."] + "%";
			}
			else {
				recruitLevelText.text = "";
				recruitHealthText.text = "";
				recruitEnergyText.text = "";
				recruitSpeedText.text = "";
				recruitReflexesText.text = "";
				recruitPerceptionText.text = "";
				recruitSlashResText.text = "";
				recruitPierceResText.text = "";
				recruitCrushResText.text = "";
				recruitStrengthText.text = "";
				recruitPsyText.text = "";
				recruitAccuracyText.text = "";
				recruitDodgeText.text = "";
				recruitCounterAttacksText.text = "";
				recruitMentalResText.text = "";
				recruitHeatResText.text = "";
				recruitColdResText.text = "";
				recruitAppetiteText.text = "";
				recruitPoisonResText.text = "";
				recruitShadowResText.text = "";
				recruitLightResText.text = "";
			}

			// Get items inventory items that are equipped for their display & skill generation.
			List<Item> equippedItems = new List<Item>();
			// inventory itembox btns and text
			if (recruit.inventory.Count > 0) {
				for (int i = 0; i < invButtons.Count; i++) {
					if (i < recruit.inventory.Count) {
						invButtons[i].gameObject.SetActive(true);
					}
					else {
						invButtons[i].gameObject.SetActive(false);
						// Gamepad item elements are numbered from 1, so button index i maps to
						// "Item Box i+1".
						gamepadMenuNavigator.disableMenuElements("Recruitment Menu", "Item Box " + (i + 1).ToString());
					}
					if (invButtons[i].gameObject.activeSelf) {
						//set this 1 to true if this inventory item idnum matches an idnum of a recruit equip item
						bool isEquipMent = false;
						foreach (KeyValuePair<string, int> _equipSlot in recruit.equipment) {
							if (recruit.inventory[i].itemID == _equipSlot.Value) {
								isEquipMent = true;
							}
						}
						ItemBoxScript recruitItemBox = invButtons[i].GetComponent<ItemBoxScript>();
						recruitItemBox.passData(null, null, null, null, null, null, null, recruit.inventory[i], isEquipMent, false, true, false, "character", -1, -1);
						recruitItemBox.optionsCancelClicked();
						invButtons[i].image.color = whiteBase;
					}
				}
				// Collects the equipped items again, so the skill list and the stat copy below can
				// use them.
				for (int i = 0; i < recruit.inventory.Count; i++) {
					foreach (KeyValuePair<string, int> _equipSlot in recruit.equipment) {
						if (recruit.inventory[i].itemID == _equipSlot.Value) {
							equippedItems.Add(recruit.inventory[i]);
						}
					}
				}
				recruitInventoryText.text = "Inventory:";
			}
			else {
				for (int i = 0; i < invButtons.Count; i++) {
					invButtons[i].gameObject.SetActive(false);
				}
				recruitInventoryText.text = "Inventory: none.";
			}



			//Recruit Skill Btns and Text
			List<string> allEquipMentGrantedAndRecruitSkills = Util.cloneStringList(recruit.skills);
			// add all skills granted by equipped items
			for (int i = 0; i < equippedItems.Count; i++) {
				if (equippedItems[i].grantedSkills != null && equippedItems[i].grantedSkills != "") {
					List<string> equipSkills = Util.splitString(equippedItems[i].grantedSkills, '/');
					for (int j = 0; j < equipSkills.Count; j++) {
						if (!Util.isStringInList(allEquipMentGrantedAndRecruitSkills, equipSkills[j])) {
							// Inserting at 0 puts equipment-granted skills ahead of the recruit's
							// own. A skill already in the list is not added twice.
							allEquipMentGrantedAndRecruitSkills.Insert(0, equipSkills[j]);
						}
					}
				}
			}
			if (allEquipMentGrantedAndRecruitSkills.Count > 0) {
				//we need to make a Fake creature here which is simply used to determine the skill lookup for stat based skills, such as some of the knight skills which
				// require a certian health total or higher.
				LoadedCharacter tempRecruit = new LoadedCharacter();
				tempRecruit.stats = Util.cloneDictionaryStringInt(recruit.stats);
				tempRecruit.tags = Util.cloneTagsList(recruit.tags);
				for (int ei = 0; ei < equippedItems.Count; ei++) {
					foreach (KeyValuePair<string, int> _recruitEqMod in equippedItems[ei].statModifiers) {
						string modStat = _recruitEqMod.Key.ToString();
						int modVal = _recruitEqMod.Value;
						// Every stat named by an item modifier must already exist in the copied
						// stats. A Speed modifier also raises Max Steps by the same amount.
						tempRecruit.stats[modStat] = tempRecruit.stats[modStat] + modVal;
						if (modStat == "Speed") {
							tempRecruit.stats["Max Steps"] = tempRecruit.stats["Max Steps"] + modVal;
						}
					}
				}

				// Only the first eighteen skills get buttons. Unused buttons are hidden and their
				// "Skill i+1" gamepad elements disabled.
				for (int i = 0; i < skillButtons.Count; i++) {
					if (i < allEquipMentGrantedAndRecruitSkills.Count) {
						skillButtons[i].gameObject.SetActive(true);
					}
					else {
						skillButtons[i].gameObject.SetActive(false);
						gamepadMenuNavigator.disableMenuElements("Recruitment Menu", "Skill " + (i + 1).ToString());
					}

					if (skillButtons[i].gameObject.activeSelf) {
						ButtonSkillScript recruitSkillBtn = skillButtons[i].GetComponent<ButtonSkillScript>();
						recruitSkillBtn.passData(null,null,null, tempRecruit, allEquipMentGrantedAndRecruitSkills[i],-1,true,null,null);
					}
				}
				recruitSkillsText.text = "Skills:";
			}
			else {
				for (int i = 0; i < skillButtons.Count; i++) {
					skillButtons[i].gameObject.SetActive(false);
				}
				recruitSkillsText.text = "Skills: none.";
			}


			//Recruit Mastery Text
			if (recruit.masteries.Count > 0) {
				eqMasTxt = "Equipment masteries: ";
				for (int i = 0; i < recruit.masteries.Count; i++) {
					eqMasTxt += recruit.masteries[i];
					if (i < recruit.masteries.Count - 1) {
						eqMasTxt += ", ";
					}
				}
				recruitMasteriesText.text = eqMasTxt + ".";
			}
			else {
				recruitMasteriesText.text = "Equipment masteries: none.";
			}
		}
		return;
	} //end displayRecruitInfo().

	/// <summary>
	/// Returns the loaded characters whose uniqueID is in the given roster, in the roster's ID
	/// order. It returns an empty list when the roster is null or empty.
	/// </summary>
	private List<LoadedCharacter> getUnitsFromRoster(int rosterNum, List<LoadedCharacter> loadedCharacters) {
		List<LoadedCharacter> rosterMembers = new List<LoadedCharacter>();
		List<int> rosterUniqueIDs = Util.getRoster(rosterNum);
		if ( rosterUniqueIDs != null && rosterUniqueIDs.Count > 0 ) {
			foreach ( int id in rosterUniqueIDs ) {
				for (int i=0; i < loadedCharacters.Count; i++ ) {
					if ( loadedCharacters[i].uniqueID == id ) {
						rosterMembers.Add( loadedCharacters[i] );
					}
				}
			}
		}
		return rosterMembers;
	}

	public void cancelButton() {
		return;
	}


}
