// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine): a Renderer of a skinned mesh; it
// keeps what Renderer keeps, and its bones and root bone as set. As in the engine, bones hands back
// a copy of the array, and setting it takes a copy. Nothing is skinned.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        // Replaced, never changed in place, so a copied renderer can't change the original's array.
        private Transform[] m_bones = new Transform[0];
        private Transform m_rootBone;

        public Transform[] bones
        {
            get { return (Transform[])m_bones.Clone(); }
            set { m_bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        }

        public Transform rootBone
        {
            get { return m_rootBone; }
            set { m_rootBone = value; }
        }
    }
}
