using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

// This class loads and unloads any scene that has been assigned to the referencing class
// Typically the referencing class would be a trigger volume for a room
// Particularly useful for handling scenes that are too big to load at once, e.g. Flying Lord Zone or Mountain Battle Scene
public class GenericSceneLoader
{
    private static GenericSceneLoader m_instance;

    private AssetBundleLoadOperation m_load;
    private bool m_isLoaded;
    
    #region Getters
    /// <summary>
    /// The instance is created lazily on first access.
    /// </summary>
    public static GenericSceneLoader Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GenericSceneLoader();
            }
            return m_instance;
        }
        set
        {
            m_instance = value;
        }
    }

    // Whether the Class has been initialised
    public bool HasInstance { get { return m_instance != null; } }
	
    /// <summary>
    /// Affects only the most recent load, and only if it is a level load; otherwise the value is
    /// ignored.
    /// </summary>
    public bool AllowSceneActivation
	{
		set
		{
			AssetBundleLoadLevelOperation loadScene = m_load as AssetBundleLoadLevelOperation;
			if( loadScene != null )
			{
				loadScene.AllowSceneActivation = value;
			}
		}
	}
	
	// Whether the scene has been loaded
	public bool IsLoaded { get { return m_isLoaded; } }
    #endregion

    void Awake()
    {
        m_instance = this;
    }

    void OnDestroy()
    {
        m_instance = null;
    }
	
	//Called from the script
    // This function loads the scene asynchronously
    // a_scene - Scene
    // a_isAdditive - additive?
    // a_allowSceneActivation - whether the loaded scene may activate
    public IEnumerator Load(Scene a_scene, bool a_isAdditive, bool a_allowSceneActivation = false)
    {
        // One flag and one operation are shared by every scene, so they track only the latest Load
        // or Unload call.
        m_isLoaded = false;

        string sceneName = a_scene.SceneName;

        // Already present by name counts as loaded, and no second copy is requested.
        if ( IsSceneInManager( sceneName ) == true )
        {
            m_isLoaded = true;
            yield break;
        }
        
        m_load = AssetBundleManager.Instance.LoadLevelAsync( a_scene.SceneReference, a_isAdditive, a_allowSceneActivation);
        
        if( m_load != null )
        {
            while( m_load.MoveNext( ) )
            {
                yield return null;
            }
        }

        m_isLoaded = true;
    }

    // This method unloads any scenes that are in the scene manager using their scene names.
    // Called from script
    public IEnumerator Unload(Scene a_scene)
    {
        // Cleared even when the scene was not present.
        m_isLoaded = false;

        string sceneName = a_scene.SceneName;

        if ( IsSceneInManager( sceneName ) == true )
        {
            AsyncOperation load = SceneManager.UnloadSceneAsync( sceneName );

            if( load != null )
            {
                while( load.isDone == false )
                {
                    yield return null;
                }
            }
        }
    }

    private bool IsSceneInManager( string sceneName )
    {
        for( int i = 0; i < SceneManager.sceneCount; i++ )
        {
			if( sceneName == SceneManager.GetSceneAt( i ).name)
			{
				return true;
			}
        }
        return false;
    }

    /// <summary>
    /// Activates the first scene with a matching name that accepts it; does nothing if none is
    /// loaded.
    /// </summary>
    public void SetActiveScene( Scene a_scene )
    {
        for( int i = 0; i < SceneManager.sceneCount; i++ )
        {
            UnityEngine.SceneManagement.Scene scene = SceneManager.GetSceneAt( i );
            
			if( scene.name == a_scene.SceneName)
			{
                if( SceneManager.SetActiveScene( scene ) )
                {
                    return;
                }
			}
        }
    }
}
