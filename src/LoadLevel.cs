using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Xml;

using System.IO;


public static class LoadLevel{

    public static List<Dialogue> persistentDialogue; //dialogue that should be parsed into levels, but left out of the save-file, so it can not be saved over.
    public static List<Script> persistentScripts; //scripts that should be parsed into levels, but left out of the save-file, so it can not be saved over.
    public static bool procGenLevel = false;
    public static int nextMapSeed = -1;

    private static List<Dictionary<string, string>> tileLibrary; //list of dictionaries, which each contain the data for a tile (e.g. name, char-data, fillType, etc.)

	public static Dictionary<string, string> levelInfo; //data relating to the level itself. Not tiles, units, textboxes

    public static List<string> rawConditions; //ALL conditions for the level -- when to pause the game and display dialogue boxes

	public static List<ArmyInfo> armies; //data relating to armies in this level

	public static List<string> objectives; //Text descriptions of the win and loss conditions for this level


	//Level Size Info
	public static int levelHeight = 0;
	public static int levelWidth = 0;

	//procGenLevel
	public static ProcGenInfo procGenInfo;

	//tile data lists, containing BattleSpace objects, Lights, etc.
	public static List<BattleSpace> terrain;
    public static List<Dictionary<string, string>> unitTypes;
	public static List<LightInfo> lights;
	public static List<Dialogue> dialogue;
	public static List<Script> scripts;
	public static List<string> narration;

    //Roster data, parsed from a level to assign an ArmyInfo of a given index a different roster
	public static Dictionary<int, string> newRosters;
	public static List<ShopData> shops;
    public static List<MenuData> menus;

	public static void passData(List<Dictionary<string, string>> _tileLibrary, List<Dialogue> _persistentDialogue, List<Script> _persistentScripts){ //gets data passed into this script from Genes
		// Static fields keep their values across scene loads, so the first non-null list passed in
		// stays for the life of the process, and later calls cannot replace it.
		if (tileLibrary == null && _tileLibrary != null){ //Because LoadLevel is a static object rather than a monobehaviour
		                                                 //its "global" references keep their values between scenes. This comparison checks if values *haven't* already been assigned, so it doesn't keep runnign this logic.
		    tileLibrary = _tileLibrary;
		}

        if (persistentDialogue == null && _persistentDialogue != null){ //Because LoadLevel is a static object rather than a monobehaviour
		                                                 //its "global" references keep their values between scenes. This comparison checks if values *haven't* already been assigned, so it doesn't keep runnign this logic.
		    persistentDialogue = _persistentDialogue;
		}

		if (persistentScripts == null && _persistentScripts != null){ //Because LoadLevel is a static object rather than a monobehaviour
		                                                 //its "global" references keep their values between scenes. This comparison checks if values *haven't* already been assigned, so it doesn't keep runnign this logic.
		    persistentScripts = _persistentScripts;
		}
    }

    /// <summary>
    /// Returns null when the file cannot be read or parsed, so callers must check for null before
    /// reading the document.
    /// </summary>
    private static XmlDocument preloadScene(string campaign, string levelName){ //Generates and returns the xmlDoc for a level node, without parsing it -- used to check stats of a level before attempting to load it
        string currFilePath = Util.getPathForCampaignXML(campaign, levelName, "Maps");
		TextAsset xmlAsset = (TextAsset)Resources.Load(currFilePath); //Read main Map file from Resources

        //Open the XML Document and get values for level and its nodes
        XmlDocument xmlDoc = new XmlDocument(); //Create an XmlDocument object for reading
        // With no resolver, DTDs and external entities in a level file are never fetched.
        xmlDoc.XmlResolver = null; //do not resolve external entities
		
		bool foundXML = false;
		
		// A path containing ".xml" is treated as a file on disk for a custom campaign, and any
		// other path as a Resources key without an extension.
		if (currFilePath.Contains(".xml")){ //then get it directly from the directory through StreamReader
			try{
					// The reader is only closed when parsing succeeds. If ReadToEnd or LoadXml
					// throws, it is left for the garbage collector.
					StreamReader reader = new StreamReader(currFilePath);
					xmlDoc.LoadXml(reader.ReadToEnd()); //Load in the actual document with the data in it.. I expect this to break.
					reader.Close();
					foundXML = true;
				}
			catch{
				Logger.Log("   experienced error loading custom campaign map from " + currFilePath);
			}
		}
		else{ //pull from the Resources folder
			try{
					// If Resources.Load found nothing, xmlAsset is null and this line throws,
					// which the catch turns into a "not found" log.
					xmlDoc.LoadXml(xmlAsset.text);
					foundXML = true;
				}
			catch{
				Logger.Log("   ERROR: could not find level at " + currFilePath);
			}
			
		}
		

		if (!foundXML){ 
			xmlDoc = null; //discard what we loaded, since it did not contain a valid XML object. It might still be used in the case of reading a campaign ID file.
        }
        
        return xmlDoc;
	}

    public static string getNextSceneForScene(string campaign, string levelName){
        string nextLevel = "";
        XmlDocument xmlDoc = preloadScene(campaign, levelName); //Read main Map file from Resources
		if (xmlDoc != null) {
			// This overwrites the shared levelInfo with the previewed level's attributes, so a
			// preview replaces the data of the loaded level.
			levelInfo = getNodeAttributes(xmlDoc.DocumentElement); //a dictionary containing the attributes of the <Level> node itself
			levelInfo.TryGetValue("nextbattle", out nextLevel);
			// TryGetValue sets the out value to null on a miss, which is turned back into an empty
			// string here.
			if (nextLevel == null) {
				nextLevel = "";
				Logger.Log("   ERROR: found level, but no nextbattle in its <Level> attributes!");
			}
		}
		else{
			nextLevel = "";
			Logger.Log("   ERROR: level not found!");
		}

		return nextLevel;
    }

