using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;


public class DialogueMenuScript : MonoBehaviour
{
	private static GameObject controller;
	private IActionBridge actionBridge;

	private List<LoadedCharacter> loadedCharacters = null;

	public MenuHolderScript menuHolderScript;

	public CanvasGroup canvasGroup;

	public Canvas dialogueCanvas;

	public GameObject dialogueMenu;

	public GameObject portraitsHolder;

	public TMP_InputField inputField;
	public CanvasGroup inputFieldCG;

	public DialogueInfo currDialogue = null;

	private int currBranch = 0;
	private List<int> branchHistory;

	public bool waitingToBabble = false;	//toggled to TRUE when a conv reaches a new textbox; unit should only start babbling once text has started animating
	public bool initiatedBabbleThisBranch = false;	//toggled to TRUE when a conv reaches a new textbox WITH a speaker, otherwise set to FALSE

	public bool acceptingInputs = false;
	public bool endConvTriggered = false;

	public bool movementTriggered = false;

	public bool manualTalkSymbols = false;	//is our talking symbol being show manually via action script this dialogue branch?


	public string newBackgroundName = "";	//the name of a new background image, if there is one

	private GamepadMenuNavigator gamepadMenuNavigator;

	public TextMeshProUGUI speakerText;
	public TextMeshProUGUI text;

	public TextMeshProUGUI clickToContinueText;	//a little bit of "click to continue" blinking text
	private string lastSpeaker = "";

	private List<string> continueStrings = new List<string>() {
		"Click to continue.", "        Click a reply.", "Type your reply, then click below.", ""
	}; 
	private int clickTextFullLength = 0;
	private int clickTextCurrLength = 0;
	private int whichContinueText = -1;
	private int clickDelay = 120;



	//dialogue unit animation - related variables
	private string fullText = "";
	private int currLength = 0;
	private Coroutine waitToAnimateRoutine;
	private bool waitingToAnimateText = false;
	private bool startAnimatingText = false;
	private bool stoppedAnimatingSpeechText = false;
	private bool triggeredShowMenus = false;	//only show the menu once per turn - not every time the text updates

	private bool autoClose = false;				//set to true to allow dialogue menu to auto close after animation is done
	private float autoCloseAfter = 0f;			//if autoClose is set to true, dialogue menu will auto close after this many seconds
	private Coroutine autoCloseRoutine;





	public DialogueReplyScript reply0;
	public DialogueReplyScript reply1;
	public DialogueReplyScript reply2;
	public DialogueReplyScript reply3;
	public DialogueReplyScript reply4;
	private List<DialogueReplyScript> replyButtonScripts;

	private int page = 0;
	private int totalPages = 1;
	public NumberPickerScript pagePicker;

	private bool fadedReplies = false;



	public GameObject portraitTemplate;
	private List<PortraitScript> portraits = new List<PortraitScript>();

	private List<PortraitMoveDirections> portraitMoves = new List<PortraitMoveDirections>();
	private bool movingPortraits = false;
	public float movePegLength = 31.5f;	//a movement peg is 31.5px long; we can use this int to make it easy to align a portrait to a space on the grid





	void Update ()
	{


		//portrait movements
		if (movingPortraits)
		{
			// Iterates from the end because finished moves are removed from portraitMoves inside
			// the loop.
			for (int i = portraitMoves.Count - 1; i >= 0; i--)
			{
				portraitMoves[i].portraitRectTransform.anchoredPosition = Vector2.MoveTowards(portraitMoves[i].portraitRectTransform.anchoredPosition, portraitMoves[i].destVector, Time.deltaTime * portraitMoves[i].moveSpeed);

				// Within 1 unit of the target the portrait snaps exactly onto it, stops walking
				// and its move is dropped, so MoveTowards never has to cover the last fraction.
				if (Vector2.Distance(portraitMoves[i].portraitRectTransform.anchoredPosition, portraitMoves[i].destVector) < 1) {
					portraitMoves[i].portraitRectTransform.anchoredPosition = portraitMoves[i].destVector;
					getPortrait(portraitMoves[i].portraitName).walking(false, 0f);

					portraitMoves.RemoveAt(i);
				}
			}

			// Once every queued move has finished, the per-frame movement check is switched off
			// until movePortrait queues another.
			if (portraitMoves.Count == 0) {
				movingPortraits = false;
			}
		}




		if (startAnimatingText == true)
		{

			//if dialogue speed is Max, finish animation instantly
			if (Util.dialogueSpeed == 5)
			{
				// At dialogue speed 5 the whole line is shown at once. The loop below then falls
				// straight into the finished branch on its first pass.
				currLength = text.text.Length;
				text.maxVisibleCharacters = text.text.Length;
				stopBabble();
			}


			
			// Reveals Util.dialogueSpeed characters per frame; at speed 2 a 40-character line
			// takes 20 frames. After the text is complete, each later pass drives the
			// continue-text countdown instead.
			for (int i = 0; i < Util.dialogueSpeed; i++)
			{
				if (currLength < text.text.Length)
				{
					currLength += 1;
					text.maxVisibleCharacters = currLength;

					// A "[" stops the babble sound and a "]" resumes it, so text inside brackets
					// is revealed silently.
					string addedChar = text.text.Substring(currLength-1, 1);
					if (addedChar == "[") {
						stopBabble();
					}
					else if (addedChar == "]") {
						resumeBabble();
					}
				}
				else
				{
					// whichContinueText stays -1 until buildReplies picks a continue string. Until
					// then the animation ends without any "click to continue" text.
					if (whichContinueText > -1 && clickToContinueText != null)
					{
						finishedAnimatingText();

						if (autoClose == true) {
							actionBridge.resetTimeOutTimer();
							// Any earlier auto-close timer is stopped first, so only one pending
							// close exists at a time.
							if (autoCloseRoutine != null) {
								StopCoroutine(autoCloseRoutine);
							}
							// With autoClose on, the animation loop ends as soon as the timer
							// starts, and the continue text is never typed out.
							autoCloseRoutine = StartCoroutine(autoCloseAfterDelay(autoCloseAfter));
							startAnimatingText = false;
						}
						else
						{
							// Waits 120 frames after the text completes, then types the continue
							// string one character per frame. Only when it is fully written does
							// the timeout timer reset and the animation loop stop.
							if (clickDelay > 0) {
								clickDelay -= 1;
							}
							else
							{
								if (clickTextCurrLength < clickTextFullLength)
								{
									clickTextCurrLength += 1;
									clickToContinueText.text = continueStrings[whichContinueText].Substring(0, clickTextCurrLength);
								}
								else
								{
									actionBridge.resetTimeOutTimer();
									startAnimatingText = false;
								}
							}
						}
						// Runs on every finished pass, but fadedReplies makes only the first call
						// do anything.
						fadeInReplies();
					}
					else
					{
						// With no continue string chosen, everything finishes in this single pass.
						if (autoClose == true) {
							if (autoCloseRoutine != null) {
								StopCoroutine(autoCloseRoutine);
							}
							autoCloseRoutine = StartCoroutine(autoCloseAfterDelay(autoCloseAfter));
						}

						finishedAnimatingText();
						fadeInReplies();

						startAnimatingText = false;
					}
				}



			}
		}
	}

