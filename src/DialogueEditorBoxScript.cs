using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One row in the dialogue/script editor: a top-level Dialogue or Script box with its own sub-boxes
/// (branches or actions), or one of those sub-boxes, whose parentNum is set.
/// </summary>
public class DialogueEditorBoxScript : MonoBehaviour{

    private Image boxField;
    private DialogueScriptEditorScript dialogueEditor;

    private int num;
    private int parentNum = -1;
    public TextMeshProUGUI numText;
    private int boxNum;
    private int parentBoxNum;
    private string type;

    public TextMeshProUGUI topText;
    public TextMeshProUGUI subText;

    public Button upButton;
    public Button downButton;
    public Button duplicateButton;
    public Button deleteButton;
    public Button addButton;

    private float boxHeight = 105;
    private float thisX;
    private int boxFieldAnchorX;
    /// <summary>
    /// Sub-box Y positions are relative to this anchor; addSubBox adds it to each offset and the
    /// add-button placement subtracts it again.
    /// </summary>
    private int boxFieldAnchorY = -500;

    private List<GameObject> subBoxes = new List<GameObject>();

    void Start(){
        if(upButton != null){ upButton.GetComponent<ButtonGenericScript>().passData("Up", null); }
        if(downButton != null){ downButton.GetComponent<ButtonGenericScript>().passData("Down", null); }
        if(duplicateButton != null){ duplicateButton.GetComponent<ButtonGenericScript>().passData("Clone", null); }
        if(deleteButton != null){ deleteButton.GetComponent<ButtonGenericScript>().passData("Delete", null); }
    }

    //to call when trying to match the box by a num, i.e. figure out which box was clicked to reorder the dialogues/scripts
    public bool numMatch(int numToMatch){
        bool isMatch = false;
        if(num == numToMatch){
            isMatch = true;
        }
        return isMatch;
    }

    //to call when trying to match the box by a its string text, i.e. figure out which box was clicked to reorder the dialogues/scripts
    public bool idMatch(string strToMatch){
        bool isMatch = false;
        if(topText.text == strToMatch){
            isMatch = true;
        }
        return isMatch;
    }

    //to call whenever altering one of the boxes for dialogue conversations, to update properties accordingly
    public void passData(Image bgField, DialogueScriptEditorScript editorScript, int convScriptNum, int _boxNum, string boxType, 
                         string primaryTextString, string secondaryTextString, int parentNumber, int parentBoxNumber){
        if(bgField != null){ boxField = bgField; }
        if(editorScript != null){ dialogueEditor = editorScript; }
        parentNum = parentNumber;
        // Passing -1 keeps the current num; the parent's children are renumbered only when a new
        // num is actually given.
        if(convScriptNum > -1){ //-1 means there's no change or there wasn't anything to pass for this category
            num = convScriptNum; 
            if(numText != null){ numText.text = num.ToString(); }
            if(parentNum == -1){ //if this is a dialogue or a script and not a branch or action (which would have a parent convo or script)
                for(int i = subBoxes.Count - 1; i >= 0; i--){
                    // Children are told the boxNum passed in this call, which is assigned just below.
                    subBoxes[i].GetComponent<DialogueEditorBoxScript>().changeParentNum(num, _boxNum);
                }
            }
        }
        // Unlike num, these two values are always overwritten, so callers must pass real values
        // even when they mean no change.
        boxNum = _boxNum;
        parentBoxNum = parentBoxNumber;
        if(boxType != null){ type = boxType; }
        if(primaryTextString != null){ topText.text = primaryTextString; }
        if(secondaryTextString != null){ subText.text = secondaryTextString; }
        RectTransform rT = gameObject.GetComponent<RectTransform>();
        // The sub-boxes' X position is taken from this box's position at the time of the call.
        thisX = rT.anchoredPosition.x;
    }

    //called by a parent conversation/script whose number has changed and whose children need to be updated
    public void changeParentNum(int newParentNum, int newParentBoxNum){
        parentNum = newParentNum;
        parentBoxNum = newParentBoxNum;
    }

