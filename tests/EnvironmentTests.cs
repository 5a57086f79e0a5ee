using Fentera.EnvironmentalStates;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

public class EnvironmentTests
{
    /// <summary>
    /// The fog colour of each state is what the tests read back from RenderSettings.fogColor to
    /// tell which look is applied.
    /// </summary>
    private static EnvironmentState MakeState(string a_name, EnvironmentStateCaravanType a_caravanType, Color a_fog)
    {
        EnvironmentState state = (EnvironmentState)ScriptableObject.CreateInstance(typeof(EnvironmentState));
        state.Name = a_name;
        state.CaravanType = a_caravanType;
        state.FogDistanceColor = a_fog;
        state.Skybox = new Material((Shader)null);
        GameObject sun = EngineLoop.CreatePrefab(a_name + " sun");
        sun.AddComponent<Light>();
        state.SunLight = sun;
        return state;
    }

    /// <summary>
    /// The caravan as its scene holds it: the caravan manager over the environment manager with
    /// the caravan's looks, and an object shown only at sunset.
    /// </summary>
    private static CaravanEnvironmentStateManager MakeCaravan(out EnvironmentStateManager a_environment, out GameObject a_sunsetOnly, params EnvironmentState[] a_states)
    {
        // Inactive at first; the dependency limits it to the Sunset type, and the tests expect it
        // shown only under that look.
        GameObject sunsetOnly = new GameObject("sunset lanterns");
        sunsetOnly.SetActive(false);
        EnvironmentStateCaravanTypeDependency dependency = sunsetOnly.AddComponent<EnvironmentStateCaravanTypeDependency>();
        TestEngine.Set(dependency, "m_caravanTypes", EnvironmentStateCaravanType.Sunset);

        // The caravan stays inactive while components are added and fields set. Unity then runs
        // their Awake only on activation, when m_environmentStates is already filled.
        GameObject caravan = new GameObject("caravan");
        caravan.SetActive(false);
        GameObject environmentObject = new GameObject("environment");
        environmentObject.transform.SetParent(caravan.transform, false);
        EnvironmentStateManager environment = environmentObject.AddComponent<EnvironmentStateManager>();
        TestEngine.Set(environment, "m_environmentStates", a_states);
        CaravanEnvironmentStateManager manager = caravan.AddComponent<CaravanEnvironmentStateManager>();
        caravan.SetActive(true);

        // Whatever an earlier run left, the caravan starts at sunrise.
        CaravanEnvironmentStateManager.SetPendingState(EnvironmentStateCaravanType.Sunrise);
        // The pending state is applied within the next frame.
        EngineLoop.RunFrame();
        a_environment = environment;
        a_sunsetOnly = sunsetOnly;
        return manager;
    }

    [Fact]
    public void SetCaravanEnvironmentTaskSwitchesTheLookWhileTheLightsAreDark()
    {
        TestEngine.Fresh();
        EnvironmentState sunrise = MakeState("Sunrise", EnvironmentStateCaravanType.Sunrise, Color.yellow);
        EnvironmentState sunset = MakeState("Sunset", EnvironmentStateCaravanType.Sunset, Color.red);
        EnvironmentStateManager environment;
        GameObject sunsetOnly;
        MakeCaravan(out environment, out sunsetOnly, sunrise, sunset);
        Assert.Same(sunrise, environment.CurrentState);
        Assert.Equal(Color.yellow, RenderSettings.fogColor);
        Assert.False(sunsetOnly.activeSelf);

        // The darkness preset takes the lantern to intensity 0 over 0.5 s.
        LightingPreset darkness = LightingTests.MakePreset("max darkness", 0.5f,
            new LightingPreset.LightEntry { Identifier = "lantern", Intensity = 0f, Colour = Color.white });
        LightingTests.MakeLightingManager(darkness);
        ManagedLight lantern = LightingTests.MakeManagedLight("lantern", 2f, Color.white);
        // Managed lights wake dark and fade up once registered. These frames let the lantern reach
        // its default of 2 before the task runs.
        EngineLoop.RunFrames(70);
        Assert.Equal(2f, lantern.Light.intensity, 3);

        Blackboard blackboard = new GameObject("board").AddComponent<Blackboard>();
        SetCaravanEnvironmentTask task = new SetCaravanEnvironmentTask();
        task.m_caravanEnvironment = new BBParameter<EnvironmentStateCaravanType> { value = EnvironmentStateCaravanType.Sunset };
        bool? outcome = null;
        task.ExecuteAction(Agent.Null, blackboard, null, a_success => outcome = a_success);

        // Nothing changes until it is dark.
        EngineLoop.RunFrames(25);
        Assert.Same(sunrise, environment.CurrentState);
        // The task brings the darkness on first, so the lantern is dimming while the look is still
        // sunrise.
        Assert.True(lantern.Light.intensity < 2f);

        EngineLoop.RunFrames(8);
        Assert.Same(sunset, environment.CurrentState);
        Assert.Equal(EnvironmentStateCaravanType.Sunset, CaravanEnvironmentStateManager.CurrentEnvironmentState);
        Assert.Equal(Color.red, RenderSettings.fogColor);
        Assert.True(sunsetOnly.activeSelf);
        // The task reports success only after the switch.
        Assert.True(outcome == true);

        // The lights are given back once the look has changed.
        EngineLoop.RunFrames(40);
        Assert.Equal(2f, lantern.Light.intensity, 3);

        // Asked for the look it already has, the task ends at once.
        task.ExecuteAction(Agent.Null, blackboard, null, a_success => outcome = !a_success);
        Assert.True(outcome == false);
    }

