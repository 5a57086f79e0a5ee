// Stand-in for UnityStandardAssets.ImageEffects.SunShafts (Unity's Standard Assets image effects): a
// plain camera effect component; only its enabled flag is used, and nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class SunShafts : MonoBehaviour
	{
	}
}
