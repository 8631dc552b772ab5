// Stand-in for UnityEngine.Component and Behaviour: the link to the GameObject, component look-ups, enabled.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        [NonSerialized] internal bool awoken;      // Awake has run
        [NonSerialized] internal bool started;     // Start has run
        [NonSerialized] internal bool enableSent;  // OnEnable sent, OnDisable not yet

        /// <summary>
        /// There is no destroyed check, so a destroyed component still returns its object here,
        /// where Unity throws a MissingReferenceException.
        /// </summary>
        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform
        {
            get { return owner.transformComponent; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }
    }

    public partial class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && owner != null && owner.activeInHierarchy; }
        }
    }
}
