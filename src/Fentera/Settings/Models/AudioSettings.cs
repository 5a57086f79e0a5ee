using System;

namespace Fentera.Settings.Models
{
    /// <summary>
    /// The volume of each sound channel, 0 to 100.
    /// </summary>
    [Serializable]
    public class AudioSettings : BaseSettings
    {
        /// <summary>
        /// 100 is the top of the 0 to 100 range, so every channel starts at full volume.
        /// </summary>
        public float MusicVolume = 100f;
        public float EffectVolume = 100f;
        public float UIVolume = 100f;
        public float VoiceVolume = 100f;

        public override string Name
        {
            get { return "SETTINGS_AUDIO"; }
        }

        public override string Icon
        {
            get { return "gui_settings_audio_icon"; }
        }
    }
}
