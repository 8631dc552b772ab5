/*
 * Plain class whose only members, Start and Update, have empty bodies.
 */
using UnityEngine;

namespace Deprecated
{
    public class PGPD_Sector
    {
        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
