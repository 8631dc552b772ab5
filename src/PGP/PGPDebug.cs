/*
 * Builds marker objects in the scene that show generation results on separate layers: sectors,
 * points of interest, player spawns, enemy spawns, critical paths and others. Each layer has a
 * pivot object, and that layer's markers are instantiated as its children, so showing, hiding or
 * clearing a layer works on the pivot. Start resolves any unassigned pivots by child name, so it
 * must run before any Add method uses them. Each marker sits at its tile's position, raised by a
 * base height plus a height set for its layer.
 */
using UnityEngine;
using Algorithms;

namespace PGP
{
    /// <summary>
    /// Displays debug information for the procedural terrain generation algorithm.
    /// </summary>
    public class PGPDebug : MonoBehaviour
    {
        /// <summary>
        /// One parent object per LayerType, in enum order. Setting a pivot inactive hides every
        /// marker under it.
        /// </summary>
        public GameObject[] pivots = new GameObject[6];
        // Collect the valid prefabs that have been added in the editor
        public GameObject[] prefabs = new GameObject[6];

        /// <summary>
        /// Each value is an index into pivots, prefabs, prefabOffsets and backUpPivotNames. Other
        /// is the last value, so (int)Other + 1 gives the six layers that the loops walk.
        /// </summary>
        public enum LayerType { Sector, PointOfInterest, PlayerSpawn, EnemySpawn, CriticalPath, Other };
        [Header("Enabled Layers")]
        public bool enableSectors;
        public bool enablePointsOfInterest;
        public bool enablePlayerSpawns;
        public bool enableEnemySpawns; 
        public bool enableCriticalPaths;
        public bool enableOthers;

        private Vector3 debugLayerOffset = new Vector3(0f, 4f, 0f);

        /// <summary>
        /// Height added to every marker, whatever its layer.
        /// </summary>
        [Range(0.01f, 3f)] public float basePrefabOffset = 1.0f;
        /// <summary>
        /// Extra height per layer, indexed by LayerType. Points of interest, enemy spawns and
        /// others get 0.4, so they sit higher than sector tiles.
        /// </summary>
        Vector3[] prefabOffsets =
        {
                    new Vector3(0f, 0, 0f),
                    new Vector3(0f, 0.1f, 0f),
                    new Vector3(0f, 0.4f, 0f),
                    new Vector3(0f, 0.4f, 0f),
                    new Vector3(0f, 0.1f, 0f),
                    new Vector3(0f, 0.4f, 0f)
                };


        // Incase no prefabs are defined in the editor, these are our backups.
        private string[] backUpPivotNames = { "Sectors", "Points of Interest", "Player Spawns", "Enemy Spawns", "Critical Paths", "Other" };

        /// <summary>
        /// Fills each pivot slot left empty in the editor with the child whose name sits at the
        /// same index in backUpPivotNames.
        /// </summary>
        private void Start()
        {
            // If no assets for the pivots were set in the engine, default to find the hardcoded names
            for (int i = 0; i < (int)LayerType.Other + 1; i++)
            {
                if (pivots[i] == null)
                {
                    // A child with this exact name must exist under this object, otherwise reading
                    // gameObject fails.
                    pivots[i] = transform.Find(backUpPivotNames[i]).gameObject;
                }
                // We keep these objects active at all times because if they're not active, Unity stops serializing the child tiles.
                pivots[i].SetActive(true);
            }
        }
        /// <summary>
        /// Sums the base height and the layer's own height. With basePrefabOffset 1.0 and
        /// LayerType.PointOfInterest, this gives 1.0 + 0.4 = (0, 1.4, 0).
        /// </summary>
        private Vector3 getPrefabOffset(LayerType type)
        {
            return new Vector3(0, basePrefabOffset, 0) + prefabOffsets[(int)type];
        }

        private void Update()
        {

        }

        /// <summary>
        /// Copies the six enable flags onto their pivots, so changes to the flags show only after
        /// this call.
        /// </summary>
        public void RefreshDebugLayers()
        {
            pivots[(int)LayerType.Sector].SetActive(enableSectors);
            pivots[(int)LayerType.PointOfInterest].SetActive(enablePointsOfInterest);
            pivots[(int)LayerType.PlayerSpawn].SetActive(enablePlayerSpawns);
            pivots[(int)LayerType.EnemySpawn].SetActive(enableEnemySpawns);
            pivots[(int)LayerType.CriticalPath].SetActive(enableCriticalPaths);
            pivots[(int)LayerType.Other].SetActive(enableOthers);
        }

