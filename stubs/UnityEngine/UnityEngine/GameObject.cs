// Stand-in for UnityEngine.GameObject: components, active state, layer; placeholders answer the components asked of them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform transformComponent;
        [NonSerialized] internal bool active = true;
        [NonSerialized] internal bool inScene;      // false for assets (Resources.Load): no life cycle
        [NonSerialized] internal bool placeholder;  // stands for a scene object or prefab that is not written
        [NonSerialized] internal int loadedIn;      // the scene load that made it (0: not a scene object)
        [NonSerialized] internal int depth;         // a placeholder's level below the scene root or prefab that it is part of

        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
                Engine.AddComponent(this, t);
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            transformComponent = new Transform();
            transformComponent.gameObject = this;
            this.components.Add(transformComponent);
            if (inScene) Engine.objects.Add(this);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformComponent; t != null; t = t.parentTransform)
                    if (!t.gameObject.active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool wasActive = activeInHierarchy;
            active = value;
            bool nowActive = activeInHierarchy;
            if (wasActive != nowActive) Engine.HierarchyActiveChanged(this, nowActive);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // On a placeholder, a missing component is answered through Engine.AddForPlaceholder
            // rather than with null, unlike Unity, where GetComponent gives null when the object
            // has no such component.
            if (placeholder) return Engine.AddForPlaceholder(this, type);
            return null;
        }

        internal T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T && !c.destroyed) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        internal Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component found = FindInChildren(this, type, includeInactive);
            if (found == null && placeholder) found = Engine.AddForPlaceholder(this, type);
            return found;
        }

        static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return null;
            foreach (Component c in go.components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            foreach (Transform child in go.transformComponent.children)
            {
                Component found = FindInChildren(child.gameObject, type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects on the way up are searched here too, unlike Unity, whose
            // GetComponentInParent<T>() searches only active objects unless asked to include
            // inactive ones.
            for (Transform t = transformComponent; t != null; t = t.parentTransform)
                foreach (Component c in t.gameObject.components)
                    if (c is T && !c.destroyed) return (T)(object)c;
            if (placeholder) return (T)(object)Engine.AddForPlaceholder(this, typeof(T));
            return default(T);
        }
    }
}
