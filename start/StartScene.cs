using System.Reflection;
using UnityEngine;
using Fentera.EnvironmentalStates;

/// <summary>
/// The objects of "start_scene" that the boot reaches: the start screen controller with its camera,
/// the animated prop that plays the start sequence (its animator controller's clips, see
/// SequenceController), the camera anchor, the environment, the logos with their fades and the
/// place the menu is anchored to, the audio container with the scene's music, and the model
/// display that preloads the player models and shows the saved player (its two models are blank;
/// its default armour and the gender sets are placeholders, see BundlePlaceholders).
/// </summary>
public static class StartScene
{
    public static StartScreenController Build()
    {
        GameObject controllerObject = SceneLoader.Root("StartScreenController");
        StartScreenController controller = SceneLoader.Add<StartScreenController>(controllerObject);

        Camera camera = SceneLoader.Add<Camera>(controllerObject, "StartScreenCamera");
        SceneLoader.Set(controller, "m_startScreenCamera", camera);

        CameraAnchor anchor = SceneLoader.Add<CameraAnchor>(controllerObject, "CameraAnchor");
        SceneLoader.Set(anchor, "m_camera", camera);
        SceneLoader.Set(controller, "m_cameraAnchor", anchor);

        AnimatedProp sequence = SceneLoader.Add<AnimatedProp>(controllerObject, "Sequence");
        Model sequenceModel = SceneLoader.Add<Model>(sequence.gameObject, "Model");
        SceneLoader.Add<Animator>(sequenceModel.gameObject).runtimeAnimatorController = SequenceController();
        SceneLoader.Set(sequence, "m_model", sequenceModel);
        SceneLoader.Set(controller, "m_sequence", sequence);

        // The environment states (light, sky, fog, weather) are art and missing: the manager has none.
        SceneLoader.Set(controller, "m_environmentStateManager", SceneLoader.Add<EnvironmentStateManager>(controllerObject, "Environment"));

        CustomisedModelDisplay display = SceneLoader.Add<CustomisedModelDisplay>(controllerObject, "CustomisedModelDisplay");
        SceneLoader.Set(display, "m_defaultArmour", BundlePlaceholders.DefaultArmour());
        SceneLoader.Set(display, "m_maleModel", CustomisationModel(display.gameObject, "MaleModel"));
        SceneLoader.Set(display, "m_femaleModel", CustomisationModel(display.gameObject, "FemaleModel"));
        SceneLoader.Set(controller, "m_customisedModelDisplay", display);
        SceneLoader.Set(controller, "m_maleGenderSet", BundlePlaceholders.MaleGenderSet);
        SceneLoader.Set(controller, "m_femaleGenderSet", BundlePlaceholders.FemaleGenderSet);

        // The logo fades in over half a second, its second part a quarter of a second later.
        SetFadeTimes(controller, "m_logoFadeTime", 0f, 0.5f, 0f, 0.5f);
        SetFadeTimes(controller, "m_2FadeTime", 0.25f, 0.5f, 0f, 0.5f);
        SetLogo(controller, "m_defaultLogo", SceneLoader.Child(controllerObject, "DefaultLogo"));
        SetLogo(controller, "m_chineseLogo", SceneLoader.Child(controllerObject, "ChineseLogo"));
        SceneLoader.Set(controller, "m_logoTargetPosition", SceneLoader.Child(controllerObject, "LogoTarget").transform);

        // The music plays once the audio is turned on.
        GameObject audioContainer = SceneLoader.Child(controllerObject, "Audio");
        audioContainer.SetActive(false);
        SceneLoader.Set(controller, "m_audioContainer", audioContainer);
        SceneMusic music = SceneLoader.Add<SceneMusic>(audioContainer, "Music");
        SceneLoader.Set(music, "m_soundSet", BlankMusic(music.gameObject, "StartScreenMusic"));
        SceneLoader.Set(music, "m_levelOut", BlankMusic(music.gameObject, "LevelOutMusic"));
        SceneLoader.Set(controller, "m_sceneMusic", music);

        return controller;
    }

    /// <summary>
    /// A model of the player on the start screen: blank, with an animator and its proxy and a skin.
    /// </summary>
    private static CustomisationModel CustomisationModel(GameObject a_parent, string a_name)
    {
        CustomisationModel customisationModel = SceneLoader.Add<CustomisationModel>(a_parent, a_name);
        Model model = SceneLoader.Add<Model>(customisationModel.gameObject, "Model");
        Animator animator = SceneLoader.Add<Animator>(model.gameObject);
        AnimatorProxy animatorProxy = SceneLoader.Add<AnimatorProxy>(model.gameObject);
        SceneLoader.Set(animatorProxy, "m_animator", animator);
        SceneLoader.Set(model, "m_animator", animator);
        SceneLoader.Set(model, "m_animatorProxy", animatorProxy);
        SceneLoader.Add<PlayerSkin>(model.gameObject);
        SceneLoader.Set(customisationModel, "m_model", model);
        return customisationModel;
    }

