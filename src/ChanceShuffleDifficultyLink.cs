using System;

/// <summary>
/// Serializable reference that resolves a ChanceShuffleDifficulty through the asset manager's
/// chance shuffle difficulty library.
/// </summary>
[Serializable]
public class ChanceShuffleDifficultyLink : AssetLink<ChanceShuffleDifficulty>
{
	public override Type Type
	{
		get { return typeof(ChanceShuffleDifficulty); }
	}

	public override IAssetQuery<ChanceShuffleDifficulty> AssetLibrary
	{
		get { return AssetManager.Instance.ChanceShuffleDifficulties; }
	}
}
