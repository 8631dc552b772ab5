// Stand-in for Unity's Graphic and MaskableGraphic (UnityEngine.UI): colour, material, rect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // As in the engine, a graphic's object gets a RectTransform and a CanvasRenderer with it.
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public partial class Graphic : UIBehaviour
    {
        private static Material defaultGraphicMaterial;

        private Color graphicColor = Color.white;
        private Material graphicMaterial;

        public Color color
        {
            get { return graphicColor; }
            set { graphicColor = value; }
        }

        /// <summary>
        /// The material set, else the canvas's default one (shared by every graphic), as the engine
        /// answers.
        /// </summary>
        public Material material
        {
            get
            {
                if (graphicMaterial != null)
                    return graphicMaterial;
                if (defaultGraphicMaterial == null)
                {
                    defaultGraphicMaterial = new Material();
                    defaultGraphicMaterial.name = "Default UI Material";
                }
                return defaultGraphicMaterial;
            }
            set { graphicMaterial = value; }
        }

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }
    }

    public partial class MaskableGraphic : Graphic { }
}
