using System.Collections.Generic; //so that we can use lists
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class ShopScript : MonoBehaviour
{
    public GameObject menuHolder;
    public Canvas shopCanvas; //so we can turn it on or off
    private static GameObject controller;
    private IActionBridge actionBridge;
    public GamepadMenuNavigator menusNavigator = new GamepadMenuNavigator();
    public TutorialOverlayScript tutorialOverlayScript;
    public InfoBarScript infoBarScript; //so that we can communicate with the info bar
    public CanvasGroup usersWindowCG; //so we can hide who wants any gien item
    public TextMeshProUGUI usersWindowText;
    public CanvasGroup exitYesNoWindowCG;
    public CanvasGroup confirmationYesNoWindowCG;//so we can confirm purchases of particularly pricey items
    public TextMeshProUGUI confirmationYesNoWindowText;
    public TextMeshProUGUI confirmationYesNoWindowSubtext;
    public CanvasGroup warningYesNoWindowCG;//so we can display a warning before buying something useless that we buy anyway
    public TextMeshProUGUI warningYesNoWindowText;
    public TextMeshProUGUI warningYesNoWindowSubtext;

    //Variables Loaded from the Controller
    List<List<int>> rosters; //the different party rosters
    Dictionary<int, List<Item>> commonInventories; //the different inventories
    List<LoadedCharacter> loadedCharacters; //the list of characters loaded in the save file from which this data was loaded
    List<Item> commonInventory; //current common inventory of the current roster
    List<LoadedCharacter> charactersInShop; //characters in this shop
    Dictionary<int, List<string>> whoWantsWhat = new Dictionary<int, List<string>>(); //who wants what in this shop
    List<string> allMasteries = new List<string>();

    //Other Script Variables
    private string buyingOrSelling = "Browsing";
    private string browsingCategory = "Weapons"; //the category of items currently being browsed in the shop
        private int page = 0;
        private int totalPages = 1;
        private int itemsPerPage = 27;
    public PopupSpawnerScript popupSpawner;
    public ParticleSystem2DScript particleSystem;
    public NumberPickerScript itemPagePicker;
    public Button sortButton;
    public CanvasGroup sortButtonCG;
    private List<string> sortModes = new List<string>(new string[]{ "Weapons", "Armor", "Consumables", "Misc." }); //the sorting modes in order
    private int currSortMode = 0;
    public GameObject categoryIndicator;
    public Button invButton1;
    public Button invButton2;
    public Button invButton3;
    public Button invButton4;
    public Button invButton5;
    public Button invButton6;
    public Button invButton7;
    public Button invButton8;
    public Button invButton9;
    public Button invButton10;
    public Button invButton11;
    public Button invButton12;
    public Button invButton13;
    public Button invButton14;
    public Button invButton15;
    public Button invButton16;
    public Button invButton17;
    public Button invButton18;
    public Button invButton19;
    public Button invButton20;
    public Button invButton21;
    public Button invButton22;
    public Button invButton23;
    public Button invButton24;
    public Button invButton25;
    public Button invButton26;
    public Button invButton27;
    private List<Button> invButtons = new List<Button>(); //so we can use indexes with these buttons
    public TextMeshProUGUI browsingText;
    public TextMeshProUGUI noItemText;

    //Actual Shop Data
    ShopData shopData;
    List<Item> weaponsForSale;
    List<Item> armorForSale;
    List<Item> consumablesForSale;
    List<Item> miscForSale;
    List<Item> foodForSale;
    Dictionary<int, int> sellingPrices; //if we're selling, this is the price we sell each item in "commonInventory" for, mapped by its itemID

    //Other Purchase Variables
        private Item aboutToBuy = null;
        private int itemNum = -1;

    public void passData(GameObject controllerInstance)
    {
        // The controller is static and set only once, so later calls keep the first controller;
        // each instance still takes its action bridge from it.
        if(controller == null) //we don't want to erase its data by accident
        {
            controller = controllerInstance;
        }
        actionBridge = controller.GetComponent<IActionBridge>();
    }

    public void setupShopScene()
    {
        Logger.Log("running setupShopScene() in ShopScript");
        
        //activate the canvas so it covers the whole screen
        noItemText.text = ""; //it's already assigned properly, we just have to hide it
        shopCanvas.gameObject.SetActive(true);
        shopCanvas.enabled = true; //it should already be reset by this point
        
        populateInvButtonList();
        configureInvButtons();
        hideExitYesNoScreen(); //we don't want it active, it's just a static variable in the Inspector
        
        //assign the page arrows
        itemPagePicker.passData(0, "0-" + totalPages.ToString(), 1, "Next", "Prev.");
        // totalPages holds the last page index, so 0 means a single page. The value comes from the
        // previous configureInvButtons call, which runs just above.
        if(totalPages == 0){ itemPagePicker.hide(); } //if there is only one page, don't give the user the option to view a page that does not exist
            
        //set up the sort button
        sortButton.GetComponent<ButtonGenericScript>().passData("Sort", "Sort mode: " + sortModes[currSortMode]);
        
        menuHolder.GetComponent<MenuHolderScript>().playAppearAnim();
        
    }
    
    public void hideShop()
    {
        menuHolder.GetComponent<MenuHolderScript>().playDisappearAnim();
    }
    
    public void showTutorialOverlay()
    {
        tutorialOverlayScript.show();
    }
    
    public void hideTutorialOverlay()
    {
        tutorialOverlayScript.hide();
    }
    
    
    void populateInvButtonList()
    {
        // The list is filled only once, so calling setup again does not add duplicate buttons. Its
        // order maps index i to "ItemBtn" + (i+1).
        if(invButtons.Count == 0)
        {
            invButtons.Add(invButton1);
            invButtons.Add(invButton2);
            invButtons.Add(invButton3);
            invButtons.Add(invButton4);
            invButtons.Add(invButton5);
            invButtons.Add(invButton6);
            invButtons.Add(invButton7);
            invButtons.Add(invButton8);
            invButtons.Add(invButton9);
            invButtons.Add(invButton10);
            invButtons.Add(invButton11);
            invButtons.Add(invButton12);
            invButtons.Add(invButton13);
            invButtons.Add(invButton14);
            invButtons.Add(invButton15);
            invButtons.Add(invButton16);
            invButtons.Add(invButton17);
            invButtons.Add(invButton18);
            invButtons.Add(invButton19);
            invButtons.Add(invButton20);
            invButtons.Add(invButton21);
            invButtons.Add(invButton22);
            invButtons.Add(invButton23);
            invButtons.Add(invButton24);
            invButtons.Add(invButton25);
            invButtons.Add(invButton26);
            invButtons.Add(invButton27);
        }
    }


    
    //--- Shop Data Management ---
    
    void loadGameData(int fromSlot)
    {
        Logger.Log("running loadGameData() in ShopScript");
        
        //get the data!
        SavedGame fromData = SaveLoad.loadGame(fromSlot, false, "");

        //get the rosters
        Util.rosters = fromData.deserializeRosters();
        
        //get the inventories
        commonInventories = fromData.deserializeCommonInventories();
        Logger.Log("   loaded " + commonInventories.Count.ToString() + " common inventories");
        
        // TryGetValue leaves commonInventory null when the current roster has no inventory. The
        // fallback below then replaces it with an empty list.
        commonInventories.TryGetValue(Util.currRoster, out commonInventory);
        if(commonInventory == null){ commonInventory = new List<Item>(); } //safety
        
        //get the characters
        loadedCharacters = new List<LoadedCharacter>();
        for(int i = 0; i < fromData.savedCharacters.Count; i++)
        {
            LoadedCharacter newLC = new LoadedCharacter();
            newLC.convert(fromData.savedCharacters[i]);
            loadedCharacters.Add(newLC);
            Logger.Log("   loaded " + newLC.category + " " + newLC.getName() + " the " + newLC.charClass);
        }
    }
    
    public List<Item> getCommonInventory()
    {
        return commonInventory;
    }

    public List<LoadedCharacter> getLoadedCharacters()
    {
        return loadedCharacters;
    }

    public void updateCommonInventory(List<Item> commonInv)
    {
        Logger.Log("running updateCommonInventory() in ShopScript; sent over " + commonInv.Count.ToString() + " reserve supplies");
        commonInventory = commonInv;

        // Only the selling view lists commonInventory, so only it needs the buttons rebuilt.
        if(buyingOrSelling == "Selling") //selling has a live update, so we just need to redo the buttons
            configureInvButtons();
    }
    
    public void updateLoadedCharacters(List<LoadedCharacter> _loadedCharacters) //called by the controller when it loads in the characters that we saved earlier
    {
        loadedCharacters = _loadedCharacters;

        //handle characters in this shop
        charactersInShop = new List<LoadedCharacter>();
        if(loadedCharacters != null) //for safety purposes
        {
            Logger.Log("running updateLoadedCharacters() in ShopScript; picking out charactersInShop from " + loadedCharacters.Count.ToString() + " loadedCharacters");
            for(int i = 0; i < loadedCharacters.Count; i++)
            {
                // Only characters whose ID is in the current roster count toward masteries and
                // who-wants-what.
                if(Util.isIDInRoster(Util.rosters[Util.currRoster], loadedCharacters[i].uniqueID)) //it's one of ours!
                    charactersInShop.Add(loadedCharacters[i]);
            }
        }
        
        updateMasteries();
        setWhoWantsWhat(); //counts only characters in this shop
    }

    void updateMasteries() //recalculate what masteries the characters in the shop have
    {
        allMasteries = new List<string>();
        for(int i = 0; i < charactersInShop.Count; i++)
        {
            allMasteries = Util.combineStringLists(allMasteries, charactersInShop[i].masteries);
        }
        allMasteries = Util.cullDuplicateStrings(allMasteries);
        Logger.Log("   ~ combined distinct masteries of the " + charactersInShop.Count.ToString() + " characters in the shop: " + allMasteries.Count.ToString());
        Logger.Log("   ~ final allMasteries list: " + Util.concatenateStringList(allMasteries, ", "));
    }
    
    
    
    public void changeBrowsingCategory(string categoryName) //when the user picks to browse a different item category
    {
        Logger.Log("running changeBrowsingCategory() in ShopScript; categoryName = " + categoryName);
        actionBridge.resetTimeOutTimer();

        playSound("woodKnock");
        if(categoryName == "Selling") //switch over to "Selling" mode; browse your own supply on offer
        {
            buyingOrSelling = categoryName;
            browsingCategory = "Your Items"; //little snippet of fun flavor text
        }
        else //switch back to "Browsing" mode; browse varieties of gear for sale
        {
            buyingOrSelling = "Browsing";
            browsingCategory = categoryName;
        }
        // Switching category goes back to page 0, so an old page index cannot point past the new
        // list.
        page = 0;

        configureInvButtons();
        
        //set up the page arrows
        itemPagePicker.passData(0, "0-" + totalPages.ToString(), 1, "Next", "Prev.");
        // This uses the totalPages that configureInvButtons computed for the new category a few
        // lines above, so the page picker matches the newly shown list.
        if(totalPages == 0){ itemPagePicker.hide(); } //if there is only one page, don't give the user the option to view a page that does not exist
        
        browsingText.text = buyingOrSelling + " " + browsingCategory;
        if(buyingOrSelling == "Browsing")
        {
            if(browsingCategory == "Weapons"){ categoryIndicator.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -50); }
            else if(browsingCategory == "Armor"){ categoryIndicator.GetComponent<RectTransform>().anchoredPosition = new Vector2(50, -50); }
            else if(browsingCategory == "Misc."){ categoryIndicator.GetComponent<RectTransform>().anchoredPosition = new Vector2(100, -50); }
            else if(browsingCategory == "Consumables"){ categoryIndicator.GetComponent<RectTransform>().anchoredPosition = new Vector2(150, -50); }
            else if(browsingCategory == "Food"){ categoryIndicator.GetComponent<RectTransform>().anchoredPosition = new Vector2(200, -50); }
        }
        else //you're selling
        {
            categoryIndicator.GetComponent<RectTransform>().anchoredPosition = new Vector2(280, -50);
        }
    }

    int getPrice(Item item)
    {
        int toReturn = -1;
        if(buyingOrSelling == "Selling")
        {
            // A missing selling price gives -1. Prices exist only after configureInvButtons has
            // run in selling mode.
            if(sellingPrices.ContainsKey(item.itemID))
                toReturn = sellingPrices[item.itemID];
        }
        else
            toReturn = item.value;

        return toReturn;
    }

    public void displayPrice(Item item)
    {
        showUsersWindow(item.itemID);
        actionBridge.resetTimeOutTimer();
    }

    public void removePrice()
    {
        hideUsersWindow();
    }

    public void confirmBeforePurchase(Item item, int num) //gives the user a chance to back out before spending a certain amount of money
    {
        actionBridge.resetTimeOutTimer();

        // In selling mode there is no confirmation step, and the sale goes straight through buy().
        if(buyingOrSelling != "Selling") //Currently Buying
        {
            confirmationYesNoWindowCG.alpha = 1;
            confirmationYesNoWindowCG.interactable = true;
            confirmationYesNoWindowCG.blocksRaycasts = true;
            if(menusNavigator != null)
                menusNavigator.switchToMenu("Confirm Buy YesNo Menu");
            else
                Logger.Log("ERROR: menusNavigator is null, cannot switch to Confirm Buy YesNo Menu!");

            confirmationYesNoWindowText.text = "Buying " + item.itemName + " for " + item.value.ToString() + " aura.";
            if(browsingCategory == "Food")
                confirmationYesNoWindowSubtext.text = "It will appear in your food counter in the top-left. Proceed?";
            else
                confirmationYesNoWindowSubtext.text = "It will appear in your supplies on the right. Proceed?";

            // The pending item and index wait here until proceedFromConfirmation or
            // proceedFromWarning hands them to buy().
            aboutToBuy = item; itemNum = num;
        }
        else //Selling
        {
            buy(item, num);
        }
    }

    public void hideConfirmationYesNoWindow()
    {
        confirmationYesNoWindowCG.alpha = 0;
        confirmationYesNoWindowCG.interactable = false;
        confirmationYesNoWindowCG.blocksRaycasts = false;
    }

    public void proceedFromConfirmation()
    {
        buy(aboutToBuy, itemNum);
        hideConfirmationYesNoWindow();
    }

    public void warnBeforePurchase(Item item, int num) //warns the user before spending a certain amount of money on a particular item
    {
        actionBridge.resetTimeOutTimer();

        if(buyingOrSelling != "Selling") //Currently Buying
        {
            warningYesNoWindowCG.alpha = 1;
            warningYesNoWindowCG.interactable = true;
            warningYesNoWindowCG.blocksRaycasts = true;
            if(menusNavigator != null)
                menusNavigator.switchToMenu("Warning YesNo Menu");
            else
                Logger.Log("ERROR: menusNavigator is null, cannot switch to Warning YesNo Menu!");

            warningYesNoWindowText.text = "<b>Wait!</b> Are you <i>sure?</i>";
            warningYesNoWindowSubtext.text = "None of your characters currently has the mastery needed to use " + item.itemName + "!";

            aboutToBuy = item; itemNum = num;
        }
        else //Selling
        {
            buy(item, num);
        }
    }

    public void hideWarningYesNoWindow()
    {
        warningYesNoWindowCG.alpha = 0;
        warningYesNoWindowCG.interactable = false;
        warningYesNoWindowCG.blocksRaycasts = false;
    }

    public void proceedFromWarning()
    {
        buy(aboutToBuy, itemNum);
        hideWarningYesNoWindow();
    }


    public bool buy(Item item, int num)
    {
        actionBridge.resetTimeOutTimer();
        bool returnVal = false;

        Logger.Log("running buy() in ShopScript; item = " + item.itemName);
        if(buyingOrSelling != "Selling")
        {
            if(Util.hasEnoughAura(item.value))
            {
                //BUY THE ITEM!
                playSound("Coins");
                Util.setAura("-", item.value);
                
                //set up the successful buying dialogue
                string buyMsg = "Got " + item.itemName + "!";
                
                //actually transfer the item into the common inventory
                if(browsingCategory != "Food")
                {
                    // This changes the shop's own stock entry before it is cloned into the
                    // inventory, so the copy starts out unseen.
                    item.seenYet = false; //it's unseen to the characters, but only by default for a new shop! finding it later in someone else's shop doesn't count 
                    Item newItem = Util.cloneItem(item, true);
                    commonInventory.Add(newItem);
                    Logger.Log("   commonInventory = " + Util.concatenateItemsList(commonInventory, ",", false) + "; items within = " + commonInventory.Count.ToString());
                    sparklesAnim();
                }
                else
                {
                    Util.setFood("+", item.maxUses);
                    infoBarScript.changeFoodText(Util.getAppetite(loadedCharacters, Util.currRoster));
                    infoBarScript.foodSparklesAnim();
                }
                
                //visual/audio effects
                infoBarScript.changeAuraText(Util.getPayroll(loadedCharacters, Util.currRoster));
                infoBarScript.coinFountainAnim();

                //Get rid of the unique item we bought (if it is a unique item that one can buy!)
                if(item.canSellOut)
                {
                    Logger.Log("     removing item from its stock category!");
                    if(browsingCategory == "Weapons")
                        weaponsForSale = Util.cullItemFromList(weaponsForSale, item);
                    else if(browsingCategory == "Armor")
                        armorForSale = Util.cullItemFromList(armorForSale, item);
                    else if(browsingCategory == "Misc.")
                        miscForSale = Util.cullItemFromList(miscForSale, item);
                    else if(browsingCategory == "Consumables")
                        consumablesForSale = Util.cullItemFromList(consumablesForSale, item);
                    else if(browsingCategory == "Food")
                        foodForSale = Util.cullItemFromList(foodForSale, item);
                }
                // The buttons are rebuilt after the aura is spent and the stock is culled, so
                // red-outs and the list reflect the new state.
                configureInvButtons();
                
                //reset these variables after purchase
                aboutToBuy = null; itemNum = -1;

                popupSpawner.queue(buyMsg, "PopupText", "yellow", 0, 0);
                popupSpawner.startCounter();
                browsingText.text = buyMsg;
                returnVal = true;
            }
            else
            {
                //cannot buy the item!
                playSound("menuError");
                browsingText.text = "Not enough aura!";
            }
        }
        else
        {
            Logger.Log("   wait a second--we're actually selling!");

            if(sellingPrices.ContainsKey(item.itemID))
            {
                int salePrice = sellingPrices[item.itemID];
                //configure visual/audio stuff
                playSound("Coins");
                Util.setAura("+", salePrice);
                infoBarScript.setAuraText(Util.getPayroll(loadedCharacters, Util.currRoster));
                infoBarScript.auraSparklesAnim();

                //set up sold dialogue
                string sellMsg = "Sold " + item.itemName + "!";
                popupSpawner.queue(sellMsg, "PopupText", "yellow", 0, 0);
                popupSpawner.startCounter();

                // The sale removes the item from commonInventory by reference culling. The price
                // was found by itemID from the cloned display list.
                commonInventory = Util.cullItemFromList(commonInventory, item);
                configureInvButtons();
            }
        }

        return returnVal; //whether or not the purchase was successful
    }
    
    public void sparklesAnim()
    {
        Particle2DSpawnData particleSpawnData = new Particle2DSpawnData();
        particleSpawnData.usePreset("SparkleBurst");
        particleSystem.passData(new List<Particle2DSpawnData>(){ particleSpawnData }, 1);
        particleSystem.startSystem();
    }





    //--- Inventory Item Select Functions ---

    public void incrementItemPage()
    {
        actionBridge.resetTimeOutTimer();

        page = itemPagePicker.getValue();
        
        Logger.Log("running incrementItemPage() in ShopScript; page = " + page.ToString());
        configureInvButtons();
    }

    //--- other inventory functions ---
    
    public void setWhoWantsWhat() //loops through a category and assesses who wants each item in it in the current party
    {
        Logger.Log("running setWhoWantsWhat() in ShopScript");
        whoWantsWhat = new Dictionary<int, List<string>>();

        Logger.Log("    --- Who Wants What Weapons? ---");
        if(weaponsForSale != null)
        {
            for(int i = 0; i < weaponsForSale.Count; i++)
            {
                List<string> whoWantsIt = whoWantsThis(weaponsForSale[i]); //returns the names of those in your party who want it
                // Dictionary.Add throws if two stocked items share an itemID.
                whoWantsWhat.Add(weaponsForSale[i].itemID, whoWantsIt);
            }

            Logger.Log("    --- Who Wants What Armor? ---");
            for(int i = 0; i < armorForSale.Count; i++)
            {
                List<string> whoWantsIt = whoWantsThis(armorForSale[i]); //returns the names of those in your party who want it
                // setWhoWantsWhat checks only weaponsForSale for null, so the armor and misc lists
                // must have been created together with it, which generateItemsForSale does.
                whoWantsWhat.Add(armorForSale[i].itemID, whoWantsIt);
            }

            Logger.Log("    --- Who Wants What Misc.? ---");
            for(int i = 0; i < miscForSale.Count; i++)
            {
                List<string> whoWantsIt = whoWantsThis(miscForSale[i]); //returns the names of those in your party who want it
                whoWantsWhat.Add(miscForSale[i].itemID, whoWantsIt);
            }
        }
    }

    List<string> whoWantsThis(Item itemData)
    {
        List<string> whoCanHave = new List<string>();
        
        for(int i = 0; i < charactersInShop.Count; i++)
        {
            if(charactersInShop[i].wantsItem(itemData))
                whoCanHave.Add(charactersInShop[i].getName());
        }

        return whoCanHave;
    }

    public void showUsersWindow(int itemID)
    {
        List<string> whoWants = new List<string>();
        // TryGetValue sets whoWants to null when there is no entry, so the null check below is
        // needed.
        whoWantsWhat.TryGetValue(itemID, out whoWants);
        
        if(whoWants != null && whoWants.Count > 0 && buyingOrSelling == "Browsing" && browsingCategory != "Food" && browsingCategory != "Consumables")
        {
            usersWindowCG.alpha = 1;
            usersWindowCG.interactable = true;
            usersWindowCG.blocksRaycasts = true;
            usersWindowText.text = Util.concatenateStringList(whoWants, ", ", true, 0);
        }
    }

    public void hideUsersWindow()
    {
        usersWindowCG.alpha = 0;
        usersWindowCG.interactable = false;
        usersWindowCG.blocksRaycasts = false;
        usersWindowText.text = "No one.";
    }

    public void forceUpdate()
    {
        configureInvButtons();
    }
    
    void configureInvButtons() //sets which items appear on which buttons at what pages
    {
        Logger.Log("running configureInvButtons() in ShopScript; buyingOrSelling = " + buyingOrSelling + ", browsingCategory = " + browsingCategory);
        noItemText.text = "";

        List<Item> displayItems = new List<Item>();
        //Figure out which items to display in the buttons
            //first, take the proper items out, either from your common inventory or from the shop's stock (including aura-coloring them)
        if(buyingOrSelling == "Selling")
        {
            for(int i = 0; i < commonInventory.Count; i++)
            {
                // displayItems is built from clones, while selling culls the original entry from
                // commonInventory by item. The sale price is looked up by itemID.
                if(commonInventory[i].sellable && commonInventory[i].useableWith != "Quest") //only sell reserve supplies not marked with "Not for Sale" and not bolded
                {
                    // The items are cloned here, so this list and commonInventory never share
                    // objects. Changing a displayed entry does not change the party's supplies.
                    displayItems.Add(Util.cloneItem(commonInventory[i], false)); //clone the items, or else their use counters will modify each other
                }
            }

            if(displayItems.Count == 0)
                noItemText.text = "You have no items to sell.";

            sellingPrices = new Dictionary<int, int>();
            float salePricePercent = shopData.baseSalePricePercent / 100.0f;
            Logger.Log("  Sale price proportion for this shop: " + salePricePercent.ToString());
            for(int i = 0; i < displayItems.Count; i++)
            {
                // The sale price is the item's value scaled by the shop's sale percent and then by
                // the fraction of uses left. Example: value 40, baseSalePricePercent 50, 3 of 4
                // uses left gives 40 × 0.5 × 0.75 = 15. Items with maxUses 0 skip the use scaling.
                float sellingPrice = salePricePercent * displayItems[i].value;
                
                Logger.Log("  - " + displayItems[i].itemName + " base value = " + displayItems[i].value.ToString() + "; uses left = " + displayItems[i].usesRemaining.ToString() + " / " + displayItems[i].maxUses.ToString());
                if(displayItems[i].maxUses > 0) //prevent divide by 0 in the formula below
                {
                    float currStockPercent = (float)(displayItems[i].usesRemaining) / displayItems[i].maxUses;
                    sellingPrice *= currStockPercent;
                }

                // The prices are keyed by itemID. When two sellable items share an ID, the last
                // one processed sets the price that both buttons and buy() use.
                if(!sellingPrices.ContainsKey(displayItems[i].itemID))
                    sellingPrices.Add(displayItems[i].itemID, Mathf.RoundToInt(sellingPrice));
                else //somehow re-adding an existing key - change the price!
                    sellingPrices[displayItems[i].itemID] = Mathf.RoundToInt(sellingPrice);
            }
        }
        else
        {
            if(browsingCategory == "Weapons")
                displayItems = Util.cloneListOfItems(weaponsForSale);
            else if(browsingCategory == "Armor")
                displayItems = Util.cloneListOfItems(armorForSale);
            else if(browsingCategory == "Misc.")
                displayItems = Util.cloneListOfItems(miscForSale);
            else if(browsingCategory == "Consumables")
                displayItems = Util.cloneListOfItems(consumablesForSale);
            else if(browsingCategory == "Food")
                displayItems = Util.cloneListOfItems(foodForSale);
        }
                
        // An empty list hides every button. In selling mode the "no items to sell" text set
        // earlier is kept, and only browsing sets its own message.
        if(displayItems.Count == 0) //no items? make sure nothing appears, but hide the appropriate buttons
        {
            if(buyingOrSelling == "Browsing")
                noItemText.text = "No items available in the " + browsingCategory + " category.";
            for(int i = 0; i < invButtons.Count; i++)
            {
                invButtons[i].gameObject.SetActive(false);
            }
            
            //HACK - if we're in gamepad mode, manually disable and enable the hotbar buttons, instead of relying on the controller
            if(Util.usingGamepad)
            {
                // This disables menu entries 1 to itemsPerPage by name, so the number of entries
                // in the "Shop" menu must match itemsPerPage.
                for(int i = 0; i < itemsPerPage; i++)
                {
                    menusNavigator.disableMenuElements("Shop", "ItemBtn" + (i + 1).ToString());
                }
            }
            // - end of HACK
        }
        else
        {
            noItemText.text = "";
            
            //second, pick which items appear on the buttons on the current page and grey out unusable buttons
            int startingItemIndex = page * itemsPerPage;
            for(int i = 0; i < itemsPerPage; i++)
            {
                int index = startingItemIndex + i;
                // Only the part of the current page that has items gets active buttons. Example:
                // 30 items on page 1 fills buttons 1–3 (indices 27–29) and hides the other 24.
                if(index < displayItems.Count) //you need a button for that
                    invButtons[i].gameObject.SetActive(true);
                else //the button doesn't fill another container, so shut it down!
                {
                    invButtons[i].gameObject.SetActive(false);
                    if(menusNavigator != null)
                    {
                        //disable the appropriate item in this menu (list)
                        menusNavigator.disableMenuElements("Shop", "ItemBtn" + (i + 1).ToString());
                    }
                }

                // This reads activeSelf after the branch above, so only buttons with a valid index
                // get data. That keeps displayItems[index] in range.
                if(invButtons[i].gameObject.activeSelf) //either it was already set to active, or we just activated it
                {
                    if(menusNavigator != null)
                        menusNavigator.enableMenuElements("Shop", "ItemBtn" + (i + 1).ToString());
                    
                    ItemBoxScript iBS = invButtons[i].GetComponent<ItemBoxScript>();
                        Logger.Log("   configuring inv button " + i.ToString() + " in ShopScript; displayitems[" + index.ToString() + "/" + displayItems.Count.ToString() + "] = " + displayItems[index].itemName);
                    iBS.passData(null, null, null, this, null,
                                        null, null, displayItems[index], false, false, false, false,
                                        null, -1, getPrice(displayItems[index])); //special overload for items in the shop
                        iBS.warnOnClick = false;
                    iBS.resetColor();

                    // In selling mode no red-out happens, because the player is receiving aura
                    // rather than spending it.
                    if(!Util.hasEnoughAura(displayItems[index].value) && buyingOrSelling != "Selling") //if we don't have enough money, it is red
                        iBS.redOut();
                    else if(displayItems[index].masteriesReq != null && displayItems[index].masteriesReq != "")
                    {
                        bool aTargetMatches = false;
                        // masteriesReq is a '/'-separated list, and any one listed mastery held by
                        // any character in the shop is enough. When none match, the button is
                        // grayed and clicking it brings up the warning dialog.
                        List<string> masteriesRequired = Util.splitString(displayItems[index].masteriesReq, '/');
                        for(int j = 0; j < masteriesRequired.Count; j++)
                        {
                            if(Util.isStringInList(allMasteries, masteriesRequired[j]))
                            {
                                aTargetMatches = true;
                                break;
                            }
                        }
                        if(!aTargetMatches)
                        {
                            iBS.grayOut();
                            // warnOnClick is reset to false for every button above, so only
                            // buttons that fail the mastery check raise a warning.
                            iBS.warnOnClick = true;
                        }
                    }
                }
            }
        }
        
        //calculate the number of pages
        totalPages = Mathf.FloorToInt((float)((displayItems.Count - 1) / itemsPerPage)); //pages start at 0, so we need at least 0 pages if there are 27 items - that's why the subtraction is needed
    }




	
	//--- Shop Generation Functions ---

    Item generateFoodItem(int numOfUnits, float foodPriceFloat)
    {
        Item returnItem = new Item();
            returnItem.itemName = numOfUnits.ToString() + " <sprite name=\"Food\">";
            returnItem.maxUses = numOfUnits;
            returnItem.useableWith = "Food"; //special Food category
            // The price is units × the food cost factor, rounded. Example: 5 units at a
            // foodCostPercent of 80 gives 5 × 0.8 = 4.
            returnItem.value = Mathf.RoundToInt(numOfUnits * foodPriceFloat);
            returnItem.image = "Food";

        return returnItem;
    }


    /// <summary>
    /// The order matters here: the stock is generated first, then the scene is set up from it, and
    /// only then is the tutorial shown on top.
    /// </summary>
    public void newShop(ShopData newShopData, bool shouldShowTutorial)
    {
        Logger.Log("running newShop() in ShopScript; shouldShowTutorial = " + shouldShowTutorial.ToString());
        shopData = newShopData;
        shopData.refreshPrices();

        Logger.Log("   shopData.name " + shopData.name);
        Logger.Log("   shopData.costPercent " + shopData.costPercent.ToString());
        Logger.Log("   shopData.baseSalePricePercent " + shopData.baseSalePricePercent.ToString());
        Logger.Log("   shopData.itemQuality " + shopData.itemQuality.ToString());
        Logger.Log("   shopData.qualityVariance " + shopData.qualityVariance.ToString());
        Logger.Log("   shopData.foodCostPercent " + shopData.foodCostPercent.ToString());

        generateItemsForSale();
        
        setupShopScene();
        
        if(shouldShowTutorial) //show the tutorial AFTER we have set up the actual shop!
        {
            Logger.Log("  preparing to show shop tutorial in ShopScript!");
            tutorialOverlayScript.fadeInWithDelay(1f);
            if(menusNavigator != null)
                menusNavigator.switchToMenu("Shop Tutorial Menu");
            else
                Logger.Log("ERROR: menusNavigator is null, cannot switch to Shop Tutorial Menu!");
        }
    }
    
    /// <summary>
    /// The stock lists are replaced each time, so every new shop starts from an empty stock.
    /// </summary>
    void generateItemsForSale() //this is when we produce all the stock for a particular shop
    {
        weaponsForSale = new List<Item>();
        armorForSale = new List<Item>();
        miscForSale = new List<Item>();
        consumablesForSale = new List<Item>();
        foodForSale = new List<Item>();
        
        int itemQuality = shopData.itemQuality;
        int qualityVariance = shopData.qualityVariance;
        float costOfItems = shopData.costPercent / 100.0f;

        //loop through the shop stock categories - we may have custom categories on top of the new standard ones!
        for(int i = 0; i < shopData.stock.Count; i++)
        {
            // getRandomInt(0, 100) is compared with <=, so a chance of 100 or more always stocks
            // the category, and a chance of 0 still passes when 0 is rolled.
            if(Util.getRandomInt(0, 100) <= shopData.stock[i].chance)
            {
                // A max below 1 stocks every listed name once and marks each as not selling out.
                // Any other max picks random names, which may repeat, and those can sell out after
                // one purchase.
                if(shopData.stock[i].numToPick.max < 1) //add all the items!
                {
                    Logger.Log("   generating 1 each of " + shopData.stock[i].itemNames.Count.ToString() + " items for " + shopData.stock[i].category + " stock");
                    float foodCost = shopData.foodCostPercent / 100.0f;
                    for(int j = 0; j < shopData.stock[i].itemNames.Count; j++)
                    {
                        Item newItem = null;
                        if(shopData.stock[i].category != "Food")
                        {
                            // The quality is rolled within itemQuality ± qualityVariance. Then the
                            // value is scaled by the shop's cost percent, so for example value 200
                            // at costPercent 120 becomes 240.
                            newItem = ItemGen.generateItem(shopData.stock[i].itemNames[j], shopData.stock[i].materials, Util.getRandomInt(itemQuality - qualityVariance, itemQuality + qualityVariance));
                            newItem.value = Mathf.RoundToInt(newItem.value * costOfItems);
                        }
                        else //food stock is a special case
                        {
                            int parsedInt = 0;
                            // For food, the stock name is the number of units. If it fails to
                            // parse, parsedInt stays 0 and the item has 0 units and costs 0.
                            int.TryParse(shopData.stock[i].itemNames[j], out parsedInt);
                            newItem = generateFoodItem(parsedInt, foodCost);
                        }
                        
                        // Food items always set image, so this check only filters out generated
                        // gear.
                        if(newItem.image != null) //if the generated item type exists
                        {
                            newItem.canSellOut = false;
                            addItemToStock(newItem, shopData.stock[i].category);
                        }
                    }
                }
                else //add only a random chosen amount of unique items randomly picked from the list!
                {
                    Logger.Log("   generating " + shopData.stock[i].numToPick.min.ToString() + " to " + shopData.stock[i].numToPick.max.ToString() + " of " + shopData.stock[i].category + " stock");
                    int totalToPick = shopData.stock[i].numToPick.ChooseFromRange(); //this is just a random number
                    float foodCost = shopData.foodCostPercent / 100.0f;
                    for(int j = 0; j < totalToPick; j++)
                    {
                        // The name is picked with an upper bound of itemNames.Count, which assumes
                        // getRandomInt excludes its maximum. An empty itemNames list would fail
                        // here.
                        string randomItemName = shopData.stock[i].itemNames[Util.getRandomInt(0, shopData.stock[i].itemNames.Count)]; //just an item's name - comes from the json
                        Item newItem = null; //this is the actual item that might or might not get added
                        
                        if(shopData.stock[i].category != "Food")
                        {
                            newItem = ItemGen.generateItem(randomItemName, shopData.stock[i].materials, Util.getRandomInt(itemQuality - qualityVariance, itemQuality + qualityVariance));
                            newItem.value = Mathf.RoundToInt(newItem.value * costOfItems);
                        }
                        else //food stock is a special case
                        {
                            int parsedInt = 0;
                            int.TryParse(randomItemName, out parsedInt);
                            newItem = generateFoodItem(parsedInt, foodCost);
                        }
                        
                        if(newItem.image != null)
                        {
                            newItem.canSellOut = true;
                            addItemToStock(newItem, shopData.stock[i].category);
                        }
                    }
                }
            }
        }

        // Who-wants-what is computed only for weapons, armor and misc. Consumables and food never
        // get an entry, and showUsersWindow skips those categories anyway.
        setWhoWantsWhat();
    }



    public void sort()
    {
    }
    
    
    
    void addItemToStock(Item item, string category) //sorts it into the right list based on its stock category
    {
        if(category == "Weapons")
            weaponsForSale.Add(item);
        else if(category == "Armor")
            armorForSale.Add(item);
        else if(category == "Misc.")
            miscForSale.Add(item);
        else if(category == "Consumables")
            consumablesForSale.Add(item);
        else if(category == "Food")
            foodForSale.Add(item);
    }

    void printItemsForSale() //for debugging
    {
        Logger.Log("");
        Logger.Log("Weapons for Sale:");
        for(int i = 0; i < weaponsForSale.Count; i++)
        {
            Logger.Log("  - " + weaponsForSale[i].itemName);
        }
        
        Logger.Log("");
        Logger.Log("Armor for Sale:");
        for(int i = 0; i < armorForSale.Count; i++)
        {
            Logger.Log("  - " + armorForSale[i].itemName);
        }
        
        Logger.Log("");
        Logger.Log("Consumable for Sale:");
        for(int i = 0; i < consumablesForSale.Count; i++)
        {
            Logger.Log("  - " + consumablesForSale[i].itemName);
        }
        
        Logger.Log("");
        Logger.Log("Misc. items for Sale:");
        for(int i = 0; i < miscForSale.Count; i++)
        {
            Logger.Log("  - " + miscForSale[i].itemName);
        }
    }



	// --- Other ---
    public void playSound(string soundName)
    {
        if(SoundManager.player != null)
            SoundManager.player.playSound(soundName);
    }

    public void hideExitYesNoScreen()
    {
        exitYesNoWindowCG.alpha = 0;
        exitYesNoWindowCG.interactable = false;
        exitYesNoWindowCG.blocksRaycasts = false;
    }

    public void showExitYesNoScreen()
    {
        playSound("menuClick");
            if(menusNavigator != null)
                menusNavigator.switchToMenu("Leave YesNo Menu");
            else
                Logger.Log("ERROR: menusNavigator is null, cannot switch to Leave YesNo Menu!");
        exitYesNoWindowCG.alpha = 1;
        exitYesNoWindowCG.interactable = true;
        exitYesNoWindowCG.blocksRaycasts = true;
    }
}
