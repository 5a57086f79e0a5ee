/*
 * Publishes this object's world height and two fade settings as global shader floats every frame,
 * so any shader reading those properties sees the same portal plane. Because of ExecuteInEditMode,
 * this also runs in the editor. Property IDs are looked up once in Awake, before Update uses them.
 */
using UnityEngine;

namespace Fentera.Graphics
{
    /// <summary>
    /// Controls the portal fade of thrall enemies.
    /// Portal fading only happens when thralls are on the surface of the ship.
    /// </summary>
    [ExecuteInEditMode]
    public class ThrallPortal : MonoBehaviour
    {
        /// <summary>
        /// The inspector sliders clamp these to 0–15 and 0–5, but the public properties set the
        /// fields directly, so values outside those ranges can still reach the shaders.
        /// </summary>
        [SerializeField, Range(0f, 15f)] float m_fadeDistance = 5;
        [SerializeField, Range(0f, 5f)] float m_fadeSmoothness = 4;

        private int m_portalPositionYID;
        private int m_portalFadeDistanceID;
        private int m_portalFadeSmoothnessID;

        public float FadeDistance { get { return m_fadeDistance; } set { m_fadeDistance = value; } }

        public float FadeSmoothness { get { return m_fadeSmoothness; } set { m_fadeSmoothness = value; } }

        void Awake()
        {
            m_portalPositionYID = Shader.PropertyToID("_ThrallPortalPositionY");
            m_portalFadeDistanceID = Shader.PropertyToID("_ThrallPortalFadeDistance");
            m_portalFadeSmoothnessID = Shader.PropertyToID("_ThrallPortalFadeSmoothness");
        }

        void Update()
        {
            Shader.SetGlobalFloat(m_portalPositionYID, transform.position.y);
            Shader.SetGlobalFloat(m_portalFadeDistanceID, FadeDistance);
            Shader.SetGlobalFloat(m_portalFadeSmoothnessID, FadeSmoothness);
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            // Drawn only while selected, a 10 by 10 flat box marks the height that Update sends as
            // the portal position.
            Gizmos.DrawWireCube(transform.position, new Vector3(10, 0.01f, 10));
        }
    }
}
