/*
 * Controls one numbered slot in a list of entries shown by either the dialogue script editor or
 * the cut scene editor. Its add, edit, remove and move buttons forward the slot type, slot number
 * and parent indices to whichever editor was passed in, and the dialogue editor takes precedence.
 * For the cut scene editor, only the Stock and Menu Button slot types are forwarded. A slot is
 * either closed, showing only the add button, or open, showing its two text lines and controls.
 * The open flag decides whether passData pushes new text to the labels at once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActionReplySlotScript : MonoBehaviour
{
    DialogueScriptEditorScript dialogueEditor;
    CutSceneEditorScript cutSceneEditor;

    public string slotType;
    public int slotNum;

    public bool startOpen;

    /// <summary>
    /// These hold the indices of the owning dialogue or shop and of the branch or stock entry. They
    /// stay -1 until passData sets them.
    /// </summary>
    int parentDialogueOrShop = -1;
    int parentBranchOrStock = -1;

    string topString = "";
    string subString = "";

    bool open;

    public TextMeshProUGUI typeText;
    public TextMeshProUGUI subText;
    public Button addButton;
    public Button editButton;
    public Button removeButton;
    public Button upButton;
    public Button downButton;
    public Image background;

    public void passData(DialogueScriptEditorScript editorScript, CutSceneEditorScript cutSceneEditorScript, 
                         string primaryTextString, string secondaryTextString, int parentNumber, int branchNum)
    {
        // Null arguments leave the previously stored editor references and strings unchanged, so a
        // caller can update only some of them.
        if (editorScript != null)
            dialogueEditor = editorScript;

        if(cutSceneEditorScript != null)
            cutSceneEditor = cutSceneEditorScript;

        if(primaryTextString != null)
        {
            topString = primaryTextString;

            // While the slot is closed, the text is only stored, and activateSlot copies it into
            // the labels later.
            if (open == true)
                typeText.text = topString;
        }

        if (secondaryTextString != null)
        {
            subString = secondaryTextString;

            if (open == true)
                subText.text = subString;
        }

        parentDialogueOrShop = parentNumber;
        parentBranchOrStock = branchNum;

        Logger.Log(" running passData() in ActionReplySlotScript " + slotNum + ", type " + slotType + "! topString = " + topString + ", subString = " + subString + ", parentDialogueOrShop = " + parentDialogueOrShop + ", parentBranchOrStock = " + parentBranchOrStock);
    }


    public void clickAddButton()
    {
        Logger.Log("running clickAddButton() in " + slotType + "ActionReplySlotScript " + slotNum);
        Logger.Log("parentDialogueOrShop " + parentDialogueOrShop + ", parentBranchOrStock " + parentBranchOrStock);
        // The slot is opened locally, with its stored strings shown, before the editor is
        // notified.
        activateSlot();

        if (dialogueEditor != null)
            dialogueEditor.addActionReplySlot(slotType, slotNum, parentDialogueOrShop, parentBranchOrStock);
        else if(cutSceneEditor != null)
        {
            if(slotType == "Stock")
                cutSceneEditor.addStockSlot(slotType, slotNum, parentDialogueOrShop);
            else if (slotType == "Menu Button")
                cutSceneEditor.addMenuButtonSlot(slotType, slotNum, parentDialogueOrShop);
        }
                
    }

    public void clickEditButton()
    {
        Logger.Log("running clickEditButton() in " + slotType + "ActionReplySlotScript " + slotNum);

        if (dialogueEditor != null)
            dialogueEditor.editActionReplySlot(slotType, slotNum, parentDialogueOrShop, parentBranchOrStock);
        else if (cutSceneEditor != null)
        {
            if (slotType == "Stock")
                cutSceneEditor.editStockSlot(slotType, slotNum, parentDialogueOrShop);
            else if (slotType == "Menu Button")
                cutSceneEditor.editMenuButtonSlot(slotType, slotNum, parentDialogueOrShop);
        }
    }

    public void clickRemoveButton()
    {
        Logger.Log("running clickRemoveButton() in " + slotType + "ActionReplySlotScript " + slotNum);

        // The slot returns to its add-only state before the editor is asked to remove the entry.
        showAddButton();

        if (dialogueEditor != null)
            dialogueEditor.removeActionReplySlot(slotType, slotNum, parentDialogueOrShop, parentBranchOrStock);
        else if (cutSceneEditor != null)
        {
            if (slotType == "Stock")
                cutSceneEditor.removeStockSlot(slotType, slotNum, parentDialogueOrShop);
            else if (slotType == "Menu Button")
                cutSceneEditor.removeMenuButtonSlot(slotType, slotNum, parentDialogueOrShop);
        }
    }

    public void clickMoveButton(string upOrDown)
    {
        if (dialogueEditor != null)
            dialogueEditor.moveActionReplySlot(slotType, slotNum, parentDialogueOrShop, parentBranchOrStock, upOrDown);
        else if (cutSceneEditor != null)
        {
            // The cut scene move calls receive only the slot number and direction, not the parent
            // index.
            if (slotType == "Stock")
                cutSceneEditor.moveStockSlot(slotNum, upOrDown);
            else if (slotType == "Menu Button")
                cutSceneEditor.moveMenuButtonSlot(slotNum, upOrDown);
        }
    }

    public void activateSlot()
    {
        Logger.Log("running activateSlot() in " + slotType + "ActionReplySlotScript " + slotNum + "; startOpen = " + startOpen);
     
        addButton.gameObject.SetActive(false);
        background.gameObject.SetActive(true);
        editButton.gameObject.SetActive(true);

        // Slots marked startOpen cannot be removed, so their remove button stays hidden while
        // every other control is shown.
        if (startOpen == false)
            removeButton.gameObject.SetActive(true);
        else
            removeButton.gameObject.SetActive(false);

        upButton.gameObject.SetActive(true);
        downButton.gameObject.SetActive(true);

        typeText.text = topString;
        subText.text = subString;

        open = true;
    }

    public void showAddButton()
    {
        addButton.gameObject.SetActive(true);
        background.gameObject.SetActive(false);
        editButton.gameObject.SetActive(false);
        removeButton.gameObject.SetActive(false);
        upButton.gameObject.SetActive(false);
        downButton.gameObject.SetActive(false);

        typeText.text = "";
        subText.text = "";

        open = false;
    }

    public void resetSelf()
    {
        Logger.Log("running resetSelf() in " + slotType + " ActionReplySlotScript " + slotNum + "; startOpen = " + startOpen);

        // The text is wiped first, so a startOpen slot reopens with blank labels while any other
        // slot drops back to add-only.
        clearSlotData();

        if (startOpen == false)
            showAddButton();
        else
            activateSlot();
    }

    public void hide()
    {
        // Unlike showAddButton, hide leaves even the add button inactive and also clears the
        // stored strings.
        addButton.gameObject.SetActive(false);
        background.gameObject.SetActive(false);
        editButton.gameObject.SetActive(false);
        removeButton.gameObject.SetActive(false);
        upButton.gameObject.SetActive(false);
        downButton.gameObject.SetActive(false);

        clearSlotData();

        open = false;
    }

    /// <summary>
    /// Only the labels and the stored strings are cleared. The open flag, the parent indices and
    /// button visibility are left as they are.
    /// </summary>
    public void clearSlotData()
    {
        typeText.text = "";
        subText.text = "";

        topString = "";
        subString = "";
    }
}
