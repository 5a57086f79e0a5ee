using System;
using Fentera.Settings.Models;

namespace Fentera.Quality.Models
{
    /// <summary>
    /// The quality of the cameras' effects.
    /// </summary>
    [Serializable]
    public class CameraQualitySettings : BaseSettings
    {
        /// <summary>
        /// These initial values are the defaults a newly created settings object starts with.
        /// </summary>
        public TriLevelToggleQualitySetting ScreenSpaceAmbientOcclusion = TriLevelToggleQualitySetting.High;
        public AntiAliasingSetting AntiAliasing = AntiAliasingSetting.SMAA_4x;
        public DualLevelToggleQualitySetting DepthOfField = DualLevelToggleQualitySetting.High;
        public DualLevelToggleQualitySetting Bloom = DualLevelToggleQualitySetting.High;
        public bool ChromaticAberration = true;
        public bool Dithering = true;

        public override string Name
        {
            get { return "SETTINGS_CAMERA_QUALITY"; }
        }

        public override string Icon
        {
            get { return "gui_settings_quality_icon"; }
        }
    }
}
