/*
 * Tests for the lighting code that build a lighting manager, presets and managed lights on new
 * game objects. Private fields are set through TestEngine.Set while each object is inactive, so
 * the values are already in place when the components wake on activation. The first test turns
 * presets on and off, steps the engine loop, and checks each light's intensity and colour. The
 * second test enables a level whose lighting copies the height fog of its default camera prefab,
 * scaled, onto the player camera.
 */
using UnityEngine;
using Xunit;

public class LightingTests
{
    internal static LightingManager MakeLightingManager(LightingPreset a_maxDarkness)
    {
        GameObject go = new GameObject("lighting");
        // Unity puts off Awake and OnEnable for an inactive object until it is activated, so the
        // preset is set before the manager first runs.
        go.SetActive(false);
        LightingManager manager = go.AddComponent<LightingManager>();
        // The first test passes null here.
        TestEngine.Set(manager, "m_presetMaxDarkness", a_maxDarkness);
        go.SetActive(true);
        return manager;
    }

    internal static LightingPreset MakePreset(string a_name, float a_duration, params LightingPreset.LightEntry[] a_lights)
    {
        LightingPreset preset = new GameObject(a_name).AddComponent<LightingPreset>();
        preset.LightSettings.Duration = a_duration;
        preset.LightSettings.Lights = a_lights;
        return preset;
    }

    internal static ManagedLight MakeManagedLight(string a_identifier, float a_defaultIntensity, Color a_defaultColour)
    {
        GameObject go = new GameObject(a_identifier);
        go.SetActive(false);
        go.AddComponent<Light>();
        ManagedLight light = go.AddComponent<ManagedLight>();
        // Presets match lights by this identifier: "lantern" is named in the presets below, while
        // "fire" is named in none and so should keep its default.
        TestEngine.Set(light, "m_lightIdentifier", a_identifier);
        TestEngine.Set(light, "m_defaultIntensity", a_defaultIntensity);
        TestEngine.Set(light, "m_defaultColour", a_defaultColour);
        go.SetActive(true);
        return light;
    }

    [Fact]
    public void ManagedLightsFadeToTheTopmostPresetNamingThemAndBackToTheirDefaults()
    {
        TestEngine.Fresh();
        Color warm = new Color(1f, 0.8f, 0.6f, 1f);
        ManagedLight lantern = MakeManagedLight("lantern", 2f, warm);
        ManagedLight fire = MakeManagedLight("fire", 3f, Color.red);

        // Lights that wake before the manager register once it is there, fading up from dark.
        Assert.Equal(0f, lantern.Light.intensity);
        LightingManager manager = MakeLightingManager(null);
        EngineLoop.RunFrames(30);
        // After 30 frames the lantern is only part way up from 0 toward its default of 2, so the
        // range leaves out both ends.
        Assert.InRange(lantern.Light.intensity, 0.1f, 1.9f);
        EngineLoop.RunFrames(40);
        Assert.Equal(2f, lantern.Light.intensity, 3);
        Assert.Equal(warm, lantern.Light.color);

        LightingPreset caravanOff = MakePreset("caravan off", 0.5f,
            new LightingPreset.LightEntry { Identifier = "lantern", Intensity = 0f, Colour = warm });
        LightingPreset eerie = MakePreset("eerie", 0.25f,
            new LightingPreset.LightEntry { Identifier = "lantern", Intensity = 0.5f, Colour = Color.green });

        caravanOff.TriggerOn();
        EngineLoop.RunFrames(40);
        Assert.Equal(0f, lantern.Light.intensity, 3);
        // Fire is not in caravanOff, so it stays at its default of 3.
        Assert.Equal(3f, fire.Light.intensity, 3);

        // Eerie is triggered last, so it is on top and its lantern entry (0.5, green) wins over
        // caravanOff's.
        eerie.TriggerOn();
        EngineLoop.RunFrames(20);
        Assert.Equal(0.5f, lantern.Light.intensity, 3);
        Assert.Equal(Color.green, lantern.Light.color);

        // Taking the top one away goes back to the one under it, then to the defaults.
        eerie.TriggerOff();
        EngineLoop.RunFrames(20);
        // With eerie gone, caravanOff's lantern intensity of 0 applies again.
        Assert.Equal(0f, lantern.Light.intensity, 3);
        caravanOff.TriggerOff();
        EngineLoop.RunFrames(40);
        Assert.Equal(2f, lantern.Light.intensity, 3);
        Assert.Equal(warm, lantern.Light.color);

        // A destroyed light is dropped rather than faded.
        Object.Destroy(fire.gameObject);
        // One frame lets the destroy take effect before the preset is triggered again.
        EngineLoop.RunFrame();
        caravanOff.TriggerOn();
        EngineLoop.RunFrames(40);
        Assert.Equal(0f, lantern.Light.intensity, 3);
    }

    [Fact]
    public void ALoadedLevelsLightingGivesThePlayerCameraTheHeightFogOfTheLevelsDefaultCamera()
    {
        TestEngine.Fresh();
        GameObject cameraPrefab = EngineLoop.CreatePrefab("LevelCamera");
        cameraPrefab.AddComponent<Camera>();
        Color mist = new Color(0.2f, 0.4f, 0.6f, 1f);
        cameraPrefab.AddComponent<DistanceAndHeightFog>().heightFogColor = mist;
        CameraDefinition definition = cameraPrefab.AddComponent<CameraDefinition>();
        // The player camera gets its own fog component, and the level's lighting writes to that
        // one.
        DistanceAndHeightFog liveFog = CameraTests.MakePlayerCamera(Vector3.zero).gameObject.AddComponent<DistanceAndHeightFog>();

        GameObject levelObject = new GameObject("level");
        levelObject.SetActive(false);
        TestEngine.Set(levelObject.AddComponent<Level>(), "m_defaultCameraPrefab", definition);
        LevelLighting lighting = levelObject.AddComponent<LevelLighting>();
        // The fog colour is multiplied by this scale, alpha included: mist (0.2, 0.4, 0.6, 1)
        // times 0.5 gives (0.1, 0.2, 0.3, 0.5).
        TestEngine.Set(lighting, "m_sceneLightScale", 0.5f);
        levelObject.SetActive(true);
        EngineLoop.RunFrame();

        Assert.Equal(mist * 0.5f, liveFog.heightFogColor);
    }
}
