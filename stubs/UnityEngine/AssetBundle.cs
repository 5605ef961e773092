// Stand-in for UnityEngine.AssetBundle (engine): a bundle file is a plain-text view description
// (VIEWS.md); its prefabs, controllers and assets are found by name (case-insensitive). Art asked for
// by type but not described comes back as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Looks a name up in the description's entries, first exactly and then without its extension.
    /// Unity returns null for a typed load that finds nothing. Here a missing engine art type comes
    /// back as a blank placeholder instead. Object, GameObject, component and non-engine types
    /// still give null.
    /// </summary>
    public class AssetBundle : Object
    {
        ViewDescription description;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return new AssetBundle { name = Path.GetFileName(path), description = ViewDescription.Load(path) };
        }

        internal static Object Find(Dictionary<string, Object> entries, string name)
        {
            if (name == null) return null;
            if (entries.TryGetValue(name, out Object o)) return o;
            string shortName = Path.GetFileNameWithoutExtension(name);
            return entries.TryGetValue(shortName, out o) ? o : null;
        }

        internal static Object Pick(Dictionary<string, Object> entries, string name, Type type)
        {
            Object o = Find(entries, name);
            if (o != null)
            {
                if (type.IsInstanceOfType(o)) return o;
                if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return null;
            }
            return type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.Assembly != typeof(Object).Assembly
                ? null : ViewDescription.Blank(type, Path.GetFileNameWithoutExtension(name));
        }

        public bool Contains(string name) => Find(description.entries, name) != null;

        public Object LoadAsset(string name) => Find(description.entries, name);
        public Object LoadAsset(string name, Type type) => Pick(description.entries, name, type);
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest(LoadAsset(name));
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest(LoadAsset(name, type));
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => new AssetBundleRequest(LoadAsset<T>(name));


        /// <summary>With unloadAllLoadedObjects the bundle's prefabs and assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in description.entries.Values) if (o != null) DestroyImmediate(o);
            destroyed = true;
        }
    }
}
