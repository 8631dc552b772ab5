/*
 * Runs an item editor screen. Start gathers stat, status-effect and usability names from the
 * ActionsReplies XML and feeds them to the predictive-text boxes. passData then loads the
 * campaign's script names and copyable items, and either loads a given Item or opens the new-item
 * window. loadItem spreads one Item across the edit fields, validateEditItemFields folds the
 * fields back into it, and saveItem writes it as an Item node into the campaign's Items.xml. The
 * shared itemData and itemIsLoaded decide which windows and actions are allowed, and Update turns
 * each Tab release into a focus move through the registered field lists.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.UI;

public class ItemEditorScript : MonoBehaviour {
	/// <summary>
	/// Only Update reads this; while it is false, Tab presses are ignored and focus never moves
	/// between fields.
	/// </summary>
	public bool active;
	public LoadXML loadXML;
	/// <summary>
	/// Each name list is paired with the guide list below it: buildPredictiveTextGuides adds to
	/// both lists of a pair in the same step, so index i of a name list matches index i of its
	/// guide list.
	/// </summary>
	private List<string> statTypes = new List<string>();
	private List<Dictionary<string, string>> statGuides = new List<Dictionary<string, string>>();
	private List<string> statusEffectTypes = new List<string>();
	private List<Dictionary<string, string>> statusEffectGuides = new List<Dictionary<string, string>>();
	private List<string> usabilityTypes = new List<string>();
	private List<Dictionary<string, string>> usabilityGuides = new List<Dictionary<string, string>>();
	/// <summary>
	/// The item being edited. loadItem replaces it, while validateEditItemFields, changeImageName
	/// and copyItem write into it, and saveItem serializes it.
	/// </summary>
	private Item itemData;
	/// <summary>
	/// Set true by loadItem and never cleared in this class. It gates showEditItemWindow,
	/// showCopyItemsMenu and saveItem, and it controls whether hiding a window resets the main
	/// prompt.
	/// </summary>
	private bool itemIsLoaded = false;
	/// <summary>
	/// Cleared after an item is created and after a successful save; nothing in this class sets it
	/// true.
	/// </summary>
	private bool unsavedChanges;
	private ItemEditorScript thisScript;
	public ItemBoxScript itemPreviewButton;
	public TextMeshProUGUI mainText, campaignText;
	//new item window
	public CanvasGroup newItemWindowCG;
	public TMP_InputField newItemNameField, newItemUsabilityField;
	public TextMeshProUGUI newItemUsabilityDescText;
	private List<TMP_InputField> newItemFields = new List<TMP_InputField>(); //holds all input fields in the new item window
	//edit item window
	public CanvasGroup editItemWindowCG;
	public TMP_InputField nameField, usabilityField, masteryField, commonalityField,
						  valueField, usesField, descriptionField, imageField, skillsField,
						  addSFXField, addSFXField2, addSFXField3, addSFXField4, removeSFXField,
						  removeSFXField2, removeSFXField3, removeSFXField4, tagsField,
						  runScriptsField0, runScriptsField1, runScriptsField2,
						  grantExpField, scaledToLvlField;
	public CheckBoxScript personalItemCheckBox, sellableCheckBox;
	public TMP_InputField 
						  statName1Field, statAmt1Field,
						  statName2Field, statAmt2Field,
						  statName3Field, statAmt3Field,
						  statName4Field, statAmt4Field,
						  statName5Field, statAmt5Field,
						  statName6Field, statAmt6Field,
						  soundEffectField;
	public TMP_InputField alterEqInSlotField,
						  alterAttributeField, alterOperatorField, alterOperandField;
	/// <summary>
	/// buildStatFieldLists fills both lists in row order, so statNameFields[i] and statAmtFields[i]
	/// form one stat row. loadItem and validateEditItemFields walk the two lists in step.
	/// </summary>
	private List<TMP_InputField> statNameFields, statAmtFields;
	private List<TMP_InputField> editItemFields = new List<TMP_InputField>(); //holds all input fields in the edit item window
	/// <summary>
	/// Index 0 holds the new-item fields and index 1 the edit fields; focusOnNextInputField scans
	/// them in that order.
	/// </summary>
	private List<List<TMP_InputField>> fieldSets = new List<List<TMP_InputField>>(); //container for all lists of input fields; ordered by window/tab open order
	//predictive text
	public PredictiveTextResultsScript predictedUsabilityTypes, predictedUsabilityTypes2, predictedMasteries, 
		predictedScriptNames0, predictedScriptNames1, predictedScriptNames2,
		predictedGrantedStatusEffectTypes, predictedGrantedStatusEffectTypes2, 
		predictedGrantedStatusEffectTypes3, predictedGrantedStatusEffectTypes4, 
		predictedRemovedStatusEffectTypes, predictedRemovedStatusEffectTypes2, 
		predictedRemovedStatusEffectTypes3, predictedRemovedStatusEffectTypes4,
		predictedStatName0, predictedStatName1, predictedStatName2, predictedStatName3, predictedStatName4, predictedStatName5, predictedEqSlot, predictedAttribute; //one for each predictive text field
	//describer box
	public CanvasGroup describerCG;
	public TextMeshProUGUI describerText;
	private List<string> imageNames;
	/// <summary>
	/// Rebuilt on every passData and offered as copy sources by showCopyItemsMenu.
	/// </summary>
	private List<Item> nonGeneratedItems = new List<Item>();
	public ItemMenuScript copyItemsMenu;
	/// <summary>
	/// Scripts parsed from the campaign's PersistentDialogue XML; the list is empty when that load
	/// fails.
	/// </summary>
	private List<Script> loadedScripts = new List<Script>();
	/// <summary>
	/// Set on Tab key-down and cleared on key-up, so one full press advances focus exactly once.
	/// </summary>
	private bool tabPressed = false;

	// Use this for initialization
	void Start () {
		thisScript = this.gameObject.GetComponent<ItemEditorScript>();
		buildPredictiveTextGuides();
		// The stat row lists must exist before any loadItem or validateEditItemFields call,
		// because both index into them.
		buildStatFieldLists();
		populateInputFieldLists();
		// The describer starts blank until editDescriberText or updateMasteriesList fills it.
		describerText.text = "";
	}

	/// <summary>
	/// Called each time the editor is opened. A null item opens the new-item window; any other item
	/// is loaded into the fields and shown in the edit window.
	/// </summary>
	public void passData(Item theItem) {
		Logger.Log("running passData() in ItemEditorScript");
		imageNames = Util.getAssetNames("Item Img");
		campaignText.text = Util.currCampaign;
		buildPersistentDataLibrary(); //we have to do this first, so the script names can be fed to the predictive text edit fields
		buildNonGeneratedItemsList();
		// The campaign data above is refreshed first, so the script suggestions and copy list
		// match Util.currCampaign before any window appears.
		if (theItem != null) {
			loadItem(theItem);
			showEditItemWindow();
		} else {
			showNewItemWindow();
		}
	}

	private void buildPersistentDataLibrary() {
		Logger.Log("running buildPersistentDataLibrary(); Util.currCampaign = " + Util.currCampaign);
		// When loadXMLFrom reports failure, a fresh empty list replaces the old one, so script
		// names from an earlier campaign are not offered.
		if (loadXML.loadXMLFrom(Util.getPathForCampaignXML(Util.currCampaign, "PersistentDialogue", ""))) {
			loadedScripts = loadXML.parsedScripts;
		} else {
			loadedScripts = new List<Script>();
		}
		List<string> thePredictiveText = new List<string>();
		for (int pdn = 0; pdn < loadedScripts.Count; pdn++) {
			thePredictiveText.Add(loadedScripts[pdn].scriptName);
		}
		// All three run-script boxes share one name list and receive no guide dictionaries.
		predictedScriptNames0.passData(thePredictiveText, null); //load into predictive text fields
		predictedScriptNames1.passData(thePredictiveText, null);
		predictedScriptNames2.passData(thePredictiveText, null);
		Logger.Log("   loadedScripts.Count = " + loadedScripts.Count);
	}

	private void buildNonGeneratedItemsList() {
		nonGeneratedItems = ItemGen.getAllNonGeneratedItems();
	}

	private void buildStatFieldLists() {
		statNameFields = new List<TMP_InputField>();
		statNameFields.Add(statName1Field);
		statNameFields.Add(statName2Field);
		statNameFields.Add(statName3Field);
		statNameFields.Add(statName4Field);
		statNameFields.Add(statName5Field);
		statNameFields.Add(statName6Field);
		statAmtFields = new List<TMP_InputField>();
		statAmtFields.Add(statAmt1Field);
		statAmtFields.Add(statAmt2Field);
		statAmtFields.Add(statAmt3Field);
		statAmtFields.Add(statAmt4Field);
		statAmtFields.Add(statAmt5Field);
		statAmtFields.Add(statAmt6Field);
	}

	private void populateInputFieldLists() {
		fieldSets = new List<List<TMP_InputField>>(); //container for input fields in active windows
		//new item window input fields: 
		newItemFields = new List<TMP_InputField>();
		newItemFields.Add(newItemNameField);
		newItemFields.Add(newItemUsabilityField);
		//edit item window input fields:
		editItemFields = new List<TMP_InputField>();
		editItemFields.Add(nameField);
		editItemFields.Add(usabilityField);
		editItemFields.Add(masteryField);
		editItemFields.Add(commonalityField);
		editItemFields.Add(valueField);
		editItemFields.Add(usesField);
		editItemFields.Add(runScriptsField0);	
		editItemFields.Add(runScriptsField1);
		editItemFields.Add(runScriptsField2);
		editItemFields.Add(descriptionField);
		editItemFields.Add(imageField);
		editItemFields.Add(skillsField);
		editItemFields.Add(addSFXField);
		editItemFields.Add(addSFXField2);
		editItemFields.Add(addSFXField3);
		editItemFields.Add(addSFXField4);
		editItemFields.Add(removeSFXField);
		editItemFields.Add(removeSFXField2);
		editItemFields.Add(removeSFXField3);
		editItemFields.Add(removeSFXField4);
		editItemFields.Add(tagsField);
		editItemFields.Add(grantExpField);
		editItemFields.Add(scaledToLvlField);
		editItemFields.Add(statName1Field);
		editItemFields.Add(statAmt1Field);
		editItemFields.Add(statName2Field);
		editItemFields.Add(statAmt2Field);
		editItemFields.Add(statName3Field);
		editItemFields.Add(statAmt3Field);
		editItemFields.Add(statName4Field);
		editItemFields.Add(statAmt4Field);
		editItemFields.Add(statName5Field);
		editItemFields.Add(statAmt5Field);
		editItemFields.Add(statName6Field);
		editItemFields.Add(statAmt6Field);
		editItemFields.Add(soundEffectField);
		editItemFields.Add(alterEqInSlotField);
		editItemFields.Add(alterAttributeField);
		editItemFields.Add(alterOperatorField);
		editItemFields.Add(alterOperandField);
		//stack the field groups
		fieldSets.Add(newItemFields); //0
		fieldSets.Add(editItemFields); //1
	}
	
	/// <summary>
	/// Finds the first focused field across fieldSets and activates the next field in the same set,
	/// wrapping from last to first. For example, Tab on alterOperandField (the last edit field)
	/// returns focus to nameField. When no field is focused, nothing changes.
	/// </summary>
	private void focusOnNextInputField() { //focuses keyboard on the next input field
		Logger.Log("   detected Tab press in skill editor! focusing on next input field...");
		for (int r = 0; r < fieldSets.Count; r++) {
			bool foundSkip = false;
			for (int c = 0; c < fieldSets[r].Count; c++) {
				if (fieldSets[r][c].isFocused) {
					if (c < fieldSets[r].Count-1) {
						fieldSets[r][c+1].ActivateInputField();
					} else {
						fieldSets[r][0].ActivateInputField();
					}
					// Stopping the outer scan once a move is made means at most one field is
					// activated per Tab.
					foundSkip = true;
					break;
				}
			}
			if (foundSkip) {
				break;
			}
		}
	}

	private void buildPredictiveTextGuides() {
		// The guard means the XML is parsed only on the first call; later calls only pass the
		// existing lists to the predictive boxes again.
		if (usabilityGuides.Count == 0) {
			loadXML.loadXMLFrom("XML/ActionsReplies");
			for (int pd = 0; pd < loadXML.parsedDataDictionary.Count; pd++) {
				Dictionary<string, string> dataSetContent = loadXML.parsedDataDictionary[pd];
				if (dataSetContent.ContainsKey("type")) {
					// TryGetValue sets theName to null when the entry has no "name" key, so such
					// an entry adds null to its name list.
					string theName = "";
					dataSetContent.TryGetValue("name", out theName);
					// Entries with any other type value are skipped, as are entries with no "type"
					// key.
					if (dataSetContent["type"] == "Status Effect") {
						statusEffectGuides.Add(dataSetContent);
						statusEffectTypes.Add(theName);
					} else if (dataSetContent["type"] == "Stat") {
						statGuides.Add(dataSetContent);
						statTypes.Add(theName);
					} else if (dataSetContent["type"] == "Usability Type") {
						usabilityGuides.Add(dataSetContent);
						usabilityTypes.Add(theName);
					}
				}
			}
		}
		
		predictedGrantedStatusEffectTypes.passData(statusEffectTypes, statusEffectGuides);
		predictedGrantedStatusEffectTypes2.passData(statusEffectTypes, statusEffectGuides);
		predictedGrantedStatusEffectTypes3.passData(statusEffectTypes, statusEffectGuides);
		predictedGrantedStatusEffectTypes4.passData(statusEffectTypes, statusEffectGuides);
		predictedRemovedStatusEffectTypes.passData(statusEffectTypes, statusEffectGuides);
		predictedRemovedStatusEffectTypes2.passData(statusEffectTypes, statusEffectGuides);
		predictedRemovedStatusEffectTypes3.passData(statusEffectTypes, statusEffectGuides);
		predictedRemovedStatusEffectTypes4.passData(statusEffectTypes, statusEffectGuides);
		predictedStatName0.passData(statTypes, statGuides);
		predictedStatName1.passData(statTypes, statGuides);
		predictedStatName2.passData(statTypes, statGuides);
		predictedStatName3.passData(statTypes, statGuides);
		predictedStatName4.passData(statTypes, statGuides);
		predictedStatName5.passData(statTypes, statGuides);
		predictedUsabilityTypes.passData(usabilityTypes, usabilityGuides);
		predictedUsabilityTypes2.passData(usabilityTypes, usabilityGuides);
		// The mastery list comes from ItemGen rather than the XML, and it has no guides.
		predictedMasteries.passData(ItemGen.getAllMasteries(), null);
		// Works on a clone, so the removals below leave usabilityTypes intact;
		// validateNewItemFields still checks against the full list.
		List<string> eqSlotPredictor = Util.cloneStringList(usabilityTypes);
		// The alter-equipment slot box offers the usability types minus these five. List.Remove
		// drops the first match and ignores names that are absent.
		eqSlotPredictor.Remove("Automatic");
		eqSlotPredictor.Remove("Consumable");
		eqSlotPredictor.Remove("Key");
		eqSlotPredictor.Remove("None");
		eqSlotPredictor.Remove("Quest");
		// The attribute box offers every stat name plus the two extra entries added below.
		List<string> statPredictor = Util.cloneStringList(statTypes);
		statPredictor.Add("Uses Left");
		statPredictor.Add("Value");
		predictedEqSlot.passData(eqSlotPredictor, usabilityGuides);
		predictedAttribute.passData(statPredictor, statGuides);
	}

	/// <summary>
	/// Queries ItemGen again on each call instead of reusing the list passed in
	/// buildPredictiveTextGuides, and it also sets the describer's help text for the mastery field.
	/// </summary>
	public void updateMasteriesList() {
		predictedMasteries.passData(ItemGen.getAllMasteries(), null);
		describerText.text = "Characters must have the specified mastery in order to equip this item.";
	}

	//item creation methods ===================================================================================================================
	
	public void showNewItemWindow() {
		Logger.Log("running showNewItemWindow() in ItemEditorScript");
		// Acts as a toggle: a second call while the window is fully shown closes it instead.
		if (newItemWindowCG.alpha == 1) { //we're already showing the window, so we'll close it
			hideNewItemWindow();
			return;
		}
		// hideWindows closes both windows and the describer first, so the new-item window is the
		// only one shown.
		hideWindows();
			newItemWindowCG.alpha = 1;
			newItemWindowCG.interactable = true;
			newItemWindowCG.blocksRaycasts = true;
			newItemNameField.text = "";
			newItemNameField.ActivateInputField();
			newItemUsabilityField.text = "";
			newItemUsabilityDescText.text = "Usability types:\t\tAutomatic, Consumable, Weapon Hand, Off Hand, Head, Torso, Back, Feet, Key, Quest, and None.";
			mainText.text = "Enter your item's name and usability type, then click the confirm button.";
	}

	public void hideNewItemWindow() {
		Logger.Log("running hideNewItemWindow() in ItemEditorScript");
		newItemWindowCG.alpha = 0f;
		newItemWindowCG.interactable = false;
		newItemWindowCG.blocksRaycasts = false;
		// The prompt is reset only when no item exists, so closing a window after loading an item
		// keeps the current message.
		if (!itemIsLoaded) {
			mainText.text = "Click the New Item button to begin.";
		}
	}
	
	/// <summary>
	/// Runs three checks in order: the name must not be empty, the name must not contain "GEN:",
	/// and the usability text must be found in usabilityTypes. Each failure plays the error sound
	/// and sets its own message; for example, an empty name shows "Your item needs a name!".
	/// </summary>
	public void validateNewItemFields() { //called by confirm button
		if (newItemNameField.text.Length > 0) {
			if (!newItemNameField.text.Contains("GEN:")) {
				string theUsabilityType = newItemUsabilityField.text;
				if (Util.isStringInList(usabilityTypes, theUsabilityType)) {
					hideNewItemWindow();
					// newItem builds the Item and switches to the edit window, so the success
					// message below replaces the edit window's prompt.
					newItem();
					mainText.text = "New item created! Now edit its properties.";
					campaignText.text = Util.currCampaign;
					unsavedChanges = false;
				} else {
					playSound("menuError");
					mainText.text = "You must give your item a valid usability type!";
				}
			} else {
				playSound("menuError");
				mainText.text = "Generated items not yet supported!";
			}
		} else {
			playSound("menuError");
			mainText.text = "Your item needs a name!";
		}
	}

	/// <summary>
	/// Only the name, usability and an empty image are set; every other property keeps whatever the
	/// Item constructor gives it.
	/// </summary>
	private void newItem() { //this creates a new item struct using the new item window's inputs, then loads it into the edit window for editing
		Item newItemData = new Item();
		newItemData.itemName = newItemNameField.text;
		newItemData.useableWith = newItemUsabilityField.text;
		newItemData.image = "";
		loadItem(newItemData);
		showEditItemWindow();
	}

	//item edit methods ===================================================================================================================
	
	private void loadItem(Item theItem) { //this loads the passed item struct into the edit window's fields
										  //the data will then be saved to the item struct when confirm button is pressed
		Logger.Log("running loadItem() in ItemEditorScript");
		// Every field is cleared first, so values from the previous item can't remain in fields
		// whose data is null or has fewer pieces.
		itemData = theItem;
		//first, clear out the text fields
		nameField.text = "";
		usabilityField.text = "";
		masteryField.text = "";
		commonalityField.text = "";
		valueField.text = "";
		usesField.text = "";
		descriptionField.text = "";
		imageField.text = "";
		skillsField.text = "";
		addSFXField.text = "";
		addSFXField2.text = "";
		addSFXField3.text = "";
		addSFXField4.text = "";
		removeSFXField.text = "";
		removeSFXField2.text = "";
		removeSFXField3.text = "";
		removeSFXField4.text = "";
		tagsField.text = "";
		runScriptsField0.text = "";
		runScriptsField1.text = "";
		runScriptsField2.text = "";
		grantExpField.text = "";
		scaledToLvlField.text = "";
		statName1Field.text = "";
		statAmt1Field.text = "";
		statName2Field.text = "";
		statAmt2Field.text = "";
		statName3Field.text = "";
		statAmt3Field.text = "";
		statName4Field.text = "";
		statAmt4Field.text = "";
		statName5Field.text = "";
		statAmt5Field.text = "";
		statName6Field.text = "";
		statAmt6Field.text = "";
		soundEffectField.text = "";
		alterEqInSlotField.text = "";
		alterAttributeField.text = "";
		alterOperatorField.text = "";
		alterOperandField.text = "";
		//then, pair the fields to their data
		if (itemData.itemName != null) {
			// Turns each "~~" back into an apostrophe, reversing the substitution saveItem makes
			// on the name.
			nameField.text = itemData.itemName.Replace("~~", "'");
		}
		if (itemData.useableWith != null) {
			usabilityField.text = itemData.useableWith;
		}
		if (itemData.masteriesReq != null) {
			masteryField.text = itemData.masteriesReq;
		}
		commonalityField.text = ""+itemData.commonality;
		valueField.text = ""+itemData.value;
		usesField.text = ""+itemData.maxUses;
		// When maxUses is 0 but usesRemaining is positive, the uses field shows usesRemaining
		// instead. For example, maxUses 0 and usesRemaining 3 display "3".
		if (itemData.maxUses == 0 && itemData.usesRemaining > 0) { //if the item is a consumable, we load usesRemaining into the usesField
			usesField.text = ""+itemData.usesRemaining;
		}
		if (itemData.description != null) {
			descriptionField.text = itemData.description;
		}
		if (itemData.image != null) {
			imageField.text = itemData.image;
		}
		if (itemData.grantedSkills != null) {
			skillsField.text = itemData.grantedSkills;
		}
		if (itemData.grantedStatus != null) {
			// The value is split on "/" and the pieces fill the four add fields in order. Pieces
			// past the fourth are dropped, so "A/B/C/D/E" fills four fields and discards E.
			List<string> statusPieces = Util.splitString(itemData.grantedStatus, '/');
			List<TMP_InputField> geFields = new List<TMP_InputField>() { addSFXField, addSFXField2, addSFXField3, addSFXField4 };
			for (int ge = 0; ge < statusPieces.Count; ge++) {
				if (ge < geFields.Count) {
					geFields[ge].text = statusPieces[ge];
				}
			}
		}
		if (itemData.removedStatus != null) {
			List<string> statusPieces = Util.splitString(itemData.removedStatus, '/');
			List<TMP_InputField> geFields = new List<TMP_InputField>() { removeSFXField, removeSFXField2, removeSFXField3, removeSFXField4 };
			for (int ge = 0; ge < statusPieces.Count; ge++) {
				if (ge < geFields.Count) {
					geFields[ge].text = statusPieces[ge];
				}
			}
		}
		if (itemData.grantedTags != null) {
			tagsField.text = itemData.grantedTags;
		}
		if (itemData.runsScripts != null) {
			// Works like the status fields but with three slots, so a fourth script name is
			// dropped.
			List<string> scriptsPieces = Util.splitString(itemData.runsScripts, '/');
			List<TMP_InputField> scriptsFields = new List<TMP_InputField>() { runScriptsField0, runScriptsField1, runScriptsField2 };
			for (int sp = 0; sp < scriptsPieces.Count; sp++) {
				if (sp < scriptsFields.Count) {
					scriptsFields[sp].text = scriptsPieces[sp];
				}
			}
		}
		grantExpField.text = ""+itemData.grantsExperience;
		scaledToLvlField.text = "" + itemData.expScaledAgainstLevel;
		personalItemCheckBox.setStateWithBool(itemData.personalItem);
		sellableCheckBox.setStateWithBool(itemData.sellable);
		if (itemData.statModifiers != null) {
			int statIndex = 0;
			// The dictionary's enumeration order decides which row gets which stat. After six
			// entries statIndex stops rising, so the remaining modifiers are skipped.
			foreach (KeyValuePair<string, int> maxStat in itemData.statModifiers) {
				if (statIndex < statNameFields.Count && statIndex < statAmtFields.Count) {
					statNameFields[statIndex].text = maxStat.Key;
					statAmtFields[statIndex].text = "" + maxStat.Value;
					statIndex++;
				}
			}
		}
		if (itemData.sound != null) {
			soundEffectField.text = itemData.sound;
		}
		//load in altersEquipment
		List<string> alterationParams = Util.splitString(itemData.altersEquipment, '/');
		Logger.Log("   itemData.altersEquipment = " + itemData.altersEquipment + ", alterationParams.Count = " + alterationParams.Count);
		// The expected format is slot/attribute/operator:operand; for example, "Head/Value/+:5"
		// fills the fields with Head, Value, + and 5. With fewer than three pieces all four fields
		// stay blank, and a third piece without ":" fills only the slot and attribute fields.
		if (alterationParams.Count > 2) { //need three entries or we don't have the correct number of params!
			alterEqInSlotField.text = alterationParams[0];
			alterAttributeField.text = alterationParams[1];
			List<string> alterationModifier = Util.splitString(alterationParams[2], ':');
			if (alterationModifier.Count > 1) {
				alterOperatorField.text = alterationModifier[0];
				alterOperandField.text = alterationModifier[1];
			}
		}
		//load image onto item button
		itemPreviewButton.passData(null, null, null, null, null, null, null, itemData, false, false, false, false, "character", -1, -1);
		// Set only after every field is filled, so the edit window can't open on an item that is
		// only partly loaded.
		itemIsLoaded = true;
	}
	
	public void showEditItemWindow() {
		Logger.Log("running showEditItemWindow() in ItemEditorScript; editItemWindowCG.alpha = " + editItemWindowCG.alpha + ", itemIsLoaded = " + itemIsLoaded);
		// Without a loaded item, only the prompt changes and the windows stay as they are.
		if (itemIsLoaded) {
			hideWindows();
				editItemWindowCG.alpha = 1;
				editItemWindowCG.interactable = true;
				editItemWindowCG.blocksRaycasts = true;
				nameField.ActivateInputField();
				mainText.text = "Edit the item's properties.";
		} else {
			mainText.text = "You must load an item or create a new one to edit it!";
		}
	}

	public void hideEditItemWindow() {
		Logger.Log("running hideEditItemWindow() in ItemEditorScript");
		editItemWindowCG.alpha = 0f;
		editItemWindowCG.interactable = false;
		editItemWindowCG.blocksRaycasts = false;
		if (!itemIsLoaded) {
			mainText.text = "Click the New Item button to begin.";
		}
	}
	
	/// <summary>
	/// Numeric fields that are blank or not numbers become 0, because TryParse outputs 0 on
	/// failure; for example, a value field of "abc" saves a value of 0.
	/// </summary>
	private void validateEditItemFields() { //saves the edit window's fields into the item struct
		itemData.itemName = nameField.text;
		itemData.useableWith = usabilityField.text;
		itemData.masteriesReq = masteryField.text;
		int commonLevel = 0;
		string commonString = commonalityField.text;
		int.TryParse(commonString, out commonLevel);
		itemData.commonality = commonLevel;
		int itemVal = 0;
		string valString = valueField.text;
		int.TryParse(valString, out itemVal);
		itemData.value = itemVal;
		int usesVal = 0;
		string usesString = usesField.text;
		int.TryParse(usesString, out usesVal);
		itemData.maxUses = usesVal;
		// usesRemaining is reset to maxUses on every validation, overwriting any remaining count
		// that was loaded.
		itemData.usesRemaining = itemData.maxUses;
		itemData.description = descriptionField.text;
		itemData.sound = soundEffectField.text;
		// Also refreshes the preview button and writes the same text back into imageField.
		changeImageName(imageField.text);
		itemData.grantedSkills = skillsField.text;
		//create granted status field
		List<string> grantedEffects = new List<string>() { addSFXField.text, addSFXField2.text, addSFXField3.text, addSFXField4.text};
		// The four fields are joined with "/", which is the separator loadItem splits on.
		itemData.grantedStatus = Util.concatenateStringList(grantedEffects, "/", true);
		//create removed status field
		List<string> removedEffects = new List<string>() { removeSFXField.text, removeSFXField2.text, removeSFXField3.text, removeSFXField4.text};
		itemData.removedStatus = Util.concatenateStringList(removedEffects, "/", true);
		itemData.grantedTags = tagsField.text;
		//create runScripts field
		List<string> scriptPieces = new List<string>() { runScriptsField0.text, runScriptsField1.text, runScriptsField2.text};
		itemData.runsScripts = Util.concatenateStringList(scriptPieces, "/", true);
		int expVal = 0;
		string expString = grantExpField.text;
		int.TryParse(expString, out expVal);
		itemData.grantsExperience = expVal;
		int scaleVal = 0;
		string scaleString = scaledToLvlField.text;
		int.TryParse(scaleString, out scaleVal);
		itemData.expScaledAgainstLevel = scaleVal;
		itemData.personalItem = personalItemCheckBox.getState();
		itemData.sellable = sellableCheckBox.getState();
		//create stat modifier field
		itemData.statModifiers = new Dictionary<string, int>();
		for (int s = 0; s < statNameFields.Count; s++) {
			// Rows missing either a name or an amount are skipped entirely.
			if (s < statAmtFields.Count && statNameFields[s].text != "" && statAmtFields[s].text != "") {
				// Rows with non-numeric amounts such as "+5a" are skipped, and if two rows use the
				// same stat name the later row's amount is kept.
				int statAmt;
				if (int.TryParse(statAmtFields[s].text, out statAmt)) {
					itemData.statModifiers[statNameFields[s].text] = statAmt;
				}
			}
		}
		// Cleared first so that an incomplete set of alter fields saves no alteration rather than
		// keeping the old one.
		itemData.altersEquipment = ""; //we'll wipe this, then re-set it below
		Logger.Log("validating item; alterEqInSlotField.text = " + alterEqInSlotField.text + "; alterAttributeField.text = " + alterAttributeField.text + "; alterOperatorField.text = " + alterOperatorField.text + "; alterOperandField.text = " + alterOperandField.text);
		// All four fields must be filled. For example, with the slot, attribute and operator
		// filled but the operand blank, altersEquipment stays "".
		if (alterEqInSlotField.text.Length > 0 && alterAttributeField.text.Length > 0 && alterOperatorField.text.Length > 0 && alterOperandField.text.Length > 0) {
			//if all fields have entries, then we make the formatted altersEquipment string
			itemData.altersEquipment = alterEqInSlotField.text + "/" + alterAttributeField.text + "/" + alterOperatorField.text + ":" + alterOperandField.text;
			Logger.Log("  itemData.altersEquipment = " + itemData.altersEquipment);
		} //otherwise, we don't alter equipment in any way; string is left empty
	}

	/// <summary>
	/// Adds a "/" separator only when the field already has text. For example, "Slash" plus "Parry"
	/// gives "Slash/Parry", and an empty field plus "Parry" gives "Parry".
	/// </summary>
	public void appendSkill(string skillName) {
		Logger.Log("running appendSkill() in ItemEditorScript! skillName = " + skillName);
		string skillString = skillsField.text;
		if (skillString != "") {
			skillString += "/";
		}
		skillString += skillName;
		skillsField.text = skillString;
	}

	public void changeImageName(string toName) {
		Logger.Log("running changeImageName() in ItemEditorScript! toName = " + toName);
		// itemData.image is set before the preview call so the preview uses the new image.
		itemData.image = toName;
		//update the item data and update the image preview button
		itemPreviewButton.passData(null, null, null, null, null, null, null, itemData, false, false, false, false, "character", -1, -1);
		imageField.text = toName;
	}

	public void showCopyItemsMenu() {
		// The interactable flag stands in for "the window is open", since showEditItemWindow and
		// hideEditItemWindow set it together with alpha.
		if (itemIsLoaded && editItemWindowCG.interactable) { //if edit item window is open and there is a loaded item
			copyItemsMenu.passData(nonGeneratedItems);
			copyItemsMenu.show();
		} else {
			// The error message depends on whether the user is still in the new-item window or
			// simply has no item.
			if (newItemWindowCG.interactable) {
				playSound("menuError");
				mainText.text = "You must finish creating the item before copying to it.";
			} else {
				playSound("menuError");
				mainText.text = "You must have an item loaded to copy to.";
			}
		}
	}

	/// <summary>
	/// Takes every property of the chosen item but keeps the current name. The name is read from
	/// nameField before loadItem clears it, then written back into both itemData and the field.
	/// </summary>
	public void copyItem(Item itemToCopy) {
		Logger.Log("running copyItem() in ItemEditorScript! itemToCopy = " + itemToCopy.itemName);
		string currItemName = nameField.text;
		Logger.Log("   saving prior name: " + currItemName);
		loadItem(itemToCopy); //give the edit window the new item, which also wipes it out
		itemData.itemName = currItemName; //restore the loaded item name, refreshes itemData
		nameField.text = currItemName; //also restore the name field
		playSound("menuSelect");
		copyItemsMenu.hide(); //close copy menu
	}

	//describer box methods
	public void showDescriber() {
		// Only alpha changes; interactable and blocksRaycasts are left untouched.
		describerCG.alpha = 1;
	}

	public void editDescriberText(string toString) {
		describerText.text = toString;
	}

	public void hideDescriber() {
		describerCG.alpha = 0;
	}

	//general methods =========================================================================================================================
	
	private void hideWindows() {
		// Both hide calls run before any window is shown, so at most one editor window is visible
		// at a time.
		hideNewItemWindow();
		hideEditItemWindow();
		hideDescriber();
	}

	/// <summary>
	/// Saves only when an item is loaded. It runs validation first if the edit window is open,
	/// builds an Items root with a Custom child holding one Item node, and writes that node into
	/// the campaign's Items.xml.
	/// </summary>
	public void saveItem() { //saves the currently loaded item
		Logger.Log("running saveItem() in ItemEditorScript!");
		if (itemIsLoaded) {
			//validate edit window every time we save, in case the player forgets to hit the confirm button
			if (editItemWindowCG.interactable) { //if the edit window is open
				validateEditItemFields();
			}
			if (itemData != null) {
				//item data confirmed, save it
				SaveXML saver = new SaveXML();
				nodeData rootNode = new nodeData();
				rootNode.set("Items", "");
				rootNode.attributes.Add("campaign", Util.currCampaign);
				rootNode.attributes.Add("lastEdited", Util.getSystemDateAndTime());
				List<parentNode> rootChildrenList = new List<parentNode>();
				rootChildrenList.Add(new parentNode());
				rootChildrenList[0].set("Custom", "");
				nodeData itemChildParameters = new nodeData();
				itemChildParameters.set("Item", "");
				//ie: <Item name="Widget" useableWith="Head" addsStatus="Text,100" removesStatus="Text,100" addsTags="Text,100" grantsSkills="Text,100" ... >
				itemChildParameters.attributes.Add("name", itemData.itemName.Replace("'", "~~"));
				itemChildParameters.attributes.Add("useableWith", itemData.useableWith);
				itemChildParameters.attributes.Add("personalItem", Util.boolToString(itemData.personalItem));
				itemChildParameters.attributes.Add("sellable", Util.boolToString(itemData.sellable));
				itemChildParameters.attributes.Add("addsStatus", itemData.grantedStatus);
				itemChildParameters.attributes.Add("endsStatus", itemData.removedStatus);
				itemChildParameters.attributes.Add("addsTags", itemData.grantedTags);
				itemChildParameters.attributes.Add("grantsSkills", itemData.grantedSkills);
				itemChildParameters.attributes.Add("runsScripts", itemData.runsScripts);
				itemChildParameters.attributes.Add("masteriesReq", itemData.masteriesReq);
				// consumedAfter is written from usesRemaining, which validation has just set equal
				// to maxUses.
				itemChildParameters.attributes.Add("consumedAfter", ""+itemData.usesRemaining);
				itemChildParameters.attributes.Add("maxUses", ""+itemData.maxUses);
				itemChildParameters.attributes.Add("itemValue", ""+itemData.value);
				itemChildParameters.attributes.Add("commonality", ""+itemData.commonality);
				itemChildParameters.attributes.Add("altersEquipment", ""+itemData.altersEquipment);
				string statModsString = "";
				int modCount = 0;
				// Writes each modifier as "name,amount" with "/" only between entries. For
				// example, Strength 2 and Speed -1 give "Strength,2/Speed,-1", and an empty
				// dictionary gives "".
				foreach (KeyValuePair<string, int> modifier in itemData.statModifiers) {
					statModsString += modifier.Key + "," + modifier.Value;
					if (modCount < itemData.statModifiers.Count-1) {
						statModsString += "/";
					}
					modCount++;
				}
				itemChildParameters.attributes.Add("statPlus", statModsString);
				// The expPlus attribute is left out entirely when the item grants no experience.
				if (itemData.grantsExperience != 0) {
					itemChildParameters.attributes.Add("expPlus", ""+itemData.grantsExperience);
				}
				itemChildParameters.attributes.Add("image", itemData.image);
				itemChildParameters.attributes.Add("description", itemData.description);
				rootChildrenList[0].children.Add(itemChildParameters);
				// First tries to add the node to an existing Items.xml, passing "name" and "Item"
				// to addToExistingXML. If that call returns false, a new file is written with
				// rootNode as its root.
				bool didSave = saver.addToExistingXML(Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/", "Items.xml", null, rootChildrenList, "name", "Item", true);
				if (!didSave) {
					didSave = saver.saveNewXML(Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/", "Items.xml", rootNode, null, rootChildrenList, null);
				}
				// The flag is cleared and the success sound played only after a write succeeds; a
				// failed save gives no message here.
				if (didSave) {
					unsavedChanges = false;
					playSound("menuSelect");
				}
			}
		} else {
			playSound("menuError");
			mainText.text = "You must have an item loaded to save it.";
		}
	}

	public void playSound(string sfxName) {
		// Does nothing when no SoundManager player exists, so the editor can run without one.
		if (SoundManager.player != null) {
			SoundManager.player.playSound(sfxName);
		}
	}

	// Update is called once per frame
	void Update () {
		if (active) {
			if (Input.GetKeyDown(KeyCode.Tab)) {
				tabPressed = true;
			}
			if (Input.GetKeyUp(KeyCode.Tab)) {
				// Focus moves only when this component saw the key-down while active, so a release
				// with no matching press does nothing.
				if (tabPressed) {
					focusOnNextInputField();
					tabPressed = false;
				}
			}
		}
	}
}
