using System;
using Fentera.Quality;
using Fentera.Quality.Models;
using Fentera.Settings.Models;

namespace Fentera.Settings
{
    /// <summary>
    /// The settings as a whole: which sections a platform offers, and saving them all.
    /// </summary>
    public static class SettingsUtils
    {
        /// <summary>
        /// A desktop machine offers every section; a console has no display, control or quality
        /// sections of its own.
        /// </summary>
        public static bool IsSettingAvailableOnCurrentPlatform(Type a_settingsType)
        {
            if (QualitySettingsManager.GetPlatform() == Fentera.Quality.Platform.PC)
            {
                return true;
            }

            return a_settingsType != typeof(DisplaySettings)
                && a_settingsType != typeof(ControlSettings)
                && a_settingsType != typeof(GeneralQualitySettings)
                && a_settingsType != typeof(CameraQualitySettings);
        }

        /// <summary>
        /// Writes the settings and the quality settings to their files, as they stand.
        /// </summary>
        public static void SaveSettings()
        {
            if (SettingsManager.Instance != null)
            {
                SettingsManager.Instance.SaveAndRecordCurrentSettings();
            }

            if (QualitySettingsManager.Instance != null)
            {
                QualitySettingsManager.Instance.SaveAndRecordCurrentSettings();
            }
        }
    }
}
