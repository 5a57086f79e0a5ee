using System.IO;
using Fentera.Quality;
using Fentera.Quality.Models;
using Fentera.Settings;
using Fentera.Settings.Models;
using Sapphire.PostProcess;
using UnityEngine;
using UnityStandardAssets.CinematicEffects;
using Xunit;

/// <summary>
/// The settings and quality settings as GameState_Init loads them and the settings menu applies,
/// reverts and saves them, seen where they take effect: the camera's effects (CameraQualityManager),
/// the light's shadows (LightQualityManager), the engine's quality level and the language.
/// </summary>
public class SettingsTests
{
    private sealed class Session
    {
        public SettingsManager Settings;
        public QualitySettingsManager Quality;
        public LanguageManager Language;
        public HoFUberPostProcessing Bloom;
        public DepthOfField DepthOfField;
        public Glare Glare;
        public Light Light;
    }

    private static void FreshMachine()
    {
        TestEngine.Fresh();
        File.Delete(Path.Combine(Application.persistentDataPath, "settings.json"));
        File.Delete(Path.Combine(Application.persistentDataPath, "quality.json"));
    }

    private static QualitySettingsManager.QualityLevel Level(string a_name, DualLevelToggleQualitySetting a_bloom, DualLevelToggleQualitySetting a_depthOfField)
    {
        QualitySettingsManager.QualityLevel level = new QualitySettingsManager.QualityLevel { Name = a_name };
        level.Camera.Bloom = a_bloom;
        level.Camera.DepthOfField = a_depthOfField;
        return level;
    }

    /// <summary>
    /// A fresh engine with the settings managers (two presets, High the default), a camera whose
    /// effects and a light whose shadows the quality settings control, as a scene holds them; then the boot, whose GameState_Init loads the settings (the
    /// boot's global singletons leave the scene's managers in place), with its language manager.
    /// </summary>
    private static Session StartSession()
    {
        TestEngine.Fresh();
        Session session = new Session();

        GameObject managers = new GameObject("Managers");
        managers.SetActive(false);
        session.Settings = managers.AddComponent<SettingsManager>();
        session.Quality = managers.AddComponent<QualitySettingsManager>();
        TestEngine.Set(session.Quality, "m_defaultQualityLevels", new[]
        {
            Level("Low", DualLevelToggleQualitySetting.Low, DualLevelToggleQualitySetting.Off),
            Level("High", DualLevelToggleQualitySetting.High, DualLevelToggleQualitySetting.High),
        });
        TestEngine.Set(session.Quality, "m_defaultQualityLevel", 1);
        managers.SetActive(true);

        GameObject camera = new GameObject("Camera");
        camera.SetActive(false);
        camera.AddComponent<Camera>();
        session.Bloom = camera.AddComponent<HoFUberPostProcessing>();
        session.DepthOfField = camera.AddComponent<DepthOfField>();
        session.Glare = camera.AddComponent<Glare>();
        camera.AddComponent<CameraQualityManager>();
        camera.SetActive(true);

        GameObject light = new GameObject("Sun");
        light.SetActive(false);
        session.Light = light.AddComponent<Light>();
        session.Light.shadows = LightShadows.Soft;
        light.AddComponent<LightQualityManager>();
        light.SetActive(true);

        Boot.Build();
        Assert.True(Boot.RunToStartScreen(3600));
        session.Language = LanguageManager.Instance;
        return session;
    }

    [Fact]
    public void SavedSettingsLoadNextSessionAndTakeEffectOnTheCameraAndTheLanguage()
    {
        FreshMachine();
        Session session = StartSession();
        Assert.Equal(1f, session.Bloom.GammaAdjustment);
        Assert.Equal(LanguageManager.DefaultLanguage, session.Language.CurrentLanguage);

        session.Settings.DisplaySettings.GammaAdjustment = 100f;
        session.Settings.GeneralSettings.Language = TextLanguage.French;
        SettingsUtils.SaveSettings();

        session = StartSession();
        Assert.Equal(100f, session.Settings.DisplaySettings.GammaAdjustment);
        Assert.Equal(1.5f, session.Bloom.GammaAdjustment, 4);
        Assert.Equal("fr", session.Language.CurrentLanguage);
    }

