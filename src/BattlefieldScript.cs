using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Steamworks;
using TMPro;
using System.Linq;
using System;

public partial class BattlefieldScript : MonoBehaviour
{
	//object setup
	private GameObject controller; //Battlefield script should only communicate with Controller, not directly with SaveData
	private GameObject battlefieldInstance; //the player's Battlefield instance
	private ControllerScript controllerScript; //we need these to store a handy copy of their respective components
	private ComputerBrain_Battle computerBrainScript;
	
	private List<Coroutine> moveExecutors = new List<Coroutine>(); //a list that stores current move execution coroutines; clear when they finish, then poll and call conclude attack when empty
	
	private bool waitingToEndCombatSequence; //an extra wait for animations, etc. that may take effect after moves have completed
	private CharLeveler charLeveler;
	private Color lightingTint;
	private List<GameObject> particleFountains = new List<GameObject>(); //for ambient particle effects, like snow, rain, etc.
	
	//cursor/targeting object setup
	private GameObject selector;
	private float selectorHeight;
	private int lastSelectorPos;
	private List<int> selectorCoords = new List<int>();
	private List<List<int>> selectorConstrainedTo = new List<List<int>>(); //if not empty, the current range of movement permitted by the zone of control
	
	//mode variables
	public bool gamePaused;
	public bool inCombat;
	public bool canMoveAfterAttack; //by default, attacks end a unit's turn; skills and perhaps other effects can change this
	public bool combatZoomTriggered;
	public bool concludedAttack;
	public bool queuedCombatBark;
	private List<int> queuedDeathMonologue = new List<int>(); //outer list represents the player and inner list represents the unit(s) for that player
	private bool peopleDied; // if anyone died in the combat calculations, don't forget to check for death messages
	private float counterAttackCheckWaitTimer;
	
	//for level builder; screws up popups if they're shown, should otherwise be false
	public bool showTerrainInspector;
		
	//camera placement
	private bool zoomedIn; //camera zooms in during combat
	
	//explorationMode
	public bool fogOfWarOn;
	public bool explorationMode;
	
	//for unit go-to mode and controlled movement
	private PausedMoveFinishData pausedMove;
	public List<int> scriptedMovers = new List<int>();
	private string selectSkillAfterMove;
	private int talkToAfterMove = -1;
	private int useAfterMove = -1;
	private int doorAfterMove = -1;
	private int displayReticleOnSpace;
	
	//mode and variables for prebattle setup
	public bool inDeployment;
	private LoadedCharacter deployingUnit; 
	private List<int> generatedDeploymentSpots = new List<int>(); //procedural deployment; list of vector positions
	private int generatedDeploymentArmy;
	
	//stats of the battlefield itself to save recalculating it over and over
	//map size
	public int bFieldWidth;
	public int bFieldHeight;
	private float spaceSize;
	private float elevHeightUnit;
	private float spaceOffset;
	private float heightOffset;

	//camera movement
	public bool animatingCamera;
	public bool panningCamera;
	private bool cameraLocked; //prevents attempts to rotate camera right after another rotation before the animation has finished playing
	private int rotatedTo; //0,1,2,3, camera points flattened at angles  
	
	//selected data
	public int selectedUnit;
	public int showingUnitMove; //which unit is rendering move and attack ranges?
	public string clickedSkill; //the skill that the player clicked, if any (for binding left click)
	public string selectedSkill; //the skill the player has selected for attack (deployed skills are outside of combat)
	public int selectSkillBtn; //which button is it? (default is "Attack")
	
	private List<Coroutine> waitToConcludeAttackRoutines = new List<Coroutine>(); //when > 0, concluding the turn should wait until the list is empty
	
	//keeping track of who moved/needs to move (for computer and player logic)
	private List<int> unitsBeingMoved = new List<int>();
	private List<int> unitsBeingKnockedBack = new List<int>();
	
	//phase and turn tracker
	public int moveTurn;
	public int currArmyNum;
	public bool recruiting;
	public bool startedFirstTurn; //flag for ComputerBrain_Battle
	public string phaseName;
	
	private List<AttackInfo> attacksQueued = new List<AttackInfo>();
	private List<DamageInfo> damageQueued = new List<DamageInfo>();
	private List<VFXSFX> fxQueued = new List<VFXSFX>();
	private List<int> deathsQueued = new List<int>();
	private List<LevelUpInfo> levelUpsQueued = new List<LevelUpInfo>();
	
	private int atkCheckCountdown;
	private int atkCheckCountdownLength = 5; //extra time to double check everything, just in case
	
	//space info
	private List<BattleSpace> terrain = new List<BattleSpace>();
	private List<List<LoadedCharacter>> units = new List<List<LoadedCharacter>>(); //the 2D list that stores where units are on the map
	private List<List<int>> spawnPoints = new List<List<int>>(); //each list in this list holds the integer VectorPos for each space that's valid for a team with that index+1 to start
	
	private List<ExpInfo> expToDistribute = new List<ExpInfo>();
	private List<TerrainTileScript> tileHolders = new List<TerrainTileScript>();
	private List<int> toGrayOut = new List<int>(); //all the spaces in move range or selected tile's attack range and not in mouse icon range
	public List<LoadedCharacter> removedUnits = new List<LoadedCharacter>();
	
	//moving back and undo
	private List<UndoInfo> undoStack = new List<UndoInfo>();

	//list of unit/misc objects
	private List<GameObject> unitObjects = new List<GameObject>(); //for the top-level unit holder object
	private List<GameObject> vfxObjects = new List<GameObject>(); //for holding any and all current VFX
	
	//tile objects
	private List<GameObject> moveTileObjects = new List<GameObject>(); //we have to hold on to a list of tile objects, so we can toggle them on and off individually
	private List<GameObject> deploymentTileObjects = new List<GameObject>();
	private List<GameObject> placerTileObjects = new List<GameObject>();
	private List<GameObject> dummyMoveTileObjects = new List<GameObject>();
	private List<GameObject> attackTileObjects = new List<GameObject>();
	private List<GameObject> dummyAttackTileObjects = new List<GameObject>();
	private List<GameObject> giveTileObjects = new List<GameObject>();
	private List<GameObject> talkTileObjects = new List<GameObject>();
	private List<GameObject> useTileObjects = new List<GameObject>(); //displays when the unit can use their skill or a map prop
	private List<GameObject> doorTileObjects = new List<GameObject>(); //displays when the unit can open or close a door
	private List<GameObject> objectiveTileObjects = new List<GameObject>();
	private List<GameObject> holdTileObjects = new List<GameObject>();
	