	public void passData(GameObject controllerInstance, List<LoadedCharacter> _loadedCharacters, GamepadMenuNavigator _gamepadMenuNavigator)
	{
		// controller is static, so the first instance passed in is kept for every later call and
		// every DialogueMenuScript. The action bridge is still fetched from it on each call.
		if (controller == null) {
			controller = controllerInstance;	//only set the controller once?
		}

		actionBridge = controller.GetComponent<IActionBridge>();

		loadedCharacters = _loadedCharacters;
		gamepadMenuNavigator = _gamepadMenuNavigator;
	}

	public void addCharacter(LoadedCharacter unitData)
	{
		loadedCharacters.Add(unitData);
	}

	/// <summary>
	/// The triggerer comes first, then the secondary character; either is left out when null, so
	/// the list may be empty.
	/// </summary>
	public List<LoadedCharacter> getSpeakersData() {
		List<LoadedCharacter> returnList = new List<LoadedCharacter>();

		if (currDialogue.triggererData != null) {
			returnList.Add(currDialogue.triggererData);
		}
		if (currDialogue.secondaryCharData != null) {
			returnList.Add(currDialogue.secondaryCharData);
		}

		return returnList;
	}


	public void hideMenus()
	{
		Logger.Log("running hideMenus() in DialogueMenuScript");
		menuHolderScript.playDisappearAnim();
		triggeredShowMenus = false;
		acceptingInputs = false;
	}
	public void showMenus(bool overrideCheck = false)
	{
		Logger.Log("running showMenus() in DialogueMenuScript; triggeredShowMenus = " + triggeredShowMenus + ", overrideCheck = " + overrideCheck);
		// Shows the menu once per turn. Later calls do nothing until hideMenus clears the flag,
		// unless overrideCheck is set.
		if (triggeredShowMenus == false || overrideCheck == true)
		{
			canvasGroup.alpha = 1;
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;

			menuHolderScript.playAppearAnim();
			triggeredShowMenus = true;
			acceptingInputs = true;
		}
	}



	public string getCurrConvID()
	{
		string returnString = "";

		if (currDialogue != null)
		{
			if (currDialogue.dialogue != null)
			{
				if (currDialogue.dialogue.convID != null)
				{
					returnString = currDialogue.dialogue.convID;
				}
			}
		}

		return returnString;
	}


	public void startDialogue(DialogueInfo newDialogue)
	{
		Logger.Log("running startDialogue() in DialogueMenuScript");

		// Built lazily on the first conversation. The list order is what maps a reply index to a
		// button.
		if (replyButtonScripts == null) {		//set up the reply scripts array if there's nothing there
			replyButtonScripts = new List<DialogueReplyScript>() { reply0, reply1, reply2, reply3, reply4 };
		}

		currDialogue = newDialogue;
		if (currDialogue != null && currDialogue.dialogue != null)
		{
			Logger.Log("- - - - - - Conv ID '" + currDialogue.dialogue.convID + "' started - - - - - -");
		}
		currBranch = 0;
		branchHistory = new List<int>() {0};

		endConvTriggered = false;

		// Expects currDialogue, its dialogue and branch 0 to exist; the null checks further down
		// come after this access.
		speakerText.text = Util.processText(currDialogue.dialogue.branches[0].speakerName, currDialogue, currDialogue.dialogue.branches[0].speakerIsSecondaryChar, loadedCharacters);

		// Branch 0's actions run before anything is drawn. If they trigger movement or end the
		// conversation, the menu is not shown here; endTriggeredMovement later draws it for the
		// movement case.
		bool endConvImmediatelyFound = executeActions();

		if (currDialogue.dialogue != null)
		{
			if (movementTriggered == false)
			{
				if (endConvImmediatelyFound == false && endConvTriggered == false)
				{
					// Auto-close settings are taken only when the menu is actually shown.
					autoClose = newDialogue.autoClose;
					autoCloseAfter = newDialogue.autoCloseAfter;

					updateMenu();
					// A branch 0 without replies ends the conversation inside updateMenu (buildReplies calls
					// endConv, which empties currDialogue); the menu is then not shown.
					if (endConvTriggered) {
						return;
					}
					startAnimatingText = false;
					cancelWaitToAllowAnim();

					// updateMenu runs first, so the text and replies are already built when the
					// menu appears.
					showMenus();		//just show the menu

					// Text animation and babbling begin 0.7 seconds after the menu opens.
					waitToAnimateRoutine = StartCoroutine(waitToAllowAnimation());

					Logger.Log("now wrapping up startDialogue() in DialogueMenuScript");

					if (currDialogue.dialogue.branches == null) {
						Logger.Log("   currDialogue.dialogue.branches = null");
					}
				}
				else {
					Logger.Log("   not showing dialogue menu; endConvImmediatelyFound = " + endConvImmediatelyFound + ", endConvTriggered = " + endConvTriggered);
				}
			}
			else {
				Logger.Log("   not showing dialogue menu yet; movementTriggered = " + movementTriggered);
			}
		}
		else {
			Logger.Log("   currDialogue.dialogue = null");
		}
	}

	public string getConvID()
	{
		return currDialogue.dialogue.convID;
	}



	private void cancelWaitToAllowAnim()
	{
		//cancel any active animation-start wait time coroutine
		if (waitToAnimateRoutine != null)
		{
			StopCoroutine(waitToAnimateRoutine);
			waitingToAnimateText = false;
		}
	}
	/// <summary>
	/// While this wait is pending, waitingToAnimateText makes updateMenu leave the start of the
	/// animation to this coroutine.
	/// </summary>
	private IEnumerator waitToAllowAnimation()
	{
		waitingToAnimateText = true;
		stopBabble();
		if (initiatedBabbleThisBranch == true) {
			waitingToBabble = true;
		}

		Logger.Log("   Initiated coroutine waitToAllowAnimation()! waitingToAnimateText = " + waitingToAnimateText + "; startAnimatingText = " + startAnimatingText);

		// Babbling was stopped above and is only resumed by beginAnimatingText, through
		// waitingToBabble.
		yield return new WaitForSeconds(0.7f);	//wait a few frames for any triggered character movements to finish before animating text

		beginAnimatingText();

		Logger.Log("   waitToAllowAnimation() countdown over; wrapping up. waitingToAnimateText = " + waitingToAnimateText + "; startAnimatingText = " + startAnimatingText);
	}

