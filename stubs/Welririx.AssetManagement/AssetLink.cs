// Part of the replacement of the platform, written from its callers.
namespace Welririx.AssetManagement
{
    /// <summary>The asset a record names (key 1 or less: none).</summary>
    public class AssetLink
    {
        public AssetLink(int assetKey)
        {
            AssetKey = assetKey;
        }

        public int AssetKey { get; private set; }
    }
}
