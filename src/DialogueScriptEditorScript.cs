/*
 * Runs the editor screen where a scene's dialogue trees and scripts are shown as a pannable,
 * zoomable field of boxes, one box per dialogue or script, each listing its branches or actions.
 * passData hands in the lists. From then on every window (new or edit dialogue, new or edit
 * script, edit branch, edit action, edit reply, delete) reads and writes those lists directly,
 * steered by shared editing* indices that a show method sets and the matching validate or confirm
 * method reads. After a change the boxes are either patched in place through
 * DialogueEditorBoxScript or rebuilt from scratch by refreshBoxes, which also applies the search
 * filter and the display checkboxes. Update handles zoom, drag and keyboard panning and a
 * snap-back animation while no typing window is open, and Tab cycling between fields while one is.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections.Generic;
using System.Linq;

public class DialogueScriptEditorScript : MonoBehaviour
{
    /// <summary>
    /// Used only in buildActionReplyGuides to parse the XML/ActionsReplies resource; its
    /// parsedDataDictionary entries supply the trigger, action and reply guides.
    /// </summary>
    public LoadXML loadXML;
    /// <summary>
    /// Set true by passData; this class never reads it or sets it back to false.
    /// </summary>
    public bool hasTransferredDialogueAndScripts = false;
    /// <summary>
    /// Gates all per-frame input in Update and makes isAnInputFieldFocused return false when off;
    /// this class reads it but never assigns it.
    /// </summary>
    public bool isActive = false;
    /// <summary>
    /// Raised after edits and box builds; this class only ever sets it to true.
    /// </summary>
    public bool unsavedChanges = false;
    /// <summary>
    /// Press flags for the + and - buttons: a zoom step fires on release only if the press was seen
    /// first, so holding a key gives one step rather than one per frame.
    /// </summary>
    private bool plusButtonPressed = false;
    private bool minusButtonPressed = false;

    public TMP_InputField searchField;
    /// <summary>
    /// Length of the search text at the previous updateSearch call, used to tell whether the query
    /// grew (narrow further) or shrank (start over).
    /// </summary>
    private int lastSearchLength = 0;
    public CheckBoxScript checkBoxDisplayDialogue;
    public CheckBoxScript checkBoxDisplayScripts;
    public Image boxField;
    /// <summary>
    /// Set by search and checkbox changes; while true, Update eases the box field toward
    /// boxFieldSnapPos each frame and clears the flag once it is within 1 unit.
    /// </summary>
    private bool snapToDefaultPos = false;

    public TextMeshProUGUI mainText;
    public TextMeshProUGUI campaignText;

    public CanvasGroup exitErrorWindowCG;
    public TextMeshProUGUI errorTitleText;
    public TextMeshProUGUI errorInfoText;

    public CanvasGroup deleteWindowCG;
    public TextMeshProUGUI deleteText;

    public CanvasGroup newDialogueWindowCG;
    public TextMeshProUGUI newDialogueTitleText;
    public TMP_InputField newDialogueConvIDField;
    public TMP_InputField newDialogueTriggerField;
    public TMP_InputField newDialogueParamsField;
    public CheckBoxScript newDialogueRepeatableCheckBox;
    public TextMeshProUGUI newDialogueTriggerDescText;
    public PredictiveTextResultsScript predictedTriggers;

    public CanvasGroup newScriptWindowCG;
    public TMP_InputField newScriptNameField;
    public CanvasGroup editScriptWindowCG;
    public TMP_InputField editScriptNameField;

    public CanvasGroup editBranchWindowCG;
    public TextMeshProUGUI editBranchText;
    public TMP_InputField editBranchNameField;
    public TMP_InputField editBranchSpeakerField;
    public TMP_InputField editBranchTextField;
    public CheckBoxScript editBranchInputTextCheckBox;
    public NumberPickerScript editBranchActionsPicker;
    /// <summary>
    /// Paging for the branch being edited: totalActions and totalPages are recomputed by
    /// updateEditBranchActionsPicker, and currActionsPage selects which six actions the six action
    /// slots show.
    /// </summary>
    private int totalActions = 0;
    private int totalPages = 0;
    private int currActionsPage = 0;
    /// <summary>
    /// Twelve slot objects set in the inspector; addActionReplySlots puts slot0 to slot5 into
    /// actionSlots and slot6 to slot11 into replySlots.
    /// </summary>
    public ActionReplySlotScript slot0;
    public ActionReplySlotScript slot1;
    public ActionReplySlotScript slot2;
    public ActionReplySlotScript slot3;
    public ActionReplySlotScript slot4;
    public ActionReplySlotScript slot5;
    public ActionReplySlotScript slot6;
    public ActionReplySlotScript slot7;
    public ActionReplySlotScript slot8;
    public ActionReplySlotScript slot9;
    public ActionReplySlotScript slot10;
    public ActionReplySlotScript slot11;
    /// <summary>
    /// Must match the number of action slots; every index into a branch's actions list from a slot
    /// is page * actionsPerPage + slot number.
    /// </summary>
    private int actionsPerPage = 6;
    private List<ActionReplySlotScript> actionSlots = new List<ActionReplySlotScript>();
    private List<ActionReplySlotScript> replySlots = new List<ActionReplySlotScript>();

    public CanvasGroup editActionWindowCG;
    public TMP_InputField editActionTypeField;
    public TMP_InputField editActionParamsField;
    public PredictiveTextResultsScript predictedActions;
    public AudioBrowserScript audioBrowserScript;

    public CanvasGroup editActionDescriberCG;
    public TextMeshProUGUI editActionDescText;

    public CanvasGroup editReplyWindowCG;
    public TMP_InputField editReplyTextField;
    public TMP_InputField editReplyTypeField;
    public TMP_InputField editReplyParamsField;
    public PredictiveTextResultsScript predictedReplies;

    public CanvasGroup editReplyDescriberCG;
    public TextMeshProUGUI editReplyDescText;

    /// <summary>
    /// Name lists handed to the predictive text widgets; each is filled in step with its guide
    /// list, so triggerTypes[i] is the name read from triggerGuides[i].
    /// </summary>
    List<string> triggerTypes = new List<string>();
    List<string> actionTypes = new List<string>();
    List<string> replyTypes = new List<string>();
    /// <summary>
    /// Each guide is one parsed XML entry as key/value pairs; the click*Prediction methods read its
    /// name, innerText (default parameters) and desc (help text) keys.
    /// </summary>
    List<Dictionary<string, string>> actionGuides = new List<Dictionary<string, string>>();
    List<Dictionary<string, string>> replyGuides = new List<Dictionary<string, string>>();
    List<Dictionary<string, string>> triggerGuides = new List<Dictionary<string, string>>();

    /// <summary>
    /// Names that survive the current search filter; configureBoxes shows a dialogue or script only
    /// if its name is in here, apart from dialogue with an empty conv ID.
    /// </summary>
    List<string> currentConvIDList = new List<string>();
    List<string> currentScriptNameList = new List<string>();

    /// <summary>
    /// Layout of the box field: the first box sits at (500, -500) inside boxField and each later
    /// one boxWidth further right; boxFieldSnapPos is where snap-back aims and the zoom buttons
    /// rescale it from the default.
    /// </summary>
    private int boxFieldAnchorX = 500;
    private int boxFieldAnchorY = -500;
    private Vector2 boxFieldDefaultPos = new Vector2(-915.0f, 630.0f);
    private Vector2 boxFieldSnapPos = new Vector2(-915.0f, 630.0f);

    private float boxWidth = 305.0f;
    /// <summary>
    /// Box GameObjects in display order; a box's index here is its boxNum, which differs from its
    /// index in loadedDialogue or loadedScripts while a search filter hides entries.
    /// </summary>
    List<GameObject> scriptBoxes = new List<GameObject>();
    List<GameObject> dialogueBoxes = new List<GameObject>();

    /// <summary>
    /// Editing state shared between a window's show method and its validate or confirm method; -1
    /// means none. The *Box fields index dialogueBoxes or scriptBoxes, the others index the loaded
    /// lists, and editingAction already includes the page offset.
    /// </summary>
    private int editingDialogue = -1;
    private int editingDialogueBox = -1;
    private int editingBranch = -1;
    private int editingReply = -1;

    private int editingScript = -1;
    private int editingScriptBox = -1;
    private int editingAction = -1;

    /// <summary>
    /// zoomSpeed scales each zoom step (0.2 * 0.5 = 0.1 per +/- press). cameraPanSpeed is negative,
    /// so a positive axis or drag value moves the field the other way, e.g. Horizontal = 1 shifts
    /// it 10 units left per frame.
    /// </summary>
    private float zoomSpeed = 0.5f;
    private float cameraPanSpeed = -10.0f;

    /// <summary>
    /// Tab order within each typing window: fieldSets holds one list per window and
    /// focusOnNextInputField cycles only inside the list that contains the focused field.
    /// </summary>
    private List<TMP_InputField> newDialogueFields = new List<TMP_InputField>();
    private List<TMP_InputField> editBranchFields = new List<TMP_InputField>();
    private List<TMP_InputField> editActionFields = new List<TMP_InputField>();
    private List<TMP_InputField> editReplyFields = new List<TMP_InputField>();
    private bool tabPressed = false;
    List<List<TMP_InputField>> fieldSets = new List<List<TMP_InputField>>();

    /// <summary>
    /// The edited data, the same list objects passData received; every edit in this class writes
    /// straight into them.
    /// </summary>
    List<Dialogue> loadedDialogue = new List<Dialogue>();
    List<Script> loadedScripts = new List<Script>();

    /// <summary>
    /// Pan velocity, set by dragPan or the keyboard axes and pulled toward zero by 0.2 per frame in
    /// Update, so a drag flick keeps gliding briefly after the mouse stops.
    /// </summary>
    private float horizCameraInput = 0.0f;
    private float vertCameraInput = 0.0f;
    private bool dragPanning = false;
    private Vector2 startPanPoint;
    /// <summary>
    /// True while a typing window is open; it turns off zoom, panning and drag-start and turns on
    /// Tab handling in Update.
    /// </summary>
    private bool typingWindowOpen = false;
    private bool cancelButtonPressed = false;

    // Start is called before the first frame update
    void Start()
    {
        campaignText.text = Util.currCampaign;
        // hideWindows runs first so every canvas group starts hidden and no editing index is left
        // set; the guides must load before the predictors receive their name lists.
        hideWindows();
        buildActionReplyGuides();
        populateInputFieldLists();
    }

    /// <summary>
    /// Rebuilds all four field lists from scratch, so calling it again replaces rather than
    /// appends; the order inside each list is the Tab order, e.g. conv ID, then trigger, then
    /// params.
    /// </summary>
    private void populateInputFieldLists()
    {
        fieldSets = new List<List<TMP_InputField>>();

        newDialogueFields = new List<TMP_InputField>();
        newDialogueFields.Add(newDialogueConvIDField);
        newDialogueFields.Add(newDialogueTriggerField);
        newDialogueFields.Add(newDialogueParamsField);

        editBranchFields = new List<TMP_InputField>();
        editBranchFields.Add(editBranchNameField);
        editBranchFields.Add(editBranchSpeakerField);
        editBranchFields.Add(editBranchTextField);

        editActionFields = new List<TMP_InputField>();
        editActionFields.Add(editActionTypeField);
        editActionFields.Add(editActionParamsField);

        editReplyFields = new List<TMP_InputField>();
        editReplyFields.Add(editReplyTextField);
        editReplyFields.Add(editReplyTypeField);
        editReplyFields.Add(editReplyParamsField);

        fieldSets.Add(newDialogueFields);
        fieldSets.Add(editBranchFields);
        fieldSets.Add(editActionFields);
        fieldSets.Add(editReplyFields);
    }

    /// <summary>
    /// Finds the first focused field across all sets and activates the next one in the same set,
    /// wrapping from last to first; e.g. with the branch text field (index 2) focused, Tab goes to
    /// the name field (index 0). With no field focused nothing happens.
    /// </summary>
    private void focusOnNextInputField()
    {
        Logger.Log("   detected Tab press with dialogue editor active! focusing on next input field...");

        for (int i = 0; i < fieldSets.Count; i++)
        {
            bool stopLooping = false;
            for (int j = 0; j < fieldSets[i].Count; j++)
            {
                Logger.Log("     fieldSets[ " + i + " ][ " + j + " ].isFocused = " + fieldSets[i][j].isFocused);
                if (fieldSets[i][j].isFocused)
                {
                    // move to the next field
                    if (j < fieldSets[i].Count - 1)
                    {
                        fieldSets[i][j + 1].ActivateInputField();
                    }
                    else // if we're at the end, go to the first one
                    {
                        fieldSets[i][0].ActivateInputField();
                    }
                    // stopLooping carries the inner break out to the outer loop, so only one field
                    // is activated per Tab press.
                    stopLooping = true;
                    break;
                }
            }
            if (stopLooping == true)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Lets other components ask whether keystrokes are going into one of the editor's fields; it
    /// returns false while the editor is inactive, even if a field still holds focus.
    /// </summary>
    public bool isAnInputFieldFocused()
    {
        bool match = false;
        if (isActive)
        {
            for (int i = 0; i < fieldSets.Count; i++)
            {
                for (int j = 0; j < fieldSets[i].Count; j++)
                {
                    if (fieldSets[i][j].isFocused)
                    {
                        match = true;
                        break;
                    }
                }
                if (match == true)
                {
                    break;
                }
            }
        }
        return match;
    }

    /// <summary>
    /// Records the mouse position as the drag origin; ignored while a typing window is open, so a
    /// drag inside a window does not pan the field.
    /// </summary>
    public void startDragPanning()
    {
        Logger.Log("running startDragPanning() in DialogueScriptEditorScript; typingWindowOpen = " + typingWindowOpen);
        if (typingWindowOpen == false)
        {
            startPanPoint = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            dragPanning = true;
        }
    }

    /// <summary>
    /// Turns mouse movement since the last frame into pan velocity at 0.2 per pixel, then moves the
    /// origin to the current mouse so each frame measures only its own movement. Example: the mouse
    /// moves 50 px right, horiz = -10, and Update adds -10 * cameraPanSpeed = +100, so the field
    /// follows the mouse.
    /// </summary>
    private void dragPan()
    {
        Vector2 mousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        float horiz = 0.2f * (startPanPoint.x - mousePos.x);
        float vert = 0.2f * (startPanPoint.y - mousePos.y);
        // Movements under 0.01 leave the previous velocity in place, so the decay in Update keeps
        // running instead of being reset to near zero.
        if (Mathf.Abs(horiz) > 0.01f)
        {
            horizCameraInput = horiz;
        }
        if (Mathf.Abs(vert) > 0.01f)
        {
            vertCameraInput = vert;
        }
        startPanPoint = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    /// <summary>
    /// Zeroing both velocities stops any glide at once when the drag ends.
    /// </summary>
    public void stopDragPanning()
    {
        horizCameraInput = 0;
        vertCameraInput = 0;
        dragPanning = false;
    }

    /// <summary>
    /// Sorts each parsed XML entry into the reply, action or trigger guides by its type value and
    /// records its name beside it; entries with no type key or another type are skipped. The load
    /// runs only while one of the three guide lists is empty, but the name lists go to the
    /// predictors on every call.
    /// </summary>
    private void buildActionReplyGuides()
    {
        if (triggerGuides.Count == 0 || actionGuides.Count == 0 || replyGuides.Count == 0)
        {
            // load from xml
            loadXML.loadXMLFrom("XML/ActionsReplies");
            for (int i = 0; i < loadXML.parsedDataDictionary.Count; i++)
            {
                if (loadXML.parsedDataDictionary[i].ContainsKey("type"))
                {
                    string typeName = "";
                    loadXML.parsedDataDictionary[i].TryGetValue("name", out typeName);
                    if (loadXML.parsedDataDictionary[i]["type"] == "Reply")
                    {
                        replyGuides.Add(loadXML.parsedDataDictionary[i]);
                        replyTypes.Add(typeName);
                    }
                    else if (loadXML.parsedDataDictionary[i]["type"] == "Action")
                    {
                        actionGuides.Add(loadXML.parsedDataDictionary[i]);
                        actionTypes.Add(typeName);
                    }
                    else if (loadXML.parsedDataDictionary[i]["type"] == "Trigger")
                    {
                        triggerGuides.Add(loadXML.parsedDataDictionary[i]);
                        triggerTypes.Add(typeName);
                    }
                }
            }
        }
        predictedTriggers.passData(triggerTypes);
        predictedActions.passData(actionTypes);
        predictedReplies.passData(replyTypes);
    }

    /// <summary>
    /// Both getters return the live lists, so callers see every edit made here and their own
    /// changes show up in the editor.
    /// </summary>
    public List<Dialogue> getDialogue()
    {
        return loadedDialogue;
    }

    public List<Script> getScripts()
    {
        return loadedScripts;
    }

    /// <summary>
    /// Replaces the lists with new empty ones instead of clearing them, so lists handed in earlier
    /// through passData keep their contents; the boxes are not rebuilt here.
    /// </summary>
    public void clearDialogueAndScripts()
    {
        loadedDialogue = new List<Dialogue>();
        loadedScripts = new List<Script>();
    }

    /// <summary>
    /// Entry point when the editor opens for a scene: adopts the caller's lists without copying,
    /// rebuilds the boxes through clearSearch and fills the slot lists, which must exist before any
    /// branch window opens because configureActionReplySlots loops over them.
    /// </summary>
    public void passData(string currScene, List<Dialogue> existingDialogue, List<Script> existingScripts)
    {
        Logger.Log("running passData() in DialogueScriptEditorScript");
        loadedDialogue = existingDialogue;
        loadedScripts = existingScripts;
        hasTransferredDialogueAndScripts = true;
        clearSearch();
        addActionReplySlots();
        campaignText.text = Util.currCampaign + ": " + currScene;
        mainText.text = "Press arrow keys/WASD to move, New Dialogue to create new dialogue.";
    }

    /// <summary>
    /// Rebuilds the unfiltered name lists from the loaded data, skipping empty names; dialogue with
    /// an empty conv ID still gets a box through its own case in configureBoxes.
    /// </summary>
    private void resetLists()
    {
        currentConvIDList = new List<string>();
        currentScriptNameList = new List<string>();
        for (int i = 0; i < loadedDialogue.Count; i++)
        {
            if (loadedDialogue[i].convID != "")
            {
                currentConvIDList.Add(loadedDialogue[i].convID);
            }
        }
        for (int i = 0; i < loadedScripts.Count; i++)
        {
            if (loadedScripts[i].scriptName != "")
            {
                currentScriptNameList.Add(loadedScripts[i].scriptName);
            }
        }
    }

    /// <summary>
    /// Filters both name lists with the current search text; with an empty search the lists stay as
    /// resetLists built them.
    /// </summary>
    private void narrowLists()
    {
        if (searchField.text.Length > 0)
        {
            currentConvIDList = Util.searchStringList(currentConvIDList, searchField.text);
            currentScriptNameList = Util.searchStringList(currentScriptNameList, searchField.text);
        }
    }

    /// <summary>
    /// Empties the search box and rebuilds every box from the full lists; lastSearchLength is
    /// zeroed so the next updateSearch measures growth from nothing.
    /// </summary>
    public void clearSearch()
    {
        searchField.text = "";
        refreshBoxes();
        lastSearchLength = 0;
    }

    /// <summary>
    /// Full rebuild: unfiltered names, then the search filter, then destroy and recreate all boxes.
    /// Used after changes that shift loaded indices, because each box stores the index of its
    /// entry.
    /// </summary>
    private void refreshBoxes()
    {
        resetLists();
        narrowLists();
        clearBoxes();
        configureBoxes();
    }

    /// <summary>
    /// Typing more characters only narrows the current lists further, while deleting or clearing
    /// starts over from the full lists. Example: going from "ab" to "abc" filters the "ab" results;
    /// going from "abc" back to "ab" resets and filters again.
    /// </summary>
    public void updateSearch()
    {
        // if the search length is below 1, or the search length got shorter, start over with the list
        if (searchField.text.Length < 1 || searchField.text.Length < lastSearchLength)
        {
            resetLists();
        }
        narrowLists();
        Logger.Log("updating search in DialogueScriptEditorScript; currentConvIDList.Count = " + currentConvIDList.Count + ", currentScriptNameList.Count = " + currentScriptNameList.Count);
        clearBoxes();
        configureBoxes();
        lastSearchLength = searchField.text.Length;
        // The result set can change the box layout, so the field eases back to its home position.
        snapToDefaultPos = true;
    }

    /// <summary>
    /// Rebuilds the boxes from the existing filtered name lists; only the checkbox states change
    /// which groups get boxes.
    /// </summary>
    public void updateFromCheckBox()
    {
        clearBoxes();
        configureBoxes();
        snapToDefaultPos = true;
    }

    /// <summary>
    /// Creates boxes in loaded order, dialogue first and scripts after. Each group keeps its own
    /// currBox counter, so boxNum is the index within dialogueBoxes or scriptBoxes while i goes in
    /// as the loaded index. The match is by name, so every entry sharing a matching name gets a
    /// box.
    /// </summary>
    private void configureBoxes()
    {
        Logger.Log("running configureBoxes() in DialogueScriptEditorScript");
        Logger.Log("   loadedDialogue.Count = " + loadedDialogue.Count);
        Logger.Log("   loadedScripts.Count = " + loadedScripts.Count);

        if (checkBoxDisplayDialogue.isChecked)
        {
            int currBox = 0;
            for (int i = 0; i < loadedDialogue.Count; i++)
            {
                if (Util.isStringInList(currentConvIDList, loadedDialogue[i].convID))
                {
                    addBox("Dialogue", loadedDialogue[i], null, i, currBox);
                    currBox++;
                }
                else if (loadedDialogue[i].convID == "")
                {
                    addBox("Dialogue", loadedDialogue[i], null, i, currBox);
                    currBox++;
                }
            }
        }
        if (checkBoxDisplayScripts.isChecked)
        {
            int currBox = 0;
            for (int i = 0; i < loadedScripts.Count; i++)
            {
                if (Util.isStringInList(currentScriptNameList, loadedScripts[i].scriptName))
                {
                    addBox("Script", null, loadedScripts[i], i, currBox);
                    currBox++;
                }
            }
        }
    }

    /// <summary>
    /// Fills each slot list only while it is empty, so repeated passData calls do not add the same
    /// slots twice.
    /// </summary>
    private void addActionReplySlots()
    {
        if (actionSlots.Count == 0)
        {
            actionSlots.Add(slot0);
            actionSlots.Add(slot1);
            actionSlots.Add(slot2);
            actionSlots.Add(slot3);
            actionSlots.Add(slot4);
            actionSlots.Add(slot5);
        }
        if (replySlots.Count == 0)
        {
            replySlots.Add(slot6);
            replySlots.Add(slot7);
            replySlots.Add(slot8);
            replySlots.Add(slot9);
            replySlots.Add(slot10);
            replySlots.Add(slot11);
        }
    }

    /// <summary>
    /// type picks the target: "Dialogue" or "Script" mean a whole entry at loaded index num;
    /// "SubDialogue" and "SubScript" mean branch or action num of the entry at parentNum, shown in
    /// box boxNum. hideWindows runs first and resets the editing indices to -1, which
    /// confirmDeletion relies on to tell whole deletions from sub deletions.
    /// </summary>
    public void showDeleteWindow(string type, int num, int parentNum, int boxNum)
    {
        Logger.Log("running showDeleteWindow() in DialogueScriptEditorScript; type = " + type + ", num = " + num + ", parentNum = " + parentNum + "; boxNum = " + boxNum);
        hideWindows();
        deleteWindowCG.alpha = 1;
        deleteWindowCG.interactable = true;
        deleteWindowCG.blocksRaycasts = true;
        typingWindowOpen = true;

        if (type == "Dialogue")
        {
            if (loadedDialogue[num].convID != null)
            {
                editingDialogue = num;
                deleteText.text = "Delete dialogue " + loadedDialogue[editingDialogue].convID + " entirely?";
            }
            else
            {
                // With a null conv ID the indices stay -1, so confirming afterwards deletes
                // nothing.
                Logger.Log("ERROR: dialogue tree #" + editingDialogue + " has a null convID");
            }
        }
        else if (type == "Script")
        {
            if (loadedScripts[num].scriptName != null)
            {
                editingScript = num;
                deleteText.text = "Delete script " + loadedScripts[editingScript].scriptName + " entirely?";
            }
            else
            {
                Logger.Log("ERROR: script #" + editingScript + " has a null scriptName");
            }
        }
        else if (type == "SubDialogue")
        {
            editingDialogue = parentNum;
            editingDialogueBox = boxNum;
            editingBranch = num;
            deleteText.text = "Delete " + loadedDialogue[editingDialogue].convID + " branch " + editingBranch;
            if (loadedDialogue[editingDialogue].branches[editingBranch].branchName != null && loadedDialogue[editingDialogue].branches[editingBranch].branchName != "")
            {
                deleteText.text = deleteText.text + ", " + loadedDialogue[editingDialogue].branches[editingBranch].branchName;
            }
            deleteText.text = deleteText.text + "?";
        }
        else if (type == "SubScript")
        {
            editingScript = parentNum;
            editingScriptBox = boxNum;
            editingAction = num;
            deleteText.text = "Delete " + loadedScripts[editingScript].scriptName + " action " + editingAction + ", " + loadedScripts[editingScript].actions[editingAction] + "?";
        }
    }

    /// <summary>
    /// Clears the target indices so a later confirm cannot act on a stale selection; box indices
    /// are left as they are.
    /// </summary>
    public void closeDeleteWindow()
    {
        editingDialogue = -1;
        editingScript = -1;
        editingBranch = -1;
        editingAction = -1;
        hideDeleteWindow();
    }

    public void hideDeleteWindow()
    {
        deleteWindowCG.alpha = 0;
        deleteWindowCG.interactable = false;
        deleteWindowCG.blocksRaycasts = false;
        typingWindowOpen = false;
    }

    /// <summary>
    /// Dialogue is checked before scripts, and a set branch or action index means a sub deletion.
    /// Sub deletions patch the one box and its count label in place; whole deletions rebuild every
    /// box, since removing an entry shifts the loaded index held by each later box.
    /// </summary>
    public void confirmDeletion()
    {
        Logger.Log("running confirmDeletion() in DialogueScriptEditorScript; editingDialogue = " + editingDialogue + ", editingScript = " + editingScript + ", editingBranch = " + editingBranch + ", editingAction = " + editingAction + "; editingScriptBox = " + editingScriptBox);

        if (editingDialogue > -1)
        {
            // deleting a branch
            if (editingBranch > -1)
            {
                loadedDialogue[editingDialogue].branches.RemoveAt(editingBranch);
                // The count label is built after RemoveAt, so it shows the new total.
                dialogueBoxes[editingDialogueBox].GetComponent<DialogueEditorBoxScript>().deleteSubBox(editingBranch, "Branches: " + loadedDialogue[editingDialogue].branches.Count);
            }
            else // deleting the whole dialogue tree
            {
                loadedDialogue.RemoveAt(editingDialogue);
                refreshBoxes();
            }
        }
        else if (editingScript > -1)
        {
            // deleting an action
            if (editingAction > -1)
            {
                loadedScripts[editingScript].actions.RemoveAt(editingAction);
                scriptBoxes[editingScriptBox].GetComponent<DialogueEditorBoxScript>().deleteSubBox(editingAction, "Actions: " + loadedScripts[editingScript].actions.Count);
            }
            else // deleting the whole script
            {
                loadedScripts.RemoveAt(editingScript);
                refreshBoxes();
            }
        }
        closeDeleteWindow();
    }

    /// <summary>
    /// Swaps branch or action num with its neighbour in the given direction, inside the entry at
    /// parentNum. Up needs num &gt; 0; Down needs num below the last index of the matching list.
    /// Example: Up on branch 2 swaps branches 1 and 2 and relabels both sub boxes. Every other case
    /// plays the error sound.
    /// </summary>
    public void moveActionOrBranch(string type, int num, int parentNum, string upOrDown)
    {
        Logger.Log("running moveActionOrBranch() in DialogueScriptEditorScript; type = " + type + ", num = " + num + ", upOrDown = " + upOrDown);
        if ((upOrDown == "Up" && num > 0) || (upOrDown == "Down" && (type == "SubDialogue" && num < loadedDialogue[parentNum].branches.Count - 1)) || (upOrDown == "Down" && (type == "SubScript" && num < loadedScripts[parentNum].actions.Count - 1)))
        {
            int otherNum = num;
            if (upOrDown == "Up")
            {
                otherNum--;
            }
            else if (upOrDown == "Down")
            {
                otherNum++;
            }

            if (type == "SubDialogue")
            {
                if (loadedDialogue[parentNum].branches.ElementAtOrDefault(otherNum) != null)
                {
                    DialogueBranch firstBranch = loadedDialogue[parentNum].branches[num];
                    DialogueBranch secondBranch = loadedDialogue[parentNum].branches[otherNum];
                    loadedDialogue[parentNum].branches[num] = secondBranch;
                    loadedDialogue[parentNum].branches[otherNum] = firstBranch;
                    // findBoxNum locates the box by loaded index, since box order can differ from
                    // loaded order under a search filter.
                    dialogueBoxes[findBoxNum(dialogueBoxes, parentNum)].GetComponent<DialogueEditorBoxScript>().editSubBox(num, loadedDialogue[parentNum].branches[num].speakerName, loadedDialogue[parentNum].branches[num].text);
                    dialogueBoxes[findBoxNum(dialogueBoxes, parentNum)].GetComponent<DialogueEditorBoxScript>().editSubBox(otherNum, loadedDialogue[parentNum].branches[otherNum].speakerName, loadedDialogue[parentNum].branches[otherNum].text);
                    mainText.text = "Moved branch " + num + " to " + otherNum + "!";
                    playSound("menuClick");
                }
                else
                {
                    playSound("menuError");
                }
            }
            else if (type == "SubScript")
            {
                if (loadedScripts[parentNum].actions.ElementAtOrDefault(otherNum) != null)
                {
                    string firstAction = loadedScripts[parentNum].actions[num];
                    string secondAction = loadedScripts[parentNum].actions[otherNum];
                    loadedScripts[parentNum].actions[num] = secondAction;
                    loadedScripts[parentNum].actions[otherNum] = firstAction;
                    // Each swapped action is split at '/' and its two parts fill the two labels of
                    // its sub box.
                    List<string> firstActionSplits = Util.splitStringInTwo(loadedScripts[parentNum].actions[num], '/');
                    List<string> secondActionSplits = Util.splitStringInTwo(loadedScripts[parentNum].actions[otherNum], '/');
                    scriptBoxes[findBoxNum(scriptBoxes, parentNum)].GetComponent<DialogueEditorBoxScript>().editSubBox(num, firstActionSplits[0], firstActionSplits[1]);
                    scriptBoxes[findBoxNum(scriptBoxes, parentNum)].GetComponent<DialogueEditorBoxScript>().editSubBox(otherNum, secondActionSplits[0], secondActionSplits[1]);
                    mainText.text = "Moved action " + num + " to " + otherNum + "!";
                    playSound("menuClick");
                }
                else
                {
                    playSound("menuError");
                }
            }
        }
        else
        {
            playSound("menuError");
        }
    }

    /// <summary>
    /// Clearing editingDialogue first makes showNewDialogueWindow treat this as new dialogue,
    /// resetting the title and every field.
    /// </summary>
    public void createNewDialogue()
    {
        editingDialogue = -1;
        showNewDialogueWindow();
    }

    /// <summary>
    /// Toggles: a call while visible closes it. The same window serves new and edit modes, chosen
    /// by editingDialogue; in edit mode hideWindows is skipped because it would reset
    /// editingDialogue to -1 and lose the target set by showEditDialogueWindow.
    /// </summary>
    public void showNewDialogueWindow()
    {
        Logger.Log("running showNewDialogueWindow() in DialogueScriptEditorScript");
        if (newDialogueWindowCG.alpha == 1)
        {
            hideNewDialogueWindow();
        }
        else
        {
            if (editingDialogue == -1)
            {
                hideWindows();
            }
            newDialogueWindowCG.alpha = 1;
            newDialogueWindowCG.interactable = true;
            newDialogueWindowCG.blocksRaycasts = true;
            newDialogueConvIDField.ActivateInputField();
            typingWindowOpen = true;
            if (editingDialogue == -1)
            {
                newDialogueTitleText.text = "New Dialogue";
                mainText.text = "Enter your dialogue's conv. ID and trigger, then click the confirm button.";
                newDialogueConvIDField.text = "";
                newDialogueTriggerField.text = "";
                newDialogueParamsField.text = "";
                newDialogueRepeatableCheckBox.passState("false", false);
            }
            else
            {
                hidePredictions();
            }
            newDialogueTriggerDescText.text = "Start typing a trigger name to get information about it.";
        }
    }

    /// <summary>
    /// Sets the target and fills the fields from the loaded entry before opening, so
    /// showNewDialogueWindow sees editingDialogue != -1 and keeps them; hideWindows has just set
    /// the alpha to 0, so the toggle always opens here.
    /// </summary>
    public void showEditDialogueWindow(int num, int boxNum)
    {
        Logger.Log("running showEditDialogueWindow() in DialogueScriptEditorScript; num = " + num);
        hideWindows();
        editingDialogue = num;
        editingDialogueBox = boxNum;
        newDialogueTitleText.text = "Edit Dialogue";
        mainText.text = "Edit your dialogue's properties, then click the confirm button.";
        newDialogueConvIDField.text = loadedDialogue[editingDialogue].convID;
        newDialogueTriggerField.text = loadedDialogue[editingDialogue].trigger;
        newDialogueParamsField.text = loadedDialogue[editingDialogue].triggerParams;
        newDialogueRepeatableCheckBox.passState(Util.boolToString(loadedDialogue[editingDialogue].repeatable), false);
        showNewDialogueWindow();
    }

    public void hideNewDialogueWindow()
    {
        newDialogueWindowCG.alpha = 0;
        newDialogueWindowCG.interactable = false;
        newDialogueWindowCG.blocksRaycasts = false;
        typingWindowOpen = false;
        mainText.text = "New dialogue creation canceled.";
    }

    /// <summary>
    /// Checks in order: the conv ID must be non-empty, an empty trigger becomes "None", the trigger
    /// must be one of the names loaded from the guides, and parameters are required unless the
    /// trigger is None or OnLoaded. New dialogue is appended and all boxes rebuilt; edits go to
    /// editingDialogue only after the box at editingDialogueBox is confirmed to hold the same
    /// loaded index and conv ID.
    /// </summary>
    public void validateNewDialogueFields()
    {
        Logger.Log("running validateNewDialogueFields() in DialogueScriptEditorScript");
        string convIDName = newDialogueConvIDField.text;
        string triggerType = newDialogueTriggerField.text;
        string triggerParams = newDialogueParamsField.text;
        bool repeatable = newDialogueRepeatableCheckBox.isChecked;
        if (convIDName.Length > 0)
        {
            if (triggerType.Length == 0)
            {
                // Writing "None" back into the field shows the substituted value; "None" still has
                // to be among the loaded trigger names to pass the next check.
                triggerType = "None";
                newDialogueTriggerField.text = triggerType;
            }
            if (Util.isStringInList(triggerTypes, triggerType))
            {
                if (triggerType == "None" || triggerType == "OnLoaded" || triggerParams.Length > 0)
                {
                    if (editingDialogue == -1)
                    {
                        Dialogue newDialogue = new Dialogue();
                        newDialogue.convID = convIDName;
                        newDialogue.trigger = triggerType;
                        newDialogue.triggerParams = triggerParams;
                        newDialogue.repeatable = repeatable;
                        loadedDialogue.Add(newDialogue);
                        unsavedChanges = true;
                        // clearSearch rebuilds the boxes so the new entry gets one, and drops any
                        // filter that might hide it.
                        clearSearch();
                        Logger.Log("loadedDialogue[" + (loadedDialogue.Count - 1) + "].convID = " + loadedDialogue[loadedDialogue.Count - 1].convID);
                        Logger.Log("loadedDialogue[" + (loadedDialogue.Count - 1) + "].trigger = " + loadedDialogue[loadedDialogue.Count - 1].trigger);
                        Logger.Log("loadedDialogue[" + (loadedDialogue.Count - 1) + "].triggerParams = " + loadedDialogue[loadedDialogue.Count - 1].triggerParams);
                        mainText.text = "New dialogue created! Now add and edit branches.";
                    }
                    else // editing an existing dialogue
                    {
                        if (editingDialogue > -1 && editingDialogue < loadedDialogue.Count)
                        {
                            // The box must still point at this loaded index and carry the old conv
                            // ID; otherwise boxes and lists are out of step and nothing is
                            // written.
                            if (dialogueBoxes[editingDialogueBox].GetComponent<DialogueEditorBoxScript>().numMatch(editingDialogue))
                            {
                                if (dialogueBoxes[editingDialogueBox].GetComponent<DialogueEditorBoxScript>().idMatch(loadedDialogue[editingDialogue].convID))
                                {
                                    loadedDialogue[editingDialogue].convID = convIDName;
                                    loadedDialogue[editingDialogue].trigger = triggerType;
                                    loadedDialogue[editingDialogue].triggerParams = triggerParams;
                                    loadedDialogue[editingDialogue].repeatable = repeatable;
                                    // Passes only the new conv ID to the box, with null and -1 for
                                    // every other argument.
                                    dialogueBoxes[editingDialogueBox].GetComponent<DialogueEditorBoxScript>().passData(null, null, -1, -1, null, convIDName, null, -1, -1);
                                    unsavedChanges = true;
                                }
                                else
                                {
                                    Logger.Log("   box's stored script name does not match loadedScripts[ editingScript ].scriptName!");
                                }
                            }
                            else
                            {
                                Logger.Log("   editingScript does not match scriptBoxes[ editingScript ].num!");
                            }
                        }
                        mainText.text = convIDName + " dialogue properties changed.";
                    }
                    hideNewDialogueWindow();
                }
                else
                {
                    playSound("menuError");
                    mainText.text = triggerType + " trigger requires parameters!"; // user needs to fix this mistake
                }
            }
            else
            {
                playSound("menuError");
                mainText.text = "Trigger type is invalid!"; // user needs to fix this mistake
            }
        }
        else
        {
            playSound("menuError");
            mainText.text = "Your dialogue needs a conv. ID!"; // user needs to fix this mistake
        }
    }

    /// <summary>
    /// Runs as the trigger field changes. At one character or fewer the description is cleared and
    /// predictions hidden; with any text the widget filters, and if it returns an index above -1
    /// while params are still empty, that prediction is applied as though clicked, filling in
    /// default params.
    /// </summary>
    public void predictTriggerType()
    {
        if (newDialogueTriggerField.text.Length <= 1) // if the user's field is nearly empty, hide the predictions
        {
            newDialogueTriggerDescText.text = "";
            hidePredictions();
        }
        if (newDialogueTriggerField.text.Length > 0)
        {
            int predictionNum = predictedTriggers.predictText(newDialogueTriggerField.text);
            if (predictionNum > -1 && newDialogueParamsField.text == "")
            {
                clickTriggerPrediction(predictionNum);
            }
        }
    }

    /// <summary>
    /// Copies the clicked name into the field and, from the guide of that name, innerText as
    /// default parameters and desc as help text. The loop does not stop at a match, so with
    /// duplicate names the last guide wins; focus then moves to the params field.
    /// </summary>
    public void clickTriggerPrediction(int num)
    {
        string predictionText = predictedTriggers.getText(num); // get the title of the prediction that was clicked
        newDialogueTriggerField.text = predictionText; // update the input field with this text
        Logger.Log("clicked trigger prediction " + num + ": " + predictionText);
        Logger.Log("newDialogueTriggerField.text = " + newDialogueTriggerField.text);

        for (int i = 0; i < triggerGuides.Count; i++) // look through the triggerGuides list
        {
            if (triggerGuides[i].ContainsKey("name")) // if the name key exists
            {
                if (triggerGuides[i]["name"] == predictionText) // and the name matches the prediction text
                {
                    string innerText;
                    triggerGuides[i].TryGetValue("innerText", out innerText); // get the innerText
                    string descText;
                    triggerGuides[i].TryGetValue("desc", out descText); // get the description
                    if (innerText != null)
                    {
                        newDialogueParamsField.text = innerText;
                    }
                    if (descText != null)
                    {
                        newDialogueTriggerDescText.text = descText;
                    }
                }
            }
        }
        hidePredictions();
        newDialogueParamsField.ActivateInputField();
    }

    /// <summary>
    /// Toggles like the dialogue window; it has no edit mode, so opening always clears the other
    /// windows first.
    /// </summary>
    public void showNewScriptWindow()
    {
        Logger.Log("running showNewScriptWindow() in DialogueScriptEditorScript");
        if (newScriptWindowCG.alpha == 1)
        {
            hideNewScriptWindow();
        }
        else
        {
            hideWindows();
            newScriptWindowCG.alpha = 1;
            newScriptWindowCG.interactable = true;
            newScriptWindowCG.blocksRaycasts = true;
            newScriptNameField.ActivateInputField();
            typingWindowOpen = true;
            mainText.text = "Name your script, then click the confirm button.";
        }
    }

    public void hideNewScriptWindow()
    {
        newScriptWindowCG.alpha = 0;
        newScriptWindowCG.interactable = false;
        newScriptWindowCG.blocksRaycasts = false;
        typingWindowOpen = false;
        mainText.text = "New script creation canceled.";
    }

    /// <summary>
    /// Rejects an empty name with the error sound; duplicate names are allowed here and only
    /// reported by checkForErrorBeforeExiting. No actions are added; clearSearch rebuilds the boxes
    /// to include the new script.
    /// </summary>
    public void validateNewScriptFields()
    {
        string scriptName = newScriptNameField.text;
        if (scriptName.Length > 0)
        {
            Script newScript = new Script();
            newScript.scriptName = scriptName;
            loadedScripts.Add(newScript);
            unsavedChanges = true;
            clearSearch();
            // hideNewScriptWindow writes its cancel message, so the success message has to follow
            // it.
            hideNewScriptWindow();
            mainText.text = "New script created! Now add actions.";
        }
        else
        {
            playSound("menuError");
            mainText.text = "Your script needs a name!"; // user needs to fix this mistake
        }
    }

    /// <summary>
    /// Instantiates the "UI Objects/DialogueEditor-&lt;type&gt;Box" prefab under boxField and
    /// places it one boxWidth right of the previous box in either list, so scripts continue after
    /// the last dialogue box. Example: with two dialogue boxes, the first script box sits at x =
    /// 500 + 2 * 305 = 1110, y = -500.
    /// </summary>
    private void addBox(string type, Dialogue dialogueData, Script scriptData, int loadedPos, int boxNum)
    {
        GameObject newBox = Instantiate(Resources.Load("UI Objects/DialogueEditor-" + type + "Box"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        // worldPositionStays false keeps the prefab's local layout, so the anchored position set
        // below is measured inside boxField.
        newBox.transform.SetParent(boxField.transform, false);
        int totalBoxes = dialogueBoxes.Count + scriptBoxes.Count;

        if (type == "Dialogue")
        {
            string id = dialogueData.convID;
            // Dialogue without a conv ID is labelled by its trigger and params instead, e.g.
            // "OnLoaded/" for an OnLoaded trigger with no params.
            if (id == "")
            {
                id = dialogueData.trigger + "/" + dialogueData.triggerParams;
            }
            newBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(boxFieldAnchorX + (totalBoxes * boxWidth), boxFieldAnchorY);
            dialogueBoxes.Add(newBox);
            newBox.GetComponent<DialogueEditorBoxScript>().passData(boxField, this, loadedPos, boxNum, type, id, "Branches: " + dialogueData.branches.Count, -1, -1);
            // Sub boxes are built only when there is something to list.
            if (dialogueData.branches.Count > 0)
            {
                newBox.GetComponent<DialogueEditorBoxScript>().populateWithSubBoxes(dialogueData, scriptData);
            }
            unsavedChanges = true;
        }
        else if (type == "Script")
        {
            newBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(boxFieldAnchorX + (totalBoxes * boxWidth), boxFieldAnchorY);
            scriptBoxes.Add(newBox);
            newBox.GetComponent<DialogueEditorBoxScript>().passData(boxField, this, loadedPos, boxNum, type, scriptData.scriptName, "Actions: " + scriptData.actions.Count, -1, -1);
            if (scriptData.actions.Count > 0)
            {
                newBox.GetComponent<DialogueEditorBoxScript>().populateWithSubBoxes(dialogueData, scriptData);
            }
            unsavedChanges = true;
        }
    }

    /// <summary>
    /// hideWindows resets currActionsPage to 0, so a branch always opens on its first page of
    /// actions. The picker update runs before the slots because configureActionReplySlots reads
    /// totalActions, which the picker update recomputes.
    /// </summary>
    public void showEditBranchWindow(int dialogueNum, int branchNum, int boxNum)
    {
        Logger.Log("running showEditBranchWindow() in DialogueScriptEditorScript; dialogueNum = " + dialogueNum + ", branchNum = " + branchNum + ", boxNum = " + boxNum);
        hideWindows();
        editBranchWindowCG.alpha = 1;
        editBranchWindowCG.interactable = true;
        editBranchWindowCG.blocksRaycasts = true;
        Logger.Log("   loadedDialogue[" + dialogueNum + "].branches.Count = " + loadedDialogue[dialogueNum].branches.Count);
        editingDialogue = dialogueNum;
        editingBranch = branchNum;
        editingDialogueBox = boxNum;
        editBranchText.text = "Edit " + loadedDialogue[dialogueNum].convID + " branch " + branchNum + ":";
        editBranchNameField.text = loadedDialogue[dialogueNum].branches[branchNum].branchName;
        editBranchSpeakerField.text = loadedDialogue[dialogueNum].branches[branchNum].speakerName;
        editBranchTextField.text = loadedDialogue[dialogueNum].branches[branchNum].text;
        editBranchInputTextCheckBox.passState("", loadedDialogue[dialogueNum].branches[branchNum].showInputField);
        editBranchTextField.ActivateInputField();
        updateEditBranchActionsPicker();
        configureActionReplySlots();
        typingWindowOpen = true;
        mainText.text = "Edit the dialogue branch, then click the confirm button.";
    }

    private void updateEditBranchActionsPicker()
    {
        editBranchActionsPicker.hide();
        totalActions = loadedDialogue[editingDialogue].branches[editingBranch].actions.Count;
        // Integer division happens before Floor, so the page index is exact. With 6 per page, 0 to
        // 5 actions give 0, 6 to 11 give 1, and 12 give 2, so the empty add slot always has a
        // page.
        totalPages = (int)Mathf.Floor(totalActions / actionsPerPage);
        // The picker gets the current page and a range string, e.g. 8 actions give totalPages 1
        // and range "0-1"; it stays hidden while all actions fit on page 0.
        editBranchActionsPicker.passData(currActionsPage, "0-" + totalPages, 3, "Next", "Prev.");
        if (totalPages > 0)
        {
            editBranchActionsPicker.show();
        }
    }

    /// <summary>
    /// Resets the page so the next branch starts on page 0; editingDialogueBox is left set.
    /// </summary>
    public void hideEditBranchWindow()
    {
        editingDialogue = -1;
        editingBranch = -1;
        currActionsPage = 0;
        editBranchWindowCG.alpha = 0;
        editBranchWindowCG.interactable = false;
        editBranchWindowCG.blocksRaycasts = false;
        typingWindowOpen = false;
        mainText.text = "Edit dialogue branch canceled.";
    }

    /// <summary>
    /// Appends an empty "/" entry to the branch open in the window, indexed by editingDialogue and
    /// editingBranch rather than the arguments. The picker update comes first so totalActions
    /// includes the new entry; e.g. a sixth action raises totalPages to 1 and shows the picker.
    /// </summary>
    public void addActionReplySlot(string slotType, int slotNum, int parentDialogue, int parentBranch)
    {
        Logger.Log("running addActionReplySlot() in DialogueScriptEditorScript; slotType = " + slotType + ", slotNum = " + slotNum);
        if (slotType == "Action")
        {
            loadedDialogue[editingDialogue].branches[editingBranch].actions.Add("/");
        }
        else if (slotType == "Reply")
        {
            loadedDialogue[editingDialogue].branches[editingBranch].replies.Add("/");
        }
        updateEditBranchActionsPicker();
        configureActionReplySlots();
    }

    /// <summary>
    /// Actions are paged, so a slot number maps to page * 6 + slot, e.g. slot 2 on page 1 removes
    /// action 8; replies have one fixed page of six slots, so the slot number is the reply index.
    /// </summary>
    public void removeActionReplySlot(string slotType, int slotNum, int parentDialogue, int parentBranch)
    {
        Logger.Log("running removeActionReplySlot() in DialogueScriptEditorScript; slotType = " + slotType + ", slotNum = " + slotNum);
        if (slotType == "Action")
        {
            loadedDialogue[editingDialogue].branches[editingBranch].actions.RemoveAt((currActionsPage * actionsPerPage) + slotNum);
        }
        else if (slotType == "Reply")
        {
            loadedDialogue[editingDialogue].branches[editingBranch].replies.RemoveAt(slotNum);
        }
        updateEditBranchActionsPicker();
        configureActionReplySlots();
    }

    /// <summary>
    /// Action edits pass scriptNum -1 and boxNum -1, so showEditActionWindow opens over the branch
    /// window instead of clearing it and leaves the box indices untouched.
    /// </summary>
    public void editActionReplySlot(string slotType, int slotNum, int parentDialogue, int parentBranch)
    {
        Logger.Log("running editActionReplySlot() in DialogueScriptEditorScript; slotType = " + slotType + ", slotNum = " + slotNum);
        if (slotType == "Action")
        {
            showEditActionWindow(-1, parentDialogue, parentBranch, slotNum, -1);
        }
        else if (slotType == "Reply")
        {
            showEditReplyWindow(parentDialogue, parentBranch, slotNum);
        }
    }

    /// <summary>
    /// Swaps a slot's entry with the one above or below on the same page. slotNum must stay inside
    /// the six slots and the target index must exist in the list, else the error sound plays;
    /// action indices add the page offset, reply indices do not.
    /// </summary>
    public void moveActionReplySlot(string slotType, int slotNum, int parentDialogue, int parentBranch, string upOrDown)
    {
        Logger.Log("running moveActionReplySlot() in DialogueScriptEditorScript; slotType = " + slotType + ", slotNum = " + slotNum + ", upOrDown = " + upOrDown);
        if ((upOrDown == "Up" && slotNum > 0) || (upOrDown == "Down" && slotNum < actionSlots.Count - 1))
        {
            int otherNum = slotNum;
            if (upOrDown == "Up")
            {
                otherNum--;
            }
            else if (upOrDown == "Down")
            {
                otherNum++;
            }

            if (slotType == "Action")
            {
                int pageOffset = currActionsPage * actionsPerPage;
                if (loadedDialogue[parentDialogue].branches[parentBranch].actions.ElementAtOrDefault(pageOffset + otherNum) != null)
                {
                    string firstAction = loadedDialogue[parentDialogue].branches[parentBranch].actions[pageOffset + slotNum];
                    string secondAction = loadedDialogue[parentDialogue].branches[parentBranch].actions[pageOffset + otherNum];
                    loadedDialogue[parentDialogue].branches[parentBranch].actions[pageOffset + slotNum] = secondAction;
                    loadedDialogue[parentDialogue].branches[parentBranch].actions[pageOffset + otherNum] = firstAction;
                    configureActionReplySlots();
                    playSound("menuClick");
                }
                else
                {
                    playSound("menuError");
                }
            }
            else if (slotType == "Reply")
            {
                if (loadedDialogue[parentDialogue].branches[parentBranch].replies.ElementAtOrDefault(otherNum) != null)
                {
                    string firstReply = loadedDialogue[parentDialogue].branches[parentBranch].replies[slotNum];
                    string secondReply = loadedDialogue[parentDialogue].branches[parentBranch].replies[otherNum];
                    loadedDialogue[parentDialogue].branches[parentBranch].replies[slotNum] = secondReply;
                    loadedDialogue[parentDialogue].branches[parentBranch].replies[otherNum] = firstReply;
                    configureActionReplySlots();
                    playSound("menuClick");
                }
                else
                {
                    playSound("menuError");
                }
            }
        }
        else
        {
            playSound("menuError");
        }
    }

    /// <summary>
    /// Maps the current page onto the slots. Each action slot i shows index page * 6 + i: an
    /// existing action fills and activates the slot, the first index past the end becomes an empty
    /// add slot, and later slots hide. Example: 8 actions on page 1 put actions 6 and 7 in slots 0
    /// and 1, the add slot in slot 2 and hide slots 3 to 5. Replies follow the same three cases
    /// without paging.
    /// </summary>
    public void configureActionReplySlots()
    {
        for (int i = 0; i < actionSlots.Count; i++)
        {
            int currActionNum = (currActionsPage * actionsPerPage) + i;
            Logger.Log("configuring actions slot " + i + "; curr action = " + currActionNum + "/" + totalActions);
            if (currActionNum < totalActions)
            {
                List<string> actionSplits = Util.splitStringInTwo(loadedDialogue[editingDialogue].branches[editingBranch].actions[currActionNum], '/');
                actionSlots[i].GetComponent<ActionReplySlotScript>().passData(this, null, actionSplits[0], actionSplits[1], editingDialogue, editingBranch);
                actionSlots[i].GetComponent<ActionReplySlotScript>().activateSlot();
            }
            else if (currActionNum == totalActions)
            {
                actionSlots[i].GetComponent<ActionReplySlotScript>().passData(this, null, "", "", editingDialogue, editingBranch);
                actionSlots[i].GetComponent<ActionReplySlotScript>().resetSelf();
            }
            else
            {
                actionSlots[i].GetComponent<ActionReplySlotScript>().passData(this, null, "", "", editingDialogue, editingBranch);
                actionSlots[i].GetComponent<ActionReplySlotScript>().hide();
            }
        }
        for (int i = 0; i < replySlots.Count; i++)
        {
            Logger.Log("configuring reply slot " + i);
            if (i < loadedDialogue[editingDialogue].branches[editingBranch].replies.Count)
            {
                Logger.Log("    reply " + i + " = " + loadedDialogue[editingDialogue].branches[editingBranch].replies[i]);
                // Replies are stored as "text/type" or "text/type/params". The slot gets the type,
                // with "/params" appended when present, as its first value and the reply text as
                // its second; e.g. "Continue./NextBranch" gives "NextBranch" and "Continue.".
                List<string> replySplits = Util.splitString(loadedDialogue[editingDialogue].branches[editingBranch].replies[i], '/');
                string testParam = replySplits[1];
                if (replySplits.Count > 2)
                {
                    testParam = testParam + "/" + replySplits[2];
                }
                replySlots[i].GetComponent<ActionReplySlotScript>().passData(this, null, testParam, replySplits[0], editingDialogue, editingBranch);
                replySlots[i].GetComponent<ActionReplySlotScript>().activateSlot();
            }
            else if (i == loadedDialogue[editingDialogue].branches[editingBranch].replies.Count)
            {
                Logger.Log("    we're now at reply " + i + ", but replies.Count = " + loadedDialogue[editingDialogue].branches[editingBranch].replies.Count);
                replySlots[i].GetComponent<ActionReplySlotScript>().passData(this, null, "", "", editingDialogue, editingBranch);
                replySlots[i].GetComponent<ActionReplySlotScript>().resetSelf();
            }
            else
            {
                replySlots[i].GetComponent<ActionReplySlotScript>().passData(this, null, "", "", editingDialogue, editingBranch);
                replySlots[i].GetComponent<ActionReplySlotScript>().hide();
            }
        }
    }

    /// <summary>
    /// Reads the page number from the picker's value rather than counting here, then redraws the
    /// slots.
    /// </summary>
    public void incrementActionsPage()
    {
        currActionsPage = editBranchActionsPicker.getValue();
        configureActionReplySlots();
    }

    /// <summary>
    /// Writes the four branch fields only if both indices still point inside the loaded data, and
    /// relabels the branch's sub box with speaker and text. Actions and replies are not written
    /// here; slot adds, edits, moves and removals already saved them into the branch.
    /// </summary>
    public void validateEditBranchFields()
    {
        Logger.Log("running validateEditBranchFields() in DialogueScriptEditorScript; editingBranch = " + editingBranch + "; editingDialogueBox = " + editingDialogueBox);
        string branchName = editBranchNameField.text;
        string speaker = editBranchSpeakerField.text;
        string text = editBranchTextField.text;
        bool showInputField = editBranchInputTextCheckBox.isChecked;
        if (editingDialogue > -1 && editingDialogue < loadedDialogue.Count)
        {
            if (editingBranch > -1 && editingBranch < loadedDialogue[editingDialogue].branches.Count)
            {
                loadedDialogue[editingDialogue].branches[editingBranch].branchName = branchName;
                loadedDialogue[editingDialogue].branches[editingBranch].speakerName = speaker;
                loadedDialogue[editingDialogue].branches[editingBranch].text = text;
                loadedDialogue[editingDialogue].branches[editingBranch].showInputField = showInputField;
                dialogueBoxes[editingDialogueBox].GetComponent<DialogueEditorBoxScript>().editSubBox(editingBranch, speaker, text);
                unsavedChanges = true;
            }
        }
        hideEditBranchWindow();
    }

    /// <summary>
    /// Serves script actions (scriptNum &gt; -1) and branch actions (scriptNum -1 with dialogue and
    /// branch set). For script actions hideWindows runs first and resets currActionsPage to 0, so
    /// editingAction equals slotNum; for branch actions the branch window stays open beneath and
    /// the page offset applies, e.g. slot 3 on page 1 edits action 9.
    /// </summary>
    public void showEditActionWindow(int scriptNum, int dialogueNum, int branchNum, int slotNum, int boxNum)
    {
        Logger.Log("running showEditActionWindow() in DialogueScriptEditorScript; scriptNum = " + scriptNum + ", dialogueNum = " + dialogueNum + ", branchNum = " + branchNum + ", slotNum = " + slotNum + "; boxNum = " + boxNum);
        if (scriptNum > -1)
        {
            hideWindows();
        }
        editActionWindowCG.alpha = 1;
        editActionWindowCG.interactable = true;
        editActionWindowCG.blocksRaycasts = true;
        hidePredictions();
        editingScript = scriptNum;
        editingDialogue = dialogueNum;
        editingBranch = branchNum;
        editingAction = (currActionsPage * actionsPerPage) + slotNum;
        if (boxNum > -1)
        {
            editingScriptBox = boxNum;
            // Both box indices take boxNum; only the one matching the caller's kind is read
            // afterwards.
            editingDialogueBox = boxNum;
        }
        string action = "/";
        if (scriptNum > -1)
        {
            // Script actions start as empty strings (see addNewClicked), so an action without a
            // '/' is edited as the empty "/" form.
            if (loadedScripts[scriptNum].actions[editingAction].Contains("/"))
            {
                action = loadedScripts[scriptNum].actions[editingAction];
            }
            editActionDescText.text = "Editing action " + editingAction + " of " + loadedScripts[scriptNum].scriptName + " script.";
        }
        else if (dialogueNum > -1 && branchNum > -1)
        {
            action = loadedDialogue[dialogueNum].branches[branchNum].actions[editingAction];
            editActionDescText.text = "Editing action " + editingAction + " of " + loadedDialogue[dialogueNum].convID + " branch " + editingBranch + ".";
        }
        // The first part fills the type field; params fall back to empty when the split yields one
        // part.
        List<string> actionSplits = Util.splitStringInTwo(action, '/');
        editActionTypeField.text = actionSplits[0];
        // Opens the matching audio browser at once when the loaded action plays music, a loop or a
        // sound.
        checkForAudioBrowsers();
        if (actionSplits.Count > 1)
        {
            editActionParamsField.text = actionSplits[1];
        }
        else
        {
            editActionParamsField.text = "";
        }
        editActionTypeField.ActivateInputField();
        typingWindowOpen = true;
        mainText.text = "Edit the action, then click the confirm button.";
    }

    /// <summary>
    /// Clears the script and action targets but not editingDialogue, editingBranch or
    /// typingWindowOpen, since a branch action edit returns to the still-open branch window.
    /// </summary>
    public void hideEditActionWindow()
    {
        editingScript = -1;
        editingAction = -1;
        editActionWindowCG.alpha = 0;
        editActionWindowCG.interactable = false;
        editActionWindowCG.blocksRaycasts = false;
    }

    public void showAudioBrowser(string soundType)
    {
        audioBrowserScript.swapSoundType(soundType);
        audioBrowserScript.showSounds();
        audioBrowserScript.show();
    }

    /// <summary>
    /// Stores the action as "type/params", e.g. type PlaySound with params X becomes "PlaySound/X".
    /// Script actions update the loaded script and its sub box and leave typing mode; branch
    /// actions update the branch and redraw the slots, keeping typing mode for the branch window.
    /// Out-of-range indices skip the write, but the window still closes.
    /// </summary>
    public void validateEditActionFields()
    {
        Logger.Log("running validateEditActionFields() in DialogueScriptEditorScript; editingScript = " + editingScript + "; editingScriptBox = " + editingScriptBox);
        string actionType = editActionTypeField.text;
        string actionParam = editActionParamsField.text;
        string actionText = actionType + "/" + actionParam;
        if (editingScript > -1)
        {
            Logger.Log("     editing script action!");
            if (editingScript < loadedScripts.Count)
            {
                if (editingAction < loadedScripts[editingScript].actions.Count)
                {
                    loadedScripts[editingScript].actions[editingAction] = actionText;
                    scriptBoxes[editingScriptBox].GetComponent<DialogueEditorBoxScript>().editSubBox(editingAction, actionType, actionParam);
                    unsavedChanges = true;
                }
            }
            typingWindowOpen = false;
        }
        else if (editingDialogue > -1 && editingBranch > -1)
        {
            Logger.Log("     editing dialogue branch action!");
            if (editingDialogue < loadedDialogue.Count)
            {
                if (editingBranch < loadedDialogue[editingDialogue].branches.Count)
                {
                    if (editingAction < loadedDialogue[editingDialogue].branches[editingBranch].actions.Count)
                    {
                        loadedDialogue[editingDialogue].branches[editingBranch].actions[editingAction] = actionText;
                        configureActionReplySlots();
                        unsavedChanges = true;
                    }
                }
            }
        }
        hideEditActionWindow();
        hidePredictions();
    }

    /// <summary>
    /// Opens over the branch window without hideWindows. A reply index at or past the end (the
    /// empty add slot) starts from "/"; otherwise the stored "text/type[/params]" fills the three
    /// fields, with params empty when there is no third part.
    /// </summary>
    public void showEditReplyWindow(int dialogueNum, int branchNum, int replyNum)
    {
        Logger.Log("running showEditActionWindow() in DialogueScriptEditorScript; dialogueNum = " + dialogueNum + ", branchNum = " + branchNum + ", replyNum = " + replyNum);
        editReplyWindowCG.alpha = 1;
        editReplyWindowCG.interactable = true;
        editReplyWindowCG.blocksRaycasts = true;
        hidePredictions();
        editingDialogue = dialogueNum;
        editingBranch = branchNum;
        editingReply = replyNum;
        string reply = "/";
        if (dialogueNum > -1 && branchNum > -1)
        {
            if (loadedDialogue[dialogueNum].branches[branchNum].replies.Count > replyNum)
            {
                reply = loadedDialogue[dialogueNum].branches[branchNum].replies[replyNum];
            }
        }
        List<string> replySplits = Util.splitString(reply, '/');
        editReplyTextField.text = replySplits[0];
        editReplyTypeField.text = replySplits[1];
        editReplyParamsField.text = "";
        if (replySplits.Count > 2)
        {
            editReplyParamsField.text = replySplits[2];
        }
        editReplyTextField.ActivateInputField();
        typingWindowOpen = true;
        editReplyDescText.text = "Editing reply " + editingReply + " of " + loadedDialogue[dialogueNum].convID + " branch " + editingBranch + ".";
        mainText.text = "Edit the reply, then click the confirm button.";
    }

    public void hideEditReplyWindow()
    {
        editingReply = -1;
        editReplyWindowCG.alpha = 0;
        editReplyWindowCG.interactable = false;
        editReplyWindowCG.blocksRaycasts = false;
    }

    /// <summary>
    /// Builds "text/type" and appends "/params" only when params are non-empty, the form
    /// configureActionReplySlots and showEditReplyWindow split. An index equal to the count
    /// appends, so editing the add slot creates the reply; a smaller index overwrites; anything
    /// larger is dropped.
    /// </summary>
    public void validateEditReplyFields()
    {
        Logger.Log("running validateEditReplyFields() in DialogueScriptEditorScript");
        string replyText = editReplyTextField.text;
        string replyType = editReplyTypeField.text;
        string replyParam = editReplyParamsField.text;
        string replyLine = replyText + "/" + replyType;
        if (editReplyParamsField.text != "")
        {
            replyLine = replyLine + "/" + replyParam;
        }
        Logger.Log("   newReply = " + replyLine);
        Logger.Log("     editing dialogue branch " + editingBranch + " reply " + editingReply + "!");

        if (editingDialogue > -1 && editingBranch > -1)
        {
            if (editingDialogue < loadedDialogue.Count && editingBranch < loadedDialogue[editingDialogue].branches.Count)
            {
                Logger.Log("     loadedDialogue[ editingDialogue ].branches[ editingBranch ].replies.Count = " + loadedDialogue[editingDialogue].branches[editingBranch].replies.Count);
                if (editingReply < loadedDialogue[editingDialogue].branches[editingBranch].replies.Count)
                {
                    loadedDialogue[editingDialogue].branches[editingBranch].replies[editingReply] = replyLine;
                    configureActionReplySlots();
                }
                else if (loadedDialogue[editingDialogue].branches[editingBranch].replies.Count == editingReply)
                {
                    loadedDialogue[editingDialogue].branches[editingBranch].replies.Add(replyLine);
                    configureActionReplySlots();
                }
            }
        }
        hidePredictions();
        hideEditReplyWindow();
    }

    /// <summary>
    /// Same flow as predictTriggerType for the action type field, plus an audio browser check on
    /// each change, so typing or accepting PlaySound opens the matching browser.
    /// </summary>
    public void predictActionType()
    {
        if (editActionTypeField.text.Length <= 1) // if the user's field is nearly empty, hide the predictions
        {
            editActionDescText.text = "";
            hidePredictions();
        }
        if (editActionTypeField.text.Length > 0)
        {
            int predictionNum = predictedActions.predictText(editActionTypeField.text);
            if (predictionNum > -1 && editActionParamsField.text == "")
            {
                clickActionPrediction(predictionNum);
            }
            checkForAudioBrowsers();
        }
    }

    /// <summary>
    /// Same guide lookup as clickTriggerPrediction over actionGuides; the guide's desc replaces the
    /// "Editing action" line in editActionDescText.
    /// </summary>
    public void clickActionPrediction(int num)
    {
        string predictionText = predictedActions.getText(num); // get the title of the prediction that was clicked
        editActionTypeField.text = predictionText; // update the input field with this text
        Logger.Log("clicked action prediction " + num + ": " + predictionText);
        Logger.Log("editActionTypeField.text = " + editActionTypeField.text);

        for (int i = 0; i < actionGuides.Count; i++) // look through the actionGuides list
        {
            if (actionGuides[i].ContainsKey("name")) // if the name key exists
            {
                if (actionGuides[i]["name"] == predictionText) // and the name matches the prediction text
                {
                    string innerText;
                    actionGuides[i].TryGetValue("innerText", out innerText); // get the innerText
                    string descText;
                    actionGuides[i].TryGetValue("desc", out descText); // get the description
                    if (innerText != null)
                    {
                        editActionParamsField.text = innerText;
                    }
                    if (descText != null)
                    {
                        editActionDescText.text = descText;
                    }
                }
            }
        }
        hidePredictions();
        editActionParamsField.ActivateInputField();
    }

    /// <summary>
    /// Only the exact types PlayMusic, PlayLoop and PlaySound open the browser, with the Music,
    /// Loop or Sound category; any other text hides it, so the browser closes as soon as the type
    /// is edited away.
    /// </summary>
    private void checkForAudioBrowsers()
    {
        if (editActionTypeField.text == "PlayMusic")
        {
            showAudioBrowser("Music");
        }
        else if (editActionTypeField.text == "PlayLoop")
        {
            showAudioBrowser("Loop");
        }
        else if (editActionTypeField.text == "PlaySound")
        {
            showAudioBrowser("Sound");
        }
        else
        {
            audioBrowserScript.hide();
        }
    }

    /// <summary>
    /// Reply-field version of predictTriggerType; an accepted prediction fills the params field
    /// from the reply guide.
    /// </summary>
    public void predictReplyType()
    {
        if (editReplyTypeField.text.Length <= 1) // if the user's field is nearly empty, hide the predictions
        {
            editReplyDescText.text = "";
            hidePredictions();
        }
        if (editReplyTypeField.text.Length > 0)
        {
            int predictionNum = predictedReplies.predictText(editReplyTypeField.text);
            if (predictionNum > -1 && editReplyParamsField.text == "")
            {
                clickReplyPrediction(predictionNum);
            }
        }
    }

    /// <summary>
    /// Lookup over replyGuides as in clickTriggerPrediction; a later guide with the same name
    /// overwrites an earlier one's params and description.
    /// </summary>
    public void clickReplyPrediction(int num)
    {
        string predictionText = predictedReplies.getText(num); // get the title of the prediction that was clicked
        editReplyTypeField.text = predictionText; // update the input field with this text
        Logger.Log("clicked reply prediction " + num + ": " + predictionText);
        Logger.Log("editReplyTypeField.text = " + editReplyTypeField.text);

        for (int i = 0; i < replyGuides.Count; i++) // look through the replyGuides list
        {
            if (replyGuides[i].ContainsKey("name")) // if the name key exists
            {
                if (replyGuides[i]["name"] == predictionText) // and the name matches the prediction text
                {
                    string innerText;
                    replyGuides[i].TryGetValue("innerText", out innerText); // get the innerText
                    string descText;
                    replyGuides[i].TryGetValue("desc", out descText); // get the description
                    if (innerText != null)
                    {
                        editReplyParamsField.text = innerText;
                    }
                    if (descText != null)
                    {
                        editReplyDescText.text = descText;
                    }
                }
            }
        }
        hidePredictions();
        editReplyParamsField.ActivateInputField();
    }

    /// <summary>
    /// Hides all three prediction lists at once, whichever window is open.
    /// </summary>
    public void hidePredictions()
    {
        predictedTriggers.hide();
        predictedActions.hide();
        predictedReplies.hide();
    }

    /// <summary>
    /// Toggles; on open it clears the other windows first, then records the loaded index and box
    /// index that validateEditScriptFields checks against.
    /// </summary>
    public void showEditScriptWindow(int num, int boxNum)
    {
        Logger.Log("running showEditScriptWindow() in DialogueScriptEditorScript; num = " + num + ", boxNum = " + boxNum);
        if (editScriptWindowCG.alpha == 1)
        {
            hideEditScriptWindow();
        }
        else
        {
            hideWindows();
            editingScript = num;
            editingScriptBox = boxNum;
            editScriptWindowCG.alpha = 1;
            editScriptWindowCG.interactable = true;
            editScriptWindowCG.blocksRaycasts = true;
            editScriptNameField.text = loadedScripts[editingScript].scriptName;
            editScriptNameField.ActivateInputField();
            typingWindowOpen = true;
            mainText.text = "Edit your script properties, then click the confirm button.";
        }
    }

    /// <summary>
    /// Unlike most hide methods this clears its target indices, so after hideWindows editingScript
    /// and editingScriptBox are -1.
    /// </summary>
    public void hideEditScriptWindow()
    {
        editingScript = -1;
        editingScriptBox = -1;
        editScriptWindowCG.alpha = 0;
        editScriptWindowCG.interactable = false;
        editScriptWindowCG.blocksRaycasts = false;
        typingWindowOpen = false;
        mainText.text = "Edit script properties canceled.";
    }

    /// <summary>
    /// An empty name is rejected with the window left open; any other name is written only when the
    /// box still holds the same loaded index and the old name.
    /// </summary>
    public void validateEditScriptFields(int boxNum)
    {
        string newScriptName = editScriptNameField.text;

        Logger.Log("running validateEditScriptFields() in DialogueScriptEditorScript; newScriptName = " + newScriptName);
        if (newScriptName.Length > 0)
        {
            // scriptBoxes is indexed by the box number editingScriptBox that the window was opened
            // from, which can differ from the script index editingScript while a search filter is
            // active.
            if (editingScript > -1 && editingScriptBox < scriptBoxes.Count)
            {
                if (editingScript < loadedScripts.Count)
                {
                    if (scriptBoxes[editingScriptBox].GetComponent<DialogueEditorBoxScript>().numMatch(editingScript))
                    {
                        if (scriptBoxes[editingScriptBox].GetComponent<DialogueEditorBoxScript>().idMatch(loadedScripts[editingScript].scriptName))
                        {
                            loadedScripts[editingScript].scriptName = newScriptName;
                            scriptBoxes[editingScriptBox].GetComponent<DialogueEditorBoxScript>().passData(null, null, -1, editingScriptBox, null, newScriptName, null, -1, -1);
                        }
                        else
                        {
                            Logger.Log("   box's stored script name does not match loadedScripts[ editingScript ].scriptName!");
                        }
                    }
                    else
                    {
                        Logger.Log("   editingScript does not match scriptBoxes[ editingScript ].num!");
                    }
                }
            }
            // Closing writes the "canceled" text, so the success message follows it.
            hideEditScriptWindow();
            mainText.text = "Script properties changed.";
        }
        else
        {
            playSound("menuError");
            mainText.text = "Your script needs a name!"; // user needs to fix this mistake
        }
    }

    /// <summary>
    /// "Dialogue" appends a blank branch whose num is its new index and whose only reply is
    /// "Continue./NextBranch"; "Script" appends an empty action string. Only the box's count label
    /// is refreshed, and boxNum indexes dialogueBoxes or scriptBoxes directly.
    /// </summary>
    public void addNewClicked(string type, int num, int boxNum)
    {
        Logger.Log("   running addNewClicked() in DialogueScriptEditorScript!");
        Logger.Log("      type = " + type + ", num = " + num + ", boxNum = " + boxNum);
        if (type == "Dialogue")
        {
            editingDialogue = num;
            editingDialogueBox = boxNum;
            DialogueBranch newBranch = new DialogueBranch();
            newBranch.num = loadedDialogue[editingDialogue].branches.Count;
            newBranch.branchName = "";
            newBranch.speakerName = "";
            newBranch.text = "";
            newBranch.replies = new List<string>() { "Continue./NextBranch" };
            loadedDialogue[editingDialogue].branches.Add(newBranch);
            dialogueBoxes[boxNum].GetComponent<DialogueEditorBoxScript>().passData(null, null, -1, boxNum, null, null, "Branches: " + loadedDialogue[editingDialogue].branches.Count, -1, -1);
        }
        else if (type == "Script")
        {
            editingScript = num;
            editingScriptBox = boxNum;
            loadedScripts[editingScript].actions.Add("");
            scriptBoxes[boxNum].GetComponent<DialogueEditorBoxScript>().passData(null, null, -1, boxNum, null, null, "Actions: " + loadedScripts[editingScript].actions.Count, -1, -1);
        }
    }

    /// <summary>
    /// Appends a copy at the end of the same entry, then adds a matching sub box and a new count
    /// label. Example: duplicating branch 1 of a dialogue with 3 branches creates branch 3 with num
    /// 3. Assigning replies and actions directly would make both branches share one list object, so
    /// they go through Util.cloneStringList; a script action is a string and is added as is.
    /// </summary>
    public void duplicate(string type, int num, int parentNum)
    {
        Logger.Log("   running duplicate() in DialogueScriptEditorScript!");
        Logger.Log("      type = " + type + ", num = " + num);
        if (type == "SubDialogue")
        {
            DialogueBranch newBranch = new DialogueBranch();
            int branchCount = loadedDialogue[parentNum].branches.Count;
            newBranch.num = branchCount;
            newBranch.triggerStr = loadedDialogue[parentNum].branches[num].triggerStr;
            newBranch.branchName = loadedDialogue[parentNum].branches[num].branchName;
            newBranch.speakerName = loadedDialogue[parentNum].branches[num].speakerName;
            newBranch.speakerIsSecondaryChar = loadedDialogue[parentNum].branches[num].speakerIsSecondaryChar;
            newBranch.text = loadedDialogue[parentNum].branches[num].text;
            newBranch.replies = Util.cloneStringList(loadedDialogue[parentNum].branches[num].replies);
            newBranch.actions = Util.cloneStringList(loadedDialogue[parentNum].branches[num].actions);
            loadedDialogue[parentNum].branches.Add(newBranch);
            dialogueBoxes[findBoxNum(dialogueBoxes, parentNum)].GetComponent<DialogueEditorBoxScript>().addSubBox(newBranch.speakerName, newBranch.text);
            dialogueBoxes[findBoxNum(dialogueBoxes, parentNum)].GetComponent<DialogueEditorBoxScript>().passData(null, null, -1, -1, null, null, "Branches: " + loadedDialogue[parentNum].branches.Count, -1, -1);
            mainText.text = "Duplicated branch " + num + "!";
        }
        else if (type == "SubScript")
        {
            loadedScripts[parentNum].actions.Add(loadedScripts[parentNum].actions[num]);
            List<string> actionSplits = Util.splitStringInTwo(loadedScripts[parentNum].actions[num], '/');
            scriptBoxes[findBoxNum(scriptBoxes, parentNum)].GetComponent<DialogueEditorBoxScript>().addSubBox(actionSplits[0], actionSplits[1]);
            scriptBoxes[findBoxNum(scriptBoxes, parentNum)].GetComponent<DialogueEditorBoxScript>().passData(null, null, -1, -1, null, null, "Actions: " + loadedScripts[parentNum].actions.Count, -1, -1);
            mainText.text = "Duplicated action " + num + "!";
        }
    }

    /// <summary>
    /// Checks for repeated non-empty conv IDs and, only when there are none, for repeated non-empty
    /// script names, so at most one warning window is shown. Returns true when a warning was shown,
    /// leaving the exit decision to the caller.
    /// </summary>
    public bool checkForErrorBeforeExiting()
    {
        Logger.Log("running checkForErrorBeforeExiting() in DialogueScriptEditorScript!");
        bool foundError = false;
        List<string> dialogueIDList = new List<string>();
        for (int i = 0; i < loadedDialogue.Count; i++)
        {
            if (loadedDialogue[i].convID != "")
            {
                dialogueIDList.Add(loadedDialogue[i].convID);
            }
        }
        List<string> sameIDs = Util.findDuplicateStrings(dialogueIDList);
        if (sameIDs.Count > 0)
        {
            foundError = true;
            playSound("menuError");
            showExitErrorWindow("Warning: duplicate Conv IDs found!", "Multiple dialogue trees have the Conv ID " + Util.concatenateStringList(sameIDs, " ,", true) + ". This can cause errors. Exit anyway?");
        }
        else
        {
            List<string> scriptNameList = new List<string>();
            for (int i = 0; i < loadedScripts.Count; i++)
            {
                if (loadedScripts[i].scriptName != "")
                {
                    scriptNameList.Add(loadedScripts[i].scriptName);
                }
            }
            List<string> sameNames = Util.findDuplicateStrings(scriptNameList);
            if (sameNames.Count > 0)
            {
                foundError = true;
                playSound("menuError");
                showExitErrorWindow("Warning: duplicate script names found!", "Multiple scripts have the name " + Util.concatenateStringList(sameNames, " ,", true) + ". This can cause errors. Exit anyway?");
            }
        }
        Logger.Log("   foundError = " + foundError);
        return foundError;
    }

    /// <summary>
    /// Shows the warning window without setting typingWindowOpen, so camera controls stay live
    /// behind it.
    /// </summary>
    public void showExitErrorWindow(string errorTitle, string errorInfo)
    {
        Logger.Log("running showExitErrorWindow() in DialogueScriptEditorScript");
        exitErrorWindowCG.alpha = 1;
        exitErrorWindowCG.interactable = true;
        exitErrorWindowCG.blocksRaycasts = true;
        errorTitleText.text = errorTitle;
        errorInfoText.text = errorInfo;
    }

    public void hideExitErrorWindow()
    {
        Logger.Log("running hideExitErrorWindow() in DialogueScriptEditorScript");
        exitErrorWindowCG.alpha = 0;
        exitErrorWindowCG.interactable = false;
        exitErrorWindowCG.blocksRaycasts = false;
    }

    /// <summary>
    /// Closes every window and prediction list. Callers rely on the side effects: editingDialogue,
    /// editingBranch, editingScript, editingScriptBox, editingAction and editingReply end at -1 and
    /// currActionsPage at 0, while editingDialogueBox is kept. Each hide method writes its own
    /// message, so mainText is blanked last.
    /// </summary>
    private void hideWindows()
    {
        hideDeleteWindow();
        hideNewDialogueWindow();
        hideNewScriptWindow();
        hideEditScriptWindow();
        hideEditBranchWindow();
        hideEditActionWindow();
        hideEditReplyWindow();
        hidePredictions();
        mainText.text = "";
    }

    /// <summary>
    /// Each box clears its sub boxes before it is destroyed; the lists are replaced after the loop,
    /// since Unity's Destroy only takes effect at the end of the frame.
    /// </summary>
    private void clearBoxes()
    {
        for (int i = scriptBoxes.Count - 1; i > -1; i--)
        {
            scriptBoxes[i].GetComponent<DialogueEditorBoxScript>().clearSubBoxes();
            Destroy(scriptBoxes[i]);
        }
        for (int i = dialogueBoxes.Count - 1; i > -1; i--)
        {
            dialogueBoxes[i].GetComponent<DialogueEditorBoxScript>().clearSubBoxes();
            Destroy(dialogueBoxes[i]);
        }
        scriptBoxes = new List<GameObject>();
        dialogueBoxes = new List<GameObject>();
    }

    /// <summary>
    /// Maps a loaded index to a box index by asking each box whether it holds that index; returns
    /// -1 when none does, e.g. when search filters the entry out.
    /// </summary>
    private int findBoxNum(List<GameObject> boxes, int loadedPos)
    {
        for (int i = 0; i < boxes.Count; i++)
        {
            if (boxes[i].GetComponent<DialogueEditorBoxScript>().numMatch(loadedPos))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Sound is skipped when SoundManager.player is null, so the editor still runs without a sound
    /// player in the scene.
    /// </summary>
    public void playSound(string sfxName)
    {
        if (SoundManager.player != null)
        {
            SoundManager.player.playSound(sfxName, null);
        }
    }

    /// <summary>
    /// Same null guard for music.
    /// </summary>
    public void playMusic(string trackName)
    {
        if (SoundManager.player != null)
        {
            SoundManager.player.playMusic(trackName, null);
        }
    }

    /// <summary>
    /// Steps scale by 0.2 * zoomSpeed = 0.1 on x and y, refusing a step that would leave the open
    /// range 0 to 5. The snap target is rescaled to match, e.g. at scale 1.1 it becomes (-1006.5,
    /// 693).
    /// </summary>
    public void zoomIn()
    {
        float zoomAmount = 0.2f;
        Vector3 newScale = new Vector3(boxField.rectTransform.localScale.x, boxField.rectTransform.localScale.y, boxField.rectTransform.localScale.z);
        if (newScale.x + (zoomAmount * zoomSpeed) > 0 && newScale.y + (zoomAmount * zoomSpeed) > 0 && (newScale.x + (zoomAmount * zoomSpeed)) < 5 && newScale.y + (zoomAmount * zoomSpeed) < 5)
        {
            newScale.x = newScale.x + (zoomAmount * zoomSpeed);
            newScale.y = newScale.y + (zoomAmount * zoomSpeed);
            boxField.rectTransform.localScale = newScale;
            boxFieldSnapPos = boxFieldDefaultPos * boxField.rectTransform.localScale.y;
        }
    }

    /// <summary>
    /// Same as zoomIn with a step of -0.1; a step that would reach 0 or below is refused, so the
    /// scale never hits zero.
    /// </summary>
    public void zoomOut()
    {
        float zoomAmount = -0.2f;
        Vector3 newScale = new Vector3(boxField.rectTransform.localScale.x, boxField.rectTransform.localScale.y, boxField.rectTransform.localScale.z);
        if (newScale.x + (zoomAmount * zoomSpeed) > 0 && newScale.y + (zoomAmount * zoomSpeed) > 0 && (newScale.x + (zoomAmount * zoomSpeed)) < 5 && newScale.y + (zoomAmount * zoomSpeed) < 5)
        {
            newScale.x = newScale.x + (zoomAmount * zoomSpeed);
            newScale.y = newScale.y + (zoomAmount * zoomSpeed);
            boxField.rectTransform.localScale = newScale;
            boxFieldSnapPos = boxFieldDefaultPos * boxField.rectTransform.localScale.y;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Two modes: with no typing window it handles zoom, pan decay, drag and keyboard panning
        // and snap-back; with one open it handles only Tab cycling. Both need isActive.
        if (typingWindowOpen == false)
        {
            if (isActive)
            {
                if (Input.GetButton("+") == true && plusButtonPressed == false)
                {
                    Logger.Log("   + press detected!");
                    plusButtonPressed = true;
                }
                if (Input.GetButtonUp("+") == true && plusButtonPressed == true)
                {
                    Logger.Log("   + release detected!");
                    plusButtonPressed = false;
                    zoomIn();
                }
                if (Input.GetButton("-") == true && minusButtonPressed == false)
                {
                    Logger.Log("   - press detected!");
                    minusButtonPressed = true;
                }
                if (Input.GetButtonUp("-") == true && minusButtonPressed == true)
                {
                    Logger.Log("   - release detected!");
                    minusButtonPressed = false;
                    zoomOut();
                }
                // The scroll wheel zooms by its axis value times zoomSpeed within the same 0 to 5
                // limits, but leaves boxFieldSnapPos at the value from the last +/- zoom.
                if (Input.GetAxis("Mouse ScrollWheel") > 0f || Input.GetAxis("Mouse ScrollWheel") < 0f)
                {
                    Vector3 newScale = new Vector3(boxField.rectTransform.localScale.x, boxField.rectTransform.localScale.y, boxField.rectTransform.localScale.z);
                    if (newScale.x + (Input.GetAxis("Mouse ScrollWheel") * zoomSpeed) > 0 && newScale.y + (Input.GetAxis("Mouse ScrollWheel") * zoomSpeed) > 0 && (newScale.x + (Input.GetAxis("Mouse ScrollWheel") * zoomSpeed)) < 5 && newScale.y + (Input.GetAxis("Mouse ScrollWheel") * zoomSpeed) < 5)
                    {
                        newScale.x = newScale.x + (Input.GetAxis("Mouse ScrollWheel") * zoomSpeed);
                        newScale.y = newScale.y + (Input.GetAxis("Mouse ScrollWheel") * zoomSpeed);
                        boxField.rectTransform.localScale = newScale;
                    }
                }
                // Each frame pulls velocity 0.2 toward zero and clamps at zero, e.g. 1.0 reaches 0
                // in about five frames.
                if (vertCameraInput > 0.0f)
                {
                    vertCameraInput -= 0.2f;
                    if (vertCameraInput < 0.0f)
                    {
                        vertCameraInput = 0.0f;
                    }
                }
                else if (vertCameraInput < 0.0f)
                {
                    vertCameraInput += 0.2f;
                    if (vertCameraInput > 0.0f)
                    {
                        vertCameraInput = 0.0f;
                    }
                }
                if (horizCameraInput > 0.0f)
                {
                    horizCameraInput -= 0.2f;
                    if (horizCameraInput < 0.0f)
                    {
                        horizCameraInput = 0.0f;
                    }
                }
                else if (horizCameraInput < 0.0f)
                {
                    horizCameraInput += 0.2f;
                    if (horizCameraInput > 0.0f)
                    {
                        horizCameraInput = 0.0f;
                    }
                }

                // Dragging runs after the decay, so while the mouse moves, each frame's velocity
                // is the fresh movement; when it stops, the decayed value carries on.
                if (dragPanning)
                {
                    dragPan();
                }

                Vector2 boxFieldPos = boxField.GetComponent<RectTransform>().anchoredPosition;
                // Keyboard axes are read only when no drag or glide velocity remains, so they
                // never add to it.
                if (horizCameraInput == 0)
                {
                    horizCameraInput = Input.GetAxis("Horizontal");
                }
                if (vertCameraInput == 0)
                {
                    vertCameraInput = Input.GetAxis("Vertical");
                }
                if (horizCameraInput != 0 || vertCameraInput != 0)
                {
                    float newX = boxFieldPos.x + (horizCameraInput * cameraPanSpeed);
                    float newY = boxFieldPos.y + (vertCameraInput * cameraPanSpeed);
                    boxField.GetComponent<RectTransform>().anchoredPosition = new Vector2(newX, newY);
                }
                // Snap-back halves the gap to boxFieldSnapPos each frame, e.g. 100 units becomes
                // 50, then 25, and locks on below 1 unit after seven frames. It starts from the
                // position read before panning, so any pan this frame is overwritten.
                if (snapToDefaultPos)
                {
                    float newX = (boxFieldPos.x + boxFieldSnapPos.x) * 0.5f;
                    float newY = (boxFieldPos.y + boxFieldSnapPos.y) * 0.5f;
                    boxField.GetComponent<RectTransform>().anchoredPosition = new Vector2(newX, newY);
                    if (Vector2.Distance(boxField.GetComponent<RectTransform>().anchoredPosition, boxFieldSnapPos) < 1.0f)
                    {
                        boxField.GetComponent<RectTransform>().anchoredPosition = boxFieldSnapPos;
                        snapToDefaultPos = false;
                    }
                }
            }
        }
        else
        {
            if (isActive)
            {
                // Tab acts on release, once per press, and only while the editor is active.
                if (Input.GetKeyDown(KeyCode.Tab))
                {
                    tabPressed = true;
                }
                if (Input.GetKeyUp(KeyCode.Tab))
                {
                    if (tabPressed)
                    {
                        focusOnNextInputField();
                        tabPressed = false;
                    }
                }
            }
        }
    }
}