        /// <summary>
        /// Clears the markers from all six layers but keeps the pivots themselves.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < (int)LayerType.Other + 1; i++)
            {
                ChildManager.DeleteChildren(pivots[i].transform);
            }
        }

        /// <summary>
        /// Creates one sector holder at the world origin and labels it with the sector's ID, size
        /// and rect corner. It then puts a coloured tile marker above each tile of the sector,
        /// parented to that holder.
        /// </summary>
        public void AddSector(PGPSector sector, MapEditorScript mapEditor)
        {
            GameObject currentSector = Instantiate(prefabs[(int)LayerType.Sector], Vector3.zero, Quaternion.identity, pivots[(int)LayerType.Sector].transform);
            currentSector.GetComponent<DebugSectorHolder>().SetDebugData("Sector " + sector.getID().ToString(),
                sector.getWidth(), sector.getLength(), new Point(sector.rect.X, sector.rect.Y));

            foreach (TerrainTileMapEditorScript tile in sector.tiles)
            {
                // The tile prefab comes from the sector prefab's DebugSectorHolder, so the sector
                // prefab must carry that component.
                GameObject newSectorTile = Instantiate(currentSector.GetComponent<DebugSectorHolder>().sectorTilePrefab,
                    tile.transform.position + getPrefabOffset(LayerType.Sector), Quaternion.identity, currentSector.transform);
                // Reading material gives this renderer its own material, so setting the colour
                // changes this one tile and leaves the shared prefab material as it is.
                newSectorTile.GetComponent<Renderer>().material.SetColor("_Color", tile.sectorColor);
                newSectorTile.name = "[S" + sector.getID().ToString() + "] < " + tile.getTileNum().ToString() + " >";
            }
        }

        public  void AddPOI(TerrainTileMapEditorScript tile)
        {
            GameObject newPOI = Instantiate(prefabs[(int)LayerType.PointOfInterest],
                tile.transform.position + getPrefabOffset(LayerType.PointOfInterest), Quaternion.identity, pivots[(int)LayerType.PointOfInterest].transform);
        }

        public void AddPlayerSpawnPoint(TerrainTileMapEditorScript tile)
        {
            GameObject newPlayerSpawn = Instantiate(prefabs[(int)LayerType.PlayerSpawn],
                tile.transform.position + getPrefabOffset(LayerType.PlayerSpawn), Quaternion.identity, pivots[(int)LayerType.PlayerSpawn].transform);
        }

        /// <summary>
        /// Names the marker after its army and sector, for example "Enemy (Army 2, Sector 5)". The
        /// enemy spawn prefab must carry a DebugEnemyHolder.
        /// </summary>
        public void AddEnemySpawnPoint(TerrainTileMapEditorScript tile, int armyID, int sector)
        {
            GameObject newPlayerSpawn = Instantiate(prefabs[(int)LayerType.EnemySpawn],
                tile.transform.position + getPrefabOffset(LayerType.EnemySpawn), Quaternion.identity, pivots[(int)LayerType.EnemySpawn].transform);
            newPlayerSpawn.name = "Enemy (Army " + armyID.ToString() + ", Sector " + sector.ToString() + ")";

            newPlayerSpawn.GetComponent<DebugEnemyHolder>().setData(armyID, sector);
        }

        public void AddCriticalPath(TerrainTileMapEditorScript tile)
        {
            GameObject newPlayerSpawn = Instantiate(prefabs[(int)LayerType.CriticalPath],
                tile.transform.position + getPrefabOffset(LayerType.CriticalPath), Quaternion.identity, pivots[(int)LayerType.CriticalPath].transform);
        }

        public void AddOther(TerrainTileMapEditorScript tile)
        {
            GameObject newPlayerSpawn = Instantiate(prefabs[(int)LayerType.Other],
                tile.transform.position + getPrefabOffset(LayerType.Other), Quaternion.identity, pivots[(int)LayerType.Other].transform);
        }

        public void SpawnAll()
        {
        }

        /// <summary>
        /// Turns on all six pivots directly and leaves the enable flags as they are, so a later
        /// RefreshDebugLayers brings back the flag settings.
        /// </summary>
        public void EnableAllLayers(int width, int length, MapEditorScript mapEditor)
        {
            for (int i = 0; i < 6; i++)
            {
                pivots[i].SetActive(true);
            }
        }
    }
}
