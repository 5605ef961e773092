using System.Collections.Generic;

namespace Assets
{
    /// <summary>
    /// The bundles each bundle needs loaded first, from the bundle list.
    /// </summary>
    public class BundleDepMap
    {
        private readonly Dictionary<string, string[]> deps = new Dictionary<string, string[]>();

        public void Set(string bundle, string[] dependencies)
        {
            deps[bundle] = dependencies;
        }

        /// <summary>
        /// Null when the bundle needs nothing else.
        /// </summary>
        public string[] GetDepBundles(string bundle)
        {
            string[] list;
            return bundle != null && deps.TryGetValue(bundle, out list) && list.Length > 0 ? list : null;
        }
    }
}
