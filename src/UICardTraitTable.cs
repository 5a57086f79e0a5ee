/*
 * Adds a card title and trait icons on top of UITraitTable, rebuilding only when a different card
 * is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICardTraitTable : UITraitTable
{
    [SerializeField] UILabel m_titleLabel;

    Card m_card;

    public void Set(Card a_card)
    {
        // Passing the same card again does nothing. Null hides the title, and CreateIcons then
        // receives an empty sequence.
        if(m_card != a_card) {
            m_card = a_card;
            if(m_card != null) {
                m_titleLabel.enabled = true;
                UIUtils.SetLabelText(m_titleLabel, a_card.Title, a_card.StringLibrary);
            }
            else {
                m_titleLabel.enabled = false;
            }

            CreateIcons(GetIconData(m_card));
        }
    }

    /// <summary>
    /// Lazy iterator that yields one IconData per trait, holding its TokenData and level.
    /// </summary>
    IEnumerable<IconData> GetIconData(Card a_card)
    {
        if(a_card == null) {
            yield break;
        }
        foreach(var item in a_card.Traits) {
            yield return new IconData
            {
                m_tokenData = new TokenData(item.Item),
                m_level = item.Level
            };
        }
    }
}