    /// <summary>
    /// A sound set of one blank clip (silent, of no length), which loops.
    /// </summary>
    private static SoundSet BlankMusic(GameObject a_parent, string a_name)
    {
        SoundSet soundSet = SceneLoader.Add<SoundSet>(a_parent, a_name);
        soundSet.Clips = new AudioClip[] { new AudioClip { name = a_name } };
        return soundSet;
    }

    /// <summary>
    /// The start sequence's animator controller: a blank clip for each StartSequence state, named
    /// after it, with the animation events that StartScreenController.OnAnimationEvent handles for
    /// that state: "ready" when the menu (or the game) may come, "done" at the end of a way out,
    /// "display_load" and "display_dlc" when the save slots or the add-ons are to show.
    /// </summary>
    private static RuntimeAnimatorController SequenceController()
    {
        RuntimeAnimatorController animatorController = new RuntimeAnimatorController();
        animatorController.animationClips = new AnimationClip[]
        {
            SequenceClip(StartScreenController.StartSequence.StartScreen_Loading),
            SequenceClip(StartScreenController.StartSequence.StartScreen_Ready, "ready"),
            SequenceClip(StartScreenController.StartSequence.StartScreen_Ready_Out, "done"),
            SequenceClip(StartScreenController.StartSequence.StartScreen_FoolVignette, "ready"),
            SequenceClip(StartScreenController.StartSequence.StartScreen_FoolVignette_Out, "done"),
            SequenceClip(StartScreenController.StartSequence.StartScreen_LoadGame, "display_load"),
            SequenceClip(StartScreenController.StartSequence.StartScreen_LoadGame_Out, "done"),
            SequenceClip(StartScreenController.StartSequence.StartScreen_LoadGame_Back, "ready"),
            SequenceClip(StartScreenController.StartSequence.StartScreen_NewGame_Out, "ready", "done"),
            SequenceClip(StartScreenController.StartSequence.StartScreen_DLC, "display_dlc"),
        };
        return animatorController;
    }

    /// <summary>
    /// A one-second clip whose AnimatorEvents (named by their string parameter) come evenly spaced,
    /// the last at its end: a sequence plays through before it moves the start screen on.
    /// </summary>
    private static AnimationClip SequenceClip(StartScreenController.StartSequence a_state, params string[] a_events)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = a_state.ToString();
        clip.length = 1f;
        for (int i = 0; i < a_events.Length; i++)
        {
            float time = clip.length * (i + 1) / a_events.Length;
            clip.AddEvent(new AnimationEvent { time = time, functionName = "AnimatorEvent", stringParameter = a_events[i] });
        }
        return clip;
    }

    /// <summary>
    /// The fade times are a struct field of the controller: set on a copy, put back.
    /// </summary>
    private static void SetFadeTimes(StartScreenController a_controller, string a_field, float a_inDelay, float a_inTime, float a_outDelay, float a_outTime)
    {
        FieldInfo field = typeof(StartScreenController).GetField(a_field, BindingFlags.Instance | BindingFlags.NonPublic);
        object fadeTimes = field.GetValue(a_controller);
        SceneLoader.Set(fadeTimes, "FadeInDelay", a_inDelay);
        SceneLoader.Set(fadeTimes, "FadeInTime", a_inTime);
        SceneLoader.Set(fadeTimes, "FadeOutDelay", a_outDelay);
        SceneLoader.Set(fadeTimes, "FadeOutTime", a_outTime);
        field.SetValue(a_controller, fadeTimes);
    }

    /// <summary>
    /// A logo is a struct field of the controller: its container and its three fades (renderers
    /// with a blank material) are set on a copy, put back.
    /// </summary>
    private static void SetLogo(StartScreenController a_controller, string a_field, GameObject a_container)
    {
        FieldInfo field = typeof(StartScreenController).GetField(a_field, BindingFlags.Instance | BindingFlags.NonPublic);
        object logo = field.GetValue(a_controller);
        SceneLoader.Set(logo, "LogoContainer", a_container);
        SceneLoader.Set(logo, "m_logoTween", Fade<ShaderPropertyTween>(a_container, "Logo"));
        SceneLoader.Set(logo, "m_logoTween2", Fade<ShaderPropertyTween>(a_container, "Logo2"));
        SceneLoader.Set(logo, "m_logoTween3", Fade<MaterialColourTween>(a_container, "LogoGlow"));
        field.SetValue(a_controller, logo);
    }

    private static T Fade<T>(GameObject a_container, string a_name) where T : Component
    {
        GameObject fade = SceneLoader.Child(a_container, a_name);
        SceneLoader.Add<MeshRenderer>(fade).sharedMaterial = new Material((Shader)null) { name = a_name };
        return SceneLoader.Add<T>(fade);
    }
}