	public static string getSceneType(string campaign, string levelName){
		string sceneType = "";
		XmlDocument xmlDoc = preloadScene(campaign, levelName); //Read main Map file from Resources
		if (xmlDoc != null) {
			levelInfo = getNodeAttributes(xmlDoc.DocumentElement); //a dictionary containing the attributes of the <Level> node itself
			levelInfo.TryGetValue("maptype", out sceneType);
			if (sceneType != null) {
				// Battle, Single Player and Multiplayer all count as "Battle". Any other maptype,
				// including an empty one, counts as "Cut Scene".
				if (sceneType == "Battle"){
					sceneType = "Battle";
				}
				else if (sceneType == "Single Player" || sceneType == "Multiplayer"){
					sceneType = "Battle";
				}
				else {
					sceneType = "Cut Scene";
				}
			}
			else {
				Logger.Log("   ERROR: found level " + levelName + ", but no maptype is in its <Level> attributes!");
				sceneType = "NOT FOUND";
			}
		}
		else{
			Logger.Log("   ERROR: xmlDoc is null!");
			sceneType = "NOT FOUND";
		}

		return sceneType;
	}

	/// <summary>
	/// Returns 0 both when the level has no &lt;NewRoster&gt; nodes and when the level cannot be
	/// loaded.
	/// </summary>
	public static int getSceneRosters(string campaign, string levelName){
		int numOfNewRosters = 0;
		XmlDocument xmlDoc = preloadScene(campaign, levelName); //Read main Map file from Resources
		if (xmlDoc != null) {
			XmlNodeList newRosterNodes = xmlDoc.GetElementsByTagName("NewRoster");
			numOfNewRosters = newRosterNodes.Count;
		}

        Logger.Log("   numOfNewRosters = " + numOfNewRosters.ToString());
		return numOfNewRosters;
	}

	public static bool getSceneSaveability(string campaign, string levelName){
        Logger.Log("running getSceneSaveability() within LoadLevel");
		// Levels default to saveable. Both a missing file and a missing "saveable" attribute
		// return true.
		bool saveable = true;
		string saveableStr = "true";

		XmlDocument xmlDoc = preloadScene(campaign, levelName); //Read main Map file from Resources
		if (xmlDoc != null) {
			levelInfo = getNodeAttributes(xmlDoc.DocumentElement); //a dictionary containing the attributes of the <Level> node itself
			levelInfo.TryGetValue("saveable", out saveableStr);
			if (saveableStr != null) {
				saveable = Util.stringToBool(saveableStr, true);
			}
		}

        Logger.Log("   saveable = " + saveable.ToString());
		return saveable;
	}

    /// <summary>
    /// inSubFolder picks the folder under the campaign, where preloadScene always uses "Maps".
    /// </summary>
    public static bool doesSceneExist(string campaign, string levelName, string inSubFolder){
        string currFilePath = Util.getPathForCampaignXML(campaign, levelName, inSubFolder);
        Logger.Log("running doesSceneExist() within LoadLevel; currFilePath = " + currFilePath);
        TextAsset xmlAsset = (TextAsset)Resources.Load(currFilePath); //Read main Map file from Resources

        //Open the XML Document and get values for level and its nodes
        XmlDocument xmlDoc = new XmlDocument(); //Create an XmlDocument object for reading
        xmlDoc.XmlResolver = null; //do not resolve external entities
		
		bool foundXML = false;
		
		if (currFilePath.Contains(".xml")){ //then get it directly from the directory through StreamReader
			try{
					StreamReader reader = new StreamReader(currFilePath);
					xmlDoc.LoadXml(reader.ReadToEnd()); //Load in the actual document with the data in it.. I expect this to break.
					reader.Close();
					foundXML = true;
                    Logger.Log("   found custom campaign scene at " + currFilePath);
				}
			catch{
				Logger.Log("   did not find scene at " + currFilePath);
			}
		}
		else{ //pull from the Resources folder
			try{
					xmlDoc.LoadXml(xmlAsset.text);
					foundXML = true;
                    Logger.Log("   found scene at Resources/" + currFilePath);
				}
			catch{
                Logger.Log("   did not find scene at Resources/" + currFilePath);
			}
			
		}
		

		return foundXML;
    }

    /// <summary>
    /// A level that fails to load leaves every static list from the previous parse untouched.
    /// </summary>
    public static void newLevel(string campaign, string levelName, bool isInMapEditor = false){
        string currFilePath = Util.getPathForCampaignXML(campaign, levelName, "Maps");
		TextAsset xmlAsset = (TextAsset)Resources.Load(currFilePath); //Read main Map file from Resources

        Logger.Log("running newLevel() within LoadLevel; currFilePath = " + currFilePath);

        //Open the XML Document and get values for level and its nodes
        XmlDocument xmlDoc = new XmlDocument(); //Create an XmlDocument object for reading
        xmlDoc.XmlResolver = null; //do not resolve external entities
		
		bool foundXML = false;
		
		if (currFilePath.Contains(".xml")){ //then get it directly from the directory through StreamReader
			try{
					StreamReader reader = new StreamReader(currFilePath);
					xmlDoc.LoadXml(reader.ReadToEnd()); //Load in the actual document with the data in it.. I expect this to break.
					reader.Close();
					foundXML = true;
                    Logger.Log("   successfully loaded custom campaign map from " + currFilePath);
				}
			catch{
				Logger.Log("   experienced error loading custom campaign map from " + currFilePath);
			}
		}
		else{ //pull from the Resources folder
			try{
					xmlDoc.LoadXml(xmlAsset.text);
					foundXML = true;
                    Logger.Log("   successfully used xmlDoc.LoadXml() to load Resources/" + currFilePath);
				}
			catch{
                Logger.Log("   experienced error running xmlDoc.LoadXml()! ; loading from Resources/" + currFilePath);
			}
			
		}
		
		if (foundXML){ //If we actually loaded a valid, existing map, then keep going
			parseLevel(xmlDoc, isInMapEditor);
		}
    }