    //called by a parent conversation/script that has been deleted and whose children need to be updated
    public void decrementNum(){
        // Used when an earlier sibling is removed so the remaining numbers stay contiguous.
        num -= 1;
        if(numText != null){ numText.text = num.ToString(); }
    }
    

    //called when the relevant button is pressed for this DialogueEditorBoxScript
    public void editProperties(){
        Logger.Log("clicked " + type + " box; num " + num.ToString() 
                    + ", boxNum = " + boxNum.ToString() + "; editProperties()!");
        if(type == "Dialogue"){
            dialogueEditor.showEditDialogueWindow(num, boxNum);
        }else if(type == "Script"){
            dialogueEditor.showEditScriptWindow(num, boxNum);
        }else if(type == "SubDialogue"){
            dialogueEditor.showEditBranchWindow(parentNum, num, parentBoxNum);
        }else if(type == "SubScript"){
            dialogueEditor.showEditActionWindow(parentNum, -1, -1, num, parentBoxNum);
        }
    }

    //called when the relevant button is pressed for this DialogueEditorBoxScript
    public void deleteClicked(){
        Logger.Log("clicked " + type + " delete; num " + num.ToString() + ", parentNum " + parentNum.ToString() 
                    + ", parentBoxNum " + parentBoxNum.ToString() + "!");
        dialogueEditor.showDeleteWindow(type, num, parentNum, parentBoxNum);
    }

    //called when the relevant button is pressed for this DialogueEditorBoxScript, also notifies the parent
    //  DialogueEditorScript to add a new option for the relevant category (this button does nothing for sub boxes, like the buttons below it for now)
    public void addNewClicked(){
        // Only top-level boxes (parentNum -1) can add children.
        if(parentNum == -1){ //DOESN'T DO ANYTHING FOR THE SUB BOXES for now!
            Logger.Log("clicked " + type + " conv/script num " + num.ToString() + ", box num " + boxNum.ToString() + "!");
            addSubBox("", "");
            //update DialogueScriptEditorScript
            dialogueEditor.addNewClicked(type, num, boxNum);
        }
    }

    //called when the "up" or "down" button for this DialogueEditorBoxScript is clicked, passes info to DialogueEditorScript to switch two branches/scripts
    public void moveClicked(string upOrDown){
        dialogueEditor.moveActionOrBranch(type, num, parentNum, upOrDown);
    }

    //called when the "clone" button for this DialogueEditorBoxScript is clicked, probably infrequent since you can just
    //  do ctrl+c/ctrl+v in a text entry box but only in Unity editor, not in the build environment
    public void duplicateClicked(){ 
        dialogueEditor.duplicate(type, num, parentNum);
    }

    //to call when the box for a Dialogue or Script is expanded to reveal sub-boxes
    public void populateWithSubBoxes(Dialogue dialogueData, Script scriptData){
        Logger.Log("running populateWithSubBoxes() in DialogueEditorBoxScript!");
        if(type == "Dialogue" && dialogueData != null){
            if(dialogueData.branches != null){
                Logger.Log("   prepping to add " + dialogueData.branches.Count.ToString() + " branch sub-boxes");
                for(int i = 0; i < dialogueData.branches.Count; i++){
                    string tempSpeakerName = dialogueData.branches[i].speakerName;
                    string tempText = dialogueData.branches[i].text;
                    if(tempSpeakerName == null){ tempSpeakerName = ""; }
                    if(tempText == null){ tempText = ""; }
                    addSubBox(tempSpeakerName, tempText);
                }
            }
        }else if(type == "Script" && scriptData != null && scriptData.actions != null){
            Logger.Log("   prepping to add " + scriptData.actions.Count.ToString() + " action sub-boxes");
            for(int i = 0; i < scriptData.actions.Count; i++){
                // An action is stored as "top/sub"; a missing second half becomes empty text so
                // the sub-box always receives two strings.
                List<string> actionData = Util.splitStringInTwo(scriptData.actions[i], '/');
                if(actionData.Count < 2){
                    actionData.Add("");
                }
                addSubBox(actionData[0], actionData[1]);
            }
        }
    }