	private void updateMenu()
	{
		if (currDialogue.dialogue != null && currDialogue.dialogue.branches != null)
		{
			if (currBranch < currDialogue.dialogue.branches.Count)
			{
				if (Util.usingGamepad == true) {
					gamepadMenuNavigator.clearDisabling("Dialogue Menu");
				}

				// The speaker counts as new unless its processed name equals the last recorded
				// one. clearTalkingSymbols and clearPortraits blank lastSpeaker, so the next
				// speaker after them is always new.
				bool differentSpeaker = true;		//assume that the speaker is different, for now

				speakerText.text = Util.processText(currDialogue.dialogue.branches[currBranch].speakerName, currDialogue, currDialogue.dialogue.branches[currBranch].speakerIsSecondaryChar, loadedCharacters);

				if (speakerText.text == lastSpeaker) {		//if it turns out the speaker is the same as the last one, the speaker isn't different
					differentSpeaker = false;
				}
				lastSpeaker = speakerText.text;		//record this speaker as the last one


				fullText = Util.processText(currDialogue.dialogue.branches[currBranch].text, currDialogue, currDialogue.dialogue.branches[currBranch].speakerIsSecondaryChar, loadedCharacters);

				text.text = fullText;
				// Every displayed line is appended to the dialogue log with the speaker in bold.
				Util.addToDialogueLog("<b>" + speakerText.text + ":</b> " + fullText);
				// The text is set in full but shown with zero visible characters; Update reveals
				// it step by step.
				currLength = 0;
				text.maxVisibleCharacters = currLength;

				clickToContinueText.text = "";


				if (currDialogue.dialogue.branches[currBranch].showInputField == false) {
					inputFieldCG.alpha = 0;
					inputFieldCG.interactable = false;
					inputFieldCG.blocksRaycasts = false;
				}
				else {
					inputFieldCG.alpha = 1;
					inputFieldCG.interactable = true;
					inputFieldCG.blocksRaycasts = true;
				}


				// When the start-up wait coroutine is pending, it starts the animation itself
				// after its delay.
				if (waitingToAnimateText == false)
				{
					beginAnimatingText();
				}

				// Re-arms finishedAnimatingText so it runs once for this new line.
				stoppedAnimatingSpeechText = false;


				//attempt to start babbling based off new speaker, for good measure
				if (speakerText.text != "" && fullText.Length > 0 && fullText.Substring(0, 1) != "[")
				{
					actionBridge.startBabbleForChar(speakerText.text);
					initiatedBabbleThisBranch = true;		//we're effectively babbling this branch, unless a ShowTalking/AssignSpeaker script says otherwise
				}


				Logger.Log("running updateMenu() in DialogueMenuScript; currBranch = " + currBranch + " out of " + currDialogue.dialogue.branches.Count + "; manualTalkSymbols = " + manualTalkSymbols + "; lastSpeaker = " + lastSpeaker + "; speakerText.text = " + speakerText.text + "; differentSpeaker = " + differentSpeaker);
				// Talking symbols change only when the speaker changes and no action script took
				// manual control this branch.
				if (manualTalkSymbols == false && differentSpeaker == true) {
					actionBridge.clearTalkingSymbols(true);
					actionBridge.showTalkingSymbol(speakerText.text);		//...and show a new talking symbol since it's the start of a new dialogue
				}



				// Each new branch opens on the first page of replies.
				page = 0;			//we never want to go to another page when first updating the dialogue menu


				// Clearing fadedReplies lets the replies fade in again once this line finishes
				// animating.
				fadedReplies = false;
				buildReplies();

				// Replies stay hidden while the text animates; fadeInReplies reveals them once it
				// is done.
				hideReplies();



				clickTextCurrLength = 0;
				// Restarts the 120-frame countdown before the continue text is typed.
				clickDelay = 120;

				//set what the "click to continue" text should read
				if (whichContinueText > -1) {
					// The continue text is typed out to this length; it is 0 when no string has
					// been chosen.
					clickTextFullLength = continueStrings[whichContinueText].Length;
				}
				else {
					clickTextFullLength = 0;
				}
			}
		}

		actionBridge.resetTimeOutTimer();	//we just added a line of dialogue, so time out timer resets

	}

	private void buildReplies()
	{
		// Called from updateMenu and again on every page change.
		Logger.Log("running buildReplies() in DialogueMenuScript; # of replies = " + currDialogue.dialogue.branches[currBranch].replies.Count + "; # of replyButtonScripts = " + replyButtonScripts.Count);

		pagePicker.hide();			//hides the page picker unless it's set to show
		
		//no available replies? end convo
		if (currDialogue.dialogue.branches[currBranch].replies.Count == 0)
		{
			endConv();
		}
		//only one available reply? just pick that one
		else if (currDialogue.dialogue.branches[currBranch].replies.Count == 1 && currDialogue.dialogue.branches[currBranch].showInputField == false)
		{
			Logger.Log("   there's only 1 visible reply; construct it");

			replyButtonScripts[0].construct(currDialogue.dialogue.branches[currBranch].replies[0], currDialogue, loadedCharacters, currDialogue.triggererData);
			hideReplies();

			if (Util.usingGamepad == true) {
				gamepadMenuNavigator.enableMenuElements("Dialogue Menu", "Dialogue Box");
				gamepadMenuNavigator.disableMenuElements("Dialogue Menu", "Reply Button 0");
				gamepadMenuNavigator.disableMenuElements("Dialogue Menu", "Reply Button 1");
				gamepadMenuNavigator.disableMenuElements("Dialogue Menu", "Reply Button 2");
				gamepadMenuNavigator.disableMenuElements("Dialogue Menu", "Reply Button 3");
				gamepadMenuNavigator.disableMenuElements("Dialogue Menu", "Reply Button 4");
			}


			whichContinueText = 0;		//by default, the "click to continue" text is displayed
			if (currDialogue.dialogue.branches[currBranch].actions != null) {
				for (int i = 0; i < currDialogue.dialogue.branches[currBranch].actions.Count; i++) {
					// The keyword is the part before the first '/'.
					string thisAction = Util.splitStringInTwo(currDialogue.dialogue.branches[currBranch].actions[i], '/')[0];		//0th element is the actual keyword, 1st onwards is the parameter

					if (thisAction == "ShowShop")
					{
						// Index 3 is the empty continue string.
						whichContinueText = 3;		//if we're showing the shop, we have no "click to continue" text to show
					}
				}
			}
		}
		else
		{
			if (Util.usingGamepad == true) {
				gamepadMenuNavigator.disableMenuElements("Dialogue Menu", "Dialogue Box");
			}

			//set up how many pages we'll have
			totalPages = Mathf.FloorToInt((float)((currDialogue.dialogue.branches[currBranch].replies.Count-1) / replyButtonScripts.Count));
			pagePicker.passData(page, "0-" + totalPages, 1, "More", "More");
			if (totalPages > 0) {
				pagePicker.show();
			}

			//set up the reply buttons
			for (int i = 0; i < replyButtonScripts.Count; i++)
			{
				// Each button shows the reply at page * buttonCount + i; on page 1, button 2 shows
				// reply 7.
				int countValue = (page * replyButtonScripts.Count) + i;

				// Buttons past the last reply are hidden, and disabled for gamepad navigation.
				if (countValue < currDialogue.dialogue.branches[currBranch].replies.Count) {
					replyButtonScripts[i].construct(currDialogue.dialogue.branches[currBranch].replies[countValue], currDialogue, loadedCharacters, currDialogue.triggererData);

					if (Util.usingGamepad == true) {
						gamepadMenuNavigator.enableMenuElements("Dialogue Menu", "Reply Button " + i);
					}
				}
				else {
					replyButtonScripts[i].hide();

					if (Util.usingGamepad == true) {
						gamepadMenuNavigator.disableMenuElements("Dialogue Menu", "Reply Button " + i);
					}
				}
			}


			//if we're baring the full display of reply scripts, don't display the "click to continue" text at all
			if (currDialogue.dialogue.branches[currBranch].showInputField == false) {
				// Index 1 asks for a reply click; index 2 asks for typed input.
				whichContinueText = 1;
			}
			else {
				whichContinueText = 2;
			}
		}
	}