	private List<GameObject> reticleObjects = new List<GameObject>(); //underneath a unit's feet, indicating whether they are active

	private List<FogTileScript> fogTileObjects = new List<FogTileScript>();

	//health bars; lists are parallel, because healthbars need to know which unit they belong to
	private List<GameObject> staticHealthBars = new List<GameObject>();
	private List<GameObject> popupSpawners = new List<GameObject>();
	private List<GameObject> animBars = new List<GameObject>();


	//Pass all necessary data to the Battlefield
	public void passData(GameObject theActualBattlefield, GameObject theController, GameObject computerBrain, int bWidth, int bHeight, float _spaceSize, float _elevHeightUnit)
	{
		Logger.Log("running passData() in BattlefieldScript");
		
		//from prefab
		battlefieldInstance = theActualBattlefield;
		
		//from Controller
		controller = theController;
		controllerScript = controller.GetComponent<ControllerScript>(); //store for convenience
		
		charLeveler = new CharLeveler();
		
		bFieldWidth = bWidth;
		bFieldHeight = bHeight;
		spaceSize = _spaceSize;
		elevHeightUnit = _elevHeightUnit;
		
		//calculate the amount of half a space
		spaceOffset = 0.5f*spaceSize;
		heightOffset = 0.5f*elevHeightUnit;
		
		//store another component for convenience
		computerBrainScript = computerBrain.GetComponent<ComputerBrain_Battle>();
	}
	
	public void buildBattlefield(List<BattleSpace> newTerrain)
	{
		//if the mode is not procedural generation, override sizes (for new testing, since they are not passed in procGen mode yet)
		if(!LoadLevel.procGenLevel)
		{
			bFieldHeight = LoadLevel.levelHeight;
			bFieldWidth = LoadLevel.levelWidth;

			terrain = newTerrain;
		}
		placeTiles();
		fillCliffs();
	}
	
	//produces tiles; size of the field is X * Y
	private void placeTiles()
	{
		Logger.Log("running placeTiles() in BattlefieldScript; bFieldHeight = " + bFieldHeight + " , bFieldWidth = " + bFieldWidth);
		tileHolders = new List<TerrainTileScript>();
        for (int y = 0; y < bFieldHeight; y++)
        {
	        for (int x = 0; x < bFieldWidth; x++)
	        {
	        	//get the vector pos
			    int spacePos = getVectorPosFromCoords(y, x);

			    // terrain is a flat list indexed by vector position. Cells past its end are logged
			    // and skipped, so tileHolders can be shorter than width * height.
			    if(spacePos < terrain.Count) //don't try to place a tile that doesn't exist
			    {
					//create a top-level tile object to coordinate the grid cursor display and the tile itself
				    GameObject currTileHolder = (GameObject)Instantiate(Resources.Load("TileHolder"), new Vector3(0, 0, 0), Quaternion.identity);
				    currTileHolder.transform.SetParent(this.transform);
				    TerrainTileScript currTileHolderScript = currTileHolder.GetComponent<TerrainTileScript>();
				    // The grid starts shown or hidden from the global setting. toggleTileGrid can
				    // change it later for every holder at once.
				    currTileHolderScript.passData(this, spacePos, Util.battlefieldGridOn);
				    tileHolders.Add(currTileHolderScript);

				    //load the tile from Tiles/TilesetName/TileID
				    GameObject currTile = (GameObject)Resources.Load("Tiles/" + terrain[spacePos].tileset + "/" + terrain[spacePos].tileID);
				    if(currTile != null)
				    {
				    	// The tile keeps the prefab's own rotation. Only the parent holder is
				    	// moved, so the tile inherits the cell offset.
				    	currTile = (GameObject)Instantiate(currTile, new Vector3(0,0,0), currTile.transform.rotation);
				    	//shift every tile by half the overall dimensions
				    	currTile.transform.SetParent(currTileHolder.transform);
				    	
				    	// Each tile holder sits at the centre of its grid cell. Grid x runs along
				    	// world right and grid y along world back. For example, with spaceSize 2,
				    	// x = 3 gives 3*2 + 1 = 7 units to the right.
				    	float xCoordShift = (x * spaceSize) + spaceOffset;
				    	float yCoordShift = (y * spaceSize) + spaceOffset;
				    	// Height is elevation times elevHeightUnit. For example, elevation 2 with
				    	// a unit of 0.5 lifts the holder by 1.
				    	float zCoordShift = terrain[spacePos].elevation * elevHeightUnit;
				    	
				    	currTileHolder.transform.Translate(Vector3.right * xCoordShift);
				    	currTileHolder.transform.Translate(Vector3.back * yCoordShift);
				    	currTileHolder.transform.Translate(Vector3.up * zCoordShift);
				    }
				    else
				    {
				    	Logger.Log("Error: tile Tiles/" + terrain[spacePos].tileset + "/" + terrain[spacePos].tileID + " could not be found!");
				    }
			    }
			    else
			    {
			    	Logger.Log("Error: tile at " + y + " , " + x + " exceeds the length of terrain, " + terrain.Count + "!");
			    }
	        }
        }
	}
	
	public void toggleTileGrid(bool shouldShow)
	{
		Logger.Log("running toggleTileGrid() in BattlefieldScript; shouldShow = " + shouldShow);
		for(int i = tileHolders.Count - 1; i >= 0; i--)
		{
			if(shouldShow)
			{
				tileHolders[i].showGrid();
			}
			else
			{
				tileHolders[i].hideGrid();
			}
		}
	}

	/// <summary>
	/// Every space takes the current fogOfWarOn value. With fog on this re-covers the whole map
	/// before sight is worked out again.
	/// </summary>
	private void resetFogOfWarData()
	{
		for(int i = 0; i < terrain.Count; i++)
		{
			terrain[i].fogCovered = fogOfWarOn;
		}
	}
	
