/*
 * Registers one point light with WorldDarken and copies this object's position, radius, exponent
 * and strength into it every frame. The light source object is made in Awake, added on the first
 * Update after enabling and removed in OnDisable, so toggling the component registers it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fentera.PostProcess
{
    public class WorldDarkenLight : MonoBehaviour
    {
        private WorldDarkenLightSource m_light;
        private bool m_lightAdded = false;

        [SerializeField] private float m_radius = 5f;
        [SerializeField, Range( 0.01f, 10f )] private float m_exponent = 4f;
        [SerializeField, Range( 0f, 1f )] private float m_strength = 1f;

        public float Radius { get { return m_radius; } set { m_radius = value; } }
        public float Exponent { get { return m_exponent; } set { m_exponent = value; } }
        public float Strength { get { return m_strength; } set { m_strength = value; } }

        // Public

        public IEnumerator FadeTo( float a_time, float a_radius )
        {
            // Lerps the radius from its starting value to a_radius; for example, 5 to 10 over 2
            // seconds gives 7.5 at 1 second.
            float time = 0;
            float radius = m_radius;
            while( time < a_time )
            {
                m_radius = Mathf.Lerp( radius, a_radius, time / a_time );

                time += Time.deltaTime;

                yield return null;
            }
            // Snaps to the target at the end; with a zero or negative duration the loop never runs
            // and the radius stays unchanged.
            if( a_time > 0 ) { m_radius = a_radius; }
        }

        // MonoBehaviour

        void Awake()
        {
            m_light = new WorldDarkenLightSource();
        }

        void OnDisable()
        {
            if( m_lightAdded )
            {
                WorldDarken.RemoveLight( m_light );
                // Clearing the flag lets the next Update add the light again after the component
                // is re-enabled.
                m_lightAdded = false;
            }
        }

        void Update()
        {
            // Adds the source at most once per enable, then refreshes its fields from this
            // component and the transform.
            AttemptToAddLightIfRequired();

            m_light.Position = transform.position;
            m_light.Radius = m_radius;
            m_light.Exponent = m_exponent;
            m_light.Strength = m_strength;
        }

        void AttemptToAddLightIfRequired()
        {
            // Exit condition
            if( m_lightAdded ) { return; }

            // Do it!
            WorldDarken.AddLight( m_light );
            m_lightAdded = true;
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            // Shows the radius in the editor.
            Gizmos.DrawWireSphere( transform.position, m_radius );
        }
    }
}
