// Stand-in for UnityEngine.Playables.AnimationPlayableUtilities (Unity engine): PlayClip makes a
// new graph that plays a clip on an animator and hands it back.
namespace UnityEngine.Playables
{
    public static class AnimationPlayableUtilities
    {
        public static void PlayClip(Animator a_animator, AnimationClip a_clip, out PlayableGraph a_graph)
        {
            a_graph = PlayableGraph.CreatePlaying(a_animator, a_clip);
        }
    }
}
