// Stand-in for SSAOPro (the SSAO Pro screen-space ambient-occlusion package): a plain camera effect
// component that keeps its settings and enabled flag; nothing is rendered.
using UnityEngine;

public class SSAOPro : MonoBehaviour
{
	public enum SampleCount
	{
		Medium,
	}

	public SampleCount Samples;
	public int Downsampling;
	public float Bias;
}
