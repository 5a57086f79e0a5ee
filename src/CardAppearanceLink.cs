using System;

[Serializable]
public class CardAppearanceLink : AssetLink<CardAppearance>
{
	public override Type Type { get { return typeof(CardAppearance); } }

	/// <summary>
	/// Card appearance links resolve through the asset manager's card appearance library.
	/// </summary>
	public override IAssetQuery<CardAppearance> AssetLibrary { get { return AssetManager.Instance.CardAppearances; } }
}
