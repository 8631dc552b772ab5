using UnityEngine;

public class CalendarEvent
{
    public string eventName = "";
    public string eventIcon = ""; // should be "" or a string like "FightIcon" or "DoorIcon"; aligns with a TMPro Sprite

    /// <summary>
    /// Format is "name:icon"; a string without ':' leaves both fields empty, and anything after a
    /// second ':' is dropped.
    /// </summary>
    public CalendarEvent(string eventAsString = "")
    {
        if (eventAsString != "")
        {
            string[] str = eventAsString.Split(':');
            if (str.Length > 1)
            {
                eventName = str[0];
                eventIcon = str[1];
            }
        }
    }

    public string GetString()
    {
        return eventName + ":" + eventIcon;
    }
}
