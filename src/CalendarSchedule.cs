/*
 * Keeps the list of calendar days that hold events; addEvent and addWholeDay add a day only if its
 * number is not already listed. addEvent creates the day when needed, then appends the event. An
 * event that cannot share a day moves forward to the first day with no events. The queries scan
 * the list in order by day number.
 */
using System.Collections.Generic;
using UnityEngine;

public class CalendarSchedule
{
    private List<CalendarDay> daysScheduled = new List<CalendarDay>();

    public void addEvent(int onDay, CalendarEvent eventData, bool canShare)
    {
        Logger.Log("running addEvent() in CalendarSchedule; onDay = " + onDay + ", eventData = " + eventData.GetString());

        // The search starts at onDay itself and covers 999 days. If days 10 and 11 hold events, an
        // event for day 10 lands on day 12. If every day in the range is taken, onDay keeps its
        // first value and the event goes there.
        if (canShare == false)
        {
            bool foundEmptyDay = false;

            // check if onDay already has events; if so, move forward until we find an "empty" day
            for (int i = onDay; i < onDay + 999; i++)
            {
                if (eventsOnDay(i) > 0)
                {
                    // day is taken; keep looking
                }
                else
                {
                    // we found an open day!
                    onDay = i;
                    foundEmptyDay = true;
                    break;
                }
            }

            Logger.Log("   since this event can't share a day, new onDay now = " + onDay);
        }

        if (dayIsInList(onDay) == false)
        {
            Logger.Log("   day " + onDay + " isn't in daysScheduled list; adding!");
            daysScheduled.Add(new CalendarDay(onDay));
        }
        getDay(onDay).addEvent(eventData);
    }

    /// <summary>
    /// Restores a saved day. If the day already exists, the serialized events are ignored, not
    /// merged.
    /// </summary>
    public void addWholeDay(int dayNum, List<string> serializedEventsForDay)
    {
        if (dayIsInList(dayNum) == false)
        {
            daysScheduled.Add(new CalendarDay(dayNum, serializedEventsForDay));
        }
    }

    public List<CalendarDay> daysWithEvent(string eventName)
    {
        List<CalendarDay> days = new List<CalendarDay>();

        for (int i = 0; i < daysScheduled.Count; i++)
        {
            if (daysScheduled[i].hasEvent(eventName) == true)
            {
                days.Add(daysScheduled[i]);
            }
        }

        return days;
    }

    public bool dayIsInList(int dayNum)
    {
        bool foundItem = false;
        for (int i = 0; i < daysScheduled.Count; i++)
        {
            if (daysScheduled[i].dayNum == dayNum)
            {
                foundItem = true;
                break;
            }
        }

        return foundItem;
    }

    /// <summary>
    /// Returns the last matching day, or null when the day is absent.
    /// </summary>
    public CalendarDay getDay(int dayNum)
    {
        CalendarDay output = null;
        for (int i = 0; i < daysScheduled.Count; i++)
        {
            if (daysScheduled[i].dayNum == dayNum)
            {
                output = daysScheduled[i];
            }
        }

        return output;
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<CalendarDay> getFullSchedule()
    {
        return daysScheduled;
    }

    /// <summary>
    /// A day with no entry counts as 0 events; addEvent relies on this to find free days.
    /// </summary>
    public int eventsOnDay(int onDay)
    {
        int countOut = 0;

        for (int i = 0; i < daysScheduled.Count; i++)
        {
            if (daysScheduled[i].dayNum == onDay)
            {
                countOut = daysScheduled[i].eventsCount();
            }
        }

        return countOut;
    }

    public void reviewSchedule()
    {
        Logger.Log("!!! reviewing CalendarSchedule !!!");
        for (int i = 0; i < daysScheduled.Count; i++)
        {
            Logger.Log("   - day " + daysScheduled[i].dayNum + " has " + daysScheduled[i].eventsCount() + " events: " + daysScheduled[i].formatEventsForCalendar());
        }
    }
}
