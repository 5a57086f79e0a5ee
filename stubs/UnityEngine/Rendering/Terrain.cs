// Stand-in for UnityEngine.Terrain (Unity engine): a terrain component that holds its TerrainData.
namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        private TerrainData m_terrainData;

        public TerrainData terrainData
        {
            get { return m_terrainData; }
            set { m_terrainData = value; }
        }
    }
}
