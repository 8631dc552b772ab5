// Stand-in for what Unity's two input fields (UI.InputField, TMPro.TMP_InputField) share: text, focus and selection.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class TextEntryField : Selectable
    {
        protected string fieldText = "";
        [NonSerialized] private bool allowInput;
        [NonSerialized] private bool shouldActivateNextUpdate;
        // The selection runs from the anchor to the caret (the focus); equal when nothing is selected.
        [NonSerialized] protected int selectionAnchor;
        [NonSerialized] protected int selectionFocus;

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
    }
}
