// Stand-in for Unity's CanvasGroup (UnityEngine): alpha, interactable and blocksRaycasts of a UI group.
namespace UnityEngine
{
    public partial class CanvasGroup
    {
        private float groupAlpha = 1f;
        private bool groupInteractable = true;
        private bool groupBlocksRaycasts = true;

        /// <summary>
        /// Only stored here; Unity applies these three to the group's UI.
        /// </summary>
        public float alpha
        {
            get { return groupAlpha; }
            set { groupAlpha = value; }
        }

        public bool interactable
        {
            get { return groupInteractable; }
            set { groupInteractable = value; }
        }

        public bool blocksRaycasts
        {
            get { return groupBlocksRaycasts; }
            set { groupBlocksRaycasts = value; }
        }
    }
}
