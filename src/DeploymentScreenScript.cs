using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Unit selection screen for one army: lists units on pages of unitButtons, tints each button
/// (green selected, red deployed, white otherwise) and forwards clicks to the BattlefieldScript.
/// </summary>
public class DeploymentScreenScript : MonoBehaviour{

    public GameObject menuHolder;
    private BattlefieldScript battlefieldScript;
    //no itemTable, deployment menu shouldn't have anything to do with items

    public Image background;
    public TextMeshProUGUI mainText;
    public TextMeshProUGUI msgText;

    public int armyNum;
    private string armyColor;

    private int rosterNum = -1;

    private List<Item> commonInventory = new List<Item>();

    private List<LoadedCharacter> unitsAvailable = new List<LoadedCharacter>();
    private List<LoadedCharacter> unitsToProtect = new List<LoadedCharacter>();

    public int unitsPerPage = 18;
    private int unitPage = 0;
    public NumberPickerScript unitPagePicker;

    /// <summary>
    /// -1 means no unit is selected; the tint helpers then match no button unless one carries that
    /// ID.
    /// </summary>
    private int selectedUnit = -1; //UniqueID of the unit for which the player is picking the deployment position on the Battlefield
    private List<int> deployedUnits = new List<int>();
    public int numDeployed = 0;

    public GamepadMenuNavigator menuNavigator;

    private List<UnitDeployButtonScript> unitButtons = new List<UnitDeployButtonScript>();
    //begin crude method of managing 18 buttons
    public UnitDeployButtonScript unitButton1;
    public UnitDeployButtonScript unitButton2;
    public UnitDeployButtonScript unitButton3;
    public UnitDeployButtonScript unitButton4;
    public UnitDeployButtonScript unitButton5;
    public UnitDeployButtonScript unitButton6;
    public UnitDeployButtonScript unitButton7;
    public UnitDeployButtonScript unitButton8;
    public UnitDeployButtonScript unitButton9;
    public UnitDeployButtonScript unitButton10;
    public UnitDeployButtonScript unitButton11;
    public UnitDeployButtonScript unitButton12;
    public UnitDeployButtonScript unitButton13;
    public UnitDeployButtonScript unitButton14;
    public UnitDeployButtonScript unitButton15;
    public UnitDeployButtonScript unitButton16;
    public UnitDeployButtonScript unitButton17;
    public UnitDeployButtonScript unitButton18;
    //end crude method


    //called when the DeploymentScreen is about to appear, to make any final updates based on new data
    public void setText(string textMain, string textMsg){
        if(textMain != null){
            mainText.text = textMain;
        }
        if(textMsg != null){
            msgText.text = textMsg;
        }
    }

    //to call when the deployment screen appears after the preceding screen has been shown (also overwrites the current values)
    public void passData(int forArmy, int usingRoster, List<LoadedCharacter> _unitsAvailable, List<LoadedCharacter> mustProtect, 
                        string _armyColor, BattlefieldScript _battlefieldScript){
        Logger.Log("running passData() in DeploymentScreenScript!");
        battlefieldScript = _battlefieldScript;

        armyNum = forArmy;
        rosterNum = usingRoster;
        unitsAvailable = _unitsAvailable;
        unitsToProtect = mustProtect;

        armyColor = _armyColor;

        //make sure we get all units in unitsToProtect shown first in the deployment list
        List<LoadedCharacter> orderedUnits = new List<LoadedCharacter>();
        // Walking backwards lets RemoveAt(i) run without skipping the next element; protected
        // units therefore end up in reverse of their original order.
        for(int i = unitsAvailable.Count - 1; i >= 0; i--){
            if(Util.isUnitInList(unitsToProtect, unitsAvailable[i].uniqueID)){
                orderedUnits.Add(unitsAvailable[i]);
                unitsAvailable.RemoveAt(i);
            }
        }
        for(int i = 0; i < unitsAvailable.Count; i++){
            orderedUnits.Add(unitsAvailable[i]);
        }
        // unitsAvailable is the caller's list, so the RemoveAt calls above also drop protected
        // units from the list the caller passed in.
        unitsAvailable = orderedUnits;

        //and configure this menu for the list of characters to deploy!
        if(unitPage * unitsPerPage >= unitsAvailable.Count){ unitPage = 0; }
        populateUnitButtonList();
        configureUnitButtons();

        //and configure the number picker to make an additional page of buttons if necessary
        if(unitsAvailable.Count < unitsPerPage){ //no second page
            unitPagePicker.hide();
        }else{//make a second page available for additional unit buttons
            // Integer division already floors here, e.g. 40 units / 18 = 2, so pages 0-2 with page
            // 2 holding units 36-39.
            int highestNum = Mathf.FloorToInt(unitsAvailable.Count/unitsPerPage);
            unitPagePicker.passData(unitPage, "0" + "-" + highestNum.ToString(), 3, "Next", "Prev.");
            unitPagePicker.show();
        }

        menuHolder.GetComponent<MenuHolderScript>().playAppearAnim();
    }

