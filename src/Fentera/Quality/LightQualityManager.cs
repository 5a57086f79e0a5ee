using UnityEngine;
using Fentera.Quality.Models;
using Fentera.Quality;

namespace Fentera.Quality
{
    /// <summary>
    /// Unlike the camera manager, this does not wait for QualitySettingsManager. If no instance
    /// exists at Start, the component disables itself for good.
    /// </summary>
    [RequireComponent(typeof(Light))]
    public class LightQualityManager : MonoBehaviour
    {
        private Light m_light;
        private LightShadows m_shadows;

        /// <summary>
        /// Keeps the shadows the scene gave the light: the ones the quality settings turn off and on.
        /// </summary>
        private void Awake()
        {
            m_light = GetComponent<Light>();
            m_shadows = m_light.shadows;
        }

        private void Start()
        {
            if (QualitySettingsManager.Instance == null)
            {
                enabled = false;
                return;
            }

            // Changes re-run ApplySettings through this handler, which OnDestroy removes.
            QualitySettingsManager.Instance.OnSettingsChanged += ApplySettings;
            ApplySettings();
        }

        private void OnDestroy()
        {
            if (QualitySettingsManager.Instance)
            {
                QualitySettingsManager.Instance.OnSettingsChanged -= ApplySettings;
            }
        }

        private void ApplySettings()
        {
            GeneralQualitySettings settings = QualitySettingsManager.Instance.GeneralSettings;
            // The lowest preset casts no shadows from this light; the others keep the scene's.
            m_light.shadows = settings.QualityLevel > 0 ? m_shadows : LightShadows.None;
        }
    }
}