	public static void parseLevel(XmlDocument xmlDoc, bool ignorePersistentElements)
	{		
		//Parse <Level> attributes for info
		levelInfo = getNodeAttributes(xmlDoc.DocumentElement); //a dictionary containing the attributes of the <Level> node itself
        // The indexer throws KeyNotFoundException when mapname or maptype is missing from <Level>,
        // so both are required before parsing.
        Logger.Log("   running parseLevel() within LoadLevel; level name = " + levelInfo["mapname"] + ", type = " + levelInfo["maptype"]);

		// A level without the "procgen" attribute is not procedurally generated.
		procGenLevel = false;
		if (levelInfo.ContainsKey("procgen")){ //then this is a procedurally generated level, and we should parse the terrain arrays differently
			procGenLevel = Util.stringToBool(levelInfo["procgen"]);
		}

		objectives = new List<string>(); //conditions for winning the level, in text form to be read by the win/loss panel by the end of the level

		//Get the objectives to read for this level
		XmlNodeList objectivesList = xmlDoc.GetElementsByTagName ("Objective");
		for (int i = 0; i<objectivesList.Count; i++){
			Logger.Log("   found level objective: " + objectivesList[i].InnerText);
			objectives.Add(objectivesList[i].InnerText);
		}

		armies = new List<ArmyInfo>();

		//Get the army data for this level
		XmlNodeList armiesList = xmlDoc.GetElementsByTagName ("Army");
        Logger.Log("   detected " + armiesList.Count.ToString() + " Army nodes in level");
		for (int i = 0; i<armiesList.Count; i++){
			// num, AI, name, color and alliedWith are read without null checks, so an <Army>
			// without any of them throws. Only aiProfile and assignRoster are optional.
			XmlAttribute numAtt = armiesList [i].Attributes ["num"]; //att of treenode
			XmlAttribute humanAtt = armiesList [i].Attributes.GetNamedItem("AI") as XmlAttribute; //look for "AI" att

            XmlAttribute aiProfileAtt = armiesList[i].Attributes.GetNamedItem("aiProfile") as XmlAttribute; //this might not be found, hence us using "as". We have defined it this way so that 
                                                                                                            //all other data will remain invariable in case this is out of order

			XmlAttribute nameAtt = armiesList [i].Attributes.GetNamedItem("name") as XmlAttribute;
			XmlAttribute colorAtt = armiesList [i].Attributes.GetNamedItem("color") as XmlAttribute;
			XmlAttribute alliesAtt = armiesList [i].Attributes.GetNamedItem("alliedWith") as XmlAttribute;

			XmlAttribute rosterAtt = armiesList[i].Attributes.GetNamedItem("assignRoster") as XmlAttribute; //look for roster assignment attribute

			//Parsing num
			string numStr = numAtt.Value;

			//Parsing isHuman
            string humanStr = humanAtt.Value;
			    humanStr = Util.processText(humanStr, new DialogueInfo(), false);
            // Armies with no aiProfile attribute fall back to the "Balanced" profile.
            string AIStr = "Balanced";

			if (aiProfileAtt != null){
				AIStr = aiProfileAtt.Value;
				AIStr = Util.processText(AIStr, new DialogueInfo(), false);
			}

			// The attribute is named AI, so AI="false" means a human-controlled army.
			bool human = !Util.stringToBool(humanStr); //invert to get isHuman (we phrase the tag as AI=false, for Human)

			//Parsing army name
			string armyName = nameAtt.Value;
				armyName = Util.processText(armyName, new DialogueInfo(), false);

			//Parsing color name
			string colorName = colorAtt.Value;
				colorName = Util.processText(colorName, new DialogueInfo(), false);

            //Parsing roster assignment attribute
            string rosterNum = null;
            if (rosterAtt != null){
                rosterNum = rosterAtt.Value;
            }

			//Converting ally string into integer list
			List<int> alliedArmies = new List<int>();
			List<string> alliesStrList = Util.splitString(alliesAtt.Value, ',');
			alliedArmies = Util.stringListToIntList(alliesStrList);

			ArmyInfo newArmyInfo = new ArmyInfo();
			// A num that does not parse leaves the field at 0.
			int.TryParse(numStr, out newArmyInfo.num);
			newArmyInfo.isHuman = human;
			newArmyInfo.setNewAIProfile(AIStr);
			newArmyInfo.armyName = armyName;
			newArmyInfo.colorName = colorName;
			newArmyInfo.allies = alliedArmies;

			Logger.Log("   found army " + newArmyInfo.num.ToString() + ", " + newArmyInfo.colorName + " in color, named " + newArmyInfo.armyName 
			  + ". Is human? " + newArmyInfo.isHuman.ToString() + ". allies: " + Util.concatenateIntList(newArmyInfo.allies, ","));

            if (rosterNum != null){ //found the assign roster attribute, so parse it and deliver this value with the ArmyInfo
                // usingRoster is only set when assignRoster is present. If it is present but not
                // numeric, it becomes 0.
                int.TryParse( rosterNum, out newArmyInfo.usingRoster);
                Logger.Log("     army " + newArmyInfo.num.ToString() + " has been assigned roster " + newArmyInfo.usingRoster.ToString());
            }

			// resetStats runs after every field is assigned, so it sees the final num, allies and
			// roster.
			newArmyInfo.resetStats();

			armies.Add(newArmyInfo);
		}

        rawConditions = new List<string>();
		XmlNodeList conditionsList = xmlDoc.GetElementsByTagName ("Condition");

		for (int i =0; i<conditionsList.Count; i++){
            Logger.Log("   found condition " + (i+1).ToString() + " / " + conditionsList.Count.ToString() + " : " + conditionsList[i].InnerText);
            rawConditions.Add(conditionsList[i].InnerText);
        }

        //Parsing procedurally generated level information, then setting the size according to the proc-gen rules, and then terrain is modified after all tiles are parsed.
		if (procGenLevel){ //then this is a procedurally generated level, and we should parse the terrain arrays differently
			procGenInfo = new ProcGenInfo();
			XmlNodeList procGenList = xmlDoc.GetElementsByTagName ("ProcGenRules");
			if (procGenList != null && procGenList.Count > 0){
				// seedStr is read here but is not used anywhere below.
				string seedStr = procGenList[0].InnerText;

				procGenInfo.ParseXMLNodes(procGenList[0].ChildNodes);

				// The size comes from ProcGenInfo after its rules are parsed; the <Row> pass below
				// leaves it as it is.
				levelWidth = procGenInfo.mapWidth; //Size may have been updated according to peak height generation
				levelHeight = procGenInfo.mapHeight;
			}
		}

		//Parsing Terrain tile information
		terrain = new List<BattleSpace>(); 
		XmlNodeList terrainTilesets = xmlDoc.GetElementsByTagName ("Tileset"); //list of <Tileset> nodes
		Dictionary<string, string> tilesets = new Dictionary<string, string>();
        Logger.Log("   found " + terrainTilesets.Count.ToString() + " tilesets");
		for (int i = 0; i < terrainTilesets.Count; i++){
			// Each <Tileset> text is read as "name,path" with the "app:/Tiles/" prefix removed. A
			// name used twice throws on Add, and text with no comma throws on [1].
			string[] attributes = terrainTilesets[i].InnerText.Split(','); //attributes.Length == 2
			string name = attributes[0];
			string path = attributes[1].Replace("app:/Tiles/", "");
			tilesets.Add(name, path);
		}

		//Parsing Unit information
		unitTypes = new List<Dictionary<string, string>>(); 
		XmlNodeList unitList = xmlDoc.GetElementsByTagName ("Unit"); //list of <Unit> nodes
        Logger.Log("   found " + unitList.Count.ToString() + " units");
		for (int i = 0; i < unitList.Count; i++){
            // A <Unit> text needs seven comma-separated fields in this order: spawn turn, army,
            // load id, y, x, facing, inventory. Fewer than seven throws, and any extra fields are
            // ignored.
            string[] unitData = unitList[i].InnerText.Split(','); //unitData.Length == 7
            Dictionary<string, string> unitTypeDict = new Dictionary<string, string>();
            unitTypeDict.Add("Spawn Turn", unitData[0]);
            unitTypeDict.Add("Army", unitData[1]);
            unitTypeDict.Add("Load ID", unitData[2]);
            unitTypeDict.Add("Y Coord", unitData[3]);
            unitTypeDict.Add("X Coord", unitData[4]);
            unitTypeDict.Add("Facing", unitData[5]);
            unitTypeDict.Add("Inventory", unitData[6]);

            Dictionary<string, string> unitNodeAttributes = getNodeAttributes(unitList[i]);
            string tags;
            // Only keys that are present are added, so users of the unit dictionary must check for
            // "Tags" and "Triggers" and not assume they exist.
            unitNodeAttributes.TryGetValue("tag", out tags); //can't assign them into the dict unless they're found because tryGetValue can't set to a null value
            string triggers;
            unitNodeAttributes.TryGetValue("trigger", out triggers);

            if (tags != null){
                unitTypeDict.Add("Tags", tags);
            }
            if (triggers != null){
                unitTypeDict.Add("Triggers", triggers);
            }

			unitTypes.Add(unitTypeDict);
		}

		//Parsing Light Information
		lights = new List<LightInfo>();
		XmlNodeList lightList = xmlDoc.GetElementsByTagName ("Light"); //list of <Light> nodes
        Logger.Log("   found " + lightList.Count.ToString() + " lights");
		for (int i = 0; i <lightList.Count; i++){
			Dictionary<string, string> lightAttributes = getNodeAttributes(lightList[i]); //a dictionary containing the attributes of the <Light> node

			string type;
			lightAttributes.TryGetValue("type", out type);
			string sizeStr;
			lightAttributes.TryGetValue("size", out sizeStr);
			string intStr;
			lightAttributes.TryGetValue("intensity", out intStr);

			string rowStr, colStr;
			// Lights store y first, then x, in coords. A missing or bad number parses as 0.
			lightAttributes.TryGetValue("y", out rowStr);
			lightAttributes.TryGetValue("x", out colStr);
			
			//Color
			string AStr, RStr, GStr, BStr;
			lightAttributes.TryGetValue("A", out AStr);
			lightAttributes.TryGetValue("R", out RStr);
			lightAttributes.TryGetValue("G", out GStr);
			lightAttributes.TryGetValue("B", out BStr);

            string animType;
            lightAttributes.TryGetValue("animType", out animType);

            float sizeFloat;
            // A missing size, intensity or color channel parses as 0. For example, a light with no
            // A attribute gets an alpha of 0.
            float.TryParse(sizeStr, out sizeFloat);
            float intFloat;
            float.TryParse(intStr, out intFloat);

			int row, col;
			int.TryParse(rowStr, out row);
			int.TryParse(colStr, out col);

			float a, r, g, b;
			float.TryParse(AStr, out a);
			float.TryParse(RStr, out r);
			float.TryParse(GStr, out g);
			float.TryParse(BStr, out b);

			LightInfo lightObj = new LightInfo();
			lightObj.type = type;
			lightObj.coords = new List<int>() {row, col};
			lightObj.size = sizeFloat;
			lightObj.intensity = intFloat;
			lightObj.A = a;
			lightObj.R = r;
			lightObj.G = g;
			lightObj.B = b;

            if (animType != null){ //further override setting size by a animation type
                lightObj.animType = animType;
            }

			lights.Add(lightObj);
		}

		//Parsing Rows of Tile Elevations
		XmlNodeList rowList = xmlDoc.GetElementsByTagName ("Row"); //list of <Row> nodes
		XmlNodeList rowElevsList = xmlDoc.GetElementsByTagName ("RowElev"); //list of <RowElev> nodes
		// Height is the count of <Row> nodes, including rows skipped below. A procgen level keeps
		// the height taken from ProcGenRules.
		if (!procGenLevel){
			levelHeight = rowList.Count;
		}
		for (int row = 0; row < rowList.Count; row++){
			// Rows and elevation rows are paired by position. A <Row> with no <RowElev> at the
			// same index is logged and skipped.
			if (rowElevsList.Count > row){
				string[] rowChars = rowList[row].InnerText.Split(','); //character data for the tiles in this row; e.g. "Grass_0,Grass_0,mountalt_0,Grass_0,mountainpeak2_0"
				string[] rowElevations = rowElevsList[row].InnerText.Split(','); //array of tile elevations for the tiles in this row; e.g. "0,0,1,0,2"
				// levelWidth is overwritten by each row that has an elevation row, so the last
				// such row sets the final width. A procgen level keeps its generated width.
				if (!procGenLevel){
					levelWidth = rowChars.Length;
				}

				// A row is only used when its char count equals its elevation count. A row that
				// fails the check adds no tiles at all, yet still counts toward levelHeight.
				if (rowChars.Length == rowElevations.Length){ //then proceed to add these tiles

					for (int col = 0; col < rowChars.Length; col++){
						// This check is always true here, because the lengths were already found
						// equal above.
						if (rowElevations.Length > col){ //To ensure this column has a parseable data value in rowElevations[]
							//Parse the character which corresponds to this tile
							string[] spaceAtributes = rowChars[col].ToString().Split('.'); //[0] == tileset, [1] == tileChar
							string tileset;
							// If the tileset name is missing from the <Tileset> map, tileset stays
							// null. getDataForTile then finds no match and returns an empty
							// dictionary, so every tile field below stays null or at its default.
							tilesets.TryGetValue(spaceAtributes[0], out tileset);
							string tileChar = spaceAtributes[1];

							// The dictionary returned here can be the library's own entry and not
							// a copy, so it must not be changed.
							Dictionary<string, string> tileData = getDataForTile(tileset, tileChar); //returns a dictionary with the tile's data
                                //"tileset" is also in the dictionary
							string tileID; 
							tileData.TryGetValue("id", out tileID);
							string fillType;
							tileData.TryGetValue("fillType", out fillType);
							string passability;
							tileData.TryGetValue("passability", out passability);
							string desc;
							tileData.TryGetValue("desc", out desc);
							string damage;
							tileData.TryGetValue("dmg", out damage);
							string element;
							tileData.TryGetValue("element", out element);
							string phase;
							tileData.TryGetValue("phase", out phase);
							string particles;
							tileData.TryGetValue("particles", out particles);
							string impactSound;
							tileData.TryGetValue("impactSound", out impactSound);

                            string special;
                            tileData.TryGetValue("special", out special);

							BattleSpace newSpace = new BattleSpace();
							newSpace.tileset = tileset;
							newSpace.tileID = tileID;
							newSpace.fillID = fillType;
							// The phase has to be set before the elevation block below, because
							// that block picks the flyer elevation by comparing newSpace.phase.
							if (phase != null){ //if it is null, then we assume BattleSpace's constructor set the Phase to "solid"
								newSpace.phase = phase;
							}
							// Elevation uses int.Parse, so a non-numeric entry in a <RowElev> row
							// throws out of parseLevel and stops the whole load, unlike the
							// TryParse calls elsewhere.
							newSpace.elevation = int.Parse(rowElevations[col]);
							if (newSpace.phase == "liquid"){
								// Liquid tiles put flyers one step above the listed elevation,
								// e.g. elevation 2 gives flyerElev 3.
								newSpace.flyerElev = int.Parse(rowElevations[col])+1; //one higher for flyers, so that they don't end up below the ground surface 
							}
							else if (newSpace.phase == "void"){ //void is like liquid, but always has an elevation of 0, as if participating in Phase As Elevation
                                    // Void tiles always give flyers an elevation of 1, whatever
                                    // number the <RowElev> entry holds.
                                    newSpace.flyerElev = 1; //so that they end up above their normal hover level on this tile -- void will be considered Elevation 1 for normal units, but a HoverLevel of 2
							}
							else { //Solid BattleSpaces
								// On solid tiles flyers share the ground elevation, so flyerElev
								// equals elevation.
								newSpace.flyerElev = int.Parse(rowElevations[col]);
							}
							if (passability != null){ //if it is null, then we assume BattleSpace's constructor set the Phase to "passable"
								newSpace.passability = passability;
							}

							if (desc != null){
								newSpace.description = desc; //optioanl field in terrain data
							}
							if (damage != null){
								// The damage field uses int.Parse, so a non-numeric dmg value
								// throws.
								newSpace.damage = int.Parse(damage); //optioanl field in terrain data
							}
							if (element != null){
								newSpace.element = element; //optioanl field in terrain data
							}

							if (particles != null){ //for adding particles into a map prefab using xml
								newSpace.particles = particles;
							}

							if (impactSound != null){ //thuds, when walking over tile, etc.
								newSpace.impactSound = impactSound;
							}

                            if (special != null){
                                Dictionary<string, int> statsToModify = new Dictionary<string, int>();

                                // The special string is a list of "stat,value" pairs joined by
                                // '/', e.g. "def,2/spd,-1" gives def=2 and spd=-1. A pair with no
                                // comma throws on [1], and a repeated stat throws on Add.
                                foreach (string statMod in Util.splitString(special, '/')){ //foundStat/value /anotherFoundStat/value
                                    List<string>  modifierComponents = Util.splitString(statMod, ','); //stat, value

                                    int value = 0;
                                    int.TryParse(modifierComponents[1], out value);
                                    statsToModify.Add(modifierComponents[0], value);
                                }

                                // The -1 duration makes these terrain modifiers permanent.
                                newSpace.receiveStatModifiers(statsToModify, -1); //set to permanent, because they can't be removed
                            }

							terrain.Add(newSpace); 

						}
					}
				}
				else{
                    Logger.Log("ERROR: level row " + row.ToString() + " does not match the length of the corresponding elevation data row!");
				}
			}
			else{
                Logger.Log("ERROR: level row " + row.ToString() + " has no corresponding elevation data row!");
			}
		}

		// Width plus height is compared with 48. For example, 25x24 gives 49 and allows path
		// clearing, while 24x24 gives 48 and does not. This is a global flag, so it carries over
		// between levels.
		if (levelWidth + levelHeight > 48){
			Util.allowPathClearingBehavior = true; //we're in a big level, so it's OK to clear a patch of units if they ar ebeing blocked
            Logger.Log("patch-clearing behavior is allowed based on level size");
		}
		else{
			Util.allowPathClearingBehavior = false; //disc the ability to clear patches of units which would otherwise block passage
            Logger.Log("patch-clearing behavior is NOT allowed based on level size");
		}

		//Parsing script-related nodes
        Logger.Log("   now getting script nodes");
        scripts = new List<Script>();
		XmlNodeList scriptList = xmlDoc.GetElementsByTagName ("Script"); //list of <Script> nodes
        Logger.Log("     ...found " + scriptList.Count.ToString() + " script nodes!");

        for (int i=0; i<scriptList.Count; i++){
            // Every child of <Script> that is not an <Action> is a name candidate, and only the
            // first one becomes scriptName. Later non-Action children are ignored.
            bool foundName = false;
            Script newScript = new Script();
            foreach (XmlNode item in scriptList[i].ChildNodes){
                if (item.Name == "Action"){
                    newScript.actions.Add(item.InnerText);
                }
                else if (!foundName){
                    newScript.scriptName = Util.stripLineBreaks(item.InnerText);
                    newScript.scriptName = Util.stripExcessSpaces(newScript.scriptName);
                    foundName = true;
                }
            }

            scripts.Add(newScript);
        }

        // Persistent scripts go after the map's own scripts, so map scripts come first in the
        // list. The map editor passes true here, which keeps them out of what it edits and saves.
        if (!ignorePersistentElements && (persistentScripts != null)){ //copy over persistent scripts from the primary campaign to this map
            foreach (Script item in persistentScripts){
                scripts.Add(item); //add them in, after we load all the map's normal scripts
            }
        }

		//Parsing dialogue-related nodes
        Logger.Log("   now getting dialogue nodes");
        dialogue = new List<Dialogue>();
		XmlNodeList dialogueList = xmlDoc.GetElementsByTagName ("Dialogue"); //list of <Dialogue> nodes
        Logger.Log("     ...found " + dialogueList.Count.ToString() + " dialogue nodes!");
        for (int i=0; i<dialogueList.Count; i++){
            Dialogue newDialogue = new Dialogue();
            // Every <Dialogue> must have a trigger attribute, or this cast throws. "onTurn/3"
            // splits into trigger "onTurn" and params "3".
            List<string> triggerAndParams = Util.splitStringInTwo(((XmlAttribute)dialogueList[i].Attributes.GetNamedItem("trigger")).Value, '/');
            newDialogue.trigger = triggerAndParams[0];
            if (triggerAndParams.Count > 1){
                newDialogue.triggerParams = triggerAndParams[1];
            }
            // Without a convID the dialogue gets an empty id and is treated as a dummy. The r
            // (repeatable) attribute is only read when a convID exists.
            if ( ((XmlAttribute)dialogueList[i].Attributes.GetNamedItem("convID")) != null){
                newDialogue.convID = ((XmlAttribute)dialogueList[i].Attributes.GetNamedItem("convID")).Value;

                if ( ((XmlAttribute)dialogueList[i].Attributes.GetNamedItem("r")) != null){
                    string repeatStr = ((XmlAttribute)dialogueList[i].Attributes.GetNamedItem("r")).Value;
                    if (repeatStr != null){
				        newDialogue.repeatable = Util.stringToBool(repeatStr);
			        }
                }
            }
            else{
                newDialogue.convID = ""; //empty string, to signify that it's a dummy
            }
            
            foreach (XmlNode item in dialogueList[i].ChildNodes){
                if (item.Name == "Branch"){
                    DialogueBranch newBranch = new DialogueBranch();
                    // The first child's text is split once on '/', so "Ann/Hello" gives speaker
                    // Ann, and text with no '/' has an empty speaker. A <Branch> with no child
                    // node throws.
                    List<string> dialogueAndSpeaker = Util.splitStringInTwo(Util.stripLineBreaks(item.FirstChild.Value), '/');
                    if (dialogueAndSpeaker.Count > 1){
                        newBranch.speakerName = dialogueAndSpeaker[0];
                        newBranch.text = dialogueAndSpeaker[1];
                    }
                    else {
                        newBranch.speakerName = "";
                        newBranch.text = dialogueAndSpeaker[0];
                    }

                    Dictionary<string, string> branchAttributes = getNodeAttributes(item);
                    if (branchAttributes.ContainsKey("num")){
                        string numStr;
                        branchAttributes.TryGetValue("num", out numStr);
                        int.TryParse( numStr, out newBranch.num);
                    }
                    if (branchAttributes.ContainsKey("name")){
                        branchAttributes.TryGetValue("name", out newBranch.branchName);
                    }
                    if (branchAttributes.ContainsKey("inputText")){
                        string showInputStr;
                        branchAttributes.TryGetValue("inputText", out showInputStr);
                        if (showInputStr != null){
                            newBranch.showInputField = Util.stringToBool(showInputStr);
                        }
                    }

                    foreach (XmlNode branchItem in item.ChildNodes){ //Parsing the child nodes of the <Branch> node
                        if (branchItem.Name == "Reply"){ //Getting <Reply> nodes
                            // Reply and Action children must contain text, because
                            // FirstChild.Value throws when FirstChild is null.
                            newBranch.replies.Add(branchItem.FirstChild.Value);
                        }
                        else if (branchItem.Name == "Action"){ //Getting <Action> nodes
                            newBranch.actions.Add(branchItem.FirstChild.Value);
                        }
                    }

                    newDialogue.branches.Add(newBranch);
                }
            }

            dialogue.Add(newDialogue);
        }

        // The same order applies as for scripts. Here a null persistent list is logged, but
        // nothing else happens.
        if (!ignorePersistentElements){ //copy over persistent dialogue from the primary campaign to this map
            if (persistentDialogue != null){
                foreach (Dialogue item in persistentDialogue){
                    dialogue.Add(item); //add them in, after we load all the map's normal dialogue
                }
            }
            else{
                Logger.Log("      ERROR: persistentDialogue is null!");
            }
        }

        //Narration nodes, which are not linked to a character
        narration = new List<string>();
        XmlNodeList narrationNodes = xmlDoc.GetElementsByTagName("Narration");
        Logger.Log("   found " + narrationNodes.Count.ToString() + " narration nodes");
        for (int i=0; i < narrationNodes.Count; i++){
            // One <Narration> node can hold several lines separated by '|', and each becomes its
            // own entry in order.
            List<string> unparsedDialogue = Util.splitString(narrationNodes[i].InnerText, '|');
            for (int j=0; j<unparsedDialogue.Count; j++){
                narration.Add(unparsedDialogue[j]);
            }
        }

		//Parsing NewRoster nodes
        newRosters = new Dictionary<int, string>();
		XmlNodeList newRosterNodes = xmlDoc.GetElementsByTagName ("NewRoster");
        Logger.Log("   found " + newRosterNodes.Count.ToString() + " new roster nodes");
		for (int i=0; i<newRosterNodes.Count; i++){
			int num = 0;
			string numStr;
			getNodeAttributes(newRosterNodes[i]).TryGetValue("num", out numStr);
			int.TryParse( numStr, out num);
            Logger.Log("   detected new roster with numStr " + numStr + " and parsed num " + num.ToString()); 

            // The first <NewRoster> with a given num wins. A missing or bad num becomes 0, so
            // several such nodes all clash on key 0.
            if (!newRosters.ContainsKey(num)){ //do not overwrite a roster that is already added, but keep track of duplicates if they are attempted
			// The roster is stored as the raw comma-separated text. ourRosterIDsStr is split but
			// never used.
			string rosterText = newRosterNodes[i].InnerText;
			List<string> ourRosterIDsStr = Util.splitString(rosterText, ',');
			newRosters.Add(num, rosterText);
                Logger.Log("      roster " + num.ToString() + ": " + rosterText);
            }
            else{
                Logger.Log("      skipping--there is already a roster " + num.ToString() + "!");
            }
		}

        menus = new List<MenuData>();

        //Parsing Menu nodes
        XmlNodeList menuNodes = xmlDoc.GetElementsByTagName ("Menu"); //list of <Menu> nodes
        Logger.Log("     ...found " + menuNodes.Count.ToString() + " menu nodes!");
        for (int n=0; n<menuNodes.Count; n++){
            MenuData newMenu = new MenuData();
            // A menu's name is its first child's text, so a <Menu> must begin with a text node
            // before any <Btn>.
            newMenu.name = Util.stripLineBreaks(menuNodes[n].FirstChild.Value);
            newMenu.name = Util.stripExcessSpaces(newMenu.name);

            Dictionary<string, string> attributes = getNodeAttributes(menuNodes[n]);
            //Text attribute
            if (attributes.ContainsKey("txt")){ 
                string menuText;
                attributes.TryGetValue("txt", out menuText);
                newMenu.text = menuText;
            }

            foreach (XmlNode item in menuNodes[n].ChildNodes){ //Parsing the child nodes of the <Menu> node
                if (item.Name == "Btn"){ //Getting <Btn> nodes
                    MenuButtonData newBtnData = new MenuButtonData();
                    Dictionary<string, string> btnAttributes = getNodeAttributes(item);

                    btnAttributes.TryGetValue("name", out newBtnData.name);
                    btnAttributes.TryGetValue("runScript", out newBtnData.runsScript);

                    if (btnAttributes.ContainsKey("explanation")){
                        btnAttributes.TryGetValue("explanation", out newBtnData.explanation);
                    }

                    //Parsing GrayOut
                    if (btnAttributes.ContainsKey("grayOut")){
                        string warningsStr;
                        btnAttributes.TryGetValue("grayOut", out warningsStr);
                        // grayOut entries are separated by '|' and their parts by '/'. For
                        // example, "gold/0-10/Too poor" makes one warning. Entries with fewer than
                        // three parts are dropped without any log.
                        List<string> warningsList = Util.splitString(warningsStr, '|'); //List of individual conditionTrigger/condition/textPopup
                        for (int i=0; i<warningsList.Count; i++){
                            List<string> warningComponents = Util.splitString(warningsList[i], '/'); //Condition-token/condtion-range/warning-popup

                            if (warningComponents.Count > 2){ //Serious warning
                                MenuWarning newWarning = new MenuWarning();
                                newWarning.type = "grayOut";
                                newWarning.basedOn = warningComponents[0];
                                newWarning.withinRange.Parse(warningComponents[1]);
                                newWarning.warningText = warningComponents[2];
                                newBtnData.warnings.Add(newWarning);
                            }
                        }
                    }

                    //Parsing Warn
                    if (btnAttributes.ContainsKey("warn")){
                        string warningsStr;
                        btnAttributes.TryGetValue("warn", out warningsStr);
                        List<string> warningsList = Util.splitString(warningsStr, '|'); //List of individual yesNo/condition/yesNo-popup
                        for (int i=0; i<warningsList.Count; i++){
                            List<string> warningComponents = Util.splitString(warningsList[i], '/'); //Condition-token/condtion-range/warning-popup

                            // A yesNo warning is built the same way as grayOut, and only the type
                            // string differs.
                            if (warningComponents.Count > 2){ //Serious warning
                                MenuWarning newWarning = new MenuWarning();
                                newWarning.type = "yesNo";
                                newWarning.basedOn = warningComponents[0];
                                newWarning.withinRange.Parse(warningComponents[1]);
                                newWarning.warningText = warningComponents[2];
                                newBtnData.warnings.Add(newWarning);
                            }
                        }
                    }

                    newMenu.buttons.Add(newBtnData);
                }
            }

            menus.Add(newMenu);
        }

        shops = new List<ShopData>();

        //Parsing Shop nodes
        XmlNodeList shopNodes = xmlDoc.GetElementsByTagName ("Shop"); //list of <Shop> nodes
        Logger.Log("     ...found " + shopNodes.Count.ToString() + " shop nodes!");
        for (int n=0; n<shopNodes.Count; n++){
            ShopData newShop = new ShopData();
            // The shop name comes from the first child text node, which must exist and hold text.
            newShop.name = Util.stripLineBreaks(shopNodes[n].FirstChild.Value); //required
            newShop.name = Util.stripExcessSpaces(newShop.name);
            Logger.Log("    shop name: " + newShop.name);


            Dictionary<string, string> shopAttributes = getNodeAttributes(shopNodes[n]);


            //Parsing stats, if there are any
            if (shopAttributes.ContainsKey("costPercent")){
                newShop.costPercentStr = shopAttributes["costPercent"];
                newShop.costPercent = Util.getIntFromString(shopAttributes["costPercent"]);
            }

            if (shopAttributes.ContainsKey("salePricePercent")){
                newShop.salePricePercentStr = shopAttributes["salePricePercent"];
                newShop.baseSalePricePercent = Util.getIntFromString(shopAttributes["salePricePercent"]);
            }

            if (shopAttributes.ContainsKey("foodCostPercent")){
                newShop.foodCostPercentStr = shopAttributes["foodCostPercent"];
                newShop.foodCostPercent = Util.getIntFromString(shopAttributes["foodCostPercent"]);
            }

            if (shopAttributes.ContainsKey("itemQuality")){
                newShop.itemQuality = Util.getIntFromString(shopAttributes["itemQuality"]);
            }

            if (shopAttributes.ContainsKey("qualityVariance")){
                newShop.qualityVariance = Util.getIntFromString(shopAttributes["qualityVariance"]);
            }


            //Parsing out Stock child nodes
            foreach (XmlNode item in shopNodes[n].ChildNodes){ //node-level attributes, with names of glossary items
                if (item.Name == "Stock"){
                    
                    Stock newStock = new Stock();
                    newStock.itemNames = Util.splitString(item.InnerText, ',');

                    Dictionary<string, string> stockAttributes = getNodeAttributes(item);
                    // type is expected on every <Stock>, but a missing type only leaves category
                    // null.
                    stockAttributes.TryGetValue("type", out newStock.category); //required

                    if (stockAttributes.ContainsKey("materials")){
                        stockAttributes.TryGetValue("materials", out newStock.materials);
                    }

                    if (stockAttributes.ContainsKey("chance")){
                        string chanceStr;
                        stockAttributes.TryGetValue("chance", out chanceStr);
                        int.TryParse(chanceStr, out newStock.chance);
                    }

                    if (stockAttributes.ContainsKey("num")){
                        string numStr;
                        stockAttributes.TryGetValue("num", out numStr);
                        // A num that fails to parse is only logged. The stock entry is still
                        // added, with numToPick left as Parse left it.
                        if ( !newStock.numToPick.Parse(numStr) ){
                            Logger.Log("          ERROR: failed to parse newStock.numToPick: " + numStr);
                        }
                    }

                    newShop.stock.Add(newStock);
                }
            }



            shops.Add(newShop);
        }


	}

