/*
 * Drives the in-game reference browser. On Start it loads records from an XML resource into a
 * Reference tree, grouping each record under a top-level topic named by its type, then fills a
 * page of fourteen topic buttons. Clicking a topic pushes it onto the Reference trail and pushes
 * the current page onto pageHistory. It then redraws the buttons with that topic's subtopics and
 * shows the topic's description panel; going back pops both. currPage, pageHistory and the trail
 * move together, so back returns to the page the user left.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ReferenceScreenScript : MonoBehaviour
{
    public CanvasGroup referenceScreenCG;
    public CanvasGroup describerCG;
    public CanvasGroup backButtonCG;

    /// <summary>
    /// Owns the whole topic tree and the navigation trail; updateTopicButtons and updateDescriber
    /// both read its current topic from here.
    /// </summary>
    public Reference reference = new Reference();

    /// <summary>
    /// Descriptions for the top-level categories, keyed by the exact type string used in the XML.
    /// They are filled before loading so that new categories can pick them up.
    /// </summary>
    private Dictionary<string, string> topLevelDescs = new Dictionary<string, string>();

    public LoadXML loadXML;

    private bool filledReference = false;

    public TextMeshProUGUI categoryText;

    public TextMeshProUGUI describerTopicText;
    public TextMeshProUGUI describerDescText;
    public TextMeshProUGUI describerParamsText;

    /// <summary>
    /// The on-screen button slots, gathered into topicBtns by addTopicButtons. Each page index is
    /// multiplied by btnsPerPage, so this slot count and btnsPerPage together decide which topics a
    /// page shows.
    /// </summary>
    public RefTopicScript topicBtn0;
    public RefTopicScript topicBtn1;
    public RefTopicScript topicBtn2;
    public RefTopicScript topicBtn3;
    public RefTopicScript topicBtn4;
    public RefTopicScript topicBtn5;
    public RefTopicScript topicBtn6;
    public RefTopicScript topicBtn7;
    public RefTopicScript topicBtn8;
    public RefTopicScript topicBtn9;
    public RefTopicScript topicBtn10;
    public RefTopicScript topicBtn11;
    public RefTopicScript topicBtn12;
    public RefTopicScript topicBtn13;


    /// <summary>
    /// Page numbers saved on each topic click and restored on back, last entry first; the list
    /// starts with 0.
    /// </summary>
    private List<int> pageHistory = new List<int>() { 0 };
    private int currPage = 0;
    private int totalPages = 1;
    /// <summary>
    /// Topics per page, so page n starts at topic index n × 14.
    /// </summary>
    private int btnsPerPage = 14;
    private int totalThings = 0;

    public NumberPickerScript pagePicker;

    private List<RefTopicScript> topicBtns = new List<RefTopicScript>();

    // Start is called before the first frame update
    void Start()
    {
        // Order matters here. The descriptions must exist before loading creates the top-level
        // topics, and topicBtns must be filled before the first updateTopicButtons, whose loop
        // runs over it.
        createTopLevelDescs();
        loadReferenceData();
        addTopicButtons();
        updateTopicButtons();
    }

    private void createTopLevelDescs()
    {
        topLevelDescs = new Dictionary<string, string>();
        topLevelDescs.Add("Action", "Actions are discrete behaviors employed within a dialogue branch or script to change the game state. Used for navigating or loading dialogue trees; creating, removing, and moving character portraits; running scripts; creating and manipulating custom variables; changing battle conditions; creating, removing, moving, or altering units; changing the scene; altering the player's roster; and more.");
        topLevelDescs.Add("Reply", "Replies are discrete behaviors tied to individual replies in a dialogue tree. Replies are primarily used for navigating the dialogue tree, but they can also run custom scripts, end battles, or change the scene.");

        topLevelDescs.Add("Trigger", "Triggers set the conditions for opening any given dialogue tree in battle. (In a cut scene, by contrast, dialogue is instead triggered by marking a frame with the dialogue tree's Conv. ID.)");

        topLevelDescs.Add("Operator", "Operators represents different types of mathematical operations supported in the Operation parameter of certain Actions and Tags (used in the 'Operator' spot, formatted as 'Operator:Operand').");
        topLevelDescs.Add("Comparison Method", "Comparison Methods represent different types of Types of mathematical comparisons supported in the parameters of 'IfVal' and 'IfStat' type actions.");

        topLevelDescs.Add("Expression", "Facial expressions supported in non-Golem character portraits. These are used as a parameter for certain actions (most notably AddPortrait and ChangeExpression).");

        topLevelDescs.Add("Tag", "Tags are invisible markers placed on units that can alter their behavior or skills.");
        topLevelDescs.Add("Unit Trigger", "Triggers on units are unvisible markers that allow the automatic trggering of scripts when characters interact with them.");

        topLevelDescs.Add("Condition", "Conditions govern the appearance or behavior of a scene. These are used to set player-controlled deployment, victory and loss conditions, global lighting, weather, and more in battles.");

        topLevelDescs.Add("Special Character", "Character groupings within dialogue or other text that are used as placeholders for sprites, game data, forbidden characters, and more. These are swapped for whatever it is they represent dynamically at runtime.");

        topLevelDescs.Add("TextSprite", "TextSprites are named sprites that can be displayed within dialogue and other text. (See: Special Character > SPRITE[X].)");

        topLevelDescs.Add("Special Stat", "Special stats represent characteristics of a unit that cannot be encompassed by an integer: Name, Class, Facing, Coordinates, and so on. Despite not being normal stats, these can be edited using SetStat; copied to a custom string variable using SetStringByStat; and/or checked against using IfStatGoTo and IfStatRun. Note that SetValByStat cannot reference these, however.");
        topLevelDescs.Add("Stat", "Stats are integer representations of a unit's combat capabilities; their Health, Energy, Strength, Psy, and so on.");
        topLevelDescs.Add("Status Effect", "Status Effects are conditions that can benefit or hinder a unit on an ongoing basis. To change a status effect's chance, power, or duration from its default value, append |Chance:X, |Power:X, and/or |Length:X onto the status effect name, where 'X' represents the custom value to replace the default value with.");
        topLevelDescs.Add("Element", "Elements are a property of skills that determine which resistance will mitigate their damage. In some instances, such as Shield, Move, or Create, the element of a skill will have far-reaching effects on how the skill behaves.");
        topLevelDescs.Add("AfterAttack", "AfterAttack is a property of skills; it determines what a character can do following usage of the skill.");
        topLevelDescs.Add("Usability Type", "Usability Type is a property of items. It determines whether an item is consumable; a piece of equipment; a key; a quest item; etc.");

        topLevelDescs.Add("Particle", "Particle effects used directly on the battlefield. These are the type supported by the SpawnParticlesAt action.");

        topLevelDescs.Add("Particle 2D", "2D particle effects; used with the PortraitParticles action.");
    }

    /// <summary>
    /// Reads each entry of the parsed XML once. The first time a type value appears, it becomes a
    /// top-level topic. Every entry is then passed to addSubTopic as a subtopic built from its
    /// name, desc and innerText, under the topic for its type.
    /// </summary>
    private void loadReferenceData()
    {
        Logger.Log("running loadReferenceData() in ReferenceScript");

        loadXML.loadXMLFrom("XML/ActionsReplies");

        // Types already turned into top-level topics, so a repeated type does not add a second
        // category.
        List<string> foundTopics = new List<string>();


        for (int i = 0; i < loadXML.parsedDataDictionary.Count; i++)
        {
            //add any new Topic for this 'type'
            string topicType = "";
            if (loadXML.parsedDataDictionary[i].ContainsKey("type") == true)
            {
                loadXML.parsedDataDictionary[i].TryGetValue("type", out topicType);
                if (topicType != null)
                {
                    if (!Util.isStringInList(foundTopics, topicType))
                    {
                        Logger.Log(" New top-level topic: " + topicType);

                        //look for a custom description
                        string typeDescription = "";
                        // A type with no entry in topLevelDescs leaves typeDescription null, so
                        // formatTopic skips that topic.
                        topLevelDescs.TryGetValue(topicType, out typeDescription);

                        reference.addTopLevelTopic(new Topic(topicType, typeDescription, ""));
                        foundTopics.Add(topicType);
                    }
                }
            }

            // Missing keys leave these as empty strings; innerText becomes the parameter list
            // shown in the describer.
            string topicName = "";
            string topicDesc = "";
            string topicParams = "";
            if (loadXML.parsedDataDictionary[i].ContainsKey("name") == true)
            {
                loadXML.parsedDataDictionary[i].TryGetValue("name", out topicName);
            }
            if (loadXML.parsedDataDictionary[i].ContainsKey("desc") == true)
            {
                loadXML.parsedDataDictionary[i].TryGetValue("desc", out topicDesc);
            }
            if (loadXML.parsedDataDictionary[i].ContainsKey("innerText") == true)
            {
                loadXML.parsedDataDictionary[i].TryGetValue("innerText", out topicParams);
            }

            Logger.Log("      new subtopic of " + topicType + ": " + topicName);
            // The parent is found by the type name, and top-level topics are searched first, so
            // the category wins over any subtopic with the same name.
            reference.addSubTopic(new Topic(topicName, topicDesc, topicParams), topicType);


        }
    }

    /// <summary>
    /// Saves the page being left, starts the new topic on its first page, pushes the topic, then
    /// redraws. For example, clicking a topic on page 1 of the root gives pageHistory [0, 1] and
    /// currPage 0.
    /// </summary>
    public void clickedTopic(Topic topic)
    {
        pageHistory.Add(currPage);
        currPage = 0;
        reference.clickedTopic(topic);
        updateTopicButtons();
        updateDescriber();
    }

    /// <summary>
    /// Restores the page saved by the matching click and drops it: with pageHistory [0, 1], back
    /// sets currPage to 1 and leaves [0]. An empty history falls back to page 0. The trail is
    /// popped before the redraw so that both panels show the parent.
    /// </summary>
    public void clickedBack()
    {
        if (pageHistory.Count > 0)
        {
            currPage = pageHistory[pageHistory.Count - 1];
            pageHistory.RemoveAt(pageHistory.Count - 1);
        }
        else
        {
            currPage = 0;
        }
        
        reference.clickedBack();
        updateTopicButtons();
        updateDescriber();
    }

    /// <summary>
    /// Shows the describer for the current topic and hides it at the root. Parameters are
    /// comma-separated in the data and get a space after each comma, so "x,y" becomes "Parameters:
    /// x, y". An empty parameter string clears the line.
    /// </summary>
    private void updateDescriber()
    {
        Topic topic = reference.getCurrTopic();
        if (topic != null)
        {
            describerTopicText.text = topic.topicName;
            describerDescText.text = topic.topicDescription;
            if (topic.topicParameters != "")
            {
                describerParamsText.text = "Parameters: " + topic.topicParameters.Replace(",", ", ");
            }
            else
            {
                describerParamsText.text = "";
            }
            
            showDescriber();
        }
        else
        {
            hideDescriber();
        }
    }

    /// <summary>
    /// Redraws the header, page picker and button slots, using the current topic's subtopics, or
    /// the top-level list when the trail is empty. The back button is shown only away from the
    /// root.
    /// </summary>
    private void updateTopicButtons()
    {
        Topic topic = reference.getCurrTopic();

        List<Topic> currTopics = new List<Topic>();

        // Index of the first topic on this page; for example, page 2 starts at topic 28.
        int topicIndex = currPage * btnsPerPage;

        if (topic != null)
        {
            Logger.Log("running updateTopicButtons() in ReferenceScript. Curr Topic: " + topic.topicName);
            categoryText.text = topic.topicName;
            currTopics = topic.subTopics;
            if (topic.parentTopic != null)
            {
                // Subtopics show a breadcrumb of the form "Parent > Child" instead of their bare
                // name.
                categoryText.text = topic.getParentName() + " > " + topic.topicName;
            }
            showBackButton();
        }
        else
        {
            Logger.Log("running updateTopicButtons() in ReferenceScript. Curr Topic: none. At root!");
            categoryText.text = "";
            currTopics = reference.topics;
            hideBackButton();
        }

        totalThings = currTopics.Count;
        totalPages = Mathf.CeilToInt((float)(currTopics.Count / btnsPerPage));
        
        pagePicker.passData(currPage, "0-" + totalPages, 5, "Next", "Prev.");
        // The picker is hidden when totalPages is below one.
        if (totalPages < 1)
        {
            pagePicker.hide();
        }
        else
        {
            pagePicker.show();
        }

        // Slot i shows topic topicIndex + i, and slots past the end of the list are hidden. For
        // example, 30 topics on page 2 fill slots 0 and 1 with topics 28 and 29 and hide the other
        // twelve.
        for (int i = 0; i < topicBtns.Count; i++)
        {
            int index = topicIndex + i;
            if (index < totalThings)
            {
                topicBtns[i].passData(currTopics[index]);
                topicBtns[i].show();
            }
            else
            {
                topicBtns[i].hide();
            }
        }
    }

    /// <summary>
    /// Takes the page number straight from the picker and redraws. pageHistory is left alone, so
    /// back returns to the page saved when this level was entered.
    /// </summary>
    public void incrementPage()
    {
        currPage = pagePicker.getValue();
        updateTopicButtons();
    }

    /// <summary>
    /// Rebuilds topicBtns in slot order, so slot i on screen maps to the i-th topic of a page.
    /// </summary>
    private void addTopicButtons()
    {
        topicBtns = new List<RefTopicScript>();
        topicBtns.Add(topicBtn0);
        topicBtns.Add(topicBtn1);
        topicBtns.Add(topicBtn2);
        topicBtns.Add(topicBtn3);
        topicBtns.Add(topicBtn4);
        topicBtns.Add(topicBtn5);
        topicBtns.Add(topicBtn6);
        topicBtns.Add(topicBtn7);
        topicBtns.Add(topicBtn8);
        topicBtns.Add(topicBtn9);
        topicBtns.Add(topicBtn10);
        topicBtns.Add(topicBtn11);
        topicBtns.Add(topicBtn12);
        topicBtns.Add(topicBtn13);
    }


    /// <summary>
    /// Uses the screen's interactable flag as its open state: a non-interactable screen is opened,
    /// and any other is closed.
    /// </summary>
    public void toggleReferenceScreen()
    {
        if (referenceScreenCG.interactable == false)
        {
            showReferenceScreen();
        }
        else
        {
            hideReferenceScreen();
        }
    }
    /// <summary>
    /// Alpha, interactable and blocksRaycasts change together, so a hidden panel is both invisible
    /// and unable to take clicks.
    /// </summary>
    private void showReferenceScreen()
    {
        referenceScreenCG.alpha = 1f;
        referenceScreenCG.interactable = true;
        referenceScreenCG.blocksRaycasts = true;
    }
    private void hideReferenceScreen()
    {
        referenceScreenCG.alpha = 0f;
        referenceScreenCG.interactable = false;
        referenceScreenCG.blocksRaycasts = false;
    }

    private void showBackButton()
    {
        backButtonCG.alpha = 1f;
        backButtonCG.interactable = true;
        backButtonCG.blocksRaycasts = true;
    }
    private void hideBackButton()
    {
        backButtonCG.alpha = 0f;
        backButtonCG.interactable = false;
        backButtonCG.blocksRaycasts = false;
    }

    private void showDescriber()
    {
        describerCG.alpha = 1f;
        describerCG.interactable = true;
        describerCG.blocksRaycasts = true;
    }

    private void hideDescriber()
    {
        describerCG.alpha = 0f;
        describerCG.interactable = false;
        describerCG.blocksRaycasts = false;
    }
}
