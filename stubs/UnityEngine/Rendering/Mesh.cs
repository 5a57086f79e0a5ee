// Stand-in for UnityEngine.Mesh (Unity engine): a mesh that keeps copies of its vertices, colors,
// UVs and triangles per sub-mesh as they are set. Nothing is uploaded or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Color[] m_colors = new Color[0];
        private Vector2[] m_uv = new Vector2[0];
        private readonly Dictionary<int, int[]> m_triangles = new Dictionary<int, int[]>();

        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set { m_vertices = (Vector3[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])m_colors.Clone(); }
            set { m_colors = (Color[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_uv.Clone(); }
            set { m_uv = (Vector2[])value.Clone(); }
        }

        /// <summary>Removes the vertices, colors, UVs and triangles.</summary>
        public void Clear()
        {
            m_vertices = new Vector3[0];
            m_colors = new Color[0];
            m_uv = new Vector2[0];
            m_triangles.Clear();
        }

        /// <summary>In the engine a hint for the GPU buffers of a mesh rebuilt often; there are none here.</summary>
        public void MarkDynamic()
        {
        }

        public void SetTriangles(int[] a_triangles, int a_submesh)
        {
            m_triangles[a_submesh] = (int[])a_triangles.Clone();
        }

        /// <summary>
        /// In the engine this sends the mesh to the GPU (and may drop the CPU copy); there is no
        /// GPU here, so the mesh stays as it is.
        /// </summary>
        public void UploadMeshData(bool a_markNoLongerReadable)
        {
        }
    }
}