	public void incrementRepliesPage()
	{
		actionBridge.resetTimeOutTimer();

		// The page comes from the picker, and the buttons are rebuilt for it.
		page = pagePicker.getValue();
		Logger.Log("running incrementRepliesPage() in DialogueMenuScript; page = " + page);
		buildReplies();
	}



	public string getSpeaker()
	{
		return currDialogue.dialogue.branches[currBranch].speakerName;
	}


	//carries out ActionRunner actions, which are what occur when the dialogue window loads
	//this will queue an endConv if an action containing the endConv keyword (EndConvImmediately) is found
	private bool executeActions()
	{
		Logger.Log("running executeActions() in DialogueMenuScript; currBranch = " + currBranch + " in " + currDialogue.dialogue.convID + "; total branches = " + currDialogue.dialogue.branches.Count);
		bool endConvImmediatelyFound = false;		//toggle to TRUE if we see an EndConvImmediately action while processing actions


		manualTalkSymbols = false;					//assume that dialogue action scripts won't manually control talking symbols, at least not at first



		//actions that interrupt the typical/queued ActionRunner queue go here
		ActionRunner.interruptQueue(currDialogue.dialogue.branches[currBranch].actions, currDialogue);



		//loop through all of the actions in the array to check if any contained the "EndConvImmediately" keyword; we need to end the conversation immediately if they did
		//we also toggle the externally-executed flag if it's there
		//also pick out any actions that execute immediately after dialogue gets passed to this script

		for (int i = 0; i < currDialogue.dialogue.branches[currBranch].actions.Count; i++) {
			if (doesActionEndConvImmediately(currDialogue.dialogue.branches[currBranch].actions[i])) {
				Logger.Log("  ! action " + currDialogue.dialogue.branches[currBranch].actions[i] + " contains a keyword indicating that the conversation will end immediately! endConvImmediatelyFound set to true");
				endConvImmediatelyFound = true;
				break;
			}
		}
		for (int i = 0; i < currDialogue.dialogue.branches[currBranch].actions.Count; i++) {
			if (currDialogue.dialogue.branches[currBranch].actions[i].Contains("MoveUnit") || currDialogue.dialogue.branches[currBranch].actions[i].Contains("MoveChar")) {
				movementTriggered = true;		//hold off on showing dialogue until movement completes; this is when we make it false again in ExploreManager.endTriggeredMovement() or BattleManager.lineDoneExecuting()
				acceptingInputs = false;
				break;
			}
		}
		for (int i = 0; i < currDialogue.dialogue.branches[currBranch].actions.Count; i++) {
			// ShowTalking or AssignSpeaker clears all talking symbols now and stops updateMenu
			// from setting its own.
			if (currDialogue.dialogue.branches[currBranch].actions[i].Contains("ShowTalking") || currDialogue.dialogue.branches[currBranch].actions[i].Contains("AssignSpeaker")) {
				actionBridge.clearTalkingSymbols(true);

				manualTalkSymbols = true;			//tells updateMenu() to not do its things as usual with talking symbols; will handle this manually here

				break;
			}
		}
		for (int i = 0; i < currDialogue.dialogue.branches[currBranch].actions.Count; i++) {		//if a new background is to be loaded, find its name and store it
			if (currDialogue.dialogue.branches[currBranch].actions[i].Contains("NewBackground")) {
				string backgroundScriptWithoutKeyword = currDialogue.dialogue.branches[currBranch].actions[i].Replace("NewBackground/", "");
				// The background name is the first comma-separated field after the keyword.
				newBackgroundName = Util.splitString(backgroundScriptWithoutKeyword, ',')[0];
			}
			else if (currDialogue.dialogue.branches[currBranch].actions[i].Contains("ChangeBackground")) {
				string backgroundScriptWithoutKeyword = currDialogue.dialogue.branches[currBranch].actions[i].Replace("ChangeBackground/", "");
				newBackgroundName = Util.splitString(backgroundScriptWithoutKeyword, ',')[0];
			}
		}

		if (loadedCharacters != null)
		{
			Logger.Log("   executing with " + loadedCharacters.Count + " loadedCharacters; endConvImmediatelyFound = " + endConvImmediatelyFound);
		}
		else {
			Logger.Log("   executing with null loadedCharacters! endConvImmediatelyFound = " + endConvImmediatelyFound);
		}
		// Queued actions run only after the flags above are set, so updateMenu and the callers see
		// this branch's state.
		ActionRunner.resetExecutionTimer();
		ActionRunner.executeAll(loadedCharacters);


		return endConvImmediatelyFound;
	}

