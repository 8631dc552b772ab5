// Stand-in for UnityEngine.Cursor: keeps the cursor image, visibility and lock state that are set.
namespace UnityEngine
{
    public static partial class Cursor
    {
        internal static Texture2D texture;

        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
        }
    }

    public enum CursorMode { Auto, ForceSoftware }
    public enum CursorLockMode { None, Locked, Confined }
}
