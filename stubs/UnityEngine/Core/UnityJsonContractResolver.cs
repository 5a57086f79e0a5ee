// Part of the Unity engine stand-in (no engine counterpart): tells Newtonsoft.Json to read and write
// what the engine's JsonUtility does: the serialized fields (public or [SerializeField], see
// SerializedFields), the bases' first, and no properties. References to engine objects are left
// out rather than followed into the engine's objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal sealed class UnityJsonContractResolver : DefaultContractResolver
    {
        internal static readonly UnityJsonContractResolver Instance = new UnityJsonContractResolver();

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            foreach (FieldInfo field in SerializedFields.All(objectType))
            {
                if (!typeof(Object).IsAssignableFrom(field.FieldType))
                {
                    members.Add(field);
                }
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }
    }
}
