// Stand-in for Sapphire.PostProcess.ChromaticAberration (Sapphire post-processing package): a plain
// camera effect component that keeps its dispersion; nothing is rendered.
using UnityEngine;

namespace Sapphire.PostProcess
{
	public class ChromaticAberration : MonoBehaviour
	{
		public float Dispersion;
	}
}
