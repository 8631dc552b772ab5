// Stand-in for the engine's renderers (Renderer, SpriteRenderer, MeshRenderer, SkinnedMeshRenderer): they keep what is set; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        Material mat;

        public bool enabled { get; set; } = true;

        // Each renderer has its own material, made blank on first use if none was set.
        public Material material
        {
            get
            {
                if (mat == null) mat = new Material();
                return mat;
            }
            set { mat = value; }
        }

        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SkinnedMeshRenderer : Renderer { }
}
