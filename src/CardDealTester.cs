/*
 * A test harness that moves cards between two containers. It waits for asset loading to finish,
 * then fills container A with 100 cards. It draws two buttons that deal m_dealNum cards from one
 * container to the other, each over m_dealDuration seconds. One card goes through a single deal;
 * larger counts are gathered into a list and passed as a batch deal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardDealTester : MonoBehaviour
{
    [SerializeField]
    private Card m_cardPrefab = null;

    [SerializeField]
    private CardContainer m_ccA = null;

    [SerializeField]
    private CardContainer m_ccB = null;

    [SerializeField]
    private int m_dealNum = 1;

    [SerializeField]
    private float m_dealDuration = 1.0f;

    /// <summary>
    /// Runs as a coroutine and checks IsLoading once per frame, so no card is created until the
    /// asset manager has finished loading.
    /// </summary>
    private IEnumerator Start()
    {
        while (AssetManager.Instance.IsLoading)
        {
            yield return null;
        }

        for (int i = 0; i < 100; i++)
        {
            Card.Create(m_cardPrefab, m_ccA);
        }
    }

    private void OnGUI()
    {
        GUILayout.BeginVertical("box");

        // The button is greyed out while container A is empty, so a deal is never started from an
        // empty source.
        GUI.enabled = m_ccA.Cards.Count > 0;

        if (GUILayout.Button("A -> B"))
        {
            Deal(m_ccA, m_ccB, m_dealNum);
        }

        GUI.enabled = m_ccB.Cards.Count > 0;

        if (GUILayout.Button("B -> A"))
        {
            Deal(m_ccB, m_ccA, m_dealNum);
        }

        GUI.enabled = true;

        GUILayout.EndVertical();
    }

    private void Deal(CardContainer a_from, CardContainer a_to, int a_num)
    {
        // A count of exactly one uses the single-card path; every other count, zero included,
        // takes the batch path.
        if (a_num == 1)
        {
            Card.DealData data = new Card.DealData
            {
                Card = a_from.TopCard,
                ToContainer = a_to,
                Duration = m_dealDuration
            };

            Card.Deal(data);
        }
        else
        {
            List<Card> cards = new List<Card>();

            // Walks the list from the end towards the start until it has a_num cards. With 5 cards
            // and a_num 3 it takes indices 4, 3 and 2. If a_num exceeds the count it takes every
            // card, and a count of zero or less yields an empty list.
            for (int i = a_from.Cards.Count - 1; i >= 0 && cards.Count < a_num; i--)
            {
                cards.Add(a_from.Cards[i]);
            }

            CardBatchDeal.Data data = new CardBatchDeal.Data
            {
                Cards = cards,
                ToContainer = a_to,
                MaxTotalDuration = m_dealDuration
            };

            Card.Deal(data);
        }
    }
}
