/*
 * Builds a square grid view in Unity UI. Start reads the terrain anchor's width and divides it by
 * the tile count on each axis to get the spacing. It then fills the coordinate and terrain anchors
 * with prefab instances placed at that spacing. Each generator first passes its anchor's transform
 * to ChildManager.DeleteChildren; the sector and critical-path generators do nothing else. Rows
 * run downward, so Y positions are negative.
 */
using UnityEngine;

namespace Deprecated
{
    public class PGPD_MapVisualization : MonoBehaviour
    {
        /// <summary>
        /// Default only; Start replaces it with the terrain anchor's RectTransform width, cast to
        /// int.
        /// </summary>
        private int anchorSize = 320;

        //total number of tiles wide and high
        private int mapSizeX = 12;
        private int mapSizeY = 12;

        //the pixel gaps
        private int gapSizeX = 10;
        private int gapSizeY = 10;

        private int[,] tiles;
        private PGPD_Tile[,] tileHUD;

        [SerializeField]
        private GameObject TerrainAnchor;
        [SerializeField]
        private GameObject SectorAnchor;
        [SerializeField]
        private GameObject CriticalPathAnchor;
        [SerializeField]
        private GameObject CoordinatesAnchor;

        [SerializeField]
        private GameObject TilePrefab;
        [SerializeField]
        private GameObject SectorPrefab;
        [SerializeField]
        private GameObject PathPrefab;
        [SerializeField]
        private GameObject CoordinatePrefab;

        public void Start()
        {
            //get the anchor widths so we can use them to scale tiles
            anchorSize = (int)TerrainAnchor.GetComponent<RectTransform>().sizeDelta.x;

            //find out how far apart each tile will be, based on map size
            gapSizeX = anchorSize / mapSizeX;
            // Integer division drops the remainder: a 320-wide anchor over 12 tiles gives 26,
            // leaving 8 units past the last column. Both axes use the same anchor width, and a map
            // size of zero would throw DivideByZeroException.
            gapSizeY = anchorSize / mapSizeY;

            // These calls must come after the gap calculation, because the generators position
            // their children with gapSizeX and gapSizeY.
            GenerateCoordinates();
            GenerateTiles();
            GenerateSectors();
            GenerateCriticalPaths();
        }

        public void GenerateCoordinates()
        {
            ChildManager.DeleteChildren(CoordinatesAnchor.transform);

            for (int x = 0; x < mapSizeX; x++)
            {
                GameObject tile = Instantiate(CoordinatePrefab, CoordinatesAnchor.transform);
                tile.name = "X" + x.ToString();
                // Column labels are shifted 20 units right at a fixed height of -5; with a gap of
                // 26, label 2 lands at x 72.
                tile.transform.localPosition = new Vector3(20 + (gapSizeX * x), -5);
                tile.GetComponent<TMPro.TextMeshProUGUI>().text = x.ToString();
            }

            for (int y = 0; y < mapSizeY; y++)
            {
                GameObject tile = Instantiate(CoordinatePrefab, CoordinatesAnchor.transform);
                tile.name = "Y" + y.ToString();
                // Row labels stay at x 5 and step downward; with a gap of 26, label 3 sits at y
                // -93.
                tile.transform.localPosition = new Vector3(5, -15 - (gapSizeY * y));
                tile.GetComponent<TMPro.TextMeshProUGUI>().text = y.ToString();
            }
        }

        public void GenerateTiles()
        {
            ChildManager.DeleteChildren(TerrainAnchor.transform);

            for (int x = 0; x < mapSizeX; x++)
            {
                for (int y = 0; y < mapSizeY; y++)
                {
                    GameObject tile = Instantiate(TilePrefab, TerrainAnchor.transform);
                    tile.name = string.Format("Tile < {0},{1} >", x, y);
                    // Tile (x, y) goes to (gap*x, -gap*y), so with a gap of 26, tile (2,3) is at
                    // (52, -78).
                    tile.transform.localPosition = new Vector3(gapSizeX * x, 0 - (gapSizeY * y));
                }
            }
        }

        public void GenerateSectors()
        {
            ChildManager.DeleteChildren(SectorAnchor.transform);
        }

        public void GenerateCriticalPaths()
        {
            ChildManager.DeleteChildren(CriticalPathAnchor.transform);
        }

        public void Update()
        {
        }
    }
}
