// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): the loaded scenes, by name.
// There are no scene files: a loaded scene starts empty, and the start or a test builds its objects
// (a sceneLoaded handler may, after SetActiveScene). Loading and unloading finish at the end of the
// frame, as the frame loop (EngineLoop) calls ProcessPending: a load in the single mode makes the
// new scene active and destroys every scene object that isn't kept with DontDestroyOnLoad, then
// raises sceneLoaded; an additive load adds a scene; an unload destroys that scene's objects. A
// scene being loaded is listed (not loaded yet) from the call on. At the start there is one empty
// scene, "Untitled", active.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        private sealed class SceneData
        {
            public int Handle;
            public string Name;
            public bool IsLoaded;
            public bool IsUnloading;
        }

        private sealed class PendingOperation
        {
            public SceneData Scene;
            public bool IsLoad;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        /// <summary>The handle of the scene that keeps the objects given to DontDestroyOnLoad.</summary>
        internal const int DontDestroyOnLoadHandle = -1;

        private const string k_dontDestroyOnLoadName = "DontDestroyOnLoad";
        private const string k_firstSceneName = "Untitled";

        /// <summary>The loaded scenes and those being loaded, in order (not the DontDestroyOnLoad one).</summary>
        private static readonly List<SceneData> s_scenes = new List<SceneData>();
        private static readonly Dictionary<int, SceneData> s_byHandle = new Dictionary<int, SceneData>();
        private static readonly List<PendingOperation> s_pending = new List<PendingOperation>();
        private static int s_lastHandle;
        private static SceneData s_active;

        /// <summary>Raised when a load finishes, with the scene and the mode.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            Reset();
        }

        public static int sceneCount
        {
            get { return s_scenes.Count; }
        }

        internal static int ActiveSceneHandle
        {
            get { return s_active.Handle; }
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_scenes.Count)
            {
                throw new ArgumentException("SceneManager.GetSceneAt: index out of range");
            }
            return new Scene(s_scenes[index].Handle);
        }

        /// <summary>The loaded (or loading) scene of that name, or an invalid scene.</summary>
        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData scene in s_scenes)
            {
                if (scene.Name == name)
                {
                    return new Scene(scene.Handle);
                }
            }
            return default(Scene);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_active.Handle);
        }

        /// <summary>Makes the loaded scene the one new objects go into; false if it isn't loaded.</summary>
        public static bool SetActiveScene(Scene scene)
        {
            SceneData data;
            if (!s_byHandle.TryGetValue(scene.Handle, out data) || data.Handle == DontDestroyOnLoadHandle)
            {
                throw new ArgumentException("SceneManager.SetActiveScene failed; invalid scene");
            }
            if (!data.IsLoaded)
            {
                return false;
            }
            s_active = data;
            return true;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        /// <summary>Loads the (empty) scene at the end of this frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            QueueLoad(sceneName, mode, null);
        }

        /// <summary>
        /// Loads the (empty) scene at the end of this frame, or of the first frame at whose end
        /// allowSceneActivation is true.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            QueueLoad(sceneName, mode, operation);
            return operation;
        }

        /// <summary>
        /// Unloads the loaded scene of that name at the end of this frame, destroying its objects;
        /// null when there is no such scene or it is the only one loaded.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData target = null;
            int loadedCount = 0;
            foreach (SceneData scene in s_scenes)
            {
                if (scene.IsLoaded && !scene.IsUnloading)
                {
                    loadedCount++;
                    if (target == null && scene.Name == sceneName)
                    {
                        target = scene;
                    }
                }
            }
            if (target == null || loadedCount < 2)
            {
                return null;
            }
            target.IsUnloading = true;

            PendingOperation pending = new PendingOperation();
            pending.Scene = target;
            pending.IsLoad = false;
            pending.Operation = new AsyncOperation();
            s_pending.Add(pending);
            return pending.Operation;
        }

        private static void QueueLoad(string a_name, LoadSceneMode a_mode, AsyncOperation a_operation)
        {
            SceneData scene = NewScene(a_name);
            s_scenes.Add(scene);

            PendingOperation pending = new PendingOperation();
            pending.Scene = scene;
            pending.IsLoad = true;
            pending.Mode = a_mode;
            pending.Operation = a_operation;
            s_pending.Add(pending);
        }

        private static SceneData NewScene(string a_name)
        {
            s_lastHandle++;
            SceneData scene = new SceneData();
            scene.Handle = s_lastHandle;
            scene.Name = a_name;
            s_byHandle[scene.Handle] = scene;
            return scene;
        }

        #region Frame loop

        /// <summary>Finishes the loads and unloads asked for before this frame's end.</summary>
        internal static void ProcessPending()
        {
            PendingOperation[] pendingNow = s_pending.ToArray();
            foreach (PendingOperation pending in pendingNow)
            {
                if (pending.IsLoad && pending.Operation != null && !pending.Operation.allowSceneActivation)
                {
                    pending.Operation.SetProgress(0.9f);
                    continue;
                }
                s_pending.Remove(pending);
                if (pending.IsLoad)
                {
                    FinishLoad(pending);
                }
                else
                {
                    if (s_scenes.Contains(pending.Scene))
                    {
                        Unload(pending.Scene);
                    }
                    pending.Operation.Complete();
                }
            }
        }

        private static void FinishLoad(PendingOperation a_pending)
        {
            SceneData scene = a_pending.Scene;
            if (!s_scenes.Contains(scene))
            {
                // Replaced by a single-mode load before it finished.
                if (a_pending.Operation != null)
                {
                    a_pending.Operation.Complete();
                }
                return;
            }

            scene.IsLoaded = true;
            if (a_pending.Mode == LoadSceneMode.Single)
            {
                s_active = scene;
                foreach (SceneData other in s_scenes.ToArray())
                {
                    if (other != scene)
                    {
                        Unload(other);
                    }
                }
                Time.s_levelLoadTime = Time.s_time;
            }

            if (a_pending.Operation != null)
            {
                a_pending.Operation.Complete();
            }
            Action<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                handler(new Scene(scene.Handle), a_pending.Mode);
            }
        }

        /// <summary>Destroys the scene's objects and forgets it; another loaded scene becomes active if need be.</summary>
        private static void Unload(SceneData a_scene)
        {
            a_scene.IsUnloading = true;
            foreach (GameObject root in RootObjects(a_scene.Handle))
            {
                Lifecycle.Destroy(root);
            }
            a_scene.IsLoaded = false;
            s_scenes.Remove(a_scene);
            s_byHandle.Remove(a_scene.Handle);

            if (s_active == a_scene)
            {
                s_active = null;
                foreach (SceneData scene in s_scenes)
                {
                    if (scene.IsLoaded)
                    {
                        s_active = scene;
                        break;
                    }
                }
                if (s_active == null)
                {
                    s_active = NewScene(k_firstSceneName);
                    s_active.IsLoaded = true;
                    s_scenes.Add(s_active);
                }
            }
        }

        /// <summary>Forgets every scene and pending operation, leaving one empty scene, active.</summary>
        internal static void Reset()
        {
            s_scenes.Clear();
            s_byHandle.Clear();
            s_pending.Clear();

            SceneData dontDestroyOnLoad = new SceneData();
            dontDestroyOnLoad.Handle = DontDestroyOnLoadHandle;
            dontDestroyOnLoad.Name = k_dontDestroyOnLoadName;
            dontDestroyOnLoad.IsLoaded = true;
            s_byHandle[DontDestroyOnLoadHandle] = dontDestroyOnLoad;

            s_active = NewScene(k_firstSceneName);
            s_active.IsLoaded = true;
            s_scenes.Add(s_active);
        }

        #endregion

        #region Scene

        /// <summary>The objects at the root of the scene, in the order they were made or moved there.</summary>
        internal static GameObject[] RootObjects(int a_handle)
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject gameObject in Registry.GameObjects)
            {
                if (!gameObject.IsDestroyed && gameObject.transform.ParentRaw == null && gameObject.m_sceneHandle == a_handle)
                {
                    roots.Add(gameObject);
                }
            }
            return roots.ToArray();
        }

        internal static bool Exists(int a_handle)
        {
            return s_byHandle.ContainsKey(a_handle);
        }

        internal static string NameOf(int a_handle)
        {
            SceneData scene;
            return s_byHandle.TryGetValue(a_handle, out scene) ? scene.Name : null;
        }

        internal static bool IsLoaded(int a_handle)
        {
            SceneData scene;
            return s_byHandle.TryGetValue(a_handle, out scene) && scene.IsLoaded;
        }

        #endregion
    }
}
