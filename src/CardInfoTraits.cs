/*
 * Rebuilds a table of trait widgets for a card on each SetCard call: it destroys the widgets left
 * from the previous card, collects the traits to show, instantiates one prefab copy per trait
 * under the table, and repositions the table before and after. GetCardTraits supplies the traits
 * lazily and GetVisibleCardTraits cuts them off at the count GetLimit returns, where zero means no
 * cap. Subclasses hook in through OnClear, OnPreSet, OnDisplayTrait and OnPostSet, which run in
 * that order around the rebuild and do nothing here.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CardInfoTraits : CardInfoComponent
{
    [SerializeField]
    private CardInfoTrait m_cardInfoTraitPrefab;

    [SerializeField]
    private UITable m_table;

    /// <summary>
    /// Cap for equipment cards that still give a token or a shard; GetLimit allows one more trait
    /// when they give neither.
    /// </summary>
    [SerializeField]
    private int m_equipmentCardTraitLimit = 3;

    /// <summary>
    /// Widgets made by DisplayTrait; each SetCard destroys and empties them before building new
    /// ones.
    /// </summary>
    private List<CardInfoTrait> m_cardInfoTraits = new List<CardInfoTrait>();

    private UITable Table
    {
        get { return m_table; }
    }

    protected CardInfoTrait CardInfoTraitPrefab
    {
        get { return m_cardInfoTraitPrefab; }
    }

    public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        for (int i = 0; i < m_cardInfoTraits.Count; ++i)
        {
            // DestroyImmediate removes the old widgets this frame, so the Reposition below lays
            // out the table without them.
            DestroyImmediate(m_cardInfoTraits[i].gameObject);
        }
        m_cardInfoTraits.Clear();

        // OnClear runs after the base widgets are gone, so subclasses can remove their own extra
        // widgets before the table is repositioned.
        OnClear();
        Table.Reposition();

        OnPreSet(a_card);

        foreach (Card.CardTrait cardTrait in GetVisibleCardTraits(a_card))
        {
            DisplayTrait(a_card, cardTrait, CardInfoTraitPrefab);
        }

        OnPostSet(a_card);
        // The second reposition lays out the new widgets plus anything OnPostSet added.
        Table.Reposition();
    }

    private IEnumerable<Card.CardTrait> GetVisibleCardTraits(Card a_card)
    {
        int limit = GetLimit(a_card);
        int traitsShown = 0;
        // Because GetCardTraits is an iterator, traits past the limit are never fetched, for
        // example token traits when the card's own traits already fill the cap.
        IEnumerator<Card.CardTrait> traits = GetCardTraits(a_card).GetEnumerator();

        // Example: with limit 3 and five traits, three are yielded; the count test comes first, so
        // MoveNext is not called a fourth time. With limit 0 every trait is yielded.
        while ((limit == 0 || traitsShown < limit) && traits.MoveNext())
        {
            yield return traits.Current;
            traitsShown++;
        }
    }

    /// <summary>
    /// The traits shown for a card. A card the player has not seen shows only the unseen traits
    /// that CardManager binds to its card type. A seen card shows its own traits, then, while it
    /// still gives a token, the token traits bound to its card type.
    /// </summary>
    private IEnumerable<Card.CardTrait> GetCardTraits(Card a_card)
    {
        if (!Card.IsSeen(a_card, ProfileManager.Instance.Profile))
        {
            foreach (Card.CardTrait cardTrait in CardManager.Instance.GetUnseenTraits(a_card))
            {
                yield return cardTrait;
            }
            yield break;
        }

        foreach (Card.CardTrait cardTrait in a_card.CardTraits)
        {
            yield return cardTrait;
        }

        if (a_card.CanGiveTokens)
        {
            foreach (Card.CardTrait cardTrait in CardManager.Instance.GetTokenCardTraits(a_card))
            {
                yield return cardTrait;
            }
        }
    }

    protected void DisplayTrait(Card a_card, Card.CardTrait a_cardTrait, CardInfoTrait a_prefab)
    {
        // The widget is parented under the table so Reposition lays it out; the prefab is a
        // parameter so subclasses can show a trait with another prefab.
        CardInfoTrait traitContainer = ObjectUtils.Instantiate(a_prefab, Table.transform) as CardInfoTrait;
        traitContainer.SetTrait(a_card, a_cardTrait);
        m_cardInfoTraits.Add(traitContainer);

        // Overrides see each widget after SetTrait has filled it, so they can restyle it.
        OnDisplayTrait(a_cardTrait, traitContainer);
    }

    protected virtual int GetLimit(Card a_card)
    {
        if (a_card is EquipmentCard)
        {
            // Example: with m_equipmentCardTraitLimit at 3, an equipment card that gives neither a
            // token nor a shard shows up to 4 traits, and one that gives either shows up to 3.
            // Other cards get 0, meaning no cap.
            return (a_card.CanGiveTokens == true || ShardManager.CanGiveShard(a_card, ProfileManager.Instance.Profile) == true) ? m_equipmentCardTraitLimit : m_equipmentCardTraitLimit + 1;
        }
        return 0;
    }


    protected virtual void OnClear()
    {
    }

    protected virtual void OnPreSet(Card a_card)
    {
    }

    protected virtual void OnPostSet(Card a_card)
    {
    }

    protected virtual void OnDisplayTrait(Card.CardTrait a_trait, CardInfoTrait a_cardInfoTrait)
    {
    }
}
