// Stand-in helper for the Unity engine's shader property storage (no public Unity type): the
// values that a Material, a MaterialPropertyBlock or the global shader state keep, by property id
// (Shader.PropertyToID), so that what is set can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    internal class ShaderPropertyValues
    {
        private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> m_colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, Vector4> m_vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Texture> m_textures = new Dictionary<int, Texture>();
        private readonly Dictionary<int, Matrix4x4> m_matrices = new Dictionary<int, Matrix4x4>();
        private readonly Dictionary<int, Vector2> m_textureOffsets = new Dictionary<int, Vector2>();

        public ShaderPropertyValues()
        {
        }

        public ShaderPropertyValues(ShaderPropertyValues a_source)
        {
            m_floats = new Dictionary<int, float>(a_source.m_floats);
            m_colors = new Dictionary<int, Color>(a_source.m_colors);
            m_vectors = new Dictionary<int, Vector4>(a_source.m_vectors);
            m_textures = new Dictionary<int, Texture>(a_source.m_textures);
            m_matrices = new Dictionary<int, Matrix4x4>(a_source.m_matrices);
            m_textureOffsets = new Dictionary<int, Vector2>(a_source.m_textureOffsets);
        }

        /// <summary>True when any value has been set under this id.</summary>
        public bool Has(int a_id)
        {
            return m_floats.ContainsKey(a_id) || m_colors.ContainsKey(a_id) || m_vectors.ContainsKey(a_id)
                || m_textures.ContainsKey(a_id) || m_matrices.ContainsKey(a_id) || m_textureOffsets.ContainsKey(a_id);
        }

        // Ints are kept as floats, as the engine's shader properties do.
        public void SetFloat(int a_id, float a_value) { m_floats[a_id] = a_value; }
        public void SetColor(int a_id, Color a_value) { m_colors[a_id] = a_value; }
        public void SetVector(int a_id, Vector4 a_value) { m_vectors[a_id] = a_value; }
        public void SetTexture(int a_id, Texture a_value) { m_textures[a_id] = a_value; }
        public void SetMatrix(int a_id, Matrix4x4 a_value) { m_matrices[a_id] = a_value; }
        public void SetTextureOffset(int a_id, Vector2 a_value) { m_textureOffsets[a_id] = a_value; }

        // A property never set reads as the type's zero value.
        public float GetFloat(int a_id)
        {
            float value;
            return m_floats.TryGetValue(a_id, out value) ? value : 0f;
        }

        public Color GetColor(int a_id)
        {
            Color value;
            return m_colors.TryGetValue(a_id, out value) ? value : default(Color);
        }

        public Vector2 GetTextureOffset(int a_id)
        {
            Vector2 value;
            return m_textureOffsets.TryGetValue(a_id, out value) ? value : default(Vector2);
        }
    }
}
