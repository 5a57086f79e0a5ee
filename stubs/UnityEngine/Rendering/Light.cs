// Stand-in for UnityEngine.Light (Unity engine): a light that keeps its color, intensity, range,
// cookie and shadow settings as set (starting at the engine's defaults). Nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        private Color m_color = new Color(1f, 1f, 1f, 1f);
        private float m_intensity = 1f;
        private float m_range = 10f;
        private Texture m_cookie;
        private LightShadows m_shadows = LightShadows.None;
        private float m_shadowStrength = 1f;
        private UnityEngine.Rendering.LightShadowResolution m_shadowResolution = UnityEngine.Rendering.LightShadowResolution.FromQualitySettings;

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public float intensity
        {
            get { return m_intensity; }
            set { m_intensity = value; }
        }

        public float range
        {
            get { return m_range; }
            set { m_range = value; }
        }

        public Texture cookie
        {
            get { return m_cookie; }
            set { m_cookie = value; }
        }

        public LightShadows shadows
        {
            get { return m_shadows; }
            set { m_shadows = value; }
        }

        public float shadowStrength
        {
            get { return m_shadowStrength; }
            set { m_shadowStrength = value; }
        }

        public UnityEngine.Rendering.LightShadowResolution shadowResolution
        {
            get { return m_shadowResolution; }
            set { m_shadowResolution = value; }
        }
    }
}
