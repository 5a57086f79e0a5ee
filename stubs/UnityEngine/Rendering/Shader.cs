// Stand-in for UnityEngine.Shader (Unity engine): a shader asset with no program behind it.
// PropertyToID hands out one stable id per property name; the global properties and keywords
// that are set are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_propertyIds = new Dictionary<string, int>();
        private static readonly ShaderPropertyValues s_globalValues = new ShaderPropertyValues();
        private static readonly HashSet<string> s_globalKeywords = new HashSet<string>();

        /// <summary>
        /// Nothing is compiled or run here, so no shader is refused by the (absent) hardware.
        /// </summary>
        public bool isSupported
        {
            get { return true; }
        }

        /// <summary>The same name always gives the same id; different names give different ids.</summary>
        public static int PropertyToID(string a_name)
        {
            int id;
            if (!s_propertyIds.TryGetValue(a_name, out id))
            {
                id = s_propertyIds.Count + 1;
                s_propertyIds.Add(a_name, id);
            }
            return id;
        }

        public static void EnableKeyword(string a_keyword)
        {
            s_globalKeywords.Add(a_keyword);
        }

        public static void DisableKeyword(string a_keyword)
        {
            s_globalKeywords.Remove(a_keyword);
        }

        public static void SetGlobalFloat(string a_name, float a_value) { s_globalValues.SetFloat(PropertyToID(a_name), a_value); }
        public static void SetGlobalFloat(int a_id, float a_value) { s_globalValues.SetFloat(a_id, a_value); }
        public static void SetGlobalInt(string a_name, int a_value) { s_globalValues.SetFloat(PropertyToID(a_name), a_value); }
        public static void SetGlobalColor(string a_name, Color a_value) { s_globalValues.SetColor(PropertyToID(a_name), a_value); }
        public static void SetGlobalVector(string a_name, Vector4 a_value) { s_globalValues.SetVector(PropertyToID(a_name), a_value); }
        public static void SetGlobalVector(int a_id, Vector4 a_value) { s_globalValues.SetVector(a_id, a_value); }
        public static void SetGlobalTexture(string a_name, Texture a_value) { s_globalValues.SetTexture(PropertyToID(a_name), a_value); }
        public static void SetGlobalMatrix(string a_name, Matrix4x4 a_value) { s_globalValues.SetMatrix(PropertyToID(a_name), a_value); }
    }
}
