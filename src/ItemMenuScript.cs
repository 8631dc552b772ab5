/*
 * Shows a paged grid of 27 item buttons over a list of items supplied by passData, and sends a
 * clicked button's item to one of three editors. Start fills the buttons list from the btn fields
 * in order, so a list index equals the button number. show toggles the menu's canvas group and,
 * when opening, lays out the current page; incrementPage reads the page from the number picker and
 * lays it out again. selectItem turns a button number back into a list index with the same page
 * arithmetic, and the functionality string picks which editor gets the item.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemMenuScript : MonoBehaviour
{
    /// <summary>
    /// Compared exactly against "Copy", "Unit Inventory" and "Add To Stock" in selectItem; any
    /// other value makes clicks do nothing.
    /// </summary>
    public string functionality = "Copy";

    public CreateCharacterScript charCreatorScript;
    public MapEditorScript mapEditorScript;
    public CutSceneEditorScript cutSceneEditorScript;
    public ItemEditorScript itemEditorScript;

    public CanvasGroup menuCG;

    public ItemBoxScript btn0;
    public ItemBoxScript btn1;
    public ItemBoxScript btn2;
    public ItemBoxScript btn3;
    public ItemBoxScript btn4;
    public ItemBoxScript btn5;
    public ItemBoxScript btn6;
    public ItemBoxScript btn7;
    public ItemBoxScript btn8;
    public ItemBoxScript btn9;
    public ItemBoxScript btn10;
    public ItemBoxScript btn11;
    public ItemBoxScript btn12;
    public ItemBoxScript btn13;
    public ItemBoxScript btn14;
    public ItemBoxScript btn15;
    public ItemBoxScript btn16;
    public ItemBoxScript btn17;
    public ItemBoxScript btn18;
    public ItemBoxScript btn19;
    public ItemBoxScript btn20;
    public ItemBoxScript btn21;
    public ItemBoxScript btn22;
    public ItemBoxScript btn23;
    public ItemBoxScript btn24;
    public ItemBoxScript btn25;
    public ItemBoxScript btn26;
    
    private List<Item> items = new List<Item>();
    private List<ItemBoxScript> buttons = new List<ItemBoxScript>();

    private int totalPages = 1;
    /// <summary>
    /// Matches the 27 btn fields; configureInvButtons indexes buttons[i] up to this count, so the
    /// list must hold at least this many entries.
    /// </summary>
    private int btnsPerPage = 27;
    private int currPage;
    private float totalThings;

    public NumberPickerScript pagePicker;

    private void Start()
    {
        assignButtons();
    }
    /// <summary>
    /// Calling this again appends the same buttons a second time rather than replacing them.
    /// </summary>
    public void assignButtons()
    {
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
    public void passData(List<Item> _items)
    {
        // Keeps a reference to the caller's list, so later changes the caller makes to it show up
        // on the next layout.
        items = _items;
        totalThings = items.Count;
    }
    public void show()
    {
        // Interactable doubles as the open flag: a closed menu opens and refreshes its buttons, an
        // open one closes.
        if (!menuCG.interactable)
        {
            menuCG.alpha = 1;
            menuCG.blocksRaycasts = true;
            menuCG.interactable = true;
            configureInvButtons();
        }
        else
            hide();
    }
    public void hide()
    {
        menuCG.alpha = 0;
        menuCG.blocksRaycasts = false;
        menuCG.interactable = false;
    }
    private void configureInvButtons()
    {
        Logger.Log("running configureInvButtons() in ItemMenuScript");
        totalPages = Mathf.CeilToInt((float)(items.Count / btnsPerPage));
        pagePicker.passData(currPage, "0-" + totalPages.ToString(), 5, "Next", "Prev.");

        Logger.Log("   totalPages = " + totalPages.ToString() + "; currPage = " + currPage.ToString() + "; totalThings = " + totalThings.ToString());

        int currItem = currPage * btnsPerPage;

        for (int i = 0; i < btnsPerPage; i++)
        {
            int selNum = currItem + i;
            // Buttons past the end of the list are hidden, and only active buttons are handed an
            // item, which keeps items[selNum] in range.
            if (selNum < items.Count)
                buttons[i].gameObject.SetActive(true);
            else
                buttons[i].gameObject.SetActive(false);
            if (buttons[i].gameObject.activeSelf)
                buttons[i].GetComponent<ItemBoxScript>().passData(null, null, null, null, null, null, null, items[selNum], false, false, false, false, null, -1, -1);
        }
    }
    public void incrementPage()
    {
        // The page comes straight from the picker with no range check here.
        currPage = pagePicker.getValue();
        configureInvButtons();
    }
    public void selectItem(int btnNum)
    {
        // Example: page 1, button 3 gives 1 * 27 + 3 = 30.
        int currItem = currPage * btnsPerPage + btnNum;
        Logger.Log("running selectItem() in ItemMenuScript; btnNum = " + btnNum.ToString() +
                   ", currItem = " + currItem.ToString() + "/" + (items.Count - 1).ToString() +
                   "; functionality = " + functionality);
        if (currItem < items.Count)
        {
            // Each editor receives the result of Util.cloneItem rather than the list entry itself,
            // and a missing editor reference skips the call.
            if (functionality == "Copy")
                if (itemEditorScript != null)
                    itemEditorScript.copyItem(Util.cloneItem(items[currItem], false));
            if (functionality == "Unit Inventory")
                if (mapEditorScript != null)
                    mapEditorScript.appendItem(Util.cloneItem(items[currItem], false));
            if (functionality == "Add To Stock")
                if (cutSceneEditorScript != null)
                    cutSceneEditorScript.appendItem(Util.cloneItem(items[currItem], false));
        }
    }
}