    //called when the "next/prev. page" button is pressed (on the numberPickerScript ojbect)
    public void incrementUnitPage(){
        unitPage = unitPagePicker.getValue();
        // Page changes outside the filled range are ignored and the buttons keep showing the
        // previous page, although unitPage still holds the new value.
        if(unitPage >= 0 && (unitPage * unitsPerPage) < unitsAvailable.Count){
            configureUnitButtons();
        }
    }

    public void hide(){
        menuHolder.GetComponent<MenuHolderScript>().playDisappearAnim();
    }

    private void populateUnitButtonList(){
        // The buttons are added only once, so repeated passData calls don't append the 18 fields
        // again.
        if(unitButtons.Count == 0){ //don't bother doing this unless needed
            unitButtons.Add(unitButton1);
            unitButtons.Add(unitButton2);
            unitButtons.Add(unitButton3);
            unitButtons.Add(unitButton4);
            unitButtons.Add(unitButton5);
            unitButtons.Add(unitButton6);
            unitButtons.Add(unitButton7);
            unitButtons.Add(unitButton8);
            unitButtons.Add(unitButton9);
            unitButtons.Add(unitButton10);
            unitButtons.Add(unitButton11);
            unitButtons.Add(unitButton12);
            unitButtons.Add(unitButton13);
            unitButtons.Add(unitButton14);
            unitButtons.Add(unitButton15);
            unitButtons.Add(unitButton16);
            unitButtons.Add(unitButton17);
            unitButtons.Add(unitButton18);
        }
    }

    //another crude method
    private void configureUnitButtons(){
        // Looked up once so every button receives the same screen reference to call back into.
        DeploymentScreenScript passDeploymentScreen = gameObject.GetComponent<DeploymentScreenScript>();

        for(int i = 0; i < unitButtons.Count; i++){
            // Every button is reset to white first because buttons are reused across pages and
            // calls, and an old tint would otherwise stay.
            unitButtons[i].tintBG("white"); //untint unit buttons by default, we'll re-tint as necessary

            // Maps a button slot to a unit index, e.g. page 1 slot 3 with 18 per page is unit 21.
            int unitNum = (unitPage * unitsPerPage) + i;
            if(unitNum < unitsAvailable.Count){
                Logger.Log("-  -  -  -  -  -  -");
                Logger.Log("putting unit " + unitsAvailable[unitNum].uniqueID.ToString() + ", " + unitsAvailable[unitNum].getName() 
                           + ", in unit button " + i.ToString() + " for deployment"); 
                unitButtons[i].passData(passDeploymentScreen, unitsAvailable[unitNum], armyColor, i);
                unitButtons[i].show(); //to make sure we hide all that aren't available, in case this is called after having been shown
                // Selection takes priority over the deployed tint, so a selected unit shows green
                // even if it is already in deployedUnits.
                if(selectedUnit == unitsAvailable[unitNum].uniqueID){ //if the unit hasn't currently been deployed but it IS the currently selected one
                    unitButtons[i].tintBG("green");                  
                }else if(Util.isIntInList(deployedUnits, unitsAvailable[unitNum].uniqueID)){ //if the unit HAS been deployed
                    Logger.Log("      unit unit " + unitsAvailable[unitNum].uniqueID.ToString() + ", " 
                               + unitsAvailable[unitNum].getName() + ", is deployed! tinting button " + i.ToString() + " red");
                    unitButtons[i].tintBG("red");
                }
            }else{
                unitButtons[i].hide();
            }
        }
    }