	/// <summary>
	/// A node with no attributes gives an empty dictionary, not null.
	/// </summary>
	static Dictionary<string, string> getNodeAttributes(XmlNode node){ //returns dictionary of attributes for a given XMLNode (like a tag with 4 or 5 attributes)
		Dictionary<string,string> attributesDict = new Dictionary<string, string>();
		for (int n=0; n<node.Attributes.Count; n++){
			attributesDict.Add(node.Attributes[n].Name, node.Attributes[n].Value);
		}

		return attributesDict;
	}

	/// <summary>
	/// Returns an empty dictionary when nothing matches or the library has not been passed in. On a
	/// match it returns the library's own dictionary.
	/// </summary>
	static Dictionary<string, string> getDataForTile(string tileset, string tileChar){ //looks up the character in the tile dictionary and returns the tile's data if there's a match
		Dictionary <string, string> tileData = new Dictionary<string, string>();

		if (tileLibrary != null){
			for (int t = 0; t < tileLibrary.Count; t++){
				string tileBySet;
				string tileByChar;

				tileLibrary[t].TryGetValue("tileset", out tileBySet);
				tileLibrary[t].TryGetValue("char", out tileByChar);

				if (tileBySet != null && tileByChar != null){
					if (tileByChar == tileChar && tileBySet == tileset){
						tileData = tileLibrary[t]; //return the tile's data dictionary, including "tileset" too
						break;
					}
				}

			}
		}

		return tileData;
	}

