/*
 * A composite component. In Awake it creates one child for each CardInfoComponentInfo on the same
 * object, then passes SetCard and refresh calls to those children in creation order.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardInfoLayout : CardInfoComponent
{
    private List<CardInfoComponent> m_components = new List<CardInfoComponent>();

    private void Awake()
    {
        // To add a child to this layout, add another CardInfoComponentInfo to this object.
        var infos = GetComponents<CardInfoComponentInfo>();
        foreach (var info in infos)
        {
            m_components.Add(info.CreateComponent());
        }
    }

    public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        for (int i = 0; i < m_components.Count; ++i)
        {
            m_components[i].SetCard(a_card, a_cardInfoPanel);
        }
    }

    public override void OnRefresh(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        for (int i = 0; i < m_components.Count; ++i)
        {
            m_components[i].Refresh(a_card, a_cardInfoPanel);
        }
    }
}
