using System;
using Fentera.Settings.Models;

namespace Fentera.Quality.Models
{
    /// <summary>
    /// The quality preset chosen: an index into the quality manager's default quality levels.
    /// </summary>
    [Serializable]
    public class GeneralQualitySettings : BaseSettings
    {
        public int QualityLevel;

        public override string Name
        {
            get { return "SETTINGS_QUALITY"; }
        }

        public override string Icon
        {
            get { return "gui_settings_quality_icon"; }
        }
    }
}
