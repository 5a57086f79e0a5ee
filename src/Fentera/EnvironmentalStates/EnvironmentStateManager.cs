/*
 * Applies environment states (lighting, skybox, fog, water, sand, snow and wind) to the scene that
 * holds this component. A flat state asset is written into render settings, shader globals,
 * terrains and the camera's layered fog. A scene state is loaded additively through the asset
 * bundle manager. On Awake the component gathers reflection probes, dependency components and
 * terrains from its own scene, and SetUpState later pushes each new state to all of them. The
 * ChangeState overloads pick a state by name, type flags, caravan type or region, choosing
 * randomly among matches, and end in either ChangeState(EnvironmentState) or the
 * ChangeStateSceneAsync coroutine; RemoveCurrentState resets most shader globals, fog and the sun
 * to neutral values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using System.IO;

using Fentera.Cameras;
using Fentera.Environment;

namespace Fentera.EnvironmentalStates
{
	/// <summary>
	/// Awake, OnEnable, OnDisable and Update also run in the editor, which is why objects are
	/// removed with DestroyImmediate: Destroy is not allowed outside play mode.
	/// </summary>
	[ExecuteInEditMode]
	public class EnvironmentStateManager : MonoBehaviour
	{
		/// <summary>
		/// Holds the most recently awoken or enabled manager; teardown clears it only if it still
		/// points at the instance being torn down, so a newer manager is not unset by an older one.
		/// </summary>
		static private EnvironmentStateManager s_instance;

		[SerializeField]
		private bool m_enableDebugUI;

		[SerializeField]
		private bool m_forceStateRefresh;

		[SerializeField]
		private EnvironmentState[] m_environmentStates;

		[SerializeField]
		private EnvironmentStateScene[] m_environmentStateScenes;

		[SerializeField]
		private GameObject m_sunLightGO;

		/// <summary>
		/// Set before SetUpState runs, because SetUpState's dependency loops and the curve
		/// coroutines read the state back from here rather than from their argument.
		/// </summary>
		private EnvironmentState m_currentState = null;

        /// <summary>
        /// Serialized so it can be set in the inspector; at runtime it changes only through
        /// ChangeFaction.
        /// </summary>
        [SerializeField]
        private EnvironmentStateFaction m_currentFaction;

        /// <summary>
        /// Filled through AddWindAffectedProp and RemoveWindAffectedProp, and stepped each frame by
        /// Update.
        /// </summary>
        private List<EnvironmentStateWindAffectedProp> m_windAffectedProps = new List<EnvironmentStateWindAffectedProp>(10);

		/// <summary>
		/// This list and the next three are refilled by FindEnvironmentComponents and emptied in
		/// OnDisable; SetUpState walks the probe and dependency lists, and the terrain list gets
		/// grass-waving values.
		/// </summary>
		private List<EnvironmentStateReflectionProbe> m_reflectionProbes = new List<EnvironmentStateReflectionProbe>(2);

		private List<EnvironmentStateTypeDependency> m_typeDependencies = new List<EnvironmentStateTypeDependency>(5);

		private List<EnvironmentStateCaravanTypeDependency> m_caravanTypeDependencies = new List<EnvironmentStateCaravanTypeDependency>(5);

        private List<Terrain> m_terrains = new List<Terrain>(5);

		[SerializeField]
		private ReflectionProbe m_reflectionProbe;


		/// <summary>
		/// The additive scene state now loaded or being loaded; it is null after an unload, and it
		/// stays null when ChangeStateSceneAsync finds the scene already open.
		/// </summary>
		private EnvironmentStateScene m_currentStateScene;

		/// <summary>
		/// The latest additive load only; it is never cleared, so IsLoadingAdditiveState reflects
		/// whether this operation has finished.
		/// </summary>
		private AssetBundleLoadOperation m_loadOperation;

		/// <summary>
		/// Raised after SetUpState has run; it also fires with null from RemoveCurrentState and
		/// when ChangeState receives null.
		/// </summary>
		public Action<EnvironmentState> OnCurrentStateChanged;

		public Action<EnvironmentStateFaction> OnCurrentFactionChanged;

		static public EnvironmentStateManager Instance
		{
			get { return s_instance; }
		}

		public bool EnableDebugUI
		{
			get { return m_enableDebugUI; }
			set { m_enableDebugUI = value; }
		}

		public EnvironmentState[] EnvironmentStates
		{
			get { return m_environmentStates; }
			set { m_environmentStates = value; }
		}

		public EnvironmentStateScene[] EnvironmentStateScenes
		{
			get { return m_environmentStateScenes; }
			set { m_environmentStateScenes = value; }
		}

		public EnvironmentState CurrentState
		{
			get { return m_currentState; }
		}

        public EnvironmentStateFaction CurrentFaction
        {
            get { return m_currentFaction; }
        }

		public EnvironmentStateScene CurrentStateScene
		{
			get { return m_currentStateScene; }
			set { m_currentStateScene = value; }
		}

		public bool IsLoadingAdditiveState
		{
			get
			{
				if (m_loadOperation == null)
				{
					return false;
				}
				return !m_loadOperation.IsDone();
			}
		}

		/// <summary>
		/// OnEnable follows Awake on the first enable, so both set the singleton; OnEnable alone
		/// runs on later re-enables, including domain reloads in the editor.
		/// </summary>
		void OnEnable()
		{
			s_instance = this;

			SetUpReflectionProbe();
		}

		void OnDisable()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}

			// The component lists are not refilled on re-enable, so after a disable/enable cycle
			// they stay empty until FindEnvironmentComponents is called again.
			m_reflectionProbes.Clear();
			m_typeDependencies.Clear();
			m_caravanTypeDependencies.Clear();
			m_terrains.Clear();
		}

		void Awake()
		{
			s_instance = this;

			// Gathering runs before any state is applied, so later ChangeState calls reach the
			// probes, dependencies and terrains found here.
			FindEnvironmentComponents();

			SetUpReflectionProbe();
		}


		void OnDestroy()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}
		}

		/// <summary>
		/// Rebuilds the four component lists, keeping only objects whose GameObject belongs to the
		/// same scene as this manager; objects in additively loaded state scenes or other scenes
		/// are skipped.
		/// </summary>
		public void FindEnvironmentComponents()
		{
			m_reflectionProbes.Clear();
            // FindObjectsOfType only returns active objects, so inactive probes and terrains are
            // not collected.
            EnvironmentStateReflectionProbe[] l_reflectionProbes = FindObjectsOfType(typeof(EnvironmentStateReflectionProbe)) as EnvironmentStateReflectionProbe[];

			for (int i = 0; i < l_reflectionProbes.Length; i++)
			{
				if (l_reflectionProbes[i].gameObject.scene == gameObject.scene)
				{
					m_reflectionProbes.Add(l_reflectionProbes[i]);
				}
			}

			m_typeDependencies.Clear();
			// Resources.FindObjectsOfTypeAll also returns inactive objects and loaded assets such
			// as prefabs; the scene comparison filters out the assets, whose scene never equals a
			// loaded scene.
			EnvironmentStateTypeDependency[] l_typeDependencies = Resources.FindObjectsOfTypeAll(typeof(EnvironmentStateTypeDependency)) as EnvironmentStateTypeDependency[];

			for (int i = 0; i < l_typeDependencies.Length; i++)
			{
				if (l_typeDependencies[i].gameObject.scene == gameObject.scene)
				{
					m_typeDependencies.Add(l_typeDependencies[i]);
				}
			}

			m_caravanTypeDependencies.Clear();
			EnvironmentStateCaravanTypeDependency[] l_caravanTypeDependencies = Resources.FindObjectsOfTypeAll(typeof(EnvironmentStateCaravanTypeDependency)) as EnvironmentStateCaravanTypeDependency[];

			for (int i = 0; i < l_caravanTypeDependencies.Length; i++)
			{
				if (l_caravanTypeDependencies[i].gameObject.scene == gameObject.scene)
				{
					m_caravanTypeDependencies.Add(l_caravanTypeDependencies[i]);
				}
			}

            m_terrains.Clear();
            Terrain[] l_terrains = FindObjectsOfType(typeof(Terrain)) as Terrain[];

			for (int i = 0; i < l_terrains.Length; i++)
			{
				if (l_terrains[i].gameObject.scene == gameObject.scene)
				{
					m_terrains.Add(l_terrains[i]);
				}
			}
		}

        /// <summary>
        /// Only stores the faction and notifies listeners; no render or shader setting changes
        /// here.
        /// </summary>
        public void ChangeFaction(EnvironmentStateFaction a_faction)
        {
            Debug.Log("Changing environment faction to: " + a_faction);

            m_currentFaction = a_faction;

            if (OnCurrentFactionChanged != null)
            {
                OnCurrentFactionChanged(m_currentFaction);
            }
        }

		/// <summary>
		/// Looks the name up among flat states first, then among scene states. Both loops run, so a
		/// name present in both arrays applies the flat state and also starts loading the scene.
		/// </summary>
		public void ChangeState (string a_stateName)
		{
			if(EnvironmentStates == null || EnvironmentStates.Length == 0)
            {
				if(EnvironmentStateScenes == null || EnvironmentStateScenes.Length == 0)
                {
					Debug.LogError ("Could not change environmental state to [" + a_stateName + "] as no environmental states currently exists.");
					return;
				}
			}

			bool l_found = false;

			for (int i = 0; i < EnvironmentStates.Length; i++) 
			{
				EnvironmentState l_state = EnvironmentStates[i];
				if(l_state == null)
				{
					Debug.LogError ("Null environment state in environment state manager");
					continue;
				}

				if (l_state.Name == a_stateName) 
				{
					Debug.Log ("Changing environment state to: " + l_state.Name);
					ChangeState (l_state);
					l_found = true;
					break;
				}
			}

			// The first scene state with a matching name starts its load as a coroutine, so the
			// change completes over later frames, not within this call.
			for (int i = 0; i < EnvironmentStateScenes.Length; i++) 
			{
				EnvironmentStateScene l_environmentState = EnvironmentStateScenes[i];
				if (l_environmentState.Name == a_stateName) 
				{
					StartCoroutine (ChangeStateSceneAsync (l_environmentState));
					l_found = true;
					break;
				}
			}

			if(!l_found)
            {
				Debug.LogError ("Could not find environment state: " + a_stateName);
			}
		}

		/// <summary>
		/// Does nothing when the requested scene state is already current; otherwise it unloads the
		/// current one before loading the new one.
		/// </summary>
		private IEnumerator ChangeStateSceneAsync(EnvironmentStateScene a_environmentStateScene)
		{
			if(m_currentStateScene != a_environmentStateScene)
			{
				// Yielding the AsyncOperation waits until the unload finishes; when
				// UnloadStateScene returns null, the yield just skips one frame.
				yield return UnloadStateScene ();

				string l_bundleName;
				string l_assetName;

				AssetBundleManager.RefToBundleAndAsset(a_environmentStateScene.AdditiveScene, out l_bundleName, out l_assetName);

				// The bundle reference resolves to an asset path, and the scene name is its file
				// name without extension, so "Assets/Scenes/Rain.unity" becomes "Rain".
				var l_sceneName = Path.GetFileNameWithoutExtension(l_assetName);

				// If a scene with that name is already loaded, no second copy is loaded, and
				// m_currentStateScene is left null because the unload above already cleared it.
				for(int i = 0; i < SceneManager.sceneCount; i++)
				{
					if(SceneManager.GetSceneAt(i).name == l_sceneName)
					{
						yield break;
					}
				}

                // Marked current before the load starts, so a second request for the same scene
                // state while loading is ignored by the check at the top.
                m_currentStateScene = a_environmentStateScene;
					
				m_loadOperation = AssetBundleManager.Instance.LoadLevelAsync (a_environmentStateScene.AdditiveScene, true, true);
				yield return m_loadOperation;
			}
		}

		/// <summary>
		/// Clears m_currentStateScene before the unload starts and returns the operation so callers
		/// can wait on it; returns null when nothing is loaded or the scene name is null.
		/// </summary>
		public AsyncOperation UnloadStateScene ()
		{
			if (m_currentStateScene != null) 
			{
				var l_sceneName = m_currentStateScene.SceneName;
				m_currentStateScene = null;
                if (l_sceneName != null)
                {
				    return SceneManager.UnloadSceneAsync (l_sceneName);
                }
			}
			return null;
		}

		/// <summary>
		/// When scene states exist, they are matched by exact Type equality and the flat states are
		/// ignored entirely; otherwise flat states are matched as bit flags.
		/// </summary>
		public void ChangeState (EnvironmentStateType a_stateType)
		{
			if (m_environmentStateScenes != null && m_environmentStateScenes.Length > 0) 
			{
				List<EnvironmentStateScene> l_potentialStates = new List<EnvironmentStateScene>();

				for (int i = 0; i < m_environmentStateScenes.Length; i++) 
				{
					EnvironmentStateScene l_scene = m_environmentStateScenes [i];
					if (l_scene.Type == a_stateType) 
					{
						l_potentialStates.Add (l_scene);
					}
				}

				if (l_potentialStates.Count > 0) 
				{
					int l_randomState = l_potentialStates.Count > 0 ? UnityEngine.Random.Range (0, l_potentialStates.Count) : 0;
					StartCoroutine (ChangeStateSceneAsync (l_potentialStates [l_randomState]));
				}
				else  
				{
					// No scene has the requested type, so the first scene state in the array is
					// used as a fallback.
					StartCoroutine (ChangeStateSceneAsync (m_environmentStateScenes [0]));
				}

				return;
			}

			if(EnvironmentStates == null || EnvironmentStates.Length == 0)
            {
				Debug.LogError ("Could not change environmental state to [" + a_stateType + "] as no environmental states currently exists.");
				return;
			}

			List<EnvironmentState> l_states = new List<EnvironmentState> (1);

			for (int i = 0; i < EnvironmentStates.Length; i++) 
			{
				if(EnvironmentStates[i] == null)
				{
					Debug.LogError ("Null environment state in environment state manager");
					continue;
				}

				// Keeps a flat state when all of its type bits are set in the request. For
				// example, a request of 0b0110 and a state of 0b0010 give 0b0110 & 0b0010 =
				// 0b0010, so it matches, while a state of 0b1000 gives 0 and does not. A state
				// whose Type is 0 matches any request.
				if ((a_stateType & EnvironmentStates [i].Type) == EnvironmentStates [i].Type) 
				{
					l_states.Add (EnvironmentStates [i]);
				}
			}

			// A single match is applied directly; two or more are picked uniformly, because
			// Random.Range with integers excludes its upper bound.
			if (l_states.Count == 1) 
			{
				ChangeState (l_states [0]);
			} 
			else if (l_states.Count > 1) 
			{
				int l_state = UnityEngine.Random.Range (0, l_states.Count);
				ChangeState (l_states [l_state]);
			} 
			else 
			{
				// With no flag match, the first flat state is applied instead through
				// SetFirstState.
				Debug.LogError ("Could not find environment state with type: " + a_stateType);
				SetFirstState ();
			}
		}

		/// <summary>
		/// Mirrors the type overload but matches on CaravanType, with extra logging for each viable
		/// state.
		/// </summary>
		public void ChangeState(EnvironmentStateCaravanType a_stateType)
		{
            Debug.Log("Changing Caravan State to " + a_stateType);
			if (m_environmentStateScenes != null && m_environmentStateScenes.Length > 0) 
			{
				List<EnvironmentStateScene> l_potentialStates = new List<EnvironmentStateScene>();

				for (int i = 0; i < m_environmentStateScenes.Length; i++) 
				{
					EnvironmentStateScene l_scene = m_environmentStateScenes [i];
					if (l_scene.CaravanType == a_stateType) 
					{
						l_potentialStates.Add (l_scene);
					}
				}

				if (l_potentialStates.Count > 0) 
				{
					int l_randomState = l_potentialStates.Count > 0 ? UnityEngine.Random.Range (0, l_potentialStates.Count) : 0;
					StartCoroutine (ChangeStateSceneAsync (l_potentialStates [l_randomState]));
				}
				else  
				{
					StartCoroutine (ChangeStateSceneAsync (m_environmentStateScenes [0]));
				}

				return;
			}

			if(EnvironmentStates == null || EnvironmentStates.Length == 0)
			{
				Debug.LogError ("Could not change environmental state to [" + a_stateType + "] as no environmental states currently exists.");
				return;
			}

			List<EnvironmentState> l_states = new List<EnvironmentState> (1);

			for (int i = 0; i < EnvironmentStates.Length; i++) 
			{
				if(EnvironmentStates[i] == null)
				{
					Debug.LogError ("Null environment state in environment state manager");
					continue;
				}

				// States whose CaravanType is None are excluded before the subset test, so an
				// untagged state is never picked for a caravan request.
				if (EnvironmentStates [i].CaravanType != EnvironmentStateCaravanType.None && (a_stateType & EnvironmentStates [i].CaravanType) == EnvironmentStates [i].CaravanType) 
				{
                    Debug.Log("Found viable environment state: " + EnvironmentStates[i].Name);
					l_states.Add (EnvironmentStates [i]);

				}
			}

			if (l_states.Count == 1) 
			{
                Debug.Log("Changing environment state to: " + l_states[0].Name);
                ChangeState (l_states [0]);
			} 
			else if (l_states.Count > 1) 
			{
				int l_state = UnityEngine.Random.Range (0, l_states.Count);
                Debug.Log("Changing environment state to: " + l_states[l_state].Name);
                ChangeState (l_states [l_state]);
			} 
			else 
			{
				Debug.LogError ("Could not find environment state with type: " + a_stateType);
				Debug.Log ("Setting first state");
				SetFirstState ();
			}
		}

		/// <summary>
		/// Works on flat states only and takes the first one whose region matches, in array order,
		/// with no random choice.
		/// </summary>
		public void ChangeState (EnvironmentStateRegion a_stateRegion)
		{

			if (EnvironmentStates == null || EnvironmentStates.Length == 0) 
			{
				Debug.LogError ("Could not change environmental state to [" + a_stateRegion + "] as no environmental states currently exists.");
				return;
			}

			for (int i = 0; i < EnvironmentStates.Length; i++) 
			{
				if (EnvironmentStates [i] == null) 
				{
					Debug.LogError ("Null environment state in environment state manager");
					continue;
				}

				if (EnvironmentStates [i].Region == a_stateRegion) 
				{
					Debug.Log ("Changing environment state to: " + EnvironmentStates [i].Name);
					ChangeState (EnvironmentStates [i]);
					return;
				}
			}

			Debug.LogError ("Could not find environment state with region: " + a_stateRegion);
			return;
					
		}

		/// <summary>
		/// Assigns, sets up, then notifies, in that order, so listeners see the fully applied
		/// state. A null argument still becomes current and is broadcast, although SetUpState logs
		/// and returns early.
		/// </summary>
		public void ChangeState(EnvironmentState a_state)
        {
            m_currentState = a_state;
            SetUpState(m_currentState);
            if (OnCurrentStateChanged != null)
            {
                OnCurrentStateChanged(m_currentState);
            }
        }

		/// <summary>
		/// Listeners are told the state is gone before the globals are reset, so their handlers run
		/// while the old render settings are still in place.
		/// </summary>
		public void RemoveCurrentState ()
		{ 
			m_currentState = null;
			if (OnCurrentStateChanged != null)
			{
				OnCurrentStateChanged (null);
			}
			RenderSettings.skybox = null;
			if (m_sunLightGO != null) 
			{
				// The sun instance created by SetUpSunRealTime is destroyed here; the reference
				// becomes Unity-null, so the next SetUpSunRealTime skips its own destroy.
				DestroyImmediate (m_sunLightGO);
			}

			Shader.SetGlobalFloat ("_gWaterLevelHeight", 0f);
            Shader.SetGlobalFloat("_gSandHeight", 0f);
            Shader.SetGlobalColor("_gWaterColor", Color.white);
            Shader.SetGlobalFloat("_gWetness", 0f);
            // Black is what SetUpState writes for a white GlobalTint, because it stores the
            // inverted tint.
            Shader.SetGlobalColor("_gEnvironmentTint", Color.black);
            Shader.SetGlobalInt("_gWaterEnabled", 0);
            Shader.SetGlobalInt("_gSecondaryEnabled", 0);
            Shader.SetGlobalInt("_gSnowEnabled", 0);
            Shader.SetGlobalInt("_gWaterDropsEnabled", 0);

            RenderSettings.fog = false;
            RenderSettings.fogColor = Color.white;
            RenderSettings.fogDensity = 0.01f;

            // Looks for the player camera first and falls back to the 3D UI camera, the same
            // lookup that SetUpState uses.
            Camera l_currentCamera = null;
            if (PlayerCamera.Instance != null)
            {
                l_currentCamera = (Camera)PlayerCamera.Instance.GetComponent(typeof(Camera));
            }

            if (l_currentCamera == null)
            {
                if (UICamera3D.Instance != null)
                {
                    l_currentCamera = (Camera)UICamera3D.Instance.GetComponent(typeof(Camera));
                }
            }

            if (l_currentCamera != null)
            {
                DistanceAndHeightFog f = (DistanceAndHeightFog)l_currentCamera.GetComponent(typeof(DistanceAndHeightFog));
                if (f != null)
                {
                    f.enabled = false;
                }
            }

			// These -1 values match what SetUpState writes for EnvironmentStateWindAmount.None.
			Shader.SetGlobalFloat("_gWindIntensity", -1f);
			Shader.SetGlobalFloat("_gWindScale", -1f);

            if (LightningManager.Instance)
            {
                LightningManager.Instance.DisableLightning();
            }

		}

		/// <summary>Sets up the scene</summary>
		private void SetUpState( EnvironmentState a_state)
		{
			if(a_state == null)
			{
			    Debug.LogError ("Attempting to set state to null state");
				return;
			}

            // The camera is resolved here only for the layered fog setup further down; without a
            // camera, the fog is skipped with a warning.
            Camera l_currentCamera = null;
            if (PlayerCamera.Instance != null)
            {
                l_currentCamera = (Camera)PlayerCamera.Instance.GetComponent(typeof(Camera));
            }

            if (l_currentCamera == null)
            {
                if (UICamera3D.Instance != null)
                {
                    l_currentCamera = (Camera)UICamera3D.Instance.GetComponent(typeof(Camera));
                }
            }

			// Stops every coroutine on this behaviour, including curve animations from a previous
			// state and any pending ChangeStateSceneAsync, so an old fog curve cannot keep
			// rescaling the new densities.
			StopAllCoroutines ();
			SetUpReflectionProbe ();
			SetRenderSettings (a_state);
			// The sun is created before the lightning and fog setup because both read the new
			// m_sunLightGO instance.
			SetUpSunRealTime (a_state);

            if (LightningManager.Instance)
            {
			    if(a_state.Lightning)
                {
                    LightningManager.Instance.LightningAmount = a_state.LightningAmount;
				    if (m_sunLightGO)
                    {
				        LightningManager.Instance.MainLight = m_sunLightGO.GetComponent<Light>();
				    }
                    else
                    {
				        LightningManager.Instance.MainLight = null;
				    }
				    LightningManager.Instance.EnableLightning();
			    }
                else
                {
				    LightningManager.Instance.DisableLightning();
			    }
            }
            else if (a_state.Lightning)
            {
			    Debug.LogError("Environment state wants lightning, but no lightning manager instance exists.");
			}

			// Terrain grass-waving strength follows the wind amount (None 0, Low 0.25, Medium 0.5,
			// High 0.75), while the amount and speed stay fixed at 0.35 and 4.
			for (int i = 0; i < m_terrains.Count; i++) {
				m_terrains[i].terrainData.wavingGrassAmount = 0.35f;
				m_terrains[i].terrainData.wavingGrassSpeed = 4f;

				switch (a_state.WindAmount) 
				{
				case EnvironmentStateWindAmount.None:
					m_terrains [i].terrainData.wavingGrassStrength = 0f;
					break;

				case EnvironmentStateWindAmount.Low:
					m_terrains [i].terrainData.wavingGrassStrength = 0.25f;
					break;

				case EnvironmentStateWindAmount.Medium:
					m_terrains [i].terrainData.wavingGrassStrength = 0.5f;
					break;

				case EnvironmentStateWindAmount.High:
					m_terrains [i].terrainData.wavingGrassStrength = 0.75f;
					break;
				}

			}
				
			Shader.SetGlobalFloat ("_gWaterLevelHeight", a_state.WaterLevel);
			Shader.SetGlobalFloat("_gWaterDropRippleStrength", a_state.WaterDropRippleStrength);
			Shader.SetGlobalFloat ("_gSandHeight", a_state.SecondaryLevel);

			Shader.SetGlobalColor ("_gWaterColor", a_state.WaterColor);
			Shader.SetGlobalFloat ("_gWetness", a_state.Wetness);

			Shader.SetGlobalFloat ("_gWaterTiling", a_state.WaterTiling);
			Shader.SetGlobalFloat("_gWaterRippleTiling", a_state.WaterRippleTiling);
			Shader.SetGlobalFloat("_gWaterWaveSpeed", a_state.WaterWaveSpeed);
			Shader.SetGlobalFloat("_gWaterWaveStrength", a_state.WaterWaveStrength);
			Shader.SetGlobalFloat("_gWaterWaveDirection", a_state.WaterWaveDirection);

			Shader.SetGlobalFloat ("_gSandTiling", a_state.SecondaryTiling);
			Shader.SetGlobalInt ("_gVertexColorSecondary", (int)a_state.SecondaryChannel);

			// The tint is stored inverted with alpha 1, so a GlobalTint of (0.2, 0.5, 1) is
			// written as (0.8, 0.5, 0).
			Shader.SetGlobalColor ("_gEnvironmentTint", new Color(1- a_state.GlobalTint.r, 1- a_state.GlobalTint.g, 1- a_state.GlobalTint.b));

            // The curve coroutine overwrites the water level and wetness written just above on
            // every frame until the curve ends.
            if(a_state.UseWaterCurve)
            {
                StartCoroutine(ApplyWaterCurve());
            }

			// Each texture is bound only when the state supplies one; a null slot leaves the
			// texture from the previous state bound globally.
			if (a_state.GlobalWaterWaveNormaMap != null) 
			{
				Shader.SetGlobalTexture ("_gWaterWaveNormalMap", a_state.GlobalWaterWaveNormaMap);
			}
			if (a_state.GlobalWaterDropRippleMap != null) 
			{
				Shader.SetGlobalTexture ("_gWaterDropRippleMap", a_state.GlobalWaterDropRippleMap);
			}
			if (a_state.GlobalSecondaryMap != null) 
			{
				Shader.SetGlobalTexture ("_gSandMap", a_state.GlobalSecondaryMap);
			}
			if (a_state.GlobalSecondaryMetallicMap != null) 
			{
				Shader.SetGlobalTexture ("_gSandMetallicGlossMap", a_state.GlobalSecondaryMetallicMap);
			}

			if (a_state.GlobalSecondaryNormalMap != null) 
			{
				Shader.SetGlobalTexture ("_gSandNormalMap", a_state.GlobalSecondaryNormalMap);
			}

			// Water is on when either value is positive, so WaterLevel 0 with Wetness 0.3 turns
			// _WATER on while the drops check below stays off.
			if(a_state.WaterLevel > 0 || a_state.Wetness > 0)
            {
                Shader.EnableKeyword("_WATER");
                Shader.SetGlobalInt("_gWaterEnabled", 1);
            }
            else
            {
				Shader.DisableKeyword("_WATER");
				Shader.SetGlobalInt("_gWaterEnabled", 0);
			}

            // Drops need both standing water and a positive ripple strength.
            if( a_state.WaterLevel > 0 && a_state.WaterDropRippleStrength > 0)
            {
				Shader.SetGlobalInt("_gWaterDropsEnabled", 1);
			}
			else
			{
				Shader.SetGlobalInt("_gWaterDropsEnabled", 0);
			}

            if(a_state.SecondaryLevel > 0)
            {
				Shader.SetGlobalInt("_gSecondaryEnabled", 1);
			}
            else  
            {
				Shader.SetGlobalInt("_gSecondaryEnabled", 0);
			}

			if( a_state.EnableSnow)
			{
				Shader.EnableKeyword("SNOW_ON");
				Shader.SetGlobalInt("_gSnowEnabled", 1);
			}
			else
			{
				Shader.DisableKeyword("SNOW_ON");
				Shader.SetGlobalInt("_gSnowEnabled", 0);
			}


            //Set up layered fog on camera
            if (l_currentCamera != null)
            {
                DistanceAndHeightFog l_fog = (DistanceAndHeightFog)l_currentCamera.GetComponent(typeof(DistanceAndHeightFog));
                if (l_fog != null)
                {
                    l_fog.enabled = a_state.UseHeightFog;
                    l_fog.height = a_state.FogHeight0;
                    l_fog.height1 = a_state.FogHeight1;
                    l_fog.heightDensity = a_state.FogHeightDensity0;
                    l_fog.heightDensity1 = a_state.FogHeightDensity1;
                    l_fog.startDistance = a_state.FogStartDistance0;
                    l_fog.startDistance1 = a_state.FogStartDistance1;
                    l_fog.heightFogColor = a_state.FogColor0;
                    l_fog.heightFogColor1 = a_state.FogColor1;

                    l_fog.sunContribution = false;
                    // Sun contribution is on only when the state has a sun prefab, the instance
                    // exists, it carries a Light, and SunContribution is set. If the instance
                    // lacks a Light, SunTransform keeps its previous value.
                    if (a_state.SunLight != null && m_sunLightGO != null)
                    {
                        Light l_sunLight = m_sunLightGO.GetComponent<Light>();
                        if (l_sunLight != null)
                        {
                            l_fog.SunTransform = m_sunLightGO.transform;
                            l_fog.SunColor = l_sunLight.color;
                            if (a_state.SunContribution)
                            {
                                l_fog.sunContribution = true;
                            }
                        }
                    }
                    else
                    {
                        l_fog.SunTransform = null;
                    }

                    // The fog curve captures the densities assigned above as its baseline as soon
                    // as it starts, because a coroutine runs synchronously up to its first yield.
                    if(a_state.UseFogDensityCurve)
                    {
                        StartCoroutine(ApplyFogIntensityCurve(l_fog));
                    }

                    
                }
                else
                {
                    Debug.LogWarning("Could not apply layered fog");
                }
            }
            else
            {
                Debug.LogWarning("Could not apply layered fog");
            }

			// The shader wind scale differs from the terrain mapping: None writes -1, Low writes
			// 0, Medium 0.25 and High 0.5, and the scale is 0 except for None.
			switch(a_state.WindAmount)
			{
			    case EnvironmentStateWindAmount.None:
				    Shader.SetGlobalFloat("_gWindIntensity", -1f);
				    Shader.SetGlobalFloat("_gWindScale", -1f);
				    break;

			    case EnvironmentStateWindAmount.Low:
				    Shader.SetGlobalFloat("_gWindIntensity", 0f);
				    Shader.SetGlobalFloat("_gWindScale", 0f);
				    break;

			    case EnvironmentStateWindAmount.Medium:
				    Shader.SetGlobalFloat("_gWindIntensity", 0.25f);
				    Shader.SetGlobalFloat("_gWindScale", 0f);
				    break;

			    case EnvironmentStateWindAmount.High:
				    Shader.SetGlobalFloat("_gWindIntensity", 0.5f);
				    Shader.SetGlobalFloat("_gWindScale", 0f);
				    break;
			}
			// Runs after the skybox and ambient settings so the GI environment refresh picks them
			// up.
			StartCoroutine (UpdateDynamicGI());

			// These notifications use m_currentState, which ChangeState assigned before calling
			// this method.
			for (int i = 0; i < m_reflectionProbes.Count; i++) 
			{
				m_reflectionProbes[i].UpdateProbe(m_currentState);
			}

			for (int i = 0; i < m_typeDependencies.Count; i++) 
			{
				m_typeDependencies[i].OnStateChanged(m_currentState);
			}

			for (int i = 0; i < m_caravanTypeDependencies.Count; i++) 
			{
				m_caravanTypeDependencies[i].OnStateChanged(m_currentState);
			}
		}

		/// <summary>
		/// A threshold of 0 makes realtime GI update on any change for 0.25 seconds, then
		/// float.MaxValue stops further automatic updates until the next state change.
		/// </summary>
		private IEnumerator UpdateDynamicGI()
		{
			DynamicGI.updateThreshold = 0f;
			DynamicGI.synchronousMode = false;
			DynamicGI.UpdateEnvironment();
			yield return new WaitForSeconds(0.25f);
			DynamicGI.updateThreshold = float.MaxValue;
			yield break;
		}

		/// <summary>
		/// The prefab is copied and parented under this manager. Shadow resolution is taken from
		/// the quality settings, and strength is clamped to 0–1. Without a prefab, the previous sun
		/// instance stays in place.
		/// </summary>
		private void SetUpSunRealTime(EnvironmentState a_state)
		{
			if (a_state.SunLight != null) 
			{
				if (m_sunLightGO != null) 
				{
					DestroyImmediate (m_sunLightGO);
				}
				m_sunLightGO = (GameObject)Instantiate (a_state.SunLight);

				Transform t = m_sunLightGO.GetComponent<Transform> ();
				t.parent = transform;

				Light l = m_sunLightGO.GetComponent<Light> ();
				l.shadowResolution = UnityEngine.Rendering.LightShadowResolution.FromQualitySettings;
				l.shadowStrength = Mathf.Clamp01 (l.shadowStrength);
			}
            else
            {
				Debug.LogError("Environmental State does not have a light [" + a_state.Name + "]");
			}
		}

		/// <summary>Sets the light, ambient the as specified in the passed in state</summary>
		public static void SetRenderSettings ( EnvironmentState a_state)
		{
			// Static and independent of instance state, so it can apply a state's render settings
			// without a manager. The mode is Custom with no cubemap, so no custom reflection
			// texture is used.
			RenderSettings.ambientIntensity = a_state.EnvironmentLightingIntensity;
            if (a_state.Skybox != null)
            {
                RenderSettings.skybox = a_state.Skybox;
            }
            else
            {
                Debug.LogError("Environmental State does not have a skybox [" + a_state.Name + "]");
            }
			RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Custom;
			RenderSettings.customReflection = null;
            RenderSettings.fog = a_state.UseDistanceFog;
            RenderSettings.fogColor = a_state.FogDistanceColor;
            RenderSettings.fogMode = FogMode.Exponential;
            RenderSettings.fogDensity = a_state.FogDistanceDensity;

			RenderSettings.ambientSkyColor = a_state.AmbientSkyColor;
			RenderSettings.ambientEquatorColor = a_state.AmbientEquatorColor;
			RenderSettings.ambientGroundColor = a_state.AmbientGroundColor;
			RenderSettings.ambientMode = a_state.AmbientMode;

		}

		/// <summary>
		/// Scene states are preferred over flat states whenever any exist, and index 0 is used
		/// regardless of its type.
		/// </summary>
		public void SetFirstState()
		{
			if (m_environmentStateScenes != null && m_environmentStateScenes.Length > 0) 
			{
				StartCoroutine (ChangeStateSceneAsync (m_environmentStateScenes [0]));
			} 
			else if(m_environmentStates.Length > 0) 
			{
				ChangeState (m_environmentStates [0]);
			}
            else
            {
                Debug.LogError("Could not set first environment state, as there are no states set");
            }
		}

		/// <summary>
		/// Corruption states are removed from a copy before the random pick; when only Corruption
		/// states remain, SetFirstState may still select one, since it ignores type.
		/// </summary>
		public void SetRandomState ()
		{
			if (m_environmentStateScenes != null && m_environmentStateScenes.Length > 0) 
			{
				List<EnvironmentStateScene> l_states = new List<EnvironmentStateScene>();
				l_states.AddRange (m_environmentStateScenes);

				for (int i = l_states.Count - 1; i >= 0; i--) 
				{
					if (l_states [i].Type == EnvironmentStateType.Corruption) 
					{
						l_states.RemoveAt (i);
					}
				}

				if (l_states.Count > 0) 
				{
					int l_randomState = UnityEngine.Random.Range (0, l_states.Count);
					StartCoroutine (ChangeStateSceneAsync (l_states [l_randomState]));
				} 
				else 
				{
					SetFirstState ();
					Debug.LogError ("Could not set random environment state scene, corruption is not a valid random choice!");
				}
			}
			else if (m_environmentStates.Length > 0) 
			{
				List<EnvironmentState> l_states = new List<EnvironmentState>();
				l_states.AddRange (m_environmentStates);

				for (int i = l_states.Count - 1; i >= 0; i--) 
				{
					if (l_states [i].Type == EnvironmentStateType.Corruption) 
					{
						l_states.RemoveAt (i);
					}
				}

				if (l_states.Count > 0) 
				{
					ChangeState (l_states [UnityEngine.Random.Range (0, l_states.Count)]);
				} 
				else 
				{
					SetFirstState ();
					Debug.LogError ("Could not set random environment state, corruption is not a valid random choice!");
				}
			}
            else
            {
				SetFirstState ();
				Debug.LogError ("Could not set random environment state, as there are no states set");
			}
		}

		/// <summary>
		/// Registered props are stepped from Update; a prop that is added twice is stepped twice
		/// per frame.
		/// </summary>
		public void AddWindAffectedProp(EnvironmentStateWindAffectedProp a_prop)
		{
			m_windAffectedProps.Add (a_prop);
		}

		public void RemoveWindAffectedProp(EnvironmentStateWindAffectedProp a_prop)
		{
			m_windAffectedProps.Remove (a_prop);
		}

		/// <summary>
		/// Removes any ReflectionProbe component from this GameObject; the field afterwards holds a
		/// destroyed reference, which Unity reports as null.
		/// </summary>
		private void SetUpReflectionProbe()
		{
			m_reflectionProbe = gameObject.GetComponent<ReflectionProbe>();
			if(m_reflectionProbe)
			{
				DestroyImmediate(m_reflectionProbe);
			}
		}

		/// <summary>
		/// Only enabled props are moved. In edit mode, Update runs only when the editor repaints
		/// the scene.
		/// </summary>
		void Update()
		{
			for (int i = 0; i < m_windAffectedProps.Count; i++) 
			{
				if(m_windAffectedProps[i].enabled)
				{
					m_windAffectedProps [i].UpdateMovement ();
				}
			}
		}

        /// <summary>
        /// The curve's last key time sets the duration; the search starts at 0, so keys at negative
        /// times do not extend it.
        /// </summary>
        private IEnumerator ApplyWaterCurve()
        {
            float l_maxCurveTime = 0;
            for (int i = 0; i < CurrentState.GlobalWaterCurve.keys.Length; i++)
            {
                if (CurrentState.GlobalWaterCurve.keys[i].time > l_maxCurveTime)
                {
                    l_maxCurveTime = CurrentState.GlobalWaterCurve.keys[i].time;
                }
            }

            float l_curveTime = 0;
            // Time advances before each evaluation, so the first sample is at one frame's delta.
            // The loop ends on the first sample past the last key, where the curve's wrap mode
            // decides the value. For example, a last key at 2 seconds with 0.5-second frames
            // evaluates at 0.5, 1, 1.5, 2 and 2.5.
            while (l_curveTime <= l_maxCurveTime)
            {
                l_curveTime += Time.deltaTime;
                float l_curveValue = CurrentState.GlobalWaterCurve.Evaluate(l_curveTime);

                Shader.SetGlobalFloat("_gWaterLevelHeight", CurrentState.WaterLevel * l_curveValue);
                Shader.SetGlobalFloat("_gWetness", CurrentState.Wetness * l_curveValue);
                yield return null;
            }
            Debug.Log("Finished applying water curve");
            yield break;
        }

        /// <summary>
        /// Scales both height-fog densities and the distance-fog density by the curve on each
        /// frame, relative to the values present when the coroutine starts.
        /// </summary>
        private IEnumerator ApplyFogIntensityCurve(DistanceAndHeightFog a_fog)
        {
            if (a_fog != null)
            {
                // The baselines are read once, so every frame multiplies the original densities;
                // compounding the previous frame's result would drive them toward zero.
                float l_defaultFogDensity0 = a_fog.heightDensity;
                float l_defaultFogDensity1 = a_fog.heightDensity1;
                float l_defaultFogDistanceDensity = RenderSettings.fogDensity;

                float l_maxCurveTime = 0;
                for (int i = 0; i < CurrentState.FogDensityCurve.keys.Length; i++)
                {
                    if (CurrentState.FogDensityCurve.keys[i].time > l_maxCurveTime)
                    {
                        l_maxCurveTime = CurrentState.FogDensityCurve.keys[i].time;
                    }
                }

                float l_curveTime = 0;
                while (l_curveTime <= l_maxCurveTime)
                {
                    l_curveTime += Time.deltaTime;
                    float l_curveValue = CurrentState.FogDensityCurve.Evaluate(l_curveTime);

                    a_fog.heightDensity = l_defaultFogDensity0 * l_curveValue;
                    a_fog.heightDensity1 = l_defaultFogDensity1 * l_curveValue;
                    RenderSettings.fogDensity = l_defaultFogDistanceDensity * l_curveValue;
                    yield return null;
                }
                Debug.Log("Finished applying fog intensity curve");
            }

            yield break;
        }
	}
}
