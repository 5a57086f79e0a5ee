// Part of the Unity engine stand-in (no engine counterpart): brings MonoBehaviours in line with the
// state of their objects, as the engine does. A behaviour gets Awake the first time its object is
// active in the hierarchy (enabled or not), OnEnable each time it becomes enabled on an active
// object and OnDisable each time that ends; deactivating an object stops its behaviours'
// coroutines. Destroying sends OnDisable, then OnDestroy to the behaviours that were awoken.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        /// <summary>Brings every behaviour of the object and its children in line, depth first.</summary>
        internal static void Refresh(GameObject a_root)
        {
            foreach (GameObject gameObject in Subtree(a_root))
            {
                if (gameObject.IsDestroyed)
                {
                    continue;
                }
                foreach (Component component in gameObject.m_components.ToArray())
                {
                    Refresh(component as MonoBehaviour);
                }
            }
        }

        /// <summary>Sends the behaviour the Awake, OnEnable or OnDisable that its state calls for.</summary>
        internal static void Refresh(MonoBehaviour a_behaviour)
        {
            if (ReferenceEquals(a_behaviour, null) || a_behaviour.IsDestroyed || a_behaviour.m_gameObject == null)
            {
                return;
            }
            GameObject gameObject = a_behaviour.m_gameObject;

            if (!a_behaviour.m_awoken && gameObject.activeInHierarchy)
            {
                a_behaviour.m_awoken = true;
                Messages.Send(a_behaviour, "Awake");
                if (a_behaviour.IsDestroyed)
                {
                    return;
                }
            }

            bool shouldBeEnabled = a_behaviour.m_awoken && a_behaviour.m_enabled && gameObject.activeInHierarchy;
            if (shouldBeEnabled && !a_behaviour.m_enableNotified)
            {
                a_behaviour.m_enableNotified = true;
                Messages.Send(a_behaviour, "OnEnable");
            }
            else if (!shouldBeEnabled && a_behaviour.m_enableNotified)
            {
                a_behaviour.m_enableNotified = false;
                Messages.Send(a_behaviour, "OnDisable");
            }

            if (!a_behaviour.IsDestroyed && !gameObject.activeInHierarchy)
            {
                Scheduler.StopAll(a_behaviour);
            }
        }

        /// <summary>
        /// Destroys the object now: a GameObject with its children and components, a component
        /// alone (not a Transform), or any other object. A prefab, or a part of one, is refused with
        /// the engine's error.
        /// </summary>
        internal static void Destroy(Object a_object)
        {
            if (ReferenceEquals(a_object, null) || a_object.IsDestroyed)
            {
                return;
            }

            GameObject gameObject = a_object as GameObject;
            Component component = a_object as Component;
            GameObject owner = component != null ? component.m_gameObject : gameObject;
            if (owner != null && owner.IsAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (gameObject != null)
            {
                DestroyGameObject(gameObject);
            }
            else if (component is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + component.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
            }
            else if (component != null)
            {
                DestroyComponent(component);
            }
            else
            {
                a_object.MarkDestroyed();
            }
        }

        private static void DestroyGameObject(GameObject a_gameObject)
        {
            List<GameObject> subtree = Subtree(a_gameObject);

            foreach (GameObject gameObject in subtree)
            {
                foreach (Component component in gameObject.m_components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null && !behaviour.IsDestroyed && behaviour.m_enableNotified)
                    {
                        behaviour.m_enableNotified = false;
                        Messages.Send(behaviour, "OnDisable");
                    }
                }
            }
            foreach (GameObject gameObject in subtree)
            {
                foreach (Component component in gameObject.m_components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null && !behaviour.IsDestroyed && behaviour.m_awoken)
                    {
                        Messages.Send(behaviour, "OnDestroy");
                    }
                }
            }

            a_gameObject.transform.DetachFromParent();
            foreach (GameObject gameObject in subtree)
            {
                foreach (Component component in gameObject.m_components)
                {
                    EndBehaviour(component as MonoBehaviour);
                    component.MarkDestroyed();
                }
                gameObject.MarkDestroyed();
            }
        }

        private static void DestroyComponent(Component a_component)
        {
            MonoBehaviour behaviour = a_component as MonoBehaviour;
            if (behaviour != null)
            {
                if (behaviour.m_enableNotified)
                {
                    behaviour.m_enableNotified = false;
                    Messages.Send(behaviour, "OnDisable");
                }
                if (behaviour.m_awoken && !behaviour.IsDestroyed)
                {
                    Messages.Send(behaviour, "OnDestroy");
                }
                EndBehaviour(behaviour);
            }
            if (a_component.m_gameObject != null)
            {
                a_component.m_gameObject.RemoveComponent(a_component);
            }
            a_component.MarkDestroyed();
        }

        private static void EndBehaviour(MonoBehaviour a_behaviour)
        {
            if (ReferenceEquals(a_behaviour, null))
            {
                return;
            }
            Scheduler.StopAll(a_behaviour);
            Scheduler.CancelInvoke(a_behaviour, null);
        }

        /// <summary>The object and its descendants, depth first.</summary>
        internal static List<GameObject> Subtree(GameObject a_root)
        {
            List<GameObject> result = new List<GameObject>();
            AddSubtree(a_root, result);
            return result;
        }

        private static void AddSubtree(GameObject a_gameObject, List<GameObject> a_result)
        {
            a_result.Add(a_gameObject);
            Transform transform = a_gameObject.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                AddSubtree(transform.GetChild(i).gameObject, a_result);
            }
        }
    }
}
