using UnityEngine;
using System.IO;

/// <summary>
/// Global singleton that manages the currently loaded level.
/// </summary>
public class LevelManager : MonoBehaviour, IGlobalSingleton
{
	#region Editor fields

	[SerializeField]
	private GloryCamera m_gloryCameraPrefab;

	[SerializeField]
	private GloryCamera m_deathCameraPrefab;

	[SerializeField]
	private GloryCamera m_portalCameraPrefab;

	#endregion

	#region Fields

	private static LevelManager m_instance;
	private Level m_currentLevel;
	private Scene m_scene;
	private AssetBundleLoadOperation m_load;
	private int m_loadCounter;

	#endregion

	#region Properties

	/// <summary>
	/// Gets the instance of LevelManager. Only one should exist at any time.
	/// </summary>
	/// <value>The instance.</value>
	public static LevelManager Instance { get { return m_instance; } }

	/// <summary>
	/// Gets the number of levels loaded so far.
	/// </summary>
	/// <value>The load counter.</value>
	public int LoadCounter { get { return m_loadCounter; } }

	/// <summary>
	/// Gets the name of the last loaded scene.
	/// </summary>
	/// <value>The name of the last loaded scene.</value>
	public string LastLoadedSceneName { get; private set; }

	/// <summary>
	/// Gets the name of the last loaded scene asset bundle.
	/// </summary>
	/// <value>The name of the last loaded scene asset bundle.</value>
	public string LastLoadedSceneAssetBundle { get; private set; }

	/// <summary>
	/// Gets the glory camera prefab.
	/// </summary>
	public GloryCamera GloryCameraPrefab { get { return m_gloryCameraPrefab; } }

	/// <summary>
	/// Gets the death camera prefab.
	/// </summary>
	public GloryCamera DeathCameraPrefab { get { return m_deathCameraPrefab; } }

	/// <summary>
	/// Gets the portal camera prefab.
	/// </summary>
	public GloryCamera PortalCameraPrefab { get { return m_portalCameraPrefab; } }

	/// <summary>
	/// Gets the load progress of the current level, in percent.
	/// </summary>
	public int CurrentLevelLoadProgress
	{
		get
		{
			// Returns 0 until the operation and its request exist. Unity holds progress at 0.9
			// while activation is withheld, which shows here as 90.
			AssetBundleLoadLevelOperation operation = m_load as AssetBundleLoadLevelOperation;
			if (operation != null)
			{
				AsyncOperation request = operation.Request;
				if (request != null)
					return (int)(request.progress * 100f);
			}

			return 0;
		}
	}

	/// <summary>
	/// Sets whether the loading level may activate its scene.
	/// </summary>
	public bool AllowSceneActivation
	{
		set
		{
			// Only level-load operations take this; any other pending operation ignores it.
			AssetBundleLoadLevelOperation operation = m_load as AssetBundleLoadLevelOperation;
			if (operation != null)
				operation.AllowSceneActivation = value;
		}
	}

	/// <summary>
	/// Gets the currently loaded level.
	/// </summary>
	public Level CurrentLevel { get { return m_currentLevel; } }

	/// <summary>
	/// Gets a value indicating whether an instance exists.
	/// </summary>
	public bool HasInstance { get { return m_instance != null; } }

	#endregion

	void Awake()
	{
		// The last LevelManager to wake becomes the instance.
		m_instance = this;
	}

	void OnDestroy()
	{
		m_instance = null;
	}

	/// <summary>
	/// Called when a level has finished loading.
	/// </summary>
	/// <param name="a_level">The loaded level.</param>
	public void OnLevelLoaded(Level a_level)
	{
		m_currentLevel = a_level;

		// m_scene is set only by PreLoadLevelAsync and cleared here, so a spawn set is picked once
		// per preload. Levels loaded any other way keep their own SpawnSet.
		if (m_scene != null)
		{
			int spawnSet = m_scene.GetRandomSpawnSet(m_currentLevel.SpawnSetCount);
			m_currentLevel.SpawnSet = spawnSet;
			m_scene.Use(spawnSet);
			m_scene = null;
		}

		// The counter counts every call, including loads made without a preload.
		m_loadCounter++;
	}

	/// <summary>
	/// Called to load a level.
	/// </summary>
	/// <param name="a_scene">Scene file name.</param>
	/// <param name="a_isAdditive">If set to <c>true</c> is additive.</param>
	/// <param name="a_allowSceneActivation">If set to <c>true</c> allow scene activation.</param>
	public AssetBundleLoadLevelOperation PreLoadLevelAsync(Scene a_scene, bool a_isAdditive, bool a_allowSceneActivation = false)
	{
        ContentReference sceneRef = a_scene.SceneReference;

        // Split name in asset bundle and asset
        string bundleName;
        string assetName;

        // A scene reference holds both names; the bundle loads and the asset name gives the scene
        // name.
        AssetBundleManager.RefToBundleAndAsset(sceneRef, out bundleName, out assetName);

        // Get the scene name
        string sceneName = Path.GetFileNameWithoutExtension(assetName);

        // create a one-time loadable
        m_scene = a_scene;

        Debug.Log("Loading " + sceneName + " from bundle ");

        // Load scene bundle, set loadable name based on the sceneName (hacky)
        m_load = AssetBundleManager.Instance.LoadLevelAsync(bundleName, sceneName, a_isAdditive, a_allowSceneActivation);

        // Cache the last loaded scene. This is also hacky.
        LastLoadedSceneName = sceneName;
        LastLoadedSceneAssetBundle = bundleName;

        return m_load as AssetBundleLoadLevelOperation;
    }

}
