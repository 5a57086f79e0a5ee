/*
 * Serializable link that resolves card sets through the asset manager's card set library; it can
 * be built empty or pointed at a given set.
 */
using System;
using NodeCanvas.Framework;
using UnityEngine;

[Serializable]
public class CardSetLink : AssetLink<CardSet>
{
    public CardSetLink()
    {}
    
    public CardSetLink( CardSet a_cardSet )
    {
        Set( a_cardSet );
    }

    public override Type Type { get { return typeof( CardSet ); } }

    public override IAssetQuery<CardSet> AssetLibrary  { get { return AssetManager.Instance.CardSets; } }
}
