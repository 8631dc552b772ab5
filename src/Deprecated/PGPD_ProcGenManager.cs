/*
 * Start creates a seed, and GetSeed logs that seed's next random value, so GetSeed works only
 * after Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Deprecated
{
    public class PGPD_ProcGenManager : BattleGen
    {
        private PGPD_Seed seed;

        private List<PGPD_Sector> sectors;

        private void Start()
        {
            seed = new PGPD_Seed();
        }

        private void Update()
        {
        }

        public void GetSeed()
        {
            var num = seed.getNextValue();
            Debug.Log(num);
        }
    }
}
