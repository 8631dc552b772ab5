/*
 * Shows a cut-scene menu from MenuData. newMenu processes the menu text, lays out the buttons and
 * starts a reveal that Update advances one character per frame. Buttons are shown six to a page,
 * and a page picker drives incrementButtonsPage to lay out another page. showError replaces the
 * text for a frame-counted time, after which Update restores the default text and reveals it
 * again. The yes/no window keeps a pipe-separated script string that clickedYes hands to
 * cutSceneScript.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CutSceneMenuScript : MonoBehaviour
{
    public CutSceneScript cutSceneScript;
    public MenuHolderScript menuHolderScript;
    private GamepadMenuNavigator gamepadMenuNavigator;

    public Image darkener;
    /// <summary>
    /// Partly transparent black, used when the menu has text; the invisible colour is used when the
    /// text is empty.
    /// </summary>
    private Color darkenerDefault = new Color(0f, 0f, 0f, 0.47f);
    private Color invisible = new Color(0f, 0f, 0f, 0f);
    public TextMeshProUGUI menuText;

    /// <summary>
    /// Keeps the processed menu text so that endErrorMsg can restore it after an error message.
    /// </summary>
    private string defaultText;
    private string fullText;
    private int fullTextLength;
    private int currLength;
    private bool startAnimatingText = false;
    /// <summary>
    /// Counts frames down in Update; zero means no error message is pending.
    /// </summary>
    private int errorMsgTimer;

    public CanvasGroup canvasGroup;
    public CanvasGroup yesNoWindowCG;
    public TextMeshProUGUI yesNoWindowText;

    private MenuData menuData;
    private List<LoadedCharacter> loadedCharacters;

    public MenuButtonScript menuBtn0;
    public MenuButtonScript menuBtn1;
    public MenuButtonScript menuBtn2;
    public MenuButtonScript menuBtn3;
    public MenuButtonScript menuBtn4;
    public MenuButtonScript menuBtn5;
    /// <summary>
    /// Filled from the six button fields, so its count of six is the number of slots on each page
    /// and matches btnsPerPage.
    /// </summary>
    private List<MenuButtonScript> menuButtons = new List<MenuButtonScript>();
    private int page = 0;
    private int totalPages = 1;
    private int btnsPerPage = 6;
    public NumberPickerScript pagePicker;

    // Start is called before the first frame update
    void Start()
    {
        populateButtonList();
    }

    /// <summary>
    /// The empty check stops Start and newMenu from adding the buttons twice, since newMenu may be
    /// called before Start runs.
    /// </summary>
    void populateButtonList()
    {
        if (menuButtons.Count == 0)
        {
            menuButtons.Add(menuBtn0);
            menuButtons.Add(menuBtn1);
            menuButtons.Add(menuBtn2);
            menuButtons.Add(menuBtn3);
            menuButtons.Add(menuBtn4);
            menuButtons.Add(menuBtn5);
        }
    }

    public void newMenu(MenuData _menuData, List<LoadedCharacter> _loadedCharacters, GamepadMenuNavigator _gamepadMenuNavigator)
    {
        menuData = _menuData;
        loadedCharacters = _loadedCharacters;
        page = 0;
        // The picker is hidden first; configureMenuButtons shows it again only when there is more
        // than one page.
        pagePicker.hide();
        populateButtonList();
        fullText = Util.processText(menuData.text, new DialogueInfo(), false, loadedCharacters, false);
        defaultText = fullText;
        menuText.text = fullText;
        fullTextLength = menuText.text.Length;
        gamepadMenuNavigator = _gamepadMenuNavigator;

        // Setting zero visible characters hides the text, and the flag lets Update reveal it from
        // the start.
        currLength = 0;
        menuText.maxVisibleCharacters = currLength;
        startAnimatingText = true;

        // Checks the raw text, not the processed text.
        if (menuData.text == "")
        {
            darkener.color = invisible;
        }
        else
        {
            darkener.color = darkenerDefault;
        }

        configureMenuButtons();
    }

    void configureMenuButtons()
    {
        for (int i = 0; i < menuButtons.Count; i++)
        {
            // Maps a slot to a button index, for example page 1, slot 2 gives 1 * 6 + 2 = 8.
            int currBtn = (page * btnsPerPage) + i;
            if (currBtn < menuData.buttons.Count)
            {
                menuButtons[i].passData(menuData.buttons[currBtn].name, menuData.buttons[currBtn].explanation, menuData.buttons[currBtn].runsScript, loadedCharacters);
                if (Util.usingGamepad)
                {
                    gamepadMenuNavigator.enableMenuElements("Cut Scene Menu", "Menu Button " + i);
                }

                // If any targeted warnings are triggered, apply it to the button.
                if (menuData.buttons[currBtn].warnings.Count > 0)
                {
                    // A triggered grayOut warning takes priority. The first one found is applied
                    // and yes/no warnings are skipped; otherwise the first triggered yesNo warning
                    // is used.
                    bool appliedGrayWarning = false;
                    for (int j = 0; j < menuData.buttons[currBtn].warnings.Count; j++)
                    {
                        if (menuData.buttons[currBtn].warnings[j].type == "grayOut" && menuData.buttons[currBtn].warnings[j].isTriggered(loadedCharacters))
                        {
                            menuButtons[i].grayOut(true);
                            menuButtons[i].setErrorMsg(menuData.buttons[currBtn].warnings[j].warningText);
                            appliedGrayWarning = true;
                            break;
                        }
                    }

                    if (!appliedGrayWarning)
                    {
                        for (int j = 0; j < menuData.buttons[currBtn].warnings.Count; j++)
                        {
                            if (menuData.buttons[currBtn].warnings[j].type == "yesNo" && menuData.buttons[currBtn].warnings[j].isTriggered(loadedCharacters))
                            {
                                // Our UI plan doesn't allow more than one optional checker window per script-running button.
                                menuButtons[i].setYesNoMsg(menuData.buttons[currBtn].warnings[j].warningText);
                                break;
                            }
                        }
                    }
                }

                menuButtons[i].show();
            }
            else
            {
                // Slots past the end of the list are hidden, for example 8 buttons on page 1 fills
                // two slots and hides four.
                menuButtons[i].hide();
                if (Util.usingGamepad)
                {
                    gamepadMenuNavigator.disableMenuElements("Cut Scene Menu", "Menu Button " + i);
                }
            }
        }

        // Integer division gives the index of the last page rather than a count: 6 buttons gives
        // 0, 7 gives 1 and 13 gives 2. With no buttons, -1 / 6 truncates to 0.
        totalPages = Mathf.FloorToInt((menuData.buttons.Count - 1) / btnsPerPage);
        Logger.Log("menuData.buttons.Count = " + menuData.buttons.Count + "; btnsPerPage = " + btnsPerPage + "; totalPages = " + totalPages);
        pagePicker.passData(page, "0-" + totalPages, 1, "More", "More");
        // Page 0 is the only page when totalPages is 0, so the picker is shown only for two or
        // more pages.
        if (totalPages > 0)
        {
            pagePicker.show();
        }
        else
        {
            pagePicker.hide();
        }
    }

    public void incrementButtonsPage()
    {
        // Takes the page from the picker's value instead of adding one, so any value the picker
        // holds is laid out.
        page = pagePicker.getValue();
        Logger.Log("running incrementButtonsPage() in CutSceneMenuScript; page = " + page);
        configureMenuButtons();
    }

    public void show()
    {
        menuHolderScript.playFadeInAnim();
    }

    public void hide()
    {
        menuHolderScript.playDisappearAnim();
    }

    public void showError(string errorText)
    {
        menuText.text = errorText;
        currLength = errorText.Length;
        menuText.maxVisibleCharacters = currLength;
        // For example, a 20-letter message lasts 120 + 100 = 220 frames, shown all at once.
        errorMsgTimer = 120 + errorText.Length * 5; // 120 plus number of error text letters * 5
    }

    /// <summary>
    /// Restores the default text and reveals it again from zero characters.
    /// </summary>
    void endErrorMsg()
    {
        fullText = defaultText;
        fullTextLength = fullText.Length;
        currLength = 0;
        menuText.text = fullText;
        menuText.maxVisibleCharacters = currLength;
        startAnimatingText = true;
    }

    public void showYesNoWindow(string msg, string runScriptsIfYes)
    {
        yesNoWindowText.text = msg;
        // Kept until clickedYes runs, which splits it into scripts.
        scriptsIfYes = runScriptsIfYes;
        yesNoWindowCG.alpha = 1;
        yesNoWindowCG.interactable = true;
        yesNoWindowCG.blocksRaycasts = true;
    }

    public void clickedYes()
    {
        // The window is not hidden here; that is left to hideYesNoWindow.
        List<string> scriptList = Util.splitString(scriptsIfYes, '|');
        cutSceneScript.runScripts(scriptList, new DialogueInfo());
    }

    public void hideYesNoWindow()
    {
        yesNoWindowCG.alpha = 0;
        yesNoWindowCG.interactable = false;
        yesNoWindowCG.blocksRaycasts = false;
    }

    private string scriptsIfYes;

    // Update is called once per frame
    void Update()
    {
        if (startAnimatingText)
        {
            if (currLength < fullTextLength)
            {
                // One character per frame, so the reveal speed follows the frame rate.
                currLength++;
                menuText.maxVisibleCharacters = currLength;
            }
            else
            {
                startAnimatingText = false;
            }
        }

        if (errorMsgTimer > 0)
        {
            errorMsgTimer--;
            // endErrorMsg runs once, on the frame the counter reaches zero from a positive value.
            if (errorMsgTimer == 0)
            {
                endErrorMsg();
            }
        }
    }
}
