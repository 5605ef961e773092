namespace Assets
{
    /// <summary>
    /// Ties the resource loader, the asset and bundle maps and the bundle manager together.
    /// Start begins fetching; once the loader is ready the asset map is read and IsReady holds.
    /// </summary>
    public class ResMgr
    {
        private readonly ResMgrConfig config;
        private readonly VersionMap versionMap;

        public ResLoader Loader { get; private set; }
        public ResIdxMap ResIdxMap { get; private set; }
        public BundleDepMap BundleDepMap { get; private set; }
        public AssetBundleMgr AssetBundleMgr { get; private set; }
        public bool IsReady { get; private set; }

        public ResMgr(ResMgrConfig config, VersionMap versionMap)
        {
            this.config = config;
            this.versionMap = versionMap;
            Loader = new ResLoader();
            ResIdxMap = new ResIdxMap();
            BundleDepMap = new BundleDepMap();
            AssetBundleMgr = new AssetBundleMgr(this);
        }

        public void Start()
        {
            Loader.Prepare(config.loaderConf, versionMap, BundleDepMap);
            AssetBundleMgr.Start();
        }

        public void Update()
        {
            Loader.Update();
            if (Loader.IsReady && !IsReady)
            {
                ResIdxMap.Load(Loader.GetCachePath(config.asset_map_file));
                IsReady = true;
            }
            if (IsReady)
            {
                AssetBundleMgr.Update();
            }
        }

        public void Shutdown()
        {
            AssetBundleMgr.Shutdown();
            Loader.Shutdown();
        }
    }
}
