// Stand-in for Sapphire.PostProcess.Glare (Sapphire post-processing package): a plain camera effect
// component; only its enabled flag is used, and nothing is rendered.
using UnityEngine;

namespace Sapphire.PostProcess
{
	public class Glare : MonoBehaviour
	{
	}
}