	/// <summary>
	/// Fog data and fog tiles are rebuilt only on a human turn with fog on. On other turns with fog
	/// on, nothing changes. With fog off, all tiles are cleared and every unit is shown.
	/// </summary>
	public void updateFogOfWar(bool humanTurn)
	{
		if(fogOfWarOn)
		{
			Logger.Log("running updateFogOfWar() in BattlefieldScript; humanTurn = " + humanTurn + ", currArmyNum = " + currArmyNum);
			//if it's the human player's turn, update visibility
			if(humanTurn)
			{
				//reset to fog-covered
				resetFogOfWarData();
					//if an army is not deploying, we can call getPlayerArmy()
					if(!inDeployment)
					{
						List<LoadedCharacter> allMyUnits = getPlayerArmy(currArmyNum, true, true);
						//reveal units within sight of the player's units
				        for (int y = 0; y < bFieldHeight; y++)
				        {
					        for (int x = 0; x < bFieldWidth; x++)
					        {
						        	//check if the distance is equal to or less than the perception of any of my people
						        	bool inSight = inSightRangeOfArmy(y, x, allMyUnits);
						        	if(inSight)
						        	{
						        		getSpaceDataFromCoords(y, x).fogCovered = false;
						        	}
					        }
				        }
					}
					else //calculate deployment spaces and get distance from them
					{
						// During deployment no army exists on the map yet. Visibility instead
						// comes from distance to the deployment tiles.
						List<List<int>> deployCoords = getDeploymentTileCoords();
				        for (int y = 0; y < bFieldHeight; y++)
				        {
					        for (int x = 0; x < bFieldWidth; x++)
					        {
					        	for(int i = 0; i < deployCoords.Count; i++)
					        	{
						        	//check if the distance is less than 3
						        	if(Util.getDistBetweenCoords(y, x, deployCoords[i][0], deployCoords[i][1]) < 3)
						        	{
						        		getSpaceDataFromCoords(y, x).fogCovered = false;
						        	}
					        	}
					        }
				        }
					}
					
					//deal with units behind fog of war
					for(int i = 0; i < units.Count; i++)
					{
						for(int j = 0; j < units[i].Count; j++)
						{
							getUnitScript(units[i][j].uniqueID).disappear(!terrain[i].fogCovered);
						}
					}
					
					//create fog of war tiles by iterating through all tiles
					Logger.Log("   it's a human turn; placing fog of war tiles!");
			        // Revealed spaces lose their fog tiles first. The next pass then adds tiles
			        // only where fog remains and none exists yet, so no space gets two.
			        for (int i = 0; i < terrain.Count; i++)
			        {
			        	//where there should be no fog of war, remove any tile holding one
			        	if(!terrain[i].fogCovered)
			        	{
			        		removeFogOfWarTile(i);
			        	}
			        }
			        
			        // The prefab is loaded once and cloned for every fogged space.
			        GameObject fogOfWarTile = (GameObject)Resources.Load("Fog of War Tile");
			        for (int i = 0; i < terrain.Count; i++)
			        {
			        	//where there should be fog of war, but there's no game object holding one
			        	if(terrain[i].fogCovered && !hasFogOfWarTile(i))
			        	{
			        		placeFogOfWarTile(i, fogOfWarTile);
			        	}
			        }
			        
				    // This leaves before the final else branch. That branch belongs only to the
				    // fog-off case.
				    return; //skip the rest of the function for a human turn
			}
		}
		else
		{
			//sweep any left over holders away
			clearFogOfWarTiles();
			for(int i = 0; i < units.Count; i++)
			{
				for(int j = 0; j < units[i].Count; j++)
				{
					// With fog off, every unit is made visible regardless of its space's stored
					// fog flag.
					getUnitScript(units[i][j].uniqueID).disappear(true); //always show all units
				}
			}
		}
	}
	
	private void placeFogOfWarTile(int spacePos, GameObject tileToClone)
	{
		List<int> coords = getCoordsFromVectorPos(spacePos);
		
		GameObject inst = (GameObject)Instantiate(tileToClone, new Vector3(0, 0, 0), tileToClone.transform.rotation);
	    float xCoordShift = (coords[1] * spaceSize) + spaceOffset;
	    float yCoordShift = (coords[0] * spaceSize) + spaceOffset;
	    float zCoordShift = getElevAtCoords(coords[0], coords[1], false) * elevHeightUnit;
	    // Fog tiles never sit lower than one elevation unit. Spaces at elevation 0 or below still
	    // get fog raised to that floor.
	    if(zCoordShift < elevHeightUnit)
	    {
	    	zCoordShift = elevHeightUnit;
	    }
	    
	    inst.transform.Translate(Vector3.right * xCoordShift);
    	inst.transform.Translate(Vector3.back * yCoordShift);
    	inst.transform.Translate(Vector3.up * zCoordShift);
    	
    	FogTileScript instScript = inst.GetComponent<FogTileScript>();
    	// The fog tile records its vector position. hasFogOfWarTile and removeFogOfWarTile find it
    	// by that value alone.
    	instScript.passData(this, spacePos, coords[0], coords[1]);
    	
    	// Every placed fog tile must be tracked here. Otherwise clearFogOfWarTiles and
    	// removeFogOfWarTile cannot destroy it.
    	fogTileObjects.Add(instScript);
	}
	
	private bool inSightRangeOfArmy(int y, int x, List<LoadedCharacter> allUnits)
	{
		bool inSight = false;
		for(int i = 0; i < allUnits.Count; i++)
       	{
        	// Sight is inclusive. A space exactly Perception away counts as seen, and the first
        	// unit in range ends the search.
        	if(allUnits[i].stats["Perception"] >= Util.getDistBetweenCoords(y, x, allUnits[i].coords[0], allUnits[i].coords[1]))
        	{
        		inSight = true;
        		break;
        	}
       	}
       	return inSight;
	}

