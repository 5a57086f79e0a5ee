// Stand-in for UnityEngine.Playables.PlayableGraph (Unity engine): a handle to an animation graph.
// A default value is no graph (not valid); Create and AnimationPlayableUtilities.PlayClip make
// one that is valid until Destroy. It keeps whether it is playing and, when made by PlayClip,
// the clip and the animator it plays on. No animation is evaluated.
namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        /// <summary>The graph itself, shared by every copy of the handle.</summary>
        private sealed class GraphState
        {
            public bool Destroyed;
            public bool Playing;
            public Animator Output;
            public AnimationClip Clip;
        }

        private GraphState m_state;

        public static PlayableGraph Create()
        {
            PlayableGraph graph = new PlayableGraph();
            graph.m_state = new GraphState();
            return graph;
        }

        /// <summary>A graph made by PlayClip: plays the clip on the animator.</summary>
        internal static PlayableGraph CreatePlaying(Animator a_output, AnimationClip a_clip)
        {
            PlayableGraph graph = Create();
            graph.m_state.Output = a_output;
            graph.m_state.Clip = a_clip;
            graph.m_state.Playing = true;
            return graph;
        }

        public bool IsValid()
        {
            return m_state != null && !m_state.Destroyed;
        }

        public void Stop()
        {
            m_state.Playing = false;
        }

        public void Destroy()
        {
            m_state.Destroyed = true;
            m_state.Playing = false;
        }
    }
}
