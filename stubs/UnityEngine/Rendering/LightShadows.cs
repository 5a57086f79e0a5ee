// Stand-in for UnityEngine.LightShadows (Unity engine): the kind of shadows a light casts.
namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Soft = 2
    }
}
