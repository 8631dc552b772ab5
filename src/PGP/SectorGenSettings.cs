/*
 * Holds a nested struct with a constant minimum volume that a twist needs to spawn.
 */
using UnityEngine;

namespace PGP
{
    public class SectorGenSettings
    {

        public struct DoubleCornerOutSettings
        {
            public const int minimumVolumeToSpawnTwist = 6;
            
        }
    }
}
