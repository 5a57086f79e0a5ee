// Stand-in for UnityStandardAssets.CinematicEffects.IAntiAliasing (Unity's Cinematic Image Effects):
// the common type of the anti-aliasing methods that AntiAliasing.current hands out.
namespace UnityStandardAssets.CinematicEffects
{
	public interface IAntiAliasing
	{
	}
}
