using UnityEngine;

/// <summary>
/// Catches a player who quits in the middle of an encounter to undo it: the mark is set when an
/// encounter starts and cleared when it ends, and kept on this machine, so a mark found at the
/// next start means the game was left mid-encounter.
/// </summary>
public static class SaveScum
{
    private const string k_prefsKey = "SaveScum";

    public static void Mark()
    {
        PlayerPrefs.SetInt(k_prefsKey, 1);
    }

    public static bool Check()
    {
        return PlayerPrefs.GetInt(k_prefsKey, 0) == 1;
    }

    public static void Clear()
    {
        PlayerPrefs.SetInt(k_prefsKey, 0);
    }
}
