// Stand-in for UnityEngine.AssetBundleRequest (Unity engine): a load of assets from a bundle. The
// bundle stand-in loads at once, so the request is done when it is made.
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        private readonly Object[] m_allAssets;

        internal AssetBundleRequest(Object[] a_assets)
        {
            m_allAssets = a_assets;
            Complete();
        }

        /// <summary>
        /// The first asset loaded, or null when none was found.
        /// </summary>
        public Object asset
        {
            get { return m_allAssets.Length > 0 ? m_allAssets[0] : null; }
        }

        public Object[] allAssets
        {
            get { return m_allAssets; }
        }
    }
}
