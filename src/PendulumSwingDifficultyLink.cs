/*
 * Serializable link that resolves PendulumSwingDifficulty assets through the asset manager's
 * PendulumSwingDifficulties library.
 */
using System;

[Serializable]
public class PendulumSwingDifficultyLink : AssetLink<PendulumSwingDifficulty>
{
  public override Type Type
  {
    get
    {
      return typeof (PendulumSwingDifficulty);
    }
  }

  public override IAssetQuery<PendulumSwingDifficulty> AssetLibrary
  {
    get
    {
      return AssetManager.Instance.PendulumSwingDifficulties;
    }
  }
}