    //to call when the box for a Dialogue or Script is collapsed to hide sub-boxes
    public void clearSubBoxes(){
        // Destroy only takes effect at the end of the frame, so the list is replaced rather than
        // relied on to report the objects as gone.
        for(int i = subBoxes.Count - 1; i >= 0; i--){
            Destroy(subBoxes[i]);
        }
        subBoxes = new List<GameObject>();
    }

    //to call when creating a new subBox for the dialogue or script
    public void addSubBox(string topTextStr, string subTextStr){
        if(parentNum == -1){ //DOESN'T DO ANYTHING FOR THE SUB BOXES for now!
            GameObject newSubBox = null;
            if(type == "Dialogue"){
                newSubBox = Instantiate(Resources.Load("UI Objects/DialogueEditor-BranchBox"), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
            }else if(type == "Script"){
                newSubBox = Instantiate(Resources.Load("UI Objects/DialogueEditor-ActionBox"), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
            }
            if(newSubBox != null){
                // A new child's num and boxNum both equal its index, e.g. the third sub-box gets
                // 2; this relies on children being added in order.
                newSubBox.GetComponent<DialogueEditorBoxScript>().passData(boxField, dialogueEditor,
                                                                            subBoxes.Count, subBoxes.Count, "Sub" + type, 
                                                                            topTextStr, subTextStr, num, boxNum
                                                                            );
                subBoxes.Add(newSubBox);
                float newBoxX = boxFieldAnchorX + thisX;
                // Each box is placed boxHeight lower than the last, e.g. the second sub-box sits
                // at -500 - 210 = -710.
                float newBoxY = boxFieldAnchorY + (subBoxes.Count*boxHeight*-1f);
                newSubBox.transform.SetParent(boxField.transform, false);
                newSubBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(newBoxX, newBoxY);

                // The add button is placed 120 below the newest sub-box, relative to the field
                // rather than the anchor, e.g. -710 - 120 + 500 = -330.
                addButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(boxFieldAnchorX, newBoxY - 120f - boxFieldAnchorY);
            }
        }
    }

    //to call when editing a sub-box for the dialogue or script when confirmAddNewBranchWindow() or confirmAddNewReplyWindow() are called
    public void editSubBox(int subBoxNum, string topTextStr, string subTextStr){
        if(subBoxNum > -1 && subBoxNum < subBoxes.Count){
            subBoxes[subBoxNum].GetComponent<DialogueEditorBoxScript>().passData(null, null,
                                                                                    -1, -1, null,
                                                                                    topTextStr, subTextStr,
                                                                                    num, boxNum);
        }
    }

    public void deleteSubBox(int subBoxNum, string updatedSecondaryString = null){
        // Boxes below the deleted one are renumbered and moved up one slot before it is removed,
        // so indices match positions again.
        for(int i = subBoxes.Count - 1; i >= subBoxNum; i--){ //go from the bottom to the selected dialogue box and decrement the child's num properties
            if(i == subBoxNum){
                Destroy(subBoxes[i]);
                subBoxes.RemoveAt(i);
                break; //don't decrement the height any more, we already made room with what we did just now
            }else{
                subBoxes[i].GetComponent<DialogueEditorBoxScript>().decrementNum();
                float newBoxX = boxFieldAnchorX + thisX;
                float newBoxY = subBoxes[i].GetComponent<RectTransform>().anchoredPosition.y + boxHeight;
                subBoxes[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(newBoxX, newBoxY);
            }
        }
        // Matches the add-button position from addSubBox: 120 below where the last remaining
        // sub-box sits.
        addButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(boxFieldAnchorX, (subBoxes.Count*boxHeight*-1f) - 120f);

        if(updatedSecondaryString != null){
            subText.text = updatedSecondaryString;
        }
    }

}
