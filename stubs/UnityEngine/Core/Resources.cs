// Stand-in for UnityEngine.Resources (Unity engine): there is no asset database, so Load finds the
// objects that the start or a test has registered under a path (Register, a stand-in-only entry).
// FindObjectsOfTypeAll finds every live object of a type, inactive ones and prefabs too.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Resources
    {
        private static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();

        /// <summary>Stand-in only: makes Load(a_path) find the asset (a prefab, a ScriptableObject, a texture...).</summary>
        public static void Register(string a_path, Object a_asset)
        {
            s_registered[a_path] = a_asset;
        }

        /// <summary>
        /// The asset registered under the path if it is a T (for a component type, that component of
        /// a registered GameObject), else null.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            if (path == null || !s_registered.TryGetValue(path, out asset) || !asset)
            {
                return null;
            }
            T found = asset as T;
            if (found == null && typeof(Component).IsAssignableFrom(typeof(T)))
            {
                GameObject gameObject = asset as GameObject;
                if (gameObject != null)
                {
                    found = gameObject.GetComponent(typeof(T)) as T;
                }
            }
            return found;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Registry.FindAll(type, true);
        }

        /// <summary>Nothing is held that could be let go: returns an operation that is already done.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        internal static void Clear()
        {
            s_registered.Clear();
        }
    }
}
