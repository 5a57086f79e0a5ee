using Fentera;

/// <summary>
/// Brings profiles saved by older builds up to date.
/// </summary>
public static class PatchUtils
{
    /// <summary>
    /// The last build whose profiles kept the old control layout.
    /// </summary>
    private const int k_controlUpgradeBuild = 42659;

    /// <summary>
    /// Gives a profile saved with the old control layout the current default controls, and marks
    /// it as saved after the change so this happens once.
    /// </summary>
    public static void Standalone_42659_ControlUpgrade()
    {
        InputManager.Instance.ResetBindings();

        ProfileManager profileManager = ProfileManager.Instance;
        profileManager.Profile.LastSaveSVNBuild = k_controlUpgradeBuild + 1;
        profileManager.SaveAsync();
    }
}
