// Stand-in for UnityStandardAssets.CinematicEffects.DepthOfField (Unity's Cinematic Image Effects): a
// plain camera effect component that keeps its quality, focus and blur settings; nothing is rendered.
using System;
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
	public class DepthOfField : MonoBehaviour
	{
		public enum QualityPreset
		{
			Simple,
			Medium,
			High,
		}

		[Serializable]
		public struct GlobalSettings
		{
			public QualityPreset quality;
		}

		[Serializable]
		public struct FocusSettings
		{
			public float fStops;
		}

		[Serializable]
		public struct BlurSettings
		{
			public float nearRadius;
			public float farRadius;
		}

		public GlobalSettings settings;

		public FocusSettings focus;

		public BlurSettings blur;
	}
}
