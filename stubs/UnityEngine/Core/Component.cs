// Stand-in for UnityEngine.Component (Unity engine): the base of what sits on a GameObject. Its name
// is its GameObject's; it finds the other components of its object, its children and its parents
// (by class or by interface), and broadcasts messages down its hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        internal override Object NameOwner
        {
            get { return m_gameObject != null ? (Object)m_gameObject : this; }
        }

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject != null ? m_gameObject.transform : null; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            m_gameObject.CollectOnSelf(found);
            return found.ToArray();
        }

        /// <summary>The first component of the type on this object or its active children, depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            m_gameObject.CollectInChildren(found, includeInactive, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        /// <summary>The components of the type on this object and its active children, depth first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary>The first component of the type on this object or its parents, active ones only.</summary>
        public T GetComponentInParent<T>()
        {
            List<T> found = new List<T>();
            for (Transform t = transform; t != null; t = t.ParentRaw)
            {
                GameObject current = t.gameObject;
                if (!current.ActiveInChain)
                {
                    continue;
                }
                current.CollectOnSelf(found);
                if (found.Count > 0)
                {
                    return found[0];
                }
            }
            return default(T);
        }

        /// <summary>
        /// Calls the named method without arguments on every MonoBehaviour of this object and its
        /// active children. With no receiver it logs an error unless DontRequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            bool received = Messages.Broadcast(m_gameObject, methodName);
            if (!received && options != SendMessageOptions.DontRequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }
    }
}
