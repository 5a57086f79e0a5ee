/*
 * Represents one point that lightning can strike from and holds the timing and brightness settings
 * LightningLight reads during a flash. It registers with LightningManager while enabled. When
 * chosen, Play fires its particle system and spawns a copy of the sound effect prefab at its
 * position.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Fentera.Environment {
    public class LightningSource : MonoBehaviour {
        [SerializeField]
        private Transform m_soundEffect = default;

        private ParticleSystem m_particleSystem;

        /// <summary>
        /// Length of one flash in seconds. LightningManager also uses it as the minimum gap before
        /// the following strike.
        /// </summary>
        [SerializeField]
        private float m_strikeTime = 2.0f;

        [SerializeField]
        [Range(0.0f, 30.0f)]
        private float m_strikeLightFlickerSpeed = 10.0f;

        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float m_strikeLightFlickerStrength = 0.5f;

        /// <summary>
        /// Maps strike progress 0..1 to a blend between resting and flash intensity. The default
        /// flat line at 1 keeps the flash at full strength throughout.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_strikeBrightnessCurve = AnimationCurve.Linear(0, 1, 1, 1);

        public float StrikeTime {
            get { return m_strikeTime; }
            set { m_strikeTime = value; }
        }

        public float StrikeLightFlickerSpeed {
            get { return m_strikeLightFlickerSpeed; }
            set { m_strikeLightFlickerSpeed = value; }
        }

        public float StrikeLightFlickerStrength {
            get { return m_strikeLightFlickerStrength; }
            set { m_strikeLightFlickerStrength = value; }
        }

        public AnimationCurve StrikeBrightnessCurve {
            get { return m_strikeBrightnessCurve; }
            set { m_strikeBrightnessCurve = value; }
        }

        public void Play() {
            if( m_particleSystem ) {
                m_particleSystem.Play(true);
            }

            if (m_soundEffect && transform ) {
                // A new instance is created on every strike, and nothing here destroys it.
                Object.Instantiate(m_soundEffect, transform.position, Quaternion.identity);
            }
        }

        /// <summary>
        /// Stops the particles and turns off play-on-awake, so particles appear only when Play is
        /// called.
        /// </summary>
        private void Awake() {
            m_particleSystem = GetComponent<ParticleSystem>();
            if (m_particleSystem) {
                ParticleSystem.MainModule mainModule = m_particleSystem.main;
                mainModule.playOnAwake = false;
                m_particleSystem.Stop(true);
            }
        }

        private void OnEnable() {
            LightningManager.AddSource(this);
        }

        private void OnDisable() {
            LightningManager.RemoveSource(this);
        }
    }
}
