// Stand-in for UnityEngine.Resources: data files from the Resources folder (Host.ResourcesPath); engine assets that are not written answer placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Resources
    {
        static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".csv", ".bytes", ".html", ".htm", ".yaml" };
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };
        static readonly string[] audioExtensions = { ".ogg", ".wav", ".mp3" };
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // Untyped: a file at the path answers by its kind (text, picture, sound). Where the Resources
        // folder has the path's top folder (XML/ ...), that folder is the truth and a missing file is
        // null; elsewhere the asset is an engine asset (a prefab) answered by a placeholder.
        public static Object Load(string path)
        {
            string file = FindFile(path);
            if (file != null)
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (Array.IndexOf(textExtensions, ext) >= 0) return LoadText(file);
                if (Array.IndexOf(imageExtensions, ext) >= 0) return LoadTexture(path, file);
                if (Array.IndexOf(audioExtensions, ext) >= 0) return Cached(path, typeof(AudioClip), () => new AudioClip());
            }
            // a path on the disk (the game's custom-content files) is no asset: null, as the engine answers
            if (Path.IsPathRooted(path)) return null;
            int slash = path.IndexOf('/');
            if (slash > 0 && Host.ResourcesPath != null && Directory.Exists(Path.Combine(Host.ResourcesPath, path.Substring(0, slash))))
                return null;
            return LoadPrefab(path);
        }

        // Typed: a TextAsset is read from its file (null when missing); a picture from its file if there
        // is one; other art is a blank placeholder, a GameObject a placeholder prefab.
        public static T Load<T>(string path) where T : Object
        {
            Type t = typeof(T);
            if (t == typeof(TextAsset))
            {
                string file = FindFile(path, textExtensions);
                return file == null ? null : (T)(Object)LoadText(file);
            }
            if (t == typeof(GameObject)) return (T)(Object)LoadPrefab(path);
            if (t == typeof(Sprite))
            {
                string file = FindFile(path, imageExtensions);
                if (file == null) return (T)Cached(path, t, () => new Sprite());
                Texture2D tex = LoadTexture(path, file);
                return (T)Cached(path, t, () => Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f)));
            }
            if (t == typeof(Texture2D) || t == typeof(Texture))
            {
                string file = FindFile(path, imageExtensions);
                return file == null ? (T)Cached(path, typeof(Texture2D), () => new Texture2D()) : (T)(Object)LoadTexture(path, file);
            }
            if (t.IsAbstract || typeof(Component).IsAssignableFrom(t) || t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            return (T)Cached(path, t, () => (Object)Activator.CreateInstance(t, true));
        }

        static Object Cached(string path, Type type, Func<Object> make)
        {
            string key = type.FullName + ":" + path;
            Object o;
            if (loaded.TryGetValue(key, out o) && o != null) return o;
            o = make();
            o.name = Path.GetFileName(path);
            loaded[key] = o;
            return o;
        }

        static GameObject LoadPrefab(string path)
        {
            return (GameObject)Cached(path, typeof(GameObject), () => Engine.NewPlaceholder(Path.GetFileName(path), false));
        }

        static TextAsset LoadText(string file)
        {
            TextAsset asset = new TextAsset(File.ReadAllText(file));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        static Texture2D LoadTexture(string path, string file)
        {
            return (Texture2D)Cached(path, typeof(Texture2D), () =>
            {
                Texture2D tex = new Texture2D();
                tex.LoadImage(File.ReadAllBytes(file));
                return tex;
            });
        }

        // The file in the Resources folder named like the path without its extension, as the engine names assets.
        static string FindFile(string path, params string[] extensions)
        {
            if (Host.ResourcesPath == null || string.IsNullOrEmpty(path)) return null;
            string full = Path.Combine(Host.ResourcesPath, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), baseName = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            List<string> matches = new List<string>();
            foreach (string f in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(f) != baseName) continue;
                string ext = Path.GetExtension(f).ToLowerInvariant();
                if (ext == ".meta") continue;
                if (extensions.Length == 0 || Array.IndexOf(extensions, ext) >= 0) matches.Add(f);
            }
            matches.Sort(StringComparer.Ordinal);
            return matches.Count > 0 ? matches[0] : null;
        }
    }
}
