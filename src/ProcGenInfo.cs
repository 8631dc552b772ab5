/*
 * Holds the settings for one procedurally generated map, filled from a list of XML rule nodes.
 * ParseXMLNodes walks the nodes once. Dimensions and each object or army group are read straight
 * away, while the other rules are buffered as raw strings and converted into fields only after the
 * loop. Object and army groups are appended and never cleared, so repeated calls accumulate them,
 * whereas single-value settings are overwritten on every call.
 */
using System.Collections.Generic;
using System.Xml;

public class ProcGenInfo
{
    /// <summary>
    /// ParseXMLNodes never assigns seed, so it keeps -1 unless set elsewhere.
    /// </summary>
    public int seed = -1;
    public int mapWidth;
    public int mapHeight;
    public string genLogic = "Open";
    public List<string> tilesets = new List<string>();
    public List<string> hazardSets = new List<string>();
    /// <summary>
    /// These ranges start at (0, 0) and are replaced via intRng.Parse at the end of ParseXMLNodes.
    /// </summary>
    public intRng hazardFreq = new intRng(0, 0);
    public intRng hazardArea = new intRng(0, 0);
    public intRng maxElev = new intRng(0, 0);
    public intRng elevSmoothing = new intRng(0, 0);
    public intRng deploymentSpawns = new intRng(0, 0);
    public int deploymentArmy;
    public List<ProcGenObjGroup> objectsToGenerate = new List<ProcGenObjGroup>();
    public List<ProcGenArmyGroup> armiesToGenerate = new List<ProcGenArmyGroup>();

    /// <summary>
    /// Apart from isUnique, every attribute read here must exist, since GetNamedItem returns null
    /// for a missing attribute and reading its Value then throws. Node order only matters among
    /// repeats: a later Logic, Hazards or similar node replaces an earlier one's buffered text.
    /// </summary>
    public void ParseXMLNodes(XmlNodeList ruleNodes)
    {
        // Each buffer starts empty, so a rule with no node still reaches the conversions below
        // with an empty string; for example, a missing Deployment node leaves deploymentArmy at 0.
        string logic = "";
        string tileset = "";
        string hazardset = "";
        string hazFreq = "";
        string hazArea = "";
        string elev = "";
        string smooth = "";
        string deplSpawns = "";
        string deplArmy = "";

        for (int e = 0; e < ruleNodes.Count; e++)
        {
            // Map Dimensions
            if (ruleNodes[e].Name == "Dimensions")
            {
                // A failed parse still assigns the out field, so width="abc" sets mapWidth to 0.
                int.TryParse(ruleNodes[e].Attributes.GetNamedItem("width").Value.ToString(), out mapWidth);
                int.TryParse(ruleNodes[e].Attributes.GetNamedItem("height").Value.ToString(), out mapHeight);
            }
            // Map Logic
            else if (ruleNodes[e].Name == "Logic")
            {
                logic = ruleNodes[e].InnerText.ToString();
            }
            // List of tilesets
            else if (ruleNodes[e].Name == "Tilesets")
            {
                tileset = ruleNodes[e].InnerText.ToString();
            }
            // List of Hazardsets
            else if (ruleNodes[e].Name == "HazardSets")
            {
                hazardset = ruleNodes[e].InnerText.ToString();
            }
            // Hazards
            else if (ruleNodes[e].Name == "Hazards")
            {
                // Kept as text here and handed to intRng.Parse after the loop.
                hazFreq = ruleNodes[e].Attributes.GetNamedItem("frequency").Value.ToString();
                hazArea = ruleNodes[e].Attributes.GetNamedItem("area").Value.ToString();
            }
            // Terrain Elevation
            else if (ruleNodes[e].Name == "Elevation")
            {
                elev = ruleNodes[e].Attributes.GetNamedItem("maximum").Value.ToString();
                smooth = ruleNodes[e].Attributes.GetNamedItem("smoothing").Value.ToString();
            }
            // Deployment Rules
            else if (ruleNodes[e].Name == "Deployment")
            {
                deplSpawns = ruleNodes[e].Attributes.GetNamedItem("numOfSpots").Value.ToString();
                deplArmy = ruleNodes[e].Attributes.GetNamedItem("army").Value.ToString();
            }
            // Objects
            else if (ruleNodes[e].Name == "Objects")
            {
                string amt = ruleNodes[e].Attributes.GetNamedItem("num").Value.ToString();
                string types = ruleNodes[e].Attributes.GetNamedItem("types").Value.ToString();
                string itmChnc = ruleNodes[e].Attributes.GetNamedItem("itemChance").Value.ToString();
                string itmRng = ruleNodes[e].Attributes.GetNamedItem("itemCommonalityRange").Value.ToString();
                // Each Objects node adds its own group, so three such nodes yield three entries.
                ProcGenObjGroup og = new ProcGenObjGroup(amt, types, itmChnc, itmRng);
                objectsToGenerate.Add(og);
            }
            // Armies
            else if (ruleNodes[e].Name == "Armies")
            {
                int arm = 0;
                // A non-numeric army attribute leaves arm at 0.
                int.TryParse(ruleNodes[e].Attributes.GetNamedItem("army").Value.ToString(), out arm);
                bool uniq = false;
                // isUnique is optional; when absent, or when stringToBool falls back, the group is
                // not unique.
                if (ruleNodes[e].Attributes.GetNamedItem("isUnique") != null)
                {
                    uniq = Util.stringToBool(ruleNodes[e].Attributes.GetNamedItem("isUnique").Value.ToString(), false);
                }
                string amt = ruleNodes[e].Attributes.GetNamedItem("numOfUnits").Value.ToString();
                string grp = ruleNodes[e].Attributes.GetNamedItem("group").Value.ToString();
                string lvl = ruleNodes[e].Attributes.GetNamedItem("levelRange").Value.ToString();
                string cls = ruleNodes[e].Attributes.GetNamedItem("classes").Value.ToString();
                string fName = ruleNodes[e].Attributes.GetNamedItem("forceName").Value.ToString();
                string fSp = ruleNodes[e].Attributes.GetNamedItem("forceSpecies").Value.ToString();
                string itmChnc = ruleNodes[e].Attributes.GetNamedItem("itemChance").Value.ToString();
                string itmRng = ruleNodes[e].Attributes.GetNamedItem("itemCommonalityRange").Value.ToString();
                ProcGenArmyGroup ag = new ProcGenArmyGroup(arm, amt, lvl, cls, fName, fSp, uniq, itmChnc, itmRng);
                // The group number is written into the new object after construction, so an
                // unparseable group attribute gives groupNum 0.
                int.TryParse(grp, out ag.groupNum);
                armiesToGenerate.Add(ag);
            }
        }

        // Converting only after the loop means the last node of each kind wins.
        genLogic = logic;

        // Slash-separated text, such as "a/b", is split on '/' into separate entries.
        tilesets = Util.splitString(tileset, '/');
        hazardSets = Util.splitString(hazardset, '/');

        hazardFreq.Parse(hazFreq);
        hazardArea.Parse(hazArea);

        maxElev.Parse(elev);
        elevSmoothing.Parse(smooth);

        deploymentSpawns.Parse(deplSpawns);
        // An empty or non-numeric army value sets deploymentArmy to 0.
        int.TryParse(deplArmy, out deploymentArmy);
    }
}
