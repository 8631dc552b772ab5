// Stand-in for the engine's inner loop: the scene's objects, life-cycle messages, cloning, destroying, placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();   // every GameObject in the scene
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly HashSet<GameObject> keptOnLoad = new HashSet<GameObject>();
        internal static List<Component> loadQueue;   // while a scene loads: components waiting for Awake
        internal static int sceneLoads;               // scenes loaded so far; GameObject.loadedIn names one

        const BindingFlags InstanceAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        internal static void Reset()
        {
            // The objects of the run before are gone, as when a process ends: what the scripts'
            // static fields still hold of them compares equal to null.
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            keptOnLoad.Clear();
            loadQueue = null;
            sceneLoads = 0;
        }

        // ---- messages (Awake, Start, Update, ...) found by name as the engine does, private ones too

        static MethodInfo FindMessage(Type type, string message)
        {
            MethodInfo m;
            if (messages.TryGetValue((type, message), out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(message, InstanceAll, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            messages[(type, message)] = m;
            return m;
        }

        internal static void Send(Component c, string message)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null) return;
            try
            {
                object result = m.Invoke(c, null);
                // Any message that returns an IEnumerator starts a coroutine here; Unity runs
                // Start this way but rejects Awake and Update as coroutines with a script error.
                IEnumerator routine = result as IEnumerator;
                if (routine != null) StartCoroutine((MonoBehaviour)c, routine);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Host.Errors.Add(e);
            Debug.LogError(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---- life cycle

        internal static Component AddComponent(GameObject go, Type type)
        {
            return AddComponent(go, type, false);
        }

        // fill: a placeholder's component, its serialized fields filled before Awake.
        internal static Component AddComponent(GameObject go, Type type, bool fill)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(go, type);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(r.requiredType) == null) AddComponent(go, r.requiredType, fill);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            if (fill) Fill(c);
            if (go.inScene) Wake(c);
            return c;
        }

        // A RectTransform asked of an object takes the place of its Transform, keeping the hierarchy.
        static Component ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.transformComponent;
            if (type.IsInstanceOfType(old)) return old;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.gameObject = go;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
                old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = t;
            foreach (Transform child in old.children)
            {
                child.parentTransform = t;
                t.children.Add(child);
            }
            old.children.Clear();
            old.destroyed = true;
            go.components[go.components.IndexOf(old)] = t;
            go.transformComponent = t;
            return t;
        }

        // Awake (and OnEnable) for a component of a scene object, when its object is active.
        static void Wake(Component c)
        {
            if (loadQueue != null) { loadQueue.Add(c); return; }
            if (!c.owner.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            SendEnable(c);
        }

        static void SendEnable(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || c.destroyed || !b.enabled || c.enableSent || !c.owner.activeInHierarchy) return;
            c.enableSent = true;
            Send(c, "OnEnable");
        }

        static void SendDisable(Component c)
        {
            if (!c.enableSent) return;
            c.enableSent = false;
            Send(c, "OnDisable");
        }

        // Runs the queued Awake/OnEnable of a scene that has been filled, then its Start.
        internal static void WakeLoaded(List<Component> queued)
        {
            foreach (Component c in queued) Wake(c);
            foreach (Component c in queued) StartIfReady(c);
        }

        static void StartIfReady(Component c)
        {
            Behaviour b = c as MonoBehaviour;
            if (b == null || c.started || !c.awoken || c.destroyed || !b.enabled || !c.owner.activeInHierarchy) return;
            c.started = true;
            Send(c, "Start");
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (!go.inScene || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (nowActive) Wake(c);
                else
                {
                    SendDisable(c);
                    StopCoroutines(c as MonoBehaviour, null);
                }
            }
            foreach (Transform child in go.transformComponent.children.ToArray())
                if (child.gameObject.active) HierarchyActiveChanged(child.gameObject, nowActive);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.owner == null || !b.owner.inScene || !b.awoken || !b.owner.activeInHierarchy) return;
            if (b.enabled) SendEnable(b);
            else SendDisable(b);
        }

        // ---- the frame: Start, Update, coroutines, LateUpdate, end-of-frame destroys

        internal static void Frame()
        {
            List<MonoBehaviour> scripts = Scripts();
            foreach (MonoBehaviour b in scripts) StartIfReady(b);
            foreach (MonoBehaviour b in scripts)
                if (Runs(b)) Send(b, "Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed) continue;
                try { co.Step(); }
                catch (Exception e) { Report(e); }
            }
            coroutines.RemoveAll(co => co.done || co.owner.destroyed);
            Host.context.Run();
            foreach (MonoBehaviour b in Scripts())
                if (Runs(b)) Send(b, "LateUpdate");
            DestroyPending();
        }

        static bool Runs(MonoBehaviour b)
        {
            return b.started && !b.destroyed && b.enabled && b.owner.activeInHierarchy;
        }

        internal static List<MonoBehaviour> Scripts()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour && !c.destroyed) list.Add((MonoBehaviour)c);
            return list;
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.owner.activeInHierarchy || !owner.owner.inScene)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        // Stops the coroutines of owner started with routine (all of them when routine is null).
        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner == null) return;
            foreach (Coroutine co in coroutines)
                if (co.owner == owner && (routine == null || co.root == routine)) co.done = true;
        }

        // ---- destroying

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (immediate) { DestroyNow(obj); return; }
            if (!obj.destroyPending)
            {
                obj.destroyPending = true;
                pendingDestroy.Add(obj);
            }
        }

        internal static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                Transform t = go.transformComponent;
                if (t.parentTransform != null) t.parentTransform.children.Remove(t);
                t.parentTransform = null;
                DestroyTree(go);
            }
            else if (c != null)
            {
                SendDisable(c);
                if (c.awoken) Send(c, "OnDestroy");
                StopCoroutines(c as MonoBehaviour, null);
                c.owner.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transformComponent.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray()) SendDisable(c);
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken) Send(c, "OnDestroy");
                StopCoroutines(c as MonoBehaviour, null);
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            keptOnLoad.Remove(go);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null) return;
            // Unity warns and keeps nothing when given a child object, but here the child's
            // topmost root is kept, with its whole tree.
            Transform t = go.transformComponent;
            while (t.parentTransform != null) t = t.parentTransform;
            keptOnLoad.Add(t.gameObject);
        }

        // Destroys every scene object that no DontDestroyOnLoad root keeps.
        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.transformComponent.parentTransform != null || keptOnLoad.Contains(go)) continue;
                DestroyNow(go);
            }
            pendingDestroy.Clear();
        }

        // ---- Instantiate: clones an object with its children and components

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.CloneAsset();
                copy.destroyPending = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = go ?? comp.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            root.name = source.name + "(Clone)";
            Transform t = root.transformComponent;
            if (parent != null) t.SetParent(parent, worldPositionStays);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            Register(root);
            WakeTree(root);
            return comp != null ? map[comp] : root;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, false);
            clone.layer = source.layer;
            clone.active = source.active;
            clone.placeholder = source.placeholder;
            clone.depth = source.depth;
            map[source] = clone;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component copy = c is Transform
                    ? ReplaceTransform(clone, c.GetType())
                    : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    copy.gameObject = clone;
                    clone.components.Add(copy);
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transformComponent.children)
            {
                if (child.destroyed || child.gameObject.destroyed) continue;
                GameObject childClone = CopyTree(child.gameObject, map);
                childClone.transformComponent.parentTransform = clone.transformComponent;
                clone.transformComponent.children.Add(childClone.transformComponent);
            }
            return clone;
        }

        static void Register(GameObject go)
        {
            go.inScene = true;
            objects.Add(go);
            foreach (Transform child in go.transformComponent.children) Register(child.gameObject);
        }

        static void WakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) Wake(c);
            foreach (Transform child in go.transformComponent.children.ToArray()) WakeTree(child.gameObject);
        }

        // Engine components keep all their state; scripts keep their serialized fields, as the engine does.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engineAssembly;
                foreach (FieldInfo f in t.GetFields(InstanceAll))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engineType && (f.IsInitOnly || !IsSerialized(f) || !IsSerializableType(f.FieldType))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers pass here too, so a clone copies an int[][] or List<int[]> field,
            // while Unity's serializer skips such fields.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType)
                return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.IsValueType && t.Assembly == engineAssembly || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null in the clone, whereas Unity's serializer turns a null string
            // into an empty one and a null array, list or serializable-class field into an empty
            // or new one.
            if (value == null) return null;
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsValueType || value is string || value is Delegate) return value;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (IsEvent(t)) return Activator.CreateInstance(t);   // listeners added at run time are not copied
            if (value is ICollection && t.IsGenericType && t.Namespace == "System.Collections.Generic")
                return Activator.CreateInstance(t, value);          // an engine part's own set or table
            if (depth < 8 && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(InstanceAll))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }

        static bool IsEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t == typeof(Events.UnityEvent)) return true;
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Events.UnityEvent<>)) return true;
            }
            return false;
        }

        // ---- placeholders: objects that stand for scene objects and prefabs that are not written

        internal static GameObject NewPlaceholder(string name, bool inScene)
        {
            GameObject go = new GameObject(name, inScene);
            go.placeholder = true;
            return go;
        }

        // A placeholder asked for a component it lacks answers a new one, set up like its serialized fields;
        // a prefab's placeholder never answers a root script of another scene (see IsRootOfOtherScene).
        internal static Component AddForPlaceholder(GameObject go, Type type)
        {
            if (!CanAdd(type) || (go.loadedIn == 0 && IsRootOfOtherScene(type))) return null;
            return AddComponent(go, type, true);
        }

        static bool CanAdd(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters
                && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
        }

        // Fills the serialized reference fields of c that are empty, as if the scene or prefab had
        // them set up: an engine object gets a placeholder (for a component or GameObject, a child
        // object named after the field); a script field gets the scene's root object with that
        // script (in a prefab: that script in the prefab), else that script on a new placeholder
        // child -- on the scene's root objects and the two levels below them (in a prefab likewise),
        // not deeper, so a scene does not pull in every script the game has; never in a prefab when the scene has
        // that script, since a prefab cannot refer to scene objects; and never a root script of another scene. Arrays and lists stay empty,
        // strings empty, serializable classes new, as the engine deserializes them.
        internal static void Fill(Component c)
        {
            for (Type t = c.GetType(); t != typeof(Object) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceAll))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !IsSerialized(f) || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1 && IsSerializableType(ft)) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(ft)) value = Activator.CreateInstance(ft);
                    else if (typeof(Object).IsAssignableFrom(ft)) value = PlaceholderFor(c, f.Name, ft);
                    else if (ft.IsClass && !ft.IsAbstract && IsSerializableType(ft) && ft.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(ft);
                    // Unity leaves an unassigned reference null; here it is given a placeholder.
                    if (value != null) f.SetValue(c, value);
                }
            }
        }

        static Object PlaceholderFor(Component c, string fieldName, Type ft)
        {
            int depth = c.owner.depth;
            if (depth >= 8 && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))) return null;
            if (ft == typeof(GameObject)) return Child(c, fieldName);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (!CanAdd(ft)) return null;
                if (ft.Assembly != engineAssembly)
                {
                    Component existing = FindScript(c.owner, ft);
                    if (existing != null) return existing;
                    if (depth >= 2 || (c.owner.loadedIn == 0 && FindWholeInScene(ft) != null) || IsRootOfOtherScene(ft)) return null;
                }
                GameObject child = Child(c, fieldName);
                return typeof(Transform).IsAssignableFrom(ft) ? ReplaceTransform(child, ft) : AddComponent(child, ft, true);
            }
            if (ft.IsAbstract || ft == typeof(Object) || ft == typeof(TextAsset)) return null;
            if (ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            Object blank = (Object)Activator.CreateInstance(ft, true);
            blank.name = fieldName;
            return blank;
        }

        // A script that is a root of another scene (Host.Scenes) and not of the loaded one: that
        // scene's own object, which does not exist in this scene.
        static bool IsRootOfOtherScene(Type type)
        {
            Type[] own;
            if (Host.Scenes.TryGetValue(SceneManagement.SceneManager.activeScene, out own) && Array.IndexOf(own, type) >= 0) return false;
            foreach (Type[] roots in Host.Scenes.Values)
                if (Array.IndexOf(roots, type) >= 0) return true;
            return false;
        }

        static GameObject Child(Component c, string fieldName)
        {
            GameObject child = NewPlaceholder(fieldName, c.owner.inScene);
            child.loadedIn = c.owner.loadedIn;
            child.depth = c.owner.depth + 1;
            child.transformComponent.parentTransform = c.owner.transformComponent;
            c.owner.transformComponent.children.Add(child.transformComponent);
            return child;
        }

        // The script a field names: on a root object of the same loaded scene for a scene object,
        // else in the same prefab.
        static Component FindScript(GameObject owner, Type type)
        {
            Transform root = owner.transformComponent;
            while (root.parentTransform != null) root = root.parentTransform;
            if (owner.loadedIn == 0) return FindIn(root.gameObject, type);
            foreach (GameObject go in objects)
            {
                if (go.destroyed || go.loadedIn != owner.loadedIn || go.transformComponent.parentTransform != null) continue;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            }
            return null;
        }

        // A live component of the type on an object of its own (depth 0: a scene's root object, an
        // instantiated prefab, an object a script made); a part placeholder made for another script's
        // field belongs to that script, and a prefab has its own parts of the same kind.
        static Component FindWholeInScene(Type type)
        {
            foreach (GameObject go in objects)
            {
                if (go.destroyed || go.depth != 0) continue;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            }
            return null;
        }

        static Component FindIn(GameObject go, Type type)
        {
            foreach (Component c in go.components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            foreach (Transform child in go.transformComponent.children)
            {
                Component found = FindIn(child.gameObject, type);
                if (found != null) return found;
            }
            return null;
        }
    }
}
