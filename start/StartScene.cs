using System.Reflection;
using UnityEngine;
using Fentera.EnvironmentalStates;

/// <summary>
/// The objects of "start_scene" that the boot reaches: the start screen controller with its camera,
/// the animated prop that plays the start sequence, the camera anchor, the environment, the logos'
/// containers, the audio container and the model display that preloads the player models and shows
/// the saved player (its two models are blank; its default armour and the gender sets are
/// placeholders, see BundlePlaceholders).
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
        SceneLoader.Add<Animator>(sequenceModel.gameObject);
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

        SetLogoContainer(controller, "m_defaultLogo", SceneLoader.Child(controllerObject, "DefaultLogo"));
        SetLogoContainer(controller, "m_chineseLogo", SceneLoader.Child(controllerObject, "ChineseLogo"));

        GameObject audioContainer = SceneLoader.Child(controllerObject, "Audio");
        audioContainer.SetActive(false);
        SceneLoader.Set(controller, "m_audioContainer", audioContainer);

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
    /// A logo is a struct field of the controller: its container is set on a copy, put back.
    /// </summary>
    private static void SetLogoContainer(StartScreenController a_controller, string a_field, GameObject a_container)
    {
        FieldInfo field = typeof(StartScreenController).GetField(a_field, BindingFlags.Instance | BindingFlags.NonPublic);
        object logo = field.GetValue(a_controller);
        SceneLoader.Set(logo, "LogoContainer", a_container);
        field.SetValue(a_controller, logo);
    }
}
