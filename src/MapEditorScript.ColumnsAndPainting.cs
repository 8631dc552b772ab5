using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Linq;
using TMPro;

public partial class MapEditorScript : MonoBehaviour
{
    
    /// <summary>
    /// Removes one map column: tiles in that column, units standing in it and lights placed in it,
    /// then shifts everything to its right one column left.
    /// </summary>
    private void deleteColumn ( int spacePos )
    {
        // Index 1 of the coordinate pair is the column; index 0 is the row, as the unit and light
        // updates below use them.
        int xCoord = getCoordsFromVectorPos(spacePos)[1];
        Logger.Log("running deleteColumn() in MapEditorScript; column = " + xCoord);
        // Every tile index is flagged, so the bake check runs across the whole map once the width
        // shrinks.
        flaggedForBakeCheck = new List<int>();

        //delete tiles
        for (int i = terrain.Count - 1; i >= 0; i--)
        {
            flaggedForBakeCheck.Add(i);
            if (getCoordsFromVectorPos(i)[1] == xCoord)
            {
                terrain.RemoveAt(i);
            }
        }

        //delete lights
        List<int> lightsMarkedForDeletion = new List<int>();
        List<int> lightsToDelete = new List<int>();
        List<LightInfo> lightsMarkedForReducingXCoordByOne = new List<LightInfo>();
        // Marked left to right, so each light moves one column left after its left neighbour has
        // moved on: updateLightProperties finds a light's object by its current coordinates.
        for (int i = 0; i < lightData.Count; i++)
        {
            // lightData has one entry per space, null where there is no light, so every space of
            // the deleted column is marked, with or without a light on it.
            if (getCoordsFromVectorPos(i)[1] == xCoord)
            {
                lightsMarkedForDeletion.Add(i);
            }
            if (lightData[i] != null)
            {
                if (lightData[i].coords[1] == xCoord)
                {
                    Logger.Log("   !!! light found in column " + xCoord + "; removing!");
                    lightsToDelete.Add(i);
                }
                else if (lightData[i].coords[1] > xCoord)
                {
                    Logger.Log("   !!! light found in column " + lightData[i].coords[0] + "; marked for reducing X coord by 1!");
                    lightsMarkedForReducingXCoordByOne.Add(lightData[i]);
                }
            }
        }

        for (int i = 0; i < lightsToDelete.Count; i++)
        {
            // Deleted while mapWidth is still the old width, as deleteLight finds the light's object
            // by the coordinates that its index gives.
            deleteLight(lightsToDelete[i]);
        }

        clearTiles();
        // Width has to drop before placeTiles, which lays the remaining terrain out row by row at
        // the new width.
        mapWidth -= 1;
        placeTiles();
        bakeTiles();

        //delete units
        List<int> unitsMarkedForDeletion = new List<int>();
        List<int> unitsToDelete = new List<int>();
        List<LoadedCharacter> unitsMarkedForReducingXCoordByOneList = new List<LoadedCharacter>();
        for (int i = 0; i < units.Count; i++)
        {
            // units still has one space list per tile of the old width (mapWidth + 1), so every
            // space of the deleted column is marked, with or without a unit on it.
            if (i % (mapWidth + 1) == xCoord)
            {
                unitsMarkedForDeletion.Add(i);
            }
            for (int j = 0; j < units[i].Count; j++)
            {
                if (units[i][j].coords[1] == xCoord)
                {
                    Logger.Log("   !!! " + units[i][j].getName() + " found in column " + xCoord + "; removing!");
                    unitsToDelete.Add(units[i][j].uniqueID);
                }
                else if (units[i][j].coords[1] > xCoord)
                {
                    Logger.Log("   !!! " + units[i][j].getName() + " found in column " + units[i][j].coords[1] + "; marked for reducing X coord by 1!");
                    unitsMarkedForReducingXCoordByOneList.Add(units[i][j]);
                }
            }
        }

        // Units are removed by unique ID before any list is dropped, so removeUnit still sees the
        // original layout.
        for (int i = 0; i < unitsToDelete.Count; i++)
        {
            removeUnit(unitsToDelete[i]);
        }
        //remove the deleted column's spaces from list of units, so every other unit's space list
        //sits at its index in the narrower map before the units to the right move one column left
        for (int i = units.Count - 1; i >= 0; i--)
        {
            if (Util.isIntInList(unitsMarkedForDeletion, i))
            {
                units.RemoveAt(i);
            }
        }
        for (int i = 0; i < unitsMarkedForReducingXCoordByOneList.Count; i++)
        {
            // Arguments are passed as column minus one, then row, which is the reverse of the
            // coords array order.
            updateUnitProperties(unitsMarkedForReducingXCoordByOneList[i], unitsMarkedForReducingXCoordByOneList[i].unitArmy, unitsMarkedForReducingXCoordByOneList[i].coords[1] - 1, unitsMarkedForReducingXCoordByOneList[i].coords[0], -1, unitsMarkedForReducingXCoordByOneList[i].facing);
        }

        //remove the deleted column's spaces from list of lights, so every other light sits at its
        //index in the narrower map before the lights to the right move one column left
        for (int i = lightData.Count - 1; i >= 0; i--)
        {
            if (Util.isIntInList(lightsMarkedForDeletion, i))
            {
                lightData.RemoveAt(i);
            }
        }
        for (int i = 0; i < lightsMarkedForReducingXCoordByOne.Count; i++)
        {
            LightInfo li = lightsMarkedForReducingXCoordByOne[i];
            updateLightProperties(lightData.IndexOf(li), li.coords[0], li.coords[1] - 1, li.size, li.intensity, li.R, li.G, li.B, li.animType);
        }
    }

