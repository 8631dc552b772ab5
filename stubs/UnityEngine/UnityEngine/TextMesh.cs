// Stand-in for UnityEngine.TextMesh (3D text): keeps the text and its looks; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(MeshRenderer))]
    public partial class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
        public float characterSize { get; set; } = 1f;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public float offsetZ { get; set; }
        public bool richText { get; set; } = true;
        public float tabSize { get; set; } = 4f;
    }

    public partial class Font : Object { }

    public enum TextAlignment { Left, Center, Right }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}
