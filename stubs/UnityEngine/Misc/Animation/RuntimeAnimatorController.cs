// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine): an animator controller asset.
// Its clips are the asset's data; with no asset files, whoever builds one (a run or a test) sets
// them through the stand-in-only setter.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] m_animationClips = new AnimationClip[0];

        public AnimationClip[] animationClips
        {
            get { return m_animationClips; }
            // Stand-in only: the engine reads the clips from the asset.
            set { m_animationClips = value ?? new AnimationClip[0]; }
        }
    }
}