	private bool doesActionEndConvImmediately(string actionStr)
	{
		bool shouldImmediatelyEndConv = false;		//toggle to TRUE if the action implies that we need to end the conv

		// These keywords end the conversation only as a prefix. Any action containing "Run"
		// anywhere is checked through the action bridge.
		if (actionStr.StartsWith("EndConvImmediately")) {
			shouldImmediatelyEndConv = true;
		}
		else if (actionStr.StartsWith("EndTurn")) {
			shouldImmediatelyEndConv = true;
		}
		else if (actionStr.StartsWith("NewScene")) {
			shouldImmediatelyEndConv = true;
		}
		else if (actionStr.StartsWith("NextScene")) {
			shouldImmediatelyEndConv = true;
		}
		else if (actionStr.Contains("Run")) {
			if (actionBridge.checkScriptsForEndConvImmediately(actionStr)) {
				shouldImmediatelyEndConv = true;
			}
		}

		return shouldImmediatelyEndConv;
	}


	//this is from the BattleManager as part of its external-triggered executions
	public void endTriggeredMovement()
	{
		Logger.Log("running endTriggeredMovement() in DialogueMenuScript");
		movementTriggered = false;

		// Redraws the branch that waited on movement, unless the conversation ended in the
		// meantime. showMenus is not called here.
		if (endConvTriggered == false) {
			updateMenu();
		}
	}





	public bool isAcceptingInputs()
	{
		return acceptingInputs;
	}

	public void clickedMenu() {
		Logger.Log("running clickedMenu() in DialogueMenuScript; currBranch = " + currBranch);

		if (acceptingInputs == true)
		{
			if (currDialogue != null && currDialogue.dialogue != null)
			{
				if (currDialogue.dialogue.branches != null)
				{
					// A click during the text animation only completes the text. The next click
					// acts on the replies.
					if (currLength < text.text.Length) {
						finishedAnimatingText();
					}
					else if (currDialogue.dialogue.branches[currBranch].replies.Count < 2) {	//only one branch? if there isn't an input field, click this option directly
						if (currDialogue.dialogue.branches[currBranch].showInputField == false) {
							Logger.Log(">> effectively clicked the one available reply; executing it <<");
							executeReply(0);
						}
						else {
							fadeInReplies();
						}
					}
					else {
						fadeInReplies();
					}
				}
				else {
					Logger.Log("ERROR: currDialogue.dialogue.branches = null! ignoring click.");
				}
			}
		}
		else {
			Logger.Log("oh, but wait: acceptingInputs = " + acceptingInputs + "! ignoring click.");
		}
	}

	private void hideReplies()
	{
		//hide all the replies and put them in their place
		for (int i = 0; i < replyButtonScripts.Count; i++)
		{
			replyButtonScripts[i].hide();
		}
	}

	private void fadeInReplies()
	{
		if (fadedReplies == false)
		{
			//if the dialogue has replies, show them
			if (currDialogue.dialogue != null && (currDialogue.dialogue.branches[currBranch].replies.Count > 1 || currDialogue.dialogue.branches[currBranch].showInputField == true))
			{
				//for all reply buttons on the current reply page, show them fading in
				for (int i = 0; i < replyButtonScripts.Count; i++)
				{
					if (i < currDialogue.dialogue.branches[currBranch].replies.Count) {
						replyButtonScripts[i].fadeIn();
					}
				}

				clearTalkingSymbols();		//clears the talking symbol image for all portraits
			}

			fadedReplies = true;
		}
	}

	public void clickedReply(int replyNum) {
		if (acceptingInputs == true)
		{
			ActionRunner.resetExecutionTimer();

			if (currLength < text.text.Length) {
				finishedAnimatingText();
			}
			else
			{
				// When an input field is shown, an empty entry plays an error sound and nothing
				// runs.
				if (currDialogue.dialogue.branches[currBranch].showInputField == true && inputField.text == "")
				{
					playSound("menuError");
				}
				else
				{
					// Only replies with text are written to the dialogue log.
					if (replyButtonScripts[replyNum].replyString != "") {
						Util.addToDialogueLog(replyButtonScripts[replyNum].replyString);
					}

					executeReply(replyNum);
					playSound("menuClick");
				}
			}
		}
	}

	//executes a reply's code, using replyNum as its array index
	public void executeReply(int replyNum)
	{

		//if there's an active input field, it updates the _INPUT string var in ActionRunner, and clears the inputfield
		if (currDialogue.dialogue.branches[currBranch].showInputField == true)
		{
			// _INPUT is set before the reply's action runs, so branches and scripts it starts can
			// read the typed text.
			ActionRunner.updateStringValue("_INPUT", inputField.text);
			inputField.text = "";
		}


		DialogueReplyScript clickedReply = replyButtonScripts[replyNum];
		// clickParam is overwritten with its processed text, so placeholders are resolved on the
		// button itself.
		clickedReply.clickParam = Util.processText(clickedReply.clickParam, currDialogue, currDialogue.dialogue.branches[currBranch].speakerIsSecondaryChar, loadedCharacters);

		Logger.Log("   running executeReply() for replyNum " + replyNum + " w/ reply action " + clickedReply.whenClicked);

		if (clickedReply.whenClicked == "NextBranch") {
			newBranch(currBranch+1, true);
		}
		else if (clickedReply.whenClicked == "NewBranch")
		{
			int goToBranchNum = 0;

			// A missing or non-numeric parameter sends the conversation to branch 0.
			if (!int.TryParse(clickedReply.clickParam, out goToBranchNum))
			{
				Logger.Log("     uh oh; reply lacks a valid branch number parameter! going to branch 0 by default...");
			}
			newBranch(goToBranchNum, true);
		}
		else if (clickedReply.whenClicked == "EndConv") {
			endConv();
		}
		else if (clickedReply.whenClicked == "LoadConv")
		{
			// Parameter format: conversation ID, then an optional scene and an optional character
			// map, separated by commas.
			List<string> splitParams = Util.splitString(clickedReply.clickParam, ',');
			string loadConvScene = "";
			string loadConvCharMap = "";

			if (splitParams.Count > 1) {
				loadConvScene = splitParams[1];
			}
			if (splitParams.Count > 2) {
				loadConvCharMap = splitParams[2];
			}

			actionBridge.loadConv(splitParams[0], loadConvScene, loadConvCharMap);
		}
		else if (clickedReply.whenClicked == "NamedBranch") {
			newBranch(currDialogue.dialogue.getBranchByName(clickedReply.clickParam), true);
		}
		else if (clickedReply.whenClicked == "LastBranch")
		{
			int jumpStepsBack = 1;
			int parsedIntValue = 0;
			// Steps back the given number of branches, or 1 when the parameter is not a number.
			if (Int32.TryParse(clickedReply.clickParam, out parsedIntValue)) {
				jumpStepsBack = parsedIntValue;
			}
			stepBackInBranchHistory(jumpStepsBack);
		}
		else if (clickedReply.whenClicked == "LastLastBranch") {
			stepBackInBranchHistory(2);
		}
		else if (clickedReply.whenClicked == "LastLastLastBranch") {
			stepBackInBranchHistory(3);
		}
		else if (clickedReply.whenClicked == "NextScene") {
			endConv();		//end the dialogue first to remove a bunch of stuff that would otherwise destroy with controller keyword objects
			actionBridge.nextScene();
		}
		else if (clickedReply.whenClicked == "NewScene")
		{
			if (clickedReply.clickParam != null)
			{
				hideMenus();
				clearPortraits();
				
				actionBridge.newScene(clickedReply.clickParam);		//clickParam is the name of the scene we're switching to
			}
			else
			{
				Logger.Log("no new scene specified for reply type " + clickedReply.whenClicked + "!");
				endConv();
			}
		}
		else if (clickedReply.whenClicked == "Run")
		{
			//a param could just be a string of single or multiple scripts to run, separated by '|'
			//or, it could have a param indicator (say, for example, "$_CALL_NUM" followed by its value)
			//this little piece of work just separates the params from the scripts

			List<string> splitRunParams = Util.splitString(clickedReply.clickParam, ',');		//split by comma one last time
			// Parameter format: script names joined by '|', then optionally a variable name and
			// its value, such as "ScriptA|ScriptB,$_CALL_NUM,2".
			List<string> scriptNames = Util.splitString(splitRunParams[0], '|');

			// The variable is set before the scripts run, so they can read it.
			if (splitRunParams.Count > 2) {		//if the params string has more than 2 elements, the 2nd and 3rd are a local var param and its value
				ActionRunner.setParameter(splitRunParams[1], splitRunParams[2], currDialogue);
			}

			actionBridge.runScripts(scriptNames, currDialogue);
		}
		else if (clickedReply.whenClicked == "EndBattle" || clickedReply.whenClicked == "WinBattle")	//battle specific action
		{
			actionBridge.forceVictory(true);
		}
		else if (clickedReply.whenClicked == "LoseBattle")	//battle specific action
		{
			actionBridge.forceVictory(false);
		}
		else {
			Logger.Log("reply type '" + clickedReply.whenClicked + "' is not a valid reply type!");
		}
	}


