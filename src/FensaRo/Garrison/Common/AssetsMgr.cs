using System;
using System.Collections.Generic;
using Assets;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Loads assets by name from the asset bundles. Prepare starts the resource manager (bundle
    /// list, downloads, asset map); once IsReady, LoadAsset hands each asset to its callback a
    /// frame later, and UnloadAsset lets go of it again.
    /// </summary>
    public class AssetsMgr : UnitySingleton<AssetsMgr>
    {
        private ResMgr resMgr;
        private readonly Dictionary<string, List<AssetRef>> held = new Dictionary<string, List<AssetRef>>();

        public bool IsReady
        {
            get { return resMgr != null && resMgr.IsReady; }
        }

        public int NewAssetsCount
        {
            get { return resMgr == null ? 0 : resMgr.Loader.NewAssetsCount; }
        }

        public long DownloadSize
        {
            get { return resMgr == null ? 0 : resMgr.Loader.DownloadSize; }
        }

        public long GetDownloadedSize()
        {
            return resMgr == null ? 0 : resMgr.Loader.GetDownloadedSize();
        }

        public void Prepare(ResMgrConfig config, VersionMap versionMap)
        {
            if (resMgr != null)
            {
                resMgr.Shutdown();
                held.Clear();
            }
            resMgr = new ResMgr(config, versionMap);
            resMgr.Start();
        }

        void Update()
        {
            if (resMgr != null)
            {
                resMgr.Update();
            }
        }

        /// <summary>
        /// Calls back with the asset and true, or null and false when it cannot be found or is not
        /// a T. A callback whose owner object has been destroyed meanwhile is skipped.
        /// </summary>
        public void LoadAsset<T>(string name, Action<UnityEngine.Object, bool> callback, object owner) where T : UnityEngine.Object
        {
            if (!IsReady)
            {
                Debug.LogErrorFormat("asset {0} requested before the assets are ready", name);
                callback(null, false);
                return;
            }
            resMgr.AssetBundleMgr.GetAsset(name, (assetName, asset, status) =>
            {
                UnityEngine.Object obj = asset == null ? null : asset.Asset;
                UnityEngine.Object ownerObject = owner as UnityEngine.Object;
                if (!ReferenceEquals(ownerObject, null) && ownerObject == null)
                {
                    return;
                }
                if (status != 0 || !(obj is T))
                {
                    Debug.LogErrorFormat("failed to load asset {0} as {1}", assetName, typeof(T).Name);
                    callback(null, false);
                    return;
                }
                asset.Retain();
                List<AssetRef> refs;
                if (!held.TryGetValue(assetName, out refs))
                {
                    refs = new List<AssetRef>();
                    held.Add(assetName, refs);
                }
                refs.Add(asset);
                callback(obj, true);
            });
        }

        /// <summary>
        /// Lets go of every load of the asset; when all is false, of one load but never the last,
        /// so an object the caller keeps (a cached prefab) is not destroyed with its bundle.
        /// </summary>
        public void UnloadAsset(string name, bool all = true)
        {
            List<AssetRef> refs;
            if (name == null || !held.TryGetValue(name, out refs))
            {
                return;
            }
            int count = all ? refs.Count : Math.Min(1, refs.Count - 1);
            for (int i = 0; i < count && refs.Count > 0; i++)
            {
                refs[refs.Count - 1].Release();
                refs.RemoveAt(refs.Count - 1);
            }
            if (refs.Count == 0)
            {
                held.Remove(name);
            }
        }
    }
}
