// Stand-in for UnityEngine.TerrainData (Unity engine): a terrain asset that keeps its waving-grass
// settings as set (starting at the engine's defaults).
namespace UnityEngine
{
    public sealed class TerrainData : Object
    {
        private float m_wavingGrassAmount = 0.5f;
        private float m_wavingGrassSpeed = 0.5f;
        private float m_wavingGrassStrength = 0.5f;

        public float wavingGrassAmount
        {
            get { return m_wavingGrassAmount; }
            set { m_wavingGrassAmount = value; }
        }

        public float wavingGrassSpeed
        {
            get { return m_wavingGrassSpeed; }
            set { m_wavingGrassSpeed = value; }
        }

        public float wavingGrassStrength
        {
            get { return m_wavingGrassStrength; }
            set { m_wavingGrassStrength = value; }
        }
    }
}
