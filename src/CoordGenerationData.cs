using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Plain data per board space; armyNum stays -1 unless a starting army is given.
/// </summary>
public class CoordGenerationData
{
    public int spacePos;
    public int y; //index of y
    public int x;
    public int armyNum = -1; //tells us if this space is the home space of an army, or not (-1)

    public CoordGenerationData(int army, int vectorPos, int newY, int newX)
    {
        armyNum = army;
        spacePos = vectorPos;
        y = newY;
        x = newX;
    }
}
