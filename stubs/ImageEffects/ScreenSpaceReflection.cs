// Stand-in for UnityStandardAssets.CinematicEffects.ScreenSpaceReflection (Unity's Cinematic Image
// Effects): a plain camera effect component; only its enabled flag is used, and nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
	public class ScreenSpaceReflection : MonoBehaviour
	{
	}
}
