/*
 * Describes a rectangular grid region by inclusive row and column bounds, filled from four strings
 * and queried with a row-column pair. Rows run from top to bottom, so topYCoord must not exceed
 * bottomYCoord for any point to fall inside.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Area
{
    public int topYCoord = -1;
    public int bottomYCoord = -1;
    public int leftXCoord = -1;
    public int rightXCoord = -1;

    /// <summary>
    /// coords[0] is the row and coords[1] the column. With top 2, bottom 5, left 0, right 3, the
    /// pair {4,1} is inside and {6,1} is not. A null list returns false.
    /// </summary>
    public bool isWithinArea(List<int> coords)
    {
        bool isWithin = false;

        if (coords != null)
        {
            if (coords[0] >= topYCoord && coords[0] <= bottomYCoord && coords[1] >= leftXCoord && coords[1] <= rightXCoord)
            { 
                isWithin = true; 
            }
            Logger.Log("   checking: is " + coords[0] + "," + coords[1] + " within topY " + topYCoord + " to bottomY " + bottomYCoord
                + " and leftX " + leftXCoord + " to rightX " + rightXCoord + "? inside = " + isWithin);
        }
        return isWithin;
    }

    /// <summary>
    /// The order is top, bottom, left, right. Any other count leaves the bounds untouched, and a
    /// string that fails to parse sets its bound to 0.
    /// </summary>
    public void Parse(List<string> edges)
    {
        if (edges.Count == 4)
        {
            int.TryParse(edges[0], out topYCoord);
            int.TryParse(edges[1], out bottomYCoord);
            int.TryParse(edges[2], out leftXCoord);
            int.TryParse(edges[3], out rightXCoord);
        }
    }
}
