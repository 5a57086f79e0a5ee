// Part of the JSONSerializer stand-in (NodeCanvas library): reads a value declared as ActionTask; when
// its class cannot be found it gives a MissingAction holding the class name and the JSON text.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NodeCanvas.Framework;
using NodeCanvas.Framework.Internal;

namespace ParadoxNotion.Serialization
{
    internal class MissingActionConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type a_objectType)
        {
            return a_objectType == typeof(ActionTask);
        }

        public override void WriteJson(JsonWriter a_writer, object a_value, JsonSerializer a_serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader a_reader, Type a_objectType, object a_existingValue, JsonSerializer a_serializer)
        {
            JToken token = JToken.Load(a_reader);
            JObject json = token as JObject;
            if (json == null)
            {
                return null;
            }
            JToken reference = json["$ref"];
            if (reference != null)
            {
                return a_serializer.ReferenceResolver.ResolveReference(a_serializer, reference.Value<string>());
            }
            string typeName = json["$type"] != null ? json["$type"].Value<string>() : null;
            Type type = typeName != null ? FindType(typeName) : null;
            if (type != null && typeof(ActionTask).IsAssignableFrom(type) && !type.IsAbstract)
            {
                json.Remove("$type");
                return json.ToObject(type, a_serializer);
            }
            MissingAction missing = new MissingAction();
            missing.missingType = typeName;
            missing.recoveryState = json.ToString(Formatting.None);
            return missing;
        }

        private static Type FindType(string a_typeName)
        {
            Type type = Type.GetType(a_typeName);
            if (type != null)
            {
                return type;
            }
            string bareName = a_typeName.Split(',')[0].Trim();
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(bareName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }
}
