// Part of the Unity engine stand-in (no engine counterpart): the live objects in the order they
// were made, the GameObjects and MonoBehaviours among them (which the frame loop walks), and the
// objects whose Destroy waits for the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Registry
    {
        private static readonly List<Object> s_objects = new List<Object>();
        private static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> s_pendingDestroy = new List<Object>();
        private static readonly HashSet<Object> s_pendingDestroySet = new HashSet<Object>(ReferenceEqualityComparer.Instance);

        internal static List<GameObject> GameObjects
        {
            get { return s_gameObjects; }
        }

        internal static List<MonoBehaviour> Behaviours
        {
            get { return s_behaviours; }
        }

        internal static void Add(Object a_object)
        {
            s_objects.Add(a_object);
            GameObject gameObject = a_object as GameObject;
            if (gameObject != null)
            {
                s_gameObjects.Add(gameObject);
            }
        }

        /// <summary>Enters a MonoBehaviour once it is on a GameObject.</summary>
        internal static void AddBehaviour(MonoBehaviour a_behaviour)
        {
            s_behaviours.Add(a_behaviour);
        }

        internal static void QueueDestroy(Object a_object)
        {
            if (s_pendingDestroySet.Add(a_object))
            {
                s_pendingDestroy.Add(a_object);
            }
        }

        /// <summary>Destroys what Destroy queued, and what their OnDestroy messages queue in turn.</summary>
        internal static void ProcessPendingDestroys()
        {
            while (s_pendingDestroy.Count > 0)
            {
                Object[] batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                s_pendingDestroySet.Clear();
                foreach (Object obj in batch)
                {
                    Lifecycle.Destroy(obj);
                }
            }
        }

        /// <summary>
        /// The live objects of the type, in an array made of that type. Unless a_includeInactive,
        /// GameObjects and components count only when active in a loaded scene.
        /// </summary>
        internal static Object[] FindAll(Type a_type, bool a_includeInactive)
        {
            List<Object> found = new List<Object>();
            for (int i = 0; i < s_objects.Count; i++)
            {
                Object obj = s_objects[i];
                if (obj.IsDestroyed || !a_type.IsInstanceOfType(obj))
                {
                    continue;
                }
                if (!a_includeInactive)
                {
                    Component component = obj as Component;
                    GameObject gameObject = component != null ? component.gameObject : obj as GameObject;
                    if ((component != null || gameObject != null) && (gameObject == null || !gameObject.activeInHierarchy))
                    {
                        continue;
                    }
                }
                found.Add(obj);
            }

            Type elementType = typeof(Object).IsAssignableFrom(a_type) ? a_type : typeof(Object);
            Object[] result = (Object[])Array.CreateInstance(elementType, found.Count);
            found.CopyTo(result);
            return result;
        }

        /// <summary>Drops destroyed objects from the lists.</summary>
        internal static void Compact()
        {
            s_objects.RemoveAll(o => o.IsDestroyed);
            s_gameObjects.RemoveAll(o => o.IsDestroyed);
            s_behaviours.RemoveAll(o => o.IsDestroyed);
        }

        /// <summary>Marks every object destroyed, without messages, and forgets them all.</summary>
        internal static void Clear()
        {
            foreach (Object obj in s_objects)
            {
                obj.MarkDestroyed();
            }
            s_objects.Clear();
            s_gameObjects.Clear();
            s_behaviours.Clear();
            s_pendingDestroy.Clear();
            s_pendingDestroySet.Clear();
        }
    }
}
