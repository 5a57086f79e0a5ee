/*
 * Registers one light with the WraithVoid effect and keeps its data current. Awake creates the
 * light source object, and Update adds it once WraithVoid.Instance exists, then copies the
 * transform position, radius and strength into it every frame. OnDisable removes it, and
 * m_lightAdded both prevents duplicate registration and lets a re-enabled component register
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fentera.PostProcess
{
    public class WraithVoidLight : MonoBehaviour
    {
        [SerializeField]
        private float m_radius = 5.0f;

        [SerializeField, Range(0.0f, 1.0f)]
        private float m_strength = 1.0f;

        private WraithVoidLightSource m_light;

        /// <summary>
        /// True while m_light is in the effect's list.
        /// </summary>
        private bool m_lightAdded = false;


        public float Radius { 
            get
            {
                return m_radius;
            }
            set
            {
                m_radius = value;
            } 
        }

        public float Strength {
            get
            {
                return m_strength;
            }
            set
            {
                m_strength = value;
            }
        }

        /// <summary>
        /// Coroutine that moves Radius from its current value to a_radius over a_time seconds, then
        /// snaps to a_radius. Example: radius 5, target 1 and a_time 2 give 3 after one second.
        /// With a_time of zero or less nothing changes.
        /// </summary>
        public IEnumerator FadeTo(float a_time, float a_radius)
        {
            float timer = 0.0f;
            float start = m_radius;

            while (timer < a_time)
            {
                m_radius = Mathf.Lerp(start, a_radius, timer / a_time);

                timer += Time.deltaTime;
                yield return null;
            }

            if (a_time > 0.0f)
            {
                m_radius = a_radius;
            }
        }

        private void Awake()
        {
            m_light = new WraithVoidLightSource();
        }

        private void OnDisable()
        {
            if (WraithVoid.Instance && m_lightAdded)
            {
                WraithVoid.Instance.RemoveLight(m_light);
                m_lightAdded = false;
            }
        }

        private void Update()
        {
            AttemptToAddLightIfRequired();
            
            // Copied every frame so the effect sees the latest transform and any change made
            // through Radius, Strength or FadeTo.
            m_light.Position = this.transform.position;
            m_light.Radius = m_radius;
            m_light.Strength = Strength;
        }

        private void AttemptToAddLightIfRequired()
        {
            if (m_lightAdded)
            {
                return;
            }

            if (WraithVoid.Instance)
            {
                WraithVoid.Instance.AddLight(m_light);
                m_lightAdded = true;
            }
        }
    }
}
