/*
 * Maps the game's quality and display settings onto the post-processing components on the same
 * camera. Awake finds each effect and records which ones the scene had enabled; later only those
 * are switched by the settings, and screen-space reflections are always turned off. Start waits
 * until both settings managers exist and have loaded, subscribes to their change events and
 * applies both once, and OnDestroy unsubscribes. ApplyQualitySettings chooses the ambient
 * occlusion, anti-aliasing, depth of field, bloom and glare setup, and ApplySettings converts the
 * gamma setting for the bloom component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fentera.Quality.Models;
using Fentera.Quality;
using UnityStandardAssets.CinematicEffects;

namespace Fentera.Quality
{
    [RequireComponent(typeof(Camera))]
    public class CameraQualityManager : MonoBehaviour
    {
        /// <summary>
        /// Filled in Awake from components on this camera; any of them may be null.
        /// </summary>
        public SSAOPro SSAO;
        public AmbientOcclusion HBAO;
        public ScreenSpaceReflection SSRR;
        public TemporalAntiAliasing TAA;
        public AntiAliasing AA;
        public DepthOfField DOF;
        public Sapphire.PostProcess.HoFUberPostProcessing Bloom;
        public Sapphire.PostProcess.Glare Glare;

        public Camera Camera;

        /// <summary>
        /// Whether each effect was present and enabled when Awake ran; later changes to the
        /// components do not update these flags.
        /// </summary>
        private bool m_cameraAllowsSSAO;
        private bool m_cameraAllowsHBAO;
        private bool m_cameraAllowsTAA;
        private bool m_cameraAllowsAA;
        private bool m_cameraAllowsDOF;
        private bool m_cameraAllowsBloom;
        private bool m_cameraAllowsGlare;

        public bool VerboseLogs;


        private void Awake()
        {
            Camera = GetComponent<Camera>();
            SSAO = GetComponent<SSAOPro>();
            m_cameraAllowsSSAO = SSAO && SSAO.enabled;

            HBAO = GetComponent<AmbientOcclusion>();
            m_cameraAllowsHBAO = HBAO && HBAO.enabled;

            SSRR = GetComponent<ScreenSpaceReflection>();
            if (SSRR)
            {
                // Disabled unconditionally; nothing here turns it back on.
                SSRR.enabled = false;
            }

            TAA = GetComponent<TemporalAntiAliasing>();
            m_cameraAllowsTAA = TAA && TAA.enabled;

            AA = GetComponent<AntiAliasing>();
            m_cameraAllowsAA = AA && AA.enabled;

            DOF = GetComponent<DepthOfField>();
            m_cameraAllowsDOF = DOF && DOF.enabled;

            Bloom = GetComponent<Sapphire.PostProcess.HoFUberPostProcessing>();
            m_cameraAllowsBloom = Bloom && Bloom.enabled;

            Glare = GetComponent<Sapphire.PostProcess.Glare>();
            m_cameraAllowsGlare = Glare && Glare.enabled;
        }

        /// <summary>
        /// Polls once per frame, waiting first for the quality manager to load and then for the
        /// general settings manager.
        /// </summary>
        IEnumerator Start()
        {
            while (QualitySettingsManager.Instance == null || !QualitySettingsManager.Instance.SettingsHaveBeenLoaded)
            {
                yield return null;
            }

            while (Fentera.Settings.SettingsManager.Instance == null || !Fentera.Settings.SettingsManager.Instance.SettingsHaveBeenLoaded)
            {
                yield return null;
            }

            QualitySettingsManager.Instance.OnSettingsChanged += ApplyQualitySettings;
            Fentera.Settings.SettingsManager.Instance.OnSettingsChanged += ApplySettings;

            // Applied once after subscribing so the current values take effect without waiting for
            // a change event.
            ApplyQualitySettings();
            ApplySettings();
        }

        private void OnDestroy()
        {
            if (QualitySettingsManager.Instance)
            {
                QualitySettingsManager.Instance.OnSettingsChanged -= ApplyQualitySettings;
            }

            if (Fentera.Settings.SettingsManager.Instance)
            {
                Fentera.Settings.SettingsManager.Instance.OnSettingsChanged -= ApplySettings;
            }
        }

        private void ApplyQualitySettings()
        {
            CameraQualitySettings settings = QualitySettingsManager.Instance.CameraSettings;

            // The two components are switched as a pair: if either was allowed, the setting can
            // turn on or off whichever of them exists. High and Mid use AmbientOcclusion with high
            // or medium samples, Low swaps to SSAOPro with medium samples and Downsampling 2, and
            // Off disables both.
            if (m_cameraAllowsSSAO || m_cameraAllowsHBAO)
            {
                switch (settings.ScreenSpaceAmbientOcclusion)
                {
                    case TriLevelToggleQualitySetting.High:
                        if (SSAO)
                        {
                            SSAO.enabled = false;
                        }
                        if (HBAO)
                        {
                            HBAO.enabled = true;
                            HBAO.settings.downsampling = false;
                            HBAO.settings.radius = 0.25f;
                            HBAO.settings.sampleCount = AmbientOcclusion.SampleCount.High;
                        }
                        break;
                    case TriLevelToggleQualitySetting.Mid:
                        if (SSAO)
                        {
                            SSAO.enabled = false;
                        }
                        if (HBAO)
                        {
                            HBAO.enabled = true;
                            HBAO.settings.radius = 0.25f;
                            HBAO.settings.downsampling = false;
                            HBAO.settings.sampleCount = AmbientOcclusion.SampleCount.Medium;
                        }
                        break;
                    case TriLevelToggleQualitySetting.Low:
                        if (SSAO)
                        {
                            SSAO.enabled = true;
                            SSAO.Samples = SSAOPro.SampleCount.Medium;
                            SSAO.Downsampling = 2;
                            SSAO.Bias = 0.3f;
                        }
                        if (HBAO)
                        {
                            HBAO.enabled = false;
                        }
                        break;
                    case TriLevelToggleQualitySetting.Off:
                        if (SSAO)
                        {
                            SSAO.enabled = false;
                        }
                        if (HBAO)
                        {
                            HBAO.enabled = false;
                        }
                        break;
                }
            }

            if (m_cameraAllowsTAA || m_cameraAllowsAA)
            {
                // Both methods and the global TAA_ON keyword are cleared first, so only the
                // selected method is left on and Off leaves everything disabled.
                if (TAA)
                {
                    TAA.enabled = false;
                }
                if (AA)
                {
                    AA.enabled = false;
                }
                Shader.DisableKeyword("TAA_ON");

                switch (settings.AntiAliasing)
                {
                    case AntiAliasingSetting.Off:
                        break;
                    case AntiAliasingSetting.FXAA:
                        if (AA)
                        {
                            AA.enabled = true;
                            AA.method = (int)AntiAliasing.AntiAliasingMethod.Fxaa;
                        }
                        break;
                    case AntiAliasingSetting.SMAA_4x:
                        if (AA)
                        {
                            // SMAA_4x, SMAA_8x and SMAA_16x map to the SMAA Low, Medium and High
                            // presets, each with temporal filtering turned off.
                            AA.enabled = true;
                            AA.method = (int)AntiAliasing.AntiAliasingMethod.Smaa;
                            ((SMAA)AA.current).quality = SMAA.QualitySettings.presetQualitySettings[(int)SMAA.Quality.Low];
                            ((SMAA)AA.current).temporal.enabled = false;
                        }
                        break;
                    case AntiAliasingSetting.SMAA_8x:
                        if (AA)
                        {
                            AA.enabled = true;
                            AA.method = (int)AntiAliasing.AntiAliasingMethod.Smaa;
                            ((SMAA)AA.current).quality = SMAA.QualitySettings.presetQualitySettings[(int)SMAA.Quality.Medium];
                            ((SMAA)AA.current).temporal.enabled = false;
                        }
                        break;
                    case AntiAliasingSetting.SMAA_16x:
                        if (AA)
                        {
                            AA.enabled = true;
                            AA.method = (int)AntiAliasing.AntiAliasingMethod.Smaa;
                            ((SMAA)AA.current).quality = SMAA.QualitySettings.presetQualitySettings[(int)SMAA.Quality.High];
                            ((SMAA)AA.current).temporal.enabled = false;
                        }
                        break;
                    case AntiAliasingSetting.TAA:
                        if (TAA)
                        {
                            TAA.enabled = true;
                            // TAA_ON is a global shader keyword, so it applies to every shader
                            // that checks it, not only this camera's.
                            Shader.EnableKeyword("TAA_ON");
                        }
                        break;
                }
            }

            // Unlike the pairs above, depth of field needs both its allow flag and the component
            // itself.
            if (m_cameraAllowsDOF && DOF)
            {
                switch (settings.DepthOfField)
                {
                    case DualLevelToggleQualitySetting.Off:
                        DOF.enabled = false;
                        break;
                    case DualLevelToggleQualitySetting.Low:
                        DOF.enabled = true;
                        DOF.settings.quality = DepthOfField.QualityPreset.Simple;
                        break;
                    case DualLevelToggleQualitySetting.High:
                        DOF.enabled = true;
                        DOF.settings.quality = DepthOfField.QualityPreset.High;
                        break;
                }
            }

            if (m_cameraAllowsBloom && Bloom)
            {
                // The component stays enabled even when the Bloom setting is Off, since it also
                // carries chromatic aberration, vignetting, dithering and gamma; Off only clears
                // its bloom flags.
                Bloom.enabled = true;

                switch (settings.Bloom)
                {
                    case DualLevelToggleQualitySetting.Off:
                        Bloom.EnableBloom = false;
                        Bloom.UseLowQualityBloom = false;
                        break;
                    case DualLevelToggleQualitySetting.Low:
                        Bloom.EnableBloom = true;
                        Bloom.UseLowQualityBloom = true;
                        break;
                    case DualLevelToggleQualitySetting.High:
                        Bloom.EnableBloom = true;
                        Bloom.UseLowQualityBloom = false;
                        break;
                }
            }

            if (m_cameraAllowsBloom && Bloom)
            {
                Bloom.enabled = true;

                // Vignetting follows the ChromaticAberration setting as well.
                Bloom.EnableChromaticAberration = settings.ChromaticAberration;
                Bloom.EnableVignetting = settings.ChromaticAberration;
            }

            if (m_cameraAllowsBloom && Bloom)
            {
                Bloom.EnableDithering = settings.Dithering;
            }

            if (m_cameraAllowsGlare && Glare)
            {
                // Glare is on only with the High bloom setting; Low and Off turn it off.
                Glare.enabled = (settings.Bloom == DualLevelToggleQualitySetting.High);
            }
        }

        /// <summary>
        /// Also runs on every general settings change. GammaAdjustment is treated as 0 to 100 and
        /// mapped to 0.5 to 1.5: 0 gives 0.5, 50 gives 1.0, 100 gives 1.5, and Mathf.Lerp clamps
        /// values outside that range.
        /// </summary>
        private void ApplySettings()
        {
            if (Bloom && Fentera.Settings.SettingsManager.Instance && Fentera.Settings.SettingsManager.Instance.SettingsHaveBeenLoaded)
            {
                float gammaAdjustment = Mathf.Lerp(0.5f, 1.5f, Fentera.Settings.SettingsManager.Instance.DisplaySettings.GammaAdjustment / 100.0f);
                Bloom.GammaAdjustment = gammaAdjustment;
            }
        }
    }

}
