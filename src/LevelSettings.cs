using UnityEngine;

/// <summary>
/// Level settings specific to a scene.
/// </summary>
public class LevelSettings : MonoBehaviour
{
	#region Editor fields

	[SerializeField]
	private string[] m_additiveLevels;								// Additional levels, arbitrary scenes, that should be loaded for this level, for things like transitions and cut scenes
	
	[SerializeField]
	private GameObject[] m_singletonPrefabs;						// Singletons to be instantiated for this level

	[SerializeField]
	private GameObject[] m_globalSingletonPrefabs;					// Global singletons instantiated on first loading of this level

	#endregion

	#region Loading

	/// <summary>
	/// Loads the additive levels for this level.
	/// </summary>
	public void LoadAdditiveLevels()
	{
		foreach (string levelName in m_additiveLevels)
		{
			// Each scene loads additively beside the current one. A name listed twice loads twice.
			UnityEngine.SceneManagement.SceneManager.LoadScene(levelName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}
	}

	/// <summary>
	/// Instantiates singletons for this level.
	/// </summary>
	public void InstantiateSingletons()
	{
		foreach (GameObject prefab in m_singletonPrefabs)
		{
			// Per-level singletons are created on every call, with no check for an existing copy.
			Instantiate(prefab);
		}
	}

	/// <summary>
	/// Instantiates the global singletons.
	/// </summary>
	public void InstantiateGlobalSingletons()
	{
		foreach (GameObject prefab in m_globalSingletonPrefabs)
		{
			if (prefab)
			{
				IGlobalSingleton _component = prefab.GetComponent(typeof(IGlobalSingleton)) as IGlobalSingleton;
				// Asked on the prefab's component. For LevelManager this reads the static
				// instance, so it reports whether a live copy already exists.
				if (!_component.HasInstance)
				{
					GameObject instance = Instantiate(prefab);

					// Survives later scene loads, so one global copy is made per game run.
					DontDestroyOnLoad(instance);
				}
			}
		}
	}

	#endregion
}
