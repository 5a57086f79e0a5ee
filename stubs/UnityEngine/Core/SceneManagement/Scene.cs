// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): a handle to a scene kept by
// SceneManager. It stays valid until the scene is unloaded; the default value is no scene.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int m_handle;

        internal Scene(int a_handle)
        {
            m_handle = a_handle;
        }

        internal int Handle
        {
            get { return m_handle; }
        }

        public string name
        {
            get { return SceneManager.NameOf(m_handle); }
        }

        public bool isLoaded
        {
            get { return SceneManager.IsLoaded(m_handle); }
        }

        public bool IsValid()
        {
            return SceneManager.Exists(m_handle);
        }

        /// <summary>The objects at the root of the scene, in the order they were made or moved there.</summary>
        public GameObject[] GetRootGameObjects()
        {
            if (!isLoaded)
            {
                throw new ArgumentException("The scene is not loaded.");
            }
            return SceneManager.RootObjects(m_handle);
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs.m_handle == rhs.m_handle;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return lhs.m_handle != rhs.m_handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).m_handle == m_handle;
        }

        public override int GetHashCode()
        {
            return m_handle;
        }
    }
}
