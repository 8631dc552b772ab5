// Stand-in for Unity's Button (UnityEngine.UI): its onClick event.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class Button : Selectable
    {
        public partial class ButtonClickedEvent : UnityEvent { }

        /// <summary>
        /// Unlike Unity's Button, whose click event field is serialized, this field has no
        /// [SerializeField].
        /// </summary>
        private ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return clicked; }
            set { clicked = value; }
        }
    }
}
