// Stand-in for UnityStandardAssets.CinematicEffects.SMAA (Unity's Cinematic Image Effects): the SMAA
// method of the AntiAliasing component; keeps its quality settings and temporal flag. The presets hold
// the edge threshold and search steps of SMAA's Low, Medium and High quality levels.
using System;

namespace UnityStandardAssets.CinematicEffects
{
	[Serializable]
	public class SMAA : IAntiAliasing
	{
		public enum Quality
		{
			Low,
			Medium,
			High,
		}

		[Serializable]
		public struct QualitySettings
		{
			public float threshold;
			public int maxSearchSteps;

			/// <summary>
			/// Indexed by Quality.
			/// </summary>
			public static QualitySettings[] presetQualitySettings =
			{
				new QualitySettings { threshold = 0.15f, maxSearchSteps = 4 },
				new QualitySettings { threshold = 0.1f, maxSearchSteps = 8 },
				new QualitySettings { threshold = 0.1f, maxSearchSteps = 16 },
			};
		}

		[Serializable]
		public struct TemporalSettings
		{
			public bool enabled;
		}

		public QualitySettings quality = QualitySettings.presetQualitySettings[(int)Quality.High];

		public TemporalSettings temporal;
	}
}
