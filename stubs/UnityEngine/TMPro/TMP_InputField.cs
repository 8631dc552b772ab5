// Stand-in for TextMeshPro's input field (TMPro.TMP_InputField): text, focus, typing, onSubmit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_InputField : Selectable, IUpdateSelectedHandler
    {
        public partial class SubmitEvent : UnityEvent<string> { }

        private string fieldText = "";
        private SubmitEvent submitted = new SubmitEvent();
        [NonSerialized] private bool allowInput;
        [NonSerialized] private bool shouldActivateNextUpdate;
        // The selection runs from the anchor to the caret (the focus); equal when nothing is selected.
        [NonSerialized] private int selectionAnchor;
        [NonSerialized] private int selectionFocus;

        public string text
        {
            get { return fieldText; }
            set
            {
                fieldText = value == null ? "" : value;
                selectionAnchor = Mathf.Min(selectionAnchor, fieldText.Length);
                selectionFocus = Mathf.Min(selectionFocus, fieldText.Length);
            }
        }

        public SubmitEvent onSubmit
        {
            get { return submitted; }
            set { submitted = value; }
        }

        public bool isFocused
        {
            get { return allowInput; }
        }

        /// <summary>
        /// Asks for focus; the field takes it at its next LateUpdate, selecting it and all its text.
        /// </summary>
        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !interactable)
                return;
            shouldActivateNextUpdate = true;
        }

        public void DeactivateInputField()
        {
            if (!allowInput)
                return;
            allowInput = false;
            selectionAnchor = selectionFocus;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        protected virtual void LateUpdate()
        {
            if (shouldActivateNextUpdate)
            {
                if (!isFocused && EventSystem.current != null)
                {
                    // Selecting the field calls OnSelect, which asks again; that ask is spent here.
                    if (EventSystem.current.currentSelectedGameObject != gameObject)
                        EventSystem.current.SetSelectedGameObject(gameObject);
                    allowInput = true;
                    selectionAnchor = 0;
                    selectionFocus = fieldText.Length;
                }
                shouldActivateNextUpdate = false;
            }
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
