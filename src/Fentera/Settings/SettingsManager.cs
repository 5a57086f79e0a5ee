using System;
using System.IO;
using System.Reflection;
using Fentera.Settings.Models;
using UnityEngine;
using AudioSettings = Fentera.Settings.Models.AudioSettings;

namespace Fentera.Settings
{
    /// <summary>
    /// The player's settings (general, controls, audio, display), kept in the settings file of the
    /// persistent data folder. The values last applied and saved are recorded, so changes that are
    /// tried out can be put back.
    /// </summary>
    public class SettingsManager : MonoBehaviour, IGlobalSingleton
    {
        /// <summary>
        /// What the settings file holds.
        /// </summary>
        [Serializable]
        private class SettingsData
        {
            public GeneralSettings General = new GeneralSettings();
            public ControlSettings Controls = new ControlSettings();
            public AudioSettings Audio = new AudioSettings();
            public DisplaySettings Display = new DisplaySettings();
        }

        private const string k_fileName = "settings.json";

        private static SettingsManager m_instance;

        private SettingsData m_current = new SettingsData();
        private string m_recorded;
        private bool m_settingsHaveBeenLoaded;

        /// <summary>
        /// Raised whenever settings are applied.
        /// </summary>
        public event System.Action OnSettingsChanged;

        public static SettingsManager Instance
        {
            get { return m_instance; }
        }

        public bool HasInstance
        {
            get { return m_instance != null; }
        }

        public GeneralSettings GeneralSettings
        {
            get { return m_current.General; }
        }

        public ControlSettings ControlSettings
        {
            get { return m_current.Controls; }
        }

        public AudioSettings AudioSettings
        {
            get { return m_current.Audio; }
        }

        public DisplaySettings DisplaySettings
        {
            get { return m_current.Display; }
        }

        public bool SettingsHaveBeenLoaded
        {
            get { return m_settingsHaveBeenLoaded; }
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, k_fileName); }
        }

        private void Awake()
        {
            m_instance = this;
        }

        private void OnDestroy()
        {
            if (m_instance == this)
            {
                m_instance = null;
            }
        }

        /// <summary>
        /// Loads the saved settings and puts them in force.
        /// </summary>
        public void Initialize()
        {
            LoadSettings(true);
        }

        /// <summary>
        /// Reads the settings file (the defaults where there is none) and records the values; with
        /// a_apply they are also put in force.
        /// </summary>
        public void LoadSettings(bool a_apply)
        {
            SettingsData loaded = null;
            if (File.Exists(FilePath))
            {
                loaded = JsonUtility.FromJson<SettingsData>(File.ReadAllText(FilePath));
            }
            m_current = loaded != null ? loaded : new SettingsData();
            m_recorded = JsonUtility.ToJson(m_current);
            m_settingsHaveBeenLoaded = true;

            if (a_apply)
            {
                ApplyCurrentSettings(false);
            }
        }

        /// <summary>
        /// Puts the current values in force; with a_record they also become the values that
        /// RevertToRecordedSettings goes back to.
        /// </summary>
        public void ApplyCurrentSettings(bool a_record)
        {
            if (LanguageManager.Instance != null)
            {
                LanguageManager.Instance.CurrentLanguage = LanguageManager.TextLanguageToCode(m_current.General.Language);
            }

            // Each sound channel takes its volume from the settings again.
            if (SoundManager.Instance != null)
            {
                foreach (SoundChannel.Type type in Enum.GetValues(typeof(SoundChannel.Type)))
                {
                    SoundChannel channel = SoundManager.Instance.GetChannelByType(type);
                    if (channel != null)
                    {
                        channel.Init();
                    }
                }
            }

            if (a_record)
            {
                m_recorded = JsonUtility.ToJson(m_current);
            }

            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Goes back to the values last recorded; with a_apply they are put in force again.
        /// </summary>
        public void RevertToRecordedSettings(bool a_apply)
        {
            // The sections keep their identity (the settings menu holds them); only their values go
            // back.
            SettingsData recorded = JsonUtility.FromJson<SettingsData>(m_recorded);
            CopyValues(recorded.General, m_current.General);
            CopyValues(recorded.Controls, m_current.Controls);
            CopyValues(recorded.Audio, m_current.Audio);
            CopyValues(recorded.Display, m_current.Display);
            if (a_apply)
            {
                ApplyCurrentSettings(false);
            }
        }

        /// <summary>
        /// Writes the current values to the settings file and records them.
        /// </summary>
        public void SaveAndRecordCurrentSettings()
        {
            m_recorded = JsonUtility.ToJson(m_current);
            File.WriteAllText(FilePath, m_recorded);
        }

        private static void CopyValues(object a_from, object a_to)
        {
            foreach (FieldInfo field in a_to.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                field.SetValue(a_to, field.GetValue(a_from));
            }
        }
    }
}
