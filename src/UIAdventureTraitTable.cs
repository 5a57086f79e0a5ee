/*
 * Builds the icon data from a set of traits and passes it to CreateIcons, scaled by the adventure
 * factor. A null trait set yields no data, and the data is built lazily as CreateIcons enumerates
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAdventureTraitTable : UITraitTable
{
    [SerializeField]
    private float m_adventureTraitScaleFactor = 1.5f;

    public void Set(IEnumerable<Card.CardTrait> a_cardTraits)
    {
        CreateIcons(GetIconData(a_cardTraits));
    }

    private IEnumerable<IconData> GetIconData(IEnumerable<Card.CardTrait> a_cardTraits)
    {
        if (a_cardTraits != null)
        {
            foreach (Card.CardTrait trait in a_cardTraits)
            {
                yield return new IconData(trait, m_adventureTraitScaleFactor);
            }
        }
    }
}
