// Stand-in for UnityEngine.SceneManagement.LoadSceneMode (Unity engine): Single replaces every loaded
// scene, Additive adds one.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }
}
