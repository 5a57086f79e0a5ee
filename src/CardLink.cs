/*
 * A serializable reference to a card that can point either at a live, spawned card or at a card
 * asset. Set stores an instance id when the card is currently spawned, and otherwise falls back to
 * the base asset link. Resolve reads these in the same order, trying the instance id first and
 * then the asset. Equality and hashing include the instance id alongside the base fields. The
 * static localise helpers resolve links before handing the resulting cards to Card's localisers.
 */
using System;
using System.Collections.Generic;

using Fentera;

using NodeCanvas.Framework;

using UnityEngine;
using Component = UnityEngine.Component;

[Serializable]
public class CardLink : AssetLink<Card>,
    IAgentComponent
{
    public string m_instanceId;

    public CardLink()
    {
    }

    public CardLink(Card a_card)
    {
        Set(a_card);
    }

    public override Type Type
    {
        get
        {
            return typeof(Card);
        }
    }

    public override bool IsNull
    {
        get
        {
            // The link counts as null only when there is no instance id and the base asset
            // reference is also empty.
            return string.IsNullOrEmpty(this.m_instanceId) && base.IsNull;
        }
    }

    public override IAssetQuery<Card> AssetLibrary
    {
        get
        {
            return AssetManager.Instance.Cards;
        }
    }

    public string InstanceId
    {
        get
        {
            return this.m_instanceId;
        }

        set
        {
            this.m_instanceId = value;
        }
    }

    public override void Set(Card a_card)
    {
        if (a_card != null)
        {
            // Looks up a spawned card by the given card's instance id to decide whether to link to
            // the instance or to the asset.
            Card instance = Card.GetCardInstanceByInstanceId(a_card.CardData.InstanceId);

            // If the card is currently spawned then set it by instance.
            if (instance != null)
            {
                this.m_instanceId = instance.CardData.InstanceId;
                this.m_id = instance.CardData.Id;
                // Clears the asset guid so that a link to an instance carries only the instance id
                // and the card id.
                this.m_assetGuid = null;
                return;
            }
        }

        // Otherwise it is just an asset.
        this.m_instanceId = null;
        base.Set(a_card);
    }

    public override Card Resolve()
    {
        if (!string.IsNullOrEmpty(this.m_instanceId))
        {
            // While an instance id is set, the base asset lookup is skipped entirely.
            return Card.GetCardInstanceByInstanceId(this.m_instanceId);
        }

        return base.Resolve();
    }

    public static string LocaliseCard(object a_obj, StringLibrary a_lib)
    {
        CardLink link = a_obj as CardLink;
        if (link == null)
            return "*NONE*";

        return Card.LocaliseCard(link.Resolve(), a_lib);
    }

    public static string LocaliseCardList(object a_obj, StringLibrary a_lib)
    {
        List<CardLink> cardLinks = a_obj as List<CardLink>;
        if (cardLinks == null)
            return "*NONE*";
        List<Card> cards = new List<Card>();

        for(int i = 0; i < cardLinks.Count; ++i)
        {
            Card c = cardLinks[i].Resolve();
            // Links that fail to resolve are dropped, so the localised list may be shorter than
            // the link list.
            if (c != null)
                cards.Add(c);
        }

        return Card.LocaliseCardList(cards, a_lib);
    }

    public override bool Equals(AssetLink a_other)
    {
        CardLink other = a_other as CardLink;

        return base.Equals(a_other) && m_instanceId == other.m_instanceId;
    }

    public override bool Equals(object a_obj)
    {
        if (this == null || a_obj == null)
            return object.Equals(this, a_obj);

        CardLink link = a_obj as CardLink;

        if (link == null)
            return false;

        return Equals(link);
    }

    public override int GetHashCode()
    {
        int hash = base.GetHashCode();
        // Folds the instance id into the base hash with a multiplier of 31. A null id hashes the
        // same as an empty string.
        hash = hash * 31 + (m_instanceId ?? string.Empty).GetHashCode();
        return hash;
    }

    public Component Component
    {
        get
        {
            // Exposes the resolved card as the component for agent use, so it follows the same
            // instance-then-asset lookup as Resolve.
            return this.Resolve();
        }
    }
}
