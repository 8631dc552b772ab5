/*
 * Stores an objective tile's grid position. checkCoords returns true only when the given y and x
 * both match it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class TileObjectiveScript : MonoBehaviour {

    public int coordY;
    public int coordX;



    public void passData(int atCoordY, int atCoordX)
    {
        coordY = atCoordY;
        coordX = atCoordX;
    }

    public bool checkCoords(int atCoordY, int atCoordX)
    {
        bool success = false;
        if (coordY == atCoordY && coordX == atCoordX)
        {
            success = true;
        }
        return success;
    }


}
