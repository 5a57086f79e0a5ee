using System.IO;
using UnityEngine;

/// <summary>
/// With the debug menu's profile history on, keeps a copy of the profile at each map step, one
/// numbered file per step in the ProfileHistory folder of the persistent data, to look back at.
/// </summary>
public static class DebugProfileHistory
{
    private const string k_folderName = "ProfileHistory";

    private static int s_step;

    public static void SaveStep()
    {
        string folder = Path.Combine(Application.persistentDataPath, k_folderName);
        Directory.CreateDirectory(folder);

        s_step++;
        string path = Path.Combine(folder, "step_" + s_step.ToString("D4") + ".json");
        File.WriteAllText(path, JsonUtility.ToJson(ProfileManager.Instance.Profile));
    }
}
