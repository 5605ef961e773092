/*
 * Loads Unity asset bundles from local cache files and the assets inside them, and counts
 * references so each bundle is loaded once and unloaded when nothing holds it. GetAsset maps an
 * asset name to its bundle through the owner's index map, loads that bundle and its dependency
 * bundles synchronously, and queues the asset load in loadingAssets. Each Update hands finished
 * loads to their listeners, destroys AssetRefs whose count is at or below zero, and unloads
 * requested bundles at zero while releasing their dependencies. Dependency counts live in
 * baseBundleMap and requested bundles in assetBundleMap, and one info object can sit in both maps
 * and share its count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Sys = System;

namespace Assets{
    public class AssetBundleMgr
    {
        /// <summary>
        /// Supplies the loader, the asset-to-bundle index and the dependency map through the
        /// properties below, read on every access rather than cached.
        /// </summary>
        private ResMgr owner;
        /// <summary>
        /// Bundles loaded because GetAsset or CreateSceneBundle asked for them, keyed by bundle
        /// name; count is the number of holders, and DoUnloadBundle unloads an entry once it drops
        /// to zero or below.
        /// </summary>
        private Dictionary<string, AssetBundleInfo> assetBundleMap = new Dictionary<string, AssetBundleInfo>();
        /// <summary>
        /// Bundles loaded as dependencies, keyed by bundle name; count is the number of loads
        /// depending on it, and ReleaseBaseBundle unloads it at zero. An entry may be the very
        /// object stored in assetBundleMap, and then both maps see one count.
        /// </summary>
        private Dictionary<string, AssetBundleInfo> baseBundleMap = new Dictionary<string, AssetBundleInfo>();
        /// <summary>
        /// Finished assets by asset name; an entry stays until its AssetRef count is zero or below
        /// and DoUnloadAsset destroys it.
        /// </summary>
        private Dictionary<string, AssetRef> assetMap = new Dictionary<string, AssetRef>();

        /// <summary>
        /// Snapshot type returned by GetAliveBundles; ToString reads bundle.name and so expects
        /// bundle to be set.
        /// </summary>
        public class BundleInfo
        {
            public string name;
            public int count;
            public AssetBundle bundle;

            public override string ToString()
            {
                return "name: " + name + ", ref count: " + count + ", bundle: " + bundle.name;
            }
        }

        /// <summary>
        /// Bookkeeping for one loaded bundle; childBundles holds the dependency names from DepMap
        /// and is set only on requested bundles, so DoUnloadBundle knows which dependency counts to
        /// give back.
        /// </summary>
        private class AssetBundleInfo
        {
            public string name = string.Empty;
            public AssetBundle bundle;
            public int count;
            public string[] childBundles;

            public AssetBundleInfo()
            { }
        }

        private class BaseBundleInfo
        {
            public string name = string.Empty;
            public AssetBundle bundle;
            public int count;
        }

        public AssetBundleMgr(ResMgr owner)
        {
            this.owner = owner;
            asyncLoadAsset = true;
        }


        private ResLoader Loader
        {
            get
            {
                return owner.Loader;
            }
        }

        private ResIdxMap IdxMap
        {
            get
            {
                return owner.ResIdxMap;
            }
        }

        private BundleDepMap DepMap
        {
            get
            {
                return owner.BundleDepMap;
            }
        }

        public void Start()
        {

        }

        public void Shutdown()
        {
            Clear();
        }

        /// <summary>
        /// Finished loads reach their listeners first, then AssetRefs at zero are destroyed, then
        /// bundles at zero are unloaded along with their dependency references.
        /// </summary>
        public void Update()
        {
            UpdateLoadAsset();
            DoUnloadAsset();
            DoUnloadBundle();
        }

        /// <summary>
        /// 清空资源管理，释放所有的资源和bundle
        /// </summary>
        public void Clear()
        {
            // Every AssetRef is released and destroyed, whatever its count.
            foreach (AssetRef assetref in assetMap.Values)
            {
                assetref.Release();
                assetref.Destroy();
            }
            assetMap.Clear();

            foreach (AssetBundleInfo bdInfo in assetBundleMap.Values)
            {
                if (bdInfo.bundle != null)
                {
                    // Unload(false) frees the bundle but keeps objects already loaded from it,
                    // unlike DoUnloadBundle, which uses Unload(true).
                    bdInfo.bundle.Unload(false);
                    UnityEngine.Object.Destroy(bdInfo.bundle);
                }
            }

            assetBundleMap.Clear();

            foreach (AssetBundleInfo bsInfo in baseBundleMap.Values)
            {
                if (bsInfo.bundle != null)
                {
                    bsInfo.bundle.Unload(false);
                    UnityEngine.Object.Destroy(bsInfo.bundle);
                }
            }

            baseBundleMap.Clear();
        }

        /// <summary>
        /// Listeners get -1 with no asset for an empty name, an unknown bundle or a bundle that
        /// cannot load, and 0 with an AssetRef otherwise. A null listener makes the call do
        /// nothing. Only the error paths and the assetMap hit call back at once; a new load calls
        /// back later from UpdateLoadAsset.
        /// </summary>
        public void GetAsset(string name, AssetLoadListener listener)
        {
            if (listener == null)
                return;

            if (string.IsNullOrEmpty(name))
            {
                listener(name, null, -1);
                return;
            }

            if (assetMap.ContainsKey(name))
            {
                listener(name, assetMap[name], 0);
                return;
            }

            // A load for this name is already pending, so the listener joins it and no bundle
            // count is added.
            if (loadingAssets.ContainsKey(name))
            {
                loadingAssets[name].listeners.Add(listener);
                return;
            }

            string bdName = IdxMap.GetBundle(name);
            if (string.IsNullOrEmpty(bdName))
            {
                listener(name, null, -1);
                return;
            }

            // 已加载的包，不用重复创建
            if (assetBundleMap.ContainsKey(bdName))
            {
                AssetBundleInfo alInfo = assetBundleMap[bdName];
                // Each GetAsset that reaches an already loaded bundle adds one holder; two
                // different assets from bundle B leave its count at 2.
                alInfo.count++;
                CreateAsset(name, alInfo.bundle, listener);
                return;
            }

            //构建一个Bundle 入map
            AssetBundleInfo bInfo = new AssetBundleInfo();
            bInfo.name = bdName;
            // Each dependency takes one count for this bundle, which DoUnloadBundle or the failure
            // branch below gives back through ReleaseBaseBundle.
            bInfo.childBundles = DepMap.GetDepBundles(bdName);
            //解决bundle重复加载的问题
            if (bInfo.childBundles != null)
            {
                for (int i = 0; i < bInfo.childBundles.Length; i++)
                {
                    string name1 = bInfo.childBundles[i];
                    if (baseBundleMap.ContainsKey(name1))
                    {
                        baseBundleMap[name1].count++;
                    }
                    else
                    {
                        AssetBundleInfo childInfo = new AssetBundleInfo();
                        childInfo.name = name1;
                        // A dependency that was itself requested directly reuses the same info
                        // object, so its count rises in both maps at once and no second copy of
                        // the bundle is loaded.
                        if (assetBundleMap.ContainsKey(name1))
                        {
                            childInfo = assetBundleMap[name1];
                            childInfo.count++;
                        }
                        else
                        {
                            childInfo.bundle = CreateBundle(name1);
                            childInfo.count = 1;
                        }
                        // A dependency whose file is missing or fails to load is not recorded, so
                        // it holds no count and ReleaseBaseBundle skips it later.
                        if (childInfo.bundle != null)
                        {
                            baseBundleMap.Add(name1, childInfo);
                        }
                    }
                }
            }

            // The bundle was loaded earlier as a dependency; its info object is reused, given the
            // dependency list and added to assetBundleMap too, so later unloading releases those
            // dependencies.
            if (baseBundleMap.ContainsKey(bdName))
            {
                baseBundleMap[bdName].childBundles = bInfo.childBundles;
                bInfo = baseBundleMap[bdName];
                bInfo.count++;
            }
            else
            {
                bInfo.bundle = CreateBundle(bdName);
                bInfo.count = 1;
            }
            if (bInfo.bundle != null)
            {
                // 加载bundle的时候，如果是原生prefab，因为实例化prefab时会重新new一个assetbundle
                // 并加载，因此会有重复加载的问题
                assetBundleMap.Add(bdName, bInfo);
                CreateAsset(name, bInfo.bundle, listener);
            }
            else
            {
                // On failure the dependency counts taken above are given back so those bundles can
                // unload; the requested bundle itself was never stored.
                if (bInfo.childBundles != null)
                {
                    for (int i = 0; i < bInfo.childBundles.Length; i++)
                    {
                        ReleaseBaseBundle(bInfo.childBundles[i]);
                    }
                }
                listener(name, null, -1);
            }
        }

        // 场景打包为Bundle时调用
        public AssetBundle CreateSceneBundle(string bdName)
        {
            //构建一个Bundle 入map
            AssetBundleInfo bInfo = new AssetBundleInfo();
            bInfo.name = bdName;
            // Bundle and dependency counting as in GetAsset, but no asset load is queued; the
            // bundle goes straight back to the caller, or null when it cannot be loaded.
            bInfo.childBundles = DepMap.GetDepBundles(bdName);
            //解决bundle重复加载的问题
            if (bInfo.childBundles != null)
            {
                for (int i = 0; i < bInfo.childBundles.Length; i++)
                {
                    string name1 = bInfo.childBundles[i];
                    if (baseBundleMap.ContainsKey(name1))
                    {
                        baseBundleMap[name1].count++;
                    }
                    else
                    {
                        AssetBundleInfo childInfo = new AssetBundleInfo();
                        childInfo.name = name1;
                        if (assetBundleMap.ContainsKey(name1))
                        {
                            childInfo = assetBundleMap[name1];
                            childInfo.count++;
                        }
                        else
                        {
                            childInfo.bundle = CreateBundle(name1);
                            childInfo.count = 1;
                        }
                        if (childInfo.bundle != null)
                        {
                            baseBundleMap.Add(name1, childInfo);
                        }
                    }
                }
            }

            if (baseBundleMap.ContainsKey(bdName))
            {
                bInfo = baseBundleMap[bdName];
                bInfo.count++;
            }
            else
            {
                bInfo.bundle = CreateBundle(bdName);
                bInfo.count = 1;
            }
            if(bInfo.bundle != null)
            {
                // 加载bundle的时候，如果是原生prefab，因为实例化prefab时会重新new一个assetbundle
                // 并加载，因此会有重复加载的问题
                assetBundleMap.Add(bdName, bInfo);
           
            }
            return bInfo.bundle;
        }
        /// <summary>
        /// Only drops the holder count; DoUnloadBundle unloads the bundle in a later Update once
        /// the count is zero or below. Unknown names are ignored.
        /// </summary>
        public void UnloadSceneBundle(string bdName)
        {
            if (assetBundleMap.ContainsKey(bdName))
            {
                AssetBundleInfo alInfo = assetBundleMap[bdName];
                alInfo.count--;
            }
        }

        /// <summary>
        /// Dependency entries are listed first, then requested bundles; an info object held in both
        /// maps appears twice.
        /// </summary>
        public List<BundleInfo> GetAliveBundles()
        {
            List<BundleInfo> ret = new List<BundleInfo>();
            foreach (AssetBundleInfo baseInfo in baseBundleMap.Values)
            {
                BundleInfo binfo = new BundleInfo();
                binfo.name = baseInfo.name;
                binfo.count = baseInfo.count;
                binfo.bundle = baseInfo.bundle;
                ret.Add(binfo);
            }

            foreach (AssetBundleInfo assetInfo in assetBundleMap.Values)
            {
                BundleInfo binfo = new BundleInfo();
                binfo.name = assetInfo.name;
                binfo.count = assetInfo.count;
                binfo.bundle = assetInfo.bundle;
                ret.Add(binfo);
            }

            return ret;
        }

        /// <summary>
        /// 获取bundle快照信息
        /// </summary>
        /// <returns>快照信息</returns>
        public string GetBundleMemSnapshot()
        {
            string str = "bundle_mem_snap_shot_begin" + "\n";

            //1 先打印asset bundle以及依赖
            foreach (AssetBundleInfo bundleInfo in assetBundleMap.Values)
            {
                // Line format name#count: followed by dep#exist#count| or dep#miss#0| per
                // dependency; bundle B at count 2 with dependency D loaded at count 1 gives
                // B#2:D#exist#1|.
                string line = bundleInfo.name + "#" + bundleInfo.count + ":";
                if (bundleInfo.childBundles != null)
                {
                    foreach (string depBundle in bundleInfo.childBundles)
                    {
                        if (baseBundleMap.ContainsKey(depBundle))
                        {
                            line += depBundle + "#exist#" + baseBundleMap[depBundle].count + "|";
                        }
                        else
                        {
                            line += depBundle + "#miss#" + 0 + "|";
                        }
                    }
                }

                str += line + "\n";
            }

            //2 打印剩余的base bundle
            foreach (AssetBundleInfo bundleInfo in baseBundleMap.Values)
            {
                // Dependencies that were also requested directly were printed above, so only pure
                // dependencies appear here, without a dependency list.
                if (!assetBundleMap.ContainsKey(bundleInfo.name))
                {
                    string line = bundleInfo.name + "#" + bundleInfo.count + ":";
                    str += line + "\n";
                }
            }

            str += "bundle_mem_snap_shot_end" + "\n";

            return str;
        }

        /// <summary>
        /// 获取asset快照信息
        /// </summary>
        /// <returns>asset快照信息</returns>
        public string GetAssetMemSnapshot()
        {
            string str = "asset_mem_snap_shot_begin" + "\n";

            //1 先打印asset
            foreach (AssetRef asset in assetMap.Values)
            {
                // Format name#count:bundle; an asset a held once from bundle B gives a#1:B.
                string line = asset.Name + "#" + asset.count + ":" + IdxMap.GetBundle(asset.Name);
                str += line + "\n";
            }

            str += "assete_mem_snap_shot_end" + "\n";

            // Pending loads come after the end marker, and only asynchronous ones, since a
            // synchronous load has no request.
            foreach (LoadAssetInfo assetInfo in loadingAssets.Values)
            {
                if (assetInfo.request != null)
                {
                    string line = assetInfo.name + "#" + assetInfo.request.isDone;
                    str += line + "\n";
                }
            }

            return str;
        }

        /// <summary>
        /// Adds one holder to the asset's bundle, but only when the asset is in assetMap and its
        /// bundle in assetBundleMap; otherwise nothing changes. The AssetRef's own count is not
        /// touched.
        /// </summary>
        internal void AddAssetRef(string name)
        {

            if (string.IsNullOrEmpty(name))
                return;

            if (!assetMap.ContainsKey(name))
                return;

            //--1 增加assetbundle的引用计数
            string bdName = IdxMap.GetBundle(name);
            if (string.IsNullOrEmpty(bdName))
            {
                return;
            }

            if (!assetBundleMap.ContainsKey(bdName))
            {
                return;
            }

            assetBundleMap[bdName].count++;
        }

        /// <summary>
        /// Mirror of AddAssetRef, under the same conditions; a count that reaches zero lets
        /// DoUnloadBundle unload the bundle on a later Update.
        /// </summary>
        internal void SubAssetRef(string name)
        {

            if (string.IsNullOrEmpty(name))
                return;

            if (!assetMap.ContainsKey(name))
                return;

            //--1 减少assetbundle的引用计数
            string bdName = IdxMap.GetBundle(name);
            if (string.IsNullOrEmpty(bdName))
            {
                return;
            }

            if (!assetBundleMap.ContainsKey(bdName))
            {
                return;
            }

            assetBundleMap[bdName].count--;
        }

        /// <summary>
        /// True when the asset's bundle is loaded as a requested bundle, whether or not the asset
        /// itself has been loaded yet.
        /// </summary>
        internal bool IsAssetAlive(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            string bdName = IdxMap.GetBundle(name);
            if (string.IsNullOrEmpty(bdName))
            {
                return false;
            }

            return assetBundleMap.ContainsKey(bdName);
        }

        /// <summary>
        /// 构造资源（带回调）
        /// </summary>
        internal void CreateAsset(string name, AssetBundle bundle, AssetLoadListener listener)
        {
            // A null bundle reports -1 at once and queues nothing.
            if (bundle == null)
            {
                listener(name, null, -1);
                return;
            }

            // One load per asset name; later callers are appended to the same listener list.
            if (!loadingAssets.ContainsKey(name))
            {
                LoadAssetInfo info = new LoadAssetInfo();
                info.name = name;
                info.listeners = new List<AssetLoadListener>();
                info.listeners.Add(listener);
                info.bundle = bundle;
                if (asyncLoadAsset)
                {
                    info.request = bundle.LoadAssetAsync(name);

                }
                else
                {
                    // A synchronous load stores its result with no request, so isDone is true at
                    // once, yet listeners are still called from the next UpdateLoadAsset, not
                    // here.
                    UnityEngine.Object obj = bundle.LoadAsset(name);
                    info.asset = obj;
                }


                loadingAssets.Add(name, info);
            }
            else
            {
                loadingAssets[name].listeners.Add(listener);
            }
        }

        /// <summary>
        /// 创建AssetBundle
        /// </summary>
        internal AssetBundle CreateBundle(string bdName)
        {
            string bdPath = Loader.GetCachePath(bdName);

            if (string.IsNullOrEmpty(bdName))
            {
                return null;
            }

            // When the file is missing, every "files/" in the path is removed and the lookup tried
            // once more; null results if neither path exists.
            if (!File.Exists(bdPath))
            {
                // 旧路径下找不到时去掉 files/ 再查找
                bdPath = bdPath.Replace("files/", string.Empty);
                if (!File.Exists(bdPath))
                {
                    return null;
                }
            }
            // The bundle is read synchronously from disk.
            AssetBundle bundle = AssetBundle.LoadFromFile(bdPath);
            GameObject.DontDestroyOnLoad(bundle);
            if (bundle == null)
            {
                return null;
            }

            return bundle;
        }

        /// <summary>
        /// Chooses LoadAssetAsync or LoadAsset in CreateAsset; true from construction.
        /// </summary>
        private bool asyncLoadAsset = true;
        /// <summary>
        /// Asset loads in flight by asset name, each with every listener waiting on it;
        /// UpdateLoadAsset removes an entry once its load is done.
        /// </summary>
        private Dictionary<string, LoadAssetInfo> loadingAssets = new Dictionary<string, LoadAssetInfo>();
        private class LoadAssetInfo
        {
            public string name;
            public AssetBundle bundle;
            public AssetBundleRequest request;
            public List<AssetLoadListener> listeners;
            /// <summary>
            /// 该对象保留asset 是为了 决定是否完成加载的过程 也就是支持了同步调用
            /// </summary>
            private UnityEngine.Object mAsset;
            /// <summary>
            /// A synchronous load never has a request, so it counts as done at once.
            /// </summary>
            public bool isDone
            {
                get { 
                    return request == null
                        ? true
                        : request.isDone;
                }
            }

            /// <summary>
            /// Gives the request result for asynchronous loads and the stored object for
            /// synchronous ones; the stored value is ignored while a request exists.
            /// </summary>
            public UnityEngine.Object asset
            {
                get 
                {                        
                    return request == null
                        ? mAsset
                        : request.asset; 
                    
                }
                set { mAsset = value; }
            }
        }

        /// <summary>
        /// Keys are copied and removals deferred because assetMap cannot change while it is being
        /// enumerated. Bundle counts are not touched here.
        /// </summary>
        private void DoUnloadAsset()
        {
            List<string> removeAsset = new List<string>();

            List<string> keys = new List<string>(assetMap.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                if (assetMap[key].count <= 0)
                {
                    assetMap[key].Destroy();

                    removeAsset.Add(key);
                }
            }

            for (int i = 0; i < removeAsset.Count; i++)
            {
                string key = removeAsset[i];
                assetMap.Remove(key);
            }

        }

        /// <summary>
        /// Unloads requested bundles whose count is zero or below; Unload(true) also destroys
        /// objects loaded from them. Each of their dependencies then loses one count.
        /// </summary>
        private void DoUnloadBundle()
        {
            List<string> removeBundle = new List<string>();

            List<string> keys = new List<string>(assetBundleMap.Keys);
            for (int k = 0; k < keys.Count; k++)
            {
                string key = keys[k];
                AssetBundleInfo info = assetBundleMap[key];

                if (info.count > 0)
                    continue;

                if (info.bundle != null)
                {
                    info.bundle.Unload(true);
                    UnityEngine.Object.Destroy(info.bundle);
                    info.bundle = null;
                }

                removeBundle.Add(key);
                if (info.childBundles != null)
                {
                    for (int i = 0; i < info.childBundles.Length; i++)
                    {
                        string childBundle = info.childBundles[i];
                        ReleaseBaseBundle(childBundle);

                        // Dependency D shared with assetBundleMap at count 1: ReleaseBaseBundle
                        // takes it to 0, unloads it and drops it from baseBundleMap, and this
                        // check queues D for removal from assetBundleMap as well.
                        if (assetBundleMap.ContainsKey(childBundle) && assetBundleMap[childBundle].count == 0)   // 没人引用浅层child
                            removeBundle.Add(childBundle);
                    }
                }
                // A bundle that was also a dependency is dropped from baseBundleMap here, whatever
                // its dependency count was.
                if (baseBundleMap.ContainsKey(key))
                {
                    baseBundleMap.Remove(key);
                }
            }

            // Removal waits until after the loop because keys is a snapshot and the loop can queue
            // entries that come later in it.
            for (int i = 0; i < removeBundle.Count; i++)
            {
                string key = removeBundle[i];

                if (assetBundleMap.ContainsKey(key))
                    assetBundleMap.Remove(key);
            }


        }

        /// <summary>
        /// Takes one dependency holder away; at zero or below, the bundle is unloaded with its
        /// loaded objects and forgotten. Empty or unknown names are ignored, which covers
        /// dependencies that never loaded.
        /// </summary>
        private void ReleaseBaseBundle(string name)
        {
            //--0 检验入参
            if (string.IsNullOrEmpty(name))
                return;

            //2--删除Bundle
            if (!baseBundleMap.ContainsKey(name))
                return;

            AssetBundleInfo info = baseBundleMap[name];
            // Pre-decrement: a count of 2 becomes 1 and the bundle stays; a count of 1 becomes 0
            // and unloading goes ahead.
            if (--info.count > 0)
                return;

            if (info.bundle != null)
            {
                info.bundle.Unload(true);
                UnityEngine.Object.Destroy(info.bundle);
                info.bundle = null;
            }

            baseBundleMap.Remove(name);
        }

        private void UpdateLoadAsset()
        {
            List<string> removeRequest = new List<string>();

            // Values are copied so listeners that start new loads can add to loadingAssets during
            // the loop; such loads wait for the next Update.
            List<LoadAssetInfo> loadings = new List<LoadAssetInfo>(loadingAssets.Values);
            for (int i = 0; i < loadings.Count; i++)
            {
                LoadAssetInfo info = loadings[i];
                if (info.isDone)
                {
                    //--1 создаем ассет если нужно
                    AssetRef assetObj = null;
                    bool needRelease = false;
                    // An AssetRef created here gets one Release after all listeners have run; one
                    // already in assetMap is passed on without that Release.
                    if (!assetMap.ContainsKey(info.name))
                    {
                        assetObj = new AssetRef(this, info.name, info.asset);
                        assetMap.Add(assetObj.Name, assetObj);
                        needRelease = true;
                    }
                    else
                    {
                        assetObj = assetMap[info.name];
                    }

                    //--2 передаем ассет во все обратные вызовы
                    for (int k = 0; k < info.listeners.Count; k++)
                    {
                        AssetLoadListener func = info.listeners[k];
                        // Code 0 is given whatever info.asset holds, null included.
                        func(info.name, assetObj, 0);
                    }
                    //--3 если нужно освобождаем ассет

                    if (needRelease)
                    {
                        assetObj.Release();
                    }


                    removeRequest.Add(info.name);
                }

            }

            for (int i = 0; i < removeRequest.Count; i++)
            {
                string key = removeRequest[i];
                loadingAssets.Remove(key);
            }
            removeRequest.Clear();
        }

    }
}