	/// <summary>
	/// This is a linear scan over all fog tiles. Calling it for every space costs spaces times fog
	/// tiles per update.
	/// </summary>
	private bool hasFogOfWarTile(int spacePos)
	{
		bool alreadyHasTile = false;
		for(int i = fogTileObjects.Count - 1; i >= 0; i--)
     	{
     		if(fogTileObjects[i].spacePos == spacePos)
     		{
     			alreadyHasTile = true;
     			break;
     		}
     	}
     	return alreadyHasTile;
	}
	
	/// <summary>
	/// At most one fog tile is removed per space. The scan stops at the first match.
	/// </summary>
	private void removeFogOfWarTile(int spacePos)
	{
 		for(int i = fogTileObjects.Count - 1; i >= 0; i--)
     	{
     		if(fogTileObjects[i].spacePos == spacePos)
     		{
		        Destroy(fogTileObjects[i].gameObject);
		        fogTileObjects.RemoveAt(i);
		        break;
     		}
     	}
	}

	//destroy existing fog of war tile objects
	private void clearFogOfWarTiles()
	{
		// Objects are destroyed before the list is replaced. Dropping the list alone would leave
		// the fog objects in the scene.
		for(int i = fogTileObjects.Count - 1; i >= 0; i--)
     	{
	        Destroy(fogTileObjects[i].gameObject);
     	}
     	fogTileObjects = new List<FogTileScript>();
	}


	
	//returns terrain data from spot on the grid
	public BattleSpace getSpaceDataFromCoords(int y, int x)
	{
		int spacePos = getVectorPosFromCoords(y, x);
		return getSpaceData(spacePos);
	}
	
	//returns terrain data from spot on the grid
	public BattleSpace getSpaceData(int spacePos)
	{ 
		BattleSpace space = null;
		// Any position outside 0 to terrain.Count - 1 returns null instead of throwing. Callers
		// must check for null.
		if(spacePos > -1 && spacePos < terrain.Count)
		{
			space = terrain[spacePos];
		}
		return space;
	}
	
	//places cliffs underneath all the level tiles where they're absent entirely or not high enough
	//must run AFTER placing tiles
	private void fillCliffs()
	{
		if(terrain != null)
		{
			Logger.Log("running fillCliffs() in BattlefieldScript; terrain.Count = " + terrain.Count);
			for(int x = 0; x < terrain.Count; x++)
			{
				int spaceElev = getElevOnSpace(x, false);
				// Spaces with an elevation below 0 get no fill at all.
				if(spaceElev > -1) //only consider those spaces that have a level 0+
				{
					//check for adjacent lower spaces to calibrate the y coord of the filling
					List<int> coords = getCoordsFromVectorPos(x);
				
					bool edgeCoords = false;
					// The value 99 is a sentinel for "no lower neighbour found". At elevation 0 it
					// stays 99, so spaceElev - 99 is negative and no fill is placed.
					int leastLevAdjacent = 99;
					// The last row, the far wall, fills from -1 up to the tile. For example,
					// elevation 3 places fills at levels -1, 0, 1 and 2, four pieces in all.
					if(coords[0] == bFieldHeight - 1 ) //along the far wall, we need to fill a LOT of cliff space
					{
						edgeCoords = true;
						leastLevAdjacent = -1;
					}
					
					if(!edgeCoords && spaceElev > 0) //leave all the level 0 cliffs as y = 0
					{
						// The lowest neighbouring elevation sets where the column starts. If every
						// neighbour is as high or higher, the difference is 0 and nothing is
						// filled.
						List<List<int>> adjCoords = Util.getAllAdjacentCoords(coords, bFieldWidth, bFieldHeight);
						for(int y = 0; y < adjCoords.Count; y++)
						{
							int adjSpacePos = getVectorPosFromCoords(adjCoords[y][0], adjCoords[y][1]);
							
							int levOfCheckedSpace = getElevOnSpace(adjSpacePos, false);
	
							if(levOfCheckedSpace < leastLevAdjacent)
							{
								leastLevAdjacent = levOfCheckedSpace;
							}
						}
					}

					//fill x - y spaces of the cliff to create a solid base
					if((spaceElev - leastLevAdjacent > 0) | edgeCoords)
					{
						// One fill piece goes on each level from the lowest neighbour up to one
						// below the tile. For example, tile 4 with lowest neighbour 1 fills levels
						// 1, 2 and 3.
						for(int i = leastLevAdjacent; i < spaceElev; i++) //from the lowest, loop to the height, filling with space style prefabs
						{
							// An empty fillID means the space never gets fill pieces, even on the
							// far wall.
							if(terrain[x].fillID.Length > 0)
							{
								GameObject currTile = (GameObject)Resources.Load("Tiles/" + terrain[x].fillID);
								if(currTile != null)
								{
									currTile = (GameObject)Instantiate(currTile, new Vector3(0, 0, 0), Quaternion.identity);
									//shift every tile by half the overall dimensions
									currTile.transform.SetParent(this.transform);
							    
							    	float xCoordShift = (coords[1] * spaceSize) + spaceOffset;
							    	float yCoordShift = (coords[0] * spaceSize) + spaceOffset;
							    	// Fill height is the loop level itself, so each piece stacks
							    	// one elevHeightUnit above the previous one.
							    	float zCoordShift = (i * elevHeightUnit);
							    
							    	currTile.transform.Translate(Vector3.right * xCoordShift);
							    	currTile.transform.Translate(Vector3.back * yCoordShift);
							    	currTile.transform.Translate(Vector3.up * zCoordShift);
									
									FillTileScript fillTileScript = currTile.GetComponent<FillTileScript>();
									if(fillTileScript != null)
									{
										//calculate space column
										int adjSpacePos = getVectorPosFromCoords(coords[0] + 1, coords[1]);
										fillTileScript.passData(this, null, adjSpacePos);
									}
								}
							}
						}
					}
				}			
			}
		}
		else
		{
			Logger.Log("ERROR: terrain is null! check that this map still exists");
		}
	}
	
	//given coords, return a position in Unity units for a gameObject or particle system to plant itself in the battlefield
	public Vector3 getVector3FromCoords(int y, int x, int elev)
	{
	    // Grid x maps to world x and grid y to world z, each centred in its cell. Elevation maps
	    // to world y.
	    float xCoord = (spaceSize * x) + spaceOffset;
	    float zCoord = (spaceSize * y) + spaceOffset;
	    float yCoord = elevHeightUnit * elev;
	    
	    return new Vector3(xCoord, yCoord, zCoord);
	}
	
