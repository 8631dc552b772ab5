/*
 * Drives a paged grid of buttons that lets an editor pick a unit, a skill, or an item or skill
 * image, with the kind chosen by the buttonType string. Start collects the 15 or 27 button fields
 * into a list, and the list's size becomes the page size. showSubMenu toggles visibility; when
 * opening, configureSubMenuButtons counts the matching library entries or image names, sets up the
 * page picker and fills only the buttons that map to an entry on the current page. clickedButton
 * turns a button index back into that same entry index and hands the choice to the item or skill
 * editor, while incrementPage reads the page from the picker and redraws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SubMenuScript : MonoBehaviour
{
    public CanvasGroup subMenuCG;

    /// <summary>
    /// Selects the data source and the click behaviour. Recognised values are "Units", "Skill",
    /// "Skill VFXSFX", "Copy Skill", "Item Img" and "Skill Img"; any other value only lists names
    /// from Util.getAssetNames.
    /// </summary>
    public string buttonType;
    public string titleString;

    public TextMeshProUGUI mainText;

    public BattlefieldScript battlefieldScript;
    public CreateCharacterScript charCreatorScript;
    public ItemEditorScript itemEditorScript;
    public SkillEditorScript skillEditorScript;

    /// <summary>
    /// Used by the image types only. It holds the built-in asset names plus "Custom/"-prefixed
    /// names for PNGs found in the campaign folder, and its indexes match button positions across
    /// pages.
    /// </summary>
    List<string> imageNames = new List<string>();
    int totalPages = 1;
    /// <summary>
    /// This starting value is replaced in assignButtons by the real button count, 15 or 27.
    /// </summary>
    int btnsPerPage = 27;
    List<Button> buttons; 
    /// <summary>
    /// Placeholder unit from Util.formatNewUnitData, passed to skill buttons together with its
    /// uniqueID.
    /// </summary>
    LoadedCharacter unitData;

    public Button btn0;
    public Button btn1;
    public Button btn2;
    public Button btn3;
    public Button btn4;
    public Button btn5;
    public Button btn6;
    public Button btn7;
    public Button btn8;
    public Button btn9;
    public Button btn10;
    public Button btn11;
    public Button btn12;
    public Button btn13;
    public Button btn14;

    public Button btn15;
    public Button btn16;
    public Button btn17;
    public Button btn18;
    public Button btn19;
    public Button btn20;
    public Button btn21;
    public Button btn22;
    public Button btn23;
    public Button btn24;
    public Button btn25;
    public Button btn26;

    /// <summary>
    /// Kept between openings, so reopening the menu shows the page that was last viewed.
    /// </summary>
    private int currPage = 0;
    /// <summary>
    /// A float, so the page-count division below is not truncated to an integer.
    /// </summary>
    private float totalThings;
    public NumberPickerScript pagePicker;

    // Start is called before the first frame update
    void Start()
    {
        mainText.text = titleString;
        unitData = Util.formatNewUnitData();

        assignButtons();
    }

    public void showSubMenu()
    {
        // Acts as a toggle. Opening also rebuilds the buttons, so library changes made while the
        // menu was hidden are shown; a second call hides it.
        if (subMenuCG.interactable == false)
        {
            subMenuCG.alpha = 1f;
            subMenuCG.blocksRaycasts = true;
            subMenuCG.interactable = true;

            configureSubMenuButtons();
        }
        else { hideSubMenu(); }
    }

    public void hideSubMenu()
    {
        subMenuCG.alpha = 0f;
        subMenuCG.blocksRaycasts = false;
        subMenuCG.interactable = false;
    }

    void assignButtons()
    {
        buttons = new List<Button>();
        buttons.Add(btn0);
        buttons.Add(btn1);
        buttons.Add(btn2);
        buttons.Add(btn3);
        buttons.Add(btn4);
        buttons.Add(btn5);
        buttons.Add(btn6);
        buttons.Add(btn7);
        buttons.Add(btn8);
        buttons.Add(btn9);
        buttons.Add(btn10);
        buttons.Add(btn11);
        buttons.Add(btn12);
        buttons.Add(btn13);
        buttons.Add(btn14);


        // Only the first 15 fields are required. btn16 to btn26 are added whenever btn15 is
        // assigned, so all twelve must then be set.
        if (btn15 != null)
        {
            buttons.Add(btn15);
            buttons.Add(btn16);
            buttons.Add(btn17);
            buttons.Add(btn18);
            buttons.Add(btn19);
            buttons.Add(btn20);
            buttons.Add(btn21);
            buttons.Add(btn22);
            buttons.Add(btn23);
            buttons.Add(btn24);
            buttons.Add(btn25);
            buttons.Add(btn26);
        }

        btnsPerPage = buttons.Count;
    }

    void configureSubMenuButtons()
    {
        Logger.Log("running configureSubMenuButtons() in " + buttonType + " SubMenuScript");

        // Units and the three skill types page directly over Util's libraries; every other type
        // pages over imageNames.
        if (buttonType == "Units") { totalThings = Util.unitLibrary.Count; }
        else if (buttonType == "Skill" || buttonType == "Skill VFXSFX" || buttonType == "Copy Skill") { totalThings = Util.skillLibrary.Count; }
        else
        {
            // The list is replaced on each opening, so custom names added during an earlier
            // opening are not duplicated.
            imageNames = Util.getAssetNames(buttonType);

            // Item Images and Skill Images can pull from custom content folders too, check those as well
            if (buttonType == "Item Img" || buttonType == "Skill Img")
            {

                // For example, "Item Img" maps to the "Item Images" subfolder of the current
                // campaign's custom content path.
                string customContentPath = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/" + buttonType.Replace(" Img", " Images") + "/";
                // Backslashes become forward slashes, so this string has the same form as the path
                // prefix removed from each file name below.
                customContentPath = customContentPath.Replace("\\","/");

                if (Directory.Exists(customContentPath))
                {
                    // parse each file and add the png's to this list
                    foreach (string fileName in Directory.GetFiles(customContentPath))
                    {
                        // only add if it's a PNG
                        if (fileName.Contains(".png"))
                        {
                            Logger.Log("   Found custom png! Stripping out path from filename " + fileName);

                            // strip out the path in the string, leaving only the file name
                            string fileNameStripped = fileName.Replace(customContentPath, "").Replace(".png", "");

                            Logger.Log("   new filename: " + fileNameStripped);

                            // A file "<folder>/sword.png" is stored as "Custom/sword". The prefix
                            // marks the name so the drawing and clicking code rebuild the full
                            // path later.
                            imageNames.Add("Custom/" + fileNameStripped);
                        }
                        
                    }
                }
                else { Logger.Log("ERROR: could not find directory " + customContentPath); }
                
            }

            totalThings = imageNames.Count;
        }

        // With 30 entries and 27 buttons, 30/27 is about 1.11, which rounds up to 2 pages; zero
        // entries give 0 pages.
        totalPages = Mathf.CeilToInt(totalThings / btnsPerPage);

        // The picker receives the current page and a range string built from totalPages, for
        // example "0-2".
        pagePicker.passData(currPage, "0-" + totalPages, 5, "Next", "Prev.");
        


        // Index of the first entry on this page; with 27 buttons, page 1 starts at entry 27.
        int start = currPage * btnsPerPage;

        Logger.Log("   totalPages = " + totalPages + "; currPage = " + currPage + "; totalThings = " + totalThings);

        for (int i = 0; i < btnsPerPage; i++)
        {
            int currThing = start + i;

            Logger.Log("   configuring button " + i + "; currThing = " + currThing);

            // Buttons past the last entry are hidden. On page 1 with 30 entries, buttons 0 to 2
            // show entries 27 to 29 and buttons 3 to 26 are turned off.
            if (currThing < totalThings)
            {
                buttons[i].gameObject.SetActive(true);
            }
            else
            {
                buttons[i].gameObject.SetActive(false);
            }

            if (buttons[i].gameObject.activeSelf)
            {
                if (buttonType == "Units")
                {
                    string loadID = "";
                    // The out value is checked for null below before it is used as the button
                    // label.
                    Util.unitLibrary[currThing].TryGetValue("loadID", out loadID);
                    
                    if (loadID != null)
                    {
                        Logger.Log("      setting loadID for button " + i + ": " + loadID);
                        buttons[i].GetComponent<ButtonGenericScript>().setBtnText(loadID);
                    }
                    else { Logger.Log("ERROR: loadID for button " + i + " is null!"); }
                }
                else if (buttonType == "Skill" || buttonType == "Skill VFXSFX" || buttonType == "Copy Skill")
                {
                    // Skill buttons get the skill's name by entry index, together with the
                    // editors, this menu and the placeholder unit.
                    buttons[i].GetComponent<ButtonSkillScript>().passData(battlefieldScript, charCreatorScript, gameObject.GetComponent<SubMenuScript>(), unitData, Util.skillLibrary[currThing].skillName, unitData.uniqueID, false);
                }
                else if (buttonType == "Item Img")
                {
                    // Image buttons also use ButtonSkillScript but pass no skill name; what
                    // differs is the sprite set below.
                    buttons[i].GetComponent<ButtonSkillScript>().passData(battlefieldScript, charCreatorScript, gameObject.GetComponent<SubMenuScript>(), unitData, null, unitData.uniqueID, false);


                    string itemGraphicName = imageNames[currThing];

                    if (itemGraphicName.Contains("Custom/"))
                    {   
                        // strip out 'Custom/' from the front of the string
                        string itemGraphicName2 = itemGraphicName.Replace("Custom/", "");

                        
                        string customItemGraphicFolderPath = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/Item Images/" + itemGraphicName2 + ".png";
                        customItemGraphicFolderPath = customItemGraphicFolderPath.Replace("\\","/");

                        Logger.Log("searching for custom item graphic at " + customItemGraphicFolderPath);
    
                        if (File.Exists(customItemGraphicFolderPath))
                        {
                            Sprite originalSprite = buttons[i].GetComponent<Image>().sprite;
                            // The texture's starting size comes from the button's current sprite,
                            // but LoadImage resizes it to the PNG, so the rect below uses the
                            // loaded width and height.
                            Texture2D tex = new Texture2D(originalSprite.texture.width, originalSprite.texture.height);
                            byte[] fileData = File.ReadAllBytes(customItemGraphicFolderPath);
                            tex.LoadImage(fileData);

                            Rect rec = new Rect(0, 0, tex.width, tex.height);
 
                            buttons[i].GetComponent<Image>().sprite = Sprite.Create(tex, rec, originalSprite.pivot);
                        }
                        else 
                        {
                            Logger.Log("ERROR: file not found!");
                            // A missing custom file falls back to the item "_NotFound" icon, so
                            // the sprite from an earlier page is not left on the button.
                            buttons[i].GetComponent<Image>().sprite = Resources.Load<Sprite>("UI Sprites/Item Icons/_NotFound"); 
                        }
                    }
                    else
                    {
                        Logger.Log("item graphic " + itemGraphicName);
                        // Built-in names are loaded from Resources under "UI Sprites/Item Icons".
                        buttons[i].GetComponent<Image>().sprite = Resources.Load<Sprite>("UI Sprites/Item Icons/" + itemGraphicName);
                    }

                }
                else if (buttonType == "Skill Img")
                {
                    buttons[i].GetComponent<ButtonSkillScript>().passData(battlefieldScript, charCreatorScript, gameObject.GetComponent<SubMenuScript>(), unitData, null, unitData.uniqueID, false);
                    
                    string img = imageNames[currThing];
                    
                    Logger.Log(" - skill image " + currThing + ": " + img);

                    // Follows the same custom-image steps as items, but reads from the "Skill
                    // Images" folder and falls back to icons under "UI Sprites/Buttons Icons".
                    if (img.Contains("Custom/"))
                    {   
                        // strip out 'Custom/' from the front of the string
                        string img2 = img.Replace("Custom/", "");

                        
                        string customItemGraphicFolderPath = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/Skill Images/" + img2 + ".png";
                        customItemGraphicFolderPath = customItemGraphicFolderPath.Replace("\\","/");

                        Logger.Log("searching for custom item graphic at " + customItemGraphicFolderPath);
    
                        if (File.Exists(customItemGraphicFolderPath))
                        {
                            Sprite originalSprite = buttons[i].GetComponent<Image>().sprite;
                            Texture2D tex = new Texture2D(originalSprite.texture.width, originalSprite.texture.height);
                            byte[] fileData = File.ReadAllBytes(customItemGraphicFolderPath);
                            tex.LoadImage(fileData);

                            Rect rec = new Rect(0, 0, tex.width, tex.height);
 
                            buttons[i].GetComponent<Image>().sprite = Sprite.Create(tex, rec, originalSprite.pivot);
                        }
                        else 
                        {
                            Logger.Log("ERROR: file not found!");
                            buttons[i].GetComponent<Image>().sprite = Resources.Load<Sprite>("UI Sprites/Buttons Icons/_NotFound"); 
                        }
                    }
                    else
                    {
                        buttons[i].GetComponent<Image>().sprite = Resources.Load<Sprite>("UI Sprites/Buttons Icons/" + img);
                    }
                }
            }
        }
    }


    public void clickedButton(int num)
    {
        // Uses the same index as configureSubMenuButtons: with 27 buttons per page, button 3 on
        // page 1 gives entry 30.
        int currThing = currPage * btnsPerPage + num;

        Logger.Log("   clickedButton() " + num + "; currThing = " + currThing + "; buttonType");

        // Each branch acts and closes the menu only if its editor reference is set; otherwise the
        // click does nothing and the menu stays open.
        if (buttonType == "Skill")
        {
            if (itemEditorScript != null) 
            {
                itemEditorScript.appendSkill(Util.skillLibrary[currThing].skillName);
                hideSubMenu();
            }
        }
        else if (buttonType == "Item Img")
        {
            if (itemEditorScript != null) 
            {
                itemEditorScript.changeImageName(imageNames[currThing]);
                hideSubMenu();
            }
        }
        else if (buttonType == "Skill Img")
        {
            if (skillEditorScript != null) 
            {
                skillEditorScript.changeImageName(imageNames[currThing]);
                hideSubMenu();
            }
        }
        else if (buttonType == "Skill VFXSFX")
        {
            if (skillEditorScript != null) 
            {
                skillEditorScript.copyVFXSFX(Util.skillLibrary[currThing].soundAndFXString);
                hideSubMenu();
            }
        }
        else if (buttonType == "Copy Skill")
        {
            if (skillEditorScript != null) 
            {
                skillEditorScript.copySkill(Util.skillLibrary[currThing]);
                hideSubMenu();
            }
        }
        else if (buttonType == "Units")
        {
              // pass this data to the Skill Editor!
            if (skillEditorScript != null)
            {
                string unitToCopy = "";
                // A null loadID skips the copy, but the menu still closes.
                Util.unitLibrary[currThing].TryGetValue("loadID", out unitToCopy);
            
                if (unitToCopy != null) { skillEditorScript.chooseCreatedUnit(unitToCopy); }
                
                hideSubMenu();
            }
        }
    }

    public void incrementPage()
    {
        // The picker holds the page number itself, so this reads it rather than adding one;
        // configureSubMenuButtons then redraws that page.
        currPage = pagePicker.getValue();
        configureSubMenuButtons();
    }
}
