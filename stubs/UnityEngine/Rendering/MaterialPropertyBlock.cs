// Stand-in for UnityEngine.MaterialPropertyBlock (Unity engine): a set of per-renderer property
// overrides, kept by property id, that Renderer.SetPropertyBlock copies onto a renderer.
namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        private ShaderPropertyValues m_values = new ShaderPropertyValues();

        public MaterialPropertyBlock()
        {
        }

        /// <summary>The values set so far (the renderer takes a copy of them).</summary>
        internal ShaderPropertyValues Values
        {
            get { return m_values; }
        }

        public void SetFloat(string a_name, float a_value) { m_values.SetFloat(Shader.PropertyToID(a_name), a_value); }
        public void SetColor(string a_name, Color a_value) { m_values.SetColor(Shader.PropertyToID(a_name), a_value); }
        public void SetVector(string a_name, Vector4 a_value) { m_values.SetVector(Shader.PropertyToID(a_name), a_value); }
    }
}
