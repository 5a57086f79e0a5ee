/*
 * A serializable list of encounter card links tagged with a level index, exposed as an
 * ICardHolder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DungeonLevelDeck : ICardHolder
{
    [SerializeField] private int m_levelIndex;
    [SerializeField, AssetLinkType(typeof(EncounterCard))] private List<CardLink> m_cards = new List<CardLink>();

    #region ICardHolder Members

    public int LevelIndex
    {
        get { return m_levelIndex; }
    }

    /// <summary>
    /// Resolves each link only when the sequence is enumerated, in list order, and yields the
    /// results unfiltered.
    /// </summary>
    public IEnumerable<Card> GetCards()
    {
        for (int i = 0; i < m_cards.Count; i++)
        {
            Card card = m_cards[i].Resolve();
            yield return card;
        }
    }

    #endregion
}
