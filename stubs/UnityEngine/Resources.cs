// Stand-in for UnityEngine's Resources (Unity is not rebuilt here): loads assets from the Resources folder next to the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        // File kinds, in the order a load without a type tries them.
        const int PrefabKind = 0, TextKind = 1, TextureKind = 2, AudioKind = 3, MaterialKind = 4;
        static Dictionary<string, List<string>> s_index;   // lower-case path without extension -> files
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        static Dictionary<string, List<string>> Index()
        {
            if (s_index != null) return s_index;
            s_index = new Dictionary<string, List<string>>();
            if (!Directory.Exists(Root)) return s_index;
            var files = new List<string>(Directory.EnumerateFiles(Root, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string f in files)
            {
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                string key = Key(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
                if (!s_index.TryGetValue(key, out List<string> list)) s_index[key] = list = new List<string>();
                list.Add(f);
            }
            return s_index;
        }

        static string Key(string path) { return path.Replace('\\', '/').Trim().Trim('/').ToLowerInvariant(); }

        static int KindOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab": return PrefabKind;
                case ".png": return TextureKind;
                case ".wav": return AudioKind;
                case ".mat": return MaterialKind;
                // Any extension not listed above loads as a TextAsset, so a .jpg, .ogg or .mp3
                // file comes back as text here, while Unity imports those as a texture or an audio
                // clip.
                default: return TextKind;
            }
        }

        static int[] KindsFor(Type type)
        {
            if (type == null || type == typeof(Object)) return new[] { PrefabKind, TextKind, TextureKind, AudioKind, MaterialKind };
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return new[] { PrefabKind };
            if (typeof(TextAsset).IsAssignableFrom(type)) return new[] { TextKind };
            if (typeof(Texture).IsAssignableFrom(type)) return new[] { TextureKind };
            if (typeof(AudioClip).IsAssignableFrom(type)) return new[] { AudioKind };
            if (typeof(Material).IsAssignableFrom(type)) return new[] { MaterialKind };
            return new int[0];
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || !Index().TryGetValue(Key(path), out List<string> files)) return null;
            foreach (int kind in KindsFor(systemTypeInstance))
                foreach (string f in files)
                {
                    if (KindOf(f) != kind) continue;
                    Object o = LoadFile(f, kind);
                    if (o is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance)) o = g.GetComponent(systemTypeInstance);
                    if (o != null && systemTypeInstance.IsInstanceOfType(o)) return o;
                }
            return null;
        }

        static Object LoadFile(string file, int kind)
        {
            if (s_cache.TryGetValue(file, out Object cached)) return cached;
            Object o;
            switch (kind)
            {
                case PrefabKind: o = Prefab.Load(file); break;
                case TextureKind: o = Texture2D.FromFile(file); break;
                case AudioKind: o = AudioClip.FromFile(file); break;
                case MaterialKind:
                    // A .mat file is read here as plain text: its first line, when not blank, is a
                    // Resources path loaded as the main texture, and the material gets no shader.
                    // Unity material files are serialized assets that carry their own shader and
                    // properties.
                    var mat = new Material((Shader)null);
                    string[] lines = File.ReadAllLines(file);
                    if (lines.Length > 0 && lines[0].Trim() != "") mat.mainTexture = (Texture)Load(lines[0].Trim(), typeof(Texture2D));
                    o = mat;
                    break;
                default: o = TextAsset.FromFile(file); break;
            }
            if (o != null) o.name = Path.GetFileNameWithoutExtension(file);
            s_cache[file] = o;
            return o;
        }

        // Every asset under the folder (and its sub-folders) that loads as the type, in path order.
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string prefix = Key(path);
            if (prefix != "") prefix += "/";
            var result = new List<Object>();
            var keys = new List<string>(Index().Keys);
            keys.Sort(StringComparer.Ordinal);
            foreach (string k in keys)
                if (k.StartsWith(prefix, StringComparison.Ordinal))
                {
                    Object o = Load(k, systemTypeInstance);
                    if (o != null) result.Add(o);
                }
            return result.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
        }

        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.AllOfType(type, false); }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])Object.AllOfType(typeof(T), false); }

        // Loaded assets stay cached for the whole run (a later Load returns the same object), so there is nothing to free.
        public static void UnloadUnusedAssets() { }

        internal static void ClearCache()
        {
            foreach (Object o in s_cache.Values)
                if (o is GameObject g) Engine.MarkDestroyed(g);
            s_cache.Clear();
            s_index = null;
        }
    }
}
