// Stand-in for the engine's host side: what the Player (stubs/Player) and tests use to set up, load scenes and run frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine stand-in. Unity itself loads scenes and calls the scripts;
    /// here the Player or a test does it through this class: it sets the folders, names the
    /// scenes (scene name to the script types of its root objects), loads one, runs frames and
    /// queues input. Engine state is static: tests call Reset() first.
    /// </summary>
    public static class Host
    {
        /// <summary>The Resources folder that Resources.Load reads (the repo's Resources/).</summary>
        public static string ResourcesPath;

        /// <summary>Application.persistentDataPath; null: a folder under the user's home.</summary>
        public static string PersistentDataPath
        {
            get { return Application.persistentDataFolder; }
            set { Application.persistentDataFolder = value; }
        }

        /// <summary>Scene name to the script types of its root objects, one object each.</summary>
        public static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>();

        /// <summary>Exceptions thrown by the scripts' messages and coroutines (logged and passed over, as the engine does).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Debug.Log output goes to the console when true.</summary>
        public static bool LogToConsole = true;

        /// <summary>Seconds that each frame advances Time.time (Time.deltaTime).</summary>
        public static float FrameTime
        {
            get { return Time.frameTime; }
            set { Time.frameTime = value; }
        }

        /// <summary>True once a script has called Application.Quit.</summary>
        public static bool QuitRequested
        {
            get { return Application.quitRequested; }
        }

        /// <summary>The scene loaded last (SceneManager.GetActiveScene().name).</summary>
        public static string ActiveScene
        {
            get { return SceneManager.activeScene; }
        }

        /// <summary>A scene that a script asked for with SceneManager.LoadScene, loaded after the frame.</summary>
        public static string PendingScene
        {
            get { return SceneManager.pendingScene; }
        }

        static bool quitSent;

        /// <summary>
        /// The main thread's synchronisation context, as Unity gives its own: what the scripts'
        /// awaits post to it (from other threads too) runs within a frame, after the coroutines.
        /// </summary>
        internal static FrameContext context = new FrameContext();

        /// <summary>
        /// Loads a scene: destroys the objects not kept by DontDestroyOnLoad, creates the root
        /// objects with their scripts, fills their serialized reference fields with placeholders,
        /// then Awake, OnEnable and Start.
        /// </summary>
        public static void LoadScene(string name)
        {
            Type[] roots = Scenes[name];
            SynchronizationContext.SetSynchronizationContext(context);
            SceneManager.pendingScene = null;
            Engine.UnloadScene();
            SceneManager.activeScene = name;
            int load = ++Engine.sceneLoads;
            List<Component> queued = new List<Component>();
            Engine.loadQueue = queued;
            List<Component> scripts = new List<Component>();
            try
            {
                foreach (Type t in roots)
                {
                    GameObject go = Engine.NewPlaceholder(t.Name, true);
                    go.loadedIn = load;
                    scripts.Add(Engine.AddComponent(go, t));
                }
                foreach (Component c in scripts) Engine.Fill(c);
            }
            finally
            {
                Engine.loadQueue = null;
            }
            Engine.WakeLoaded(queued);
        }

        /// <summary>
        /// Runs one frame: Time advances, queued input comes in, then Start of new scripts, Update,
        /// coroutines, LateUpdate, the end-of-frame destroys, and a scene asked for is loaded.
        /// </summary>
        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.Advance();
            Input.NextFrame();
            Engine.Frame();
            if (Application.quitRequested && !quitSent)
            {
                quitSent = true;
                foreach (MonoBehaviour b in Engine.Scripts()) Engine.Send(b, "OnApplicationQuit");
            }
            if (SceneManager.pendingScene != null) LoadScene(SceneManager.pendingScene);
        }

        /// <summary>The first live component of type T on an object of the scene (kept objects too), else null.</summary>
        public static T Find<T>() where T : Component
        {
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed) continue;
                foreach (Component c in go.components)
                    if (c is T && !c.destroyed) return (T)c;
            }
            return null;
        }

        /// <summary>Every live component of type T on an object of the scene (kept objects too).</summary>
        public static List<T> FindAll<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed) continue;
                foreach (Component c in go.components)
                    if (c is T && !c.destroyed) found.Add((T)c);
            }
            return found;
        }

        /// <summary>
        /// A placeholder child of a scene object, for the scene content that loading does not reach
        /// (the script fields of objects below the first levels stay empty): it stands for a child
        /// object of the scene and answers the components asked of it, as the loaded placeholders do.
        /// </summary>
        public static GameObject NewPlaceholderChild(GameObject parent, string name)
        {
            GameObject child = Engine.NewPlaceholder(name, parent.inScene);
            child.loadedIn = parent.loadedIn;
            child.depth = parent.depth + 1;
            child.transformComponent.parentTransform = parent.transformComponent;
            parent.transformComponent.children.Add(child.transformComponent);
            return child;
        }

        /// <summary>Seeds UnityEngine.Random for a repeatable run.</summary>
        public static void Seed(int seed)
        {
            Random.Seed(seed);
        }

        /// <summary>A key pressed in the next frame and released in the one after.</summary>
        public static void QueueKey(KeyCode key) { Input.QueueKey(key); }

        /// <summary>A virtual button ("Submit", "Cancel", ...) pressed in the next frame.</summary>
        public static void QueueButton(string buttonName) { Input.QueueButton(buttonName); }

        /// <summary>A mouse button (0 left, 1 right) pressed in the next frame.</summary>
        public static void QueueMouseButton(int button) { Input.QueueMouseButton(button); }

        /// <summary>Text typed in the next frame (Input.inputString).</summary>
        public static void QueueText(string text) { Input.typed += text; }

        /// <summary>Holds an axis ("Horizontal", "Mouse ScrollWheel", ...) at a value until set again.</summary>
        public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }

        /// <summary>The mouse position in pixels.</summary>
        public static Vector3 MousePosition
        {
            get { return Input.mouse; }
            set { Input.mouse = value; }
        }

        /// <summary>Clears all engine state: objects, scenes, time, input, loaded resources, folders, quit.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Scenes.Clear();
            Errors.Clear();
            Resources.loaded.Clear();
            Input.Reset();
            SceneManager.activeScene = "";
            SceneManager.pendingScene = null;
            Time.now = 0f;
            Time.frameCount = 0;
            Time.frameTime = 1f / 60f;
            Application.quitRequested = false;
            Application.persistentDataFolder = null;
            ResourcesPath = null;
            quitSent = false;
            context = new FrameContext();
            LogToConsole = true;
            Random.Seed(Environment.TickCount);
        }
    }

    /// <summary>The work posted to the main thread's context, run once a frame (Host.context).</summary>
    internal sealed class FrameContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state)
        {
            posted.Enqueue((d, state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        // Runs what was posted before this frame's turn; what that posts runs in the next frame.
        internal void Run()
        {
            (SendOrPostCallback d, object state) work;
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out work); n--)
            {
                try { work.d(work.state); }
                catch (Exception e) { Engine.Report(e); }
            }
        }
    }
}
