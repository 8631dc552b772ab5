/*
 * Keeps one sector's display values on a scene object. SetDebugData overwrites them, derives the
 * tile total and renames the object to match.
 */
using UnityEngine;
using Algorithms;

namespace PGP
{
    public class DebugSectorHolder : MonoBehaviour
    {
        public string sectorName = "Debug Sector";
        public int sectorWidth = 1;
        public int sectorLength = 1;
        public int sectorTotalTiles = 1;
        public GameObject sectorTilePrefab;
        public Point sectorOrigin;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void SetDebugData(string name, int width, int length, Point origin)
        {
            sectorName = name;
            sectorWidth = width;
            sectorLength = length;
            // The total is computed, not passed in: width 3 and length 4 give 12. The int product
            // wraps on overflow in the default unchecked context.
            sectorTotalTiles = width * length;
            sectorOrigin = origin;

            // The scene object's name follows sectorName, so each call also relabels it in the
            // hierarchy.
            gameObject.name = sectorName;
        }
    }
}
