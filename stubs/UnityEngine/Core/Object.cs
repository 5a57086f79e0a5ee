// Stand-in for UnityEngine.Object (Unity engine): the base of every engine object. It keeps the
// name, instance id and hide flags, and the destroyed state behind the engine's rules that a
// destroyed object compares equal to null and converts to false. Its statics destroy objects (at the
// end of the frame, or at once), keep them across scene loads, copy them (Instantiate, see
// ObjectCloner) and find the live ones.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_lastInstanceId;

        private int m_instanceId;
        private string m_name;
        private HideFlags m_hideFlags;
        private bool m_destroyed;

        public Object()
        {
            Register();
        }

        /// <summary>
        /// Gives the object its id and enters it among the live objects. Objects made at run time
        /// have negative ids, as in the engine (only assets loaded from disk have positive ones).
        /// </summary>
        internal void Register()
        {
            s_lastInstanceId--;
            m_instanceId = s_lastInstanceId;
            if (m_name == null)
            {
                m_name = "";
            }
            Registry.Add(this);
        }

        /// <summary>The object whose name this one shows: a component shows its GameObject's.</summary>
        internal virtual Object NameOwner
        {
            get { return this; }
        }

        internal bool IsDestroyed
        {
            get { return m_destroyed; }
        }

        internal void MarkDestroyed()
        {
            m_destroyed = true;
        }

        public string name
        {
            get { return NameOwner.m_name; }
            set { NameOwner.m_name = value; }
        }

        public HideFlags hideFlags
        {
            get { return m_hideFlags; }
            set { m_hideFlags = value; }
        }

        public int GetInstanceID()
        {
            return m_instanceId;
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            if (m_destroyed)
            {
                return "null";
            }
            return name + " (" + GetType().FullName + ")";
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null);
            bool yNull = ReferenceEquals(y, null);
            if (xNull && yNull)
            {
                return true;
            }
            if (yNull)
            {
                return x.m_destroyed;
            }
            if (xNull)
            {
                return y.m_destroyed;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists.m_destroyed;
        }

        #region Destroy

        /// <summary>
        /// Destroys the object at the end of the current frame (after LateUpdate and the end-of-frame
        /// coroutines). Until then it stays alive and keeps getting its messages.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed)
            {
                return;
            }
            Registry.QueueDestroy(obj);
        }

        /// <summary>Destroys the object now, with its OnDisable and OnDestroy messages.</summary>
        public static void DestroyImmediate(Object obj)
        {
            Lifecycle.Destroy(obj);
        }

        /// <summary>
        /// Keeps a root GameObject (or the root GameObject of a component) when a scene is loaded in
        /// the single mode: it moves to the engine's "DontDestroyOnLoad" scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            if (!target)
            {
                return;
            }
            Component component = target as Component;
            GameObject gameObject = component != null ? component.gameObject : target as GameObject;
            if (gameObject == null)
            {
                return;
            }
            if (gameObject.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (gameObject.IsAsset)
            {
                return;
            }
            gameObject.m_sceneHandle = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
        }

        #endregion

        #region Instantiate

        /// <summary>
        /// Copies the object: a GameObject (or a component's GameObject) with its children and
        /// components, placed where the original is in the world, in the active scene.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCloner.Instantiate(original, null, true, false, Vector3.zero, Quaternion.identity);
        }

        /// <summary>Copies the object under the parent, keeping the original's local position.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// Copies the object under the parent: in world space (keeping the original's world position)
        /// or relative to the parent (keeping the original's local position).
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)ObjectCloner.Instantiate(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        /// <summary>Copies the object as a root at the given world position and rotation.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)ObjectCloner.Instantiate(original, null, true, true, position, rotation);
        }

        #endregion

        #region Find

        /// <summary>The first live object of the type; components and GameObjects only when active.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = Registry.FindAll(type, false);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>Every live object of the type; components and GameObjects only when active.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])Registry.FindAll(typeof(T), false);
        }

        /// <summary>
        /// Every live object of the type, in an array made of that type (so that it can be cast to
        /// it, as the engine's can).
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            return Registry.FindAll(type, false);
        }

        #endregion
    }
}
