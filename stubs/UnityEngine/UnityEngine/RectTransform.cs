// Stand-in for Unity's RectTransform (UnityEngine): anchored position, size and world corners.
namespace UnityEngine
{
    public partial class RectTransform
    {
        // Anchors and pivot stay at the middle (the engine's default), so the anchored position is
        // the local position's x and y, and the rect is centred on the pivot.
        private Vector2 rectSize = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return rectSize; }
            set { rectSize = value; }
        }

        /// <summary>
        /// The four corners of the rect in world space: bottom left, top left, top right, bottom
        /// right.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            float x0 = -rectSize.x * 0.5f, x1 = rectSize.x * 0.5f;
            float y0 = -rectSize.y * 0.5f, y1 = rectSize.y * 0.5f;
            fourCornersArray[0] = TransformPoint(new Vector3(x0, y0, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(x0, y1, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(x1, y1, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(x1, y0, 0f));
        }
    }
}
