/*
 * Reads the game's XML data into public collections that other code reads after a load.
 * loadXMLFrom clears those collections, splits a '|'-separated list of paths, reads each path from
 * disk when it contains ".xml" and otherwise as a Unity Resources text asset, then picks a parser
 * by a substring of the path. Dialogue, scripts and the generic attribute dictionaries are checked
 * against entries already stored, so when several files define the same key the first one loaded
 * is kept. Names and portrait entries accumulate without checks, while campaign info and
 * defaultLevelInfo are replaced by the last matching file. loadNewsFrom is separate and fills only
 * parsedNews.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;


public class LoadXML : MonoBehaviour
{
    /// <summary>
    /// Each dictionary is one XML element's attributes, plus an "innerText" key added by parseXML
    /// or a "tileset" key added by parseTileData.
    /// </summary>
    public List<Dictionary<string, string>> parsedDataDictionary = new List<Dictionary<string, string>>();  
    public List<CharName> parsedCharNames = new List<CharName>();
    public List<HeadElementPositions> parsedPortraitElements = new List<HeadElementPositions>();
    public List<Dialogue> parsedDialogue = new List<Dialogue>();
    public List<Script> parsedScripts = new List<Script>();
    public CampaignInfo parsedCampaignInfo = new CampaignInfo();
    /// <summary>
    /// Attributes of the root element of a PersistentDialogue file; each such file replaces the
    /// previous value.
    /// </summary>
    public Dictionary<string, string> defaultLevelInfo;
    /// <summary>
    /// Stays null until loadNewsFrom runs.
    /// </summary>
    public List<Dictionary<string, string>> parsedNews;



    // parse news.xml (which comes from outside the program)
    public List<Dictionary<string, string>> loadNewsFrom(string urlPath)
    {
        // A new list on each call; if reading throws partway through, the News entries read before
        // the failure are still returned.
        parsedNews = new List<Dictionary<string, string>>();

        // [original way of loading xml (with xmlreader)]
        try{
            // open xml file
            XmlTextReader reader = new XmlTextReader(urlPath);
            // With no resolver and DTDs ignored, the reader doesn't fetch external resources or
            // process a DTD declared in the file.
            reader.XmlResolver = null;
            reader.DtdProcessing = DtdProcessing.Ignore;
            // loop through xml file
            while (reader.Read())
            {
                // filter out News tags
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "News")
                {
                    // read attributes and store in dictionary
                    Dictionary<string, string> currAttributeList = new Dictionary<string, string>();
                    // Each News element becomes one dictionary of attribute name to value.
                    while (reader.MoveToNextAttribute())
                    {
                        Logger.Log(" " + reader.Name + "=" + reader.Value);
                        currAttributeList.Add(reader.Name, reader.Value);
                    }

                    parsedNews.Add(currAttributeList);
                }

            }
        }
        catch (Exception e) {
            // The exception is logged but not rethrown, so callers can't tell a failed read from a
            // file with no News elements.
            Logger.Log("ERROR: loadNewsFrom() in LoadXML failed to load from " + urlPath);
        }
        return parsedNews;
    }


/// <summary>
/// 
/// LOADXML FOR THE INTERNAL XML DATA
/// 
/// </summary>
    public bool loadXMLFrom(string filePaths)
    {
        // Turns false if any file fails, but the remaining files are still processed.
        bool isFileSuccessful = true;

        // Every collection is reset, so each call replaces earlier results rather than merging
        // with them.
        parsedDataDictionary = new List<Dictionary<string, string>>();
        parsedCharNames = new List<CharName>();
        parsedPortraitElements = new List<HeadElementPositions>();
        parsedDialogue = new List<Dialogue>();
        parsedScripts = new List<Script>();
        parsedCampaignInfo = new CampaignInfo();
        defaultLevelInfo = new Dictionary<string, string>();

        // For example, "Data/a.xml|CharNames" gives one disk path and one Resources path.
        List<string> allFiles = Util.splitString(filePaths, '|');
        foreach (string file in allFiles) {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external references inside the document aren't resolved.
            xmlDoc.XmlResolver = null;



            // Routing depends only on the ".xml" substring; anything else is treated as a
            // Resources path.
            if (file.Contains(".xml")) {

// [new way of loading xml (with XmlDocument.LoadXml(string) )]
                try
                {
                    // The whole file is read into a string first, then parsed with LoadXml.
                    StreamReader sr = new StreamReader(file);
                    xmlDoc.LoadXml(sr.ReadToEnd());
                    sr.Close();
                    Logger.Log("   successfully used xmlDoc.LoadXml() to load " + file);
                    // The first matching substring wins, so a path containing both "TileData" and
                    // "CampaignInfo" is parsed as tile data. Every other path goes to parseXML,
                    // which also uses the path to choose its duplicate key.
                    if (file.Contains("CharNames")) {
                        parseNames(xmlDoc); }
                    else if (file.Contains("PortraitData")) {
                        parsePortraitData(xmlDoc); }
                    else if (file.Contains("TileData")) {
                        parseTileData(xmlDoc, file); }
                    else if (file.Contains("PersistentDialogue")) {
                        parsePersistentData(xmlDoc); }
                    else if (file.Contains("CampaignInfo")) {
                        parseCampaignData(xmlDoc); }
                    else {
                        parseXML(xmlDoc, file); }
                }
                catch {
                    // Exceptions thrown by the parsers, such as a bad number in float.Parse, land
                    // here too; entries appended before the throw stay in the collections.
                    isFileSuccessful = false;
                    Logger.Log("   xmlDoc.LoadXml() failed to load file from " + file);
                }

               
            }
            else { // if it's not an .xml, it's most likely in Resources

                // Resources.Load takes a path relative to a Resources folder without its extension
                // and returns null when nothing is found. currf.text then throws, and the catch
                // below handles it.
                TextAsset currf = Resources.Load<TextAsset>(file);

// [new way of loading xml (with XmlDocument.LoadXml(string) )]
                try
                {
                    xmlDoc.LoadXml(currf.text);
                    Logger.Log("   successfully used xmlDoc.LoadXml() to load Resources/" + file);
                    if (file.Contains("CharNames")) {
                        parseNames(xmlDoc);
                    } else if (file.Contains("PortraitData"))  {
                        parsePortraitData(xmlDoc);
                    } else if (file.Contains("TileData")) {
                        parseTileData(xmlDoc, file);
                    } else if (file.Contains("PersistentDialogue")) {
                        parsePersistentData(xmlDoc);
                    } else if (file.Contains("CampaignInfo")) {
                        parseCampaignData(xmlDoc);
                    } else {
                        parseXML(xmlDoc, file); }
                    }
                catch
                {
                    isFileSuccessful = false;
                    Logger.Log("   xmlDoc.LoadXml() failed to load file from Resources/" + file);
                }

                
            }
      
        }

        return isFileSuccessful;
    }

    public void parsePersistentData(XmlDocument xmlDoc)
    {
        // The root element's attributes are stored as the default level info before the Script and
        // Dialogue elements are read.
        defaultLevelInfo = getNodeAttributes(xmlDoc.DocumentElement);
        Logger.Log("   running parsePersistentData() within LoadXML");
        // GetElementsByTagName finds Script elements at any depth, not only direct children of the
        // root.
        XmlNodeList parentNode = xmlDoc.GetElementsByTagName("Script");
        for (int i = 0; i < parentNode.Count; i++)
        {
            Script newScript = new Script();
            foreach (XmlNode childNode in parentNode[i].ChildNodes)
            {
                // Every child other than Action is treated as the name, so if there are several,
                // the last one wins.
                if (childNode.Name == "Action")
                {
                    newScript.actions.Add("" + childNode.InnerText);
                }
                else { // assume it's the name node
                    // Line breaks and extra spaces are removed so that isScriptDuplicative
                    // compares normalized names.
                    newScript.scriptName = Util.stripLineBreaks("" + childNode.InnerText);
                    newScript.scriptName = Util.stripExcessSpaces(newScript.scriptName);
                }
            }
            // Scripts are keyed by name, so a later file can't replace a script that is already
            // loaded.
            if (!isScriptDuplicative(newScript)) {
                parsedScripts.Add(newScript);
            }
        }

        parentNode = xmlDoc.GetElementsByTagName("Dialogue");
        for (int i = 0; i < parentNode.Count; i++)
        {
            Dialogue newDialogue = new Dialogue();

            // A trigger of "enter/Door" becomes trigger "enter" with params "Door"; without a
            // slash, triggerParams keeps its default. A missing trigger or convID attribute throws
            // and marks the file as failed.
            List<string> trigParts = Util.splitString("" + parentNode[i].Attributes.GetNamedItem("trigger").Value, '/');
            newDialogue.trigger = trigParts[0];
            if (trigParts.Count > 1) {
                newDialogue.triggerParams = trigParts[1];
            }
            newDialogue.convID = "" + parentNode[i].Attributes.GetNamedItem("convID").Value;

            if (parentNode[i].Attributes.GetNamedItem("r") != null)
            {
                string rep = "" + parentNode[i].Attributes.GetNamedItem("r").Value;
                if (rep != null) {
                    newDialogue.repeatable = Util.stringToBool(rep, false);
                }
            }

            foreach (XmlNode childNode in parentNode[i].ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "Branch":
                        DialogueBranch newBranch = new DialogueBranch();
                        // Only the Branch's first child, its leading text, is split into speaker
                        // and text on '/'. Reading index 1 requires the text to contain that
                        // separator.
                        List<string> currNetSpkLine = Util.splitStringInTwo(Util.stripLineBreaks("" + childNode.FirstChild.Value), '/');
                        newBranch.speakerName = currNetSpkLine[0];
                        newBranch.text = currNetSpkLine[1];

                        // num goes through TryParse, so non-numeric text silently leaves
                        // newBranch.num at 0.
                        Dictionary<string, string> currAttribs = getNodeAttributes(childNode);
                        if (currAttribs.ContainsKey("num")) {
                            string num;
                            currAttribs.TryGetValue("num", out num);
                            int.TryParse(num, out newBranch.num);
                        }
                        if (currAttribs.ContainsKey("name")) {
                            currAttribs.TryGetValue("name", out newBranch.branchName);
                        }

                        // Reply and Action children contribute the value of their first child,
                        // i.e. their text; any other child element is ignored.
                        foreach (XmlNode grandChildNode in childNode.ChildNodes)
                        {
                            if (grandChildNode.Name == "Reply")
                            {
                                newBranch.replies.Add("" + grandChildNode.FirstChild.Value);
                            }
                            else if (grandChildNode.Name == "Action")
                            {
                                newBranch.actions.Add("" + grandChildNode.FirstChild.Value);
                            }
                        }

                        newDialogue.branches.Add(newBranch);

                        break;

                    default:
                        break;
                }
            }
            // Dialogues are keyed by convID, so the first definition loaded is kept.
            if (!isDialogueDuplicative(newDialogue)) {
                parsedDialogue.Add(newDialogue);
            }
        }
    }

    private bool isDialogueDuplicative(Dialogue newDialogue)
    {
        bool isIt = false;
        for (int i = 0; i < parsedDialogue.Count; i++)
        {
            if (parsedDialogue[i].convID == newDialogue.convID) {
                isIt = true;
                break;
            }
        }
        return isIt;
    }
    private bool isScriptDuplicative(Script newScript)
    {
        bool isIt = false;
        for (int i = 0; i < parsedScripts.Count; i++)
        {
            if (parsedScripts[i].scriptName == newScript.scriptName)
            {
                isIt = true;
                break;
            }
        }
        return isIt;
    }


    /// <summary>
    /// The node must be an element; text and comment nodes have a null Attributes collection.
    /// </summary>
    private Dictionary<string,string> getNodeAttributes(XmlNode node)
    {
        Dictionary<string, string> currAttributeList = new Dictionary<string, string>();
        for (int i = 0; i < node.Attributes.Count; i++)
        {
            currAttributeList.Add("" + node.Attributes[i].Name, "" + node.Attributes[i].Value);
        }
        return currAttributeList;
    }

    /// <summary>
    /// Handles two layouts. Root children named Unique hold individually named heads with optional
    /// species, scale and x. Any other root child is a race whose children are subtypes, each
    /// holding groups of Head elements.
    /// </summary>
    private void parsePortraitData(XmlDocument xmlDoc)
    {
        Logger.Log("parsing XML portrait data!");

        XmlNodeList unitNodes = xmlDoc.DocumentElement.ChildNodes;

        for (int i = 0; i < unitNodes.Count; i++)
        {
            switch (unitNodes[i].Name)
            {
                case "Unique":
                    XmlNodeList uniqueNodes = unitNodes[i].ChildNodes;
                    for (int u = 0; u < uniqueNodes.Count; u++)
                    {
                        if (uniqueNodes[u].NodeType == XmlNodeType.Comment) continue;
                        HeadElementPositions newportraitElement = new HeadElementPositions();
                        newportraitElement.race = "";
                        newportraitElement.gender = "";
                        // getValueOfAttribute returns "Not Found" for a missing attribute, so a
                        // head without a name gets that text as its headID.
                        newportraitElement.headID = getValueOfAttribute(uniqueNodes[u].Attributes, "name");

                        if (getValueOfAttribute(uniqueNodes[u].Attributes, "species") != "Not Found")
                        {
                            string race = getValueOfAttribute(uniqueNodes[u].Attributes, "species");
                            newportraitElement.race = race;
                        }
                        // scale uses the invariant culture, so "1.5" parses the same in every
                        // locale, while x goes through int.Parse with the current culture.
                        if (getValueOfAttribute(uniqueNodes[u].Attributes, "scale") != "Not Found")
                        {
                            string scale = getValueOfAttribute(uniqueNodes[u].Attributes, "scale");
                            // float.Parse and int.Parse throw on bad text, which fails the whole
                            // file.
                            newportraitElement.baseScale = float.Parse(scale, CultureInfo.InvariantCulture);
                        }
                        if (getValueOfAttribute(uniqueNodes[u].Attributes, "x") != "Not Found")
                        {
                            string x = getValueOfAttribute(uniqueNodes[u].Attributes, "x");
                            newportraitElement.baseX = int.Parse(x);
                        }

                        // Each non-comment child of a Unique head becomes one positioned element.
                        // x, y and scale are required, because "Not Found" can't be parsed as a
                        // float.
                        XmlNodeList elementNodes = uniqueNodes[u].ChildNodes;
                        for (int j = 0; j < elementNodes.Count; j++)
                        {
                            // negate any comments in the code
                            if (elementNodes[j].Name != "#comment" && elementNodes[j].NodeType != XmlNodeType.Comment)
                            {
                                PortraitElement newElement = new PortraitElement();
                                newElement.elementID = getValueOfAttribute(elementNodes[j].Attributes, "id");
                                newElement.elementX = float.Parse(getValueOfAttribute(elementNodes[j].Attributes, "x"), CultureInfo.InvariantCulture);
                                newElement.elementY = float.Parse(getValueOfAttribute(elementNodes[j].Attributes, "y"), CultureInfo.InvariantCulture);
                                newElement.elementScale = float.Parse(getValueOfAttribute(elementNodes[j].Attributes, "scale"), CultureInfo.InvariantCulture);

                                if (elementNodes[j].Attributes["accessoryType"] != null)
                                {
                                    newElement.accessoryType = getValueOfAttribute(elementNodes[j].Attributes, "accessoryType");
                                }
                                if (elementNodes[j].Attributes["img"] != null)
                                {
                                    newElement.image = getValueOfAttribute(elementNodes[j].Attributes, "img");
                                }
                                else
                                {
                                    // When there is no img attribute, the element's id doubles as
                                    // its image name.
                                    newElement.image = newElement.elementID;
                                }                                

                                newportraitElement.elementsWithPositions.Add(newElement);

                            }
                        }
                        parsedPortraitElements.Add(newportraitElement);
                    }     

                    break;
                case "#comment":
                    // negate any remarks in the code
                    break;
                default:
                    // The race node's name becomes race and the subtype's name becomes gender; the
                    // third level is only walked, and its name isn't recorded.
                    XmlNodeList subTypeNodes = unitNodes[i].ChildNodes;
                    for (int j = 0; j < subTypeNodes.Count; j++)
                    {
                        if (subTypeNodes[j].Name != "#comment" && subTypeNodes[j].NodeType != XmlNodeType.Comment)
                        {
                            XmlNodeList unitORbodyNodes = subTypeNodes[j].ChildNodes;
                            for (int k = 0; k < unitORbodyNodes.Count; k++)
                            {
                                if (unitORbodyNodes[k].Name != "#comment" && unitORbodyNodes[k].NodeType != XmlNodeType.Comment)
                                {
                                    XmlNodeList headPartsNodes = unitORbodyNodes[k].ChildNodes;
                                    for (int l = 0; l < headPartsNodes.Count; l++)
                                    {
                                        switch (headPartsNodes[l].Name)
                                        {                               
                                            case "Head":
                                                HeadElementPositions newportraitElement = new HeadElementPositions();
                                                newportraitElement.race = "" + unitNodes[i].Name;
                                                newportraitElement.gender = "" + subTypeNodes[j].Name;
                                                newportraitElement.headID = getValueOfAttribute(headPartsNodes[l].Attributes, "id");

                                                // add 'head element 0' as the portrait head, where each head element gets data (based on baseScale, baseX, baseBaseY ... which are set by the size of the iamge)
                                                PortraitElement headElement = new PortraitElement();
                                                // The Head itself is stored as the first entry in
                                                // elementsWithPositions, followed by its children in
                                                // document order.
                                                headElement.elementID = getValueOfAttribute(headPartsNodes[l].Attributes, "id");
                                                
                                                // attributes may or may not be in the tags. if they aren't, don't assign any variables (and they will default to 0)
                                                if (headPartsNodes[l].Attributes["x"] != null) {
                                                    headElement.elementX = float.Parse(getValueOfAttribute(headPartsNodes[l].Attributes, "x"), CultureInfo.InvariantCulture);
                                                }
                                                if (headPartsNodes[l].Attributes["y"] != null) {
                                                    headElement.elementY = float.Parse(getValueOfAttribute(headPartsNodes[l].Attributes, "y"), CultureInfo.InvariantCulture);
                                                }
                                                if (headPartsNodes[l].Attributes["scale"] != null) {
                                                    headElement.elementScale = float.Parse(getValueOfAttribute(headPartsNodes[l].Attributes, "scale"), CultureInfo.InvariantCulture);
                                                }
                                                if (headPartsNodes[l].Attributes["accessoryType"] != null) {
                                                    headElement.accessoryType = getValueOfAttribute(headPartsNodes[l].Attributes, "accessoryType");
                                                }
                                                if (headPartsNodes[l].Attributes["img"] != null) {
                                                    headElement.image = getValueOfAttribute(headPartsNodes[l].Attributes, "img");
                                                }
                                                else {
                                                    headElement.image = headElement.elementID;
                                                }

                                                newportraitElement.elementsWithPositions.Add(headElement);

                                                // attributes for each subelement
                                                XmlNodeList headNodes = headPartsNodes[l].ChildNodes;
                                                for (int m = 0; m < headNodes.Count; m++)
                                                {
                                                    if (headNodes[m].Name != "#comment" && headNodes[m].NodeType != XmlNodeType.Comment)
                                                    {
                                                        PortraitElement newElement = new PortraitElement();
                                                        newElement.elementID = getValueOfAttribute(headNodes[m].Attributes, "id");
                                                        // Unlike the Head's own attributes, each sub-element
                                                        // must have x, y and scale, or the parse throws.
                                                        newElement.elementX = float.Parse(getValueOfAttribute(headNodes[m].Attributes, "x"), CultureInfo.InvariantCulture);
                                                        newElement.elementY = float.Parse(getValueOfAttribute(headNodes[m].Attributes, "y"), CultureInfo.InvariantCulture);
                                                        newElement.elementScale = float.Parse(getValueOfAttribute(headNodes[m].Attributes, "scale"), CultureInfo.InvariantCulture);

                                                        if (headNodes[m].Attributes["accessoryType"] != null)
                                                        {
                                                            newElement.accessoryType = getValueOfAttribute(headNodes[m].Attributes, "accessoryType");
                                                        }

                                                        if (headNodes[m].Attributes["img"] != null) {
                                                            newElement.image = getValueOfAttribute(headNodes[m].Attributes, "img");
                                                        }
                                                        else {
                                                            newElement.image = newElement.elementID;
                                                        }

                                                        newportraitElement.elementsWithPositions.Add(newElement);
                                                    }
                                                }


                                                parsedPortraitElements.Add(newportraitElement);

                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }

    }

    /// <summary>
    /// Walks race, then subcategory, then Name elements. There is no duplicate check, so names from
    /// several files accumulate.
    /// </summary>
    private void parseNames(XmlDocument xmlDoc)
    {
        XmlNodeList raceNodes = xmlDoc.DocumentElement.ChildNodes;

        for (int i = 0; i < raceNodes.Count; i++)
        {
            switch (raceNodes[i].Name)
            {
                case "#comment":
                    break;
                default:
                    XmlNodeList subTypeNodes = raceNodes[i].ChildNodes;
                    for (int j = 0; j < subTypeNodes.Count; j++)
                    {
                        switch (subTypeNodes[j].Name)
                        {
                            case "#comment":
                                break;
                            default:
                                XmlNodeList nameNodes = subTypeNodes[j].ChildNodes;
                                for (int k = 0; k < nameNodes.Count; k++)
                                {
                                    switch (nameNodes[k].Name)
                                    {
                                        case "Name":
                                            CharName currCharName = new CharName();
                                            currCharName.race = "" + raceNodes[i].Name;
                                            currCharName.subCategory = "" + subTypeNodes[j].Name;

                                            // InnerText is used because the name is the element's
                                            // text, not an attribute.
                                            currCharName.name = "" + nameNodes[k].InnerText; // be sure to include "inner text"!
                                            
                                            Dictionary<string, string> attribs = getNodeAttributes(nameNodes[k]);

                                            // nick stays null unless the attribute exists, so
                                            // nicknames keeps its default when the attribute is
                                            // absent.
                                            string nick = null;
                                            if (attribs.ContainsKey("nick"))
                                            {
                                                attribs.TryGetValue("nick", out nick);
                                            }
                                            if (nick != null)
                                            {
                                                // For example, nick="Rob/Robbie" gives two
                                                // nicknames, split on '/'.
                                                currCharName.nicknames = Util.splitString(nick, '/');
                                            }

                                            string excl = null;
                                            if (attribs.ContainsKey("excl"))
                                            {
                                                attribs.TryGetValue("excl", out excl);
                                            }
                                            if (excl != null)
                                            {
                                                currCharName.exclusions = Util.splitString(excl, '/');
                                            }

                                            parsedCharNames.Add(currCharName);

                                            break;
                                        default:
                                            break;
                                    }
                                }
                                break;                            
                        }
                    }
                    break;
            }
        }

    }

    /// <summary>
    /// A new CampaignInfo replaces the previous one, and only the txt attribute of Name,
    /// Description and FirstScene is read; other tags are ignored.
    /// </summary>
    private void parseCampaignData(XmlDocument xmlDoc)
    {
        XmlNodeList campaignNodes = xmlDoc.DocumentElement.ChildNodes;
        parsedCampaignInfo = new CampaignInfo();
        for (int i = 0; i < campaignNodes.Count; i++)
        {
            if (campaignNodes[i].Name != "#comment")
            {
                string tagName = campaignNodes[i].Name;
                Dictionary<string, string> attributes = getNodeAttributes(campaignNodes[i]);
                if (tagName == "Name") {
                    if (attributes.ContainsKey("txt")) {
                        parsedCampaignInfo.campaignName = attributes["txt"];
                    }
                }
                else if (tagName == "Description") {
                    if (attributes.ContainsKey("txt")) {
                        parsedCampaignInfo.description = attributes["txt"];
                    }
                }
                else if (tagName == "FirstScene") {
                    if (attributes.ContainsKey("txt")) {
                        parsedCampaignInfo.firstScene = attributes["txt"];
                    }
                }
            }
        }
    }

    // separate from parseXML b/c we need to add the custom info "tileset" with the tileSetName for each dictionary
    private void parseTileData(XmlDocument xmlDoc, string fileName)
    {
        // Each root child is a tileset, and each of its children becomes one dictionary that
        // carries the tileset's name.
        XmlNodeList tilesetNodes = xmlDoc.DocumentElement.ChildNodes;

        for (int i = 0; i < tilesetNodes.Count; i++)
        {
            switch (tilesetNodes[i].Name)
            {
                case "#comment":
                    break;
                default:
                    string tileSetName = "" + tilesetNodes[i].Name;
                    XmlNodeList themeNodes = tilesetNodes[i].ChildNodes;
                    for (int j = 0; j < themeNodes.Count; j++)
                    {
                        switch (themeNodes[j].Name)
                        {
                            case "#comment":
                                break;
                            default:
                                Dictionary<string, string> currAttributeList = getAttributes(themeNodes[j].Attributes);
                                // Add throws if the element already has an attribute called
                                // "tileset", which fails the file.
                                currAttributeList.Add("tileset", tileSetName);
                                
                                // Tiles are deduplicated on the pair of tileset and num; see
                                // isInParsedDataDictionary.
                                if (!isInParsedDataDictionary(currAttributeList, fileName))
                                {
                                    parsedDataDictionary.Add(currAttributeList);
                                }
                                break;
                        }
                    }
                    break;
            }
        }
    }


    /// <summary>
    /// With allowDuplicates false, each entry is checked against everything already stored before
    /// it is added.
    /// </summary>
    private void parseXML(XmlDocument xmlDoc, string fileName, bool allowDuplicates = false)
    {
        XmlNodeList typeNodes = xmlDoc.DocumentElement.ChildNodes;

        for (int i = 0; i < typeNodes.Count; i++)
        {
            switch (typeNodes[i].Name)
            {
                case "#comment":
                    break;
                default:
                    XmlNodeList typeBranchNodes = typeNodes[i].ChildNodes;
                    for (int j = 0; j < typeBranchNodes.Count; j++)
                    {
						// Walks root, then type, then entry; the type node's name itself isn't
						// stored in the dictionary.
						if (typeBranchNodes[j].Name != "#comment" && typeBranchNodes[j].NodeType != XmlNodeType.Comment)
						{
							Dictionary<string, string> currAttributeList = getAttributes (typeBranchNodes [j].Attributes);
							// InnerText joins the text of every descendant of the entry.
							currAttributeList.Add ("innerText", "" + typeBranchNodes [j].InnerText);
							if (allowDuplicates) {
								parsedDataDictionary.Add (currAttributeList);
							} else {
								if (!isInParsedDataDictionary (currAttributeList, fileName)) {
									parsedDataDictionary.Add (currAttributeList);
								}
							}
						}
                    }
                    break;
            }
        }
    }

    // determines if data about this attribute list's scene/name/type/etc., already exists in the parsedDataDictionary list 
    private bool isInParsedDataDictionary(Dictionary<string, string> newDictionary, string fromFile)
    {
        // The file path selects the rule: TileData matches on tileset and num, ActionsReplies
        // never matches, and the rest match on a single key.
        bool isIn = false;

        // assume all individual data should be unique for that particular data:
        if (fromFile.Contains("TileData")) {
            // search for tileset:num
            foreach (Dictionary<string, string> dict in parsedDataDictionary)
            {
                // Both tileset and num must be present and equal, so entries without num are never
                // treated as duplicates.
                if (dict.ContainsKey("tileset") && newDictionary.ContainsKey("tileset") && dict["tileset"] == newDictionary["tileset"])
                {
                    if (dict.ContainsKey("num") && newDictionary.ContainsKey("num") && dict["num"] == newDictionary["num"])
                    {
                        isIn = true;
                        break;
                    }
                }
            }
        }
        else if (fromFile.Contains("ActionsReplies")) 
        {
            // skip checking, this file is for adding to already existing actions/replies
        }
        else { // search for names (scene info type names use name=parameter, and premade names use loadID = charID )
            // PremadeUnits entries match on loadID and all other files on name; entries missing
            // the key never match.
            string searchKey = "name";
            if (fromFile.Contains("PremadeUnits")) {
                searchKey = "loadID";
            }
            bool isAssetNames = false;
            if (fromFile.Contains("AssetNames")) {
                isAssetNames = true;
            }
            foreach (Dictionary<string, string> dict in parsedDataDictionary)
            {
                if (dict.ContainsKey(searchKey) && newDictionary.ContainsKey(searchKey) && dict[searchKey] == newDictionary[searchKey])
                {
                    // except for asset names -> here we only want to check when both name and type are the same b/c "Unit" can be both type=Human and type=Wall...
                    if (!isAssetNames) {
                        isIn = true;
                        break;
                    }
                    else {
                        // For AssetNames, name and type must both match, so name "Unit" with type
                        // Human and name "Unit" with type Wall are both kept.
                        if (dict["type"] == newDictionary["type"]) {
                            isIn = true;
                            break;
                        }
                    }
                }
            }
        }

        return isIn;
    }

    /// <summary>
    /// Linear search that returns the text "Not Found" rather than null, which is why callers
    /// compare against that string.
    /// </summary>
    private string getValueOfAttribute(XmlAttributeCollection currAttributes, string attributeName)
    {
        string search = "Not Found";
        for (int i = 0; i < currAttributes.Count; i++)
        {
            if (currAttributes[i].Name == attributeName) {
                search = "" + currAttributes[i].Value;
                break;
            }
        }
        return search;
    }

    /// <summary>
    /// Same result as getNodeAttributes, but it takes the attribute collection directly.
    /// </summary>
    private Dictionary<string, string> getAttributes(XmlAttributeCollection currAttributes)
    {
        Dictionary<string, string> currAttributeList = new Dictionary<string, string>();
        for (int i = 0; i < currAttributes.Count; i++)
        {
            currAttributeList.Add("" + currAttributes[i].Name, "" + currAttributes[i].Value);
        }
        return currAttributeList;
    }
}
