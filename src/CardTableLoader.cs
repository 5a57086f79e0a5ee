using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fentera.EnvironmentalStates;

//Loads card table environment and Bundle, handles swapping from item / card scenes
public class CardTableLoader : MonoBehaviour, IGlobalSingleton
{
	public enum CardTableSceneType
	{
		Default,
		Forest
	}
	
	[Serializable]
	public struct CardTableSceneDef
	{
		public CardTableSceneType SceneType;
		public Scene Scene;
	}

	[SerializeField] private CardTableSceneDef[] m_cardTableScenes;
	
	[SerializeField] private Scene m_cardTableScene;

	private static CardTableLoader m_instance;
	// A map of scene types to scene definitions
	private Dictionary<CardTableSceneType, Scene> m_cardTableScenesDict;
	// Current scene type, defaults to Default
	private CardTableSceneType m_currentSceneType;
	// A placeholder for the next scene to be loaded
	private Scene m_nextScene;

	#region Getters
	public static CardTableLoader Instance
	{
		get
		{
			return m_instance;
		}
		set
		{
			m_instance = value;
		}
	}
	
	public Scene CardTableScene { get { return m_cardTableScene; } }
    
	// Whether the current card table scene is Default
	public bool IsDefault { get { return m_currentSceneType == CardTableSceneType.Default; } }
    // Whether we've been initialized
	public bool HasInstance { get { return m_instance != null; } }
	#endregion
	
	/// <summary>
	/// Dictionary.Add throws if two entries share a SceneType. The current type starts as Default,
	/// so the Default entry becomes the current scene.
	/// </summary>
	private void Awake()
	{
		m_instance = this;
		m_cardTableScenesDict = new Dictionary<CardTableSceneType, Scene>();

		foreach( var cardTableScene in m_cardTableScenes )
		{
			m_cardTableScenesDict.Add( cardTableScene.SceneType, cardTableScene.Scene );
			if( cardTableScene.SceneType == CardTableSceneType.Default )
			{
				m_cardTableScene = cardTableScene.Scene;
			}
		}
	}
	
	void OnDestroy()
	{
		m_instance = null;
	}
	
	[ContextMenu("Test Default")]
	public void TestDefault()
	{
		StartCoroutine( SetScene( CardTableSceneType.Default ) );
	}
	
	[ContextMenu("Test Forest")]
	public void TestForest()
	{
		StartCoroutine( SetScene( CardTableSceneType.Forest ) );
	}

	public string CurrentLoadedCardTable()
	{
		// Returns the first mapped scene found loaded, or an empty string if none is; dictionary
		// order is not fixed.
		foreach (var cardTableScene in m_cardTableScenesDict)
		{
			var sceneName = cardTableScene.Value.SceneName;
			var sceneRef = SceneManager.GetSceneByName(sceneName);
			if (sceneRef.isLoaded)
			{
				return sceneName;
			}
		}

		return string.Empty;
	}

	// Assigns the challenge card table scene for lazy loading
	public bool AssignChallengeScene( Challenge a_challenge )
	{
		// Get current card table scene
		CardTableSceneType challengeSceneType = a_challenge.ChallengeSetup.CardTableScene;

		// Check whether there is a need to change the scene
		if ( SceneChangeRequired( challengeSceneType ) )
		{
			Debug.Log("[CardTableLoader] Scene change required");

			// Cache the scene in the placeholder for ChallengeScreen2D
			if (m_cardTableScenesDict.TryGetValue(challengeSceneType, out m_nextScene))
			{
				// Cache the current scene type for future checks
				m_currentSceneType = challengeSceneType;
				// Reassign class with the new scene
				m_cardTableScene = m_nextScene;
				Debug.Log("[CardTableLoader] Change succeeded");
				return true;
			}
		}

		return false;
	}

	// Checks whether the new card scene type is different
	// @param a_sceneType - The new card table scene to check
	// return - Whether the identified card table is different from the current
	public bool SceneChangeRequired(CardTableSceneType a_sceneType)
	{
		return m_currentSceneType != a_sceneType;
	}

