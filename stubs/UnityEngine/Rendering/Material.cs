// Stand-in for UnityEngine.Material (Unity engine): a material that keeps its shader, its
// properties by name or id (colors, floats, ints, vectors, textures, matrices, texture offsets)
// and its keywords, so that what is set reads back. Nothing is drawn with it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int s_colorId = Shader.PropertyToID("_Color");
        private static readonly int s_mainTexId = Shader.PropertyToID("_MainTex");

        private Shader m_shader;
        private ShaderPropertyValues m_values;
        private HashSet<string> m_keywords;

        /// <summary>The renderer that made this material as its own instance (Renderer.material), if any.</summary>
        internal Renderer m_instanceOwner;

        public Material(Shader a_shader)
        {
            m_shader = a_shader;
            m_values = new ShaderPropertyValues();
            m_keywords = new HashSet<string>();
        }

        /// <summary>A copy of the source's shader, properties, keywords and name.</summary>
        public Material(Material a_source)
        {
            m_shader = a_source.m_shader;
            m_values = new ShaderPropertyValues(a_source.m_values);
            m_keywords = new HashSet<string>(a_source.m_keywords);
            name = a_source.name;
        }

        public Shader shader
        {
            get { return m_shader; }
            set { m_shader = value; }
        }

        /// <summary>The "_Color" property.</summary>
        public Color color
        {
            get { return m_values.GetColor(s_colorId); }
            set { m_values.SetColor(s_colorId, value); }
        }

        /// <summary>The texture offset of "_MainTex".</summary>
        public Vector2 mainTextureOffset
        {
            get { return m_values.GetTextureOffset(s_mainTexId); }
            set { m_values.SetTextureOffset(s_mainTexId, value); }
        }

        /// <summary>
        /// True when a value has been set under this name on this material (or on the material it
        /// was copied from): the stand-in has no shader source to list the properties it declares.
        /// </summary>
        public bool HasProperty(string a_name)
        {
            return m_values.Has(Shader.PropertyToID(a_name));
        }

        public void EnableKeyword(string a_keyword)
        {
            m_keywords.Add(a_keyword);
        }

        public void DisableKeyword(string a_keyword)
        {
            m_keywords.Remove(a_keyword);
        }

        public bool IsKeywordEnabled(string a_keyword)
        {
            return m_keywords.Contains(a_keyword);
        }

        public void SetFloat(string a_name, float a_value) { m_values.SetFloat(Shader.PropertyToID(a_name), a_value); }
        public void SetFloat(int a_id, float a_value) { m_values.SetFloat(a_id, a_value); }
        public float GetFloat(string a_name) { return m_values.GetFloat(Shader.PropertyToID(a_name)); }

        public void SetInt(string a_name, int a_value) { m_values.SetFloat(Shader.PropertyToID(a_name), a_value); }

        public void SetColor(string a_name, Color a_value) { m_values.SetColor(Shader.PropertyToID(a_name), a_value); }
        public void SetColor(int a_id, Color a_value) { m_values.SetColor(a_id, a_value); }
        public Color GetColor(string a_name) { return m_values.GetColor(Shader.PropertyToID(a_name)); }

        public void SetVector(string a_name, Vector4 a_value) { m_values.SetVector(Shader.PropertyToID(a_name), a_value); }
        public void SetVector(int a_id, Vector4 a_value) { m_values.SetVector(a_id, a_value); }

        public void SetTexture(string a_name, Texture a_value) { m_values.SetTexture(Shader.PropertyToID(a_name), a_value); }
        public void SetTexture(int a_id, Texture a_value) { m_values.SetTexture(a_id, a_value); }

        public void SetMatrix(string a_name, Matrix4x4 a_value) { m_values.SetMatrix(Shader.PropertyToID(a_name), a_value); }

        public void SetTextureOffset(string a_name, Vector2 a_value) { m_values.SetTextureOffset(Shader.PropertyToID(a_name), a_value); }
        public Vector2 GetTextureOffset(string a_name) { return m_values.GetTextureOffset(Shader.PropertyToID(a_name)); }
    }
}
