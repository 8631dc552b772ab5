/*
 * Splits a rectangular tile map into randomly sized sectors for the map editor on the same
 * GameObject. A regeneration pass seeds randomness, hands a copy of the MapData settings to
 * MapEditorScript, and then runs the layout routine chosen by mapData.sectorType. Each layout
 * works out rectangle sizes from randomized percentages of the map size and stores new PGPSector
 * objects in mapData.sectors. It then paints every sector: it gathers the tile scripts by
 * row-major tile index, picks a point of interest from the tiles not on the map border, creates a
 * pod there and reports everything to the debugger. The editor must already hold its tile objects
 * before any layout runs, because painting reads them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

namespace PGP
{
    /// <summary>
    /// Sector generator component. RequireComponent makes Unity add a MapEditorScript next to it,
    /// and Start fetches that script. Every paint step and tile lookup goes through that editor's
    /// tile objects, so generation only works after Start has run.
    /// </summary>
    [RequireComponent(typeof(MapEditorScript))]
    [System.Serializable]
    public class ProcGenPlus : MonoBehaviour
    {
        //TILE INPUT//
        [SerializeField]
        PGPTemplateGenerator templateGenerator;
        /// <summary>
        /// Last template rolled by the debug shortcut. It is serialized so it can be inspected, and
        /// SetMapDataFromTemplate copies it into mapData.
        /// </summary>
        [SerializeField]
        PGPTemplate loadedTemplate;
        /// <summary>
        /// Enables the shortcut in Update that rebuilds the map from a template: the B key pressed
        /// while the "Control" input button is held.
        /// </summary>
        public bool debugControls = false;
        /// <summary>
        /// When true, updateMapEditor turns on every debugger layer after the sectors are
        /// generated.
        /// </summary>
        public bool debugVisualizationOn = false;
        /// <summary>
        /// Reset at the start of each regeneration, then fed sectors, points of interest and spawn
        /// points during painting. It must be assigned, because painting calls it with no null
        /// check.
        /// </summary>
        public PGPDebug debugger;

        /// <summary>
        /// Assigned in Start and null until then.
        /// </summary>
        MapEditorScript mapEditor;

        /// <summary>
        /// Working set of generation settings and results. It is a struct stored in this field, so
        /// SetMapDataFromTemplate and assignments such as mapData.sectors = ... change it in place.
        /// Passing it to a method hands over a copy whose lists are still shared references.
        /// </summary>
        public MapData mapData;

        /// <summary>
        /// Axis-aligned block of tiles: X and width run along map columns, Y and length along rows.
        /// Both point lists are computed once in the constructor, so changing width, length, X or Y
        /// afterwards leaves them stale. Copying the struct copies the list references, not the
        /// lists.
        /// </summary>
        [System.Serializable]
        public struct Rectangle
        {
            public int width;
            public int length;
            public int X;
            public int Y;
            /// <summary>
            /// Every tile of the rectangle in X-major order. For width 2 and length 3 at (4,1) the
            /// order is (4,1),(4,2),(4,3),(5,1),(5,2),(5,3).
            /// </summary>
            public List<Algorithms.Point> allPoints;
            /// <summary>
            /// Subset of allPoints that excludes the border of the whole map, not the rectangle's
            /// own border. It is the pool from which a sector's point of interest is drawn.
            /// </summary>
            public List<Algorithms.Point> interiorPoints;

            public Rectangle(int width, int length, int x, int y, int mapWidth, int mapLength)
            {
                this.width = width;
                this.length = length;
                this.X = x;
                this.Y = y;
                // Before C# 11, a struct constructor had to assign every field before calling an
                // instance method. These placeholder lists meet that rule so that getAllPoints and
                // setInteriorPoints can be called.
                this.allPoints = new List<Algorithms.Point>();
                this.interiorPoints = new List<Algorithms.Point>();
                // allPoints must be filled first, because setInteriorPoints only filters it.
                allPoints = getAllPoints();
                setInteriorPoints(mapWidth, mapLength);
                
            }

            private List<Algorithms.Point> setInteriorPoints(int mapWidth, int mapLength, bool deprecate)
            {
                List<Algorithms.Point> interiors = new List<Algorithms.Point>();
                bool allow = true;
                
                foreach (Algorithms.Point point in allPoints)
                {
                    //eliminate all points on the edges of the map
                    if(point.Y == 0 || point.Y == mapLength -1 || point.X == 0 || point.X == mapWidth -1)
                    {
                        allow = false;
                    }
                    else
                    {
                        allow = true;
                    }
                    if (allow)
                    {
                        interiors.Add(point);
                    }
                    
                }
                return interiors;
            }

            /// <summary>
            /// Rebuilds interiorPoints by dropping every point on row 0, row mapLength-1, column 0
            /// or column mapWidth-1. On a 10x10 map, a rectangle covering columns and rows 0 to 4
            /// keeps only 1 to 4 of each, so 16 of its 25 points remain. A one-tile strip along a
            /// map edge yields an empty list.
            /// </summary>
            private void setInteriorPoints(int mapWidth, int mapLength)
            {
                interiorPoints = new List<Algorithms.Point>();
                bool allow = true;

                foreach (Algorithms.Point point in allPoints)
                {
                    //eliminate all points on the edges of the map
                    if (point.Y == 0 || point.Y == mapLength - 1 || point.X == 0 || point.X == mapWidth - 1)
                    {
                        allow = false;
                    }
                    else
                    {
                        allow = true;
                    }
                    if (allow)
                    {
                        interiorPoints.Add(point);
                    }

                }

            }

            /// <summary>
            /// Bounds are half-open: columns X to X+width-1 and rows Y to Y+length-1. A zero or
            /// negative width or length gives an empty list, which later leaves the sector with no
            /// tiles and no interior points.
            /// </summary>
            public List<Algorithms.Point> getAllPoints()
            {
                List<Algorithms.Point> points = new List<Algorithms.Point>();
                for(int wa = this.X; wa < this.X + width; wa++)
                {
                    for(int len = this.Y; len < this.Y + length; len++)
                    {
                        points.Add(new Algorithms.Point(wa, len));
                    }
                }
                return points;
            }

            /// <summary>
            /// Draws the column and the row independently with Util.getRandomInt, using the spans
            /// that start at X and Y.
            /// </summary>
            public Algorithms.Point grabAnyPoint()
            {
                return new Algorithms.Point(Util.getRandomInt(X, X + width), Util.getRandomInt(Y, Y + length));
            }

            public Algorithms.Point grabNonEdgePoint()
            {
                
                return new Algorithms.Point(Util.getRandomInt(X, X + width), Util.getRandomInt(Y, Y + length));
            }

            /// <summary>
            /// Picks a random point along one side. North fixes the row at Y and West fixes the
            /// column at X. South and East use row Y+length or column X+width, the first row or
            /// column past the rectangle. isWithinRectangle reports that point as outside, and
            /// where sectors tile the map it belongs to the neighbour.
            /// </summary>
            public Algorithms.Point grabPointOnEdge(PGPSector.Direction direction)
            {
                //directions are from the perspective of the editor, where N = the Left, S = Right, W = Top, E = Bottom
                switch (direction) {
                    case PGPSector.Direction.North: { return new Algorithms.Point(Util.getRandomInt(X, X+width), Y); }
                    case PGPSector.Direction.South: { return new Algorithms.Point(Util.getRandomInt(X,X+width), Y+length); }
                    case PGPSector.Direction.West: { return new Algorithms.Point(X, Util.getRandomInt(Y,Y+length)); }
                    case PGPSector.Direction.East: { return new Algorithms.Point(X+width, Util.getRandomInt(Y,Y+length)); }
                }
                // Any other Direction value falls through to the corner just beyond the far end of
                // the rectangle.
                return new Algorithms.Point(X + width, Y + length);
            }

            /// <summary>
            /// Half-open test that matches getAllPoints: a rectangle 5 wide at X=10 accepts columns
            /// 10 to 14 and rejects 15.
            /// </summary>
            public bool isWithinRectangle(Algorithms.Point point)
            {
                if (point.X >= X && point.Y >= Y && point.X < X + width && point.Y < Y + length)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Generation settings that can be edited in the Inspector, plus generation results. Range
        /// attributes only clamp values typed into the Inspector. Values assigned from code, as in
        /// SetMapDataFromTemplate, are stored as given.
        /// </summary>
        [System.Serializable]
        public struct MapData
        {
            #region MapSettings

            [Header("Map Settings")]
            public string mapName;
            public int mapWidth;
            [Tooltip ("Equivalent to 'Map Height' in original map editor.")]
            public int mapLength;
            public string music;
            public int victoryAura;
            public string nextScene;
            public bool saveable;
            public List<string> objectives;

            #endregion
            
            #region TerrainSettings

            [Space]
            [Header("Terrain Settings")]
            [Tooltip ("Valid range: 1 to 2.")]
            public List<TerrainType> terrain;
            [Tooltip("Valid range: 0 to 1.")]
            public List<HazardType> hazards;
            /// <summary>
            /// Each layout routine in GenerateSectors replaces this with a fresh list. Its entries
            /// are PGPSector objects that painting changes directly.
            /// </summary>
            [SerializeField]
            public List<PGPSector> sectors;
            /// <summary>
            /// Chooses which case GenerateSectors runs. SetMapDataFromTemplate does not change it.
            /// </summary>
            public SectorType sectorType;
            [Range (1, 4)]
            public int maxElevation;
            [Range(0, 10)]
            public int elevationSmoothing;
            [Range(0, 10)]
            public int hazardFrequency;
            [Range(1, 10)]
            public int hazardArea;
            
            /// <summary>
            /// Unity does not serialize multidimensional arrays, so this grid is not saved with the
            /// rest of the struct despite the Serializable attribute.
            /// </summary>
            public TileData[,] tileDataLock;

            #endregion

            #region Armies
            [Space]
            [Header("Armies")]
            [Range(2, 6)]
            public int numArmies;
            public int playerArmyID;
            [Range(1, 18)]
            public int numCharactersPlayerArmy;
            [Range(3,6)]
            [Tooltip ("This value determines the number of tiles between enemies on a critical path.")]
            public int spacingRange;
            public List<ArmyData> armyData;
            #endregion
            #region Conditions
            [Space]
            [Header("Conditions")]
            [Tooltip ("Valid range: 0 to 9.")]
            public List<string> conditions;
            #endregion

            [Space]
            [Header("Seed Tests")]
            public int seed;
            public bool seedLock;
            /// <summary>
            /// Set only by SetMapDataFromTemplate. While it is non-null, terrainString returns it
            /// instead of converting the terrain enum list. templateLoadedHazards plays the same
            /// role for hazards.
            /// </summary>
            private List<string> templateLoadedTerrain;
            private List<string> templateLoadedHazards;
            #region readonlyConverters
            /// <summary>
            /// Read-only view that is recomputed on every access. It holds enum names such as
            /// "Grass" or the names loaded from a template.
            /// </summary>
            public List<string> terrainString
            {
                get{ return convertTerrainToString(); }
            }

            public List<string> hazardsString
            {
                get { return convertHazardToString(); }
            }

            /// <summary>
            /// If a template list is present, that same list instance is returned, so a caller that
            /// edits the result edits the stored list. Otherwise a new list of enum names is built
            /// from terrain.
            /// </summary>
            private List<string> convertTerrainToString()
            {
                List<string> terrains = new List<string>();
                if(templateLoadedTerrain != null)
                {
                    terrains = templateLoadedTerrain;
                }
                else
                {
                    foreach (TerrainType terrain in terrain)
                    {
                        terrains.Add(terrain.ToString());
                    }
                }
                return terrains;
                
            }

            /// <summary>
            /// Same rule as convertTerrainToString, applied to hazards. The local list shadows the
            /// field, which is why the enum list is read through this.hazards.
            /// </summary>
            private List<string> convertHazardToString()
            {
                List<string> hazards = new List<string>();
                if (templateLoadedHazards != null)
                {
                    hazards = templateLoadedHazards;
                }
                else
                {
                    foreach (HazardType hazard in this.hazards)
                    {
                        hazards.Add(hazard.ToString());
                    }
                }
                return hazards;
            }
            /// <summary>
            /// Copies the template's map size, map parameters, terrain and hazard names and twist
            /// conditions into this struct in place. A null template leaves everything unchanged.
            /// playerArmyID is reset to 0, while sectorType, seed, seedLock, armyData, sectors and
            /// tileDataLock keep their current values.
            /// </summary>
            public void SetMapDataFromTemplate(PGPTemplate template)
            {
                if(template != null)
                {
                    mapName = "FIX";
                    mapWidth = template.mapSize.X;
                    mapLength = template.mapSize.Y;
                    // getData() is called once here, and its result supplies all the parameter
                    // fields below.
                    PGP.MapData md = template.mapParameters.getData();
                    music = md.musicTitle;
                    victoryAura = md.victoryAura;
                    nextScene = md.nextScene;
                    saveable = md.saveable;
                    objectives = md.objectives;
                    // From here on, terrainString and hazardsString report these names instead of
                    // the Inspector enum lists.
                    templateLoadedTerrain = md.terrainTypes;
                    templateLoadedHazards = md.hazardTypes;
                    maxElevation = md.maxElevation;
                    elevationSmoothing = md.elevationSmoothing;
                    hazardFrequency = md.hazardFrequency;
                    hazardArea = md.hazardArea;
                    numArmies = md.numArmies;
                    playerArmyID = 0;
                    numCharactersPlayerArmy = md.numCharactersPlayerArmy;
                    spacingRange = md.enemySpacing;
                    conditions = template.validTwists.conditions;
                }
            }

            #endregion
        }

        /// <summary>
        /// Value type that bundles one tile's terrain, hazard, entity and elevation. Copies are
        /// independent of each other.
        /// </summary>
        [System.Serializable]
        public struct TileData
        {
            public TerrainType terrain;
            public HazardType hazard;
            public ProcGenEntityType entity;
            public int elevation;

            public TileData(TerrainType terrain, HazardType hazard, ProcGenEntityType entity, int elevation)
            {
                this.terrain = terrain;
                this.hazard = hazard;
                this.entity = entity;
                this.elevation = elevation;
            }
        }

        [System.Serializable]
        public struct ArmyData
        {
            public string name;
            [Range(0, 5)]
            public int ID;
            [Range(-1, 9)]
            public int rosterRange;
            public List<int> allyIDs;
            public bool isAI;
        }

        #region Enums

        public enum TerrainType
        {
            Grass,
            Dirt,
            Sand,
            Snow,
            Cave
        }

        public enum HazardType
        {
            None,
            Water,
            Lava,
            Chasm
        }

        public enum ProcGenEntityType
        {
            GenericUnit,
            UniqueUnit,
            Object
        }

        /// <summary>
        /// Each value matches one case in GenerateSectors, which runs the corresponding layout
        /// routine.
        /// </summary>
        public enum SectorType
        {
            DoubleCornerOut,
            SingleCornerOut,
            MiddleOut,
            FourSplit,
            ThreeSplit,
            TwoSplit
        }

        #endregion

        private void Start()
        {
            mapEditor = gameObject.GetComponent<MapEditorScript>();

        }

        /// <summary>
        /// Debug regeneration, active only while debugControls is on. The "Control" virtual button
        /// must be defined in the Input Manager, or Input.GetButton throws.
        /// </summary>
        private void Update()
        {
            if(debugControls && Input.GetKeyDown(KeyCode.B) && Input.GetButton("Control"))
            {
                // The file name has to be set before Load, and rollTemplate has to run before the
                // template is read back on the next line.
                templateGenerator.loadFileName = "test2"; templateGenerator.Load(); templateGenerator.rollTemplate();
                loadedTemplate = templateGenerator.template;
                mapData.SetMapDataFromTemplate(loadedTemplate);
                // mapData has just been updated from the template, so the rebuild uses the
                // template's size and settings.
                updateMapEditor();
            }
        }

        #region Randomization Functions

        private int applyPercentRangeToValue(int value, int percentChange)
        {
            return (int)(value * (1 + (percentChange / 100d)));
        }

        /// <summary>
        /// Scales value by (100 + percentChange)% and truncates toward zero. With a map 30 wide,
        /// mapWidth * 0.5 is 15.0: a change of -10 gives 13.5, which becomes 13, and +10 gives
        /// 16.5, which becomes 16. The layout routines pass doubles, so they always use this
        /// overload.
        /// </summary>
        private int applyPercentRangeToValue(double value, int percentChange)
        {
            return (int)(value * (1 + (percentChange / 100d)));
        }

        /// <summary>
        /// Joins two sectors through one crossing. p1 is a random point on the side of a facing
        /// direction, and p2 is p1 moved by InDirectionOf. Each SectorLink gets the other as its
        /// destination, and b's link uses the inverted direction. a.rect must already be set, so a
        /// caller can link only after its rectangles are assigned.
        /// </summary>
        private void applySectorLinks(PGPSector a, PGPSector b, PGPSector.Direction direction)
        {
            Algorithms.Point p1 = a.rect.grabPointOnEdge(direction);
            Algorithms.Point p2 = p1.InDirectionOf(direction);

            SectorLink al = new SectorLink(a, p1);
            SectorLink bl = new SectorLink(b, p2);

            al.setDestination(bl, direction);
            bl.setDestination(al, PGPSector.InvertDirection(direction));
            a.sectorLinks.Add(al);
            b.sectorLinks.Add(bl);
            Debug.Log(al.debugSectorLink());
        }
        #endregion

        #region Sector Logic Routines
        /// <summary>
        /// Cuts the map into quadrants around one random split point, each half within about 10% of
        /// the middle. On a 30x20 map with both changes at -10%: sector 0 is 13x9 at (0,0), sector
        /// 1 is 17x9 at (13,0), sector 2 is 13x11 at (0,9) and sector 3 is 17x11 at (13,9).
        /// Together they cover every tile once.
        /// </summary>
        private void fillFourSplit(int mapWidth, int mapLength)
        {
            PGPSector[] sectors = new PGPSector[4];
            sectors[0] = new PGPSector("Sector 0", 0);
            sectors[1] = new PGPSector("Sector 1", 1);
            sectors[2] = new PGPSector("Sector 2", 2);
            sectors[3] = new PGPSector("Sector 3", 3);

            Rectangle[] rectangles = new Rectangle[4];

            Algorithms.Point[] dimensions = new Algorithms.Point[4];
            Algorithms.Point[] origins = new Algorithms.Point[4];

            dimensions[0] = new Algorithms.Point(applyPercentRangeToValue(mapWidth * 0.5, Util.getRandomInt(-10,10)), applyPercentRangeToValue(mapLength * 0.5, Util.getRandomInt(-10,10)));
            origins[0] = new Algorithms.Point(0, 0);

            dimensions[1] = new Algorithms.Point(mapWidth - dimensions[0].X, dimensions[0].Y);
            origins[1] = new Algorithms.Point(dimensions[0].X, 0);

            dimensions[2] = new Algorithms.Point(dimensions[0].X, mapLength - dimensions[0].Y);
            origins[2] = new Algorithms.Point(0, dimensions[0].Y);

            dimensions[3] = new Algorithms.Point(mapWidth - dimensions[0].X, mapLength - dimensions[0].Y);
            origins[3] = new Algorithms.Point(dimensions[0].X, dimensions[0].Y);

            // Sectors are added in ID order, so list position equals ID, and the loop uses each ID
            // to index the dimension and origin arrays.
            mapData.sectors = new List<PGPSector>();
            mapData.sectors.Add(sectors[0]);
            mapData.sectors.Add(sectors[1]);
            mapData.sectors.Add(sectors[2]);
            mapData.sectors.Add(sectors[3]);

            // C# forbids assigning a field of a struct through a foreach variable, so PGPSector
            // must be a reference type. Setting sector.rect therefore updates the object held in
            // mapData.sectors.
            foreach(PGPSector sector in mapData.sectors) 
            {
                rectangles[sector.ID] = new Rectangle(dimensions[sector.ID].X, dimensions[sector.ID].Y, origins[sector.ID].X, origins[sector.ID].Y, mapWidth, mapLength);
                sector.rect = rectangles[sector.ID];
                paintRectangularSector(sector);
            }
        }

        /// <summary>
        /// Picks one of two three-sector layouts at random. In the first, sector 0 is a corner
        /// block near half size, sector 2 fills the rest of those rows to its right, and sector 1
        /// spans the full width below. In the second, sector 0 is a full-width band, and the rows
        /// below are split between sector 1 on the left and sector 2 on the right.
        /// </summary>
        private void fillThreeSplit(int mapWidth, int mapLength)
        {
            PGPSector[] sectors = new PGPSector[3];
            sectors[0] = new PGPSector("Sector 0", 0);
            sectors[1] = new PGPSector("Sector 1", 1);
            sectors[2] = new PGPSector("Sector 2", 2);

            Rectangle[] rectangles = new Rectangle[3];

            Algorithms.Point[] dimensions = new Algorithms.Point[3];
            Algorithms.Point[] origins = new Algorithms.Point[3];

            //Vertical Split
            if(Util.getRandomInt(0,2) == 0)
            {
                dimensions[0] = new Algorithms.Point(applyPercentRangeToValue(mapWidth * 0.5, Util.getRandomInt(-10, 10)), applyPercentRangeToValue(mapLength * 0.5, Util.getRandomInt(-10, 10)));
                origins[0] = new Algorithms.Point(0, 0);

                dimensions[1] = new Algorithms.Point(mapWidth, mapLength - dimensions[0].Y);
                origins[1] = new Algorithms.Point(0, dimensions[0].Y);

                dimensions[2] = new Algorithms.Point(mapWidth - dimensions[0].X, dimensions[0].Y);
                origins[2] = new Algorithms.Point(dimensions[0].X, 0);
            }
            //Horizontal Split
            else
            {
                // On a 30x20 map with +10% on the length and -10% on the width: sector 0 is 30x11,
                // sector 1 is 13x9 at (0,11) and sector 2 is 17x9 at (13,11).
                dimensions[0] = new Algorithms.Point(mapWidth, applyPercentRangeToValue(mapLength * 0.5, Util.getRandomInt(-10, 10)));
                origins[0] = new Algorithms.Point(0, 0);

                dimensions[1] = new Algorithms.Point(applyPercentRangeToValue(mapWidth * 0.5, Util.getRandomInt(-10, 10)), mapLength - dimensions[0].Y);
                origins[1] = new Algorithms.Point(0, dimensions[0].Y);

                dimensions[2] = new Algorithms.Point(mapWidth - dimensions[1].X, dimensions[1].Y);
                origins[2] = new Algorithms.Point(dimensions[1].X, dimensions[0].Y);
            }

            mapData.sectors = new List<PGPSector>();
            mapData.sectors.Add(sectors[0]);
            mapData.sectors.Add(sectors[1]);
            mapData.sectors.Add(sectors[2]);


            foreach (PGPSector sector in mapData.sectors)
            {
                rectangles[sector.ID] = new Rectangle(dimensions[sector.ID].X, dimensions[sector.ID].Y, origins[sector.ID].X, origins[sector.ID].Y, mapWidth, mapLength);
                sector.rect = rectangles[sector.ID];
                paintRectangularSector(sector);
            }
        }

        /// <summary>
        /// Splits the map into two full-width bands at a row near the middle. On a 30x20 map with
        /// +10%, sector 0 is 30x11 at (0,0) and sector 1 is 30x9 at (0,11).
        /// </summary>
        private void fillTwoSplit(int mapWidth, int mapLength)
        {
            PGPSector[] sectors = new PGPSector[2];
            sectors[0] = new PGPSector("Sector 0", 0);
            sectors[1] = new PGPSector("Sector 1", 1);

            Rectangle[] rectangles = new Rectangle[2];

            Algorithms.Point[] dimensions = new Algorithms.Point[2];
            Algorithms.Point[] origins = new Algorithms.Point[2];
            dimensions[0] = new Algorithms.Point(mapWidth, applyPercentRangeToValue(mapLength * 0.5, Util.getRandomInt(-10,10)));
            origins[0] = new Algorithms.Point(0, 0);

            dimensions[1] = new Algorithms.Point(mapWidth, mapLength - dimensions[0].Y);
            origins[1] = new Algorithms.Point(0, dimensions[0].Y);

            mapData.sectors = new List<PGPSector>();
            mapData.sectors.Add(sectors[0]);
            mapData.sectors.Add(sectors[1]);


            foreach (PGPSector sector in mapData.sectors)
            {
                rectangles[sector.ID] = new Rectangle(dimensions[sector.ID].X, dimensions[sector.ID].Y, origins[sector.ID].X, origins[sector.ID].Y, mapWidth, mapLength);
                sector.rect = rectangles[sector.ID];
                paintRectangularSector(sector);
            }
            // Linking runs after the loop because applySectorLinks reads each sector's rect, which
            // the loop assigns. South from sector 0 draws p1 on row 0+11, which is sector 1's
            // first row in the example.
            applySectorLinks(sectors[0], sectors[1], PGPSector.Direction.South);
        }

        /// <summary>
        /// Puts sectors 0 and 1 in opposite corners around a random split point and sectors 2 and 3
        /// in the other two corners. Either of those two may be halved into an extra sector: 4
        /// beside 2, and 5 beside 3. The arrays have six slots, but only sectors added to
        /// mapData.sectors get a rectangle and are painted, so slots 4 and 5 are ignored when their
        /// split is off.
        /// </summary>
        private void fillDoubleCornerOut(int mapWidth, int mapLength)
        {
            PGPSector[] sectors = new PGPSector[6];
            sectors[0] = new PGPSector("Sector 0", 0); sectors[1] = new PGPSector("Sector 1", 1);
            sectors[2] = new PGPSector("Sector 2", 2); sectors[3] = new PGPSector("Sector 3", 3);
            sectors[4] = new PGPSector("Sector 4", 4); sectors[5] = new PGPSector("Sector 5", 5);

            Rectangle[] rectangles = new Rectangle[6];

            Algorithms.Point[] dimensions = new Algorithms.Point[6];
            Algorithms.Point[] origins = new Algorithms.Point[6];

            //weighted probability of creating medial sectors
            var subdivide2 = Util.getRandomInt(1, 3) == 1;
            var subdivide3 = Util.getRandomInt(1, 3) == 1;

            Debug.Log("Subdivide 2 = " + subdivide2 + ", Subdivide3 = " + subdivide3);
            mapData.sectors = new List<PGPSector>();
            mapData.sectors.Add(sectors[0]);
            mapData.sectors.Add(sectors[1]);
            mapData.sectors.Add(sectors[2]);
            mapData.sectors.Add(sectors[3]);
            // The flags decide list membership, and the later loop paints only list members.
            if (subdivide2)
            {
                mapData.sectors.Add(sectors[4]);
            }
            if (subdivide3)
            {
                mapData.sectors.Add(sectors[5]);
            }

            //Pick Seed Sectors
            var numb = Util.getRandomInt(0,4);
            Debug.Log("SEEDSECTOR1: " + numb);
            Debug.Log("SEEDSECTOR2: " + (PGPSector.Corner)numb);
            // seedS1 is used only at the corner-layout step. Northwest or Southwest mirrors the
            // columns, and any other corner keeps the origins computed below.
            var seedS1 = (PGPSector.Corner)numb;
            Debug.Log("SEEDSECTOR3: " + (PGPSector.Corner)numb);
            Debug.Log("::::" + seedS1);

            //Primary Rectangles
            dimensions[0] = new Algorithms.Point(applyPercentRangeToValue(mapWidth * 0.5, Util.getRandomInt(-10, 10)), applyPercentRangeToValue(mapLength * 0.5, Util.getRandomInt(-10, 10)));
            dimensions[1] = new Algorithms.Point(mapWidth - dimensions[0].X, mapLength - dimensions[0].Y);

            origins[0] = new Algorithms.Point(0,0);
            origins[1] = new Algorithms.Point(dimensions[0].X, dimensions[0].Y);

            // Both orientations are rolled on every run, but each matters only when its subdivide
            // flag is set.
            var o2 = (PGPSector.Orientation)Util.getRandomInt(0, 2);
            var o3 = (PGPSector.Orientation)Util.getRandomInt(0, 2);
            Debug.Log("Orientation 2 = " + o2 + ", Orientation 3 = " + o3);
            //Quad Split Case
            if (subdivide2)
            {
                // Horizontal cut, by rows: sector 2 takes about half of sector 0's length and
                // sector 4 takes the rows below. With 9 rows at 0% that is 4 rows and 5 rows.
                if (o2 == PGPSector.Orientation.Horizontal)
                {
                    dimensions[2] = new Algorithms.Point(dimensions[1].X, applyPercentRangeToValue(dimensions[0].Y * 0.5, Util.getRandomInt(-10, 10)));
                    origins[2] = new Algorithms.Point(dimensions[0].X, 0);

                    dimensions[4] = new Algorithms.Point(dimensions[1].X, dimensions[0].Y - dimensions[2].Y);
                    origins[4] = new Algorithms.Point(dimensions[0].X, dimensions[2].Y);
                }
                else if (o2 == PGPSector.Orientation.Vertical)
                {
                    // Vertical cut, by columns: 17 columns at 0% give 8 to sector 2 and 9 to
                    // sector 4, which starts at column 13+8=21.
                    dimensions[2] = new Algorithms.Point(applyPercentRangeToValue(dimensions[1].X * 0.5, Util.getRandomInt(-10, 10)), dimensions[0].Y);
                    origins[2] = new Algorithms.Point(dimensions[0].X, 0);

                    dimensions[4] = new Algorithms.Point(dimensions[1].X - dimensions[2].X, dimensions[0].Y);
                    origins[4] = new Algorithms.Point(dimensions[0].X + dimensions[2].X, 0);
                }
            }
            //One Split Case; my choice is defaulted to Vertical
            else
            {
                // Without a split, sector 2 fills the whole corner to the right of sector 0:
                // sector 1's width by sector 0's length.
                dimensions[2] = new Algorithms.Point(dimensions[1].X, dimensions[0].Y);
                origins[2] = new Algorithms.Point(dimensions[0].X, 0);
            }

            //Tri Split Case
            if (subdivide3)
            {
                // Horizontal cut, by rows: sector 3 takes about half of sector 1's length below
                // sector 0, and sector 5 takes the remaining rows under it.
                if (o3 == PGPSector.Orientation.Horizontal)
                {
                    dimensions[3] = new Algorithms.Point(dimensions[0].X, applyPercentRangeToValue(dimensions[1].Y * 0.5, Util.getRandomInt(-10, 10)));
                    origins[3] = new Algorithms.Point(0, dimensions[0].Y);

                    dimensions[5] = new Algorithms.Point(dimensions[0].X, dimensions[1].Y - dimensions[3].Y);
                    origins[5] = new Algorithms.Point(0, dimensions[0].Y + dimensions[3].Y);
                }
                else if (o3 == PGPSector.Orientation.Vertical)
                {
                    // Vertical cut, by columns: in the example, sector 0's 13 columns give 6 to
                    // sector 3 at (0,9) and 7 to sector 5, which starts at column 6.
                    dimensions[3] = new Algorithms.Point(applyPercentRangeToValue(dimensions[0].X * 0.5, Util.getRandomInt(-10, 10)), dimensions[1].Y);
                    origins[3] = new Algorithms.Point(0, dimensions[0].Y);

                    Debug.Log("Origin of S3: " + origins[3] + ":: Dimensions " + dimensions[3]);
                    dimensions[5] = new Algorithms.Point(dimensions[0].X - dimensions[3].X, dimensions[1].Y);
                    origins[5] = new Algorithms.Point(dimensions[3].X, dimensions[0].Y);
                    Debug.Log("Origin of S5: " + origins[5] + ":: Dimensions " + dimensions[5]);
                }
            }
            //One Split Case; my choice is defaulted to horizontal.
            else
            {
                // Without a split, sector 3 fills the bottom-left corner: sector 0's width by
                // sector 1's length.
                dimensions[3] = new Algorithms.Point(dimensions[0].X, dimensions[1].Y);
                origins[3] = new Algorithms.Point(0, dimensions[0].Y);
            }

            //Corner Layouts
            if (seedS1 == PGPSector.Corner.Northwest || seedS1 == PGPSector.Corner.Southwest)
            {
                origins[0] = new Algorithms.Point(mapWidth - dimensions[0].X, 0);   //Sector1
                origins[1] = new Algorithms.Point(0, dimensions[0].Y);  //Sector2
                origins[2] = new Algorithms.Point(0, 0);    //Sector3

                // Sector 4 follows sector 2 to its new origin: below it after a row cut, to its
                // right after a column cut.
                if (subdivide2)
                {
                    if(o2 == PGPSector.Orientation.Horizontal)
                        origins[4] = origins[2] + new Algorithms.Point(0, dimensions[2].Y);
                    else if(o2 == PGPSector.Orientation.Vertical)
                        origins[4] = origins[2] + new Algorithms.Point(dimensions[2].X, 0);
                }

                // Sectors 3 and 5 are anchored to the bottom-right instead. After a row cut,
                // sector 3 starts at mapLength minus both lengths, which equals sector 0's length,
                // and sector 5 sits directly below it.
                if (subdivide3)
                {
                    if (o3 == PGPSector.Orientation.Horizontal)
                    {
                        origins[3] = new Algorithms.Point(mapWidth - dimensions[3].X, mapLength - dimensions[3].Y - dimensions[5].Y);
                        origins[5] = origins[3] + new Algorithms.Point(0, dimensions[3].Y);
                    }
                    else if (o3 == PGPSector.Orientation.Vertical)
                    {
                        origins[3] = new Algorithms.Point(mapWidth - dimensions[3].X - dimensions[5].X, mapLength - dimensions[3].Y);
                        origins[5] = origins[3] + new Algorithms.Point(dimensions[3].X, 0);
                    }
                }
                else
                {
                    // The unsplit sector 3 moves to the bottom-right corner, at (17,9) in the
                    // example.
                    origins[3] = new Algorithms.Point(mapWidth - dimensions[3].X, mapLength - dimensions[3].Y);
                }
            }

            PGPPathCarver pc = new PGPPathCarver();
            pc.setMapSize(mapWidth, mapLength);

            //populate rectangles, paint the sectors, add POIs

            foreach (PGPSector sector in mapData.sectors)
            {
                // sector.ID indexes the six-slot arrays, so if sector 4 is skipped, sector 5 still
                // reads slot 5.
                rectangles[sector.ID] = new Rectangle(dimensions[sector.ID].X, dimensions[sector.ID].Y, origins[sector.ID].X, origins[sector.ID].Y, mapWidth, mapLength);
                sector.rect = rectangles[sector.ID];
                paintRectangularSector(sector);
            }
        }

        /// <summary>
        /// Lays out five sectors: sector 0 at (0,0), sector 1 filling the rest of those rows to its
        /// right, and the remaining rows split left to right among sectors 2, 3 and 4. On a 30x20
        /// map with every change at 0%: sector 0 is 15x12, sector 1 is 15x12 at (15,0), sectors 2
        /// and 3 are 9x8 at (0,12) and (9,12), and sector 4 takes the last 12 columns at (18,12).
        /// </summary>
        private void fillSingleCornerOutSectors(int mapWidth, int mapLength)
        {
            //Dimensions defined by random percentages
            PGPSector Sector0 = new PGPSector("Sector 0", 0);
            PGPSector Sector1 = new PGPSector("Sector 1", 1);
            PGPSector Sector2 = new PGPSector("Sector 2", 2);  
            PGPSector Sector3 = new PGPSector("Sector 3", 3);
            PGPSector Sector4 = new PGPSector("Sector 4", 4);

            // The list must hold these sectors in ID order before painting, because the
            // paintRectangularSector overload used below indexes mapData.sectors by ID.
            mapData.sectors = new List<PGPSector>();
            mapData.sectors.Add(Sector0);
            mapData.sectors.Add(Sector1);
            mapData.sectors.Add(Sector2);
            mapData.sectors.Add(Sector3);
            mapData.sectors.Add(Sector4);

            PGPSector.Direction side = (PGPSector.Direction)Util.getRandomInt(0,5);

            var viableWidthSector0 = applyPercentRangeToValue(mapWidth * 0.5, Util.getRandomInt(-20, 20));
            var viableLengthSector0 = applyPercentRangeToValue(mapLength * 0.6, Util.getRandomInt(-10, 10));

            var viableWidthSector2 = applyPercentRangeToValue(mapWidth * 0.33, Util.getRandomInt(-20, 20));
            // The widths of sectors 2 and 3 each vary by up to 20% around a third of the map, so
            // together they take at most about 79% of the width. On a map 30 wide, both at +20%
            // give 11 each and leave 8 for sector 4.
            var viableWidthSector3 = applyPercentRangeToValue(mapWidth * 0.33, Util.getRandomInt(-20, 20));
            switch (side)
            {
                case PGPSector.Direction.North:break;

                case PGPSector.Direction.East:break;

                case PGPSector.Direction.West:break;

                case PGPSector.Direction.South:break;
            }

            Debug.Log("\n<color=red>Sector 0 size: " + viableWidthSector0 + "," + viableLengthSector0 + "\n" + "Sector 2,3 width: " + viableWidthSector2 + "," + viableWidthSector3 + "</color> \n");

            //SECTOR 0 GROUND ZERO AND THEREFORE TEST RUN
            Rectangle rect0 = new Rectangle(viableWidthSector0, viableLengthSector0, 0, 0, mapWidth, mapLength);
            Rectangle rect1 = new Rectangle(mapWidth - rect0.width, rect0.length, rect0.width, 0, mapWidth, mapLength);
            Rectangle rect2 = new Rectangle(viableWidthSector2, mapLength - rect0.length, 0, rect0.length, mapWidth, mapLength);
            Rectangle rect3 = new Rectangle(viableWidthSector3, rect2.length, rect2.width, rect0.length, mapWidth, mapLength);
            Rectangle rect4 = new Rectangle(mapWidth - rect2.width - rect3.width, rect2.length, rect2.width + rect3.width, rect0.length, mapWidth, mapLength);

            // Unlike the other layouts, which set sector.rect first, this one passes each
            // rectangle separately with the sector's ID.
            paintRectangularSector(0, rect0);
            paintRectangularSector(1, rect1);
            paintRectangularSector(2, rect2);
            paintRectangularSector(3, rect3);
            paintRectangularSector(4, rect4);
        }

        /// <summary>
        /// Paints the sector with the given ID. setSector is reached through Find, but every later
        /// step indexes mapData.sectors[sectorID], so list position must equal ID. The point of
        /// interest comes from the sector's rect, so setSector must store the given rectangle
        /// there. Unlike the PGPSector overload, this one does not report pod unit positions as
        /// enemy spawns.
        /// </summary>
        private void paintRectangularSector(int sectorID, Rectangle rect)
        {
            List<TerrainTileMapEditorScript> scripts = new List<TerrainTileMapEditorScript>();
            foreach(Algorithms.Point point in rect.allPoints)
            {
                // GetTileObjects is indexed by row-major tile ID, so every point must lie on the
                // map.
                scripts.Add(mapEditor.GetTileObjects()[ConvertCoordinateToTileID(point.X, point.Y)].GetComponent<TerrainTileMapEditorScript>());
            }

            mapData.sectors.Find(s => s.ID == sectorID).setSector(scripts, rect, PGPSector.SectorTopologyType.Plains, PGPSector.SectorTwistType.SpaceBonus);

            debugger.AddSector(mapData.sectors[sectorID], mapEditor);

            mapData.sectors[sectorID].POI = identifyPOIfromSector(mapData.sectors[sectorID].rect.interiorPoints);
            TerrainTileMapEditorScript POItile = mapEditor.GetTileScript(ConvertCoordinateToTileID(mapData.sectors[sectorID].POI.X, mapData.sectors[sectorID].POI.Y));
            mapData.sectors[sectorID].POItile = POItile;
            debugger.AddPOI(POItile);
            debugger.AddPlayerSpawnPoint(POItile);

            mapData.sectors[sectorID].pod = new PGPPod();
            mapData.sectors[sectorID].pod.initialize(Util.getRandomInt(0, 6), mapData.sectors[sectorID].POI, 2, mapData.sectors[sectorID], PGPPod.SpacingType.Loose);
        }

        /// <summary>
        /// Paints a sector whose rect is already set; the split and double-corner layouts use this
        /// overload. It passes the tile scripts of every point to setSector and reports the sector
        /// to the debugger. It then picks a point of interest among the interior points and marks
        /// that tile as both a POI and a player spawn. Finally it creates a pod there and reports
        /// each pod unit position as an enemy spawn.
        /// </summary>
        private void paintRectangularSector(PGPSector sector)
        {
            List<TerrainTileMapEditorScript> scripts = new List<TerrainTileMapEditorScript>();
            foreach (Algorithms.Point point in sector.rect.allPoints)
            {
                // An x past the last column spills into the next row's ID. With a width of 30,
                // (30,0) fetches the tile at (0,1).
                scripts.Add(mapEditor.GetTileObjects()[ConvertCoordinateToTileID(point.X, point.Y)].GetComponent<TerrainTileMapEditorScript>());
            }

            sector.setSector(scripts, sector.rect, PGPSector.SectorTopologyType.Plains, PGPSector.SectorTwistType.SpaceBonus);

            debugger.AddSector(sector, mapEditor);

            // If the interior is empty, as for a rectangle that lies wholly on the map border or
            // has zero size, identifyPOIfromSector logs and returns a default-constructed point.
            sector.POI = identifyPOIfromSector(sector.rect.interiorPoints);
            TerrainTileMapEditorScript POItile = mapEditor.GetTileScript(ConvertCoordinateToTileID(sector.POI.X, sector.POI.Y));
            sector.POItile = POItile;
            debugger.AddPOI(POItile);
            debugger.AddPlayerSpawnPoint(POItile);

            sector.pod = new PGPPod();
            sector.pod.initialize(Util.getRandomInt(0, 6), sector.POI, 2, sector, PGPPod.SpacingType.Loose);
            // unitPositions and armyID are read right after initialize, so the spawn points come
            // from the pod set up on the line above.
            foreach(Algorithms.Point pt in sector.pod.unitPositions)
            {
                debugger.AddEnemySpawnPoint(ConvertCoordinateToTileScript(pt.X, pt.Y), sector.pod.armyID, sector.ID);
            }
        }

        /// <summary>
        /// Returns one element chosen by a random index. An empty list is reported through
        /// Debug.Log and answered with a default-constructed point instead of an exception.
        /// </summary>
        private Algorithms.Point identifyPOIfromSector(List<Algorithms.Point> tiles)
        {
            if(tiles.Count > 0)
            {
                return tiles[Util.getRandomInt(0, tiles.Count)];
            }
            Debug.Log("ProcGenPlus: tried passing a sector without tiles to function 'identifyPOIfromSector()'");
            return new Algorithms.Point();
        }

        #region Transformation Logic Routines

        private void initializeMapDimensions(int mapWidth, int mapLength)
        {
            mapData.tileDataLock = new TileData[mapWidth, mapLength];
        }

        private void fillMiddleOutSectors()
        {
        }

        #endregion

        #region Helper Functions

        private bool isWithinRange(int value, int minimum, int maximum)
        {
            if (value >= minimum && value <= maximum)
            {
                return true;
            }
            return false;
        }

        #endregion
        #endregion

        #region Interface
        /// <summary>
        /// Runs one layout routine on the current map size, which is read from mapData when the
        /// call is made. Layout routines assign a fresh mapData.sectors, so the previous run's
        /// sectors are dropped from it.
        /// </summary>
        public void GenerateSectors(SectorType sectorSetting)
        {
            switch (sectorSetting)
            {
                case SectorType.DoubleCornerOut: { fillDoubleCornerOut(mapData.mapWidth, mapData.mapLength); break; }
                case SectorType.SingleCornerOut: { fillSingleCornerOutSectors(mapData.mapWidth, mapData.mapLength); break; }
                case SectorType.MiddleOut: { fillMiddleOutSectors(); break; }
                case SectorType.FourSplit: { fillFourSplit(mapData.mapWidth, mapData.mapLength); break; }
                case SectorType.ThreeSplit: { fillThreeSplit(mapData.mapWidth, mapData.mapLength); break; }
                case SectorType.TwoSplit: {fillTwoSplit(mapData.mapWidth, mapData.mapLength); break;}
            }
        }

        //Converts the x,y coordinate into one index
        public int ConvertCoordinateToTileID(int x, int y)
        {
            // Row-major order: y selects a row of mapWidth tiles and x a column. With mapWidth 30,
            // (4,2) gives 64.
            return y * mapData.mapWidth + x;    //strict assumption of equal square maps
        }

        /// <summary>
        /// Inverse of ConvertCoordinateToTileID for IDs from 0 to mapWidth*mapLength-1. mapWidth
        /// must be non-zero, or the division throws.
        /// </summary>
        public Algorithms.Point ConvertTileIDToCoordinate(int ID)
        {
            // This returns (ID % mapWidth, ID / mapWidth), which is (column, row). That matches
            // the (x, y) order ConvertCoordinateToTileID takes. With width 10, ID 23 gives (3,2).
            return new Algorithms.Point(ID % mapData.mapWidth, ID / mapData.mapWidth); //strict assumption of equal square maps
        }

        /// <summary>
        /// Computes the same row-major index as ConvertCoordinateToTileID and fetches the
        /// TerrainTileMapEditorScript that painting passes to the debugger.
        /// </summary>
        public TerrainTileMapEditorScript ConvertCoordinateToTileScript(int x, int y)
        {
            return mapEditor.GetTileObjects()[y * mapData.mapWidth + x].GetComponent<TerrainTileMapEditorScript>();
        }

        private LoadedCharacter procGenCharacter(ProcGenEntityType type, string loadID)
        {
            LoadedCharacter loadedCharacter = null;

            if (type == ProcGenEntityType.GenericUnit)
            {
                // Expected format after "Generate:" is class/name/species/gender/faction, followed by
                // optional level, carry field, and salary multiplier and variance. Fewer than five fields throws on
                // indexing.
                List<string> splitLoadID = Util.splitString(loadID.Replace("Generate:", ""), '/');
                DialogueInfo di = new DialogueInfo();   //this is necessary because processText() uses the data from DialogueInfo for substitutions, which we will not be needing here.
                string forceClass = Util.processText(splitLoadID[0], di, false, new List<LoadedCharacter>(), false);
                string forceName = splitLoadID[1];
                string forceSpecies = splitLoadID[2];
                string forceGender = splitLoadID[3];
                string forceFaction = splitLoadID[4];
                if (forceClass == "RANDOM")
                {
                    forceClass = Util.pickClassAtRandom(forceSpecies, new List<string>());
                }
                string charLevelStr = "";   //Optional
                int charLevel = 1;
                if (splitLoadID.Count > 5)
                {
                    charLevelStr = splitLoadID[5];
                }
                forceName = forceName.Replace("|", "/");
                if (!forceName.Contains("/"))
                {
                    forceName += "/";
                }
                intRng charLevelRange = new intRng(0, 0);
                if (charLevelRange.Parse(charLevelStr))
                {
                    charLevel = charLevelRange.ChooseFromRange();
                }
                Logger.Log("   charLevelStr is " + charLevelStr + ", which has resulted in charLevel = " + charLevel);
                bool generateInv = false;
                string generateInvMaterials = "";
                int generateInvQuality = 0;
                //optional arguments
                if (splitLoadID.Count > 6)
                {
                    // The carry field is checked case-insensitively for "true". Its '|'-separated
                    // parts then carry the inventory materials (with ':' standing for '/') and a quality
                    // range. generateInv is set to true in that case.
                    if (Util.decapitalizeString(splitLoadID[6]).Contains("true"))
                    {
                        generateInv = true;
                        List<string> splitGenerateInv = Util.splitString(splitLoadID[6], '|');
                        if (splitGenerateInv.Count > 1)
                        {
                            generateInvMaterials = splitGenerateInv[1].Replace(":", "/");
                        }
                        if (splitGenerateInv.Count > 2)
                        {
                            intRng invQualityRange = new intRng(0, 0);
                            if (invQualityRange.Parse(splitGenerateInv[2]))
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
                int salaryPercentageMultiplier = 0;
                if (splitLoadID.Count > 7)
                {
                    // If parsing fails, TryParse writes 0, so a malformed number becomes 0.
                    Int32.TryParse(splitLoadID[7], out salaryPercentageMultiplier);
                }
                int salaryVariance = 0;
                if (splitLoadID.Count > 8)
                {
                    Int32.TryParse(splitLoadID[8], out salaryVariance);
                }
                loadedCharacter = mapEditor.charGenerator.generateGeneric(forceName, forceGender, forceFaction, forceClass, forceSpecies, "", generateInv, generateInvMaterials, generateInvQuality, "", "", charLevel, salaryPercentageMultiplier, salaryVariance);
            }
            else if (type == ProcGenEntityType.UniqueUnit)
            {
                // Unique format: class/name/species/gender/faction/level, with the same
                // optional trailing fields. All six leading fields are required here.
                List<string> splitLoadID = Util.splitString(loadID.Replace("Unique:", ""), '/');
                string forceClass = null;
                if (splitLoadID[0] != null)
                {
                    DialogueInfo di = new DialogueInfo();   //this is necessary because processText() uses the data from DialogueInfo for substitutions, which we will not be needing here.
                    forceClass = Util.processText(splitLoadID[0], di, false, new List<LoadedCharacter>(), false);
                }
                string forceName = splitLoadID[1];
                string forceSpecies = splitLoadID[2];
                string forceGender = splitLoadID[3];
                string forceFaction = splitLoadID[4];
                string charLevelStr = splitLoadID[5];
                int charLevel = 0;
                forceName = forceName.Replace("|", "/");
                if (!forceName.Contains("/"))
                {
                    forceName += "/";
                }
                if (charLevelStr.Contains("-"))
                {
                    string[] unitRange = charLevelStr.Split(new char[] { '-' });
                    charLevel = UnityEngine.Random.Range(Int32.Parse(unitRange[0]), Int32.Parse(unitRange[1]));
                }
                else
                {
                    Int32.TryParse(charLevelStr, out charLevel);
                }
                Logger.Log("   charLevelStr is " + charLevelStr + ", which has resulted in charLevel = " + charLevel);
                bool generateInv = false;
                string generateInvMaterials = "";
                int generateInvQuality = 0;
                //optional arguments
                if (splitLoadID.Count > 6)
                {
                    if (Util.decapitalizeString(splitLoadID[6]).Contains("true"))
                    {
                        generateInv = true;
                        List<string> splitGenerateInv = Util.splitString(splitLoadID[6], '|');
                        if (splitGenerateInv.Count > 1)
                        {
                            generateInvMaterials = splitGenerateInv[1].Replace(":", "/");
                        }
                        if (splitGenerateInv.Count > 2)
                        {
                            intRng invQualityRange = new intRng(0, 0);
                            if (invQualityRange.Parse(splitGenerateInv[2]))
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
                int salaryPercentageMultiplier = 0;
                if (splitLoadID.Count > 7)
                {
                    Int32.TryParse(splitLoadID[7], out salaryPercentageMultiplier);
                }
                int salaryVariance = 0;
                if (splitLoadID.Count > 8)
                {
                    Int32.TryParse(splitLoadID[8], out salaryVariance);
                }
                Logger.Log("   generating unique unit; forceClass = " + forceClass + ", forceName = " + forceName + ", level " + charLevel);
                loadedCharacter = mapEditor.charGenerator.generateChar(null, charLevel, charLevel, forceClass, forceName, forceGender, generateInv, generateInvMaterials, generateInvQuality, "", "", salaryPercentageMultiplier, salaryVariance, null, null);   //this returns the LoadedCharacter...
            }
            return loadedCharacter;
        }

        #endregion
        /// <summary>
        /// Full regeneration pass, also run by the debug shortcut. The debugger is cleared first so
        /// markers from the previous map go away, and then a new seed is recorded. The editor is
        /// rebuilt before sectors are generated, because painting reads its tile objects. The
        /// editor receives its copy of mapData before GenerateSectors assigns a new sector list, so
        /// that list is not in the editor's copy.
        /// </summary>
        public void updateMapEditor()
        {
            debugger.Reset();
            assignSeed();
            mapEditor.updateMapEditorProcGen(mapData);
            GenerateSectors(mapData.sectorType);    //The concern is that the copy of map data is what is being passed. Can't seem to change its state.
            if (debugVisualizationOn)
            {
                // Layers are enabled last, so they include every sector, POI and spawn point added
                // during painting.
                debugger.EnableAllLayers(mapData.mapWidth, mapData.mapLength, mapEditor);
            }
        }

        /// <summary>
        /// Asks Util for a new seed and stores the value Util then reports, so mapData.seed holds
        /// the seed in effect after this call. seedLock is not read here.
        /// </summary>
        public void assignSeed()
        {
            Util.generateSeed();
            mapData.seed = Util.getSeed();   //Seed to be used for all functions in this class.
        }

        /// <summary>
        /// Parses the decimal digits at positions firstDigit to lastDigit, 1-based and inclusive.
        /// For seed 483920 with 2 and 4 it reads "839" and returns 839. Leading zeros vanish, so
        /// "07" returns 7. For a negative seed, position 1 is the minus sign. Positions past the
        /// end throw IndexOutOfRangeException, and a firstDigit greater than lastDigit leaves an
        /// empty string that int.Parse rejects.
        /// </summary>
        public int selectIntFromSeed(int seed, int firstDigit, int lastDigit)
        {
            int val = -1;
            string seedString = seed.ToString();
            char[] digits = seedString.ToCharArray();
            string selectedNum = "";
            for (int i = firstDigit - 1; i <= lastDigit - 1; i++)
            {
                selectedNum += digits[i];
            }
            val = int.Parse(selectedNum);
            Debug.Log("Original seed=" + seed.ToString() + " || original string=" + seedString + " || new string=" + selectedNum);
            return val;
        }
    }
}
