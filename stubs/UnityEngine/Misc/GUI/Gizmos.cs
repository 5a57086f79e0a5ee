// Stand-in for UnityEngine.Gizmos (Unity engine): the editor's debug drawing. Nothing is drawn; the
// colour and matrix are kept as set.
namespace UnityEngine
{
    public class Gizmos
    {
        private static Color s_color = new Color(1f, 1f, 1f, 1f);
        private static Matrix4x4 s_matrix = Matrix4x4.identity;

        public static Color color
        {
            get { return s_color; }
            set { s_color = value; }
        }

        public static Matrix4x4 matrix
        {
            get { return s_matrix; }
            set { s_matrix = value; }
        }

        /// <summary>
        /// Unity draws these shapes in the Scene view using the current color and matrix; these
        /// empty bodies ignore every argument.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
