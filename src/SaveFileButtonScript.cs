/*
 * Fills the labels of one save-slot button, either with a stored game's summary through setText or
 * with an empty-slot placeholder through clearText, and shows or hides the button's object. Start
 * sets the delete button to match shouldShowDeleteBtn, setText turns it on again under the same
 * flag, and clearText always hides it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Steamworks;



public class SaveFileButtonScript : MonoBehaviour {

    public bool shouldShowDeleteBtn;
    public TextMeshProUGUI saveFileNum;
    public TextMeshProUGUI saveCampaignName;
    public TextMeshProUGUI saveLastScene;
    public TextMeshProUGUI saveDayNum;
    public TextMeshProUGUI saveSavedTime;
    public TextMeshProUGUI saveCustomString;
    public TextMeshProUGUI saveCustomString2;
    public TextMeshProUGUI saveTurnNum;
    public GameObject deleteBtn;

    public void Start() {
        deleteBtn.SetActive(shouldShowDeleteBtn);
    }

    public void setText(string fileNum, string campaignName, string lastScene, bool isBattle, string dayNum, string savedtime, string turnNum,
        string withCustomStr="", string withCustomStr2="") {
        saveFileNum.text = fileNum;
        saveCampaignName.text = campaignName;

        // Battle saves get a dark red scene name and all other saves dark blue, using TextMeshPro
        // rich-text colour tags.
        if (isBattle) {
            saveLastScene.text = "<b><#550000>" + lastScene + "</b>";
        } else {
            saveLastScene.text = "<b><#000055>" + lastScene + "</b>";
        }

        saveDayNum.text = dayNum;
        saveSavedTime.text = savedtime;

        saveTurnNum.text = turnNum;
        saveCustomString.text = withCustomStr;
        saveCustomString2.text = withCustomStr2;

        if (shouldShowDeleteBtn) {
            deleteBtn.SetActive(true);
        }
    }

    /// <summary>
    /// The saveSavedTime label cleared here is what the save menu checks to tell an empty slot from
    /// an occupied one before warning about overwriting.
    /// </summary>
    public void clearText(string fileNum) {
        saveFileNum.text = fileNum;
        saveCampaignName.text = "Empty.";
        saveLastScene.text = "";
        saveDayNum.text = "";
        saveSavedTime.text = "";
        saveTurnNum.text = "";
        saveCustomString.text = "";
        saveCustomString2.text = "";
        deleteBtn.SetActive(false);
    }

    public void show() {
        this.gameObject.SetActive(true);
    }

    public void hide() {
        this.gameObject.SetActive(false);
    }

}
