// Stand-in for UnityEngine.AssetBundleManifest (Unity engine): the asset that lists a build's
// bundles. The callers only load it from its bundle and hand it on.
namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
    }
}