    [Fact]
    public void TheTimeOfDayAlternatesAndTheTwitchLookGivesWayToTheOneItReplaced()
    {
        TestEngine.Fresh();
        EnvironmentState sunrise = MakeState("Sunrise", EnvironmentStateCaravanType.Sunrise, Color.yellow);
        EnvironmentState sunset = MakeState("Sunset", EnvironmentStateCaravanType.Sunset, Color.red);
        EnvironmentState twitch = MakeState("Twitch", EnvironmentStateCaravanType.Twitch, Color.blue);
        EnvironmentStateManager environment;
        GameObject sunsetOnly;
        CaravanEnvironmentStateManager caravan = MakeCaravan(out environment, out sunsetOnly, sunrise, sunset, twitch);

        // A fight won moves the time of day on.
        CaravanEnvironmentStateManager.NextEnvironmentState();
        EngineLoop.RunFrame();
        Assert.Same(sunset, environment.CurrentState);

        // The dealer puts the Twitch look on and takes it off again.
        CaravanEnvironmentStateManager.SetPendingState(EnvironmentStateCaravanType.Twitch);
        EngineLoop.RunFrame();
        Assert.Same(twitch, environment.CurrentState);
        // The Twitch look hides the sunset-only object even though the time of day under it is
        // sunset.
        Assert.False(sunsetOnly.activeSelf);
        CaravanEnvironmentStateManager.ResetEnvironmentState();
        EngineLoop.RunFrame();
        Assert.Same(sunset, environment.CurrentState);

        // Moving on from the Twitch look goes on from the time of day under it.
        CaravanEnvironmentStateManager.SetPendingState(EnvironmentStateCaravanType.Twitch);
        EngineLoop.RunFrame();
        CaravanEnvironmentStateManager.NextEnvironmentState();
        EngineLoop.RunFrame();
        // Next from Twitch over sunset gives sunrise, not a step from Twitch itself.
        Assert.Same(sunrise, environment.CurrentState);

        // Hidden during a level, the caravan takes the look it was given when it shows again.
        caravan.gameObject.SetActive(false);
        // While the caravan is inactive, the new state is recorded but the look does not change.
        CaravanEnvironmentStateManager.NextEnvironmentState();
        EngineLoop.RunFrame();
        Assert.Same(sunrise, environment.CurrentState);
        // Show applies the recorded state at once, with no frame run.
        caravan.Show();
        Assert.Same(sunset, environment.CurrentState);
        Assert.Equal(EnvironmentStateCaravanType.Sunset, CaravanEnvironmentStateManager.CurrentEnvironmentState);
    }

    [Fact]
    public void CaravanLooksKeptInScenesAreLoadedFromTheirBundleOneAtATime()
    {
        TestEngine.Fresh();
        using (AssetBundleTests.BundleFolder folder = new AssetBundleTests.BundleFolder())
        {
            folder.Register("environments", "Assets/Environments/CaravanSunrise.unity", EngineLoop.CreatePrefab("sunrise scene"));
            AssetBundleTests.StartManager();
            EnvironmentStateScene sunrise = new EnvironmentStateScene
            {
                Name = "Sunrise", CaravanType = EnvironmentStateCaravanType.Sunrise,
                AdditiveScene = "environments:Assets/Environments/CaravanSunrise.unity",
            };
            EnvironmentStateScene sunset = new EnvironmentStateScene
            {
                Name = "Sunset", CaravanType = EnvironmentStateCaravanType.Sunset,
                AdditiveScene = "environments:Assets/Environments/CaravanSunset.unity",
            };

            GameObject caravan = new GameObject("caravan");
            caravan.SetActive(false);
            EnvironmentStateManager environment = caravan.AddComponent<EnvironmentStateManager>();
            // No plain states, so every look here comes from an additive scene.
            TestEngine.Set(environment, "m_environmentStates", new EnvironmentState[0]);
            TestEngine.Set(environment, "m_environmentStateScenes", new[] { sunrise, sunset });
            caravan.AddComponent<CaravanEnvironmentStateManager>();
            caravan.SetActive(true);

            CaravanEnvironmentStateManager.SetPendingState(EnvironmentStateCaravanType.Sunset);
            // The scene loads asynchronously; four frames are allowed for it.
            EngineLoop.RunFrames(4);
            Assert.False(environment.IsLoadingAdditiveState);
            Assert.Same(sunset, environment.CurrentStateScene);
            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("CaravanSunset").isLoaded);

            CaravanEnvironmentStateManager.SetPendingState(EnvironmentStateCaravanType.Sunrise);
            EngineLoop.RunFrames(4);
            Assert.Same(sunrise, environment.CurrentStateScene);
            Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("CaravanSunrise").isLoaded);
            // Switching looks unloads the previous scene, so it is no longer even a valid scene.
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("CaravanSunset").IsValid());

            // The look it already has is not loaded again.
            int scenes = UnityEngine.SceneManagement.SceneManager.sceneCount;
            CaravanEnvironmentStateManager.SetPendingState(EnvironmentStateCaravanType.Sunrise);
            EngineLoop.RunFrames(4);
            Assert.Equal(scenes, UnityEngine.SceneManagement.SceneManager.sceneCount);
        }
    }
}
