using System;
using System.IO;
using System.Reflection;
using Fentera.Quality.Models;
using UnityEngine;

namespace Fentera.Quality
{
    /// <summary>
    /// The quality settings (the preset chosen and the camera effects), kept in the quality file
    /// of the persistent data folder. Choosing a preset gives the camera effects that preset's
    /// values. The values last applied and saved are recorded, so changes that are tried out can
    /// be put back.
    /// </summary>
    public class QualitySettingsManager : MonoBehaviour, IGlobalSingleton
    {
        /// <summary>
        /// A quality preset: its camera effects.
        /// </summary>
        [Serializable]
        public class QualityLevel
        {
            public string Name;
            public CameraQualitySettings Camera = new CameraQualitySettings();
        }

        /// <summary>
        /// What the quality file holds.
        /// </summary>
        [Serializable]
        private class QualityData
        {
            public GeneralQualitySettings General = new GeneralQualitySettings();
            public CameraQualitySettings Camera = new CameraQualitySettings();
        }

        private const string k_fileName = "quality.json";

        [SerializeField]
        private QualityLevel[] m_defaultQualityLevels = new QualityLevel[0];

        /// <summary>
        /// The preset a machine without a quality file starts on.
        /// </summary>
        [SerializeField]
        private int m_defaultQualityLevel;

        private static QualitySettingsManager m_instance;

        private QualityData m_current = new QualityData();
        private string m_recorded;
        private int m_appliedQualityLevel = -1;
        private bool m_settingsHaveBeenLoaded;

        /// <summary>
        /// Raised whenever quality settings are applied.
        /// </summary>
        public event System.Action OnSettingsChanged;

        public static QualitySettingsManager Instance
        {
            get { return m_instance; }
        }

        public bool HasInstance
        {
            get { return m_instance != null; }
        }

        public GeneralQualitySettings GeneralSettings
        {
            get { return m_current.General; }
        }

        public CameraQualitySettings CameraSettings
        {
            get { return m_current.Camera; }
        }

        public QualityLevel[] DefaultQualityLevels
        {
            get { return m_defaultQualityLevels; }
        }

        public int CurrentQualityLevelIndex
        {
            get { return m_current.General.QualityLevel; }
        }

        public bool SettingsHaveBeenLoaded
        {
            get { return m_settingsHaveBeenLoaded; }
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, k_fileName); }
        }

        /// <summary>
        /// The hardware this runs on. Desktop machines (and anything else unknown) count as PC.
        /// </summary>
        public static Platform GetPlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.PS4:
                    return Platform.PS4;
                case RuntimePlatform.XboxOne:
                    return Platform.XboxOne;
                default:
                    return Platform.PC;
            }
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
        /// Reads the quality file, or takes the default preset where there is none, and records the
        /// values; with a_apply they are put in force. Settings already loaded are only read again
        /// with a_force.
        /// </summary>
        public void LoadSettings(bool a_apply, bool a_force)
        {
            if (m_settingsHaveBeenLoaded && !a_force)
            {
                return;
            }

            if (File.Exists(FilePath))
            {
                m_current = JsonUtility.FromJson<QualityData>(File.ReadAllText(FilePath));
                m_appliedQualityLevel = m_current.General.QualityLevel;
            }
            else
            {
                m_current = new QualityData();
                if (m_defaultQualityLevel < m_defaultQualityLevels.Length)
                {
                    SetQualityLevelDefaultSettings(m_defaultQualityLevels[m_defaultQualityLevel], false, false);
                }
            }

            m_recorded = JsonUtility.ToJson(m_current);
            m_settingsHaveBeenLoaded = true;

            if (a_apply)
            {
                ApplyCurrentQualitySettings(false);
            }
        }

        /// <summary>
        /// Gives the camera effects a_level's values and makes it the chosen preset; with a_apply
        /// they are put in force, and with a_record also recorded.
        /// </summary>
        public void SetQualityLevelDefaultSettings(QualityLevel a_level, bool a_apply, bool a_record)
        {
            CopyValues(a_level.Camera, m_current.Camera);
            m_current.General.QualityLevel = Array.IndexOf(m_defaultQualityLevels, a_level);
            m_appliedQualityLevel = m_current.General.QualityLevel;

            if (a_apply)
            {
                ApplyCurrentQualitySettings(a_record);
            }
        }

        /// <summary>
        /// Called when a quality setting was changed: a newly chosen preset gives the camera effects
        /// its values.
        /// </summary>
        public void QualityLevelChanged()
        {
            int level = m_current.General.QualityLevel;
            if (level != m_appliedQualityLevel && level >= 0 && level < m_defaultQualityLevels.Length)
            {
                SetQualityLevelDefaultSettings(m_defaultQualityLevels[level], false, false);
            }
        }

        /// <summary>
        /// Puts the current values in force; with a_record they also become the values that
        /// RevertToRecordedSettings goes back to.
        /// </summary>
        public void ApplyCurrentQualitySettings(bool a_record)
        {
            // The engine's quality levels are the presets, in the same order.
            QualitySettings.SetQualityLevel(m_current.General.QualityLevel, true);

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
            QualityData recorded = JsonUtility.FromJson<QualityData>(m_recorded);
            CopyValues(recorded.General, m_current.General);
            CopyValues(recorded.Camera, m_current.Camera);
            m_appliedQualityLevel = m_current.General.QualityLevel;

            if (a_apply)
            {
                ApplyCurrentQualitySettings(false);
            }
        }

        /// <summary>
        /// Writes the current values to the quality file and records them.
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
