// Stand-in for UnityEngine.GameObject (Unity engine): an object in a scene with a Transform and
// components. It keeps its own active flag (activeSelf) and is active in the hierarchy when it and
// all its parents are and it lies in a loaded scene; a prefab made with EngineLoop.CreatePrefab
// lies in none, so it gets no messages. SetActive and AddComponent send Awake, OnEnable and
// OnDisable as the engine does (see Lifecycle). New GameObjects go into the active scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        private readonly Transform m_transform;
        private bool m_activeSelf = true;
        private int m_layer;
        private string m_tag = "Untagged";

        /// <summary>The scene of this object when it is a root; 0 for a prefab (no scene).</summary>
        internal int m_sceneHandle;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, SceneManager.ActiveSceneHandle)
        {
        }

        internal GameObject(string a_name, int a_sceneHandle)
        {
            this.name = a_name;
            m_sceneHandle = a_sceneHandle;
            m_transform = new Transform();
            Attach(m_transform);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        /// <summary>Active itself and through all its parents, in a loaded scene.</summary>
        public bool activeInHierarchy
        {
            get { return ActiveInChain && !IsAsset; }
        }

        public int layer
        {
            get { return m_layer; }
            set { m_layer = value; }
        }

        public string tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }

        public Scene scene
        {
            get
            {
                int handle = Root.m_sceneHandle;
                return handle == 0 ? default(Scene) : new Scene(handle);
            }
        }

        /// <summary>Active itself and through all its parents (a prefab's own flags count too).</summary>
        internal bool ActiveInChain
        {
            get
            {
                if (IsDestroyed)
                {
                    return false;
                }
                for (Transform t = m_transform; t != null; t = t.ParentRaw)
                {
                    if (!t.gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>Part of a prefab: in no scene, so never active in the hierarchy.</summary>
        internal bool IsAsset
        {
            get { return Root.m_sceneHandle == 0; }
        }

        internal GameObject Root
        {
            get
            {
                Transform t = m_transform;
                while (t.ParentRaw != null)
                {
                    t = t.ParentRaw;
                }
                return t.gameObject;
            }
        }

        internal void SetActiveSelfRaw(bool a_value)
        {
            m_activeSelf = a_value;
        }

        /// <summary>Activates or deactivates the object, with the messages of what that changes.</summary>
        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            m_activeSelf = value;
            Lifecycle.Refresh(this);
        }

        #region Components

        /// <summary>Puts a new component on this object, without messages.</summary>
        internal void Attach(Component a_component)
        {
            a_component.m_gameObject = this;
            m_components.Add(a_component);
            MonoBehaviour behaviour = a_component as MonoBehaviour;
            if (behaviour != null)
            {
                Registry.AddBehaviour(behaviour);
            }
        }

        /// <summary>
        /// Adds a component of the type (first the ones its RequireComponent attributes ask for),
        /// sending its Awake and OnEnable when the object is active in the hierarchy.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type a_type)
        {
            if (a_type == typeof(Transform))
            {
                Debug.LogError("Can't add component 'Transform' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            if (a_type.IsAbstract)
            {
                Debug.LogError("Cannot add component of type '" + a_type.Name + "' because it is abstract.");
                return null;
            }

            foreach (Type required in RequiredComponentTypes(a_type))
            {
                if (required != a_type && !required.IsAbstract && GetComponent(required) == null)
                {
                    AddComponent(required);
                }
            }

            Component component = (Component)Activator.CreateInstance(a_type, true);
            Attach(component);
            Lifecycle.Refresh(component as MonoBehaviour);
            return component;
        }

        /// <summary>
        /// The types named by the type's RequireComponent attributes, read by reflection from the
        /// attribute's Type fields and properties.
        /// </summary>
        private static IEnumerable<Type> RequiredComponentTypes(Type a_type)
        {
            foreach (object attribute in a_type.GetCustomAttributes(true))
            {
                Type attributeType = attribute.GetType();
                if (attributeType.Name != "RequireComponent" || attributeType.Namespace != "UnityEngine")
                {
                    continue;
                }
                foreach (FieldInfo field in attributeType.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    Type required = field.FieldType == typeof(Type) ? (Type)field.GetValue(attribute) : null;
                    if (required != null)
                    {
                        yield return required;
                    }
                }
                foreach (PropertyInfo property in attributeType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    Type required = property.PropertyType == typeof(Type) && property.GetIndexParameters().Length == 0
                        ? (Type)property.GetValue(attribute) : null;
                    if (required != null)
                    {
                        yield return required;
                    }
                }
            }
        }

        internal void RemoveComponent(Component a_component)
        {
            m_components.Remove(a_component);
        }

        /// <summary>The first component of the type (a class or an interface), or null.</summary>
        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            for (int i = 0; i < m_components.Count; i++)
            {
                Component component = m_components[i];
                if (!component.IsDestroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>The components of the type on this object and its active children, depth first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        /// <summary>The components of the type on this object and its children, depth first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive, false);
            return found.ToArray();
        }

        internal void CollectOnSelf<T>(List<T> a_found)
        {
            for (int i = 0; i < m_components.Count; i++)
            {
                Component component = m_components[i];
                if (!component.IsDestroyed && component is T)
                {
                    a_found.Add((T)(object)component);
                }
            }
        }

        /// <summary>
        /// Adds the components of the type found on this object and its children, depth first,
        /// skipping inactive objects unless a_includeInactive; with a_firstOnly it stops at one.
        /// </summary>
        internal bool CollectInChildren<T>(List<T> a_found, bool a_includeInactive, bool a_firstOnly)
        {
            if (!a_includeInactive && !ActiveInChain)
            {
                return false;
            }
            CollectOnSelf(a_found);
            if (a_firstOnly && a_found.Count > 0)
            {
                return true;
            }
            for (int i = 0; i < m_transform.childCount; i++)
            {
                if (m_transform.GetChild(i).gameObject.CollectInChildren(a_found, a_includeInactive, a_firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Messages

        /// <summary>
        /// Calls the named method (with the value, or without arguments) on every MonoBehaviour of
        /// this object, when the object is active. With no receiver it logs an error unless
        /// DontRequireReceiver.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.SendToObject(this, methodName, value, true);
            if (!received && options != SendMessageOptions.DontRequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        #endregion
    }
}
