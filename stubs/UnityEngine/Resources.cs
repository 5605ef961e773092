// Stand-in for UnityEngine.Resources (engine): Resources.Load(path) reads
// <streamingAssetsPath>/Resources/<path>.view (a view description, VIEWS.md) and returns its entry
// named like the path's last part (or its only entry); a plain file <path>.<ext> there is a
// TextAsset; other art comes back as a blank placeholder, anything else null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, ViewDescription> loaded = new Dictionary<string, ViewDescription>();

        static string Folder => Path.Combine(Application.streamingAssetsPath, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(Folder, path + ".view");
            if (File.Exists(file))
            {
                if (!loaded.TryGetValue(file, out ViewDescription d)) loaded[file] = d = ViewDescription.Load(file);
                Object found = AssetBundle.Find(d.entries, Path.GetFileName(path));
                if (found == null && d.entries.Count == 1) foreach (Object o in d.entries.Values) found = o;
                if (found != null) return AssetBundle.Pick(new Dictionary<string, Object> { { "x", found } }, "x", systemTypeInstance);
            }
            string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
            if ((systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object)) && Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                    if (!f.EndsWith(".view")) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
            return AssetBundle.Pick(new Dictionary<string, Object>(), path, systemTypeInstance);
        }

    }
}
