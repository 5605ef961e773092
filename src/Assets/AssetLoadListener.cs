namespace Assets
{
    /// <summary>
    /// Called with an asset's name, its reference (null on failure) and status (0 ok, -1 failed).
    /// </summary>
    public delegate void AssetLoadListener(string name, AssetRef asset, int status);
}
