// Stand-in for UnityEngine.Texture (Unity engine): the base of the texture assets; keeps its size,
// filter mode and wrap mode. Nothing is uploaded or sampled.
namespace UnityEngine
{
    public class Texture : Object
    {
        private int m_width;
        private int m_height;
        private FilterMode m_filterMode = FilterMode.Bilinear;
        private TextureWrapMode m_wrapMode = TextureWrapMode.Repeat;

        protected Texture()
        {
        }

        protected Texture(int a_width, int a_height)
        {
            m_width = a_width;
            m_height = a_height;
        }

        public int width
        {
            get { return m_width; }
        }

        public int height
        {
            get { return m_height; }
        }

        public FilterMode filterMode
        {
            get { return m_filterMode; }
            set { m_filterMode = value; }
        }

        public TextureWrapMode wrapMode
        {
            get { return m_wrapMode; }
            set { m_wrapMode = value; }
        }
    }
}
