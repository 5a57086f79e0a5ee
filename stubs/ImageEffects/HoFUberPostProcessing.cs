// Stand-in for Sapphire.PostProcess.HoFUberPostProcessing (Sapphire post-processing package): a plain
// camera effect component that keeps its bloom, lens dirt, chromatic aberration, vignette, dithering,
// gamma and overlay settings so that reads give back what was set; nothing is rendered.
using UnityEngine;

namespace Sapphire.PostProcess
{
	public class HoFUberPostProcessing : MonoBehaviour
	{
		public bool EnableBloom;
		public bool UseLowQualityBloom;
		public float Strength;
		public float LensDirtStrength;

		public bool EnableChromaticAberration;

		public bool EnableVignetting;
		public float VignetteRadius;

		public bool EnableDithering;

		public float GammaAdjustment = 1f;

		public bool EnableOverlayColor;
		public Color OverlayColor;
		public float OverlayColorContribution;

		public bool EnableOverlayTexture;
		public Texture2D OverlayTexture;
		public float OverlayTextureContribution;
	}
}
