/*
 * Places characters, objects, bridges and item sacks on the battlefield grid and handles a unit's
 * item actions: grabbing a sack, using, equipping, unequipping and giving items. For placement,
 * each cell is scored against the spawn coordinates in LoadLevel.unitTypes, and a pick is made
 * from a list that repeats each qualifying cell by its weight. Item use and sack grabs hand
 * control back to the AI through waitToExecuteBestMove, which stops every coroutine in
 * moveExecutors before starting its own, or to the dialogue queue through
 * waitToCheckDialogueQueue. The rotation methods pass view rotation on to move tiles, units,
 * effects and reticles.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class BattlefieldScript : MonoBehaviour
{
	/// <summary>
	/// Returns a [y, x] pair for a free cell suited to category ("character", "object" or
	/// "bridge"), or null when no cell qualifies. Any other category leaves every cell unpicked, so
	/// the result is null. The method only chooses coordinates and does not create anything.
	/// </summary>
	public List<int> characterDrop(int forArmy, string category, string moveType)
	{
        Logger.Log("running characterDrop() to find random spawn point for character");
        List<int> coords = null;

        //first calculate the character spawn xyz's, and ALSO get the total number of character spawn points
        List<List<int>> spawnXYs = new List<List<int>>();
        int charSpawnsCount = 0;
        // Each unitTypes entry is a string dictionary. When a key is missing, TryGetValue sets the
        // out value to null, and null is not equal to "99" or "None", so that entry still counts
        // as a spawn.
        for (int i = 0; i < LoadLevel.unitTypes.Count; i++)
        {
            string armyNum = "";
            LoadLevel.unitTypes[i].TryGetValue("Army", out armyNum);
            string facing = "";
            LoadLevel.unitTypes[i].TryGetValue("Facing", out facing);
            // Army "99" together with Facing "None" is the pair itemDrop passes to
            // createUnitOfType when it makes a sack, so this test leaves placed sacks out of the
            // spawn list.
            if (armyNum != "99" || facing != "None")
            {
                // Spawn coordinates are collected only for non-character drops, or when the spawn
                // belongs to an army other than forArmy. charSpawnsCount still counts every non-sack
                // entry, so the distance threshold and the weights use the full count.
                if (category != "character" || armyNum != forArmy.ToString())
                {
                    string coordY = "";
                    LoadLevel.unitTypes[i].TryGetValue("Y Coord", out coordY);
                    string coordX = "";
                    LoadLevel.unitTypes[i].TryGetValue("X Coord", out coordX);
                    // Every collected entry must carry numeric "Y Coord" and "X Coord" strings,
                    // because Int32.Parse throws on null or non-numeric text.
                    int intY = Int32.Parse(coordY);
                    int intX = Int32.Parse(coordX);
                    spawnXYs.Add(new List<int>{intY, intX});
                }
                    
                charSpawnsCount++;
            }
        }

        // This square of the spawn count is the divisor that scales cell weights. At least one
        // counted spawn entry is required, because a zero count makes the integer division at the
        // weighting step divide by zero.
        int weightMultiplier = charSpawnsCount * charSpawnsCount;
        float multiplierMath = (float)(this.bFieldWidth + this.bFieldHeight);
        // The minimum distance shrinks as spawns increase. For example, a 20-wide, 15-high map
        // with 4 spawns gives ceil(2 * 35 / 4) - 2 = ceil(17.5) - 2 = 16, and non-character drops
        // lower that to 14.
        int minDistFromSpawns = Mathf.CeilToInt((2f * multiplierMath) / (float)charSpawnsCount)-2;
        Logger.Log("   calculating minDistFromSpawns; recalculated to " + minDistFromSpawns.ToString() + " based on map size and # of char spawns");

        if (category != "character") 
        {
            minDistFromSpawns = minDistFromSpawns - 2;
        }

        List<int> weightedList = new List<int>();
        for (int y = 0; y < this.bFieldHeight; y++)
		{
			for (int x = 0; x < this.bFieldWidth; x++)
			{
				bool okToDrop = true;
				int distSum = 0;
				// A cell is rejected as soon as one collected spawn is nearer than the minimum.
				// Cells that pass add up their distance to every collected spawn, and that sum
				// becomes their weight.
				for (int i = 0; i < spawnXYs.Count; i++)
				{
					int distFromSpawn = Util.getDistBetweenCoords(y, x, spawnXYs[i][0], spawnXYs[i][1]);
					if (distFromSpawn < minDistFromSpawns)
					{
						okToDrop = false;
						break;
					}
                    distSum += distFromSpawn;
				}
				if (okToDrop)
				{
                    bool pickMe = false;
                    int vectorPos = getVectorPosFromCoords(y, x);

                    if (category=="character") 
                    {
                        // A character needs a cell with no character and no wall. It also needs
                        // the cell to be neither fly-only nor holding a fly-only object, unless
                        // moveType is "Flying", which lifts that last condition.
                        if (this.isCharOnSpace(vectorPos) == false && this.isWallOnSpace(vectorPos, true) == false && ((this.isFlyOnlySpace(vectorPos) == false && this.isFlyOnlyObjOnSpace(vectorPos, -1) == false) || moveType == "Flying")) 
                        {
                            pickMe = true;
                        }
                    }
                    else if (category == "object") 
                    {
                        // An object needs a cell with no character, no object, and no fly-only
                        // flag.
                        if (this.isCharOnSpace(vectorPos) == false && this.isObjOnSpace(vectorPos, false) == false && this.isFlyOnlySpace(vectorPos) == false) 
                        {
                            pickMe = true;
                        }
                    }
                    else if (category == "bridge") 
                    {
                        // Bridges go only on fly-only cells, the opposite of the object rule.
                        if (this.isFlyOnlySpace(vectorPos)) 
                        {
                            pickMe = true;
                        }
                    }

                    if (pickMe) 
                    {
                        // The division is on ints and happens before the float cast, so the weight
                        // is floor(distSum² / weightMultiplier) and CeilToInt leaves it unchanged.
                        // With 4 spawns, a distSum of 40 gives 1600 / 16 = 100 copies, while a
                        // distSum of 3 gives 9 / 16 = 0, so that cell is never added.
                        int addToList = Mathf.CeilToInt((float)((distSum * distSum) / weightMultiplier));
                        for (int a = 0; a < addToList; a++)
                        {
                            weightedList.Add(vectorPos);
                        }
                    }
				}
			}
		}

        Logger.Log("   weighted list of possible drop points is " + weightedList.Count.ToString() + " in size");
        if (weightedList.Count > 0) 
		{
            // The list holds each cell once per unit of weight, so the repeated entries carry the
            // weighting into the pick.
            int pickDropPoint = Util.pickFromAmongInts(weightedList);
            coords = getCoordsFromVectorPos(pickDropPoint);

        }

        return coords;
    }

	/// <summary>
	/// A negative minDistFromSpawns asks for a distance derived from map size. When a cell is
	/// found, a sack is created there holding specificItems plus one random item per
	/// itemCommonalities range. Note that specificItems is the caller's list, and it is extended in
	/// place.
	/// </summary>
	public List<int> itemDrop(int minDistFromSpawns, List<intRng> itemCommonalities, List<string> specificItems)
	{
        Logger.Log("running itemDrop() in BattlefieldScript; minDistFromSpawns = " + minDistFromSpawns.ToString() + "; itemCommonalities.Count = " + itemCommonalities.Count.ToString() + "; specificItems.Count = " + specificItems);
        List<int> coords = null;

        //first calculate the character spawn xyz's, and ALSO get the total number of character spawn points
        List<List<int>> spawnXYs = new List<List<int>>();
        Logger.Log("   collecting character spawn coordinates from " + LoadLevel.unitTypes.Count.ToString() + " entries in LoadLevel.unitTypes");
        for (int i = 0; i < LoadLevel.unitTypes.Count; i++)
        {
            string armyNum = "";
            LoadLevel.unitTypes[i].TryGetValue("Army", out armyNum);
            string facing = "";
            LoadLevel.unitTypes[i].TryGetValue("Facing", out facing);
            // Unlike characterDrop, every entry that is not a sack counts as a spawn here,
            // whatever its army, and there is no category filter.
            if (armyNum != "99" || facing != "None")
            {
                string coordY = "";
                LoadLevel.unitTypes[i].TryGetValue("Y Coord", out coordY);
                string coordX = "";
                LoadLevel.unitTypes[i].TryGetValue("X Coord", out coordX);
                int intY = Int32.Parse(coordY);
                int intX = Int32.Parse(coordX);
                spawnXYs.Add(new List<int>{intY, intX});
            }
        }

        // As in characterDrop, the weight divisor is the spawn count squared, so at least one
        // spawn entry must exist before any cell is weighted.
        int weightMultiplier = spawnXYs.Count * spawnXYs.Count;
        if (minDistFromSpawns < 0) 
        {
            float multiplierMath = (float)(this.bFieldWidth + this.bFieldHeight);
            // There is no -2 adjustment here. A 20-wide, 15-high map with 4 spawns gives ceil(70 /
            // 4) = 18.
            minDistFromSpawns = Mathf.CeilToInt((2f * multiplierMath) / (float)spawnXYs.Count);
            Logger.Log("   calculating minDistFromSpawns; recalculated to " + minDistFromSpawns.ToString() + " based on map size and # of char spawns");
        }

        List<int> weightedList = new List<int>();
        for (int y = 0; y < this.bFieldHeight; y++)
		{
			for (int x = 0; x < this.bFieldWidth; x++)
			{
				bool okToDrop = true;
				int distSum = 0;
				for (int i = 0; i < spawnXYs.Count; i++)
				{
					int distFromSpawn = Util.getDistBetweenCoords(y, x, spawnXYs[i][0], spawnXYs[i][1]);
					if (distFromSpawn < minDistFromSpawns)
					{
						okToDrop = false;
						break;
					}
                    distSum += distFromSpawn;
				}
				if (okToDrop)
				{
                    int vectorPos = getVectorPosFromCoords(y, x);
                    // Only isItemSackSpawnableSpace decides whether a cell can hold the sack.
                    // Weighting then follows the same floor(distSum² / weightMultiplier) rule as
                    // characterDrop.
                    if (this.isItemSackSpawnableSpace(vectorPos)) 
                    {
                        int addToList = Mathf.CeilToInt((float)((distSum * distSum) / weightMultiplier));
                        for (int a = 0; a < addToList; a++)
                        {
                            weightedList.Add(vectorPos);
                        }
                    }
				}
			}
		}

        Logger.Log("   weighted list of possible drop points is " + weightedList.Count.ToString() + " in size");
        if (weightedList.Count > 0) 
		{
            int pickDropPoint = Util.pickFromAmongInts(weightedList);

            // Random items are generated only after a cell has been chosen, so a failed attempt
            // adds nothing to specificItems. The single retry therefore starts from the same item
            // list.
            if (itemCommonalities.Count > 0) 
            {
                for (int i = 0; i < itemCommonalities.Count; i++)
                {
                    specificItems.Add(ItemGen.getRandomItem("", "", -1, -1, itemCommonalities[i].min, itemCommonalities[i].max, true, true));
                }
            }
            coords = getCoordsFromVectorPos(pickDropPoint);
            // Item names are joined with "/" into one string for the sack's inventory. Army 99 and
            // facing "None" are the pair that both spawn scans skip.
            createUnitOfType(coords[0], coords[1], 99, "None", "ItemSack", Util.concatenateStringList(specificItems, "/", false), null, null, true);            
        }
        else
        {
            // The retry passes 0, and 0 does not satisfy this test, so the recursion runs at most
            // one level deep.
            if (minDistFromSpawns > 0) {
                Logger.Log("   trying again, this time with minDistFromSpawns set to 0");
                itemDrop(0, itemCommonalities, specificItems);
            }
        }

        return coords;
    }
    /// <summary>
    /// The log line prints the old rotatedTo before the field is overwritten. The new value is
    /// stored even when no move tiles exist, and each move tile's TileMoverScript then receives it.
    /// </summary>
    public void adjustFacingSequences(int _rotatedTo)
	{
        Logger.Log("running adjustFacingSequences() in BattlefieldScript; rotatedTo = " + this.rotatedTo.ToString() + "; moveTileObjects.Count = " + moveTileObjects.Count.ToString());
        this.rotatedTo = _rotatedTo;
        if (moveTileObjects.Count > 0) 
        {
            Logger.Log("   new rotatedTo = " + _rotatedTo.ToString());
            foreach (GameObject tileObj in moveTileObjects)
            {
                TileMoverScript tileMover = tileObj.GetComponent<TileMoverScript>();
                tileMover.adjustFacingSequence(_rotatedTo);
            }
        }
	}

    /// <summary>
    /// Every unit and effect object must carry a LookAtCamera component, because GetComponent
    /// returns null otherwise and updateY would then fail. The same adjustment goes to both lists.
    /// </summary>
    public void rotateUnits(float adjustYBy) {
        foreach (GameObject unitObj in this.unitObjects)
        {
            LookAtCamera unitLook = unitObj.GetComponent<LookAtCamera>();
            unitLook.updateY(adjustYBy);
        }
        foreach (GameObject vfxObj in this.vfxObjects)
        {
            LookAtCamera vfxLook = vfxObj.GetComponent<LookAtCamera>();
            vfxLook.updateY(adjustYBy);
        }
    }
    public void refaceUnits(bool clockwise)
	{
        foreach (GameObject unitObj in unitObjects) 
        {
            UnitScript uScript = unitObj.GetComponent<UnitScript>();
            // Unit facings turn in the opposite sense to the clockwise flag, because
            // getTurnedFacing receives !clockwise.
            string newFacing = Util.getTurnedFacing(uScript.facing, !clockwise);
            uScript.setFacing(newFacing, false);
        }

        foreach (GameObject moveObj in moveTileObjects) 
        {
            //move tiles are directional arrows. we need to make them point properly in their new orientation.
            if (clockwise)
            {
                // Move arrows and reticles spin about their local z axis: -90 degrees for
                // clockwise and +90 otherwise.
                moveObj.transform.Rotate(0f, 0f, -90f);
            }
            else
            {
                moveObj.transform.Rotate(0f, 0f, 90f);
            }
        }

        foreach (GameObject reticObj in reticleObjects) 
        {
            if (clockwise)
            {
                reticObj.transform.Rotate(0f, 0f, -90f);
            }
            else
            {
                reticObj.transform.Rotate(0f, 0f, 90f);
            }
        }
    }

    /// <summary>
    /// Each unit recomputes its own sort order. Every unit object must have a UnitScript.
    /// </summary>
    public void resortUnits()
    {
        for (int i = 0; i < unitObjects.Count; i++) 
        {
            unitObjects[i].GetComponent<UnitScript>().recalculateAndUpdateSort();
        }
    }

    public void rotateButtonClicked(bool clockwise)
	{
        // A selectedUnit of -1 or less means nothing is selected, so the button only plays the
        // error sound.
        if (this.selectedUnit > -1)
        {
            this.rotateUnit(clockwise, this.selectedUnit);
        }
        else
        {
            this.playSound("menuError");
        }
    }

    public void grabButtonClicked()
	{
        if (this.selectedUnit > -1)
        {
            this.grabItemSack(this.selectedUnit);
        }
        else
        {
            this.playSound("menuError");
        }
    }

    /// <summary>
    /// Moves the contents of the sack sharing the grabber's space into the grabber's inventory,
    /// subject to a 12-item cap. The sack is removed only when everything was taken, and items
    /// marked "automatic" are used immediately. Afterwards the AI is resumed, or the dialogue queue
    /// is checked.
    /// </summary>
    public void grabItemSack(int grabberID)
	{
		Logger.Log("running grabItemSack() in BattlefieldScript; grabber ID = " + grabberID.ToString());
			
        int spacePos = this.getVectorPosFromUniqueID(grabberID);
        // units is indexed by grid position, and each position holds a list of stacked
        // LoadedCharacters. grIndex and sackPos are indexes into that list.
        int grIndex = this.getUnitFromUnitsSpace(spacePos, grabberID);

        bool gotDialogue = false;
        int sackPos = this.itemSackOnSpace(spacePos);

        Logger.Log("   spacePos = " + spacePos.ToString() + ", sackPos = " + sackPos.ToString());

        if (sackPos > -1)
        {
            // The undo stack is cleared before any inventory changes, so a grab cannot be undone.
            this.clearUndoStack();
            controllerScript.incrementScoreStat("Sacks Grabbed", 1, this.units[spacePos][grIndex].unitArmy);
			int sackID = this.units[spacePos][sackPos].uniqueID;

			List<Item> clonedInvFromSack = Util.cloneListOfItems(this.units[spacePos][sackPos].inventory);
			// The grabber's inventory is replaced with the list cloneListOfItems returns before
			// anything is appended.
			this.units[spacePos][grIndex].inventory = Util.cloneListOfItems(this.units[spacePos][grIndex].inventory);
			Logger.Log("   grabbing sackID = " + sackID.ToString() + ", sackInv.Count = " + clonedInvFromSack.Count.ToString() + ": " + Util.concatenateItemsList(clonedInvFromSack));
			Logger.Log("   grabber Inv Count = " + this.units[spacePos][grIndex].inventory.Count.ToString() + ": " + Util.concatenateItemsList(this.units[spacePos][grIndex].inventory));
			if (clonedInvFromSack.Count > 0) 
            {
				bool itemsRejected = false;
				int numItemsGrabbed = 0;
				LoadedCharacter dialogueTempData = new LoadedCharacter();
				dialogueTempData.inventory = new List<Item>();

				List<int> itemIdsThatNeedTriggered = new List<int>();

				for (int i = 0; i < clonedInvFromSack.Count; i++) 
				{
					// Items usable "automatic" never enter the grabber's inventory and do not
					// count toward the 12-item cap. Only a grabber in army 0 queues them for
					// immediate use further down. Every other army just collects them into
					// dialogueTempData as grabbed.
					if (Util.decapitalizeString(clonedInvFromSack[i].useableWith) == "automatic") 
					{
						if (this.units[spacePos][grIndex].unitArmy == 0) 
						{
							itemIdsThatNeedTriggered.Add(clonedInvFromSack[i].itemID);
						}
						clonedInvFromSack[i].seenYet = false;
						dialogueTempData.inventory.Add(clonedInvFromSack[i]);
						numItemsGrabbed++;
					}
					else if (this.units[spacePos][grIndex].inventory.Count < 12) 
					{
						this.units[spacePos][grIndex].inventory.Add(clonedInvFromSack[i]);
						clonedInvFromSack[i].seenYet = false;
						dialogueTempData.inventory.Add(clonedInvFromSack[i]);
						numItemsGrabbed++;
					}
					else
					{
						itemsRejected = true;
					}
				}
				// This compares the grabbed count against the sack's live inventory count. Only a
				// full grab empties the sack, shows the popup, reddens the grab button, checks
				// OnGrab dialogue and removes the sack unit.
				if (numItemsGrabbed == this.units[spacePos][sackPos].inventory.Count) 
				{
					this.units[spacePos][sackPos].inventory = new List<Item>();


					List<string> popupInfo1 = new List<string>();
					popupInfo1.Add("Grabbed Sack!");
					popupInfo1.Add("PopUp3D");
					popupInfo1.Add("yellow");
					List<List<string>> formattedPopups = new List<List<string>>();
					formattedPopups.Add(popupInfo1);
					this.createPopups(formattedPopups, this.getUnitTransform(grabberID), grabberID, 30);
					this.controllerScript.reddenGrabButton(true);

					gotDialogue = this.controllerScript.checkForDialogue("OnGrab", this.units[spacePos][grIndex], dialogueTempData, this.getCoordsFromVectorPos(spacePos), true);


					this.removeUnit(sackID); //remove sack from battlefield
				}
				else 
				{
					//remove the just-given from the original item carrier! if they've already been removed (ie via a Script running with an item), don't delete anything.
					for (int z = 0; z < dialogueTempData.inventory.Count; z++) 
					{
						int itmIDtoRemove = dialogueTempData.inventory[z].itemID;
						// Scanning backwards keeps RemoveAt from skipping the element that slides
						// into the removed slot. Every sack entry with a matching itemID is
						// removed, and an ID that is already gone removes nothing.
						for (int y = this.units[spacePos][sackPos].inventory.Count - 1; y >= 0; y--) 
						{
							if (this.units[spacePos][sackPos].inventory[y].itemID == itmIDtoRemove) 
							{
								this.units[spacePos][sackPos].inventory.RemoveAt(y);
							}
						}
					}
				}

				if (numItemsGrabbed > 0) 
				{
					this.playSound("Grab");
				}
				else 
				{
					this.playSound("menuError");
				}
				
				if (itemsRejected) 
				{
					Logger.Log("   can't grab everything--inventory full!");

					List<string> popupInfo2 = new List<string>();
					popupInfo2.Add("Inventory Full!");
					popupInfo2.Add("PopUp3D");
					popupInfo2.Add("yellow");
					List<List<string>> formattedPopups = new List<List<string>>();
					formattedPopups.Add(popupInfo2);
					this.createPopups(formattedPopups, this.getUnitTransform(grabberID), grabberID, 30);
				}
				// Queued automatic items are used through useItem. It appends an item the unit
				// does not hold before using it, which is why these items were never added to the
				// inventory.
				for (int k = 0; k < dialogueTempData.inventory.Count; k++) 
				{
					if (Util.isIntInList(itemIdsThatNeedTriggered, dialogueTempData.inventory[k].itemID)) 
					{
						this.useItem(grabberID, dialogueTempData.inventory[k], null);
					}
				}
            }
            
        }
        else 
        {
            this.playSound("menuError");
			Logger.Log("   no item sack on space!");
        }
		// gotDialogue can only become true in the full-grab branch. Without dialogue, an active
		// computer brain resumes after 3 seconds. With dialogue, the queue is checked after 2
		// seconds instead.
		if (gotDialogue == false) 
		{
			if (this.isComputerBrainActive())
			{
				float waitTime = 3f;
				this.waitToExecuteBestMove(waitTime);
			}
		}
		else 
		{
			this.StartCoroutine(this.waitToCheckDialogueQueue(2f));
		}

    }
	/// <summary>
	/// Waits delay seconds, then processes whatever dialogue has been queued.
	/// </summary>
	public IEnumerator waitToCheckDialogueQueue(float delay)
	{
		yield return new WaitForSeconds(delay);
		controllerScript.checkDialogueQueue();
	}

    /// <summary>
    /// Scanning from the end toward index 0 and overwriting on each match returns the lowest-index
    /// sack on the space. It returns -1 when spacePos is out of range or the space holds no sack.
    /// </summary>
    public int itemSackOnSpace(int spacePos)
	{
        int itemSackPos = -1;
        if (spacePos > (-1) && spacePos < this.units.Count)
        {
            for (int i = this.units[spacePos].Count - 1; i >= 0; i--)
            {
                if (this.units[spacePos][i].isItemSack)
                {
                    itemSackPos = i;
                }
            }
        }

        return itemSackPos;
    }
	/// <summary>
	/// Uses the same backward scan as itemSackOnSpace, so it returns the uniqueID of the
	/// lowest-index sack, or -1.
	/// </summary>
	public int itemSackID(int spacePos)
	{
        int sackID = -1;
        if (spacePos > (-1) && spacePos < this.units.Count)
        {
            for (int i = this.units[spacePos].Count - 1; i >= 0; i--)
            {
				LoadedCharacter pickUnit = this.units[spacePos][i];
                if (pickUnit.isItemSack)
                {
                    sackID = pickUnit.uniqueID;
                }
            }
        }

        return sackID;
    }

    /// <summary>
    /// AI item use without any mastery check or tag granting. The unit must hold itemID, because
    /// item is dereferenced right away. The method always ends by scheduling the AI's next move
    /// after 3 seconds.
    /// </summary>
    public void useItemForAI(int uniqueID, int itemID)
	{
        Logger.Log("running useItemForAI() in BattlefieldScript; unit " + uniqueID.ToString() + ", itemID " + itemID.ToString());
        LoadedCharacter usingUnit = this.getUnitDataFromUniqueID(uniqueID);
        Item item = usingUnit.getItemByID(itemID);
		this.controllerScript.moveCamera(usingUnit.coords[0], usingUnit.coords[1], "", 2f, -0.5f);

        // Damage and Drain are captured before statuses, scripts and the use itself. A change made
        // by any of them therefore produces a health or energy bar.
        int oldDmg = usingUnit.stats["Damage"];
        int oldDrain = usingUnit.stats["Drain"];

        // A null or empty sound name falls back to "woodKnock".
        if (item.sound != null)
        {
            if (item.sound.Length > 0)
            {
                this.playSound(item.sound);
            }
            else
            {
                this.playSound("woodKnock");
            }
        }
        else {
            this.playSound("woodKnock");
        }

        List<List<string>> formattedPopups = Util.formatItemUsePopups(item, usingUnit);
        
        // The "Used <name>!" popup is put first so it shows ahead of the effect popups.
        formattedPopups.Insert(0, new List<string>{"Used " + item.itemName + "!", "PopUp3D", "yellow"});


        this.createPopups(formattedPopups, this.getUnitTransform(uniqueID), uniqueID, 30);


        if (item.grantedStatus != null)
        {
            if (item.grantedStatus.Length > 0)
            {
                Logger.Log("  " + item.itemName + " grants " + item.grantedStatus);
                foreach (string thisStatus in Util.splitString(item.grantedStatus, '/'))
                {
                    this.addStatusOfType(uniqueID, thisStatus, "AutoAdd", -1, -1);
                }
            }
        }
        
        if (item.removedStatus != null)
        {
            if (item.removedStatus.Length > 0)
            {
                Logger.Log("  item removes " + item.removedStatus);
                foreach (string thisStatus in Util.splitString(item.removedStatus, '/'))
                {
                    this.removeStatus(uniqueID, thisStatus);
                }
            }
        }
        
        if (item.runsScripts != null)
		{
			if (item.runsScripts.Length > 0) 
			{
				Logger.Log("  item runs " + item.runsScripts);
                List<string> itemScripts = Util.splitString(item.runsScripts, '/');
				ActionRunner.resetExecutionTimer();
				this.controllerScript.runScripts(itemScripts, this.controllerScript.formatDialogueInfo(new Dialogue(), this.getUnitDataFromUniqueID(uniqueID), null));
			}
		}

        usingUnit.useItem(item.itemID, false);

        if (usingUnit.stats["Damage"] != oldDmg || usingUnit.stats["Drain"] != oldDrain)
        {
            int pos = this.getUnitObjectPos(uniqueID);
            if (pos > (-1)) 
            {
                if (usingUnit.stats["Damage"] != oldDmg) 
                {
                    // Arguments are max Health, the health before use (Health minus old Damage),
                    // and the current health.
                    this.createHealthBar(usingUnit.stats["Health"], usingUnit.stats["Health"] - oldDmg, usingUnit.getHealth(), usingUnit.uniqueID, this.unitObjects[pos].transform, true);
                }

                if (usingUnit.stats["Drain"] != oldDrain) 
                {
                    this.createEnergyBar(usingUnit.stats["Energy"], usingUnit.stats["Energy"] - oldDrain, usingUnit.getEnergy(), usingUnit.uniqueID, this.unitObjects[pos].transform);
                }
            }
        }

        Logger.Log("  item grants " + item.grantsExperience.ToString() + " experience; item.expScaledAgainstLevel = " + item.expScaledAgainstLevel.ToString());
        if (item.grantsExperience > 0)
        {
            int expAward = item.grantsExperience;
            if (item.expScaledAgainstLevel > (-1)) 
            {
                // Experience is scaled against the unit's Level and PromotionLevels only when
                // expScaledAgainstLevel is 0 or more. A value of -1 awards grantsExperience
                // unchanged.
                expAward = Util.scaleExp(item.grantsExperience, usingUnit.stats["Level"], usingUnit.stats["PromotionLevels"], item.expScaledAgainstLevel);
            }

        	this.gainExp(usingUnit.uniqueID, expAward);
        }

        this.waitToExecuteBestMove(3f);


    }


    /// <summary>
    /// Stopping any earlier delayed executors first means each call leaves exactly one pending
    /// executeBestMoveAfterDelay coroutine. A pending concludeAttack is forced to run now, so it
    /// finishes before the AI moves.
    /// </summary>
    private void waitToExecuteBestMove(float delay) 
	{
		Logger.Log("  running waitToExecuteBestMove(); delay = " + delay.ToString());
		if (this.moveExecutors.Count > 0) 
		{
			this.endExecuteBestMoveAfterDelay();
		}
		if (this.waitToConcludeAttackRoutines.Count > 0) 
		{
			Logger.Log("   a concludeAttack() is pending! forcing it to run now...");
			this.concludeAttack();
		}
        Coroutine newWaitForAI = this.StartCoroutine(this.executeBestMoveAfterDelay(delay));
        moveExecutors.Add(newWaitForAI);
	}
    /// <summary>
    /// After the delay, a combat sequence flagged as waiting is ended before the AI picks its next
    /// move.
    /// </summary>
    IEnumerator executeBestMoveAfterDelay(float delay)
    {
		Logger.Log("~~~ running executeBestMoveAfterDelay() in BattlefieldScript! commencing delay: " + delay.ToString());
		yield return new WaitForSeconds(delay);
		if (waitingToEndCombatSequence)
		{
			this.endCombatSequence();
		}
		this.computerBrainScript.executeBestMove();
    }

    /// <summary>
    /// Every stored coroutine is stopped, and the list is replaced rather than cleared.
    /// </summary>
    public void endExecuteBestMoveAfterDelay() 
	{
		Logger.Log("*** stopping " + moveExecutors.Count.ToString() + " executeBestMoveAfterDelay() coroutines in BattlefieldScript");
		for (int i = 0; i < moveExecutors.Count; i++) 
		{
			this.StopCoroutine(moveExecutors[i]);
		}
		moveExecutors = new List<Coroutine>();
	}

	/// <summary>
	/// Waits delay seconds, then runs processDeathsQueue.
	/// </summary>
	IEnumerator waitToProcessDeathsQueue(float delay)
	{
		Logger.Log("~~~ running executeBestMoveAfterDelay() in BattlefieldScript! commencing delay: " + delay.ToString());
		yield return new WaitForSeconds(delay);
		this.processDeathsQueue();
	}

    /// <summary>
    /// A uniqueID of -1 skips the mastery check and every unit-specific step. It still plays the
    /// sound, runs item scripts, clears undo and checks OnUse dialogue. A failed mastery check only
    /// plays the error sound and shows a popup on itemBox when one is given.
    /// </summary>
    public void useItem(int uniqueID, Item item, ItemBoxScript itemBox, bool announceUse = false)
	{
        Logger.Log("running useItem() in BattlefieldScript; uniqueID = " + uniqueID.ToString() + "; item = " + item.itemName);
        LoadedCharacter usingUnit = this.getUnitDataFromUniqueID(uniqueID);

		bool itemIdle = true;
		if (item.masteriesReq != null && item.masteriesReq.Length > 0 && uniqueID > -1)
		{
			Logger.Log("   item.masteriesReq = " + item.masteriesReq + "; does unit have a matching mastery?" + usingUnit.hasMastery(item.masteriesReq).ToString());
			if (usingUnit.hasMastery(item.masteriesReq) == false) 
			{
				itemIdle = false;
			}
		}

		if (itemIdle) 
		{
			if (item.sound != null)
			{
				if (item.sound.Length > 0)
				{
					this.playSound(item.sound);
				}
				else
				{
					this.playSound("woodKnock");
				}
			}
			else {
				this.playSound("woodKnock");
			}
			
			if (uniqueID > -1) 
			{
				if (item.grantedStatus != null)
				{
					if (item.grantedStatus.Length > 0)
					{
						Logger.Log("  item grants " + item.grantedStatus);
						foreach (string thisStatus in Util.splitString(item.grantedStatus, '/'))
						{
							this.addStatusOfType(uniqueID, thisStatus, "AutoAdd", -1, -1);
						}
					}
				}
				
				if (item.removedStatus != null)
				{
					Logger.Log("  item removes " + item.removedStatus);
					if (item.removedStatus.Length > 0)
					{
						foreach (string thisStatus in Util.splitString(item.removedStatus, '/'))
						{
							this.removeStatus(uniqueID, thisStatus);
						}
					}
				}

				if (item.grantedTags != null)
				{
					if (item.grantedTags.Length > 0) 
					{
						Logger.Log("  item grants " + item.grantedTags);
						usingUnit.addTags(item.grantedTags, item.itemID);
					}
				}
			}

			if (Util.usingGamepad) 
			{
				this.controllerScript.switchToMenu("Battle", "");
			}

			
			if (item.runsScripts != null)
			{
				if (item.runsScripts.Length > 0) 
				{
					Logger.Log("  item runs " + item.runsScripts);
					List<string> itemScripts = Util.splitString(item.runsScripts, '/');
					ActionRunner.resetExecutionTimer();
					this.controllerScript.runScripts(itemScripts, this.controllerScript.formatDialogueInfo(new Dialogue(), this.getUnitDataFromUniqueID(uniqueID), null));
				}
			}
			

			// Unlike useItemForAI, Damage and Drain are captured after statuses and scripts have
			// run. Only changes made by usingUnit.useItem produce bars here.
			if (uniqueID > -1) 
			{
				int oldDmg = usingUnit.stats["Damage"];
				int oldDrain = usingUnit.stats["Drain"];

				// An item the unit does not hold, such as an automatic item from a sack, is
				// appended first so that useItem can find it by ID.
				if (usingUnit.hasItem(item.itemID))
				{
					usingUnit.useItem(item.itemID, explorationMode);
				}
				else 
				{
					usingUnit.inventory.Add(item);
					usingUnit.useItem(item.itemID, explorationMode);
				}

				int pos = this.getUnitObjectPos(uniqueID);


				if (usingUnit.stats["Damage"] != oldDmg || usingUnit.stats["Drain"] != oldDrain)
				{
					if (pos > (-1)) 
					{
						if (usingUnit.stats["Damage"] != oldDmg) 
						{
							this.createHealthBar(usingUnit.stats["Health"], usingUnit.stats["Health"] - oldDmg, usingUnit.getHealth(), usingUnit.uniqueID, this.unitObjects[pos].transform, true);
						}

						if (usingUnit.stats["Drain"] != oldDrain) 
						{
							this.createEnergyBar(usingUnit.stats["Energy"], usingUnit.stats["Energy"] - oldDrain, usingUnit.getEnergy(), usingUnit.uniqueID, this.unitObjects[pos].transform);
						}
					}
				}

				if (item.grantsExperience > 0)
				{
					Logger.Log("  item grants " + item.grantsExperience.ToString() + " experience; item.expScaledAgainstLevel = " + item.expScaledAgainstLevel.ToString());
					int expAward = item.grantsExperience;
					if (item.expScaledAgainstLevel > (-1)) 
					{
						expAward = Util.scaleExp(item.grantsExperience, usingUnit.stats["Level"], usingUnit.stats["PromotionLevels"], item.expScaledAgainstLevel);
					}
					this.gainExp(usingUnit.uniqueID, expAward);
				}
				if (this.controllerScript.isCharScreenOpen()) 
				{
					this.controllerScript.clearCharScreen();
				}

				if (pos > -1) 
				{
					List<List<string>> formattedPopups = Util.formatItemUsePopups(item, usingUnit);
					if (formattedPopups.Count > 0)
					{
						this.createPopupsFor(formattedPopups, usingUnit.uniqueID);
					}
				}
			}
			
			if (uniqueID > -1) 
			{
				// Under player control, using an item through a unit that is not selected switches
				// the selection to that unit and shows its portrait.
				if (this.isComputerBrainActive() == false && this.selectedUnit != usingUnit.uniqueID) 
				{
					this.deselectUnit();
					this.selectedUnit = usingUnit.uniqueID;
					this.controllerScript.showPortrait(usingUnit.portrait, usingUnit.defaultFacialExpression, this.controllerScript.getUnitColor(usingUnit));
					this.getUnitScript(this.selectedUnit).showSelectionAnim();
				}
				
				
				int spacePos = this.getVectorPosFromUniqueID(usingUnit.uniqueID);
				this.controllerScript.configureActionsMenu(usingUnit, this.terrain[spacePos]);
			}
			
			this.clearUndoStack();



			LoadedCharacter dialogueTempData = new LoadedCharacter();
			// The OnUse check sees a one-item inventory holding a clone of the used item. A match
			// causes the dialogue queue to be checked after 1 second.
			dialogueTempData.inventory = Util.cloneListOfItems(new List<Item>{item});

			if (this.controllerScript.checkForDialogue("OnUse", usingUnit, dialogueTempData, usingUnit.coords, true))
			{
				this.StartCoroutine(this.waitToCheckDialogueQueue(1f));
			}
		}
		else 
		{
			this.playSound("menuError");
			if (itemBox != null) 
			{
				itemBox.spawnPopUp("Lacks the mastery to use this item!", "maroon");
			}
		}
    }


    /// <summary>
    /// getUnitDataFromName signals failure with category "Not Found" rather than null. The
    /// animation plays only when the unit also has a live GameObject.
    /// </summary>
    public void playAnim(string charName, string animName)
    {
        Logger.Log("running playAnim() in BattlefieldScript; charName = " + charName + ", animName = " + animName);
		LoadedCharacter data = getUnitDataFromName(charName);
		if (data.category != "Not Found")
		{
			GameObject unitObj = this.getUnitObject(data.uniqueID);
			if (unitObj != null)
			{
				UnitScript uScript = unitObj.GetComponent<UnitScript>();
				uScript.newAnim(animName, true, true);
			}
		}
		else
		{
			Logger.Log("   ...but could not find character named " + charName + "!");
		}
    }
	/// <summary>
	/// The seen flag is set only on a unit whose data lookup succeeds. A null item only logs.
	/// </summary>
	public void markItemAsSeen(Item item, int uniqueID)
	{
		if (item != null) 
		{
			LoadedCharacter data = this.getUnitDataFromUniqueID(uniqueID);
			if (data.category != "Not Found")
			{
				data.markItemSeen(item.itemID);
			}
		}
		else 
		{
			Logger.Log("   ERROR: item to mark seen is null for some reason");
		}
	}

    /// <summary>
    /// Requires every mastery check to pass before equipping. While move tiles are shown, an item
    /// that modifies Speed or Max Steps causes the tiles to be redrawn for "Take Turn", since the
    /// reachable area may change.
    /// </summary>
    public void equipItem(int uniqueID, Item item, ItemBoxScript itemBox)
	{
        Logger.Log("running equipItem() in BattlefieldScript; item = " + item.itemName);
        LoadedCharacter usingUnit = this.getUnitDataFromUniqueID(uniqueID);

		bool isOK = true;
		if (item.masteriesReq != null && item.masteriesReq.Length > 0)
		{
			bool hasMastery = usingUnit.hasMastery(item.masteriesReq);
			if (hasMastery == false) 
			{
				isOK = false;
				Logger.Log("   ...but alas, " + usingUnit.getName() + " lacks the " + item.masteriesReq + " mastery/ies!");
			}
		}

		if (isOK) 
		{



			usingUnit.equip(item.itemID, false);
			this.controllerScript.updateCharacterScreen(usingUnit);
			
			
			// The actions menu is rebuilt only for the selected unit, using the terrain at that
			// unit's space.
			if (this.selectedUnit == uniqueID)
			{
				int spacePos = this.getVectorPosFromUniqueID(uniqueID);
				this.controllerScript.configureActionsMenu(usingUnit, this.terrain[spacePos]);
			}

			if (this.moveTileObjects.Count > 0) 
			{
				if (item.statModifiers.ContainsKey("Speed") || item.statModifiers.ContainsKey("Max Steps"))
				{
					this.clearMoveTiles();
					this.placeMoveSpaces("Take Turn", usingUnit.uniqueID);
				}
			}
			
			this.playSound("woodKnock");
			
		}
		else 
		{
			this.playSound("menuError");
			if (itemBox != null) 
			{
				itemBox.spawnPopUp("Lacks the mastery to equip this item!", "maroon");
			}
		}
    }
    public void unequipItem(int uniqueID, Item item)
	{
        Logger.Log("running unequipItem() in BattlefieldScript; item = " + item.itemName);
        LoadedCharacter usingUnit = this.getUnitDataFromUniqueID(uniqueID);

		// Unequipping is refused with an error sound when didCharacterUseItemSkill is true for
		// this item.
		if (Util.didCharacterUseItemSkill(usingUnit, item) == false)
		{
			usingUnit.unequip(item.itemID);
			this.controllerScript.updateCharacterScreen(usingUnit);
			if (this.selectedUnit == uniqueID)
			{
				int spacePos = this.getVectorPosFromUniqueID(uniqueID);
				this.controllerScript.configureActionsMenu(usingUnit, this.terrain[spacePos]);
			}
			this.playSound("woodKnock");
		}
		else 
		{
			this.playSound("menuError");
		}
    }

    /// <summary>
    /// Rebuilds the actions menu for the selected unit from its current space. When nothing is
    /// selected, it does nothing.
    /// </summary>
    public void refreshActionsMenu()
    {
        if (this.selectedUnit > -1)
		{
			LoadedCharacter pickedChar = this.getUnitDataFromUniqueID(this.selectedUnit);
			int charPos = this.getVectorPosFromUniqueID(this.selectedUnit);
			this.controllerScript.configureActionsMenu(pickedChar, this.terrain[charPos]);
		}
    }

    public void giveItem(int uniqueID, Item item)
	{
		Logger.Log("running giveItem() in BattlefieldScript; item = " + item.itemName);
        LoadedCharacter usingUnit = this.getUnitDataFromUniqueID(uniqueID);

		// Giving is allowed when the item's skill has not been used or the item is not equipped.
		// Only an equipped item whose skill was used is refused.
		if (Util.didCharacterUseItemSkill(usingUnit, item) == false || usingUnit.isEquipped(item.itemID) == false) 
		{
			this.clearAttackTiles();
			
			int gspacePos = this.getVectorPosFromUniqueID(uniqueID);
			List<int> giverCoords = this.getCoordsFromVectorPos(gspacePos);
			Logger.Log("   giver, unit " + uniqueID.ToString() + ", is on spacePos " + gspacePos.ToString() + " at " + giverCoords[0].ToString() + " , " + giverCoords[1].ToString());
			// Adjacent characters of the current army become receivers, and only those holding
			// fewer than 12 items get a give tile.
			List<LoadedCharacter> adjUnits = this.findAdjacentUnits(giverCoords, "character", this.currArmyNum);
			int tilesToShow = 0;
			for (int i = 0; i < adjUnits.Count; i++)
			{
				if (adjUnits[i].inventory.Count < 12)
				{
					this.placeGiveTile(item, uniqueID, adjUnits[i].uniqueID, adjUnits[i].coords[0], adjUnits[i].coords[1]);
					tilesToShow++;
				}
			}
			
			// Other tiles, the character screen and the actions menu are cleared only when at
			// least one give tile was placed. Otherwise the gamepad menu goes back.
			if (tilesToShow > 0) 
			{
				
				this.clearDummyMoveTiles();
				this.clearDummyAttackTiles();
				this.clearMoveTiles();
				
				
				this.controllerScript.clearCharScreen();
				this.controllerScript.hideActionsMenu();
				this.controllerScript.showTextOverlay("Give " + item.itemName + " to whom?", 0);

				if (Util.usingGamepad) 
				{
					controllerScript.switchToMenu("Battle", "");
				}
				

				this.playSound("woodKnock");
			}
			else 
			{
				this.playSound("menuError");
				if (Util.usingGamepad) 
				{
					controllerScript.switchToMenu("Back", "");
				}
			}	
		}
		else
		{
			this.playSound("menuError");	
			if (Util.usingGamepad) 
			{
				controllerScript.switchToMenu("Back", "");
			}
		}
    }

	/// <summary>
	/// Instantiates a TileGive prefab on the target cell and hands it the transfer details. The
	/// object is tracked in giveTileObjects.
	/// </summary>
	private void placeGiveTile(Item item, int fromUnitID, int receivingUnitID, int atCoordY, int atCoordX)
	{
		Logger.Log("   running placeGiveTile( " + atCoordY.ToString() + " , " + atCoordX.ToString() + " ) in BattlefieldScript");
		GameObject giveTileObj = Instantiate(Resources.Load("TileGive"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		giveTileObj.transform.SetParent(this.transform);
		// The rotation is copied from the battlefield first. Translate moves in local space, so
		// the offsets that follow run along the battlefield's rotated axes.
		giveTileObj.transform.rotation = this.transform.rotation;
		// Grid x maps to local right and grid y to local back. Given a spaceSize of 1 and a
		// spaceOffset of 0.5, coordX 3 lands 3.5 right and coordY 2 lands 2.5 back.
		float placeAtX = (atCoordX * spaceSize) + spaceOffset;
		float placeAtZ = (atCoordY * spaceSize) + spaceOffset;
		// The elevation is scaled by elevHeightUnit, and the extra 0.002 lifts the tile just above
		// the ground surface.
		float placeAtY = (this.getElevAtCoords(atCoordY, atCoordX, false) * elevHeightUnit) + 0.002f;
		Logger.Log("      placeAtX = " + placeAtX.ToString() + " , placeAtY = " + placeAtY.ToString() + " , placeAtZ = " + placeAtZ.ToString());
		giveTileObj.transform.Translate(Vector3.right * placeAtX);
		giveTileObj.transform.Translate(Vector3.up * placeAtY);
		giveTileObj.transform.Translate(Vector3.back * placeAtZ);
		// Rotating 90 degrees about the local x axis lays the tile flat on the cell.
		giveTileObj.transform.Rotate(90f, 0f, 0f, Space.Self);
		giveTileObj.GetComponent<TileGiveScript>().passData(battlefieldInstance, item, fromUnitID, receivingUnitID, atCoordY, atCoordX);
		this.giveTileObjects.Add(giveTileObj);
	}
}