	public void newBranch(int branchNum, bool allowSameBranch = false)
	{
		// allowSameBranch lets replies re-enter the current branch. forceNextBranch and stepping
		// back refuse to.
		if (branchNum != currBranch || allowSameBranch == true)
		{
			currBranch = branchNum;
			// A branch number past the end of the list ends the conversation.
			if (currDialogue != null && currDialogue.dialogue != null && currBranch < currDialogue.dialogue.branches.Count)
			{
				Logger.Log("`~^~;  running newBranch in DialogueMenuScript; new branch is " + branchNum);

				// Only branches that are actually entered are added to the history that
				// stepBackInBranchHistory reads.
				branchHistory.Add(branchNum);
				ActionRunner.clearAllPauses();

				initiatedBabbleThisBranch = false;

				speakerText.text = Util.processText(currDialogue.dialogue.branches[currBranch].speakerName, currDialogue, currDialogue.dialogue.branches[currBranch].speakerIsSecondaryChar, loadedCharacters);
				// The babbler is cleared only when the processed speaker name differs from the
				// last one.
				if (speakerText.text != lastSpeaker) {
					actionBridge.clearBabbler();
				}

				if (movingPortraits == true)
				{
					// Queued portrait moves are snapped to their targets before the new branch's
					// actions queue their own.
					forceMovePortraitsCompletion();
				}

				newBackgroundName = "";

				bool endConvImmediatelyFound = executeActions();
				if (endConvImmediatelyFound == false && movementTriggered == false) {
					updateMenu();
				}
				else {
					Logger.Log("   deferring updateMenu(); movementTriggered = " + movementTriggered + ", endConvImmediatelyFound = " + endConvImmediatelyFound);
				}
			}
			else {
				endConv();
			}
		}
		else
		{
			Logger.Log("ERROR: tried to go to branch " + branchNum + ", but it's already the current branch!");
		}
	}

	//call the next branch; useful for JumpNode cache actions
	public void forceNextBranch()
	{
		newBranch(currBranch+1, false);
	}




	public void stepBackInBranchHistory(int numOfSteps) {
		if (numOfSteps < branchHistory.Count) {
			// With history [0,3,5,7] and 1 step, index 2 gives branch 5. [5,7] is removed, leaving
			// [0,3], and newBranch appends 5 again.
			int lastBranchIndex = (branchHistory.Count-1)-numOfSteps;
			int newBranchNum = branchHistory[lastBranchIndex];

			branchHistory.RemoveRange(lastBranchIndex, numOfSteps + 1);
			newBranch(newBranchNum, false);
		}
		else {
			// Stepping back as far as the history length or further goes to branch 0 and leaves
			// the history as just {0}.
			newBranch(0, false);		//if we're trying to step back further than we have branch history, just go to the first branch
			branchHistory = new List<int>() {0};		//and also reset the branch history since at this point
		}
	}



	private IEnumerator autoCloseAfterDelay(float secondsToWait)
	{
		yield return new WaitForSeconds(secondsToWait);

		// Does nothing if the conversation already ended some other way during the wait.
		if (endConvTriggered == false) {
			endConv();
		}
	}


	public void endConv()
	{
		Logger.Log("running endConv() in DialogueMenuScript");

		// clearConv runs before the bridge hears of the end, so the menu and portraits are already
		// gone by then.
		clearConv();
		actionBridge.endConv();

		actionBridge.resetTimeOutTimer();	//we just ended a conversation, so time-out timer resets

		if (autoCloseRoutine != null) {
			StopCoroutine(autoCloseRoutine);
			autoCloseRoutine = null;
		}
	}
	//separated from endConv to accomodate conversation jumping
	public void clearConv()
	{
		Logger.Log("running clearConv() in DialogueMenuScript");

		startAnimatingText = false;
		cancelWaitToAllowAnim();

		// Set before the portraits and menus are cleared, so deferred updates and pending
		// auto-closes see that the conversation is over.
		endConvTriggered = true;
		clearPortraits();
		hideMenus();

		// currDialogue is replaced with an empty DialogueInfo rather than null.
		currDialogue = new DialogueInfo();

		Util.clearDialogueLog();


		//stop babbling!
		ActionRunner.dialogueAnimComplete();	//^_o (or at least, it changes the _ANIM_COMPLETE global variable to true, which changes the UnitScript's BABBLING function from 0 to 4)
		stopBabble();
	}




	public void hidePortraits()
	{
		for (int i = 0; i < portraits.Count; i++)
		{
			portraits[i].getObject().SetActive(false);
		}
	}
	public void showPortraits()
	{
		for (int i = 0; i < portraits.Count; i++)
		{
			portraits[i].getObject().SetActive(true);
		}
	}

