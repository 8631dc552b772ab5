/*
 * Unity component whose Start and Update hooks have empty bodies.
 */
using UnityEngine;

namespace Deprecated
{
    public class PGPD_Tile : MonoBehaviour
    {
        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
