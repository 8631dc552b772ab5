/*
 * Shows one day cell of the calendar. passData writes the date and the events, writes up to three
 * event icons as TextMesh Pro sprite tags, and either highlights or grays the cell. While the cell
 * is selected, Update pulses its flasher overlay within flashRange.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CalendarCellScript : MonoBehaviour
{
    public TextMeshProUGUI dateTextBox;
    public TextMeshProUGUI eventsTextBox;
    public TextMeshProUGUI iconsTextBox;
    public UnityEngine.UI.Image cellBG;
    public CanvasGroup cellCG;
    public CanvasGroup cellFlasherCG;

    public Color grayedOutCell = new Color(0.75f, 0.75f, 0.75f, 1f);

    private bool animating = false;
    private float flashRate = 0.02f;
    /// <summary>
    /// The alpha pulses between 0 and 0.6 in steps of 0.02 per frame, so a full rise takes about 30
    /// frames.
    /// </summary>
    private floatRng flashRange = new floatRng(0f, 0.6f);
    private float flashTarget = 0;

    public void show()
    {
        cellCG.alpha = 1;
    }

    public void hide()
    {
        cellCG.alpha = 0;
    }

    public void passData(string dateStr, string eventsStr, List<string> eventIcons, bool isSelected)
    {
        dateTextBox.text = dateStr;
        eventsTextBox.text = eventsStr;

        string iconsStr = "";

        for (int i = 0; i < eventIcons.Count; i++)
        {
            // Icons after the third are dropped; "FightIcon" becomes <sprite name="FightIcon">.
            if (i < 3)
            {
                iconsStr += @"<sprite name=""" + eventIcons[i] + @""">";
            }
        }
        iconsTextBox.text = iconsStr;

        if (isSelected == true)
        {
            cellBG.color = Util.whiteBase;
            animating = true;
            flashTarget = flashRange.max;
        }
        else
        {
            cellBG.color = grayedOutCell;
            animating = false;
            cellFlasherCG.alpha = 0;
        }
    }

    private void Update()
    {
        if (animating == true)
        {
            // The direction turns one step early: rising stops once alpha reaches 0.58, and
            // falling stops once it reaches 0.02.
            if (flashTarget == flashRange.max)
            {
                cellFlasherCG.alpha += flashRate;
                if (cellFlasherCG.alpha >= flashTarget - flashRate)
                {
                    flashTarget = flashRange.min;
                }
            }
            else if (flashTarget == flashRange.min)
            {
                cellFlasherCG.alpha -= flashRate;
                if (cellFlasherCG.alpha <= flashTarget + flashRate)
                {
                    flashTarget = flashRange.max;
                }
            }
        }
    }
}
