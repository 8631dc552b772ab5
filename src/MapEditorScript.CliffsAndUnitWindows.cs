/*
 * Keeps a grid map editor's baked tile variants and cliff-fill objects in step with the terrain,
 * and drives the object, unit, generated-unit, unit-properties and light-properties windows.
 * Terrain edits feed two work lists: flaggedForBakeCheck, which bakeTiles drains after
 * countTilesets may refill it with every space, and flaggedForFillCliffCheck, which
 * checkFlaggedForCliffs drains, while fillCliffs rebuilds every fill from scratch. Each window is
 * shown or hidden by setting its CanvasGroup's alpha, interactable and blocksRaycasts together,
 * and most of them also set typingWindowOpen. Choosing an entry in the object or unit window sets
 * paintID, paintArmy and paintFacing for later placement. The properties window finds its unit
 * through editID and records undo data before changing anything.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using TMPro;

public partial class MapEditorScript: MonoBehaviour {
  /// <summary>
  /// Counts tiles per tileset name and stores the tileset with the highest count in baseSet. A
  /// change of baseSet flags every space for re-baking. Castle and Wood tiles are added with a
  /// count of 0 and are never incremented. The comparison uses a strict &gt;, so they can never
  /// become the most common. Example: tiles Grass, Grass, Snow, Castle give counts 2, 1 and 0, so
  /// baseSet becomes Grass.
  /// </summary>
  public void countTilesets () {
    // get each tileset, and figure out which is most common.
    Dictionary<string, int> tilesets = new Dictionary<string, int>();
    // tilesetCount refers to the same dictionary object, so it sees every increment made below.
    tilesetCount = tilesets;
    int mostCommonAmt = 0;
    string mostCommonTileset = "";
    for (int i=0; i<terrain.Count; i++) {
      if (tilesets.ContainsKey(terrain[i].tileset)) {
        if (terrain[i].tileset != "Castle" && terrain[i].tileset != "Wood") {
          tilesets[terrain[i].tileset] += 1;
        }
      } else {
        if (terrain[i].tileset != "Castle" && terrain[i].tileset != "Wood") {
          tilesets.Add(terrain[i].tileset, 1);
        } else {
          tilesets.Add(terrain[i].tileset, 0);
        }
      }
      // The most common tileset is tracked while counting. Because of the strict >, a tie goes to
      // the tileset that reached the count first. If every tile is Castle or Wood, or terrain is
      // empty, mostCommonTileset keeps its initial value.
      if (tilesets[terrain[i].tileset] > mostCommonAmt) {
        mostCommonAmt = tilesets[terrain[i].tileset];
        mostCommonTileset = terrain[i].tileset;
      }
    }
    // if the most common tileset changes, then queue up a re-bake.
    if (mostCommonTileset != baseSet) {
      baseSet = mostCommonTileset;
      // This replaces any partly built flag list with every space index, 0 to terrain.Count-1, so
      // the next bake revisits the whole map against the new base set.
      flaggedForBakeCheck = new List<int>();
      for (int i=0; i<terrain.Count; i++) {
        flaggedForBakeCheck.Add(i);
      }
    }
  }


  /// <summary>
  /// Works out the tile variant for each flagged space and rebuilds only the spaces whose tileID
  /// changed. countTilesets has to run first, because it may widen the flag list to the whole map.
  /// </summary>
  public void bakeTiles () {
    Logger.Log("running bakeTiles() in MapEditorScript; flaggedForBakeCheck.Count = " + flaggedForBakeCheck.Count + ", terrain.Count = " + terrain.Count);
    countTilesets();
    for (int i=0; i<flaggedForBakeCheck.Count; i++) {
      // Skips flagged indices that fall outside terrain, such as negatives or indices left over
      // from a larger map.
      if (terrain.Count > flaggedForBakeCheck[i] && flaggedForBakeCheck[i] > -1) {
        string curTileset = Util.decapitalizeString(terrain[flaggedForBakeCheck[i]].tileset);
        string tileID = getTileVariant(flaggedForBakeCheck[i], curTileset, false, false);
        if (tileID != terrain[flaggedForBakeCheck[i]].tileID) {
          // update tileID and re-place tile.
          terrain[flaggedForBakeCheck[i]].tileID = tileID;
          // The old tile object is destroyed before placeTileAt builds the new one from the
          // updated tileID. The vector position is turned back into row and column for that call.
          destroyTile(flaggedForBakeCheck[i]);
          List<int> spotCoords = getCoordsFromVectorPos(flaggedForBakeCheck[i]);
          placeTileAt(spotCoords[0], spotCoords[1]);
        }
      }
    }
    // The list is cleared after the loop, so each flag is handled once per bake.
    flaggedForBakeCheck = new List<int>();
  }


  private void destroyCliffFillsOnSpace (int spacePos) {
    Logger.Log("   running destroyCliffFillsOnSpace() at spacePos " + spacePos);
    // Walks backwards so that RemoveAt does not shift the entries still to be checked. Every fill
    // belonging to the space is removed, however many layers it has.
    for (int i=cliffFillObjects.Count-1; i>-1; i--) {
      if (cliffFillObjects[i].spacePos == spacePos) {
        Destroy(cliffFillObjects[i].cliffFillObj);
        cliffFillObjects.RemoveAt(i);
      }
    }
  }


  public void checkMapForCliffs () {
  }


  /// <summary>
  /// Incremental cliff fill for flagged spaces. It fills the layers from lowestNeighborElev up to
  /// elev-1, starting at the neighbor's own height. Example: elev 4 with lowest neighbor
  /// 1 places fills at layers 1, 2 and 3. Spaces at elevation 0 or below are skipped.
  /// </summary>
  private void checkFlaggedForCliffs () {
    // Each flagged space is handled independently. Fills are added to cliffFillObjects without
    // first removing the space's existing ones. Unlike fillCliffs, these fills are not parented to
    // this object and get no FillTileScript data.
    for (int i=0; i<flaggedForFillCliffCheck.Count; i++) {
      int elev = getElevOnSpace(flaggedForFillCliffCheck[i]);
      if (elev > 0) {
        List<int> curCoords = getCoordsFromVectorPos(flaggedForFillCliffCheck[i]);
        // getting low neighbor:
        bool edgeOfMap = false;
        // The starting value of 99 means that only a neighbor lower than 99 counts as the low
        // point. If no neighbors come back, 99 stays and no fills are made for any elevation below
        // 99.
        int lowestNeighborElev = 99;
        // coords[0] is the row. The last row, mapHeight-1, is the map edge, and there the fills
        // run down to layer -1 without looking at neighbors.
        if (curCoords[0] == mapHeight - 1) {
          edgeOfMap = true;
          lowestNeighborElev = -1;
        }
        // Every space above elevation 0 that is not on the edge scans its neighbors for the
        // lowest one.
        if (!edgeOfMap && elev > 0) {
          List<List<int>> neighborCoords = Util.getAllAdjacentCoords(curCoords, mapWidth, mapHeight);
          for (int n=0; n<neighborCoords.Count; n++) {
            int neighborPos = getVectorPosFromCoords(neighborCoords[n][0], neighborCoords[n][1]);
            if (getElevOnSpace(neighborPos) < lowestNeighborElev) {
              lowestNeighborElev = getElevOnSpace(neighborPos);
            }
          }
        }
        // making fills:
        if (elev - lowestNeighborElev > 0 | edgeOfMap) {
          for (int a=lowestNeighborElev; a<elev; a++) {
            // The prefab is loaded again for every layer. A missing prefab logs one error per
            // layer and places nothing.
            GameObject curTile = Resources.Load("Tiles/" + terrain[flaggedForFillCliffCheck[i]].fillID) as GameObject;
            if (curTile != null) {
              // The object is created at the origin with identity rotation, so the self-space
              // Translate calls below act along the world axes. X comes from the column, Z (moving
              // back) from the row, and Y from the layer index times elevHeightUnit.
              curTile = Instantiate(curTile, new Vector3(0, 0, 0), Quaternion.identity);
              float curXPos = curCoords[1] * spaceSize + spaceOffset;
              float curZPos = curCoords[0] * spaceSize + spaceOffset;
              float curYPos = a * elevHeightUnit;
              curTile.transform.Translate(Vector3.right * curXPos);
              curTile.transform.Translate(Vector3.back * curZPos);
              curTile.transform.Translate(Vector3.up * curYPos);
              cliffFillObjects.Add(new CliffFill {spacePos = flaggedForFillCliffCheck[i], cliffFillObj = curTile});
            } else {
              Logger.Log("  ERROR: could not find cliff fill " + terrain[flaggedForFillCliffCheck[i]].fillID + "!");
            }
          }
        }
      }
    }
    flaggedForFillCliffCheck = new List<int>();
  }


  /// <summary>
  /// Full rebuild of cliff fills. All existing fill objects are destroyed first, so fills are never
  /// doubled. Like checkFlaggedForCliffs, this fills from the lowest neighbor's own layer up to
  /// elev-1. Example: elev 3 with lowest neighbor 1 places fills at layers 1 and 2. A bottom-row
  /// space with elev 0 still gets one fill at layer -1.
  /// </summary>
  public void fillCliffs () {
    Logger.Log("running fillCliffs() in MapEditorScript; cliffFillObjects.Count = " + cliffFillObjects.Count + " , terrain.Count = " + terrain.Count);
    // Every fill is destroyed and the list replaced before rebuilding, so stale fills from earlier
    // edits cannot survive.
    for (int i=0; i<cliffFillObjects.Count; i++) {
      Destroy(cliffFillObjects[i].cliffFillObj);
    }
    cliffFillObjects = new List<CliffFill>();
    for (int i=0; i<terrain.Count; i++) {
      int elev = getElevOnSpace(i);
      // Unlike the incremental pass, elevation 0 is included here. An elevation-0 space that is
      // not on the edge skips the neighbor scan and keeps lowestNeighborElev at 99, so it gets no
      // fill. On the bottom row it gets layer -1 only.
      if (elev > -1) {
        List<int> curCoords = getCoordsFromVectorPos(i);
        // getting low neighbor:
        bool edgeOfMap = false;
        int lowestNeighborElev = 99;
        if (curCoords[0] == mapHeight - 1) {
          edgeOfMap = true;
          lowestNeighborElev = -1;
        }
        if (!edgeOfMap && elev > 0) {
          List<List<int>> neighborCoords = Util.getAllAdjacentCoords(curCoords, mapWidth, mapHeight);
          for (int n=0; n<neighborCoords.Count; n++) {
            int neighborPos = getVectorPosFromCoords(neighborCoords[n][0], neighborCoords[n][1]);
            if (getElevOnSpace(neighborPos) < lowestNeighborElev) {
              lowestNeighborElev = getElevOnSpace(neighborPos);
            }
          }
        }
        // making fills:
        if (elev - lowestNeighborElev > 0 | edgeOfMap) {
          // Example: a bottom-row space at elev 2 gets fills at layers -1, 0 and 1, three objects,
          // as long as its fillID is not empty.
          for (int a=lowestNeighborElev; a<elev; a++) {
            if (terrain[i].fillID != "") {
              GameObject curTile = Resources.Load("Tiles/" + terrain[i].fillID) as GameObject;
              if (curTile != null) {
                curTile = Instantiate(curTile, new Vector3(0, 0, 0), Quaternion.identity);
                // Fills are parented to this editor object. SetParent keeps the world position, so
                // the Translate offsets still measure from the world origin.
                curTile.transform.SetParent(transform);
                float curXPos = curCoords[1] * spaceSize + spaceOffset;
                float curZPos = curCoords[0] * spaceSize + spaceOffset;
                float curYPos = a * elevHeightUnit;
                curTile.transform.Translate(Vector3.right * curXPos);
                curTile.transform.Translate(Vector3.back * curZPos);
                curTile.transform.Translate(Vector3.up * curYPos);
                cliffFillObjects.Add(new CliffFill {spacePos = i, cliffFillObj = curTile});
                FillTileScript tileScript = curTile.GetComponent<FillTileScript>();
                if (tileScript != null) {
                  // The FillTileScript receives the position of the space one row further down in
                  // the same column, row + 1.
                  int parentTilePos = getVectorPosFromCoords(curCoords[0] + 1, curCoords[1]);
                  tileScript.passData(null, this, parentTilePos);
                }
              }
            }
          }
        }
      }
    }
  }


  /// <summary>
  /// Works as a toggle: if the window is already fully visible, calling this closes it. Opening it
  /// closes other windows, sets mode to New Obj (selectNewUnit branches on this) and focuses the
  /// search field.
  /// </summary>
  public void showNewObjWindow () {
    if (mapIsLoaded) {
      if (newObjWindowCG.alpha != 1) {
        Logger.Log("running showNewObjWindow() in MapEditorScript");
        hideWindows();
        newObjWindowCG.alpha = 1;
        newObjWindowCG.interactable = true;
        newObjWindowCG.blocksRaycasts = true;
        mode = "New Obj";
        objSearchField.ActivateInputField();
        // The full sorted ID list is rebuilt only when the search box is empty. A filter typed
        // earlier therefore stays in force when the window is reopened.
        if (objSearchField.text == "") {
          getAllObjLoadIDs();
          configureObjButtons();
        }
        typingWindowOpen = true;
        mainText.text = "Select an object type.";
      } else {
        hideNewObjWindow();
      }
    } else {
      playSound("menuError");
      mainText.text = "No map open! Click New Map or Load Map.";
    }
  }
  /// <summary>
  /// The status text depends on whether a map is loaded, since the window can be closed in either
  /// state.
  /// </summary>
  public void hideNewObjWindow () {
    newObjWindowCG.alpha = 0;
    newObjWindowCG.interactable = false;
    newObjWindowCG.blocksRaycasts = false;
    typingWindowOpen = false;
    if (!mapIsLoaded) {
      mainText.text = "Click the New Map, Generate Map, or Load Map button to begin.";
    } else {
      mainText.text = "Click spaces to place the object; click objects to edit.";
    }
  }


  /// <summary>
  /// Filters currentObjIDList as the search text changes, using lastObjSearchLength to tell typing
  /// from deleting.
  /// </summary>
  public void narrowObjButtons () {
    Logger.Log("running narrowObjButtons() in MapEditorScript; objSearchField.text.Length = " + objSearchField.text.Length);
    // if we've cleared the search field, reset to the list of all IDs.
    if (objSearchField.text.Length <= 1) {
      getAllObjLoadIDs();
    }
    // how we respond will depend on whether the user is adding / removing characters.
    if (objSearchField.text.Length > 0) {
      // When characters were deleted, the narrowed list is too small, so the full list is reloaded
      // before filtering. When characters were added, the filter runs on the already narrowed
      // list. Example: going from "swo" back to "sw" reloads everything and then filters by "sw".
      if (lastObjSearchLength > objSearchField.text.Length) {
        // if we've removed letters instead of adding, reset.
        getAllObjLoadIDs();
      }
      // doesn't matter if we've removed (and need to get back some results) or added (and need to narrow).
      // use the stuff from the search box.
      currentObjIDList = Util.searchStringList(currentObjIDList, objSearchField.text);
      // no matter what, set the current page back to number 1.
      newObjPage = 0;
      configureObjButtons();
    } else {
      // Reached only when the text is empty, and the full list has already been reloaded by the
      // length check above.
      objSearchField.text = "";
      configureObjButtons();
    }
    // Stored for the next call, which compares against it to detect a deletion.
    lastObjSearchLength = objSearchField.text.Length;
  }
  /// <summary>
  /// Resets the filter and the buttons but not lastObjSearchLength or newObjPage.
  /// </summary>
  public void cancelObjSearch () {
    objSearchField.text = "";
    getAllObjLoadIDs();
    configureObjButtons();
  }


  /// <summary>
  /// Collects every loadID in objectLibrary, skipping entries that have no loadID, and sorts them
  /// with the default string comparison so paging order is stable.
  /// </summary>
  private void getAllObjLoadIDs () {
    currentObjIDList = new List<string>();
    for (int i=0; i<objectLibrary.Count; i++) {
      objectLibrary[i].TryGetValue("loadID", out string curIDStr);
      if (curIDStr != null) {
        currentObjIDList.Add(curIDStr);
      }
    }
    currentObjIDList.Sort();
  }
  

  /// <summary>
  /// Does not stop at the first match, so a later entry with the same loadID wins. A matching entry
  /// without a spriteSet key leaves foundSet null, because TryGetValue sets its out value to the
  /// default. With no match at all, the result is "_Not Found".
  /// </summary>
  private string getObjSpriteSet (string loadID) {
    Logger.Log("running getObjSpriteSet() in MapEditorScript for loadID " + loadID);
    string foundSet = "_Not Found";
    // first: search for a matching loadID:
    for (int i=0; i<objectLibrary.Count; i++) {
      objectLibrary[i].TryGetValue("loadID", out string curIDStr);
      if (curIDStr != null && curIDStr == loadID) {
        // then: pull spriteSet.
        objectLibrary[i].TryGetValue("spriteSet", out foundSet);
      }
    }
    Logger.Log("   foundSet: " + foundSet);
    return foundSet;
  }


  /// <summary>
  /// Shows one page of currentObjIDList on the object buttons. Example: 23 IDs at 10 per page on
  /// page 2 covers indices 20 to 29, so buttons 0 to 2 get names and buttons 3 to 9 are blanked.
  /// </summary>
  private void configureObjButtons () {
    // configure the pager / next button.
    if (currentObjIDList != null) {
      newObjTotalPages = Mathf.CeilToInt(currentObjIDList.Count / newObjsPerPage);
      objPagePicker.passData(newObjPage, "0-" + newObjTotalPages, 5, "Next", "Prev.");
      // configure the names on the object buttons themselves.
      int objPos = newObjPage * newObjsPerPage;
      for (int b=0; b<newObjsPerPage; b++) {
        int curObjNum = objPos + b;
        if (curObjNum < currentObjIDList.Count) {
          // rely on object library, not character library, for loading info.
          string curObjLoadID = currentObjIDList[curObjNum];
          // set the button properly.
          objButtons[b].setBtnText(curObjLoadID);
        } else {
          // blank.
          objButtons[b].setBtnText("");
        }
      }
    }
  }


  /// <summary>
  /// The page picker holds the page number itself, so its value is copied into newObjPage before
  /// the buttons are relabelled.
  /// </summary>
  public void incrementObjsPage () {
    newObjPage = objPagePicker.getValue();
    configureObjButtons();
  }


  /// <summary>
  /// Takes the loadID from the clicked button's label and shows its 2D sprite in objSwatch. Sprite
  /// sets that contain "Custom/" are loaded from a PNG in the current campaign's Object Images
  /// folder, and all others from Resources.
  /// </summary>
  public void newObjSwatch (int objectNum) {
    string idForObj = objButtons[objectNum].GetComponentInChildren<TextMeshProUGUI>().text;
    string curObjSpriteSet = pullSpriteFromLibrary(idForObj, false);
    if (curObjSpriteSet.Contains("Custom/")) {
      curObjSpriteSet = curObjSpriteSet.Replace("Custom/", "");
      // https://forum.unity.com/threads/sprite-from-png-files.1136494/
      string picPath = Util.getCustomContentPath("Custom Campaigns/" + Util.currCampaign) + "/Object Images/" + curObjSpriteSet + ".png";
      // Backslashes are turned into forward slashes so the path uses one separator style.
      picPath = picPath.Replace(@"\", "/");  // put it in generic format.
      Logger.Log("searching for custom object graphic at " + picPath);
      if (File.Exists(picPath)) {
        byte[] bytes = File.ReadAllBytes(picPath);
        // The 96x96 size is only a starting size, because LoadImage resizes the texture to the
        // PNG's own dimensions. The log line below reports the real size.
        Texture2D tex = new Texture2D(96, 96);
        tex.LoadImage(bytes);
        Logger.Log("   found custom sprite! Loaded " + bytes.Length + "-byte image into texture " + tex.width + " wide and " + tex.height + " high");
        // The sprite covers the whole loaded texture, with its pivot at the center (0.5, 0.5).
        objSwatch.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector3(0.5f, 0.5f));
        objSwatch.sprite.name = curObjSpriteSet;
      } else {
        Logger.Log("ERROR: file not found!");
      }
    } else {
      // pullSpriteFromLibrary falls back to "_NotFound" rather than returning null. An asset
      // missing from Units/ObjSprites leaves objSwatch with a null sprite.
      if (curObjSpriteSet != null) {
        Sprite sprite = Resources.Load<Sprite>("Units/ObjSprites/" + curObjSpriteSet);
        objSwatch.sprite = sprite;
      }
    }
  }


  /// <summary>
  /// Finds the 2D sprite set for a loadID. Characters are looked up in characterLibrary first and
  /// objects only in objectLibrary. A character that is not found there falls through to
  /// objectLibrary. Only entries whose is3D value is exactly "false" count, so a missing is3D key
  /// or "true" is skipped. When nothing matches, the result is "_NotFound".
  /// </summary>
  private string pullSpriteFromLibrary (string loadID, bool isCharacter) {
    string foundSpriteSet = null;
    string foundIs3D = null;
    if (isCharacter) {
      // The roster placeholder has no library entry, so its own ID is returned as the sprite set.
      if (loadID == "FromPlayerRoster") {
        foundSpriteSet = loadID;
      } else {
        for (int i=0; i<characterLibrary.Count; i++) {
          characterLibrary[i].TryGetValue("loadID", out string curIDStr);
          // A match with the wrong is3D value does not stop the loop, so a later entry with the
          // same loadID can still supply the sprite set.
          if (curIDStr != null && curIDStr == loadID) {
            characterLibrary[i].TryGetValue("is3D", out foundIs3D);
            if (foundIs3D == "false") {
              characterLibrary[i].TryGetValue("spriteSet", out foundSpriteSet);
              break;
            }
          }
        }
      }
    }
    if (!isCharacter || foundSpriteSet == null) {
      for (int i=0; i<objectLibrary.Count; i++) {
        objectLibrary[i].TryGetValue("loadID", out string curIDStr);
        if (curIDStr != null && curIDStr == loadID) {
          objectLibrary[i].TryGetValue("is3D", out foundIs3D);
          if (foundIs3D == "false") {
            objectLibrary[i].TryGetValue("spriteSet", out foundSpriteSet);
            break;
          }
        }
      }
    }
    if (foundSpriteSet == null) {
      foundSpriteSet = "_NotFound";
    }
    Logger.Log("pulled sprite " + foundSpriteSet + " to represent " + loadID);
    return foundSpriteSet;
  }


  /// <summary>
  /// Both delete modes only change mode and the status text, and the map clicks that use the mode
  /// act on it. Without a loaded map, the mode is left unchanged and an error sound plays.
  /// </summary>
  public void enterDeleteUnitMode () {
    if (mapIsLoaded) {
      mode = "Delete Unit";
      hideWindows();
      mainText.text = "Click units to delete them from the map.";
    } else {
      playSound("menuError");
      mainText.text = "No map open! Click New Map or Load Map.";
    }
  }
  public void enterDeleteObjMode () {
    if (mapIsLoaded) {
      mode = "Delete Obj";
      hideWindows();
      mainText.text = "Click objects to delete them from the map.";
    } else {
      playSound("menuError");
      mainText.text = "No map open! Click New Map or Load Map.";
    }
  }


  /// <summary>
  /// A toggle like showNewObjWindow. When opening, it restores the last facing and makes sure
  /// paintArmy refers to an existing army before passing it to the army picker.
  /// </summary>
  public void showNewUnitWindow () {
    if (mapIsLoaded) {
      if (newUnitWindowCG.alpha != 1) {
        Logger.Log("running showNewUnitWindow() in MapEditorScript");
        hideWindows();
        newUnitWindowCG.alpha = 1;
        newUnitWindowCG.interactable = true;
        newUnitWindowCG.blocksRaycasts = true;
        mode = "New Unit";
        // if last used army was removed, use another.
        if (paintArmy > 6) {
          paintArmy = 0;
        }
        newUnitFacingText.text = lastCharFacing ?? "";
        // populate the army used for the new unit.
        // an army of 99 is only allowed for objects.
        List<int> allArmyNums = new List<int>();
        for (int i=0; i<armyInfo.Count; i++) {
          allArmyNums.Add(armyInfo[i].num);
        }
        // If paintArmy is not one of the map's armies, the first listed army is used. This needs
        // armyInfo to have at least one entry, or indexing [0] throws.
        if (!Util.isIntInList(allArmyNums, paintArmy)) {
          paintArmy = allArmyNums[0];
        }
        string armyNumsStr = Util.concatenateIntList(allArmyNums, ",");
        armyPicker.passData(paintArmy, armyNumsStr, 1, "Next", "Prev.");
        // configure objects in the form.
        configureUnitButtons();
        typingWindowOpen = true;
        mainText.text = "Enter the army number and facing, then select a unit.";
      } else {
        hideNewUnitWindow();
      }
    } else {
      playSound("menuError");
      mainText.text = "No map open! Click New Map or Load Map.";
    }
  }
  /// <summary>
  /// Finds character units whose army number is not among the map's armies. Objects are not
  /// checked, because only the character category is tested.
  /// </summary>
  private List<LoadedCharacter> getCharsFromOrphanedArmies (bool autoFix=true) {
    List<LoadedCharacter> charsWithoutAValidArmy = new List<LoadedCharacter>();
    List<int> allArmyNums = new List<int>();
    for (int i=0; i<armyInfo.Count; i++) {
      allArmyNums.Add(armyInfo[i].num);
    }
    for (int i=0; i<units.Count; i++) {
      for (int j=0; j<units[i].Count; j++) {
        if (units[i][j].category == "character" && !Util.isIntInList(allArmyNums, units[i][j].unitArmy)) {
          charsWithoutAValidArmy.Add(units[i][j]);
        }
      }
    }
    Logger.Log("running getCharsFromOrphanedArmies() in MapEditorScript; charsWithoutAValidArmy.Count = " + charsWithoutAValidArmy.Count + "; autoFix = " + autoFix);
    // With autoFix, each orphan is moved to the first army listed in armyInfo, which need not be
    // number 0, and its unit object is recoloured. The returned list then holds the units already
    // changed.
    if (autoFix) {
      // fix all of the units matching these descriptions by changing their army to army 0.
      for (int i=0; i<charsWithoutAValidArmy.Count; i++) {
        charsWithoutAValidArmy[i].unitArmy = allArmyNums[0];
        string newColor = getArmyInfo(allArmyNums[0]).colorName;
        GameObject theUnit = getUnitObject(charsWithoutAValidArmy[i].uniqueID);
        theUnit.GetComponent<UnitScript>().changeColor(newColor);
      }
    }
    return charsWithoutAValidArmy;
  }
  public void hideNewUnitWindow () {
    newUnitWindowCG.alpha = 0;
    newUnitWindowCG.interactable = false;
    newUnitWindowCG.blocksRaycasts = false;
    typingWindowOpen = false;
    if (!mapIsLoaded) {
      mainText.text = "Click the New Map, Generate Map, or Load Map button to begin.";
    } else {
      mainText.text = "Click spaces to place the unit; click units to edit.";
    }
  }


  /// <summary>
  /// Opens on top of whatever is showing, without calling hideWindows or changing mode, and focuses
  /// the name field.
  /// </summary>
  public void showGeneratedUnitWindow () {
    Logger.Log("running showGeneratedUnitWindow() in MapEditorScript");
    generateUnitWindowCG.alpha = 1;
    generateUnitWindowCG.interactable = true;
    generateUnitWindowCG.blocksRaycasts = true;
    generatedUnitNameField.ActivateInputField();
  }
  /// <summary>
  /// Checks the generator fields in a fixed order and reports the first failure in the status text.
  /// On success it builds a slash-separated paintID and closes both unit windows.
  /// </summary>
  public void validateGeneratedUnit () {
    string inputClass = generatedUnitClassField.text;
    string inputName = generatedUnitNameField.text;
    string inputFaction = generatedUnitFactionField.text;
    string inputLvls = generatedUnitLevelRangeField.text;
    string inputSpecies = generatedUnitSpeciesField.text;
    string inputGender = generatedUnitGenderField.text;
    string inputInv = generatedUnitGenerateInvBox.getStateAsString();
    // Salary and salary variance are normalized through formatStringAsInteger before going into
    // the ID.
    string inputSalary = Util.formatStringAsInteger(generatedUnitSalaryField.text);
    string inputSalaryVariance = Util.formatStringAsInteger(generatedUnitSalaryVarianceField.text);
    string genUnitStr = "Generate:";
    if (generatedUnitIsUniqueCheckBox.isChecked) {
      genUnitStr = "Unique:";
    }
    if (inputClass.Length > 0 && inputName.Length > 0) {
      if (Util.isStringInList(charClassTypes, inputClass)) {
        if (Util.isSpeciesClassComboAllowed(inputSpecies, inputClass)) {
          if (Util.isStringANonZeroNumber(inputLvls)) {
              // The sex may be empty, Either, Male or Female. None is accepted only for classes
              // whose name contains Golem.
              if (inputGender == "" || (inputClass.Contains("Golem") && inputGender == "None") || inputGender == "Either" || inputGender == "Male" || inputGender == "Female") {
                // The layout is the prefix, then
                // class/name/species/sex/faction/levels/inventory/salary/variance. Example: class
                // Knight, name Guard, species Human, sex Male, empty faction, level 3, inventory
                // state S, salary 100 and variance 10 give
                // "Generate:Knight/Guard/Human/Male//3/S/100/10".
                paintID = genUnitStr + inputClass + "/" + inputName + "/" + inputSpecies + "/" + inputGender + "/" + inputFaction + "/" + inputLvls + "/" + inputInv + "/" + inputSalary + "/" + inputSalaryVariance;
                // Army and facing come from the new-unit window's picker and facing text, so they
                // must be read before hideNewUnitWindow runs.
                paintArmy = getNewUnitArmy();
                paintFacing = getNewUnitFacing();
                hideGeneratedUnitWindow();
                hideNewUnitWindow();
              } else {
                playSound("menuError");
                mainText.text = "Unit sex value not supported.";
              }
          } else {
            playSound("menuError");
            mainText.text = "Your unit needs a valid level / level range!";
          }
        } else {
          playSound("menuError");
          mainText.text = "Your unit's species is invalid for this class!";
        }
      } else {
        playSound("menuError");
        mainText.text = "Your unit needs a valid class!";
      }
    } else {
      playSound("menuError");
      mainText.text = "Your unit needs a class and a display name!";
    }
  }
  public void hideGeneratedUnitWindow () {
    generateUnitWindowCG.alpha = 0;
    generateUnitWindowCG.interactable = false;
    generateUnitWindowCG.blocksRaycasts = false;
  }


  /// <summary>
  /// Pages straight through characterLibrary rather than a filtered list. An entry with no loadID
  /// leaves that button's previous text in place instead of blanking it.
  /// </summary>
  private void configureUnitButtons () {
    Logger.Log("running configureUnitButtons() in MapEditorScript");
    // configure the pager / next button.
    if (characterLibrary != null) {
      newUnitTotalPages = Mathf.CeilToInt(characterLibrary.Count / newUnitsPerPage);
      unitPagePicker.passData(newUnitPage, "0-" + newUnitTotalPages, 5, "Next", "Prev.");
      // configure the names on the unit buttons themselves.
      Logger.Log("   characterLibrary.Count = " + characterLibrary.Count + "; newUnitsPerPage = " + newUnitsPerPage + "; newUnitTotalPages = " + newUnitTotalPages);
      int charPos = newUnitPage * newUnitsPerPage;
      for (int b=0; b<newUnitsPerPage; b++) {
        int curCharNum = charPos + b;
        if (curCharNum < characterLibrary.Count) {
          characterLibrary[curCharNum].TryGetValue("loadID", out string curCharLoadID);
          if (curCharLoadID != null) {
            unitButtons[b].setBtnText(curCharLoadID);
          }
        } else {
          // blank.
          unitButtons[b].setBtnText("");
        }
      }
    }
  }


  public void incrementUnitsPage () {
    newUnitPage = unitPagePicker.getValue();
    configureUnitButtons();
  }


  /// <summary>
  /// The placeholder ID "FromPlayerRoster" is also recognized by pullSpriteFromLibrary, which uses
  /// it as its own sprite set.
  /// </summary>
  public void selectFromPlayerRoster () {
    Logger.Log("running selectFromPlayerRoster() ");
    paintID = "FromPlayerRoster";
    paintArmy = getNewUnitArmy();
    paintFacing = getNewUnitFacing();
    hideNewUnitWindow();
  }


  /// <summary>
  /// One handler serves the buttons of both windows and uses mode to decide which list the index
  /// refers to. In any other mode the click does nothing.
  /// </summary>
  public void selectNewUnit (int fromBtn) {
    Logger.Log("running selectNewUnit(); fromBtn = " + fromBtn);
    if (mode == "New Unit") {
      string newType = unitButtons[fromBtn].GetComponentInChildren<TextMeshProUGUI>().text;
      if (newType != null) {
        paintID = newType;
        paintArmy = getNewUnitArmy();
        paintFacing = getNewUnitFacing();
        Logger.Log("   paintID: " + paintID + "; paintArmy: " + paintArmy + "; paintFacing: " + paintFacing);
      }
      hideNewUnitWindow();
    } else if (mode == "New Obj") {
      // The slot is checked against objectLibrary.Count. A slot past it plays an error sound and
      // leaves the window open.
      if ((newObjPage * newObjsPerPage) + fromBtn < objectLibrary.Count) {
        string newType = objButtons[fromBtn].getBtnText();
        if (newType != null) {
          paintID = newType;
          paintArmy = getNewObjArmy();
          // Objects have no facing, so "None" is stored along with army 99.
          paintFacing = "None";
          Logger.Log("   paintID: " + paintID + "; paintArmy: " + paintArmy);
        }
        hideNewObjWindow();
      } else {
        playSound("menuError");
      }
    }
  }
  private int getNewObjArmy () {
    // new objects are ALWAYS army 99.
    return 99;
  }
  private int getNewUnitArmy () {
    return armyPicker.getValue();
  }
  /// <summary>
  /// Passes shiftPressed as the direction flag. rotateUnitButton passes its inverse.
  /// </summary>
  public void rotateNewUnit () {
    newUnitFacingText.text = Util.getTurnedFacing(newUnitFacingText.text, shiftPressed);
  }
  /// <summary>
  /// Saves the facing in lastCharFacing as a side effect, and showNewUnitWindow restores it the
  /// next time the window opens.
  /// </summary>
  private string getNewUnitFacing () {
    lastCharFacing = newUnitFacingText.text;
    return newUnitFacingText.text;
  }


  /// <summary>
  /// Opens the editor for one unit and remembers its space in editSpacePos. The chooser appears
  /// only when the space holds more than one unit of the same category. Example: three characters
  /// on a space give the picker the range "0-2".
  /// </summary>
  public void showUnitPropertiesWindow (LoadedCharacter unitData, int spacePos=-1) {
    Logger.Log("running showUnitPropertiesWindow() in MapEditorScript for unit " + unitData.uniqueID);
    hideWindows();
    itemsMenuUnit.hide();
    unitPropertiesWindowCG.alpha = 1;
    unitPropertiesWindowCG.interactable = true;
    unitPropertiesWindowCG.blocksRaycasts = true;
    // unit choser stuff:
    editSpacePos = spacePos;
    updateUnitPropertiesFields(unitData);
    int multipleUnitsOnSpace = numOfUnitsOfCategoryOnSpace(spacePos, unitData.category);
    if (multipleUnitsOnSpace > 1) {
      // show the unit chooser.
      unitChooserCG.alpha = 1;
      unitChooserCG.interactable = true;
      unitChooserCG.blocksRaycasts = true;
      unitPicker.passData(0, "0-" + (multipleUnitsOnSpace-1), 2, "Next", "Prev.");
    } else {
      // hide the unit chooser.
      unitChooserCG.alpha = 0;
      unitChooserCG.interactable = false;
      unitChooserCG.blocksRaycasts = false;
    }
    mainText.text = "Edit " + unitData.getName() + "'s properties.";
  }
  /// <summary>
  /// Fills the form from a unit and its extra data and sets editID to the unit's uniqueID, which
  /// validateUnitPropertiesFields later uses to find the unit.
  /// </summary>
  private void updateUnitPropertiesFields (LoadedCharacter unitData) {
    editID = unitData.uniqueID;
    unitNameText.text = unitData.getName();
    List<int> allArmyNums = new List<int>();
    for (int i=0; i<armyInfo.Count; i++) {
      allArmyNums.Add(armyInfo[i].num);
    }
    // Army 99 is offered only in object modes such as New Obj or Delete Obj, matching the rule
    // that objects always use army 99.
    if (mode.Contains("Obj")) {
      allArmyNums.Add(99);
    }
    string armyNumsStr = Util.concatenateIntList(allArmyNums, ",");
    unitArmyPropertyPicker.passData(unitData.unitArmy, armyNumsStr, 1, "Next", "Prev.");
    // coords[1] is the X (column) and coords[0] the Y (row).
    unitXPropertyField.text = unitData.coords[1].ToString() ?? "";
    unitYPropertyField.text = unitData.coords[0].ToString() ?? "";
    unitFacingText.text = unitData.facing;
    // The extra-data fields are reset first so that values from a previously edited unit do not
    // carry over when this unit has no extra data.
    unitSpawnTurnPropertyField.text = "0";
    unitTagsPropertyField.text = "";
    unitTriggersPropertyField.text = "";
    unitInvPropertyField.text = "";
    // pull extraData, if possible, into fields to edit.
    ExtraUnitData curData = getExtraData(editID);
    if (curData != null) {
      unitSpawnTurnPropertyField.text = curData.spawnTurn.ToString() ?? "";
      unitTagsPropertyField.text = curData.bonusTags;
      unitTriggersPropertyField.text = curData.bonusTriggers;
      unitInvPropertyField.text = curData.bonusInv;
    }
    unitSpawnTurnPropertyField.ActivateInputField();
    typingWindowOpen = true;
  }
  /// <summary>
  /// Returns null when the unit has no entry, because TryGetValue sets its out value to the
  /// default.
  /// </summary>
  private ExtraUnitData getExtraData (int uniqueID) {
    unitExtraData.TryGetValue(uniqueID, out ExtraUnitData curData);
    return curData;
  }
  public void rotateUnitButton () {
    string newFacing = Util.getTurnedFacing(unitFacingText.text, !shiftPressed);
    unitFacingText.text = newFacing;
  }
  public void hideUnitPropertiesWindow () {
    Logger.Log("running hideUnitPropertiesWindow() in MapEditorScript");
    unitPropertiesWindowCG.alpha = 0;
    unitPropertiesWindowCG.interactable = false;
    unitPropertiesWindowCG.blocksRaycasts = false;
    typingWindowOpen = false;
    mainText.text = "";
    itemsMenuUnit.hide();
  }
  /// <summary>
  /// Only X in 0 to mapWidth-1 and Y in 0 to mapHeight-1 are accepted. Example: with mapWidth 10,
  /// an X of 10 is rejected.
  /// </summary>
  public void validateUnitPropertiesFields () {
    int newArmy = getEditedUnitArmy();
    int newX = getEditedXPos();
    int newY = getEditedYPos();
    int newSpawnTurn = getEditedSpawnTurn();
    Logger.Log("running validateUnitPropertiesFields() in MapEditorScript; new coords = " + newX + "," + newY + "; mapWidth = " + mapWidth + ", mapHeight = " + mapHeight);
    if (newX >= 0 && newX < mapWidth) {
      if (newY >= 0 && newY < mapHeight) {
        // look the unit up by its unique ID.
        LoadedCharacter unitData = getUnitDataFromUniqueID(editID);
        Logger.Log("   updating " + unitData.getName() + "'s properties!");
        // Undo data is recorded from a clone before updateUnitProperties changes the unit, so the
        // undo keeps the values from before the edit.
        addUndoInfo("Unit Properties", -1, null, Util.cloneUnit(unitData), getExtraData(unitData.uniqueID), null);
        updateUnitProperties(unitData, newArmy, newX, newY, newSpawnTurn, unitFacingText.text, unitTagsPropertyField.text, unitTriggersPropertyField.text, unitInvPropertyField.text);
        unsavedChanges = true;
        hideUnitPropertiesWindow();
      } else {
        playSound("menuError");
        mainText.text = "Your Y coordinate must be on the map!";
      }
    } else {
      playSound("menuError");
      mainText.text = "Your X coordinate must be on the map!";
    }
  }
  /// <summary>
  /// Applies the edited values in order: army and colour, grid move, object placement, facing, then
  /// extra data.
  /// </summary>
  private void updateUnitProperties (LoadedCharacter unitData, int newArmy, int newX, int newY, int newSpawnTurn, string newFacing, string newTags = null, string newTriggers = null, string newInv = null) {
    Logger.Log("running updateUnitProperties() for " + unitData.getName() + "; newArmy = " + newArmy + ", newX = " + newX + ", newY = " + newY + ", newSpawnTurn = " + newSpawnTurn);
    // unit army
    if (unitData.unitArmy != newArmy) {
      string proposedNewColor = getArmyInfo(newArmy).colorName;
      Logger.Log("   unit army changing from " + unitData.unitArmy + " to " + newArmy + ", with color " + proposedNewColor);
      unitData.unitArmy = newArmy;
      // Recolours the unit object with the new army's colour and leaves the stored object list as
      // it is.
      unitObjects[getUnitObjectPos(unitData.uniqueID)].GetComponent<UnitScript>().changeColor(proposedNewColor);
    }
    // unit location
    unitData.coords[0] = newY;
    unitData.coords[1] = newX;
    // if the unit is being moved to a new spot, it's getting complicated.
    // remove it from its old space in the "units" footlocker and add it to the new space.
    int oldTilePos = getVectorPosFromUniqueID(unitData.uniqueID);
    int oldUnitPosInSpace = getUnitFromUnitsSpace(oldTilePos, unitData.uniqueID);
    int newTilePos = getVectorPosFromCoords(newY, newX);
    Logger.Log("   destination spacePos in terrain = " + newTilePos + " out of " + units.Count);
    // The unit is added to the new space before it is removed from the old one. Add appends, so
    // oldUnitPosInSpace still points at the original entry even when both spaces are the same, and
    // the unit ends up listed once.
    units[newTilePos].Add(unitData);
    units[oldTilePos].RemoveAt(oldUnitPosInSpace);
    // now, pull the graphic and do the same:
    placeUnitObjectAtCoords(unitData, new List<int>{newY, newX}, newFacing);
    // unit facing
    unitData.facing = newFacing;
    addExtraDataForUnit(unitData.uniqueID, null, newSpawnTurn, newTags, newTriggers, newInv);
  }


  /// <summary>
  /// Opens only when the space has a light. hideWindows runs either way, so clicking an empty space
  /// still closes open windows.
  /// </summary>
  public void showLightPropertiesWindow (int spacePos) {
    Logger.Log("running showLightPropertiesWindow() in MapEditorScript for light on space " + spacePos);
    hideWindows();
    if (lightData[spacePos] != null) {
      // For lights, editID holds the space position, not a unit's uniqueID.
      editID = spacePos;
      lightPropertiesWindowCG.alpha = 1;
      lightPropertiesWindowCG.interactable = true;
      lightPropertiesWindowCG.blocksRaycasts = true;
      // populate fields with existing data.
      lightTypePropertyField.text = lightData[spacePos].type;
      lightXPropertyField.text = lightData[spacePos].coords[1].ToString() ?? "";
      lightYPropertyField.text = lightData[spacePos].coords[0].ToString() ?? "";
      lightSizePropertyField.text = lightData[spacePos].size.ToString() ?? "";
      lightIntensityPropertyField.text = lightData[spacePos].intensity.ToString() ?? "";
      lightRPropertyField.text = lightData[spacePos].R.ToString() ?? "";
      lightGPropertyField.text = lightData[spacePos].G.ToString() ?? "";
      lightBPropertyField.text = lightData[spacePos].B.ToString() ?? "";
      updateLightSwatch();
      string currentAnimValue = lightData[spacePos].animType;
      // An empty animation type is shown in the picker as Static.
      if (currentAnimValue == "") {
        currentAnimValue = "Static";
      }
      lightAnimPicker.passData(lightAnimChoices, currentAnimValue, "Next", "Prev", null);
      lightRPropertyField.ActivateInputField();
      typingWindowOpen = true;
      mainText.text = "Edit light properties.";
    }
  }
  public void hideLightPropertiesWindow () {
    lightPropertiesWindowCG.alpha = 0;
    lightPropertiesWindowCG.interactable = false;
    lightPropertiesWindowCG.blocksRaycasts = false;
    typingWindowOpen = false;
    mainText.text = "";
  }
}
