// Part of the JSONSerializer stand-in (NodeCanvas library): an engine object in a serialized field is
// written as a reference by instance id and read back as the same object, while the program runs.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ParadoxNotion.Serialization
{
    internal class UnityObjectConverter : JsonConverter
    {
        private const string k_referenceKey = "$objectRef";

        private static readonly Dictionary<int, UnityEngine.Object> s_objects = new Dictionary<int, UnityEngine.Object>();

        public override bool CanConvert(Type a_objectType)
        {
            return typeof(UnityEngine.Object).IsAssignableFrom(a_objectType);
        }

        public override void WriteJson(JsonWriter a_writer, object a_value, JsonSerializer a_serializer)
        {
            UnityEngine.Object unityObject = a_value as UnityEngine.Object;
            if (unityObject == null)
            {
                a_writer.WriteNull();
                return;
            }
            int id = unityObject.GetInstanceID();
            lock (s_objects)
            {
                s_objects[id] = unityObject;
            }
            a_writer.WriteStartObject();
            a_writer.WritePropertyName(k_referenceKey);
            a_writer.WriteValue(id);
            a_writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader a_reader, Type a_objectType, object a_existingValue, JsonSerializer a_serializer)
        {
            JToken token = JToken.Load(a_reader);
            JObject reference = token as JObject;
            if (reference == null || reference[k_referenceKey] == null)
            {
                return null;
            }
            UnityEngine.Object found;
            lock (s_objects)
            {
                s_objects.TryGetValue(reference[k_referenceKey].Value<int>(), out found);
            }
            return found != null && a_objectType.IsInstanceOfType(found) ? found : null;
        }
    }
}
