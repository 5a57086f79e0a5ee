// Stand-in for UnityEngine.Animator (Unity engine): keeps its parameters (floats, bools and
// triggers, by name or by hash), layer weights, culling mode, speed and controller as set. There
// is no state machine: a trigger stays set until reset, and the current state of a layer is the
// one last given to Play, whose normalized time advances with game time when the controller holds
// a clip of the state's name (its length is then known). No root motion is simulated: the frame's
// deltaPosition and deltaRotation are zero and identity; the frame loop sends OnAnimatorMove.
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
        /// A state started by Play: its name, where it started and when.
        /// </summary>
        private class PlayedState
        {
            public string Name;
            public float StartNormalizedTime;
            public float StartTime;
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
                m_floats.Clear();
                m_bools.Clear();
                m_states.Clear();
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
        /// Makes the named state the current one of the layer, starting at the normalized time.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            PlayedState state = new PlayedState();
            state.Name = stateName;
            state.StartNormalizedTime = normalizedTime;
            state.StartTime = Time.time;
            m_states[layer] = state;
        }

        /// <summary>
        /// The layer's current state: the one last played, or a state of no name before any Play.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            PlayedState state;
            if (!m_states.TryGetValue(layerIndex, out state))
            {
                return new AnimatorStateInfo(string.Empty, 0f);
            }

            float length = 0f;
            if (m_controller != null)
            {
                foreach (AnimationClip clip in m_controller.animationClips)
                {
                    if (clip != null && clip.name == state.Name)
                    {
                        length = clip.length;
                        break;
                    }
                }
            }

            float normalizedTime = state.StartNormalizedTime;
            if (length > 0f)
            {
                normalizedTime += (Time.time - state.StartTime) * m_speed / length;
            }
            return new AnimatorStateInfo(state.Name, normalizedTime);
        }
    }
}
