/*
 * Shares one static System.Random across all instances; setSeed takes effect only after
 * setRandomSeed rebuilds it.
 */
using UnityEngine;

namespace Deprecated
{
    public class PGPD_Seed
    {
        [SerializeField]
        private int seedValue = 3333;

        public static System.Random randomizer = new System.Random(1234);

        public void setRandomSeed()
        {
            randomizer = new System.Random(seedValue);
        }

        public void setSeed(int value)
        {
            seedValue = value;
        }

        public int getNextValue()
        {
            // Next's upper bound is exclusive, so results span 0 to 98.
            return randomizer.Next(0, 99);
        }
    }
}
