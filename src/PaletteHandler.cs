/*
 * Builds colour tables for character art and writes them into Unity materials. There are two kinds
 * of data. Portrait palettes are parsed from string dictionaries by createPortraitPalettes and
 * hold hue, lightness, saturation and contrast values, looked up by category, subcategory and
 * number. The numbered RGB colour lists are hard-coded in createPalettes, which getPalette runs on
 * first use. colorPortraitAsset sends the portrait values to a material's shader floats, and
 * paletteSwap writes colour lists to numbered "_Default…"/"_New…" colour properties. All state
 * lives in public static fields, so every caller shares it and each rebuild replaces it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public static class PaletteHandler
{

    /// <summary>
    /// Filled only by createPortraitPalettes, which swaps in a new list. Until then every portrait
    /// lookup misses and returns a fresh Palette.
    /// </summary>
    public static List<Palette> portraitPalettes = new List<Palette>();

    /// <summary>
    /// Army colour names mapped to the integer keys 0–6 used by armyPalettes, armyReduxPalettes,
    /// armyJewelPalettes and spiritPalettes. Keys are matched case-sensitively, so "red" is not
    /// found.
    /// </summary>
    public static Dictionary<string, int> armyPaletteReference = new Dictionary<string, int>()
    {
        {"Violet", 0},
        {"Red", 1},
        {"Blue", 2},
        {"Green", 3},
        {"Yellow", 4},
        {"White", 5},
        {"Black", 6},
    };

    /// <summary>
    /// Reverse of armyPaletteReference (number to name). It stays null until getArmyPaletteName is
    /// first called with a number that exists, and it is rebuilt on every such call.
    /// </summary>
    public static Dictionary<int, string> paletteNameReference;

    /// <summary>
    /// Keys 0–6, each holding 15 colours. getPalette also treats this field as the "already built"
    /// flag: when it is null or empty, all tables are rebuilt.
    /// </summary>
    public static Dictionary<int, List<Color>> armyPalettes;
    /// <summary>
    /// Keys 0–6 with 6 colours each. getPalette serves these for the "clothes" type unless the
    /// species is "Spirit".
    /// </summary>
    public static Dictionary<int, List<Color>> armyReduxPalettes;
    /// <summary>
    /// Keys 0–6 with 6 colours each, served for the "jewel" type whatever the species.
    /// </summary>
    public static Dictionary<int, List<Color>> armyJewelPalettes;
    /// <summary>
    /// Human skin: keys 0–4, 3 colours each. Lissit and Spriggat skin: keys 0–3, 3 colours each.
    /// </summary>
    public static Dictionary<int, List<Color>> skinPalettesHuman;
    public static Dictionary<int, List<Color>> skinPalettesLissit;
    public static Dictionary<int, List<Color>> skinPalettesSpriggat;
    /// <summary>
    /// Human and Lissit hair use keys 0–7 with 2 colours each. Spriggat hair uses the same list
    /// objects as Spriggat skin.
    /// </summary>
    public static Dictionary<int, List<Color>> hairPalettesHuman;
    public static Dictionary<int, List<Color>> hairPalettesLissit;
    public static Dictionary<int, List<Color>> hairPalettesSpriggat;
    /// <summary>
    /// Human eyes: keys 0–5, one colour each. Lissit and Spriggat share one table with keys 0–4 and
    /// two colours each.
    /// </summary>
    public static Dictionary<int, List<Color>> eyePalettesHuman;
    public static Dictionary<int, List<Color>> eyePalettesLissitSprig;
    /// <summary>
    /// Keys 0–6, 3 colours each. Spirit-species requests for skin, hair, eye and clothes all read
    /// from here.
    /// </summary>
    public static Dictionary<int, List<Color>> spiritPalettes;


    /// <summary>
    /// Maps 0–255 channel values onto Unity's 0–1 float range. Example: createColor(255, 128, 0)
    /// gives (1, 0.502, 0, 1), because alpha defaults to 255, which is fully opaque. Inputs are not
    /// clamped, so values outside 0–255 give floats outside 0–1.
    /// </summary>
    public static Color createColor(int r, int g, int b, int a = 255)
    {
        return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
    }

    /// <summary>
    /// True only when the name is an exact, case-sensitive key of armyPaletteReference.
    /// Dictionary.ContainsKey throws ArgumentNullException when passed null.
    /// </summary>
    public static bool isValidArmyColor(string strToCheck)
    {
        var result = false;
        if (PaletteHandler.armyPaletteReference.ContainsKey(strToCheck))
        {
            result = true;
        }
        return result;
    }


    /// <summary>
    /// Turns each string dictionary into one Palette, keeping input order, so the list index
    /// matches the dictionary index. The whole list is replaced, not appended to, so calling this
    /// again drops every earlier palette.
    /// </summary>
    public static void createPortraitPalettes(List<Dictionary<string, string>> paletteDictionaries)
    {
        Logger.Log("running createPortraitPalettes(); converting " + paletteDictionaries.Count + " paletteDictionaries");

        // A new list is assigned rather than the old one cleared. Any caller still holding the
        // previous list keeps its old contents.
        portraitPalettes = new List<Palette>();

        for (int i = 0; i < paletteDictionaries.Count; ++i)
        {
            Palette tmpPalette = new Palette();
            // Keys are compared exactly. Unrecognised keys are skipped silently, and a missing key
            // leaves that Palette field at whatever the Palette constructor gives it.
            foreach (KeyValuePair<string, string> dict in paletteDictionaries[i])
            {

                if (dict.Key.ToString() == "pName")
                {
                    tmpPalette.paletteName = dict.Value.ToString();
                }
                else if (dict.Key.ToString() == "category")
                {
                    tmpPalette.category = dict.Value.ToString();
                }
                else if (dict.Key.ToString() == "subcategory")
                {
                    tmpPalette.subcategory = dict.Value.ToString();
                }
                else if (dict.Key.ToString() == "pNum")
                {
                    // int.Parse throws FormatException on non-numeric text such as "3a", which
                    // aborts the whole conversion part-way. The new list then holds only the
                    // palettes finished before the bad entry.
                    tmpPalette.num = int.Parse(dict.Value.ToString());
                }
                else if (dict.Key.ToString() == "hue")
                {
                    // float.Parse uses the current thread culture, so the decimal separator
                    // expected in these strings follows that culture's number format.
                    tmpPalette.hue = float.Parse(dict.Value.ToString());
                }
                else if (dict.Key.ToString() == "lightness")
                {
                    tmpPalette.lightness = float.Parse(dict.Value.ToString());
                }
                else if (dict.Key.ToString() == "saturation")
                {
                    tmpPalette.saturation = float.Parse(dict.Value.ToString());
                }
                else if (dict.Key.ToString() == "contrast")
                {
                    tmpPalette.contrast = float.Parse(dict.Value.ToString());
                }
            }

            // Added even if no key matched, so an empty dictionary still yields one default-valued
            // Palette at this index.
            portraitPalettes.Add(tmpPalette);
        }

        Logger.Log("   created portraitPalettes with " + portraitPalettes.Count + " entries");
    }


    /// <summary>
    /// Returns the last palette whose category, subcategory and number all match exactly. If none
    /// does, it returns a new default Palette instead of null, so callers can read its fields
    /// without a null check.
    /// </summary>
    public static Palette getPortraitPalette(string category, string subcategory, int paletteNum)
    {

        // The fallback result. Its field values depend on the Palette constructor.
        Palette result = new Palette();

        // Scanning from the end means later entries override earlier duplicates. For example, if
        // items 3 and 9 are both ("Army", "Primary", 2), item 9 is returned.
        for (int i = portraitPalettes.Count - 1; i >= 0; i--)
        {
            if (portraitPalettes[i].category == category && portraitPalettes[i].subcategory == subcategory && portraitPalettes[i].num == paletteNum)
            {
                result = portraitPalettes[i];
                break;
            }
        }

        return result;
    }


    /// <summary>
    /// Builds a two-palette PortraitColors for an army: the "Army"/"Primary" palette first, then
    /// "Army"/"Secondary", both sharing the number found from the colour name. An unknown name
    /// resolves to number 0, and any missing portrait palette comes back as a default Palette.
    /// </summary>
    public static PortraitColors getArmyPalettes(string armyColorName)
    {
        // The number comes from the portrait data's own "Army" entries, not from
        // armyPaletteReference. The two mappings can therefore disagree if the loaded data numbers
        // colours differently.
        int colorNum = armyColorNameToPortraitPaletteNum(armyColorName);
        Palette primaryPalette = getPortraitPalette("Army", "Primary", colorNum);
        Palette secondaryPalette = getPortraitPalette("Army", "Secondary", colorNum);

        List<Palette> tmpPalettes = new List<Palette>();
        tmpPalettes.Add(primaryPalette);
        tmpPalettes.Add(secondaryPalette);


        // palettesName records the name exactly as passed, even when no palette with that name was
        // found.
        return new PortraitColors(tmpPalettes)
        {
            palettesName = armyColorName
        };
    }

    /// <summary>
    /// Finds the last "Army" portrait palette whose paletteName equals the argument and returns its
    /// num. It returns 0 when nothing matches, which cannot be told apart from a real match
    /// numbered 0.
    /// </summary>
    private static int armyColorNameToPortraitPaletteNum(string armyColorName)
    {
        int result = 0;

        for (int i = portraitPalettes.Count - 1; i >= 0; i--)
        {
            if (portraitPalettes[i].category == "Army" && portraitPalettes[i].paletteName == armyColorName)
            {
                result = portraitPalettes[i].num;
                break;
            }
        }

        return result;
    }



    /// <summary>
    /// Looks up one portrait palette and appends it to the given PortraitColors. It changes the
    /// passed object itself and returns that same instance, so calls can be chained. A lookup miss
    /// appends a default Palette.
    /// </summary>
    public static PortraitColors addPalette(PortraitColors existingPalettes, string category, string subcategory, int paletteNum)
    {

        existingPalettes.add(getPortraitPalette(category, subcategory, paletteNum));

        return existingPalettes;
    }








    /// <summary>
    /// Allocates a new dictionary for every table before filling it, so calling this again replaces
    /// the tables rather than hitting duplicate-key errors from Dictionary.Add. Callers that saved
    /// an old dictionary or list keep the old objects.
    /// </summary>
    public static void createPalettes()
    {



        // base-palette-army_main
        armyPalettes = new Dictionary<int, List<Color>>();
        // Army palettes come in three runs: 6 colours, then 4, then 5, for 15 in total.
        // paletteSwap writes this 15-entry list exactly into shader slots 1–15.
        var baseArmyPalette = new List<Color>();

        baseArmyPalette.Add(PaletteHandler.createColor(30, 24, 58));
        baseArmyPalette.Add(PaletteHandler.createColor(46, 26, 107));
        baseArmyPalette.Add(PaletteHandler.createColor(82, 38, 126));
        baseArmyPalette.Add(PaletteHandler.createColor(109, 0, 255));
        baseArmyPalette.Add(PaletteHandler.createColor(113, 63, 207));
        baseArmyPalette.Add(PaletteHandler.createColor(135, 96, 210));

        baseArmyPalette.Add(PaletteHandler.createColor(108, 90, 129));
        baseArmyPalette.Add(PaletteHandler.createColor(145, 131, 175));
        baseArmyPalette.Add(PaletteHandler.createColor(159, 161, 208));
        baseArmyPalette.Add(PaletteHandler.createColor(154, 133, 255));

        baseArmyPalette.Add(PaletteHandler.createColor(64, 23, 23));
        baseArmyPalette.Add(PaletteHandler.createColor(94, 33, 33));
        baseArmyPalette.Add(PaletteHandler.createColor(138, 46, 46));
        baseArmyPalette.Add(PaletteHandler.createColor(185, 60, 60));
        baseArmyPalette.Add(PaletteHandler.createColor(248, 76, 76));

        // Key 0 lines up with "Violet" in armyPaletteReference. Keys 1–6 below follow that map's
        // order.
        armyPalettes.Add(0, baseArmyPalette);

        // base-palette-army_redux
        var reduxV1RedPalette = new List<Color>();
        reduxV1RedPalette.Add(PaletteHandler.createColor(51, 10, 10));
        reduxV1RedPalette.Add(PaletteHandler.createColor(85, 27, 36));
        reduxV1RedPalette.Add(PaletteHandler.createColor(126, 38, 38));

        reduxV1RedPalette.Add(PaletteHandler.createColor(176, 40, 28));
        reduxV1RedPalette.Add(PaletteHandler.createColor(157, 56, 47));
        reduxV1RedPalette.Add(PaletteHandler.createColor(207, 77, 51));

        reduxV1RedPalette.Add(PaletteHandler.createColor(124, 98, 95));
        reduxV1RedPalette.Add(PaletteHandler.createColor(166, 142, 140));
        reduxV1RedPalette.Add(PaletteHandler.createColor(199, 174, 168));
        reduxV1RedPalette.Add(PaletteHandler.createColor(224, 148, 148));

        reduxV1RedPalette.Add(PaletteHandler.createColor(38, 44, 41));
        reduxV1RedPalette.Add(PaletteHandler.createColor(50, 63, 49));
        reduxV1RedPalette.Add(PaletteHandler.createColor(73, 96, 62));
        reduxV1RedPalette.Add(PaletteHandler.createColor(103, 126, 68));
        reduxV1RedPalette.Add(PaletteHandler.createColor(128, 157, 77));

        // Same 6/4/5 layout as key 0, so index 5 here is the same role of colour as index 5 in
        // every other army palette.
        armyPalettes.Add(1, reduxV1RedPalette);

        // base-palette-army_redux
        var reduxV1BluePalette = new List<Color>();
        reduxV1BluePalette.Add(PaletteHandler.createColor(20, 17, 45));
        reduxV1BluePalette.Add(PaletteHandler.createColor(28, 52, 89));
        reduxV1BluePalette.Add(PaletteHandler.createColor(40, 80, 134));

        reduxV1BluePalette.Add(PaletteHandler.createColor(31, 144, 255));
        reduxV1BluePalette.Add(PaletteHandler.createColor(40, 108, 175));
        reduxV1BluePalette.Add(PaletteHandler.createColor(67, 139, 208));

        reduxV1BluePalette.Add(PaletteHandler.createColor(90, 97, 129));
        reduxV1BluePalette.Add(PaletteHandler.createColor(131, 144, 175));
        reduxV1BluePalette.Add(PaletteHandler.createColor(138, 197, 224));
        reduxV1BluePalette.Add(PaletteHandler.createColor(119, 192, 243));

        reduxV1BluePalette.Add(PaletteHandler.createColor(51, 31, 46));
        reduxV1BluePalette.Add(PaletteHandler.createColor(71, 42, 60));
        reduxV1BluePalette.Add(PaletteHandler.createColor(101, 62, 90));
        reduxV1BluePalette.Add(PaletteHandler.createColor(118, 81, 105));
        reduxV1BluePalette.Add(PaletteHandler.createColor(144, 90, 140));

        armyPalettes.Add(2, reduxV1BluePalette);

        // base-palette-army_redux
        var reduxV1GreenPalette = new List<Color>();
        reduxV1GreenPalette.Add(PaletteHandler.createColor(29, 47, 31));
        reduxV1GreenPalette.Add(PaletteHandler.createColor(35, 72, 51));
        reduxV1GreenPalette.Add(PaletteHandler.createColor(52, 111, 56));

        reduxV1GreenPalette.Add(PaletteHandler.createColor(106, 195, 75));
        reduxV1GreenPalette.Add(PaletteHandler.createColor(72, 139, 65));
        reduxV1GreenPalette.Add(PaletteHandler.createColor(100, 173, 72));

        reduxV1GreenPalette.Add(PaletteHandler.createColor(90, 129, 101));
        reduxV1GreenPalette.Add(PaletteHandler.createColor(131, 175, 141));
        reduxV1GreenPalette.Add(PaletteHandler.createColor(125, 191, 127));
        reduxV1GreenPalette.Add(PaletteHandler.createColor(82, 185, 75));

        reduxV1GreenPalette.Add(PaletteHandler.createColor(59, 44, 33));
        reduxV1GreenPalette.Add(PaletteHandler.createColor(88, 74, 40));
        reduxV1GreenPalette.Add(PaletteHandler.createColor(142, 118, 47));
        reduxV1GreenPalette.Add(PaletteHandler.createColor(185, 178, 70));
        reduxV1GreenPalette.Add(PaletteHandler.createColor(205, 206, 70));

        armyPalettes.Add(3, reduxV1GreenPalette);

        // base-palette-army_redux
        var reduxV1YellowPalette = new List<Color>();
        reduxV1YellowPalette.Add(PaletteHandler.createColor(58, 43, 24));
        reduxV1YellowPalette.Add(PaletteHandler.createColor(86, 63, 21));
        reduxV1YellowPalette.Add(PaletteHandler.createColor(143, 110, 20));
        reduxV1YellowPalette.Add(PaletteHandler.createColor(237, 223, 18));
        reduxV1YellowPalette.Add(PaletteHandler.createColor(184, 160, 0));
        reduxV1YellowPalette.Add(PaletteHandler.createColor(225, 209, 55));

        reduxV1YellowPalette.Add(PaletteHandler.createColor(117, 109, 82));
        reduxV1YellowPalette.Add(PaletteHandler.createColor(171, 153, 124));
        reduxV1YellowPalette.Add(PaletteHandler.createColor(225, 210, 132));
        reduxV1YellowPalette.Add(PaletteHandler.createColor(254, 255, 66));

        reduxV1YellowPalette.Add(PaletteHandler.createColor(23, 44, 64));
        reduxV1YellowPalette.Add(PaletteHandler.createColor(33, 56, 94));
        reduxV1YellowPalette.Add(PaletteHandler.createColor(46, 80, 138));
        reduxV1YellowPalette.Add(PaletteHandler.createColor(60, 125, 185));
        reduxV1YellowPalette.Add(PaletteHandler.createColor(76, 141, 200));

        armyPalettes.Add(4, reduxV1YellowPalette);

        // base-palette-army_redux
        var reduxV1WhitePalette = new List<Color>();
        reduxV1WhitePalette.Add(PaletteHandler.createColor(79, 69, 54));
        reduxV1WhitePalette.Add(PaletteHandler.createColor(124, 111, 95));
        reduxV1WhitePalette.Add(PaletteHandler.createColor(183, 171, 159));
        reduxV1WhitePalette.Add(PaletteHandler.createColor(255, 255, 255));
        reduxV1WhitePalette.Add(PaletteHandler.createColor(223, 219, 216));
        reduxV1WhitePalette.Add(PaletteHandler.createColor(247, 245, 242));

        reduxV1WhitePalette.Add(PaletteHandler.createColor(110, 110, 110));
        reduxV1WhitePalette.Add(PaletteHandler.createColor(153, 153, 153));
        reduxV1WhitePalette.Add(PaletteHandler.createColor(240, 237, 224));
        reduxV1WhitePalette.Add(PaletteHandler.createColor(255, 255, 255));

        reduxV1WhitePalette.Add(PaletteHandler.createColor(50, 26, 37));
        reduxV1WhitePalette.Add(PaletteHandler.createColor(85, 43, 61));
        reduxV1WhitePalette.Add(PaletteHandler.createColor(131, 58, 90));
        reduxV1WhitePalette.Add(PaletteHandler.createColor(163, 82, 117));
        reduxV1WhitePalette.Add(PaletteHandler.createColor(183, 102, 138));


        armyPalettes.Add(5, reduxV1WhitePalette);

        // base-palette-army_redux
        var reduxV1BlackPalette = new List<Color>();
        reduxV1BlackPalette.Add(PaletteHandler.createColor(33, 29, 23));
        reduxV1BlackPalette.Add(PaletteHandler.createColor(43, 43, 43));
        reduxV1BlackPalette.Add(PaletteHandler.createColor(57, 56, 71));
        reduxV1BlackPalette.Add(PaletteHandler.createColor(114, 110, 110));
        reduxV1BlackPalette.Add(PaletteHandler.createColor(87, 78, 71));
        reduxV1BlackPalette.Add(PaletteHandler.createColor(114, 110, 110));

        reduxV1BlackPalette.Add(PaletteHandler.createColor(0, 0, 0));
        reduxV1BlackPalette.Add(PaletteHandler.createColor(76, 76, 76));
        reduxV1BlackPalette.Add(PaletteHandler.createColor(105, 111, 134));
        reduxV1BlackPalette.Add(PaletteHandler.createColor(69, 67, 86));

        reduxV1BlackPalette.Add(PaletteHandler.createColor(50, 26, 37));
        reduxV1BlackPalette.Add(PaletteHandler.createColor(85, 43, 61));
        reduxV1BlackPalette.Add(PaletteHandler.createColor(131, 58, 90));
        reduxV1BlackPalette.Add(PaletteHandler.createColor(163, 82, 117));
        reduxV1BlackPalette.Add(PaletteHandler.createColor(183, 102, 138));

        armyPalettes.Add(6, reduxV1BlackPalette);

        // Each spirit palette N repeats entries 5, 8 and 9 of army palette N. For example, spirit
        // 0 is (135,96,210), (159,161,208), (154,133,255), which are army 0's sixth, ninth and
        // tenth colours. Changing one of those army colours does not update the copy here.
        spiritPalettes = new Dictionary<int, List<Color>>();
        List<Color> spiritPalette0 = new List<Color>();
        spiritPalette0.Add(PaletteHandler.createColor(135, 96, 210));
        spiritPalette0.Add(PaletteHandler.createColor(159, 161, 208));
        spiritPalette0.Add(PaletteHandler.createColor(154, 133, 255));
        spiritPalettes.Add(0, spiritPalette0);

        List<Color> spiritPalette1 = new List<Color>();
        spiritPalette1.Add(PaletteHandler.createColor(207, 77, 51));
        spiritPalette1.Add(PaletteHandler.createColor(199, 174, 168));
        spiritPalette1.Add(PaletteHandler.createColor(224, 148, 148));
        spiritPalettes.Add(1,spiritPalette1);


        List<Color> spiritPalette2 = new List<Color>();
        spiritPalette2.Add(PaletteHandler.createColor(67, 139, 208));
        spiritPalette2.Add(PaletteHandler.createColor(138, 197, 224));
        spiritPalette2.Add(PaletteHandler.createColor(119, 192, 243));
        spiritPalettes.Add(2, spiritPalette2);

        List<Color> spiritPalette3 = new List<Color>();
        spiritPalette3.Add(PaletteHandler.createColor(100, 173, 72));
        spiritPalette3.Add(PaletteHandler.createColor(125, 191, 127));
        spiritPalette3.Add(PaletteHandler.createColor(82, 185, 75));
        spiritPalettes.Add(3, spiritPalette3);

        List<Color> spiritPalette4 = new List<Color>();
        spiritPalette4.Add(PaletteHandler.createColor(225, 209, 55));
        spiritPalette4.Add(PaletteHandler.createColor(225, 210, 132));
        spiritPalette4.Add(PaletteHandler.createColor(254, 255, 66));
        spiritPalettes.Add(4, spiritPalette4);

        List<Color> spiritPalette5 = new List<Color>();
        spiritPalette5.Add(PaletteHandler.createColor(247, 245, 242));
        spiritPalette5.Add(PaletteHandler.createColor(240, 237, 224));
        spiritPalette5.Add(PaletteHandler.createColor(255, 255, 255));
        spiritPalettes.Add(5, spiritPalette5);

        List<Color> spiritPalette6 = new List<Color>();
        spiritPalette6.Add(PaletteHandler.createColor(114, 110, 110));
        spiritPalette6.Add(PaletteHandler.createColor(105, 111, 134));
        spiritPalette6.Add(PaletteHandler.createColor(69, 67, 86));
        spiritPalettes.Add(6, spiritPalette6);


        // Six colours per army number. Some entries repeat within a list, as in key 4's last two.
        armyJewelPalettes = new Dictionary<int, List<Color>>();

        List<Color> armyJewelPalette0 = new List<Color>();
        armyJewelPalette0.Add(PaletteHandler.createColor(237, 189, 230));
        armyJewelPalette0.Add(PaletteHandler.createColor(179, 122, 167));
        armyJewelPalette0.Add(PaletteHandler.createColor(208, 151, 177));
        armyJewelPalette0.Add(PaletteHandler.createColor(255, 234, 255));
        armyJewelPalette0.Add(PaletteHandler.createColor(95, 40, 91));
        armyJewelPalette0.Add(PaletteHandler.createColor(135, 172, 130));
        armyJewelPalettes.Add(0, armyJewelPalette0);

        List<Color> armyJewelPalette1 = new List<Color>();
        armyJewelPalette1.Add(PaletteHandler.createColor(255, 178, 170));
        armyJewelPalette1.Add(PaletteHandler.createColor(210, 128, 128));
        armyJewelPalette1.Add(PaletteHandler.createColor(255, 212, 212));
        armyJewelPalette1.Add(PaletteHandler.createColor(255, 255, 255));
        armyJewelPalette1.Add(PaletteHandler.createColor(147, 56, 56));
        armyJewelPalette1.Add(PaletteHandler.createColor(195, 93, 93));
        armyJewelPalettes.Add(1, armyJewelPalette1);

        List<Color> armyJewelPalette2 = new List<Color>();
        armyJewelPalette2.Add(PaletteHandler.createColor(170, 178, 255));
        armyJewelPalette2.Add(PaletteHandler.createColor(128, 128, 210));
        armyJewelPalette2.Add(PaletteHandler.createColor(212, 212, 255));
        armyJewelPalette2.Add(PaletteHandler.createColor(255, 255, 255));
        armyJewelPalette2.Add(PaletteHandler.createColor(56, 56, 147));
        armyJewelPalette2.Add(PaletteHandler.createColor(93, 93, 195));
        armyJewelPalettes.Add(2, armyJewelPalette2);

        List<Color> armyJewelPalette3 = new List<Color>();
        armyJewelPalette3.Add(PaletteHandler.createColor(170, 255, 178));
        armyJewelPalette3.Add(PaletteHandler.createColor(128, 210, 128));
        armyJewelPalette3.Add(PaletteHandler.createColor(212, 255, 212));
        armyJewelPalette3.Add(PaletteHandler.createColor(255, 255, 255));
        armyJewelPalette3.Add(PaletteHandler.createColor(56, 147, 56));
        armyJewelPalette3.Add(PaletteHandler.createColor(93, 195, 93));
        armyJewelPalettes.Add(3, armyJewelPalette3);

        List<Color> armyJewelPalette4 = new List<Color>();
        armyJewelPalette4.Add(PaletteHandler.createColor(143, 110, 20));
        armyJewelPalette4.Add(PaletteHandler.createColor(225, 209, 55));
        armyJewelPalette4.Add(PaletteHandler.createColor(184, 160, 0));
        armyJewelPalette4.Add(PaletteHandler.createColor(46, 80, 138));
        armyJewelPalette4.Add(PaletteHandler.createColor(60, 125, 185));
        armyJewelPalette4.Add(PaletteHandler.createColor(60, 125, 185));
        armyJewelPalettes.Add(4, armyJewelPalette4);

        List<Color> armyJewelPalette5 = new List<Color>();
        armyJewelPalette5.Add(PaletteHandler.createColor(183, 171, 159));
        armyJewelPalette5.Add(PaletteHandler.createColor(247, 245, 242));
        armyJewelPalette5.Add(PaletteHandler.createColor(223, 219, 216));
        armyJewelPalette5.Add(PaletteHandler.createColor(131, 58, 90));
        armyJewelPalette5.Add(PaletteHandler.createColor(131, 58, 90));
        armyJewelPalette5.Add(PaletteHandler.createColor(163, 82, 117));
        armyJewelPalettes.Add(5, armyJewelPalette5);

        List<Color> armyJewelPalette6 = new List<Color>();
        armyJewelPalette6.Add(PaletteHandler.createColor(57, 56, 71));
        armyJewelPalette6.Add(PaletteHandler.createColor(114, 110, 110));
        armyJewelPalette6.Add(PaletteHandler.createColor(87, 78, 71));
        armyJewelPalette6.Add(PaletteHandler.createColor(131, 58, 90));
        armyJewelPalette6.Add(PaletteHandler.createColor(163, 82, 117));
        armyJewelPalette6.Add(PaletteHandler.createColor(163, 82, 117));
        armyJewelPalettes.Add(6, armyJewelPalette6);



        // Six colours per army number, usually three of one hue followed by three of another.
        // These are what "clothes" requests get for non-Spirit species.
        armyReduxPalettes = new Dictionary<int, List<Color>>();

        // base-palette-custodian variant
        var reduxV1VioletPalette = new List<Color>();
        reduxV1VioletPalette.Add(PaletteHandler.createColor(82, 38, 186));
        reduxV1VioletPalette.Add(PaletteHandler.createColor(113, 63, 207));
        reduxV1VioletPalette.Add(PaletteHandler.createColor(135, 96, 210));

        reduxV1VioletPalette.Add(PaletteHandler.createColor(138, 46, 46));
        reduxV1VioletPalette.Add(PaletteHandler.createColor(186, 60, 60));
        reduxV1VioletPalette.Add(PaletteHandler.createColor(94, 33, 33));

        armyReduxPalettes.Add(0, reduxV1VioletPalette);

        // base-palette-cadet_vermillion
        var clothesRedPalette = new List<Color>();
        clothesRedPalette.Add(PaletteHandler.createColor(126, 28, 28));
        clothesRedPalette.Add(PaletteHandler.createColor(204, 77, 51));
        clothesRedPalette.Add(PaletteHandler.createColor(157, 56, 47));

        clothesRedPalette.Add(PaletteHandler.createColor(73, 96, 62));
        clothesRedPalette.Add(PaletteHandler.createColor(103, 126, 68));
        clothesRedPalette.Add(PaletteHandler.createColor(50, 63, 49));

        armyReduxPalettes.Add(1, clothesRedPalette);

        // base-palette-recruit_blue
        var clothesBluePalette = new List<Color>();
        clothesBluePalette.Add(PaletteHandler.createColor(40, 80, 134));
        clothesBluePalette.Add(PaletteHandler.createColor(67, 139, 208));
        clothesBluePalette.Add(PaletteHandler.createColor(40, 108, 175));

        clothesBluePalette.Add(PaletteHandler.createColor(101, 62, 90));
        clothesBluePalette.Add(PaletteHandler.createColor(118, 81, 105));
        clothesBluePalette.Add(PaletteHandler.createColor(71, 42, 60));

        armyReduxPalettes.Add(2, clothesBluePalette);

        // base-palette-recruit_green
        var clothesGreenPalette = new List<Color>();
        clothesGreenPalette.Add(PaletteHandler.createColor(52, 111, 56));
        clothesGreenPalette.Add(PaletteHandler.createColor(100, 173, 72));
        clothesGreenPalette.Add(PaletteHandler.createColor(72, 139, 65));

        clothesGreenPalette.Add(PaletteHandler.createColor(142, 118, 47));
        clothesGreenPalette.Add(PaletteHandler.createColor(185, 178, 70));
        clothesGreenPalette.Add(PaletteHandler.createColor(88, 74, 40));

        armyReduxPalettes.Add(3, clothesGreenPalette);

        // base-palette-cadet_mustard
        var clothesYellowPalette = new List<Color>();
        clothesYellowPalette.Add(PaletteHandler.createColor(143, 110, 20));
        clothesYellowPalette.Add(PaletteHandler.createColor(225, 209, 55));
        clothesYellowPalette.Add(PaletteHandler.createColor(184, 160, 0));

        clothesYellowPalette.Add(PaletteHandler.createColor(46, 80, 138));
        clothesYellowPalette.Add(PaletteHandler.createColor(60, 125, 185));
        clothesYellowPalette.Add(PaletteHandler.createColor(33, 56, 94));

        armyReduxPalettes.Add(4, clothesYellowPalette);

        // base-palette-adjunct_ivory
        var clothesWhitePalette = new List<Color>();
        clothesWhitePalette.Add(PaletteHandler.createColor(183, 171, 159));
        clothesWhitePalette.Add(PaletteHandler.createColor(247, 245, 242));
        clothesWhitePalette.Add(PaletteHandler.createColor(223, 219, 216));

        clothesWhitePalette.Add(PaletteHandler.createColor(131, 58, 90));
        clothesWhitePalette.Add(PaletteHandler.createColor(163, 82, 117));
        clothesWhitePalette.Add(PaletteHandler.createColor(85, 43, 61));

        armyReduxPalettes.Add(5, clothesWhitePalette);

        // base-palette-pushcat_obsidian
        var clothesBlackPalette = new List<Color>();
        clothesBlackPalette.Add(PaletteHandler.createColor(57, 56, 71));
        clothesBlackPalette.Add(PaletteHandler.createColor(114, 110, 110));
        clothesBlackPalette.Add(PaletteHandler.createColor(87, 78, 71));
        clothesBlackPalette.Add(PaletteHandler.createColor(131, 58, 90));
        clothesBlackPalette.Add(PaletteHandler.createColor(163, 82, 117));
        clothesBlackPalette.Add(PaletteHandler.createColor(85, 43, 61));

        armyReduxPalettes.Add(6, clothesBlackPalette);


        // Palettes for if skin/hair/eye are based on a few color pairs

        skinPalettesHuman = new Dictionary<int, List<Color>>();
        // These four dictionaries are created together because the Spriggat lists below are
        // inserted into both the skin and hair tables.
        skinPalettesLissit = new Dictionary<int, List<Color>>();
        skinPalettesSpriggat = new Dictionary<int, List<Color>>();
        hairPalettesSpriggat = new Dictionary<int, List<Color>>();

        // Human skin key 0 has three distinct colours. Keys 1–4 repeat their first colour as their
        // third.
        List<Color> skinPalette0 = new List<Color>();
        skinPalette0.Add(PaletteHandler.createColor(255, 212, 179));
        skinPalette0.Add(PaletteHandler.createColor(188, 159, 136));
        skinPalette0.Add(PaletteHandler.createColor(240, 175, 122));
        skinPalettesHuman.Add(0, skinPalette0);

        List<Color> skinPalette1 = new List<Color>();
        skinPalette1.Add(PaletteHandler.createColor(254, 234, 218));
        skinPalette1.Add(PaletteHandler.createColor(209, 182, 168));
        skinPalette1.Add(PaletteHandler.createColor(254, 234, 218));
        skinPalettesHuman.Add(1, skinPalette1);


        List<Color> skinPalette2 = new List<Color>();
        skinPalette2.Add(PaletteHandler.createColor(203, 137, 98));
        skinPalette2.Add(PaletteHandler.createColor(153, 89, 72));
        skinPalette2.Add(PaletteHandler.createColor(203, 137, 98));
        skinPalettesHuman.Add(2, skinPalette2);

        List<Color> skinPalette3 = new List<Color>();
        skinPalette3.Add(PaletteHandler.createColor(153, 89, 72));
        skinPalette3.Add(PaletteHandler.createColor(104, 61, 49));
        skinPalette3.Add(PaletteHandler.createColor(153, 89, 72));
        skinPalettesHuman.Add(3, skinPalette3);

        List<Color> skinPalette4 = new List<Color>();
        skinPalette4.Add(PaletteHandler.createColor(104, 61, 49));
        skinPalette4.Add(PaletteHandler.createColor(73, 47, 44));
        skinPalette4.Add(PaletteHandler.createColor(104, 61, 49));
        skinPalettesHuman.Add(4, skinPalette4);



        // Lissit skin lists run from darkest to lightest within each key, keys 0–3.
        List<Color> lisit0 = new List<Color>();
        lisit0.Add(PaletteHandler.createColor(73, 109, 54));
        lisit0.Add(PaletteHandler.createColor(99, 135, 79));
        lisit0.Add(PaletteHandler.createColor(117, 155, 96));
        skinPalettesLissit.Add(0, lisit0);

        List<Color> lisit1 = new List<Color>();
        lisit1.Add(PaletteHandler.createColor(114, 113, 35));
        lisit1.Add(PaletteHandler.createColor(158, 150, 55));
        lisit1.Add(PaletteHandler.createColor(200, 204, 84));
        skinPalettesLissit.Add(1, lisit1);

        List<Color> lisit2 = new List<Color>();
        lisit2.Add(PaletteHandler.createColor(102, 86, 56));
        lisit2.Add(PaletteHandler.createColor(120, 114, 74));
        lisit2.Add(PaletteHandler.createColor(160, 154, 82));
        skinPalettesLissit.Add(2, lisit2);

        List<Color> lisit3 = new List<Color>();
        lisit3.Add(PaletteHandler.createColor(105, 90, 68));
        lisit3.Add(PaletteHandler.createColor(154, 122, 71));
        lisit3.Add(PaletteHandler.createColor(185, 143, 57));
        skinPalettesLissit.Add(3, lisit3);


        List<Color> spriggat0 = new List<Color>();
        spriggat0.Add(PaletteHandler.createColor(182, 57, 56));
        spriggat0.Add(PaletteHandler.createColor(242, 100, 99));
        spriggat0.Add(PaletteHandler.createColor(247, 167, 168));
        skinPalettesSpriggat.Add(0, spriggat0);
        // The same List instance goes into both tables, so changing an element through
        // skinPalettesSpriggat also changes hairPalettesSpriggat for that key.
        hairPalettesSpriggat.Add(0, spriggat0);

        List<Color> spriggat1 = new List<Color>();
        spriggat1.Add(PaletteHandler.createColor(68, 102, 111));
        spriggat1.Add(PaletteHandler.createColor(119, 146, 144));
        spriggat1.Add(PaletteHandler.createColor(168, 199, 196));
        skinPalettesSpriggat.Add(1, spriggat1);
        hairPalettesSpriggat.Add(1, spriggat1);

        List<Color> spriggat2 = new List<Color>();
        spriggat2.Add(PaletteHandler.createColor(34, 39, 42));
        spriggat2.Add(PaletteHandler.createColor(55, 62, 67));
        spriggat2.Add(PaletteHandler.createColor(101, 104, 85));
        skinPalettesSpriggat.Add(2, spriggat2);
        hairPalettesSpriggat.Add(2, spriggat2);

        List<Color> spriggat3 = new List<Color>();
        spriggat3.Add(PaletteHandler.createColor(167, 92, 42));
        spriggat3.Add(PaletteHandler.createColor(231, 143, 35));
        spriggat3.Add(PaletteHandler.createColor(242, 207, 59));
        skinPalettesSpriggat.Add(3, spriggat3);
        hairPalettesSpriggat.Add(3, spriggat3);




        // Human and Lissit hair tables are created here. Spriggat hair was already filled above
        // from the shared skin lists.
        hairPalettesHuman = new Dictionary<int, List<Color>>();
        hairPalettesLissit = new Dictionary<int, List<Color>>();

        // Human hair keys 0–7 each hold a lighter and a darker colour. In paletteSwap that gives
        // only _DefaultHairPalette1–2 and _NewHairPalette1–2.
        List<Color> hairPalette0 = new List<Color>();
        hairPalette0.Add(PaletteHandler.createColor(133, 102, 73));
        hairPalette0.Add(PaletteHandler.createColor(74, 51, 29));
        hairPalettesHuman.Add(0, hairPalette0);

        List<Color> hairPalette1 = new List<Color>();
        hairPalette1.Add(PaletteHandler.createColor(111, 71, 41));
        hairPalette1.Add(PaletteHandler.createColor(43, 29, 18));
        hairPalettesHuman.Add(1, hairPalette1);


        List<Color> hairPalette2 = new List<Color>();
        hairPalette2.Add(PaletteHandler.createColor(113, 102, 95));
        hairPalette2.Add(PaletteHandler.createColor(29, 23, 20));
        hairPalettesHuman.Add(2, hairPalette2);

        List<Color> hairPalette3 = new List<Color>();
        hairPalette3.Add(PaletteHandler.createColor(153, 89, 72));
        hairPalette3.Add(PaletteHandler.createColor(104, 61, 49));
        hairPalettesHuman.Add(3, hairPalette3);

        List<Color> hairPalette4 = new List<Color>();
        hairPalette4.Add(PaletteHandler.createColor(229, 99, 17));
        hairPalette4.Add(PaletteHandler.createColor(159, 59, 23));
        hairPalettesHuman.Add(4, hairPalette4);

        List<Color> hairPalette5 = new List<Color>();
        hairPalette5.Add(PaletteHandler.createColor(237, 223, 18));
        hairPalette5.Add(PaletteHandler.createColor(191, 158, 2));
        hairPalettesHuman.Add(5, hairPalette5);

        List<Color> hairPalette6 = new List<Color>();
        hairPalette6.Add(PaletteHandler.createColor(218, 177, 101));
        hairPalette6.Add(PaletteHandler.createColor(172, 132, 56));
        hairPalettesHuman.Add(6, hairPalette6);

        List<Color> hairPalette7 = new List<Color>();
        hairPalette7.Add(PaletteHandler.createColor(247, 245, 242));
        hairPalette7.Add(PaletteHandler.createColor(183, 171, 159));
        hairPalettesHuman.Add(7, hairPalette7);




        // Lissit hair keys 0–7, two colours each. Unlike the human lists, these mostly run from
        // darker to lighter.
        List<Color> lisitHair0 = new List<Color>();
        lisitHair0.Add(PaletteHandler.createColor(94, 37, 38));
        lisitHair0.Add(PaletteHandler.createColor(137, 45, 46));
        hairPalettesLissit.Add(0, lisitHair0);

        List<Color> lisitHair1 = new List<Color>();
        lisitHair1.Add(PaletteHandler.createColor(0, 87, 132));
        lisitHair1.Add(PaletteHandler.createColor(11, 144, 215));
        hairPalettesLissit.Add(1, lisitHair1);

        List<Color> lisitHair2 = new List<Color>();
        lisitHair2.Add(PaletteHandler.createColor(104, 61, 49));
        lisitHair2.Add(PaletteHandler.createColor(153, 89, 72));
        hairPalettesLissit.Add(2, lisitHair2);

        List<Color> lisitHair3 = new List<Color>();
        lisitHair3.Add(PaletteHandler.createColor(155, 124, 41));
        lisitHair3.Add(PaletteHandler.createColor(191, 158, 2));
        hairPalettesLissit.Add(3, lisitHair3);

        List<Color> lisitHair4 = new List<Color>();
        lisitHair4.Add(PaletteHandler.createColor(167, 92, 42));
        lisitHair4.Add(PaletteHandler.createColor(231, 143, 35));
        hairPalettesLissit.Add(4, lisitHair4);

        List<Color> lisitHair5 = new List<Color>();
        lisitHair5.Add(PaletteHandler.createColor(90, 129, 101));
        lisitHair5.Add(PaletteHandler.createColor(155, 185, 162));
        hairPalettesLissit.Add(5, lisitHair5);

        List<Color> lisitHair6 = new List<Color>();
        lisitHair6.Add(PaletteHandler.createColor(34, 39, 42));
        lisitHair6.Add(PaletteHandler.createColor(101, 104, 85));
        hairPalettesLissit.Add(6, lisitHair6);

        List<Color> lisitHair7 = new List<Color>();
        lisitHair7.Add(PaletteHandler.createColor(153, 153, 153));
        lisitHair7.Add(PaletteHandler.createColor(223, 219, 216));
        hairPalettesLissit.Add(7, lisitHair7);



        eyePalettesHuman = new Dictionary<int, List<Color>>();
        eyePalettesLissitSprig = new Dictionary<int, List<Color>>();


        // Human eyes get one colour per key, so paletteSwap sets only _NewEyePalette1 for them.
        eyePalettesHuman.Add(0, new List<Color>() { PaletteHandler.createColor(67, 197, 37) });
        eyePalettesHuman.Add(1, new List<Color>() { PaletteHandler.createColor(113, 75, 38) });
        eyePalettesHuman.Add(2, new List<Color>() { PaletteHandler.createColor(74, 51, 29) });
        eyePalettesHuman.Add(3, new List<Color>() { PaletteHandler.createColor(195, 135, 30) });
        eyePalettesHuman.Add(4, new List<Color>() { PaletteHandler.createColor(49, 162, 242) });
        eyePalettesHuman.Add(5, new List<Color>() { PaletteHandler.createColor(119, 146, 144) });


        // Shared by Lissit and Spriggat through getPalette's eye branch, two colours per key for
        // keys 0–4.
        List<Color> lisitSprigEye0 = new List<Color>();
        lisitSprigEye0.Add(PaletteHandler.createColor(245, 214, 68));
        lisitSprigEye0.Add(PaletteHandler.createColor(172, 155, 73));
        eyePalettesLissitSprig.Add(0, lisitSprigEye0);

        List<Color> lisitSprigEye1 = new List<Color>();
        lisitSprigEye1.Add(PaletteHandler.createColor(245, 214, 68));
        lisitSprigEye1.Add(PaletteHandler.createColor(159, 155, 150));
        eyePalettesLissitSprig.Add(1, lisitSprigEye1);

        List<Color> lisitSprigEye2 = new List<Color>();
        lisitSprigEye2.Add(PaletteHandler.createColor(95, 183, 247));
        lisitSprigEye2.Add(PaletteHandler.createColor(2, 198, 150));
        eyePalettesLissitSprig.Add(2, lisitSprigEye2);

        List<Color> lisitSprigEye3 = new List<Color>();
        lisitSprigEye3.Add(PaletteHandler.createColor(190, 58, 38));
        lisitSprigEye3.Add(PaletteHandler.createColor(112, 30, 30));
        eyePalettesLissitSprig.Add(3, lisitSprigEye3);

        List<Color> lisitSprigEye4 = new List<Color>();
        lisitSprigEye4.Add(PaletteHandler.createColor(235, 137, 49));
        lisitSprigEye4.Add(PaletteHandler.createColor(164, 100, 34));
        eyePalettesLissitSprig.Add(4, lisitSprigEye4);
    }



    /// <summary>
    /// Picks one colour table by type and species, then the list stored under paletteNum. Types are
    /// compared in lowercase ("skin", "hair", "eye", "clothes", "jewel"), and any other type,
    /// including "army", reads armyPalettes. Species other than "Lissit", "Spriggat" and "Spirit"
    /// fall through to the human tables. A missing key returns null.
    /// </summary>
    public static List<Color> getPalette(int paletteNum, string paletteType, string species)
    {
        List<Color> resultPalette = new List<Color>();

        // Lazy build. Only armyPalettes is checked, since createPalettes fills all tables in one
        // pass.
        if (armyPalettes == null)
        {
            createPalettes();
        }
        else if (armyPalettes.Count == 0)
        {
            createPalettes();
        }

        // Every branch ends in TryGetValue, which overwrites the list allocated above. The empty
        // list is never returned.
        if (paletteType == "skin")
        {
            if (species == "Lissit")
            {
                // For a key outside 0–3, TryGetValue sets resultPalette to null. For example,
                // getPalette(5, "skin", "Lissit") returns null.
                skinPalettesLissit.TryGetValue(paletteNum, out resultPalette);
            }
            else if (species == "Spriggat")
            {
                skinPalettesSpriggat.TryGetValue(paletteNum, out resultPalette);
            }
            else if (species == "Spirit")
            {
                spiritPalettes.TryGetValue(paletteNum, out resultPalette);
            }
            else
            {
                skinPalettesHuman.TryGetValue(paletteNum, out resultPalette);
            }
        }
        else if (paletteType == "hair")
        {
            if (species == "Lissit")
            {
                hairPalettesLissit.TryGetValue(paletteNum, out resultPalette);
            }
            else if (species == "Spriggat")
            {
                hairPalettesSpriggat.TryGetValue(paletteNum, out resultPalette);
            }
            else if (species == "Spirit")
            {
                spiritPalettes.TryGetValue(paletteNum, out resultPalette);
            }
            else
            {
                hairPalettesHuman.TryGetValue(paletteNum, out resultPalette);
            }
        }
        else if (paletteType == "eye")
        {
            // Lissit and Spriggat share one eye table. An empty species string, as paletteSwap
            // passes by default, gets the human tables here and in the other branches.
            if (species == "Lissit" || species == "Spriggat")
            {
                eyePalettesLissitSprig.TryGetValue(paletteNum, out resultPalette);
            }
            else if (species == "Spirit")
            {
                spiritPalettes.TryGetValue(paletteNum, out resultPalette);
            }
            else
            {
                eyePalettesHuman.TryGetValue(paletteNum, out resultPalette);
            }
        }
        // clothes use the redux palettes
        else if (paletteType == "clothes")
        {
            // Spirit clothes use the 3-colour spirit list. Everyone else gets the 6-colour redux
            // list.
            if (species == "Spirit")
            {
                spiritPalettes.TryGetValue(paletteNum, out resultPalette);
            }
            else
            {
                armyReduxPalettes.TryGetValue(paletteNum, out resultPalette);
            }

        }
        else if (paletteType == "jewel")
        {
            // Jewel lookups ignore species.
            armyJewelPalettes.TryGetValue(paletteNum, out resultPalette);
        }
        else
        {
            // Covers "army" and any unrecognised type string, both served from the 15-colour army
            // table.
            armyPalettes.TryGetValue(paletteNum, out resultPalette);
        }

        return resultPalette;
    }

    /// <summary>
    /// Upper-cases only the first character and keeps the rest as-is: "hair" becomes "Hair", "eYE"
    /// becomes "EYE". Null and empty strings come back unchanged.
    /// </summary>
    public static string capitalizeString(string str)
    {
        if (str == null) return null;
        if (str.Length == 0) return str;
        // char.ToUpper uses the current culture's casing rules.
        return char.ToUpper(str.First()) + str.Substring(1);
    }

    /// <summary>
    /// Uses the mask sprite's texture and the palettes in colorInfo to set the shader's Eye, Hair
    /// and Skin hue, lightness and saturation floats, plus skin contrast. The colorOperation string
    /// picks which groups are written. Glow values are set last. The same material instance is
    /// changed and returned.
    /// </summary>
    public static Material colorPortraitAsset(Material assetMaterial, Sprite mask, PortraitColors colorInfo, string colorOperation, string species, float glowAmt, float eyeGlowAmt)
    {
        // Without a mask nothing is written, not even glow, and the material is returned
        // untouched.
        if (mask != null)
        {
            assetMaterial.SetTexture("_Mask", mask.texture);

            // Body and Army reuse the shader's Eye and Hair slots for the army primary and
            // secondary palettes. So the mask's eye and hair regions take army colours in these
            // modes, and Body also applies skin.
            if (colorOperation == "Body")
            {
                Palette primaryPalette = colorInfo.getPalette("Primary");
                Palette secondaryPalette = colorInfo.getPalette("Secondary");
                Palette skinPalette = colorInfo.getPalette("Skin");

                assetMaterial.SetFloat("_EyeHue", primaryPalette.hue);
                assetMaterial.SetFloat("_EyeLightness", primaryPalette.lightness);
                assetMaterial.SetFloat("_EyeSaturation", primaryPalette.saturation);

                assetMaterial.SetFloat("_HairHue", secondaryPalette.hue);
                assetMaterial.SetFloat("_HairLightness", secondaryPalette.lightness);
                assetMaterial.SetFloat("_HairSaturation", secondaryPalette.saturation);

                assetMaterial.SetFloat("_SkinHue", skinPalette.hue);
                assetMaterial.SetFloat("_SkinLightness", skinPalette.lightness);
                assetMaterial.SetFloat("_SkinSaturation", skinPalette.saturation);
                assetMaterial.SetFloat("_SkinContrast", skinPalette.contrast);
            }
            else if (colorOperation == "Army")
            {
                // Same as Body without skin, so skin values already on the material are left as
                // they were.
                Palette primaryPalette = colorInfo.getPalette("Primary");
                Palette secondaryPalette = colorInfo.getPalette("Secondary");


                assetMaterial.SetFloat("_EyeHue", primaryPalette.hue);
                assetMaterial.SetFloat("_EyeLightness", primaryPalette.lightness);
                assetMaterial.SetFloat("_EyeSaturation", primaryPalette.saturation);

                assetMaterial.SetFloat("_HairHue", secondaryPalette.hue);
                assetMaterial.SetFloat("_HairLightness", secondaryPalette.lightness);
                assetMaterial.SetFloat("_HairSaturation", secondaryPalette.saturation);

            }
            else if (colorOperation == "Army Primary")
            {
                // Writes only the Eye slot, from the primary army palette. Hair and skin slots
                // keep earlier values.
                Palette primaryPalette = colorInfo.getPalette("Primary");

                assetMaterial.SetFloat("_EyeHue", primaryPalette.hue);
                assetMaterial.SetFloat("_EyeLightness", primaryPalette.lightness);
                assetMaterial.SetFloat("_EyeSaturation", primaryPalette.saturation);
            }
            else if (colorOperation == "Hair")
            {
                // Hair only. Only the three hair floats change, and nothing is adjusted by
                // species.
                Palette hairPalette = colorInfo.getPalette("Hair");

                assetMaterial.SetFloat("_HairHue", hairPalette.hue);
                assetMaterial.SetFloat("_HairLightness", hairPalette.lightness);
                assetMaterial.SetFloat("_HairSaturation", hairPalette.saturation);

            }
            else if (colorOperation == "Skin")
            {
                Palette skinPalette = colorInfo.getPalette("Skin");

                assetMaterial.SetFloat("_SkinHue", skinPalette.hue);
                assetMaterial.SetFloat("_SkinLightness", skinPalette.lightness);
                assetMaterial.SetFloat("_SkinSaturation", skinPalette.saturation);
                assetMaterial.SetFloat("_SkinContrast", skinPalette.contrast);

            }
            else if (colorOperation == "Hair and Skin")
            {
                Palette hairPalette = colorInfo.getPalette("Hair");
                Palette skinPalette = colorInfo.getPalette("Skin");


                assetMaterial.SetFloat("_HairHue", hairPalette.hue);
                assetMaterial.SetFloat("_HairLightness", hairPalette.lightness);
                assetMaterial.SetFloat("_HairSaturation", hairPalette.saturation);

                assetMaterial.SetFloat("_SkinHue", skinPalette.hue);
                assetMaterial.SetFloat("_SkinLightness", skinPalette.lightness);
                assetMaterial.SetFloat("_SkinSaturation", skinPalette.saturation);
                assetMaterial.SetFloat("_SkinContrast", skinPalette.contrast);
            }
            else if (colorOperation == "Mouth")
            {
                // Hair and skin like the previous mode, but bright human hair is toned down first.
                // Eye values are not touched.
                Palette hairPalette = colorInfo.getPalette("Hair");
                Palette skinPalette = colorInfo.getPalette("Skin");


                float hairLightness = hairPalette.lightness;
                // Human hair lightness above 2.5 is halved. For example, 3.0 becomes 1.5, while
                // 2.5 stays 2.5 because the test is strict. Other species keep their value.
                if (species == "Human" && hairLightness > 2.5f)
                {
                    hairLightness = hairPalette.lightness * 0.5f;
                }

                assetMaterial.SetFloat("_HairHue", hairPalette.hue);
                assetMaterial.SetFloat("_HairLightness", hairLightness);
                assetMaterial.SetFloat("_HairSaturation", hairPalette.saturation);

                assetMaterial.SetFloat("_SkinHue", skinPalette.hue);
                assetMaterial.SetFloat("_SkinLightness", skinPalette.lightness);
                assetMaterial.SetFloat("_SkinSaturation", skinPalette.saturation);
                assetMaterial.SetFloat("_SkinContrast", skinPalette.contrast);
            }
            else
            {
                // Any other operation string, including a misspelt one, writes all three groups.
                // It takes eye values from the "Eye" palette here, not from the army primary.
                Palette eyePalette = colorInfo.getPalette("Eye");
                Palette hairPalette = colorInfo.getPalette("Hair");
                Palette skinPalette = colorInfo.getPalette("Skin");

                float hairLightness = hairPalette.lightness;
                if (species == "Human" && hairLightness > 2.5f)
                {
                    hairLightness = hairPalette.lightness * 0.5f;
                }

                assetMaterial.SetFloat("_EyeHue", eyePalette.hue);
                assetMaterial.SetFloat("_EyeLightness", eyePalette.lightness);
                assetMaterial.SetFloat("_EyeSaturation", eyePalette.saturation);

                assetMaterial.SetFloat("_HairHue", hairPalette.hue);
                assetMaterial.SetFloat("_HairLightness", hairLightness);
                assetMaterial.SetFloat("_HairSaturation", hairPalette.saturation);

                assetMaterial.SetFloat("_SkinHue", skinPalette.hue);
                assetMaterial.SetFloat("_SkinLightness", skinPalette.lightness);
                assetMaterial.SetFloat("_SkinSaturation", skinPalette.saturation);
                assetMaterial.SetFloat("_SkinContrast", skinPalette.contrast);
            }
            // Reached by every branch as long as a mask was given, so glow and eye glow are always
            // refreshed together with the colours.
            assetMaterial.SetFloat("_Glow", glowAmt);
            assetMaterial.SetFloat("_EyeGlow", eyeGlowAmt);
        }

        return assetMaterial;
    }



    /// <summary>
    /// Writes a colour list into numbered shader colour properties. For skin, hair, eye and
    /// clothes, palette 0 of the same type and species goes into the "_Default" slots and the
    /// chosen palette into the "_New" slots. Army and jewel write only "_New" slots. Glow is set in
    /// every case.
    /// </summary>
    public static Material paletteSwap(Material material, int paletteNum, string paletteType, string species = "", float glowAmt = 1f)
    {
        // getPalette can return null when paletteNum has no entry, because TryGetValue sets its
        // out value to null on a miss. The loop further down then writes no "_New" colours.
        List<Color> newPalette = getPalette(paletteNum, paletteType, species);

        // The property name infix. It is empty for army, jewel and clothes, so those use
        // "_DefaultPalette1"/"_NewPalette1". Skin becomes "_NewSkinPalette1", and so on.
        string formattedPalette = "";
        // Army and jewel skip the default slots entirely, so whatever "_DefaultPaletteN" values
        // the material already had are kept.
        if (paletteType != "army" && paletteType != "jewel")
        {
            if (paletteType != "clothes")
            {
                formattedPalette = capitalizeString(paletteType);
            }
            // Palette 0 of the same type and species. For human hair that is (133,102,73),
            // (74,51,29), written to _DefaultHairPalette1 and 2.
            List<Color> basePalette = getPalette(0, paletteType, species);

            // Slots run 1–15 and map to list index i−1. Shorter lists fill only their first slots,
            // and any colours past the 15th are ignored.
            for (int i = 1; i < 16; ++i)
            {
                if ((i - 1) < basePalette.Count)
                {
                    material.SetColor("_Default" + formattedPalette + "Palette" + i, basePalette[i - 1]);
                }
            }
        }

        // Set before the colour loop and unconditionally, so glow changes even when newPalette
        // turned out null.
        material.SetFloat("_Glow", glowAmt);

        // A 15-colour army palette fills _NewPalette1 to _NewPalette15 exactly. A 3-colour spirit
        // palette fills slots 1–3 and leaves 4–15 with their earlier values.
        for (int i = 1; i < 16; ++i)
        {
            if (newPalette != null && (i - 1) < newPalette.Count)
            {
                material.SetColor("_New" + formattedPalette + "Palette" + i, newPalette[i - 1]);
            }
        }



        return material;
    }


    /// <summary>
    /// Converts an army colour name to its table key. Null or empty returns 0 without logging. An
    /// unknown name also returns 0 because TryGetValue resets result on a miss, so "Violet", "" and
    /// "Purple" all give 0.
    /// </summary>
    public static int getArmyPaletteNum(string colorName)
    {
        var result = 0;

        if (colorName != null && colorName != "")
        {
            // The lookup is case-sensitive, so "red" returns 0 rather than 1.
            PaletteHandler.armyPaletteReference.TryGetValue(colorName, out result);
            Logger.Log("running getArmyPaletteNum()  for " + colorName + "; paletteNum = " + result);
        }
        return result;
    }



    /// <summary>
    /// Converts a table key back to an army colour name, or returns "" for a number not in
    /// armyPaletteReference, such as 7 or −1.
    /// </summary>
    public static string getArmyPaletteName(int paletteNum)
    {
        var result = "";

        // Guards the rebuild below. Because this check comes first, a missing number never creates
        // or changes paletteNameReference.
        if (PaletteHandler.armyPaletteReference.ContainsValue(paletteNum))
        {
            // Rebuilt from armyPaletteReference on every hit. Add cannot throw here because the
            // values 0–6 are all distinct.
            PaletteHandler.paletteNameReference = new Dictionary<int, string> { };
            foreach (KeyValuePair<string, int> entry in PaletteHandler.armyPaletteReference)
            {
                PaletteHandler.paletteNameReference.Add(entry.Value, entry.Key);
            }
            // Guaranteed to succeed because of the ContainsValue check above. For example, 4
            // returns "Yellow".
            PaletteHandler.paletteNameReference.TryGetValue(paletteNum, out result);
        }

        return result;
    }
}
