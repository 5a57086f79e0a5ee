using System;

namespace Fentera.Settings.Models
{
    /// <summary>
    /// The display settings: the brightness correction, 0 to 100 with 50 for none.
    /// </summary>
    [Serializable]
    public class DisplaySettings : BaseSettings
    {
        public float GammaAdjustment = 50f;

        public override string Name
        {
            get { return "SETTINGS_DISPLAY"; }
        }

        public override string Icon
        {
            get { return "gui_settings_display_icon"; }
        }
    }
}
