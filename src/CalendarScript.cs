/*
 * Shows the day-change calendar. setDays fills in the old and new day labels and the date.
 * fillCells then lays out one month, highlights the current day and lists each scheduled day's
 * events and icons. The first click skips the Day Change animation ahead. A click after that point
 * goes to the cut scene, which is cancelled if it does not advance on its own.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CalendarScript : MonoBehaviour
{
    public Canvas calendarCanvas;
    public CutSceneScript cutSceneScript;

    public TextMeshProUGUI oldDayText;
    public TextMeshProUGUI newDayText;
    public TextMeshProUGUI dateText;

    public List<CalendarCellScript> cells;

    private Animator animator;
    private List<int> numericalDate;

    private bool hasClicked = false;

    private void Start()
    {
    }

    /// <summary>
    /// fillCells reads the day and month from numericalDate, so it must be set before that call.
    /// Resetting hasClicked lets the next click skip ahead again.
    /// </summary>
    public void setDays(string oldDay, string newDay, string newDate, List<int> newNumericalDate, bool shouldAnimate = true)
    {
        hasClicked = false;

        oldDayText.text = oldDay;
        newDayText.text = newDay;
        dateText.text = newDate;
        numericalDate = newNumericalDate;

        fillCells();
    }

    public void hideCalendar()
    {
        Logger.Log("running hideCalendar() in CalendarScript");
        if (calendarCanvas != null)
        {
            calendarCanvas.enabled = false;
            if (cutSceneScript != null)
            {
                cutSceneScript.checkToAutoAdvance();
            }
        }
    }

    public void clickedCalendar()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (hasClicked == false)
        {
            // Before 78% of the Day Change animation, a click jumps to that point. After that
            // point, or after a skip, the click goes to the cut scene instead.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.78f)
            {
                animator.Play("Day Change", 0, 0.78f);
                hasClicked = true;
            }
            else
            {
                if (!cutSceneScript.checkToAutoAdvance())
                {
                    cutSceneScript.cancelButton();
                }
            }
        }
        else
        {
            if (!cutSceneScript.checkToAutoAdvance())
            {
                cutSceneScript.cancelButton();
            }
        }
    }

    /// <summary>
    /// Cells count from 0 and dates count from 1, so each cell is labelled i+1. A numericalDate of
    /// {5, 3, ...} highlights cell 4 and shows month 3's events. If two scheduled days map to the
    /// same cell, the later one wins.
    /// </summary>
    public void fillCells()
    {
        int dayNum = numericalDate[0];
        int monthNum = numericalDate[1];
        Logger.Log("running fillCells() in CalendarScript; monthNum " + monthNum + ", dayOfMonth " + dayNum);
        dayNum -= 1;

        List<CalendarDay> daysOut = Util.getScheduledEventsForMonth(monthNum);

        for (int i = 0; i < cells.Count; i++)
        {
            // fill day of month number
            bool highlightCell = false;
            string eventsText = "";
            List<string> iconsList = new List<string>();

            if (i == dayNum)
            {
                highlightCell = true;
            }

            for (int j = 0; j < daysOut.Count; j++)
            {
                int scheduledDay = daysOut[j].numericalDate[0] - 1;

                if (scheduledDay == i)
                {
                    eventsText = daysOut[j].formatEventsForCalendar();
                    iconsList = daysOut[j].collectIcons();

                    Logger.Log("   found scheduled events on day " + daysOut[j].numericalDate[0] + " (" + scheduledDay + " counting from 0) of month " + daysOut[j].numericalDate[1]);
                }
            }

            cells[i].passData((i + 1).ToString(), eventsText, iconsList, highlightCell);
        }
    }
}
