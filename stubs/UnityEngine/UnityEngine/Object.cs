// Stand-in for UnityEngine.Object: names, Instantiate, Destroy at the end of the frame, a destroyed object equals null.
using System;

namespace UnityEngine
{
    public partial class Object
    {
        [NonSerialized] string objectName = "";
        [NonSerialized] internal bool destroyed;        // gone: compares equal to null
        [NonSerialized] internal bool destroyPending;   // Destroy called, takes effect at the end of the frame

        public string name
        {
            get
            {
                Component c = this as Component;
                return c != null && c.owner != null ? c.owner.name : objectName;
            }
            set
            {
                Component c = this as Component;
                if (c != null && c.owner != null) c.owner.name = value;
                else objectName = value ?? "";
            }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && destroyed;
        }

        public override int GetHashCode()
        {
            // This stub hashes by reference identity. Unity's Object.GetHashCode returns the
            // instance ID, which this stub does not keep.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        static bool IsGone(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aGone = IsGone(a), bGone = IsGone(b);
            if (aGone || bGone) return aGone && bGone;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsGone(o);
        }

        // Instantiate of an asset (not a GameObject or component): a copy of its values.
        internal virtual Object CloneAsset()
        {
            return (Object)MemberwiseClone();
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, null, false, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Engine.Clone(original, parent, false, position, rotation);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Engine.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, parent, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, parent, false, null, null);
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.Destroy(obj, true);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Engine.DontDestroyOnLoad(target);
        }
    }
}
