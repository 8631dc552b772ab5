/*
 * Holds the events on one numbered day, along with that day's day, month and year from
 * Util.getDateNumerically. Events come either from serialized strings given to the constructor,
 * each parsed by CalendarEvent, or from addEvent. The other methods read the events back as names,
 * icons, or a bulleted text block for a calendar cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class CalendarDay
{
    public int dayNum;
    public List<int> numericalDate = new List<int> { 0, 0, 0 }; // Day, Month, Year

    private List<CalendarEvent> events = new List<CalendarEvent>();

    public CalendarDay(int dayNumber, List<string> eventsAsString = null)
    {
        dayNum = dayNumber;
        numericalDate = Util.getDateNumerically(dayNum);
        if (eventsAsString != null)
        {
            events = new List<CalendarEvent>();
            for (int i = 0; i < eventsAsString.Count; i++)
            {
                events.Add(new CalendarEvent(eventsAsString[i]));
            }
        }
    }

    public void addEvent(CalendarEvent eventData)
    {
        events.Add(eventData);
        Logger.Log("   added event to CalendarDay " + dayNum + "; events on day now = " + formatEventsForCalendar());
    }

    public int eventsCount()
    {
        return events.Count;
    }

    public List<CalendarEvent> getAllEvents()
    {
        // Returns the live list, so changes made by callers change this day's events.
        return events;
    }

    public bool hasEvent(string eventName)
    {
        bool found = false;

        for (int i = 0; i < events.Count; i++)
        {
            if (events[i].eventName == eventName)
            {
                found = true;
                break;
            }
        }

        return found;
    }

    public List<string> collectIcons()
    {
        List<string> icons = new List<string>();

        for (int i = 0; i < events.Count; i++)
        {
            // Events with an empty icon are skipped, so the icon list can be shorter than the
            // event list.
            if (events[i].eventIcon != "")
            {
                icons.Add(events[i].eventIcon);
            }
        }

        return icons;
    }

    public string formatEventsForCalendar()
    {
        string formattedText = "";

        if (events.Count > 0)
        {
            // Each name gets its own bullet line with no trailing newline: "Fight" and "Rest" give
            // "• Fight\n• Rest". No events give an empty string.
            formattedText = "• " + events[0].eventName;
            for (int i = 1; i < events.Count; i++)
            {
                formattedText += "\n• " + events[i].eventName;
            }
        }

        return formattedText;
    }

    public List<string> getEventNames()
    {
        List<string> names = new List<string>();

        for (int i = 0; i < events.Count; i++)
        {
            names.Add(events[i].eventName);
        }

        return names;
    }
}
