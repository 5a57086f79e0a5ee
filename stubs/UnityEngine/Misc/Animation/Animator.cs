// Stand-in for UnityEngine.Animator (Unity engine): keeps its parameters (floats, bools and
// triggers, by name or by hash), layer weights, culling mode, speed and controller as set. The
// controller's state machine is an asset, so it is not run: the current state of a layer is the
// one last given to Play, and a trigger leads to the state of its own name when the controller
// holds a clip of that name (as a transition from any state would); other triggers stay set until
// reset. In the frame's animation update a played state advances through the clip of its name
// (deltaTime x speed) and sends each event of the clip whose time it passes, as the engine does:
// the event's functionName message, with the event, to the behaviours on the animator's object.
// An event at time 0 fires on the state's first update, one at the clip's end before the state is
// left; a state is left when its clip has played to its end (as with an exit-time transition) or
// when another state is played on its layer. A state with no clip of its name stays where it was
// played. No root motion is simulated: the frame's deltaPosition and deltaRotation are zero and
// identity; the frame loop sends OnAnimatorMove.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
        private readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> m_layerWeights = new Dictionary<int, float>();
        private readonly Dictionary<int, PlayedState> m_states = new Dictionary<int, PlayedState>();
        private RuntimeAnimatorController m_controller;
        private AnimatorCullingMode m_cullingMode = AnimatorCullingMode.AlwaysAnimate;
        private float m_speed = 1f;

        /// <summary>
        /// A state started by Play: its name, its clip and how far into the clip it is, in seconds.
        /// </summary>
        private class PlayedState
        {
            public string Name;
            public AnimationClip Clip;
            public float Time;
            public bool Updated;
        }

        /// <summary>
        /// Setting a controller rebinds the animator, as the engine does: parameters and played
        /// states start again from nothing.
        /// </summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_controller; }
            set
            {
                m_controller = value;
                Rebind();
            }
        }

        /// <summary>
        /// Puts the animator back to its start: parameters and played states start again from
        /// nothing.
        /// </summary>
        public void Rebind()
        {
            m_floats.Clear();
            m_bools.Clear();
            m_states.Clear();
        }

        public AnimatorCullingMode cullingMode
        {
            get { return m_cullingMode; }
            set { m_cullingMode = value; }
        }

        public float speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        /// <summary>The root motion of the last animation update: none.</summary>
        public Vector3 deltaPosition
        {
            get { return Vector3.zero; }
        }

        /// <summary>The root rotation of the last animation update: none.</summary>
        public Quaternion deltaRotation
        {
            get { return Quaternion.identity; }
        }

        /// <summary>
        /// The CRC-32 of the name's UTF-8 bytes: the same name always gives the same hash.
        /// </summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return unchecked((int)~crc);
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            m_floats[id] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return m_floats.TryGetValue(StringToHash(name), out value) ? value : 0f;
        }

        public void SetBool(string name, bool value)
        {
            m_bools[StringToHash(name)] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return m_bools.TryGetValue(StringToHash(name), out value) && value;
        }

        public void SetTrigger(string name)
        {
            if (FindClip(name) != null)
            {
                Play(name, 0, 0f);
                return;
            }
            m_bools[StringToHash(name)] = true;
        }

        public void ResetTrigger(string name)
        {
            m_bools[StringToHash(name)] = false;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            m_layerWeights[layerIndex] = weight;
        }

        /// <summary>
        /// Makes the named state the current one of the layer, starting at the normalized time;
        /// the state that was playing there is left.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            PlayedState state = new PlayedState();
            state.Name = stateName;
            state.Clip = FindClip(stateName);
            state.Time = state.Clip != null ? normalizedTime * state.Clip.length : normalizedTime;
            m_states[layer] = state;
        }

        /// <summary>
        /// The layer's current state as of the last animation update: the one last played, or a
        /// state of no name before any Play and once the played state has been left.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            PlayedState state;
            if (!m_states.TryGetValue(layerIndex, out state))
            {
                return new AnimatorStateInfo(string.Empty, 0f);
            }
            return new AnimatorStateInfo(state.Name, NormalizedTime(state));
        }

        /// <summary>
        /// The animation update of one frame: each played state advances through its clip, sends
        /// the events it passes, and is left once it has played to its end.
        /// </summary>
        internal void UpdateAnimation(float a_deltaTime)
        {
            foreach (KeyValuePair<int, PlayedState> pair in new List<KeyValuePair<int, PlayedState>>(m_states))
            {
                PlayedState state = pair.Value;
                if (state.Clip == null)
                {
                    continue;
                }
                if (state.Updated && state.Time >= state.Clip.length)
                {
                    m_states.Remove(pair.Key);
                    continue;
                }

                float from = state.Time;
                bool first = !state.Updated;
                state.Updated = true;
                state.Time = Mathf.Min(from + a_deltaTime * m_speed, state.Clip.length);
                state.Clip.SendEvents(gameObject, from, state.Time, first);
            }
        }

        private static float NormalizedTime(PlayedState a_state)
        {
            if (a_state.Clip == null)
            {
                return a_state.Time;
            }
            if (a_state.Clip.length > 0f)
            {
                return a_state.Time / a_state.Clip.length;
            }
            return a_state.Updated ? 1f : 0f;
        }

        private AnimationClip FindClip(string a_name)
        {
            if (m_controller == null)
            {
                return null;
            }
            foreach (AnimationClip clip in m_controller.animationClips)
            {
                if (clip != null && clip.name == a_name)
                {
                    return clip;
                }
            }
            return null;
        }
    }
}