	public List<PortraitScript> getPortraits()
	{
		return portraits;
	}

	public void addPortrait(PortraitValues portraitValues, string facialExpression, string referenceName, string facing, string color, int destinationPegX, int destinationPegY)
	{
		//set the reference name as the portrait name if the full name is empty or null
		if (portraitValues.pName == null) {
			portraitValues.pName = referenceName;
		}
		else if (portraitValues.pName == "") {
			portraitValues.pName = referenceName;
		}

		Logger.Log("running addPortrait() in DialogueMenuScript; referenceName = " + referenceName + "; facing = " + facing + "; portraitValues.pName = " + portraitValues.pName + "; portraitValues.isUniquePortrait = " + portraitValues.isUniquePortrait);

		GameObject newPortraitObject = GameObject.Instantiate(portraitTemplate);
		PortraitScript portraitScript = newPortraitObject.GetComponent<PortraitScript>();

		portraitScript.newPortrait(portraitValues, facialExpression, color, referenceName);
		newPortraitObject.SetActive(true);

		float moveHeightDist = 0;
		float moveHorizDist = 0;
		//left facing portrait default
		if (facing == "right")
		{
			moveHorizDist = -215;
			portraitScript.flipPortrait(true);
		}
		else {
			moveHorizDist = (Mathf.RoundToInt(movePegLength * 20)) - 215;
		}

		//set destination height and width at what the function is called (or just keep default)
		if (destinationPegX != -999) {
			moveHorizDist = (destinationPegX * movePegLength) - 210;		//add 5 more for left facing characters
			if (facing == "right") {
				moveHorizDist -= 5;
			}
		}
		if (destinationPegY != -999) {
			// Each y peg is 25 units down; peg 2 gives -50.
			moveHeightDist = (destinationPegY * -25);
		}


		// worldPositionStays is false, so the template keeps its local layout under the holder
		// before anchoredPosition is set.
		newPortraitObject.transform.SetParent(portraitsHolder.transform, false);
		newPortraitObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveHorizDist, moveHeightDist);

		portraitScript.playAppearAnim();

