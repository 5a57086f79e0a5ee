// Stand-in for UnityEngine.JsonUtility (Unity engine): JSON of the serialized fields of plain
// [Serializable] objects (see UnityJsonContractResolver), by Newtonsoft.Json. As with the engine's,
// reading replaces lists and arrays rather than adding to the ones the constructor made.
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = UnityJsonContractResolver.Instance,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            return JsonConvert.SerializeObject(obj, s_settings);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(json, s_settings);
        }
    }
}
