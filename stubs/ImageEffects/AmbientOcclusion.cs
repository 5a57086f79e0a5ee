// Stand-in for UnityStandardAssets.CinematicEffects.AmbientOcclusion (Unity's Cinematic Image Effects):
// a plain camera effect component that keeps its settings; nothing is rendered.
using System;
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
	public class AmbientOcclusion : MonoBehaviour
	{
		public enum SampleCount
		{
			Medium,
			High,
		}

		[Serializable]
		public struct Settings
		{
			public float radius;
			public SampleCount sampleCount;
			public bool downsampling;
		}

		public Settings settings;
	}
}
