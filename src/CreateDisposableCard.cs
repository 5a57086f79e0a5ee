/*
 * Action that creates one card from m_cardPrefab for each entry in m_values. Each entry is written
 * into the new card's blackboard variable named targetVariableName. OnExecute resets the counter,
 * and DrawCards then calls GetNextDrawCardInfo until it returns null. That method builds one card
 * per call and stops once every value has been used, after which the action ends with success.
 * Each new card is stored in m_bbCard and appended to the m_bbCards list. The interface members
 * expose the prefab's keywords and the prefab itself.
 */
using Fentera.Data;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Create a set of cards that can only ever be called once per instantiation
/// </summary>
[Category("Card")]
[Name("Create Disposable Card")]
public class CreateDisposableCard : ActionTask, IKeywordOwner, ICardHolder
{
    [UnityEngine.SerializeField, UnityEngine.HideInInspector, RequiredField]
    public string targetVariableName;

    /// <summary>
    /// The list length sets how many cards are made. Entry i goes to card i, so values [1, 2, 3]
    /// produce three cards holding 1, 2 and 3.
    /// </summary>
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public List<BBParameter<int>> m_values;

    [UnityEngine.SerializeField, UnityEngine.HideInInspector, RequiredField]
    public CardLink m_cardPrefab = new CardLink();

    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
    public BBParameter<CardLink> m_bbCard = new BBParameter<CardLink>();

    [UnityEngine.SerializeField, UnityEngine.HideInInspector, RequiredField]
    public BBParameter<List<CardLink>> m_bbCards = new BBParameter<List<CardLink>>();

    /// <summary>
    /// Index of the next value to use. It also serves as the number of cards created so far in the
    /// current run.
    /// </summary>
    private int m_numCreated = 0;

    #region ActionTask implementation
    protected override string info
    {
        get
        {
            string info = base.info;

            Card cardPrefab = m_cardPrefab.Resolve();
            if (cardPrefab != null)
            {
                info += "\n<i>" + cardPrefab.gameObject.name + "</i>";
            }
            else
            {
                info += "\n<i>NONE</i>";
            }

            info += string.Format("\nset <b>{0}</b> to:", targetVariableName);
            if (m_values != null)
            {
                foreach (var value in m_values)
                {
                    info += "\n" + value.ToString();
                }
            }

            info += "\n\nStored in:";
            if (m_bbCard != null && !m_bbCard.isNone)
            {
                info += "\n" + m_bbCard.name;
            }
            // m_bbCards is listed only when its list exists, because cards are appended only to an
            // existing list.
            if (m_bbCards != null && m_bbCards.value != null && !m_bbCards.isNone)
            {
                info += "\n" + m_bbCards.name;
            }
            return info;
        }
    }

    protected override void OnExecute()
    {
        // Resetting the counter makes every execution create the full set again instead of
        // resuming from where the last run stopped.
        m_numCreated = 0;
        DrawCards();
    }
    #endregion

    /// <summary>
    /// The returned DrawCardInfo serves only as a continue signal. Its work happens inside
    /// GetNextDrawCardInfo.
    /// </summary>
    private void DrawCards()
    {
        var drawCard = GetNextDrawCardInfo();
        while (drawCard != null)
        {
            drawCard = GetNextDrawCardInfo();
        }
        EndAction(true);
    }

    private DrawCardInfo GetNextDrawCardInfo()
    {
        if (m_numCreated >= m_values.Count) return null;

        Card cardPrefab = m_cardPrefab.Resolve();
        // The card is created in the default container for its card type. That same container is
        // passed as both ends of the DrawCardInfo.
        CardContainer container = DeckManager.Instance.GetDefaultContainer(cardPrefab.CardType);
        Card card = Card.Create(cardPrefab, container, true);
        card.CardData.InstantiatedOnDemand = true;
        DrawCardInfo drawInfo = new DrawCardInfo(card, container, container);
        // The value is read from the parameter at creation time, so bound parameters supply their
        // current blackboard values.
        card.GetComponent<IBlackboard>().SetValue(targetVariableName, m_values[m_numCreated].value);
        m_numCreated++;

        // m_bbCard is overwritten on each call, so after a run it holds only the last card
        // created.
        if (m_bbCard != null)
        {
            m_bbCard.value = new CardLink(drawInfo.Card);
        }
        // The list is appended to and never cleared, so cards from earlier runs stay in it.
        if (m_bbCards != null && m_bbCards.value != null)
        {
            m_bbCards.value.Add(new CardLink(drawInfo.Card));
        }

        return drawInfo;
    }

    #region IKeywordOwner implementation
    public IEnumerable<Keyword> Keywords
    {
        get
        {
            Card prefab = m_cardPrefab.Resolve();
            // Only traits that are KeywordCardHolder contribute. Their keywords are yielded in
            // trait order.
            foreach (Card.CardTrait trait in prefab.CardTraits)
            {
                if (!(trait is KeywordCardHolder))
                {
                    continue;
                }

                foreach (Keyword keyword in (trait as KeywordCardHolder).Keywords)
                {
                    yield return keyword;
                }
            }
        }
    }
    #endregion

    #region ICardHolder implementation
    public IEnumerable<Card> GetCards()
    {
        Card prefab = m_cardPrefab.Resolve();
        if (prefab != null)
        {
            yield return prefab;
        }
    }
    #endregion
}
