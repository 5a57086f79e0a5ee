using Fentera.Settings;
using Fentera.Settings.Models;
using System;
using UnityEngine;

/// <summary>
/// Describes what colors an object should be set to under different colorblind settings
/// </summary>
[Serializable]
public struct ColorblindMapping
{
  public Color Color;
  public Color Color_RedGreen;
  public Color Color_BlueGreen;

  /// <summary>
  /// Falls back to Color when there is no SettingsManager or the mode is not one of the three
  /// handled.
  /// </summary>
  public Color GetCurrentColor()
  {
    if (SettingsManager.Instance)
    {
      ColorBlindMode colorBlindMode = SettingsManager.Instance.GeneralSettings.ColorBlind;
      switch (colorBlindMode)
      {
        case ColorBlindMode.Off:
          return Color;
        case ColorBlindMode.RedGreen:
          return Color_RedGreen;
        case ColorBlindMode.BlueGreen:
          return Color_BlueGreen;
      }
    }

    return Color;
  }
}