    /// <summary>
    /// Repaints every tile with one tile type. A null argument falls back to the current paint set
    /// or ID.
    /// </summary>
    void fillMap( string tileSet = null, string tileID = null )
    {
        // The status message always shows paintID, even when a different tileID is passed in.
        mainText.text = "Filled map with " + paintID + ".";
        if (tileSet == null)
        {
            tileSet = paintSet;
        }
        if (tileID == null)
        {
            tileID = paintID;
        }
        Logger.Log("running fillMap(); tileSet = " + tileSet + ", tileID = " + tileID);

        //1. delete existing tiles
        for (int i = tileObjects.Count - 1; i >= 0; i--)
        {
            Destroy(tileObjects[i]);
        }
        tileObjects = new List<GameObject>();

        //2. fill terrain
        for (int i = 0; i < terrain.Count; i++)
        {
            terrain[i].tileset = tileSet;
            terrain[i].tileID = tileID;

            //lookup the tile to see what its special properties are (e.g., holes, slopes, etc)
            Dictionary<string, string> tileData = LoadLevel.getDataForTileByID(tileSet, terrain[i].tileID);
            string description = tileData.GetValueOrDefault("desc", swatchName);
            string phase = tileData.GetValueOrDefault("phase", "solid");
            string fillID = tileData.GetValueOrDefault("fillType", "cliffFill");
            terrain[i].description = description;
            terrain[i].phase = phase;
            terrain[i].fillID = fillID;
        }
        // Records the fill tileset as the map's base set before the tiles are rebuilt.
        baseSet = tileSet;

        //3. place tiles
        placeTiles();

        //4. fill cliffs
        fillCliffs();
    }

    /// <summary>
    /// Repaints one tile. The tile's new tileset must be set before getTileVariant runs and before
    /// the tileset count is refreshed.
    /// </summary>
    public void paintTile ( int tileNum )
    {
        Logger.Log("running paintTile() at spacePos " + tileNum);
        string oldTileset = terrain[tileNum].tileset;
        terrain[tileNum].tileset = paintSet;
        Logger.Log("      oldTileset = " + oldTileset + "; new tileset = " + terrain[tileNum].tileset );

        // Recount right away, so a tileset that is no longer used drops out of the count.
        countTilesets();

        flaggedForBakeCheck.Add(tileNum);
        terrain[tileNum].tileID = getTileVariant(tileNum, paintID, true, true);
        Logger.Log("      terrain[ " + tileNum + " ].tileID = " + terrain[tileNum].tileID);

        //lookup the tile to see what its special properties are (e.g., holes, slopes, etc)
        Dictionary<string, string> tileData = LoadLevel.getDataForTileByID(paintSet, terrain[tileNum].tileID);
        string description = tileData.GetValueOrDefault("desc", swatchName);
        string phase = tileData.GetValueOrDefault("phase", "solid");
        string fillID = tileData.GetValueOrDefault("fillType", "cliffFill");
        terrain[tileNum].description = description;
        terrain[tileNum].phase = phase;
        terrain[tileNum].fillID = fillID;
        // The old tile object is destroyed and a new one placed at (row, column) taken from the
        // space index.
        destroyTile(tileNum);
        List<int> coords = getCoordsFromVectorPos(tileNum);
        placeTileAt( coords[0], coords[1] );

        //hazard logic
        if (Util.isStringInList(hazardTilesets, paintSet))
        {
            if (!Util.isStringInList(hazardTilesets, oldTileset))
            {
                adjustTileElevation(tileNum, -1);
            }
        }
        else
        {
            if (Util.isStringInList(hazardTilesets, oldTileset))
            {
                adjustTileElevation(tileNum, 1);
            }
        }

    }

}