    [Fact]
    public void SettingsTriedOutGoBackToTheLastRecordedOnes()
    {
        FreshMachine();
        Session session = StartSession();
        DisplaySettings display = session.Settings.DisplaySettings;

        // A section that needs Apply: applied without recording, then reverted.
        display.GammaAdjustment = 0f;
        session.Settings.ApplyCurrentSettings(false);
        Assert.Equal(0.5f, session.Bloom.GammaAdjustment, 4);
        session.Settings.RevertToRecordedSettings(true);
        Assert.Same(display, session.Settings.DisplaySettings);
        Assert.Equal(50f, display.GammaAdjustment);
        Assert.Equal(1f, session.Bloom.GammaAdjustment, 4);

        // A section applied at once records its values: a revert keeps them.
        display.GammaAdjustment = 100f;
        session.Settings.ApplyCurrentSettings(true);
        session.Settings.RevertToRecordedSettings(true);
        Assert.Equal(100f, display.GammaAdjustment);
        Assert.Equal(1.5f, session.Bloom.GammaAdjustment, 4);
    }

    [Fact]
    public void AQualityPresetGivesTheCameraItsEffectsAndIsKeptNextSession()
    {
        FreshMachine();
        Session session = StartSession();

        // No quality file: the default preset, High.
        Assert.Equal(1, session.Quality.CurrentQualityLevelIndex);
        Assert.True(session.Bloom.EnableBloom);
        Assert.False(session.Bloom.UseLowQualityBloom);
        Assert.True(session.DepthOfField.enabled);
        Assert.Equal(DepthOfField.QualityPreset.High, session.DepthOfField.settings.quality);
        Assert.True(session.Glare.enabled);

        // The settings menu chooses Low, applies and saves it.
        session.Quality.GeneralSettings.QualityLevel = 0;
        session.Quality.QualityLevelChanged();
        session.Quality.ApplyCurrentQualitySettings(true);
        SettingsUtils.SaveSettings();
        Assert.True(session.Bloom.UseLowQualityBloom);
        Assert.False(session.DepthOfField.enabled);
        Assert.False(session.Glare.enabled);

        session = StartSession();
        Assert.Equal(0, session.Quality.CurrentQualityLevelIndex);
        Assert.Equal(DualLevelToggleQualitySetting.Low, session.Quality.CameraSettings.Bloom);
        Assert.True(session.Bloom.UseLowQualityBloom);
        Assert.False(session.DepthOfField.enabled);
    }

    [Fact]
    public void AQualityPresetTriedOutGoesBackToTheRecordedOne()
    {
        FreshMachine();
        Session session = StartSession();

        session.Quality.GeneralSettings.QualityLevel = 0;
        session.Quality.QualityLevelChanged();
        session.Quality.ApplyCurrentQualitySettings(false);
        Assert.False(session.DepthOfField.enabled);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal(LightShadows.None, session.Light.shadows);

        session.Quality.RevertToRecordedSettings(true);
        Assert.Equal(1, session.Quality.CurrentQualityLevelIndex);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(LightShadows.Soft, session.Light.shadows);
        Assert.Equal(DualLevelToggleQualitySetting.High, session.Quality.CameraSettings.DepthOfField);
        Assert.True(session.DepthOfField.enabled);
        Assert.False(session.Bloom.UseLowQualityBloom);

        // Choosing the reverted-to preset again is no change of preset, so the camera settings
        // tried out by hand stay.
        session.Quality.CameraSettings.Dithering = false;
        session.Quality.QualityLevelChanged();
        Assert.False(session.Quality.CameraSettings.Dithering);
    }
}
