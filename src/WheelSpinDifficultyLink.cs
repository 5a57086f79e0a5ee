/*
 * Serializable asset link whose type is WheelSpinDifficulty and whose lookups go to the asset
 * manager's WheelSpinDifficulties library.
 */
using System;

[Serializable]
public class WheelSpinDifficultyLink : AssetLink<WheelSpinDifficulty>
{
  public override Type Type
  {
    get
    {
      return typeof (WheelSpinDifficulty);
    }
  }

  public override IAssetQuery<WheelSpinDifficulty> AssetLibrary
  {
    get
    {
      return AssetManager.Instance.WheelSpinDifficulties;
    }
  }
}