	// Sets the challenge scene table corresponding to the scene type
	// @param a_sceneType - The card type used to get the scene from the dict
	// @param a_postLoadActions - Coroutines to be run after setting the card table scene
	// return - An IEnumerator that will load the card table scene
    public IEnumerator SetScene(
		CardTableSceneType a_sceneType,
		IEnumerator a_postLoadActions = null,
		Action a_onLoadComplete = null
	)
	{
		// Does nothing when the type is already current or has no mapped scene.
		if (m_currentSceneType != a_sceneType)
		{
			// Check the dictionary to see if the key exists
			// If Key exists, load that scene
			if (m_cardTableScenesDict.TryGetValue( a_sceneType, out m_nextScene ))
			{
				// Retries each frame until the loading menu can be pushed.
				while( MenuManager.Instance.Push( MenuManager.Instance.LoadingMenu ) == false )
				{
					yield return null;
				}
				UI3D.Instance.UICameraFade.FadeToColor( Color.black, 0.5f);
				// Waits out the 0.5 s fade so the unload happens behind black.
				yield return new WaitForSeconds( 0.5f );
				
				// Unload the scene
				UI3D.Instance.UICamera.enabled = false;	// Disable UI cameras until loading is complete

				Debug.Log("[CardTableLoader] Unloading");
				// Must finish before m_cardTableScene is replaced below, since UnLoad uses the old
				// scene.
				yield return StartCoroutine( UnLoad() );
				Debug.Log("[CardTableLoader] Unload Complete");
				
				// Update the scene & scene type
				m_currentSceneType = a_sceneType;
				m_cardTableScene = m_nextScene;
				
				Debug.Log("[CardTableLoader] Loading");
				// Load the next scene
				IEnumerator loader = LoadRoutine();
				if (loader != null)
				{
					// Pumped here so the load runs inside this coroutine. LoadRoutine ends at once
					// if the scene is already loaded.
					while ( loader.MoveNext() )
					{
						yield return loader.Current;
					}
				}

				Debug.Log("[CardTableLoader] Unload Complete");
				
				yield return new WaitForSeconds( 0.25f );
				
				//dirty restore caravan
				if ( CaravanEnvironmentStateManager.Instance != null )
				{
					CaravanEnvironmentStateManager.Instance.Show();
				}

				// Sorry but I have to do this :(
				if( IsDefault )
				{
					ChallengeMap.Instance.ShowPins();
				}
				
				yield return null;
				UI3D.Instance.UICamera.enabled = true;
				Dealer.Instance.PlayAnimation( Dealer.Animation.Idle );
				
				if ( a_postLoadActions != null )
				{
					Debug.Log("[CardTableLoader] Post Load Actions");
					yield return StartCoroutine( a_postLoadActions );
					Debug.Log("[CardTableLoader] Post Load Actions Complete");
				}

				yield return null;
				
				// Skipped when the loading menu is no longer showing.
				if( MenuManager.Instance.LoadingMenu.isActiveAndEnabled )
				{
					MenuManager.Instance.LoadSpinner.SetAutoHide( false );
					
					// The spinner must finish transitioning before the fade-out starts.
					while( MenuManager.Instance.LoadSpinner.IsTransitioning )
					{
						yield return null;
					}
					
					// This is a hack to stop the page from turning back on too soon after it's already off
					UI3D.Instance.UICameraFade.FadeOut( 2.0f );
					yield return new WaitForSeconds( 2.0f );

					
					// Pop and the menu transition are retried until done, so the callback below
					// runs with the menu closed.
					while( MenuManager.Instance.Pop( MenuManager.Instance.LoadingMenu.Priority ) == false )
					{
						yield return null;
					}
					
					while( MenuManager.Instance.IsTransitioning )
					{
						yield return null;
					}
				}

				// Runs last, after post-load actions and menu teardown.
				if ( a_onLoadComplete != null )
				{
					Debug.Log("[CardTableLoader] On Load Complete");
					a_onLoadComplete();
				}
			}
		}
	}

	/// <summary>
	/// No loading menu or fade; the scene just starts loading.
	/// </summary>
	public void Load()
	{
		// Don't wait for menu loader, just start the scene loading
		StartCoroutine(LoadRoutine());
	}

	/// <summary>
	/// Matches by scene name only.
	/// </summary>
	public bool IsLoaded()
	{
		// check to see if the scene exists
		for( int i = 0; i < SceneManager.sceneCount; i++ )
		{
			if(  SceneManager.GetSceneAt( i ).name == m_cardTableScene.SceneName)
			{
				return true;
			}
		}
		return false;
	}
	
	public IEnumerator UnLoad(bool a_unloadBundle = false)
	{
		// A null operation is tolerated; then nothing is awaited.
		AsyncOperation load = SceneManager.UnloadSceneAsync(m_cardTableScene.SceneName);
		
		if( load != null )
		{
			while( load.isDone == false )
			{
				Debug.Log("Unloading: " + Time.deltaTime);
				yield return null;
			}
		}
		// By default the asset bundle stays loaded.
		if (a_unloadBundle) {
			// That's called background loading, but in effect it just delays the unload of the AssetBundle
			// so that the players won't have to wait for it next time they enter the game.
			string assetBundleName, assetName;
			AssetBundleManager.RefToBundleAndAsset(m_cardTableScene.SceneReference, out assetBundleName, out assetName);
			AssetBundleManager.Instance.UnloadAssetBundle(assetBundleName, false, true); /// Doesn't work with name mangling.	
		}
	}
	
	//warp load, used by load menu and item / card scene loader
	public void LoadRoutineSync()

	{
		// Returns early if a scene with this name is already loaded, so it is never loaded twice.
		for( int i = 0; i < SceneManager.sceneCount; i++ )
		{
			if( SceneManager.GetSceneAt( i ).name == m_cardTableScene.SceneName)
			{
				return;
			}
		}
		AssetBundleManager.Instance.LoadLevel( m_cardTableScene.SceneReference, true, true);
	}
	
	public IEnumerator LoadRoutine()
	{
		for( int i = 0; i < SceneManager.sceneCount; i++ )
		{
			if( SceneManager.GetSceneAt( i ).name == m_cardTableScene.SceneName)
			{
				yield break;
			}
		}
		
		AssetBundleLoadOperation load = AssetBundleManager.Instance.LoadLevelAsync( m_cardTableScene.SceneReference, true, true);
		
		if( load != null )
		{
			// The bundle operation is advanced once per frame until it reports done.
			while( load.MoveNext( ) )
			{
				yield return null;
			}
		}
	}
}
