// Stand-in for Unity's Canvas (UnityEngine): the camera it is drawn for.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public partial class Canvas
    {
        public Camera worldCamera { get; set; }
    }
}
