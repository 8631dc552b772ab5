// Stand-in for TextMeshPro's input field (TMPro.TMP_InputField): text, focus, typing, onSubmit.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_InputField : TextEntryField, IUpdateSelectedHandler
    {
        public partial class SubmitEvent : UnityEvent<string> { }

        private SubmitEvent submitted = new SubmitEvent();

        public SubmitEvent onSubmit
        {
            get { return submitted; }
            set { submitted = value; }
        }

        /// <summary>
        /// While focused, takes the frame's typed characters: they replace the selection, a
        /// backspace deletes it or the character before the caret, and Enter submits the text.
        /// </summary>
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!isFocused)
                return;
            foreach (char c in Input.inputString)
            {
                if (c == '\n' || c == '\r')
                {
                    onSubmit.Invoke(fieldText);
                    DeactivateInputField();
                    return;
                }
                int start = Mathf.Min(selectionAnchor, selectionFocus);
                int end = Mathf.Max(selectionAnchor, selectionFocus);
                if (c == '\b')
                {
                    if (start == end && start > 0)
                        start--;
                    fieldText = fieldText.Remove(start, end - start);
                }
                else if (c != '\t')
                {
                    fieldText = fieldText.Remove(start, end - start).Insert(start, c.ToString());
                    start++;
                }
                selectionAnchor = start;
                selectionFocus = start;
            }
        }
    }
}
