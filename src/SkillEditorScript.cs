/*
 * Drives a Unity editor screen that creates, edits and saves skills (Attack objects) for the
 * current campaign. passData is the entry point: it reloads the campaign's dialogue-script names,
 * then either fills the edit form from a given skill through loadSkill or opens the new-skill
 * window, whose confirm button runs validateNewSkillFields, newSkill and loadSkill. The shared
 * state is skillData (the skill being edited), element (which picks between the Create and
 * move-type branches) and skillIsLoaded (which gates the edit window, copying and saving).
 * saveSkill rebuilds skillData from the form through validateEditSkillFields and writes it as an
 * Atk node into the campaign's Attacks.xml. Update watches Tab to step focus through the input
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Linq;


public class SkillEditorScript : MonoBehaviour {

	/// <summary>
	/// Gates Update, so Tab presses are only handled while this flag is set from outside.
	/// </summary>
	public bool active;
	public LoadXML loadXML;
	/// <summary>
	/// Each *Types list holds the names and each *Guides list holds the full XML records, filled in
	/// matching order by buildPredictiveTextGuides and handed to the predictive-text widgets.
	/// </summary>
	private List<string> elementTypes = new List<string>();
	private List<Dictionary<string, string>> elementGuides = new List<Dictionary<string, string>>();
	private List<string> statTypes = new List<string>();
	private List<Dictionary<string, string>> statGuides = new List<Dictionary<string, string>>();
	private List<string> statusEffectTypes = new List<string>();
	private List<Dictionary<string, string>> statusEffectGuides = new List<Dictionary<string, string>>();
	private List<string> afterAttackTypes = new List<string>();
	private List<Dictionary<string, string>> afterAttackGuides = new List<Dictionary<string, string>>();
	private List<TMP_InputField> newSkillFields = new List<TMP_InputField>();
	private List<TMP_InputField> editSkillFields = new List<TMP_InputField>();
	/// <summary>
	/// Index 0 is the new-skill field list and index 1 is the edit-skill list, both rebuilt by
	/// populateInputFieldLists and walked by focusOnNextInputField.
	/// </summary>
	private List<List<TMP_InputField>> fieldSets = new List<List<TMP_InputField>>();
	/// <summary>
	/// The skill shown in the form; loadSkill points it at the given skill, and
	/// validateEditSkillFields replaces it with a new Attack built from the form.
	/// </summary>
	private Attack skillData;
	private LoadedCharacter unitData;
	/// <summary>
	/// Set by loadSkill; showEditSkillWindow, clickedCopySkill and saveSkill refuse to act until it
	/// is true.
	/// </summary>
	private bool skillIsLoaded = false;
	private bool unsavedChanges = false;
	private SkillEditorScript thisScript;
	private List<Script> loadedScripts = new List<Script>();
	public ButtonSkillScript skillPreviewButton;
	public TextMeshProUGUI mainText;
	public TextMeshProUGUI campaignText;

	//New skill fields.
	public SubMenuScript copySkillMenu;
	public SubMenuScript unitMenu;
	public CanvasGroup newSkillWindowCG;
	public TMP_InputField newSkillNameField;	//line
	public TMP_InputField newSkillElementField;	//line
	public TextMeshProUGUI newSkillElementDescText;	//line
	/// <summary>
	/// Element text that decides whether the Create branch is used; set by validateNewSkillFields,
	/// loadSkill and checkForCreateElement rather than read live from elementField.
	/// </summary>
	private string element;	//line

	//New skill fields. Editing skill fields.
	public CanvasGroup editSkillWindowCG;
	public CanvasGroup createFieldsCG;
	public TMP_InputField nameField;	//line
	public TMP_InputField elementField;	//line
	public TMP_InputField affectsField;	//line
	public TMP_InputField costField;	//line
	public TMP_InputField strDmgFactorField;	//line
	public TMP_InputField psyDmgFactorField;	//line
	public TMP_InputField dependsUponField;	//line
	public TMP_InputField classReqField;	//line
	public TMP_InputField raceReqField;	//line
	public TMP_InputField particlesField;	//line
	public TMP_InputField impactTimingField;	//line
	public TMP_InputField knockbackTimingField;	//line
	public TMP_InputField createsField;	//line
	public TMP_InputField animNameField;	//line
	public TMP_InputField shakeMagnitudeField;	//line
	public TMP_InputField shakeDurationField;	//line
	public TMP_InputField soundAndFXField; //line
	public TMP_InputField imageField;	//lines
	public TMP_InputField descriptionField;	//line
	public TMP_InputField afterAtkField;	//line
	public TMP_InputField minRangeField;	//line
	public TMP_InputField maxRangeField;	//line
	public TMP_InputField aoeField;	//line
	public CheckBoxScript targetingCheckBox;	//3 lines
	public TMP_InputField backstabField;	//line
	public TMP_InputField sidestabField;	//line
	public TMP_InputField selfHealField;	//line
	public TMP_InputField selfFocusField;	//line
	public TMP_InputField accuracyModField;	//line
	public TMP_InputField knockbackField;	//line
	public TMP_InputField moveTypeField;	//line
	public CheckBoxScript stopsCountersCheckBox;	//3 lines
	public TMP_InputField addStatusFXField0;	//lines
	public TMP_InputField addStatusFXField1;
	public TMP_InputField addStatusFXField2;
	public TMP_InputField addStatusFXField3;
	public TMP_InputField addStatusFXField4;
	public TMP_InputField addStatusFXField5;
	/// <summary>
	/// Rebuilt in loadSkill whenever the skill has status effects; six slots, so at most six
	/// effects are shown.
	/// </summary>
	private List<TMP_InputField> sfxFields;
	public TMP_InputField runScriptsField0;
	public TMP_InputField runScriptsField1;
	public TMP_InputField runScriptsField2;
	/// <summary>
	/// Rebuilt in loadSkill whenever the skill runs scripts; three slots, so at most three script
	/// names are shown.
	/// </summary>
	private List<TMP_InputField> runScriptFields;


	//Display controls.
	public TextMeshProUGUI aoePreviewText;


	//Predictive text results scripts.
	public PredictiveTextResultsScript predictedElement;
	public PredictiveTextResultsScript predictedElement2;
	public PredictiveTextResultsScript predictedAffectedStat;
	public PredictiveTextResultsScript predictedAfterAttacks;
	public PredictiveTextResultsScript predictedScriptNames0;
	public PredictiveTextResultsScript predictedScriptNames1;
	public PredictiveTextResultsScript predictedScriptNames2;
	public PredictiveTextResultsScript predictedStatusEffectTypes0;
	public PredictiveTextResultsScript predictedStatusEffectTypes1;
	public PredictiveTextResultsScript predictedStatusEffectTypes2;
	public PredictiveTextResultsScript predictedStatusEffectTypes3;
	public PredictiveTextResultsScript predictedStatusEffectTypes4;
	public PredictiveTextResultsScript predictedStatusEffectTypes5;

	//Describer window.
	public CanvasGroup describerCG;
	public TextMeshProUGUI describerText;

	private List<string> imageNames;

	/// <summary>
	/// Set on Tab key-down and cleared on key-up so each full press advances focus once.
	/// </summary>
	private bool tabPressed = false;



	//Start is called before the first frame update.
	void Start()	//line
	{
		// Reads this same component back from its GameObject.
		thisScript = this.gameObject.GetComponent<SkillEditorScript>();
		buildPredictiveTextGuides();	//line
		populateInputFieldLists();	//line

		unitData = Util.formatNewUnitData();	//line
		unitData.stats["Strength"] = 10;	//line
		unitData.stats["Psy"] = 10;	//line
		unitData.stats["Energy"] = 999;	//line
		imageNames = Util.getAssetNames("Skill Img");	//line

		describerText.text = "";	//line
		campaignText.text = Util.currCampaign;	//line
	}



	//Channels data for loading when AllGameManagers beckons with a Skill to load. If a brand-new skill is being created, showNewSkillWindow() fires instead.
	public void passData(Attack theSkill) { 	//line
		Logger.Log("running passData() in SkillEditorScript");	//line

		// Runs on every call, so the script names offered follow whatever Util.currCampaign is at
		// that moment.
		buildPersistentDataLibrary();	//line

		// A null skill means a brand-new skill; a non-null one is loaded first because
		// showEditSkillWindow only opens once skillIsLoaded is true.
		if (theSkill != null) {
			loadSkill(theSkill);	//line
			showEditSkillWindow();	//line
		} else {
			showNewSkillWindow();	//line
		}
	}



	//For Dialogue Scripts logic.
	private void buildPersistentDataLibrary() {
		Logger.Log("running buildPersistentDataLibrary(); Util.currCampaign = "+Util.currCampaign);	//line
		// If loading the campaign's PersistentDialogue XML reports failure, the list becomes
		// empty, so the script-name predictors get no suggestions instead of stale ones.
		if (loadXML.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PersistentDialogue", ""))) {	//line
			this.loadedScripts = loadXML.parsedScripts;	//line
		} else {
			this.loadedScripts = new List<Script>();	//line
		}
		List<string> scriptNames = new List<string>();	//line
		for (int i=0; i < loadedScripts.Count; i++) {	//line
			scriptNames.Add(loadedScripts[i].scriptName);	//line
		}
		// All three run-script fields share one name list, passed without guide records.
		predictedScriptNames0.passData(scriptNames, null);	//line
		predictedScriptNames1.passData(scriptNames, null);	//line
		predictedScriptNames2.passData(scriptNames, null);	//line
		Logger.Log("   loadedScripts.Count = "+loadedScripts.Count);	//line

	}



	//Fills out the predictive input field list with element and stat names.
	void buildPredictiveTextGuides() {	//line
		// The XML is parsed only while no element guides exist, so repeated calls reuse the lists;
		// the widgets below are refreshed on every call either way.
		if (elementGuides.Count == 0) {	//line
			loadXML.loadXMLFrom("XML/ActionsReplies");	//line
			for (int i = 0; i < loadXML.parsedDataDictionary.Count; i++) {
				// Records without a "type" key are skipped, and records whose type is none of the
				// four handled values are ignored.
				if (loadXML.parsedDataDictionary[i].ContainsKey("type")) {	//line
					string theName = "";	//line
					// If the record has no "name" key, TryGetValue leaves theName null and that
					// null is added to the name list.
					loadXML.parsedDataDictionary[i].TryGetValue("name", out theName);	//line
					if (loadXML.parsedDataDictionary[i]["type"] == "Status Effect") {	//line
						statusEffectGuides.Add(loadXML.parsedDataDictionary[i]);	//line
						statusEffectTypes.Add(theName);	//line
					} else if (loadXML.parsedDataDictionary[i]["type"] == "Stat") {	//line
						statGuides.Add(loadXML.parsedDataDictionary[i]);	//line
						statTypes.Add(theName);	//line
					} else if (loadXML.parsedDataDictionary[i]["type"] == "Element") {	//line
						elementGuides.Add(loadXML.parsedDataDictionary[i]);	//line
						elementTypes.Add(theName);	//line
					} else if (loadXML.parsedDataDictionary[i]["type"] == "AfterAttack") {	//line
						afterAttackGuides.Add(loadXML.parsedDataDictionary[i]);	//line
						afterAttackTypes.Add(theName);	//line
					}
				}
			}
		}
		predictedStatusEffectTypes0.passData(statusEffectTypes, statusEffectGuides);	//line
		predictedStatusEffectTypes1.passData(statusEffectTypes, statusEffectGuides);	//line
		predictedStatusEffectTypes2.passData(statusEffectTypes, statusEffectGuides);	//line
		predictedStatusEffectTypes3.passData(statusEffectTypes, statusEffectGuides);	//line
		predictedStatusEffectTypes4.passData(statusEffectTypes, statusEffectGuides);	//line
		predictedStatusEffectTypes5.passData(statusEffectTypes, statusEffectGuides);	//line
		predictedAffectedStat.passData(statTypes, statGuides);	//line
		predictedElement.passData(elementTypes, elementGuides);	//line
		predictedElement2.passData(elementTypes, elementGuides);	//line
		predictedAfterAttacks.passData(afterAttackTypes, afterAttackGuides);	//line
	}



	//Since tabbing between input fields is natively unsupported in Unity, we must capture when it's pressed. Then use this function to scroll through fields.
	private void populateInputFieldLists() {	//line
		// Rebuilds every list from scratch, so calling it again after the element changes does not
		// duplicate entries.
		fieldSets = new List<List<TMP_InputField>>();	//line

		newSkillFields = new List<TMP_InputField>();
		newSkillFields.Add(newSkillNameField);	//line
		newSkillFields.Add(newSkillElementField);	//line

		// The order added here is the Tab order in the edit window; wrapping from the last field
		// goes back to nameField.
		editSkillFields = new List<TMP_InputField>();	//line
		editSkillFields.Add(nameField);	//line
		editSkillFields.Add(elementField);	//line
		editSkillFields.Add(affectsField);	//line
		editSkillFields.Add(costField);	//line
		editSkillFields.Add(strDmgFactorField);	//line
		editSkillFields.Add(psyDmgFactorField);	//line
		editSkillFields.Add(dependsUponField);	//line
		editSkillFields.Add(runScriptsField0);
		editSkillFields.Add(runScriptsField1);
		editSkillFields.Add(runScriptsField2);
		editSkillFields.Add(descriptionField);	//line
		editSkillFields.Add(imageField);	//line
		editSkillFields.Add(afterAtkField);	//line
		editSkillFields.Add(addStatusFXField1);	//line
		editSkillFields.Add(addStatusFXField2);	//line
		editSkillFields.Add(addStatusFXField3);	//line
		editSkillFields.Add(addStatusFXField4);	//line
		editSkillFields.Add(addStatusFXField5);	//line
		editSkillFields.Add(backstabField);	//line
		editSkillFields.Add(sidestabField);	//line
		editSkillFields.Add(accuracyModField);	//line
		editSkillFields.Add(knockbackField);	//line
		editSkillFields.Add(moveTypeField);	//line
		editSkillFields.Add(minRangeField);	//line
		editSkillFields.Add(maxRangeField);	//line
		editSkillFields.Add(aoeField);	//line
		// createsField only joins the Tab order when the element is "Create", and the creates
		// panel is shown or hidden to match; e.g. changing the element from "Create" to "Heat"
		// drops createsField and hides the panel.
		if (element == "Create") {	//line
			editSkillFields.Add(createsField);
			showCreatesFields();
		} else {
			hideCreatesFields();
		}
		editSkillFields.Add(animNameField);	//line
		editSkillFields.Add(selfHealField);	//line
		editSkillFields.Add(selfFocusField);	//line
		editSkillFields.Add(classReqField);	//line
		editSkillFields.Add(raceReqField);	//line

		// Added new-skill list first, so focusOnNextInputField checks those fields before the edit
		// fields.
		fieldSets.Add(newSkillFields);	//line
		fieldSets.Add(editSkillFields);	//line
	}

	/// <summary>
	/// Finds the first focused field across both lists and activates the next one in the same list,
	/// wrapping to index 0 after the last; e.g. with aoeField focused, animNameField (or
	/// createsField for a Create skill) is activated. If no listed field is focused, nothing
	/// changes.
	/// </summary>
	private void focusOnNextInputField() {	//line
		Logger.Log("   detected Tab press in skill editor! focusing on next input field...");	//line
		bool foundCurrFocus = false;	//line
		for (int j=0; j < fieldSets.Count; j++) {	//line
			foundCurrFocus = false;
			for (int i=0; i < fieldSets[j].Count; i++) {
				if (fieldSets[j][i].isFocused == true) {
					if (i < fieldSets[j].Count-1) {	//line
						fieldSets[j][i+1].ActivateInputField();
					} else {
						fieldSets[j][0].ActivateInputField();	//line
					}
					foundCurrFocus = true;
					break;
				}
			}
			// Stops the outer loop too, so only one field is activated per Tab press.
			if (foundCurrFocus) {
				break;
			}
		}
	}



	//Manage window visibility.
	private void showCreatesFields() {	//line
		createFieldsCG.alpha = 1;	//line
		createFieldsCG.interactable = true;	//line
		createFieldsCG.blocksRaycasts = true;	//line
	}

	private void hideCreatesFields() {	//line
		createFieldsCG.alpha = 0;	//line
		createFieldsCG.interactable = false;	//line
		createFieldsCG.blocksRaycasts = false;	//line
	}

	/// <summary>
	/// Works as a toggle: if the window is already fully visible it is hidden; otherwise every
	/// other window is hidden first and both fields are cleared.
	/// </summary>
	public void showNewSkillWindow() {	//line
		Logger.Log("running showNewSkillWindow() in ItemEditorScript");	//line
		if (newSkillWindowCG.alpha == 1) {	//line
			hideNewSkillWindow();	//line
		} else {
			hideWindows();	//line
			newSkillWindowCG.alpha = 1;	//line
			newSkillWindowCG.interactable = true;	//line
			newSkillWindowCG.blocksRaycasts = true;	//line
			newSkillNameField.text = "";	//line
			newSkillNameField.ActivateInputField();	//line
			newSkillElementField.text = "";	//line
			newSkillElementDescText.text = "Elements:		Slash, Pierce, Crush, Mental, Heat, Cold, Light, Shadow, " +
			" Poison, Shield, Create, Move, Falling, Drowning, Explosive.";	//line

			mainText.text = "Enter your skill's name and element, then click the confirm button.";	//line
		}
	}

	public void hideNewSkillWindow() {	//line
		Logger.Log("running hideNewSkillWindow() in ItemEditorScript");	//line
		newSkillWindowCG.alpha = 0;	//line
		newSkillWindowCG.interactable = false;	//line
		newSkillWindowCG.blocksRaycasts = false;	//line
		// The prompt is only reset when no skill is loaded, so an open skill's status message is
		// kept.
		if (!skillIsLoaded) {	//line
			mainText.text = "Click the New Skill button to begin.";	//line
		}
	}



	//New skill buttons.
	public void validateNewSkillFields() {	//line
		// Checks run in order (name, then element), and only the first failure's message is shown.
		if (newSkillNameField.text.Length > 0) {
			// element is stored before populateInputFieldLists so a "Create" skill gets
			// createsField in its Tab order and its panel shown.
			element = newSkillElementField.text;
			// The element must match one of the names read from the "Element" records of
			// ActionsReplies.
			if (Util.isStringInList(elementTypes, element)) {
				populateInputFieldLists();
				hideNewSkillWindow();
				newSkill();
				mainText.text = "New skill created! Now edit its properties.";	//line
				campaignText.text = Util.currCampaign;	//line
				unsavedChanges = false;
			} else {
				playSound("menuError");
				mainText.text = "You must give your skill a valid element!";	//line
			}
		} else {
			playSound("menuError");
			mainText.text = "Your skill needs a name!";	//line
		}
	}

	/// <summary>
	/// Starts from new Attack(null) with image, affects and afterAttack defaults, then loads it
	/// like any other skill so the edit form and preview are filled the same way.
	/// </summary>
	private void newSkill() {	//line
		Attack theSkill = new Attack(null);	//line
		theSkill.skillName = newSkillNameField.text;	//line
		theSkill.element = newSkillElementField.text;	//line
		theSkill.image = "";	//line
		theSkill.affects = "Health";	//line
		theSkill.afterAttack = "End Turn";	//line
		loadSkill(theSkill);
		showEditSkillWindow();
	}

	public void clickedCopySkill() {	//line
		Logger.Log("running clickedCopySkill() in SkillEditorScript");	//line
		if (copySkillMenu != null) {
			// Copying is only offered while a skill is loaded and the edit window is interactive;
			// the new-skill window case gets its own message.
			if (skillIsLoaded && editSkillWindowCG.interactable) {	//line
				copySkillMenu.showSubMenu();
			}else if (newSkillWindowCG.interactable) {	//line
				playSound("menuError");
				mainText.text = "You must finish creating the skill before copying to it.";	//line
			} else {
				playSound("menuError");
				mainText.text = "You must have a skill loaded to copy to.";	//line
			}
		}
	}

	/// <summary>
	/// Loads every property of the chosen skill but puts back the name typed before, so the copied
	/// skill keeps the current name.
	/// </summary>
	public void copySkill(Attack skillToCopy) {	//line
		Logger.Log("running copySkill() in SkillEditorScript");	//line
		string nameBefore = nameField.text;	//line
		Logger.Log("   saving prior name: "+nameBefore);	//line
		loadSkill(skillToCopy);	//line
		skillData.skillName = nameBefore;	//line
		nameField.text = nameBefore;	//line
	}

	public void chooseCreatedUnit(string loadID) {	//line
		Logger.Log("running chooseCreatedUnit() in SkillEditorScript; chose "+loadID);	//line
		createsField.text = loadID;	//line
	}


	//Edit skill buttons.
	public void checkForCreateElement() {	//line
		// Reads the element live from the edit form, then rebuilds the field lists so the creates
		// panel and Tab order follow it.
		element = elementField.text;
		populateInputFieldLists();
	}

	private void loadSkill(Attack theSkill) {	//line
		Logger.Log("running loadSkill() in SkillEditorScript");	//line
		skillData = theSkill;	//line
		// Every field is cleared first so values from a previously loaded skill don't remain where
		// the new skill has null or missing data.
		nameField.text = "";	//line
		elementField.text = "";	//line
		imageField.text = "";	//line
		descriptionField.text = "";	//line
		affectsField.text = "";	//line
		afterAtkField.text = "";	//line
		dependsUponField.text = "";	//line
		classReqField.text = "";	//line
		raceReqField.text = "";	//line
		costField.text = "";	//line
		strDmgFactorField.text = "";	//line
		psyDmgFactorField.text = "";	//line
		particlesField.text = "";	//line
		createsField.text = "";	//line
		animNameField.text = "";	//line
		impactTimingField.text = "";	//line
		knockbackTimingField.text = "";	//line
		shakeMagnitudeField.text = "";	//line
		shakeDurationField.text = "";	//line
		soundAndFXField.text = "";	//line
		imageField.text = "";	//line
		descriptionField.text = "";	//line
		minRangeField.text = "";	//line
		maxRangeField.text = "";	//line
		aoeField.text = "";	//line
		backstabField.text = "";	//line
		sidestabField.text = "";	//line
		selfHealField.text = "";	//line
		selfFocusField.text = "";	//line
		accuracyModField.text = "";	//line
		knockbackField.text = "";	//line
		moveTypeField.text = "";	//line
		runScriptsField0.text = "";
		runScriptsField1.text = "";
		runScriptsField2.text = "";
		addStatusFXField0.text = "";
		addStatusFXField1.text = "";
		addStatusFXField2.text = "";
		addStatusFXField3.text = "";
		addStatusFXField4.text = "";
		addStatusFXField5.text = "";
		targetingCheckBox.setStateWithBool(false);	//line
		stopsCountersCheckBox.setStateWithBool(false);	//line

		if (skillData.skillName != null) {	//line
			// "~~" is turned back into an apostrophe, undoing the replacement saveSkill makes when
			// writing the name attribute.
			nameField.text = skillData.skillName.Replace("~~", "'");	//line
		}
		if (skillData.element != null) {	//line
			elementField.text = skillData.element;	//line
			element = skillData.element;	//line
		}
		if (skillData.dependsUpon != null) {	//line
			dependsUponField.text = skillData.dependsUpon;	//line
		}
		if (skillData.classReq != null) {	//line
			classReqField.text = skillData.classReq;	//line
		}
		if (skillData.raceReq != null) {	//line
			raceReqField.text = skillData.raceReq;	//line
		}
		if (skillData.afterAttack != null) {	//line
			afterAtkField.text = skillData.afterAttack;	//line
		}
		if (skillData.animName != null) {	//line
			animNameField.text = skillData.animName;	//line
		}
		affectsField.text = skillData.affects;
		costField.text = skillData.cost.ToString() ?? "";	//line
		strDmgFactorField.text = skillData.strengthDmgFactor.ToString() ?? "";	//line
		psyDmgFactorField.text = skillData.psyDmgFactor.ToString() ?? "";	//line
		particlesField.text = skillData.particles;	//line
		animNameField.text = skillData.animName;	//line
		impactTimingField.text = skillData.impactTiming.ToString() ?? "";	//line
		knockbackTimingField.text = skillData.knockbackTiming.ToString() ?? "";	//line
		shakeMagnitudeField.text = skillData.shakeMagnitude.ToString() ?? "";	//line
		shakeDurationField.text = skillData.shakeDuration.ToString() ?? "";	//line
		soundAndFXField.text = skillData.soundAndFXString;	//line
		imageField.text = skillData.image;	//line
		descriptionField.text = skillData.description;	//line
		minRangeField.text = skillData.minRange.ToString() ?? "";	//line
		maxRangeField.text = skillData.maxRange.ToString() ?? "";	//line
		// The stored reticle pattern uses X and O; the form shows them as 1 and 0, e.g.
		// "3/X,O,X,..." becomes "3/1,0,1,...".
		string prettyPattern = skillData.reticlePattern.Replace('X', '1');
		prettyPattern = prettyPattern.Replace('O', '0');
		aoeField.text = prettyPattern;	//line
		// The checkbox was cleared above, so it ends up ticked only when targeting is exactly
		// "free".
		if (skillData.targeting == "free") {	//line
			targetingCheckBox.setStateWithBool(true);	//line
		}
		stopsCountersCheckBox.setStateWithBool(skillData.stopsCounters);	//line
		backstabField.text = skillData.backstabMultiplier.ToString() ?? "";	//line
		sidestabField.text = skillData.sidestabMultiplier.ToString() ?? "";	//line
		selfHealField.text = skillData.selfHeal.ToString() ?? "";	//line
		selfFocusField.text = skillData.selfFocus.ToString() ?? "";	//line
		accuracyModField.text = skillData.accuracyModifier.ToString() ?? "";	//line
		knockbackField.text = skillData.knockback.ToString() ?? "";	//line
		// extraData is shared: it means the created unit for a "Create" skill and the move type
		// for every other element.
		if (skillData.extraData != null) {	//line
			if (element == "Create") {
				createsField.text = skillData.extraData;	//line
			} else {
				moveTypeField.text = skillData.extraData;	//line
			}
		}
		if (skillData.description != null) {	//line
			descriptionField.text = skillData.description;	//line
		}
		if (skillData.image != null) {	//line
			imageField.text = skillData.image;	//line
		}
		if (skillData.statusEffects != null) {	//line
			sfxFields = new List<TMP_InputField>();
			sfxFields.Add(addStatusFXField0);
			sfxFields.Add(addStatusFXField1);
			sfxFields.Add(addStatusFXField2);
			sfxFields.Add(addStatusFXField3);
			sfxFields.Add(addStatusFXField4);
			sfxFields.Add(addStatusFXField5);
			// Effects past the sixth have no field and are not shown.
			for (int i = 0; i < skillData.statusEffects.Count; i++) {
				if (i < sfxFields.Count) {
					sfxFields[i].text = skillData.statusEffects[i].stringVersion;
				}
			}
		}
		if (skillData.runsScripts != null) {
			runScriptFields = new List<TMP_InputField>();
			runScriptFields.Add(runScriptsField0);
			runScriptFields.Add(runScriptsField1);
			runScriptFields.Add(runScriptsField2);
			for (int i = 0; i < skillData.runsScripts.Count; i++) {
				if (i < runScriptFields.Count) {
					runScriptFields[i].text = skillData.runsScripts[i];
				}
			}
		}
		// Runs the AOE check on the pattern just loaded, which may rewrite aoeField.text into the
		// slash form.
		updateAOEPreview();	//line
		Logger.Log("   loaded "+skillData.skillName+" of element "+element);	//line
		skillPreviewButton.passData(null, null, null, unitData, skillData.skillName, -1, false, skillData, null);	//line
		// Rebuilt after element is set so a loaded "Create" skill gets its creates field and
		// panel; skillIsLoaded is set last, after the form is filled.
		populateInputFieldLists();	//line
		skillIsLoaded = true;	//line
	}

	/// <summary>
	/// Only opens once a skill is loaded; otherwise just shows a message and leaves the current
	/// windows as they are.
	/// </summary>
	public void showEditSkillWindow() {	//line
		Logger.Log("running showEditSkillWindow() in ItemEditorScript; editSkillWindowCG.alpha = "+editSkillWindowCG.alpha+", skillIsLoaded = "+skillIsLoaded);	//line
		if (skillIsLoaded) {	//line
			hideWindows();	//line
			editSkillWindowCG.alpha = 1;	//line
			editSkillWindowCG.interactable = true;	//line
			editSkillWindowCG.blocksRaycasts = true;	//line
			nameField.ActivateInputField();	//line
			mainText.text = "Edit the skill's properties.";	//line
		} else {
			mainText.text = "You must load a skill or create a new one to edit it!";	//line
		}
	}

	public void hideEditSkillWindow() {	//line
		Logger.Log("running hideEditSkillWindow() in ItemEditorScript");	//line
		editSkillWindowCG.alpha = 0;	//line
		editSkillWindowCG.interactable = false;	//line
		editSkillWindowCG.blocksRaycasts = false;	//line
		if (!skillIsLoaded) {	//line
			mainText.text = "Click the New Skill button to begin.";	//line
		}
	}

	public void updateAOEPreview() {	//line
		// The status text is set before validating so any error message from validateAOEField
		// overwrites it.
		aoePreviewText.text = "...";
		mainText.text = "Updated AOE preview!";
		// validateAOEField returns true on failure, so the preview is only drawn for a pattern
		// that passed.
		if (validateAOEField() == false) {
			aoePreviewText.text = Util.getReticlePatternPreview(Util.unpackReticlePattern(aoeField.text));
		}
	}
	/// <summary>
	/// Returns true when the AOE text is unusable. Expects "N/" followed by N*N cells separated by
	/// commas; an empty field becomes "1/1", and a missing slash is inserted after a leading digit,
	/// e.g. "31,0,1,..." becomes "3/1,0,1,...".
	/// </summary>
	private bool validateAOEField() {	//line
		bool shouldExit = false;	//line
		if (aoeField.text == "") {	//line
			aoeField.text = "1/1";	//line
		} else if (!aoeField.text.Contains("/")) {	//line
			if (Util.isStringANumber(aoeField.text.First().ToString())) {	//line
				aoeField.text = aoeField.text.First().ToString()+"/"+aoeField.text.Substring(1);	//line
			} else {
				shouldExit = true;	//line
			}
		}

		if (!shouldExit) {	//line
			// firstNum is the part before the slash as returned by splitStringInTwo; if it isn't a
			// number, TryParse leaves 0.
			List<string> strList = Util.splitStringInTwo(aoeField.text, '/');	//line
			string firstNum = strList[0];	//line
			Logger.Log("   firstNum = "+firstNum);	//line
			int number;	//line
			Int32.TryParse(firstNum, out number);	//line
			// Worked example for "3/1,1,1,0,1,0,1,1,1": 3*3 = 9 cells, 8 commas, expected length 9
			// + 8 + 1 + 1 = 19, which matches the 19 characters of that text. For "1/1" the
			// expected length is 1 + 0 + 1 + 1 = 3.
			number *= number;	//line
			Logger.Log("   number of 0s and 1s = "+number);	//line
			int commasNeeded = number-1;	//line
			Logger.Log("   commasNeeded = "+commasNeeded);	//line
			// The length check assumes each cell is a single character, so multi-character cells
			// fail on length even with the right comma count.
			number = number + commasNeeded + firstNum.Length +1;	//line
			Logger.Log("   final aoeLength = "+number);	//line
			int commasFound = Math.Max(Util.splitString(aoeField.text, ',').Count-1, 0);	//line
			// Too few commas is reported first with how many are missing; with enough commas, any
			// length mismatch (such as extra commas or long cells) is reported instead.
			if (!(commasFound < commasNeeded)) {	//line
				if (aoeField.text.Length != number) {	//line
					shouldExit = true;	//line
					Logger.Log("   aoeField.text.Length "+aoeField.text.Length+", but we need length "+number);	//line
					mainText.text = "AOE text is not properly formatted! Unexpected length.";	//line
				}
			} else {
				shouldExit = true;	//line
				Logger.Log("   found "+commasFound+" commas, but we need "+commasNeeded);	//line
				mainText.text = "AOE text is not properly formatted! Detected "+ (commasNeeded - commasFound) +" missing commas.";	//line
			}
		} else {
			shouldExit = true;	//line
			mainText.text = "AOE text is not properly formatted! Must start with an odd number and a forward slash.";	//line
		}
		return shouldExit;	//line
	}

	/// <summary>
	/// Returns true to abort the save. Checks run in order (name, element, AOE, post-usage
	/// behavior), and only when all pass is skillData replaced with a new Attack built from the
	/// form.
	/// </summary>
	private bool validateEditSkillFields() {	//line
		bool shouldExit = false;	//line
		if (nameField.text.Length > 0) {	//line
			if (Util.isStringInList(elementTypes, elementField.text)) {	//line
				// validateAOEField has already set its own message, which is why the failure
				// branch below only plays a sound.
				shouldExit = validateAOEField();	//line
				if (shouldExit == false) {	//line
					if (Util.isStringInList(afterAttackTypes, afterAtkField.text)) {	//line
						// A fresh Attack is built, so anything not copied from a form field here
						// keeps what new Attack(null) gives it.
						skillData = new Attack(null);	//line
						skillData.skillName = nameField.text;	//line
						skillData.element = elementField.text;	//line
						skillData.dependsUpon = dependsUponField.text;	//line
						skillData.classReq = classReqField.text;
						skillData.raceReq = raceReqField.text;
						skillData.particles = particlesField.text;
						// Int32.TryParse writes 0 when the text is empty or not a whole number, so
						// blank numeric fields save as 0.
						Int32.TryParse(costField.text, out skillData.cost);	//line
						// A blank affects field falls back to "Health", the same default newSkill
						// uses.
						if (affectsField.text == "") {	//line
							skillData.affects = "Health";	//line
						} else {
							skillData.affects = affectsField.text;	//line
						}
						Int32.TryParse(minRangeField.text, out skillData.minRange);	//line
						Int32.TryParse(maxRangeField.text, out skillData.maxRange);	//line
						Int32.TryParse(knockbackField.text, out skillData.knockback);	//line
						Int32.TryParse(accuracyModField.text, out skillData.accuracyModifier);	//line
						Decimal dmgFactor;	//line
						Decimal.TryParse(strDmgFactorField.text, out dmgFactor);	//line
						// Decimal fields are rounded to two places before storing as float, e.g.
						// "1.256" becomes 1.26; unparsable text becomes 0.
						skillData.strengthDmgFactor = (float)Decimal.Round(dmgFactor, 2);	//line
						Decimal dmgFactor2;	//line
						Decimal.TryParse(psyDmgFactorField.text, out dmgFactor2);	//line
						skillData.psyDmgFactor = (float)Decimal.Round(dmgFactor2, 2);	//line
						Decimal stabValue;	//line
						Decimal.TryParse(sidestabField.text, out stabValue);	//line
						skillData.sidestabMultiplier = (float)Decimal.Round(stabValue, 2);	//line
						Decimal stabValue2;	//line
						Decimal.TryParse(backstabField.text, out stabValue2);	//line
						skillData.backstabMultiplier = (float)Decimal.Round(stabValue2, 2);	//line
						Decimal healValue;	//line
						Decimal.TryParse(selfHealField.text, out healValue);	//line
						skillData.selfHeal = (float)Decimal.Round(healValue, 2);	//line
						Decimal healValue2;	//line
						Decimal.TryParse(selfFocusField.text, out healValue2);	//line
						skillData.selfFocus = (float)Decimal.Round(healValue2, 2);	//line
						Decimal timing;	//line
						Decimal.TryParse(impactTimingField.text, out timing);	//line
						skillData.impactTiming = (float)Decimal.Round(timing, 2);	//line
						Decimal timing2;	//line
						Decimal.TryParse(knockbackTimingField.text, out timing2);	//line
						skillData.knockbackTiming = (float)Decimal.Round(timing2, 2);	//line
						Decimal shkMag;	//line
						Decimal.TryParse(shakeMagnitudeField.text, out shkMag);	//line
						skillData.shakeMagnitude = (float)Decimal.Round(shkMag, 2);	//line
						Decimal shkDur;	//line
						Decimal.TryParse(shakeDurationField.text, out shkDur);	//line
						skillData.shakeDuration = (float)Decimal.Round(shkDur, 2);	//line
						// All three script slots are kept, including empty ones.
						skillData.runsScripts = new List<string>{runScriptsField0.text, runScriptsField1.text, runScriptsField2.text};
						List<string> statFXFieldsFilled = new List<string>{addStatusFXField0.text, addStatusFXField1.text, addStatusFXField2.text, addStatusFXField3.text, addStatusFXField4.text, addStatusFXField5.text};
						skillData.statusEffects = new List<StatusEffect>();
						for (int i=0; i < statFXFieldsFilled.Count; i++) {
							// Empty status-effect fields are skipped, so the list only holds
							// filled slots, in field order.
							if (statFXFieldsFilled[i] != "") {
								skillData.statusEffects.Add(Util.getStatusEffect(statFXFieldsFilled[i]));
							}
						}
						if (targetingCheckBox.getState()) {	//line
							skillData.targeting = "free";	//line
						} else {
							skillData.targeting = "constrained";	//line
						}
						skillData.stopsCounters = stopsCountersCheckBox.getState();	//line
						skillData.animName = animNameField.text;	//line
						skillData.afterAttack = afterAtkField.text;	//line
						skillData.reticlePattern = aoeField.text;	//line

						// Uses the stored element rather than elementField.text, so it follows the
						// last validateNewSkillFields, loadSkill or checkForCreateElement call.
						if (element == "Create") {	//line
							skillData.extraData = createsField.text;	//line
						} else {
							skillData.extraData = moveTypeField.text;	//line
						}
						// Sets the image through changeImageName so the preview button is
						// refreshed with the rebuilt skill.
						changeImageName(imageField.text);	//line
						skillData.description = descriptionField.text;	//line
					} else {
						playSound("menuError");
						mainText.text = "Your skill needs a valid post-usage behavior!";	//line
						shouldExit = true;	//line
					}
				} else {
					playSound("menuError");
				}
			} else {
				playSound("menuError");
				mainText.text = "Your skill needs a valid element!";	//line
				shouldExit = true;	//line
			}
		} else {
			playSound("menuError");
			mainText.text = "Your skill needs a name!";	//line
			shouldExit = true;	//line
		}
		return shouldExit;	//line
	}

	/// <summary>
	/// Stores the image name on skillData, refreshes the preview button and writes the name back
	/// into imageField; skillData must already exist.
	/// </summary>
	public void changeImageName(string toName) {	//line
		Logger.Log("running changeImageName() in SkillEditorScript! toName = "+toName);	//line
		skillData.image = toName;	//line
		skillPreviewButton.passData(null, null, null, unitData, skillData.skillName, -1, false, skillData, null);	//line
		imageField.text = toName;	//line
	}

	/// <summary>
	/// Only the form field changes here; saveSkill reads the sound and effects string straight from
	/// this field.
	/// </summary>
	public void copyVFXSFX(string vfxsfxStr) {	//line
		Logger.Log("running copyVFXSFX() in SkillEditorScript! vfxsfxStr = "+vfxsfxStr);	//line
		soundAndFXField.text = vfxsfxStr;	//line
	}

	//For the info icon line details.
	public void showDescriber() {	//line
		describerCG.alpha = 1;	//line
	}

	public void editDescriberText(string toString) {	//line
		describerText.text = toString;	//line
	}

	public void hideDescriber() {	//line
		describerCG.alpha = 0;	//line
	}


	//Hides the edit and new skill windows.
	private void hideWindows() {	//line
		hideNewSkillWindow();	//line
		hideEditSkillWindow();	//line
		hideDescriber();	//line
	}

	//Button to save a Skill.
	public void saveSkill() {	//line
		Logger.Log("running saveSkill() in SkillEditorScript!");	//line
		if (skillIsLoaded) {	//line
			bool shouldExit = false;	//line
			// The form is only validated when the edit window is interactive; otherwise the
			// skillData already held is saved as it is.
			if (editSkillWindowCG.interactable) {	//line
				shouldExit = validateEditSkillFields();	//line
			}
			if (skillData != null && !shouldExit) {	//line
				// Refreshes the preview with the image already stored on skillData.
				changeImageName(skillData.image);	//line
				SaveXML saveXML = new SaveXML();	//line
				nodeData rootNodeData = new nodeData();	//line
				// The root node with campaign and lastEdited attributes is only used if a new file
				// has to be written.
				rootNodeData.set("Attacks", "");	//line
				rootNodeData.attributes.Add("campaign", Util.currCampaign);	//line
				rootNodeData.attributes.Add("lastEdited", Util.getSystemDateAndTime());	//line
				List<parentNode> parentNodes = new List<parentNode>();	//line
				parentNodes.Add(new parentNode());	//line
				// The skill is placed under a parent node named after its element.
				parentNodes[0].set(skillData.element, "");	//line
				nodeData skillNode = new nodeData();	//line
				skillNode.set("Atk", "");	//line
					skillNode.attributes.Add("element", skillData.element);	//line
					// Apostrophes in the name are written as "~~"; loadSkill turns them back.
					skillNode.attributes.Add("name", skillData.skillName.Replace("'", "~~"));	//line
					skillNode.attributes.Add("img", skillData.image);	//line
					skillNode.attributes.Add("cost", skillData.cost.ToString() ?? "");	//line
					skillNode.attributes.Add("minRange", skillData.minRange.ToString() ?? "");	//line
					skillNode.attributes.Add("maxRange", skillData.maxRange.ToString() ?? "");	//line
					skillNode.attributes.Add("shkMag", skillData.shakeMagnitude.ToString() ?? "");	//line
					skillNode.attributes.Add("shkDur", skillData.shakeDuration.ToString() ?? "");	//line
					skillNode.attributes.Add("strDmgFactor", skillData.strengthDmgFactor.ToString() ?? "");	//line
					skillNode.attributes.Add("psyDmgFactor", skillData.psyDmgFactor.ToString() ?? "");	//line
					skillNode.attributes.Add("backstabFactor", skillData.backstabMultiplier.ToString() ?? "");	//line
					skillNode.attributes.Add("sidestabFactor", skillData.sidestabMultiplier.ToString() ?? "");	//line
					skillNode.attributes.Add("selfHealFactor", skillData.selfHeal.ToString() ?? "");	//line
					skillNode.attributes.Add("selfFocusFactor", skillData.selfFocus.ToString() ?? "");	//line
					skillNode.attributes.Add("accMod", skillData.accuracyModifier.ToString() ?? "");	//line
					skillNode.attributes.Add("affects", skillData.affects);	//line
					skillNode.attributes.Add("afterAtk", skillData.afterAttack);	//line
					skillNode.attributes.Add("statFX", Util.listStatusEffectsAsString(skillData.statusEffects, "/"));	//line
					skillNode.attributes.Add("AOE", skillData.reticlePattern);	//line
					skillNode.attributes.Add("particles", skillData.particles);	//line
					skillNode.attributes.Add("targeting", skillData.targeting);	//line
					skillNode.attributes.Add("stopsCounters", Util.boolToString(skillData.stopsCounters));	//line
					skillNode.attributes.Add("knockback", skillData.knockback.ToString() ?? "");	//line
					skillNode.attributes.Add("dependsUpon", skillData.dependsUpon);	//line
					skillNode.attributes.Add("impactTiming", skillData.impactTiming.ToString() ?? "");	//line
					skillNode.attributes.Add("knockbackTiming", skillData.knockbackTiming.ToString() ?? "");	//line
					skillNode.attributes.Add("anim", skillData.animName);	//line
					// Taken from the form field rather than skillData, which holds no sound and
					// effects value in this code.
					skillNode.attributes.Add("soundAndFX", soundAndFXField.text);	//line
					skillNode.attributes.Add("runsScripts", Util.concatenateStringList(skillData.runsScripts, "/", true, 0));	//line
					skillNode.attributes.Add("raceReq", skillData.raceReq); //line
					skillNode.attributes.Add("classReq", skillData.classReq); //line
					skillNode.attributes.Add("desc", skillData.description);	//line
					// Writes extraData under "creates" for a "Create" skill and under "moveType"
					// otherwise, mirroring how loadSkill reads it back.
					if (element == "Create") {	//line
						skillNode.attributes.Add("creates", skillData.extraData);	//line
					} else {
						skillNode.attributes.Add("moveType", skillData.extraData);	//line
					}
				parentNodes[0].children.Add(skillNode);	//line
				// Tries to add the skill into the campaign's existing Attacks.xml first, passing
				// "name" and "Atk" to addToExistingXML; only if that reports failure is a new file
				// written with the root node.
				bool isSuccess = saveXML.addToExistingXML(Util.getCustomContentPath("Custom Campaigns/"+Util.currCampaign)+"/", "Attacks.xml", null, parentNodes, "name", "Atk", true);	//line
				if (!isSuccess) {	//line
					isSuccess = saveXML.saveNewXML(Util.getCustomContentPath("Custom Campaigns/"+Util.currCampaign)+"/", "Attacks.xml", rootNodeData, null, parentNodes, null);	//line
				}
				// On failure neither message nor sound is given.
				if (isSuccess) {	//line
					unsavedChanges = false;	//line
					playSound("menuSelect");	//line
				}
			}
		} else {
			playSound("menuError");
			mainText.text = "You must have a skill loaded to save it.";	//line
		}
	}

	public void playSound(string sfxName) {	//line
		// No sound plays when no SoundManager player exists.
		if (SoundManager.player != null) {	//line
			SoundManager.player.playSound(sfxName, null);	//line
		}
	}


	void Update() {		//line
		if (active == true) {	//line
			//Tab to focus on next input field.
			if (Input.GetKeyDown(KeyCode.Tab)) {	//line
				tabPressed = true;	//line
			}
			// Focus moves on key release, and only when the matching key-down was seen while
			// active.
			if (Input.GetKeyUp(KeyCode.Tab)) {	//line
				if (tabPressed) {	//line
					focusOnNextInputField();	//line
					tabPressed = false;	//line
				}
			}
		}
	}

}
