// Stand-in for UnityEngine.Input: answers "nothing pressed" unless the host or a test queues input (Host.Queue...).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Input
    {
        // A queued press is down for one frame, held while down, and up the frame after.
        internal static readonly Queue<string> queued = new Queue<string>();
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<string> up = new HashSet<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static string typed = "";
        static string typedThisFrame = "";

        internal static void Reset()
        {
            queued.Clear();
            down.Clear();
            up.Clear();
            axes.Clear();
            typed = "";
            typedThisFrame = "";
            mouse = Vector3.zero;
        }

        // Called by the host at the start of each frame.
        internal static void NextFrame()
        {
            up.Clear();
            foreach (string name in down) up.Add(name);
            down.Clear();
            int n = queued.Count;
            for (int i = 0; i < n; i++)
            {
                string name = queued.Dequeue();
                if (up.Contains(name)) { queued.Enqueue(name); continue; }  // pressed again: next frame
                down.Add(name);
            }
            typedThisFrame = typed;
            typed = "";
        }

        static string Key(KeyCode key) { return "key:" + key; }
        static string Button(string name) { return "button:" + name; }
        static string Mouse(int button) { return "mouse:" + button; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(Key(key)); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(Key(key)); }
        /// <summary>
        /// In this stub GetButton is true only in the frame a queued press goes down, the same as
        /// GetButtonDown. In Unity it stays true for every frame the button is held.
        /// </summary>
        public static bool GetButton(string buttonName) { return down.Contains(Button(buttonName)); }
        public static bool GetButtonDown(string buttonName) { return down.Contains(Button(buttonName)); }
        public static bool GetButtonUp(string buttonName) { return up.Contains(Button(buttonName)); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(Mouse(button)); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(Mouse(button)); }

        internal static void QueueKey(KeyCode key) { queued.Enqueue(Key(key)); }
        internal static void QueueButton(string name) { queued.Enqueue(Button(name)); }
        internal static void QueueMouseButton(int button) { queued.Enqueue(Mouse(button)); }

        /// <summary>
        /// In this stub an axis name missing from axes gives 0. Unity throws for an axis that is
        /// not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        internal static Vector3 mouse;

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static string inputString
        {
            get { return typedThisFrame; }
        }

        public static string[] GetJoystickNames()
        {
            return new string[0];
        }
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Escape = 27,
        B = 98
    }
}
