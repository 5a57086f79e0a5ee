// Stand-in for ParadoxNotion.Serialization.JSONSerializer (NodeCanvas library, the game's version):
// turns tasks, parameters and other objects into JSON text and back through Newtonsoft.Json, with
// type names wherever the declared type is not the object's own, so tasks come back as their
// classes. Fields are written as the engine serializes them (public and [SerializeField] ones);
// engine objects are written as references that resolve again while the program runs. An action
// whose class is gone comes back as a MissingAction.
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ParadoxNotion.Serialization
{
    public static class JSONSerializer
    {
        private static readonly UnityFieldsContractResolver s_resolver = new UnityFieldsContractResolver();

        private static object s_context;

        /// <summary>
        /// When set, owners that the engine has already loaded keep the tasks they hold instead of
        /// reading them again from their JSON text.
        /// </summary>
        public static bool RuntimeOptimisations;

        public static string Serialize(Type a_type, object a_value)
        {
            return Serialize(a_type, a_value, false);
        }

        public static T Deserialize<T>(string a_json)
        {
            return (T)Deserialize(typeof(T), a_json, false);
        }

        /// <summary>
        /// Makes a_context (made new when null) the serialization context until ResetContext.
        /// </summary>
        public static void SetContext<T>(ref T a_context) where T : class, new()
        {
            if (a_context == null)
            {
                a_context = new T();
            }
            s_context = a_context;
        }

        public static void ResetContext()
        {
            s_context = null;
        }

        /// <summary>
        /// With a_preserveReferences, an object met twice is written once and read back as one
        /// object (a graph's nodes and the connections between them).
        /// </summary>
        internal static string Serialize(Type a_type, object a_value, bool a_preserveReferences)
        {
            return JsonConvert.SerializeObject(a_value, a_type, CreateSettings(a_preserveReferences));
        }

        internal static object Deserialize(Type a_type, string a_json, bool a_preserveReferences)
        {
            return JsonConvert.DeserializeObject(a_json, a_type, CreateSettings(a_preserveReferences));
        }

        private static JsonSerializerSettings CreateSettings(bool a_preserveReferences)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.TypeNameHandling = TypeNameHandling.Auto;
            settings.ContractResolver = s_resolver;
            settings.ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor;
            settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
            settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            if (a_preserveReferences)
            {
                settings.PreserveReferencesHandling = PreserveReferencesHandling.Objects;
            }
            settings.Converters.Add(new UnityObjectConverter());
            settings.Converters.Add(new MissingActionConverter());
            return settings;
        }
    }
}
