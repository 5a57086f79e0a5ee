/*
 * Serializable link that resolves card marks through the asset manager's card mark library.
 */
using System;

[Serializable]
public class CardMarkLink : AssetLink<CardMark>
{
    public override Type Type { get { return typeof( CardMark ); } }

    public override IAssetQuery<CardMark> AssetLibrary  { get { return AssetManager.Instance.CardMarks; } }
}
