// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): the current one and its selection.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public partial class EventSystem : UIBehaviour
    {
        // Enabled event systems, the first one being the current (as the engine keeps them).
        private static List<EventSystem> systems = new List<EventSystem>();

        [NonSerialized] private GameObject currentSelected;
        [NonSerialized] private bool selecting;

        public static EventSystem current
        {
            get
            {
                // One whose object has left the scene (destroyed, or the engine reset) is no longer kept.
                systems.RemoveAll(s => s == null || !Engine.objects.Contains(s.gameObject));
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return currentSelected; }
        }

        public bool alreadySelecting
        {
            get { return selecting; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        /// <summary>
        /// Each frame the selected object is told to update (an input field takes its typing).
        /// </summary>
        protected virtual void Update()
        {
            if (current != this)
                return;
            BaseEventData eventData = new BaseEventData(this);
            foreach (IUpdateSelectedHandler handler in handlers<IUpdateSelectedHandler>(currentSelected))
                handler.OnUpdateSelected(eventData);
        }

        /// <summary>
        /// Deselects the old object and selects the new one: their select handlers are told, as the
        /// engine sends OnDeselect and OnSelect. Asking again for the selected object does nothing.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            // A handler that selects again while one selection runs is refused, as in the engine.
            if (selecting || selected == currentSelected)
                return;
            selecting = true;
            BaseEventData eventData = new BaseEventData(this);
            foreach (IDeselectHandler handler in handlers<IDeselectHandler>(currentSelected))
                handler.OnDeselect(eventData);
            currentSelected = selected;
            foreach (ISelectHandler handler in handlers<ISelectHandler>(currentSelected))
                handler.OnSelect(eventData);
            selecting = false;
        }

        /// <summary>
        /// Nothing is drawn and no pointer raycasts are made, so the pointer is over no UI object.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        // The components of an object that take an event: those of that kind, if enabled.
        private static List<T> handlers<T>(GameObject go) where T : class
        {
            List<T> list = new List<T>();
            if (go == null)
                return list;
            foreach (Component c in go.GetComponents<Component>())
            {
                Behaviour b = c as Behaviour;
                if (c is T && (b == null || b.isActiveAndEnabled))
                    list.Add(c as T);
            }
            return list;
        }
    }
}
