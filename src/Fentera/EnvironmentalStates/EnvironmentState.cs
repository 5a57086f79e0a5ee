using UnityEngine;

namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// One look of a level: its sky, sun, ambient light and fog, its water, sand and snow, its
	/// wind and lightning, and which type, caravan type and region it stands for.
	/// </summary>
	public class EnvironmentState : ScriptableObject
	{
		[Header("Identity")]
		public string Name;
		public EnvironmentStateType Type;
		public EnvironmentStateCaravanType CaravanType;
		public EnvironmentStateRegion Region;

		[Header("Sky and light")]
		public Material Skybox;
		public GameObject SunLight;
		public float EnvironmentLightingIntensity = 1f;
		public UnityEngine.Rendering.AmbientMode AmbientMode = UnityEngine.Rendering.AmbientMode.Trilight;
		public Color AmbientSkyColor = Color.white;
		public Color AmbientEquatorColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public Color AmbientGroundColor = Color.black;
		public Color GlobalTint = Color.white;

		[Header("Distance fog")]
		public bool UseDistanceFog;
		public Color FogDistanceColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public float FogDistanceDensity = 0.01f;

		[Header("Height fog")]
		public bool UseHeightFog;
		public float FogHeight0;
		public float FogHeight1;
		public float FogHeightDensity0;
		public float FogHeightDensity1;
		public float FogStartDistance0;
		public float FogStartDistance1;
		public Color FogColor0 = new Color(0.5f, 0.5f, 0.5f, 1f);
		public Color FogColor1 = new Color(0.5f, 0.5f, 0.5f, 1f);
		public bool SunContribution;
		public bool UseFogDensityCurve;
		public AnimationCurve FogDensityCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);

		[Header("Water")]
		public float WaterLevel;
		public float Wetness;
		public Color WaterColor = Color.white;
		public float WaterTiling = 1f;
		public float WaterRippleTiling = 1f;
		public float WaterWaveSpeed;
		public float WaterWaveStrength;
		public float WaterWaveDirection;
		public float WaterDropRippleStrength;
		public Texture GlobalWaterWaveNormaMap;
		public Texture GlobalWaterDropRippleMap;
		public bool UseWaterCurve;
		public AnimationCurve GlobalWaterCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);

		[Header("Secondary layer")]
		public float SecondaryLevel;
		public float SecondaryTiling = 1f;
		/// <summary>
		/// The index of the vertex colour channel that marks where the secondary (sand) layer shows.
		/// </summary>
		public int SecondaryChannel;
		public Texture GlobalSecondaryMap;
		public Texture GlobalSecondaryMetallicMap;
		public Texture GlobalSecondaryNormalMap;

		[Header("Weather")]
		public bool EnableSnow;
		public EnvironmentStateWindAmount WindAmount;
		public bool Lightning;
		public float LightningAmount = 0.25f;
	}
}