		// Portraits are matched by pName in list order, so with duplicate names the earlier one
		// wins.
		portraits.Add(portraitScript);
	}
	public PortraitScript getPortrait(string portraitName)
	{
		PortraitScript script = null;

		for (int i = 0; i < portraits.Count; i++)
		{
			Logger.Log("   checking for " + portraitName + " in DialogueMenuScript; portrait " + i + " is " + portraits[i].pName);

			if (portraits[i].pName == portraitName)
			{
				script = portraits[i];
				break;
			}
		}

		return script;
	}
	public RectTransform getPortraitTransform(string portraitName)
	{
		RectTransform returnTransform = null;

		for (int i = 0; i < portraits.Count; i++)
		{
			Logger.Log("   checking for " + portraitName + " in DialogueMenuScript; portrait " + i + " is " + portraits[i].pName);

			if (portraits[i].pName == portraitName)
			{
				Logger.Log("   MATCH FOUND!");
				returnTransform = portraits[i].getRectTransform();
				break;
			}
		}

		return returnTransform;
	}
	public void flipPortrait(string portraitName)
	{
		PortraitScript pScript = getPortrait(portraitName);

		if (pScript != null) {
			pScript.togglePortraitFacing();
		}
	}
	public void movePortrait(string portraitName, int destinationPegX, int destinationPegY, float moveSpeed, bool glide)
	{
		RectTransform pTransform = getPortraitTransform(portraitName);

		if (pTransform != null) 
		{
			// The same peg-to-position formula as addPortrait, without its 5-unit shift for
			// right-facing portraits.
			float destX = (destinationPegX * movePegLength) - 210;
			float destY = (destinationPegY * -25);

			Vector2 destVector = new Vector2(destX, destY);
			// Several moves can be queued for the same portrait; Update runs all of them every
			// frame.
			PortraitMoveDirections pDirections = new PortraitMoveDirections(portraitName, pTransform, destVector, moveSpeed);
			portraitMoves.Add(pDirections);



			Logger.Log("  glide = " + glide);

			//if we're not gliding, trigger the portrait's walking animation
			if (glide == false) {
				// The walking animation plays only when the move is longer than one peg (31.5
				// units); shorter moves slide.
				float moveHorizDist = Mathf.Abs(destVector.x - pTransform.anchoredPosition.x);

				Logger.Log("  portraitTransform.anchoredPosition.x = " + pTransform.anchoredPosition.x + "; portraitDest.x = " + destVector.x + "; moveHorizDist = " + moveHorizDist);

				if (moveHorizDist > movePegLength) {
					Logger.Log("    distance exceeds movePegLength " + movePegLength + "! triggering walk animation.");
					getPortrait(portraitName).walking(true, moveSpeed);
				}
			}

			movingPortraits = true;
		}
	}
	public void changePortraitExpression(string referenceName, string facialExpression)
	{
		Logger.Log(" looking to change portrait " + referenceName + " expression to " + facialExpression);

		PortraitScript pScirpt = getPortrait(referenceName);
		if (pScirpt != null)
		{
			Logger.Log("   MATCH FOUND! rebuilding with facialExpression " + facialExpression);
			pScirpt.rebuildPortrait(facialExpression);
		}
	}
	public void removePortrait(string portraitName)
	{
		int matchIndex = -1;

		// Searches from the end of the list, but by pName; the log line prints the object name
		// instead.
		for (int i = portraits.Count - 1; i >= 0; i--)
		{

			Logger.Log("   checking for " + portraitName + " in DialogueMenuScript; portrait " + i + " is " + portraits[i].name);

			if (portraits[i].pName == portraitName)
			{
				Logger.Log("   MATCH FOUND! removing.");
				matchIndex = i;

				//remove the associated last speaker if it's this removed portrait
				if (portraitName == lastSpeaker) {
					lastSpeaker = "";
				}
				break;
			}

		}

		if (matchIndex > -1)
		{
			Destroy(portraits[matchIndex].getObject());
			portraits.RemoveAt(matchIndex);
		}


		//remove every queued movement with this portrait's name
		for (int i = portraitMoves.Count - 1; i >= 0; i--)
		{
			if (portraitMoves[i].portraitName == portraitName) {
				portraitMoves.RemoveAt(i);
			}
		}
	}

	public void clearPortraits()
	{
		// Destroying from a copy keeps the enumeration off a list that is then replaced.
		List<PortraitScript> duplicateList = new List<PortraitScript>(portraits);
		foreach (PortraitScript portraitScript in duplicateList) {
			Destroy(portraitScript.getObject());
		}
		portraits = new List<PortraitScript>();

		movingPortraits = false;
		portraitMoves = new List<PortraitMoveDirections>();

		lastSpeaker = "";
	}
	public void clearTalkingSymbols()
	{
		// Blanking lastSpeaker makes the next line's speaker count as different, so its talking
		// symbol is shown again.
		lastSpeaker = "";

		for (int i = 0; i < portraits.Count; i++)
		{
			portraits[i].talking(false);
		}
	}
	public void showTalkingSymbol(string charName)
	{
		Logger.Log("   running showTalkingSymbol() for " + charName + " in DialogueMenuScript");
		PortraitScript pScript = getPortrait(charName);

		if (pScript != null)
		{
			pScript.talking(true);
		}
		else {
			Logger.Log("   ...but alas; could not find portrait with name " + charName);
		}
	}
	public void spawnParticles(string charName, string presetName, int spawnDelay)
	{
		Logger.Log("   running spawnParticles() for " + charName + " in DialogueMenuScript");
		PortraitScript pScript = getPortrait(charName);

		if (pScript != null)
		{
			pScript.spawnParticles(presetName, spawnDelay);
		}
		else {
			Logger.Log("   ...but alas; could not find portrait with name " + charName);
		}
	}
	public void spawnPopUp(string charName, string msg, string color)
	{
		Logger.Log("running spawnPopUp() for " + charName + " in DialogueMenuScript; msg = " + msg + ", color = " + color);
		PortraitScript pScript = getPortrait(charName);

		if (pScript != null)
		{
			pScript.spawnPopUp(msg, color);
		}
		else {
			Logger.Log("   ...but alas; could not find portrait with name " + charName);
		}
	}



	public void playSound(string soundName)
	{
		if (SoundManager.player != null) {
			SoundManager.player.playSound(soundName);
		}
	}



	//text animation functions from the old DialogueBoxScript
	//adjusted to work as is, here, with the unit starting to babble mid-text
	private int lookAheadInText()
	{
		int lookAheadAmount = 1;		//assume that we're only counting 1 character at a time

		bool inStyleTags = false;		//assume we're not looking at styling tags

		//we need at least 5 characters after the current marker for it to be significant; ex. suppose oldText is "Do attack</b>" and newText is "Do a attack</b>"
		//it will pick up on the bolding and display it mid-word
		if (fullText.Length - currLength > 4) {
			string lookAheadStr = fullText.Substring(currLength, 4);

			//check if the string coming up is a styling tag
			if (lookAheadStr.Contains("<") && lookAheadStr.Contains("b>")) {
				inStyleTags = true;
			}
			else if (lookAheadStr.Contains("<") && lookAheadStr.Contains("i>")) {
				inStyleTags = true;
			}
			else if (lookAheadStr.Contains("<") && lookAheadStr.Contains("u>")) {
				inStyleTags = true;
			}
			else if (lookAheadStr.Contains("<") && lookAheadStr.Contains("s>")) {
				inStyleTags = true;
			}

			//if it is a styling tag, we want to find the closing bracket
			if (inStyleTags == true) {
				for (int i = 3; i < fullText.Length - currLength; i++)
				{
					lookAheadStr = fullText.Substring(currLength, i);

					if (lookAheadStr.Contains(">")) {

						lookAheadAmount = i;

						break;
					}
				}
			}
            
		}
        
        //some dialogue lines use pre-inserted graphics - need to apply the same type of tag exception

		//we need at least 14 characters after the current marker for it to be significant; one graphic requies 13 characters
		if (inStyleTags == false && fullText.Length - currLength > 14) {
            
            // "<sprite name=" is 13 characters; when one starts here, the step is widened to its
            // closing ">".
            if (fullText.Substring(currLength, 13).Contains("<sprite name=")) {

                //if it is an inserted graphic, we want to find the closing bracket
                for (int i = 13; i < fullText.Length - currLength; i++)
                {
                    if (fullText.Substring(currLength, i).Contains(">")) {

                        lookAheadAmount = i;

                        break;
                    }
                }
                
            }
            
		}
        

		return lookAheadAmount;
	}

	public void toggleTextAnimation(bool shouldBeAnimating)
	{
		startAnimatingText = shouldBeAnimating;
	}

	/// <summary>
	/// Counts as done when no animation is running or every character is already visible.
	/// </summary>
	public bool isDoneAnimating()
	{
		bool doneAnimating = false;

		if (startAnimatingText == false) {
			doneAnimating = true;
		}
		else if (currLength >= text.text.Length)
		{
			doneAnimating = true;
		}

		return doneAnimating;
	}

	private void beginAnimatingText()
	{
		Logger.Log("running beginAnimatingText() in DialogueMenuScript; waitingToBabble = " + waitingToBabble);
		
		waitingToAnimateText = false;
		// Clearing the wait flag here lets later updateMenu calls start the animation right away.
		startAnimatingText = true;

		if (waitingToBabble == true) {
			resumeBabble();
			waitingToBabble = false;
		}

		cancelWaitToAllowAnim();
	}

	public void resumeBabble()
	{
		if (actionBridge != null) {

			//attempt to return to the original character sound if there is one
			if (actionBridge.startBabbleForChar(speakerText.text) == false)
			{
				//if that fails, start babbling as some sort of generic character, but only if this is the first time this dialogue branch babbles
				if (initiatedBabbleThisBranch == true) {
					actionBridge.startBabble("", -1);
				}
			}
		}
	}


	private void stopBabble()
	{
		if (actionBridge != null) {
			actionBridge.stopBabble();
		}
	}


	private void finishedAnimatingText()
	{
		//animation has been forced 
		if (stoppedAnimatingSpeechText == false) {
			// Runs once per line because of stoppedAnimatingSpeechText. It shows all characters
			// and flags the animation as complete to ActionRunner.
			if (text.maxVisibleCharacters < text.text.Length) {
				currLength = text.text.Length;
				text.maxVisibleCharacters = currLength;
			}

			ActionRunner.dialogueAnimComplete();
			stopBabble();		//stop babbling just in case
			
			stoppedAnimatingSpeechText = true;
		}
		

		cancelWaitToAllowAnim();
	}
	
	
	//portraits moving are only supposed to move as far a distance as movePegLength, so this shouldn't be that weird
	public void forceMovePortraitsCompletion() {
		// Snaps every queued move to its target and stops any walking, then empties the queue.
		for (int i = portraitMoves.Count - 1; i >= 0; i--)
		{
			portraitMoves[i].portraitRectTransform.anchoredPosition = portraitMoves[i].destVector;
			getPortrait(portraitMoves[i].portraitName).walking(false, 0);
		}
		portraitMoves = new List<PortraitMoveDirections>();
		movingPortraits = false;
	}
}
