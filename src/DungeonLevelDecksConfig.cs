/*
 * A component that holds the per-level decks and hands each one out as a card holder.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonLevelDecksConfig : MonoBehaviour, ICardHolderProxy
{
    [SerializeField] private List<DungeonLevelDeck> m_decks = new List<DungeonLevelDeck>();

    public List<DungeonLevelDeck> Decks
    {
        get { return m_decks; }
    }

    /// <summary>
    /// Yields the decks lazily by index, in list order, as ICardHolder.
    /// </summary>
    public IEnumerable<ICardHolder> GetCardHolders()
    {
        for (int i = 0; i < m_decks.Count; i++)
        {
            ICardHolder cardHolder = m_decks[i];
            yield return cardHolder;
        }
    }

    /// <summary>
    /// Always empty, because this proxy has no nested proxies.
    /// </summary>
    public IEnumerable<ICardHolderProxy> GetCardHolderProxies()
    {
        yield break;
    }
}
