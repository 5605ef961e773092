namespace Assets
{
    /// <summary>
    /// A loaded asset and how many holders it has. Each Retain holds the asset's bundle once more
    /// and each Release lets go of one hold; AssetBundleMgr drops the asset when count reaches 0.
    /// </summary>
    public class AssetRef
    {
        private readonly AssetBundleMgr owner;

        public string Name { get; private set; }
        public UnityEngine.Object Asset { get; private set; }
        public int count;

        public AssetRef(AssetBundleMgr owner, string name, UnityEngine.Object asset)
        {
            this.owner = owner;
            Name = name;
            Asset = asset;
            count = 1;
        }

        public void Retain()
        {
            owner.AddAssetRef(Name);
            count++;
        }

        public void Release()
        {
            owner.SubAssetRef(Name);
            count--;
        }

        public void Destroy()
        {
            Asset = null;
        }
    }
}