    //to call when a unit is successfully deployed from this menu
    public void deployedUnit(int uniqueID){
        // The ID is added only if absent, so deployedUnits never holds duplicates and
        // recalledUnit's single removal is enough.
        if(!Util.isIntInList(deployedUnits, uniqueID)){ deployedUnits.Add(uniqueID); }
        selectedUnit = -1;
        // Only the button currently showing this unit is tinted; a unit on another page gets its
        // red tint from configureUnitButtons when that page is shown.
        redTintUnitButton(uniqueID);
    }

    //to call when a unit is successfully retreated
    public void recalledUnit(int uniqueID){
        //remove the unit from the list of deployed units
        if(deployedUnits.Count > 0){
            for(int i = deployedUnits.Count - 1; i >= 0; i--){
                if(deployedUnits[i] == uniqueID){
                    deployedUnits.RemoveAt(i);
                    break;
                }
            }
        }
        //and clear the selection if it was this unit
        if(selectedUnit == uniqueID){ selectedUnit = -1; }

        //and reset the UnitDeployButton
        resetUnitButton(uniqueID);
    }

    //re-tints a button red in case the user opened the deployment screen after having already deployed what was in this particular button
    public void redTintUnitButton(int uniqueID){         
        // These lookups stop at the first button with a matching unitUniqueID; a unit that is not
        // on the current page matches nothing.
        for(int i = 0; i < unitButtons.Count; i++){
            if(unitButtons[i].unitUniqueID == uniqueID){
                unitButtons[i].tintBG("red");
                return;
            }
        }
    }

    public void whiteTintUnitButton(int uniqueID){
        for(int i = 0; i < unitButtons.Count; i++){
            if(unitButtons[i].unitUniqueID == uniqueID){
                unitButtons[i].tintBG("white");
                return;
            }
        }
    }

    public void resetUnitButton(int uniqueID){
        for(int i = 0; i < unitButtons.Count; i++){
            if(unitButtons[i].unitUniqueID == uniqueID){
                unitButtons[i].unitDeployed = false;
                unitButtons[i].tintBG("white");
                return;
            }
        }
    }

    //-  -  -  -  -  - 
    //functions called from a UnitDeployButtonScript object

    //This method is called when the unit is clicked from the deployment window. It untints the previously selected unit's button
    //  (white if it is not deployed, red if it is), tells the battlefieldScript which unit is being deployed
    //  and remembers the clicked unit as the selected one.
    public void clickedUnit(LoadedCharacter unitData){ 
        Logger.Log("clicked " + unitData.getName() + " in deployment window!");
        // The previously selected button is restored to red or white before the new unit is
        // remembered; clicking the same unit again leaves its tint as it is.
        if(selectedUnit != unitData.uniqueID){
            if(!Util.isIntInList(deployedUnits, selectedUnit)){
                whiteTintUnitButton(selectedUnit);
            }else{
                redTintUnitButton(selectedUnit);
            }
        }
        battlefieldScript.changeDeployingUnit(unitData);
        selectedUnit = unitData.uniqueID;
    }

    public void showCharacterScreen(LoadedCharacter unitData){
        Logger.Log("right-clicked " + unitData.getName() + " in deployment window!");
        // Equipment effects are applied before the character screen is built so that it shows the
        // current stats.
        unitData.applyEqEffects(false); //may have items that affect stats (even if no effects from items), make sure the displayed numbers are accurate!
        battlefieldScript.createCharScreen(unitData);
    }

    //to call when a unit was un-deployed through Config.cs's confirmTaskConfig() because the user said they wanted to go ahead 
    //  and erase the deployed array while editing the army 
    public void setNumDeployed(int amt){
        // numDeployed is kept separately from deployedUnits and changes only through this setter,
        // so the two can differ.
        numDeployed = amt;
        Logger.Log("numDeployed in deployment window now " + numDeployed.ToString());
    }

    public int getNumOfUnitsDeployed(){
        return numDeployed;
    }

    public int getNumOfUnitsNotDeployed(){
        Logger.Log("   numDeployed in deployment window = " + numDeployed.ToString() + ", unitsAvailable.Count = " + unitsAvailable.Count.ToString());
        // This can be negative if numDeployed exceeds the number of units passed in.
        return unitsAvailable.Count - numDeployed;
    }

    //to call if the BattlefieldScript requests the potential names for the various deployed units
    //  this method is called with the "names" mode button
    public List<string> getNamesOfDeployableUnits(){
        List<string> names = new List<string>();
        for(int i = 0; i < unitsAvailable.Count; i++){
            names.Add(unitsAvailable[i].getName());
        }
        return names;
    }

}
