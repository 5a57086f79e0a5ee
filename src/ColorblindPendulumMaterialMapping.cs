/*
 * Picks one of three inspector-assigned materials to match the pendulum colour-blind setting held
 * by the settings manager singleton. It falls back to the Off material when no manager exists or
 * the setting matches none of the three cases.
 */
using Fentera.Settings;
using Fentera.Settings.Models;
using UnityEngine;

[System.Serializable]
public struct ColorblindPendulumMaterialMapping
{
    public Material Off;
    public Material BlueYellow;
    public Material BlueRed;

    public Material GetCurrentMaterial()
    {
        // The singleton is tested through Unity's object truthiness, so a destroyed manager also
        // counts as missing.
        if (SettingsManager.Instance)
        {
            switch (SettingsManager.Instance.GeneralSettings.ColorBlindPendulum)
            {
                case Fentera.Settings.Models.ColorBlindModePendulum.Off:
                    return Off;
                case Fentera.Settings.Models.ColorBlindModePendulum.BlueYellow:
                    return BlueYellow;
                case Fentera.Settings.Models.ColorBlindModePendulum.BlueRed:
                    return BlueRed;
            }
        }
        // If something fails or there isn't a settings manager
        return Off;
    }
}
