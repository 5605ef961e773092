// Stand-in for UnityEngine.AssetBundleRequest (engine): a load from a bundle; bundles are read when
// opened, so it is done at once.
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
            Finish();
        }

        public Object asset { get; }
    }
}