	//generates each spawn point that a given unit has selected in the prebattle roster (or ignores/subs a new char in, depending on state)
	public void populateBattlefield(List<LoadedCharacter> loadedCharacters, int absoluteTurn, List<int> deployingArmies, List<ArmyInfo> armyInfo)
	{
		Logger.Log("running populateBattlefield() in BattlefieldScript; absoluteTurn = " + absoluteTurn);
		// units is sized to width * height only once. Later calls reuse the existing lists, so
		// units placed on earlier turns stay.
		if(units.Count == 0)
		{
			for(int i = 0; i < bFieldHeight * bFieldWidth; i++) //initialize each space in the map data with an empty list
			{
				units.Add(new List<LoadedCharacter>()); //add each empty space as we go
			}
		}
		
		//assemble planned ROSTERS into lists of type LoadedCharacter
        Dictionary<int, List<LoadedCharacter>> subdividedRosters = new Dictionary<int, List<LoadedCharacter>>(); //the subdivisions of player chars into lists
		// Rosters are rebuilt as LoadedCharacter lists in roster order. IDs with no matching
		// loaded character are skipped, and a null roster becomes empty.
		foreach(KeyValuePair<int, List<int>> roster in Util.rosters)
        {
        	int key = roster.Key;
        	List<int> uniqueIDs = roster.Value;
        	
        	if(uniqueIDs == null)
        	{
        		uniqueIDs = new List<int>();
        	}
        	
        	List<LoadedCharacter> unitsInRoster = new List<LoadedCharacter>();
        	for(int i = 0; i < uniqueIDs.Count; i++)
        	{
	        	for(int j = 0; j < loadedCharacters.Count; j++)
	        	{
	        		if(loadedCharacters[j].uniqueID == uniqueIDs[i])
	        		{
	        			unitsInRoster.Add(loadedCharacters[j]);
	        			break;
	        		}
	        	}
        	}
        	Logger.Log("   found " + unitsInRoster.Count + " units tied to the unique IDs in roster " + key);
        	subdividedRosters.Add(key, unitsInRoster);
        }
        

        
		bool spawnSmoke = false;
		// After the first turn, spawnSmoke is passed on to unit generation for units that appear
		// mid-battle.
		if(absoluteTurn > 0)
		{
			spawnSmoke = true; //ignore explicit spawn turns for turns past the first
		}
        
        //instance each character AFTER planned ROSTERS of type LoadedCharacter, so we can hand that list along for status effect calc of spouses, etc.
		//first check for procedural generation placement spots
		if(LoadLevel.procGenLevel && absoluteTurn == 0)
		{
			for(int i = 0; i < generatedDeploymentSpots.Count; i++)
        	{
				List<int> spawnCoords = getCoordsFromVectorPos(generatedDeploymentSpots[i]);
				
				// The centre of the map; new units face toward it.
				int to = Mathf.FloorToInt(bFieldHeight*0.5f);
                int fr = Mathf.FloorToInt(bFieldWidth*0.5f);
                
				string newFacing = Util.getFacingDirectionFromCoords(spawnCoords[0], spawnCoords[1], to, fr);
                // If this army is deploying by hand, the spot is left empty for the player.
                if(!Util.isIntInList(deployingArmies, generatedDeploymentArmy))//get the correct roster, if this player isn't doing custom deploy
                {
	        		//get index to player's roster, correcting for the fact that sub-populations may have repeats and thus might have had units removed
	        		int rosterToUse = controllerScript.getUsingRosterForArmy(generatedDeploymentArmy);
	        			        		
	        		List<LoadedCharacter> unitsInRoster = new List<LoadedCharacter>();
	        		subdividedRosters.TryGetValue(rosterToUse, out unitsInRoster);
	        		
	        		if(unitsInRoster != null)
	        		{
	        			// plSp is how many units this army has already spawned from its roster.
	        			// Spawning resumes from that index.
	        			int plSp = controllerScript.getSpawnedFromRosterForArmy(generatedDeploymentArmy);
	        			
	        			Logger.Log("   spawning from proc gen deployment point using roster " + rosterToUse);
						Logger.Log("   unitsInRoster.Count = " + unitsInRoster.Count + "; spawnedFromPlayerRoster is " + plSp);
	        			if(unitsInRoster.Count > plSp) //use > and not != because count is 1+ while plSp is still 0
		        		{
	        				// Wounded units are skipped by advancing the index. If all remaining
	        				// units are wounded, plSp reaches Count and the spot stays empty.
	        				while(unitsInRoster[plSp].stats["Wound Level"] > 0) //spawn only units at full health (expectation is that they were probably deployed in the preceding battle)
	        				{
	        					plSp++;
	        					if(unitsInRoster.Count <= plSp) //stop when they're out of bounds
	        					{
	        						break;
	        					}
	        				}
	        				
	        				if(unitsInRoster.Count > plSp)
	        				{
	        					string choosePlayerColor = "Blue"; //default color, should only show up if something is wrong
				                // The last matching army entry wins. With no match the colour
				                // stays "Blue".
				                for(int j = 0; j < armyInfo.Count; j++)
				                {
				                	if(armyInfo[j].num == generatedDeploymentArmy)
				                	{
				                		choosePlayerColor = armyInfo[j].colorName;
				                	}
				                }
						        
					        	createUnit(spawnCoords[0], spawnCoords[1], generatedDeploymentArmy, choosePlayerColor, newFacing, "", "", unitsInRoster[plSp], "");
					        	// The counter rises by one per spawned unit. Skipped wounded units
					        	// are not counted, so they are checked again next time.
					        	controllerScript.incrementSpawnedFromRosterForArmy(generatedDeploymentArmy, 1); //prevents duplicate spawns
	        				}
	        				else
	        				{
	        					Logger.Log("   not enough loadedCharacters to fill spawn point; leaving empty");
	        				}
		        		}
		        		else
		        		{
		        			Logger.Log("   not enough loadedCharacters to fill spawn point; leaving empty");
		        		}
	        		}
	        		else
	        		{
	        			Logger.Log("   no roster " + rosterToUse + " found; leaving spawn point empty");
	        		}
                }
                else
                {
                	Logger.Log("   don't auto-spawn; this spot is reserved for manual deployment!");
                }
        	}
		}

        // Loaded and saved characters are merged so that premade units can be found in either.
        List<LoadedCharacter> combinedPlayerUnitsFirst = Util.combineUnitLists(loadedCharacters, controllerScript.getSavedChars(), false); //for situations where the player is deploying savedChars
        // This combined list is handed to processText so level text can refer to any unit already
        // known.
        List<LoadedCharacter> allUnitsFirst = Util.combineUnitLists(getAllUnits(), combinedPlayerUnitsFirst, false); //combined the current units with the previously loaded characters (those deployed)
        
		
        for(int i = 0; i < LoadLevel.unitTypes.Count; i++) //read unit types
        {
        	string spawnTurn;
        	LoadLevel.unitTypes[i].TryGetValue("Spawn Turn", out spawnTurn);
	        
	        //save place
	        string yCoordStr;
    		LoadLevel.unitTypes[i].TryGetValue("Y Coord", out yCoordStr);
	        string xCoordStr;
	        LoadLevel.unitTypes[i].TryGetValue("X Coord", out xCoordStr);

        	string forPlayerStr;
    		LoadLevel.unitTypes[i].TryGetValue("Army", out forPlayerStr);
	        
        	string unitLoadID;
	        string forceInv;
	        string facing;
	        string tags;
	        string triggers;
	        // Every unit type must have Army, Y Coord and X Coord, even ones not spawning this
	        // turn. int.Parse throws on a missing or non-numeric value.
	        int forPlayer = int.Parse(forPlayerStr);
	        int yCoord = int.Parse(yCoordStr);
	        int xCoord = int.Parse(xCoordStr);
    		
	        // Unit types without a Spawn Turn are never spawned here.
	        if(spawnTurn != null && int.Parse(spawnTurn) == absoluteTurn) //only spawn characters for the current turn
	        {
	        	LoadLevel.unitTypes[i].TryGetValue("Load ID", out unitLoadID);
	        	LoadLevel.unitTypes[i].TryGetValue("Inventory", out forceInv);
	        	LoadLevel.unitTypes[i].TryGetValue("Facing", out facing);
	        	LoadLevel.unitTypes[i].TryGetValue("Tags", out tags);
	        	LoadLevel.unitTypes[i].TryGetValue("Triggers", out triggers);
	        	Logger.Log("   - - - - - - - - - - - - - - - - - - - - - - - - - - - - ");
	        	if(unitLoadID != null)
	        	{
		        	Logger.Log("   correct turn to spawn LoadLevel.unitTypes[" + i + "], " + unitLoadID + "; forPlayer = " + forPlayer + ", spawnTurn = " + spawnTurn);
		        	//check for forceInv and process it if it's not null or "None"
		        	int new_unit = -1;
		        	// Inventory text is processed only when present and not "None". The raw "None"
		        	// still reaches the premade and roster paths.
		        	if((forceInv != null) && forceInv != "None" && forceInv.Length > 0)
		        	{
		        		forceInv = Util.processText(forceInv, controllerScript.formatDialogueInfo(new Dialogue(), null, null), false, allUnitsFirst, false);
		        		Logger.Log("   forceInv detected and processed; forceInv = " + forceInv);
		        	}
		        	if(triggers != null)
		        	{
		        		triggers = Util.processText(triggers, controllerScript.formatDialogueInfo(new Dialogue(), null, null), false, allUnitsFirst, false);
		        		Logger.Log("   triggers detected and processed; triggers = " + triggers);
		        	}
		        	// The load ID is matched by substring in this order: roster, then Generate:,
		        	// then Unique:, then premade. An ID containing more than one tag takes the
		        	// first branch.
		        	if(unitLoadID.Contains("FromPlayerRoster"))//generate first from the roster you've chosen
		        	{
		        		if(!Util.isIntInList(deployingArmies, forPlayer))//get the correct roster, if this player isn't doing custom deploy
		                {
			        		//get index to player's roster, correcting for the fact that sub-populations may have repeats and thus might have had units removed
			        		int rosterToUse = controllerScript.getUsingRosterForArmy(forPlayer);
			        			        		
			        		List<LoadedCharacter> unitsInRoster = new List<LoadedCharacter>();
			        		subdividedRosters.TryGetValue(rosterToUse, out unitsInRoster);
			        		
			        		if(unitsInRoster != null)
			        		{
			        			int plSp = controllerScript.getSpawnedFromRosterForArmy(forPlayer);
			        			
			        			Logger.Log("   time to spawn! using roster = " + rosterToUse + ", unit loadID is " + unitLoadID);
								Logger.Log("   unitsInRoster.Count = " + unitsInRoster.Count + "; spawnedFromPlayerRoster is " + plSp);
			        			if(unitsInRoster.Count > plSp) //use > and not != because count is 1+ while plSp is still 0
				        		{
			        				// This does the same wounded-unit skip as the procedural
			        				// spots, using this army's own roster counter.
			        				while(unitsInRoster[plSp].stats["Wound Level"] > 0) //spawn only units at full health (expectation is that they were probably deployed in the preceding battle)
			        				{
			        					plSp++;
			        					if(unitsInRoster.Count <= plSp) //stop when they're out of bounds
			        					{
			        						break;
			        					}
			        				}
			        				
			        				if(unitsInRoster.Count > plSp)
			        				{
			        					string choosePlayerColor = "Blue"; //default color, should only show up if something is wrong
						                for(int j = 0; j < armyInfo.Count; j++)
						                {
						                	if(armyInfo[j].num == forPlayer)
						                	{
						                		choosePlayerColor = armyInfo[j].colorName;
						                	}
						                }
						        
							        	new_unit = createUnit(yCoord, xCoord, forPlayer, choosePlayerColor, facing, tags, triggers, unitsInRoster[plSp], forceInv);
							        	controllerScript.incrementSpawnedFromRosterForArmy(forPlayer, 1); //prevents duplicate spawns
			        				}
			        				else
			        				{
			        					Logger.Log("   not enough loadedCharacters to fill spawn point; leaving empty");
			        				}
				        		}
				        		else
				        		{
				        			Logger.Log("   not enough loadedCharacters to fill spawn point; leaving empty");
				        		}
			        		}
			        		else
			        		{
			        			Logger.Log("   no roster " + rosterToUse + " found; leaving spawn point empty");
			        		}
		                }
		                else
		                {
		                	Logger.Log("   don't auto-spawn; this spot is reserved for manual deployment!");
		                }
		        	}
		        	else if(unitLoadID.Contains("Generate:"))//generate directly from the XML file
		        	{
		        		string replacedFirstText = unitLoadID.Replace("Generate:", "");
		        		string finalText = Util.processText(replacedFirstText, controllerScript.formatDialogueInfo(new Dialogue(), null, null), false, allUnitsFirst, false);
		        		
	        			// After the prefix, fields are split on '/':
	        			// class/name/species/sex/faction/level, then optional carry/base cost/cost variance. Fewer
	        			// than six fields spawns nothing and logs "not found".
	        			List<string> generationInfo = Util.splitString(finalText, '/'); //index 0 is the class
		        		
		        		Logger.Log("   generating a generic from loadID " + unitLoadID + "; generationInfo.Count = " + generationInfo.Count);
		        		
		        		if(generationInfo.Count > 5)
		        		{
		        			string currForceClass = generationInfo[0];
		        			string forceName = generationInfo[1];
		        			string forceSpecies = generationInfo[2];
		        			string forceSex = generationInfo[3];
		        			string forceFaction = generationInfo[4];
		        			string forceLevel = generationInfo[5];
		        			
		        			int genLevel = 0;
		        			// "RANDOM" picks a class suited to the given species.
		        			if(currForceClass == "RANDOM")
		        			{
		        				currForceClass = Util.pickClassAtRandom(forceSpecies, new List<string>());
		        			}
		        			
		        			// Names are written with '|' in level data because '/' already
		        			// separates fields. A name with no '/' gets a trailing one added.
		        			forceName = forceName.Replace("|", "/");
		        			if(!forceName.Contains("/")) //not all species will use this
		        			{
		        				forceName += "/";
		        			}
		        			
		 					//"None" is being sent to createBattlefieldGenericCharacter and it's causing an error
		 					if(forceInv == "None")
		 					{
		 						forceInv = null;
		 					}
		        			
	    					// A level such as "3-5" is split and drawn from that range. A single
	    					// value that fails to parse leaves the level at 0.
	    					if(forceLevel.Contains("-"))
	    					{
	    						string[] possibleLevels = forceLevel.Split(new char[]{'-'});
	    						genLevel = Util.getRandomInt(int.Parse(possibleLevels[0]), int.Parse(possibleLevels[1]));
	    					}
	    					else
	    					{
	    						int.TryParse(forceLevel, out genLevel);
	    					}

	    					// Generic units start with carrying off. The carry field sets items
	    					// and quality here, and a true value switches carrying on.
	    					bool generateInv = false;
	    					string generateInvMaterials = ""; 
	    					int generateInvQuality = 0;
	    					int baseCost = 0;
	    					int costVariance = 0;
	    					
	    					if(generationInfo.Count > 6 && generationInfo[6].Length > 0)
	    					{	 
	    						if(Util.decapitalizeString(generationInfo[6]).Contains("true"))
	    						{
	    							generateInv = true;
	    							// The carry field reads true|items|quality. ':' in the items
	    							// becomes '/'; for example, "true|a:b|10" gives items "a/b".
	    							List<string> generateInvParams = Util.splitString(generationInfo[6], '|');
	    							
	    							if(generateInvParams.Count > 1)
	    							{
		    							generateInvMaterials = generateInvParams[1].Replace(":", "/");
	    							}
	    							if(generateInvParams.Count > 2)
	    							{
		       							intRng invQualityRange = new intRng(0, 0);
		       							if(invQualityRange.Parse(generateInvParams[2]))
		       							{
		       								generateInvQuality = invQualityRange.ChooseFromRange();
		       							}
	    							}
	    						}
	    						else
	    						{
	    							generateInv = false;
	    						}
	    					}
	    					
	    					if(generationInfo.Count > 7)
	    					{
	    						// Costs that are absent or fail to parse stay 0.
	    						int.TryParse(generationInfo[7], out baseCost);
	    					}
	    					if(generationInfo.Count > 8)
	    					{
	    						int.TryParse(generationInfo[8], out costVariance);
	    					}
	    					
	    					Logger.Log("   generating generic of class " + currForceClass + ", forceSpecies = " + forceSpecies + ", name " + forceName + ", level " + genLevel);
		        			// The true passed here marks the generic path; the unique path passes
		        			// false.
		        			new_unit = generateUnitOfType(yCoord, xCoord, forPlayer, facing, currForceClass, forceName, forceSpecies, 
		        			forceSex, forceFaction, forceInv, generateInv, generateInvMaterials, generateInvQuality, tags, triggers, genLevel, spawnSmoke, true, baseCost, costVariance);
		        		}
		        	}
		        	else if(unitLoadID.Contains("Unique:"))
		        	{
		        		string replacedFirstText = unitLoadID.Replace("Unique:", "");
		        		string finalText = Util.processText(replacedFirstText, controllerScript.formatDialogueInfo(new Dialogue(), null, null), false, allUnitsFirst, false);
		        		
	        			List<string> generationInfo = Util.splitString(finalText, '/'); //index 0 is the class
		        		
		        		Logger.Log("   generating a unique character from loadID " + unitLoadID + "; generationInfo.Count = " + generationInfo.Count);

		        		if(generationInfo.Count > 5)
		        		{
		        			string forceClass = generationInfo[0];
		        			string forceName = generationInfo[1];
		        			string forceSpecies = generationInfo[2];
		        			string forceSex = generationInfo[3];
		        			string forceFaction = generationInfo[4];
		        			string forceLevel = generationInfo[5];
		        			// Level 1 is used unless the level field parses as a range.
		        			int uniqueLevel = 1;//you must explicitly overwrite this with custom values in the XML, or it won't really work for anything above level 1 (scaling never calibrated that way)
		        			
		        			forceName = forceName.Replace("|", "/");
		        			if(!forceName.Contains("/")) //apparently not all species use this
		        			{
		        				forceName += "/";
		        			}
		        			
		        			intRng randomLevelRng = new intRng(0, 0);
		        			if(randomLevelRng.Parse(forceLevel))
		        			{
		        				uniqueLevel = randomLevelRng.ChooseFromRange();
		        			}
		        			
		        			// Unique units carry by default. Only a non-empty carry field without
		        			// "true" switches carrying off.
		        			bool generateInv = true; 
	    					string generateInvMaterials = ""; 
	    					int generateInvQuality = 0;
	    					int baseCost = 0;
	    					int costVariance = 0;
	    					
	    					if(generationInfo.Count > 6 && generationInfo[6].Length > 0)
	    					{	 
	    						if(Util.decapitalizeString(generationInfo[6]).Contains("true"))
	    						{
	    							List<string> generateInvParams = Util.splitString(generationInfo[6], '|');
	    							if(generateInvParams.Count > 1)
	    							{
		    							generateInvMaterials = generateInvParams[1].Replace(":", "/");
	    							}
	    							if(generateInvParams.Count > 2)
	    							{
		    							intRng invQualityRange = new intRng(0, 0);
		    							if(invQualityRange.Parse(generateInvParams[2]))
		    							{
		    								generateInvQuality = invQualityRange.ChooseFromRange();
		    							}
	    							}
	    						}
	    						else
	    						{
	    							generateInv = false;
	    						}
	    					}
	    					
	    					if(generationInfo.Count > 7)
	    					{
	    						int.TryParse(generationInfo[7], out baseCost);
	    					}
	    					if(generationInfo.Count > 8)
	    					{
	    						int.TryParse(generationInfo[8], out costVariance);
	    					}
	    					
	    					Logger.Log("   generating unique unit; forceClass = " + forceClass + ", forceSpecies = " + forceSpecies + ", forceName = " + forceName + ", level " + uniqueLevel);
							new_unit = generateUnitOfType(yCoord, xCoord, forPlayer, facing, forceClass, forceName, forceSpecies, 
	        			forceSex, forceFaction, forceInv, generateInv, generateInvMaterials, generateInvQuality, tags, triggers, uniqueLevel, spawnSmoke, false, baseCost, costVariance);
		        		}
		        	}
		        	else //this is not a task to generate manually from the XML file, look in planned rosters, then default to XML
		        	{
			        	Logger.Log("   loading premade unit " + unitLoadID + " for player " + forPlayer + ", with forceInv " + forceInv + ", via createUnitOfType()");
			        	bool gotScriptID = false;
			        	int scriptedID = -1;
			        	// "ID[12]" gives script ID 12. An unparsable number falls back to matching
			        	// the whole load ID string.
			        	if(unitLoadID.Contains("ID["))
			        	{
			        		if(int.TryParse(unitLoadID.Replace("ID[", "").Replace("]", ""), out scriptedID))
			        		{
			        			gotScriptID = true;
			        		}
			        	}

			        	// The first matching character wins. A script-ID match ignores loadID, and
			        	// a loadID match needs the exact full string.
			        	for(int j = 0; j < combinedPlayerUnitsFirst.Count; j++)
			        	{
				        	//next, check if the unit is in a roster we already planned (those will match scriptID numbers, if present)
				        	if(gotScriptID)
				        	{
				        		if(combinedPlayerUnitsFirst[j].scriptID == scriptedID)
								{
									Logger.Log("     proceeding to load unit " + combinedPlayerUnitsFirst[j].uniqueID + " from either loadedCharacters or saveCharacters by script ID");
		
						        	string choosePlayerColor = "Blue"; //default color, should only show up if something is wrong
					                for(int k = 0; k < armyInfo.Count; k++)
					                {
					                	if(armyInfo[k].num == forPlayer)
					                	{
					                		choosePlayerColor = armyInfo[k].colorName;
					                	}
					                }
					                
									new_unit = createUnit(yCoord, xCoord, forPlayer, choosePlayerColor, facing, tags, triggers, combinedPlayerUnitsFirst[j], forceInv);
									break;
								}
				        	}
				        	else
				        	{
					        	if(combinedPlayerUnitsFirst[j].loadID == unitLoadID)
					        	{
									Logger.Log("     proceeding to load unit " + combinedPlayerUnitsFirst[j].uniqueID + " from either loadedCharacters or saveCharacters by loadID");
		
						        	string choosePlayerColor = "Blue"; //default color, should only show up if something is wrong
					                for(int k = 0; k < armyInfo.Count; k++)
					                {
					                	if(armyInfo[k].num == forPlayer)
					                	{
					                		choosePlayerColor = armyInfo[k].colorName;
					                	}
					                }
					                
									new_unit = createUnit(yCoord, xCoord, forPlayer, choosePlayerColor, facing, tags, triggers, combinedPlayerUnitsFirst[j], forceInv);
									break;
					        	}
				        	}
			        	}
			        	
			        	//lastly, if we still didn't find a roster, check the XML CharLoad...()
				        if(new_unit == -1) //only search the XML if we couldn't find a saved version
				        {
				        	Logger.Log("     proceeding to load unit by loadID " + unitLoadID + " from XML");
				        	new_unit = createUnitOfType(yCoord, xCoord, forPlayer, facing, unitLoadID, forceInv, tags, triggers, spawnSmoke);
				        }
		        	}
		        	
		        	// This logs every case that leaves new_unit at -1, including skipped
		        	// manual-deployment spots and short generation strings.
		        	if(new_unit == -1)
		        	{
		        		Logger.Log("   character with load ID " + unitLoadID + " not found!");
		        	}
	        	}
	        	else
	        	{
		        	Logger.Log("   time to spawn LoadLevel.unitTypes[" + i + "], but unit loadID is null--moving on...");
	        	}
	        }
        }
	}
}
