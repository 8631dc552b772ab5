// Stand-in for Unity's legacy InputField (UnityEngine.UI): focus and caret, the base of InputFieldPlus.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class InputField : TextEntryField
    {
        /// <summary>
        /// Puts the caret at the end of the text; with shift the selection is stretched there.
        /// </summary>
        public void MoveTextEnd(bool shift)
        {
            selectionFocus = fieldText.Length;
            if (!shift)
                selectionAnchor = selectionFocus;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            ActivateInputField();
        }
    }
}