	/// <summary>
	/// Unlike getDataForTile, this throws if tileLibrary was never set, and it logs an error when
	/// there is no match.
	/// </summary>
	public static Dictionary<string, string> getDataForTileByID(string tileset, string tileID){ //looks up the ID in the tile dictionary and returns the tile's data if there's a match.
		Dictionary <string, string> tileData = new Dictionary<string, string>();

		bool foundSpriteData = false;
		for (int t = 0; t < tileLibrary.Count; t++){
			string tileBySet;
			string tileByID;

			tileLibrary[t].TryGetValue("tileset", out tileBySet);
			tileLibrary[t].TryGetValue("id", out tileByID);

			if (tileBySet != null && tileByID != null){
				if (tileByID == tileID && tileBySet == tileset){
					tileData = tileLibrary[t]; //return the tile's data dictionary, including "tileset" too
					foundSpriteData = true;
					break;
				}
			}
		}

		if (!foundSpriteData){
            Logger.Log("ERROR: could not find data for tileID " + tileID + " in tileset " + tileset + "!");
		}

		return tileData;
	}

	/// <summary>
	/// Returns an empty string when nothing matches. It returns null when a matching entry has no
	/// "char", since TryGetValue resets the out value.
	/// </summary>
	public static string getTileCharacter(string tileset, string tileID){ //looks up the combined tilemap ID and returns the tile's character from the library
		string tileChar = "";

		for (int t = 0; t < tileLibrary.Count; t++){ //go through each <Tile> node in the library
			string tileBySet;
			string tileByID;

			tileLibrary[t].TryGetValue("tileset", out tileBySet);
			tileLibrary[t].TryGetValue("id", out tileByID);

			if (tileBySet != null && tileByID != null){
				if (tileBySet == tileset && tileByID == tileID){
					tileLibrary[t].TryGetValue("char", out tileChar);
					break;
				}
			}

		}

		return tileChar;
	}
}
