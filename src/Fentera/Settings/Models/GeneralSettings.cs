using System;
using UnityEngine;

namespace Fentera.Settings.Models
{
    /// <summary>
    /// The general settings: the language of the texts, the colour-blind palettes and apprentice
    /// (easier) combat.
    /// </summary>
    [Serializable]
    public class GeneralSettings : BaseSettings
    {
        public TextLanguage Language = LanguageManager.SystemLanguageToTextLanguage(Application.systemLanguage);
        public ColorBlindMode ColorBlind = ColorBlindMode.Off;
        public ColorBlindModePendulum ColorBlindPendulum = ColorBlindModePendulum.Off;
        public bool ApprenticeMode;

        public override string Name
        {
            get { return "SETTINGS_GENERAL"; }
        }

        public override string Icon
        {
            get { return "gui_settings_general_icon"; }
        }
    }
}
