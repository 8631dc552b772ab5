// Stand-in for Unity's CanvasRenderer (UnityEngine): keeps the materials it is given.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class CanvasRenderer
    {
        private List<Material> materials = new List<Material>();

        public void SetMaterial(Material material, int index)
        {
            while (materials.Count <= index)
                materials.Add(null);
            materials[index] = material;
        }
    }
}
