/*
 * Holds a cliff fill object and its space position, which starts at -1.
 */
using UnityEngine;

public class CliffFill
{
    public GameObject cliffFillObj;
    public int spacePos = -1;
}
