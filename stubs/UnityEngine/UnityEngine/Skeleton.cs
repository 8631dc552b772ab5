// Stand-in for the Unity engine core: declarations of the UI-side core types (their members are in RectTransform.cs, Canvas.cs, CanvasGroup.cs and CanvasRenderer.cs).
namespace UnityEngine
{
    public partial class RectTransform : Transform { }
    public partial class Canvas : Behaviour { }
    public partial class CanvasGroup : Behaviour { }
    public partial class CanvasRenderer : Component { }
}
