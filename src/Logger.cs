using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// Keeps the newest entries in memory up to maxLines and writes them to numbered files on request.
/// </summary>
public static class Logger
{
    public static List<string> consoleLog = new List<string>();
    private static int maxLines = 3000;

    public static void Log(string newEntry)
    {
        try {
            Debug.Log(newEntry);
            consoleLog.Add(newEntry);
        }
        catch (System.Exception e) {
            Debug.Log(e);
            consoleLog.Add(e.ToString() + ": " + e.Source + ", " + e.TargetSite + ", " + e.StackTrace);
            saveLog();
        }

        // Only one entry is removed per call, which holds the count at maxLines + 1 once that size
        // is reached.
        if (consoleLog.Count > maxLines) {
            consoleLog.RemoveAt(0); // remove first element
        }
    }

    public static void clearLog() { consoleLog = new List<string>(); }

    public static void saveLog()
    {
        Debug.Log("running saveLog() in Logger!");

        string path = Util.getCustomContentPath("Logs"); 

        if (!Directory.Exists(path)) {
            Debug.Log("   logs directory does not yet exist! creating the directory.");
            Directory.CreateDirectory(path);
        }

        // this was basically the only way around an "access to the path is denied" error on Unity 2018.3's profile version:
        string pathNoExt = path + "/Log ";
        // set an iterator because trying to use ..."count" fails
        int i = 0;
        // set the path initially to 'Log 0.txt'
        string fullPath = pathNoExt + i + ".txt";
        // cycle through and increment i until file log and log iterator are unique
        while (File.Exists(fullPath)) { i++; fullPath = pathNoExt + i + ".txt"; }
        // create the file using the path
        StreamWriter theLog = File.CreateText(fullPath);
        theLog.WriteLine(Util.getGameName() + " version " + Util.getVersionNum() + ";  Unity Scene: " + Util.getUnityScene() + "  Campaign: " + Util.currCampaign + "  Scene: " + Util.currScene + "  Time: " + Util.getSystemDateAndTime());
        theLog.WriteLine("");

        for (int a = 0; a < consoleLog.Count; a++) {
            // Pads the index so the bars line up for indexes below 10000.
            if (a > 999) {
                theLog.WriteLine(a + " | " + consoleLog[a]);
            } else if (a > 99) {
                theLog.WriteLine(a + "  | " + consoleLog[a]);
            } else if (a > 9) {
                theLog.WriteLine(a + "   | " + consoleLog[a]);
            } else {
                theLog.WriteLine(a + "    | " + consoleLog[a]);
            }
        }

        theLog.WriteLine("");
        theLog.WriteLine("END LOG.");
        theLog.WriteLine("----------------------------------------------");
        theLog.WriteLine("(Visit " + Util.bugForum + " to report a bug!)");
        // after all text is added
        theLog.Close();
        
        Debug.Log("...saved "+ fullPath + ".");
    }
}
