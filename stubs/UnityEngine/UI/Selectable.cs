// Stand-in for Unity's Selectable (UnityEngine.UI): interactable, its image and selection.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        private bool isInteractable = true;
        private Image graphic;

        public bool interactable
        {
            get { return isInteractable; }
            set { isInteractable = value; }
        }

        /// <summary>
        /// The image that shows the selectable's state: as the editor sets it up, the Image on the
        /// same object unless another was given.
        /// </summary>
        public Image image
        {
            get
            {
                if (graphic == null)
                    graphic = GetComponent<Image>();
                return graphic;
            }
            set { graphic = value; }
        }

        /// <summary>
        /// Makes this the selected object of the current event system.
        /// </summary>
        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
                return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }
    }
}
