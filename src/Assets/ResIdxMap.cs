using System;
using System.Collections.Generic;
using System.IO;

namespace Assets
{
    /// <summary>
    /// Which bundle holds each asset, read from the asset map file: one "asset bundle" pair a
    /// line, blank lines and lines starting with '#' skipped.
    /// </summary>
    public class ResIdxMap
    {
        private readonly Dictionary<string, string> bundles = new Dictionary<string, string>();

        public void Load(string path)
        {
            bundles.Clear();
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2 && !parts[0].StartsWith("#"))
                {
                    bundles[parts[0]] = parts[1];
                }
            }
        }

        /// <summary>
        /// The bundle holding the asset, or null when no bundle lists it.
        /// </summary>
        public string GetBundle(string assetName)
        {
            string bundle;
            return !string.IsNullOrEmpty(assetName) && bundles.TryGetValue(assetName, out bundle) ? bundle : null;
        }
    }
}
