/*
 * Lays out child card info components in a grid. Awake creates one child per prefab under the
 * grid. SetCard and OnRefresh pass the card to every child, and SetCard then repositions the grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardInfoGrid : CardInfoComponent
{
    [SerializeField]
    private UIGrid m_grid = null;

    [SerializeField]
    private CardInfoComponent[] m_componentPrefabs = null;

    private List<CardInfoComponent> m_components = new List<CardInfoComponent>();

    public override void SetCard(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        // With m_hideIfUnseen set, the grid hides for unseen cards, but the children are still
        // given the card.
        if (m_hideIfUnseen)
        {
            m_grid.gameObject.SetActive(Card.IsSeen(a_card, ProfileManager.Instance.Profile));
        }

        for (int i = 0; i < m_components.Count; ++i)
        {
            m_components[i].SetCard(a_card, a_cardInfoPanel);
        }

        m_grid.Reposition();
    }

    public override void OnRefresh(Card a_card, CardInfoPanel a_cardInfoPanel)
    {
        for (int i = 0; i < m_components.Count; ++i)
        {
            m_components[i].Refresh(a_card, a_cardInfoPanel);
        }
    }

    // Use this for initialization
    private void Awake()
    {
        // Children are created once here, so prefabs added to the array later have no effect.
        foreach (var prefab in m_componentPrefabs)
        {
            m_components.Add(ObjectUtils.Instantiate(prefab, m_grid.transform));
        }

        m_grid.Reposition();
    }
}
