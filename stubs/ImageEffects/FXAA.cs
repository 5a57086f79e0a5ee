// Stand-in for UnityStandardAssets.CinematicEffects.FXAA (Unity's Cinematic Image Effects): the FXAA
// method of the AntiAliasing component, current while its method is Fxaa. The code sets nothing on it.
using System;

namespace UnityStandardAssets.CinematicEffects
{
	[Serializable]
	public class FXAA : IAntiAliasing
	{
	}
}
