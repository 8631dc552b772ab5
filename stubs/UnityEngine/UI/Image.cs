// Stand-in for Unity's Image (UnityEngine.UI): a graphic that shows a sprite.
namespace UnityEngine.UI
{
    public partial class Image : MaskableGraphic
    {
        // Serialized as in the engine, so an image standing for a scene object has its sprite.
        [SerializeField] private Sprite imageSprite;

        public Sprite sprite
        {
            get { return imageSprite; }
            set { imageSprite = value; }
        }
    }
}
