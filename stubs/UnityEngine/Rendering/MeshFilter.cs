// Stand-in for UnityEngine.MeshFilter (Unity engine): holds the mesh that a MeshRenderer shows;
// reading mesh gives the filter its own mesh, made on first read when it has none.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        private Mesh m_mesh;

        public Mesh mesh
        {
            get
            {
                if (m_mesh == null)
                {
                    m_mesh = new Mesh();
                }
                return m_mesh;
            }
        }
    }
}
