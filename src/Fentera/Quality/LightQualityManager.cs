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
        }
    }
}
