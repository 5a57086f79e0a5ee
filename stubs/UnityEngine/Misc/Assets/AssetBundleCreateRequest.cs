// Stand-in for UnityEngine.AssetBundleCreateRequest (Unity engine): an asynchronous bundle load.
// The bundle stand-in loads at once, so the request is done when it is made.
namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        private readonly AssetBundle m_assetBundle;

        internal AssetBundleCreateRequest(AssetBundle a_assetBundle)
        {
            m_assetBundle = a_assetBundle;
            Complete();
        }

        /// <summary>
        /// The bundle loaded, or null when it could not be.
        /// </summary>
        public AssetBundle assetBundle
        {
            get { return m_assetBundle; }
        }
    }
}
