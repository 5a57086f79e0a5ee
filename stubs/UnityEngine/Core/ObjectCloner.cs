// Part of the Unity engine stand-in (no engine counterpart): the copying behind Object.Instantiate.
// A GameObject is copied with its children: each object keeps the original's name (the root's with
// "(Clone)"), active flag, layer, tag and local placement; each component is made new (so its field
// initializers run), then takes the original's serialized fields (see SerializedFields) the way the
// engine's serializer hands them over: [Serializable] classes, arrays and lists are copied deeply
// (a null one becomes an empty or default one; nesting stops at depth 7), references to engine
// objects inside the copied hierarchy point into the copy, other references are kept. The engine's
// own components (renderers, lights, ...) take all their fields. OnBeforeSerialize is called on the
// originals and OnAfterDeserialize on the copies. The copy is placed, put into its parent's scene
// (or the active one) and gets its Awake and OnEnable when active. A ScriptableObject, or any other
// engine object, is copied the same way without the hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class ObjectCloner
    {
        private const BindingFlags k_declaredInstance =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The engine's limit on the nesting of serialized classes.</summary>
        private const int k_maxDepth = 7;

        private static readonly object s_notSerialized = new object();

        /// <summary>Per value type: whether it holds references (that a copy must follow).</summary>
        private static readonly Dictionary<Type, bool> s_holdsReferences = new Dictionary<Type, bool>();

        /// <summary>Each original object of the copied hierarchy and its copy.</summary>
        private readonly Dictionary<object, object> m_copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

        /// <summary>The engine data already copied in this Instantiate, so that shared and cyclic ones stay so.</summary>
        private readonly Dictionary<object, object> m_engineData = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

        private readonly List<KeyValuePair<Object, Object>> m_pairs = new List<KeyValuePair<Object, Object>>();

        internal static Object Instantiate(Object a_original, Transform a_parent, bool a_worldSpace, bool a_hasPose, Vector3 a_position, Quaternion a_rotation)
        {
            if (!a_original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            ObjectCloner cloner = new ObjectCloner();
            GameObject originalObject = a_original as GameObject;
            Component originalComponent = a_original as Component;
            if (originalComponent != null)
            {
                originalObject = originalComponent.gameObject;
            }
            if (originalObject == null)
            {
                return cloner.CopyObject(a_original);
            }
            GameObject copy = cloner.CopyHierarchy(originalObject, a_parent, a_worldSpace, a_hasPose, a_position, a_rotation);
            return originalComponent != null ? (Object)cloner.m_copies[originalComponent] : copy;
        }

        #region Hierarchy

        private GameObject CopyHierarchy(GameObject a_original, Transform a_parent, bool a_worldSpace, bool a_hasPose, Vector3 a_position, Quaternion a_rotation)
        {
            Transform originalTransform = a_original.transform;
            Vector3 worldPosition = originalTransform.position;
            Quaternion worldRotation = originalTransform.rotation;
            Vector3 worldScale = originalTransform.lossyScale;

            // Built outside any scene, so that nothing gets a message before the copy is whole.
            GameObject copy = CopyStructure(a_original);
            copy.name = a_original.name + "(Clone)";

            foreach (KeyValuePair<Object, Object> pair in m_pairs)
            {
                ISerializationCallbackReceiver receiver = pair.Key as ISerializationCallbackReceiver;
                if (receiver != null)
                {
                    CallBack(receiver.OnBeforeSerialize);
                }
            }
            foreach (KeyValuePair<Object, Object> pair in m_pairs)
            {
                CopyComponentFields((Component)pair.Key, (Component)pair.Value);
            }
            foreach (KeyValuePair<Object, Object> pair in m_pairs)
            {
                ISerializationCallbackReceiver receiver = pair.Value as ISerializationCallbackReceiver;
                if (receiver != null)
                {
                    CallBack(receiver.OnAfterDeserialize);
                }
            }

            Transform copyTransform = copy.transform;
            if (a_parent != null)
            {
                copyTransform.SetParentRaw(a_parent);
                if (a_hasPose)
                {
                    copyTransform.SetPositionAndRotation(a_position, a_rotation);
                }
                else if (a_worldSpace)
                {
                    copyTransform.SetPositionAndRotation(worldPosition, worldRotation);
                    Vector3 parentScale = a_parent.lossyScale;
                    copyTransform.localScale = new Vector3(
                        parentScale.x == 0f ? worldScale.x : worldScale.x / parentScale.x,
                        parentScale.y == 0f ? worldScale.y : worldScale.y / parentScale.y,
                        parentScale.z == 0f ? worldScale.z : worldScale.z / parentScale.z);
                }
            }
            else
            {
                copy.m_sceneHandle = SceneManager.ActiveSceneHandle;
                copyTransform.SetPositionAndRotation(a_hasPose ? a_position : worldPosition, a_hasPose ? a_rotation : worldRotation);
            }

            Lifecycle.Refresh(copy);
            return copy;
        }

        /// <summary>Makes the objects and components of the copy, with no fields copied yet.</summary>
        private GameObject CopyStructure(GameObject a_original)
        {
            GameObject copy = new GameObject(a_original.name, 0);
            copy.SetActiveSelfRaw(a_original.activeSelf);
            copy.layer = a_original.layer;
            copy.tag = a_original.tag;
            copy.hideFlags = a_original.hideFlags;
            m_copies[a_original] = copy;

            Transform originalTransform = a_original.transform;
            Transform copyTransform = copy.transform;
            copyTransform.localPosition = originalTransform.localPosition;
            copyTransform.localRotation = originalTransform.localRotation;
            copyTransform.localScale = originalTransform.localScale;
            m_copies[originalTransform] = copyTransform;

            foreach (Component component in a_original.m_components)
            {
                if (component is Transform || component.IsDestroyed)
                {
                    continue;
                }
                Component componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(componentCopy);
                componentCopy.hideFlags = component.hideFlags;
                m_copies[component] = componentCopy;
                m_pairs.Add(new KeyValuePair<Object, Object>(component, componentCopy));
            }

            for (int i = 0; i < originalTransform.childCount; i++)
            {
                GameObject childCopy = CopyStructure(originalTransform.GetChild(i).gameObject);
                childCopy.transform.SetParentRaw(copyTransform);
            }
            return copy;
        }

        private void CopyComponentFields(Component a_original, Component a_copy)
        {
            Behaviour originalBehaviour = a_original as Behaviour;
            if (originalBehaviour != null)
            {
                ((Behaviour)a_copy).m_enabled = originalBehaviour.m_enabled;
            }
            for (Type t = a_original.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                CopyDeclaredFields(t, a_original, a_copy, 0);
            }
        }

        #endregion

        #region Other objects

        /// <summary>Copies an object that is neither a GameObject nor a component (a ScriptableObject, a material, ...).</summary>
        private Object CopyObject(Object a_original)
        {
            Type type = a_original.GetType();
            Object copy;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                copy = (Object)Activator.CreateInstance(type, true);
            }
            else
            {
                copy = (Object)RuntimeHelpers.GetUninitializedObject(type);
                copy.Register();
            }
            m_copies[a_original] = copy;

            ISerializationCallbackReceiver receiver = a_original as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                CallBack(receiver.OnBeforeSerialize);
            }
            for (Type t = type; t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                CopyDeclaredFields(t, a_original, copy, 0);
            }
            copy.name = a_original.name + "(Clone)";
            copy.hideFlags = a_original.hideFlags;
            receiver = copy as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                CallBack(receiver.OnAfterDeserialize);
            }
            return copy;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Copies the fields declared on a_type from a_source to a_target: all of them for an engine
        /// type, the serialized ones for the project's.
        /// </summary>
        private void CopyDeclaredFields(Type a_type, object a_source, object a_target, int a_depth)
        {
            if (SerializedFields.IsEngineType(a_type))
            {
                foreach (FieldInfo field in a_type.GetFields(k_declaredInstance))
                {
                    if (!typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(a_target, CopyEngineValue(field.GetValue(a_source)));
                    }
                }
                return;
            }
            foreach (FieldInfo field in SerializedFields.Declared(a_type))
            {
                object value = CopySerialized(field.GetValue(a_source), field.FieldType, a_depth);
                if (value != s_notSerialized)
                {
                    field.SetValue(a_target, value);
                }
            }
        }

        /// <summary>
        /// The copy of a serialized value of the declared type, as the engine's serializer would hand
        /// it over; s_notSerialized past the nesting limit.
        /// </summary>
        private object CopySerialized(object a_value, Type a_type, int a_depth)
        {
            if (a_type == typeof(string))
            {
                return a_value ?? "";
            }
            if (a_type.IsPrimitive || a_type.IsEnum)
            {
                return a_value;
            }
            if (typeof(Object).IsAssignableFrom(a_type))
            {
                return Remap(a_value as Object);
            }
            if (SerializedFields.IsEngineData(a_type))
            {
                if (a_value == null)
                {
                    return a_type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(a_type) : null;
                }
                return CopyEngineValue(a_value);
            }
            if (a_type.IsArray)
            {
                Type elementType = a_type.GetElementType();
                Array source = a_value as Array;
                int length = source != null ? source.Length : 0;
                Array copy = Array.CreateInstance(elementType, length);
                for (int i = 0; i < length; i++)
                {
                    object element = CopySerialized(source.GetValue(i), elementType, a_depth);
                    if (element != s_notSerialized)
                    {
                        copy.SetValue(element, i);
                    }
                }
                return copy;
            }
            if (SerializedFields.IsList(a_type))
            {
                Type elementType = SerializedFields.ElementType(a_type);
                IList source = a_value as IList;
                IList copy = (IList)Activator.CreateInstance(a_type);
                if (source != null)
                {
                    foreach (object element in source)
                    {
                        object elementCopy = CopySerialized(element, elementType, a_depth);
                        copy.Add(elementCopy == s_notSerialized ? null : elementCopy);
                    }
                }
                return copy;
            }

            // A [Serializable] class or struct of the project: copied inline, as the engine does.
            if (a_depth >= k_maxDepth)
            {
                return s_notSerialized;
            }
            object target = NewInstance(a_type);
            if (a_value != null)
            {
                ISerializationCallbackReceiver sourceReceiver = a_value as ISerializationCallbackReceiver;
                if (sourceReceiver != null)
                {
                    CallBack(sourceReceiver.OnBeforeSerialize);
                }
                for (Type t = a_type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    CopyDeclaredFields(t, a_value, target, a_depth + 1);
                }
            }
            ISerializationCallbackReceiver targetReceiver = target as ISerializationCallbackReceiver;
            if (targetReceiver != null)
            {
                CallBack(targetReceiver.OnAfterDeserialize);
            }
            return target;
        }

        /// <summary>
        /// A deep copy of a value held by an engine type: engine objects are remapped into the copy
        /// (or kept); arrays, dictionaries, lists, sets and other data objects are copied (those held
        /// twice, once); other .NET objects are kept.
        /// </summary>
        private object CopyEngineValue(object a_value)
        {
            if (a_value == null)
            {
                return null;
            }
            Object engineObject = a_value as Object;
            if (!ReferenceEquals(engineObject, null))
            {
                return Remap(engineObject);
            }
            Type type = a_value.GetType();
            if (type.IsPrimitive || type.IsEnum || a_value is string || a_value is decimal || a_value is Delegate || a_value is Type)
            {
                return a_value;
            }
            if (type.IsValueType)
            {
                if (!HoldsReferences(type))
                {
                    return a_value;
                }
                // a_value is already a boxed copy; only the references in it need copying.
                foreach (FieldInfo field in AllFields(type))
                {
                    if (!field.FieldType.IsPrimitive && !field.FieldType.IsEnum)
                    {
                        field.SetValue(a_value, CopyEngineValue(field.GetValue(a_value)));
                    }
                }
                return a_value;
            }

            object existing;
            if (m_engineData.TryGetValue(a_value, out existing))
            {
                return existing;
            }

            Array array = a_value as Array;
            if (array != null)
            {
                Array arrayCopy = (Array)array.Clone();
                m_engineData[a_value] = arrayCopy;
                if (array.Rank == 1)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyEngineValue(array.GetValue(i)), i);
                    }
                }
                return arrayCopy;
            }
            IDictionary dictionary = a_value as IDictionary;
            if (dictionary != null && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary dictionaryCopy = (IDictionary)Activator.CreateInstance(type);
                m_engineData[a_value] = dictionaryCopy;
                foreach (DictionaryEntry entry in dictionary)
                {
                    dictionaryCopy[CopyEngineValue(entry.Key)] = CopyEngineValue(entry.Value);
                }
                return dictionaryCopy;
            }
            MethodInfo add = type.IsGenericType && a_value is IEnumerable && type.GetConstructor(Type.EmptyTypes) != null
                ? type.GetMethod("Add", new Type[] { type.GetGenericArguments()[0] }) : null;
            if (add != null)
            {
                // A list, set or the like: a new one with copies of the elements.
                object collectionCopy = Activator.CreateInstance(type);
                m_engineData[a_value] = collectionCopy;
                foreach (object element in (IEnumerable)a_value)
                {
                    add.Invoke(collectionCopy, new object[] { CopyEngineValue(element) });
                }
                return collectionCopy;
            }
            string space = type.Namespace ?? "";
            if (space == "System" || space.StartsWith("System.", StringComparison.Ordinal))
            {
                return a_value;
            }

            object copy = RuntimeHelpers.GetUninitializedObject(type);
            m_engineData[a_value] = copy;
            foreach (FieldInfo field in AllFields(type))
            {
                field.SetValue(copy, CopyEngineValue(field.GetValue(a_value)));
            }
            return copy;
        }

        /// <summary>The copy of an object of the copied hierarchy, or the object itself.</summary>
        private Object Remap(Object a_object)
        {
            object copy;
            if (!ReferenceEquals(a_object, null) && m_copies.TryGetValue(a_object, out copy))
            {
                return (Object)copy;
            }
            return a_object;
        }

        private static bool HoldsReferences(Type a_valueType)
        {
            bool holds;
            if (!s_holdsReferences.TryGetValue(a_valueType, out holds))
            {
                holds = false;
                foreach (FieldInfo field in AllFields(a_valueType))
                {
                    Type fieldType = field.FieldType;
                    if (!fieldType.IsPrimitive && !fieldType.IsEnum && (!fieldType.IsValueType || HoldsReferences(fieldType)))
                    {
                        holds = true;
                        break;
                    }
                }
                s_holdsReferences[a_valueType] = holds;
            }
            return holds;
        }

        private static IEnumerable<FieldInfo> AllFields(Type a_type)
        {
            for (Type t = a_type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(k_declaredInstance))
                {
                    yield return field;
                }
            }
        }

        private static object NewInstance(Type a_type)
        {
            if (a_type.IsValueType || a_type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(a_type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(a_type);
        }

        private static void CallBack(Action a_callback)
        {
            try
            {
                a_callback();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        #endregion
    }
}
