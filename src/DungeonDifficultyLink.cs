/*
 * A serializable link to a DungeonDifficulty asset, resolved through the DungeonDifficulties
 * library of the AssetManager singleton.
 */
using System;

[Serializable]
public class DungeonDifficultyLink : AssetLink<DungeonDifficulty>
{
    public override Type Type
    {
        get { return typeof(DungeonDifficulty); }
    }

    public override IAssetQuery<DungeonDifficulty> AssetLibrary
    {
        get { return AssetManager.Instance.DungeonDifficulties; }
    }
}
