// Part of the JSONSerializer stand-in (NodeCanvas library): writes and reads the fields the engine
// would serialize (public and [SerializeField] ones, whatever their access) and no properties.
using System;
using System.Collections.Generic;
using System.Reflection;
using NodeCanvas.Framework.Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ParadoxNotion.Serialization
{
    internal class UnityFieldsContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type a_objectType)
        {
            return new List<MemberInfo>(ReflectionTools.GetSerializedFields(a_objectType));
        }

        protected override IList<JsonProperty> CreateProperties(Type a_type, MemberSerialization a_memberSerialization)
        {
            List<JsonProperty> properties = new List<JsonProperty>();
            HashSet<string> names = new HashSet<string>();
            foreach (MemberInfo member in GetSerializableMembers(a_type))
            {
                JsonProperty property = CreateProperty(member, a_memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                // A base class field hidden by one of the same name further down keeps its own
                // entry under the name of the class that declares it.
                if (!names.Add(property.PropertyName))
                {
                    property.PropertyName = member.DeclaringType.Name + "." + property.PropertyName;
                    names.Add(property.PropertyName);
                }
                properties.Add(property);
            }
            return properties;
        }
    }
}
